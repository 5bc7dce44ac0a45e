using System;

namespace GARRIVAN.Sensor.BLE.Enum
{
    /// <summary>
    /// Boot loader OTA state enumeration
    /// </summary>
    public enum BootLoaderOTAState
    {
        /// <summary>
        /// The values are fixed state codes, so they must not be renumbered.
        /// </summary>
        Erasing = 0x00,
        Programming = 0x01,
        Verifying = 0x02,
        Idle = 0x03,
        Error = 0x04,
        Upgraded = 0x05
    }
}
