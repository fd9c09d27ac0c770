using System;
using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// Picks one of Options with previous/next buttons and shows it in Label.
    /// </summary>
    public class OptionBox : MonoBehaviour
    {
        public string[] Options;
        /// <summary>
        /// Shows the selected option (optional)
        /// </summary>
        public UnityEngine.UI.Text Label;

        private int _SelectedIndex;

        /// <summary>
        /// Raised when the user or code changes the selected index
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Index of the selected option; a value out of Options wraps around.
        /// </summary>
        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set { Select(value, true); }
        }

        /// <summary>
        /// The selected option (null when there are no options)
        /// </summary>
        public string SelectedOption
        {
            get { return (Options != null && Options.Length > 0) ? Options[_SelectedIndex] : null; }
        }

        /// <summary>
        /// Select the next option (button)
        /// </summary>
        public void Next()
        {
            SelectedIndex = _SelectedIndex + 1;
        }

        /// <summary>
        /// Select the previous option (button)
        /// </summary>
        public void Previous()
        {
            SelectedIndex = _SelectedIndex - 1;
        }

        /// <summary>
        /// Select an option; notify raises the change (OnSelectedIndexChanged) if the index changes.
        /// </summary>
        protected void Select(int index, bool notify)
        {
            int count = Options != null ? Options.Length : 0;
            index = count > 0 ? ((index % count) + count) % count : 0;
            bool changed = index != _SelectedIndex;
            _SelectedIndex = index;
            UpdateLabel();
            if (changed && notify)
            {
                OnSelectedIndexChanged();
            }
        }

        /// <summary>
        /// Select the given option without raising the change (to show the current value);
        /// an option not in Options changes nothing.
        /// </summary>
        protected void Select(string option)
        {
            int index = Options != null ? Array.IndexOf(Options, option) : -1;
            if (index >= 0)
            {
                Select(index, false);
            }
        }

        protected virtual void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        protected virtual void OnEnable()
        {
            Select(_SelectedIndex, false);
        }

        private void UpdateLabel()
        {
            if (Label != null)
            {
                Label.text = SelectedOption != null ? SelectedOption : string.Empty;
            }
        }
    }
}
