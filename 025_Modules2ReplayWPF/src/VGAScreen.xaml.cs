/*
 * A user control that keeps the main window it was built for and derives two display flags from
 * its Workspace dependency property. A change to Workspace makes WPF call the static callback,
 * which forwards to the overridable instance method. That method shows the title bar unless the
 * workspace is full screen and copies whether the workspace has clip angle previews. Both flags
 * keep their registered defaults until Workspace first changes.
 */
using System.Windows;
using System.Windows.Controls;
using Modules2.Replay.WPF.Workspaces;

namespace Modules2.Replay.WPF
{
	public partial class VGAScreen : UserControl
	{
        private MainWindow m_ParentWindow;

        public VGAScreen(MainWindow parentWindow)
        {
            // The parent window is stored before InitializeComponent, so it is already set while
            // the XAML content is being built.
            this.m_ParentWindow = parentWindow;

            this.InitializeComponent();
        }

        public MainWindow ParentWindow { get { return m_ParentWindow; } }




        /// <summary>
        /// The callback named here resolves to the static two-argument OnWorkspaceChanged, because
        /// only that overload fits PropertyChangedCallback; the instance overload is reached
        /// through it.
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty =
            DependencyProperty.Register("Workspace", typeof(WorkspaceBase), typeof(VGAScreen), new UIPropertyMetadata(null, OnWorkspaceChanged));

        public WorkspaceBase Workspace
        {
            get { return (WorkspaceBase)GetValue(WorkspaceProperty); }
            set { SetValue(WorkspaceProperty, value); }
        }

        /// <summary>
        /// Derived classes can override this. With no workspace the title bar is shown and previews
        /// are off; otherwise a full-screen workspace hides the title bar.
        /// </summary>
        protected virtual void OnWorkspaceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (this.Workspace == null)
            {
                this.ShowTitleBar = true;
                this.ContainsClipAnglePreviews = false;
            }
            else
            {
                this.ShowTitleBar = !this.Workspace.IsFullScreen;
                this.ContainsClipAnglePreviews = this.Workspace.ContainsClipAnglePreviews();
            }
        }

        public static readonly DependencyProperty ShowTitleBarProperty =
            DependencyProperty.Register("ShowTitleBar", typeof(bool), typeof(VGAScreen), new UIPropertyMetadata(false));

        public bool ShowTitleBar
        {
            get { return (bool)GetValue(ShowTitleBarProperty); }
            set { SetValue(ShowTitleBarProperty, value); }
        }

        /// <summary>
        /// The default is true, but a change to a null Workspace sets it to false.
        /// </summary>
        public static readonly DependencyProperty ContainsClipAnglePreviewsProperty =
            DependencyProperty.Register("ContainsClipAnglePreviews", typeof(bool), typeof(VGAScreen), new UIPropertyMetadata(true));


        public bool ContainsClipAnglePreviews
        {
            get { return (bool)GetValue(ContainsClipAnglePreviewsProperty); }
            // The setter is private, so only the workspace change logic can set this flag.
            private set { SetValue(ContainsClipAnglePreviewsProperty, value); }
        }


      
        private static void OnWorkspaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VGAScreen vgaScreen = d as VGAScreen;
            if (vgaScreen == null)
                return;

            vgaScreen.OnWorkspaceChanged(e);
        }

        private static void OnShowTitleBarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VGAScreen vgaScreen = d as VGAScreen;
            if (vgaScreen == null)
                return;

            vgaScreen.ShowTitleBar = vgaScreen.Workspace.IsFullScreen;
        }



	}
}
