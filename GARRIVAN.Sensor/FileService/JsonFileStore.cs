using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace GARRIVAN.Sensor.FileService
{
    /// <summary>
    /// A list kept as JSON in a file of the app's data folder, so it lasts from one start to the
    /// next. Each item keeps its concrete type.
    /// </summary>
    public abstract class JsonFileStore<T>
    {
        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, ObjectCreationHandling = ObjectCreationHandling.Replace };

        readonly object gate = new object();
        readonly string fileName;

        protected JsonFileStore(string fileName)
        {
            this.fileName = fileName;
        }

        string FilePath => Path.Combine(FileSystem.AppDataDirectory, fileName);

        protected List<T> Read()
        {
            lock (gate)
            {
                return File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(FilePath), JsonSettings) ?? new List<T>()
                    : new List<T>();
            }
        }

        protected void Change(Action<List<T>> change)
        {
            lock (gate)
            {
                var items = Read();
                change(items);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(items, Formatting.Indented, JsonSettings));
            }
        }
    }
}
