using UnityEngine;

/// <summary>
/// Settings for internal scaling of graphics fonts
/// </summary>
public class TextFontScale : MonoBehaviour
{
    /// <summary>
    /// Coefficient of scaling rates
    /// </summary>
    public float ScaleFactor = 0.1f;

    private GUIText _Text;

    #region INITIALIZATION

    void Start()
    {
        _Text = GetComponent<GUIText>();
    }

    #endregion

    #region PROCESSING

    void Update()
    {
        if (_Text != null)
        {
            // Average of the screen sides. For example, 1920x1080 gives 1500, and with 0.1 that is
            // size 150. It is recomputed every frame, so it follows resizes.
            float meanScreenSide = (Screen.width + Screen.height) * 0.5f;
            _Text.fontSize = Mathf.FloorToInt(meanScreenSide * ScaleFactor);
        }
    }

    #endregion
}
