namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 4 input previews and the two DSK previews.
    /// </summary>
    public partial class InputWorkspace_1_4_All : WorkspaceBase
    {
        public InputWorkspace_1_4_All(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
