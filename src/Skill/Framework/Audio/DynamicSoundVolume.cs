using UnityEngine;

namespace Skill.Framework.Audio
{
    /// <summary>
    /// A SoundVolume kept up to date every frame, so changes of VolumeFactor or of the settings are
    /// heard at once; with FadingEnable the volume moves towards VolumeFactor at FadeSpeed instead.
    /// </summary>
    public class DynamicSoundVolume : SoundVolume
    {
        public bool FadingEnable;
        /// <summary>
        /// Change of the factor per second while fading
        /// </summary>
        public float FadeSpeed = 1;

        private float _Factor;

        protected override void Start()
        {
            _Factor = VolumeFactor;
            base.Start();
        }

        void Update()
        {
            if (FadingEnable)
                _Factor = Mathf.MoveTowards(_Factor, VolumeFactor, FadeSpeed * Time.unscaledDeltaTime);
            else
                _Factor = VolumeFactor;
            SetVolume();
        }

        public override void SetVolume()
        {
            if (Audio != null)
                Audio.volume = CategoryVolume * _Factor;
        }
    }
}
