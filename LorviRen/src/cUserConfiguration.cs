/*
 * One user's saved settings with their XML conversion. The constructor clears the fields and
 * parses the input only when it is not blank. ToXML wraps the fields in a User element. FromXML
 * reads them only when that element is present and otherwise leaves Clear's defaults.
 * cGlobal.Login reads and writes TaldeTo_Remember_2FA to remember two-factor approval for a
 * machine and user pair.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace LorviRen
{
    public class cUserConfiguration
    {
        #region Configuration Variables 
        public string UserName;
        public string CCReceipt;
        public string Last_ClientID;
        public string Last_SiteID;
        public string Last_PriceID;
        public DateTime Last_Login;
        /// <summary>
        /// Holds "", the clearing marker "XXX", or the fingerprint string that cGlobal.Login
        /// compares on the next login.
        /// </summary>
        public string TaldeTo_Remember_2FA;
        #endregion

        public cUserConfiguration(string xml = "")
        {
            Clear();
            if (!string.IsNullOrWhiteSpace(xml))
            {
                this.FromXML(xml);
            }
        }

        #region Clear
        public void Clear()
        {
            UserName = "";
            CCReceipt = "";
            Last_ClientID = "";
            Last_SiteID = "";
            Last_PriceID = "";
            // DateTime.MinValue marks "never logged in" and is also the fallback when the stored
            // text does not parse.
            Last_Login = DateTime.MinValue;
            TaldeTo_Remember_2FA = "";
        }
        #endregion


        #region XML Conversion Functions
        #region To XML
        public string ToXML()
        {
            StringBuilder User = new StringBuilder();

            #region Export Configurations
            
            User.Append(cUtilities.xml("UserName", UserName, 1, 0) + "\r\n");
            User.Append(cUtilities.xml("CCReceipt", CCReceipt, 1, 0) + "\r\n");
            User.Append(cUtilities.xml("Last_ClientID", Last_ClientID, 1, 0) + "\r\n");
            User.Append(cUtilities.xml("Last_SiteID", Last_SiteID, 1, 0) + "\r\n");
            User.Append(cUtilities.xml("Last_PriceID", Last_PriceID, 1, 0) + "\r\n");
            // The "g" format uses the current culture and drops seconds, so the time read back is
            // only accurate to the minute and is parsed as that culture's text.
            User.Append(cUtilities.xml("Last_Login", Last_Login.ToString("g"), 1, 0) + "\r\n");
            User.Append(cUtilities.xml("TaldeTo_Remember_2FA", TaldeTo_Remember_2FA, 1, 0) + "\r\n");
            #endregion

            return cUtilities.xml("User", User.ToString(), 0, 0);
        }
        #endregion

        #region From XML
        public void FromXML(string xml)
        {
            Clear();
            // Without a User element every field keeps Clear's values, so unrelated or empty XML
            // gives a blank configuration.
            if (xml.Contains("<User>"))
            {
                // The inner text of User is extracted first, and each field is then read from that
                // text only.
                string User = cUtilities.XMLExtract(xml, "User", "");
                UserName = cUtilities.XMLExtract(User, "UserName", "");
                CCReceipt = cUtilities.XMLExtract(User, "CCReceipt", "");
                Last_ClientID = cUtilities.XMLExtract(User, "Last_ClientID", "");
                Last_SiteID = cUtilities.XMLExtract(User, "Last_SiteID", "");
                Last_PriceID = cUtilities.XMLExtract(User, "Last_PriceID", "");
                Last_Login = cUtilities.safe_str_to_datetime(cUtilities.XMLExtract(User, "Last_Login", ""), DateTime.MinValue);
                TaldeTo_Remember_2FA = cUtilities.XMLExtract(User, "TaldeTo_Remember_2FA", "");
            }
        }
        #endregion
        #endregion

    }
}
