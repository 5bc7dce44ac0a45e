using System;
using GARRIVAN.Sensor.BLE.Enum;

namespace GARRIVAN.Sensor.BLE.EventArgs
{
    /// <summary>
    /// Sensor service characteristic event arguments class
    /// </summary>
    public class SensorCharacteristicEventArgs : System.EventArgs
    {
        /// <summary>
        /// Characteristic type
        /// </summary>
        public SensorBLECharacteristicType Type { get; set; }
        /// <summary>
        /// Characteristic ID
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Characteristic value
        /// </summary>
        public byte[] Value { get; set; }

        public SensorCharacteristicEventArgs(Guid id, byte[] value = null)
        {
            Id = id;
            // Takes the hex digits at positions 4 to 7 of the GUID string as the type, for example
            // 0000fff1-0000-... gives 0xFFF1, Notify. The cast does not check the result, so a
            // value outside the enum is kept as a bare number.
            Type = (SensorBLECharacteristicType) Convert.ToInt32(id.ToString().Substring(4, 4), 16);
            Value = value;
        }

        /// <summary>
        /// Use this form when the ID does not follow the layout the parsing constructor expects.
        /// </summary>
        public SensorCharacteristicEventArgs(Guid id, SensorBLECharacteristicType type, byte[] value = null)
        {
            Id = id;
            Type = type;
            Value = value;
        }
    }
}
