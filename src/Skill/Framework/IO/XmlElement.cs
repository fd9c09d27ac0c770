namespace Skill.Framework.IO
{
    /// <summary>
    /// One element of a save document. Savable data appends its fields to it as child elements
    /// and reads them back by walking the children:
    /// <code>for (XmlElement el = e.FirstChild; el != null; el = e.GetNextSibling(el))</code>
    /// </summary>
    public class XmlElement
    {
        private System.Xml.XmlElement _Element;

        public XmlElement(System.Xml.XmlElement element)
        {
            _Element = element;
        }

        /// <summary>
        /// The System.Xml element this wraps.
        /// </summary>
        public System.Xml.XmlElement Element { get { return _Element; } }

        /// <summary>
        /// Name of the element.
        /// </summary>
        public string Name { get { return _Element.Name; } }

        /// <summary>
        /// First child element (text, comments and whitespace are skipped), or null when none.
        /// </summary>
        public XmlElement FirstChild { get { return Wrap(_Element.FirstChild); } }

        /// <summary>
        /// The element after the given child of this element, or null when it is the last.
        /// </summary>
        public XmlElement GetNextSibling(XmlElement child)
        {
            return Wrap(child._Element.NextSibling);
        }

        public void AppendChild(XmlElement child)
        {
            _Element.AppendChild(child._Element);
        }

        private static XmlElement Wrap(System.Xml.XmlNode node)
        {
            while (node != null && !(node is System.Xml.XmlElement))
                node = node.NextSibling;
            if (node == null)
                return null;
            return new XmlElement((System.Xml.XmlElement)node);
        }
    }
}
