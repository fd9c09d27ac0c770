/*
 * Reads back the values that XmlSaveStream wrote, one element at a time, parsing text
 * culture-invariantly with XmlConvert. Strings, arrays and IStreamable objects first check the
 * null="true" marker and give null or default for it. Arrays walk the child elements twice: once
 * in Count to size the result, then again to fill it. ReadSavable passes this same stream into the
 * object's Load, so nested fields are read by the same reader.
 */
using System;
using System.Xml;
using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// Reads the values that XmlSaveStream wrote (see its format). Unreadable text throws.
    /// </summary>
    public class XmlLoadStream
    {
        private static bool IsNull(XmlElement e)
        {
            // Only the exact text "true" marks null; a missing attribute reads as an empty string,
            // so the element counts as a value.
            return e.Element.GetAttribute(XmlSaveStream.NullAttribute) == "true";
        }

        private static float[] Split(XmlElement e, int count)
        {
            // Trim lets spaces around commas pass, e.g. "1.5, 2, 3" gives three numbers for a
            // Vector3; "1,2,3" for a Vector2 fails the count check and throws.
            string[] texts = e.Element.InnerText.Split(',');
            if (texts.Length != count)
                throw new FormatException(string.Format("{0} expects {1} comma separated numbers", e.Name, count));
            float[] values = new float[count];
            for (int i = 0; i < count; i++)
                values[i] = XmlConvert.ToSingle(texts[i].Trim());
            return values;
        }

        /// <summary>
        /// CDATA content is part of InnerText, so CreateXml values read back here; an element with
        /// no text gives an empty string, not null.
        /// </summary>
        public string ReadString(XmlElement e) { return IsNull(e) ? null : e.Element.InnerText; }
        /// <summary>
        /// Numeric reads ignore the null marker; empty text throws a FormatException from
        /// XmlConvert.
        /// </summary>
        public int ReadInt(XmlElement e) { return XmlConvert.ToInt32(e.Element.InnerText); }
        public uint ReadUInt(XmlElement e) { return XmlConvert.ToUInt32(e.Element.InnerText); }
        public long ReadLong(XmlElement e) { return XmlConvert.ToInt64(e.Element.InnerText); }
        public float ReadFloat(XmlElement e) { return XmlConvert.ToSingle(e.Element.InnerText); }
        public bool ReadBoolean(XmlElement e) { return XmlConvert.ToBoolean(e.Element.InnerText); }

        public Rect ReadRect(XmlElement e)
        {
            float[] v = Split(e, 4);
            return new Rect(v[0], v[1], v[2], v[3]);
        }

        public Vector2 ReadVector2(XmlElement e)
        {
            float[] v = Split(e, 2);
            return new Vector2(v[0], v[1]);
        }

        public Vector3 ReadVector3(XmlElement e)
        {
            float[] v = Split(e, 3);
            return new Vector3(v[0], v[1], v[2]);
        }

        public int[] ReadIntArray(XmlElement e)
        {
            if (IsNull(e)) return null;
            // Only element children are seen, and their names are not checked, so any child
            // element counts as an item.
            int count = Count(e);
            int[] array = new int[count];
            int i = 0;
            for (XmlElement item = e.FirstChild; item != null; item = e.GetNextSibling(item))
                array[i++] = ReadInt(item);
            return array;
        }

        public string[] ReadStringArray(XmlElement e)
        {
            if (IsNull(e)) return null;
            string[] array = new string[Count(e)];
            int i = 0;
            for (XmlElement item = e.FirstChild; item != null; item = e.GetNextSibling(item))
                array[i++] = ReadString(item);
            return array;
        }

        /// <summary>
        /// Makes an object with the creator and loads it from the element (default when null).
        /// </summary>
        public T ReadSavable<T>(XmlElement e, Func<T> creator) where T : IStreamable
        {
            // The creator runs only for elements that are not marked null.
            if (IsNull(e)) return default(T);
            T value = creator();
            value.Load(e, this);
            return value;
        }

        /// <summary>
        /// Reads one object per child element, each made with the creator.
        /// </summary>
        public T[] ReadSavableArray<T>(XmlElement e, Func<T> creator) where T : IStreamable
        {
            if (IsNull(e)) return null;
            T[] array = new T[Count(e)];
            int i = 0;
            for (XmlElement item = e.FirstChild; item != null; item = e.GetNextSibling(item))
                array[i++] = ReadSavable<T>(item, creator);
            return array;
        }

        private static int Count(XmlElement e)
        {
            int count = 0;
            for (XmlElement item = e.FirstChild; item != null; item = e.GetNextSibling(item))
                count++;
            return count;
        }
    }
}
