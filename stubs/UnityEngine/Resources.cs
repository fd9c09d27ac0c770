// Stand-in for the Unity engine: Resources, ScriptableObject and TextAsset (assets read from the program's Resources folder). Plain behaviour, no rendering and no physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Load order: an asset handed by EngineLoop.SetResource; a ScriptableObject filled from
    /// Resources/&lt;path&gt;.json (its class from "m_Script", else the type asked for, else the file name);
    /// a TextAsset from Resources/&lt;path&gt;.txt|.xml|.json|.bytes; a blank placeholder named after the file
    /// for a GameObject (a prefab out of the scene), Sprite, AudioClip, Texture(2D), Material or Font;
    /// else null. Resources/ is the folder beside the program (AppContext.BaseDirectory). The same asset
    /// is answered for the same path until Reset or UnloadAsset.
    /// </summary>
    public static partial class Resources
    {
        private static readonly string[] _TextExtensions = { ".txt", ".xml", ".json", ".bytes" };
        private static readonly Dictionary<string, Object> _Overrides = new Dictionary<string, Object>();
        private static readonly Dictionary<string, List<Object>> _Loaded = new Dictionary<string, List<Object>>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (_Overrides.TryGetValue(path, out asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset))
                return asset;
            List<Object> loaded;
            if (!_Loaded.TryGetValue(path, out loaded))
                _Loaded[path] = loaded = new List<Object>();
            foreach (Object o in loaded)
            {
                if (o != null && systemTypeInstance.IsInstanceOfType(o))
                    return o;
            }
            asset = LoadAsset(path, systemTypeInstance);
            if (asset != null)
            {
                loaded.Add(asset);
                Engine._Assets.Add(asset);
            }
            return asset;
        }

        /// <summary>
        /// Forgets the loaded asset: the next Load reads it again.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            // Any object is accepted and is only dropped from the cache, and an override set for
            // the path still answers. Unity reports an error when this is given a GameObject or a
            // component.
            foreach (List<Object> loaded in _Loaded.Values)
                loaded.RemoveAll(o => ReferenceEquals(o, assetToUnload));
        }

        internal static void SetOverride(string path, Object asset)
        {
            if (asset is GameObject go && !go._IsAsset)
            {
                bool wasLive = go._IsLive;
                go._IsAsset = true;
                Engine.LiveChanged(go, wasLive);
            }
            _Overrides[path] = asset;
        }

        internal static void Clear()
        {
            _Overrides.Clear();
            _Loaded.Clear();
        }

        private static Object LoadAsset(string path, Type type)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            string assetName = Path.GetFileName(path);
            // A .json file becomes a ScriptableObject whenever a class is found for it. A plain
            // Load falls through to a TextAsset only when no class is found. Unity imports every
            // .json file under Resources as a TextAsset.
            if (File.Exists(file + ".json") && (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type)))
            {
                ScriptableObject so = LoadScriptable(file + ".json", assetName, type);
                if (so != null || type != typeof(Object))
                    return so;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (string extension in _TextExtensions)
                {
                    if (File.Exists(file + extension))
                        return new TextAsset(File.ReadAllBytes(file + extension)) { name = assetName };
                }
            }
            if (type == typeof(GameObject))
            {
                GameObject prefab = new GameObject(assetName);
                prefab._IsAsset = true;
                return prefab;
            }
            if (type == typeof(Sprite))
                return Sprite.Create(new Texture2D(1, 1) { name = assetName }, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            if (type == typeof(AudioClip))
                return AudioClip.Create(assetName, 0, 1, 44100, false);
            if (type == typeof(Texture) || type == typeof(Texture2D))
                return new Texture2D(1, 1) { name = assetName };
            if (type == typeof(Material))
                return new Material((Shader)null) { name = assetName };
            if (type == typeof(Font))
                return new Font(assetName);
            // Component types get null here. Unity's Load<T> with a component type returns that
            // component of the prefab at the path.
            return null;
        }

        private static ScriptableObject LoadScriptable(string file, string assetName, Type type)
        {
            JsonDocument document;
            try
            {
                document = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                Debug.LogError("Resources: " + file + " is not valid JSON: " + e.Message);
                return null;
            }
            using (document)
            {
                JsonElement root = document.RootElement;
                JsonElement script;
                Type soType = null;
                if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("m_Script", out script) && script.ValueKind == JsonValueKind.String)
                    soType = FindScriptableType(script.GetString());
                if (soType == null && type != typeof(Object) && type != typeof(ScriptableObject))
                    soType = type;
                if (soType == null)
                    soType = FindScriptableType(assetName);
                if (soType == null || soType.IsAbstract || !type.IsAssignableFrom(soType))
                    return null;
                ScriptableObject so = ScriptableObject.Create(soType, false);
                so.name = assetName;
                Serializer.Populate(so, root, 0);
                Engine.Send(so, "Awake");
                Engine.Send(so, "OnEnable");
                return so;
            }
        }

        private static Type FindScriptableType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && (t.FullName == name || t.Name == name) && typeof(ScriptableObject).IsAssignableFrom(t))
                        return t;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// An asset holding data, created in code or loaded from Resources.
    /// </summary>
    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        /// <summary>
        /// A new instance (field initializers run) with Awake and OnEnable sent.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return Create(type, true); }

        internal static ScriptableObject Create(Type type, bool sendMessages)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine._Assets.Add(so);
            if (sendMessages)
            {
                Engine.Send(so, "Awake");
                Engine.Send(so, "OnEnable");
            }
            return so;
        }
    }

    public partial class TextAsset : Object
    {
        private readonly byte[] _Bytes;

        internal TextAsset(byte[] bytes)
        {
            _Bytes = bytes;
        }

        /// <summary>
        /// The bytes as UTF-8 text (a byte order mark is dropped).
        /// </summary>
        public string text
        {
            get
            {
                int skip = _Bytes.Length >= 3 && _Bytes[0] == 0xEF && _Bytes[1] == 0xBB && _Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_Bytes, skip, _Bytes.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }
}
