/*
 * On entry, clears IsTriggerd on each listed WaypointTrigger so those waypoints can fire again. A
 * null array and null entries are skipped.
 */
using Skill.Framework;
using Skill.Framework.Triggers;

public class ResetWaypointTrigger : Trigger
{
    public WaypointTrigger[] Waypoints;

    protected override bool OnEnter(UnityEngine.Collider other)
    {
        if (Waypoints != null)
        {
            for (int i = 0; i < Waypoints.Length; i++)
			{
                if (Waypoints[i] != null)
                    Waypoints[i].IsTriggerd = false;
            }
        }

        return true;
    }
}
