/*
 * Sets a HorizontalLayoutGroup's child alignment from the selected localization language. The
 * alignment is looked up in a per-language table, and the group's alignment at Start is used when
 * no entry matches. The work is skipped while the language equals the one last applied, unless
 * forced. Start forces it once, OnEnable rechecks afterwards, and UpdateAll rechecks every active
 * and enabled instance.
 */
namespace Skill.Framework.UI
{
    using UnityEngine;
    using UnityEngine.UI;
    using System;

    [RequireComponent(typeof(HorizontalLayoutGroup))]
    public class LocalizedHorizontalLayoutGroup : MonoBehaviour
    {
        [Serializable]
        public class AlignmentData
        {
            public Localization.Language Language;
            public TextAnchor Anchor;
        }

        public AlignmentData[] Alignmens;

        private HorizontalLayoutGroup _HorizontalLayoutGroup;
        private Localization.Language _Language;
        /// <summary>
        /// Guards OnEnable, which Unity calls before Start on first activation, when the group and
        /// its default alignment have not been captured yet.
        /// </summary>
        private bool _Initialized;
        private TextAnchor _DefaultAlignmen;

        private void Start()
        {
            _HorizontalLayoutGroup = GetComponent<HorizontalLayoutGroup>();
            if (_HorizontalLayoutGroup != null)
            {
                // Captured once at Start, so it remains the fallback even after language entries
                // have changed the alignment.
                _DefaultAlignmen = _HorizontalLayoutGroup.childAlignment;
            }
            _Initialized = true;
            UpdateAlignment(true);
        }

        private void OnEnable()
        {
            if (_Initialized)
            {
                UpdateAlignment();
            }
        }

        /// <summary>
        /// Updates the alignment on the horizontal layout group
        /// </summary>
        public void UpdateAlignment(bool force = false)
        {
            // With no Localization instance nothing changes and _Language is not updated, so a
            // later call still applies the alignment.
            if (Localization.HasInstance && _HorizontalLayoutGroup != null)
            {
                // _Language starts at the enum's default, so without force the first call would be
                // skipped whenever the selected language equals that default. Start passes true to
                // avoid this.
                if (_Language != Localization.SelectedLanguage || force)
                {
                    _Language = Localization.SelectedLanguage;
                    AlignmentData alignment = null;
                    // If a language is listed twice, the first entry wins.
                    for (int i = 0; i < Alignmens.Length; i++)
                    {
                        if (Alignmens[i].Language == _Language)
                        {
                            alignment = Alignmens[i];
                            break;
                        }
                    }

                    if (alignment != null)
                    {
                        _HorizontalLayoutGroup.childAlignment = alignment.Anchor;
                    }
                    else
                    {
                        _HorizontalLayoutGroup.childAlignment = _DefaultAlignmen;
                    }
                }
            }
        }

        public static void UpdateAll()
        {
            LocalizedHorizontalLayoutGroup[] groups = FindObjectsOfType<LocalizedHorizontalLayoutGroup>();
            if (groups != null)
            {
                for (int i = 0; i < groups.Length; i++)
                {
                    // Skips instances that are inactive or disabled. Their OnEnable catches them
                    // up when they are enabled again.
                    if (groups[i].isActiveAndEnabled)
                    {
                        groups[i].UpdateAlignment();
                    }
                }
            }
        }
    }
}
