/*
 * Starts a zero-crossing calibration of the connected sensor. The calibrate command sends a fixed
 * three-byte payload under the calibration message ID through the shared sensor service and sets
 * IsActivity while it awaits. The done command returns to the previous page. Parameters stored on
 * arrival are copied into the outgoing set when leaving, without overwriting keys that are already
 * present.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Prism.Navigation;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.ViewModels.Base;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.Resources.Translations;
using Xamarin.Forms;
using GARRIVAN.Sensor.Services;

namespace GARRIVAN.Sensor.ViewModels
{
    public class ZeroCrossCalibrationPageViewModel : BaseViewModel, INavigationAware, INavigatedAware
    {
        DiscoveredDevice device;
        INavigationParameters navParameters;
        ISensorService SensorService { get; set; }

        public DiscoveredDevice Device
        {
            get { return device; }
            set { SetProperty(ref device, value); }
        }

        public INavigationParameters NavigationParameters
        {
            get { return navParameters; }
            set { SetProperty(ref navParameters, value); }
        }

        public ICommand DoneCommand => new Command(async()=>{ await GoBack();});
        public ICommand CalibrateCommand => new Command(async()=> { await Calibrate(); });
        
        public ZeroCrossCalibrationPageViewModel(
            ISensorService sensorService, 
            INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager)
                : base(navigationService, popupService, translateManager)
        {
            SensorService = sensorService;
            // Device is read from the service only once, at construction, and is exposed for
            // binding. Nothing else in this view model uses it.
            Device = SensorService.Device;
        }

        async Task GoBack()
        {
            await NavigationService.GoBackAsync();
        }

        async Task Calibrate()
        {
            IsActivity = true;
            // The payload is the characters R, M and A, each cast to a single byte. IsActivity is
            // reset only after the send completes.
            await SensorService.SendMessage(SensorBLEMessageID.SensorZeroCrossingCalibration, new byte[]{ (byte)'R',(byte)'M',(byte)'A' });
            IsActivity = false;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            foreach(var item in NavigationParameters)
            {
                if(!parameters.ContainsKey(item.Key))
                    parameters.Add(item.Key, item.Value);
            }
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            NavigationParameters = parameters;
        }        
    }
}
