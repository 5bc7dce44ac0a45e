using System;
using System.Threading.Tasks;
using GARRIVAN.Sensor.BLE.EventArgs;
using GARRIVAN.Sensor.Models;

namespace GARRIVAN.Sensor.BLE.Interface
{
    /// <summary>
    /// Drives a firmware update through the boot loader. BootLoaderLoaded reports whether a boot
    /// loader device is in use. Progress arrives as percentages through
    /// FirmwareUpdateProgressChangedEvent. A run ends with either the complete event or the error
    /// event, so callers should listen for both.
    /// </summary>
    public interface IBootLoaderService
    {
        /// <summary>
        /// Device
        /// </summary>
        DiscoveredDevice Device { get; set; }

        /// <summary>
        /// Boot loader loaded status
        /// </summary>
        bool BootLoaderLoaded { get; }

        /// <summary>
        /// Boot Loader connection established
        /// </summary>
        event EventHandler<SensorDeviceEventArgs> BootLoaderConnectedEvent;
        /// <summary>
        /// Firmware update complete
        /// </summary>
        event EventHandler<SensorDeviceEventArgs> FirmwareUpdateCompleteEvent;
        /// <summary>
        /// Firmware update error
        /// </summary>
        event EventHandler<SensorDeviceEventArgs> FirmwareUpdateErrorEvent;
        /// <summary>
        /// Firmware update progress changed
        /// </summary>
        event EventHandler<FirmwareUpdateEventArgs> FirmwareUpdateProgressChangedEvent;

        /// <summary>
        /// Firmware update
        /// </summary>
        /// <param name="image">Image</param>
        /// <returns>Task</returns>
        Task UpdateFirmware(byte[] image);
    }
}
