using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARRIVAN.Sensor.Models;

namespace GARRIVAN.Sensor.FileService
{
    /// <summary>
    /// The saved sensor profiles, FSP and FDP alike, kept on the phone.
    /// </summary>
    public interface IProfileService
    {
        Task<IEnumerable<Profile>> GetAllProfilesAsync();

        /// <summary>
        /// Saves the profile under its Id, adding it when it is new.
        /// </summary>
        Task UpdateProfileAsync(Profile profile);

        Task DeleteProfileAsync(Guid id);
    }
}
