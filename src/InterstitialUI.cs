/*
 * Sets up the interstitial manager with three services. Zone names are exposed by fixed position
 * in Zones, along with static checks for whether each zone is available.
 */
using Skill.ServerControl;
using UnityEngine;

public class InterstitialUI : InterstitialManager
{
    private static InterstitialUI _MyInstance;
    
    
    protected override InterstitialService[] CreateServices()
    {
        return new InterstitialService[]
        {
            new CustomInterstitialService(5),
            new TapsellInterstitialService(1, DeviceOrientation.LandscapeLeft),
            new TaplighInterstitialService(0)
        };
    }

    /// <summary>
    /// Each name is read by index, so the order of Zones decides which property returns which zone:
    /// index 0 is the rewarded zone and index 5 is the save-me zone.
    /// </summary>
    public string RewardedZone { get { return Zones[0].Name; } }
    public string DoubleScoreZone { get { return Zones[1].Name; } }
    public string GameOverZone { get { return Zones[2].Name; } }
    public string BuyTimeZone { get { return Zones[3].Name; } }
    public string DailyGiftZone { get { return Zones[4].Name; } }
    public string SaveMeZone { get { return Zones[5].Name; } }

    public static InterstitialUI MyInstance
    {
        get
        {
            // The registered manager instance is cast to this type and cached after the first
            // lookup that finds one. Null is returned while no manager exists.
            if (_MyInstance == null && InterstitialManager.Instance != null)
                _MyInstance = (InterstitialUI)InterstitialManager.Instance;
            return _MyInstance;
        }
    }

    /// <summary>
    /// Each check is false when no manager exists. Otherwise it asks the manager whether the zone
    /// named by the matching property is available.
    /// </summary>
    public static bool IsRewardedEnable { get { return InterstitialManager.Instance != null && InterstitialManager.Instance.IsZoneAvailable(MyInstance.RewardedZone); } }
    public static bool IsDoubleScoreEnable { get { return InterstitialManager.Instance != null && InterstitialManager.Instance.IsZoneAvailable(MyInstance.DoubleScoreZone); } }
    public static bool IsGameOverEnable { get { return InterstitialManager.Instance != null && InterstitialManager.Instance.IsZoneAvailable(MyInstance.GameOverZone); } }
    public static bool IsBuyTimeEnable { get { return InterstitialManager.Instance != null && InterstitialManager.Instance.IsZoneAvailable(MyInstance.BuyTimeZone); } }
    public static bool IsSaveMeEnable { get { return InterstitialManager.Instance != null && InterstitialManager.Instance.IsZoneAvailable(MyInstance.SaveMeZone); } }
}
