using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.UI.RemoteCapture.Workspaces
{
    /// <summary>
    /// What hosts the workspaces: the main window (TeldeFenWindow and the windows derived from it),
    /// which sets up each preview that a workspace shows and answers its clicks.
    /// </summary>
    public interface IContainer
    {
        void OnInputPreviewLoaded(object sender, RoutedEventArgs e);
        void OnInputPreviewDoubleClick(object sender, MouseButtonEventArgs e);
        void OnNetworkSnapShotClicked(object sender, EventArgs e);
        void OnShowAsAlphaClicked(object sender, EventArgs e);
        void OnNetProgramInputLoaded(object sender, RoutedEventArgs e);
        void OnFullFramePreviewLoaded(object sender, RoutedEventArgs e);
        void OnScopesPreviewLoaded(object sender, RoutedEventArgs e);
        void OnScopesInputPreviewClick(object sender, RoutedEventArgs e);
        void OnScopesPreviewDoubleClick(object sender, MouseButtonEventArgs e);
        void OnScopesColorClicked(object sender, RoutedEventArgs e);
        void OnProcampPopupOpened(object sender, EventArgs e);
        void OnSkypeTXExternalLoaded(object sender, RoutedEventArgs e);
    }

    /// <summary>
    /// Base of the preview layouts. A workspace belongs to the window that built it and is shown on
    /// the primary monitor or on the secondary (VGA) screen; the events of its previews, attached in
    /// its XAML, go on to that window.
    /// </summary>
    public class WorkspaceBase : UserControl
    {
        /// <summary>
        /// A workspace of no window (XAML names workspaces, which needs this constructor).
        /// </summary>
        public WorkspaceBase()
            : this(null)
        {
        }

        public WorkspaceBase(IContainer parentContainer)
        {
            ParentContainer = parentContainer;

            // The style that the workspaces' preview grids name (StaticResource
            // InputPreviewContainer): the previews side by side, as a UniformGrid lays them out.
            Resources["InputPreviewContainer"] = new System.Windows.Style(typeof(System.Windows.Controls.Primitives.UniformGrid));
        }

        public IContainer ParentContainer { get; private set; }

        /// <summary>
        /// True for the workspaces of the primary monitor, false for the secondary screen's.
        /// </summary>
        public bool IsPrimaryWorkspace { get; set; }

        /// <summary>
        /// Tags each input preview of the workspace that has a TargetIndex with its input number:
        /// the workspace's first input plus the preview's TargetIndex (offset 4, index 1 gives "5").
        /// </summary>
        protected void TagInputPreviews(int inputPreviewOffset)
        {
            TagInputPreviews(this, inputPreviewOffset);
        }

        private static void TagInputPreviews(DependencyObject parent, int inputPreviewOffset)
        {
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                InputVideoPreview preview = child as InputVideoPreview;
                if (preview != null && preview.TargetIndex >= 0)
                {
                    preview.Tag = (inputPreviewOffset + preview.TargetIndex).ToString();
                }
                else if (child is DependencyObject)
                {
                    TagInputPreviews((DependencyObject)child, inputPreviewOffset);
                }
            }
        }

        protected void OnInputPreviewLoaded(object sender, RoutedEventArgs e) { ParentContainer?.OnInputPreviewLoaded(sender, e); }
        protected void OnInputPreviewDoubleClick(object sender, MouseButtonEventArgs e) { ParentContainer?.OnInputPreviewDoubleClick(sender, e); }
        protected void OnNetworkSnapShotClicked(object sender, EventArgs e) { ParentContainer?.OnNetworkSnapShotClicked(sender, e); }
        protected void OnShowAsAlphaClicked(object sender, EventArgs e) { ParentContainer?.OnShowAsAlphaClicked(sender, e); }
        protected void OnNetProgramInputLoaded(object sender, RoutedEventArgs e) { ParentContainer?.OnNetProgramInputLoaded(sender, e); }
        protected void OnFullFramePreviewLoaded(object sender, RoutedEventArgs e) { ParentContainer?.OnFullFramePreviewLoaded(sender, e); }
        protected void OnScopesPreviewLoaded(object sender, RoutedEventArgs e) { ParentContainer?.OnScopesPreviewLoaded(sender, e); }
        protected void OnScopesInputPreviewClick(object sender, RoutedEventArgs e) { ParentContainer?.OnScopesInputPreviewClick(sender, e); }
        protected void OnScopesPreviewDoubleClick(object sender, MouseButtonEventArgs e) { ParentContainer?.OnScopesPreviewDoubleClick(sender, e); }
        protected void OnScopesColorClicked(object sender, RoutedEventArgs e) { ParentContainer?.OnScopesColorClicked(sender, e); }
        protected void OnProcampPopupOpened(object sender, EventArgs e) { ParentContainer?.OnProcampPopupOpened(sender, e); }
        protected void OnSkypeTXExternalLoaded(object sender, RoutedEventArgs e) { ParentContainer?.OnSkypeTXExternalLoaded(sender, e); }
    }
}
