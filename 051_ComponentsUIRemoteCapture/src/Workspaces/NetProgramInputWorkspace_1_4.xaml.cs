using System.Windows;
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Description for NetProgramInputWorkspace_1_4.
    /// </summary>
    public partial class NetProgramInputWorkspace_1_4 : WorkspaceBase
    {
        public NetProgramInputWorkspace_1_4(RemoteCaptureWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        } //end constructor RemoteCaptureWindow

        public NetProgramInputWorkspace_1_4(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        } //end constructor TeldeFenWindow

        /// <summary>
        /// The only constructor that sets an offset; the other two leave InputPreviewOffset at
        /// zero.
        /// </summary>
        public NetProgramInputWorkspace_1_4(TeldeFenWindow parentWindow, int inputPreviewOffset)
            : base(parentWindow)
        {
            // The program preview is tagged "Net" and the four inputs are tagged from the offset
            // on, once they are built.
            InputPreviewOffset = inputPreviewOffset;
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        } //end constructor TeldeFenWindow plus
        
        public int InputPreviewOffset 
        {
            get;
            private set;
        } //end property InputPreviewOffset
    } //end class NetProgramInputWorkspace_1_4
} //end namespace Components.UI.RemoteCapture.Workspaces
