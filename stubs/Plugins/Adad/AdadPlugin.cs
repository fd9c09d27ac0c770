// Stand-in for the Adad banner ad plugin (AdadPlugin and its position enums): it shows no ad and
// records what it is told (banner on/off, position from BannerSettings).
using Skill.ServerControl;
using UnityEngine;

public enum BannerHorizontalPosition
{
    Center,
    Left,
    Right
}

public enum BannerVerticalPosition
{
    Bottom,
    Top
}

public class AdadPlugin : MonoBehaviour
{
    public static AdadPlugin Instance { get; private set; }

    /// <summary>
    /// Last state asked: banner shown or not
    /// </summary>
    public bool IsBannerEnabled { get; private set; }
    public BannerHorizontalPosition HorizontalPosition { get; private set; }
    public BannerVerticalPosition VerticalPosition { get; private set; }

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void EnableBannerAds()
    {
        IsBannerEnabled = true;
    }

    public void DisableBannerAds()
    {
        IsBannerEnabled = false;
    }

    public void ChangePosition()
    {
        HorizontalPosition = BannerSettings.Instance.BannerHorizontalPosition;
        VerticalPosition = BannerSettings.Instance.BannerVerticalPosition;
    }
}
