using UnityEngine;

namespace Skill.Framework.GUI
{
    /// <summary>
    /// Text drawn in its grid cell with GUI.Label.
    /// </summary>
    public class Label : Control
    {
        public string Text { get; set; }
        public GUIStyle Style { get; set; }

        public override void OnGUI(Rect rect)
        {
            UnityEngine.GUI.Label(rect, Text, Style);
        }
    }
}
