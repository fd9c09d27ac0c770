using Skill.Framework;
using UnityEngine;

/// <summary>
/// مرگ چشمک زن دروغی
/// </summary>
public class BlinkDead : DynamicBehaviour
{
	#region Configs

	/// <summary>
	/// زمان مرگ
	/// </summary>
	public float DeadTime = 2;
	/// <summary>
	/// فاصله بین چشمک ها
	/// </summary>
	public float BlinkStep = 0.1f;
	/// <summary>
	/// تأخیر قبل از شروع فعالیت
	/// </summary>
	public float Delay = 1;

	#endregion Configs

	TimeWatch _DelayTW;
	TimeWatch _DeadTW;
	TimeWatch _StepTW;
	Renderer[] _Renderers;

	bool _IsDead;
	public void Die()
	{
		_DelayTW.Begin(Delay);
		_IsDead = true;
		enabled = true;
	}
	protected override void Awake()
	{
		base.Awake();
		// Stays off until Die() turns it on.
		enabled = false;
		_IsDead = false;
		_Renderers = GetComponentsInChildren<Renderer>();
	}
	protected override void Update()
	{
		if (Global.IsGamePaused) return;
		if (_IsDead)
		{
			if (_DelayTW.IsEnabled)
			{
				if (_DelayTW.IsOver)
				{
					_DelayTW.End();
					_DeadTW.Begin(DeadTime);
				}
			}
			else
			{
				// _DeadTW starts only once the delay ends, so total time is Delay + DeadTime. With
				// 2 and 0.1, the renderers toggle about 20 times.
				if (_DeadTW.IsOver)
				{
					DestroySelf();
				}
				else if (_StepTW.IsOver)
				{
					foreach (var renderer in _Renderers) renderer.enabled = !renderer.enabled;
					_StepTW.Begin(BlinkStep);
				}
			}
		}
		else
		{
			// Switches itself off if enabled without Die().
			enabled = false;
		}
		base.Update();
	}
}
