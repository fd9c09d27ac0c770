using System;
using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Texts of one language (an asset loaded by Localization): each key with its text, and the
    /// subtitles of audio clips.
    /// </summary>
    public class Dictionary : ScriptableObject
    {
        /// <summary>
        /// A key with its text.
        /// </summary>
        [Serializable]
        public class TextKey
        {
            public string Key;
            public string Value;
        }

        public TextKey[] Keys;
        public AudioClipSubtitle[] Subtitles;

        private System.Collections.Generic.Dictionary<string, string> _Map;

        /// <summary>
        /// Text of the key; the key itself when the dictionary does not have it.
        /// </summary>
        public string GetValue(string key)
        {
            if (key == null) return null;
            if (_Map == null)
            {
                _Map = new System.Collections.Generic.Dictionary<string, string>();
                if (Keys != null)
                {
                    foreach (TextKey k in Keys)
                    {
                        // The first entry of a key wins.
                        if (k != null && k.Key != null && !_Map.ContainsKey(k.Key))
                            _Map.Add(k.Key, k.Value);
                    }
                }
            }
            string value;
            if (_Map.TryGetValue(key, out value))
                return value;
            return key;
        }

        /// <summary>
        /// Subtitles of the clip; one with only the clip when the dictionary has none for it.
        /// </summary>
        public AudioClipSubtitle GetSubtitle(AudioClip clip)
        {
            if (Subtitles != null)
            {
                foreach (AudioClipSubtitle s in Subtitles)
                {
                    if (s != null && s.Clip == clip)
                        return s;
                }
            }
            return new AudioClipSubtitle() { Clip = clip };
        }
    }
}
