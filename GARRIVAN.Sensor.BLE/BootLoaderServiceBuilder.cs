/*
 * Fluent builder that creates a BootLoaderService, sets its logger and BLE service in chained
 * calls, and returns it as IBootLoaderService.
 */
using Microsoft.Extensions.Logging;
using GARRIVAN.Sensor.BLE.Interface;

namespace GARRIVAN.Sensor.BLE
{
    public class BootLoaderServiceBuilder
    {
        private BootLoaderService BootLoaderService { get; set; }

        #region Constructors

        internal BootLoaderServiceBuilder(BootLoaderService bootLoaderService)
        {
            this.BootLoaderService = bootLoaderService;
        }

        public static BootLoaderServiceBuilder Create()
        {
            return new BootLoaderServiceBuilder(new BootLoaderService());
        }

        #endregion

        public BootLoaderServiceBuilder WithLogger(ILogger logger)
        {
            this.BootLoaderService.Logger = logger;
            return this;
        }

        /// <summary>
        /// Assigning the BLE service here attaches the bootloader's event handlers at once.
        /// </summary>
        public BootLoaderServiceBuilder WithBLEService(IBLEService bleService)
        {
            this.BootLoaderService.BLEService = bleService;
            return this;
        }

        /// <summary>
        /// Returns the same instance each time, so repeated Build calls share one service.
        /// </summary>
        public IBootLoaderService Build()
        {
            return this.BootLoaderService;
        }

    }
}
