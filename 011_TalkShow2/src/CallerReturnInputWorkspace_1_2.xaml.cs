/*
 * Code-behind for a WPF workspace layout of caller and return inputs; it only builds its XAML
 * content and passes the parent window to WorkspaceBase.
 */
using System.Net.Sockets;
using System.Windows;
using System.Windows.Threading;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.RemoteCapture;

namespace TalkShow2
{
    /// <summary>
    /// Interaction logic for CallerReturnInputWorkspace_1_2.xaml
    /// </summary>
    public partial class CallerReturnInputWorkspace_1_2 : WorkspaceBase
    {
        #region Constructors
        public CallerReturnInputWorkspace_1_2(RemoteCaptureWindow parentWindow)
            : base(parentWindow)
        {
            InitializeComponent();
        }
        /// <summary>
        /// Same setup as the constructor above; only the parent window type differs.
        /// </summary>
        public CallerReturnInputWorkspace_1_2(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            InitializeComponent();
        }
        #endregion
    }
}
