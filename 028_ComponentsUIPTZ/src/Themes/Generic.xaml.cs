using System.Windows;

using Framework.UI;

namespace Components.UI.PTZ.Themes
{
	/// <summary>
	/// The theme dictionary of this assembly's dialog views.
	/// </summary>
	public partial class Generic : ResourceDictionary
	{
		/// <summary>
		/// OK accepts the dialog through the shown model's own Ok().
		/// </summary>
		private void OnOk(object sender, RoutedEventArgs e)
		{
			((DialogModel)((FrameworkElement)sender).DataContext).Ok();
		}
	}
}
