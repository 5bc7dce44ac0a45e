/*
 * Internal exception for failed firmware updates. Its four constructors either use a fixed message
 * or quote a detail given by the caller, each with or without an inner exception.
 */
using System;

namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Firmware update exception
    /// </summary>
    internal class FirmwareUpdateException : System.Exception
    {
        public FirmwareUpdateException() : base(
            $"Error occured while trying to update firmware")
        { }

        public FirmwareUpdateException(System.Exception innerException) : base(
            $"Error occured while trying to update firmware", innerException)
        { }

        /// <summary>
        /// The detail is placed in quotes, so "timeout" gives: Error 'timeout' occured while trying
        /// to update firmware.
        /// </summary>
        public FirmwareUpdateException(string message) : base(
            $"Error '{message}' occured while trying to update firmware")
        { }

        public FirmwareUpdateException(string message, System.Exception innerException) : base(
            $"Error '{message}' occured while trying to update firmware", innerException)
        { }
    }
}
