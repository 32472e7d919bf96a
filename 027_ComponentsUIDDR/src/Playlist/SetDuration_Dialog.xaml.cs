/*
 * Code-behind for a dialog control whose constructor only loads its XAML-defined content.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.DDR.Playlist
{
	public partial class SetDuration_Dialog : System.Windows.Controls.UserControl
	{
		public SetDuration_Dialog()
		{
			this.InitializeComponent();
		}
	}
}
