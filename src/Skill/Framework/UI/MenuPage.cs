using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// A page of a MenuManager. The manager shows and hides it through its page stack; a hidden
    /// page is deactivated.
    /// </summary>
    public class MenuPage : MonoBehaviour
    {
        private MenuManager _Menu;
        private CanvasGroup _Group;

        /// <summary>
        /// The manager that shows this page: the one that last showed it, else the first one among
        /// the parents.
        /// </summary>
        public MenuManager Menu
        {
            get
            {
                if (_Menu == null)
                {
                    _Menu = GetComponentInParent<MenuManager>();
                }
                return _Menu;
            }
            set { _Menu = value; }
        }

        /// <summary>
        /// CanvasGroup of this page (null when it has none)
        /// </summary>
        public CanvasGroup Group
        {
            get
            {
                if (_Group == null)
                {
                    _Group = GetComponent<CanvasGroup>();
                }
                return _Group;
            }
        }

        /// <summary>
        /// True between Show and Hide
        /// </summary>
        public bool IsVisible { get; private set; }

        protected virtual void Awake() { }
        protected virtual void Start() { }
        protected virtual void OnEnable() { }
        protected virtual void Update() { }

        /// <summary>
        /// Called by the manager when the page comes on top.
        /// </summary>
        /// <param name="wasInStack">The page was already in the stack, under a page that has gone back</param>
        public virtual void Show(bool wasInStack)
        {
            gameObject.SetActive(true);
            IsVisible = true;
        }

        /// <summary>
        /// Called by the manager when the page leaves the top.
        /// </summary>
        /// <param name="isInStack">The page stays in the stack, under a page shown over it</param>
        public virtual void Hide(bool isInStack)
        {
            IsVisible = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Whether the manager may take this page off the stack
        /// </summary>
        public virtual bool AllowBack()
        {
            return true;
        }

        /// <summary>
        /// Go back from this page, if it is on top of its manager's stack
        /// </summary>
        public void Back()
        {
            if (Menu != null)
            {
                Menu.Back(this);
            }
        }
    }
}
