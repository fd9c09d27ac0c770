// Stand-in for the Unity engine: Instantiate (cloning hierarchies and remapping references). Plain behaviour, no rendering and no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class Engine
    {
        /// <summary>
        /// Clones objects for Instantiate. A GameObject's hierarchy is rebuilt with new components
        /// first, and each original is mapped to its copy in a shared identity map. Then every
        /// component's fields are copied through that map, so references inside the hierarchy point
        /// at the copies. The root is marked an asset while it is built and put live only at the
        /// end.
        /// </summary>
        private static readonly Dictionary<Type, FieldInfo[]> _FieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Clones a GameObject (or the GameObject of a component) with its children and components, copying
        /// every component field and re-pointing references into the original hierarchy at the clone's
        /// counterparts; any other Object is copied member by member.
        /// </summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component)
                source = ((Component)original)._GameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject)
                {
                    _Assets.Add(copy);
                    Send(copy, "Awake");
                    Send(copy, "OnEnable");
                }
                return copy;
            }
            GameObject root = CloneHierarchy(source, map, null);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map, 0);
                    if (from is Behaviour b)
                        ((Behaviour)pair.Value)._Enabled = b._Enabled;
                }
            }
            Transform t = root._Transform;
            t._LocalPosition = position.HasValue ? position.Value : source._Transform.position;
            t._LocalRotation = rotation.HasValue ? rotation.Value : source._Transform.rotation;
            t._LocalScale = source._Transform._LocalScale;
            root._IsAsset = false;
            LiveChanged(root, false);
            return (Object)map[original];
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map, Transform parent)
        {
            GameObject go = new GameObject(source.name);
            if (parent == null)
            {
                go._IsAsset = true;
            }
            else
            {
                go._Transform._Parent = parent;
                parent._Children.Add(go._Transform);
            }
            go._ActiveSelf = source._ActiveSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            map[source] = go;
            Transform from = source._Transform;
            if (from is RectTransform)
                ToRectTransform(go);
            Transform to = go._Transform;
            to._LocalPosition = from._LocalPosition;
            to._LocalRotation = from._LocalRotation;
            to._LocalScale = from._LocalScale;
            map[from] = to;
            if (from is RectTransform)
                CopyFields(from, to, map, 0);
            foreach (Component c in source._Components)
            {
                if (c is Transform || c._Destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, copy);
                map[c] = copy;
            }
            foreach (Transform child in from._Children)
                CloneHierarchy(child._GameObject, map, to);
            return go;
        }

        /// <summary>
        /// The instance fields of the type and its bases, down to the engine's own base classes.
        /// </summary>
        private static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (!_FieldCache.TryGetValue(type, out fields))
            {
                List<FieldInfo> list = new List<FieldInfo>();
                // Every instance field is copied here, private ones without SerializeField
                // included, whereas Unity copies only serialized fields. So in Unity a private
                // unserialized field of the clone keeps its initial value.
                for (Type t = type; t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(DeclaredInstance))
                    {
                        if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsDefined(typeof(NonSerializedAttribute), false))
                            list.Add(f);
                    }
                }
                fields = list.ToArray();
                _FieldCache[type] = fields;
            }
            return fields;
        }

        private static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject);
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
        }

        /// <summary>
        /// A field value for the clone: references into the cloned hierarchy re-pointed, arrays, lists, dictionaries and serializable classes copied.
        /// </summary>
        private static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
                return null;
            if (value is Object o)
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal || depth > 10)
                return value;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                Type element = t.GetElementType();
                if (array.Rank == 1 && !element.IsPrimitive && !element.IsEnum && element != typeof(string))
                {
                    for (int i = 0; i < copy.Length; i++)
                        copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList source = (IList)value;
                IList copy = (IList)Activator.CreateInstance(t, source.Count);
                foreach (object item in source)
                    copy.Add(CloneValue(item, map, depth + 1));
                return copy;
            }
            // Unity does not serialize dictionaries, so its clones do not get a dictionary field's
            // contents; this stub copies them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)value)
                    copy[CloneValue(e.Key, map, depth + 1)] = CloneValue(e.Value, map, depth + 1);
                return copy;
            }
            if (t.IsValueType)
            {
                if (t.Assembly != typeof(Object).Assembly)
                    CopyFields(value, value, map, depth + 1);
                return value;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = New(t);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// A new instance through the parameterless constructor (field initializers run), or an uninitialized one.
        /// </summary>
        internal static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }
    }
}
