using System.IO;
using UnityEngine;

namespace Skill.Framework.UI
{
    /// <summary>
    /// Lists the folders of CurrentPath as BrowserPathItems under Content; clicking one opens it.
    /// </summary>
    public class FileBrowser : MonoBehaviour
    {
        public BrowserPathItem ItemPrefab;
        public RectTransform Content;

        /// <summary> The folder whose subfolders are listed </summary>
        public string CurrentPath { get; private set; }

        /// <summary>
        /// List the subfolders of path (none when it does not exist)
        /// </summary>
        public void Browse(string path)
        {
            CurrentPath = path;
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
