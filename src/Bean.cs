/*
 * Exposes a Top transform and hands out this object's Transition component, looking it up once and
 * caching it.
 */
using UnityEngine;
using Skill.Framework;

public class Bean : MonoBehaviour
{
    public Transform Top;

    private Transition _Transition;

    public Transition GetTransition()
    {
        if (_Transition == null)
        {
            _Transition = GetComponent<Transition>();
        }

        return _Transition;
    }

    
}
