/*
 * Drives frmMain through login, two-factor codes, password changes, site choice, options, about,
 * home, logout, card-swipe capture and window placement. Every test runs its body through
 * MainFormTests.RunOnUiThread, so it gets the shared UI thread and a fresh config folder. Start
 * writes a Settings.xml that points both gateway URLs at the fixture's BaseUrl, builds the window
 * and pumps messages until the login screen is embedded. ShowsUp and LogIn then wait the same way
 * for later screens. A modal dialog blocks the test's own code, so WhenShown arms a timer before
 * the call that opens one, and the timer drives the dialog from inside its loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static LorviRen.Tests.MainFormTests;

namespace LorviRen.Tests
{
    // The program's settings (cConfiguration, garrofen) are static and its folder is an environment
    // variable, so these run alone.
    [CollectionDefinition("LorviRen program", DisableParallelization = true)]
    public class ProgramCollection { }

    // L2-L5 and L9-L12: login, two-factor, password change, sites, options, screens, card swipe and
    // window, through frmMain as Program builds it, against the gateway stand-in. Needs a display.
    [Collection("LorviRen program")]
    public class ProgramJobsTests : IClassFixture<GatewayFixture>
    {
        /// <summary>
        /// Created by xunit once for this class and shared by its tests; its BaseUrl goes into
        /// every settings file, and WaitForLine reads back what it logs, such as the two-factor
        /// codes.
        /// </summary>
        private readonly GatewayFixture gw;
        public ProgramJobsTests(GatewayFixture gw) { this.gw = gw; }

        #region Helpers
        /// <summary>
        /// Read from XDG_CONFIG_HOME on each use, which RunOnUiThread points at a new temporary
        /// folder before each body, so each test reads and writes only its own file; outside such a
        /// body the variable may be unset.
        /// </summary>
        private static string SettingsFile =>
            Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "LorviRen", "Settings.xml");

        /// <summary>Writes the settings file (gateway URLs at the stand-in) unless keep, then starts as Program does.</summary>
        private frmMain Start(string form = "", bool keep = false)
        {
            // With keep the file saved by an earlier window in the same test is read as it stands,
            // so what that window remembered (user name, window place) is what the new one starts
            // from.
            if (!keep)
            {
                // The LorviRen folder does not exist in a new config folder, and WriteAllText
                // would fail without it.
                Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
                // form is raw XML put inside the Form element, e.g. "<Top>40</Top>…" gives the
                // window place read at start; both URLs lead every gateway call the program makes
                // to the fixture.
                File.WriteAllText(SettingsFile, "<Settings><Form>" + form + "</Form><Import><TaldeTo_Trans_URL>" + gw.BaseUrl +
                    "</TaldeTo_Trans_URL><TaldeTo_Stats_URL>" + gw.BaseUrl + "</TaldeTo_Stats_URL></Import></Settings>");
            }
            var main = new frmMain(new string[0]);
            main.Show();
            // Pumps for up to the default 20 seconds while the screens are built in the
            // background; it asserts nothing, so a start that never reaches the login screen is
            // caught by the caller's own checks.
            PumpUntil(() => main.Global.Current_Embedded_Form_Name == "FRMLOGIN");
            return main;
        }

        /// <summary>
        /// Waits for form, then asserts, so a timeout fails with the name of the screen that is
        /// showing instead of hanging.
        /// </summary>
        private static void ShowsUp(frmMain main, string form)
        {
            PumpUntil(() => main.Global.Current_Embedded_Form_Name == form);
            Assert.Equal(form, main.Global.Current_Embedded_Form_Name);
        }

        /// <summary>
        /// For credentials expected to pass: a finished login lands on the import screen, so
        /// reaching FRMIMPORT is the proof; remember is off unless asked.
        /// </summary>
        private static void LogIn(frmMain main, string user, string password, bool remember = false)
        {
            main.Global.Login(user, password, remember);
            ShowsUp(main, "FRMIMPORT");
        }

        /// <summary>
        /// Reads an instance field by name, public or not; a wrong name makes GetField return null
        /// and so throws NullReferenceException, and a wrong T throws InvalidCastException.
        /// </summary>
        private static T Get<T>(object o, string field) =>
            (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);

        /// <summary>
        /// Invokes an instance method by name with args as given; an exception thrown inside it
        /// arrives wrapped in TargetInvocationException.
        /// </summary>
        private static void Call(object o, string method, params object[] args) =>
            o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);

        /// <summary>
        /// Once a visible open form matches (a modal dialog, whose loop keeps the timer going), runs act on it.
        /// </summary>
        private static void WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            // A WinForms timer ticks only while a message loop runs on this thread, here the modal
            // dialog's own loop or PumpUntil and DoEvents; it checks every 50 ms.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only visible forms count, so a dialog that is created but not shown yet is
                // picked up on a later tick.
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && match(x));
                if (f == null) return;
                // Stopped and disposed before act, because act may open another modal dialog whose
                // loop would keep ticking this timer; so act runs at most once.
                timer.Stop();
                timer.Dispose();
                act(f);
            };
            timer.Start();
        }

        /// <summary>Closes the next FlatDialog announcement and gives back its text.</summary>
        private static Func<string> Announcement()
        {
            // Stays null until the announcement has been seen and closed; the returned function
            // reads it late, so callers call it after the action that shows the dialog has
            // returned.
            string text = null;
            WhenShown(f => f.GetType().Name == "frmAnnouncement", f =>
            {
                // All labels are joined with spaces, which is why callers check the text with
                // Contains rather than Equal.
                text = string.Join(" ", f.Controls.OfType<Label>().Select(l => l.Text));
                // Setting DialogResult on a modal form ends its ShowDialog, letting the code that
                // opened it go on.
                f.DialogResult = DialogResult.OK;
            });
            return () => text;
        }

        private static ContextMenuStrip Sites(frmMain main) => Get<ContextMenuStrip>(main, "mnuSites");
        #endregion

        [Fact]
        public void Login_good_user_remembered_refused_password_and_sites()
        {
            RunOnUiThread(() =>
            {
                using (var main = Start())
                {
                    Assert.Null(main.Global.Current_Site);    // no site chosen yet
                    // A wrong password with remember set: Login returns with frmMajorError
                    // embedded as the only workspace control, not as a dialog.
                    main.Global.Login("plain", "Not#ThePass2024", true);
                    var error = Assert.IsType<frmMajorError>(main.pnlWorkspace.Controls[0]);
                    Assert.Equal("Unable to log into TaldeTo Gateway with the credentials you provided.", error.lblMessage.Text);

                    // The same window takes a second attempt after the refused one; the first of
                    // the user's sites is chosen at once.
                    LogIn(main, "plain", "Plain#Pass2024", true);
                    Assert.Equal("1001", main.Global.UserSettings.usertypeid);
                    Assert.True(main.pnlMenu.Visible);
                    Assert.Equal(new[] { "Harbor Main Street", "Harbor Warehouse" }, Sites(main).Items.Cast<ToolStripItem>().Select(i => i.Text));
                    Assert.Equal("Harbor Main Street", main.lblSiteID.Text);
                    // SiteID and PriceID are static, so later tests in the collection see whatever
                    // the last login set; hence the collection runs alone.
                    Assert.Equal(new[] { "2001", "3001" }, new[] { garrofen.SiteID, garrofen.PriceID });

                    // Choosing the second item switches the label, both static IDs and
                    // Current_Site together.
                    Sites(main).Items[1].PerformClick();
                    Assert.Equal("Harbor Warehouse", main.lblSiteID.Text);
                    Assert.Equal(new[] { "2002", "3002", "2002" }, new[] { garrofen.SiteID, garrofen.PriceID, main.Global.Current_Site.siteid.ToString() });

                    // remember was set, so the name is saved, but only encrypted: neither the
                    // password nor the name between tags is in the file, and decrypting the
                    // Username element gives it back.
                    string xml = File.ReadAllText(SettingsFile);
                    Assert.DoesNotContain("Plain#Pass2024", xml);
                    Assert.DoesNotContain(">plain<", xml);
                    Assert.Equal("plain", cUtilities.Decrypt(cUtilities.XMLExtract(xml, "Username", "")));
                    main.Close();
                }
                // Started again from the same file, the login screen fills in the remembered name
                // but never a password.
                using (var main = Start(keep: true))
                {
                    var login = (frmLogin)main.Global.Instantiated_Forms["FRMLOGIN"];
                    Assert.Equal("plain", login.txtUsername.Text);
                    Assert.Equal("", login.txtPassword.Text);

                    // Held to its default site, a user sees only that one.
                    LogIn(main, "onesite", "OneSite#Pass2024");
                    Assert.Equal(new[] { "Harbor Warehouse" }, Sites(main).Items.Cast<ToolStripItem>().Select(i => i.Text));
                    Assert.Equal("2002", garrofen.SiteID);
                    main.Close();
                }
            });
        }

        [Fact]
        public void Two_factor_wrong_code_stops_and_a_remembered_computer_skips_the_code()
        {
            RunOnUiThread(() =>
            {
                using (var main = Start())
                {
                    // Set by the timer callback while Login is still blocked in the dialog, and
                    // read only after Login returns.
                    Func<string> message = null;
                    // Armed before Login, because Login shows frmTwoFactor modally and does not
                    // return until it is closed.
                    WhenShown(f => f is frmTwoFactor, f =>
                    {
                        var tf = (frmTwoFactor)f;
                        Assert.True(tf.rbPhone.Enabled && tf.rbEmail.Enabled);
                        tf.rbEmail.Checked = true;
                        tf.btnSend.PerformClick();
                        // Blocks until the fixture logs the code line for twofa; asking by email
                        // sends it to the user's address.
                        Assert.Contains("twofa@harbor.example", gw.WaitForLine("2FA code for twofa: "));
                        tf.txtCode.Text = "000000";
                        // Armed before OK so the "Invalid code." announcement that OK opens is
                        // closed and its text kept.
                        message = Announcement();
                        tf.btnOK.PerformClick();
                    });
                    main.Global.Login("twofa", "TwoFa#Pass2024", true);
                    Assert.Contains("Invalid code.", message());
                    // A wrong code ends the login: back on the login screen with no sites loaded.
                    ShowsUp(main, "FRMLOGIN");
                    Assert.Empty(main.Global.Sites);

                    WhenShown(f => f is frmTwoFactor, f =>
                    {
                        var tf = (frmTwoFactor)f;
                        tf.btnSend.PerformClick();
                        string line = gw.WaitForLine("2FA code for twofa: ");
                        Assert.Contains("2175550142", line);
                        // The code is the first word after the first colon of the logged line,
                        // e.g. "…twofa: 123456 …" gives "123456".
                        tf.txtCode.Text = line.Split(':')[1].Trim().Split(' ')[0];
                        // Asks to remember this computer, so the user's configuration keeps a
                        // fingerprint that later logins compare.
                        tf.chkRemember.Checked = true;
                        tf.btnOK.PerformClick();
                    });
                    LogIn(main, "twofa", "TwoFa#Pass2024", true);
                    // The saved value is this machine's SHA-256 fingerprint hex for the user name.
                    string fingerprint = new FingerprintLib.MachineFingerprint().GetFingerprintSha256Hex("twofa");
                    Assert.Equal(fingerprint, cUtilities.NewLoadUserConfiguration("twofa").TaldeTo_Remember_2FA);

                    main.DoLogout();
                    bool asked = false;
                    // Would set asked if the dialog came up; the pumping in LogIn and the DoEvents
                    // after it give the timer the chance to fire.
                    WhenShown(f => f is frmTwoFactor, f => { asked = true; f.Close(); });
                    LogIn(main, "twofa", "TwoFa#Pass2024", true);
                    Application.DoEvents();
                    Assert.False(asked);
                    main.Close();
                }
            });
        }

        [Fact]
        public void Password_expiry_forced_reset_and_Options_change_password()
        {
            RunOnUiThread(() =>
            {
                using (var main = Start())
                {
                    // A forced reset offers only OK; closing the dialog otherwise logs out.
                    WhenShown(f => f is frmChangePassword, f =>
                    {
                        // btnOK, btnSkip and btnCancel are private, hence Get.
                        Assert.True(Get<Button>(f, "btnOK").Visible);
                        Assert.False(Get<Button>(f, "btnSkip").Visible || Get<Button>(f, "btnCancel").Visible);
                        f.Close();
                    });
                    // Login returns only after the dialog has been closed without a new password.
                    main.Global.Login("resetme", "Reset#Pass2024");
                    ShowsUp(main, "FRMLOGIN");
                    // The logout left no user type behind.
                    Assert.Equal("", main.Global.UserSettings.usertypeid);

                    // Three days left: Skip is offered; a new password against the rules shows its message.
                    string ruleError = null;
                    // Filled by the timer callback and called after the login returns.
                    Func<string> done = null;
                    WhenShown(f => f is frmChangePassword, f =>
                    {
                        Assert.True(Get<Button>(f, "btnSkip").Visible);
                        Get<TextBox>(f, "txtOld").Text = "Expire#Pass2024";
                        // "short#1A" has 8 characters, fewer than the 12 the rule asks for, so OK
                        // keeps the dialog open and puts the rule in lblError.
                        Get<TextBox>(f, "txtNew").Text = Get<TextBox>(f, "txtConfirm").Text = "short#1A";
                        Get<Button>(f, "btnOK").PerformClick();
                        ruleError = Get<Label>(f, "lblError").Text;
                        // A password that meets the rule: OK closes the dialog and shows the
                        // success announcement.
                        Get<TextBox>(f, "txtNew").Text = Get<TextBox>(f, "txtConfirm").Text = "Renewed#Pass2025";
                        done = Announcement();
                        Get<Button>(f, "btnOK").PerformClick();
                    });
                    LogIn(main, "expiring", "Expire#Pass2024");
                    Assert.Equal("Please enter at least 12 letters, numbers, and special characters for your password.", ruleError);
                    Assert.Contains("Password successfully changed for user: expiring", done());
                    // The saved password follows the change, so the next gateway calls use it.
                    Assert.Equal("Renewed#Pass2025", garrofen.Password);

                    main.DoLogout();
                    // Logging in with the new password proves the gateway took the change.
                    LogIn(main, "expiring", "Renewed#Pass2025");

                    // Options -> Change Password, after login.
                    WhenShown(f => f is frmChangePassword, f =>
                    {
                        Get<TextBox>(f, "txtOld").Text = "Renewed#Pass2025";
                        Get<TextBox>(f, "txtNew").Text = Get<TextBox>(f, "txtConfirm").Text = "Again#Pass20256";
                        done = Announcement();
                        Get<Button>(f, "btnOK").PerformClick();
                    });
                    // The menu item opens the same dialog modally; PerformClick returns once the
                    // timer callback has finished with it.
                    Get<ToolStripMenuItem>(main, "changePasswordToolStripMenuItem").PerformClick();
                    Assert.NotNull(done());
                    Assert.Equal("Again#Pass20256", garrofen.Password);
                    main.DoLogout();
                    // The second change is checked the same way, by a fresh login.
                    LogIn(main, "expiring", "Again#Pass20256");
                    main.Close();
                }
            });
        }

        [Fact]
        public void Options_about_home_and_logout()
        {
            RunOnUiThread(() =>
            {
                // Without a trailing slash the path is saved and read back character for
                // character.
                string reqPath = Path.GetTempPath().TrimEnd('/');
                using (var main = Start())
                {
                    LogIn(main, "cafe", "Cafe#Pass20245");
                    // A user without a default site gets "None" first, which sends site 0.
                    Assert.Equal("None", Sites(main).Items[0].Text);
                    // Site 0 and price 0 are what the static IDs hold for "None".
                    Assert.Equal(new[] { "None", "0", "0" }, new[] { main.lblSiteID.Text, garrofen.SiteID, garrofen.PriceID });

                    // Options is an embedded screen, not a dialog, so it is found through
                    // Instantiated_Forms and Save returns to the import screen.
                    Get<ToolStripMenuItem>(main, "optionsToolStripMenuItem").PerformClick();
                    ShowsUp(main, "FRMDLGOPTIONS");
                    var options = (frmDlgOptions)main.Global.Instantiated_Forms["FRMDLGOPTIONS"];
                    options.cboOutputFormat.SelectedIndex = 6;   // E
                    options.txtReqPath.Text = reqPath;
                    options.chkFirstRowFieldNames.Checked = true;
                    options.btnSave.PerformClick();
                    ShowsUp(main, "FRMIMPORT");

                    Get<ToolStripMenuItem>(main, "aboutToolStripMenuItem").PerformClick();
                    ShowsUp(main, "FRMABOUT");
                    var about = main.Global.Instantiated_Forms["FRMABOUT"];
                    // The About screen shows the program's name and the same version string Global
                    // reports.
                    Assert.Equal(new[] { "LorviRen", main.Global.ProgramVersion }, new[] { Get<Label>(about, "lblTitle").Text, Get<Label>(about, "lblVersion").Text });
                    Assert.NotEqual("", main.Global.ProgramVersion);
                    Get<Button>(about, "btnContinue").PerformClick();
                    ShowsUp(main, "FRMIMPORT");

                    // picIcon_DoubleClick is a private handler, invoked with the window as sender;
                    // it leads to the home screen.
                    Call(main, "picIcon_DoubleClick", main, EventArgs.Empty);
                    ShowsUp(main, "FRMHOME");

                    Get<Button>(main, "btnLogout").PerformClick();
                    ShowsUp(main, "FRMLOGIN");
                    // Logout clears the user type, the sites and the site menu, and hides the menu
                    // line and site label.
                    Assert.Equal("", main.Global.UserSettings.usertypeid);
                    Assert.Empty(main.Global.Sites);
                    Assert.Empty(Sites(main).Items);
                    Assert.False(main.pnlMenu.Visible || main.lblSiteID.Visible);
                    main.Close();
                }

                // Read back at the next start.
                cConfiguration.Clear();
                cUtilities.Load("");
                // The check box is saved as "1", and the gateway URL written by Start survives the
                // Options save.
                Assert.Equal(new[] { "6", reqPath, "1", gw.BaseUrl }, new[] { cConfiguration.OutputFormat, cConfiguration.ReqPath, cConfiguration.FirstRowFieldNames, cConfiguration.TaldeTo_Trans_URL });
            });
        }

        [Fact]
        public void A_card_swipe_typed_into_a_screen_is_caught_and_shown()
        {
            RunOnUiThread(() =>
            {
                using (var main = Start())
                {
                    var login = (frmLogin)main.Global.Instantiated_Forms["FRMLOGIN"];
                    login.txtUsername.Text = "";
                    login.ActiveControl = login.txtUsername;
                    // Each character goes to the form's protected OnKeyPress as if typed, with no
                    // real keyboard.
                    Action<string> type = s => { foreach (char c in s) Call(login, "OnKeyPress", new KeyPressEventArgs(c)); };

                    string shown = null;
                    // The box's type is matched by name and every private string field is
                    // collected, so the shown text is found wherever the box keeps it.
                    WhenShown(f => f.GetType().Name.Contains("MessageBox"), f =>
                    {
                        shown = string.Join("|", f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Select(x => x.GetValue(f)).OfType<string>());
                        f.Close();
                    });
                    const string swipe = "%B4111111111111111^DOE/JOHN^2812101000000000?";
                    type(swipe);
                    // The whole swipe, from "%B" to "?", is held as MagneticStripe and none of it
                    // reaches the text box.
                    Assert.Equal(swipe, main.Global.MagneticStripe);
                    // The box may appear after type returns, so messages are pumped for up to 5
                    // seconds.
                    PumpUntil(() => shown != null, 5);
                    // The box shows the swipe with the card number masked.
                    Assert.Contains("%BXXXXXXXXXXXX1111^DOE/JOHN^", shown);
                    Assert.DoesNotContain("4111111111111111", shown);
                    // Every character of the swipe was kept from the field that had focus.
                    Assert.Equal("", login.txtUsername.Text);

                    // "%" and anything but "B" is not a swipe: the keys go where they were typed.
                    type("%A");
                    Assert.Equal("%A", login.txtUsername.Text);

                    // A "%B" ended by Enter is given back before Enter acts, as the message loop offers the key down.
                    type("%B");
                    // A key-down message for Enter addressed to the user name box, handed to the
                    // capture's message filter just as the message loop would.
                    var enter = Message.Create(login.txtUsername.Handle, 0x100, (IntPtr)Keys.Enter, IntPtr.Zero);
                    // false means the filter lets Enter go on, after putting the held "%B" into
                    // the box, which already held "%A".
                    Assert.False(((IMessageFilter)main.Global.capture).PreFilterMessage(ref enter));
                    Assert.Equal("%A%B", login.txtUsername.Text);
                    main.Close();
                }
            });
        }

        [Fact]
        public void Window_place_restored_and_saved_and_menu_line_scales_with_width()
        {
            RunOnUiThread(() =>
            {
                // The saved window place is applied when the window opens.
                using (var main = Start("<Top>40</Top><Left>50</Left><Height>450</Height><Width>600</Width>"))
                {
                    Assert.Equal(new[] { 40, 50, 450, 600 }, new[] { main.Top, main.Left, main.Height, main.Width });

                    // The menu line is laid out while it shows, after login.
                    LogIn(main, "plain", "Plain#Pass2024");
                    var options = Get<Button>(main, "btnOptions");
                    // Lowered so the window may be made 150 pixels wide.
                    main.MinimumSize = new System.Drawing.Size(1, 1);
                    main.Width = 150;
                    PumpUntil(() => main.pnlMenu.Width < 150, 5);
                    // On a narrow menu line the Options button loses its text.
                    Assert.Equal("", options.Text);
                    main.Width = 700;
                    PumpUntil(() => main.pnlMenu.Width > 600, 5);
                    // Wide again, the text and its "&" access key come back.
                    Assert.Equal("&Options", options.Text);

                    main.Close();
                }
                string xml = File.ReadAllText(SettingsFile);
                // Closing saves the last place: the first three values are as started and the
                // width is the last one set.
                Assert.Equal(new[] { "40", "50", "450", "700" }, new[] { "Top", "Left", "Height", "Width" }.Select(n => cUtilities.XMLExtract(xml, n, "")));
            });
        }
    }
}
