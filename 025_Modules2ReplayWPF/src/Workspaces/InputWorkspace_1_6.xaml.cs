namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 6 input previews.
    /// </summary>
    public partial class InputWorkspace_1_6 : WorkspaceBase
    {
        public InputWorkspace_1_6(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
