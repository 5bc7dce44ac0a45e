/*
 * Shows the PIN of a discovered BLE device, lets the user copy it, and connects to the device on
 * command, moving on once that device reports a connection. OnNavigatedTo reads the "Device"
 * parameter and subscribes to the BLE service's connected event, and OnNavigatedFrom unsubscribes
 * and forwards the parameters received on arrival. SelectDevice only starts the connection.
 * Navigation happens in the event handler, which routes to the security page or the firmware
 * update page depending on the mode the connected device reports.
 */
using GARRIVAN.Sensor.BLE;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.BLE.EventArgs;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Plugin.Clipboard;
using GARRIVAN.Sensor.Resources.Translations;
using System.Runtime.CompilerServices;
using FuncTask = System.Func<System.Threading.Tasks.Task>;

namespace GARRIVAN.Sensor.ViewModels
{
    public class BluetoothPairingPINPageViewModel : BaseViewModel, INavigationAware
    {
        private string pin;

        public string PIN
        {
            get { return pin; }
            set { SetProperty(ref pin, value); }
        }

        private DiscoveredDevice device;

        /// <summary>
        /// Private, so it is set only from the "Device" navigation parameter and cleared in the
        /// connected handler; it is also the value that incoming connection events are matched
        /// against.
        /// </summary>
        private DiscoveredDevice ConnectDevice
        {
            get { return device; }
            set { SetProperty(ref device, value); }
        }

        private IBLEService bleService;
        public IBLEService BLEService
        {
            get => bleService;
            set => SetProperty(ref bleService, value);
        }

        private INavigationParameters navParameters;

        public INavigationParameters NavigationParameters
        {
            get => navParameters;
            set => SetProperty(ref navParameters, value);
        }

        public ICommand SelectDeviceCommand => new Command(async () => await SelectDevice());
        public ICommand CopyCommand => new Command(CopyPIN);

        /// <summary>
        /// Constructor
        /// </summary>
        public BluetoothPairingPINPageViewModel(IBLEService ble, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {
            BLEService = ble;
        }

        /// <summary>
        /// Copy the PIN to the clipboard
        /// </summary>
        void CopyPIN()
        {
            // A null, empty or whitespace PIN leaves the clipboard untouched.
            if (string.IsNullOrWhiteSpace(PIN))
                return;

            CrossClipboard.Current.SetText(PIN);
        }

        async Task SelectDevice()
        {
            // The busy flag is raised before connecting and is lowered again in OnNavigatedFrom.
            IsActivity = true;
            try
            {
                await BLEService.Connect(this.ConnectDevice.Id);
            }
            catch (Exception)
            {
                // Any exception from Connect is reported in an alert raised on the main thread;
                // confirming the alert navigates back to the previous page.
                Device.BeginInvokeOnMainThread(() =>
                        PopupService.ShowAlertAsync(new Alert()
                        {
                            Title = this.ConnectDevice?.Name,
                            Message = TranslateManager.Translate("DeviceConnectionFailed"),
                            CancelText = TranslateManager.Translate("Confirm"),
                            CancelCallback = async () => await NavigationService.GoBackAsync()
                        }));
            }
        }

        private void Bluetooth_DeviceConnectedEvent(object sender, SensorDeviceEventArgs e)
        {
            // Events for other devices are ignored, as are events that arrive after ConnectDevice
            // has been cleared below.
            if (this.ConnectDevice != e.Device)
                return;
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (e.Device.IsSensorMode)
                {
                    // Clearing the device before the navigation is awaited makes a repeated
                    // connected event for it fail the check above once this has run.
                    this.ConnectDevice = null;
                    // The "../" prefix navigates relative to the previous page, so this page is
                    // replaced by the security page; a device in neither mode causes no navigation
                    // at all.
                    await this.NavigationService.NavigateAsync("../DeviceSecurityPage");
                }
                else if (e.Device.IsBootLoaderMode)
                {
                    this.ConnectDevice = null;
                    await this.NavigationService.NavigateAsync("../DeviceUpdateFirmwarePage");
                }
            });
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            IsActivity = false;

            // Pairs with the subscription in OnNavigatedTo, so the handler is attached only
            // between arriving on this page and leaving it.
            BLEService.DeviceConnectedEvent -= Bluetooth_DeviceConnectedEvent;

            // Parameters received on arrival, such as "Device", are copied into the outgoing set
            // unless it already has that key, so the next page receives them too; keys already
            // present keep their values.
            foreach (var s in NavigationParameters)
            {
                if (!parameters.ContainsKey(s.Key))
                {
                    parameters.Add(s.Key, s.Value);
                }
            }
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            NavigationParameters = parameters;

            if (parameters.ContainsKey("Device"))
            {
                ConnectDevice = parameters.GetValue<DiscoveredDevice>("Device");
                // The PIN shown and copied is the one carried by the device object.
                PIN = ConnectDevice.Pin;
            }
            BLEService.DeviceConnectedEvent += Bluetooth_DeviceConnectedEvent;
        }
    }
}
