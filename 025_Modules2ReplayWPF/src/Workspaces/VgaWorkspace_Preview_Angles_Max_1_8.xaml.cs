namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 8 playback angle previews.
    /// </summary>
    public partial class VgaWorkspace_Preview_Angles_Max_1_8 : WorkspaceBase
    {
        public VgaWorkspace_Preview_Angles_Max_1_8(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }

        public override bool ContainsClipAnglePreviews()
        {
            return true;
        }
    }
}
