/*
 * Writes another Image's fill amount into this object's Text, scaled by Multiplier and put through
 * Format. The text is rewritten only when the amount changes, and also when inspector values are
 * edited.
 */
namespace Skill.Framework.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    [ExecuteInEditMode]
    [RequireComponent(typeof(Text))]
    public class ImageFillText : MonoBehaviour
    {
        public Image Image;
        private Text _Text;
        public float Multiplier = 100f;
        public string Format = "{0}";
        public bool CastInteger = true;

        /// <summary>
        /// No fill amount equals float.MinValue, so the first Update always writes the text.
        /// </summary>
        private float _Value = float.MinValue;


        protected virtual void Awake()
        {
            _Text = GetComponent<Text>();
        }

        /// <summary>
        /// _Text is set only in Awake, so inspector edits made before Awake leave the text as it
        /// is.
        /// </summary>
        private void OnValidate()
        {
            if (_Text != null && Image != null)
            {
                _Value = Image.fillAmount;
                _Text.text = GetText();
            }
        }

        protected virtual void Update()
        {
            if (_Text != null && Image != null)
            {
                if (_Value != Image.fillAmount)
                {
                    _Value = Image.fillAmount;
                    _Text.text = GetText();
                }
            }
        }

        /// <summary>
        /// Example: a fill of 0.456 with Multiplier 100 gives 45 when CastInteger is set, because
        /// the cast truncates 45.6. Without the cast, Format receives 45.6.
        /// </summary>
        protected virtual string GetText()
        {
            if (CastInteger)
            {
                return string.Format(Format, (int)(_Value * Multiplier));
            }
            return string.Format(Format, _Value * Multiplier);
        }
    }
}
