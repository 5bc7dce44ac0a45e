using System.Text.RegularExpressions;

namespace GARRIVAN.Sensor.Helpers
{
    /// <summary>
    /// Checks of the values typed into the account and jobsite forms; a null value is invalid,
    /// but for the phone number, which may be left out.
    /// </summary>
    public static class ValidationHelper
    {
        // At least 8 characters, with a letter, a digit and one of $@!%*#?&, and nothing else.
        const string Password = @"^(?=.*[a-zA-Z])(?=.*\d)(?=.*[$@$!%*#?&])[a-zA-Z\d$@$!%*#?&]{8,}$";

        public static bool IsValidEmail(string email)
            => email != null && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool IsValidPhone(string phone)
            => string.IsNullOrWhiteSpace(phone) || Regex.IsMatch(phone.Trim(), @"^\+?[\d\s().-]{7,20}$");

        public static bool IsValidPassword(string password)
            => password != null && Regex.IsMatch(password, Password);

        public static bool IsValidPasswordIgnoreCase(string password)
            => password != null && Regex.IsMatch(password, Password, RegexOptions.IgnoreCase);

        /// <summary>
        /// The code the account service e-mails for a password reset: six digits.
        /// </summary>
        public static bool IsValidVerificationCode(string code)
            => code != null && Regex.IsMatch(code.Trim(), @"^\d{6}$");
    }
}
