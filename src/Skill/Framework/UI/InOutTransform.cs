/*
 * Moves a RectTransform between two stored layouts, the in data and the out data, by blending
 * pivot, offsets and anchors with the Fading alpha. Out drives the alpha toward one and In toward
 * zero. While the fade runs, each Update reapplies the blend, plus one extra frame after the fade
 * stops so the final alpha is written.
 */
namespace Skill.Framework.UI
{
    using UnityEngine;

    [RequireComponent(typeof(Fading))]
    [RequireComponent(typeof(RectTransform))]
    public class InOutTransform : DynamicBehaviour
    {
        // Gets And Sets By View Editor
        [HideInInspector]
        public TransformData _InData;
        [HideInInspector]
        public TransformData _OutData;
        [HideInInspector]
        public bool _EditorSavedDefault;

        private Fading _Fading;
        private RectTransform _Transform;
        /// <summary>
        /// Set while fading so that the first frame after the fade stops still writes the layout at
        /// the final alpha.
        /// </summary>
        private bool _AdditionalUpdate;

        protected override void GetReferences()
        {
            base.GetReferences();
            _Transform = GetComponent<RectTransform>();
            _Fading = GetComponent<Fading>();
        }

        protected override void Update()
        {
            base.Update();

            if (_Fading.IsFading)
            {
                UpdateTransform();
                _AdditionalUpdate = true;
            }
            else if(_AdditionalUpdate)
            {
                UpdateTransform();
                _AdditionalUpdate = false;
            }
        }

        private void UpdateTransform()
        {
            // Fetches the transform again if it is still null when the blend is first needed.
            if (_Transform == null)
            {
                _Transform = GetComponent<RectTransform>();
            }

            if (_Transform != null)
            {
                // Alpha 0 gives the in layout and alpha 1 the out layout. At 0.5 each value is the
                // midpoint, so offsetMin (0, 0) to (100, 0) gives (50, 0). Vector2.Lerp clamps
                // alpha to 0..1.
                _Transform.pivot = Vector2.Lerp(_InData.Pivot, _OutData.Pivot,_Fading.Alpha);
                _Transform.offsetMin = Vector2.Lerp(_InData.OffsetMin, _OutData.OffsetMin, _Fading.Alpha);
                _Transform.offsetMax = Vector2.Lerp(_InData.OffsetMax, _OutData.OffsetMax, _Fading.Alpha);
                _Transform.anchorMin = Vector2.Lerp(_InData.AnchorMin, _OutData.AnchorMin, _Fading.Alpha);
                _Transform.anchorMax = Vector2.Lerp(_InData.AnchorMax, _OutData.AnchorMax, _Fading.Alpha);
            }
        }

        /// <summary>
        /// Rect over fading to out (no fade in)
        /// </summary>
        public void Out()
        {
            _Fading.FadeToOne(false);
        }

        /// <summary>
        /// Rect over fading to in (no fade in)
        /// </summary>
        public void In()
        {
            _Fading.FadeToZero(false);
        }
    }
}
