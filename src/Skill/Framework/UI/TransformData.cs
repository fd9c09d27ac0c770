/*
 * Captures a RectTransform's anchors, offsets and pivot with CopyFrom and puts them back later
 * with ApplyTo. Being a serializable struct, it copies by value and can be kept in an inspector
 * field.
 */
using System;
using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// Anchors, offsets and pivot of a RectTransform, to store a pose and apply it again.
    /// </summary>
    [Serializable]
    public struct TransformData
    {
        public Vector2 AnchorMin;
        public Vector2 AnchorMax;
        public Vector2 OffsetMin;
        public Vector2 OffsetMax;
        public Vector2 Pivot;

        public void CopyFrom(RectTransform transform)
        {
            AnchorMin = transform.anchorMin;
            AnchorMax = transform.anchorMax;
            OffsetMin = transform.offsetMin;
            OffsetMax = transform.offsetMax;
            Pivot = transform.pivot;
        }

        public void ApplyTo(RectTransform transform)
        {
            // Offsets are set last, after the pivot and anchors, so the stored offsets are the
            // values that remain even if the earlier assignments shift them.
            transform.pivot = Pivot;
            transform.anchorMin = AnchorMin;
            transform.anchorMax = AnchorMax;
            transform.offsetMin = OffsetMin;
            transform.offsetMax = OffsetMax;
        }
    }
}
