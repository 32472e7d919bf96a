using System.Windows;
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Interaction logic for InputWorkspace_FullScreen.xaml
    /// </summary>
    public partial class InputWorkspace_FullScreen : WorkspaceBase
    {
        public InputWorkspace_FullScreen(RemoteCaptureWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
        } //end constructor

        public InputWorkspace_FullScreen(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.InitializeComponent();
        } //end constructor

        /// <summary>
        /// Retags the single preview so it shows the input given by idNum, for example 5 gives Tag
        /// "5".
        /// </summary>
        public void SetInputPreviewTag(int idNum)
        {
            // The null check covers a call made before InitializeComponent has created the named
            // preview; in that case the call does nothing.
            if (Input_Full_Monitor != null) { Input_Full_Monitor.Tag = idNum.ToString(); }
        } //end method SetInputPreviewTag
    } //end class InputWorkspace_FullScreen
} //end namespace Components.UI.RemoteCapture.Workspaces
