/*
 * Calls a reporting web service and turns its replies into typed objects. Each report has three
 * entry points. A blocking wrapper runs the async call to completion. One async overload posts to
 * statsURL plus a fixed service path through the library's Http helper, using the configured
 * Proxy. Another async overload posts the same path through a caller-supplied HttpClient whose
 * BaseAddress must be set. Every call serializes a request object into a form-urlencoded body,
 * wraps the raw result in an HttpPostReply, and passes it to a reply class; that class copies the
 * status fields and parses records only when the response text contains "Success". statsURL, Proxy
 * and debug live on the TaldeTo held in Parent, which is created on first use, while
 * AddVersionHeader stays on this object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;

using System.Threading.Tasks;

namespace TaldeTo
{
    public class Reports
    {
		/// <summary>
		/// Service paths. Each is appended to statsURL or resolved against an HttpClient
		/// BaseAddress. They start with "/", so joining them to a statsURL that has no trailing
		/// slash gives exactly one separator. With HttpClient, standard Uri resolution of a rooted
		/// path keeps only the scheme, host and port of BaseAddress and drops any path it had.
		/// </summary>
		const string GET_BATCH_HISTORY_BASE_URL             = "/wswebservices/reports.asmx/GetBatchHistory2";
		const string GET_SETTLED_BATCH_HISTORY_BASE_URL     = "/wswebservices/reports.asmx/GetSettledBatchHistory";
		const string GET_DAILY_SUMMARY_BASE_URL             = "/wswebservices/reports.asmx/GetDailySummary";
		const string GET_BATCH_SUMMARY_BASE_URL             = "/wswebservices/reports.asmx/GetBatchSummary2";
		const string SEARCH_TRANSACTIONS_BASE_URL           = "/wswebservices/reports.asmx/SearchTransactions6";
		const string GET_CUSTOMER_TRANSACTIONS_BASE_URL     = "/wswebservices/reports.asmx/GetCustomerTransactions";
		const string GET_EXPIRATION_DATE_BASE_URL           = "/wswebservices/reports.asmx/GetExpirationDate";
		const string GET_TRANSACTION_DETAILS_BASE_URL       = "/wswebservices/reports.asmx/GetTransactionDetails4";
		const string GET_OPEN_AUTHS_BASE_URL                = "/wswebservices/reports.asmx/GetOpenAuths2";
		const string GET_CLOSED_BATCH_TRANSACTIONS_BASE_URL = "/wswebservices/reports.asmx/GetClosedBatchTransactions2";
		const string GET_OPEN_BATCH_BASE_URL                = "/wswebservices/reports.asmx/GetOpenBatch2";
		const string GET_CLERK_SUMMARY_BASE_URL             = "/wswebservices/reports.asmx/GetClerkSummary";
		const string GET_CLERK_SUMMARY_DETAILS_BASE_URL     = "/wswebservices/reports.asmx/GetClerkSummaryDetails";


		/// <summary>
		/// Optional back-reference. When it is null, the first read or write of transURL, statsURL,
		/// Proxy, UsePreconfigProxy or debug creates a fresh TaldeTo here, and later settings go to
		/// that instance. Assign Parent before touching those properties, or the values set earlier
		/// stay on the discarded instance.
		/// </summary>
		public TaldeTo Parent; // Set this when in TaldeTo
		/// <summary>
		/// Delegates to Parent, so every Reports object sharing one Parent sees the same value.
		/// Even a read creates Parent when it is null, so a getter call alone can fix which TaldeTo
		/// later settings go to.
		/// </summary>
		public string transURL
		{
			get
			{
				if(Parent == null) Parent = new TaldeTo();
				return Parent.transURL;
			}
			set
			{
				if(Parent == null) Parent = new TaldeTo();
				Parent.transURL = value;
			}
		}
		/// <summary>
		/// This is the root that every statsURL-based async overload checks and then prefixes to
		/// its service path. A null, empty or whitespace value makes those calls return a locally
		/// built Fail reply without sending anything.
		/// </summary>
		public string statsURL
		{
			get
			{
				if(Parent == null) Parent = new TaldeTo();
				return Parent.statsURL;
			}
			set
			{
				if(Parent == null) Parent = new TaldeTo();
				Parent.statsURL = value;
			}
		}
		/// <summary>
		/// If dealing with a proxy server you can define it here
		/// </summary>
		public System.Net.IWebProxy Proxy
		{
			// Only the overloads that build their own Http from statsURL read Proxy. The
			// HttpClient overloads pass null to Http and never touch this property.
			get
			{
				if(Parent == null) Parent = new TaldeTo();
				return Parent.Proxy;
			}
			set
			{
				if(Parent == null) Parent = new TaldeTo();
				Parent.Proxy = value;
			}
		}
		public bool UsePreconfigProxy
        {
			get
			{
				if (Parent == null) Parent = new TaldeTo();
				return Parent.UsePreconfigProxy;
			}
			set
			{
				if(Parent == null) Parent = new TaldeTo();
				Parent.UsePreconfigProxy = value;
			}
		}
		/// <summary>
		/// Enable debug information if set to true
		/// </summary>
		public bool debug{ get{ if(Parent == null) Parent = new TaldeTo(); return Parent.debug; }set{ if(Parent == null) Parent = new TaldeTo(); Parent.debug = value; } }
		/// <summary>
		/// Whether send a custom header to identify OS and BCL version, by default is on. It's recommended to let this header.
		/// </summary>
		public bool AddVersionHeader { get; set; } = true;
        /// <summary>
        /// Leaves Parent null. Parent is created later by the first access to a delegated property.
        /// Every statsURL-based call makes such an access by reading statsURL, and every call that
        /// gets as far as building its reply does so by reading debug.
        /// </summary>
        public Reports()
		{
		}
		/// <summary>
		/// Setting debug here already creates a fresh Parent. If Parent is assigned afterwards,
		/// that assignment replaces it and this Debug value is lost unless it is set again.
		/// </summary>
		public Reports(bool Debug)
		{
			debug = Debug;
		}
		/// <summary>
		/// Both assignments land on the same Parent: the first setter creates it and the second
		/// finds it already there.
		/// </summary>
		public Reports(string transUrl,string statsUrl)
		{
			transURL = transUrl;
			statsURL = statsUrl;
		}
		/// <summary>
		/// Same as the two-URL form, then debug is stored on that same Parent as well.
		/// </summary>
		public Reports(string transUrl,string statsUrl,bool Debug)
		{
			transURL = transUrl;
			statsURL = statsUrl;
			debug = Debug;
		}
		/// <summary>
		/// Shares every delegated setting with the given TaldeTo. Passing null leaves the lazy
		/// creation on first use in place.
		/// </summary>
		public Reports(TaldeTo parent)
		{
			Parent = parent;
		}


		/// <summary>
		/// This API Reports function is useful in finding all transactions within a batch id from a specific date range. 
		/// These batches can be used to submit a closebatch or track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetBatchHistoryReply GetBatchHistory(GetBatchHistoryRequest request,int timeout=60)
		{
			// Blocks until the statsURL-based async overload finishes, so it has the same
			// preconditions and the same local Fail reply when statsURL is unset. No blocking form
			// of the HttpClient overload is offered.
			return AsyncTask.RunSync(() => GetBatchHistoryAsync(request,timeout));
		}
		/// <summary>
		/// This API Reports function is useful in finding all transactions within a batch id from a specific date range. 
		/// These batches can be used to submit a closebatch or track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetBatchHistoryReply> GetBatchHistoryAsync(GetBatchHistoryRequest request,int timeout=60)
		{
			// Reading statsURL may create Parent. The object initializer runs after the
			// parameterless constructor, which calls Clear, so the Fail reply carries an empty
			// batches list rather than null.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetBatchHistoryReply{response="Fail",responsecode="1",description="statsURL is not set."};


			// Plain string concatenation. A statsURL that already ends in "/" gives two slashes
			// before wswebservices, because the path constant also starts with one.
			string url = statsURL + GET_BATCH_HISTORY_BASE_URL;

			// The Uri constructor throws UriFormatException for a relative or malformed string. An
			// invalid statsURL therefore surfaces as an exception thrown before sending, not as a
			// Fail reply.
			Http http = new Http(Proxy,new Uri(url));
			// A new Http is made per call, so the flag has to be copied each time; otherwise
			// AddVersionHeader would not reach this request.
			http.AddVersionHeader = AddVersionHeader;
			// The body is built once and kept in hpb, so the exact text sent can also be recorded
			// in the HttpPostReply below.
			string hpb  = request.Serialize();
			// A timeout of 0 becomes 60, and any other value, negative ones included, is passed
			// unchanged. ConfigureAwait(false) lets the rest of the method continue without
			// returning to the caller's synchronization context.
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			// Bundles the url and body with the raw response, so the reply class gets the status
			// fields and the sent and received text from one object.
			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// debug only decides whether senddata and recvdata are copied into the returned
			// object. The records are parsed from the received data either way.
			return new GetBatchHistoryReply(reply,debug);
		}
		/// <summary>
		/// This API Reports function is useful in finding all transactions within a batch id from a specific date range. 
		/// These batches can be used to submit a closebatch or track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetBatchHistoryReply> GetBatchHistoryAsync(System.Net.Http.HttpClient httpClient,GetBatchHistoryRequest request,int timeout=60)
		{
			// Only BaseAddress is checked. A null httpClient throws NullReferenceException on this
			// line rather than producing a Fail reply.
			if(httpClient.BaseAddress==null)
				return new GetBatchHistoryReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			// No proxy and no URI are given. Connection settings come from the supplied
			// HttpClient, and the Proxy property is not read on this path.
			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// The relative path, not a full URL, is handed over together with the client. The same
			// timeout rule applies as in the statsURL overload: 0 becomes 60.
			Http.IResponse res = await http.PostAsync(httpClient,GET_BATCH_HISTORY_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			// The full address is rebuilt only for the reply record. For example, a BaseAddress
			// ending in /app/ still yields /wswebservices/reports.asmx/GetBatchHistory2 at the
			// host root, because the path is rooted.
			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_BATCH_HISTORY_BASE_URL).ToString(),hpb,res,false);
			
			// Parsing matches the statsURL overload: BatchRecord items are read from the Batches
			// element only when the response contains Success.
			return new GetBatchHistoryReply(reply,debug);
		}


		/// <summary>
		/// Can be used to submit a closebatch request for settlement and deposit verification.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetSettledBatchHistoryReply GetSettledBatchHistory(GetSettledBatchHistoryRequest request,int timeout=60)
		{
			// Blocking form of the statsURL overload below; it shares that overload's
			// unset-statsURL Fail reply and exceptions.
			return AsyncTask.RunSync(() => GetSettledBatchHistoryAsync(request,timeout));
		}
		/// <summary>
		/// Can be used to submit a closebatch request for settlement and deposit verification.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetSettledBatchHistoryReply> GetSettledBatchHistoryAsync(GetSettledBatchHistoryRequest request,int timeout=60)
		{
			// Same precondition as the other statsURL overloads; the Fail reply's settledbatches
			// list is empty because Clear runs before the initializer.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetSettledBatchHistoryReply{response="Fail",responsecode="1",description="statsURL is not set."};


			// The service path is fixed for this report. Only statsURL varies between
			// environments.
			string url = statsURL + GET_SETTLED_BATCH_HISTORY_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			// Besides the credentials and date range, the body carries previousbatchid as a plain
			// integer; see GetSettledBatchHistoryRequest.Serialize.
			string hpb  = request.Serialize();
			// Timeout rule as elsewhere: an explicit 0 still waits 60 seconds.
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// GetSettledBatchHistoryReply reads SettledBatchRecord items from the SettledBatches
			// element, and only when the response contains Success.
			return new GetSettledBatchHistoryReply(reply,debug);
		}
		/// <summary>
		/// Can be used to submit a closebatch request for settlement and deposit verification.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetSettledBatchHistoryReply> GetSettledBatchHistoryAsync(System.Net.Http.HttpClient httpClient,GetSettledBatchHistoryRequest request,int timeout=60)
		{
			// Every HttpClient overload has the same precondition: a missing BaseAddress returns
			// responsecode "1" built locally, with nothing sent.
			if(httpClient.BaseAddress==null)
				return new GetSettledBatchHistoryReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// Posts the relative path through the caller's client. Reports' own Proxy is ignored
			// here.
			Http.IResponse res = await http.PostAsync(httpClient,GET_SETTLED_BATCH_HISTORY_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			// The recorded URL comes from resolving the rooted path against BaseAddress, so any
			// path segment on the base is not part of it.
			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_SETTLED_BATCH_HISTORY_BASE_URL).ToString(),hpb,res,false);
			
			return new GetSettledBatchHistoryReply(reply,debug);
		}


		/// <summary>
		/// The API provides consolidated Non Settled and settled batch data for a user-specified timeframe.
		/// Great for quick daily figures and recent transactions that have not yet been processed.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetDailySummaryReply GetDailySummary(GetDailySummaryRequest request,int timeout=60)
		{
			// Blocks on the statsURL-based async overload with the same request and timeout.
			return AsyncTask.RunSync(() => GetDailySummaryAsync(request,timeout));
		}
		/// <summary>
		/// The API provides consolidated Non Settled and settled batch data for a user-specified timeframe.
		/// Great for quick daily figures and recent transactions that have not yet been processed.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetDailySummaryReply> GetDailySummaryAsync(GetDailySummaryRequest request,int timeout=60)
		{
			// Whitespace-only counts as unset, as it does for every statsURL check in this class.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetDailySummaryReply{response="Fail",responsecode="1",description="statsURL is not set."};


			// Concatenated as text, with no Uri combining. The Uri built on the next line is what
			// rejects a malformed result.
			string url = statsURL + GET_DAILY_SUMMARY_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			// metabankid, bankid, clientid and siteid are appended as raw integers. Only the
			// string fields are URL-encoded.
			string hpb  = request.Serialize();
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// Unlike the list reports, this reply copies fourteen summary values as strings. All
			// of them are empty when the response lacks Success.
			return new GetDailySummaryReply(reply,debug);
		}
		/// <summary>
		/// The API provides consolidated Non Settled and settled batch data for a user-specified timeframe.
		/// Great for quick daily figures and recent transactions that have not yet been processed.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetDailySummaryReply> GetDailySummaryAsync(System.Net.Http.HttpClient httpClient,GetDailySummaryRequest request,int timeout=60)
		{
			// The HttpClient variant returns its own local Fail reply when BaseAddress is null.
			if(httpClient.BaseAddress==null)
				return new GetDailySummaryReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			Http.IResponse res = await http.PostAsync(httpClient,GET_DAILY_SUMMARY_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			// responseurl on the result is this resolved string, even though the request itself
			// went through the client with the relative path.
			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_DAILY_SUMMARY_BASE_URL).ToString(),hpb,res,false);
			
			// Same debug rule: the raw exchange is kept only when debug is true. Reading debug can
			// create Parent.
			return new GetDailySummaryReply(reply,debug);
		}


		/// <summary>
		/// This API Reports function is useful in finding all batch information from a specific date range.
		/// Can be used to track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetBatchSummaryReply GetBatchSummary(GetBatchSummaryRequest request,int timeout=60)
		{
			// Blocks on the statsURL-based overload. It has the same timeout default of 60
			// seconds.
			return AsyncTask.RunSync(() => GetBatchSummaryAsync(request,timeout));
		}
		/// <summary>
		/// This API Reports function is useful in finding all batch information from a specific date range.
		/// Can be used to track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetBatchSummaryReply> GetBatchSummaryAsync(GetBatchSummaryRequest request,int timeout=60)
		{
			// Missing statsURL gives a reply whose batches, recordcount and amount are empty
			// strings from Clear.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetBatchSummaryReply{response="Fail",responsecode="1",description="statsURL is not set."};


			string url = statsURL + GET_BATCH_SUMMARY_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			// The body is identical in shape to GetBatchHistoryRequest: credentials, siteid,
			// startdate and enddate.
			string hpb  = request.Serialize();
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// GetBatchSummaryReply keeps batches as raw extracted text, not parsed records.
			return new GetBatchSummaryReply(reply,debug);
		}
		/// <summary>
		/// This API Reports function is useful in finding all batch information from a specific date range.
		/// Can be used to track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetBatchSummaryReply> GetBatchSummaryAsync(System.Net.Http.HttpClient httpClient,GetBatchSummaryRequest request,int timeout=60)
		{
			// The HttpClient precondition is the same; a null client throws rather than returning
			// a reply.
			if(httpClient.BaseAddress==null)
				return new GetBatchSummaryReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// Uses the same service path constant as the statsURL overload, so both variants reach
			// GetBatchSummary2.
			Http.IResponse res = await http.PostAsync(httpClient,GET_BATCH_SUMMARY_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_BATCH_SUMMARY_BASE_URL).ToString(),hpb,res,false);
			
			// On Success the summary strings are extracted from the full received text.
			return new GetBatchSummaryReply(reply,debug);
		}


		/// <summary>
		/// This API Reports function is useful in finding all transactions within a search criteria from a specific date range.
		/// Can be used to find and locate specific transactions in an account.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public SearchTransactionsReply SearchTransactions(SearchTransactionsRequest request,int timeout=60)
		{
			// Blocks on the statsURL-based search overload.
			return AsyncTask.RunSync(() => SearchTransactionsAsync(request,timeout));
		}
		/// <summary>
		/// This API Reports function is useful in finding all transactions within a search criteria from a specific date range.
		/// Can be used to find and locate specific transactions in an account.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<SearchTransactionsReply> SearchTransactionsAsync(SearchTransactionsRequest request,int timeout=60)
		{
			// The local Fail reply starts from Clear, so transactions is an empty list and
			// recordcount is empty.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new SearchTransactionsReply{response="Fail",responsecode="1",description="statsURL is not set."};


			// The SearchTransactions6 path is the only place this endpoint is named; both
			// overloads share it.
			string url = statsURL + SEARCH_TRANSACTIONS_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			// The body mixes plain form fields with a searchxml field that holds a whole
			// URL-encoded XML document; see SearchTransactionsRequest.Serialize.
			string hpb  = request.Serialize();
			// The content type matches the encoding Serialize produces, including the nested
			// searchxml value.
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// recordcount is set only on Success. Otherwise it stays null, because this
			// constructor never calls Clear.
			return new SearchTransactionsReply(reply,debug);
		}
		/// <summary>
		/// This API Reports function is useful in finding all transactions within a search criteria from a specific date range.
		/// Can be used to find and locate specific transactions in an account.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<SearchTransactionsReply> SearchTransactionsAsync(System.Net.Http.HttpClient httpClient,SearchTransactionsRequest request,int timeout=60)
		{
			// An unset BaseAddress ends the call before any serialization happens.
			if(httpClient.BaseAddress==null)
				return new SearchTransactionsReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// The client overload posts the same serialized body as the statsURL overload.
			Http.IResponse res = await http.PostAsync(httpClient,SEARCH_TRANSACTIONS_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,SEARCH_TRANSACTIONS_BASE_URL).ToString(),hpb,res,false);
			
			// Transaction items are parsed from the Transactions element. recordcount is taken
			// from anywhere in the received text.
			return new SearchTransactionsReply(reply,debug);
		}

		/// <summary>
		/// This API Reports function is useful in finding all transctions made by a customer.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetCustomerTransactionsReply GetCustomerTransactions(GetCustomerTransactionsRequest request,int timeout=60)
		{
			// Blocks on the statsURL-based overload of the customer report.
			return AsyncTask.RunSync(() => GetCustomerTransactionsAsync(request,timeout));
		}
		/// <summary>
		/// This API Reports function is useful in finding all transctions made by a customer.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetCustomerTransactionsReply> GetCustomerTransactionsAsync(GetCustomerTransactionsRequest request,int timeout=60)
		{
			// Missing statsURL gives an empty transactions list and an empty recordcount through
			// Clear.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetCustomerTransactionsReply{response="Fail",responsecode="1",description="statsURL is not set."};


			string url = statsURL + GET_CUSTOMER_TRANSACTIONS_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			// Field names in this body are PascalCase, and the booleans come out as True or False
			// through bool.ToString.
			string hpb  = request.Serialize();
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// Parsing is identical to SearchTransactionsReply: Transaction tags under
			// Transactions, plus recordcount, only on Success.
			return new GetCustomerTransactionsReply(reply,debug);
		}
		/// <summary>
		/// This API Reports function is useful in finding all transctions made by a customer.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetCustomerTransactionsReply> GetCustomerTransactionsAsync(System.Net.Http.HttpClient httpClient,GetCustomerTransactionsRequest request,int timeout=60)
		{
			if(httpClient.BaseAddress==null)
				return new GetCustomerTransactionsReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// The same body and path go through the caller's HttpClient instead of a
			// proxy-configured Http.
			Http.IResponse res = await http.PostAsync(httpClient,GET_CUSTOMER_TRANSACTIONS_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_CUSTOMER_TRANSACTIONS_BASE_URL).ToString(),hpb,res,false);
			
			// When the response lacks Success, transactions is a new empty list and recordcount
			// stays null.
			return new GetCustomerTransactionsReply(reply,debug);
		}


		/// <summary>
		/// This API Reports function is useful in finding the expiration date of a Tokenized card in the system.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetExpirationDateReply GetExpirationDate(GetExpirationDateRequest request,int timeout=60)
		{
			// Blocks on the statsURL-based overload of the expiration lookup.
			return AsyncTask.RunSync(() => GetExpirationDateAsync(request,timeout));
		}
		/// <summary>
		/// This API Reports function is useful in finding the expiration date of a Tokenized card in the system.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetExpirationDateReply> GetExpirationDateAsync(GetExpirationDateRequest request,int timeout=60)
		{
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetExpirationDateReply{response="Fail",responsecode="1",description="statsURL is not set."};


			// The same concatenation as the other reports; only the path constant differs.
			string url = statsURL + GET_EXPIRATION_DATE_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			// The body is just the credentials plus gateid, with gateid as a raw integer.
			string hpb  = request.Serialize();
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// expdate is a single extracted string, left empty when the response lacks Success.
			return new GetExpirationDateReply(reply,debug);
		}
		/// <summary>
		/// This API Reports function is useful in finding the expiration date of a Tokenized card in the system.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetExpirationDateReply> GetExpirationDateAsync(System.Net.Http.HttpClient httpClient,GetExpirationDateRequest request,int timeout=60)
		{
			if(httpClient.BaseAddress==null)
				return new GetExpirationDateReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// The HttpClient variant sends the identical three-field body.
			Http.IResponse res = await http.PostAsync(httpClient,GET_EXPIRATION_DATE_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_EXPIRATION_DATE_BASE_URL).ToString(),hpb,res,false);
			
			// The reply carries no record list, only the expdate value and the status fields.
			return new GetExpirationDateReply(reply,debug);
		}


		/// <summary>
		/// This API Reports function is useful in finding all information about a specific transaction.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetTransactionDetailsReply GetTransactionDetails(GetTransactionDetailsRequest request,int timeout=60)
		{
			// Blocks on the statsURL-based overload of the transaction-details lookup.
			return AsyncTask.RunSync(() => GetTransactionDetailsAsync(request,timeout));
		}
		/// <summary>
		/// This API Reports function is useful in finding all information about a specific transaction.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetTransactionDetailsReply> GetTransactionDetailsAsync(GetTransactionDetailsRequest request,int timeout=60)
		{
			// The Fail reply's transaction is a Transaction whose fields Clear has emptied, not
			// null.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetTransactionDetailsReply{response="Fail",responsecode="1",description="statsURL is not set."};


			string url = statsURL + GET_TRANSACTION_DETAILS_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			// The request body has the same shape as GetExpirationDateRequest: credentials and
			// gateid.
			string hpb  = request.Serialize();
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// The reply holds one Transaction, not a list. On failure it is a blank Transaction
			// from the parameterless constructor.
			return new GetTransactionDetailsReply(reply,debug);
		}
		/// <summary>
		/// This API Reports function is useful in finding all information about a specific transaction.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetTransactionDetailsReply> GetTransactionDetailsAsync(System.Net.Http.HttpClient httpClient,GetTransactionDetailsRequest request,int timeout=60)
		{
			if(httpClient.BaseAddress==null)
				return new GetTransactionDetailsReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// Sends the same gateid-keyed body through the caller's client.
			Http.IResponse res = await http.PostAsync(httpClient,GET_TRANSACTION_DETAILS_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_TRANSACTION_DETAILS_BASE_URL).ToString(),hpb,res,false);
			
			// On Success the Transaction element is read with a different third argument to
			// XMLExtract than the list reports use.
			return new GetTransactionDetailsReply(reply,debug);
		}


		/// <summary>
		/// This API Reports function is useful in finding all open auths information from a specific date range within the system.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetOpenAuthsReply GetOpenAuths(GetOpenAuthsRequest request,int timeout=60)
		{
			// Blocks on the statsURL-based overload of the open-auths report.
			return AsyncTask.RunSync(() => GetOpenAuthsAsync(request,timeout));
		}
		/// <summary>
		/// This API Reports function is useful in finding all open auths information from a specific date range within the system.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetOpenAuthsReply> GetOpenAuthsAsync(GetOpenAuthsRequest request,int timeout=60)
		{
			// The Fail reply has an empty openauths list.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetOpenAuthsReply{response="Fail",responsecode="1",description="statsURL is not set."};


			string url = statsURL + GET_OPEN_AUTHS_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			// A request made with the parameterless constructor carries today's date in both
			// startdate and enddate, unlike most other date-range requests.
			string hpb  = request.Serialize();
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// Open auths are parsed as BatchTransaction records from the openauthreport element.
			return new GetOpenAuthsReply(reply,debug);
		}
		/// <summary>
		/// This API Reports function is useful in finding all open auths information from a specific date range within the system.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetOpenAuthsReply> GetOpenAuthsAsync(System.Net.Http.HttpClient httpClient,GetOpenAuthsRequest request,int timeout=60)
		{
			if(httpClient.BaseAddress==null)
				return new GetOpenAuthsReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// The HttpClient variant differs only in transport; the body and path are the same.
			Http.IResponse res = await http.PostAsync(httpClient,GET_OPEN_AUTHS_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_OPEN_AUTHS_BASE_URL).ToString(),hpb,res,false);
			
			// The same BatchTransaction parser serves open auths, the closed batch and the open
			// batch; only the enclosing element name differs.
			return new GetOpenAuthsReply(reply,debug);
		}


		/// <summary>
		/// This API Reports function is useful in finding all transactions within a specific batch in the system.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetClosedBatchTransactionsReply GetClosedBatchTransactions(GetClosedBatchTransactionsRequest request,int timeout=60)
		{
			// Blocks on the statsURL-based overload of the closed-batch report.
			return AsyncTask.RunSync(() => GetClosedBatchTransactionsAsync(request,timeout));
		}
		/// <summary>
		/// This API Reports function is useful in finding all transactions within a specific batch in the system.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetClosedBatchTransactionsReply> GetClosedBatchTransactionsAsync(GetClosedBatchTransactionsRequest request,int timeout=60)
		{
			// The Fail reply has an empty batches list of BatchTransaction.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetClosedBatchTransactionsReply{response="Fail",responsecode="1",description="statsURL is not set."};


			string url = statsURL + GET_CLOSED_BATCH_TRANSACTIONS_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			// The body has credentials, siteid and batchid, with no dates. For example, user u,
			// password p, site 7 and batch 42 give username=u&password=p&siteid=7&batchid=42.
			string hpb  = request.Serialize();
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// Records come from the closebatchreport element, only on Success.
			return new GetClosedBatchTransactionsReply(reply,debug);
		}
		/// <summary>
		/// This API Reports function is useful in finding all transactions within a specific batch in the system.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetClosedBatchTransactionsReply> GetClosedBatchTransactionsAsync(System.Net.Http.HttpClient httpClient,GetClosedBatchTransactionsRequest request,int timeout=60)
		{
			if(httpClient.BaseAddress==null)
				return new GetClosedBatchTransactionsReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// The client overload sends the same body to GetClosedBatchTransactions2.
			Http.IResponse res = await http.PostAsync(httpClient,GET_CLOSED_BATCH_TRANSACTIONS_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_CLOSED_BATCH_TRANSACTIONS_BASE_URL).ToString(),hpb,res,false);
			
			// The records and the debug echo are handled as in the statsURL overload.
			return new GetClosedBatchTransactionsReply(reply,debug);
		}


		/// <summary>
		/// This API Reports function is useful in finding all open store and forward information.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetOpenBatchReply GetOpenBatch(GetOpenBatchRequest request,int timeout=60)
		{
			// Blocks on the statsURL-based overload of the open-batch report.
			return AsyncTask.RunSync(() => GetOpenBatchAsync(request,timeout));
		}
		/// <summary>
		/// This API Reports function is useful in finding all open store and forward information.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetOpenBatchReply> GetOpenBatchAsync(GetOpenBatchRequest request,int timeout=60)
		{
			// The Fail reply has an empty openbatchs list.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetOpenBatchReply{response="Fail",responsecode="1",description="statsURL is not set."};


			string url = statsURL + GET_OPEN_BATCH_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			// The body carries only credentials and siteid. For example, user u, password p and
			// site 7 give username=u&password=p&siteid=7.
			string hpb  = request.Serialize();
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// Records come from the openbatchreport element as BatchTransaction items.
			return new GetOpenBatchReply(reply,debug);
		}
		/// <summary>
		/// This API Reports function is useful in finding all open store and forward information.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetOpenBatchReply> GetOpenBatchAsync(System.Net.Http.HttpClient httpClient,GetOpenBatchRequest request,int timeout=60)
		{
			if(httpClient.BaseAddress==null)
				return new GetOpenBatchReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// The same three-field body goes through the caller's client.
			Http.IResponse res = await http.PostAsync(httpClient,GET_OPEN_BATCH_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_OPEN_BATCH_BASE_URL).ToString(),hpb,res,false);
			
			// Parsing is the same as the statsURL overload; an unsuccessful response yields an
			// empty list.
			return new GetOpenBatchReply(reply,debug);
		}


		/// <summary>
		/// This API Reports function is useful in finding all clerk summary information from a specific date range.
		/// Helpful in finding Summaries of Employee Tip pools and percentages from associated chairs.
		/// Can be used to track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetClerkSummaryReply GetClerkSummary(GetClerkSummaryRequest request,int timeout=60)
		{
			// Blocks on the statsURL-based overload of the clerk summary.
			return AsyncTask.RunSync(() => GetClerkSummaryAsync(request,timeout));
		}
		/// <summary>
		/// This API Reports function is useful in finding all clerk summary information from a specific date range.
		/// Helpful in finding Summaries of Employee Tip pools and percentages from associated chairs.
		/// Can be used to track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetClerkSummaryReply> GetClerkSummaryAsync(GetClerkSummaryRequest request,int timeout=60)
		{
			// The Fail reply has an empty clerksummaries list.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetClerkSummaryReply{response="Fail",responsecode="1",description="statsURL is not set."};


			string url = statsURL + GET_CLERK_SUMMARY_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// The body matches the other date-range reports: credentials, siteid, startdate and
			// enddate.
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// ClerkSummary rows are read from ClerkSummary tags inside the clerksummaries element.
			return new GetClerkSummaryReply(reply,debug);
		}
		/// <summary>
		/// This API Reports function is useful in finding all clerk summary information from a specific date range.
		/// Helpful in finding Summaries of Employee Tip pools and percentages from associated chairs.
		/// Can be used to track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetClerkSummaryReply> GetClerkSummaryAsync(System.Net.Http.HttpClient httpClient,GetClerkSummaryRequest request,int timeout=60)
		{
			if(httpClient.BaseAddress==null)
				return new GetClerkSummaryReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// The client overload sends the identical body to GetClerkSummary.
			Http.IResponse res = await http.PostAsync(httpClient,GET_CLERK_SUMMARY_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_CLERK_SUMMARY_BASE_URL).ToString(),hpb,res,false);
			
			// Amounts in these rows are decimals, unlike the string amounts of the batch records.
			return new GetClerkSummaryReply(reply,debug);
		}


		/// <summary>
		/// This API Reports function is useful in finding all clerk summary details and percent breakdowns from a specific date range.
		/// Helpful in finding details of Employee Tip pools, percentages, from associated chairs and sales declarations.
		/// Can be used to track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public GetClerkSummaryDetailsReply GetClerkSummaryDetails(GetClerkSummaryDetailsRequest request,int timeout=60)
		{
			// Blocks on the statsURL-based overload of the clerk detail report.
			return AsyncTask.RunSync(() => GetClerkSummaryDetailsAsync(request,timeout));
		}
		/// <summary>
		/// This API Reports function is useful in finding all clerk summary details and percent breakdowns from a specific date range.
		/// Helpful in finding details of Employee Tip pools, percentages, from associated chairs and sales declarations.
		/// Can be used to track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetClerkSummaryDetailsReply> GetClerkSummaryDetailsAsync(GetClerkSummaryDetailsRequest request,int timeout=60)
		{
			// The Fail reply has an empty clerksummarydetails list.
			if(string.IsNullOrWhiteSpace(statsURL))
				return new GetClerkSummaryDetailsReply{response="Fail",responsecode="1",description="statsURL is not set."};


			string url = statsURL + GET_CLERK_SUMMARY_DETAILS_BASE_URL;

			Http http = new Http(Proxy,new Uri(url));
			http.AddVersionHeader = AddVersionHeader;
			// The body adds ClerkId after the date range; its default is 1 when the request was
			// built with the parameterless constructor.
			string hpb  = request.Serialize();
			Http.IResponse res = await http.PostAsync(url,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(url,hpb,res,false);
			
			// Detail rows are read from ClerkTransaction tags inside the ClerkTransactions
			// element.
			return new GetClerkSummaryDetailsReply(reply,debug);
		}
		/// <summary>
		/// This API Reports function is useful in finding all clerk summary details and percent breakdowns from a specific date range.
		/// Helpful in finding details of Employee Tip pools, percentages, from associated chairs and sales declarations.
		/// Can be used to track historical batch deposits.
		/// </summary>
		/// <param name="request"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public async Task<GetClerkSummaryDetailsReply> GetClerkSummaryDetailsAsync(System.Net.Http.HttpClient httpClient,GetClerkSummaryDetailsRequest request,int timeout=60)
		{
			if(httpClient.BaseAddress==null)
				return new GetClerkSummaryDetailsReply{response="Fail",responsecode="1",description="HttpClient BaseAddress is not set."};

			Http http = new Http(null,null);
			http.AddVersionHeader = AddVersionHeader;
			string hpb  = request.Serialize();
			// The HttpClient variant sends the same body, ClerkId included.
			Http.IResponse res = await http.PostAsync(httpClient,GET_CLERK_SUMMARY_DETAILS_BASE_URL,hpb,"application/x-www-form-urlencoded",timeout:timeout!=0?timeout:60).ConfigureAwait(false);

			HttpPostReply reply = new HttpPostReply(new Uri(httpClient.BaseAddress,GET_CLERK_SUMMARY_DETAILS_BASE_URL).ToString(),hpb,res,false);
			
			// The parsing path is the same as the statsURL overload.
			return new GetClerkSummaryDetailsReply(reply,debug);
		}


#region Obj's
        /// <summary>
        /// One batch row from the batch-history report. All values are kept as the text found in
        /// the XML.
        /// </summary>
        public class BatchRecord
		{
			public string id;
			public string batchdate;
			public string merchantid;
			public string batchnumber;
			public string recordcount;
			public string amount;
			public string salescount;
			public string salesamount;
			public string refundcount;
			public string refundamount;
			public string responsecode;
			public string responsetext;
			public string errorcodes;
			public string errordata;


			public BatchRecord()
			{
				Clear();
			}
			/// <summary>
			/// Reads ten fields from the given fragment. salescount, salesamount, refundcount and
			/// refundamount are not read here, so they keep their default null instead of the empty
			/// strings Clear gives.
			/// </summary>
			public BatchRecord(string xml)
			{
				id = Utility.XMLExtract(xml,"ID",false,false);
				batchdate = Utility.XMLExtract(xml,"BatchDate",false,false);
				merchantid = Utility.XMLExtract(xml,"MerchantID",false,false);
				batchnumber = Utility.XMLExtract(xml,"BatchNumber",false,false);
				recordcount = Utility.XMLExtract(xml,"RecordCount",false,false);
				amount = Utility.XMLExtract(xml,"Amount",false,false);
				responsecode = Utility.XMLExtract(xml,"ResponseCode",false,false);
				responsetext = Utility.XMLExtract(xml,"ResponseText",false,false);
				errorcodes = Utility.XMLExtract(xml,"ErrorCodes",false,false);
				errordata = Utility.XMLExtract(xml,"ErrorData",false,false);
			}

			/// <summary>
			/// Resets every field to an empty string, including the four the XML constructor leaves
			/// null.
			/// </summary>
			public void Clear()
			{
				id = "";
				batchdate = "";
				merchantid = "";
				batchnumber = "";
				recordcount = "";
				amount = "";
				salescount = "";
				salesamount = "";
				refundcount = "";
				refundamount = "";
				responsecode = "";
				responsetext = "";
				errorcodes = "";
				errordata = "";
			}
		}

		/// <summary>
		/// A batch row from the settled-batch report, with a subset of BatchRecord's fields and no
		/// response or error fields.
		/// </summary>
		public class SettledBatchRecord
		{
			public string id;
			public string batchdate;
			public string merchantid;
			public string batchnumber;
			public string recordcount;
			public string amount;


			public SettledBatchRecord()
			{
				Clear();
			}
			/// <summary>
			/// Internal, so only reply parsing in this assembly builds these from XML; outside
			/// callers get the parameterless form.
			/// </summary>
			internal SettledBatchRecord(string xml)
			{
				id = Utility.XMLExtract(xml,"ID",false,false);
				batchdate = Utility.XMLExtract(xml,"BatchDate",false,false);
				merchantid = Utility.XMLExtract(xml,"MerchantID",false,false);
				batchnumber = Utility.XMLExtract(xml,"BatchNumber",false,false);
				recordcount = Utility.XMLExtract(xml,"RecordCount",false,false);
				amount = Utility.XMLExtract(xml,"Amount",false,false);
			}

			/// <summary>
			/// Empties all six fields; the parameterless constructor relies on this.
			/// </summary>
			public void Clear()
			{
				id = "";
				batchdate = "";
				merchantid = "";
				batchnumber = "";
				recordcount = "";
				amount = "";
			}
		}

		/// <summary>
		/// One transaction row used by the open-auths, open-batch and closed-batch reports.
		/// </summary>
		public class BatchTransaction
		{
			public int gateid;
			public string transactiondate; // mm/dd/yy hh:mm:ss
			public string transtype;
			public string processor;
			public int siteid;
			public string approved;
			public string cardtype;
			public string cardid;
			public string cardnumber;
			public string amount;
			public string authcode;
			public string cvv2reply;
			public string avsreply;
			public string trackindicator;
			public string requestingip;
			public string firstname;
			public string lastname;
			public string address;
			public string city;
			public string state;
			public string zip;
			public string country;
			public string phone;
			public string email;
			public string clerkname;
			public string clienttransref;
			public string batchno;
			public string voided;
			public string po;
			public string salestax;
			public string salestaxtype;
			public string tip;
			public string giftbalance;
			public string cashback;
			public string surcharge;
			public string conveniencefee;
			public string company;
			public string customerid;

		
			public BatchTransaction()
			{
				Clear();
			}
			/// <summary>
			/// Tags are looked up by lowercase names such as gateid and transactiondate within the
			/// single record fragment passed in.
			/// </summary>
			internal BatchTransaction(string xml)
			{
				// gateid and siteid are the only integer fields; their text goes through
				// safe_str_to_int with 0 as the second argument, the same value Clear assigns.
				gateid          = Utility.safe_str_to_int(Utility.XMLExtract(xml,"gateid",false,false),0);
				transactiondate = Utility.XMLExtract(xml,"transactiondate",false,false);
				transtype       = Utility.XMLExtract(xml,"transtype",false,false);
				processor       = Utility.XMLExtract(xml,"processor",false,false);
				siteid          = Utility.safe_str_to_int(Utility.XMLExtract(xml,"siteid",false,false),0);
				batchno         = Utility.XMLExtract(xml,"batchno",false,false);
				approved        = Utility.XMLExtract(xml,"approved",false,false);
				cardtype        = Utility.XMLExtract(xml,"cardtype",false,false);
				cardid          = Utility.XMLExtract(xml,"cardid",false,false);
				cardnumber      = Utility.XMLExtract(xml,"cardnumber",false,false);
				amount          = Utility.XMLExtract(xml,"amount",false,false);
				authcode        = Utility.XMLExtract(xml,"authcode",false,false);
				cvv2reply       = Utility.XMLExtract(xml,"cvv2reply",false,false);
				avsreply        = Utility.XMLExtract(xml,"avsreply",false,false);
				trackindicator  = Utility.XMLExtract(xml,"trackindicator",false,false);
				voided          = Utility.XMLExtract(xml,"voided",false,false);

				// The customer and order fields follow the transaction and card fields; the
				// assignment order has no effect, since each value is read independently from the
				// fragment.
				requestingip  = Utility.XMLExtract(xml,"requestingip",false,false);
				firstname     = Utility.XMLExtract(xml,"firstname",false,false);
				lastname      = Utility.XMLExtract(xml,"lastname",false,false);
				address       = Utility.XMLExtract(xml,"address",false,false);
				city          = Utility.XMLExtract(xml,"city",false,false);
				state         = Utility.XMLExtract(xml,"state",false,false);
				zip           = Utility.XMLExtract(xml,"zip",false,false);
				country       = Utility.XMLExtract(xml,"country",false,false);
				phone         = Utility.XMLExtract(xml,"phone",false,false);
				email         = Utility.XMLExtract(xml,"email",false,false);
				clerkname     = Utility.XMLExtract(xml,"clerkname",false,false);
				po            = Utility.XMLExtract(xml,"po",false,false);
				salestax      = Utility.XMLExtract(xml,"salestax",false,false);
				salestaxtype  = Utility.XMLExtract(xml,"salestaxtype",false,false);
				tip           = Utility.XMLExtract(xml,"tip",false,false);
				clienttransref= Utility.XMLExtract(xml,"clienttransref",false,false);
				giftbalance   = Utility.XMLExtract(xml,"giftbalance",false,false);
				cashback      = Utility.XMLExtract(xml,"cashback",false,false);
				surcharge     = Utility.XMLExtract(xml,"surcharge",false,false);
				conveniencefee= Utility.XMLExtract(xml,"conveniencefee",false,false);
				company       = Utility.XMLExtract(xml,"company",false,false);
				customerid    = Utility.XMLExtract(xml,"customerid",false,false);
			}

			/// <summary>
			/// Gets BatchTransaction objects from BatchTransaction XML tags.
			/// Search within XML given.
			/// </summary>
			/// <param name="xml"></param>
			internal static List<BatchTransaction> GetBatchTransactions(string xml)
			{
				// The list is created before the try, so the method returns an empty list rather
				// than null even if extraction throws at once.
				List<BatchTransaction> list = new List<BatchTransaction>();

				try
				{
					// Each BatchTransaction tag value becomes one record, in the order
					// GetXmlTagValues returns them.
					var tags = Utility.GetXmlTagValues(xml,"BatchTransaction");
					foreach(var tag in tags)
					{
						list.Add(new BatchTransaction(tag));
					}
				}
				catch{}

				// The empty catch above swallows any failure, keeping the records added before it,
				// so a result may be partial with no sign of the error.
				return list;
			}

			/// <summary>
			/// Resets the integers to 0 and every string to empty.
			/// </summary>
			public void Clear()
			{
				gateid = 0;
				transactiondate = "";
				transtype = "";
				processor = "";
				siteid = 0;
				approved = "";
				cardtype = "";
				cardid = "";
				cardnumber = "";
				amount = "";
				authcode = "";
				cvv2reply = "";
				avsreply = "";
				trackindicator = "";
				requestingip = "";
				firstname = "";
				lastname = "";
				address = "";
				city = "";
				state = "";
				zip = "";
				country = "";
				phone = "";
				email = "";
				clerkname = "";
				clienttransref = "";
				batchno = "";
				voided = "";
				po = "";
				salestax = "";
				salestaxtype = "";
				tip = "";
				giftbalance = "";
				cashback = "";
				surcharge = "";
				conveniencefee = "";
				company = "";
				customerid = "";
			}
		}

		/// <summary>
		/// A full transaction record used by the search, customer and details reports. It has
		/// properties rather than fields, and adds check, fraud, descriptor and device data that
		/// BatchTransaction lacks.
		/// </summary>
		public class Transaction
		{
			public int gateid           { get; set; }
			public string transactiondate  { get; set; } // mm/dd/yy hh:mm:ss
			public string transtype        { get; set; }
			public string processor        { get; set; }
			public int siteid           { get; set; }
			public string approved         { get; set; }
			public string cardtype         { get; set; }
			public string cardpresent      { get; set; }
			public string proc_code        { get; set; }
			public string cardid           { get; set; }
			public string cardnumber       { get; set; }
			public string amount           { get; set; }
			public string authcode         { get; set; }
			public string cvv2reply        { get; set; }
			public string avsreply         { get; set; }
			public string checkid          { get; set; }
			public string checkno          { get; set; }
			public string routeno          { get; set; }
			public string accountnumber    { get; set; }
			public string trackindicator   { get; set; }
			public string voided           { get; set; }
			public string requestingip     { get; set; }
			public string remoteip         { get; set; }
			public string firstname        { get; set; }
			public string lastname         { get; set; }
			public string address          { get; set; }
			public string city             { get; set; }
			public string state            { get; set; }
			public string zip              { get; set; }
			public string country          { get; set; }
			public string phone            { get; set; }
			public string email            { get; set; }
			public string proc_response    { get; set; }
			public string clerkname        { get; set; }
			public string po               { get; set; }
			public string salestax         { get; set; }
			public string salestaxtype     { get; set; }
			public string tip              { get; set; }
			public string clienttransref   { get; set; }
			public string giftbalance      { get; set; }
			public string cashback         { get; set; }
			public string surcharge        { get; set; }
			public string conveniencefee   { get; set; }
			public string checktype        { get; set; }
			public string statecode        { get; set; }
			public string company          { get; set; }
			public string customerid       { get; set; }
			public string comment          { get; set; }
			public string merchantdescriptor { get; set; }
			public string merchantdescriptorcity { get; set; }
			public string merchantdescriptorstate { get; set; }
			public bool fraudactive       { get; set; }
			public string fraudstatus      { get; set; }
			public string reference        { get; set; }
			public int sent_gatewayid   { get; set; }
			public string deviceid         { get; set; }

			public Transaction()
			{
				Clear();
			}
			/// <summary>
			/// Internal constructor that reads one Transaction fragment; it is used by the reply
			/// parsers below.
			/// </summary>
			internal Transaction(string xml)
			{
				// The integers here go through XMLExtractI, not the safe_str_to_int pattern used
				// by BatchTransaction.
				gateid           = Utility.XMLExtractI(xml,"gateid");
				transactiondate  = Utility.XMLExtract(xml,"transactiondate",false,false);
				transtype        = Utility.XMLExtract(xml,"transtype",false,false);
				processor        = Utility.XMLExtract(xml,"processor",false,false);
				siteid           = Utility.XMLExtractI(xml,"siteid");
				approved         = Utility.XMLExtract(xml,"approved",false,false);
				cardtype         = Utility.XMLExtract(xml,"cardtype",false,false);
				cardpresent      = Utility.XMLExtract(xml,"cardpresent",false,false);
				proc_code        = Utility.XMLExtract(xml,"proc_code",false,false);
				cardid           = Utility.XMLExtract(xml,"cardid",false,false);
				cardnumber       = Utility.XMLExtract(xml,"cardnumber",false,false);
				amount           = Utility.XMLExtract(xml,"amount",false,false);
				authcode         = Utility.XMLExtract(xml,"authcode",false,false);
				cvv2reply        = Utility.XMLExtract(xml,"cvv2reply",false,false);
				avsreply         = Utility.XMLExtract(xml,"avsreply",false,false);
				checkid          = Utility.XMLExtract(xml,"checkid",false,false);
				checkno          = Utility.XMLExtract(xml,"checkno",false,false);
				routeno          = Utility.XMLExtract(xml,"routeno",false,false);
				accountnumber    = Utility.XMLExtract(xml,"accountnumber",false,false);
				trackindicator   = Utility.XMLExtract(xml,"trackindicator",false,false);
				voided           = Utility.XMLExtract(xml,"voided",false,false);
				requestingip     = Utility.XMLExtract(xml,"requestingip",false,false);
				remoteip         = Utility.XMLExtract(xml,"remoteip",false,false);
				firstname        = Utility.XMLExtract(xml,"firstname",false,false);
				lastname         = Utility.XMLExtract(xml,"lastname",false,false);
				address          = Utility.XMLExtract(xml,"address",false,false);
				city             = Utility.XMLExtract(xml,"city",false,false);
				state            = Utility.XMLExtract(xml,"state",false,false);
				zip              = Utility.XMLExtract(xml,"zip",false,false);
				country          = Utility.XMLExtract(xml,"country",false,false);
				phone            = Utility.XMLExtract(xml,"phone",false,false);
				email            = Utility.XMLExtract(xml,"email",false,false);
				proc_response    = Utility.XMLExtract(xml,"proc_response",false,false);
				clerkname        = Utility.XMLExtract(xml,"clerkname",false,false);
				po               = Utility.XMLExtract(xml,"po",false,false);
				salestax         = Utility.XMLExtract(xml,"salestax",false,false);
				salestaxtype     = Utility.XMLExtract(xml,"salestaxtype",false,false);
				tip              = Utility.XMLExtract(xml,"tip",false,false);
				clienttransref   = Utility.XMLExtract(xml,"clienttransref",false,false);
				giftbalance      = Utility.XMLExtract(xml,"giftbalance",false,false);
				cashback         = Utility.XMLExtract(xml,"cashback",false,false);
				surcharge        = Utility.XMLExtract(xml,"surcharge",false,false);
				conveniencefee   = Utility.XMLExtract(xml,"conveniencefee",false,false);
				checktype        = Utility.XMLExtract(xml,"checktype",false,false);
				statecode        = Utility.XMLExtract(xml,"statecode",false,false);
				company          = Utility.XMLExtract(xml,"company",false,false);
				customerid       = Utility.XMLExtract(xml,"customerid",false,false);
				// comment is the only field read with true as the third XMLExtract argument in
				// this constructor.
				comment          = Utility.XMLExtract(xml,"comment",true,false);
				merchantdescriptor = Utility.XMLExtract(xml,"merchantdescriptor",false,false);
                merchantdescriptorcity = Utility.XMLExtract(xml, "merchantdescriptorcity", false, false);
                merchantdescriptorstate = Utility.XMLExtract(xml, "merchantdescriptorstate", false, false);
                // FraudActive and FraudStatus are looked up with capitalized tag names, unlike the
                // lowercase names used for the other fields.
                fraudactive      = Utility.XMLExtractBool(xml,"FraudActive");
                fraudstatus      = Utility.XMLExtract(xml,"FraudStatus",false,false);
                reference        = Utility.XMLExtract(xml,"reference",false,false);
                sent_gatewayid  = Utility.XMLExtractI(xml,"sent_gatewayid");
                deviceid         = Utility.XMLExtract(xml,"deviceid",false,false);
			}

			/// <summary>
			/// Gives every string an empty value, fraudactive false and the integers 0. The
			/// parameterless constructor relies on it.
			/// </summary>
			public void Clear()
			{
				gateid           = 0;
				transactiondate  = "";
				transtype        = "";
				processor        = "";
				siteid           = 0;
				approved         = "";
				cardtype         = "";
				cardpresent      = "";
				proc_code        = "";
				cardid           = "";
				cardnumber       = "";
				amount           = "";
				authcode         = "";
				cvv2reply        = "";
				avsreply         = "";
				checkid          = "";
				checkno          = "";
				routeno          = "";
				accountnumber    = "";	
				trackindicator   = "";
				voided           = "";
				requestingip     = "";
				remoteip         = "";
				firstname        = "";
				lastname         = "";
				address          = "";
				city             = "";
				state            = "";
				zip              = "";
				country          = "";
				phone            = "";
				email            = "";
				proc_response    = "";
				clerkname        = "";
				po               = "";
				salestax         = "";
				salestaxtype     = "";
				tip              = "";
				clienttransref   = "";
				giftbalance      = "";
				cashback         = "";
				surcharge        = "";
				conveniencefee   = "";
				checktype        = "";
				statecode        = "";
				company          = "";
				customerid       = "";
				comment          = "";
				merchantdescriptor = "";
				merchantdescriptorcity = "";
				merchantdescriptorstate = "";
				fraudactive      = false;
				fraudstatus      = "";
				reference        = "";
				sent_gatewayid  = 0;
				deviceid         = "";
			}
		}

		/// <summary>
		/// One summary row per clerk from the clerk summary report, with money values held as
		/// decimals.
		/// </summary>
		public class ClerkSummary
		{
			public int clerkid;
			public string ClerkName;
			public string CardType;
			public string Transtype;
			public int Tickets;
			public decimal TotalSales;
			public decimal Tips;
			public decimal TotalSurcharge;
			public decimal TotalConvenienceFee;
			public decimal NetSales;



			/// <summary>
			/// The defaults are not all empty: clerkid starts at 1, CardType at "U" and Transtype
			/// at "UNKNOWN". There is no Clear method to restore them.
			/// </summary>
			public ClerkSummary()
			{
				clerkid             = 1;
				ClerkName           = "";
				CardType            = "U";
				Transtype           = "UNKNOWN";
				Tickets             = 0;
				TotalSales          = decimal.Zero;
				Tips                = decimal.Zero;
				TotalSurcharge      = decimal.Zero;
				TotalConvenienceFee = decimal.Zero;
				NetSales            = decimal.Zero;
			}
			/// <summary>
			/// ClerkName is read from a tag named Clerk, and CardType from Cardtype with a
			/// lowercase t.
			/// </summary>
			internal ClerkSummary(string xml)
			{
				// The integer fields go through safe_str_to_int with 0 as the second argument,
				// unlike the parameterless constructor's clerkid of 1.
				clerkid             = Utility.safe_str_to_int(Utility.XMLExtract(xml,"clerkid",false,false),0);
				ClerkName           = Utility.XMLExtract(xml,"Clerk",false,false);
				CardType            = Utility.XMLExtract(xml,"Cardtype",false,false);
				Transtype           = Utility.XMLExtract(xml,"transtype",false,false);
				Tickets             = Utility.safe_str_to_int(Utility.XMLExtract(xml,"Tickets",false,false),0);
				// The decimals go through XMLExtractDecimal. TotalSales reads the tag Totalsales,
				// spelled with a lowercase s.
				TotalSales          = Utility.XMLExtractDecimal(xml,"Totalsales");
				Tips                = Utility.XMLExtractDecimal(xml,"Tips");
				TotalSurcharge      = Utility.XMLExtractDecimal(xml,"TotalSurcharge");
				TotalConvenienceFee = Utility.XMLExtractDecimal(xml,"TotalConvenienceFee");
				NetSales            = Utility.XMLExtractDecimal(xml,"NetSales");
			}

			/// <summary>
			/// Gets ClerkSummary objects from ClerkSummary XML tags.
			/// Search within XML given.
			/// </summary>
			/// <param name="xml"></param>
			internal static List<ClerkSummary> GetClerkSummaries(string xml)
			{
				// The same swallow-and-return pattern as GetBatchTransactions: the result is never
				// null and may be partial.
				List<ClerkSummary> list = new List<ClerkSummary>();

				try
				{
					var tags = Utility.GetXmlTagValues(xml,"ClerkSummary");
					foreach(var tag in tags)
					{
						list.Add(new ClerkSummary(tag));
					}
				}
				catch{}

				return list;
			}
		}

		/// <summary>
		/// One clerk transaction row from the clerk detail report.
		/// </summary>
		public class ClerkSummaryDetails
		{
			public int gateid;
			public string ClerkName;
			public string CardType;
			public string Transtype;
			public string TransactionDate;
			public string Invoice;
			public decimal Amount;
			public decimal TipAmount;
			public decimal Surcharge;
			public decimal ConvenienceFee;
			public decimal NetSales;
			public int cardid;
			public int checkid;



			/// <summary>
			/// The defaults mirror ClerkSummary: gateid 1, CardType "U" and Transtype "UNKNOWN",
			/// with the other numbers at zero.
			/// </summary>
			public ClerkSummaryDetails()
			{
				gateid            = 1;
				ClerkName         = "";
				CardType          = "U";
				Transtype         = "UNKNOWN";
				TransactionDate   = "";
				Invoice           = "";
				Amount            = decimal.Zero;
				TipAmount         = decimal.Zero;
				Surcharge         = decimal.Zero;
				ConvenienceFee    = decimal.Zero;
				NetSales          = decimal.Zero;
				cardid            = 0;
				checkid           = 0;
			}
			/// <summary>
			/// Reads one ClerkTransaction fragment.
			/// </summary>
			internal ClerkSummaryDetails(string xml)
			{
				// gateid is read from the tag gatewayid, not gateid.
				gateid            = Utility.safe_str_to_int(Utility.XMLExtract(xml,"gatewayid",false,false),0);
				ClerkName         = Utility.XMLExtract(xml,"Clerk",false,false);
				CardType          = Utility.XMLExtract(xml,"Cardtype",false,false);
				Transtype         = Utility.XMLExtract(xml,"transtype",false,false);
				// TransactionDate comes from the tag Transaction_Date and is kept as text.
				TransactionDate   = Utility.XMLExtract(xml,"Transaction_Date",false,false);
				Invoice           = Utility.XMLExtract(xml,"Invoice",false,false);
				Amount            = Utility.XMLExtractDecimal(xml,"Amount");
				TipAmount         = Utility.XMLExtractDecimal(xml,"TipAmount");
				Surcharge         = Utility.XMLExtractDecimal(xml,"Surcharge");
				ConvenienceFee    = Utility.XMLExtractDecimal(xml,"ConvenienceFee");
				NetSales          = Utility.XMLExtractDecimal(xml,"NetSales");
				cardid            = Utility.safe_str_to_int(Utility.XMLExtract(xml,"cardid",false,false),0);
				checkid           = Utility.safe_str_to_int(Utility.XMLExtract(xml,"checkid",false,false),0);
			}

			/// <summary>
			/// Gets ClerkSummaryDetails objects from ClerkTransaction XML tags.
			/// Search within XML given.
			/// </summary>
			/// <param name="xml"></param>
			internal static List<ClerkSummaryDetails> GetClerkSummaryDetails(string xml)
			{
				// Records are built from ClerkTransaction tags; any exception stops the loop but
				// keeps the earlier rows.
				List<ClerkSummaryDetails> list = new List<ClerkSummaryDetails>();

				try
				{
					var tags = Utility.GetXmlTagValues(xml,"ClerkTransaction");
					foreach(var tag in tags)
					{
						list.Add(new ClerkSummaryDetails(tag));
					}
				}
				catch{}

				return list;
			}
		}
#endregion


#region Requests


		/// <summary>
		/// Form fields for the batch-history report. The dates are free text sent as given.
		/// </summary>
		public class GetBatchHistoryRequest
		{
			public string username;
			public string password;
			public int siteid;
			public string startdate; // mm/dd/yy hh:mm:ss
			public string enddate; // mm/dd/yy hh:mm:ss


			public GetBatchHistoryRequest()
			{
				Clear();
			}
			public GetBatchHistoryRequest(string username,string password,int siteId,string startDate,string endDate)
			{
				Clear();
				this.username = username;
				this.password = password;
				this.siteid = siteId;
				this.startdate = startDate;
				this.enddate = endDate;
			}

			public void Clear()
			{
				username = "";
				password = "";
				siteid = 0;
				startdate = "";
				enddate = "";
			}

			/// <summary>
			/// Builds the form-urlencoded body in a fixed field order. The strings are URL-encoded
			/// and siteid is appended raw.
			/// </summary>
			public string Serialize()
			{
				// AppendUrlEnc returns the builder, so each line continues the same StringBuilder.
				StringBuilder sb = new StringBuilder(128).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				sb = Utility.AppendUrlEnc(sb,password).Append("&siteid=").Append(siteid).Append("&startdate=");
				sb = Utility.AppendUrlEnc(sb,startdate).Append("&enddate=");
				return Utility.AppendUrlEnc(sb,enddate).ToString();
			}
		}

		/// <summary>
		/// Like GetBatchHistoryRequest, plus previousbatchid.
		/// </summary>
		public class GetSettledBatchHistoryRequest
		{
			public string username;
			public string password;
			public int siteid;
			public string startdate; // mm/dd/yy hh:mm:ss
			public string enddate; // mm/dd/yy hh:mm:ss
			public int previousbatchid;


			public GetSettledBatchHistoryRequest()
			{
				Clear();
			}
			public GetSettledBatchHistoryRequest(string username,string password,int siteId,string startDate,string endDate,int previousBatchId)
			{
				Clear();
				this.username = username;
				this.password = password;
				this.siteid = siteId;
				this.startdate = startDate;
				this.enddate = endDate;
				this.previousbatchid = previousBatchId;
			}

			public void Clear()
			{
				username = "";
				password = "";
				siteid = 0;
				startdate = "";
				enddate = "";
				previousbatchid = 0;
			}

			public string Serialize()
			{
				StringBuilder sb = new StringBuilder(128).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				sb = Utility.AppendUrlEnc(sb,password).Append("&siteid=").Append(siteid).Append("&startdate=");
				sb = Utility.AppendUrlEnc(sb,startdate).Append("&enddate=");
				// previousbatchid is appended as a raw integer after enddate; its default is 0
				// from Clear.
				return Utility.AppendUrlEnc(sb,enddate)
						.Append("&previousbatchid=")	.Append(previousbatchid).ToString();
			}
		}

		/// <summary>
		/// Same fields and body shape as GetBatchHistoryRequest, sent to a different service path.
		/// </summary>
		public class GetBatchSummaryRequest
		{
			public string username;
			public string password;
			public int siteid;
			public string startdate; // mm/dd/yy hh:mm:ss
			public string enddate; // mm/dd/yy hh:mm:ss


			public GetBatchSummaryRequest()
			{
				Clear();
			}
			public GetBatchSummaryRequest(string username,string password,int siteId,string startDate,string endDate)
			{
				Clear();
				this.username = username;
				this.password = password;
				this.siteid = siteId;
				this.startdate = startDate;
				this.enddate = endDate;
			}

			public void Clear()
			{
				username = "";
				password = "";
				siteid = 0;
				startdate = "";
				enddate = "";
			}

			public string Serialize()
			{
				StringBuilder sb = new StringBuilder(128).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				sb = Utility.AppendUrlEnc(sb,password).Append("&siteid=").Append(siteid).Append("&startdate=");
				sb = Utility.AppendUrlEnc(sb,startdate).Append("&enddate=");
				return Utility.AppendUrlEnc(sb,enddate).ToString();
			}
		}

		/// <summary>
		/// Adds meta-bank, bank and client identifiers to the usual site and date filters.
		/// </summary>
		public class GetDailySummaryRequest
		{
			public string username;
			public string password;
			public int metabankid;
			public int bankid;
			public int clientid;
			public int siteid;
			public string startdate; // mm/dd/yy hh:mm:ss
			public string enddate; // mm/dd/yy hh:mm:ss


			public GetDailySummaryRequest()
			{
				Clear();
			}
			public GetDailySummaryRequest(string username,string password,int metaBankId,int bankId,int clientId,int siteId,string startDate,string endDate)
			{
				Clear();
				this.username   = username;
				this.password   = password;
				this.metabankid = metaBankId;
				this.bankid     = bankId;
				this.clientid   = clientId;
				this.siteid     = siteId;
				this.startdate  = startDate;
				this.enddate    = endDate;
			}

			public void Clear()
			{
				username   = "";
				password   = "";
				metabankid = 0;
				bankid     = 0;
				clientid   = 0;
				siteid     = 0;
				startdate  = "";
				enddate    = "";
			}

			public string Serialize()
			{
				// The initial capacity of 256 is only a sizing hint; longer values still fit.
				StringBuilder sb = new StringBuilder(256).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				// The four integer identifiers are appended raw between password and startdate.
				// The order here is the order in the body.
				sb = Utility.AppendUrlEnc(sb,password)
						.Append("&metabankid=") .Append(metabankid)
						.Append("&bankid=")     .Append(bankid)
						.Append("&clientid=")   .Append(clientid)
						.Append("&siteid=")     .Append(siteid)
						.Append("&startdate=");
				sb = Utility.AppendUrlEnc(sb,startdate).Append("&enddate=");
				return Utility.AppendUrlEnc(sb,enddate).ToString();
			}
		}

		/// <summary>
		/// Looks up one card by gateid. The body holds no dates.
		/// </summary>
		public class GetExpirationDateRequest
		{
			public string username;
			public string password;
			public int gateid;


			public GetExpirationDateRequest()
			{
				Clear();
			}
			public GetExpirationDateRequest(string username,string password,int gateId)
			{
				Clear();
				this.username = username;
				this.password = password;
				this.gateid = gateId;
			}

			public void Clear()
			{
				username = "";
				password = "";
				gateid = 0;
			}

			/// <summary>
			/// For example, user u, password p and gateid 9 serialize to
			/// username=u&amp;password=p&amp;gateid=9.
			/// </summary>
			public string Serialize()
			{
				StringBuilder sb = new StringBuilder(128).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				return Utility.AppendUrlEnc(sb,password)
						.Append("&gateid=")    .Append(gateid).ToString();
			}
		}

		/// <summary>
		/// Has the same three fields as GetExpirationDateRequest but goes to the
		/// transaction-details path.
		/// </summary>
		public class GetTransactionDetailsRequest
		{
			public string username;
			public string password;
			public int gateid;


			public GetTransactionDetailsRequest()
			{
				Clear();
			}
			public GetTransactionDetailsRequest(string username,string password,int gateId)
			{
				Clear();
				this.username = username;
				this.password = password;
				this.gateid = gateId;
			}

			public void Clear()
			{
				username = "";
				password = "";
				gateid = 0;
			}

			public string Serialize()
			{
				StringBuilder sb = new StringBuilder(128).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				return Utility.AppendUrlEnc(sb,password)
						.Append("&gateid=")    .Append(gateid).ToString();
			}
		}

		/// <summary>
		/// Search filters. Only the credentials, dates, recordcountonly and maxrecords travel as
		/// plain form fields; the rest go inside the searchxml document.
		/// </summary>
		public class SearchTransactionsRequest
		{
			public string username;
			public string password;
			public int clientid;
			public int siteid;
			public string startdate; // mm/dd/yy hh:mm:ss
			public string enddate; // mm/dd/yy hh:mm:ss
			public string firstname;
			public string lastname;
			public string city;
			public string state;
			public string zip;
			public string email;
			public string amount;
			public string clienttransref;
			public string transtype;
			public string cardnumber;
			public string cardid;
			public string cardpart;
			public string clerkname;
			public int gateid;
			public string reverseorder;
			public int maxrecords;
			public bool recordcountonly;
			public int recurid;
			public string paymenttype;
			public string approved;
			public string hide_voids;
			public string company;
			public string merchantdescriptor;
			public int offset;


			public SearchTransactionsRequest()
			{
				Clear();
			}

			public void Clear()
			{
				username            = "";
				password            = "";
				clientid            = 0;
				siteid              = 0;
				// Defaults to today with no time part, written with "/" whatever the thread culture.
				startdate           = DateTime.Today.ToString("MM/dd/yy", CultureInfo.InvariantCulture);
				enddate             = DateTime.Today.ToString("MM/dd/yy", CultureInfo.InvariantCulture);
				firstname           = "";
				lastname            = "";
				city                = "";
				state               = "";
				zip                 = "";
				email               = "";
				amount              = "";
				clienttransref      = "";
				transtype           = "";
				cardnumber          = "";
				cardid              = "";
				cardpart            = "";
				clerkname           = "";
				gateid              = 0;
				reverseorder        = "1";
				maxrecords          = 0;
				recordcountonly     = false;
				recurid             = 0;
				paymenttype         = "";
				approved            = "";
				hide_voids          = "";
				company             = "";
				merchantdescriptor  = "";
				offset              = 0;
			}

			/// <summary>
			/// Builds two layers: the outer form fields, then a &lt;search&gt; XML document that is
			/// URL-encoded as a whole and appended as the value of searchxml.
			/// </summary>
			public string Serialize()
			{
				StringBuilder sb = new StringBuilder(512).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				sb = Utility.AppendUrlEnc(sb,password).Append("&startdate=");
				sb = Utility.AppendUrlEnc(sb,startdate).Append("&enddate=");
				// recordcountonly is written as lowercase true or false here, unlike the True or
				// False of GetCustomerTransactionsRequest.
				sb = Utility.AppendUrlEnc(sb,enddate)
						.Append("&recordcountonly=").Append(recordcountonly?"true":"false")
						.Append("&maxrecords=")		.Append(maxrecords)
						.Append("&searchxml=");

				// The XML is assembled first and encoded only once, on the last line, so the
				// values inside it are not URL-encoded separately.
				StringBuilder search = new StringBuilder(256).Append("<search>");
				search = Utility.AppendXml(search,"clientid",clientid.ToString(),true);
				// siteid uses the integer overload of AppendXml; every other element passes a
				// string with true as the last argument.
				search = Utility.AppendXml(search,"siteid",siteid);
				search = Utility.AppendXml(search,"firstname",firstname,true);
				search = Utility.AppendXml(search,"lastname",lastname,true);
				search = Utility.AppendXml(search,"city",city,true);
				search = Utility.AppendXml(search,"state",state,true);
				search = Utility.AppendXml(search,"zip",zip,true);
				search = Utility.AppendXml(search,"email",email,true);
				search = Utility.AppendXml(search,"amount",amount,true);
				search = Utility.AppendXml(search,"clienttransref",clienttransref,true);
				search = Utility.AppendXml(search,"transtype",transtype,true);
				search = Utility.AppendXml(search,"cardnumber",cardnumber,true);
				search = Utility.AppendXml(search,"cardid",cardid,true);
				search = Utility.AppendXml(search,"cardpart",cardpart,true);
				// clerkname is sent under the element name server.
				search = Utility.AppendXml(search,"server",clerkname,true);
				search = Utility.AppendXml(search,"gateid",gateid.ToString(),true);
				search = Utility.AppendXml(search,"reverseorder",reverseorder,true);
				search = Utility.AppendXml(search,"recurid",recurid.ToString(),true);
				search = Utility.AppendXml(search,"paymenttype",paymenttype,true);
				search = Utility.AppendXml(search,"approved",approved,true);
				search = Utility.AppendXml(search,"hide_voids",hide_voids,true);
				search = Utility.AppendXml(search,"company",company,true);
				search = Utility.AppendXml(search,"merchantdescriptor",merchantdescriptor,true);
				// offset is converted with ToString before being appended, like clientid, gateid
				// and recurid.
				search = Utility.AppendXml(search,"offset",offset.ToString(),true);
				search.Append("</search>");

				// Encodes the complete search document, closing tag included, and appends it after
				// searchxml=.
				return sb.Append(Utility.UrlEncode(search.ToString())).ToString();
			}
		}

		/// <summary>
		/// Customer transaction filters. They use PascalCase names, and ClientId and CustomerId are
		/// strings rather than integers.
		/// </summary>
		public class GetCustomerTransactionsRequest
		{
			public string UserName;
			public string Password;
			public string ClientId;
			public string CustomerId;
			public string ClerkName;
			public bool RecordCountOnly;
			public int MaxRecords;
			public int Offset;
			public bool ReverseOrder;


			public GetCustomerTransactionsRequest()
			{
				Clear();
			}

			public void Clear()
			{
				UserName        = "";
				Password        = "";
				ClientId        = "";
				CustomerId      = "";
				ClerkName       = "";
				RecordCountOnly = false;
				MaxRecords      = 0;
				Offset          = 0;
				ReverseOrder    = false;
			}

			/// <summary>
			/// Encodes all five strings. For example, RecordCountOnly false, MaxRecords 25, Offset
			/// 50 and ReverseOrder true end the body with
			/// RecordCountOnly=False&amp;MaxRecords=25&amp;Offset=50&amp;ReverseOrder=True.
			/// </summary>
			public string Serialize()
			{
				StringBuilder sb = new StringBuilder(128).Append("UserName=");
				sb = Utility.AppendUrlEnc(sb,UserName).Append("&Password=");
				sb = Utility.AppendUrlEnc(sb,Password).Append("&ClientId=");
				sb = Utility.AppendUrlEnc(sb,ClientId).Append("&CustomerId=");
				sb = Utility.AppendUrlEnc(sb,CustomerId).Append("&ClerkName=");
				// bool.ToString yields capitalized True or False, and the integers are appended
				// raw.
				return Utility.AppendUrlEnc(sb,ClerkName)
						.Append("&RecordCountOnly=").Append(RecordCountOnly.ToString())
						.Append("&MaxRecords=")  .Append(MaxRecords)
						.Append("&Offset=")      .Append(Offset)
						.Append("&ReverseOrder=").Append(ReverseOrder.ToString()).ToString();
			}
		}


		/// <summary>
		/// Form fields for the open-auths report. Its dates default to today, unlike the
		/// batch-history, batch-summary and clerk requests.
		/// </summary>
		public class GetOpenAuthsRequest
		{
			public string username;
			public string password;
			public int siteid;
			public string startdate; // mm/dd/yy hh:mm:ss
			public string enddate; // mm/dd/yy hh:mm:ss


			public GetOpenAuthsRequest()
			{
				Clear();
			}
			public GetOpenAuthsRequest(string username,string password,int siteId,string startDate,string endDate)
			{
				Clear();
				this.username = username;
				this.password = password;
				this.siteid = siteId;
				this.startdate = startDate;
				this.enddate = endDate;
			}

			public void Clear()
			{
				username = "";
				password = "";
				siteid = 0;
				// Defaults to today's date, as in SearchTransactionsRequest, written the same way.
				// The other date-range requests default to "".
				startdate = DateTime.Today.ToString("MM/dd/yy", CultureInfo.InvariantCulture);
				enddate = DateTime.Today.ToString("MM/dd/yy", CultureInfo.InvariantCulture);
			}

			public string Serialize()
			{
				StringBuilder sb = new StringBuilder(128).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				sb = Utility.AppendUrlEnc(sb,password).Append("&siteid=").Append(siteid).Append("&startdate=");
				sb = Utility.AppendUrlEnc(sb,startdate).Append("&enddate=");
				return Utility.AppendUrlEnc(sb,enddate).ToString();
			}
		}

		/// <summary>
		/// Selects one closed batch by siteid and batchid. No dates are sent.
		/// </summary>
		public class GetClosedBatchTransactionsRequest
		{
			public string username;
			public string password;
			public int siteid;
			public int batchid;


			public GetClosedBatchTransactionsRequest()
			{
				Clear();
			}
			public GetClosedBatchTransactionsRequest(string username,string password,int siteId,int batchId)
			{
				Clear();
				this.username = username;
				this.password = password;
				this.siteid = siteId;
				this.batchid = batchId;
			}

			public void Clear()
			{
				username = "";
				password = "";
				siteid = 0;
				batchid = 0;
			}

			/// <summary>
			/// Both integers are appended raw after the encoded password.
			/// </summary>
			public string Serialize()
			{
				StringBuilder sb = new StringBuilder(128).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				return Utility.AppendUrlEnc(sb,password)
						.Append("&siteid=")     .Append(siteid)
						.Append("&batchid=")    .Append(batchid)
				.ToString();
			}
		}


		/// <summary>
		/// Only credentials and siteid; the open batch needs no range.
		/// </summary>
		public class GetOpenBatchRequest
		{
			public string username;
			public string password;
			public int siteid;


			public GetOpenBatchRequest()
			{
				Clear();
			}
			public GetOpenBatchRequest(string username,string password,int siteId)
			{
				Clear();
				this.username = username;
				this.password = password;
				this.siteid = siteId;
			}

			public void Clear()
			{
				username = "";
				password = "";
				siteid = 0;
			}

			/// <summary>
			/// The shortest body of these requests: three fields in a fixed order.
			/// </summary>
			public string Serialize()
			{
				StringBuilder sb = new StringBuilder(128).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				return Utility.AppendUrlEnc(sb,password)
						.Append("&siteid=")     .Append(siteid)
				.ToString();
			}
		}


		/// <summary>
		/// Same fields and body shape as GetBatchHistoryRequest, sent to the clerk summary path.
		/// </summary>
		public class GetClerkSummaryRequest
		{
			public string username;
			public string password;
			public int siteid;
			public string startdate; // mm/dd/yy hh:mm:ss
			public string enddate; // mm/dd/yy hh:mm:ss


			public GetClerkSummaryRequest()
			{
				Clear();
			}
			public GetClerkSummaryRequest(string username,string password,int siteId,string startDate,string endDate)
			{
				Clear();
				this.username = username;
				this.password = password;
				this.siteid = siteId;
				this.startdate = startDate;
				this.enddate = endDate;
			}

			public void Clear()
			{
				username = "";
				password = "";
				siteid = 0;
				startdate = "";
				enddate = "";
			}

			public string Serialize()
			{
				StringBuilder sb = new StringBuilder(128).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				sb = Utility.AppendUrlEnc(sb,password).Append("&siteid=").Append(siteid).Append("&startdate=");
				sb = Utility.AppendUrlEnc(sb,startdate).Append("&enddate=");
				return Utility.AppendUrlEnc(sb,enddate).ToString();
			}
		}

		/// <summary>
		/// The clerk summary filters plus clerkid, which is sent under the capitalized name
		/// ClerkId.
		/// </summary>
		public class GetClerkSummaryDetailsRequest
		{
			public string username;
			public string password;
			public int siteid;
			public string startdate; // mm/dd/yy hh:mm:ss
			public string enddate; // mm/dd/yy hh:mm:ss
			public int clerkid;


			public GetClerkSummaryDetailsRequest()
			{
				Clear();
			}
			public GetClerkSummaryDetailsRequest(string username,string password,int siteId,string startDate,string endDate,int clerkId)
			{
				Clear();
				this.username = username;
				this.password = password;
				this.siteid = siteId;
				this.startdate = startDate;
				this.enddate = endDate;
				this.clerkid = clerkId;
			}

			public void Clear()
			{
				username = "";
				password = "";
				siteid = 0;
				startdate = "";
				enddate = "";
				// clerkid defaults to 1, not 0, matching the clerkid default of ClerkSummary.
				clerkid = 1;
			}

			public string Serialize()
			{
				StringBuilder sb = new StringBuilder(128).Append("username=");
				sb = Utility.AppendUrlEnc(sb,username).Append("&password=");
				sb = Utility.AppendUrlEnc(sb,password).Append("&siteid=").Append(siteid).Append("&startdate=");
				sb = Utility.AppendUrlEnc(sb,startdate).Append("&enddate=");
				// clerkid is converted to text and passed through the URL encoder, so a value of 3
				// ends the body with &ClerkId=3.
				sb = Utility.AppendUrlEnc(sb,enddate).Append("&ClerkId=");
				return Utility.AppendUrlEnc(sb,clerkid.ToString()).ToString();
			}
		}
#endregion


#region Replies
        /// <summary>
        /// Result of the open-auths report. The status fields come straight from the HTTP layer,
        /// and openauths is filled only on Success.
        /// </summary>
        public class GetOpenAuthsReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public List<BatchTransaction> openauths;
			public string senddata;
			public string recvdata;


			public GetOpenAuthsReply()
			{
				Clear();
			}
			/// <summary>
			/// Internal: built only by the report methods from an HttpPostReply. Callers outside
			/// the assembly use the parameterless form.
			/// </summary>
			internal GetOpenAuthsReply(HttpPostReply httpReply,bool isDebug)
			{
				response      = httpReply.response;
				responsecode  = httpReply.responsecode;
				description   = httpReply.description;
				responseurl   = httpReply.responseurl;

				// senddata and recvdata are copied only when isDebug is true; otherwise they are
				// empty strings.
				this.senddata = isDebug?httpReply.senddata:"";
				this.recvdata = isDebug?httpReply.recvdata:"";

				// Success is a case-insensitive substring test, so SUCCESS or "Success: done" both
				// count. A null response counts as failure and yields an empty list.
				openauths     = httpReply.response!=null && httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) != -1
					? BatchTransaction.GetBatchTransactions(Utility.XMLExtract(httpReply.recvdata,"openauthreport",false,false))
					: new List<BatchTransaction>();
			}

			public void Clear()
			{
				response        = "";
				responsecode    = "";
				description     = "";
				responseurl     = "";
				// Empties the existing list in place, so any caller still holding that list sees
				// it cleared. The null branch covers the first call from the constructor.
				if(openauths != null) openauths.Clear(); else openauths = new List<BatchTransaction>();
				senddata        = "";
				recvdata        = "";
			}
		}

		/// <summary>
		/// Result of the transaction search, with the matched Transaction records and the server's
		/// recordcount text.
		/// </summary>
		public class SearchTransactionsReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public List<Transaction> transactions;
			public string senddata;
			public string recvdata;
			public string recordcount { get; set; }


			public SearchTransactionsReply()
			{
				Clear();
			}
			/// <summary>
			/// On a non-Success response it returns early with an empty list and leaves recordcount
			/// null.
			/// </summary>
			internal SearchTransactionsReply(HttpPostReply httpReply,bool isDebug)
			{
				response      = httpReply.response;
				responsecode  = httpReply.responsecode;
				description   = httpReply.description;
				responseurl   = httpReply.responseurl;
				this.senddata = isDebug?httpReply.senddata:"";
				this.recvdata = isDebug?httpReply.recvdata:"";
				
				// Same case-insensitive Success test as the other replies, inverted to return
				// early.
				if(httpReply.response==null || httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) == -1)
				{
					transactions = new List<Transaction>();
					return;
				}
				
				// recordcount is taken from anywhere in the received text, outside the
				// Transactions element.
				this.recordcount = Utility.XMLExtract(httpReply.recvdata,"recordcount",false,false);
				transactions     = GetTransactions(Utility.XMLExtract(httpReply.recvdata,"Transactions",false,false));
			}

			/// <summary>
			/// Private parser; the same code appears in GetCustomerTransactionsReply. Exceptions
			/// are swallowed, keeping the records already added.
			/// </summary>
			static List<Transaction> GetTransactions(string xml)
			{
				List<Transaction> list = new List<Transaction>();

				try
				{
					var tags = Utility.GetXmlTagValues(xml,"Transaction");
					foreach(var tag in tags)
					{
						list.Add(new Transaction(tag));
					}
				}
				catch{}

				return list;
			}

			public void Clear()
			{
				response     = "";
				responsecode = "";
				description  = "";
				responseurl  = "";
				// Assigns a new list instead of clearing the old one, so a list a caller took
				// earlier keeps its items, unlike the other replies' Clear.
				transactions = new List<Transaction>();
				senddata     = "";
				recvdata     = "";
				recordcount  = "";
			}
		}

		/// <summary>
		/// Result of the customer transactions report, with the same shape as
		/// SearchTransactionsReply.
		/// </summary>
		public class GetCustomerTransactionsReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public List<Transaction> transactions;
			public string senddata;
			public string recvdata;
			public string recordcount { get; set; }


			public GetCustomerTransactionsReply()
			{
				Clear();
			}
			internal GetCustomerTransactionsReply(HttpPostReply httpReply,bool isDebug)
			{
				response      = httpReply.response;
				responsecode  = httpReply.responsecode;
				description   = httpReply.description;
				responseurl   = httpReply.responseurl;
				this.senddata = isDebug?httpReply.senddata:"";
				this.recvdata = isDebug?httpReply.recvdata:"";
				
				if(httpReply.response==null || httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) == -1)
				{
					transactions = new List<Transaction>();
					return;
				}
				
				this.recordcount = Utility.XMLExtract(httpReply.recvdata,"recordcount",false,false);
				transactions     = GetTransactions(Utility.XMLExtract(httpReply.recvdata,"Transactions",false,false));
			}

			static List<Transaction> GetTransactions(string xml)
			{
				List<Transaction> list = new List<Transaction>();

				try
				{
					var tags = Utility.GetXmlTagValues(xml,"Transaction");
					foreach(var tag in tags)
					{
						list.Add(new Transaction(tag));
					}
				}
				catch{}

				return list;
			}

			public void Clear()
			{
				response     = "";
				responsecode = "";
				description  = "";
				responseurl  = "";
				// Clears the existing list in place, so earlier references to it become empty too.
				if(transactions != null) transactions.Clear(); else transactions = new List<Transaction>();
				senddata     = "";
				recvdata     = "";
				recordcount  = "";
			}
		}

		/// <summary>
		/// Result of the expiration lookup: status fields plus one expdate string.
		/// </summary>
		public class GetExpirationDateReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string expdate;
			public string senddata;
			public string recvdata;


			public GetExpirationDateReply()
			{
				Clear();
			}
			internal GetExpirationDateReply(HttpPostReply httpReply,bool isDebug)
			{
				response      = httpReply.response;
				responsecode  = httpReply.responsecode;
				description   = httpReply.description;
				responseurl   = httpReply.responseurl;
				this.senddata = isDebug?httpReply.senddata:"";
				this.recvdata = isDebug?httpReply.recvdata:"";

				// Only a Success response gets the expdate value; otherwise it is empty.
				expdate       = httpReply.response!=null && httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) != -1
					? Utility.XMLExtract(httpReply.recvdata,"expdate",false,false)
					: "";
			}

			public void Clear()
			{
				response     = "";
				responsecode = "";
				description  = "";
				responseurl  = "";
				expdate      = "";
				senddata     = "";
				recvdata     = "";
			}
		}

		/// <summary>
		/// Result of the transaction-details lookup, holding one Transaction rather than a list.
		/// </summary>
		public class GetTransactionDetailsReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public Transaction transaction;
			public string senddata;
			public string recvdata;


			public GetTransactionDetailsReply()
			{
				Clear();
			}
			internal GetTransactionDetailsReply(HttpPostReply httpReply,bool isDebug)
			{
				response      = httpReply.response;
				responsecode  = httpReply.responsecode;
				description   = httpReply.description;
				responseurl   = httpReply.responseurl;
				this.senddata = isDebug?httpReply.senddata:"";
				this.recvdata = isDebug?httpReply.recvdata:"";
				
				// On failure the transaction is a new blank Transaction, not null, so callers can
				// read its fields without a null check.
				transaction   = httpReply.response!=null && httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) != -1
					? new Transaction(Utility.XMLExtract(httpReply.recvdata,"Transaction",true,false))
					: new Transaction();
			}

			public void Clear()
			{
				response     = "";
				responsecode = "";
				description  = "";
				responseurl  = "";
				// Resets the existing Transaction in place, so a reference a caller took earlier
				// is blanked too.
				if(transaction != null) transaction.Clear(); else transaction = new Transaction();
				senddata     = "";
				recvdata     = "";
			}
		}

		/// <summary>
		/// Result of the daily summary. Every total is kept as the text the server returned.
		/// </summary>
		public class GetDailySummaryReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string totaltransactions;
			public string salesamount;
			public string creditamount;
			public string netamount;
			public string netvisa;
			public string netmastercard;
			public string netamex;
			public string netdiscover;
			public string netdiners;
			public string netjcb;
			public string netpindebit;
			public string netpaperchecks;
			public string netelectronicchecks;
			public string netgiftcards;
			public string senddata;
			public string recvdata;


			public GetDailySummaryReply()
			{
				Clear();
			}
			internal GetDailySummaryReply(HttpPostReply httpReply,bool isDebug)
			{
				response            = httpReply.response;
				responsecode        = httpReply.responsecode;
				description         = httpReply.description;
				responseurl         = httpReply.responseurl;
				this.senddata       = isDebug?httpReply.senddata:"";
				this.recvdata       = isDebug?httpReply.recvdata:"";
				
				// A missing or non-Success response empties all fourteen totals in one chained
				// assignment and returns.
				if(httpReply.response==null || httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) == -1)
				{
					totaltransactions      = salesamount = creditamount = netamount = netvisa = netmastercard = netamex = netdiscover = netdiners = netjcb = netpindebit = netpaperchecks = netelectronicchecks = netgiftcards = "";
					return;
				}
				
				// Every total is extracted from the whole received text, so each tag name must be
				// unique in that text to hit the intended value.
				string xml                   = httpReply.recvdata;
				totaltransactions           = Utility.XMLExtract(xml,"totaltransactions",false,false);
				salesamount                  = Utility.XMLExtract(xml,"salesamount",false,false);
				creditamount                 = Utility.XMLExtract(xml,"creditamount",false,false);
				netamount                    = Utility.XMLExtract(xml,"netamount",false,false);
				netvisa                      = Utility.XMLExtract(xml,"netvisa",false,false);
				netmastercard                = Utility.XMLExtract(xml,"netmastercard",false,false);
				netamex                      = Utility.XMLExtract(xml,"netamex",false,false);
				netdiscover                  = Utility.XMLExtract(xml,"netdiscover",false,false);
				netdiners                    = Utility.XMLExtract(xml,"netdiners",false,false);
				netjcb                       = Utility.XMLExtract(xml,"netjcb",false,false);
				netpindebit                  = Utility.XMLExtract(xml,"netpindebit",false,false);
				netpaperchecks              = Utility.XMLExtract(xml,"netpaperchecks",false,false);
				netelectronicchecks         = Utility.XMLExtract(xml,"netelectronicchecks",false,false);
				netgiftcards               = Utility.XMLExtract(xml,"netgiftcards",false,false);
			}

			public void Clear()
			{
				response            = "";
				responsecode        = "";
				description         = "";
				responseurl         = "";
				totaltransactions   = "";
				salesamount         = "";
				creditamount        = "";
				netamount           = "";
				netvisa             = "";
				netmastercard       = "";
				netamex             = "";
				netdiscover         = "";
				netdiners           = "";
				netjcb              = "";
				netpindebit         = "";
				netpaperchecks      = "";
				netelectronicchecks = "";
				netgiftcards       = "";
				senddata            = "";
				recvdata            = "";
			}
		}

		/// <summary>
		/// Result of the batch summary, with three values kept as raw strings.
		/// </summary>
		public class GetBatchSummaryReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			/// <summary>
			/// batches holds the extracted text of the batches element, not a parsed list.
			/// </summary>
			public string batches;
			public string recordcount;
			public string amount;
			public string senddata;
			public string recvdata;


			public GetBatchSummaryReply()
			{
				Clear();
			}
			internal GetBatchSummaryReply(HttpPostReply httpReply,bool isDebug)
			{
				response      = httpReply.response;
				responsecode  = httpReply.responsecode;
				description   = httpReply.description;
				responseurl   = httpReply.responseurl;
				this.senddata = isDebug?httpReply.senddata:"";
				this.recvdata = isDebug?httpReply.recvdata:"";
				
				// The three values are emptied when the response lacks Success.
				if(httpReply.response==null || httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) == -1)
				{
					batches = recordcount = amount = "";
					return;
				}
				
				string xml        = httpReply.recvdata;
				batches           = Utility.XMLExtract(xml,"batches",false,false);
				recordcount       = Utility.XMLExtract(xml,"recordcount",false,false);
				amount            = Utility.XMLExtract(xml,"amount",false,false);
			}

			public void Clear()
			{
				response      = "";
				responsecode  = "";
				description   = "";
				responseurl   = "";
				batches       = "";
				recordcount   = "";
				amount        = "";
				senddata      = "";
				recvdata      = "";
			}
		}

		/// <summary>
		/// Result of the batch-history report, with the batches parsed into BatchRecord items.
		/// </summary>
		public class GetBatchHistoryReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public List<BatchRecord> batches;
			public string senddata;
			public string recvdata;


			public GetBatchHistoryReply()
			{
				Clear();
			}
			internal GetBatchHistoryReply(HttpPostReply httpReply,bool isDebug)
			{
				response      = httpReply.response;
				responsecode  = httpReply.responsecode;
				description   = httpReply.description;
				responseurl   = httpReply.responseurl;
				this.senddata = isDebug?httpReply.senddata:"";
				this.recvdata = isDebug?httpReply.recvdata:"";
				
				// Records come from the Batches element only when the response contains Success;
				// otherwise the list is new and empty.
				batches       = httpReply.response!=null && httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) != -1
					? GetBatchRecords(Utility.XMLExtract(httpReply.recvdata,"Batches",false,false))
					: new List<BatchRecord>();
			}

			/// <summary>
			/// Private parser over BatchRecord tags. Any exception stops it silently and keeps the
			/// records built so far.
			/// </summary>
			static List<BatchRecord> GetBatchRecords(string xml)
			{
				List<BatchRecord> list = new List<BatchRecord>();

				try
				{
					var tags = Utility.GetXmlTagValues(xml,"BatchRecord");
					foreach(var tag in tags)
					{
						list.Add(new BatchRecord(tag));
					}
				}
				catch{}

				return list;
			}

			public void Clear()
			{
				response     = "";
				responsecode = "";
				description  = "";
				responseurl  = "";
				// Clears the list in place; the null branch handles the first call from the
				// parameterless constructor.
				if(batches != null) batches.Clear(); else batches = new List<BatchRecord>();
				senddata     = "";
				recvdata     = "";
			}
		}

		/// <summary>
		/// Result of the settled-batch report, with SettledBatchRecord items.
		/// </summary>
		public class GetSettledBatchHistoryReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public List<SettledBatchRecord> settledbatches;
			public string senddata;
			public string recvdata;


			public GetSettledBatchHistoryReply()
			{
				Clear();
			}
			internal GetSettledBatchHistoryReply(HttpPostReply httpReply,bool isDebug)
			{
				response      = httpReply.response;
				responsecode  = httpReply.responsecode;
				description   = httpReply.description;
				responseurl   = httpReply.responseurl;
				this.senddata = isDebug?httpReply.senddata:"";
				this.recvdata = isDebug?httpReply.recvdata:"";
				
				// Parsed from the SettledBatches element only on Success.
				settledbatches= httpReply.response!=null && httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) != -1
					? GetSettledBatchRecords(Utility.XMLExtract(httpReply.recvdata,"SettledBatches",false,false))
					: new List<SettledBatchRecord>();
			}

			/// <summary>
			/// The same pattern as GetBatchRecords for SettledBatchRecord tags; a failure leaves a
			/// partial list.
			/// </summary>
			static List<SettledBatchRecord> GetSettledBatchRecords(string xml)
			{
				List<SettledBatchRecord> list = new List<SettledBatchRecord>();

				try
				{
					var tags = Utility.GetXmlTagValues(xml,"SettledBatchRecord");
					foreach(var tag in tags)
					{
						list.Add(new SettledBatchRecord(tag));
					}
				}
				catch{}

				return list;
			}

			public void Clear()
			{
				response         = "";
				responsecode     = "";
				description      = "";
				responseurl      = "";
				if(settledbatches != null) settledbatches.Clear(); else settledbatches = new List<SettledBatchRecord>();
				senddata         = "";
				recvdata         = "";
			}
		}

		/// <summary>
		/// Result of the closed-batch report. Despite the name batches, the list holds
		/// BatchTransaction rows.
		/// </summary>
		public class GetClosedBatchTransactionsReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public List<BatchTransaction> batches;
			public string senddata;
			public string recvdata;


			public GetClosedBatchTransactionsReply()
			{
				Clear();
			}
			internal GetClosedBatchTransactionsReply(HttpPostReply httpReply,bool isDebug)
			{
				response      = httpReply.response;
				responsecode  = httpReply.responsecode;
				description   = httpReply.description;
				responseurl   = httpReply.responseurl;
				this.senddata = isDebug?httpReply.senddata:"";
				this.recvdata = isDebug?httpReply.recvdata:"";
				
				// Reuses BatchTransaction.GetBatchTransactions on the closebatchreport element.
				batches       = httpReply.response!=null && httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) != -1
						? BatchTransaction.GetBatchTransactions(Utility.XMLExtract(httpReply.recvdata,"closebatchreport",false,false))
						: new List<BatchTransaction>();
			}

			public void Clear()
			{
				response     = "";
				responsecode = "";
				description  = "";
				responseurl  = "";
				if(batches != null) batches.Clear(); else batches = new List<BatchTransaction>();
				senddata     = "";
				recvdata     = "";
			}
		}

		/// <summary>
		/// Result of the open-batch report, holding BatchTransaction rows in openbatchs.
		/// </summary>
		public class GetOpenBatchReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public List<BatchTransaction> openbatchs;
			public string senddata;
			public string recvdata;


			public GetOpenBatchReply()
			{
				Clear();
			}
			internal GetOpenBatchReply(HttpPostReply httpReply,bool isDebug)
			{
				response      = httpReply.response;
				responsecode  = httpReply.responsecode;
				description   = httpReply.description;
				responseurl   = httpReply.responseurl;
				this.senddata = isDebug?httpReply.senddata:"";
				this.recvdata = isDebug?httpReply.recvdata:"";
				
				// Reuses the shared BatchTransaction parser on the openbatchreport element.
				openbatchs    = httpReply.response!=null && httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) != -1
						? BatchTransaction.GetBatchTransactions(Utility.XMLExtract(httpReply.recvdata,"openbatchreport",false,false))
						: new List<BatchTransaction>();
			}

			public void Clear()
			{
				response     = "";
				responsecode = "";
				description  = "";
				responseurl  = "";
				if(openbatchs != null) openbatchs.Clear(); else openbatchs = new List<BatchTransaction>();
				senddata     = "";
				recvdata     = "";
			}
		}

		/// <summary>
		/// Result of the clerk summary report.
		/// </summary>
		public class GetClerkSummaryReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public List<ClerkSummary> clerksummaries;
			public string senddata;
			public string recvdata;


			public GetClerkSummaryReply()
			{
				Clear();
			}
			internal GetClerkSummaryReply(HttpPostReply httpReply,bool isDebug)
			{
				response         = httpReply.response;
				responsecode     = httpReply.responsecode;
				description      = httpReply.description;
				responseurl      = httpReply.responseurl;
				this.senddata    = isDebug?httpReply.senddata:"";
				this.recvdata    = isDebug?httpReply.recvdata:"";
				
				// Rows come from ClerkSummary.GetClerkSummaries on the clerksummaries element,
				// only on Success.
				clerksummaries   = httpReply.response!=null && httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) != -1
					? ClerkSummary.GetClerkSummaries(Utility.XMLExtract(httpReply.recvdata,"clerksummaries",false,false))
					: new List<ClerkSummary>();
			}

			public void Clear()
			{
				response      = "";
				responsecode  = "";
				description   = "";
				responseurl   = "";
				if(clerksummaries != null) clerksummaries.Clear(); else clerksummaries = new List<ClerkSummary>();
				senddata      = "";
				recvdata      = "";
			}
		}

		/// <summary>
		/// Result of the clerk detail report.
		/// </summary>
		public class GetClerkSummaryDetailsReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public List<ClerkSummaryDetails> clerksummarydetails;
			public string senddata;
			public string recvdata;


			public GetClerkSummaryDetailsReply()
			{
				Clear();
			}
			internal GetClerkSummaryDetailsReply(HttpPostReply httpReply,bool isDebug)
			{
				response             = httpReply.response;
				responsecode         = httpReply.responsecode;
				description          = httpReply.description;
				responseurl          = httpReply.responseurl;
				this.senddata        = isDebug?httpReply.senddata:"";
				this.recvdata        = isDebug?httpReply.recvdata:"";
				
				// Rows come from ClerkTransaction tags inside the ClerkTransactions element, only
				// on Success.
				clerksummarydetails  = httpReply.response!=null && httpReply.response.IndexOf("Success",StringComparison.OrdinalIgnoreCase) != -1
					? ClerkSummaryDetails.GetClerkSummaryDetails(Utility.XMLExtract(httpReply.recvdata,"ClerkTransactions",false,false))
					: new List<ClerkSummaryDetails>();
			}

			public void Clear()
			{
				response         = "";
				responsecode     = "";
				description      = "";
				responseurl      = "";
				// Clears the existing list in place, as most replies here do;
				// SearchTransactionsReply instead assigns a new list.
				if(clerksummarydetails != null) clerksummarydetails.Clear(); else clerksummarydetails = new List<ClerkSummaryDetails>();
				senddata         = "";
				recvdata         = "";
			}
		}
#endregion
	}
}
