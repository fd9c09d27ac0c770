using System;

namespace Skill.Framework
{
    /// <summary>
    /// How a camera shakes (CameraShake.RaiseShakeAll).
    /// </summary>
    [Serializable]
    public class CameraShakeParams
    {
        /// <summary>
        /// Largest offset of the camera, in units
        /// </summary>
        public float Intensity = 0.1f;
        /// <summary>
        /// Seconds the shake lasts; it fades out over this time
        /// </summary>
        public float Duration = 0.5f;
        /// <summary>
        /// Shakes per second
        /// </summary>
        public float Frequency = 20f;
        /// <summary>
        /// Distance from the source at which the shake has faded to nothing
        /// </summary>
        public float Range = 20f;
    }
}
