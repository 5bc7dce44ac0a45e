/*
 * Lets the user choose one saved profile of the kind the current device accepts and upload it to
 * that device. The constructor captures the device from the sensor service and starts loading
 * profiles in the background. Tapping a profile toggles it as the selection. Uploading and
 * cancelling both go back to the previous page, carrying along the jobsite received in
 * OnNavigatedTo.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Prism.Navigation;
using Xamarin.Forms;
using GARRIVAN.Sensor.BLE.Interface;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using GARRIVAN.Sensor.FileService;

namespace GARRIVAN.Sensor.ViewModels
{
    public class DeviceUploadProfilePageViewModel : BaseViewModel, INavigationAware
    {
        private DiscoveredDevice device;
        private Jobsite jobsite;
        private ObservableCollection<Profile> profiles;
        private Profile selectedProfile;
        private ISensorService sensorService;

        IProfileService ProfileService { get; set; }

        public DiscoveredDevice Device
        {
            get { return device; }
            set { SetProperty(ref device, value); }
        }

        public Jobsite Jobsite
        {
            get { return jobsite; }
            set { SetProperty(ref jobsite, value); }
        }

        public ObservableCollection<Profile> Profiles
        {
            get { return profiles; }
            set { SetProperty(ref profiles, value); }
        }

        public Profile SelectedProfile
        {
            get { return selectedProfile; }
            set
            {
                SetProperty(ref selectedProfile, value);
                // HasProfileSelected has no backing field, so its change must be raised by hand
                // whenever the selection changes.
                RaisePropertyChanged("HasProfileSelected");
            }
        }

        private ISensorService SensorService
        {
            get { return sensorService; }
            set { SetProperty(ref sensorService, value); }
        }

        public bool HasProfileSelected
        {
            get { return selectedProfile != null; }
        }

        // MVVM commands.
        public ICommand ProfileClickedCommand => new Command<Profile>((profile) => { SelectProfile(profile); });

        public ICommand CancelCommand => new Command(async () => await Cancel());
        public ICommand UploadCommand => new Command(async () => await UploadProfile());

        // Public methods
        public DeviceUploadProfilePageViewModel(ISensorService sensor, INavigationService navigationService, IPopupService popupService, ITranslateManager translateManager, IProfileService profileService)
            :base(navigationService, popupService, translateManager)
        {
            ProfileService = profileService;
            SensorService = sensor;
            Device = SensorService.Device;

            // Not awaited: the list fills in whenever loading finishes, and Profiles is assigned
            // from a worker thread.
            Task.Run(LoadProfiles);
        }

        private async Task LoadProfiles()
        {
            SelectedProfile = null;

            IEnumerable<Profile> profiles;
            // Only FSP and FDP devices get profiles, each taking just the matching subclass from
            // the full list; any other profile type yields an empty collection rather than null,
            // so bindings still have something to show.
            switch (Device.ProfileType)
            {
                case ProfileType.FSP:
                    profiles = await ProfileService.GetAllProfilesAsync();
                    Profiles = new ObservableCollection<Profile>(profiles.OfType<FSPProfile>());
                    break;
                case ProfileType.FDP:
                    profiles = await ProfileService.GetAllProfilesAsync();
                    Profiles = new ObservableCollection<Profile>(profiles.OfType<FDPProfile>());
                    break;
                default:
                    Profiles = new ObservableCollection<Profile>();
                    break;
            }
        }

        async Task Cancel()
        {
            var navParams = new NavigationParameters();
            // The jobsite is returned only if one came in, so the previous page gets back what it
            // passed.
            if (Jobsite != null)
                navParams.Add("Jobsite", Jobsite);

            await NavigationService.GoBackAsync(navParams);
        }

        void SelectProfile(Profile profile)
        {
            // Tapping the already selected profile clears the selection, so a second tap acts as a
            // toggle.
            if (SelectedProfile == profile)
            {
                SelectedProfile = null;
                return;
            }

            SelectedProfile = profile;
        }

        async Task UploadProfile()
        {
            if (SelectedProfile == null)
                return;
                
            // Without continuous dimming support the user is only informed; once the alert closes
            // the upload still goes ahead with CDSupport passed as false.
            if (!Device.CDSupport)
            {
                await PopupService.ShowAlertAsync(new Alert
                {
                    Title = TranslateManager.Translate("ContinuousDimming"),
                    Message = TranslateManager.Translate("CDNoSupportMessage"),
                    CancelText = TranslateManager.Translate("Done")           
                });
            }

            IsActivity = true;

            try
            {
                await SensorService.UploadProfile(SelectedProfile, Device.CDSupport);
            }
            catch (Exception )
            {
                // On failure the busy state is cleared here because the page stays open; on
                // success it is cleared by OnNavigatedFrom once Cancel has left the page.
                await PopupService.ShowErrorAsync(new Services.Error
                {
                    Message = TranslateManager.Translate("UploadProfileFail"),
                });
                IsActivity = false;
                return;           
            }

            // Success reuses Cancel, so the jobsite goes back the same way as on a plain cancel.
            await Cancel();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            IsActivity = false;
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without a Jobsite key the field keeps its previous value, which is null on first
            // arrival.
            if (parameters.ContainsKey("Jobsite"))
                Jobsite = parameters.GetValue<Jobsite>("Jobsite");
        }
    }
}
