namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 8 input previews and the two DSK previews.
    /// </summary>
    public partial class VgaWorkspace_1_8_DSKs : WorkspaceBase
    {
        public VgaWorkspace_1_8_DSKs(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
