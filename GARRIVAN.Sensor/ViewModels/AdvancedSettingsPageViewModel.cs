/*
 * Backs a page with two links that navigate by page name to the UPC settings and zero-cross
 * calibration pages, taking the current device from the injected sensor service. Parameters
 * received on arrival are kept and copied into the outgoing parameters on leaving, so the next
 * page receives them too. On arrival it also asks the sensor service for the device's UPC code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.Windows.Input;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.ViewModels.Base;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.BLE.Enum;

namespace GARRIVAN.Sensor.ViewModels
{
    /// <summary>
    /// Shows the UPC and calibration links, for every device type, and passes navigation
    /// parameters on to the next pages.
    /// </summary>
    public class AdvancedSettingsPageViewModel : BaseViewModel, INavigationAware
    {
        #region properties
        private DiscoveredDevice device;
        public DiscoveredDevice Device
        {
            get { return device; }
            set { SetProperty(ref device, value); }
        }

        private INavigationParameters navParameters;
        public INavigationParameters NavigationParameters
        {
            get { return navParameters; }
            set { SetProperty(ref navParameters, value); }
        }

        private bool isUPCShown;
        public bool IsUPCShown
        {
            get { return isUPCShown; }
            set { SetProperty(ref isUPCShown, value); }
        }

        private bool isZeroCrossCalibrationShown;
        public bool IsZeroCrossCalibrationShown
        {
            get { return isZeroCrossCalibrationShown; }
            set { SetProperty(ref isZeroCrossCalibrationShown, value); }
        }

        private ISensorService sensorService;
        public ISensorService SensorService
        {
            get { return sensorService; }
            set { SetProperty(ref sensorService, value); }
        }


        #endregion

        #region commands
        /// <summary>
        /// Each read of these properties builds a new Command, and both commands navigate through
        /// NavigationService.
        /// </summary>
        public ICommand UPCCommand => new Command(async () => await NavigateToUPC());
        public ICommand ZeroCrossingCalibrationCommand => new Command(async () => await NavigateToZeroCrossingCalibration());
        #endregion

        #region constructors
        public AdvancedSettingsPageViewModel(ISensorService sensor, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {
            // This is assigned first because the next step reads Device through it.
            SensorService = sensor;
            // The constructor reads SensorService.Device, whose name the page shows as its title.
            Device = SensorService.Device;
            // The UPC settings link is shown for every device.
            IsUPCShown = true;

           
            // Every device shows the zero-cross calibration link.
            IsZeroCrossCalibrationShown = true;
         }

        private async Task NavigateToUPC()
        {
            await NavigationService.NavigateAsync("UPCSettingsPage");
        }

        private async Task NavigateToZeroCrossingCalibration()
        {
            await NavigationService.NavigateAsync("ZeroCrossCalibrationPage");
        }

        #endregion

        #region interfaces
        /// <summary>
        /// This relies on OnNavigatedTo having stored NavigationParameters first. Keys already in
        /// the outgoing parameters win, and only missing keys are copied. For example, stored {a:1,
        /// b:2} and outgoing {a:9} give {a:9, b:2}.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            foreach (var item in NavigationParameters)
            {
                if (!parameters.ContainsKey(item.Key))
                    parameters.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// The parameters are stored before the await so OnNavigatedFrom can copy them. Because the
        /// method is async void, navigation does not wait for the UPC request to finish.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            NavigationParameters = parameters;
            if (IsUPCShown)
            {
                // The device's UPC code is requested while the UPC link shows.
                await SensorService.RequestData(SensorBLEMessageID.DeviceUPCCode);
            }
         }
        #endregion
    }
}
