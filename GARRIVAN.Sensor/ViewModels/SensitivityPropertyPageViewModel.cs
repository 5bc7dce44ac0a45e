/*
 * Lets the user choose one of five fixed sensitivity levels for a profile that arrives through
 * navigation parameters. OnNavigatedTo stores that profile and its current level, and the page's
 * list selection then updates SelectedOption. Saving copies the chosen level into the same profile
 * object and passes it back under the "Profile" key. Saving needs a Profile, which is only set by
 * an earlier OnNavigatedTo call.
 */
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    /// <summary>
    /// Lets the user pick a sensitivity level for a profile and returns the edited profile to the
    /// previous page on save.
    /// </summary>
    public class SensitivityPropertyPageViewModel : BindableBase, INavigationAware
    {
        private INavigationService navigationService;
        private ITranslateManager translateManager;
        private IPopupService popupService;
        private IProfileService profileService;

        /// <summary>
        /// Each read of these properties builds a new Command, and its async lambda is not awaited
        /// by Command, so Execute returns before the navigation or popup finishes.
        /// </summary>
        public ICommand CancelCommand => new Command(async () => await CancelTapped());
        public ICommand SaveCommand => new Command(async () => await SaveTapped());
        public ICommand HelpCommand => new Command(async () => await HelpPopup());
        
        private Profile profile;
        public Profile Profile
        {
            get => profile;
            set => SetProperty(ref profile, value);
        }
        /// <summary>
        /// The order here is the order shown to the user, from OnFix down to OffFix.
        /// </summary>
        List<Sensitivity> sensitivityOptions;
        public List<Sensitivity> SensitivityOptions
        {
            get => sensitivityOptions;
            set => SetProperty(ref sensitivityOptions, value);
        }
        private Sensitivity selectedOption;
        public Sensitivity SelectedOption
        {
            get => selectedOption;
            set => SetProperty(ref selectedOption, value);
        }
        private bool isChanged;
        public bool IsChanged
        {
            get => isChanged;
            set => SetProperty(ref isChanged, value);
        }
        private string title;
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }
        private async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }
        private async Task SaveTapped()
        {
            // SelectedOption is copied back only on save; cancelling leaves the profile as it was.
            Profile.Sensitivity = SelectedOption;
            NavigationParameters navigationParameters = new NavigationParameters();
            // The same Profile instance received in OnNavigatedTo is sent back, now carrying the
            // new level, under the same "Profile" key that OnNavigatedTo reads.
            navigationParameters.Add("Profile", Profile);
            await navigationService.GoBackAsync(navigationParameters);
        }
        private async Task HelpPopup()
        {
            // Any failure while translating the help texts or showing the popup is written to the
            // console and swallowed, so tapping help cannot raise an exception into the UI.
            try
            {
                await popupService.ShowHelpAsync(new Help
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipSensitivity"),
                    Documentation = translateManager.Translate("DocumentationSensitivity"),
                    Range = translateManager.Translate("RangeSensitivity"),
                    Increments = translateManager.Translate("IncrementsSensitivity")
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // If the key is missing or its value is null, Profile and SelectedOption keep whatever
            // values they already had.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            {
                Profile = parameters.GetValue<Profile>("Profile");
                // Preselects the profile's current level so saving without a change keeps it.
                SelectedOption = Profile.Sensitivity;
            }
            // An explicit "Title" parameter wins over the profile name; with neither, the title is
            // null.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name;
        }
        /// <summary>
        /// The options list is built once here, in display order, while SelectedOption stays at the
        /// enum default until OnNavigatedTo supplies a profile.
        /// </summary>
        public SensitivityPropertyPageViewModel(INavigationService navigationService, ITranslateManager translateManager, IPopupService popupService, IProfileService profileService)
        {
            IsChanged = false;
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;
            SensitivityOptions = new List<Sensitivity>
            {
                Sensitivity.OnFix,
                Sensitivity.High,
                Sensitivity.Medium,
                Sensitivity.Low,
                Sensitivity.OffFix
            };
        }
    }
}
