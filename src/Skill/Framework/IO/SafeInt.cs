using System;

namespace Skill.Framework.IO
{
    /// <summary>
    /// An int kept in memory masked with a random key, so a memory scanner does not find the plain
    /// value. Converts to and from int implicitly; a default value is 0.
    /// </summary>
    [Serializable]
    public struct SafeInt
    {
        private int _Key;
        private int _Masked;

        public SafeInt(int value)
        {
            _Key = System.Random.Shared.Next();
            _Masked = value ^ _Key;
        }

        public int Value { get { return _Masked ^ _Key; } }

        public static implicit operator int(SafeInt value) { return value.Value; }
        public static implicit operator SafeInt(int value) { return new SafeInt(value); }
    }
}
