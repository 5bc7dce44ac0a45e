/*
 * Lets the user store the connected device's current settings in a profile, either by overwriting
 * a listed one or by creating a new one. OnNavigatedTo takes the device from the parameters,
 * chooses the profile type and loads the stored profiles of that type. Tapping a profile fills it
 * from the device through CreateNewProfile, saves it and goes back with the device. Save as new
 * builds a fresh profile the same way and hands it to NewProfilePage.
 */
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
    public class DeviceNewProfilePageViewModel : BaseViewModel, INavigationAware
    {
        private DiscoveredDevice _device;
        private ProfileType _profileType;

        public DiscoveredDevice Device
        {
            get { return _device; }
            set { SetProperty(ref _device, value); }
        }

        public ProfileType ProfileType
        {
            get { return _profileType; }
            set { SetProperty(ref _profileType, value); }
        }

        private ObservableCollection<Profile> _profiles;
        public ObservableCollection<Profile> Profiles
        {
            get { return _profiles; }
            set { SetProperty(ref _profiles, value); }
        }

        IProfileService ProfileService { get; set; }

        private Profile _selectedProfile;
        public Profile SelectedProfile
        {
            get { return _selectedProfile; }
            set
            {
                SetProperty(ref _selectedProfile, value);
                // HasProfileSelected is computed from the field, so it is raised here to refresh
                // its bindings after each selection change.
                RaisePropertyChanged(nameof(HasProfileSelected));
            }
        }

        public bool HasProfileSelected => _selectedProfile != null;


        public ICommand ProfileClickedCommand => new Command<Profile>(async (profile) => await SelectProfile(profile));
        public ICommand CancelCommand => new Command(async () => await Cancel());
        public ICommand SaveAsNewCommand => new Command(async () => await SaveAsNew());

        public DeviceNewProfilePageViewModel(
            INavigationService navigationService,
            IPopupService popupService,
            ITranslateManager translateManager,
            IProfileService profileService) : base(navigationService, popupService, translateManager)
        {
            ProfileService = profileService;
        }

        async Task Cancel()
        {
            // Redisplay the profiles
            var navigationParameters = new NavigationParameters();
            // Device is passed back under "Device" so the previous page receives it again.
            navigationParameters.Add("Device", Device);
            await NavigationService.GoBackAsync(navigationParameters);

        }

        async Task SelectProfile(Profile profile)
        {
            // Tapping the selected profile a second time only deselects it and saves nothing.
            if (SelectedProfile == profile)
            {
                SelectedProfile = null;
                return;
            }

            SelectedProfile = profile;

            // Update the selected profile with the current device settings
            profile = CreateNewProfile(profile);
            // CreateNewProfile was given the tapped profile, so it filled that same object in
            // place and kept its type. For example, an FSP profile tapped while the device is FDP
            // gets only the shared settings.
            await ProfileService.UpdateProfileAsync(profile);

            // Redisplay the profiles
            await Cancel();
        }

        async Task SaveAsNew()
        {
            // The new profile's type follows the device's type, while the page's ProfileType is
            // passed on separately under "SelectedProfileType".
            var newProfile = CreateNewProfile();

            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("SelectedProfileType", ProfileType);
            navigationParameters.Add("Profile", newProfile);

            await NavigationService.NavigateAsync("NewProfilePage", navigationParameters);
        }

        /// <summary>
        /// Returns newProfile filled from Device.Profile, or a new instance when none is given.
        /// Device and Device.Profile are read without checks, so both must be set. Shared settings
        /// are copied for every profile type, and the advanced day and night settings get fixed
        /// starting values instead of device values.
        /// </summary>
        private Profile CreateNewProfile(Profile newProfile = null)
        {

            if (newProfile == null)
            {

                switch (ProfileType)
                {
                    case ProfileType.FSP:

                        newProfile = new FSPProfile();
                        break;

                    case ProfileType.FDP:

                        newProfile = new FDPProfile();
                        break;
                }
                // The instance kept follows Device.ProfileType: FDP gives an FDPProfile, and any
                // other value gives an FSPProfile.
                newProfile = Device.ProfileType == ProfileType.FDP ? (Profile)new FDPProfile() : new FSPProfile();

            }

            // Copy the current device profile settings; FDP settings only go from an FDP device
            // into an FDP profile.
            if (newProfile is FDPProfile && Device.Profile is FDPProfile)
            {
                var deviceFDPProfile = Device.Profile as FDPProfile;

                (newProfile as FDPProfile).HighModeFDP = deviceFDPProfile.HighModeFDP;
                (newProfile as FDPProfile).LowModeEnabledFDP = deviceFDPProfile.LowModeEnabledFDP;
                (newProfile as FDPProfile).LowModeFDP = deviceFDPProfile.LowModeFDP;
                (newProfile as FDPProfile).TimeDelayDALIEnabled = deviceFDPProfile.TimeDelayDALIEnabled;
                (newProfile as FDPProfile).TimeDelayDALIMinutes = deviceFDPProfile.TimeDelayDALIMinutes;
                (newProfile as FDPProfile).TimeDelayDALISeconds = deviceFDPProfile.TimeDelayDALISeconds;
                (newProfile as FDPProfile).TimeDelay10VEnabled = deviceFDPProfile.TimeDelay10VEnabled;
                (newProfile as FDPProfile).TimeDelay10VMinutes = deviceFDPProfile.TimeDelay10VMinutes;
                (newProfile as FDPProfile).FadeTime = deviceFDPProfile.FadeTime;
                (newProfile as FDPProfile).FadeTimeExtended = deviceFDPProfile.FadeTimeExtended;
                (newProfile as FDPProfile).FadeRate = deviceFDPProfile.FadeRate;
            }

            newProfile.CutOffEnabled = Device.Profile.CutOffEnabled;
            newProfile.CutOffHours = Device.Profile.CutOffHours;
            newProfile.CutOffMinutes = Device.Profile.CutOffMinutes;
            newProfile.FadeDownEnabled = Device.Profile.FadeDownEnabled;
            newProfile.FadeDown = Device.Profile.FadeDown;
            newProfile.HighMode = Device.Profile.HighMode;
            newProfile.HoldOff = Device.Profile.HoldOff;
            newProfile.HoldOffEnabled = Device.Profile.HoldOffEnabled;
            newProfile.HoldOffAutoDisabled = Device.Profile.HoldOffAutoDisabled;
            newProfile.LowMode = Device.Profile.LowMode;
            newProfile.LowModeEnabled = Device.Profile.LowModeEnabled;
            newProfile.PhotoCell = Device.Profile.PhotoCell;
            newProfile.PhotoCellEnabled = Device.Profile.PhotoCellEnabled;
            newProfile.RampUp = Device.Profile.RampUp;
            newProfile.RampUpEnabled = Device.Profile.RampUpEnabled;
            newProfile.Sensitivity = Device.Profile.Sensitivity;
            newProfile.TimeDelay = Device.Profile.TimeDelay;

            // Advanced SB-327_2.0
            newProfile.ContinuousDimmingEnabled = false;
            // These advanced values are not read from the device. Day and night both get a target
            // of 30 and a delay of 5, the unoccupied fixed level is set to 1.0, and the
            // light-level and cut-off options are turned off.
            newProfile.DayOccupiedTarget = 30;
            newProfile.DayOccupiedTimeDelay = 5;
            
            newProfile.DayUnoccupiedTargetLightLevelEnabled = false;
            newProfile.DayUnoccupiedTargetFixedLevel = 1d;
            newProfile.DayUnoccupiedCutOffEnabled = false;
            
            newProfile.NightOccupiedTarget = 30;
            newProfile.NightOccupiedTimeDelay = 5;
            
            newProfile.NightUnoccupiedTargetLightLevelEnabled = false;
            newProfile.NightUnoccupiedTargetFixedLevel = 1d;
            newProfile.NightUnoccupiedCutOffEnabled = false;

            return newProfile;
        }

        public void OnNavigatedFrom(INavigationParameters parameters) { }

        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without a device in the parameters, the page keeps whatever it showed before.
            if (!parameters.ContainsKey("Device")) { return; }

            Device = parameters.GetValue<DiscoveredDevice>("Device");
            SelectedProfile = null;
            // The device's own type is the default, and a "ProfileType" parameter overrides it;
            // for example, an FSP device opened with ProfileType FDP lists FDP profiles.
            ProfileType = Device.ProfileType;
            if (parameters.ContainsKey("ProfileType"))
            {
                ProfileType = parameters.GetValue<ProfileType>("ProfileType");
            }

            // Each known type loads all stored profiles and keeps only those of its own subclass;
            // any other type shows an empty list.
            switch (ProfileType)
            {
                case ProfileType.FSP:
                    var sensorProfiles = await ProfileService.GetAllProfilesAsync();
                    Profiles = new ObservableCollection<Profile>(sensorProfiles.OfType<FSPProfile>());
                    break;
                case ProfileType.FDP:
                    var dimmerProfiles = await ProfileService.GetAllProfilesAsync();
                    Profiles = new ObservableCollection<Profile>(dimmerProfiles.OfType<FDPProfile>());
                    break;
                default:
                    Profiles = new ObservableCollection<Profile>();
                    break;
            }
        }

    }
}
