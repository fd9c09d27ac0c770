// Stand-in for the Unity engine: Camera (a simple real projection) and Screen. No rendering and no physics.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A camera looking along its forward (z) axis; screen points are in pixels of Screen.width x Screen.height.
    /// </summary>
    public partial class Camera : Behaviour
    {
        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// Vertical field of view in degrees.
        /// </summary>
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float aspect { get { return pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1f; } }

        public int pixelWidth { get { return Screen.width; } }

        public int pixelHeight { get { return Screen.height; } }

        /// <summary>
        /// The first enabled camera tagged MainCamera, else the first enabled camera (on active objects).
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Object o in Engine.FindObjects(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (!c.enabled)
                        continue;
                    if (c.CompareTag("MainCamera"))
                        return c;
                    if (first == null)
                        first = c;
                }
                return first;
            }
        }

        /// <summary>
        /// Half the view's width and height at one unit of depth (perspective) or in world units (orthographic).
        /// </summary>
        private Vector2 HalfExtent(float depth)
        {
            float halfHeight = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * depth;
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        /// <summary>
        /// Pixels from the lower left corner; z is the depth in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtent(local.z);
            float nx = half.x != 0f ? local.x / half.x : 0f;
            float ny = half.y != 0f ? local.y / half.y : 0f;
            return new Vector3((nx + 1f) / 2f * pixelWidth, (ny + 1f) / 2f * pixelHeight, local.z);
        }

        /// <summary>
        /// The world point at that pixel, position.z units in front of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtent(position.z);
            float nx = position.x / pixelWidth * 2f - 1f;
            float ny = position.y / pixelHeight * 2f - 1f;
            Vector3 local = new Vector3(nx * half.x, ny * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>
        /// A ray from the near plane through that pixel.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.forward : near - transform.position;
            return new Ray(near, direction);
        }
    }

    public static partial class Screen
    {
        /// <summary>
        /// Pixels; the host may set it (default 1280).
        /// </summary>
        public static int width { get; set; } = 1280;

        /// <summary>
        /// Pixels; the host may set it (default 720).
        /// </summary>
        public static int height { get; set; } = 720;

        internal static void Clear()
        {
            width = 1280;
            height = 720;
        }
    }
}
