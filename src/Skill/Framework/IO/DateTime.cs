using System;

namespace Skill.Framework.IO
{
    /// <summary>
    /// A savable date and time to the second. A default value is "unset": its Year is 0, below
    /// System.DateTime.MinValue.Year; Validate (and ToSystem, on a copy) brings every field into
    /// its valid range.
    /// </summary>
    [Serializable]
    public struct DateTime : ISavable
    {
        /// <summary>
        /// Set by FromSystem and cleared by SetAsClean and both Loads. It is not part of equality
        /// or the hash.
        /// </summary>
        private bool _IsDirty;
        private int _Year;
        private int _Month;
        private int _Day;
        private int _Hour;
        private int _Minute;
        private int _Second;

        public DateTime(System.DateTime dateTime)
            : this(dateTime, false, false)
        {
        }

        /// <summary>
        /// Takes the date and time of the given value; an ignored part stays unset (0).
        /// </summary>
        public DateTime(System.DateTime dateTime, bool ignoreDate, bool ignoreTime)
            : this()
        {
            FromSystem(dateTime, ignoreDate, ignoreTime);
        }

        public int Year { get { return _Year; } }

        public bool IsDirty { get { return _IsDirty; } }

        public void SetAsClean()
        {
            _IsDirty = false;
        }

        public static DateTime CreateDateTime()
        {
            // The default value is unset (Year 0). ToSystem turns it into 1/1/1 00:00:00.
            return new DateTime();
        }

        public void FromSystem(System.DateTime dateTime)
        {
            FromSystem(dateTime, false, false);
        }

        /// <summary>
        /// Takes the date and time of the given value; an ignored part keeps its current value.
        /// </summary>
        public void FromSystem(System.DateTime dateTime, bool ignoreDate, bool ignoreTime)
        {
            if (!ignoreDate)
            {
                _Year = dateTime.Year;
                _Month = dateTime.Month;
                _Day = dateTime.Day;
            }
            if (!ignoreTime)
            {
                _Hour = dateTime.Hour;
                _Minute = dateTime.Minute;
                _Second = dateTime.Second;
            }
            // The value is marked dirty even when both parts are ignored and nothing changed.
            _IsDirty = true;
        }

        public System.DateTime ToSystem()
        {
            // Validates a copy, so the stored fields stay as they were, out of range or not.
            DateTime valid = this;
            valid.Validate();
            return new System.DateTime(valid._Year, valid._Month, valid._Day, valid._Hour, valid._Minute, valid._Second);
        }

        /// <summary>
        /// Clamps every field into its range (an unset date becomes 1/1/1 00:00:00).
        /// </summary>
        public void Validate()
        {
            _Year = UnityEngine.Mathf.Clamp(_Year, 1, 9999);
            _Month = UnityEngine.Mathf.Clamp(_Month, 1, 12);
            // Day is clamped last because DaysInMonth needs a valid year and month and throws
            // otherwise. For example, 2023-02-31 becomes 2023-02-28.
            _Day = UnityEngine.Mathf.Clamp(_Day, 1, System.DateTime.DaysInMonth(_Year, _Month));
            _Hour = UnityEngine.Mathf.Clamp(_Hour, 0, 23);
            _Minute = UnityEngine.Mathf.Clamp(_Minute, 0, 59);
            _Second = UnityEngine.Mathf.Clamp(_Second, 0, 59);
        }

        /// <summary>
        /// Same date and time (the dirty flag is not compared).
        /// </summary>
        public static bool operator ==(DateTime a, DateTime b)
        {
            return a._Year == b._Year && a._Month == b._Month && a._Day == b._Day && a._Hour == b._Hour && a._Minute == b._Minute && a._Second == b._Second;
        }

        public static bool operator !=(DateTime a, DateTime b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is DateTime && this == (DateTime)obj;
        }

        public override int GetHashCode()
        {
            // Mixes all six fields. It wraps in the default unchecked context for any year above
            // 59, but equal values still hash alike, matching ==.
            return ((((_Year * 13 + _Month) * 32 + _Day) * 24 + _Hour) * 60 + _Minute) * 60 + _Second;
        }

        public void Save(XmlElement e, XmlSaveStream stream)
        {
            XmlElement yearElement = stream.Create("Year", _Year);
            e.AppendChild(yearElement);
            XmlElement monthElement = stream.Create("Month", _Month);
            e.AppendChild(monthElement);
            XmlElement dayElement = stream.Create("Day", _Day);
            e.AppendChild(dayElement);
            XmlElement hourElement = stream.Create("Hour", _Hour);
            e.AppendChild(hourElement);
            XmlElement minuteElement = stream.Create("Minute", _Minute);
            e.AppendChild(minuteElement);
            XmlElement secondElement = stream.Create("Second", _Second);
            e.AppendChild(secondElement);
        }

        /// <summary>
        /// Field order must match Load(BinaryLoadStream): Year, Month, Day, Hour, Minute, Second.
        /// </summary>
        public void Save(BinarySaveStream stream)
        {
            // Binary data holds no names, so only this order tells the fields apart.
            stream.Write(_Year);
            stream.Write(_Month);
            stream.Write(_Day);
            stream.Write(_Hour);
            stream.Write(_Minute);
            stream.Write(_Second);
        }

        public void Load(XmlElement e, XmlLoadStream stream)
        {
            // Order-free: unknown names are skipped, and a missing element keeps that field's
            // current value.
            for (XmlElement element = e.FirstChild; element != null; element = e.GetNextSibling(element))
            {
                switch (element.Name)
                {
                    case "Year":
                        _Year = stream.ReadInt(element);
                        break;
                    case "Month":
                        _Month = stream.ReadInt(element);
                        break;
                    case "Day":
                        _Day = stream.ReadInt(element);
                        break;
                    case "Hour":
                        _Hour = stream.ReadInt(element);
                        break;
                    case "Minute":
                        _Minute = stream.ReadInt(element);
                        break;
                    case "Second":
                        _Second = stream.ReadInt(element);
                        break;
                }
            }
            // Loaded values are not validated. They may stay out of range until Validate or
            // ToSystem.
            SetAsClean();
        }

        public void Load(BinaryLoadStream stream)
        {
            // Must read in the order Save(BinarySaveStream) writes.
            _Year = stream.ReadInt();
            _Month = stream.ReadInt();
            _Day = stream.ReadInt();
            _Hour = stream.ReadInt();
            _Minute = stream.ReadInt();
            _Second = stream.ReadInt();
            SetAsClean();
        }
    }
}
