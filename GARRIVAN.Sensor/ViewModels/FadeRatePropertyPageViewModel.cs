/*
 * Lets the user pick a fade rate for an FDP profile from fifteen fixed values and hands the edited
 * profile back to the previous page. OnNavigatedTo reads the "Profile" and "Title" navigation
 * parameters and seeds SelectedOption from the profile's current rate. Save writes the chosen
 * value into that same profile object and returns it under the "Profile" key. Cancel goes back
 * with no parameters, so the profile keeps its old rate. Help shows a translated popup, and any
 * failure there is only written to the console.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Prism.Mvvm;
using Prism.Navigation;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;

namespace GARRIVAN.Sensor.ViewModels
{
    /// <summary>
    /// View model for choosing a profile's fade rate from a fixed list. Changes reach the profile
    /// only on Save.
    /// </summary>
    public class FadeRatePropertyPageViewModel : BindableBase, INavigationAware
    {
        private INavigationService navigationService;
        private ITranslateManager translateManager;
        private IPopupService popupService;
        private IProfileService profileService;
        private FDPProfile profile;
        private ObservableCollection<double> fadeRateOptions;
        /// <summary>
        /// Stays 0 until OnNavigatedTo copies a profile's rate in, so with no profile passed the
        /// page shows 0 as the selection.
        /// </summary>
        private double selectedOption;
        private string title;

        /// <summary>
        /// Each read of these properties builds a new Command instance, so a binding keeps
        /// whichever instance it read.
        /// </summary>
        public ICommand CancelCommand => new Command(async () => await CancelTapped());
        public ICommand SaveCommand => new Command(async () => await SaveTapped());
        public ICommand HelpCommand => new Command(async () => await HelpPopup());

        public FDPProfile Profile
        {
            get { return profile; }
            set { SetProperty(ref profile, value); }
        }

        public ObservableCollection<double> FadeRateOptions
        {
            get { return fadeRateOptions; }
            set { SetProperty(ref fadeRateOptions, value); }
        }

        public double SelectedOption
        {
            get { return selectedOption; }
            set { SetProperty(ref selectedOption, value); }
        }

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public FadeRatePropertyPageViewModel(INavigationService navigationService, ITranslateManager translateManager, IPopupService popupService, IProfileService profileService)
        {
            this.navigationService = navigationService;
            this.popupService = popupService;
            this.translateManager = translateManager;
            this.profileService = profileService;

            // The values fall by a factor of about √2 at each step; for example, 358 / 253 ≈ 1.41
            // and 4.0 / 2.8 ≈ 1.43.
            FadeRateOptions = new ObservableCollection<double>
            {
                358, 253, 179, 127, 89.4, 63.3, 44.7, 31.6, 22.4, 15.8, 11.2, 7.9, 5.6, 4.0, 2.8
            };
        }

        async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }

        async Task SaveTapped()
        {
            // SelectedOption is written as is. If the profile's rate was not one of the listed
            // values, it is saved back unchanged unless the user picks another.
            Profile.FadeRate = SelectedOption;

            NavigationParameters navParams = new NavigationParameters();
            navParams.Add("Profile", Profile);
            await navigationService.GoBackAsync(navParams);
        }

        /// <summary>
        /// The popup call is wrapped so an exception is printed instead of escaping the async
        /// command.
        /// </summary>
        async Task HelpPopup()
        {
            try
            {
                await popupService.ShowHelpAsync(new Services.Help
                {
                    Title = translateManager.Translate("Help"),
                    QuickTip = translateManager.Translate("QuickTipFadeRate"),
                    Documentation = translateManager.Translate("DocumentationFadeRate"),
                    Range = translateManager.Translate("RangeFadeRate"),
                    Increments = translateManager.Translate("IncrementsDALIFade")
                });
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
            }
        }

        /// <summary>
        /// Nothing is undone on leaving, because this page subscribes to no service events.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // A missing or null Profile parameter leaves Profile and SelectedOption as they were.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            { 
                Profile = parameters.GetValue<FDPProfile>("Profile");
                // The cast to FDPProfile means this page expects only FDP profiles to be passed
                // in.
                SelectedOption = Profile.FadeRate;
            }

            // An explicit Title parameter wins. Otherwise the current profile's name is used, or
            // null when no profile has been set.
            Title = parameters.ContainsKey("Title") ? parameters.GetValue<string>("Title") : Profile?.Name;
        }

    }
}
