using System;
using UnityEngine;

namespace Skill.Plugins
{
    /// <summary>
    /// Asks the Android device (through its Java classes) about installed packages and adds media files
    /// to its gallery. Where there is no Android device the answers are "not installed" and nothing is added.
    /// </summary>
    public static class AndroidUtil
    {
        /// <summary>
        /// Whether any of the given packages is installed on the device.
        /// </summary>
        public static bool PackageExists(string[] packageNames)
        {
            if (packageNames == null || packageNames.Length == 0)
                return false;
            try
            {
                using (AndroidJavaObject packages = GetActivity().Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getInstalledPackages", 0))
                {
                    int count = packages.Call<int>("size");
                    for (int i = 0; i < count; i++)
                    {
                        string name = packages.Call<AndroidJavaObject>("get", i).Get<string>("packageName");
                        if (Array.IndexOf(packageNames, name) >= 0)
                            return true;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Makes the image file visible in the device's gallery.
        /// </summary>
        public static void AddImageToGallery(string path)
        {
            ScanFile(path, null);
        }

        /// <summary>
        /// Makes the video file (of the given mime type) visible in the device's gallery.
        /// </summary>
        public static void AddVideoToGallery(string path, string mime)
        {
            ScanFile(path, mime);
        }

        private static void ScanFile(string path, string mime)
        {
            try
            {
                using (AndroidJavaClass scanner = new AndroidJavaClass("android.media.MediaScannerConnection"))
                {
                    scanner.CallStatic("scanFile", GetActivity(), new string[] { path }, mime != null ? new string[] { mime } : null, null);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        private static AndroidJavaObject GetActivity()
        {
            using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                return unity.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
    }
}
