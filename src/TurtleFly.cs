using UnityEngine;
using Skill.Framework;
using Skill.Framework.Managers;

/// <summary>
/// 飞行乌龟
/// </summary>
public class TurtleFly : Enemy
{
	/// <summary>
	/// 上升的高度
	/// </summary>
	public float Height = 2f;
	/// <summary>
	/// 阈值
	/// </summary>
	public float Threshold = 0.2f;
	/// <summary>
	/// 乌龟的对象
	/// </summary>
	public GameObject TurtlePrefab;
	/// <summary>
	/// 死亡对象
	/// </summary>
	public GameObject DeadPrefab;
	/// <summary>
	/// 向上的动画速度
	/// </summary>
	public float UpAnimationSpeed = 2.5f;
	/// <summary>
	/// 向下的动画速度
	/// </summary>
	public float DownAnimationSpeed = 1.25f;
	/// <summary>
	/// 开始的Y坐标
	/// </summary>
	private float _StartY;
	/// <summary>
	/// 是否在往上
	/// </summary>
	private bool _IsGoingUp;
	/// <summary>
	/// 高度
	/// </summary>
	private Smoothing _Height;
	/// <summary>
	/// 动画速度
	/// </summary>
	private Smoothing _AnimatorSpeed;
	/// <summary>
	/// 向上的平滑参数
	/// </summary>
	public SmoothingParameters UpSmoothing;
	/// <summary>
	/// 向下的平滑参数
	/// </summary>
	public SmoothingParameters DownSmoothing;
	/// <summary>
	/// 速度的平滑参数
	/// </summary>
	public SmoothingParameters SpeedSmoothing;
	/// <summary>
	/// 平滑参数
	/// </summary>
	private SmoothingParameters _Smoothing;
	/// <summary>
	/// 动画器数组
	/// </summary>
	private Animator[] _Animators;
	/// <summary>
	/// 掉落方向
	/// </summary>
	public int FallDirection;

	// 绘制线框用的尺寸和偏移
	private static Vector3 _GizmoCubeSize = new Vector3(1f, 0.05f, 1f);
	private static Vector3 _GizmoHeightOffset = new Vector3(-0.45f, 0f, 0f);

    /// <summary>
    /// 获取分数
    /// </summary>
    public override int Score
    {
        get
        {
            // Worth twice a walking turtle.
            return ScoreValues.Turtle * 2;
        }
    }

    /// <summary>
    /// 获取引用
    /// </summary>
    protected override void GetReferences()
    {
        base.GetReferences();
        _Animators = GetComponentsInChildren<Animator>();
    }
    /// <summary>
    /// 开始时
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // The bob goes from this height up to this height plus Height.
        _StartY = transform.position.y;
        // The animation speed starts at 1 and eases toward the up or down speed.
        _AnimatorSpeed.Reset(1);
        GoUp();
    }

    /// <summary>
    /// 上升
    /// </summary>
    private void GoUp()
    {
        _IsGoingUp = true;
        _Height.Target = Height;
        _Smoothing = UpSmoothing;
        _AnimatorSpeed.Target = UpAnimationSpeed;
    }
    /// <summary>
    /// 下降
    /// </summary>
    private void GoDown()
    {
        _IsGoingUp = false;
        _Height.Target = 0;
        _Smoothing = DownSmoothing;
        _AnimatorSpeed.Target = DownAnimationSpeed;
    }
    /// <summary>
    /// 设置动画速度
    /// </summary>
    private void SetAnimatorSpeed()
    {
        foreach (Animator animator in _Animators)
        {
            animator.speed = _AnimatorSpeed.Current;
        }
    }

    /// <summary>
    /// 中枪
    /// </summary>
    /// <param name="damage">伤害</param>
    public override void OnDamage(float damage)
    {
        // The sign of FallDirection picks the side. 0 uses the current facing. The walking turtle
        // faces -dir and turns toward the player on landing. The full double Score is awarded.
        if (TurtlePrefab != null)
        {
            DisableColliders();
            GameObject turtle = CacheManager.Spawn(TurtlePrefab, transform.position, transform.rotation);
            Turtle enemy = turtle.GetComponent<Turtle>();
            float dir;
            if (FallDirection > 0)
            {
                dir = 1f;
            }
            else if (FallDirection < 0)
            {
                dir = -1f;
            }
            else
            {
                dir = _FaceDirectionX;
            }
            enemy.BackOnGround = true;
            enemy.SetFaceDirection(-dir, true);
            SaveGame.AddScore(Score);
            SaveGame.AddEnemy(Type);
            ScoreHud.ShowScore(transform.position, Score, 0.5f);
        }
        // DestroySelf runs even with no turtle prefab, and then nothing is scored.
        DestroySelf();
    }

    /// <summary>
    /// 死亡时
    /// </summary>
    /// <param name="scoreFactor">分数系数</param>
    public override void OnDie(int scoreFactor = 1)
    {
        // OnDie does nothing after death, so the dead prefab spawns only once.
        if (IsDead)
        {
            return;
        }
        base.OnDie(scoreFactor);
        if (DeadPrefab != null)
        {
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
        // TurtleFlyHorizontal flies along x in its own Update and takes only Enemy's from here.
        if (this is TurtleFlyHorizontal) { base.Update(); return; }

        _Height.Update(_Smoothing);
        if (_IsGoingUp)
        {
            // It turns near either end. With Height 2 and Threshold 0.2, it goes down above 1.8
            // and up below 0.2.
            if (_Height.Target - _Height.Current < Threshold)
            {
                GoDown();
            }
        }
        else
        {
            if (_Height.Current < Threshold)
            {
                GoUp();
            }
        }
        _AnimatorSpeed.Update(SpeedSmoothing);
        SetAnimatorSpeed();
        Vector3 position = transform.position;
        // Height is written straight to the transform. FixedUpdate is empty, so no rigidbody
        // movement takes place.
        position.y = _StartY + _Height.Current;
        transform.position = position;
        base.Update();
    }
    /// <summary>
    /// 固定更新
    /// </summary>
    protected override void FixedUpdate()
    {

    }

    /// <summary>
    /// 绘制线框
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0f, 0f, 1f, 0.4f);
        // The line sits 0.45 to the left. The cubes mark the current height and Height above it.
        Gizmos.DrawLine(transform.position + _GizmoHeightOffset, transform.position + new Vector3(0, Height, 0) + _GizmoHeightOffset);
        Gizmos.DrawCube(transform.position, _GizmoCubeSize);
        Gizmos.DrawCube(transform.position + new Vector3(0, Height, 0), _GizmoCubeSize);
    }
}
