// Stand-in for the Unity engine: AnimationCurve, Keyframe and Gradient (linear interpolation). Plain behaviour, no rendering and no physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public partial struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }
    }

    /// <summary>
    /// A curve through keys, evaluated linearly between them and clamped beyond the ends.
    /// </summary>
    [Serializable]
    public partial class AnimationCurve
    {
        [SerializeField] private List<Keyframe> _Keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return _Keys.ToArray(); }
            set
            {
                _Keys = new List<Keyframe>(value != null ? value : new Keyframe[0]);
                _Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length { get { return _Keys.Count; } }

        public Keyframe this[int index] { get { return _Keys[index]; } }

        /// <summary>
        /// Values between keys are interpolated in straight lines, and each key's inTangent and
        /// outTangent are ignored. Unity instead evaluates a Hermite curve shaped by those
        /// tangents. Beyond the first and last keys the end values are held, which matches Unity's
        /// default clamp wrap mode; Unity's other wrap modes are not modelled here.
        /// </summary>
        public float Evaluate(float time)
        {
            if (_Keys.Count == 0)
                return 0f;
            if (time <= _Keys[0].time)
                return _Keys[0].value;
            for (int i = 1; i < _Keys.Count; i++)
            {
                if (time <= _Keys[i].time)
                {
                    Keyframe a = _Keys[i - 1], b = _Keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
                }
            }
            return _Keys[_Keys.Count - 1].value;
        }
    }

    [Serializable]
    public partial struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public partial struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>
    /// Colours and alphas at times in [0, 1], blended linearly (white when no key is set).
    /// </summary>
    [Serializable]
    public partial class Gradient
    {
        /// <summary>
        /// These keys are public fields, so changing an element of the array changes the gradient
        /// at once. In Unity, colorKeys and alphaKeys are properties whose getters return copies,
        /// so edits only take effect once the array is assigned back.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// This always blends linearly between keys. Unity's Gradient also has a fixed mode that
        /// steps from key to key, which this stub does not offer.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys != null && colorKeys.Length > 0)
                c = Blend(colorKeys, k => k.time, (a, b, t) => new GradientColorKey(Color.Lerp(a.color, b.color, t), t), time).color;
            if (alphaKeys != null && alphaKeys.Length > 0)
                c.a = Blend(alphaKeys, k => k.time, (a, b, t) => new GradientAlphaKey(Mathf.Lerp(a.alpha, b.alpha, t), t), time).alpha;
            return c;
        }

        /// <summary>
        /// The key at that time, blended linearly between its neighbours (clamped at the ends).
        /// </summary>
        private static T Blend<T>(T[] keys, Func<T, float> timeOf, Func<T, T, float, T> lerp, float time)
        {
            T[] sorted = (T[])keys.Clone();
            Array.Sort(sorted, (a, b) => timeOf(a).CompareTo(timeOf(b)));
            if (time <= timeOf(sorted[0]))
                return sorted[0];
            for (int i = 1; i < sorted.Length; i++)
            {
                if (time <= timeOf(sorted[i]))
                {
                    float span = timeOf(sorted[i]) - timeOf(sorted[i - 1]);
                    return lerp(sorted[i - 1], sorted[i], span <= 0f ? 1f : (time - timeOf(sorted[i - 1])) / span);
                }
            }
            return sorted[sorted.Length - 1];
        }
    }
}
