/*
 * Tests Login against the HTTP gateway that GatewayFixture serves at BaseUrl, shared by the
 * class's three facts. A good user gets settings, sites, clients and an email, while a wrong
 * password gets Error and empty lists. The two-factor fact reads the sent code from the fixture's
 * output before checking it. The last fact changes a password through a caller-supplied HttpClient
 * and confirms only the new one logs in.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TaldeTo;
using Xunit;

namespace LorviRen.Tests
{
    // T1: Login against the gateway stand-in (users from stubs/gateway/users.txt).
    public class TaldeToLoginTests : IClassFixture<GatewayFixture>
    {
        private readonly GatewayFixture gw;
        public TaldeToLoginTests(GatewayFixture gw) { this.gw = gw; }

        [Fact]
        public void A_good_user_gets_settings_sites_clients_and_email_and_a_wrong_password_is_refused()
        {
            // Login takes two addresses, and both are pointed at the fixture.
            var login = new Login(gw.BaseUrl, gw.BaseUrl);

            var settings = login.GetUserSettings("plain", "Plain#Pass2024");
            Assert.Equal("Success", settings.response);
            Assert.True(settings.allowsale && settings.seeallsites);
            Assert.Equal(500m, settings.maxcreditamount);

            // With 1001 and 2002 passed, exactly one site comes back, carrying its name and price
            // id.
            var site = Assert.Single(login.GetUserClientSite("onesite", "OneSite#Pass2024", 1001, 2002).sites);
            Assert.Equal("Harbor Warehouse", site.sitename);
            Assert.Equal(3002, site.priceid);
            Assert.Equal("1001", Assert.Single(login.GetUserClients("plain", "Plain#Pass2024").clients).clientid);
            Assert.Contains("@", login.GetUserEmail(new Login.GetUserEmailRequest("plain", "Plain#Pass2024")).emailaddress);

            // A refused login still returns a reply: response is Error, flags stay false, and
            // lists are empty rather than null.
            var refused = login.GetUserSettings("plain", "wrong");
            Assert.Equal("Error", refused.response);
            Assert.False(refused.allowsale);
            Assert.Empty(login.GetUserClientSite("plain", "wrong", 0, 0).sites);
        }

        [Fact]
        public async Task A_two_factor_code_is_sent_and_only_that_code_is_accepted()
        {
            var login = new Login(gw.BaseUrl, gw.BaseUrl);
            Assert.True((await login.GetUserSettingsAsync("twofa", "TwoFa#Pass2024")).twofactor);

            var sent = await login.Send2FACodeAsync(new Login.Send2FACodeRequest("twofa", "TwoFa#Pass2024", "127.0.0.1", "no", "sms"));
            Assert.Equal("Success", sent.response);
            // The code is not in the reply. The regex takes the digits after ": " in the line that
            // WaitForLine returns from the fixture.
            string code = Regex.Match(gw.WaitForLine("2FA code for twofa"), @": (\d+)").Groups[1].Value;

            // The wrong code is picked so it can't equal the real one: 000000, or 111111 when the
            // real code happens to be 000000.
            var wrong = await login.Check2FACodeAsync(new Login.Check2FACodeRequest("twofa", "TwoFa#Pass2024", "127.0.0.1", code == "000000" ? "111111" : "000000"));
            Assert.NotEqual("Success", wrong.response);
            var right = await login.Check2FACodeAsync(new Login.Check2FACodeRequest("twofa", "TwoFa#Pass2024", "127.0.0.1", code));
            Assert.Equal("Success", right.response);
        }

        [Fact]
        public async Task A_password_change_through_a_callers_HttpClient_works_at_the_next_login()
        {
            // No addresses are given here. Each call takes the HttpClient, and responseurl shows
            // the service path appended to its BaseAddress.
            var login = new Login();
            using (var client = new HttpClient { BaseAddress = new System.Uri(gw.BaseUrl) })
            {
                var bad = await login.UpdateMyPasswordAsync(client, new Login.UpdateMyPasswordRequest { username = "resetme", password = "nope", newpassword = "Changed#Pass2025" });
                Assert.Equal("Error", bad.response);
                var changed = await login.UpdateMyPasswordAsync(client, new Login.UpdateMyPasswordRequest { username = "resetme", password = "Reset#Pass2024", newpassword = "Changed#Pass2025" });
                Assert.Equal("Success", changed.response);
                Assert.Equal(gw.BaseUrl + "/coreprewebservices/Login/UpdateMyPassword", changed.responseurl);

                // After the change, the new password logs in with force_reset cleared, and the old
                // password gets Error.
                var after = await login.GetUserSettingsAsync(client, "resetme", "Changed#Pass2025");
                Assert.Equal("Success", after.response);
                Assert.False(after.force_reset);
                Assert.Equal("Error", (await login.GetUserSettingsAsync(client, "resetme", "Reset#Pass2024")).response);
            }
        }
    }
}
