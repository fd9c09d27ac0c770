/*
 * A cloud enemy worth no score that carries a Jugem child and hovers near the camera. While the
 * player lives, FixedUpdate swings it between targets left and right of the camera through x
 * smoothing. Once _GoAway is set, it drifts left instead. Update sends it away near the flagpole
 * or when its Jugem dies. After RevivalTime, Revival puts it back just past the right edge of the
 * view with a new Jugem.
 */
using Skill.Framework;
using Skill.Framework.Managers;
using UnityEngine;

public class Cload : Enemy
{
	public Transform JugemPosition;

	public float PlayerOffset = 1f;

	public float SmoothTime = 2f;

	public GameObject JugemPrefab;

	public float MaxSmoke = 3;

	public float MinSmoke = 1;

	public float SmokeVelocity = 2;

	public ParticleSystem Smoke;

	public float RevivalTime = 25;

	private bool _GoAway;

	private Jugem _Jugem;

	private DeadDistance _DeadDistance;

	private bool _Left;

	private Smoothing _SmoothingX;

	private SmoothingParameters _SmoothingParameters;

	private TimeWatch _RevivalTW;

	public void GoAway()
	{
		_GoAway = true;
		_DeadDistance.Disabled = false;
		_DeadDistance.enabled = true;
	}

	public override int Score
	{
		get
		{
			return 0;
		}
	}

	protected override void Start()
	{
		base.Start();
		_FaceDirectionY = -0.3f;
		SetFaceDirection(-0.2f, true);
		_SmoothingParameters = new SmoothingParameters();
		_Left = true;
		_SmoothingX.Reset(transform.position.x);

		Revival();
		this._LockZ = 1;
	}

	protected override void GetReferences()
	{
		base.GetReferences();
		_DeadDistance = GetComponent<DeadDistance>();
	}

	protected override void Update()
	{
		if (Global.IsGamePaused) return;

		if (!_GoAway && Player.Instance != null)
		{
			if (Flagpole.Instance != null)
			{
				Vector3 pos = transform.position;
				if (pos.x > Flagpole.Instance.transform.position.x - 15)
				{
					GoAway();
				}
			}

			if (_Jugem.IsDead)
			{
				GoAway();
				// GoAway has just re-enabled DeadDistance, and here Disabled is set back to true.
				// While _GoAway holds this block is skipped, so the revival timer starts only
				// once.
				_DeadDistance.Disabled = true;

				if (RevivalTime > 0)
				{
					_RevivalTW.Begin(RevivalTime);
				}
			}
		}

		if (_RevivalTW.IsEnabledAndOver)
		{
			if (Flagpole.Instance != null)
			{
				Vector3 pos = transform.position;
				// It respawns only if more than 20 units left of the flagpole.
				// Otherwise the timer is re-armed for 1000 s.
				if (pos.x > Flagpole.Instance.transform.position.x - 20)
				{
					_RevivalTW.Begin(1000);
					GoAway();
				}
				else
				{
					_RevivalTW.End();
					Revival();
				}
			}
			else
			{
				_RevivalTW.End();
				Revival();
			}
		}

		base.Update();
	}

	protected override void FixedUpdate()
	{
		if (!_GoAway && !IsDead && Player.Instance != null && !Player.Instance.IsDead)
		{
			Vector3 pPos = Player.Instance.transform.position;
			Vector3 selfPos = transform.position;
			Vector3 camPos = Camera.main.transform.position;
			float targetX;
			// Targets sit 60% of the half view width either side of the camera. For example,
			// camera x 50 and half width 10 give leftX 44 and rightX 56.
			float offset = PlayerCamera.Instance.FrustumHalfWidth * 0.6f;
			float leftX = camPos.x - offset;
			float rightX = camPos.x + offset;

			// The left target is used only while the player is nearly still. A player moving right
			// pushes the target ahead by DeltaMove.
			if (this._Left && Player.Instance.DeltaMove < 0.1f)
			{
				targetX = leftX;
			}
			else
			{
				targetX = rightX;
			}
			if (Player.Instance.DeltaMove > 0)
			{
				targetX += Player.Instance.DeltaMove;
			}

			_SmoothingX.Target = targetX;

			// Catch-up uses 30% of SmoothTime (0.6 s with the default of 2) when the player moves
			// right and is more than PlayerOffset ahead.
			if (Player.Instance.DeltaMove > 0.01f && pPos.x - selfPos.x > PlayerOffset)
			{
				_SmoothingParameters.SmoothTime = SmoothTime * 0.3f;
			}
			else
			{
				_SmoothingParameters.SmoothTime = SmoothTime;
			}

			_SmoothingX.Update(_SmoothingParameters);
			selfPos.x = _SmoothingX.Current;
			transform.position = selfPos;

			// The flag flips within 0.5 of the edge being chased, so the cloud sweeps back and
			// forth.
			if (_Left && selfPos.x < leftX + 0.5f)
			{
				_Left = false;
			}
			else if (!_Left && selfPos.x > rightX - 0.5f)
			{
				_Left = true;
			}

			if (_FaceDirectionX < 0 && pPos.x > selfPos.x)
			{
				SetFaceDirection(0.2f, false);
			}
			else if (_FaceDirectionX > 0 && pPos.x < selfPos.x)
			{
				SetFaceDirection(-0.2f, false);
			}

			if (Smoke != null)
			{
				var emission = Smoke.emission;
				// Mathf.Lerp clamps its fraction to 0..1, so the rate peaks once the gap reaches
				// twice PlayerOffset. With the defaults, a gap of 1 gives a fraction of 0.5 and a
				// rate of 2.
				emission.rateOverTime = Mathf.Lerp(MinSmoke, MaxSmoke
					, (Mathf.Abs(_SmoothingX.Target - _SmoothingX.Current) / PlayerOffset) * 0.5f);

				var velocity = Smoke.velocityOverLifetime;
				velocity.enabled = true;
				velocity.space = ParticleSystemSimulationSpace.Local;
				// Smoke drifts along x opposite to the way the cloud faces.
				velocity.x = SmokeVelocity * transform.forward.x * -1;
			}
		}

		// This drift also runs after death and stops 20 units left of the camera.
		if (_GoAway)
		{
			Vector3 pos = transform.position;
			if (pos.x > Camera.main.transform.position.x - 20)
			{
				pos = transform.position;
				pos.x -= Speed * Time.deltaTime;
				transform.position = pos;
			}
		}
	}


	private void CreateJugem()
	{
		if (JugemPrefab != null)
		{
			GameObject go = Instantiate(JugemPrefab, this.JugemPosition.position, this.JugemPosition.rotation);
			// Parenting makes the Jugem move with the cloud.
			go.transform.parent = this.transform;
			_Jugem = go.GetComponent<Jugem>();
		}
	}


	private void Revival()
	{
		Vector3 pos = transform.position;
		// Example: camera x 50 and half width 10 place the cloud at 62. Resetting the smoothing
		// stops it gliding back from its old position.
		pos.x = PlayerCamera.Instance.transform.position.x + PlayerCamera.Instance.FrustumHalfWidth + 2;
		transform.position = pos;
		this._SmoothingX.Reset(pos.x);

		_GoAway = false;
		CreateJugem();
	}

}
