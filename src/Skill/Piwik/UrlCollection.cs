/*
 * Stores the queued URL array as an ISavable so SaveUtil can write and read it in XML or binary
 * form. It also keeps a dirty flag: assigning a different array to Urls sets it, and any Load
 * clears it.
 */
using UnityEngine;
using Skill.Framework.IO;

namespace Skill.Piwik
{
    [System.Serializable]
    public class UrlCollection : ISavable
    {

        bool _IsDirty;
        public bool IsDirty { get { return _IsDirty; } }

        string[] _Urls;

        /// <summary>
        /// array of urls
        /// </summary>
        public string[] Urls
        {
            get { return _Urls; }
            set
            {
                // This is a reference comparison, so a new array with the same contents still
                // marks the collection dirty.
                if (_Urls != value)
                {
                    _Urls = value;
                    _IsDirty = true;
                }
            }
        }

        public void SetAsClean()
        {
            _IsDirty = false;
        }


        #region  Sample Usage


        /// Usage
        /// ***********************************************
        /// UrlCollection col = new UrlCollection();
        /// SaveUtil.LoadFromXmlFile(col, "FileName.txt");
        /// ***********************************************


        /// This method is used to create UrlCollection via reflection
        /// Do not remove
        public static UrlCollection CreateUrlCollection() { return new UrlCollection(); }

        public void Save(XmlElement e, XmlSaveStream stream)
        {
            // In XML form, the whole array is stored under one child element named "Urls".
            XmlElement eUrls = stream.CreateXml("Urls", _Urls);
            e.AppendChild(eUrls);
        }

        public void Save(BinarySaveStream stream)
        {
            stream.Write( _Urls);
        }

        public void Load(XmlElement e, XmlLoadStream stream)
        {
            // Child elements with other names are skipped; if there is no "Urls" element, _Urls
            // keeps its previous value.
            for (XmlElement node = e.FirstChild; node != null; node = e.GetNextSibling(node))
            {
                switch (node.Name)
                {
                    case "Urls":
                        _Urls = stream.ReadStringArray(node);
                        break;
                }
            }
            SetAsClean();
        }

        public void Load(BinaryLoadStream stream)
        {
            // Reads back the array written by the binary Save, which writes only this one value.
            _Urls = stream.ReadStringArray();
            SetAsClean();
        }


        #endregion


    }
}
