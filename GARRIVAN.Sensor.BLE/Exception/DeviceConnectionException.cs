/*
 * Internal exception for a failed connection to the device with the given GUID. One constructor
 * also wraps the error that caused the failure.
 */
using System;
namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Device connection exception
    /// </summary>
    internal class DeviceConnectionException: System.Exception
    {
        public DeviceConnectionException(Guid deviceId) : base(
            $"Error has occured while trying to connect to a device with ID = {deviceId}")
        {}

        public DeviceConnectionException(Guid deviceId, System.Exception innerException) : base(
            $"Error has occured while trying to connect to a device with ID = {deviceId}", innerException)
        {}
    }
}
