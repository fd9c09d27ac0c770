/*
 * Drives a Bros enemy with a behavior tree of six named states. Default picks where to go.
 * WalkBack and WalkFront set a walking direction, pause, throw and return to Default. Jump hands
 * off to JumpUp or JumpDown, which move the enemy one level and come back. Decorator callbacks
 * read the assigned Controller to decide transitions, and action callbacks set its speed and start
 * throws and jumps. Several node objects are reused across states with different parameters, so
 * each node's IsBegined flag and the TimeWatch fields are shared state. Controller must be
 * assigned before the tree runs, since every callback dereferences it.
 */
using System;
using UnityEngine;
using Skill.Framework;
using Skill.Framework.AI;


public class BrosBehavior : BehaviorTree
{
    #region Private

    /// <summary>
    /// Times the pause in Wait_Action. One watch serves both walk states because they share the
    /// same _Wait node.
    /// </summary>
    TimeWatch _WaitTW;
    /// <summary>
    /// Counts entries into the shared Throw node across both walk states; Throw_Action explains the
    /// three-step cycle.
    /// </summary>
    int _ThrowCounter;
    /// <summary>
    /// Caps at 2 seconds how long StartJump_Action waits before it calls DetectLevel.
    /// </summary>
    TimeWatch _StartJumpTW;
    /// <summary>
    /// Upper bound of 3 seconds on waiting to land; when it elapses, WaitForGround_Action marks the
    /// Controller grounded.
    /// </summary>
    TimeWatch _GroundTW;
    /// <summary>
    /// Measures how long the same-level condition in ForceJump_Decoration has held. It is ended
    /// whenever that condition breaks, so the 1-second count starts over.
    /// </summary>
    TimeWatch _ForceJumpTW;

    BehaviorTreeState _Default;
    Decorator _ForceGo;
    ChangeState _GoToWalkFront;
    Decorator _ForceJump;
    ChangeState _GoToJump;
    RandomSelector _StateSelector;
    ChangeState _GoToWalkBack;
    BehaviorTreeState _WalkBack;
    Decorator _ReachBackLimit;
    SequenceSelector _WalkBSq;
    Skill.Framework.AI.Action _SetSpeed;
    Skill.Framework.AI.Action _Wait;
    Skill.Framework.AI.Action _Throw;
    ChangeState _GoToDefault;
    BehaviorTreeState _WalkFront;
    Decorator _ReachFrontLimit;
    SequenceSelector _WalkFSq;
    BehaviorTreeState _Jump;
    Decorator _CanJumpUpAndDown;
    RandomSelector _RandomJump;
    ChangeState _GoToJumpUp;
    ChangeState _GoToJumpDown;
    Decorator _CanJumpUp;
    Decorator _CanJumpDown;
    BehaviorTreeState _JumpUp;
    SequenceSelector _JumpUpSq;
    Skill.Framework.AI.Action _StartJump;
    Skill.Framework.AI.Action _EndJump;
    Skill.Framework.AI.Action _WaitForGround;
    BehaviorTreeState _JumpDown;
    SequenceSelector _JumpDownSq;

    #endregion


    /// <summary>
    /// Character this tree reads and drives. Every decoration and action dereferences it, so it
    /// must be set before the tree is first updated.
    /// </summary>
    public Bros Controller { get; set; }


    #region Decorations Handlers



    /// <summary>
    /// تصمیم گیری کند که آیا به مرز عقبی رفتن مجاز است یا نه
    /// </summary>
    private bool ReachBackLimit_Decoration(object sender, BehaviorParameterCollection parameters)
    {
        // True means leave WalkBack for WalkFront, and chasing the player (GoToPlayer) always
        // turns forward. Otherwise back is opposite the facing: facing -x, back is +x, so the
        // limit is reached at x >= MaxX; facing +x, it is reached at x <= MinX.
        if (Controller.GoToPlayer)
            return true;

        if (Controller.FaceDirectionX < 0)
            return Controller.transform.position.x >= Controller.MaxX;
        else
            return Controller.transform.position.x <= Controller.MinX;
    }

    /// <summary>
    /// تصمیم گیری کند که آیا به مرز جلویی رفتن مجاز است یا نه
    /// </summary>
    private bool ReachFrontLimit_Decoration(object sender, BehaviorParameterCollection parameters)
    {
        // Mirror of ReachBackLimit, where front follows the facing. While GoToPlayer is set it
        // never reports the limit, so WalkFront is not cut short by a turn back. For example,
        // facing -x at x = MinX reports the limit.
        if (Controller.GoToPlayer)
            return false;

        if (Controller.FaceDirectionX < 0)
            return Controller.transform.position.x <= Controller.MinX;
        else
            return Controller.transform.position.x >= Controller.MaxX;
    }


    /// <summary>
    /// تصمیم گیری کند که آیا بالا و پایین ماریو رفتن مجاز است یا نه
    /// </summary>
    private bool CanJumpUpAndDown_Decoration(object sender, BehaviorParameterCollection parameters)
    {
        // Passes only on an interior level, where both directions exist. With 3 levels only index
        // 1 qualifies; indexes 0 and 2 fall through to the one-way decorators.
        if (!Controller.CanJump)
            return false;

        return Controller.SelectedLevelIndex > 0 && Controller.SelectedLevelIndex < Controller.Levels.Length - 1;
    }

    /// <summary>
    /// تصمیم گیری کند که آیا بالا رفتن به ماریو مجاز است یا نه
    /// </summary>
    private bool CanJumpUp_Decoration(object sender, BehaviorParameterCollection parameters)
    {
        // The top level (index Levels.Length - 1) is excluded because there is nothing above it.
        if (!Controller.CanJump)
            return false;

        return Controller.SelectedLevelIndex < Controller.Levels.Length - 1;
    }

    /// <summary>
    /// تصمیم گیری کند که آیا پایین رفتن ماریو مجاز است یا نه
    /// </summary>
    private bool CanJumpDown_Decoration(object sender, BehaviorParameterCollection parameters)
    {
        if (!Controller.CanJump)
            return false;

        // Index 0 is the lowest level, so only higher levels may jump down.
        return Controller.SelectedLevelIndex > 0;
    }

    private bool ForceGo_Decoration(object sender, BehaviorParameterCollection parameters)
    {
        // Used in Default to send the enemy to WalkFront whenever it is chasing the player.
        return Controller.GoToPlayer;
    }

    /// <summary>
    /// فورس جامپ تصمیم گیری می کند که آیا جگی در فاصله ای نزدیک به ماریو رسیده است یا نه
    /// </summary>
    private bool ForceJump_Decoration(object sender, BehaviorParameterCollection parameters)
    {
        // Fires only after the enemy has been alive and on the same level as Other for 1 second in
        // a row. The first qualifying tick starts the watch and returns false. Later ticks return
        // false until the watch is over; then it ends and true sends Default to Jump. Any tick
        // that breaks the condition ends the watch, so the count restarts.
        if (Controller.Other != null
            && !Controller.IsDead
            && Controller.SelectedLevelIndex == Controller.Other.SelectedLevelIndex)
        {
            if (_ForceJumpTW.IsEnabled)
            {
                if (_ForceJumpTW.IsOver)
                {
                    _ForceJumpTW.End();
                    return true;
                }
            }
            else
                _ForceJumpTW.Begin(1.0f, false);
        }
        else
            _ForceJumpTW.End();

        return false;
    }


    #endregion


    #region Actions Handlers


    /// <summary>
    /// تنظیم سرعت حرکت به جلو یا عقب
    /// </summary>
    private BehaviorResult SetSpeed_Action(object sender, BehaviorParameterCollection parameters)
    {
        // Front is true in WalkFront and false in WalkBack. Front follows the facing: facing -x
        // gives -1 and facing +x gives +1, while back gives the opposite sign.
        bool front = (bool)parameters.GetValue("Front");

        if (Controller.FaceDirectionX < 0)
        {
            if (front)
                Controller.SpeedDirection = -1.0f;
            else
                Controller.SpeedDirection = 1.0f;
        }
        else
        {
            if (front)
                Controller.SpeedDirection = 1.0f;
            else
                Controller.SpeedDirection = -1.0f;
        }

        return BehaviorResult.Success;
    }

    /// <summary>
    /// انتظار
    /// </summary>
    private BehaviorResult Wait_Action(object sender, BehaviorParameterCollection parameters)
    {
        // IsBegined is false on the node's first tick. A random duration in [MinTime, MaxTime] is
        // therefore drawn once per entry, for example 0.5 to 1.0 s in WalkBack; later ticks only
        // poll the watch.
        if (!_Wait.IsBegined)
        {
            float minTime = (float)parameters.GetValue("MinTime");
            float maxTime = (float)parameters.GetValue("MaxTime");
            _WaitTW.Begin(UnityEngine.Random.Range(minTime, maxTime), false);
        }


        if (_WaitTW.IsEnabledAndOver)
        {
            // Ending the watch leaves it disabled, so IsEnabledAndOver stays false until the next
            // entry begins it again.
            _WaitTW.End();
            return BehaviorResult.Success;
        }

        return BehaviorResult.Running;
    }

    /// <summary>
    /// پرتاب جگی
    /// </summary>
    private BehaviorResult Throw_Action(object sender, BehaviorParameterCollection parameters)
    {
        // The counter runs 1, 2, 3 across entries. On 1 and 2 the enemy throws and stops moving.
        // On 3 the counter resets to 0 and the node succeeds at once without throwing, so every
        // third walk pass skips the throw.
        if (!_Throw.IsBegined)
        {
            _ThrowCounter++;

            if (_ThrowCounter > 2)
            {
                _ThrowCounter = 0;
                return BehaviorResult.Success;
            }

            Controller.Throw();
            Controller.SpeedDirection = 0;
            return BehaviorResult.Running;
        }

        // After the throw starts, the node stays Running until the Controller reports IsThrowing
        // false.
        if (Controller.IsThrowing)
            return BehaviorResult.Running;

        return BehaviorResult.Success;
    }


    /// <summary>
    /// ایجاد جهش به بالا یا به پایین
    /// </summary>
    private BehaviorResult StartJump_Action(object sender, BehaviorParameterCollection parameters)
    {
        if (!_StartJump.IsBegined)
        {
            // Level is +1 from JumpUp or -1 from JumpDown. Horizontal movement stops and a
            // 2-second watch starts on entry.
            int level = (int)parameters.GetValue("Level");
            Controller.StartJump(level);
            Controller.SpeedDirection = 0;
            _StartJumpTW.Begin(2, false);
            return BehaviorResult.Running;
        }

        // If the enemy is still jumping after 2 seconds, DetectLevel is called before success. If
        // the jump ends sooner, the node succeeds without calling it.
        if (Controller.IsJumping)
        {
            if (_StartJumpTW.IsOver)
            {
                Controller.DetectLevel();
                return BehaviorResult.Success;
            }

            return BehaviorResult.Running;
        }


        return BehaviorResult.Success;
    }

    /// <summary>
    /// پایان جهش و اتصال جگی به زمین
    /// </summary>
    private BehaviorResult EndJump_Action(object sender, BehaviorParameterCollection parameters)
    {
        // Runs right after StartJump in both jump sequences and succeeds within one tick.
        Controller.EndJump();
        return BehaviorResult.Success;
    }

    /// <summary>
    /// انتظار برای زمین خوردن
    /// </summary>
    private BehaviorResult WaitForGround_Action(object sender, BehaviorParameterCollection parameters)
    {
        // The first tick starts a 3-second limit. Once it passes, IsGrounded is forced true so the
        // sequence can reach GoToDefault even if a landing is never detected.
        if (!_WaitForGround.IsBegined)
            _GroundTW.Begin(3, false);

        if (_GroundTW.IsEnabledAndOver)
        {
            Controller.IsGrounded = true;
            return BehaviorResult.Success;
        }

        // Otherwise the Controller's WaitForGround is called every tick, and the node succeeds
        // once IsGrounded is true.
        Controller.WaitForGround();

        if (Controller.IsGrounded)
            return BehaviorResult.Success;

        return BehaviorResult.Running;
    }

    #endregion

    public override string DefaultState
    {
        // The tree starts in Default, and every sequence ends by returning to it.
        get { return StateNames._Default; }
    }

    protected override BehaviorTreeState[] CreateTree()
    {
        #region Default
        // Default's children are added in the order ForceGo, ForceJump, StateSelector: a chase or
        // the 1-second same-level check come ahead of the random pick among walk front, walk back
        // and jump.
        _Default = new BehaviorTreeState(StateNames._Default);

        _ForceGo = new Decorator("ForceGo", ForceGo_Decoration);
        _ForceGo.NeverFail = false;
        _GoToWalkFront = new ChangeState("GoToWalkFront", StateNames._WalkFront);

        _ForceJump = new Decorator("ForceJump", ForceJump_Decoration);
        _ForceJump.NeverFail = false;
        _GoToJump = new ChangeState("GoToJump", StateNames._Jump);

        _StateSelector = new RandomSelector("StateSelector");
        _GoToWalkBack = new ChangeState("GoToWalkBack", StateNames._WalkBack);

        _Default.Add(_ForceGo);
        _Default.Add(_ForceJump);
        _Default.Add(_StateSelector);

        // _GoToWalkFront and _GoToJump are also added to StateSelector below; the same node
        // instances serve both paths.
        _ForceGo.SetChild(_GoToWalkFront);
        _ForceJump.SetChild(_GoToJump);

        _StateSelector.Add(_GoToWalkFront);
        _StateSelector.Add(_GoToWalkBack);
        _StateSelector.Add(_GoToJump);

        #endregion

        #region WalkBack

        _WalkBack = new BehaviorTreeState(StateNames._WalkBack);
        _ReachBackLimit = new Decorator("ReachBackLimit", ReachBackLimit_Decoration);
        _ReachBackLimit.NeverFail = false;

        // WalkBack sequence: set backward speed, wait 0.5 to 1.0 s, throw (skipped every third
        // pass), then return to Default. _SetSpeed, _Wait, _Throw and _GoToDefault are shared with
        // WalkFront, and each Add supplies its own parameters.
        _WalkBSq = new SequenceSelector("WalbBSq");
        _SetSpeed = new Skill.Framework.AI.Action("SetSpeed", SetSpeed_Action);
        _Wait = new Skill.Framework.AI.Action("Wait", Wait_Action);
        _Throw = new Skill.Framework.AI.Action("Throw", Throw_Action);
        _GoToDefault = new ChangeState("GoToDefault", StateNames._Default);

        _WalkBack.Add(_ReachBackLimit);
        _WalkBack.Add(_WalkBSq);
        // Reaching the back limit, or chasing the player, switches to WalkFront.
        _ReachBackLimit.SetChild(_GoToWalkFront);

        _WalkBSq.Add(_SetSpeed, new BehaviorParameterCollection(new BehaviorParameter("Front", false)));
        _WalkBSq.Add(_Wait, new BehaviorParameterCollection(new BehaviorParameter("MinTime", 0.5f), new BehaviorParameter("MaxTime", 1.0f)));
        _WalkBSq.Add(_Throw);
        _WalkBSq.Add(_GoToDefault);

        #endregion

        #region WalkFront

        _WalkFront = new BehaviorTreeState(StateNames._WalkFront);
        _ReachFrontLimit = new Decorator("ReachFrontLimit", ReachFrontLimit_Decoration);
        _ReachFrontLimit.NeverFail = false;

        _WalkFSq = new SequenceSelector("WalkFSq");
        _WalkFront.Add(_ReachFrontLimit);
        _WalkFront.Add(_WalkFSq);
        // Reaching the front limit switches to WalkBack. WalkFront waits 0.6 to 1.2 s instead.
        _ReachFrontLimit.SetChild(_GoToWalkBack);


        _WalkFSq.Add(_SetSpeed, new BehaviorParameterCollection(new BehaviorParameter("Front", true)));
        _WalkFSq.Add(_Wait, new BehaviorParameterCollection(new BehaviorParameter("MinTime", 0.6f), new BehaviorParameter("MaxTime", 1.2f)));
        _WalkFSq.Add(_Throw);
        _WalkFSq.Add(_GoToDefault);

        #endregion

        #region Jump

        _Jump = new BehaviorTreeState(StateNames._Jump);
        _CanJumpUpAndDown = new Decorator("CanJumpUpAndDown", CanJumpUpAndDown_Decoration);
        _CanJumpUpAndDown.NeverFail = false;
        _RandomJump = new RandomSelector("RandomJump");
        // These names must equal StateNames._JumpUp and _JumpDown, because the ChangeState nodes
        // refer to states by those strings.
        _JumpUp = new BehaviorTreeState("JumpUp");
        _JumpDown = new BehaviorTreeState("JumpDown");
        _GoToJumpUp = new ChangeState("GoToJumpUp", StateNames._JumpUp);
        _GoToJumpDown = new ChangeState("GoToJumpDown", StateNames._JumpDown);
        // Down is given weight 2 in RandomJump; the up node's weight is left at its default.
        _GoToJumpDown.Weight = 2;

        _CanJumpUp = new Decorator("CanJumpUp", CanJumpUp_Decoration);
        _CanJumpUp.NeverFail = false;
        _CanJumpDown = new Decorator("CanJumpDown", CanJumpDown_Decoration);
        _CanJumpDown.NeverFail = false;

        // Jump tries the random both-ways choice, then up only, then down only. It returns to
        // Default when CanJump is false or no level change is possible, for example with a single
        // level.
        _Jump.Add(_CanJumpUpAndDown);
        _Jump.Add(_CanJumpUp);
        _Jump.Add(_CanJumpDown);
        _Jump.Add(_GoToDefault);

        _CanJumpUpAndDown.SetChild(_RandomJump);
        _RandomJump.Add(_GoToJumpUp);
        _RandomJump.Add(_GoToJumpDown);

        _CanJumpUp.SetChild(_GoToJumpUp);
        _CanJumpDown.SetChild(_GoToJumpDown);

        #endregion

        #region JumpUp

        _JumpUpSq = new SequenceSelector("JumpUpSq");
        _StartJump = new Skill.Framework.AI.Action("StartJump", StartJump_Action);
        _EndJump = new Skill.Framework.AI.Action("EndJump", EndJump_Action);
        _WaitForGround = new Skill.Framework.AI.Action("WaitForGround", WaitForGround_Action);



        _JumpUp.Add(_JumpUpSq);

        // JumpUp and JumpDown share the same four action nodes and differ only in the Level
        // parameter, +1 here.
        _JumpUpSq.Add(_StartJump, new BehaviorParameterCollection(new BehaviorParameter("Level", 1)));
        _JumpUpSq.Add(_EndJump);
        _JumpUpSq.Add(_WaitForGround);
        _JumpUpSq.Add(_GoToDefault);

        #endregion

        #region JumpDown

        _JumpDownSq = new SequenceSelector("JumpDownSq");
        _JumpDown.Add(_JumpDownSq);

        _JumpDownSq.Add(_StartJump, new BehaviorParameterCollection(new BehaviorParameter("Level", -1)));
        _JumpDownSq.Add(_EndJump);
        _JumpDownSq.Add(_WaitForGround);
        _JumpDownSq.Add(_GoToDefault);

        #endregion

        // Every state named by a ChangeState node is in this array.
        return new BehaviorTreeState[] {_Default, _WalkBack, _WalkFront, _Jump, _JumpUp, _JumpDown};
    }

    #region State Names

    public static class AccessKeys
    {

    }


    public static class StateNames
    {
        public static string _Default = "Default";
        public static string _WalkBack = "WalkBack";
        public static string _WalkFront = "WalkFront";
        public static string _Jump = "Jump";
        public static string _JumpUp = "JumpUp";
        public static string _JumpDown = "JumpDown";
    }


    #endregion
}
