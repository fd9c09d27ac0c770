/*
 * Fire bar that spins around its own Z axis at Speed degrees per second, while every child part
 * spins in place PartSpeedFactor times faster. Rotation only advances while the parent renderer or
 * any part renderer is visible, except for one forced update at Start that applies the random
 * starting angle.
 */
using UnityEngine;
using Skill.Framework;

/// <summary>
/// 滚动火焰
/// </summary>
public class RollingFire : DynamicBehaviour
{
	/// <summary>
	/// 旋转速度
	/// </summary>
	public float Speed = 90;
	/// <summary>
	/// 速度系数
	/// </summary>
	public float PartSpeedFactor = 7;
	/// <summary>
	/// 旋转角度
	/// </summary>
	private float _Rotation;
	/// <summary>
	/// 部分旋转角度
	/// </summary>
	private float _PartRotation;
	/// <summary>
	/// 组成部分的变换
	/// </summary>
	private Transform[] _Parts;
	/// <summary>
	/// 组成部分的渲染器
	/// </summary>
	private Renderer[] _PartRenderers;
	/// <summary>
	/// 父渲染器
	/// </summary>
	private Renderer _ParentRenderer;
	/// <summary>
	/// 是否强制更新
	/// </summary>
	private bool _ForceUpdate;

    /// <summary>
    /// 获取引用
    /// </summary>
    protected override void GetReferences()
    {
        base.GetReferences();
        // The arrays are sized from the children present at this point, so children added later
        // are not spun. The parent object must have a Renderer for the visibility test.
        _Parts = new Transform[transform.childCount];
        _PartRenderers = new Renderer[transform.childCount];
        for (int i = 0; i < _Parts.Length; i++)
        {
            _Parts[i] = transform.GetChild(i);
            _PartRenderers[i] = _Parts[i].GetComponent<Renderer>();
        }
        _ParentRenderer = transform.parent.GetComponent<Renderer>();
        // The collider is made a trigger so the bar overlaps things instead of pushing them.
        GetComponent<Collider>().isTrigger = true;
    }
    /// <summary>
    /// 开始时
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // The integer Random.Range excludes its upper bound, so the starting angle is -180 to 179,
        // and bars placed together do not line up.
        _Rotation = Random.Range(0, 360) - 180;
        _PartRotation = 0;
        _ForceUpdate = true;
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

        // While nothing is on screen the bar freezes, and it resumes from the same angle when seen
        // again. With the defaults the bar turns 90°/s and the parts turn 630°/s.
        if (IsVisible() || _ForceUpdate)
        {
            _ForceUpdate = false;
            _Rotation = (_Rotation + Speed * Time.deltaTime).ClampAngle180();
            _PartRotation = (_PartRotation + Speed * PartSpeedFactor * Time.deltaTime).ClampAngle180();
            transform.eulerAngles = new Vector3(0f, 0f, _Rotation);
            Quaternion rot = Quaternion.Euler(0f, 0f, _PartRotation);
            for (int i = 0; i < _Parts.Length; i++)
            {
                _Parts[i].localRotation = rot;
            }
        }

        base.Update();
    }
    /// <summary>
    /// 是否可见
    /// </summary>
    private bool IsVisible()
    {
        // Returns true if any camera sees the parent or any one part, checking the parent first.
        if (_ParentRenderer.isVisible)
        {
            return true;
        }
        // 看看任何部分是否可见
        for (int i = 0; i < _PartRenderers.Length; i++)
        {
            if (_PartRenderers[i].isVisible)
            {
                return true;
            }
        }
        return false;
    }
}
