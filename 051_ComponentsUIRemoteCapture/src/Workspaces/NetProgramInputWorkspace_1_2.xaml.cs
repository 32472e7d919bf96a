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
        } //end constructor - RemoteCaptureWindow

        public NetProgramInputWorkspace_1_2(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
        } //end constructor

        public NetProgramInputWorkspace_1_2(TeldeFenWindow parentWindow, int inputPreviewOffset)
            : base(parentWindow)
        {
            // Stored ahead of InitializeComponent so the value is already set while the program
            // preview (Tag 1000) and the two inputs (Tags 2, 3) are built.
            InputPreviewOffset = inputPreviewOffset;
            this.InitializeComponent();
        } //end constructor

        public int InputPreviewOffset
        {
            get;
            private set;
        } //end property InputPreviewOffset
    } //end class NetProgramInputWorkspace_1_2
} //end namespace Components.UI.RemoteCapture.Workspaces
