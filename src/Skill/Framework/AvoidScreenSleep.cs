using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Keeps the screen awake while this component is enabled.
    /// </summary>
    public class AvoidScreenSleep : MonoBehaviour
    {
        void OnEnable()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        void OnDisable()
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }
}
