/*
 * Holds an ad zone's name and id and converts arrays of zones to and from one string. Each zone
 * becomes a JSON string through Unity's JsonUtility, and ArrayUtil packs those strings together or
 * splits them apart again.
 */
using System;
using UnityEngine;
using Skill.Framework;
namespace Skill.ServerControl
{
    [Serializable]
    public class AdZone
    {
        /// <summary>
        /// These public fields are what JsonUtility writes and reads; the properties only wrap
        /// them.
        /// </summary>
        public string _Name;
        public string _Id;

        [ExposeProperty(1, "Name")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        
        [ExposeProperty(2, "Id")]
        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        private string ToJson()
        {
            return JsonUtility.ToJson(this);
        }

        private void FromJson(string json)
        {
            JsonUtility.FromJsonOverwrite(json, this);
        }

        public static string Serialize(AdZone[] zones)
        {
            if (zones == null)
            {
                return string.Empty;
            }

            var s = new string[zones.Length];

            for (int j = 0; j < s.Length; j++)
            {
                // A null zone is stored as an empty string, so the array keeps its length and the
                // positions of the other zones.
                s[j] = zones[j] == null ? string.Empty: zones[j].ToJson();
            }

            return ArrayUtil.Serialize(s);
        }

        public static AdZone[] Deserialize(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return new AdZone[0];
            }

            var s = ArrayUtil.Deserialize(content);
            var arr = new AdZone[s.Length];

            for (int j = 0; j < s.Length; j++)
            {
                // Empty entries become a blank AdZone rather than null, so [zone, null] serialized
                // and read back gives [a copy of zone, a new AdZone()].
                arr[j] = new AdZone();
                if (!string.IsNullOrEmpty(s[j]))
                {
                    arr[j].FromJson(s[j]);
                }
            }

            return arr;
        }
    }
}
