using GARRIVAN.Sensor.FileService;
using GARRIVAN.Sensor.Models;
using GARRIVAN.Sensor.Resources.Translations;
using GARRIVAN.Sensor.Services;
using GARRIVAN.Sensor.ViewModels.Base;
using Newtonsoft.Json;
using Prism.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace GARRIVAN.Sensor.ViewModels
{
    /// <summary>
    /// Names and stores a new profile: the copy it is given ("Profile"), or else a profile of the
    /// given type ("SelectedProfileType") with the factory defaults.
    /// </summary>
    public class NewProfilePageViewModel : BaseViewModel, INavigationAware
    {
        IProfileService ProfileService { get; set; }

        ProfileType SelectedProfileType { get; set; }

        Profile Profile { get; set; }

        private string profileName;
        public string ProfileName
        {
            get => profileName;
            set => SetProperty(ref profileName, value);
        }

        private bool isNameTaken;
        public bool IsNameTaken
        {
            get => isNameTaken;
            set => SetProperty(ref isNameTaken, value);
        }

        public ICommand CancelCommand => new Command(async () => await NavigationService.GoBackAsync(new NavigationParameters { { "ProfileType", SelectedProfileType } }));
        public ICommand CreateNewCommand => new Command(async () => await CreateNew());

        public NewProfilePageViewModel(INavigationService navigationService,
                                       IPopupService popupService,
                                       ITranslateManager translateManager,
                                       IProfileService profileService) : base(navigationService, popupService, translateManager)
        {
            ProfileService = profileService;
        }

        /// <summary>
        /// A blank name, or one a stored profile already has (case-sensitive), is refused and the
        /// page stays open.
        /// </summary>
        async Task CreateNew()
        {
            var profiles = await ProfileService.GetAllProfilesAsync();
            IsNameTaken = string.IsNullOrWhiteSpace(ProfileName) || (profiles != null && profiles.Any(p => p.Name == ProfileName));
            if (IsNameTaken)
                return;

            var profile = Profile ?? DefaultProfile(SelectedProfileType);
            profile.Name = ProfileName;
            await ProfileService.UpdateProfileAsync(profile);

            // The profile page lists the new profile's type, and the settings page that asked
            // for a copy goes on with the stored copy.
            await NavigationService.GoBackAsync(new NavigationParameters
            {
                { "ProfileType", SelectedProfileType },
                { "Profile", profile }
            });
        }

        /// <summary>
        /// A fresh profile, with its own Id, holding the factory defaults of its family.
        /// </summary>
        static Profile DefaultProfile(ProfileType type)
        {
            Profile profile = type == ProfileType.FDP
                ? (Profile)JsonConvert.DeserializeObject<FDPProfile>(JsonConvert.SerializeObject(FDPProfile.DefaultProfile))
                : JsonConvert.DeserializeObject<FSPProfile>(JsonConvert.SerializeObject(FSPProfile.DefaultProfile));
            profile.Id = Guid.NewGuid();
            profile.ChangedProperties.Clear();
            return profile;
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("SelectedProfileType"))
                SelectedProfileType = parameters.GetValue<ProfileType>("SelectedProfileType");
            if (parameters.ContainsKey("Profile"))
                Profile = parameters.GetValue<Profile>("Profile");
        }
    }
}
