/*
 * Keeps the server's app version list for the running build and answers whether a newer or forced
 * version exists. In Awake the single persistent instance starts from an empty list and replaces
 * it with any copy cached in PlayerPrefs. From Start, a timer triggers a download from Url after 3
 * seconds, and a failed or empty download schedules another attempt 60 seconds later. A downloaded
 * list replaces the current one but is cached only when it reports a newer version. The static
 * queries read the instance through AppSetting's ids and return false or 0 until both singletons
 * exist.
 */
using Skill.Framework;
using Skill.Framework.IO;
using System.Collections;
using UnityEngine;

namespace Skill.ServerControl
{
    public class AppVersionManager : MonoBehaviour
    {
        public string Url;
        /// <summary>
        /// Version number of the running build, compared with the server's Version and
        /// ForceVersion; hidden from the inspector.
        /// </summary>
        [HideInInspector]
        public int AppVersion;

        private static AppVersionManager _Instance;
        private AppVersionData _Data;
        /// <summary>
        /// PlayerPrefs key under which the last saved list is cached as XML.
        /// </summary>
        private const string APPVKEY = "APPVSKS";
        /// <summary>
        /// Stops Update from starting a second download while one is in progress.
        /// </summary>
        private bool _IsDownloading;

        private TimeWatch _RetryTW;

        private void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                DontDestroyOnLoad(gameObject);
                _Data = new AppVersionData();
                Validate(_Data);

                LoadData();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Replaces a null Apps array with an empty one and null ids with empty strings, so later
        /// code can iterate Apps without a null check.
        /// </summary>
        private void Validate(AppVersionData data)
        {
            if (data.Apps == null)
            {
                data.Apps = new AppVersionData.App[0];
            }

            foreach (var item in data.Apps)
            {
                if(item.Id == null)
                {
                    item.Id = string.Empty;
                }
            }
        }

        private void SaveData()
        {
            if (_Data != null)
            {
                SaveUtil.SaveXmlToPlayerPrefs<AppVersionData>(_Data, APPVKEY);
            }
        }

        private void LoadData()
        {
            if (PlayerPrefs.HasKey(APPVKEY))
            {
                try
                {
                    var data = new AppVersionData();
                    SaveUtil.LoadXmlFromPlayerPrefs<AppVersionData>(data, APPVKEY);
                    Validate(data);
                    // _Data is swapped only after loading and validation succeed; on an exception
                    // the previous list stays.
                    _Data = data;
                }
                catch (System.Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        private void Start()
        {
            _RetryTW.Begin(3f);
        }

        /// <summary>
        /// An entry matching the market-specific id wins over one matching the plain AppId. For
        /// example, with AppId "game" an entry "gameBazaar" is chosen over "game". Returns null
        /// when neither is present.
        /// </summary>
        private AppVersionData.App GetApp()
        {
            foreach (var app in _Instance._Data.Apps)
            {
                if (app.Id == AppSetting.Instance.MarketAppId)
                {
                    return app;
                }
            }

            foreach (var app in _Instance._Data.Apps)
            {
                if (app.Id == AppSetting.Instance.AppId)
                {
                    return app;
                }
            }

            return null;
        }

        public static bool HasNewVersion()
        {
            if (_Instance != null && AppSetting.Instance != null)
            {
                var serverVersion = 0;
                AppVersionData.App app = _Instance.GetApp();
                if (app != null)
                {
                    serverVersion = app.Version;
                }

                // Example: AppVersion 5 and server Version 7 give true. With no matching entry,
                // serverVersion is 0, so nothing is reported for AppVersion 0 or above.
                return serverVersion > _Instance.AppVersion;
            }
            return false;
        }

        public static int GetNewVersionNumber()
        {
            if (_Instance != null && AppSetting.Instance != null)
            {
                AppVersionData.App app = _Instance.GetApp();
                if (app != null)
                {
                    return app.Version;
                }
            }
            return 0;
        }

        public static bool ForceUpgradeToThisVersion()
        {
            if (_Instance != null && AppSetting.Instance != null)
            {
                AppVersionData.App app = _Instance.GetApp();
                if (app != null)
                {
                    // Example: AppVersion 3 with ForceVersion 4 forces an upgrade; with
                    // ForceVersion 3 or lower it does not.
                    return _Instance.AppVersion < app.ForceVersion;
                }
            }
            return false;
        }

        private void Update()
        {
            if (_RetryTW.IsEnabledAndOver && !_IsDownloading)
            {
                // The timer is stopped before the download starts, so only a failure re-arms it,
                // and no further request is made after a successful download.
                _RetryTW.End();
                if (!string.IsNullOrEmpty(Url))
                {
                    StartCoroutine(TryAgain());
                }
                else
                {
                    Debug.LogWarning("Invalid appversion address");
                }
            }
        }

        private IEnumerator TryAgain()
        {
            _IsDownloading = true;

            bool isDownloadCompleted = true;

            using (var www = new WWW(Url))
            {
                yield return www;

                if (www.isDone)
                {
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        print(www.error);
                        isDownloadCompleted = false;
                    }
                    else
                    {
                        // A response with no error but with no bytes or empty text counts as a
                        // failure and is retried.
                        if (www.bytesDownloaded > 0 && www.bytes != null && !string.IsNullOrEmpty(www.text))
                        {
                            try
                            {
                                // Parse errors are caught inside Load, so they do not count as a
                                // failed download and no retry follows.
                                Load(www.text);
                            }
                            catch (System.Exception ex)
                            {
                                Debug.LogException(ex);
                            }
                        }
                        else
                        {
                            isDownloadCompleted = false;
                        }
                    }
                }
            }

            if (!isDownloadCompleted)
            {
                _RetryTW.Begin(60f, true);
            }

            _IsDownloading = false;
            yield return null;
        }

        private void Load(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            try
            {
                AppVersionData data = new AppVersionData();
                SaveUtil.LoadFromXmlContent<AppVersionData>(data, content);
                Validate(data);
                _Data = data;

                // The new list is kept in memory either way, but it is written to PlayerPrefs only
                // when it offers a version newer than AppVersion.
                if (HasNewVersion())
                {
                    SaveData();
                }
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
    }
}
