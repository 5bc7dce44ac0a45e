/*
 * Loads the signed-in user's account details through AppManager when the page is shown, lets the
 * user edit them, and sends them back on Update. Populate fills the five fields and then runs the
 * four validators. The unfocus commands rerun one validator each. Every validator sets its own
 * invalid flag and then calls ValidateAll, so CanUpdate always reflects all four flags together.
 * Update sends the current values and shows the returned message in Alert. The remaining commands
 * only toggle PreferEmail or navigate.
 */
using System;
using System.Threading.Tasks;

using System.Windows.Input;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.ViewModels.Base;
using GARRIVAN.Sensor.API.Manager;
using GARRIVAN.Sensor.Helpers;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.BLE.Enum;
using System.Timers;

namespace GARRIVAN.Sensor.ViewModels
{
    /// <summary>
    /// Loads and edits the user's account fields. Update is enabled only when all four field checks
    /// pass.
    /// </summary>
    public class AccountSettingsPageViewModel : BaseViewModel, INavigationAware
    {

        #region properties

        /// <summary>
        /// Set once in the constructor and used both to read the user's details in Populate and to
        /// save them in Update.
        /// </summary>
        private IAppManager AppManager { get; set; }
        private string email;
        public string Email
        {
            get { return email; }
            set { SetProperty(ref email, value); }
        }

        private string firstName;
        public string FirstName
        {
            get { return firstName; }
            set { SetProperty(ref firstName, value); }
        }

        private string lastName;
        public string LastName
        {
            get { return lastName; }
            set { SetProperty(ref lastName, value); }
        }

        private string phoneNumber;
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { SetProperty(ref phoneNumber, value); }
        }

        private bool preferEmail;
        public bool PreferEmail
        {
            get { return preferEmail; }
            set { SetProperty(ref preferEmail, value); }
        }

        private bool isEmailInvalid;
        public bool IsEmailInvalid
        {
            get { return isEmailInvalid; }
            set { SetProperty(ref isEmailInvalid, value); }
        }

        private bool isFirstNameInvalid;
        public bool IsFirstNameInvalid
        {
            get { return isFirstNameInvalid; }
            set { SetProperty(ref isFirstNameInvalid, value); }
        }

        private bool isPhoneNumberInvalid;
        public bool IsPhoneNumberInvalid
        {
            get { return isPhoneNumberInvalid; }
            set { SetProperty(ref isPhoneNumberInvalid, value); }
        }

        private bool isLastNameInvalid;
        public bool IsLastNameInvalid
        {
            get { return isLastNameInvalid; }
            set { SetProperty(ref isLastNameInvalid, value); }
        }

        /// <summary>
        /// Holds the Message from the most recent GetUserInfo or Update result, and is overwritten
        /// by whichever call finished last.
        /// </summary>
        private string alert;
        public string Alert
        {
            get { return alert; }
            set { SetProperty(ref alert, value); }
        }

        /// <summary>
        /// Recomputed by ValidateAll after every single-field check. UpdateCommand has no
        /// canExecute, so CanUpdate can gate Update only through what the page binds to it.
        /// </summary>
        private bool canUpdate;
        public bool CanUpdate
        {
            get { return canUpdate; }
            set { SetProperty(ref canUpdate, value); }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each get returns a new Command instance.
        /// </summary>
        public ICommand CancelCommand => new Command(async () => await Cancel());
        public ICommand UpdateCommand => new Command(async () => await Update());
        public ICommand EmailUnfocusedCommand => new Command(ValidateEmail);
        public ICommand FirstNameUnfocusedCommand => new Command(ValidateFirstName);
        public ICommand LastNameUnfocusedCommand => new Command(ValidateLastName);
        public ICommand PhoneNumberUnfocusedCommand => new Command(ValidatePhoneNumber);
        public ICommand NavigateToChangePasswordCommand => new Command(async () => await NavigateToChangePassword());
        /// <summary>
        /// Flips the current value instead of setting one, so two taps in a row leave PreferEmail
        /// where it started.
        /// </summary>
        public ICommand PreferEmailCommand => new Command(ChangePreferEmail);
        #endregion

        #region constructors
        public AccountSettingsPageViewModel(IAppManager appManager, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {
            AppManager = appManager;

        }

        private async Task NavigateToChangePassword()
        {
            // The page name is resolved by Prism navigation and pushes the change-password page on
            // top of this one.
            await NavigationService.NavigateAsync("ChangePasswordPage");
        }

        private async Task Cancel()
        {
            await NavigationService.GoBackAsync();
        }

        private async Task Update()
        {
            // IsActivity stays true if AppManager.Update throws, because the reset below it is not
            // reached.
            IsActivity = true;
            // The values are sent as they stand, and no validator is rerun here, so the call
            // depends on CanUpdate having kept the user from submitting invalid fields.
            var result = await AppManager.Update(Email, FirstName, LastName, PhoneNumber, PreferEmail);
            Alert = result.Message;
            IsActivity = false;
        }

        private async Task Populate()
        {
            IsActivity = true;
            // The field assignments below read properties of result directly, so they depend on
            // GetUserInfo returning an object.
            var result = await AppManager.GetUserInfo();
            Email = result.Email;
            FirstName = result.FirstName;
            LastName = result.LastName;
            PhoneNumber = result.PhoneNumber;
            PreferEmail = result.PreferEmail;
            Alert = result.Message;
            // All fields are validated after loading so CanUpdate matches the loaded data before
            // the user edits anything.
            ValidateEmail();
            ValidateFirstName();
            ValidateLastName();
            ValidatePhoneNumber();
            IsActivity = false;
        }

        private void ChangePreferEmail()
        {
            PreferEmail = !PreferEmail;
        }

        private void ValidateEmail()
        {
            // Each validator sets only its own flag and then recomputes CanUpdate from all four
            // flags.
            IsEmailInvalid = !ValidationHelper.IsValidEmail(Email);
            ValidateAll();
        }

        private void ValidateFirstName()
        {
            // Null, empty and whitespace-only names count as invalid.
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
            // A failing phone check makes CanUpdate false even when the other three fields pass.
            IsPhoneNumberInvalid = !ValidationHelper.IsValidPhone(PhoneNumber);
            ValidateAll();
        }

        /// <summary>
        /// Uses the current invalid flags. Flags for fields not yet checked are still false, so
        /// they count as valid here.
        /// </summary>
        private void ValidateAll()
        {
            // For example, with only IsPhoneNumberInvalid true, the expression is true && true &&
            // true && false, so CanUpdate becomes false. Correcting the phone and leaving the
            // field sets it back to true.
            CanUpdate = !IsEmailInvalid && !IsFirstNameInvalid && !IsLastNameInvalid && !IsPhoneNumberInvalid;
        }

       

        #endregion

        #region Interfaces
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Populate is not awaited. Any exception from it is not seen here.
            Populate().ConfigureAwait(false);
        }
       

        #endregion
    }
}
