namespace Skill.Piwik
{
    /// <summary>
    /// Kind of action PiwikTracker.TrackAction reports: an outlink click or a download.
    /// </summary>
    public enum ActionType
    {
        Link,
        Download
    }
}
