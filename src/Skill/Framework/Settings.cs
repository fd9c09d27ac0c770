using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using Skill.Framework.Audio;

namespace Skill.Framework
{
    /// <summary>
    /// Global settings of the game: language, volumes, vibration and the input key maps. Created
    /// by Global.CreateSettings and kept in PlayerPrefs by Global.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// A named input action with its keyboard key and its gamepad key.
        /// </summary>
        public struct KeyMap
        {
            /// <summary>
            /// Name of the action
            /// </summary>
            public string Name;
            /// <summary>
            /// Keyboard key
            /// </summary>
            public KeyCode PrimaryKey;
            /// <summary>
            /// Gamepad key (the one the player can change)
            /// </summary>
            public KeyCode GamepadKey;

            /// <summary>
            /// Position of the map in the settings; GetKey(Index) returns it
            /// </summary>
            public int Index { get; internal set; }

            /// <summary>
            /// False for a default KeyMap, one that no settings hold
            /// </summary>
            public bool IsValid { get { return !string.IsNullOrEmpty(Name); } }
        }

        #region Properties
        public float MasterVolume = 1;
        public float MusicVolume = 1;
        public float FxVolume = 1;
        public float VoiceVolume = 1;
        public float CinematicVolume = 1;
        public Localization.Language Language;
        public bool Vibration;
        /// <summary>
        /// A free value the game may use as it needs
        /// </summary>
        public int ExtraInt1;

        private KeyMap[] _Keys = new KeyMap[0];
        #endregion

        #region Defaults
        public virtual void SetDefaultAudioSettings()
        {
            MasterVolume = MusicVolume = FxVolume = VoiceVolume = CinematicVolume = 1;
        }

        /// <summary>
        /// Set the key maps to those CreateInputKeys returns.
        /// </summary>
        public virtual void SetDefaultInputSettings()
        {
            _Keys = CreateInputKeys();
            if (_Keys == null)
                _Keys = new KeyMap[0];
            for (int i = 0; i < _Keys.Length; i++)
                _Keys[i].Index = i;
        }

        /// <summary>
        /// Key maps of the game with their default keys.
        /// </summary>
        protected virtual KeyMap[] CreateInputKeys()
        {
            return new KeyMap[0];
        }
        #endregion

        #region Keys
        /// <summary>
        /// The key map of that name, or an invalid (default) KeyMap when there is none.
        /// </summary>
        public KeyMap GetKey(string name)
        {
            for (int i = 0; i < _Keys.Length; i++)
            {
                if (_Keys[i].Name == name)
                    return _Keys[i];
            }
            return default(KeyMap);
        }

        /// <summary>
        /// The key map at that index, or an invalid (default) KeyMap when out of range.
        /// </summary>
        public KeyMap GetKey(int index)
        {
            if (index >= 0 && index < _Keys.Length)
                return _Keys[index];
            return default(KeyMap);
        }

        /// <summary>
        /// Whether the keyboard key or the gamepad key of the map is held down.
        /// </summary>
        public bool IsKey(int index)
        {
            KeyMap map = GetKey(index);
            return map.IsValid && (Input.GetKey(map.PrimaryKey) || Input.GetKey(map.GamepadKey));
        }

        /// <summary>
        /// Whether the keyboard key or the gamepad key of the map went down in this frame.
        /// </summary>
        public bool IsKeyDown(int index)
        {
            KeyMap map = GetKey(index);
            return map.IsValid && (Input.GetKeyDown(map.PrimaryKey) || Input.GetKeyDown(map.GamepadKey));
        }

        /// <summary>
        /// Change the gamepad key of the named map.
        /// </summary>
        /// <param name="name">name of the map</param>
        /// <param name="key">new gamepad key</param>
        /// <param name="swap">when true, a map that already had this key gets the old key of the named map</param>
        public void ChangeGamepadKey(string name, KeyCode key, bool swap)
        {
            KeyMap map = GetKey(name);
            if (!map.IsValid) return;
            int index = map.Index;

            KeyCode oldKey = _Keys[index].GamepadKey;
            if (swap)
            {
                for (int i = 0; i < _Keys.Length; i++)
                {
                    if (i != index && _Keys[i].GamepadKey == key)
                        _Keys[i].GamepadKey = oldKey;
                }
            }
            _Keys[index].GamepadKey = key;
        }
        #endregion

        /// <summary>
        /// Volume of the category: the master volume times the category's own.
        /// </summary>
        public float GetVolume(SoundCategory category)
        {
            switch (category)
            {
                case SoundCategory.Music: return MasterVolume * MusicVolume;
                case SoundCategory.FX: return MasterVolume * FxVolume;
                case SoundCategory.Voice: return MasterVolume * VoiceVolume;
                case SoundCategory.Cinematic: return MasterVolume * CinematicVolume;
                default: return MasterVolume;
            }
        }

        #region Save and load
        private const string KeyPrefix = "Key.";

        /// <summary>
        /// The settings as text, one 'name=value' line each; the gamepad keys as 'Key.name=code'.
        /// </summary>
        internal string Save()
        {
            StringBuilder text = new StringBuilder();
            Append(text, "MasterVolume", MasterVolume);
            Append(text, "MusicVolume", MusicVolume);
            Append(text, "FxVolume", FxVolume);
            Append(text, "VoiceVolume", VoiceVolume);
            Append(text, "CinematicVolume", CinematicVolume);
            text.Append("Language=").Append((int)Language).Append('\n');
            text.Append("Vibration=").Append(Vibration ? 1 : 0).Append('\n');
            text.Append("ExtraInt1=").Append(ExtraInt1).Append('\n');
            for (int i = 0; i < _Keys.Length; i++)
                text.Append(KeyPrefix).Append(_Keys[i].Name).Append('=').Append((int)_Keys[i].GamepadKey).Append('\n');
            return text.ToString();
        }

        private static void Append(StringBuilder text, string name, float value)
        {
            text.Append(name).Append('=').Append(value.ToString("R", CultureInfo.InvariantCulture)).Append('\n');
        }

        /// <summary>
        /// Read back what Save wrote. Values that are missing or unreadable keep their current value.
        /// </summary>
        internal void Load(string text)
        {
            foreach (string line in text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                string name = line.Substring(0, eq);
                string value = line.Substring(eq + 1);
                float f;
                int n;
                bool isFloat = float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f);
                bool isInt = int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n);

                if (name.StartsWith(KeyPrefix, StringComparison.Ordinal))
                {
                    string mapName = name.Substring(KeyPrefix.Length);
                    for (int i = 0; i < _Keys.Length; i++)
                    {
                        if (isInt && _Keys[i].Name == mapName)
                            _Keys[i].GamepadKey = (KeyCode)n;
                    }
                    continue;
                }

                switch (name)
                {
                    case "MasterVolume": if (isFloat) MasterVolume = f; break;
                    case "MusicVolume": if (isFloat) MusicVolume = f; break;
                    case "FxVolume": if (isFloat) FxVolume = f; break;
                    case "VoiceVolume": if (isFloat) VoiceVolume = f; break;
                    case "CinematicVolume": if (isFloat) CinematicVolume = f; break;
                    case "Language": if (isInt) Language = (Localization.Language)n; break;
                    case "Vibration": if (isInt) Vibration = n != 0; break;
                    case "ExtraInt1": if (isInt) ExtraInt1 = n; break;
                }
            }
        }
        #endregion
    }
}
