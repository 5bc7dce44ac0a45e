/*
 * Signals that a characteristic could not be found and puts the GUID passed in into the message.
 * The second constructor also keeps the underlying exception.
 */
using System;
namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Characteristic not found exception
    /// </summary>
    public class CharacteristicNotFoundException: System.Exception
    {
        public CharacteristicNotFoundException(Guid deviceId) : base(
            $"Characteristic with ID = {deviceId} is not found")
        { }

        public CharacteristicNotFoundException(Guid deviceId, System.Exception innerException) : base(
            $"Characteristic with ID = {deviceId} is not found", innerException)
        { }
    }
}
