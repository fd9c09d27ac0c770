/// <summary>
/// Playable characters, in unlock order: Mario is always unlocked, each next one after the one
/// before (SaveGame.IsCharacterUnlocked). Names are also resource paths and localization keys.
/// </summary>
public enum Characters
{
    Mario,
    Luigi,
    Toad,
    Princess,
}
