using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Skill.Framework
{
    /// <summary>
    /// General helpers: objects, hashing, sorting, files under the persistent data path.
    /// </summary>
    public static class Utility
    {
        #region Objects
        /// <summary>
        /// Activate or deactivate every object of the array (null entries are skipped).
        /// </summary>
        public static void Activate(GameObject[] objects, bool active)
        {
            if (objects == null) return;
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i] != null)
                    objects[i].SetActive(active);
            }
        }

        /// <summary>
        /// Destroy every child of the transform.
        /// </summary>
        public static void DestroyChildren(Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
                UnityEngine.Object.Destroy(transform.GetChild(i).gameObject);
        }

        /// <summary>
        /// The whole screen in pixels.
        /// </summary>
        public static Rect ScreenRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
        #endregion

        #region Text
        /// <summary>
        /// MD5 hash of the UTF-8 bytes of the text, as hexadecimal digits.
        /// </summary>
        public static string GenerateMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder result = new StringBuilder(hash.Length * 2);
                for (int i = 0; i < hash.Length; i++)
                    result.Append(hash[i].ToString("X2"));
                return result.ToString();
            }
        }

        private static readonly Regex _EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// Whether the text has the form of an e-mail address (name@domain.tld).
        /// </summary>
        public static bool IsEmailValid(string email)
        {
            return !string.IsNullOrEmpty(email) && _EmailRegex.IsMatch(email);
        }
        #endregion

        #region Sort and chance
        /// <summary>
        /// Sort the array in place with the comparer.
        /// </summary>
        public static void QuickSort<T>(this T[] array, IComparer<T> comparer)
        {
            if (array != null && array.Length > 1)
                QuickSort(array, comparer, 0, array.Length - 1);
        }

        private static void QuickSort<T>(T[] array, IComparer<T> comparer, int left, int right)
        {
            while (left < right)
            {
                T pivot = array[(left + right) / 2];
                int i = left, j = right;
                while (i <= j)
                {
                    while (comparer.Compare(array[i], pivot) < 0) i++;
                    while (comparer.Compare(array[j], pivot) > 0) j--;
                    if (i <= j)
                    {
                        T temp = array[i];
                        array[i] = array[j];
                        array[j] = temp;
                        i++;
                        j--;
                    }
                }
                // Recurse into the smaller part, loop over the larger one.
                if (j - left < right - i)
                {
                    QuickSort(array, comparer, left, j);
                    left = i;
                }
                else
                {
                    QuickSort(array, comparer, i, right);
                    right = j;
                }
            }
        }

        /// <summary>
        /// Pick an index at random, each with the chance of its weight in total.
        /// </summary>
        /// <param name="chances">weight of each index</param>
        /// <param name="total">sum of the weights</param>
        public static int RandomByChance(float[] chances, float total)
        {
            float value = UnityEngine.Random.Range(0f, total);
            for (int i = 0; i < chances.Length; i++)
            {
                if (value < chances[i])
                    return i;
                value -= chances[i];
            }
            return chances.Length - 1;
        }
        #endregion

        #region Files
        /// <summary>
        /// Path of the file under the persistent data path.
        /// </summary>
        public static string GetFilePath(string fileName)
        {
            return Path.Combine(Application.persistentDataPath, fileName);
        }

        /// <summary>
        /// Path of the file in the directory under the persistent data path.
        /// </summary>
        public static string GetRootPath(string directory, string fileName)
        {
            if (string.IsNullOrEmpty(directory))
                return GetFilePath(fileName);
            return Path.Combine(Application.persistentDataPath, directory, fileName);
        }

        /// <summary>
        /// Path of a downloaded image: Images/name+suffix.png under the persistent data path.
        /// </summary>
        public static string GetImageFile(string name, string suffix)
        {
            return GetRootPath("Images", name + suffix + ".png");
        }

        /// <summary>
        /// Path of a downloaded movie: Movies/name+suffix.mp4 under the persistent data path.
        /// </summary>
        public static string GetMovieFile(string name, string suffix)
        {
            return GetRootPath("Movies", name + suffix + ".mp4");
        }

        /// <summary>
        /// Path of a notification's image: Notifications/name under the persistent data path.
        /// </summary>
        public static string GetNoteImageFile(string name)
        {
            return GetRootPath("Notifications", name);
        }

        /// <summary>
        /// Create the directory that the file path lies in.
        /// </summary>
        public static void CreateDirectory(string filePath)
        {
            string directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
                Directory.CreateDirectory(directory);
        }

        /// <summary>
        /// Load an image file into a texture; null when the file does not exist or is not an image.
        /// </summary>
        public static Texture2D LoadTexture(string path)
        {
            if (!File.Exists(path)) return null;
            Texture2D texture = new Texture2D(2, 2);
            if (texture.LoadImage(File.ReadAllBytes(path)))
                return texture;
            return null;
        }

        /// <summary>
        /// Save the texture as PNG to the path; false when it fails.
        /// </summary>
        public static bool SaveTextureToFile(Texture2D texture, string path)
        {
            try
            {
                CreateDirectory(path);
                File.WriteAllBytes(path, texture.EncodeToPNG());
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }
        #endregion
    }
}
