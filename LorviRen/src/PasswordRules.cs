/*
 * Checks a password against a composition policy and returns the message for the first rule it
 * breaks, or an empty string when all rules pass; callers treat any non-empty result as a failure.
 */
using System.Linq;
namespace LorviRen
{
    internal static class PasswordRules
    {
        // Allowed special characters
        public const string SpecialChars = "~`!@#$%^&*()_-+={}|\"\"<>,.?/";

        public static string CheckPasswordFormat(string password)
        {
            if (string.IsNullOrWhiteSpace(password))
                return "Please enter a password.";

            // Rules apply to the trimmed text, so "  Ab1!xxxxxxx  " is judged on its 11 inner
            // characters and fails the length rule.
            string p = password.Trim();

            if (p.Length < 12)
                return "Please enter at least 12 letters, numbers, and special characters for your password.";

            if (!p.Any(char.IsDigit))
                return "Please enter at least one number as part of your password.";

            if (!p.Any(char.IsLower))
                return "Please enter at least one lowercase letter as part of your password.";

            if (!p.Any(char.IsUpper))
                return "Please enter at least one uppercase letter as part of your password.";

            if (p.IndexOfAny(SpecialChars.ToCharArray()) < 0)
                return "Please enter at least one special character as part of your password.";

            return "";
        }
            

    }
}
