using UnityEngine;
using Skill.Framework.Modules;

namespace Skill.Framework.Modules
{
    /// <summary>
    /// Deactivates its own GameObject as soon as Awake runs, so it is hidden once play starts.
    /// </summary>
    public class EditorObject : MonoBehaviour
    {
        public bool DisableOnAwake;
        private void Awake()
        {
            gameObject.SetActive(false);
        }
    }
}
