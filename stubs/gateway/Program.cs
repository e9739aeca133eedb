// The gateway stand-in: a small working replacement for the payment gateway that LorviRen and the
// TaldeTo library talk to. It is NOT the real gateway. It listens on 127.0.0.1 at the port given
// on its command line (8642 when none is given), keeps its users, sites, transactions, batches,
// images, sessions and settings in memory (users and sites come from users.txt beside it), and
// answers each endpoint in the shape that the client code's parsers read.
//
//   mono Gateway.exe [port]
//
// A two-factor code is "sent" by printing "2FA code for <user>: <code>" on standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Gateway
{
    /// <summary>One posted request: its path, its body and the fields read from the body.</summary>
    public class Request
    {
        public string Path;
        public string Body;
        public string Url;
        /// <summary>Form fields, then the leaf tags of an XML body or an XMLData field; names ignore case.</summary>
        public Dictionary<string, string> Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string this[string name]
        {
            get { string v; return Fields.TryGetValue(name, out v) ? v : ""; }
        }

        /// <summary>The first of the names that has a value.</summary>
        public string Any(params string[] names)
        {
            foreach (var n in names)
                if (this[n] != "") return this[n];
            return "";
        }

        public int Int(string name)
        {
            int i;
            return int.TryParse(this[name], out i) ? i : 0;
        }

        static readonly Regex Leaf = new Regex(@"<([A-Za-z_][\w]*)>([^<]*)</\1>");

        public static Request Parse(string path, string url, string body)
        {
            var r = new Request { Path = path, Url = url, Body = body ?? "" };
            string trimmed = r.Body.TrimStart();
            if (trimmed.StartsWith("<"))
                r.AddXml(trimmed);
            else
                foreach (var pair in r.Body.Split('&'))
                {
                    if (pair == "") continue;
                    int eq = pair.IndexOf('=');
                    string k = HttpUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                    string v = eq < 0 ? "" : HttpUtility.UrlDecode(pair.Substring(eq + 1));
                    if (!r.Fields.ContainsKey(k)) r.Fields[k] = v;
                }
            // XML carried in a form field (XMLData, searchxml) adds its leaf tags too.
            foreach (var v in new List<string>(r.Fields.Values))
                if (v.TrimStart().StartsWith("<")) r.AddXml(v);
            return r;
        }

        void AddXml(string xml)
        {
            foreach (Match m in Leaf.Matches(xml))
                if (!Fields.ContainsKey(m.Groups[1].Value))
                    Fields[m.Groups[1].Value] = HttpUtility.HtmlDecode(m.Groups[2].Value.Trim());
        }
    }

    /// <summary>What goes back: a status, a content type and the bytes.</summary>
    public class Reply
    {
        public int Status = 200;
        public string Reason;
        public string ContentType = "text/xml; charset=utf-8";
        public byte[] Bytes = new byte[0];

        public static Reply Text(string text, string contentType = "text/plain; charset=utf-8")
            => new Reply { ContentType = contentType, Bytes = Encoding.UTF8.GetBytes(text ?? "") };

        public static Reply Binary(byte[] bytes, string contentType)
            => new Reply { ContentType = contentType, Bytes = bytes };

        /// <summary>The XML answer every parser reads: response, responsecode, description, responseurl, datablock.</summary>
        public static Reply Xml(Request r, string response, string code, string description, string datablock)
            => Text("<?xml version=\"1.0\" encoding=\"utf-8\"?><reply>" + X("response", response) + X("responsecode", code) +
                    X("description", description) + X("responseurl", r.Url) + "<datablock>" + (datablock ?? "") + "</datablock></reply>",
                    "text/xml; charset=utf-8");

        public static Reply Success(Request r, string datablock, string description = "OK") => Xml(r, "Success", "0", description, datablock);
        public static Reply Error(Request r, string description, string code = "2") => Xml(r, "Error", code, description, "");

        /// <summary>One element, its value XML-encoded.</summary>
        public static string X(string tag, object value)
            => "<" + tag + ">" + System.Security.SecurityElement.Escape(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? "") + "</" + tag + ">";
    }

    public static partial class Handlers
    {
        /// <summary>Every path the client code posts to, and what answers it.</summary>
        public static readonly Dictionary<string, Func<Request, Reply>> Table = new Dictionary<string, Func<Request, Reply>>(StringComparer.OrdinalIgnoreCase)
        {
            // login (TaldeTo Login, LorviRen cGlobal/frmMain/frmChangePassword)
            { "/wswebservices/login.asmx/GetUserSettings3", GetUserSettings },
            { "/wswebservices/login.asmx/GetUserClientSite3", GetUserClientSite },
            { "/wswebservices/login.asmx/GetUserClients", GetUserClients },
            { "/wswebservices/login.asmx/GetUserEmail", GetUserEmail },
            { "/wswebservices/Send2FACode.asp", Send2FACode },
            { "/wswebservices/Check2FACode.asp", Check2FACode },
            { "/coreprewebservices/Login/UpdateMyPassword", UpdateMyPassword },
            // transactions (TaldeTo Transact, LorviRen frmImport)
            { "/soft/cd_terminal_v3.asp", Terminal },
            { "/wswebservices/transact.asmx/ProcessTransaction", ProcessTransaction },
            { "/wswebservices/transact.asmx/CloseBatch", CloseBatch },
            { "/wswebservices/transact.asmx/CloseBatchV2", CloseBatch },
            { "/soft/ProcessTransactionCompletion.asp", ProcessTransactionCompletion },
            { "/soft/getsurcharge.asp", GetSurcharge },
            { "/soft/getconveniencefee.asp", GetConvenienceFee },
            { "/soft/getbincount.asp", GetBINCount },
            { "/soft/gethealthcard.asp", GetHealthCard },
            // reports (TaldeTo Reports)
            { "/wswebservices/reports.asmx/GetBatchHistory2", GetBatchHistory },
            { "/wswebservices/reports.asmx/GetSettledBatchHistory", GetSettledBatchHistory },
            { "/wswebservices/reports.asmx/GetDailySummary", GetDailySummary },
            { "/wswebservices/reports.asmx/GetBatchSummary2", GetBatchSummary },
            { "/wswebservices/reports.asmx/SearchTransactions6", SearchTransactions },
            { "/wswebservices/reports.asmx/GetCustomerTransactions", GetCustomerTransactions },
            { "/wswebservices/reports.asmx/GetExpirationDate", GetExpirationDate },
            { "/wswebservices/reports.asmx/GetTransactionDetails4", GetTransactionDetails },
            { "/wswebservices/reports.asmx/GetOpenAuths2", GetOpenAuths },
            { "/wswebservices/reports.asmx/GetClosedBatchTransactions2", GetClosedBatchTransactions },
            { "/wswebservices/reports.asmx/GetOpenBatch2", GetOpenBatch },
            { "/wswebservices/reports.asmx/GetClerkSummary", GetClerkSummary },
            { "/wswebservices/reports.asmx/GetClerkSummaryDetails", GetClerkSummaryDetails },
            // images and receipts (TaldeTo Images)
            { "/wswebservices/images.asmx/UploadCheck", Upload("check") },
            { "/wswebservices/images.asmx/UploadReceipt", Upload("receipt") },
            { "/wswebservices/images.asmx/UploadSignature", Upload("signature") },
            { "/wswebservices/images.asmx/DownloadCheck", Download("check") },
            { "/wswebservices/images.asmx/DownloadReceipt", Download("receipt") },
            { "/wswebservices/images.asmx/DownloadSignature", Download("signature") },
            { "/wswebservices/GetSignatureImage.ashx", GetSignatureImage },
            { "/wswebservices/getreceipt.asp", GetReceipt },
            { "/wswebservices/GetEMVReceiptData.asp", GetEMVReceiptData },
            { "/wswebservices/GetReceiptImage.ashx", GetReceiptImage },
            { "/wswebservices/getsessionreceipt.asp", GetSessionReceipt },
            { "/wswebservices/sendreceipt.asp", SendReceipt },
            { "/wswebservices/sendsessionreceipt.asp", SendSessionReceipt },
            { "/wswebservices/GetQRCode.ashx", GetQRCode },
            // payment sessions (TaldeTo Sessions)
            { "/soft/createsession.asp", CreateSession },
            { "/soft/createsessionreceipt.asp", CreateSessionReceipt },
            { "/soft/checksession.asp", CheckSession },
            { "/soft/sendsession.asp", SendSession },
            { "/coreprewebservices/Sessions/SendSession", SendSession },
            { "/soft/cancelsession.asp", CancelSession },
            { "/soft/destroysession.asp", DestroySession },
            { "/soft/spawnsession.asp", SpawnSession },
            { "/wswebservices/sessions.asmx/SearchSessions", SearchSessions },
            { "/wswebservices/sessions.asmx/GetSessionFields", GetSessionFields },
            { "/wswebservices/sessions.asmx/GetSessionFormsList", GetSessionFormsList },
            { "/wswebservices/sessions.asmx/GetFormFieldDefinitions", GetFormFieldDefinitions },
            { "/wswebservices/sessions.asmx/GetSessionFormFieldStateList", GetSessionFormFieldStateList },
            { "/wswebservices/sessions.asmx/GetSessionFormFieldCountryList", GetSessionFormFieldCountryList },
            { "/wswebservices/sessions.asmx/SetSessionTemplateFlag", SetSessionTemplateFlag },
            // crypto payments (TaldeTo Crypto)
            { "/wswebservices/ProcessCryptoTransaction.asp", ProcessCryptoTransaction },
            { "/soft/GetCryptoTransaction.asp", GetCryptoTransaction },
            { "/soft/GetCryptoTransactionHTML.asp", CryptoHtml },
            { "/soft/GetCryptoHTMLPage.asp", CryptoHtml },
            { "/soft/GetCryptoTransactionStatus.asp", GetCryptoTransactionStatus },
            { "/wswebservices/SendCryptoWallet.asp", SendCryptoWallet },
            { "/soft/GetCryptoCurrencies.asp", GetCryptoCurrencies },
            // extra data and batch close settings (TaldeTo Extra, Admin)
            { "/wswebservices/getextra.asp", GetExtra },
            { "/wswebservices/setextra.asp", SetExtra },
            { "/wswebservices/GetBatchCloseSettings.asp", GetBatchCloseSettings },
            { "/wswebservices/SetBatchCloseSettings.asp", SetBatchCloseSettings },
        };
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8642;
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.txt");
            State.Load(File.ReadAllText(dataFile));

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Gateway stand-in listening on http://127.0.0.1:" + port);
            Console.Out.Flush();

            // One request at a time, so the state needs no locks.
            while (true)
            {
                var ctx = listener.GetContext();
                try { Serve(ctx, port); }
                catch (Exception ex) { Console.WriteLine("error: " + ex.Message); }
                finally { try { ctx.Response.Close(); } catch { } }
            }
        }

        static void Serve(HttpListenerContext ctx, int port)
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream, ctx.Request.ContentEncoding ?? Encoding.UTF8))
                body = reader.ReadToEnd();
            string path = ctx.Request.Url.AbsolutePath;
            Func<Request, Reply> handler;
            Reply reply;
            if (Handlers.Table.TryGetValue(path, out handler))
                reply = handler(Request.Parse(path, "http://127.0.0.1:" + port + path, body));
            else
                reply = new Reply { Status = 404, ContentType = "text/plain", Bytes = Encoding.UTF8.GetBytes("Not Found") };
            ctx.Response.StatusCode = reply.Status;
            if (reply.Reason != null) ctx.Response.StatusDescription = reply.Reason;
            ctx.Response.ContentType = reply.ContentType;
            ctx.Response.ContentLength64 = reply.Bytes.Length;
            ctx.Response.OutputStream.Write(reply.Bytes, 0, reply.Bytes.Length);
        }
    }
}
