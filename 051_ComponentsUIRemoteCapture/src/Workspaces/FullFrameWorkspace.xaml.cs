/*
 * A workspace showing one full-frame preview, which can place itself as the primary or the
 * secondary input of its parent window.
 */
using System.Windows.Controls;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// Interaction logic for FullFrameWorkspace.xaml
    /// </summary>
    public partial class FullFrameWorkspace : WorkspaceBase
    {
        /// <summary>
        /// Null only if a constructor was given null, in which case OnSelectFullFrameWorkspace
        /// returns without doing anything.
        /// </summary>
        protected TeldeFenWindow m_ParentWindow;

        /// <summary>
        /// The window is kept as a TeldeFenWindow, the class that RemoteCaptureWindow derives
        /// from.
        /// </summary>
        public FullFrameWorkspace(RemoteCaptureWindow parentWindow)
            : base(parentWindow)
        {
            this.m_ParentWindow = parentWindow;
            this.InitializeComponent();
        }

        public FullFrameWorkspace(TeldeFenWindow parentWindow)
            : base(parentWindow)
        {
            this.m_ParentWindow = parentWindow;
            this.InitializeComponent();
        }

        public bool IsSelected { get; set; }

        public void SetPreviewTag(string idNum)
        {
            // The guard skips tagging when the named preview element is not present.
            if (Full_Frame_Monitor != null)
                this.Full_Frame_Monitor.Tag = idNum;
        }

        public void OnSelectFullFrameWorkspace(bool? isPrimary)
        {
            if (this.m_ParentWindow == null)
                return;
            // A null argument counts as primary, because GetValueOrDefault(true) returns true for
            // null; only an explicit false takes the secondary path.
            if (isPrimary.GetValueOrDefault(true))
            {
                this.m_ParentWindow.ShowFullFramePreview = true;
                // The primary path sets the window's full-frame flag and makes this control the
                // container's content directly. The secondary path instead assigns it as that
                // container's Workspace.
                this.m_ParentWindow.PrimaryInputContainer.Content = this;
            }
            else
            {
                this.m_ParentWindow.SecondaryInputContainer.Workspace = this;
            }

            // Marked selected in both branches, but not after the early return.
            this.IsSelected = true;
        }
    }
}
