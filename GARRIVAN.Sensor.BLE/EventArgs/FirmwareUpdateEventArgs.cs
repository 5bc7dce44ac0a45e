using System;

namespace GARRIVAN.Sensor.BLE.EventArgs
{
    /// <summary>
    /// Firmware update event arguments class
    /// </summary>
    public class FirmwareUpdateEventArgs : System.EventArgs
    {
        /// <summary>
        /// Update percent
        /// </summary>
        public int Percent { get; set; }
        /// <summary>
        /// Update image
        /// </summary>
        public byte[] Image { get; set; }

        /// <summary>
        /// Both values are optional; Image stays null unless a caller supplies it.
        /// </summary>
        public FirmwareUpdateEventArgs(int percent = 0, byte[] image = null)
        {
            Percent = percent;
            Image = image;
        }
    }
}
