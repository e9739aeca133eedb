using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace LorviRen.Tests
{
    // Not run beside other tests: the program keeps its settings and site in static classes.
    [CollectionDefinition("LorviRen import", DisableParallelization = true)]
    public class ImportCollection { }

    // L6-L8: the Import screen as the program builds it (frmMain, login as plain against the
    // stand-in), with AutoScan on, so each request file dropped in ReqPath is taken by the timer.
    // Needs a display (xvfb-run).
    [Collection("LorviRen import")]
    public class ImportTests : IClassFixture<GatewayFixture>
    {
        private readonly GatewayFixture _gateway;

        public ImportTests(GatewayFixture gateway)
        {
            _gateway = gateway;
        }

        /// <summary>
        /// Logs in with AutoScan on and the given OutputFormat (and ExpDateFormat), drops the request
        /// file as NAME.REQ into ReqPath (a lower-case folder), pumps until the answer file is there
        /// and hands the folder and the import screen to check.
        /// </summary>
        private void Scan(string outputFormat, string name, string content, string answerFile, Action<string, frmImport> check, string expDateFormat = "0")
        {
            MainFormTests.RunOnUiThread(() =>
            {
                string dir = Path.Combine(Path.GetTempPath(), "lorviren-import-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                string config = Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "LorviRen");
                Directory.CreateDirectory(config);
                File.WriteAllText(Path.Combine(config, "Settings.xml"), "<Settings><Import><AutoScan>1</AutoScan><ReqPath>" + dir +
                    "</ReqPath><ReportOption>1</ReportOption><OutputFormat>" + outputFormat + "</OutputFormat><EmailSettings>0</EmailSettings>" +
                    "<ExpDateFormat>" + expDateFormat + "</ExpDateFormat><DecimalOption>1</DecimalOption><FirstRowFieldNames>0</FirstRowFieldNames>" +
                    "<TaldeTo_Trans_URL>" + _gateway.BaseUrl + "</TaldeTo_Trans_URL><TaldeTo_Stats_URL>" + _gateway.BaseUrl +
                    "</TaldeTo_Stats_URL></Import></Settings>");
                using (var main = new frmMain(new string[0]))
                {
                    main.Show();
                    MainFormTests.PumpUntil(() => main.Global.Current_Embedded_Form_Name == "FRMLOGIN");
                    main.Global.Login("plain", "Plain#Pass2024", false);
                    MainFormTests.PumpUntil(() => main.Global.Current_Embedded_Form_Name == "FRMIMPORT");
                    var import = Assert.IsType<frmImport>(main.Global.Instantiated_Forms["FRMIMPORT"]);
                    Assert.True(import.btnStopScan.Visible);

                    File.WriteAllText(Path.Combine(dir, name + ".tmp"), content);
                    File.Move(Path.Combine(dir, name + ".tmp"), Path.Combine(dir, name + ".REQ"));
                    MainFormTests.PumpUntil(() => File.Exists(Path.Combine(dir, answerFile)), 30);

                    Assert.False(File.Exists(Path.Combine(dir, name + ".REQ")));
                    Assert.False(File.Exists(Path.Combine(dir, name + ".HLD")));
                    check(dir, import);
                    main.Close();
                }
            });
        }

        private static string Lines(params string[] lines)
        {
            return string.Join("\r\n", lines) + "\r\n";
        }

        [Fact]
        public void Format_L_answers_each_line_after_it_and_the_batch_close_reads_the_gateways_status()
        {
            // ExpDateFormat 1 sends the expiry field as it is.
            Scan("3", "L1", Lines(
                "C1,alice,L001,4111111111111111,1230,15.00,12345,1 Main St,,123",
                "C1,bob,L002,5555555555554444,0120,7.00",
                "C9,alice,L003,4111111111111111,1230,3.00",
                "C1,~2002,L004,5555555555554444,1230,10.00,12345",
                "BT"), "L1.ANS", (dir, import) =>
            {
                string[] ans = File.ReadAllLines(Path.Combine(dir, "L1.ANS"));
                Assert.Equal(10, ans.Length);
                Assert.Equal("C1,alice,L001,4111111111111111,1230,15.00,12345,1 Main St,,123", ans[0]);
                Assert.Matches("^\"\\d{4}-\\d\\d-\\d\\d\",\"\\d\\d:\\d\\d:\\d\\d\",\"Y\\d{6}Y\"$", ans[1]);
                Assert.EndsWith(",\"NEXPIRED_CARDN\"", ans[3]);
                // An unknown transaction code is answered as such, not with the line before's reply.
                Assert.EndsWith(",\"N*UNKNOWN_TRANSTYPE\"", ans[5]);
                // ~2002 names the user's last site: it is switched to and posted.
                Assert.Matches(",\"Y\\d{6}Z\"$", ans[7]);
                Assert.Equal("BT", ans[8]);
                Assert.EndsWith(",\"Y\"", ans[9]);

                string rpt = File.ReadAllText(Path.Combine(dir, "L1.RPT"));
                Assert.Contains("Batch Processing Report for: " + Path.Combine(dir, "L1.HLD"), rpt);
                Assert.Matches(@"\| Y \|BATCH \|          \|\s*[^|]*25[.,]00[^|]*\|.*\|Batch \d+ closed: \d+ transactions, total ", rpt);
                string declined = Regex.Match(rpt, @"\*\* Declined Listing \*\*(.*?)\*\* Approved", RegexOptions.Singleline).Groups[1].Value;
                Assert.Contains("|SALE  |L002      |    7.00|555555XXXXXX4444|0120|", declined);
                Assert.Contains("*UNKNOWN_TRANSTYPE", declined);
                Assert.Matches(@"Approved Sales:\s+2  For: \D*25[.,]00", rpt);
                Assert.Matches(@"Declined Sales:\s+1  For: \D*7[.,]00", rpt);
            }, expDateFormat: "1");
        }

        [Fact]
        public void Format_S_appends_gateid_status_authcode_error_avs_and_cvv2_and_Stop_Scanning_stops_the_timer()
        {
            Scan("4", "S1", Lines(
                "C1,alice,S001,4111111111111111,1230,21.00,12345,,,123",
                "C1,alice,S002,4111111111111111,1230,6.00,,,,12",
                "C1,alice,S005,4111111111111111,,2.00",
                "C1,~2999,S003,4111111111111111,1230,4.00",
                "BT"), "S1.ANS", (dir, import) =>
            {
                // One answer line per request line: the unknown site is answered once, and a sale
                // without an expiry is not sent with the line before's.
                string[] ans = File.ReadAllLines(Path.Combine(dir, "S1.ANS"));
                Assert.Equal(5, ans.Length);
                Assert.Matches("^C1,alice,S001,4111111111111111,1230,21.00,12345,,,123,\"\\d+\",\"Y\",\"\\d{6}\",\"\",\"Z\",\"M\"$", ans[0]);
                Assert.Matches("^C1,alice,S002,4111111111111111,1230,6.00,,,,12,\"\\d+\",\"N\",\"\",\"CVV2_MISMATCH\",\"N\",\"N\"$", ans[1]);
                Assert.Matches("^C1,alice,S005,4111111111111111,,2.00,\"\\d+\",\"N\",\"\",\"INVALID_EXPDATE\",", ans[2]);
                Assert.Equal("C1,~2999,S003,4111111111111111,1230,4.00,\"0\",\"N\",\"\",\"SITE_NOT_FOUND:2999\",\" \",\" \"", ans[3]);
                Assert.Equal("BT,\"0\",\"Y\",\"\",\"\",\"\",\"\"", ans[4]);
                Assert.Contains("Unsupported siteid, line 4, siteid:2999", File.ReadAllText(Path.Combine(dir, "S1.RPT")));

                import.btnStopScan.PerformClick();
                Assert.True(import.btnProcessBatch.Visible);
                File.WriteAllText(Path.Combine(dir, "S2.REQ"), Lines("C1,alice,S004,4111111111111111,1230,1.00"));
                DateTime until = DateTime.Now.AddSeconds(4);
                MainFormTests.PumpUntil(() => DateTime.Now > until);
                Assert.True(File.Exists(Path.Combine(dir, "S2.REQ")));
            });
        }

        [Fact]
        public void Format_E_reads_the_extended_layout_and_answers_with_pipe_separated_fields()
        {
            Func<string, string, string, string, string, string, string> line = (id, site, transtype, amount, card, expyear) =>
                string.Join("|", new[] { id, site, "Ann", "Lee", "1 Main St", "Town", "IL", "12345", "US", "", "", "alice", "E00" + id, "", "",
                    transtype, amount, "", "", "", card, "12", expyear, "", "", "", "", "", "", "", "", "" });
            Scan("6", "E1", Lines(
                line("1", "2001", "C1", "12.34", "4111111111111111", "2030"),
                line("2", "2002", "C3", "5.00", "5555555555554444", "2030"),
                line("3", "2001", "C1", "7.00", "4111111111111111", "2020"),
                line("4", "2999", "C1", "3.00", "4111111111111111", "2030")), "E1.ANS", (dir, import) =>
            {
                string[] ans = File.ReadAllLines(Path.Combine(dir, "E1.ANS"));
                Assert.Equal(4, ans.Length);
                Assert.Matches(@"^1\|\d+\|V\|1111\|Y\|\d{6}\|\|Y\|P\|12\.34\|12\.34\|\|E001\|TKN\d+$", ans[0]);
                Assert.Matches(@"^2\|\d+\|M\|4444\|Y\|\d{6}\|\|Y\|P\|5\.00\|5\.00\|\|E002\|TKN\d+$", ans[1]);
                Assert.Matches(@"^3\|\d+\|V\|1111\|N\|EXPIRED_CARD:YP\|EXPIRED_CARD\|Y\|P\|0\.00\|0\.00\|\|E003\|$", ans[2]);
                Assert.Equal("4|0|||E|*SITE_NOT_FOUND|*SITE_NOT_FOUND||||||E004|", ans[3]);
            });
        }

        [Fact]
        public void Format_X_posts_each_request_of_an_XML_file_and_answers_with_one_reply_each()
        {
            Scan("7", "X1",
                "<requests>" +
                "<request><transtype>SALE</transtype><siteid>2001</siteid><cardnumber>4111111111111111</cardnumber><expmonth>12</expmonth>" +
                "<expyear>30</expyear><amount>12.00</amount><client_transref>X001</client_transref></request>" +
                "<request><transtype>SALE</transtype><siteid>2001</siteid><cardnumber>5555555555554444</cardnumber><expmonth>01</expmonth>" +
                "<expyear>20</expyear><amount>9.00</amount><client_transref>X002</client_transref></request>" +
                "</requests>", "X1.ANS", (dir, import) =>
            {
                var doc = new System.Xml.XmlDocument();
                doc.Load(Path.Combine(dir, "X1.ANS"));
                var replies = doc.SelectNodes("/responses/reply").Cast<System.Xml.XmlNode>().ToArray();
                Assert.Equal(2, replies.Length);
                Assert.Equal("Y", replies[0].SelectSingleNode("datablock/approved").InnerText);
                Assert.Equal("X001", replies[0].SelectSingleNode("datablock/invoiceno").InnerText);
                Assert.Equal("N", replies[1].SelectSingleNode("datablock/approved").InnerText);
                Assert.Equal("Declined: EXPIRED_CARD", replies[1].SelectSingleNode("description").InnerText);

                // A gateway that can't be reached gives an empty reply, which is answered with an error reply.
                cConfiguration.TaldeTo_Trans_URL = "http://127.0.0.1:9";
                File.WriteAllText(Path.Combine(dir, "X2.REQ"), "<requests><request><transtype>SALE</transtype></request></requests>");
                MainFormTests.PumpUntil(() => File.Exists(Path.Combine(dir, "X2.ANS")), 30);
                doc.Load(Path.Combine(dir, "X2.ANS"));
                Assert.Equal("Error", doc.SelectSingleNode("/responses/reply/response").InnerText);
            });
        }
    }
}
