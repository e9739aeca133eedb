/*
 * Runs card transactions through one shared rule chain, Process, which both the comma-separated
 * terminal reply and the XML ProcessTransaction reply use. Process checks login, client, site,
 * price id, the user's permission for the type and the amount. It then fills a Transaction from
 * the request, the track data or the earlier transaction named by gateid, and refuses with status
 * E before any gate id is given. After a gate id is assigned, the transaction is always added to
 * State.Transactions, and Decline then decides Y or N. Approved voids, incrementals and forces
 * change the original transaction, and settling types join the site's open batch, which CloseBatch
 * closes; the look-up handlers reuse ReadTrack and CardType for fees, BIN counts and health-card
 * answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Gateway
{
    /// <summary>
    /// Card transactions, batch close and the card look-ups. The terminal endpoint that LorviRen's
    /// import posts to (/soft/cd_terminal_v3.asp) and ProcessTransaction (form fields, or a
    /// &lt;request&gt; in XMLData) share one set of rules.
    /// </summary>
    public static partial class Handlers
    {
        /// <summary>What came of a transaction: Y approved, N declined, E refused before processing.</summary>
        class Outcome
        {
            public string Status, Reason = "";
            public Transaction T;
        }

        static Outcome Refuse(string reason) => new Outcome { Status = "E", Reason = reason };

        // Which user permission each transaction type needs.
        static readonly Dictionary<string, string> Permission = new Dictionary<string, string>
        {
            { "SALE", "allowsale" }, { "OFFLINE", "allowsale" }, { "LOAD", "allowsale" },
            { "AUTH", "allowauth" }, { "OFFLINEAUTH", "allowauth" }, { "INCREMENTAL", "allowauth" },
            { "FORCE", "allowforce" }, { "OFFLINEFORCE", "allowforce" },
            { "VOID", "allowvoid" }, { "CREDIT", "allowcredit" },
        };

        // Types that go into the site's open batch once approved.
        static readonly string[] Settles = { "SALE", "OFFLINE", "FORCE", "OFFLINEFORCE", "CREDIT" };

        static Outcome Process(Request r)
        {
            var u = User(r);
            if (u == null) return Refuse("INVALID_LOGIN");
            string clientId = r["clientid"];
            if (clientId != "" && clientId != "0" && clientId != u.Get("usertypeid")) return Refuse("CLIENTID_MISMATCH");
            string error;
            var site = State.SiteFor(u, r["siteid"], out error);
            if (site == null) return Refuse(error);
            if (r.Int("priceid") != 0 && r["priceid"] != site.Get("priceid")) return Refuse("PRICEID_MISMATCH");

            string type = r["transtype"].Trim().ToUpperInvariant();
            string permission;
            if (!Permission.TryGetValue(type, out permission)) return Refuse("UNKNOWN_TRANSTYPE");
            if (!u.Flag(permission)) return Refuse("TRANSTYPE_NOT_ALLOWED");

            decimal amount = State.Money(r["amount"]);
            if (type != "VOID" && (amount < 0 || (amount == 0 && type != "LOAD"))) return Refuse("INVALID_AMOUNT");

            Transaction orig = null;
            int gateId = r.Int("gateid");
            if (gateId > 0)
            {
                orig = State.Find(gateId);
                if (orig == null || orig.ClientId != site.Get("clientid")) return Refuse("GATEID_NOT_FOUND");
            }

            var t = new Transaction
            {
                User = u.Id, ClientId = site.Get("clientid"), SiteId = site.Id, TransType = type, Amount = Math.Max(amount, 0),
                ClientTransRef = r.Any("client_transref", "clienttransref").Replace("\"", ""), Clerk = r["clerkname"].Replace("\"", ""),
                FirstName = r.Any("first_name", "firstname").Replace("\"", ""), LastName = r.Any("last_name", "lastname").Replace("\"", ""),
                Email = r["email"], Time = DateTime.Now, RelatedGateId = gateId, Fields = new Dictionary<string, string>(r.Fields),
                ExpMonth = r["expmonth"], ExpYear = r["expyear"], CardNumber = new string(r["cardnumber"].Where(char.IsDigit).ToArray()),
            };
            ReadTrack(r["trackdata"], t);
            bool cardFromRequest = t.CardNumber != "";
            if (orig != null && !cardFromRequest)
            {
                t.CardNumber = orig.CardNumber;
                if (t.ExpMonth == "") { t.ExpMonth = orig.ExpMonth; t.ExpYear = orig.ExpYear; }
                if (t.FirstName == "") { t.FirstName = orig.FirstName; t.LastName = orig.LastName; }
            }
            if (t.CardNumber == "") return Refuse(type == "VOID" || type == "INCREMENTAL" ? "GATEID_REQUIRED" : "CARD_REQUIRED");
            t.CardType = CardType(t.CardNumber);
            t.Avs = Avs(r["zip"], r["address"]);
            t.Cvv2 = r["cvv2"].Trim() == "" ? "P" : r["cvv2"].Trim().Length == (t.CardType == "American Express" ? 4 : 3) ? "M" : "N";

            string offlineAuth = r["authcode"].Trim().ToUpperInvariant();
            if (type.StartsWith("OFFLINE") && offlineAuth == "") return Refuse("AUTHCODE_REQUIRED");
            if ((type == "VOID" || type == "INCREMENTAL") && orig == null) return Refuse("GATEID_REQUIRED");

            t.GateId = State.NextGateId++;
            State.Transactions.Add(t);
            string reason = Decline(r, u, site, t, orig, cardFromRequest);
            if (reason != "")
            {
                t.Approved = "N";
                t.Reason = reason;
                return new Outcome { Status = "N", Reason = reason, T = t };
            }

            t.Approved = "Y";
            t.AuthCode = type.StartsWith("OFFLINE") ? offlineAuth
                : type == "VOID" || (type == "FORCE" && orig != null) || type == "INCREMENTAL" ? orig.AuthCode
                : type == "FORCE" ? offlineAuth
                : ((t.GateId * 7919L + 104729L) % 1000000L).ToString("000000");
            t.ProcessorToken = "TKN" + t.GateId;
            switch (type)
            {
                case "VOID": orig.Voided = true; t.Amount = orig.Amount; break;
                case "INCREMENTAL": orig.Amount += t.Amount; break;
                case "FORCE": if (orig != null) orig.Captured = true; break;
            }
            if (Settles.Contains(type))
            {
                var batch = State.OpenBatch(site.Id);
                t.BatchNo = batch.Number;
                batch.Items.Add(t);
            }
            return new Outcome { Status = "Y", T = t };
        }

        /// <summary>The reason a processed transaction is declined, or "" when it is approved.</summary>
        static string Decline(Request r, Record u, Record site, Transaction t, Transaction orig, bool cardFromRequest)
        {
            string type = t.TransType;
            if (type == "VOID")
            {
                if (orig.Voided) return "ALREADY_VOIDED";
                if (orig.Approved != "Y") return "NOT_APPROVED";
                if (orig.BatchNo > 0 && !State.Batches.First(b => b.Number == orig.BatchNo).Open) return "BATCH_CLOSED";
                return "";
            }
            if (cardFromRequest && !Luhn(t.CardNumber)) return "INVALID_CARD_NUMBER";
            var exp = Expiry(t.ExpMonth, t.ExpYear);
            if (exp == null) return "INVALID_EXPDATE";
            if (exp < DateTime.Today) return "EXPIRED_CARD";
            string letter = CardLetter(t.CardType);
            if (site.Get("cardtypes") != "" && site.Get("cardtypes").IndexOf(letter, StringComparison.OrdinalIgnoreCase) < 0)
                return "CARD_TYPE_NOT_ACCEPTED";
            if (t.Cvv2 == "N") return "CVV2_MISMATCH";
            bool isAuth = orig != null && (orig.TransType == "AUTH" || orig.TransType == "OFFLINEAUTH") && orig.Approved == "Y" && !orig.Voided;
            switch (type)
            {
                case "INCREMENTAL":
                    return isAuth && !orig.Captured ? "" : "NOT_AN_OPEN_AUTH";
                case "FORCE":
                    if (orig == null) return r["authcode"].Trim() == "" ? "AUTHCODE_REQUIRED" : "";
                    if (!isAuth || orig.Captured) return "NOT_AN_OPEN_AUTH";
                    return t.Amount > orig.Amount ? "AMOUNT_EXCEEDS_AUTH" : "";
                case "CREDIT":
                    decimal max = State.Money(u.Get("maxcreditamount"));
                    if (max > 0 && t.Amount > max) return "OVER_MAX_CREDIT";
                    if (orig == null)
                        return Lower(r["blind_credit"]) == "yes" || Lower(r["blind_credit"]) == "true" ? "" : "BLIND_CREDIT_NOT_ALLOWED";
                    decimal credited = State.Transactions.Where(x => x.RelatedGateId == orig.GateId && x.TransType == "CREDIT" && x.Approved == "Y" && !x.Voided).Sum(x => x.Amount);
                    return orig.Approved == "Y" && !orig.Voided && t.Amount <= orig.Amount - credited ? "" : "AMOUNT_EXCEEDS_ORIGINAL";
            }
            return "";
        }

        static string Lower(string s) => (s ?? "").Trim().ToLowerInvariant();

        /// <summary>Card number, name and expiry from track 1 (%B...^NAME^YYMM) or track 2 (;PAN=YYMM).</summary>
        static void ReadTrack(string track, Transaction t)
        {
            if (string.IsNullOrWhiteSpace(track) || t.CardNumber != "") return;
            string pan, yymm;
            var caret = track.Split('^');
            if (caret.Length >= 3)
            {
                pan = caret[0];
                yymm = caret[2];
                var name = caret[1].Split('/');
                if (t.LastName == "") t.LastName = name[0].Trim();
                if (t.FirstName == "" && name.Length > 1) t.FirstName = name[1].Trim();
            }
            else
            {
                int eq = track.IndexOf('=');
                if (eq < 0) return;
                pan = track.Substring(0, eq);
                yymm = track.Substring(eq + 1);
            }
            t.CardNumber = new string(pan.Where(char.IsDigit).ToArray());
            if (yymm.Length >= 4 && t.ExpMonth == "") { t.ExpYear = yymm.Substring(0, 2); t.ExpMonth = yymm.Substring(2, 2); }
        }

        static bool Luhn(string digits)
        {
            if (digits.Length < 12 || digits.Length > 19) return false;
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[digits.Length - 1 - i] - '0';
                if (i % 2 == 1) { d *= 2; if (d > 9) d -= 9; }
                sum += d;
            }
            return sum % 10 == 0;
        }

        /// <summary>The last day of the expiry month, or null when month or year is not valid.</summary>
        static DateTime? Expiry(string month, string year)
        {
            int m, y;
            if (!int.TryParse(month, out m) || !int.TryParse(year, out y) || m < 1 || m > 12) return null;
            if (y < 100) y += 2000;
            return new DateTime(y, m, 1).AddMonths(1).AddDays(-1);
        }

        static string CardType(string pan)
        {
            if (pan.StartsWith("4")) return "Visa";
            if (pan.StartsWith("34") || pan.StartsWith("37")) return "American Express";
            int p2 = pan.Length >= 2 ? int.Parse(pan.Substring(0, 2)) : 0, p4 = pan.Length >= 4 ? int.Parse(pan.Substring(0, 4)) : 0;
            if ((p2 >= 51 && p2 <= 55) || (p4 >= 2221 && p4 <= 2720)) return "MasterCard";
            if (pan.StartsWith("6011") || pan.StartsWith("65") || (p4 >= 6440 && p4 <= 6499)) return "Discover";
            if (pan.StartsWith("36") || pan.StartsWith("38") || (p4 >= 3000 && p4 <= 3059)) return "Diners";
            return "Unknown";
        }

        static string CardLetter(string cardType)
        {
            switch (cardType)
            {
                case "Visa": return "V";
                case "MasterCard": return "M";
                case "American Express": return "A";
                case "Discover": return "D";
                case "Diners": return "C";
                default: return "?";
            }
        }

        /// <summary>AVS letter: Y zip and address given, Z zip only, A address only, N neither.</summary>
        static string Avs(string zip, string address)
        {
            bool z = zip.Trim() != "", a = address.Trim() != "";
            return z && a ? "Y" : z ? "Z" : a ? "A" : "N";
        }

        static string Mmyy(Transaction t) => (t.ExpMonth ?? "").PadLeft(2, '0') + ((t.ExpYear ?? "").Length >= 2 ? t.ExpYear.Substring(t.ExpYear.Length - 2) : "");

        /// <summary>
        /// LorviRen's terminal post. The answer is one line of quoted fields, read by frmImport's
        /// parse_results and parse_results_batchformat:
        /// 0 status (Y + 6-character authcode + AVS + CVV2 letters, N + reason:AVS CVV2, or E*error),
        /// 1 client_transref, 2 gateid, 3 transtype-batch-approved amount, 4 amount, 5 time,
        /// 6 card type, 7 last four, 8 expiry MMYY, 9 name, 10 clerk, 11 processor token.
        /// </summary>
        static Reply Terminal(Request r)
        {
            var o = Process(r);
            string Q(object v) => "\"" + Convert.ToString(v, State.Inv).Replace("\"", "") + "\"";
            if (o.Status == "E")
                return Reply.Text(Q("E*" + o.Reason) + "," + Q(r.Any("client_transref")) + "," + Q("0") + "," + Q("0"));
            var t = o.T;
            string status = o.Status == "Y" ? "Y" + t.AuthCode + t.Avs + t.Cvv2 : "N" + o.Reason + ":" + t.Avs + t.Cvv2;
            string approvedAmt = o.Status == "Y" ? State.Amt(t.Amount) : "0.00";
            return Reply.Text(string.Join(",", new[]
            {
                Q(status), Q(t.ClientTransRef), Q(t.GateId), Q(t.TransType + "-" + t.BatchNo + "-" + approvedAmt), Q(State.Amt(t.Amount)),
                Q(t.Time.ToString("yyyy-MM-dd HH:mm:ss", State.Inv)), Q(t.CardType), Q(t.Last4), Q(Mmyy(t)),
                Q((t.FirstName + " " + t.LastName).Trim()), Q(t.Clerk), Q(o.Status == "Y" ? t.ProcessorToken : ""),
            }));
        }

        /// <summary>ProcessTransaction: the reply TaldeTo's ProcessTransactionReply reads, and the XML that frmImport copies into its .ANS.</summary>
        static Reply ProcessTransaction(Request r)
        {
            var o = Process(r);
            if (o.Status == "E") return Reply.Error(r, o.Reason);
            var t = o.T;
            bool ok = o.Status == "Y";
            var sb = new StringBuilder()
                .Append(Reply.X("approved", o.Status)).Append(Reply.X("authcode", ok ? t.AuthCode : ""))
                .Append(Reply.X("avsreply", t.Avs)).Append(Reply.X("cvv2reply", t.Cvv2)).Append(Reply.X("gateid", t.GateId))
                .Append(Reply.X("bankid", State.Sites[t.SiteId].Get("merchantid"))).Append(Reply.X("corporatecardindicator", "0"))
                .Append(Reply.X("invoiceno", t.ClientTransRef)).Append(Reply.X("firstname", t.FirstName)).Append(Reply.X("lastname", t.LastName))
                .Append(Reply.X("cardtype", t.CardType)).Append(Reply.X("last4", t.Last4)).Append(Reply.X("expmonth", t.ExpMonth))
                .Append(Reply.X("expyear", t.ExpYear)).Append(Reply.X("processor_token", ok ? t.ProcessorToken : ""))
                .Append(Reply.X("approvedamt", ok ? State.Amt(t.Amount) : "0.00")).Append(Reply.X("batchno", t.BatchNo));
            return Reply.Success(r, sb.ToString(), ok ? "Approved" : "Declined: " + o.Reason);
        }

        /// <summary>Closes the site's open batch and reports its number, count and total.</summary>
        static Reply CloseBatch(Request r)
        {
            var u = User(r);
            if (u == null) return BadLogin(r);
            string error;
            var site = State.SiteFor(u, r["siteid"], out error);
            if (site == null) return Reply.Error(r, error, "1");
            var batch = State.Batches.FirstOrDefault(b => b.SiteId == site.Id && b.Open);
            if (r["batchnumber"].Trim() != "" && (batch == null || r["batchnumber"].Trim() != batch.Number.ToString()))
                return Reply.Error(r, "BATCH_NOT_FOUND", "1");
            if (batch == null || batch.Live.Count == 0)
                return Reply.Success(r, "N No open transactions for site " + site.Id, "Nothing to close");
            batch.Open = false;
            batch.Closed = DateTime.Now;
            return Reply.Success(r, string.Format(State.Inv, "Y Batch {0} closed: {1} transactions, total {2}",
                batch.Number, batch.Live.Count, State.Amt(batch.Total)), "Batch closed");
        }

        static Reply ProcessTransactionCompletion(Request r)
        {
            var u = User(r);
            if (u == null) return BadLogin(r);
            var t = State.Find(r.Int("gateid"));
            if (t == null || t.ClientId != u.Get("usertypeid")) return Reply.Error(r, "GATEID_NOT_FOUND", "1");
            t.EmvTags = r["emvtags"];
            return Reply.Success(r, Reply.X("gateid", t.GateId), "Completion recorded");
        }

        /// <summary>The card a look-up names, by number, track data or an earlier gate id.</summary>
        static string LookupCard(Request r)
        {
            var t = new Transaction { CardNumber = new string(r["cardnumber"].Where(char.IsDigit).ToArray()), LastName = "", FirstName = "", ExpMonth = "" };
            ReadTrack(r["trackdata"], t);
            if (t.CardNumber == "" && r.Int("gateid") > 0) t.CardNumber = State.Find(r.Int("gateid"))?.CardNumber ?? "";
            return t.CardNumber;
        }

        /// <summary>Surcharge from the site's percentages (Amex has its own).</summary>
        static Reply GetSurcharge(Request r)
        {
            var u = User(r);
            if (u == null) return BadLogin(r);
            string error;
            var site = State.SiteFor(u, r["siteid"], out error);
            if (site == null) return Reply.Error(r, error, "1");
            decimal amount = State.Money(r["amount"]);
            if (amount < 0) return Reply.Error(r, "INVALID_AMOUNT", "1");
            string type = CardType(LookupCard(r));
            decimal pct = State.Money(site.Get(type == "American Express" ? "amex_percentage" : "surcharge_percentage"));
            decimal fee = Math.Round(amount * Math.Max(pct, 0) / 100m, 2, MidpointRounding.AwayFromZero);
            return Reply.Success(r, Reply.X("amount", State.Amt(amount)) + Reply.X("surcharge", State.Amt(fee)) +
                Reply.X("surcharge_message", fee > 0 ? "A surcharge of " + State.Amt(fee) + " (" + pct.ToString("0.##", State.Inv) + "%) applies." : "No surcharge applies."));
        }

        /// <summary>Convenience fee from the site's settings: conveniencefee_percentage when enabled.</summary>
        static Reply GetConvenienceFee(Request r)
        {
            var u = User(r);
            if (u == null) return BadLogin(r);
            string error;
            var site = State.SiteFor(u, r["siteid"], out error);
            if (site == null) return Reply.Error(r, error, "1");
            decimal amount = State.Money(r["amount"]);
            if (amount < 0) return Reply.Error(r, "INVALID_AMOUNT", "1");
            decimal pct = site.Flag("conveniencefee_enabled") ? Math.Max(State.Money(site.Get("conveniencefee_percentage")), 0) : 0;
            decimal fee = Math.Round(amount * pct / 100m, 2, MidpointRounding.AwayFromZero);
            return Reply.Success(r, Reply.X("amount", State.Amt(amount)) + Reply.X("conveniencefee", State.Amt(fee)) +
                Reply.X("conveniencefee_message", fee > 0 ? "A convenience fee of " + State.Amt(fee) + " applies." : "No convenience fee applies.") +
                Reply.X("conveniencefee_receiptlabel", site.Get("conveniencefee_receiptlabel")));
        }

        // BIN prefixes the stand-in counts as health (HSA/FSA) cards.
        static readonly string[] HealthBins = { "4000056", "5555341" };

        /// <summary>What the stand-in knows of the card's BIN: one record when the card type is known.</summary>
        static Reply GetBINCount(Request r)
        {
            if (User(r) == null) return BadLogin(r);
            string pan = LookupCard(r);
            string type = pan == "" ? "Unknown" : CardType(pan);
            int n = type == "Unknown" ? 0 : 1;
            bool health = HealthBins.Any(pan.StartsWith);
            return Reply.Success(r, Reply.X("message", n == 0 ? "BIN not found" : "BIN " + pan.Substring(0, Math.Min(6, pan.Length)) + ": " + type) +
                Reply.X("NRecords", n) + Reply.X("DebitCount", 0) + Reply.X("CheckCount", 0) + Reply.X("CreditCount", health ? 0 : n) +
                Reply.X("PrepaidCount", 0) + Reply.X("BusinessCount", 0) + Reply.X("InternationalCount", 0) + Reply.X("GiftCount", 0) +
                Reply.X("EBTCount", 0) + Reply.X("HealthCount", health ? n : 0) + Reply.X("WICCount", 0));
        }

        static Reply GetHealthCard(Request r)
        {
            if (User(r) == null) return BadLogin(r);
            string pan = LookupCard(r);
            bool known = pan != "" && CardType(pan) != "Unknown", health = known && HealthBins.Any(pan.StartsWith);
            return Reply.Success(r, Reply.X("message", health ? "Health card" : known ? "Not a health card" : "BIN not found") +
                Reply.X("NRecords", known ? 1 : 0) + Reply.X("HealthCard", health ? "yes" : "no"));
        }
    }
}
