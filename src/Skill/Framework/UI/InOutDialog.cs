namespace Skill.Framework.UI
{
    using UnityEngine;
    using System;

    /// <summary>
    /// Delays the base Show by InDelay and the base Hide by OutDelay. The In and Out events mark
    /// the end of the show delay and the start of the hide delay.
    /// </summary>
    public class InOutDialog : Dialog
    {
        private TimeWatch _InTW;
        private TimeWatch _OutTW;

        /// <summary>
        /// In event happens after DialogIn method is called
        /// </summary>
        public event EventHandler In;

        /// <summary>
        /// Called On In
        /// </summary>
        protected virtual void OnIn()
        {
            if (In != null)
            {
                In(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Out event happens when DialogOut method is called, 
        /// and the dialog gameobject is desabled after OutDelay
        /// </summary>
        public event EventHandler Out;

        /// <summary>
        /// Called On Out
        /// </summary>
        protected virtual void OnOut()
        {
            if (Out != null)
            {
                Out(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called before disabling dialog gameobject
        /// </summary>
        protected virtual void OutEnd()
        {
        }

        private bool _WasInStack;
        private bool _IsInStack;

        public bool RealTime = true;
        public float InDelay = 1f;
        public float OutDelay = 1f;

        /// <summary>
        /// Show DialogIn after InDelay
        /// </summary>
        public override void Show(bool wasInStack)
        {
            _WasInStack = wasInStack;
            _OutTW.End(); // a dialog shown again before its hide delay ends stays shown
            // The object is activated now so Update can tick the In timer. The base Show runs only
            // after the delay.
            gameObject.SetActive(true);
            _InTW.Begin(InDelay, RealTime);
        }
        
        /// <summary>
        /// Hide with DialogOut after OutDelay
        /// </summary>
        public override void Hide(bool isInStack)
        {
            _IsInStack = isInStack;
            _OutTW.Begin(OutDelay, RealTime);
            // Out is raised at the start of hiding, before the delay and before the base Hide.
            OnOut();
        }

        protected override void Update()
        {
            base.Update();

            // Check for in stage
            if (_InTW.IsEnabledAndOver)
            {
                _InTW.End();
                base.Show(_WasInStack);
                OnIn();
            }

            // Check for out stage
            if (_OutTW.IsEnabledAndOver)
            {
                _OutTW.End();
                // OutEnd runs before the base Hide so subclasses can act while the dialog is still
                // shown.
                OutEnd();
                base.Hide(_IsInStack);
            }
        }
    }
}
