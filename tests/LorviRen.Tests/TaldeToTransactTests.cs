/*
 * Tests Transact against the GatewayFixture. One fact runs a sale, a void, a decline, an unknown
 * transaction type and a batch close. Another makes async surcharge, convenience fee, BIN and
 * health-card lookups, then a sale, a completion and a failing close through a caller's
 * HttpClient. Card builds sale requests from one Visa test number and a future expiry, so each
 * case differs only in what it overrides.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using TaldeTo;
using Xunit;

namespace LorviRen.Tests
{
    // T2: Transact against the gateway stand-in.
    public class TaldeToTransactTests : IClassFixture<GatewayFixture>
    {
        private readonly GatewayFixture gw;
        public TaldeToTransactTests(GatewayFixture gw) { this.gw = gw; }

        /// <summary>
        /// Card uses fixed credentials and card details. A year of 0 means two years ahead, while a
        /// past year such as 2001 gets a decline.
        /// </summary>
        private static Transact.ProcessTransactionRequest Card(string type, string amount, int site = 2001, string card = "4111111111111111", int year = 0)
            => new Transact.ProcessTransactionRequest("plain", "Plain#Pass2024")
            {
                siteid = site, transtype = type, amount = amount, cardnumber = card, expmonth = "12",
                expyear = (year == 0 ? DateTime.Now.Year + 2 : year).ToString(), cvv2 = "123", zip = "62701", clienttransref = "INV-" + type,
            };

        [Fact]
        public void A_sale_is_approved_voided_and_its_batch_closed_a_decline_and_a_refusal_are_told_apart()
        {
            // The transaction client is taken from a TaldeTo object with both URLs set to the
            // fixture.
            var transact = new TaldeTo.TaldeTo { transURL = gw.BaseUrl, statsURL = gw.BaseUrl }.Transact;

            var sale = transact.ProcessTransaction(Card("SALE", "25.00"));
            Assert.Equal("Y", sale.approved);
            Assert.Equal("Visa", sale.cardtype);
            Assert.Equal("1111", sale.last4);
            Assert.Equal("25.00", sale.approvedamt);
            Assert.Matches(@"^\d{6}$", sale.authcode);
            var second = transact.ProcessTransaction(Card("SALE", "10.00"));
            Assert.Equal("Y", second.approved);

            // The second sale is voided by its gate id. The later close therefore counts only the
            // first sale: 1 transaction with a total of 25.00.
            var voidRequest = new Transact.ProcessTransactionRequest("plain", "Plain#Pass2024") { siteid = 2001, transtype = "VOID", gateid = int.Parse(second.gateid) };
            Assert.Equal("Y", transact.ProcessTransaction(voidRequest).approved);

            // approved separates the outcomes: N for a declined card still comes with a gate id,
            // while E for an unknown type comes with none.
            var declined = transact.ProcessTransaction(Card("SALE", "5.00", year: 2001));
            Assert.Equal("N", declined.approved);
            Assert.NotEqual("", declined.gateid);
            var refused = transact.ProcessTransaction(Card("TELEPORT", "5.00"));
            Assert.Equal("E", refused.approved);
            Assert.Equal("", refused.gateid);

            var closed = transact.CloseBatch(new Transact.CloseBatchRequest("plain", "Plain#Pass2024", 2001, ""));
            Assert.Equal("Success", closed.response);
            // A successful close puts Y and a space at the start of the datablock.
            Assert.StartsWith("Y ", closed.datablock);
            Assert.Contains("1 transactions, total 25.00", closed.datablock);
        }

        [Fact]
        public async Task Fees_card_lookups_and_a_completion_are_answered_async_and_through_a_callers_HttpClient()
        {
            var transact = new Transact(gw.BaseUrl, gw.BaseUrl);
            // On 100.00 at site 2002, the fixture answers a 3.00 surcharge and a 2.50 convenience
            // fee.
            var surcharge = await transact.GetSurchargeAsync(new Transact.GetSurchargeRequest { username = "plain", password = "Plain#Pass2024", siteid = 2002, cardnumber = "4111111111111111", amount = "100.00" });
            Assert.Equal("3.00", surcharge.surcharge);
            var fee = await transact.GetConvenienceFeeAsync(new Transact.GetConvenienceFeeRequest { username = "plain", password = "Plain#Pass2024", siteid = 2002, cardnumber = "4111111111111111", amount = "100.00" });
            Assert.Equal("2.50", fee.conveniencefee);
            var bin = await transact.GetBINCountAsync(new Transact.GetBINCountRequest { username = "plain", password = "Plain#Pass2024", siteid = 2001, cardnumber = "4111111111111111" });
            Assert.Equal(1, bin.NRecords);
            Assert.False((await transact.GetHealthCardAsync(new Transact.GetHealthCardRequest { username = "plain", password = "Plain#Pass2024", cardnumber = "4111111111111111" })).HealthCard);

            using (var client = new HttpClient { BaseAddress = new Uri(gw.BaseUrl) })
            {
                var sale = await transact.ProcessTransactionAsync(client, Card("SALE", "7.50", site: 2002));
                Assert.Equal("Y", sale.approved);
                // The completion refers to the sale by its gate id and carries the emvtags text.
                var completion = await transact.ProcessTransactionCompletionAsync(client, new Transact.ProcessTransactionCompletionRequest { username = "plain", password = "Plain#Pass2024", gateid = int.Parse(sale.gateid), emvtags = "9F26:01" });
                Assert.Equal("Success", completion.response);
                // Closing site 2002 with 999 as the batch argument gets an Error reply.
                Assert.Equal("Error", (await transact.CloseBatchAsync(client, new Transact.CloseBatchRequest("plain", "Plain#Pass2024", 2002, "999"))).response);
            }
        }
    }
}
