/*
 * Die starts a Delay-second timer and re-enables the component, so that Update can destroy the
 * object once the timer is over.
 */
using Skill.Framework;
using UnityEngine;

public class DelayDead : DynamicBehaviour
{
	public float Delay = 1f;

	private TimeWatch _DelayTW;

	public void Die()
	{
		_DelayTW.Begin(Delay);
		enabled = true;
	}

	protected override void Update()
	{
		if (Global.IsGamePaused) return;

		if (_DelayTW.IsEnabledAndOver)
		{
			_DelayTW.End();
			DestroySelf();
		}

		base.Update();
	}

}
