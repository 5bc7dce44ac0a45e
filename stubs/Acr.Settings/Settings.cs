// Stand-in for Acr.Settings: only what the app calls. The settings are kept as JSON in
// settings.json in the app's data folder (Xamarin.Essentials' FileSystem.AppDataDirectory), so
// they last from one start to the next.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace Acr.Settings
{
    public interface ISettings
    {
        bool Contains(string key);
        T Get<T>(string key, T defaultValue = default);
        void Set<T>(string key, T value);
        bool Remove(string key);
    }

    public class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        static readonly object Gate = new object();

        static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "settings.json");

        static Dictionary<string, JToken> Load()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path)) ?? new Dictionary<string, JToken>()
                : new Dictionary<string, JToken>();
        }

        static void Save(Dictionary<string, JToken> values) => File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));

        public bool Contains(string key)
        {
            lock (Gate)
                return Load().ContainsKey(key);
        }

        public T Get<T>(string key, T defaultValue = default)
        {
            lock (Gate)
                return Load().TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;
        }

        public void Set<T>(string key, T value)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Save(values);
            }
        }

        public bool Remove(string key)
        {
            lock (Gate)
            {
                var values = Load();
                var removed = values.Remove(key);
                Save(values);
                return removed;
            }
        }
    }
}
