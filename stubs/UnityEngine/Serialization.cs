// Stand-in for the Unity engine: JsonUtility and the serializer behind it and Resources (System.Text.Json). Plain behaviour, no rendering and no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    /// <summary>
    /// JSON of an object's serialized fields (public ones and [SerializeField] private ones), as Unity's JsonUtility.
    /// </summary>
    public static partial class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return string.Empty;
            using (MemoryStream stream = new MemoryStream())
            {
                // Utf8JsonWriter indents by two spaces, while Unity's pretty-printed JsonUtility
                // output indents by four.
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                    Serializer.WriteObject(writer, obj, 0);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = Engine.New(type);
            FromJsonOverwrite(json, target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
                return;
            JsonDocument document;
            try
            {
                document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            using (document)
                Serializer.Populate(objectToOverwrite, document.RootElement, 0);
        }
    }

    /// <summary>
    /// Unity's serialization rules over reflection: which fields are serialized, and their JSON form.
    /// </summary>
    internal static partial class Serializer
    {
        private static readonly Dictionary<Type, FieldInfo[]> _Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Public fields and [SerializeField] private ones of serializable types, base classes first.
        /// </summary>
        internal static FieldInfo[] Fields(Type type)
        {
            lock (_Fields)
            {
                FieldInfo[] fields;
                if (_Fields.TryGetValue(type, out fields))
                    return fields;
                List<Type> chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    chain.Insert(0, t);
                if (type.Assembly == typeof(Object).Assembly)
                    chain.Add(type);
                List<FieldInfo> list = new List<FieldInfo>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                            continue;
                        if (IsSerializable(f.FieldType, true))
                            list.Add(f);
                    }
                }
                fields = list.ToArray();
                _Fields[type] = fields;
                return fields;
            }
        }

        private static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>));
        }

        internal static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            if (obj is ISerializationCallbackReceiver receiver)
                receiver.OnBeforeSerialize();
            w.WriteStartObject();
            if (depth <= 10 && !obj.GetType().IsPrimitive && !(obj is string))
            {
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.FieldType, f.GetValue(obj), depth + 1);
                }
            }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, Type t, object value, int depth)
        {
            if (typeof(Object).IsAssignableFrom(t))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", value is Object o && o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (t == typeof(string))
                w.WriteStringValue(value != null ? (string)value : string.Empty);
            else if (t == typeof(bool))
                w.WriteBooleanValue((bool)value);
            else if (t.IsEnum)
                w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsFinite(d) && Math.Abs(d) < 1e27)
                    w.WriteNumberValue(t == typeof(float) ? (decimal)(float)value : (decimal)d);
                else if (double.IsFinite(d))
                    w.WriteNumberValue(d);
                else
                    w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
            }
            else if (t == typeof(char))
                w.WriteStringValue(value.ToString());
            else if (t.IsPrimitive)
                w.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null)
                {
                    foreach (object item in (IEnumerable)value)
                        WriteValue(w, element, item, depth);
                }
                w.WriteEndArray();
            }
            else
                WriteObject(w, value != null ? value : Engine.New(t), depth);
        }

        /// <summary>
        /// Sets the serialized fields named in the JSON object; others keep their values.
        /// </summary>
        internal static void Populate(object target, JsonElement json, int depth)
        {
            if (json.ValueKind != JsonValueKind.Object || depth > 10)
                return;
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JsonElement value;
                if (json.TryGetProperty(f.Name, out value) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(target, Read(f.FieldType, value, f.GetValue(target), depth + 1));
            }
            if (target is ISerializationCallbackReceiver receiver)
                receiver.OnAfterDeserialize();
        }

        private static object Read(Type t, JsonElement e, object existing, int depth)
        {
            if (e.ValueKind == JsonValueKind.Null)
                return t.IsValueType ? existing : null;
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool))
                return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0)
                    || (e.ValueKind == JsonValueKind.String && bool.Parse(e.GetString()));
            if (t.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String)
                    return Enum.Parse(t, e.GetString(), true);
                return Enum.ToObject(t, e.GetInt64());
            }
            if (t == typeof(char))
            {
                string s = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                return s.Length > 0 ? s[0] : '\0';
            }
            if (t.IsPrimitive)
            {
                string raw = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                if (t == typeof(float) || t == typeof(double))
                    return Convert.ChangeType(double.Parse(raw, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
                return Convert.ChangeType(decimal.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                if (e.ValueKind != JsonValueKind.Array)
                    return existing;
                Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in e.EnumerateArray())
                    items.Add(Read(element, item, null, depth));
                if (!t.IsArray)
                    return items;
                Array array = Array.CreateInstance(element, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            object target = existing != null ? existing : Engine.New(t);
            Populate(target, e, depth);
            return target;
        }
    }
}
