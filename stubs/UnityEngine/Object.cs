// Stand-in for the Unity engine: the base Object (name, id, fake null, Destroy, Instantiate, Find). Plain behaviour, no rendering and no physics.
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Base class of every engine object. A destroyed object compares equal to null.
    /// </summary>
    public partial class Object
    {
        private static int _NextInstanceId;
        private int _InstanceId;
        private string _Name = string.Empty;
        internal bool _Destroyed;

        public Object()
        {
            _InstanceId = Interlocked.Increment(ref _NextInstanceId);
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return _Name; }

        internal virtual void SetName(string value) { _Name = value != null ? value : string.Empty; }

        public int GetInstanceID() { return _InstanceId; }

        /// <summary>
        /// A member-wise copy with its own instance id.
        /// </summary>
        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy._InstanceId = Interlocked.Increment(ref _NextInstanceId);
            copy._Destroyed = false;
            return copy;
        }

        public override int GetHashCode() { return _InstanceId; }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
                return false;
            return this == (Object)other;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x._Destroyed;
            bool yNull = ReferenceEquals(y, null) || y._Destroyed;
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !(exists == null); }

        /// <summary>
        /// Destroys the object at the end of the current frame (a GameObject with its children and components).
        /// </summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        /// <summary>
        /// Destroys the object at the end of the frame in which <paramref name="t"/> seconds of scaled time have passed.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj == null)
                return;
            Engine.QueueDestroy(obj, t);
        }

        /// <summary>
        /// Keeps a root GameObject (or the GameObject of a component) when a scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
                go = ((Component)target).gameObject;
            if (go != null)
                go._KeepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, position, rotation);
        }

        /// <summary>
        /// The first object of type T on an active GameObject of the scene, in creation order.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Engine.FindObjects(typeof(T)))
                return (T)o;
            return null;
        }

        /// <summary>
        /// Every object of type T on active GameObjects of the scene, in creation order.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T)))
                found.Add((T)o);
            return found.ToArray();
        }
    }
}
