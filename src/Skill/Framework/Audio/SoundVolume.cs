using UnityEngine;

namespace Skill.Framework.Audio
{
    /// <summary>
    /// Sets the volume of the AudioSource beside it to the settings' volume of its category times
    /// VolumeFactor.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class SoundVolume : MonoBehaviour
    {
        public SoundCategory Category = SoundCategory.FX;
        /// <summary>
        /// Part of the category volume this source plays at (0 to 1)
        /// </summary>
        public float VolumeFactor = 1;

        private AudioSource _Audio;

        protected AudioSource Audio
        {
            get
            {
                if (_Audio == null)
                    _Audio = GetComponent<AudioSource>();
                return _Audio;
            }
        }

        /// <summary>
        /// Volume of the category from the settings (1 without settings)
        /// </summary>
        protected float CategoryVolume
        {
            get
            {
                if (Global.Instance != null && Global.Instance.Settings != null)
                    return Global.Instance.Settings.GetVolume(Category);
                return 1;
            }
        }

        protected virtual void Start()
        {
            SetVolume();
        }

        /// <summary>
        /// Apply the volume now.
        /// </summary>
        public virtual void SetVolume()
        {
            if (Audio != null)
                Audio.volume = CategoryVolume * VolumeFactor;
        }
    }
}
