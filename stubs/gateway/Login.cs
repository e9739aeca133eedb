/*
 * Login handlers look each user up through State.Login and answer from the stored user and site
 * records. A two-factor code is kept in State.TwoFactorCodes under the user's id, is written to
 * the console rather than delivered, and stays there until a matching Check2FACode removes it.
 */
using System;
using System.Linq;
using System.Text;

namespace Gateway
{
    /// <summary>The login services: user settings, sites, clients, email, two-factor codes, password change.</summary>
    public static partial class Handlers
    {
        static readonly string[] SettingsFields =
        {
            "usertype", "usertypeid", "allowsale", "allowauth", "allowforce", "allowvoid", "allowcredit", "seeallsites",
            "viewotherusers", "export", "hardware", "defaultsiteid", "cc_email", "webtotals", "editsystemconfig", "mobilephone",
            "twofactor", "maxcreditamount", "passwordresetemail", "force_reset", "LastPWChange", "auto_expire", "expiredays",
            "messageline1", "messageline2", "messageline3", "messageline4", "messageline5",
        };

        static readonly string[] SiteFields =
        {
            "clientid", "siteid", "priceid", "merchantid", "businesstype", "creditroute", "checkroute", "giftroute", "cryptoroute",
            "cardtypes", "checkmask", "clientname", "sitename", "dba", "address1", "address2", "city", "state", "zip", "country",
            "phone", "email", "surcharge_percentage", "amex_percentage", "force_surcharge", "skip_surcharge_binlookup", "sitetype",
            "level3indicator", "conveniencefee_enabled", "conveniencefee_settings", "conveniencefee_receiptlabel",
            "cashadvance_enabled", "quickbooks_active",
        };

        /// <summary>The user named by the request's username/loginname and password, or null.</summary>
        static Record User(Request r) => State.Login(r.Any("username", "loginname"), r["password"]);

        static Reply BadLogin(Request r) => Reply.Xml(r, "Error", "1", "Invalid username or password.", "");

        static Reply GetUserSettings(Request r)
        {
            var u = User(r);
            if (u == null) return BadLogin(r);
            var sb = new StringBuilder();
            foreach (var f in SettingsFields) sb.Append(Reply.X(f, u.Get(f)));
            return Reply.Success(r, sb.ToString());
        }

        static string SiteXml(Record site)
        {
            var sb = new StringBuilder("<site>");
            foreach (var f in SiteFields) sb.Append(Reply.X(f, f == "siteid" ? site.Id : site.Get(f)));
            return sb.Append("</site>").ToString();
        }

        static Reply GetUserClientSite(Request r)
        {
            var u = User(r);
            if (u == null) return BadLogin(r);
            int clientId = r.Int("clientid"), siteId = r.Int("siteid");
            var sites = State.SitesOf(u).Where(s => (clientId == 0 || s.Get("clientid") == clientId.ToString()) &&
                                                   (siteId == 0 || s.Id == siteId.ToString()));
            return Reply.Success(r, "<sitelist>" + string.Concat(sites.Select(SiteXml)) + "</sitelist>");
        }

        static Reply GetUserClients(Request r)
        {
            var u = User(r);
            if (u == null) return BadLogin(r);
            var ids = State.SitesOf(u).Select(s => s.Get("clientid")).Distinct().Where(State.Clients.ContainsKey);
            return Reply.Success(r, "<ClientList>" + string.Concat(ids.Select(id =>
                "<client>" + Reply.X("clientid", id) + Reply.X("company", State.Clients[id].Get("company")) + "</client>")) + "</ClientList>");
        }

        static Reply GetUserEmail(Request r)
        {
            var u = User(r);
            if (u == null) return BadLogin(r);
            return Reply.Success(r, Reply.X("emailaddress", u.Get("passwordresetemail")));
        }

        /// <summary>Makes a code and "sends" it by printing it, standing in for the text message or email.</summary>
        static Reply Send2FACode(Request r)
        {
            var u = User(r);
            if (u == null) return BadLogin(r);
            bool byEmail = r["sendmethod"].IndexOf("mail", StringComparison.OrdinalIgnoreCase) >= 0;
            string to = byEmail ? u.Get("passwordresetemail") : u.Get("mobilephone");
            if (to == "") to = byEmail ? u.Get("mobilephone") : u.Get("passwordresetemail");
            if (to == "") return Reply.Xml(r, "Error", "1", "No mobile phone or email on file for this user.", "");
            string code = State.Rng.Next(0, 1000000).ToString("000000");
            State.TwoFactorCodes[u.Id] = code;
            Console.WriteLine("2FA code for " + u.Id + ": " + code + " (sent to " + to + ")");
            Console.Out.Flush();
            return Reply.Success(r, "", "Code sent to " + to + ".");
        }

        /// <summary>Accepts only the last code sent to the user, once.</summary>
        static Reply Check2FACode(Request r)
        {
            var u = User(r);
            if (u == null) return BadLogin(r);
            string code;
            if (!State.TwoFactorCodes.TryGetValue(u.Id, out code) || code != r["code"].Trim())
                return Reply.Xml(r, "Error", "1", "Invalid code.", "");
            State.TwoFactorCodes.Remove(u.Id);
            return Reply.Success(r, "", "Code accepted.");
        }

        /// <summary>Checks the old password, then stores the new one and clears a forced reset.</summary>
        static Reply UpdateMyPassword(Request r)
        {
            var u = User(r);
            if (u == null) return Reply.Xml(r, "Error", "1", "The current password is not correct.", "");
            string newPassword = r["newpassword"];
            if (newPassword.Trim() == "") return Reply.Xml(r, "Error", "1", "Please enter a new password.", "");
            if (newPassword == u.Get("password")) return Reply.Xml(r, "Error", "1", "The new password must differ from the current one.", "");
            u["password"] = newPassword;
            u["LastPWChange"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", State.Inv);
            u["force_reset"] = "no";
            return Reply.Success(r, "", "Password updated.");
        }
    }
}
