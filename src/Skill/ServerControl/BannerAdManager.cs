/*
 * Starts the banner ad provider chosen in the inspector once per run and forwards enable, disable
 * and position changes to the Adad plugin when its instance exists.
 */
using UnityEngine;
namespace Skill.ServerControl
{
    public class BannerAdManager : MonoBehaviour
    {
        public enum BannerType
        {
            None,
            Adad,
            Admob,
            Parshub
        }

        public BannerType Banner;

        /// <summary>
        /// This flag is static, so only the first BannerAdManager to wake chooses the provider;
        /// later instances do nothing, even with another Banner value.
        /// </summary>
        private static bool _Initialized = false;
        public static bool IsBannerEnable { get; private set; }

        public static void InitializeAdad()
        {
            // Skipped when AdadPlugin.Instance is already set, so a second plugin object is not
            // created.
            if (AdadPlugin.Instance == null)
            {
                var ad = new GameObject("AdadPlugin");
                ad.AddComponent<AdadPlugin>();
            }
        }

        public static void InitializeAdmob()
        {

        }

        public static void InitializeParshub()
        {

        }

        protected virtual void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            if (!_Initialized)
            {
                switch (Banner)
                {
                    case BannerType.Adad:
                        InitializeAdad();
                        break;
                    case BannerType.Admob:
                        InitializeAdmob();
                        break;
                    case BannerType.Parshub:
                        InitializeParshub();
                        break;
                }
                // Set even for None, so choosing None also ends initialization for the run.
                _Initialized = true;
            }
        }

        public static void ChangePosition(BannerHorizontalPosition hp, BannerVerticalPosition vp)
        {
            // The position is stored in BannerSettings first, and then the plugin, if present, is
            // told to reposition.
            BannerSettings.Instance.BannerHorizontalPosition = hp;
            BannerSettings.Instance.BannerVerticalPosition = vp;

            if (AdadPlugin.Instance != null)
            {
                AdadPlugin.Instance.ChangePosition();
            }
        }
        public static void EnableBanner()
        {
            // The flag records the wanted state even when no plugin instance exists to act on it.
            IsBannerEnable = true;
            if (AdadPlugin.Instance != null)
            {
                AdadPlugin.Instance.EnableBannerAds();
            }
        }

        public static void DisableBanner()
        {
            IsBannerEnable = false;
            if (AdadPlugin.Instance != null)
            {
                AdadPlugin.Instance.DisableBannerAds();
            }
        }
    }
}
