/*
 * Edits the hold-off settings of a profile: an enable switch, an automatic flag, and an integer
 * level set with a slider and one-step buttons. OnNavigatedTo takes the profile from the "Profile"
 * parameter and sets up the three controls. When hold-off is disabled, it falls back to the
 * FSPProfile defaults for the flag and the level. SaveTapped writes all three values back into
 * that same profile object and returns it under "Profile" through GoBackAsync. CancelTapped goes
 * back without parameters, and translated help is available through a popup.
 */
using Prism.Mvvm;
using Prism.Navigation;
using System.Threading.Tasks;
using System;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using Xamarin.Forms;
using GARRIVAN.Sensor.FileService;

namespace GARRIVAN.Sensor.ViewModels
{
    public class HoldOffPropertyPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        #region ------ Commands ------
        public System.Windows.Input.ICommand LessCommand => new Command(LessTapped);

        public System.Windows.Input.ICommand MoreCommand => new Command(MoreTapped);

        public System.Windows.Input.ICommand CancelCommand => new Command(async () => await CancelTapped());

        public System.Windows.Input.ICommand SaveCommand => new Command(async () => await SaveTapped());

        public System.Windows.Input.ICommand HelpCommand => new Command(async () => await HelpPopup());

        public System.Windows.Input.ICommand SliderChangedCommand => new Command(OnSliderChanged);

        #endregion

        #region ------ Private Variables ------
        private INavigationService navigationService;
        private ITranslateManager translateManager;
        private IPopupService popupService;
        private IProfileService profileService;
        private Models.Profile profile;
        private int sliderValue;
        private bool isChanged;
        private bool isSwitchToggled;
        private bool isAutomatic;
        private string title;
        #endregion Private Var

        #region ------ Public Properties ------
        public Models.Profile Profile { get => profile; set => SetProperty(ref profile, value); }
        public int SliderValue { get => sliderValue; set => SetProperty(ref sliderValue, value); }
        public bool IsChanged { get => isChanged; set => SetProperty(ref isChanged, value); }
        public bool IsSwitchToggled { get => isSwitchToggled; set => SetProperty(ref isSwitchToggled, value); }
        public bool IsAutomatic { get => isAutomatic; set => SetProperty(ref isAutomatic, value); }
        public string Title { get => title; set => SetProperty(ref title, value); }
        #endregion Public Properties
        #region ------ Constructor ------
        public HoldOffPropertyPageViewModel(INavigationService navigationService, ITranslateManager translateManager, IPopupService popupService, IProfileService profileService)
        {
            IsChanged = false;
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;
        }

        #endregion
        #region ------ Commands Functions ------
        /// <summary>
        /// Each tap moves the level by exactly one. Change notification fires only if the value
        /// actually differs.
        /// </summary>
        private void LessTapped(object obj)
        {
            SliderValue -= 1;
        }


        private void MoreTapped(object obj)
        {
            SliderValue += 1;
        }

        /// <summary>
        /// Expects a boxed double, because the unboxing cast accepts no other type. Ties round to
        /// even, so 4.5 becomes 4 and 5.5 becomes 6.
        /// </summary>
        private void OnSliderChanged(object value)
        {
            var val = (double)value;
            SliderValue = (int)Math.Round(val, MidpointRounding.ToEven);
        }
        private async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }

        /// <summary>
        /// Requires Profile to have been set by OnNavigatedTo. All three values are written
        /// regardless of the switch, so a profile saved with hold-off disabled still stores the
        /// level and flag shown, which start from the defaults.
        /// </summary>
        private async Task SaveTapped()
        {
            Profile.HoldOffEnabled = IsSwitchToggled;
            Profile.HoldOffAutoDisabled = IsAutomatic;
            Profile.HoldOff = SliderValue;

            NavigationParameters np = new NavigationParameters
            {
                { "Profile", Profile }
            };
            await navigationService.GoBackAsync(np);
        }

        private async Task HelpPopup()
        {
            try
            {
                // Translation and the popup both run inside the try, so any exception is only
                // written to the console and does not leave the command.
                await popupService.ShowHelpAsync(new Services.Help()
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipHoldOff"),
                    Documentation = translateManager.Translate("DocumentationHoldOff"),
                    Range = translateManager.Translate("RangeHoldOff"),
                    Increments = translateManager.Translate("IncrementsHoldOff"),
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        #endregion
        #region ------ Override Methods ------
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing or null profile leaves all controls with their previous values.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<Models.Profile>("Profile");
                IsSwitchToggled = Profile.HoldOffEnabled;
                // The automatic flag is read from the profile only while hold-off is enabled.
                // Otherwise it comes from the FSP default profile, even though Profile is typed as
                // the general Models.Profile.
                IsAutomatic = Profile.HoldOffEnabled ? Profile.HoldOffAutoDisabled : Models.FSPProfile.DefaultProfile.HoldOffAutoDisabled;
                // Likewise the level: the stored one while hold-off is enabled, else the default.
                SliderValue = Profile.HoldOffEnabled ? Profile.HoldOff : Models.FSPProfile.DefaultProfile.HoldOff;
            }

            // An explicit "Title" parameter wins. Otherwise the title is the profile's name, or
            // null if no profile has been received.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name;
        }

        #endregion
    }
}
