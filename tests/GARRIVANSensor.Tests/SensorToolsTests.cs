/*
 * Drives the app by screen commands to a connected sensor's controls, firmware pages, jobsite
 * change and engineering tools, then checks both the screen text and the state held by the
 * SimulatedSensor. Each test registers and logs in first, and most then open Office 1's menu. The
 * helpers read a countdown from the screen and poll for text under a time limit.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.ViewModels;
using Plugin.BLE;
using Xamarin.Forms;
using Xunit;

namespace GARRIVAN.Sensor.Tests
{
    /// <summary>
    /// The device tools (J22–J31) as a user reaches them: logged in, a simulated sensor found,
    /// connected and authenticated.
    /// </summary>
    [Collection("Process")]
    public class SensorToolsTests : StartedApp
    {
        /// <summary>
        /// Read anew from CrossBluetoothLE.Current on each use, so it follows whatever Bluetooth
        /// object is current then.
        /// </summary>
        SimulatedSensor Office => Bluetooth.Sensors[0];

        /// <summary>
        /// Register must run before LogIn, since LogIn types into the login page that Register
        /// returns to.
        /// </summary>
        void LoggedIn()
        {
            Start();
            Register("ann@example.com", "Secret#123");
            LogIn("ann@example.com", "Secret#123");
        }

        /// <summary>Opens Office 1's menu, with the factory password and no jobsite.</summary>
        string Connected() =>
            Do("tap \"Device discovery\"", "tap Scan", "tap \"Office 1\"", "toggle SelectJobsiteSwitch", "tap Submit", "wait 1");

        /// <summary>
        /// Takes the first number followed by " s"; a screen showing "119 s" gives 119. With no
        /// match the group is empty and int.Parse throws.
        /// </summary>
        static int Seconds(string screen) => int.Parse(Regex.Match(screen, "(\\d+) s\\b").Groups[1].Value);

        /// <summary>Waits, a second at a time, for the text to show.</summary>
        string Until(string text, int seconds = 20)
        {
            // A zero wait reads the screen first, so text already shown returns without a
            // one-second wait.
            var screen = Do("wait 0");
            // Stops at the first screen holding the text or once the stopwatch passes the limit,
            // waiting one second per pass.
            for (var clock = Stopwatch.StartNew(); !screen.Contains(text) && clock.Elapsed.TotalSeconds < seconds;)
                screen = Do("wait 1");
            // Fails with the last screen if the text never appeared.
            Shows(screen, text);
            return screen;
        }

        [Fact]
        public void ATimedTestModeReachesTheSensorAndCountsDown()
        {
            LoggedIn();
            Connected();
            Shows(Do("tap Controls"), "Test mode | Off");
            // The slider value 2 gives the "2 min" duration checked below.
            Do("tap \"Test mode\"", "slide PropertySlider 2");
            var screen = Do("tap Start", "wait 1");
            Shows(screen, "2 min");
            var left = Seconds(screen);
            Assert.InRange(left, 1, 119);
            // The sensor must hold between 100 and 120 of the two minutes' 120 seconds.
            Assert.InRange(Office.TestModeSeconds, 100, 120);
            // A second later, the shown count must be below the earlier reading.
            Assert.InRange(Seconds(Do("wait 1", "tap Done")), 1, left - 1);
        }

        [Fact]
        public void TheDimmerLevelAndAFlashReachTheSensor()
        {
            LoggedIn();
            Connected();
            // The slider labelled 1× sets the flash count, so 3 reaches FlashCount after Flash.
            Do("tap Controls", "tap \"Dimmer level\"", "slide \"100%\" 40", "slide \"1×\" 3", "tap Flash");
            Assert.Equal(40, Office.LoadLevel);
            Assert.Equal(3, Office.FlashCount);
            Shows(Do("tap Done"), "Dimmer level | 40%");
            // The trailing newline makes the match exact, so 40 passes but a value such as 400
            // does not.
            Shows(Do("tap \"Dimmer level\""), "slider [PropertySlider]: 40\n");
            // The more button steps the level by one, from 40 to 41.
            Do("tap SliderMoreButton", "wait 1");
            Assert.Equal(41, Office.LoadLevel);
        }

        [Fact]
        public void TheFirmwarePageShowsTheSensorsVersions()
        {
            LoggedIn();
            Connected();
            Shows(Do("tap Controls", "tap \"Firmware version\""), "FSP301", "Hardware version\n  label: 3", "Firmware version\n  label: 1.0", "Boot code version\n  label: 2.0");
        }

        [Fact]
        public void FirmwareUpdatesFromSensorModeWithProgressAndReturnsToTheScan()
        {
            LoggedIn();
            Connected();
            Shows(Do("tap \"Update firmware\""), "Current firmware\n  label: 1.0", "v1.0", "FSP_v1.0.bin");
            Do("tap \"Start update\"");
            Until("updated successfully");
            // Reads Percent from the view model bound to the page on top of the navigation stack.
            Assert.Equal(100, ((DeviceUpdateFirmwarePageViewModel)((NavigationPage)Application.Current.MainPage).CurrentPage.BindingContext).Percent);
            Assert.Equal(512, Office.Firmware.Length);
            Assert.Equal("Devices", Title(Do("tap Done")));
            Assert.True(Office.IsSensorMode);
        }

        [Fact]
        public void ASensorInBootLoaderModeUpdatesWithoutLogin_AnUpdateThatFailsShowsAndReturns()
        {
            // Stairs starts outside sensor mode and refuses the update with this code, which
            // causes the first failure.
            var stairs = new SimulatedSensor(DeviceType.FDP301, "Stairs", sensorMode: false) { RefuseUpdateWith = 0x00C6 };
            // Set before LoggedIn so that the scan finds only Stairs.
            CrossBluetoothLE.Current = new SimulatedBluetoothLE(new[] { stairs });
            LoggedIn();
            Shows(Do("tap \"Device discovery\"", "tap Scan", "tap Stairs"), "Update firmware", "FDP Series_v1.0.bin");
            Do("tap \"Start update\"");
            Until("The firmware update failed");
            Assert.Equal("Devices", Title(Do("tap Done")));

            // So does an announcement the sensor does not take, and a sequence the app cannot hear.
            stairs.RefuseUpdateWith = 0;
            // Each action switches one fault on or off, so the failure path runs once per fault
            // and clears it before the next.
            foreach (var fail in new Action<bool>[] { on => stairs.FailWrites = on, on => stairs.FailListening = on })
            {
                fail(true);
                Do("tap Scan", "tap Stairs", "tap \"Start update\"");
                Until("The firmware update failed");
                Assert.Equal("Devices", Title(Do("tap Done")));
                fail(false);
            }

            // With every fault cleared, the same steps must now succeed.
            Do("tap Scan", "tap Stairs", "tap \"Start update\"");
            Until("updated successfully");
            Assert.Equal(512, stairs.Firmware.Length);
        }

        [Fact]
        public void AMoveToAnotherJobsiteGivesTheSensorThatJobsitesPassword()
        {
            LoggedIn();
            Do("tap Jobsites");
            foreach (var (site, password) in new[] { ("Site A", "Alpha#123"), ("Site B", "Bravo#456") })
                Do("tap \"Create new\"", $"type JobsiteNameEntry {site}", $"type JobsitePasswordEntry {password}", "tap Submit");
            // Site A is assigned with IsNewDeviceSwitch toggled, and then Change jobsite moves the
            // sensor to Site B.
            Do("back", "tap \"Device discovery\"", "tap Scan", "tap \"Office 1\"", "tap \"Tap to select a jobsite\"", "tap \"Site A\"",
                "toggle IsNewDeviceSwitch", "tap Submit", "wait 1", "tap \"Change jobsite\"");
            Assert.Equal("Office 1", Title(Do("tap \"Site B\"")));
            // Only the start of the stored password is compared with Site B's password.
            Assert.StartsWith("Bravo#456", Office.Password);
        }

        [Fact]
        public void EngineeringModeOffersTheUPCToolAndZeroCrossCalibration()
        {
            LoggedIn();
            // The two back steps leave About and Settings before connecting, so Advanced offers
            // the engineering tools.
            Do("tap Settings", "tap About", "toggle EngineeringModeSwitch", "back", "back");
            Connected();
            Shows(Do("tap Advanced"), "UPC tool", "Zero-crossing calibration");

            Shows(Do("tap \"UPC tool\"", "pick WriteUPCPicker FSP-311"), "(FSP-301)");
            Do("pick WriteUPCPicker FSP-301", "tap Write");
            // Writing with FSP-301 picked stores these digits, and Read must show them again.
            Assert.Equal("784112001629", Office.UPC);
            Shows(Do("tap Read"), "784112001629");

            Do("tap Done", "tap \"Zero-crossing calibration\"", "tap Calibrate");
            Assert.True(Office.ZeroCrossCalibrated);
        }
    }
}
