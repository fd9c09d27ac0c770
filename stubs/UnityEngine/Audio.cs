// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener as state holders (nothing is heard). No rendering and no physics.
using System;

namespace UnityEngine
{
    public partial class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        public int samples { get; private set; }

        public int channels { get; private set; } = 1;

        public int frequency { get; private set; } = 44100;

        /// <summary>
        /// Seconds (0 for a placeholder clip).
        /// </summary>
        public float length { get { return frequency > 0 ? samples / (float)frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    /// <summary>
    /// Playing lasts the clip's length in real (unscaled) time, or until stopped when it loops.
    /// </summary>
    public partial class AudioSource : Behaviour
    {
        [NonSerialized] private bool _Playing;
        [NonSerialized] private double _Started;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public float minDistance { get; set; } = 1f;

        public float maxDistance { get; set; } = 500f;

        public bool isPlaying
        {
            get
            {
                if (!_Playing)
                    return false;
                return loop || Time._Realtime - _Started < (clip != null ? clip.length : 0f);
            }
        }

        public void Play()
        {
            _Playing = true;
            _Started = Time._Realtime;
        }

        public void Stop()
        {
            _Playing = false;
        }

        /// <summary>
        /// Plays the clip over whatever plays; does not change isPlaying.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }

        internal override void EngineEnabled()
        {
            if (playOnAwake && clip != null)
                Play();
        }
    }

    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;

        public static bool pause { get; set; }
    }
}
