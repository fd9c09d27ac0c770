/*
 * In every GUI pass, draws Texture over the whole screen at GUI depth Depth, tinted with Color;
 * the default tint is black at 10% alpha.
 */
using Skill.Framework;
using UnityEngine;

public class ScreenOvelay : MonoBehaviour
{
    public Texture2D Texture;
    public int Depth = 3;
    public Color Color = new Color(0, 0, 0, 0.1f);

    void OnGUI()
    {
        GUI.depth = Depth;
        GUI.color = Color;
        Rect rect = Utility.ScreenRect;
        GUI.DrawTexture(rect, Texture);
    }
}
