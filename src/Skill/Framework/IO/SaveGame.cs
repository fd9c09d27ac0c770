using System;
using System.IO;
using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// Keeps the game's save data (the profiles and the active one) in one file under
    /// Application.persistentDataPath: the binary form of the save data as Base64 text, encrypted
    /// with SaveSecretKey through SecurePlayerPrefs. The first instance loads the file on Awake
    /// (a missing or unreadable file gives a new save with one default profile), lives across
    /// scene loads and is reachable through Instance.
    /// </summary>
    public abstract class SaveGame : MonoBehaviour
    {
        /// <summary>
        /// Name of the save file under Application.persistentDataPath.
        /// </summary>
        public const string FileName = "SaveGame.sav";

        private ISaveData _SaveData;
        private float _PlayTimeStart;

        public static SaveGame Instance { get; private set; }

        /// <summary>
        /// Full path of the save file.
        /// </summary>
        public static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        /// <summary>
        /// The profile in play.
        /// </summary>
        public IProfile ActiveProfile { get; private set; }

        /// <summary>
        /// Key the save file is encrypted with.
        /// </summary>
        protected abstract string SaveSecretKey { get; }

        public abstract IProfile CreateProfile();

        protected abstract ISaveData CreateSaveData();

        /// <summary>
        /// Called with the active profile after loading (or replacing) it, to validate its data.
        /// </summary>
        protected abstract void LoadProfileData(IProfile profile);

        /// <summary>
        /// Fills a new profile with its first values.
        /// </summary>
        protected virtual void DefaultProfile(IProfile profile)
        {
            profile.LastSaveDateTime = new DateTime(System.DateTime.UtcNow);
        }

        /// <summary>
        /// Called before each save, to put into the profile what is kept elsewhere while playing.
        /// </summary>
        protected virtual void CommiteChanges(IProfile profile)
        {
        }

        /// <summary>
        /// Called after each save, to send the profile to the cloud.
        /// </summary>
        protected virtual void SaveCloud()
        {
        }

        protected virtual void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Load();
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        private void Load()
        {
            _SaveData = ReadFile();
            if (_SaveData == null)
                _SaveData = CreateSaveData();
            IProfile[] profiles = _SaveData.GetProfiles();
            if (profiles == null || profiles.Length == 0)
            {
                IProfile profile = CreateProfile();
                DefaultProfile(profile);
                _SaveData.AddProfile(profile);
                _SaveData.ActiveProfileIndex = 0;
                profiles = _SaveData.GetProfiles();
            }
            if (_SaveData.ActiveProfileIndex < 0 || _SaveData.ActiveProfileIndex >= profiles.Length)
                _SaveData.ActiveProfileIndex = 0;
            ActiveProfile = profiles[_SaveData.ActiveProfileIndex];
            LoadProfileData(ActiveProfile);
            _PlayTimeStart = Time.realtimeSinceStartup;
        }

        private ISaveData ReadFile()
        {
            string path = FilePath;
            if (!File.Exists(path))
                return null;
            try
            {
                string text;
                if (!SecurePlayerPrefs.TryDecrypt(File.ReadAllText(path), SaveSecretKey, out text))
                {
                    Debug.LogWarning("Can not decrypt the save file, a new save begins.");
                    return null;
                }
                ISaveData data = CreateSaveData();
                SaveUtil.LoadFromBinary(data, System.Convert.FromBase64String(text));
                return data;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Puts the given profile in place of the active one (e.g. a newer one from the cloud).
        /// </summary>
        public void ReplaceActiveProfile(IProfile profile)
        {
            _SaveData.ReplaceProfile(_SaveData.ActiveProfileIndex, profile);
            ActiveProfile = profile;
            LoadProfileData(profile);
        }

        /// <summary>
        /// Adds the time played since the last save to the active profile, writes the save file,
        /// then calls SaveCloud.
        /// </summary>
        public void Save()
        {
            CommiteChanges(ActiveProfile);
            float now = Time.realtimeSinceStartup;
            ActiveProfile.TotalPlayTime += now - _PlayTimeStart;
            _PlayTimeStart = now;
            ActiveProfile.LastSaveDateTime = new DateTime(System.DateTime.UtcNow);
            string text = System.Convert.ToBase64String(SaveUtil.SaveToBinary(_SaveData));
            File.WriteAllText(FilePath, SecurePlayerPrefs.Encrypt(text, SaveSecretKey));
            _SaveData.SetAsClean();
            SaveCloud();
        }
    }
}
