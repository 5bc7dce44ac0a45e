/*
 * Backs a form that creates a jobsite from a name and a password. The JobsiteText setter marks the
 * name valid or not as the user types, and SubmitTapped checks both fields again, including
 * whether the name is already taken among the jobsites the service returns. Only when both checks
 * pass does it add the new Jobsite and go back. Cancel goes back without saving.
 */
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class NewJobsitePageViewModel : BaseViewModel
    {
        INavigationService navigationService;
        private IJobsiteService jobsiteService;

        private string jobsiteText;
        public string JobsiteText
        {
            get => jobsiteText;
            set
            {
                // Make sure strings are NOT null or empty.
                IsJobsiteValid = !string.IsNullOrEmpty(value);
                // Validity is set before the value is stored, so an empty name is flagged at once;
                // a name of only spaces passes here but is rejected on submit.
                SetProperty(ref jobsiteText, value);
            }
        }

        private string passwordText;
        public string PasswordText
        {
            get => passwordText;
            set => SetProperty(ref passwordText, value);
        }

        /// <summary>
        /// This flag is the inverse of IsJobsiteValid: true means an error should be shown.
        /// </summary>
        private bool isPasswordInvalid;
        public bool IsPasswordInvalid
        {
            get => isPasswordInvalid;
            set => SetProperty(ref isPasswordInvalid, value);
        }

        private bool isJobsiteValid;
        public bool IsJobsiteValid
        {
            get => isJobsiteValid;
            set => SetProperty(ref isJobsiteValid, value);
        }

        public ICommand CancelCommand => new Command(async () => await CancelTapped());

        public ICommand SubmitCommand => new Command(async () => await SubmitTapped());

        public NewJobsitePageViewModel(INavigationService navigationService, 
                                       IPopupService popupService,
                                       ITranslateManager translateManager,
                                       IJobsiteService jobsiteService) : base(navigationService, popupService, translateManager)
        {
            this.navigationService = navigationService;
            this.jobsiteService = jobsiteService;
            // The name starts valid, so no error shows before the user has typed.
            IsJobsiteValid = true;
        }

        async Task SubmitTapped()
        {
            // Both flags are reset first so errors from an earlier submit don't stick.
            IsPasswordInvalid = false;
            IsJobsiteValid = true;
            
            // The || skips the service call for a blank name; Equals is exact and case-sensitive,
            // so "Site A" and "site a" both count as new.
            if (string.IsNullOrWhiteSpace(JobsiteText) || (await jobsiteService.GetAllJobsitesAsync()).Any(x => x.Name.Equals(JobsiteText)))
            {
                IsJobsiteValid = false;
            }

            if (string.IsNullOrWhiteSpace(PasswordText) ||
                !Regex.IsMatch(PasswordText, "^(?=.*[a-zA-Z])(?=.*\\d)(?=.*[$@$!%*#?&])[a-zA-Z\\d$@$!%*#?&]{8,}$"))
            {
                IsPasswordInvalid = true;
            }

            // Both checks run before this return, so the user sees both errors together.
            if (IsPasswordInvalid || !IsJobsiteValid)
            {
                return;
            }

            Jobsite newJobsite = new Jobsite
            {
                Name = JobsiteText,
                Password = PasswordText
            };

            await jobsiteService.AddJobsiteAsync(newJobsite);
            // The page closes only after the add has finished.
            await navigationService.GoBackAsync();
        }

        async Task CancelTapped()
        {
            await navigationService.GoBackAsync();
        }
    }
}
