using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// Virtual thumbstick: a touch that begins inside Position starts it there, and the axes follow
    /// that finger's offset from its start (full at Radius, a fraction of the screen height) until
    /// the finger lifts.
    /// </summary>
    public class JoyStick : JoyElement
    {
        /// <summary>
        /// Offset of full deflection, as a fraction of the screen height
        /// </summary>
        public float Radius = 0.1f;
        /// <summary>
        /// Axis values smaller than this round to 0
        /// </summary>
        public float DeadZone = 0.2f;

        private int _FingerId = -1;

        public bool IsDetecting { get { return _FingerId >= 0; } }
        /// <summary>
        /// Where the finger began (screen pixels)
        /// </summary>
        public Vector2 StartPosition { get; private set; }
        public float HorizontalAxis { get; private set; }
        public float VerticalAxis { get; private set; }
        /// <summary>
        /// -1, 0 or 1
        /// </summary>
        public float RoundedHorizontalAxis { get { return Round(HorizontalAxis); } }
        /// <summary>
        /// -1, 0 or 1
        /// </summary>
        public float RoundedVerticalAxis { get { return Round(VerticalAxis); } }

        protected override void Update()
        {
            base.Update();
            bool found = false;
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (IsDetecting)
                {
                    if (touch.fingerId != _FingerId) continue;
                    found = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
                    if (found) SetAxes(touch.position);
                    break;
                }
                if (touch.phase == TouchPhase.Began && JoyButton.Hits(this, touch.position))
                {
                    _FingerId = touch.fingerId;
                    StartPosition = touch.position;
                    SetAxes(touch.position);
                    found = true;
                    break;
                }
            }
            if (!found) Release();
        }

        private void OnDisable()
        {
            Release();
        }

        private void Release()
        {
            _FingerId = -1;
            HorizontalAxis = 0;
            VerticalAxis = 0;
        }

        private void SetAxes(Vector2 position)
        {
            Vector2 axes = (position - StartPosition) / (Radius * Screen.height);
            float length = Mathf.Sqrt(axes.x * axes.x + axes.y * axes.y);
            if (length > 1)
                axes = axes / length;
            HorizontalAxis = axes.x;
            VerticalAxis = axes.y;
        }

        private float Round(float axis)
        {
            return Mathf.Abs(axis) < DeadZone ? 0 : Mathf.Sign(axis);
        }
    }
}
