// Stand-in for the Unity engine: renderers, materials, shaders, textures, sprites, fonts and legacy text, as plain data. No rendering and no physics.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        private Material[] _SharedMaterials = new Material[1];
        [System.NonSerialized] private bool _MaterialInstanced;

        public bool enabled { get; set; } = true;

        /// <summary>
        /// Nothing is drawn here: a renderer counts as visible while it is enabled on an active object.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return _SharedMaterials.Length > 0 ? _SharedMaterials[0] : null; }
            set
            {
                if (_SharedMaterials.Length == 0)
                    _SharedMaterials = new Material[1];
                _SharedMaterials[0] = value;
                _MaterialInstanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_SharedMaterials.Clone(); }
            set { _SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>
        /// This renderer's own copy of its first material, made on first use as Unity does.
        /// </summary>
        public Material material
        {
            get
            {
                if (!_MaterialInstanced)
                {
                    Material source = sharedMaterial;
                    Material copy = source != null ? new Material(source) : new Material((Shader)null);
                    copy.name = (source != null ? source.name : "Default-Material") + " (Instance)";
                    sharedMaterial = copy;
                    _MaterialInstanced = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _MaterialInstanced = true;
            }
        }
    }

    public partial class SkinnedMeshRenderer : Renderer
    {
    }

    public partial class Shader : Object
    {
        private static readonly Dictionary<string, int> _PropertyIds = new Dictionary<string, int>();

        private Shader()
        {
        }

        /// <summary>
        /// A stable id for a property name, for this run of the program.
        /// </summary>
        public static int PropertyToID(string name)
        {
            lock (_PropertyIds)
            {
                int id;
                if (!_PropertyIds.TryGetValue(name, out id))
                {
                    id = _PropertyIds.Count + 1;
                    _PropertyIds[name] = id;
                }
                return id;
            }
        }
    }

    /// <summary>
    /// Material textures by property id; colors and floats are not kept (nothing is drawn).
    /// </summary>
    public partial class Material : Object
    {
        private Dictionary<int, Texture> _Textures = new Dictionary<int, Texture>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            _Textures = new Dictionary<int, Texture>(source._Textures);
        }

        public Shader shader { get; set; }

        public int renderQueue { get; set; } = 2000;

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetColor(int nameID, Color value)
        {
        }

        public void SetFloat(int nameID, float value)
        {
        }

        public void SetTexture(string name, Texture value) { _Textures[Shader.PropertyToID(name)] = value; }

        public Texture GetTexture(string name)
        {
            Texture t;
            return _Textures.TryGetValue(Shader.PropertyToID(name), out t) ? t : null;
        }
    }

    public partial class Texture : Object
    {
        protected Texture()
        {
        }

        internal int _Width;
        internal int _Height;

        public virtual int width { get { return _Width; } set { _Width = value; } }

        public virtual int height { get { return _Height; } set { _Height = value; } }
    }

    /// <summary>
    /// A texture that keeps the encoded image bytes it was given; its size is read from a PNG or JPEG header.
    /// </summary>
    public partial class Texture2D : Texture
    {
        private byte[] _Encoded;

        public Texture2D(int width, int height)
        {
            _Width = width;
            _Height = height;
        }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
                return false;
            int w, h;
            // Only the header is read to find the size, so data with a valid PNG or JPEG header
            // but broken image data still loads and returns true. Unity decodes the whole image
            // and returns false when it cannot.
            if (!ReadSize(data, out w, out h))
                return false;
            _Encoded = (byte[])data.Clone();
            _Width = w;
            _Height = h;
            return true;
        }

        /// <summary>
        /// The bytes given to LoadImage (empty for a texture that never had any).
        /// </summary>
        public byte[] EncodeToPNG() { return _Encoded != null ? (byte[])_Encoded.Clone() : new byte[0]; }

        /// <summary>
        /// Gives back the loaded bytes unchanged, whether they were PNG or JPEG. Unity's
        /// EncodeToJPG and EncodeToPNG instead encode the texture's pixels in their own format.
        /// </summary>
        public byte[] EncodeToJPG() { return EncodeToPNG(); }

        private static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                // A PNG keeps its width and height as big-endian 32-bit values at bytes 16–19 and
                // 20–23, so bytes 00 00 02 80 at 16–19 give a width of 640.
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
                return false;
            int i = 2;
            while (i + 9 < d.Length)
            {
                if (d[i] != 0xFF)
                    return false;
                byte marker = d[i + 1];
                int length = (d[i + 2] << 8) | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (d[i + 5] << 8) | d[i + 6];
                    w = (d[i + 7] << 8) | d[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public partial class Sprite : Object
    {
        internal Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        /// <summary>
        /// Holds the normalized pivot exactly as given to Create, such as (0.5, 0.5). Unity's
        /// Sprite.pivot is in pixels within rect, so a centered 64 by 64 sprite gives (32, 32).
        /// </summary>
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : string.Empty };
        }
    }

    public partial class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
        }
    }

    public partial class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }

    public partial class GUIElement : Behaviour
    {
    }

    /// <summary>
    /// Legacy screen text, as data.
    /// </summary>
    public partial class GUIText : GUIElement
    {
        public string text { get; set; } = string.Empty;

        public int fontSize { get; set; }
    }
}
