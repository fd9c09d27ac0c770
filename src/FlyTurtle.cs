/*
 * Turtle variant that starts airborne, moved by a GravityMover, and loses flight instead of health
 * on its first hit. While it flies, FixedUpdate skips the Turtle logic entirely. Once knocked down
 * it runs as a Turtle, and every direction change is copied into the mover.
 */
using UnityEngine;
using Skill.Framework.Unity;
using Skill.Framework.Managers;
using Skill.Framework;

public class FlyTurtle : Turtle
{
    private bool _IsFlying;
    private GravityMover _GravityMover;

    protected override void GetReferences()
    {
        base.GetReferences();
        _GravityMover = GetComponent<GravityMover>();
    }

    protected override void Start()
    {
        base.Start();
        _TurtleAnimator.GoToFly();
        _TurtleAnimator.Walk.Value = false;
        _IsFlying = true;
        if (_GravityMover != null)
        {
            _GravityMover.MoveDirection = new Vector3(_FaceDirectionX, 0, 0);
            _GravityMover.Move();
        }
    }

    public override void OnDamage(float damage)
    {
        // The first hit only ends flight and switches to walking; later hits go to the Turtle
        // damage handling.
        if (_IsFlying)
        {
            _IsFlying = false;
            _IsGrounded = false;
            _TurtleAnimator.Walk.Value = true;
        }
        else
        {
            base.OnDamage(damage);
        }
    }

    protected override void FixedUpdate()
    {
        if (Global.IsGamePaused)
            return;

        if (!IsDead)
        {
            if (_IsFlying)
            {
                // While flying and alive, the animator stays on and the Turtle physics step is
                // skipped.
                _TurtleAnimator.enabled = true;
                return;
            }
        }
        else
        {
            // A dead turtle's animator is switched off, but the base step still runs.
            _TurtleAnimator.enabled = false;
        }
        base.FixedUpdate();
    }

    protected override void ChangeDirection(bool fast)
    {
        base.ChangeDirection(fast);
        if (_GravityMover != null)
        {
            // Keeps the flight direction in step with the new facing.
            _GravityMover.MoveDirection = new Vector3(_FaceDirectionX, 0, 0);
        }
    }
}
