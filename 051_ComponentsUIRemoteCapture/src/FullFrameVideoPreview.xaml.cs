/*
 * A full-frame video preview that, when the left mouse button is released over it, switches the
 * viewer window's display to the enclosing full-frame workspace. The constructor uses the element
 * named PreviewGrid as the preview area, or the control itself when no such element is found.
 */
using System.Windows;
using System.Windows.Input;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// Interaction logic for FullFrameVideoPreview.xaml
    /// </summary>
    public partial class FullFrameVideoPreview : PreviewWindow
    {
        private FrameworkElement m_PreviewArea;

        public FullFrameVideoPreview()
        {
            InitializeComponent();
            m_PreviewArea = FindName("PreviewGrid") as FrameworkElement;

            if(m_PreviewArea == null)
            {
                m_PreviewArea = this;
            }

            SetSubControlEvents();
        }

        private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FullFrameVideoPreview _this = this;
            if(_this == null)
            {
                return;
            }

            // Only a full-frame workspace that is selected can change the display; any other kind
            // of workspace casts to null, so the click is ignored.
            Workspaces.FullFrameWorkspace workspace = UiUtils.GetVisualParent<Workspaces.WorkspaceBase>(_this) as Workspaces.FullFrameWorkspace;
            if(workspace == null || workspace.IsSelected == false)
            {
                return;
            }


            TeldeFenWindow viewerWindow = m_App.Window as TeldeFenWindow;
            if(viewerWindow == null)
            {
                return;
            }

            viewerWindow.SetDisplayWorkspace(workspace.IsPrimaryWorkspace);

            // The full-frame preview is turned off only for the primary workspace; for other
            // workspaces the display is switched and the preview flag is left alone.
            if(workspace.IsPrimaryWorkspace)
            {
                viewerWindow.ShowFullFramePreview = false;
            }
        }
    }
}
