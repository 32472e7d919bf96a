/*
 * Provides the view-model for one import entry. It extends ImportItemConfiguration with UI state
 * flags and images, and keeps a process-wide list of GUIDs so generated IDs do not repeat. The
 * constructor generates an ID when given Guid.Empty and uses any other GUID as given. The one
 * exception is the GUID ending in 1, which Create passes so that ID is left for Load to fill from
 * XML.
 */
using System; using System.Collections.Concurrent; using System.Collections.Generic; using System.Linq; using System.Text; using System.Threading.Tasks; using System.Xml.Linq; using Components.UI.Config; using Components.UI.Services.Interfaces.Entities; using Components.UI.Services.Interfaces.Services; using SysXaml = System.Xaml;


namespace Modules.UI.Importing.ViewModels
{
	public sealed class ImportItem : ImportItemConfiguration
	{
		#region | Accessors |

		public bool					IsSelected					{ get { return ( bool )GetPropertyValue( ); } set { SetPropertyValue( value ); } }
		public bool					IsProcessing				{ get { return ( bool )GetPropertyValue( ); } set { SetPropertyValue( value ); } }
		public bool					IsTopbarVisible				{ get { return ( bool )GetPropertyValue( ); } set { SetPropertyValue( value ); } }
		public bool					IsBottombarVisible			{ get { return ( bool )GetPropertyValue( ); } set { SetPropertyValue( value ); } }
		public bool					IsTitleFieldSelected		{ get { return ( bool )GetPropertyValue( ); } set { SetPropertyValue( value ); } }
		public bool					IsTitleFieldInEdit			{ get { return ( bool )GetPropertyValue( ); } set { SetPropertyValue( value ); } }
		public bool					IsCommentFieldSelected		{ get { return ( bool )GetPropertyValue( ); } set { SetPropertyValue( value ); } }
		public bool					IsCommentFieldInEdit		{ get { return ( bool )GetPropertyValue( ); } set { SetPropertyValue( value ); } }

		public System.Windows.Media.ImageSource? Thumbnail		{ get { return ( System.Windows.Media.ImageSource? )GetPropertyValue( ); } set { SetPropertyValue( value ); } }
		public System.Windows.Media.ImageSource? CurrentFrame	{ get { return ( System.Windows.Media.ImageSource? )GetPropertyValue( ); } set { SetPropertyValue( value ); } }

		/// <summary>
		/// Static, so it is shared by every ImportItem in the process.
		/// </summary>
		private static List< Guid >	UniqueIdCollection			= new			( );

		#endregion

		#region | Constructors |

		public ImportItem			( Guid id = default )
		{
			IsSelected				= false;
			IsProcessing			= false;
			IsTopbarVisible			= false;
			IsBottombarVisible		= false;
			IsTitleFieldInEdit		= false;
			IsTitleFieldSelected	= false;
			IsCommentFieldInEdit	= false;
			IsCommentFieldSelected	= false;

			// Guid.Empty is the constructor's default, so new ImportItem() always gets a generated
			// ID.
			if							( id == Guid.Empty )
			{
				ID										= GenerateUniqueID ( );
			}
			else
			{
				if						( id != new Guid( "00000000-0000-0000-0000-000000000001" ) ) {
					ID										= id;
				}
			}
		}

		#endregion

		#region | Methods |

		/// <summary>
		/// Starts from the current ID, or a new GUID if ID is empty, and draws a fresh GUID while
		/// the candidate is already recorded. For example, an ID that is already in the list is
		/// replaced rather than reused. The returned value is recorded but not assigned to ID.
		/// </summary>
		public Guid					GenerateUniqueID			( )
		{
			var						id						= ID;
			var						result					= id == Guid.Empty ? Guid.NewGuid ( ) : id;

			lock					( SyncContext )
			{
				while				( UniqueIdCollection.Contains ( result ) ) { result		= Guid.NewGuid ( ); }

				UniqueIdCollection.Add ( result );
			}

			return result;
		}

		/// <summary>
		/// Records the IDs of items created elsewhere, for example through Create, so that later
		/// generation avoids them. IDs already present are skipped.
		/// </summary>
		internal static void		UpdateUniqueIdCollection	( IEnumerable< ImportItem > items )
		{
			foreach					( var item in items )
			{
				if					( !UniqueIdCollection.Contains( ( Guid )item.GetPropertyValue( "ID" ) ) )
				{
					UniqueIdCollection.Add ( ( Guid )item.GetPropertyValue( "ID" ) );
				}
			}
		}

		#endregion

		#region | Static Methods |

		/// <summary>
		/// The ...0001 GUID stops the constructor from generating an ID, so ID comes only from
		/// Load. The loaded ID is recorded only if UpdateUniqueIdCollection is called later.
		/// </summary>
		public static ImportItem?	Create						( XElement element )
		{
			var		result										= new ImportItem( new Guid( "00000000-0000-0000-0000-000000000001" ) );
			result.Load												( element );

			return result;
		}

		#endregion
	}
}
