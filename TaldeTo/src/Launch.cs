using System;
using System.Collections.Generic;

namespace TaldeTo
{
    public class Launch
    {
        public static string GetEncodedLaunchUriValue(string uriString)
        {
            int queryStart = uriString.Contains("?") ? (uriString.IndexOf('?') + 1) : 0;
            string[] pairs = uriString.Substring(queryStart).Split('&');
            foreach (string pair in pairs)
            {
                if (pair.StartsWith("encodedLaunchUri=", StringComparison.Ordinal))
                {
                    // The pair already starts with the prefix, so this only matches
                    // "encodedLaunchUri=" with nothing after it.
                    if (("encodedLaunchUri=".Length >= pair.Length))
                    {
                        return String.Empty;
                    }
                    return Uri.UnescapeDataString(pair.Substring("encodedLaunchUri=".Length));
                }
            }
            return uriString.Substring(queryStart);
        }

        public static string GetURIProtocol(string uriString)
        {
            string text = uriString;
            // The check is strictly longer, so a string that is only the prefix is kept as is and,
            // having no ':', yields empty.
            if ((text.Length > "/Protocol?encodedLaunchUri=".Length) && (text.Substring(0, "/Protocol?encodedLaunchUri=".Length) == "/Protocol?encodedLaunchUri="))
            {
                text = text.Substring("/Protocol?encodedLaunchUri=".Length);
            }
            int colon = text.IndexOf(':');
            if (-1 == colon)
            {
                return string.Empty;
            }
            return text.Substring(0, colon);
        }

        public static string GetURIAction(string uriString)
        {
            if ((uriString == null) || (uriString.IndexOf("x-callback-url", StringComparison.Ordinal) == -1))
            {
                return string.Empty;
            }
            int hostStart = uriString.IndexOf("://", StringComparison.Ordinal);
            if (-1 != hostStart)
            {
                hostStart += "://".Length;
            }
            else
            {
                hostStart = 0;
            }
            // This searches the whole string, query included, so any '/' in query values must stay
            // percent-encoded, as Uri.EscapeDataString leaves them.
            int lastSlash = uriString.LastIndexOf('/');
            if (lastSlash < hostStart)
            {
                lastSlash = hostStart - 1;
            }
            int actionStart = lastSlash + 1;
            int queryStart = uriString.IndexOf('?', actionStart);
            if (queryStart == -1)
            {
                return uriString.Substring(actionStart);
            }
            return uriString.Substring(actionStart, queryStart - actionStart);
        }

        /// <summary>
        /// Splits the text after the first '?' into unescaped key/value pairs. Returns an empty
        /// dictionary for null, empty, no '?' or a trailing '?'.
        /// </summary>
        private static Dictionary<string, string> ParseQueryString(string uri)
        {
            if ((string.IsNullOrEmpty(uri) || (uri.IndexOf('?') == -1)) || ((uri.IndexOf('?') + 1) >= uri.Length))
            {
                // no query string
                return new Dictionary<string, string>(0);
            }

            Dictionary<string, string> kvps = new Dictionary<string, string>();
            int length = uri.Length;
            int startIndex = uri.IndexOf('?') + 1;
            while (startIndex < length)
            {
                int end = uri.IndexOf('&', startIndex);
                if (-1 == end)
                {
                    end = length;
                }
                // Empty segments, as in "a=1&&b=2", are skipped.
                if (end > startIndex)
                {
                    string key;
                    string value;
                    // The search is bounded to the current segment, and only the first '=' splits,
                    // so "k=a=b" gives the value "a=b".
                    int equalsSign = uri.IndexOf('=', startIndex, end - startIndex);
                    // A key without '=' is kept with an empty value.
                    if (-1 == equalsSign)
                    {
                        // Uri.UnescapeDataString decodes %XX only, so '+' stays a plus and does
                        // not become a space.
                        key = Uri.UnescapeDataString(uri.Substring(startIndex, end - startIndex));
                        value = string.Empty;
                    }
                    else
                    {
                        key = Uri.UnescapeDataString(uri.Substring(startIndex, equalsSign - startIndex));
                        value = Uri.UnescapeDataString(uri.Substring(equalsSign + 1, (end - equalsSign) - 1));
                    }
                    // Keys are compared case-sensitively and the first occurrence of a key wins;
                    // later duplicates are dropped.
                    if (!kvps.ContainsKey(key))
                    {
                        kvps.Add(key, value);
                    }
                }
                // Past the last pair this becomes length + 1, which ends the loop.
                startIndex = end + 1;
            }
            return kvps;
        }

        /**
         * 
         * xCallbackUrl Format:
         * app.taldeto.com://x-callback-url/ProcessTransaction?x-source=<your app>&amp;x-success=<success url>[&amp;params]
         * @param params <optional>
         * 
         * Iphone:
         * TaldeTo launch url is app.taldeto.com://x-callback-url/ProcessTransaction
         * 
         * Returning App urilauncher.LaunchUri(new Uri("app.taldeto.com://x-callback-url/ProcessTransaction?x-source=Contoso&x-success=myapp%3A%2F%2Fyourpath%2F"), options);
         * 
         * Windows8 & Mobile WP8:
         * TaldeTo launch url is app-taldeto-com://x-callback-url/ProcessTransaction
         * 
         * Returning App urilauncher.LaunchUri(new Uri("app-taldeto-com://x-callback-url/ProcessTransaction?x-source=Contoso&x-success=myapp%3A%2F%2Fyourpath%2F"), options);
         * 
         */
        public static Uri TransactionWithTaldeToApp(string xSource, string xSuccess, TransactionConfig config, TransactionRequest request)
        {
            var _protocol = "app.taldeto.com://";
            // Uri.EscapeDataString throws on a null xSource or xSuccess, so both are required.
            // Escaping x-success keeps its "://" and '/' from being read as part of this link.
            var uriStr = _protocol + "x-callback-url/ProcessTransaction?x-source=" + Uri.EscapeDataString(xSource) + "&x-success=" + Uri.EscapeDataString(xSuccess);

            // Config pairs go before request pairs. An empty serialization is skipped so no bare
            // '&' is appended.
            if (config != null)
            {
                var val = config.Serialize();
                if (val != "")
                {
                    uriStr += "&" + val;
                }
            }

            if (request != null)
            {
                // The serialized text is appended as returned, with no further escaping here.
                var val = request.Serialize();
                if (val != "")
                {
                    uriStr += "&" + val;
                }
            }

            // Throws UriFormatException if the assembled text is not a valid absolute URI.
            return new Uri(uriStr);
        }

        /// <summary>
        /// Same as TransactionWithTaldeToApp except for the scheme, which uses hyphens in place of
        /// dots. Keep the two bodies in step.
        /// </summary>
        public static Uri TransactionWithTaldeToAppWin8(string xSource, string xSuccess, TransactionConfig config, TransactionRequest request)
        {
            var _protocol = "app-taldeto-com://";
            var uriStr = _protocol + "x-callback-url/ProcessTransaction?x-source=" + Uri.EscapeDataString(xSource) + "&x-success=" + Uri.EscapeDataString(xSuccess);

            if (config != null)
            {
                var val = config.Serialize();
                if (val != "")
                {
                    uriStr += "&" + val;
                }
            }

            if (request != null)
            {
                var val = request.Serialize();
                if (val != "")
                {
                    uriStr += "&" + val;
                }
            }

            return new Uri(uriStr);
        }

        /**
         * 
         * Get a web model of the url to handl in the format of
         * yourapp://x-callback-url/<action>?x-source=<fillin/>&amp;x-success=<fillin>[&amp;key=value]
         * 
         * @param uriString Format: yourapp://x-callback-url/<action>?x-source=<fillin/>&amp;x-success=<fillin>[&amp;key=value] 
         * 
         *  UWP Example * 
         *  String fullPage = "\rprotocol: " + model.protocol;
         *  fullPage += "\raction: " + model.action;
         *  fullPage += "\rsource: " + model.xSource;
         *  fullPage += "\rsuccess: " + model.xSuccess;
         *  foreach (KeyValuePair<string, string> entry in model.queryString)
         *  {
         *      fullPage += "\r" + entry.Key + " = " + entry.Value;
         *  }
         *  return fullPage;
         * 
         */
        public class xCallBackUrl
        {
            public string protocol;

            public string action;

            public string xSource;

            public string xSuccess;

            public Dictionary<string, string> queryString;

            /// <summary>
            /// Protocol and action are read from the full link before the query is cut off.
            /// </summary>
            public xCallBackUrl(string uriString)
            {
                this.protocol = Launch.GetURIProtocol(uriString);
                this.action = Launch.GetURIAction(uriString);
                this.xSource = "";
                this.xSuccess = "";
                this.queryString = new Dictionary<string, string>();

                // Without a query, xSource and xSuccess stay empty and queryString is an empty
                // dictionary.
                if (!uriString.Contains("?"))
                {
                    return;
                }

                uriString = uriString.Substring(uriString.IndexOf("?") + 1);
                // The '?' is put back because ParseQueryString only reads what follows a '?'.
                this.queryString = ParseQueryString("?" + uriString);

                string value;
                if (this.queryString.TryGetValue("x-success", out value))
                {
                    this.xSuccess = value;
                }

                if (this.queryString.TryGetValue("x-source", out value))
                {
                    this.xSource = value;
                }
            }
        }

        /**
         *
         * TransactionRequest
         *
         */
        public class TransactionRequest
        {
            /// <summary>
            /// The argument must contain a '?' followed by text, or ParseQueryString yields no
            /// pairs.
            /// </summary>
            public void Deserialize(string uri)
            {
                var kvps = ParseQueryString(uri);
                Utility.ReflectSet(this, kvps);
            }

            public string Serialize()
            {
                return Utility.ReflectGet(this);
            }

            // Your TaldeTo Username
            public string username { get; set; } = "";
            // Your TaldeTo User's Password
            public string password { get; set; } = "";
            // Merchant Key
            public string key { get; set; } = "";

            // <Sale/Refund/Void/ReAuth/PaymentRequest/SignupRequest/Cashback>
            public string transtype { get; set; } = "";
            public int clientid { get; set; } = 0;
            public int siteid { get; set; } = 0;
            public string clienttransref { get; set; } = "";
            public int priceid { get; set; } = 0;
            public string amount { get; set; } = "";
            public string gratuity { get; set; } = "";
            public string cashback { get; set; } = "";
            public string surcharge { get; set; } = "";
            public string firstname { get; set; } = "";
            public string lastname { get; set; } = "";
            public string address { get; set; } = "";
            public string city { get; set; } = "";
            public string state { get; set; } = "";
            public string zip { get; set; } = "";
            public string country { get; set; } = "";
            public string phone { get; set; } = "";
            public string email { get; set; } = "";
            public string cc_email { get; set; } = "";
            public string corporatecard { get; set; } = "";
            public string po { get; set; } = "";
            public string salestax { get; set; } = "";
            public string salestaxtype { get; set; } = "";
            public string clerkname { get; set; } = "";
            public string allow_partial { get; set; } = "";
            public string allow_duplicates { get; set; } = "";
            public string kiosk { get; set; } = "";
            public string send_email { get; set; } = "";
            public string send_cc { get; set; } = "";
            public string send_sms { get; set; } = "";

            public TransactionRequest()
            {
            }

        }

        /**
         * 
         * TransactionReply protocol post deserialize Windows xCBModel in the format of yourapp://x-callback-url/<action>?x-source=<fillin/>&amp;x-success=<fillin>[&amp;transaction]  
         * transaction per the Transaction Object
         * action - ProcessComplete on success or oppen and ProcessError on error.
         * 
         */
        public class TransactionReply
        {

            public string Serialize()
            {
                return Utility.ReflectGet(this);
            }

            /// <summary>
            /// A new reply starts with response "Unknown" and approved "U", so a reply that was
            /// never filled in does not read as approved.
            /// </summary>
            public void Deserialize(string uri)
            {
                var kvps = ParseQueryString(uri);
                Utility.ReflectSet(this, kvps);
            }

            //Transaction Response message conveyed from the bank, may include processor.
            public string response { get; set; } = "Unknown";
            // Transaction Response Code, non-zero typically declined/error.
            public string responsecode { get; set; } = "";
            // Verbose description of the response.
            public string description { get; set; } = "";
            // Return value of the responseurl attribute.
            public string responseurl { get; set; } = "";
            // Authcode per the processor.
            public string authcode { get; set; } = "";
            // Approved <Y/N/U>
            public string approved { get; set; } = "U";
            // CVV2Response
            public string cvv2reply { get; set; } = "";
            // AVSVerification code
            public string avsreply { get; set; } = "";
            // GateID transaction ID
            public string gateid { get; set; } = "";
            // Bankid from GateID
            public string bankid { get; set; } = "";
            //  Indicator as to whether the card was corporate. (Y/N)
            public string corporatecardindicator { get; set; } = "";
            public string invoiceno { get; set; } = "";
            // Consumers name if available.
            public string firstname { get; set; } = "";
            public string lastname { get; set; } = "";
            // Cards type, if available. (MC,VISA,etc.)
            public string cardtype { get; set; } = "";
            // Last 4 of the cards number.
            public string last4 { get; set; } = "";
            // Cards Elements should they exist.
            public string expmonth { get; set; } = "";
            public string expyear { get; set; } = "";
            // new token
            public string processor_token { get; set; } = "";
            // Processed hsa amount.
            public string approvedhsaamt { get; set; } = "";
            // Processed amount.
            public string approvedamt { get; set; } = "";
            // Processed balance.
            public string bal { get; set; } = "";
            // Check Service Charge as wll as Voided Sale charge
            public string returncheckservicecharge { get; set; } = "";
            // Keyed is sent back in the transReply for verification. (Y) or (N)
            public string keyed { get; set; } = "";
            // Tip approved amount
            public string tip { get; set; } = "";
            // Sales tax
            public string salestax { get; set; } = "";
            // Cashback amount if you are a cashback partner
            public string cashback { get; set; } = "";
            // Surcharge amount if you are a surcharge partner
            public string surcharge { get; set; } = "";

            public TransactionReply()
            {
            }
        }

        /**
         * 
         * TransactionConfig
         * 
         */
        public class TransactionConfig
        {

            /// <summary>
            /// The argument must contain a '?' followed by text, or ParseQueryString yields no
            /// pairs.
            /// </summary>
            public void Deserialize(string uri)
            {
                var kvps = ParseQueryString(uri);
                Utility.ReflectSet(this, kvps);
            }

            /// <summary>
            /// The flags below are the strings "1" or "0", not booleans.
            /// </summary>
            public string Serialize()
            {
                return Utility.ReflectGet(this);
            }
            // “1” or “0” Verbose debug output on TaldeTo’s processing information.
            public string cfg_debug { get; set; } = "0";
            // Minimum version of iTaldeTo mobile app required to run.  Use for validation in the event of code changes.
            public string cfg_minimumversion { get; set; } = "4.0";
            // “1” or “0” override that allows the amount to be modified on the iTaldeTo screen
            public string cfg_amounteditable { get; set; } = "0";
            // “1” or “0” override that allows the invoicenumber to be modified on the iTaldeTo screen
            public string cfg_invoiceeditable { get; set; } = "0";
            // “1” or “0” override that shows the sales tax fields on the iTaldeTo screen
            public string cfg_salestax { get; set; } = "1";
            // “1” or “0” override that shows the tip fields on the iTaldeTo screen
            public string cfg_tip { get; set; } = "1";
            // “1” or “0” override that asks for pad documentation on the iTaldeTo screen
            public string cfg_signature { get; set; } = "1";
            // “1” or “0” override that asks for receipt printing on the iTaldeTo screen
            public string cfg_receipt { get; set; } = "1";

            public TransactionConfig()
            {
            }
        }

    }
}
