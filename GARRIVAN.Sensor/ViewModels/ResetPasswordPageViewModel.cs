/*
 * Completes a password reset for an address received through navigation, using a verification code
 * and a new password entered twice. Unfocus commands set per-field invalid flags, and ValidateAll
 * turns them into CanConfirm. ResetPassword sends the address, code and password to AppManager,
 * shows the returned message in Alert and goes back on success. Password rules are shown in a
 * translated alert.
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
using Xamarin.Forms.Internals;

namespace GARRIVAN.Sensor.ViewModels
{
    public class ResetPasswordPageViewModel : BaseViewModel, INavigationAware
    {
        /// <summary>
        /// Address the reset applies to; it is not bound to the view and is replaced only in
        /// OnNavigatedTo.
        /// </summary>
        private string Email = string.Empty;

        private IAppManager AppManager { get; set; }

        private string verificationCode;
        public string VerificationCode
        {
            get => verificationCode;
            set => SetProperty(ref verificationCode, value);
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

        private bool isVerificationCodeInvalid;
        public bool IsVerificationCodeInvalid
        {
            get => isVerificationCodeInvalid;
            set => SetProperty(ref isVerificationCodeInvalid, value);
        }

        private string alert;
        public string Alert
        {
            get => alert;
            set => SetProperty(ref alert, value);
        }

        private bool canConfirm;
        public bool CanConfirm
        {
            get => canConfirm;
            set => SetProperty(ref canConfirm, value);
        }

        /// <summary>
        /// Command is written with its full Xamarin.Forms name because this file imports
        /// Xamarin.Forms.Internals instead of Xamarin.Forms.
        /// </summary>
        public ICommand ResetPasswordCommand => new Xamarin.Forms.Command(async () => await ResetPassword());
        public ICommand PasswordUnfocusedCommand => new Xamarin.Forms.Command(ValidatePassword);
        public ICommand RetypePasswordUnfocusedCommand => new Xamarin.Forms.Command(ValidateRetypePassword);
        public ICommand VerificationCodeUnfocusedCommand => new Xamarin.Forms.Command(ValidateVerificationCode);
        public ICommand PasswordInfoCommand => new Xamarin.Forms.Command(async () => await ShowPasswordInfo());
        public ICommand CancelCommand => new Xamarin.Forms.Command(async () => await Cancel());

        public ResetPasswordPageViewModel(IAppManager appManager, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {
            AppManager = appManager;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // The key is the text nameof yields, "Email", so the calling page must pass the
            // address under that exact key.
            Email = parameters.GetValue<string>(nameof(Email));
        }

        private async Task Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        private async Task ResetPassword()
        {
            IsActivity = true;
            // Sends the stored address with the entered code and new password; IsActivity brackets
            // the call for the busy state.
            APIResult result = await AppManager.ResetPassword(Email, VerificationCode, Password);
            // The result message is displayed on both success and failure; only success pops the
            // page.
            Alert = result.Message;
            if (result.IsSuccess)
            {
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

        private void ValidateVerificationCode()
        {
            IsVerificationCodeInvalid = !ValidationHelper.IsValidVerificationCode(VerificationCode);
            ValidateAll();
        }

        private void ValidatePassword()
        {
            // Recomputes both password flags so that changing either entry re-checks the match
            // with the other.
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

        private void ValidateAll()
        {
            // Needs all three flags false; a field never left keeps its default false flag and
            // counts as valid.
            CanConfirm = !IsPasswordInvalid && !IsRetypePasswordInvalid && !IsVerificationCodeInvalid;
        }
    }
}
