namespace Skill.Framework.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Sets the Text's alignment to the one given for the selected language, or back to its own
    /// alignment for a language with no entry.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizedTextAlignment : MonoBehaviour
    {
        [Serializable]
        public class AlignmentData
        {
            public Localization.Language Language;
            public TextAnchor Alignment;
        }

        public AlignmentData[] Alignments;

        private Text _Text;
        /// <summary>
        /// Taken in Awake, before any localized change, so a language without an entry restores the
        /// original alignment.
        /// </summary>
        private TextAnchor _DefaultAlignment;
        private bool _Started;

        private void Awake()
        {
            _Text = GetComponent<Text>();
            if (_Text != null)
                _DefaultAlignment = _Text.alignment;
        }

        private void Start()
        {
            _Started = true;
            // Same start-up order as LocalizedMaterial: the first update waits for Start.
            UpdateAlignment();
        }

        private void OnEnable()
        {
            if (_Started)
                UpdateAlignment();
        }

        public void UpdateAlignment()
        {
            // Without a Text component or a Localization instance, nothing changes.
            if (_Text == null || !Localization.HasInstance) return;
            Localization.Language language = Localization.SelectedLanguage;
            // Used when Alignments is null or has no entry for the language.
            TextAnchor alignment = _DefaultAlignment;
            if (Alignments != null)
            {
                for (int i = 0; i < Alignments.Length; i++)
                {
                    // The first entry for the language wins.
                    if (Alignments[i].Language == language)
                    {
                        alignment = Alignments[i].Alignment;
                        break;
                    }
                }
            }
            _Text.alignment = alignment;
        }

        public static void UpdateAll()
        {
            foreach (LocalizedTextAlignment l in FindObjectsOfType<LocalizedTextAlignment>())
            {
                if (l.isActiveAndEnabled)
                    l.UpdateAlignment();
            }
        }
    }
}
