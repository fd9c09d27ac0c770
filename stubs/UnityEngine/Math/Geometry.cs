// Stand-in for the Unity engine: Rect, Bounds, Ray and Plane. Plain behaviour, no rendering and no physics.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public partial struct Rect : IEquatable<Rect>
    {
        [SerializeField] private float _X;
        [SerializeField] private float _Y;
        [SerializeField] private float _Width;
        [SerializeField] private float _Height;

        public Rect(float x, float y, float width, float height)
        {
            _X = x;
            _Y = y;
            _Width = width;
            _Height = height;
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
        {
            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }

        public float x { get { return _X; } set { _X = value; } }
        public float y { get { return _Y; } set { _Y = value; } }
        public float width { get { return _Width; } set { _Width = value; } }
        public float height { get { return _Height; } set { _Height = value; } }
        /// <summary>
        /// xMin, yMin, xMax, yMax, size and center are read-only here. In Unity they have setters:
        /// setting xMin or yMin moves that edge while the opposite edge stays put, and setting
        /// center moves the whole rect.
        /// </summary>
        public float xMin { get { return _X; } }
        public float yMin { get { return _Y; } }
        public float xMax { get { return _X + _Width; } }
        public float yMax { get { return _Y + _Height; } }
        public Vector2 size { get { return new Vector2(_Width, _Height); } }
        public Vector2 center { get { return new Vector2(_X + _Width / 2f, _Y + _Height / 2f); } }

        public void Set(float x, float y, float width, float height)
        {
            _X = x;
            _Y = y;
            _Width = width;
            _Height = height;
        }

        public bool Equals(Rect other) { return _X.Equals(other._X) && _Y.Equals(other._Y) && _Width.Equals(other._Width) && _Height.Equals(other._Height); }

        public override bool Equals(object other) { return other is Rect r && Equals(r); }

        public override int GetHashCode() { return _X.GetHashCode() ^ (_Width.GetHashCode() << 2) ^ (_Y.GetHashCode() >> 2) ^ (_Height.GetHashCode() >> 1); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _X, _Y, _Width, _Height);
        }
    }

    [Serializable]
    public partial struct Bounds
    {
        [SerializeField] private Vector3 _Center;
        [SerializeField] private Vector3 _Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _Center = center;
            _Extents = size * 0.5f;
        }

        public Vector3 extents { get { return _Extents; } set { _Extents = value; } }

        public override string ToString() { return "Center: " + _Center + ", Extents: " + _Extents; }
    }

    public partial struct Ray
    {
        private Vector3 _Origin;
        private Vector3 _Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            _Origin = origin;
            _Direction = direction.normalized;
        }

        public Vector3 origin { get { return _Origin; } set { _Origin = value; } }

        public Vector3 direction { get { return _Direction; } set { _Direction = value.normalized; } }

        public Vector3 GetPoint(float distance) { return _Origin + _Direction * distance; }

        public override string ToString() { return "Origin: " + _Origin + ", Dir: " + _Direction; }
    }

    public partial struct Plane
    {
        private Vector3 _Normal;
        private float _Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            _Normal = inNormal.normalized;
            _Distance = -Vector3.Dot(_Normal, inPoint);
        }

        /// <summary>
        /// Where the ray meets the plane; false when parallel or behind the origin (enter then holds the signed distance, or 0).
        /// </summary>
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, _Normal);
            float toPlane = -Vector3.Dot(ray.origin, _Normal) - _Distance;
            // A ray counts as parallel here when the dot product of its direction and the normal
            // is below 1e-6 in size. Unity tests that dot product against zero with
            // Mathf.Approximately, which leaves a far narrower band, so here more nearly parallel
            // rays report no hit.
            if (Math.Abs(along) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }
    }
}
