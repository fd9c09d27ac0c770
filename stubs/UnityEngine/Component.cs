// Stand-in for the Unity engine: Component and Behaviour. Plain behaviour, no rendering and no physics.
using System;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject _GameObject;

        public GameObject gameObject { get { return _GameObject; } }

        public Transform transform { get { return _GameObject != null ? _GameObject._Transform : null; } }

        public string tag
        {
            get { return _GameObject.tag; }
            set { _GameObject.tag = value; }
        }

        internal override string GetName() { return _GameObject != null ? _GameObject.name : base.GetName(); }

        internal override void SetName(string value)
        {
            if (_GameObject != null)
                _GameObject.name = value;
            else
                base.SetName(value);
        }

        public bool CompareTag(string tag) { return _GameObject.CompareTag(tag); }

        public T GetComponent<T>() { return _GameObject.GetComponent<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return _GameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _GameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return _GameObject.GetComponentInParent<T>(); }
    }

    /// <summary>
    /// A component that can be enabled; enabling and disabling drive OnEnable/OnDisable.
    /// </summary>
    public partial class Behaviour : Component
    {
        internal bool _Enabled = true;
        /// <summary>
        /// OnEnable was sent and OnDisable not yet.
        /// </summary>
        internal bool _EnableSent;

        public bool enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled == value)
                    return;
                _Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled { get { return _Enabled && _GameObject != null && _GameObject._IsLive; } }

        /// <summary>
        /// Engine-side work of a built-in behaviour when it becomes enabled and active (e.g. play on awake).
        /// </summary>
        internal virtual void EngineEnabled()
        {
        }
    }
}
