/*
 * Enemy that rises out of and sinks back into a pipe on timers, and never moves through physics
 * because FixedUpdate and ChangeDirection are empty. Start places it at the pipe's top, or its
 * bottom when Inverse is set. Update then alternates between OutTime spent out and InTime spent
 * in, emerging only when the player is more than DisableDistance away horizontally. Each
 * transition spins the flower once around Y over TurnTime while the box collider grows or shrinks.
 * Two flowers linked through OppositeFlower take turns using _FlowerTurnIndex: only the one with
 * the higher index may emerge.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.Modules;

/// <summary>
/// 管道花
/// </summary>
public class PipeFlower : Enemy
{
	/// <summary>
	/// 出来的时间
	/// </summary>
	public float OutTime = 3f;
	/// <summary>
	/// 进去的时间
	/// </summary>
	public float InTime = 1f;
	/// <summary>
	/// 开始延时
	/// </summary>
	public float StartDelay = 0.1f;
	/// <summary>
	/// 管道
	/// </summary>
	public Transform Pipe;
	/// <summary>
	/// 翻转
	/// </summary>
	public bool Inverse;
	/// <summary>
	/// 相对的管道花
	/// </summary>
	public PipeFlower OppositeFlower;
	/// <summary>
	/// 是否出来的参数哈希值
	/// </summary>
	private static int OutParameter = Animator.StringToHash("Out");
	/// <summary>
	/// 出来的距离
	/// </summary>
	public const float DisableDistance = 3f;
	/// <summary>
	/// 出入的计时器
	/// </summary>
	private TimeWatch _ActTW = new TimeWatch();
	/// <summary>
	/// 结束碰撞的计时器
	/// </summary>
	private TimeWatch _ColliderTW = new TimeWatch();
	/// <summary>
	/// 碰撞盒伸缩时间
	/// </summary>
	private TimeWatch _ColliderSizeTW = new TimeWatch();
	/// <summary>
	/// 是否出来
	/// </summary>
	private bool _Out;
	/// <summary>
	/// 碰撞盒高度
	/// </summary>
	private float _ColliderHeight;
	/// <summary>
	/// 碰撞盒
	/// </summary>
	private BoxCollider _BoxCollider;
	/// <summary>
	/// 自转计时器
	/// </summary>
	private TimeWatch _RotateTW = new TimeWatch();
	/// <summary>
	/// 对方翻转的索引
	/// </summary>
	private int _FlowerTurnIndex;

    /// <summary>
    /// 获取分数
    /// </summary>
    public override int Score
    {
        get
        {
            return ScoreValues.PipeFlower;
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
    /// 固定更新
    /// </summary>
    protected override void FixedUpdate()
    {
  
    }

    /// <summary>
    /// 开始时
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // The turn index is one more than the opposite flower's at the time this Start runs. If A
        // starts first while B is still 0, A gets 1; when B starts it reads A's 1 and gets 2. B
        // then holds the higher index and emerges first.
        _FlowerTurnIndex = 0;
        if (OppositeFlower != null)
        {
            _FlowerTurnIndex = OppositeFlower._FlowerTurnIndex + 1;
        }

        // The first collider must be a BoxCollider. Its full Y size is the height the collider
        // grows back to when the flower comes out.
        _BoxCollider = (BoxCollider)Colliders[0];
        _ColliderHeight = _BoxCollider.size.y;
        // The flower is placed one pipe-collider height above the pipe origin, or below it when
        // inverted. For example, a pipe at y 2 with collider size y 2 puts the flower at y 4, or
        // at y 0 when inverted. The collider's local size is used, not its scaled size.
        Vector3 position = Pipe.position;
        if (Inverse)
        {
            position.y -= Pipe.GetComponent<BoxCollider>().size.y;
        }
        else
        {
            position.y += Pipe.GetComponent<BoxCollider>().size.y;
        }
        transform.position = position;
        _Out = false;
        // The flower starts hidden with its collider off, and its first emergence check waits
        // StartDelay seconds.
        _BoxCollider.enabled = _Out;
        _LockZ = 1;
        _ActTW.Begin(StartDelay);

        // Logs a warning when the flower ends up more than 1 unit horizontally from its pipe.
        if (Pipe == null || Mathf.Abs(Pipe.transform.position.x - transform.position.x) > 1)
        {
            Debug.LogWarning("Invalid Pipe for Pipeflower");
        }
    }
    /// <summary>
    /// 碰撞进入时
    /// </summary>
    /// <param name="collision">碰撞信息</param>
    protected override void OnCollisionEnter(Collision collision)
    {
        // Contact with other enemies is ignored from then on. The base handler is not called, so
        // collisions with non-enemies get no handling here.
        if (collision.collider.tag == "Enemy")
        {
            IgnoreCollision(collision.collider);
        }
    }
    /// <summary>
    /// 死亡时
    /// </summary>
    /// <param name="scoreFactor">分数系数</param>
    public override void OnDie(int scoreFactor = 1)
    {
        base.OnDie(scoreFactor);
        PlayerSounds.PlayKillEnemy();
        // LinkActivation is optional; when it is present, Relink is called before the flower is
        // destroyed.
        LinkActivation linkActivation = GetComponent<LinkActivation>();
        if (linkActivation != null)
        {
            linkActivation.Relink();
        }
        DestroySelf();
    }
    /// <summary>
    /// 开始激活时
    /// </summary>
    protected override void OnEnable()
    {
        // Each enable resets the flower to hidden: the Idle state plays immediately, Out is
        // cleared and the first check runs after 0.1 s. In Unity, OnEnable runs before Start, so
        // on the first enable _BoxCollider is still null and the collider reset is skipped.
        _Out = false;
        _Animator.CrossFade("Idle", 0);
        _Animator.SetBool(OutParameter, _Out);
        _ActTW.Begin(0.1f);
        if (_BoxCollider != null)
        {
            _BoxCollider.enabled = _Out;
            Vector3 size = _BoxCollider.size;
            // The collider is collapsed to height 0.1 with centre y -0.15 (half of 0.1, minus
            // 0.2).
            size.y = 0.1f;
            Vector3 center = new Vector3(0f, (size.y * 0.5f) - 0.2f, 0f);
            _BoxCollider.size = size;
            _BoxCollider.center = center;
        }
        base.OnEnable();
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

        // The collider's enabled state follows _Out only once TurnTime has passed. So when
        // retracting it stays solid through the spin, while on emerging it is switched on at once.
        if (_ColliderTW.IsEnabledAndOver)
        {
            _ColliderTW.End();
            _BoxCollider.enabled = _Out;
        }
        if (_ActTW.IsOver)
        {
            if (_Out)
            {
                // Going in: the flower stays hidden for InTime, and the size timer is 0.2 s
                // shorter than the spin so the collider finishes shrinking before the spin ends.
                _Out = false;
                _ActTW.Begin(InTime);
                _Animator.SetBool(OutParameter, _Out);
                _RotateTW.Begin(TurnTime);
                _ColliderTW.Begin(TurnTime);
                _ColliderSizeTW.Begin(TurnTime - 0.2f);

                if (OppositeFlower != null)
                {
                    // Hands priority to the opposite flower by giving it the higher index, and
                    // lets it emerge after half of InTime. For example, with InTime 1 it may come
                    // out 0.5 s after this one starts going in.
                    OppositeFlower._FlowerTurnIndex = _FlowerTurnIndex + 1;
                    OppositeFlower._ActTW.Begin(InTime * 0.5f);
                }
            }
            else
            {
                // A hidden flower emerges only when it has no partner or holds the higher index.
                if (OppositeFlower == null || _FlowerTurnIndex > OppositeFlower._FlowerTurnIndex)
                {
                    Vector3 playerPos = Player.Instance.transform.position;

                    // With the pipe at x 10, a player at x 12 is within 3 units, so the flower
                    // stays in. Because _ActTW stays over, this is re-checked every frame until
                    // the player is at x 14 or further.
                    if (Mathf.Abs(Pipe.position.x - playerPos.x) > DisableDistance)
                    {
                        _Out = true;
                        _BoxCollider.enabled = true;
                        _ColliderTW.Begin(TurnTime);
                        // The collider grows over 0.3 s less than the spin, so it reaches full
                        // height before the spin ends.
                        _ColliderSizeTW.Begin(TurnTime - 0.3f);
                        _Animator.SetBool(OutParameter, _Out);
                        _RotateTW.Begin(TurnTime);
                        _ActTW.Begin(OutTime);
                    }
                }
            }
        }

        if (_RotateTW.IsEnabled)
        {
            // The spin fraction runs 0→1 while coming out and is flipped to 1→0 while going in. It
            // drives one full turn around Y, and a 180° roll on Z turns inverted flowers upside
            // down.
            float percent = _RotateTW.Percent;
            if (_RotateTW.IsOver)
            {
                _RotateTW.End();
                percent = 1f;
            }
            if (!_Out)
            {
                percent = 1f - percent;
            }
            transform.rotation = Quaternion.Euler(0, percent * 360, !Inverse ? 0 : 180);

            if (!_Out)
            {
                // The collider height follows the size timer and is floored at 0.1. For example,
                // with a full height of 2 and percent 0.5 it becomes 1, centred at y 0.3 when not
                // inverted (0.5 - 0.2).
                percent = 1f - _ColliderSizeTW.Percent;
            }
            else
            {
                percent = _ColliderSizeTW.Percent;
            }

            Vector3 size = _BoxCollider.size;
            size.y = Mathf.Max(0.1f, percent * _ColliderHeight);
            Vector3 center = new Vector3(0f, (size.y * 0.5f) + (!Inverse ? -0.2f : 0f), 0f);
            _BoxCollider.size = size;
            _BoxCollider.center = center;
        }

        // The base update runs after the flower's own timers, each unpaused frame.
        base.Update();
    }
    /// <summary>
    /// 改变方向
    /// </summary>
    /// <param name="fast">是否快速改变</param>
    protected override void ChangeDirection(bool fast)
    {
    
    }
}
