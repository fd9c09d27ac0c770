using System;
using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// A string to string map that Unity's serializer can store: the keys and the values in two
    /// arrays of the same length.
    /// </summary>
    [Serializable]
    public class ObjectDictionary
    {
        [SerializeField]
        private string[] _Keys = new string[0];
        [SerializeField]
        private string[] _Values = new string[0];

        public string this[string key]
        {
            set
            {
                int index = ArrayUtil.IndexOf(_Keys, key);
                if (index >= 0)
                {
                    _Values[index] = value;
                }
                else
                {
                    ArrayUtil.Add(ref _Keys, key);
                    ArrayUtil.Add(ref _Values, value);
                }
            }
        }

        public bool TryGetValue(string key, out string value)
        {
            int index = ArrayUtil.IndexOf(_Keys, key);
            if (index >= 0 && _Values != null && index < _Values.Length)
            {
                value = _Values[index];
                return true;
            }
            value = null;
            return false;
        }
    }
}
