/*
 * Keeps the screen-space rectangle in Position in step with a RectTransform. Update recomputes it
 * whenever the transform reports a change, and OnValidate recomputes it whenever the inspector
 * values are validated. UpdatePosition converts the transform through the parent Canvas.
 */
using UnityEngine;

namespace Skill.Framework.IO
{
    [ExecuteInEditMode]
    public abstract class JoyElement : DynamicBehaviour
    {
        public RectTransform Transform;
        public Rect Position = new Rect( 400f, 400f, 40f, 40f );
        public float MinSize = 16f;
        public float MinRelativeSize = 0.1f;
        public bool Visualize = true;

        private Canvas _Canvas;

        public Rect[] Excludes { get; set; }

        private void OnValidate()
        {
            UpdatePosition();
        }

        protected override void Update()
        {
            if (Transform != null && Transform.hasChanged)
                UpdatePosition();
            base.Update();
        }

        public void UpdatePosition()
        {
            if (Transform != null)
            {
                if (_Canvas == null)
                    _Canvas = GetComponentInParent<Canvas>();
                if (_Canvas != null)
                {
                    Position = MathHelper.GetScreenRect( Transform, _Canvas );
                    // Mirrors the rect vertically within the screen, e.g. y=100, height=40 on a
                    // 1080-pixel screen gives 940.
                    Position.y = Screen.height - Position.y - Position.height;
                    // Clearing the flag stops Update from recomputing until the transform changes
                    // again.
                    Transform.hasChanged = false;
                }
            }
        }
    }
}
