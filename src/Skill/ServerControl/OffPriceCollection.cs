/*
 * Holds a tree of saveable records: the collection holds Game entries, each Game holds OffPrice
 * entries, and each OffPrice holds Package entries, a start and end DateTime, and OffDescription
 * entries. Each type writes itself to, and reads itself from, either an XML element or a binary
 * stream through the Skill.Framework.IO save and load streams. Setters raise a local dirty flag,
 * and the IsDirty getters of types with children also ask those children, so the root reports a
 * change anywhere below it. Each Load replaces fields and then calls SetAsClean, which clears the
 * flags down the tree. In binary form, every Load must read fields in the same order that the
 * matching Save writes them.
 */
using System;
using Skill.Framework;
using Skill.Framework.IO;
using DateTime = Skill.Framework.IO.DateTime;

namespace Skill.ServerControl
{
	[Serializable]
	public class OffPriceCollection : ISavable, IStreamable
	{
		public OffPriceCollection()
		{
		}

		bool _IsDirty;
		OffPriceCollection.Game[] _Games;

		/// <summary>
		/// True if this object's own flag is set or any non-null Game reports dirty, and that check
		/// recurses through each Game's own IsDirty; null slots in the array are skipped.
		/// </summary>
		public bool IsDirty
		{
			get
			{
				if (_IsDirty)
					return _IsDirty;
				if (_Games != null)
				{
					for (int i = 0; i < _Games.Length; i++)
					{
						if (_Games[i] != null && _Games[i].IsDirty)
							return true;
					}
				}
				return _IsDirty;
			}
		}

		public OffPriceCollection.Game[] Games
		{
			get { return _Games; }
			// The comparison is by reference, so assigning the same array instance again after
			// editing its slots does not raise the flag; only a different array, or null, does.
			set
			{
				if (_Games != value)
				{
					_Games = value;
					_IsDirty = true;
				}
			}
		}

		/// <summary>
		/// Clears this flag and calls SetAsClean on every non-null Game, which in turn cleans its
		/// OffPrice entries and everything under them.
		/// </summary>
		public void SetAsClean()
		{
			_IsDirty = false;
			if (_Games != null)
			{
				for (int i = 0; i < _Games.Length; i++)
				{
					if (_Games[i] != null)
					{
						_Games[i].SetAsClean();
					}
				}
			}
		}

		/// <summary>
		/// Used as the creation delegate when a loader needs a fresh, empty instance.
		/// </summary>
		public static OffPriceCollection CreateOffPriceCollection()
		{
			return new OffPriceCollection();
		}

		#region ISavable Members

		public void Save(XmlElement e, XmlSaveStream stream)
		{
			// The whole Game array goes under one child element tagged "GS"; Load looks for the
			// same tag, so both must change together.
			XmlElement n__Games = stream.Create<OffPriceCollection.Game>("GS", _Games);
			e.AppendChild(n__Games);
		}

		public void Save(BinarySaveStream stream)
		{
			stream.Write(_Games);
		}

		/// <summary>
		/// Walks every child element and ignores unknown names, so extra elements are harmless; if
		/// no "GS" child exists, _Games keeps whatever value it had before the call.
		/// </summary>
		public void Load(XmlElement e, XmlLoadStream stream)
		{
			XmlElement n = e.FirstChild;
			while (n != null)
			{
				switch (n.Name)
				{
					case "GS":
						_Games = stream.ReadSavableArray<OffPriceCollection.Game>(n, OffPriceCollection.Game.CreateGame);
						break;
				}
				n = e.GetNextSibling(n);
			}
			// Freshly loaded data matches what is stored, so the flags are cleared; without this,
			// IsDirty could report true straight after a load.
			SetAsClean();
		}

		public void Load(BinaryLoadStream stream)
		{
			// Reads back the array written by the binary Save, creating each element with
			// CreateGame before it loads its own fields.
			_Games = stream.ReadSavableArray<OffPriceCollection.Game>(OffPriceCollection.Game.CreateGame);
			SetAsClean();
		}

		#endregion

		#region classes
		/// <summary>
		/// A named group of OffPrice entries; its dirty state counts its own flag plus any dirty
		/// OffPrice.
		/// </summary>
		[Serializable]
		public class Game : ISavable, IStreamable
		{
			public Game()
			{
			}

			bool _IsDirty;
			string _Name;
			OffPriceCollection.OffPrice[] _Offs;

			public bool IsDirty
			{
				get
				{
					if (_IsDirty)
						return _IsDirty;
					if (_Offs != null)
					{
						for (int i = 0; i < _Offs.Length; i++)
						{
							if (_Offs[i] != null && _Offs[i].IsDirty)
								return true;
						}
					}
					return _IsDirty;
				}
			}

			public string Name
			{
				get { return _Name; }
				set
				{
					if (_Name != value)
					{
						_Name = value;
						_IsDirty = true;
					}
				}
			}

			public OffPriceCollection.OffPrice[] Offs
			{
				get { return _Offs; }
				set
				{
					if (_Offs != value)
					{
						_Offs = value;
						_IsDirty = true;
					}
				}
			}

			public void SetAsClean()
			{
				_IsDirty = false;
				if (_Offs != null)
				{
					for (int i = 0; i < _Offs.Length; i++)
					{
						if (_Offs[i] != null)
						{
							_Offs[i].SetAsClean();
						}
					}
				}
			}

			public static OffPriceCollection.Game CreateGame()
			{
				return new OffPriceCollection.Game();
			}

			#region ISavable Members

			public void Save(XmlElement e, XmlSaveStream stream)
			{
				// Tags "NM" and "OS" must match the cases in the XML Load below.
				XmlElement n__Name = stream.Create("NM", _Name);
				e.AppendChild(n__Name);
				XmlElement n__Offs = stream.Create<OffPriceCollection.OffPrice>("OS", _Offs);
				e.AppendChild(n__Offs);
			}

			public void Save(BinarySaveStream stream)
			{
				// Binary order is name, then the OffPrice array; the binary Load reads them in
				// that same order.
				stream.Write(_Name);
				stream.Write(_Offs);
			}

			/// <summary>
			/// Missing tags leave the matching field unchanged, and the same tag appearing twice
			/// means the later element wins.
			/// </summary>
			public void Load(XmlElement e, XmlLoadStream stream)
			{
				XmlElement n = e.FirstChild;
				while (n != null)
				{
					switch (n.Name)
					{
						case "NM":
							_Name = stream.ReadString(n);
							break;
						case "OS":
							_Offs = stream.ReadSavableArray<OffPriceCollection.OffPrice>(n, OffPriceCollection.OffPrice.CreateOffPrice);
							break;
					}
					n = e.GetNextSibling(n);
				}
				SetAsClean();
			}

			public void Load(BinaryLoadStream stream)
			{
				_Name = stream.ReadString();
				_Offs = stream.ReadSavableArray<OffPriceCollection.OffPrice>(OffPriceCollection.OffPrice.CreateOffPrice);
				SetAsClean();
			}

			#endregion
		}

		/// <summary>
		/// A leaf record of a name with two integers; no range is enforced on Price or Percent, and
		/// it has no children, so IsDirty is just its own flag.
		/// </summary>
		[Serializable]
		public class Package : ISavable, IStreamable
		{
			public Package()
			{
			}

			bool _IsDirty;
			string _Name;

			public bool IsDirty
			{
				get { return _IsDirty; }
			}

			public string Name
			{
				get { return _Name; }
				set
				{
					if (_Name != value)
					{
						_Name = value;
						_IsDirty = true;
					}
				}
			}
			int _Price;

			public int Price
			{
				get { return _Price; }
				set
				{
					if (_Price != value)
					{
						_Price = value;
						_IsDirty = true;
					}
				}
			}
			int _Percent;

			public int Percent
			{
				get { return _Percent; }
				set
				{
					if (_Percent != value)
					{
						_Percent = value;
						_IsDirty = true;
					}
				}
			}
			public void SetAsClean()
			{
				_IsDirty = false;
			}


			public static OffPriceCollection.Package CreatePackage()
			{
				return new OffPriceCollection.Package();
			}

			#region ISavable Members

			/// <summary>
			/// Tags are "N", "PR" and "PE"; the XML Load switches on exactly these strings.
			/// </summary>
			public void Save(XmlElement e, XmlSaveStream stream)
			{
				XmlElement n__Name = stream.Create("N", _Name);
				e.AppendChild(n__Name);
				XmlElement n__Price = stream.Create("PR", _Price);
				e.AppendChild(n__Price);
				XmlElement n__Percent = stream.Create("PE", _Percent);
				e.AppendChild(n__Percent);
			}

			/// <summary>
			/// Order name, Price, Percent must match the three reads in the binary Load.
			/// </summary>
			public void Save(BinarySaveStream stream)
			{
				stream.Write(_Name);
				stream.Write(_Price);
				stream.Write(_Percent);
			}

			public void Load(XmlElement e, XmlLoadStream stream)
			{
				XmlElement n = e.FirstChild;
				while (n != null)
				{
					switch (n.Name)
					{
						case "N":
							_Name = stream.ReadString(n);
							break;
						case "PR":
							_Price = stream.ReadInt(n);
							break;
						case "PE":
							_Percent = stream.ReadInt(n);
							break;
					}
					n = e.GetNextSibling(n);
				}
				SetAsClean();
			}

			public void Load(BinaryLoadStream stream)
			{
				_Name = stream.ReadString();
				_Price = stream.ReadInt();
				_Percent = stream.ReadInt();
				SetAsClean();
			}
			#endregion
		}

		[Serializable]
		public class OffPrice : ISavable, IStreamable
		{
			public OffPrice()
			{
			}
			bool _IsDirty;
			string _Name;

			/// <summary>
			/// Checks, in turn, its own flag, each non-null Package, the Start and End values, and
			/// each non-null OffDescription, returning true at the first dirty one found.
			/// </summary>
			public bool IsDirty
			{
				get
				{
					if (_IsDirty)
						return _IsDirty;
					if (_Packages != null)
					{
						for (int i = 0; i < _Packages.Length; i++)
						{
							if (_Packages[i] != null && _Packages[i].IsDirty)
								return true;
						}
					}
					if (_Start.IsDirty)
						return true;
					if (_End.IsDirty)
						return true;
					if (_Descriptions != null)
					{
						for (int i = 0; i < _Descriptions.Length; i++)
						{
							if (_Descriptions[i] != null && _Descriptions[i].IsDirty)
								return true;
						}
					}
					return _IsDirty;
				}
			}

			public string Name
			{
				get { return _Name; }
				set
				{
					if (_Name != value)
					{
						_Name = value;
						_IsDirty = true;
					}
				}
			}
			OffPriceCollection.Package[] _Packages;

			public OffPriceCollection.Package[] Packages
			{
				get { return _Packages; }
				set
				{
					if (_Packages != value)
					{
						_Packages = value;
						_IsDirty = true;
					}
				}
			}
			DateTime _Start;

			/// <summary>
			/// Unlike the array and string setters, this setter marks dirty on every assignment,
			/// even when the new value equals the old one.
			/// </summary>
			public DateTime Start
			{
				get { return _Start; }
				set
				{
					_Start = value;
					_IsDirty = true;
				}
			}
			DateTime _End;

			public DateTime End
			{
				get { return _End; }
				set
				{
					_End = value;
					_IsDirty = true;
				}
			}
			OffPriceCollection.OffDescription[] _Descriptions;

			public OffPriceCollection.OffDescription[] Descriptions
			{
				get { return _Descriptions; }
				set
				{
					if (_Descriptions != value)
					{
						_Descriptions = value;
						_IsDirty = true;
					}
				}
			}
			public void SetAsClean()
			{
				_IsDirty = false;
				if (_Packages != null)
				{
					for (int i = 0; i < _Packages.Length; i++)
					{
						if (_Packages[i] != null)
						{
							_Packages[i].SetAsClean();
						}
					}
				}
				// Start and End carry their own dirty flags, so they must be cleaned here too, or
				// IsDirty would stay true after a load.
				this._Start.SetAsClean();
				this._End.SetAsClean();
				if (_Descriptions != null)
				{
					for (int i = 0; i < _Descriptions.Length; i++)
					{
						if (_Descriptions[i] != null)
						{
							_Descriptions[i].SetAsClean();
						}
					}
				}
			}


			public static OffPriceCollection.OffPrice CreateOffPrice()
			{
				return new OffPriceCollection.OffPrice();
			}

			#region ISavable Members

			/// <summary>
			/// Two tags are full words ("Name", "Descriptions") while the others are short codes;
			/// the XML Load below uses the same strings.
			/// </summary>
			public void Save(XmlElement e, XmlSaveStream stream)
			{
				XmlElement n__Name = stream.Create("Name", _Name);
				e.AppendChild(n__Name);
				XmlElement n__Packages = stream.Create<OffPriceCollection.Package>("PKS", _Packages);
				e.AppendChild(n__Packages);
				XmlElement n__Start = stream.Create<DateTime>("S", _Start);
				e.AppendChild(n__Start);
				XmlElement n__End = stream.Create<DateTime>("E", _End);
				e.AppendChild(n__End);
				XmlElement n__Descriptions = stream.Create<OffPriceCollection.OffDescription>("Descriptions", _Descriptions);
				e.AppendChild(n__Descriptions);
			}

			/// <summary>
			/// Binary order: name, packages, start, end, descriptions; the binary Load reads in
			/// that exact order.
			/// </summary>
			public void Save(BinarySaveStream stream)
			{
				stream.Write(_Name);
				stream.Write(_Packages);
				stream.Write(_Start);
				stream.Write(_End);
				stream.Write(_Descriptions);
			}

			public void Load(XmlElement e, XmlLoadStream stream)
			{
				XmlElement n = e.FirstChild;
				while (n != null)
				{
					switch (n.Name)
					{
						case "Name":
							_Name = stream.ReadString(n);
							break;
						case "PKS":
							_Packages = stream.ReadSavableArray<OffPriceCollection.Package>(n, OffPriceCollection.Package.CreatePackage);
							break;
						case "S":
							// Each date is created with CreateDateTime and then loaded from its
							// own child element.
							_Start = stream.ReadSavable<DateTime>(n, DateTime.CreateDateTime);
							break;
						case "E":
							_End = stream.ReadSavable<DateTime>(n, DateTime.CreateDateTime);
							break;
						case "Descriptions":
							_Descriptions = stream.ReadSavableArray<OffPriceCollection.OffDescription>(n, OffPriceCollection.OffDescription.CreateOffDescription);
							break;
					}
					n = e.GetNextSibling(n);
				}
				SetAsClean();
			}

			public void Load(BinaryLoadStream stream)
			{
				_Name = stream.ReadString();
				_Packages = stream.ReadSavableArray<OffPriceCollection.Package>(OffPriceCollection.Package.CreatePackage);
				_Start = stream.ReadSavable<DateTime>(DateTime.CreateDateTime);
				_End = stream.ReadSavable<DateTime>(DateTime.CreateDateTime);
				_Descriptions = stream.ReadSavableArray<OffPriceCollection.OffDescription>(OffPriceCollection.OffDescription.CreateOffDescription);
				SetAsClean();
			}

			#endregion
		}

		[Serializable]
		public class OffDescription : ISavable, IStreamable
		{
			public OffDescription()
			{
			}

			bool _IsDirty;
			/// <summary>
			/// Stored and saved as the enum's integer value.
			/// </summary>
			Localization.Language _Language;

			public bool IsDirty
			{
				get { return _IsDirty; }
			}

			[ExposeProperty(1, "Language", "")]
			public Localization.Language Language
			{
				get { return _Language; }
				// Sets the flag on every assignment, without comparing against the current value.
				set
				{
					(_Language) = value;
					_IsDirty = true;
				}
			}
			string _Description;

			[ExposeProperty(2, "Description", "", RightToLeft = true, TextArea = true, TextAreaHeight = 200f, PasteEnable = true)]
			public string Description
			{
				get { return _Description; }
				set
				{
					if (_Description != value)
					{
						_Description = value;
						_IsDirty = true;
					}
				}
			}
			public void SetAsClean()
			{
				_IsDirty = false;
			}


			public static OffPriceCollection.OffDescription CreateOffDescription()
			{
				return new OffPriceCollection.OffDescription();
			}

			#region ISavable Members

			public void Save(XmlElement e, XmlSaveStream stream)
			{
				// Saving the integer value means that renumbering the Localization.Language enum
				// would change the meaning of data already saved.
				XmlElement n__Language = stream.Create("Language", (int)_Language);
				e.AppendChild(n__Language);
				XmlElement n__Description = stream.Create("Description", _Description);
				e.AppendChild(n__Description);
			}

			public void Save(BinarySaveStream stream)
			{
				stream.Write((int)_Language);
				stream.Write(_Description);
			}

			public void Load(XmlElement e, XmlLoadStream stream)
			{
				XmlElement n = e.FirstChild;
				while (n != null)
				{
					switch (n.Name)
					{
						case "Language":
							// The cast accepts any integer, so a stored number with no matching
							// Language member loads without error as an unnamed enum value.
							_Language = (Localization.Language)stream.ReadInt(n);
							break;
						case "Description":
							_Description = stream.ReadString(n);
							break;
					}
					n = e.GetNextSibling(n);
				}
				SetAsClean();
			}

			/// <summary>
			/// Reads the language integer and then the description, the same order the binary Save
			/// writes them.
			/// </summary>
			public void Load(BinaryLoadStream stream)
			{
				_Language = (Localization.Language)stream.ReadInt();
				_Description = stream.ReadString();
				SetAsClean();
			}
			#endregion
		}
		#endregion
	}
}
