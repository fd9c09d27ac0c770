using System.Collections.Generic;

namespace Skill.Framework
{
    /// <summary>
    /// A list of ints kept in ascending order, found by binary search.
    /// </summary>
    public class SortedIntList
    {
        private readonly List<int> _Items = new List<int>();

        public void Add(int value)
        {
            int index = _Items.BinarySearch(value);
            _Items.Insert(index < 0 ? ~index : index, value);
        }

        public void AddRange(int[] values)
        {
            if (values == null) return;
            foreach (int value in values)
                Add(value);
        }

        public void Clear()
        {
            _Items.Clear();
        }

        public bool Contains(int value)
        {
            return _Items.BinarySearch(value) >= 0;
        }

        /// <summary>
        /// Remove one occurrence of value; false when it is not there.
        /// </summary>
        public bool Remove(int value)
        {
            int index = _Items.BinarySearch(value);
            if (index < 0) return false;
            _Items.RemoveAt(index);
            return true;
        }

        public int[] ToArray()
        {
            return _Items.ToArray();
        }
    }
}
