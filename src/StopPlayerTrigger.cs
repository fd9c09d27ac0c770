/*
 * On entry, turns off jump and move input and clears ForceRight, halting the player's control.
 */
using Skill.Framework;
using Skill.Framework.Triggers;
using UnityEngine;

public class StopPlayerTrigger : Trigger
{
    protected override bool OnEnter(Collider other)
    {
        GameInput.DisableJump = true;
        GameInput.DisableMove = true;
        GameInput.ForceRight = false;

        return true;
    }
}
