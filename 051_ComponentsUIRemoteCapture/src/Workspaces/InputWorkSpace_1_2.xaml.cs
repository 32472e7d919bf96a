/*
 * A workspace layout that, once its XAML is loaded, tags its input previews starting from offset
 * zero.
 */
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Interaction logic for InputWorkSpace_1_2.xaml
    /// </summary>
    public partial class InputWorkSpace_1_2 : WorkspaceBase
    {
        public InputWorkSpace_1_2(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
            TagInputPreviews(0);
        }
    }
}
