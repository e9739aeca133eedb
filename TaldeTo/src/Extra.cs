/*
 * Sends get-extra and set-extra requests as URL-encoded form posts and turns the replies into
 * typed result objects. A request can go to statsURL plus a fixed path through an Http helper that
 * uses the shared proxy. It can also go to the same path through a caller-supplied HttpClient
 * whose BaseAddress gives the host. Connection settings live on a lazily created TaldeTo parent
 * that the wrapper properties read and write through, while AddVersionHeader stays on this object
 * and is copied onto each Http. The reply constructors parse the datablock only when the response
 * text contains Success.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace TaldeTo
{
    public class Extra
    {
        #region Default URLs
        /// <summary>
        /// Both paths start with a slash; they are either appended to statsURL or resolved against
        /// HttpClient.BaseAddress, where that leading slash replaces any path the base address
        /// already has.
        /// </summary>
        private const string GET_EXTRA_BASE_URL = "/wswebservices/getextra.asp";
        private const string SET_EXTRA_BASE_URL = "/wswebservices/setextra.asp";
        #endregion

        //some properties are overshadowed here for intellisense purposes only
        public TaldeTo Parent;
        public String transURL {
            get {
                if (Parent == null) {
                    Parent = new TaldeTo();
                }
                return Parent.transURL;
            } set {
                if (Parent == null) {
                    Parent = new TaldeTo();
                }
                Parent.transURL = value;
            }
        } //overshadowed for intellisense only
        public String statsURL
        {
            get
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                return Parent.statsURL;
            }
            set
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                Parent.statsURL = value;
            }
        } //overshadowed for intellisense only
        public System.Net.IWebProxy Proxy
        {
            get
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                return Parent.Proxy;
            }
            set
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                Parent.Proxy = value;
            }
        } //overshadowed for intellisense only
        public bool UsePreconfigProxy
        {
            get
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                return Parent.UsePreconfigProxy;
            }
            set
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                Parent.UsePreconfigProxy = value;
            }
        } //overshadowed for intellisense only
        public bool debug
        {
            get
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                return Parent.debug;
            }
            set
            {
                if (Parent == null)
                {
                    Parent = new TaldeTo();
                }
                Parent.debug = value;
            }
        } //overshadowed for intellisense only
        /// <summary>
        /// Not forwarded to Parent: each request copies this value onto its own Http instance, so a
        /// change affects later calls only.
        /// </summary>
        public bool AddVersionHeader { get; set; } = true;

        public Extra()
        {
        }

        public Extra(bool Debug)
        {
            debug = Debug;
        }

        /// <summary>
        /// Both values are written through to Parent, but the requests in this class build their
        /// URLs from statsURL alone.
        /// </summary>
        public Extra(string transurl, string statsurl)
        {
            transURL = transurl;
            statsURL = statsurl;
        }

        /// <summary>
        /// Returns the reply itself rather than a Task by running GetExtraAsync through
        /// AsyncTask.RunSync, so the same statsURL check and timeout rule apply.
        /// </summary>
        public GetExtraReply GetExtra(GetExtraRequest request, int timeout = 60)
        {
            return AsyncTask.RunSync(() => GetExtraAsync(request, timeout));
        }

        public async Task<GetExtraReply> GetExtraAsync(GetExtraRequest request, int timeout = 60)
        {
            // A null, empty or whitespace statsURL yields a Fail reply with responsecode 1 and no
            // network call, rather than an exception.
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new GetExtraReply() { response = "Fail", responsecode = "1", description = "statsURL is not set." };
            }
            // Plain concatenation: no slash is added to or removed from statsURL before the path.
            string url = statsURL + GET_EXTRA_BASE_URL;
            Http http = new Http(Proxy, new Uri(url));
            http.AddVersionHeader = AddVersionHeader;
            string httppostbody = request.Serialize();
            // A timeout of 0 is replaced by 60, so 0 never reaches PostAsync; any other value,
            // negative included, passes through unchanged.
            Http.IResponse httpResponse = await http.PostAsync(url, httppostbody, "application/x-www-form-urlencoded", timeout: (timeout != 0 ? timeout : 60)).ConfigureAwait(false);
            return new GetExtraReply(new HttpPostReply(url, httppostbody, httpResponse, false), debug);
        }

        /// <summary>
        /// Uses the caller's HttpClient instead of statsURL and Proxy; a null BaseAddress returns a
        /// Fail reply with responsecode 1 before anything is sent.
        /// </summary>
        public async Task<GetExtraReply> GetExtraAsync(System.Net.Http.HttpClient httpClient, GetExtraRequest request, int timeout = 60)
        {
            if (httpClient.BaseAddress == null)
            {
                return new GetExtraReply() { response = "Fail", responsecode = "1", description = "HttpClient BaseAddress is not set." };
            }
            // No proxy or URI is given to Http here; the relative path travels with httpClient in
            // the PostAsync call below.
            Http http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            string httppostbody = request.Serialize();
            Http.IResponse httpResponse = await http.PostAsync(httpClient, GET_EXTRA_BASE_URL, httppostbody, "application/x-www-form-urlencoded", timeout: (timeout != 0 ? timeout : 60)).ConfigureAwait(false);
            // The URL echoed in the reply is rebuilt from BaseAddress, so a base whose path is
            // /app/ is reported as /wswebservices/getextra.asp on the same host.
            return new GetExtraReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_EXTRA_BASE_URL).ToString(), httppostbody, httpResponse, false), debug);
        }

        public SetExtraReply SetExtra(SetExtraRequest request, int timeout = 60)
        {
            return AsyncTask.RunSync(() => SetExtraAsync(request, timeout));
        }

        public async Task<SetExtraReply> SetExtraAsync(SetExtraRequest request, int timeout = 60)
        {
            if (string.IsNullOrWhiteSpace(statsURL))
            {
                return new SetExtraReply() { response = "Fail", responsecode = "1", description = "statsURL is not set." };
            }
            string url = statsURL + SET_EXTRA_BASE_URL;
            Http http = new Http(Proxy, new Uri(url));
            http.AddVersionHeader = AddVersionHeader;
            string httppostbody = request.Serialize();
            Http.IResponse httpResponse = await http.PostAsync(url, httppostbody, "application/x-www-form-urlencoded", timeout: (timeout != 0 ? timeout : 60)).ConfigureAwait(false);
            return new SetExtraReply(new HttpPostReply(url, httppostbody, httpResponse, false), debug);
        }

        public async Task<SetExtraReply> SetExtraAsync(System.Net.Http.HttpClient httpClient, SetExtraRequest request, int timeout = 60)
        {
            if (httpClient.BaseAddress == null)
            {
                return new SetExtraReply() { response = "Fail", responsecode = "1", description = "HttpClient BaseAddress is not set." };
            }
            Http http = new Http(null, null);
            http.AddVersionHeader = AddVersionHeader;
            string httppostbody = request.Serialize();
            Http.IResponse httpResponse = await http.PostAsync(httpClient, SET_EXTRA_BASE_URL, httppostbody, "application/x-www-form-urlencoded", timeout: (timeout != 0 ? timeout : 60)).ConfigureAwait(false);
            return new SetExtraReply(new HttpPostReply(new Uri(httpClient.BaseAddress, SET_EXTRA_BASE_URL).ToString(), httppostbody, httpResponse, false), debug);
        }

        /// <summary>
        /// Every field is sent on each request: strings default to empty and ints to 0, so an unset
        /// gateid still goes out as gateid=0.
        /// </summary>
        public class GetExtraRequest
        {
            public String username = "";
            public String password = "";
            public int clientid;
            public int siteid;
            public int gateid;
            public String extrakey = "";

            /// <summary>
            /// Builds the fields in a fixed order, username, password, clientid, siteid, gateid,
            /// extrakey; strings pass through Utility.AppendUrlEnc and ints are appended as
            /// decimal, e.g. clientid 12, siteid 3, gateid 0 gives
            /// clientid=12&amp;siteid=3&amp;gateid=0.
            /// </summary>
            internal String Serialize()
            {
                return Utility.AppendUrlEnc(Utility.AppendUrlEnc(Utility.AppendUrlEnc(new StringBuilder(128).Append("username="), username).Append("&password="), password).Append("&clientid=").Append(clientid).Append("&siteid=").Append(siteid).Append("&gateid=").Append(gateid).Append("&extrakey="), extrakey).ToString();
            }
        }

        public class SetExtraRequest
        {
            public String username = "";
            public String password = "";
            public int clientid;
            public int siteid;
            public int gateid;
            public String extrakey = "";
            public Dictionary<String, String> userfields = new Dictionary<string, string>();

            internal String Serialize()
            {
                StringBuilder sb = Utility.AppendUrlEnc(Utility.AppendUrlEnc(Utility.AppendUrlEnc(new StringBuilder(256).Append("username="), username).Append("&password="), password).Append("&clientid=").Append(clientid).Append("&siteid=").Append(siteid).Append("&gateid=").Append(gateid).Append("&extrakey="), extrakey);
                // Pairs follow the dictionary's enumeration order; a key equal to a fixed name
                // such as gateid is still appended, so that name then appears twice in the body.
                foreach (KeyValuePair<String, String> kvp in userfields)
                {
                    // A Dictionary never holds a null key, so this skips empty or whitespace keys
                    // with their values; e.g. entries "" and "color" with value "red" add only
                    // &color=red.
                    if (!String.IsNullOrWhiteSpace(kvp.Key))
                    {
                        sb.Append('&');
                        sb.Append(Utility.UrlEncode(kvp.Key));
                        sb.Append('=');
                        _ = Utility.AppendUrlEnc(sb, kvp.Value);
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// On any non-success response gateid and extraid stay 0 while extrakey and userfields stay
        /// empty, so callers must check response first.
        /// </summary>
        public class GetExtraReply
        {
            public String response;
            public String responsecode;
            public String description;
            public String responseurl;
            public int gateid;
            public int extraid;
            public String extrakey;
            public Dictionary<String, String> userfields = new Dictionary<string, string>();
            public String senddata;
            public String recvdata;

            public GetExtraReply()
            {
                Clear();
            }

            internal GetExtraReply(HttpPostReply httpReply, bool isDebug)
            {
                String body = httpReply.recvdata;
                String dataBlock = Utility.XMLExtract(body, "datablock", false, false);
                response = httpReply.response;
                responsecode = httpReply.responsecode;
                description = httpReply.description;
                responseurl = httpReply.responseurl;
                senddata = (isDebug ? httpReply.senddata : "");
                recvdata = (isDebug ? body : "");
                userfields = new Dictionary<string, string>();
                extrakey = "";
                // A case-insensitive substring test: any response containing success passes, and a
                // null response stops here.
                if (httpReply.response == null || httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) == -1)
                {
                    //Clients *ARE* supposed to check Response after a successful transaction.
                    return;
                }
                extraid = Utility.XMLExtractI(dataBlock, "extraid");
                // Every datablock element except extraid goes into userfields; gateid and extrakey
                // are not in the skip list.
                Utility.XMLExtractAll(dataBlock, userfields, _fieldsToSkipDefault);
                gateid = Utility.XMLExtractI(dataBlock, "gateid");
                extrakey = Utility.XMLExtract(dataBlock, "extrakey", false, false);
            }

            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                gateid = 0;
                extraid = 0;
                extrakey = "";
                userfields.Clear();
                senddata = "";
                recvdata = "";
            }

            /// <summary>
            /// Unlike the constructor, this needs response to equal Success exactly, ignoring case,
            /// and must run after response is set; a freshly cleared instance returns at once. It
            /// refreshes extraid and userfields but leaves gateid and extrakey as they were.
            /// </summary>
            internal void Deserialize(String xml)
            {
                if (response == null || !response.Equals("Success", StringComparison.OrdinalIgnoreCase))
                {
                    //Clients *ARE* supposed to check Response after a successful transaction.
                    return;
                }
                String dataBlock = Utility.XMLExtract(xml, "datablock", false, false);
                extraid = Utility.XMLExtractI(dataBlock, "extraid");
                userfields.Clear();
                Utility.XMLExtractAll(dataBlock, userfields, _fieldsToSkipDefault);
            }
            /// <summary>
            /// Static and shared by every GetExtraReply; names listed here are left out of
            /// userfields.
            /// </summary>
            private static readonly List<String> _fieldsToSkipDefault = new List<string>() { "extraid" };
        }

        /// <summary>
        /// Only extraid is read from the datablock, and it stays 0 unless the response contains
        /// Success.
        /// </summary>
        public class SetExtraReply
        {
            public String response;
            public String responsecode;
            public String description;
            public String responseurl;
            public int extraid;
            public String senddata;
            public String recvdata;

            public SetExtraReply()
            {
                Clear();
            }

            internal SetExtraReply(HttpPostReply httpReply, bool isDebug)
            {
                String body = httpReply.recvdata;
                String dataBlock = Utility.XMLExtract(body, "datablock", false, false);
                response = httpReply.response;
                responsecode = httpReply.responsecode;
                description = httpReply.description;
                responseurl = httpReply.responseurl;
                senddata = (isDebug ? httpReply.senddata : "");
                recvdata = (isDebug ? body : "");
                if (httpReply.response == null || httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) == -1)
                {
                    //Clients *ARE* supposed to check Response after a successful transaction.
                    return;
                }
                extraid = Utility.XMLExtractI(dataBlock, "extraid");
            }

            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                extraid = 0;
                senddata = "";
                recvdata = "";
            }
        }
    }
}
