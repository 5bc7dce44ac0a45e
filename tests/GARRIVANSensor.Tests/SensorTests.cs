using System.Diagnostics;
using System.Linq;
using System.Threading;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Views.Controls.SkiaControls;
using Plugin.BLE;
using Xamarin.Forms;
using Xunit;

namespace GARRIVAN.Sensor.Tests
{
    /// <summary>
    /// The sensor jobs through the started app: find, connect, authenticate and configure the
    /// simulated sensors from the screens.
    /// </summary>
    [Collection("Process")]
    public class SensorTests : StartedApp
    {
        [Fact]
        public void ScanListsTheSensorsWithTheirSignalAndBluetoothOffWarnsAndGoesBack()
        {
            LoggedIn();
            Shows(Do("tap \"Device discovery\"", "tap Scan"), "row: Office 1", "row: Hallway 2");
            // The bars are drawn, so the test reads what the indicators were given: RSSI -60.
            var list = ((NavigationPage)Application.Current.MainPage).CurrentPage.FindByName<ListView>("DiscoveredDeviceList");
            Assert.All(list.TemplatedItems, cell => Assert.Equal(80f, ((ViewCell)cell).View.FindByName<SignalStrengthIndicator>("SignalIndicator").SignalStrength));

            Do("back");
            Bluetooth.IsOn = false;
            Shows(Do("tap \"Device discovery\""), "Bluetooth is turned off");
            Assert.Equal("Main menu", Title(Do("tap Done")));
        }

        [Fact]
        public void TappingASensorOpensSecurityInSensorModeAndFirmwareInBootLoaderMode()
        {
            CrossBluetoothLE.Current = new SimulatedBluetoothLE(new[]
            {
                new SimulatedSensor(DeviceType.FSP301, "Office 1"),
                new SimulatedSensor(DeviceType.FDP301SR, "Stairs", sensorMode: false)
            });
            LoggedIn();
            Assert.Equal("Device security", Title(Do("tap \"Device discovery\"", "tap Scan", "tap \"Office 1\"")));
            Assert.Equal("Update firmware", Title(Do("tap Cancel", "tap Scan", "tap Stairs")));
        }

        [Fact]
        public void AuthenticationMovesANewDeviceOntoTheJobsiteAndRefusesAWrongPassword()
        {
            LoggedIn();
            // A new device moved onto a new jobsite: the sensor then holds the jobsite's password.
            Connect("Office 1", "row: Configuration", "tap \"Tap to select a jobsite\"", "tap \"Create new\"",
                "type \"Jobsite name\" Plant", "type Password Site#2024", "tap Submit", "tap Plant", "toggle IsNewDeviceSwitch");
            Assert.Equal("Site#20240000000", Bluetooth.Sensors[0].Password);
            Do("back");
            Connect("Office 1", "row: Configuration", "toggle IsNewDeviceSwitch");
            Do("back");
            Shows(Connect("Hallway 2", "row: Configuration", "toggle SelectJobsiteSwitch"), "Hallway 2");
            Do("back");
            // Without a jobsite the factory password goes, which the Plant sensor no longer takes.
            Shows(Connect("Office 1", "The device did not accept the password"), "Device security");
        }

        [Fact]
        public void TheDeviceMenuLoadsTheSensorAndTellsWhenItHasNoContinuousDimming()
        {
            LoggedIn();
            Connect("Office 1", "row: Configuration", "toggle SelectJobsiteSwitch");
            Until("busy", gone: true);
            Shows(Do("tap Controls"), "Firmware version | 1.0", "Sensor level | 300 fc", "Dimmer level | 100%");
            Do("back", "back");
            Shows(Connect("Hallway 2", "row: Configuration", "toggle SelectJobsiteSwitch"), "busy", "Upload profile (disabled)");
            var screen = Until("does not support continuous dimming");
            Assert.DoesNotContain("busy", screen);
            Assert.DoesNotContain("(disabled)", screen);
        }

        void LoggedIn()
        {
            Start();
            Register("ann@example.com", "Secret#123");
            LogIn("ann@example.com", "Secret#123");
        }

        /// <summary>
        /// From the main menu or the devices page: scans, taps the sensor, sets up the security page
        /// and submits; returns the screen once it shows the text, then lets the page's 3 s password
        /// check pass.
        /// </summary>
        string Connect(string sensor, string shown, params string[] security)
        {
            if (Title(Phone.Screen()) == "Main menu")
                Do("tap \"Device discovery\"");
            Do("tap Scan", $"tap \"{sensor}\"");
            Do(security);
            Do("tap Submit");
            var screen = Until(shown);
            Do("wait 3");
            return screen;
        }

        /// <summary>The screen once it shows the text (or no longer does); the sensors answer off the main thread.</summary>
        string Until(string text, bool gone = false)
        {
            var clock = Stopwatch.StartNew();
            var screen = Phone.Screen();
            while (screen.Contains(text) == gone && clock.Elapsed.TotalSeconds < 15)
            {
                Thread.Sleep(100);
                screen = Phone.Screen();
            }
            Assert.True(screen.Contains(text) != gone, $"expected \"{text}\" {(gone ? "gone from" : "on")}\n{screen}");
            return screen;
        }
    }
}
