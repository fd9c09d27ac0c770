using System.Collections.Generic;
using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// Shows pages through a stack. A page shown with ShowPage hides the one under it and shows it
    /// again when it goes back; a dialog shown with ShowDialog covers the top without hiding it.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        private struct StackItem
        {
            public MenuPage Page;
            public bool IsDialog;
        }

        private List<StackItem> _Stack = new List<StackItem>();

        /// <summary>
        /// When true, Back never takes the last page off the stack
        /// </summary>
        public bool NeverEmpty { get; set; }

        /// <summary>
        /// Number of pages and dialogs in the stack
        /// </summary>
        public int PageStackCount { get { return _Stack.Count; } }

        /// <summary>
        /// True while the stack holds a page or a dialog
        /// </summary>
        public bool IsVisible { get { return _Stack.Count > 0; } }

        /// <summary>
        /// Topmost page that is not shown as a dialog (null when none)
        /// </summary>
        public MenuPage TopPage
        {
            get
            {
                for (int i = _Stack.Count - 1; i >= 0; i--)
                {
                    if (!_Stack[i].IsDialog) return _Stack[i].Page;
                }
                return null;
            }
        }

        /// <summary>
        /// The dialog on top of the stack (null when the top is a page)
        /// </summary>
        public Dialog TopDialog
        {
            get
            {
                if (_Stack.Count > 0 && _Stack[_Stack.Count - 1].IsDialog)
                {
                    return _Stack[_Stack.Count - 1].Page as Dialog;
                }
                return null;
            }
        }

        protected virtual void Awake()
        {
            foreach (var page in GetComponentsInChildren<MenuPage>(true))
            {
                page.Menu = this;
            }
        }

        protected virtual void Start() { }
        protected virtual void Update() { }
        protected virtual void OnDestroy() { }

        /// <summary>
        /// Called at the end of the Back that empties the stack
        /// </summary>
        protected virtual void OnExit() { }

        /// <summary>
        /// Whether the page is in the stack (as a page or a dialog)
        /// </summary>
        public bool IsInStack(MenuPage page)
        {
            for (int i = 0; i < _Stack.Count; i++)
            {
                if (_Stack[i].Page == page) return true;
            }
            return false;
        }

        /// <summary>
        /// Hide the top and show the page over it. A page already in the stack is left as it is.
        /// </summary>
        public virtual void ShowPage(MenuPage page)
        {
            Push(page, false);
        }

        /// <summary>
        /// Show the dialog over the top, which stays shown. A dialog already in the stack is left
        /// as it is.
        /// </summary>
        public virtual void ShowDialog(Dialog dialog)
        {
            Push(dialog, true);
        }

        private void Push(MenuPage page, bool isDialog)
        {
            if (page == null || IsInStack(page)) return;
            if (!isDialog && _Stack.Count > 0)
            {
                _Stack[_Stack.Count - 1].Page.Hide(true);
            }
            _Stack.Add(new StackItem { Page = page, IsDialog = isDialog });
            page.Menu = this;
            page.Show(false);
        }

        /// <summary>
        /// Take the top off the stack if it allows
        /// </summary>
        public void Back()
        {
            Back(null);
        }

        /// <summary>
        /// Take the top off the stack if it allows; when page is given, only if it is the top.
        /// A page that goes back shows the one under it again.
        /// </summary>
        public virtual void Back(MenuPage page)
        {
            if (_Stack.Count == 0) return;
            StackItem top = _Stack[_Stack.Count - 1];
            if (page != null && top.Page != page) return;
            if (NeverEmpty && _Stack.Count == 1) return;
            if (top.Page != null && !top.Page.AllowBack()) return;

            _Stack.RemoveAt(_Stack.Count - 1);
            MenuPage under = (!top.IsDialog && _Stack.Count > 0) ? _Stack[_Stack.Count - 1].Page : null;
            if (top.Page != null)
            {
                top.Page.Hide(false);
            }
            // shown again only if nothing was pushed over it while the top was hiding
            if (under != null && _Stack.Count > 0 && _Stack[_Stack.Count - 1].Page == under)
            {
                under.Show(true);
            }
            if (_Stack.Count == 0)
            {
                OnExit();
            }
        }
    }
}
