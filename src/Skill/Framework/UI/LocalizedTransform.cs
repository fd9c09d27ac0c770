namespace Skill.Framework.UI
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Sets the local position and scale of the transform to those given for the selected
    /// language, or back to its own for a language with no entry.
    /// </summary>
    public class LocalizedTransform : MonoBehaviour
    {
        [Serializable]
        public class TransformData
        {
            public Localization.Language Language;
            public Vector3 LocalPosition;
            /// <summary>
            /// Defaults to one so a new entry keeps the object visible. LocalPosition defaults to
            /// zero.
            /// </summary>
            public Vector3 LocalScale = Vector3.one;
        }

        public TransformData[] Transforms;

        private Vector3 _DefaultPosition;
        private Vector3 _DefaultScale;
        private bool _Started;

        private void Awake()
        {
            // Recorded before any update, so a language without an entry restores the scene's own
            // position and scale.
            _DefaultPosition = transform.localPosition;
            _DefaultScale = transform.localScale;
        }

        private void Start()
        {
            _Started = true;
            UpdateTransform();
        }

        private void OnEnable()
        {
            // Skipped before Start. The first update runs in Start.
            if (_Started)
                UpdateTransform();
        }

        public void UpdateTransform()
        {
            // With no Localization instance, the transform stays as it is.
            if (!Localization.HasInstance) return;
            Localization.Language language = Localization.SelectedLanguage;
            Vector3 position = _DefaultPosition;
            Vector3 scale = _DefaultScale;
            if (Transforms != null)
            {
                for (int i = 0; i < Transforms.Length; i++)
                {
                    // The first entry for the language wins.
                    if (Transforms[i].Language == language)
                    {
                        position = Transforms[i].LocalPosition;
                        scale = Transforms[i].LocalScale;
                        break;
                    }
                }
            }
            transform.localPosition = position;
            transform.localScale = scale;
        }

        public static void UpdateAll()
        {
            foreach (LocalizedTransform l in FindObjectsOfType<LocalizedTransform>())
            {
                if (l.isActiveAndEnabled)
                    l.UpdateTransform();
            }
        }
    }
}
