using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    /// <summary>
    /// Edits the minutes (1 to 30) the lights stay at the occupied target after the last motion,
    /// for either the day or the night half of a profile, chosen by IsDay.
    /// </summary>
    public class OccupiedTimeDelayPageViewModel : BaseViewModel, INavigationAware, INavigatedAware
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

        private bool isDay;
        public bool IsDay
        {
            get { return isDay; }
            set { SetProperty(ref isDay, value); }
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

        public OccupiedTimeDelayPageViewModel(INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {

        }

        private async Task Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Only the half chosen on entry is written; the other half is left untouched.
        /// </summary>
        private async Task Save()
        {
            var param = new NavigationParameters();

            if (IsDay)
            {
                Profile.DayOccupiedTimeDelay = SliderValue;
            }
            else
            {
                Profile.NightOccupiedTimeDelay = SliderValue;
            }

            param.Add("Profile", Profile);
            await NavigationService.GoBackAsync(param);
        }

        /// <summary>
        /// The slider keeps the value within its range; the buttons are disabled at its ends.
        /// </summary>
        private void LessTapped(object obj)
        {
            SliderValue--;
        }

        private void MoreTapped(object obj)
        {
            SliderValue++;
        }

        private async Task HelpPopup()
        {
            try
            {
                await PopupService.ShowHelpAsync(new Services.Help
                {
                    Title = TranslateManager.Translate("Help"),
                    QuickTip = TranslateManager.Translate(IsDay ? "QuickTipDayOccupiedTimeDelay" : "QuickTipNightOccupiedTimeDelay"),
                    Documentation = TranslateManager.Translate(IsDay ? "DocumentationDayOccupiedTimeDelay" : "DocumentationNightOccupiedTimeDelay"),
                    Range = TranslateManager.Translate("RangeUnoccupiedCutOff"),
                    // Same range and steps (1 to 30 minutes, by 1) as the unoccupied cut-off.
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
            // IsDay must be read before the profile, since the value loaded depends on it.
            if (parameters.ContainsKey("IsDay"))
            {
                IsDay = parameters.GetValue<bool>("IsDay");
            }
            if (parameters.ContainsKey("Profile"))
            {
                Profile = parameters.GetValue<Profile>("Profile");
                SliderValue = IsDay ? Profile.DayOccupiedTimeDelay : Profile.NightOccupiedTimeDelay;
            }
        }
    }
}
