using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// A value moving linearly from one value to another over a span of time.
    /// </summary>
    public struct Lerp
    {
        private TimeWatch _TW;
        private float _From;
        private float _To;

        /// <summary>
        /// Start moving from 'from' to 'to' over duration seconds.
        /// </summary>
        public void Begin(float from, float to, float duration, bool realTime = false)
        {
            _From = from;
            _To = to;
            _TW.Begin(duration, realTime);
        }

        /// <summary>
        /// Stop; Value stays where the time has brought it
        /// </summary>
        public void End() { _TW.End(); }

        public bool IsEnabled { get { return _TW.IsEnabled; } }
        public bool IsOver { get { return _TW.IsOver; } }

        /// <summary>
        /// Current value
        /// </summary>
        public float Value { get { return Mathf.Lerp(_From, _To, _TW.Percent); } }
    }
}
