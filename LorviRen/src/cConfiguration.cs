/*
 * Holds the application's settings as static properties and turns them into and out of one XML
 * string built with cUtilities helpers. Clear sets every default. FromXML calls Clear first and
 * then looks up each element by name, so any element missing from the input keeps its default.
 * ToXML writes three sections: window geometry, gateway login, and import options. The password is
 * always written empty. The username is written only when credentials are remembered, and then
 * only after passing through cUtilities.Encrypt.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// Every member is static, so all callers in the process read and write one shared set of
    /// values.
    /// </summary>
    public static class cConfiguration
    {
        #region Configuration Variables 
        /// <summary>
        /// In any of the four geometry values, -1 makes cGlobal.LoadFormLocationAndSize keep the
        /// form's current value instead of applying this one.
        /// </summary>
        public static int MainForm_Top { get; set; }

        public static int MainForm_Left { get; set; }

        public static int MainForm_Height { get; set; }

        public static int MainForm_Width { get; set; }

        /// <summary>
        /// Becomes cGlobal.Current_Control_Size on load unless it is -1; Clear sets it to 3.
        /// </summary>
        public static int Control_Scale { get; set; }

        public static int Font_Size { get; set; }

        public static string TaldeTo_Gateway_Username { get; set; }

        /// <summary>
        /// Kept only in memory: ToXML always writes an empty Password element and FromXML always
        /// sets this to empty.
        /// </summary>
        public static string TaldeTo_Gateway_Password { get; set; }

        /// <summary>
        /// Written as "Y" or "N"; on load only an exact "Y" gives true.
        /// </summary>
        public static bool TaldeTo_Remember_Credentials { get; set; }

        /// <summary>
        /// Kept as a string; Clear and FromXML both default it to "0", and
        /// cGlobal.SaveFormLocationAndSize copies the current site id back here.
        /// </summary>
        public static string TaldeTo_Current_Site_Id { get; set; }

        public static bool TaldeTo_Debug { get; set; }

        public static string TaldeTo_Trans_URL { get; set; }

        public static string TaldeTo_Stats_URL { get; set; }
        
        /// <summary>
        /// cGlobal.getProxy treats this as a full URI when proxy_port is 0 and as a bare host name
        /// otherwise.
        /// </summary>
        public static string proxy_ip { get; set; }

        public static int proxy_port { get; set; }

        public static string proxy_username { get; set; }

        public static string proxy_password { get; set; }

        /// <summary>
        /// When true, cGlobal.getProxy uses the system proxy and ignores proxy_ip, proxy_port and
        /// the proxy credentials. None of the proxy_ fields appear in ToXML or FromXML, and
        /// FromXML's call to Clear blanks them.
        /// </summary>
        public static bool proxy_preconfig { get; set; }

        /// <summary>
        /// The import options are strings of codes that are written and read back unchanged; only
        /// FirstRowFieldNames is checked on load.
        /// </summary>
        public static string AutoScan { get; set; }

        public static string ReqPath { get; set; }

        public static string ReportOption { get; set; }

        public static string OutputFormat { get; set; }

        public static string EmailSettings { get; set; }

        public static string ExpDateFormat { get; set; }

        public static string DecimalOption { get; set; }

        public static string FirstRowFieldNames { get; set; }

        

        #endregion
        #region Clear
        /// <summary>
        /// FromXML relies on these values as its fallbacks, so a change to a default here also
        /// needs the matching literal changed in FromXML.
        /// </summary>
        public static void Clear()
        {
            MainForm_Top = 0;
            MainForm_Left = 0;
            MainForm_Height = 600;
            MainForm_Width = 800;
            Control_Scale = 3;
            Font_Size = 8;

            TaldeTo_Gateway_Username = "";
            TaldeTo_Gateway_Password = "";
            TaldeTo_Remember_Credentials = false;
            TaldeTo_Current_Site_Id = "0";
            TaldeTo_Trans_URL = "https://trans.taldeto.com";
            TaldeTo_Stats_URL = "https://stats.taldeto.com";
            proxy_ip = "";
            proxy_port = 0;
            proxy_username = "";
            proxy_password = "";
            proxy_preconfig = false;

            AutoScan = "0";
            ReqPath = "";
            ReportOption = "1";
            OutputFormat = "3";
            EmailSettings = "0";
            ExpDateFormat = "0";
            DecimalOption = "1";
            FirstRowFieldNames = "0";

        }
        #endregion
        #region XML Conversion Functions
        #region To XML
        /// <summary>
        /// Builds a Settings element holding Form, TaldeTo and Import sections; the element names
        /// here must match the names FromXML looks up.
        /// </summary>
        public static string ToXML()
        {
            // One builder per section, plus Header, which joins the three wrapped sections before
            // they go inside the Settings element.
            StringBuilder Form = new StringBuilder();
            StringBuilder TaldeTo = new StringBuilder();
            StringBuilder Import = new StringBuilder();
            StringBuilder Header = new StringBuilder();

            #region Export Configurations

            // The leading newline puts the first child element of the section on its own line.
            Form.Append(Environment.NewLine + cUtilities.xml("Top", MainForm_Top.ToString(), 2, 0) + Environment.NewLine);
            Form.Append(cUtilities.xml("Left", MainForm_Left.ToString(), 2, 0) + Environment.NewLine);
            Form.Append(cUtilities.xml("Height", MainForm_Height.ToString(), 2, 0) + Environment.NewLine);
            Form.Append(cUtilities.xml("Width", MainForm_Width.ToString(), 2, 0) + Environment.NewLine);
            Form.Append(cUtilities.xml("Scale", Control_Scale.ToString(), 2, 0) + Environment.NewLine);
            Form.Append(cUtilities.xml("FontSize", Font_Size.ToString(), 2, 0) + Environment.NewLine);

            #region TaldeTo
            TaldeTo.Append(Environment.NewLine);
            // The password is left out in both branches, so a remembered login still needs the
            // password entered again.
            if (TaldeTo_Remember_Credentials)
            {
                // FromXML decrypts this value only when Remember reads "Y", so Username and
                // Remember have to be written together.
                TaldeTo.Append(cUtilities.xml("Username", cUtilities.Encrypt(TaldeTo_Gateway_Username), 2, 0) + Environment.NewLine);
                TaldeTo.Append(cUtilities.xml("Password", "", 2, 0) + Environment.NewLine);  // always blank for security's sake.
            }
            else
            {
                TaldeTo.Append(cUtilities.xml("Username", "", 2, 0) + Environment.NewLine);
                TaldeTo.Append(cUtilities.xml("Password", "", 2, 0) + Environment.NewLine);
            }

            TaldeTo.Append(cUtilities.xml("Remember", TaldeTo_Remember_Credentials ? "Y" : "N", 2, 0) + Environment.NewLine);
            // The ?? keeps a null site id from reaching the xml helper; it is written as an empty
            // element.
            TaldeTo.Append(cUtilities.xml("SiteID", TaldeTo_Current_Site_Id ?? "", 2, 0) + Environment.NewLine);
            #endregion
            #region Import
            Import.Append(Environment.NewLine);

            Import.Append(cUtilities.xml("AutoScan", AutoScan, 2, 0) + Environment.NewLine);
            Import.Append(cUtilities.xml("ReqPath", ReqPath, 2, 0) + Environment.NewLine);
            Import.Append(cUtilities.xml("ReportOption", ReportOption, 2, 0) + Environment.NewLine);
            Import.Append(cUtilities.xml("OutputFormat", OutputFormat, 2, 0) + Environment.NewLine);
            Import.Append(cUtilities.xml("EmailSettings", EmailSettings, 2, 0) + Environment.NewLine);
            Import.Append(cUtilities.xml("ExpDateFormat", ExpDateFormat, 2, 0) + Environment.NewLine);
            Import.Append(cUtilities.xml("DecimalOption", DecimalOption, 2, 0) + Environment.NewLine);
            Import.Append(cUtilities.xml("FirstRowFieldNames", FirstRowFieldNames, 2, 0) + Environment.NewLine);
            // The URLs sit in the Import section, but FromXML finds them anyway because it looks
            // up element names across the whole document.
            Import.Append(cUtilities.xml("TaldeTo_Trans_URL", TaldeTo_Trans_URL, 2, 0) + Environment.NewLine);
            Import.Append(cUtilities.xml("TaldeTo_Stats_URL", TaldeTo_Stats_URL, 2, 0) + Environment.NewLine);

            #endregion
            // Each section's body is passed as an already built string and wrapped in its own
            // element here.
            Header.Append(cUtilities.xml("Form", Form.ToString(), 1, 1) + "\r\n");
            Header.Append(cUtilities.xml("TaldeTo", TaldeTo.ToString(), 1, 1) + "\r\n");
            Header.Append(cUtilities.xml("Import", Import.ToString(), 1, 1) + "\r\n");
            #endregion

            // The newline before Header starts the first section on its own line inside Settings.
            return cUtilities.xml("Settings", Environment.NewLine + Header.ToString(), 0, 0);
        }
        #endregion

        #region From XML
        /// <summary>
        /// Lookups go by element name across the whole document rather than by section, so element
        /// names must stay unique across Form, TaldeTo and Import.
        /// </summary>
        public static void FromXML(string xml)
        {
            // Clearing first stops values from an earlier load from surviving. It also resets
            // fields this method never reads, such as the proxy settings.
            Clear();

            // The fallbacks passed here (0, 0, 600, 800, 3, 8) repeat Clear's defaults.
            MainForm_Top = cUtilities.safe_str_to_int(cUtilities.XMLExtract(xml, "Top", ""), 0);
            MainForm_Left = cUtilities.safe_str_to_int(cUtilities.XMLExtract(xml, "Left", ""), 0);
            MainForm_Height = cUtilities.safe_str_to_int(cUtilities.XMLExtract(xml, "Height", ""), 600);
            MainForm_Width = cUtilities.safe_str_to_int(cUtilities.XMLExtract(xml, "Width", ""), 800);
            Control_Scale = cUtilities.safe_str_to_int(cUtilities.XMLExtract(xml, "Scale", ""), 3);
            Font_Size = cUtilities.safe_str_to_int(cUtilities.XMLExtract(xml, "FontSize", ""), 8);

            // A missing element gives "N", so files without Remember load as not remembered.
            TaldeTo_Remember_Credentials = cUtilities.XMLExtract(xml, "Remember", "N") == "Y";
            if (TaldeTo_Remember_Credentials)
            {
                // Only the username comes back. The password stays empty whatever the file
                // contains.
                TaldeTo_Gateway_Username = cUtilities.Decrypt(cUtilities.XMLExtract(xml, "Username", ""));
                TaldeTo_Gateway_Password = "";
            }
            else
            {
                TaldeTo_Gateway_Username = "";
                TaldeTo_Gateway_Password = "";
            }
            
            // The "0" fallback matches Clear's default site id.
            TaldeTo_Current_Site_Id = cUtilities.XMLExtract(xml, "SiteID", "0");

            // These fall back to the defaults just set by Clear when the file lacks them.
            AutoScan = cUtilities.XMLExtract(xml, "AutoScan", AutoScan);
            ReqPath = cUtilities.XMLExtract(xml, "ReqPath", ReqPath);
            ReportOption = cUtilities.XMLExtract(xml, "ReportOption", ReportOption);
            OutputFormat = cUtilities.XMLExtract(xml, "OutputFormat", OutputFormat);
            EmailSettings = cUtilities.XMLExtract(xml, "EmailSettings", EmailSettings);
            ExpDateFormat = cUtilities.XMLExtract(xml, "ExpDateFormat", ExpDateFormat);
            DecimalOption = cUtilities.XMLExtract(xml, "DecimalOption", DecimalOption);
            // This uses a literal "0" instead of the current value, which gives the same result
            // because Clear just set "0".
            FirstRowFieldNames = cUtilities.XMLExtract(xml, "FirstRowFieldNames", "0");

            // Anything other than "0" or "1" is reset to "0"; for example, "yes" or "2" loads as
            // "0".
            if (FirstRowFieldNames != "0" && FirstRowFieldNames != "1")
            {
                FirstRowFieldNames = "0";
            }

            // The fallbacks repeat Clear's URLs, so a file without these elements still gets
            // working gateway addresses.
            TaldeTo_Trans_URL = cUtilities.XMLExtract(xml, "TaldeTo_Trans_URL", "https://trans.taldeto.com");
            TaldeTo_Stats_URL = cUtilities.XMLExtract(xml, "TaldeTo_Stats_URL", "https://stats.taldeto.com");

        }
        #endregion
        #endregion
    }
}
