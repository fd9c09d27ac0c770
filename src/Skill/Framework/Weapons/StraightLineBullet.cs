using UnityEngine;

namespace Skill.Framework.Weapons
{
    /// <summary>
    /// A bullet that flies along Direction at Speed and dies after Range units.
    /// </summary>
    public class StraightLineBullet : Bullet
    {
        public float Speed = 50;
        public float Range = 100;
        /// <summary>
        /// Layers the bullet can hit
        /// </summary>
        public int LayerMask = ~0;

        private Vector3 _Direction = Vector3.forward;

        /// <summary>
        /// Direction of flight (kept normalized)
        /// </summary>
        public Vector3 Direction
        {
            get { return _Direction; }
            set { _Direction = value.normalized; }
        }

        /// <summary>
        /// Distance flown since the bullet was enabled
        /// </summary>
        public float TravelledDistance { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            TravelledDistance = 0;
        }

        protected override void Update()
        {
            if (!IsDead && !Global.IsGamePaused)
            {
                float step = Speed * DeltaTime;
                transform.position += _Direction * step;
                TravelledDistance += step;
                if (TravelledDistance >= Range)
                    OnDie(null);
            }
            base.Update();
        }
    }
}
