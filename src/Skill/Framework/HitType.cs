using System;

namespace Skill.Framework
{
    /// <summary>
    /// How a hit was made (flags: a raycast bullet's hit is its type | Raycast).
    /// </summary>
    [Flags]
    public enum HitType
    {
        None = 0,
        Collision = 1,
        Raycast = 2
    }
}
