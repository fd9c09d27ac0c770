using System;
using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Subtitles of an audio clip: the texts shown while it plays.
    /// </summary>
    [Serializable]
    public class AudioClipSubtitle
    {
        /// <summary>
        /// A text shown from Time for Duration seconds of the clip.
        /// </summary>
        [Serializable]
        public class Subtitle
        {
            public float Time;
            public float Duration;
            public string Text;
        }

        public AudioClip Clip;
        public Subtitle[] Titles;
    }
}
