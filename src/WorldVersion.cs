/// <summary>
/// Game version in play: SuperMario1 has 8 worlds (Profile.CurrentLevel1), SuperMario2 12
/// (Profile.CurrentLevel2).
/// </summary>
public enum WorldVersion
{
    SuperMario1,
    SuperMario2,
}
