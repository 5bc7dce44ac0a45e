using System;

namespace GARRIVAN.Sensor.BLE.Enum
{
    /// <summary>
    /// Boot loader BLE message ID enumeration
    /// </summary>
    public enum BootLoaderBLEMessageID
    {
        /// <summary>
        /// A message ID sits next to two memory addresses in this enumeration.
        /// </summary>
        NewImageInfo = 0x03,
        /// <summary>
        /// These two are addresses, not message IDs, one per FSP and FDP variant.
        /// </summary>
        FSPBaseAddress = 0x08002C00,
        FDPBaseAddress = 0x08008000
    }
}
