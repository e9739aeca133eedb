/*
 * Tests the TaldeTo library's offline helpers with xUnit. They cover card and contact checks on a
 * Validate taken from a TaldeTo object, x-callback URIs that Launch builds and parses back,
 * ValidatedDictionary's rules file and key filtering, and the XML, URL and pipe-string helpers.
 * The last class checks the early "Fail" replies given when no address is set. It writes the
 * static TaldeTo defaults and restores them in finally, which is why its collection turns off
 * parallel runs.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using TaldeTo;
using Xunit;

namespace LorviRen.Tests
{
    // T9: the library's local helpers, which post nothing.
    public class TaldeToValidateTests
    {
        /// <summary>
        /// One Validate instance from a fresh TaldeTo serves each fact here, and xUnit builds a new
        /// class instance for every fact, so no state carries from one check to the next.
        /// </summary>
        private readonly Validate v = new TaldeTo.TaldeTo().Validate;

        [Fact]
        public void Card_numbers_pass_the_Luhn_check_after_separators_are_stripped()
        {
            // Dashes and spaces are stripped first, leaving a 16-digit number that passes Luhn.
            // The next case changes only the check digit, so the Luhn sum no longer ends in 0.
            Assert.True(v.isValidCardNumber("4111-1111 1111 1111"));
            Assert.False(v.isValidCardNumber("4111111111111112"));
            Assert.False(v.isValidCardNumber("411111111111"));            // under 13 digits
        }

        [Fact]
        public void Cvv2_phone_zip_email_and_expiry_follow_their_rules()
        {
            Assert.True(v.isValidCVV2("123"));
            Assert.False(v.isValidCVV2("12a"));
            // A plus sign, spaces, parentheses and dashes around the digits are accepted here.
            Assert.True(v.isValidPhoneNumber("+1 (217) 555-0142"));
            Assert.False(v.isValidPhoneNumber("22175550142"));             // 11 digits not starting with 1
            // The ZIP+4 form with a dash passes, and four digits is too short.
            Assert.True(v.isValidZipCode("12345-6789"));
            Assert.False(v.isValidZipCode("1234"));
            Assert.True(v.isValidEmail("a.b@example.com"));
            // An address wrapped in a display name with angle brackets is refused, so only a bare
            // address passes.
            Assert.False(v.isValidEmail("Ann <a@example.com>"));
            // The year goes in as two digits (Year % 100), so the current month and year count as
            // not yet expired. Month 12 of 2000 fails, and so does month 13 even with a far year.
            Assert.True(v.isValidExpDate(System.DateTime.Now.Month, System.DateTime.Now.Year % 100));
            Assert.False(v.isValidExpDate(12, 2000));
            Assert.False(v.isValidExpDate(13, 2099));
        }
    }

    /// <summary>
    /// Builds x-callback URIs for the TaldeTo app with Launch and reads them back, checking that
    /// values survive percent-encoding both ways.
    /// </summary>
    public class TaldeToLaunchTests
    {
        [Fact]
        public void An_x_callback_url_carries_source_success_config_and_request_and_reads_back()
        {
            var request = new Launch.TransactionRequest { username = "plain", password = "Pw#1 x", transtype = "Sale", amount = "12.50", siteid = 2001 };
            // The x-success value itself holds ://, ? and =. It must be percent-encoded whole to
            // stay a single query parameter, as the expected prefix shows.
            var uri = Launch.TransactionWithTaldeToApp("Contoso Shop", "myapp://done/path?x=1", new Launch.TransactionConfig(), request);

            // Spaces are encoded as %20 here, not +, and cfg_debug=0 comes right after x-success.
            // The Win8 variant uses dashes in the scheme and accepts null for both config and
            // request.
            Assert.StartsWith("app.taldeto.com://x-callback-url/ProcessTransaction?x-source=Contoso%20Shop&x-success=myapp%3A%2F%2Fdone%2Fpath%3Fx%3D1&cfg_debug=0&", uri.OriginalString);
            Assert.StartsWith("app-taldeto-com://x-callback-url/ProcessTransaction?x-source=a&x-success=b", Launch.TransactionWithTaldeToAppWin8("a", "b", null, null).OriginalString);

            // xCallBackUrl splits out the scheme, the action from the path, and decoded x-source
            // and x-success values. The query also holds cfg_signature=1, even though the config
            // was left at its defaults.
            var model = new Launch.xCallBackUrl(uri.OriginalString);
            Assert.Equal("app.taldeto.com", model.protocol);
            Assert.Equal("ProcessTransaction", model.action);
            Assert.Equal("Contoso Shop", model.xSource);
            Assert.Equal("myapp://done/path?x=1", model.xSuccess);
            Assert.Equal("1", model.queryString["cfg_signature"]);

            var back = new Launch.TransactionRequest();
            // Deserialize reads the same URI into a blank request. A password with # and a space
            // comes back intact, and siteid is parsed back to the int 2001.
            back.Deserialize(uri.OriginalString);
            Assert.Equal("Pw#1 x", back.password);
            Assert.Equal(2001, back.siteid);
            Assert.Equal("12.50", back.amount);
        }

        [Fact]
        public void A_callback_reply_fills_the_transaction_reply_and_an_unfilled_one_is_not_approved()
        {
            var reply = new Launch.TransactionReply();
            // A new reply starts as "U", so a reply that was never filled from a callback does not
            // read as approved.
            Assert.Equal("U", reply.approved);
            reply.Deserialize("myapp://x-callback-url/ProcessComplete?response=Success&approved=Y&gateid=100001&last4=1111");
            Assert.Equal("Y", reply.approved);
            Assert.Equal("100001", reply.gateid);
            // GetURIAction returns the path segment after x-callback-url and ignores the query. A
            // URI whose host is not x-callback-url gives an empty string.
            Assert.Equal("ProcessComplete", Launch.GetURIAction("myapp://x-callback-url/ProcessComplete?a=%2Fb"));
            Assert.Equal("", Launch.GetURIAction("myapp://other/ProcessComplete"));
        }

        [Fact]
        public void An_encoded_launch_uri_is_unwrapped()
        {
            // The callback URI sits percent-encoded inside the encodedLaunchUri parameter, and
            // GetEncodedLaunchUriValue decodes it once. GetURIProtocol reads the scheme even when
            // the value is not encoded, and an empty parameter gives an empty string.
            const string wrapped = "/Protocol?encodedLaunchUri=myapp%3A%2F%2Fx-callback-url%2FProcessError%3Fresponse%3DError";
            Assert.Equal("myapp://x-callback-url/ProcessError?response=Error", Launch.GetEncodedLaunchUriValue(wrapped));
            Assert.Equal("myapp", Launch.GetURIProtocol("/Protocol?encodedLaunchUri=myapp://x"));
            Assert.Equal("", Launch.GetEncodedLaunchUriValue("/Protocol?encodedLaunchUri="));
        }
    }

    public class TaldeToDictionaryTests
    {
        [Fact]
        public void The_default_rules_are_written_beside_the_assembly_and_allow_only_industry_fields()
        {
            // Constructing a ProcessTransactionDictionary is enough to leave the rules file in the
            // folder of the assembly that defines ValidatedDictionary. The path is passed as the
            // failure message so a miss shows where it looked.
            var d = new ProcessTransactionDictionary();
            Assert.True(File.Exists(ValidatedDictionary.FieldList_FileName()), ValidatedDictionary.FieldList_FileName());
            Assert.Equal(Path.GetDirectoryName(typeof(ValidatedDictionary).Assembly.Location),
                         Path.GetDirectoryName(ValidatedDictionary.FieldList_FileName()));

            Assert.True(d.Add("ROOMRATE", "89.00"));                         // case is fixed to the listed name
            Assert.False(d.Add("cardnumber", "4111111111111111", true));     // not an industry field
            // Passing true as the third argument records the refusal in Errors instead of
            // throwing. The next add leaves that flag out and throws InvalidOperationException.
            Assert.Single(d.Errors);
            Assert.Throws<System.InvalidOperationException>(() => d.Add("bogus", "1"));
            // Lookups ignore case, and AsXML writes each stored key (here the listed lower-case
            // name) as an element around its value.
            Assert.Equal("89.00", d.CaseInsensitiveFind("RoomRate"));
            Assert.Equal("<roomrate>89.00</roomrate>", d.AsXML());
        }

        [Fact]
        public void Load_keeps_the_good_keys_and_reports_the_bad_ones()
        {
            // The first factory gives the allowed keys and the second the refused ones. Load
            // returns false if any key fails: A matches a, b is refused even though it is also
            // allowed, and c fails too. That leaves two errors, and the space in A's value comes
            // out as + in the XML.
            var d = new ValidatedDictionary(() => new List<string> { "a", "b" }, () => new List<string> { "b" });
            Assert.False(d.Load(new Dictionary<string, string> { { "A", "1 2" }, { "b", "x" }, { "c", " " } }, true));
            Assert.Equal(2, d.Errors.Count);
            Assert.Equal("<a>1+2</a>", d.AsXML());

            // With a null allow list and true as third argument, any key is accepted except one on
            // the refused list, which is matched without regard to case.
            var open = new ValidatedDictionary(null, () => new List<string> { "secret" }, true);
            Assert.True(open.Add("anything", "v"));
            Assert.False(open.Add("Secret", "v", true));

            // Refreshed rules read the factory's own list again, which the refresh leaves whole.
            var shared = new List<string> { "a" };
            var again = new ValidatedDictionary(() => shared);
            again.RefreshRules();
            Assert.True(again.Add("a", "1", true));
        }
    }

    public class TaldeToUtilityTests
    {
        [Fact]
        public void XMLExtract_reads_a_tag_in_any_case_and_decodes_it()
        {
            // The sample holds a padded value, an entity followed by CR LF, and a state element
            // nested inside another state element.
            const string xml = "<reply><Response> Success </Response><description>a &amp; b\r\nc</description><state><abbr>IL</abbr><state>Illinois</state></state></reply>";
            // Tag names match in any case and the text is trimmed. By default line breaks are
            // removed and entities decoded; true as third argument keeps the breaks.
            Assert.Equal("Success", Utility.XMLExtract(xml, "response"));
            Assert.Equal("a & bc", Utility.XMLExtract(xml, "description"));
            Assert.Equal("a & b\r\nc", Utility.XMLExtract(xml, "description", true));
            // With the fourth argument true, the later occurrence wins, which picks the inner
            // state's text and the second a.
            Assert.Equal("Illinois", Utility.XMLExtract(xml, "state", false, true));
            Assert.Equal("2", Utility.XMLExtract("<a>1</a><a>2</a>", "a", false, true));
            // A missing tag gives an empty string, a non-numeric value read as int gives 0, and
            // Yes reads as true.
            Assert.Equal("", Utility.XMLExtract(xml, "missing"));
            Assert.Equal(0, Utility.XMLExtractI("<n>x</n>", "n"));
            Assert.True(Utility.XMLExtractBool("<f>Yes</f>", "f"));
            Assert.Equal("1.13", Utility.safe_str_to_amount("1.13", ""));

            // XMLExtractAll: the leaves inside a wrapping element, and a repeated name keeps its last text.
            var fields = new Dictionary<string, string>();
            Utility.XMLExtractAll("<reply><a>1</a><b>x/y</b><a>2</a></reply>", fields, null);
            // Pairs come out as key=value joined by |, and the slash in x/y is written as it is.
            Assert.Equal("a=2|b=x/y", Utility.Dictionary2PipeDelimitedMatchedPairs(fields));
        }

        [Fact]
        public void Default_session_search_dates_are_sent_as_mm_dd_yy_in_any_culture()
        {
            // German culture writes dates with dots, so the expected value is formatted with
            // InvariantCulture in slash form. The saved culture is put back in finally so later
            // tests on this thread are not affected.
            var saved = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                string today = "startdate=" + Utility.UrlEncode(System.DateTime.Today.ToString("MM/dd/yy", CultureInfo.InvariantCulture));
                // A new SearchSessionsRequest defaults its start date to today, URL-encoded as it
                // appears in the serialized form.
                Assert.Contains(today, new Sessions.SearchSessionsRequest().Serialize());
            }
            finally { CultureInfo.CurrentCulture = saved; }
        }

        [Fact]
        public void Xml_and_url_helpers_build_what_the_gateway_reads()
        {
            // xml escapes <, >, & and double quotes in the value, and optionalxml returns nothing
            // for a value that is only whitespace.
            Assert.Equal("<n>&lt;a&gt; &amp; &quot;b&quot;</n>", Utility.xml("n", "<a> & \"b\""));
            Assert.Equal("", Utility.optionalxml("n", "  "));
            // UrlEncode gives %26 for & and + for a space, unlike the %20 used in launch URIs.
            Assert.Equal("a%26b+c", Utility.UrlEncode("a&b c"));
            // Parsing drops a segment that has no = and splits each pair at its first =, so b
            // keeps x=y as its value.
            Assert.Equal("a=1|b=x=y", Utility.Dictionary2PipeDelimitedMatchedPairs(Utility.PipeDelimitedMatchedPairs2Dictionary("a=1|junk|b=x=y")));
        }
    }

    // A blank address gives the "Fail" reply that each call writes, without posting. The setters
    // put the default back for a blank value, so the defaults are blanked here too; the collection
    // runs alone because the defaults are shared.
    [CollectionDefinition("blank TaldeTo defaults", DisableParallelization = true)]
    public class BlankDefaultsCollection { }

    [Collection("blank TaldeTo defaults")]
    public class TaldeToBlankAddressTests
    {
        [Fact]
        public void A_blank_stats_url_or_base_address_gives_the_Fail_reply()
        {
            // Both static defaults are saved first and restored in finally, because they are
            // shared by everything that builds a TaldeTo client later in the run.
            string saved = TaldeTo.TaldeTo.default_statsURL, savedTrans = TaldeTo.TaldeTo.default_transURL;
            TaldeTo.TaldeTo.default_statsURL = TaldeTo.TaldeTo.default_transURL = "";
            try
            {
                // A blank or whitespace address falls back to the now-blank default, so statsURL
                // stays empty. The description names the missing setting.
                var login = new Login("", " ");
                Assert.Equal("", login.statsURL);
                var settings = login.GetUserSettings("plain", "x");
                Assert.Equal("Fail", settings.response);
                Assert.Equal("statsURL is not set.", settings.description);
                // Transact, Reports and Admin give the same Fail reply when their address is
                // blank.
                Assert.Equal("Fail", new Transact("", "").ProcessTransaction(new Transact.ProcessTransactionRequest("plain", "x")).response);
                Assert.Equal("Fail", new Reports("", "").GetOpenBatch(new Reports.GetOpenBatchRequest("plain", "x", 2001)).response);
                Assert.Equal("Fail", new Admin("", "").GetBatchCloseSettings(new Admin.GetBatchCloseSettingsRequest()).response);
            }
            finally { TaldeTo.TaldeTo.default_statsURL = saved; TaldeTo.TaldeTo.default_transURL = savedTrans; }

            // This overload takes the caller's HttpClient instead of a URL. With no BaseAddress
            // set, it fails the same way and says so in the description.
            using (var client = new HttpClient())
            {
                var reply = new Sessions().CreateSessionAsync(client, new Sessions.CreateSessionRequest()).Result;
                Assert.Equal("Fail", reply.response);
                Assert.Equal("HttpClient BaseAddress is not set.", reply.description);
            }
        }
    }
}
