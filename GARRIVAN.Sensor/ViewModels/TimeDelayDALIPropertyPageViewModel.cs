/*
 * Edits the DALI time-delay setting of an FDPProfile received through navigation, as whole minutes
 * plus seconds in steps of 10. OnNavigatedTo loads the switch and both sliders from the profile,
 * or from the default profile when the delay is disabled. The buttons and sliders then change the
 * two values independently. Save writes the switch, minutes and seconds back into the same Profile
 * instance and passes it to the previous page under "Profile". Cancel returns with no parameters.
 * Save needs a Profile to have arrived first.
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
    public class TimeDelayDALIPropertyPageViewModel : BindableBase, INavigationAware, INavigatedAware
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
        /// Whole minutes of the delay, combined with SliderSecondsValue to give the full time.
        /// </summary>
        private int sliderMinutesValue;
        public int SliderMinutesValue
        {
            get { return sliderMinutesValue; }
            set { SetProperty(ref sliderMinutesValue, value); }
        }

        /// <summary>
        /// Seconds part of the delay. The buttons and slider move it in multiples of 10.
        /// </summary>
        private int sliderSecondsValue;
        public int SliderSecondsValue
        {
            get { return sliderSecondsValue; }
            set { SetProperty(ref sliderSecondsValue, value); }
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


        public ICommand SecondsLessCommand
        {
            get { return new Command(SecondsLessTapped); }
        }

        public ICommand SecondsMoreCommand
        {
            get { return new Command(SecondsMoreTapped); }
        }

        public ICommand MinutesLessCommand
        {
            get { return new Command(MinutesLessTapped); }
        }

        public ICommand MinutesMoreCommand
        {
            get { return new Command(MinutesMoreTapped); }
        }

        public ICommand SecondsSliderChangedCommand
        {
            get { return new Command<object>(OnSecondsSliderChanged); }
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

        public TimeDelayDALIPropertyPageViewModel(INavigationService navigationService,
            ITranslateManager translateManager, IPopupService popupService,
            IProfileService profileService)
        {
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;
        }

        /// <summary>
        /// The minute and second buttons change only their own value by a fixed step. This class
        /// applies no range limits, and seconds never carry over into minutes.
        /// </summary>
        private void MinutesLessTapped(object obj)
        {
            SliderMinutesValue -= 1;
        }

        private void MinutesMoreTapped(object obj)
        {
            SliderMinutesValue += 1;
        }

        private void SecondsLessTapped(object obj)
        {
            // Steps by 10 seconds, the same grid the seconds slider snaps to.
            SliderSecondsValue -= 10;
        }

        private void SecondsMoreTapped(object obj)
        {
            SliderSecondsValue += 10;
        }

        /// <summary>
        /// Snaps to the nearest multiple of 10 by rounding seconds/10 and scaling back. Math.Round
        /// on a double rounds half to even by default, so 37 → 3.7 → 4 → 40 and 25 → 2.5 → 2 → 20.
        /// The outer Round only acts on a whole number before the int cast. The parameter must be a
        /// boxed double.
        /// </summary>
        private void OnSecondsSliderChanged(object value)
        {
            double seconds = (double)value;
            SliderSecondsValue = (int)Math.Round(Math.Round(seconds / 10) * 10, MidpointRounding.ToEven);
        }

        private void OnMinutesSliderChanged(object value)
        {
            double minutes = (double)value;
            // Rounds half to even, so 2.5 minutes becomes 2 and 3.5 becomes 4.
            SliderMinutesValue = (int)Math.Round(minutes, MidpointRounding.ToEven);
        }

        private async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }

        private async Task SaveTapped()
        {
            // if minutes and seconds both set to 0, DALI Sensor behaves as if it is disabled (so disable it here)
            if (SliderMinutesValue == 0 && SliderSecondsValue == 0)
            {
                Profile.TimeDelayDALIEnabled = false;
            }
            else
            {
                Profile.TimeDelayDALIEnabled = IsSwitchToggled;
            }
            // Both parts are stored even when the delay is saved as disabled. The passed-in
            // Profile is changed in place.
            Profile.TimeDelayDALIMinutes = SliderMinutesValue;       
            Profile.TimeDelayDALISeconds = SliderSecondsValue;

            var navParams = new NavigationParameters();
            navParams.Add("Profile", Profile);
            await navigationService.GoBackAsync(navParams);
        }

        private async Task HelpPopup()
        {
            // Help text uses the shared time-delay quick tip and DALI-specific keys for the rest.
            // Popup failures are only logged to the console.
            try
            {
                await popupService.ShowHelpAsync(new Services.Help
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipTimeDelay"),
                    Documentation = translateManager.Translate("DocumentationTimeDelayDALI"),
                    Range = translateManager.Translate("RangeTimeDelayDALI"),
                    Increments = translateManager.Translate("IncrementsTimeDelayDALI")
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
            // A disabled delay opens on the default profile's minutes and seconds, not the stored
            // ones. Nothing is loaded unless a non-null "Profile" parameter is present.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<FDPProfile>("Profile");

                IsSwitchToggled = Profile.TimeDelayDALIEnabled;
                SliderMinutesValue = Profile.TimeDelayDALIEnabled ? Profile.TimeDelayDALIMinutes : FDPProfile.DefaultProfile.TimeDelayDALIMinutes;
                SliderSecondsValue = Profile.TimeDelayDALIEnabled ? Profile.TimeDelayDALISeconds : FDPProfile.DefaultProfile.TimeDelayDALISeconds;
            }

            if (parameters.ContainsKey("Title"))
            {
                Title = parameters.GetValue<string>("Title");
            }
            else
            {
                Title = Profile?.Name;
            }
        }
    }
}
