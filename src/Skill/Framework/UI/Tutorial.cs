using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// A tutorial overlay. While one is active, IsShowing is true and menus leave the back key to
    /// it.
    /// </summary>
    public class Tutorial : MonoBehaviour
    {
        private static int _ShowingCount;

        /// <summary>
        /// True while a tutorial overlay is active
        /// </summary>
        public static bool IsShowing { get { return _ShowingCount > 0; } }

        protected virtual void OnEnable()
        {
            _ShowingCount++;
        }

        protected virtual void OnDisable()
        {
            _ShowingCount--;
        }
    }
}
