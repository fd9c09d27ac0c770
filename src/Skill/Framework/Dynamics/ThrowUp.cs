using System;
using UnityEngine;

namespace Skill.Framework.Dynamics
{
    /// <summary>
    /// Throws its object straight up from where it rests, at Force against Gravity, each time its
    /// Die event is raised; once it has come back down to where it started it stops there and is
    /// deactivated. A throw takes 2 · Force / Gravity seconds.
    /// </summary>
    public class ThrowUp : DynamicBehaviour
    {
        /// <summary>
        /// Upward speed at the start of a throw
        /// </summary>
        public float Force = 12;
        /// <summary>
        /// Downward acceleration (positive)
        /// </summary>
        public float Gravity = 9.81f;

        private Vector3 _RestPosition;
        private float _Velocity;
        private bool _IsThrown;

        protected override void Awake()
        {
            base.Awake();
            _RestPosition = transform.localPosition;
        }

        protected override void HookEvents()
        {
            base.HookEvents();
            Events.Die += Events_Die;
        }

        protected override void UnhookEvents()
        {
            base.UnhookEvents();
            Events.Die -= Events_Die;
        }

        private void Events_Die(object sender, EventArgs e)
        {
            transform.localPosition = _RestPosition;
            _Velocity = Force;
            _IsThrown = true;
        }

        protected override void Update()
        {
            if (Global.IsGamePaused) return;

            if (_IsThrown)
            {
                float dt = Time.deltaTime;
                _Velocity -= Gravity * dt;
                Vector3 pos = transform.localPosition;
                pos.y += _Velocity * dt;
                if (_Velocity < 0 && pos.y <= _RestPosition.y)
                {
                    pos = _RestPosition;
                    _IsThrown = false;
                    transform.localPosition = pos;
                    gameObject.SetActive(false);
                }
                else
                {
                    transform.localPosition = pos;
                }
            }

            base.Update();
        }
    }
}
