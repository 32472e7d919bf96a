namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 4 playback angle previews.
    /// </summary>
    public partial class VgaWorkspace_Angles_1_4 : WorkspaceBase
    {
        public VgaWorkspace_Angles_1_4(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }

        public override bool ContainsClipAnglePreviews()
        {
            return true;
        }
    }
}
