/*
 * Hosts the main window: a custom title strip, a menu line with Options and Logout buttons, a site
 * picker, and a workspace panel where cGlobal shows other forms by name. The constructor creates
 * the shared cGlobal. The first activation restores the saved window geometry and shows the first
 * form, and closing saves the geometry again. OnLogin opens the menu line and fills the site menu
 * from a gateway call. It then selects a site by clicking one of the generated items, which fills
 * Global.Sites and the garrofen lists that the site handlers read. Scale_Menu_Line runs after
 * login, on every resize and on the maximize toggle, and decides whether buttons and menu items
 * show text or icons only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TaldeTo;
using System.Net;
using System.Reflection;
using static LorviRen.cUtilities;

namespace LorviRen
{
    [DesignerCategory("form")]
    public partial class frmMain : WhiteMetroForm
    {
        /// <summary>
        /// Created in the constructor with this form. Login state, user settings, the site
        /// dictionary and every navigation call go through it.
        /// </summary>
        public cGlobal Global;

        /// <summary>
        /// Keyed by each item's position in mnuMain.Items (0, 1, 2…). It is filled only on the
        /// first Scale_Menu_Line call, so it describes the items present then. Scale_Menu_Line
        /// looks up menu_widths[x] for every current item.
        /// </summary>
        Dictionary<int, cMenuWidth> menu_widths;




        /// <summary>
        /// InitializeComponent must run first so the controls exist before cGlobal receives this
        /// form and before the title controls are passed to Form_Movement_Handle.
        /// </summary>
        public frmMain(string[] args)
        {
            InitializeComponent();
            Global = new cGlobal(this);

            HideTitle = true;

            Form_Movement_Handle(pnlTitle);
            Form_Movement_Handle(pnlHeader);
            Form_Movement_Handle(picIcon);
            Form_Movement_Handle(lblProgramTitle);
            Form_Movement_Handle(lblProgramVersion);
            Form_Movement_Handle(pnlSwish);
            // Shrinks the menu line to a thin strip until OnLogin sets it back to 33.
            pnlMenu.Height = 3;
        }



        /// <summary>
        /// Activated fires each time the window gains focus. FirstRun keeps the geometry restore
        /// and the first form display to a single run.
        /// </summary>
        private void frmMain_Activated(object sender, EventArgs e)
        {
            if (FirstRun)
            {

                Global.LoadFormLocationAndSize();

                Global.ShowForm(Global.FirstForm);
                FirstRun = false;
            }
        }

        /// <summary>
        /// Runs on every close, so the next start's first activation can restore the last position
        /// and size.
        /// </summary>
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            Global.SaveFormLocationAndSize();
            return;
        }

        /// <summary>
        /// mnuMain starts hidden in the designer, so login is what reveals it. If Load_Sites_Menu
        /// rethrows a gateway failure, the exception leaves this method and the menu line is not
        /// rescaled.
        /// </summary>
        public void OnLogin()
        {
            pnlMenu.Height = 33;
            mnuMain.Visible = true;
            btnOptions.Visible = true;

            if (Global != null)
            {

                if (Global.UserSettings != null)
                {
                    Load_Sites_Menu(Global.UserSettings.defaultsiteid.ToString());

                }
                else
                {
                    Load_Sites_Menu();
                }

            }


            //Scale the applicaton menu to its size.
            Scale_Menu_Line();
        }


        /// <summary>
        /// Returns true for every pair of names; neither argument is read.
        /// </summary>
        public bool OnEmbeddedFormChange(string current_embedded_form, string new_embedded_form)
        {
            return true;
        }

        /// <summary>
        /// Reverses the visible parts of OnLogin and empties the site menu. The site labels are
        /// hidden separately by DoLogout.
        /// </summary>
        public void OnLogout()
        {
            pnlMenu.Height = 3;
            mnuSites.Items.Clear();
            mnuMain.Visible = btnOptions.Visible = false;
        }

        /// <summary>
        /// Clears the UI first, then the user settings and the site dictionary, then shows the
        /// login form, so that form starts with no sites or settings left over.
        /// </summary>
        public void DoLogout()
        {
            OnLogout();

            Global.UserSettings.Clear();
            Global.Sites.Clear();
            lblSiteID.Visible = false;
            lblSiteID2.Visible = false;
            cUtilities.Load("");

            Global.ShowForm("FRMLOGIN");
        }



        #region Buttons

        private void btnMinimize_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Toggles between maximized and normal and swaps the button image to match. The three
        /// caption buttons sit 6 pixels lower when maximized and return to the top edge otherwise.
        /// Scale_Menu_Line runs after WindowState changes so it reads the new menu panel width.
        /// </summary>
        private void btnMaximize_Click(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Maximized)
            {
                this.WindowState = FormWindowState.Normal;
                Scale_Menu_Line();
                btnMaximize.Image = Properties.Resources.maximize1;
                btnMinimize.Top = 0;
                btnMaximize.Top = 0;
                btnExit.Top = 0;
            }
            else
            {
                this.WindowState = FormWindowState.Maximized;
                btnMaximize.Image = Properties.Resources.normal;
                Scale_Menu_Line();
                btnMinimize.Top = 6;
                btnMaximize.Top = 6;
                btnExit.Top = 6;
            }
        }

        /// <summary>
        /// Ends the message loop for the whole application, not just this window.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        #endregion Buttons


        /// <summary>
        /// Reads ProductName and ProductVersion from the executing assembly's file version data. A
        /// missing value stays null in g but is shown as an empty label.
        /// </summary>
        public void UpdateTitle(cGlobal g)
        {
            g.ProgramName = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductName;
            g.ProgramVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
            lblProgramTitle.Text = g.ProgramName ?? "";
            lblProgramVersion.Text = g.ProgramVersion ?? "";
        }

        /// <summary>
        /// The cast throws InvalidCastException if the sender is not a ToolStripItem.
        /// </summary>
        private void JumpToPage(object sender, EventArgs e)
        {
            var current_menu_item = (ToolStripItem)sender;


        }

        /// <summary>
        /// Compares the whole form width, for example 500 against a minimum of 400 gives
        /// ImageAndText, and 399 gives Image.
        /// </summary>
        private ToolStripItemDisplayStyle SetMenuMode(int minimum_width)
        {
            if (this.Width >= minimum_width)
                return ToolStripItemDisplayStyle.ImageAndText;
            else return ToolStripItemDisplayStyle.Image;

        }



        /// <summary>
        /// Above 560 pixels wide the background image and version label are shown, and at or below
        /// 560 both are dropped. Above 300 the title labels use their designer positions (3 and
        /// 35); otherwise both move down 12 pixels.
        /// </summary>
        private void frmMain_Resize(object sender, EventArgs e)
        {
            if (this.Width > 560)
            {
                pnlSwish.BackgroundImage = Properties.Resources.swish;
                lblProgramVersion.Visible = true;
            }
            else
            {
                pnlSwish.BackgroundImage = null;
                lblProgramVersion.Visible = false;
            }


            if (this.Width > 300)
            {
                lblProgramTitle.Top = 3;
                lblProgramVersion.Top = 35;
            }
            else
            {
                lblProgramTitle.Top = 15;
                lblProgramVersion.Top = 47;
            }

            Scale_Menu_Line();
        }

        /// <summary>
        /// Measures each item by switching it to icon-only and then to icon-and-text and reading
        /// Width each time, leaving every item in ImageAndText. The foreach cast needs every
        /// mnuMain item to be a ToolStripMenuItem.
        /// </summary>
        private void Calculate_Menu_Widths()
        {
            menu_widths = new Dictionary<int, cMenuWidth>();

            int count = 0;
            foreach (ToolStripMenuItem mnu in mnuMain.Items)
            {
                mnu.DisplayStyle = ToolStripItemDisplayStyle.Image;

                int iconic_width = mnu.Width;

                mnu.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;

                int textual_width = mnu.Width;

                var mw = new cMenuWidth(iconic_width, textual_width);

                menu_widths.Add(count, mw);

                count++;
            }
        }

        /// <summary>
        /// 166 = 3 margin + 80 Options + 80 Logout + 3. Scale_Menu_Line uses the same 166 as the
        /// text-mode button allowance.
        /// </summary>
        private void Big_Buttons()
        {
            pnlSites.Width = 166;
            btnOptions.Width = 80;
            btnLogout.Left = 83;
            btnLogout.Width = 80;

            //can only show "Options" at this presently high level of wideness.
            btnOptions.Text = "&Options";
            btnLogout.Text = "Logout";

        }


        /// <summary>
        /// Icon-only layout: two 25-pixel buttons with Logout at 28, giving a 56-pixel panel, which
        /// is the allowance Scale_Menu_Line reserves in this mode.
        /// </summary>
        private void Small_Buttons()
        {

            btnOptions.Text = "";
            btnLogout.Text = "";

            btnOptions.Width = 25;
            btnLogout.Left = 28;
            btnLogout.Width = 25;
            pnlSites.Width = 56;

        }


        /// <summary>
        /// Sums the widths currently chosen per item, for example proposed widths 70 and 40 give
        /// 110.
        /// </summary>
        private int Proposed_Menu_Width()
        {
            int width = 0;

            foreach (var mw in menu_widths.Values)
            {
                width += mw.Proposed_Width;

            }

            return width;

        }

        /// <summary>
        /// pnlMenu docks to the top, so its width follows the window's client width. Each call
        /// first resets every proposal to the text width, so an earlier narrowing does not carry
        /// over.
        /// </summary>
        private void Scale_Menu_Line()
        {
            int frame_width = pnlMenu.Width;


            if (menu_widths == null)
            {
                Calculate_Menu_Widths();
            }

            //Try the maximum width.
            int textual_width = 0;
            foreach (var mw in menu_widths.Values)
            {
                textual_width += mw.Textual_Width;
                mw.Proposed_Width = mw.Textual_Width;
            }

            if (textual_width + 166 < frame_width) //buttons in textual mode: approximately 166
            {
                // Widest tier: full menu text plus text buttons fit.
                Big_Buttons();

                foreach (ToolStripMenuItem mnu in mnuMain.Items)
                {
                    mnu.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                }

            }
            else //try the iconic width.
            {
                // Middle tier: the buttons shrink to icons, and the menus keep their text if that
                // alone makes room.
                Small_Buttons();

                if (textual_width + 56 < frame_width) //buttons in iconic mode: approximately 56 
                {
                    foreach (ToolStripMenuItem mnu in mnuMain.Items)
                    {
                        mnu.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                    }
                }
                else
                {
                    //Try to fit the most menus possible.
                    int index = mnuMain.Items.Count;
                    // Walks from the last item to the first and switches each to its icon width
                    // while the total plus 56 still overflows. Example: frame 200, text widths 80
                    // and 90, icon widths 30 and 30. 170+56 > 200, so item 1 drops to 30. Then
                    // 110+56 ≤ 200, so item 0 keeps its text.
                    while (index > 0)
                    {
                        index--;

                        if (Proposed_Menu_Width() + 56 > frame_width)
                        {
                            menu_widths[index].Proposed_Width = menu_widths[index].Iconic_Width;
                        }

                    }

                    // Applies the proposals. An item whose icon and text widths are equal matches
                    // the first test and is shown as Image.
                    for (int x = 0; x < mnuMain.Items.Count; x++)
                    {

                        if (menu_widths[x].Proposed_Width == menu_widths[x].Iconic_Width)
                        {
                            mnuMain.Items[x].DisplayStyle = ToolStripItemDisplayStyle.Image;

                        }
                        else
                        {
                            mnuMain.Items[x].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;

                        }
                    }

                }
            }
        }

        /// <summary>
        /// Stores the current form name before switching so the About form knows where it came
        /// from.
        /// </summary>
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Global.Previous_Embedded_Form_Name = Global.Current_Embedded_Form_Name;
            Global.ShowForm("FRMABOUT");
        }

        /// <summary>
        /// The menu, the labels and the four garrofen lists are emptied first. If the credentials
        /// are blank or the gateway does not report success, the result is an empty menu with both
        /// labels hidden.
        /// </summary>
        public void Load_Sites_Menu(string defaultSiteId = "0")
        {
            int defSiteId = 0;
            lblSiteID.Visible = false;
            lblSiteID2.Visible = false;
            mnuSites.Items.Clear();

            garrofen.siteid_list.Clear();
            garrofen.sitename_list.Clear();
            garrofen.priceid_list.Clear();
            garrofen.businesstype_list.Clear();

            if (!string.IsNullOrWhiteSpace(cConfiguration.TaldeTo_Gateway_Username) && !string.IsNullOrWhiteSpace(cConfiguration.TaldeTo_Gateway_Password))
            {


                try
                {
                    // Only runs when both a gateway username and password are configured.
                    var Request = new TaldeTo.Login.GetUserClientSiteRequest();
                    Request.username = cConfiguration.TaldeTo_Gateway_Username;
                    Request.password = cConfiguration.TaldeTo_Gateway_Password;

                    var taldeto = new TaldeTo.Login(cConfiguration.TaldeTo_Trans_URL, cConfiguration.TaldeTo_Stats_URL);



                    taldeto.UsePreconfigProxy = cConfiguration.proxy_preconfig;
                    System.Net.IWebProxy proxy = null;

                    try
                    {
                        // With proxy_preconfig on, the system proxy is used. Otherwise a WebProxy
                        // is built only when proxy_ip is set, and a blank proxy_ip leaves proxy
                        // null.
                        if (!cConfiguration.proxy_preconfig)
                        {
                            if (!string.IsNullOrWhiteSpace(cConfiguration.proxy_ip))
                            {
                                System.Net.WebProxy wp = new System.Net.WebProxy();

                                if (cConfiguration.proxy_port == 0)
                                {
                                    wp.Address = new Uri(cConfiguration.proxy_ip);
                                }
                                else
                                {
                                    wp.Address = new UriBuilder("http", cConfiguration.proxy_ip, cConfiguration.proxy_port).Uri;

                                }

                                // A proxy username switches from the logged-on user's credentials
                                // to an explicit NetworkCredential.
                                if (!string.IsNullOrWhiteSpace(cConfiguration.proxy_username))
                                {
                                    wp.UseDefaultCredentials = false;
                                    wp.Credentials = new NetworkCredential(cConfiguration.proxy_username, cConfiguration.proxy_password);
                                }
                                else
                                {
                                    wp.UseDefaultCredentials = true;
                                }

                                proxy = wp;
                            }

                        }
                        else
                        {
                            proxy = System.Net.WebRequest.GetSystemWebProxy();
                        }
                    }
                    catch (Exception exx)
                    {
                        // A proxy setup failure is reported but does not stop the request; it
                        // continues with no proxy.
                        Global.PopupErrorDialog("Proxy Configuration Error", "An exception occurred while setting up the proxy." + Environment.NewLine + Environment.NewLine + "Exception : " + exx.Message + Environment.NewLine + Environment.NewLine + "Proxy Use Disabled");
                        proxy = null;
                    }

                    taldeto.Proxy = proxy;

                    var response = taldeto.GetUserClientSite(Request, 60);

                    // ToUpper makes the status check case-insensitive, so "success" also passes.
                    if (response.response.ToUpper() == "SUCCESS")
                    {
                        Global.Sites.Clear();
                        foreach (var s in response.sites)
                        {
                            var site = new cSite();

                            site.clientid = s.clientid;
                            site.siteid = s.siteid;
                            site.priceid = s.priceid;
                            site.merchantid = s.merchantid;
                            site.businesstype = s.businesstype;
                            site.creditroute = s.creditroute;
                            site.checkroute = s.checkroute;
                            site.giftroute = s.giftroute;
                            site.cardtypes = s.cardtypes;
                            site.checkmask = s.checkmask;
                            site.clientname = s.clientname;
                            site.sitename = s.sitename;
                            site.dba = s.dba;
                            site.address = s.address;
                            site.address2 = s.address2;
                            site.city = s.city;
                            site.state = s.state;
                            site.zip = s.zip;
                            site.country = s.country;
                            site.phone = s.phone;
                            site.email = s.email;
                            site.surcharge_percentage = s.surcharge_percentage;
                            site.force_surcharge = s.force_surcharge;
                            site.skip_surcharge_binlookup = s.skip_surcharge_binlookup;
                            // True only when the parsed percentage is above zero, for example
                            // "2.5" gives true and "0" gives false.
                            site.surcharge_active = safe_str_to_double(site.surcharge_percentage, 0) > 0 ? true : false;
                            site.level3indicator = s.level3indicator;


                            if (Global != null && Global.UserSettings != null)
                            {
                                defSiteId = Global.UserSettings.defaultsiteid;
                            }


                            // With seeallsites on, or with no default site (0), every returned
                            // site is listed. Otherwise only the site whose siteid equals
                            // defaultsiteid is kept. The garrofen lists grow in lockstep, so one
                            // index refers to the same site in all four.
                            if (Global.UserSettings?.seeallsites == true || defSiteId == 0)
                            {

                                Global.Sites.Add(site.siteid.ToString(), site);

                                ToolStripMenuItem mnusite = new ToolStripMenuItem();
                                mnusite.Name = mnusite.Text = s.sitename;
                                mnusite.Tag = s.siteid.ToString();
                                mnusite.Click += new EventHandler(SiteMenuItemClicked);

                                mnuSites.Items.Add(mnusite);

                                garrofen.siteid_list.Add(s.siteid.ToString());
                                garrofen.sitename_list.Add(s.sitename.ToString());
                                garrofen.priceid_list.Add(s.priceid.ToString());
                                garrofen.businesstype_list.Add(s.businesstype.ToString());

                            }
                            else
                            {
                                if (defSiteId == site.siteid)
                                {

                                    Global.Sites.Add(site.siteid.ToString(), site);

                                    ToolStripMenuItem mnusite = new ToolStripMenuItem();
                                    mnusite.Name = mnusite.Text = s.sitename;
                                    mnusite.Tag = s.siteid.ToString();
                                    mnusite.Click += new EventHandler(SiteMenuItemClicked);

                                    mnuSites.Items.Add(mnusite);

                                    garrofen.siteid_list.Add(s.siteid.ToString());
                                    garrofen.sitename_list.Add(s.sitename.ToString());
                                    garrofen.priceid_list.Add(s.priceid.ToString());
                                    garrofen.businesstype_list.Add(s.businesstype.ToString());

                                }
                            }

                        }


                        // A defaultsiteid of -1 adds a "None" entry at the top with tag "0".
                        // ContainsKey keeps a second one from being inserted.
                        if (Global != null && Global.UserSettings != null && Global.UserSettings.defaultsiteid == -1 && !mnuSites.Items.ContainsKey("None"))
                        {

                            ToolStripMenuItem mnusite = new ToolStripMenuItem();
                            mnusite.Name = mnusite.Text = "None";
                            mnusite.Tag = "0";
                            mnusite.Click += new EventHandler(SiteMenuNoneClicked);

                            mnuSites.Items.Insert(0, mnusite);

                            //sites will never have a conventional siteid of 0 - this tells the system that no specific site id is chosen, so will have to be passed with the request


                            cUtilities.Log("NONE added to Sites menu");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Records and logs the failure, then rethrows it to the caller.
                    Global.Last_Error_Message = "Unable to load Sites List.";
                    Log(Global.Last_Error_Message);
                    throw (ex);
                }
            }




            if (mnuSites.Items.Count > 0)
            {

                // With no site remembered in configuration, the first entry is selected. That is
                // "None" whenever it was inserted.
                if (string.IsNullOrWhiteSpace(cConfiguration.TaldeTo_Current_Site_Id))
                {
                    mnuSites.Items[0].PerformClick();
                }
                else
                {

                    // A tag equal to the remembered site id always overwrites siteIndex, while the
                    // default site is taken only while nothing is set. Example: tags "0","12","7",
                    // remembered "7", default 12 gives index 1, then index 2.
                    int count = mnuSites.Items.Count;
                    int siteIndex = -1;
                    for (int x = 0; x < count; x++)
                    {

                        // The site chosen last is kept; the default site stands in until it is found.
                        if ((mnuSites.Items[x] as ToolStripMenuItem).Tag.Equals(cConfiguration.TaldeTo_Current_Site_Id) || (siteIndex == -1 && (mnuSites.Items[x] as ToolStripMenuItem).Tag.Equals(defSiteId.ToString())))
                        {
                            siteIndex = x;
                        }
                    }



                    if (siteIndex > -1)
                    {

                        // PerformClick raises the item's Click handler, so selection runs through
                        // the same code as a user click and updates the configuration.
                        mnuSites.Items[siteIndex].PerformClick();
                    }
                    else
                    {

                        mnuSites.Items[0].PerformClick();

                    }
                }


            }

            // The site label appears with any entry, and the dropdown arrow only when there is a
            // choice between at least two.
            lblSiteID.Visible = mnuSites.Items.Count > 0;
            lblSiteID2.Visible = mnuSites.Items.Count > 1;



        }

        /// <summary>
        /// Stores the item's tag as the current site id. It then takes the price id from the same
        /// index of the parallel garrofen lists. If the id is not in the list, garrofen.SiteID and
        /// PriceID keep their previous values.
        /// </summary>
        private void SiteMenuItemClicked(object sender, EventArgs e)
        {
            lblSiteID.Text = ((ToolStripMenuItem)sender).Text;
            lblSiteID.Tag = ((ToolStripMenuItem)sender).Tag;
            cConfiguration.TaldeTo_Current_Site_Id = ((ToolStripMenuItem)sender).Tag as string;

            for (int i = 0; i < garrofen.siteid_list.Count; i++)
            {
                if (garrofen.siteid_list[i].Equals(cConfiguration.TaldeTo_Current_Site_Id))
                {
                    garrofen.SiteID = garrofen.siteid_list[i];
                    garrofen.PriceID = garrofen.priceid_list[i];
                    break;
                }
            }

        }

        /// <summary>
        /// Sets the site id to "0" in both the configuration and garrofen. It then tells the
        /// currently shown embedded form, if it has been instantiated, so that form can react to
        /// the change.
        /// </summary>
        private void SiteMenuNoneClicked(object sender, EventArgs e)
        {
            lblSiteID.Text = ((ToolStripMenuItem)sender).Text;
            lblSiteID.Tag = ((ToolStripMenuItem)sender).Tag;
            cConfiguration.TaldeTo_Current_Site_Id = "0";
            garrofen.SiteID = "0";
            garrofen.PriceID = "0";

            if (Global.Instantiated_Forms.ContainsKey(Global.Current_Embedded_Form_Name))
            {
                Global.Instantiated_Forms[Global.Current_Embedded_Form_Name].OnSiteChanged(cConfiguration.TaldeTo_Current_Site_Id);
            }
        }


        /// <summary>
        /// mnuSites is also this label's right-click menu. This opens it at the cursor on a normal
        /// click as well.
        /// </summary>
        private void lblSiteID_Click(object sender, EventArgs e)
        {
            lblSiteID.ContextMenuStrip.Show(MousePosition);
        }

        /// <summary>
        /// Opens the same shared site menu as lblSiteID, so either label switches sites.
        /// </summary>
        private void lblSiteID2_Click(object sender, EventArgs e)
        {
            lblSiteID2.ContextMenuStrip.Show(MousePosition);
        }

        /// <summary>
        /// Opens the settings menu on a left click at the cursor position.
        /// </summary>
        private void btnOptions_Click(object sender, EventArgs e)
        {
            btnOptions.ContextMenuStrip.Show(MousePosition);
        }

        /// <summary>
        /// Navigates home unless no home form is set or the current form's name contains LOGIN or
        /// ERROR in any case. For example, "frmLogin" blocks it.
        /// </summary>
        private void picIcon_DoubleClick(object sender, EventArgs e)
        {
            //Go Home
            if (Global.HomeForm != "" &&
                (!Global.Current_Embedded_Form_Name.ToUpper().Contains("LOGIN")) &&
                (!Global.Current_Embedded_Form_Name.ToUpper().Contains("ERROR")))
            {
                Global.Previous_Embedded_Form_Name = Global.Current_Embedded_Form_Name;
                Global.ShowForm(Global.HomeForm);
            }
        }

        /// <summary>
        /// Records where the user came from, as the other menu navigations do, before opening the
        /// options form.
        /// </summary>
        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Global.Previous_Embedded_Form_Name = Global.Current_Embedded_Form_Name;
            Global.ShowForm("FRMDLGOPTIONS");
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Same pattern for the import form, which is reached from the single mnuMain item.
            Global.Previous_Embedded_Form_Name = Global.Current_Embedded_Form_Name;
            Global.ShowForm("FRMIMPORT");
        }

        /// <summary>
        /// Runs the same full logout path as any other caller of DoLogout.
        /// </summary>
        private void btnLogout_Click(object sender, EventArgs e)
        {
            DoLogout();
        }


        private void changePasswordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog is modal and is disposed when the using block ends.
            using (var changePassRcp = new frmChangePassword(Global, 0, false, cConfiguration.TaldeTo_Gateway_Username, Global.UserSettings.usertype, Global.UserSettings.usertypeid))
            {
                var result = changePassRcp.ShowDialog();

                // Success needs both DialogResult.OK and the Ok outcome. The new password is then
                // written to both garrofen and the configuration, so the next gateway call in
                // Load_Sites_Menu uses it. Any other pair of results changes nothing.
                if (result == DialogResult.OK && changePassRcp.Outcome == frmChangePassword.CloseReasonEx.Ok)
                {
                    garrofen.Password = cConfiguration.TaldeTo_Gateway_Password = changePassRcp.NewPasswordText;
                    FlatDialog.Announcement("Password successfully changed for user: " + cConfiguration.TaldeTo_Gateway_Username + "\r\n\r\nPlease update any Point-of-Software systems that contain this username/password");
                }


                else if (result == DialogResult.Ignore && changePassRcp.Outcome == frmChangePassword.CloseReasonEx.Skip)
                {
                    //Skip - Do Nothing
                }

            }
        }
    }
}
