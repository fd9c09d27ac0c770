using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// The behavior of Star when spawning from question boxes
/// </summary>
public class Star : DynamicBehaviour
{
	public float Angle = 45;
	public float UpSpeed = 0.1f;
	public float Speed = 1.5f;
	public float Gravity = -10f;
	public float InvincibleTime = 10f;

	private Renderer _Renderer;
	
	private float _V0SinAlpha;
	private float _V0CosAlpha;
	private float _Time;
	private float _StartY;
	private Vector3 _Direction;
	private TimeWatch _ExplodTW;
	
	/// <summary>
	/// Return <c>true</c> if the star is exploded
	/// </summary>
	/// <value><c>true</c> if is exploded; otherwise, <c>false</c>.</value>
	public bool IsExploded { get; private set; }
	/// <summary>
	/// Return <c>true</c> if the Star is moving
	/// </summary>
	public bool IsMoving { get; private set; }
	/// <summary>
	/// Return <c>true</c> if the star is grabbed
	/// </summary>
	public bool IsGrabbed { get; private set; }
	
	/// <summary>
	/// Start moving the star
	/// </summary>
	private void MoveStar()
	{
		if (IsMoving) return;
		IsMoving = true;
		IsExploded = false;
		// The first arc uses half Speed. Arcs restarted by bounces use the full Speed.
		ResetMove(Angle, Speed * 0.5f);
		_Direction = Vector3.right;
		_Rigidbody.isKinematic = false;
	}
	
	/// <summary>
	/// Grab this instance from Player
	/// </summary>
	public void Grab()
	{
		IsGrabbed = true;
	}
	
	protected override void OnEnable ()
	{
		IsGrabbed = false;
		IsMoving = false;
		IsExploded = false;
		// Resets the state for re-enabled instances. The star stays kinematic until MoveStar runs.
		_ExplodTW.End();
		_Rigidbody.isKinematic = true;
		base.OnEnable ();
	}
	
	protected override void GetReferences ()
	{
		base.GetReferences ();
		_Renderer = GetComponentInChildren<Renderer>();
		_Rigidbody = GetComponent<Rigidbody>();
	}
	
	private void ResetMove(float startAngle, float speed)
	{
		// This constant converts degrees to radians (pi/180).
		float angle = startAngle * Mathf.Deg2Rad; //(startAngle * Mathf.PI/180);
		// These are the launch velocity components. For example, 45 degrees at speed 1.5 gives
		// about 1.06 for each.
		_V0SinAlpha = speed * Mathf.Sin(angle);
		_V0CosAlpha = speed * Mathf.Cos(angle);
		_Time = 0f;
		_StartY = transform.position.y;
		_ExplodTW.End();
	}
	
	private void FixedUpdate()
	{
		if (Global.IsGamePaused) {
			return;
		}
		if (!_ExplodTW.IsEnabled && !IsExploded) {
			// A star that leaves the screen goes back to the cache, and IsExploded is set after a
			// 0.1 second timer.
			if (!_Renderer.isVisible) 
			{
				_ExplodTW.Begin(0.1f);
				CacheManager.DestroyCache(gameObject);
			}
			else if (IsMoving) 
			{
				// The horizontal step is v0cos * dt along _Direction.
				float movement = _V0CosAlpha * Time.deltaTime;
				_Time += Time.deltaTime;
				Vector3 pos = transform.position + _Direction * movement;
				// y = y0 + v0sin*t + 0.5*g*t^2. For example, with 1.06, g -10 and t 0.2, this
				// gives y0 + 0.012.
				pos.y = _StartY + (0.5f * Gravity * _Time + _V0SinAlpha) * _Time;
				_Rigidbody.MovePosition(pos);
			} 
			else 
			{
				Vector3 pos = transform.position;
				// Before it starts moving, the star rises at UpSpeed.
				pos.y += Time.deltaTime * UpSpeed;
				transform.position = pos;
			}
		}
		else if (_ExplodTW.IsOver) 
		{
			_ExplodTW.End();
			IsExploded = true;
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{	
		// Only the first contact point is examined.
		ContactPoint c = collision.contacts[0];
		string otherTag = c.otherCollider.tag;
		
		if (otherTag == "Wall" || otherTag == "Ground" || otherTag == "QBox" || otherTag == "Pipe")
		{
			if (CollisionDirection.IsSide(c))
			{
				_Direction.x *= -1f;
			}
			// A down contact restarts the arc with +Angle, and an up contact with -Angle. Both
			// start from the current height at full Speed.
			if (CollisionDirection.IsDown(c))
			{
				ResetMove(Angle, Speed);
			}
			else if (CollisionDirection.IsUp(c))
			{
				ResetMove(-Angle, Speed);
			}
		}
	}
	
	/// <summary>
	/// The star is exploded
	/// </summary>
	private void Explode()
	{
		IsExploded = true;
		DestroySelf();
	}
}
