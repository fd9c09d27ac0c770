// Stand-in for the Unity engine: layout groups, ScrollRect and mesh effects as plain data (no layout is computed). No rendering and no physics.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();

        void SetLayoutVertical();
    }

    public abstract partial class LayoutGroup : UIBehaviour
    {
        private RectOffset _Padding = new RectOffset();

        public RectOffset padding { get { return _Padding; } set { _Padding = value; } }

        public TextAnchor childAlignment { get; set; }
    }

    public abstract partial class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public partial class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public partial class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public partial class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

        public Vector2 spacing { get; set; }
    }

    public partial class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// 0 at the bottom, 1 at the top.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public abstract partial class BaseMeshEffect : UIBehaviour
    {
    }

    public partial class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public partial class Outline : Shadow
    {
    }
}
