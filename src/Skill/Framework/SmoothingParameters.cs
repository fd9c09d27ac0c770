using System;

namespace Skill.Framework
{
    /// <summary>
    /// Parameters of Smoothing (as of Mathf.SmoothDamp).
    /// </summary>
    [Serializable]
    public class SmoothingParameters
    {
        /// <summary>
        /// Approximate time to reach the target
        /// </summary>
        public float SmoothTime = 0.3f;
        /// <summary>
        /// Maximum speed (units per second)
        /// </summary>
        public float MaxSpeed = float.PositiveInfinity;
    }
}
