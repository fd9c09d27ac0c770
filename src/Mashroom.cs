/*
 * Moves a mushroom pickup sideways through its rigidbody, reversing on side hits or when it stops
 * making progress, and stopping when it touches the player. Move starts the motion with a
 * half-second window during which side hits do not reverse it; ForceUp bumps it upward and points
 * it away from the hit.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

[RequireComponent(typeof(Collider))]
public class Mashroom : DynamicBehaviour
{
	public bool ExtraLife = false;
	public bool Poison = false;
	public bool ExtraMushroom = false;
	public float Speed = 1f;
	
	private Vector3 _PrePosition = Vector3.zero;
	private int _FixedPositionCounter = 3;
	private float _DirectionX = 0f;
	
	public GameObject LightParticle;

	private TimeWatch _DelayColideTW;

	/// <summary>
	/// Return <c>true</c> if Mashroom is currently moving
	/// </summary>
	public bool IsMoving { get; private set; }
	/// <summary>
	/// Return <c>true</c> if Mashroom is grabbed
	/// </summary>
	public bool IsGrabbed { get; private set; }
	
	private void Move()
	{
		if (IsMoving)
		{
			return;
		}
		_DirectionX = 1f;
		IsMoving = true;
		_Rigidbody.isKinematic = false;
		Vector3 pos = transform.position;
		pos.z = 0f;
		transform.position = pos;
		_DelayColideTW.Begin(0.5f);
	}
	
	private void Light()
	{
		if (LightParticle != null) 
		{
			Vector3 pos = transform.position;
			pos.z += 1;
			pos.y += 0.5f;
			CacheManager.Spawn (LightParticle, pos, LightParticle.transform.rotation);
		}
	}
	
	/// <summary>
	/// Grab this instance.
	/// </summary>
	public void Grab()
	{
		IsGrabbed = true;
	}
	
	protected override void OnEnable ()
	{
		IsGrabbed = false;
		base.OnEnable ();
	}
	
	protected override void GetReferences ()
	{
		base.GetReferences ();
		_Rigidbody = GetComponent<Rigidbody>();
	}
	
	private void FixedUpdate()
	{
		if (IsMoving) {
			_Rigidbody.MovePosition (transform.position + new Vector3 (_DirectionX * Speed * Time.deltaTime, 0f, 0f));
			// Stuck check: the counter starts at 3 and drops on each fixed step with no change in
			// position, so the fourth unchanged step in a row (3, 2, 1, 0, -1) flips direction and
			// resets it.
			if (transform.position == _PrePosition) {
				_FixedPositionCounter--;
				if (_FixedPositionCounter < 0) {
					_DirectionX *= -1f;
					_FixedPositionCounter = 3;
				}
			} else {
				_FixedPositionCounter = 3;
			}
			_PrePosition = transform.position;
		}
	}
	
	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject == Player.Instance.gameObject) {
			_DirectionX = 0;
			IsMoving = false;
		} else if (IsMoving && collision.collider.tag != "Player") {
			// Side hits only reverse direction once the timer started in Move has run out and been
			// ended here.
			if (_DelayColideTW.IsEnabledAndOver) {
				_DelayColideTW.End();
			}
			if (!_DelayColideTW.IsEnabled && CollisionDirection.IsSide (collision.contacts [0])) {
				_DirectionX *= -1f;
			}
		}
	}
	
	internal void ForceUp (Vector3 position)
	{
		Vector3 pos = transform.position;
		// A hit from the left sends it right (+1), otherwise left; the 7 units of upward velocity
		// are applied regardless of mass.
		if (position.x < pos.x) {
			_DirectionX = 1;
		} else {
			_DirectionX = -1;
		}
		_Rigidbody.AddForce(0,7,0, ForceMode.VelocityChange);
	}
}
