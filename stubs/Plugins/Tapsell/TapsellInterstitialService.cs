// Stand-in for the Tapsell video-ad SDK's interstitial service: it has no ad unless a run or test
// calls TapsellInterstitialService.OfferAd (see AdNetworks/AdNetworkStandIn.cs).
using UnityEngine;

namespace Skill.ServerControl
{
    public class TapsellInterstitialService : AdNetworkStandIn
    {
        public const string ServiceName = "tapsell";

        private static bool? _Offer;
        private static float _LoadSeconds;

        /// <summary>
        /// Orientation the ads are shown in
        /// </summary>
        public DeviceOrientation Orientation { get; private set; }

        public TapsellInterstitialService(int priority, DeviceOrientation orientation) : base(priority)
        {
            Orientation = orientation;
        }

        public override string Name { get { return ServiceName; } }

        protected override bool? Offer { get { return _Offer; } set { _Offer = value; } }

        protected override float LoadSeconds { get { return _LoadSeconds; } }

        /// <summary>
        /// The network gets one ad for the next load, watched to the end or skipped when shown; it takes
        /// loadSeconds to load
        /// </summary>
        public static void OfferAd(bool watchedToEnd, float loadSeconds = 0) { _Offer = watchedToEnd; _LoadSeconds = loadSeconds; }

        /// <summary>
        /// The network has no ad again
        /// </summary>
        public static void ClearAds() { _Offer = null; _LoadSeconds = 0; }
    }
}
