using System;

namespace Skill.Framework.IO
{
    /// <summary>
    /// A bool kept in memory masked with a random key (see SafeInt). Converts to and from bool
    /// implicitly; a default value is false.
    /// </summary>
    [Serializable]
    public struct SafeBool
    {
        private int _Key;
        private int _Masked;

        public SafeBool(bool value)
        {
            _Key = System.Random.Shared.Next();
            _Masked = (value ? 1 : 0) ^ _Key;
        }

        public bool Value { get { return (_Masked ^ _Key) != 0; } }

        public static implicit operator bool(SafeBool value) { return value.Value; }
        public static implicit operator SafeBool(bool value) { return new SafeBool(value); }
    }
}
