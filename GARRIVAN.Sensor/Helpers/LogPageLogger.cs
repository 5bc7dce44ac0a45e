using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace GARRIVAN.Sensor.Helpers
{
    /// <summary>
    /// The logger handed to the Bluetooth services; it keeps their lines for the Log page.
    /// </summary>
    public class LogPageLogger : ILogger
    {
        static readonly List<string> Lines = new List<string>();

        /// <summary>
        /// The lines logged since the app started, oldest first.
        /// </summary>
        public static IEnumerable<string> LogCatalog
        {
            get { lock (Lines) return Lines.ToArray(); }
        }

        public IDisposable BeginScope<TState>(TState state) => null;

        public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            var line = $"{DateTime.Now:HH:mm:ss} {logLevel}: {formatter(state, exception)}";
            if (exception != null)
                line += $" ({exception.Message})";
            lock (Lines)
                Lines.Add(line);
        }
    }
}
