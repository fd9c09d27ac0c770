using System.Xml;
using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// Creates the elements of a save document. A value is the text of its element (culture
    /// invariant); Rect and vectors are comma separated ("x,y,width,height", "x,y", "x,y,z");
    /// an array holds one "Item" child per entry; an IStreamable holds the children its Save
    /// appends. A null string, array or object is an empty element with the attribute null="true".
    /// </summary>
    public class XmlSaveStream
    {
        /// <summary>
        /// Attribute that marks a null value.
        /// </summary>
        public const string NullAttribute = "null";
        /// <summary>
        /// Name of the child elements of an array.
        /// </summary>
        public const string ItemName = "Item";

        private XmlDocument _Document;

        public XmlSaveStream(XmlDocument document)
        {
            _Document = document;
        }

        /// <summary>
        /// Creates an empty element that belongs to the document.
        /// </summary>
        public XmlElement CreateElement(string name)
        {
            return new XmlElement(_Document.CreateElement(name));
        }

        private XmlElement CreateText(string name, string text)
        {
            XmlElement e = CreateElement(name);
            if (text == null)
                e.Element.SetAttribute(NullAttribute, "true");
            else
                e.Element.InnerText = text;
            return e;
        }

        private XmlElement CreateNull(string name)
        {
            return CreateText(name, null);
        }

        public XmlElement Create(string name, string value) { return CreateText(name, value); }
        public XmlElement Create(string name, int value) { return CreateText(name, XmlConvert.ToString(value)); }
        public XmlElement Create(string name, uint value) { return CreateText(name, XmlConvert.ToString(value)); }
        public XmlElement Create(string name, long value) { return CreateText(name, XmlConvert.ToString(value)); }
        public XmlElement Create(string name, float value) { return CreateText(name, XmlConvert.ToString(value)); }
        public XmlElement Create(string name, bool value) { return CreateText(name, XmlConvert.ToString(value)); }

        public XmlElement Create(string name, Rect value)
        {
            return CreateText(name, Join(value.x, value.y, value.width, value.height));
        }

        public XmlElement Create(string name, Vector2 value)
        {
            return CreateText(name, Join(value.x, value.y));
        }

        public XmlElement Create(string name, Vector3 value)
        {
            return CreateText(name, Join(value.x, value.y, value.z));
        }

        public XmlElement Create(string name, int[] value)
        {
            if (value == null) return CreateNull(name);
            XmlElement e = CreateElement(name);
            for (int i = 0; i < value.Length; i++)
                e.AppendChild(Create(ItemName, value[i]));
            return e;
        }

        public XmlElement Create(string name, string[] value)
        {
            if (value == null) return CreateNull(name);
            XmlElement e = CreateElement(name);
            for (int i = 0; i < value.Length; i++)
                e.AppendChild(Create(ItemName, value[i]));
            return e;
        }

        public XmlElement Create<T>(string name, T value) where T : IStreamable
        {
            if (value == null) return CreateNull(name);
            XmlElement e = CreateElement(name);
            value.Save(e, this);
            return e;
        }

        public XmlElement Create<T>(string name, T[] value) where T : IStreamable
        {
            if (value == null) return CreateNull(name);
            XmlElement e = CreateElement(name);
            for (int i = 0; i < value.Length; i++)
                e.AppendChild(Create<T>(ItemName, value[i]));
            return e;
        }

        /// <summary>
        /// Like Create(string, string) for text that may hold markup: kept in a CDATA section
        /// (as escaped text when it contains "]]&gt;"). Read back with ReadString.
        /// </summary>
        public XmlElement CreateXml(string name, string value)
        {
            if (value == null || value.Contains("]]>")) return CreateText(name, value);
            XmlElement e = CreateElement(name);
            e.Element.AppendChild(_Document.CreateCDataSection(value));
            return e;
        }

        /// <summary>
        /// An array of CreateXml items. Read back with ReadStringArray.
        /// </summary>
        public XmlElement CreateXml(string name, string[] value)
        {
            if (value == null) return CreateNull(name);
            XmlElement e = CreateElement(name);
            for (int i = 0; i < value.Length; i++)
                e.AppendChild(CreateXml(ItemName, value[i]));
            return e;
        }

        private static string Join(params float[] values)
        {
            string[] texts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
                texts[i] = XmlConvert.ToString(values[i]);
            return string.Join(",", texts);
        }
    }
}
