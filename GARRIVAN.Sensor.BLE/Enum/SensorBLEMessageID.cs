using System;

namespace GARRIVAN.Sensor.BLE.Enum
{
    /// <summary>
    /// Sensor BLE MessageID enumeration
    /// </summary>
    public enum SensorBLEMessageID
    {
        // GENERAL
        RequestMessage = 0x00,
        /// <summary>
        /// The values are the message IDs sent on the wire, so none may be renumbered or reused.
        /// </summary>
        FSPSensorConfigurationInfo = 0x01,
        /// <summary>
        /// Renaming goes through this ID.
        /// </summary>
        DeviceName = 0x02,
        FSPDeviceParameters = 0x03,
        TestMode = 0x04,
        /// <summary>
        /// Asks the sensor to restart into the boot loader, after which it answers as a different
        /// device.
        /// </summary>
        BootLoaderMode = 0x05,
        SensorZeroCrossingCalibration = 0x06,
        SensorDLCalibration = 0x07,
        LoadLevel = 0x08,
        LightSensorLevel = 0x09,

        // SECURITY
        AuthenticationRequest = 0x0A,
        AuthenticationGranted = 0x0B,
        AuthenticationSetPassword = 0x0C,

        // CONFIGURATION
        LoadFlash = 0x0D,
        /// <summary>
        /// Turns on notifications the sensor sends without being asked.
        /// </summary>
        EnableAutoNotification = 0x0E,

        // DALI Test
        DALITestRequest = 0x0F,
        DALITestResponse = 0x10,

        // DALI Discovery
        DALICommissionScan = 0x11,
        /// <summary>
        /// A scan answers with several responses, then a complete message.
        /// </summary>
        DALICommissionScanResponse = 0x12,
        DALICommissionScanComplete = 0x13,

        // DALI Query Timer Event Filter
        DALIQueryTimerEventFilter = 0x14,
        DALIQueryTimerEventFilterResponse = 0x15,

        // FDP Sensor Configuration Info
        FDPSensorConfigurationInfo = 0x16,

        /// Device UPC code
        DeviceUPCCode = 0x17,

        // CD Configuration Info
        CDConfigurationInfo = 0x18
    }
}
