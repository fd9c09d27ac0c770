// Stand-in for the Unity engine: GameObject (components, activation, lookup). Plain behaviour, no rendering and no physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> _Components = new List<Component>();
        internal Transform _Transform;
        internal bool _ActiveSelf = true;
        /// <summary>
        /// Set on the root of a prefab asset (and of a clone being built): such a hierarchy gets no messages.
        /// </summary>
        internal bool _IsAsset;
        internal bool _KeepOnLoad;
        private string _Tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            _Transform = new Transform();
            Engine.Attach(this, _Transform);
            Engine.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        public Transform transform { get { return _Transform; } }

        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return _Tag; }
            // Any string is kept, and null turns into Untagged, here; Unity throws for a tag that
            // the project does not define.
            set { _Tag = value != null ? value : "Untagged"; }
        }

        public bool CompareTag(string tag) { return _Tag == tag; }

        public bool activeSelf { get { return _ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _Transform; t != null; t = t._Parent)
                {
                    if (!t._GameObject._ActiveSelf)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Active in hierarchy, not destroyed and part of the scene (not a prefab asset).
        /// </summary>
        internal bool _IsLive
        {
            get
            {
                if (_Destroyed)
                    return false;
                GameObject g = this;
                while (true)
                {
                    if (!g._ActiveSelf)
                        return false;
                    Transform p = g._Transform._Parent;
                    if (p == null)
                        return !g._IsAsset;
                    g = p._GameObject;
                }
            }
        }

        /// <summary>
        /// Activates or deactivates the object; OnEnable/OnDisable run for the components whose state changes.
        /// </summary>
        public void SetActive(bool value)
        {
            if (_ActiveSelf == value)
                return;
            bool wasLive = _IsLive;
            _ActiveSelf = value;
            Engine.LiveChanged(this, wasLive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _Components)
            {
                if (c is T found)
                    return found;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _Components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in _Components)
            {
                if (c is T found)
                    list.Add(found);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Depth first over this object and its children; only active objects unless asked.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return default(T);
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in _Transform._Children)
            {
                found = child._GameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        private void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            list.AddRange(GetComponents<T>());
            foreach (Transform child in _Transform._Children.ToArray())
                child._GameObject.CollectInChildren(list, includeInactive);
        }

        /// <summary>
        /// This object and its parents, nearest first; only active objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _Transform; t != null; t = t._Parent)
            {
                if (!t._GameObject.activeInHierarchy)
                    continue;
                T found = t._GameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }
    }
}
