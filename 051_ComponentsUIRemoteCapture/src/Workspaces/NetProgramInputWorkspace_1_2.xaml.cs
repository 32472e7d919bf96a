using System.Windows;
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Description for NetProgramInputWorkspace_1_2.
    /// </summary>
    public partial class NetProgramInputWorkspace_1_2 : WorkspaceBase
    {

        /// <summary>
        /// A RemoteCaptureWindow parent gets no offset overload, so InputPreviewOffset stays zero
        /// for it.
        /// </summary>
        public NetProgramInputWorkspace_1_2(RemoteCaptureWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        } //end constructor - RemoteCaptureWindow

        public NetProgramInputWorkspace_1_2(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        } //end constructor

        public NetProgramInputWorkspace_1_2(TeldeFenWindow parentWindow, int inputPreviewOffset)
            : base(parentWindow)
        {
            // The program preview is tagged "Net" and the two inputs are tagged from the offset
            // on, once they are built.
            InputPreviewOffset = inputPreviewOffset;
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        } //end constructor

        public int InputPreviewOffset
        {
            get;
            private set;
        } //end property InputPreviewOffset
    } //end class NetProgramInputWorkspace_1_2
} //end namespace Components.UI.RemoteCapture.Workspaces
