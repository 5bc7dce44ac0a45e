/*
 * Edits a profile's cut-off setting in either hours or minutes, using an enable switch, two
 * sliders and step buttons, and hands the edited profile back to the previous page. OnNavigatedTo
 * loads the "Profile" parameter and chooses the unit and slider values from it, or from the
 * default profile when cut-off is off. SaveTapped writes the switch state and the value of the
 * shown unit into that same Profile object and returns it under "Profile". CancelTapped returns
 * without parameters. Unlike the other pages, it derives from BindableBase and holds its own
 * services.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class CutOffPropertyPageViewModel : BindableBase, INavigationAware
    {
        private readonly INavigationService navigationService;
        private readonly ITranslateManager translateManager;
        private readonly IPopupService popupService;
        private readonly IProfileService profileService;

        private Profile profile;
        private int sliderMinutesValue;
        private int sliderHoursValue;
        private bool isSwitchToggled;
        /// <summary>
        /// True when the cut-off is edited in hours and false for minutes; it decides which slider
        /// value SaveTapped stores and which one it zeroes.
        /// </summary>
        private bool isHoursShown;
        private string title;
        private bool isChanged;

        public ICommand HoursLessCommand => new Command(new Action<object>(HoursLessTapped));
        public ICommand HoursMoreCommand => new Command(new Action<object>(HoursMoreTapped));
        public ICommand MinutesLessCommand => new Command(new Action<object>(MinutesLessTapped));
        public ICommand MinutesMoreCommand => new Command(new Action<object>(MinutesMoreTapped));
        public ICommand HoursSliderChangedCommand => new Command<object>(new Action<object>(OnHoursSliderChanged));
        public ICommand MinutesSliderChangedCommand => new Command<object>(new Action<object>(OnMinutesSliderChanged));
        public ICommand CancelCommand => new Command(async () => await CancelTapped());
        public ICommand SaveCommand => new Command(async () => await SaveTapped());
        public ICommand HelpCommand => new Command(async () => await HelpPopup());

        public Profile Profile
        {
            get => profile;
            set => SetProperty(ref profile, value);
        }

        public int SliderMinutesValue
        {
            get => sliderMinutesValue;
            set => SetProperty(ref sliderMinutesValue, value);
        }

        public int SliderHoursValue
        {
            get => sliderHoursValue;
            set => SetProperty(ref sliderHoursValue, value);
        }

        public bool IsSwitchToggled
        {
            get => isSwitchToggled;
            set => SetProperty(ref isSwitchToggled, value);
        }

        public bool IsHoursShown
        {
            get => isHoursShown;
            set => SetProperty(ref isHoursShown, value);
        }

        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        private void MinutesLessTapped(object obj)
        {
            // Each step button moves its slider value by exactly one.
            SliderMinutesValue -= 1;
        }

        private void MinutesMoreTapped(object obj)
        {
            SliderMinutesValue += 1;
        }

        private void HoursLessTapped(object obj)
        {
            SliderHoursValue -= 1;
        }

        private void HoursMoreTapped(object obj)
        {
            SliderHoursValue += 1;
        }

        private void OnHoursSliderChanged(object value)
        {
            // The slider passes its value boxed as a double, so the cast throws for any other
            // type. The value is rounded to a whole number with ties going to the even neighbour:
            // 2.5 gives 2 and 3.5 gives 4.
            var newValue = (double)value;
            SliderHoursValue = (int)Math.Round(newValue, MidpointRounding.ToEven);
        }

        private void OnMinutesSliderChanged(object value)
        {
            var newValue = (double)value;

            SliderMinutesValue = (int)Math.Round(newValue, MidpointRounding.ToEven);
        }

        public bool IsChanged
        {
            get => isChanged;
            set => SetProperty(ref isChanged, value);
        }

        private async Task CancelTapped() => await navigationService.GoBackAsync();
        private async Task SaveTapped()
        {
            // && binds tighter than ||, so this reads (hours shown and hours zero) or (minutes
            // shown and minutes zero). A zero in the shown unit disables cut-off even when the
            // switch is on; otherwise the switch decides.
            if (IsHoursShown && SliderHoursValue == 0 || !IsHoursShown && SliderMinutesValue == 0)
            {
                Profile.CutOffEnabled = false;
            }
            else
            {
                Profile.CutOffEnabled = IsSwitchToggled;
            }

            // Only the shown unit is kept and the other is zeroed. For example, 90 in minute mode
            // saves hours 0 and minutes 90, which OnNavigatedTo reads back as minute mode as long
            // as cut-off is enabled.
            if (IsHoursShown)
            {
                Profile.CutOffHours = SliderHoursValue;
                Profile.CutOffMinutes = 0;
            }
            else
            {
                Profile.CutOffHours = 0;
                Profile.CutOffMinutes = SliderMinutesValue;
            }

            // The Profile object taken from the navigation parameters is changed in place above
            // and returned under the same key.
            INavigationParameters parameters = new NavigationParameters
            {
                { "Profile", Profile }
            };

            await navigationService.GoBackAsync(parameters);
        }

        private async Task HelpPopup()
        {
            try
            {
                await popupService.ShowHelpAsync(new Help()
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipCutOff"),
                    Documentation = translateManager.Translate("DocumentationCutOff"),
                    Range = translateManager.Translate("RangeCutOff"),
                    Increments = translateManager.Translate("IncrementsCutOff")
                });
            }
            catch (Exception ex)
            {
                // Any failure to show the help popup is only written to the console.
                Console.WriteLine(ex);
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without a non-null "Profile" parameter, the profile, switch and slider fields keep
            // their current values.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<Profile>("Profile");
                IsSwitchToggled = Profile.CutOffEnabled;
                // With cut-off enabled, the profile's own values decide the unit and the slider
                // positions; when it is disabled, the values from FSPProfile.DefaultProfile are
                // shown instead. For example, an enabled profile with CutOffHours 2 opens in hour
                // mode with the hours slider at 2.
                IsHoursShown = profile.CutOffEnabled ? Profile.CutOffHours != 0 : FSPProfile.DefaultProfile.CutOffHours != 0;
                SliderMinutesValue = Profile.CutOffEnabled ? Profile.CutOffMinutes : FSPProfile.DefaultProfile.CutOffMinutes;
                SliderHoursValue = Profile.CutOffEnabled ? Profile.CutOffHours : FSPProfile.DefaultProfile.CutOffHours;
            }

            // A "Title" parameter takes precedence; otherwise the profile name is used, or null
            // when no profile has been set.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name;
        }

        public CutOffPropertyPageViewModel(INavigationService navigationService, ITranslateManager translateManager, IPopupService popupService, IProfileService profileService)
        {
            IsChanged = false;

            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;
        }
    }
}
