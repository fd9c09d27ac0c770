/*
 * A serializable download list with change tracking, holding one File entry per file to fetch,
 * each with a name, URL and save path. Both it and File save and load through the framework's XML
 * and binary streams. Loading marks everything clean, and any setter that changes a value marks it
 * dirty, so a save is needed only after a real change.
 */
using System;
using Skill.Framework;
using Skill.Framework.IO;

namespace Skill.ServerControl
{
	[Serializable]
	public class DownloadListData : System.Object, ISavable, IStreamable
	{
		private bool _IsDirty;

		private File[] _Files;

		public DownloadListData()
		{
		}

		/// <summary>
		/// Dirty if the list itself was replaced or any entry changed one of its fields.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				if (_IsDirty)
				{
					return _IsDirty;
				}

				if (_Files != null)
				{
					for (int i = 0; i < _Files.Length; i++)
					{
						if (_Files[i] != null && _Files[i].IsDirty)
						{
							return true;
						}
					}
				}
				
				return _IsDirty;
			}
		}

		public File[] Files
		{
			get
			{
				return _Files;
			}
			set
			{
				// Compares references, so editing an entry in place does not set this flag, but
				// the entry's own flag still makes IsDirty true.
				if (_Files != value)
				{
					_Files = value;
					_IsDirty = true;
				}
			}
		}

		public void SetAsClean()
		{
			_IsDirty = false;

			if (_Files != null)
			{
				for (int i = 0; i < _Files.Length; i++)
				{
					if (_Files[i] != null)
					{
						_Files[i].SetAsClean();
					}
				}
			}
		}

		public static DownloadListData CreateDownloadListData()
		{
			return new DownloadListData();
		}

		public void Save(XmlElement e, XmlSaveStream stream)
		{
			XmlElement element_Files = stream.Create<File>("Files", this._Files);
			e.AppendChild(element_Files);

		}
		public void Save(BinarySaveStream stream)
		{
			stream.Write(this._Files);

		}

		/// <summary>
		/// Unknown child elements are skipped. If there is no "Files" element, _Files keeps its
		/// previous value.
		/// </summary>
		public void Load(XmlElement e, XmlLoadStream stream)
		{
			for (XmlElement it = e.FirstChild; it != null; it = e.GetNextSibling(it))
			{
				switch (it.Name)
				{
					case "Files":
						this._Files = stream.ReadSavableArray<File>(it, File.CreateFile);
						break;
					default:
						break;
				}
			}

			SetAsClean();
		}
		/// <summary>
		/// Reads the same single array that the binary Save writes.
		/// </summary>
		public void Load(BinaryLoadStream stream)
		{
			this._Files = stream.ReadSavableArray<File>(File.CreateFile);

			SetAsClean();
		}
		#region class File

		[Serializable]
		public class File : System.Object, ISavable, IStreamable
		{
			private bool _IsDirty;

			private string _FileName;
			private string _Url;
			private string _SavePath;

			public File()
			{
			}

			public bool IsDirty
			{
				get
				{
					return _IsDirty;
				}
			}

			public string FileName
			{
				get
				{
					return _FileName;
				}
				set
				{
					if (_FileName != value)
					{
						_FileName = value;
						_IsDirty = true;
					}
				}
			}
			public string Url
			{
				get
				{
					return _Url;
				}
				set
				{
					if (_Url != value)
					{
						_Url = value;
						_IsDirty = true;
					}
				}
			}
			public string SavePath
			{
				get
				{
					return _SavePath;
				}
				set
				{
					if (_SavePath != value)
					{
						_SavePath = value;
						_IsDirty = true;
					}
				}
			}

			public void SetAsClean()
			{
				_IsDirty = false;
			}

			/// <summary>
			/// Factory passed to ReadSavableArray so each array element is built before it loads
			/// itself.
			/// </summary>
			public static File CreateFile()
			{
				return new File();
			}

			public void Save(XmlElement e, XmlSaveStream stream)
			{
				XmlElement element_FileName = stream.Create("FileName", this._FileName);
				e.AppendChild(element_FileName);

				XmlElement element_Url = stream.Create("Url", this._Url);
				e.AppendChild(element_Url);

				XmlElement element_SavePath = stream.Create("SavePath", this._SavePath);
				e.AppendChild(element_SavePath);

			}
			/// <summary>
			/// The binary format is positional, so this write order must stay the same as the read
			/// order in the binary Load.
			/// </summary>
			public void Save(BinarySaveStream stream)
			{
				stream.Write(this._FileName);
				stream.Write(this._Url);
				stream.Write(this._SavePath);

			}

			/// <summary>
			/// Fields missing from the XML stay at their previous values, which is null for a new
			/// entry.
			/// </summary>
			public void Load(XmlElement e, XmlLoadStream stream)
			{
				for (XmlElement it = e.FirstChild; it != null; it = e.GetNextSibling(it))
				{
					switch (it.Name)
					{
						case "FileName":
							this._FileName = stream.ReadString(it);
							break;
						case "Url":
							this._Url = stream.ReadString(it);
							break;
						case "SavePath":
							this._SavePath = stream.ReadString(it);
							break;
						default:
							break;
					}
				}
				
				SetAsClean();
			}
			public void Load(BinaryLoadStream stream)
			{
				this._FileName = stream.ReadString();
				this._Url = stream.ReadString();
				this._SavePath = stream.ReadString();

				SetAsClean();
			}
		}

		#endregion

	}
}
