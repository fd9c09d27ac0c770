/*
 * Shows a joystick graphic where the stick's touch began and slides its thumb inside it by the
 * stick's axes. Both are hidden while the stick is not detecting.
 */
using Skill.Framework;
using Skill.Framework.IO;
using UnityEngine;
using UnityEngine.UI;

public class JoyStickThumb : MonoBehaviour
{
    public JoyStick Stick;
    public RectTransform Thumb;
    public float Size = 0.1f;
    public float ThumbSize = 0.4f;
    public float MaxThumbOffset = 0.25f;

    RectTransform _Transform;
    Image _Image;

    private void Awake()
    {
        _Transform = GetComponent<RectTransform>();
        _Image = GetComponent<Image>();
    }

    private void Update()
    {
        if (Stick.IsDetecting)
        {
            _Image.enabled = true;
            Thumb.gameObject.SetActive(true);

            // Converts the start position from pixels to the 0–1 range used by anchors. For
            // example, a touch at (480, 270) on a 1920×1080 screen gives (0.25, 0.25), and a Size
            // of 0.1 then gives anchors 0.15 to 0.35.
            Vector2 start = new Vector2(Stick.StartPosition.x / Screen.width, Stick.StartPosition.y / Screen.height);

            _Transform.pivot = new Vector2(0.5f, 0.5f);
            _Transform.anchorMin = new Vector2(start.x - Size, start.y - Size);
            _Transform.anchorMax = new Vector2(start.x + Size, start.y + Size);
            

            // The axes are scaled by MaxThumbOffset and added to both thumb anchors. For example,
            // an axis value of 1 shifts the thumb by 0.25 of the parent's width.
            Vector2 center = new Vector2(Stick.HorizontalAxis * MaxThumbOffset, Stick.VerticalAxis * MaxThumbOffset);

            Thumb.pivot = new Vector2(0.5f, 0.5f);
            Thumb.anchorMin = new Vector2(0.5f - ThumbSize, 0.5f - ThumbSize) + center;
            Thumb.anchorMax = new Vector2(0.5f + ThumbSize, 0.5f + ThumbSize) + center;
        }
        else
        {
            _Image.enabled = false;
            Thumb.gameObject.SetActive(false);
        }
    }
}
