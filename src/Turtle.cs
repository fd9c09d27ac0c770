/*
 * Walking enemy that moves horizontally at Speed only while its animator's WalkState is relevant,
 * enabling EnemyStayRedirect only then. Being damaged replaces it with ShellPrefab and awards the
 * head score. Dying spawns DeadPrefab and plays its Kill. When BackOnGround is set, it turns
 * toward the player the first time it is found grounded.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// 乌龟
/// </summary>
public class Turtle : Enemy
{
	/// <summary>
	/// 龟壳对象
	/// </summary>
	public GameObject ShellPrefab;
	/// <summary>
	/// 死亡对象
	/// </summary>
	public GameObject DeadPrefab;
	/// <summary>
	/// 是否从复活中开始
	/// </summary>
	public bool StartFromRevival;
	/// <summary>
	/// 乌龟动画管理器
	/// </summary>
	protected TurtleAnimator _TurtleAnimator;
	/// <summary>
	/// 是否在地上
	/// </summary>
	protected bool _IsGrounded;
	/// <summary>
	/// 敌人停留时自动猫腰等处理
	/// </summary>
	private EnemyStayRedirect _EnemyStayRedirect;
    /// <summary>
    /// 是否回到地上
    /// </summary>
    public bool BackOnGround;

    /// <summary>
    /// 获取分数
    /// </summary>
    public override int Score
    {
        get
        {
            return ScoreValues.Turtle;
        }
    }

    /// <summary>
    /// 唤醒时
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _TurtleAnimator = GetComponent<TurtleAnimator>();
        _EnemyStayRedirect = GetComponent<EnemyStayRedirect>();
    }
    /// <summary>
    /// 开始时
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // When StartFromRevival is set, the crossfade to Walk is skipped and the animator stays in
        // its current state. Walk is set true either way.
        if (!StartFromRevival)
        {
            _TurtleAnimator.GoToWalk();
        }
        _TurtleAnimator.Walk.Value = true;
    }

    /// <summary>
    /// 中枪
    /// </summary>
    /// <param name="damage"></param>
    public override void OnDamage(float damage)
    {
        // Without a shell prefab the turtle is destroyed with no score. Otherwise the shell faces
        // the opposite way and starts with zero velocity.
        if (ShellPrefab != null)
        {
            DisableColliders();
            GameObject shell = CacheManager.Spawn(ShellPrefab, transform.position, transform.rotation);
            Enemy enemy = shell.GetComponent<Enemy>();
            enemy.SetFaceDirection(-_FaceDirectionX, true);
            enemy.Rigidbody.velocity = Vector3.zero;
            SaveGame.AddScore(ScoreValues.Head);
            SaveGame.AddEnemy(Type);
            ScoreHud.ShowScore(transform.position, ScoreValues.Head, 0.5f);
        }
        DestroySelf();
    }

    /// <summary>
    /// 死亡时
    /// </summary>
    /// <param name="scoreFactor">分数系数</param>
    public override void OnDie(int scoreFactor = 1)
    {
        // The guard keeps the dead prefab and scoring from running twice.
        if (IsDead)
        {
            return;
        }
        base.OnDie(scoreFactor);
        if (DeadPrefab != null)
        {
            // The dead prefab keeps its own rotation rather than the turtle's.
            GameObject dead = CacheManager.Spawn(DeadPrefab, transform.position, DeadPrefab.transform.rotation);
            Kill kill = dead.GetComponent<Kill>();
            kill.Die();
        }
        DestroySelf();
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

        base.Update();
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
            // Grounding is checked only until it first succeeds and is never rechecked afterwards.
            if (!_IsGrounded)
            {
                _IsGrounded = CheckIsGrounded();
                //如果转移到地面上,则转身
                if (_IsGrounded && BackOnGround)
                {
                    float targetX;
                    Vector3 targetPosition = Player.Instance.transform.position;

                    targetX = targetPosition.x;
                    float selfX = transform.position.x;
                    // Turns only when facing away from the player. For example, facing +1 at x 5
                    // with the player at x 3 flips it.
                    if ((_FaceDirectionX > 0 && targetX < selfX) || (_FaceDirectionX < 0 && targetX > selfX))
                    {
                        ChangeDirection(false);
                    }

                    // Cleared so the turn toward the player happens only once.
                    BackOnGround = false;
                }
            }

            if (_TurtleAnimator.WalkState.IsRelevant)
            {
                _EnemyStayRedirect.enabled = true;
                Rigidbody.MovePosition(transform.position + new Vector3(_FaceDirectionX * Time.deltaTime * Speed, 0f, 0f));
            }
            else
            {
                _EnemyStayRedirect.enabled = false;
            }
        }
    }
}
