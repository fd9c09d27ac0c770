/*
 * Event payloads for a weapon shooting, reloading and switching projectiles. Each constructor sets
 * every property, and the private setters keep the values fixed afterward.
 */
using System;

namespace Skill.Framework.Weapons
{
    public class WeaponShootEventArgs : EventArgs
    {
        public WeaponShootEventArgs(int projectile, int consumedAmmo)
        {
            Projectile = projectile;
            ConsumedAmmo = consumedAmmo;
        }

        public int ConsumedAmmo { get; private set; }
        public int Projectile { get; private set; }
    }

    public class WeaponReloadEventArgs : EventArgs
    {
        public WeaponReloadEventArgs(bool isComplete)
        {
            IsComplete = isComplete;
        }

        public bool IsComplete { get; private set; }
    }

    public class WeaponChangeProjectileEventArgs : EventArgs
    {
        /// <summary>
        /// Both indices are stored exactly as given, with no range check against any projectile
        /// list.
        /// </summary>
        public WeaponChangeProjectileEventArgs(int previousProjectileIndex, int newProjectileIndex)
        {
            PreviousProjectileIndex = previousProjectileIndex;
            NewProjectileIndex = newProjectileIndex;
        }

        public int PreviousProjectileIndex { get; private set; }
        public int NewProjectileIndex { get; private set; }
    }
}
