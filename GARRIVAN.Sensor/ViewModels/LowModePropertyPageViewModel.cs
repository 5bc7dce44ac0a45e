/*
 * Edits the decimal low-mode level of a Profile that arrives through navigation, in steps of 0.2.
 * OnNavigatedTo loads the switch state and a starting level, falling back to
 * FSPProfile.DefaultProfile when low mode is off. Less and More shift the level by 0.2, and the
 * slider command snaps it to the nearest multiple of 0.2. TestLevel sends ten times the level to
 * the sensor. Save writes the flag and the level into the profile and hands it back under
 * "Profile".
 */
using GARRIVAN.Sensor.API.Manager;
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    /// <summary>
    /// Like the FDP variant, it derives from BindableBase and keeps its own service fields.
    /// </summary>
    public class LowModePropertyPageViewModel : BindableBase, INavigationAware
    {
        readonly INavigationService navigationService;
        readonly ITranslateManager translateManager;
        readonly IPopupService popupService;
        readonly IProfileService profileService;

        Profile profile;
        /// <summary>
        /// A double, so repeated Less and More additions carry floating-point error. For example,
        /// adding 0.2 three times from 0 gives 0.6000000000000001 rather than 0.6.
        /// </summary>
        double sliderValue;
        bool isChanged;
        bool isSwitchToggled;
        bool showTestLevel;
        string title;

        ISensorService sensorService;

        public Profile Profile
        {
            get => profile;
            set => SetProperty(ref profile, value);
        }

        public double SliderValue
        {
            get => sliderValue;
            set => SetProperty(ref sliderValue, value);
        }

        public bool IsChanged
        {
            get => isChanged;
            set => SetProperty(ref isChanged, value);
        }

        public bool IsSwitchToggled
        {
            get => isSwitchToggled;
            set => SetProperty(ref isSwitchToggled, value);
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        public bool ShowTestLevel
        {
            get => showTestLevel;
            set => SetProperty(ref showTestLevel, value);
        }

        public ISensorService SensorService
        {
            get => sensorService;
            set => SetProperty(ref sensorService, value);
        }

        public ICommand LessCommand => new Command(LessTapped);

        public ICommand MoreCommand => new Command(MoreTapped);

        public ICommand CancelCommand => new Command(async () => await CancelTapped());

        public ICommand SaveCommand => new Command(async () => await SaveTapped());

        public ICommand SliderChangedCommand => new Command(OnSliderChanged);
                
        public ICommand HelpCommand => new Command(async () => await HelpPopup());

        public ICommand TestLevelCommand => new Command(async () => await TestLevel());

        public LowModePropertyPageViewModel(ISensorService sensorService, INavigationService navigationService,
            ITranslateManager translateManager, IPopupService popupService,
            IProfileService profileService)
        {
            IsChanged = false;
            SensorService = sensorService;
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;
        }

        void LessTapped(object obj)
        {
            // Not clamped here. For example, Less at 0 gives -0.2.
            SliderValue -= 0.2;
        }

        void MoreTapped(object obj)
        {
            SliderValue += 0.2;
        }

        /// <summary>
        /// Takes no parameter and re-reads SliderValue, so the binding must already hold the
        /// slider's position. Multiplying by 5 turns steps of 0.2 into whole numbers. For example,
        /// 0.53 × 5 = 2.65 rounds to 3, giving 0.6, and 0.3 × 5 = 1.5 rounds to the even 2, giving
        /// 0.4.
        /// </summary>
        void OnSliderChanged()
        {
            SliderValue = Math.Round(SliderValue * 5, MidpointRounding.ToEven) / 5;
        }

        async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }

        async Task SaveTapped()
        {
            // An exact comparison with 0. A level of 0 saves low mode as disabled regardless of
            // the switch, and any other level saves the switch state.
            if (SliderValue == 0)
            {
                Profile.LowModeEnabled = false;
            }
            else
            {
                Profile.LowModeEnabled = IsSwitchToggled;
            }

            // The level is stored even when low mode ends up disabled.
            Profile.LowMode = SliderValue;

            var parameters = new NavigationParameters();
            parameters.Add("Profile", Profile);
            await navigationService.GoBackAsync(parameters);
        }

        async Task HelpPopup()
        {
            try
            {
                await popupService.ShowHelpAsync(new Services.Help()
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipLowMode"),
                    Documentation = translateManager.Translate("DocumentationLowMode"),
                    Range = translateManager.Translate("RangeLowMode"),
                    Increments = translateManager.Translate("IncrementsLowMode")
                });
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        async Task TestLevel()
        {
            // The sensor message takes an int, so the level is scaled by 10 and the cast truncates
            // toward zero. For example, 1.5 gives 15 and -0.2 gives -2.
            await SensorService.SendMessage(SensorBLEMessageID.LoadLevel, (int)(SliderValue*10));
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if(parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<Profile>("Profile");
                IsSwitchToggled = Profile.LowModeEnabled;
                // When low mode is off, the slider starts at FSPProfile.DefaultProfile.LowMode
                // instead of the stored LowMode.
                SliderValue = Profile.LowModeEnabled ? Profile.LowMode : FSPProfile.DefaultProfile.LowMode;
            }
            // A "Title" parameter wins. Otherwise the title is the profile name, or null when no
            // profile has arrived.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name;
        }
    }
}
