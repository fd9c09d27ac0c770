/*
 * Sets this object's Image sprite from Sprites according to the selected language. Awake caches
 * the Image, Start does the first refresh, and later refreshes come on each enable or from
 * UpdateAll, which refreshes every active instance. _Started keeps OnEnable, which runs before
 * Start on the first enable, from refreshing too early.
 */
namespace Skill.Framework.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Sets the Image's sprite to the one given for the selected language.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class LocalizedImage : MonoBehaviour
    {
        [Serializable]
        public class SpriteData
        {
            public Localization.Language Language;
            public Sprite Sprite;
        }

        public SpriteData[] Sprites;

        private Image _Image;
        private bool _Started;

        private void Awake()
        {
            _Image = GetComponent<Image>();
        }

        private void Start()
        {
            _Started = true;
            UpdateImage();
        }

        private void OnEnable()
        {
            if (_Started)
                UpdateImage();
        }

        /// <summary>
        /// Set the sprite of the selected language; a language with no entry keeps the sprite.
        /// </summary>
        public void UpdateImage()
        {
            if (_Image == null || Sprites == null || !Localization.HasInstance) return;
            Localization.Language language = Localization.SelectedLanguage;
            for (int i = 0; i < Sprites.Length; i++)
            {
                // The first entry for the language wins; the break skips any later duplicates.
                if (Sprites[i].Language == language)
                {
                    _Image.sprite = Sprites[i].Sprite;
                    break;
                }
            }
        }

        public static void UpdateAll()
        {
            // Inactive or disabled instances are skipped here; they refresh on their next OnEnable
            // instead.
            foreach (LocalizedImage l in FindObjectsOfType<LocalizedImage>())
            {
                if (l.isActiveAndEnabled)
                    l.UpdateImage();
            }
        }
    }
}
