using System;
using System.Threading.Tasks;
using GARRIVAN.Sensor.BLE.EventArgs;
using GARRIVAN.Sensor.Models;

namespace GARRIVAN.Sensor.BLE.Interface
{
    /// <summary>
    /// Transport layer for one device at a time: scanning, connecting, subscribing to
    /// characteristics and writing bytes. Events report discovery, connection and incoming values.
    /// Device and HasConnection describe the current link. MessageSequenceNumber is only readable
    /// here, so the implementation decides when it advances. The other services build on this
    /// interface and reach the device only through it.
    /// </summary>
    public interface IBLEService
    {
        /// <summary>
        /// Device
        /// </summary>
        DiscoveredDevice Device { get; }

        /// <summary>
        /// Bluetooth enable status
        /// </summary>
        bool IsBluetoothEnabled { get; }

        /// <summary>
        /// Connection status
        /// </summary>
        bool HasConnection { get; }

        /// <summary>
        /// Device in range
        /// </summary>
        event EventHandler<SensorDeviceEventArgs> DeviceDiscoveredEvent;
        /// <summary>
        /// Sensor connection established
        /// </summary>
        event EventHandler<SensorDeviceEventArgs> DeviceConnectedEvent;
        /// <summary>
        /// Sensor connection lost
        /// </summary>
        event EventHandler<SensorDeviceEventArgs> DeviceDisconnectedEvent;
        /// <summary>
        /// Service identified
        /// </summary>
        event EventHandler<SensorServiceEventArgs> ServiceIdentifiedEvent;
        /// <summary>
        /// Characteristic discovered
        /// </summary>
        event EventHandler<SensorCharacteristicEventArgs> CharacteristicDiscoveredEvent;
        /// <summary>
        /// Characteristic value updated
        /// </summary>
        event EventHandler<SensorCharacteristicEventArgs> CharacteristicValueUpdatedEvent;
        
        /// <summary>
        /// Message sequence number
        /// </summary>
        byte MessageSequenceNumber { get; }

        /// <summary>
        /// Start scan devices
        /// </summary>
        /// <returns>Task</returns>
        Task StartScan();

        /// <summary>
        /// Stop scan devices
        /// </summary>
        /// <returns>Task</returns>
        Task StopScan();

        /// <summary>
        /// Connect to device
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <returns>Task</returns>
        Task Connect(Guid deviceId);

        /// <summary>
        /// Disconnect
        /// </summary>
        /// <returns>Task</returns>
        Task Disconnect();

        /// <summary>
        /// Listen to characteristic
        /// </summary>
        /// <param name="id">Characteristic ID</param>
        /// <returns>Task</returns>
        Task ListenToCharacteristic(Guid id);

        /// <summary>
        /// Stop listening to the characteristic
        /// </summary>
        /// <param name="id">Characteristic ID</param>
        /// <returns>Task</returns>
        Task StopListeningToCharacteristic(Guid id);

        /// <summary>
        /// Send bytes to characteristic
        /// </summary>
        /// <param name="characteristicId">Characteristic ID</param>
        /// <param name="bytes">Bytes</param>
        /// <returns>Task</returns>
        Task SendBytes(Guid characteristicId, params byte[] bytes);

        /// <summary>
        /// Discover services
        /// </summary>
        /// <returns>Task</returns>
        Task DiscoverServices();
    }
}
