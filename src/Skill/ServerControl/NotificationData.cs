/*
 * Holds a list of notification records and writes or reads them through the Skill.Framework.IO
 * save streams, in XML or binary form, while tracking whether anything changed since the last load
 * or clean. The outer NotificationData owns an array of nested Notification objects. Its IsDirty
 * asks each non-null element in turn, and SetAsClean pushes the clean state down to them. Loading
 * replaces the whole array and then marks everything clean, so a freshly loaded list reports
 * IsDirty as false until a property setter changes a value.
 */
using System;
using System.IO;
using Skill.Framework.IO;
using static Skill.Framework.Localization;
using DateTime = Skill.Framework.IO.DateTime;

namespace Skill.ServerControl
{
    [Serializable]
    public class NotificationData : ISavable
    {
        #region ISavable
        /// <summary>
        /// Set only by the Notifications setter. Element changes are found by scanning the array in
        /// IsDirty rather than being copied into this flag.
        /// </summary>
        private bool _IsDirty;

        public bool IsDirty
        {
            get
            {
                if (_IsDirty) return _IsDirty;
                // Null elements are skipped, so an array holding nulls is dirty only through its
                // non-null members or this list's own flag.
                if (_Notifications != null)
                {
                    for (int i = 0; i < _Notifications.Length; i++)
                    {
                        if (_Notifications[i] != null && _Notifications[i].IsDirty) return true;
                    }
                }
                return _IsDirty;
            }
        }

        private Notification[] _Notifications; 
        /// <summary>
        /// The comparison is by reference. Assigning a different array, even one with equal
        /// contents, marks the list dirty, while editing items inside the current array leaves this
        /// flag alone.
        /// </summary>
        public Notification[] Notifications { get { return _Notifications; } set { if (_Notifications != value) { _Notifications = value; _IsDirty = true; } } }

        /// <summary>
        /// Clears this flag and the flags of every non-null element. Both Load overloads call it at
        /// their end, and so does the manager after writing the list to file.
        /// </summary>
        public void SetAsClean()
        {
            _IsDirty = false;
            if (_Notifications != null)
            {
                for (int i = 0; i < _Notifications.Length; i++)
                {
                    if (_Notifications[i] != null)
                    {
                        _Notifications[i].SetAsClean();
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// A parameterless factory of the same form as Notification.CreateNotification, which the
        /// load streams use to build elements.
        /// </summary>
        public static NotificationData CreateNotificationData() { return new NotificationData(); }
        public void Save(Skill.Framework.IO.XmlElement e, XmlSaveStream stream) 
        { 
              // The whole array goes under one child element named Notifications, which the XML
              // Load looks for by that exact name.
              Skill.Framework.IO.XmlElement Notificationse = stream.Create( "Notifications", _Notifications );
        e.AppendChild( Notificationse );
         }
        public void Save(Skill.Framework.IO.BinarySaveStream stream) 
        { 
                  // The binary form carries no names, so this single write must match the single
                  // read in the binary Load.
                  stream.Write( _Notifications );
         }
        public void Load(Skill.Framework.IO.XmlElement e, XmlLoadStream stream) 
        { 
            // Children are matched by name and unknown ones are ignored. If no Notifications child
            // exists, the current array is kept as it was.
            for (Skill.Framework.IO.XmlElement c = e.FirstChild; c != null; c = e.GetNextSibling(c))
                {
                    switch (c.Name)
                    {
                        case "Notifications":
                            _Notifications = stream.ReadSavableArray(c, Notification.CreateNotification);
                break;
                    }
                }
                    
               // Loaded data counts as unchanged, so IsDirty is false right after a load.
               SetAsClean();
         }
        public void Load(Skill.Framework.IO.BinaryLoadStream stream) 
        {         
         
          _Notifications = stream.ReadSavableArray(Notification.CreateNotification);
        
          SetAsClean();
         }
        /// <summary>
        /// One notification record: target application id, markets, title and text, link and its
        /// type, image name and URL, display flags, a start and end date, a line count and a
        /// language.
        /// </summary>
        [Serializable]
        public class Notification : ISavable
        {
            #region ISavable
            private bool _IsDirty;

            public bool IsDirty
            {
                get
                {
                    if (_IsDirty) return _IsDirty;
                    // The two dates are savable objects with their own dirty flags, so a change
                    // made on them without going through the setter still shows up here.
                    if (_StartDate.IsDirty) return true;
                    if (_EndDate.IsDirty) return true;
                    return _IsDirty;
                }
            }

            /// <summary>
            /// Most setters raise the dirty flag only when the value actually differs. LinkType,
            /// StartDate, EndDate and Language raise it on every assignment, even of the same
            /// value.
            /// </summary>
            private int _Id; 
            public int Id { get { return _Id; } set { if (_Id != value) { _Id = value; _IsDirty = true; } } }
        private string _AppId; 
        public string AppId { get { return _AppId; } set { if (_AppId != value) { _AppId = value; _IsDirty = true; } } }
        private MarketType[] _Markets; 
        /// <summary>
        /// Compared by array reference, so editing elements of the current array does not mark the
        /// record dirty.
        /// </summary>
        public MarketType[] Markets { get { return _Markets; } set { if (_Markets != value) { _Markets = value; _IsDirty = true; } } }
        private string _Title; 
        public string Title { get { return _Title; } set { if (_Title != value) { _Title = value; _IsDirty = true; } } }
        private string _Text; 
        public string Text { get { return _Text; } set { if (_Text != value) { _Text = value; _IsDirty = true; } } }
        private string _Link; 
        public string Link { get { return _Link; } set { if (_Link != value) { _Link = value; _IsDirty = true; } } }
        private LinkType _LinkType; 
        public LinkType LinkType { get { return _LinkType; } set { _LinkType = value; _IsDirty = true; } }
        private string _ImageUrl; 
        public string ImageUrl { get { return _ImageUrl; } set { if (_ImageUrl != value) { _ImageUrl = value; _IsDirty = true; } } }
        private bool _ForceShow; 
        public bool ForceShow { get { return _ForceShow; } set { if (_ForceShow != value) { _ForceShow = value; _IsDirty = true; } } }
        private string _ImageName; 
        public string ImageName { get { return _ImageName; } set { if (_ImageName != value) { _ImageName = value; _IsDirty = true; } } }
        private bool _Read; 
        public bool Read { get { return _Read; } set { if (_Read != value) { _Read = value; _IsDirty = true; } } }
        private DateTime _StartDate; 
        public DateTime StartDate { get { return _StartDate; } set { _StartDate = value; _IsDirty = true; } }
        private DateTime _EndDate; 
        public DateTime EndDate { get { return _EndDate; } set { _EndDate = value; _IsDirty = true; } }
        private int _LineCount; 
        public int LineCount { get { return _LineCount; } set { if (_LineCount != value) { _LineCount = value; _IsDirty = true; } } }
        private Language _Language; 
        public Language Language { get { return _Language; } set { _Language = value; _IsDirty = true; } }

            /// <summary>
            /// Only the own flag and the two date flags exist. The Markets array and the strings
            /// carry no flags of their own.
            /// </summary>
            public void SetAsClean()
            {
                _IsDirty = false;
                _StartDate.SetAsClean();
                _EndDate.SetAsClean();
            }
            #endregion
            public static Notification CreateNotification()
            {
                return new Notification();
            }

            public void Save(Skill.Framework.IO.XmlElement e, XmlSaveStream stream)
            {
                // Each field becomes a named child element. These names must match the case labels
                // in the XML Load.
                Skill.Framework.IO.XmlElement Ide = stream.Create("Id", _Id); e.AppendChild(Ide);
Skill.Framework.IO.XmlElement AppIde = stream.Create("AppId", _AppId); e.AppendChild(AppIde);
// A null Markets array is written as an empty int array, so the saved form always has a Markets
// entry. Enum values are stored as their int codes.
Skill.Framework.IO.XmlElement Marketse = stream.Create("Markets", Array.ConvertAll(_Markets != null ? _Markets : new MarketType[0], (value) => (int)value)); e.AppendChild(Marketse);
Skill.Framework.IO.XmlElement Titlee = stream.Create("Title", _Title); e.AppendChild(Titlee);
Skill.Framework.IO.XmlElement Texte = stream.Create("Text", _Text); e.AppendChild(Texte);
Skill.Framework.IO.XmlElement Linke = stream.Create("Link", _Link); e.AppendChild(Linke);
// Enums are saved as ints, so reordering the LinkType or Language members would change what
// earlier saved files load as.
Skill.Framework.IO.XmlElement LinkTypee = stream.Create("LinkType", (int)_LinkType); e.AppendChild(LinkTypee);
Skill.Framework.IO.XmlElement ImageUrle = stream.Create("ImageUrl", _ImageUrl); e.AppendChild(ImageUrle);
Skill.Framework.IO.XmlElement ForceShowe = stream.Create("ForceShow", _ForceShow); e.AppendChild(ForceShowe);
Skill.Framework.IO.XmlElement ImageNamee = stream.Create("ImageName", _ImageName); e.AppendChild(ImageNamee);
Skill.Framework.IO.XmlElement Reade = stream.Create("Read", _Read); e.AppendChild(Reade);
// The date is written as a nested savable element, which Load reads back with ReadSavable and the
// DateTime factory.
Skill.Framework.IO.XmlElement StartDatee = stream.Create<DateTime>("StartDate", _StartDate); e.AppendChild(StartDatee);
Skill.Framework.IO.XmlElement EndDatee = stream.Create<DateTime>("EndDate", _EndDate); e.AppendChild(EndDatee);
Skill.Framework.IO.XmlElement LineCounte = stream.Create("LineCount", _LineCount); e.AppendChild(LineCounte);
Skill.Framework.IO.XmlElement Languagee = stream.Create("Language", (int)_Language); e.AppendChild(Languagee);

            }

            /// <summary>
            /// Fields are written in a fixed order with no names. The binary Load must read the
            /// same types in exactly this order, or every later field is misread.
            /// </summary>
            public void Save(Skill.Framework.IO.BinarySaveStream stream)
            {
                stream.Write(_Id);

                stream.Write(_AppId);

                stream.Write(Array.ConvertAll(_Markets != null ? _Markets : new MarketType[0], (value) => (int)value));

                stream.Write(_Title);

                stream.Write(_Text);

                stream.Write(_Link);

                stream.Write((int)_LinkType);

                stream.Write(_ImageUrl);

                stream.Write(_ForceShow);

                stream.Write(_ImageName);

                stream.Write(_Read);

                stream.Write(_StartDate);

                stream.Write(_EndDate);

                stream.Write(_LineCount);

                stream.Write((int)_Language);

            }

            public void Load(Skill.Framework.IO.XmlElement e, XmlLoadStream stream)
            {
                // Child order does not matter here. A missing element leaves its field at the
                // previous value, which for a new instance is the type default.
                for (Skill.Framework.IO.XmlElement c = e.FirstChild; c != null; c = e.GetNextSibling(c))
                {
                    switch (c.Name)
                    {
                        case "Id":
                            _Id = stream.ReadInt(c);
                            break;
                        case "AppId":
                            _AppId = stream.ReadString(c);
                            break;
                        case "Markets":
                            // Stored int codes are cast back to MarketType as they are, so a code
                            // with no matching member survives as an unnamed enum value.
                            _Markets = Array.ConvertAll(stream.ReadIntArray(c), (value) => (MarketType)value);
                            break;
                        case "Title":
                            _Title = stream.ReadString(c);
                            break;
                        case "Text":
                            _Text = stream.ReadString(c);
                            break;
                        case "Link":
                            _Link = stream.ReadString(c);
                            break;
                        case "LinkType":
                            _LinkType = (LinkType)stream.ReadInt(c);
                            break;
                        case "ImageUrl":
                            _ImageUrl = stream.ReadString(c);
                            break;
                        case "ForceShow":
                            _ForceShow = stream.ReadBoolean(c);
                            break;
                        case "ImageName":
                            _ImageName = stream.ReadString(c);
                            break;
                        case "Read":
                            _Read = stream.ReadBoolean(c);
                            break;
                        case "StartDate":
                            // The field is replaced by a new object from the factory rather than
                            // updated in place.
                            _StartDate = stream.ReadSavable(c, DateTime.CreateDateTime);
                            break;
                        case "EndDate":
                            _EndDate = stream.ReadSavable(c, DateTime.CreateDateTime);
                            break;
                        case "LineCount":
                            _LineCount = stream.ReadInt(c);
                            break;
                        case "Language":
                            _Language = (Language)stream.ReadInt(c);
                            break;
                    }
                }

                // Clearing at the end also clears the dates just loaded, so nothing read here
                // counts as a change.
                SetAsClean();
            }

            public void Load(Skill.Framework.IO.BinaryLoadStream stream)
            {
                // Reads back in the exact order the binary Save writes.
                _Id = stream.ReadInt();

                _AppId = stream.ReadString();

                _Markets = Array.ConvertAll(stream.ReadIntArray(), (value) => (MarketType)value);

                _Title = stream.ReadString();

                _Text = stream.ReadString();

                _Link = stream.ReadString();

                _LinkType = (LinkType)stream.ReadInt();

                _ImageUrl = stream.ReadString();

                _ForceShow = stream.ReadBoolean();

                _ImageName = stream.ReadString();

                _Read = stream.ReadBoolean();

                _StartDate = stream.ReadSavable(DateTime.CreateDateTime);

                _EndDate = stream.ReadSavable(DateTime.CreateDateTime);

                _LineCount = stream.ReadInt();

                _Language = (Language)stream.ReadInt();

                SetAsClean();
            }
        }
    }
}
