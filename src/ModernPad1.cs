/*
 * Touch controller of type Modern1 built from a joystick plus jump and shoot buttons. Movement
 * comes from the joystick, and running from how far it is pushed sideways. The shoot button is
 * shown only while the player is BigFire, and while shown its rect is passed to the jump button as
 * an exclusion.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;

public class ModernPad1 : GamePadInterface
{

    public JoyStick Move;
    public float RunThreshold = 0.5f;
    public JoyButton JumpButton;
    public JoyButton ShootButton;
    private Rect[] _JumpExcludes;

    public override ControllerType Type
    {
        get { return ControllerType.Modern1; }
    }

    public override float Horizontal
    {
        get
        {

            // Sideways input counts only when it outweighs vertical: raw axes 0.6 and 0.7 report
            // 0, while 0.8 and 0.3 report the rounded horizontal value.
            if (Mathf.Abs(Move.HorizontalAxis) > Mathf.Abs(Move.VerticalAxis))
            {
                return Move.RoundedHorizontalAxis;
            }

            return 0;

        }
    }

    public override float Vertical
    {
        get
        {

            return Move.RoundedVerticalAxis;

        }
    }

    public override bool Jump
    {
        get
        {
            if (Player.Instance != null && Player.Instance.Swim)
            {
                return JumpButton.IsPressed;
            }
            else
            {
                return JumpButton.IsDown;
            }
        }
    }

    public override bool HoldJump
    {
        get
        {
            return JumpButton.IsDown;
        }
    }

    public override bool Run
    {
        get
        {
            // Uses the raw axis: with the default threshold 0.5, a push of -0.6 runs and one of
            // 0.4 does not.
            return Mathf.Abs(Move.HorizontalAxis) >= RunThreshold;

        }
    }

    public override bool Fire
    {
        get
        {
            return ShootButton.IsDown; 

        }
    }



    void Start()
    {
        // One reused slot, refilled each Update with the shoot button's current position.
        _JumpExcludes = new Rect[1];
    }

    protected override void Update()
    {

        base.Update();



        if (Player.Instance != null && Player.Instance.Size == PlayerSize.BigFire)
        {
            if (!ShootButton.gameObject.activeSelf)
            {
                ShootButton.gameObject.SetActive(true);
            }
        }
        else
        {
            if (ShootButton.gameObject.activeSelf)
            {
                ShootButton.gameObject.SetActive(false);
            }
        }

        if (ShootButton.isActiveAndEnabled)
        {
            _JumpExcludes[0] = ShootButton.Position;
            JumpButton.Excludes = _JumpExcludes;
        }
        else
        {
            JumpButton.Excludes = null;
        }

    }
}
