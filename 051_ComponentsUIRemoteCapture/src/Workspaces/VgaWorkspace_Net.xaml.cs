namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// The secondary screen's program output: the network program input (the program return) full
    /// size.
    /// </summary>
    public partial class VgaWorkspace_Net : WorkspaceBase
    {
        public VgaWorkspace_Net(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
        }
    }
}
