/*
 * Code-behind for a user control that does nothing beyond loading its XAML markup when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrisaDex.XDControlPanel
{
	public partial class Rename_Dialog : UserControl
	{
		public Rename_Dialog()
		{
			// Required to initialize variables
			InitializeComponent();
		}
	}
}
