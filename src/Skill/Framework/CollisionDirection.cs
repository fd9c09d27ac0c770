using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Tells on which side of an object a contact lies, from the contact normal as the object's own
    /// collision message gives it (the normal points away from the other collider, toward this
    /// object): a contact below has a normal pointing up.
    /// </summary>
    public static class CollisionDirection
    {
        /// <summary>
        /// Smallest normal component (cos 45°) that counts as one direction
        /// </summary>
        public const float Threshold = 0.7f;

        /// <summary>
        /// The other collider is above (a head hit)
        /// </summary>
        public static bool IsUp(this ContactPoint contact)
        {
            return contact.normal.y < -Threshold;
        }

        /// <summary>
        /// The other collider is below (standing on it)
        /// </summary>
        public static bool IsDown(this ContactPoint contact)
        {
            return contact.normal.y > Threshold;
        }

        /// <summary>
        /// The other collider is on the left
        /// </summary>
        public static bool IsLeft(this ContactPoint contact)
        {
            return contact.normal.x > Threshold;
        }

        /// <summary>
        /// The other collider is on the right
        /// </summary>
        public static bool IsRight(this ContactPoint contact)
        {
            return contact.normal.x < -Threshold;
        }

        /// <summary>
        /// The other collider is on the left or on the right
        /// </summary>
        public static bool IsSide(this ContactPoint contact)
        {
            return IsLeft(contact) || IsRight(contact);
        }
    }
}
