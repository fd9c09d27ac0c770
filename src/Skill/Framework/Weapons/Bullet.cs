using UnityEngine;

namespace Skill.Framework.Weapons
{
    /// <summary>
    /// A projectile: who fired it, what it hits with, and whether it is done (IsDead).
    /// </summary>
    public class Bullet : DynamicBehaviour
    {
        /// <summary>
        /// Moves on real time, unaffected by Time.timeScale
        /// </summary>
        public bool RealTime;
        public float Damage = 10;
        public HitType Type = HitType.Collision;
        public HitSource Source = HitSource.None;

        public GameObject Shooter { get; set; }
        /// <summary>
        /// The bullet's own collider, if it has one
        /// </summary>
        public Collider Collider { get; private set; }
        public bool IsDead { get; private set; }

        /// <summary>
        /// Seconds of this frame on the bullet's clock
        /// </summary>
        protected float DeltaTime
        {
            get { return RealTime ? Time.unscaledDeltaTime : Time.deltaTime; }
        }

        protected override void GetReferences()
        {
            base.GetReferences();
            Collider = GetComponent<Collider>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            IsDead = false;
        }

        /// <summary>
        /// The bullet is done: it hit something (hit) or went its whole way (null).
        /// </summary>
        protected virtual void OnDie(Collider hit)
        {
            IsDead = true;
            DestroySelf();
        }
    }
}
