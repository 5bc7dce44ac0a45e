/*
 * Drives the sensor service, the BLE service under it and the boot loader service against a
 * simulated adapter holding three sensors, which each test installs afresh. Every test that
 * connects first scans and stops the scan, and ConnectAndLogIn adds the login where an
 * authenticated device is needed. Waits on events go through Next, and each wait is set up before
 * the call that raises its event so no reply slips past. Uploads are judged by what the sensor
 * sends back on a later read, not by the object that was sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using GARRIVAN.Sensor.BLE;
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.BLE.EventArgs;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.Models;
using Plugin.BLE;
using Xunit;

namespace GARRIVAN.Sensor.Tests
{
    /// <summary>
    /// The sensor service as the app builds it against simulated sensors, a fresh adapter for each
    /// test: what no job test pins (the level rounding, continuous dimming read back, the 10 V delay
    /// flag, the name decode that stops at the first zero, links that fail or belong to another
    /// service, the boot loader's state once its link ends).
    /// </summary>
    [Collection("Process")]
    public class BluetoothTests : IDisposable
    {
        /// <summary>
        /// The only sensor built with continuous dimming, so the FSP upload test targets it; it is
        /// also the one made to fail links and renamed.
        /// </summary>
        private readonly SimulatedSensor office = new SimulatedSensor(DeviceType.FSP301, "Office 1", continuousDimming: true);
        private readonly SimulatedSensor hallway = new SimulatedSensor(DeviceType.FDP301, "Hallway 2");
        /// <summary>
        /// Starts outside sensor mode, which is what the boot loader test relies on to see the boot
        /// loader reported as loaded once linked.
        /// </summary>
        private readonly SimulatedSensor stairs = new SimulatedSensor(DeviceType.FDP301, "Stairs", sensorMode: false);
        private readonly IBLEService ble;
        private readonly ISensorService sensor;

        public BluetoothTests()
        {
            // xUnit builds a new instance for every test, so each test gets its own adapter and
            // sensors in their starting state.
            CrossBluetoothLE.Current = new SimulatedBluetoothLE(new[] { office, hallway, stairs });
            ble = BLEServiceBuilder.Create().Build();
            // The sensor service sits on the same BLE service the tests scan and connect with, so
            // it acts on the link they make.
            sensor = SensorServiceBuilder.Create().WithBLEService(ble).Build();
        }

        public void Dispose()
        {
            // Cleared so no later test in the process runs against this adapter.
            CrossBluetoothLE.Current = null;
        }

        [Fact]
        public async Task UploadedFspProfileWithContinuousDimmingReadsBack()
        {
            var fsp = await ConnectAndLogIn(office);
            var changed = new FSPProfile
            {
                HighMode = 1, TimeDelay = 15, CutOffEnabled = true, CutOffMinutes = 30, Sensitivity = Sensitivity.Medium,
                RampUpEnabled = true, RampUp = 12, ContinuousDimmingEnabled = true, DayOccupiedTarget = 40,
                DayOccupiedTimeDelay = 10, DayUnoccupiedTargetFixedLevel = 2, NightUnoccupiedTargetLightLevelEnabled = true,
                NightUnoccupiedTargetLightLevel = 50
            };
            // As the high-mode page's "more" button does: 1.5999999999999999.
            for (var i = 0; i < 3; i++)
                changed.HighMode += 0.2;

            // The loop above adds 0.2 three times to 1, leaving 1.5999999999999999, yet the sensor
            // reads back exactly 1.6, so the level is rounded somewhere on the way.
            await sensor.UploadProfile(changed, true);
            // Subscribed before the requests that trigger it; a reply raised before subscribing
            // would go unseen and the wait would time out after 30 s.
            var cdReply = Reply(SensorBLEMessageID.CDConfigurationInfo);
            await sensor.GetProfile();
            await sensor.RequestData(SensorBLEMessageID.CDConfigurationInfo);
            // Only the continuous-dimming reply, requested last, is awaited before the profile is
            // read.
            await cdReply;

            var read = fsp.Profile;
            Assert.Equal(1.6, read.HighMode);
            // LowModeEnabled and CutOffHours were never set on the uploaded profile, so they come
            // back as off and zero.
            Assert.False(read.LowModeEnabled);
            Assert.Equal(new[] { 15, 0, 30, 12 }, new[] { (int)read.TimeDelay, read.CutOffHours, read.CutOffMinutes, read.RampUp });
            Assert.Equal(Sensitivity.Medium, read.Sensitivity);
            Assert.True(read.ContinuousDimmingEnabled);
            Assert.Equal(new[] { 40, 10, 50 }, new[] { read.DayOccupiedTarget, read.DayOccupiedTimeDelay, read.NightUnoccupiedTargetLightLevel });
            Assert.Equal(2.0, read.DayUnoccupiedTargetFixedLevel);
        }

        [Fact]
        public async Task UploadedFdpDelaysReadBackEachOnItsOwn()
        {
            var fdp = await ConnectAndLogIn(hallway);
            var changed = new FDPProfile
            {
                HighModeFDP = 80, TimeDelay10VEnabled = true, TimeDelay10VMinutes = 5, TimeDelayDALIEnabled = true,
                TimeDelayDALIMinutes = 35, TimeDelayDALISeconds = 20, CutOffEnabled = true, CutOffHours = 2,
                FadeTimeExtended = true, FadeRate = 358
            };

            await sensor.UploadProfile(changed);
            // Both waits are made before GetProfile so neither the message nor the update event
            // can fire unseen.
            var reply = Reply(SensorBLEMessageID.FDPSensorConfigurationInfo);
            var updated = Next<SensorDeviceEventArgs>(h => sensor.ProfileUpdatedEvent += h);
            await sensor.GetProfile();
            await reply;
            // The update event carries the very device object ConnectAndLogIn returned.
            Assert.Same(fdp, (await updated).Device);

            var read = (FDPProfile)fdp.Profile;
            Assert.Equal(80, read.HighModeFDP);
            Assert.False(read.LowModeEnabledFDP);
            Assert.True(read.TimeDelay10VEnabled);
            // The 10 V and DALI delays are separate settings, and each returns its own minutes, so
            // neither write overwrote the other.
            Assert.Equal(new[] { 5, 35, 20, 2 }, new[] { (int)read.TimeDelay10VMinutes, read.TimeDelayDALIMinutes, read.TimeDelayDALISeconds, read.CutOffHours });
        }

        [Fact]
        public async Task RenamedSensorAnswersWithItsNewName()
        {
            var fsp = await ConnectAndLogIn(office);
            await sensor.ChangeName("Lab 3");
            var reply = Reply(SensorBLEMessageID.DeviceName);
            await sensor.RequestData(SensorBLEMessageID.DeviceName);
            await reply;

            // Lab 3 is shorter than Office 1, so reading it back exactly shows none of the old
            // name's tail follows it.
            Assert.Equal("Lab 3", fsp.Name);
        }

        [Fact]
        public async Task LinkError133IsRetriedAFewTimesAndAFailedDiscoveryLeavesALinkToEnd()
        {
            await ble.StartScan();
            await ble.StopScan();
            // Ten link errors outlast the retries, and Connect fails with the link error kept as
            // its inner exception.
            office.LinkErrors = 10;
            var failed = await Assert.ThrowsAnyAsync<Exception>(() => ble.Connect(office.Id));
            Assert.Equal("GattCallback error: 133", failed.InnerException.Message);

            // Two link errors are retried past, and a failed service discovery still lets Connect
            // return with a link up.
            office.LinkErrors = 2;
            office.FailServiceDiscovery = true;
            await ble.Connect(office.Id);
            office.FailServiceDiscovery = false;
            // The link left by the failed discovery must be ended before the sensor can be
            // connected and logged into again.
            await ble.Disconnect();
            await ConnectAndLogIn(office);
        }

        [Fact]
        public async Task AServiceLeavesAloneTheLinksItDidNotMake()
        {
            // The simulated adapter writes a trace line when an event subscriber throws; this
            // listener collects those lines.
            var thrown = new Thrown();
            Trace.Listeners.Add(thrown);
            try
            {
                await ble.StartScan();
                await ble.StopScan();
                // Made after the scan, so none of the sensors is in its list.
                var other = BLEServiceBuilder.Create().Build();
                await ble.Connect(office.Id);
                Assert.True(ble.HasConnection);
                // The second service did not make this link, so it must not report it, nor throw
                // while the link is made and ended.
                Assert.False(other.HasConnection);
                await ble.Disconnect();
                Assert.Empty(thrown.Lines);
            }
            finally
            {
                // Trace.Listeners is shared by the whole process, so the listener is removed even
                // when an assert fails.
                Trace.Listeners.Remove(thrown);
            }
        }

        [Fact]
        public async Task TheBootLoaderIsNoLongerLoadedOnceItsLinkEnds()
        {
            // Built before the connect, which it has to observe in order to report the boot
            // loader.
            var bootLoader = BootLoaderServiceBuilder.Create().WithBLEService(ble).Build();
            await ble.StartScan();
            await ble.StopScan();
            await ble.Connect(stairs.Id);
            Assert.True(bootLoader.BootLoaderLoaded);
            await ble.Disconnect();
            Assert.False(bootLoader.BootLoaderLoaded);
        }

        /// <summary>
        /// Scanning first puts the sensor in the service's list, which Connect needs; the login
        /// wait is set up before Authenticate so the event cannot be missed.
        /// </summary>
        private async Task<DiscoveredDevice> ConnectAndLogIn(SimulatedSensor unit)
        {
            await ble.StartScan();
            await ble.StopScan();
            await ble.Connect(unit.Id);
            var login = Next<SensorDeviceEventArgs>(h => sensor.AuthenticationChangedEvent += h);
            await sensor.Authenticate("FSP123");
            Assert.True((await login).Device.IsAuthenticated);
            return sensor.Device;
        }

        private Task<SensorMessageEventArgs> Reply(SensorBLEMessageID id)
        {
            // Completes on the next message of the given type and ignores all others.
            return Next<SensorMessageEventArgs>(h => sensor.MessageReceivedEvent += h, e => e.Type == id);
        }

        /// <summary>
        /// Returns a task completed by the first event that passes match, or by any event when
        /// match is null; WaitAsync faults it with a TimeoutException after 30 s.
        /// </summary>
        private static Task<T> Next<T>(Action<EventHandler<T>> subscribe, Func<T, bool> match = null)
        {
            // Continuations run asynchronously so the awaiting test does not resume inside the
            // event raiser's call.
            var seen = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            subscribe((s, e) =>
            {
                // TrySetResult, because matching events can keep arriving on this handler after
                // the task is already done.
                if (match == null || match(e))
                    seen.TrySetResult(e);
            });
            return seen.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// What the adapter stand-in reports of event subscribers that threw.
        /// </summary>
        private sealed class Thrown : TraceListener
        {
            public List<string> Lines { get; } = new List<string>();

            /// <summary>
            /// Only whole lines count; partial writes are dropped.
            /// </summary>
            public override void Write(string message) { }

            public override void WriteLine(string message) => Lines.Add(message);
        }
    }
}
