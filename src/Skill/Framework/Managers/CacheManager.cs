using System.Collections.Generic;
using UnityEngine;

namespace Skill.Framework.Managers
{
    /// <summary>
    /// Pool of spawned objects. Spawn reuses an object of the same prefab that was given back with
    /// DestroyCache, or instantiates a new one; DestroyCache deactivates a pooled object and
    /// destroys any other.
    /// </summary>
    public static class CacheManager
    {
        private static Dictionary<GameObject, Stack<GameObject>> _Free = new Dictionary<GameObject, Stack<GameObject>>();
        private static Dictionary<GameObject, GameObject> _Prefabs = new Dictionary<GameObject, GameObject>();

        /// <summary>
        /// Spawn an instance of the prefab.
        /// </summary>
        /// <param name="prefab">prefab to spawn</param>
        /// <param name="position">world position</param>
        /// <param name="rotation">world rotation</param>
        /// <param name="enable">activate the instance (false leaves it inactive)</param>
        /// <returns>the instance</returns>
        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, bool enable = true)
        {
            GameObject obj = null;
            Stack<GameObject> free;
            if (_Free.TryGetValue(prefab, out free))
            {
                // objects destroyed by a scene change compare equal to null and are skipped
                while (obj == null && free.Count > 0)
                    obj = free.Pop();
            }

            if (obj == null)
            {
                obj = Object.Instantiate(prefab, position, rotation);
                _Prefabs[obj] = prefab;
            }
            else
            {
                obj.transform.position = position;
                obj.transform.rotation = rotation;
            }
            obj.SetActive(enable);
            return obj;
        }

        /// <summary>
        /// Give back a spawned object to its pool, or destroy an object that the pool did not spawn.
        /// </summary>
        public static void DestroyCache(GameObject obj)
        {
            if (obj == null) return;
            GameObject prefab;
            if (_Prefabs.TryGetValue(obj, out prefab))
            {
                Stack<GameObject> free;
                if (!_Free.TryGetValue(prefab, out free))
                {
                    free = new Stack<GameObject>();
                    _Free.Add(prefab, free);
                }
                if (free.Contains(obj)) return; // already given back
                obj.SetActive(false);
                free.Push(obj);
            }
            else
            {
                Object.Destroy(obj);
            }
        }
    }
}
