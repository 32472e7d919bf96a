/*
 * Code-behind for a WPF workspace. Each constructor loads its XAML through InitializeComponent and
 * then passes an input preview offset to the base TagInputPreviews. The offset stays at its
 * default of 0 unless the two-argument TeldeFenWindow constructor supplies one.
 */
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Description for InputWorkspace_1_8.
    /// </summary>
    public partial class InputWorkspace_1_8 : WorkspaceBase
    {

        public InputWorkspace_1_8(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        }

        public InputWorkspace_1_8(TeldeFenWindow parentWindow, int inputPreviewOffset)
            : base(parentWindow)
        {
            // The offset is set before tagging so that TagInputPreviews gets the caller's value
            // and not the default 0.
            InputPreviewOffset = inputPreviewOffset;
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        }

        public InputWorkspace_1_8(RemoteCaptureWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
            TagInputPreviews(InputPreviewOffset);
        } //end constructor

        public int InputPreviewOffset
        {
            get;
            private set;
        } //end property InputPreviewOffset
    } //end class InputWorkspace_1_8
} //end namespace Components.UI.RemoteCapture.Workspaces
