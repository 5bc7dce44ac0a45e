/*
 * Reports a failed write to a characteristic, naming its GUID and showing the bytes sent as
 * dash-separated hex.
 */
using System;

namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Send Bytes exception
    /// </summary>
    public class SendBytesException : System.Exception
    {
        public SendBytesException(Guid characteristicId, params byte[] bytes) : base(
            $"Error occured while trying to send bytes [{BitConverter.ToString(bytes)}] to Characteristic with ID = {characteristicId}")
        { }

        /// <summary>
        /// The inner exception comes before the bytes because a params parameter must be last, so
        /// callers list the bytes after it.
        /// </summary>
        public SendBytesException(Guid characteristicId, System.Exception innerException, params byte[] bytes) : base(
            $"Error occured while trying to send bytes [{BitConverter.ToString(bytes)}] to Characteristic with ID = {characteristicId}", innerException)
        { }
    }
}
