using System;
using System.Threading.Tasks;

namespace GARRIVAN.Sensor.Services
{
    /// <summary>
    /// Help Parameters
    /// </summary>
    public class Help
    {
        /// <summary>
        /// QuickTip
        /// </summary>
        public string QuickTip { get; set; }
        /// <summary>
        /// Documentation
        /// </summary>
        public string Documentation { get; set; }
        /// <summary>
        /// Range
        /// </summary>
        public string Range { get; set; }
        /// <summary>
        /// Increments
        /// </summary>
        public string Increments { get; set; }
        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// DoneText
        /// </summary>
        public string DoneText { get; set; }
        /// <summary>
        /// DoneCallback
        /// </summary>
        public Func<Task> DoneCallback { get; set; }
    }
}
