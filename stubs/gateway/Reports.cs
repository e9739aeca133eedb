/*
 * Answers the report and search endpoints from the in-memory transactions and batches held by
 * State. A handler first calls Auth to get the user, and most then call ReportSites, which gives
 * all of the user's sites when siteid is 0 or missing, or else the one named site if the user owns
 * it. Rows are then filtered by whole-day startdate and enddate bounds, built as elements with
 * Reply.X, and wrapped by Reply.Success. Common holds the fields shared by BatchTransactionXml and
 * TransactionXml. ListTransactions pages the results of the two transaction searches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Gateway
{
    /// <summary>Reports and searches, built from the recorded transactions and batches.</summary>
    public static partial class Handlers
    {
        /// <summary>The user, or the reply that refuses the login.</summary>
        static bool Auth(Request r, out Record u, out Reply fail)
        {
            u = User(r);
            fail = u == null ? BadLogin(r) : null;
            return u != null;
        }

        /// <summary>The site ids a report covers: all the user's sites for 0, else the one named (if it is the user's).</summary>
        static List<string> ReportSites(Record u, Request r, out Reply fail)
        {
            fail = null;
            var mine = State.SitesOf(u).Select(s => s.Id).ToList();
            int id = r.Int("siteid");
            if (id <= 0) return mine;
            if (mine.Contains(id.ToString())) return new List<string> { id.ToString() };
            fail = Reply.Error(r, "SITE_NOT_FOUND", "1");
            return null;
        }

        static DateTime Date(string s, DateTime dflt)
        {
            DateTime d;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ||
                   DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) ? d : dflt;
        }

        /// <summary>Transactions of the given sites between startdate and enddate (whole days, both optional).</summary>
        static IEnumerable<Transaction> InRange(Request r, List<string> sites)
        {
            DateTime from = Date(r["startdate"], DateTime.MinValue).Date, to = Date(r["enddate"], DateTime.MaxValue.AddDays(-1)).Date.AddDays(1);
            return State.Transactions.Where(t => sites.Contains(t.SiteId) && t.Time >= from && t.Time < to);
        }

        static string Stamp(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss", State.Inv);
        static string Masked(Transaction t) => t.CardNumber.Length > 10 ? t.CardNumber.Substring(0, 6) + new string('X', t.CardNumber.Length - 10) + t.Last4 : t.CardNumber;
        static string YesNo(bool b) => b ? "yes" : "no";

        /// <summary>The fields a BatchTransaction (open batch, closed batch, open auths) and a Transaction share.</summary>
        static StringBuilder Common(Transaction t)
        {
            var f = t.Fields ?? new Dictionary<string, string>();
            string F(string k) { string v; return f.TryGetValue(k, out v) ? v : ""; }
            return new StringBuilder()
                .Append(Reply.X("gateid", t.GateId)).Append(Reply.X("transactiondate", Stamp(t.Time))).Append(Reply.X("transtype", t.TransType))
                .Append(Reply.X("processor", "STANDIN")).Append(Reply.X("siteid", t.SiteId)).Append(Reply.X("approved", t.Approved))
                .Append(Reply.X("cardtype", t.CardType)).Append(Reply.X("cardid", t.GateId)).Append(Reply.X("cardnumber", Masked(t)))
                .Append(Reply.X("amount", State.Amt(t.Amount))).Append(Reply.X("authcode", t.Approved == "Y" ? t.AuthCode : t.Reason))
                .Append(Reply.X("cvv2reply", t.Cvv2)).Append(Reply.X("avsreply", t.Avs)).Append(Reply.X("trackindicator", F("trackdata") != "" ? "S" : "K"))
                .Append(Reply.X("voided", YesNo(t.Voided))).Append(Reply.X("requestingip", F("clientip")))
                .Append(Reply.X("firstname", t.FirstName)).Append(Reply.X("lastname", t.LastName)).Append(Reply.X("address", F("address")))
                .Append(Reply.X("city", F("city"))).Append(Reply.X("state", F("state"))).Append(Reply.X("zip", F("zip")))
                .Append(Reply.X("country", F("country"))).Append(Reply.X("phone", F("phone"))).Append(Reply.X("email", t.Email))
                .Append(Reply.X("clerkname", t.Clerk)).Append(Reply.X("po", F("po"))).Append(Reply.X("salestax", F("salestax")))
                .Append(Reply.X("salestaxtype", F("salestaxtype"))).Append(Reply.X("tip", F("gratuity"))).Append(Reply.X("clienttransref", t.ClientTransRef))
                .Append(Reply.X("cashback", F("cashback"))).Append(Reply.X("surcharge", F("surcharge"))).Append(Reply.X("conveniencefee", F("conveniencefee")))
                .Append(Reply.X("company", F("company"))).Append(Reply.X("customerid", F("customerid")));
        }

        static string BatchTransactionXml(Transaction t) => "<BatchTransaction>" + Common(t).Append(Reply.X("batchno", t.BatchNo)) + "</BatchTransaction>";

        static string TransactionXml(Transaction t) => "<Transaction>" + Common(t)
            .Append(Reply.X("cardpresent", t.Fields != null && t.Fields.ContainsKey("trackdata") && t.Fields["trackdata"] != "" ? "yes" : "no"))
            .Append(Reply.X("proc_code", t.Approved == "Y" ? "00" : "05")).Append(Reply.X("proc_response", t.Approved == "Y" ? "APPROVED" : t.Reason))
            .Append(Reply.X("comment", t.Fields != null && t.Fields.ContainsKey("comment") ? t.Fields["comment"] : ""))
            .Append(Reply.X("reference", t.RelatedGateId > 0 ? t.RelatedGateId.ToString() : "")).Append(Reply.X("sent_gatewayid", t.RelatedGateId))
            .Append(Reply.X("merchantdescriptor", State.Sites[t.SiteId].Get("dba"))).Append(Reply.X("deviceid", t.Fields != null && t.Fields.ContainsKey("deviceid") ? t.Fields["deviceid"] : ""))
            + "</Transaction>";

        static Transaction OwnTransaction(Record u, int gateId) => State.Transactions.FirstOrDefault(t => t.GateId == gateId && t.ClientId == u.Get("usertypeid"));

        static Reply GetBatchHistory(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var sites = ReportSites(u, r, out fail);
            if (sites == null) return fail;
            DateTime from = Date(r["startdate"], DateTime.MinValue).Date, to = Date(r["enddate"], DateTime.MaxValue.AddDays(-1)).Date.AddDays(1);
            var rows = State.Batches.Where(b => !b.Open && sites.Contains(b.SiteId) && b.Closed >= from && b.Closed < to).Select(b =>
                "<BatchRecord>" + Reply.X("ID", b.Number) + Reply.X("BatchDate", Stamp(b.Closed)) + Reply.X("MerchantID", State.Sites[b.SiteId].Get("merchantid")) +
                Reply.X("BatchNumber", b.Number) + Reply.X("RecordCount", b.Live.Count) + Reply.X("Amount", State.Amt(b.Total)) +
                Reply.X("ResponseCode", "0") + Reply.X("ResponseText", "ACCEPTED") + Reply.X("ErrorCodes", "") + Reply.X("ErrorData", "") + "</BatchRecord>");
            return Reply.Success(r, "<Batches>" + string.Concat(rows) + "</Batches>");
        }

        /// <summary>Closed batches count as settled; previousbatchid lists only those after it.</summary>
        static Reply GetSettledBatchHistory(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var sites = ReportSites(u, r, out fail);
            if (sites == null) return fail;
            DateTime from = Date(r["startdate"], DateTime.MinValue).Date, to = Date(r["enddate"], DateTime.MaxValue.AddDays(-1)).Date.AddDays(1);
            int after = r.Int("previousbatchid");
            var rows = State.Batches.Where(b => !b.Open && sites.Contains(b.SiteId) && b.Closed >= from && b.Closed < to && b.Number > after).Select(b =>
                "<SettledBatchRecord>" + Reply.X("ID", b.Number) + Reply.X("BatchDate", Stamp(b.Closed)) + Reply.X("MerchantID", State.Sites[b.SiteId].Get("merchantid")) +
                Reply.X("BatchNumber", b.Number) + Reply.X("RecordCount", b.Live.Count) + Reply.X("Amount", State.Amt(b.Total)) + "</SettledBatchRecord>");
            return Reply.Success(r, "<SettledBatches>" + string.Concat(rows) + "</SettledBatches>");
        }

        static Reply GetBatchSummary(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var sites = ReportSites(u, r, out fail);
            if (sites == null) return fail;
            DateTime from = Date(r["startdate"], DateTime.MinValue).Date, to = Date(r["enddate"], DateTime.MaxValue.AddDays(-1)).Date.AddDays(1);
            var closed = State.Batches.Where(b => !b.Open && sites.Contains(b.SiteId) && b.Closed >= from && b.Closed < to).ToList();
            return Reply.Success(r, Reply.X("batches", closed.Count) + Reply.X("recordcount", closed.Sum(b => b.Live.Count)) +
                Reply.X("amount", State.Amt(closed.Sum(b => b.Total))));
        }

        /// <summary>Approved, unvoided settling transactions of the day range, netted per card type.</summary>
        static Reply GetDailySummary(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var sites = ReportSites(u, r, out fail);
            if (sites == null) return fail;
            var list = InRange(r, sites).Where(t => t.Approved == "Y" && !t.Voided && t.BatchNo > 0).ToList();
            string Net(string type) => State.Amt(list.Where(t => t.CardType == type).Sum(t => t.Signed));
            decimal sales = list.Where(t => t.TransType != "CREDIT").Sum(t => t.Amount), credits = list.Where(t => t.TransType == "CREDIT").Sum(t => t.Amount);
            return Reply.Success(r, Reply.X("totaltransactions", list.Count) + Reply.X("salesamount", State.Amt(sales)) + Reply.X("creditamount", State.Amt(credits)) +
                Reply.X("netamount", State.Amt(sales - credits)) + Reply.X("netvisa", Net("Visa")) + Reply.X("netmastercard", Net("MasterCard")) +
                Reply.X("netamex", Net("American Express")) + Reply.X("netdiscover", Net("Discover")) + Reply.X("netdiners", Net("Diners")) +
                Reply.X("netjcb", "0.00") + Reply.X("netpindebit", "0.00") + Reply.X("netpaperchecks", "0.00") + Reply.X("netelectronicchecks", "0.00") +
                Reply.X("netgiftcards", "0.00"));
        }

        static Reply GetExpirationDate(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var t = OwnTransaction(u, r.Int("gateid"));
            if (t == null) return Reply.Error(r, "GATEID_NOT_FOUND", "1");
            return Reply.Success(r, Reply.X("expdate", Mmyy(t)));
        }

        static Reply GetTransactionDetails(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var t = OwnTransaction(u, r.Int("gateid"));
            if (t == null) return Reply.Error(r, "GATEID_NOT_FOUND", "1");
            return Reply.Success(r, TransactionXml(t));
        }

        /// <summary>Search by the fields of searchxml; empty fields and 0 ids match everything.</summary>
        static Reply SearchTransactions(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var sites = ReportSites(u, r, out fail);
            if (sites == null) return fail;
            bool Has(string k) => r[k] != "" && r[k] != "0";
            bool Like(string have, string want) => (have ?? "").IndexOf(want, StringComparison.OrdinalIgnoreCase) >= 0;
            var q = InRange(r, sites).Where(t =>
                (!Has("gateid") || t.GateId.ToString() == r["gateid"]) &&
                (!Has("firstname") || Like(t.FirstName, r["firstname"])) && (!Has("lastname") || Like(t.LastName, r["lastname"])) &&
                (!Has("amount") || State.Money(r["amount"]) == t.Amount) && (!Has("clienttransref") || Like(t.ClientTransRef, r["clienttransref"])) &&
                (!Has("transtype") || t.TransType.Equals(r["transtype"], StringComparison.OrdinalIgnoreCase)) &&
                (!Has("cardnumber") || t.CardNumber == new string(r["cardnumber"].Where(char.IsDigit).ToArray())) &&
                (!Has("cardpart") || t.CardNumber.EndsWith(r["cardpart"]) || t.CardNumber.StartsWith(r["cardpart"])) &&
                (!Has("server") || Like(t.Clerk, r["server"])) && (!Has("approved") || t.Approved.Equals(r["approved"].Substring(0, 1), StringComparison.OrdinalIgnoreCase)) &&
                (!(Lower(r["hide_voids"]) == "yes" || Lower(r["hide_voids"]) == "true") || (!t.Voided && t.TransType != "VOID")) &&
                (!Has("zip") || (t.Fields.ContainsKey("zip") && t.Fields["zip"] == r["zip"])) && (!Has("email") || Like(t.Email, r["email"])) &&
                (!Has("city") || (t.Fields.ContainsKey("city") && Like(t.Fields["city"], r["city"]))) &&
                (!Has("state") || (t.Fields.ContainsKey("state") && Like(t.Fields["state"], r["state"]))) &&
                (!Has("company") || (t.Fields.ContainsKey("company") && Like(t.Fields["company"], r["company"])))).ToList();
            return ListTransactions(r, q, "recordcountonly", "maxrecords", "offset", "reverseorder");
        }

        /// <summary>The page of transactions a search asked for, or only their count.</summary>
        static Reply ListTransactions(Request r, List<Transaction> found, string countOnly, string max, string offset, string reverse)
        {
            bool Yes(string k) => Lower(r[k]) == "yes" || Lower(r[k]) == "true" || r[k] == "1";
            IEnumerable<Transaction> page = Yes(reverse) ? Enumerable.Reverse(found) : found;
            page = page.Skip(Math.Max(r.Int(offset), 0));
            if (r.Int(max) > 0) page = page.Take(r.Int(max));
            return Reply.Success(r, Reply.X("recordcount", found.Count) +
                "<Transactions>" + (Yes(countOnly) ? "" : string.Concat(page.Select(TransactionXml))) + "</Transactions>");
        }

        static Reply GetCustomerTransactions(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            if (r.Int("ClientId") != 0 && r["ClientId"] != u.Get("usertypeid")) return Reply.Error(r, "CLIENTID_MISMATCH", "1");
            var found = State.Transactions.Where(t => t.ClientId == u.Get("usertypeid") &&
                t.Fields.ContainsKey("customerid") && t.Fields["customerid"] == r["CustomerId"] &&
                (r["ClerkName"] == "" || string.Equals(t.Clerk, r["ClerkName"], StringComparison.OrdinalIgnoreCase))).ToList();
            return ListTransactions(r, found, "RecordCountOnly", "MaxRecords", "Offset", "ReverseOrder");
        }

        static Reply GetOpenAuths(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var sites = ReportSites(u, r, out fail);
            if (sites == null) return fail;
            var auths = InRange(r, sites).Where(t => (t.TransType == "AUTH" || t.TransType == "OFFLINEAUTH") && t.Approved == "Y" && !t.Voided && !t.Captured);
            return Reply.Success(r, "<openauthreport>" + string.Concat(auths.Select(BatchTransactionXml)) + "</openauthreport>");
        }

        static Reply GetClosedBatchTransactions(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var sites = ReportSites(u, r, out fail);
            if (sites == null) return fail;
            var batch = State.Batches.FirstOrDefault(b => !b.Open && b.Number == r.Int("batchid") && sites.Contains(b.SiteId));
            if (batch == null) return Reply.Error(r, "BATCH_NOT_FOUND", "1");
            return Reply.Success(r, "<closebatchreport>" + string.Concat(batch.Items.Select(BatchTransactionXml)) + "</closebatchreport>");
        }

        static Reply GetOpenBatch(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var sites = ReportSites(u, r, out fail);
            if (sites == null) return fail;
            var items = State.Batches.Where(b => b.Open && sites.Contains(b.SiteId)).SelectMany(b => b.Items);
            return Reply.Success(r, "<openbatchreport>" + string.Concat(items.Select(BatchTransactionXml)) + "</openbatchreport>");
        }

        /// <summary>Clerks are numbered by the order in which they first appear.</summary>
        static int ClerkId(string clerk)
        {
            var names = State.Transactions.Select(t => t.Clerk ?? "").Distinct().ToList();
            return names.IndexOf(clerk ?? "") + 1;
        }

        static List<Transaction> ClerkSales(Request r, List<string> sites)
            => InRange(r, sites).Where(t => t.Approved == "Y" && !t.Voided && t.BatchNo > 0).ToList();

        static decimal Field(Transaction t, string k) => t.Fields.ContainsKey(k) ? Math.Max(State.Money(t.Fields[k]), 0) : 0;

        static Reply GetClerkSummary(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var sites = ReportSites(u, r, out fail);
            if (sites == null) return fail;
            var rows = ClerkSales(r, sites).GroupBy(t => new { t.Clerk, t.CardType, t.TransType }).Select(g =>
                "<ClerkSummary>" + Reply.X("clerkid", ClerkId(g.Key.Clerk)) + Reply.X("Clerk", g.Key.Clerk) + Reply.X("Cardtype", g.Key.CardType) +
                Reply.X("transtype", g.Key.TransType) + Reply.X("Tickets", g.Count()) + Reply.X("Totalsales", State.Amt(g.Sum(t => t.Signed))) +
                Reply.X("Tips", State.Amt(g.Sum(t => Field(t, "gratuity")))) + Reply.X("TotalSurcharge", State.Amt(g.Sum(t => Field(t, "surcharge")))) +
                Reply.X("TotalConvenienceFee", State.Amt(g.Sum(t => Field(t, "conveniencefee")))) +
                Reply.X("NetSales", State.Amt(g.Sum(t => t.Signed - Field(t, "gratuity") - Field(t, "surcharge") - Field(t, "conveniencefee")))) + "</ClerkSummary>");
            return Reply.Success(r, "<clerksummaries>" + string.Concat(rows) + "</clerksummaries>");
        }

        static Reply GetClerkSummaryDetails(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var sites = ReportSites(u, r, out fail);
            if (sites == null) return fail;
            var rows = ClerkSales(r, sites).Where(t => r.Int("ClerkId") == 0 || ClerkId(t.Clerk) == r.Int("ClerkId")).Select(t =>
                "<ClerkTransaction>" + Reply.X("gatewayid", t.GateId) + Reply.X("Clerk", t.Clerk) + Reply.X("Cardtype", t.CardType) +
                Reply.X("transtype", t.TransType) + Reply.X("Transaction_Date", Stamp(t.Time)) + Reply.X("Invoice", t.ClientTransRef) +
                Reply.X("Amount", State.Amt(t.Signed)) + Reply.X("TipAmount", State.Amt(Field(t, "gratuity"))) + Reply.X("Surcharge", State.Amt(Field(t, "surcharge"))) +
                Reply.X("ConvenienceFee", State.Amt(Field(t, "conveniencefee"))) +
                Reply.X("NetSales", State.Amt(t.Signed - Field(t, "gratuity") - Field(t, "surcharge") - Field(t, "conveniencefee"))) +
                Reply.X("cardid", t.GateId) + Reply.X("checkid", 0) + "</ClerkTransaction>");
            return Reply.Success(r, "<ClerkTransactions>" + string.Concat(rows) + "</ClerkTransactions>");
        }
    }
}
