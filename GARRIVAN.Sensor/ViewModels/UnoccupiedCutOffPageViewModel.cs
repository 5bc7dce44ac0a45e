/*
 * Edits the unoccupied cut-off of a Profile for one period, day or night, chosen by the "IsDay"
 * navigation parameter. OnNavigatedTo reads the period's enabled flag and minutes into the switch
 * and slider, using the FSPProfile default minutes when the cut-off is disabled. The buttons and
 * slider adjust a whole-minute value. Save writes the switch and minutes into the same period's
 * fields of the same Profile instance and returns it under "Profile". Navigation, popups and
 * translation come from BaseViewModel.
 */
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class UnoccupiedCutOffPageViewModel : ViewModels.Base.BaseViewModel, INavigationAware, INavigatedAware
    {
        private Profile profile;
        public Profile Profile
        {
            get { return profile; }
            set { SetProperty(ref profile, value); }
        }

        private int sliderValue;
        public int SliderValue
        {
            get { return sliderValue; }
            set { SetProperty(ref sliderValue, value); }
        }

        private bool isSwitchToggled;
        public bool IsSwitchToggled
        {
            get { return isSwitchToggled; }
            set { SetProperty(ref isSwitchToggled, value); }
        }

        /// <summary>
        /// Changing IsDay also raises IsNight, because IsNight has no field of its own and is
        /// computed from IsDay.
        /// </summary>
        private bool isDay;
        public bool IsDay
        {
            get { return isDay; }
            set { SetProperty(ref isDay, value); RaisePropertyChanged(nameof(IsNight)); }
        }

        public bool IsNight
        {
            get { return !IsDay; }
            set { IsDay = !value; }
        }

        /// <summary>
        /// Set only by the More and Less buttons. The slider handler and Save do not touch it.
        /// </summary>
        private bool isChanged;
        public bool IsChanged
        {
            get { return isChanged; }
            set { SetProperty(ref isChanged, value); }
        }

        public ICommand SaveCommand
        {
            get { return new Command(async () => await Save()); }
        }

        public ICommand CancelCommand
        {
            get { return new Command(async () => await Cancel()); }
        }

        public ICommand HelpCommand
        {
            get { return new Command(async () => await HelpPopup()); }
        }

        public ICommand LessCommand
        {
            get { return new Command(LessTapped); }
        }

        public ICommand MoreCommand
        {
            get { return new Command(MoreTapped); }
        }

        public ICommand SliderChangedCommand
        {
            get { return new Command(OnSliderChanged); }
        }

        private async Task Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        private async Task Save()
        {
            // Only the fields of the selected period are written; the other period's values stay
            // as they were.
            var param = new NavigationParameters();

            if (IsDay)
            {
                Profile.DayUnoccupiedCutOffEnabled = IsSwitchToggled;
                Profile.DayUnoccupiedCutOffMinutes = SliderValue;
            }
            else
            {
                Profile.NightUnoccupiedCutOffEnabled = IsSwitchToggled;
                Profile.NightUnoccupiedCutOffMinutes = SliderValue;
            }

            param.Add("Profile", Profile);
            await NavigationService.GoBackAsync(param);
        }

        public UnoccupiedCutOffPageViewModel(INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {

        }

        private void LessTapped(object obj)
        {
            // Moves one minute per tap with no range check here, and marks the page as changed.
            SliderValue--;
            IsChanged = true;
        }

        private void MoreTapped(object obj)
        {
            SliderValue++;
            IsChanged = true;
        }

        /// <summary>
        /// Rounds the slider's double to a whole minute with banker's rounding (4.5 → 4, 5.5 → 6).
        /// The parameter must be a boxed double.
        /// </summary>
        private void OnSliderChanged(object value)
        {
            double minutes = (double)value;
            SliderValue = (int)Math.Round(minutes, MidpointRounding.ToEven);
        }

        private async Task HelpPopup()
        {
            try
            {
                // Quick tip and documentation keys depend on IsDay. Range and increments text is
                // shared by both periods. Popup failures are logged to the console.
                await PopupService.ShowHelpAsync(new Services.Help
                {
                    Title = TranslateManager.Translate("Help"),
                    QuickTip = TranslateManager.Translate(IsDay ? "QuickTipDayUnoccupiedCutOff" : "QuickTipNightUnoccupiedCutOff"),
                    Documentation = TranslateManager.Translate(IsDay ? "DocumentationDayUnoccupiedCutOff" : "DocumentationNightUnoccupiedCutOff"),
                    Range = TranslateManager.Translate("RangeUnoccupiedCutOff"),
                    Increments = TranslateManager.Translate("IncrementsUnoccupiedCutOff")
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
            // IsDay is read before the profile so the right period's fields are loaded. If "IsDay"
            // is absent, IsDay keeps its current value, which is false on a new instance, so the
            // night fields are used.
            if (parameters.ContainsKey("IsDay"))
            {
                IsDay = parameters.GetValue<bool>("IsDay");
            }
            if (parameters.ContainsKey("Profile"))
            {
                Profile = parameters.GetValue<Profile>("Profile");

                if (IsDay)
                {
                    IsSwitchToggled = Profile.DayUnoccupiedCutOffEnabled;
                    // A disabled cut-off opens on the FSPProfile default minutes rather than the
                    // stored value.
                    SliderValue = Profile.DayUnoccupiedCutOffEnabled ? Profile.DayUnoccupiedCutOffMinutes : Sensor.Models.FSPProfile.DefaultProfile.DayUnoccupiedCutOffMinutes;
                }
                else
                {
                    IsSwitchToggled = Profile.NightUnoccupiedCutOffEnabled;
                    SliderValue = Profile.NightUnoccupiedCutOffEnabled ? Profile.NightUnoccupiedCutOffMinutes : Sensor.Models.FSPProfile.DefaultProfile.NightUnoccupiedCutOffMinutes;
                }
            }
        }
    }
}
