namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 8 input previews.
    /// </summary>
    public partial class VgaWorkspace_1_8 : WorkspaceBase
    {
        public VgaWorkspace_1_8(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
