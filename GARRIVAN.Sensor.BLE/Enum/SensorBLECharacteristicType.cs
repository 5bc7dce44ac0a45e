/*
 * Names the 16-bit service and characteristic identifiers. SensorCharacteristicEventArgs parses
 * characters 4 to 7 of a GUID string as hex into this type, so "0000fff1-..." becomes Notify. Hex
 * with no matching member still casts without error.
 */
using System;

namespace GARRIVAN.Sensor.BLE.Enum
{
    /// <summary>
    /// Sensor BLE characteristic type enumeration
    /// </summary>
    public enum SensorBLECharacteristicType
    {
        #region DALI Sensor Config Services
        ConfigService = 0xFFF0,
        BootLoaderServiceFSP = 0xF7C0,
        BootLoaderServiceFDP = 0x2572,
        #endregion

        #region DALI Sensor Config Characteristics
        Notify = 0xFFF1,
        Write = 0xFFF2,
        BootLoaderMode = 0xFFF5,
        #endregion

        #region DALI Sensor Bootloader
        /// <summary>
        /// Bootloader entries pair FSP and FDP variants whose values follow no shared pattern.
        /// </summary>
        ImageFSP = 0x8cc0,
        ImageFDP = 0xff00,
        NewImageFSP = 0x99f0,
        NewImageFDP = 0x05ae,
        TuContentFSP = 0xaa80,
        TuContentFDP = 0x081a,
        TuSequenceFSP = 0x5760,
        TuSequenceFDP = 0x0a36
        #endregion
    }
}
