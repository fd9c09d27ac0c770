using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// Keeps the screen rectangle through which a covering graphic is open (the hole of a hole
    /// fade). Unmasked, nothing is cut out.
    /// </summary>
    public class RectMask : MonoBehaviour
    {
        /// <summary>
        /// The open rectangle, in screen pixels
        /// </summary>
        public Rect Rect { get; private set; }
        /// <summary>
        /// True between Mask and Unmask
        /// </summary>
        public bool IsMasked { get; private set; }

        public void Mask(Rect rect)
        {
            Rect = rect;
            IsMasked = true;
        }

        public void Unmask()
        {
            IsMasked = false;
        }
    }
}
