/*
 * Drives the started app against simulated sensors through its screens: scanning, the security
 * page, the configuration pages, renaming and profile upload. Connect walks from the menu or
 * device list to the security page, submits and waits with Until, because sensors answer off the
 * main thread and screens change some time later; Edit opens one setting, applies the changes and
 * saves. After an upload the tests reconnect and read the values back from the configuration page,
 * and several also inspect a simulated sensor's stored state through Bluetooth.Sensors, indexed in
 * the order the adapter was given its sensors.
 */
using System.Diagnostics;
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
            // The scan lists both sensors as rows before the signal indicators are read.
            Shows(Do("tap \"Device discovery\"", "tap Scan"), "row: Office 1", "row: Hallway 2");
            // The bars are drawn, so the test reads what the indicators were given: RSSI -60.
            var list = ((NavigationPage)Application.Current.MainPage).CurrentPage.FindByName<ListView>("DiscoveredDeviceList");
            // The indicator draws bars, so the test reads the value it was given; each row must
            // hold 80.
            Assert.All(list.TemplatedItems, cell => Assert.Equal(80f, ((ViewCell)cell).View.FindByName<SignalStrengthIndicator>("SignalIndicator").SignalStrength));

            Do("back");
            // Switched off after leaving the list, so reopening discovery hits the off check.
            Bluetooth.IsOn = false;
            Shows(Do("tap \"Device discovery\""), "Bluetooth is turned off");
            // Dismissing the warning goes back to the main menu rather than staying on discovery.
            Assert.Equal("Main menu", Title(Do("tap Done")));
        }

        [Fact]
        public void TappingASensorOpensSecurityInSensorModeAndFirmwareInBootLoaderMode()
        {
            // Set before the app starts, so its scan finds these two sensors, one of them outside
            // sensor mode.
            CrossBluetoothLE.Current = new SimulatedBluetoothLE(new[]
            {
                new SimulatedSensor(DeviceType.FSP301, "Office 1"),
                new SimulatedSensor(DeviceType.FDP301SR, "Stairs", sensorMode: false)
            });
            LoggedIn();
            Do("tap \"Device discovery\"", "tap Scan", "tap \"Office 1\"");
            // Until waits, since the page opens only after the sensor answers.
            Assert.Equal("Device security", Title(Until("Device security")));
            // Cancel returns to the device list, which is scanned again before the second sensor
            // is tapped.
            Do("tap Cancel", "tap Scan", "tap Stairs");
            Assert.Equal("Update firmware", Title(Until("Update firmware")));
        }

        [Fact]
        public void AuthenticationMovesANewDeviceOntoTheJobsiteAndRefusesAWrongPassword()
        {
            LoggedIn();
            // A new device moved onto a new jobsite: the sensor then holds the jobsite's password.
            Connect("Office 1", "row: Configuration", "tap \"Tap to select a jobsite\"", "tap \"Create new\"",
                "type \"Jobsite name\" Plant", "type Password Site#2024", "tap Submit", "tap Plant", "toggle IsNewDeviceSwitch");
            // The typed 9-character password arrives padded with zeros to 16 characters.
            Assert.Equal("Site#20240000000", Bluetooth.Sensors[0].Password);
            Do("back");
            // Office 1 now holds the Plant password, and connecting again still reaches the
            // configuration row.
            Connect("Office 1", "row: Configuration", "toggle IsNewDeviceSwitch");
            Do("back");
            // Hallway 2 never joined the jobsite, so it is reached with the jobsite switch turned
            // off.
            Shows(Connect("Hallway 2", "row: Configuration", "toggle SelectJobsiteSwitch"), "Hallway 2");
            Do("back");
            // Without a jobsite the factory password goes, which the Plant sensor no longer takes.
            Shows(Connect("Office 1", "The device did not accept the password"), "Device security");

            // A password that cannot be written is a pairing error.
            Do("tap Done", "tap Cancel");
            // Only the second sensor, Hallway 2, fails writes, so the password write fails for
            // that one.
            Bluetooth.Sensors[1].FailWrites = true;
            Shows(Connect("Hallway 2", "Pairing with the device failed"), "Device security");
        }

        [Fact]
        public void TheDeviceMenuLoadsTheSensorAndTellsWhenItHasNoContinuousDimming()
        {
            LoggedIn();
            Connect("Office 1", "row: Configuration", "toggle SelectJobsiteSwitch");
            // The device menu loads in the background; its values are read only once busy is gone.
            Until("busy", gone: true);
            Shows(Do("tap Controls"), "Firmware version | 1.0", "Sensor level | 300 fc", "Dimmer level | 100%");
            Do("back", "back");
            // Right after the connect the page is still loading, shown by busy and a disabled
            // Upload profile.
            Shows(Connect("Hallway 2", "row: Configuration", "toggle SelectJobsiteSwitch"), "busy", "Upload profile (disabled)");
            var screen = Until("does not support continuous dimming");
            // Once the message appears the load is done, so busy and the disabled state are gone.
            Assert.DoesNotContain("busy", screen);
            Assert.DoesNotContain("(disabled)", screen);
        }

        [Fact]
        public void EachSettingOfBothFamiliesIsChangedSavedUploadedAndReadBack()
        {
            LoggedIn();
            Connect("Office 1", "row: Configuration", "toggle SelectJobsiteSwitch");
            Do("tap Configuration");
            Edit("High mode", "slide PropertySlider 7");
            Edit("Low mode", "slide PropertySlider 2");
            Edit("Time delay", "slide PropertySlider 10");
            Edit("Cut-off", "toggle CutOffHoursShownSwitch", "slide PropertySlider 30");
            Edit("Sensitivity", "pick SensitivityPicker Medium");
            Edit("Hold-off", "toggle HoldOffEnabledSwitch", "toggle HoldOffAutoManualSwitch", "slide PropertySlider 50");
            Edit("Ramp up", "toggle RampUpEnabledSwitch", "slide PropertySlider 20");
            Edit("Fade down", "toggle FadeDownEnabledSwitch", "slide PropertySlider 15");
            Edit("Photocell", "toggle PhotoCellEnabledSwitch", "slide PropertySlider 100");
            // Toggled on the page itself, not through Edit; the day and night settings after it
            // are edited with the switch on.
            Do("toggle ContinuousDimmingEnabledSwitch");
            Edit("DayOccupiedTargetGARRIVANCell", "slide PropertySlider 60");
            Edit("DayOccupiedTimeDelayGARRIVANCell", "slide PropertySlider 12");
            Edit("DayUnoccupiedFixedLevelGARRIVANCell", "slide PropertySlider 3");
            Edit("DayUnoccupiedCutOffGARRIVANCell", "toggle UnoccupiedCutOffEnableSwitch", "slide PropertySlider 20");
            Edit("NightOccupiedTargetGARRIVANCell", "slide PropertySlider 40");
            Edit("NightOccupiedTimeDelayGARRIVANCell", "slide PropertySlider 8");
            Edit("NightUnoccupiedFixedLevelGARRIVANCell", "toggle IsFixedLevelSwitch", "slide PropertySlider 25");
            Edit("NightUnoccupiedCutOffGARRIVANCell", "toggle UnoccupiedCutOffEnableSwitch", "slide PropertySlider 25");
            // Upload returns to the device page, which shows the Configuration row again.
            Shows(Do("tap Upload"), "row: Configuration");
            // The simulated sensor's raw continuous-dimming block after the upload, compared
            // whole.
            Assert.Equal(new byte[] { 1, 60, 12, 0xFF, 30, 20, 40, 8, 25, 0, 25 }, Bluetooth.Sensors[0].ContinuousDimming);
            Do("back");
            // A fresh connect makes the configuration page show what the sensor sends back, not
            // what was edited.
            Connect("Office 1", "row: Configuration", "toggle SelectJobsiteSwitch");
            // The four day labels repeat for the night group; the second set of rows carries the
            // night values.
            Shows(Do("tap Configuration"), Row("High mode", "7.0 V"), Row("Low mode", "2.0 V"), Row("Time delay", "10 min"),
                Row("Cut-off", "0 h 30 min"), Row("Sensitivity", "Medium"), Row("Hold-off", "50 fc"), Row("Ramp up", "20 s"),
                Row("Fade down", "15 s"), Row("Photocell", "100 fc"), "switch [ContinuousDimmingEnabledSwitch]: on",
                Row("Occupied target", "60 fc"), Row("Occupied time delay", "12 min"), Row("Unoccupied target", "3.0 V"), Row("Unoccupied cut-off", "20 min"),
                Row("Occupied target", "40 fc"), Row("Occupied time delay", "8 min"), Row("Unoccupied target", "25 fc"), Row("Unoccupied cut-off", "25 min"));

            Do("back", "back");
            // Hallway 2 has no continuous dimming, so each connect stops on that message, which
            // Done dismisses.
            Connect("Hallway 2", "does not support continuous dimming", "toggle SelectJobsiteSwitch");
            Do("tap Done", "tap Configuration");
            Edit("High mode", "slide PropertySlider 80");
            Edit("Low mode", "slide PropertySlider 30");
            Edit("Time delay (DALI)", "slide PropertySlider 20");
            Edit("Time delay (0-10 V)", "slide PropertySlider 12");
            // The extended switch is turned on before the fade time is picked.
            Edit("Fade time", "toggle FadeTimeExtendedSwitch", "pick FadeTimePicker 2");
            Edit("Fade rate", "pick FadeRatePicker 89.4");
            Edit("Cut-off", "slide PropertySlider 3");
            Edit("Sensitivity", "pick SensitivityPicker Low");
            Edit("Hold-off", "toggle HoldOffEnabledSwitch", "toggle HoldOffAutoManualSwitch", "slide PropertySlider 60");
            Edit("Ramp up", "toggle RampUpEnabledSwitch", "slide PropertySlider 30");
            Edit("Fade down", "toggle FadeDownEnabledSwitch", "slide PropertySlider 40");
            Edit("Photocell", "toggle PhotoCellEnabledSwitch", "slide PropertySlider 200");
            Do("tap Upload", "tap Done", "back");
            Connect("Hallway 2", "does not support continuous dimming", "toggle SelectJobsiteSwitch");
            // The FDP values come back in the FDP's units, percent for levels and minutes and
            // seconds for the DALI delay.
            Shows(Do("tap Done", "tap Configuration"), Row("High mode", "80%"), Row("Low mode", "30%"), Row("Time delay (DALI)", "20 min 0 s"),
                Row("Time delay (0-10 V)", "12 min"), Row("Fade time", "2 s"), Row("Fade rate", "89.4"), Row("Cut-off", "3 h 0 min"),
                Row("Sensitivity", "Low"), Row("Hold-off", "60 fc"), Row("Ramp up", "30 s"), Row("Fade down", "40 s"), Row("Photocell", "200 fc"));
            // The trailing newline makes the picker match exactly 2 and nothing that merely starts
            // with it.
            Shows(Do("tap \"Fade time\""), "picker [FadeTimePicker]: 2\n");
        }

        [Fact]
        public void RenamingSendsTheNameToTheSensorAndAnEmptyNameIsRefused()
        {
            LoggedIn();
            Connect("Office 1", "row: Configuration", "toggle SelectJobsiteSwitch");
            // The typed text is an empty pair of quotes, giving an empty name.
            Do("tap Configuration", "tap EditNameButton", "type \"Device name\" \"\"");
            // The second tap submits the name, which is refused before anything is written.
            Shows(Do("tap EditNameButton"), "The device name cannot be empty");
            Assert.Equal("Office 1", Bluetooth.Sensors[0].Name);
            // A long name is shortened on its way to the sensor, which keeps Lobby North.
            Do("tap Done", "type \"Device name\" \"Lobby North Wing\"", "tap EditNameButton");
            Assert.Equal("Lobby North", Bluetooth.Sensors[0].Name);
            // A name the sensor does not take is reported, and the page keeps the sensor's name.
            Bluetooth.Sensors[0].FailWrites = true;
            // Writes fail from here, so this rename to Lab cannot reach the sensor.
            var failed = Do("tap EditNameButton", "type \"Device name\" Lab", "tap EditNameButton");
            Shows(failed, "The device's name could not be changed");
            // The page keeps the sensor's current name rather than the one typed.
            Assert.Equal("Lobby North", Title(failed));
            // Writes work again before the rescan, which lists the sensor under the name it holds.
            Bluetooth.Sensors[0].FailWrites = false;
            Shows(Do("tap Done", "back", "back", "tap Scan"), "row: Lobby North");
        }

        [Fact]
        public void TestLevelOnTheHighModePageSetsTheLoadOfEitherFamily()
        {
            LoggedIn();
            Connect("Office 1", "row: Configuration", "toggle SelectJobsiteSwitch");
            Do("tap Configuration", "tap \"High mode\"", "slide PropertySlider 7", "tap \"Test level\"");
            // The FSP's high mode of 7 V reaches the sensor as load level 70.
            Assert.Equal(70, Bluetooth.Sensors[0].LoadLevel);
            // Test level is offered only on the high-mode page.
            Assert.DoesNotContain("Test level", Do("tap Cancel", "tap \"Low mode\""));
            Do("tap Cancel", "back", "back");
            Connect("Hallway 2", "does not support continuous dimming", "toggle SelectJobsiteSwitch");
            Do("tap Done", "tap Configuration", "tap \"High mode\"", "slide PropertySlider 80", "tap \"Test level\"");
            // The FDP's 80% reaches the sensor as load level 80.
            Assert.Equal(80, Bluetooth.Sensors[1].LoadLevel);
            Assert.DoesNotContain("Test level", Do("tap Cancel", "tap \"Low mode\""));
        }

        [Fact]
        public void TheSensorsSettingsAreSavedAsANewProfileAndOverASavedOne()
        {
            LoggedIn();
            Connect("Office 1", "row: Configuration", "toggle SelectJobsiteSwitch");
            // Save as new stores the sensor's current settings under Offices; Cancel then returns
            // to the configuration page.
            Do("tap Configuration", "tap Save", "tap \"Save as new\"", "type \"Profile name\" Offices", "tap Done", "tap Cancel");
            Edit("High mode", "slide PropertySlider 6");
            // Saving now offers the saved profiles, Offices among them.
            Shows(Do("tap Save"), "row: Offices");
            // Choosing Offices overwrites it and returns to the sensor's page.
            Assert.Equal("Office 1", Title(Do("tap Offices")));
            // The saved profile holds the 6.0 V set after it was first made.
            Shows(Do("back", "back", "back", "tap \"Device profiles\"", "tap Offices"), Row("High mode", "6.0 V"));
        }

        [Fact]
        public void ASavedProfileIsUploadedToTheSensor()
        {
            LoggedIn();
            // The profile is made and edited in Device profiles, before any sensor is connected.
            Do("tap \"Device profiles\"", "tap New", "type \"Profile name\" Offices", "tap Done", "tap Offices");
            Edit("High mode", "slide PropertySlider 6");
            Do("toggle ContinuousDimmingEnabledSwitch");
            Edit("DayOccupiedTargetGARRIVANCell", "slide PropertySlider 60");
            Do("tap Save", "back");
            Connect("Office 1", "row: Configuration", "toggle SelectJobsiteSwitch");
            Shows(Do("tap \"Upload profile\"", "tap Offices", "tap Upload"), "row: Configuration");
            // High mode 6 arrives in the first configuration byte as 60, as 7 gave 70 in the test
            // level test.
            Assert.Equal(60, Bluetooth.Sensors[0].Configuration[0]);
            // The whole continuous-dimming block is compared, with the 60 set above second.
            Assert.Equal(new byte[] { 1, 60, 5, 0xFF, 10, 0, 30, 5, 0xFF, 10, 0 }, Bluetooth.Sensors[0].ContinuousDimming);
        }

        /// <summary>
        /// Logs in without remember-me; each test starts the app and registers afresh.
        /// </summary>
        void LoggedIn()
        {
            Start();
            Register("ann@example.com", "Secret#123");
            LogIn("ann@example.com", "Secret#123");
        }

        /// <summary>On the configuration page: opens the setting, changes it and saves it.</summary>
        void Edit(string setting, params string[] changes)
        {
            Do($"tap \"{setting}\"");
            Do(changes);
            Do("tap Save");
        }

        /// <summary>
        /// The trailing newline makes the value match the whole label, so 20 min cannot match 20
        /// min 0 s.
        /// </summary>
        static string Row(string setting, string value) => $"label: {setting}\n  label: {value}\n";

        /// <summary>
        /// From the main menu or the devices page: scans, taps the sensor, sets up the security page
        /// and submits; returns the screen once it shows the text, then lets the page's 3 s password
        /// check pass.
        /// </summary>
        string Connect(string sensor, string shown, params string[] security)
        {
            // Starting from the main menu opens discovery first; from the devices page the scan is
            // already at hand.
            if (Title(Phone.Screen()) == "Main menu")
                Do("tap \"Device discovery\"");
            Do("tap Scan", $"tap \"{sensor}\"");
            // The security page opens only once the sensor has answered, so it is waited for.
            Until("Device security");
            Do(security);
            Do("tap Submit");
            // The text passed in tells a successful connect apart from each kind of refusal.
            var screen = Until(shown);
            Do("wait 3");
            return screen;
        }

        /// <summary>The screen once it shows the text (or no longer does); the sensors answer off the main thread.</summary>
        string Until(string text, bool gone = false)
        {
            // Polls every 100 ms for up to 15 s; with gone false, polling goes on while the text
            // is absent, and with gone true while it is present.
            var clock = Stopwatch.StartNew();
            var screen = Phone.Screen();
            while (screen.Contains(text) == gone && clock.Elapsed.TotalSeconds < 15)
            {
                Thread.Sleep(100);
                screen = Phone.Screen();
            }
            // When time runs out the assert fails with the expectation and the last screen it saw.
            Assert.True(screen.Contains(text) != gone, $"expected \"{text}\" {(gone ? "gone from" : "on")}\n{screen}");
            return screen;
        }
    }
}
