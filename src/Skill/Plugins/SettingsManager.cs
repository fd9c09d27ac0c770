/*
 * Key-value store behind all Settings, kept in a ScriptableObject so it can be saved as an asset.
 * Every value is held as a string in _Data, and the typed getters convert on read and return the
 * default when the key is missing. Each Set writes only when the value changes, then calls
 * EditorDirty, which does nothing here.
 */
using System;
using System.IO;
using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;

namespace Skill.Plugins
{   
    public class SettingsManager : ScriptableObject, ISettingsStream
    {
        private const string SettingsAssetName = "SkillSettings";
        private const string SettingsPath = "Skill/Resources";
        private const string SettingsAssetExtension = ".asset";

        private static SettingsManager _Instance;

        public static SettingsManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // Loaded from a Resources asset named SkillSettings. If none exists, a fresh
                    // empty instance is created in memory, and this code saves nothing set on it.
                    _Instance = Resources.Load(SettingsAssetName) as SettingsManager;

                    if (_Instance == null)
                    {
                        _Instance = ScriptableObject.CreateInstance<SettingsManager>();
                    }
                }

                return _Instance;
            }
        }

        private void OnDestroy()
        {
            // Clears the cache so the next Instance access loads or creates the store again.
            if(_Instance == this)
            {
                _Instance = null;
            }
        }

        [SerializeField]
        private ObjectDictionary _Data = new ObjectDictionary();

        public void EditorDirty()
        {
        }

        public bool GetBool(string name, bool defaultValue = false)
        {
            string text;
            if(_Data.TryGetValue(name, out text))
            {
                // The stored text must be a bool string such as "True", because anything else
                // makes Convert.ToBoolean throw.
                return Convert.ToBoolean(text);
            }

            return defaultValue;
        }

        public string GetString(string name, string defaultValue)
        {
            string text;
            if (_Data.TryGetValue(name, out text))
            {
                return text;
            }

            return defaultValue;
        }

        public int GetInt(string name, int defaultValue = 0)
        {
            string text;
            if (_Data.TryGetValue(name, out text))
            {
                return Convert.ToInt32(text);
            }

            return defaultValue;
        }

        public float GetFloat(string name, float defaultValue = 0)
        {
            string text;
            if (_Data.TryGetValue(name, out text))
            {
                return Convert.ToSingle(text);
            }

            return defaultValue;
        }

        public void Set(string name, bool value)
        {
            string text;
            _Data.TryGetValue(name, out text);

            // A missing key always writes. An existing one is compared as a bool, so stored "true"
            // and value true count as equal and are left as stored.
            if(text == null || Convert.ToBoolean(text) != value)
            {
                _Data[name] = value.ToString();
                EditorDirty();
            }
        }

        public void Set(string name, string value)
        {
            string text;
            _Data.TryGetValue(name, out text);

            // Uses plain string equality, so Set("k", null) on a missing key writes nothing
            // because both sides are null.
            if (text != value)
            {
                _Data[name] = value;
                EditorDirty();
            }
        }

        public void Set(string name, int value)
        {
            string text;
            _Data.TryGetValue(name, out text);

            if (text == null || Convert.ToInt32(text) != value)
            {
                _Data[name] = value.ToString();
                EditorDirty();
            }
        }

        public void Set(string name, float value)
        {
            string text;
            _Data.TryGetValue(name, out text);

            if (text == null || Convert.ToSingle(text) != value)
            {
                // The value is stored with float.ToString and read back with Convert.ToSingle, and
                // both use the current culture.
                _Data[name] = value.ToString();
                EditorDirty();
            }
        }

        [ExposeProperty(1, "Plugins Directory", null)]
        public string PluginsDirectory
        {
            get
            {
                return GetString("PluginsDirectory", string.Empty);
            }

            set
            {
                Set("PluginsDirectory", value);
            }
        }
    }
}
