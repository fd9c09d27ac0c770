using UnityEngine;

namespace Skill.Framework.Triggers
{
    /// <summary>
    /// Base of a trigger volume (a Collider set as trigger on the same object) that reacts to the
    /// player. Only a collider tagged "Player" counts. A trigger fires once: after OnEnter has
    /// handled an entry (returned true) it ignores the player, unless Unlimite is set.
    /// </summary>
    public abstract class Trigger : StaticBehaviour
    {
        private const string PlayerTag = "Player";

        private bool _Fired;

        /// <summary>
        /// When true the trigger fires on every entry; when false only the first handled entry
        /// counts.
        /// </summary>
        public bool Unlimite;

        /// <summary>
        /// The player entered the trigger.
        /// </summary>
        /// <param name="other">The collider that entered</param>
        /// <returns>True when the entry was handled (it uses up a fire-once trigger)</returns>
        protected virtual bool OnEnter(Collider other)
        {
            return false;
        }

        /// <summary>
        /// The player stays in the trigger (every physics step).
        /// </summary>
        /// <param name="other">The collider inside</param>
        protected virtual void OnStay(Collider other) { }

        /// <summary>
        /// The player left the trigger.
        /// </summary>
        /// <param name="other">The collider that left</param>
        protected virtual void OnExit(Collider other) { }

        private bool Accept(Collider other)
        {
            return !_Fired && other != null && other.tag == PlayerTag;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (Accept(other) && OnEnter(other) && !Unlimite)
                _Fired = true;
        }

        private void OnTriggerStay(Collider other)
        {
            if (Accept(other))
                OnStay(other);
        }

        private void OnTriggerExit(Collider other)
        {
            if (Accept(other))
                OnExit(other);
        }
    }
}
