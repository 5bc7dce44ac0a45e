/*
 * Lets the user pick a test duration in minutes with less, more or a slider, then sends it in
 * seconds to the sensor as a TestMode message. After a successful send, the seconds are stored on
 * the device and the device is passed to DeviceControlsPageViewModel.ReduceTestModeTime. While the
 * page is shown, the device's PropertyChanged is forwarded as a change of Device.
 */
using System;
using System.Windows.Input;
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
    /// <summary>
    /// Sends a timed TestMode command. The slider holds minutes, from 0.5 and then whole
    /// numbers from 1.
    /// </summary>
    public class DeviceTestModePageViewModel : BaseViewModel, INavigationAware
    {
        DiscoveredDevice device;
        public DiscoveredDevice Device
        {
            get => device;
            set => SetProperty(ref device, value);
        }

        double sliderValue;
        public double SliderValue
        {
            get => sliderValue;
            set => SetProperty(ref sliderValue, value);
        }

        ISensorService sensorService;
        public ISensorService SensorService
        {
            get => sensorService;
            set => SetProperty(ref sensorService, value);
        }

        public ICommand BackCommand => new Command(async () => await Back());

        public ICommand LessCommand => new Command(LessTapped);

        public ICommand MoreCommand => new Command(MoreTapped);

        public ICommand StartCommand => new Command(async () => await Start());

        public ICommand SliderChangedCommand => new Command(OnSliderChanged);

        public DeviceTestModePageViewModel(
            ISensorService sensor,
            INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {
            SensorService = sensor;
            Device = SensorService.Device;
        }
        async System.Threading.Tasks.Task Back()
        {
            await NavigationService.GoBackAsync();
        }
        async System.Threading.Tasks.Task Start()
        {
            // Minutes become whole seconds: 0.5 gives 30 and 3 gives 180.
            int testModeTime = (int)(SliderValue * 60);
            try
            {
                await SensorService.SendMessage(SensorBLEMessageID.TestMode, testModeTime);
            }
            catch(Exception)
            {
                // If the send fails, the error is shown and the device is left unchanged.
                await PopupService.ShowErrorAsync(new Error { Message = TranslateManager.Translate("TestModeSendFail") });
                return;
            }

            // The device is updated only after a successful send. The change is raised so that
            // bindings on Device refresh.
            Device.TestModeTime = testModeTime;
            RaisePropertyChanged(nameof(Device));
            DeviceControlsPageViewModel.ReduceTestModeTime(Device);
        }
        private void LessTapped(object obj)
        {
            // Above 1, this steps down one minute; at 1 or below, it lands on 0.5. For example, 2
            // gives 1 and 1 gives 0.5.
            if (SliderValue > 1)
            {
                SliderValue -= 1;
                return;
            }

            SliderValue = 0.5f;
        }
        private void MoreTapped(object obj)
        {
            // Below 1, which means the 0.5 step, it jumps to 1; from there it adds one. For
            // example, 0.5 gives 1 and 1 gives 2.
            if (SliderValue < 1)
            {
                SliderValue = 1;
                return;
            }

            SliderValue = SliderValue + 1;
        }
        private void OnSliderChanged(object value)
        {
            // The raw slider value must arrive as a boxed double. From 1 up it is rounded to a
            // whole number, and Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            // Below 1 it becomes 0.5.
            double val = (double)value;
            SliderValue = val >= 1 ? (int)Math.Round(val) : 0.5f;
        }
        private void Device_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Forwards any change inside the device as a change of Device, so the page rebinds it.
            RaisePropertyChanged(nameof(Device));
        }
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Removing the handler here pairs with adding it in OnNavigatedTo, so repeat visits do
            // not subscribe it twice.
            Device.PropertyChanged -= Device_PropertyChanged;
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            Device.PropertyChanged += Device_PropertyChanged;
        }
    }
}
