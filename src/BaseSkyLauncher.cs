using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// جرثومه پرتاب کننده شلیک از بالا رو به پایین عرف های شبیه سازی می شوند
/// </summary>
public abstract class BaseSkyLauncher : DynamicBehaviour
{
	#region Configs

	/// <summary>
	/// محدوده تصمیم ست کردن تیر
	/// </summary>
	public float Range = 5;
	/// <summary>
	/// حداقل زمانی که برای تصیمی گیری بعدی تیر درن
	/// </summary>
	public float MinInterval = 2;
	/// <summary>
	/// حداکثر زمانی که برای تصیمی گیری بعدی تیر درن
	/// </summary>
	public float MaxInterval = 5;
	/// <summary>
	/// حالت پرواز تیر
	/// </summary>
	public int Top = 4;
	/// <summary>
	/// حالت پرواز تیر
	/// </summary>
	public int Buttom = -4;
	/// <summary>
	/// بول هایی که باید اسپاون شوند
	/// </summary>
	public GameObject[] Bullets;
	#endregion

	TimeWatch _IntervalTW;
	bool _Finish;
	float _Left;
	float _Right;
	/// <summary>
	/// Shared by every launcher, so a launcher fires only when both its own timer and this one are
	/// over; launchers in the same stretch take turns rather than firing together.
	/// </summary>
	static TimeWatch _SharedIntervalTW; //تایم تصمیم به شلیک

	protected Vector3 _BulletDirection;
	Quaternion _BulletRotation;

	protected override void Start()
	{
		base.Start();

		Vector3 position = transform.position;
		_Left = position.x - Range;
		_Right = position.x + Range;

		_Finish = false;
		_BulletDirection = Vector3.left;
		_BulletRotation = Quaternion.LookRotation(_BulletDirection);

		_IntervalTW.Begin(Random.Range(MinInterval, MaxInterval));
	}
	protected override void Update()
	{
		if (Global.IsGamePaused) return;

		if (Player.Instance != null)
		{
			float x = Player.Instance.transform.position.x;
			// Active while the player is inside the Range window. Crossing _Right still allows
			// this frame's shot, then stays off until the player goes back left of _Left.
			if (!_Finish && x >= _Left)
			{
				if (x > _Right) _Finish = true;
				if (_IntervalTW.IsOver && _SharedIntervalTW.IsOver)
				{
					Vector3 point = transform.position;
					point.y = GetNextHeight();
					Spawn(point);

					_IntervalTW.Begin(Random.Range(MinInterval, MaxInterval));
					_SharedIntervalTW.Begin(Random.Range(MinInterval, MaxInterval));
				}
			}
			else if (_Finish && x < _Left)
			{
				_Finish = false;
			}
		}
		base.Update();
	}
	void Spawn(Vector3 point)
	{
		if( Bullets != null && Bullets.Length > 0)
		{
			Vector3 pos = point;
			// X is placed one unit past the camera's right edge, so the bullet enters from off
			// screen whatever the launcher's own x is.
			pos.x = PlayerCamera.Instance.transform.position.x + PlayerCamera.Instance.FrustumHalfWidth + 1f;
			GameObject bullet = CacheManager.Spawn(Bullets[Random.Range(0,Bullets.Length)], pos, _BulletRotation);
			Initialize(bullet);
		}
	}
	protected abstract void Initialize(GameObject spawnObject);
	protected virtual float GetNextHeight()
	{
		// The int overload of Random.Range excludes its max, so Top + 1 makes Top reachable; with
		// -4 and 4 the offset is one of nine whole rows, the same rows the gizmo draws.
		return transform.position.y + Random.Range(Buttom, Top + 1);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f,0.4f,0.2f,1f);
		Vector3 left = transform.position;
		Vector3 right = transform.position;
		left.x -= Range;
		right.x += Range;
		GizmosHelper.DrawArrow(right, left, 1,10);

		Vector3 center = transform.position;
		for(int i=Buttom; i<=Top; i++)
		{
			Vector3 from= center;
			Vector3 to= center;
			from.y += i;
			to.y += i;
			from.x += 2;
			to.x -= 2;
			GizmosHelper.DrawArrow(from,to, 0.5f,10);
		}
	}
}
