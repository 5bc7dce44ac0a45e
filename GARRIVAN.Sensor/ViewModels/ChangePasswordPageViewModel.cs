/*
 * Lets the user enter a new password twice, checks both entries whenever either field loses focus,
 * and allows the update only when the password passes ValidationHelper and the two entries match.
 * Update sends the password to the app manager and reports the result in an alert. On success,
 * confirming the alert leads back to the previous page. On failure the page stays open and the
 * message is also stored in Alert. IsActivity marks the request as running, and the navigation
 * callbacks do nothing.
 */
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Microsoft.Extensions.Logging;
using GARRIVAN.Sensor.API.Manager;
using System;
using GARRIVAN.Sensor.Helpers;

namespace GARRIVAN.Sensor.ViewModels
{
    public class ChangePasswordPageViewModel : BaseViewModel, INavigationAware
    {
        private string password;
        private string retypePassword;
        private bool isPasswordInvalid;
        private bool isRetypePasswordInvalid;
        private string alert;
        private bool canUpdate;
        /// <summary>
        /// Supplied by the constructor; only Update uses it.
        /// </summary>
        private IAppManager AppManager { get; set; }

        /// <summary>
        /// The user's password
        /// </summary>
        public string Password
        {
            get { return password; }
            set { SetProperty(ref password, value); }
        }
        /// <summary>
        /// The user's password entered again
        /// </summary>
        public string RetypePassword
        {
            get { return retypePassword; }
            set { SetProperty(ref retypePassword, value); }
        }

        /// <summary>
        /// Is the password invalid
        /// </summary>
        public bool IsPasswordInvalid
        {
            get { return isPasswordInvalid; }
            set { SetProperty(ref isPasswordInvalid, value); }
        }

        /// <summary>
        /// Is the retype password invalid
        /// </summary>
        public bool IsRetypePasswordInvalid
        {
            get { return isRetypePasswordInvalid; }
            set { SetProperty(ref isRetypePasswordInvalid, value); }
        }

        /// <summary>
        /// Holds the message of the last failed update; nothing else on this page sets it.
        /// </summary>
        public string Alert
        {
            get { return alert; }
            set { SetProperty(ref alert, value); }
        }

        /// <summary>
        /// Starts false and is only recalculated by ValidateAll, so it stays false until one of the
        /// two fields has lost focus at least once.
        /// </summary>
        public bool CanUpdate
        {
            get { return canUpdate; }
            set { SetProperty(ref canUpdate, value); }
        }

        public ICommand CancelCommand => new Command(async () => await Cancel());
        public ICommand UpdateCommand => new Command(async () => await Update());
        public ICommand PasswordInfoCommand => new Command(async () => await ShowPasswordInfo());
        public ICommand PasswordUnfocusedCommand => new Command(ValidatePassword);
        public ICommand RetypePasswordUnfocusedCommand => new Command(ValidateRetypePassword);

        public ChangePasswordPageViewModel(IAppManager appManager, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {
            AppManager = appManager;
        }

        /// <summary>
        /// Cancel all changes and go back
        /// </summary>
        /// <returns></returns>
        private async Task Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Update password and go back
        /// </summary>
        /// <returns></returns>
        private async Task Update()
        {
            IsActivity = true;

            // The entered Password is sent as it is; RetypePassword only affects CanUpdate.
            UpdateResult response = await AppManager.Update(Password);

            if (response.IsSuccess)
            {
                // The success alert's callback reuses Cancel, so confirming it navigates back.
                await PopupService.ShowAlertAsync(new Alert
                {
                    Title = TranslateManager.Translate("Success"),
                    Message = TranslateManager.Translate("ChangePasswordSuccess"),
                    CancelText = TranslateManager.Translate("Confirm"),
                    CancelCallback = async () => await Cancel()
                });
            }
            else
            {
                await PopupService.ShowAlertAsync(new Alert
                {
                    Title = TranslateManager.Translate("Error"),
                    Message = response.Message,
                    CancelText = TranslateManager.Translate("Confirm")
                });

                // Keeps the error text available to the page after the popup has closed.
                Alert = response.Message;
            }

            // Lowered on both paths, but only after the alert call has completed.
            IsActivity = false;
        }

        private async Task ShowPasswordInfo()
        {
            await PopupService.ShowAlertAsync(new Alert
            {
                Title = TranslateManager.Translate("Password"),
                Message = TranslateManager.Translate("PasswordDocumentation"),
                CancelText = TranslateManager.Translate("Done")
            });
        }

        private void ValidatePassword() 
        {
            // Both unfocus handlers run the same checks, so leaving either field refreshes both
            // flags; for example Password "abc123" with RetypePassword "abc124" sets
            // IsRetypePasswordInvalid, which makes CanUpdate false.
            IsPasswordInvalid = !ValidationHelper.IsValidPassword(Password);
            // A plain string comparison: two null fields count as matching, so this check alone
            // does not reject empty input.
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
            // Update is allowed only when neither flag is set.
            CanUpdate = IsPasswordInvalid == false && IsRetypePasswordInvalid == false;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }
    }
}
