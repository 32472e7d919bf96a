using System.Windows;
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Description for InputWorkspace_3_4.
    /// </summary>
    public partial class InputWorkSpace_3_4 : WorkspaceBase
    {
        #region # Constructors #

        #region # public InputWorkSpace_3_4(TeldeFenWindow parentWindow) #
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentWindow"></param>
        public InputWorkSpace_3_4(TeldeFenWindow parentWindow)
			:base(parentWindow)
        {
            // Only Input3_Monitor and Input4_Monitor (TargetIndex 2 and 3) exist in this layout,
            // so just those two previews get created.
            this.InitializeComponent();
            TagInputPreviews(0);
        } //end constructor
        #endregion # public InputWorkSpace_3_4(TeldeFenWindow parentWindow) #
        #endregion # Constructors #
    } //end class InputWorkSpace_3_4
} //end namespace Components.UI.RemoteCapture.Workspaces
