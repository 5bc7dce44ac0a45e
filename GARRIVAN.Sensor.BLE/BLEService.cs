/*
 * Wraps the Plugin.BLE adapter to scan for sensor devices, connect to one at a time, find its
 * services and characteristics, and exchange bytes and notifications, raising an event at each
 * step. Scan results collect in Devices. Connect only asks the adapter to connect; the connection
 * is recorded when the adapter's DeviceConnected event arrives, and that handler then discovers
 * services and fills Characteristics. Listening, sending and stopping look characteristics up in
 * that list, so discovery must have finished before they can find anything. The adapter's
 * disconnect event clears the connection and the list. Public operations log failures and rethrow
 * them as this module's exceptions.
 */
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.Models;
using Microsoft.Extensions.Logging;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace GARRIVAN.Sensor.BLE
{
    public class BLEService : IBLEService
    {
        /// <summary>
        /// Read on each use from the shared CrossBluetoothLE singleton, so every BLEService
        /// instance talks to the same adapter and receives the same adapter events.
        /// </summary>
        private IAdapter Adapter => CrossBluetoothLE.Current.Adapter;
        public ILogger Logger { get; set; }
        /// <summary>
        /// Filled by Adapter_DeviceDiscovered and emptied by StartScan; Connect and
        /// Adapter_DeviceConnected accept only devices found here.
        /// </summary>
        private ObservableCollection<BLEDevice> Devices { get; set; } = new ObservableCollection<BLEDevice>();
        /// <summary>
        /// Set only in Adapter_DeviceDiscovered's sibling Adapter_DeviceConnected and cleared only
        /// in Adapter_DeviceDisconnected, never by Connect or Disconnect themselves.
        /// </summary>
        private BLEDevice ConnectedDevice { get; set; }
        public DiscoveredDevice Device => ConnectedDevice?.Device;
        /// <summary>
        /// Holds only the characteristics of the service most recently passed to
        /// DiscoverCharacteristics; this is the lookup set for every operation that takes a
        /// characteristic id.
        /// </summary>
        private ObservableCollection<ICharacteristic> Characteristics { get; set; } = new ObservableCollection<ICharacteristic>();
        /// <summary>
        /// Retries made so far for the connection attempt in progress.
        /// </summary>
        private int reconnectAttempts;
        #region IBLEService Implementation

        public bool IsBluetoothEnabled => CrossBluetoothLE.Current.IsOn;

        /// <summary>
        /// Follows the adapter events rather than the calls, so it stays true after Disconnect
        /// returns until the disconnect event arrives.
        /// </summary>
        public bool HasConnection => (ConnectedDevice != null);

        public event EventHandler<EventArgs.SensorDeviceEventArgs> DeviceDiscoveredEvent;
        public event EventHandler<EventArgs.SensorDeviceEventArgs> DeviceConnectedEvent;
        public event EventHandler<EventArgs.SensorDeviceEventArgs> DeviceDisconnectedEvent;
        public event EventHandler<EventArgs.SensorServiceEventArgs> ServiceIdentifiedEvent;
        public event EventHandler<EventArgs.SensorCharacteristicEventArgs> CharacteristicDiscoveredEvent;
        public event EventHandler<EventArgs.SensorCharacteristicEventArgs> CharacteristicValueUpdatedEvent;

        private byte messageSequenceNumber = 0;
        /// <summary>
        /// Reading has a side effect: each get returns the current number and advances it, wrapping
        /// from 255 back to 0, so three reads starting at 254 give 254, 255 and 0.
        /// </summary>
        public byte MessageSequenceNumber
        {
            get
            {
                var result = messageSequenceNumber;
                messageSequenceNumber = (byte)(messageSequenceNumber < 255 ? messageSequenceNumber + 1 : 0);
                return result;
            }
        }

        /// <summary>
        /// Handlers are subscribed to the shared adapter and never removed, so each instance keeps
        /// receiving adapter events for its lifetime.
        /// </summary>
        public BLEService()
        {
            Adapter.DeviceDiscovered += Adapter_DeviceDiscovered;
            Adapter.DeviceConnected += Adapter_DeviceConnected;
            Adapter.DeviceDisconnected += Adapter_DeviceDisconnected;
        }

        public async Task StartScan()
        {
            try
            {
                // Clearing here means a device found in an earlier scan cannot be connected until
                // it is discovered again.
                Devices.Clear();
                Logger?.LogInformation("BLE: Start scanning for devices...");
                await Adapter.StartScanningForDevicesAsync();
            }
            catch (System.Exception ex)
            {
                Logger?.LogError(ex, "BLE: Failed to start scanning for devices");
                throw new Exception.StartScanException(ex);
            }
        }

        public async Task StopScan()
        {
            try
            {
                await Adapter.StopScanningForDevicesAsync();
                Logger?.LogInformation("BLE: Stop scanning for devices");
            }
            catch (System.Exception ex)
            {
                Logger?.LogError(ex, "BLE: Failed to stop scanning for devices");
                throw new Exception.StopScanException(ex);
            }
        }

        /// <summary>
        /// Returns once the adapter call completes; ConnectedDevice and the discovered services
        /// appear later, through Adapter_DeviceConnected.
        /// </summary>
        public async Task Connect(Guid deviceId)
        {
            try
            {
                var device = GetDeviceById(deviceId);
                if (device == null)
                {
                    throw new Exception.DeviceNotFoundException(deviceId);
                }
                Logger?.LogInformation("BLE: Connect to Device with ID = {0} ...", device.Id);

                // An existing link is dropped first, and the short pause gives the adapter time
                // before the new connection attempt.
                if (ConnectedDevice != null)
                {
                    await Disconnect();
                    await Task.Delay(100);
                }

                await Adapter.ConnectToDeviceAsync(device.ScanDevice);
                // A successful attempt, including a successful retry, resets the retry count for
                // the next Connect.
                reconnectAttempts = 0;
            }
            catch (Exception.DeviceNotFoundException ex)
            {
                Logger?.LogError(ex, "BLE: Can't find Device with ID = {0}", deviceId);
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger?.LogError(ex, "BLE: Failed to connect to device with ID = {0}", deviceId);
                // Only this exact message triggers a retry. The retry is recursive with no delay,
                // at most three times in a row; the failure after that is thrown.
                if (ex.Message.Equals("GattCallback error: 133") && reconnectAttempts++ < 3)
                {
                    Logger?.LogInformation("BLE: Attempt to reconnect...");
                    // A failure inside this nested call is thrown from within the catch block, so
                    // it is not caught again here and reaches the caller as that call's
                    // DeviceConnectionException.
                    await Connect(deviceId);
                }
                else
                {
                    reconnectAttempts = 0;
                    throw new Exception.DeviceConnectionException(deviceId, ex);
                }
            }
        }

        /// <summary>
        /// Only asks the adapter to disconnect; ConnectedDevice, the characteristic handlers and
        /// the list are reset by Adapter_DeviceDisconnected when the adapter reports it.
        /// </summary>
        public async Task Disconnect()
        {
            try
            {
                if (ConnectedDevice == null)
                {
                    Logger?.LogDebug("BLE: There is no connected device to disconnect!");
                    return;
                }

                Logger?.LogInformation("BLE: Disconnecting from Device with ID = {0} ...", ConnectedDevice.Id);
                await Adapter.DisconnectDeviceAsync(ConnectedDevice.ScanDevice);
            }
            catch (System.Exception ex)
            {
                Logger?.LogError(ex, "BLE: Failed to disconnect device with ID = {0}", ConnectedDevice?.Id);
                // The exception carries the device id when one is still tracked at this point.
                if (ConnectedDevice == null)
                {
                    throw new Exception.DeviceDisconnectionException(ex);
                }
                else
                {
                    throw new Exception.DeviceDisconnectionException(ConnectedDevice.Id, ex);
                }
            }
        }

        /// <summary>
        /// Works only on a characteristic in the current Characteristics list; one that cannot
        /// notify is logged and skipped without error.
        /// </summary>
        public async Task ListenToCharacteristic(Guid id)
        {
            try
            {
                ICharacteristic characteristic = GetCharacteristicById(id);

                if (characteristic == null)
                {
                    throw new Exception.CharacteristicNotFoundException(id);
                }
                else if (!characteristic.CanUpdate)
                {
                    Logger?.LogDebug(string.Format("BLE: Characteristic with ID = {0} can not notify", id));
                    return;
                }

                // Removing before adding keeps a single subscription, so calling this twice does
                // not deliver each notification twice.
                characteristic.ValueUpdated -= Characteristic_ValueUpdated;
                characteristic.ValueUpdated += Characteristic_ValueUpdated;

                await characteristic.StartUpdatesAsync();
                Logger?.LogInformation("BLE: Start listening to Characteristic with ID = {0}", id);
            }
            catch (Exception.CharacteristicNotFoundException ex)
            {
                Logger?.LogError(ex, "BLE: Can't find Characteristic with ID = {0}", id);
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger?.LogError(ex, "BLE: Failed to enable notifications on Characteristic with ID = {0}", id);
                throw new Exception.EnableNotifyCharacteristicException(id, ex);
            }
        }

        public async Task StopListeningToCharacteristic(Guid id)
        {
            try
            {
                ICharacteristic characteristic = GetCharacteristicById(id);

                if (characteristic == null)
                {
                    throw new Exception.CharacteristicNotFoundException(id);
                }
                else if (!characteristic.CanUpdate)
                {
                    Logger?.LogDebug(string.Format("BLE: Characteristic with ID = {0} was not notifying", id));
                    return;
                }

                characteristic.ValueUpdated -= Characteristic_ValueUpdated;

                await characteristic.StopUpdatesAsync();
                Logger?.LogInformation("BLE: Stop listening to Characteristic with ID = {0}", id);
            }
            catch (Exception.CharacteristicNotFoundException ex)
            {
                Logger?.LogError(ex, "BLE: Can't find Characteristic with ID = {0}", id);
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger?.LogError(ex, "BLE: Failed to disable notifications on Characteristic with ID = {0}", id);
                throw new Exception.DisableNotifyCharacteristicException(id, ex);
            }
        }

        /// <summary>
        /// The bytes are written in one WriteAsync call; with params they can be passed one by one,
        /// for example SendBytes(id, 0x01, 0x02), which the log shows as 01-02.
        /// </summary>
        public async Task SendBytes(Guid characteristicId, params byte[] bytes)
        {
            try
            {
                ICharacteristic characteristic = GetCharacteristicById(characteristicId);

                if (characteristic == null)
                {
                    throw new Exception.CharacteristicNotFoundException(characteristicId);
                }
                else
                {
                    await characteristic.WriteAsync(bytes);
                    Logger?.LogInformation("BLE: Bytes [{0}] are sent to Characteristic with ID = {1}", BitConverter.ToString(bytes), characteristicId);
                }
            }
            catch (Exception.CharacteristicNotFoundException ex)
            {
                Logger?.LogError(ex, "BLE: Can't find Characteristic with ID = {0}", characteristicId);
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger?.LogError(ex, "BLE: Failed to send bytes [{0}] to Characteristic with ID = {1}", BitConverter.ToString(bytes), characteristicId);
                throw new Exception.SendBytesException(characteristicId, ex, bytes);
            }
        }
        #endregion



        #region Adapter Event Handlers

        private void Adapter_DeviceDiscovered(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            try
            {
                Logger?.LogInformation("BLE: Device with ID = {0} {1} is found!", e.Device.Name, e.Device.Id);

                // Matching by id means a device seen again during a scan updates the existing
                // entry instead of adding a duplicate.
                BLEDevice bleDevice = Devices.FirstOrDefault(x => x.Id.Equals(e.Device.Id));

                if (bleDevice == null)
                {
                    // Construction can throw DeviceNotRecognizedException, handled below as a
                    // debug message; an entry whose Device is null is not added.
                    bleDevice = new BLEDevice(e.Device);
                    if (bleDevice.Device != null)
                    {
                        Devices.Add(bleDevice);
                    }
                }
                else
                {
                    bleDevice.Update(e.Device);
                    Logger?.LogInformation("BLE: Device with ID = {0} is updated!", e.Device.Id);
                }

                // The Contains check stops the event for a device that was not added, and it is
                // raised again for every repeat sighting of a known device.
                if ((DeviceDiscoveredEvent != null) && Devices.Contains(bleDevice))
                {
                    DeviceDiscoveredEvent(this, new EventArgs.SensorDeviceEventArgs(bleDevice.Device));
                }
            }
            catch (Exception.DeviceNotRecognizedException)
            {
                Logger?.LogDebug("BLE: Device with ID = {0} {1} is not recognized", e.Device.Name, e.Device.Id);
            }
            catch (System.Exception ex)
            {
                Logger?.LogError(ex, "BLE: Error while discovering device with ID = {0}", e.Device.Id);
            }
        }

        /// <summary>
        /// Async void, so the caller cannot await it: a failed service discovery is caught and
        /// logged here, and the link keeps what was found before the failure.
        /// </summary>
        private async void Adapter_DeviceConnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            // A device not in the current scan list, for example after Devices.Clear() on a new
            // scan or one that another instance connected, is not taken as this one's connection.
            var device = GetDeviceById(e.Device.Id);
            if (device == null)
                return;
            // Set before discovery starts, since DiscoverServices reads ConnectedDevice.
            ConnectedDevice = device;
            Logger?.LogInformation("BLE: Connected to Device with ID = {0}!", e.Device.Id);
            DeviceConnectedEvent?.Invoke(this, new EventArgs.SensorDeviceEventArgs(ConnectedDevice.Device));
            try
            {
                await DiscoverServices();
            }
            catch (System.Exception ex)
            {
                Logger?.LogError(ex, "BLE: Failed to discover services of Device with ID = {0}", e.Device.Id);
            }
        }

        /// <summary>
        /// Re-looks the sender up in the current list, so a notification from a characteristic that
        /// was dropped by a newer discovery is reported as not found.
        /// </summary>
        private void Characteristic_ValueUpdated(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs e)
        {
            try
            {
                Logger?.LogInformation("BLE: Received notification [{0}] from Characteristic with ID = {1}", e.Characteristic.Value, e.Characteristic.Id);

                ICharacteristic characteristic = GetCharacteristicById(e.Characteristic.Id);
                if (characteristic == null)
                {
                    throw new Exception.CharacteristicNotFoundException(e.Characteristic.Id);
                }

                Logger?.LogDebug(string.Format("BLE: Characteristic {0} notified value: [{1}]", characteristic.Id, BitConverter.ToString(characteristic.Value)));
                // The value forwarded is the one read from the characteristic object at this
                // moment.
                CharacteristicValueUpdatedEvent?.Invoke(this, new EventArgs.SensorCharacteristicEventArgs(characteristic.Id, characteristic.Value));
            }
            catch (Exception.CharacteristicNotFoundException ex)
            {
                Logger?.LogError(ex, "BLE: Can't find Characteristic with ID = {0}", e.Characteristic.Id);
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger?.LogError(ex, "BLE: Failed to read notification [{0}] from Characteristic with ID = {1}", e.Characteristic.Value, e.Characteristic.Id);
                throw new Exception.CharacteristicValueUpdateException(e.Characteristic.Id, ex, e.Characteristic.Value);
            }
        }

        private void Adapter_DeviceDisconnected(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            // Only the tracked connection's device ends it; with none, or for another device,
            // nothing changes here.
            if (ConnectedDevice == null || !ConnectedDevice.Id.Equals(e.Device.Id))
                return;
            Logger?.LogInformation("BLE: Disconnected Device with ID = {0} ...", ConnectedDevice.Id);

            // The authentication flag is cleared on the device model so a later connection starts
            // unauthenticated.
            ConnectedDevice.Device.IsAuthenticated = false;
            ConnectedDevice = null;

            // Handlers are removed before the list is cleared, as afterwards the list no longer
            // holds the references needed to unsubscribe.
            foreach (var characteristic in Characteristics)
            {
                characteristic.ValueUpdated -= Characteristic_ValueUpdated;
            }
            Characteristics.Clear();

            // Uses the id from the event, since ConnectedDevice is already null here.
            DeviceDisconnectedEvent?.Invoke(this, new EventArgs.SensorDeviceEventArgs(e.Device.Id));
        }

        #endregion


        #region Private Operations
        /// <summary>
        /// Discover BLE Services
        /// </summary>
        public async Task DiscoverServices()
        {
            Logger?.LogDebug("BLE: Search for services...");

            var services = await ConnectedDevice.ScanDevice.GetServicesAsync();

            foreach (var service in services)
            {
                Logger?.LogDebug("BLE: Service with ID = {0} is found!", service.Id);

                // Takes characters 4 to 7 of the standard GUID text, the low 16 bits of the first
                // group; for 0000fff0-0000-1000-8000-00805f9b34fb that is fff0, giving 65520. Any
                // resulting number casts to the enum, and values without a matching member fall to
                // default.
                var type = (SensorBLECharacteristicType)Convert.ToInt32((service.Id.ToString()).Substring(4, 4), 16);

                switch (type)
                {
                    case SensorBLECharacteristicType.BootLoaderServiceFDP:
                    case SensorBLECharacteristicType.BootLoaderServiceFSP:

                        Logger?.LogInformation("BLE: Service with ID = {0} is identified as Boot Loader Service", service.Id);

                        ConnectedDevice.IsBootLoader = true;
                        ServiceIdentifiedEvent?.Invoke(this, new EventArgs.SensorServiceEventArgs(service.Id, type));
                        // Each identified service calls DiscoverCharacteristics, which replaces
                        // the list, so after the loop only the characteristics of the last
                        // identified service remain.
                        await DiscoverCharacteristics(service);
                        break;


                    case SensorBLECharacteristicType.ConfigService:

                        Logger?.LogInformation("BLE: Service with ID = {0} is identified as Configuration Service", service.Id);

                        ConnectedDevice.IsDevice = true;
                        ServiceIdentifiedEvent?.Invoke(this, new EventArgs.SensorServiceEventArgs(service.Id, type));
                        await DiscoverCharacteristics(service);
                        break;

                    default:

                        Logger?.LogInformation("BLE: Service with ID = {0} is unknown", service.Id);
                        break;
                }
            }

            Logger?.LogDebug("BLE: Stop searching for services");
        }

        /// <summary>
        /// Discover BLE Characteristics
        /// </summary>
        private async Task DiscoverCharacteristics(IService service)
        {

            Logger?.LogDebug("BLE: Search for characteristics within service with ID = {0} ...", service.Id);

            // Unsubscribing before the clear keeps replaced characteristics from still calling
            // Characteristic_ValueUpdated.
            foreach (var characteristic in Characteristics)
            {
                characteristic.ValueUpdated -= Characteristic_ValueUpdated;
            }

            Characteristics.Clear();

            var characteristics = await service.GetCharacteristicsAsync();
            foreach (var characteristic in characteristics)
            {
                Logger?.LogDebug("BLE: Characteristic (ID = {0}) is found!", characteristic.Id);

                // Uses the same 16-bit extraction as service ids; every characteristic is kept and
                // reported, whatever the type value.
                SensorBLECharacteristicType type = (SensorBLECharacteristicType)Convert.ToInt32((characteristic.Id.ToString()).Substring(4, 4), 16);

                Characteristics.Add(characteristic);

                CharacteristicDiscoveredEvent?.Invoke(this, new EventArgs.SensorCharacteristicEventArgs(characteristic.Id, type));
            }

            Logger?.LogDebug("BLE: Stop searching for characteristics");
        }

        /// <summary>
        /// Returns null for an id not in the current scan list.
        /// </summary>
        private BLEDevice GetDeviceById(Guid deviceId)
        {
            return Devices.FirstOrDefault(x => x.Id.Equals(deviceId));
        }

        /// <summary>
        /// Returns null when the id is not among the characteristics of the last discovered
        /// service.
        /// </summary>
        private ICharacteristic GetCharacteristicById(Guid characteristicId)
        {
            return Characteristics.FirstOrDefault(x => x.Id.Equals(characteristicId));
        }
        #endregion
    }
}
