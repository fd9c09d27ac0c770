/*
 * Defines the nested records of the price tree: a Game holds OffPrice and BuyPackage entries, and
 * an OffPrice holds OffPackage entries, a start and end DateTime, and OffDescription entries.
 * Every record follows one pattern: private fields behind properties whose setters raise a dirty
 * flag, an IsDirty getter that also asks any non-null children, and a SetAsClean that clears the
 * flag recursively. Each record also has a static factory used as the creation delegate when
 * loading, and matching XML and binary Save/Load pairs. XML loading matches child elements by tag,
 * so order is free and unknown tags are ignored. Binary loading reads fields strictly in the order
 * Save writes them, and every Load finishes with SetAsClean.
 */
using System;
using Skill.Framework.IO;
using Skill.Framework;
using static Skill.Framework.Localization;

namespace Skill.ServerControl
{
	public partial class PriceCollection : Skill.Framework.IO.ISavable, Skill.Framework.IO.IStreamable
	{
		#region Offer

		/// <summary>
		/// An offer record with a name, a start and end time, discount packages and per-language
		/// descriptions; its dirty state combines its own flag with the state of all four child
		/// members.
		/// </summary>
		[Serializable()]
		public class OffPrice : Skill.Framework.IO.ISavable, Skill.Framework.IO.IStreamable
		{
			#region Members
			
			private bool							_IsDirty;
		
			private string							_Name;
			
			private PriceCollection.OffPackage[]	_Packages;
			
			private Skill.Framework.IO.DateTime		_Start;
			
			private Skill.Framework.IO.DateTime		_End;
			
			private PriceCollection.OffDescription[] _Descriptions;
			
			#endregion

			public OffPrice( ){}


			#region Is Dirty
	
			public bool IsDirty
			{
				get
				{ 
					if( _IsDirty)
						return _IsDirty ;

					if( _Packages != null )
					{
						for( int i = 0; i < _Packages.Length ; i++ )
						{
							if( _Packages[i] != null && _Packages[i].IsDirty  )
								return true;
						}
					}
					// The two DateTime members keep their own dirty state, so a change made
					// through them is reported even though the Start and End setters below were
					// never called.
					if( _Start.IsDirty  )
						return true;
					if( _End.IsDirty  )
						return true;
					if( _Descriptions != null )
					{
						for( int i = 0; i < _Descriptions.Length ; i++ )
						{
							if( _Descriptions[i] != null && _Descriptions[i].IsDirty  )
								return true;
						}
					}
					return _IsDirty;
				}
			} 
	
			#endregion
	
			#region Properties
			
			public string Name
			{
				get
				{
					return _Name;
				} 
				set
				{
					// String != compares text, so setting an equal string does not mark the offer
					// dirty, while changing null to an empty string does.
					if( _Name != value )
					{
						_Name = value;
						_IsDirty = true ;
					}
				}
			}
			
			public PriceCollection.OffPackage[] Packages
			{
				get
				{
					return _Packages;
				} 
				set
				{
					// Reference comparison: re-assigning the same array instance leaves the flag
					// unchanged, while edits to elements show up through their own IsDirty.
					if( _Packages != value )
					{
						_Packages = value;
						_IsDirty = true ;
					}
				}
			}
			
			public Skill.Framework.IO.DateTime Start
			{
				get
				{
					return _Start;
				} 
				set
				{
					// Unlike the other setters there is no equality test, so any assignment, even
					// of the same value, marks the offer dirty.
					_Start = value;
					_IsDirty = true ;
				}
			}
			
			public Skill.Framework.IO.DateTime End
			{
				get
				{
					return _End;
				} 
				set
				{
					_End = value;
					_IsDirty = true ;
				}
			}
			
			public PriceCollection.OffDescription[] Descriptions
			{
				get
				{
					return _Descriptions;
				} 
				set
				{
					if( _Descriptions != value )
					{
						_Descriptions = value;
						_IsDirty = true ;
					}
				}
			}

			#endregion
			
			#region Set Is Dirty
	        
	        public void SetAsClean()
			{
				_IsDirty = false;
				if( _Packages != null )
				{
					for( int i = 0; i < _Packages.Length ; i++ )
					{
						if( _Packages[i] != null  )
							_Packages[i].SetAsClean();	
					}
				}
				// Clears the dirty state held inside the DateTime members too; otherwise IsDirty
				// would keep reporting true right after cleaning.
				_Start.SetAsClean();
				_End.SetAsClean();
				if( _Descriptions != null )
				{
					for( int i = 0; i < _Descriptions.Length ; i++ )
					{
						if( _Descriptions[i] != null  )
							_Descriptions[i].SetAsClean();	
					}
				}
			}

			#endregion
	
			#region Factory
	
			/// <summary>
			/// Parameterless factory passed as the creation delegate when an OffPrice array is
			/// loaded inside Game.
			/// </summary>
			public static PriceCollection.OffPrice CreateOffPrice()
			{
				return new PriceCollection.OffPrice();
			}
			
			#endregion
			
			#region Save To XML
	
			/// <summary>
			/// Writes five children under the tags Name, PKS, S, E and Descriptions; Load below
			/// recognises exactly these tags, so renaming one here without changing it there loses
			/// that field on reload.
			/// </summary>
			public void Save(  XmlElement e , Skill.Framework.IO.XmlSaveStream stream )
			{
				XmlElement XName = stream.Create("Name", _Name ); 
				e.AppendChild( XName);
				
				XmlElement XPackages = stream.Create<PriceCollection.OffPackage>("PKS", _Packages);
				e.AppendChild( XPackages ); 
				
				XmlElement XStart = stream.Create<Skill.Framework.IO.DateTime>("S", _Start);
				e.AppendChild( XStart ); 
			
				XmlElement XEnd = stream.Create<Skill.Framework.IO.DateTime>("E", _End);
				e.AppendChild( XEnd ); 
				
				XmlElement XDescriptions = stream.Create<PriceCollection.OffDescription>("Descriptions", _Descriptions);
				e.AppendChild( XDescriptions ); 
			}
			
			#endregion
	
			#region Save To Binary
	
			/// <summary>
			/// The binary form has no tags, so the write order here is the format: name, packages,
			/// start, end, descriptions; Load must read in the same order.
			/// </summary>
			public void Save( BinarySaveStream stream )
			{
				stream.Write( _Name );
				stream.Write<PriceCollection.OffPackage>( _Packages );
				stream.Write<Skill.Framework.IO.DateTime>( _Start );
				stream.Write<Skill.Framework.IO.DateTime>( _End );
				stream.Write<PriceCollection.OffDescription>( _Descriptions );
			}
			
			#endregion
	
			#region Load From XML
	
			public void Load( XmlElement e , XmlLoadStream stream )
			{
				XmlElement c = e.FirstChild;
				while( c != null )
				{
					// A field whose tag is absent keeps the value it had before Load, since only a
					// matching case assigns it.
					switch( c.Name )
					{
						case "Name" : _Name = stream.ReadString( c ); break;
						case "PKS" :	_Packages = stream.ReadSavableArray<PriceCollection.OffPackage> ( c, delegate () { return PriceCollection.OffPackage.CreateOffPackage(); } ); break;
						case "S" : _Start = stream.ReadSavable<Skill.Framework.IO.DateTime> ( c, delegate () { return Skill.Framework.IO.DateTime.CreateDateTime(); } ); break;
						case "E" : _End = stream.ReadSavable<Skill.Framework.IO.DateTime> ( c, delegate () { return Skill.Framework.IO.DateTime.CreateDateTime(); } ); break;
						case "Descriptions" :	_Descriptions = stream.ReadSavableArray<PriceCollection.OffDescription> ( c, delegate () { return PriceCollection.OffDescription.CreateOffDescription(); } ); break;
					}
					c = e.GetNextSibling( c );
				}
				// Runs after all children are assigned so the loaded subtree, including the
				// DateTime members, starts clean.
				SetAsClean();
			}
	
			#endregion
	
			#region Load From Binary
	
			public void Load( BinaryLoadStream stream )
			{
				 _Name = stream.ReadString();
				 _Packages = stream.ReadSavableArray<PriceCollection.OffPackage> ( delegate () { return PriceCollection.OffPackage.CreateOffPackage(); }  );
				 _Start = stream.ReadSavable<Skill.Framework.IO.DateTime> ( delegate () { return Skill.Framework.IO.DateTime.CreateDateTime(); }  );
				 _End = stream.ReadSavable<Skill.Framework.IO.DateTime> ( delegate () { return Skill.Framework.IO.DateTime.CreateDateTime(); }  );
				 _Descriptions = stream.ReadSavableArray<PriceCollection.OffDescription> ( delegate () { return PriceCollection.OffDescription.CreateOffDescription(); }  );
				
				SetAsClean();
			}
			#endregion
	
		}
		#endregion

		#region OffPackage

		/// <summary>
		/// A leaf record for a discount package with a name, a price and a percent, all plain
		/// values, so IsDirty is just its own flag.
		/// </summary>
		[Serializable()]
		public class OffPackage : Skill.Framework.IO.ISavable, Skill.Framework.IO.IStreamable
		{
			#region Members
			
			private bool							_IsDirty;
		
			private string							_Name;
			
			private int								_Price;
			
			private int								_Percent;
			
			#endregion

			public OffPackage( ){}


			#region Is Dirty
	
			public bool IsDirty
			{
				get
				{ 
					return _IsDirty ;
				}
			} 
	
			#endregion
	
			#region Properties
			
			public string Name
			{
				get
				{
					return _Name;
				} 
				set
				{
					if( _Name != value )
					{
						_Name = value;
						_IsDirty = true ;
					}
				}
			}
			
			public int Price
			{
				get
				{
					return _Price;
				} 
				set
				{
					// Integer equality check: writing the current value again does not mark the
					// package dirty. For example, Price 100 set to 100 leaves IsDirty false, while
					// setting it to 90 makes it true.
					if( _Price != value )
					{
						_Price = value;
						_IsDirty = true ;
					}
				}
			}
			
			public int Percent
			{
				get
				{
					return _Percent;
				} 
				set
				{
					if( _Percent != value )
					{
						_Percent = value;
						_IsDirty = true ;
					}
				}
			}

			#endregion
			
			#region Set As Clean
	        
	        public void SetAsClean()
			{
				_IsDirty = false;
			}

			#endregion
	
			#region Factory
	
			public static PriceCollection.OffPackage CreateOffPackage()
			{
				return new PriceCollection.OffPackage();
			}
			
			#endregion
			
			#region Save To XML
	
			/// <summary>
			/// Uses the short tags N, PR and PE, which differ from the tags other records use for
			/// similar fields; each record's Load only knows its own tags.
			/// </summary>
			public void Save(  XmlElement e , Skill.Framework.IO.XmlSaveStream stream )
			{
				XmlElement XName = stream.Create("N", _Name ); 
				e.AppendChild( XName);
				
				XmlElement XPrice = stream.Create("PR", _Price ); 
				e.AppendChild( XPrice);
				
				XmlElement XPercent = stream.Create("PE", _Percent ); 
				e.AppendChild( XPercent);
			}
			
			#endregion
	
			#region Save To Binary
	
			/// <summary>
			/// The order name, price, percent must match the binary Load below.
			/// </summary>
			public void Save( BinarySaveStream stream )
			{
				stream.Write( _Name );
				stream.Write( _Price );
				stream.Write( _Percent );
			}
			
			#endregion
	
			#region Load From XML
	
			public void Load( XmlElement e , XmlLoadStream stream )
			{
				XmlElement c = e.FirstChild;
				while( c != null )
				{
					switch( c.Name )
					{
						case "N" : _Name = stream.ReadString( c ); break;
						case "PR" : _Price = stream.ReadInt( c ); break;
						case "PE" : _Percent = stream.ReadInt( c ); break;
					}
					c = e.GetNextSibling( c );
				}
				SetAsClean();
			}
	
			#endregion
	
			#region Load From Binary
	
			public void Load( BinaryLoadStream stream )
			{
				 _Name = stream.ReadString();
				 _Price = stream.ReadInt();
				 _Percent = stream.ReadInt();
				
				SetAsClean();
			}
			#endregion
	
		}
		#endregion

		#region Game

		/// <summary>
		/// One game entry with a name, an id, offer records and purchase packages; it is the
		/// element type of the root collection's array and reports dirty when its own flag or any
		/// non-null offer or package is dirty.
		/// </summary>
		[Serializable()]
		public class Game : Skill.Framework.IO.ISavable, Skill.Framework.IO.IStreamable
		{
			#region Members
			
			private bool							_IsDirty;
		
			private string							_Name;
			
			private string							_Id;
			
			private PriceCollection.OffPrice[]		_Offs;
			
			private PriceCollection.BuyPackage[]	_Packages;
			
			#endregion

			public Game( ){}


			#region Is Dirty
	
			public bool IsDirty
			{
				get
				{ 
					// Returns early on its own flag, then scans offers before packages; the first
					// dirty child found ends the search.
					if( _IsDirty)
						return _IsDirty ;

					if( _Offs != null )
					{
						for( int i = 0; i < _Offs.Length ; i++ )
						{
							if( _Offs[i] != null && _Offs[i].IsDirty  )
								return true;
						}
					}
					if( _Packages != null )
					{
						for( int i = 0; i < _Packages.Length ; i++ )
						{
							if( _Packages[i] != null && _Packages[i].IsDirty  )
								return true;
						}
					}
					return _IsDirty;
				}
			} 
	
			#endregion
	
			#region Properties
			
			public string Name
			{
				get
				{
					return _Name;
				} 
				set
				{
					if( _Name != value )
					{
						_Name = value;
						_IsDirty = true ;
					}
				}
			}
			
			public string Id
			{
				get
				{
					return _Id;
				} 
				set
				{
					if( _Id != value )
					{
						_Id = value;
						_IsDirty = true ;
					}
				}
			}
			
			public PriceCollection.OffPrice[] Offs
			{
				get
				{
					return _Offs;
				} 
				set
				{
					if( _Offs != value )
					{
						_Offs = value;
						_IsDirty = true ;
					}
				}
			}
			
			public PriceCollection.BuyPackage[] Packages
			{
				get
				{
					return _Packages;
				} 
				set
				{
					if( _Packages != value )
					{
						_Packages = value;
						_IsDirty = true ;
					}
				}
			}

			#endregion
			
			#region Set Is Dirty
	        
	        /// <summary>
	        /// Cleans itself and then each non-null offer and package, which in turn clean their
	        /// own children, so one call clears the whole subtree.
	        /// </summary>
	        public void SetAsClean()
			{
				_IsDirty = false;
				if( _Offs != null )
				{
					for( int i = 0; i < _Offs.Length ; i++ )
					{
						if( _Offs[i] != null  )
							_Offs[i].SetAsClean();	
					}
				}
				if( _Packages != null )
				{
					for( int i = 0; i < _Packages.Length ; i++ )
					{
						if( _Packages[i] != null  )
							_Packages[i].SetAsClean();	
					}
				}
			}

			#endregion
	
			#region Factory
	
			public static PriceCollection.Game CreateGame()
			{
				return new PriceCollection.Game();
			}
			
			#endregion
			
			#region Save To XML
	
			/// <summary>
			/// Writes name and id as values and the two arrays under OS and PS; Load maps the same
			/// four tags back.
			/// </summary>
			public void Save(  XmlElement e , Skill.Framework.IO.XmlSaveStream stream )
			{
				XmlElement XName = stream.Create("NM", _Name ); 
				e.AppendChild( XName);
				
				XmlElement XId = stream.Create("ID", _Id ); 
				e.AppendChild( XId);
				
				XmlElement XOffs = stream.Create<PriceCollection.OffPrice>("OS", _Offs);
				e.AppendChild( XOffs ); 
				
				XmlElement XPackages = stream.Create<PriceCollection.BuyPackage>("PS", _Packages);
				e.AppendChild( XPackages ); 
			}
			
			#endregion
	
			#region Save To Binary
	
			public void Save( BinarySaveStream stream )
			{
				stream.Write( _Name );
				stream.Write( _Id );
				stream.Write<PriceCollection.OffPrice>( _Offs );
				stream.Write<PriceCollection.BuyPackage>( _Packages );
			}
			
			#endregion
	
			#region Load From XML
	
			public void Load( XmlElement e , XmlLoadStream stream )
			{
				XmlElement c = e.FirstChild;
				while( c != null )
				{
					switch( c.Name )
					{
						case "NM" : _Name = stream.ReadString( c ); break;
						case "ID" : _Id = stream.ReadString( c ); break;
						// The factory delegate supplies new OffPrice instances to ReadSavableArray
						// for this array.
						case "OS" :	_Offs = stream.ReadSavableArray<PriceCollection.OffPrice> ( c, delegate () { return PriceCollection.OffPrice.CreateOffPrice(); } ); break;
						case "PS" :	_Packages = stream.ReadSavableArray<PriceCollection.BuyPackage> ( c, delegate () { return PriceCollection.BuyPackage.CreateBuyPackage(); } ); break;
					}
					c = e.GetNextSibling( c );
				}
				SetAsClean();
			}
	
			#endregion
	
			#region Load From Binary
	
			/// <summary>
			/// Reads name, id, offers, packages in exactly the order Save(BinarySaveStream) writes
			/// them; adding a field means placing it at the same position in both methods.
			/// </summary>
			public void Load( BinaryLoadStream stream )
			{
				 _Name = stream.ReadString();
				 _Id = stream.ReadString();
				 _Offs = stream.ReadSavableArray<PriceCollection.OffPrice> ( delegate () { return PriceCollection.OffPrice.CreateOffPrice(); }  );
				 _Packages = stream.ReadSavableArray<PriceCollection.BuyPackage> ( delegate () { return PriceCollection.BuyPackage.CreateBuyPackage(); }  );
				
				SetAsClean();
			}
			#endregion
	
		}
		#endregion

		#region BuyPackage

		/// <summary>
		/// A leaf purchase package with an id, a _Credits value, a price and an extra value, each
		/// plain, so IsDirty is only its own flag.
		/// </summary>
		[Serializable()]
		public class BuyPackage : Skill.Framework.IO.ISavable, Skill.Framework.IO.IStreamable
		{
			#region Members
			
			private bool							_IsDirty;
		
			private string							_Id;
			
			private int								_Credits;
			
			private int								_Price;
			
			private int								_Extra;
			
			#endregion

			public BuyPackage( ){}


			#region Is Dirty
	
			public bool IsDirty
			{
				get
				{ 
					return _IsDirty ;
				}
			} 
	
			#endregion
	
			#region Properties
			
			[ExposeProperty(1,"Id", "")]
			public string Id
			{
				get
				{
					return _Id;
				} 
				set
				{
					if( _Id != value )
					{
						_Id = value;
						_IsDirty = true ;
					}
				}
			}
			
			[ExposeProperty(2,"Credits", "")]
			public int Credits
			{
				get
				{
					return _Credits;
				} 
				set
				{
					if( _Credits != value )
					{
						_Credits = value;
						_IsDirty = true ;
					}
				}
			}
			
			[ExposeProperty(3,"Price", "")]
			public int Price
			{
				get
				{
					return _Price;
				} 
				set
				{
					if( _Price != value )
					{
						_Price = value;
						_IsDirty = true ;
					}
				}
			}
			
			[ExposeProperty(4,"Extra", "")]
			public int Extra
			{
				get
				{
					return _Extra;
				} 
				set
				{
					if( _Extra != value )
					{
						_Extra = value;
						_IsDirty = true ;
					}
				}
			}

			#endregion
			
			#region Set As Clean
	        
	        public void SetAsClean()
			{
				_IsDirty = false;
			}

			#endregion
	
			#region Factory
	
			public static PriceCollection.BuyPackage CreateBuyPackage()
			{
				return new PriceCollection.BuyPackage();
			}
			
			#endregion
			
			#region Save To XML
	
			public void Save(  XmlElement e , Skill.Framework.IO.XmlSaveStream stream )
			{
				XmlElement XId = stream.Create("ID", _Id ); 
				e.AppendChild( XId);
				
				XmlElement XCredits = stream.Create("CS", _Credits ); 
				e.AppendChild( XCredits);
				
				XmlElement XPrice = stream.Create("PR", _Price ); 
				e.AppendChild( XPrice);
				
				XmlElement XExtra = stream.Create("EX", _Extra ); 
				e.AppendChild( XExtra);
			}
			
			#endregion
	
			#region Save To Binary
	
			/// <summary>
			/// The binary order id, credits, price, extra must stay aligned with
			/// Load(BinaryLoadStream).
			/// </summary>
			public void Save( BinarySaveStream stream )
			{
				stream.Write( _Id );
				stream.Write( _Credits );
				stream.Write( _Price );
				stream.Write( _Extra );
			}
			
			#endregion
	
			#region Load From XML
	
			public void Load( XmlElement e , XmlLoadStream stream )
			{
				XmlElement c = e.FirstChild;
				while( c != null )
				{
					// Tags ID, CS, PR and EX; PR is also OffPackage's price tag, which does not
					// clash because each record parses only its own child elements.
					switch( c.Name )
					{
						case "ID" : _Id = stream.ReadString( c ); break;
						case "CS" : _Credits = stream.ReadInt( c ); break;
						case "PR" : _Price = stream.ReadInt( c ); break;
						case "EX" : _Extra = stream.ReadInt( c ); break;
					}
					c = e.GetNextSibling( c );
				}
				SetAsClean();
			}
	
			#endregion
	
			#region Load From Binary
	
			public void Load( BinaryLoadStream stream )
			{
				 _Id = stream.ReadString();
				 _Credits = stream.ReadInt();
				 _Price = stream.ReadInt();
				 _Extra = stream.ReadInt();
				
				SetAsClean();
			}
			#endregion
	
		}
		#endregion

		#region OffDescription

		/// <summary>
		/// Pairs a Language value with a description text, one per entry in an offer's Descriptions
		/// array.
		/// </summary>
		[Serializable()]
		public class OffDescription : Skill.Framework.IO.ISavable, Skill.Framework.IO.IStreamable
		{
			#region Members
			
			private bool							_IsDirty;
		
			private Skill.Framework.Localization.Language _Language;
			
			private string							_Description;
			
			#endregion

			public OffDescription( ){}


			#region Is Dirty
	
			public bool IsDirty
			{
				get
				{ 
					return _IsDirty ;
				}
			} 
	
			#endregion
	
			#region Properties
			
			[ExposeProperty(1,"Language", "")]
			public Skill.Framework.Localization.Language Language
			{
				get
				{
					return _Language;
				} 
				set
				{
					// No equality test here, so assigning the same language still marks the record
					// dirty.
					_Language = value;
					_IsDirty = true ;
				}
			}
			
			[ExposeProperty(2,"Description", "")]
			public string Description
			{
				get
				{
					return _Description;
				} 
				set
				{
					if( _Description != value )
					{
						_Description = value;
						_IsDirty = true ;
					}
				}
			}

			#endregion
			
			#region Set As Clean
	        
	        public void SetAsClean()
			{
				_IsDirty = false;
			}

			#endregion
	
			#region Factory
	
			public static PriceCollection.OffDescription CreateOffDescription()
			{
				return new PriceCollection.OffDescription();
			}
			
			#endregion
			
			#region Save To XML
	
			public void Save(  XmlElement e , Skill.Framework.IO.XmlSaveStream stream )
			{
				// The enum is stored as its int value in both formats, so renumbering Language
				// members would change the meaning of saved data.
				XmlElement XLanguage = stream.Create("Language", (int)_Language ); 
				e.AppendChild( XLanguage);
				
				XmlElement XDescription = stream.Create("Description", _Description ); 
				e.AppendChild( XDescription);
			}
			
			#endregion
	
			#region Save To Binary
	
			public void Save( BinarySaveStream stream )
			{
				stream.Write( (int)_Language );
				stream.Write( _Description );
			}
			
			#endregion
	
			#region Load From XML
	
			public void Load( XmlElement e , XmlLoadStream stream )
			{
				XmlElement c = e.FirstChild;
				while( c != null )
				{
					switch( c.Name )
					{
						// Any int read is cast back to Language as it stands, without mapping
						// through member names.
						case "Language" : _Language = (Skill.Framework.Localization.Language)stream.ReadInt( c ); break;
						case "Description" : _Description = stream.ReadString( c ); break;
					}
					c = e.GetNextSibling( c );
				}
				SetAsClean();
			}
	
			#endregion
	
			#region Load From Binary
	
			public void Load( BinaryLoadStream stream )
			{
				 // Reads language then description, the order Save(BinarySaveStream) writes them.
				 _Language = (Skill.Framework.Localization.Language)stream.ReadInt();
				 _Description = stream.ReadString();
				
				SetAsClean();
			}
			#endregion
	
		}
		#endregion

	}
}
