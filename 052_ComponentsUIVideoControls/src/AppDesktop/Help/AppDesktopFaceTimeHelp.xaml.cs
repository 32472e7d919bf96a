/*
 * Help control tagged with the "facetime" help target, whose content comes entirely from its
 * paired XAML.
 */
using System.Windows.Threading;

namespace Components.UI.VideoControls.AppDesktop.Help
{
	/// <summary>
	/// Interaction logic for AppDesktopFaceTimeHelp.xaml
	/// </summary>
	[HelpTarget("facetime")]
	public partial class AppDesktopFaceTimeHelp : HelpControl
	{
		public AppDesktopFaceTimeHelp()
		{
			// Builds the XAML-declared element tree, and named elements stay null until this runs.
			this.InitializeComponent();
		}
	}
}
