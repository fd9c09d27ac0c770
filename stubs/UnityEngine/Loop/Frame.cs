// Stand-in for the Unity engine: one frame of the player loop. Plain behaviour, no rendering and no physics.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    internal enum FramePhase { None, Start, FixedUpdate, Update, Coroutines, LateUpdate, Gui, EndOfFrame, Destroy }

    internal static partial class Engine
    {
        internal static bool _InFrame;
        internal static FramePhase _Phase;

        /// <summary>
        /// One frame: time advances; input, web requests and scene loads are taken in; Start for new
        /// behaviours; FixedUpdate once per fixed step of scaled time; Update; coroutines resume; LateUpdate;
        /// OnGUI; WaitForEndOfFrame coroutines resume; due Destroy calls are carried out.
        /// </summary>
        internal static void RunFrame(float unscaledDelta)
        {
            _InFrame = true;
            try
            {
                Time.Advance(unscaledDelta);
                Input.BeginFrame();
                WWW.CompletePending();
                SceneManagement.SceneManager.BeginFrame();
                RunFixedSteps();
                _Phase = FramePhase.Start;
                RunStarts();
                _Phase = FramePhase.Update;
                Broadcast("Update");
                _Phase = FramePhase.Coroutines;
                ResumeCoroutines(false);
                _Phase = FramePhase.LateUpdate;
                Broadcast("LateUpdate");
                _Phase = FramePhase.Gui;
                Broadcast("OnGUI");
                _Phase = FramePhase.EndOfFrame;
                ResumeCoroutines(true);
                _Phase = FramePhase.Destroy;
                ProcessDestroys();
                Compact();
            }
            finally
            {
                _InFrame = false;
                _Phase = FramePhase.None;
            }
        }

        private static void RunFixedSteps()
        {
            double step = Time.fixedDeltaTime;
            if (step <= 0)
                return;
            while (Time._FixedTime + step <= Time._Time + 1e-7)
            {
                Time._FixedTime += step;
                Time._InFixedStep = true;
                try
                {
                    _Phase = FramePhase.Start;
                    RunStarts();
                    _Phase = FramePhase.FixedUpdate;
                    Broadcast("FixedUpdate");
                }
                finally
                {
                    Time._InFixedStep = false;
                }
            }
        }

        /// <summary>
        /// Start, once, for every enabled behaviour on a live object that has not had it yet.
        /// </summary>
        private static void RunStarts()
        {
            foreach (MonoBehaviour mb in _Behaviours.ToArray())
            {
                if (mb._Started || !mb._Awoken || mb._Destroyed || !mb.enabled || !mb._GameObject._IsLive)
                    continue;
                mb._Started = true;
                MethodInfo start = Message(mb.GetType(), "Start");
                if (start == null)
                    continue;
                object result = Call(start, mb, null);
                if (result is IEnumerator routine && mb._GameObject._IsLive)
                    StartCoroutine(mb, routine);
            }
        }

        /// <summary>
        /// Sends a per-frame message to every started, enabled behaviour on a live object.
        /// </summary>
        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in _Behaviours.ToArray())
            {
                MethodInfo m = Message(mb.GetType(), message);
                if (m == null || mb._Destroyed || !mb._Started || !mb.enabled || !mb._GameObject._IsLive)
                    continue;
                Call(m, mb, null);
            }
        }
    }
}
