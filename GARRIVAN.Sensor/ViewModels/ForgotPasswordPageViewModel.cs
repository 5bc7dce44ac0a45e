/*
 * Drives the forgot-password page. The user enters an email, which is validated when the field
 * loses focus, and a code request is sent through the app manager. On a successful request, or
 * when the user says they already have a code, the page flips its mode and navigates to
 * ResetPasswordPage, carrying the email. Busy state (IsActivity) and the navigation service come
 * from BaseViewModel.
 */
using System;
using GARRIVAN.Sensor.API.Manager;
using GARRIVAN.Sensor.Helpers;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class ForgotPasswordPageViewModel : BaseViewModel, INavigationAware, INavigatedAware
    {
        #region -------------- Fields ---------------

        private string email;
        private bool isEmailInvalid;
        private string alert;
        private bool isResetPasswordMode;
        private bool canConfirm;

        #endregion
        #region -------------- Properties ---------------

        public string Email { get => email; set => SetProperty(ref email, value); }

        public bool IsEmailInvalid { get => isEmailInvalid; set => SetProperty(ref isEmailInvalid, value); }

        public string Alert { get => alert; set => SetProperty(ref alert, value); }

        public bool IsResetPasswordMode { get => isResetPasswordMode; set => SetProperty(ref isResetPasswordMode, value); }

        public bool CanConfirm { get => canConfirm; set => SetProperty(ref canConfirm, value); }

        IAppManager AppManager { get; set; }

        #endregion
        #region --------------- Command Properties ---------------

        public System.Windows.Input.ICommand CancelCommand => new Command(async () => await Cancel());

        public System.Windows.Input.ICommand SendCodeCommand => new Command(async () => await SendCode());

        /// <summary>
        /// Validation runs only when the field loses focus, so IsEmailInvalid and CanConfirm are
        /// not updated while the user is typing.
        /// </summary>
        public System.Windows.Input.ICommand EmailUnfocusedCommand => new Command(ValidateEmail);

        public System.Windows.Input.ICommand AlreadyHaveCodeCommand => new Command(async () => await AlreadyHaveCode());

        #endregion
        #region ---------- Constructor -----------

        public ForgotPasswordPageViewModel(IAppManager appManager, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {
            AppManager = appManager;
        }

        #endregion

        #region -------------- Commands ---------------

        private async Task Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// IsActivity stays true across the request and, on success, across the whole navigation to
        /// the reset page, because AlreadyHaveCode is awaited before it is cleared. Alert takes the
        /// response message whether or not the request succeeded, and it is set only after that
        /// navigation returns.
        /// </summary>
        private async Task SendCode()
        {
            IsActivity = true;
            var response = await AppManager.ForgotPassword(Email);
            if (response.IsSuccess)
            {
                await AlreadyHaveCode();
            }
            Alert = response.Message;
            IsActivity = false;
        }

        private async Task AlreadyHaveCode()
        {
            // Without an email there is nothing to pass to the reset page, so the mode is left
            // unchanged and no navigation happens.
            if (string.IsNullOrEmpty(Email))
            {
                return;
            }

            // The mode is flipped rather than set, so a second call switches it back. CanConfirm
            // is cleared until validation runs again.
            IsResetPasswordMode = !IsResetPasswordMode;
            CanConfirm = false;
            var response = await NavigationService.NavigateAsync("ResetPasswordPage", new NavigationParameters
            {
                { "Email", Email }
            });
            // The navigation result is not checked further. Its exception, or null, is only
            // written to the console.
            Console.WriteLine(response.Exception);
        }

        #endregion
        #region ------------- Validation Methods --------------

        private void ValidateEmail()
        {
            // ValidationHelper decides what counts as a valid address, and CanConfirm is then
            // recomputed from the result.
            IsEmailInvalid = !ValidationHelper.IsValidEmail(Email);
            ValidateAll();
        }

        private void ValidateAll()
        {
            // Both branches give the same result: confirmation is allowed exactly when the email
            // is not marked invalid.
            if (!IsResetPasswordMode)
            {
                CanConfirm = !IsEmailInvalid;
            }
            else
            {
                CanConfirm = !IsEmailInvalid;
            }
        }

        #endregion
        #region ------------- Navigation ------------

        public void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {

        }

        #endregion
    }
}
