/*
 * Walking enemy that moves horizontally at Speed, in a direction chosen at Start from which side
 * the player is on. Its height is capped 0.3 above the lowest Y it has reached. A static list
 * tracks enabled instances, filled in OnEnable and emptied in OnDisable and OnDestroy, so
 * InstanceCount reports how many are registered.
 */
using UnityEngine;
using System.Collections.Generic;
using Skill.Framework;

/// <summary>
/// 刺猬
/// </summary>
public class Togezo : Enemy
{
	/// <summary>
	/// 最小Y
	/// </summary>
	private float _MinY;
	/// <summary>
	/// 实例列表
	/// </summary>
	private static List<Togezo> _Instances;

    /// <summary>
    /// 开始时
    /// </summary>
    protected override void Start()
    {
        // Facing is set before base.Start runs: +1 when the player is to the left, -1 otherwise.
        _FaceDirectionX = Player.Instance.transform.position.x < transform.position.x ? 1 : -1;
        base.Start();
        // Starting at float.MaxValue means the first step is not capped, and the minimum is taken
        // from the first real position.
        _MinY = float.MaxValue;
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
            Vector3 nextPosition = transform.position;
            nextPosition.x += _FaceDirectionX * Time.deltaTime * Speed;

            //最大沿着水平地面弹起的高度
            if (nextPosition.y > _MinY + 0.3f)
            {
                nextPosition.y = _MinY + 0.3f;
            }

            nextPosition.z = 0f;
            Rigidbody.MovePosition(nextPosition);
            // The minimum is taken from the position before this step's move is applied.
            _MinY = Mathf.Min(_MinY, transform.position.y);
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
    /// 脚本可用时
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        // Contains keeps a re-enabled instance from being listed twice.
        Register(this);
    }
    /// <summary>
    /// 脚本不可用时
    /// </summary>
    private void OnDisable()
    {
        // Both OnDisable and OnDestroy unregister; removing an instance that is not listed does
        // nothing.
        UnRegister(this);
    }

    /// <summary>
    /// 销毁时
    /// </summary>
    protected override void OnDestroy()
    {
        UnRegister(this);
        base.OnDestroy();
    }

	/// <summary>
	/// 实例数量
	/// </summary>
    public static int InstanceCount
    {
        get
        {
            // Before any instance registers, the list is null and the count is 0.
            if (_Instances == null)
            {
                return 0;
            }
            return _Instances.Count;
        }
    }

    /// <summary>
    /// 注册实例
    /// </summary>
    private static void Register(Togezo togezo)
    {
        if (_Instances == null)
        {
            _Instances = new List<Togezo>();
        }
        if (!_Instances.Contains(togezo))
        {
            _Instances.Add(togezo);
        }
    }
    /// <summary>
    /// 取消注册实例
    /// </summary>
    private static void UnRegister(Togezo togezo)
    {
        if (_Instances == null)
        {
            _Instances = new List<Togezo>();
        }
        _Instances.Remove(togezo);
    }
}
