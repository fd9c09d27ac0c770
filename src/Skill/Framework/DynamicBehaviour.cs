using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Base class for objects that move or change at runtime. Awake gets the references and hooks
    /// the events; OnDestroy unhooks them.
    /// </summary>
    public abstract class DynamicBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Rigidbody of this object, cached in GetReferences (null when there is none).
        /// </summary>
        protected Rigidbody _Rigidbody;

        private EventManager _Events;

        /// <summary>
        /// The EventManager of this object, found on it or added to it on first access.
        /// </summary>
        public EventManager Events
        {
            get
            {
                if (_Events == null)
                {
                    _Events = GetComponent<EventManager>();
                    if (_Events == null)
                        _Events = gameObject.AddComponent<EventManager>();
                }
                return _Events;
            }
        }

        /// <summary>
        /// True from DestroySelf (or the object's destruction) until the object is enabled again,
        /// as a pooled object is when it is spawned again.
        /// </summary>
        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// Get required references to other components
        /// </summary>
        protected virtual void GetReferences()
        {
            _Rigidbody = GetComponent<Rigidbody>();
        }

        /// <summary>
        /// Hook required events
        /// </summary>
        protected virtual void HookEvents() { }

        /// <summary>
        /// Unhook hooked events
        /// </summary>
        protected virtual void UnhookEvents() { }

        protected virtual void Awake()
        {
            GetReferences();
            HookEvents();
        }

        protected virtual void Start() { }

        protected virtual void Update() { }

        protected virtual void OnEnable()
        {
            IsDestroyed = false;
        }

        protected virtual void OnDestroy()
        {
            IsDestroyed = true;
            UnhookEvents();
        }

        /// <summary>
        /// Destroys this object, or returns it to its pool when CacheManager spawned it.
        /// </summary>
        protected void DestroySelf()
        {
            IsDestroyed = true;
            Managers.CacheManager.DestroyCache(gameObject);
        }
    }
}
