/*
 * Holds the view-model for one import bin: an ID, a display name and a selection flag. Each value
 * is read and written through DynamicBindableObject's GetPropertyValue and SetPropertyValue rather
 * than through fields.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Threading.Tasks; using Components.UI.Controls; 

namespace Modules.UI.Importing.ViewModels
{
	public sealed class ImportBin : DynamicBindableObject
	{
		public string 					ID							{ get { return GetPropertyValue< string >( ); } set { SetPropertyValue( value ); } }
		public string 					DisplayName					{ get { return GetPropertyValue< string >( ); } set { SetPropertyValue( value ); } }
		public bool 					IsSelected					{ get { return GetPropertyValue< bool >( ); } set { SetPropertyValue( value ); } }

		public ImportBin				( string id, string displayName, bool isSelected = false )
		{
			ID						= id;
			DisplayName				= displayName;
			IsSelected				= isSelected;
		}
	}
}
