/*
 * Keeps a GUIText placed over this object's world position every frame, in the editor as well as
 * in play mode.
 */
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
            Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
            screenPos.z = 0;
            // Dividing the pixel position by the screen size gives the 0..1 coordinates GUIText
            // uses; x 960 on a 1920-wide screen becomes 0.5.
            screenPos.x = screenPos.x / Screen.width;
            screenPos.y = screenPos.y / Screen.height;

            Text.transform.position = screenPos;
        }
    }
}
