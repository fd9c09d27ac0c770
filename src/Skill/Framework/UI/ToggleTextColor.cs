using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// Colors the Text of this object with On or Off as IsOn says.
    /// </summary>
    [RequireComponent(typeof(UnityEngine.UI.Text))]
    public class ToggleTextColor : MonoBehaviour
    {
        public Color On = Color.white;
        public Color Off = Color.gray;

        private bool _IsOn = true;

        public bool IsOn
        {
            get { return _IsOn; }
            set
            {
                _IsOn = value;
                GetComponent<UnityEngine.UI.Text>().color = _IsOn ? On : Off;
            }
        }
    }
}
