/*
 * Holds an array of interstitial video entries and an int array, tracks whether anything changed,
 * and writes and reads both through the Skill.Framework.IO XML and binary streams. Property
 * setters set a private dirty flag, and the outer IsDirty also asks each non-null video, so a
 * change anywhere marks the whole object dirty. Save writes fields in a fixed order. Binary Load
 * must read them back in that same order, while XML Load matches children by element name. Every
 * Load ends with SetAsClean, which clears the outer flag and cascades to each video and its
 * LastViewTime.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Skill.Framework;
using Skill.ServerControl;
using Skill.Framework.IO;
using static Skill.Framework.Localization;
namespace Skill.ServerControl
{
	[Serializable]
	public class CustomInterstitialData : Skill.Framework.IO.ISavable, Skill.Framework.IO.IStreamable
	{
		/// <summary>
		/// Both arrays start null; IsDirty and SetAsClean skip the video loop in that case.
		/// </summary>
		public CustomInterstitialData ()
		{
		}
		
		bool _IsDirty;
		/// <summary>
		/// Returns true when this object's own flag is set, or when any non-null element of _Videos
		/// reports dirty; a null array and null entries are skipped. Example: own flag false and
		/// videos [null, clean, dirty] gives true at index 2.
		/// </summary>
		public bool IsDirty {
			get {
				if (_IsDirty) {
					return _IsDirty;
				}
				if (_Videos != null) {
					for (int i = 0; i < _Videos.Length; i++) {
						if (_Videos [i] != null && _Videos [i].IsDirty) {
							return true;
						}
					}
				}
				return _IsDirty;
			}
		}

		InterstitialVideo[]	_Videos;
		public InterstitialVideo[] Videos {
			get { return _Videos; }
			set { 
				// Compares references only, so replacing the array marks dirty but editing its
				// elements in place does not; element-level edits are seen through each video's
				// own IsDirty instead.
				if (_Videos != value) {
					_Videos = value;
					_IsDirty = true;
				}
			}
		}
		
		int[]	_SuccessVidoeIds;
		public int[] SuccessVidoeIds {
			get { return _SuccessVidoeIds; }
			set { 
				// Reference comparison: writing new ids into the existing array does not set the
				// flag; assign a new array to record a change.
				if (_SuccessVidoeIds != value) {
					_SuccessVidoeIds = value;
					_IsDirty = true;
				}
			}
		}
		
		/// <summary>
		/// Clears the flag here and on every non-null video, so the next IsDirty read returns false
		/// until a setter runs again.
		/// </summary>
		public void SetAsClean ()
		{
			_IsDirty = false;
			if (_Videos != null) {
				for (int i = 0; i < _Videos.Length; i++)
					if (_Videos [i] != null)
						_Videos [i].SetAsClean ();
			}
		}
		
		/// <summary>
		/// Parameterless factory returning a new instance whose arrays are null.
		/// </summary>
		public static CustomInterstitialData CreateCustomInterstitialData ()
		{
			return new CustomInterstitialData ();
		}

		/// <summary>
		/// Writes Videos then SuccessVidoeIds as child elements of e; these element names must
		/// match the case labels in the XML Load.
		/// </summary>
		public void Save (XmlElement e, XmlSaveStream stream)
		{
			XmlElement _VideosElement = stream.Create ("Videos", _Videos);
			e.AppendChild (_VideosElement);
			
			XmlElement _SuccessVidoeIdsElement = stream.Create ("SuccessVidoeIds", _SuccessVidoeIds);
			e.AppendChild (_SuccessVidoeIdsElement);
			
		}
		
		/// <summary>
		/// Binary layout is positional, with videos first and ids second, and the binary Load reads
		/// in exactly this order; adding or reordering a field here requires the same change there.
		/// </summary>
		public void Save (BinarySaveStream stream)
		{
			stream.Write (_Videos);
			stream.Write (_SuccessVidoeIds);
		}

		public void Load (XmlElement e, XmlLoadStream stream)
		{
			// Children are matched by name, so their order in the XML does not matter; unknown
			// names are ignored, a missing element leaves the field at its current value, and a
			// repeated element overwrites the earlier one.
			for (XmlElement child = e.FirstChild; child != null; child = e.GetNextSibling (child)) {
				switch (child.Name) {
				case "Videos":
					// The factory delegate supplies a fresh InterstitialVideo for each array
					// element being read.
					this._Videos = stream.ReadSavableArray<InterstitialVideo> (child, delegate() {
						return InterstitialVideo.CreateInterstitialVideo ();
					});
					break;
				case "SuccessVidoeIds":
					this._SuccessVidoeIds = stream.ReadIntArray (child);
					break;
				}
			}
			// Loading writes fields directly and bypasses the setters, then resets all dirty flags
			// so freshly loaded data counts as unchanged.
			this.SetAsClean ();
		}
		
		public void Load (BinaryLoadStream stream)
		{
			this._Videos = stream.ReadSavableArray<InterstitialVideo> (delegate() {
				return InterstitialVideo.CreateInterstitialVideo ();
			});
			this._SuccessVidoeIds = stream.ReadIntArray ();
			this.SetAsClean ();
		}

		/// <summary>
		/// One video entry: media file names and URLs, a link and its type, targeting by language,
		/// markets and app ids, counters and intervals, and a LastViewTime. Its dirtiness combines
		/// its own flag with that of LastViewTime.
		/// </summary>
		[Serializable]
		public class InterstitialVideo : Skill.Framework.IO.ISavable, Skill.Framework.IO.IStreamable
		{
			public InterstitialVideo ()
			{
			}
			
			bool _IsDirty;
			/// <summary>
			/// True when a setter changed a field or the nested LastViewTime reports dirty, so
			/// edits made directly on the LastViewTime object still count.
			/// </summary>
			public bool IsDirty {
				get {
					if (_IsDirty) {
						return _IsDirty;
					}
					if (_LastViewTime.IsDirty) {
						return true;
					}
					return _IsDirty;
				}
			}
			
			string _Name;
			public string Name {
				get { return _Name; }
				set { 
					if (_Name != value) {
						_Name = value;
						_IsDirty = true;
					}
				}
			}
			
			int _Id;
			public int Id {
				get { return _Id; }
				set { 
					if (_Id != value) {
						_Id = value;
						_IsDirty = true;
					}
				}
			}

			/// <summary>
			/// New entries start enabled; XML Load keeps this default when no Enable element is
			/// present.
			/// </summary>
			bool _Enable = true;
			public bool Enable {
				get { return _Enable; }
				set { 
					if (_Enable != value) {
						_Enable = value;
						_IsDirty = true;
					}
				}
			}
			
			Skill.Framework.Localization.Language _Language;
			public Skill.Framework.Localization.Language Language {
				get { return _Language; }
				// Unlike most setters here, Language marks dirty on every assignment, even of the
				// same value; LinkType and LastViewTime behave the same way.
				set { 
					_Language = value;
					_IsDirty = true;
				}
			}
			
			MarketType[] _Markets;
			public MarketType[] Markets {
				get { return _Markets; }
				set { 
					if (_Markets != value) {
						_Markets = value;
						_IsDirty = true;
					}
				}
			}
			
			string _AppId;
			public string AppId {
				get { return _AppId; }
				set { 
					if (_AppId != value) {
						_AppId = value;
						_IsDirty = true;
					}
				}
			}

			string[] _AppIds;
			public string[] AppIds {
				get { return _AppIds; }
				set { 
					if (_AppIds != value) {
						_AppIds = value;
						_IsDirty = true;
					}
				}
			}
			
			/// <summary>
			/// Starts at 2 for new entries and keeps that value after an XML load that has no
			/// ShowCount element.
			/// </summary>
			int _ShowCount = 2;
			public int ShowCount {
				get { return _ShowCount; }
				set { 
					if (_ShowCount != value) {
						_ShowCount = value;
						_IsDirty = true;
					}
				}
			}
			
			string _VideoFileName;
			public string VideoFileName {
				get { return _VideoFileName; }
				set { 
					if (_VideoFileName != value) {
						_VideoFileName = value;
						_IsDirty = true;
					}
				}
			}
			
			string _VideoUrl;
			public string VideoUrl {
				get { return _VideoUrl; }
				set { 
					if (_VideoUrl != value) {
						_VideoUrl = value;
						_IsDirty = true;
					}
				}
			}
			
			float _Duration;
			public float Duration {
				get { return _Duration; }
				set { 
					if (_Duration != value) {
						_Duration = value;
						_IsDirty = true;
					}
				}
			}
			
			int _SuccessCount;
			public int SuccessCount {
				get { return _SuccessCount; }
				set { 
					if (_SuccessCount != value) {
						_SuccessCount = value;
						_IsDirty = true;
					}
				}
			}
			
			string _Link;
			public string Link {
				get { return _Link; }
				set { 
					if (_Link != value) {
						_Link = value;
						_IsDirty = true;
					}
				}
			}
			
			LinkType _LinkType;
			public LinkType LinkType {
				get { return _LinkType; }
				set { 
					_LinkType = value;
					_IsDirty = true;
				}
			}
			
			string _ImageFileName;
			public string ImageFileName {
				get { return _ImageFileName; }
				set { 
					if (_ImageFileName != value) {
						_ImageFileName = value;
						_IsDirty = true;
					}
				}
			}

			string _ImageUrl;
			public string ImageUrl {
				get { return _ImageUrl; }
				set { 
					if (_ImageUrl != value) {
						_ImageUrl = value;
						_IsDirty = true;
					}
				}
			}
			
			Skill.Framework.IO.DateTime _LastViewTime;
			public Skill.Framework.IO.DateTime LastViewTime {
				get { return _LastViewTime; }
				set { 
					// Replacing the object marks dirty; SetAsClean later calls SetAsClean on
					// whatever object is held here.
					_LastViewTime = value;
					_IsDirty = true;
				}
			}
			
			int _DayInterval;
			public int DayInterval {
				get { return _DayInterval; }
				set { 
					if (_DayInterval != value) {
						_DayInterval = value;
						_IsDirty = true;
					}
				}
			}
			
			string[] _Identifiers;
			public string[] Identifiers {
				get { return _Identifiers; }
				set { 
					if (_Identifiers != value) {
						_Identifiers = value;
						_IsDirty = true;
					}
				}
			}
			
			string _Directory;
			public string Directory {
				get { return _Directory; }
				set { 
					if (_Directory != value) {
						_Directory = value;
						_IsDirty = true;
					}
				}
			}
			
			/// <summary>
			/// Clears this entry's flag and the LastViewTime's flag; both are needed because
			/// IsDirty checks both.
			/// </summary>
			public void SetAsClean ()
			{
				_IsDirty = false;
				_LastViewTime.SetAsClean ();
			}
			
			public static InterstitialVideo CreateInterstitialVideo ()
			{
				return new InterstitialVideo ();
			}

			public void Save (XmlElement e, XmlSaveStream stream)
			{
				XmlElement _NameElement = stream.Create ("Name", _Name);
				e.AppendChild (_NameElement);
				
				XmlElement _IdElement = stream.Create ("Id", _Id);
				e.AppendChild (_IdElement);
				
				XmlElement _EnableElement = stream.Create ("Enable", _Enable);
				e.AppendChild (_EnableElement);
				
				// Enums are stored as their int values, so renumbering Language or LinkType
				// members changes how saved data loads.
				XmlElement _LanguageElement = stream.Create ("Language", (int) this._Language);
				e.AppendChild (_LanguageElement);
				
				// Markets is converted element by element to an int array for storage and
				// converted back on load; for example, a two-element array becomes two ints in the
				// same order.
				XmlElement _MarketsElement = stream.Create ("Markets", Array.ConvertAll (_Markets, delegate(MarketType value) {
					return (int)value;
				}));
				e.AppendChild (_MarketsElement);
				
				XmlElement _AppIdElement = stream.Create ("AppId", _AppId);
				e.AppendChild (_AppIdElement);

				XmlElement _AppIdsElement = stream.Create ("AppIds", _AppIds);
				e.AppendChild (_AppIdsElement);

				XmlElement _ShowCountElement = stream.Create ("ShowCount", _ShowCount);
				e.AppendChild (_ShowCountElement);
				
				XmlElement _VideoFileNameElement = stream.Create ("VideoFileName", _VideoFileName);
				e.AppendChild (_VideoFileNameElement);
				
				XmlElement _VideoUrlElement = stream.Create ("VideoUrl", _VideoUrl);
				e.AppendChild (_VideoUrlElement);
				
				XmlElement _DurationElement = stream.Create ("Duration", _Duration);
				e.AppendChild (_DurationElement);
				
				XmlElement _SuccessCountElement = stream.Create ("SuccessCount", _SuccessCount);
				e.AppendChild (_SuccessCountElement);
				
				XmlElement _LinkElement = stream.Create ("Link", _Link);
				e.AppendChild (_LinkElement);
				
				XmlElement _LinkTypeElement = stream.Create ("LinkType", (int) this._LinkType);
				e.AppendChild (_LinkTypeElement);
				
				XmlElement _ImageFileNameElement = stream.Create ("ImageFileName", _ImageFileName);
				e.AppendChild (_ImageFileNameElement);

				XmlElement _ImageUrlElement = stream.Create ("ImageUrl", _ImageUrl);
				e.AppendChild (_ImageUrlElement);
				
				// LastViewTime is written as a nested savable element through the generic Create
				// overload.
				XmlElement _LastViewTimeElement = stream.Create<Skill.Framework.IO.DateTime> ("LastViewTime", _LastViewTime);
				e.AppendChild (_LastViewTimeElement);
				
				XmlElement _DayIntervalElement = stream.Create ("DayInterval", _DayInterval);
				e.AppendChild (_DayIntervalElement);
				
				XmlElement _IdentifiersElement = stream.Create ("Identifiers", _Identifiers);
				e.AppendChild (_IdentifiersElement);
				
				XmlElement _DirectoryElement = stream.Create ("Directory", _Directory);
				e.AppendChild (_DirectoryElement);
				
			}
			
			/// <summary>
			/// Positional binary layout of twenty fields; the binary Load reads them in this same
			/// sequence, so both lists must change together.
			/// </summary>
			public void Save (BinarySaveStream stream)
			{
				stream.Write (_Name);
				stream.Write (_Id);
				stream.Write (_Enable);
				stream.Write ((int) _Language);
				stream.Write (Array.ConvertAll (_Markets, delegate(MarketType value) {
					return (int)value;
				}));
				stream.Write (_AppId);
				stream.Write (_AppIds);
				stream.Write (_ShowCount);
				stream.Write (_VideoFileName);
				stream.Write (_VideoUrl);
				stream.Write (_Duration);
				stream.Write (_SuccessCount);
				stream.Write (_Link);
				stream.Write ((int) _LinkType);
				stream.Write (_ImageFileName);
				stream.Write (_ImageUrl);
				stream.Write (_LastViewTime);
				stream.Write (_DayInterval);
				stream.Write (_Identifiers);
				stream.Write (_Directory);
			}
			
			/// <summary>
			/// Maps each XML element name to a case number for the switch in Load; it is static, so
			/// all instances share it and it is built once.
			/// </summary>
			static Dictionary<string,int> __XmlDic;

			public void Load (XmlElement e, XmlLoadStream stream)
			{
				for (XmlElement child = e.FirstChild; child != null; child = e.GetNextSibling (child)) {
					// Built lazily when the first child is encountered, so an element with no
					// children never creates it. Capacity 20 matches the twenty names added.
					if (__XmlDic == null) {
						__XmlDic = new Dictionary<string, int> (20);
						__XmlDic.Add ("Name", 0);
						__XmlDic.Add ("Id", 1);
						__XmlDic.Add ("Enable", 2);
						__XmlDic.Add ("Language", 3);
						__XmlDic.Add ("Markets", 4);
						__XmlDic.Add ("AppId", 5);
						__XmlDic.Add ("AppIds", 6);
						__XmlDic.Add ("ShowCount", 7);
						__XmlDic.Add ("VideoFileName", 8);
						__XmlDic.Add ("VideoUrl", 9);
						__XmlDic.Add ("Duration", 10);
						__XmlDic.Add ("SuccessCount", 11);
						__XmlDic.Add ("Link", 12);
						__XmlDic.Add ("LinkType", 13);
						__XmlDic.Add ("ImageFileName", 14);
						__XmlDic.Add ("ImageUrl", 15);
						__XmlDic.Add ("LastViewTime", 16);
						__XmlDic.Add ("DayInterval", 17);
						__XmlDic.Add ("Identifiers", 18);
						__XmlDic.Add ("Directory", 19);
					}
					
					int switchNumber;
					// Example: a child named Duration looks up 10, and case 10 reads a float into
					// _Duration. Names missing from the map skip the switch and are ignored.
					if (__XmlDic.TryGetValue (child.Name, out switchNumber))
						switch (switchNumber) {
						case 0:
							this._Name = stream.ReadString (child);
							break;
						case 1:
							this._Id = stream.ReadInt (child);
							break;
						case 2:
							this._Enable = stream.ReadBoolean (child);
							break;
						case 3:
							this._Language = (Skill.Framework.Localization.Language)stream.ReadInt (child);
							break;
						case 4:
							this._Markets = Array.ConvertAll (stream.ReadIntArray (child), delegate(int value) {
								return (MarketType)value;
							});
							break;
						case 5:
							this._AppId = stream.ReadString (child);
							break;
						case 6:
							this._AppIds = stream.ReadStringArray (child);
							break;
						case 7:
							this._ShowCount = stream.ReadInt (child);
							break;
						case 8:
							this._VideoFileName = stream.ReadString (child);
							break;
						case 9:
							this._VideoUrl = stream.ReadString (child);
							break;
						case 10:
							this._Duration = stream.ReadFloat (child);
							break;
						case 11:
							this._SuccessCount = stream.ReadInt (child);
							break;
						case 12:
							this._Link = stream.ReadString (child);
							break;
						case 13:
							this._LinkType = (LinkType)stream.ReadInt (child);
							break;
						case 14:
							this._ImageFileName = stream.ReadString (child);
							break;
						case 15:
							this._ImageUrl = stream.ReadString (child);
							break;
						case 16:
							// A new DateTime from the factory is filled from the child element and
							// replaces the held instance.
							this._LastViewTime = stream.ReadSavable<Skill.Framework.IO.DateTime> (child, delegate() {
								return Skill.Framework.IO.DateTime.CreateDateTime ();
							});
							break;
						case 17:
							this._DayInterval = stream.ReadInt (child);
							break;
						case 18:
							this._Identifiers = stream.ReadStringArray (child);
							break;
						case 19:
							this._Directory = stream.ReadString (child);
							break;
						}
				}
				// Resets this entry's flag and LastViewTime's flag after the direct field writes
				// above.
				this.SetAsClean ();
			}
			
			/// <summary>
			/// Must read in the exact order Save(BinarySaveStream) wrote; a single mismatch shifts
			/// every field after it.
			/// </summary>
			public void Load (BinaryLoadStream stream)
			{
				this._Name = stream.ReadString ();
				this._Id = stream.ReadInt ();
				this._Enable = stream.ReadBoolean ();
				this._Language = (Skill.Framework.Localization.Language)stream.ReadInt ();
				this._Markets = Array.ConvertAll (stream.ReadIntArray (), delegate(int value) {
					return (MarketType)value;
				});
				this._AppId = stream.ReadString ();
				this._AppIds = stream.ReadStringArray();
				this._ShowCount = stream.ReadInt ();
				this._VideoFileName = stream.ReadString ();
				this._VideoUrl = stream.ReadString ();
				this._Duration = stream.ReadFloat ();
				this._SuccessCount = stream.ReadInt ();
				this._Link = stream.ReadString ();
				this._LinkType = (LinkType)stream.ReadInt ();
				this._ImageFileName = stream.ReadString ();
				this._ImageUrl = stream.ReadString ();
				this._LastViewTime = stream.ReadSavable<Skill.Framework.IO.DateTime> (delegate() {
					return Skill.Framework.IO.DateTime.CreateDateTime ();
				});
				this._DayInterval = stream.ReadInt ();
				this._Identifiers = stream.ReadStringArray ();
				this._Directory = stream.ReadString ();
				this.SetAsClean ();
			}
		}
		
		
	}

}
