using UnityEngine;
using Skill.Framework;

/// <summary>
/// The bahavior of rotating coins from the QBox with motion
/// </summary>
public class RotateCoin : DynamicBehaviour  
{
	public Vector3 RotationSpeed;

	private Renderer _Renderer;
	
	protected override void GetReferences ()
	{
		base.GetReferences ();
		_Renderer = GetComponentInChildren<Renderer> ();
	}

	protected override void Update ()
	{
		if (Global.IsGamePaused) {
			return;
		}
		// Only coins on screen are turned, by RotationSpeed degrees per second around the world
		// axes.
		if (_Renderer.isVisible) {
			transform.Rotate (RotationSpeed * Time.deltaTime, Space.World);
		}
		base.Update ();
	}
}
