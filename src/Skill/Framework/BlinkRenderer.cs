using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Blinks the renderers of this object and its children for a while (hidden and shown every
    /// Interval seconds), then shows them again.
    /// </summary>
    public class BlinkRenderer : MonoBehaviour
    {
        public float Interval = 0.1f;

        private Renderer[] _Renderers;
        private TimeWatch _BlinkTW;
        private TimeWatch _IntervalTW;
        private bool _Visible = true;

        /// <summary>
        /// Blink for the given seconds
        /// </summary>
        public void Blink(float time)
        {
            _Renderers = GetComponentsInChildren<Renderer>();
            _BlinkTW.Begin(time);
            _IntervalTW.Begin(Interval);
        }

        void Update()
        {
            if (!_BlinkTW.IsEnabled) return;
            if (_BlinkTW.IsOver)
            {
                _BlinkTW.End();
                SetVisible(true);
            }
            else if (_IntervalTW.IsOver)
            {
                SetVisible(!_Visible);
                _IntervalTW.Begin(Interval);
            }
        }

        private void SetVisible(bool visible)
        {
            _Visible = visible;
            foreach (var r in _Renderers)
            {
                if (r != null) r.enabled = visible;
            }
        }
    }
}
