/*
 * Wraps the error raised when a device scan cannot start. The only constructor takes that cause,
 * so every instance is built from one.
 */
using System;

namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Start scan exception
    /// </summary>
    public class StartScanException : System.Exception
    {
        public StartScanException(System.Exception innerException) : base(
            $"Error has occured while trying to start scanning for devices", innerException)
        { }
    }
}
