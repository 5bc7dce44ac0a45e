/*
 * Edits a profile's ramp-up setting: an on/off switch plus a whole-number value set by a slider or
 * by one-step less and more buttons. OnNavigatedTo copies the incoming Profile's values into
 * IsSwitchToggled and SliderValue, and the bindings edit only those copies. SaveTapped writes them
 * back into the Profile and returns it to the previous page under the key "Profile". CancelTapped
 * goes back without parameters, so unsaved edits never reach the Profile object.
 */
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class RampUpPropertyPageViewModel : BindableBase, INavigationAware
    {
        private INavigationService navigationService;
        private ITranslateManager translateManager;
        private IPopupService popupService;
        private IProfileService profileService;
        public ICommand LessCommand => new Command(LessTapped);
        public ICommand MoreCommand => new Command(MoreTapped);
        public ICommand CancelCommand => new Command(async () => await CancelTapped());
        public ICommand SaveCommand => new Command(async () => await SaveTapped());
        public ICommand HelpCommand => new Command(async () => await HelpPopup());
        public ICommand SliderChangedCommand => new Command(OnSliderChanged);

        private Profile profile;
        public Profile Profile
        {
            get => profile;
            set => SetProperty(ref profile, value);
        }
        private int sliderValue;
        public int SliderValue
        {
            get => sliderValue;
            set => SetProperty(ref sliderValue, value);
        }
        private bool isChanged;
        public bool IsChanged
        {
            get => isChanged;
            set => SetProperty(ref isChanged, value);
        }
        private bool isSwitchToggled;
        public bool IsSwitchToggled
        {
            get => isSwitchToggled;
            set => SetProperty(ref isSwitchToggled, value);
        }
        private string title;
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
        /// <summary>
        /// Steps the value down by one; SetProperty raises the change notification, so a slider
        /// bound to SliderValue follows.
        /// </summary>
        private void LessTapped(object obj)
        {
            SliderValue -= 1;
        }
        private void MoreTapped(object obj)
        {
            SliderValue += 1;
        }
        private async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }
        /// <summary>
        /// Copies the edited switch and slider values into the Profile only at this point, then
        /// hands that same object back; it needs OnNavigatedTo to have set Profile first.
        /// </summary>
        private async Task SaveTapped()
        {
            Profile.RampUpEnabled = IsSwitchToggled;
            Profile.RampUp = SliderValue;
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("Profile", Profile);
            await navigationService.GoBackAsync(navigationParameters);
        }
        private async Task HelpPopup()
        {
            // Any failure while building or showing the popup is written to the console and
            // swallowed, so it does not escape the async command.
            try
            {
                await popupService.ShowHelpAsync(new Help
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipRampUp"),
                    Documentation = translateManager.Translate("DocumentationRampUp"),
                    Range = translateManager.Translate("RangeRampUp"),
                    Increments = translateManager.Translate("IncrementsRampUp")
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        private void OnSliderChanged(object value)
        {
            // Expects the slider's value boxed as a double; a parameter of another type makes this
            // unboxing cast throw InvalidCastException.
            double doubleValue = (double)value;
            // Banker's rounding sends halves to the even integer: 2.5 becomes 2, 3.5 becomes 4,
            // and 2.6 becomes 3.
            SliderValue = (int)Math.Round(doubleValue, MidpointRounding.ToEven);
        }

        public RampUpPropertyPageViewModel(INavigationService navigationService, ITranslateManager translateManager, IPopupService popupService, IProfileService profileService)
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
            // A missing or null Profile parameter leaves Profile and the edit values as they were.
            if(parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<Profile>("Profile");
                IsSwitchToggled = Profile.RampUpEnabled;
                // When ramp-up is off, the slider starts at the default profile's ramp-up instead
                // of the stored value, so switching it on offers that default.
                SliderValue = Profile.RampUpEnabled ? Profile.RampUp : FSPProfile.DefaultProfile.RampUp;
            }
            // A Title parameter wins; otherwise the profile's name is used, which is null when no
            // Profile has been received.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name ;
        }
    }
}
