/*
 * Keeps one persistent AppSetting for the whole run, holding the app id, developer name and
 * market, and derives a market-specific id in Awake.
 */
using UnityEngine;

namespace Skill.ServerControl
{
    public class AppSetting : MonoBehaviour
    {
        public static AppSetting Instance { get; private set;}

        public string AppId;
        public string MarketAppId { get; private set; }
        public MarketType Market { get { return MarketType.Bazaar; } }
        public string DeveloperName;

        protected virtual void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                // Example: AppId "game" with Market Bazaar gives "gameBazaar", because the enum
                // formats as its name.
                MarketAppId = CreateMarketId(AppId);
            }
        }

        public string CreateMarketId(string appId)
        {
            return string.Format("{0}{1}", appId, Market);
        }

        private void OnDestroy()
        {
            // Only the live instance clears the static, so destroying a duplicate leaves the
            // static in place.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
