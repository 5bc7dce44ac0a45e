/*
 * Runs the account and settings journeys end to end through the StartedApp helpers. Each step
 * sends text commands through Do, Start, Register or LogIn, gets the screen back as text, and
 * checks it with Shows or Assert. Calling Start again within a test starts the app anew over the
 * same stored data, which is how the tests see what survives a restart: remembered logins,
 * language and engineering mode. The reset code is read from CloudLog, and the token is read and
 * planted through SecureStorage. The xUnit collection "Process" keeps these tests from running in
 * parallel with others in that collection.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xunit;

namespace GARRIVAN.Sensor.Tests
{
    /// <summary>
    /// The account and settings jobs (J01–J11) run from the start, on the phone, as a user runs them.
    /// </summary>
    [Collection("Process")]
    public class AccountJobsTests : StartedApp
    {
        /// <summary>
        /// The same address and password are used in every journey. The password is one that the
        /// register page accepts, unlike "secret" in the J03 test.
        /// </summary>
        const string Email = "ann@example.com", Password = "Secret#123";

        /// <summary>
        /// Starts the app afresh, registers the account and logs in, and returns the screen that
        /// follows. With rememberMe set, the next Start should skip the login.
        /// </summary>
        string LoggedIn(bool rememberMe = false)
        {
            Start();
            Register(Email, Password);
            return LogIn(Email, Password, rememberMe);
        }

        /// <summary>The account settings load their details after the page shows.</summary>
        string AccountSettings()
        {
            var screen = Do("tap \"Account settings\"");
            // Polls for up to 50 steps of 0.2 seconds (about ten seconds) until the email appears,
            // and returns the last screen even if it never does.
            for (var tries = 0; tries < 50 && !screen.Contains(Email); tries++)
                screen = Do("wait 0.2");
            return screen;
        }

        [Fact] // J01 (an unexpired token: StartTests)
        public async Task ARememberedUserWhoseTokenHasExpiredIsLoggedInAgainAtTheStart()
        {
            LoggedIn(rememberMe: true);
            var now = DateTime.UtcNow;
            // The token's notBefore is two hours ago and its expiry one hour ago, so it is already
            // expired. Planting it in place of the remembered one makes the next Start face an
            // expired login.
            var expired = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(notBefore: now.AddHours(-2), expires: now.AddHours(-1)));
            await SecureStorage.SetAsync("Token", expired);

            Shows(Start(), "Device discovery");
            // The start both reached device discovery and stored a different token, which shows
            // that it logged in again rather than reusing the expired token.
            Assert.NotEqual(expired, await SecureStorage.GetAsync("Token"));
        }

        [Fact] // J02
        public void LoggingInFlagsAnInvalidEmailShowsTheServicesMessageAndForgetsTheUserUnlessRemembered()
        {
            Start();
            Register(Email, Password);
            // Typing only "ann@" is enough for the page to flag the address before any login is
            // tried.
            Shows(Do("type Email ann@"), "Invalid email address.");
            Shows(LogIn(Email, "Wrong#123"), "The email or password is wrong.");
            Shows(LogIn(Email, Password), "Device discovery");

            // Rememberme was left off in this test, so a new start must show the login page
            // without the email filled in.
            var next = Start();
            Shows(next, "Log in");
            Assert.DoesNotContain(Email, next);
        }

        [Fact] // J03
        public void RegisterStaysDisabledWhileAFieldIsLeftEmptyOrThePasswordBreaksTheRule()
        {
            Start();
            // "secret" fails the password rule even though both password fields match and every
            // field is filled, so Register stays disabled.
            Shows(Do("tap \"Create new account\"", $"type \"Email *\" {Email}", "type \"Password *\" secret", "type \"Retype password *\" secret",
                "type \"First name *\" Ann", "type \"Last name *\" Lee"), "Invalid password", "Register (disabled)");
            // A valid password alone does not enable Register: blanking the first name with ""
            // keeps it disabled and shows the required-field message.
            Shows(Do($"type \"Password *\" {Password}", $"type \"Retype password *\" {Password}", "type \"First name *\" \"\""),
                "This field is required.", "Register (disabled)");
            Assert.DoesNotContain("Register (disabled)", Do("type \"First name *\" Ann"));

            Shows(Do("tap Register"), "Log in");
            Shows(LogIn(Email, Password), "Device discovery");
        }

        [Fact] // J04, J05
        public void AForgottenPasswordIsResetWithTheCodeTheServiceSent()
        {
            Start();
            Register(Email, Password);
            Shows(Do("tap \"Forgot password?\"", $"type Email {Email}", "tap Submit"), "Verification code");
            // The service writes the reset code into CloudLog. The regex captures the digits after
            // the account's address.
            var code = Regex.Match(CloudLog.ToString(), $"Reset code for {Email}: (\\d+)").Groups[1].Value;
            Shows(Do($"type \"Verification code\" {code}", "type \"New password\" Reset#999", "type \"Retype new password\" Reset#999",
                "tap \"Change password\"", "tap Cancel"), "Log in");

            // After the reset, the old password must fail and only the new one must log in.
            Shows(LogIn(Email, Password), "The email or password is wrong.");
            Shows(LogIn(Email, "Reset#999"), "Device discovery");
        }

        [Fact] // J06, J07
        public void AccountSettingsShowTheDetailsUpdateThemAndChangeThePassword()
        {
            LoggedIn();
            Do("tap Settings");
            Shows(AccountSettings(), "Ann", "Lee", "\uE835");
            Do("type \"Last name *\" Lovelace", "type \"Phone number\" 5550100", "tap PreferEmailButton", "tap Update", "tap Cancel");
            Shows(AccountSettings(), "Lovelace", "5550100", "\uE834");

            Shows(Do("tap \"Change password\"", "type Password New#12345", "type \"Retype password\" New#12345", "tap Update"),
                "Your password has been changed.");
            // Logging out after the change proves the new password is the one the service now
            // checks.
            Do("tap OK", "tap Cancel", "tap \"Log out\"", "tap OK");
            Shows(LogIn(Email, "New#12345"), "Device discovery");
        }

        [Fact] // J08
        public void LoggingOutShowsTheLoginPageAndTheNextStartDoesNotLogIn()
        {
            LoggedIn(rememberMe: true);
            Shows(Do("tap Settings", "tap \"Log out\""), "Do you want to log out?");
            Shows(Do("tap OK"), "Log in", "Create new account");

            var next = Start();
            Shows(next, "Log in");
            Assert.DoesNotContain(Email, next);
        }

        [Fact] // J09 (issue 8)
        public void FrenchChosenOnTheLanguagePageShowsOnPagesOpenedAfterAndAtTheNextStart()
        {
            LoggedIn();
            // The settings page already reads "Paramètres" right after French is chosen. The
            // following taps check pages opened later.
            Shows(Do("tap Settings", "tap Language", "tap Français"), "Paramètres");
            Shows(Do("tap Paramètres"), "Paramètres du compte", "Langue", "Français", "Se déconnecter");
            Shows(Do("tap \"À propos\""), "Mode ingénierie", "Désactivé");

            // The language survives a restart: the login page itself is in French.
            Shows(Start(), "Se connecter", "Créer un compte");
        }

        [Fact] // J10
        public void AboutShowsTheVersionAndKeepsEngineeringMode()
        {
            LoggedIn(rememberMe: true);
            // The About page shows the version as "major.minor.build (Build revision)", taken from
            // VersionTracking.
            Shows(Do("tap Settings", "tap About"), $"{VersionTracking.CurrentVersion} (Build {VersionTracking.CurrentBuild})", "Disabled");
            Shows(Do("toggle EngineeringModeSwitch"), "Enabled");

            Start();
            // After a restart the switch is still on, which shows that engineering mode is stored.
            // Turning it off and reopening About checks that the off state is kept too.
            Shows(Do("tap Settings", "tap About"), "EngineeringModeSwitch]: on");
            Do("toggle EngineeringModeSwitch", "back");
            Shows(Do("tap About"), "EngineeringModeSwitch]: off");
        }

        [Fact] // J11
        public void SettingsOffersTheLogOnceBluetoothHasLoggedAndTheLogListsItsLines()
        {
            LoggedIn();
            // Scanning finds "Office 1". Its lines then show up in the log reached from Settings.
            Shows(Do("tap \"Device discovery\"", "tap Scan"), "Office 1");
            Do("back");
            Shows(Do("tap Settings", "tap Log"), "Start scanning for devices", "Office 1");
        }
    }
}
