using Skill.Framework;
using UnityEngine;

[ExecuteInEditMode]
public class GUIText3D : MonoBehaviour
{
    #region Variables

    public GUIText Text;

    #endregion


    void Update()
    {
        if (Text != null)
        {
            // GUIText positions use viewport units, so pixel coordinates are divided by screen
            // size.
            Vector3 ScreenPos = Camera.main.WorldToScreenPoint(transform.position);
            ScreenPos.z = 0;
            ScreenPos.x = ScreenPos.x / Screen.width;
            ScreenPos.y = ScreenPos.y / Screen.height;

            Text.transform.position = ScreenPos;
        }
    }
}
