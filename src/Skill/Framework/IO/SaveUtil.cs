using System;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Skill.Framework.IO
{
    /// <summary>
    /// Saves and loads IStreamable data as XML (text, file or PlayerPrefs) and as binary (bytes, or
    /// PlayerPrefs encrypted with a password through SecurePlayerPrefs). XML loading reads the
    /// children of the document element, whatever its name.
    /// </summary>
    public static class SaveUtil
    {
        /// <summary>
        /// Name of the document element that SaveToXmlContent writes.
        /// </summary>
        public const string RootName = "Data";

        #region Xml

        public static string SaveToXmlContent(IStreamable data)
        {
            XmlDocument document = new XmlDocument();
            XmlSaveStream stream = new XmlSaveStream(document);
            XmlElement root = stream.CreateElement(RootName);
            document.AppendChild(root.Element);
            data.Save(root, stream);
            return document.OuterXml;
        }

        public static void LoadFromXmlContent<T>(T data, string xmlContent) where T : IStreamable
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(xmlContent);
            data.Load(new XmlElement(document.DocumentElement), new XmlLoadStream());
        }

        public static void SaveToXmlFile(IStreamable data, string fileName)
        {
            File.WriteAllText(fileName, SaveToXmlContent(data));
        }

        public static void LoadFromXmlFile(IStreamable data, string fileName)
        {
            LoadFromXmlContent(data, File.ReadAllText(fileName));
        }

        public static void SaveXmlToPlayerPrefs<T>(T data, string key) where T : IStreamable
        {
            PlayerPrefs.SetString(key, SaveToXmlContent(data));
            PlayerPrefs.Save();
        }

        public static void LoadXmlFromPlayerPrefs<T>(T data, string key) where T : IStreamable
        {
            LoadFromXmlContent(data, PlayerPrefs.GetString(key));
        }

        #endregion

        #region Binary

        public static byte[] SaveToBinary(IStreamable data)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memory))
                {
                    data.Save(new BinarySaveStream(writer));
                }
                return memory.ToArray();
            }
        }

        public static void LoadFromBinary(IStreamable data, byte[] bytes)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes)))
            {
                data.Load(new BinaryLoadStream(reader));
            }
        }

        /// <summary>
        /// Stores the binary form as Base64 text encrypted with the password.
        /// </summary>
        public static void SaveBinaryToPlayerPrefs(IStreamable data, string key, string password)
        {
            PlayerPrefs.SetString(key, SecurePlayerPrefs.Encrypt(System.Convert.ToBase64String(SaveToBinary(data)), password));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Throws when the stored text does not decrypt with the password.
        /// </summary>
        public static void LoadBinaryFromPlayerPrefs(IStreamable data, string key, string password)
        {
            string text;
            if (!SecurePlayerPrefs.TryDecrypt(PlayerPrefs.GetString(key), password, out text))
                throw new InvalidDataException("Can not decrypt " + key);
            LoadFromBinary(data, System.Convert.FromBase64String(text));
        }

        #endregion
    }
}
