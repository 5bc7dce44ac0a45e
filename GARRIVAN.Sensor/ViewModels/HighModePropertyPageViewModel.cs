/*
 * Lets the user pick a Profile's high-level value as a double on a 0.2 grid and optionally try it
 * on the sensor before saving. OnNavigatedTo reads the Profile, the test-button flag and the title
 * from the navigation parameters and seeds SliderValue from the profile. The step buttons and the
 * slider then change only SliderValue, and the live test sends it to the sensor in tenths. Only
 * SaveTapped copies the value into the Profile and passes the Profile back, while CancelTapped
 * returns without touching it.
 */
using Prism.Mvvm;
using Prism.Navigation;
using System.Threading.Tasks;
using System;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using Xamarin.Forms;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.BLE.Enum;

namespace GARRIVAN.Sensor.ViewModels
{
    /// <summary>
    /// Edits the high-level value of a Profile as a double in steps of 0.2, with a live level test.
    /// </summary>
    public class HighModePropertyPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        #region ------ Commands ------
        /// <summary>
        /// Each read of a command property builds a new Command, so the view gets a fresh instance
        /// every time the binding is evaluated.
        /// </summary>
        public System.Windows.Input.ICommand LessCommand => new Command(LessTapped);

        public System.Windows.Input.ICommand MoreCommand => new Command(MoreTapped);

        public System.Windows.Input.ICommand CancelCommand => new Command(async () => await CancelTapped());

        public System.Windows.Input.ICommand SaveCommand => new Command(async () => await SaveTapped());

        public System.Windows.Input.ICommand SliderChangedCommand => new Command(OnSliderChanged);

        public System.Windows.Input.ICommand HelpCommand => new Command(async () => await HelpPopup());

        public System.Windows.Input.ICommand TestLevelCommand => new Command(async () => await TestLevel());
        #endregion

        #region ------ Private Variables ------
        INavigationService navigationService;
        ITranslateManager translateManager;
        IPopupService popupService;
        IProfileService profileService;
        Models.Profile profile;
        /// <summary>
        /// Holds the value being edited, apart from Profile.HighMode, until SaveTapped copies it
        /// over; this is what lets Cancel discard the edits.
        /// </summary>
        double sliderValue;
        bool isChanged;
        string title;
        private bool showTestLevel;
        private ISensorService sensorService;
        #endregion Private Var

        #region ------ Public Properties ------
        public Models.Profile Profile { get => profile; set => SetProperty(ref profile, value); }
        public double SliderValue { get => sliderValue; set => SetProperty(ref sliderValue, value); }
        public bool IsChanged { get => isChanged; set => SetProperty(ref isChanged, value); }
        public string Title { get => title; set => SetProperty(ref title, value); }
        public bool ShowTestLevel { get => showTestLevel; set => SetProperty(ref showTestLevel, value); }
        public ISensorService SensorService { get => sensorService; set => SetProperty(ref sensorService, value); }
        #endregion Public Properties
        #region ------ Commands Functions ------
        void LessTapped(object obj)
        {
            // Steps of 0.2 can build up binary rounding error; OnSliderChanged snaps the value
            // back onto the 0.2 grid.
            SliderValue -= 0.2;
            // Writes the field directly, so no change notification is raised for IsChanged.
            isChanged = true;
        }

        void MoreTapped(object obj)
        {
            // No upper limit is enforced, so taps can push the value past the range the slider
            // shows.
            SliderValue += 0.2;
            isChanged = true;
        }

        /// <summary>
        /// Multiplies by 5, rounds, divides by 5 to snap to the nearest 0.2, e.g. 3.37 -&gt; 16.85
        /// -&gt; 17 -&gt; 3.4.
        /// </summary>
        void OnSliderChanged()
        {
            // Ties go to the even multiple: 0.5 times 5 is 2.5, which rounds to 2, giving 0.4; 1.5
            // times 5 is 7.5, which rounds to 8, giving 1.6.
            SliderValue = Math.Round(SliderValue * 5, MidpointRounding.ToEven) / 5;
            // Set through the field, as the step buttons do, so bindings on IsChanged are not told
            // of the change.
            isChanged = true;
        }
        async Task CancelTapped()
        {
            // Returns without parameters; since only SaveTapped writes into Profile, the received
            // profile keeps its original HighMode.
            await navigationService.GoBackAsync();
        }

        async Task SaveTapped()
        {
            // Profile must have been set by OnNavigatedTo before saving.
            Profile.HighMode = SliderValue;

            NavigationParameters np = new NavigationParameters
            {
                { "Profile", Profile }
            };
            // The edited Profile is returned under "Profile" so the previous page can read the new
            // HighMode.
            await navigationService.GoBackAsync(np);
        }

        async Task HelpPopup()
        {
            try
            {
                await popupService.ShowHelpAsync(new Services.Help()
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipHighMode"),
                    Documentation = translateManager.Translate("DocumentationHighMode"),
                    Range = translateManager.Translate("RangeHighMode"),
                    Increments = translateManager.Translate("IncrementsHighMode"),
                });
            }
            catch (Exception ex)
            {
                // Any exception from building or showing the help is caught and printed, and the
                // page carries on.
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Scales to tenths for the message, e.g. 3.4 sends 34; the cast truncates, so 3.3999 would
        /// send 33.
        /// </summary>
        private async Task TestLevel()
        {
            // The step buttons set no lower bound, so a negative SliderValue is sent as a negative
            // count of tenths, e.g. -0.4 as -4.
            await SensorService.SendMessage(SensorBLEMessageID.LoadLevel, (int)(SliderValue * 10));
        }
        #endregion

        #region ------ Override Methods ------
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<Models.Profile>("Profile");
                // The slider starts from the stored value; without a profile it keeps its previous
                // value.
                SliderValue = Profile.HighMode;
            }
            // Without the "ShowTestLevel" key the button keeps its previous visibility, which is
            // false on a new instance.
            if (parameters.ContainsKey("ShowTestLevel"))
            {
                ShowTestLevel = parameters.GetValue<bool>("ShowTestLevel");
            }
            // A present "Title" key is used even when its value is null; without the key the
            // profile's Name is used, or null when no Profile has been set.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name;
        }
        #endregion

        #region ------ Constructor ------
        public HighModePropertyPageViewModel(ISensorService sensorService, INavigationService navigationService, ITranslateManager translateManager, IPopupService popupService, IProfileService profileService)
        {
            // Raises a change notification for a value that is already false at construction; the
            // later updates in this class write the field directly.
            IsChanged = false;
            SensorService = sensorService;
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;
        }

        #endregion
    }
}
