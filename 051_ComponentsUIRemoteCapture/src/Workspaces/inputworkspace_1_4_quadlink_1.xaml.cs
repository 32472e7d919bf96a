using System.Windows;
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Description for InputWorkspace_1_4_QuadLink_1.
    /// </summary>
    public partial class InputWorkspace_1_4_QuadLink_1 : WorkspaceBase
    {
        /// <summary>
        /// Private setter: the value is fixed at construction, and the one-argument constructor
        /// leaves it false.
        /// </summary>
        public bool ShowReverseWorkspace { get; private set; } //end property ShowReverseWorkspace

        #region # public InputWorkspace_1_4_QuadLink_1(TeldeFenWindow parentWindow) #
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentWindow"></param>
        public InputWorkspace_1_4_QuadLink_1(TeldeFenWindow parentWindow)
			: base(parentWindow)
        {
            // Builds the two previews tagged 9 and 10 above the eight-input grid tagged 0 to 7.
            this.InitializeComponent();
            TagInputPreviews(0);
        } //end constructor
        #endregion # public InputWorkspace_1_4_QuadLink_1(TeldeFenWindow parentWindow) #

        #region # public InputWorkspace_1_4_QuadLink_1(TeldeFenWindow parentWindow, bool showReverseWorkspace) #
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentWindow"></param>
        public InputWorkspace_1_4_QuadLink_1(TeldeFenWindow parentWindow, bool showReverseWorkspace)
			: base(parentWindow)
        {
            // Assigned before InitializeComponent so the flag already holds its value while the
            // XAML builds the previews.
            ShowReverseWorkspace = showReverseWorkspace;
            this.InitializeComponent();
            TagInputPreviews(0);
        } //end constructor
        #endregion # public InputWorkspace_1_4_QuadLink_1(TeldeFenWindow parentWindow, bool showReverseWorkspace) #
    } //end class InputWorkspace_1_4_QuadLink_1
} //end namespace Components.UI.RemoteCapture.Workspaces
