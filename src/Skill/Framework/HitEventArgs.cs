using System;
using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Arguments of a hit raised through EventManager.RaiseHit.
    /// </summary>
    public class HitEventArgs : EventArgs
    {
        /// <summary>
        /// Object that made the hit
        /// </summary>
        public GameObject Shooter { get; private set; }
        public HitType Type { get; private set; }
        public HitSource Source { get; private set; }
        /// <summary>
        /// Collider that made the hit
        /// </summary>
        public Collider Collider { get; private set; }
        /// <summary>
        /// Collider that was hit
        /// </summary>
        public Collider AffectedCollider { get; set; }
        public float Damage { get; set; }
        public Vector3 Point { get; set; }
        public Vector3 Normal { get; set; }
        public string Tag { get; set; }

        public HitEventArgs(GameObject shooter, HitType type, HitSource source, Collider collider)
        {
            Shooter = shooter;
            Type = type;
            Source = source;
            Collider = collider;
        }
    }
}
