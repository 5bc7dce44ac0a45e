// Stand-in for Plugin.BLE: only the types and members that the Bluetooth layer (004) calls.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions
{
    /// <summary>
    /// Only two record types are defined here, with the same codes as the library's; the library's
    /// enum has many more.
    /// </summary>
    public enum AdvertisementRecordType
    {
        CompleteLocalName = 0x09,
        ManufacturerSpecificData = 0xFF
    }

    public class AdvertisementRecord
    {
        public AdvertisementRecord(AdvertisementRecordType type, byte[] data)
        {
            Type = type;
            Data = data;
        }

        public AdvertisementRecordType Type { get; }

        public byte[] Data { get; }
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    using Plugin.BLE.Abstractions.Contracts;

    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic)
        {
            Characteristic = characteristic;
        }

        public ICharacteristic Characteristic { get; set; }
    }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IBluetoothLE
    {
        bool IsOn { get; }

        IAdapter Adapter { get; }
    }

    /// <summary>
    /// Unlike the library's adapter, this stub's scan and connect methods take no optional
    /// arguments such as cancellation tokens.
    /// </summary>
    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        event EventHandler<DeviceEventArgs> DeviceConnected;
        event EventHandler<DeviceEventArgs> DeviceDisconnected;

        Task StartScanningForDevicesAsync();

        Task StopScanningForDevicesAsync();

        Task ConnectToDeviceAsync(IDevice device);

        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        Guid Id { get; }

        string Name { get; }

        int Rssi { get; }

        IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; }

        Task<IReadOnlyList<IService>> GetServicesAsync();
    }

    public interface IService
    {
        Guid Id { get; }

        Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync();
    }

    public interface ICharacteristic
    {
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        Guid Id { get; }

        byte[] Value { get; }

        bool CanUpdate { get; }

        Task StartUpdatesAsync();

        Task StopUpdatesAsync();

        Task<bool> WriteAsync(byte[] data);
    }
}
