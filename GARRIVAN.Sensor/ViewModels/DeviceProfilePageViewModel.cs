/*
 * Lists stored device profiles in FSP and FDP groups and lets the user open, create or delete
 * them. OnNavigatedTo loads all profiles into masterList, builds the two typed lists from it and
 * picks the type to show. The SelectedProfileType setter then copies the matching typed list into
 * Profiles, the collection the page binds to. Deletion goes through a confirmation alert and keeps
 * Profiles, masterList and both typed lists in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    public class DeviceProfilePageViewModel : BaseViewModel, INavigationAware
    {
        INavigationService navigationService;
        IProfileService profileService;

        /// <summary>
        /// Typed subsets of masterList, rebuilt from it after each load and each delete. Profiles
        /// is filled with a copy of one of them, so removing an item from Profiles leaves these
        /// lists untouched.
        /// </summary>
        List<FSPProfile> FSPList;
        List<FDPProfile> FDPList;
        /// <summary>
        /// Holds the profiles returned by the service. GetAllProfiles sets it and never leaves it
        /// null.
        /// </summary>
        List<Profile> masterList;

        ObservableCollection<Profile> profiles;
        public ObservableCollection<Profile> Profiles
        {
            get => profiles;
            set => SetProperty(ref profiles, value);
        } 

        Profile selectedProfile;
        public Profile SelectedProfile
        {
            get => selectedProfile;
            set => SetProperty(ref selectedProfile, value);
        }

        ObservableCollection<ProfileType> profileTypeList;
        public ObservableCollection<ProfileType> ProfileTypeList
        {
            get => profileTypeList;
            set => SetProperty(ref profileTypeList, value);
        }

        ProfileType selectedProfileType;
        public ProfileType SelectedProfileType
        {
            get => selectedProfileType;
            set 
            {
                // Profiles is rebuilt from the new value before that value is stored.
                // FilterProfileTypeList uses its argument, not the field, so this order still
                // yields the list of the type being selected.
                Profiles = FilterProfileTypeList(value);
                SetProperty(ref selectedProfileType, value); 
            }
        }

        /// <summary>
        /// Delete mode, toggled by DeleteDoneCommand. While it is true, tapping a profile through
        /// DeleteProfileCommand asks to delete it instead of opening it.
        /// </summary>
        bool deleting;
        public bool Deleting
        {
            get => deleting;
            set => SetProperty(ref deleting, value);
        }

        public ICommand DeleteDoneCommand => new Command(DeleteDoneTapped);

        public ICommand NewCommand => new Command(async () => await NewTapped());

        public ICommand ProfileClickedCommand => new Command<Profile>(async (profile) => await ProfileClicked(profile));

        public ICommand DeleteProfileCommand => new Command<Profile>(async (profile) => await DeleteProfileAlert(profile));

        public DeviceProfilePageViewModel(
            INavigationService navigationService, 
            IProfileService profileService, 
            IPopupService popupService,
            ITranslateManager translateManager) : base(navigationService, popupService, translateManager)
        {
            this.navigationService = navigationService;
            this.profileService = profileService;

            FSPList = new List<FSPProfile>();
            FDPList = new List<FDPProfile>();
        }

        async Task GetAllProfiles()
        {
            var profilesEnumerable = await profileService.GetAllProfilesAsync();
            // A null result becomes an empty list, so the OfType calls in OnNavigatedTo and
            // DeleteProfile always have a list to work on.
            if (profilesEnumerable == null)
            {
                masterList = new List<Profile>();
                return;
            }
            masterList = new List<Profile>(profilesEnumerable);
        }

        /// <summary>
        /// Returns a new collection on each call, copied from FSPList or FDPList. Any other type
        /// gives an empty collection.
        /// </summary>
        ObservableCollection<Profile> FilterProfileTypeList(ProfileType type)
        {
            if (type == ProfileType.FSP)
                return new ObservableCollection<Profile>(FSPList);
            if (type == ProfileType.FDP)
                return new ObservableCollection<Profile>(FDPList);
            return new ObservableCollection<Profile>();
        }

        void DeleteDoneTapped()
        {
            Deleting = !Deleting;
        }

        async Task ProfileClicked(Profile profile)
        {
            // The settings page is chosen by the type currently shown, not by the profile's own
            // class. A type other than FSP or FDP does nothing.
            switch (SelectedProfileType)
            {
                case ProfileType.FSP:
                    NavigationParameters fspParameters = new NavigationParameters();
                    fspParameters.Add("Profile", profile);
                    // ChangedProperties is cleared before the profile is handed on, so the
                    // settings page starts with no changes recorded.
                    profile.ChangedProperties.Clear();
                    await NavigationService.NavigateAsync("ProfileSettingsPage", fspParameters);
                    break;
                case ProfileType.FDP:
                    NavigationParameters fdpParameters = new NavigationParameters();
                    fdpParameters.Add("Profile", profile);
                    profile.ChangedProperties.Clear();
                    await NavigationService.NavigateAsync("ProfileSettingsPageFDP", fdpParameters);
                    break;
            }
        }

        async Task NewTapped()
        {
            NavigationParameters param = new NavigationParameters();
            // The new-profile page receives the type being shown.
            param.Add("SelectedProfileType", SelectedProfileType);
            await NavigationService.NavigateAsync("NewProfilePage", param);
        }

        async Task DeleteProfileAlert(Profile profile)
        {
            // Outside delete mode the same command opens the profile, so one item command serves
            // both modes.
            if (!Deleting)
            {
                await ProfileClicked(profile);
                return;
            }
            try
            {
                // Deletion runs only from the alert's accept callback; cancelling leaves every
                // list as it was.
                await PopupService.ShowAlertAsync(new Alert 
                {
                    Title = TranslateManager.Translate("DeleteProfile"),
                    Message = TranslateManager.Translate("ConfirmDeleteProfileQuestion"), 
                    AcceptText = TranslateManager.Translate("Delete"), 
                    CancelText = TranslateManager.Translate("Cancel"), 
                    AcceptCallback = async ()=> await DeleteProfile(profile) 
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        async Task DeleteProfile(Profile profile)
        {
            try
            { 
                // The service delete runs first. If it throws, the catch logs the error and no
                // local list is changed.
                await profileService.DeleteProfileAsync(profile.Id);
                Profiles.Remove(profile);
                masterList.Remove(profile);
                // The typed lists are rebuilt from masterList rather than edited, so they match it
                // after the removal.
                FSPList = masterList.OfType<FSPProfile>().ToList();
                FDPList = masterList.OfType<FDPProfile>().ToList();

                // When the shown list becomes empty, a fresh empty collection is bound and delete
                // mode is switched off.
                if (Profiles.Count() == 0)
                {
                    Profiles = new ObservableCollection<Profile>();
                    Deleting = false;
                }
            }
            catch (Exception e) 
            {
                Console.WriteLine(e);
            }
        }

        public void OnNavigatedFrom(INavigationParameters parameters){}

        /// <summary>
        /// GetAllProfiles must complete first, because the typed lists are built from masterList.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            await GetAllProfiles();
            FSPList = masterList.OfType<FSPProfile>().ToList();
            FDPList = masterList.OfType<FDPProfile>().ToList();

            ProfileTypeList = new ObservableCollection<ProfileType>() { ProfileType.FSP, ProfileType.FDP };

            // A caller may pass "ProfileType" to open on that group; otherwise FSP is shown. For
            // example, passing FDP sets SelectedProfileType to FDP, and its setter fills Profiles
            // from FDPList.
            if (parameters.ContainsKey("ProfileType"))
            {
                SelectedProfileType = parameters.GetValue<ProfileType>("ProfileType");
            }
            else 
            {
                SelectedProfileType = ProfileType.FSP;
            }

            Profiles = FilterProfileTypeList(SelectedProfileType);
        }
    }
}
