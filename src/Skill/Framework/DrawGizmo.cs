using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Marks an object in the editor's scene view (an icon from Filename, or a shape in Color) at
    /// Offset from its position. Nothing is drawn in a game.
    /// </summary>
    public class DrawGizmo : MonoBehaviour
    {
        public enum Mode
        {
            Icon,
            Cube,
            WireCube,
            Sphere
        }

        public Color Color = Color.white;
        public Mode DrawMode = Mode.Icon;
        /// <summary>
        /// Icon file (in the editor's Gizmos folder) drawn in Icon mode
        /// </summary>
        public string Filename;
        public Vector3 Offset;

        void OnDrawGizmos()
        {
            Vector3 position = transform.position + Offset;
            Gizmos.color = Color;
            switch (DrawMode)
            {
                case Mode.Icon:
                    if (!string.IsNullOrEmpty(Filename))
                        Gizmos.DrawIcon(position, Filename);
                    break;
                case Mode.Cube:
                    Gizmos.DrawCube(position, Vector3.one);
                    break;
                case Mode.WireCube:
                    Gizmos.DrawWireCube(position, Vector3.one);
                    break;
                case Mode.Sphere:
                    Gizmos.DrawSphere(position, 0.5f);
                    break;
            }
        }
    }
}
