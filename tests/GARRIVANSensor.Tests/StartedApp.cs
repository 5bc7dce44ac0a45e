using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CloudService;
using GARRIVAN.Sensor.API.Security;
using GARRIVAN.Sensor.Droid;
using PhoneStandIn;
using Plugin.BLE;
using Xunit;

namespace GARRIVAN.Sensor.Tests
{
    /// <summary>
    /// The app as the README starts it: the phone stand-in launches the Android head, beside the
    /// account service stand-in, with the default simulated sensors and a fresh data folder. Tests
    /// that use it are in the "Process" collection.
    /// </summary>
    public class StartedApp : IAsyncLifetime
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "garrivan-" + Guid.NewGuid());
        IAsyncDisposable service;

        protected Phone Phone { get; private set; }

        /// <summary>What the account service wrote (reset codes).</summary>
        protected StringWriter CloudLog { get; } = new StringWriter();

        protected SimulatedBluetoothLE Bluetooth => (SimulatedBluetoothLE)CrossBluetoothLE.Current;

        public virtual async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("GARRIVAN_DATA", Directory.CreateDirectory(data).FullName);
            string address;
            (address, service) = await AccountService.Start(log: CloudLog);
            Environment.SetEnvironmentVariable("GARRIVAN_CLOUD_URL", address);
            CloudAuthScheme.JWTToken = null;
            CrossBluetoothLE.Current = null;
        }

        public async Task DisposeAsync()
        {
            Phone?.Dispose();
            await service.DisposeAsync();
            Environment.SetEnvironmentVariable("GARRIVAN_DATA", null);
            Environment.SetEnvironmentVariable("GARRIVAN_CLOUD_URL", null);
            Directory.Delete(data, true);
        }

        /// <summary>Starts the app (or starts it anew) and returns the first screen.</summary>
        protected string Start()
        {
            if (Phone == null)
                Phone = Phone.Start(typeof(SplashActivity).Assembly);
            else
                Phone.Restart();
            return Phone.Screen();
        }

        protected string Do(params string[] commands)
        {
            var screen = string.Empty;
            foreach (var command in commands)
                screen = Phone.Do(command);
            return screen;
        }

        /// <summary>Registers an account from the login page and returns to it.</summary>
        protected string Register(string email, string password) => Do(
            "tap \"Create new account\"", $"type \"Email *\" {email}", $"type \"Password *\" {password}",
            $"type \"Retype password *\" {password}", "type \"First name *\" Ann", "type \"Last name *\" Lee", "tap Register");

        /// <summary>Logs in from the login page.</summary>
        protected string LogIn(string email, string password, bool rememberMe = false)
        {
            Do($"type Email {email}", $"type Password {password}");
            if (rememberMe)
                Do("toggle RememberMeCheckBox");
            return Do("tap \"Log in\"");
        }

        protected static void Shows(string screen, params string[] texts)
        {
            foreach (var text in texts)
                Assert.True(screen.Contains(text), $"expected \"{text}\" on\n{screen}");
        }

        protected static string Title(string screen) => Regex.Match(screen, "^[^!\\n].*", RegexOptions.Multiline).Value;
    }
}
