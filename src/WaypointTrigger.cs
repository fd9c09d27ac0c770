/*
 * Sets its flag when entered; the flag stays set until other code, such as ResetWaypointTrigger,
 * clears it.
 */
using Skill.Framework;
using Skill.Framework.Triggers;
using UnityEngine;

public class WaypointTrigger : Trigger
{
    public WaypointTrigger()
    {

    }

    public bool IsTriggerd { get; set; }

    protected override bool OnEnter(Collider other)
    {
        IsTriggerd = true; 
        return true;
    }
}
