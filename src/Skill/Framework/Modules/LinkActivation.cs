using UnityEngine;

namespace Skill.Framework.Modules
{
    /// <summary>
    /// Links the active state of other objects to this object: they are activated and deactivated
    /// with it. Relink lets them go: they keep their state and no longer follow this object, as a
    /// dying PipeFlower does before it goes away.
    /// </summary>
    public class LinkActivation : MonoBehaviour
    {
        /// <summary>
        /// The linked objects.
        /// </summary>
        public GameObject[] Objects;

        private bool _Unlinked;

        private void OnEnable()
        {
            if (!_Unlinked)
                Utility.Activate(Objects, true);
        }

        private void OnDisable()
        {
            if (!_Unlinked)
                Utility.Activate(Objects, false);
        }

        /// <summary>
        /// End the link: the objects stay as they are when this object goes away.
        /// </summary>
        public void Relink()
        {
            _Unlinked = true;
        }
    }
}
