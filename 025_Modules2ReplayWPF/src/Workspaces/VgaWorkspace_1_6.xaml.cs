namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 6 input previews.
    /// </summary>
    public partial class VgaWorkspace_1_6 : WorkspaceBase
    {
        public VgaWorkspace_1_6(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
