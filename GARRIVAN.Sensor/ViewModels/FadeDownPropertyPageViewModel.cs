/*
 * Edits the fade-down setting of a profile passed in by navigation. A switch turns fade-down on or
 * off, and a slider, also nudged by the less and more commands, sets its value. Nothing is written
 * to the profile until Save, which copies both values into the Profile object and returns it under
 * the Profile key; Cancel goes back without parameters. Unlike the other view models here it
 * derives from BindableBase directly and keeps its own service references.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Mvvm;
using Prism.Navigation;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;

namespace GARRIVAN.Sensor.ViewModels
{
    public class FadeDownPropertyPageViewModel : BindableBase, INavigationAware
    {
        private INavigationService navigationService;
        private ITranslateManager translateManager;
        private IPopupService popupService;
        private IProfileService profileService;
        private Profile profile;
        private int sliderValue;
        private bool isChanged;
        private bool isSwitchToggled;
        private string title;

        public ICommand LessCommand => new Command(LessTapped);
        public ICommand MoreCommand => new Command(MoreTapped);

        public ICommand CancelCommand => new Command(async () => await CancelTapped());
        public ICommand SaveCommand => new Command(async () => await SaveTapped());
        public ICommand HelpCommand => new Command(async () => await HelpPopup());
        public ICommand SliderChangedCommand => new Command(OnSliderChanged);

        public Profile Profile
        {
            get { return profile; }
            set { SetProperty(ref profile, value); }
        }

        public int SliderValue
        {
            get { return sliderValue; }
            set { SetProperty(ref sliderValue, value); }
        }

        public bool IsChanged
        {
            get { return isChanged; }
            set { SetProperty(ref isChanged, value); }
        }

        public bool IsSwitchToggled
        {
            get { return isSwitchToggled; }
            set { SetProperty(ref isSwitchToggled, value); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
        
        void LessTapped(object obj)
        {
            // Steps by one; no bound is applied in this method.
            SliderValue -= 1;
        }

        void MoreTapped(object obj)
        {
            SliderValue += 1;
        }

        async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }

        async Task SaveTapped()
        {
            // Writes into the Profile instance received in OnNavigatedTo, then passes that same
            // instance back under the key it arrived with.
            Profile.FadeDownEnabled = IsSwitchToggled;
            Profile.FadeDown = SliderValue;

            NavigationParameters navParams = new NavigationParameters();
            navParams.Add("Profile", Profile);
            await navigationService.GoBackAsync(navParams);
        }

        async Task HelpPopup()
        {
            try
            {
                await popupService.ShowHelpAsync(new Help
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipFadeDown"),
                    Documentation = translateManager.Translate("DocumentationFadeDown"),
                    Range = translateManager.Translate("RangeFadeDown"),
                    Increments = translateManager.Translate("IncrementsFadeDown")
                });
            }
            catch (Exception e)
            {
                // A failing help popup is only logged, so the page stays usable.
                Console.WriteLine(e);
            }
        }

        void OnSliderChanged(object value)
        {
            // The command parameter must be a boxed double or the cast throws; Math.Round uses
            // banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
            var doubleValue = (double)value;
            SliderValue = (int)Math.Round(doubleValue); 
        }

        public FadeDownPropertyPageViewModel(INavigationService navigationService, ITranslateManager translateManager, IPopupService popupService, IProfileService profileService)
        {
            IsChanged = false;
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;

        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing or null Profile parameter leaves Profile, the switch and the slider
            // unchanged.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<Profile>("Profile");
                IsSwitchToggled = Profile.FadeDownEnabled;
                // With fade-down off the slider starts from the default profile's FadeDown instead
                // of the stored value, e.g. a stored 7 with the switch off still shows the
                // default.
                SliderValue = Profile.FadeDownEnabled ? Profile.FadeDown : FSPProfile.DefaultProfile.FadeDown;
            }

            // A Title parameter wins; otherwise the profile name is used, which is null when no
            // profile has been set.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name;
        }
    }
}
