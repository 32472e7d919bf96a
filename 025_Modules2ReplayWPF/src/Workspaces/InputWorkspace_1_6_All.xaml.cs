/*
 * Code-behind for a workspace view: the constructor passes the window and name to WorkspaceBase
 * and builds the XAML content, and two overrides report no clip angle previews and a tall switch
 * ratio of 0.55.
 */
using System.Windows;
using System.Windows.Controls;
using Modules2.Replay.WPF;
using Modules2.Replay.WPF.Workspaces;

namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// Interaction logic for InputWorkspace_1_6_All.xaml
    /// </summary>
    public partial class InputWorkspace_1_6_All : WorkspaceBase
    {
        public InputWorkspace_1_6_All(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }

        public override bool ContainsClipAnglePreviews()
        {
            return (false);
        }

        public override double TallWorkspaceSwitchRatio
        {
            get
            {
                return (0.55);
            }
        }
    }
}
