// Stand-in for the Unity engine: immediate-mode GUI and Gizmos; nothing is drawn. No rendering and no physics.
namespace UnityEngine
{
    /// <summary>
    /// State of the immediate-mode GUI; the drawing calls draw nothing.
    /// </summary>
    public partial class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static int depth { get; set; }

        public static void DrawTexture(Rect position, Texture image)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public partial class GUIStyle
    {
        public int fontSize { get; set; }
    }

    /// <summary>
    /// Editor drawing helpers; nothing is drawn.
    /// </summary>
    public static partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawIcon(Vector3 center, string name)
        {
        }
    }
}
