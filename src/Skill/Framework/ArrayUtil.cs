using System;
using System.Collections.Generic;
using System.Text;

namespace Skill.Framework
{
    /// <summary>
    /// Helpers for arrays that grow and shrink by copy.
    /// </summary>
    public static class ArrayUtil
    {
        /// <summary>
        /// Append item to the array (a null array becomes a one-item array).
        /// </summary>
        public static void Add<T>(ref T[] array, T item)
        {
            int length = array != null ? array.Length : 0;
            T[] newArray = new T[length + 1];
            if (length > 0)
                Array.Copy(array, newArray, length);
            newArray[length] = item;
            array = newArray;
        }

        /// <summary>
        /// Remove the item at index.
        /// </summary>
        public static void RemoveAt<T>(ref T[] array, int index)
        {
            T[] newArray = new T[array.Length - 1];
            if (index > 0)
                Array.Copy(array, 0, newArray, 0, index);
            if (index < array.Length - 1)
                Array.Copy(array, index + 1, newArray, index, array.Length - index - 1);
            array = newArray;
        }

        /// <summary>
        /// Index of the item in the array, -1 when it is not there (or the array is null).
        /// </summary>
        public static int IndexOf<T>(T[] array, T item)
        {
            if (array == null) return -1;
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < array.Length; i++)
            {
                if (comparer.Equals(array[i], item))
                    return i;
            }
            return -1;
        }

        public static bool Contains<T>(T[] array, T item)
        {
            return IndexOf(array, item) >= 0;
        }

        private const char Separator = '|';
        private const char Escape = '\\';

        /// <summary>
        /// Join the strings into one, separated by '|'; '|' and '\' inside an item are escaped
        /// with '\'. A null item is written as an empty one.
        /// </summary>
        public static string Serialize(this string[] array)
        {
            if (array == null) return string.Empty;
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < array.Length; i++)
            {
                if (i > 0) text.Append(Separator);
                if (array[i] == null) continue;
                foreach (char c in array[i])
                {
                    if (c == Separator || c == Escape) text.Append(Escape);
                    text.Append(c);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Split a string made by Serialize back into its items (empty or null gives no items).
        /// </summary>
        public static string[] Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text)) return new string[0];
            List<string> items = new List<string>();
            StringBuilder item = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == Escape && i + 1 < text.Length)
                {
                    item.Append(text[++i]);
                }
                else if (c == Separator)
                {
                    items.Add(item.ToString());
                    item.Length = 0;
                }
                else
                {
                    item.Append(c);
                }
            }
            items.Add(item.ToString());
            return items.ToArray();
        }
    }
}
