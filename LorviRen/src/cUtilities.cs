using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LorviRen
{
    /// <summary>
    /// The settings file, the per-user configuration files and the log, all in the LorviRen folder
    /// of the user's application data; and the small XML and conversion helpers they use.
    /// </summary>
    public static class cUtilities
    {
        private const string SettingsFileName = "Settings.xml";
        private const string LogFileName = "LorviRen.log";
        private const string UsersFolderName = "Users";

        // UTF-8 without a byte order mark, so the files start with their first tag or line.
        private static readonly Encoding FileEncoding = new UTF8Encoding(false);

        // The remembered username is encrypted with this program's own key, derived from these.
        private const string CryptPhrase = "LorviRen remembered username";
        private static readonly byte[] CryptSalt = Encoding.UTF8.GetBytes("LorviRen.Settings");

        #region Files
        /// <summary>
        /// The LorviRen folder in the user's application data (under mono, ~/.config/LorviRen).
        /// </summary>
        private static string SettingsFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LorviRen"); }
        }

        /// <summary>
        /// A blank name means the program's own settings file, Settings.xml.
        /// </summary>
        private static string SettingsPath(string filename)
        {
            return Path.Combine(SettingsFolder, string.IsNullOrWhiteSpace(filename) ? SettingsFileName : filename);
        }

        /// <summary>
        /// Reads the settings file into cConfiguration; without a file (a fresh install) or when it
        /// can't be read, cConfiguration holds its Clear defaults.
        /// </summary>
        public static void Load(string filename)
        {
            string path = SettingsPath(filename);
            try
            {
                if (File.Exists(path))
                {
                    cConfiguration.FromXML(File.ReadAllText(path, Encoding.UTF8));
                    return;
                }
            }
            catch (Exception ex)
            {
                Log("Unable to read settings file " + path + " : " + ex.Message);
            }
            cConfiguration.Clear();
        }

        /// <summary>
        /// Writes cConfiguration to the settings file, making its folder when missing.
        /// </summary>
        public static void Save(string filename)
        {
            string path = SettingsPath(filename);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, cConfiguration.ToXML(), FileEncoding);
            }
            catch (Exception ex)
            {
                Log("Unable to write settings file " + path + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Each user's configuration has its own file in the Users folder, named after the
        /// username in lower case with characters a file name can't hold replaced by "_".
        /// </summary>
        private static string UserConfigurationPath(string username)
        {
            string name = (username ?? "").Trim().ToLowerInvariant();
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return Path.Combine(SettingsFolder, UsersFolderName, name + ".xml");
        }

        /// <summary>
        /// A user without a file, or whose file can't be read, gets a cleared configuration that
        /// carries the username.
        /// </summary>
        public static cUserConfiguration NewLoadUserConfiguration(string username)
        {
            cUserConfiguration ucfg = new cUserConfiguration();
            string path = UserConfigurationPath(username);
            try
            {
                if (File.Exists(path))
                {
                    ucfg.FromXML(File.ReadAllText(path, Encoding.UTF8));
                }
            }
            catch (Exception ex)
            {
                Log("Unable to read user configuration " + path + " : " + ex.Message);
            }
            if (string.IsNullOrWhiteSpace(ucfg.UserName))
            {
                ucfg.UserName = username;
            }
            return ucfg;
        }

        public static void NewSaveUserConfiguration(cUserConfiguration ucfg)
        {
            string path = UserConfigurationPath(ucfg.UserName);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, ucfg.ToXML(), FileEncoding);
            }
            catch (Exception ex)
            {
                Log("Unable to write user configuration " + path + " : " + ex.Message);
            }
        }

        /// <summary>
        /// Appends a time-stamped line to LorviRen.log; a log that can't be written is skipped.
        /// </summary>
        public static void Log(string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + message;
            Debug.WriteLine(line);
            try
            {
                Directory.CreateDirectory(SettingsFolder);
                File.AppendAllText(Path.Combine(SettingsFolder, LogFileName), line + Environment.NewLine, FileEncoding);
            }
            catch
            {
            }
        }
        #endregion

        #region XML
        /// <summary>
        /// One element: indent tabs, the tag, the value as given (so elements nest), and
        /// close_indent tabs before the closing tag, e.g. xml("Top", "5", 2, 0) gives
        /// "\t\t&lt;Top&gt;5&lt;/Top&gt;".
        /// </summary>
        public static string xml(string name, string value, int indent, int close_indent)
        {
            return new string('\t', indent) + "<" + name + ">" + value + new string('\t', close_indent) + "</" + name + ">";
        }

        /// <summary>
        /// The text between the first &lt;name&gt; and the &lt;/name&gt; after it, as written; dflt when
        /// either tag is missing.
        /// </summary>
        public static string XMLExtract(string xml, string name, string dflt)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return dflt;
            }
            string start_tag = "<" + name + ">";
            int start = xml.IndexOf(start_tag, StringComparison.Ordinal);
            if (start < 0)
            {
                return dflt;
            }
            start += start_tag.Length;
            int end = xml.IndexOf("</" + name + ">", start, StringComparison.Ordinal);
            if (end < 0)
            {
                return dflt;
            }
            return xml.Substring(start, end - start);
        }
        #endregion

        #region Conversions
        public static int safe_str_to_int(string s, int dflt)
        {
            return TaldeTo.Utility.safe_str_to_int(s, dflt);
        }

        public static double safe_str_to_double(string s, double dflt)
        {
            return TaldeTo.Utility.safe_str_to_double(s, dflt);
        }

        public static DateTime safe_str_to_datetime(string s, DateTime dflt)
        {
            return TaldeTo.Utility.safe_str_to_datetime(s, dflt);
        }
        #endregion

        #region Encryption
        private static Aes NewCipher()
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(CryptPhrase, CryptSalt, 1000))
            {
                aes.Key = key.GetBytes(32);
            }
            return aes;
        }

        /// <summary>
        /// AES with the program's key and a new IV each time; gives Base64 of IV and cipher text.
        /// A blank text stays blank.
        /// </summary>
        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            using (Aes aes = NewCipher())
            {
                aes.GenerateIV();
                using (ICryptoTransform enc = aes.CreateEncryptor())
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    byte[] cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] all = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, all, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, all, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(all);
                }
            }
        }

        /// <summary>
        /// The reverse of Encrypt; a blank, damaged or foreign value gives "".
        /// </summary>
        public static string Decrypt(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return "";
            }
            try
            {
                byte[] all = Convert.FromBase64String(text.Trim());
                using (Aes aes = NewCipher())
                {
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Buffer.BlockCopy(all, 0, iv, 0, iv.Length);
                    aes.IV = iv;
                    using (ICryptoTransform dec = aes.CreateDecryptor())
                    {
                        byte[] plain = dec.TransformFinalBlock(all, iv.Length, all.Length - iv.Length);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Unable to decrypt the remembered username : " + ex.Message);
                return "";
            }
        }
        #endregion
    }
}
