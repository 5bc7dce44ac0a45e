// Stand-in for Xamarin.Essentials: the phone's secure storage, version tracking and app data
// folder, kept on disk under the data folder (GARRIVAN_DATA, else the user's local application
// data), so they last from one start to the next.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("GARRIVAN_DATA");
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GARRIVANSensor");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }

    public static class SecureStorage
    {
        static readonly object Gate = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "securestorage.json");

        static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>()
            : new Dictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            lock (Gate)
                return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = value;
                // Xamarin.Essentials encrypts values with the platform keystore. This stub writes
                // every key and value as plain JSON text in securestorage.json.
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (Gate)
            {
                var values = Load();
                var removed = values.Remove(key);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
                return removed;
            }
        }
    }

    /// <summary>
    /// The version is the started program's; Track keeps the versions seen in versions.json.
    /// </summary>
    public static class VersionTracking
    {
        static Version Current => (Assembly.GetEntryAssembly() ?? typeof(VersionTracking).Assembly).GetName().Version;

        public static string CurrentVersion => $"{Current.Major}.{Current.Minor}.{Current.Build}";

        public static string CurrentBuild => Current.Revision.ToString();

        public static void Track()
        {
            var path = Path.Combine(FileSystem.AppDataDirectory, "versions.json");
            var seen = File.Exists(path) ? JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(path)) : new List<string>();
            var entry = $"{CurrentVersion} ({CurrentBuild})";
            if (!seen.Contains(entry))
            {
                seen.Add(entry);
                File.WriteAllText(path, JsonConvert.SerializeObject(seen));
            }
        }
    }
}
