/*
 * Wraps the login web-service calls (user settings, client and site lists, user email, sending and
 * checking a two-factor code, password change) together with the data classes that carry their
 * requests and replies. Every call has a synchronous form that blocks on an async form. The async
 * forms take one of two routes: one joins statsURL to a fixed path and posts through a new Http
 * using the shared Proxy; the other posts the bare path through a caller-supplied HttpClient.
 * Requests serialize to a form-encoded body, or to XML for the password change, and most replies
 * read fields from the returned XML. Connection settings and the debug flag live on a TaldeTo
 * created on demand, which several Login instances can share. The debug flag decides whether
 * replies keep the raw sent and received text.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace TaldeTo
{
	/// <summary>
	/// Entry point for the login calls. It keeps no per-call state besides AddVersionHeader, and
	/// everything else it reads comes through Parent.
	/// </summary>
	public class Login
	{
		/// <summary>
		/// Each path begins with a slash because it is either appended to statsURL or resolved
		/// against HttpClient.BaseAddress. For that resolution, a leading slash replaces any path
		/// already on the base address in the reported URL. The password-change path sits under a
		/// different root from the others.
		/// </summary>
		private const string GET_USER_SETTINGS_BASE_URL = "/wswebservices/login.asmx/GetUserSettings3";
		private const string GET_USER_CLIENT_SITE_BASE_URL = "/wswebservices/login.asmx/GetUserClientSite3";
		private const string GET_USER_CLIENTS_BASE_URL = "/wswebservices/login.asmx/GetUserClients";
		private const string GET_USER_EMAIL_BASE_URL = "/wswebservices/login.asmx/GetUserEmail";
		private const string SEND_2FA_CODE_BASE_URL = "/wswebservices/Send2FACode.asp";
		private const string CHECK_2FA_CODE_BASE_URL = "/wswebservices/Check2FACode.asp";
		private const string UPDATE_MY_PASSWORD_BASE_URL = "/coreprewebservices/Login/UpdateMyPassword";
		
		/// <summary>
		/// Shared settings holder. Any property below creates a default TaldeTo here on first get
		/// or set, so Parent is never null after one of them is touched. When a parent is passed
		/// in, setting debug, URLs or Proxy through this class changes that shared parent.
		/// </summary>
		public TaldeTo Parent = null;
		/// <summary>
		/// Every one of these accessors creates Parent on first use. Even a read can therefore turn
		/// a null Parent into a fresh default TaldeTo. No call in this class reads transURL; all
		/// requests go to statsURL.
		/// </summary>
		public string transURL { get { if (Parent == null) { Parent = new TaldeTo(); } return Parent.transURL; } set { if (Parent == null) { Parent = new TaldeTo(); } Parent.transURL = value; } }
		/// <summary>
		/// Root for every statsURL-route request. The paths are joined by plain string
		/// concatenation, so a trailing slash here yields two slashes before the path.
		/// </summary>
		public string statsURL { get { if (Parent == null) { Parent = new TaldeTo(); } return Parent.statsURL; } set { if (Parent == null) { Parent = new TaldeTo(); } Parent.statsURL = value; } }
		/// <summary>
		/// Passed into each Http built on the statsURL route. The HttpClient route never reads it,
		/// because the caller's client owns its own transport.
		/// </summary>
		public System.Net.IWebProxy Proxy { get { if (Parent == null) { Parent = new TaldeTo(); } return Parent.Proxy; } set { if (Parent == null) { Parent = new TaldeTo(); } Parent.Proxy = value; } }
		public bool UsePreconfigProxy { get { if (Parent == null) { Parent = new TaldeTo(); } return Parent.UsePreconfigProxy; } set { if (Parent == null) { Parent = new TaldeTo(); } Parent.UsePreconfigProxy = value; } }
		/// <summary>
		/// Read when each reply is constructed, so changing it between calls affects only later
		/// replies. Because it is stored on Parent, every Login sharing that parent sees the
		/// change.
		/// </summary>
		public bool debug { get { if (Parent == null) { Parent = new TaldeTo(); } return Parent.debug; } set { if (Parent == null) { Parent = new TaldeTo(); } Parent.debug = value; } }

		/// <summary>
		/// Kept on this Login rather than on Parent, and copied onto each Http just before it
		/// posts.
		/// </summary>
		public bool AddVersionHeader { get; set; } = true;


		/// <summary>
		/// Leaves Parent null until a property is touched, at which point a default TaldeTo is
		/// created.
		/// </summary>
		public Login() { }
		/// <summary>
		/// Setting debug creates Parent on the spot through the debug setter.
		/// </summary>
		public Login(bool debug) { this.debug = debug; }
		public Login(string transUrl, string statsUrl) { transURL = transUrl; statsURL = statsUrl; }
		/// <summary>
		/// The first assignment creates Parent and the later ones write to that same instance.
		/// </summary>
		public Login(string transUrl, string statsUrl, bool debug) { transURL = transUrl; statsURL = statsUrl; this.debug = debug; }
		/// <summary>
		/// Shares the given TaldeTo, so URL, proxy or debug changes made here show up in every
		/// holder of it. Passing null simply defers creation to the first property access.
		/// </summary>
		public Login(TaldeTo parent) { Parent = parent; }


		#region Login - GetUserSettings

		/// <summary>
		/// Builds the form-encoded request and blocks on the async statsURL route through
		/// AsyncTask.RunSync.
		/// </summary>
		public GetUserSettingsReply GetUserSettings(string userName, string password, int timeout = 60)
		{
			var request = new GetUserSettingsRequest(userName, password);
			return AsyncTask.RunSync(() => { return GetUserSettingsAsync(request, timeout); });
		}

		public GetUserSettingsReply GetUserSettings(GetUserSettingsRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => { return GetUserSettingsAsync(request, timeout); });
		}

		/// <summary>
		/// Not marked async: it hands back the inner task directly instead of awaiting it.
		/// </summary>
		public Task<GetUserSettingsReply> GetUserSettingsAsync(string userName, string password, int timeout = 60)
		{
			var request = new GetUserSettingsRequest(userName, password);
			return GetUserSettingsAsync(request, timeout);
		}

		/// <summary>
		/// statsURL route. It checks the root, joins it to the path, posts the serialized body
		/// through a fresh Http, then wraps the raw result together with the URL and body in an
		/// HttpPostReply for parsing.
		/// </summary>
		public async Task<GetUserSettingsReply> GetUserSettingsAsync(GetUserSettingsRequest request, int timeout = 60)
		{
			// The object initializer runs after the parameterless constructor's Clear, so every
			// other field is empty or zero. No network call is made in this case.
			if (string.IsNullOrWhiteSpace(statsURL))
				return new GetUserSettingsReply { response = "Fail", responsecode = "1", description = "statsURL is not set." };
			string url = statsURL + GET_USER_SETTINGS_BASE_URL;
			// One Http per call, built from the current Proxy and the full target URI. Nothing is
			// reused across calls.
			Http http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			// A timeout of 0 is replaced by 60 and any other value passes through unchanged. For
			// example, 0 becomes 60 and 30 stays 30.
			var response = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			// Only the reply constructor looks at debug, to decide whether senddata and recvdata
			// are kept.
			return new GetUserSettingsReply(new HttpPostReply(url, httpPostBody, response), debug);
		}

		/// <summary>
		/// HttpClient route. statsURL is ignored and the request goes to the path relative to the
		/// client's BaseAddress. Reading debug later can still create Parent.
		/// </summary>
		public async Task<GetUserSettingsReply> GetUserSettingsAsync(HttpClient httpClient, GetUserSettingsRequest request, int timeout = 60)
		{
			// Without a BaseAddress the relative path cannot be resolved, so a Fail reply is
			// returned instead. A null httpClient throws NullReferenceException on this line.
			if (httpClient.BaseAddress == null)
				return new GetUserSettingsReply { response = "Fail", responsecode = "1", description = "HttpClient BaseAddress is not set." };
			// Both arguments are null because the caller's HttpClient supplies the address and
			// transport.
			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var response = await http.PostAsync(httpClient, GET_USER_SETTINGS_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			// The URL recorded in the reply is rebuilt with new Uri(BaseAddress, path). Since the
			// path is absolute, a BaseAddress with its own path such as /api/ loses that part in
			// the recorded string.
			return new GetUserSettingsReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_USER_SETTINGS_BASE_URL).ToString(), httpPostBody, response), debug);
		}

		/// <summary>
		/// Same as the request-object overload but builds the body inline from the two strings.
		/// </summary>
		public async Task<GetUserSettingsReply> GetUserSettingsAsync(HttpClient httpClient, string userName, string password, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new GetUserSettingsReply { response = "Fail", responsecode = "1", description = "HttpClient BaseAddress is not set." };
			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = new GetUserSettingsRequest(userName, password).Serialize();
			var response = await http.PostAsync(httpClient, GET_USER_SETTINGS_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new GetUserSettingsReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_USER_SETTINGS_BASE_URL).ToString(), httpPostBody, response), debug);
		}
		#endregion

		#region Login - GetUserClientSite

		/// <summary>
		/// Blocks on the async statsURL route; the HttpClient route has no synchronous wrapper.
		/// </summary>
		public GetUserClientSiteReply GetUserClientSite(GetUserClientSiteRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => { return GetUserClientSiteAsync(request, timeout); });
		}

		/// <summary>
		/// Goes through the synchronous request-object overload, which in turn blocks on the async
		/// one.
		/// </summary>
		public GetUserClientSiteReply GetUserClientSite(string userName, string password, int clientId, int siteId, int timeout = 60)
		{
			var request = new GetUserClientSiteRequest(userName, password, clientId, siteId);
			return GetUserClientSite(request, timeout);
		}

		/// <summary>
		/// Awaits with ConfigureAwait(false) so the continuation does not return to the caller's
		/// context.
		/// </summary>
		public async Task<GetUserClientSiteReply> GetUserClientSiteAsync(string userName, string password, int clientId, int siteId, int timeout = 60)
		{
			var request = new GetUserClientSiteRequest(userName, password, clientId, siteId);
			return await GetUserClientSiteAsync(request, timeout).ConfigureAwait(false);
		}

		/// <summary>
		/// Same flow as GetUserSettingsAsync, except that clientid and siteid are added to the form
		/// body.
		/// </summary>
		public async Task<GetUserClientSiteReply> GetUserClientSiteAsync(GetUserClientSiteRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new GetUserClientSiteReply { response = "Fail", responsecode = "1", description = "statsURL is not set." };
			string url = statsURL + GET_USER_CLIENT_SITE_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var response = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new GetUserClientSiteReply(new HttpPostReply(url, httpPostBody, response), debug);
		}

		/// <summary>
		/// HttpClient route for the client-site lookup. The BaseAddress check and URL reporting
		/// match the other HttpClient overloads.
		/// </summary>
		public async Task<GetUserClientSiteReply> GetUserClientSiteAsync(HttpClient httpClient, GetUserClientSiteRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new GetUserClientSiteReply { response = "Fail", responsecode = "1", description = "HttpClient BaseAddress is not set." };
			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var response = await http.PostAsync(httpClient, GET_USER_CLIENT_SITE_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new GetUserClientSiteReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_USER_CLIENT_SITE_BASE_URL).ToString(), httpPostBody, response), debug);
		}

		/// <summary>
		/// Builds the four-field request inline; a clientId or siteId of 0 is sent as the text 0.
		/// </summary>
		public async Task<GetUserClientSiteReply> GetUserClientSiteAsync(HttpClient httpClient, string userName, string password, int clientId, int siteId, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new GetUserClientSiteReply { response = "Fail", responsecode = "1", description = "HttpClient BaseAddress is not set." };
			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = new GetUserClientSiteRequest(userName, password, clientId, siteId).Serialize();
			var response = await http.PostAsync(httpClient, GET_USER_CLIENT_SITE_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new GetUserClientSiteReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_USER_CLIENT_SITE_BASE_URL).ToString(), httpPostBody, response), debug);
		}
		#endregion

		#region Login - GetUserClients

		/// <summary>
		/// Delegates to the synchronous request-object overload.
		/// </summary>
		public GetUserClientsReply GetUserClients(string userName, string password, int timeout = 60)
		{
			var request = new GetUserClientsRequest(userName, password);
			return GetUserClients(request, timeout);
		}

		/// <summary>
		/// Blocks on the async statsURL route.
		/// </summary>
		public GetUserClientsReply GetUserClients(GetUserClientsRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => { return GetUserClientsAsync(request, timeout); });
		}

		public async Task<GetUserClientsReply> GetUserClientsAsync(string userName, string password, int timeout = 60)
		{
			var request = new GetUserClientsRequest(userName, password);
			return await GetUserClientsAsync(request, timeout).ConfigureAwait(false);
		}

		/// <summary>
		/// Posts to the client-list path; the reply parses the ClientList element into Client
		/// objects.
		/// </summary>
		public async Task<GetUserClientsReply> GetUserClientsAsync(GetUserClientsRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new GetUserClientsReply { response = "Fail", responsecode = "1", description = "statsURL is not set." };
			string url = statsURL + GET_USER_CLIENTS_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var response = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new GetUserClientsReply(new HttpPostReply(url, httpPostBody, response), debug);
		}

		/// <summary>
		/// The only HttpClient overload for this call takes strings, not a request object.
		/// </summary>
		public async Task<GetUserClientsReply> GetUserClientsAsync(HttpClient httpClient, string userName, string password, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new GetUserClientsReply { response = "Fail", responsecode = "1", description = "HttpClient BaseAddress is not set." };
			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = new GetUserClientsRequest(userName, password).Serialize();
			var response = await http.PostAsync(httpClient, GET_USER_CLIENTS_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new GetUserClientsReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_USER_CLIENTS_BASE_URL).ToString(), httpPostBody, response), debug);
		}
		#endregion

		#region Login - GetUserEmail

		/// <summary>
		/// Blocks on the async statsURL route.
		/// </summary>
		public GetUserEmailReply GetUserEmail(GetUserEmailRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => { return GetUserEmailAsync(request, timeout); });
		}

		/// <summary>
		/// Unlike the settings and site replies, this reply fills its status fields from the XML
		/// body rather than from the HttpPostReply status.
		/// </summary>
		public async Task<GetUserEmailReply> GetUserEmailAsync(GetUserEmailRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new GetUserEmailReply { response = "Fail", responsecode = "1", description = "statsURL is not set." };
			string url = statsURL + GET_USER_EMAIL_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var response = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new GetUserEmailReply(new HttpPostReply(url, httpPostBody, response), debug);
		}

		/// <summary>
		/// HttpClient route for the email lookup.
		/// </summary>
		public async Task<GetUserEmailReply> GetUserEmailAsync(HttpClient httpClient, GetUserEmailRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new GetUserEmailReply { response = "Fail", responsecode = "1", description = "HttpClient BaseAddress is not set." };
			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var response = await http.PostAsync(httpClient, GET_USER_EMAIL_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new GetUserEmailReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_USER_EMAIL_BASE_URL).ToString(), httpPostBody, response), debug);
		}
		#endregion

		#region Login - Send2FACode
		
		/// <summary>
		/// Blocks on the async statsURL route.
		/// </summary>
		public Send2FACodeReply Send2FACode(Send2FACodeRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => { return Send2FACodeAsync(request, timeout); });
		}

		/// <summary>
		/// Sends the two-factor code request as form fields. The path is an .asp page rather than
		/// part of the login.asmx service.
		/// </summary>
		public async Task<Send2FACodeReply> Send2FACodeAsync(Send2FACodeRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new Send2FACodeReply { response = "Fail", responsecode = "1", description = "statsURL is not set." };
			string url = statsURL + SEND_2FA_CODE_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var response = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new Send2FACodeReply(new HttpPostReply(url, httpPostBody, response), debug);
		}

		/// <summary>
		/// HttpClient route for sending the code, resolved against BaseAddress like the others.
		/// </summary>
		public async Task<Send2FACodeReply> Send2FACodeAsync(HttpClient httpClient, Send2FACodeRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new Send2FACodeReply { response = "Fail", responsecode = "1", description = "HttpClient BaseAddress is not set." };
			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var response = await http.PostAsync(httpClient, SEND_2FA_CODE_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new Send2FACodeReply(new HttpPostReply(new Uri(httpClient.BaseAddress, SEND_2FA_CODE_BASE_URL).ToString(), httpPostBody, response), debug);
		}
		#endregion

		#region Login - Check2FACode
		
		/// <summary>
		/// Blocks on the async statsURL route.
		/// </summary>
		public Check2FACodeReply Check2FACode(Check2FACodeRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => { return Check2FACodeAsync(request, timeout); });
		}

		/// <summary>
		/// Checks a submitted code. The status comes from response and responsecode in the returned
		/// XML.
		/// </summary>
		public async Task<Check2FACodeReply> Check2FACodeAsync(Check2FACodeRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new Check2FACodeReply { response = "Fail", responsecode = "1", description = "statsURL is not set." };
			string url = statsURL + CHECK_2FA_CODE_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var response = await http.PostAsync(url, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new Check2FACodeReply(new HttpPostReply(url, httpPostBody, response), debug);
		}

		/// <summary>
		/// HttpClient route for checking the code.
		/// </summary>
		public async Task<Check2FACodeReply> Check2FACodeAsync(HttpClient httpClient, Check2FACodeRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new Check2FACodeReply { response = "Fail", responsecode = "1", description = "HttpClient BaseAddress is not set." };
			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			var response = await http.PostAsync(httpClient, CHECK_2FA_CODE_BASE_URL, httpPostBody, "application/x-www-form-urlencoded", null, (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new Check2FACodeReply(new HttpPostReply(new Uri(httpClient.BaseAddress, CHECK_2FA_CODE_BASE_URL).ToString(), httpPostBody, response), debug);
		}
		#endregion

		#region Login - UpdateMyPassword
		
		/// <summary>
		/// Blocks on the async statsURL route.
		/// </summary>
		public UpdateMyPasswordReply UpdateMyPassword(UpdateMyPasswordRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => { return UpdateMyPasswordAsync(request, timeout); });
		}

		/// <summary>
		/// The only call here that posts an XML body. It also uses a different service root from
		/// the rest.
		/// </summary>
		public async Task<UpdateMyPasswordReply> UpdateMyPasswordAsync(UpdateMyPasswordRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new UpdateMyPasswordReply { response = "Fail", responsecode = "1", description = "statsURL is not set." };
			string url = statsURL + UPDATE_MY_PASSWORD_BASE_URL;
			Http http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			// Passes text/xml both as the content type and in the next argument, which every
			// form-encoded call leaves null.
			var response = await http.PostAsync(url, httpPostBody, "text/xml", "text/xml", (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new UpdateMyPasswordReply(new HttpPostReply(url, httpPostBody, response), debug);
		}

		/// <summary>
		/// HttpClient route for the password change; it uses the same XML content arguments as the
		/// statsURL route.
		/// </summary>
		public async Task<UpdateMyPasswordReply> UpdateMyPasswordAsync(HttpClient httpClient, UpdateMyPasswordRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new UpdateMyPasswordReply { response = "Fail", responsecode = "1", description = "HttpClient BaseAddress is not set." };
			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;
			string httpPostBody = request.Serialize();
			// Same content arguments as the statsURL route, relative to BaseAddress.
			var response = await http.PostAsync(httpClient, UPDATE_MY_PASSWORD_BASE_URL, httpPostBody, "text/xml", "text/xml", (timeout == 0) ? 60 : timeout).ConfigureAwait(false);
			return new UpdateMyPasswordReply(new HttpPostReply(new Uri(httpClient.BaseAddress, UPDATE_MY_PASSWORD_BASE_URL).ToString(), httpPostBody, response), debug);
		}
		#endregion


		#region Login - Classes
		/// <summary>
		/// One site record from the site list. Plain fields hold its settings, and eight nested
		/// objects hold per-route settings. Every constructor makes sure those nested objects are
		/// non-null before anything else touches them.
		/// </summary>
		public class Site
		{
			public int clientid;
			public int siteid;
			public int priceid;
			public string merchantid;
			public string businesstype;
			public string creditroute;
			public string checkroute;
			public string giftroute;
			public string cryptoroute;
			public string cardtypes;
			public string checkmask;
			public string clientname;
			public string sitename;
			public string dba;
			public string address;
			public string address2;
			public string city;
			public string state;
			public string zip;
			public string country;
			public string phone;
			public string email;
			public string surcharge_percentage;
			public string amex_percentage;
			public bool force_surcharge;
			public bool skip_surcharge_binlookup;
			public string sitetype;
			public bool level3indicator;
			public bool conveniencefee_enabled;
			public string conveniencefee_settings;
			public string conveniencefee_receiptlabel;
			public bool cashadvance_enabled;
			public bool quickbooks_active;
			/// <summary>
			/// Each nested object is built in every constructor, and Clear calls Clear on all
			/// eight. None may be null when Clear runs.
			/// </summary>
			public cECC ecc;
			public cCER cer;
			public cGTI gti;
			public cCGW cgw;
			public cGMS gms;
			public cVER ver;
			public cHPA hpa;
			public cCPC cpc;

			public Site()
			{
				// The casts select the copy-style constructor over the string-taking one used in
				// the XML constructor, since a bare null would match either.
				this.ecc = new cECC((cECC)null);
				this.cer = new cCER((cCER)null);
				this.gti = new cGTI((cGTI)null);
				this.cgw = new cCGW((cCGW)null);
				this.gms = new cGMS((cGMS)null);
				this.ver = new cVER((cVER)null);
				this.hpa = new cHPA((cHPA)null);
				this.cpc = new cCPC((cCPC)null);
				// Must come after the nested objects exist, because Clear calls Clear on each of
				// them.
				Clear();
			}
			/// <summary>
			/// Copy constructor. The nested objects are copied first whether or not site is null,
			/// so the Clear on the null path can reach them.
			/// </summary>
			public Site(Site site)
			{
				this.ecc = new cECC(site?.ecc);
				this.cer = new cCER(site?.cer);
				this.gti = new cGTI(site?.gti);
				this.cgw = new cCGW(site?.cgw);
				this.gms = new cGMS(site?.gms);
				this.ver = new cVER(site?.ver);
				this.hpa = new cHPA(site?.hpa);
				this.cpc = new cCPC(site?.cpc);

				// A null source yields the same state as the parameterless constructor. Otherwise,
				// every scalar field is copied one by one.
				if (site == null) { Clear(); return; }
				clientid = site.clientid;
				siteid = site.siteid;
				priceid = site.priceid;
				merchantid = site.merchantid;
				businesstype = site.businesstype;
				creditroute = site.creditroute;
				checkroute = site.checkroute;
				giftroute = site.giftroute;
				cryptoroute = site.cryptoroute;
				cardtypes = site.cardtypes;
				checkmask = site.checkmask;
				clientname = site.clientname;
				sitename = site.sitename;
				dba = site.dba;
				address = site.address;
				address2 = site.address2;
				city = site.city;
				state = site.state;
				zip = site.zip;
				country = site.country;
				phone = site.phone;
				email = site.email;
				surcharge_percentage = site.surcharge_percentage;
				amex_percentage = site.amex_percentage;
				force_surcharge = site.force_surcharge;
				skip_surcharge_binlookup = site.skip_surcharge_binlookup;
				sitetype = site.sitetype;
				level3indicator = site.level3indicator;
				conveniencefee_enabled = site.conveniencefee_enabled;
				conveniencefee_settings = site.conveniencefee_settings;
				conveniencefee_receiptlabel = site.conveniencefee_receiptlabel;
				cashadvance_enabled = site.cashadvance_enabled;
				quickbooks_active = site.quickbooks_active;
			}
			// internal stuff
			internal Site(string xml)
			{
				// XML constructor used when parsing the site list. Every field is read from its
				// own tag, and Clear is never called, so fields take whatever the Utility helpers
				// return when a tag is missing.
				clientid = Utility.XMLExtractI(xml, "clientid");
				siteid = Utility.XMLExtractI(xml, "siteid");
				priceid = Utility.XMLExtractI(xml, "priceid");
				merchantid = Utility.XMLExtract(xml, "merchantid", false, false);
				businesstype = Utility.XMLExtract(xml, "businesstype", false, false);
				creditroute = Utility.XMLExtract(xml, "creditroute", false, false);
				checkroute = Utility.XMLExtract(xml, "checkroute", false, false);
				giftroute = Utility.XMLExtract(xml, "giftroute", false, false);
				cryptoroute = Utility.XMLExtract(xml, "cryptoroute", false, false);
				cardtypes = Utility.XMLExtract(xml, "cardtypes", false, false);
				checkmask = Utility.XMLExtract(xml, "checkmask", false, false);
				clientname = Utility.XMLExtract(xml, "clientname", false, false);
				sitename = Utility.XMLExtract(xml, "sitename", false, false);
				dba = Utility.XMLExtract(xml, "dba", false, false);
				// The address field is read from the address1 tag, not from one named address.
				address = Utility.XMLExtract(xml, "address1", false, false);
				address2 = Utility.XMLExtract(xml, "address2", false, false);
				city = Utility.XMLExtract(xml, "city", false, false);
				state = Utility.XMLExtract(xml, "state", false, false);
				zip = Utility.XMLExtract(xml, "zip", false, false);
				country = Utility.XMLExtract(xml, "country", false, false);
				phone = Utility.XMLExtract(xml, "phone", false, false);
				email = Utility.XMLExtract(xml, "email", false, false);
				surcharge_percentage = Utility.XMLExtract(xml, "surcharge_percentage", false, false);
				amex_percentage = Utility.XMLExtract(xml, "amex_percentage", false, false);
				// Flag tags arrive as text and go through safe_str_to_bool; the percentages stay
				// strings.
				force_surcharge = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "force_surcharge", false, false));
				skip_surcharge_binlookup = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "skip_surcharge_binlookup", false, false));
				sitetype = Utility.XMLExtract(xml, "sitetype", false, false);
				level3indicator = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "level3indicator", false, false));
				conveniencefee_enabled = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "conveniencefee_enabled", false, false));
				conveniencefee_settings = Utility.XMLExtract(xml, "conveniencefee_settings", false, false);
				conveniencefee_receiptlabel = Utility.XMLExtract(xml, "conveniencefee_receiptlabel", false, false);
				cashadvance_enabled = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "cashadvance_enabled", false, false));
				quickbooks_active = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "quickbooks_active", false, false));
				// Each nested object receives the inner text of its upper-case tag and parses it
				// itself.
				this.ecc = new cECC(Utility.XMLExtract(xml, "ECC", false, false));
				this.cer = new cCER(Utility.XMLExtract(xml, "CER", false, false));
				this.gti = new cGTI(Utility.XMLExtract(xml, "GTI", false, false));
				this.cgw = new cCGW(Utility.XMLExtract(xml, "CGW", false, false));
				this.gms = new cGMS(Utility.XMLExtract(xml, "GMS", false, false));
				this.ver = new cVER(Utility.XMLExtract(xml, "VER", false, false));
				this.hpa = new cHPA(Utility.XMLExtract(xml, "HPA", false, false));
				this.cpc = new cCPC(Utility.XMLExtract(xml, "CPC", false, false));
			}

			/// <summary>
			/// Resets every field to its default, including the nested objects. The percentages
			/// reset to the string 0 rather than to empty.
			/// </summary>
			public void Clear()
			{
				clientid = 0;
				siteid = 0;
				priceid = 0;
				merchantid = "";
				businesstype = "";
				creditroute = "";
				checkroute = "";
				giftroute = "";
				cryptoroute = "";
				cardtypes = "";
				checkmask = "";
				clientname = "";
				sitename = "";
				dba = "";
				address = "";
				address2 = "";
				city = "";
				state = "";
				zip = "";
				country = "";
				phone = "";
				email = "";
				surcharge_percentage = "0";
				amex_percentage = "0";
				force_surcharge = false;
				skip_surcharge_binlookup = false;
				// Defaults that are not blank: sitetype S, conveniencefee_settings as seven N
				// characters, and a fixed receipt label.
				sitetype = "S";
				level3indicator = false;
				conveniencefee_enabled = false;
				conveniencefee_settings = "NNNNNNN";
				conveniencefee_receiptlabel = "Convenience Fee:";
				cashadvance_enabled = false;
				quickbooks_active = false;
				ecc.Clear();
				cer.Clear();
				gti.Clear();
				cgw.Clear();
				gms.Clear();
				ver.Clear();
				hpa.Clear();
				cpc.Clear();
			}
		}

		/// <summary>
		/// One entry of the client list. Both fields are strings, including clientid.
		/// </summary>
		public class Client
		{
			public string clientid;
			public string company;

			public Client() { Clear(); }
			// internal stuff
			internal Client(string xml)
			{
				// Blank or whitespace XML falls back to Clear, so both fields end up empty rather
				// than null.
				if (string.IsNullOrWhiteSpace(xml)) { Clear(); return; }
				clientid = Utility.XMLExtract(xml, "clientid", false, false);
				company = Utility.XMLExtract(xml, "company", false, false);
			}

			/// <summary>
			/// Copy constructor; a null source gives an empty client.
			/// </summary>
			public Client(Client client)
			{
				if (client == null) { Clear(); return; }
				clientid = client.clientid;
				company = client.company;
			}

			public void Clear()
			{
				clientid = "";
				company = "";
			}
		}

		/// <summary>
		/// Form fields for the settings lookup. The parameterless constructor blanks them, while
		/// the two-argument one stores its arguments as given.
		/// </summary>
		public class GetUserSettingsRequest
		{
			public string username;
			public string password;

			public GetUserSettingsRequest() { Clear(); }
			public GetUserSettingsRequest(string username, string password)
			{
				this.username = username;
				this.password = password;
			}
			public void Clear()
			{
				username = "";
				password = "";
			}

			// internal stuff
			internal string Serialize()
			{
				// Produces username=...&password=... with both values URL-encoded. The 128 is only
				// the builder's starting capacity.
				return new StringBuilder(128)
					.Append("username=").AppendUrlEnc(username).Append("&")
					.Append("password=").AppendUrlEnc(password)
					.ToString();
			}
		}

		/// <summary>
		/// Form fields for the client-site lookup; ids default to 0 after Clear.
		/// </summary>
		public class GetUserClientSiteRequest
		{
			public string username;
			public string password;
			public int clientid;
			public int siteid;

			public GetUserClientSiteRequest() { Clear(); }
			public GetUserClientSiteRequest(string username, string password, int clientId, int siteId)
			{
				this.username = username;
				this.password = password;
				this.clientid = clientId;
				this.siteid = siteId;
			}
			public void Clear()
			{
				username = "";
				password = "";
				clientid = 0;
				siteid = 0;
			}

			// internal stuff
			internal string Serialize()
			{
				// The ids are appended as plain integers without encoding. For example, clientid
				// 12 and siteid 3 end the body with &clientid=12&siteid=3.
				return new StringBuilder(128)
					.Append("username=").AppendUrlEnc(username).Append("&")
					.Append("password=").AppendUrlEnc(password).Append("&")
					.Append("clientid=").Append(clientid).Append("&")
					.Append("siteid=").Append(siteid)
					.ToString();
			}
		}

		/// <summary>
		/// Same two-field form body as GetUserSettingsRequest, posted to the client-list path.
		/// </summary>
		public class GetUserClientsRequest
		{
			public string username;
			public string password;

			public GetUserClientsRequest() { Clear(); }
			public GetUserClientsRequest(string username, string password)
			{
				this.username = username;
				this.password = password;
			}
			public void Clear()
			{
				username = "";
				password = "";
			}

			// internal stuff
			internal string Serialize()
			{
				return new StringBuilder(128)
					.Append("username=").AppendUrlEnc(username).Append("&")
					.Append("password=").AppendUrlEnc(password)
					.ToString();
			}
		}

		/// <summary>
		/// Same two-field form body again, posted to the email path.
		/// </summary>
		public class GetUserEmailRequest
		{
			public string username;
			public string password;

			public GetUserEmailRequest() { Clear(); }
			public GetUserEmailRequest(string username, string password)
			{
				this.username = username;
				this.password = password;
			}
			public void Clear()
			{
				username = "";
				password = "";
			}

			// internal stuff
			internal string Serialize()
			{
				return new StringBuilder(128)
					.Append("username=").AppendUrlEnc(username).Append("&")
					.Append("password=").AppendUrlEnc(password)
					.ToString();
			}
		}

		/// <summary>
		/// Form fields for sending a two-factor code; every field is a string, including rememberme
		/// and sendmethod.
		/// </summary>
		public class Send2FACodeRequest
		{
			public string username;
			public string password;
			public string ipaddress;
			public string rememberme;
			public string sendmethod;

			public Send2FACodeRequest() { Clear(); }
			public Send2FACodeRequest(string username, string password, string ipaddress, string rememberme, string sendmethod)
			{
				this.username = username;
				this.password = password;
				this.ipaddress = ipaddress;
				this.rememberme = rememberme;
				this.sendmethod = sendmethod;
			}
			/// <summary>
			/// Resets username, password and rememberme to empty strings.
			/// </summary>
			public void Clear()
			{
				username = "";
				password = "";
				rememberme = "";
			}

			// internal stuff
			internal string Serialize()
			{
				// All five values are URL-encoded and joined with &, in this fixed field order.
				return new StringBuilder(128)
					.Append("username=").AppendUrlEnc(username).Append("&")
					.Append("password=").AppendUrlEnc(password).Append("&")
					.Append("ipaddress=").AppendUrlEnc(ipaddress).Append("&")
					.Append("rememberme=").AppendUrlEnc(rememberme).Append("&")
					.Append("sendmethod=").AppendUrlEnc(sendmethod)
					.ToString();
			}
		}

		/// <summary>
		/// Form fields for checking a two-factor code; Clear blanks all four.
		/// </summary>
		public class Check2FACodeRequest
		{
			public string username;
			public string password;
			public string ipaddress;
			public string code;

			public Check2FACodeRequest() { Clear(); }
			public Check2FACodeRequest(string username, string password, string ipaddress, string code)
			{
				this.username = username;
				this.password = password;
				this.ipaddress = ipaddress;
				this.code = code;
			}
			public void Clear()
			{
				username = "";
				password = "";
				ipaddress = "";
				code = "";
			}

			// internal stuff
			internal string Serialize()
			{
				// Four URL-encoded fields joined with &, in the same style as Send2FACodeRequest.
				return new StringBuilder(128)
					.Append("username=").AppendUrlEnc(username).Append("&")
					.Append("password=").AppendUrlEnc(password).Append("&")
					.Append("ipaddress=").AppendUrlEnc(ipaddress).Append("&")
					.Append("code=").AppendUrlEnc(code)
					.ToString();
			}
		}

		/// <summary>
		/// Has no constructors or Clear; the field initializers make every field start as an empty
		/// string.
		/// </summary>
		public class UpdateMyPasswordRequest
		{
			public string username = "";
			public string password = "";
			public string newpassword = "";

			// internal stuff
			internal string Serialize()
			{
				// Wraps three elements in an UpdateMyPasswordRequest root element. Each element is
				// written with AppendXml using the same true flag.
				return new StringBuilder(2048)
					.Append("<UpdateMyPasswordRequest>")
					.AppendXml("username", username, true)
					.AppendXml("password", password, true)
					.AppendXml("newpassword", newpassword, true)
					.Append("</UpdateMyPasswordRequest>")
					.ToString();
			}
		}


		/// <summary>
		/// Parsed result of the settings lookup. Permission flags, limits and message lines are
		/// filled only when the call reports success.
		/// </summary>
		public class GetUserSettingsReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string usertype;
			public string usertypeid;
			public bool allowsale;
			public bool allowauth;
			public bool allowforce;
			public bool allowvoid;
			public bool allowcredit;
			public bool seeallsites;
			public bool viewotherusers;
			public bool export;
			public bool hardware;
			public int defaultsiteid;
			public string cc_email;
			public bool webtotals;
			public bool editsystemconfig;
			public string mobilephone;
			public bool twofactor;
			public decimal maxcreditamount;
			public string passwordresetemail;
			public bool force_reset;
			public DateTime LastPWChange;
			public bool auto_expire;
			public int expiredays;
			public string messageline1;
			public string messageline2;
			public string messageline3;
			public string messageline4;
			public string messageline5;
			public string senddata;
			public string recvdata;

			public GetUserSettingsReply() { Clear(); }
			// internal stuff
			internal GetUserSettingsReply(HttpPostReply httpReply, bool isDebug)
			{
				// Status fields come from the HttpPostReply, and the user fields from its recvdata
				// XML.
				var xml = httpReply.recvdata;
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				// Without debug, the raw body and response are dropped and replaced by empty
				// strings.
				senddata = (isDebug) ? httpReply.senddata : "";
				recvdata = (isDebug) ? xml : "";
				// Case-insensitive match, so Success and SUCCESS both parse the body, while a null
				// or Fail response does not.
				if ((httpReply.response == null) || httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) == -1)
				{
					// The chained assignment sets these strings to empty. Fields left out of it,
					// such as the flags and numbers, keep their type defaults.
					usertype = usertypeid = cc_email = mobilephone = messageline1 = messageline2 = messageline3 = messageline4 = messageline5 = "";
					return;
				}
				usertype = Utility.XMLExtract(xml, "usertype", false, false);
				usertypeid = Utility.XMLExtract(xml, "usertypeid", false, false);
				allowsale = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "allowsale", false, false));
				allowauth = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "allowauth", false, false));
				allowforce = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "allowforce", false, false));
				allowvoid = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "allowvoid", false, false));
				allowcredit = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "allowcredit", false, false));
				seeallsites = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "seeallsites", false, false));
				viewotherusers = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "viewotherusers", false, false));
				export = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "export", false, false));
				hardware = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "hardware", false, false));
				defaultsiteid = Utility.XMLExtractI(xml, "defaultsiteid");
				cc_email = Utility.XMLExtract(xml, "cc_email", false, false);
				webtotals = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "webtotals", false, false));
				editsystemconfig = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "editsystemconfig", false, false));
				mobilephone = Utility.XMLExtract(xml, "mobilephone", false, false);
				twofactor = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "twofactor", false, false));
				// Parsed through safe_str_to_decimal with the arguments 0m and 2.
				maxcreditamount = Utility.safe_str_to_decimal(Utility.XMLExtract(xml, "maxcreditamount", false, false), 0m, 2);
				passwordresetemail = Utility.XMLExtract(xml, "passwordresetemail", false, false);
				force_reset = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "force_reset", false, false));
				// Passes DateTime.MinValue as the fallback, the same value Clear stores.
				LastPWChange = Utility.safe_str_to_datetime(Utility.XMLExtract(xml, "LastPWChange", false, false), DateTime.MinValue);
				auto_expire = Utility.safe_str_to_bool(Utility.XMLExtract(xml, "auto_expire", false, false));
				expiredays = Utility.XMLExtractI(xml, "expiredays");
				messageline1 = Utility.XMLExtract(xml, "messageline1", false, false);
				messageline2 = Utility.XMLExtract(xml, "messageline2", false, false);
				messageline3 = Utility.XMLExtract(xml, "messageline3", false, false);
				messageline4 = Utility.XMLExtract(xml, "messageline4", false, false);
				messageline5 = Utility.XMLExtract(xml, "messageline5", false, false);
			}

			/// <summary>
			/// Empties every field, including the debug copies, so a cleared reply matches a fresh
			/// one.
			/// </summary>
			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				usertype = "";
				usertypeid = "";
				allowsale = false;
				allowauth = false;
				allowforce = false;
				allowvoid = false;
				allowcredit = false;
				seeallsites = false;
				viewotherusers = false;
				export = false;
				hardware = false;
				defaultsiteid = 0;
				cc_email = "";
				webtotals = false;
				editsystemconfig = false;
				mobilephone = "";
				twofactor = false;
				maxcreditamount = 0;
				passwordresetemail = "";
				force_reset = false;
				LastPWChange = DateTime.MinValue;
				auto_expire = false;
				expiredays = 0;
				messageline1 = "";
				messageline2 = "";
				messageline3 = "";
				messageline4 = "";
				messageline5 = "";
				senddata = "";
				recvdata = "";
			}
		}

		/// <summary>
		/// Result of the client-site lookup. The sites list is never null, whether the call
		/// succeeded, failed or was cleared.
		/// </summary>
		public class GetUserClientSiteReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public List<Site> sites;
			public string senddata;
			public string recvdata;
			// internal stuff
			internal string _sitelist;

			public GetUserClientSiteReply() { Clear(); }
			// internal stuff
			internal GetUserClientSiteReply(HttpPostReply httpReply, bool isDebug)
			{
				// Status fields are copied from the HttpPostReply, not read from the body.
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = (isDebug) ? httpReply.senddata : "";
				recvdata = (isDebug) ? httpReply.recvdata : "";
				// Any response not containing Success yields an empty list, not null.
				if ((httpReply.response == null) || httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) == -1)
				{
					sites = new List<Site>();
					return;
				}
				// The site elements are expected inside a sitelist element in the response.
				sites = GetSites(Utility.XMLExtract(httpReply.recvdata, "sitelist", false, false));
			}
			/// <summary>
			/// Splits the list XML on site tags and parses each through Site's XML constructor.
			/// </summary>
			private static List<Site> GetSites(string xml)
			{
				var list = new List<Site>();
				if (string.IsNullOrEmpty(xml)) { return list; }
				// Any exception stops the loop and is swallowed. The list keeps the sites added
				// before the failure.
				try
				{
					foreach (var siteXml in Utility.GetXmlTagValues(xml, "site")) { list.Add(new Site(siteXml)); }
				}
				catch { }
				return list;
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				_sitelist = "";
				// Reuses an existing list by emptying it, so a caller still holding the old
				// reference sees it become empty.
				if (sites != null) { sites.Clear(); } else { sites = new List<Site>(); }
				senddata = "";
				recvdata = "";
			}
		}

		/// <summary>
		/// Result of the client-list lookup; it follows the same pattern as GetUserClientSiteReply.
		/// </summary>
		public class GetUserClientsReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public List<Client> clients;
			public string senddata;
			public string recvdata;
			// internal stuff
			internal string _ClientList;

			public GetUserClientsReply() { Clear(); }
			// internal stuff
			internal GetUserClientsReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = (isDebug) ? httpReply.senddata : "";
				recvdata = (isDebug) ? httpReply.recvdata : "";
				if ((httpReply.response == null) || httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) == -1)
				{
					clients = new List<Client>();
					return;
				}
				// Client elements are expected inside a ClientList element, with that exact
				// casing.
				clients = GetClients(Utility.XMLExtract(httpReply.recvdata, "ClientList", false, false));
			}
			/// <summary>
			/// Parses each client tag into a Client, returning an empty list for empty input.
			/// </summary>
			private static List<Client> GetClients(string xml)
			{
				var list = new List<Client>();
				if (string.IsNullOrEmpty(xml)) { return list; }
				// Swallowed exceptions leave only the clients parsed before the error.
				try
				{
					foreach (var clientXml in Utility.GetXmlTagValues(xml, "client")) { list.Add(new Client(clientXml)); }
				}
				catch { }
				return list;
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				_ClientList = "";
				// Empties the existing list in place or creates a new one, so clients is never
				// null after Clear.
				if (clients != null) { clients.Clear(); } else { clients = new List<Client>(); }
				senddata = "";
				recvdata = "";
			}
		}

		/// <summary>
		/// Result of the email lookup; the address is read straight from the XML body.
		/// </summary>
		public class GetUserEmailReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string emailaddress;
			public string senddata;
			public string recvdata;

			public GetUserEmailReply() { Clear(); }
			/// <summary>
			/// Does not check the transport status. response, responsecode and the other status
			/// fields are whatever their tags hold in recvdata.
			/// </summary>
			public GetUserEmailReply(HttpPostReply httpReply, bool isDebug)
			{
				var xml = httpReply.recvdata;
				// Reading response from the body means a failure reported only by HttpPostReply is
				// not carried over here.
				this.response = Utility.XMLExtract(xml, "response", false, false);
				this.responsecode = Utility.XMLExtract(xml, "responsecode", false, false);
				this.description = Utility.XMLExtract(xml, "description", false, false);
				this.responseurl = Utility.XMLExtract(xml, "responseurl", false, false);
				this.emailaddress = Utility.XMLExtract(xml, "emailaddress", false, false);
				senddata = (isDebug) ? httpReply.senddata : "";
				recvdata = (isDebug) ? httpReply.recvdata : "";
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				emailaddress = "";
				senddata = "";
				recvdata = "";
			}
		}

		/// <summary>
		/// Status-only reply for sending a two-factor code.
		/// </summary>
		public class Send2FACodeReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string senddata;
			public string recvdata;

			public Send2FACodeReply() { this.Clear(); }
			/// <summary>
			/// Fields come from XML tags in recvdata, not from the HttpPostReply status.
			/// </summary>
			public Send2FACodeReply(HttpPostReply httpReply, bool isDebug)
			{
				var xml = httpReply.recvdata;
				this.response = Utility.XMLExtract(xml, "response", false, false);
				this.responsecode = Utility.XMLExtract(xml, "responsecode", false, false);
				this.description = Utility.XMLExtract(xml, "description", false, false);
				this.responseurl = Utility.XMLExtract(xml, "responseurl", false, false);
				senddata = (isDebug) ? httpReply.senddata : "";
				recvdata = (isDebug) ? httpReply.recvdata : "";
			}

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

		/// <summary>
		/// Status-only reply for checking a two-factor code; the outcome is in response and
		/// responsecode.
		/// </summary>
		public class Check2FACodeReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string senddata;
			public string recvdata;

			public Check2FACodeReply() { this.Clear(); }
			/// <summary>
			/// Reads the status tags from the body the same way Send2FACodeReply does.
			/// </summary>
			public Check2FACodeReply(HttpPostReply httpReply, bool isDebug)
			{
				var xml = httpReply.recvdata;
				this.response = Utility.XMLExtract(xml, "response", false, false);
				this.responsecode = Utility.XMLExtract(xml, "responsecode", false, false);
				this.description = Utility.XMLExtract(xml, "description", false, false);
				this.responseurl = Utility.XMLExtract(xml, "responseurl", false, false);
				senddata = (isDebug) ? httpReply.senddata : "";
				recvdata = (isDebug) ? httpReply.recvdata : "";
			}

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

		/// <summary>
		/// Status-only reply for the password change.
		/// </summary>
		public class UpdateMyPasswordReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string senddata;
			public string recvdata;

			public UpdateMyPasswordReply() { Clear(); }
			// internal stuff
			internal UpdateMyPasswordReply(HttpPostReply httpReply, bool isDebug)
			{
				var xml = httpReply.recvdata;
				var DataBlock = Utility.XMLExtract(xml, "datablock", false, false);
				// Status fields are copied from the HttpPostReply; only recvdata, when debug is
				// on, keeps the returned XML.
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = (isDebug) ? httpReply.senddata : "";
				recvdata = (isDebug) ? xml : "";
			}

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
		#endregion
	}
}
