namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// The tags pane, moved here from the main window when this workspace is chosen.
    /// </summary>
    public partial class VgaWorkspace_Tags : WorkspaceBase
    {
        public VgaWorkspace_Tags(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
