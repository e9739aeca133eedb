// LibraryExample: a short tour of the two libraries. It logs in to a gateway with TaldeTo, runs a
// card sale and a report, and prints this machine's fingerprint digest from FingerprintLib.
//
//   mono LibraryExample.exe [gateway URL]     (default http://127.0.0.1:8642, the stand-in in
//                                              stubs/gateway started as "mono Gateway.exe 8642")
//
// The user "plain" and its password are one of the stand-in's users (stubs/gateway/users.txt).
using System;
using FingerprintLib;
using TaldeTo;

namespace LibraryExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8642";
            const string user = "plain", password = "Plain#Pass2024";

            // One settings object holds the gateway's two addresses; its Login, Transact and
            // Reports share them.
            var gateway = new TaldeTo.TaldeTo { transURL = url, statsURL = url };

            // 1. Log in: the user's settings, then the sites the user may work with.
            Login.GetUserSettingsReply settings = gateway.Login.GetUserSettings(user, password);
            Console.WriteLine("Login as " + user + ": " + settings.response + " (" + settings.description + "), user type " +
                              settings.usertype + ", may sell: " + settings.allowsale);
            if (settings.response != "Success") return 1;

            Login.GetUserClientSiteReply sites = gateway.Login.GetUserClientSite(user, password, 0, 0);
            if (sites.sites.Count == 0) return 1;
            Login.Site site = sites.sites[0];
            Console.WriteLine("Sites: " + sites.sites.Count + "; using " + site.siteid + " \"" + site.sitename + "\" of " + site.clientname);

            // 2. A card sale at that site.
            var sale = new Transact.ProcessTransactionRequest(user, password)
            {
                clientid = site.clientid, siteid = site.siteid, priceid = site.priceid,
                transtype = "SALE", amount = "12.34", clienttransref = "EXAMPLE-1",
                cardnumber = "4111111111111111", expmonth = "12", expyear = (DateTime.Now.Year + 2).ToString(), cvv2 = "123",
                firstname = "Pat", lastname = "Lee", address = "12 Main St", zip = "62701",
            };
            Transact.ProcessTransactionReply reply = gateway.Transact.ProcessTransaction(sale);
            Console.WriteLine("Sale of " + sale.amount + ": " + reply.response + ", approved " + reply.approved + ", auth code " +
                              reply.authcode + ", gate id " + reply.gateid + ", " + reply.cardtype + " ending " + reply.last4 +
                              ", AVS " + reply.avsreply + ", CVV2 " + reply.cvv2reply);

            // 3. A report: the transactions in the site's open batch.
            Reports.GetOpenBatchReply batch = gateway.Reports.GetOpenBatch(new Reports.GetOpenBatchRequest(user, password, site.siteid));
            Console.WriteLine("Open batch of site " + site.siteid + ": " + batch.response + ", " + batch.openbatchs.Count + " transaction(s)");
            foreach (Reports.BatchTransaction t in batch.openbatchs)
                Console.WriteLine("  gate id " + t.gateid + "  " + t.transtype + "  " + t.amount + "  " + t.cardtype + "  approved " + t.approved);

            // 4. This machine's fingerprint for the user, as LorviRen stores it to remember a computer.
            var fingerprint = new MachineFingerprint();
            Console.WriteLine("Machine fingerprint (SHA-256) for " + user + ": " + fingerprint.GetFingerprintSha256Hex(user));
            return reply.approved == "Y" ? 0 : 1;
        }
    }
}
