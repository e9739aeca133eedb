/*
 * Keeps payment sessions in an in-memory table keyed by id and answers the session requests
 * against it: create, check, search, list fields, cancel, destroy, spawn a copy, send, set the
 * template flag and produce receipts, plus the form, field, state and country lists. Most handlers
 * call Auth first and then OwnSession, which finds a session only when its ClientId equals the
 * user's usertypeid, so a client sees only its own sessions; SpawnSession looks the id up without
 * any login. CreateSession resolves the site through State.SiteFor and picks the client's form by
 * name, or the first form when no name is given. It keeps every request field that is not in
 * SessionRequestFields as a session field, which CheckSession and GetSessionFields return. Ids
 * come from one shared counter above 7000000, so they rise with each create or spawn and are not
 * reused after a destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Gateway
{
    /// <summary>A payment session: a form the customer fills in to pay. The stand-in has no customer, so a session stays open until cancelled.</summary>
    public class Session
    {
        public string Id, User, ClientId, SiteId, PriceId, FormId, FormName, TransType;
        public decimal Amount;
        public DateTime Created;
        public bool Cancelled, Completed, Template;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
    }

    /// <summary>Payment sessions, their forms and field lists.</summary>
    public static partial class Handlers
    {
        static readonly Dictionary<string, Session> SessionsById = new Dictionary<string, Session>();
        static int NextSession = 1;  // session ids are 7000001, 7000002, ...

        static readonly string[] SessionRequestFields = { "username", "password", "clientid", "siteid", "priceid", "formname", "transtype", "amount" };

        static Reply Deny(string reason, int status = 401) => new Reply { Status = status, Reason = reason, ContentType = "text/plain" };

        static Session OwnSession(Record u, string id)
        {
            Session s;
            return SessionsById.TryGetValue(id ?? "", out s) && s.ClientId == u.Get("usertypeid") ? s : null;
        }

        static Reply CreateSession(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            if (r.Int("clientid") != 0 && r["clientid"] != u.Get("usertypeid")) return Reply.Error(r, "CLIENTID_MISMATCH", "1");
            var site = State.SiteFor(u, r["siteid"], out var error);
            if (site == null) return Reply.Error(r, error, "1");
            var forms = State.Forms.Values.Where(f => f.Get("clientid") == site.Get("clientid")).ToList();
            var form = r["formname"] == "" ? forms.FirstOrDefault() : forms.FirstOrDefault(f => f.Get("formname").Equals(r["formname"], StringComparison.OrdinalIgnoreCase));
            if (form == null) return Reply.Error(r, "FORM_NOT_FOUND", "1");
            decimal amount = r["amount"] == "" ? 0 : State.Money(r["amount"]);
            if (amount < 0) return Reply.Error(r, "INVALID_AMOUNT", "1");
            var s = new Session
            {
                Id = (7000000 + NextSession++).ToString(), User = u.Id, ClientId = site.Get("clientid"), SiteId = site.Id, PriceId = site.Get("priceid"),
                FormId = form.Id, FormName = form.Get("formname"), TransType = r["transtype"] == "" ? "SALE" : r["transtype"].ToUpperInvariant(),
                Amount = amount, Created = DateTime.Now,
            };
            foreach (var kv in r.Fields.Where(kv => !SessionRequestFields.Contains(kv.Key.ToLowerInvariant())))
                s.Fields[kv.Key] = kv.Value;
            SessionsById[s.Id] = s;
            return Reply.Success(r, Reply.X("sessionid", s.Id) + Reply.X("url", r.Url.Substring(0, r.Url.IndexOf("/soft/")) + "/soft/session.asp?sessionid=" + s.Id));
        }

        static Reply CheckSession(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var s = OwnSession(u, r["sessionid"]);
            if (s == null) return Reply.Error(r, "SESSION_NOT_FOUND", "1");
            var sb = new StringBuilder().Append(Reply.X("sessionid", s.Id)).Append(Reply.X("completed", YesNo(s.Completed)))
                .Append(Reply.X("approved", "")).Append(Reply.X("declinecount", 0)).Append(Reply.X("transtype", s.TransType));
            foreach (var kv in s.Fields) sb.Append(Reply.X(kv.Key, kv.Value));
            return Reply.Success(r, sb.ToString(), s.Cancelled ? "Session cancelled" : "Session open");
        }

        static string SessionXml(Session s) => "<Session>" + Reply.X("sessionid", s.Id) + Reply.X("date", Stamp(s.Created)) + Reply.X("formid", s.FormId) +
            Reply.X("formname", s.FormName) + Reply.X("clientid", s.ClientId) + Reply.X("siteid", s.SiteId) + Reply.X("sitename", State.Sites[s.SiteId].Get("sitename")) +
            Reply.X("priceid", s.PriceId) + Reply.X("transtype", s.TransType) + Reply.X("approved", "") + Reply.X("amount", State.Amt(s.Amount)) +
            Reply.X("approvedamt", "0.00") + Reply.X("gateid", 0) + Reply.X("cancelled", YesNo(s.Cancelled)) + Reply.X("completed", YesNo(s.Completed)) +
            Reply.X("decline_count", 0) + Reply.X("template_flag", YesNo(s.Template)) + "</Session>";

        static Reply SearchSessions(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var sites = ReportSites(u, r, out fail);
            if (sites == null) return fail;
            DateTime from = Date(r["startdate"], DateTime.MinValue).Date, to = Date(r["enddate"], DateTime.MaxValue.AddDays(-1)).Date.AddDays(1);
            bool Has(string k) => r[k] != "" && r[k] != "0";
            bool? Flag(string k) => Has(k) ? Lower(r[k]) == "yes" || Lower(r[k]) == "true" || r[k] == "1" : (bool?)null;
            var found = SessionsById.Values.Where(s => sites.Contains(s.SiteId) && s.Created >= from && s.Created < to &&
                (!Has("sessionid") || s.Id == r["sessionid"]) && (!Has("amount") || s.Amount == State.Money(r["amount"])) &&
                (!Has("transtype") || s.TransType.Equals(r["transtype"], StringComparison.OrdinalIgnoreCase)) &&
                (Flag("completed") == null || Flag("completed") == s.Completed) && (Flag("cancelled") == null || Flag("cancelled") == s.Cancelled)).ToList();
            if (Flag("reverseorder") == true) found.Reverse();
            return Reply.Success(r, "<Sessions>" + string.Concat(found.Select(SessionXml)) + "</Sessions>");
        }

        static Reply GetSessionFields(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var s = OwnSession(u, r["sessionid"]);
            if (s == null) return Reply.Error(r, "SESSION_NOT_FOUND", "1");
            var all = new Dictionary<string, string>(s.Fields) { ["amount"] = State.Amt(s.Amount), ["transtype"] = s.TransType, ["formname"] = s.FormName };
            return Reply.Success(r, "<Fields>" + string.Concat(all.Select(kv => "<Field>" + Reply.X("fieldname", kv.Key) + Reply.X("fieldvalue", kv.Value) + "</Field>")) + "</Fields>");
        }

        static Reply CancelSession(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var s = OwnSession(u, r["sessionid"]);
            if (s == null) return Reply.Error(r, "SESSION_NOT_FOUND", "1");
            if (s.Completed) return Reply.Error(r, "SESSION_COMPLETED", "1");
            s.Cancelled = true;
            return Reply.Success(r, "Session " + s.Id + " cancelled");
        }

        static Reply DestroySession(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var s = OwnSession(u, r["sessionid"]);
            if (s == null) return Reply.Error(r, "SESSION_NOT_FOUND", "1");
            SessionsById.Remove(s.Id);
            return Reply.Success(r, "Session " + s.Id + " destroyed");
        }

        /// <summary>A new session like the given one, for another amount (the call carries no login).</summary>
        static Reply SpawnSession(Request r)
        {
            Session s;
            if (!SessionsById.TryGetValue(r["sessionid"], out s)) return Reply.Error(r, "SESSION_NOT_FOUND", "1");
            decimal amount = r["amount"] == "" ? s.Amount : State.Money(r["amount"]);
            if (amount < 0) return Reply.Error(r, "INVALID_AMOUNT", "1");
            var copy = new Session
            {
                Id = (7000000 + NextSession++).ToString(), User = s.User, ClientId = s.ClientId, SiteId = s.SiteId, PriceId = s.PriceId,
                FormId = s.FormId, FormName = s.FormName, TransType = s.TransType, Amount = amount, Created = DateTime.Now, Fields = new Dictionary<string, string>(s.Fields),
            };
            SessionsById[copy.Id] = copy;
            return Reply.Success(r, Reply.X("sessionid", copy.Id));
        }

        /// <summary>Sends the session link by email and/or text (printed); the attachments form posts XML.</summary>
        static Reply SendSession(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var s = OwnSession(u, r["sessionid"]);
            if (s == null) return Reply.Error(r, "SESSION_NOT_FOUND", "1");
            if (s.Cancelled) return Reply.Error(r, "SESSION_CANCELLED", "1");
            int attachments = Regex.Matches(r.Body, "<attachment>", RegexOptions.IgnoreCase).Count;
            string what = "Session " + s.Id + (attachments > 0 ? " with " + attachments + " attachment(s)" : "");
            return Reply.Success(r, Deliver(r, what, "send_email", "send_sms", "send_cc", r["email"], r["phone"], ""));
        }

        static Reply SetSessionTemplateFlag(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var s = OwnSession(u, r["sessionid"]);
            if (s == null) return Reply.Error(r, "SESSION_NOT_FOUND", "1");
            s.Template = true;
            return Reply.Success(r, Reply.X("sessionid", s.Id), "Template flag set");
        }

        static Reply CreateSessionReceipt(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var s = OwnSession(u, r["sessionid"]);
            if (s == null) return Reply.Error(r, "SESSION_NOT_FOUND", "1");
            string to = s.Fields.ContainsKey("email") ? s.Fields["email"] : "";
            Deliver(r, "Receipt for session " + s.Id + " from " + r["email_from"], "send_email", "send_sms", "send_cc", to, "", u.Get("cc_email"));
            return Reply.Success(r, "", "Receipt created");
        }

        static List<string> SessionReceiptLines(Session s)
        {
            var site = State.Sites[s.SiteId];
            return new List<string> { site.Get("dba"), "Session " + s.Id, "Form: " + s.FormName, Stamp(s.Created), s.TransType + " " + State.Amt(s.Amount),
                s.Cancelled ? "CANCELLED" : s.Completed ? "COMPLETED" : "OPEN" };
        }

        static Reply GetSessionReceipt(Request r)
        {
            var u = User(r);
            if (u == null) return Deny("Invalid username or password.");
            var s = OwnSession(u, r["sessionid"]);
            return s == null ? Deny("SESSION_NOT_FOUND", 404) : Reply.Text(string.Join("\r\n", SessionReceiptLines(s)));
        }

        static Reply SendSessionReceipt(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var s = OwnSession(u, r["sessionid"]);
            if (s == null) return Reply.Error(r, "SESSION_NOT_FOUND", "1");
            return Reply.Success(r, Deliver(r, "Receipt for session " + s.Id, "send_email", "send_sms", "send_cc", r["email"], r["phone"], r["cc_email"]));
        }

        static Reply GetSessionFormsList(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            string client = r.Int("clientid") != 0 ? r["clientid"] : u.Get("usertypeid");
            if (client != u.Get("usertypeid")) return Reply.Error(r, "CLIENTID_MISMATCH", "1");
            return Reply.Success(r, "<Forms>" + string.Concat(State.Forms.Values.Where(f => f.Get("clientid") == client).Select(f =>
                "<Form>" + Reply.X("formid", f.Id) + Reply.X("formname", f.Get("formname")) + Reply.X("clientid", client) + "</Form>")) + "</Forms>");
        }

        /// <summary>One text field per name in the form's "fields" list (amount is a required money field).</summary>
        static Reply GetFormFieldDefinitions(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            Record form;
            if (!State.Forms.TryGetValue(r.Int("formid").ToString(), out form) || form.Get("clientid") != u.Get("usertypeid"))
                return Reply.Error(r, "FORM_NOT_FOUND", "1");
            var names = form.Get("fields").Split(',').Select(x => x.Trim()).Where(x => x != "").ToList();
            return Reply.Success(r, "<FormFields>" + string.Concat(names.Select((name, i) => "<FormField>" +
                Reply.X("FieldID", int.Parse(form.Id) * 100 + i + 1) + Reply.X("FormID", form.Id) + Reply.X("field_name", name) + Reply.X("alive", "yes") +
                Reply.X("data_type", name == "amount" ? "money" : "text") + Reply.X("required", name == "amount" || name == "email" ? "yes" : "no") +
                Reply.X("prompt_text", char.ToUpperInvariant(name[0]) + name.Substring(1)) + Reply.X("html_type", "text") + Reply.X("maxlen", name == "amount" ? 12 : 50) +
                Reply.X("display_order", i + 1) + Reply.X("taldeto_fieldname", name) + Reply.X("paymentgateway", YesNo(name == "amount")) + "</FormField>")) + "</FormFields>");
        }

        static readonly string[][] StateList = { new[] { "IL", "Illinois" }, new[] { "IN", "Indiana" }, new[] { "MI", "Michigan" }, new[] { "WI", "Wisconsin" }, new[] { "NY", "New York" }, new[] { "CA", "California" } };
        static readonly string[][] CountryList = { new[] { "United States", "US", "USA", "840" }, new[] { "Canada", "CA", "CAN", "124" }, new[] { "Mexico", "MX", "MEX", "484" } };

        static Reply GetSessionFormFieldStateList(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            return Reply.Success(r, "<States>" + string.Concat(StateList.Select(s => "<State>" + Reply.X("ABBR", s[0]) + Reply.X("State", s[1]) + "</State>")) + "</States>");
        }

        static Reply GetSessionFormFieldCountryList(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            return Reply.Success(r, "<Countries>" + string.Concat(CountryList.Select(c => "<Country>" + Reply.X("CountryName", c[0]) + Reply.X("CCode", c[1]) +
                Reply.X("CCode3", c[2]) + Reply.X("IsoCode", c[3]) + "</Country>")) + "</Countries>");
        }
    }
}
