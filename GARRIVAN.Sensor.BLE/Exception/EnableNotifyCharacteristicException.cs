/*
 * Public counterpart of the disable case, raised when turning notifications on fails. Unlike that
 * internal type, callers outside the assembly can catch it by type.
 */
using System;

namespace GARRIVAN.Sensor.BLE.Exception
{
    /// <summary>
    /// Enable notify characteristic exception
    /// </summary>
    public class EnableNotifyCharacteristicException : System.Exception
    {
        public EnableNotifyCharacteristicException(Guid id) : base(
            $"Error occured while trying to enable notifications on Characteristic with ID = {id}")
        { }

        public EnableNotifyCharacteristicException(Guid id, System.Exception innerException) : base(
            $"Error occured while trying to enable notifications on Characteristic with ID = {id}", innerException)
        { }
    }
}
