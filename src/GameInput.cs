/*
 * Merges gamepad and keyboard input into one set of movement and button values, overridden by
 * static flags that any caller can set. Each getter first returns neutral values while the game is
 * paused, then applies the flags, then reads the GamePad singleton's interface if it exists. Only
 * the two axes fall back to Unity's keyboard axes. The flags are shared game-wide and keep their
 * value until reset.
 */
using UnityEngine;

public static class GameInput
{
    /// <summary>
    /// When set, horizontal reads as full right, and vertical, jump, hold-jump, run and fire read
    /// as zero or false, whatever the devices report.
    /// </summary>
    public static bool ForceRight
    {
        get;
        set;
    }

    public static bool DisableMove
    {
        get;
        set;
    }

    public static bool DisableJump
    {
        get;
        set;
    }

    public static float Horizontal
    {
        get
        {
            if (Skill.Framework.Global.IsGamePaused)
            {
                return 0f;
            }
            float horizontal = 0f;
            // DisableMove is tested before ForceRight, so with both set the horizontal axis is 0.
            if (DisableMove)
            {
                horizontal = 0f;
            }
            else if (ForceRight)
            {
                horizontal = 1f;
            }
            else
            {
                if (GamePad.Instance != null)
                {
                    horizontal = GamePad.Instance.Interface.Horizontal;
                }
                // The keyboard is read only when the gamepad gives exactly 0. For example,
                // keyboard horizontal 0.5 with vertical 0.8 yields 0, because a mostly vertical
                // press does not steer sideways.
                if (horizontal == 0f)
                {
                    float keyboardHorizontal = Input.GetAxis("Horizontal");
                    float keyboardVertical = Input.GetAxis("Vertical");
                    if (Mathf.Abs(keyboardHorizontal) > Mathf.Abs(keyboardVertical))
                    {
                        horizontal = keyboardHorizontal;
                    }
                }
            }
            return horizontal;
        }
    }

    public static float Vertical
    {
        get
        {
            if (Skill.Framework.Global.IsGamePaused)
            {
                return 0f;
            }
            // Vertical does not check DisableMove, so it still reports input while horizontal
            // movement is blocked.
            if (ForceRight)
            {
                return 0f;
            }
            float vertical = 0f;
            if (GamePad.Instance != null)
            {
                vertical = GamePad.Instance.Interface.Vertical;
            }
            if (vertical == 0f)
            {
                // This fallback takes the raw vertical axis, with no test against the horizontal
                // axis.
                vertical = Input.GetAxis("Vertical");
            }
            return vertical;
        }
    }

    public static bool Jump
    {
        get
        {
            if (Skill.Framework.Global.IsGamePaused)
            {
                return false;
            }
            if (DisableJump)
            {
                return false;
            }
            if (ForceRight)
            {
                return false;
            }
            bool result = false;
            // Buttons come only from the gamepad. Without a GamePad instance, this getter and the
            // other button getters return false.
            if (GamePad.Instance != null)
            {
                result = GamePad.Instance.Interface.Jump;
            }
            return result;
        }
    }

    public static bool HoldJump
    {
        get
        {
            if (Skill.Framework.Global.IsGamePaused)
            {
                return false;
            }
            // HoldJump does not check DisableJump, so a held jump can read true while Jump is
            // blocked.
            if (ForceRight)
            {
                return false;
            }
            bool result = false;
            if (GamePad.Instance != null)
            {
                result = GamePad.Instance.Interface.HoldJump;
            }
            return result;
        }
    }

    public static bool Run
    {
        get
        {
            if (Skill.Framework.Global.IsGamePaused)
            {
                return false;
            }
            if (ForceRight)
            {
                return false;
            }
            bool result = false;
            if (GamePad.Instance != null)
            {
                result = GamePad.Instance.Interface.Run;
            }
            return result;
        }
    }

    public static bool Fire
    {
        get
        {
            if (Skill.Framework.Global.IsGamePaused)
            {
                return false;
            }
            if (ForceRight)
            {
                return false;
            }
            bool result = false;
            if (GamePad.Instance != null)
            {
                result = GamePad.Instance.Interface.Fire;
            }
            return result;
        }
    }

}
