namespace Skill.Framework.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Sets the Text to the localized text of Key (and the selected language's font) whenever the
    /// language changes.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        /// <summary>
        /// Key of the text in the dictionary
        /// </summary>
        public string Key;
        /// <summary>
        /// Index of the dictionary the key is in
        /// </summary>
        public int DictionaryIndex;
        /// <summary>
        /// Index of the selected language's font; negative keeps the Text's font
        /// </summary>
        public int FontIndex;

        private Text _Text;
        private bool _Started;

        private void Awake()
        {
            _Text = GetComponent<Text>();
        }

        private void Start()
        {
            // The first refresh waits for Start, when Localization has selected its language.
            _Started = true;
            UpdateText();
        }

        private void OnEnable()
        {
            if (_Started)
                UpdateText();
        }

        /// <summary>
        /// Set the text and font for the selected language.
        /// </summary>
        public void UpdateText()
        {
            if (_Text == null || !Localization.HasInstance || string.IsNullOrEmpty(Key)) return;
            _Text.text = Localization.GetText(Key, DictionaryIndex);
            if (FontIndex >= 0)
            {
                Font font = Localization.GetFont(FontIndex);
                if (font != null)
                    _Text.font = font;
            }
        }

        /// <summary>
        /// Refresh every active LocalizedText.
        /// </summary>
        public static void UpdateAll()
        {
            foreach (LocalizedText t in FindObjectsOfType<LocalizedText>())
            {
                if (t.isActiveAndEnabled)
                    t.UpdateText();
            }
        }
    }
}
