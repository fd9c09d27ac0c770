// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, local and world placement). Plain behaviour, no rendering and no physics.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each transform's parent, child list and local position, rotation and scale. World
    /// position, rotation and lossy scale are worked out on every read by walking up the parent
    /// chain, and writing a world value converts it to local through the parent. SetParent logs an
    /// error and stops on a parent that would make a loop, can keep the old world placement, and
    /// passes the object's earlier live state to the engine.
    /// </summary>
    public enum Space
    {
        World = 0,
        Self = 1
    }

    /// <summary>
    /// Position, rotation and scale of an object, local to its parent; world values are computed through the parent chain.
    /// </summary>
    public partial class Transform : Component
    {
        internal Transform _Parent;
        internal readonly List<Transform> _Children = new List<Transform>();
        internal Vector3 _LocalPosition = Vector3.zero;
        internal Quaternion _LocalRotation = Quaternion.identity;
        internal Vector3 _LocalScale = Vector3.one;

        public bool hasChanged { get; set; }

        public Transform parent
        {
            get { return _Parent; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return _Children.Count; } }

        public Transform GetChild(int index) { return _Children[index]; }

        public void SetAsLastSibling()
        {
            // A root transform keeps no sibling order in this stub, so the call does nothing.
            // Unity, by contrast, moves a root object to the end of its scene's root list.
            if (_Parent == null)
                return;
            _Parent._Children.Remove(this);
            _Parent._Children.Add(this);
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _Parent)
                return;
            for (Transform t = p; t != null; t = t._Parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of one of its children.");
                    return;
                }
            }
            bool wasLive = _GameObject._IsLive;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            if (_Parent != null)
                _Parent._Children.Remove(this);
            _Parent = p;
            if (p != null)
                p._Children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = p == null ? worldScale : Divide(worldScale, p.lossyScale);
            }
            hasChanged = true;
            Engine.LiveChanged(_GameObject, wasLive);
        }

        public Vector3 localPosition
        {
            get { return _LocalPosition; }
            set { _LocalPosition = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return _LocalRotation; }
            set { _LocalRotation = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return _LocalScale; }
            set { _LocalScale = value; hasChanged = true; }
        }

        public Vector3 position
        {
            get { return _Parent == null ? _LocalPosition : _Parent.TransformPoint(_LocalPosition); }
            set { localPosition = _Parent == null ? value : _Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _Parent == null ? _LocalRotation : _Parent.rotation * _LocalRotation; }
            set { localRotation = _Parent == null ? value : Quaternion.Inverse(_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return _Parent == null ? _LocalScale : Vector3.Scale(_Parent.lossyScale, _LocalScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        /// <summary>
        /// A point from this transform's local space to world space.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 inParent = _LocalPosition + _LocalRotation * Vector3.Scale(_LocalScale, p);
            return _Parent == null ? inParent : _Parent.TransformPoint(inParent);
        }

        /// <summary>
        /// A point from world space to this transform's local space.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = _Parent == null ? p : _Parent.InverseTransformPoint(p);
            return Divide(Quaternion.Inverse(_LocalRotation) * (inParent - _LocalPosition), _LocalScale);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
                localRotation = _LocalRotation * q;
            else
                rotation = q * rotation;
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self)
                localRotation = _LocalRotation * Quaternion.AngleAxis(angle, axis);
            else
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    /// <summary>
    /// The transform of a UI element: anchors, pivot and size as plain data.
    /// </summary>
    public partial class RectTransform : Transform
    {
        private Vector2 _AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _AnchoredPosition;
        private Vector2 _SizeDelta;

        public Vector2 anchorMin { get { return _AnchorMin; } set { _AnchorMin = value; } }

        public Vector2 anchorMax { get { return _AnchorMax; } set { _AnchorMax = value; } }

        public Vector2 pivot { get { return _Pivot; } set { _Pivot = value; } }

        public Vector2 sizeDelta { get { return _SizeDelta; } set { _SizeDelta = value; } }

        /// <summary>
        /// Lower left corner relative to the lower left anchor.
        /// </summary>
        public Vector2 offsetMin
        {
            get { return _AnchoredPosition - Vector2.Scale(_SizeDelta, _Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                _SizeDelta -= offset;
                _AnchoredPosition += Vector2.Scale(offset, Vector2.one - _Pivot);
            }
        }

        /// <summary>
        /// Upper right corner relative to the upper right anchor.
        /// </summary>
        public Vector2 offsetMax
        {
            get { return _AnchoredPosition + Vector2.Scale(_SizeDelta, Vector2.one - _Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                _SizeDelta += offset;
                _AnchoredPosition += Vector2.Scale(offset, _Pivot);
            }
        }

        /// <summary>
        /// The rectangle in local space: the parent's size between the anchors plus sizeDelta, placed by the pivot.
        /// </summary>
        public Rect rect
        {
            get
            {
                RectTransform p = _Parent as RectTransform;
                Vector2 parentSize = p != null ? p.rect.size : Vector2.zero;
                Vector2 size = Vector2.Scale(parentSize, _AnchorMax - _AnchorMin) + _SizeDelta;
                return new Rect(-_Pivot.x * size.x, -_Pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
