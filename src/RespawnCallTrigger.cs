/*
 * On entry, makes every RespawnTrigger component on each listed GameObject respawn its enemy, at
 * most once per interval.
 */
using Skill.Framework;
using Skill.Framework.Triggers;
using UnityEngine;

public class RespawnCallTrigger : Trigger
{
    #region Variables

    public GameObject[] Triggers;

    TimeWatch _Interval;

    #endregion



    protected override bool OnEnter(Collider other)
    {
        if (_Interval.IsOver)
        {
            if (Triggers != null)
            {
                for (int i = 0; i < Triggers.Length; i++)
                {
                    // GetComponents returns every RespawnTrigger on the object, including
                    // subclasses such as the flower and turtle variants.
                    RespawnTrigger[] respawnTriggers = Triggers[i].GetComponents<RespawnTrigger>();
                    if (respawnTriggers != null)
                    {
                        for (int k = 0; k < respawnTriggers.Length; k++)
                        {
                            respawnTriggers[k].Respawn();
                        }
                    }
                }
            }
        }

        // The interval restarts on every entry, even an ignored one, so entries spaced closer than
        // 4 keep putting off the next respawn call.
        _Interval.Begin(4, false);

        return true;
    }

}
