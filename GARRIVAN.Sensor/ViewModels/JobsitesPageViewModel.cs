/*
 * Lists the saved jobsites and lets the user open, create or delete them. OnNavigatedTo reloads
 * the whole list from the jobsite service on every arrival, including returns from the settings or
 * new-jobsite page. Deleting works as a mode switch. While it is off, RemoveJobsiteCommand simply
 * opens the jobsite's settings, like a click. While it is on, the command asks for confirmation,
 * deletes through the service and only then removes the item from the local list.
 */
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{    
    public class JobsitesPageViewModel : BaseViewModel, INavigationAware
    {
        readonly INavigationService navigationService;
        readonly IJobsiteService jobsiteService;

        ObservableCollection<Jobsite> jobsites;
        /// <summary>
        /// Mode flag flipped by DeleteDoneCommand. RemoveJobsite branches on it, and DeleteJobsite
        /// turns it off when the list becomes empty.
        /// </summary>
        bool deleting;


        public ObservableCollection<Jobsite> Jobsites
        {
            get => jobsites;
            set => SetProperty(ref jobsites, value);
        }

        public bool Deleting
        {
            get => deleting;
            set => SetProperty(ref deleting, value);
        }

        public ICommand DeleteDoneCommand => new Command(DeleteDoneTapped);

        public ICommand CreateNewCommand => new Command(async () => await CreateNewTapped());

        public ICommand RemoveJobsiteCommand => new Command<Jobsite>(async (Jobsite jobsite) => await RemoveJobsite(jobsite));

        public ICommand JobsiteClickedCommand => new Command<Jobsite>(async (Jobsite jobsite) => await JobsiteClicked(jobsite));

        public JobsitesPageViewModel(INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager,
            IJobsiteService jobsiteService) 
            : base(navigationService, popupService, translateManager)
        {
            this.navigationService = navigationService;
            this.jobsiteService = jobsiteService;

            // Starts empty, so Jobsites is not null before OnNavigatedTo has loaded any data.
            Jobsites = new ObservableCollection<Jobsite>();
        }

        void DeleteDoneTapped()
        {
            Deleting = !Deleting;
        }

        async Task CreateNewTapped()
        {
            // Uses the base class's NavigationService property. The page name comes from nameof,
            // so it follows a rename of the view class.
            await NavigationService.NavigateAsync(nameof(Views.Pages.NewJobsitePage));
        }

        async Task JobsiteClicked(Jobsite jobsite)
        {
            // The key "Jobsite" must match the key that JobsiteSettingsPageViewModel.OnNavigatedTo
            // reads.
            var navigationParams = new NavigationParameters();
            navigationParams.Add("Jobsite", jobsite);

            await NavigationService.NavigateAsync(nameof(Views.Pages.JobsiteSettingsPage), navigationParams);
        }

        async Task RemoveJobsite(Jobsite jobsite)
        {
            // Outside delete mode, the command opens the jobsite's settings page and returns
            // without asking anything.
            if (!Deleting)
            {
                await JobsiteClicked(jobsite);
                return;
            }

            try
            {
                // The delete itself runs only from the alert's accept callback.
                await PopupService.ShowAlertAsync(new Alert
                {
                    Title = TranslateManager.Translate("DeleteJobsite"),
                    Message = TranslateManager.Translate("ConfirmDeleteJobsiteQuestion"),
                    AcceptText = TranslateManager.Translate("Delete"),
                    CancelText = TranslateManager.Translate("Cancel"),
                    AcceptCallback = async() =>
                    {
                        await DeleteJobsite(jobsite);
                    }
                });
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        async Task DeleteJobsite(Jobsite jobsite)
        {
            try
            {
                // The service delete comes first. If it throws, the catch skips the local removal,
                // so the item stays in the list.
                await jobsiteService.DeleteJobsiteAsync(jobsite.Id);

                Jobsites.Remove(jobsite);
                // When the last item goes, delete mode is switched off. For example, removing the
                // only jobsite leaves Count at 0 and Deleting false. The collection is also
                // replaced with a new empty one, which raises a change for Jobsites.
                if(Jobsites.Count() == 0)
                {
                    Jobsites = new ObservableCollection<Jobsite>();
                    Deleting = false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            
        }

        /// <summary>
        /// Declared async void, so the caller cannot await it and the list fills in after
        /// navigation has returned. A null result leaves the current list as it was.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            IEnumerable<Jobsite> jobsites = await jobsiteService.GetAllJobsitesAsync();
            if (jobsites == null)
                return;

            // Replacing the collection instead of clearing and refilling it gives one property
            // change for the whole list.
            Jobsites = new ObservableCollection<Jobsite>(jobsites.ToList());
        }
    }
}
