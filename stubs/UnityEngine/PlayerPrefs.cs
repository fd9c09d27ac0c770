// Stand-in for the Unity engine: PlayerPrefs, kept in a file under Application.persistentDataPath. Plain behaviour, no rendering and no physics.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Values held in memory and written to PlayerPrefs.json on Save and on every change, so they survive a restart.
    /// </summary>
    public static partial class PlayerPrefs
    {
        private sealed partial class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store _Store;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Store Data
        {
            get
            {
                if (_Store == null)
                    Reload();
                return _Store;
            }
        }

        /// <summary>
        /// Reads the file again (an empty store when there is none).
        /// </summary>
        internal static void Reload()
        {
            _Store = new Store();
            string path = FilePath;
            if (!File.Exists(path))
                return;
            try
            {
                _Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
                if (_Store == null)
                    _Store = new Store();
            }
            catch (JsonException e)
            {
                Debug.LogWarning("PlayerPrefs file could not be read: " + e.Message);
            }
        }

        /// <summary>
        /// Forgets the values in memory; the file is read on next use.
        /// </summary>
        internal static void Unload() { _Store = null; }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        private static void Remove(string key)
        {
            Data.Ints.Remove(key);
            Data.Strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            Data.Ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Data.Strings[key] = value != null ? value : string.Empty;
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Data.Ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Data.Strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Data.Ints.ContainsKey(key) || Data.Strings.ContainsKey(key);
        }
    }
}
