/*
 * Drives the main menu: four tile labels translated through the translate manager, and four
 * commands that each open one page by name through Prism's navigation service. The labels are
 * worked out afresh on every read, and arriving on the page raises change notices for all four so
 * bound views read them again. Each command wraps an async call that awaits a single
 * NavigateAsync.
 */
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GARRIVAN.Sensor.Resources.Translations;

namespace GARRIVAN.Sensor.ViewModels
{
    public class MainMenuPageViewModel : BindableBase, INavigationAware
    {
        INavigationService NavigationService;
        ITranslateManager TranslateManager;

        /// <summary>
        /// These labels hold no cached text; each read calls Translate with a fixed key, so a view
        /// gets whatever the translate manager returns at that moment.
        /// </summary>
        public string DeviceDiscoveryLabel => TranslateManager.Translate("DeviceDiscovery");
        public string DeviceProfilesLabel => TranslateManager.Translate("DeviceProfiles");
        public string JobsitesLabel => TranslateManager.Translate("Jobsites");
        public string SettingsLabel => TranslateManager.Translate("Settings");

        /// <summary>
        /// The getter builds a new Command on each read, and the lambda awaits the navigation call
        /// so the task is observed.
        /// </summary>
        public ICommand SettingsTileCommand => new Command(async () => await NavigateToSettingsPage());

        public ICommand DeviceProfileCommand => new Command(async () => await NavigateToDeviceProfilePage());

        public ICommand JobsitesCommand => new Command(async () => await NavigateToJobsitesPage());

        public ICommand DeviceDiscoveryCommand => new Command(async () => await NavigateToDeviceDiscoveryPage());

        public MainMenuPageViewModel(INavigationService navigationService,
                                     ITranslateManager translateManager)
        {
            NavigationService = navigationService;
            TranslateManager = translateManager;
        }

        async Task NavigateToSettingsPage()
        {
            // nameof turns the page type into its plain class name, which is the key passed to
            // NavigateAsync.
            await NavigationService.NavigateAsync(nameof(Views.Pages.SettingsPage));
        }

        async Task NavigateToDeviceProfilePage()
        {
            await NavigationService.NavigateAsync(nameof(Views.Pages.DeviceProfilePage));
        }

        async Task NavigateToJobsitesPage()
        {
            await NavigationService.NavigateAsync(nameof(Views.Pages.JobsitesPage));
        }

        async Task NavigateToDeviceDiscoveryPage()
        {
            await NavigationService.NavigateAsync(nameof(Views.Pages.DeviceDiscoveryPage));
        }

        #region Navigation
        /// <summary>
        /// Leaving the menu needs no cleanup, so this is empty.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Because the labels are computed on read, these notices make the bindings call Translate
        /// again each time the menu is shown.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            RaisePropertyChanged(nameof(DeviceDiscoveryLabel));
            RaisePropertyChanged(nameof(DeviceProfilesLabel));
            RaisePropertyChanged(nameof(JobsitesLabel));
            RaisePropertyChanged(nameof(SettingsLabel));
        }
        #endregion
    }
}
