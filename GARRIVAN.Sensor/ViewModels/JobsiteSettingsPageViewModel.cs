/*
 * Lets the user edit one jobsite that arrives through navigation. OnNavigatedTo takes the Jobsite
 * from the "Jobsite" parameter. ValidateCommand marks the page as changed and works out
 * IsJobsiteValid from the jobsite's name and password. Save hands that same Jobsite object to the
 * jobsite service and then navigates back. Cancel goes back at once when nothing has changed, and
 * otherwise asks for confirmation in a popup first.
 */
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Helpers;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class JobsiteSettingsPageViewModel : BaseViewModel, INavigationAware
    {
        readonly INavigationService navigationService;
        readonly IProfileService profileService;
        readonly IJobsiteService jobsiteService;
        readonly IPopupService popupService;
        readonly ITranslateManager translateManager;

        /// <summary>
        /// Set only from the navigation parameter. Validate and SaveTapped read the name and
        /// password straight from this object, and no separate copy is kept.
        /// </summary>
        Jobsite jobsite;
        string jobsiteText;
        /// <summary>
        /// Starts true, so the jobsite counts as valid until the first validation or text change
        /// sets it.
        /// </summary>
        bool isJobsiteValid = true;
        /// <summary>
        /// Set to true by Validate and never cleared here. CancelTapped reads it to decide whether
        /// to ask before leaving.
        /// </summary>
        bool hasChanges;

        public Jobsite Jobsite
        {
            get => jobsite;
            set => SetProperty(ref jobsite, value);
        }
                
        public string JobsiteText
        {
            get => jobsiteText;
            set 
            { 
                // Only null or empty text is invalid, so whitespace-only text passes here.
                // Validate uses IsNullOrWhiteSpace on the name instead. The validity flag is
                // raised before the text itself changes.
                IsJobsiteValid = !string.IsNullOrEmpty(value);
                SetProperty(ref jobsiteText, value); 
            }
        }

        public bool IsJobsiteValid
        {
            get => isJobsiteValid;
            set => SetProperty(ref isJobsiteValid, value);
        }

        public bool HasChanges
        {
            get => hasChanges;
            set => SetProperty(ref hasChanges, value);
        }

        /// <summary>
        /// The getter builds a new Command on each read rather than caching one.
        /// </summary>
        public ICommand CancelCommand => new Command(async () => await CancelTapped());

        public ICommand SaveCommand => new Command(async () => await SaveTapped());

        public ICommand ValidateCommand => new Command(Validate);

        public JobsiteSettingsPageViewModel(INavigationService navigationService, IProfileService profileService, IJobsiteService jobsiteService, IPopupService popupService,
            ITranslateManager translateManager)
            : base(navigationService, popupService, translateManager)
        {
            this.navigationService = navigationService;
            this.profileService = profileService;
            this.jobsiteService = jobsiteService;
            this.popupService = popupService;
            this.translateManager = translateManager;
        }

        /// <summary>
        /// Any call counts as a change, even when the values end up the same. The jobsite is valid
        /// only with a name that has a non-whitespace character and a password that
        /// IsValidPasswordIgnoreCase accepts. For example, the name "  " gives false whatever the
        /// password is.
        /// </summary>
        void Validate()
        {
            HasChanges = true;
            IsJobsiteValid = !string.IsNullOrWhiteSpace(Jobsite.Name) && ValidationHelper.IsValidPasswordIgnoreCase(Jobsite.Password);
        }

        /// <summary>
        /// Navigation back waits for the update to finish. If UpdateJobsiteAsync throws,
        /// GoBackAsync is not reached.
        /// </summary>
        async Task SaveTapped()
        {            
            await jobsiteService.UpdateJobsiteAsync(Jobsite);
            await navigationService.GoBackAsync();
        }

        async Task CancelTapped()
        {
            // With changes, leaving is left to the alert's accept callback. No cancel callback is
            // given, so declining runs nothing here.
            if (HasChanges)
            {
                try
                {
                    await popupService.ShowAlertAsync(new Alert
                    {
                        Title = translateManager.Translate("JobsiteChanged"),
                        Message = translateManager.Translate("ConfirmJobsiteChangeQuestion"),
                        AcceptText = translateManager.Translate("ConfirmYes"),
                        CancelText = translateManager.Translate("ConfirmNo"),
                        AcceptCallback = async () =>
                        {
                            await CancelChanges();
                        }
                    });
                }
                catch (Exception ex)
                {
                    // An error while showing the alert is only written to the console.
                    Console.WriteLine(ex);
                }
            }
            else
            {
                await navigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Only navigates back. Nothing here reverts edits already written into Jobsite.
        /// </summary>
        async Task CancelChanges()
        {
            await navigationService.GoBackAsync();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
           
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Needs both the key and a non-null value. Otherwise Jobsite keeps its previous value,
            // which is null on a new instance.
            if(parameters.ContainsKey("Jobsite") && parameters["Jobsite"] != null)
                Jobsite = parameters.GetValue<Jobsite>("Jobsite");
        }
    }
}
