/*
 * A hammer-throwing enemy that stands on one of the heights in Levels, moves along x and jumps
 * between neighbouring heights. Update runs a BrosBehavior that has this instance as Controller,
 * along with timers that re-snap the floor and fire the throw animation. FixedUpdate applies the
 * horizontal and vertical motion through the Rigidbody. A jump needs StartJump (physics off,
 * target height set), then EndJump (descent with physics back on), then WaitForGround (landing
 * test).
 */
using Skill.Framework;
using Skill.Framework.Managers;
using System;
using UnityEngine;

public class Bros : Enemy
{
	public Bros Other;

	public float FarTime = 30;

	public float JumpSpeed = 1;

	public float LimitLeft = 1;

	public float LimitRight = 1;

	public Transform HammerSpawnPosition;

	public Transform RootBone;

	public GameObject HammerPrefab;

	public float MinHammerSpeed = 10f;

	public float MaxHammerSpeed = 15f;

	public float[] Levels = new float[] { 0f, 4f, 8f };

	private BrosAnimator _BrosAnimator;

	private BrosBehavior _Behavior;

	private float _JumpSpeed;

	private TimeWatch _FarTimeTW;

	private TimeWatch _JumpTW;

	private TimeWatch _JumpSpeedTW;

	private TimeWatch _SetThrowTW;

	private TimeWatch _SeekTW;

	private TimeWatch _ThrowTW;

	private float _EndJumpY = 0;

	public int SelectedLevelIndex
	{
		get;
		private set;
	}

	public override int Score
	{
		get { return ScoreValues.Bros; }
	}

	protected override bool IgnoreWalls
	{
		get { return true; }
	}

	public override bool BlockEnemies
	{
		get { return true; }
	}

	public bool IsGrounded
	{
		get;
		internal set;
	}

	public float MinX
	{
		get;
		private set;
	}

	public float MaxX
	{
		get;
		private set;
	}

	public bool GoToPlayer
	{
		get { return _FarTimeTW.IsEnabledAndOver; }
	}

	public float SpeedDirection
	{
		get;
		set;
	}

	public bool IsThrowing
	{
		get { return _ThrowTW.IsEnabledButNotOver; }
	}

	public bool CanJump
	{
		get { return _JumpTW.IsOver; }
	}

	protected override void Start()
	{
		base.Start();
		_BrosAnimator = GetComponent<BrosAnimator>();
		_Behavior = new BrosBehavior { ContinuousUpdate = true, Controller = this };
		DetectLevel();
		Vector3 pos = transform.position;
		pos.y = Levels[SelectedLevelIndex];
		transform.position = pos;
		IsGrounded = true;

		// Example: start x 20 with both limits at 1 gives MinX 19.5 and MaxX 20.5. Levels must
		// hold at least one height, because index 0 is read above.
		MinX = pos.x - LimitLeft + 0.5f;
		MaxX = pos.x + LimitRight - 0.5f;
	}

	public void DetectLevel()
	{
		float y;
		Vector3 p = transform.position;
		y = p.y;
		// The closest height wins by absolute difference. The strict comparison keeps the lower
		// index on ties, and a height 1000 or more away is never picked. Example: y 5.2 with
		// Levels 0, 4, 8 gives differences 5.2, 1.2 and 2.8, so the index is 1.
		float selectedDif = 1000;
		SelectedLevelIndex = 0;
		for (int i = 0; i < Levels.Length; i++)
		{
			float dif = Mathf.Abs(y - Levels[i]);
			if (dif < selectedDif)
			{
				selectedDif = dif;
				SelectedLevelIndex = i;
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		_FarTimeTW.Begin(FarTime);
	}

	public override void OnDie(int scoreFactor = 1)
	{
		base.OnDie(scoreFactor);
		_Animator.speed = 1;
		_BrosAnimator.Dead.Set();
	}

	protected override void FixedUpdate()
	{
		if (Global.IsGamePaused) return;
		if (!IsDead)
		{
			Vector3 pos = transform.position;
			pos.x += Time.deltaTime * this.Speed * SpeedDirection;

			// Vertical motion waits for the 0.5 s delay begun in StartJump. The clamp stops the
			// rise at _EndJumpY, and the negative speed set by EndJump carries it down.
			if (!IsGrounded && _JumpSpeedTW.IsOver)
			{
				pos.y += Time.deltaTime * _JumpSpeed;

				if (pos.y > _EndJumpY)
				{
					pos.y = _EndJumpY;
				}
			}

			Rigidbody.MovePosition(pos);
		}
	}


	private void Seek()
	{
		DetectLevel();
		Vector3 pos = transform.position;
		pos.y = Levels[SelectedLevelIndex];
		transform.position = pos;
	}

	protected override void Update()
	{
		if (Global.IsGamePaused) return;

		if (!IsDead)
		{
			if (_SeekTW.IsEnabledAndOver)
			{
				_SeekTW.End();
				Seek();
			}

			// Fires at the 0.8 s or 1 s mark chosen in StartJump and clears the Jump parameter as
			// the throw plays.
			if (_SetThrowTW.IsEnabledAndOver)
			{
				_SetThrowTW.End();
				_BrosAnimator.Throw.Set();
				_BrosAnimator.Jump.Value = 0;
			}

			_Behavior.Update();

			_BrosAnimator.IsGrounded.Value = IsGrounded;

			SetAnimatorSpeed();

			if (Player.Instance != null)
			{
				Vector3 pPos = Player.Instance.transform.position;
				Vector3 selfPos = transform.position;

				if (pPos.x < selfPos.x && this._FaceDirectionX > 0)
				{
					SetFaceDirection(-1, false);
				}
				else if (pPos.x > selfPos.x && this._FaceDirectionX < 0)
				{
					SetFaceDirection(1, false);
				}
			}
		}

		base.Update();
	}

	private void LateUpdate()
	{
		if (!IsDead)
		{
			RootBone.position = RootBone.position.Modify(null, null, -1f);
		}
	}

	private void SetAnimatorSpeed()
	{
		// Unity's Mathf.Sign returns 1 for zero, so this is 1 when moving the way it faces or
		// standing still, and -1 when backing away. Example: SpeedDirection -1 while facing +1
		// gives -1.
		this._BrosAnimator.Speed.Value = Mathf.Sign(this.SpeedDirection) * Mathf.Sign(_FaceDirectionX);
	}

	private void Hammer()
	{
		Vector3 spawnPos = HammerSpawnPosition.position;
		spawnPos.z = -1;
		GameObject go = CacheManager.Spawn(HammerPrefab, spawnPos, HammerPrefab.transform.rotation, true);

		// The hammer flies the way the Bros faces, at a random speed between MinHammerSpeed and
		// MaxHammerSpeed. Its spin keeps its magnitude but takes the sign opposite to the facing,
		// and Move is called only after both are set.
		GravityMover mover = go.GetComponent<GravityMover>();
		mover.MoveDirection = new Vector3(this._FaceDirectionX, 0, 0);
		mover.Speed = UnityEngine.Random.Range(MinHammerSpeed, MaxHammerSpeed);

		Rotator rotator = go.GetComponent<Rotator>();
		rotator.Speed = Mathf.Abs(rotator.Speed) * -this._FaceDirectionX;

		mover.Move();
	}

	public void Throw()
	{
		if (!IsDead)
		{
			_BrosAnimator.Throw.Set();
			_ThrowTW.Begin(0.2f);
		}
	}

	private void LevelUp()
	{
		SelectedLevelIndex = Mathf.Min(Levels.Length - 1, SelectedLevelIndex + 1);
	}

	private void LevelDown()
	{
		SelectedLevelIndex = Mathf.Max(0, SelectedLevelIndex - 1);
	}

	public void StartJump(int level)
	{
		_JumpTW.Begin(3f);
		_SeekTW.Begin(2f);
		_JumpSpeedTW.Begin(0.5f);

		DetectLevel();
		float floorY = Levels[SelectedLevelIndex];

		// Example: with Levels 0, 4, 8 and standing at 4, a jump up targets index 2 and rises to
		// 8.5. A jump down targets index 0 but first rises to 5, one unit above the current floor.
		if (level > 0)
		{
			LevelUp();
			_EndJumpY = Levels[SelectedLevelIndex] + 0.5f;
			_SetThrowTW.Begin(0.8f);
		}
		else
		{
			LevelDown();
			_EndJumpY = floorY + 1;
			_SetThrowTW.Begin(1f);
		}

		_JumpSpeed = JumpSpeed;
		// During flight x and z are frozen and collisions and gravity are off, so the Bros passes
		// through floors while FixedUpdate sets y.
		Rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
		_BrosAnimator.Jump.Value = 1;
		Rigidbody.detectCollisions = false;
		Rigidbody.useGravity = false;

		IsGrounded = false;
	}

	public bool IsJumping
	{
		get
		{
			// This is also true once the 3 s _JumpTW has run out, even if that height was never
			// reached.
			return transform.position.y < _EndJumpY || _JumpTW.IsEnabledAndOver;
		}
	}

	public void EndJump()
	{
		_JumpSpeed = -5;
		_BrosAnimator.Jump.Value = -1;
		Rigidbody.detectCollisions = true;
		Rigidbody.useGravity = true;
	}

	public void WaitForGround()
	{
		Rigidbody.useGravity = true;
		// Any height up to 0.2 above the target counts as landed. Landing unfreezes x so
		// horizontal motion resumes; until then collisions stay off.
		if (transform.position.y <= Levels[SelectedLevelIndex] + 0.2f)
		{
			IsGrounded = true;
			_JumpSpeed = 0;
			_BrosAnimator.Jump.Value = 0;
			Rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
			Rigidbody.detectCollisions = true;
		}
		else
		{
			IsGrounded = false;
			Rigidbody.detectCollisions = false;
		}
	}

	private void OnDrawGizmos()
	{
		Vector3 pos = transform.position;
		Gizmos.color = Color.blue;
		if (Levels != null)
		{
			for (int i = 0; i < Levels.Length; i++)
			{
				Vector3 p1 = new Vector3(pos.x - LimitLeft, Levels[i], 0);
				Vector3 p2 = new Vector3(pos.x + LimitRight, Levels[i], 0);
				Gizmos.DrawLine(p1, p2);

				Gizmos.DrawLine(p1, p1 + new Vector3(0, 0.5f, 0));
				Gizmos.DrawLine(p2, p2 + new Vector3(0, 0.5f, 0));
			}

		}
	}


	protected override void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.tag == "Enemy")
		{
			TurtleShell turtleShell = collision.collider.GetComponent<TurtleShell>();
			// Moving shells are left to collide normally. Any other enemy collider that is enabled
			// and active is passed to IgnoreCollision.
			if (turtleShell != null && turtleShell.IsMoving)
			{
				return;
			}
			MetShell metShell = collision.collider.GetComponent<MetShell>();
			if (metShell != null && metShell.IsMoving)
			{
				return;
			}

			if (collision.collider.enabled && collision.collider.gameObject.activeInHierarchy)
			{
				IgnoreCollision(collision.collider);
			}
		}
	}


}
