using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Float value that moves towards its target at a constant speed.
    /// </summary>
    public struct LinearSmoothing
    {
        private float _Value;
        private float _Target;

        /// <summary>
        /// Set value and target
        /// </summary>
        public void Reset(float value)
        {
            _Value = _Target = value;
        }

        public float Value { get { return _Value; } }

        public float Target
        {
            get { return _Target; }
            set { _Target = value; }
        }

        /// <summary>
        /// Move the value towards the target by speed units per second of this frame.
        /// </summary>
        public float Update(float speed)
        {
            _Value = Mathf.MoveTowards(_Value, _Target, speed * Time.deltaTime);
            return _Value;
        }
    }
}
