/*
 * Wraps a set of remote session endpoints. Each operation turns a request object into a body,
 * posts it, and wraps the resulting HttpPostReply in a typed reply object. Every posting operation
 * comes in three forms. The blocking form runs the async form through AsyncTask.RunSync. The async
 * form posts to statsURL plus a fixed path. The HttpClient form posts that path through a
 * caller-supplied HttpClient that has a BaseAddress. Connection settings live on a TaldeTo parent
 * that several Sessions objects can share, while AddVersionHeader is kept per instance. Bodies are
 * form-encoded except for the attachments call, which sends XML. Most reply types parse the
 * received text with Utility's XML helpers only when the response contains "Success".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TaldeTo
{
	public class Sessions
	{
		/// <summary>
		/// Every path starts with "/". It is either appended directly to statsURL or resolved
		/// against an HttpClient's BaseAddress, so one constant serves both call styles of an
		/// operation.
		/// </summary>
		private const string CANCEL_SESSION_BASE_URL = "/soft/cancelsession.asp";
		private const string DESTROY_SESSION_BASE_URL = "/soft/destroysession.asp";
		private const string CREATE_SESSION_BASE_URL = "/soft/createsession.asp";
		private const string CREATE_SESSION_RECEIPT_BASE_URL = "/soft/createsessionreceipt.asp";
		private const string CHECK_SESSION_BASE_URL = "/soft/checksession.asp";
		private const string SEND_SESSION_BASE_URL = "/soft/sendsession.asp";
		/// <summary>
		/// This is the only path outside the /soft and /wswebservices families. It is used solely
		/// by the attachments call, which posts XML instead of a form body.
		/// </summary>
		private const string SEND_SESSION_WITH_ATTACHMENTS_BASE_URL = "/coreprewebservices/Sessions/SendSession";
		private const string SEARCH_SESSIONS_BASE_URL = "/wswebservices/sessions.asmx/SearchSessions";
		private const string GET_SESSION_FIELDS_BASE_URL = "/wswebservices/sessions.asmx/GetSessionFields";
		private const string SPAWN_SESSION_BASE_URL = "/soft/spawnsession.asp";
		private const string GET_SESSION_FORMS_LIST_BASE_URL = "/wswebservices/sessions.asmx/GetSessionFormsList";
		private const string GET_FORM_FIELD_DEFINITIONS_BASE_URL = "/wswebservices/sessions.asmx/GetFormFieldDefinitions";
		private const string GET_SESSION_FORM_FIELD_STATE_LIST_BASE_URL = "/wswebservices/sessions.asmx/GetSessionFormFieldStateList";
		private const string GET_SESSION_FORM_FIELD_COUNTRY_LIST_BASE_URL = "/wswebservices/sessions.asmx/GetSessionFormFieldCountryList";
		private const string SET_SESSION_TEMPLATE_FLAG_BASE_URL = "/wswebservices/sessions.asmx/SetSessionTemplateFlag";

		/// <summary>
		/// This is sent as the content type for every operation except SendSessionWithAttachments,
		/// which uses XML_CONTENT_TYPE in both content-type positions of PostAsync.
		/// </summary>
		private const string FORM_CONTENT_TYPE = "application/x-www-form-urlencoded";
		private const string XML_CONTENT_TYPE = "text/xml";
		/// <summary>
		/// These texts become the description of the "Fail" reply with responsecode "1". That reply
		/// is returned without any network traffic when the chosen address source is missing.
		/// </summary>
		private const string STATS_URL_NOT_SET = "statsURL is not set.";
		private const string BASE_ADDRESS_NOT_SET = "HttpClient BaseAddress is not set.";

		/// <summary>
		/// This is a public field, so assigning a different TaldeTo at any time redirects every
		/// delegated setting (statsURL, Proxy, debug and the rest) for all later calls on this
		/// instance.
		/// </summary>
		public TaldeTo Parent;

		/// <summary>
		/// Each settings property delegates to Parent. The first get or set on a Sessions without a
		/// parent creates a private TaldeTo, so the settings persist on that instance from then on.
		/// A Sessions built with a shared parent reads and writes that parent's values.
		/// </summary>
		public string transURL { get => Parent == null ? (Parent = new TaldeTo()).transURL : Parent.transURL; set => (Parent == null ? (Parent = new TaldeTo()) : Parent).transURL = value; }
		/// <summary>
		/// Each statsURL-based async method checks this value for null or whitespace before
		/// building its URL. The value is read at call time, so a change takes effect on the next
		/// call.
		/// </summary>
		public string statsURL { get => Parent == null ? (Parent = new TaldeTo()).statsURL : Parent.statsURL; set => (Parent == null ? (Parent = new TaldeTo()) : Parent).statsURL = value; }
		/// <summary>
		/// This is read afresh inside every statsURL-based call and handed to the Http helper. The
		/// HttpClient overloads ignore it and pass null instead.
		/// </summary>
		public IWebProxy Proxy { get => Parent == null ? (Parent = new TaldeTo()).Proxy : Parent.Proxy; set => (Parent == null ? (Parent = new TaldeTo()) : Parent).Proxy = value; }
		public bool UsePreconfigProxy { get => Parent == null ? (Parent = new TaldeTo()).UsePreconfigProxy : Parent.UsePreconfigProxy; set => (Parent == null ? (Parent = new TaldeTo()) : Parent).UsePreconfigProxy = value; }

		/// <summary>
		/// This is read when each reply object is built. When true, the reply keeps the raw sent
		/// and received text in senddata and recvdata. When false, both fields are blank, although
		/// parsing still uses the received text.
		/// </summary>
		public bool debug { get => Parent == null ? (Parent = new TaldeTo()).debug : Parent.debug; set => (Parent == null ? (Parent = new TaldeTo()) : Parent).debug = value; }

		/// <summary>
		/// Unlike the settings above, this value belongs to this Sessions object and is not
		/// delegated to Parent. CreateHttp copies it onto every Http helper, so it applies to both
		/// call styles.
		/// </summary>
		public bool AddVersionHeader { get; set; } = true;

		/// <summary>
		/// Leaves Parent null. A private TaldeTo is then created by whichever setting is touched
		/// first, including the statsURL read at the start of any call.
		/// </summary>
		public Sessions() { }

		/// <summary>
		/// Setting debug here goes through the delegating property, so this constructor always ends
		/// with a freshly created private TaldeTo as Parent.
		/// </summary>
		public Sessions(bool Debug)
		{
			debug = Debug;
		}

		/// <summary>
		/// Both assignments go through the delegating properties. The first one creates the private
		/// TaldeTo, and the second writes into that same instance.
		/// </summary>
		public Sessions(string transUrl, string statsUrl)
		{
			transURL = transUrl;
			statsURL = statsUrl;
		}

		public Sessions(string transUrl, string statsUrl, bool Debug)
		{
			transURL = transUrl;
			statsURL = statsUrl;
			debug = Debug;
		}

		/// <summary>
		/// Passing null keeps the lazy behaviour of the parameterless constructor. Otherwise all
		/// settings are read from and written to the supplied shared parent.
		/// </summary>
		public Sessions(TaldeTo parent) => Parent = parent;

		/// <summary>
		/// Only builds a string and makes no request. SessionId is inserted as given, without
		/// encoding. When statsURL is empty the result is the bare relative path, e.g.
		/// "/soft/showsession.asp?sessionid=42".
		/// </summary>
		public string ShowSessionURL(string SessionId)
		{
			return $"{statsURL}/soft/showsession.asp?sessionid={SessionId}";
		}

		/// <summary>
		/// Builds a URL string without posting anything. Both values are URL-encoded, so an amount
		/// of "1 000" travels as an encoded space. A null request throws before any URL is built.
		/// </summary>
		public string MultiSession(MultiSessionRequest request)
		{
			return $"{statsURL}/soft/multisession.asp?sessionid={Utility.UrlEncode(request.sessionid)}&amount={Utility.UrlEncode(request.amount)}";
		}

		/// <summary>
		/// Creates a new Http helper per call, carrying this instance's AddVersionHeader. The
		/// statsURL overloads pass the current Proxy and the absolute target. The HttpClient
		/// overloads pass null for both, because their request goes through the caller's client and
		/// its BaseAddress.
		/// </summary>
		private Http CreateHttp(IWebProxy proxy, Uri uri)
		{
			var http = new Http(proxy, uri);
			http.AddVersionHeader = AddVersionHeader;
			return http;
		}

		/// <summary>
		/// Maps 0 to 60 and passes any other value, including negatives, through unchanged. For
		/// example, 0 becomes 60 and 30 stays 30. The result is what each PostAsync call receives
		/// as its timeout.
		/// </summary>
		private static int EffectiveTimeout(int timeout) => timeout != 0 ? timeout : 60;


		/// <summary>
		/// This blocking form, like every other one in the class, wraps only the statsURL-based
		/// async overload. Callers who need the HttpClient path must use the async overload
		/// directly.
		/// </summary>
		public CancelSessionReply CancelSession(CancelSessionRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => CancelSessionAsync(request, timeout));
		}

		/// <summary>
		/// This is the pattern shared by every statsURL-based operation. First check statsURL, then
		/// build the absolute URL, serialise the request, post it, and wrap the result. A missing
		/// statsURL yields a "Fail" reply instead of an exception.
		/// </summary>
		public async Task<CancelSessionReply> CancelSessionAsync(CancelSessionRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new CancelSessionReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + CANCEL_SESSION_BASE_URL;
			// The Uri(string) constructor throws UriFormatException when statsURL plus the path is
			// not an absolute URI. For example, a statsURL of "host" without a scheme makes the
			// call throw instead of returning a Fail reply.
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			// CancellationToken.None means the caller cannot cancel the post. Only the timeout
			// returned by EffectiveTimeout bounds how long it waits.
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			// The reply constructor receives the URL and body actually used, plus the current
			// debug flag. That flag decides whether those raw texts survive into the returned
			// object.
			return new CancelSessionReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of the pattern. The caller's client supplies the host, and
		/// only the fixed path is passed to PostAsync. A null httpClient throws at the BaseAddress
		/// check.
		/// </summary>
		public async Task<CancelSessionReply> CancelSessionAsync(HttpClient httpClient, CancelSessionRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new CancelSessionReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			// Proxy and target Uri are deliberately null here, because the caller's HttpClient
			// already carries its own handler and BaseAddress.
			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, CANCEL_SESSION_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new CancelSessionReply(new HttpPostReply(new Uri(httpClient.BaseAddress, CANCEL_SESSION_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public DestroySessionReply DestroySession(DestroySessionRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => DestroySessionAsync(request, timeout));
		}

		/// <summary>
		/// This follows the same shape as CancelSessionAsync. The body holds credentials and
		/// sessionid, and the reply keeps the returned datablock text when the response contains
		/// "Success".
		/// </summary>
		public async Task<DestroySessionReply> DestroySessionAsync(DestroySessionRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new DestroySessionReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + DESTROY_SESSION_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new DestroySessionReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of DestroySessionAsync. It returns the BASE_ADDRESS_NOT_SET
		/// failure instead of throwing when the client has no BaseAddress.
		/// </summary>
		public async Task<DestroySessionReply> DestroySessionAsync(HttpClient httpClient, DestroySessionRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new DestroySessionReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, DESTROY_SESSION_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new DestroySessionReply(new HttpPostReply(new Uri(httpClient.BaseAddress, DESTROY_SESSION_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public CreateSessionReply CreateSession(CreateSessionRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => CreateSessionAsync(request, timeout));
		}

		/// <summary>
		/// The reply's sessionid is pulled from the received text only on success. It is filled
		/// even when debug is false and recvdata is therefore blank on the reply.
		/// </summary>
		public async Task<CreateSessionReply> CreateSessionAsync(CreateSessionRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new CreateSessionReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + CREATE_SESSION_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new CreateSessionReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of CreateSessionAsync. The body is identical, including any
		/// userfields appended after the fixed fields.
		/// </summary>
		public async Task<CreateSessionReply> CreateSessionAsync(HttpClient httpClient, CreateSessionRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new CreateSessionReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, CREATE_SESSION_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new CreateSessionReply(new HttpPostReply(new Uri(httpClient.BaseAddress, CREATE_SESSION_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public CreateSessionReceiptReply CreateSessionReceipt(CreateSessionReceiptRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => CreateSessionReceiptAsync(request, timeout));
		}

		/// <summary>
		/// CreateSessionReceiptReply copies only the status fields. This operation's result carries
		/// no parsed payload.
		/// </summary>
		public async Task<CreateSessionReceiptReply> CreateSessionReceiptAsync(CreateSessionReceiptRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new CreateSessionReceiptReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + CREATE_SESSION_RECEIPT_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new CreateSessionReceiptReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of the receipt call. The recorded URL resolves
		/// CREATE_SESSION_RECEIPT_BASE_URL against BaseAddress.
		/// </summary>
		public async Task<CreateSessionReceiptReply> CreateSessionReceiptAsync(HttpClient httpClient, CreateSessionReceiptRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new CreateSessionReceiptReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, CREATE_SESSION_RECEIPT_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new CreateSessionReceiptReply(new HttpPostReply(new Uri(httpClient.BaseAddress, CREATE_SESSION_RECEIPT_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public CheckSessionReply CheckSession(CheckSessionRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => CheckSessionAsync(request, timeout));
		}

		/// <summary>
		/// CheckSessionReply does the heaviest parsing in this class. On success it unpacks the
		/// datablock into named fields and gathers the remaining tags into userfields.
		/// </summary>
		public async Task<CheckSessionReply> CheckSessionAsync(CheckSessionRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new CheckSessionReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + CHECK_SESSION_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new CheckSessionReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of CheckSessionAsync. The same CheckSessionReply parsing
		/// applies.
		/// </summary>
		public async Task<CheckSessionReply> CheckSessionAsync(HttpClient httpClient, CheckSessionRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new CheckSessionReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, CHECK_SESSION_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new CheckSessionReply(new HttpPostReply(new Uri(httpClient.BaseAddress, CHECK_SESSION_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public SendSessionReply SendSession(SendSessionRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => SendSessionAsync(request, timeout));
		}

		/// <summary>
		/// Posts the plain form body. The static type here is SendSessionRequest, so its form
		/// Serialize is used even when a SendSessionWithAttachmentsRequest is passed in, and any
		/// attachments are not sent.
		/// </summary>
		public async Task<SendSessionReply> SendSessionAsync(SendSessionRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new SendSessionReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + SEND_SESSION_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new SendSessionReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of SendSessionAsync. It has the same body and reply type as
		/// the statsURL form.
		/// </summary>
		public async Task<SendSessionReply> SendSessionAsync(HttpClient httpClient, SendSessionRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new SendSessionReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, SEND_SESSION_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new SendSessionReply(new HttpPostReply(new Uri(httpClient.BaseAddress, SEND_SESSION_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public SendSessionReply SendSessionWithAttachments(SendSessionWithAttachmentsRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => SendSessionWithAttachmentsAsync(request, timeout));
		}

		/// <summary>
		/// The request's static type selects the XML Serialize declared on
		/// SendSessionWithAttachmentsRequest. The reply type is shared with SendSession, so results
		/// are read from email_result and sms_result in both cases.
		/// </summary>
		public async Task<SendSessionReply> SendSessionWithAttachmentsAsync(SendSessionWithAttachmentsRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new SendSessionReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + SEND_SESSION_WITH_ATTACHMENTS_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			// XML_CONTENT_TYPE fills both content-type positions that every form post fills with
			// FORM_CONTENT_TYPE and null.
			var httpResponse = await http.PostAsync(url, body, XML_CONTENT_TYPE, XML_CONTENT_TYPE, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new SendSessionReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of the attachments call. It uses the same XML body and
		/// content types, and the path is under /coreprewebservices.
		/// </summary>
		public async Task<SendSessionReply> SendSessionWithAttachmentsAsync(HttpClient httpClient, SendSessionWithAttachmentsRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new SendSessionReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, SEND_SESSION_WITH_ATTACHMENTS_BASE_URL, body, XML_CONTENT_TYPE, XML_CONTENT_TYPE, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new SendSessionReply(new HttpPostReply(new Uri(httpClient.BaseAddress, SEND_SESSION_WITH_ATTACHMENTS_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public SearchSessionsReply SearchSessions(SearchSessionsRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => SearchSessionsAsync(request, timeout));
		}

		/// <summary>
		/// The search criteria travel inside a URL-encoded XML value built by
		/// SearchSessionsRequest.Serialize. The reply turns each returned Session element into a
		/// Session object.
		/// </summary>
		public async Task<SearchSessionsReply> SearchSessionsAsync(SearchSessionsRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new SearchSessionsReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + SEARCH_SESSIONS_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new SearchSessionsReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of SearchSessionsAsync. The recorded URL resolves the
		/// /wswebservices path against BaseAddress.
		/// </summary>
		public async Task<SearchSessionsReply> SearchSessionsAsync(HttpClient httpClient, SearchSessionsRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new SearchSessionsReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, SEARCH_SESSIONS_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new SearchSessionsReply(new HttpPostReply(new Uri(httpClient.BaseAddress, SEARCH_SESSIONS_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public GetSessionFieldsReply GetSessionFields(GetSessionFieldsRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => GetSessionFieldsAsync(request, timeout));
		}

		/// <summary>
		/// On success the reply flattens each Field element into a name-to-value dictionary.
		/// </summary>
		public async Task<GetSessionFieldsReply> GetSessionFieldsAsync(GetSessionFieldsRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new GetSessionFieldsReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + GET_SESSION_FIELDS_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new GetSessionFieldsReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of GetSessionFieldsAsync. It uses the same body and the same
		/// dictionary-building reply.
		/// </summary>
		public async Task<GetSessionFieldsReply> GetSessionFieldsAsync(HttpClient httpClient, GetSessionFieldsRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new GetSessionFieldsReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, GET_SESSION_FIELDS_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new GetSessionFieldsReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_SESSION_FIELDS_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public SpawnSessionReply SpawnSession(SpawnSessionRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => SpawnSessionAsync(request, timeout));
		}

		/// <summary>
		/// SpawnSessionRequest sends only sessionid and amount, with no username or password. The
		/// reply carries the sessionid returned on success.
		/// </summary>
		public async Task<SpawnSessionReply> SpawnSessionAsync(SpawnSessionRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new SpawnSessionReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + SPAWN_SESSION_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new SpawnSessionReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of SpawnSessionAsync. The body is the same two-field form.
		/// </summary>
		public async Task<SpawnSessionReply> SpawnSessionAsync(HttpClient httpClient, SpawnSessionRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new SpawnSessionReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, SPAWN_SESSION_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new SpawnSessionReply(new HttpPostReply(new Uri(httpClient.BaseAddress, SPAWN_SESSION_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public GetSessionFormsListReply GetSessionFormsList(GetSessionFormsListRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => GetSessionFormsListAsync(request, timeout));
		}

		/// <summary>
		/// On success the reply lists one SessionForm per Form element under Forms.
		/// </summary>
		public async Task<GetSessionFormsListReply> GetSessionFormsListAsync(GetSessionFormsListRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new GetSessionFormsListReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + GET_SESSION_FORMS_LIST_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new GetSessionFormsListReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of GetSessionFormsListAsync.
		/// </summary>
		public async Task<GetSessionFormsListReply> GetSessionFormsListAsync(HttpClient httpClient, GetSessionFormsListRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new GetSessionFormsListReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, GET_SESSION_FORMS_LIST_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new GetSessionFormsListReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_SESSION_FORMS_LIST_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public GetFormFieldDefinitionsReply GetFormFieldDefinitions(GetFormFieldDefinitionsRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => GetFormFieldDefinitionsAsync(request, timeout));
		}

		/// <summary>
		/// On success the reply lists one FormField per FormField element under FormFields.
		/// </summary>
		public async Task<GetFormFieldDefinitionsReply> GetFormFieldDefinitionsAsync(GetFormFieldDefinitionsRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new GetFormFieldDefinitionsReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + GET_FORM_FIELD_DEFINITIONS_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new GetFormFieldDefinitionsReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of GetFormFieldDefinitionsAsync.
		/// </summary>
		public async Task<GetFormFieldDefinitionsReply> GetFormFieldDefinitionsAsync(HttpClient httpClient, GetFormFieldDefinitionsRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new GetFormFieldDefinitionsReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, GET_FORM_FIELD_DEFINITIONS_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new GetFormFieldDefinitionsReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_FORM_FIELD_DEFINITIONS_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public GetSessionFormFieldStateListReply GetSessionFormFieldStateList(GetSessionFormsFieldStateListRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => GetSessionFormFieldStateListAsync(request, timeout));
		}

		/// <summary>
		/// Sends only credentials. On success the reply builds a FormState list from the States
		/// block.
		/// </summary>
		public async Task<GetSessionFormFieldStateListReply> GetSessionFormFieldStateListAsync(GetSessionFormsFieldStateListRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new GetSessionFormFieldStateListReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + GET_SESSION_FORM_FIELD_STATE_LIST_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new GetSessionFormFieldStateListReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of GetSessionFormFieldStateListAsync.
		/// </summary>
		public async Task<GetSessionFormFieldStateListReply> GetSessionFormFieldStateListAsync(HttpClient httpClient, GetSessionFormsFieldStateListRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new GetSessionFormFieldStateListReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, GET_SESSION_FORM_FIELD_STATE_LIST_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new GetSessionFormFieldStateListReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_SESSION_FORM_FIELD_STATE_LIST_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public GetSessionFormFieldCountryListReply GetSessionFormFieldCountryList(GetSessionFormsFieldCountryListRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => GetSessionFormFieldCountryListAsync(request, timeout));
		}

		/// <summary>
		/// Sends only credentials. On success the reply builds a FormCountry list from the
		/// Countries block.
		/// </summary>
		public async Task<GetSessionFormFieldCountryListReply> GetSessionFormFieldCountryListAsync(GetSessionFormsFieldCountryListRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new GetSessionFormFieldCountryListReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + GET_SESSION_FORM_FIELD_COUNTRY_LIST_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new GetSessionFormFieldCountryListReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of GetSessionFormFieldCountryListAsync.
		/// </summary>
		public async Task<GetSessionFormFieldCountryListReply> GetSessionFormFieldCountryListAsync(HttpClient httpClient, GetSessionFormsFieldCountryListRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new GetSessionFormFieldCountryListReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, GET_SESSION_FORM_FIELD_COUNTRY_LIST_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new GetSessionFormFieldCountryListReply(new HttpPostReply(new Uri(httpClient.BaseAddress, GET_SESSION_FORM_FIELD_COUNTRY_LIST_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		public SetSessionTemplateFlagReply SetSessionTemplateFlag(SetSessionTemplateFlagRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync(() => SetSessionTemplateFlagAsync(request, timeout));
		}

		/// <summary>
		/// SetSessionTemplateFlagReply reads its status fields from tags in the received text
		/// itself. It does not copy them from the HttpPostReply as the other reply types do.
		/// </summary>
		public async Task<SetSessionTemplateFlagReply> SetSessionTemplateFlagAsync(SetSessionTemplateFlagRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(statsURL))
				return new SetSessionTemplateFlagReply { response = "Fail", responsecode = "1", description = STATS_URL_NOT_SET };

			var url = statsURL + SET_SESSION_TEMPLATE_FLAG_BASE_URL;
			var http = CreateHttp(Proxy, new Uri(url));
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(url, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new SetSessionTemplateFlagReply(new HttpPostReply(url, body, httpResponse, false), debug);
		}

		/// <summary>
		/// This is the HttpClient form of SetSessionTemplateFlagAsync. The same body-based reply
		/// parsing applies.
		/// </summary>
		public async Task<SetSessionTemplateFlagReply> SetSessionTemplateFlagAsync(HttpClient httpClient, SetSessionTemplateFlagRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
				return new SetSessionTemplateFlagReply { response = "Fail", responsecode = "1", description = BASE_ADDRESS_NOT_SET };

			var http = CreateHttp(null, null);
			var body = request.Serialize();
			var httpResponse = await http.PostAsync(httpClient, SET_SESSION_TEMPLATE_FLAG_BASE_URL, body, FORM_CONTENT_TYPE, null, EffectiveTimeout(timeout), CancellationToken.None).ConfigureAwait(false);
			return new SetSessionTemplateFlagReply(new HttpPostReply(new Uri(httpClient.BaseAddress, SET_SESSION_TEMPLATE_FLAG_BASE_URL).ToString(), body, httpResponse, false), debug);
		}


		/// <summary>
		/// Holds the form fields posted by CreateSession. Fields start empty or zero, so unset
		/// values are still sent, as "key=" or "key=0".
		/// </summary>
		public class CreateSessionRequest
		{
			public string username = "";
			public string password = "";
			/// <summary>
			/// The numeric ids are appended as plain integers without encoding, since their text is
			/// only digits and an optional minus sign.
			/// </summary>
			public int clientid = 0;
			public int siteid = 0;
			public int priceid = 0;
			public string formname = "";
			public string transtype = "";
			public string amount = "";
			/// <summary>
			/// Extra key/value pairs are serialised by AppendUrlDict after all the fixed fields, so
			/// they always come after amount in the body.
			/// </summary>
			public Dictionary<string, string> userfields = new Dictionary<string, string>();

			internal string Serialize()
			{
				var sb = new StringBuilder(256);

				// The keys are written in a fixed order, and each string value is URL-encoded. For
				// example, a formname of "a&b" cannot break into a second field.
				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password)
				  .Append("&clientid=")
				  .Append(clientid)
				  .Append("&siteid=")
				  .Append(siteid)
				  .Append("&priceid=")
				  .Append(priceid)
				  .Append("&formname=")
				  .AppendUrlEnc(formname)
				  .Append("&transtype=")
				  .AppendUrlEnc(transtype)
				  .Append("&amount=")
				  .AppendUrlEnc(amount)
				  .AppendUrlDict(userfields);

				return sb.ToString();
			}
		}


		/// <summary>
		/// Holds the form fields for CreateSessionReceipt. All of them are strings, and each one is
		/// URL-encoded in the body.
		/// </summary>
		public class CreateSessionReceiptRequest
		{
			public string username = "";
			public string password = "";
			public string sessionid = "";
			public string email_from = "";
			public string send_email = "";
			public string send_cc = "";

			internal string Serialize()
			{
				var sb = new StringBuilder(256);

				// All six keys are sent every time, even when a value is empty.
				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password)
				  .Append("&sessionid=")
				  .AppendUrlEnc(sessionid)
				  .Append("&email_from=")
				  .AppendUrlEnc(email_from)
				  .Append("&send_email=")
				  .AppendUrlEnc(send_email)
				  .Append("&send_cc=")
				  .AppendUrlEnc(send_cc);

				return sb.ToString();
			}
		}


		/// <summary>
		/// Holds the form fields for CheckSession. wait and waitforcompleted are sent as strings,
		/// exactly as the caller sets them.
		/// </summary>
		public class CheckSessionRequest
		{
			public string username = "";
			public string password = "";
			public string wait = "";
			public string waitforcompleted = "";
			public string sessionid = "";
			public Dictionary<string, string> userfields = new Dictionary<string, string>();

			internal string Serialize()
			{
				var sb = new StringBuilder(256);

				// userfields are appended last, after sessionid, in the same way as in
				// CreateSessionRequest.
				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password)
				  .Append("&wait=")
				  .AppendUrlEnc(wait)
				  .Append("&waitforcompleted=")
				  .AppendUrlEnc(waitforcompleted)
				  .Append("&sessionid=")
				  .AppendUrlEnc(sessionid)
				  .AppendUrlDict(userfields);

				return sb.ToString();
			}
		}


		/// <summary>
		/// Holds the form fields for SendSession. This class is also the base of
		/// SendSessionWithAttachmentsRequest, which reuses every field for its XML body.
		/// </summary>
		public class SendSessionRequest
		{
			public string username = "";
			public string password = "";
			public int clientid = 0;
			public string sessionid = "";
			public string message = "";
			public string phone = "";
			public string email = "";
			public string email_from = "";
			public string send_email = "";
			public string send_sms = "";
			public string send_html = "";

			internal string Serialize()
			{
				var sb = new StringBuilder(256);

				// send_email and send_sms go through AppendUrlEncOpt, which takes the key prefix
				// together with the value. Every other key is written by a separate Append before
				// its encoded value.
				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password)
				  .Append("&clientid=")
				  .Append(clientid)
				  .Append("&sessionid=")
				  .AppendUrlEnc(sessionid)
				  .Append("&message=")
				  .AppendUrlEnc(message)
				  .Append("&phone=")
				  .AppendUrlEnc(phone)
				  .Append("&email=")
				  .AppendUrlEnc(email)
				  .Append("&email_from=")
				  .AppendUrlEnc(email_from)
				  .AppendUrlEncOpt("&send_email=", send_email)
				  .AppendUrlEncOpt("&send_sms=", send_sms)
				  .Append("&send_html=")
				  .AppendUrlEnc(send_html);

				return sb.ToString();
			}
		}


		/// <summary>
		/// Describes one file attached to SendSessionWithAttachments. The content is carried as
		/// base64 text in base64data rather than as raw bytes.
		/// </summary>
		public class Attachments
		{
			public string filename { get; set; } = "";
			public string mimetype { get; set; } = "";
			public string base64data { get; set; } = "";

			/// <summary>
			/// Appends a single attachment element to the caller's builder, so the outer request
			/// XML is built in one pass without intermediate strings.
			/// </summary>
			internal void AppendAsXmlTo(StringBuilder stringBuilder)
			{
				stringBuilder.Append("<attachment>")
							 .AppendXml("filename", filename, true)
							 .AppendXml("mimetype", mimetype, true)
							 .AppendXml("base64data", base64data, true)
							 .Append("</attachment>");
			}
		}


		/// <summary>
		/// Adds a list of attachments to the SendSession fields and produces an XML body instead of
		/// a form body.
		/// </summary>
		public class SendSessionWithAttachmentsRequest : SendSessionRequest
		{
			public List<Attachments> attachments = new List<Attachments>();

			/// <summary>
			/// This method hides the base Serialize rather than overriding it, because the base one
			/// is not virtual. The body produced therefore depends on the static type of the
			/// reference the method is called through.
			/// </summary>
			internal string Serialize()
			{
				var sb = new StringBuilder(2048);

				// The elements follow the same order as the form version. clientid uses the
				// integer AppendXml overload, and the string fields pass true as the third
				// argument.
				sb.Append("<request>")
				  .AppendXml("username", username, true)
				  .AppendXml("password", password, true)
				  .AppendXml("clientid", clientid)
				  .AppendXml("sessionid", sessionid, true)
				  .AppendXml("message", message, true)
				  .AppendXml("phone", phone, true)
				  .AppendXml("email", email, true)
				  .AppendXml("email_from", email_from, true)
				  .AppendXmlOpt("send_email", send_email, true)
				  .AppendXmlOpt("send_sms", send_sms, true)
				  .AppendXml("send_html", send_html, true);

				// A null or empty list leaves out the attachments element entirely. The
				// attachments are emitted in list order.
				if (attachments != null && attachments.Count > 0)
				{
					sb.Append("<attachments>");
					foreach (var attachment in attachments)
						attachment.AppendAsXmlTo(sb);
					sb.Append("</attachments>");
				}

				// The closing request tag is appended last, so attachments always sit inside the
				// request element.
				return sb.Append("</request>").ToString();
			}
		}


		/// <summary>
		/// Unlike the other request types, clientid here is a string, and it is URL-encoded like
		/// the rest.
		/// </summary>
		public class CancelSessionRequest
		{
			public string username = "";
			public string password = "";
			public string clientid = "";
			public string sessionid = "";

			internal string Serialize()
			{
				var sb = new StringBuilder(128);

				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password)
				  .Append("&clientid=")
				  .AppendUrlEnc(clientid)
				  .Append("&sessionid=")
				  .AppendUrlEnc(sessionid);

				return sb.ToString();
			}
		}


		/// <summary>
		/// Fields have no initialisers. The constructor calls Clear, which is the only place every
		/// field gets its default value.
		/// </summary>
		public class SearchSessionsRequest
		{
			public string username;
			public string password;
			public int clientid;
			public int siteid;
			public string startdate;
			public string enddate;
			public string sessionid;
			public string amount;
			public string approvedamt;
			public string transtype;
			public string cardpart;
			public string approved;
			public int gateid;
			public string completed;
			public string cancelled;
			public string reverseorder;

			public SearchSessionsRequest() => Clear();

			/// <summary>
			/// Resets every criterion. Call it between searches to reuse an instance. It also moves
			/// both dates to the current day.
			/// </summary>
			public void Clear()
			{
				username = "";
				password = "";
				clientid = 0;
				siteid = 0;
				// Both dates default to today, so a fresh or cleared request searches a single
				// day. They are written with "/" whatever the current culture.
				startdate = DateTime.Today.ToString("MM/dd/yy", CultureInfo.InvariantCulture);
				enddate = DateTime.Today.ToString("MM/dd/yy", CultureInfo.InvariantCulture);
				sessionid = "";
				amount = "";
				approvedamt = "";
				transtype = "";
				cardpart = "";
				approved = "";
				gateid = 0;
				completed = "";
				cancelled = "";
				reverseorder = "";
			}

			/// <summary>
			/// This is public, unlike the other Serialize methods. It sends username, password and
			/// the dates as ordinary form fields, and packs everything else into one XML value.
			/// </summary>
			public string Serialize()
			{
				var sb = new StringBuilder(512);

				// The search criteria are first written as a search XML element, then the whole
				// XML string is URL-encoded once as the value of searchxml. This lets the tags
				// travel inside a single form field.
				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password)
				  .Append("&startdate=")
				  .AppendUrlEnc(startdate)
				  .Append("&enddate=")
				  .AppendUrlEnc(enddate)
				  .Append("&searchxml=")
				  .Append(Utility.UrlEncode(
					  new StringBuilder(256)
						  .Append("<search>")
						  .AppendXml("clientid", clientid)
						  .AppendXml("siteid", siteid)
						  .AppendXml("sessionid", sessionid, true)
						  .AppendXml("amount", amount, true)
						  .AppendXml("approvedamt", approvedamt, true)
						  .AppendXml("transtype", transtype, true)
						  .AppendXml("cardpart", cardpart, true)
						  .AppendXml("approved", approved, true)
						  .AppendXml("gateid", gateid)
						  .AppendXml("completed", completed, true)
						  .AppendXml("cancelled", cancelled, true)
						  .AppendXml("reverseorder", reverseorder, true)
						  .Append("</search>")
						  .ToString()));

				return sb.ToString();
			}
		}


		/// <summary>
		/// Sends credentials and sessionid. GetSessionFieldsReply turns the answer into a
		/// dictionary.
		/// </summary>
		public class GetSessionFieldsRequest
		{
			public string username = "";
			public string password = "";
			public string sessionid = "";

			internal string Serialize()
			{
				var sb = new StringBuilder(128);

				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password)
				  .Append("&sessionid=")
				  .AppendUrlEnc(sessionid);

				return sb.ToString();
			}
		}


		/// <summary>
		/// This request carries no credentials.
		/// </summary>
		public class SpawnSessionRequest
		{
			public string sessionid = "";
			public string amount = "";

			internal string Serialize()
			{
				var sb = new StringBuilder(128);

				// Only two keys are sent, both URL-encoded. For example, an amount of "5.00" stays
				// "5.00".
				sb.Append("sessionid=")
				  .AppendUrlEnc(sessionid)
				  .Append("&amount=")
				  .AppendUrlEnc(amount);

				return sb.ToString();
			}
		}


		/// <summary>
		/// Used only to build the MultiSession URL. It has no Serialize because nothing is posted.
		/// </summary>
		public class MultiSessionRequest
		{
			public string sessionid = "";
			public string amount = "";
		}


		/// <summary>
		/// Carries the same three fields, in the same order, as GetSessionFieldsRequest and
		/// SetSessionTemplateFlagRequest.
		/// </summary>
		public class DestroySessionRequest
		{
			public string username = "";
			public string password = "";
			public string sessionid = "";

			internal string Serialize()
			{
				var sb = new StringBuilder(128);

				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password)
				  .Append("&sessionid=")
				  .AppendUrlEnc(sessionid);

				return sb.ToString();
			}
		}


		/// <summary>
		/// clientid is appended as a raw integer. A default of 0 is sent as "clientid=0".
		/// </summary>
		public class GetSessionFormsListRequest
		{
			public string username = "";
			public string password = "";
			public int clientid = 0;

			internal string Serialize()
			{
				var sb = new StringBuilder(128);

				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password)
				  .Append("&clientid=")
				  .Append(clientid);

				return sb.ToString();
			}
		}


		/// <summary>
		/// Both ids are ints appended without encoding, after the encoded credentials.
		/// </summary>
		public class GetFormFieldDefinitionsRequest
		{
			public string username = "";
			public string password = "";
			public int clientid = 0;
			public int formid = 0;

			internal string Serialize()
			{
				var sb = new StringBuilder(128);

				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password)
				  .Append("&clientid=")
				  .Append(clientid)
				  .Append("&formid=")
				  .Append(formid);

				return sb.ToString();
			}
		}


		/// <summary>
		/// Only credentials are sent. The state list is not filtered by any request field.
		/// </summary>
		public class GetSessionFormsFieldStateListRequest
		{
			public string username = "";
			public string password = "";

			internal string Serialize()
			{
				var sb = new StringBuilder(128);

				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password);

				return sb.ToString();
			}
		}


		/// <summary>
		/// Only credentials are sent, as in the state-list request.
		/// </summary>
		public class GetSessionFormsFieldCountryListRequest
		{
			public string username = "";
			public string password = "";

			internal string Serialize()
			{
				var sb = new StringBuilder(128);

				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password);

				return sb.ToString();
			}
		}


		/// <summary>
		/// The body names the session by sessionid. The reply reports its sessionid back as an int.
		/// </summary>
		public class SetSessionTemplateFlagRequest
		{
			public string username = "";
			public string password = "";
			public string sessionid = "";

			internal string Serialize()
			{
				var sb = new StringBuilder(128);

				sb.Append("username=")
				  .AppendUrlEnc(username)
				  .Append("&password=")
				  .AppendUrlEnc(password)
				  .Append("&sessionid=")
				  .AppendUrlEnc(sessionid);

				return sb.ToString();
			}
		}


		/// <summary>
		/// Status fields are copied from the HttpPostReply. sessionid is filled only on success.
		/// </summary>
		public class CreateSessionReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public string sessionid = "";

			public string senddata = "";
			public string recvdata = "";

			public CreateSessionReply() => Clear();

			/// <summary>
			/// Built only by the async methods, from the post result and the debug flag.
			/// </summary>
			internal CreateSessionReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				// senddata and recvdata are blanked unless debug is set, but parsing below still
				// reads httpReply.recvdata.
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
				// The "Success" test is a case-insensitive substring search, so "SUCCESS" passes,
				// and a null response counts as failure.
				sessionid = httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1
					? Utility.XMLExtract(httpReply.recvdata, "sessionid")
					: "";
			}

			/// <summary>
			/// Resets every field to empty. The parameterless constructor uses this, so a new reply
			/// never holds nulls.
			/// </summary>
			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				sessionid = "";
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// This reply has no payload beyond the shared status fields and the optional raw texts.
		/// </summary>
		public class CreateSessionReceiptReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public string senddata = "";
			public string recvdata = "";

			public CreateSessionReceiptReply() => Clear();

			/// <summary>
			/// This constructor, unlike most in this class, makes no "Success" check, because there
			/// is nothing to parse.
			/// </summary>
			internal CreateSessionReceiptReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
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
		/// Carries the parsed contents of the datablock returned by CheckSession. Every value stays
		/// a string, even numeric-looking ones such as approvedamt or declinecount.
		/// </summary>
		public class CheckSessionReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public string sessionid = "";
			public string completed = "";
			public string approved = "";
			public string declinecount = "";
			public string gateid = "";
			public string transtype = "";
			public string authcode = "";
			public string avsreply = "";
			public string cvv2reply = "";
			public string declinestr = "";
			public string cardtype = "";
			public string cardname = "";
			public string first6 = "";
			public string last4 = "";
			public string keyed = "";
			public string expmonth = "";
			public string expyear = "";
			public string approvedamt = "";
			public string tip = "";
			public string bal = "";
			public string invoiceno = "";
			public string corporatecardindicator = "";
			public string processor_token = "";
			public string surcharge = "";
			public string conveniencefee = "";
			/// <summary>
			/// Holds any datablock tags that are not read into the named fields. It is never left
			/// null by either constructor.
			/// </summary>
			public Dictionary<string, string> userfields;
			public string senddata = "";
			public string recvdata = "";

			/// <summary>
			/// This list holds exactly the tags read into named fields below, 25 in all. It is
			/// passed to XMLExtractAll so that userfields collects only the other tags. Add any new
			/// named field here as well.
			/// </summary>
			private static readonly List<string> _tokensToSkip = new List<string>
			{
				"sessionid", "completed", "approved", "declinecount", "gateid", "transtype",
				"authcode", "avsreply", "cvv2reply", "declinestr", "cardtype", "cardname",
				"first6", "last4","keyed", "expmonth", "expyear", "invoiceno", "corporatecardindicator", "processor_token", "surcharge", "conveniencefee",
				"approvedamt", "tip", "bal"
			};

			/// <summary>
			/// userfields is created before Clear runs, so Clear takes its clear-in-place branch.
			/// </summary>
			public CheckSessionReply()
			{
				userfields = new Dictionary<string, string>();
				Clear();
			}

			internal CheckSessionReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
				userfields = new Dictionary<string, string>();

				// On failure every named field is blanked and userfields stays empty. The
				// constructor returns early without touching the received text.
				if (httpReply.response == null || httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) == -1)
				{
					sessionid = completed = approved = declinecount = gateid = transtype = authcode = avsreply = cvv2reply = declinestr =
					cardtype = cardname = first6 = last4 = keyed = expmonth = expyear = approvedamt = tip = bal = invoiceno = corporatecardindicator = processor_token = surcharge = conveniencefee = "";
					return;
				}

				// All later lookups search only inside the datablock, so a tag with the same name
				// elsewhere in the received text is not picked up.
				var datablock = Utility.XMLExtract(httpReply.recvdata, "datablock");
				sessionid = Utility.XMLExtract(datablock, "sessionid");
				completed = Utility.XMLExtract(datablock, "completed");
				approved = Utility.XMLExtract(datablock, "approved");
				declinecount = Utility.XMLExtract(datablock, "declinecount");
				gateid = Utility.XMLExtract(datablock, "gateid");
				transtype = Utility.XMLExtract(datablock, "transtype");
				authcode = Utility.XMLExtract(datablock, "authcode");
				avsreply = Utility.XMLExtract(datablock, "avsreply");
				cvv2reply = Utility.XMLExtract(datablock, "cvv2reply");
				declinestr = Utility.XMLExtract(datablock, "declinestr");
				cardtype = Utility.XMLExtract(datablock, "cardtype");
				cardname = Utility.XMLExtract(datablock, "cardname");
				first6 = Utility.XMLExtract(datablock, "first6");
				last4 = Utility.XMLExtract(datablock, "last4");
				keyed = Utility.XMLExtract(datablock, "keyed");
				expmonth = Utility.XMLExtract(datablock, "expmonth");
				expyear = Utility.XMLExtract(datablock, "expyear");
				invoiceno = Utility.XMLExtract(datablock, "invoiceno");
				approvedamt = Utility.XMLExtract(datablock, "approvedamt");
				tip = Utility.XMLExtract(datablock, "tip");
				bal = Utility.XMLExtract(datablock, "bal");
				corporatecardindicator = Utility.XMLExtract(datablock, "corporatecardindicator");
				processor_token = Utility.XMLExtract(datablock, "processor_token");
				surcharge = Utility.XMLExtract(datablock, "surcharge");
				conveniencefee = Utility.XMLExtract(datablock, "conveniencefee");

				// Fills userfields from whatever remains in the datablock, skipping the names in
				// _tokensToSkip.
				Utility.XMLExtractAll(datablock, userfields, _tokensToSkip);
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				sessionid = "";
				completed = "";
				approved = "";
				declinecount = "";
				gateid = "";
				transtype = "";
				authcode = "";
				avsreply = "";
				cvv2reply = "";
				declinestr = "";
				cardtype = "";
				cardname = "";
				first6 = "";
				last4 = "";
				keyed = "";
				expmonth = "";
				expyear = "";
				approvedamt = "";
				tip = "";
				bal = "";
				invoiceno = "";
				corporatecardindicator = "";
				processor_token = "";
				surcharge = "";
				conveniencefee = "";
				// Clears the existing dictionary in place. Any reference a caller already holds
				// also sees it emptied.
				if (userfields != null) userfields.Clear();
				else userfields = new Dictionary<string, string>();
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// Holds the status and info text for one delivery channel of SendSession, either email or
		/// SMS.
		/// </summary>
		public class SendSessionResult
		{
			public string status = "";
			public string info = "";

			public SendSessionResult() => Clear();

			/// <summary>
			/// Takes the inner XML of email_result or sms_result. A missing block just gives
			/// whatever XMLExtract returns for absent tags.
			/// </summary>
			internal SendSessionResult(string xml)
			{
				status = Utility.XMLExtract(xml, "status");
				info = Utility.XMLExtract(xml, "info");
			}

			public void Clear()
			{
				status = "";
				info = "";
			}
		}


		/// <summary>
		/// Shared by SendSession and SendSessionWithAttachments. The per-channel outcome is held in
		/// two nested results.
		/// </summary>
		public class SendSessionReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			/// <summary>
			/// Both results stay null after the parameterless constructor and after a failed call.
			/// Callers must check for null before reading status or info.
			/// </summary>
			public SendSessionResult email_result;
			public SendSessionResult sms_result;
			public string senddata = "";
			public string recvdata = "";

			public SendSessionReply() => Clear();

			internal SendSessionReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";

				// A failure stops here, after the status fields are set, leaving email_result and
				// sms_result null.
				if (httpReply.response == null || httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) == -1)
					return;

				email_result = new SendSessionResult(Utility.XMLExtract(httpReply.recvdata, "email_result"));
				sms_result = new SendSessionResult(Utility.XMLExtract(httpReply.recvdata, "sms_result"));
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				// The null-conditional calls clear existing results but never create them.
				email_result?.Clear();
				sms_result?.Clear();
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// Holds one row from SearchSessions. clientid, siteid, priceid and gateid are ints, and
		/// every other field keeps the text as received.
		/// </summary>
		public class Session
		{
			public string sessionid = "";
			public string date = "";
			public string formid = "";
			public string formname = "";
			public int clientid = 0;
			public int siteid = 0;
			public string sitename = "";
			public int priceid = 0;
			public string transtype = "";
			public string first6 = "";
			public string last4 = "";
			public string approved = "";
			public string amount = "";
			public string approvedamt = "";
			public string reason = "";
			public int gateid = 0;
			public string authcode = "";
			public string avsreply = "";
			public string cvv2reply = "";
			public string cancelled = "";
			public string completed = "";
			public string processortoken = "";
			public string decline_count = "";
			public string template_flag = "";

			/// <summary>
			/// Repeats the field initialisers, so the default constructor gives the same empty or
			/// zero state.
			/// </summary>
			public Session()
			{
				sessionid = "";
				date = "";
				formid = "";
				formname = "";
				clientid = 0;
				siteid = 0;
				sitename = "";
				priceid = 0;
				transtype = "";
				first6 = "";
				last4 = "";
				approved = "";
				amount = "";
				approvedamt = "";
				reason = "";
				gateid = 0;
				authcode = "";
				avsreply = "";
				cvv2reply = "";
				cancelled = "";
				completed = "";
				processortoken = "";
				decline_count = "";
				template_flag = "";
			}

			/// <summary>
			/// Reads one Session element's inner XML. The four id fields use XMLExtractI, so their
			/// text is converted to int.
			/// </summary>
			internal Session(string xml)
			{
				sessionid = Utility.XMLExtract(xml, "sessionid");
				date = Utility.XMLExtract(xml, "date");
				formid = Utility.XMLExtract(xml, "formid");
				formname = Utility.XMLExtract(xml, "formname");
				clientid = Utility.XMLExtractI(xml, "clientid");
				siteid = Utility.XMLExtractI(xml, "siteid");
				sitename = Utility.XMLExtract(xml, "sitename");
				priceid = Utility.XMLExtractI(xml, "priceid");
				transtype = Utility.XMLExtract(xml, "transtype");
				first6 = Utility.XMLExtract(xml, "first6");
				last4 = Utility.XMLExtract(xml, "last4");
				approved = Utility.XMLExtract(xml, "approved");
				amount = Utility.XMLExtract(xml, "amount");
				approvedamt = Utility.XMLExtract(xml, "approvedamt");
				reason = Utility.XMLExtract(xml, "reason");
				gateid = Utility.XMLExtractI(xml, "gateid");
				authcode = Utility.XMLExtract(xml, "authcode");
				avsreply = Utility.XMLExtract(xml, "avsreply");
				cvv2reply = Utility.XMLExtract(xml, "cvv2reply");
				cancelled = Utility.XMLExtract(xml, "cancelled");
				completed = Utility.XMLExtract(xml, "completed");
				processortoken = Utility.XMLExtract(xml, "processortoken");
				decline_count = Utility.XMLExtract(xml, "decline_count");
				template_flag = Utility.XMLExtract(xml, "template_flag");
			}
		}


		/// <summary>
		/// Holds the status fields plus the list of sessions matched by a search.
		/// </summary>
		public class SearchSessionsReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public List<Session> sessions;
			public string senddata = "";
			public string recvdata = "";

			public SearchSessionsReply() => Clear();

			internal SearchSessionsReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
				// A failed call gets an empty list rather than null, so callers can iterate it
				// without checking.
				sessions = httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1
					? GetSessions(Utility.XMLExtract(httpReply.recvdata, "Sessions"))
					: new List<Session>();
			}

			/// <summary>
			/// Turns the inner XML of Sessions into Session objects, one per Session element, in
			/// document order.
			/// </summary>
			private static List<Session> GetSessions(string xml)
			{
				var sessions = new List<Session>();

				// Null or empty input returns an empty list before any parsing.
				if (string.IsNullOrEmpty(xml))
					return sessions;

				// Any exception during parsing is swallowed. The sessions already added are kept,
				// so a fault partway through returns a partial list.
				try
				{
					foreach (var sSession in Utility.GetXmlTagValues(xml, "Session"))
						sessions.Add(new Session(sSession));
				}
				catch { }

				return sessions;
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				if (sessions != null) sessions.Clear();
				else sessions = new List<Session>();
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// datablock keeps the raw inner text of the returned datablock on success, without further
		/// parsing.
		/// </summary>
		public class CancelSessionReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public string datablock = "";
			public string senddata = "";
			public string recvdata = "";

			public CancelSessionReply() => Clear();

			internal CancelSessionReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
				// Reads from httpReply.recvdata, so datablock is filled even when debug is off and
				// recvdata is blank.
				datablock = httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1
					? Utility.XMLExtract(httpReply.recvdata, "datablock")
					: "";
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				datablock = "";
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// Has the same shape as CancelSessionReply. datablock holds the unparsed inner text on
		/// success.
		/// </summary>
		public class DestroySessionReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public string datablock = "";
			public string senddata = "";
			public string recvdata = "";

			public DestroySessionReply() => Clear();

			internal DestroySessionReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
				datablock = httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1
					? Utility.XMLExtract(httpReply.recvdata, "datablock")
					: "";
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				datablock = "";
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// fields maps each returned field name to its value.
		/// </summary>
		public class GetSessionFieldsReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public Dictionary<string, string> fields;
			public string senddata = "";
			public string recvdata = "";

			public GetSessionFieldsReply() => Clear();

			internal GetSessionFieldsReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
				// A failed call yields an empty dictionary rather than null.
				fields = httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1
					? GetFields(Utility.XMLExtract(httpReply.recvdata, "Fields"))
					: new Dictionary<string, string>();
			}

			/// <summary>
			/// Flattens each Field element into one entry, keyed by its fieldname text, with its
			/// fieldvalue text as the value.
			/// </summary>
			private static Dictionary<string, string> GetFields(string xml)
			{
				var fields = new Dictionary<string, string>();

				if (string.IsNullOrEmpty(xml))
					return fields;

				try
				{
					// The indexer assignment means a repeated fieldname keeps the last value seen.
					// For example, two "x" fields with "1" then "2" leave x = "2".
					foreach (var sField in Utility.GetXmlTagValues(xml, "Field"))
						fields[Utility.XMLExtract(sField, "fieldname")] = Utility.XMLExtract(sField, "fieldvalue");
				}
				catch { }

				return fields;
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				// This replaces the dictionary rather than clearing it, so a dictionary previously
				// handed out keeps its contents.
				fields = new Dictionary<string, string>();
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// sessionid holds the identifier the server returns when a spawn succeeds, and stays empty
		/// otherwise.
		/// </summary>
		public class SpawnSessionReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public string sessionid = "";
			public string senddata = "";
			public string recvdata = "";

			public SpawnSessionReply() => Clear();

			internal SpawnSessionReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
				sessionid = httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1
					? Utility.XMLExtract(httpReply.recvdata, "sessionid")
					: "";
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				sessionid = "";
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// Holds the list of forms available to the requested clientid.
		/// </summary>
		public class GetSessionFormsListReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public List<SessionForm> sessionforms;
			public string senddata = "";
			public string recvdata = "";

			public GetSessionFormsListReply() => Clear();

			internal GetSessionFormsListReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
				sessionforms = httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1
					? GetSessionForms(Utility.XMLExtract(httpReply.recvdata, "Forms"))
					: new List<SessionForm>();
			}

			/// <summary>
			/// Parses each Form element under Forms into a SessionForm. Any exception is swallowed
			/// and the forms collected so far are returned.
			/// </summary>
			private static List<SessionForm> GetSessionForms(string xml)
			{
				var sessionforms = new List<SessionForm>();

				try
				{
					foreach (var s in Utility.GetXmlTagValues(xml, "Form"))
						sessionforms.Add(new SessionForm(s));
				}
				catch { }

				return sessionforms;
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				if (sessionforms != null) sessionforms.Clear();
				else sessionforms = new List<SessionForm>();
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// formid and clientid are ints, converted through XMLExtractI when parsed.
		/// </summary>
		public class SessionForm
		{
			public int formid = 0;
			public string formname = "";
			public int clientid = 0;

			public SessionForm()
			{
				formid = 0;
				formname = "";
				clientid = 0;
			}

			internal SessionForm(string xml)
			{
				formid = Utility.XMLExtractI(xml, "formid");
				formname = Utility.XMLExtract(xml, "formname");
				clientid = Utility.XMLExtractI(xml, "clientid");
			}
		}


		/// <summary>
		/// Holds the field definitions of one form, in the order the server returns them.
		/// </summary>
		public class GetFormFieldDefinitionsReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public List<FormField> formfields;
			public string senddata = "";
			public string recvdata = "";

			public GetFormFieldDefinitionsReply() => Clear();

			internal GetFormFieldDefinitionsReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
				formfields = httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1
					? GetFormFields(Utility.XMLExtract(httpReply.recvdata, "FormFields"))
					: new List<FormField>();
			}

			/// <summary>
			/// Turns each FormField element into a FormField object. An exception ends parsing
			/// quietly and keeps the entries already added.
			/// </summary>
			private static List<FormField> GetFormFields(string xml)
			{
				var formfields = new List<FormField>();

				try
				{
					foreach (var sFormField in Utility.GetXmlTagValues(xml, "FormField"))
						formfields.Add(new FormField(sFormField));
				}
				catch { }

				return formfields;
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				if (formfields != null) formfields.Clear();
				else formfields = new List<FormField>();
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// Describes one form field definition. Flags are bools converted through XMLExtractBool,
		/// counts and sizes are ints, and the rest are strings.
		/// </summary>
		public class FormField
		{
			public int fieldid = 0;
			public int formid = 0;
			public string field_name = "";
			public bool alive = false;
			public string data_type = "";
			/// <summary>
			/// required defaults to "N" and createsession_display to "A" only for objects built
			/// without XML.
			/// </summary>
			public string required = "N";
			public string prompt_text = "";
			public string html_type = "";
			public string style = "";
			public string classname = "";
			public string hint_text = "";
			public string tooltips = "";
			public string description = "";
			public int display_rows = 0;
			public int display_size = 0;
			public int maxlen = 0;
			public string value_list = "";
			public string default_value = "";
			public bool case_sensitive = false;
			public bool disabled = false;
			public int group_type = 0;
			public int display_order = 0;
			public bool paymentgateway = false;
			public bool callback = false;
			public bool postback = false;
			public bool redirect = false;
			public bool receipt = false;
			public string taldeto_fieldname = "";
			public string html_script = "";
			public string validation = "";
			public string match_fieldname = "";
			public string threeds_fieldname = "";
			public bool threeds_enabled = false;
			public bool ufc_enabled = false;
			public string ufc_fieldname = "";
			public string ufc_company_fieldname = "";
			public string ufc_shipto_fieldname = "";
			public string createsession_display = "A";

			public FormField()
			{
				fieldid = 0;
				formid = 0;
				field_name = "";
				data_type = "";
				required = "N";
				prompt_text = "";
				html_type = "";
				style = "";
				classname = "";
				hint_text = "";
				tooltips = "";
				description = "";
				display_rows = 0;
				display_size = 0;
				maxlen = 0;
				value_list = "";
				default_value = "";
				case_sensitive = false;
				disabled = false;
				group_type = 0;
				display_order = 0;
				paymentgateway = false;
				callback = false;
				postback = false;
				redirect = false;
				receipt = false;
				taldeto_fieldname = "";
				html_script = "";
				validation = "";
				match_fieldname = "";
				threeds_fieldname = "";
				threeds_enabled = false;
				ufc_enabled = false;
				ufc_fieldname = "";
				ufc_company_fieldname = "";
				ufc_shipto_fieldname = "";
				createsession_display = "A";
			}

			/// <summary>
			/// Field initialisers run before this body, so the "N" and "A" defaults are overwritten
			/// with whatever XMLExtract returns for those tags.
			/// </summary>
			internal FormField(string xml)
			{
				// The tag names are passed exactly as spelled. FieldID and FormID are capitalised
				// while the others are lower case.
				fieldid = Utility.XMLExtractI(xml, "FieldID");
				formid = Utility.XMLExtractI(xml, "FormID");
				field_name = Utility.XMLExtract(xml, "field_name");
				alive = Utility.XMLExtractBool(xml, "alive");
				data_type = Utility.XMLExtract(xml, "data_type");
				required = Utility.XMLExtract(xml, "required");
				prompt_text = Utility.XMLExtract(xml, "prompt_text");
				html_type = Utility.XMLExtract(xml, "html_type");
				style = Utility.XMLExtract(xml, "style");
				classname = Utility.XMLExtract(xml, "classname");
				hint_text = Utility.XMLExtract(xml, "hint_text");
				tooltips = Utility.XMLExtract(xml, "tooltips");
				description = Utility.XMLExtract(xml, "description");
				display_rows = Utility.XMLExtractI(xml, "display_rows");
				display_size = Utility.XMLExtractI(xml, "display_size");
				maxlen = Utility.XMLExtractI(xml, "maxlen");
				value_list = Utility.XMLExtract(xml, "value_list");
				default_value = Utility.XMLExtract(xml, "default_value");
				case_sensitive = Utility.XMLExtractBool(xml, "case_sensitive");
				disabled = Utility.XMLExtractBool(xml, "disabled");
				group_type = Utility.XMLExtractI(xml, "group_type");
				display_order = Utility.XMLExtractI(xml, "display_order");
				paymentgateway = Utility.XMLExtractBool(xml, "paymentgateway");
				callback = Utility.XMLExtractBool(xml, "callback");
				postback = Utility.XMLExtractBool(xml, "postback");
				redirect = Utility.XMLExtractBool(xml, "redirect");
				receipt = Utility.XMLExtractBool(xml, "receipt");
				taldeto_fieldname = Utility.XMLExtract(xml, "taldeto_fieldname");
				html_script = Utility.XMLExtract(xml, "html_script");
				validation = Utility.XMLExtract(xml, "validation");
				match_fieldname = Utility.XMLExtract(xml, "match_fieldname");
				threeds_fieldname = Utility.XMLExtract(xml, "threeds_fieldname");
				threeds_enabled = Utility.XMLExtractBool(xml, "threeds_enabled");
				ufc_enabled = Utility.XMLExtractBool(xml, "ufc_enabled");
				ufc_fieldname = Utility.XMLExtract(xml, "ufc_fieldname");
				ufc_company_fieldname = Utility.XMLExtract(xml, "ufc_company_fieldname");
				ufc_shipto_fieldname = Utility.XMLExtract(xml, "ufc_shipto_fieldname");
				createsession_display = Utility.XMLExtract(xml, "createsession_display");
			}
		}


		/// <summary>
		/// Holds one entry of the state list: an abbreviation and a name.
		/// </summary>
		public class FormState
		{
			public string abbr = "";
			public string state = "";

			public FormState()
			{
				abbr = "";
				state = "";
			}

			/// <summary>
			/// abbr comes from the ABBR tag. state is read from a State tag with two extra flags
			/// that differ from the default extraction.
			/// </summary>
			internal FormState(string xml)
			{
				abbr = Utility.XMLExtract(xml, "ABBR");
				state = Utility.XMLExtract(xml, "State", false, true);
			}
		}


		/// <summary>
		/// Holds the status fields plus the parsed state list.
		/// </summary>
		public class GetSessionFormFieldStateListReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public List<FormState> states;
			public string senddata = "";
			public string recvdata = "";

			public GetSessionFormFieldStateListReply() => Clear();

			internal GetSessionFormFieldStateListReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
				states = httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1
					? GetFormStates(Utility.XMLExtract(httpReply.recvdata, "States"))
					: new List<FormState>();
			}

			/// <summary>
			/// Unlike the other list parsers, this one splits the input with XMLExtractMulti on the
			/// State tag. Each piece is handed to FormState, and exceptions keep the partial list.
			/// </summary>
			private static List<FormState> GetFormStates(string xml)
			{
				var states = new List<FormState>();

				try
				{
					foreach (var s in Utility.XMLExtractMulti(xml, "State", true))
						states.Add(new FormState(s));
				}
				catch { }

				return states;
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				if (states != null) states.Clear();
				else states = new List<FormState>();
				states.Clear();
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// Holds one country entry, with its name and three code forms as returned.
		/// </summary>
		public class FormCountry
		{
			public string countryname = "";
			public string ccode = "";
			public string ccode3 = "";
			public string isocode = "";

			public FormCountry()
			{
				countryname = "";
				ccode = "";
				ccode3 = "";
				isocode = "";
			}

			/// <summary>
			/// Tag names are matched exactly as written here, in mixed case.
			/// </summary>
			internal FormCountry(string xml)
			{
				countryname = Utility.XMLExtract(xml, "CountryName");
				ccode = Utility.XMLExtract(xml, "CCode");
				ccode3 = Utility.XMLExtract(xml, "CCode3");
				isocode = Utility.XMLExtract(xml, "IsoCode");
			}
		}


		/// <summary>
		/// Holds the status fields plus the parsed country list.
		/// </summary>
		public class GetSessionFormFieldCountryListReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public List<FormCountry> countries;
			public string senddata = "";
			public string recvdata = "";

			public GetSessionFormFieldCountryListReply() => Clear();

			internal GetSessionFormFieldCountryListReply(HttpPostReply httpReply, bool isDebug)
			{
				response = httpReply.response;
				responsecode = httpReply.responsecode;
				description = httpReply.description;
				responseurl = httpReply.responseurl;
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
				countries = httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1
					? GetFormCountries(Utility.XMLExtract(httpReply.recvdata, "Countries"))
					: new List<FormCountry>();
			}

			/// <summary>
			/// Parses each Country element under Countries. Any exception stops the loop and
			/// returns the countries gathered so far.
			/// </summary>
			private static List<FormCountry> GetFormCountries(string xml)
			{
				var countries = new List<FormCountry>();

				try
				{
					foreach (var s in Utility.GetXmlTagValues(xml, "Country"))
						countries.Add(new FormCountry(s));
				}
				catch { }

				return countries;
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				if (countries != null) countries.Clear();
				else countries = new List<FormCountry>();
				senddata = "";
				recvdata = "";
			}
		}


		/// <summary>
		/// sessionid is an int here, unlike the string sessionid of the other reply types.
		/// </summary>
		public class SetSessionTemplateFlagReply
		{
			public string response = "";
			public string responsecode = "";
			public string description = "";
			public string responseurl = "";
			public int sessionid = 0;
			public string senddata = "";
			public string recvdata = "";

			public SetSessionTemplateFlagReply() => Clear();

			/// <summary>
			/// Every field is parsed from the received text, whether or not it contains "Success".
			/// If those tags are absent, response and the other fields take XMLExtract's result for
			/// a missing tag instead of the HttpPostReply values.
			/// </summary>
			internal SetSessionTemplateFlagReply(HttpPostReply httpReply, bool isDebug)
			{
				var xml = httpReply.recvdata;
				response = Utility.XMLExtract(xml, "response");
				responsecode = Utility.XMLExtract(xml, "responsecode");
				description = Utility.XMLExtract(xml, "description");
				responseurl = Utility.XMLExtract(xml, "responseurl");
				// The returned sessionid text is converted to int through XMLExtractI.
				sessionid = Utility.XMLExtractI(xml, "sessionid");
				senddata = isDebug ? httpReply.senddata : "";
				recvdata = isDebug ? httpReply.recvdata : "";
			}

			public void Clear()
			{
				response = "";
				responsecode = "";
				description = "";
				responseurl = "";
				sessionid = 0;
				senddata = "";
				recvdata = "";
			}
		}
	}
}
