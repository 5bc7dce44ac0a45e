/*
 * Edits the unoccupied target of a Profile for day or night. The target is either a light level
 * (slider up to 250, whole units) or a fixed level (slider up to 10, steps of 0.1). OnNavigatedTo
 * sets the period and the profile, then sets IsLightLevel, whose setter picks the slider maximum
 * and loads the stored value for the active mode. The mode not in use is reset to the FSPProfile
 * default on the passed-in Profile. Save stores the mode and the slider value into the active
 * mode's field and returns the profile under "Profile".
 */
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class UnoccupiedTargetPageViewModel : BaseViewModel, INavigationAware, INavigatedAware
    {
        private Profile profile;
        public Profile Profile
        {
            get { return profile; }
            set { SetProperty(ref profile, value); }
        }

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

        /// <summary>
        /// Chooses the mode. The setter always sets the slider maximum (250 for light level, 10 for
        /// fixed). When a Profile is present, it reloads SliderValue from the stored value for this
        /// mode and period. This runs even if the value did not change, so toggling the mode drops
        /// unsaved slider edits.
        /// </summary>
        private bool isLightLevel;
        public bool IsLightLevel
        {
            get { return isLightLevel; }
            set
            {
                SetProperty(ref isLightLevel, value);
                RaisePropertyChanged(nameof(IsFixedLevel));
                SliderMaxValue = IsLightLevel ? 250 : 10;
                if (Profile != null)
                {
                    if (IsDay)
                    {
                        SliderValue = IsLightLevel ? Profile.DayUnoccupiedTargetLightLevel : Profile.DayUnoccupiedTargetFixedLevel;
                    }
                    else
                    {
                        SliderValue = IsLightLevel ? Profile.NightUnoccupiedTargetLightLevel : Profile.NightUnoccupiedTargetFixedLevel;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the backing field directly and is kept in step by the change notice raised in the
        /// IsLightLevel setter.
        /// </summary>
        public bool IsFixedLevel
        {
            get { return !isLightLevel; }
            set { IsLightLevel = !value; }
        }

        private double sliderMaxValue;
        public double SliderMaxValue
        {
            get { return sliderMaxValue; }
            set { SetProperty(ref sliderMaxValue, value); }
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
            get { return new Command(SliderChanged); }
        }

        public UnoccupiedTargetPageViewModel(INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {

        }

        private async Task Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Only the active mode's value is written. A light level is truncated by the int cast, so
        /// 12.7 is stored as 12.
        /// </summary>
        private async Task Save()
        {
            var param = new NavigationParameters();

            if (IsDay)
            {
                Profile.DayUnoccupiedTargetLightLevelEnabled = IsLightLevel;
                if (Profile.DayUnoccupiedTargetLightLevelEnabled)
                {
                    Profile.DayUnoccupiedTargetLightLevel = (int)SliderValue;
                }
                else
                {
                    Profile.DayUnoccupiedTargetFixedLevel = SliderValue;
                }
            }
            else
            {
                Profile.NightUnoccupiedTargetLightLevelEnabled = IsLightLevel;
                if (Profile.NightUnoccupiedTargetLightLevelEnabled)
                {
                    Profile.NightUnoccupiedTargetLightLevel = (int)SliderValue;
                }
                else
                {
                    Profile.NightUnoccupiedTargetFixedLevel = SliderValue;
                }
            }
           
            param.Add("Profile", Profile);
            await NavigationService.GoBackAsync(param);
        }

        private void LessTapped(object obj)
        {
            // Steps 1 in light-level mode and 0.1 in fixed mode, with no range check here.
            // Repeated 0.1 steps can pick up binary rounding error, for example 0.1 + 0.2 gives
            // 0.30000000000000004.
            SliderValue -= IsLightLevel ? 1 : 0.1;
            IsChanged = true;
        }

        private void MoreTapped(object obj)
        {
            SliderValue += IsLightLevel ? 1 : 0.1;
            IsChanged = true;
        }

        /// <summary>
        /// Takes no parameter and works on the already bound SliderValue. In fixed mode it rounds
        /// to one decimal (3.46 → 34.6 → 35 → 3.5). Light-level values are left as they are until
        /// Save truncates them.
        /// </summary>
        private void SliderChanged()
        {
            if (IsFixedLevel)
            {
                SliderValue = Math.Round(SliderValue * 10, MidpointRounding.ToEven) / 10;
            }
            IsChanged = true;
        }

        private async Task HelpPopup()
        {
            try
            {
                await PopupService.ShowHelpAsync(new Services.Help
                {
                    Title = TranslateManager.Translate("Help"),
                    QuickTip = TranslateManager.Translate(IsDay ? "QuickTipDayUnoccupiedTarget" : "QuickTipNightUnoccupiedTarget"),
                    Documentation = TranslateManager.Translate(IsDay ? "DocumentationDayUnoccupiedTarget" : "DocumentationNightUnoccupiedTarget"),
                    Range = TranslateManager.Translate("RangeUnoccupiedTarget"),
                    Increments = TranslateManager.Translate("IncrementsUnoccupiedTarget")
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
            // The order matters. IsDay must be set before IsLightLevel, whose setter reads IsDay
            // and Profile to load the slider.
            if (parameters.ContainsKey("IsDay"))
            {
                IsDay = parameters.GetValue<bool>("IsDay");
            }
            if (parameters.ContainsKey("Profile"))
            {
                Profile = parameters.GetValue<Profile>("Profile");
                // Assigning IsLightLevel here also sets SliderMaxValue and SliderValue from the
                // freshly received Profile.
                IsLightLevel = IsDay ? Profile.DayUnoccupiedTargetLightLevelEnabled : Profile.NightUnoccupiedTargetLightLevelEnabled;
                // Resets the stored value of the inactive mode to the FSPProfile default on the
                // passed-in object. Switching modes then shows the default, and Save returns the
                // profile with that default in place.
                if (IsDay)
                {
                    if (IsLightLevel)
                    {
                        Profile.DayUnoccupiedTargetFixedLevel = Sensor.Models.FSPProfile.DefaultProfile.DayUnoccupiedTargetFixedLevel;
                    }
                    else
                    {
                        Profile.DayUnoccupiedTargetLightLevel = Sensor.Models.FSPProfile.DefaultProfile.DayUnoccupiedTargetLightLevel;
                    }
                }
                else
                {
                    if (IsLightLevel)
                    {
                        Profile.NightUnoccupiedTargetFixedLevel = Sensor.Models.FSPProfile.DefaultProfile.NightUnoccupiedTargetFixedLevel;
                    }
                    else
                    {
                        Profile.NightUnoccupiedTargetLightLevel = Sensor.Models.FSPProfile.DefaultProfile.NightUnoccupiedTargetLightLevel;
                    }
                }
            }
        }
    }
}
