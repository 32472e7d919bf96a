namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 4 input previews and the two DSK previews.
    /// </summary>
    public partial class VgaWorkSpace_1_4_DSKs : WorkspaceBase
    {
        public VgaWorkSpace_1_4_DSKs(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
