/*
 * Serializable amount in a currency that can be written to and read from XML or binary streams and
 * compared by value. Binary save and load use a fixed order, Count then Currency, each as an int,
 * so the two must stay in step. XML load matches child elements by name, so order there does not
 * matter, unknown children are ignored and missing ones leave the field unchanged.
 */
using System;
using Skill.Framework.IO;

namespace Skill.Framework.Managers
{
    [Serializable]
    public struct Price : IStreamable
    {
        /// <summary>
        /// price count
        /// </summary>
        public int Count;

        /// <summary>
        /// price currency
        /// </summary>
        public CurrencyType Currency;

        /// <summary>
        /// Returns the default value: Count 0 and whichever CurrencyType has the value 0.
        /// </summary>
        public static Price CreatePrice()
        {
            return new Price();
        }

        public void Save(XmlElement e, XmlSaveStream stream)
        {
            var countElement = stream.Create("Count", this.Count);
            e.AppendChild(countElement);
            var currencyElement = stream.Create("Currency", (int)this.Currency);
            e.AppendChild(currencyElement);
        }
        public void Save(BinarySaveStream stream)
        {
            stream.Write(this.Count);
            stream.Write((int)this.Currency);
        }
        public void Load(XmlElement e, XmlLoadStream stream)
        {
            // Walks children through GetNextSibling; if a name appears twice, the later element
            // overwrites the earlier value.
            for(var child = e.FirstChild; child != null; child = e.GetNextSibling(child))
            {
                switch(child.Name)
                {
                    case "Count":
                        this.Count = stream.ReadInt(child); break;
                    case "Currency":
                        this.Currency = (CurrencyType)stream.ReadInt(child); break;
                }
            }
        }
        public void Load(BinaryLoadStream stream)
        {
            this.Count = stream.ReadInt();
            this.Currency = (CurrencyType)stream.ReadInt();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object value)
        {
            if(value is Price)
            {
                var other = (Price)value;
                return this == other;
            }
            return false;
        }

        public bool Equals(Price value)
        {
            return this == value;
        }

        /// <summary>
        /// Equal only when both Count and Currency match; != is its exact negation, and both Equals
        /// overloads go through this operator.
        /// </summary>
        public static bool operator ==(Price p1, Price p2)
        {
            return p1.Currency == p2.Currency &&
                   p1.Count == p2.Count;
        }

        public static bool operator !=(Price p1, Price p2)
        {
            return p1.Currency != p2.Currency ||
                   p1.Count != p2.Count;
        }
    }
}
