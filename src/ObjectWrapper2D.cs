using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks an object that moves with the level when a looping section shifts it along x
/// (ShiftXPlayerTrigger), active or not.
/// </summary>
public class ObjectWrapper2D : MonoBehaviour
{
    private static readonly List<ObjectWrapper2D> _Instances = new List<ObjectWrapper2D>();

    void Awake()
    {
        _Instances.Add(this);
    }

    void OnDestroy()
    {
        _Instances.Remove(this);
    }

    /// <summary>
    /// Move every marked object by dx along x. An object inside another marked object moves with
    /// its parent only.
    /// </summary>
    public static void ShiftAll(float dx)
    {
        for (int i = 0; i < _Instances.Count; i++)
        {
            ObjectWrapper2D wrapper = _Instances[i];
            if (wrapper == null) continue;
            Transform parent = wrapper.transform.parent;
            if (parent != null && parent.GetComponentInParent<ObjectWrapper2D>() != null)
                continue;
            Vector3 pos = wrapper.transform.position;
            pos.x += dx;
            wrapper.transform.position = pos;
        }
    }
}
