using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Gateway
{
    /// <summary>A record of users.txt: a user, a site or a client, as its named fields.</summary>
    public class Record : Dictionary<string, string>
    {
        public string Id;
        public Record() : base(StringComparer.OrdinalIgnoreCase) { }
        public string Get(string name) { string v; return TryGetValue(name, out v) ? v : ""; }
        public bool Flag(string name) { var v = Get(name).ToLowerInvariant(); return v == "yes" || v == "true" || v == "1" || v == "y"; }
    }

    /// <summary>One transaction the stand-in has processed.</summary>
    public class Transaction
    {
        public int GateId;
        public string User, ClientId, SiteId, TransType, CardNumber, CardType, ExpMonth, ExpYear;
        public string Approved, AuthCode, Avs, Cvv2, Reason, ClientTransRef, Clerk, FirstName, LastName, Email, ProcessorToken;
        public decimal Amount;
        public DateTime Time;
        public int BatchNo;          // 0 while it is not in a batch (auths, declines, voids)
        public int RelatedGateId;    // the transaction a void, force, credit or incremental acted on
        public bool Voided, Captured;
        public string EmvTags = "";
        public Dictionary<string, string> Fields;

        public string Last4 => CardNumber.Length >= 4 ? CardNumber.Substring(CardNumber.Length - 4) : CardNumber;
        /// <summary>Credits take money back; everything else that settles brings it in.</summary>
        public decimal Signed => TransType == "CREDIT" ? -Amount : Amount;
    }

    public class Batch
    {
        public int Number;
        public string SiteId;
        public bool Open = true;
        public DateTime Opened, Closed;
        public List<Transaction> Items = new List<Transaction>();
        public List<Transaction> Live => Items.Where(t => !t.Voided).ToList();
        public decimal Total => Live.Sum(t => t.Signed);
    }

    public static class State
    {
        public static Dictionary<string, Record> Users = new Dictionary<string, Record>(StringComparer.OrdinalIgnoreCase);
        public static Dictionary<string, Record> Sites = new Dictionary<string, Record>();
        public static Dictionary<string, Record> Clients = new Dictionary<string, Record>();
        public static Dictionary<string, Record> Forms = new Dictionary<string, Record>();
        public static List<Transaction> Transactions = new List<Transaction>();
        public static List<Batch> Batches = new List<Batch>();
        public static Dictionary<string, string> TwoFactorCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public static int NextGateId = 100001;
        public static int NextBatchNo = 501;
        public static readonly Random Rng = new Random();
        public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Reads users.txt: [kind id] lines start records, "name = value" lines fill them.</summary>
        public static void Load(string text)
        {
            Record current = null;
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.Trim();
                if (line == "" || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    var parts = line.Trim('[', ']').Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    current = new Record { Id = parts[1].Trim() };
                    var table = parts[0] == "user" ? Users : parts[0] == "site" ? Sites : parts[0] == "form" ? Forms : Clients;
                    table[current.Id] = current;
                    continue;
                }
                int eq = line.IndexOf('=');
                if (current != null && eq > 0)
                    current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            // A LastPWChange of -N means N days before the stand-in started.
            foreach (var u in Users.Values)
            {
                int days;
                if (int.TryParse(u.Get("LastPWChange"), out days) && days <= 0)
                    u["LastPWChange"] = DateTime.Now.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss", Inv);
            }
        }

        /// <summary>The user when the name is known and the password is right, otherwise null.</summary>
        public static Record Login(string username, string password)
        {
            Record u;
            return Users.TryGetValue(username ?? "", out u) && u.Get("password") == password ? u : null;
        }

        public static List<Record> SitesOf(Record user)
            => user.Get("sites").Split(',').Select(s => s.Trim()).Where(Sites.ContainsKey).Select(s => Sites[s]).ToList();

        /// <summary>
        /// The site a request acts on. A site id of "" or 0 ("None" in LorviRen's sites menu) means
        /// the user's default site, or its only site; a named site must be one of the user's.
        /// </summary>
        public static Record SiteFor(Record user, string siteId, out string error)
        {
            error = "";
            var mine = SitesOf(user);
            int id;
            int.TryParse(siteId, out id);
            if (id <= 0)
            {
                var dflt = mine.FirstOrDefault(s => s.Id == user.Get("defaultsiteid"));
                if (dflt != null) return dflt;
                if (mine.Count == 1) return mine[0];
                error = "SITEID_REQUIRED";
                return null;
            }
            var site = mine.FirstOrDefault(s => s.Id == id.ToString());
            if (site == null) error = "SITE_NOT_FOUND";
            return site;
        }

        public static Batch OpenBatch(string siteId)
        {
            var b = Batches.FirstOrDefault(x => x.SiteId == siteId && x.Open);
            if (b == null)
            {
                b = new Batch { Number = NextBatchNo++, SiteId = siteId, Opened = DateTime.Now };
                Batches.Add(b);
            }
            return b;
        }

        public static Transaction Find(int gateId) => Transactions.FirstOrDefault(t => t.GateId == gateId);

        public static decimal Money(string s)
        {
            decimal d;
            return decimal.TryParse((s ?? "").Replace("$", "").Replace(",", "").Trim(), NumberStyles.Number, Inv, out d) ? d : -1m;
        }

        public static string Amt(decimal d) => d.ToString("0.00", Inv);
    }
}
