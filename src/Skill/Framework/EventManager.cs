using System;
using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// Events of an object (hit, die) that other objects raise on it.
    /// </summary>
    public class EventManager : MonoBehaviour
    {
        /// <summary>
        /// The object was hit
        /// </summary>
        public event EventHandler<HitEventArgs> Hit;
        /// <summary>
        /// The object died
        /// </summary>
        public event EventHandler Die;

        public void RaiseHit(object sender, HitEventArgs e)
        {
            if (Hit != null) Hit(sender, e);
        }

        public void RaiseDie(object sender, EventArgs e)
        {
            if (Die != null) Die(sender, e);
        }
    }
}
