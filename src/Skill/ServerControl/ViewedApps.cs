/*
 * Holds the advertised apps with their view counts and writes them to and reads them from XML or a
 * binary stream. Each App writes its own name and count, and the outer class writes the whole
 * array through the stream's array helpers.
 */
using System;
using Skill.Framework.IO;

namespace Skill.ServerControl
{
    /// <summary>
    /// How many times each advertised app was shown (AdvertisementManager keeps it in PlayerPrefs as XML).
    /// </summary>
    [Serializable]
    public class ViewedApps : IStreamable
    {
        /// <summary>
        /// Null until loaded or set.
        /// </summary>
        public App[] Apps { get; set; }

        /// <summary>
        /// One advertised app and its view count.
        /// </summary>
        [Serializable]
        public class App : IStreamable
        {
            public string Name;
            /// <summary>
            /// Views of the app; a new entry records the view that made it
            /// </summary>
            public int Count = 1;

            /// <summary>
            /// Factory passed to ReadSavableArray to make each element before it loads.
            /// </summary>
            public static App CreateApp() { return new App(); }

            public void Save(XmlElement e, XmlSaveStream stream)
            {
                e.AppendChild(stream.Create("Name", Name));
                e.AppendChild(stream.Create("Count", Count));
            }

            /// <summary>
            /// Writes name then count; the binary Load reads in this same order, so the two must
            /// change together.
            /// </summary>
            public void Save(BinarySaveStream stream)
            {
                stream.Write(Name);
                stream.Write(Count);
            }

            /// <summary>
            /// Unknown child elements are skipped, and a missing Count leaves the default of 1.
            /// </summary>
            public void Load(XmlElement e, XmlLoadStream stream)
            {
                for (var ele = e.FirstChild; ele != null; ele = e.GetNextSibling(ele))
                {
                    switch (ele.Name)
                    {
                        case "Name":
                            Name = stream.ReadString(ele);
                            break;
                        case "Count":
                            Count = stream.ReadInt(ele);
                            break;
                    }
                }
            }

            /// <summary>
            /// No names in binary data: the fields are read in the order Save wrote them.
            /// </summary>
            public void Load(BinaryLoadStream stream)
            {
                Name = stream.ReadString();
                Count = stream.ReadInt();
            }
        }

        public void Save(XmlElement e, XmlSaveStream stream)
        {
            e.AppendChild(stream.Create<App>("Apps", Apps));
        }

        public void Save(BinarySaveStream stream)
        {
            stream.Write(Apps);
        }

        /// <summary>
        /// Apps stays as it was when the element has no Apps child.
        /// </summary>
        public void Load(XmlElement e, XmlLoadStream stream)
        {
            for (var ele = e.FirstChild; ele != null; ele = e.GetNextSibling(ele))
            {
                switch (ele.Name)
                {
                    case "Apps":
                        Apps = stream.ReadSavableArray<App>(ele, App.CreateApp);
                        break;
                }
            }
        }

        public void Load(BinaryLoadStream stream)
        {
            Apps = stream.ReadSavableArray<App>(App.CreateApp);
        }
    }
}
