/*
 * Landscape variant of the same layout. After loading its XAML, it tags the input previews with an
 * offset of zero.
 */
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Interaction logic for InputWorkspace_1_2_LandScape.xaml
    /// </summary>
    public partial class InputWorkspace_1_2_LandScape : WorkspaceBase
    {
        public InputWorkspace_1_2_LandScape(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
            TagInputPreviews(0);
        }
    }
}
