/*
 * Lists the stored jobsites and returns the one the user taps to the previous page under the
 * "Jobsite" navigation key. It can also open NewJobsitePage so the user can create a jobsite. The
 * list is reloaded from the jobsite service on every arrival at the page, replacing the whole
 * collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class JobsiteSelectionPageViewModel : BaseViewModel, INavigationAware, INavigatedAware
    {
        #region ------ Commands ------
        public System.Windows.Input.ICommand CreateNewCommand => new Command(async () => await CreateNewTapped());
        public System.Windows.Input.ICommand JobsiteClickedCommand => new Command<Jobsite>(async(Jobsite jobsite) => await JobsiteClicked(jobsite));
        #endregion

        #region ------ Private Variables ------
        private IJobsiteService jobsiteService;
        private ObservableCollection<Jobsite> jobsites;
        #endregion Private Var

        #region ------ Public Properties ------
        public ObservableCollection<Jobsite> Jobsites { get => jobsites; set => SetProperty(ref jobsites, value); }
        #endregion Public Properties

        #region ------ Constructor ------
        public JobsiteSelectionPageViewModel(INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager, IJobsiteService jobsiteService) : base(navigationService, popupService, translateManager)
        {
            this.jobsiteService = jobsiteService;
            // Starts empty so the list has a collection to bind to before the first load finishes.
            Jobsites = new ObservableCollection<Jobsite>();
        }
        #endregion

        #region ------ Commands Functions ------
        private async Task CreateNewTapped()
        {
            await NavigationService.NavigateAsync("NewJobsitePage");
        }
        /// <summary>
        /// Goes back rather than forward, handing the tapped jobsite to the page that opened this
        /// one.
        /// </summary>
        private async Task JobsiteClicked(Jobsite jobsite)
        {
            NavigationParameters np = new NavigationParameters
            {
                { "Jobsite", jobsite }
            };
            await NavigationService.GoBackAsync(np);
        }
        #endregion

        #region ------ Override Methods ------
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }
        /// <summary>
        /// The method is async void because the navigation callback returns void, so the load
        /// completes after control has returned to the navigation caller.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            var jobsitesList = await jobsiteService.GetAllJobsitesAsync();
            // A null result keeps the current list, which on the first arrival is the empty one
            // created in the constructor.
            if(jobsitesList == null) { return; }
            // A new collection is assigned rather than the old one being edited, so a single
            // Jobsites change is raised for the whole reload.
            Jobsites = new ObservableCollection<Jobsite>(jobsitesList.ToList());
        }
        #endregion
    }
}
