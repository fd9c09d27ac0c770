/*
 * Shares images or text through Android's send intent, called through Unity's Java bridge, so
 * these calls need an Android player. ShareScreenshotWithText and ShareTexture first place an
 * image file under Application.persistentDataPath and then pass its path to Share, while ShareText
 * sends plain text only. Each share builds an ACTION_SEND intent, wraps it in a chooser titled by
 * subject, and starts it from Unity's current activity.
 */
using System;
using System.IO;
using UnityEngine;
using Skill.Framework;
namespace Skill.Plugins
{
    public class NativeShare : MonoBehaviour
    {
        public string ScreenshotName = "screenshot.jpg";

        public void ShareScreenshotWithText(string text, string url = "", string subject = "")
        {            
            // The path joins persistentDataPath with ScreenshotName, the same name passed to
            // CaptureScreenshot below.
            string imagePath = Application.persistentDataPath + "/" + ScreenshotName;

            if (File.Exists(imagePath))
                File.Delete(imagePath);

            ScreenCapture.CaptureScreenshot(ScreenshotName);
            Share(text, imagePath, url, subject);
        }

        public void ShareTexture(bool overwrite, bool png, Texture2D texture, string fileName, string text, string url = "", string subject = "")
        {
            // Any folder part and extension on fileName are dropped and png or jpg is appended.
            // For example, "ui/badge.jpg" with png true becomes persistentDataPath/badge.png.
            fileName = Path.GetFileNameWithoutExtension(fileName);

            string imagePath = string.Format("{0}/{1}.{2}", Application.persistentDataPath, fileName, png? "png" : "jpg");
            Debug.Log("imagePath : " + imagePath);

            try
            {
                string folder = Path.GetDirectoryName(imagePath);
                if(!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                bool exists = File.Exists(imagePath);
                // An existing file is reused unchanged unless overwrite is true, and a missing
                // file is always written.
                if(!exists || (overwrite && exists))
                {
                    if (exists)
                        File.Delete(imagePath);

                    byte[] data = null;
                    if (png)
                        data = texture.EncodeToPNG();
                    else
                        data = texture.EncodeToJPG();

                    File.WriteAllBytes(imagePath, data);
                }
                
                Share(text, imagePath, url, subject);
            }
            catch (Exception e)
            {
                // Any failure in file work, encoding or sharing is logged. If it happens before
                // Share is reached, no share is started.
                Debug.LogException(e);
            }
        }

        public void Share(string shareText, string imagePath, string url, string subject = "")
        {   
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + imagePath);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

            // The MIME type follows the extension: ".png" in any case gives image/png, and any
            // other extension gives image/jpeg.
            string ext = Path.GetExtension(imagePath).ToLower();
            intentObject.Call<AndroidJavaObject>("setType", ext == ".png" ? "image/png" : "image/jpeg");

            // Text and url are joined by a newline, so an empty url leaves a trailing newline.
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), shareText + "\n" + url);

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", new object[] { intentObject, subject }); // the text to show at the top of the Share Chooser.
            currentActivity.Call("startActivity", chooser);
        }

        /// <summary>
        /// Sends text/plain with subject, title, and text plus newline plus url as extras, with no
        /// file involved. The same subject also titles the chooser.
        /// </summary>
        public void ShareText(string title, string text, string url, string subject = "")
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), title);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text + "\n" + url);

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaObject chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", new object[] { intentObject, subject }); // the text to show at the top of the Share Chooser.
            currentActivity.Call("startActivity", chooser);
        }
    }
}
