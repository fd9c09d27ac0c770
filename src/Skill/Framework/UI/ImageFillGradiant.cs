/*
 * Tints an Image by its fill amount and runs in the editor as well. The Gradient is evaluated only
 * on frames where fillAmount has changed.
 */
namespace Skill.Framework.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    [ExecuteInEditMode]
    [RequireComponent(typeof(Image))]
    public class ImageFillGradiant : MonoBehaviour
    {
        public Gradient Gradient;

        private float _Fill;
        private Image _Image;

        private void Awake()
        {
            // -1 lies outside the fill range, so the first Update always sets the color.
            _Fill = -1f;
            _Image = GetComponent<Image>();
        }

        private void Update()
        {
            if (_Image != null && _Fill != _Image.fillAmount)
            {
                _Fill = _Image.fillAmount;
                _Image.color = Gradient.Evaluate(_Fill);
            }
        }
    }
}
