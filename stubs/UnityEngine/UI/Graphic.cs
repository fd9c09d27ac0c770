// Stand-in for the Unity engine: UIBehaviour, Graphic, Text and Image as plain data. No rendering and no physics.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of the UI components; adding one gives the object a RectTransform, as a UI object has in Unity.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public partial class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    public partial class Graphic : UIBehaviour
    {
        private Color _Color = Color.white;

        public virtual Color color { get { return _Color; } set { _Color = value; } }

        public bool raycastTarget { get; set; } = true;

        public virtual Material material { get; set; }
    }

    public partial class MaskableGraphic : Graphic
    {
    }

    public partial class Text : MaskableGraphic
    {
        private string _Text = string.Empty;

        public virtual string text { get { return _Text; } set { _Text = value != null ? value : string.Empty; } }

        public Font font { get; set; }

        public TextAnchor alignment { get; set; }
    }

    public partial class Image : MaskableGraphic
    {
        private float _FillAmount = 1f;

        public Sprite sprite { get; set; }

        /// <summary>
        /// Where a fill starts (for a horizontal fill 0 is left, 1 is right).
        /// </summary>
        public int fillOrigin { get; set; }

        /// <summary>
        /// Clamped to [0, 1].
        /// </summary>
        public float fillAmount { get { return _FillAmount; } set { _FillAmount = Mathf.Clamp01(value); } }
    }
}
