using UnityEngine;

namespace Skill.Framework.GUI
{
    /// <summary>
    /// A screen area laid out as a grid; OnGUI draws each control in its cell.
    /// </summary>
    public class Frame
    {
        public Rect Position { get; set; }
        public Grid Grid { get; private set; }
        public ControlCollection Controls { get; private set; }

        public Frame(string name)
        {
            Grid = new Grid();
            Controls = new ControlCollection();
        }

        /// <summary>
        /// Draw the controls (call inside OnGUI). A row or column out of the grid is clamped to it.
        /// </summary>
        public void OnGUI()
        {
            Rect position = Position;
            float[] rowStarts, rowSizes, columnStarts, columnSizes;
            Grid.RowDefinitions.Layout(position.height, out rowStarts, out rowSizes);
            Grid.ColumnDefinitions.Layout(position.width, out columnStarts, out columnSizes);
            foreach (var control in Controls)
            {
                int row = Mathf.Clamp(control.Row, 0, rowSizes.Length - 1);
                int column = Mathf.Clamp(control.Column, 0, columnSizes.Length - 1);
                control.OnGUI(new Rect(position.x + columnStarts[column], position.y + rowStarts[row], columnSizes[column], rowSizes[row]));
            }
        }
    }
}
