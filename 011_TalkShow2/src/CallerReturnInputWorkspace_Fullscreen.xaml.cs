/*
 * Code-behind for the full-screen caller and return input workspace; each constructor hands the
 * parent window to WorkspaceBase and then builds the XAML content.
 */
using System.Net.Sockets;
using System.Windows;
using System.Windows.Threading;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.RemoteCapture;

namespace TalkShow2
{
    /// <summary>
    /// Interaction logic for CallerReturnInputWorkspace_Fullscreen.xaml
    /// </summary>
    public partial class CallerReturnInputWorkspace_Fullscreen : WorkspaceBase
    {
        #region Constructors
        public CallerReturnInputWorkspace_Fullscreen(RemoteCaptureWindow parentWindow)
            : base(parentWindow)
        {
            InitializeComponent();
        }
        /// <summary>
        /// Same steps as the RemoteCaptureWindow constructor, for a TeldeFenWindow parent.
        /// </summary>
        public CallerReturnInputWorkspace_Fullscreen(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            InitializeComponent();
        }
        #endregion
    }
}
