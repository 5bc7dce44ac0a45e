/*
 * Reports a message that could not be read and shows its raw bytes as hex, such as [05-01]. A null
 * array makes BitConverter.ToString throw before this exception is built.
 */
using System;

namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Read message exception
    /// </summary>
    public class ReadMessageException : System.Exception
    {
        public ReadMessageException(byte[] bytes) : base(
            $"Error has occured while trying to read message [{BitConverter.ToString(bytes)}]")
        { }

        public ReadMessageException(byte[] bytes, System.Exception innerException) : base(
            $"Error has occured while trying to read message [{BitConverter.ToString(bytes)}]", innerException)
        { }
    }
}
