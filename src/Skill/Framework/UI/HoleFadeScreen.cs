/*
 * Shows or hides the screen through a rectangular hole in a RectMask, and the hole grows or
 * shrinks around a chosen screen point as a Fading runs. FadeIn and FadeOut store the point, size
 * a rectangle that covers the screen, start the fade and enable the component. Each Update scales
 * that rectangle by one minus the fade alpha and centres it on the point. When the fade stops, the
 * mask is closed for out or removed for in, and the component disables itself.
 */
namespace Skill.Framework.UI
{
    using UnityEngine;

    [RequireComponent(typeof(Fading))]
    [RequireComponent(typeof(RectMask))]
    public class HoleFadeScreen : MonoBehaviour
    {
        private Fading _Fading;
        private RectMask _Mask;
        private Rect _FillRect;
        private Vector2 _HoleScreenPosition;
        private bool _Out; // false is in, true is out

        /// <summary>
        /// Width-to-height ratio of the hole. A value of zero makes CalcFillRect divide by zero.
        /// </summary>
        public float AspectRatio = 1f;

        public Fading Fading
        {
            get { return _Fading; }
        }

        public RectMask Mask
        {
            get { return _Mask; }
        }

        protected virtual void Awake()
        {
            _FillRect = new Rect();
            _Fading = GetComponent<Fading>();
            _Mask = GetComponent<RectMask>();
            // Sets the starting state to match the Fading's own start: if it does not fade in on
            // awake, the screen counts as out.
            _Out = !_Fading.FadeInOnAwake;
            _HoleScreenPosition = Utility.ScreenRect.center;
            CalcFillRect();
        }

        /// <summary>
        /// Fade in at world position
        /// </summary>
        /// <param name="worldPosition">World position</param>
        public void FadeInWorldPosition(Vector3 worldPosition)
        {
            // Without a main camera the call does nothing. The z of the projected point is dropped
            // when it becomes a Vector2.
            if (Camera.main != null)
            {
                FadeIn(Camera.main.WorldToScreenPoint(worldPosition));
            }
        }

        /// <summary>
        /// Fade out at world position
        /// </summary>
        /// <param name="worldPosition">World position</param>
        public void FadeOutWorldPosition(Vector3 worldPosition)
        {
            if (Camera.main != null)
            {
                FadeOut(Camera.main.WorldToScreenPoint(worldPosition));
            }
        }

        /// <summary>
        /// Fade in at screen position
        /// </summary>
        /// <param name="screenPosition">Screen screen position</param>
        public void FadeIn(Vector2 screenPosition)
        {
            // The point is stored before CalcFillRect because the size needed grows with the
            // point's distance from the screen centre.
            _HoleScreenPosition = screenPosition;
            CalcFillRect();
            _Fading.FadeIn(true);
            _Out = false;
            // Turns Update back on, since UpdateMask switches it off each time a fade ends.
            enabled = true;
        }

        /// <summary>
        /// Fade out at screen position
        /// </summary>
        /// <param name="screenPosition">Screen screen position</param>
        public void FadeOut(Vector2 screenPosition)
        {
            _HoleScreenPosition = screenPosition;
            CalcFillRect();
            _Fading.FadeOut(true);
            _Out = true;
            enabled = true;
        }

        private void CalcFillRect()
        {
            Rect screenRect = Utility.ScreenRect;
            // Calculate fill ratio
            Vector2 ratio = new Vector2(AspectRatio, 1f);

            // Calculate max size
            Vector2 maxSize = new Vector2(screenRect.width + Mathf.Abs(_HoleScreenPosition.x - screenRect.center.x) * 2f, Screen.height + Mathf.Abs(_HoleScreenPosition.y - screenRect.center.y) * 2f);

            // Calculate scale that fills screen
            float scale = Mathf.Max(maxSize.x / ratio.x, maxSize.y / ratio.y) * 2f;
            // Example: an 800 by 600 screen with the hole at the centre and AspectRatio 1 gives
            // maxSize (800, 600) and scale max(800, 600) x 2 = 1600, so the rect is 1600 by 1600.
            // A hole at the corner (0, 0) gives maxSize (1600, 1200) and scale 3200.
            _FillRect.width = scale * ratio.x;
            _FillRect.height = scale * ratio.y;
            _FillRect.x = (maxSize.x - _FillRect.width) / 2f;
            _FillRect.y = (maxSize.y - _FillRect.height) / 2f;
        }

        private void UpdateMask()
        {
            // While paused the mask is frozen and the component stays enabled, so it carries on
            // once unpaused.
            if (Global.IsGamePaused)
            {
                return;
            }

            if (_Fading.IsFading)
            {
                // Calculate current size
                float scale = 1 - _Fading.Alpha;
                // Alpha 0 keeps the full fill size and alpha 1 gives a zero-sized hole. At alpha
                // 0.25, a 1600-wide rect becomes 1200 wide.
                Vector2 currentSize = new Vector2(_FillRect.width * scale, _FillRect.height * scale);

                // Calculate mask to position based on reverse fading alpha
                Rect maskRect = new Rect();
                maskRect.x = _HoleScreenPosition.x - currentSize.x * .5f;
                maskRect.y = _HoleScreenPosition.y - currentSize.y * .5f;
                maskRect.width = currentSize.x;
                maskRect.height = currentSize.y;

                // Mask rect mask
                _Mask.Mask(maskRect);
            }
            else
            {
                // An empty rect keeps the hole shut after fading out, while Unmask drops the mask
                // after fading in.
                if (_Out)
                {
                    _Mask.Mask(new Rect(0f, 0f, 0f, 0f));
                }
                else
                {
                    _Mask.Unmask();
                }

                // Disable updating
                enabled = false;
            }
        }

        protected virtual void Update()
        {
            UpdateMask();
        }
    }
}
