namespace Skill.Framework.IO
{
    /// <summary>
    /// Data that writes itself to and reads itself from the save streams, in XML form (named
    /// elements, any order) and in binary form (fixed order).
    /// </summary>
    public interface IStreamable
    {
        /// <summary>
        /// Appends one child element per field to the given element.
        /// </summary>
        void Save(XmlElement e, XmlSaveStream stream);

        /// <summary>
        /// Writes the fields in a fixed order that Load(BinaryLoadStream) reads back.
        /// </summary>
        void Save(BinarySaveStream stream);

        /// <summary>
        /// Reads the fields from the child elements of the given element, matched by name.
        /// </summary>
        void Load(XmlElement e, XmlLoadStream stream);

        /// <summary>
        /// Reads the fields in the order Save(BinarySaveStream) wrote them.
        /// </summary>
        void Load(BinaryLoadStream stream);
    }
}
