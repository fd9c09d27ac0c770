using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Base class for objects that do not move; it has no Update.
    /// </summary>
    public class StaticBehaviour : MonoBehaviour
    {
        /// <summary>
        /// True once the object has been destroyed.
        /// </summary>
        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// Get required references to other components
        /// </summary>
        protected virtual void GetReferences() { }

        protected virtual void Awake()
        {
            GetReferences();
        }

        protected virtual void OnEnable() { }

        protected virtual void OnDestroy()
        {
            IsDestroyed = true;
        }
    }
}
