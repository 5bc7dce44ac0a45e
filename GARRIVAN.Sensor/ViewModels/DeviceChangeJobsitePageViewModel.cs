/*
 * Lists the stored jobsites so the user can move the connected sensor to one of them. Picking a
 * jobsite changes the sensor's password to that jobsite's password. If that succeeds, the picked
 * jobsite is returned to the previous page under "Jobsite", while Cancel returns the jobsite
 * received on arrival instead. The device shown is read from the sensor service once, in the
 * constructor.
 */
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class DeviceChangeJobsitePageViewModel : BaseViewModel, INavigationAware
    {
        private IJobsiteService jobsiteService;

        private DiscoveredDevice device;

        public DiscoveredDevice Device
        {
            get => device;
            set => SetProperty(ref device, value);
        }

        private Jobsite jobsite;
        public Jobsite Jobsite
        {
            get => jobsite;
            set => SetProperty(ref jobsite, value);
        }

        private ObservableCollection<Jobsite> jobsites;
        public ObservableCollection<Jobsite> Jobsites
        {
            get => jobsites;
            set => SetProperty(ref jobsites, value);
        }

        private ISensorService sensorService;

        public ISensorService SensorService
        {
            get => sensorService;
            set => SetProperty(ref sensorService, value);
        }

        #region -- Public Commands --

        public ICommand CancelCommand => new Command(async () => await Cancel());
        public ICommand JobsiteClickedCommand => new Command<Jobsite>(async (Jobsite jobsite) => await JobsiteClicked(jobsite));

        #endregion

        #region -- Overrides --

        public DeviceChangeJobsitePageViewModel(ISensorService sensor, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager, IJobsiteService jobsiteService) : base(navigationService, popupService, translateManager)
        {
            this.jobsiteService = jobsiteService;

            // Starts empty so the list has a collection to bind to before the jobsites are loaded.
            Jobsites = new ObservableCollection<Jobsite>();
            SensorService = sensor;
            Device = SensorService.Device;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            IsActivity = false;
        }

        /// <summary>
        /// The method is async void, so the navigation caller cannot await it; Jobsites and Jobsite
        /// are filled in whenever the load finishes.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            var jobsites = await this.jobsiteService.GetAllJobsitesAsync();

            // A null or empty result keeps the current collection instead of replacing it.
            if (jobsites != null && jobsites.Any())
            {
                Jobsites = new ObservableCollection<Jobsite>(jobsites.ToList());
            }

            if (parameters.ContainsKey("Jobsite"))
            {
                Jobsite = parameters.GetValue<Jobsite>("Jobsite");
            }
        }

        #endregion

        #region -- Private helpers --

        private async Task Cancel()
        {
            // Returns the jobsite received on arrival, or null if none was passed in.
            var navigationParameters = new NavigationParameters
            {
                { "Jobsite", Jobsite }
            };

            await NavigationService.GoBackAsync(navigationParameters);
        }

        private async Task JobsiteClicked(Jobsite jobsite)
        {
            IsActivity = true;
            try
            {
                // The password change must succeed before anything is returned. Any exception
                // shows an error, clears the busy flag and keeps the user on this page.
                await SensorService.ChangePassword(jobsite.Password);
            }
            catch (Exception)
            {
                await PopupService.ShowErrorAsync(new Error
                {
                    Message = TranslateManager.Translate("ChangePasswordFail")
                });

                IsActivity = false;

                return;
            }

            // The clicked jobsite is returned, not the one received on arrival; on this path the
            // busy flag is lowered by OnNavigatedFrom.
            var navigationParameters = new NavigationParameters
            {
                { "Jobsite", jobsite }
            };

            await NavigationService.GoBackAsync(navigationParameters);
        }

        #endregion
    }
}
