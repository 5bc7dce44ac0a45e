/*
 * Says, by GUID, that a device matched neither Sensor nor Boot Loader. The second constructor also
 * keeps the exception behind it.
 */
using System;
namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Device not recognized exception
    /// </summary>
    public class DeviceNotRecognizedException: System.Exception
    {
        public DeviceNotRecognizedException(Guid id) : base(
            $"Device with ID={id} is not recognized as Sensor or Boot Loader")
        {}

        public DeviceNotRecognizedException(Guid id, System.Exception innerException) : base(
            $"Device with ID={id} is not recognized as Sensor or Boot Loader", innerException)
        {}
    }
}
