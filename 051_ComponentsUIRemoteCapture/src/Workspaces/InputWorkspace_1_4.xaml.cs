/*
 * A four-input workspace that tags its previews with an offset after its XAML is loaded. The
 * offset can be passed in and otherwise stays zero.
 */
using System.Windows.Controls.Primitives;


namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Interaction logic for InputWorkspace_1_4.xaml
    /// </summary>
    public partial class InputWorkspace_1_4 : WorkspaceBase
    {
        /// <summary>
        /// Only the two-argument constructor sets this, so the other two tag with offset 0.
        /// </summary>
        public int InputPreviewOffset { get; private set; }
        public InputWorkspace_1_4(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        }
        public InputWorkspace_1_4(TeldeFenWindow parentWindow, int inputPreviewOffset)
            : base(parentWindow)
        {
            // Assigned before the tagging call that passes it, and that call comes after
            // InitializeComponent.
            this.InputPreviewOffset = inputPreviewOffset;
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        }
        public InputWorkspace_1_4(RemoteCaptureWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        }

    }
}
