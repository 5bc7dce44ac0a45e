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

// Every XAML file is compiled at build time, also those whose class carries no attribute.
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace GARRIVAN.Sensor
{
    public partial class App : PrismApplication
    {
        public App()
        {
            
        }
        public App(IPlatformInitializer platformInitializer)
            : base(platformInitializer)
        {

        }

        protected override async void OnInitialized()
        {
            // Load the merged styles and colours first, because pages created during navigation
            // look these resources up.
            InitializeComponent();

            var language = LanguageName.English;
            Enum.TryParse(await SecureStorage.GetAsync("Language"), out language);

            // Set the culture before AttemptAutoLogin so the first page shown already uses the
            // saved language.
            CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo(language.ToDescription());
            AppResources.Culture = CrossMultilingual.Current.CurrentCultureInfo;


            await AttemptAutoLogin();

            // start tracking version of app
            VersionTracking.Track();

        }

        /// <summary>
        /// check if can login with remembered user
        /// </summary>
        private async Task<INavigationResult> AttemptAutoLogin()
        {
            var UserManager = Container.Resolve<IAppManager>();
            LoginResult loginResult = null;
            // try login if saved details available
            if (!string.IsNullOrWhiteSpace(UserManager.RememberedEmail))
                loginResult = await UserManager.AutoLogin();
            // loginResult stays null when no email was remembered, and a null or failed result
            // goes to LoginPage.
            if (loginResult?.IsSuccess == true)
                return await NavigationService.NavigateAsync("/NavigationPage/MainMenuPage");
            return await NavigationService.NavigateAsync("/NavigationPage/LoginPage");
        }



    }
}
