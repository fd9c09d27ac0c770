using UnityEngine;
using Skill.Framework;

/// <summary>
/// 乌龟动画管理器
/// </summary>
public class TurtleAnimator : AnimatorManager
{
	/// <summary>
	/// 行走参数
	/// </summary>
    public BooleanParameter Walk { get; private set; }
	/// <summary>
	/// 行走状态
	/// </summary>
    public AnimatorStateGroup WalkState { get; private set; }
	/// <summary>
	/// 复苏状态
	/// </summary>
    public AnimatorStateGroup RevivalState { get; private set; }

    /// <summary>
    /// 创建参数
    /// </summary>
    protected override void CreateParameters()
    {
        base.CreateParameters();
        // This name must match the Animator controller's parameter.
        Walk = CreateBooleanParameter("Walk");
    }
    /// <summary>
    /// 创建状态
    /// </summary>
    protected override void CreateStates()
    {
        base.CreateStates();
        // These group and state names must match states in the controller.
        WalkState = CreateStateGroup("WalkState");
        RevivalState = CreateStateGroup("RevivalState");

        WalkState.AddState("Walk");
        RevivalState.AddState("Revival");
    }

    /// <summary>
    /// 进入飞翔状态
    /// </summary>
    public void GoToFly()
    {
        // A fade time of 0 switches state at once.
        Animator.CrossFade("Fly", 0);
    }
    /// <summary>
    /// 进入行走状态
    /// </summary>
    public void GoToWalk()
    {
        Animator.CrossFade("Walk", 0);
    }
}
