/*
 * The page receives a profile in OnNavigatedTo, which copies its photocell flag into
 * IsSwitchToggled and its level into SliderValue. The switch, the Less and More buttons and the
 * slider then change only those two properties, never the profile. SaveTapped alone writes them
 * into the profile and returns it to the previous page, while Cancel goes back with no parameters.
 * Save therefore needs OnNavigatedTo to have set Profile first, because SaveTapped writes to
 * Profile without a null check.
 */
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
    /// <summary>
    /// Edits the profile's photocell settings (on or off, and the light level in fc) and hands the
    /// profile back to the previous page through navigation parameters on save; nothing is written
    /// to storage here.
    /// </summary>
    public class PhotoCellPropertyPageViewModel : BindableBase, INavigationAware
    {
        private INavigationService navigationService;
        private ITranslateManager translateManager;
        private IPopupService popupService;

        /// <summary>
        /// Each read of these properties builds a new Command with no CanExecute, so from this
        /// class's side every command can always run.
        /// </summary>
        public ICommand LessCommand => new Command(LessTapped);
        public ICommand MoreCommand => new Command(MoreTapped);
        public ICommand CancelCommand => new Command(async () => await CancelTapped());
        public ICommand SaveCommand => new Command(async () => await SaveTapped());
        public ICommand HelpCommand => new Command(async () => await HelpPopup());
        /// <summary>
        /// The command's parameter must be a boxed double, such as a slider's value, because
        /// OnSliderChanged casts it straight to double.
        /// </summary>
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
        /// SliderValue is not bounded in this class, so the step of 1 fc can go past any range
        /// unless the view limits it.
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
        /// The edits go into the Profile object that was received, and that same object is returned
        /// under the "Profile" key for the previous page's OnNavigatedTo. Until this runs, the
        /// profile keeps its old values.
        /// </summary>
        private async Task SaveTapped()
        {
            Profile.PhotoCellEnabled = IsSwitchToggled;
            Profile.PhotoCell = SliderValue;
            NavigationParameters navigationParameters = new NavigationParameters();
            navigationParameters.Add("Profile", Profile);
            await navigationService.GoBackAsync(navigationParameters);
        }
        private async Task HelpPopup()
        {
            try
            {
                await popupService.ShowHelpAsync(new Help
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipPhotoCell"),
                    Documentation = translateManager.Translate("DocumentationPhotoCell"),
                    // The photocell level has the hold-off level's range and steps (1 to 250 fc,
                    // by 1 fc).
                    Range = translateManager.Translate("RangeHoldOff"),
                    Increments = translateManager.Translate("IncrementsHoldOff")
                });
            }
            catch (Exception ex)
            {
                // Any error from the help popup is only written to the console, so it never
                // reaches the command that opened the popup.
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// The value is rounded to a whole number, with halves going to the even neighbour. For
        /// example, 12.5 gives 12, 13.5 gives 14 and 12.6 gives 13.
        /// </summary>
        private void OnSliderChanged(object value)
        {
            // Whole foot-candles, with banker's rounding as on the other level pages.
            SliderValue = (int)Math.Round((double)value, MidpointRounding.ToEven);
        }

        public PhotoCellPropertyPageViewModel(INavigationService navigationService, ITranslateManager translateManager, IPopupService popupService)
        {
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // If the profile is missing or null, the current Profile and slider state stay as they
            // were.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<Profile>("Profile");
                // The switch and the level are read separately here, and turning the switch later
                // does not reload SliderValue.
                IsSwitchToggled = Profile.PhotoCellEnabled;
                // With the photocell off, the slider starts from the default profile's level.
                SliderValue = Profile.PhotoCellEnabled ? Profile.PhotoCell : FSPProfile.DefaultProfile.PhotoCell;
            }
            // An explicit "Title" parameter wins; otherwise the profile name is used.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name;
        }
    }
}
