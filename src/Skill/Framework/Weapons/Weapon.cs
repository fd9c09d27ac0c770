using System;

namespace Skill.Framework.Weapons
{
    /// <summary>
    /// A weapon: tells when it starts firing, which projectile it fires and whether it runs on
    /// real time.
    /// </summary>
    public class Weapon : DynamicBehaviour
    {
        /// <summary>
        /// Runs on real time, unaffected by Time.timeScale
        /// </summary>
        public bool IgnoreTimeScale;
        /// <summary>
        /// Index of the projectile type fired
        /// </summary>
        public int SelectedProjectileIndex;

        /// <summary>
        /// Raised when the weapon starts firing
        /// </summary>
        public event Action FireStarted;
    }
}
