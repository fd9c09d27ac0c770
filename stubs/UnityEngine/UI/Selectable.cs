// Stand-in for the Unity engine: Selectable, Button and ColorBlock. A test clicks a button with onClick.Invoke(). No rendering and no physics.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public partial struct ColorBlock
    {
        /// <summary>
        /// Stores state only, and this ColorBlock keeps just normal and disabled colors, while
        /// Unity's also has highlighted, pressed and selected ones.
        /// </summary>
        [SerializeField] private Color _NormalColor;
        [SerializeField] private Color _DisabledColor;

        public Color normalColor { get { return _NormalColor; } set { _NormalColor = value; } }
        public Color disabledColor { get { return _DisabledColor; } set { _DisabledColor = value; } }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    _NormalColor = Color.white,
                    _DisabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f)
                };
            }
        }
    }

    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
    }

    public partial class Button : Selectable
    {
        [Serializable]
        public partial class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent _OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _OnClick; } set { _OnClick = value; } }
    }
}
