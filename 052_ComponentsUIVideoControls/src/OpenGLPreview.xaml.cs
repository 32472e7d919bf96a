/*
 * Keeps a VideoSource model in step with a WPF control that marks out an area of the window for a
 * video preview. Dependency properties (input, video and audio type, indicators, gear flags) are
 * pushed into the VideoSource through static change callbacks and HandleVideoSelection.
 * HandleVideoSelection also resolves routed outputs through the attached crosspoint rows and a
 * table of output sources. The control's pixel rectangle is computed by Rectangle, cached until
 * the next size or layout change, and written into VideoSource.Rect by SetRect, mostly through a
 * 500 ms deferred Refresh. Measure and arrange keep the control at the switcher aspect ratio or a
 * square. Writes to the VideoSource owner run inside a ChangeBlock and repeat until ChangedAndSync
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using FrameWork.Versions.CLR;
using Framework.UI.Graphics;
using Framework.UI.Video;
using static FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types;
using Components.UI.Controls;
using Framework.UI.Video.Switcher;
using Framework.UI.Video.Switcher.DisplaySettings;
using static FrameWork.Data.Switcher.display_settings;
using Components.UI.Shortcuts;
using Framework.UI;
using System.ComponentModel;
using BindingMode = System.Windows.Data.BindingMode;
using BindingOperations = System.Windows.Data.BindingOperations;
using Components.UI.Config;
using Modules2.Replay.WPF;

namespace Components.UI.VideoControls
{
    public partial class OpenGLPreview : INotifyPropertyChanged, IIso
    {
        /// <summary>
        /// The audio sliders drawn over the preview.
        /// </summary>
        public PreviewAudioSliders AudioLevelSliders { get; } = new PreviewAudioSliders();

        /// <summary>
        /// Raised by the Crosspoints setter on every assignment, including when the same object is
        /// assigned again.
        /// </summary>
        public event EventHandler OnCrosspointsAttached;
        /// <summary>
        /// Gear and camera events are raised through the Dispatcher by TriggerGearClick and
        /// TriggerCameraClick, not directly by the caller.
        /// </summary>
        public event EventHandler OnGearClicked;
        public event EventHandler OnCameraClicked; //required for live capture right click menu
        /// <summary>
        /// Raised by Refresh only while the control is visible, after SetRect has pushed the
        /// current rectangle.
        /// </summary>
        public event EventHandler OnRefresh;
        /// <summary>
        /// Raised by the VideoSource setter only when the reference actually changes, after the new
        /// source has been fully configured.
        /// </summary>
        public event EventHandler OnVideoSourceChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsPreviewEnabled
        {
            // All four conditions must hold: visible, both sizes above 0.01, and the control has a
            // Window ancestor. When this is false, Rectangle reports the empty rect instead of
            // measuring.
            get { return IsVisible && ActualHeight > 0.01 && ActualWidth > 0.01 && WpfUtilities.FindVisualParent<Window>(this) != null; }
        }

        /// <summary>
        /// Copies the rounded Rectangle into VideoSource.Rect and returns true only if some edge
        /// differed. It returns false when there is no VideoSource or when nothing changed.
        /// </summary>
        public bool SetRect()
        {
            bool retVal = false;
            if (VideoSource != null)
            {
                // Each comparison re-reads Rectangle, which returns the cached value unless a
                // layout or size change has invalidated it. Skipping the write when all four edges
                // already match avoids an owner sync on every refresh.
                if (VideoSource.Rect.Left != (int)Math.Round(Rectangle.Left) || VideoSource.Rect.Right != (int)Math.Round(Rectangle.Right) || VideoSource.Rect.Top != (int)Math.Round(Rectangle.Top) || VideoSource.Rect.Bottom != (int)Math.Round(Rectangle.Bottom))
                {
                    retVal = true;

                    // The block groups the four edge writes into one change on the rect's owner.
                    // If ChangedAndSync reports failure, the loop writes all four edges again.
                    using (var b = new RootViewModel.ChangeBlock(VideoSource.Rect.Owner))
                    {
                        do
                        {
                            VideoSource.Rect.Left = (int)Math.Round(Rectangle.Left);
                            VideoSource.Rect.Right = (int)Math.Round(Rectangle.Right);
                            VideoSource.Rect.Top = (int)Math.Round(Rectangle.Top);
                            VideoSource.Rect.Bottom = (int)Math.Round(Rectangle.Bottom);
                        } while (!VideoSource.Rect.Owner.ChangedAndSync(b));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// A new VideoSource gets InterleavedPreviewMode only when the measured Rectangle is at
        /// least this wide and high. For example, 1280x720 qualifies, but 1280x590 does not.
        /// </summary>
        public static readonly int INTERLEAVED_PREVIEW_MIN_WIDTH = 800;
        public static readonly int INTERLEAVED_PREVIEW_MIN_HEIGHT = 600;


		/// <summary>
		/// Non-negative values are cast straight to video_source_enum in HandleVideoSelection. The
		/// two negative values are markers that only that method interprets and never cast.
		/// </summary>
		public readonly static int VideoSourceNone = 0;
        public readonly static int VideoSourceOutput = 1;
        public readonly static int VideoSourceClean = 2;
        public readonly static int VideoSourceMain = 3;
        public readonly static int VideoSourcePreview = 4;
        public readonly static int VideoSourcePhysical = 5;
        public readonly static int VideoSourceSimulated = 6;
        public readonly static int VideoSourceSimulatedClean = 9;
        public readonly static int VideoSourceWaveform = 7;
        public readonly static int VideoSourceVectorscope = 8;
        /// <summary>
        /// When VideoType is this value, HandleVideoSelection looks up the crosspoint for Input
        /// instead of using Input as the row directly.
        /// </summary>
        public readonly static int VideoSourceRoutedOutput = -2;//for videoType. Tracks whatever is assigned to the Input via crosspoints
        /// <summary>
        /// A crosspoint source type with this value is resolved through _outputSources.
        /// ProcessOutputChanged also re-selects when VideoType equals it.
        /// </summary>
        public readonly static int VideoSourceHwOutput = -3;//for crosspoint SourceType. Something connected to the same XB in must be connected to an XB Out

        /// <summary>
        /// Static, so every preview shares one factor. Rectangle multiplies the position and size
        /// by it before rounding.
        /// </summary>
        private static float _DPI_SCALAR = 1.0f; //initially assume 1.0 and if we need to, we'll adjust

        static OpenGLPreview()
        {
            // Runs once per process, before the first instance is created or a static member is
            // used.
            _DPI_SCALAR = Framework.UI.UnifiedDisplayManager.DisplayManager.DPIDiscrepancyCheck();
        }

        /// <summary>
        /// Gives the preview area in pixels relative to the main window. The result comes from the
        /// cache unless a layout or size change has cleared _IsCachedRectValid. When the preview is
        /// not enabled, it returns a zero rect.
        /// </summary>
        public Rect Rectangle
        {
            get
            {
                if (!IsPreviewEnabled)
                {
                    return _EmptyRect;
                }

                try
                {
                    // The flag starts true and _Rectangle starts empty, so reads before the first
                    // size or layout event return the zero rect.
                    if (!_IsCachedRectValid)
                    {
                        var inPoint = new Point(0, 0);

                        // The border is forced to the control's actual size, and the layout is
                        // flushed, so that the transform below sees current geometry rather than
                        // the previous pass.
                        System.Windows.Controls.Border borderHwnd = (System.Windows.Controls.Border)FindName("BorderForHwnd");
                        borderHwnd.Width = this.ActualWidth;
                        borderHwnd.Height = this.ActualHeight;
                        this.UpdateLayout();
                        //j#243898 and #244489 -- Must translate position to screen coords to get a positive value that is absolute from the top-left of the desktop
                        inPoint = borderHwnd.TransformToVisual(Application.Current.MainWindow).Transform(new Point(0, 0));

                        // Example with a scalar of 1.25: an origin of (10.4, 20) and a size of
                        // 100.3x50 become x=13.0, y=25, width=125.375 and height=62.5.
                        var x = inPoint.X * _DPI_SCALAR;
                        var y = inPoint.Y * _DPI_SCALAR;
                        var width = borderHwnd.Width * _DPI_SCALAR;
                        var height = borderHwnd.Height * _DPI_SCALAR;

                        // prevent -Int32.Max OpenGL cropping crash on X layout when navigating refdata
                        if (width < 0) { width = 0; }
                        // Clamped sizes produce a zero-width or zero-height rect instead of a
                        // negative one.
                        if (height < 0) { height = 0; }

                        // Both edges are rounded before subtracting, so adjacent previews share
                        // edges exactly. Continuing the example, Round(13.0)=13 and
                        // Round(138.375)=138 give a width of 125. Math.Round rounds halves to the
                        // nearest even number.
                        _Rectangle = new Rect(
                            Math.Round(x),
                            Math.Round(y),
                            Math.Round(x + width) - Math.Round(x),
                            Math.Round(y + height) - Math.Round(y));
                    }

                    // The flag is never set back to true here, so every later read recomputes
                    // until something else marks the cache valid.
                    return _Rectangle;
                }
                catch (Exception)
                {
                    // On any failure, such as the named border not being found or the transform
                    // having no common ancestor, the last good rectangle is returned.
                    return _Rectangle;
                }
            }
        }

        public int GearLength { get { return 34; } }
        public int CameraHeight { get { return 20; } }
        public int CameraWidth { get { return 28; } }
        public int AudioSliderWidth { get { return 30; } }



        /// <summary>
        /// Pushes the rectangle to the VideoSource even while hidden. Listeners are notified only
        /// when visible.
        /// </summary>
        private void Refresh()
        {
            SetRect();
            if (IsVisible)
            {
                ++_cnt;
                if (OnRefresh != null)
                {
                    OnRefresh(this, EventArgs.Empty);
                }
            }
        }

        private static long _cnt;

        /// <summary>
        /// Each call builds a new deferred action that marshals Refresh to the UI thread and defers
        /// it by 500 ms. This gives layout time to settle before the rectangle is read.
        /// </summary>
        private void DelayedRefresh()
        {
            _DelayedRefreshAction = DeferredAction.Create(() =>
            {
                NetUtilities.BeginInvokeIfNecessary(() =>
                {
                    Refresh();
                });
            });
            _DelayedRefreshAction.Defer(TimeSpan.FromMilliseconds(500));
        }

        public int Input
        {
            get { return (int)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public bool ConstrainToSquare
        {
            get { return (bool)GetValue(ConstrainToSquareProperty); }
            set { SetValue(ConstrainToSquareProperty, value); }
        }

        public bool ConstrainAspect
        {
            get { return (bool)GetValue(ConstrainAspectProperty); }
            set { SetValue(ConstrainAspectProperty, value); }
        }

        /// <summary>
        /// These indexes are static and shared by every preview instance, not per control.
        /// </summary>
        public static int PreviewIndex { get; set; }
        public static int MEPreviewIndex { get; set; }
        public static int MEFollowIndex { get; set; }

        public static readonly DependencyProperty ConstrainAspectProperty =
            DependencyProperty.Register("ConstrainAspect", typeof (bool), typeof (OpenGLPreview),
                                        new PropertyMetadata(true));

        private IHasCrosspointRows _Crosspoints;

        /// <summary>
        /// The default of -1 applies until a value or binding sets it. Any change re-runs
        /// HandleVideoSelection.
        /// </summary>
        public static DependencyProperty InputProperty =
            DependencyProperty.Register("Input", typeof (int), typeof (OpenGLPreview),
                                        new PropertyMetadata(-1, OnInputChanged));

        public static DependencyProperty ConstrainToSquareProperty =
            DependencyProperty.Register("ConstrainToSquare", typeof (bool), typeof (OpenGLPreview),
                                        new PropertyMetadata(false));

        /// <summary>
        /// Moves the CrosspointSourceChanged subscription from the old rows to the new ones, so
        /// routed-output previews re-select when a crosspoint source changes.
        /// </summary>
        public IHasCrosspointRows Crosspoints
        {
            get { return _Crosspoints; }
            set
            {
                var oldValue = _Crosspoints;
                // Subscribing before unsubscribing is harmless because the two objects differ
                // inside this branch.
                if (_Crosspoints != value)
                {
                    _Crosspoints = value;
                    if (_Crosspoints != null)
                    {
                        _Crosspoints.CrosspointSourceChanged += OnCrosspointSourceChanged;
                    }
                    if (oldValue != null)
                    {
                        oldValue.CrosspointSourceChanged -= OnCrosspointSourceChanged;
                    }
                }

                // This runs even when the same rows are re-assigned, so the selection is refreshed
                // and listeners are told on every set.
                HandleVideoSelection();
                if (OnCrosspointsAttached != null)
                    OnCrosspointsAttached(this, EventArgs.Empty);
            }
        }

       
        
        public int AudioInput
        {
            get { return (int)GetValue(AudioInputProperty); }
            set { SetValue(AudioInputProperty, value); }
        }

        /// <summary>
        /// Any change is copied into VideoSource.AudioRowNum when a source is attached.
        /// </summary>
        public static readonly DependencyProperty AudioInputProperty =
            DependencyProperty.Register("AudioInput", typeof(int), typeof(OpenGLPreview),
                                        new UIPropertyMetadata(-1, OnAudioInputChanged));

        public bool IsFullScreen
        {
            get { return (bool)GetValue(IsFullScreenProperty); }
            set { SetValue(IsFullScreenProperty, value); }
        }

        public static readonly DependencyProperty IsFullScreenProperty =
            DependencyProperty.Register("IsFullScreen", typeof(bool), typeof(OpenGLPreview),
                                        new UIPropertyMetadata(false));

        /// <summary>
        /// Assigning a new source configures it from this control's current properties and
        /// schedules a rectangle refresh. Assigning null clears the Input and AudioInput bindings.
        /// </summary>
        public VideoSource VideoSource
        {
            get { return _VideoSource; }
            set
            {
                // When a debugger is attached, re-assigning the same non-null source breaks into
                // it. Without a debugger, the same assignment does nothing.
                if (value != null && _VideoSource == value && Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                if (_VideoSource != value)
                {
                    _VideoSource = value;

                    if (_VideoSource != null)
                    {
                        // With a 4:3 switcher aspect ratio, the source's SafeArea43 flag is
                        // switched off.
                        if (SwitcherProperties.AspectRatioX == 4 && SwitcherProperties.AspectRatioY == 3)
                        {
                            _VideoSource.WindowSettings.SafeArea43 = false;
                        }
                        
                        // This reads Rectangle, so a control that is not yet visible and sized
                        // gets false here.
                        _VideoSource.WindowSettings.InterleavedPreviewMode = (Rectangle.Width >= INTERLEAVED_PREVIEW_MIN_WIDTH && Rectangle.Height >= INTERLEAVED_PREVIEW_MIN_HEIGHT);

                        // Called after the field is set, because HandleVideoSelection returns
                        // early while VideoSource is null.
                        HandleVideoSelection();

                        _VideoSource.AudioRowNum = AudioInput;
                        _VideoSource.AudioType = AudioType;
                        _VideoSource.WindowSettings.IsSourceOnProgram = ShowProgramIndicator;
                        _VideoSource.WindowSettings.IsSourceOnPreview = ShowPreviewIndicator;
                        _VideoSource.WindowSettings.Delegate = ShowBlueBorder;

                        // The rectangle is not pushed immediately. Refresh runs about 500 ms later
                        // on the UI thread.
                        DelayedRefresh();
                    }
                    else
                    {
                        // Clearing a binding resets the property, which can fire OnInputChanged.
                        // That callback reaches HandleVideoSelection, which returns at once
                        // because the source is already null.
                        BindingOperations.ClearBinding(this, InputProperty);
                        BindingOperations.ClearBinding(this, AudioInputProperty);
                    }

                    if (OnVideoSourceChanged != null)
                    {
                        OnVideoSourceChanged(this, EventArgs.Empty);
                    }

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("VideoSource"));
                    }

                    // Also runs for null, where UpdateGearColor returns immediately.
                    UpdateGearColor();
                }
            }
        }


        public audio_source_enum AudioType
        {
            get { return (audio_source_enum)GetValue(AudioTypeProperty); }
            set { SetValue(AudioTypeProperty, value); }
        }

        public static readonly DependencyProperty AudioTypeProperty =
            DependencyProperty.Register("AudioType", typeof(audio_source_enum), typeof(OpenGLPreview),
                                        new UIPropertyMetadata(audio_source_enum.None, OnAudioTypeChanged));

        /// <summary>
        /// Either a non-negative video_source_enum value or VideoSourceRoutedOutput. Changing it
        /// re-runs HandleVideoSelection.
        /// </summary>
        public int VideoType
        {
            get { return (int)GetValue(VideoTypeProperty); }
            set { SetValue(VideoTypeProperty, value); }
        }

        public static readonly DependencyProperty VideoTypeProperty =
            DependencyProperty.Register("VideoType", typeof(int), typeof(OpenGLPreview),
                                        new UIPropertyMetadata(0, OnVideoTypeChanged));

        public bool ShowProgramIndicator
        {
            get { return (bool)GetValue(ShowProgramIndicatorProperty); }
            set { SetValue(ShowProgramIndicatorProperty, value); }
        }

        public static readonly DependencyProperty ShowProgramIndicatorProperty =
            DependencyProperty.Register("ShowProgramIndicator", typeof(bool), typeof(OpenGLPreview),
                                        new UIPropertyMetadata(false, OnShowProgramIndicatorChanged));

        public bool ShowPreviewIndicator
        {
            get { return (bool)GetValue(ShowPreviewIndicatorProperty); }
            set { SetValue(ShowPreviewIndicatorProperty, value); }
        }

        public static readonly DependencyProperty ShowPreviewIndicatorProperty =
            DependencyProperty.Register("ShowPreviewIndicator", typeof(bool), typeof(OpenGLPreview),
                                        new UIPropertyMetadata(false, OnShowPreviewIndicatorChanged));

        public bool ShowBlueBorder
        {
            get { return (bool)GetValue(ShowBlueBorderProperty); }
            set { SetValue(ShowBlueBorderProperty, value); }
        }

        public static readonly DependencyProperty ShowBlueBorderProperty =
            DependencyProperty.Register("ShowBlueBorder", typeof(bool), typeof(OpenGLPreview),
                                        new UIPropertyMetadata(false, OnBlueBorderChanged));

        public bool IsPositioningEnabled
        {
            get { return (bool)GetValue(IsPositioningEnabledProperty); }
            set { SetValue(IsPositioningEnabledProperty, value); }
        }

        /// <summary>
        /// All five gear flags share OnGearPropertyChanged, so any one of them changing recomputes
        /// the whole gear colour.
        /// </summary>
        public static readonly DependencyProperty IsPositioningEnabledProperty =
            DependencyProperty.Register("IsPositioningEnabled", typeof(bool), typeof(OpenGLPreview),
                                        new UIPropertyMetadata(false, OnGearPropertyChanged));

        public bool IsAutomationEnabled
        {
            get { return (bool)GetValue(IsAutomationEnabledProperty); }
            set { SetValue(IsAutomationEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsAutomationEnabledProperty =
            DependencyProperty.Register("IsAutomationEnabled", typeof(bool), typeof(OpenGLPreview),
                                        new PropertyMetadata(false, OnGearPropertyChanged));

        public bool IsMatteOrCropEnabled
        {
            get { return (bool)GetValue(IsMatteOrCropEnabledProperty); }
            set { SetValue(IsMatteOrCropEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsMatteOrCropEnabledProperty =
            DependencyProperty.Register("IsMatteOrCropEnabled", typeof(bool), typeof(OpenGLPreview),
                                        new PropertyMetadata(false, OnGearPropertyChanged));

        public bool IsProcampEnabled
        {
            get { return (bool)GetValue(IsProcampEnabledProperty); }
            set { SetValue(IsProcampEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsProcampEnabledProperty =
            DependencyProperty.Register("IsProcampEnabled", typeof(bool), typeof(OpenGLPreview),
                                        new PropertyMetadata(false, OnGearPropertyChanged));

        public bool IsAiEnabled
        {
            get { return (bool)GetValue(IsAiEnabledProperty); }
            set { SetValue(IsAiEnabledProperty, value); }
        }

        public static readonly DependencyProperty IsAiEnabledProperty =
            DependencyProperty.Register("IsAiEnabled", typeof(bool), typeof(OpenGLPreview),
                                        new PropertyMetadata(false, OnGearPropertyChanged));


        /// <summary>
        /// Picks one colour by priority (automation, matte or crop, procamp, AI, positioning) and
        /// stores it as 0–1 channel values in the source's window settings. With no flag set, every
        /// channel is 1.0.
        /// </summary>
        private void UpdateGearColor()
        {
            if (VideoSource == null) { return; }
            using (var b = new RootViewModel.ChangeBlock(VideoSource.Owner))
            {
                do
                {
                    int r = 255;
                    int g = 255;
                    int blue = 255;

                    // The else-if chain means only the highest-priority flag counts. For example,
                    // automation plus positioning gives the automation colour.
                    if (IsAutomationEnabled) //order is important, each progressively overrides lesser
                    {
                        r = 0x33;
                        g = 0xA1;
                        blue = 0xB5;
                    }
                    else if (IsMatteOrCropEnabled)
                    {
                        r = 0x47;
                        g = 0x9F;
                        blue = 0x20;
                    }
                    else if (IsProcampEnabled)
                    {
                        r = 0xC8;
                        g = 0xC3;
                        blue = 0x1B;
                    }
                    else if (IsAiEnabled)
                    {
                        r = 0xE5;
                        g = 0x0E;
                        blue = 0xF0;
                    }
                    else if (IsPositioningEnabled)
                    {
                        r = 0x01;
                        g = 0x6C;
                        blue = 0xC8;
                    }

                    // Each byte is scaled into 0–1. For example, 0x33 = 51 gives 0.2, and 0xA1 =
                    // 161 gives about 0.631.
                    VideoSource.WindowSettings.GearColor.Red = r / 255f;
                    VideoSource.WindowSettings.GearColor.Green = g / 255f;
                    VideoSource.WindowSettings.GearColor.Blue = blue / 255f;
                } while (!VideoSource.Owner.ChangedAndSync(b));
            }
        }

        /// <summary>
        /// Cleared by the size and layout handlers and read by Rectangle to decide whether to
        /// remeasure.
        /// </summary>
        private bool _IsCachedRectValid = true;
        private readonly Rect _EmptyRect = new Rect(0, 0, 0, 0);
        private Rect _Rectangle = new Rect(0, 0, 0, 0);
        protected DeferredAction _DelayedRefreshAction;
        private VideoSource _VideoSource;

        /// <summary>
        /// Maps an output number to its (source type, source index) pair. It is filled by
        /// ProcessOutputChanged and read when a routed crosspoint points at a hardware output.
        /// </summary>
        protected Dictionary<int, Tuple<int, int>> _outputSources = new Dictionary<int, Tuple<int, int>>();

        public OpenGLPreview()
        {
            // The handlers are attached before InitializeComponent, so size changes during XAML
            // loading also invalidate the cached rectangle.
            SizeChanged += OnSizeChanged;
            LayoutUpdated += OnLayoutUpdated;
            this.InitializeComponent();
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            // Fires after every layout pass, including the one Rectangle forces with UpdateLayout.
            // The cache therefore holds only until the next pass.
            _IsCachedRectValid = false;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _IsCachedRectValid = false;
        }

        ~OpenGLPreview()
        {
        }

        /// <summary>
        /// Finds the display under the control's top-left screen point and asks whether it is the
        /// case display. It returns false when there is no display at that point or when the screen
        /// lookup throws.
        /// </summary>
        public bool IsCaseDisplay
        {
            get
            {
                //find what display we're on
                bool isCaseDisplay = false;

                try
                {
                    // In WPF, PointToScreen throws when the visual is not attached to a
                    // presentation source. The catch below turns that case into false.
                    Point pos = PointToScreen(new Point(0, 0));
                    Display display = DisplayManager.GetDisplayFromPoint(new System.Drawing.Point((int)pos.X, (int)pos.Y));
                    if (display != null)
                    {
                        isCaseDisplay = display.IsCaseDisplay();
                    }
                }
                catch
                {
                    isCaseDisplay = false;
                }

                return isCaseDisplay;
            }
        }

        /// <summary>
        /// Returns the display under the control's top-left screen point, or null when the control
        /// has no presentation source yet or the lookup fails.
        /// </summary>
        public Display ParentDisplay
        {
            get
            {
                Display parentDisplay = null;
                
                try
                {
                    // Checking for a presentation source first avoids the exception PointToScreen
                    // raises on an unattached visual.
                    PresentationSource isHwndCreated = PresentationSource.FromVisual(this);
                    if (isHwndCreated != null)
                    {
                        Point pos = PointToScreen(new Point(0, 0));
                        parentDisplay = DisplayManager.GetDisplayFromPoint(new System.Drawing.Point((int)pos.X, (int)pos.Y));
                    }
                }
                catch
                {
                    parentDisplay = null;
                }

                return parentDisplay;
            }
        }

        /// <summary>
        /// Queues the event at Normal priority, so handlers run later on the UI thread. The null
        /// check is done when the queued action runs, not when it is queued.
        /// </summary>
        public void TriggerGearClick()
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                               new Action(() =>
                               {
                                   if (OnGearClicked != null)
                                   {
                                       OnGearClicked(this, EventArgs.Empty);
                                   }
                               }));
        }

        public void TriggerCameraClick()
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                               new Action(() =>
                               {
                                   if (OnCameraClicked != null)
                                   {
                                       OnCameraClicked(this, EventArgs.Empty);
                                   }
                               }));
        }

        /// <summary>
        /// Records which source currently feeds an output, overwriting any earlier entry for the
        /// same output number. Only previews showing routed or hardware output re-run selection.
        /// </summary>
        public void ProcessOutputChanged(int outputNum, int sourceType, int sourceIndex)
        {
            this._outputSources[outputNum] = new Tuple<int, int>(sourceType, sourceIndex);

            if (this.VideoType == VideoSourceHwOutput || this.VideoType == VideoSourceRoutedOutput)
            {
                HandleVideoSelection();
            }
        }

        /// <summary>
        /// Decides which kind of audio slider, if any, the source's window settings advertise, and
        /// runs on the UI thread. The feature setting must be exactly the string "true".
        /// </summary>
        public void UpdateSupportsAudioSlider(Int32 numAudioMixerInputs)
        {
            NetUtilities.BeginInvokeIfNecessary(() =>
            {
                var featureEnabled = FrameWork.Versions.CLR.Access.Setting("/features/iso_volume_sliders").Equals("true");

                // These five audio types count as mixer-capable only when the row is also in
                // range. The check below needs 0 <= AudioRowNum < numAudioMixerInputs.
                var isSupportedAudioSlider =
                    VideoSource.AudioType == audio_source_enum.SDI ||
                    VideoSource.AudioType == audio_source_enum.Optional_In_HDMI_2 ||
                    VideoSource.AudioType == audio_source_enum.Optional_In_DisplayPort_2_Preview_Monitor ||
                    VideoSource.AudioType == audio_source_enum.Optional_In_DVI ||
                    VideoSource.AudioType == audio_source_enum.Reference;

                // These five other types select the Analog slider whenever the feature is on and
                // the mixer test fails.
                var isSupportedAudioMixer = 
                    VideoSource.AudioType == audio_source_enum.AES ||
                    VideoSource.AudioType == audio_source_enum.Embedded ||
                    VideoSource.AudioType == audio_source_enum.Embedded6_3 ||
                    VideoSource.AudioType == audio_source_enum.Embedded8_1 ||
                    VideoSource.AudioType == audio_source_enum.MADI;

                // For example, SDI with row 3 and 8 mixer inputs gives AudioMixer. SDI with row 8
                // fails here and, being outside the second list, gives None.
                var isAudioMixerConnection =
                    isSupportedAudioSlider &&
                    VideoSource.AudioRowNum >= 0 &&
                    VideoSource.AudioRowNum < numAudioMixerInputs;

                var isAnalogAudio = isSupportedAudioMixer;

                if (featureEnabled)
                {
                    if (ActualHeight >= 0)
                    {
                        if (isAudioMixerConnection)
                        {
                            VideoSource.WindowSettings.SupportsAudioSlider = Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.AudioMixer;
                        }
                        else if (isAnalogAudio)
                        {
                            VideoSource.WindowSettings.SupportsAudioSlider = Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.Analog;
                        }
                        else
                        {
                            VideoSource.WindowSettings.SupportsAudioSlider = Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.None;
                        }
                    }
                    else
                    {
                        VideoSource.WindowSettings.SupportsAudioSlider = Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.None;
                    }
                }
                else
                {
                    VideoSource.WindowSettings.SupportsAudioSlider = Framework.UI.Video.Switcher.DisplaySettings.WindowSettings.AudioSliderType.None;
                }
            });
        }

        /// <summary>
        /// Any crosspoint change on the attached rows re-resolves the routed source. Selection is
        /// cheap and idempotent.
        /// </summary>
        protected void OnCrosspointSourceChanged(object sender, CrosspointRowChangedSourceEventArgs e)
        {
            HandleVideoSelection();
        }

        protected void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DelayedRefresh();
        }

        /// <summary>
        /// Refreshes on load only when a source is attached, the control is visible, and the stored
        /// top edge is still 0.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (VideoSource != null && VideoSource.Rect.Top == 0 && IsVisible)
            {
                DelayedRefresh();
            }
        }

        /// <summary>
        /// Writes VideoType and VideoRowNum into the attached source. For routed output, it follows
        /// Input's crosspoint, and through _outputSources when that crosspoint names a hardware
        /// output.
        /// </summary>
        public void HandleVideoSelection()
        {
            if (this.VideoSource == null)
                return;

            if (this.VideoType == VideoSourceRoutedOutput)
            {
                //get the crosspoint
                //get the source it is connected to

                //if fields are not null (hasn't loaded from disk yet) go with the control's row and source num
                if (_Crosspoints == null)
                {
                    // Without crosspoint rows, a routed preview shows blank rather than a stale
                    // source.
                    VideoSource.VideoType = video_source_enum.Blank;
                    VideoSource.VideoRowNum = 0;
                    return;
                }

                int sourceType;
                int sourceIndex;
                // The crosspoint for this control's Input supplies the type and index used by the
                // checks below.
                _Crosspoints.GetCrosspointSource(this.Input, out sourceType, out sourceIndex);


                // Example: the crosspoint returns (VideoSourceHwOutput, 1) and _outputSources[1]
                // is (5, 4). The source then becomes type 5, row 4. An unknown output, or a
                // recorded negative type, falls through to the checks below.
                if (sourceType == VideoSourceHwOutput &&
                    _outputSources.ContainsKey(sourceIndex) &&
                    _outputSources[sourceIndex].Item1 >= 0)
                {
                    this.VideoSource.VideoType = (video_source_enum)_outputSources[sourceIndex].Item1;
                    this.VideoSource.VideoRowNum = _outputSources[sourceIndex].Item2;
                    return;
                }

                // A direct, non-negative source type is used as is. Negative types that were not
                // resolved above end in Blank.
                if (sourceType >= 0)
                {
                    this.VideoSource.VideoType = (video_source_enum)sourceType;
                    this.VideoSource.VideoRowNum = sourceIndex;
                    return;
                }

                // If anything is broken or invalid then don't display
                this.VideoSource.VideoType = video_source_enum.Blank;
                this.VideoSource.VideoRowNum = 0;
            }
            else
            {
                // Non-routed types are cast directly, and Input becomes the row. For example,
                // VideoType 3 with Input 2 gives type 3, row 2.
                this.VideoSource.VideoType = (video_source_enum)this.VideoType;
                this.VideoSource.VideoRowNum = this.Input;
            }
        }

        protected static void OnInputChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The sender is always an OpenGLPreview because the property is registered on this
            // type. HandleVideoSelection handles a missing VideoSource itself.
            var v = sender as OpenGLPreview;
            v.HandleVideoSelection();
        }

        /// <summary>
        /// This and the similar callbacks below copy the new property value into the attached
        /// source. When no source is attached, they do nothing, and the setter copies the values
        /// later.
        /// </summary>
        protected static void OnAudioInputChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var v = sender as OpenGLPreview;
            if (v.VideoSource != null)
            {
                v.VideoSource.AudioRowNum = v.AudioInput;
            }
        }

        protected static void OnVideoTypeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var v = sender as OpenGLPreview;
            v.HandleVideoSelection();
        }

        protected static void OnAudioTypeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var v = sender as OpenGLPreview;
            if (v.VideoSource != null)
            {
                v.VideoSource.AudioType = v.AudioType;
            }
        }

        protected static void OnShowProgramIndicatorChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var v = sender as OpenGLPreview;
            if (v.VideoSource != null)
            {
                v.VideoSource.WindowSettings.IsSourceOnProgram = v.ShowProgramIndicator;
            }
        }
        
        protected static void OnShowPreviewIndicatorChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var v = sender as OpenGLPreview;
            if (v.VideoSource != null)
            {
                v.VideoSource.WindowSettings.IsSourceOnPreview = v.ShowPreviewIndicator;
            }
        }

        protected static void OnBlueBorderChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var v = sender as OpenGLPreview;
            if (v.VideoSource != null)
            {
                v.VideoSource.WindowSettings.Delegate = v.ShowBlueBorder;
            }
        }

        protected static void OnGearPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var v = sender as OpenGLPreview;
            v.UpdateGearColor();
        }
        
        /// <summary>
        /// Shrinks the available size to the switcher aspect ratio, or to 1:1 for
        /// ConstrainToSquare. Full-screen mode, a disabled constraint or an infinite constraint
        /// falls back to the default measure.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (IsFullScreen || !ConstrainAspect || Double.IsPositiveInfinity(constraint.Width) ||
                Double.IsPositiveInfinity(constraint.Height) || Double.IsNegativeInfinity(constraint.Width) ||
                Double.IsNegativeInfinity(constraint.Height))
                return base.MeasureOverride(constraint);

            var aspectRatio = SwitcherProperties.AspectRatioDouble;
            // A missing or invalid ratio falls back to 16:9.
            if (aspectRatio <= 0)
            {
                aspectRatio = 16.0 / 9;
            }

            if (ConstrainToSquare)
            {
                aspectRatio = 1.0;
            }

            Size measuredSize = constraint;
            // Example at 16:9: a 1000x800 constraint gives 1000/1.777… = 562.5, which is less than
            // 800, so the height becomes Ceiling(562.5) = 563. A 2000x800 constraint instead
            // narrows the width to 800×1.777… ≈ 1422.2.
            if (measuredSize.Height > measuredSize.Width / aspectRatio)
            {
                measuredSize.Height = Math.Ceiling(measuredSize.Width / aspectRatio);
            }
            else if (measuredSize.Width > measuredSize.Height * aspectRatio)
            {
                measuredSize.Width = measuredSize.Height * aspectRatio;
            }

            return measuredSize;
        }

        /// <summary>
        /// Repeats the measure calculation on the final size and arranges the children inside the
        /// reduced size. The preview therefore keeps the same proportions after arrange.
        /// </summary>
        protected override Size ArrangeOverride(Size constraint)
        {
            if (IsFullScreen || !ConstrainAspect)
                return base.ArrangeOverride(constraint);

            var aspectRatio = SwitcherProperties.AspectRatioDouble;
            if (aspectRatio <= 0)
            {
                aspectRatio = 16.0 / 9;
            }

            if (ConstrainToSquare)
            {
                aspectRatio = 1.0;
            }

            Size arrangedSize = constraint;
            if (arrangedSize.Height > arrangedSize.Width / aspectRatio)
            {
                arrangedSize.Height = Math.Ceiling(arrangedSize.Width / aspectRatio);
            }
            else if (arrangedSize.Width > arrangedSize.Height * aspectRatio)
            {
                arrangedSize.Width = arrangedSize.Height * aspectRatio;
            }

            return base.ArrangeOverride(arrangedSize);
        }
    }
}
