using System.IO;
using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// Writes values in the order they are given. Strings, arrays and objects that may be null
    /// are preceded by a bool (false = null); an array then gives its length, followed by its
    /// items; an object then writes its fields through its own Save.
    /// </summary>
    public class BinarySaveStream
    {
        private BinaryWriter _Writer;

        public BinarySaveStream(BinaryWriter writer)
        {
            _Writer = writer;
        }

        public void Write(string value)
        {
            _Writer.Write(value != null);
            if (value != null) _Writer.Write(value);
        }

        public void Write(int value) { _Writer.Write(value); }
        public void Write(uint value) { _Writer.Write(value); }
        public void Write(long value) { _Writer.Write(value); }
        public void Write(float value) { _Writer.Write(value); }
        public void Write(bool value) { _Writer.Write(value); }

        public void Write(Rect value)
        {
            _Writer.Write(value.x);
            _Writer.Write(value.y);
            _Writer.Write(value.width);
            _Writer.Write(value.height);
        }

        public void Write(Vector2 value)
        {
            _Writer.Write(value.x);
            _Writer.Write(value.y);
        }

        public void Write(Vector3 value)
        {
            _Writer.Write(value.x);
            _Writer.Write(value.y);
            _Writer.Write(value.z);
        }

        public void Write(int[] value)
        {
            _Writer.Write(value != null);
            if (value == null) return;
            _Writer.Write(value.Length);
            for (int i = 0; i < value.Length; i++)
                _Writer.Write(value[i]);
        }

        public void Write(string[] value)
        {
            _Writer.Write(value != null);
            if (value == null) return;
            _Writer.Write(value.Length);
            for (int i = 0; i < value.Length; i++)
                Write(value[i]);
        }

        public void Write<T>(T value) where T : IStreamable
        {
            _Writer.Write(value != null);
            if (value != null) value.Save(this);
        }

        public void Write<T>(T[] value) where T : IStreamable
        {
            _Writer.Write(value != null);
            if (value == null) return;
            _Writer.Write(value.Length);
            for (int i = 0; i < value.Length; i++)
                Write<T>(value[i]);
        }
    }
}
