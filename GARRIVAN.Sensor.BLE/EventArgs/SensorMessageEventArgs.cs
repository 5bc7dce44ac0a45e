using System;
using GARRIVAN.Sensor.BLE.Enum;

namespace GARRIVAN.Sensor.BLE.EventArgs
{
    /// <summary>
    /// Sensor message event arguments class
    /// </summary>
    public class SensorMessageEventArgs : System.EventArgs
    {
        /// <summary>
        /// Message ID
        /// </summary>
        public SensorBLEMessageID Type { get; set; }

        /// <summary>
        /// Only the message ID is carried; payload data is not part of these arguments.
        /// </summary>
        public SensorMessageEventArgs(SensorBLEMessageID type)
        {
            Type = type;
        }
    }
}
