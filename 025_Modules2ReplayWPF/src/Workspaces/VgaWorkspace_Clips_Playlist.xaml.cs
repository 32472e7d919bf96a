namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// The clips and playlist panes, moved here from the main window when this workspace is chosen.
    /// </summary>
    public partial class VgaWorkspace_Clips_Playlist : WorkspaceBase
    {
        public VgaWorkspace_Clips_Playlist(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
