namespace Skill.Framework.UI
{
    using UnityEngine;

    /// <summary>
    /// Delays the base Show by InDelay and the base Hide by OutDelay, as InOutDialog does for a
    /// dialog. The page is active during both delays, so it can animate in and out.
    /// </summary>
    public class InOutPage : MenuPage
    {
        private TimeWatch _InTW;
        private TimeWatch _OutTW;
        private bool _WasInStack;
        private bool _IsInStack;

        public bool RealTime = true;
        public float InDelay = 1f;
        public float OutDelay = 1f;

        /// <summary>
        /// Activate now, show after InDelay
        /// </summary>
        public override void Show(bool wasInStack)
        {
            _WasInStack = wasInStack;
            _OutTW.End(); // a page shown again before its hide delay ends stays shown
            gameObject.SetActive(true);
            _InTW.Begin(InDelay, RealTime);
        }

        /// <summary>
        /// Hide after OutDelay
        /// </summary>
        public override void Hide(bool isInStack)
        {
            _IsInStack = isInStack;
            _OutTW.Begin(OutDelay, RealTime);
        }

        protected override void Update()
        {
            base.Update();

            if (_InTW.IsEnabledAndOver)
            {
                _InTW.End();
                base.Show(_WasInStack);
            }

            if (_OutTW.IsEnabledAndOver)
            {
                _OutTW.End();
                base.Hide(_IsInStack);
            }
        }
    }
}
