/*
 * Ball that flies along a projectile arc and then becomes a walking Togezo. ResetMove stores the
 * launch speed split into its vertical and horizontal parts, and FixedUpdate moves x at the
 * constant horizontal rate while computing y in closed form from the elapsed time and
 * Physics.gravity. Fall() launches it downward at FallAngle/FallSpeed with a fast spin. The first
 * ground-like contact bounces it at Angle/Speed, reversing when the side of an obstacle was hit.
 * After a 0.2 s delay, the next such contact spawns TogezoPrefab and destroys the ball. Touching
 * the player's EnemyCollider raises a hit with 10 damage.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// 刺猬滚动的球形
/// </summary>
public class TogezoBall : Enemy
{
	/// <summary>
	/// 沿着V0方向加速度分量
	/// </summary>
	private float _V0SinAlpha;
	/// <summary>
	/// 沿着垂直于V0方向加速度分量
	/// </summary>
	private float _V0CosAlpha;
	/// <summary>
	/// 刺猬生成对象
	/// </summary>
	public GameObject TogezoPrefab;
	/// <summary>
	/// 时间
	/// </summary>
	private float _Time;
	/// <summary>
	/// 开始时的Y
	/// </summary>
	private float _StartY;
	/// <summary>
	/// 是否降落地面
	/// </summary>
	private bool _Falling;
	/// <summary>
	/// 开始Z动画
	/// </summary>
	private TimeWatch _ZPosTW = new TimeWatch();
	/// <summary>
	/// 刺猬生成延迟时间
	/// </summary>
	private TimeWatch _SpawnDelayTW = new TimeWatch();
	/// <summary>
	/// 旋转器
	/// </summary>
	private Rotator _Rotator;
	/// <summary>
	/// 方向
	/// </summary>
	private Vector3 _Direction;
	/// <summary>
	/// 落下的角度
	/// </summary>
	public float FallAngle = -25;
	/// <summary>
	/// 落下的速度
	/// </summary>
	public float FallSpeed = 6;
	/// <summary>
	/// V0方向和水平所成夹角
	/// </summary>
	public float Angle = 45;
	/// <summary>
	/// 重力
	/// </summary>
	private float _Gravity;

	/// <summary>
	/// 是否改变朝向
	/// </summary>
    protected override bool ChangeFaceOnStart
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// 获取分数
    /// </summary>
    public override int Score
    {
        get
        {
            return ScoreValues.Togezo;
        }
    }

    /// <summary>
    /// 是否阻止敌人
    /// </summary>
    public override bool BlockEnemies
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// 获取引用
    /// </summary>
    protected override void GetReferences()
    {
        base.GetReferences();
        _Rotator = GetComponent<Rotator>();
        // Gravity is read once from the physics settings and used in the arc formula.
        _Gravity = Physics.gravity.y;
    }
    /// <summary>
    /// 固定更新
    /// </summary>
    protected override void FixedUpdate()
    {
        // 游戏暂停的时候,不要改变数值
        if (Global.IsGamePaused)
        {
            return;
        }

        // Only x is taken from _Direction, whose other parts stay 0, so the ball moves along ±X by
        // the horizontal speed times the step.
        float dx = _V0CosAlpha * Time.deltaTime;
        _Time += Time.deltaTime;
        _Direction.x = _FaceDirectionX;
        Vector3 nextPos = transform.position + _Direction * dx;
        // y = startY + v0·sinα·t + ½·g·t². For example, with FallAngle -25 and FallSpeed 6 the
        // parts are about -2.54 vertical and 5.44 horizontal. With g -9.81, after 0.5 s y is about
        // 1.27 + 1.23 = 2.49 below the start.
        nextPos.y = _StartY + (0.5f * _Gravity * _Time + _V0SinAlpha) * _Time;
        nextPos.z = 0;
        Rigidbody.MovePosition(nextPos);
    }
    /// <summary>
    /// 帧更新
    /// </summary>
    protected override void Update()
    {
        // 游戏暂停的时候,不要改变数值
        if (Global.IsGamePaused)
        {
            return;
        }

        // 0.5 s after Fall, the transform's z is cleared once and the timer ends.
        if (_ZPosTW.IsEnabledAndOver)
        {
            Vector3 position = transform.position;
            position.z = 0f;
            transform.position = position;
            _ZPosTW.End();
        }
        base.Update();
    }
    /// <summary>
    /// 落下前进
    /// </summary>
    public void Fall()
    {
        // Fall re-enables the component and hands the body back to physics. Then it starts the arc
        // from the current height and spins the ball at ±800 about an axis tilted by its facing.
        _Falling = true;
        ResetMove(FallAngle, FallSpeed);
        enabled = true;
        Rigidbody.isKinematic = false;
        _ZPosTW.Begin(0.5f);
        _Rotator.enabled = true;
        _Rotator.Speed = _FaceDirectionX < 0 ? 800 : -800;
        _Rotator.Axis = new Vector3(_FaceDirectionX, 0, 1);
    }
    /// <summary>
    /// 重置移动
    /// </summary>
    /// <param name="startAngle">开始角度</param>
    /// <param name="speed">速度</param>
    private void ResetMove(float startAngle, float speed)
    {
        // The angle is in degrees. Time and start height are reset so each arc starts from where
        // the ball is now.
        float alpha = startAngle * Mathf.Deg2Rad;

        _V0SinAlpha = speed * Mathf.Sin(alpha);
        _V0CosAlpha = speed * Mathf.Cos(alpha);
        _Time = 0f;
        _StartY = transform.position.y;
    }

    /// <summary>
    /// 设置扔出方向
    /// </summary>
    /// <param name="x">x</param>
    public void SetDirection(float x)
    {
        // Any positive x faces right; zero or negative faces left.
        _FaceDirectionX = x > 0f ? 1 : -1;
    }

    /// <summary>
    /// 碰撞进入时
    /// </summary>
    /// <param name="collision">碰撞信息</param>
    protected override void OnCollisionEnter(Collision collision)
    {
        if (IsDead) return;

        // Only the first contact point is examined.
        ContactPoint contact = collision.contacts[0];
        string tag = contact.otherCollider.tag;
        if (tag == "Player")
        {
            // Only the player's EnemyCollider receives the hit, which carries the contact point
            // and normal.
            if (Player.Instance != null && Player.Instance.EnemyCollider == contact.otherCollider)
            {
                Player.Instance.Events.RaiseHit(this, new HitEventArgs(gameObject, HitType.Collision, HitSource.Enemy, Colliders[0])
                {
                    AffectedCollider = contact.otherCollider,
                    Damage = 10f,
                    Point = contact.point,
                    Normal = contact.normal
                });
            }
        }
        if (tag == "Ground" || tag == "Wall" || tag == "Pipe" || tag == "QBox" || tag == "NoHeadBlock")
        {
            // On the first landing after Fall, the spin is halved and a new arc starts at Angle
            // and the enemy's Speed. For example, Angle 45 and Speed 3 give about 2.12 on each
            // axis.
            if (_Falling)
            {
                // 落下时碰到了障碍物
                _Falling = false;
                _Rotator.Speed *= 0.5f;
                ResetMove(Angle, Speed);
                // 如果碰到的是侧面
                if (contact.IsSide())
                {
                    // After a side hit, the ball moves +1 when IsLeft is true and -1 otherwise.
                    if (contact.IsLeft())
                    {
                        SetDirection(1f);
                    }
                    else
                    {
                        SetDirection(-1f);
                    }
                }
                // The 0.2 s delay stops the landing contact itself from triggering the spawn.
                _SpawnDelayTW.Begin(0.2f);
            }
            else if (_SpawnDelayTW.IsEnabledAndOver)
            {
                // 把Z轴清零
                if (TogezoPrefab != null)
                {
                    // The Togezo is spawned at z 0 with no rotation, and the ball then removes
                    // itself.
                    Vector3 position = transform.position;
                    position.z = 0f;
                    CacheManager.Spawn(TogezoPrefab, position, Quaternion.identity);
                }

                _SpawnDelayTW.End();
                DestroySelf();
            }
            else
            {
                // Ground contacts while the spawn delay is still running go to the base handler.
                base.OnCollisionEnter(collision);
            }
        }
    }
}
