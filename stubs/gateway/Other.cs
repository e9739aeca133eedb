/*
 * Crypto payment requests are kept in memory by gate id and quoted at the fixed rates in
 * Currencies rather than at market rates. No payment is ever received, so every request reads as
 * PENDING until its 15 minutes pass and then as EXPIRED. Extra data and batch close settings are
 * likewise kept only in static dictionaries for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Gateway
{
    /// <summary>A crypto payment request: the customer is to send CryptoAmount of Currency to Wallet.</summary>
    public class CryptoTx
    {
        public int GateId;
        public string User, ClientId, SiteId, TransType, Currency, Wallet, FirstName, LastName, Email, ClientTransRef, Label, Message;
        public decimal Amount, Rate, CryptoAmount;
        public DateTime Start, Expires;
        public Dictionary<string, string> Fields;
    }

    /// <summary>Crypto payments, extra data kept with transactions, and batch close settings.</summary>
    public static partial class Handlers
    {
        // Currencies the stand-in quotes: code, name, rate in USD, crypto precision, confirmations.
        static readonly object[][] Currencies =
        {
            new object[] { "BTC", "Bitcoin", 60000.00m, 8, 2 },
            new object[] { "ETH", "Ethereum", 3000.00m, 8, 12 },
            new object[] { "LTC", "Litecoin", 80.00m, 8, 6 },
            new object[] { "USDC", "USD Coin", 1.00m, 6, 12 },
        };

        static readonly Dictionary<int, CryptoTx> CryptoById = new Dictionary<int, CryptoTx>();

        static Reply GetCryptoCurrencies(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var site = State.SiteFor(u, r["siteid"], out var error);
            if (site == null) return Reply.Error(r, error, "1");
            if (site.Get("cryptoroute") == "") return Reply.Error(r, "CRYPTO_NOT_ENABLED", "1");
            return Reply.Success(r, "<currencies>" + string.Concat(Currencies.Select(c => "<currency>" + Reply.X("crypto_currency", c[0]) + Reply.X("name", c[1]) +
                Reply.X("alive", "yes") + Reply.X("crypto_precision", c[3]) + Reply.X("fiat_precision", 2) + Reply.X("crypto_confirmations", c[4]) + "</currency>")) + "</currencies>");
        }

        static Reply ProcessCryptoTransaction(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            if (r.Int("clientid") != 0 && r["clientid"] != u.Get("usertypeid")) return Reply.Error(r, "CLIENTID_MISMATCH", "1");
            var site = State.SiteFor(u, r["siteid"], out var error);
            if (site == null) return Reply.Error(r, error, "1");
            if (site.Get("cryptoroute") == "") return Reply.Error(r, "CRYPTO_NOT_ENABLED", "1");
            if (!u.Flag("allowsale")) return Reply.Error(r, "TRANSTYPE_NOT_ALLOWED", "1");
            var cur = Currencies.FirstOrDefault(c => ((string)c[0]).Equals(r["crypto_currency"], StringComparison.OrdinalIgnoreCase));
            if (cur == null) return Reply.Error(r, "UNKNOWN_CRYPTO_CURRENCY", "1");
            decimal amount = State.Money(r["amount"]);
            if (amount <= 0) return Reply.Error(r, "INVALID_AMOUNT", "1");
            var c = new CryptoTx
            {
                GateId = State.NextGateId++, User = u.Id, ClientId = site.Get("clientid"), SiteId = site.Id,
                TransType = r["transtype"] == "" ? "SALE" : r["transtype"].ToUpperInvariant(), Currency = (string)cur[0], Rate = (decimal)cur[2], Amount = amount,
                FirstName = r["firstname"], LastName = r["lastname"], Email = r["email"], ClientTransRef = r["client_transref"],
                Label = r["crypto_label"], Message = r["crypto_message"], Start = DateTime.Now, Expires = DateTime.Now.AddMinutes(15),
                Fields = new Dictionary<string, string>(r.Fields),
            };
            // The quote comes from the table's fixed rate. For example, 12.34 USD in BTC is 12.34
            // / 60000 = 0.000205666..., which rounds to 8 places as 0.00020567.
            c.CryptoAmount = Math.Round(amount / c.Rate, (int)cur[3], MidpointRounding.AwayFromZero);
            // The 19 hash bytes give 38 hex digits after the prefix. A real Ethereum address is 20
            // bytes (40 hex digits), a bc1q address is bech32 with its own alphabet and a
            // checksum, and Litecoin addresses do not take the 0x form. So these strings are valid
            // addresses on none of these chains.
            using (var sha = SHA256.Create())
                c.Wallet = (c.Currency == "BTC" ? "bc1q" : "0x") + string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(c.Currency + c.GateId)).Take(19).Select(b => b.ToString("x2")));
            CryptoById[c.GateId] = c;
            return Reply.Success(r, CryptoXml(c, site), "Awaiting payment");
        }

        static string CryptoUri(CryptoTx c) => (c.Currency == "BTC" ? "bitcoin:" : c.Currency.ToLowerInvariant() + ":") + c.Wallet +
            "?amount=" + c.CryptoAmount.ToString(State.Inv) + (c.Label != "" ? "&label=" + Uri.EscapeDataString(c.Label) : "");

        /// <summary>Pending until paid: nothing is ever received here, so it expires after 15 minutes.</summary>
        static string CryptoStatus(CryptoTx c) => DateTime.Now > c.Expires ? "EXPIRED" : "PENDING";

        /// <summary>
        /// lightning_invoice is only "lnbc" followed by the gate id and 20 characters of the wallet
        /// string. A real BOLT 11 invoice also encodes the amount, an expiry and the payee's
        /// signature.
        /// </summary>
        static string CryptoXml(CryptoTx c, Record site) =>
            Reply.X("approved", "P") + Reply.X("gateid", c.GateId) + Reply.X("bankid", site.Get("merchantid")) + Reply.X("invoiceno", c.ClientTransRef) +
            Reply.X("firstname", c.FirstName) + Reply.X("lastname", c.LastName) + Reply.X("cardtype", "Crypto") + Reply.X("processor", site.Get("cryptoroute")) +
            Reply.X("amount", State.Amt(c.Amount)) + Reply.X("fiat_currency", "USD") + Reply.X("transaction_status", CryptoStatus(c)) +
            Reply.X("blockchain_status", "UNCONFIRMED") + Reply.X("txid", "") + Reply.X("crypto_currency", c.Currency) +
            Reply.X("exchange_rate", State.Amt(c.Rate)) + Reply.X("crypto_amount", c.CryptoAmount.ToString(State.Inv)) + Reply.X("crypto_amount_received", "0") +
            Reply.X("wallet_address", c.Wallet) + Reply.X("lightning_invoice", c.Currency == "BTC" ? "lnbc" + c.GateId + c.Wallet.Substring(4, 20) : "") +
            Reply.X("cash_address", "") + Reply.X("x_address", "") + Reply.X("destination_tag", "") +
            Reply.X("start_timestamp", Stamp(c.Start)) + Reply.X("expires_timestamp", Stamp(c.Expires)) + Reply.X("label", c.Label) + Reply.X("message", c.Message) +
            Reply.X("uri", CryptoUri(c));

        static CryptoTx OwnCrypto(Record u, int gateId)
        {
            CryptoTx c;
            return CryptoById.TryGetValue(gateId, out c) && c.ClientId == u.Get("usertypeid") ? c : null;
        }

        static Reply GetCryptoTransaction(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var c = OwnCrypto(u, r.Int("gateid"));
            if (c == null) return Reply.Error(r, "GATEID_NOT_FOUND", "1");
            return Reply.Success(r, CryptoXml(c, State.Sites[c.SiteId]), CryptoStatus(c));
        }

        static Reply GetCryptoTransactionStatus(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var c = OwnCrypto(u, r.Int("gateid"));
            if (c == null) return Reply.Error(r, "GATEID_NOT_FOUND", "1");
            string F(string k) { string v; return c.Fields.TryGetValue(k, out v) ? v : ""; }
            return Reply.Success(r, Reply.X("approved", "P") + Reply.X("gateid", c.GateId) + Reply.X("transactiondate", Stamp(c.Start)) +
                Reply.X("transtype", c.TransType) + Reply.X("cardtype", "Crypto") + Reply.X("processor", State.Sites[c.SiteId].Get("cryptoroute")) +
                Reply.X("siteid", c.SiteId) + Reply.X("proc_code", "") + Reply.X("proc_response", CryptoStatus(c)) + Reply.X("reference", c.Wallet) +
                Reply.X("amount", State.Amt(c.Amount)) + Reply.X("surcharge", "0.00") + Reply.X("conveniencefee", F("convenience_fee")) + Reply.X("salestax", "0.00") +
                Reply.X("clienttransref", c.ClientTransRef) + Reply.X("requestingip", "127.0.0.1") + Reply.X("remoteip", "127.0.0.1") + Reply.X("clerkname", "") +
                Reply.X("firstname", c.FirstName) + Reply.X("lastname", c.LastName) + Reply.X("address", F("address")) + Reply.X("city", F("city")) +
                Reply.X("state", F("state")) + Reply.X("zip", F("zip")) + Reply.X("country", F("country")) + Reply.X("phone", F("phone")) +
                Reply.X("email", c.Email) + Reply.X("company", F("company")) + Reply.X("comment", F("comment")) +
                Reply.X("transaction_status", CryptoStatus(c)) + Reply.X("blockchain_status", "UNCONFIRMED") + Reply.X("blockchain_find_time", "") +
                Reply.X("txid", "") + Reply.X("crypto_currency", c.Currency) + Reply.X("exchange_rate", State.Amt(c.Rate)) + Reply.X("exchange_rate_currency", "USD") +
                Reply.X("crypto_amount", c.CryptoAmount.ToString(State.Inv)) + Reply.X("crypto_amount_received", "0") + Reply.X("label", c.Label) +
                Reply.X("message", c.Message), CryptoStatus(c));
        }

        /// <summary>The payment page of a crypto transaction (HTML text), with a script block when include_javascript is yes.</summary>
        static Reply CryptoHtml(Request r)
        {
            var u = User(r);
            if (u == null) return Deny("Invalid username or password.");
            var c = OwnCrypto(u, r.Int("gateid"));
            if (c == null) return Deny("GATEID_NOT_FOUND", 404);
            string E(string s) => System.Net.WebUtility.HtmlEncode(s);
            var html = "<div class=\"crypto\"><h2>" + E(State.Sites[c.SiteId].Get("dba")) + "</h2><p>Send " + c.CryptoAmount.ToString(State.Inv) + " " + c.Currency +
                " (" + State.Amt(c.Amount) + " USD) to</p><p class=\"wallet\">" + E(c.Wallet) + "</p><p><a href=\"" + E(CryptoUri(c)) + "\">Open in wallet</a></p>" +
                "<p>Status: " + CryptoStatus(c) + ", expires " + Stamp(c.Expires) + "</p></div>";
            if (Lower(r["include_javascript"]) == "yes")
                html += "<script>var gateid = " + c.GateId + "; var expires = \"" + Stamp(c.Expires) + "\";</script>";
            return Reply.Text(r.Path.EndsWith("GetCryptoHTMLPage.asp", StringComparison.OrdinalIgnoreCase)
                ? "<!DOCTYPE html><html><head><title>Crypto payment " + c.GateId + "</title></head><body>" + html + "</body></html>" : html, "text/html; charset=utf-8");
        }

        static Reply SendCryptoWallet(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var c = OwnCrypto(u, r.Int("gateid"));
            if (c == null) return Reply.Error(r, "GATEID_NOT_FOUND", "1");
            return Reply.Success(r, Deliver(r, "Wallet " + c.Wallet + " for gateid " + c.GateId, "send_wallet_email", "send_wallet_sms", "send_cc",
                r["email"] != "" ? r["email"] : c.Email, r["phone"], r["ccemail"]));
        }

        // Extra data: client|gateid|extrakey -> id and fields.
        static readonly Dictionary<string, KeyValuePair<int, Dictionary<string, string>>> Extras = new Dictionary<string, KeyValuePair<int, Dictionary<string, string>>>();
        static readonly string[] ExtraRequestFields = { "username", "password", "clientid", "siteid", "gateid", "extrakey" };

        static string ExtraKey(Request r, Record u, out string error)
        {
            error = "";
            if (r.Int("gateid") != 0 && OwnTransaction(u, r.Int("gateid")) == null) error = "GATEID_NOT_FOUND";
            if (r["extrakey"].Trim() == "") error = "EXTRAKEY_REQUIRED";
            return u.Get("usertypeid") + "|" + r.Int("gateid") + "|" + r["extrakey"].Trim();
        }

        /// <summary>Stores every posted field other than the login, ids and key under the key (replacing what was there).</summary>
        static Reply SetExtra(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            string key = ExtraKey(r, u, out var error);
            if (error != "") return Reply.Error(r, error, "1");
            KeyValuePair<int, Dictionary<string, string>> old;
            int id = Extras.TryGetValue(key, out old) ? old.Key : Extras.Count + 1;
            var fields = r.Fields.Where(kv => !ExtraRequestFields.Contains(kv.Key.ToLowerInvariant())).ToDictionary(kv => kv.Key, kv => kv.Value);
            Extras[key] = new KeyValuePair<int, Dictionary<string, string>>(id, fields);
            return Reply.Success(r, Reply.X("extraid", id));
        }

        static Reply GetExtra(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            string key = ExtraKey(r, u, out var error);
            KeyValuePair<int, Dictionary<string, string>> found;
            if (error != "") return Reply.Error(r, error, "1");
            if (!Extras.TryGetValue(key, out found)) return Reply.Error(r, "EXTRA_NOT_FOUND", "1");
            return Reply.Success(r, Reply.X("extraid", found.Key) + Reply.X("gateid", r.Int("gateid")) + Reply.X("extrakey", r["extrakey"].Trim()) +
                string.Concat(found.Value.Select(kv => Reply.X(kv.Key, kv.Value))));
        }

        // Batch close settings by site id.
        static readonly Dictionary<string, Dictionary<string, string>> CloseSettings = new Dictionary<string, Dictionary<string, string>>();
        static readonly string[] CloseFlags = { "SendEmail", "SeparateTax", "SeparateTip", "SeparateSurcharge", "SeparateConvenienceFee" };

        static Reply GetBatchCloseSettings(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var site = State.SiteFor(u, r["siteid"], out var error);
            if (site == null) return Reply.Error(r, error, "1");
            Dictionary<string, string> s;
            if (!CloseSettings.TryGetValue(site.Id, out s))
                s = new Dictionary<string, string> { ["CloseHour"] = "0", ["EmailAddress"] = site.Get("email") };
            return Reply.Success(r, Reply.X("CloseHour", s["CloseHour"]) + Reply.X("EmailAddress", s["EmailAddress"]) +
                string.Concat(CloseFlags.Select(f => Reply.X(f, s.ContainsKey(f) ? s[f] : "true"))));
        }

        static Reply SetBatchCloseSettings(Request r)
        {
            if (!Auth(r, out var u, out var fail)) return fail;
            var site = State.SiteFor(u, r["siteid"], out var error);
            if (site == null) return Reply.Error(r, error, "1");
            int hour;
            if (!int.TryParse(r["CloseHour"], out hour) || hour < 0 || hour > 23) return Reply.Error(r, "CloseHour must be 0 to 23.", "1");
            var s = new Dictionary<string, string> { ["CloseHour"] = hour.ToString(), ["EmailAddress"] = r["EmailAddress"] };
            foreach (var f in CloseFlags)
                s[f] = Lower(r[f]) == "false" || Lower(r[f]) == "no" || r[f] == "0" ? "false" : "true";
            CloseSettings[site.Id] = s;
            return Reply.Success(r, "", "Batch close settings saved");
        }
    }
}
