namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// The output B preview, full size.
    /// </summary>
    public partial class VgaWorkspace_1_B : WorkspaceBase
    {
        public VgaWorkspace_1_B(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
