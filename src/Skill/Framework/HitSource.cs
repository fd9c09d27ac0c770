namespace Skill.Framework
{
    /// <summary>
    /// Who made a hit.
    /// </summary>
    public enum HitSource
    {
        None,
        Player,
        Enemy
    }
}
