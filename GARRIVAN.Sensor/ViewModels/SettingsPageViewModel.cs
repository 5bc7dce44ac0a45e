/*
 * Backs a settings screen: commands navigate to the language, about, account and log pages, and
 * logout runs only after a confirmation alert. On each arrival OnNavigatedTo refreshes whether any
 * log entries exist, the saved language read from SecureStorage and the app version from
 * VersionTracking. Logout calls AppManager.Logout and then resets navigation to the login page.
 */
using GARRIVAN.Sensor.API.Manager;
using GARRIVAN.Sensor.Helpers;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.Views;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class SettingsPageViewModel : BaseViewModel, INavigationAware
    {
        private IAppManager AppManager { get; set; }
        public ICommand LanguageCommand => new Command(async () => await NavigateToLanguageSelectPage());
        public ICommand AboutCommand => new Command(async () => await NavigateToAboutPage());
        public ICommand AccountSettingsCommand => new Command(async () => await NavigateToAccountSettingsPage());
        public ICommand LogoutCommand => new Command(async () => await AskLogout());
        public ICommand LogCommand => new Command(async () => await NavigationService.NavigateAsync($"{PageName.LogPage}"));

        private bool isLogVisible;
        public bool IsLogVisible
        {
            get => isLogVisible;
            set => SetProperty(ref isLogVisible, value);
        }

        private LanguageName language;
        public LanguageName Language
        {
            get => language;
            set => SetProperty(ref language, value);
        }

        private string version;
        public string Version
        {
            get => version;
            set => SetProperty(ref version, value);
        }

        public SettingsPageViewModel(IAppManager appManager, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {
            AppManager = appManager;
        }

        private async Task NavigateToAccountSettingsPage()
        {
            await NavigationService.NavigateAsync($"{PageName.AccountSettingsPage}");
        }

        private async Task NavigateToLanguageSelectPage()
        {
            await NavigationService.NavigateAsync($"{PageName.LanguageSelectPage}");
        }

        private async Task NavigateToAboutPage()
        {
            await NavigationService.NavigateAsync($"{PageName.AboutPage}");
        }

        private async Task AskLogout()
        {
            // Only the accept callback logs out; cancelling the alert does nothing further.
            await PopupService.ShowAlertAsync(new Alert
            {
                Title = TranslateManager.Translate("Logout"),
                Message = TranslateManager.Translate("LogoutConfirmMessage"),
                AcceptText = TranslateManager.Translate("Confirm"),
                CancelText = TranslateManager.Translate("Cancel"),
                AcceptCallback = async () => await Logout()
            });
        }

        private async Task Logout()
        {
            IsActivity = true;
            await AppManager.Logout();
            // Each "../" tells Prism to remove one page from the stack, so two pages are dropped
            // before LoginPage is pushed.
            await NavigationService.NavigateAsync($"../../{PageName.LoginPage}");
            IsActivity = false;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Declared async void, so Prism does not await it; Language and Version are assigned only
        /// after the SecureStorage read completes.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // True only when the log catalog holds at least one entry.
            IsLogVisible = LogPageLogger.LogCatalog.Any();
            // If nothing is stored or the text names no LanguageName member, TryParse leaves lang
            // at the enum's default value.
            Enum.TryParse(await SecureStorage.GetAsync("Language"), out LanguageName lang);
            Language = lang;
            Version = VersionTracking.CurrentVersion;
        }
    }
}
