/*
 * Describes, per app entry, the version on the server, the version below which an upgrade is
 * forced, the market, and localized version texts, and saves and loads all of it as XML or binary
 * through the ISavable stream methods. The nesting is AppVersionData holding App entries, each
 * holding VersionDescription entries, and each level's save and load calls into the next level
 * through the streams. Each level keeps its own dirty flag, which its setters set, and reports
 * dirty if any child does. Every Load ends with SetAsClean, so freshly read data counts as
 * unchanged.
 */
using Skill.Framework;
using Skill.Framework.IO;
using static Skill.Framework.Localization;
using System;
namespace Skill.ServerControl
{
    [Serializable]
    public class AppVersionData : ISavable
    {
        private bool _IsDirty;
        /// <summary>
        /// True if this object's own flag is set or any non-null app reports dirty; null entries
        /// are skipped.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                if (_IsDirty)
                {
                    return _IsDirty;
                }
                if (_Apps != null)
                {
                    for (int j = 0; j < _Apps.Length; j++)
                    {
                        if (_Apps[j] != null && _Apps[j].IsDirty)
                        {
                            return true;
                        }
                    }
                }
                return _IsDirty;
            }
        }

        private App[] _Apps;
        public App[] Apps
        {
            get { return _Apps; }
            set
            {
                // Assigning the same array reference does not mark dirty, and edits inside the
                // array show up through the apps' own flags rather than here.
                if (_Apps != value)
                {
                    _Apps = value;
                    _IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Clears this flag and, one level at a time, the flags of every non-null app and of their
        /// descriptions.
        /// </summary>
        public void SetAsClean()
        {
            _IsDirty = false;
            if (_Apps != null)
            {
                for (int j = 0; j < _Apps.Length; j++)
                {
                    if (_Apps[j] != null)
                    {
                        _Apps[j].SetAsClean();
                    }
                }
            }

        }

        /// <summary>
        /// Factory passed to ReadSavableArray when loading; App.CreateApp and
        /// VersionDescription.CreateVersionDescription play the same role one level down.
        /// </summary>
        public static AppVersionData CreateAppVersionData()
        {
            return new AppVersionData();
        }
        public void Save(XmlElement e, XmlSaveStream stream)
        {
            // The whole array is written as one child element named Apps, the name Load looks for.
            var n = stream.Create("Apps", _Apps);
            e.AppendChild(n);
        }

        public void Save(BinarySaveStream stream)
        {
            stream.Write(_Apps);
        }

        public void Load(XmlElement e, XmlLoadStream stream)
        {
            // Children are matched by name; unknown elements are ignored, and a missing Apps
            // element leaves _Apps as it was.
            for (var n = e.FirstChild; n != null; n = e.GetNextSibling(n))
            {
                switch (n.Name)
                {
                    case "Apps":
                        _Apps = stream.ReadSavableArray<App>(n, App.CreateApp);
                        break;
                }
            }
            // Reading sets the fields directly and bypasses the setters, and this call then clears
            // any flag left from before, so the loaded object reports clean.
            SetAsClean();
        }
        
        public void Load(BinaryLoadStream stream)
        {
            // Binary data carries no names, so this must read exactly what Save(BinarySaveStream)
            // wrote, in the same order.
            _Apps = stream.ReadSavableArray<App>(App.CreateApp);
            SetAsClean();
        }

        [Serializable]
        public class App : ISavable
        {
            private bool _IsDirty;
            /// <summary>
            /// Same rule as the outer IsDirty, applied here to the descriptions.
            /// </summary>
            public bool IsDirty
            {
                get
                {
                    if (_IsDirty)
                    {
                        return _IsDirty;
                    }
                    if (_Descriptions != null)
                    {
                        for (int j = 0; j < _Descriptions.Length; j++)
                        {
                            if (_Descriptions[j] != null && _Descriptions[j].IsDirty)
                            {
                                return true;
                            }
                        }
                    }
                    return _IsDirty;
                }
            }

            private string _Id;
            public string Id
            {
                get { return _Id; }
                set
                {
                    // Id, Version and ForceVersion mark dirty only when the value actually
                    // changes.
                    if (_Id != value)
                    {
                        _Id = value;
                        _IsDirty = true;
                    }
                }
            }

            private int _Version;
            public int Version
            {
                get { return _Version; }
                set
                {
                    if (_Version != value)
                    {
                        _Version = value;
                        _IsDirty = true;
                    }
                }
            }

            private int _ForceVersion;
            public int ForceVersion
            {
                get { return _ForceVersion; }
                set
                {
                    if (_ForceVersion != value)
                    {
                        _ForceVersion = value;
                        _IsDirty = true;
                    }
                }
            }

            private MarketType _Market;
            public MarketType Market
            {
                get { return _Market; }
                // Unlike the other setters, this one marks dirty even when the value is unchanged.
                set
                {
                    _Market = value;
                    _IsDirty = true;
                }
            }

            private VersionDescription[] _Descriptions;
            public VersionDescription[] Descriptions
            {
                get { return _Descriptions; }
                set
                {
                    if (_Descriptions != value)
                    {
                        _Descriptions = value;
                        _IsDirty = true;
                    }
                }
            }

            public void SetAsClean()
            {
                _IsDirty = false;
                if (_Descriptions != null)
                {
                    for (int j = 0; j < _Descriptions.Length; j++)
                    {
                        if (_Descriptions[j] != null)
                        {
                            _Descriptions[j].SetAsClean();
                        }
                    }
                }

            }

            public static App CreateApp()
            {
                return new App();
            }
            /// <summary>
            /// Writes five child elements. Market is stored as its integer value, so reordering the
            /// MarketType members would change how saved data reads back.
            /// </summary>
            public void Save(XmlElement e, XmlSaveStream stream)
            {
                var n = stream.Create("Id", _Id);
                e.AppendChild(n);
                n = stream.Create("Version", _Version);
                e.AppendChild(n);
                n = stream.Create("ForceVersion", _ForceVersion);
                e.AppendChild(n);
                n = stream.Create("Market", (int)_Market);
                e.AppendChild(n);
                n = stream.Create("Descriptions", _Descriptions);
                e.AppendChild(n);
            }

            public void Save(BinarySaveStream stream)
            {
                // The field order here is the binary format: Id, Version, ForceVersion, Market as
                // an int, then Descriptions. Load(BinaryLoadStream) reads them in the same order.
                stream.Write(_Id);
                stream.Write(_Version);
                stream.Write(_ForceVersion);
                stream.Write((int)_Market);
                stream.Write(_Descriptions);
            }

            public void Load(XmlElement e, XmlLoadStream stream)
            {
                // Elements may come in any order. Any that are absent keep their current values,
                // which on a fresh App are null, 0 and the MarketType with value 0.
                for (var n = e.FirstChild; n != null; n = e.GetNextSibling(n))
                {
                    switch (n.Name)
                    {
                        case "Id":
                            _Id = stream.ReadString(n);
                            break;
                        case "Version":
                            _Version = stream.ReadInt(n);
                            break;
                        case "ForceVersion":
                            _ForceVersion = stream.ReadInt(n);
                            break;
                        case "Market":
                            _Market = (MarketType)stream.ReadInt(n);
                            break;
                        case "Descriptions":
                            // Descriptions are read as an array, with CreateVersionDescription
                            // building each item.
                            _Descriptions = stream.ReadSavableArray<VersionDescription>(n, VersionDescription.CreateVersionDescription);
                            break;
                    }
                }
                SetAsClean();
            }

            public void Load(BinaryLoadStream stream)
            {
                _Id = stream.ReadString();
                _Version = stream.ReadInt();
                _ForceVersion = stream.ReadInt();
                _Market = (MarketType)stream.ReadInt();
                _Descriptions = stream.ReadSavableArray<VersionDescription>(VersionDescription.CreateVersionDescription);
                SetAsClean();
            }
        }

        [Serializable]
        public class VersionDescription : ISavable
        {
            private bool _IsDirty;
            public bool IsDirty
            {
                get { return _IsDirty; }
            }

            private Language _Language;
            [ExposeProperty(1, "Language", "")]
            public Language Language
            {
                get { return _Language; }
                set
                {
                    // Marks dirty on every assignment, even when the language is the same.
                    _Language = value;
                    _IsDirty = true;
                }
            }

            private string _Description;
            [ExposeProperty(2, "Description", "")]
            public string Description
            {
                get { return _Description; }
                set
                {
                    // Assigning an equal string leaves the flag alone, because string != compares
                    // contents.
                    if (_Description != value)
                    {
                        _Description = value;
                        _IsDirty = true;
                    }
                }
            }

            public void SetAsClean()
            {
                _IsDirty = false;
            }

            public static VersionDescription CreateVersionDescription()
            {
                return new VersionDescription();
            }
            public void Save(XmlElement e, XmlSaveStream stream)
            {
                // Language is saved as its integer value and cast back when loaded.
                var n = stream.Create("Language", (int)_Language);
                e.AppendChild(n);
                n = stream.Create("Description", _Description);
                e.AppendChild(n);
            }

            public void Save(BinarySaveStream stream)
            {
                stream.Write((int)_Language);
                stream.Write(_Description);
            }

            public void Load(XmlElement e, XmlLoadStream stream)
            {
                for (var n = e.FirstChild; n != null; n = e.GetNextSibling(n))
                {
                    switch (n.Name)
                    {
                        case "Language":
                            _Language = (Language)stream.ReadInt(n);
                            break;
                        case "Description":
                            _Description = stream.ReadString(n);
                            break;
                    }
                }
                SetAsClean();
            }

            public void Load(BinaryLoadStream stream)
            {
                _Language = (Language)stream.ReadInt();
                _Description = stream.ReadString();
                SetAsClean();
            }
        }
    }
}
