/*
 * Collects sign-up details (email, a password typed twice, first and last name, phone) and submits
 * them through AppManager.Register. Each entry has an unfocus command that sets that field's
 * invalid flag and then calls ValidateAll, which folds all six flags into CanRegister. Register
 * shows a busy state, puts the returned message in Alert and, on success, returns to the previous
 * page. Password help is shown as a translated alert, and Cancel simply navigates back.
 */
using GARRIVAN.Sensor.API.Manager;
using GARRIVAN.Sensor.Helpers;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class RegistrationPageViewModel : BaseViewModel, INavigationAware
    {
        private IAppManager AppManager { get; set; }

        private string email;
        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        private string password;
        public string Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        private string retypePassword;
        public string RetypePassword
        {
            get => retypePassword;
            set => SetProperty(ref retypePassword, value);
        }

        private string firstName;
        public string FirstName
        {
            get => firstName;
            set => SetProperty(ref firstName, value);
        }

        private string lastName;
        public string LastName
        {
            get => lastName;
            set => SetProperty(ref lastName, value);
        }

        private string phoneNumber;
        public string PhoneNumber
        {
            get => phoneNumber;
            set => SetProperty(ref phoneNumber, value);
        }

        /// <summary>
        /// Each invalid flag is set only by its field's unfocus handler; until that runs it keeps
        /// its default false.
        /// </summary>
        private bool isEmailInvalid;
        public bool IsEmailInvalid
        {
            get => isEmailInvalid;
            set => SetProperty(ref isEmailInvalid, value);
        }

        private bool isPasswordInvalid;
        public bool IsPasswordInvalid
        {
            get => isPasswordInvalid;
            set => SetProperty(ref isPasswordInvalid, value);
        }

        private bool isRetypePasswordInvalid;
        public bool IsRetypePasswordInvalid
        {
            get => isRetypePasswordInvalid;
            set => SetProperty(ref isRetypePasswordInvalid, value);
        }

        private bool isFirstNameInvalid;
        public bool IsFirstNameInvalid
        {
            get => isFirstNameInvalid;
            set => SetProperty(ref isFirstNameInvalid, value);
        }

        private bool isPhoneNumberInvalid;
        public bool IsPhoneNumberInvalid
        {
            get => isPhoneNumberInvalid;
            set => SetProperty(ref isPhoneNumberInvalid, value);
        }

        private bool isLastNameInvalid;
        public bool IsLastNameInvalid
        {
            get => isLastNameInvalid;
            set => SetProperty(ref isLastNameInvalid, value);
        }

        private string alert;
        public string Alert
        {
            get => alert;
            set => SetProperty(ref alert, value);
        }

        /// <summary>
        /// Recomputed by ValidateAll after every unfocus check, and false until the first check
        /// runs.
        /// </summary>
        private bool canRegister;
        public bool CanRegister
        {
            get => canRegister;
            set => SetProperty(ref canRegister, value);
        }

        public ICommand CancelCommand => new Command(async () => await Cancel());
        public ICommand RegisterCommand => new Command(async () => await Register());
        /// <summary>
        /// Each unfocus command checks one field, so validation happens as the user leaves an entry
        /// rather than on every keystroke.
        /// </summary>
        public ICommand EmailUnfocusedCommand => new Command(ValidateEmail);
        public ICommand PasswordUnfocusedCommand => new Command(ValidatePassword);
        public ICommand RetypePasswordUnfocusedCommand => new Command(ValidateRetypePassword);
        public ICommand FirstNameUnfocusedCommand => new Command(ValidateFirstName);
        public ICommand LastNameUnfocusedCommand => new Command(ValidateLastName);
        public ICommand PhoneNumberUnfocusedCommand => new Command(ValidatePhoneNumber);
        public ICommand PasswordInfoCommand => new Command(async () => await ShowPasswordInfo());

        public RegistrationPageViewModel(IAppManager appManager, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager)
            : base(navigationService, popupService, translateManager)
        {
            AppManager = appManager;
        }

        private async Task Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// IsActivity brackets the server call for the busy state; the entered values are sent as
        /// they stand, whatever CanRegister currently says.
        /// </summary>
        private async Task Register()
        {
            IsActivity = true;
            RegistrationResult registrationResult = await AppManager.Register(Email, Password, FirstName, LastName, PhoneNumber);
            // The returned message is shown whether registration succeeded or not.
            Alert = registrationResult.Message;
            if (registrationResult.IsSuccess)
            {
                // On success the page is popped through Cancel, and IsActivity is cleared after
                // that navigation.
                await Cancel();
            }

            IsActivity = false;
        }

        private async Task ShowPasswordInfo()
        {
            await PopupService.ShowAlertAsync(new Services.Alert
            {
                Title = TranslateManager.Translate("Password"),
                Message = TranslateManager.Translate("PasswordDocumentation"),
                CancelText = TranslateManager.Translate("Done")
            });
        }

        private void ValidateEmail()
        {
            IsEmailInvalid = !ValidationHelper.IsValidEmail(Email);
            ValidateAll();
        }

        /// <summary>
        /// Both password flags are recomputed here and in ValidateRetypePassword, so editing either
        /// entry re-checks the match: Password "abc" with RetypePassword still null counts as a
        /// mismatch.
        /// </summary>
        private void ValidatePassword()
        {
            IsPasswordInvalid = !ValidationHelper.IsValidPassword(Password);
            IsRetypePasswordInvalid = RetypePassword != Password;
            ValidateAll();
        }

        private void ValidateRetypePassword()
        {
            IsPasswordInvalid = !ValidationHelper.IsValidPassword(Password);
            IsRetypePasswordInvalid = RetypePassword != Password;
            ValidateAll();
        }

        private void ValidateFirstName()
        {
            // Null, empty or whitespace-only names count as invalid; no other format is checked.
            IsFirstNameInvalid = string.IsNullOrWhiteSpace(FirstName);
            ValidateAll();
        }

        private void ValidateLastName()
        {
            IsLastNameInvalid = string.IsNullOrWhiteSpace(LastName);
            ValidateAll();
        }

        private void ValidatePhoneNumber()
        {
            IsPhoneNumberInvalid = !ValidationHelper.IsValidPhone(PhoneNumber);
            ValidateAll();
        }

        /// <summary>
        /// Combines the six flags; a field that has never lost focus still has its flag false and
        /// so counts as valid here.
        /// </summary>
        private void ValidateAll()
        {
            CanRegister = !IsEmailInvalid && !IsPasswordInvalid && !IsRetypePasswordInvalid
                            && !IsFirstNameInvalid && !IsLastNameInvalid && !IsPhoneNumberInvalid;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }
    }
}
