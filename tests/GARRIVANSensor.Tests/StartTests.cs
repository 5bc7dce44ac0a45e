/*
 * Checks that a first start shows the login page, and that after a remembered login a restart
 * opens the main menu directly.
 */
using Xunit;

namespace GARRIVAN.Sensor.Tests
{
    [Collection("Process")]
    public class StartTests : StartedApp
    {
        [Fact]
        public void TheLoginPageShowsWithNoRememberedUserAndTheMainMenuWithOne()
        {
            Shows(Start(), "Log in", "Create new account");
            Register("ann@example.com", "Secret#123");
            Shows(LogIn("ann@example.com", "Secret#123", rememberMe: true), "Device discovery");

            Shows(Start(), "Device discovery", "Settings");
        }
    }
}
