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
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;
    }

    [Serializable]
    public partial class RectOffset
    {
#pragma warning disable CS0649 // filled only from serialized data, as in Unity
        /// <summary>
        /// Holds only top and bottom, set just by serialized data; Unity's RectOffset also has left
        /// and right, all settable.
        /// </summary>
        [SerializeField] private int _Top;
        [SerializeField] private int _Bottom;
#pragma warning restore CS0649

        public RectOffset()
        {
        }

        public int vertical { get { return _Top + _Bottom; } }
    }
}
