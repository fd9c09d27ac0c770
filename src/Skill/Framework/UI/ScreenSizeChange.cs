using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// Detects a change of the screen size. Keep it in a field: IsChanged is true once per change
    /// (and on the first read).
    /// </summary>
    public struct ScreenSizeChange
    {
        private int _Width;
        private int _Height;

        public bool IsChanged
        {
            get
            {
                if (_Width != Screen.width || _Height != Screen.height)
                {
                    _Width = Screen.width;
                    _Height = Screen.height;
                    return true;
                }
                return false;
            }
        }
    }
}
