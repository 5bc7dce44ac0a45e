/*
 * Reports a failed notification from a characteristic, giving its GUID and the bytes as
 * dash-separated hex such as 01-0A-FF.
 */
using System;

namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Characteristic value update exception
    /// </summary>
    public class CharacteristicValueUpdateException : System.Exception
    {
        /// <summary>
        /// Because bytes is params, leaving it out passes an empty array, and the message then
        /// shows [].
        /// </summary>
        public CharacteristicValueUpdateException(Guid id, params byte[] bytes) : base(
            $"Error occured while trying to get notification [{BitConverter.ToString(bytes)}] from Characteristic with ID = {id}")
        { }

        public CharacteristicValueUpdateException(Guid id, System.Exception innerException, params byte[] bytes) : base(
            $"Error occured while trying to get notification [{BitConverter.ToString(bytes)}] from Characteristic with ID = {id}", innerException)
        { }
    }
}
