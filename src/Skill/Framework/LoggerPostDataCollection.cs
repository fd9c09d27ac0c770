/*
 * Wraps the array of queued log entries as the single root object saved to and loaded from the
 * post file. Its dirty state combines its own flag with that of every non-null entry, and
 * SetAsClean clears both levels.
 */
using System;
using Skill.Framework.IO;

namespace Skill.Framework 
{
	[Serializable]
	public class LoggerPostDataCollection : ISavable, IStreamable // $CodeGenerator$
	{
		private bool _IsDirty;

		private LoggerPostData[] _Posts;

		/// <summary>
		/// 데이터에 변경사항이 있을때 True
		/// </summary>
		public bool IsDirty	
		{
			get
			{
				// Returns early on its own flag; otherwise it scans the entries, skipping nulls.
				if (_IsDirty == true) return _IsDirty;

				if (_Posts != null)
				{
					for (int i = 0; i < _Posts.Length; i++)
					{
						if (_Posts[i] != null && _Posts[i].IsDirty == true)
							return true;
					}
				}
				
				return _IsDirty;
			}
		}

		public LoggerPostData[] Posts	
		{ 
			get{ return _Posts; }
			set
			{
				// Compares references, so assigning the same array again, even with changed
				// contents, does not set the flag.
				if(_Posts != value)
				{
					_Posts = value;
					_IsDirty = true;
				}
			}
		}

		public void SetAsClean()
		{
			_IsDirty = false;

			if (_Posts != null)
			{
				for (int i = 0; i < _Posts.Length; i++)
				{
					if (_Posts[i] != null) _Posts[i].SetAsClean();
				}
			}
		}

		public static LoggerPostDataCollection CreateLoggerPostDataCollection()
		{
			return new LoggerPostDataCollection();
		}

		public void Save(XmlElement e, XmlSaveStream stream)
		{
			XmlElement Postse = stream.Create<LoggerPostData>("Posts", _Posts);
			e.AppendChild(Postse);

		}

		public void Save(BinarySaveStream stream)
		{
			stream.Write(_Posts);
		}

		public void Load(XmlElement e, XmlLoadStream stream)
		{
			for (XmlElement xmle = e.FirstChild; xmle != null; xmle = e.GetNextSibling(xmle))
			{
				switch (xmle.Name)
				{
					//xmle#region Posts
					case "Posts":
						this._Posts = stream.ReadSavableArray<LoggerPostData>(xmle, LoggerPostData.CreateLoggerPostData);
						break;
					//xmle#endregion Posts
				}
			}

			// The loaded array and all its entries count as saved.
			SetAsClean();
		}

		public void Load(BinaryLoadStream stream)
		{			
			//xmle#region Posts
			this._Posts = stream.ReadSavableArray<LoggerPostData>(LoggerPostData.CreateLoggerPostData);
			//xmle#endregion Posts
			
			this.SetAsClean();
		}
	}
}
