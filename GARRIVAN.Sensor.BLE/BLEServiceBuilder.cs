/*
 * Creates a BLEService, optionally sets its logger, and returns it as IBLEService; each Create
 * call makes a new service that subscribes its own handlers to the shared Bluetooth adapter.
 */
using GARRIVAN.Sensor.BLE.Interface;
using Microsoft.Extensions.Logging;

namespace GARRIVAN.Sensor.BLE
{
    public class BLEServiceBuilder
    {

        private BLEService BLEService { get; set; }

        internal BLEServiceBuilder(BLEService bleService)
        {
            BLEService = bleService;
        }

        public static BLEServiceBuilder Create()
        {
            return new BLEServiceBuilder(new BLEService());
        }

        public BLEServiceBuilder WithLogger(ILogger logger)
        {
            BLEService.Logger = logger;
            return this;
        }

        public IBLEService Build()
        {
            return BLEService;
        }
    }
}
