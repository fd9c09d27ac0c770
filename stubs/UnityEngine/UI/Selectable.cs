// Stand-in for the Unity engine: Selectable, Button and ColorBlock. A test clicks a button with onClick.Invoke(). No rendering and no physics.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public partial struct ColorBlock
    {
        [SerializeField] private Color _NormalColor;
        [SerializeField] private Color _HighlightedColor;
        [SerializeField] private Color _PressedColor;
        [SerializeField] private Color _DisabledColor;
        [SerializeField] private float _ColorMultiplier;
        [SerializeField] private float _FadeDuration;

        public Color normalColor { get { return _NormalColor; } set { _NormalColor = value; } }
        public Color highlightedColor { get { return _HighlightedColor; } set { _HighlightedColor = value; } }
        public Color pressedColor { get { return _PressedColor; } set { _PressedColor = value; } }
        public Color disabledColor { get { return _DisabledColor; } set { _DisabledColor = value; } }
        public float colorMultiplier { get { return _ColorMultiplier; } set { _ColorMultiplier = value; } }
        public float fadeDuration { get { return _FadeDuration; } set { _FadeDuration = value; } }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    _NormalColor = Color.white,
                    _HighlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
                    _PressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f),
                    _DisabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f),
                    _ColorMultiplier = 1f,
                    _FadeDuration = 0.1f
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
