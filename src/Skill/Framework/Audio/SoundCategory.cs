namespace Skill.Framework.Audio
{
    /// <summary>
    /// Category of a sound; each category has its own volume in Settings.
    /// </summary>
    public enum SoundCategory
    {
        Master,
        Music,
        FX,
        Voice,
        Cinematic
    }
}
