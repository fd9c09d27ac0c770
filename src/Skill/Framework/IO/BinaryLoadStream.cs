using System;
using System.IO;
using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// Reads the values that BinarySaveStream wrote, in the same order (see its format).
    /// </summary>
    public class BinaryLoadStream
    {
        private BinaryReader _Reader;

        public BinaryLoadStream(BinaryReader reader)
        {
            _Reader = reader;
        }

        /// <summary>
        /// A bool flag precedes each string; false means null, so null and empty strings come back
        /// distinct.
        /// </summary>
        public string ReadString() { return _Reader.ReadBoolean() ? _Reader.ReadString() : null; }
        public int ReadInt() { return _Reader.ReadInt32(); }
        public uint ReadUInt() { return _Reader.ReadUInt32(); }
        public long ReadLong() { return _Reader.ReadInt64(); }
        public float ReadFloat() { return _Reader.ReadSingle(); }
        public bool ReadBoolean() { return _Reader.ReadBoolean(); }

        public Rect ReadRect()
        {
            float x = _Reader.ReadSingle();
            float y = _Reader.ReadSingle();
            float width = _Reader.ReadSingle();
            float height = _Reader.ReadSingle();
            return new Rect(x, y, width, height);
        }

        public Vector2 ReadVector2()
        {
            float x = _Reader.ReadSingle();
            float y = _Reader.ReadSingle();
            return new Vector2(x, y);
        }

        public Vector3 ReadVector3()
        {
            float x = _Reader.ReadSingle();
            float y = _Reader.ReadSingle();
            float z = _Reader.ReadSingle();
            return new Vector3(x, y, z);
        }

        public int[] ReadIntArray()
        {
            if (!_Reader.ReadBoolean()) return null;
            // The length comes from the stream; a negative one makes the array creation throw
            // OverflowException.
            int[] array = new int[_Reader.ReadInt32()];
            for (int i = 0; i < array.Length; i++)
                array[i] = _Reader.ReadInt32();
            return array;
        }

        public string[] ReadStringArray()
        {
            if (!_Reader.ReadBoolean()) return null;
            string[] array = new string[_Reader.ReadInt32()];
            for (int i = 0; i < array.Length; i++)
                array[i] = ReadString();
            return array;
        }

        /// <summary>
        /// Makes an object with the creator and loads it (default when it was written null).
        /// </summary>
        public T ReadSavable<T>(Func<T> creator) where T : IStreamable
        {
            // default(T) is null for a class and a zeroed value for a struct.
            if (!_Reader.ReadBoolean()) return default(T);
            T value = creator();
            // For a struct T, Load fills this local copy, which is then returned.
            value.Load(this);
            return value;
        }

        public T[] ReadSavableArray<T>(Func<T> creator) where T : IStreamable
        {
            if (!_Reader.ReadBoolean()) return null;
            T[] array = new T[_Reader.ReadInt32()];
            for (int i = 0; i < array.Length; i++)
                array[i] = ReadSavable<T>(creator);
            return array;
        }
    }
}
