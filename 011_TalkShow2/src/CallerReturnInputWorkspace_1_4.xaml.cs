/*
 * Code-behind for another caller and return input workspace layout; construction loads its XAML
 * and passes the parent window to WorkspaceBase.
 */
using System.Net.Sockets;
using System.Windows;
using System.Windows.Threading;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.RemoteCapture;

namespace TalkShow2
{
    /// <summary>
    /// Interaction logic for CallerReturnInputWorkspace_1_4.xaml
    /// </summary>
    public partial class CallerReturnInputWorkspace_1_4 : WorkspaceBase
    {
        #region Constructors
        public CallerReturnInputWorkspace_1_4(RemoteCaptureWindow parentWindow)
            : base(parentWindow)
        {
            InitializeComponent();
        }
        /// <summary>
        /// Accepts the other window type; the body matches the constructor above.
        /// </summary>
        public CallerReturnInputWorkspace_1_4(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            InitializeComponent();
        }
        #endregion
    }
}
