// Stand-in for the Xam.Plugins.Settings package (not served by any registry): the members the app
// calls, with the values kept in settings.json in the phone's data folder.
using System.Collections.Generic;
using System.IO;
using CalvaNo.Stubs;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Declares only string, bool and int overloads, with no Remove, Clear or Contains, unlike the
    /// package's ISettings, which covers more value types and has those members.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        int GetValueOrDefault(string key, int defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, bool value);
        bool AddOrUpdateValue(string key, int value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        static FileSettings _current;

        /// <summary>The settings of the current data folder (a new folder starts empty).</summary>
        public static ISettings Current
        {
            get
            {
                var path = Path.Combine(StandIn.DataFolder, "settings.json");
                // When the data folder changes, a new object read from disk replaces the cached
                // one; the package keeps a single platform-backed instance.
                if (_current == null || _current.Path != path)
                    _current = new FileSettings(path);
                return _current;
            }
        }

        /// <summary>A settings file of its own in the current data folder, read afresh.</summary>
        internal static ISettings Open(string fileName) => new FileSettings(Path.Combine(StandIn.DataFolder, fileName));

        class FileSettings : ISettings
        {
            public readonly string Path;
            readonly Dictionary<string, object> _values;

            public FileSettings(string path)
            {
                Path = path;
                _values = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
                    : new Dictionary<string, object>();
            }

            T Get<T>(string key, T defaultValue)
            {
                lock (_values)
                    return _values.TryGetValue(key, out var v) ? (v == null ? default : (T)System.Convert.ChangeType(v, typeof(T))) : defaultValue;
            }

            bool Set(string key, object value)
            {
                lock (_values)
                {
                    _values[key] = value;
                    File.WriteAllText(Path, JsonConvert.SerializeObject(_values, Formatting.Indented));
                }
                return true;
            }

            public string GetValueOrDefault(string key, string defaultValue) => Get(key, defaultValue);
            public bool GetValueOrDefault(string key, bool defaultValue) => Get(key, defaultValue);
            public int GetValueOrDefault(string key, int defaultValue) => Get(key, defaultValue);
            public bool AddOrUpdateValue(string key, string value) => Set(key, value);
            public bool AddOrUpdateValue(string key, bool value) => Set(key, value);
            public bool AddOrUpdateValue(string key, int value) => Set(key, value);
        }
    }
}
