/*
 * Places a WPF preview tile for the switcher. The control works out where its preview area sits on
 * the main window and writes that rectangle, together with source, audio and scope selections,
 * into the application's SwitcherDisplaySettings entries. On load it appends Windows entries for
 * its main and optional picture-in-picture sources. On size, visibility and VU-meter changes it
 * recomputes and pushes the edits through a ChangeBlock loop that repeats until ChangedAndSync
 * succeeds. Subclasses supply the preview area, HUD, gear button and storyboards through virtual
 * properties and must call SetSubControlEvents. Mouse handling hit-tests the gear and camera
 * corners against the same rectangle to fade overlays, open the configuration popup, raise Click
 * or raise NetworkSnapShotClick.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Framework.UI.Video;
using Framework.UI.Video.AutoColor;
using Framework.UI.Video.Switcher.DisplaySettings;
using System.Windows.Threading;

namespace Components.UI.RemoteCapture
{
	/// <summary>
	/// Base class for preview tiles; derived kinds are told apart by runtime type tests in
	/// UpdatePreviewSource, and each tile edits the VideoSource, PIPVideoSource and Scopes entries
	/// it is given or allocates in OnLoaded.
	/// </summary>
	public class PreviewWindow : UserControl
	{
		/// <summary>
		/// Dependency properties registered in the static constructor; each CLR wrapper below reads
		/// and writes through GetValue/SetValue, so bindings and code share one value store.
		/// </summary>
		public static readonly DependencyProperty HasOverlaysProperty;
		public static readonly DependencyProperty ShowAlphaMatteToggleProperty;
		public static readonly RoutedEvent ClickEvent;
		public static readonly DependencyProperty VideoSourceProperty;
		public static readonly DependencyProperty ScopesProperty;
		public static readonly DependencyProperty CurrentScopesWindowProperty;
		public static readonly DependencyProperty ProcampProperty;
		public static readonly DependencyProperty AutoColorProperty;
		public static readonly DependencyProperty ConfigurationPopupProperty;
		public static readonly DependencyProperty IsSelectedProperty;
		public static readonly DependencyProperty Has4ChannelsVuMetersProperty;
		public static readonly DependencyProperty Has8ChannelsVuMetersProperty;
		public static readonly DependencyProperty Has16ChannelsVuMetersProperty;
		public static readonly DependencyProperty IsSmallPreviewProperty;
		public static readonly DependencyProperty ConfigurationButtonVisibleProperty;
		public static readonly DependencyProperty RecordToggleVisibleProperty;
		public static readonly DependencyProperty StreamToggleVisibleProperty;
		public static readonly DependencyProperty ShowIndicatorProperty;
		public static readonly DependencyProperty ShowTransportControlProperty;
		public static readonly DependencyProperty StreamControllerProperty;

		/// <summary>
		/// Picture-in-picture: PIPVideoWanted makes OnLoaded append a second Windows entry, PIPTag
		/// supplies its row, and PIPVideoSource receives a rectangle inside the main one.
		/// </summary>
		public static readonly DependencyProperty PIPVideoWantedProperty;
		public static readonly DependencyProperty PIPVideoSourceProperty;
		public static readonly DependencyProperty PIPTagProperty;
		/// <summary>
		/// Taken from Application.Current in the constructor and left null in design mode;
		/// OnLoaded, UpdatePreviewRects and the mouse hit tests dereference it.
		/// </summary>
		protected RemoteCaptureApp m_App;
		/// <summary>
		/// Row used for the tag "Net"; with 4 inputs at construction a "Net" tag maps to row 4.
		/// </summary>
		protected int m_NetInputOffset;
		/// <summary>
		/// Last state applied by ToggleMouseStoryboards, so repeated enter and move events do not
		/// restart the fade storyboard.
		/// </summary>
		private bool m_MouseStoryboardEnabled;

		/// <summary>
		/// Point in window coordinates compared with the preview rectangle by the gear, camera and
		/// preview hit tests; nothing in this class writes it, and (0,0) counts as no position,
		/// making all three tests return false.
		/// </summary>
		public Point MouseCoords = new Point(0, 0);

		public PreviewWindow()
		{
			// Returns before touching Application.Current so the designer can build the control;
			// m_App and m_NetInputOffset then keep their defaults.
			if (DesignerProperties.GetIsInDesignMode(this))
				return;
			m_App = Application.Current as RemoteCaptureApp;

			// If this PreviewWindow control is subclassed and changes its own size, it should
			// live in its own parent and manage its own invalidation to avoid possibility of
			// infinite layout loop.
			SizeChanged += (sender, sizeInfo) =>
			{
				if (PreviewArea != this)
					PreviewArea.InvalidateMeasure();
			};

			// Captured once, so later changes to NumInputs do not move the "Net" row.
			m_NetInputOffset = m_App.NumInputs;

			Focusable = true; // so this class can catch keys.
		}

		static PreviewWindow()
		{
			// Bubbling routed event raised by OnClick, so containers can handle clicks from any
			// tile inside them.
			ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble,
				typeof(RoutedEventHandler), typeof(PreviewWindow));

			PropertyMetadata hasOverlaysPropertyMetadata = new UIPropertyMetadata(false);
			HasOverlaysProperty =
				DependencyProperty.Register("HasOverlays", typeof(bool),
				typeof(PreviewWindow), hasOverlaysPropertyMetadata);

			PropertyMetadata showAlphaMatteToggleMetadata = new UIPropertyMetadata(false);
			ShowAlphaMatteToggleProperty =
				DependencyProperty.Register("ShowAlphaMatteToggle", typeof(bool),
				typeof(PreviewWindow), showAlphaMatteToggleMetadata);

			PropertyMetadata videoSourcePropertyMetadata = new UIPropertyMetadata(null);
			VideoSourceProperty =
				DependencyProperty.Register("VideoSource", typeof(VideoSource),
				typeof(PreviewWindow), videoSourcePropertyMetadata);

			PropertyMetadata videoPIPSourcePropertyMetadata = new UIPropertyMetadata(null);
			PIPVideoSourceProperty =
				DependencyProperty.Register("PIPVideoSource", typeof(VideoSource),
				typeof(PreviewWindow), videoPIPSourcePropertyMetadata);

			PropertyMetadata PIPTagMetadata = new UIPropertyMetadata(null);
			PIPTagProperty =
				DependencyProperty.Register("PIPTag", typeof(object),
				typeof(PreviewWindow), PIPTagMetadata);

			PropertyMetadata hasPIPVideoMetadata = new UIPropertyMetadata(false);
			PIPVideoWantedProperty =
					DependencyProperty.Register("PIPVideoWanted", typeof(bool),
					typeof(PreviewWindow), hasPIPVideoMetadata);

			PropertyMetadata scopesPropertyMetadata = new UIPropertyMetadata(null);
			ScopesProperty =
				DependencyProperty.Register("Scopes", typeof(ScopesVisual),
				typeof(PreviewWindow), scopesPropertyMetadata);

			PropertyMetadata currentScopesWindowPropertyMetadata = new UIPropertyMetadata(null);
			CurrentScopesWindowProperty =
					DependencyProperty.Register("CurrentScopesWindow", typeof(ScopesWindow),
							typeof(PreviewWindow), currentScopesWindowPropertyMetadata);

			PropertyMetadata proampMetadata = new UIPropertyMetadata(null);
			ProcampProperty =
				DependencyProperty.Register("Procamp", typeof(Procamp),
				typeof(PreviewWindow), proampMetadata);

			PropertyMetadata autoColorMetadata = new UIPropertyMetadata(null);
			AutoColorProperty =
				DependencyProperty.Register("AutoColor", typeof(InputAutoColorConfig),
				typeof(PreviewWindow), autoColorMetadata);

			FrameworkPropertyMetadata configurationPopupMetadata = new FrameworkPropertyMetadata(null);
			ConfigurationPopupProperty =
				DependencyProperty.Register("ConfigurationPopup", typeof(Popup),
				typeof(PreviewWindow), configurationPopupMetadata);

			PropertyMetadata isSelectedPropertyMetadata = new UIPropertyMetadata(false);
			IsSelectedProperty =
				DependencyProperty.Register("IsSelected", typeof(bool),
				typeof(PreviewWindow), isSelectedPropertyMetadata);

			// The three VU properties share VuChannelsChanged, so toggling any of them re-sends
			// the audio selection through UpdatePreviewSource; only four channels is on by
			// default.
			PropertyMetadata has4ChannelsVuMetersPropertyMetadata = new UIPropertyMetadata(true,
				  new PropertyChangedCallback(VuChannelsChanged));
			Has4ChannelsVuMetersProperty =
				DependencyProperty.Register("Has4ChannelsVuMeters", typeof(bool),
				typeof(PreviewWindow), has4ChannelsVuMetersPropertyMetadata);

			PropertyMetadata has8ChannelsVuMetersPropertyMetadata = new UIPropertyMetadata(false,
				new PropertyChangedCallback(VuChannelsChanged));
			Has8ChannelsVuMetersProperty =
				DependencyProperty.Register("Has8ChannelsVuMeters", typeof(bool),
				typeof(PreviewWindow), has8ChannelsVuMetersPropertyMetadata);

			PropertyMetadata has16ChannelsVuMetersPropertyMetadata = new UIPropertyMetadata(false,
				new PropertyChangedCallback(VuChannelsChanged));
			Has16ChannelsVuMetersProperty =
				DependencyProperty.Register("Has16ChannelsVuMeters", typeof(bool),
				typeof(PreviewWindow), has16ChannelsVuMetersPropertyMetadata);

			PropertyMetadata isSmallPreviewPropertyMetadata = new UIPropertyMetadata(false);
			IsSmallPreviewProperty =
				DependencyProperty.Register("IsSmallPreview", typeof(bool),
				typeof(PreviewWindow), isSmallPreviewPropertyMetadata);

			// These visibility flags all default to true.
			FrameworkPropertyMetadata configurationButtonVisibleMetadata = new FrameworkPropertyMetadata(true);
			ConfigurationButtonVisibleProperty =
				DependencyProperty.Register("ConfigurationButtonVisible", typeof(bool),
				typeof(PreviewWindow), configurationButtonVisibleMetadata);

			FrameworkPropertyMetadata recordToggleVisibleMetadata = new FrameworkPropertyMetadata(true);
			RecordToggleVisibleProperty =
				DependencyProperty.Register("RecordToggleVisible", typeof(bool),
				typeof(PreviewWindow), recordToggleVisibleMetadata);

			FrameworkPropertyMetadata streamToggleVisibleMetadata = new FrameworkPropertyMetadata(true);
			StreamToggleVisibleProperty =
				DependencyProperty.Register("StreamToggleVisible", typeof(bool),
				typeof(PreviewWindow), streamToggleVisibleMetadata);

			FrameworkPropertyMetadata showIndicatorMetadata = new FrameworkPropertyMetadata(true);
			ShowIndicatorProperty =
				DependencyProperty.Register("ShowIndicator", typeof(bool),
				typeof(PreviewWindow), showIndicatorMetadata);

			FrameworkPropertyMetadata showTransportControlMetadata = new FrameworkPropertyMetadata(true);
			ShowTransportControlProperty =
				DependencyProperty.Register("ShowTransportControl", typeof(bool),
				typeof(PreviewWindow), showTransportControlMetadata);

			PropertyMetadata streamControllerProperty = new UIPropertyMetadata(null);
			StreamControllerProperty =
				DependencyProperty.Register("StreamController", typeof(Components.UI.Controls.DynamicBindableObject),
				typeof(PreviewWindow), streamControllerProperty);
		}

		/// <summary>
		/// Stores handlers in the routed event system rather than a delegate field, so they run
		/// when OnClick raises ClickEvent on this element.
		/// </summary>
		public event RoutedEventHandler Click
		{
			add { AddHandler(ClickEvent, value); }
			remove { RemoveHandler(ClickEvent, value); }
		}

		/// <summary>
		/// Raised by TriggerGrabClicked when a left-button release lands on the camera corner.
		/// </summary>
		public event EventHandler NetworkSnapShotClick;

		public RemoteCaptureApp theApp
		{
			get { return m_App; }
		}

		public bool HasOverlays
		{
			get { return (bool)GetValue(HasOverlaysProperty); }
			set { SetValue(HasOverlaysProperty, value); }
		}

		// WORKAROUND: Show the alpha matte toggle button despite HasOverlays == false,
		// so that when the user toggles alpha matte on, it generates the UsrCmdApplyRecording
		// command (which the switcher handles because TheMode supports ShowsAlpha == true),
		// and then when the switcher uploads the recording, the preview window sets
		// HasOverlays == true, which binds the button's IsChecked, so its UI shows the proper
		// state.
		public bool ShowAlphaMatteToggle
		{
			get { return (bool)GetValue(ShowAlphaMatteToggleProperty); }
			set { SetValue(ShowAlphaMatteToggleProperty, value); }
		}

		public VideoSource VideoSource
		{
			get { return (VideoSource)GetValue(VideoSourceProperty); }
			set { SetValue(VideoSourceProperty, value); }
		}

		public VideoSource PIPVideoSource
		{
			get { return (VideoSource)GetValue(PIPVideoSourceProperty); }
			set { SetValue(PIPVideoSourceProperty, value); }
		}

		public object PIPTag
		{
			get { return (object)GetValue(PIPTagProperty); }
			set { SetValue(PIPTagProperty, value); }
		}

		public bool PIPVideoWanted
		{
			get { return (bool)GetValue(PIPVideoWantedProperty); }
			set { SetValue(PIPVideoWantedProperty, value); }
		}

		public ScopesVisual Scopes
		{
			get { return (ScopesVisual)GetValue(ScopesProperty); }
			set { SetValue(ScopesProperty, value); }
		}

		public ScopesWindow CurrentScopesWindow
		{
			get { return (ScopesWindow)GetValue(CurrentScopesWindowProperty); }
			set { SetValue(CurrentScopesWindowProperty, value); }
		}

		public Procamp Procamp
		{
			get { return (Procamp)GetValue(ProcampProperty); }
			set { SetValue(ProcampProperty, value); }
		}

		public InputAutoColorConfig AutoColor
		{
			get { return (InputAutoColorConfig)GetValue(AutoColorProperty); }
			set { SetValue(AutoColorProperty, value); }
		}

		public Popup ConfigurationPopup
		{
			get { return (Popup)GetValue(ConfigurationPopupProperty); }
			set { SetValue(ConfigurationPopupProperty, value); }
		}

		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		public bool Has4ChannelsVuMeters
		{
			get { return (bool)GetValue(Has4ChannelsVuMetersProperty); }
			set { SetValue(Has4ChannelsVuMetersProperty, value); }
		}

		public bool Has8ChannelsVuMeters
		{
			get { return (bool)GetValue(Has8ChannelsVuMetersProperty); }
			set { SetValue(Has8ChannelsVuMetersProperty, value); }
		}

		public bool Has16ChannelsVuMeters
		{
			get { return (bool)GetValue(Has16ChannelsVuMetersProperty); }
			set { SetValue(Has16ChannelsVuMetersProperty, value); }
		}

		public bool IsSmallPreview
		{
			get { return (bool)GetValue(IsSmallPreviewProperty); }
			set { SetValue(IsSmallPreviewProperty, value); }
		}

		public bool ConfigurationButtonVisible
		{
			get { return (bool)GetValue(ConfigurationButtonVisibleProperty); }
			set { SetValue(ConfigurationButtonVisibleProperty, value); }
		}

		public int GearLength // width and height of the drawn gear graphic
		{
			get { return 28; }
		}

		public int CameraLength // width of the drawn camera graphic
		{
			get { return 28; }
		}

		public int CameraHeight // height of the drawn camera graphic
		{
			get { return 22; }
		}

		public bool RecordToggleVisible
		{
			get { return (bool)GetValue(RecordToggleVisibleProperty); }
			set { SetValue(RecordToggleVisibleProperty, value); }
		}

		public bool StreamToggleVisible
		{
			get { return (bool)GetValue(StreamToggleVisibleProperty); }
			set { SetValue(StreamToggleVisibleProperty, value); }
		}

		public bool ShowIndicator
		{
			get { return (bool)GetValue(ShowIndicatorProperty); }
			set { SetValue(ShowIndicatorProperty, value); }
		}

		public bool ShowTransportControl
		{
			get { return (bool)GetValue(ShowTransportControlProperty); }
			set { SetValue(ShowTransportControlProperty, value); }
		}

		/// <summary>
		/// Element whose bounds define the video rectangle; when a subclass returns an inner
		/// element, its SizeChanged is also routed to OnSizeChanged.
		/// </summary>
		public virtual FrameworkElement PreviewArea
		{
			get { return this; }
		}

		/// <summary>
		/// Virtual hooks that return null here; ToggleMouseStoryboards and OnConfigButtonToggled
		/// check the storyboards, HUD control and source name grid for null before use.
		/// </summary>
		public virtual FrameworkElement HudArea
		{
			get { return null; }
		}

		public virtual ToggleButton ConfigurationButton
		{
			get { return null; }
		}

		/// <summary>
		/// When true, gear and camera visibility is driven through the VideoSource.WindowSettings
		/// alphas in OnMouseMove instead of through storyboards.
		/// </summary>
		public virtual bool IsConfigGearAndCameraInsidePreview
		{
			get { return false; }
		}

		public virtual Grid SourceNameGrid
		{
			get { return null; }
		}

		public virtual Storyboard MouseEnterStoryboard
		{
			get { return null; }
		}

		public virtual Storyboard MouseLeaveStoryboard
		{
			get { return null; }
		}

		public bool IsPreviewEnabled
		{
			// GetPreviewRect gives up unless this holds; the 0.01 threshold treats collapsed or
			// not yet measured layout as disabled.
			get { return (IsVisible && ActualHeight > 0.01 && ActualWidth > 0.01); }
		}

		/// <summary>
		/// Row returned by GetSwitcherPreviewNum for tags that are neither numeric nor "Net", and
		/// the scope row in UpdatePreviewSource after clamping at 0.
		/// </summary>
		public int PreviousScopeInput { get; set; }

		public virtual ContentControl HUDContentControl
		{
			get { return null; }
		}

		public Components.UI.Controls.DynamicBindableObject StreamController {
			get { return (Components.UI.Controls.DynamicBindableObject)GetValue (StreamControllerProperty); }
			set { SetValue (StreamControllerProperty, value); }
		}


		/// <summary>
		/// Raises the args as given; OnMouseLeftButtonUp reads their Handled flag afterwards.
		/// </summary>
		public virtual void OnClick(RoutedEventArgs e)
		{
			RaiseEvent(e);
		}

		/// <summary>
		/// Re-runs UpdatePreviewSource so GetAudioType is evaluated with the new channel flags; the
		/// cast guard skips anything that is not a PreviewWindow.
		/// </summary>
		private static void VuChannelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			PreviewWindow p = d as PreviewWindow;
			if (p != null)
				p.UpdatePreviewSource();
		}

		/// <summary>
		/// The base constructor never calls this, so a subclass that skips it never allocates a
		/// VideoSource in OnLoaded and never updates rectangles on resize or visibility change;
		/// each call adds the handlers again, so call it once.
		/// </summary>
		protected void SetSubControlEvents()
		{
			Loaded += OnLoaded;
			SizeChanged += OnSizeChanged;
			IsVisibleChanged += OnIsVisibleChanged;

			// PreviewArea can change size independently of this control, and OnSizeChanged accepts
			// it as a sender.
			if (PreviewArea != this)
				PreviewArea.SizeChanged += OnSizeChanged;
		}

		/// <summary>
		/// Maps a tag's text to a switcher row: null or empty gives -1, digits parse directly ("3"
		/// gives 3), "Net" gives m_NetInputOffset, and any other text gives PreviousScopeInput.
		/// </summary>
		public int GetSwitcherPreviewNum(string previewName)
		{
			if (string.IsNullOrEmpty(previewName))
				return -1;

			int result;
			if (!int.TryParse(previewName, out result))
				result = (previewName == "Net") ? m_NetInputOffset : PreviousScopeInput;

			return result;
		}

		/// <summary>
		/// Evaluated on every access; only the text "true" in any letter case returns true, and a
		/// missing value or any other text selects the ST variants in UpdatePreviewSource.
		/// </summary>
		public bool VirtualInputIsoMonitors
    {
        get
        {
            return "true".Equals(FrameWork.Versions.CLR.Access.Setting("/features/isos_for_virtual_inputs"), StringComparison.OrdinalIgnoreCase);
        }
    }
		/// <summary>
		/// Writes the source, row and audio selection for this tile and recomputes rectangles. It
		/// returns true when VideoSource or Scopes is not set yet, so nothing is written. It
		/// returns false when the runtime type is none of the known kinds, although the rectangles
		/// are still updated then.
		/// </summary>
		public virtual bool UpdatePreviewSource()
		{
			if (VideoSource == null || Scopes == null)
				return true;
			bool retValue = true;
			// The ChangeBlock groups the edits, and a false result from ChangedAndSync reruns the
			// whole body, so every step inside must give the same result when repeated.
			using (RootViewModel.ChangeBlock cb = new RootViewModel.ChangeBlock(VideoSource.Owner))
			{
				do
				{
					// A new preview subclass must match one of these type tests, or it falls
					// through to retValue = false.
					if (this is InputVideoPreview || this is NetInputVideoPreview || this is FullFrameVideoPreview)
					{
						// Tag must be non-null here; video and audio both take the row parsed from
						// its text.
						int rowNum = GetSwitcherPreviewNum(Tag.ToString());
            VideoSource.VideoType = VirtualInputIsoMonitors ? FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum.IT_VIRTUAL_ISOMONITOR : FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum.ST_VIRTUAL_ISOMONITOR;
						VideoSource.VideoRowNum = rowNum;
						// Full-frame previews carry no audio; the other input previews take their
						// channel layout from GetAudioType.
						VideoSource.AudioType = this is FullFrameVideoPreview ? FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.NONE : GetAudioType();
						VideoSource.AudioRowNum = rowNum;
						// This initializes PIP video source to a typical selection
						// of the next higher input on Programs, and can be overwritten.
						if (PIPVideoSource != null && PIPTag != null)
						{
							int PIPRowNum = GetSwitcherPreviewNum(PIPTag.ToString());
							PIPVideoSource.VideoType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum.ST_VIRTUAL_ISOMONITOR;
							PIPVideoSource.VideoRowNum = PIPRowNum;
						}

					}
					else if (this is WaveformVectorscopeControl)
					{
						string tag = Tag.ToString(); // "waveform" or "vectorscope"
						// Any tag other than "waveform" selects the vectorscope; scope views use
						// no row and no audio, hence -1 and NONE.
						VideoSource.VideoType = (tag == "waveform") ? FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum.WAVEFORM : FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum.VECTORSCOPE;
						VideoSource.VideoRowNum = -1;
						VideoSource.AudioType = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.NONE;
						VideoSource.AudioRowNum = -1;
						// Points CurrentScopesWindow at the Scopes child that matches the tag.
						CurrentScopesWindow = (tag == "waveform") ? Scopes.Waveform : Scopes.Vectorscope;
            Scopes.ScopesType = this.VirtualInputIsoMonitors ? FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Types.scopes_source_enum.IT_VIRTUAL_ISOMONITOR : FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Types.scopes_source_enum.ST_VIRTUAL_ISOMONITOR;
						// A negative PreviousScopeInput, such as -1, is clamped to row 0.
						Scopes.ScopesRowNumber = ((this as WaveformVectorscopeControl).PreviousScopeInput < 0) ? 0 : (this as WaveformVectorscopeControl).PreviousScopeInput;
					}
					else
						retValue = false;

					// Runs for every kind, including unknown ones, so the rectangle stays current
					// even when no selection was written.
					UpdatePreviewRects();

				} while (!VideoSource.Owner.ChangedAndSync(cb)); // This pushes the changes to the switcher.
			}
			return retValue;
		}

		/// <summary>
		/// Picks the widest layout that is both requested and available, where each flag counts
		/// only if AudioProperties.NoChannels reaches its size. With 8 channels and all three flags
		/// set, has16 is false while has4 and has8 are true, giving FOUR_EIGHT_CHANNELS. With only
		/// Has8 set it gives EIGHT_CHANNELS, and with none set it stays NONE.
		/// </summary>
		protected FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum GetAudioType()
		{
			FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum retVal = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.NONE;
			bool has4 = Has4ChannelsVuMeters && Components.UI.Config.AudioProperties.NoChannels >= 4;
			bool has8 = Has8ChannelsVuMeters && Components.UI.Config.AudioProperties.NoChannels >= 8;
			bool has16 = Has16ChannelsVuMeters && Components.UI.Config.AudioProperties.NoChannels >= 16;

			if (has16)
				retVal = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.SIXTEEN_CHANNELS;
			else if (has8 && has4)
				retVal = FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.FOUR_EIGHT_CHANNELS;
			else if (has4 || has8)
				retVal = has8 ? FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.EIGHT_CHANNELS : FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum.FOUR_CHANNELS;

			return retVal;
		}

		/// <summary>
		/// Converts the preview area's position on the main window into scaled pixels and, if
		/// present, places the PIP. The GetPreviewRect result is not checked, so when the preview
		/// is hidden or has no size the Rect stays empty and all four edges become 0.
		/// </summary>
		public void UpdatePreviewRects()
		{
			// Set the preview rect of the video source to computed screen position
			// of the preview area to the DXGISwitcher.
			// Position is relative to top left corner of containing RemoteCapture window.

			// Screen DPI adjustment.
			Rect stupidRect = new Rect();
			GetPreviewRect(this, ref stupidRect, m_App.Window);

			// PrimaryDpi is divided by 100, so a value of 150 scales by 1.5; a left edge of 11
			// becomes (int)16.5 = 16, truncated toward zero.
			double screenDPIScale = (double)Framework.UI.Graphics.Display.PrimaryDpi / (double)100;
			VideoSource.Rect.Top = (int)(stupidRect.Top * screenDPIScale);
			VideoSource.Rect.Left = (int)(stupidRect.Left * screenDPIScale);
			VideoSource.Rect.Right = (int)(stupidRect.Right * screenDPIScale);
			VideoSource.Rect.Bottom = (int)(stupidRect.Bottom * screenDPIScale);


			if (PIPVideoSource != null) // PIP positioning
			{

				// The PIP is a third of the main size, centred in its bottom-right quadrant. For a
				// 600x300 rect at the origin, PIP is 200x100, offsets are 300 and 150 and deltas
				// 100 and 50. That gives Left 600-300+50 = 350, Top 300-150+25 = 175, Right 550
				// and Bottom 275.
				int rectWidth = (VideoSource.Rect.Right - VideoSource.Rect.Left);
				int rectHeight = (VideoSource.Rect.Bottom - VideoSource.Rect.Top);
				int PIPWidth = rectWidth / 3; // these 3 and 2 values could be props to customize
				int PIPHeight = rectHeight / 3;
				int offsetWidth = rectWidth / 2;
				int offsetHeight = rectHeight / 2;
				int deltaWidth = offsetWidth - PIPWidth;
				int deltaHeight = offsetHeight - PIPHeight;
				PIPVideoSource.Rect.Top = VideoSource.Rect.Bottom - offsetHeight + deltaHeight / 2;
				PIPVideoSource.Rect.Left = VideoSource.Rect.Right - offsetWidth + deltaWidth / 2;
				PIPVideoSource.Rect.Bottom = PIPVideoSource.Rect.Top + PIPHeight;
				PIPVideoSource.Rect.Right = PIPVideoSource.Rect.Left + PIPWidth;

			}
		}

		/// <summary>
		/// Fades the HUD in or out once per change of state, driven by the enter, move and leave
		/// overrides.
		/// </summary>
		public void ToggleMouseStoryboards(bool enabled)
		{
			if (m_MouseStoryboardEnabled == enabled)
			{
				/* No change */
				return;
			}
			// Leaving is ignored while this tile's own popup is open, since OpenConfigurationPopup
			// sets the popup's Tag to the tile. The state stays enabled, so the next leave tries
			// again.
			if (!enabled && (ConfigurationPopup != null) && ConfigurationPopup.IsOpen && ((FrameworkElement)ConfigurationPopup.Tag == this))
			{
				/* Ignore mouse leave if config popup is open */
				return;
			}

			if (IsConfigGearAndCameraInsidePreview)
			{
				/* No need to toggle, maybe the computed opacity will change, 
                 * but to not change the state */
				m_MouseStoryboardEnabled = enabled;
				return;
			}

			if (enabled)
			{
				/* Fade in gear on "mouse enter" */
				if (MouseEnterStoryboard != null && HUDContentControl != null)
					MouseEnterStoryboard.Begin(HUDContentControl, HUDContentControl.Template);
			}
			else
			{
				/* Fade out the gear on "mouse leave" */
				if (MouseLeaveStoryboard != null && HUDContentControl != null)
					MouseLeaveStoryboard.Begin(HUDContentControl, HUDContentControl.Template);
			}
			// Recorded even when a storyboard or the HUD control was missing, so the next call
			// with the same value returns early.
			m_MouseStoryboardEnabled = enabled;
		}

		/// <summary>
		/// Opens the popup for this tile beside placementTarget, and does nothing when no popup is
		/// set; fromDoubleClick becomes IgnoreMouseActivity on a DoubleClickPopup.
		/// </summary>
		public void OpenConfigurationPopup(bool fromDoubleClick,
					UIElement placementTarget, PlacementMode placementMode)
		{
			if (ConfigurationPopup == null)
				return;

			// Removing before adding keeps exactly one Closed subscription, however many times the
			// popup is reopened.
			ConfigurationPopup.Closed -= OnConfigPopupClosed;
			ConfigurationPopup.Closed += OnConfigPopupClosed;

			// Reset so that only placementTarget and placementMode decide the position, whatever
			// an earlier opening set.
			ConfigurationPopup.VerticalOffset = 0;
			ConfigurationPopup.HorizontalOffset = 0;
			ConfigurationPopup.PlacementRectangle = Rect.Empty;
			ConfigurationPopup.PlacementTarget = placementTarget;
			ConfigurationPopup.Placement = placementMode;
			// Marks the owning tile; ToggleMouseStoryboards compares it with this to keep the HUD
			// shown while the popup is open.
			ConfigurationPopup.Tag = this;

			// Bound on every opening and unbound again in OnConfigPopupClosed.
			UiUtils.BindPopupToToggleButton(ConfigurationButton, ConfigurationPopup);

			if (ConfigurationPopup is Components.UI.Controls.DoubleClickPopup popup)
			{
				popup.IgnoreMouseActivity = fromDoubleClick;
			}

			if (!ConfigurationPopup.IsOpen)
				ConfigurationPopup.IsOpen = true;
		}

		/// <summary>
		/// Undoes what OpenConfigurationPopup attached: the button binding and this Closed handler.
		/// </summary>
		protected void OnConfigPopupClosed(object sender, EventArgs e)
		{
			Popup p = sender as Popup;
			if (p == null)
				return;
			UiUtils.UnbindPopupToToggleButton(ConfigurationButton, ConfigurationPopup);
			p.Closed -= OnConfigPopupClosed;
		}


		/// <summary>
		/// Enter and every move both request the enabled state; ToggleMouseStoryboards turns the
		/// repeats into no-ops.
		/// </summary>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			ToggleMouseStoryboards(true);
			base.OnMouseEnter(e);
		}


		protected override void OnMouseMove(MouseEventArgs e)
		{
			ToggleMouseStoryboards(true);
			base.OnMouseMove(e);

			// Get computed size/position of the preview area (region of video preview).
			if (IsConfigGearAndCameraInsidePreview)
			{
				// Hit tests run in order gear, camera, whole preview. Over the gear or camera only
				// that item is set to 1 and the other keeps its last value. Elsewhere in the
				// preview both are 0.4, and outside it both are 0.
				Rect rect = new Rect();
				GetPreviewRect(this, ref rect, m_App.Window);
				if (MouseIsOverGear(rect))
					VideoSource.WindowSettings.ConfigGearAlpha = (float)1.0;
				else if (MouseIsOverCamera())
					VideoSource.WindowSettings.ConfigCameraAlpha = (float)1.0;
				else if (MouseIsOverPreview(rect))
				{
					VideoSource.WindowSettings.ConfigGearAlpha = (float)0.4;
					VideoSource.WindowSettings.ConfigCameraAlpha = (float)0.4;
				}
				else
				{
					VideoSource.WindowSettings.ConfigGearAlpha = (float)0.0;
					VideoSource.WindowSettings.ConfigCameraAlpha = (float)0.0;
				}
			}
		}

		/// <summary>
		/// Clears both overlay alphas even when ToggleMouseStoryboards ignored the leave because
		/// the popup is open.
		/// </summary>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			ToggleMouseStoryboards(false);
			base.OnMouseLeave(e);
			VideoSource.WindowSettings.ConfigGearAlpha = (float)0.0;
			VideoSource.WindowSettings.ConfigCameraAlpha = (float)0.0;
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			// If gear/camera overlay is present and we're clicking on it, handle
			// the event and raise a different Click event that the HUD or parent
			// can catch respectively.

			base.OnMouseLeftButtonUp(e);

			// A gear hit counts only when the overlay is inside the preview, while the camera is
			// tested in every case; Click is raised after any popup or snapshot action.
			RoutedEventArgs newEventArgs = new RoutedEventArgs(ClickEvent, this);
			// With a null sender, OnConfigButtonToggled can open the popup only through its
			// SourceNameGrid branch.
			if (IsConfigGearAndCameraInsidePreview && MouseIsOverGear())
				OnConfigButtonToggled(null, newEventArgs);
			else if (MouseIsOverCamera())
			{
				TriggerGrabClicked();
			}

			OnClick(newEventArgs);

			// Copies a Click handler's Handled back to the mouse event so ancestors skip it.
			if (newEventArgs.Handled)
				e.Handled = true;
		}

		/// <summary>
		/// The right-button release is always marked handled. The context menu opens only when the
		/// click hit PreviewArea itself rather than a child overlay, and it is moved to this tile
		/// first if it was placed elsewhere.
		/// </summary>
		protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
		{
			e.Handled = true;

			if (ContextMenu != null && e.OriginalSource == PreviewArea)
			{
				if ((ContextMenu.PlacementTarget == null) || (ContextMenu.PlacementTarget != this))
				{
					if (!ContextMenu.IsOpen)
						ContextMenu.IsOpen = false;

					ContextMenu.PlacementTarget = this;
				}
				ContextMenu.IsOpen = true;
			}

			base.OnMouseRightButtonUp(e);
		}

		/// <summary>
		/// Double-clicks that start in child elements are marked handled; only one made directly on
		/// PreviewArea reaches base handling.
		/// </summary>
		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			if (e.OriginalSource != PreviewArea)
				e.Handled = true;
			else
				base.OnMouseDoubleClick(e);
		}
        
		/// <summary>
		/// With the overlay inside the preview and a source name grid present, the popup opens
		/// beside that grid whatever the sender. Otherwise sender must be a ToggleButton with a
		/// defined IsChecked, and the popup opens to its right only while ConfigurationButton is
		/// checked.
		/// </summary>
		protected void OnConfigButtonToggled(object sender, RoutedEventArgs e)
		{
			if (IsConfigGearAndCameraInsidePreview && SourceNameGrid != null)
				OpenConfigurationPopup(false, SourceNameGrid, PlacementMode.Right);
			else
			{
				ToggleButton tb = sender as ToggleButton;

				if ((tb == null) || (tb.IsChecked == null))
					return;

				if (ConfigurationButton.IsChecked.Value)
				{
					OpenConfigurationPopup(false, tb, PlacementMode.Right);
				}
			}
		}

		/// <summary>
		/// Called from OnMouseLeftButtonUp on a camera-corner hit; with no subscriber nothing
		/// happens.
		/// </summary>
		protected void TriggerGrabClicked()
		{
			// We attempt to trigger an action here
			if (NetworkSnapShotClick != null)
			{
				NetworkSnapShotClick(this, EventArgs.Empty);
			}

		}

		/// <summary>
		/// Accepts events from this control or from PreviewArea and pushes fresh rectangles only;
		/// source and audio selections are left as they are.
		/// </summary>
		private void OnSizeChanged(object sender, System.EventArgs e)
		{
			PreviewWindow p = sender as PreviewWindow;
			if (p != null || sender == PreviewArea)
			{
				// Set the preview rects only when display size changes.
				if (VideoSource != null)
				{
					using (var cb = new RootViewModel.ChangeBlock(VideoSource.Owner))
					{
						do
						{
							UpdatePreviewRects();
						} while (!VideoSource.Owner.ChangedAndSync(cb)); // This pushes the changes to the switcher.
					}
				}
			}
		}

		/// <summary>
		/// These overloads compute the rectangle afresh; OnMouseMove already holds one and passes
		/// it in to skip a second transform.
		/// </summary>
		private bool MouseIsOverGear()
		{
			Rect rect = new Rect();
			GetPreviewRect(this, ref rect, m_App.Window);
			return MouseIsOverGear(rect);
		}

		/// <summary>
		/// The gear is a GearLength square at the bottom-right corner, with exclusive bounds; for
		/// Right 640 and Bottom 360, X must lie in (612, 640) and Y in (332, 360).
		/// </summary>
		private bool MouseIsOverGear(Rect rect)
		{
			if (MouseCoords.Equals(new Point(0, 0)))
				return false;
			return ((rect.Bottom > MouseCoords.Y) && ((rect.Bottom - GearLength) < MouseCoords.Y)
				&& (rect.Right > MouseCoords.X) && ((rect.Right - GearLength) < MouseCoords.X));
		}

		private bool MouseIsOverCamera()
		{
			Rect rect = new Rect();
			GetPreviewRect(this, ref rect, m_App.Window);
			return MouseIsOverCamera(rect);
		}
		/// <summary>
		/// The camera is CameraLength by CameraHeight at the top-right corner; for Top 0 and Right
		/// 640, Y must lie in (0, 22) and X in (612, 640).
		/// </summary>
		private bool MouseIsOverCamera(Rect rect)
		{
			if (MouseCoords.Equals(new Point(0, 0)))
				return false;
			return ((rect.Top < MouseCoords.Y) && ((rect.Top + CameraHeight) > MouseCoords.Y)
				&& (rect.Right > MouseCoords.X) && ((rect.Right - CameraLength) < MouseCoords.X));
		}

		/// <summary>
		/// Strictly inside the rectangle; a point on an edge counts as outside.
		/// </summary>
		private bool MouseIsOverPreview(Rect rect)
		{
			if (MouseCoords.Equals(new Point(0, 0)))
				return false;
			return ((rect.Bottom > MouseCoords.Y) && (rect.Top < MouseCoords.Y)
				 && (rect.Right > MouseCoords.X) && (rect.Left < MouseCoords.X));
		}

		/// <summary>
		/// The rect is in main-window coordinates before DPI scaling, which is the space the mouse
		/// hit tests use.
		/// </summary>
		public bool GetPreviewRect(PreviewWindow preview, ref Rect rect,
			Window window)
		{
			// Fills the provided rect with the X, Y offset of the preview element
			// relative to the main window, and the width and the height of the rect.
			// Returns false if a rect cannot be computed at this time.
			// These numbers will be non-integer at some resolutions and window positions,
			// and the width and height will need to be rounded to make their parity work
			// with the renderer.

			FrameworkElement previewArea = preview.PreviewArea;

			if (!IsPreviewEnabled)
				return false;

			try
			{
				Rect areaRect = new Rect() { X = 0, Y = 0, Width = previewArea.ActualWidth, Height = previewArea.ActualHeight };
				// TransformToVisual throws when the two elements share no visual ancestor, such as
				// before the tile joins the window's tree; the catch turns that into false.
				Rect absRect = previewArea.TransformToVisual(window).TransformBounds(areaRect);
				// Example: X 10.6 and Width 200.3 give X 11 and Width floor(200.3 - 0.4) = 199,
				// which is odd and becomes 200. Y 5.2 and Height 100.5 give Y 5 and Height
				// floor(100.7) = 100. Only the width is forced even.
				rect.X = System.Math.Round(absRect.X);
				rect.Y = System.Math.Round(absRect.Y);
				rect.Width = System.Math.Floor(absRect.Width - (rect.X - absRect.X));
				rect.Width = (rect.Width % 2 != 0) ? rect.Width += 1 : rect.Width;
				rect.Height = System.Math.Floor(absRect.Height - (rect.Y - absRect.Y));
				return rect.Width > 0 && rect.Height > 0;
			}
			catch
			{
				/* Squelch these.
                 * The transform might be handled okay after some future layout pass,
                 * so there's no sense spewing lots of exceptions all day.
                 */
				return false;
			}
		} // end func GetPreviewRect

		/// <summary>
		/// Enabled follows IsVisible; on hide, GetPreviewRect fails and the rectangle written is
		/// all zeros.
		/// </summary>
		private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			PreviewWindow p = sender as PreviewWindow;
			if (p != null)
			{
				if (VideoSource != null)
				{
					using (var cb = new RootViewModel.ChangeBlock(VideoSource.Owner))
					{
						do
						{
							VideoSource.Enabled = IsVisible;
							UpdatePreviewRects();

						} while (!VideoSource.Owner.ChangedAndSync(cb)); //This update pushes the changes to the switcher.
					}
				}
			}
		}

		/// <summary>
		/// Allocates switcher entries the first time the tile loads: AddDefaultItemToList appends
		/// to Windows and the last entry becomes this tile's source, while Scopes is shared from
		/// the settings. If ChangedAndSync forces a retry, VideoSource is already set, so nothing
		/// is appended twice.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			PreviewWindow p = sender as PreviewWindow;

			if (p != null)
			{
				using (var cb = new RootViewModel.ChangeBlock(m_App.SwitcherDisplaySettings))
				{
					do
					{
						if (VideoSource == null)
						{
							m_App.SwitcherDisplaySettings.AddDefaultItemToList("Windows");
							int index = m_App.SwitcherDisplaySettings.Windows.Count - 1;
							VideoSource = m_App.SwitcherDisplaySettings.Windows[index];
							Scopes = m_App.SwitcherDisplaySettings.Scopes;
						}

						// A PIP entry is appended only when PIPVideoWanted is true and no
						// PIPVideoSource was supplied.
						if (PIPVideoWanted && PIPVideoSource == null)
						{
							m_App.SwitcherDisplaySettings.AddDefaultItemToList("Windows");
							int index = m_App.SwitcherDisplaySettings.Windows.Count - 1;
							PIPVideoSource = m_App.SwitcherDisplaySettings.Windows[index];
						}
					} while (!m_App.SwitcherDisplaySettings.ChangedAndSync(cb)); // This pushes the changes to the switcher.
				}
			}
		}
	} // end class PreviewWindow
}
