/*
 * Tests Reports against a gateway that the Seeded fixture fills once for the class through
 * Transact. It posts a sale that is closed into a batch, an auth that stays open, and a later sale
 * left in the open batch. The facts read batch, auth, daily, clerk, search, detail, expiry and
 * customer reports, and match them to the gate ids and batch number Seeded kept. The counts and
 * totals expected here follow from that posting order, so changing Seeded changes them.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TaldeTo;
using Xunit;

namespace LorviRen.Tests
{
    // T3: Reports, built by the stand-in from the transactions and batches posted here first.
    public class TaldeToReportsTests : IClassFixture<TaldeToReportsTests.Seeded>
    {
        /// <summary>
        /// The same credentials are used both to seed the data and to read the reports.
        /// </summary>
        public const string User = "plain", Password = "Plain#Pass2024";

        /// <summary>The stand-in with a closed batch (a 20.00 sale by clerk ann), an open batch (a 5.00 sale) and an open auth.</summary>
        public class Seeded : GatewayFixture
        {
            /// <summary>
            /// Gate ids of the three posted transactions and the closed batch number, kept for the
            /// facts to compare against.
            /// </summary>
            public readonly int ClosedSale, OpenSale, Auth, BatchNumber;
            public Seeded()
            {
                var transact = new Transact(BaseUrl, BaseUrl);
                // Post sends the same 5555 card with an expiry three years ahead, plus one
                // customer id and last name. It requires an approval and returns the gate id as an
                // int.
                int Post(string type, string amount, string clerk)
                {
                    var r = transact.ProcessTransaction(new Transact.ProcessTransactionRequest(User, Password)
                    {
                        siteid = 2001, transtype = type, amount = amount, cardnumber = "5555555555554444", expmonth = "09",
                        expyear = (DateTime.Now.Year + 3).ToString(), clerkname = clerk, customerid = "C-77", lastname = "Rivera",
                    });
                    Assert.Equal("Y", r.approved);
                    return int.Parse(r.gateid);
                }
                ClosedSale = Post("SALE", "20.00", "ann");
                Auth = Post("AUTH", "8.00", "bo");
                // The close comes between the auth and the last sale, so the batch holds only the
                // first sale. The batch number is read as the third space-separated word of the
                // datablock.
                string closed = transact.CloseBatch(new Transact.CloseBatchRequest(User, Password, 2001, "")).datablock;
                BatchNumber = int.Parse(closed.Split(' ')[2]);
                OpenSale = Post("SALE", "5.00", "bo");
            }
        }

        private readonly Seeded gw;
        public TaldeToReportsTests(Seeded gw) { this.gw = gw; }

        [Fact]
        public void Batch_auth_daily_and_clerk_reports_are_read_from_the_gateway()
        {
            var reports = new Reports(gw.BaseUrl, gw.BaseUrl);
            // Today, formatted MM/dd/yy, is both the start and the end of each date range.
            string today = DateTime.Today.ToString("MM/dd/yy");

            // Only the later sale is in the open batch, and the 5555 card reads back as
            // MasterCard.
            var open = Assert.Single(reports.GetOpenBatch(new Reports.GetOpenBatchRequest(User, Password, 2001)).openbatchs);
            Assert.Equal(gw.OpenSale, open.gateid);
            Assert.Equal("MasterCard", open.cardtype);
            Assert.Equal(gw.Auth, Assert.Single(reports.GetOpenAuths(new Reports.GetOpenAuthsRequest(User, Password, 2001, today, today)).openauths).gateid);

            var batch = Assert.Single(reports.GetBatchHistory(new Reports.GetBatchHistoryRequest(User, Password, 2001, today, today)).batches);
            Assert.Equal(gw.BatchNumber.ToString(), batch.batchnumber);
            Assert.Equal("20.00", batch.amount);
            Assert.Single(reports.GetSettledBatchHistory(new Reports.GetSettledBatchHistoryRequest(User, Password, 2001, today, today, 0)).settledbatches);
            Assert.Equal(gw.ClosedSale, Assert.Single(reports.GetClosedBatchTransactions(new Reports.GetClosedBatchTransactionsRequest(User, Password, 2001, gw.BatchNumber)).batches).gateid);
            // Here batches is a count string, not a list.
            Assert.Equal("1", reports.GetBatchSummary(new Reports.GetBatchSummaryRequest(User, Password, 2001, today, today)).batches);
            // Net MasterCard for the day is the closed 20.00 plus the open 5.00, which gives
            // 25.00; the 8.00 auth is left out.
            Assert.Equal("25.00", reports.GetDailySummary(new Reports.GetDailySummaryRequest(User, Password, 0, 0, 1001, 2001, today, today)).netmastercard);

            var clerks = reports.GetClerkSummary(new Reports.GetClerkSummaryRequest(User, Password, 2001, today, today)).clerksummaries;
            // The clerk is found by name, and that summary's clerkid selects the detail rows,
            // which hold just the closed sale.
            var ann = clerks.Single(c => c.ClerkName == "ann");
            Assert.Equal(20.00m, ann.TotalSales);
            var detail = Assert.Single(reports.GetClerkSummaryDetails(new Reports.GetClerkSummaryDetailsRequest(User, Password, 2001, today, today, ann.clerkid)).clerksummarydetails);
            Assert.Equal(gw.ClosedSale, detail.gateid);
            Assert.Equal("ann", detail.ClerkName);
        }

        [Fact]
        public async Task Searches_details_and_expiry_come_back_async_and_through_a_callers_HttpClient()
        {
            var reports = new Reports(gw.BaseUrl, gw.BaseUrl);
            // Both sales match SALE, and all three posts used the same last name. An email that no
            // post used finds nothing, and an unknown gate id gives an empty expdate.
            var found = await reports.SearchTransactionsAsync(new Reports.SearchTransactionsRequest { username = User, password = Password, siteid = 2001, transtype = "SALE" });
            Assert.Equal("2", found.recordcount);
            Assert.All(found.transactions, t => Assert.Equal("Rivera", t.lastname));
            var byEmail = await reports.SearchTransactionsAsync(new Reports.SearchTransactionsRequest { username = User, password = Password, siteid = 2001, email = "nobody@harbor.example" });
            Assert.Equal("0", byEmail.recordcount);
            var none = await reports.GetExpirationDateAsync(new Reports.GetExpirationDateRequest(User, Password, 999));
            Assert.Equal("", none.expdate);

            using (var client = new HttpClient { BaseAddress = new Uri(gw.BaseUrl) })
            {
                var details = await reports.GetTransactionDetailsAsync(client, new Reports.GetTransactionDetailsRequest(User, Password, gw.ClosedSale));
                Assert.Equal("20.00", details.transaction.amount);
                Assert.Equal("ann", details.transaction.clerkname);
                Assert.EndsWith("4444", details.transaction.cardnumber);
                // Expiry comes back as MMYY: 09 followed by the last two digits of the year Post
                // sent. For example, a year ending in 31 gives 0931.
                Assert.Equal("09" + ((DateTime.Now.Year + 3) % 100).ToString("00"), (await reports.GetExpirationDateAsync(client, new Reports.GetExpirationDateRequest(User, Password, gw.OpenSale))).expdate);
                var customer = await reports.GetCustomerTransactionsAsync(client, new Reports.GetCustomerTransactionsRequest { UserName = User, Password = Password, CustomerId = "C-77" });
                // Customer C-77 was used for all three posts, including the auth.
                Assert.Equal(3, customer.transactions.Count);
            }
        }
    }
}
