using System;

namespace Skill.Framework.IO
{
    /// <summary>
    /// A uint kept in memory masked with a random key (see SafeInt). Converts to and from uint
    /// implicitly; a default value is 0.
    /// </summary>
    [Serializable]
    public struct SafeUInt
    {
        private uint _Key;
        private uint _Masked;

        public SafeUInt(uint value)
        {
            _Key = (uint)System.Random.Shared.Next();
            _Masked = value ^ _Key;
        }

        public uint Value { get { return _Masked ^ _Key; } }

        public static implicit operator uint(SafeUInt value) { return value.Value; }
        public static implicit operator SafeUInt(uint value) { return new SafeUInt(value); }
    }
}
