/*
 * One row of the gamepad rebinding screen, showing and changing the binding of one action through
 * the GPadConfig found above it. Every row subscribes to the same events, so starting a change on
 * any row disables all change buttons until the key is set or the change is cancelled.
 */
using UnityEngine;
using UnityEngine.UI;
using Skill.Framework;
using Skill.Framework.UI;

public class GamePadKeyConfig : MonoBehaviour
{

    public GPadConfig.KeyCode Key;
    public Button ChangeButton;
    public Text Lable;

    private GPadConfig _GPad;
    private HeartPoundingTransform _HeartPounding;

    void Start()
    {
        _HeartPounding = GetComponent<HeartPoundingTransform>();
        _HeartPounding.enabled = false;
        _HeartPounding.Loop = true;
    }

    void OnEnable()
    {
        // Subscribes only on the first enable; OnDestroy removes the handlers.
        if (_GPad == null)
        {
            _GPad = GetComponentInParent<GPadConfig>();
            _GPad.GetKeys();
            _GPad.KeyChanged += _GPad_KeyChanged;
            _GPad.CancelChange += _GPad_CancelChange;
            _GPad.BeginChange += _GPad_BeginChange;
        }

        UpdateLable();
    }

   

    void OnDestroy()
    {
        if (_GPad != null)
        {
            _GPad.KeyChanged -= _GPad_KeyChanged;
            _GPad.CancelChange -= _GPad_CancelChange;
            _GPad.BeginChange -= _GPad_BeginChange;
        }
    }

    void _GPad_CancelChange(GPadConfig.KeyCode key)
    {
        UpdateLable();

        _HeartPounding.enabled = false;
        ChangeButton.interactable = true;
    }

    void _GPad_KeyChanged(GPadConfig.KeyCode key)
    {
        UpdateLable();
        _HeartPounding.enabled = false;
        ChangeButton.interactable = true;
    }

    void UpdateLable()
    {
        if (_GPad != null)
        {
            Settings.KeyMap map = _GPad.GetKeyMap(Key);

            if (map.IsValid)
            {
                // Shows the gamepad KeyCode's name; an invalid map leaves the text as it was.
                Lable.text = map.GamepadKey.ToString();
            }
        }
    }


    void _GPad_BeginChange()
    {
        ChangeButton.interactable = false;
    }


    public void Change()
    {
        _GPad.Change(Key);
        // Placeholder while waiting; KeyChanged or CancelChange replace it through UpdateLable.
        Lable.text = "-?-";

        _HeartPounding.enabled = true;
    }
}
