using System;
using GARRIVAN.Sensor.Models;

namespace GARRIVAN.Sensor.BLE.EventArgs
{
    /// <summary>
    /// Sensor device event arguments class
    /// </summary>
    public class SensorDeviceEventArgs: System.EventArgs
    {
        /// <summary>
        /// Device ID
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Sensor Device
        /// </summary>
        public DiscoveredDevice Device { get; set; }

        /// <summary>
        /// Device may be null here; only Id is always set.
        /// </summary>
        public SensorDeviceEventArgs(Guid id, DiscoveredDevice device = null)
        {
            Id = id;
            Device = device;
        }

        /// <summary>
        /// Id comes from the device, so a null device throws.
        /// </summary>
        public SensorDeviceEventArgs(DiscoveredDevice device)
        {
            Device = device;
            Id = Device.Id;
        }
    }
}
