using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;
using UnityEngine.SceneManagement;

/// <summary>
/// لاک پشت کلان
/// </summary>
public class Bowser : Enemy
{
	#region Configs
	/// <summary>
	/// نقطه پای راست
	/// </summary>
	public Transform RightFoot;
	/// <summary>
	/// نقطه پای چپ
	/// </summary>
	public Transform LeftFoot;
	/// <summary>
	/// نقطه ایجاد گلوله آتش
	/// </summary>
	public Transform FireSpawnPosition;
	/// <summary>
	/// گرد و خاک هنگام برخورد پا به زمین
	/// </summary>
	public GameObject FootDustPrefab;
	/// <summary>
	/// گرفد و خاک هنگام پریدن
	/// </summary>
	public GameObject JumpDustPrefab;
	/// <summary>
	/// گلوله آتش
	/// </summary>
	public GameObject FirePrefab;
	/// <summary>
	/// تصویر پرش گدبوم به داخل گدازه
	/// </summary>
	public GameObject SplashLavaPrefab;
	/// <summary>
	/// لرزش دوربین هنگام برخورد پا به زمین
	/// </summary>
	public CameraShakeParams FootShake;
	/// <summary>
	/// لرزش دوربین هنگام پرش
	/// </summary>
	public CameraShakeParams JumpShake;

	/// <summary>
	/// سرعت گلوله آتش که از دهن بومر خارج می شود
	/// </summary>
	public float BulletSpeed = 7;
	/// <summary>
	/// مقیاس پرش بومر
	/// </summary>
	public float JumpScale = 1;
	/// <summary>
	/// حاله راه رفت بومر را محدود می کند به سمت چپ
	/// </summary>
	public float LimitLeft = 1;
	/// <summary>
	/// حاله راه رفت بومر را محدود می کند به سمت راست
	/// </summary>
	public float LimitRight = 1;

	/// <summary>
	/// حالت های رفتاری بومر
	/// </summary>
	public enum BowserState
	{
		/// <summary>
		/// معطل
		/// </summary>
		Idle,
		/// <summary>
		/// راه میزود
		/// </summary>
		Walk,
		/// <summary>
		/// آتش به سمت والند
		/// </summary>
		Fire,
		/// <summary>
		/// می پرد
		/// </summary>
		Jump
	}

	/// <summary>
	/// پارامترهای حالت های بومر
	/// </summary>
	[System.Serializable]
	public struct StateChance
	{
		/// <summary>
		/// فقط برای خوانایی
		/// </summary>
		public string Name;
		/// <summary>
		/// نوع حالت
		/// </summary>
		public BowserState State;
		/// <summary>
		/// چگالی همریختن با حالت های دیگر
		/// </summary>
		public float Weight;
	}
	/// <summary>
	/// حالت های رفتاری بومر
	/// </summary>
	public StateChance[] StateChances = new StateChance[]
	{
		#region Default Values
		new StateChance()
		{
			Name = "Fire",
			State = BowserState.Fire,
			Weight = 5,
		},
		new StateChance()
		{
			Name = "Jump",
			State = BowserState.Jump,
			Weight = 2,
		},
		new StateChance()
		{
			Name = "Idle",
			State = BowserState.Idle,
			Weight = 1,
		},
		#endregion End Default
	};

	/// <summary>
	/// سرعت بندی حرکت بومر
	/// </summary>
	public SmoothingParameters SpeedSmoothing;

	/// <summary>
	/// مدت زمان حالت ایستاده
	/// </summary>
	public float IdleTime = 2;

	/// <summary>
	/// ارتفاع گدازه
	/// </summary>
	public float LavaHeight = -1;

	#endregion

	/// <summary>
	/// انیمیاتور بومر
	/// </summary>
	BowserAnimator _BowserAnimator;
	/// <summary>
	/// حالت فعلی
	/// </summary>
	BowserState _State = BowserState.Idle;
	/// <summary>
	/// زمان سنج حالت
	/// </summary>
	TimeWatch _StateTW;
	/// <summary>
	/// می تواند باشد فعل یک یا دو 
	/// نوع آتش
	/// </summary>
	int _FireValue;
	/// <summary>
	/// جهت حرکت بومر چپ یا راست
	/// </summary>
	float _MoveDirection;
	/// <summary>
	/// جهت حرکت بومر 1 یا -1
	/// </summary>
	int _WalkDirection;
	/// <summary>
	/// موقعیت ی محوری که بومر از آنجا شروع کرده حرکت کند
	/// </summary>
	float _StartY;
	/// <summary>
	/// محوره ایکس موقعیت فعلی پلیر
	/// </summary>
	float _PlayerPosition;
	/// <summary>
	/// محور ایکس موقعیت فعلی بومر
	/// </summary>
	float _BowserPosition;
	/// <summary>
	/// پارمتر های سرعت
	/// </summary>
	Smoothing _Speed;
	/// <summary>
	/// آوا کلان
	/// </summary>
	BowserSounds _Sounds;
	/// <summary>
	/// آیا پریده است
	/// </summary>
	bool _Jumped;
	/// <summary>
	/// آیا در حالت مردن است
	/// </summary>
	bool _IsDieing;
	/// <summary>
	/// آیا در گدازه افتاده است
	/// </summary>
	bool _LavaSplash;
	/// <summary>
	/// تعداد گلوله آتش پرتاب شده
	/// </summary>
	int _FireCount;

	/// <summary>
	/// نمونه بومر
	/// </summary>
	public static Bowser Instance { get; private set; }
	/// <summary>
	///  حاله فعلی بومر
	/// </summary>
	public BowserState State { get { return _State; } }

	/// <summary>
	/// حداقل محوره ایکس که حرکت بومر می تواند باشد
	/// </summary>
	public float MinX { get; private set; }
	/// <summary>
	/// حداکثر محوره ایکس که حرکت بومر باشد
	/// </summary>
	public float MaxX { get; private set; }

	/// <summary>
	/// اگر درست باشد وقتی زدی بهش مال توست
	/// </summary>
	public bool AllowFight { get; set; }
	/// <summary>
	/// آیا در حالت مردن است
	/// </summary>
	public bool IsDieing { get { return _IsDieing; } }
	/// <summary>
	/// امتیاز بومر
	/// </summary>
	public override int Score
	{
		get { return ScoreValues.Boss; }
	}
	/// <summary>
	/// آیا این بومر اصلی است
	/// </summary>
	public bool Main = true;

	protected override void Awake()
	{
		// Only the Main boss becomes Instance, and before base.Awake runs.
		if (Main) Instance = this;
		base.Awake();
	}
	protected override void Start()
	{
		base.Start();
		_BowserAnimator = GetComponent<BowserAnimator>();

		GoToIdle();
		// Overrides the IdleTime that GoToIdle just set, so the first decision comes after 0.2
		// seconds.
		_StateTW.Begin(0.2f);
		AllowFight = true;

		_StartY = transform.position.y;
		{
			Vector3 position = transform.position;
			// Walk limits are inset 0.5 from the drawn gizmo range.
			MinX = position.x - LimitLeft + 0.5f;
			MaxX = position.x + LimitRight - 0.5f;
			_FaceDirectionX = -1;
			// Lerp clamps t, so health of 200 or less gives 1.6, 600 or more gives 2.2.
			_BowserAnimator.JumpSpeed.Value = Mathf.Lerp(1.6f, 2.2f, (Health - 200) / 400);
		}
	}

	protected override void GetReferences()
	{
		base.GetReferences();
		_Sounds = GetComponent<BowserSounds>();
	}

	/// <summary>
	/// آماده سازی برای مردن
	/// </summary>
	public void DeadReady()
	{
		_BowserAnimator.Dead.Value = 1;
		_IsDieing = true;
		DisableColliders();
		if (Rigidbody != null)
			Rigidbody.isKinematic = true;
	}
	/// <summary>
	/// عملیات مرگ
	/// </summary>
	/// <param name="scoreFactor">امتیاز</param>
	public override void OnDie(int scoreFactor = 1)
	{
		// Guards against a second death awarding score twice.
		if (IsDead) return;

		IsDead = true;
		_BowserAnimator.Dead.Value = 2;
		DisableColliders();

		if (Rigidbody != null)
			Rigidbody.isKinematic = true;

		Kill kill = GetComponent<Kill>();

		if (kill != null)
		{
			kill.DisableSound();
			kill.Die();
		}

		// scoreFactor only decides whether score is given; the amount is Score times the level's
		// world number (GetLevelInfo gives the world and the part of the level's name).
		if (scoreFactor > 0)
		{
			int world;
			int part;
			SaveGame.GetLevelInfo(SceneManager.GetActiveScene().name,out world,out part);
			SaveGame.AddScore(Score * world);
		}

		SaveGame.AddEnemy(Type);

		if (_Animator != null)
		{
			_Animator.speed = 1;
		}

		_Sounds.PlayFall();
		_Sounds.PlayDead();
	}

	void OnAnimatorIK(int layerIndex)
	{
		if (!IsDead && _BowserAnimator.Dead.Value == 0)
		{
			SetLook();
		}
	}

	protected override void Update()
	{
		if (Global.IsGamePaused) return;

		// A nonzero Dead value (1 from DeadReady, 2 from OnDie) stops all walking, deciding and
		// turning.
		if (!IsDead && _BowserAnimator.Dead.Value == 0)
		{
			_PlayerPosition = Player.Instance.transform.position.x;
			_BowserPosition = transform.position.x;

			Decide();

			if (_State == BowserState.Walk)
			{
				_Speed.Target = Speed;
			}
			else if (_State == BowserState.Jump)
			{
				// Horizontal speed only during the airborne part of the jump; take-off and landing
				// snap speed to zero instead of easing.
				if (_BowserAnimator.JumpInAirState.IsRelevant)
				{
					_Speed.Target = Speed;
				}
				else
				{
					_Speed.Reset(0);
				}
			}
			else
			{
				_Speed.Reset(0);
			}
			_Speed.Update(SpeedSmoothing);

			Vector3 pos = transform.position + new Vector3(_Speed.Current * _MoveDirection * Time.deltaTime, 0, 0);
			// Y is set entirely by the animator's Height curve above _StartY, not by physics.
			pos.y = _StartY + _BowserAnimator.Height.Value * JumpScale;
			transform.position = pos;

			// One-unit dead zone so the boss does not flip back and forth while the player stands
			// near it.
			if (_FaceDirectionX > 0f && _PlayerPosition < pos.x - 1f)
			{
				SetFaceDirection(-1);
			}
			else if (_FaceDirectionX < 0f && _PlayerPosition > pos.x + 1f)
			{
				SetFaceDirection(1);
			}
		}
		else if (!_LavaSplash && Lava.Instance != null)
		{
			Vector3 position = transform.position;
			// _LavaSplash makes the splash happen once per fall.
			if (position.y < LavaHeight)
			{
				Lava.Instance.MakeSplash(position.x, -10);
				_LavaSplash = true;


				if (SplashLavaPrefab != null)
				{
					CacheManager.Spawn(SplashLavaPrefab, position + new Vector3(0, 0.8f, -1), Quaternion.identity);
				}
			}
		}

		base.Update();
	}
	/// <summary>
	/// محل نگاه بومر
	/// </summary>
	void SetLook()
	{
		if (!Player.Instance.IsDead)
		{
			if (_BowserPosition < _PlayerPosition && _FaceDirectionX < 0f)
			{
				SetFaceDirection(1);
			}
			else if (_BowserPosition > _PlayerPosition && _FaceDirectionX > 0f)
			{
				SetFaceDirection(-1);
			}
			_Animator.SetLookAtPosition(Player.Instance.transform.position + new Vector3(0, 0.5f, -8));
			// The middle look weight grows with distance: 0.2 at zero, 0.8 at 5 units or more,
			// e.g. 0.5 at 2.5.
			_Animator.SetLookAtWeight(1, 0.2f, Mathf.Lerp(0.2f, 0.8f, Mathf.Abs((_PlayerPosition - _BowserPosition) / 5f)), 0.6f);
		}
		else
		{
			_Animator.SetLookAtWeight(0);
		}
	}
	/// <summary>
	/// تصمیم گیری رفتار بومر
	/// </summary>
	void Decide()
	{
		if (_IsDieing || Player.Instance.IsDead)
		{
			if (_State != BowserState.Idle) GoToIdle();
			return;
		}

		// The timer is only a minimum stay; Walk, Fire and Jump also wait until their animator
		// state is no longer relevant.
		if (_StateTW.IsOver)
		{
			switch (_State)
			{
				case BowserState.Idle:
					{
						// With AllowFight false the boss stays idle and re-checks every IdleTime.
						if (AllowFight)
							GoToWalk();
					}
					break;
				case BowserState.Walk:
					{
						if (!_BowserAnimator.WalkState.IsRelevant)
						{
							_MoveDirection = 0;
							switch (GetRandomState())
							{
								case BowserState.Idle:
									GoToIdle();
									break;
								case BowserState.Fire:
									GoToFire();
									break;
								case BowserState.Jump:
									GoToJump();
									break;
							}
						}
					}
					break;
				case BowserState.Fire:
					{
						if (!_BowserAnimator.FireState.IsRelevant)
							GoToWalk();
					}
					break;
				case BowserState.Jump:
					{
						if (!_BowserAnimator.JumpState.IsRelevant)
							GoToWalk();
					}
					break;
			}
		}
	}

	/// <summary>
	/// بر حسب وزن ها حالت مجازی برای بومر
	/// </summary>
	/// <returns>حالت مجازی بومر</returns>
	BowserState GetRandomState()
	{
		BowserState result = BowserState.Idle;

		float chance = 0f;
		for (int i = 0; i < StateChances.Length; i++)
		{
			chance += StateChances[i].Weight;
		}

		// Weighted pick. With the defaults 5, 2, 1 (sum 8), a value below 5 gives Fire, 5 to 7
		// Jump, 7 to 8 Idle. If every weight is zero, nothing matches and Idle is kept.
		float value = Random.Range(0f, chance);

		for (int i = 0; i < StateChances.Length; i++)
		{
			if (value < StateChances[i].Weight)
			{
				result = StateChances[i].State;
				break;
			}
			value -= StateChances[i].Weight;
		}

		// Two jumps in a row are not allowed: a second Jump becomes Fire.
		if (result == BowserState.Jump && _Jumped)
		{
			result = BowserState.Fire;
			_Jumped = false;
		}

		return result;
	}
	/// <summary>
	/// کنترلر حالتی بومر
	/// </summary>
	void GoToIdle()
	{
		_StateTW.Begin(IdleTime);
		_State = BowserState.Idle;
		_BowserAnimator.Walk.Value = 0;
		_BowserAnimator.Fire.Value = 0;
		_BowserAnimator.Dead.Value = 0;
		_MoveDirection = 0;
	}
	/// <summary>
	/// کنترلر حالتی بومر
	/// </summary>
	void GoToWalk()
	{
		_State = BowserState.Walk;
		_StateTW.Begin(1f);
		GetNextMoveDirection();
		_BowserAnimator.Walk.Value = _WalkDirection;
	}
	/// <summary>
	/// کنترلر حالتی بومر
	/// </summary>
	void GoToFire()
	{
		_Jumped = false;
		_State = BowserState.Fire;
		_StateTW.Begin(1f);
		// Alternates between 1 and 2; the first fire uses 1 because the field starts at 0.
		if (_FireValue == 1)
		{
			_FireValue = 2;
		}
		else
		{
			_FireValue = 1;
		}
		_MoveDirection = 0;
		_BowserAnimator.Fire.Value = _FireValue;
	}
	/// <summary>
	/// کنترلر حالتی بومر
	/// </summary>
	void GoToJump()
	{
		_Jumped = true;
		_State = BowserState.Jump;
		_StateTW.Begin(1f);
		GetNextMoveDirection();
		_BowserAnimator.Jump.Set();
	}
	/// <summary>
	///گرفتن جهت بعدی حرکت بومر
	/// </summary>
	void GetNextMoveDirection()
	{
		float margin = 1.5f;

		// Mathf.Sign returns 1 for zero, so the result is always 1 or -1.
		_MoveDirection = Mathf.Sign(Random.Range(-1f, 1f));
		// Within 1.5 of a limit the direction is forced back toward the middle.
		if (_MoveDirection < 0 && _BowserPosition < MinX + margin)
		{
			_MoveDirection = 1;
		}
		else if (_MoveDirection > 0 && _BowserPosition > MaxX - margin)
		{
			_MoveDirection = -1;
		}

		// _WalkDirection is 1 when moving toward the player and -1 when backing away.
		if (_PlayerPosition < _BowserPosition)
		{
			if (_MoveDirection < 0)
			{
				_WalkDirection = 1;
			}
			else
			{
				_WalkDirection = -1;
			}
		}
		else
		{
			if (_MoveDirection < 0)
			{
				_WalkDirection = -1;
			}
			else
			{
				_WalkDirection = 1;
			}
		}
	}
	/// <summary>
	/// شلیک بومر
	/// </summary>
	/// <param name="fireCount">تعداد گلوله</param>
	void Fire(int fireCount)
	{
		// گلوله ها در دیرید همین حالا اسپاون نمی شوند
		// برای همین تپنتی اسپاون آنرا به آپدیت لیت موکول میکنیم
		_FireCount = fireCount;
	}
	/// <summary>
	/// شلیک گلوله
	/// </summary>
	/// <param name="direction">جهت شلیک</param>
	/// <param name="spawnPos">محل شلیک</param>
	/// <param name="volume">حجم صدا</param>
	void SpawnFireBullet(Vector3 direction, Vector3 spawnPos, float volume)
	{
		GameObject go = CacheManager.Spawn(FirePrefab, spawnPos, Quaternion.LookRotation(direction));
		var fire = go.GetComponent<FireBullet>();
		if (fire != null)
		{
			fire.Move(direction, spawnPos, BulletSpeed, volume);
		}
	}
	/// <summary>
	/// دیرید هر حالا که تمام شد
	/// </summary>
	void LateUpdate()
	{
		if (_FireCount > 0)
		{
			Vector3 spawnPos = FireSpawnPosition.position;
			// Aims 0.6 above the player's pivot from 0.15 above the mouth point.
			spawnPos.y += 0.15f;
			Vector3 direction = (Player.Instance.transform.position + new Vector3(0, 0.6f, 0) - spawnPos).normalized;
			SpawnFireBullet(direction, spawnPos, 1);

			// Extra bullets only for multi-shot requests, and more of them at higher health:
			// +17.5° from 350, -17.5° from 450, +35° from 550, so at most four. Extras use volume
			// 0 so only the first one is heard.
			if (_FireCount > 1)
			{
				if (Health >= 350f)
				{
					Vector3 extraDirection = Vector3.RotateTowards(direction, Vector3.up, (17.5f / 180f) * Mathf.PI, 1);
					SpawnFireBullet(extraDirection, spawnPos, 0);

					if (Health >= 450f)
					{
						extraDirection = Vector3.RotateTowards(direction, Vector3.down, (17.5f / 180f) * Mathf.PI, 1);
						SpawnFireBullet(extraDirection, spawnPos, 0);

						if (Health >= 550f)
						{
							extraDirection = Vector3.RotateTowards(direction, Vector3.up, (35 / 180f) * Mathf.PI, 1);
							SpawnFireBullet(extraDirection, spawnPos, 0);
						}
					}
				}
			}

			// Cleared so each request spawns only once.
			_FireCount = 0;
		}
	}

	/// <summary>
	/// گرد و خاک خاکی
	/// </summary>
	/// <param name="footIndex">شماره پا </param>
	void Dust(int footIndex)
	{
		// 0 and 1 are single feet; any other index puts jump dust between the feet.
		if (footIndex == 0)
		{
			Spawn(LeftFoot.position, FootDustPrefab);
		}
		else if (footIndex == 1)
		{
			Spawn(RightFoot.position, FootDustPrefab);
		}
		else
		{
			Spawn((RightFoot.position + LeftFoot.position) * 0.5f, JumpDustPrefab);
			if (footIndex == 2 || footIndex == 3)
			{
				_Sounds.PlayJumpGroundHit();
			}
			else
			{
				_Sounds.PlayBigJump();
			}
		}

		// Index 3 uses JumpShake, 4 has no shake, all others use FootShake.
		if (footIndex == 3)
		{
			CameraShake.RaiseShakeAll(this, JumpShake, transform.position);
		}
		else if (footIndex != 4)
		{
			CameraShake.RaiseShakeAll(this, FootShake, transform.position);
		}
	}
	/// <summary>
	/// ایجاد گرد و خاک ی های مختلف بازی
	/// </summary>
	/// <param name="position">موقعیت</param>
	/// <param name="dustPrefab">تصویر گلوله</param>
	void Spawn(Vector3 position, GameObject dustPrefab)
	{
		// Dust stays at ground height even while the boss is airborne.
		position.y = _StartY + 0.5f;
		position.z = -1;
		if (dustPrefab != null)
		{
			CacheManager.Spawn(dustPrefab, position, dustPrefab.transform.rotation);
		}
	}

	void OnDrawGizmos()
	{
		Vector3 position = transform.position;
		Gizmos.color = Color.blue;
		Vector3 left = new Vector3(position.x - LimitLeft, position.y, 0);
		Vector3 right = new Vector3(position.x + LimitRight, position.y, 0);

		Gizmos.DrawLine(left, right);
		Gizmos.DrawLine(left, left + new Vector3(0, 0.5f, 0));
		Gizmos.DrawLine(right, right + new Vector3(0, 0.5f, 0));
	}
}
