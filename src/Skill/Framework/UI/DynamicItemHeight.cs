/*
 * Sets the target RectTransform's height from the current screen size. It recomputes only when
 * _ScreenSizeChange reports a change or one of the three public factors differs from the copy
 * cached at the last update.
 */
using UnityEngine;

namespace Skill.Framework.UI
{
    public class DynamicItemHeight : MonoBehaviour
    {
        public RectTransform Target;
        private float _PreScreenWidthFactor = 0;
        private float _PreScreenHeightFactor = 0;
        private float _PreScreenFactor = 0;
        public float ScreenFactor = 0.2f;
        public float ScreenWidthFactor = 1.0f;
        public float ScreenHeightFactor = 1.0f;
        private ScreenSizeChange _ScreenSizeChange;

        void Awake()
        {
            if (Target == null)
            {
                throw new MissingComponentException("DynamicHeight needs a RectTransform as target");
            }
        }

        void Update()
        {
            if (Target != null)
            {
                if (_ScreenSizeChange.IsChanged || _PreScreenFactor != ScreenFactor || _PreScreenWidthFactor != ScreenWidthFactor || _PreScreenHeightFactor != ScreenHeightFactor)
                {
                    _PreScreenFactor = ScreenFactor;
                    _PreScreenWidthFactor = ScreenWidthFactor;
                    _PreScreenHeightFactor = ScreenHeightFactor;
                    // Example: at 1920x1080 with both axis factors at 1, this gives (1920 + 1080)
                    // * 0.1 = 300, and ScreenFactor 0.2 makes the height 60.
                    float height = (Screen.width * ScreenWidthFactor + Screen.height * ScreenHeightFactor) * 0.1f;
                    // Only the y component is replaced, so the width part of sizeDelta is kept.
                    var size = Target.sizeDelta;
                    size.y = height * ScreenFactor;
                    Target.sizeDelta = size;
                }
            }
        }
    }
}
