/*
 * Starts the Prism-based Xamarin.Forms app. RegisterTypes fills the container with the navigable
 * pages, their view models and the shared service instances. OnInitialized then loads the XAML
 * resources, restores the saved UI language from secure storage and lets AttemptAutoLogin pick the
 * first page. AttemptAutoLogin reads the remembered email from the registered IAppManager and
 * tries an automatic login, landing on the main menu on success and on the login page otherwise.
 * Version tracking starts only after that navigation has finished.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using GARRIVAN.Sensor.Helpers;
using GARRIVAN.Sensor.Resources.Translations;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System;
using Acr.Settings;
using GARRIVAN.Sensor.API.Manager;
using GARRIVAN.Sensor.Models;
using Plugin.Multilingual;
using Xamarin.Essentials;
using GARRIVAN.Sensor.API.Cloud;
using GARRIVAN.Sensor.BLE;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels;
using GARRIVAN.Sensor.Views;
using GARRIVAN.Sensor.Views.Pages;

// Every XAML file is compiled at build time, also those whose class carries no attribute.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace GARRIVAN.Sensor
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Builds the app without a platform initializer, so the container holds only what
        /// RegisterTypes adds.
        /// </summary>
        public App()
        {
            
        }
        /// <summary>
        /// The platform initializer lets each platform project add its own registrations to the
        /// same container that RegisterTypes fills.
        /// </summary>
        public App(IPlatformInitializer platformInitializer)
            : base(platformInitializer)
        {

        }

        /// <summary>
        /// Prism calls this after RegisterTypes, so the IAppManager resolved in AttemptAutoLogin is
        /// already registered. Being async void, any exception thrown after the first await is not
        /// returned to a caller.
        /// </summary>
        protected override async void OnInitialized()
        {
            // Load the merged styles and colours first, because pages created during navigation
            // look these resources up.
            InitializeComponent();

            // Serves as the out variable for the parse below.
            var language = LanguageName.English;
            // SecureStorage yields null when no language was ever saved, and TryParse then returns
            // false. Its result is not checked, and a stored value only parses when it spells a
            // member name or number of LanguageName.
            Enum.TryParse(await SecureStorage.GetAsync("Language"), out language);

            // Set the culture before AttemptAutoLogin so the first page shown already uses the
            // saved language.
            CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo(language.ToDescription());
            // Strings read through the generated AppResources class are looked up in this culture,
            // so it must match the culture given to the multilingual plugin.
            AppResources.Culture = CrossMultilingual.Current.CurrentCultureInfo;


            // Awaited so that version tracking below starts only once the first page has been
            // navigated to.
            await AttemptAutoLogin();

            // start tracking version of app
            VersionTracking.Track();

        }

        /// <summary>
        /// Pages with their view models, and the services as singletons: one BLEService shared by
        /// the sensor and boot-loader services, logging to the Log page.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The bare NavigationPage is registered so the "/NavigationPage/..." URIs in
            // AttemptAutoLogin can wrap their target page in it.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<RegistrationPage, RegistrationPageViewModel>();
            containerRegistry.RegisterForNavigation<ForgotPasswordPage, ForgotPasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<ResetPasswordPage, ResetPasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<MainMenuPage, MainMenuPageViewModel>();
            containerRegistry.RegisterForNavigation<SettingsPage, SettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<AboutPage, AboutPageViewModel>();
            containerRegistry.RegisterForNavigation<AccountSettingsPage, AccountSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<ChangePasswordPage, ChangePasswordPageViewModel>();
            containerRegistry.RegisterForNavigation<LanguageSelectPage, LanguageSelectPageViewModel>();
            containerRegistry.RegisterForNavigation<LogPage, LogPageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceDiscoveryPage, DeviceDiscoveryPageViewModel>();
            containerRegistry.RegisterForNavigation<BluetoothPairingPINPage, BluetoothPairingPINPageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceSecurityPage, DeviceSecurityPageViewModel>();
            containerRegistry.RegisterForNavigation<JobsiteSelectionPage, JobsiteSelectionPageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceConfigurationListPage, DeviceConfigurationListPageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceConfigurationPage, DeviceConfigurationPageViewModel>();
            // The FDP configuration page is bound to the same view model type as
            // DeviceConfigurationPage, so both pages share one set of configuration logic.
            containerRegistry.RegisterForNavigation<DeviceConfigurationFDPPage, DeviceConfigurationPageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceControlsPage, DeviceControlsPageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceDimmerLevelPage, DeviceDimmerLevelPageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceTestModePage, DeviceTestModePageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceFirmwareVersionPage, DeviceFirmwareVersionPageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceUpdateFirmwarePage, DeviceUpdateFirmwarePageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceChangeJobsitePage, DeviceChangeJobsitePageViewModel>();
            containerRegistry.RegisterForNavigation<AdvancedSettingsPage, AdvancedSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<UPCSettingsPage, UPCSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<ZeroCrossCalibrationPage, ZeroCrossCalibrationPageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceNewProfilePage, DeviceNewProfilePageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceUploadProfilePage, DeviceUploadProfilePageViewModel>();
            containerRegistry.RegisterForNavigation<DeviceProfilePage, DeviceProfilePageViewModel>();
            containerRegistry.RegisterForNavigation<ProfileSettingsPage, ProfileSettingsPageViewModel>();
            // As with the configuration pages, the FDP variant of the profile settings page reuses
            // ProfileSettingsPageViewModel.
            containerRegistry.RegisterForNavigation<ProfileSettingsPageFDP, ProfileSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<NewProfilePage, NewProfilePageViewModel>();
            containerRegistry.RegisterForNavigation<JobsitesPage, JobsitesPageViewModel>();
            containerRegistry.RegisterForNavigation<NewJobsitePage, NewJobsitePageViewModel>();
            containerRegistry.RegisterForNavigation<JobsiteSettingsPage, JobsiteSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<HighModePropertyPage, HighModePropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<HighModePropertyPageFDP, HighModePropertyPageFDPViewModel>();
            containerRegistry.RegisterForNavigation<LowModePropertyPage, LowModePropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<LowModePropertyPageFDP, LowModePropertyPageFDPViewModel>();
            containerRegistry.RegisterForNavigation<TimeDelayPropertyPage, TimeDelayPropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<TimeDelayDALIPropertyPage, TimeDelayDALIPropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<TimeDelay10VPropertyPage, TimeDelay10VPropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<CutOffPropertyPage, CutOffPropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<SensitivityPropertyPage, SensitivityPropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<HoldOffPropertyPage, HoldOffPropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<RampUpPropertyPage, RampUpPropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<FadeDownPropertyPage, FadeDownPropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<PhotoCellPropertyPage, PhotoCellPropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<FadeTimePropertyPage, FadeTimePropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<FadeRatePropertyPage, FadeRatePropertyPageViewModel>();
            containerRegistry.RegisterForNavigation<OccupiedTargetPage, OccupiedTargetPageViewModel>();
            containerRegistry.RegisterForNavigation<OccupiedTimeDelayPage, OccupiedTimeDelayPageViewModel>();
            containerRegistry.RegisterForNavigation<UnoccupiedTargetPage, UnoccupiedTargetPageViewModel>();
            containerRegistry.RegisterForNavigation<UnoccupiedCutOffPage, UnoccupiedCutOffPageViewModel>();

            // One logger object goes to all three service builders, so BLE, sensor and boot-loader
            // messages reach the same LogPageLogger.
            var logger = new LogPageLogger();
            // This BLE service is built once and handed to both builders below, so the sensor and
            // boot-loader services work through the same instance that is also registered on its
            // own.
            var bleService = BLEServiceBuilder.Create().WithLogger(logger).Build();
            containerRegistry.RegisterInstance(bleService);
            // The registration type is inferred from what Build returns, so view models must ask
            // for that exact type to receive this instance.
            containerRegistry.RegisterInstance(SensorServiceBuilder.Create().WithLogger(logger).WithBLEService(bleService).Build());
            containerRegistry.RegisterInstance(BootLoaderServiceBuilder.Create().WithLogger(logger).WithBLEService(bleService).Build());
            // The cloud's address is a setting of the phone it runs on.
            containerRegistry.RegisterInstance<IAppManager>(new AppManager
            {
                API = new CloudConsumer(Environment.GetEnvironmentVariable("GARRIVAN_CLOUD_URL")),
                Settings = CrossSettings.Current
            });
            // These four are created by the container on first resolve and then reused for every
            // later request.
            containerRegistry.RegisterSingleton<IPopupService, PopupService>();
            containerRegistry.RegisterSingleton<ITranslateManager, TranslateManager>();
            containerRegistry.RegisterSingleton<IProfileService, ProfileService>();
            containerRegistry.RegisterSingleton<IJobsiteService, JobsiteService>();
        }

        /// <summary>
        /// check if can login with remembered user
        /// </summary>
        private async Task<INavigationResult> AttemptAutoLogin()
        {
            // Resolves the AppManager instance registered in RegisterTypes, whose settings come
            // from CrossSettings.Current.
            var userManager = Container.Resolve<IAppManager>();
            // Stays null when no email was remembered.
            LoginResult loginResult = null;
            // try login if saved details available
            if (!string.IsNullOrWhiteSpace(userManager.RememberedEmail))
                loginResult = await userManager.AutoLogin();
            // loginResult stays null when no email was remembered, and a null or failed result
            // goes to LoginPage.
            if (loginResult?.IsSuccess == true)
                return await NavigationService.NavigateAsync("/NavigationPage/MainMenuPage");
            // The leading slash makes the URI absolute, so the navigation stack is replaced and
            // the chosen page becomes the root. The user cannot go back past it, whether they land
            // here or on MainMenuPage.
            return await NavigationService.NavigateAsync("/NavigationPage/LoginPage");
        }



    }
}
