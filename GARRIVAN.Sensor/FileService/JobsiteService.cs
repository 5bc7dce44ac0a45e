/*
 * Stores jobsites in one JSON file, and each call reads, changes and rewrites the whole list
 * through JsonFileStore under its lock. The calls finish synchronously and return completed tasks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GARRIVAN.Sensor.Models;

namespace GARRIVAN.Sensor.FileService
{
    /// <summary>
    /// The jobsites, in jobsites.json of the app's data folder.
    /// </summary>
    public class JobsiteService : JsonFileStore<Jobsite>, IJobsiteService
    {
        public JobsiteService() : base("jobsites.json")
        {
        }

        public Task<IEnumerable<Jobsite>> GetAllJobsitesAsync() => Task.FromResult<IEnumerable<Jobsite>>(Read());

        public Task AddJobsiteAsync(Jobsite jobsite)
        {
            // There is no duplicate check, so adding a jobsite with an existing Id stores a second
            // entry.
            Change(jobsites => jobsites.Add(jobsite));
            return Task.CompletedTask;
        }

        public Task UpdateJobsiteAsync(Jobsite jobsite)
        {
            // Jobsites are equal by Id, so IndexOf finds the stored one.
            Change(jobsites =>
            {
                var index = jobsites.IndexOf(jobsite);
                // A jobsite with no stored match is not added, so the update does nothing and the
                // file is rewritten unchanged.
                if (index >= 0)
                    jobsites[index] = jobsite;
            });
            return Task.CompletedTask;
        }

        public Task DeleteJobsiteAsync(Guid id)
        {
            // Every jobsite with this Id is removed; an unknown Id leaves the list as it was.
            Change(jobsites => jobsites.RemoveAll(x => x.Id == id));
            return Task.CompletedTask;
        }
    }
}
