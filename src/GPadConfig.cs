/*
 * Rebinds gamepad buttons for the named actions. Change records which action is waiting and raises
 * BeginChange; Update then takes the next key pressed and either cancels on Escape or Menu, or
 * writes the key into that action's gamepad binding, saves settings and raises KeyChanged.
 * Disabling the component cancels a pending change.
 */
using UnityEngine;
using System;
using Skill.Framework;
using Skill.Framework.IO;

public class GPadConfig : MonoBehaviour 
{
    /// <summary>
    /// Actions that can be rebound; distinct from UnityEngine.KeyCode, which is therefore written
    /// out in full below.
    /// </summary>
    public enum KeyCode : int
    {
        Fire,
        Run,
        Jump,
        Pause,
        Mushroom,
        CheckPoint
    }

    private int _FireKey;
    private int _RunKey;
    private int _JumpKey;
    private int _PauseKey;
    private int _MushroomKey;
    private int _CheckPointKey;
    private bool _GetKeys;

    void OnEnable()
    {
        GetKeys();
    }

    public void GetKeys()
    {
        // Guard so the indices are looked up only once, although both OnEnable and
        // GamePadKeyConfig call this.
        if (_GetKeys) return;

        _GetKeys = true;

        _FireKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Fire).Index;
        _RunKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Run).Index;
        _JumpKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Jump).Index;
        _PauseKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Pause).Index;
        _MushroomKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.Mushroom).Index;
        _CheckPointKey = Global.Instance.Settings.GetKey(GlobalSettings.KeyMaps.CheckPoint).Index;
    }

    private bool _WaitForKey;
    private KeyCode _ChangingKeyCode;

    public void Change(KeyCode key)
    {
        _ChangingKeyCode = key;
        _WaitForKey = true;
        OnBeginChange();
    }

    /// <summary>
    /// Raises CancelChange only when a change is pending, so repeated calls, or a disable with
    /// nothing pending, stay silent.
    /// </summary>
    public void CanceChange()
    {
        if (_WaitForKey)
        {
            _WaitForKey = false;
            OnCancelChange(_ChangingKeyCode);
        }
    }

    void OnDisable()
    {
        CanceChange();
    }

    void Update()
    {
        if (_WaitForKey && Input.anyKeyDown)
        {
            UnityEngine.KeyCode pressedKey = GetKeyDown();

            if (pressedKey == UnityEngine.KeyCode.Escape || pressedKey == UnityEngine.KeyCode.Menu)
            {
                CanceChange();
                return;
            }

            Settings.KeyMap map = GetKeyMap(_ChangingKeyCode);

            // If the action has no valid map, the wait continues and the next key press is tried
            // again.
            if (map.IsValid)
            {
                // Only the gamepad binding is changed; settings are written to PlayerPrefs at once
                // so the new key persists.
                Global.Instance.Settings.ChangeGamepadKey(map.Name, pressedKey, false);
                GlobalSettings.MyInstance.SaveSettings();
                OnKeyChanged(_ChangingKeyCode);
                _WaitForKey = false;
            }
        }
    }
    


    public Settings.KeyMap GetKeyMap(KeyCode key)
    {
        switch (key)
        {
            case KeyCode.Fire:
                return Global.Instance.Settings.GetKey(_FireKey);
            case KeyCode.Run:
                return Global.Instance.Settings.GetKey(_RunKey);
            case KeyCode.Jump:
                return Global.Instance.Settings.GetKey(_JumpKey);
            case KeyCode.Pause:
                return Global.Instance.Settings.GetKey(_PauseKey);
            case KeyCode.Mushroom:
                return Global.Instance.Settings.GetKey(_MushroomKey);
            case KeyCode.CheckPoint:
                return Global.Instance.Settings.GetKey(_CheckPointKey);
            default:
                // Unlisted values return the default map; callers check IsValid before using a
                // result.
                return default(Settings.KeyMap);
        }
    }



    public event Action<KeyCode> KeyChanged;
    private void OnKeyChanged(KeyCode k)
    {
        if (KeyChanged != null)
        {
            KeyChanged(k);
        }
    }


    public event Action<KeyCode> CancelChange;
    private void OnCancelChange(KeyCode k)
    {
        if (CancelChange != null)
        {
            CancelChange(k);
        }
    }


    public event Action BeginChange;
    private void OnBeginChange()
    {
        if (BeginChange != null)
        {
            BeginChange();
        }
    }




    private Array _KeyCodes;

    private UnityEngine.KeyCode GetKeyDown()
    {
        if (_KeyCodes == null)
        {
            // Enum.GetValues returns values sorted by numeric value, so if several keys go down in
            // one frame the lowest-valued one is taken; the array is built once and reused.
            _KeyCodes = System.Enum.GetValues(typeof(UnityEngine.KeyCode));
        }

        foreach (UnityEngine.KeyCode key in _KeyCodes)
        {
            if (Input.GetKeyDown(key))
            {
                return key;
            }
        }

        // None is returned when no key code reports a press this frame.
        return UnityEngine.KeyCode.None;
    }
}
