/*
 * Holds session values in static fields: user, client, site, price and password strings, an
 * unloading flag and several string lists. It also offers string helpers that copy VB6 Left, Right
 * and Mid with 1-based positions. These helpers return an empty string instead of throwing on
 * out-of-range or null input.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace LorviRen
{
    public static class garrofen
    {
        public static string UserName = "";
        public static string ClientID = "";
        public static string SiteID = "";
        public static string PriceID = "";
        public static string Password = "";
        public static Boolean AmUnloading = false;

        public static List<string> siteid_list = new List<string>();
        public static List<string> sitename_list = new List<string>();
        public static List<string> priceid_list = new List<string>();
        public static List<string> businesstype_list = new List<string>();

        /// <summary>
        /// Keeps only the characters of text that appear in filter, in their original order.
        /// </summary>
        private static string filterfield(string text, string filter)
        {
            char[] numericChars = filter.ToCharArray();
            return new string(text.Where(c =>
            {
                return numericChars.Any(n => n == c);
            }).ToArray());
        }

        public static double SafeDouble(string str)
        {
            Double val;
            // Characters other than digits and dots are stripped before parsing, so "$1,234.50"
            // gives 1234.5 and "-5" gives 5. Input such as "1.2.3" or an empty string fails to
            // parse and gives 0.
            if (Double.TryParse(filterfield(str, "0123456789."), out val))
            {
                return val;
            }
            else
            {
                return 0;
            }
        }

        public static string VB6Left(string source, int length)
        {
            String ret = "";

            // A negative length or a null source makes the code throw, and the catch turns both
            // into an empty result.
            try
            {
                if (length > source.Length)
                {
                    ret = source;
                }
                else
                {
                    ret = source.Substring(0, length);
                }
            }
            catch { }

            return ret;
        }

        public static string VB6Right(string source, int length)
        {
            String ret = "";

            try
            {
                if (source.Length > length)
                {
                    // VB6Right("abcdef", 2) takes Substring(4), giving "ef".
                    ret = source.Substring(source.Length - length);
                }
                else
                {
                    ret = source;
                }
            }
            catch { }

            return ret;
        }

        public static string VB6Mid(string source, int start)
        {
            String ret = "";

            try
            {
                if (start > 0 && start <= source.Length)
                {
                    // The 1-based start becomes 0-based, so VB6Mid("abcdef", 3) gives "cdef". A
                    // start of 0 or past the end gives an empty string.
                    ret = source.Substring(start - 1);
                }
            }
            catch { }

            return ret;
        }

        public static string VB6Mid(string source, int start, int length)
        {
            String ret = "";

            try
            {
                if (start > 0 && start <= source.Length)
                {
                    // A span that runs past the end returns the rest of the string: ("abcdef", 3,
                    // 2) gives "cd", while ("abcdef", 5, 10) gives "ef".
                    if (source.Length >= start + length - 1)
                    {
                        ret = source.Substring(start - 1, length);
                    }
                    else
                    {
                        ret = source.Substring(start - 1);
                    }
                }
            }
            catch { }

            return ret;
        }
    }
}
