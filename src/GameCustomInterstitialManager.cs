using Skill.ServerControl;

/// <summary>
/// The game's own full-screen videos (the "custom" service of InterstitialUI): CustomInterstitialManager
/// signing its success posts with the secret of the game's settings.
/// </summary>
public class GameCustomInterstitialManager : CustomInterstitialManager
{
    public override string Security
    {
        get { return GameSettings.Instance.CustomInterstitialHash; }
    }
}
