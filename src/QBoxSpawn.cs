using UnityEngine;
using Skill.Framework;

/// <summary>
/// Base class for all question boxes that can spawn something for player
/// </summary>
public abstract class QBoxSpawn : QBox
{
	public Material DeactiveMat;
	public AudioClip Apears;
	public float Delay = 0.1f;

	private bool _Acted;
	private TimeWatch _DelayTW;

	/// <summary>
	/// Spawn the prefab from the object.
	/// </summary>
	protected abstract void Spawn();
	/// <summary>
	/// Get the prefab of prefab that spawned
	/// </summary>
	public abstract GameObject GetPrefab ();

	public bool IsActed
	{
		get
		{
			return _Acted;
		}
	}
	
	/// <summary>
	/// Only the first hit counts. Later calls return false, so callers can tell that nothing
	/// happened.
	/// </summary>
	public override bool Act ()
	{
		if (_Acted) 
		{
			return false;
		}
		_Acted = true;
		// Spawning is deferred by Delay seconds (0.1 by default) and happens in Update.
		_DelayTW.Begin(Delay);
		if (Mover != null) 
		{
			Mover.enabled = true;
		}
		Renderer rend = GetComponentInChildren<Renderer>();
		if (rend != null) 
		{
			rend.material = DeactiveMat;
		}
		enabled = true;
		CheckAbove();
		MakeSaveObjectDeactive();
		return true;
	}

	protected override void Update ()
	{
		// While the game is paused, the timer is not checked and the base update is skipped.
		if (Global.IsGamePaused) {
			return;
		}
		// The timer is ended before Spawn, so Spawn runs once. Update then switches itself off
		// again.
		if (_DelayTW.IsEnabledAndOver) {
			_DelayTW.End ();
			Spawn();
			enabled = false;
		}
		
		base.Update ();
	}
}
