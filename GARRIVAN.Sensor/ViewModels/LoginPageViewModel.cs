/*
 * Runs the login form. The email is checked when EmailUnfocusedCommand runs and the password on
 * every change, and both checks feed CanLogin. Login passes the email, password and remember-me
 * choice to the app manager, puts the result's message into Alert and, on success, replaces this
 * page with the main menu. On arrival, a remembered email triggers an automatic login with the
 * password read from secure storage.
 */
using GARRIVAN.Sensor.API.Manager;
using GARRIVAN.Sensor.Helpers;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class LoginPageViewModel : BaseViewModel, INavigationAware
    {
        string email;
        string password;
        bool rememberMe;
        /// <summary>
        /// Starts false, so an untouched email counts as valid until EmailUnfocusedCommand runs.
        /// </summary>
        bool isEmailInvalid;
        /// <summary>
        /// Also starts false. For example, typing the password "a" before the email is ever checked
        /// already gives CanLogin true.
        /// </summary>
        bool isPasswordEmpty;
        string alert;

        bool canLogin;

        IAppManager AppManager { get; set; }

        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        public string Password
        {
            get => password;
            set 
            { 
                SetProperty(ref password, value);
                // Runs after the value is stored, so ValidatePassword reads the new password. This
                // also happens when OnNavigatedTo restores a saved password.
                ValidatePassword();
            }
        }

        public bool RememberMe
        {
            get => rememberMe;
            set => SetProperty(ref rememberMe, value); 
        }

        public bool IsEmailInvalid
        {
            get => isEmailInvalid;
            set => SetProperty(ref isEmailInvalid, value);
        }

        public bool IsPasswordEmpty
        {
            get => isPasswordEmpty;
            set => SetProperty(ref isPasswordEmpty, value);
        }

        public string Alert
        {
            get => alert;
            set => SetProperty(ref alert, value);
        }


        public bool CanLogin
        {
            get => canLogin;
            set => SetProperty(ref canLogin, value);
        }

        public ICommand EmailUnfocusedCommand => new Command(ValidateEmail);

        public ICommand LoginCommand => new Command(async () => await Login());

        public ICommand RememberMeCommand => new Command(ChangeRememberMe);

        public ICommand NavigateToRegistrationCommand => new Command(async () => await NavigateToRegistration());

        public ICommand PasswordInfoCommand => new Command(async () => await ShowPasswordInfo());

        public ICommand NavigateToForgotPasswordCommand => new Command(async () => await NavigateToForgotPassword());

        public LoginPageViewModel(IAppManager appManager, INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager)
            : base(navigationService, popupService, translateManager)
        {
            AppManager = appManager;
        }

        void ChangeRememberMe()
        {
            RememberMe = !RememberMe;
        }

        async Task NavigateToRegistration()
        {
            // IsActivity comes from the base class. It is raised for the navigation and cleared
            // once the await returns.
            IsActivity = true;
            await NavigationService.NavigateAsync(nameof(Views.Pages.RegistrationPage));
            IsActivity = false;
        }

        async Task NavigateToForgotPassword()
        {
            IsActivity = true;
            await NavigationService.NavigateAsync(nameof(Views.Pages.ForgotPasswordPage));
            IsActivity = false;
        }

        async Task Login()
        {
            IsActivity = true;

            var result = await AppManager.Login(Email, Password, RememberMe);
            // Alert takes the message on both success and failure.
            Alert = result.Message;
            if(result.IsSuccess)
            {
                // In Prism, the relative "../MainMenuPage" URI removes the login page while it
                // pushes the main menu.
                await NavigationService.NavigateAsync("../MainMenuPage");
            }

            IsActivity = false;
        }

        async Task ShowPasswordInfo()
        {
            await PopupService.ShowAlertAsync(new Alert
            {
                Title = TranslateManager.Translate("Password"),
                Message = TranslateManager.Translate("PasswordDocumentation"),
                CancelText = TranslateManager.Translate("Done")
            });
        }

        void ValidateEmail()
        {
            // An email that IsValidEmail rejects sets the flag, and ValidateAll then forces
            // CanLogin to false.
            IsEmailInvalid = !ValidationHelper.IsValidEmail(Email);
            ValidateAll();
        }

        void ValidatePassword()
        {
            IsPasswordEmpty = string.IsNullOrEmpty(Password);
            ValidateAll();
        }

        void ValidateAll()
        {
            // True only when neither flag is set. For example, a valid email with the password "x"
            // gives true.
            CanLogin = !IsEmailInvalid && !IsPasswordEmpty;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it. The automatic login sets RememberMe
        /// to true, and that value is passed on to AppManager.Login.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (!String.IsNullOrWhiteSpace(AppManager.RememberedEmail))
            {
                Email = AppManager.RememberedEmail;
                // GetAsync returns null when nothing is stored under the key. The Password setter
                // then marks the password empty and CanLogin false, but Login below is still
                // called.
                Password = await SecureStorage.GetAsync("Password");
                RememberMe = true;
                await Login();
            }
        }
    }
}
