/*
 * Draws converted text labels at the screen positions of world transforms. Start converts each
 * entry's Text once with PersianText.Convert into TranslatedText, which is not serialized. OnGUI
 * scales the font to the screen size and draws a 400x100 label centred on each entry's projected
 * point.
 */
using Skill.Framework;
using System;
using System.Text;
using UnityEngine;

public class TextScreen : MonoBehaviour
{
    [Serializable]
    public class TextScreenData
    {
        public string Name;
        public string Text;
        public Transform Position;

        [NonSerialized, HideInInspector]
        public string TranslatedText;
    }

    public TextScreenData[] Data;
    public GUIStyle Style;
    public int Depth = 1;
    public float ScaleFactor = 0.1f;


    void Start()
    {
        // Converted only here, so later edits to Text are not shown.
        for (int i = 0; i < Data.Length; i++)
        {
            Data[i].TranslatedText = PersianText.Convert(Data[i].Text);
        }
    }

    void OnGUI()
    {
        GUI.depth = Depth;
        // The font size follows the mean screen side: 1920x1080 with ScaleFactor 0.1 gives 150.
        Style.fontSize = (int)((Screen.width + Screen.height) * 0.5f * ScaleFactor);
        for (int i = 0; i < Data.Length; i++)
        {
            // Entries without a Position are skipped.
            if (Data[i].Position != null)
            {
                Vector3 pos = Camera.main.WorldToScreenPoint(Data[i].Position.position);
                // Screen y counts up from the bottom while GUI y counts down from the top, so y is
                // flipped. A point at (960, 700) on a 1080-high screen gives a rect at x 760, y
                // 330.
                Rect rect = new Rect(pos.x - 200, Screen.height - pos.y - 50, 400, 100);
                GUI.Label(rect, Data[i].TranslatedText, Style);
            }
        }
    }
}
