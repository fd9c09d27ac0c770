using UnityEngine;
using Skill.ServerControl;
using Skill.Piwik;

/// <summary>
/// Represents a button to goto the comment section of market.
/// </summary>
public class CommentButton : MonoBehaviour
{
    public void Comment()
    {
        MarketUtility.OpenRatePage(MarketType.Bazaar);
        // Marked as commented as soon as the rate page opens, whether or not a review is left.
        SaveGame.SetCommented();
        PiwikTracker.TrackEvent("Rate", "Click");
    }
}
