/*
 * Tints every image in Images with EnableColor or DisableColor, which callers use to mirror a
 * button's interactable state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisableImage : MonoBehaviour
{
    public Color EnableColor;
    public Color DisableColor;
    public Image[] Images;

    public void SetEnable(bool enable)
    {
        foreach (var image in Images)
        {
            if (enable)
                image.color = EnableColor;
            else
                image.color = DisableColor;
        }
    }
}
