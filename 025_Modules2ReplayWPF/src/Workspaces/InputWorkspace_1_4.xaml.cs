namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// 4 input previews.
    /// </summary>
    public partial class InputWorkspace_1_4 : WorkspaceBase
    {
        public InputWorkspace_1_4(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
