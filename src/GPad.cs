/*
 * Reads gamepad buttons through the key maps in Global settings and presents them as the GamePad
 * controller. Key indices are looked up by name on each enable, and every button property tests
 * those cached indices; the axes report zero.
 */
using UnityEngine;
using Skill.Framework;
using Skill.Framework.IO;
using Skill.Framework.Managers;
using Skill.Framework.UI;

public class GPad : GamePadInterface
{
    private int _FireKey;
    private int _RunKey;
    private int _JumpKey;
    public float Smoothing = 10;
    private float _H;
    private float _V;

    void OnEnable()
    {
        GetKeys();
    }

    public void GetKeys()
    {
        _FireKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Fire).Index;
        _RunKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Run).Index;
        _JumpKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Jump).Index;
    }


    public override float Horizontal
    {
        get
        {
            // The field is cleared on each read, so Horizontal always returns 0, as Vertical does.
            _H = 0;


            return _H;
        }
    }

    public override float Vertical
    {
        get
        {
            _V = 0;
            return _V;
        }
    }

    public override bool Jump
    {
        get
        {
            // While the player swims, Jump tests IsKeyDown on the jump key; otherwise it tests
            // IsKey, the same check HoldJump uses.
            if (Player.Instance != null && Player.Instance.Swim)
            {
                return Global.Instance.Settings.IsKeyDown(_JumpKey);
            }
            else
            {
                return Global.Instance.Settings.IsKey(_JumpKey);
            }
        }
    }
    public override bool HoldJump
    {
        get
        {
            return Global.Instance.Settings.IsKey(_JumpKey);
        }
    }
    public override bool Run
    {
        get
        {
            return Global.Instance.Settings.IsKey(_RunKey);
        }
    }

    public override bool Fire
    {
        get
        {
            return Global.Instance.Settings.IsKeyDown(_FireKey); 
        }
    }

    public override ControllerType Type
    {
        get { return ControllerType.GamePad; }
    }
}
