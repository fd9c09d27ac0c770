using UnityEngine;
using Skill.Framework.Modules;

namespace Skill.Framework.Modules
{
    /// <summary>
    /// With DisableOnAwake, deactivates its own GameObject as soon as Awake runs, so it is hidden
    /// once play starts.
    /// </summary>
    public class EditorObject : MonoBehaviour
    {
        public bool DisableOnAwake;
        private void Awake()
        {
            if (DisableOnAwake) gameObject.SetActive(false);
        }
    }
}
