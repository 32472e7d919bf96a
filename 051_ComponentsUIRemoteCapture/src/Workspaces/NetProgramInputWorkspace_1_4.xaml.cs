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
        } //end constructor RemoteCaptureWindow

        public NetProgramInputWorkspace_1_4(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
        } //end constructor TeldeFenWindow

        /// <summary>
        /// The only constructor that sets an offset; the other two leave InputPreviewOffset at
        /// zero.
        /// </summary>
        public NetProgramInputWorkspace_1_4(TeldeFenWindow parentWindow, int inputPreviewOffset)
            : base(parentWindow)
        {
            // Set before InitializeComponent so it is in place while the program preview (Tag
            // 2000) and the inputs tagged 3000 to 6000 are built.
            InputPreviewOffset = inputPreviewOffset;
            this.InitializeComponent();
        } //end constructor TeldeFenWindow plus
        
        public int InputPreviewOffset 
        {
            get;
            private set;
        } //end property InputPreviewOffset
    } //end class NetProgramInputWorkspace_1_4
} //end namespace Components.UI.RemoteCapture.Workspaces
