namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Scopes for a single-input system: the input, the waveform and the vectorscope of it, and
    /// the scope colour.
    /// </summary>
    public partial class VectorscopeWorkspace_SingleChannel : WorkspaceBase
    {
        public VectorscopeWorkspace_SingleChannel(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
            TagInputPreviews(0);
        }
    }
}
