/*
 * Fish enemy that swims horizontally at Speed in its facing direction. Its height traces Curve,
 * looped over the curve's last key time and scaled by YScale around the Y it had at Awake. It
 * passes through walls, ignores other enemies, hurts the player on contact, and dies from any hit
 * with its animation frozen.
 */
using UnityEngine;
using Skill.Framework;

/// <summary>
/// 游动的鱼
/// </summary>
public class SwimFish : Enemy
{
	/// <summary>
	/// 时间
	/// </summary>
	private float _Time;
	/// <summary>
	/// 周期
	/// </summary>
	private float _Peroid;
	/// <summary>
	/// 开始Y
	/// </summary>
	private float _StartY;
	/// <summary>
	/// 曲线Y缩放
	/// </summary>
	public float YScale;
	/// <summary>
	/// 曲线
	/// </summary>
	public AnimationCurve Curve;

    /// <summary>
    /// 是否越过墙壁
    /// </summary>
    protected override bool IgnoreWalls
    {
        get
        {
            return true;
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
    /// 中枪时
    /// </summary>
    public override void OnDamage(float damage)
    {
        // The damage amount is ignored; the first hit on a living fish kills it, and the guard
        // stops repeat scoring.
        if (IsDead)
        {
            return;
        }
        IsDead = true;
        DisableColliders();
        Rigidbody.isKinematic = true;

        // 死亡延时
        GetComponent<DelayDead>().Die();
        SaveGame.AddScore(Score);
        SaveGame.AddEnemy(Type);
        ScoreHud.ShowScore(transform.position, Score, 0.5f);
        // Animator speed 0 freezes the pose the fish had when it was hit.
        _Animator.speed = 0f;
    }

    /// <summary>
    /// 唤醒时
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // The loop period is the last key's time, so the curve needs at least two keys. With keys
        // at 0 and 2 the period is 2; otherwise -1 turns the curve off and the fish swims level.
        if (Curve != null && Curve.length > 1)
        {
            _Peroid = Curve[Curve.length - 1].time;
        }
        else
        {
            _Peroid = -1;
        }
        // The curve is applied around the height the fish has at Awake.
        _StartY = transform.position.y;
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

        if (!IsDead)
        {
            float dy = 0;
            if (_Peroid > 0)
            {
                _Time += Time.deltaTime;
                // Wraps the elapsed time into the period: with a period of 2, a time of 4.5
                // becomes 0.5.
                while (_Time > _Peroid)
                {
                    _Time -= _Peroid;
                }

                // dy is the gap between the curve's target height and the current height, so each
                // step lands on the curve instead of adding up errors.
                dy = (_StartY + Curve.Evaluate(_Time) * YScale) - transform.position.y;
            }
            Rigidbody.MovePosition(transform.position + new Vector3(_FaceDirectionX * Time.deltaTime * Speed, dy, 0f));
        }
    }
    /// <summary>
    /// 碰撞进入时
    /// </summary>
    /// <param name="collision">碰撞信息</param>
    protected override void OnCollisionEnter(Collision collision)
    {
        if (IsDead)
        {
            return;
        }

        string tag = collision.collider.tag;

        if (tag == "Enemy")
        {
            // Collisions with other enemies are ignored only when their collider is enabled and
            // active.
            if (collision.collider.enabled && collision.collider.gameObject.activeInHierarchy)
            {
                IgnoreCollision(collision.collider);
            }
        }
        else if (tag == "Player")
        {
            // Only the player's own root object is damaged; other colliders tagged Player are
            // ignored. The base handler is not called.
            if (collision.collider.gameObject == Player.Instance.gameObject)
            {
                Player.Instance.OnDamage();
            }
        }
    }

	/// <summary>
	/// 分数
	/// </summary>
    public override int Score
    {
        get
        {
            return ScoreValues.Fish;
        }
    }
}
