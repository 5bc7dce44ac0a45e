/*
 * Scans for Bluetooth devices, lists them and connects to the one the user taps. Scan checks
 * location permission, closes any open connection, starts a fresh list and stops the scan after 60
 * seconds, while the service's discovery event fills the list without duplicates. A tap either
 * connects directly or, on iOS for SB327-appropriate devices, opens the PIN pairing page; the
 * connected event then navigates according to the device's mode. Handlers are attached in
 * OnNavigatedTo and removed in OnNavigatedFrom, which also passes this page's navigation
 * parameters on.
 */
using GARRIVAN.Sensor.BLE.EventArgs;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class DeviceDiscoveryPageViewModel : BaseViewModel, INavigationAware
    {
        private ObservableCollection<DiscoveredDevice> _discoveredDevices;
        private IBLEService _bleService;
        private DiscoveredDevice _selectedDevice;
        private bool _isScanning;
        /// <summary>
        /// Counts the scans started. StopScanAfterDelay compares its own number with this count, so
        /// only the newest scan's timer stops scanning.
        /// </summary>
        private int _scans;
        /// <summary>
        /// Holds the parameters this page was opened with. SelectDevice adds the chosen device to
        /// it, and OnNavigatedFrom copies its entries onward.
        /// </summary>
        private INavigationParameters navParameters;

        public ObservableCollection<DiscoveredDevice> DiscoveredDevices
        {
            get { return _discoveredDevices; }
            set { SetProperty(ref _discoveredDevices, value); }
        }

        public IBLEService BLEService
        {
            get { return _bleService; }
            set { SetProperty(ref _bleService, value); }
        }

        public DiscoveredDevice SelectedDevice
        {
            get { return _selectedDevice; }
            set { SetProperty(ref _selectedDevice, value); }
        }

        public bool IsScanning
        {
            get { return _isScanning; }
            set { SetProperty(ref _isScanning, value); }
        }

        public INavigationParameters NavigationParameters
        {
            get { return navParameters; }
            set { SetProperty(ref navParameters, value); }
        }

        public ICommand ScanCommand => new Command(async () => await Scan());
        public ICommand SelectDeviceCommand => new Command<DiscoveredDevice>(async (device) => await SelectDevice(device));

        public DeviceDiscoveryPageViewModel(IBLEService ble, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {
            BLEService = ble;
        }

        async Task Scan()
        {
            var permissionResult = await CrossPermissions.Current
                                                            .CheckPermissionStatusAsync(Permission.Location);
            // If location is not granted, it is requested once; a refusal opens the app settings
            // and returns without scanning. Only one permission is requested, so First() reads its
            // result.
            if (permissionResult != PermissionStatus.Granted)
            {
                var permission = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);
                if (permission.First().Value != PermissionStatus.Granted)
                {
                    CrossPermissions.Current.OpenAppSettings();
                    return;
                }
            }


            if (BLEService.Device != null)
            {
                await BLEService.Disconnect();
            }
            IsScanning = true;
            // A new collection empties the list from any earlier scan.
            DiscoveredDevices = new ObservableCollection<DiscoveredDevice>();
            await BLEService.StartScan();
            await StopScanAfterDelay();
        }

        async Task StopScanAfterDelay()
        {
            // The scan runs for at most 60 seconds unless the page is left before then; a later
            // scan's own wait ends that one.
            var scan = ++_scans;
            await Task.Delay(60000);
            // Example: a scan at 0 s takes number 1 and a second scan at 30 s takes 2. At 60 s the
            // first wait sees 1 differ from 2 and does nothing, and at 90 s the second wait stops
            // the scan on the main thread.
            if (IsScanning && scan == _scans)
            {
                Device.BeginInvokeOnMainThread(async () =>
                                               {
                                                   await StopScan();
                                               });
            }
        }

        async Task StopScan()
        {
            IsScanning = false;
            await BLEService.StopScan();
        }

        async Task SelectDevice(DiscoveredDevice device)
        {
            IsActivity = true;
            SelectedDevice = device;

            try
            {
                // On Android, or for any device whose IsSB327Appropriate is false, the device is
                // connected at once, and Bluetooth_DeviceConnectedEvent handles the navigation, so
                // IsActivity stays set here. An appropriate device on iOS goes to the PIN page
                // with the device added under "Device"; on other platforms nothing more happens.
                if (Device.RuntimePlatform == Device.Android || device.IsSB327Appropriate == false)
                {
                    await BLEService.Connect(device.Id);
                    return;
                }
                if (Device.RuntimePlatform == Device.iOS)
                {
                    NavigationParameters.Add("Device", device);
                    await NavigationService.NavigateAsync("BluetoothPairingPINPage", NavigationParameters);
                }
            }
            catch (System.Exception)
            {
                // A failed connect or navigation shows an alert titled with the selected device's
                // name. The busy state and the selection are cleared only when the alert is
                // dismissed.
                Device.BeginInvokeOnMainThread(() =>
                {
                    PopupService.ShowAlertAsync(
                        new Alert()
                        {
                            Title = SelectedDevice.Name,
                            Message = TranslateManager.Translate("DeviceConnectionFailed"),
                            CancelText = TranslateManager.Translate("Confirm"),
                            CancelCallback = async () =>
                            {
                                IsActivity = false;
                                SelectedDevice = null;
                            }
                        });
                });
            }
        }

        private void Bluetooth_DeviceDiscoveredEvent(object sender, SensorDeviceEventArgs e)
        {
            // A discovery can arrive before Scan has made a list, so one is created here.
            if (DiscoveredDevices == null)
            {
                DiscoveredDevices = new ObservableCollection<DiscoveredDevice>();
            }

            // Devices are matched by Id, so a device reported again during the scan is listed
            // once.
            if (DiscoveredDevices.Any(x => x.Id.Equals(e.Device.Id)) == false)
            {
                DiscoveredDevices.Add(e.Device);
            }
        }

        private void Bluetooth_DeviceConnectedEvent(object sender, SensorDeviceEventArgs e)
        {
            // Only a connection to the device tapped on this page is handled, compared by
            // reference. A device in neither sensor nor bootloader mode leaves the page as it is.
            if (SelectedDevice != e.Device) { return; }
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (e.Device.IsSensorMode)
                {
                    SelectedDevice = null;
                    await NavigationService.NavigateAsync("DeviceSecurityPage");

                }
                else if (e.Device.IsBootLoaderMode)
                {
                    SelectedDevice = null;
                    await NavigationService.NavigateAsync("DeviceUpdateFirmwarePage");

                }
            });

        }

        private void Bluetooth_DeviceDisconnectedEvent(object sender, SensorDeviceEventArgs e)
        {
            // Once the tapped device disconnects, a later connected event for it no longer passes
            // the check in Bluetooth_DeviceConnectedEvent.
            if (e.Device == SelectedDevice)
            {
                SelectedDevice = null;
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            IsActivity = false;
            IsScanning = false;
            // The stop is started without waiting for it. The handlers are removed so service
            // events no longer reach this page while it is away.
            StopScan().ConfigureAwait(false);

            BLEService.DeviceDiscoveredEvent -= Bluetooth_DeviceDiscoveredEvent;
            BLEService.DeviceConnectedEvent -= Bluetooth_DeviceConnectedEvent;
            BLEService.DeviceDisconnectedEvent -= Bluetooth_DeviceDisconnectedEvent;

            // Entries are copied into the outgoing parameters only where the key is absent, so
            // values already set for this navigation are kept.
            foreach (var parameter in NavigationParameters)
            {
                if (!parameters.ContainsKey(parameter.Key))
                {
                    parameters.Add(parameter.Key, parameter.Value);
                }
            }
        }

        /// <summary>
        /// Handlers are attached on each arrival and removed on each departure, which keeps one
        /// subscription of each. When Bluetooth is off, an alert is shown and closing it returns to
        /// the root page; the handlers are still attached once the alert call returns.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            NavigationParameters = parameters;

            if (!BLEService.IsBluetoothEnabled)
            {
                IsActivity = true;
                await PopupService.ShowAlertAsync(
                    new Alert()
                    {
                        Title = "Bluetooth",
                        Message = TranslateManager.Translate("BluetoothTurnedOffWarning"),
                        CancelText = TranslateManager.Translate("Done"),
                        CancelCallback = async () =>
                        {
                            IsActivity = false;
                            await NavigationService.GoBackToRootAsync();
                        }
                    });
            }

            BLEService.DeviceDiscoveredEvent += Bluetooth_DeviceDiscoveredEvent;
            BLEService.DeviceConnectedEvent += Bluetooth_DeviceConnectedEvent;
            BLEService.DeviceDisconnectedEvent += Bluetooth_DeviceDisconnectedEvent;
        }

    }
}
