using System;
using System.Net.Mail;

namespace TaldeTo
{
    /// <summary>
    /// The checks only look at format and digit count; none of them asks a card network or a
    /// gateway.
    /// </summary>
    public class Validate
    {
        //----------------------------------------------------------------------
        /// <summary>
        /// Strips all characters that are not numbers from a string
        /// </summary>
        private static string StripNonNumeric(string str)
        {
            // Every non-digit is dropped, so "4111-1111 1111 1111" becomes a string of 16 digits;
            // null gives an empty string.
            if (string.IsNullOrEmpty(str)) return "";

            var buffer = new char[str.Length];
            int i = 0;

            for (int ctr = 0; ctr < str.Length; ctr++)
            {
                var chrTemp = str[ctr];
                if (chrTemp >= '0' && chrTemp <= '9')
                    buffer[i++] = chrTemp;
            }

            return new string(buffer, 0, i);
        }

        /// <summary>
        /// Returns true if and only if all characters in the supplied string are numeric
        /// </summary>
        private static bool isAllNumeric(string str)
        {
            // An empty string counts as not numeric.
            if (string.IsNullOrEmpty(str)) return false;

            for(int ctr = 0; ctr < str.Length; ctr++)
            {
                var chrTemp = str[ctr];
                if (chrTemp < '0' || chrTemp > '9')
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Check passed card number to see if is is valid or not
        /// </summary>
        /// <returns>TRUE if the card number is valid</returns>
        public bool isValidCardNumber(string creditCardNumber)
        {
            creditCardNumber = StripNonNumeric(creditCardNumber);

            int number_of_digits = creditCardNumber.Length;

            // No card length is less than 13 or greater than 19
            if (number_of_digits < 13 || number_of_digits > 19)
                return false;

            char[] digits = creditCardNumber.ToCharArray();                    //Convert the CC to an char[]
            // After reversing, index 0 is the check digit, so every odd index is a digit that gets
            // doubled.
            Array.Reverse(digits, 0, number_of_digits);                        //Reversing the CC string to make it easier to work with
            int sum1 = 0;
            int sum2 = 0;

            for (int counter = 0; counter < number_of_digits; counter++)
            {
                if (counter % 2 == 0) {
                    // Subtracting 48 turns the character '0' to '9' into its value 0 to 9.
                    sum1 += Convert.ToInt32(digits.GetValue(counter)) - 48; // convert from ascci to int
                }
                else {
                    int partial_sum = ((Convert.ToInt32(digits[counter]) - 48) * 2);
                    // A doubled digit above 9 has 9 taken off, which equals adding its two digits:
                    // 8 times 2 is 16, which gives 7.
                    if (partial_sum > 9)
                        partial_sum -= 9;
                    sum2 += partial_sum;
                }
            }

            // Example: 4111111111111111 gives a total of 30, so it passes.
            return ((sum1 + sum2) % 10) == 0;
        }

        /// <summary>
        /// Check passed cvv number to see if it is valid or not
        /// </summary>
        /// <returns>TRUE if the cvv number is valid</returns>
        public bool isValidCVV2(string cvv2)
        {
            // No stripping is done here, so spaces or dashes make the code fail; a null argument
            // throws.
            return cvv2.Length >= 3 && cvv2.Length <= 4 && isAllNumeric(cvv2);
        }

        /// <summary>
        /// Check passed phone number to see if it is valid or not (08/08/2007, removed + char)
        /// </summary>
        /// <returns>TRUE if the phone number is valid</returns>
        public bool isValidPhoneNumber(string phone)
        {
            phone = StripNonNumeric(phone);
            // Ten digits pass, or eleven digits that start with 1; separators and a leading plus
            // sign are stripped first.
            return phone.Length == 10  || (phone.Length == 11 && phone.IndexOf('1') == 0);
        }

        /// <summary>
        /// Check passed zip code to see if it is valid or not
        /// </summary>
        /// <returns>TRUE if the zip code is valid</returns>
        public bool isValidZipCode(string zip)
        {
            zip = StripNonNumeric(zip);
            // Only five or nine digits pass, so "12345-6789" is accepted once the dash is
            // stripped.
            return zip.Length == 5  || zip.Length == 9;
        }

        /// <summary>
        /// Check passed email address to see if it is valid or not
        /// </summary>
        /// <returns>TRUE if the email address is valid</returns>
        public bool isValidEmail(String email)
        {
            if (string.IsNullOrEmpty(email))
                return false;

            try
            {
                var e = new MailAddress(email);
                // The parsed address must equal the input exactly, so input with a display name or
                // extra whitespace fails.
                return e.Address == email;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Check passed date to see if it is valid or not
        /// </summary>
        /// <returns>TRUE if the date is valid</returns>
        public bool isValidExpDate(int month, int year)
        {
            if (month < 1 || month > 12 || year < 0 )
                return false;

            var now = DateTime.Now;
            // Year and month are combined into one number, for example March 2025 becomes 202503,
            // so a single comparison checks both.
            var combined_form = now.Year * 100 + now.Month;

            // A year below 100 is read as 20xx, so 25 becomes 2025.
            int xyear = year < 100 ? year + 2000 : year;
            var combined_arg = xyear * 100 + month;

            // The current month still passes, because a card stays valid through its expiry month;
            // the local clock is used.
            return combined_arg >= combined_form;
        }
    }
}
