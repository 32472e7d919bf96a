/*
 * A WPF user control that holds the settings a host binds for one screen: its workspace, title and
 * title bar flag, audio, positioning and overlay view models, and picture settings such as
 * brightness, procamp and auto color. Values are stored in dependency properties, so XAML and
 * hosts read and write them through bindings rather than fields. The owning window is passed to
 * the constructor and kept read-only. Beyond storage, the only logic is that clearing Workspace
 * forces ShowTitleBar on. The static change callback routes that change to an overridable instance
 * method.
 */
using System.Windows.Controls;
using Components.UI.RemoteCapture.Workspaces;
using Components.UI.Styles;
using Components.UI.Shortcuts;
using Components.UI.Ext;
using System.Windows;
using Framework.UI.Video.AutoColor;
using Components.UI.Config;
using Framework.UI.Video.AudioMixer;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// Interaction logic for vgascreen.xaml
    /// </summary>
    public partial class VGAScreen : UserControl
    {
        /// <summary>
        /// Set once in the constructor and exposed read-only through ParentWindow; nothing here
        /// replaces it.
        /// </summary>
        private Window m_ParentWindow;

        public VGAScreen(Window parentWindow)
        {
            // Stored before InitializeComponent, so ParentWindow already returns the window if
            // anything run during XAML loading reads it.
            m_ParentWindow = parentWindow;
            this.InitializeComponent();
        }

        public Window ParentWindow { get { return m_ParentWindow; } }

        public WorkspaceBase Workspace
        {
            get { return (WorkspaceBase)GetValue(WorkspaceProperty); }
            set { SetValue(WorkspaceProperty, value); }
        }

        /// <summary>
        /// The default is null and WPF calls the change callback only when the effective value
        /// changes, so clearing an already-null workspace does not fire it and does not reset
        /// ShowTitleBar.
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty =
            DependencyProperty.Register("Workspace", typeof(WorkspaceBase), typeof(VGAScreen), new UIPropertyMetadata(null, OnWorkspaceChanged));

        public bool ShowTitleBar
        {
            get { return (bool)GetValue(ShowTitleBarProperty); }
            set { SetValue(ShowTitleBarProperty, value); }
        }

        /// <summary>
        /// By the time this runs the new value is stored, so Workspace returns it. A null workspace
        /// forces ShowTitleBar to true, while a non-null one leaves the current title bar setting
        /// as it is. Derived controls can override this to add their own reaction.
        /// </summary>
        protected virtual void OnWorkspaceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (Workspace == null)
            {
                ShowTitleBar = true;
            }
        }

        /// <summary>
        /// Static callback required by the metadata; it casts the sender back to VGAScreen and
        /// hands off to the overridable instance method, ignoring any other object type.
        /// </summary>
        private static void OnWorkspaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VGAScreen screen = d as VGAScreen;
            if (screen == null) return;
            screen.OnWorkspaceChanged(e);
        }

        /// <summary>
        /// Defaults to false with no change callback, so a screen whose Workspace is never set
        /// shows no title bar; it turns true only when a workspace is assigned and later cleared.
        /// </summary>
        public static readonly DependencyProperty ShowTitleBarProperty =
            DependencyProperty.Register("ShowTitleBar", typeof(bool), typeof(VGAScreen), new UIPropertyMetadata(false));


        private static void OnShowTitleBarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            VGAScreen screen = d as VGAScreen;
            if (screen == null) return;

            screen.ShowTitleBar = false;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string rather than null, so bindings reading Title get text even
        /// when none is assigned.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(VGAScreen), new UIPropertyMetadata(string.Empty));

        

        public OverlayAudioGainViewModel OverlayAudioGainVM
        {
            get { return (OverlayAudioGainViewModel)GetValue(OverlayAudioGainVMProperty); }
            set { SetValue(OverlayAudioGainVMProperty, value); }
        }

        /// <summary>
        /// This and the following view model, VU level and controller properties default to null;
        /// the control only stores them, so anything bound to them must cope with null until a host
        /// assigns a value.
        /// </summary>
        public static readonly DependencyProperty OverlayAudioGainVMProperty =
                DependencyProperty.Register("OverlayAudioGainVM", typeof(OverlayAudioGainViewModel), typeof(VGAScreen), new UIPropertyMetadata(null));


        public VuLevel VULevel
        {
            get { return (VuLevel)GetValue(VULevelProperty); }
            set { SetValue(VULevelProperty, value); }
        }

        public static readonly DependencyProperty VULevelProperty =
                DependencyProperty.Register("VULevel", typeof(VuLevel), typeof(VGAScreen), new UIPropertyMetadata(null));


        public DSKPositioningViewModel PositioningVM
        {
            get { return (DSKPositioningViewModel)GetValue(PositioningVMProperty); }
            set { SetValue(PositioningVMProperty, value); }
        }

        public static readonly DependencyProperty PositioningVMProperty =  DependencyProperty.Register("PositioningVM", typeof(DSKPositioningViewModel), typeof(VGAScreen), new UIPropertyMetadata(null));



        public ExternalInputSourceController OverlayVideoSourceController
        {
            get { return (ExternalInputSourceController)GetValue(OverlayVideoSourceControllerProperty); }
            set { SetValue(OverlayVideoSourceControllerProperty, value); }
        }

        public static readonly DependencyProperty OverlayVideoSourceControllerProperty =
                DependencyProperty.Register("OverlayVideoSourceController", typeof(ExternalInputSourceController), typeof(VGAScreen), new UIPropertyMetadata(null));


        public float Brightness
        {
            get { return (float)GetValue(BrightnessProperty); }
            set { SetValue(BrightnessProperty, value); }
        }

        /// <summary>
        /// The default is written as a float literal because WPF checks the metadata default
        /// against the registered float type; a double such as 0.25 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty BrightnessProperty =
            DependencyProperty.Register("Brightness", typeof(float), typeof(VGAScreen), new UIPropertyMetadata(0.25f));

        public Framework.UI.Video.Procamp Procamp
        {
            get { return (Framework.UI.Video.Procamp)GetValue(ProcampProperty); }
            set { SetValue(ProcampProperty, value); }
        }

        public static readonly DependencyProperty ProcampProperty =
             DependencyProperty.Register("Procamp", typeof(Framework.UI.Video.Procamp), typeof(VGAScreen), new UIPropertyMetadata(null));

        

        public InputAutoColorConfig AutoColor
        {
            get { return (InputAutoColorConfig)GetValue(AutoColorProperty); }
            set { SetValue(AutoColorProperty, value); }
        }

        public static readonly DependencyProperty AutoColorProperty =
          DependencyProperty.Register("AutoColor", typeof(InputAutoColorConfig), typeof(VGAScreen), new UIPropertyMetadata(null));

        public bool StreamToggleVisible
        {
            get { return (bool)GetValue(StreamToggleVisibleProperty); }
            set { SetValue(StreamToggleVisibleProperty, value); }
        }

        /// <summary>
        /// StreamToggleVisible and EnableOverlayAudio both default to true, so they stay on unless
        /// a host turns them off.
        /// </summary>
        public static readonly DependencyProperty StreamToggleVisibleProperty =
            DependencyProperty.Register("StreamToggleVisible", typeof(bool), typeof(VGAScreen), new UIPropertyMetadata(true));

        public bool EnableOverlayAudio
        {
            get { return (bool)GetValue(EnableOverlayAudioProperty); }
            set { SetValue(EnableOverlayAudioProperty, value); }
        }

        public static readonly DependencyProperty EnableOverlayAudioProperty =
            DependencyProperty.Register("EnableOverlayAudio", typeof(bool), typeof(VGAScreen), new UIPropertyMetadata(true));

    }
}
