// Stand-in for the Unity engine: Time, simulated and advanced only by the host loop. Plain behaviour, no rendering and no physics.
using System;

namespace UnityEngine
{
    public static partial class Time
    {
        internal static double _Time;
        internal static double _FixedTime;
        internal static double _UnscaledTime;
        internal static double _Realtime;
        internal static float _DeltaTime;
        internal static float _UnscaledDeltaTime;
        internal static int _FrameCount;
        internal static bool _InFixedStep;
        private static float _TimeScale = 1f;

        /// <summary>
        /// Scaled time at the start of this frame (the fixed step's time inside FixedUpdate).
        /// </summary>
        public static float time { get { return (float)(_InFixedStep ? _FixedTime : _Time); } }

        /// <summary>
        /// Scaled seconds of this frame (fixedDeltaTime inside FixedUpdate).
        /// </summary>
        public static float deltaTime { get { return _InFixedStep ? fixedDeltaTime : _DeltaTime; } }

        public static float unscaledTime { get { return (float)_UnscaledTime; } }

        public static float unscaledDeltaTime { get { return _UnscaledDeltaTime; } }

        public static float realtimeSinceStartup { get { return (float)_Realtime; } }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return _TimeScale; }
            set { _TimeScale = Math.Max(0f, value); }
        }

        internal static void Advance(float unscaledDelta)
        {
            _FrameCount++;
            _UnscaledDeltaTime = unscaledDelta;
            _DeltaTime = unscaledDelta * _TimeScale;
            _UnscaledTime += unscaledDelta;
            _Realtime += unscaledDelta;
            _Time += _DeltaTime;
        }

        internal static void Clear()
        {
            _Time = _FixedTime = _UnscaledTime = _Realtime = 0;
            _DeltaTime = _UnscaledDeltaTime = 0f;
            _FrameCount = 0;
            _InFixedStep = false;
            _TimeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
