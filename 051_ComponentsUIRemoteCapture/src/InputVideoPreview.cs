/*
 * Shows one input's live preview with a product-specific layer of controls on top. The constructor
 * picks a control template by product type, applies it to HudContentControl and pulls its
 * storyboards; the rest of the class finds named parts inside that applied template. Dependency
 * properties carry the output, recorder, playback and source controllers that the handlers act on.
 * Mouse enter, move and left-button-up show the record, transport and overlay groups through their
 * storyboards, and mouse leave or an idle timer tick hides them, each guarded by its own flag.
 * Other handlers rename the output in place, record, play and stop, open the overlay and web
 * browser popups, select full-frame, drive talkback and set VU meter channel counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Framework.UI;
using Framework.UI.Video.CombineVideo;
using Framework.UI.Video.Network;
using Framework.UI.Video.Network.Output;
using Components.UI.Ext;
using Framework.UI.Video.Playback;
using Components.UI;
using Components.UI.Controls;
using Components.UI.Config;
using Components.UI.Styles;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Components.UI.WindowedControls;
using System.Windows.Forms;
using System.ComponentModel;
using Components.UI.RemoteCapture.Workspaces;
using System.IO;
using Components.UI.Shortcuts;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Orientation = System.Windows.Controls.Orientation;
using TextBox = System.Windows.Controls.TextBox;
using Components.UI.WebBrowser;
using Framework.UI.Video;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// Interaction logic for InputVideoPreview.xaml
    /// </summary> 
    public partial class InputVideoPreview : PreviewWindow
    {
        /// <summary>
        /// Raised with this preview as sender and empty args when the show-as-alpha control is
        /// clicked; with no subscribers the click does nothing.
        /// </summary>
        public event EventHandler ShowAsAlphaClick;
        /// <summary>
        /// Output whose Id is shown and edited as this preview's display name, and which names the
        /// warning shown when no record path is set.
        /// </summary>
        public static readonly DependencyProperty NetworkOutputConfigProperty =
            DependencyProperty.Register("NetworkOutputConfig", typeof(Output), typeof(PreviewWindow),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Recorder used for the record path and recording state when the app is not using the NDI
        /// recorder.
        /// </summary>
        public static readonly DependencyProperty RecorderConfigProperty =
            DependencyProperty.Register("RecorderConfig", typeof(Recorder), typeof(PreviewWindow),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// NDI recorder whose record model supplies the path and recording state when the app is
        /// using the NDI recorder.
        /// </summary>
        public static readonly DependencyProperty NDIRecorderConfigProperty =
          DependencyProperty.Register("NDIRecorderConfig", typeof(NDIRecorder), typeof(PreviewWindow),
                                      new UIPropertyMetadata(null));

        public static readonly DependencyProperty CombineVideoInputProperty =
            DependencyProperty.Register("CombineVideoInput", typeof(Input), typeof(PreviewWindow),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Backing store for ExtInputVideoSourceController; the event subscription that keeps
        /// WebBrowserButtonVisible current is made only in the CLR setter.
        /// </summary>
        public static readonly DependencyProperty ExtInputVideoSourceControllerProperty =
            DependencyProperty.Register("ExtInputVideoSourceController", typeof(ExternalInputSourceController), typeof(PreviewWindow),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty ExtInputAudioSourceControllerProperty =
            DependencyProperty.Register("ExtInputAudioSourceController", typeof(ExternalInputSourceController), typeof(PreviewWindow),
                                        new UIPropertyMetadata(null));

        public static readonly DependencyProperty PlaybackControllerProperty =
            DependencyProperty.Register("PlaybackController", typeof(PlaybackController), typeof(PreviewWindow),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Controller of the overlay source; SetPlayerState plays or stops its media file player to
        /// follow the DSK toggle.
        /// </summary>
        public static readonly DependencyProperty OverlayVideoSourceControllerProperty =
            DependencyProperty.Register("OverlayVideoSourceController", typeof(ExternalInputSourceController), typeof(PreviewWindow),
                                        new UIPropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so the full-frame button shows unless a binding or caller turns it
        /// off.
        /// </summary>
        public static readonly DependencyProperty ShowFullFrameButtonProperty =
            DependencyProperty.Register("ShowFullFrameButton", typeof(bool), typeof(PreviewWindow),
                                        new UIPropertyMetadata(true));

        /// <summary>
        /// Registered under the name "MixerOutputAudioVM", which bindings must use rather than the
        /// field's name.
        /// </summary>
        public static readonly DependencyProperty MixerOutputAudioViewModelProperty =
            DependencyProperty.Register("MixerOutputAudioVM", typeof(MixerOutputAudioViewModel), typeof(InputVideoPreview),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so the DSK overlay shows unless turned off.
        /// </summary>
        public static readonly DependencyProperty ShowDSKOverlayProperty =
            DependencyProperty.Register("ShowDSKOverlay", typeof(bool), typeof(PreviewWindow),
                                        new UIPropertyMetadata(true));

        /// <summary>
        /// Defaults to false and is switched on only while the selected video source is an HTML
        /// source.
        /// </summary>
        public static readonly DependencyProperty WebBrowserButtonVisibleProperty =
          DependencyProperty.Register("WebBrowserButtonVisible", typeof(bool), typeof(InputVideoPreview),
                                      new UIPropertyMetadata(false));
        /// <summary>
        /// Defaults to false; this class never writes it itself.
        /// </summary>
        public static readonly DependencyProperty TalkbackEngagedProperty =
            DependencyProperty.Register("TalkbackEngaged", typeof(bool), typeof(InputVideoPreview),
                                        new UIPropertyMetadata(false));
        /// <summary>
        /// True when the current talkback press is a hold: the button is checked on mouse down and
        /// unchecked on mouse up; false for a Ctrl+left click, which leaves the button's own
        /// toggling alone.
        /// </summary>
        private bool m_holdingTalkback = false;

        /// <summary>
        /// The preview's place among the inputs of its workspace (-1: none); the workspace tags the
        /// preview with its first input plus this index.
        /// </summary>
        public static readonly DependencyProperty TargetIndexProperty =
            DependencyProperty.Register("TargetIndex", typeof(int), typeof(InputVideoPreview),
                                        new UIPropertyMetadata(-1));

        public int TargetIndex
        {
            get { return (int)GetValue(TargetIndexProperty); }
            set { SetValue(TargetIndexProperty, value); }
        }

        /// <summary>
        /// Element named "PreviewGrid", or the control itself when no such element exists.
        /// </summary>
        private FrameworkElement m_PreviewArea;
        /// <summary>
        /// Element named "HudGrid"; stays null if the XAML has none.
        /// </summary>
        private FrameworkElement m_HudArea;
        /// <summary>
        /// Storyboards below are read from the applied template's resources by InitStoryboards; any
        /// whose key the template lacks stays null and is skipped when the groups are shown or
        /// hidden.
        /// </summary>
        private Storyboard m_MouseEnterStoryboard;
        private Storyboard m_MouseLeaveStoryboard;
        private Storyboard m_MouseEnterRecordToggleStoryboard;
        private Storyboard m_MouseLeaveRecordToggleStoryboard;
        private Storyboard m_MouseEnterTransportStoryboard;
        private Storyboard m_MouseLeaveTransportStoryboard;
        private Storyboard m_MouseEnterOverlayStoryboard;
        private Storyboard m_MouseLeaveOverlayStoryboard;
        /// <summary>
        /// Set only once ApplyIsoTemplate has applied a template, so it stays null when the
        /// template resource is missing and the show and hide methods then skip every storyboard.
        /// </summary>
        private ContentControl m_HUDContentControl;
        /// <summary>
        /// True between EnterDisplayNameEditMode and ExitDisplayNameEditMode; the key and focus
        /// handlers act only while it is set.
        /// </summary>
        private bool m_InTextEditMode;
        private OverlayConfigPanel m_OverlayConfigPanel;

        /// <summary>
        /// Timer whose ticks call OnMouseTimerTick to hide the control groups once the user has
        /// been idle.
        /// </summary>
        protected DispatcherTimer m_MouseTimer;
        /// <summary>
        /// Each flag records whether its group was last shown (true) or hidden (false); all start
        /// true so the first hide request runs its storyboard.
        /// </summary>
        private bool m_MouseTransportStoryboardEnabled = true;
        private bool m_MouseRecordToggleStoryboardEnabled = true;
        private bool m_MouseOverlayStoryboardEnabled = true;
        /// <summary>
        /// Loads the XAML, then finds the preview and HUD areas and applies the product template
        /// before wiring sub-control events, so those events attach to the template's parts. In
        /// design mode it stops after InitializeComponent, leaving areas, template and storyboards
        /// unset.
        /// </summary>
        public InputVideoPreview()
            : base()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Fall back to the control itself so PreviewArea is never null outside design mode.
            m_PreviewArea = FindName("PreviewGrid") as FrameworkElement;

            if (m_PreviewArea == null)
            {
                m_PreviewArea = this;
            }

            m_HudArea = FindName("HudGrid") as FrameworkElement;

            // Must run before SetSubControlEvents, which works against the applied template.
            ApplyIsoTemplate();

            SetSubControlEvents();
        }

        /// <summary>
        /// Gets the network output configuration.
        /// </summary>
        /// <value>The network output configuration.</value>
        public Output NetworkOutputConfig
        {
            get
            {
                return (Output)GetValue(NetworkOutputConfigProperty);
            }

            set
            {
                SetValue(NetworkOutputConfigProperty, value);
            }
        }

        /// <summary>
        /// Gets the recorder configuration.
        /// </summary>
        /// <value>The recorder configuration.</value>
        public Recorder RecorderConfig
        {
            get
            {
                return (Recorder)GetValue(RecorderConfigProperty);
            }

            set
            {
                SetValue(RecorderConfigProperty, value);
            }
        }

        public NDIRecorder NDIRecorderConfig
        {
            get
            {
                return (NDIRecorder)GetValue(NDIRecorderConfigProperty);
            }

            set
            {
                SetValue(NDIRecorderConfigProperty, value);
            }
        }

        public Input CombineVideoInput
        {
            get
            {
                return (Input)GetValue(CombineVideoInputProperty);
            }

            set
            {
                SetValue(CombineVideoInputProperty, value);
            }
        }

        public ExternalInputSourceController ExtInputVideoSourceController
        {
            get
            {
                return (ExternalInputSourceController)GetValue(ExtInputVideoSourceControllerProperty);
            }

            // Assigning through this property is the only path that moves the
            // SelectedSourceChanged subscription; a value set by binding or SetValue skips this
            // setter. With null, only the old controller is unsubscribed.
            set
            {
                // first unsubscribe if there is a previous ExternalInputSourceController
                var extInputVideoSourceController = ExtInputVideoSourceController;
                if (extInputVideoSourceController != null)
                {
                    extInputVideoSourceController.SelectedSourceChanged -= OnExtInputVideoSourceControllerSelectedSourceChange;
                }

                // then subscribe to any change in SelectedSource
                if (value != null)
                {
                    value.SelectedSourceChanged += OnExtInputVideoSourceControllerSelectedSourceChange;
                    // Runs the handler once at once so WebBrowserButtonVisible matches the new
                    // controller's current source before any change event arrives.
                    OnExtInputVideoSourceControllerSelectedSourceChange(value, new DependencyPropertyChangedEventArgs());
                }

                SetValue(ExtInputVideoSourceControllerProperty, value);
            }
        }

        public ExternalInputSourceController OverlayVideoSourceController
        {
            get
            {
                return (ExternalInputSourceController)GetValue(OverlayVideoSourceControllerProperty);
            }

            set
            {
                SetValue(OverlayVideoSourceControllerProperty, value);
            }
        }

        public ExternalInputSourceController ExtInputAudioSourceController
        {
            get
            {
                return (ExternalInputSourceController)GetValue(ExtInputAudioSourceControllerProperty);
            }

            set
            {
                SetValue(ExtInputAudioSourceControllerProperty, value);
            }
        }

        public MixerOutputAudioViewModel MixerOutputAudioVM
        {
            get
            {
                return (MixerOutputAudioViewModel)GetValue(MixerOutputAudioViewModelProperty);
            }

            set
            {
                SetValue(MixerOutputAudioViewModelProperty, value);
            }
        }

        public PlaybackController PlaybackController
        {
            get
            {
                return (PlaybackController)GetValue(PlaybackControllerProperty);
            }

            set
            {
                SetValue(PlaybackControllerProperty, value);
            }
        }

        public bool ShowFullFrameButton
        {
            get
            {
                return (bool)GetValue(ShowFullFrameButtonProperty);
            }

            set
            {
                SetValue(ShowFullFrameButtonProperty, value);
            }
        }

        public bool WebBrowserButtonVisible
        {
            get
            {
                return (bool)GetValue(WebBrowserButtonVisibleProperty);
            }

            set
            {
                SetValue(WebBrowserButtonVisibleProperty, value);
            }
        }

        public bool ShowDSKOverlay
        {
            get
            {
                return (bool)GetValue(ShowDSKOverlayProperty);
            }

            set
            {
                SetValue(ShowDSKOverlayProperty, value);
            }
        }

        /// <summary>
        /// Gets the preview area
        /// </summary>
        public override FrameworkElement PreviewArea
        {
            get { return m_PreviewArea; }
        }

        /// <summary>
        /// Gets the hud area
        /// </summary>
        public override FrameworkElement HudArea
        {
            get { return m_HudArea; }
        }

        public OverlayConfigPanel OverlayConfigPanel
        {
            get
            {
                return m_OverlayConfigPanel;
            }

            set
            {
                m_OverlayConfigPanel = value;
            }
        }

        /// <summary>
        /// Looks up "ConfigGearToggleButton" in the applied HUD template; null when no template is
        /// applied or the template has no such toggle button.
        /// </summary>
        public override ToggleButton ConfigurationButton
        {
            get
            {
                if (HudContentControl.Template == null)
                {
                    return null;
                }

                var button = HudContentControl.Template.FindName("ConfigGearToggleButton", HudContentControl) as ToggleButton;
                return button;
            }
        }

        /// <summary>
        /// True only when the template holds a Grid named "IsConfigGearAndCameraInsidePreview" and
        /// has no gear toggle button; a template with both returns false.
        /// </summary>
        public override bool IsConfigGearAndCameraInsidePreview
        {
            get
            {
                if (HudContentControl.Template == null)
                {
                    return false;
                }

                return (
                    (HudContentControl.Template.FindName(
                            "IsConfigGearAndCameraInsidePreview",
                            HudContentControl)
                        is Grid)
                    && (ConfigurationButton == null)
                );
            }
        }

        /// <summary>
        /// Grid named "Source_Name_grid" inside the applied HUD template, or null.
        /// </summary>
        public override Grid SourceNameGrid
        {
            get
            {
                if (HudContentControl.Template == null)
                {
                    return null;
                }

                var button = HudContentControl.Template.FindName("Source_Name_grid", HudContentControl) as Grid;
                return button;
            }
        }

        /// <summary>
        /// Toggle named "Overlay_Config_toggle" in the applied HUD template;
        /// OnOverlayConfigPopupClosed unbinds the overlay popup from it.
        /// </summary>
        public ToggleButton OverlayConfigButton
        {
            get
            {
                if (HudContentControl.Template == null)
                {
                    return null;
                }

                var button = HudContentControl.Template.FindName("Overlay_Config_toggle", HudContentControl) as ToggleButton;
                return button;
            }
        }

        public override Storyboard MouseEnterStoryboard
        {
            get { return m_MouseEnterStoryboard; }
        }

        public override Storyboard MouseLeaveStoryboard
        {
            get { return m_MouseLeaveStoryboard; }
        }

        public override ContentControl HUDContentControl
        {
            get { return m_HUDContentControl; }
        }
        /// <summary>
        /// Reads the "/features/show_alpha_matte" setting and compares it case-sensitively with
        /// "true", so "true" gives true while "True", "1" or a missing value give false.
        /// </summary>
        public bool ShowAlphaMatteFeature
        {
            get
            {
                bool ret = string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/show_alpha_matte"), "true") == 0 ? true : false;
                return ret;
            }
        }
        public bool TalkbackEngaged
        {
            get
            {
                return (bool)GetValue(TalkbackEngagedProperty);
            }
            set
            {
                SetValue(TalkbackEngagedProperty, value);
            }
        }
        /// <summary>
        /// Applies the iso template.
        /// </summary>
        private void ApplyIsoTemplate()
        {
            var tempName = "";
            // Set Name of Control Templates
            if (m_App.IsoProductType == IsoProductType.CONNECT)
            {
                tempName = "CONNECTTemplate";
            }
            else if (m_App.IsoProductType == IsoProductType.Connect4K)
            {
                tempName = "CONNECT4KTemplate";
            }
            else if (m_App.IsoProductType == IsoProductType.IsoCorder)
            {
                tempName = "NDIISOCORDERTemplate";
            }
            else if (m_App.IsoProductType == IsoProductType.VMC1IN)
            {
                tempName = "VMC1INTemplate";
            }
            else if (m_App.IsoProductType == IsoProductType.VMC1OUT)
            {
                tempName = "VMC1OUTTemplate";
            }
            else if (m_App.IsoProductType == IsoProductType.MDS1)
            {
                tempName = "MDS1Template";
            }
            else if (m_App.IsoProductType == IsoProductType.VS4000) // TALK SHOW
            {
                tempName = "VS4000TALKSHOWTemplate";
            }
            else
            {
                tempName = "IsoHudTemplate";
            }

            var template = FindResource(tempName) as ControlTemplate;
            if (template != null && template != HudContentControl.Template)
            {
                HudContentControl.Template = template;
                // Applying the template and updating layout before reading storyboards makes sure
                // the template's resources and named parts exist when InitStoryboards and the
                // FindName lookups run.
                HudContentControl.ApplyTemplate();
                HudContentControl.UpdateLayout();

                //FindName does not work with storyboards, Get the individual storyboards from the HUDContentControl
                InitStoryboards();

                m_HUDContentControl = HudContentControl;
            }
        }
        /// <summary>
        /// Initializes the storyboards.
        /// </summary>
        private void InitStoryboards()
        {
            if (HudContentControl.Template.Resources.Contains("MouseEnter_Gear"))
            {
                m_MouseEnterStoryboard = HudContentControl.FindResource("MouseEnter_Gear")
                    as Storyboard;
            }

            if (HudContentControl.Template.Resources.Contains("MouseExit_Gear"))
            {
                m_MouseLeaveStoryboard = HudContentControl.FindResource("MouseExit_Gear")
                    as Storyboard;
            }

            if (HudContentControl.Template.Resources.Contains("RecordGrid_MouseEnter"))
            {
                m_MouseEnterRecordToggleStoryboard = HudContentControl.FindResource("RecordGrid_MouseEnter")
                    as Storyboard;
            }

            if (HudContentControl.Template.Resources.Contains("RecordGrid_MouseLeave"))
            {
                m_MouseLeaveRecordToggleStoryboard = HudContentControl.FindResource("RecordGrid_MouseLeave")
                    as Storyboard;
            }

            if (HudContentControl.Template.Resources.Contains("TransportGrid_MouseEnter"))
            {
                m_MouseEnterTransportStoryboard = HudContentControl.FindResource("TransportGrid_MouseEnter")
                    as Storyboard;
            }

            if (HudContentControl.Template.Resources.Contains("TransportGrid_MouseLeave"))
            {
                m_MouseLeaveTransportStoryboard = HudContentControl.FindResource("TransportGrid_MouseLeave")
                    as Storyboard;
            }

            if (HudContentControl.Template.Resources.Contains("OverlayStack_MouseEnter"))
            {
                m_MouseEnterOverlayStoryboard = HudContentControl.FindResource("OverlayStack_MouseEnter")
                    as Storyboard;
            }

            if (HudContentControl.Template.Resources.Contains("OverlayStack_MouseLeave"))
            {
                m_MouseLeaveOverlayStoryboard = HudContentControl.FindResource("OverlayStack_MouseLeave")
                    as Storyboard;
            }
        }

        /// <summary>
        /// Leaves name editing for an edit element whose name ends in "Text"; the display element
        /// is found by removing those four characters, e.g. "NameLabelText" gives "NameLabel". With
        /// acceptValue the typed name is stored in NetworkOutputConfig.Id only when non-empty and
        /// unused by any other output; otherwise the old Id stays.
        /// </summary>
        private void ExitDisplayNameEditMode(FrameworkElement srcElement, bool acceptValue)
        {

            if (!srcElement.Name.EndsWith("Text"))
            {
                return;
            }

            var textBox = srcElement as System.Windows.Controls.TextBox;
            if (textBox != null && acceptValue && ValidateInputPreviewNames(srcElement)
                    && !string.IsNullOrEmpty(textBox.Text))
            {
                NetworkOutputConfig.Id = textBox.Text;
            }
            //switch back to text control.
            if (HudContentControl.Template == null)
            {
                return;
            }

            // The display element's name is the edit element's name minus the trailing "Text" that
            // EnterDisplayNameEditMode appended.
            var textControl = HudContentControl.Template.FindName(
                srcElement.Name.Substring(0, srcElement.Name.Length - 4), HudContentControl) as FrameworkElement;
            if (textControl == null)
            {
                return;
            }
            srcElement.Visibility = Visibility.Hidden;
            textControl.Visibility = Visibility.Visible;
            // The flag is cleared before keyboard focus is cleared, so a focus-loss handler call
            // that follows returns early instead of exiting a second time.
            m_InTextEditMode = false;
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// Returns false when the element is not a TextBox or its text matches any configured
        /// output's Id ignoring case, e.g. "Cam1" clashes with an output named "CAM1".
        /// </summary>
        private bool ValidateInputPreviewNames(FrameworkElement srcElement)
        {
            var textBox = srcElement as System.Windows.Controls.TextBox;
            if (textBox == null)
            {
                return false;
            }

            foreach (var output in theApp.NetworkOutputConfiguration.Outputs)
            {
                if (string.Equals(textBox.Text, output.Id, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A stop while playing stops the player; a stop while not playing recues it, so two stops
        /// in a row stop and then recue.
        /// </summary>
        private void TransportStop()
        {
            if (PlaybackController != null)
            {
                if (PlaybackController.Player.State.IsPlaying)
                {
                    PlaybackController.Player.Stop = true;
                }
                else
                {
                    PlaybackController.Player.Recue = true;
                }
            }
        }

        private void TransportPlay()
        {
            if (PlaybackController != null)
            {
                PlaybackController.Player.Play = true;
            }
        }

        /// <summary>
        /// Plays the overlay's media file when dskOn is true and stops it otherwise, using the
        /// player of the overlay's switcher input; non-media-file sources, a missing media model or
        /// a missing player do nothing.
        /// </summary>
        public void SetPlayerState(bool dskOn)
        {
            var overlaySourceController = OverlayVideoSourceController;
            if (overlaySourceController != null)
            {
                var overlaySourceType = overlaySourceController.GetSelectedSourceType();
                //Media File
                if (overlaySourceType == InputSourceType.MediaFile)
                {
                    //Get the media file model that holds information about the media file
                    var mediaFileModel = overlaySourceController.CurrentExternalSource as MediaFileModel;
                    if (mediaFileModel == null)
                    {
                        return;
                    }

                    //Get the player of the overlay's switcher input
                    var overlayPresentationPlayer = m_App.PlaybackSettings.Players[overlaySourceController.SwitcherIn];
                    if (overlayPresentationPlayer == null)
                    {
                        return;
                    }

                    if (dskOn)
                    {
                        mediaFileModel.PlayerPlay(overlayPresentationPlayer);
                    }
                    else
                    {
                        mediaFileModel.PlayerStop(overlayPresentationPlayer);
                    }
                }
            }
        }

        /// <summary>
        /// Shows (true) or hides (false) the transport group through its storyboard. A request
        /// matching the last state returns at once. A hide while the player is playing is refused
        /// and the flag stays true, so a later hide tries again once playback stops. The flag is
        /// updated even when no storyboard exists.
        /// </summary>
        public void ToggleTransportMouseStoryboards(bool enable)
        {
            if (m_MouseTransportStoryboardEnabled == enable)
            {
                return;
            }

            //don't hide transport if playing
            if (!enable && (PlaybackController != null) && (PlaybackController.PlayerState.IsPlaying))
            {
                return;
            }

            if (enable)
            {
                if (m_MouseEnterTransportStoryboard != null && HUDContentControl != null)
                {
                    m_MouseEnterTransportStoryboard.Begin(HUDContentControl, HUDContentControl.Template);
                }
            }
            else
            {
                if (m_MouseLeaveTransportStoryboard != null && HUDContentControl != null)
                {
                    m_MouseLeaveTransportStoryboard.Begin(HUDContentControl, HUDContentControl.Template);
                }
            }

            m_MouseTransportStoryboardEnabled = enable;
        }

        /// <summary>
        /// Same show and hide pattern as the transport group, without any playback guard: every
        /// hide that changes state runs.
        /// </summary>
        public void ToggleOverlayMouseStoryboards(bool enable)
        {
            if (m_MouseOverlayStoryboardEnabled == enable)
            {
                return;
            }

            if (enable)
            {
                if (m_MouseEnterOverlayStoryboard != null && HUDContentControl != null)
                {
                    m_MouseEnterOverlayStoryboard.Begin(HUDContentControl, HUDContentControl.Template);
                }
            }
            else
            {
                if (m_MouseLeaveOverlayStoryboard != null && HUDContentControl != null)
                {
                    m_MouseLeaveOverlayStoryboard.Begin(HUDContentControl, HUDContentControl.Template);
                }
            }

            m_MouseOverlayStoryboardEnabled = enable;
        }

        /// <summary>
        /// Shows or hides the record group; a hide is refused while recording, judged by the NDI
        /// record model when the app uses the NDI recorder and by RecorderConfig otherwise, with a
        /// missing config counting as not recording.
        /// </summary>
        public void ToggleRecordMouseStoryboards(bool enable)
        {
            if (m_MouseRecordToggleStoryboardEnabled == enable)
            {
                return;
            }

            //don't hide record if recording
            var isRecording = m_App.UsingNDIRecorder ? NDIRecorderConfig?.NDIRecordModel.IsRecording == true : RecorderConfig?.IsRecording == true;
            if (!enable && isRecording)
            {
                return;
            }

            if (enable)
            {
                if (m_MouseEnterRecordToggleStoryboard != null && HUDContentControl != null)
                {
                    m_MouseEnterRecordToggleStoryboard.Begin(HUDContentControl, HUDContentControl.Template);
                }
            }
            else
            {
                if (m_MouseLeaveRecordToggleStoryboard != null && HUDContentControl != null)
                {
                    m_MouseLeaveRecordToggleStoryboard.Begin(HUDContentControl, HUDContentControl.Template);
                }
            }

            m_MouseRecordToggleStoryboardEnabled = enable;
        }

        /// <summary>
        /// Shows the web browser button only when the controller's selected source type is HTML;
        /// the property is set through Dispatcher.Invoke so it is written on the control's thread
        /// whichever thread raises the change.
        /// </summary>
        private void OnExtInputVideoSourceControllerSelectedSourceChange(object sender, DependencyPropertyChangedEventArgs e)
        {
            ExternalInputSourceController extInputSourceController = (ExternalInputSourceController)sender;
            var isHtmlSource = extInputSourceController != null && extInputSourceController.GetSelectedSourceType() == InputSourceType.HTML;
            Dispatcher.Invoke(() =>
                {
                    WebBrowserButtonVisible = isHtmlSource;
                });
        }

        /// <summary>
        /// Acts only when the video source controller's selected source is HTML and its current
        /// source is an HtmlSourceModel. It reads the stored HTML options and cursor position,
        /// opens the web browser at the model's URL for this switcher input, and saves the returned
        /// config string back as the HTML source.
        /// </summary>
        protected void OnWebBrowserButtonToggled(object sender, RoutedEventArgs e)
        {
            var extInputSourceController = ExtInputVideoSourceController;
            if (extInputSourceController == null || extInputSourceController.GetSelectedSourceType() != InputSourceType.HTML)
            {
                return;
            }
            var model = extInputSourceController.CurrentExternalSource as HtmlSourceModel;
            if (model == null)
            {
                return;
            }
            int htmlOption = 0;
            int mouseXPos = 0;
            int mouseYPos = 0;
            bool focusEnabled = false;
            extInputSourceController.GetHtmlProperties(out htmlOption, out mouseXPos, out mouseYPos, out focusEnabled);
            int inputNum = extInputSourceController.SwitcherIn;

            var configStr = Components.UI.WebBrowser.Controller.OpenWebBrowser(Application.Current.MainWindow, inputNum,
                model.URL, mouseXPos, mouseYPos, focusEnabled, true, true, m_App.FlowicsHasMaxResolution, 3840, 2160, true, false, false, null);

            extInputSourceController.AddOrUpdateHtmlSource(configStr, false, 0, null);
        }

        private void OnDskOverlayToggleClicked(object sender, RoutedEventArgs e)
        {
            var button = sender as ToggleButton;
            if (button == null)
            {
                return;
            }

            // IsChecked is read with Value, so the toggle must be two-state: checked plays the
            // overlay media, unchecked stops it.
            SetPlayerState(button.IsChecked.Value);
        }

        private void OnClosePopupClicked(object sender, RoutedEventArgs e)
        {
            var dependencyObject = sender as DependencyObject;
            if (dependencyObject != null)
            {
                UiUtils.CloseParentPopup(dependencyObject);
            }
        }

        /// <summary>
        /// Opens the overlay config popup below the clicked toggle, bound to the overlay view model
        /// chosen by the preview number from this control's Tag. It does nothing without a panel or
        /// with a Tag that is not a non-empty string.
        /// </summary>
        private void OnOverlayConfigToggleClicked(object sender, RoutedEventArgs e)
        {
            var button = sender as ToggleButton;
            if (button == null)
            {
                return;
            }

            if (m_OverlayConfigPanel != null)
            {
                var tag = Tag as string;
                if (string.IsNullOrEmpty(tag))
                {
                    return;
                }

                var switcherPreviewNum = GetSwitcherPreviewNum(tag);
                UiUtils.BindPopupToToggleButton(button, m_OverlayConfigPanel.OverlayConfigPopup);
                m_OverlayConfigPanel.DataContext = m_App.OverlayConfigViewModels[switcherPreviewNum];

                // Removing before adding keeps at most one Closed subscription from this handler
                // however many times the toggle is clicked.
                m_OverlayConfigPanel.OverlayConfigPopup.Closed -= OnOverlayConfigPopupClosed;
                m_OverlayConfigPanel.OverlayConfigPopup.Closed += OnOverlayConfigPopupClosed;

                // Offsets and placement are reset on every open so the popup anchors directly
                // below this toggle whatever settings it held before.
                m_OverlayConfigPanel.OverlayConfigPopup.VerticalOffset = 0;
                m_OverlayConfigPanel.OverlayConfigPopup.HorizontalOffset = 0;
                m_OverlayConfigPanel.OverlayConfigPopup.PlacementRectangle = Rect.Empty;
                m_OverlayConfigPanel.OverlayConfigPopup.PlacementTarget = button;
                m_OverlayConfigPanel.OverlayConfigPopup.Placement = PlacementMode.Bottom;
                    
                if (!m_OverlayConfigPanel.OverlayConfigPopup.IsOpen)
                {
                    m_OverlayConfigPanel.OverlayConfigPopup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Undoes the toggle binding and drops its own Closed subscription, pairing each open from
        /// OnOverlayConfigToggleClicked with one cleanup.
        /// </summary>
        protected void OnOverlayConfigPopupClosed(object sender, EventArgs e)
        {
            var popup = sender as Popup;

            if (popup == null)
            {
                return;
            }

            UiUtils.UnbindPopupToToggleButton(OverlayConfigButton, m_OverlayConfigPanel.OverlayConfigPopup);
            popup.Closed -= OnOverlayConfigPopupClosed;
        }

        /// <summary>
        /// Finds the workspace that contains this preview, then among the main window's full-frame
        /// workspaces with the same primary flag selects the one whose Tag string equals this
        /// preview's Tag. Outside a workspace, or when the app window is not that window type, it
        /// does nothing.
        /// </summary>
        private void OnFullFrameButtonClicked(object sender, RoutedEventArgs e)
        {
            var inputVideoPreview = this;

            var parent = UiUtils.GetVisualParent<WorkspaceBase>(inputVideoPreview);
            if (parent == null)
            {
                return;
            }

            var isPrimaryWorkspace = (bool?)parent.IsPrimaryWorkspace;

            if (m_App.Window is TeldeFenWindow window)
            {
                // current workspace viewmodels
                var fullFrameWorkspaces = window.FullFrameWorkspaces.Where(x => x?.IsPrimaryWorkspace == isPrimaryWorkspace.Value).ToList();

                for (int i = 0; i < fullFrameWorkspaces.Count; i++)
                {
                    if (fullFrameWorkspaces[i] is FullFrameWorkspace fullFrameWorkspace)
                    {
                        fullFrameWorkspace.IsSelected = fullFrameWorkspace.IsSelected ? true : false;
                        if (fullFrameWorkspace.Tag.ToString() == inputVideoPreview.Tag.ToString())
                        {
                            fullFrameWorkspace.OnSelectFullFrameWorkspace(isPrimaryWorkspace);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the tooltip from the Tag, e.g. a Tag of 3 gives "Alpha Matte for Input 3".
        /// </summary>
        private void OnAlphaMatteToggleMouseEnter(object sender, MouseEventArgs e)
        {
            var button = sender as ToggleButton;
            if (button == null)
            {
                return;
            }

            var inputPreviewWindow = this;
            if (inputPreviewWindow == null)
            {
                return;
            }

            button.ToolTip = $"Alpha Matte for Input {inputPreviewWindow.Tag.ToString()}";
        }

        /// <summary>
        /// The record path comes from the NDI record model when the app uses the NDI recorder,
        /// otherwise from RecorderConfig. An empty or unknown path shows the warning dialog and
        /// unchecks the toggle without starting anything.
        /// </summary>
        private void OnRecordToggleButtonClicked(object sender, RoutedEventArgs e)
        {
            var button = sender as ToggleButton;
            if (button == null)
            {
                return;
            }

            var recordPath = string.Empty;

            if (m_App.UsingNDIRecorder)
            {
                if (NDIRecorderConfig != null)
                {
                    recordPath = NDIRecorderConfig.NDIRecordModel.RecordPath;
                }
            }
            else
            {
                if (RecorderConfig != null)
                {
                    recordPath = RecorderConfig.Path;
                }
            }

            if (string.IsNullOrEmpty(recordPath))
            {
                ShowRecordPathNotSetWarningDialog(NetworkOutputConfig.Id);
                button.IsChecked = false;
                return;
            }
            else
            {
                try
                {
                    // A path containing the system drive root, e.g. "C:\" inside "C:\Captures",
                    // posts a notice but recording still starts.
                    var rootDrive = System.IO.Path.GetPathRoot(Environment.SystemDirectory);
                    if (!string.IsNullOrEmpty(recordPath) && !string.IsNullOrEmpty(rootDrive) && recordPath.Contains(rootDrive))
                    {
                        ShowRecordWarningOnRootDrive();
                    }

                    int monitorID = GetSwitcherPreviewNum(Tag.ToString());
                    // A null IsChecked counts as checked, so it starts recording; unchecked stops
                    // it for the monitor numbered from this preview's Tag.
                    if (button.IsChecked.GetValueOrDefault(true))
                    {
                        SmartDriveMonitor.Instance.StartRecording(monitorID);
                    }
                    else
                    {
                        SmartDriveMonitor.Instance.StopRecording(monitorID);
                    }
                }
                catch
                {

                }
            }
        }

        private void ShowRecordWarningOnRootDrive()
        {
            var message = "Please note: the system drive can be used for brief tests, but is not suitable\r\nfor normal capture purposes. Please select an external storage volume.";
            NotificationSystem.Instance.AddMessage(message, PriorityLevel.High, false, false);
        }

        /// <summary>
        /// ToggleButton has already flipped IsChecked before Click is raised, so flipping it again
        /// here restores the state it had before the click.
        /// </summary>
        private void OnStreamToggleButtonClicked(object sender, RoutedEventArgs e)
        {
            var button = sender as ToggleButton;
            if (button != null)
            {
                button.IsChecked = !button.IsChecked.Value;
            }
        }

        /// <summary>
        /// With shortcut support, play goes through the shortcut system instead of the player: the
        /// input prefix format is filled with the preview number plus one, so preview number 0
        /// triggers the shortcut for input 1 with "_play" appended.
        /// </summary>
        private void TransportPlay(object sender, EventArgs e)
        {
            if (m_App.SupportsShortcuts)
            {
                var inNum = GetSwitcherPreviewNum(this.Tag.ToString());
                var shortcutStr = string.Format(ShortcutManager.InputPrefixFormat, inNum + 1) + "_play";
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(shortcutStr);
            }
            else
            {
                TransportPlay();
            }
        }

        /// <summary>
        /// Stop follows the same routing as play, with "_stop" appended to the shortcut name, or
        /// falls back to TransportStop without shortcut support.
        /// </summary>
        private void TransportStop(object sender, EventArgs e)
        {
            if (m_App.SupportsShortcuts)
            {
                var inNum = GetSwitcherPreviewNum(this.Tag.ToString());
                var shortcutStr = string.Format(ShortcutManager.InputPrefixFormat, inNum + 1) + "_stop";
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(shortcutStr);
            }
            else
            {
                TransportStop();
            }
        }

        /// <summary>
        /// Names in the warning the tab where the record path is set, chosen by product type;
        /// product types not listed leave the tab name empty in the formatted message.
        /// </summary>
        protected void ShowRecordPathNotSetWarningDialog(string name)
        {
            var outputBtnName = string.Empty;
            if (m_App.IsoProductType == IsoProductType.VMC1IN || m_App.IsoProductType == IsoProductType.Unknown)
            {
                outputBtnName = Framework.UI.Localization.LocalizedString.GetStringResource("Output_Tab");
            }
            else if (m_App.IsoProductType == IsoProductType.IsoCorder)
            {
                outputBtnName = Framework.UI.Localization.LocalizedString.GetStringResource("Source_Tab");
            }
            else if (m_App.IsoProductType == IsoProductType.VMC1OUT)
            {
                outputBtnName = Framework.UI.Localization.LocalizedString.GetStringResource("Setup_Tab");
            }
            else if(m_App.IsoProductType == IsoProductType.VS4000) // TALK SHOW
            {
                outputBtnName = Framework.UI.Localization.LocalizedString.GetStringResource("Record_Tab");
            }

            string message = string.Format(Framework.UI.Localization.LocalizedString.GetStringResource("RecordWarningMessageTxt"),name,outputBtnName);
            WarningDialogModel dialog = DialogModel.OpenDialog(
                new WarningDialogModel("Warning", message, "OK", Visibility.Visible), m_App.Window) as WarningDialogModel;
        }

        #region DisplayNameKeyboardSupport

        /// <summary>
        /// Swaps the clicked display element for its edit element, found by appending "Text" to its
        /// name, focuses it and fills it with the current output Id with all text selected. Without
        /// an applied template or a matching edit element nothing changes.
        /// </summary>
        protected void EnterDisplayNameEditMode(object sender, MouseButtonEventArgs e)
        {
            var srcElement = sender as FrameworkElement;

            if (srcElement == null)
            {
                return;
            }

            if (HudContentControl.Template == null)
            {
                return;
            }

            var editElement = HudContentControl.Template.FindName(
                srcElement.Name + "Text", HudContentControl) as FrameworkElement;

            if (editElement == null)
            {
                return;
            }

            srcElement.Visibility = Visibility.Hidden;
            editElement.Visibility = Visibility.Visible;
            m_InTextEditMode = true;
            editElement.Focus();

            var textBox = editElement as System.Windows.Controls.TextBox;
            if (textBox != null)
            {
                textBox.Text = !string.IsNullOrEmpty(NetworkOutputConfig.Id)
                    ? NetworkOutputConfig.Id : string.Empty;
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Enter keeps the typed name and Escape discards it; both leave edit mode. Other keys, and
        /// any key outside edit mode, pass through.
        /// </summary>
        protected void DisplayNameEditModeKeyPress(object sender, KeyEventArgs e)
        {
            var srcElement = sender as FrameworkElement;

            if (!m_InTextEditMode || srcElement == null)
            {
                return;
            }

            if (e.Key == Key.Enter)
            {
                ExitDisplayNameEditMode(srcElement, true);
            }
            else if (e.Key == Key.Escape)
            {
                ExitDisplayNameEditMode(srcElement, false);
            }
        }

        /// <summary>
        /// Losing focus while editing keeps the typed name, the same as pressing Enter.
        /// </summary>
        protected void DisplayNameEditModeLostFocus(object sender, RoutedEventArgs e)
        {
            var srcElement = sender as FrameworkElement;

            if (!m_InTextEditMode || srcElement == null)
            {
                return;
            }

            ExitDisplayNameEditMode(srcElement, true);
        }

        protected void OnHudGridPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void OnShowAsAlphaClicked(object sender, RoutedEventArgs e)
        {
            if (ShowAsAlphaClick != null)
            {
                ShowAsAlphaClick(this, EventArgs.Empty);

            }

        }

        protected virtual void OnNetworkSnapShotClicked(object sender, RoutedEventArgs e)
        {
            TriggerGrabClicked();
        }

        /// <summary>
        /// A left click without Ctrl, or any other mouse button, is a hold: the button is checked
        /// and captures the mouse so the release is seen even off the button. A Ctrl+left click is
        /// not a hold and leaves the button's own toggling in place.
        /// </summary>
        private void OnTalkbackMouseDown(object sender, MouseButtonEventArgs e)
        {
            var button = sender as OnyxToggleButton;
            if (button == null)
            {
                return;
            }
            m_holdingTalkback = e.ChangedButton != MouseButton.Left || ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control);
            if (m_holdingTalkback )
            {
                button.IsChecked = true;
                Mouse.Capture(button);
            }
        }

        /// <summary>
        /// Ends a hold by unchecking and releasing capture; after a Ctrl+left click the button
        /// keeps whatever state its own toggling gave it.
        /// </summary>
        private void OnTalkbackMouseUp(object sender, MouseButtonEventArgs e)
        {
            var button = sender as OnyxToggleButton;
            if (button == null)
            {
                return;
            }
            if (m_holdingTalkback)
            {
                button.IsChecked = false;
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Hides all three groups once NativeMethods.GetIdleTime reports more than 7000; record and
        /// transport stay visible while recording or playing.
        /// </summary>
        private void OnMouseTimerTick(object sender, EventArgs e)
        {
            if (NativeMethods.GetIdleTime() > 7000)
            {
                ToggleRecordMouseStoryboards(false);
                ToggleTransportMouseStoryboards(false);
                ToggleOverlayMouseStoryboards(false);
            }
        }

        /// <summary>
        /// Any left-button release, like mouse enter and move, shows all three groups again.
        /// </summary>
        private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ToggleRecordMouseStoryboards(true);
            ToggleTransportMouseStoryboards(true);
            ToggleOverlayMouseStoryboards(true);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            ToggleRecordMouseStoryboards(true);
            ToggleTransportMouseStoryboards(true);
            ToggleOverlayMouseStoryboards(true);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            ToggleRecordMouseStoryboards(true);
            ToggleTransportMouseStoryboards(true);
            ToggleOverlayMouseStoryboards(true);
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            ToggleRecordMouseStoryboards(false);
            ToggleTransportMouseStoryboards(false);
            ToggleOverlayMouseStoryboards(false);
            base.OnMouseLeave(e);
        }

        #endregion //DisplayNameKeyboardSupport

        /// <summary>
        /// Reads the channel flags after the click and corrects the others so 16 channels imply 8
        /// and 8 imply 4. Clearing 4 clears 8 and 16; setting 8 sets 4, clearing it clears 16;
        /// setting 16 sets 4 and 8. Buttons with other names change nothing.
        /// </summary>
        private void OnVUMeterClicked(object sender, RoutedEventArgs e)
        {
            var button = sender as OnyxToggleButton;

            if (button == null)
            {
                return;
            }

            if (button.Name == "VuMeter")
            {
                if (!Has4ChannelsVuMeters)
                {
                    Has8ChannelsVuMeters = false;
                    Has16ChannelsVuMeters = false;
                }
            }
            else if (button.Name == "VuMeterExtra")
            {
                if (Has8ChannelsVuMeters)
                {
                    Has4ChannelsVuMeters = true;
                }
                else 
                {
                    Has16ChannelsVuMeters = false;                
                }
            }
            else if (button.Name == "VuMeterExtra2")
            {
                if (Has16ChannelsVuMeters)
                {
                    Has4ChannelsVuMeters = true;
                    Has8ChannelsVuMeters = true;                
                }
            }
        }
    }
}
