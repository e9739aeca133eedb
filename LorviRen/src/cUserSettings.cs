/*
 * Holds one user's settings as public fields; the constructor and Clear give every string "",
 * every flag false, each number 0 and LastPWChange DateTime.MinValue, so no field is ever null.
 */
using System;

namespace LorviRen
{
    /// <summary>
    /// The logged-in user's settings as GetUserSettings returned them; cleared at logout.
    /// </summary>
    public class cUserSettings
    {
        public string usertype;
        public string usertypeid;
        public bool allowsale;
        public bool allowauth;
        public bool allowforce;
        public bool allowvoid;
        public bool allowcredit;
        public bool seeallsites;
        public int defaultsiteid;
        public bool viewotherusers;
        public bool export;
        public bool hardware;
        public string cc_email;
        public string messageline1;
        public string messageline2;
        public string messageline3;
        public string messageline4;
        public string messageline5;
        public string mobilephone;
        public bool twofactor;
        public string passwordresetemail;
        public bool force_reset;
        public DateTime LastPWChange;
        public bool auto_expire;
        public int expiredays;

        /// <summary>
        /// A new instance starts with the same values as one that was cleared, because the
        /// constructor only calls Clear.
        /// </summary>
        public cUserSettings()
        {
            Clear();
        }

        public void Clear()
        {
            // Strings become "" rather than null, so readers can call string methods on them
            // without a null check.
            usertype = "";
            usertypeid = "";
            allowsale = false;
            allowauth = false;
            allowforce = false;
            allowvoid = false;
            allowcredit = false;
            seeallsites = false;
            defaultsiteid = 0;
            viewotherusers = false;
            export = false;
            hardware = false;
            cc_email = "";
            messageline1 = "";
            messageline2 = "";
            messageline3 = "";
            messageline4 = "";
            messageline5 = "";
            mobilephone = "";
            twofactor = false;
            passwordresetemail = "";
            force_reset = false;
            // A DateTime field cannot be null, so the cleared value is the earliest possible date,
            // and any comparison with it sees that date.
            LastPWChange = DateTime.MinValue;
            auto_expire = false;
            expiredays = 0;
        }
    }
}
