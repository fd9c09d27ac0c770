/*
 * Holds one queued log entry, with app version, message, stack trace and log type, and converts it
 * to and from XML elements or a binary stream for the logger's post file. Setters mark the entry
 * dirty, the string ones only when the value changes, and both Load methods clear the flag
 * afterwards.
 */
using System;
using Skill.Framework.IO;

namespace Skill.Framework 
{
	[Serializable]
	public class LoggerPostData : ISavable, IStreamable // $CodeGenerator$
	{
		private bool _IsDirty;

		private string _Version;

		private string _Condition;

		private string _StackTrace;

		private UnityEngine.LogType _LogType;

		/// <summary>
		/// 데이터에 변경사항이 있을때 True
		/// </summary>
		public bool IsDirty	
		{
			get
			{
				return _IsDirty;
			}
		}

		public string Version	
		{ 
			get{ return _Version; }
			set
			{
				if(_Version != value)
				{
					_Version = value;
					_IsDirty = true;
				}
			}
		}
		public string Condition	
		{ 
			get{ return _Condition; }
			set
			{
				if(_Condition != value)
				{
					_Condition = value;
					_IsDirty = true;
				}
			}
		}
		public string StackTrace	
		{ 
			get{ return _StackTrace; }
			set
			{
				if(_StackTrace != value)
				{
					_StackTrace = value;
					_IsDirty = true;
				}
			}
		}
		public UnityEngine.LogType LogType	
		{ 
			get{ return _LogType; }
			set
			{
				// Unlike the string setters, this marks the entry dirty even when the value is
				// unchanged.
				_IsDirty = true;
				_LogType = value;
			}
		}

		public void SetAsClean()
		{
			_IsDirty = false;
		}

		public static LoggerPostData CreateLoggerPostData()
		{
			return new LoggerPostData();
		}

		public void Save(XmlElement e, XmlSaveStream stream)
		{
			XmlElement Versione = stream.Create("Version", _Version);
			e.AppendChild(Versione);

			XmlElement Conditione = stream.CreateXml("Condition", _Condition);
			e.AppendChild(Conditione);

			XmlElement StackTracee = stream.CreateXml("StackTrace", _StackTrace);
			e.AppendChild(StackTracee);

			// The type is stored as its integer value and cast back in Load.
			XmlElement LogTypee = stream.Create("LogType",(int) _LogType);
			e.AppendChild(LogTypee);

		}

		public void Save(BinarySaveStream stream)
		{
			// Binary fields carry no names, so Load(BinaryLoadStream) must read them back in this
			// exact order.
			stream.Write(_Version);
			stream.Write(_Condition);
			stream.Write(_StackTrace);
			stream.Write((int)_LogType);
		}

		public void Load(XmlElement e, XmlLoadStream stream)
		{
			// Elements are matched by name, so their order does not matter; unknown names are
			// ignored and absent ones leave the field as it was.
			for (XmlElement xmle = e.FirstChild; xmle != null; xmle = e.GetNextSibling(xmle))
			{
				switch (xmle.Name)
				{
					//xmle#region Version
					case "Version":
						this._Version = stream.ReadString(xmle);
						break;
					//xmle#endregion Version
					//xmle#region Condition
					case "Condition":
						this._Condition = stream.ReadString(xmle);
						break;
					//xmle#endregion Condition
					//xmle#region StackTrace
					case "StackTrace":
						this._StackTrace = stream.ReadString(xmle);
						break;
					//xmle#endregion StackTrace
					//xmle#region LogType
					case "LogType":
						this._LogType =(UnityEngine.LogType) stream.ReadInt(xmle);
						break;
					//xmle#endregion LogType
				}
			}

			// Values just read count as saved, so the entry starts clean.
			SetAsClean();
		}

		public void Load(BinaryLoadStream stream)
		{			
			//xmle#region Version
			this._Version = stream.ReadString();
			//xmle#endregion Version
			//xmle#region Condition
			this._Condition = stream.ReadString();
			//xmle#endregion Condition
			//xmle#region StackTrace
			this._StackTrace = stream.ReadString();
			//xmle#endregion StackTrace
			//xmle#region LogType
			this._LogType =(UnityEngine.LogType) stream.ReadInt();
			//xmle#endregion LogType
			
			this.SetAsClean();
		}
	}
}
