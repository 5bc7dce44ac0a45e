using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARRIVAN.Sensor.Models;

namespace GARRIVAN.Sensor.FileService
{
    /// <summary>
    /// The jobsites, with the passwords their sensors are secured with, kept on the phone.
    /// </summary>
    public interface IJobsiteService
    {
        Task<IEnumerable<Jobsite>> GetAllJobsitesAsync();
        Task AddJobsiteAsync(Jobsite jobsite);

        /// <summary>
        /// Replaces the jobsite that has the same Id.
        /// </summary>
        Task UpdateJobsiteAsync(Jobsite jobsite);

        Task DeleteJobsiteAsync(Guid id);
    }
}
