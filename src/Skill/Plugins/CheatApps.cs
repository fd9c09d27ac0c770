/*
 * Keeps a persistent singleton list of app package names and checks whether any of them are
 * installed through AndroidUtil.PackageExists. Awake loads the list from PlayerPrefs as XML and
 * falls back to a built-in default. Start arms a retry timer, and Update launches the download
 * coroutine once the timer expires, provided no download is running or stopped. The downloaded
 * text is read either as XML or as one name per line, merged into the current list without
 * duplicates, and saved back to PlayerPrefs. A failed download re-arms the timer with
 * RetryInterval, so attempts repeat until one counts as completed or StopDownload is called.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Skill.Framework;
using Skill.Framework.IO;
using UnityEngine;

namespace Skill.Plugins
{
    public class CheatApps : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key shared by LoadCheatAppList and SaveCheatAppList, under which the list is
        /// stored as XML.
        /// </summary>
        static readonly string SaveId = "CHEATAPPSPLIST";

        public static CheatApps Instance { get; private set; }

        /// <summary>
        /// Holder for the package names that implements both the XML and the binary IStreamable
        /// forms, so SaveUtil can read and write it; Apps stays null until it is loaded or
        /// defaulted.
        /// </summary>
        [System.Serializable]
        private class CheatAppList : IStreamable
        {
            public string[] Apps;
            public CheatAppList()
            {

            }

            public static CheatAppList CreateCheatAppList()
            {
                return new CheatAppList();
            }

            public void Save(Skill.Framework.IO.XmlElement e, XmlSaveStream stream)
            {
                XmlElement element = stream.Create("Apps", this.Apps);
                e.AppendChild(element);
            }

            public void Save(BinarySaveStream stream)
            {
                stream.Write(this.Apps);
            }

            public void Load(Skill.Framework.IO.XmlElement e, XmlLoadStream stream)
            {
                // Only a child named "Apps" is read and any other element is skipped; if no such
                // child exists, Apps keeps whatever value it had before.
                for (XmlElement element = e.FirstChild; element != null; element = e.GetNextSibling(element))
                {
                    switch (element.Name)
                    {
                        case "Apps":
                            this.Apps = stream.ReadStringArray(element);
                            break;
                    }
                }
            }

            public void Load(BinaryLoadStream stream)
            {
                this.Apps = stream.ReadStringArray();
            }
        }

        public string Url = "http://games.example/gamedata/cheatapps.txt";
        public bool DownloadOnStart = true;
        /// <summary>
        /// Delay handed to the retry timer after a failed attempt, in place of the shorter delays
        /// used by Start and StartDownload.
        /// </summary>
        public float RetryInterval = 200f;

        /// <summary>
        /// Set for the whole run of TryAgain; Update and StartDownload check it so two download
        /// coroutines never overlap.
        /// </summary>
        bool _IsDownloading;
        /// <summary>
        /// Blocks new attempts in Update while set, but leaves the timer armed, so clearing it lets
        /// the next expired check start a download.
        /// </summary>
        bool _StopDownload;
        /// <summary>
        /// Result of the current attempt only; the public IsDownloadCompleted is set from it once a
        /// run succeeds and is never reset.
        /// </summary>
        bool _IsDownloadCompleted;
        CheatAppList _CheatAppList;
        TimeWatch _RetryTW;

        #region Public Properties

        public static string[] Apps
        {
            get
            {
                // With no live instance, callers get an empty array instead of a null reference.
                if (Instance != null)
                    return Instance._CheatAppList.Apps;

                return new string[0];
            }
        }

        public bool IsDownloadCompleted { get; private set; }

        #endregion

        #region Public Methods

        public void StopDownload()
        {
            _StopDownload = true;
        }

        /// <summary>
        /// Clears any earlier stop even when a download is already running; in that case the timer
        /// is not re-armed, and the running coroutine arms it again on its own if it fails.
        /// </summary>
        public void StartDownload(float delay = 1.0f)
        {
            _StopDownload = false;
            if (!_IsDownloading)
            {
                _RetryTW.Begin(delay);
            }
        }

        #endregion

        #region MonoBehaviour Methods

        void Awake()
        {
            // First instance becomes the singleton and survives scene loads; any later copy
            // destroys its own GameObject, so only one list and one download loop exist.
            if (Instance == null)
            {
                Instance = this;
                _IsDownloading = false;
                GameObject.DontDestroyOnLoad(this.gameObject);
                LoadCheatAppList();
            }
            else
            {
                GameObject.Destroy(this.gameObject);
            }
        }

        void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        void Start()
        {
            if (DownloadOnStart)
            {
                // The first attempt starts a fixed 5 units after Start; later attempts use
                // RetryInterval.
                _RetryTW.Begin(5);
            }
        }

        void Update()
        {
            if (_RetryTW.IsEnabledAndOver)
            {
                if (!_StopDownload && !_IsDownloading)
                {
                    // Ending the timer before starting the coroutine stops the next frames from
                    // seeing it expired again and launching a second download.
                    _RetryTW.End();
                    StartCoroutine(TryAgain());
                }
            }
        }

        #endregion

        #region Private Methods
        IEnumerator TryAgain()
        {
            _IsDownloading = true;
            // Assumed complete at the start; only the error branch and the empty-body branch below
            // mark it false to schedule a retry, so a body that throws while parsing still counts
            // as completed.
            _IsDownloadCompleted = true;
            using (WWW packagelistWWW = new WWW(Url))
            {
                yield return packagelistWWW;
                if (packagelistWWW.isDone)
                {
                    if (!string.IsNullOrEmpty(packagelistWWW.error))
                    {
                        print(packagelistWWW.error);

                        _IsDownloadCompleted = false;
                    }
                    else if (packagelistWWW.bytesDownloaded > 0 && packagelistWWW.bytes != null)
                    {
                        try
                        {
                            // A null result, from an empty or unparsable body, skips the merge, so
                            // the stored list stays unchanged.
                            var newList = LoadData(packagelistWWW.text);
                            if (newList != null)
                            {
                                Merge(newList);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                        
                    }
                    else
                        _IsDownloadCompleted = false;

                }

            }
            if (!_IsDownloadCompleted)
            {
                // Re-arming here is the only thing that keeps retries going after a failure.
                _RetryTW.Begin(RetryInterval, true);
            }
            else
            {
                IsDownloadCompleted = true;
                print("Download Cheat Apps List Completed");
            }
            _IsDownloading = false;
            yield return null;
        }

        /// <summary>
        /// Appends each incoming name missing from the current list; checking against the growing
        /// array also drops repeats within the new list, e.g. current [a, b] plus new [b, c, c]
        /// gives [a, b, c].
        /// </summary>
        private void Merge(CheatAppList newlist)
        {
            if (newlist.Apps != null)
            {
                foreach (var newapp in newlist.Apps)
                {
                    if (!ArrayUtil.Contains(_CheatAppList.Apps, newapp))
                    {
                        ArrayUtil.Add(ref _CheatAppList.Apps, newapp);
                    }
                }
            }

            // Runs even when the new list is null, so the current list is written back either way.
            SaveCheatAppList();
        }

        private CheatAppList LoadData(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;

            var text2 = text.TrimStart();
            // Leading whitespace is ignored only for this test; the XML parser receives the
            // untrimmed text.
            if (text2.StartsWith("<"))
            {
                try
                {
                    var list = new CheatAppList();
                    SaveUtil.LoadFromXmlContent(list, text);
                    return list;
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                    return null;
                }
            }
            else
            {
                var list = new CheatAppList();
                var apps = new List<string>();
                using (StringReader reader = new StringReader(text))
                {
                    string line;
                    // Every line becomes an entry, blank ones included: "a\n\nb" yields ["a", "",
                    // "b"], while a trailing newline adds no extra entry.
                    while ((line = reader.ReadLine()) != null)
                    {
                        apps.Add(line);
                    }
                }

                list.Apps = apps.ToArray();
                return list;
            }
        }

        /// <summary>
        /// Used whenever nothing usable is stored; it replaces the whole Apps array rather than
        /// merging into it.
        /// </summary>
        void DefaultCheatAppList()
        {
            if (_CheatAppList == null)
                _CheatAppList = new CheatAppList();

            _CheatAppList.Apps = new string[]
            {
            "com.android.vending.billing.InAppBillingService.LACK",
		    "com.android.vending.billing.InAppBillingService.LOCK",
		    "org.sbtools.gamehack",
            "cn.lm.sq",
            };
        }

        void LoadCheatAppList()
        {
            // If the stored XML fails to load, the defaults are used for this session but not
            // saved, so the stored entry is left as it was.
            if (PlayerPrefs.HasKey(SaveId))
            {
                try
                {
                    _CheatAppList = new CheatAppList();
                    SaveUtil.LoadXmlFromPlayerPrefs(_CheatAppList, SaveId);
                }
                catch (Exception exception)
                {
                    DefaultCheatAppList();
                    Debug.LogException(exception);
                }
            }
            else
            {
                DefaultCheatAppList();
                SaveCheatAppList();
            }

        }

        void SaveCheatAppList()
        {
            if (_CheatAppList != null)
            {
                try
                {
                    SaveUtil.SaveXmlToPlayerPrefs(_CheatAppList, SaveId);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

        }

        #endregion

        /// <summary>
        /// Checks the current in-memory list, so names merged from a download during this session
        /// are included.
        /// </summary>
        public bool CheckInstall()
        {
            return AndroidUtil.PackageExists(_CheatAppList.Apps);
        }
    }
}
