/*
 * Maps separate on-screen buttons to directions, run, jump and fire. The run buttons also move the
 * player, and the two shoot buttons appear only while the player is BigFire. Each frame the jump
 * button's exclusion list is refilled with the current positions of the ExcludeJump buttons.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;

/// <summary>
/// Touch layout built from separate buttons: the Classic controller.
/// </summary>
public class ModernPad2 : GamePadInterface
{

    public JoyButton JumpButton;
    public JoyButton Left;
    public JoyButton Right;
    public JoyButton Up;
    public JoyButton Down;
    public JoyButton ShootLeft;
    public JoyButton ShootRight;
    public JoyButton LeftRun;
    public JoyButton RightRun;
    public JoyButton[] ExcludeJump;

    public override ControllerType Type
    {
        get { return ControllerType.Classic; }
    }

    public override float Horizontal
    {
        get
        {

            // Left wins when both sides are held, so Left plus Right gives -1; LeftRun counts as
            // Left and RightRun as Right.
            if (Left.IsDown || LeftRun.IsDown)
            {
                return -1;
            }
            else if (Right.IsDown || RightRun.IsDown)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    public override float Vertical
    {
        get
        {
            // Up takes priority over Down in the same way.
            if (Up.IsDown)
            {
                return 1;
            }
            else if (Down.IsDown)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    public override bool Jump
    {
        get
        {
            // Unlike ModernPad1, jump uses IsPressed whether or not the player swims; holding is
            // reported separately by HoldJump.
            return JumpButton.IsPressed;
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
            return LeftRun.IsDown || RightRun.IsDown;
        }
    }

    public override bool Fire
    {
        get
        {
            return ShootLeft.IsPressed || ShootRight.IsPressed;
        }
    }



    void Start()
    {
        // Sized once to match ExcludeJump; Update writes into this array in place, one rect per
        // button.
        JumpButton.Excludes = new Rect[ExcludeJump.Length];
    }

    protected override void Update()
    {

        base.Update();



        if (Player.Instance != null && Player.Instance.Size == PlayerSize.BigFire)
        {
            // Both shoot buttons are toggled together, keyed on ShootLeft's active state.
            if (!ShootLeft.gameObject.activeSelf)
            {
                ShootLeft.gameObject.SetActive(true);
                ShootRight.gameObject.SetActive(true);
            }
        }
        else
        {
            if (ShootLeft.gameObject.activeSelf)
            {
                ShootLeft.gameObject.SetActive(false);
                ShootRight.gameObject.SetActive(false);
            }
        }



        for (int i = 0; i < ExcludeJump.Length; i++)
        {
            JumpButton.Excludes[i] = ExcludeJump[i].Position;
        }

    }
}
