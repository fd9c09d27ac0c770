/*
 * Holds the root of a price tree, an array of Game entries, and saves or loads it either as XML
 * under a single "GS" child element or as a binary array. The collection reports dirty when its
 * own flag is set or when any non-null game reports dirty. SetAsClean clears the flag down the
 * whole tree. Each Load ends with SetAsClean, so freshly loaded data starts clean.
 */
using System;
using Skill.Framework.IO;
using Skill.Framework;
using static Skill.Framework.Localization;

namespace Skill.ServerControl
{
	[Serializable()]
	public partial class PriceCollection : Skill.Framework.IO.ISavable, Skill.Framework.IO.IStreamable
	{
		#region Members

		private bool							_IsDirty;
	
		private PriceCollection.Game[]			_Games;

		#endregion

		public PriceCollection( ){}
		
		#region Is Dirty

		public bool IsDirty
		{
			get
			{ 
				if( _IsDirty)
					return _IsDirty ;

				if( _Games != null )
				{
					for( int i = 0; i < _Games.Length ; i++ )
					{
						if( _Games[i] != null && _Games[i].IsDirty  )
							return true;
					}
				}
			
				return _IsDirty;
			}
		} 

		#endregion

		#region Properties
		
		public PriceCollection.Game[] Games
        {
        	get
			{
				return _Games;
			} 
			set
			{
				// Compares references, so assigning the same array instance does not mark the
				// collection dirty; edits made inside games are seen through their own IsDirty
				// instead.
				if( _Games != value )
				{
					_Games = value;
					_IsDirty = true ;
				}
			}
		}

		#endregion
		
		#region Set Is Dirty
        
        public void SetAsClean()
		{
			_IsDirty = false;
			if( _Games != null )
			{
				for( int i = 0; i < _Games.Length ; i++ )
				{
					if( _Games[i] != null  )
						_Games[i].SetAsClean();	
				}
			}
		}

		#endregion

		#region Factory

		public static PriceCollection CreatePriceCollection()
		{
			return new PriceCollection();
		}

		#endregion
		
		#region Save To XML

		public void Save(  XmlElement e , Skill.Framework.IO.XmlSaveStream stream )
		{
			XmlElement XGames = stream.Create<PriceCollection.Game>("GS", _Games);
			e.AppendChild( XGames ); 
		}
		
		#endregion

		#region Save To Binary

		public void Save( BinarySaveStream stream )
		{
			stream.Write<PriceCollection.Game>( _Games );
		}
		
		#endregion

		#region Load From XML

		public void Load( XmlElement e , XmlLoadStream stream )
		{
			XmlElement c = e.FirstChild;
			// Children are matched by name, so their order does not matter and unknown elements
			// are skipped; without a "GS" element, _Games keeps whatever value it had before Load.
			while( c != null )
			{
				switch( c.Name )
				{
					case "GS" :	_Games = stream.ReadSavableArray<PriceCollection.Game> ( c, delegate () { return PriceCollection.Game.CreateGame(); } ); break;
				}
				c = e.GetNextSibling( c );
			}
			SetAsClean();
		}

		#endregion

		#region Load From Binary

		public void Load( BinaryLoadStream stream )
		{
			 _Games = stream.ReadSavableArray<PriceCollection.Game> ( delegate () { return PriceCollection.Game.CreateGame(); }  );
			
			SetAsClean();
		}
		#endregion

	}
}
