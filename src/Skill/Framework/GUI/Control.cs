using System.Collections.Generic;
using UnityEngine;

namespace Skill.Framework.GUI
{
    /// <summary>
    /// An IMGUI control placed in a cell of its Frame's grid.
    /// </summary>
    public abstract class Control
    {
        public int Row { get; set; }
        public int Column { get; set; }

        /// <summary>
        /// Draw the control in the given screen rectangle (inside OnGUI)
        /// </summary>
        public abstract void OnGUI(Rect rect);
    }

    /// <summary>
    /// Controls of a frame, drawn in the order they were added.
    /// </summary>
    public class ControlCollection : List<Control>
    {
    }
}
