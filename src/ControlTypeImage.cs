using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Changes control type image.
/// </summary>
public class ControlTypeImage : MonoBehaviour
{
    /// <summary>
    /// Classic image.
    /// </summary>
    public Sprite Classic;
    /// <summary>
    /// Modern image.
    /// </summary>
    public Sprite Modern;
    public Sprite Gamepad;
    /// <summary>
    /// Control image.
    /// </summary>
    public Image Image;

    /// <summary>
    /// Gets selected control type.
    /// </summary>
    private ControllerType _SelectedType;

    private void Start()
    {
        UpdateImage();
    }

    private void Update()
    {
        // Polls the global setting and swaps the image only when it differs from the last value
        // seen.
        if (_SelectedType != GlobalSettings.MyInstance.Controller)
        {
            UpdateImage();
        }
    }

    private void UpdateImage()
    {
        _SelectedType = GlobalSettings.MyInstance.Controller;

        // Only Classic, Modern1 and GamePad have sprites. Any other type keeps the current sprite.
        switch (_SelectedType)
        {
            case ControllerType.Classic:
                Image.sprite = Classic;
                break;
            case ControllerType.Modern1:
                Image.sprite = Modern;
                break;
            case ControllerType.GamePad:
                Image.sprite = Gamepad;
                break;
            default:
                break;
        }
    }
}
