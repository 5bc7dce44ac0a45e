/*
 * Edits the whole-number low-mode level of an FDPProfile that arrives through navigation.
 * OnNavigatedTo loads the switch state and a starting level, using the default profile's level
 * when low mode is off. Less and More step the level by 1, and the slider command rounds the raw
 * slider position to a whole number. TestLevel sends the current level to the sensor without
 * saving it. Save writes the enabled flag and the level into the profile and hands the profile
 * back under "Profile", while Cancel goes back with no parameters.
 */
using GARRIVAN.Sensor.API.Manager;
using GARRIVAN.Sensor.BLE.Enum;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using Prism.Navigation;
using Prism.Mvvm;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace GARRIVAN.Sensor.ViewModels
{
    /// <summary>
    /// Derives from Prism's BindableBase rather than BaseViewModel, so it keeps its own navigation,
    /// popup and translation fields.
    /// </summary>
    public class LowModePropertyPageFDPViewModel : BindableBase, INavigationAware
    {
        readonly INavigationService navigationService;
        readonly ITranslateManager translateManager;
        readonly IPopupService popupService;
        readonly IProfileService profileService;

        /// <summary>
        /// Set only from the "Profile" navigation parameter. SaveTapped writes into this same
        /// object before handing it back.
        /// </summary>
        FDPProfile profile;
        /// <summary>
        /// Less and More change the level by one without clamping here. For example, Less at 0
        /// yields -1.
        /// </summary>
        int sliderValue;
        bool isSwitchToggled;
        bool showTestLevel;
        string title;

        ISensorService sensorService;

        public FDPProfile Profile
        {
            get => profile;
            set => SetProperty(ref profile, value);
        }

        public int SliderValue
        {
            get => sliderValue;
            set => SetProperty(ref sliderValue, value);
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

        public LowModePropertyPageFDPViewModel(ISensorService sensorService, INavigationService navigationService,
            ITranslateManager translateManager, IPopupService popupService,
            IProfileService profileService)
        {
            SensorService = sensorService;
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;
        }

        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        void LessTapped(object obj)
        {
            SliderValue -= 1;
        }

        void MoreTapped(object obj)
        {
            SliderValue += 1;
        }

        /// <summary>
        /// SetProperty raises a change only when the rounded result differs. For example, a slider
        /// at 2.3 while SliderValue is already 2 raises nothing.
        /// </summary>
        void OnSliderChanged(object value)
        {
            // The command parameter must be a boxed double; any other type throws when cast.
            // Banker's rounding: 2.5 becomes 2 and 3.5 becomes 4.
            SliderValue = (int)Math.Round((double)value, MidpointRounding.ToEven);
        }

        async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }

        async Task SaveTapped()
        {
            // A level of 0 always saves low mode as disabled, whatever the switch says, and any
            // other level saves the switch state. For example, the switch on with level 0 gives
            // LowModeEnabledFDP false and LowModeFDP 0.
            if (SliderValue == 0)
            {
                Profile.LowModeEnabledFDP = false;
            }
            else
            {
                Profile.LowModeEnabledFDP = IsSwitchToggled;
            }

            // The level is written even when low mode ends up disabled, so the profile keeps the
            // chosen number.
            Profile.LowModeFDP = SliderValue;

            var parameters = new NavigationParameters();
            // The previous page receives the edited profile under "Profile".
            parameters.Add("Profile", Profile);
            await navigationService.GoBackAsync(parameters);
        }

        async Task HelpPopup()
        {
            try
            {
                // The help text is built from five translation keys. A failure while showing the
                // popup is only written to the console.
                await popupService.ShowHelpAsync(new Services.Help()
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipLowMode"),
                    Documentation = translateManager.Translate("DocumentationLowModeFDP"),
                    Range = translateManager.Translate("RangeLowModeFDP"),
                    Increments = translateManager.Translate("IncrementsLowModeFDP")
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        async Task TestLevel()
        {
            // Sends the whole-number level as it is, unlike LowModePropertyPageViewModel, which
            // multiplies its level by 10. The stored profile is not changed.
            await SensorService.SendMessage(SensorBLEMessageID.LoadLevel, SliderValue);
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without a non-null "Profile" parameter, Profile, the switch and the slider keep
            // their previous values.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<FDPProfile>("Profile");
                IsSwitchToggled = Profile.LowModeEnabledFDP;
                // With low mode off, the slider starts at the default profile's level. For
                // example, a disabled profile with LowModeFDP 7 opens at
                // FDPProfile.DefaultProfile.LowModeFDP, not at 7.
                SliderValue = Profile.LowModeEnabledFDP ? Profile.LowModeFDP : FDPProfile.DefaultProfile.LowModeFDP;
            }
            // A "Title" parameter wins. Otherwise the title is the profile name, or null when no
            // profile has been set.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name;
        }
    }
}
