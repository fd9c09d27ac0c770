// Stand-in for the Unity engine: the engine's object registry, message dispatch, activation and destruction. Plain behaviour, no rendering and no physics.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// The inside of the engine: every live object, the messages it sends them, and what it destroys.
    /// </summary>
    internal static partial class Engine
    {
        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Every GameObject (scene and prefab assets), in creation order.
        /// </summary>
        internal static readonly List<GameObject> _GameObjects = new List<GameObject>();
        /// <summary>
        /// Every component, in creation order.
        /// </summary>
        internal static readonly List<Component> _Components = new List<Component>();
        /// <summary>
        /// Every MonoBehaviour, in creation order (the order of Update calls).
        /// </summary>
        internal static readonly List<MonoBehaviour> _Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Exception> _Exceptions = new List<Exception>();
        /// <summary>
        /// ScriptableObjects and assets loaded through Resources, destroyed by Reset with the scene.
        /// </summary>
        internal static readonly List<Object> _Assets = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> _DestroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> _MessageCache = new Dictionary<(Type, string, Type), MethodInfo>();

        internal static void Register(GameObject go)
        {
            _GameObjects.Add(go);
        }

        internal static void Attach(GameObject go, Component c)
        {
            c._GameObject = go;
            go._Components.Add(c);
            _Components.Add(c);
            if (c is MonoBehaviour mb)
                _Behaviours.Add(mb);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) ? ToRectTransform(go) : go._Transform;
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type required = require.m_Type0;
                if (required != null && go.GetComponent(required) == null && !IsEngineBase(required))
                    AddComponent(go, required);
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            Attach(go, c);
            if (go._IsLive)
                Wake(c);
            return c;
        }

        private static bool IsEngineBase(Type t)
        {
            return t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Collider) || t == typeof(Renderer);
        }

        /// <summary>
        /// Replaces the plain Transform of a GameObject by a RectTransform, as Unity does for UI objects.
        /// </summary>
        private static RectTransform ToRectTransform(GameObject go)
        {
            Transform old = go._Transform;
            if (old is RectTransform existing)
                return existing;
            RectTransform r = new RectTransform();
            r._GameObject = go;
            r._LocalPosition = old._LocalPosition;
            r._LocalRotation = old._LocalRotation;
            r._LocalScale = old._LocalScale;
            r._Parent = old._Parent;
            if (old._Parent != null)
                old._Parent._Children[old._Parent._Children.IndexOf(old)] = r;
            foreach (Transform child in old._Children)
            {
                child._Parent = r;
                r._Children.Add(child);
            }
            old._Children.Clear();
            go._Components[go._Components.IndexOf(old)] = r;
            _Components[_Components.IndexOf(old)] = r;
            go._Transform = r;
            old._Destroyed = true;
            return r;
        }

        #region Messages

        /// <summary>
        /// A method of that name and parameters on the type or any base class, private ones included (the most derived first).
        /// </summary>
        internal static MethodInfo FindMethod(Type type, string name, Type[] parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, DeclaredInstance, null, parameters, null);
                if (m != null)
                    return m;
            }
            return null;
        }

        /// <summary>
        /// The engine message of that name (no parameters, or one of the given type), cached per type.
        /// </summary>
        internal static MethodInfo Message(Type type, string name, Type parameter = null)
        {
            var key = (type, name, parameter);
            MethodInfo m;
            if (!_MessageCache.TryGetValue(key, out m))
            {
                m = FindMethod(type, name, parameter == null ? Type.EmptyTypes : new[] { parameter });
                _MessageCache[key] = m;
            }
            return m;
        }

        internal static object Call(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        /// <summary>
        /// An exception thrown by game code called from the engine is logged and the engine goes on, as Unity does.
        /// </summary>
        internal static void Report(Exception e)
        {
            _Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void Send(object target, string name)
        {
            MethodInfo m = Message(target.GetType(), name);
            if (m != null)
                Call(m, target, null);
        }

        /// <summary>
        /// Sends a message with one argument to every MonoBehaviour of the object that has it (disabled ones too).
        /// </summary>
        internal static void SendToAll(GameObject receiver, string name, object argument)
        {
            if (receiver == null || !receiver._IsLive)
                return;
            foreach (Component c in receiver._Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c._Destroyed)
                    continue;
                MethodInfo m = Message(c.GetType(), name, argument.GetType());
                if (m != null)
                {
                    Call(m, c, new[] { argument });
                    continue;
                }
                m = Message(c.GetType(), name);
                if (m != null)
                    Call(m, c, null);
            }
        }

        #endregion

        #region Activation

        /// <summary>
        /// Runs Awake (once) and OnEnable for a component that is now on a live object.
        /// </summary>
        internal static void Wake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb._Awoken)
            {
                mb._Awoken = true;
                Send(mb, "Awake");
                if (mb._Destroyed || !mb._GameObject._IsLive)
                    return;
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !b._EnableSent)
            {
                b._EnableSent = true;
                b.EngineEnabled();
                if (mb != null)
                    Send(mb, "OnEnable");
            }
        }

        /// <summary>
        /// Runs OnDisable for a component leaving the live scene and stops its coroutines.
        /// </summary>
        internal static void Sleep(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
                StopCoroutines(mb, co => true);
            Behaviour b = c as Behaviour;
            if (b != null && b._EnableSent)
            {
                b._EnableSent = false;
                if (mb != null)
                    Send(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b._Destroyed || b._GameObject == null || !b._GameObject._IsLive)
                return;
            if (b.enabled)
            {
                Wake(b);
            }
            else if (b._EnableSent)
            {
                b._EnableSent = false;
                if (b is MonoBehaviour)
                    Send(b, "OnDisable");
            }
        }

        /// <summary>
        /// Called after activeSelf, the parent or the asset state of an object changed.
        /// </summary>
        internal static void LiveChanged(GameObject go, bool wasLive)
        {
            bool isLive = go._IsLive;
            if (!wasLive && isLive)
                Activate(go);
            else if (wasLive && !isLive)
                Deactivate(go, true);
        }

        private static void Activate(GameObject go)
        {
            if (!go._ActiveSelf || go._Destroyed)
                return;
            foreach (Component c in go._Components.ToArray())
            {
                if (!go._IsLive)
                    return;
                if (!c._Destroyed)
                    Wake(c);
            }
            foreach (Transform child in go._Transform._Children.ToArray())
            {
                if (go._IsLive)
                    Activate(child._GameObject);
            }
        }

        private static void Deactivate(GameObject go, bool root)
        {
            if (!root && !go._ActiveSelf)
                return;
            foreach (Component c in go._Components.ToArray())
                Sleep(c);
            foreach (Transform child in go._Transform._Children.ToArray())
                Deactivate(child._GameObject, false);
        }

        #endregion

        #region Find and destroy

        /// <summary>
        /// Objects of the type on active GameObjects of the scene, in creation order.
        /// </summary>
        internal static List<Object> FindObjects(Type type)
        {
            List<Object> found = new List<Object>();
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                foreach (GameObject go in _GameObjects)
                {
                    if (go._IsLive)
                        found.Add(go);
                }
            }
            foreach (Component c in _Components)
            {
                if (!c._Destroyed && type.IsInstanceOfType(c) && c._GameObject._IsLive)
                    found.Add(c);
            }
            return found;
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            _DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time._Time + Math.Max(0f, delay)));
        }

        /// <summary>
        /// Destroys what was asked for and is due (run at the end of each frame).
        /// </summary>
        internal static void ProcessDestroys()
        {
            for (int round = 0; round < 16; round++)
            {
                List<Object> due = new List<Object>();
                for (int i = 0; i < _DestroyQueue.Count; i++)
                {
                    if (_DestroyQueue[i].Value <= Time._Time + 1e-6)
                    {
                        due.Add(_DestroyQueue[i].Key);
                        _DestroyQueue.RemoveAt(i--);
                    }
                }
                if (due.Count == 0)
                    break;
                foreach (Object o in due)
                    DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o._Destroyed)
                return;
            if (o is GameObject go)
            {
                if (go._IsLive)
                    Deactivate(go, true);
                SendOnDestroy(go);
                Transform t = go._Transform;
                if (t._Parent != null)
                {
                    t._Parent._Children.Remove(t);
                    t._Parent = null;
                }
                MarkDestroyed(go);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                Sleep(c);
                if (c is MonoBehaviour mb && mb._Awoken)
                    Send(mb, "OnDestroy");
                c._GameObject._Components.Remove(c);
                c._Destroyed = true;
            }
            else
            {
                if (o is ScriptableObject)
                {
                    Send(o, "OnDisable");
                    Send(o, "OnDestroy");
                }
                o._Destroyed = true;
            }
        }

        private static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go._Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb._Awoken && !mb._Destroyed)
                    Send(mb, "OnDestroy");
            }
            foreach (Transform child in go._Transform._Children.ToArray())
                SendOnDestroy(child._GameObject);
        }

        private static void MarkDestroyed(GameObject go)
        {
            go._Destroyed = true;
            foreach (Component c in go._Components)
            {
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb, co => true);
                c._Destroyed = true;
            }
            foreach (Transform child in go._Transform._Children)
                MarkDestroyed(child._GameObject);
        }

        /// <summary>
        /// Drops destroyed objects from the registries.
        /// </summary>
        internal static void Compact()
        {
            _GameObjects.RemoveAll(g => g._Destroyed);
            _Components.RemoveAll(c => c._Destroyed);
            _Behaviours.RemoveAll(b => b._Destroyed);
            _Coroutines.RemoveAll(c => c._Done);
        }

        /// <summary>
        /// Destroys every object at once (OnDisable and OnDestroy run), assets too, and forgets queued destroys.
        /// </summary>
        internal static void DestroyAll()
        {
            _DestroyQueue.Clear();
            foreach (Object asset in _Assets.ToArray())
                DestroyNow(asset);
            _Assets.Clear();
            foreach (GameObject go in _GameObjects.ToArray())
            {
                if (!go._Destroyed && go._Transform._Parent == null)
                    DestroyNow(go);
            }
            _GameObjects.Clear();
            _Components.Clear();
            _Behaviours.Clear();
            _Coroutines.Clear();
            _Exceptions.Clear();
        }

        #endregion
    }
}
