/*
 * Internal exception for failing to turn off notifications on a characteristic, named by GUID. The
 * inner-exception form keeps the original error and its stack trace.
 */
using System;

namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Disable notify characteristic exception
    /// </summary>
    internal class DisableNotifyCharacteristicException : System.Exception
    {
        public DisableNotifyCharacteristicException(Guid id) : base(
            $"Error occured while trying to disable notifications on Characteristic with ID = {id}")
        { }

        public DisableNotifyCharacteristicException(Guid id, System.Exception innerException) : base(
            $"Error occured while trying to disable notifications on Characteristic with ID = {id}", innerException)
        { }
    }
}
