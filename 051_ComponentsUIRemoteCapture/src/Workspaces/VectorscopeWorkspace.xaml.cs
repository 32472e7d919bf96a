namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Scopes for a group of four inputs: the inputs (from the offset on), the waveform and the
    /// vectorscope of the one selected, the scope colour and its colour balance.
    /// </summary>
    public partial class VectorscopeWorkspace : WorkspaceBase
    {
        public VectorscopeWorkspace(TeldeFenWindow parentWindow)
            : this(parentWindow, 0)
        {
        }

        public VectorscopeWorkspace(TeldeFenWindow parentWindow, int inputPreviewOffset)
            : base(parentWindow)
        {
            InputPreviewOffset = inputPreviewOffset;
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        }

        public int InputPreviewOffset { get; private set; }
    }
}
