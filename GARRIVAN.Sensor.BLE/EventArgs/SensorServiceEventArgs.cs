using System;
using GARRIVAN.Sensor.BLE.Enum;

namespace GARRIVAN.Sensor.BLE.EventArgs
{
    /// <summary>
    /// Sensor service event arguments class
    /// </summary>
    public class SensorServiceEventArgs : System.EventArgs
    {
        /// <summary>
        /// Service ID
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// BLE service mode
        /// </summary>
        public SensorBLECharacteristicType Mode { get; set; }

        /// <summary>
        /// Mode reuses the characteristic type enumeration to say which service was found.
        /// </summary>
        public SensorServiceEventArgs(Guid id, SensorBLECharacteristicType mode)
        {
            Id = id;
            Mode = mode;
        }
    }
}
