/*
 * Greys out a button together with all of its child images and texts when it is made
 * non-interactive. When it is enabled again, it restores their original colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtendedButton : MonoBehaviour
{
    public Color ImageColor;
    public Color TextColor;

    private Button _Button;
    private Image[] _Images;
    private Text[] _Texts;
    private Color[] _ImageColors;
    private Color[] _TextColors;

    /// <summary>
    /// Captures each child's starting color once. SetInteractable depends on these arrays, so it
    /// must not run before Start, and children added later are not tracked.
    /// </summary>
    private void Start()
    {
        _Button = GetComponent<Button>();
        _Images = GetComponentsInChildren<Image>();
        _ImageColors = new Color[_Images.Length];
        for (int i = 0; i < _Images.Length; i++)
            _ImageColors[i] = _Images[i].color;
        _Texts = GetComponentsInChildren<Text>();
        _TextColors = new Color[_Texts.Length];
        for (int i = 0; i < _Texts.Length; i++)
            _TextColors[i] = _Texts[i].color;
    }

    public void SetInteractable(bool enable)
    {
        _Button.interactable = enable;
        if (enable == true)
        {
            for (int i = 0; i < _Images.Length; i++)
                _Images[i].color = _ImageColors[i];
            for (int i = 0; i < _Texts.Length; i++)
                _Texts[i].color = _TextColors[i];
        }
        else
        {

            for (int i = 0; i < _Images.Length; i++)
                _Images[i].color = ImageColor;
            for (int i = 0; i < _Texts.Length; i++)
                _Texts[i].color = TextColor;
        }
    }
}
