/*
 * Lets the user pick a UPC code for the connected sensor and either write it to the device or
 * request the device's current code over BLE. On arrival, a JSON list of codes is read from an
 * embedded resource and filtered to the device's type, and the code matching the device's stored
 * UPC is preselected. Both commands go through the shared sensor service and set IsActivity while
 * they await. The parameters received on arrival are carried forward when the user leaves the
 * page.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Prism.Navigation;
using System.Reflection;
using System.IO;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.ViewModels.Base;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.Resources.Translations;
using Xamarin.Forms;
using GARRIVAN.Sensor.Services;

namespace GARRIVAN.Sensor.ViewModels
{
    public class UPCSettingsPageViewModel : BaseViewModel, INavigationAware, INavigatedAware
    {
        DiscoveredDevice device;
        ObservableCollection<UPCCode> upcList;
        UPCCode selectedUPC;
        INavigationParameters navParameters;
        ISensorService SensorService { get; set; }

        public DiscoveredDevice Device
        {
            get { return device; }
            set { SetProperty(ref device, value); }
        }

        public ObservableCollection<UPCCode> UPCList
        {
            get { return upcList; }
            set { SetProperty(ref upcList, value); }
        }

        public UPCCode SelectedUPC
        {
            get { return selectedUPC; }
            set { SetProperty(ref selectedUPC, value); }
        }

        public INavigationParameters NavigationParameters
        {
            get { return navParameters; }
            set { SetProperty(ref navParameters, value); }
        }

        public ICommand WriteCommand => new Command(async()=>{ await WriteUPC();});
        public ICommand ReadCommand => new Command(async()=>{ await ReadUPC();});
        public ICommand DoneCommand => new Command(async()=>{ await GoBack();});
        
        public UPCSettingsPageViewModel(
            ISensorService sensorService, 
            INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager)
                : base(navigationService, popupService, translateManager)
        {
            SensorService = sensorService;
            // Device is taken from the service only once, at construction. Both the filtering and
            // the preselection in OnNavigatedTo use this instance.
            Device = SensorService.Device;
        }

        async Task WriteUPC()
        {
            IsActivity = true;
            // Sends the raw bytes of the selected code under the UPC message ID. SelectedUPC is
            // chosen from the list that OnNavigatedTo builds.
            await SensorService.SendMessage(SensorBLEMessageID.DeviceUPCCode, SelectedUPC.Bytes);
            IsActivity = false;
        }

        async Task ReadUPC()
        {
            IsActivity = true;
            // This only sends the request, and no reply is read in this method.
            await SensorService.RequestData(SensorBLEMessageID.DeviceUPCCode);
            IsActivity = false;
        }

        async Task GoBack()
        {
            await NavigationService.GoBackAsync();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Adds each stored parameter that the outgoing set lacks, so values from arrival carry
            // back. When a key is already in parameters, its existing value is kept.
            foreach(var item in NavigationParameters)
            {
                if(!parameters.ContainsKey(item.Key))
                    parameters.Add(item.Key, item.Value);
            }
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            NavigationParameters = parameters;
            IsActivity = true;

            var assembly = typeof(UPCSettingsPageViewModel).GetTypeInfo().Assembly;
            // Takes the first manifest resource whose name contains UPCCodes. If none matches,
            // UPCList stays empty and no code is preselected.
            var resourceName = assembly.GetManifestResourceNames().FirstOrDefault(x => x.Contains("UPCCodes"));

            UPCList = new ObservableCollection<UPCCode>();
            
            if (!string.IsNullOrWhiteSpace(resourceName))
            {
                using (var stream = assembly.GetManifestResourceStream(resourceName))
                {
                    var allCodes = JsonConvert.DeserializeObject<IEnumerable<UPCCode>> (await new StreamReader(stream).ReadToEndAsync());
                    // Keeps only the codes whose DeviceType equals the device's. For example, five
                    // codes of which two share the device's type give a two-item list.
                    UPCList = new ObservableCollection<UPCCode>(allCodes.Where(x => x.DeviceType == Device.DeviceType));
                }
            }

            IsActivity = false;
            if(UPCList.Any())
            {
                // Preselects the code whose UPC equals the device's current UPC. If no code
                // matches, SelectedUPC becomes null.
                SelectedUPC = UPCList.FirstOrDefault(x => x.UPC.Equals(Device.UPC));
            }
        }
    }
}
