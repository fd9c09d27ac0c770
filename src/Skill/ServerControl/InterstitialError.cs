namespace Skill.ServerControl
{
    /// <summary>
    /// Why an interstitial service could not load or show an ad.
    /// </summary>
    public enum InterstitialError
    {
        NoAdAvailable,
        Unkown
    }
}
