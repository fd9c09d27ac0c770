/*
 * Keeps a queue of tracking request URLs in a single persistent component, saves the queue to an
 * XML file under the persistent data path, and sends the URLs one at a time, oldest first. The
 * static Track methods build a URL with a generator set up from the instance's GameId and
 * PiwikBaseUrl and pass it to Post, which adds it to the queue, saves, and starts a timer. Update
 * waits until that timer runs out while nothing is being sent, then starts a coroutine for the
 * head of the queue. A successful send removes the URL and saves again, while a failure keeps it
 * and adds to a failure count. The coroutine then restarts the timer with a delay that depends on
 * the result, and it disables the component once the queue is empty so Update stops running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Skill;
using Skill.Framework;
using Skill.Framework.IO;


namespace Skill.Piwik
{
    public class PiwikTracker : MonoBehaviour
    {

        public int GameId;


        /// <summary>
        /// The one live tracker; every static entry point goes through it, and later copies destroy
        /// themselves in Awake.
        /// </summary>
        static PiwikTracker _Instance;
        List<string> _Urls;
        /// <summary>
        /// Timer that controls when the next send may start; Update acts only once it is enabled
        /// and over.
        /// </summary>
        TimeWatch _PostTW;
        /// <summary>
        /// True while a request is in flight, so Update starts no second request and AddPost leaves
        /// the timer alone.
        /// </summary>
        bool _IsPosting;
        /// <summary>
        /// Number of failures in a row, set back to zero on any success; at MAXFAILE or more the
        /// retry delays become much longer.
        /// </summary>
        int _FailCount;
        const int MAXFAILE = 20;
        /// <summary>
        /// Limits only how many URLs are written to the file; the in-memory queue is not trimmed.
        /// </summary>
        public int MaxMemory = 100;


        public string PiwikBaseUrl = "http://analytics.example/piwik/";

        string PostFilename
        {
            get { return string.Format("{0}/analytics.txt", Application.persistentDataPath); }
        }


        /// <summary>
        /// Replaces the in-memory queue with the saved file's contents; a missing file leaves the
        /// queue empty, and an unreadable one is logged and treated as empty.
        /// </summary>
        private void LoadPosts()
        {

            if (_Urls == null)
                _Urls = new List<string>();

            _Urls.Clear();

            string filename = PostFilename;
            if (File.Exists(filename))
            {
                UrlCollection col = new UrlCollection();
                try
                {
                    SaveUtil.LoadFromXmlFile(col, filename);
                }
                catch (System.Exception ex)
                {
                    col = new UrlCollection();
                    Debug.LogException(ex);
                }


                if (col.Urls != null && col.Urls.Length > 0)
                {
                    _Urls.AddRange(col.Urls);
                }

            }

        }


        /// <summary>
        /// Rewrites the file with the newest MaxMemory URLs; for example, with 130 queued and
        /// MaxMemory 100, GetRange(30, 100) keeps indices 30 to 129, so only the saved copy loses
        /// the oldest 30.
        /// </summary>
        private void SavePosts()
        {

            if (_Urls == null)
                _Urls = new List<string>();

            string filename = PostFilename;
            // The old file is deleted before writing, so a failed save leaves no file and is only
            // logged.
            if (File.Exists(filename))
                File.Delete(filename);


            UrlCollection col = new UrlCollection();
            if (_Urls.Count > MaxMemory)
            {
                col.Urls = _Urls.GetRange(_Urls.Count - MaxMemory, MaxMemory).ToArray();
            }
            else
            {
                col.Urls = _Urls.ToArray();
            }

            try
            {
                SaveUtil.SaveToXmlFile(col, filename);
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }


        }


        private void Awake()
        {
            // A duplicate destroys its whole GameObject and returns before touching any shared
            // state.
            if (_Instance != null)
            {
                Destroy(this.gameObject);
                return;
            }


            _Instance = this;
            DontDestroyOnLoad(this.gameObject);

            LoadPosts();

            // URLs left over from an earlier run start their first send after 2 seconds.
            if (_Urls.Count > 0)
            {
                _PostTW.Begin(2);
                enabled = true;
            }
            else
            {
                _PostTW.End();
                enabled = false;
            }

           
        }





        void Update()
        {

            if (_PostTW.IsEnabledAndOver && !_IsPosting)
            {
                // Stopping the expired timer keeps it from firing again while the coroutine runs.
                _PostTW.End();

                if (_Urls.Count > 0)
                {
                    StartCoroutine(PostCoroutine(_Urls[0]));
                }

            }


        }

        

        /// <summary>
        /// Sends only the head of the queue and removes it only on success, so order is kept and a
        /// failing URL is retried.
        /// </summary>
        IEnumerator PostCoroutine(string url)
        {
            _IsPosting = true;

            // Snapshot used after the request to tell whether this attempt failed.
            int preFailCount = _FailCount;

            using (WWW www = new WWW(url))
            {
                yield return www;

                if (string.IsNullOrEmpty(www.error))
                {
                    
                    lock (_Urls)
                    {
                        _Urls.RemoveAt(0);
                    }
                    SavePosts();
                    _FailCount = 0;

                }
                else
                {
                    Debug.Log(www.error);
                    ++_FailCount;
                }

            }
            

            // Delay choice: success waits 1 second, a failure under the limit waits 10, and
            // reaching the limit waits 120; for example, the 20th failure in a row gives 120
            // seconds.
            if (_Urls.Count > 0)
            {
                if (_FailCount < MAXFAILE)
                {
                    if (preFailCount < _FailCount)
                    {
                        _PostTW.Begin(10f);
                    }
                    else
                    {
                        _PostTW.Begin(1f);
                    }
                }
                else
                {
                    _PostTW.Begin(120f);
                }
                
                enabled = true;
            }
            else
            {
                _PostTW.End();
                enabled = false;
            }

            // Cleared only after the timer is restarted, so Update can start the next send once
            // that timer runs out.
            _IsPosting = false;

        }

        void OnDestroy()
        {
            if (_Instance == this)
            {
                _Instance = null;
            }
        }

        /// <summary>
        /// Saves at once so the new URL survives a restart; the timer is restarted only when idle,
        /// because an active send schedules the next one itself.
        /// </summary>
        void AddPost(string url)
        {
            if (_Urls == null)
                _Urls = new List<string>();

            lock (_Urls)
            {
                _Urls.Add(url);
            }

            SavePosts();

            if (!_PostTW.IsEnabled && !_Instance._IsPosting)
            {
                if (_FailCount < MAXFAILE)
                {
                    _PostTW.Begin(1f);
                }
                else
                {
                    _PostTW.Begin(30f);
                }
                enabled = true;
            }

        }

        /// <summary>
        /// Without a live instance the URL is dropped and only a message is logged.
        /// </summary>
        public static void Post(string url)
        {
            if (_Instance != null)
            {
                _Instance.AddPost(url);
            }
            else
            {
                Debug.Log("Can not find any instance of PiwikTracker");
            }
        }

        #region TrackEvent


        /// <summary>
        /// Returns null when no instance exists, and each Track method then skips posting.
        /// </summary>
        public static PiwikUrlGenerator Create()
        {
            if (_Instance != null)
            {
                return new PiwikUrlGenerator(_Instance.GameId, _Instance.PiwikBaseUrl);

            }
            else
            {
                Debug.Log("Can not find any instance of PiwikTracker");
                return null;
            }
        }



        public static void TrackEvent(string category, string action, string name = "", string value = "")
        {
            PiwikUrlGenerator gen = Create();
            if (gen != null)
            {
                PiwikTracker.Post(gen.GetUrlTrackEvent(category, action, name, value));
            }
        }


        public static void TrackAction(string actionUrl, ActionType actionType)
        {
            PiwikUrlGenerator gen = Create();
            if (gen != null)
            {
                PiwikTracker.Post(gen.GetUrlTrackAction(actionUrl, actionType));
            }
        }

        public static void TrackGoal(int idGoal, float revenue = 0f)
        {
            PiwikUrlGenerator gen = Create();
            if (gen != null)
            {
                PiwikTracker.Post(gen.GetUrlTrackGoal(idGoal, revenue));
            }
        }


        public static void DoTrackPageView(string documentTitle = null)
        {
            PiwikUrlGenerator gen = Create();
            if (gen != null)
            {
                PiwikTracker.Post(gen.GetUrlTrackPageView(documentTitle));
            }
        }

        #endregion
        
    }
}
