namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 6 playback angle previews and the two DSK previews.
    /// </summary>
    public partial class VgaWorkspace_Angles_1_6_DSKs : WorkspaceBase
    {
        public VgaWorkspace_Angles_1_6_DSKs(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }

        public override bool ContainsClipAnglePreviews()
        {
            return true;
        }
    }
}
