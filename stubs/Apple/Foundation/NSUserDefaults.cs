// Stands in for Foundation's user defaults: the application's domain is kept in a JSON file,
// <user config folder>/<bundle identifier>/UserDefaults.json (~/.config/... on Linux), written on
// every change, so values outlive the run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace Foundation
{
    public partial class NSUserDefaults : NSObject
    {
        static NSUserDefaults _standard;
        readonly Dictionary<string, JsonElement> _values = new Dictionary<string, JsonElement>();

        public NSUserDefaults(string filePath)
        {
            FilePath = filePath;
            if (File.Exists(filePath))
            {
                try { _values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(filePath)) ?? _values; }
                catch (JsonException) { }
            }
        }

        public static NSUserDefaults StandardUserDefaults
        {
            get
            {
                if (_standard != null) return _standard;
                var domain = NSBundle.MainBundle.BundleIdentifier ?? Assembly.GetEntryAssembly()?.GetName().Name ?? "NSGlobalDomain";
                var folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
                return _standard = new NSUserDefaults(Path.Combine(folder, domain, "UserDefaults.json"));
            }
        }

        /// <summary>The file this domain is kept in.</summary>
        public string FilePath { get; }

        public string StringForKey(string defaultName)
        {
            lock (_values)
            {
                if (!_values.TryGetValue(defaultName, out var value)) return null;
                return value.ValueKind switch
                {
                    JsonValueKind.String => value.GetString(),
                    JsonValueKind.Number => value.GetRawText(),
                    JsonValueKind.True => "1",
                    JsonValueKind.False => "0",
                    _ => null
                };
            }
        }

        public string[] StringArrayForKey(string defaultName)
        {
            // Here an array holding a number or other non-string element makes the deserialisation
            // throw, whereas Foundation's stringArrayForKey returns nil for such an array.
            lock (_values) return _values.TryGetValue(defaultName, out var value) && value.ValueKind == JsonValueKind.Array ? value.Deserialize<string[]>() : null;
        }

        public void SetString(string value, string defaultName) => Set(defaultName, value);
        internal void SetStringArray(string[] value, string defaultName) => Set(defaultName, value);
        public void SetBool(bool value, string defaultName) => Set(defaultName, value);
        public void SetInt(nint value, string defaultName) => Set(defaultName, (long)value);
        public void RemoveObject(string defaultName) { lock (_values) { if (_values.Remove(defaultName)) Save(); } }

        void Set(string key, object value)
        {
            lock (_values)
            {
                if (value == null) _values.Remove(key);
                else _values[key] = JsonSerializer.SerializeToElement(value);
                // This stub rewrites the whole file on each change, writing a temporary file and
                // moving it over the old one, whereas Foundation keeps changes in memory and
                // writes them later.
                Save();
            }
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            var temp = FilePath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(temp, FilePath, true);
        }
    }
}
