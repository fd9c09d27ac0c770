/*
 * Registers the Throw, Dead and DecideThrow animator triggers after the base parameters, and
 * exposes each through a property that only this class sets.
 */
using UnityEngine;
using Skill.Framework;

class JugemAnimator : AnimatorManager
{
    public TriggerParameter Throw { get; private set; }
    public TriggerParameter Dead { get; private set; }
    public TriggerParameter DecideThrow { get; private set; }

	protected override void CreateParameters()
    {
        base.CreateParameters();
        
		Throw = CreateTriggerParameter( "Throw" );
		Dead = CreateTriggerParameter( "Dead" );
		DecideThrow = CreateTriggerParameter( "DecideThrow" );
	}
}
