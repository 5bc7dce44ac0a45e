/*
 * Runs a firmware update for the device held by the sensor service. On arrival it picks the newest
 * embedded firmware image matching the device type. On the update command it gets the device into
 * its boot loader and hands the image to the boot loader service. OnNavigatedTo subscribes to the
 * boot loader's progress, error and completion events and starts the image search on a worker
 * thread, and OnNavigatedFrom removes those subscriptions. Results come back through the events,
 * which are marshalled onto the main thread to update Percent, IsUpdating and IsActivity and to
 * show a final popup whose dismissal returns to device discovery.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Plugin.Clipboard;
using Prism.Navigation;
using Xamarin.Forms;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.Helpers;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using GARRIVAN.Sensor.BLE.EventArgs;

namespace GARRIVAN.Sensor.ViewModels
{
    public class DeviceUpdateFirmwarePageViewModel : BaseViewModel, INavigationAware
    {
        private DiscoveredDevice device;
        private Firmware firmware;
        private int percent;
        private bool isUpdating;
        private ISensorService sensorService;
        private IBootLoaderService bootLoaderService;
        private IBLEService bleService;
        private bool isPINShown;

        public DiscoveredDevice Device
        {
            get { return device; }
            set { SetProperty(ref device, value); }
        }

        public Firmware Firmware
        {
            get { return firmware; }
            set { SetProperty(ref firmware, value); }
        }

        public int Percent
        {
            get { return percent; }
            set { SetProperty(ref percent, value); }
        }

        public bool IsUpdating
        {
            get { return isUpdating; }
            set { SetProperty(ref isUpdating, value); }
        }

        public ISensorService SensorService
        {
            get { return sensorService; }
            set { SetProperty(ref sensorService, value); }
        }

        public IBootLoaderService BootLoaderService
        {
            get { return bootLoaderService; }
            set { SetProperty(ref bootLoaderService, value); }
        }

        public IBLEService BLEService
        {
            get { return bleService; }
            set { SetProperty(ref bleService, value); }
        }

        public bool IsPINShown
        {
            get { return isPINShown; }
            set { SetProperty(ref isPINShown, value); }
        }

        /// <summary>
        /// Expression-bodied, so each read of the property builds a new Command; the async lambda
        /// lets the command start UpdateFirmware without the caller awaiting it.
        /// </summary>
        public ICommand UpdateCommand => new Command(async () => await UpdateFirmware());

        public ICommand CopyPINCommand => new Command(CopyPIN);

        public DeviceUpdateFirmwarePageViewModel(ISensorService sensor, IBootLoaderService bootLoader, IBLEService ble, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager)
            : base(navigationService, popupService, translateManager)
        {
            SensorService = sensor;
            BootLoaderService = bootLoader;
            BLEService = ble;
            // The device is captured once from the sensor service at construction, so the page
            // keeps working on whichever device was current then.
            Device = SensorService.Device;
            // The PIN is shown only for devices flagged IsSB327Appropriate and only on iOS; the
            // fully qualified Xamarin.Forms.Device is needed because the Device property hides
            // that type name inside this class.
            IsPINShown = Device.IsSB327Appropriate && Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS;
        }

        private void CopyPIN()
        {
            // A null, empty or whitespace-only PIN leaves the clipboard untouched.
            if (string.IsNullOrWhiteSpace(Device.Pin))
                return;

            CrossClipboard.Current.SetText(device.Pin);
        }

        private async Task UpdateFirmware()
        {
            // Nothing starts while no image is loaded (still loading, or none for this device).
            if (Firmware == null)
                return;
            IsActivity = true;

            // A device running its sensor firmware must first be rebooted into the boot loader,
            // and the update itself starts from the BootLoaderConnectedEvent handler once the boot
            // loader reports a connection; the handler is attached before the reboot request so a
            // connection raised during that call is not missed.
            if (Device.IsSensorMode)
            {
                BootLoaderService.BootLoaderConnectedEvent += Bluetooth_BootLoaderConnectedEvent;

                try
                {
                    await SensorService.RebootToBootLoader();
                }
                catch (Exception)
                {
                    // Detaching here stops a later boot loader connection from starting an update
                    // after the reboot request failed; dismissing the error disconnects and
                    // returns to discovery.
                    BootLoaderService.BootLoaderConnectedEvent -= Bluetooth_BootLoaderConnectedEvent;
                    await PopupService.ShowErrorAsync(new Services.Error
                    {
                        Message = TranslateManager.Translate("BootLoaderFail"),
                        CancelCallback = Disconnect
                    });
                }
            }
            else if (Device.IsBootLoaderMode)
            {
                // Already in the boot loader, so the connection handler is called directly with
                // null arguments; its removal of a handler that was never attached has no effect.
                Bluetooth_BootLoaderConnectedEvent(this, null);
            }
        }
        
        private async Task Disconnect()
        {
            await BLEService.Disconnect();
            await BackToSearch();
        }

        private void LoadFirmware()
        {
            // Cleared first so the comparison below starts from no firmware, and a device without
            // a matching resource ends with Firmware null, which makes UpdateFirmware return at
            // once.
            Firmware = null;

            var assembly = typeof(DeviceUpdateFirmwarePageViewModel).GetTypeInfo().Assembly;

            // Find a firmware by regex: ((GARRIVAN-320)|(GARRIVAN-320))[\s_-]+
            var files =
                from file in assembly.GetManifestResourceNames()
                where Regex.IsMatch(file, $@"((({Device?.DeviceType})|({Device?.DeviceType.ToString().Insert(3, "-")}))[\s_-]+)")
                select file;

            // The first query matches resource names containing the device type's string form,
            // either as is or with a hyphen inserted after its third character (a type string
            // XYZ400 also matches XYZ-400), followed by whitespace, underscore or hyphen; only
            // when that finds nothing is the type's description tried instead.
            if (files.Any() == false)
            {
                // Find using a description by regex: (DALI Dimming)[\s_-]+
                files =
                    from file in assembly.GetManifestResourceNames()
                    where Regex.IsMatch(file, $@"({Device?.DeviceType.ToDescription()})[\s_-]+")
                    select file;
            }

            foreach (var file in files)
            {
                // The version comes from the file name without extension, e.g. a name ending in
                // _v2.15 yields v2.15; names without a match get the placeholder ???, and how that
                // ranks is up to Firmware.CompareTo.
                var match = Regex.Match(Path.GetFileNameWithoutExtension(file), "v[0-9]+.[0-9]+");

                var version = match.Success ? match.Value : "???";

                var nextFirmware = new Firmware
                {
                    DeviceType = device.DeviceType.ToString(),
                    FileName = file.Replace("GARRIVAN.Sensor.Firmware.", string.Empty),
                    Version = version
                };

                // Only a candidate that Firmware.CompareTo ranks above the current choice replaces
                // it, and only then is its embedded stream copied into Image, so the bytes kept
                // belong to the chosen Firmware.
                if (nextFirmware.CompareTo(Firmware) > 0)
                {
                    Firmware = nextFirmware;

                    using (var resourceStream = assembly.GetManifestResourceStream(file))
                    using (var memStream = new MemoryStream())
                    {
                        resourceStream.CopyTo(memStream);
                        Firmware.Image = memStream.ToArray();
                    }
                }
            }
        }

        async Task BackToSearch()
        {
            // In Prism relative navigation each ../ removes one page from the stack before
            // DeviceDiscoveryPage is navigated to.
            await NavigationService.NavigateAsync("../../DeviceDiscoveryPage");
        }

        async void Bluetooth_BootLoaderConnectedEvent(object sender, SensorDeviceEventArgs e)
        {
            // Detaching first means a repeated connection event cannot start a second update from
            // this page.
            BootLoaderService.BootLoaderConnectedEvent -= Bluetooth_BootLoaderConnectedEvent;

            // IsUpdating is bound by the view, so it is set on the main thread while the event may
            // arrive on another.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                IsUpdating = true;
            });

            // Progress, errors and completion are reported through the events attached in
            // OnNavigatedTo rather than through this call.
            await BootLoaderService.UpdateFirmware(Firmware.Image);
        }

        void Bluetooth_FirmwareUpdateProgressChangedEvent(object sender, FirmwareUpdateEventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                Percent = e.Percent;
            });
        }

        void Bluetooth_FirmwareUpdateErrorEvent(object sender, SensorDeviceEventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                // Both flags are cleared before the popup so the view leaves its busy state;
                // dismissing the popup returns to discovery.
                IsActivity = false;
                IsUpdating = false;
                await PopupService.ShowErrorAsync(new Services.Error
                {
                    Message = TranslateManager.Translate("FirmwareUpdateError"),
                    CancelCallback = BackToSearch
                });
            });
        }

        void Bluetooth_FirmwareUpdateCompleteEvent(object sender, SensorDeviceEventArgs e)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                IsActivity = false;
                IsUpdating = false;
                await PopupService.ShowAlertAsync(new Alert
                {
                    Title = TranslateManager.Translate("UpdateFirmware"),
                    Message = TranslateManager.Translate("FirmwareUpdateSuccess"),
                    CancelText = TranslateManager.Translate("Done"),
                    CancelCallback = BackToSearch
                });
            });
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            BootLoaderService.FirmwareUpdateCompleteEvent -= Bluetooth_FirmwareUpdateCompleteEvent;
            BootLoaderService.FirmwareUpdateErrorEvent -= Bluetooth_FirmwareUpdateErrorEvent;
            BootLoaderService.FirmwareUpdateProgressChangedEvent -= Bluetooth_FirmwareUpdateProgressChangedEvent;

            // The connection handler is removed here too, covering a page left while a reboot is
            // still pending.
            BootLoaderService.BootLoaderConnectedEvent -= Bluetooth_BootLoaderConnectedEvent;
        }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            BootLoaderService.FirmwareUpdateCompleteEvent += Bluetooth_FirmwareUpdateCompleteEvent;
            BootLoaderService.FirmwareUpdateErrorEvent += Bluetooth_FirmwareUpdateErrorEvent;
            BootLoaderService.FirmwareUpdateProgressChangedEvent += Bluetooth_FirmwareUpdateProgressChangedEvent;
            
            // The image search reads and copies embedded resources, so it runs on a worker thread,
            // which means Firmware is assigned off the main thread.
            await Task.Run(() => LoadFirmware());
        }
    }
}
