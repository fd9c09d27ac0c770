using UnityEngine;

namespace Skill.Framework.Managers
{
    /// <summary>
    /// Spawns and removes objects made from prefabs. The game defines no cache groups, so every
    /// Spawn is a fresh copy of its prefab (its Awake, OnEnable and Start run as for a new object,
    /// which callers rely on: a Killer turns in Start, a FlyFish starts its leap in Start with the
    /// Speed and Angle set after spawning) and DestroyCache destroys the object.
    /// </summary>
    public static class CacheManager
    {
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
            GameObject obj = Object.Instantiate(prefab, position, rotation);
            obj.SetActive(enable);
            return obj;
        }

        /// <summary>
        /// Remove a spawned object (destroyed at the end of the frame).
        /// </summary>
        public static void DestroyCache(GameObject obj)
        {
            if (obj == null) return;
            Object.Destroy(obj);
        }
    }
}
