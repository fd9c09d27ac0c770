/*
 * Octopus enemy that passes through walls and does not block other enemies. Update decides when to
 * start a swim-up and picks a fixed horizontal direction toward the player at that moment.
 * FixedUpdate then moves the rigidbody diagonally upward while the animator's SwimGroup is
 * relevant, and sinks it by Gravity otherwise. LateUpdate pins the root bone's z while alive, and
 * OnDamage kills it on the first hit. OctopusAnimatorManager supplies the Swim trigger that Update
 * fires and the SwimGroup state that both updates read to know whether a swim is in progress.
 */
using UnityEngine;
using System;
using Skill.Framework;

/// <summary>
/// 章鱼
/// </summary>
public class Octopus : Enemy
{
	/// <summary>
	/// 骨骼根
	/// </summary>
	public Transform RootBone;
	/// <summary>
	/// 动画管理器
	/// </summary>
	private OctopusAnimatorManager _AnimatorManager;
	/// <summary>
	/// 游泳的方向
	/// </summary>
	private int _SwimDir;
	/// <summary>
	/// 碰撞盒大小
	/// </summary>
	private float _ColliderHeight;
	/// <summary>
	/// 碰撞盒
	/// </summary>
	private CapsuleCollider _CapsuleCollider;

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
    /// 获取分数
    /// </summary>
    public override int Score
    {
        get
        {
            return ScoreValues.Octopus;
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
        // The damage amount is ignored: any hit on a living octopus kills it, and this guard keeps
        // the score and enemy count from being added twice.
        if (IsDead)
        {
            return;
        }
        // IsDead is set first so the next Update and FixedUpdate stop steering. Making the body
        // kinematic stops physics from moving the corpse while DelayDead handles its removal.
        IsDead = true;
        DisableColliders();
        Rigidbody.isKinematic = true;

        // 死亡延时
        GetComponent<DelayDead>().Die();
        SaveGame.AddScore(Score);
        SaveGame.AddEnemy(Type);
        ScoreHud.ShowScore(transform.position, Score, 0.5f);
    }

    /// <summary>
    /// 唤醒时
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _AnimatorManager = GetComponent<OctopusAnimatorManager>();
        // The first collider must be a CapsuleCollider, or the cast throws. Its authored height is
        // kept as the baseline that FixedUpdate restores after shrinking it during a swim.
        _CapsuleCollider = (CapsuleCollider)Colliders[0];
        _ColliderHeight = _CapsuleCollider.height;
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

        if (!IsDead)
        {
            // The X facing is forced to 0 every frame, so the forward vector only depends on
            // _FaceDirectionY and FaceYawOffset, whatever way the octopus is moving.
            _FaceDirectionX = 0;
            transform.forward = new Vector3(_FaceDirectionX, _FaceDirectionY, FaceYawOffset);

            if (Player.Instance != null && !Player.Instance.IsDead)
            {
                // 抬头后游
                Vector3 playerPosition = Player.Instance.transform.position;
                Vector3 selfPosition = transform.position;
                // 玩家在敌人上方 或 自身离海面很近
                if (playerPosition.y > selfPosition.y ||
                    selfPosition.y < 1f)
                {
                    // A swim starts only when the player is higher than the octopus or the octopus
                    // is below y 1, and only while it is below y 10 and not already swimming. For
                    // example, with the player at y 5 and the octopus at y 3 it swims, but with
                    // the octopus at y 12 it keeps sinking.
                    if (selfPosition.y < 10f)
                    {
                        if (!_AnimatorManager.SwimGroup.IsRelevant)
                        {
                            // 获取游泳的方向
                            float dist = playerPosition.x - selfPosition.x;
                            // The direction is chosen once, when the swim starts, and holds for
                            // the whole swim. With the player 0.3 units away it swims straight up
                            // (0); with the player 2 units to the left, dist is -2 and it swims
                            // left (-1).
                            if (Mathf.Abs(dist) < 0.5f)
                            {
                                _SwimDir = 0;
                            }
                            else
                            {
                                _SwimDir = dist < 0 ? -1 : 1;
                            }
                            // 设置动画
                            _AnimatorManager.Swim.Set();
                        }
                    }
                }
            }
        }
        // The base update still runs after death and is skipped only while paused.
        base.Update();
    }
    /// <summary>
    /// 晚更新
    /// </summary>
    private void LateUpdate()
    {
        if (!IsDead)
        {
            // Runs after animation has posed the skeleton, so the root bone's z is forced to -1 on
            // top of whatever the animation set.
            RootBone.position = RootBone.position.Modify(z: -1);
        }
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
            Vector3 delta;
            if (_AnimatorManager.SwimGroup.IsRelevant)
            {
                // The same distance is used on both axes, so a swim moves equally up and sideways.
                // For example, Speed 2 and a 0.02 s step give 0.04 units on each axis, and with
                // _SwimDir 0 the octopus only rises.
                float dist = Speed * Time.deltaTime;
                delta = new Vector3(_SwimDir * dist, dist, 0);
                // 游泳的时候,碰撞盒变小
                _CapsuleCollider.height = _ColliderHeight * 0.9f;
            }
            else
            {
                // Outside a swim the octopus drifts at a constant Gravity rate rather than
                // accelerating. The default of -5 gives 0.1 units down per 0.02 s step, and the
                // capsule is restored to full height.
                delta = new Vector3(0, Gravity * Time.deltaTime, 0);
                _CapsuleCollider.height = _ColliderHeight;
            }

            // 设置刚体位置
            Rigidbody.MovePosition(transform.position + delta);

            // 修复水平漂浮位置
            if (Player.Instance != null && Player.Instance.Swim)
            {
                // While the player is swimming, the octopus's height is capped at y 13 right after
                // the move is queued.
                Vector3 position = transform.position;
                position.y = Mathf.Min(position.y, 13f);
                transform.position = position;
            }
        }
    }

	/// <summary>
	/// 重力
	/// </summary>
	public float Gravity = -5;
}

/// <summary>
/// 章鱼动画管理器
/// </summary>
class OctopusAnimatorManager : AnimatorManager
{
	/// <summary>
	/// 游泳状态
	/// </summary>
    public AnimatorStateGroup SwimGroup { get; private set; }
	/// <summary>
	/// 游泳动画
	/// </summary>
    public TriggerParameter Swim { get; private set; }

    /// <summary>
    /// 创建参数
    /// </summary>
    protected override void CreateParameters()
    {
        // The base parameters are created first; the trigger name "Swim" must match the animator
        // controller's parameter.
        base.CreateParameters();
        Swim = CreateTriggerParameter("Swim");
    }
    /// <summary>
    /// 创建状态
    /// </summary>
    protected override void CreateStates()
    {
        base.CreateStates();
        // SwimGroup holds only the "SwimUp" state, so IsRelevant on it is what the octopus treats
        // as "currently swimming".
        SwimGroup = CreateStateGroup("SwimGroup");
        SwimGroup.AddState("SwimUp");
    }
}
