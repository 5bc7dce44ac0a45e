/*
 * Edits the high-mode level of an FDP profile as an integer set with a slider and one-step
 * buttons. An optional test sends the level to the sensor through the sensor service.
 * OnNavigatedTo must run first: it copies HighModeFDP from the "Profile" parameter into
 * SliderValue and reads whether the test control should be shown. All edits stay in SliderValue
 * until SaveTapped writes it into the same profile object and returns that object under "Profile"
 * through GoBackAsync. CancelTapped returns with no parameters, leaving the profile unchanged.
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
using GARRIVAN.Sensor.Models;

namespace GARRIVAN.Sensor.ViewModels
{
    public class HighModePropertyPageFDPViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        #region ------ Commands ------
        public System.Windows.Input.ICommand LessCommand => new Command(LessTapped);

        public System.Windows.Input.ICommand MoreCommand => new Command(MoreTapped);

        public System.Windows.Input.ICommand CancelCommand => new Command(async () => await CancelTapped());

        public System.Windows.Input.ICommand SaveCommand => new Command(async () => await SaveTapped());

        public System.Windows.Input.ICommand SliderChangedCommand => new Command(OnSliderChanged);

        public System.Windows.Input.ICommand HelpCommand => new Command(async () => await HelpPopup());

        public System.Windows.Input.ICommand TestLevelCommand => new Command(async () => await TestLevel());
        #endregion

        #region ------ Private Variables ------
        private INavigationService navigationService;
        private ITranslateManager translateManager;
        private IPopupService popupService;
        private IProfileService profileService;
        private Models.FDPProfile profile;
        private int sliderValue;
        private string title;
        private bool showTestLevel;
        private ISensorService sensorService;
        #endregion Private Var

        #region ------ Public Properties ------
        public Models.FDPProfile Profile { get => profile; set => SetProperty(ref profile, value); }
        public int SliderValue { get => sliderValue; set => SetProperty(ref sliderValue, value); }
        public string Title { get => title; set => SetProperty(ref title, value); }
        public bool ShowTestLevel { get => showTestLevel; set => SetProperty(ref showTestLevel, value); }
        /// <summary>
        /// Public and raising change notification, unlike the other services, which are held only
        /// in private fields.
        /// </summary>
        public ISensorService SensorService { get => sensorService; set => SetProperty(ref sensorService, value); }
        #endregion Public Properties
        #region ------ Constructor ------
        public HighModePropertyPageFDPViewModel(ISensorService sensorService, INavigationService navigationService, ITranslateManager translateManager, IPopupService popupService, IProfileService profileService)
        {
            SensorService = sensorService;
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;
        }

        #endregion
        #region ------ Commands Functions ------
        /// <summary>
        /// Each tap moves the level by exactly one. SetProperty raises a change only when the new
        /// value differs from the old one.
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
        /// The parameter is unboxed straight to double, so it must be a boxed double or the cast
        /// throws. Midpoints round to the even integer: 2.5 gives 2, 3.5 gives 4, and 2.6 gives 3.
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
        /// Requires Profile to have been set by OnNavigatedTo. The same profile instance is
        /// modified and then passed back under "Profile".
        /// </summary>
        private async Task SaveTapped()
        {
            Profile.HighModeFDP = SliderValue;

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
                    QuickTip = translateManager.Translate("QuickTipHighMode"),
                    Documentation = translateManager.Translate("DocumentationHighModeFDP"),
                    Range = translateManager.Translate("RangeHighModeFDP"),
                    Increments = translateManager.Translate("IncrementsHighModeFDP"),
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Sends the current, unsaved slider value with the LoadLevel message id, so a level can be
        /// tried before it is saved. The profile itself is not touched.
        /// </summary>
        private async Task TestLevel()
        {
            await SensorService.SendMessage(SensorBLEMessageID.LoadLevel, SliderValue);
        }
        #endregion
        #region ------ Override Methods ------
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing or null profile leaves Profile and SliderValue as they were.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<Models.FDPProfile>("Profile");
                SliderValue = Profile.HighModeFDP;
            }
            // When the key is absent, ShowTestLevel keeps its previous value, which is false on a
            // new instance.
            if (parameters.ContainsKey("ShowTestLevel"))
            {
                ShowTestLevel = parameters.GetValue<bool>("ShowTestLevel");
            }
            // An explicit "Title" parameter wins. Otherwise the title is the profile's name, or
            // null if no profile has been received.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name;
        }
        #endregion
    }
}
