namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 4 input previews.
    /// </summary>
    public partial class VgaWorkspace_1_4 : WorkspaceBase
    {
        public VgaWorkspace_1_4(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
