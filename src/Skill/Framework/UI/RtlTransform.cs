namespace Skill.Framework.UI
{
    using UnityEngine;

    /// <summary>
    /// Mirrors a RectTransform horizontally inside its parent while the layout is right to left
    /// (the selected language is, or IsRightToLeft is set).
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class RtlTransform : MonoBehaviour
    {
        private RectTransform _RectTransform;
        private bool _IsMirrored;
        private bool _Started;

        private void Awake()
        {
            _RectTransform = GetComponent<RectTransform>();
        }

        private void Start()
        {
            _Started = true;
            UpdateTransform();
        }

        private void OnEnable()
        {
            if (_Started)
                UpdateTransform();
        }

        /// <summary>
        /// Mirror (true) or restore (false) the transform.
        /// </summary>
        public bool IsRightToLeft
        {
            set
            {
                if (_RectTransform == null || value == _IsMirrored) return;
                _IsMirrored = value;
                // Mirror anchors, pivot and offsets about the parent's vertical center line.
                Vector2 anchorMin = _RectTransform.anchorMin, anchorMax = _RectTransform.anchorMax;
                Vector2 offsetMin = _RectTransform.offsetMin, offsetMax = _RectTransform.offsetMax;
                Vector2 pivot = _RectTransform.pivot;
                _RectTransform.anchorMin = new Vector2(1 - anchorMax.x, anchorMin.y);
                _RectTransform.anchorMax = new Vector2(1 - anchorMin.x, anchorMax.y);
                _RectTransform.pivot = new Vector2(1 - pivot.x, pivot.y);
                _RectTransform.offsetMin = new Vector2(-offsetMax.x, offsetMin.y);
                _RectTransform.offsetMax = new Vector2(-offsetMin.x, offsetMax.y);
            }
        }

        /// <summary>
        /// Follow the selected language.
        /// </summary>
        public void UpdateTransform()
        {
            if (Localization.HasInstance)
                IsRightToLeft = Localization.IsRightToLeft;
        }

        public static void UpdateAll()
        {
            foreach (RtlTransform t in FindObjectsOfType<RtlTransform>())
            {
                if (t.isActiveAndEnabled)
                    t.UpdateTransform();
            }
        }
    }
}
