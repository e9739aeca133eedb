/*
 * Two gateway admin calls, reading and writing a site's automatic batch close settings, each
 * exposed three ways: a blocking wrapper, an async method that posts to statsURL through a
 * proxy-aware Http, and an async method that posts through a caller-supplied HttpClient. Each
 * request class turns its fields into a form-encoded body, and each reply class copies the status
 * fields from an HttpPostReply and, for reads, parses settings from the XML datablock. Connection
 * settings are not stored on Admin but forwarded to a Parent TaldeTo that is created on first
 * access.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static System.String;
using Enc = System.Net.WebUtility;
using HttpMessage = System.Net.Http.HttpRequestMessage;
using StatusCode = System.Net.HttpStatusCode;
using Resp = System.Net.Http.HttpResponseMessage;

namespace TaldeTo
{
    public class Admin
    {
        /// <summary>
        /// Every forwarding property below creates a TaldeTo here when Parent is null, so even
        /// reading debug on a fresh Admin allocates one; assigning Parent later replaces any values
        /// set through those properties.
        /// </summary>
        public TaldeTo Parent;
        public string transURL { get { if (Parent == null) Parent = new TaldeTo(); return Parent.transURL; }
                                 set { if (Parent == null) Parent = new TaldeTo(); Parent.transURL = value; } }
        public string statsURL { get { if (Parent == null) Parent = new TaldeTo(); return Parent.statsURL; }
                                 set { if (Parent == null) Parent = new TaldeTo(); Parent.statsURL = value; } }
        /// <summary>
        /// Only the statsURL overloads hand this proxy to Http; the HttpClient overloads pass null.
        /// </summary>
        public System.Net.IWebProxy Proxy { get { if (Parent == null) Parent = new TaldeTo(); return Parent.Proxy; }
                                            set { if (Parent == null) Parent = new TaldeTo(); Parent.Proxy = value; } }
        public bool UsePreconfigProxy { get { if (Parent == null) Parent = new TaldeTo(); return Parent.UsePreconfigProxy; }
                                        set { if (Parent == null) Parent = new TaldeTo(); Parent.UsePreconfigProxy = value; } }
        /// <summary>
        /// Decides whether replies keep the raw sent and received data; it is read when each reply
        /// is built, not when the request starts.
        /// </summary>
        public bool debug { get { if (Parent == null) Parent = new TaldeTo(); return Parent.debug; }
                            set { if (Parent == null) Parent = new TaldeTo(); Parent.debug = value; } }

        public Admin() { }
        /// <summary>
        /// Writing debug goes through the forwarding setter, so this constructor already creates
        /// Parent.
        /// </summary>
        public Admin(bool Debug) { debug = Debug; }
        public Admin(string transurl, string statsurl) { transURL = transurl; statsURL = statsurl; }
        /// <summary>
        /// Kept on Admin itself rather than Parent, and copied onto each Http instance before its
        /// post.
        /// </summary>
        public bool AddVersionHeader { get; set; } = true;

        /// <summary>
        /// Get Batch Close Time
        /// Gets the time of day that batches automatically close.
        /// </summary>
        public GetBatchCloseSettingsReply GetBatchCloseSettings(GetBatchCloseSettingsRequest request , int timeout=60) =>
            AsyncTask.RunSync(() => GetBatchCloseSettingsAsync(request , timeout));
        /// <summary>
        /// Returns a Fail reply with responsecode "1" and makes no network call when statsURL is
        /// null, empty or whitespace; otherwise builds the full URL, posts the serialized request
        /// and wraps the result.
        /// </summary>
        public async Task<GetBatchCloseSettingsReply> GetBatchCloseSettingsAsync(GetBatchCloseSettingsRequest request, int timeout=60)
        {
            if (IsNullOrWhiteSpace (statsURL))
                return new GetBatchCloseSettingsReply() { response="Fail", responsecode="1", description="statsURL is not set." };
            const string BaseUrl = "/wswebservices/GetBatchCloseSettings.asp";
            string url = statsURL + BaseUrl;
            var http = new Http (Proxy , new Uri(url));
            http.AddVersionHeader = AddVersionHeader;
            string body = request.Serialize();
            // A timeout of 0 is turned into 60, so GetBatchCloseSettingsAsync(req, 0) posts with
            // 60; any other value, negative ones included, is passed on unchanged.
            Http.IResponse httpReply = await http.PostAsync (url , body , timeout:timeout!=0?timeout:60).ConfigureAwait(false);
            // HttpPostReply receives the URL and body as well as the response, so a debug reply
            // can show exactly what was sent.
            return new GetBatchCloseSettingsReply (new HttpPostReply(url, body, httpReply), debug);
        }
        public class GetBatchCloseSettingsRequest
        {
            public string username = "";
            public string password = "";
            public int    siteid;
            /// <summary>
            /// Username and password go through AppendUrlEnc while siteid is appended as a plain
            /// integer, e.g. siteid 42 ends the body with "&amp;siteid=42".
            /// </summary>
            internal string Serialize() => new StringBuilder(128)
                .Append("username=").AppendUrlEnc(username)
                .Append("&").Append("password=")
                .AppendUrlEnc(password)
                .Append("&").Append("siteid=").Append(siteid)
                .ToString();
        }
        /// <summary>
        /// The relative endpoint path is resolved against the client's BaseAddress, so a client
        /// without one gets the same Fail reply, code "1", with no post; a null httpClient throws
        /// NullReferenceException at the BaseAddress check.
        /// </summary>
        public async Task<GetBatchCloseSettingsReply> GetBatchCloseSettingsAsync(HttpClient httpClient, GetBatchCloseSettingsRequest request, int timeout=60)
        {
            const string BaseUrl = "/wswebservices/GetBatchCloseSettings.asp";
            if (httpClient.BaseAddress == null)
                return new GetBatchCloseSettingsReply() { response="Fail", responsecode="1", description="HttpClient BaseAddress is not set." };
        #pragma warning disable CA2000 // Dispose objects before losing scope , https://docs.microsoft.com/en-us/visualstudio/code-quality/ca2000-dispose-objects-before-losing-scope
            // No proxy or URI is given because the supplied HttpClient carries the connection
            // settings.
            var http = new Http(null, null);
        #pragma warning restore CA2000 // Dispose objects before losing scope
            http.AddVersionHeader = AddVersionHeader;
            string body = request.Serialize();
            Http.IResponse httpReply = await (http.PostAsync (httpClient , BaseUrl , body , timeout:timeout!=0?timeout:60).ConfigureAwait(false));
            return new GetBatchCloseSettingsReply (new HttpPostReply(new Uri(httpClient.BaseAddress,BaseUrl).ToString(), body, httpReply), debug);
        }
        /// <summary>
        /// Status fields mirror the HTTP post result; the settings fields are filled only from the
        /// datablock element of the response body.
        /// </summary>
        public class GetBatchCloseSettingsReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl; //URL we communicated with to finish the transaction.
            public int    CloseHour;
            public string EmailAddress = "";
            public bool   SendEmail = true;
            public bool   SeparateTax = true;
            public bool   SeparateTip = true;
            public bool   SeparateSurcharge = true;
            public bool   SeparateConvenienceFee = true;
            public string senddata;
            public string recvdata;
            /// <summary>
            /// Starts from the same defaults as the field initializers, including true for every
            /// boolean flag.
            /// </summary>
            public GetBatchCloseSettingsReply() => Clear();
            internal GetBatchCloseSettingsReply(HttpPostReply httpReply, bool isDebug)
            {
                string body = httpReply.recvdata;
                // The settings are looked up inside the datablock element rather than the whole
                // body, so a tag with the same name elsewhere in the response is not picked up.
                string datablock = Utility.XMLExtract(body, "datablock");
                response      = httpReply.response;
                responsecode  = httpReply.responsecode;
                description   = httpReply.description;
                responseurl   = httpReply.responseurl;
                // Outside debug mode both raw strings are left empty, so the sent body, which
                // includes the password, is not kept on the reply.
                senddata      = isDebug ? httpReply.senddata : "";
                recvdata      = isDebug ? body : "";
                // Parsed with XMLExtractI into an int; no range check is made here on the hour the
                // server returns.
                CloseHour                 = Utility.XMLExtractI(datablock, "CloseHour");
                EmailAddress              = Utility.XMLExtract(datablock, "EmailAddress");
                SendEmail                 = Utility.XMLExtractBool(datablock, "SendEmail");
                SeparateTax               = Utility.XMLExtractBool(datablock, "SeparateTax");
                SeparateTip               = Utility.XMLExtractBool(datablock, "SeparateTip");
                SeparateSurcharge         = Utility.XMLExtractBool(datablock, "SeparateSurcharge");
                SeparateConvenienceFee    = Utility.XMLExtractBool(datablock, "SeparateConvenienceFee");
            }
            /// <summary>
            /// Resets an instance to the parameterless-constructor state so it can be reused.
            /// </summary>
            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                CloseHour = 0;
                EmailAddress = "";
                SendEmail = true;
                SeparateTax = true;
                SeparateTip = true;
                SeparateSurcharge = true;
                SeparateConvenienceFee = true;
                senddata = "";
                recvdata = "";
            }
        }

        /// <summary>
        /// Set Batch Close Settings
        /// </summary>
        public SetBatchCloseSettingsReply SetBatchCloseSettings(SetBatchCloseSettingsRequest request , int timeout=60) =>
            AsyncTask.RunSync(() => SetBatchCloseSettingsAsync(request , timeout));
        /// <summary>
        /// Same flow as GetBatchCloseSettingsAsync, but the timeout is handed to PostAsync exactly
        /// as given, so 0 is not mapped to 60.
        /// </summary>
        public async Task<SetBatchCloseSettingsReply> SetBatchCloseSettingsAsync(SetBatchCloseSettingsRequest request, int timeout=60)
        {
            if (IsNullOrWhiteSpace (statsURL))
                return new SetBatchCloseSettingsReply() { response="Fail", responsecode="1", description="statsURL is not set." };
            const string BaseUrl = "/wswebservices/SetBatchCloseSettings.asp";
            string url = statsURL + BaseUrl;
            var http = new Http (Proxy , new Uri(url));
            http.AddVersionHeader = AddVersionHeader;
            string body = request.Serialize();
            Http.IResponse httpReply = await http.PostAsync (url , body , timeout:timeout).ConfigureAwait(false);
            return new SetBatchCloseSettingsReply (new HttpPostReply(url, body, httpReply), debug);
        }
        public class SetBatchCloseSettingsRequest
        {
            public string username = "";
            public string password = "";
            public int    siteid;
            public int    CloseHour;
            public string EmailAddress = "";
            public bool   SendEmail = true;
            public bool   SeparateTax = true;
            public bool   SeparateTip = true;
            public bool   SeparateSurcharge = true;
            public bool   SeparateConvenienceFee = true;
            /// <summary>
            /// Text fields are URL-encoded while numbers and booleans are appended directly;
            /// StringBuilder.Append(bool) writes "True" or "False", so default flags give
            /// "&amp;SendEmail=True&amp;SeparateTax=True".
            /// </summary>
            internal string Serialize() => new StringBuilder(256)
                .Append("username=").AppendUrlEnc(username)
                .Append("&").Append("password=").AppendUrlEnc(password)
                .Append("&").Append("siteid=").Append(siteid)
                .Append("&").Append("CloseHour=").Append(CloseHour)
                .Append("&").Append("EmailAddress=").AppendUrlEnc(EmailAddress)
                .Append("&SendEmail="             ).Append(SendEmail             )
                .Append("&SeparateTax="           ).Append(SeparateTax           )
                .Append("&SeparateTip="           ).Append(SeparateTip           )
                .Append("&SeparateSurcharge="     ).Append(SeparateSurcharge     )
                .Append("&SeparateConvenienceFee=").Append(SeparateConvenienceFee)
                .ToString();
        }
        /// <summary>
        /// Requires httpClient.BaseAddress the same way as the Get overload, returning a Fail reply
        /// with code "1" when it is missing; the timeout is again passed unchanged.
        /// </summary>
        public async Task<SetBatchCloseSettingsReply> SetBatchCloseSettingsAsync(HttpClient httpClient, SetBatchCloseSettingsRequest request, int timeout=60)
        {
            const string BaseUrl = "/wswebservices/SetBatchCloseSettings.asp";
            if (httpClient.BaseAddress == null)
                return new SetBatchCloseSettingsReply() { response="Fail", responsecode="1", description="HttpClient BaseAddress is not set." };
        #pragma warning disable CA2000 // Dispose objects before losing scope , https://docs.microsoft.com/en-us/visualstudio/code-quality/ca2000-dispose-objects-before-losing-scope
            var http = new Http(null, null);
        #pragma warning restore CA2000 // Dispose objects before losing scope
            http.AddVersionHeader = AddVersionHeader;
            string body = request.Serialize();
            Http.IResponse httpReply = await (http.PostAsync (httpClient , BaseUrl , body , timeout:timeout).ConfigureAwait(false));
            // The reported responseurl is built from BaseAddress plus the rooted endpoint path, so
            // any path on BaseAddress is dropped from it.
            return new SetBatchCloseSettingsReply (new HttpPostReply(new Uri(httpClient.BaseAddress,BaseUrl).ToString(), body, httpReply), debug);
        }
        /// <summary>
        /// Carries only the status fields and, in debug mode, the raw exchange; a successful write
        /// returns no settings.
        /// </summary>
        public class SetBatchCloseSettingsReply
        {
            public string response;
            public string responsecode;
            public string description;
            public string responseurl; //URL we communicated with to finish the transaction.
            public string senddata; //URL/Data that was sent to the gateway.
            public string recvdata; //Raw data we got back from the gateway.
            public SetBatchCloseSettingsReply() => Clear();
            /// <summary>
            /// Copies status fields and URL from the post result; senddata and recvdata stay empty
            /// unless isDebug is true.
            /// </summary>
            internal SetBatchCloseSettingsReply(HttpPostReply httpReply, bool isDebug)
            {
                string body = httpReply.recvdata;
                string datablock = Utility.XMLExtract(body, "datablock");
                response      = httpReply.response;
                responsecode  = httpReply.responsecode;
                description   = httpReply.description;
                responseurl   = httpReply.responseurl;
                senddata      = isDebug ? httpReply.senddata : "";
                recvdata      = isDebug ? body : "";
            }
            /// <summary>
            /// Sets every string field back to empty.
            /// </summary>
            public void Clear()
            {
                response = "";
                responsecode = "";
                description = "";
                responseurl = "";
                senddata = "";
                recvdata = "";
            }
        }
    }
}
