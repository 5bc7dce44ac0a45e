/*
 * Lets the user pick a fade time for an FDP profile from a fixed list and toggle the extended-fade
 * flag, then hands the edited profile back to the previous page. OnNavigatedTo must run first: it
 * takes the profile from the "Profile" navigation parameter and sets up the switch and picker from
 * it. SaveTapped writes IsSwitchToggled and SelectedOption into that same profile object and
 * returns it under the "Profile" key through GoBackAsync. CancelTapped goes back with no
 * parameters, so the caller receives no profile. The help command shows a translated help popup.
 */
using Prism.Mvvm;
using Prism.Navigation;
using System.Threading.Tasks;
using System;
using System.Collections.ObjectModel;
using System.Resources;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class FadeTimePropertyPageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        #region ------ Commands ------
        public System.Windows.Input.ICommand CancelCommand => new Command(async () => await CancelTapped());

        public System.Windows.Input.ICommand SaveCommand => new Command(async () => await SaveTapped());

        public System.Windows.Input.ICommand HelpCommand => new Command(async () => await HelpPopup());
        #endregion

        #region ------ Private Variables ------
        private INavigationService navigationService;
        private ITranslateManager translateManager;
        private IPopupService popupService;
        private IProfileService profileService;
        private Models.FDPProfile profile;
        private ObservableCollection<double> fadeTimeOptions;
        private double selectedOption;
        private bool isSwitchToggled;
        private string title;
        #endregion Private Var

        #region ------ Public Properties ------
        public Models.FDPProfile Profile { get => profile; set => SetProperty(ref profile, value); }
        public ObservableCollection<double> FadeTimeOptions { get => fadeTimeOptions; set => SetProperty(ref fadeTimeOptions, value); }
        public double SelectedOption { get => selectedOption; set => SetProperty(ref selectedOption, value); }
        public bool IsSwitchToggled { get => isSwitchToggled; set => SetProperty(ref isSwitchToggled, value); }
        public string Title { get => title; set => SetProperty(ref title, value); }
        #endregion Public Properties

        #region ------ Constructor ------
        public FadeTimePropertyPageViewModel(INavigationService navigationService, ITranslateManager translateManager, IPopupService popupService, IProfileService profileService)
        {
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;
            // Fixed picker choices: each is about 1.41 times the one before, so every second entry
            // doubles (1.0, 2.0, 4.0, 8.0). SelectedOption is a plain double, so a stored FadeTime
            // outside this list is still copied into it unchanged.
            FadeTimeOptions = new ObservableCollection<double>() { 0.7, 1.0, 1.4, 2.0, 2.8, 4.0, 5.7, 8.0, 11.3, 16.0, 22.6, 32.0, 45.3, 64.0, 90.5 };
        }
        #endregion

        #region ------ Commands Functions ------
        private async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }

        /// <summary>
        /// Requires Profile to have been set by OnNavigatedTo. Both values are copied even when
        /// extended fade is on. In that case FadeTime takes whatever the picker holds, which starts
        /// at the default profile's value.
        /// </summary>
        private async Task SaveTapped()
        {
            Profile.FadeTimeExtended = IsSwitchToggled;
            Profile.FadeTime = SelectedOption;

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
                // The help content is built from translation keys inside the try, so an exception
                // from translating or from the popup is caught and written to the console instead
                // of leaving the command.
                await popupService.ShowHelpAsync(new Services.Help()
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipFadeTime"),
                    Documentation = translateManager.Translate("DocumentationFadeTime"),
                    Range = translateManager.Translate("RangeFadeTime"),
                    Increments = translateManager.Translate("IncrementsDALIFade"),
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
            // Only a non-null profile replaces the current state. Without one, the switch, picker
            // and profile keep their previous values.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<Models.FDPProfile>("Profile");
                IsSwitchToggled = Profile.FadeTimeExtended;
                // When extended fade is off, the picker (shown only then) starts from the stored
                // fade time; otherwise from the default profile's.
                SelectedOption = !Profile.FadeTimeExtended ? Profile.FadeTime : Models.FDPProfile.DefaultProfile.FadeTime;
            }

            // An explicit "Title" parameter wins. Otherwise the title is the profile's name, or
            // null if no profile has been received.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name;
        }

        #endregion
    }
}
