/*
 * Calls the TaldeTo Crypto, Extra and Admin clients directly against the GatewayFixture's BaseUrl,
 * with no window involved. Each test first writes through one call, then checks the result with
 * another. Some reads use the async overloads that take a caller's HttpClient whose BaseAddress is
 * the same URL. Each class gets its own fixture from xunit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TaldeTo;
using Xunit;

namespace LorviRen.Tests
{
    // T6: crypto payments against the stand-in.
    public class TaldeToCryptoTests : IClassFixture<GatewayFixture>
    {
        /// <summary>
        /// The gateway user and password that the fixture accepts, shared by every request below.
        /// </summary>
        private const string User = "plain", Password = "Plain#Pass2024";
        private readonly GatewayFixture gw;
        public TaldeToCryptoTests(GatewayFixture gw) { this.gw = gw; }

        [Fact]
        public async Task A_crypto_payment_is_requested_looked_up_shown_and_its_wallet_sent()
        {
            // Both gateway URLs given to the client are the fixture's.
            var crypto = new Crypto(gw.BaseUrl, gw.BaseUrl);
            var currencies = (await crypto.GetCryptoCurrenciesAsync(new Crypto.GetCryptoCurrenciesRequest { username = User, password = Password, siteid = 2001 })).currencies;
            // BTC is listed with 8 decimal places.
            Assert.Equal(8, currencies.Single(c => c.crypto_currency == "BTC").crypto_precision);

            // A 600.00 sale paid in BTC, answered with approved "P", a crypto amount of 0.01 and a
            // payment URI that starts with the wallet address.
            var pay = crypto.ProcessCryptoTransaction(new Crypto.ProcessCryptoTransactionRequest
            {
                username = User, password = Password, siteid = 2001, transtype = "SALE", amount = "600.00", crypto_currency = "BTC", email = "pat@example.com",
            });
            Assert.Equal("P", pay.approved);
            Assert.Equal("0.01", pay.crypto_amount);
            Assert.StartsWith("bitcoin:" + pay.wallet_address, pay.uri);
            // The gate id arrives as text, while the later requests take an int; int.Parse throws
            // if it is not a number.
            int gateid = int.Parse(pay.gateid);
            var refused = crypto.ProcessCryptoTransaction(new Crypto.ProcessCryptoTransactionRequest { username = User, password = Password, siteid = 2001, amount = "1.00", crypto_currency = "DOGE" });
            // The same request in DOGE is answered with approved "E".
            Assert.Equal("E", refused.approved);

            // These overloads send through the given client, which is disposed once the two reads
            // are done.
            using (var client = new HttpClient { BaseAddress = new Uri(gw.BaseUrl) })
            {
                Assert.Equal(pay.wallet_address, (await crypto.GetCryptoTransactionAsync(client, new Crypto.GetCryptoTransactionRequest { username = User, password = Password, gateid = gateid })).wallet_address);
                var status = await crypto.GetCryptoTransactionStatusAsync(client, new Crypto.GetCryptoTransactionStatusRequest { username = User, password = Password, gateid = gateid });
                // The status read back is PENDING, with the amount as it was sent.
                Assert.Equal("PENDING", status.transaction_status);
                Assert.Equal("600.00", status.amount);
            }
            // The HTML for the payment and the full page both use the same gate id; the page is a
            // whole HTML document.
            Assert.Contains(pay.wallet_address, crypto.GetCryptoTransactionHTML(new Crypto.GetCryptoTransactionHTMLRequest { username = User, password = Password, gateid = gateid }).html);
            Assert.StartsWith("<!DOCTYPE html>", crypto.GetCryptoHTMLPage(new Crypto.GetCryptoHTMLPageRequest { username = User, password = Password, gateid = gateid }).html);
            // send_wallet_email "yes" asks for the wallet to be emailed, answered SENT.
            var sent = crypto.SendCryptoWallet(new Crypto.SendCryptoWalletRequest { username = User, password = Password, gateid = gateid, send_wallet_email = "yes" });
            Assert.Equal("SENT", sent.email_result.status);
        }
    }

    // T7 and T8: extra data and batch close settings against the stand-in.
    public class TaldeToExtraAdminTests : IClassFixture<GatewayFixture>
    {
        /// <summary>
        /// Same user and password as the crypto tests.
        /// </summary>
        private const string User = "plain", Password = "Plain#Pass2024";
        private readonly GatewayFixture gw;
        public TaldeToExtraAdminTests(GatewayFixture gw) { this.gw = gw; }

        [Fact]
        public async Task Extra_data_set_under_a_key_is_read_back()
        {
            var extra = new Extra(gw.BaseUrl, gw.BaseUrl);
            // Three user fields are stored under the key "loyalty" for site 2001; the answer
            // carries a new positive extraid.
            var set = extra.SetExtra(new Extra.SetExtraRequest { username = User, password = Password, siteid = 2001, extrakey = "loyalty", userfields = new Dictionary<string, string> { { "member", "M-42" }, { "tier", "gold" }, { "shop", "https://harbor.example/shop" } } });
            Assert.Equal("Success", set.response);
            Assert.True(set.extraid > 0);

            var got = await extra.GetExtraAsync(new Extra.GetExtraRequest { username = User, password = Password, siteid = 2001, extrakey = "loyalty" });
            // Reading by site and key returns the same extraid and every field unchanged.
            Assert.Equal(set.extraid, got.extraid);
            Assert.Equal("loyalty", got.extrakey);
            Assert.Equal("gold", got.userfields["tier"]);
            Assert.Equal("M-42", got.userfields["member"]);
            Assert.Equal("https://harbor.example/shop", got.userfields["shop"]);   // a '/' in the text is text
            using (var client = new HttpClient { BaseAddress = new Uri(gw.BaseUrl) })
                Assert.Equal("Error", (await extra.GetExtraAsync(client, new Extra.GetExtraRequest { username = User, password = Password, extrakey = "nothing" })).response);
        }

        [Fact]
        public async Task Batch_close_settings_are_saved_and_read_back()
        {
            var admin = new Admin(gw.BaseUrl, gw.BaseUrl);
            // Close hour 22 for site 2002 is accepted; the same call with 25 is answered "Error".
            var saved = admin.SetBatchCloseSettings(new Admin.SetBatchCloseSettingsRequest { username = User, password = Password, siteid = 2002, CloseHour = 22, EmailAddress = "close@harbor.example", SeparateTip = false });
            Assert.Equal("Success", saved.response);
            Assert.Equal("Error", admin.SetBatchCloseSettings(new Admin.SetBatchCloseSettingsRequest { username = User, password = Password, siteid = 2002, CloseHour = 25 }).response);

            using (var client = new HttpClient { BaseAddress = new Uri(gw.BaseUrl) })
            {
                var read = await admin.GetBatchCloseSettingsAsync(client, new Admin.GetBatchCloseSettingsRequest { username = User, password = Password, siteid = 2002 });
                Assert.Equal(22, read.CloseHour);
                Assert.Equal("close@harbor.example", read.EmailAddress);
                Assert.False(read.SeparateTip);
                // SeparateTax was not set in the request, yet it reads back true.
                Assert.True(read.SeparateTax);
            }
        }
    }
}
