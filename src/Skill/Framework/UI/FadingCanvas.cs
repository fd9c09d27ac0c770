/*
 * Copies the alpha of a Fading component onto this object's CanvasGroup every frame, so the whole
 * canvas fades with it. If no Fading is assigned, one on the same GameObject is used.
 */
using UnityEngine;

namespace Skill.Framework.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class FadingCanvas : DynamicBehaviour
    {
        public Fading Fading;

        private CanvasGroup _CanvasGroup;

        protected override void GetReferences()
        {
            base.GetReferences();
            if (Fading == null)
            {
                Fading = GetComponent<Fading>();
            }
            _CanvasGroup = GetComponent<CanvasGroup>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (Fading != null && _CanvasGroup)
            {
                // Applying the alpha on enable keeps the first visible frame from showing a stale
                // opacity.
                _CanvasGroup.alpha = Fading.Alpha;
            }
        }

        protected override void Update()
        {
            // While paused, neither the alpha copy nor the base update runs.
            if (Global.IsGamePaused) return;
            if (Fading != null && _CanvasGroup)
            {
                _CanvasGroup.alpha = Fading.Alpha;
            }

            base.Update();
        }
    }
}
