/*
 * Shows firmware details for the device the sensor service holds when the view model is built.
 * Device is read once in the constructor and is not refreshed on navigation, since both navigation
 * hooks do nothing. The back command returns to the previous page.
 */
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class DeviceFirmwareVersionPageViewModel : BaseViewModel, INavigationAware
    {
        private DiscoveredDevice _device;
        public DiscoveredDevice Device
        {
            get { return _device; }
            set { SetProperty(ref _device, value); }
        }

        public ICommand BackCommand => new Command<string>(async (path) => await Back(path));

        public DeviceFirmwareVersionPageViewModel(ISensorService sensorService,
                                         INavigationService navigationService,
                                         IPopupService popupService,
                                         ITranslateManager translateManager)
                                         : base(navigationService, popupService, translateManager)
        {
            Device = sensorService.Device;
        }

        /// <summary>
        /// The path given by the command is not used; the method always goes back one page.
        /// </summary>
        async Task Back(string path)
        {
            await NavigationService.GoBackAsync();
        }

        public void OnNavigatedFrom(INavigationParameters parameters) {}

        public void OnNavigatedTo(INavigationParameters parameters) {}
    }
}
