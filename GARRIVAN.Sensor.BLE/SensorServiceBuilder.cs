using GARRIVAN.Sensor.BLE.Interface;
using Microsoft.Extensions.Logging;

namespace GARRIVAN.Sensor.BLE
{
    /// <summary>
    /// Sensor Service Builder class
    /// </summary>
    public sealed class SensorServiceBuilder
    {
        /// <summary>
        /// Holds the one instance that every With call mutates and Build returns, so the builder
        /// configures a single service rather than copying it.
        /// </summary>
        private SensorService SensorService { get; set; }

        /// <summary>
        /// Internal so callers start from Create and cannot wrap a service of their own.
        /// </summary>
        internal SensorServiceBuilder(SensorService sensorService)
        {
            SensorService = sensorService;
        }

        /// <summary>
        /// Create Sensor Service Builder
        /// </summary>
        /// <returns></returns>
        public static SensorServiceBuilder Create()
        {
            // Each Create starts a fresh service; Logger and BLEService stay unset until the
            // matching With call.
            return new SensorServiceBuilder(new SensorService());
        }

        /// <summary>
        /// Add Logger
        /// </summary>
        /// <param name="logger"></param>
        /// <returns></returns>
        public SensorServiceBuilder WithLogger(ILogger logger)
        {
            // Returns this so calls chain; a second call replaces the earlier logger.
            SensorService.Logger = logger;

            return this;
        }

        /// <summary>
        /// Add BLE Service
        /// </summary>
        /// <param name="bleService"></param>
        /// <returns></returns>
        public SensorServiceBuilder WithBLEService(IBLEService bleService)
        {
            SensorService.BLEService = bleService;

            return this;
        }

        /// <summary>
        /// Build Sensor Service
        /// </summary>
        /// <returns></returns>
        public ISensorService Build()
        {
            // Returns the same instance the builder holds, so With calls made after Build still
            // change it.
            return SensorService;
        }
    }
}
