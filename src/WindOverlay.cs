/*
 * Hides the image when the factor is below 0.01; otherwise shows it with alpha scaled from zero to
 * MaxAlpha, so 0.5 gives 0.15.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindOverlay : MonoBehaviour
{
    public Image Image;
    public float MaxAlpha = 0.3f;

    public void SetFactor(float factor)
    {
        if (factor < 0.01f)
        {
            Image.gameObject.SetActive(false);
        }
        else
        {
            Image.gameObject.SetActive(true);
            Color c = Image.color;
            c.a = Mathf.Lerp(0f, MaxAlpha, factor);
            Image.color = c;
        }
    }
}
