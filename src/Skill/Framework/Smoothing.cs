using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Float value that moves smoothly towards its target (Mathf.SmoothDamp).
    /// </summary>
    public struct Smoothing
    {
        private float _Current;
        private float _Target;
        private float _Velocity;

        /// <summary>
        /// Set current and target to the value and stop moving
        /// </summary>
        public void Reset(float value)
        {
            _Current = _Target = value;
            _Velocity = 0;
        }

        public float Current { get { return _Current; } }

        public float Target
        {
            get { return _Target; }
            set { _Target = value; }
        }

        /// <summary>
        /// Move current towards the target by one frame and return it.
        /// </summary>
        public float Update(SmoothingParameters parameters)
        {
            _Current = Mathf.SmoothDamp(_Current, _Target, ref _Velocity, parameters.SmoothTime, parameters.MaxSpeed, Time.deltaTime);
            return _Current;
        }
    }
}
