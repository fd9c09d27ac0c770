using System.IO;
using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// Lists the subfolders of a clicked BrowserPathItem's folder as BrowserPathItems under Content.
    /// </summary>
    public class FileBrowser : MonoBehaviour
    {
        public BrowserPathItem ItemPrefab;
        public RectTransform Content;

        /// <summary>
        /// List the subfolders of path (none when it does not exist)
        /// </summary>
        private void Browse(string path)
        {
            Utility.DestroyChildren(Content);
            if (!Directory.Exists(path)) return;
            string[] folders = Directory.GetDirectories(path);
            for (int i = 0; i < folders.Length; i++)
            {
                BrowserPathItem item = Instantiate(ItemPrefab);
                item.transform.SetParent(Content);
                item.Path = folders[i];
                item.Index = i;
                item.Browser = this;
            }
        }

        /// <summary>
        /// Open the folder of the clicked item
        /// </summary>
        public void PathButtonClick(BrowserPathItem item)
        {
            Browse(item.Path);
        }
    }
}
