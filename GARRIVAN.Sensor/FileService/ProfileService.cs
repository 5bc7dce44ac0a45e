using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARRIVAN.Sensor.Models;

namespace GARRIVAN.Sensor.FileService
{
    /// <summary>
    /// The saved profiles, in profiles.json of the app's data folder.
    /// </summary>
    public class ProfileService : JsonFileStore<Profile>, IProfileService
    {
        public ProfileService() : base("profiles.json")
        {
        }

        public Task<IEnumerable<Profile>> GetAllProfilesAsync()
        {
            var profiles = Read();
            // A loaded profile starts with no recorded changes.
            profiles.ForEach(x => x.ChangedProperties.Clear());
            return Task.FromResult<IEnumerable<Profile>>(profiles);
        }

        public Task UpdateProfileAsync(Profile profile)
        {
            // Profiles are equal by Id, so IndexOf finds the stored one.
            Change(profiles =>
            {
                var index = profiles.IndexOf(profile);
                if (index < 0)
                    profiles.Add(profile);
                else
                    profiles[index] = profile;
            });
            return Task.CompletedTask;
        }

        public Task DeleteProfileAsync(Guid id)
        {
            Change(profiles => profiles.RemoveAll(x => x.Id == id));
            return Task.CompletedTask;
        }
    }
}
