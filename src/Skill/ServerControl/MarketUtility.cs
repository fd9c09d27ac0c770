using UnityEngine;

namespace Skill.ServerControl
{
    /// <summary>
    /// Opens pages of an app market through Application.OpenURL (the market app handles its own
    /// URL scheme).
    /// </summary>
    public static class MarketUtility
    {
        /// <summary>
        /// Opens the page of the app with the given package name in the given market.
        /// </summary>
        public static void OpenPage(string appId, MarketType market)
        {
            switch (market)
            {
                case MarketType.Bazaar:
                    Application.OpenURL("bazaar://details?id=" + appId);
                    break;
                default:
                    OpenPageGlobal(appId);
                    break;
            }
        }

        /// <summary>
        /// Opens the page of the app with the given package name in the global store.
        /// </summary>
        public static void OpenPageGlobal(string appId)
        {
            Application.OpenURL("market://details?id=" + appId);
        }

        /// <summary>
        /// Opens the list of apps of the given developer in the given market.
        /// </summary>
        public static void OpenDeveloperPage(string developer, MarketType market)
        {
            switch (market)
            {
                case MarketType.Bazaar:
                    Application.OpenURL("bazaar://collection?slug=by_author&aid=" + developer);
                    break;
                default:
                    Application.OpenURL("market://search?q=pub:" + developer);
                    break;
            }
        }

        /// <summary>
        /// Opens this app's page in the given market, where the player rates and comments.
        /// </summary>
        public static void OpenRatePage(MarketType market)
        {
            OpenPage(Application.identifier, market);
        }
    }
}
