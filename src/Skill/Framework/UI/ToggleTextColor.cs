using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// The On and Off colors of the Text of this object (ColorBank sets them).
    /// </summary>
    [RequireComponent(typeof(UnityEngine.UI.Text))]
    public class ToggleTextColor : MonoBehaviour
    {
        public Color On = Color.white;
        public Color Off = Color.gray;
    }
}
