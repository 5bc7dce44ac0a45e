/*
 * Internal exception for a failed disconnect. Its four constructors cover every mix of with or
 * without the device GUID and with or without an inner exception.
 */
using System;
namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Device disconnection exception
    /// </summary>
    internal class DeviceDisconnectionException : System.Exception
    {
        /// <summary>
        /// Use this form when no device ID is at hand; its message leaves the ID out.
        /// </summary>
        public DeviceDisconnectionException() : base(
            $"Error has occured while trying to disconnect from a device")
        {}

        public DeviceDisconnectionException(System.Exception innerException) : base(
            $"Error has occured while trying to disconnect from a device", innerException)
        {}

        public DeviceDisconnectionException(Guid deviceId) : base(
            $"Error has occured while trying to disconnect from a device with ID = {deviceId}")
        { }

        public DeviceDisconnectionException(Guid deviceId, System.Exception innerException) : base(
            $"Error has occured while trying to disconnect from a device with ID = {deviceId}", innerException)
        { }
    }
}
