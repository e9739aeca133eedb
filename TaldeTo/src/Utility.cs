using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net.Http;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Web;


namespace TaldeTo
{
    /// <summary>
    /// Functional API suitable for processing credit cards and basic interactions with payment gateways,
    /// along with helpers for building and parsing gateway requests and responses.
    /// </summary>
    public static class Utility
    {
        #region general web send/receive
        /// <summary>
        /// Posts data via HTTP and returns the response as a standard <see cref="HttpPostReply"/>.
        /// </summary>
        /// <param name="url">The URL of the destination service.</param>
        /// <param name="postData">The raw data to post.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="proxy">Optional proxy configuration.</param>
        /// <param name="usepreconfigproxy">Whether to use the preconfigured default proxy settings.</param>
        /// <param name="keeplinefeeds">Whether to retain newline characters in the response.</param>
        /// <returns>The HTTP response.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static HttpPostReply HttpPost(string url, string postData, int timeout, System.Net.IWebProxy proxy = null, bool usepreconfigproxy = false, bool keeplinefeeds = false) =>
        AsyncTask.RunSync(() => HttpPostAsync(url, postData, timeout, proxy, usepreconfigproxy, keeplinefeeds));

        /// <summary>
        /// Asynchronously posts data via HTTP and returns the response as a standard <see cref="HttpPostReply"/>.
        /// </summary>
        public static async Task < HttpPostReply > HttpPostAsync(string url, string postData, int timeout = 60, System.Net.IWebProxy proxy = null, bool usepreconfigproxy = false, bool keeplinefeeds = false)
        {
            // A new Http object is built for each call from the proxy and the target URI, so no
            // connection state is shared between posts.
            var http = new Http(proxy, new Uri(url));
            // The body is sent as form data and no Accept type is passed; the timeout is in
            // seconds, as given by the caller.
            var reply = await http.PostAsync(url, postData, "application/x-www-form-urlencoded", null, timeout).ConfigureAwait(false);
            // The reply keeps the URL and the posted data next to the raw response, and
            // keeplinefeeds decides whether newlines in the response survive.
            return new HttpPostReply(url, postData, reply, keeplinefeeds);
        }

        /// <summary>
        /// Posts XML data via HTTP and returns the response as a standard <see cref="HttpPostReply"/>.
        /// </summary>
        /// <param name="url">The URL of the destination service.</param>
        /// <param name="xml">The presumed XML data to post.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="proxy">Optional proxy configuration.</param>
        /// <param name="usepreconfigproxy">Whether to use the preconfigured default proxy settings.</param>
        /// <returns>The HTTP response.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static HttpPostReply HttpPostXML(string url, string xml, int timeout, System.Net.IWebProxy proxy = null, bool usepreconfigproxy = false) =>
        AsyncTask.RunSync(() => HttpPostXMLAsync(url, xml, timeout, proxy, usepreconfigproxy));

        /// <summary>
        /// Asynchronously posts XML data via HTTP and returns the response as a standard <see cref="HttpPostReply"/>.
        /// </summary>
        public static async Task<HttpPostReply> HttpPostXMLAsync(string url, string postData, int timeout = 60, System.Net.IWebProxy proxy = null, bool usepreconfigproxy = false, bool keeplinefeeds = false)
        {
            var http = new Http(proxy, new Uri(url));
            // Here both the content type and the accepted type are text/xml, unlike the form
            // posts, which pass no accepted type.
            var reply = await http.PostAsync(url, postData, "text/xml", "text/xml", timeout).ConfigureAwait(false);
            return new HttpPostReply(url, postData, reply, keeplinefeeds);
        }

        /// <summary>
        /// Posts raw HTTP text and returns the response as a standard <see cref="HttpPostReplyText"/>.
        /// </summary>
        /// <param name="url">The URL of the destination service.</param>
        /// <param name="postData">The raw text message body from a REST service.</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="proxy">Optional proxy configuration.</param>
        /// <param name="usepreconfigproxy">Whether to use the preconfigured default proxy settings.</param>
        /// <returns>The HTTP response.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static HttpPostReplyText HttpPostText(string url, string postData, int timeout, System.Net.IWebProxy proxy = null, bool usepreconfigproxy = false) =>
        AsyncTask.RunSync(() => HttpPostTextAsync(url, postData, timeout, proxy, usepreconfigproxy));

        /// <summary>
        /// Asynchronously posts raw HTTP text and returns the response as a standard <see cref="HttpPostReplyText"/>.
        /// </summary>
        public static async Task<HttpPostReplyText> HttpPostTextAsync(string url, string postData, int timeout = 60, System.Net.IWebProxy proxy = null, bool usepreconfigproxy = false)
        {
            var http = new Http(proxy, new Uri(url));
            // This uses the same form content type as HttpPostAsync; only the reply wrapper
            // differs, holding the response as text.
            var reply = await http.PostAsync(url, postData, "application/x-www-form-urlencoded", null, timeout).ConfigureAwait(false);
            return new HttpPostReplyText(url, postData, reply);
        }

        /// <summary>
        /// Posts form data and returns binary content (e.g. Image, PDF) as a standard <see cref="HttpPostReplyImage"/>.
        /// </summary>
        /// <param name="url">The URL of the destination service.</param>
        /// <param name="postData">The raw data to post.</param>
        /// <param name="depth">Bits per pixel if the response is an image (default: 32).</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="proxy">Optional proxy configuration.</param>
        /// <param name="usepreconfigproxy">Whether to use the preconfigured default proxy settings.</param>
        /// <returns>The HTTP response, including binary data and possible Base64 representation.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static HttpPostReplyImage HttpPostImage(string url, string postData, int depth = 32, int timeout = 60, System.Net.IWebProxy proxy = null, bool usepreconfigproxy = false) =>
        AsyncTask.RunSync(() => HttpPostImageAsync(url, postData, depth, timeout, proxy, usepreconfigproxy));

        /// <summary>
        /// Asynchronously posts form data and returns binary content (e.g. Image, PDF) as a standard <see cref="HttpPostReplyImage"/>.
        /// </summary>
        /// <param name="url">The URL of the destination service.</param>
        /// <param name="postData">The raw data to post.</param>
        /// <param name="depth">Bits per pixel if the response is an image (default: 32).</param>
        /// <param name="timeout">Timeout in seconds.</param>
        /// <param name="proxy">Optional proxy configuration.</param>
        /// <param name="usepreconfigproxy">Whether to use the preconfigured default proxy settings.</param>
        /// <returns>The HTTP response, including binary data and possible Base64 representation.</returns>
        public static async Task<HttpPostReplyImage> HttpPostImageAsync(string url, string postData, int depth = 32, int timeout = 60,
            System.Net.IWebProxy proxy = null, bool usepreconfigproxy = false)
        {
            var http = new Http(proxy, new Uri(url));
            var reply = await http.PostAsync(url, postData, "application/x-www-form-urlencoded", null, timeout).ConfigureAwait(false);
            // Depth is handed to the reply only, where it applies when the binary response is read
            // as an image.
            return new HttpPostReplyImage(url, postData, reply, depth);
        }

        #endregion

        #region URL encode/decode
        /// <summary>
        /// URL-encodes a string using the default encoding.
        /// </summary>
        /// <param name="s">String to URL-encode.</param>
        /// <returns>The URL-encoded string.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string UrlEncode(string s) => HttpUtility.UrlEncode(s);

        /// <summary>
        /// Decodes a URL-encoded string using the default encoding.
        /// </summary>
        /// <param name="s">String to decode.</param>
        /// <returns>The decoded string.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static string UrlDecode(string s) => HttpUtility.UrlDecode(s);

        /// <summary>
        /// Appends a URL-encoded value to the <see cref="StringBuilder"/>.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static StringBuilder AppendUrlEnc(this StringBuilder stringBuilder, string value)
        {
            // Null or empty values add nothing at all, so the caller's builder is returned
            // unchanged.
            if (string.IsNullOrEmpty(value)) return stringBuilder;
            return stringBuilder.Append(HttpUtility.UrlEncode(value));
        }

        /// <summary>
        /// Appends a URL-encoded value along with its tag name.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static StringBuilder AppendUrlEncOpt(this StringBuilder stringBuilder, string name, string value)
        {
            // The name is written only when there is a value; the name must already carry its own
            // separator, such as a trailing equals sign, because none is added here.
            if (string.IsNullOrEmpty(value)) return stringBuilder;
            return stringBuilder.Append(name).Append(HttpUtility.UrlEncode(value));
        }

        /// <summary>
        /// Appends a dictionary as key=value pairs, separated by '&amp;', to the URL.
        /// </summary>
        internal static StringBuilder AppendUrlDict(this StringBuilder stringBuilder, Dictionary<string, string> dict)
        {
            if (dict == null || dict.Count == 0) return stringBuilder;
            foreach (var kvp in dict)
            {
                // Entries with an empty key are skipped entirely, so no bare equals sign is
                // written.
                if (string.IsNullOrEmpty(kvp.Key)) continue;
                // The ampersand depends on the builder's length, so text already in the builder
                // counts as a previous pair.
                if (stringBuilder.Length > 0) stringBuilder.Append('&');
                stringBuilder.Append(HttpUtility.UrlEncode(kvp.Key));
                stringBuilder.Append('=');

                // An empty or null value still keeps its key, giving "key=" in the output.
                if (!string.IsNullOrEmpty(kvp.Value))
                    stringBuilder.Append(HttpUtility.UrlEncode(kvp.Value));
            }
            return stringBuilder;
        }
        #endregion

        #region XML encode/decode/extract
        /// <summary>
        /// Extracts all matching XML tag instances from a given source string.
        /// </summary>
        public static List<string> XMLExtractMulti(string xml, string tagname, bool getSecondInstance = false)
        {
            var startTag = $"<{tagname}>";
            var endTag = $"</{tagname}>";

            var results = new List<string>();
            // Tag search ignores case, and only a bare tag with no attributes matches, so a tag
            // written with attributes is not found.
            int pos = xml.IndexOf(startTag, StringComparison.OrdinalIgnoreCase);

            while (pos >= 0)
            {
                // The end tag is searched from the start tag onward, so an end tag that comes
                // before it is ignored.
                int end = xml.IndexOf(endTag, pos, StringComparison.OrdinalIgnoreCase);
                if (end < 0) break;

                if (getSecondInstance)
                {
                    // With getSecondInstance the match runs on to the next end tag, taking in one
                    // nested or following element of the same name.
                    end = xml.IndexOf(endTag, end + endTag.Length, StringComparison.OrdinalIgnoreCase);
                    if (end < 0) break;
                }

                // Each result includes both the start tag and the end tag, and nothing is decoded.
                var match = xml.Substring(pos, end + endTag.Length - pos);
                results.Add(match);

                // Searching resumes after the end tag just used, so results never overlap.
                pos = xml.IndexOf(startTag, end + endTag.Length, StringComparison.OrdinalIgnoreCase);
            }

            return results;
        }

        /// <summary>
        /// Encodes a string for XML by replacing special characters with their corresponding XML entities.
        /// </summary>
        public static string XMLEncode(string s)
        {
            // Both null and empty give an empty string, never null.
            if (String.IsNullOrEmpty(s)) return "";

            // The ampersand has to be replaced first; otherwise the ampersands in the entities
            // added later would be encoded a second time.
            return s.Replace("&", "&amp;")
                    .Replace("<", "&lt;")
                    .Replace(">", "&gt;")
                    .Replace("'", "&apos;")
                    .Replace("\"", "&quot;") ;
        }

        /// <summary>
        /// Decodes an XML-encoded string, optionally removing linefeeds.
        /// </summary>
        public static string XMLDecode(string s, bool keepLineFeed = false)
        {
            if (String.IsNullOrEmpty(s)) return "";

            // Without keepLineFeed, CR and LF are removed rather than turned into spaces, so lines
            // that were split are joined directly.
            if (!keepLineFeed)
                s = s.Replace("\r", "")
                     .Replace("\n", "");
            
            // The ampersand entity is decoded last, so that "&amp;lt;" becomes "&lt;" and not "<".
            return s.Replace("&lt;", "<")
                    .Replace("&gt;", ">")
                    .Replace("&quot;", "\"")
                    .Replace("&apos;", "'")
                    .Replace("&amp;", "&");
        }

        /// <summary>
        /// Extracts and decodes the value of an XML tag from a raw XML string.
        /// </summary>
        public static String XMLExtract(String xml, String token, bool keepLineFeeds = false, bool getSecondInstance = false)
        {
            // Every failure path gives an empty string, so a missing tag and an empty tag look the
            // same to the caller.
            if (String.IsNullOrEmpty(xml)) return "";

            var startTag = $"<{token}>";
            int startPos = xml.IndexOf(startTag, StringComparison.OrdinalIgnoreCase);
            if (startPos == -1) return "";

            var endTag = $"</{token}>";
            int endPos = xml.IndexOf(endTag, StringComparison.OrdinalIgnoreCase);
            if (endPos == -1) return "";

            int contentStart = startPos + startTag.Length;

            if (getSecondInstance)
            {
                startPos = xml.IndexOf(startTag, contentStart + startTag.Length, StringComparison.OrdinalIgnoreCase);
                if (startPos == -1) return "";
                contentStart = startPos + startTag.Length;
                endPos = xml.IndexOf(endTag, contentStart, StringComparison.OrdinalIgnoreCase);
            }

            var length = endPos - contentStart;
            // A zero or negative length gives an empty string instead of an exception from
            // Substring.
            if (length <= 0) return "";

            var xmlval = xml.Substring(contentStart, length);
            // The value is trimmed before decoding, so whitespace written as entities stays in the
            // result.
            return XMLDecode(xmlval.Trim(), keepLineFeeds);
        }

        /// <summary>
        /// Enumerates all values enclosed by a given XML tag.
        /// </summary>
        public static IEnumerable<string> GetXmlTagValues(string sourceXml, string tagName)
        {
            string startTag = $"<{tagName}>";
            string endTag = $"</{tagName}>";

            // Values are produced lazily, and each pass starts after the previous end tag, so
            // results follow document order without overlap.
            int searchOffset = 0;
            while (searchOffset < sourceXml.Length)
            {
                int startTokenOffset = sourceXml.IndexOf(startTag, searchOffset, StringComparison.OrdinalIgnoreCase);
                if (startTokenOffset == -1)
                    yield break;

                int endTokenOffset = sourceXml.IndexOf(endTag, startTokenOffset + startTag.Length, StringComparison.OrdinalIgnoreCase);
                if (endTokenOffset == -1)
                    yield break;

                // This yields only the inner text, without the tags and without decoding.
                yield return sourceXml.Substring(startTokenOffset + startTag.Length, endTokenOffset - startTokenOffset - startTag.Length);

                searchOffset = endTokenOffset + endTag.Length;
            }
        }

        /// <summary>
        /// Extracts and parses an integer from an XML tag.
        /// </summary>
        public static int XMLExtractI(string raw_xml, string token)
        {
            int result;
            // A missing tag or a value that does not parse gives 0, which cannot be told apart
            // from a real zero.
            return int.TryParse(XMLExtract(raw_xml, token), out result) ? result : 0;
        }

        /// <summary>
        /// Extracts and parses a decimal from an XML tag.
        /// </summary>
        public static Decimal XMLExtractDecimal(string raw_xml, string token)
        {
            Decimal result;
            // Parsing uses the current culture, so the decimal separator that is accepted depends
            // on the machine's settings.
            return Decimal.TryParse(XMLExtract(raw_xml, token), out result) ? result : Decimal.Zero;
        }

        /// <summary>
        /// Extracts and parses a boolean from an XML tag.
        /// </summary>
        public static bool XMLExtractBool(string raw_xml, string token)
        {
            String temp = XMLExtract(raw_xml, token).Trim();
            // Only "1", "yes" and "true" count as true, the last two in any case; anything else,
            // including a missing tag, is false.
            return temp == "1" || temp.Equals("yes", StringComparison.OrdinalIgnoreCase) || temp.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Extracts and parses a nullable date from an XML tag.
        /// </summary>
        public static DateTime? XMLExtractNullableDate(string raw_xml, string token)
        {
            String temp = XMLExtract(raw_xml, token);
            DateTime result;
            // A missing tag or an unparsable date gives null instead of an exception; the current
            // culture decides which formats are accepted.
            return (String.IsNullOrEmpty(temp) || !DateTime.TryParse(temp, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out result)) ? (DateTime?)null : result;
        }

        /// <summary>
        /// Extracts and parses a DateTime from an XML tag.
        /// </summary>
        public static DateTime XMLExtractDateTime(string raw_xml, string token)
        {
            String temp = XMLExtract(raw_xml, token);
            DateTime result;
            // This is the same as the nullable form, except that failure gives DateTime.MinValue
            // instead of null.
            return (String.IsNullOrEmpty(temp) || !DateTime.TryParse(temp, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out result)) ? DateTime.MinValue : result;
        }

        /// <summary>
        /// Parses pipe-delimited key=value pairs into a dictionary.
        /// </summary>
        public static Dictionary<string, string> PipeDelimitedMatchedPairs2Dictionary(string src)
        {
            Dictionary<string, string> nvp = new Dictionary<string, string>();
            // Items that have no equals sign are dropped without a report.
            string[] aitems = src.Split('|');
            foreach (String aitem in aitems)
            {
                if (aitem.IndexOf('=') != -1)
                {
                    // The split happens at the first equals sign, so "a=b=c" gives the key "a" and
                    // the value "b=c".
                    int nPos = aitem.IndexOf('=');
                    // Add throws on a repeated key, so input with a duplicate name fails instead
                    // of overwriting.
                    nvp.Add(aitem.Substring(0, nPos), aitem.Substring(nPos + 1));
                }
            }
            return nvp;
        }

        /// <summary>
        /// Converts a dictionary into a pipe-delimited key=value string.
        /// </summary>
        public static string Dictionary2PipeDelimitedMatchedPairs(Dictionary<string, string> src)
        {
            var sb = new StringBuilder();
            // Nothing is escaped, so a key or value that contains a pipe or equals sign cannot be
            // read back by PipeDelimitedMatchedPairs2Dictionary.
            foreach (KeyValuePair<string, string> data in src)
            {
                if (sb.Length > 0) sb.Append('|');
                sb.Append(data.Key);
                sb.Append('=');
                sb.Append(data.Value);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Parses all XML tags into a dictionary of key-value pairs.
        /// </summary>
        public static void XMLExtractAll(string raw_xml, Dictionary<string, string> userfields, List<string> fields2skip)
        {
            // This is a hand-written state machine, not an XML parser: each leaf element's name
            // and text go into userfields, an element that holds others is not stored itself, and
            // attributes and entities get no special handling.
            parse_mode mode = parse_mode.None;
            StringBuilder tag = new StringBuilder(128);
            StringBuilder txt = new StringBuilder(128);

            var src = raw_xml;
            for (int i = 0; i < src.Length; i++)
            {
                char c = src[i];

                switch(c)
                {
                    // A '<' seen while in Body might begin a closing tag; Probation waits to see
                    // if a '/' comes next.
                    case '<':
                    switch (mode)
                    {
                    case parse_mode.None:
                        mode = parse_mode.StartTag;
                        tag.Clear();
                        txt.Clear();
                        break;

                    // A '<' in StartTag, Probation or EndTag mode changes nothing.
                    case parse_mode.Body:
                        mode = parse_mode.Probation;
                        break;
                    }
                    break;

                // A '/' right after a '<' ends the element; in Body mode it is text, and elsewhere
                // it is dropped.
                case '/':
                    if (mode == parse_mode.Body)
                        txt.Append(c);
                    else if (mode == parse_mode.Probation)
                    {
                    mode = parse_mode.EndTag;
                    // Names in fields2skip, compared ignoring ASCII case, are not added to the
                    // dictionary.
                    if (fields2skip.ContainsOrdinalCaseInsensitive(tag))
                        break;
                    // Name and text are trimmed before they are stored; an element name that occurs
                    // again keeps its last text.
                    userfields[tag.ToString().Trim()] = txt.ToString().Trim();
                    tag.Clear();
                    txt.Clear();
                    }
                    break;

                case '>':
                    switch (mode)
                {
                    case parse_mode.StartTag:
                        mode = parse_mode.Body;
                        break;

                    // The '>' of a closing tag returns to None, which makes the next '<' clear the
                    // buffers and start a new name.
                    case parse_mode.EndTag:
                        mode = parse_mode.None;
                        break;

                    // In Body mode a '>' is text.
                    case parse_mode.Body:
                        txt.Append(c);
                        break;

                    default:
                        // no mode transition
                        break;
                }
                break;
                default:
                // The characters of a closing tag's name are not collected in EndTag mode, so the
                // stored name always comes from the opening tag.
                switch (mode)
                {
                    case parse_mode.StartTag:
                            tag.Append(c);
                        break;

                    case parse_mode.Body:
                        txt.Append(c);
                        break;

                    // A '<' that no '/' follows opens a nested element, which starts a new name.
                    case parse_mode.Probation:
                        mode = parse_mode.StartTag;
                        tag.Clear();
                        txt.Clear();
                        tag.Append(c);
                        break;
                    }
                    break;
            }
        }
        }

        /// <summary>
        /// Checks whether the list contains the given text, ignoring ASCII letter case.
        /// </summary>
        private static bool ContainsOrdinalCaseInsensitive(this List<string> list, StringBuilder str)
        {
            // A null or empty list never matches.
            if (list == null || list.Count == 0)
                return false;

            foreach (var s in list)
            {
                if (str.EqualsOrdinalCaseInsensitive(s))
                    return true;
            }

            return false;
        }

        private static bool EqualsOrdinalCaseInsensitive(this StringBuilder left, string right)
        {
            // Strings of different length can never match under ASCII-only case folding, so the
            // per-character loop is skipped.
            if (left == null || right == null || left.Length != right.Length)
                return false;

            // Progressively converting a diff char from uppercase to lowercase if needed
            // is theoretically more performant than converting the whole string to lowercase.
            for (int i = 0; i < left.Length; i++)
            {
                char cl = left[i], cr = right[i];
                if (cl != cr)
                {
                    // OR-ing with a space (0x20) turns only A to Z into lower case; letters
                    // outside ASCII must match exactly.
                    if (cl >= 'A' && cl <= 'Z') cl = (char)(cl | ' ');
                    if (cr >= 'A' && cr <= 'Z') cr = (char)(cr | ' ');
                    if (cl != cr) return false;
                }
            }

            return true;
        }
        #endregion

        #region Parameter extensions
        public static string parameters(string parameter)
        {
            // Blank input, including whitespace only, gives an empty string, so the first
            // parameter can be left out.
            if (string.IsNullOrWhiteSpace(parameter)) return "";
            return parameter;
        }
        public static string and(string nextparameter)
        {
            if (string.IsNullOrWhiteSpace(nextparameter)) return "";
            // The ampersand is added only when there is a parameter, so chaining optional fields
            // never doubles the separator.
            return "&" + nextparameter;
        }
        public static string required(string fieldname, string fieldvalue)
        {
            // A blank value still writes "name=", so the field is sent even when it is empty.
            if (string.IsNullOrWhiteSpace(fieldvalue)) return fieldname + "=";
            return fieldname + "=" + fieldvalue;
        }
        public static string optional(string fieldname, string fieldvalue)
        {
            // Blank values leave out the whole pair, name included.
            if (string.IsNullOrWhiteSpace(fieldvalue)) return "";
            return fieldname + "=" + fieldvalue;
        }
        public static string defaulted(string fieldname, string fieldvalue, string defaultvalue)
        {
            // The default is used as it is given, even if it is blank too.
            return fieldname + "=" + (!string.IsNullOrWhiteSpace(fieldvalue) ? fieldvalue : defaultvalue);
        }
        #endregion

        #region XML extensions
        /// <summary>
        /// Values are not URL-encoded here; callers must encode them before passing them in.
        /// </summary>
        public static string xml(string fieldname, string fieldvalue, bool encode = true)
        {
            // With encode set to false the value goes in raw, so it must already be valid XML
            // text.
            return "<" + fieldname + ">" + (encode ? XMLEncode(fieldvalue) : fieldvalue) + "</" + fieldname + ">";
        }
        public static string optionalxml(string fieldname, string fieldvalue)
        {
            // Whitespace-only values are left out here, although the StringBuilder forms only
            // leave out null or empty ones.
            if (string.IsNullOrWhiteSpace(fieldvalue)) return "";
            return xml(fieldname, fieldvalue);
        }
        #endregion

        #region XML extensions
        /// <summary>
        /// Appends an XML element with an integer value, written as text, to the <see cref="StringBuilder"/>,
        /// optionally encoding the value.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        internal static StringBuilder AppendXml(this StringBuilder stringBuilder, string tagName, int tagValue, bool encode = true)
            => stringBuilder.AppendXml(tagName, tagValue.ToString(), encode);

        /// <summary>
        /// Appends an XML element with a string value to the <see cref="StringBuilder"/>,
        /// optionally encoding the value.
        /// </summary>
        internal static StringBuilder AppendXml(this StringBuilder stringBuilder, string tagName, string tagValue, bool encode = true)
            => stringBuilder.Append('<').Append(tagName).Append('>')
                            .Append(encode ? XMLEncode(tagValue) : tagValue)
                            .Append("</").Append(tagName).Append('>');

        /// <summary>
        /// Appends an XML element with an integer value to the <see cref="StringBuilder"/>.
        /// </summary>
        internal static StringBuilder AppendXml(this StringBuilder stringBuilder, string tagName, int tagValue)
            => stringBuilder.Append('<').Append(tagName).Append('>')
                            .Append(tagValue)
                            .Append("</").Append(tagName).Append('>');

        /// <summary>
        /// Appends an XML element containing dictionary values as pipe-separated "key=value" pairs.
        /// </summary>
        internal static StringBuilder AppendXml(this StringBuilder stringBuilder, string tagName, Dictionary<string, string> dictionary, bool encode = true)
        {
            // A pipe comes before every pair except the first, for example "<t>a=1|b=2</t>".
            var once = false;
            stringBuilder.Append('<').Append(tagName).Append('>');
            // The tag is written even for an empty dictionary, giving "<t></t>"; use AppendXmlOpt
            // to leave it out.
            foreach (var kvp in dictionary)
            {
                if (once) stringBuilder.Append('|');
                else once = true; // optimization: skip Append('|') for the first pair
                stringBuilder.Append(encode ? XMLEncode(kvp.Key) : kvp.Key);
                stringBuilder.Append('=');
                stringBuilder.Append(encode ? XMLEncode(kvp.Value) : kvp.Value);
            }
            return stringBuilder.Append("</").Append(tagName).Append('>');
        }

        /// <summary>
        /// Conditionally appends an XML element with a string value if the value is not null or empty.
        /// Optionally XML-encodes the value.
        /// </summary>
        internal static StringBuilder AppendXmlOpt(this StringBuilder stringBuilder, string tagName, string tagValue, bool encode = true)
        {
            // Null or empty values are dropped, but a value of spaces is still written.
            if (string.IsNullOrEmpty(tagValue)) return stringBuilder;
            return AppendXml(stringBuilder, tagName, tagValue, encode);
        }

        /// <summary>
        /// Conditionally appends an XML element if the dictionary is not null or empty
        /// </summary>
        internal static StringBuilder AppendXmlOpt(this StringBuilder stringBuilder, string tagName, Dictionary<string, string> dictionary, bool encode = true)
        {
            if (dictionary == null || dictionary.Count == 0)
                return stringBuilder;

            // inspect whether we actually have data else the insertion task would add an empty tag
            bool hasData = false;
            foreach (var value in dictionary.Values)
                if (!string.IsNullOrEmpty(value)) { hasData = true; break; }
            if (!hasData) return stringBuilder;

            // An empty tagName writes the children straight into the builder, with no wrapper
            // element.
            if(tagName != "") stringBuilder.Append('<').Append(tagName).Append('>');
            foreach (var kvp in dictionary)
                AppendXmlOpt(stringBuilder, kvp.Key, kvp.Value, encode);

            return tagName != "" ? stringBuilder.Append("</").Append(tagName).Append('>') : stringBuilder;
        }
        #endregion

        #region String manipulation
        /// <summary>
        /// Converts a boolean-like string ("Yes", "True", "1") to "yes" or "no".
        /// </summary>
        public static string yesno(string s)
        {
            // Substring matching is used, so any string that contains "1", "yes" or "true"
            // anywhere gives "yes".
            return s.IndexOf("Yes", StringComparison.OrdinalIgnoreCase) == -1 &&
                   s.IndexOf("True", StringComparison.OrdinalIgnoreCase) == -1 &&
                   s.IndexOf("1", StringComparison.OrdinalIgnoreCase) == -1 ? "no" : "yes";
        }

        /// <summary>
        /// Extension method for bool
        /// </summary>
        public static string ToYesNo(this bool flag)
        {
            return flag ? "yes" : "no";
        }

        /// <summary>
        /// Returns "yes", "no", or empty if unknown.
        /// </summary>
        public static string optionalyesno(string s)
        {
            var yes = s.IndexOf("Yes", StringComparison.OrdinalIgnoreCase) != -1 ||
                      s.IndexOf("True", StringComparison.OrdinalIgnoreCase) != -1 ||
                      s.IndexOf("1", StringComparison.OrdinalIgnoreCase) != -1;

            // Both flags can be true at once, for example "yes or no"; then yes wins.
            var no = s.IndexOf("No", StringComparison.OrdinalIgnoreCase) != -1 ||
                     s.IndexOf("False", StringComparison.OrdinalIgnoreCase) != -1 ||
                     s.IndexOf("0", StringComparison.OrdinalIgnoreCase) != -1;

            // Only input that contains neither a yes token nor a no token gives an empty string.
            if (!yes && !no) return "";
            return !yes ? "no" : "yes";
        }

        public static int safe_str_to_int(string s, int dflt)
        {
            int i;
            // A blank value or one that cannot be parsed gives dflt; parsing uses the current
            // culture.
            return (string.IsNullOrWhiteSpace(s) || !int.TryParse(s, out i)) ? dflt : i;
        }

        public static bool safe_str_to_bool(string s, bool dflt = false)
        {
            // Null, empty and whitespace-only input give dflt without throwing.
            if (s == null)
                return dflt;

            // Trim + Length == 0 still avoids parsing path for common empty-input case
            s = s.Trim();
            switch (s.Length)
            {
                case 0:
                    return dflt;

                // A single character is tested against fixed letters and digits; any other single
                // character gives dflt.
                case 1:
                    // Single-char shortcuts (Y/N, T/F, 1/0)
                    char c = s[0];
                    if (c == 'y' || c == 'Y' || c == 't' || c == 'T' || c == '1')
                        return true;
                    if (c == 'n' || c == 'N' || c == 'f' || c == 'F' || c == '0')
                        return false;
                    return dflt;

                default:
                    // Compare ignoring case, no culture signatures
                    if (s.Equals("yes", StringComparison.OrdinalIgnoreCase) ||
                        s.Equals("true", StringComparison.OrdinalIgnoreCase))
                        return true;

                    if (s.Equals("no", StringComparison.OrdinalIgnoreCase) ||
                        s.Equals("false", StringComparison.OrdinalIgnoreCase))
                        return false;

                    return dflt;
            }
        }
        public static double safe_str_to_double(string s, double dflt, int decimals = 2)
         => (double)safe_str_to_decimal(s, (decimal)dflt, decimals);

        public static decimal safe_str_to_decimal(string s, decimal dflt, int decimals = 2)
        {
            if (string.IsNullOrWhiteSpace(s))
                return dflt;

            decimal val;
            // An unparsable value falls back to dflt, and dflt is rounded as well; rounding goes
            // away from zero, so 2.345 with 2 decimals gives 2.35.
            return Math.Round(decimal.TryParse(s, out val) ? val : dflt, decimals, MidpointRounding.AwayFromZero);
        }

        public static string safe_str_to_amount(string s, string dflt)
        {
            double val;
            // The value is cut off, not rounded, to cents: 12.349 gives "12.34"; it is cut as a
            // decimal, so 1.13 stays 1.13. N2 adds group separators from the current culture, for
            // example "1,234.50".
            return (string.IsNullOrWhiteSpace(s) || !double.TryParse(s, out val)) ? dflt : string.Format("{0:N2}", Math.Truncate((decimal)val * 100) / 100);
        }

        public static Enum safe_str_to_enum(string s, Type enumtype, Enum dflt)
        {
            if (string.IsNullOrWhiteSpace(s))
                return dflt;
            try
            {
                // Enum names are matched ignoring case, and any parse failure gives dflt.
                return (Enum)Enum.Parse(enumtype, s, true);
            }
            catch
            {
                return dflt;
            }
        }

        public static DateTime safe_str_to_date(string s, DateTime dflt)
          => safe_str_to_datetime(s, dflt);

        public static DateTime safe_str_to_datetime(string s, DateTime dflt)
        {
            DateTime dt;
            // Both blank and unparsable input fall back to dflt, using the current culture's date
            // formats.
            return (string.IsNullOrWhiteSpace(s) || !DateTime.TryParse(s, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out dt)) ? dflt : dt;
        }

        public static DateTime? safe_str_to_nullable_datetime(string s, DateTime? dflt)
        {
            if (string.IsNullOrWhiteSpace(s))
                return null;
            DateTime dt;
            return (!DateTime.TryParse(s, DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out dt)) ? dflt : dt; 
        }

        public static string FormatCurrency(string value)
        {
            if (value == null) return "";
            // Empty, "na" and "n/a" are passed through as they are; any other text that does not
            // parse is shown as $0.00.
            if (value == "" || value.Equals("na", StringComparison.OrdinalIgnoreCase) || value.Equals("n/a", StringComparison.OrdinalIgnoreCase)) return value;

            double dVal;
            if (!double.TryParse(value, out dVal))
                dVal = 0;

            // The format is fixed to en-US, so the output always has the dollar form, for example
            // "$1,234.50", whatever the current culture.
            return dVal.ToString("C", System.Globalization.CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// Serializes an object’s public properties into a query string format.
        /// </summary>
        public static string ReflectGet(object obj)
        {
            var sb = new StringBuilder();
            // Only public properties with a non-empty ToString() are written; names are not
            // escaped, only values are.
            foreach(var prop in obj.GetType().GetProperties())
            {
                var value = prop.GetValue(obj, null)?.ToString();
                if (!string.IsNullOrEmpty(value)) {
                    if (sb.Length != 0) 
                        sb.Append('&');
                    sb.Append(prop.Name);
                    sb.Append('=');
                    sb.Append(Uri.EscapeDataString(value));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Applies matching query string parameters to an object’s writable properties.
        /// </summary>
        public static void ReflectSet(object obj, IDictionary<string, string> queryString)
        {
            // Null arguments are a no-op.
            if (obj == null || queryString == null)
                return;

            PropertyInfo[] properties = obj.GetType().GetProperties();
            foreach (var kvp in queryString)
            {
                try
                {
                    var prop = GetProperty(properties, kvp.Key);
                    if (prop != null && prop.CanWrite)
                        prop.SetValue(obj, Convert.ChangeType(kvp.Value, prop.PropertyType, null), null);
                }
                catch {} // ignore property assignment errors
            }
        }

        private static PropertyInfo GetProperty(PropertyInfo[] properties, string propertyName)
        {
            if (properties == null || properties.Length == 0 || string.IsNullOrEmpty(propertyName))
                return null;
            foreach (var pi in properties)
                if(pi.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase)) return pi;
            return null;
        }
        #endregion

        #region Deep Clone with reflection
        /// <summary>
        /// Only public fields are copied; properties are not copied.
        /// </summary>
        public static void CopyFieldsTo<T>(this T source, T target) where T : class => CopyFields(typeof(T), source, target);

        private static void CopyFields(Type type, object source, object target)
        {
            foreach (var field in type.GetFields())
            {
                var fieldType = field.FieldType;
                var sourceValue = field.GetValue(source);

                // If the field is a primitive type directly copy the field
                if (fieldType.IsValueType || fieldType == typeof(string) || sourceValue == null)
                {
                    field.SetValue(target, sourceValue);
                }
                else
                {
                    // Else, recursively copy the properties
                    var targetValue = field.GetValue(target);
                    // If the target field is null, that nested object is left null and not
                    // created.
                    if (targetValue != null)
                        CopyFields(fieldType, sourceValue, targetValue);
                }
            }
        }

        #endregion

        #region testing

        public static HttpPostReply FakeReply(HttpPostReply reply, string _response, string _description, string url)
        {
            reply.response = _response;
            // Fake replies always get the response code "2".
            reply.responsecode = "2";
            reply.description = _description;
            reply.responseurl = url;
            return reply;
        }

        public static HttpPostReplyText FakeReplyText(HttpPostReplyText reply, string _response, int code, string _description, string url)
        {
            reply.response = _response;
            reply.responsecode = code;
            reply.description = _description;
            reply.responseurl = url;
            return reply;
        }

        public static HttpPostReplyImage FakeReplyImage(HttpPostReplyImage reply, string _response, int code, string _description, string url)
        {
            reply.response = _response;
            reply.responsecode = code;
            reply.description = _description;
            reply.responseurl = url;
            return reply;
        }
        #endregion

        /// <summary>
        /// These are the states of XMLExtractAll's character scanner.
        /// </summary>
        private enum parse_mode
        {
            None = 0,
            StartTag = 1,
            Body = 2,
            Probation = 3,
            EndTag = 4,
        }
    }
}
