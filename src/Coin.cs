using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// Behavior of any coins on the map: static or jumped by pipe or question boxes
/// </summary>
public class Coin : DynamicBehaviour
{
	/// <summary>
	/// Particle effect used for moving to score bar
	/// </summary>
	public GameObject Particle;
	/// <summary>
	/// the coin object when forced up
	/// </summary>
	public GameObject UpCoinPrefab;
	public float RotationSpeed = 300;
	
	private Renderer _Renderer;
	/// <summary>
	/// The rotation is shared by every coin, so all coins spin in step.
	/// </summary>
	private static float _Rotation;
	private static Quaternion _RotationQ;
	private static float _LastRotateTime;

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

		// Only the first coin to update in a frame advances the shared angle, using its own
		// RotationSpeed.
		if (_LastRotateTime != Time.time) {
			_Rotation = MathHelper.ClampAngle180(_Rotation + Time.deltaTime * RotationSpeed);
			_RotationQ = Quaternion.Euler(0,_Rotation,0);
			_LastRotateTime = Time.time;
		}
		// Only coins on screen are turned.
		if (_Renderer.isVisible) {
			transform.rotation = _RotationQ;
		}

		base.Update ();
	}
	
	public void AddCoinToScore ()
	{
		// The IsDestroyed check stops a coin from being scored twice.
		if (this.IsDestroyed) return;
		SaveGame.AddCoin (1, true);
		if (Particle != null) {
			CacheManager.Spawn(Particle, transform.position, Particle.transform.rotation);
		}
		DestroySelf();
	}

	public void ForceUp()
	{
		if (this.IsDestroyed) return;
		// The up coin is only a visual. This coin is scored and removed straight away.
		if (UpCoinPrefab != null) {
			CacheManager.Spawn(UpCoinPrefab, transform.position, transform.rotation);
		}
		AddCoinToScore ();
	}
}
