namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// The output B preview, full size.
    /// </summary>
    public partial class CaseDisplayWorkspace_B : WorkspaceBase
    {
        public CaseDisplayWorkspace_B(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
