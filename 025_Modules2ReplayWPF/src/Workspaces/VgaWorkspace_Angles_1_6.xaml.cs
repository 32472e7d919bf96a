namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 6 playback angle previews.
    /// </summary>
    public partial class VgaWorkspace_Angles_1_6 : WorkspaceBase
    {
        public VgaWorkspace_Angles_1_6(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }

        public override bool ContainsClipAnglePreviews()
        {
            return true;
        }
    }
}
