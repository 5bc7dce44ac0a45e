/*
 * Public exception saying no device with the given GUID was found. An inner exception can be
 * passed on to callers.
 */
using System;
namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Device not found exception
    /// </summary>
    public class DeviceNotFoundException: System.Exception
    {
        public DeviceNotFoundException(Guid deviceId) : base(
            $"Device with ID = {deviceId} is not found")
        { }

        public DeviceNotFoundException(Guid deviceId, System.Exception innerException) : base(
            $"Device with ID = {deviceId} is not found", innerException)
        { }
    }
}
