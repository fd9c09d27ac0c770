using System;
using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// The subtitle entry of an audio clip in a Dictionary: the clip it belongs to.
    /// </summary>
    [Serializable]
    public class AudioClipSubtitle
    {
        public AudioClip Clip;
    }
}
