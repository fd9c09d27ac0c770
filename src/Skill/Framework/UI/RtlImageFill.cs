namespace Skill.Framework.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Fills a horizontally filled Image from the right while the selected language is right to
    /// left, from the left otherwise.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class RtlImageFill : MonoBehaviour
    {
        private Image _Image;
        private bool _Started;

        private void Awake()
        {
            _Image = GetComponent<Image>();
        }

        private void Start()
        {
            _Started = true;
            UpdateFill();
        }

        private void OnEnable()
        {
            if (_Started)
                UpdateFill();
        }

        public void UpdateFill()
        {
            // Horizontal fill origins: 0 is left, 1 is right.
            if (_Image != null && Localization.HasInstance)
                _Image.fillOrigin = Localization.IsRightToLeft ? 1 : 0;
        }

        public static void UpdateAll()
        {
            foreach (RtlImageFill f in FindObjectsOfType<RtlImageFill>())
            {
                if (f.isActiveAndEnabled)
                    f.UpdateFill();
            }
        }
    }
}
