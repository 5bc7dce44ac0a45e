using System;
using System.Threading.Tasks;

namespace GARRIVAN.Sensor.Services
{
    /// <summary>
    /// Error Parameters
    /// </summary>
    public class Error
    {
        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// CancelCallback
        /// </summary>
        public Func<Task> CancelCallback { get; set; }
    }
}
