/*
 * Runs a fixed chain of BLE requests while the device configuration list page is shown: profile,
 * device parameters, test mode, CD configuration, then load level and light sensor level. It also
 * routes menu selections to pages. OnNavigatedTo subscribes the handler to the sensor service's
 * message event and starts the chain with a synthetic RequestMessage. Each reply sets its flag,
 * and the same handler then requests the first item whose flag is still false. The flags are
 * shared between the handler, the delayed background calls and UpdateActivity, which keeps
 * IsActivity set until all six are true and shows a single alert when continuous dimming turns out
 * to be unsupported.
 */
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.BLE.EventArgs;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using GARRIVAN.Sensor.Views.Pages;
using Prism.Navigation;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class DeviceConfigurationListPageViewModel : BaseViewModel, INavigationAware, INavigatedAware
    {
        /// <summary>
        /// These flags are only ever set to true, never reset, so a later visit with the same view
        /// model skips every reply that has already been received.
        /// </summary>
        bool deviceParamsReceived;
        bool testModeReceived;
        bool loadLevelReceived;
        bool lightSensorLevelReceived;
        bool profileReceived;
        bool cdParamsReceived;
        /// <summary>
        /// Limits the no-CD alert to one showing for the lifetime of this view model.
        /// </summary>
        bool cdWarningShown;
        bool subscribed;

        DiscoveredDevice device;
        INavigationParameters navParameters;
        ISensorService sensorService;

        public DiscoveredDevice Device {
            get => device;
            set {
                SetProperty(ref device, value);
            }
        }
        public INavigationParameters NavigationParameters {
            get => navParameters;
            set {
                SetProperty(ref navParameters, value);
            }
        }
        public ISensorService SensorService {
            get => sensorService;
            set {
                SetProperty(ref sensorService, value);
            }
        }
        /// <summary>
        /// Binds to key/value items and navigates to the value; each read of this property builds a
        /// new Command.
        /// </summary>
        public ICommand NavigateCommand => new Command<KeyValuePair<string, string>>(
            async pair => {
                await Navigate(pair.Value);
            }
        );

        public ICommand NavigateToCommand => new Command<string>(
            async link => {
                await Navigate(link);
            }
        );
        /// <summary>
        /// Device is read from the service once here, so the handler and UpdateActivity work on
        /// that instance from then on.
        /// </summary>
        public DeviceConfigurationListPageViewModel(
            ISensorService sensor,
            INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager
            ) : base(navigationService, popupService, translateManager)
        {
            SensorService = sensor;
            Device = SensorService.Device;
        }

        async System.Threading.Tasks.Task Navigate(string path)
        {
            // The parameters sent are always empty; the stored NavigationParameters are not passed
            // along here.
            var navParams = new NavigationParameters();
            // FDP devices use a different page for the general configuration section.
            if (Device.ProfileType == ProfileType.FDP && path.Equals(nameof(DeviceConfigurationPage)))
            {
                // For example, DeviceConfigurationPage on an FDP device opens
                // DeviceConfigurationFDPPage, while any other path or profile type passes through
                // unchanged.
                path = nameof(DeviceConfigurationFDPPage);
            }

            await NavigationService.NavigateAsync(path, navParams);
        }
        async void Bluetooth_MessageReceivedEvent(object sender, SensorMessageEventArgs e)
        {
            // Retries and the CD wait call here directly, so they end here once the page has
            // unsubscribed.
            if (!subscribed)
                return;
            // Any ID not listed here, such as the synthetic RequestMessage, skips straight to the
            // request chain below.
            switch (e.Type)
            {
                case SensorBLEMessageID.FSPSensorConfigurationInfo:
                    Device.Profile.Name = Device.Name;
                    // Clearing the change list makes the freshly read profile start with no
                    // recorded changes.
                    Device.Profile.ChangedProperties.Clear();
                    profileReceived = true;
                    break;
                case SensorBLEMessageID.FDPSensorConfigurationInfo:
                    Device.Profile.Name = Device.Name;
                    Device.Profile.ChangedProperties.Clear();
                    profileReceived = true;
                    // After the FDP configuration an EnableAutoNotification with 0x0003 follows,
                    // and the chain continues below.
                    await SensorService.SendMessage(SensorBLEMessageID.EnableAutoNotification, 0x0003);
                    break;
                case SensorBLEMessageID.FSPDeviceParameters:
                    deviceParamsReceived = true;
                    break;
                case SensorBLEMessageID.CDConfigurationInfo:
                    Device.Profile.ChangedProperties.Clear();
                    cdParamsReceived = true;
                    // CDSupport is true only when this reply actually arrives; the 5-second
                    // timeout below sets it to false.
                    Device.CDSupport = true;
                    break;
                case SensorBLEMessageID.TestMode:
                    testModeReceived = true;
                    break;
                // Both level replies return early because both level requests go out together in
                // one pass below, so neither reply needs to trigger another request.
                case SensorBLEMessageID.LoadLevel:
                    loadLevelReceived = true;
                    UpdateActivity();
                    return;
                case SensorBLEMessageID.LightSensorLevel:
                    lightSensorLevelReceived = true;
                    UpdateActivity();
                    return;
            }
            // A retry below replays a plain request, not the reply handled above.
            e = new SensorMessageEventArgs(SensorBLEMessageID.RequestMessage);

            // Each step sends one request and returns, and that request's reply re-enters this
            // handler to reach the next step. For example, once the FSPDeviceParameters reply sets
            // its flag, the profile and device-parameter checks are skipped and test mode is
            // requested.
            if (!profileReceived)
            {
                try
                {
                    await SensorService.GetProfile();
                }
                catch (System.Exception ex)
                {
                    // On failure the request is retried after 100 ms; there is no retry limit, so
                    // a request that keeps failing is retried for as long as the handler stays
                    // subscribed.
                    await System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(100);
                        Bluetooth_MessageReceivedEvent(sender, e);
                    });
                }
                return;
            }
            if (!deviceParamsReceived)
            {
                try
                {
                    await SensorService.RequestData(SensorBLEMessageID.FSPDeviceParameters);
                }
                catch (System.Exception ex)
                {
                    await System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(100);
                        Bluetooth_MessageReceivedEvent(sender, e);
                    });
                }
                return;
            }
            if (!testModeReceived)
            {
                try
                {
                    await SensorService.RequestData(SensorBLEMessageID.TestMode);
                }
                catch (System.Exception ex)
                {
                    await System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(100);
                        Bluetooth_MessageReceivedEvent(sender, e);
                    });
                }
                return;
            }
            if (!cdParamsReceived)
            {
                try
                {
                    await SensorService.RequestData(SensorBLEMessageID.CDConfigurationInfo);
                    // If no CD params reply arrives within 5 seconds the device is treated as
                    // lacking continuous dimming, and the chain is resumed with a RequestMessage so
                    // it moves on to the load level.
                    await System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(5 * 1000);
                        // If the CD reply arrived during the wait, its own handler call has
                        // already moved the chain on, so this branch does nothing.
                        if (!cdParamsReceived)
                        {
                            cdParamsReceived = true;
                            Device.CDSupport = false;
                            // The sender here is the view model itself, the same way OnNavigatedTo
                            // starts the chain.
                            Bluetooth_MessageReceivedEvent(this, new SensorMessageEventArgs(SensorBLEMessageID.RequestMessage));
                        }
                    });
                }
                catch (System.Exception ex)
                {
                    await System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(100);
                        Bluetooth_MessageReceivedEvent(sender, e);
                    });
                }
                return;
            }
            // There is no return after this block, so the load level and light sensor level
            // requests are sent in the same pass.
            if (!loadLevelReceived)
            {
                try
                {
                    await SensorService.RequestData(SensorBLEMessageID.LoadLevel);
                }
                catch (System.Exception ex)
                {
                    await System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(100);
                        Bluetooth_MessageReceivedEvent(sender, e);
                    });
                }
            }
            if (!lightSensorLevelReceived)
            {
                try
                {
                    await SensorService.RequestData(SensorBLEMessageID.LightSensorLevel);
                }
                catch (System.Exception ex)
                {
                    await System.Threading.Tasks.Task.Run(async () =>
                    {
                        await System.Threading.Tasks.Task.Delay(100);
                        Bluetooth_MessageReceivedEvent(sender, e);
                    });
                }
            }
            // This runs right after the level requests are sent, so IsActivity stays true until
            // both level replies come back and call UpdateActivity again.
            UpdateActivity();
        }

        async void UpdateActivity()
        {
            // IsActivity is true while any of the six flags is false. For example, if every flag
            // is set except lightSensorLevelReceived, the result is true.
            IsActivity = !(profileReceived && deviceParamsReceived && testModeReceived && loadLevelReceived && lightSensorLevelReceived && cdParamsReceived);
            // The alert appears only once the chain is complete and the timeout has set CDSupport
            // to false. The flag is set before the await so that a second call made while the
            // alert is open does not show it again.
            if(!IsActivity && Device.CDSupport == false && !cdWarningShown)
            {
                cdWarningShown = true;
                await PopupService.ShowAlertAsync(new Alert()
                {
                    Title = TranslateManager.Translate("ContinuousDimming"),
                    Message = TranslateManager.Translate("CDNoSupportMessage"),
                    CancelText = TranslateManager.Translate("Done")
                });
            }
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Once unsubscribed, any pending delayed calls stop at the subscribed check at the top
            // of the handler.
            SensorService.MessageReceivedEvent -= Bluetooth_MessageReceivedEvent;
            subscribed = false;
            // Carries the parameters this page received into the outgoing ones without overwriting
            // any key that is already present. For example, stored {a, b} plus outgoing {b} gives
            // {b, a}, keeping the outgoing value for b.
            foreach (var p in NavigationParameters)
            {
                if (!parameters.ContainsKey(p.Key))
                {
                    parameters.Add(p.Key, p.Value);
                }
            }
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The parameters are stored here so OnNavigatedFrom can pass them on.
            NavigationParameters = parameters;
            SensorService.MessageReceivedEvent += Bluetooth_MessageReceivedEvent;
            subscribed = true;
            // UpdateActivity is called first so that a chain finished on an earlier visit leaves
            // IsActivity false and no request is sent. Otherwise the synthetic RequestMessage
            // matches no case and goes straight to the first missing request.
            UpdateActivity();
            if(IsActivity)
            {
                Bluetooth_MessageReceivedEvent(this, new SensorMessageEventArgs(SensorBLEMessageID.RequestMessage));
            }
        }
    }
}
