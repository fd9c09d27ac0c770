using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Extra gizmos drawn with UnityEngine.Gizmos.
    /// </summary>
    public static class GizmosHelper
    {
        /// <summary>
        /// Draw a line from 'from' to 'to' with an arrow head at 'to'.
        /// </summary>
        /// <param name="headLength">length of the head's two lines</param>
        /// <param name="headAngle">angle in degrees between the line and each line of the head</param>
        public static void DrawArrow(Vector3 from, Vector3 to, float headLength, float headAngle)
        {
            Gizmos.DrawLine(from, to);
            Vector3 direction = to - from;
            if (direction == Vector3.zero) return;
            Vector3 back = -direction.normalized * headLength;
            Gizmos.DrawLine(to, to + Quaternion.Euler(0, 0, headAngle) * back);
            Gizmos.DrawLine(to, to + Quaternion.Euler(0, 0, -headAngle) * back);
        }
    }
}
