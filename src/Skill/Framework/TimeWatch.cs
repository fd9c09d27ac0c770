using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Measures a span of time from Begin, on game time (Time.time) or real time. A TimeWatch that
    /// was never begun is over.
    /// </summary>
    public struct TimeWatch
    {
        private float _StartTime;
        private float _EndTime;
        private bool _IsEnabled;
        private bool _RealTime;

        private float Now { get { return _RealTime ? Time.realtimeSinceStartup : Time.time; } }

        /// <summary>
        /// Begin a span of game time.
        /// </summary>
        /// <param name="length">length of the span in seconds</param>
        public void Begin(float length)
        {
            Begin(length, false);
        }

        /// <summary>
        /// Begin a span of time.
        /// </summary>
        /// <param name="length">length of the span in seconds</param>
        /// <param name="realTime">true to measure real time, unaffected by Time.timeScale</param>
        public void Begin(float length, bool realTime)
        {
            _RealTime = realTime;
            _StartTime = Now;
            _EndTime = _StartTime + length;
            _IsEnabled = true;
        }

        /// <summary>
        /// Disable the watch: it counts as over from now on (a caller waiting on IsOver stops waiting).
        /// </summary>
        public void End()
        {
            _IsEnabled = false;
        }

        /// <summary>
        /// Begun and not ended
        /// </summary>
        public bool IsEnabled { get { return _IsEnabled; } }
        /// <summary>
        /// The span has passed, or the watch was ended or never begun
        /// </summary>
        public bool IsOver { get { return !_IsEnabled || Now >= _EndTime; } }
        /// <summary>
        /// Enabled and over
        /// </summary>
        public bool IsEnabledAndOver { get { return _IsEnabled && IsOver; } }
        /// <summary>
        /// Enabled and not over yet
        /// </summary>
        public bool IsEnabledButNotOver { get { return _IsEnabled && !IsOver; } }
        /// <summary>
        /// Length of the span in seconds
        /// </summary>
        public float Length { get { return _EndTime - _StartTime; } }
        /// <summary>
        /// Seconds left until the span is over (0 when over)
        /// </summary>
        public float TimeLeft { get { return Mathf.Max(0, _EndTime - Now); } }
        /// <summary>
        /// Elapsed part of the span, 0 to 1 (1 for a zero-length span)
        /// </summary>
        public float Percent
        {
            get
            {
                float length = Length;
                if (length <= 0) return 1;
                return Mathf.Clamp01((Now - _StartTime) / length);
            }
        }
    }
}
