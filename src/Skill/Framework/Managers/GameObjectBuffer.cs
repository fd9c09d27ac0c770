using System.Collections.Generic;
using UnityEngine;

namespace Skill.Framework.Managers
{
    /// <summary>
    /// Keeps the last Size objects added to it; adding one more gives the oldest back to the
    /// CacheManager.
    /// </summary>
    public class GameObjectBuffer : MonoBehaviour
    {
        public int Size = 1;

        private Queue<GameObject> _Objects = new Queue<GameObject>();

        public void Add(GameObject obj)
        {
            _Objects.Enqueue(obj);
            while (_Objects.Count > Mathf.Max(Size, 0))
                CacheManager.DestroyCache(_Objects.Dequeue());
        }
    }
}
