using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Value that slowly moves towards the target by using smoothing function
    /// </summary>
    public struct LerpSmoothing2
    {
        /// <summary>
        /// This is a struct, so every copy holds its own Current and Target. Call Update on a field
        /// or local variable, because updating a copy returned by a property leaves the stored
        /// value unchanged.
        /// </summary>
        private Vector2 _Current;
        private Vector2 _Target;

        /// <summary>
        /// Reset or set
        /// </summary>
        /// <param name="value">new value</param>
        public void Reset(Vector2 value) { _Target = value; _Current = value; }

        /// <summary>
        /// Current value that will move toward the target variable
        /// </summary>
        public Vector2 Current
        {
            get { return _Current; }
            set { _Current = value; }
        }

        /// <summary>
        /// Targeting value
        /// </summary>
        public Vector2 Target
        {
            get { return _Target; }
            set { _Target = value; }
        }

        /// <summary>
        /// Moves current to the target and return current
        /// </summary>
        /// <param name="smoothing">0 to 1 or > 1, higher value is faster</param>
        /// <param name="useRealTime">whether to use the real delta time or the time set in Unity preferences</param>
        /// <returns>the current value</returns>
        public Vector2 Update(float smoothing, bool useRealTime = false)
        {
            // Unity's vector equality is approximate, so the lerp step is skipped once Current is
            // within a tiny distance of Target.
            if (_Current != Target)
            {
                if (useRealTime)
                {
                    // Unscaled frame time keeps the value moving while Time.timeScale is zero, for
                    // example in a paused menu.
                    _Current = Vector2.Lerp(_Current, _Target, smoothing * Time.unscaledDeltaTime);
                }
                else
                {
                    // The lerp factor is smoothing times frame time, and Lerp clamps it to 1. With
                    // smoothing 10 at 0.02 s per frame, Current covers 20% of the remaining gap
                    // each frame. Any factor of 1 or more snaps straight to Target. Under a zero
                    // timeScale, deltaTime is zero and Current stays where it is.
                    _Current = Vector2.Lerp(_Current, _Target, smoothing * Time.deltaTime);
                }
            }
            return _Current;
        }
    }

    /// <summary>
    /// Value that slowly moves towards the target by using smoothing function
    /// </summary>
    public struct LerpSmoothing3
    {
        private Vector3 _Current;
        private Vector3 _Target;

        /// <summary>
        /// Reset or set
        /// </summary>
        /// <param name="value">new value</param>
        public void Reset(Vector3 value) { _Target = value; _Current = value; }

        /// <summary>
        /// Current value that will move toward the target variable
        /// </summary>
        public Vector3 Current
        {
            get { return _Current; }
            set { _Current = value; }
        }

        /// <summary>
        /// Targeting value
        /// </summary>
        public Vector3 Target
        {
            get { return _Target; }
            set { _Target = value; }
        }

        /// <summary>
        /// Moves current to the target and return current
        /// </summary>
        /// <param name="smoothing">0 to 1 or > 1, higher value is faster</param>
        /// <param name="useRealTime">whether to use the real delta time or the time set in Unity preferences</param>
        /// <returns>the current value</returns>
        public Vector3 Update(float smoothing, bool useRealTime = false)
        {
            // Same approximate equality and lerp factor as LerpSmoothing2.
            if (_Current != Target)
            {
                if (useRealTime)
                {
                    _Current = Vector3.Lerp(_Current, _Target, smoothing * Time.unscaledDeltaTime);
                }
                else
                {
                    _Current = Vector3.Lerp(_Current, _Target, smoothing * Time.deltaTime);
                }
            }
            return _Current;
        }
    }

    /// <summary>
    /// Value that slowly moves towards the target by using smoothing function
    /// </summary>
    public struct LerpSmoothing4
    {
        /// <summary>
        /// Struct semantics as in LerpSmoothing2: only the instance Update is called on advances.
        /// </summary>
        private Vector4 _Current;
        private Vector4 _Target;

        /// <summary>
        /// Reset or set
        /// </summary>
        /// <param name="value">new value</param>
        public void Reset(Vector4 value) { _Target = value; _Current = value; }

        /// <summary>
        /// Current value that will move toward the target variable
        /// </summary>
        public Vector4 Current
        {
            get { return _Current; }
            set { _Current = value; }
        }

        /// <summary>
        /// Targeting value
        /// </summary>
        public Vector4 Target
        {
            get { return _Target; }
            set { _Target = value; }
        }

        /// <summary>
        /// Moves current to the target and return current
        /// </summary>
        /// <param name="smoothing">0 to 1 or > 1, higher value is faster</param>
        /// <param name="useRealTime">whether to use the real delta time or the time set in Unity preferences</param>
        /// <returns>the current value</returns>
        public Vector4 Update(float smoothing, bool useRealTime = false)
        {
            // Same approximate equality and lerp factor as LerpSmoothing2.
            if (_Current != Target)
            {
                if (useRealTime)
                {
                    _Current = Vector4.Lerp(_Current, _Target, smoothing * Time.unscaledDeltaTime);
                }
                else
                {
                    _Current = Vector4.Lerp(_Current, _Target, smoothing * Time.deltaTime);
                }
            }
            return _Current;
        }
    }

    /// <summary>
    /// Angle that slowly moves towards the target by using smoothing function
    /// </summary>
    public struct LerpSmoothingAngle
    {
        private float _Current;
        private float _Target;

        /// <summary>
        /// Reset or set
        /// </summary>
        /// <param name="value">new value</param>
        public void Reset(float value) { _Target = value; _Current = value; }

        /// <summary>
        /// Current value that will move toward the target variable
        /// </summary>
        public float Current
        {
            get { return _Current; }
            set { _Current = value; }
        }

        /// <summary>
        /// Targeting value
        /// </summary>
        public float Target
        {
            get { return _Target; }
            set { _Target = value; }
        }
      
        /// <summary>
        /// Returns the shortest signed difference in angles.
        /// </summary>
        public float DeltaAngle
        {
            // The result is in the range -180 to 180. With Current 350 and Target 10 it is 20.
            get { return Mathf.DeltaAngle(_Current, _Target); }
        }

        /// <summary>
        /// Moves current to the target and return current
        /// </summary>
        /// <param name="smoothing">0 to 1 or > 1, higher value is faster</param>
        /// <param name="useRealTime">whether to use the real delta time or the time set in Unity preferences</param>
        /// <returns>the current value</returns>
        public float Update(float smoothing, bool useRealTime = false)
        {
            // Floats compare exactly here, unlike the vector versions, so any leftover gap keeps
            // the lerp running.
            if (_Current != _Target)
            {
                if (useRealTime)
                {
                    // LerpAngle turns the short way around the circle, so 350 toward 10 passes
                    // through 0. Current is not wrapped and can end up outside 0 to 360, for
                    // example near 370.
                    _Current = Mathf.LerpAngle(_Current, _Target, smoothing * Time.unscaledDeltaTime);
                }
                else
                {
                    _Current = Mathf.LerpAngle(_Current, _Target, smoothing * Time.deltaTime);
                }
            }
            return _Current;
        }
    }
}
