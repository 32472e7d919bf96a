namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// The output A preview, full size.
    /// </summary>
    public partial class VgaWorkspace_1_A : WorkspaceBase
    {
        public VgaWorkspace_1_A(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
