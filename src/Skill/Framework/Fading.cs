using System;
using UnityEngine;
using UnityEngine.UI;

namespace Skill.Framework
{
    /// <summary>
    /// Animates an alpha between 0 (clear, faded in) and 1 (covered, faded out). Overlays, hole
    /// screens and UI transitions read Alpha; a UIElement, if set, takes it as its color alpha.
    /// Runs on unscaled time, so fades go on while the game is frozen by Time.timeScale.
    /// </summary>
    public class Fading : MonoBehaviour
    {
        /// <summary>
        /// Seconds a full fade in (1 to 0) takes
        /// </summary>
        public float FadeInTime = 1f;
        /// <summary>
        /// Seconds a full fade out (0 to 1) takes
        /// </summary>
        public float FadeOutTime = 1f;
        /// <summary>
        /// Start covered (alpha 1) and fade in when the object awakes
        /// </summary>
        public bool FadeInOnAwake;
        /// <summary>
        /// Optional graphic whose color alpha follows Alpha
        /// </summary>
        public Graphic UIElement;

        /// <summary>
        /// Raised when a fade in reaches alpha 0
        /// </summary>
        public event Action FadeInCompleted;

        private float _Alpha = 1f;
        private int _Direction; // -1 fading to zero, +1 fading to one, 0 still

        /// <summary>
        /// Current alpha, 0..1. Setting it stops a running fade.
        /// </summary>
        public float Alpha
        {
            get { return _Alpha; }
            set
            {
                _Direction = 0;
                SetAlpha(value);
            }
        }

        /// <summary>
        /// True while fading toward 0
        /// </summary>
        public bool IsFadeIn { get { return _Direction < 0; } }
        /// <summary>
        /// True while fading toward 1
        /// </summary>
        public bool IsFadeOut { get { return _Direction > 0; } }
        /// <summary>
        /// True while any fade runs
        /// </summary>
        public bool IsFading { get { return _Direction != 0; } }

        protected virtual void Awake()
        {
            if (FadeInOnAwake)
            {
                FadeToZero(true);
            }
            else
            {
                SetAlpha(_Alpha);
            }
        }

        /// <summary>
        /// Returns the color with its alpha replaced by Alpha.
        /// </summary>
        public Color ApplyAlpha(Color color)
        {
            color.a = _Alpha;
            return color;
        }

        /// <summary>
        /// Fade in (toward 0) over FadeInTime
        /// </summary>
        /// <param name="reset">Start from 1 instead of the current alpha</param>
        public void FadeIn(bool reset = true)
        {
            FadeToZero(reset);
        }

        /// <summary>
        /// Fade out (toward 1) over FadeOutTime
        /// </summary>
        /// <param name="reset">Start from 0 instead of the current alpha</param>
        public void FadeOut(bool reset = true)
        {
            FadeToOne(reset);
        }

        /// <summary>
        /// Fade toward 0 over FadeInTime
        /// </summary>
        /// <param name="reset">Start from 1 instead of the current alpha</param>
        public void FadeToZero(bool reset = true)
        {
            if (reset) SetAlpha(1f);
            _Direction = -1;
            if (FadeInTime <= 0f) Step(1f);
        }

        /// <summary>
        /// Fade toward 1 over FadeOutTime
        /// </summary>
        /// <param name="reset">Start from 0 instead of the current alpha</param>
        public void FadeToOne(bool reset = true)
        {
            if (reset) SetAlpha(0f);
            _Direction = 1;
            if (FadeOutTime <= 0f) Step(1f);
        }

        protected virtual void Update()
        {
            if (_Direction != 0)
            {
                float time = _Direction < 0 ? FadeInTime : FadeOutTime;
                Step(time > 0f ? Time.unscaledDeltaTime / time : 1f);
            }
        }

        private void Step(float amount)
        {
            if (_Direction > 0)
            {
                SetAlpha(_Alpha + amount);
                if (_Alpha >= 1f) _Direction = 0;
            }
            else if (_Direction < 0)
            {
                SetAlpha(_Alpha - amount);
                if (_Alpha <= 0f)
                {
                    _Direction = 0;
                    if (FadeInCompleted != null) FadeInCompleted();
                }
            }
        }

        private void SetAlpha(float alpha)
        {
            _Alpha = Mathf.Clamp01(alpha);
            if (UIElement != null)
            {
                UIElement.color = ApplyAlpha(UIElement.color);
            }
        }
    }
}
