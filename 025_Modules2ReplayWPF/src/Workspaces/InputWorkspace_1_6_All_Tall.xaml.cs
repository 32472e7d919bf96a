/*
 * Code-behind for a tall workspace view: after the WorkspaceBase constructor takes the window and
 * name, it builds its XAML content, and its overrides report no clip angle previews and a tall
 * switch ratio of 0.55.
 */
using System.Windows;
using System.Windows.Controls;
using Modules2.Replay.WPF;
using Modules2.Replay.WPF.Workspaces;

namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// Interaction logic for InputWorkspace_1_6_All_Tall.xaml
    /// </summary>
    public partial class InputWorkspace_1_6_All_Tall : WorkspaceBase
    {
        public InputWorkspace_1_6_All_Tall(MainWindow parentWindow, string textName) : base(parentWindow, textName)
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
