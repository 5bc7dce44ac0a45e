/*
 * Shows four rows for the connected sensor (test mode, dimmer level, sensor level and firmware
 * version) and opens a row's page when the row has a link. OnNavigatedTo builds the rows from the
 * device and subscribes to its PropertyChanged. The handler rewrites a row's Detail by that row's
 * position in the list, and OnNavigatedFrom unsubscribes. While test mode is on, a static
 * countdown lowers the device's TestModeTime once per second.
 */
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.Converters;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class DeviceControlsPageViewModel : BaseViewModel, INavigationAware, INavigatedAware
    {
        DiscoveredDevice device;
        ObservableCollection<ControlItem> controlItems;
        ISensorService sensorService;
        /// <summary>
        /// Shared by all instances, so only one countdown runs at a time, whichever page or device
        /// started it.
        /// </summary>
        static bool IsTimerWorking;
        public DiscoveredDevice Device
        {
            get { return device; }
            set { SetProperty(ref device, value); }
        }
        public ObservableCollection<ControlItem> ControlItems
        {
            get { return controlItems; }
            set { SetProperty(ref controlItems, value); }
        }
        public ISensorService SensorService
        {
            get { return sensorService; }
            set { SetProperty(ref sensorService, value); }
        }
        public ICommand NavigateCommand
        {
            get
            {
                return new Command<ControlItem>(async (item) =>
                {
                    await Navigate(item);
                });
            }
        }

        public DeviceControlsPageViewModel(ISensorService sensor, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager)
            : base(navigationService, popupService, translateManager)
        {
            SensorService = sensor;
            Device = SensorService.Device;
        }
        /// <summary>
        /// A row without a Link, such as the sensor level row, does nothing when tapped.
        /// </summary>
        async Task Navigate(ControlItem item)
        {
            if (string.IsNullOrWhiteSpace(item.Link))
                return;
            await NavigationService.NavigateAsync(item.Link);
        }
        void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The row indexes here must match the order built in OnNavigatedTo: 0 is test mode, 1
            // is dimmer, 2 is sensor level and 3 is firmware.
            switch (e.PropertyName)
            {
                case "TestModeEnabled":
                case "TestModeTime":
                    // TestModeTime is shown through SecondsConverter while test mode is on, and as
                    // the translated "off" word otherwise.
                    ControlItems[0].Detail = Device.TestModeEnabled ? new SecondsConverter().Convert(Device.TestModeTime, typeof(string), null, CultureInfo.CurrentCulture).ToString() : TranslateManager.Translate("off");
                    // A TestModeTime change made by the countdown can lead back here;
                    // IsTimerWorking stops a second loop from starting.
                    if (Device.TestModeEnabled)
                        ReduceTestModeTime(Device);
                    RaisePropertyChanged("ControlItems");
                    break;
                case "DimmerLevel":
                    // A DimmerLevel of 75 shows as "75%".
                    ControlItems[1].Detail = $"{Device.DimmerLevel}%";
                    RaisePropertyChanged("ControlItems");
                    break;
                case "SensorLevel":
                    ControlItems[2].Detail = new FootCandlesConverter().Convert(Device.SensorLevel, typeof(string), null, CultureInfo.CurrentCulture).ToString();
                    RaisePropertyChanged("ControlItems");
                    break;
                case "FirmwareVersion":
                    ControlItems[3].Detail = Device.FirmwareVersion;
                    RaisePropertyChanged("ControlItems");
                    break;
                default:
                    break;
            }
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The countdown does not depend on this subscription and keeps running on the device
            // after the page is left.
            Device.PropertyChanged -= Device_PropertyChanged;
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            IsActivity = true;
            // The list is rebuilt on every arrival, so the details show the device's current
            // values.
            ControlItems = new ObservableCollection<ControlItem>(new List<ControlItem>
            {
                new ControlItem
                {
                    Name = TranslateManager.Translate("TestMode"),
                    Detail = Device.TestModeEnabled ? new SecondsConverter().Convert(Device.TestModeTime, typeof(string), null, CultureInfo.CurrentCulture).ToString() : TranslateManager.Translate("off"),
                    Link = "DeviceTestModePage"
                },
                new ControlItem
                {
                    Name = TranslateManager.Translate("DimmerLevel"),
                    Detail = $"{Device.DimmerLevel}%",
                    Link = "DeviceDimmerLevelPage"
                },
                new ControlItem
                {
                    Name = TranslateManager.Translate("SensorLevel"),
                    Detail = new FootCandlesConverter().Convert(Device.SensorLevel, typeof(string),null, CultureInfo.CurrentCulture).ToString()
                },
                new ControlItem
                {
                    Name = TranslateManager.Translate("FirmwareVersion"),
                    Detail = Device.FirmwareVersion,
                    Link = "DeviceFirmwareVersionPage"
                },
            });

            // Subscribed after the list exists, because the handler indexes into it.
            Device.PropertyChanged += Device_PropertyChanged;
            IsActivity = false;
        }
        /// <summary>
        /// async void, so the caller does not wait for the countdown to finish.
        /// </summary>
        public static async void ReduceTestModeTime(DiscoveredDevice device)
        {
            if (!IsTimerWorking)
                await ReduceTestModeTimeTimer(device);
        }
        /// <summary>
        /// The flag is set before the first await, so any call arriving during the countdown sees
        /// it; a TestModeTime of 3 reaches 0 after three one-second delays, and then the flag
        /// clears.
        /// </summary>
        private static async Task ReduceTestModeTimeTimer(DiscoveredDevice device)
        {
            IsTimerWorking = true;
            while (device.TestModeTime > 0)
            {
                await Task.Delay(1000);
                device.TestModeTime--;
            }
            IsTimerWorking = false;
        }
    }
}
