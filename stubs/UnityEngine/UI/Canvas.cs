// Stand-in for the Unity engine: Canvas, CanvasGroup, RectOffset and TextAnchor as plain data. No rendering and no physics.
using System;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }

        public Camera worldCamera { get; set; }

        public int sortingOrder { get; set; }
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;
    }

    [Serializable]
    public partial class RectOffset
    {
        [SerializeField] private int _Left;
        [SerializeField] private int _Right;
        [SerializeField] private int _Top;
        [SerializeField] private int _Bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            _Left = left;
            _Right = right;
            _Top = top;
            _Bottom = bottom;
        }

        public int left { get { return _Left; } set { _Left = value; } }
        public int right { get { return _Right; } set { _Right = value; } }
        public int top { get { return _Top; } set { _Top = value; } }
        public int bottom { get { return _Bottom; } set { _Bottom = value; } }
        public int horizontal { get { return _Left + _Right; } }
        public int vertical { get { return _Top + _Bottom; } }
    }
}
