/*
 * Keeps a single persistent instance that downloads a notification list over HTTP, merges it with
 * the list saved on the device, and serves the entries that apply to this application. Awake loads
 * the saved XML file. Start works out the application ids and asks for a download. Update then
 * starts the TryAgain coroutine once the retry timer runs out. TryAgain fetches and validates the
 * list, merges and saves it, then downloads missing images, and schedules another attempt on any
 * failure. GetNotifications filters by application id, selected language and current time window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Skill.Framework;
using Skill.Framework.IO;
using static Skill.Framework.Localization;
using Skill.ServerControl;
using UnityEngine;
using Skill.Framework.Messaging;
using UnityEngine.Networking;
using DateTime = System.DateTime;

namespace Skill.ServerControl
{
	public class NotificationManager : MonoBehaviour 
    {
        public string Url = "http://notifications.example/gamedata/Adv/NotificationList.xml";
        public string MediaId;
        /// <summary>
        /// A second id an entry may carry to count as this app's. Start builds it from MediaId
        /// through the app settings. It stays null when MediaId is empty or no settings instance
        /// exists.
        /// </summary>
        private string _MarketMediaId;

        /// <summary>
        /// _IsDownloading stops a second coroutine from starting. _StopDownload blocks new starts
        /// from Update without interrupting a running attempt. _RetryTW schedules the next attempt.
        /// </summary>
        private bool _IsDownloading;
        private bool _StopDownload;
        private bool _IsDownloadCompleted;
        private TimeWatch _RetryTW;

        private NotificationData _NotificationList;
        public static NotificationManager Instance { get; private set; }

        /// <summary>
        /// Returns Valid Enabled Notifications of Current Application
        /// </summary>
        public NotificationData.Notification[] GetNotifications()
        {
            List<NotificationData.Notification> list = new List<NotificationData.Notification>();

            // Uses the shared universal time source when it exists; otherwise it uses the device
            // clock converted to UTC.
            DateTime now = DateTime.Now.ToUniversalTime();
            if (UniversalTime.Instance != null)
            {
                now = UniversalTime.Instance.Now;
            }

            int minYear = DateTime.MinValue.Year;

            foreach (var item in _NotificationList.Notifications)
            {
                if (item.AppId == MediaId || item.AppId == _MarketMediaId)
                {
                    // A start Year below 1, the year of DateTime.MinValue, counts as unset and is
                    // replaced by a 30-day window from now. This changes the stored entry and
                    // marks it dirty.
                    if(item.StartDate.Year < minYear)
                    {
                        item.StartDate = new Skill.Framework.IO.DateTime(now, false, false);
                        item.EndDate = new Skill.Framework.IO.DateTime(now.AddDays(30), false, false);
                    }

                    if (item.Language == Skill.Framework.Localization.SelectedLanguage)
                    {
                        // Both ends are inclusive: an entry whose window starts exactly now is
                        // returned.
                        if (now < item.StartDate.ToSystem() || now > item.EndDate.ToSystem()) continue;
                        list.Add(item);
                    }
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Only prevents new attempts; a download already running continues to its end.
        /// </summary>
        public void StopDownload() { _StopDownload = true; }
        public void StartDownload()
        {
            _StopDownload = false;
            if (!_IsDownloading)
            {
                // Arms the retry timer with 1 so that Update starts an attempt when it runs out.
                // Nothing is armed while a download is running.
                _RetryTW.Begin(1);
            }
        }

        /// <summary>
        /// Normalises a list before use. A null array becomes empty, unset start dates get a 30-day
        /// window from now, and null strings become empty. An ImageName with directory parts or
        /// invalid characters is cleared, so only bare file names reach the image file lookup.
        /// </summary>
        public static void Validate(NotificationData list)
        {
            if (list.Notifications == null)
            {
                list.Notifications = new NotificationData.Notification[0];
            }

            DateTime now = DateTime.Now.ToUniversalTime();

            int minYear = DateTime.MinValue.Year;

            foreach (var item in list.Notifications)
            {
                if (item.StartDate.Year < minYear)
                {
                    item.StartDate = new Skill.Framework.IO.DateTime(now, false, false);
                    item.EndDate = new Skill.Framework.IO.DateTime(now.AddDays(30), false, false);
                }

                if (item.ImageName == null) item.ImageName = string.Empty;
                // Empty names are left alone. For example, a/b.png is cleared because
                // Path.GetFileName returns b.png, which differs from the whole name.
                if (item.ImageName.Length > 0 && !IsPlainFileName(item.ImageName)) item.ImageName = string.Empty;
                if (item.ImageUrl == null) item.ImageUrl = string.Empty;
                if (item.Link == null) item.Link = string.Empty;
                if (item.AppId == null) item.AppId = string.Empty;
                if (item.Text == null) item.Text = string.Empty;
                if (item.Title == null) item.Title = string.Empty;
            }
        }

        /// <summary>
        /// Rejects . and .., any character that is invalid in file names, and any name with a
        /// directory part.
        /// </summary>
        private static bool IsPlainFileName(string name)
        {
            return name != "." && name != ".."
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && Path.GetFileName(name) == name;
        }

        private void LoadNotificationList()
        {
            // Starting from an empty list leaves a usable list even when the file is missing. A
            // failed load resets the array, which a partial read may have changed.
            _NotificationList = new NotificationData();
            _NotificationList.Notifications = new NotificationData.Notification[0];

            if(File.Exists(NotificationListFilePath))
            {
                try
                {
                    SaveUtil.LoadFromXmlFile(_NotificationList, NotificationListFilePath);
                }
                catch (Exception ex)
                {
                    _NotificationList.Notifications = new NotificationData.Notification[0];
                    UnityEngine.Debug.LogException(ex);
                }
            }

            Validate(_NotificationList);
        }
        public void SaveNotificationList()
        {
            // Writes only when something changed. The old file is deleted first, and the list is
            // marked clean after the write.
            if (_NotificationList != null && _NotificationList.IsDirty)
            {
                var path = NotificationListFilePath;
                var dir = Path.GetDirectoryName(path);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                if(File.Exists(path)) File.Delete(path);

                SaveUtil.SaveToXmlFile(_NotificationList, path);
                _NotificationList.SetAsClean();
            }
        }

        #region Unity Monobehaviour
        void Awake()
        {
            // The first instance survives scene loads and owns the saved list. Any later instance
            // destroys its own game object.
            if (Instance == null)
            {
                Instance = this;
                _IsDownloading = false;
                DontDestroyOnLoad(gameObject);
                LoadNotificationList();
            }
            else
            {
                Destroy(gameObject);
            }
        }
        void OnDestroy()
        {
            // Only the registered instance clears Instance, so destroying a duplicate from Awake
            // does not unset it.
            if(Instance == this)
            {
                Instance = null;
            }
        }
        protected virtual void Start()
        {
            // An id already set on the component takes precedence over the one from the app
            // settings.
            if(string.IsNullOrEmpty(MediaId))
            {
                if(AppSetting.Instance != null)
                {
                    MediaId = AppSetting.Instance.AppId;
                }
            }
            if(string.IsNullOrEmpty(MediaId))
            {
                Debug.LogError("MediaId is invalid");
            }
            else if (AppSetting.Instance != null)
            {
                _MarketMediaId = AppSetting.Instance.CreateMarketId(MediaId);
            }

            _IsDownloading = false;

            StartDownload();
        }

        void Update()
        {
            if (_RetryTW.IsEnabledAndOver && !_StopDownload && !_IsDownloading)
            {
                // Ending the timer means each expiry starts only one coroutine.
                _RetryTW.End();
                StartCoroutine(TryAgain());
            }
        }

        IEnumerator TryAgain()
        {
            // The attempt counts as successful until a step fails. Any failure below clears this
            // flag and leads to a retry.
            _IsDownloading = true;
            _IsDownloadCompleted = true;

            // Notification List
            using (WWW notificationListWWW = new WWW(this.Url))
            {
                yield return notificationListWWW;
                if (notificationListWWW.isDone)
                {
                    if (!string.IsNullOrEmpty(notificationListWWW.error))
                    {
                        print(notificationListWWW.error);
                        _IsDownloadCompleted = false;
                    }
                    else if ( notificationListWWW.bytesDownloaded > 0 && notificationListWWW.bytes != null )
                    {
                        try
                        {
                            var list = new NotificationData();
                            SaveUtil.LoadFromXmlContent(list, notificationListWWW.text);
                            Validate(list);

                            // The merge replaces the stored list with the downloaded entries
                            // before it is saved.
                            MergeNotifications(list);

                            SaveNotificationList();
                        }
                        catch (System.Exception ex) { UnityEngine.Debug.Log(ex.Message); _IsDownloadCompleted = false; }
                    }
                    else
                    {
                        _IsDownloadCompleted = false;
                    }
                }

                // Images are fetched even when the list download failed, using whatever list is
                // stored. An image is fetched only when the entry has both a name and a URL and no
                // file with that name exists yet.
                if (_NotificationList != null && _NotificationList.Notifications != null)
                {
                    foreach (var item in _NotificationList.Notifications)
                    {
                        if (!string.IsNullOrEmpty(item.ImageName))
                        {
                            var imageUrl = item.ImageUrl;
                            if (!string.IsNullOrEmpty(imageUrl) && !File.Exists(Utility.GetNoteImageFile(item.ImageName)))
                            {
                                using (WWW imageWWW = new WWW(imageUrl))
                                {
                                    yield return imageWWW;
                                    if (!string.IsNullOrEmpty(imageWWW.error))
                                    {
                                        print(imageWWW.error);
                                        _IsDownloadCompleted = false;
                                    }
                                    else
                                    {
                                        var texture = imageWWW.texture;
                                        if (texture != null)
                                        {
                                            if (!Utility.SaveTextureToFile(texture, Utility.GetNoteImageFile(item.ImageName)))
                                            {
                                                _IsDownloadCompleted = false;
                                            }
                                            // The texture is needed only to write the file, so it
                                            // is destroyed right after.
                                            Destroy(texture);
                                        }
                                        else
                                        {
                                            _IsDownloadCompleted = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (!_IsDownloadCompleted)
                {
                    // Any failure, in the list or in an image, re-arms the timer with 200, so
                    // Update runs the whole sequence again.
                    _RetryTW.Begin(200, true);
                }
                else
                {
                    if (Debug.isDebugBuild) print("Download Notifications Completed");
                }

                // Cleared last, so Update cannot start another attempt while this one is still
                // running.
                _IsDownloading = false;
                yield return null;
            }
        }

        /// <summary>
        /// Linear search that returns the first entry with the id, or null.
        /// </summary>
        private NotificationData.Notification GetNotById(int id)
        {
            if (_NotificationList != null && _NotificationList.Notifications != null)
            {
                foreach (var item in _NotificationList.Notifications)
                {
                    if (item.Id == id)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the new stored list from the downloaded entries only. Entries that have ended or
        /// belong to other apps are dropped, and stored entries absent from the download are lost.
        /// Example: stored ids 1 (read) and 2, with downloaded ids 1 and 3 both still running,
        /// gives id 1 marked read and id 3.
        /// </summary>
        private void MergeNotifications(NotificationData newList)
        {
            if (newList == null) return;
            if (newList.Notifications == null) return;

            Validate(newList);

            if (_NotificationList == null)
            {
                _NotificationList = new NotificationData();
                Validate(_NotificationList);
            }

            DateTime now = DateTime.Now.ToUniversalTime();
            if (UniversalTime.Instance != null)
            {
                now = UniversalTime.Instance.Now;
            }

            List<NotificationData.Notification> keptNotifications = new List<NotificationData.Notification>();

            foreach (var not in newList.Notifications)
            {
                // The end must be strictly after now, so an entry ending exactly now is dropped.
                if (not.EndDate.ToSystem() > now)
                {
                    if (not.AppId == MediaId || not.AppId == _MarketMediaId)
                    {
                        NotificationData.Notification oldNot = GetNotById(not.Id);

                        if (oldNot != null)
                        {
                            // Read is the only state carried over from the stored copy, which
                            // keeps the user's read marks across downloads.
                            not.Read = oldNot.Read;
                        }
                        keptNotifications.Add(not);
                    }
                }
            }
            // Assigning a new array always marks the list dirty, so SaveNotificationList will
            // write it.
            _NotificationList.Notifications = keptNotifications.ToArray();
        }

        #endregion

        public static string NotificationListFilePath
        {
            get
            {
                return Utility.GetFilePath("NotificationList.xml");
            }
        }

        public static void OpenLink(NotificationData.Notification notification)
        {
            if (notification != null && !string.IsNullOrEmpty(notification.Link))
            {
                // GlobalApp and App pass Link to MarketUtility. Developer uses the developer name
                // from the app settings and ignores Link's value. Any other type opens Link as a
                // URL. App and Developer need AppSetting.Instance to exist.
                switch (notification.LinkType)
                {
                    case LinkType.GlobalApp:
                        MarketUtility.OpenPageGlobal(notification.Link);
                        break;
                    case LinkType.App:
                        MarketUtility.OpenPage(notification.Link, AppSetting.Instance.Market);
                        break;
                    case LinkType.Developer:
                        MarketUtility.OpenDeveloperPage(AppSetting.Instance.DeveloperName, AppSetting.Instance.Market);
                        break;
                    default:
                        Application.OpenURL(notification.Link);
                        break;
                }
            }
        }
	}
}
