/*
 * Central state and control flow for the main window. It holds the logged-in user's settings, the
 * site list, the drawing brushes and the registry of embeddable forms, and it decides which form
 * fills the main panel. ShowForm embeds a form that was already built. Otherwise it shows the
 * please-wait form while a BackgroundWorker gets the UI thread to build the new one, and
 * show_embedded_form then embeds it; new_Embedded_Form_Name carries the request between these
 * steps. Login checks the credentials with the gateway, copies the reply into UserSettings and
 * cConfiguration, runs the two-factor and password-expiry checks, and then shows the import form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// Each form it builds gets this instance through its constructor, so every form shares the
    /// same state.
    /// </summary>
    public class cGlobal
    {
        public static Boolean AutoLogin = true;
        #region Class Variables
        #region Private Variables
        /// <summary>
        /// ShowForm starts this worker only when it is idle. Both of its handlers read
        /// new_Embedded_Form_Name when they run, not when the request was made.
        /// </summary>
        private BackgroundWorker workerFormBuilder = new BackgroundWorker();
        #endregion
        #region Public Variables
        public bool Offer_Import_Functionality = false;
        #region FormHandling
        /// <summary>
        /// Filled by cCustomize. Activator creates instances by passing this cGlobal as the single
        /// constructor argument.
        /// </summary>
        public Dictionary<string, Type> Available_Forms = new Dictionary<string, Type>();
        /// <summary>
        /// Built forms are cached here and reused. They are added under the upper-cased name, but
        /// ShowForm looks them up by the name exactly as passed, so callers pass upper-case keys.
        /// </summary>
        public Dictionary<string, frmEmbeddableForm> Instantiated_Forms = new Dictionary<string, frmEmbeddableForm>();

        public string FirstForm = "FRMLOGIN";
        public string HomeForm = "FRMHOME";
        public int grid_element_height;
        public int grid_font_height;
        public int grid_font_width;
        public int grid_mode;

        public bool SalesDocumentReloadNeeded;

        public Brush swishGrayBrush;
        public Brush swishBlueBrush;
        public Brush logoBlueBrush;

        #endregion
        public frmMain MainForm;
        public string ProgramName;
        public string ProgramVersion;
        public string ProgramDescription;
        /// <summary>
        /// ShowForm sets this request before either worker handler runs; an empty or null name
        /// becomes "FRMLOGIN".
        /// </summary>
        public string new_Embedded_Form_Name = "";
        /// <summary>
        /// Changes only after OnEmbeddedFormChange accepts a switch, so a refused switch leaves it
        /// unchanged.
        /// </summary>
        public string Current_Embedded_Form_Name = "";
        public string Previous_Embedded_Form_Name = "";
        /// <summary>
        /// Shown on the major-error form only when the missing form is FRMLOGIN.
        /// </summary>
        public string Last_Error_Message = "";
        /// <summary>
        /// Starts at 4; LoadFormLocationAndSize replaces it with cConfiguration.Control_Scale
        /// unless that value is -1.
        /// </summary>
        public int Current_Control_Size = 4;
        public string LastGateID = "";
        public string LastEmailAddress = "";
        public cCustomize Customize;
        #endregion
        public Color swishGray = Color.FromArgb(222, 233, 241);
        public Color swishBlue = Color.FromArgb(226, 241, 252);

        public Color logoBlue = Color.FromArgb(52, 121, 174);

        public cUserSettings UserSettings = new cUserSettings();

        /// <summary>
        /// Keyed by site id and read by Current_Site. It is cleared whenever show_embedded_form
        /// detects a logout or a missing form.
        /// </summary>
        public Dictionary<string, cSite> Sites = new Dictionary<string, cSite>();

        /// <summary>
        /// The site id is read from the main form label's Tag; no Tag, or any failure, including a
        /// Tag that is not a string, gives "".
        /// </summary>
        public string Current_Site_Id
        {
            get
            {
                try
                {
                    return (string)MainForm.lblSiteID.Tag ?? "";
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Returns null when UserSettings is null or the id is not a key. A label with no Tag gives
        /// the id "", so the result is null unless Sites has an entry under "".
        /// </summary>
        public cSite Current_Site
        {
            get
            {
                cSite cs = null;

                if (UserSettings != null)
                {
                    string id = Current_Site_Id;
                    if (Sites.ContainsKey(id))
                    {
                        cs = Sites[id];
                    }
                }

                return cs;
            }
        }

        public TaldeTo.TaldeTo taldeTo;
        public cMagStripeCapture capture;

        public string MagneticStripe;
        #endregion
        #region Initialization Functions
        /// <summary>
        /// Set-up order matters here. The please-wait form and both worker handlers must exist
        /// before any ShowForm call, and cCustomize needs MainForm set because it calls
        /// UpdateTitle.
        /// </summary>
        public cGlobal(frmMain mainform)
        {
            this.MainForm = mainform;

            cUtilities.Load("");

            //Always Keep the Please Wait Form Open
            Instantiated_Forms.Add("FRMPLEASEWAIT", new frmPleaseWait(this));

            this.workerFormBuilder.DoWork += create_new_form;
            this.workerFormBuilder.RunWorkerCompleted += show_embedded_form;

            #region Drawing Tools

            swishGrayBrush = new SolidBrush(swishGray);

            swishBlueBrush = new SolidBrush(swishBlue);

            logoBlueBrush = new SolidBrush(logoBlue);

            #endregion

            // Created after MainForm and the dictionaries are ready, because its constructor fills
            // Available_Forms and updates the title.
            Customize = new cCustomize(this);

            // Each captured swipe is delivered to mag_stripe_captured.
            capture = new cMagStripeCapture(mainform, 5,  mag_stripe_captured);
            

        }
        #endregion
        #region Utilities
        /// <summary>
        /// Announcement takes the message first and the caption second, which is the reverse of
        /// this method's parameters.
        /// </summary>
        public void PopupErrorDialog(string caption, string message)
        {
            
                FlatDialog.Announcement(message, caption);
        }



        public IWebProxy getProxy()
        {
            IWebProxy Proxy = null;
            try
            {
                if (!cConfiguration.proxy_preconfig)
                {
                    if (!string.IsNullOrWhiteSpace(cConfiguration.proxy_ip))
                    {
                        //Create the Proxy From Settings

                        WebProxy useProxy = new WebProxy();

                        if (cConfiguration.proxy_port == 0)
                        {
                            useProxy.Address = new Uri(cConfiguration.proxy_ip);
                        }
                        else
                        {
                            //create the proxy
                            UriBuilder proxyURI = new UriBuilder("http", cConfiguration.proxy_ip, cConfiguration.proxy_port);
                            useProxy.Address = proxyURI.Uri;
                        }


                        //also need username and password
                        if (!string.IsNullOrWhiteSpace(cConfiguration.proxy_username))
                        {

                            //add credentials
                            useProxy.UseDefaultCredentials = false;
                            // A proxy user name switches to these explicit credentials; a blank
                            // one falls back to the logged-on Windows user's credentials.
                            useProxy.Credentials = new NetworkCredential(cConfiguration.proxy_username, cConfiguration.proxy_password);
                        }
                        else
                        {
                            //set to use default credentials
                            useProxy.UseDefaultCredentials = true;
                        }

                        Proxy = useProxy; // cast the proxy back to an iwebproxy
                    }
                    // if no proxy ip is configured, return null
                }
                else //Use the Pre-configured Proxy in the registry
                {
                    Proxy = WebRequest.GetSystemWebProxy();
                }
            }
            catch(Exception ex)
            {
                PopupErrorDialog("Proxy Configuration Error", "An exception occurred while setting up the proxy." + Environment.NewLine + Environment.NewLine + "Exception : " + ex.Message + Environment.NewLine + Environment.NewLine + "Proxy Use Disabled");
                //Reset the Proxy
                Proxy = null;
            }

            return Proxy;
        }
        /// <summary>
        /// Hashes a machine fingerprint together with the user name, so the same user on the same
        /// machine always gets the same string. It both creates the remembered value and checks it.
        /// </summary>
        private string MakeValidSecurity(string username)  //Make the 2Fa Remember Me string that identifies the computer/user combo.
        {
            FingerprintLib.MachineFingerprint fingerprint = new FingerprintLib.MachineFingerprint();

            //fingerprint of the machine combined with the user
            string ValidSecurity = fingerprint.GetFingerprintSha256Hex(username);

            return ValidSecurity;
        }

        private bool IsValidSecurity(string username, string TwoFAConfigString)  //Is the 2Fa Remember Me string valid?
        {
            string PossibleValidSecurity = MakeValidSecurity(username);

            // The comparison ignores case, so a stored digest matches in either letter case.
            if (String.Equals(TwoFAConfigString, PossibleValidSecurity, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
        #region Login Functions
        /// <summary>
        /// Runs the whole login. It asks the gateway for the user's settings and, on success,
        /// stores them. It may skip or require two-factor entry, may force or offer a password
        /// change, and then shows FRMIMPORT. Any refusal along the way calls MainForm.DoLogout. A
        /// failed credential check embeds an error form instead.
        /// </summary>
        public void Login(string username, string password, bool save_credentials = true)
        {
            TaldeTo.Login.GetUserSettingsRequest GetUserSettings_REQUEST = new TaldeTo.Login.GetUserSettingsRequest();
            GetUserSettings_REQUEST.username = username;
            GetUserSettings_REQUEST.password = password;
            // The login client gets both gateway URLs from the current configuration, so FromXML
            // has to run first for saved URLs to take effect.
            TaldeTo.Login TaldeToLogin = new TaldeTo.Login(cConfiguration.TaldeTo_Trans_URL, cConfiguration.TaldeTo_Stats_URL);
            TaldeToLogin.UsePreconfigProxy = cConfiguration.proxy_preconfig;

            IWebProxy Proxy = null;

            //If we're not using the pre-configured proxy, setup the vales from the configuration
            try
            {
                if (!cConfiguration.proxy_preconfig)
                {
                    if (!string.IsNullOrWhiteSpace(cConfiguration.proxy_ip))
                    {
                        //Create the Proxy From Settings

                        WebProxy useProxy = new WebProxy();

                        if (cConfiguration.proxy_port == 0)
                        {
                            useProxy.Address = new Uri(cConfiguration.proxy_ip);
                        }
                        else
                        {
                            //create the proxy
                            UriBuilder proxyURI = new UriBuilder("http", cConfiguration.proxy_ip, cConfiguration.proxy_port);
                            useProxy.Address = proxyURI.Uri;
                        }


                        //also need username and password
                        if (!string.IsNullOrWhiteSpace(cConfiguration.proxy_username))
                        {

                            //add credentials
                            useProxy.UseDefaultCredentials = false;
                            useProxy.Credentials = new NetworkCredential(cConfiguration.proxy_username, cConfiguration.proxy_password);
                        }
                        else
                        {
                            //set to use default credentials
                            useProxy.UseDefaultCredentials = true;
                        }

                        Proxy = useProxy; // cast the proxy back to an iwebproxy
                    }
                    // if no proxy ip is configured, return null
                }
                else //Use the Pre-configured Proxy in the registry
                {
                    Proxy = WebRequest.GetSystemWebProxy();
                }
            }
            catch (Exception ex)
            {
                PopupErrorDialog("Proxy Configuration Error", "An exception occurred while setting up the proxy." + Environment.NewLine + Environment.NewLine + "Exception : " + ex.Message + Environment.NewLine + Environment.NewLine + "Proxy Use Disabled");
                //Reset the Proxy
                Proxy = null;
            }

            TaldeToLogin.Proxy = Proxy;

            TaldeTo.Login.GetUserSettingsReply GetUserSettings_REPLY = TaldeToLogin.GetUserSettings(GetUserSettings_REQUEST);
            // ToUpper makes the check case-insensitive, so "success" and "Success" both pass.
            if (GetUserSettings_REPLY.response.ToUpper() == "SUCCESS")
            {
                
                // The password is held here only in memory; cConfiguration.ToXML never writes it.
                cConfiguration.TaldeTo_Gateway_Username = username;
                cConfiguration.TaldeTo_Gateway_Password = password;
                cConfiguration.TaldeTo_Remember_Credentials = save_credentials;

                garrofen.UserName = username;
                garrofen.Password = password;
                garrofen.ClientID = GetUserSettings_REPLY.usertypeid;

               

                UserSettings.usertype = GetUserSettings_REPLY.usertype;
                UserSettings.usertypeid = GetUserSettings_REPLY.usertypeid;
                UserSettings.allowsale = GetUserSettings_REPLY.allowsale;
                UserSettings.allowauth = GetUserSettings_REPLY.allowauth;
                UserSettings.allowforce = GetUserSettings_REPLY.allowforce;
                UserSettings.allowvoid = GetUserSettings_REPLY.allowvoid;
                UserSettings.allowcredit = GetUserSettings_REPLY.allowcredit;
                UserSettings.seeallsites = GetUserSettings_REPLY.seeallsites;
                UserSettings.defaultsiteid = GetUserSettings_REPLY.defaultsiteid;
                UserSettings.viewotherusers = GetUserSettings_REPLY.viewotherusers;
                UserSettings.export = GetUserSettings_REPLY.export;
                UserSettings.hardware = GetUserSettings_REPLY.hardware;

                // A null or whitespace-only reply is stored as "", so later code does not have to
                // handle null.
                if (!String.IsNullOrWhiteSpace(GetUserSettings_REPLY.cc_email))
                {
                    UserSettings.cc_email = GetUserSettings_REPLY.cc_email;
                }
                else
                {
                    UserSettings.cc_email = "";
                }
                UserSettings.messageline1 = GetUserSettings_REPLY.messageline1;
                UserSettings.messageline2 = GetUserSettings_REPLY.messageline2;
                UserSettings.messageline3 = GetUserSettings_REPLY.messageline3;
                UserSettings.messageline4 = GetUserSettings_REPLY.messageline4;
                UserSettings.messageline5 = GetUserSettings_REPLY.messageline5;
                UserSettings.mobilephone = GetUserSettings_REPLY.mobilephone;
                UserSettings.twofactor = GetUserSettings_REPLY.twofactor;
                UserSettings.passwordresetemail = GetUserSettings_REPLY.passwordresetemail;
                UserSettings.force_reset = GetUserSettings_REPLY.force_reset;

                UserSettings.LastPWChange = GetUserSettings_REPLY.LastPWChange;
                UserSettings.auto_expire = GetUserSettings_REPLY.auto_expire;
                UserSettings.expiredays = GetUserSettings_REPLY.expiredays;




                cUtilities.Log("User settings transferred to global variable");

                //Username & Password Are Good, so Next check for the TwoFactor Settings
                cUserConfiguration ucfg = cUtilities.NewLoadUserConfiguration(username);

                cUtilities.Log("User Configurations loaded from config file");

                // When credentials are remembered, both flags start from the fingerprint check. A
                // match skips the two-factor prompt below.
                bool Is2FaSecurityValid = false;  //check if 2fa is valid.  works for both, as if user chose not to remember, it will be false.
                bool NewSecurityCreated = false;   //will be true if we created a new 2fa configuration (first time login on computer/user combination)
                if (save_credentials)
                {
                    Is2FaSecurityValid = NewSecurityCreated = IsValidSecurity(username, ucfg.TaldeTo_Remember_2FA);
                   
                }
                else //remove any existing security setting
                {
                    // "XXX" is the value written to clear a remembered fingerprint. The check
                    // skips the save when the value is already "XXX" or empty, so the file is not
                    // rewritten on every login.
                    if ((ucfg.TaldeTo_Remember_2FA != "XXX") && (!string.IsNullOrEmpty(ucfg.TaldeTo_Remember_2FA)))
                    {
                        cUtilities.Log("Warning : RememberMe = false.  Clearing Existing 2FA Settings");
                        ucfg.TaldeTo_Remember_2FA = "XXX";
                        cUtilities.NewSaveUserConfiguration(ucfg);
                    }
                }

                // Two-factor runs only when the account requires it and no remembered fingerprint
                // matched.
                if (UserSettings.twofactor && !Is2FaSecurityValid) //if 2-factor enabled and not remembered, request 2FA code and to remember or not
                {
                    // The code needs somewhere to send to, so with neither a phone nor an email
                    // the login is stopped.
                    if (string.IsNullOrEmpty(UserSettings.mobilephone) && string.IsNullOrEmpty(UserSettings.passwordresetemail))
                    {
                        string s =  "Error : No 2FA Phone or Email available";
                        cUtilities.Log(s);
                        FlatDialog.Announcement(s, "Error");
                        MainForm.DoLogout();
                        return;
                    }

                    string msg = "";
                    // A false result means the code was not accepted or was cancelled. The out
                    // NewSecurityCreated replaces the earlier value and decides what gets stored
                    // below.
                    if (!TwoFactorDialogFactory.RequestAndGetTwoFactorAuthCode(username, password, save_credentials, Is2FaSecurityValid, UserSettings.mobilephone, UserSettings.passwordresetemail, 
                        TaldeToLogin, out msg, out NewSecurityCreated))
                    {
                        if (!String.IsNullOrEmpty(msg))
                        {
                            FlatDialog.Announcement(msg, "Error");
                        }

                        MainForm.DoLogout();
                        return;
                    }

                    ucfg.UserName = username;
                   
                    // Stores a fresh fingerprint so the next login on this machine can skip the
                    // prompt; otherwise it stores "" instead of "XXX".
                    if (NewSecurityCreated)
                    {
                        ucfg.TaldeTo_Remember_2FA = MakeValidSecurity(username);
                    }
                    else
                    {
                        ucfg.TaldeTo_Remember_2FA = "";
                    }


                    cUtilities.NewSaveUserConfiguration(ucfg);
                    cUtilities.Save("");
                }
                else
                {
                    cUtilities.Save("");
                }

                // 100 stands for "not close to expiry", so no dialog appears when auto_expire is
                // off or expiredays is 0 or less.
                int days = 100;

                if (UserSettings.auto_expire)
                {
                    if (UserSettings.expiredays > 0)
                    {
                        // Days truncates toward zero, then 1 is added. With a 90-day limit and the
                        // last change 85.5 days ago, 4.5 days remain, giving 4 + 1 = 5, which is
                        // under 7, so a change is offered. With the change 90.5 days ago, -0.5
                        // gives 0 + 1 = 1, so the dialog is shown but not forced. Only from a full
                        // day past the limit, for example -1.5, which gives -1 + 1 = 0, is
                        // force_reset turned on.
                        days = UserSettings.LastPWChange.AddDays(UserSettings.expiredays).Subtract(DateTime.Now).Days + 1;

                        if (days <= 0)
                        {
                            UserSettings.force_reset = true; //password has already expired, so turn on force_reset
                        }
                    }
                }

                if (days < 7 || UserSettings.force_reset)

                {
                    using (frmChangePassword fcp = new frmChangePassword(this, days, UserSettings.force_reset, username, UserSettings.usertype, UserSettings.usertypeid))
                    {
                        DialogResult result = fcp.ShowDialog();
                        // Success needs both the dialog result and the form's own Outcome to
                        // agree; any other combination falls through to the branches below.
                        if (result == DialogResult.OK && fcp.Outcome == frmChangePassword.CloseReasonEx.Ok)
                        {
                            string OldPW = fcp.OldPasswordText;
                            string newPW = fcp.NewPasswordText;

                            cConfiguration.TaldeTo_Gateway_Password = newPW;
                            // Keeps the in-memory configuration and garrofen in step with the new
                            // password.
                            garrofen.Password = password = newPW;
                            FlatDialog.Announcement("Password successfully changed for user: " + username + "\r\n\r\nPlease update any Point-of-Software systems that contain this username/password" );
                        }
                        else if (result == DialogResult.Ignore && fcp.Outcome == frmChangePassword.CloseReasonEx.Skip)
                        {
                            //do nothing: warn if applicable
                        }
                        else //THIS ACTUALLY IS CANCEL : )
                        {
                            MainForm.DoLogout();
                            return;
                        }
                    }

                    
                }

              

                // A successful login goes straight to FRMIMPORT, not to HomeForm. The form that
                // was showing before is recorded first.
                MainForm.OnLogin();
                Previous_Embedded_Form_Name = Current_Embedded_Form_Name;
                ShowForm("FRMIMPORT");
                return;

            }
            else
            {
                // The error form is embedded directly, so it never enters Instantiated_Forms and a
                // new one is made on each failure.
                MainForm.OnLogout();
                frmMajorError fme = new frmMajorError(this);
                fme.lblMessage.Text = "Unable to log into TaldeTo Gateway with the credentials you provided.";
                Embed(fme);
                return;
            }
        }
        #endregion

        #region Update Configurations
        /// <summary>
        /// -1 in a stored value keeps the form's current setting. For example, MainForm_Top = -1
        /// with MainForm_Left = 50 moves only the left edge.
        /// </summary>
        public void LoadFormLocationAndSize()
        {
            Current_Control_Size = cConfiguration.Control_Scale == -1 ? Current_Control_Size : cConfiguration.Control_Scale;
            MainForm.Top = cConfiguration.MainForm_Top == -1 ? MainForm.Top : cConfiguration.MainForm_Top;
            MainForm.Left = cConfiguration.MainForm_Left == -1 ? MainForm.Left : cConfiguration.MainForm_Left;
            MainForm.Height = cConfiguration.MainForm_Height == -1 ? MainForm.Height : cConfiguration.MainForm_Height;
            MainForm.Width = cConfiguration.MainForm_Width == -1 ? MainForm.Width : cConfiguration.MainForm_Width;
        }

        /// <summary>
        /// Saves only when the scale, the geometry or the current site differs from the stored
        /// values, so an unchanged window does not write the file.
        /// </summary>
        public void SaveFormLocationAndSize()
        {
            if (cConfiguration.Control_Scale != Current_Control_Size || 
                cConfiguration.MainForm_Top != MainForm.Top || 
                cConfiguration.MainForm_Left != MainForm.Left || 
                cConfiguration.MainForm_Height != MainForm.Height || 
                cConfiguration.MainForm_Width != MainForm.Width ||
                cConfiguration.TaldeTo_Current_Site_Id != Current_Site_Id)
            {
                cConfiguration.Control_Scale = Current_Control_Size;
                cConfiguration.MainForm_Top = MainForm.Top;
                cConfiguration.MainForm_Left = MainForm.Left;
                cConfiguration.MainForm_Height = MainForm.Height;
                cConfiguration.MainForm_Width = MainForm.Width;
                cConfiguration.TaldeTo_Current_Site_Id = Current_Site_Id;
                cUtilities.Save("");
            }
        }
        #endregion
        #region Form Handling Functions
        /// <summary>
        /// Runs on the worker thread, which hands the building of the form's controls to the UI
        /// thread that shows them.
        /// </summary>
        private void create_new_form(object sender, DoWorkEventArgs e)
        {
            MainForm.Invoke((MethodInvoker)(() =>
            {
                // An unregistered name throws KeyNotFoundException here. Invoke passes it back to
                // the worker, the worker finishes with an error, and show_embedded_form then does
                // not find the name and shows the major-error form.
                frmEmbeddableForm instantiated_form = (frmEmbeddableForm)Activator.CreateInstance(this.Available_Forms[this.new_Embedded_Form_Name], new object[] { this });
                // Swipe watchers are attached once per form, because a built form is cached and
                // never rebuilt.
                capture.Initialize_MagSwipe_Watchers(instantiated_form);
                // The key is stored upper case, which is why lookups elsewhere expect upper-case
                // names.
                this.Instantiated_Forms.Add(this.new_Embedded_Form_Name.ToUpper(), instantiated_form);
            }));
            e.Result = 0;
        }

        /// <summary>
        /// Runs both as the worker's completion handler and directly from ShowForm with null
        /// arguments. Neither argument is read, so the nulls cause no trouble.
        /// </summary>
        private void show_embedded_form(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.Instantiated_Forms.ContainsKey(this.new_Embedded_Form_Name))
            {
                // OnEmbeddedFormChange can refuse the switch. In that case the panel and
                // Current_Embedded_Form_Name stay as they were.
                if (MainForm.OnEmbeddedFormChange(Current_Embedded_Form_Name, new_Embedded_Form_Name))
                {
                    this.Embed(frm: this.Instantiated_Forms[this.new_Embedded_Form_Name]);
                    // Only a move from a real, non-login form to FRMLOGIN counts as a logout.
                    // FRMHOME to FRMLOGIN clears the user state, while the first start, from "" to
                    // FRMLOGIN, does not.
                    if (Current_Embedded_Form_Name != ""
                        && Current_Embedded_Form_Name != "FRMLOGIN"
                        && new_Embedded_Form_Name == "FRMLOGIN")
                    {
                        //we are logging out.  Set Logged Out.
                        MainForm.OnLogout();
                        UserSettings.Clear();
                        Sites.Clear();
                    }
                    this.Current_Embedded_Form_Name = this.new_Embedded_Form_Name;
                }
            }
            else //The requested form doesn't exist
            {
                // A missing form also ends the session, so no user state remains behind the error
                // screen.
                MainForm.OnLogout();
                UserSettings.Clear();
                Sites.Clear();
                frmMajorError fme = new frmMajorError(this);
                if (new_Embedded_Form_Name == "FRMLOGIN" && !String.IsNullOrWhiteSpace(Last_Error_Message))
                {
                    fme.lblMessage.Text = Last_Error_Message;
                }
                else
                {
                    fme.lblMessage.Text = "The embeddable form called \"" + this.new_Embedded_Form_Name + "\" does not exist.";
                }
                Embed(fme);
            }
        }

        /// <summary>
        /// An empty or null name becomes FRMLOGIN. A cached form is shown at once; otherwise the
        /// please-wait form is shown while the worker builds the form.
        /// </summary>
        public void ShowForm(string new_embedded_form_name)
        {
            this.new_Embedded_Form_Name = new_embedded_form_name;
            if (this.new_Embedded_Form_Name == "" || this.new_Embedded_Form_Name is null)
            {
                this.new_Embedded_Form_Name = "FRMLOGIN";
            }
            if (!this.Instantiated_Forms.ContainsKey(this.new_Embedded_Form_Name))
            {
                this.Embed(frm: this.Instantiated_Forms["FRMPLEASEWAIT"]);

                // While a build is running no second run starts. The running build reads whatever
                // name is current when it reaches Invoke.
                if (!this.workerFormBuilder.IsBusy)
                {
                    this.workerFormBuilder.RunWorkerAsync();
                }
            }
            else
            {
                this.show_embedded_form(sender: null, e: null);
            }
        }

        /// <summary>
        /// Turns a form into a child control that fills the workspace panel, replacing whatever was
        /// there.
        /// </summary>
        private void Embed(frmEmbeddableForm frm)
        {
            // A Form has to stop being top-level before it can be added to another control's
            // Controls collection; otherwise WinForms throws.
            frm.TopLevel = false;
            frm.FormBorderStyle = FormBorderStyle.None;
            frm.Text = "";
            frm.ShowIcon = false;
            frm.MaximizeBox = false;
            frm.MinimizeBox = false;
            frm.ControlBox = false;
            frm.Dock = DockStyle.Fill;
            frm.Visible = true;

            // Controls.Clear only removes the previous form and does not dispose it, so the cached
            // forms stay usable for later ShowForm calls.
            MainForm.pnlWorkspace.Controls.Clear();
            MainForm.pnlWorkspace.Controls.Add(frm);

            // The menu is hidden for the wait, error and login screens. The choice depends on
            // whether the form's Name contains PLEASE, ERROR or LOGIN, so renaming a form changes
            // whether the menu shows.
            if (frm.Name.ToUpper().Contains("PLEASE") || frm.Name.ToUpper().Contains("ERROR") || frm.Name.ToUpper().Contains("LOGIN"))
            {
                MainForm.pnlMenu.Visible = false;

            }
            else
            {
                MainForm.pnlMenu.Visible = true;
            }


            // Controls are sized after the form is in the panel and docked, so they size against
            // the panel; OnEmbed runs last.
            frm.Resize_Form_Controls();

            frm.OnEmbed();
        }
        #endregion

        public void mag_stripe_captured(MagStripeCaptured evt)
        {


            // Swipes that are empty or only whitespace are ignored and leave MagneticStripe
            // unchanged.
            if (evt.MagStripe.Trim().Length > 0)
            {
                // The full trimmed swipe is kept here, and only the displayed copy is masked. For
                // example, the digits 1234567890 show as XXXXXX7890.
                MagneticStripe = evt.MagStripe.Trim();
                // Only the last four digits of each run of digits are shown, so the card number
                // and the rest of the track are not put on the screen.
                MessageBox.Show(System.Text.RegularExpressions.Regex.Replace(MagneticStripe, @"\d(?=\d{4})", "X"));
            }
        }



    }
}
