using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace LorviRen
{
    /// <summary>
    /// Runs the two-factor step of a login: opens frmTwoFactor, which sends a code to the user's
    /// phone or email (Send2FACode) and checks the code the user types (Check2FACode).
    /// </summary>
    public static class TwoFactorDialogFactory
    {
        /// <summary>
        /// True when the code was accepted (or the computer is already remembered). msg carries the
        /// reason a login stops (empty when the user cancelled), and new_security_created whether
        /// the user asked to remember this computer.
        /// </summary>
        public static bool RequestAndGetTwoFactorAuthCode(string username, string password, bool save_credentials, bool is_security_valid,
            string mobilephone, string email, TaldeTo.Login login, out string msg, out bool new_security_created)
        {
            msg = "";
            new_security_created = is_security_valid;
            if (is_security_valid)
            {
                return true;
            }

            using (frmTwoFactor dlg = new frmTwoFactor(username, password, save_credentials, mobilephone, email, login, LocalIPAddress()))
            {
                DialogResult result = dlg.ShowDialog();
                msg = dlg.Message;
                if (result == DialogResult.OK && dlg.Verified)
                {
                    new_security_created = dlg.RememberComputer;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The machine's first IPv4 address other than loopback, or "" when it has none.
        /// </summary>
        private static string LocalIPAddress()
        {
            try
            {
                foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip))
                    {
                        return ip.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                cUtilities.Log("Unable to read the local IP address : " + ex.Message);
            }
            return "";
        }
    }
}
