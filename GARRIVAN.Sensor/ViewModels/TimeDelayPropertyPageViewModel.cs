/*
 * Holds a Profile received on navigation and copies its TimeDelay into SliderValue as a working
 * value. The less and more buttons and the slider change only that copy. Save writes it onto the
 * Profile and passes the profile back with back-navigation. Cancel goes back with no parameters,
 * so Profile.TimeDelay is left as it arrived. Help shows translated text in a popup, and any
 * failure there is written to the console.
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
    /// <summary>
    /// Edits a single off-delay value on a profile and returns the profile through back-navigation
    /// on save.
    /// </summary>
    public class TimeDelayPropertyPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        INavigationService navigationService;
        ITranslateManager translateManager;
        IPopupService popupService;
        IProfileService profileService;

        private Profile profile;
        public Profile Profile
        {
            get { return profile; }
            set { SetProperty(ref profile, value); }
        }

        /// <summary>
        /// The working value that the buttons and the slider change; it is written to
        /// Profile.TimeDelay only in SaveTapped, so leaving through cancel discards it.
        /// </summary>
        private double sliderValue;
        public double SliderValue
        {
            get { return sliderValue; }
            set { SetProperty(ref sliderValue, value); }
        }

        private bool isChanged;
        public bool IsChanged
        {
            get { return isChanged; }
            set { SetProperty(ref isChanged, value); }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// Each read of a command property builds a new Command instance around the same handler.
        /// </summary>
        public ICommand LessCommand
        {
            get { return new Command(LessTapped); }
        }

        public ICommand MoreCommand
        {
            get { return new Command(MoreTapped); }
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

        /// <summary>
        /// This is a non-generic Command, so the slider's value reaches OnSliderChanged as an
        /// object.
        /// </summary>
        public ICommand SliderChangedCommand
        {
            get { return new Command(OnSliderChanged); }
        }


        /// <summary>
        /// Floors at 0.5: 3 goes to 2, 1 or below goes to 0.5.
        /// </summary>
        private void LessTapped(object obj)
        {
            if (SliderValue > 1)
            {
                SliderValue -= 1;
            }
            else
            {
                SliderValue = 0.5;
            }
        }

        /// <summary>
        /// Below one jumps to 1, otherwise adds one, so 0.5 steps to 1 then 2.
        /// </summary>
        private void MoreTapped(object obj)
        {
            if (SliderValue < 1)
            {
                SliderValue = 1;
            }
            else
            {
                SliderValue += 1;
            }
        }

        private async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }

        /// <summary>
        /// Needs Profile to have been set by OnNavigatedTo; if no profile parameter arrived,
        /// Profile is null and the first line throws.
        /// </summary>
        private async Task SaveTapped()
        {
            // Stores whatever SliderValue holds; if the user never touched the controls, this is
            // the loaded value, even when it is not 0.5 or a whole number.
            Profile.TimeDelay = SliderValue;
            var navParams = new NavigationParameters();
            navParams.Add("Profile", Profile);
            await navigationService.GoBackAsync(navParams);
        }

        private async Task HelpPopup()
        {
            // Exceptions from translation or from the popup are caught here, so a help failure
            // never reaches the command that started it.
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

        /// <summary>
        /// Unlike the buttons this tests the incoming value: anything under 1 becomes 0.5, and from
        /// 1 up it rounds to even, so 2.5 gives 2.
        /// </summary>
        private void OnSliderChanged(object value)
        {
            // A parameter that is not a boxed double fails this cast with an InvalidCastException.
            double minutes = (double)value;
            // For example, 0.7 gives 0.5, 1.2 gives 1 and 3.5 gives 4.
            SliderValue = minutes >= 1 ? (int)Math.Round(minutes, MidpointRounding.ToEven) : 0.5;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without a non-null profile parameter, Profile and SliderValue keep whatever values
            // they already had.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<Profile>("Profile");
                // No fallback to a default; the stored value is shown as is.
                SliderValue = Profile.TimeDelay;
            }

            if (parameters.ContainsKey("Title"))
            {
                Title = parameters.GetValue<string>("Title");
            }
            else
            {
                // Uses the null-conditional operator, so Title becomes null rather than throwing
                // when no profile is loaded.
                Title = Profile?.Name;
            }
        }


        public TimeDelayPropertyPageViewModel(INavigationService navigationService, ITranslateManager translateManager,
            IPopupService popupService, IProfileService profileService)
        {
            IsChanged = false;
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;
        }
    }
}
