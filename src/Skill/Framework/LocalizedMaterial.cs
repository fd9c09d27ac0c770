/*
 * Sets the Renderer's material to the entry whose language matches Localization's selected
 * language, first in Start and again on each later enable. Awake fetches the Renderer before Start
 * or OnEnable need it. UpdateAll reapplies the choice to every active and enabled instance.
 */
using System;
using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Sets the Renderer's material to the one given for the selected language.
    /// </summary>
    [RequireComponent(typeof(Renderer))]
    public class LocalizedMaterial : MonoBehaviour
    {
        [Serializable]
        public class MaterialData
        {
            public Localization.Language Language;
            public Material Material;
        }

        public MaterialData[] Materials;

        private Renderer _Renderer;
        /// <summary>
        /// OnEnable runs before Start when the object first activates; this flag leaves that first
        /// update to Start so it happens once.
        /// </summary>
        private bool _Started;

        private void Awake()
        {
            _Renderer = GetComponent<Renderer>();
        }

        private void Start()
        {
            _Started = true;
            UpdateMaterial();
        }

        private void OnEnable()
        {
            if (_Started)
                UpdateMaterial();
        }

        /// <summary>
        /// Set the material of the selected language; a language with no entry keeps the material.
        /// </summary>
        public void UpdateMaterial()
        {
            if (_Renderer == null || Materials == null || !Localization.HasInstance) return;
            Localization.Language language = Localization.SelectedLanguage;
            for (int i = 0; i < Materials.Length; i++)
            {
                // The first matching entry wins; later duplicates for the same language are
                // ignored.
                if (Materials[i].Language == language)
                {
                    _Renderer.material = Materials[i].Material;
                    break;
                }
            }
        }

        public static void UpdateAll()
        {
            foreach (LocalizedMaterial l in FindObjectsOfType<LocalizedMaterial>())
            {
                // Disabled components are skipped here; their OnEnable updates them when they are
                // enabled again.
                if (l.isActiveAndEnabled)
                    l.UpdateMaterial();
            }
        }
    }
}
