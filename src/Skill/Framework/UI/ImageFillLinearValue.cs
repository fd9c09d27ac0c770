/*
 * Drives an Image's fillAmount through a LinearSmoothing. Setting Value only moves the target, and
 * each Update advances the smoothing by Speed and shows its current value.
 */
namespace Skill.Framework.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    [RequireComponent(typeof(Image))]
    public class ImageFillLinearValue : MonoBehaviour
    {
        private Image _Image;
        private LinearSmoothing _Value;
        public float Speed = 1f;

        public float Value
        {
            get { return _Value.Target; }
            set { _Value.Target = value; }
        }

        /// <summary>
        /// Resets the smoothing to the given value and shows it at once, without waiting for
        /// Update.
        /// </summary>
        public void Reset(float value)
        {
            _Value.Reset(value);
            _Image.fillAmount = _Value.Value;
        }

        protected virtual void Awake()
        {
            _Image = GetComponent<Image>();
            // Shows the smoothing's starting value before the first Update runs.
            _Image.fillAmount = _Value.Value;
        }

        protected virtual void Update()
        {
            _Value.Update(Speed);
            _Image.fillAmount = _Value.Value;
        }
    }
}
