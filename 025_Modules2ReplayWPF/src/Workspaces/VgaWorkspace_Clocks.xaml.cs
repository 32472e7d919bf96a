namespace Modules2.Replay.WPF.Workspaces
{
    /// <summary>
    /// The clocks only (the window fills the grid).
    /// </summary>
    public partial class VgaWorkspace_Clocks : WorkspaceBase
    {
        public VgaWorkspace_Clocks(MainWindow parentWindow, string textName) : base(parentWindow, textName)
        {
            this.InitializeComponent();
        }
    }
}
