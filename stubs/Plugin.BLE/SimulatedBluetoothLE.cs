// Stand-in for Plugin.BLE's Bluetooth adapter: a radio over simulated sensors (SimulatedSensor.cs) in
// place of a phone's Bluetooth. It scans, connects and disconnects them and raises the adapter's and
// the characteristics' events. Every event goes through one queue per adapter and is delivered off
// the caller's stack, one at a time, in order; a subscriber's exception stays with that subscriber.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    /// <summary>
    /// Bluetooth over the given sensors. The newest adapter made over a sensor is the one that hears
    /// it: a link the sensor held with an older one is lost, as when the app that held it ends.
    /// </summary>
    public class SimulatedBluetoothLE : IBluetoothLE
    {
        private readonly SimulatedAdapter adapter;

        public SimulatedBluetoothLE(IEnumerable<SimulatedSensor> sensors)
        {
            Sensors = sensors.ToList();
            adapter = new SimulatedAdapter(this);
            foreach (var sensor in Sensors)
            {
                sensor.Attach(adapter);
            }
        }

        public IReadOnlyList<SimulatedSensor> Sensors { get; }

        /// <summary>
        /// False: Bluetooth is switched off; scans hear nothing and connections fail.
        /// </summary>
        public bool IsOn { get; set; } = true;

        public IAdapter Adapter => adapter;
    }

    internal class SimulatedAdapter : IAdapter
    {
        private readonly SimulatedBluetoothLE bluetooth;
        private readonly Queue<Action> queue = new Queue<Action>();
        private bool draining;
        private readonly HashSet<SimulatedSensor> heard = new HashSet<SimulatedSensor>();
        private bool scanning;

        public SimulatedAdapter(SimulatedBluetoothLE bluetooth)
        {
            this.bluetooth = bluetooth;
        }

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;

        /// <summary>
        /// Each advertising sensor is discovered once per scan, also one that starts advertising
        /// while the scan runs. The task ends when those heard at the start are delivered; the scan
        /// goes on until it is stopped.
        /// </summary>
        public Task StartScanningForDevicesAsync()
        {
            lock (heard)
            {
                scanning = true;
                heard.Clear();
            }
            foreach (var sensor in bluetooth.Sensors)
            {
                Hear(sensor);
            }
            return Deliver(() => { });
        }

        public Task StopScanningForDevicesAsync()
        {
            lock (heard)
            {
                scanning = false;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Ends once DeviceConnected has been delivered.
        /// </summary>
        public Task ConnectToDeviceAsync(IDevice device)
        {
            if (!bluetooth.IsOn)
                throw new InvalidOperationException("Bluetooth is off");
            var simulated = (SimulatedDevice)device;
            simulated.Link = simulated.Sensor.Connect(this, simulated);
            return Deliver(() => Raise(DeviceConnected, this, new DeviceEventArgs { Device = simulated }));
        }

        /// <summary>
        /// Ends once DeviceDisconnected has been delivered; with no link left, once what is queued is.
        /// </summary>
        public Task DisconnectDeviceAsync(IDevice device)
        {
            ((SimulatedDevice)device).Sensor.LinkWith(this)?.Drop(true);
            return Deliver(() => { });
        }

        internal void Disconnected(SimulatedDevice device)
        {
            Post(() => Raise(DeviceDisconnected, this, new DeviceEventArgs { Device = device }));
        }

        /// <summary>
        /// Called when a sensor may be advertising to this adapter.
        /// </summary>
        internal void Hear(SimulatedSensor sensor)
        {
            var records = sensor.AdvertisementFor(this);
            if (records == null || !bluetooth.IsOn)
                return;
            lock (heard)
            {
                if (!scanning || !heard.Add(sensor))
                    return;
            }
            var device = new SimulatedDevice(sensor, records);
            Post(() => Raise(DeviceDiscovered, this, new DeviceEventArgs { Device = device }));
        }

        internal void Post(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                if (draining)
                    return;
                draining = true;
            }
            Task.Run(Drain);
        }

        private Task Deliver(Action action)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                action();
                done.SetResult(true);
            });
            return done.Task;
        }

        private void Drain()
        {
            while (true)
            {
                Action next;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        draining = false;
                        return;
                    }
                    next = queue.Dequeue();
                }
                next();
            }
        }

        internal static void Raise<T>(EventHandler<T> handler, object sender, T args)
        {
            if (handler == null)
                return;
            foreach (EventHandler<T> subscriber in handler.GetInvocationList())
            {
                try
                {
                    subscriber(sender, args);
                }
                catch (Exception ex)
                {
                    Trace.TraceError("Plugin.BLE stand-in: an event subscriber threw {0}", ex);
                }
            }
        }
    }

    /// <summary>
    /// A sensor as one scan heard it: its advertisement as it was then.
    /// </summary>
    internal class SimulatedDevice : IDevice
    {
        public SimulatedDevice(SimulatedSensor sensor, IReadOnlyList<AdvertisementRecord> records)
        {
            Sensor = sensor;
            AdvertisementRecords = records;
        }

        public SimulatedSensor Sensor { get; }

        public SimulatedLink Link { get; set; }

        public Guid Id => Sensor.Id;

        public string Name => System.Text.Encoding.UTF8.GetString(AdvertisementRecords[0].Data);

        public int Rssi => -60;

        public IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; }

        public Task<IReadOnlyList<IService>> GetServicesAsync()
        {
            if (Sensor.FailServiceDiscovery)
                throw new InvalidOperationException($"{Sensor.Name} did not give its services");
            return Task.FromResult(Link?.Services ?? Array.Empty<IService>());
        }
    }

    /// <summary>
    /// One connection between an adapter and a sensor, with the services the sensor offered when it
    /// was made.
    /// </summary>
    internal class SimulatedLink
    {
        public SimulatedLink(SimulatedSensor sensor, SimulatedAdapter adapter, SimulatedDevice device)
        {
            Sensor = sensor;
            Adapter = adapter;
            Device = device;
        }

        public SimulatedSensor Sensor { get; }

        public SimulatedAdapter Adapter { get; }

        public SimulatedDevice Device { get; }

        public IReadOnlyList<IService> Services { get; set; }

        public SimulatedCharacteristic Characteristic(SimulatedRole role)
        {
            return Services.SelectMany(x => ((SimulatedService)x).Characteristics).First(x => x.Role == role);
        }

        /// <summary>
        /// Sends a notification if the app listens to that characteristic.
        /// </summary>
        public void Notify(SimulatedRole role, byte[] value)
        {
            var characteristic = Characteristic(role);
            if (characteristic.Notifying)
                Adapter.Post(() => characteristic.Deliver(value));
        }

        /// <summary>
        /// Ends the link from either side; raises DeviceDisconnected when asked and then lets the
        /// sensor advertise again. Only the first call for a link does anything.
        /// </summary>
        public void Drop(bool raise)
        {
            if (!Sensor.Release(this))
                return;
            if (raise)
                Adapter.Disconnected(Device);
            Sensor.Advertise();
        }
    }

    internal class SimulatedService : IService
    {
        public SimulatedService(Guid id, IReadOnlyList<SimulatedCharacteristic> characteristics)
        {
            Id = id;
            Characteristics = characteristics;
        }

        public Guid Id { get; }

        public IReadOnlyList<SimulatedCharacteristic> Characteristics { get; }

        public Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync()
        {
            return Task.FromResult<IReadOnlyList<ICharacteristic>>(Characteristics);
        }
    }

    internal class SimulatedCharacteristic : ICharacteristic
    {
        private readonly SimulatedLink link;

        public SimulatedCharacteristic(SimulatedLink link, SimulatedRole role, Guid id, byte[] value)
        {
            this.link = link;
            Role = role;
            Id = id;
            Value = value;
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public SimulatedRole Role { get; }

        public Guid Id { get; }

        public byte[] Value { get; private set; }

        public bool CanUpdate => Role == SimulatedRole.Notify || Role == SimulatedRole.TuSequence;

        public volatile bool Notifying;

        public Task StartUpdatesAsync()
        {
            if (link.Sensor.FailListening)
                throw new InvalidOperationException($"{link.Sensor.Name} did not start notifying");
            Notifying = true;
            link.Sensor.ListeningStarted(link);
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            Notifying = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Hands a copy of the bytes to the sensor; throws when the link is gone or the sensor
        /// fails writes.
        /// </summary>
        public Task<bool> WriteAsync(byte[] data)
        {
            link.Sensor.Receive(link, Role, (byte[])data.Clone());
            return Task.FromResult(true);
        }

        public void Deliver(byte[] value)
        {
            Value = value;
            SimulatedAdapter.Raise(ValueUpdated, this, new CharacteristicUpdatedEventArgs(this));
        }
    }
}
