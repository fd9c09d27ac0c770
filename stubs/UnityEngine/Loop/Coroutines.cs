// Stand-in for the Unity engine: coroutines and the yield instructions they wait on. Plain behaviour, no rendering and no physics.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction
    {
    }

    /// <summary>
    /// Waits the given seconds of scaled time.
    /// </summary>
    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float _Seconds;

        public WaitForSeconds(float seconds)
        {
            _Seconds = seconds;
        }
    }

    /// <summary>
    /// Waits until the end of the frame, after LateUpdate.
    /// </summary>
    public sealed partial class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A yield instruction that waits while keepWaiting is true.
    /// </summary>
    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current { get { return null; } }

        public bool MoveNext() { return keepWaiting; }

        public void Reset()
        {
        }
    }

    /// <summary>
    /// Waits the given seconds of unscaled (real) time.
    /// </summary>
    public partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _WaitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_WaitUntil < 0f)
                    _WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < _WaitUntil;
                if (!wait)
                    _WaitUntil = -1f;
                return wait;
            }
        }
    }

    /// <summary>
    /// A running coroutine; yielding it waits until it has finished.
    /// </summary>
    public sealed partial class Coroutine : YieldInstruction
    {
        internal enum WaitKind { Frame, Seconds, EndOfFrame, Child, Async }

        internal MonoBehaviour _Owner;
        internal IEnumerator _Routine;
        internal bool _Done;
        internal WaitKind _Wait;
        internal int _ResumeFrame;
        internal double _ResumeTime;
        internal Coroutine _Child;
        internal AsyncOperation _Async;
        internal readonly List<Coroutine> _Waiters = new List<Coroutine>();

        internal Coroutine()
        {
        }
    }

    internal static partial class Engine
    {
        internal static readonly List<Coroutine> _Coroutines = new List<Coroutine>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (owner._Destroyed || !owner._GameObject._IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { _Owner = owner, _Routine = routine };
            _Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in _Coroutines)
            {
                if (co._Owner == owner && !co._Done && match(co))
                    co._Done = true;
            }
        }

        /// <summary>
        /// Runs the coroutine to its next yield and records what it waits for.
        /// </summary>
        private static void Step(Coroutine co)
        {
            while (!co._Done)
            {
                bool more;
                try
                {
                    more = co._Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    more = false;
                }
                if (co._Done)
                    return;
                if (!more)
                {
                    Finish(co);
                    return;
                }
                object current = co._Routine.Current;
                co._ResumeFrame = Time._FrameCount + 1;
                if (current is WaitForSeconds seconds)
                {
                    co._Wait = Coroutine.WaitKind.Seconds;
                    co._ResumeTime = Time._Time + seconds._Seconds;
                }
                else if (current is WaitForEndOfFrame)
                {
                    co._Wait = Coroutine.WaitKind.EndOfFrame;
                    if (_InFrame && _Phase < FramePhase.EndOfFrame)
                        co._ResumeFrame = Time._FrameCount;
                }
                else if (current is AsyncOperation async)
                {
                    co._Wait = Coroutine.WaitKind.Async;
                    co._Async = async;
                }
                else if (current is Coroutine || current is IEnumerator)
                {
                    Coroutine child = current as Coroutine;
                    if (child == null)
                    {
                        child = new Coroutine { _Owner = co._Owner, _Routine = (IEnumerator)current };
                        _Coroutines.Add(child);
                        Step(child);
                    }
                    if (child._Done)
                        continue;
                    co._Wait = Coroutine.WaitKind.Child;
                    co._Child = child;
                    child._Waiters.Add(co);
                }
                else
                {
                    co._Wait = Coroutine.WaitKind.Frame;
                }
                return;
            }
        }

        private static void Finish(Coroutine co)
        {
            co._Done = true;
            foreach (Coroutine waiter in co._Waiters.ToArray())
            {
                if (!waiter._Done && waiter._Wait == Coroutine.WaitKind.Child && waiter._Child == co)
                {
                    waiter._Child = null;
                    Step(waiter);
                }
            }
            co._Waiters.Clear();
        }

        /// <summary>
        /// Resumes the coroutines whose wait is over: after Update, or at the end of the frame.
        /// </summary>
        internal static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in _Coroutines.ToArray())
            {
                if (co._Done || Time._FrameCount < co._ResumeFrame)
                    continue;
                bool ready;
                switch (co._Wait)
                {
                    case Coroutine.WaitKind.Frame:
                        ready = !endOfFrame;
                        break;
                    case Coroutine.WaitKind.Seconds:
                        ready = !endOfFrame && Time._Time >= co._ResumeTime - 1e-6;
                        break;
                    case Coroutine.WaitKind.EndOfFrame:
                        ready = endOfFrame;
                        break;
                    case Coroutine.WaitKind.Async:
                        ready = !endOfFrame && co._Async.isDone;
                        break;
                    default:
                        ready = false;
                        break;
                }
                if (ready)
                    Step(co);
            }
        }
    }
}
