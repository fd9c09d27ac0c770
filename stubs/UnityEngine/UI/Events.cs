// Stand-in for the Unity engine: UnityEvent and UnityAction (listeners called in order). No rendering and no physics.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract partial class UnityEventBase
    {
    }

    /// <summary>
    /// Runtime listeners, called in the order they were added (a clone of its owner does not inherit them).
    /// </summary>
    [Serializable]
    public partial class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> _Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { Listeners.Add(call); }

        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Listeners.ToArray())
                call();
        }

        private List<UnityAction> Listeners
        {
            get
            {
                if (_Listeners == null)
                    _Listeners = new List<UnityAction>();
                return _Listeners;
            }
        }
    }
}
