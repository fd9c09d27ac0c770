/*
 * Keeps one persistent instance that holds the chosen language's loaded dictionaries and fonts,
 * and answers static lookups for text, fonts and subtitles. Awake registers the first instance and
 * destroys any later one. OnEnable and Start pick a language from the Global settings, and
 * OnEnable falls back to the one saved in PlayerPrefs. Setting SelectedLanguage unloads the
 * previous dictionaries and loads the new ones by resource path. It then refreshes the localized
 * UI components, raises LanguageChanged and saves the choice. The static accessors throw
 * InvalidOperationException when no instance has registered, except GetSupportedLanguages, which
 * searches the scene instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Skill.Framework
{

    /// <summary>
    /// Localization of the application texts
    /// </summary>
    public class Localization : MonoBehaviour
    {
        /// <summary>
        /// Available languages
        /// </summary>
        public enum Language
        {
            /// <summary>
            /// Members are saved to PlayerPrefs as their int value, so reordering them changes
            /// which language a stored number means.
            /// </summary>
            English,
            Persian,
            French,
            German,
            Japanese,
            Greek,
            Russian,
            Italian,
            Polish,
            Korean,
            Chinese_Simplified,
            Chinese_Traditional,
            Arabic,
            Hindi
        }

        /// <summary>
        /// Language Data
        /// </summary>
        [Serializable]
        public class LanguageData
        {
            public Language Language; // Language key
            /// <summary>
            /// Resource paths passed to Resources.Load; a position here is the dictionaryIndex used
            /// by GetText and GetSubtitle.
            /// </summary>
            public string[] Dictionaries;
            public Font[] Fonts; // fonts related to this language using index within
            public bool RightToLeft; //  if right to left mode
        }

        /// <summary>
        /// Collection of available Languages and their Font
        /// </summary>
        public LanguageData[] Languages;

        /// <summary>
        /// Selected language
        /// </summary>
        private LanguageData _SelectedLanguage;
        /// <summary>
        /// Loaded assets in the same order as _SelectedLanguage.Dictionaries; null while no
        /// language is loaded.
        /// </summary>
        private Dictionary[] _Dictionaries;

        /// <summary>
        /// The first instance to run Awake; every static member reads the instance from here.
        /// </summary>
        private static Localization _Instance;

        /// <summary>
        /// Language changed event
        /// </summary>
        public static event Action LanguageChanged;
        /// <summary>
        /// Language changed event inside the unity thread
        /// </summary>
        private static void OnLanguageChanged()
        {
           
            // Components are refreshed before outside subscribers run, so handlers see them
            // already updated.
            LocalizedMaterial.UpdateAll();
            UI.LocalizedHorizontalLayoutGroup.UpdateAll();
            UI.LocalizedImage.UpdateAll();
            UI.LocalizedText.UpdateAll();
            UI.LocalizedTextAlignment.UpdateAll();
            UI.LocalizedTransform.UpdateAll();
            UI.LocalizedVerticalLayoutGroup.UpdateAll();
            UI.RtlTransform.UpdateAll(); 
            UI.RtlImageFill.UpdateAll();




            if (LanguageChanged != null)
            {
                LanguageChanged();
            }
        }

        /// <summary>
        /// Whether an instance of Localization is available
        /// </summary>
        public static bool HasInstance
        {
            get { return _Instance != null; }
        }


     
        /// <summary>
        /// PlayerPrefs key under which the language is stored as an int.
        /// </summary>
        private const string _SAVEDLANGUAGE_KEY = "SAVEDLNG";
        /// <summary>
        ///  Get or Set the saved language on local storage
        /// </summary>
        private static Language SavedLanguage
        {
            // With no saved key the default is Persian.
            get { return PlayerPrefs.HasKey(_SAVEDLANGUAGE_KEY) ? (Language)PlayerPrefs.GetInt(_SAVEDLANGUAGE_KEY) : Language.Persian; }
            set { PlayerPrefs.SetInt(_SAVEDLANGUAGE_KEY, (int)value); }
        }
        /// <summary>
        /// Currently Selected Language
        /// </summary>
        public static Language SelectedLanguage
        {
            get
            {
                // With no language selected (one the list lacks was asked for), the saved one answers.
                if (_Instance != null) { return _Instance._SelectedLanguage != null ? _Instance._SelectedLanguage.Language : SavedLanguage; }
                else { throw new InvalidOperationException("Can not find instance of Localization"); }
            }
            set
            {
                if (_Instance != null)
                {
                    if (_Instance._SelectedLanguage != null)
                    {
                        // Choosing the language already selected returns at once: nothing is
                        // reloaded, no event is raised and nothing is saved.
                        if (value == _Instance._SelectedLanguage.Language) { return; }
                        //Unload Last Selected Language
                        if (_Instance._Dictionaries != null)
                        {
                            for (int i = 0; i < _Instance._Dictionaries.Length; i++)
                            {
                                // Each dictionary asset of the old language is unloaded before the
                                // array is dropped.
                                Resources.UnloadAsset(_Instance._Dictionaries[i]);
                            }
                             _Instance._Dictionaries = null;
                        }
                        // Cleared here so that, if the new value is not in Languages, the instance
                        // ends up with no language and GetText returns keys unchanged.
                        _Instance._SelectedLanguage = null;

                    }


                    //Checking whether value is valid
                    for (int i = 0; i < _Instance.Languages.Length; i++)
                    {
                        // The first entry with a matching Language wins; later duplicates are
                        // never reached.
                        if (_Instance.Languages[i].Language == value)
                        {
                            _Instance._SelectedLanguage = _Instance.Languages[i];
                            break;
                        }
                    }
                    if (_Instance._SelectedLanguage != null)
                    {
                       
                        //Loading New Language
                        _Instance._Dictionaries = new Dictionary[_Instance._SelectedLanguage.Dictionaries.Length];
                        for (int i = 0; i < _Instance._SelectedLanguage.Dictionaries.Length; i++)
                        {
                            // A path that Resources.Load cannot find leaves a null entry; GetText
                            // then returns the key for that index.
                            _Instance._Dictionaries[i] = Resources.Load<Dictionary>(_Instance._SelectedLanguage.Dictionaries[i]);
                        }

                        // Only a found language triggers the refresh and the event.
                        OnLanguageChanged();
                    }
                    else
                    {
                        // An unknown value leaves no language selected and the saved language
                        // untouched.
                        Debug.LogWarning(string.Format("Language '{0}' not found", value));
                    }
                }
                else { throw new InvalidOperationException("Can not find instance of Localization"); }


                // Reached only with an instance, since the else branch above throws.
                if (_Instance._SelectedLanguage != null)
                {
                    SavedLanguage = _Instance._SelectedLanguage.Language;
                }
            }
        }

        protected virtual void Awake()
        {
            // A second Localization, for example one in a reloaded scene, removes its whole
            // GameObject and keeps the first.
            if (_Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            _Instance = this;
            // The single instance survives scene loads.
            DontDestroyOnLoad(gameObject);
        }

        protected virtual void Start()
        {
            LoadLanguageFromSettings();
        }

        private bool _Loaded;
        public bool LoadFromSettings = true;

        /// <summary>
        /// _Loaded makes the settings apply at most once; if the settings language is missing from
        /// Languages, nothing is selected here.
        /// </summary>
        private void LoadLanguageFromSettings()
        {
            if (!_Loaded && LoadFromSettings && Global.Instance != null && Languages != null && Global.Instance.Settings != null)
            {
                for (int i = 0; i < Languages.Length; i++)
                {
                    if (Languages[i].Language == Global.Instance.Settings.Language)
                    {
                        SelectedLanguage = Languages[i].Language;
                        _Loaded = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Unity calls OnEnable before Start, so on the first enable the settings are tried and,
        /// failing that, the saved language is used; Start then tries the settings again.
        /// </summary>
        protected virtual void OnEnable()
        {
            LoadLanguageFromSettings();

            if (!_Loaded && Languages != null && Languages.Length > 0)
            {
                // If nothing was saved this asks for Persian, which selects nothing when Languages
                // lacks it.
                SelectedLanguage = SavedLanguage;
            }
        }



        /// <summary>
        /// Whether the selected language is right to left
        /// </summary>
        public static bool IsRightToLeft
        {
            get {
                // False when no language is selected.
                if (_Instance != null) { return _Instance._SelectedLanguage != null && _Instance._SelectedLanguage.RightToLeft; }
                else { throw new InvalidOperationException("Can not find instance of Localization"); }
            }
        }

        private Dictionary GetDictionary(int dictionaryIndex)
        {
            if (_SelectedLanguage != null && _Dictionaries != null && _Dictionaries.Length > 0)
            {
                // The index is clamped, so with 3 dictionaries index 5 reads index 2 and -1 reads
                // index 0.
                return _Dictionaries[Mathf.Clamp(dictionaryIndex, 0, _Dictionaries.Length - 1)];
            }
            return null;
        }

        /// <summary>
        /// Return a localized text
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="dictionaryIndex">index of the dictionary to return from</param>
        /// <returns></returns>
        public static string GetText(string key, int dictionaryIndex = 0)
        {
            if (_Instance != null)
            {
                Dictionary d = _Instance.GetDictionary(dictionaryIndex);
                if (d != null)
                {
                    return d.GetValue(key);
                }
                // Without a loaded dictionary the key itself is shown as the text.
                return key;
            }
            throw new InvalidOperationException("Can not find instance of Localization");
        }

        /// <summary>
        /// Return the selected language font
        /// </summary>
        /// <param name="fontIndex"></param>
        /// <returns></returns>
        public static Font GetFont(int fontIndex)
        {
            if (_Instance != null)
            {
                if (_Instance._SelectedLanguage != null && _Instance._SelectedLanguage.Fonts != null && _Instance._SelectedLanguage.Fonts.Length > 0)
                {
                    // Clamped like dictionaries: with 2 fonts, index 4 returns Fonts[1].
                    return _Instance._SelectedLanguage.Fonts[Mathf.Clamp(fontIndex, 0, _Instance._SelectedLanguage.Fonts.Length - 1)];
                }
                return null;
            }
            throw new InvalidOperationException("Can not find instance of Localization");
        }

        public static AudioClipSubtitle GetSubtitle(AudioClip clip, int dictionaryIndex = 0)
        {
            if (_Instance != null)
            {
                Dictionary d = _Instance.GetDictionary(dictionaryIndex);
                if (d != null) { return d.GetSubtitle(clip); }
                // Fallback subtitle carries only the clip.
                return new AudioClipSubtitle() { Clip = clip };
            }
            throw new InvalidOperationException("Can not find instance of Localization");
        }

        public static Language[] GetSupportedLanguages()
        {            
            var instance = _Instance;
            if (instance == null)
            {
                // Searches the loaded scenes when no instance has registered yet.
                instance = FindObjectOfType<Localization>();              
            }


            if(instance != null)
            { 
                 var l = new List<Language>();
                 if (instance.Languages != null)
                 {
                     foreach (LanguageData ld in instance.Languages)
                     {
                         // Duplicates are dropped, keeping the order of first appearance.
                         if (!l.Contains(ld.Language)) { l.Add(ld.Language); }
                     }
                 }
                 return l.ToArray();
             }
             // Empty array when no Localization exists.
             return new Language[0];
        }
    }
}
