// Stand-in for the video-ad network SDKs (Tapsell, Tapligh) behind their InterstitialService wrappers:
// no ad is ever available unless a run or test offers one with OfferAd(watchedToEnd) on the network's class.
// Like the SDKs, the stand-in answers a load or a show on a later frame, never inside the call (an offered ad
// may take longer to load, as on a slow network).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Skill.ServerControl
{
    /// <summary>
    /// Common part of the ad network stand-ins: an offered ad loads, then plays watched to the end or skipped.
    /// </summary>
    public abstract class AdNetworkStandIn : InterstitialService
    {
        private bool _Loaded;
        private bool _WatchedToEnd;

        protected AdNetworkStandIn(int priority) : base(priority)
        {
        }

        /// <summary>
        /// The ad the network holds for the next load: null = none, true = watched to the end, false = skipped
        /// </summary>
        protected abstract bool? Offer { get; set; }
        /// <summary>
        /// Seconds the offered ad takes to load
        /// </summary>
        protected abstract float LoadSeconds { get; }

        /// <summary>
        /// Network ads count toward the zone's daily limit
        /// </summary>
        public override bool DailyLimited { get { return true; } }

        public override bool IsVideoAvailable { get { return _Loaded; } }

        public override void Load(bool isCached)
        {
            AdNetworkDispatcher.Later(Offer.HasValue && !_Loaded ? LoadSeconds : 0, delegate
            {
                if (_Loaded)
                {
                    OnLoadSuccess();
                }
                else if (Offer.HasValue)
                {
                    _WatchedToEnd = Offer.Value;
                    Offer = null;
                    _Loaded = true;
                    OnLoadSuccess();
                }
                else
                {
                    OnLoadFailed(InterstitialError.NoAdAvailable, Name + ": no ad available");
                }
            });
        }

        public override void Show()
        {
            if (!_Loaded)
            {
                OnShowFailed(InterstitialError.NoAdAvailable, Name + ": no ad loaded");
                return;
            }
            _Loaded = false;
            bool watchedToEnd = _WatchedToEnd;
            AdNetworkDispatcher.Later(0, delegate
            {
                if (watchedToEnd)
                    OnShowCompleted();
                else
                    OnShowUncompleted();
            });
        }
    }

    /// <summary>
    /// Runs the networks' answers at a later frame (after seconds of unscaled time), as an SDK's callbacks arrive.
    /// </summary>
    public class AdNetworkDispatcher : MonoBehaviour
    {
        private static AdNetworkDispatcher _Instance;
        private readonly List<KeyValuePair<float, Action>> _Pending = new List<KeyValuePair<float, Action>>();

        public static void Later(float seconds, Action action)
        {
            if (_Instance == null)
            {
                GameObject go = new GameObject("AdNetworkDispatcher");
                DontDestroyOnLoad(go);
                _Instance = go.AddComponent<AdNetworkDispatcher>();
            }
            _Instance._Pending.Add(new KeyValuePair<float, Action>(Time.unscaledTime + seconds, action));
        }

        void Update()
        {
            List<KeyValuePair<float, Action>> due = _Pending.FindAll(p => p.Key <= Time.unscaledTime);
            _Pending.RemoveAll(p => p.Key <= Time.unscaledTime);
            foreach (KeyValuePair<float, Action> action in due)
                action.Value();
        }
    }
}
