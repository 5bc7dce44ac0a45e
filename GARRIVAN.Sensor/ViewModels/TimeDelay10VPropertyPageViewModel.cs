/*
 * Edits the 10V time-delay setting of an FDPProfile received through navigation: an on/off switch
 * and a minutes value that the buttons and slider keep at 0.5 or a whole number of minutes.
 * OnNavigatedTo copies the profile into the bindable properties. Save writes them back into that
 * same Profile instance and returns it to the previous page under the "Profile" key. Cancel goes
 * back without parameters, so the caller gets nothing. Save reads Profile, so OnNavigatedTo must
 * have supplied one first.
 */
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.FileService;
using Prism.Mvvm;
using Prism.Navigation;
using System;


using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class TimeDelay10VPropertyPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        INavigationService navigationService;
        ITranslateManager translateManager;
        IPopupService popupService;
        IProfileService profileService;

        private FDPProfile profile;
        public FDPProfile Profile
        {
            get { return profile; }
            set { SetProperty(ref profile, value); }
        }

        /// <summary>
        /// Minutes shown by the slider. The button and slider handlers treat 0.5 as the only value
        /// below one minute, and whole numbers from 1 upward.
        /// </summary>
        private double sliderMinutesValue;
        public double SliderMinutesValue
        {
            get { return sliderMinutesValue; }
            set { SetProperty(ref sliderMinutesValue, value); }
        }

        private bool isSwitchToggled;
        public bool IsSwitchToggled
        {
            get { return isSwitchToggled; }
            set { SetProperty(ref isSwitchToggled, value); }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }


        /// <summary>
        /// Each read of a command property builds a new Command instance.
        /// </summary>
        public ICommand MinutesLessCommand
        {
            get { return new Command(MinutesLessTapped); }
        }

        public ICommand MinutesMoreCommand
        {
            get { return new Command(MinutesMoreTapped); }
        }

        public ICommand MinutesSliderChangedCommand
        {
            get { return new Command<object>(OnMinutesSliderChanged); }
        }

        public ICommand CancelCommand
        {
            get { return new Command(async () => await CancelTapped()); }
        }

        public ICommand SaveCommand
        {
            get { return new Command(async () => await SaveTapped()); }
        }

        public ICommand HelpCommand
        {
            get { return new Command(async () => await HelpPopup()); }
        }

        public TimeDelay10VPropertyPageViewModel(INavigationService navigationService,
            ITranslateManager translateManager, IPopupService popupService,
            IProfileService profileService)
        {
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;
        }

        /// <summary>
        /// Above one minute it steps down by 1. At 1 or below it snaps to 0.5, so repeated taps go
        /// 2 → 1 → 0.5 → 0.5.
        /// </summary>
        private void MinutesLessTapped(object obj)
        {
            if (SliderMinutesValue > 1)
            {
                SliderMinutesValue -= 1;
            }
            else
            {
                SliderMinutesValue = 0.5;
            }
        }

        /// <summary>
        /// Any value under one minute (0 or 0.5) jumps straight to 1. After that it adds 1, so taps
        /// go 0.5 → 1 → 2.
        /// </summary>
        private void MinutesMoreTapped(object obj)
        {
            if (SliderMinutesValue < 1)
            {
                SliderMinutesValue = 1;
            }
            else
            {
                SliderMinutesValue += 1;
            }
        }

        /// <summary>
        /// The branch tests the current SliderMinutesValue, not the incoming value. At 1 or above,
        /// the incoming value is rounded to a whole minute with banker's rounding (2.5 → 2, 3.5 →
        /// 4). Strictly between 0 and 1 the value is held at 0.5, and at 0 nothing changes. The
        /// parameter must be a boxed double or the cast throws.
        /// </summary>
        private void OnMinutesSliderChanged(object value)
        {
            double minutes = (double)value;
            if (SliderMinutesValue >= 1)
            {
                SliderMinutesValue = (int)Math.Round(minutes, MidpointRounding.ToEven);
            }
            else if (SliderMinutesValue > 0 && SliderMinutesValue < 1)
            {
                SliderMinutesValue = 0.5;
            }
        }

        private async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }

        private async Task SaveTapped()
        {
            // A zero-minute delay is always saved as disabled, whatever the switch shows.
            if (SliderMinutesValue == 0)
            {
                Profile.TimeDelay10VEnabled = false;
            }
            else
            {
                Profile.TimeDelay10VEnabled = IsSwitchToggled;
            }
            // The minutes are stored even when the delay ends up disabled. The passed-in Profile
            // object is changed in place.
            Profile.TimeDelay10VMinutes = SliderMinutesValue;

            var navParams = new NavigationParameters();
            navParams.Add("Profile", Profile);
            await navigationService.GoBackAsync(navParams);
        }

        private async Task HelpPopup()
        {
            // Exceptions from the popup are written to the console and swallowed, so the help
            // command never faults.
            try
            {
                await popupService.ShowHelpAsync(new Services.Help
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipTimeDelay"),
                    Documentation = translateManager.Translate("DocumentationTimeDelay"),
                    Range = translateManager.Translate("RangeTimeDelay"),
                    Increments = translateManager.Translate("IncrementsTimeDelay")
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Profile is replaced only when a non-null "Profile" parameter arrives. When the
            // stored delay is disabled, the slider starts at the default profile's minutes instead
            // of the stored ones.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<FDPProfile>("Profile");

                IsSwitchToggled = Profile.TimeDelay10VEnabled;
                SliderMinutesValue = Profile.TimeDelay10VEnabled ? Profile.TimeDelay10VMinutes : FDPProfile.DefaultProfile.TimeDelay10VMinutes;
            }

            if (parameters.ContainsKey("Title"))
            {
                Title = parameters.GetValue<string>("Title");
            }
            else
            {
                // Without a "Title" parameter the profile's name is used, which is null if no
                // profile has arrived.
                Title = Profile?.Name;
            }
        }
    }
}
