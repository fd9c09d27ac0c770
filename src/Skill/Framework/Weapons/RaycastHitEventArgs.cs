using UnityEngine;

namespace Skill.Framework.Weapons
{
    /// <summary>
    /// A hit found by a raycast, with the raycast's result.
    /// </summary>
    public class RaycastHitEventArgs : HitEventArgs
    {
        public RaycastHitEventArgs(GameObject shooter, HitType type, HitSource source, Collider collider)
            : base(shooter, type, source, collider)
        {
        }

        public RaycastHit RaycastHit { get; set; }
    }
}
