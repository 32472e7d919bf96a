namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// The output A preview, full size.
    /// </summary>
    public partial class CaseDisplayWorkspace_A : WorkspaceBase
    {
        public CaseDisplayWorkspace_A(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
