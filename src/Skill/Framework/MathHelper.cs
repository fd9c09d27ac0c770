using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Math helpers for angles, vectors and screen rectangles.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>
        /// The same angle in the range -180 to 180 degrees.
        /// </summary>
        public static float ClampAngle180(this float angle)
        {
            angle %= 360f;
            if (angle > 180f) angle -= 360f;
            else if (angle < -180f) angle += 360f;
            return angle;
        }

        /// <summary>
        /// A copy of the vector with the given components replaced.
        /// </summary>
        public static Vector3 Modify(this Vector3 v, float? x = null, float? y = null, float? z = null)
        {
            return new Vector3(x.HasValue ? x.Value : v.x, y.HasValue ? y.Value : v.y, z.HasValue ? z.Value : v.z);
        }

        /// <summary>
        /// The rectangle of the UI element in screen pixels (origin bottom-left).
        /// </summary>
        public static Rect GetScreenRect(RectTransform transform, Canvas canvas)
        {
            Rect rect = transform.rect;
            Vector3 scale = transform.lossyScale;
            Vector3 min = transform.position + new Vector3(rect.xMin * scale.x, rect.yMin * scale.y, 0);
            Vector3 max = transform.position + new Vector3(rect.xMax * scale.x, rect.yMax * scale.y, 0);
            if (canvas.renderMode != RenderMode.ScreenSpaceOverlay && canvas.worldCamera != null)
            {
                // Camera or world space: project the corners to the screen.
                min = canvas.worldCamera.WorldToScreenPoint(min);
                max = canvas.worldCamera.WorldToScreenPoint(max);
            }
            return Rect.MinMaxRect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Max(min.x, max.x), Mathf.Max(min.y, max.y));
        }
    }
}
