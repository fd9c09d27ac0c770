using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// On-screen button: down while a touch lies inside Position and outside every Excludes rect.
    /// </summary>
    public class JoyButton : JoyElement
    {
        /// <summary>
        /// A touch is on the button
        /// </summary>
        public bool IsDown { get; private set; }
        /// <summary>
        /// The button went down this frame
        /// </summary>
        public bool IsPressed { get; private set; }

        protected override void Update()
        {
            base.Update();
            bool down = false;
            for (int i = 0; i < Input.touchCount && !down; i++)
                down = Hits(this, Input.GetTouch(i).position);
            IsPressed = down && !IsDown;
            IsDown = down;
        }

        private void OnDisable()
        {
            IsDown = false;
            IsPressed = false;
        }

        /// <summary>
        /// Whether a touch (screen pixels, origin bottom-left) lies inside the element's Position
        /// and outside its Excludes (both with origin top-left).
        /// </summary>
        internal static bool Hits(JoyElement element, Vector2 touch)
        {
            var p = new Vector2(touch.x, Screen.height - touch.y);
            if (!Inside(element.Position, p)) return false;
            if (element.Excludes != null)
            {
                foreach (var r in element.Excludes)
                {
                    if (Inside(r, p)) return false;
                }
            }
            return true;
        }

        private static bool Inside(Rect r, Vector2 p)
        {
            return p.x >= r.xMin && p.x < r.xMax && p.y >= r.yMin && p.y < r.yMax;
        }
    }
}
