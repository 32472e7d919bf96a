/*
 * Provides a recent-file entry for the IRecentFile interface, keeping its values in
 * DynamicBindableObject's property store. The constructor records the path and the local creation
 * time. Initialize then sets IsClip, but only when a path is present.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Threading.Tasks; using Components.UI.Controls; using Components.UI.Services.Interfaces.Services; using Components.UI.Services.Interfaces.Entities;


namespace Modules.UI.Importing.ViewModels
{
	public sealed class RecentChangedFile : DynamicBindableObject, IRecentFile
	{
		public string				FileLocation				{ get { return GetPropertyValue< string >( ); } internal set { SetPropertyValue( value ); } }
		public string				FileName					{ get { return GetPropertyValue< string >( ); } private set { SetPropertyValue( value ); } }
		public bool					IsClip						{ get { return GetPropertyValue< bool >( ); } private set { SetPropertyValue( value ); } }
		public DateTime				DateCreated					{ get { return GetPropertyValue< DateTime >( ); } private set { SetPropertyValue( value ); } }

		public RecentChangedFile	( string fileLocation )
		{
			FileLocation				= fileLocation;
			// DateTime.Now gives local time, not UTC.
			DateCreated					= DateTime.Now;
		}
		/// <summary>
		/// When FileLocation is null or empty, IsClip keeps its default value regardless of the
		/// argument.
		/// </summary>
		public void					Initialize					( bool isClip = false )
		{
			if						( !string.IsNullOrEmpty ( FileLocation ) )
			{
				IsClip					= isClip;
			}
		}
	}
}
