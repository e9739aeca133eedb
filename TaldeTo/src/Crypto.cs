/*
 * Sends crypto payment requests to a remote service as form-encoded HTTP POSTs and turns each
 * reply into a typed object. Every operation has three entry points: a blocking wrapper, an async
 * method that builds its URL from statsURL, and an async overload that posts through a
 * caller-supplied HttpClient. In each case the request model's Serialize builds the body and an
 * Http helper posts it. The raw result is wrapped in HttpPostReply or HttpPostReplyText and passed
 * to the matching reply constructor, which reads named elements out of the received text.
 * Connection settings live on a TaldeTo parent that is created on first access, while
 * AddVersionHeader stays on each Crypto instance.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TaldeTo
{
    /// <summary>
    /// Holds no connection state of its own apart from AddVersionHeader. Every other setting is
    /// read from and written to Parent, so several Crypto instances built from the same TaldeTo
    /// share one statsURL, proxy and debug flag.
    /// </summary>
    public class Crypto {
		#region Internal Variables
		/// <summary>
		/// Shared settings holder behind the delegating properties below. It may start out null;
		/// the first get or set of any delegating property fills it with a new TaldeTo, so an
		/// explicitly set Parent must be assigned before those properties are touched or their
		/// values land on a throwaway object.
		/// </summary>
		public TaldeTo Parent;
		/// <summary>
		/// Like each delegating property here, this creates Parent on demand and then forwards to
		/// it. The get therefore never sees a null Parent, even on an instance made with the
		/// parameterless constructor.
		/// </summary>
		public string transURL
		{
			get
			{
				if(Parent == null) { Parent = new TaldeTo(); }
				return Parent.transURL;
			}
			set
			{
				if(Parent == null) { Parent = new TaldeTo(); }
				Parent.transURL = value;
			}
		}
		/// <summary>
		/// Base address that the non-HttpClient methods prepend to their relative paths. When it is
		/// null, empty or whitespace, those methods return a Fail reply without sending anything.
		/// </summary>
		public string statsURL
		{
			get
			{
				if(Parent == null) { Parent = new TaldeTo(); }
				return Parent.statsURL;
			}
			set
			{
				if(Parent == null) { Parent = new TaldeTo(); }
				Parent.statsURL = value;
			}
		}
		/// <summary>
		/// Passed to each Http helper built by the statsURL-based methods. The HttpClient overloads
		/// ignore it and pass null, because the supplied client carries its own handler
		/// configuration.
		/// </summary>
		public IWebProxy Proxy
		{
			get
			{
				if(Parent == null) { Parent = new TaldeTo(); }
				return Parent.Proxy;
			}
			set
			{
				if(Parent == null) { Parent = new TaldeTo(); }
				Parent.Proxy = value;
			}
		}
		public bool UsePreconfigProxy
		{
			get
			{
				if(Parent == null) { Parent = new TaldeTo(); }
				return Parent.UsePreconfigProxy;
			}
			set
			{
				if(Parent == null) { Parent = new TaldeTo(); }
				Parent.UsePreconfigProxy = value;
			}
		}
        /// <summary>
        /// Kept on this instance rather than on Parent, and defaults to true. It is copied onto
        /// every Http helper just before posting, so a change applies to the next call and not to a
        /// post already in flight.
        /// </summary>
        public bool AddVersionHeader { get; set; } = true;
		/// <summary>
		/// Decides whether reply objects keep senddata and recvdata. Parsing always reads the
		/// received text; when debug is false the reply only drops its copies of it.
		/// </summary>
		public bool debug
		{
			get
			{
				if(Parent == null) { Parent = new TaldeTo(); }
				return Parent.debug;
			}
			set
			{
				if(Parent == null) { Parent = new TaldeTo(); }
				Parent.debug = value;
			}
		}
		/// <summary>
		/// Relative endpoint paths. They are appended verbatim to statsURL, or resolved against
		/// HttpClient.BaseAddress. Their leading slash makes the resolution root-relative, so any
		/// path segment in BaseAddress is replaced rather than extended.
		/// </summary>
		private const string PROCESS_CRYPTO_TRANSACTION_BASE_URL        = "/wswebservices/ProcessCryptoTransaction.asp";
		private const string GET_CRYPTO_TRANSACTION_BASE_URL            = "/soft/GetCryptoTransaction.asp";
		private const string GET_CRYPTO_TRANSACTION_HTML_BASE_URL       = "/soft/GetCryptoTransactionHTML.asp";
		private const string GET_CRYPTO_HTML_PAGE_BASE_URL              = "/soft/GetCryptoHTMLPage.asp";
		private const string GET_CRYPTO_TRANSACTION_STATUS_BASE_URL     = "/soft/GetCryptoTransactionStatus.asp";
		private const string SEND_CRYPTO_WALLET_BASE_URL                = "/wswebservices/SendCryptoWallet.asp";
		private const string GET_CRYPTO_CURRENCIES_BASE_URL             = "/soft/GetCryptoCurrencies.asp";
        #endregion
        #region Constructor
        public Crypto() { }
		/// <summary>
		/// Assigning debug here goes through the property, which creates Parent immediately.
		/// </summary>
		public Crypto(bool debug) { this.debug = debug; }
		/// <summary>
		/// Both settings are written through the delegating properties onto a freshly created
		/// Parent.
		/// </summary>
		public Crypto(string transUrl, string statsUrl) {
			transURL = transUrl;
			statsURL = statsUrl;
		}
		public Crypto(string transUrl, string statsUrl, bool debug) {
			transURL = transUrl;
			statsURL = statsUrl;
			this.debug = debug;
		}
		/// <summary>
		/// Adopts an existing settings holder so this instance shares it. Passing null leaves
		/// Parent unset, and the next property access then creates a new one.
		/// </summary>
		public Crypto(TaldeTo parent) { Parent = parent; }
		#endregion

		#region Public Crypto Functions
    /// <summary>
    /// Blocking entry point. It hands the async overload to AsyncTask.RunSync and returns its
    /// result, so timeout handling and Fail replies are the same as for the async call.
    /// </summary>
    public ProcessCryptoTransactionReply ProcessCryptoTransaction(ProcessCryptoTransactionRequest request, int timeout = 90)
    {
        return AsyncTask.RunSync<ProcessCryptoTransactionReply>(() =>
            ProcessCryptoTransactionAsync(request, timeout));
    }
    /// <summary>
    /// Checks configuration, builds the absolute URL, serializes the request, posts it and parses
    /// the reply. A blank statsURL yields a reply instead of an exception. Because the
    /// parameterless reply constructor runs Clear first, that early reply also has postfailed true.
    /// </summary>
    public async Task<ProcessCryptoTransactionReply> ProcessCryptoTransactionAsync(ProcessCryptoTransactionRequest request, int timeout = 90) {
			// IsNullOrWhiteSpace also rejects a value of spaces only, which would otherwise
			// produce a URL made of just the relative path.
			if(string.IsNullOrWhiteSpace(statsURL)) {
				return new ProcessCryptoTransactionReply {
					response = "Fail",
					responsecode = 1,
					description = "statsURL is not set."
				};
			}

			string url = statsURL + PROCESS_CRYPTO_TRANSACTION_BASE_URL;
			// The Uri constructor throws when the concatenated string is not a valid absolute URI,
			// so a malformed statsURL surfaces as an exception here rather than as a Fail reply.
			Http http = new Http(Proxy, new Uri(url));
            http.AddVersionHeader = AddVersionHeader;
            // A null request throws NullReferenceException at this call. No field is checked for
            // presence, so missing values are sent as empty strings or zeros.
            string httpPostBody = request.Serialize();
			// A timeout of 0 is replaced by the default of 90, while any other value, negative
			// ones included, is passed on unchanged. Cancellation is not offered, so only the
			// timeout bounds the wait. ConfigureAwait(false) lets the rest of the method run
			// without the caller's context, which matters when the task is waited on
			// synchronously.
			var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 90,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			// The reply keeps the exact URL and body that were used, and the debug flag is read at
			// this point, so changing debug during the await affects this reply.
			return new ProcessCryptoTransactionReply(
				new HttpPostReply(url, httpPostBody, httpReply, false),
				debug
			);
		}

		/// <summary>
		/// Process a ProcessCryptoTransaction of one of the following types using the specified HttpClient:
		/// * Crypto Authorize
		/// * Crypto Authorize and Capture
		/// </summary>
		public async Task<ProcessCryptoTransactionReply> ProcessCryptoTransactionAsync(HttpClient httpClient, ProcessCryptoTransactionRequest request, int timeout = 90) {
			// Only BaseAddress is checked. A null httpClient throws NullReferenceException here,
			// and a client without a base address gets a Fail reply rather than a relative-URI
			// error from the post.
			if(httpClient.BaseAddress == null) {
				return new ProcessCryptoTransactionReply {
					response = "Fail",
					responsecode = 1,
					description = "HttpClient BaseAddress is not set."
				};
			}

			// Both arguments are null because the target comes from the supplied client. This
			// helper only carries options such as AddVersionHeader into the post.
			Http http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			// Only the relative path is passed, so the client's BaseAddress, headers and handler
			// decide where and how the request is sent.
			var httpReply = await http.PostAsync(httpClient,
				PROCESS_CRYPTO_TRANSACTION_BASE_URL, httpPostBody,
				"application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 90,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new ProcessCryptoTransactionReply(
				new HttpPostReply(new Uri(httpClient.BaseAddress, PROCESS_CRYPTO_TRANSACTION_BASE_URL).ToString(), httpPostBody, httpReply, false),
				debug
			);
		}

    /// <summary>
    /// Blocking wrapper over the statsURL-based async lookup, with the same default timeout of 90.
    /// </summary>
    public GetCryptoTransactionReply GetCryptoTransaction(GetCryptoTransactionRequest request, int timeout = 90)
    {
        return AsyncTask.RunSync<GetCryptoTransactionReply>(() =>
            GetCryptoTransactionAsync(request, timeout));
    }
    /// <summary>
    /// Follows the same sequence as ProcessCryptoTransactionAsync against the lookup path. The
    /// reply comes out of the shared base-class parser, so it exposes the same fields and the same
    /// error rule.
    /// </summary>
    public async Task<GetCryptoTransactionReply> GetCryptoTransactionAsync(GetCryptoTransactionRequest request, int timeout = 90) {
			if(string.IsNullOrWhiteSpace(statsURL)) {
				return new GetCryptoTransactionReply {
					response = "Fail",
					responsecode = 1,
					description = "statsURL is not set."
				};
			}

			string url = statsURL + GET_CRYPTO_TRANSACTION_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
            http.AddVersionHeader = AddVersionHeader;
            string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 90,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new GetCryptoTransactionReply(
				new HttpPostReply(url, httpPostBody, httpReply, false),
				debug
			);
		}

		/// <summary>
		/// HttpClient variant of the lookup. It resolves the path against BaseAddress and returns a
		/// Fail reply when BaseAddress is null.
		/// </summary>
		public async Task<GetCryptoTransactionReply> GetCryptoTransactionAsync(HttpClient httpClient, GetCryptoTransactionRequest request, int timeout = 90) {
			if(httpClient.BaseAddress == null) {
				return new GetCryptoTransactionReply {
					response = "Fail",
					responsecode = 1,
					description = "HttpClient BaseAddress is not set."
				};
			}

			Http http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(httpClient,
				GET_CRYPTO_TRANSACTION_BASE_URL, httpPostBody,
				"application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 90,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new GetCryptoTransactionReply(
				new HttpPostReply(new Uri(httpClient.BaseAddress, GET_CRYPTO_TRANSACTION_BASE_URL).ToString(), httpPostBody, httpReply, false),
				debug
			);
		}

    /// <summary>
    /// The HTML operations default to a 60 timeout instead of 90, and a 0 passed in is also
    /// replaced by 60.
    /// </summary>
    public GetCryptoTransactionHTMLReply GetCryptoTransactionHTML(GetCryptoTransactionHTMLRequest request, int timeout = 60)
    {
        return AsyncTask.RunSync<GetCryptoTransactionHTMLReply>(() =>
            GetCryptoTransactionHTMLAsync(request, timeout));
    }
    /// <summary>
    /// Returns page text rather than parsed fields. On a blank statsURL the explanation is put into
    /// html, so a caller cannot tell configuration failure from content except by that text.
    /// </summary>
    public async Task<GetCryptoTransactionHTMLReply> GetCryptoTransactionHTMLAsync(GetCryptoTransactionHTMLRequest request, int timeout = 60) {
			if(string.IsNullOrWhiteSpace(statsURL)) {
				return new GetCryptoTransactionHTMLReply {
					html = "statsURL is not set."
				};
			}

			string url = statsURL + GET_CRYPTO_TRANSACTION_HTML_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
            http.AddVersionHeader = AddVersionHeader;
            string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 60,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			// HttpPostReplyText is used here instead of HttpPostReply, and its datablock becomes
			// html without any element extraction.
			return new GetCryptoTransactionHTMLReply(
				new HttpPostReplyText(url, httpPostBody, httpReply),
				debug
			);
		}

		/// <summary>
		/// HttpClient variant of the transaction HTML call. A missing BaseAddress is reported
		/// through the html field, since this reply type has no response or description.
		/// </summary>
		public async Task<GetCryptoTransactionHTMLReply> GetCryptoTransactionHTMLAsync(HttpClient httpClient, GetCryptoTransactionHTMLRequest request, int timeout = 60) {
			if(httpClient.BaseAddress == null) {
				return new GetCryptoTransactionHTMLReply {
					html = "HttpClient BaseAddress is not set."
				};
			}

			Http http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(httpClient,
				GET_CRYPTO_TRANSACTION_HTML_BASE_URL, httpPostBody,
				"application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 60,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new GetCryptoTransactionHTMLReply(
				new HttpPostReplyText(new Uri(httpClient.BaseAddress, GET_CRYPTO_TRANSACTION_HTML_BASE_URL).ToString(), httpPostBody, httpReply),
				debug
			);
		}

    /// <summary>
    /// Blocking wrapper for the HTML page call, default timeout 60.
    /// </summary>
    public GetCryptoHTMLPageReply GetCryptoHTMLPage(GetCryptoHTMLPageRequest request, int timeout = 60)
    {
        return AsyncTask.RunSync<GetCryptoHTMLPageReply>(() =>
            GetCryptoHTMLPageAsync(request, timeout));
    }
    /// <summary>
    /// Same flow as GetCryptoTransactionHTMLAsync but against the page path, producing a
    /// GetCryptoHTMLPageReply with an identical shape.
    /// </summary>
    public async Task<GetCryptoHTMLPageReply> GetCryptoHTMLPageAsync(GetCryptoHTMLPageRequest request, int timeout = 60) {
			if(string.IsNullOrWhiteSpace(statsURL)) {
				return new GetCryptoHTMLPageReply {
					html = "statsURL is not set."
				};
			}

			string url = statsURL + GET_CRYPTO_HTML_PAGE_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
            http.AddVersionHeader = AddVersionHeader;
            string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 60,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new GetCryptoHTMLPageReply(
				new HttpPostReplyText(url, httpPostBody, httpReply),
				debug
			);
		}

		/// <summary>
		/// HttpClient variant of the page call, with the same BaseAddress check reported through
		/// html.
		/// </summary>
		public async Task<GetCryptoHTMLPageReply> GetCryptoHTMLPageAsync(HttpClient httpClient, GetCryptoHTMLPageRequest request, int timeout = 60) {
			if(httpClient.BaseAddress == null) {
				return new GetCryptoHTMLPageReply {
					html = "HttpClient BaseAddress is not set."
				};
			}

			Http http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(httpClient,
				GET_CRYPTO_HTML_PAGE_BASE_URL, httpPostBody,
				"application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 60,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new GetCryptoHTMLPageReply(
				new HttpPostReplyText(new Uri(httpClient.BaseAddress, GET_CRYPTO_HTML_PAGE_BASE_URL).ToString(), httpPostBody, httpReply),
				debug
			);
		}

    /// <summary>
    /// Blocking wrapper for the status call, default timeout 90.
    /// </summary>
    public GetCryptoTransactionStatusReply GetCryptoTransactionStatus(GetCryptoTransactionStatusRequest request, int timeout = 90)
    {
        return AsyncTask.RunSync<GetCryptoTransactionStatusReply>(() =>
            GetCryptoTransactionStatusAsync(request, timeout));
    }
    /// <summary>
    /// The status call uses its own reply class with a wider field set, including processor codes,
    /// addresses and blockchain timing, instead of the shared base reply.
    /// </summary>
    public async Task<GetCryptoTransactionStatusReply> GetCryptoTransactionStatusAsync(GetCryptoTransactionStatusRequest request, int timeout = 90) {
			if(string.IsNullOrWhiteSpace(statsURL)) {
				return new GetCryptoTransactionStatusReply {
					response = "Fail",
					responsecode = 1,
					description = "statsURL is not set."
				};
			}

			string url = statsURL + GET_CRYPTO_TRANSACTION_STATUS_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
            http.AddVersionHeader = AddVersionHeader;
            string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 90,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new GetCryptoTransactionStatusReply(
				new HttpPostReply(url, httpPostBody, httpReply, false),
				debug
			);
		}

		/// <summary>
		/// HttpClient variant of the status call, resolving the status path against BaseAddress.
		/// </summary>
		public async Task<GetCryptoTransactionStatusReply> GetCryptoTransactionStatusAsync(HttpClient httpClient, GetCryptoTransactionStatusRequest request, int timeout = 90) {
			if(httpClient.BaseAddress == null) {
				return new GetCryptoTransactionStatusReply {
					response = "Fail",
					responsecode = 1,
					description = "HttpClient BaseAddress is not set."
				};
			}

			Http http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(httpClient,
				GET_CRYPTO_TRANSACTION_STATUS_BASE_URL, httpPostBody,
				"application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 90,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new GetCryptoTransactionStatusReply(
				new HttpPostReply(new Uri(httpClient.BaseAddress, GET_CRYPTO_TRANSACTION_STATUS_BASE_URL).ToString(), httpPostBody, httpReply, false),
				debug
			);
		}

    /// <summary>
    /// Blocking wrapper for the wallet-sending call, default timeout 90.
    /// </summary>
    public SendCryptoWalletReply SendCryptoWallet(SendCryptoWalletRequest request, int timeout = 90)
    {
        return AsyncTask.RunSync<SendCryptoWalletReply>(() =>
            SendCryptoWalletAsync(request, timeout));
    }
    /// <summary>
    /// Posts the wallet delivery request. The reply carries one delivery result each for email, cc
    /// and sms, not transaction fields.
    /// </summary>
    public async Task<SendCryptoWalletReply> SendCryptoWalletAsync(SendCryptoWalletRequest request, int timeout = 90) {
			if(string.IsNullOrWhiteSpace(statsURL)) {
				return new SendCryptoWalletReply {
					response = "Fail",
					responsecode = 1,
					description = "statsURL is not set."
				};
			}

			string url = statsURL + SEND_CRYPTO_WALLET_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
            http.AddVersionHeader = AddVersionHeader;
            string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 90,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new SendCryptoWalletReply(
				new HttpPostReply(url, httpPostBody, httpReply, false),
				debug
			);
		}

		/// <summary>
		/// HttpClient variant of the wallet call, with the same BaseAddress check.
		/// </summary>
		public async Task<SendCryptoWalletReply> SendCryptoWalletAsync(HttpClient httpClient, SendCryptoWalletRequest request, int timeout = 90) {
			if(httpClient.BaseAddress == null) {
				return new SendCryptoWalletReply {
					response = "Fail",
					responsecode = 1,
					description = "HttpClient BaseAddress is not set."
				};
			}

			Http http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(httpClient,
				SEND_CRYPTO_WALLET_BASE_URL, httpPostBody,
				"application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 90,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new SendCryptoWalletReply(
				new HttpPostReply(new Uri(httpClient.BaseAddress, SEND_CRYPTO_WALLET_BASE_URL).ToString(), httpPostBody, httpReply, false),
				debug
			);
		}

    /// <summary>
    /// Blocking wrapper for the currency listing, default timeout 90.
    /// </summary>
    public GetCryptoCurrenciesReply GetCryptoCurrencies(GetCryptoCurrenciesRequest request, int timeout = 90)
    {
        return AsyncTask.RunSync<GetCryptoCurrenciesReply>(() =>
            GetCryptoCurrenciesAsync(request, timeout));
    }
    /// <summary>
    /// Posts the currency query and returns a list of CryptoCurrency entries, which stays empty
    /// when the reply reports an error.
    /// </summary>
    public async Task<GetCryptoCurrenciesReply> GetCryptoCurrenciesAsync(GetCryptoCurrenciesRequest request, int timeout = 90) {
			if(string.IsNullOrWhiteSpace(statsURL)) {
				return new GetCryptoCurrenciesReply {
					response = "Fail",
					responsecode = 1,
					description = "statsURL is not set."
				};
			}

			string url = statsURL + GET_CRYPTO_CURRENCIES_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
            http.AddVersionHeader = AddVersionHeader;
            string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 90,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new GetCryptoCurrenciesReply(
				new HttpPostReply(url, httpPostBody, httpReply, false),
				debug
			);
		}

		/// <summary>
		/// HttpClient variant of the currency listing.
		/// </summary>
		public async Task<GetCryptoCurrenciesReply> GetCryptoCurrenciesAsync(HttpClient httpClient, GetCryptoCurrenciesRequest request, int timeout = 90) {
			if(httpClient.BaseAddress == null) {
				return new GetCryptoCurrenciesReply {
					response = "Fail",
					responsecode = 1,
					description = "HttpClient BaseAddress is not set."
				};
			}

			Http http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var httpReply = await http.PostAsync(httpClient,
				GET_CRYPTO_CURRENCIES_BASE_URL, httpPostBody,
				"application/x-www-form-urlencoded",
				null,
				timeout != 0 ? timeout : 90,
				System.Threading.CancellationToken.None
			).ConfigureAwait(false);
			return new GetCryptoCurrenciesReply(
				new HttpPostReply(new Uri(httpClient.BaseAddress, GET_CRYPTO_CURRENCIES_BASE_URL).ToString(), httpPostBody, httpReply, false),
				debug
			);
		}

        #endregion

        #region Request Models
        /// <summary>
        /// Form body for the currency listing. Both ids default to 0 through Clear, and 0 is sent
        /// explicitly, never omitted.
        /// </summary>
        public class GetCryptoCurrenciesRequest {
            /// <summary>Payment Page username</summary>
            public string username;
            /// <summary>Payment Page password</summary>
            public string password;
            /// <summary>Optional, will search this client for currencies, if blank, will search all of your client IDs.</summary>
            public int clientid;
            /// <summary>Optional, will only search this siteID</summary>
            public int siteid;
            /// <summary>
            /// Clear fills the strings with empty values so that Serialize never appends a null
            /// username or password.
            /// </summary>
            public GetCryptoCurrenciesRequest() {
                Clear();
            }
            /// <summary>
            /// Unlike the request types that call Clear first, this constructor assigns all four
            /// fields directly, so null arguments stay null.
            /// </summary>
            public GetCryptoCurrenciesRequest(string username, string password, int clientId, int siteId) {
                this.username   = username;
                this.password   = password;
                this.clientid   = clientId;
                this.siteid     = siteId;
			}
            public void Clear() { 
                username = ""; 
                password = ""; 
                clientid = 0; 
                siteid = 0; 
			}
            /// <summary>
            /// Builds username=…&amp;password=…&amp;clientid=N&amp;siteid=N in that fixed order.
            /// The strings go through Utility.AppendUrlEnc, while the integers are appended as
            /// their decimal text, for example clientid=0&amp;siteid=0 after Clear.
            /// </summary>
            public string Serialize() {
                StringBuilder sb = new StringBuilder(128);
                Utility.AppendUrlEnc(sb.Append("username="), username);
                Utility.AppendUrlEnc(sb.Append("&password="), password);
                sb.Append("&clientid=").Append(clientid);
                sb.Append("&siteid=").Append(siteid);
                return sb.ToString();
            }
        }
        /// <summary>
        /// Form body for a single transaction lookup, keyed by gateid.
        /// </summary>
        public class GetCryptoTransactionRequest {
            /// <summary>Payment Page username</summary>
            public string username;
            /// <summary>Payment Page password</summary>
            public string password;
            ///<summary>GateID returned from ProcessCryptoTransaction</summary>
            public int gateid;

            public GetCryptoTransactionRequest() {
                Clear();
            }
            /// <summary>
            /// Takes only credentials and sets gateid to 0, so the caller must assign gateid before
            /// sending or the lookup goes out with gateid=0.
            /// </summary>
            public GetCryptoTransactionRequest(string username, string password) {
                this.username = username;
                this.password = password;
                gateid = 0;
            }
            public void Clear() { 
                username = ""; 
                password = ""; 
                gateid = 0; 
			}
            /// <summary>
            /// Produces username, password and gateid in that order. Only the two strings pass
            /// through AppendUrlEnc.
            /// </summary>
            public string Serialize() {
                StringBuilder sb = new StringBuilder(128);
                Utility.AppendUrlEnc(sb.Append("username="), username);
                Utility.AppendUrlEnc(sb.Append("&password="), password);
                sb.Append("&gateid=").Append(gateid);
                return sb.ToString();
            }
        }
        /// <summary>
        /// Form body for the transaction HTML call. Clear sets include_javascript to false, so a
        /// default-constructed request sends include_javascript=no.
        /// </summary>
        public class GetCryptoTransactionHTMLRequest {
            /// <summary>Payment Page username</summary>
            public string username;
            /// <summary>Payment Page password</summary>
            public string password;
            /// <summary>The gateID of a successfully completed Crypto transaction that was sent to one of your payment gateways clients.</summary>
            public int gateid;
            /// <summary>Returns a javascript/widgetry experience, default = yes</summary>
            public bool include_javascript;
            public GetCryptoTransactionHTMLRequest() {
                Clear();
            }
            public GetCryptoTransactionHTMLRequest(string username, string password, int gateId, bool includeJavascript) {
                this.username = username;
                this.password = password;
                this.gateid = gateId;
                include_javascript = includeJavascript;
			}
            public void Clear() { 
                username = ""; 
                password = ""; 
                gateid = 0; 
                include_javascript = false;
			}
            /// <summary>
            /// Turns the bool into the literal yes or no rather than True or False, so a true flag
            /// is sent as include_javascript=yes.
            /// </summary>
            public string Serialize() {
                StringBuilder sb = new StringBuilder(128);
                Utility.AppendUrlEnc(sb.Append("username="), username);
                Utility.AppendUrlEnc(sb.Append("&password="), password);
                sb.Append("&gateid=").Append(gateid);
                sb.Append("&include_javascript=").Append(include_javascript ? "yes" : "no");
                return sb.ToString();
            }
        }
        /// <summary>
        /// Same fields and encoding as the transaction HTML request, posted to the page endpoint
        /// instead.
        /// </summary>
        public class GetCryptoHTMLPageRequest {
            /// <summary>Payment Page username</summary>
            public string username;
            /// <summary>Payment Page password</summary>
            public string password;
            /// <summary>The gateID of a successfully completed Crypto transaction that was sent to one of your payment gateways clients.</summary>
            public int gateid;
            /// <summary>Returns a javascript/widgetry experience, default = yes</summary>
            public bool include_javascript;
            public GetCryptoHTMLPageRequest() {
                Clear();
            }
            public GetCryptoHTMLPageRequest(string username, string password, int gateId, bool includeJavascript) {
                this.username = username;
                this.password = password;
                this.gateid = gateId;
                include_javascript = includeJavascript;
			}
            public void Clear() { 
                username = ""; 
                password = ""; 
                gateid = 0; 
                include_javascript = false;
			}
            /// <summary>
            /// Identical output format to GetCryptoTransactionHTMLRequest.Serialize: username,
            /// password, gateid, then include_javascript as yes or no.
            /// </summary>
            public string Serialize() {
                StringBuilder sb = new StringBuilder(128);
                Utility.AppendUrlEnc(sb.Append("username="), username);
                Utility.AppendUrlEnc(sb.Append("&password="), password);
                sb.Append("&gateid=").Append(gateid);
                sb.Append("&include_javascript=").Append(include_javascript ? "yes" : "no");
                return sb.ToString();
            }
        }
        /// <summary>
        /// Form body for the status call. It has the same three fields as the lookup request.
        /// </summary>
        public class GetCryptoTransactionStatusRequest {
            /// <summary>Payment Page username</summary>
            public string username;
            /// <summary>Payment Page password</summary>
            public string password;
            /// <summary>The gateID of a transaction that was sent to one of your payment gateways clients.</summary>
            public int gateid;
            public GetCryptoTransactionStatusRequest() {
                Clear();
            }
            /// <summary>
            /// Like the lookup request, this leaves gateid at 0 for the caller to fill in.
            /// </summary>
            public GetCryptoTransactionStatusRequest(string username, string password) {
                this.username = username;
                this.password = password;
                gateid = 0;
			}
            public void Clear() { 
                username = ""; 
                password = ""; 
                gateid = 0; 
			}
            public string Serialize() {
                StringBuilder sb = new StringBuilder(128);
                Utility.AppendUrlEnc(sb.Append("username="), username);
                Utility.AppendUrlEnc(sb.Append("&password="), password);
                sb.Append("&gateid=").Append(gateid);
                return sb.ToString();
            }
        }
        /// <summary>
        /// Form body for delivering wallet details. The send flags are strings rather than bools
        /// and are turned into the sent value by Utility.yesno during Serialize.
        /// </summary>
        public class SendCryptoWalletRequest {
            /// <summary>Payment Page username</summary>
            public string username;
            /// <summary>Payment Page password</summary>
            public string password;
            /// <summary>
            /// Integer id of the transaction whose wallet is sent. It is appended as decimal text
            /// and defaults to 0.
            /// </summary>
            public int gateid;
            ///<summary>Select yes to send the wallet details and wallet text to the clients phone number</summary>
            public string send_wallet_sms;
            ///<summary>The clients phone number, must be a US phone number including area code.</summary>
            public string phone;
            ///<summary>Select yes to send the wallet details and wallet text to the clients email address</summary>
            public string send_wallet_email;
            ///<summary>The Buyers Email Address.</summary>
            public string email;
            ///<summary>Select yes to send a copy of the wallet details and wallet text to another Email address that can be specified below.</summary>
            public string send_cc;
            ///<summary>The Carbon Copy Email Address, where a copy of the wallet details and wallet text are sent after the wallet is sent.</summary>
            public string ccemail;

            public SendCryptoWalletRequest() {
                Clear();
            }
            /// <summary>
            /// Clear runs before the credentials are assigned, so every field other than username
            /// and password starts as an empty string instead of null.
            /// </summary>
            public SendCryptoWalletRequest(string username, string password) {
                Clear();
                this.username = username;
                this.password = password;
            }
            /// <summary>
            /// Clear runs first, then every field is overwritten. Null arguments therefore still
            /// end up null rather than empty.
            /// </summary>
            public SendCryptoWalletRequest(string username, string password, int gateId, string sendSms, string phone, string sendEmail, string email, string sendCc, string ccEmail) {
                Clear();
                this.username           = username;
                this.password           = password;
                gateid                  = gateId;
                send_wallet_sms         = sendSms;
                this.phone              = phone;
                send_wallet_email       = sendEmail;
                this.email              = email;
                send_cc                 = sendCc;
                ccemail                 = ccEmail;
            }
            public void Clear() {
                username                = "";
                password                = "";
                gateid                  = 0;
                send_wallet_sms         = "";
                phone                   = "";
                send_wallet_email       = "";
                email                   = "";
                send_cc                 = "";
                ccemail                 = "";
            }
            /// <summary>
            /// The key order differs from the field order: the credentials come first, then the
            /// three flags, gateid, and finally email, phone and ccemail. The flags go through
            /// Utility.yesno and are appended directly, while the three contact values go through
            /// AppendUrlEnc.
            /// </summary>
            public string Serialize() {
                StringBuilder sb = new StringBuilder(256);
                Utility.AppendUrlEnc(sb.Append("username="       ), username);
                Utility.AppendUrlEnc(sb.Append("&password="      ), password);
                sb.Append("&send_wallet_email=").Append(Utility.yesno(send_wallet_email));  
                sb.Append("&send_wallet_sms=").Append(Utility.yesno(send_wallet_sms));      
                sb.Append("&send_cc="       ).Append(Utility.yesno(send_cc));              
                sb.Append("&gateid="        ).Append(gateid);                              
                Utility.AppendUrlEnc(sb.Append("&email="         ), email);
                Utility.AppendUrlEnc(sb.Append("&phone="         ), phone);
                Utility.AppendUrlEnc(sb.Append("&ccemail="       ), ccemail);
                return sb.ToString();
            }
        }
        /// <summary>
        /// Form body for creating or capturing a crypto payment. Every field is serialized on every
        /// call, including empty ones, so clearing a field sends an empty value rather than
        /// dropping the key.
        /// </summary>
        public class ProcessCryptoTransactionRequest {
            public string username;
            public string password;
            /// <summary>Required, may be 0 if price ID is supplied, will give error if no match was found that matched the filters provided: clientid, siteid, payment type</summary>
            public int clientid;
            /// <summary>Optional, -1 = allow any site ID, 0 = default site ignore any supplied site, any other value forces the transaction to go thru the starting site ID number.</summary>
            public int siteid;    
            /// <summary>Optional, you may leave it blank if you supply the clientid and siteid (or leave siteid =-1), the first available match will be used that matches the various other fields.  If you supply a priceID, then clientid, siteid, and payment type are ignored.</summary>
            public int priceid;
            /// <summary>Required, except when priceID != 0 and the price ID type supplies it.  Can be one of the following: Crypto Authorize, Crypto Authorize and Capture</summary>
            public string transtype;
            /// <summary>Optional, leave blank if you do not want to receive a server to server posting after the transaction is approved.  Tokens include: [currency] [status] [gateID] [transactionID] [exchange_rate] [crypto_amount] follow this format when submitting: status=[status]&gateid=[gateID]</summary>
            public string postback_url;
            public string firstname;
            public string lastname;
            public string email;
            /// <summary>Required, FIAT amount.</summary>
            public string amount;
            /// <summary>Required, Crypto Currency to accept.</summary>
            public string crypto_currency;
            /// <summary>Optional, Payment ID.  Negative number for a capture of an existing preauth/auth.</summary>
            public int gateid;
            public string client_transref;
            public string address;
            public string city;
            public string state;
            public string zip;
            public string country;
            public string phone;
            public string company;
            public string customerid;
            public string comment;
            /// <summary>Optional, label for URI.</summary>
            public string crypto_label;
            /// <summary>Optional, message for URI.</summary>
            public string crypto_message;
            /// <summary>Optional, number of transaction confirmations for payment to process.</summary>
            public string crypto_confirmations;
            /// <summary>For ETH and similar currencies, gas specification for payment to process.</summary>
            public string crypto_gas;
            /// <summary>Optional, amount of convenience fee if it is not Crypto.</summary>
            public string convenience_fee;
            /// <summary>Optional, amount of gratuity in addition to amount passed.</summary>
            public string gratuity;
            /// <summary>Optional, allow dulicate transaction.  Default no.</summary>
            public bool allow_duplicates;
            /// <summary>Optional, window of time in seconds to disallow duplicates.  Default 30 seconds.</summary>
            public int duplicates_window;
            /// <summary>Optional, should we send an email to the buyer.  yes/no</summary>
            public string send_email;
            /// <summary>Optional, should we send an email to cc_email.  yes/no</summary>
            public string send_cc;
            /// <summary>Optional, should we send an SMS to the buyer.  yes/no</summary>
            public string send_sms;
			/// <summary>Optional, email address of additional cc recipient.</summary>
            public string cc_email;
			/// <summary>Optional, should we send wallet to email recipient.  yes/no</summary>
            public string send_wallet_email;
			/// <summary>Optional, should we send wallet to phone number recipient.  yes/no</summary>
            public string send_wallet_sms;

			/// <summary>
			/// Clear sets the defaults, so a fresh request already has duplicates_window 30 and
			/// every send flag set to no.
			/// </summary>
			public ProcessCryptoTransactionRequest() {
                Clear();
            }
            /// <summary>
            /// The defaults from Clear hold for every field except the two credentials.
            /// </summary>
            public ProcessCryptoTransactionRequest(string username, string password) {
                Clear();
                this.username                   = username;
                this.password                   = password;
            }
            /// <summary>
            /// Resets every field to its default. Numbers go to 0 except duplicates_window, which
            /// goes to 30. The send flags go to the string no, and everything else goes to an empty
            /// string.
            /// </summary>
            public void Clear() {
                username                        = "";
                password                        = "";
                clientid                        = 0;
                siteid                          = 0;
                priceid                         = 0;
                transtype                       = "";
                postback_url                    = "";
                firstname                       = "";
                lastname                        = "";
                email                           = "";
                amount                          = "";
                crypto_currency                 = "";
                gateid                          = 0;
                client_transref                 = "";
                address                         = "";
                city                            = "";
                state                           = "";
                zip                             = "";
                country                         = "";
                phone                           = "";
                company                         = "";
                customerid                      = "";
                comment                         = "";
                crypto_label                    = "";
                crypto_message                  = "";
                crypto_confirmations            = "";
                crypto_gas                      = "";
                convenience_fee                 = "";
                gratuity                        = "";
                allow_duplicates                = false;
                // The only non-zero numeric default. A cleared request therefore sends
                // duplicates_window=30 rather than 0.
                duplicates_window               = 30;
                send_email                      = "no";
                send_cc                         = "no";
                send_sms                        = "no";
                cc_email                        = "";
                send_wallet_email               = "no";
                send_wallet_sms                 = "no";
            }
            /// <summary>
            /// Builds the full form body in a fixed key order. The 2048 capacity is only a starting
            /// size and the builder grows past it. Integers are appended as decimal text; a
            /// negative gateid, for example, comes out as gateid=-5.
            /// </summary>
            public string Serialize() {
                StringBuilder sb = new StringBuilder(2048);
                Utility.AppendUrlEnc(sb.Append("username="       ), username);
                Utility.AppendUrlEnc(sb.Append("&password="      ), password);
                sb.Append("&clientid="      ).Append(clientid);
                sb.Append("&siteid="        ).Append(siteid);
                sb.Append("&priceid="       ).Append(priceid);
                Utility.AppendUrlEnc(sb.Append("&transtype="     ), transtype);
                Utility.AppendUrlEnc(sb.Append("&postback_url="  ), postback_url);
                Utility.AppendUrlEnc(sb.Append("&firstname="     ), firstname);
                Utility.AppendUrlEnc(sb.Append("&lastname="      ), lastname);
                Utility.AppendUrlEnc(sb.Append("&email="         ), email);
                Utility.AppendUrlEnc(sb.Append("&amount="        ), amount);
                Utility.AppendUrlEnc(sb.Append("&crypto_currency="), crypto_currency);
                sb.Append("&gateid="        ).Append(gateid);
                Utility.AppendUrlEnc(sb.Append("&client_transref="), client_transref);
                Utility.AppendUrlEnc(sb.Append("&address="       ), address);
                Utility.AppendUrlEnc(sb.Append("&city="          ), city);
                Utility.AppendUrlEnc(sb.Append("&state="         ), state);
                Utility.AppendUrlEnc(sb.Append("&zip="           ), zip);
                Utility.AppendUrlEnc(sb.Append("&country="       ), country);
                Utility.AppendUrlEnc(sb.Append("&phone="         ), phone);
                Utility.AppendUrlEnc(sb.Append("&company="       ), company);
                Utility.AppendUrlEnc(sb.Append("&customerid="    ), customerid);
                Utility.AppendUrlEnc(sb.Append("&comment="       ), comment);
                Utility.AppendUrlEnc(sb.Append("&crypto_label="          ), crypto_label);
                Utility.AppendUrlEnc(sb.Append("&crypto_message="        ), crypto_message);
                Utility.AppendUrlEnc(sb.Append("&crypto_confirmations="  ), crypto_confirmations);
                Utility.AppendUrlEnc(sb.Append("&crypto_gas="            ), crypto_gas);
                Utility.AppendUrlEnc(sb.Append("&convenience_fee="       ), convenience_fee);
                Utility.AppendUrlEnc(sb.Append("&gratuity="              ), gratuity);
                // This bool is written as yes or no. The string flags further down are instead
                // passed through AppendUrlEnc as stored, with no conversion.
                sb.Append("&allow_duplicates="      ).Append(allow_duplicates ? "yes" : "no");
                sb.Append("&duplicates_window="     ).Append(duplicates_window);
                // The send flags are sent exactly as the caller set them, so a value other than
                // yes or no reaches the server unchanged, unlike the wallet request, which runs
                // its flags through Utility.yesno.
                Utility.AppendUrlEnc(sb.Append("&send_email="    ), send_email);
                Utility.AppendUrlEnc(sb.Append("&send_cc="       ), send_cc);
                Utility.AppendUrlEnc(sb.Append("&send_sms="      ), send_sms);
                Utility.AppendUrlEnc(sb.Append("&cc_email="      ), cc_email);
				Utility.AppendUrlEnc(sb.Append("&send_wallet_email="), send_wallet_email);
				Utility.AppendUrlEnc(sb.Append("&send_wallet_sms="), send_wallet_sms);
                return sb.ToString();
            }
        }
        #endregion

        #region Response Models
        /// <summary>
        /// Common reply shape for the process and lookup calls. Its protected constructor parses an
        /// HttpPostReply, and the two subclasses only forward to it.
        /// </summary>
        public class BaseCryptoTransactionReply
		{
			public string response;
			public int responsecode;
			public string description;
			public string responseurl;
			public string approved;
			public string gateid;
			public string bankid;
			public string invoiceno;
			public string firstname;
			public string lastname;
			public string cardtype;
			public string processor;
			public string amount;
			public string fiat_currency;
			public string transaction_status;
			public string blockchain_status;
			public string txid;
			public string crypto_currency;
			public string exchange_rate;
			public string crypto_amount;
			public string crypto_amount_received;
			public string wallet_address;
			public string lightning_invoice;
			public string cash_address;
			public string x_address;
			public string destination_tag;
			public string start_timestamp;
			public string expires_timestamp;
			public string label;
			public string message;
			public string uri;
			public string senddata;
			public string recvdata;
			public bool postfailed;
			public string postexception;

			public BaseCryptoTransactionReply()
			{
				Clear();
			}
			/// <summary>
			/// Copies the transport status, keeps the raw texts only in debug mode, then either
			/// marks an error reply or extracts every transaction field from the received text. The
			/// order matters: gateid is read before the error check because the check depends on
			/// it.
			/// </summary>
			protected BaseCryptoTransactionReply(HttpPostReply httpReply, bool isDebug)
			{
                // A null response becomes an empty string, so the IndexOf check below never meets
                // a null.
                response = httpReply.response?.Trim() ?? "";
                // A responsecode that does not parse as an integer becomes 0.
                responsecode = Utility.safe_str_to_int(httpReply.responsecode, 0);
                description = httpReply.description;
                responseurl = httpReply.responseurl;
                postfailed = httpReply.postfailed;
                postexception = httpReply.postexception;
                // In non-debug mode both stored texts are empty. Parsing still uses
                // httpReply.recvdata directly, so the extracted fields are the same either way.
                senddata = (isDebug ? httpReply.senddata : "");
                this.recvdata = (isDebug ? httpReply.recvdata : "");
				// gateid is trimmed and defaults to an empty string, which lets the check below
				// use a plain comparison with "".
				gateid = Utility.XMLExtract(httpReply.recvdata, "gateid", false, false)?.Trim() ?? "";

				// The reply counts as an error only when the response mentions Error in any letter
				// case and no gateid came back. A response of ERROR with gateid 123 is still
				// parsed normally.
				if(response.IndexOf("Error", StringComparison.OrdinalIgnoreCase) != -1 && gateid == "")
				{
					approved = "E";
					// On the error path every transaction field is set to an empty string instead
					// of null. approved carries the error marker, and gateid is already empty by
					// the condition.
					bankid = invoiceno = firstname = lastname = cardtype = processor = amount = fiat_currency = transaction_status = blockchain_status = txid = crypto_currency = exchange_rate = crypto_amount = crypto_amount_received = wallet_address = lightning_invoice = cash_address = x_address = destination_tag = start_timestamp = expires_timestamp = label = message = uri = "";
					return;
				}

				// This local shadows the recvdata field, so extraction reads the full received
				// text even when the field was left empty in non-debug mode.
				var recvdata = httpReply.recvdata;
				approved                        = Utility.XMLExtract(recvdata,"approved", false, false);
				bankid                          = Utility.XMLExtract(recvdata,"bankid", false, false);
				invoiceno                       = Utility.XMLExtract(recvdata,"invoiceno", false, false);
				firstname                       = Utility.XMLExtract(recvdata,"firstname", false, false);
				lastname                        = Utility.XMLExtract(recvdata,"lastname", false, false);
				cardtype                        = Utility.XMLExtract(recvdata,"cardtype", false, false);
				processor                       = Utility.XMLExtract(recvdata,"processor", false, false);
				amount                          = Utility.XMLExtract(recvdata,"amount", false, false);
				fiat_currency                   = Utility.XMLExtract(recvdata,"fiat_currency", false, false);
				transaction_status              = Utility.XMLExtract(recvdata,"transaction_status", false, false);
				blockchain_status               = Utility.XMLExtract(recvdata,"blockchain_status", false, false);
				txid                            = Utility.XMLExtract(recvdata,"txid", false, false);
				crypto_currency                 = Utility.XMLExtract(recvdata,"crypto_currency", false, false);
				exchange_rate                   = Utility.XMLExtract(recvdata,"exchange_rate", false, false);
				crypto_amount                   = Utility.XMLExtract(recvdata,"crypto_amount", false, false);
				crypto_amount_received          = Utility.XMLExtract(recvdata,"crypto_amount_received", false, false);
				wallet_address                  = Utility.XMLExtract(recvdata,"wallet_address", false, false);
				lightning_invoice               = Utility.XMLExtract(recvdata,"lightning_invoice", false, false);
				cash_address                    = Utility.XMLExtract(recvdata,"cash_address", false, false);
				x_address                       = Utility.XMLExtract(recvdata,"x_address", false, false);
				destination_tag                 = Utility.XMLExtract(recvdata,"destination_tag", false, false);
				start_timestamp                 = Utility.XMLExtract(recvdata,"start_timestamp", false, false);
				expires_timestamp               = Utility.XMLExtract(recvdata,"expires_timestamp", false, false);
				label                           = Utility.XMLExtract(recvdata,"label", false, false);
				message                         = Utility.XMLExtract(recvdata,"message", false, false);
				uri                             = Utility.XMLExtract(recvdata,"uri", false, false);
			}
			/// <summary>
			/// Resets to the state of a reply that was never received. postfailed becomes true, so
			/// a cleared reply does not look like a successful post.
			/// </summary>
			public void Clear()
			{
				response = "";
				responsecode = 0;
				description = "";
				responseurl = "";
				approved = "";
				gateid = "";
				bankid = "";
				invoiceno = "";
				firstname = "";
				lastname = "";
				cardtype = "";
				processor = "";
				amount = "";
				fiat_currency = "";
				transaction_status = "";
				blockchain_status = "";
				txid = "";
				crypto_currency = "";
				exchange_rate = "";
				crypto_amount = "";
				crypto_amount_received = "";
				wallet_address = "";
				lightning_invoice = "";
				cash_address = "";
				x_address = "";
				destination_tag = "";
				start_timestamp = "";
				expires_timestamp = "";
				label = "";
                message = "";
                uri = "";
				senddata = "";
				recvdata = "";
				postfailed = true;
				postexception = "";
			}
			/// <summary>
			/// Fills only the transaction fields from the given text. Transport fields such as
			/// response and postfailed are left as they were, and unlike the constructor, gateid is
			/// not trimmed.
			/// </summary>
			public void DeSerialize(string xml)
			{
				approved                        = Utility.XMLExtract(xml,"approved", false, false);
				gateid                          = Utility.XMLExtract(xml,"gateid", false, false);
				bankid                          = Utility.XMLExtract(xml,"bankid", false, false);
				invoiceno                       = Utility.XMLExtract(xml,"invoiceno", false, false);
				firstname                       = Utility.XMLExtract(xml,"firstname", false, false);
				lastname                        = Utility.XMLExtract(xml,"lastname", false, false);
				cardtype                        = Utility.XMLExtract(xml,"cardtype", false, false);
				processor                       = Utility.XMLExtract(xml,"processor", false, false);
				amount                          = Utility.XMLExtract(xml,"amount", false, false);
				fiat_currency                   = Utility.XMLExtract(xml,"fiat_currency", false, false);
				transaction_status              = Utility.XMLExtract(xml,"transaction_status", false, false);
				blockchain_status               = Utility.XMLExtract(xml,"blockchain_status", false, false);
				txid                            = Utility.XMLExtract(xml,"txid", false, false);
				crypto_currency                 = Utility.XMLExtract(xml,"crypto_currency", false, false);
				exchange_rate                   = Utility.XMLExtract(xml,"exchange_rate", false, false);
				crypto_amount                   = Utility.XMLExtract(xml,"crypto_amount", false, false);
				crypto_amount_received          = Utility.XMLExtract(xml,"crypto_amount_received", false, false);
				wallet_address                  = Utility.XMLExtract(xml,"wallet_address", false, false);
				lightning_invoice               = Utility.XMLExtract(xml,"lightning_invoice", false, false);
				cash_address                    = Utility.XMLExtract(xml,"cash_address", false, false);
				x_address                       = Utility.XMLExtract(xml,"x_address", false, false);
				destination_tag                 = Utility.XMLExtract(xml,"destination_tag", false, false);
				start_timestamp                 = Utility.XMLExtract(xml,"start_timestamp", false, false);
				expires_timestamp               = Utility.XMLExtract(xml,"expires_timestamp", false, false);
				label                           = Utility.XMLExtract(xml,"label", false, false);
				message                         = Utility.XMLExtract(xml,"message", false, false);
				uri                             = Utility.XMLExtract(xml,"uri", false, false);
			}
		}
		/// <summary>
		/// Adds nothing to the base class. It exists so the process call has its own return type.
		/// </summary>
		public class ProcessCryptoTransactionReply : BaseCryptoTransactionReply
		{
			public ProcessCryptoTransactionReply() : base()
			{
			}
			/// <summary>
			/// internal restricts creation from a raw HttpPostReply to this assembly. Outside it,
			/// only the empty parameterless form can be built.
			/// </summary>
			internal ProcessCryptoTransactionReply(HttpPostReply httpReply, bool isDebug) : base(httpReply, isDebug)
			{
			}
		}
		/// <summary>
		/// Same fields and parsing as the process reply, used as the lookup result.
		/// </summary>
		public class GetCryptoTransactionReply : BaseCryptoTransactionReply
		{
			public GetCryptoTransactionReply() : base()
			{
			}
			/// <summary>
			/// Public here, unlike the process reply's internal constructor, so code outside the
			/// assembly can build a lookup reply from an HttpPostReply.
			/// </summary>
			public GetCryptoTransactionReply(HttpPostReply httpReply, bool isDebug) : base(httpReply, isDebug)
			{
			}
		}
		/// <summary>
		/// Carries page text in html. Its only other fields are the debug copies.
		/// </summary>
		public class GetCryptoHTMLPageReply
		{
			public string html;
			public string senddata;
			public string recvdata;
			public GetCryptoHTMLPageReply()
			{
				Clear();
			}
			/// <summary>
			/// datablock is taken whole as html. senddata and recvdata are kept only when isDebug
			/// is true.
			/// </summary>
			internal GetCryptoHTMLPageReply(HttpPostReplyText httpReply, bool isDebug)
			{
                html = httpReply.datablock;
                senddata = (isDebug ? httpReply.senddata : "");
                recvdata = (isDebug ? httpReply.recvdata : "");
			}
			public void Clear()
			{
				html = "";
				senddata = "";
				recvdata = "";
			}
		}
		/// <summary>
		/// Same shape and construction as GetCryptoHTMLPageReply, filled by the transaction HTML
		/// call.
		/// </summary>
		public class GetCryptoTransactionHTMLReply
		{
			public string html;
			public string senddata;
			public string recvdata;
			public GetCryptoTransactionHTMLReply()
			{
				Clear();
			}
			internal GetCryptoTransactionHTMLReply(HttpPostReplyText httpReply, bool isDebug)
			{
                html = httpReply.datablock;
                senddata = (isDebug ? httpReply.senddata : "");
                recvdata = (isDebug ? httpReply.recvdata : "");
			}
			public void Clear()
			{
				html = "";
				senddata = "";
				recvdata = "";
			}
		}
		/// <summary>
		/// Status reply with its own field set and its own parsing rules. It does not derive from
		/// BaseCryptoTransactionReply.
		/// </summary>
		public class GetCryptoTransactionStatusReply
		{
			public string response;
			public int responsecode;
			public string description;
			public string responseurl;
			public string gateid;
			public string transactiondate;
			public string transtype;
			public string approved;
			public string cardtype;
			public string processor;
			public string siteid;
			public string proc_code;
			public string proc_response;
			public string reference;
			public string amount;
			public string surcharge;
			public string conveniencefee;
			public string salestax;
			public string clienttransref;
			public string requestingip;
			public string remoteip;
			public string clerkname;
			public string firstname;
			public string lastname;
			public string address;
			public string city;
			public string state;
			public string zip;
			public string country;
			public string phone;
			public string email;
			public string company;
			public string comment;
			public string transaction_status;
			public string blockchain_status;
			public string blockchain_find_time;
			public string txid;
			public string crypto_currency;
			public string exchange_rate;
			public string exchange_rate_currency;
			public string crypto_amount;
			public string crypto_amount_received;
			public string label;
			public string message;
			public string senddata;
			public string recvdata;
			public bool postfailed;
			public string postexception;

			public GetCryptoTransactionStatusReply()
			{
				Clear();
			}
			/// <summary>
			/// Parses in the same order as the base reply but with one difference: approved is
			/// extracted before the error check, so an error reply keeps whatever approved value
			/// came back instead of a fixed marker.
			/// </summary>
			internal GetCryptoTransactionStatusReply(HttpPostReply httpReply, bool isDebug)
			{
				var recvdata                    = httpReply.recvdata;
                response = httpReply.response?.Trim() ?? "";
                responsecode = Utility.safe_str_to_int(httpReply.responsecode, 0);
                description = httpReply.description;
                responseurl = httpReply.responseurl;
                // Read before the error check, so it survives the early return below.
                approved = Utility.XMLExtract(recvdata, "approved", false, false);
                postfailed = httpReply.postfailed;
                postexception = httpReply.postexception;
                senddata = (isDebug ? httpReply.senddata : "");
                this.recvdata = (isDebug ? recvdata : "");
                gateid = Utility.XMLExtract(recvdata, "gateid", false, false)?.Trim() ?? "";

				// Uses the same error rule as the base reply: the response contains Error in any
				// case and the trimmed gateid is empty.
				if(response.IndexOf("Error", StringComparison.OrdinalIgnoreCase) != -1 && gateid == "")
				{
					// Empties every detail field on the error path. approved is not in this list,
					// which is why it keeps the extracted value.
					gateid = transactiondate = transtype = cardtype = processor = siteid = proc_code = proc_response = reference = amount = surcharge = conveniencefee = salestax = clienttransref = requestingip = remoteip = clerkname = firstname = lastname = address = city = state = zip = country = phone = email = company = comment = transaction_status = blockchain_status = blockchain_find_time = txid = crypto_currency = exchange_rate = exchange_rate_currency = crypto_amount = crypto_amount_received = label = message = "";
					return;
				}
				transactiondate                 = Utility.XMLExtract(recvdata,"transactiondate", false, false);
				transtype                       = Utility.XMLExtract(recvdata,"transtype", false, false);
				cardtype                        = Utility.XMLExtract(recvdata,"cardtype", false, false);
				processor                       = Utility.XMLExtract(recvdata,"processor", false, false);
				siteid                          = Utility.XMLExtract(recvdata,"siteid", false, false);
				proc_code                       = Utility.XMLExtract(recvdata,"proc_code", false, false);
				proc_response                   = Utility.XMLExtract(recvdata,"proc_response", false, false);
				reference                       = Utility.XMLExtract(recvdata,"reference", false, false);
				amount                          = Utility.XMLExtract(recvdata,"amount", false, false);
				surcharge                       = Utility.XMLExtract(recvdata,"surcharge", false, false);
				conveniencefee                  = Utility.XMLExtract(recvdata,"conveniencefee", false, false);
				salestax                        = Utility.XMLExtract(recvdata,"salestax", false, false);
				clienttransref                  = Utility.XMLExtract(recvdata,"clienttransref", false, false);
				requestingip                    = Utility.XMLExtract(recvdata,"requestingip", false, false);
				remoteip                        = Utility.XMLExtract(recvdata,"remoteip", false, false);
				clerkname                       = Utility.XMLExtract(recvdata,"clerkname", false, false);
				firstname                       = Utility.XMLExtract(recvdata,"firstname", false, false);
				lastname                        = Utility.XMLExtract(recvdata,"lastname", false, false);
				address                         = Utility.XMLExtract(recvdata,"address", false, false);
				city                            = Utility.XMLExtract(recvdata,"city", false, false);
				state                           = Utility.XMLExtract(recvdata,"state", false, false);
				zip                             = Utility.XMLExtract(recvdata,"zip", false, false);
				country                         = Utility.XMLExtract(recvdata,"country", false, false);
				phone                           = Utility.XMLExtract(recvdata,"phone", false, false);
				email                           = Utility.XMLExtract(recvdata,"email", false, false);
				company                         = Utility.XMLExtract(recvdata,"company", false, false);
				comment                         = Utility.XMLExtract(recvdata,"comment", false, false);
				transaction_status              = Utility.XMLExtract(recvdata,"transaction_status", false, false);
				blockchain_status               = Utility.XMLExtract(recvdata,"blockchain_status", false, false);
				blockchain_find_time            = Utility.XMLExtract(recvdata,"blockchain_find_time", false, false);
				txid                            = Utility.XMLExtract(recvdata,"txid", false, false);
				crypto_currency                 = Utility.XMLExtract(recvdata,"crypto_currency", false, false);
				exchange_rate                   = Utility.XMLExtract(recvdata,"exchange_rate", false, false);
				exchange_rate_currency          = Utility.XMLExtract(recvdata,"exchange_rate_currency", false, false);
				crypto_amount                   = Utility.XMLExtract(recvdata,"crypto_amount", false, false);
				crypto_amount_received          = Utility.XMLExtract(recvdata,"crypto_amount_received", false, false);
				label                           = Utility.XMLExtract(recvdata,"label", false, false);
				message                         = Utility.XMLExtract(recvdata,"message", false, false);
			}
			/// <summary>
			/// Returns every field to empty or zero. postfailed becomes true, matching the other
			/// reply types.
			/// </summary>
			public void Clear()
			{
				response = "";
				responsecode = 0;
				description = "";
				responseurl = "";
				gateid = "";
				transactiondate = "";
				transtype = "";
				approved = "";
				cardtype = "";
				processor = "";
				siteid = "";
				proc_code = "";
				proc_response = "";
				reference = "";
				amount = "";
				surcharge = "";
				conveniencefee = "";
				salestax = "";
				clienttransref = "";
				requestingip = "";
				remoteip = "";
				clerkname = "";
				firstname = "";
				lastname = "";
				address = "";
				city = "";
				state = "";
				zip = "";
				country = "";
				phone = "";
				email = "";
				company = "";
				comment = "";
				transaction_status = "";
				blockchain_status = "";
				blockchain_find_time = "";
				txid = "";
				crypto_currency = "";
				exchange_rate = "";
				exchange_rate_currency = "";
				crypto_amount = "";
				crypto_amount_received = "";
				label = "";
				message = "";
				senddata = "";
				recvdata = "";
				postfailed = true;
				postexception = "";
			}
		}
		/// <summary>
		/// Reply to the wallet-sending call. It holds one delivery result per channel, and all
		/// three are always non-null after either constructor.
		/// </summary>
		public class SendCryptoWalletReply
		{
			public string response;
			public int responsecode;
			public string description;
			public string responseurl;
			public SendCryptoWalletDeliveryResultReply email_result;
			public SendCryptoWalletDeliveryResultReply cc_result;
			public SendCryptoWalletDeliveryResultReply sms_result;
			public string senddata;
			public string recvdata;
			public bool postfailed;
			public string postexception;

			/// <summary>
			/// The three results must exist before Clear runs, because Clear calls Clear on each of
			/// them and would throw on a null.
			/// </summary>
			public SendCryptoWalletReply()
			{
				email_result = new SendCryptoWalletDeliveryResultReply();
				cc_result = new SendCryptoWalletDeliveryResultReply();
				sms_result = new SendCryptoWalletDeliveryResultReply();
				Clear();
			}
			/// <summary>
			/// The error rule here differs from the transaction replies: any response containing
			/// Error, whatever the gateid, skips parsing and leaves three empty results.
			/// </summary>
			internal SendCryptoWalletReply(HttpPostReply httpReply, bool isDebug)
			{
                var recvdata = httpReply.recvdata;
                response = httpReply.response?.Trim() ?? "";
                responsecode = Utility.safe_str_to_int(httpReply.responsecode, 0);
                description = httpReply.description;
                responseurl = httpReply.responseurl;
                postfailed = httpReply.postfailed;
                postexception = httpReply.postexception;
                senddata = (isDebug ? httpReply.senddata : "");
                this.recvdata = (isDebug ? recvdata : "");

                // With no Error in the response, each channel result is built from its own named
                // element. A missing element gives a result with whatever XMLExtract returns for
                // absent tags.
                if (response.IndexOf("Error", StringComparison.OrdinalIgnoreCase) == -1)
				{
					email_result				= new SendCryptoWalletDeliveryResultReply(Utility.XMLExtract(recvdata,"email_result", false, false));
					cc_result					= new SendCryptoWalletDeliveryResultReply(Utility.XMLExtract(recvdata,"cc_result", false, false));
					sms_result					= new SendCryptoWalletDeliveryResultReply(Utility.XMLExtract(recvdata,"sms_result", false, false));
					return;
				}
				// Fresh empty results keep the fields non-null on the error path, so callers can
				// read status without a null check.
				email_result = new SendCryptoWalletDeliveryResultReply();
				cc_result = new SendCryptoWalletDeliveryResultReply();
				sms_result = new SendCryptoWalletDeliveryResultReply();
			}
			/// <summary>
			/// Clears the nested results in place rather than replacing them, so references a
			/// caller already holds see the reset.
			/// </summary>
			public void Clear()
			{
				response = "";
				responsecode = 0;
				description = "";
				responseurl = "";
				email_result.Clear();
				cc_result.Clear();
				sms_result.Clear();
				senddata = "";
				recvdata = "";
				postfailed = true;
				postexception = "";
			}
		}
		/// <summary>
		/// Outcome of one delivery channel, read from that channel's element in the wallet reply.
		/// </summary>
		public class SendCryptoWalletDeliveryResultReply
		{
			public string status;
			public string info;

			public SendCryptoWalletDeliveryResultReply()
			{
				Clear();
			}
			/// <summary>
			/// Reads status and info from the fragment for one channel. Clear is not called first,
			/// so both fields are whatever XMLExtract returns.
			/// </summary>
			internal SendCryptoWalletDeliveryResultReply(string xml)
			{
				status                          = Utility.XMLExtract(xml,"status", false, false);
				info                            = Utility.XMLExtract(xml,"info", false, false);
			}
			public void Clear()
			{
				status = "";
				info = "";
			}
		}
		/// <summary>
		/// Reply to the currency listing. currencies is always a non-null list after either
		/// constructor.
		/// </summary>
		public class GetCryptoCurrenciesReply
		{
			public string response;
			public int responsecode;
			public string description;
			public string responseurl;
			public List<CryptoCurrency> currencies;
			public string senddata;
			public string recvdata;
			public bool postfailed;
			public string postexception;

			/// <summary>
			/// The list is created before Clear because Clear empties it and would throw on a null.
			/// </summary>
			public GetCryptoCurrenciesReply()
			{
				currencies = new List<CryptoCurrency>();
				Clear();
			}

			/// <summary>
			/// Copies the transport status, then fills currencies unless the response mentions
			/// Error in any letter case.
			/// </summary>
			internal GetCryptoCurrenciesReply(HttpPostReply httpReply, bool isDebug)
			{
				response					= httpReply.response != null ? httpReply.response.Trim() : "";
				responsecode				= Utility.safe_str_to_int(httpReply.responsecode, 0);
				description					= httpReply.description;
				responseurl					= httpReply.responseurl;
				postfailed					= httpReply.postfailed;
				postexception				= httpReply.postexception;
				senddata					= (isDebug ? httpReply.senddata : "");
				recvdata					= (isDebug ? httpReply.recvdata : "");
				// A new list is created before the error check, so even an error reply has an
				// empty, usable list.
				currencies					= new List<CryptoCurrency>();

				// Any Error mention stops parsing. Unlike the transaction replies, a returned
				// gateid does not matter here.
				if(response.IndexOf("Error", StringComparison.OrdinalIgnoreCase) != -1)
				{
					return;
				}
				// Each currency element found in the full received text becomes one
				// CryptoCurrency, in document order. Unlike DeserializeCurrencies, this loop has
				// no try, so a parsing exception escapes the constructor.
				foreach(var recv in Utility.GetXmlTagValues(httpReply.recvdata, "currency"))
				{
					currencies.Add(new CryptoCurrency(recv));
				}
			}
			public void Clear()
			{
				response = "";
				responsecode = 0;
				description = "";
				responseurl = "";
				currencies.Clear();
				senddata = "";
				recvdata = "";
				postfailed = true;
				postexception = "";
			}
			/// <summary>
			/// Picks out the currencies element first, then parses the currency entries inside it.
			/// Transport fields are left untouched.
			/// </summary>
			public void DeSerialize(string xml)
			{
				DeserializeCurrencies(Utility.XMLExtract(xml, "currencies", false, false));
			}
			/// <summary>
			/// Always empties the list first, so calling it twice does not duplicate entries.
			/// </summary>
			internal void DeserializeCurrencies(string xml)
			{
				currencies.Clear();
				// A null or empty fragment leaves the list empty and skips GetXmlTagValues.
				if(string.IsNullOrEmpty(xml)) { return; }
				// An exception during the loop ends parsing quietly. Currencies added before it
				// stay in the list, so the result can be partial.
				try
				{
					foreach(var recv in Utility.GetXmlTagValues(xml, "currency"))
					{
						currencies.Add(new CryptoCurrency(recv));
					}
				}
				catch
				{
				}
			}
		}
		/// <summary>
		/// One currency entry from the listing, with its flags and precisions already converted to
		/// bool and int.
		/// </summary>
		public class CryptoCurrency
		{
			public string crypto_currency;
			public string name;
			public bool alive;
			public int crypto_precision;
			public int fiat_precision;
			public int crypto_confirmations;

			public CryptoCurrency()
			{
				Clear();
			}
			/// <summary>
			/// Parsing goes through DeSerialize, so both creation paths apply the same conversion
			/// defaults.
			/// </summary>
			internal CryptoCurrency(string xml)
			{
				DeSerialize(xml);
			}
			public void Clear()
			{
				crypto_currency = "";
				name = "";
				alive = false;
				crypto_precision = 0;
				fiat_precision = 0;
				crypto_confirmations = 0;
			}
			/// <summary>
			/// Reads each field from the entry's fragment. The string fields keep whatever
			/// XMLExtract returns, while the converted ones fall back to defaults.
			/// </summary>
			public void DeSerialize(string xml)
			{
				crypto_currency = Utility.XMLExtract(xml, "crypto_currency", false, false);
				name = Utility.XMLExtract(xml, "name", false, false);
				// Text that does not convert gives false for alive and 0 for each precision and
				// confirmation count, so an entry missing crypto_precision reports 0.
				alive = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "alive", false, false), false);
				crypto_precision = Utility.safe_str_to_int(Utility.XMLExtract(xml, "crypto_precision", false, false), 0);
				fiat_precision = Utility.safe_str_to_int(Utility.XMLExtract(xml, "fiat_precision", false, false), 0);
				crypto_confirmations = Utility.safe_str_to_int(Utility.XMLExtract(xml, "crypto_confirmations", false, false), 0);
			}
		}
		#endregion
	}
}
