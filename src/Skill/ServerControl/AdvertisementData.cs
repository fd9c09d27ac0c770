/*
 * Holds advertisement data made of three arrays: apps, media entries and page addresses. It can be
 * written to and restored from XML or a binary stream through the ISavable pattern. Every class
 * keeps a private dirty flag that its setters raise on a change, and the parent IsDirty getters
 * also poll their children, so an edit deep inside an AppDescription reaches the root. Each Load
 * ends in SetAsClean, which clears the flags down the tree, so loaded data reads as unchanged.
 * Binary Save and Load of each class must use one field order, while the XML pair matches fields
 * by element name.
 */
using System;
using Skill.Framework;
using Skill.Framework.IO;
using static Skill.Framework.Localization;

namespace Skill.ServerControl
{
    #region AdvertisementData
    /// <summary>
    /// Root of the tree. It owns the three arrays and answers IsDirty for everything beneath them.
    /// </summary>
    [Serializable]
    public class AdvertisementData : ISavable
    {
        #region IsDirty
        /// <summary>
        /// Only the three array setters raise this flag. It records that a whole array was
        /// replaced, not that something inside an array changed; those edits are found by polling
        /// the children in IsDirty.
        /// </summary>
        bool _IsDirty;
        public bool IsDirty
        {
            // Returns true as soon as its own flag or any non-null child reports dirty, checking
            // apps, then media, then pages. Example: the own flag is false, Apps holds two
            // entries, and the second had its Name changed; the loop returns true at i = 1 without
            // looking at Medias or Pages.
            get
            {
                if (_IsDirty)
                    return _IsDirty;
                // Null arrays and null slots are skipped rather than treated as changes, so an
                // empty or partly filled array counts as clean.
                if (_Apps != null)
                    for (int i = 0, n = _Apps.Length; i < n; i++)
                        if (_Apps[i] != null && _Apps[i].IsDirty)
                            return true;
                if (_Medias != null)
                    for (int i = 0, n = _Medias.Length; i < n; i++)
                        if (_Medias[i] != null && _Medias[i].IsDirty)
                            return true;
                if (_Pages != null)
                    for (int i = 0, n = _Pages.Length; i < n; i++)
                        if (_Pages[i] != null && _Pages[i].IsDirty)
                            return true;
                // Reached only when the own flag was false and no child was dirty, so this always
                // yields false.
                return _IsDirty;
            }
        }
        #endregion

        #region Apps
        /// <summary>
        /// The getter hands out the live array, not a copy. Writing a new element into a slot
        /// therefore bypasses the setter and is noticed only if that element is itself dirty.
        /// </summary>
        App[] _Apps;
        public App[] Apps
        {
            get { return _Apps; }
            set
            {
                // Compares array references, not contents. Assigning the same array again leaves
                // the flag alone, while a different array with identical elements still marks the
                // object dirty.
                if (_Apps != value)
                {
                    _Apps = value;
                    _IsDirty = true;
                }
            }
        }
        #endregion

        #region Medias
        Media[] _Medias;
        public Media[] Medias
        {
            get { return _Medias; }
            set
            {
                if (_Medias != value)
                {
                    _Medias = value;
                    _IsDirty = true;
                }
            }
        }
        #endregion

        #region Pages
        PageUrl[] _Pages;
        public PageUrl[] Pages
        {
            get { return _Pages; }
            set
            {
                if (_Pages != value)
                {
                    _Pages = value;
                    _IsDirty = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Clears the own flag and recurses into every non-null child. After this call IsDirty is
        /// false for the whole tree until a setter runs again.
        /// </summary>
        public void SetAsClean()
        {
            _IsDirty = false;
            if (_Apps != null)
                for (int i = 0, n = _Apps.Length; i < n; i++)
                    if (_Apps[i] != null)
                        _Apps[i].SetAsClean();
            if (_Medias != null)
                for (int i = 0, n = _Medias.Length; i < n; i++)
                    if (_Medias[i] != null)
                        _Medias[i].SetAsClean();
            if (_Pages != null)
                for (int i = 0, n = _Pages.Length; i < n; i++)
                    if (_Pages[i] != null)
                        _Pages[i].SetAsClean();
        }

        /// <summary>
        /// Parameterless factory in the shape the load streams take, like the nested types'
        /// factories that Load passes to ReadSavableArray below.
        /// </summary>
        public static AdvertisementData CreateAdvertisementData()
        {
            return new AdvertisementData();
        }

        /// <summary>
        /// Writes one child element per array, named Apps, Medias and Pages. These names must stay
        /// identical to the cases in the XML Load, or a saved array will be skipped on reading.
        /// </summary>
        public void Save(XmlElement e, XmlSaveStream stream)
        {
            {
                XmlElement o = stream.Create("Apps", _Apps);
                e.AppendChild(o);
            }
            {
                XmlElement o = stream.Create("Medias", _Medias);
                e.AppendChild(o);
            }
            {
                XmlElement o = stream.Create("Pages", _Pages);
                e.AppendChild(o);
            }
        }

        /// <summary>
        /// Writes the arrays without names, so the order (apps, then media, then pages) is the
        /// whole format. It must stay in step with the binary Load.
        /// </summary>
        public void Save(BinarySaveStream stream)
        {
            stream.Write(_Apps);
            stream.Write(_Medias);
            stream.Write(_Pages);
        }

        /// <summary>
        /// Walks the child elements of e and fills the array whose element name matches. Unknown
        /// names are ignored, and an array whose element is missing keeps its current value, which
        /// is null on a new instance.
        /// </summary>
        public void Load(XmlElement e, XmlLoadStream stream)
        {
            // GetNextSibling is called on the parent e with the current child, so the loop visits
            // each direct child once, in document order.
            for (var q = e.FirstChild; q != null; q = e.GetNextSibling(q))
            {
                switch (q.Name)
                {
                    case "Apps":
                        _Apps = stream.ReadSavableArray<App>(q, App.CreateApp);
                        break;
                    case "Medias":
                        _Medias = stream.ReadSavableArray<Media>(q, Media.CreateMedia);
                        break;
                    case "Pages":
                        _Pages = stream.ReadSavableArray<PageUrl>(q, PageUrl.CreatePageUrl);
                        break;
                }
            }
            
            // Fields were assigned directly, bypassing the setters, but the object may have been
            // dirty before loading. This call resets it and every loaded child, so the result
            // reads as unchanged.
            SetAsClean();
        }

        /// <summary>
        /// Reads the three arrays back in the order Save wrote them. Swapping two of these lines
        /// would hand one array's data to another type's reader.
        /// </summary>
        public void Load(BinaryLoadStream stream)
        {
            _Apps = stream.ReadSavableArray<App>(App.CreateApp);
            _Medias = stream.ReadSavableArray<Media>(Media.CreateMedia);
            _Pages = stream.ReadSavableArray<PageUrl>(PageUrl.CreatePageUrl);
            SetAsClean();
        }

        #region App
        /// <summary>
        /// One app entry: priority, name, descriptions (each with a Language), identifiers (each
        /// with a market), two settings and a start and end date. Its IsDirty also covers the
        /// descriptions, identifiers and both dates.
        /// </summary>
        [Serializable]
        public class App : ISavable
        {
            #region IsDirty
            /// <summary>
            /// Raised by any setter of this class. Nested descriptions, identifiers and the two
            /// dates keep their own flags, which the getter below polls.
            /// </summary>
            bool _IsDirty;
            public bool IsDirty
            {
                // Checks in order: the own flag, then any non-null description, then any non-null
                // identifier, then the start and end dates. The first dirty one ends the search
                // with true.
                get
                {
                    if (_IsDirty)
                        return _IsDirty;
                    if (_Descriptions != null)
                        for (int i = 0, n = _Descriptions.Length; i < n; i++)
                            if (_Descriptions[i] != null && _Descriptions[i].IsDirty)
                                return true;
                    if (_Identifiers != null)
                        for (int i = 0, n = _Identifiers.Length; i < n; i++)
                            if (_Identifiers[i] != null && _Identifiers[i].IsDirty)
                                return true;
                    // The dates are polled like the array children. A change made inside a date
                    // object therefore reaches IsDirty even when the StartDate or EndDate setter
                    // was never called.
                    if (_StartDate.IsDirty)
                        return true;
                    if (_EndDate.IsDirty)
                        return true;
                    // Reached only when nothing above was dirty, so this is false.
                    return _IsDirty;
                }
            }
            #endregion

            #region Priority
            int _Priority;
            public int Priority
            {
                get { return _Priority; }
                set
                {
                    // Only a real change marks the app dirty. Setting 5 when the value is already
                    // 5 leaves the flag as it is; changing 5 to 6 raises it.
                    if (_Priority != value)
                    {
                        _Priority = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region Name
            string _Name;
            public string Name
            {
                get { return _Name; }
                set
                {
                    // String != in C# compares contents. Assigning an equal but separate string
                    // does not mark the app dirty, while changing null to an empty string does.
                    if (_Name != value)
                    {
                        _Name = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region Descriptions
            AppDescription[] _Descriptions;
            public AppDescription[] Descriptions
            {
                get { return _Descriptions; }
                set
                {
                    // Reference comparison, as in the root class. Editing an element in place is
                    // seen only through that element's own IsDirty.
                    if (_Descriptions != value)
                    {
                        _Descriptions = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region Identifiers
            Identifier[] _Identifiers;
            public Identifier[] Identifiers
            {
                get { return _Identifiers; }
                set
                {
                    if (_Identifiers != value)
                    {
                        _Identifiers = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region CheckInstall
            bool _CheckInstall;
            public bool CheckInstall
            {
                get { return _CheckInstall; }
                set
                {
                    if (_CheckInstall != value)
                    {
                        _CheckInstall = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region MaxViewCount
            int _MaxViewCount;
            public int MaxViewCount
            {
                get { return _MaxViewCount; }
                set
                {
                    if (_MaxViewCount != value)
                    {
                        _MaxViewCount = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region StartDate
            Skill.Framework.IO.DateTime _StartDate;
            public Skill.Framework.IO.DateTime StartDate
            {
                get { return _StartDate; }
                set
                {
                    // Unlike most setters there is no comparison here: any assignment, even of the
                    // same value, marks the app dirty.
                    _StartDate = value;
                    _IsDirty = true;
                }
            }
            #endregion

            #region EndDate
            Skill.Framework.IO.DateTime _EndDate;
            public Skill.Framework.IO.DateTime EndDate
            {
                get { return _EndDate; }
                set
                {
                    // Same rule as StartDate: every assignment raises the flag.
                    _EndDate = value;
                    _IsDirty = true;
                }
            }
            #endregion

            /// <summary>
            /// Clears the own flag, then each non-null description and identifier, then both dates.
            /// This mirrors the IsDirty getter, so every source it polls is reset.
            /// </summary>
            public void SetAsClean()
            {
                _IsDirty = false;
                if (_Descriptions != null)
                    for (int i = 0, n = _Descriptions.Length; i < n; i++)
                        if (_Descriptions[i] != null)
                            _Descriptions[i].SetAsClean();
                if (_Identifiers != null)
                    for (int i = 0, n = _Identifiers.Length; i < n; i++)
                        if (_Identifiers[i] != null)
                            _Identifiers[i].SetAsClean();
                _StartDate.SetAsClean();
                _EndDate.SetAsClean();
            }

            public static App CreateApp()
            {
                return new App();
            }

            /// <summary>
            /// Writes eight child elements, one per field. Their names must match the cases in this
            /// class's XML Load.
            /// </summary>
            public void Save(XmlElement e, XmlSaveStream stream)
            {
                {
                    XmlElement o = stream.Create("Priority", _Priority);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Name", _Name);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Descriptions", _Descriptions);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Identifiers", _Identifiers);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("CheckInstall", _CheckInstall);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("MaxViewCount", _MaxViewCount);
                    e.AppendChild(o);
                }
                {
                    // The dates go through the generic Create for savable values, while the other
                    // fields use the overloads for ints, strings, bools and arrays.
                    XmlElement o = stream.Create<Skill.Framework.IO.DateTime>("StartDate", _StartDate);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create<Skill.Framework.IO.DateTime>("EndDate", _EndDate);
                    e.AppendChild(o);
                }
            }

            /// <summary>
            /// Writes eight unnamed values in a fixed sequence: int, string, description array,
            /// identifier array, bool, int, then the two dates. The binary Load reads them back in
            /// exactly this sequence.
            /// </summary>
            public void Save(BinarySaveStream stream)
            {
                stream.Write(_Priority);
                stream.Write(_Name);
                stream.Write(_Descriptions);
                stream.Write(_Identifiers);
                stream.Write(_CheckInstall);
                stream.Write(_MaxViewCount);
                stream.Write<Skill.Framework.IO.DateTime>(_StartDate);
                stream.Write<Skill.Framework.IO.DateTime>(_EndDate);
            }

            /// <summary>
            /// Reading is matched by name, so element order in the file does not matter. A field
            /// whose element is absent keeps its prior value; for example, a file without
            /// MaxViewCount leaves it at 0 on a new App.
            /// </summary>
            public void Load(XmlElement e, XmlLoadStream stream)
            {
                for (var q = e.FirstChild; q != null; q = e.GetNextSibling(q))
                {
                    switch (q.Name)
                    {
                        case "Priority":
                            _Priority = stream.ReadInt(q);
                            break;
                        case "Name":
                            _Name = stream.ReadString(q);
                            break;
                        case "Descriptions":
                            _Descriptions = stream.ReadSavableArray<AppDescription>(q, AppDescription.CreateAppDescription);
                            break;
                        case "Identifiers":
                            _Identifiers = stream.ReadSavableArray<Identifier>(q, Identifier.CreateIdentifier);
                            break;
                        case "CheckInstall":
                            _CheckInstall = stream.ReadBoolean(q);
                            break;
                        case "MaxViewCount":
                            _MaxViewCount = stream.ReadInt(q);
                            break;
                        case "StartDate":
                            // CreateDateTime is passed as the factory the stream uses to build the
                            // date object it then fills.
                            _StartDate = stream.ReadSavable<Skill.Framework.IO.DateTime>(q, Skill.Framework.IO.DateTime.CreateDateTime);
                            break;
                        case "EndDate":
                            _EndDate = stream.ReadSavable<Skill.Framework.IO.DateTime>(q, Skill.Framework.IO.DateTime.CreateDateTime);
                            break;
                    }
                }
                
                // Resets the app and everything loaded beneath it, since fields were set directly
                // and the prior state may have been dirty.
                SetAsClean();
            }

            /// <summary>
            /// Mirrors the binary Save field for field. Any change to one method's order or set of
            /// fields must be made in the other as well.
            /// </summary>
            public void Load(BinaryLoadStream stream)
            {
                _Priority = stream.ReadInt();
                _Name = stream.ReadString();
                _Descriptions = stream.ReadSavableArray<AppDescription>(AppDescription.CreateAppDescription);
                _Identifiers = stream.ReadSavableArray<Identifier>(Identifier.CreateIdentifier);
                _CheckInstall = stream.ReadBoolean();
                _MaxViewCount = stream.ReadInt();
                _StartDate = stream.ReadSavable<Skill.Framework.IO.DateTime>(Skill.Framework.IO.DateTime.CreateDateTime);
                _EndDate = stream.ReadSavable<Skill.Framework.IO.DateTime>(Skill.Framework.IO.DateTime.CreateDateTime);
                SetAsClean();
            }
        }
        #endregion

        #region Media
        /// <summary>
        /// One media entry: an app id and market, a list of app names, a developer name and two
        /// switches. It has no savable children, so its dirty state is just its own flag.
        /// </summary>
        [Serializable]
        public class Media : ISavable
        {
            #region IsDirty
            bool _IsDirty;
            public bool IsDirty
            {
                get { return _IsDirty; }
            }
            #endregion

            #region AppId
            string _AppId;
            public string AppId
            {
                get { return _AppId; }
                set
                {
                    // Marks dirty only when the id's contents change, since string comparison is
                    // by value.
                    if (_AppId != value)
                    {
                        _AppId = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region Market
            MarketType _Market;
            public MarketType Market
            {
                get { return _Market; }
                set
                {
                    // Every assignment marks the entry dirty, even when the market is unchanged.
                    _Market = value;
                    _IsDirty = true;
                }
            }
            #endregion

            #region AppNames
            string[] _AppNames;
            public string[] AppNames
            {
                get { return _AppNames; }
                set
                {
                    // Compares array references. Changing one name inside the current array does
                    // not mark the media dirty.
                    if (_AppNames != value)
                    {
                        _AppNames = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region DeveloperName
            string _DeveloperName;
            public string DeveloperName
            {
                get { return _DeveloperName; }
                set
                {
                    if (_DeveloperName != value)
                    {
                        _DeveloperName = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region PostViewReport
            /// <summary>
            /// Starts as true, so a new Media has this switch on. An XML file without a
            /// PostViewReport element keeps it true, while the binary Load always overwrites it.
            /// </summary>
            bool _PostViewReport = true;
            public bool PostViewReport
            {
                get { return _PostViewReport; }
                set
                {
                    if (_PostViewReport != value)
                    {
                        _PostViewReport = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region OnePerRun
            bool _OnePerRun;
            public bool OnePerRun
            {
                get { return _OnePerRun; }
                set
                {
                    if (_OnePerRun != value)
                    {
                        _OnePerRun = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            /// <summary>
            /// Media has no children, so clearing its single flag is all there is to do.
            /// </summary>
            public void SetAsClean()
            {
                _IsDirty = false;
            }

            public static Media CreateMedia()
            {
                return new Media();
            }

            /// <summary>
            /// Writes six elements. Market is stored as its underlying int, so renumbering
            /// MarketType members changes what previously saved values load as.
            /// </summary>
            public void Save(XmlElement e, XmlSaveStream stream)
            {
                {
                    XmlElement o = stream.Create("AppId", _AppId);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Market", (int)_Market);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("AppNames", _AppNames);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("DeveloperName", _DeveloperName);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("PostViewReport", _PostViewReport);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("OnePerRun", _OnePerRun);
                    e.AppendChild(o);
                }
            }

            /// <summary>
            /// Writes an unnamed sequence: string, int, string array, string, bool, bool. The
            /// binary Load must read the same sequence.
            /// </summary>
            public void Save(BinarySaveStream stream)
            {
                stream.Write(_AppId);
                stream.Write((int)_Market);
                stream.Write(_AppNames);
                stream.Write(_DeveloperName);
                stream.Write(_PostViewReport);
                stream.Write(_OnePerRun);
            }

            /// <summary>
            /// Matches elements by name. Unknown names are ignored, and missing ones leave the
            /// field as it was before the call.
            /// </summary>
            public void Load(XmlElement e, XmlLoadStream stream)
            {
                for (var q = e.FirstChild; q != null; q = e.GetNextSibling(q))
                {
                    switch (q.Name)
                    {
                        case "AppId":
                            _AppId = stream.ReadString(q);
                            break;
                        case "Market":
                            // The cast accepts any int, including one with no named MarketType
                            // member. No range check is made here.
                            _Market = (MarketType)stream.ReadInt(q);
                            break;
                        case "AppNames":
                            _AppNames = stream.ReadStringArray(q);
                            break;
                        case "DeveloperName":
                            _DeveloperName = stream.ReadString(q);
                            break;
                        case "PostViewReport":
                            _PostViewReport = stream.ReadBoolean(q);
                            break;
                        case "OnePerRun":
                            _OnePerRun = stream.ReadBoolean(q);
                            break;
                    }
                }
                
                SetAsClean();
            }

            /// <summary>
            /// Reads in the order Save wrote; the Market int sits between AppId and AppNames.
            /// </summary>
            public void Load(BinaryLoadStream stream)
            {
                _AppId = stream.ReadString();
                _Market = (MarketType)stream.ReadInt();
                _AppNames = stream.ReadStringArray();
                _DeveloperName = stream.ReadString();
                _PostViewReport = stream.ReadBoolean();
                _OnePerRun = stream.ReadBoolean();
                SetAsClean();
            }
        }
        #endregion

        #region PageUrl
        /// <summary>
        /// A named page address with a Language. It holds only plain fields, so IsDirty is its own
        /// flag.
        /// </summary>
        [Serializable]
        public class PageUrl : ISavable
        {
            #region IsDirty
            bool _IsDirty;
            public bool IsDirty
            {
                get { return _IsDirty; }
            }
            #endregion

            #region Name
            string _Name;
            public string Name
            {
                get { return _Name; }
                set
                {
                    if (_Name != value)
                    {
                        _Name = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region Language
            Language _Language;
            public Language Language
            {
                get { return _Language; }
                set
                {
                    // Every assignment marks the page dirty, with no comparison against the
                    // current language.
                    _Language = value;
                    _IsDirty = true;
                }
            }
            #endregion

            #region Adress
            string _Adress;
            public string Adress
            {
                get { return _Adress; }
                set
                {
                    // Content comparison on strings, so reassigning the same text leaves the flag
                    // untouched.
                    if (_Adress != value)
                    {
                        _Adress = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            public void SetAsClean()
            {
                _IsDirty = false;
            }

            public static PageUrl CreatePageUrl()
            {
                return new PageUrl();
            }

            /// <summary>
            /// Writes three elements, with Language stored as its int value.
            /// </summary>
            public void Save(XmlElement e, XmlSaveStream stream)
            {
                {
                    XmlElement o = stream.Create("Name", _Name);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Language", (int)_Language);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Adress", _Adress);
                    e.AppendChild(o);
                }
            }

            /// <summary>
            /// Writes the unnamed order string, int, string; the binary Load below must match it.
            /// </summary>
            public void Save(BinarySaveStream stream)
            {
                stream.Write(_Name);
                stream.Write((int)_Language);
                stream.Write(_Adress);
            }

            /// <summary>
            /// Name-matched reading. A missing Language element leaves the field at its current
            /// value, which is the enum's zero value on a new instance.
            /// </summary>
            public void Load(XmlElement e, XmlLoadStream stream)
            {
                for (var q = e.FirstChild; q != null; q = e.GetNextSibling(q))
                {
                    switch (q.Name)
                    {
                        case "Name":
                            _Name = stream.ReadString(q);
                            break;
                        case "Language":
                            _Language = (Language)stream.ReadInt(q);
                            break;
                        case "Adress":
                            _Adress = stream.ReadString(q);
                            break;
                    }
                }
                
                SetAsClean();
            }

            /// <summary>
            /// Reads the fields back in the order Save wrote them, then clears the flag.
            /// </summary>
            public void Load(BinaryLoadStream stream)
            {
                _Name = stream.ReadString();
                _Language = (Language)stream.ReadInt();
                _Adress = stream.ReadString();
                SetAsClean();
            }
        }
        #endregion

        #region Identifier
        /// <summary>
        /// Pairs an Id string with a market. Unlike App and Media, this class and AppDescription
        /// tag their properties with ExposeProperty, numbered from 1 in declaration order.
        /// </summary>
        [Serializable]
        public class Identifier : ISavable
        {
            #region IsDirty
            bool _IsDirty;
            public bool IsDirty
            {
                get { return _IsDirty; }
            }
            #endregion

            #region Id
            string _Id;
            [ExposeProperty(1, "Id", "Bundle Identifier")]
            public string Id
            {
                get { return _Id; }
                set
                {
                    if (_Id != value)
                    {
                        _Id = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region Market
            MarketType _Market;
            [ExposeProperty(2, "Market", "")]
            public MarketType Market
            {
                get { return _Market; }
                set
                {
                    // Always marks dirty on assignment, like the other enum-typed setters.
                    _Market = value;
                    _IsDirty = true;
                }
            }
            #endregion

            /// <summary>
            /// No children, so only the own flag is cleared.
            /// </summary>
            public void SetAsClean()
            {
                _IsDirty = false;
            }

            public static Identifier CreateIdentifier()
            {
                return new Identifier();
            }

            /// <summary>
            /// Writes two elements: Id as text and Market as its int value.
            /// </summary>
            public void Save(XmlElement e, XmlSaveStream stream)
            {
                {
                    XmlElement o = stream.Create("Id", _Id);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Market", (int)_Market);
                    e.AppendChild(o);
                }
            }

            /// <summary>
            /// Writes the unnamed order string, then int.
            /// </summary>
            public void Save(BinarySaveStream stream)
            {
                stream.Write(_Id);
                stream.Write((int)_Market);
            }

            /// <summary>
            /// Reads elements by name. Unknown ones are skipped, and absent ones keep their prior
            /// value.
            /// </summary>
            public void Load(XmlElement e, XmlLoadStream stream)
            {
                for (var q = e.FirstChild; q != null; q = e.GetNextSibling(q))
                {
                    switch (q.Name)
                    {
                        case "Id":
                            _Id = stream.ReadString(q);
                            break;
                        case "Market":
                            _Market = (MarketType)stream.ReadInt(q);
                            break;
                    }
                }
                
                SetAsClean();
            }

            /// <summary>
            /// Must consume the string and then the int, in Save's order.
            /// </summary>
            public void Load(BinaryLoadStream stream)
            {
                _Id = stream.ReadString();
                _Market = (MarketType)stream.ReadInt();
                SetAsClean();
            }
        }
        #endregion

        #region AppDescription
        /// <summary>
        /// One description of an app: version, language, title and text, a link kind with a web
        /// page, the Pinglish switch, and three image URLs and a movie URL. It holds only plain
        /// fields, so dirty state is its own flag.
        /// </summary>
        [Serializable]
        public class AppDescription : ISavable
        {
            #region IsDirty
            bool _IsDirty;
            public bool IsDirty
            {
                get { return _IsDirty; }
            }
            #endregion

            #region Version
            int _Version;
            /// <summary>
            /// The ExposeProperty indices run from 1 to 11 in declaration order, which is also the
            /// order Save and Load use.
            /// </summary>
            [ExposeProperty(1, "Version", "version of description")]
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
            #endregion

            #region Language
            Language _Language;
            [ExposeProperty(2, "Language", "")]
            public Language Language
            {
                get { return _Language; }
                set
                {
                    // No comparison here: any assignment marks the description dirty.
                    _Language = value;
                    _IsDirty = true;
                }
            }
            #endregion

            #region Title
            string _Title;
            [ExposeProperty(3, "Title", "")]
            public string Title
            {
                get { return _Title; }
                set
                {
                    if (_Title != value)
                    {
                        _Title = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region Description
            string _Description;
            [ExposeProperty(4, "Description", "")]
            public string Description
            {
                get { return _Description; }
                set
                {
                    if (_Description != value)
                    {
                        _Description = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region LinkType
            LinkType _LinkType;
            [ExposeProperty(5, "LinkType", "")]
            public LinkType LinkType
            {
                get { return _LinkType; }
                set
                {
                    // Like Language, every assignment raises the flag, even when the value is
                    // unchanged.
                    _LinkType = value;
                    _IsDirty = true;
                }
            }
            #endregion

            #region Webpage
            string _Webpage;
            [ExposeProperty(6, "Webpage", "")]
            public string Webpage
            {
                get { return _Webpage; }
                set
                {
                    if (_Webpage != value)
                    {
                        _Webpage = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region Pinglish
            bool _Pinglish;
            [ExposeProperty(7, "Pinglish", "")]
            public bool Pinglish
            {
                get { return _Pinglish; }
                set
                {
                    // Flag is raised only on an actual change from true to false or back.
                    if (_Pinglish != value)
                    {
                        _Pinglish = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region LandscapeImageUrl
            string _LandscapeImageUrl;
            [ExposeProperty(8, "LandscapeImageUrl", "")]
            public string LandscapeImageUrl
            {
                get { return _LandscapeImageUrl; }
                set
                {
                    if (_LandscapeImageUrl != value)
                    {
                        _LandscapeImageUrl = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region PortraitImageUrl
            string _PortraitImageUrl;
            [ExposeProperty(9, "PortraitImageUrl", "")]
            public string PortraitImageUrl
            {
                get { return _PortraitImageUrl; }
                set
                {
                    if (_PortraitImageUrl != value)
                    {
                        _PortraitImageUrl = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region SmallBannerImageUrl
            string _SmallBannerImageUrl;
            [ExposeProperty(10, "SmallBannerImageUrl", "")]
            public string SmallBannerImageUrl
            {
                get { return _SmallBannerImageUrl; }
                set
                {
                    if (_SmallBannerImageUrl != value)
                    {
                        _SmallBannerImageUrl = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            #region MovieUrl
            string _MovieUrl;
            [ExposeProperty(11, "MovieUrl", "")]
            public string MovieUrl
            {
                get { return _MovieUrl; }
                set
                {
                    if (_MovieUrl != value)
                    {
                        _MovieUrl = value;
                        _IsDirty = true;
                    }
                }
            }
            #endregion

            /// <summary>
            /// Clears the single flag; there are no nested savable members to reset.
            /// </summary>
            public void SetAsClean()
            {
                _IsDirty = false;
            }

            public static AppDescription CreateAppDescription()
            {
                return new AppDescription();
            }

            /// <summary>
            /// Writes eleven elements. Language and LinkType are stored as ints, so their enum
            /// numbering is part of the saved format.
            /// </summary>
            public void Save(XmlElement e, XmlSaveStream stream)
            {
                {
                    XmlElement o = stream.Create("Version", _Version);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Language", (int)_Language);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Title", _Title);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Description", _Description);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("LinkType", (int)_LinkType);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Webpage", _Webpage);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("Pinglish", _Pinglish);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("LandscapeImageUrl", _LandscapeImageUrl);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("PortraitImageUrl", _PortraitImageUrl);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("SmallBannerImageUrl", _SmallBannerImageUrl);
                    e.AppendChild(o);
                }
                {
                    XmlElement o = stream.Create("MovieUrl", _MovieUrl);
                    e.AppendChild(o);
                }
            }

            /// <summary>
            /// Writes eleven unnamed values: int, int, string, string, int, string, bool, then four
            /// strings. Inserting a field anywhere means changing the binary Load at the same
            /// position.
            /// </summary>
            public void Save(BinarySaveStream stream)
            {
                stream.Write(_Version);
                stream.Write((int)_Language);
                stream.Write(_Title);
                stream.Write(_Description);
                stream.Write((int)_LinkType);
                stream.Write(_Webpage);
                stream.Write(_Pinglish);
                stream.Write(_LandscapeImageUrl);
                stream.Write(_PortraitImageUrl);
                stream.Write(_SmallBannerImageUrl);
                stream.Write(_MovieUrl);
            }

            /// <summary>
            /// Matches each element by name. Fields absent from the XML keep their prior value, and
            /// unknown elements are ignored.
            /// </summary>
            public void Load(XmlElement e, XmlLoadStream stream)
            {
                for (var q = e.FirstChild; q != null; q = e.GetNextSibling(q))
                {
                    switch (q.Name)
                    {
                        case "Version":
                            _Version = stream.ReadInt(q);
                            break;
                        case "Language":
                            _Language = (Language)stream.ReadInt(q);
                            break;
                        case "Title":
                            _Title = stream.ReadString(q);
                            break;
                        case "Description":
                            _Description = stream.ReadString(q);
                            break;
                        case "LinkType":
                            // As with Language, any int is accepted by the cast, whether or not
                            // LinkType names it.
                            _LinkType = (LinkType)stream.ReadInt(q);
                            break;
                        case "Webpage":
                            _Webpage = stream.ReadString(q);
                            break;
                        case "Pinglish":
                            _Pinglish = stream.ReadBoolean(q);
                            break;
                        case "LandscapeImageUrl":
                            _LandscapeImageUrl = stream.ReadString(q);
                            break;
                        case "PortraitImageUrl":
                            _PortraitImageUrl = stream.ReadString(q);
                            break;
                        case "SmallBannerImageUrl":
                            _SmallBannerImageUrl = stream.ReadString(q);
                            break;
                        case "MovieUrl":
                            _MovieUrl = stream.ReadString(q);
                            break;
                    }
                }
                
                SetAsClean();
            }

            /// <summary>
            /// Reads the eleven values in Save's exact order, then clears the flag so the loaded
            /// description reads as unchanged.
            /// </summary>
            public void Load(BinaryLoadStream stream)
            {
                _Version = stream.ReadInt();
                _Language = (Language)stream.ReadInt();
                _Title = stream.ReadString();
                _Description = stream.ReadString();
                _LinkType = (LinkType)stream.ReadInt();
                _Webpage = stream.ReadString();
                _Pinglish = stream.ReadBoolean();
                _LandscapeImageUrl = stream.ReadString();
                _PortraitImageUrl = stream.ReadString();
                _SmallBannerImageUrl = stream.ReadString();
                _MovieUrl = stream.ReadString();
                SetAsClean();
            }
        }
        #endregion
    }
    #endregion
}
