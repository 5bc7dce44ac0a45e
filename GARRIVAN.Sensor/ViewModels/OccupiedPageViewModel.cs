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
    /// Edits one whole-number occupied setting of continuous dimming, for either the day or the
    /// night half of a profile, chosen by IsDay. Each page's view model below says which setting.
    /// </summary>
    public abstract class OccupiedPageViewModel : BaseViewModel, INavigationAware, INavigatedAware
    {
        readonly string setting, rangeKey, incrementsKey;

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

        /// <summary>
        /// The help texts are QuickTip and Documentation followed by Day or Night and the setting's
        /// name, with the given range and increments keys.
        /// </summary>
        protected OccupiedPageViewModel(INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager,
            string setting, string rangeKey, string incrementsKey) : base(navigationService, popupService, translateManager)
        {
            this.setting = setting;
            this.rangeKey = rangeKey;
            this.incrementsKey = incrementsKey;
        }

        /// <summary>
        /// The setting's value in the chosen half of the profile.
        /// </summary>
        protected abstract int Read(Profile profile, bool isDay);

        protected abstract void Write(Profile profile, bool isDay, int value);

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

            Write(Profile, IsDay, SliderValue);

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
                    QuickTip = TranslateManager.Translate($"QuickTip{(IsDay ? "Day" : "Night")}{setting}"),
                    Documentation = TranslateManager.Translate($"Documentation{(IsDay ? "Day" : "Night")}{setting}"),
                    Range = TranslateManager.Translate(rangeKey),
                    Increments = TranslateManager.Translate(incrementsKey)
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
                SliderValue = Read(Profile, IsDay);
            }
        }
    }

    /// <summary>
    /// The light level (0 to 250 fc) the lights hold while the space is occupied.
    /// </summary>
    public class OccupiedTargetPageViewModel : OccupiedPageViewModel
    {
        // Light levels move in steps of 1 fc, as on the hold-off page.
        public OccupiedTargetPageViewModel(INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager)
            : base(navigationService, popupService, translateManager, "OccupiedTarget", "RangeOccupiedTarget", "IncrementsHoldOff")
        {
        }

        protected override int Read(Profile profile, bool isDay) => isDay ? profile.DayOccupiedTarget : profile.NightOccupiedTarget;

        protected override void Write(Profile profile, bool isDay, int value)
        {
            if (isDay)
                profile.DayOccupiedTarget = value;
            else
                profile.NightOccupiedTarget = value;
        }
    }

    /// <summary>
    /// The minutes (1 to 30) the lights stay at the occupied target after the last motion.
    /// </summary>
    public class OccupiedTimeDelayPageViewModel : OccupiedPageViewModel
    {
        // Same range and steps (1 to 30 minutes, by 1) as the unoccupied cut-off.
        public OccupiedTimeDelayPageViewModel(INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager)
            : base(navigationService, popupService, translateManager, "OccupiedTimeDelay", "RangeUnoccupiedCutOff", "IncrementsUnoccupiedCutOff")
        {
        }

        protected override int Read(Profile profile, bool isDay) => isDay ? profile.DayOccupiedTimeDelay : profile.NightOccupiedTimeDelay;

        protected override void Write(Profile profile, bool isDay, int value)
        {
            if (isDay)
                profile.DayOccupiedTimeDelay = value;
            else
                profile.NightOccupiedTimeDelay = value;
        }
    }
}
