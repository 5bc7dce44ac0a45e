/*
 * Authenticates the connected sensor with either a chosen jobsite's password or its profile's
 * default password. Once the device reports it is authenticated, the page moves on to the device
 * configuration list. SubmitJobsite sends the password, and the outcome is checked in two places.
 * CheckDeviceAuthentication looks after a fixed delay, and the AuthenticationChangedEvent handler,
 * subscribed only between OnNavigatedTo and OnNavigatedFrom, navigates on success. The jobsite,
 * the SelectJobsite flag and NewDevice travel both ways in navigation parameters, so they survive
 * a trip to the jobsite selection page.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Threading;
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.BLE.EventArgs;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class DeviceSecurityPageViewModel : BaseViewModel, INavigationAware
    {
        ISensorService sensorService;
        public ISensorService SensorService
        {
            get => sensorService;
            set => SetProperty(ref sensorService, value);
        }

        DiscoveredDevice device;
        public DiscoveredDevice ConnectedDevice
        {
            get => device;
            set => SetProperty(ref device, value);
        }

        /// <summary>
        /// Translated placeholder shown as JobsiteName while no named jobsite is set. The
        /// constructor loads it before JobsiteName is first assigned, and the Jobsite setter falls
        /// back to it.
        /// </summary>
        string selectJobsiteDefaultText;

        /// <summary>
        /// When true, the user must pick a jobsite and its password is used. When false, the
        /// profile's default password is used and no jobsite is needed.
        /// </summary>
        bool selectJobsite = true;
        public bool SelectJobsite
        {
            get => selectJobsite;
            set
            { 
                SetProperty(ref selectJobsite, value);
                // HasJobsiteSelected depends on this flag, so a change to it is raised here too.
                RaisePropertyChanged(nameof(HasJobsiteSelected));
            }
        }

        bool newDevice;
        public bool NewDevice
        {
            get => newDevice;
            set => SetProperty(ref newDevice, value);
        }

        Jobsite jobsite;
        public Jobsite Jobsite
        {
            get => jobsite;
            set
            {
                SetProperty(ref jobsite, value);
                // A null jobsite, or one with a blank name, shows the placeholder text instead.
                JobsiteName = string.IsNullOrWhiteSpace(value?.Name) ? selectJobsiteDefaultText : value.Name;
                RaisePropertyChanged(nameof(HasJobsiteSelected));
            }
        }

        string jobsiteName;
        public string JobsiteName
        {
            get => jobsiteName;
            set => SetProperty(ref jobsiteName, value);
        }

        /// <summary>
        /// True when no jobsite is needed or one has been set. For example, SelectJobsite true with
        /// Jobsite null gives false.
        /// </summary>
        public bool HasJobsiteSelected => !SelectJobsite || Jobsite != null;

        public ICommand CancelCommand => new Command(async () => await Cancel());

        public ICommand SubmitCommand => new Command(async () => await SubmitJobsite());

        public ICommand OpenJobsiteListCommand => new Command(async () => await OpenJobsiteList());

        public DeviceSecurityPageViewModel(
            ISensorService sensor,
            INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {
            SensorService = sensor;
            // The device is read from the service once, here. This view model does not follow
            // later changes to SensorService.Device.
            ConnectedDevice = SensorService.Device;
            selectJobsiteDefaultText = translateManager.Translate("SelectJobsiteDefaultText");
            JobsiteName = selectJobsiteDefaultText;
        }
        async Task Cancel()
        {
            await NavigationService.GoBackAsync();
        }
        async Task OpenJobsiteList()
        {
            await NavigationService.NavigateAsync("JobsiteSelectionPage");
        }
        async Task ShowPasswordNotMatchError()
        {
            await PopupService.ShowErrorAsync(new Error { Message = TranslateManager.Translate("PasswordNotMatchError") });
        }
        async Task ShowPairingError()
        {
            IsActivity = false;
            await PopupService.ShowErrorAsync(new Error { Message = TranslateManager.Translate("PairingError") });
        }
        async Task CheckDeviceAuthentication()
        {
            // Waits three seconds on a thread-pool thread. If the device is still not
            // authenticated, it clears the busy flag and shows the mismatch error.
            await Task.Run(async () =>
            {
                Thread.Sleep(3000);
                if (!ConnectedDevice.IsAuthenticated)
                {
                    IsActivity = false;
                    await ShowPasswordNotMatchError();
                }
            });
        }
        async Task SubmitJobsite()
        {
            try
            {
                // There are three cases. A required jobsite that is set uses the jobsite password,
                // or the default password for a new device. No required jobsite uses the default
                // password. A required jobsite that is missing does nothing.
                if (SelectJobsite && HasJobsiteSelected)
                {
                    IsActivity = true;

                    // A new device still has its profile's default password; the event handler
                    // later changes it to the jobsite password.
                    if (NewDevice)
                    {
                        await SensorService.Authenticate(ConnectedDevice.Profile.DefaultPassword);
                    }
                    else
                    {
                        await SensorService.Authenticate(Jobsite.Password);
                    }

                    await CheckDeviceAuthentication();
                }
                else if (!SelectJobsite)
                {
                    IsActivity = true;
                    await SensorService.Authenticate(ConnectedDevice.Profile.DefaultPassword);
                    await CheckDeviceAuthentication();
                }
            }
            catch
            {
                // Any exception while authenticating ends in the pairing error, which also clears
                // the busy flag.
                await ShowPairingError();
            }
        }
        /// <summary>
        /// The handler is async void because it is an event handler. Its UI work goes through
        /// Device.BeginInvokeOnMainThread so that it runs on the main thread.
        /// </summary>
        async void Bluetooth_AuthenticationChangedEvent(object sender, SensorDeviceEventArgs e)
        {
            // For a new device paired to a jobsite, the password is changed to the jobsite
            // password. If that change fails, the error is shown and the page stays.
            if (SelectJobsite && NewDevice)
            {
                try
                {
                    await SensorService.ChangePassword(Jobsite.Password);
                }
                catch (Exception)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IsActivity = false;
                        await PopupService.ShowErrorAsync(new Error { Message = TranslateManager.Translate("ChangePasswordFail") });
                    });
                    return;
                }
            }

            // On success, the relative "../" path replaces this page with
            // DeviceConfigurationListPage and passes the jobsite on. On failure, the busy flag is
            // cleared and the mismatch error is shown.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (ConnectedDevice.IsAuthenticated)
                {
                    NavigationParameters param = new NavigationParameters();
                    param.Add("Jobsite", Jobsite);
                    await NavigationService.NavigateAsync("../DeviceConfigurationListPage", param);
                }
                else
                {
                    IsActivity = false;
                    await ShowPasswordNotMatchError();
                }
            });
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The handler is removed here and added back in OnNavigatedTo, so authentication
            // events are acted on only while this page is active.
            SensorService.AuthenticationChangedEvent -= Bluetooth_AuthenticationChangedEvent;

            // Values are added only when the outgoing parameters lack them, so keys already set by
            // the navigating call take precedence. OnNavigatedTo reads the same three keys back.
            if(!parameters.ContainsKey("Jobsite")) parameters.Add("Jobsite", Jobsite);
            if(!parameters.ContainsKey("SelectJobsite")) parameters.Add("SelectJobsite", SelectJobsite);
            if(!parameters.ContainsKey("NewDeviceJobsite")) parameters.Add("NewDeviceJobsite", NewDevice);
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            SensorService.AuthenticationChangedEvent += Bluetooth_AuthenticationChangedEvent;

            // Each value is taken only if present, so arriving without these keys keeps the
            // current state.
            if (parameters.ContainsKey("Jobsite")) Jobsite = parameters.GetValue<Jobsite>("Jobsite");
            if (parameters.ContainsKey("SelectJobsite")) SelectJobsite = parameters.GetValue<bool>("SelectJobsite");
            if (parameters.ContainsKey("NewDeviceJobsite")) NewDevice = parameters.GetValue<bool>("NewDeviceJobsite");
        }
    }
}
