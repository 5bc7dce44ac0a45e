/*
 * Built like the start-scan case, for a scan that cannot stop: the only constructor takes the
 * exception that caused it.
 */
using System;

namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Stop Scan exception
    /// </summary>
    public class StopScanException : System.Exception
    {
        public StopScanException(System.Exception innerException) : base(
            $"Error has occured while trying to stop scanning for devices", innerException)
        { }
    }
}
