/*
 * Shows interstitial ads through several ad services as a Unity singleton, choosing one service
 * per attempt by priority and moving on to another when a load fails. Callers pass a zone name to
 * Cache or Show. Show drives the overlay panels and reports the outcome once through its callback.
 * Service events come back to handlers that update the panels, the per-service failure flags and
 * the per-zone daily counters. Zone limits, counters and service priorities are kept in
 * PlayerPrefs as XML, and counters are zeroed in Awake when the day changes. A remote XML config
 * fetched from Url can override priorities and zone limits, and subclasses supply the services
 * through CreateServices, which Start calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using UnityEngine;

using Skill.ServerControl;
using Skill.Framework;
using Skill.Framework.IO;
using DateTime = System.DateTime;

namespace Skill.ServerControl
{
    /// <summary>
    /// Only one instance survives Awake, and Instance points at it. Cache, Show and
    /// SetServicePriority rely on _Services, which exists only after Start.
    /// </summary>
    public abstract class InterstitialManager : MonoBehaviour
    {
        public static InterstitialManager Instance { get; private set; }

        /// <summary>
        /// Address of the remote XML config downloaded by TryAgain. When it is empty, Update logs a
        /// warning instead, and no further retry is scheduled.
        /// </summary>
        public string Url;
        /// <summary>
        /// Overlay panels toggled by the manager. DisableAllUI and IsOnTop dereference all five
        /// without a null check.
        /// </summary>
        public GameObject Loading;
        public GameObject Showing;
        public GameObject NotAvailable;
        public GameObject NotComplete;
        public GameObject ZoneNotAvailable;

        /// <summary>
        /// Zone definitions set on the component. LoadZones may replace this array with the saved
        /// copy, and its first element is the fallback when a zone name is not found.
        /// </summary>
        public AdZone[] Zones;

        /// <summary>
        /// Callback passed to the accepted Show; it is held here until Result invokes it and clears
        /// it.
        /// </summary>
        private Action<bool> _Result;
        /// <summary>
        /// Index into _Services of the current service. _Failed is a parallel array marking
        /// services whose load failed since the last reset.
        /// </summary>
        private int _ServiceIndex;
        private AdZone _ActiveZone;
        private bool[] _Failed;

        /// <summary>
        /// Limit given to _LoadTimeTW when a load starts during Show. When it runs out, Update
        /// treats the current service as having failed to load.
        /// </summary>
        public const float MAXLOADTIME = 6;
        private TimeWatch _LoadTimeTW;

        /// <summary>
        /// True from an accepted Show until the show completes, fails, ends uncompleted or is
        /// cancelled. While it is true, Cache and Show return immediately.
        /// </summary>
        public bool IsShowing { get; private set; }

        /// <summary>
        /// True when any of the five overlay panels is active, so callers can tell the manager's UI
        /// is covering the screen. Returns false when no instance exists.
        /// </summary>
        public static bool IsOnTop
        {
            get
            {
                if (Instance != null)
                    return
                        Instance.Loading.activeSelf ||
                        Instance.Showing.activeSelf ||
                        Instance.NotAvailable.activeSelf ||
                        Instance.NotComplete.activeSelf ||
                        Instance.ZoneNotAvailable.activeSelf;

                return false;
            }
        }

        private const string REWARDCOUNTKEY = "INREVC";

        /// <summary>
        /// Persisted counter that reads 0 when the key is absent. This class only increments it,
        /// after a completed show from a DailyLimited service.
        /// </summary>
        public int RewardCount
        {
            get
            {
                if (PlayerPrefs.HasKey(REWARDCOUNTKEY))
                    return PlayerPrefs.GetInt(REWARDCOUNTKEY);

                return 0;
            }
            set { PlayerPrefs.SetInt(REWARDCOUNTKEY, value); }
        }

        /// <summary>
        /// Called once in Start. The order of the returned array fixes the indices used by
        /// _ServiceIndex and _Failed.
        /// </summary>
        protected abstract InterstitialService[] CreateServices();


        private const string ZONESKEY = "INMAZONES";

        /// <summary>
        /// Serializes the whole Zones array, including each DailyUseCount, as XML into PlayerPrefs.
        /// Called after counter changes, after the daily reset and after remote updates.
        /// </summary>
        protected void SaveZones()
        {
            AdZoneCollection zc = new AdZoneCollection() { Zones = Zones };
            SaveUtil.SaveXmlToPlayerPrefs(zc, ZONESKEY);
        }

        /// <summary>
        /// The saved array replaces the current one only when there is none or both arrays have the
        /// same length. For example, four configured zones against three saved ones keep the
        /// configured zones until the next SaveZones overwrites the save.
        /// </summary>
        private void LoadZones()
        {
            if (PlayerPrefs.HasKey(ZONESKEY))
            {
                AdZoneCollection zc = new AdZoneCollection();
                SaveUtil.LoadXmlFromPlayerPrefs(zc, ZONESKEY);

                if (Zones == null || Zones.Length == zc.Zones.Length)
                    Zones = zc.Zones;
            }
        }

        //Zone son kaydetme tarihi
        private const string LASTDAYKEY = "INMALASTDAY";
        /// <summary>
        /// Date of the last daily reset, stored as a short date string. On the first access it
        /// stores today and returns it. If the stored text fails to parse, it returns today without
        /// rewriting the stored text.
        /// </summary>
        private DateTime LastDay
        {
            get
            {
                if (PlayerPrefs.HasKey(LASTDAYKEY))
                {
                    DateTime day;
                    if (DateTime.TryParse(PlayerPrefs.GetString(LASTDAYKEY), out day))
                        return day;
                }
                else
                    PlayerPrefs.SetString(LASTDAYKEY, DateTime.Today.ToShortDateString());

                return DateTime.Today;
            }
            set
            {
                PlayerPrefs.SetString(LASTDAYKEY, value.ToShortDateString());
            }
        }


        private const string SERVICEKEY = "INMASERVICE";

        /// <summary>
        /// Writes each service's Name and Priority in _Services order. LoadServices applies entries
        /// by name, so reordering CreateServices does not misassign priorities.
        /// </summary>
        protected void SaveServices()
        {
            ServiceCollection sc = new ServiceCollection();
            sc.Services = new ServiceCollection.ServiceInfo[_Services.Length];

            for (int i = 0; i < _Services.Length; i++)
            {
                sc.Services[i] = new ServiceCollection.ServiceInfo();
                sc.Services[i].Name = _Services[i].Name;
                sc.Services[i].Priority = _Services[i].Priority;
            }

            SaveUtil.SaveXmlToPlayerPrefs(sc, SERVICEKEY);
        }

        /// <summary>
        /// Applies saved priorities over the defaults from CreateServices. SetServicePriority
        /// ignores names with no matching service. An exception is logged and keeps the priorities
        /// applied up to that point.
        /// </summary>
        private void LoadServices()
        {
            if (PlayerPrefs.HasKey(SERVICEKEY))
            {
                try
                {
                    ServiceCollection sc = new ServiceCollection();
                    SaveUtil.LoadXmlFromPlayerPrefs(sc, SERVICEKEY);

                    if (sc.Services != null)
                    {
                        foreach (var info in sc.Services)
                            SetServicePriority(info.Name, info.Priority);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }


        // services
        private InterstitialService[] _Services;

        /// <summary>
        /// Current service. Valid only after Start has filled _Services.
        /// </summary>
        private InterstitialService Service { get { return _Services[_ServiceIndex]; } }

        /// <summary>
        /// _IsDownloading keeps Update from starting a second TryAgain while one is running.
        /// _RetryTW times the next download attempt.
        /// </summary>
        private bool _IsDownloading;
        private TimeWatch _RetryTW;
        /// <summary>
        /// A second instance destroys its own GameObject, leaving the first one as Instance. The
        /// survivor persists across scene loads, hides all panels, restores saved zones and zeroes
        /// daily counters when the date has changed.
        /// </summary>
        void Awake()
        {
            if (Instance != null)
                Destroy(gameObject);
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);

                DisableAllUI();

                LoadZones();

                // LastDay holds a midnight value, so Days becomes 1 once the date changes. With
                // LastDay at yesterday 00:00 and now at today 09:00, the difference is 33 hours,
                // Days is 1 and every zone counter is zeroed; later that same day Days is 0.
                var days = (DateTime.Now - LastDay).Days;
                if (days > 0)
                {
                    foreach (var zone in Zones)
                        zone.DailyUseCount = 0;

                    // Persists the zeroed counters, then records today so the reset runs only once
                    // per day.
                    SaveZones();
                    LastDay = DateTime.Today;
                }
            }
        }

        /// <summary>
        /// Clears Instance only for the real singleton, so destroying a duplicate leaves it in
        /// place.
        /// </summary>
        void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }

        /// <summary>
        /// Polls two timers. An expired load timeout is reported as a load failure of the current
        /// service. An expired retry timer starts a config download unless one is already running.
        /// </summary>
        void Update()
        {
            if (_LoadTimeTW.IsEnabledAndOver)
            {
                _LoadTimeTW.End();
                Service_LoadFailed(Service, InterstitialError.Unkown, "Load TimeOut");
            }

            if (_RetryTW.IsEnabledAndOver && !_IsDownloading)
            {
                // Ended before TryAgain starts, so with an empty Url no new attempt is scheduled.
                _RetryTW.End();

                if (!String.IsNullOrEmpty(Url))
                    StartCoroutine(TryAgain());
                else
                    Debug.LogWarning("Invalid InterstitialManager address");
            }
        }

        /// <summary>
        /// The order of these steps matters. Services must exist before LoadServices, SetActiveZone
        /// and SelectNextFreeService use them, and _Failed must be sized before
        /// SelectNextFreeService reads it.
        /// </summary>
        void Start()
        {
            _Services = CreateServices();
            _ServiceIndex = 0;
            _Failed = new bool[_Services.Length];
            ResetFailed();

            LoadServices();

            // The starting index is the first service with a non-negative priority. It stays in
            // effect when SelectNextFreeService finds no candidate, and it remains 0 when no
            // service qualifies.
            for (int i = 0; i < _Services.Length; i++)
            {
                if (_Services[i].Priority >= 0)
                {
                    _ServiceIndex = i;
                    break;
                }
            }

            // Every service reports to the same handlers, which receive the reporting service as
            // an argument.
            foreach (var s in _Services)
            {
                s.LoadFailed += Service_LoadFailed;
                s.LoadSuccess += Service_LoadSuccess;
                s.ShowCompleted += Service_ShowSuccess;
                s.ShowUncompleted += Service_ShowUncompleted;
                s.ShowFailed += Service_ShowFailed;
            }

            // Points all services at the first zone, so they are configured before any Cache or
            // Show call.
            if (Zones != null && Zones.Length > 0)
            {
                _ActiveZone = Zones[0];
                SetActiveZone(_ActiveZone.Name);
            }

            SelectNextFreeService();

            // The first config download is attempted once this timer expires.
            _RetryTW.Begin(3f, false);
        }

        /// <summary>
        /// Returns true when no other service has a strictly higher priority, so ties count as
        /// highest. With priorities 2, 2 and 1, either service at 2 is highest.
        /// </summary>
        private bool IsHighestPriority(InterstitialService service)
        {
            foreach (var s in _Services)
            {
                if (s != service && s.Priority > service.Priority)
                    return false;
            }

            return true;
        }

        private void ResetFailed()
        {
            for (int i = 0; i < _Failed.Length; i++)
                _Failed[i] = false;
        }

        private InterstitialService FindService(string serviceName)
        {
            foreach (var s in _Services)
            {
                if (s.Name == serviceName)
                    return s;
            }

            return null;
        }

        private int IndexOfService(InterstitialService service)
        {
            return Skill.Framework.ArrayUtil.IndexOf(_Services, service);
        }

        private void SetAsFailed(InterstitialService service)
        {
            int i = IndexOfService(service);
            if (i >= 0)
                _Failed[i] = true;
        }

        /// <summary>
        /// Also returns true for an empty _Failed array.
        /// </summary>
        private bool IsAllFailed()
        {
            for (int i = 0; i < _Failed.Length; i++)
            {
                if (!_Failed[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Marks the service as failed, and clears all flags once every service has failed so the
        /// next attempt starts fresh. Outside a Show, for example after a Cache load, only the
        /// timer, panels and flags change. During a Show it either loads another service with a new
        /// timeout or shows NotAvailable when all have failed.
        /// </summary>
        private void Service_LoadFailed(InterstitialService service, InterstitialError error, string msg)
        {
            _LoadTimeTW.End();

            DisableAllUI();
            SetAsFailed(service);

            bool failAll = IsAllFailed();
            if (failAll)
                ResetFailed();

            if (IsShowing)
            {
                // Selection runs after the flags may have been cleared, so even in the all-failed
                // case the next Show starts from a freshly chosen service.
                SelectNextFreeService();

                if (failAll)
                    NotAvailable.SetActive(true);
                else
                {
                    Loading.SetActive(true);
                    Service.Load(false);

                    _LoadTimeTW.Begin(MAXLOADTIME, false);
                }
            }
        }

        /// <summary>
        /// Makes the loaded service current. It is shown only while a Show is waiting with the
        /// Loading panel active; otherwise nothing is shown now.
        /// </summary>
        private void Service_LoadSuccess(InterstitialService service)
        {
            _LoadTimeTW.End();

            _ServiceIndex = IndexOfService(service);
            if (IsShowing && Loading.activeSelf)
            {
                Loading.SetActive(false);
                Showing.SetActive(true);
                service.Show();
            }
        }

        /// <summary>
        /// Counts the view against the active zone and RewardCount only for services flagged
        /// DailyLimited, and saves the zones so the counter survives restarts. IsShowing is cleared
        /// before the callback, so the callback can start another Show.
        /// </summary>
        private void Service_ShowSuccess(InterstitialService service)
        {
            if (_ActiveZone != null)
            {
                if (service.DailyLimited)
                {
                    _ActiveZone.DailyUseCount++;
                    RewardCount++;
                    SaveZones();
                }
            }

            DisableAllUI();
            IsShowing = false;
            Result(true);
        }

        /// <summary>
        /// Reports false, then shows the NotComplete panel, which stays up until DisableAllUI runs
        /// again.
        /// </summary>
        private void Service_ShowUncompleted(InterstitialService service)
        {
            DisableAllUI();
            Result(false);
            IsShowing = false;

            NotComplete.SetActive(true);
        }

        /// <summary>
        /// Logs the service's message and reports false. No panel remains visible afterward.
        /// </summary>
        private void Service_ShowFailed(InterstitialService service, InterstitialError error, string msg)
        {
            DisableAllUI();

            Debug.Log(msg);
            Result(false);
            IsShowing = false;
        }

        private void DisableAllUI()
        {
            Loading.SetActive(false);
            Showing.SetActive(false);
            NotAvailable.SetActive(false);
            NotComplete.SetActive(false);
            ZoneNotAvailable.SetActive(false);
        }


        /// <summary>
        /// Unknown names are ignored. A new priority takes effect the next time
        /// SelectNextFreeService runs, not for the current service.
        /// </summary>
        public void SetServicePriority(string serviceName, float priority)
        {
            var service = FindService(serviceName);
            if (service != null)
            {
                service.Priority = priority;
            }
        }

        /// <summary>
        /// Returns the first zone with a matching name, or null.
        /// </summary>
        private AdZone FindZone(string zoneName)
        {
            for (int i = 0; i < Zones.Length; i++)
            {
                if (Zones[i].Name == zoneName)
                    return Zones[i];
            }

            return null;
        }

        /// <summary>
        /// False for unknown names and for zones that are disabled or at their daily cap.
        /// </summary>
        public bool IsZoneAvailable(string zoneName)
        {
            var z = FindZone(zoneName);
            return z != null && z.IsAvailable;
        }

        /// <summary>
        /// Unknown names fall back to the first zone, and every service is given that zone's name.
        /// With no zones nothing changes, and _ActiveZone keeps its old value.
        /// </summary>
        private void SetActiveZone(string zoneName)
        {
            if (Zones != null && Zones.Length > 0)
            {
                _ActiveZone = FindZone(zoneName);

                if (_ActiveZone == null)
                    _ActiveZone = Zones[0];

                for (int i = 0; i < _Services.Length; i++)
                    _Services[i].SetZone(_ActiveZone.Name);
            }
        }

        /// <summary>
        /// Chooses the current service in two steps. A service named custom wins if it has not
        /// failed and no other service has a higher priority. Otherwise a weighted random draw
        /// picks among unfailed services with priority above 0.01. If neither step yields a
        /// service, _ServiceIndex is kept, and the chosen service is initialized on first use.
        /// </summary>
        private void SelectNextFreeService()
        {
            int nextIndex = -1;

            //custom service' a öncelik ver
            InterstitialService customService = FindService("custom");
            if (customService != null && IsHighestPriority(customService))
            {
                int i = IndexOfService(customService);
                if (!_Failed[i])
                    nextIndex = i;
            }

            if (nextIndex < 0)
            {
                //ikinci yol rastgele seçim
                List<ServiceData> candidates = new List<ServiceData>();

                for (int i = 0; i < _Services.Length; i++)
                {
                    // A priority of 0.01 or below, including a negative one, keeps a service out
                    // of the random draw.
                    if (!_Failed[i] && _Services[i].Priority > 0.01f)
                        candidates.Add(new ServiceData() { Index = i, Priority = _Services[i].Priority });
                }

                if (candidates.Count > 0)
                {
                    // Example: unfailed services with priorities 3, 1 and 0 give candidates
                    // weighted 3 and 1, with a total of 4. The index returned by
                    // Utility.RandomByChance picks a candidate, and that candidate's Index maps
                    // back into _Services.
                    float total = 0f;
                    float[] probability = new float[candidates.Count];

                    for (int i = 0; i < probability.Length; i++)
                    {
                        probability[i] = candidates[i].Priority;
                        total += probability[i];
                    }

                    nextIndex = candidates[Utility.RandomByChance(probability, total)].Index;
                }
            }

            if (nextIndex >= 0)
                _ServiceIndex = nextIndex;

            if (!Service.IsInitialized)
                Service.Initialize();
        }

        /// <summary>
        /// Pairs a candidate's index in _Services with its weight, so a draw over the shorter
        /// candidate list maps back to the right service.
        /// </summary>
        private class ServiceData
        {
            public int Index;
            public float Priority;
        }

        /// <summary>
        /// Preloads an ad for the zone with no UI and no callback. It is ignored while a show is in
        /// progress, and it loads only when the zone is available and the current service reports
        /// no video. It also changes the active zone.
        /// </summary>
        public void Cache(string zoneName)
        {
            if (IsShowing)
                return;

            SetActiveZone(zoneName);

            if (IsZoneAvailable(_ActiveZone.Name) && !Service.IsVideoAvailable)
                Service.Load(true);
        }

        /// <summary>
        /// Ignored while a show is in progress, so the callback of an ignored call is never
        /// invoked. When the zone is available, the callback is stored and the ad either shows at
        /// once or loads behind the Loading panel. Otherwise only ZoneNotAvailable appears, and the
        /// callback is neither stored nor called.
        /// </summary>
        public void Show(string zoneName, Action<bool> result)
        {
            if (IsShowing)
                return;

            SetActiveZone(zoneName);
            // SetActiveZone may have fallen back to the first zone, so an unknown name is judged
            // by the first zone's availability.
            if (IsZoneAvailable(_ActiveZone.Name))
            {
                IsShowing = true;
                _Result = result;
                DisableAllUI();

                if (Service.IsVideoAvailable)
                {
                    //önceden yüklenmiş !!!
                    Showing.SetActive(true);

                    // An exception from Show is routed to the failure handler, so the panel closes
                    // and the callback still receives false.
                    try
                    {
                        Service.Show();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                        Service_ShowFailed(Service, InterstitialError.Unkown, "Failed to show");
                    }
                }
                else
                {
                    //yükle
                    Loading.SetActive(true);

                    // A throwing Load is handled as a load failure. Because IsShowing is already
                    // true, that moves on to the next service.
                    try
                    {
                        Service.Load(false);
                        _LoadTimeTW.Begin(MAXLOADTIME, false);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                        Service_LoadFailed(Service, InterstitialError.Unkown, "Failed to show");
                    }
                }
            }
            else
            {
                if (ZoneNotAvailable != null)
                    ZoneNotAvailable.SetActive(true);
            }
        }

        /// <summary>
        /// Reports false only if a show was in progress, then hides every panel. A load that
        /// succeeds afterward finds Loading inactive and shows nothing.
        /// </summary>
        public void Cancel()
        {
            if (IsShowing)
                Result(false);
            IsShowing = false;

            DisableAllUI();
        }

        /// <summary>
        /// Invokes and then clears the stored callback, so an accepted Show gets at most one result
        /// even if several handlers reach this method.
        /// </summary>
        private void Result(bool completed)
        {
            if (_Result != null)
                _Result(completed);

            _Result = null;
        }



        
        /// <summary>
        /// Downloads the remote config from Url. A transport error or an empty body schedules
        /// another attempt with a longer delay. A body that fails to parse is logged but counts as
        /// completed, so no retry follows it. After a successful download this method schedules
        /// nothing further.
        /// </summary>
        private IEnumerator TryAgain()
        {
            _IsDownloading = true;

            var isDownloadCompleted = true;

            using (var www = new WWW(Url))
            {
                yield return www;

                if (www.isDone)
                {
                    if (!String.IsNullOrEmpty(www.error))
                    {
                        print(www.error);
                        isDownloadCompleted = false;
                    }
                    else if (www.bytesDownloaded > 0 && www.bytes != null)
                    {
                        try
                        {
                            Load(www.text);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogException(ex);
                        }
                    }
                    else
                        isDownloadCompleted = false;
                }
            }

            if (!isDownloadCompleted)
                _RetryTW.Begin(300f, true);

            _IsDownloading = false;

            yield return null;
        }


        /// <summary>
        /// Parses the XML and applies the first game entry whose Id matches AppSetting's
        /// MarketAppId, falling back to one that matches AppId. With no match, or on a parse error,
        /// settings stay unchanged.
        /// </summary>
        private void Load(string content)
        {
            if (String.IsNullOrEmpty(content))
                return;

            try
            {
                InterstitialData data = new InterstitialData();
                SaveUtil.LoadFromXmlContent(data, content);

                if (data.Games != null)
                {
                    foreach (var game in data.Games)
                    {
                        if (game.Id == AppSetting.Instance.MarketAppId)
                        {
                            Load(game);
                            return;
                        }
                    }

                    foreach (var game in data.Games)
                    {
                        if (game.Id == AppSetting.Instance.AppId)
                        {
                            Load(game);
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        /// <summary>
        /// Applies remote priorities by service name, and remote IsEnable and MaxDaily by zone
        /// name, leaving DailyUseCount untouched. Each part is saved only when the remote entry
        /// lists items for it. Zones that do not exist locally are not added.
        /// </summary>
        private void Load(InterstitialData.Game game)
        {
            if (game.Services != null && game.Services.Length > 0)
            {
                foreach (var service in game.Services)
                    SetServicePriority(service.Name, service.Priority);

                SaveServices();
            }

            if (game.Zones != null && game.Zones.Length > 0)
            {
                foreach (var zone in game.Zones)
                {
                    AdZone z = FindZone(zone.Name);
                    if (z != null)
                    {
                        z.IsEnable = zone.IsEnable;
                        z.MaxDaily = zone.MaxDaily;
                    }
                }

                SaveZones();
            }
        }



        /// <summary>
        /// A named placement with an optional daily cap. For example, MaxDaily 3 with DailyUseCount
        /// 3 is unavailable, and MaxDaily 0 or below means no cap. IsEnable false blocks the zone
        /// regardless.
        /// </summary>
        [Serializable]
        public class AdZone : IStreamable
        {
            public string Name;
            public int MaxDaily = 0;
            public bool IsEnable = true;

            public bool IsAvailable { get { return IsEnable && (MaxDaily <= 0 || MaxDaily > DailyUseCount); } }
            /// <summary>
            /// Persisted through the IStreamable methods below and zeroed in Awake when the day
            /// changes.
            /// </summary>
            public int DailyUseCount
            {
                get;
                set;
            }

            #region IStreamable Members
            /// <summary>
            /// Factory passed to ReadSavableArray when an AdZoneCollection is loaded.
            /// </summary>
            public static AdZone CreateAdZone() { return new AdZone(); }

            public void Save(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlSaveStream stream)
            {
                var nameElement = stream.Create("Name", Name);
                e.AppendChild(nameElement);

                var isEnableElement = stream.Create("IsEnable", IsEnable);
                e.AppendChild(isEnableElement);

                var maxDailyElement = stream.Create("MaxDaily", MaxDaily);
                e.AppendChild(maxDailyElement);

                var dailyUseCountElement = stream.Create("DailyUseCount", DailyUseCount);
                e.AppendChild(dailyUseCountElement);
            }

            /// <summary>
            /// The binary field order here must match the read order in the binary Load.
            /// </summary>
            public void Save(Skill.Framework.IO.BinarySaveStream stream)
            {
                stream.Write(Name);
                stream.Write(IsEnable);
                stream.Write(MaxDaily);
                stream.Write(DailyUseCount);
            }

            /// <summary>
            /// Unknown elements are skipped. Missing ones keep their current values, such as
            /// IsEnable true from its initializer.
            /// </summary>
            public void Load(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlLoadStream stream)
            {
                for (var ele = e.FirstChild; ele != null; ele = e.GetNextSibling(ele))
                {
                    switch (ele.Name)
                    {
                        case "Name":
                            Name = stream.ReadString(ele);
                            break;
                        case "IsEnable":
                            IsEnable = stream.ReadBoolean(ele);
                            break;
                        case "MaxDaily":
                            MaxDaily = stream.ReadInt(ele);
                            break;
                        case "DailyUseCount":
                            DailyUseCount = stream.ReadInt(ele);
                            break;
                    }
                }
            }

            public void Load(Skill.Framework.IO.BinaryLoadStream stream)
            {
                Name = stream.ReadString();
                IsEnable = stream.ReadBoolean();
                MaxDaily = stream.ReadInt();
                DailyUseCount = stream.ReadInt();
            }
            #endregion
        }



        /// <summary>
        /// Wrapper that lets the Zones array be saved to PlayerPrefs and loaded back as one XML
        /// document.
        /// </summary>
        [Serializable]
        public class AdZoneCollection : IStreamable
        {
            public AdZone[] Zones;

            #region IStreamable Members
            public static AdZoneCollection CreateAdZoneCollection() { return new AdZoneCollection(); }

            public void Save(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlSaveStream stream)
            {
                var zonesElement = stream.Create<AdZone>("Zones", Zones);
                e.AppendChild(zonesElement);
            }

            public void Save(Skill.Framework.IO.BinarySaveStream stream)
            {
                stream.Write(Zones);
            }

            public void Load(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlLoadStream stream)
            {
                for (var ele = e.FirstChild; ele != null; ele = e.GetNextSibling(ele))
                {
                    switch (ele.Name)
                    {
                        case "Zones":
                            Zones = stream.ReadSavableArray<AdZone>(ele, AdZone.CreateAdZone);
                            break;
                    }
                }
            }

            public void Load(Skill.Framework.IO.BinaryLoadStream stream)
            {
                Zones = stream.ReadSavableArray<AdZone>(AdZone.CreateAdZone);
            }
            #endregion
        }



        /// <summary>
        /// Persisted form of the service priorities, with dirty tracking. IsDirty is true when the
        /// array was replaced or any entry changed, and both Load methods and SetAsClean clear it.
        /// </summary>
        [Serializable]
        public class ServiceCollection : ISavable, IStreamable
        {
            private bool _IsDirty;
            private ServiceInfo[] _Services;

            public ServiceCollection() { }


            public bool IsDirty
            {
                get
                {
                    if (_IsDirty)
                        return _IsDirty;
                    else if (_Services != null)
                    {
                        for (int i = 0; i < _Services.Length; i++)
                        {
                            if (_Services[i] != null && _Services[i].IsDirty)
                                return true;
                        }
                    }

                    return _IsDirty;
                }
            }

            public ServiceInfo[] Services
            {
                get { return _Services; }
                set
                {
                    // Compares references, so assigning the same array does not mark the
                    // collection dirty.
                    if (_Services != value)
                    {
                        _Services = value;
                        _IsDirty = true;
                    }
                }
            }

            public void SetAsClean()
            {
                _IsDirty = false;

                if (_Services != null)
                {
                    for (int i = 0; i < _Services.Length; i++)
                    {
                        if (_Services[i] != null)
                            _Services[i].SetAsClean();
                    }
                }
            }

            #region IStreamable Members
            public static ServiceCollection CreateServiceCollection() { return new ServiceCollection(); }

            public void Save(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlSaveStream stream)
            {
                var servicesElement = stream.Create<ServiceInfo>("Services", _Services);
                e.AppendChild(servicesElement);
            }

            public void Save(Skill.Framework.IO.BinarySaveStream stream)
            {
                stream.Write(_Services);
            }

            public void Load(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlLoadStream stream)
            {
                for (var ele = e.FirstChild; ele != null; ele = e.GetNextSibling(ele))
                {
                    switch (ele.Name)
                    {
                        case "Services":
                            _Services = stream.ReadSavableArray(ele, ServiceInfo.CreateServiceInfo);
                            break;
                    }
                }

                SetAsClean();
            }

            public void Load(Skill.Framework.IO.BinaryLoadStream stream)
            {
                _Services = stream.ReadSavableArray(ServiceInfo.CreateServiceInfo);
                SetAsClean();
            }
            #endregion

            /// <summary>
            /// Name and priority of one service. The setters mark the entry dirty only when the
            /// value actually changes, and loading resets it to clean.
            /// </summary>
            [Serializable]
            public class ServiceInfo : ISavable, IStreamable
            {
                private bool _IsDirty;
                private string _Name;
                private float _Priority;

                public ServiceInfo() { }


                public bool IsDirty
                {
                    get { return _IsDirty; }
                }

                public string Name
                {
                    get { return _Name; }
                    set
                    {
                        if (_Name != value)
                        {
                            _Name = value;
                            _IsDirty = true;
                        }
                    }
                }

                public float Priority
                {
                    get { return _Priority; }
                    set
                    {
                        if (_Priority != value)
                        {
                            _Priority = value;
                            _IsDirty = true;
                        }
                    }
                }

                public void SetAsClean()
                {
                    _IsDirty = false;
                }

                #region IStreamable Members
                public static ServiceInfo CreateServiceInfo() { return new ServiceInfo(); }

                public void Save(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlSaveStream stream)
                {
                    var nameElement = stream.Create("Name", _Name);
                    e.AppendChild(nameElement);

                    var priorityElement = stream.Create("Priority", _Priority);
                    e.AppendChild(priorityElement);
                }

                public void Save(Skill.Framework.IO.BinarySaveStream stream)
                {
                    stream.Write(_Name);
                    stream.Write(_Priority);
                }

                public void Load(Skill.Framework.IO.XmlElement e, Skill.Framework.IO.XmlLoadStream stream)
                {
                    for (var ele = e.FirstChild; ele != null; ele = e.GetNextSibling(ele))
                    {
                        switch (ele.Name)
                        {
                            case "Name":
                                _Name = stream.ReadString(ele);
                                break;
                            case "Priority":
                                _Priority = stream.ReadFloat(ele);
                                break;
                        }
                    }

                    SetAsClean();
                }

                public void Load(Skill.Framework.IO.BinaryLoadStream stream)
                {
                    _Name = stream.ReadString();
                    _Priority = stream.ReadFloat();
                    SetAsClean();
                }
                #endregion
            }
        }

    }
}
