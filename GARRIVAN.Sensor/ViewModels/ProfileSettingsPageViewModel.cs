/*
 * Backs a page that shows one sensor profile and opens a separate editor page for each of its
 * settings. OnNavigatedTo takes the profile from the incoming "Profile" parameter, or creates a
 * blank FSPProfile if none has been loaded yet. Each setting command navigates to its own page and
 * hands over that same Profile object, so edits made there land on the profile shown here. Save
 * persists the profile through the profile service and returns to the previous page. Copy builds a
 * new profile from the current values and opens the new-profile page with it; leaving the page
 * also reports the current profile type back to the previous page.
 */
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using GARRIVAN.Sensor.Views.Pages;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class ProfileSettingsPageViewModel : BaseViewModel, INavigationAware
    {
        #region ServiesProperties
        /// <summary>
        /// Injected through the constructor and used only by SaveTapped to persist the edited
        /// profile.
        /// </summary>
        IProfileService ProfileService { get; set; }
        #endregion

        #region -------------- Properties -------------
        /// <summary>
        /// Backing field for Profile; it stays null until OnNavigatedTo runs for the first time.
        /// </summary>
        private Profile profile; 
        public Profile Profile
        {
            get => profile;
            // SetProperty updates the field and notifies bindings when the reference changes;
            // OnNavigatedTo also raises the notification explicitly for the case where the same
            // object comes back.
            set => SetProperty(ref profile, value);
        }

        #endregion

        #region Command
        /// <summary>
        /// Each read of one of these properties builds a new Command that wraps the matching
        /// private async method; no command holds state of its own.
        /// </summary>
        public ICommand SaveCommand => new Command(async () => await SaveTapped());
        public ICommand CopyCommand => new Command(async () => await CopyTapped());
        /// <summary>
        /// The FDP-suffixed commands open pages that edit settings found only on FDPProfile, such
        /// as HighModeFDP and LowModeFDP.
        /// </summary>
        public ICommand HighModeFDPCommand => new Command(async () => await HighModeFDPProperty());
        public ICommand HighModeCommand => new Command(async () => await HighModeProperty());
        public ICommand LowModeCommand => new Command(async () => await LowModeProperty());
        public ICommand LowModeFDPCommand => new Command(async () => await LowModeFDPProperty());
        public ICommand TimeDelayCommand => new Command(async () => await TimeDelayProperty());
        public ICommand TimeDelayDALICommand => new Command(async () => await TimeDelayDALIProperty());
        public ICommand TimeDelay10VCommand => new Command(async () => await TimeDelay10VProperty());
        public ICommand CutOffCommand => new Command(async () => await CutOffProperty());
        public ICommand SensitivityCommand => new Command(async () => await SensitivityProperty());
        public ICommand HoldOffCommand => new Command(async () => await HoldOffProperty());
        public ICommand RampUpCommand => new Command(async () => await RampUpProperty());
        public ICommand FadeDownCommand => new Command(async () => await FadeDownProperty());
        public ICommand PhotoCellCommand => new Command(async () => await PhotoCellProperty());
        public ICommand FadeTimeCommand => new Command(async () => await FadeTimeProperty());
        public ICommand FadeRateCommand => new Command(async () => await FadeRateProperty());
        /// <summary>
        /// The eight Day and Night commands share four pages, and the IsDay parameter tells the
        /// page which half of the profile to edit.
        /// </summary>
        public ICommand DayOccupiedTargetCommand => new Command(async () => await DayOccupiedTarget());
        public ICommand DayOccupiedTimeDelayCommand => new Command(async () => await DayOccupiedTimeDelay());
        public ICommand DayUnoccupiedTargetCommand => new Command(async () => await DayUnoccupiedTarget());
        public ICommand DayUnoccupiedCutOffCommand => new Command(async () => await DayUnoccupiedCutOff());
        public ICommand NightOccupiedTargetCommand => new Command(async () => await NightOccupiedTarget());
        public ICommand NightOccupiedTimeDelayCommand => new Command(async () => await NightOccupiedTimeDelay());
        public ICommand NightUnoccupiedTargetCommand => new Command(async () => await NightUnoccupiedTarget());
        public ICommand NightUnoccupiedCutOffCommand => new Command(async () => await NightUnoccupiedCutOff());
        #endregion

        #region Constructor
        public ProfileSettingsPageViewModel(INavigationService navigationService,
                                            IPopupService popupService,
                                            ITranslateManager translateManager,
                                            IProfileService profileService) : base(navigationService, popupService, translateManager)
        {
            // The base constructor stores the navigation, popup and translation services; only the
            // profile service is kept here.
            ProfileService = profileService;
        }
        #endregion

        #region Commands
        async Task SaveTapped()
        {
            // The change list is emptied before saving, so the object handed to the service
            // carries no pending changes.
            Profile.ChangedProperties.Clear();
            await ProfileService.UpdateProfileAsync(Profile);
            // Navigation back runs only after the update has completed; if UpdateProfileAsync
            // throws, the user stays on this page.
            await NavigationService.GoBackAsync();
        }
        async Task CopyTapped()
        {
            //navigate passing current properties as new to create a new profile
            var newProfile = CreateNewProfile();
            NavigationParameters profileParameter = new NavigationParameters();
            // A profile that is an FSPProfile is reported as FSP; any other profile is reported as
            // FDP.
            profileParameter.Add("SelectedProfileType", Profile is FSPProfile ? ProfileType.FSP : ProfileType.FDP);
            profileParameter.Add("Profile", newProfile);
            // The new-profile page receives both the type and the prefilled profile under the keys
            // "SelectedProfileType" and "Profile".
            await NavigationService.NavigateAsync($"{nameof(NewProfilePage)}", profileParameter);
        }
        /// <summary>
        /// This and the following property handlers all follow one pattern: put the current Profile
        /// under the key "Profile" and navigate to the editor page named after the setting. The
        /// object is passed by reference rather than copied, so the target page edits this same
        /// instance.
        /// </summary>
        async Task HighModeProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(HighModePropertyPage)}", profileParameter);
        }
        async Task HighModeFDPProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(HighModePropertyPageFDP)}", profileParameter);
        }
        async Task LowModeProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(LowModePropertyPage)}", profileParameter);
        }
        async Task LowModeFDPProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(LowModePropertyPageFDP)}", profileParameter);
        }
        async Task TimeDelayProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(TimeDelayPropertyPage)}", profileParameter);
        }
        async Task TimeDelayDALIProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(TimeDelayDALIPropertyPage)}", profileParameter);
        }
        async Task TimeDelay10VProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(TimeDelay10VPropertyPage)}", profileParameter);
        }
        async Task CutOffProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(CutOffPropertyPage)}", profileParameter);
        }
        async Task SensitivityProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(SensitivityPropertyPage)}", profileParameter);
        }
        async Task HoldOffProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(HoldOffPropertyPage)}", profileParameter);
        }
        async Task RampUpProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(RampUpPropertyPage)}", profileParameter);
        }
        async Task FadeDownProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(FadeDownPropertyPage)}", profileParameter);
        }
        async Task PhotoCellProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            // Reads the backing field directly; it holds the same object as Profile.
            profileParameter.Add("Profile", profile);
            await NavigationService.NavigateAsync($"{nameof(PhotoCellPropertyPage)}", profileParameter);
        }
        async Task FadeTimeProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(FadeTimePropertyPage)}", profileParameter);
        }
        async Task FadeRateProperty()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            await NavigationService.NavigateAsync($"{nameof(FadeRatePropertyPage)}", profileParameter);
        }
        async Task DayOccupiedTarget()
        {
            // Day variant: the shared OccupiedTargetPage receives IsDay = true and edits the day
            // occupied target.
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            profileParameter.Add("IsDay", true);
            await NavigationService.NavigateAsync($"{nameof(OccupiedTargetPage)}", profileParameter);
        }
        async Task DayOccupiedTimeDelay()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            profileParameter.Add("IsDay", true);
            await NavigationService.NavigateAsync($"{nameof(OccupiedTimeDelayPage)}", profileParameter);
        }
        async Task DayUnoccupiedTarget()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            profileParameter.Add("IsDay", true);
            await NavigationService.NavigateAsync($"{nameof(UnoccupiedTargetPage)}", profileParameter);
        }
        async Task DayUnoccupiedCutOff()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            profileParameter.Add("IsDay", true);
            await NavigationService.NavigateAsync($"{nameof(UnoccupiedCutOffPage)}", profileParameter);
        }
        async Task NightOccupiedTarget()
        {
            // Night variant of DayOccupiedTarget: the same page opens with IsDay = false.
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            profileParameter.Add("IsDay", false);
            await NavigationService.NavigateAsync($"{nameof(OccupiedTargetPage)}", profileParameter);
        }
        async Task NightOccupiedTimeDelay()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            profileParameter.Add("IsDay", false);
            await NavigationService.NavigateAsync($"{nameof(OccupiedTimeDelayPage)}", profileParameter);
        }
        async Task NightUnoccupiedTarget()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            profileParameter.Add("IsDay", false);
            await NavigationService.NavigateAsync($"{nameof(UnoccupiedTargetPage)}", profileParameter);
        }
        async Task NightUnoccupiedCutOff()
        {
            NavigationParameters profileParameter = new NavigationParameters();
            profileParameter.Add("Profile", Profile);
            profileParameter.Add("IsDay", false);
            await NavigationService.NavigateAsync($"{nameof(UnoccupiedCutOffPage)}", profileParameter);
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Builds a new profile that copies the current settings but uses fixed defaults for the
        /// day/night occupancy fields. The result has the same concrete type as the source when the
        /// source is an FDPProfile; any other source produces an FSPProfile.
        /// </summary>
        Profile CreateNewProfile()
        {
            Profile newProfile;
            if (Profile is FDPProfile fdpProfile)
            {
                // Only an FDP source has the FDP-specific values (DALI and 10V time delays, FDP
                // high and low modes, fade time and fade rate), so only those values are copied
                // inside this branch.
                newProfile = new FDPProfile()
                {
                    //FDP Settings
                    HighModeFDP = fdpProfile.HighModeFDP,
                    LowModeEnabledFDP = fdpProfile.LowModeEnabledFDP,
                    LowModeFDP = fdpProfile.LowModeFDP,

                    TimeDelayDALIEnabled = fdpProfile.TimeDelayDALIEnabled,
                    TimeDelayDALIMinutes = fdpProfile.TimeDelayDALIMinutes,
                    TimeDelayDALISeconds = fdpProfile.TimeDelayDALISeconds,

                    TimeDelay10VEnabled = fdpProfile.TimeDelay10VEnabled,
                    TimeDelay10VMinutes = fdpProfile.TimeDelay10VMinutes,

                    FadeTime = fdpProfile.FadeTime,
                    FadeTimeExtended = fdpProfile.FadeTimeExtended,
                    FadeRate = fdpProfile.FadeRate
                };
            }
            else
            {
                // A plain FSPProfile gets no type-specific values; it receives only the shared
                // ones assigned below.
                newProfile = new FSPProfile();
            }

            // shared by fsp and fdp
            newProfile.CutOffEnabled = Profile.CutOffEnabled;
            // From here on, the settings shared by both profile types are copied one by one, and
            // the assignments work the same whichever concrete type was created above.
            newProfile.CutOffHours = Profile.CutOffHours;
            newProfile.CutOffMinutes = Profile.CutOffMinutes;

            newProfile.FadeDownEnabled = Profile.FadeDownEnabled;
            newProfile.FadeDown = Profile.FadeDown;

            newProfile.HighMode = Profile.HighMode;

            newProfile.HoldOff = Profile.HoldOff;
            newProfile.HoldOffEnabled = Profile.HoldOffEnabled;
            newProfile.HoldOffAutoDisabled = Profile.HoldOffAutoDisabled;

            newProfile.LowMode = Profile.LowMode;
            newProfile.LowModeEnabled = Profile.LowModeEnabled;

            newProfile.PhotoCell = Profile.PhotoCell;
            newProfile.PhotoCellEnabled = Profile.PhotoCellEnabled;

            newProfile.RampUp = Profile.RampUp;
            newProfile.RampUpEnabled = Profile.RampUpEnabled;

            newProfile.Sensitivity = Profile.Sensitivity;

            newProfile.TimeDelay = Profile.TimeDelay;

            // OSDP profile related
            newProfile.ContinuousDimmingEnabled = false;

            // These occupancy values are not taken from the source. For example, a source with
            // DayOccupiedTarget 80 still produces a copy with 30, a time delay of 5 and a fixed
            // unoccupied level of 1.
            newProfile.DayOccupiedTarget = 30;
            newProfile.DayOccupiedTimeDelay = 5;
            newProfile.DayUnoccupiedTargetLightLevelEnabled = false;
            newProfile.DayUnoccupiedTargetFixedLevel = 1;
            newProfile.DayUnoccupiedCutOffEnabled = false;

            newProfile.NightOccupiedTarget = 30;
            newProfile.NightOccupiedTimeDelay = 5;
            newProfile.NightUnoccupiedTargetLightLevelEnabled = false;
            newProfile.NightUnoccupiedTargetFixedLevel = 1;
            newProfile.NightUnoccupiedCutOffEnabled = false;

            // Cleared last, so the new profile starts with an empty change list whatever the
            // assignments above may have recorded in it.
            newProfile.ChangedProperties.Clear();

            return newProfile;
        }
        #endregion

        #region INavigationAware Interface Implementation
        /// <summary>
        /// Runs when this page is left, including when going back, and adds the current profile
        /// type under "ProfileType" so the previous page can pick it up. A profile that is an
        /// FDPProfile is reported as FDP, and any other profile as FSP.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            //on copy back to select profile type (override default profile type)
            parameters.Add("ProfileType",
              Profile is FDPProfile ? ProfileType.FDP : ProfileType.FSP);
        }

        /// <summary>
        /// Called on the first arrival and again when the user returns from a property editor or
        /// the new-profile page.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            Console.WriteLine("yo");
            // A key that is present but holds null is treated like a missing key: the profile being
            // edited stays, and a new one is built only when there is none.
            if (parameters.ContainsKey("Profile") && parameters["Profile"] != null)
            { 
                // GetValue casts the stored object to Profile; this succeeds for both FSPProfile
                // and FDPProfile.
                Profile = parameters.GetValue<Profile>("Profile");
                // When the same object is handed back, SetProperty may see no change and skip its
                // notification. Raising the event here makes bindings re-read values that an
                // editor page changed on that object.
                RaisePropertyChanged("Profile");
            }
            else if (Profile == null)
            {
                //create a new profile setting if none is present
                Profile = new FSPProfile();
            }
        }
        #endregion
    }
}
