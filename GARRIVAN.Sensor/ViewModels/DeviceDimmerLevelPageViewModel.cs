/*
 * Lets the user set a dimmer's level and flash count for the device held by the sensor service.
 * Slider moves and the plus and minus buttons change bound integers. Each level slider change
 * restarts a 50 ms wait, and only a wait that is not cancelled sends LoadLevel and then copies the
 * level into Device. The flash count reaches the unit only when the flash button runs. isClosing
 * blocks level sends while OnNavigatedTo loads the device's values, and again after the page is
 * left.
 */
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    /// <summary>
    /// View model for the dimmer page: the level slider sends a LoadLevel message after a short
    /// pause, while the flash slider only stores a count that the flash button sends.
    /// </summary>
    public class DeviceDimmerLevelPageViewModel : BaseViewModel, INavigationAware
    {
        /// <summary>
        /// While true, OnLevelSliderChanged returns before rounding or sending. It starts false, is
        /// set around the level load in OnNavigatedTo, and is set again by OnNavigatedFrom.
        /// </summary>
        bool isClosing = false;
        /// <summary>
        /// Source for the pending level send. Each slider change cancels the previous source and
        /// replaces it, so only the latest wait can lead to a send.
        /// </summary>
        CancellationTokenSource sliderCancellationTokenSource;

        private DiscoveredDevice _device;
        public DiscoveredDevice Device
        {
            get { return _device; }
            set { SetProperty(ref _device, value); }
        }

        private int _levelSliderValue;
        public int LevelSliderValue
        {
            get { return _levelSliderValue; }
            set { SetProperty(ref _levelSliderValue, value); }
        }

        private int _flashSliderValue;
        public int FlashSliderValue
        {
            get { return _flashSliderValue; }
            set { SetProperty(ref _flashSliderValue, value); }
        }

        private ISensorService _sensorService;
        public ISensorService SensorService
        {
            get { return _sensorService; }
            set { SetProperty(ref _sensorService, value); }
        }

        public ICommand DoneCommand => new Command(async () => await Done());
        public ICommand LevelLessCommand => new Command(LevelLessTapped);
        public ICommand LevelMoreCommand => new Command(LevelMoreTapped);
        public ICommand LevelSliderChangedCommand => new Command<object>(async (x) => await OnLevelSliderChanged(x));
        public ICommand FlashLessCommand => new Command(FlashLessTapped);
        public ICommand FlashMoreCommand => new Command(FlashMoreTapped);
        public ICommand FlashSliderChangedCommand => new Command<object>(OnFlashSliderChanged);
        public ICommand FlashCommand => new Command(async () => await Flash());


        /// <summary>
        /// Device is read from the sensor service only here, so the DimmerLevel and
        /// DimmerFlashCount writes in this class go to that object.
        /// </summary>
        public DeviceDimmerLevelPageViewModel(ISensorService sensor, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager) : base(navigationService, popupService,translateManager)
        {
            SensorService = sensor;
            Device = SensorService.Device;
        }

        async Task Done()
        {
            await NavigationService.GoBackAsync();
        }

        async Task Flash()
        {
            IsActivity = true;

            try
            {
                // Sends the chosen flash count as a LoadFlash message to the connected unit.
                await SensorService.SendMessage(SensorBLEMessageID.LoadFlash, _flashSliderValue);
            }
            catch (Exception)
            {
                await PopupService.ShowErrorAsync(new Error()
                {
                    Message = TranslateManager.Translate("LoadFlashFail"),
                });
                IsActivity = false;
                return;
            }

            // Reached only when the send did not throw; the level and flash count shown on the
            // page are then stored on Device.
            RaisePropertyChanged(nameof(Device));
            Device.DimmerLevel = LevelSliderValue;
            Device.DimmerFlashCount = FlashSliderValue;
            IsActivity = false;
        }

                /// <summary>
                /// The plus and minus buttons change the bound value by one and send nothing
                /// themselves.
                /// </summary>
                void LevelLessTapped(object obj)
                {
                    LevelSliderValue -= 1;
                }

                void LevelMoreTapped(object obj)
                {
                    LevelSliderValue += 1;
                }

                async Task OnLevelSliderChanged(object value)
                {
                    // Round to integer
                    if (isClosing) { return; }
                    // value must be a boxed double, because the cast unboxes it. Math.Round uses
                    // banker's rounding, so 2.5 gives 2 and 3.5 gives 4.
                    LevelSliderValue = (int)Math.Round((double)value);

                    // Token is a struct, so this test is true whenever a source exists; on the
                    // first change there is none and the cancel is skipped.
                    if (sliderCancellationTokenSource?.Token != null)
                    {
                        sliderCancellationTokenSource.Cancel();
                    }

                    // The token goes to ContinueWith as its state argument, not as a cancellation
                    // token. The continuation therefore runs even when the delay is cancelled, and
                    // SendMessage checks the token itself.
                    sliderCancellationTokenSource = new CancellationTokenSource();
                    // With a 50 ms delay, three changes 20 ms apart give a single send, for the
                    // last value; the send runs on this (the main) thread.
                    await Task.Delay(50, sliderCancellationTokenSource.Token).
                                ContinueWith(SendMessage, sliderCancellationTokenSource.Token, TaskScheduler.FromCurrentSynchronizationContext());
                }

                /// <summary>
                /// obj is the token passed as state. A cancelled token means a newer slider change
                /// replaced this one, so nothing is sent. Otherwise it sends the current
                /// LevelSliderValue, which is the latest value rather than the one that started
                /// this wait, and stores it on Device only after the send returns.
                /// </summary>
                private async Task SendMessage(Task task, object obj)
                {
                    if (obj is CancellationToken)
                    {
                        if (((CancellationToken)obj).IsCancellationRequested) { return; }
                    }

                    try
                    {
                        // Send the command to the Bluetooth device
                        IsActivity = true;
                        await SensorService.SendMessage(SensorBLEMessageID.LoadLevel, LevelSliderValue);
                        Device.DimmerLevel = LevelSliderValue;
                    }
                    catch (Exception)
                    {
                        // On failure Device.DimmerLevel keeps its old value.
                        await PopupService.ShowErrorAsync(new Error()
                        {
                            Message = TranslateManager.Translate("DimmerLevelSendFail"),
                        });
                        IsActivity = false;
                        return;
                    }
                    finally
                    {
                        IsActivity = false;
                    }
                }

                void FlashLessTapped(object obj)
                {
                    FlashSliderValue -= 1;
                }

                void FlashMoreTapped(object obj)
                {
                    FlashSliderValue += 1;
                }

                void OnFlashSliderChanged(object value)
                {
                    // Round to integer
                    // Rounded the same way as the level, but a flash change is never sent to the
                    // unit from here.
                    FlashSliderValue = (int)Math.Round((double)value);
                }

        /// <summary>
        /// Setting isClosing stops slider events raised while the page goes away from sending; it
        /// stays true until OnNavigatedTo clears it.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            IsActivity = false;
            isClosing = true;
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Loading the stored level moves the bound slider, which can raise
            // LevelSliderChangedCommand; isClosing makes that call return, so opening the page
            // sends nothing. The flash value needs no guard because its handler never sends.
            isClosing = true;
            LevelSliderValue = Device.DimmerLevel;
            isClosing = false;

            FlashSliderValue = Device.DimmerFlashCount;
        }
    }
}
