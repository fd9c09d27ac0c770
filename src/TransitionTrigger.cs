/*
 * Starts this object's Transition component each time the trigger is entered; the component is
 * cached in GetReferences.
 */
using Skill.Framework;
using Skill.Framework.Triggers;
using UnityEngine;

[RequireComponent(typeof(Transition))]
public class TransitionTrigger : Trigger
{
    #region Variables

    Transition _Transition;

    #endregion

    protected override void GetReferences()
    {
        base.GetReferences();

        _Transition = GetComponent<Transition>();
    }

    protected override bool OnEnter(Collider other)
    {
        if (_Transition != null)
        {
            _Transition.StartTansition();
        }

        
        return true;
    }
}
