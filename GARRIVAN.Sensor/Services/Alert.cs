using System;
using System.Threading.Tasks;

namespace GARRIVAN.Sensor.Services
{
    /// <summary>
    /// Alert Parameters
    /// </summary>
    public class Alert
    {
        /// <summary>
        /// Message
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// CancelText
        /// </summary>
        public string CancelText { get; set; }
        /// <summary>
        /// AcceptText
        /// </summary>
        public string AcceptText { get; set; }
        /// <summary>
        /// AcceptCallback
        /// </summary>
        public Func<Task> AcceptCallback { get; set; }
        /// <summary>
        /// CancelCallback
        /// </summary>
        public Func<Task> CancelCallback { get; set; }
    }
}
