/*
 * Wraps a payment gateway's transaction, batch-close, completion, surcharge, convenience-fee,
 * BIN-count and health-card calls as typed request and reply classes. Each request resets its
 * fields in Clear and turns them into a form-encoded body in Serialize. Each async method posts
 * that body, either to transURL plus a fixed path or through a caller's HttpClient, and wraps the
 * raw result in an HttpPostReply. The matching reply constructor then pulls values out with
 * Utility.XMLExtract. Settings such as transURL, Proxy and debug live on a lazily created TaldeTo
 * parent, and debug decides whether the raw sent and received text is kept.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

using TaldeTo;

namespace TaldeTo
{
	/// <summary>
	/// Entry point for the calls. It keeps only AddVersionHeader and the Parent link, and builds a
	/// new Http wrapper on every call instead of reusing one. Each of the seven operations comes
	/// three ways: a blocking method, an async method that uses transURL and Proxy, and an async
	/// overload that posts through a caller's HttpClient.
	/// </summary>
	public class Transact
	{
		/// <summary>
		/// Holds every connection setting that the properties below forward to. The parameterless
		/// constructor leaves it null, and any property access fills it. Assigning one shared
		/// TaldeTo makes several Transact objects read and write the same URLs, proxy and debug
		/// flag.
		/// </summary>
		public TaldeTo Parent;

		/// <summary>
		/// Base address that each transURL-based call prefixes to its endpoint path. The two are
		/// joined as plain strings, so a transURL ending in a slash yields a doubled slash before
		/// the path. A blank value makes every transURL-based async method return a local Fail
		/// reply instead of posting.
		/// </summary>
		public string transURL
		{
			get
			{
				// Reading a setting also creates the parent, so even a getter has the side effect
				// of allocating a default TaldeTo.
				if (Parent == null) Parent = new TaldeTo();

				return Parent.transURL;
			}
			set
			{
				if (Parent == null) Parent = new TaldeTo();

				Parent.transURL = value;
			}
		}

		/// <summary>
		/// No method in this class reads statsURL; it is only stored on the parent, and the
		/// constructors that take two URLs set it alongside transURL.
		/// </summary>
		public string statsURL
		{
			get
			{
				if (Parent == null) Parent = new TaldeTo();

				return Parent.statsURL;
			}
			set
			{
				if (Parent == null) Parent = new TaldeTo();

				Parent.statsURL = value;
			}
		}

		/// <summary>
		/// Passed into each Http created by the transURL-based methods. The HttpClient overloads
		/// pass null instead, so a proxy set here has no effect on them.
		/// </summary>
		public IWebProxy Proxy
		{
			get
			{
				if (Parent == null) Parent = new TaldeTo();

				return Parent.Proxy;
			}
			set
			{
				if (Parent == null) Parent = new TaldeTo();

				Parent.Proxy = value;
			}
		}

		/// <summary>
		/// Only forwarded to the parent; none of the posting methods in this class read it.
		/// </summary>
		public bool UsePreconfigProxy
		{
			get
			{
				if (Parent == null) Parent = new TaldeTo();

				return Parent.UsePreconfigProxy;
			}
			set
			{
				if (Parent == null) Parent = new TaldeTo();

				Parent.UsePreconfigProxy = value;
			}
		}

		/// <summary>
		/// Read at the moment each reply object is built. True keeps senddata and recvdata on the
		/// reply, and false leaves both empty. Because it is read after the post completes,
		/// changing it while a call is in flight affects that call's reply.
		/// </summary>
		public bool debug
		{
			get
			{
				if (Parent == null) Parent = new TaldeTo();

				return Parent.debug;
			}
			set
			{
				if (Parent == null) Parent = new TaldeTo();

				Parent.debug = value;
			}
		}




		//Transact
		private const string PROCESS_TRANSACTION_BASE_URL = "/wswebservices/transact.asmx/ProcessTransaction";
		/// <summary>
		/// Endpoint paths that are appended to transURL or resolved against an HttpClient
		/// BaseAddress. CloseBatch picks between this path and the V2 path by request.checks; each
		/// other call uses one fixed path. Every path starts with a slash. In the HttpClient
		/// overloads this matters, because Uri resolution lets a rooted path replace any path
		/// already present in BaseAddress.
		/// </summary>
		private const string CLOSE_BATCH_BASE_URL = "/wswebservices/transact.asmx/CloseBatch";
		private const string CLOSE_BATCH_V2_BASE_URL = "/wswebservices/transact.asmx/CloseBatchV2";
		private const string PROCESS_TRANSACTION_COMPLETION_BASE_URL = "/soft/ProcessTransactionCompletion.asp";
		private const string GET_SURCHARGE_BASE_URL = "/soft/getsurcharge.asp";
		private const string GET_CONVENIENCE_FEE_BASE_URL = "/soft/getconveniencefee.asp";
		private const string GET_BIN_COUNT_BASE_URL = "/soft/getbincount.asp";
		private const string GET_HEALTH_CARD_BASE_URL = "/soft/gethealthcard.asp";

        /// <summary>
        /// Copied onto every Http instance just before it posts, in both overload families.
        /// Changing it therefore affects the next call, not one already running.
        /// </summary>
        public bool AddVersionHeader { get; set; } = true;




        //Transact
		public class ProcessTransactionRequest
		{
			/// <summary>
			/// Request sent by ProcessTransaction. The four ids clientid, siteid, priceid and
			/// gateid are ints; everything else is a string. Amounts and flags therefore travel
			/// exactly as the caller formats them, and nothing here parses or checks them. Both
			/// constructors leave every string empty rather than null by calling Clear.
			/// </summary>
			public string username { get; set; }
			public string password { get; set; }
			public int clientid { get; set; }
			public int siteid { get; set; }
			public int priceid { get; set; }
			public string key { get; set; }

			//optional tags
			public string product { get; set; }
			public string version { get; set; }
			public string postype { get; set; }
			public string kiosk { get; set; }
			public string readerpresent { get; set; }
			public string pinpadpresent { get; set; }
			public string contactlessreader { get; set; }
			public string chipreaderpresent { get; set; }
			public string encryption_device { get; set; }
			public string encryption_type { get; set; }
			public string encryption_key { get; set; }
			public string deviceid { get; set; }
			public string devicemake { get; set; }
			public string devicemodel { get; set; }
			public string deviceserialno { get; set; }

			public string firstname { get; set; }
			public string lastname { get; set; }
			public string address { get; set; }
			public string city { get; set; }
			public string state { get; set; }
			public string zip { get; set; }
			public string country { get; set; }
			public string phone { get; set; }
			public string email { get; set; }
			public string birthdate { get; set; }
			public string driverlic { get; set; }
			public string ssn { get; set; }
			public string customerid { get; set; }
			/// <summary>
			/// Zero is the cleared value. Serialize and ToXML still write it as a gateid element
			/// with the text 0, unlike the lookup requests, which send zero as an empty field.
			/// </summary>
			public int gateid { get; set; }
			/// <summary>
			/// Written under the tag use_pooled by ToXML and Serialize, and read back from that
			/// same tag by FromXML. Renaming the property does not change the wire name.
			/// </summary>
			public string usepooled { get; set; }

			public string processor_token { get; set; }
			public string temporary_token { get; set; }

			public string cardtype { get; set; }
			public string corporatecard { get; set; }
			public string trackdata { get; set; }
			public string cardnumber { get; set; }
			public string expmonth { get; set; }
			public string expyear { get; set; }
			public string cvv2 { get; set; }
			public string pinblockdata { get; set; }
			public string pinblock { get; set; }
			public string ksn { get; set; }

			public string checks { get; set; }
			public string micrreader { get; set; }
			public string accttype { get; set; }
			public string checktype { get; set; }
			public string routeno { get; set; }
			public string accountno { get; set; }
			public string checkno { get; set; }
			public string micr { get; set; }
			public string serialno { get; set; }
			public string statecode { get; set; }
			public string achcode { get; set; }

			public string transtype { get; set; }
			public string amount { get; set; }
			public string clienttransref { get; set; }
			public string po { get; set; }
			public string salestax { get; set; }
			public string salestaxtype { get; set; }
			public string authcode { get; set; }
			public string cashback { get; set; }
			public string surcharge { get; set; }
			public string conveniencefee { get; set; }
			public string gratuity { get; set; }
			public string allow_partial { get; set; }
			public string allow_duplicates { get; set; }
			public string blind_credit { get; set; }
			public string extra_credit { get; set; }
			public string recurring { get; set; }
			public string installmentcount { get; set; }
			public string installmentseqno { get; set; }

			public string billpayment { get; set; }
			public string debtindicator { get; set; }
			public string clientip { get; set; }
			public string clerkname { get; set; }
			public string cardpresent { get; set; }
			public string contactless { get; set; }
			public string deferred_authorization { get; set; }

			//email reciep
			public string send_email { get; set; }
			public string send_cc { get; set; }
			public string send_sms { get; set; }
			public string cc_email { get; set; }

			//extra deviceinfo
			public string emvkernel { get; set; }
			public string emvtags { get; set; }
			public string emvmode { get; set; }
			public string company { get; set; }
			public string comment { get; set; }
			
			public string dllversion { get; set; }

			/// <summary>
			/// Free-form name/value extras. Both constructors create this dictionary before calling
			/// Clear, because Clear empties it and would throw on null. FromXML replaces the
			/// dictionary instead of emptying it, so a reference taken earlier stops tracking the
			/// request.
			/// </summary>
			public Dictionary<string, string> industry_specifics { get; set; }

			/// <summary>
			/// The dictionary must exist before Clear runs; swapping these two statements would
			/// throw a NullReferenceException inside Clear.
			/// </summary>
			public ProcessTransactionRequest()
			{
				this.industry_specifics = new Dictionary<string, string>();

				Clear();
			}

			/// <summary>
			/// Credentials are set after Clear because Clear blanks username and password. A later
			/// call to Clear wipes them again.
			/// </summary>
			public ProcessTransactionRequest(string username, string password)
			{
				this.industry_specifics = new Dictionary<string, string>();

				Clear();

				this.username = username;
				this.password = password;
			}

			/// <summary>
			/// Resets every string to empty, every int to zero and the extras dictionary to empty,
			/// with one exception: clientip is refilled by a fresh local host lookup. Each Clear
			/// therefore does DNS work and may return a different address after network changes.
			/// </summary>
			public void Clear()
			{
				this.username = "";
				this.password = "";
				this.clientid = 0;
				this.siteid = 0;
				this.priceid = 0;
				this.key = "";

				this.product = "";
				this.version = "";
				this.postype = "";
				this.kiosk = "";
				this.readerpresent = "";
				this.pinpadpresent = "";
				this.contactlessreader = "";
				this.chipreaderpresent = "";
				this.encryption_device = "";
				this.encryption_type = "";
				this.encryption_key = "";
				this.deviceid = "";

				this.firstname = "";
				this.lastname = "";
				this.address = "";
				this.city = "";
				this.state = "";
				this.zip = "";
				this.country = "";
				this.phone = "";
				this.email = "";
				this.birthdate = "";
				this.driverlic = "";
				this.ssn = "";
				this.customerid = "";
				this.gateid = 0;
				this.usepooled = "";

				this.processor_token = "";
				this.temporary_token = "";

				this.cardtype = "";
				this.corporatecard = "";
				this.trackdata = "";
				this.cardnumber = "";
				this.expmonth = "";
				this.expyear = "";
				this.cvv2 = "";
				this.pinblockdata = "";
				this.pinblock = "";
				this.ksn = "";

				this.checks = "";
				this.micrreader = "";
				this.accttype = "";
				this.checktype = "";
				this.routeno = "";
				this.accountno = "";
				this.checkno = "";
				this.micr = "";
				this.serialno = "";
				this.statecode = "";
				this.achcode = "";

				this.transtype = "";
				this.amount = "";
				this.clienttransref = "";
				this.po = "";
				this.salestax = "";
				this.salestaxtype = "";
				this.authcode = "";
				this.cashback = "";
				this.surcharge = "";
				this.conveniencefee = "";
				this.gratuity = "";
				this.allow_partial = "";
				this.allow_duplicates = "";
				this.blind_credit = "";
				this.extra_credit = "";
				this.recurring = "";
				this.installmentcount = "";
				this.installmentseqno = "";

				this.billpayment = "";
				this.debtindicator = "";
				// The only field not left blank. It takes this machine's own address from
				// GetClientIp, or an empty string when the lookup fails. A caller that needs a
				// different address here must set it after Clear.
				this.clientip = GetClientIp();
				this.clerkname = "";
				this.cardpresent = "";
				this.contactless = "";

				this.send_email = "";
				this.send_cc = "";
				this.send_sms = "";
				this.cc_email = "";

				this.devicemake = "";
				this.devicemodel = "";
				this.deviceserialno = "";
				this.emvkernel = "";
				this.emvtags = "";
				this.emvmode = "";
				this.dllversion = "";
				this.deferred_authorization = "";

				this.company = "";
				this.comment = "";

				// Empties the existing dictionary in place, so a reference obtained before Clear
				// sees the emptied contents.
				this.industry_specifics.Clear();

			}

		/// <summary>
		/// Resolves the local host name and returns the first IPv4 address in the order the lookup
		/// gives, else the first IPv6 one, else an empty string. For a list holding an IPv6 entry
		/// followed by an IPv4 entry, the IPv4 one is returned. Any exception from the DNS calls is
		/// caught and also yields an empty string, so Clear never fails because of the lookup.
		/// </summary>
		private static string GetClientIp()
		{
			try
			{
				IPAddress[] ips = Dns.GetHostAddresses(Dns.GetHostName());
				// An empty result returns at once; both scans would find nothing and end at the
				// same empty string anyway.
				if (ips.Length == 0) return "";

				// Prefer IPv4
				foreach (IPAddress ip in ips)
				{
					if (ip.AddressFamily == AddressFamily.InterNetwork)
						return ip.ToString();
				}

				// Fallback: IPv6
				foreach (IPAddress ip in ips)
				{
					if (ip.AddressFamily == AddressFamily.InterNetworkV6)
						return ip.ToString();
				}

				return "";
			}
			catch
			{
				return "";
			}
		}


		/// <summary>
		/// Builds a ProcessTransactionRequest element with one child per field, using the same tag
		/// names that FromXML reads. Unlike Serialize, it writes every field with AppendXml, turns
		/// the ints to text with ToString, keeps version under its own name and does not rename
		/// clienttransref. The 4096 capacity is only the starting size of the builder; longer
		/// output grows it.
		/// </summary>
		public string ToXML()
			{
				return new StringBuilder(4096)
				.Append("<ProcessTransactionRequest>")
				.AppendXml("username", this.username, true)
				.AppendXml("password", this.password, true)
				.AppendXml("clientid", this.clientid.ToString())
				.AppendXml("siteid", this.siteid.ToString())
				.AppendXml("priceid", this.priceid.ToString())
				.AppendXml("key", this.key, true)

				.AppendXml("product", this.product, true)
				.AppendXml("version", this.version, true)
				.AppendXml("postype", this.postype, true)
				.AppendXml("kiosk", this.kiosk, true)
				.AppendXml("readerpresent", this.readerpresent, true)
				.AppendXml("pinpadpresent", this.pinpadpresent, true)
				.AppendXml("contactlessreader", this.contactlessreader, true)
				.AppendXml("chipreaderpresent", this.chipreaderpresent, true)
				.AppendXml("encryption_device", this.encryption_device, true)
				.AppendXml("encryption_type", this.encryption_type, true)
				.AppendXml("encryption_key", this.encryption_key, true)
				.AppendXml("deviceid", this.deviceid, true)

				.AppendXml("firstname", this.firstname, true)
				.AppendXml("lastname", this.lastname, true)
				.AppendXml("address", this.address, true)
				.AppendXml("city", this.city, true)
				.AppendXml("state", this.state, true)
				.AppendXml("zip", this.zip, true)
				.AppendXml("country", this.country, true)
				.AppendXml("phone", this.phone, true)
				.AppendXml("email", this.email, true)
				.AppendXml("birthdate", this.birthdate, true)
				.AppendXml("driverlic", this.driverlic, true)
				.AppendXml("ssn", this.ssn, true)
				.AppendXml("customerid", this.customerid, true)
				.AppendXml("gateid", this.gateid.ToString())
				.AppendXml("use_pooled", this.usepooled, true)

				.AppendXml("processor_token", this.processor_token, true)
				.AppendXml("temporary_token", this.temporary_token, true)

				.AppendXml("cardtype", this.cardtype, true)
				.AppendXml("corporatecard", this.corporatecard, true)
				.AppendXml("trackdata", this.trackdata, true)
				.AppendXml("cardnumber", this.cardnumber, true)
				.AppendXml("expmonth", this.expmonth, true)
				.AppendXml("expyear", this.expyear, true)
				.AppendXml("cvv2", this.cvv2, true)
				.AppendXml("pinblockdata", this.pinblockdata, true)
				.AppendXml("pinblock", this.pinblock, true)
				.AppendXml("ksn", this.ksn, true)

				.AppendXml("checks", this.checks, true)
				.AppendXml("micrreader", this.micrreader, true)
				.AppendXml("accttype", this.accttype, true)
				.AppendXml("checktype", this.checktype, true)
				.AppendXml("routeno", this.routeno, true)
				.AppendXml("accountno", this.accountno, true)
				.AppendXml("checkno", this.checkno, true)
				.AppendXml("micr", this.micr, true)
				.AppendXml("serialno", this.serialno, true)
				.AppendXml("statecode", this.statecode, true)
				.AppendXml("achcode", this.achcode, true)

				.AppendXml("transtype", this.transtype, true)
				.AppendXml("amount", this.amount, true)
				.AppendXml("clienttransref", this.clienttransref, true)
				.AppendXml("po", this.po, true)
				.AppendXml("salestax", this.salestax, true)
				.AppendXml("salestaxtype", this.salestaxtype, true)
				.AppendXml("authcode", this.authcode, true)
				.AppendXml("cashback", this.cashback, true)
				.AppendXml("surcharge", this.surcharge, true)
				.AppendXml("conveniencefee", this.conveniencefee, true)
				.AppendXml("gratuity", this.gratuity, true)
				.AppendXml("allow_partial", this.allow_partial, true)
				.AppendXml("allow_duplicates", this.allow_duplicates, true)
				.AppendXml("blind_credit", this.blind_credit, true)
				.AppendXml("extra_credit", this.extra_credit, true)
				.AppendXml("recurring", this.recurring, true)
				.AppendXml("installmentcount", this.installmentcount, true)
				.AppendXml("installmentseqno", this.installmentseqno, true)

				.AppendXml("billpayment", this.billpayment, true)
				.AppendXml("debtindicator", this.debtindicator, true)
				.AppendXml("clientip", this.clientip, true)
				.AppendXml("clerkname", this.clerkname, true)
				.AppendXml("cardpresent", this.cardpresent, true)
				.AppendXml("contactless", this.contactless, true)

				.AppendXml("send_email", this.send_email, true)
				.AppendXml("send_cc", this.send_cc, true)
				.AppendXml("send_sms", this.send_sms, true)
				.AppendXml("cc_email", this.cc_email, true)

				.AppendXml("devicemake", this.devicemake, true)
				.AppendXml("devicemodel", this.devicemodel, true)
				.AppendXml("deviceserialno", this.deviceserialno, true)
				.AppendXml("emvkernel", this.emvkernel, true)
				.AppendXml("emvtags", this.emvtags, true)
				.AppendXml("emvmode", this.emvmode, true)

				.AppendXml("dllversion", this.dllversion, true)
				.AppendXml("deferred_authorization", this.deferred_authorization, true)

				.AppendXml("company", this.company, true)
				.AppendXml("comment", this.comment, true)

				.AppendXml("industry_specifics", this.industry_specifics, true)

				.Append("</ProcessTransactionRequest>")
				.ToString();
			}

			/// <summary>
			/// Overwrites every field from the given XML, clientip included, so the host address
			/// set by Clear is replaced by whatever the XML holds. Ints are read with XMLExtractI
			/// and strings with XMLExtract. What those helpers return for a missing tag decides a
			/// field's value when the XML lacks it; no field keeps its previous value.
			/// </summary>
			public void FromXML(string xml)
			{
				this.username = Utility.XMLExtract(xml, "username");
				this.password = Utility.XMLExtract(xml, "password");
				this.clientid = Utility.XMLExtractI(xml, "clientid");
				this.siteid = Utility.XMLExtractI(xml, "siteid");
				this.priceid = Utility.XMLExtractI(xml, "priceid");
				this.key = Utility.XMLExtract(xml, "key");

				this.product = Utility.XMLExtract(xml, "product");
				this.version = Utility.XMLExtract(xml, "version");
				this.postype = Utility.XMLExtract(xml, "postype");
				this.kiosk = Utility.XMLExtract(xml, "kiosk");
				this.readerpresent = Utility.XMLExtract(xml, "readerpresent");
				this.pinpadpresent = Utility.XMLExtract(xml, "pinpadpresent");
				this.contactlessreader = Utility.XMLExtract(xml, "contactlessreader");
				this.chipreaderpresent = Utility.XMLExtract(xml, "chipreaderpresent");
				this.encryption_device = Utility.XMLExtract(xml, "encryption_device");
				this.encryption_type = Utility.XMLExtract(xml, "encryption_type");
				this.encryption_key = Utility.XMLExtract(xml, "encryption_key");
				this.deviceid = Utility.XMLExtract(xml, "deviceid");

				this.firstname = Utility.XMLExtract(xml, "firstname");
				this.lastname = Utility.XMLExtract(xml, "lastname");
				this.address = Utility.XMLExtract(xml, "address");
				this.city = Utility.XMLExtract(xml, "city");
				this.state = Utility.XMLExtract(xml, "state");
				this.zip = Utility.XMLExtract(xml, "zip");
				this.country = Utility.XMLExtract(xml, "country");
				this.phone = Utility.XMLExtract(xml, "phone");
				this.email = Utility.XMLExtract(xml, "email");
				this.birthdate = Utility.XMLExtract(xml, "birthdate");
				this.driverlic = Utility.XMLExtract(xml, "driverlic");
				this.ssn = Utility.XMLExtract(xml, "ssn");
				this.customerid = Utility.XMLExtract(xml, "customerid");
				this.gateid = Utility.XMLExtractI(xml, "gateid");
				this.usepooled = Utility.XMLExtract(xml, "use_pooled");

				this.processor_token = Utility.XMLExtract(xml, "processor_token");
				this.temporary_token = Utility.XMLExtract(xml, "temporary_token");

				this.cardtype = Utility.XMLExtract(xml, "cardtype");
				this.corporatecard = Utility.XMLExtract(xml, "corporatecard");
				this.trackdata = Utility.XMLExtract(xml, "trackdata");
				this.cardnumber = Utility.XMLExtract(xml, "cardnumber");
				this.expmonth = Utility.XMLExtract(xml, "expmonth");
				this.expyear = Utility.XMLExtract(xml, "expyear");
				this.cvv2 = Utility.XMLExtract(xml, "cvv2");
				this.pinblockdata = Utility.XMLExtract(xml, "pinblockdata");
				this.pinblock = Utility.XMLExtract(xml, "pinblock");
				this.ksn = Utility.XMLExtract(xml, "ksn");

				this.checks = Utility.XMLExtract(xml, "checks");
				this.micrreader = Utility.XMLExtract(xml, "micrreader");
				this.accttype = Utility.XMLExtract(xml, "accttype");
				this.checktype = Utility.XMLExtract(xml, "checktype");
				this.routeno = Utility.XMLExtract(xml, "routeno");
				this.accountno = Utility.XMLExtract(xml, "accountno");
				this.checkno = Utility.XMLExtract(xml, "checkno");
				this.micr = Utility.XMLExtract(xml, "micr");
				this.serialno = Utility.XMLExtract(xml, "serialno");
				this.statecode = Utility.XMLExtract(xml, "statecode");
				this.achcode = Utility.XMLExtract(xml, "achcode");

				this.transtype = Utility.XMLExtract(xml, "transtype");
				this.amount = Utility.XMLExtract(xml, "amount");
				this.clienttransref = Utility.XMLExtract(xml, "clienttransref");
				this.po = Utility.XMLExtract(xml, "po");
				this.salestax = Utility.XMLExtract(xml, "salestax");
				this.salestaxtype = Utility.XMLExtract(xml, "salestaxtype");
				this.authcode = Utility.XMLExtract(xml, "authcode");
				this.cashback = Utility.XMLExtract(xml, "cashback");
				this.surcharge = Utility.XMLExtract(xml, "surcharge");
				this.conveniencefee = Utility.XMLExtract(xml, "conveniencefee");
				this.gratuity = Utility.XMLExtract(xml, "gratuity");
				this.allow_partial = Utility.XMLExtract(xml, "allow_partial");
				this.allow_duplicates = Utility.XMLExtract(xml, "allow_duplicates");
				this.blind_credit = Utility.XMLExtract(xml, "blind_credit");
				this.extra_credit = Utility.XMLExtract(xml, "extra_credit");
				this.recurring = Utility.XMLExtract(xml, "recurring");
				this.installmentcount = Utility.XMLExtract(xml, "installmentcount");
				this.installmentseqno = Utility.XMLExtract(xml, "installmentseqno");

				this.billpayment = Utility.XMLExtract(xml, "billpayment");
				this.debtindicator = Utility.XMLExtract(xml, "debtindicator");
				this.clientip = Utility.XMLExtract(xml, "clientip");
				this.clerkname = Utility.XMLExtract(xml, "clerkname");
				this.cardpresent = Utility.XMLExtract(xml, "cardpresent");
				this.contactless = Utility.XMLExtract(xml, "contactless");

				this.send_email = Utility.XMLExtract(xml, "send_email");
				this.send_cc = Utility.XMLExtract(xml, "send_cc");
				this.send_sms = Utility.XMLExtract(xml, "send_sms");
				this.cc_email = Utility.XMLExtract(xml, "cc_email");

				this.devicemake = Utility.XMLExtract(xml, "devicemake");
				this.devicemodel = Utility.XMLExtract(xml, "devicemodel");
				this.deviceserialno = Utility.XMLExtract(xml, "deviceserialno");
				this.emvkernel = Utility.XMLExtract(xml, "emvkernel");
				this.emvtags = Utility.XMLExtract(xml, "emvtags");
				this.emvmode = Utility.XMLExtract(xml, "emvmode");

				this.dllversion = Utility.XMLExtract(xml, "dllversion");
				this.deferred_authorization = Utility.XMLExtract(xml, "deferred_authorization");

				this.company = Utility.XMLExtract(xml, "company");
				this.comment = Utility.XMLExtract(xml, "comment");

				// The industry_specifics element is parsed by
				// Utility.PipeDelimitedMatchedPairs2Dictionary into a new dictionary, and the
				// previous dictionary object is dropped rather than cleared.
				this.industry_specifics = Utility.PipeDelimitedMatchedPairs2Dictionary(Utility.XMLExtract(xml, "industry_specifics"));
			}

			/// <summary>
			/// Produces the form body that ProcessTransaction posts. Username and password go out
			/// as their own URL-encoded fields and are not repeated inside the XML. Every other
			/// field is packed into a request document, which is URL-encoded as a whole into
			/// XMLData. The four int ids go through AppendXml and all strings through AppendXmlOpt.
			/// Some tag names differ from ToXML (ver for version, client_transref for
			/// clienttransref), so ToXML output cannot stand in for this document.
			/// </summary>
			public string Serialize()
			{
				return new StringBuilder(4096)
				.Append("username=")
				.AppendUrlEnc(username)
				.Append("&password=")
				.AppendUrlEnc(password)

				.Append("&XMLData=")
				.Append(HttpUtility.UrlEncode(new StringBuilder(4096)
				.Append("<request>")
				.AppendXml("clientid", this.clientid)
				.AppendXml("siteid", this.siteid)
				.AppendXml("priceid", this.priceid)
				.AppendXmlOpt("ver", this.version, true)
				.AppendXmlOpt("product", this.product, true)
				.AppendXmlOpt("key", this.key, true)

				.AppendXmlOpt("postype", this.postype, true)
				.AppendXmlOpt("kiosk", this.kiosk, true)
				.AppendXmlOpt("readerpresent", this.readerpresent, true)
				.AppendXmlOpt("pinpadpresent", this.pinpadpresent, true)
				.AppendXmlOpt("contactlessreader", this.contactlessreader, true)
				.AppendXmlOpt("chipreaderpresent", this.chipreaderpresent, true)
				.AppendXmlOpt("encryption_device", this.encryption_device, true)
				.AppendXmlOpt("encryption_type", this.encryption_type, true)
				.AppendXmlOpt("encryption_key", this.encryption_key, true)
				.AppendXmlOpt("deviceid", this.deviceid, true)

				.AppendXmlOpt("firstname", this.firstname, true)
				.AppendXmlOpt("lastname", this.lastname, true)
				.AppendXmlOpt("address", this.address, true)
				.AppendXmlOpt("city", this.city, true)
				.AppendXmlOpt("state", this.state, true)
				.AppendXmlOpt("zip", this.zip, true)
				.AppendXmlOpt("country", this.country, true)
				.AppendXmlOpt("phone", this.phone, true)
				.AppendXmlOpt("email", this.email, true)
				.AppendXmlOpt("birthdate", this.birthdate, true)
				.AppendXmlOpt("driverlic", this.driverlic, true)
				.AppendXmlOpt("ssn", this.ssn, true)
				.AppendXmlOpt("customerid", this.customerid, true)
				.AppendXml("gateid", this.gateid)
				.AppendXmlOpt("use_pooled", this.usepooled, true)

				.AppendXmlOpt("processor_token", this.processor_token, true)
				.AppendXmlOpt("temporary_token", this.temporary_token, true)

				.AppendXmlOpt("cardtype", this.cardtype, true)
				.AppendXmlOpt("corporatecard", this.corporatecard, true)
				.AppendXmlOpt("trackdata", this.trackdata, true)
				.AppendXmlOpt("cardnumber", this.cardnumber, true)
				.AppendXmlOpt("expmonth", this.expmonth, true)
				.AppendXmlOpt("expyear", this.expyear, true)
				.AppendXmlOpt("cvv2", this.cvv2, true)
				.AppendXmlOpt("pinblockdata", this.pinblockdata, true)
				.AppendXmlOpt("pinblock", this.pinblock, true)
				.AppendXmlOpt("ksn", this.ksn, true)

				.AppendXmlOpt("checks", this.checks, true)
				.AppendXmlOpt("micrreader", this.micrreader, true)
				.AppendXmlOpt("accttype", this.accttype, true)
				.AppendXmlOpt("checktype", this.checktype, true)
				.AppendXmlOpt("routeno", this.routeno, true)
				.AppendXmlOpt("accountno", this.accountno, true)
				.AppendXmlOpt("checkno", this.checkno, true)
				.AppendXmlOpt("micr", this.micr, true)
				.AppendXmlOpt("serialno", this.serialno, true)
				.AppendXmlOpt("statecode", this.statecode, true)
				.AppendXmlOpt("achcode", this.achcode, true)

				.AppendXmlOpt("transtype", this.transtype, true)
				.AppendXmlOpt("amount", this.amount, true)
				.AppendXmlOpt("client_transref", this.clienttransref, true)
				.AppendXmlOpt("po", this.po, true)
				.AppendXmlOpt("salestax", this.salestax, true)
				.AppendXmlOpt("salestaxtype", this.salestaxtype, true)
				.AppendXmlOpt("authcode", this.authcode, true)
				.AppendXmlOpt("cashback", this.cashback, true)
				.AppendXmlOpt("surcharge", this.surcharge, true)
				.AppendXmlOpt("conveniencefee", this.conveniencefee, true)
				.AppendXmlOpt("gratuity", this.gratuity, true)
				.AppendXmlOpt("allow_partial", this.allow_partial, true)
				.AppendXmlOpt("allow_duplicates", this.allow_duplicates, true)
				.AppendXmlOpt("blind_credit", this.blind_credit, true)
				.AppendXmlOpt("extra_credit", this.extra_credit, true)
				.AppendXmlOpt("recurring", this.recurring, true)
				.AppendXmlOpt("installmentcount", this.installmentcount, true)
				.AppendXmlOpt("installmentseqno", this.installmentseqno, true)

				.AppendXmlOpt("billpayment", this.billpayment, true)
				.AppendXmlOpt("debtindicator", this.debtindicator, true)
				.AppendXmlOpt("clientip", this.clientip, true)
				.AppendXmlOpt("clerkname", this.clerkname, true)
				.AppendXmlOpt("cardpresent", this.cardpresent, true)
				.AppendXmlOpt("contactless", this.contactless, true)

				.AppendXmlOpt("send_email", this.send_email, true)
				.AppendXmlOpt("send_cc", this.send_cc, true)
				.AppendXmlOpt("send_sms", this.send_sms, true)
				.AppendXmlOpt("cc_email", this.cc_email, true)

				.AppendXmlOpt("devicemake", this.devicemake, true)
				.AppendXmlOpt("devicemodel", this.devicemodel, true)
				.AppendXmlOpt("deviceserialno", this.deviceserialno, true)
				.AppendXmlOpt("emvkernel", this.emvkernel, true)
				.AppendXmlOpt("emvtags", this.emvtags, true)
				.AppendXmlOpt("emvmode", this.emvmode, true)

				.AppendXmlOpt("dllversion", this.dllversion, true)

				.AppendXmlOpt("company", this.company, true)
				.AppendXmlOpt("comment", this.comment, true)
				.AppendXmlOpt("deferred_authorization", this.deferred_authorization, true)

				.AppendXmlOpt("", this.industry_specifics, true)

				.Append("</request>")
				.ToString()))
				.ToString();
			}
		}

		/// <summary>
		/// Form body for CloseBatch, using public fields rather than properties. The checks field
		/// does double duty: Serialize sends it as a true/false field, and CloseBatchAsync uses it
		/// to choose between the CloseBatch and CloseBatchV2 paths.
		/// </summary>
		public class CloseBatchRequest
		{
			public string username;
			public string password;
			public int siteid;
			public string batchnumber;
			public bool checks;

			public CloseBatchRequest()
			{
				Clear();
			}

			/// <summary>
			/// Unlike the parameterless constructor, this one does not call Clear; it assigns every
			/// field directly. Checks is fixed to false, so the call goes to the CloseBatch path
			/// rather than V2.
			/// </summary>
			public CloseBatchRequest(string username, string password, int siteId, string batchNumber)
			{
				this.username = username;
				this.password = password;
				this.siteid = siteId;
				this.batchnumber = batchNumber;
				this.checks = false;
			}

			/// <summary>
			/// Same as the four-argument form, but the caller chooses checks; true routes the call
			/// to CloseBatchV2.
			/// </summary>
			public CloseBatchRequest(string username, string password, int siteId, string batchNumber, bool checks)
			{
				this.username = username;
				this.password = password;
				this.siteid = siteId;
				this.batchnumber = batchNumber;
				this.checks = checks;
			}

			public void Clear()
			{
				this.username = "";
				this.password = "";
				this.siteid = 0;

				this.batchnumber = "";
				this.checks = false;
			}


			/// <summary>
			/// Every value except siteid is URL-encoded. Siteid is appended as a plain int, whose
			/// text is digits with an optional minus sign and needs no encoding. Example: siteid
			/// 12, batchnumber 7 and checks true produce a body ending in
			/// siteid=12&amp;batchnumber=7&amp;checks=true.
			/// </summary>
			public string Serialize()
			{
				return new StringBuilder(128)
				.Append("username=")
				.AppendUrlEnc(this.username)
				.Append("&password=")
				.AppendUrlEnc(this.password)

				.Append("&siteid=")
				.Append(this.siteid)

				.Append("&batchnumber=")
				.AppendUrlEnc(this.batchnumber)

				.Append("&checks=")
				.AppendUrlEnc(this.checks ? "true" : "false")
				.ToString();
			}
		}

		/// <summary>
		/// Request for a completion post, carrying credentials, an int gateid and emvtags. Here
		/// gateid is sent as its int text even when it is zero.
		/// </summary>
		public class ProcessTransactionCompletionRequest
		{
			public string username { get; set; }
			public string password { get; set; }
			public int gateid { get; set; }
			public string emvtags { get; set; }

			public ProcessTransactionCompletionRequest()
			{
				Clear();
			}

			public void Clear()
			{
				this.username = "";
				this.password = "";
				this.gateid = 0;

				this.emvtags = "";
			}

			/// <summary>
			/// Credentials and emvtags are URL-encoded and gateid is appended as its int text,
			/// giving four form fields in a fixed order.
			/// </summary>
			public string Serialize()
			{
				return new StringBuilder(128)
				.Append("username=")
				.AppendUrlEnc(this.username)
				.Append("&password=")
				.AppendUrlEnc(this.password)

				.Append("&gateid=")
				.Append(this.gateid)

				.Append("&emvtags=")
				.AppendUrlEnc(this.emvtags)

				.ToString();
			}
		}

		/// <summary>
		/// Lookup request for a surcharge. Clear sets transtype to SALE and amount to 0.00 rather
		/// than empty, so a freshly built request sends those values unless the caller changes
		/// them.
		/// </summary>
		public class GetSurchargeRequest
		{
			public string username { get; set; }
			public string password { get; set; }
			public int clientid { get; set; }
			public int siteid { get; set; }
			public string cardnumber { get; set; }
			public string trackdata { get; set; }
			public string emvtags { get; set; }
			public int gateid { get; set; }
			public string encryption_type { get; set; }
			public string transtype { get; set; }
			public string amount { get; set; }
			public string cardpresent { get; set; }
			public string state { get; set; }
			public string country { get; set; }
			public string b2b { get; set; }

			public GetSurchargeRequest()
			{
				Clear();
			}

			public void Clear()
			{
				this.username = "";
				this.password = "";
				this.clientid = 0;
				this.siteid = 0;
				this.cardnumber = "";
				this.trackdata = "";
				this.emvtags = "";
				this.gateid = 0;
				this.encryption_type = "";
				this.transtype = "SALE";
				this.amount = "0.00";
				this.cardpresent = "";
				this.state = "";
				this.country = "";
				this.b2b = "";
			}

			/// <summary>
			/// Gateid is sent as an empty value when it is zero and as its digits otherwise: 0
			/// gives gateid= and 4512 gives gateid=4512. Clientid and siteid have no such rule and
			/// go out as 0 when unset. All string fields, including an empty b2b, are always
			/// present in the body.
			/// </summary>
			public string Serialize()
			{
				return new StringBuilder(256)
				.Append("username=")
				.AppendUrlEnc(this.username)
				.Append("&password=")
				.AppendUrlEnc(this.password)

				.Append("&clientid=")
				.Append(this.clientid)
				.Append("&siteid=")
				.Append(this.siteid)

				.Append("&cardnumber=")
				.AppendUrlEnc(this.cardnumber)
				.Append("&trackdata=")
				.AppendUrlEnc(this.trackdata)
				.Append("&emvtags=")
				.AppendUrlEnc(this.emvtags)

				.Append("&gateid=")
				.AppendUrlEnc(this.gateid != 0 ? this.gateid.ToString() : "")
				.Append("&encryption_type=")
				.AppendUrlEnc(this.encryption_type)

				.Append("&transtype=")
				.AppendUrlEnc(this.transtype)
				.Append("&amount=")
				.AppendUrlEnc(this.amount)
				.Append("&cardpresent=")
				.AppendUrlEnc(this.cardpresent)
				.Append("&country=")
				.AppendUrlEnc(this.country)
				.Append("&state=")
				.AppendUrlEnc(this.state)
				.Append("&b2b=")
				.AppendUrlEnc(this.b2b)

				.ToString();
			}
		}

		/// <summary>
		/// Adds paymenttype, recurring and pin to the card lookup fields that the surcharge request
		/// also has. Clear sets amount to 0.00 but, unlike GetSurchargeRequest, leaves transtype
		/// empty.
		/// </summary>
		public class GetConvenienceFeeRequest
		{
			public string username { get; set; }
			public string password { get; set; }
			public int clientid { get; set; }
			public int siteid { get; set; }
			public string cardnumber { get; set; }
			public string trackdata { get; set; }
			public string emvtags { get; set; }
			public int gateid { get; set; }
			public string encryption_type { get; set; }
			public string paymenttype { get; set; }
			public string transtype { get; set; }
			public string amount { get; set; }
			public string cardpresent { get; set; }
			public string recurring { get; set; }
			public string pin { get; set; }

			public GetConvenienceFeeRequest()
			{
				Clear();
			}

			public void Clear()
			{
				this.username = "";
				this.password = "";
				this.clientid = 0;
				this.siteid = 0;
				this.cardnumber = "";
				this.trackdata = "";
				this.emvtags = "";
				this.gateid = 0;
				this.encryption_type = "";
				this.paymenttype = "";
				this.transtype = "";
				this.amount = "0.00";
				this.cardpresent = "";
				this.recurring = "";
				this.pin = "";
			}

			/// <summary>
			/// Uses the same encoding as the surcharge request, including the rule that a zero
			/// gateid is sent as an empty field, and appends paymenttype, recurring and pin at the
			/// end.
			/// </summary>
			public string Serialize()
			{
				return new StringBuilder(256)
				.Append("username=")
				.AppendUrlEnc(this.username)
				.Append("&password=")
				.AppendUrlEnc(this.password)

				.Append("&clientid=")
				.Append(this.clientid)
				.Append("&siteid=")
				.Append(this.siteid)

				.Append("&cardnumber=")
				.AppendUrlEnc(this.cardnumber)
				.Append("&trackdata=")
				.AppendUrlEnc(this.trackdata)
				.Append("&emvtags=")
				.AppendUrlEnc(this.emvtags)

				.Append("&gateid=")
				.AppendUrlEnc(this.gateid != 0 ? this.gateid.ToString() : "")
				.Append("&encryption_type=")
				.AppendUrlEnc(this.encryption_type)

				.Append("&paymenttype=")
				.AppendUrlEnc(this.paymenttype)
				.Append("&transtype=")
				.AppendUrlEnc(this.transtype)
				.Append("&amount=")
				.AppendUrlEnc(this.amount)

				.Append("&cardpresent=")
				.AppendUrlEnc(this.cardpresent)
				.Append("&recurring=")
				.AppendUrlEnc(this.recurring)
				.Append("&pin=")
				.AppendUrlEnc(this.pin)

				.ToString();
			}
		}

		/// <summary>
		/// Card lookup request without any amount. Transtype is its only field beyond the identity,
		/// card and encryption fields shared with the other lookups, and Clear sets it to empty.
		/// </summary>
		public class GetBINCountRequest
		{
			public string username { get; set; }
			public string password { get; set; }
			public int clientid { get; set; }
			public int siteid { get; set; }
			public string cardnumber { get; set; }
			public string trackdata { get; set; }
			public string emvtags { get; set; }
			public int gateid { get; set; }
			public string encryption_type { get; set; }
			public string transtype { get; set; }

			public GetBINCountRequest()
			{
				Clear();
			}

			public void Clear()
			{
				this.username = "";
				this.password = "";
				this.clientid = 0;
				this.siteid = 0;
				this.cardnumber = "";
				this.trackdata = "";
				this.emvtags = "";
				this.gateid = 0;
				this.encryption_type = "";
				this.transtype = "";
			}

			/// <summary>
			/// Shares the lookup encoding: clientid and siteid as raw ints, gateid empty when zero,
			/// and every string URL-encoded.
			/// </summary>
			public string Serialize()
			{
				return new StringBuilder(256)
				.Append("username=")
				.AppendUrlEnc(this.username)
				.Append("&password=")
				.AppendUrlEnc(this.password)

				.Append("&clientid=")
				.Append(this.clientid)
				.Append("&siteid=")
				.Append(this.siteid)

				.Append("&cardnumber=")
				.AppendUrlEnc(this.cardnumber)
				.Append("&trackdata=")
				.AppendUrlEnc(this.trackdata)
				.Append("&emvtags=")
				.AppendUrlEnc(this.emvtags)

				.Append("&gateid=")
				.AppendUrlEnc(this.gateid != 0 ? this.gateid.ToString() : "")
				.Append("&encryption_type=")
				.AppendUrlEnc(this.encryption_type)

				.Append("&transtype=")
				.AppendUrlEnc(this.transtype)

				.ToString();
			}
		}

		/// <summary>
		/// The smallest of the card lookups: identity, card data, gateid and encryption_type, with
		/// no transaction type or amount.
		/// </summary>
		public class GetHealthCardRequest
		{
			public string username { get; set; }
			public string password { get; set; }
			public int clientid { get; set; }
			public int siteid { get; set; }
			public string cardnumber { get; set; }
			public string trackdata { get; set; }
			public string emvtags { get; set; }
			public int gateid { get; set; }
			public string encryption_type { get; set; }

			public GetHealthCardRequest()
			{
				Clear();
			}

			public void Clear()
			{
				this.username = "";
				this.password = "";
				this.clientid = 0;
				this.siteid = 0;
				this.cardnumber = "";
				this.trackdata = "";
				this.emvtags = "";
				this.gateid = 0;
				this.encryption_type = "";
			}

			/// <summary>
			/// The body ends with encryption_type; a zero gateid is sent as an empty field, as in
			/// the other lookups.
			/// </summary>
			public string Serialize()
			{
				return new StringBuilder(256)
				.Append("username=")
				.AppendUrlEnc(this.username)
				.Append("&password=")
				.AppendUrlEnc(this.password)

				.Append("&clientid=")
				.Append(this.clientid)
				.Append("&siteid=")
				.Append(this.siteid)

				.Append("&cardnumber=")
				.AppendUrlEnc(this.cardnumber)
				.Append("&trackdata=")
				.AppendUrlEnc(this.trackdata)
				.Append("&emvtags=")
				.AppendUrlEnc(this.emvtags)

				.Append("&gateid=")
				.AppendUrlEnc(this.gateid != 0 ? this.gateid.ToString() : "")
				.Append("&encryption_type=")
				.AppendUrlEnc(this.encryption_type)

				.ToString();
			}
		}




		/// <summary>
		/// Result of ProcessTransaction. Every value, including approved and the amounts, stays the
		/// string that was received, so callers compare text rather than parsed numbers. Postfailed
		/// and postexception are copied from the HTTP layer. Additionalfields gathers optional
		/// values found inside an ECCresponse element, keyed by upper-cased tag name.
		/// </summary>
		public class ProcessTransactionReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string authcode;
			public string approved;
			public string cvv2reply;
			public string avsreply;
			public string gateid;
			public string bankid;
			public string corporatecardindicator;
			public string invoiceno;
			public string firstname;
			public string lastname;
			public string cardtype;
			public string last4;
			public string expmonth;
			public string expyear;
			public string processor_token;
			public string approvedhsaamt;
			public string approvedamt;
			public string bal;
			public string tip;
			public string cashback;
			public string returncheckservicecharge;
			public string senddata;
			public string recvdata;
			public string emvreplytags;
			public bool postfailed;
			public string postexception = "";
			public Dictionary<string, string> additionalfields;

			/// <summary>
			/// The dictionary is created before Clear, which empties it in place and would throw if
			/// it were null.
			/// </summary>
			public ProcessTransactionReply()
			{
				this.additionalfields = new Dictionary<string, string>();

				Clear();
			}

			/// <summary>
			/// Builds the reply from a finished post without calling Clear, so both paths below
			/// assign every field themselves. The status fields come straight from httpReply.
			/// Gateid is extracted first because it decides between the error path and the full
			/// parse.
			/// </summary>
			internal ProcessTransactionReply(ProcessTransactionRequest request, HttpPostReply httpReply, bool debug)
			{
				// The received text goes into a local so parsing sees all of it, even when debug
				// is off and the recvdata field of the same name is left empty.
				string recvdata = httpReply.recvdata;

				this.response = httpReply.response;
				this.responsecode = httpReply.responsecode;
				this.description = httpReply.description;
				this.responseurl = httpReply.responseurl;
				this.postfailed = httpReply.postfailed;
				this.postexception = httpReply.postexception;
				this.senddata = (debug) ? httpReply.senddata : "";
				this.recvdata = (debug) ? httpReply.recvdata : "";

				this.gateid = Utility.XMLExtract(recvdata, "gateid");

				// A reply is treated as a gateway error only when its response text contains
				// Error, in any case, and no gateid came back. A response of Error with an empty
				// gateid takes this branch and sets approved to E. The same text with a gateid
				// present falls through and is parsed normally. This branch also blanks senddata
				// and recvdata even when debug is on.
				if (httpReply.response.IndexOf("Error", StringComparison.OrdinalIgnoreCase) != -1 && this.gateid == "")
				{
					this.approved = "E";
					this.authcode = this.cvv2reply = this.avsreply = this.bankid = this.corporatecardindicator = this.invoiceno = this.firstname = this.lastname = this.cardtype = this.last4 = this.expmonth = this.expyear = this.processor_token = this.approvedhsaamt = this.approvedamt = this.bal = this.tip = this.cashback = this.returncheckservicecharge = this.senddata = this.recvdata = this.emvreplytags = "";
					// A fresh empty dictionary, so an error reply never carries ECC values.
					this.additionalfields = new Dictionary<string, string>();
					return;
				}

				this.authcode = Utility.XMLExtract(recvdata, "authcode");
				this.approved = Utility.XMLExtract(recvdata, "approved");
				this.cvv2reply = Utility.XMLExtract(recvdata, "cvv2reply");
				this.avsreply = Utility.XMLExtract(recvdata, "avsreply");
				this.gateid = Utility.XMLExtract(recvdata, "gateid");
				this.bankid = Utility.XMLExtract(recvdata, "bankid");
				this.corporatecardindicator = Utility.XMLExtract(recvdata, "corporatecardindicator");
				this.invoiceno = Utility.XMLExtract(recvdata, "invoiceno");
				this.firstname = Utility.XMLExtract(recvdata, "firstname");
				this.lastname = Utility.XMLExtract(recvdata, "lastname");
				this.cardtype = Utility.XMLExtract(recvdata, "cardtype");
				this.last4 = Utility.XMLExtract(recvdata, "last4");
				this.expmonth = Utility.XMLExtract(recvdata, "expmonth");
				this.expyear = Utility.XMLExtract(recvdata, "expyear");
				this.processor_token = Utility.XMLExtract(recvdata, "processor_token");
				this.approvedhsaamt = Utility.XMLExtract(recvdata, "approvedhsaamt");
				this.approvedamt = Utility.XMLExtract(recvdata, "approvedamt");
				// The balance can arrive under either of two tag names; GetBalance decides which
				// one is used.
				this.bal = GetBalance(recvdata);

				// Tip and cashback echo the request, not anything the gateway returned, so they
				// show the amounts that were asked for.
				this.tip = request.gratuity;
				this.cashback = request.cashback;
				// Read from the top level of the reply. If the ECC block carries its own
				// returncheckservicecharge, that value lands in additionalfields under
				// RETURNCHECKSERVICECHARGE instead.
				this.returncheckservicecharge = Utility.XMLExtract(recvdata, "returncheckservicecharge");
				this.emvreplytags = Utility.XMLExtract(recvdata, "emvreplytags");
				this.additionalfields = GetAdditionalFields(recvdata);
			}

			/// <summary>
			/// Returns the text of the bal element when it is not blank, and otherwise whatever the
			/// balance element holds. A bal containing only spaces counts as missing, so a reply
			/// with a blank bal and a balance of 25.00 yields 25.00.
			/// </summary>
			private static string GetBalance(string xml)
			{
				string bal = Utility.XMLExtract(xml, "bal");
				if (String.IsNullOrWhiteSpace(bal))
				{
					bal = Utility.XMLExtract(xml, "balance");
				}

				return bal;
			}

			/// <summary>
			/// Looks for an ECCresponse element. If it is present and not blank, up to 13 known
			/// child tags are copied into a new dictionary, whose starting capacity matches that
			/// count. Tags that are absent or blank inside the block are left out rather than
			/// stored as empty strings. With no ECCresponse, the method returns an empty
			/// dictionary, never null.
			/// </summary>
			private static Dictionary<string, string> GetAdditionalFields(string xml)
			{
				Dictionary<string, string> additionalFields = new Dictionary<string, string>(13);
				string eccResponse = Utility.XMLExtract(xml, "ECCresponse");
				if (String.IsNullOrWhiteSpace(eccResponse))
				{
					return additionalFields;
				}

				AddXmlField(additionalFields, eccResponse, "financialinstitution");
				AddXmlField(additionalFields, eccResponse, "referencenumber");
				AddXmlField(additionalFields, eccResponse, "addlreceiptinfo");
				AddXmlField(additionalFields, eccResponse, "transactiondatetime");
				AddXmlField(additionalFields, eccResponse, "lanenumber");
				AddXmlField(additionalFields, eccResponse, "message1");
				AddXmlField(additionalFields, eccResponse, "message2");
				AddXmlField(additionalFields, eccResponse, "message3");
				AddXmlField(additionalFields, eccResponse, "printreceipt");
				AddXmlField(additionalFields, eccResponse, "returncheckservicecharge");
				AddXmlField(additionalFields, eccResponse, "authorizationcode");
				AddXmlField(additionalFields, eccResponse, "responsecode");
				AddXmlField(additionalFields, eccResponse, "thirdpartyref");

				return additionalFields;
			}

			/// <summary>
			/// Stores a non-blank value under the upper-cased tag; for example, a message1 value is
			/// stored under MESSAGE1. Dictionary.Add throws on a repeated key. The tag list in
			/// GetAdditionalFields has no repeats, so each key is added at most once per
			/// dictionary.
			/// </summary>
			private static void AddXmlField(Dictionary<string, string> dictionary, string source, string tag)
			{
				string value = Utility.XMLExtract(source, tag);
				if (!String.IsNullOrWhiteSpace(value))
				{
					dictionary.Add(tag.ToUpper(), value);
				}
			}

			/// <summary>
			/// Blanks every field and empties additionalfields in place, so the dictionary must
			/// already exist. Both constructors make sure of that, including the error path, which
			/// assigns a new dictionary.
			/// </summary>
			public void Clear()
			{
				this.response = "";
				this.responsecode = "";
				this.description = "";
				this.responseurl = "";
				this.authcode = "";
				this.approved = "";
				this.cvv2reply = "";
				this.avsreply = "";
				this.gateid = "";
				this.bankid = "";
				this.corporatecardindicator = "";
				this.invoiceno = "";
				this.firstname = "";
				this.lastname = "";
				this.cardtype = "";
				this.last4 = "";
				this.expmonth = "";
				this.expyear = "";
				this.processor_token = "";
				this.approvedhsaamt = "";
				this.approvedamt = "";
				this.bal = "";
				this.tip = "";
				this.cashback = "";
				this.returncheckservicecharge = "";
				this.senddata = "";
				this.recvdata = "";
				this.emvreplytags = "";
				this.postfailed = false;
				this.postexception = "";

				this.additionalfields.Clear();
			}

			/// <summary>
			/// Extracts one tag from any XML source and stores it under the upper-cased tag. An
			/// existing entry is replaced rather than causing an exception, as AddXmlField's plain
			/// Add would. Blank or missing values are ignored, so they never erase a stored entry.
			/// </summary>
			public void AddAdditionalField(string source, string tag)
			{
				string value = Utility.XMLExtract(source, tag);
				if (String.IsNullOrWhiteSpace(value))
				{
					return;
				}

				if (!this.additionalfields.ContainsKey(tag.ToUpper()))
				{
					this.additionalfields.Add(tag.ToUpper(), value);
				}
				else
				{
					this.additionalfields[tag.ToUpper()] = value;
				}
			}

			/// <summary>
			/// Case-insensitive lookup done by scanning every entry, so a lower-case tag still
			/// matches the upper-cased keys. Returns an empty string, never null, for a missing
			/// tag, an empty dictionary or a null dictionary.
			/// </summary>
			public string GetAdditionalField(string tag)
			{
				if (this.additionalfields == null || this.additionalfields.Count == 0)
				{
					return "";
				}

				foreach (KeyValuePair<string, string> kvp in this.additionalfields)
				{
					if (kvp.Key.Equals(tag, StringComparison.OrdinalIgnoreCase))
					{
						return kvp.Value;
					}
				}

				return "";
			}
		}

		/// <summary>
		/// Result of CloseBatch. Datablock is the only value parsed out of the received data.
		/// </summary>
		public class CloseBatchReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string datablock;
			public string senddata;
			public string recvdata;

			public CloseBatchReply()
			{
				Clear();
			}

			internal CloseBatchReply(HttpPostReply httpReply, bool isDebug)
			{
				this.response = httpReply.response;
				this.responsecode = httpReply.responsecode;
				this.description = httpReply.description;
				this.responseurl = httpReply.responseurl;

				// Datablock is extracted only when the response contains Success, in any case. Any
				// other response, or a null one, leaves it empty even if the data holds a
				// datablock element.
				this.datablock = (httpReply.response != null && httpReply.response.IndexOf("Success", StringComparison.OrdinalIgnoreCase) != -1) ?
				Utility.XMLExtract(httpReply.recvdata, "datablock") :
				"";

				this.senddata = (isDebug) ? httpReply.senddata : "";
				this.recvdata = (isDebug) ? httpReply.recvdata : "";
			}

			public void Clear()
			{
				this.response = "";
				this.responsecode = "";
				this.description = "";
				this.responseurl = "";
				this.datablock = "";
				this.senddata = "";
				this.recvdata = "";
			}
		}

		/// <summary>
		/// Carries only the HTTP-level status and, in debug mode, the raw exchange; nothing is
		/// parsed from the received data, so callers judge the outcome by response and
		/// responsecode.
		/// </summary>
		public class ProcessTransactionCompletionReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string senddata;
			public string recvdata;

			public ProcessTransactionCompletionReply()
			{
				Clear();
			}

			internal ProcessTransactionCompletionReply(HttpPostReply httpReply, bool isDebug)
			{
				this.response = httpReply.response;
				this.responsecode = httpReply.responsecode;
				this.description = httpReply.description;
				this.responseurl = httpReply.responseurl;
				this.senddata = (isDebug) ? httpReply.senddata : "";
				this.recvdata = (isDebug) ? httpReply.recvdata : "";
			}

			public void Clear()
			{
				this.response = "";
				this.responsecode = "";
				this.description = "";
				this.responseurl = "";
				this.senddata = "";
				this.recvdata = "";
			}
		}

		/// <summary>
		/// Result of GetSurcharge. Amount, surcharge and surcharge_message are extracted whatever
		/// the status was. On a failed post they hold whatever XMLExtract returns for data that
		/// lacks those tags.
		/// </summary>
		public class GetSurchargeReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string senddata;
			public string recvdata;
			public string amount;
			public string surcharge;
			public string surcharge_message;

			public GetSurchargeReply()
			{
				Clear();
			}

			internal GetSurchargeReply(HttpPostReply httpReply, bool isDebug)
			{
				this.response = httpReply.response;
				this.responsecode = httpReply.responsecode;
				this.description = httpReply.description;
				this.responseurl = httpReply.responseurl;

				// Amount is read back from the reply rather than copied from the request, so it
				// shows what the gateway returned.
				this.amount = Utility.XMLExtract(httpReply.recvdata, "amount");
				this.surcharge = Utility.XMLExtract(httpReply.recvdata, "surcharge");
				this.surcharge_message = Utility.XMLExtract(httpReply.recvdata, "surcharge_message");

				this.senddata = (isDebug) ? httpReply.senddata : "";
				this.recvdata = (isDebug) ? httpReply.recvdata : "";
			}

			public void Clear()
			{
				this.response = "";
				this.responsecode = "";
				this.description = "";
				this.responseurl = "";
				this.senddata = "";
				this.recvdata = "";
				this.amount = "";
				this.surcharge = "";
				this.surcharge_message = "";
			}
		}

		/// <summary>
		/// Result of GetConvenienceFee. Clear gives conveniencefee_receiptlabel a default label
		/// text. The constructor that parses a post always takes the label from the reply data
		/// instead, so the default appears only on objects built with the parameterless
		/// constructor.
		/// </summary>
		public class GetConvenienceFeeReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string senddata;
			public string recvdata;
			public string amount;
			public string conveniencefee;
			public string conveniencefee_message;
			public string conveniencefee_receiptlabel;
			public string ruleid;

			public GetConvenienceFeeReply()
			{
				Clear();
			}

			internal GetConvenienceFeeReply(HttpPostReply httpReply, bool isDebug)
			{
				this.response = httpReply.response;
				this.responsecode = httpReply.responsecode;
				this.description = httpReply.description;
				this.responseurl = httpReply.responseurl;

				this.amount = Utility.XMLExtract(httpReply.recvdata, "amount");
				this.conveniencefee = Utility.XMLExtract(httpReply.recvdata, "conveniencefee");
				this.conveniencefee_message = Utility.XMLExtract(httpReply.recvdata, "conveniencefee_message");
				this.conveniencefee_receiptlabel = Utility.XMLExtract(httpReply.recvdata, "conveniencefee_receiptlabel");

				this.senddata = (isDebug) ? httpReply.senddata : "";
				this.recvdata = (isDebug) ? httpReply.recvdata : "";
			}

			public void Clear()
			{
				this.response = "";
				this.responsecode = "";
				this.description = "";
				this.responseurl = "";
				this.senddata = "";
				this.recvdata = "";
				this.amount = "";
				this.conveniencefee = "";
				this.conveniencefee_message = "";
				this.conveniencefee_receiptlabel = "Convenience Fee:";
				this.ruleid = "";
			}
		}

		/// <summary>
		/// Result of GetBINCount. Each count is parsed with safe_str_to_int and a default of 0, so
		/// a missing or non-numeric count reads as zero, and zero alone cannot tell an absent tag
		/// from a real zero count.
		/// </summary>
		public class GetBINCountReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string senddata;
			public string recvdata;
			public string message;
			public int NRecords;
			public int DebitCount;
			public int CheckCount;
			public int CreditCount;
			public int PrepaidCount;
			public int BusinessCount;
			public int InternationalCount;
			public int GiftCount;
			public int EBTCount;
			public int HealthCount;
			public int WICCount;

			public GetBINCountReply()
			{
				Clear();
			}

			/// <summary>
			/// Reads the received text once into a local, which serves both the tag parsing and the
			/// debug copy; the recvdata field is filled only when isDebug is true.
			/// </summary>
			public GetBINCountReply(HttpPostReply httpReply, bool isDebug)
			{
				string recvdata = httpReply.recvdata;

				this.response = httpReply.response;
				this.responsecode = httpReply.responsecode;
				this.description = httpReply.description;
				this.responseurl = httpReply.responseurl;

				this.message = Utility.XMLExtract(recvdata, "message");
				this.NRecords = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "NRecords"), 0);
				this.DebitCount = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "DebitCount"), 0);
				this.CheckCount = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "CheckCount"), 0);
				this.CreditCount = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "CreditCount"), 0);
				this.PrepaidCount = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "PrepaidCount"), 0);
				this.BusinessCount = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "BusinessCount"), 0);
				this.InternationalCount = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "InternationalCount"), 0);
				this.GiftCount = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "GiftCount"), 0);
				this.EBTCount = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "EBTCount"), 0);
				this.HealthCount = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "HealthCount"), 0);
				this.WICCount = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "WICCount"), 0);

				this.senddata = (isDebug) ? httpReply.senddata : "";
				this.recvdata = (isDebug) ? recvdata : "";
			}

			public void Clear()
			{
				this.response = "";
				this.responsecode = "";
				this.description = "";
				this.responseurl = "";
				this.senddata = "";
				this.recvdata = "";
				this.message = "";
				this.NRecords = 0;
				this.DebitCount = 0;
				this.CheckCount = 0;
				this.CreditCount = 0;
				this.PrepaidCount = 0;
				this.BusinessCount = 0;
				this.InternationalCount = 0;
				this.GiftCount = 0;
				this.EBTCount = 0;
				this.HealthCount = 0;
				this.WICCount = 0;
			}
		}

		/// <summary>
		/// Result of GetHealthCard. HealthCard is parsed with safe_str_to_bool and a default of
		/// false, so an absent or unreadable flag reads as false.
		/// </summary>
		public class GetHealthCardReply
		{
			public string response;
			public string responsecode;
			public string description;
			public string responseurl;
			public string senddata;
			public string recvdata;
			public string message;
			public int NRecords;
			public bool HealthCard = false;

			public GetHealthCardReply()
			{
				Clear();
			}

			public GetHealthCardReply(HttpPostReply httpReply, bool isDebug)
			{
				// Kept in a local so the tag parsing still sees the full text when isDebug is
				// false and the recvdata field is left empty.
				string recvdata = httpReply.recvdata;

				this.response = httpReply.response;
				this.responsecode = httpReply.responsecode;
				this.description = httpReply.description;
				this.responseurl = httpReply.responseurl;

				this.message = Utility.XMLExtract(recvdata, "message");
				this.NRecords = Utility.safe_str_to_int(Utility.XMLExtract(recvdata, "NRecords"), 0);
				this.HealthCard = Utility.safe_str_to_bool(Utility.XMLExtract(recvdata, "HealthCard"), false);
				this.senddata = (isDebug) ? httpReply.senddata : "";
				this.recvdata = (isDebug) ? recvdata : "";
			}

			public void Clear()
			{
				this.response = "";
				this.responsecode = "";
				this.description = "";
				this.responseurl = "";
				this.senddata = "";
				this.recvdata = "";
				this.message = "";
				this.NRecords = 0;
				this.HealthCard = false;
			}
		}




		/// <summary>
		/// The explicit values 0 and 1 fix the numbers used wherever the enum is stored or compared
		/// as an int.
		/// </summary>
		public enum TransactionLogType
		{
			Transaction = 0,
			Completion = 1
		}

		/// <summary>
		/// Record of one exchange. Every property has a private setter and is assigned only by the
		/// constructor, so an instance cannot change after it is built.
		/// </summary>
		public class TransactionLog
		{
			public DateTime RequestTime { get; private set; }
			public DateTime ResponseTime { get; private set; }
			public TransactionLogType TransactionType { get; private set; }
			public string Request { get; private set; }
			public string Response { get; private set; }

			public TransactionLog(TransactionLogType transactionType, string request, string response, DateTime requestTime, DateTime responseTime)
			{
				this.RequestTime = requestTime;
				this.ResponseTime = responseTime;
				this.TransactionType = transactionType;
				this.Request = request;
				this.Response = response;
			}
		}

		public static List<TransactionLog> TransactionLogs{ get
			{
				return null;
			}}

		/// <summary>
		/// Leaves Parent null; the first property access creates a default TaldeTo.
		/// </summary>
		public Transact()
		{

		}

		/// <summary>
		/// Setting debug goes through the property, so this constructor creates the parent first.
		/// </summary>
		public Transact(bool Debug)
		{
			this.debug = Debug;
		}

		/// <summary>
		/// Both setters go through the parent, which the first of them creates.
		/// </summary>
		public Transact(string transUrl, string statsUrl)
		{
			this.transURL = transUrl;
			this.statsURL = statsUrl;
		}

		public Transact(string transUrl, string statsUrl, bool Debug)
		{
			this.transURL = transUrl;
			this.statsURL = statsUrl;
			this.debug = Debug;
		}

		/// <summary>
		/// Links to an existing TaldeTo, so this object reads and writes that instance's settings.
		/// Passing null leaves creation of the parent to the first property access.
		/// </summary>
		public Transact(TaldeTo parent)
		{
			this.Parent = parent;
		}



		/// <summary>
		/// Blocking form of ProcessTransactionAsync, run through AsyncTask.RunSync. Its default
		/// timeout of 90 is longer than the 60 used by every other call in this class.
		/// </summary>
		public ProcessTransactionReply ProcessTransaction(ProcessTransactionRequest request, int timeout = 90)
		{
			return AsyncTask.RunSync<ProcessTransactionReply>(() => ProcessTransactionAsync(request, timeout));
		}

		/// <summary>
		/// Posts the serialized request to transURL plus the ProcessTransaction path, through an
		/// Http built with Proxy and that URL. It then wraps the raw result in an HttpPostReply and
		/// parses it. The request is passed on to the reply constructor, which copies gratuity and
		/// cashback from it.
		/// </summary>
		public async Task<ProcessTransactionReply> ProcessTransactionAsync(ProcessTransactionRequest request, int timeout = 90)
		{
			// The call stops with a local "Fail" reply and responsecode "1", without posting, when
			// transURL, where the post goes, is blank.
			if (string.IsNullOrWhiteSpace(this.transURL))
			{
				return new ProcessTransactionReply
				{
					response = "Fail",
					responsecode = "1",
					description = "transURL is not set."
				};
			}

			// Plain string concatenation. New Uri on the next line throws UriFormatException when
			// the result is not an absolute URI, so a non-blank transURL without a scheme fails
			// with an exception rather than a Fail reply.
			var url = transURL + PROCESS_TRANSACTION_BASE_URL;
			var http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;

			// Serialized once, and that one string is both posted and kept in HttpPostReply, so
			// senddata in debug mode is exactly what was sent.
			var httpPostBody = request.Serialize();
			// A timeout of 0 means the default, so 0 becomes 90 here; any other value, negative
			// ones included, passes through unchanged. ConfigureAwait(false) lets the rest of the
			// method run without returning to the caller's synchronization context.
			var rawReply = await http.PostAsync(
				url,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 90
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(url, httpPostBody, rawReply);
			return new ProcessTransactionReply(request, httpReply, debug);
		}

		/// <summary>
		/// Variant for a caller-owned HttpClient. It needs BaseAddress instead of transURL, ignores
		/// both transURL and Proxy, and posts to the relative path. The Http wrapper gets a null
		/// proxy and a null URI; the target comes from httpClient and the path.
		/// </summary>
		public async Task<ProcessTransactionReply> ProcessTransactionAsync(HttpClient httpClient, ProcessTransactionRequest request, int timeout = 90)
		{
			// Checked first because the later Uri(BaseAddress, path) call cannot work with a null
			// base. A null httpClient is not checked and throws NullReferenceException on this
			// line.
			if (httpClient.BaseAddress == null)
			{
				return new ProcessTransactionReply
				{
					response = "Fail",
					responsecode = "1",
					description = "HttpClient BaseAddress is not set."
				};
			}

			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				httpClient,
				PROCESS_TRANSACTION_BASE_URL,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 90
			).ConfigureAwait(false);

			// The URL recorded in the reply comes from Uri resolution, where a path starting with
			// a slash replaces any path in BaseAddress. A BaseAddress whose path is /api/
			// therefore still yields a URL whose path is only this constant.
			var httpReply = new HttpPostReply(new Uri(httpClient.BaseAddress, PROCESS_TRANSACTION_BASE_URL).ToString(), httpPostBody, rawReply);
			return new ProcessTransactionReply(request, httpReply, debug);
		}

		/// <summary>
		/// Blocking wrapper with a default timeout of 60; a timeout of 0 also becomes 60 in the
		/// async method.
		/// </summary>
		public CloseBatchReply CloseBatch(CloseBatchRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync<CloseBatchReply>(() => CloseBatchAsync(request, timeout));
		}

		/// <summary>
		/// Follows the same steps as ProcessTransactionAsync, including the Fail reply with
		/// responsecode 1 when transURL is blank. The endpoint depends on request.checks: false
		/// posts to CloseBatch and true to CloseBatchV2.
		/// </summary>
		public async Task<CloseBatchReply> CloseBatchAsync(CloseBatchRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(this.transURL))
			{
				return new CloseBatchReply
				{
					response = "Fail",
					responsecode = "1",
					description = "transURL is not set."
				};
			}

			// Example: with checks true, the post goes to transURL followed by
			// /wswebservices/transact.asmx/CloseBatchV2.
			var url = transURL + (!request.checks ? CLOSE_BATCH_BASE_URL : CLOSE_BATCH_V2_BASE_URL);
			var http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				url,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(url, httpPostBody, rawReply);
			return new CloseBatchReply(httpReply, debug);
		}

		/// <summary>
		/// HttpClient form. The same checks choice picks the relative path, and that one path is
		/// used both for the post and for the URL recorded in the reply.
		/// </summary>
		public async Task<CloseBatchReply> CloseBatchAsync(HttpClient httpClient, CloseBatchRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
			{
				return new CloseBatchReply
				{
					response = "Fail",
					responsecode = "1",
					description = "HttpClient BaseAddress is not set."
				};
			}

			var relativePath = !request.checks ? CLOSE_BATCH_BASE_URL : CLOSE_BATCH_V2_BASE_URL;
			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				httpClient,
				relativePath,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(new Uri(httpClient.BaseAddress, relativePath).ToString(), httpPostBody, rawReply);
			return new CloseBatchReply(httpReply, debug);
		}

		/// <summary>
		/// Blocking wrapper over the completion post, with a default timeout of 60.
		/// </summary>
		public ProcessTransactionCompletionReply ProcessTransactionCompletion(ProcessTransactionCompletionRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync<ProcessTransactionCompletionReply>(() => ProcessTransactionCompletionAsync(request, timeout));
		}

		/// <summary>
		/// Posts a completion to the ASP completion path. The reply keeps only status and debug
		/// data, so callers must judge the result from response and responsecode.
		/// </summary>
		public async Task<ProcessTransactionCompletionReply> ProcessTransactionCompletionAsync(ProcessTransactionCompletionRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(this.transURL))
			{
				return new ProcessTransactionCompletionReply
				{
					response = "Fail",
					responsecode = "1",
					description = "transURL is not set."
				};
			}

			var url = transURL + PROCESS_TRANSACTION_COMPLETION_BASE_URL;
			var http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				url,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(url, httpPostBody, rawReply);
			return new ProcessTransactionCompletionReply(httpReply, debug);
		}

		/// <summary>
		/// HttpClient form of the completion post. A null BaseAddress gives a Fail reply with
		/// responsecode 1 before anything is serialized.
		/// </summary>
		public async Task<ProcessTransactionCompletionReply> ProcessTransactionCompletionAsync(HttpClient httpClient, ProcessTransactionCompletionRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
			{
				return new ProcessTransactionCompletionReply
				{
					response = "Fail",
					responsecode = "1",
					description = "HttpClient BaseAddress is not set."
				};
			}

			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				httpClient,
				PROCESS_TRANSACTION_COMPLETION_BASE_URL,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(new Uri(httpClient.BaseAddress, PROCESS_TRANSACTION_COMPLETION_BASE_URL).ToString(), httpPostBody, rawReply);
			return new ProcessTransactionCompletionReply(httpReply, debug);
		}

		/// <summary>
		/// Blocking surcharge lookup, with a default timeout of 60.
		/// </summary>
		public GetSurchargeReply GetSurcharge(GetSurchargeRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync<GetSurchargeReply>(() => GetSurchargeAsync(request, timeout));
		}

		/// <summary>
		/// Posts the surcharge request to transURL plus its path. Because Clear gives the request
		/// transtype SALE and amount 0.00, an unedited request asks about a zero-amount sale.
		/// </summary>
		public async Task<GetSurchargeReply> GetSurchargeAsync(GetSurchargeRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(this.transURL))
			{
				return new GetSurchargeReply
				{
					response = "Fail",
					responsecode = "1",
					description = "transURL is not set."
				};
			}

			var url = transURL + GET_SURCHARGE_BASE_URL;
			var http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				url,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(url, httpPostBody, rawReply);
			return new GetSurchargeReply(httpReply, debug);
		}

		/// <summary>
		/// HttpClient form of the surcharge lookup. The reply's amount and surcharge are parsed
		/// from the received data in the same way as in the transURL form.
		/// </summary>
		public async Task<GetSurchargeReply> GetSurchargeAsync(HttpClient httpClient, GetSurchargeRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
			{
				return new GetSurchargeReply
				{
					response = "Fail",
					responsecode = "1",
					description = "HttpClient BaseAddress is not set."
				};
			}

			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				httpClient,
				GET_SURCHARGE_BASE_URL,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(new Uri(httpClient.BaseAddress, GET_SURCHARGE_BASE_URL).ToString(), httpPostBody, rawReply);
			return new GetSurchargeReply(httpReply, debug);
		}

		/// <summary>
		/// Blocking convenience-fee lookup, with a default timeout of 60.
		/// </summary>
		public GetConvenienceFeeReply GetConvenienceFee(GetConvenienceFeeRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync<GetConvenienceFeeReply>(() => GetConvenienceFeeAsync(request, timeout));
		}

		/// <summary>
		/// Posts the convenience-fee request. The parsed reply takes its receipt label from the
		/// received data, replacing the default that Clear would give.
		/// </summary>
		public async Task<GetConvenienceFeeReply> GetConvenienceFeeAsync(GetConvenienceFeeRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(this.transURL))
			{
				return new GetConvenienceFeeReply
				{
					response = "Fail",
					responsecode = "1",
					description = "transURL is not set."
				};
			}

			var url = transURL + GET_CONVENIENCE_FEE_BASE_URL;
			var http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				url,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(url, httpPostBody, rawReply);
			return new GetConvenienceFeeReply(httpReply, debug);
		}

		/// <summary>
		/// HttpClient form of the convenience-fee lookup; the relative path resolves against
		/// BaseAddress both for the post and for the recorded URL.
		/// </summary>
		public async Task<GetConvenienceFeeReply> GetConvenienceFeeAsync(HttpClient httpClient, GetConvenienceFeeRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
			{
				return new GetConvenienceFeeReply
				{
					response = "Fail",
					responsecode = "1",
					description = "HttpClient BaseAddress is not set."
				};
			}

			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				httpClient,
				GET_CONVENIENCE_FEE_BASE_URL,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(new Uri(httpClient.BaseAddress, GET_CONVENIENCE_FEE_BASE_URL).ToString(), httpPostBody, rawReply);
			return new GetConvenienceFeeReply(httpReply, debug);
		}

		/// <summary>
		/// Blocking BIN-count lookup, with a default timeout of 60.
		/// </summary>
		public GetBINCountReply GetBINCount(GetBINCountRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync<GetBINCountReply>(() => GetBINCountAsync(request, timeout));
		}

		/// <summary>
		/// Posts the BIN-count request. In the reply, every count reads as zero when the received
		/// data lacks that tag, whatever the post's status was.
		/// </summary>
		public async Task<GetBINCountReply> GetBINCountAsync(GetBINCountRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(this.transURL))
			{
				return new GetBINCountReply
				{
					response = "Fail",
					responsecode = "1",
					description = "transURL is not set."
				};
			}

			var url = transURL + GET_BIN_COUNT_BASE_URL;
			var http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				url,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(url, httpPostBody, rawReply);
			return new GetBINCountReply(httpReply, debug);
		}

		/// <summary>
		/// HttpClient form of the BIN-count lookup, with the same Fail reply when BaseAddress is
		/// null.
		/// </summary>
		public async Task<GetBINCountReply> GetBINCountAsync(HttpClient httpClient, GetBINCountRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
			{
				return new GetBINCountReply
				{
					response = "Fail",
					responsecode = "1",
					description = "HttpClient BaseAddress is not set."
				};
			}

			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				httpClient,
				GET_BIN_COUNT_BASE_URL,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(new Uri(httpClient.BaseAddress, GET_BIN_COUNT_BASE_URL).ToString(), httpPostBody, rawReply);
			return new GetBINCountReply(httpReply, debug);
		}

		/// <summary>
		/// Blocking health-card lookup, with a default timeout of 60.
		/// </summary>
		public GetHealthCardReply GetHealthCard(GetHealthCardRequest request, int timeout = 60)
		{
			return AsyncTask.RunSync<GetHealthCardReply>(() => GetHealthCardAsync(request, timeout));
		}

		/// <summary>
		/// Posts the health-card request. The reply's HealthCard flag is false unless the received
		/// data holds a value that safe_str_to_bool reads as true.
		/// </summary>
		public async Task<GetHealthCardReply> GetHealthCardAsync(GetHealthCardRequest request, int timeout = 60)
		{
			if (string.IsNullOrWhiteSpace(this.transURL))
			{
				return new GetHealthCardReply
				{
					response = "Fail",
					responsecode = "1",
					description = "transURL is not set."
				};
			}

			var url = transURL + GET_HEALTH_CARD_BASE_URL;
			var http = new Http(Proxy, new Uri(url));
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				url,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(url, httpPostBody, rawReply);
			return new GetHealthCardReply(httpReply, debug);
		}

		/// <summary>
		/// HttpClient form of the health-card lookup. As in the other overloads, the URL passed to
		/// HttpPostReply is computed here and not taken from the client's response.
		/// </summary>
		public async Task<GetHealthCardReply> GetHealthCardAsync(HttpClient httpClient, GetHealthCardRequest request, int timeout = 60)
		{
			if (httpClient.BaseAddress == null)
			{
				return new GetHealthCardReply
				{
					response = "Fail",
					responsecode = "1",
					description = "HttpClient BaseAddress is not set."
				};
			}

			var http = new Http(null, null);
			http.AddVersionHeader = AddVersionHeader;

			var httpPostBody = request.Serialize();
			var rawReply = await http.PostAsync(
				httpClient,
				GET_HEALTH_CARD_BASE_URL,
				httpPostBody,
				contentType: "application/x-www-form-urlencoded",
				timeout: timeout != 0 ? timeout : 60
			).ConfigureAwait(false);

			var httpReply = new HttpPostReply(new Uri(httpClient.BaseAddress, GET_HEALTH_CARD_BASE_URL).ToString(), httpPostBody, rawReply);
			return new GetHealthCardReply(httpReply, debug);
		}


	}
}
