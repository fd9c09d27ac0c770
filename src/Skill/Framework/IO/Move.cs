using System;
using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// a sequence of virtual thumb movements
    /// </summary>
    public class Move
    {
        public event EventHandler Perform;

        /// <summary>
        /// With no sequence arguments, params yields an empty array; an explicit null array is
        /// stored as null.
        /// </summary>
        public Move( String name, params int[] sequence )
        {
            Name = name;
            Sequence = sequence;
        }

        public bool IsSubMove { get; set; }

        /// <summary>
        /// Name of this virtual thumb movement sequence
        /// </summary>
        public string Name { get; private set; }

        public int[] Sequence { get; private set; }

        internal void RaisePerform()
        {
            // Without subscribers nothing happens.
            if (Perform != null)
                Perform( this, EventArgs.Empty );
        }
    }
}
