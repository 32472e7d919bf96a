/*
 * Implements a two-fader audio mixer strip whose faders move by vertical mouse drags and whose
 * side meters show up to four channel levels. Value and meter dependency properties feed static
 * change callbacks, which hand off to HandleValueChanged (positions a thumb from the track height)
 * and HandleVUValueChanged (fills a VUVisual cover and sets a timed clip flag). Template parts are
 * looked up in OnLoaded and again on every resize, so layout work before loading returns early. A
 * master control can register slaves, whose own meter properties are ignored while the master
 * forwards its levels and render calls to them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Components.UI.Controls;
using Components.UI.VideoControls;

namespace Components.UI.AudioMixer
{
    public partial class FaderControl : UserControl, IVUControl, INotifyPropertyChanged
    {
        #region DepProperties
        /// <summary>
        /// Registered in the static constructor; each wrapper property below reads and writes
        /// through one of these fields.
        /// </summary>
        public static DependencyProperty ChannelCountProperty;
        public static DependencyProperty MouseSensitivityProperty;
        public static DependencyProperty MaximumProperty;
        public static DependencyProperty MinimumProperty;
        public static DependencyProperty Value1Property;
        public static DependencyProperty Value2Property;
        public static DependencyProperty IsFollowProperty;
        public static DependencyProperty IsGrayscaleProperty;
        public static DependencyProperty LeftIsGrayscaleProperty;
        public static DependencyProperty RightIsGrayscaleProperty;
        public static DependencyProperty VU1ValueProperty;
        public static DependencyProperty VU2ValueProperty;
        public static DependencyProperty VU3ValueProperty;
        public static DependencyProperty VU4ValueProperty;
        public static DependencyProperty LeftTopBrushProperty;
        public static DependencyProperty LeftBottomBrushProperty;
        public static DependencyProperty RightTopBrushProperty;
        public static DependencyProperty RightBottomBrushProperty;
        public static DependencyProperty LeftSliderBrushProperty;
        public static DependencyProperty RightSliderBrushProperty;
        public static DependencyProperty UseCompressedLayoutProperty;
        public static DependencyProperty IsLeftClippedProperty;
        public static DependencyProperty IsRightClippedProperty;
        #endregion
        #region members

        /// <summary>
        /// Largest thumb height measured so far, so that a thumb not yet measured (ActualHeight 0)
        /// does not collapse the fader geometry.
        /// </summary>
        private int _storedThumbHeight;

        /// <summary>
        /// Meter level at or above which the side is flagged as clipped.
        /// </summary>
        const double k_vuClipLevel = 19.8;

        /// <summary>
        /// Cover drawn over the meters of one side; UpdateVU sends VU_1 and VU_2 here and VU_3 and
        /// VU_4 to m_RightVuCover.
        /// </summary>
        private VUVisual m_LeftVuCover;
        private VUVisual m_RightVuCover;
        /// <summary>
        /// Borders VU_1 to VU_4, looked up again on each resize; their Visibility decides which
        /// logical channel maps to which border.
        /// </summary>
        readonly private Border[] m_VUs = new Border[4];
        /// <summary>
        /// Time of the last meter update for each channel index.
        /// </summary>
        readonly private DateTime[] m_LastUpdates = new DateTime[4];

        protected Point? m_mouseDownLocation = null; // Start of drag
        protected FrameworkElement m_mouseDownSlider; // Slider radio button that received mouse click
        /// <summary>
        /// Slot 0 belongs to fader 1 and slot 1 to fader 2; OnLoaded fills only those two slots in
        /// this and the next three arrays.
        /// </summary>
        readonly Thumb[] m_ThumbControl = new Thumb[4];
        readonly FrameworkElement[] m_SliderThumb = new FrameworkElement[4];
        readonly FrameworkElement[] m_Track = new FrameworkElement[4];
        readonly FrameworkElement[] m_HighlightCover = new FrameworkElement[4];

        /// <summary>
        /// Value that a double click restores, read from Value1 in the constructor.
        /// </summary>
        private double m_DefaultValue;
        /// <summary>
        /// Set in OnLoaded; HandleChannelCountChanged does nothing until it is true.
        /// </summary>
        private bool m_Loaded = false;
        /// <summary>
        /// Clip-reset timers, slot 0 for the left cover and slot 1 for the right.
        /// </summary>
        readonly private DispatcherTimer[] m_DispatcherTimer = new DispatcherTimer[4];
        /// <summary>
        /// When true, OnVUValueChanged skips redrawing and the master pushes levels through
        /// UpdateVU instead.
        /// </summary>
        private bool m_IsSlave;
        /// <summary>
        /// Controls that receive this control's meter levels and render calls; filled by AddSlave.
        /// </summary>
        private List<IVUControl> m_SlaveList = new List<IVUControl>();

        #endregion

        #region public properties

        /// <summary>
        /// Number of meter channels; 4 shows all four borders with two columns per cover, 2 or 1
        /// collapses VU_2 and VU_4, and 1 also disables fader 2.
        /// </summary>
        [Category("ZennoNia"), Description("Does the Slider have 4 VUs?")]
        public int ChannelCount
        {
            get { return (int)GetValue(ChannelCountProperty); }
            set { SetValue(ChannelCountProperty, value); }
        }
        /// <summary>
        /// Upper end of the fader range, 20 by default; Value1 and Value2 are clamped to it when
        /// the thumb is positioned.
        /// </summary>
        [Category("ZennoNia"), Description("Maximum value of slider")]
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        /// <summary>
        /// Lower end of the fader range, -60 by default.
        /// </summary>
        [Category("ZennoNia"), Description("Minimum value of slider")]
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }
        /// <summary>
        /// Position of fader 1; a change moves the thumb, raises PropertyChanged for Value1Tooltip
        /// and raises VolumeChanged.
        /// </summary>
        [Category("ZennoNia"), Description("Default value of slider")]
        public double Value1
        {
            get { return (double)GetValue(Value1Property); }
            set { SetValue(Value1Property, value); }
        }
        /// <summary>
        /// Position of fader 2, handled the same way as Value1 and dragged through the second
        /// track.
        /// </summary>
        [Category("ZennoNia"), Description("Default value of slider")]
        public double Value2
        {
            get { return (double)GetValue(Value2Property); }
            set { SetValue(Value2Property, value); }
        }
        /// <summary>
        /// Level of meter channel 0; -59.8 or less shows an empty meter, and the default -60 starts
        /// silent.
        /// </summary>
        [Category("ZennoNia"), Description("VU1Value")]
        public double VU1Value
        {
            get { return (double)GetValue(VU1ValueProperty); }
            set { SetValue(VU1ValueProperty, value); }
        }
        [Category("ZennoNia"), Description("VU2Value")]
        public double VU2Value
        {
            get { return (double)GetValue(VU2ValueProperty); }
            set { SetValue(VU2ValueProperty, value); }
        }
        [Category("ZennoNia"), Description("VU3Value")]
        public double VU3Value
        {
            get { return (double)GetValue(VU3ValueProperty); }
            set { SetValue(VU3ValueProperty, value); }
        }
        [Category("ZennoNia"), Description("VU4Value")]
        public double VU4Value
        {
            get { return (double)GetValue(VU4ValueProperty); }
            set { SetValue(VU4ValueProperty, value); }
        }
        /// <summary>
        /// Multiplies the drag distance in OnMouseMove, so 2.0 moves the fader twice as far for the
        /// same mouse travel.
        /// </summary>
        [Category("ZennoNia"), Description("Mouse Sensitivity between 1.0 and 10.0")]
        public double MouseSensitivity
        {
            get { return (double)GetValue(MouseSensitivityProperty); }
            set { SetValue(MouseSensitivityProperty, value); }
        }
        /// <summary>
        /// Grays both sides; OnIsGrayscaleChanged ORs it with LeftIsGrayscale and RightIsGrayscale.
        /// </summary>
        [Category("ZennoNia"), Description("Should this slider display in grayscale")]
        public bool IsGrayscale
        {
            get { return (bool)GetValue(IsGrayscaleProperty); }
            set { SetValue(IsGrayscaleProperty, value); }
        }
        /// <summary>
        /// Its change callback leaves the control unchanged.
        /// </summary>
        [Category("ZennoNia"), Description("Should this show a highlight for follow")]
        public bool IsFollow
        {
            get { return (bool)GetValue(IsFollowProperty); }
            set { SetValue(IsFollowProperty, value); }
        }
        [Category("ZennoNia"), Description("Should this slider display in grayscale")]
        public bool LeftIsGrayscale
        {
            get { return (bool)GetValue(LeftIsGrayscaleProperty); }
            set { SetValue(LeftIsGrayscaleProperty, value); }
        }
        [Category("ZennoNia"), Description("Should this slider display in grayscale")]
        public bool RightIsGrayscale
        {
            get { return (bool)GetValue(RightIsGrayscaleProperty); }
            set { SetValue(RightIsGrayscaleProperty, value); }
        }

        // Other Public
        public event EventHandler<DpEventArgs> VolumeChanged;
        /// <summary>
        /// Raised only for Value1Tooltip and Value2Tooltip, since the other bindable values are
        /// dependency properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Public Properties for binding
        /// <summary>
        /// Meter and slider brushes are first taken from resources in the constructor and swapped
        /// for the disabled variants by OnIsGrayscaleChanged.
        /// </summary>
        public Brush LeftTopBrush
        {
            get { return (Brush)GetValue(LeftTopBrushProperty); }
            set { SetValue(LeftTopBrushProperty, value); }
        }
        public Brush LeftBottomBrush
        {
            get { return (Brush)GetValue(LeftBottomBrushProperty); }
            set { SetValue(LeftBottomBrushProperty, value); }
        }
        public Brush RightTopBrush
        {
            get { return (Brush)GetValue(RightTopBrushProperty); }
            set { SetValue(RightTopBrushProperty, value); }
        }
        public Brush RightBottomBrush
        {
            get { return (Brush)GetValue(RightBottomBrushProperty); }
            set { SetValue(RightBottomBrushProperty, value); }
        }
        public Brush LeftSliderBrush
        {
            get { return (Brush)GetValue(LeftSliderBrushProperty); }
            set { SetValue(LeftSliderBrushProperty, value); }
        }
        public Brush RightSliderBrush
        {
            get { return (Brush)GetValue(RightSliderBrushProperty); }
            set { SetValue(RightSliderBrushProperty, value); }
        }

        /// <summary>
        /// Set by AddSlave and cleared by RemoveSlave or ClearSlaves on the master; a slave keeps
        /// its own meter properties but does not draw them.
        /// </summary>
        public bool IsSlave 
        {
            get => m_IsSlave;
            set => m_IsSlave = value; 
        }

        /// <summary>
        /// Hides Lock_Grid when true, through OnUseCompressedLayoutChanged.
        /// </summary>
        public bool UseCompressedLayout
        {
            get { return (bool)GetValue(UseCompressedLayoutProperty); }
            set { SetValue(UseCompressedLayoutProperty, value); }
        }

        /// <summary>
        /// Raised by UpdateVU when a left-side level reaches 19.8, and cleared by a timer three
        /// seconds after the last such level.
        /// </summary>
        public bool IsLeftClipped
        {
            get => (bool)GetValue(IsLeftClippedProperty);
            set => SetValue(IsLeftClippedProperty, value);
        }

        public bool IsRightClipped
        {
            get => (bool)GetValue(IsRightClippedProperty);
            set => SetValue(IsRightClippedProperty, value);
        }

        /// <summary>
        /// Levels at or below -59.8 show as "-∞", others with one decimal, so -3.25 shows as
        /// "-3.3"; the negated comparison also shows "-∞" for NaN.
        /// </summary>
        public string Value1Tooltip => !(Value1 > -59.8) ? "-∞" : $"{Value1:0.0}";

        public string Value2Tooltip => !(Value2 > -59.8) ? "-∞" : $"{Value2:0.0}";

        #endregion
        #region constructor
        /// <summary>
        /// Registers every dependency property with its default and change callback; the fader
        /// range defaults to -60 to 20 and the meters start at -60.
        /// </summary>
        static FaderControl()
        {
            var channelCountProps =
                new PropertyMetadata(4, OnChannelCountChanged);
            ChannelCountProperty =
                DependencyProperty.Register("ChannelCount", typeof(int), typeof(FaderControl), channelCountProps);

            PropertyMetadata maximumProperties = new(20.0);
            MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(FaderControl), maximumProperties);

            PropertyMetadata minimumProperties = new(-60.0);
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(FaderControl), minimumProperties);

            // Value1 and Value2 share OnValueChanged, which tells them apart by e.Property.
            PropertyMetadata value1Properties = new(0.0, OnValueChanged);
            Value1Property = DependencyProperty.Register("Value1", typeof(double), typeof(FaderControl), value1Properties);

            PropertyMetadata value2Properties = new(0.0, OnValueChanged);
            Value2Property = DependencyProperty.Register("Value2", typeof(double), typeof(FaderControl), value2Properties);

            PropertyMetadata mouseSensitivityProperties = new(1.0);
            MouseSensitivityProperty = DependencyProperty.Register("MouseSensitivity", typeof(double), typeof(FaderControl), mouseSensitivityProperties);

            // All four meter levels share OnVUValueChanged, and HandleVUValueChanged maps the
            // property back to a channel index.
            PropertyMetadata vu1Properties = new(-60.0, OnVUValueChanged);
            VU1ValueProperty = DependencyProperty.Register("VU1Value", typeof(double), typeof(FaderControl), vu1Properties);

            PropertyMetadata vu2Properties = new(-60.0, OnVUValueChanged);
            VU2ValueProperty = DependencyProperty.Register("VU2Value", typeof(double), typeof(FaderControl), vu2Properties);

            PropertyMetadata vu3Metadata = new(-60.0, OnVUValueChanged);
            VU3ValueProperty = DependencyProperty.Register("VU3Value", typeof(double), typeof(FaderControl), vu3Metadata);

            PropertyMetadata vu4Metadata = new(-60.0, OnVUValueChanged);
            VU4ValueProperty = DependencyProperty.Register("VU4Value", typeof(double), typeof(FaderControl), vu4Metadata);

            // IsGrayscale, LeftIsGrayscale and RightIsGrayscale share one callback that recomputes
            // both sides from all three flags.
            PropertyMetadata isGrayscaleProperties = new(false, OnIsGrayscaleChanged);
            IsGrayscaleProperty = DependencyProperty.Register("IsGrayscale", typeof(bool), typeof(FaderControl), isGrayscaleProperties);

            PropertyMetadata isFollowProps = new PropertyMetadata(false, OnIsFollowChanged);
            IsFollowProperty = DependencyProperty.Register("IsFollow", typeof(bool), typeof(FaderControl), isFollowProps);
            PropertyMetadata leftIsGrayscaleProperties = new(false, OnIsGrayscaleChanged);
            LeftIsGrayscaleProperty = DependencyProperty.Register("LeftIsGrayscale", typeof(bool), typeof(FaderControl), leftIsGrayscaleProperties);

            PropertyMetadata rightIsGrayscaleProperties = new(false, OnIsGrayscaleChanged);

            RightIsGrayscaleProperty = DependencyProperty.Register("RightIsGrayscale", typeof(bool), typeof(FaderControl), rightIsGrayscaleProperties);

            // These brush defaults only matter until the constructor replaces them with resource
            // brushes.
            PropertyMetadata leftTopBrushProperties = new(Brushes.Red);
            LeftTopBrushProperty = DependencyProperty.Register("LeftTopBrush", typeof(Brush), typeof(FaderControl), leftTopBrushProperties);

            PropertyMetadata leftBottomBrushProperties = new((Brush)new BrushConverter().ConvertFrom("#FFFACB92"));
            LeftBottomBrushProperty = DependencyProperty.Register("LeftBottomBrush", typeof(Brush), typeof(FaderControl), leftBottomBrushProperties);

            PropertyMetadata rightTopBrushProperties = new(Brushes.Red);
            RightTopBrushProperty = DependencyProperty.Register("RightTopBrush", typeof(Brush), typeof(FaderControl), rightTopBrushProperties);

            PropertyMetadata rightBottomBrushProperties = new((Brush)new BrushConverter().ConvertFrom("#FFFACB92"));
            RightBottomBrushProperty = DependencyProperty.Register("RightBottomBrush", typeof(Brush), typeof(FaderControl), rightBottomBrushProperties);

            PropertyMetadata leftSliderBrushProperties = new((Brush)new BrushConverter().ConvertFrom("#FF101010"));
            LeftSliderBrushProperty = DependencyProperty.Register("LeftSliderBrush", typeof(Brush), typeof(FaderControl), leftSliderBrushProperties);

            PropertyMetadata rightSliderBrushProperties = new((Brush)new BrushConverter().ConvertFrom("#FF101010"));
            RightSliderBrushProperty = DependencyProperty.Register("RightSliderBrush", typeof(Brush), typeof(FaderControl), rightSliderBrushProperties);

            UseCompressedLayoutProperty = DependencyProperty.Register(nameof(UseCompressedLayout), typeof(bool), typeof(FaderControl), 
                new UIPropertyMetadata(false, OnUseCompressedLayoutChanged));


            // The clip flags have no callback; UpdateVU and its timers set them.
            IsLeftClippedProperty = DependencyProperty.Register(nameof(IsLeftClipped), typeof(bool), typeof(FaderControl), new UIPropertyMetadata(false));
            IsRightClippedProperty = DependencyProperty.Register(nameof(IsRightClipped), typeof(bool), typeof(FaderControl), new UIPropertyMetadata(false));
        }

        /// <summary>
        /// In design mode this returns right after InitializeComponent, so no mouse or visibility
        /// handlers are attached and the resource brushes are not applied.
        /// </summary>
        public FaderControl()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            LostMouseCapture += OnLostMouseCapture;
            GotMouseCapture += OnGotMouseCapture;

            IsVisibleChanged += OnIsVisibleChanged;
            // Marks every context-menu request as handled, so no context menu opens on the strip.
            ContextMenuOpening += (sender, args) => args.Handled = true;
            // Read after InitializeComponent, so any Value1 set in the control's own markup
            // becomes the double-click reset value.
            m_DefaultValue = Value1;

            for (var i = 0; i < 2; i++)
            {
                m_LastUpdates[i] = DateTime.MinValue;
            }

            // Initialize Brushes
            LeftTopBrush = (Brush)FindResource("AudiomixerFaderVuTopBrush");
            RightTopBrush = (Brush)FindResource("AudiomixerFaderVuTopBrush");
            LeftBottomBrush = (Brush)FindResource("AudiomixerFaderVuBottomBrush");
            RightBottomBrush = (Brush)FindResource("AudiomixerFaderVuBottomBrush");
            LeftSliderBrush = (Brush)FindResource("AudiomixerSliderBrush");
            RightSliderBrush = (Brush)FindResource("AudiomixerSliderBrush");
        }
        #endregion


        /// <summary>
        /// Asks both covers to redraw and returns the sum of their RenderRectangle results plus
        /// each slave's UpdateRender result; before the covers are found it returns 0.
        /// </summary>
        public int UpdateRender()
        {
            if ((m_LeftVuCover == null) || (m_RightVuCover == null))
            {
                return 0;
            }
            var result = 0;
            result += m_LeftVuCover.RenderRectangle();
            result += m_RightVuCover.RenderRectangle();

            foreach (var slave in this.m_SlaveList)
            {
                result += slave.UpdateRender();
            }
            return result;
        }

        /// <summary>
        /// Sets m_Loaded, caches the two track, thumb, thumb-control and highlight parts, then lays
        /// out channels and positions before subscribing to resize and visibility changes.
        /// </summary>
        public void OnLoaded(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            m_Loaded = true;

            FindName("QF_Template");

            m_Track[0] = FindName("FaderTrack1") as FrameworkElement;
            m_Track[1] = FindName("FaderTrack2") as FrameworkElement;
            m_SliderThumb[0] = FindName("SliderThumb1") as FrameworkElement;
            m_SliderThumb[1] = FindName("SliderThumb2") as FrameworkElement;
            m_ThumbControl[0] = FindName("ThumbControl1") as Thumb;
            m_ThumbControl[1] = FindName("ThumbControl2") as Thumb;
            m_HighlightCover[0] = FindName("HighlightCover1") as FrameworkElement;
            m_HighlightCover[1] = FindName("HighlightCover2") as FrameworkElement;

            // Returns early on first load because m_VUs is still empty; HandleSizeChange fills
            // m_VUs and calls it again.
            HandleChannelCountChanged();
            HandleSizeChange();
            SizeChanged += FaderControl_SizeChanged;
            IsVisibleChanged += FaderControl_IsVisibleChanged;
        }

        /// <summary>
        /// UpdateVU ignores levels while the control is hidden, so the current meter values are
        /// redrawn once it becomes visible again.
        /// </summary>
        private void FaderControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Refresh VUs
                HandleVUValueChanged(VU1ValueProperty);
                HandleVUValueChanged(VU2ValueProperty);
                HandleVUValueChanged(VU3ValueProperty);
                HandleVUValueChanged(VU4ValueProperty);
            }
        }

        /// <summary>
        /// Meter and thumb geometry depend on ActualHeight, so both are recomputed on every resize.
        /// </summary>
        private void FaderControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            HandleChannelCountChanged();
            HandleSizeChange();
        }

        #region static property stores
        protected static void OnUseCompressedLayoutChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is not FaderControl ctrl) return;
            ctrl.Lock_Grid.Visibility = ctrl.UseCompressedLayout ? Visibility.Collapsed : Visibility.Visible;
        }

        protected static void OnIsFollowChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Each side is grayed when IsGrayscale or its own side flag is set; for example
        /// IsGrayscale false and RightIsGrayscale true gives normal left brushes and disabled right
        /// brushes.
        /// </summary>
        protected static void OnIsGrayscaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FaderControl ff = o as FaderControl;
            if (ff == null)
            {
                return;
            }
            if (ff.IsGrayscale == true || ff.LeftIsGrayscale == true)
            {
                ff.LeftTopBrush = (Brush)ff.FindResource("AudiomixerFaderVuTopBrushDisabled");
                ff.LeftBottomBrush = (Brush)ff.FindResource("AudiomixerFaderVuBottomBrushDisabled");
                ff.LeftSliderBrush = (Brush)ff.FindResource("AudiomixerSliderBrushDisabled");
            }
            else
            {
                ff.LeftTopBrush = (Brush)ff.FindResource("AudiomixerFaderVuTopBrush");
                ff.LeftBottomBrush = (Brush)ff.FindResource("AudiomixerFaderVuBottomBrush");
                ff.LeftSliderBrush = (Brush)ff.FindResource("AudiomixerSliderBrush");
            }
            if (ff.IsGrayscale == true || ff.RightIsGrayscale == true)
            {
                ff.RightTopBrush = (Brush)ff.FindResource("AudiomixerFaderVuTopBrushDisabled");
                ff.RightBottomBrush = (Brush)ff.FindResource("AudiomixerFaderVuBottomBrushDisabled");
                ff.RightSliderBrush = (Brush)ff.FindResource("AudiomixerSliderBrushDisabled");
            }
            else
            {
                ff.RightTopBrush = (Brush)ff.FindResource("AudiomixerFaderVuTopBrush");
                ff.RightBottomBrush = (Brush)ff.FindResource("AudiomixerFaderVuBottomBrush");
                ff.RightSliderBrush = (Brush)ff.FindResource("AudiomixerSliderBrush");
            }
        }

        /// <summary>
        /// Notifies tooltip bindings, moves the thumb, then raises VolumeChanged with the changed
        /// property so listeners can tell fader 1 from fader 2.
        /// </summary>
        protected static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FaderControl ff = o as FaderControl;
            if (ff == null)
            {
                return;
            }
            if (e.Property == Value1Property)
            {
                ff.PropertyChanged?.Invoke(ff, new(nameof(Value1Tooltip)));
            }
            if (e.Property == Value2Property)
            {
                ff.PropertyChanged?.Invoke(ff,new(nameof(Value2Tooltip)));
            }
            
            // May clamp the value with SetValue, which runs this callback again with the clamped
            // value before the outer call raises VolumeChanged.
            ff.HandleValueChanged(e.Property);

            if (ff.VolumeChanged != null)
            {
                ff.VolumeChanged(o, new DpEventArgs(e.Property));
            }
        }

        /// <summary>
        /// A slave's own meter properties are ignored here; its levels come from the master's
        /// HandleVUValueChanged instead.
        /// </summary>
        protected static void OnVUValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FaderControl ff = o as FaderControl;
            if (ff == null)
            {
                return;
            }
            // Do not updated if slave
            if (!ff.IsSlave)
                ff.HandleVUValueChanged(e.Property);
        }

        /// <summary>
        /// A new channel count changes which borders are visible, so the layout and every position
        /// are rebuilt.
        /// </summary>
        protected static void OnChannelCountChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FaderControl ff = o as FaderControl;
            if (ff == null)
            {
                return;
            }
            ff.HandleChannelCountChanged();
            ff.HandleSizeChange();
        }

        #endregion

        #region MouseEvents

        /// <summary>
        /// Only records where and on which element the press happened; a drag starts in OnMouseMove
        /// once the pointer moves more than 3 pixels.
        /// </summary>
        public void OnMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe != null && fe.IsEnabled)
            {
                m_mouseDownLocation = e.GetPosition(fe);
                m_mouseDownSlider = fe;
            }
        }


        /// <summary>
        /// Resets Value2 when the last press was on the second track and Value1 otherwise,
        /// including when no press was recorded.
        /// </summary>
        public void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (m_mouseDownSlider == m_Track[1])
            {
                Value2 = m_DefaultValue;
            }
            else
            {
                Value1 = m_DefaultValue;
            }
        }

        /// <summary>
        /// Capture can be lost without a button-up event, so the shared capture record and the
        /// pressed slider are cleared here.
        /// </summary>
        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            MouseCaptureHandler.SetCapturedElement(null);
            m_mouseDownSlider = null;
        }

        /// <summary>
        /// Records the pressed slider as the captured element, which switches OnMouseMove from
        /// threshold checking to value dragging.
        /// </summary>
        private void OnGotMouseCapture(object sender, MouseEventArgs e)
        {
            if (m_mouseDownSlider != null)
            {
                MouseCaptureHandler.SetCapturedElement(m_mouseDownSlider);
            }
        }

        /// <summary>
        /// Ends an active drag when the control is hidden, so capture is not kept by an invisible
        /// control.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!IsVisible)
            {
                if (MouseCaptureHandler.GetCapturedElement() == this)
                {
                    StopDragging();
                }
            }
        }

        /// <summary>
        /// Capturing the mouse raises GotMouseCapture, which records the slider in
        /// MouseCaptureHandler and enables dragging in OnMouseMove.
        /// </summary>
        private void StartDragging(Point location)
        {
            m_mouseDownLocation = location;
            if (m_mouseDownSlider != null)
            {
                m_mouseDownSlider.CaptureMouse();
            }
        }

        /// <summary>
        /// Chooses the thumb of the slider being dragged, clears the drag start and releases
        /// capture; the release raises LostMouseCapture, which clears m_mouseDownSlider.
        /// </summary>
        private void StopDragging()
        {
            FrameworkElement highlight = m_SliderThumb[0];
            if (m_mouseDownSlider == m_Track[1])
            {
                highlight = m_SliderThumb[1];
            }
            m_mouseDownLocation = null;
            var ss = PresentationSource.FromVisual(this);
            if (ss != null)
            {
                var gascrd = highlight.PointToScreen(new Point(0.0, 0.0));
                gascrd.X += highlight.ActualWidth / 2;
                gascrd.Y += highlight.ActualHeight / 2;
            }

            m_mouseDownSlider.ReleaseMouseCapture();
        }

        /// <summary>
        /// Stops a drag only when this control itself is recorded as the captured element.
        /// </summary>
        public virtual void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (MouseCaptureHandler.GetCapturedElement() == this)
            {
                StopDragging();
                e.Handled = true;
            }
        }

        public void OnMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            if (m_mouseDownSlider != null && MouseCaptureHandler.GetCapturedElement() == m_mouseDownSlider)
            {
                StopDragging();
            }
        }

        /// <summary>
        /// Runs in two phases: with nothing captured, a move of more than 3 pixels on either axis
        /// captures the mouse; once the pressed slider holds capture, vertical movement changes the
        /// value.
        /// </summary>
        public virtual void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (MouseCaptureHandler.GetCapturedElement() == null /* Other Mouse Events have priority */)
            {
                if (e.LeftButton == MouseButtonState.Pressed &&
                    m_mouseDownSlider != null && m_mouseDownLocation != null)
                {
                    if (3 < Math.Abs(m_mouseDownLocation.Value.X - e.GetPosition(m_mouseDownSlider).X) ||
                        3 < Math.Abs(m_mouseDownLocation.Value.Y - e.GetPosition(m_mouseDownSlider).Y))
                    {
                        StartDragging(e.GetPosition(m_mouseDownSlider));
                        return;
                    }
                }
            }

            if (MouseCaptureHandler.GetCapturedElement() == m_mouseDownSlider)
            {
                if (e.LeftButton == MouseButtonState.Pressed &&
                    m_mouseDownSlider != null && m_mouseDownLocation != null)
                {
                    // Holding Ctrl or Shift divides the drag by ten for fine adjustment.
                    bool isFineTune = (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                                       Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl) ||
                                       Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) ||
                                       Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift));
                    var currLocation = e.GetPosition(m_mouseDownSlider);
                    double mouseYDelta = currLocation.Y - m_mouseDownLocation.Value.Y;
                    double percentOfDrag = 0;
                    double valueOfDrag = 0;
                    // With a 200-pixel track, a 10-pixel drag down and sensitivity 1,
                    // percentOfDrag is 0.05, which times the default range of 80 gives 4; fine
                    // tuning makes it 0.4.
                    percentOfDrag = (mouseYDelta * MouseSensitivity) / (m_mouseDownSlider.ActualHeight);
                    if (isFineTune)
                    {
                        percentOfDrag /= 10;
                    }

                    valueOfDrag = percentOfDrag * (Maximum - Minimum);

                    // Subtracting makes a downward drag, which has a positive Y delta, lower the
                    // value; any slider other than the first track drives Value2.
                    if (m_mouseDownSlider == m_Track[0])
                    {
                        Value1 -= valueOfDrag;
                    }
                    else
                    {
                        Value2 -= valueOfDrag;
                    }

                    // A control removed from its presentation source can no longer be dragged, so
                    // the drag ends here.
                    if (PresentationSource.FromVisual(this) == null)
                    {
                        StopDragging();
                        return;
                    }

                    // Moves the reference point to the current position, so each event applies
                    // only the movement since the previous one.
                    m_mouseDownLocation = e.GetPosition(sender as FrameworkElement);
                }
            }

        }
        #endregion

        #region local functions
        /// <summary>
        /// Returns the n-th visible border rather than m_VUs[n]; with two channels VU_2 is
        /// collapsed, so channel 1 maps to VU_3. Returns null when fewer visible borders exist.
        /// </summary>
        private Border GetVuAtChannel(int channelNum)
        {
            if (m_VUs == null)
            {
                return null;
            }
            var children = 0;
            for (var i = 0; i < m_VUs.Length; i++)
            {
                if ((m_VUs[i] != null) && (m_VUs[i].Visibility == Visibility.Visible))
                {
                    if (children == channelNum)
                    {
                        return m_VUs[i];
                    }
                    children++;

                }
            }
            return null;
        }


        /// <summary>
        /// Maps a logical channel to a border, then to a cover and a column: borders 0 and 1 feed
        /// the left cover as columns 0 and 1, borders 2 and 3 the right cover as columns 0 and 1.
        /// </summary>
        public void UpdateVU(int ind, double val)
        {
            if (!IsVisible)
                return;

            var vu = GetVuAtChannel(ind);
            // A border without width has not been laid out yet, so there is nothing to draw.
            if (vu == null || vu.ActualWidth < 0.1)
            {
                return;
            }

            var vuIndex = 0;
            VUVisual targetCover = null;
            for (var i = 0; i < m_VUs.Length; i++)
            {
                if (m_VUs[i] == vu)
                {
                    vuIndex = i;
                    if (i >= 2)
                    {
                        vuIndex = i - 2;
                        targetCover = m_RightVuCover;
                        break;
                    }

                    vuIndex = i;
                    targetCover = m_LeftVuCover;
                    break;
                }
            }
            if (targetCover == null)
            {
                return;
            }

            // At -59.8 or below the cover value is 1.0, hiding the whole meter column.
            if (val <= -59.8)
            {
                targetCover.SetVu(vuIndex, 1.0);
            }
            else
            {
                var half = m_SliderThumb[0].ActualHeight / 2;
                double greenRange = 0;
                double greenHeight = 0;
                // The cover value passed to SetVu is 1 - greenRange; for example -20 gives (-20 +
                // 60) / 80 = 0.5 and a half-covered column, while anything above 20 gives a
                // greenRange of 1 and an uncovered column.
                if (val > 25)
                {
                    greenRange = 1.0;
                    greenHeight = half * 2;
                }
                else if (val > 20)
                {
                    greenRange = 1.0;
                    greenHeight = half + half * ((val - 20) / 5);
                }
                else if (val > -60)
                {
                    greenRange = (val - -60) / (80); // between -60 & 20 db
                    greenHeight = half;
                }
                else if (val > -65)
                {
                    greenRange = 0.0;
                    greenHeight = half * ((val - -65) / (5)); // between -65 & -60 db
                }
                var vuGridHeight = vu.ActualHeight - m_SliderThumb[0].ActualHeight;
                var yy = (1 - greenRange) * vuGridHeight;
                yy += half * 2 - greenHeight;

                if (yy < 0)
                {
                    yy = 0;
                }

                if (yy > vu.ActualHeight)
                {
                    yy = vu.ActualHeight;
                }

                targetCover.SetVu(vuIndex, 1.0 - greenRange);
            }

            // Each clipping level replaces the side's timer, so the clip flag stays set until
            // three seconds after the last level at or above 19.8.
            if (val >= k_vuClipLevel)
            {
                var t = targetCover == this.m_LeftVuCover ? 0 : 1;
                if (m_DispatcherTimer[t] != null && m_DispatcherTimer[t].IsEnabled)
                {
                    m_DispatcherTimer[t].Stop();
                }
                m_DispatcherTimer[t] = new DispatcherTimer(DispatcherPriority.Background);
                m_DispatcherTimer[t].Interval = TimeSpan.FromSeconds(3.0);
                // The handler stops its own timer, so it clears the flag once instead of every
                // three seconds.
                m_DispatcherTimer[t].Tick += (sndr, ee) =>
                {
                    if (targetCover == this.m_LeftVuCover)
                    {
                        IsLeftClipped = false;
                    }
                    else
                    {
                        IsRightClipped = false;
                    }
                    ((DispatcherTimer)sndr).Stop();
                };
                m_DispatcherTimer[t].Start();

                if (targetCover == this.m_LeftVuCover)
                {
                    IsLeftClipped = true;
                }
                else
                {
                    IsRightClipped = true;
                }
            }

            // Indexed by logical channel, so callers must pass 0 to 3.
            this.m_LastUpdates[ind] = DateTime.Now;
        }
        /// <summary>
        /// Adds the slave only if it is not already listed and not already a slave of another
        /// master, then marks it so its own meter properties stop drawing.
        /// </summary>
        public void AddSlave(IVUControl slave)
        {
            if (!m_SlaveList.Contains(slave) && !slave.IsSlave)
            {
                m_SlaveList.Add(slave);
                slave.IsSlave = true;
            }
        }
        /// <summary>
        /// Unmarks every slave so it draws its own meter properties again; unlike RemoveSlave it
        /// leaves their meters as last drawn.
        /// </summary>
        public void ClearSlaves()
        {
            foreach (var slave in m_SlaveList)
            {
                slave.IsSlave = false;
            }
            m_SlaveList.Clear();
        }

        /// <summary>
        /// Unmarks the slave and empties its meters, since it no longer receives levels from this
        /// control.
        /// </summary>
        public void RemoveSlave(IVUControl slave)
        {
            if (m_SlaveList.Contains(slave))
            {
                m_SlaveList.Remove(slave);
                slave.IsSlave = false;
                slave.ClearVU();
            }
        }
        /// <summary>
        /// Sends the -59.8 silence level to all four channels, hiding every meter; channels with no
        /// visible border are skipped inside UpdateVU.
        /// </summary>
        public void ClearVU()
        {
            UpdateVU(0, -59.8);
            UpdateVU(1, -59.8);
            UpdateVU(2, -59.8);
            UpdateVU(3, -59.8);

        }


        /// <summary>
        /// Re-looks-up the meter borders and covers, applies the channel layout, then redraws all
        /// four meters and both thumbs, which all depend on the current sizes.
        /// </summary>
        private void HandleSizeChange()
        {
            for (var i = 0; i < m_VUs.Length; i++)
            {
                var name = "VU_" + (i + 1);
                m_VUs[i] = FindName(name) as Border;
            }
            m_LeftVuCover = FindName("LeftVuCover") as VUVisual;
            m_RightVuCover = FindName("RightVuCover") as VUVisual;
            HandleChannelCountChanged();
            HandleVUValueChanged(VU1ValueProperty);
            HandleVUValueChanged(VU2ValueProperty);
            HandleVUValueChanged(VU3ValueProperty);
            HandleVUValueChanged(VU4ValueProperty);
            HandleValueChanged(Value1Property);
            HandleValueChanged(Value2Property);
        }

        /// <summary>
        /// Maps the meter property to channel index 0 to 3, draws it here and forwards the same
        /// level to every slave; other properties are ignored.
        /// </summary>
        private void HandleVUValueChanged(DependencyProperty dp)
        {
            var ind = -1;
            if (dp == VU1ValueProperty)
            {
                ind = 0;
            }
            else if (dp == VU2ValueProperty)
            {
                ind = 1;
            }
            else if (dp == VU3ValueProperty)
            {
                ind = 2;
            }
            else if (dp == VU4ValueProperty)
            {
                ind = 3;
            }
            else
            {
                return;
            }

            var val = (double)GetValue(dp);
            UpdateVU(ind, val);

            foreach(var slave in m_SlaveList)
            {
                slave.UpdateVU(ind, val);
            }
        }

        /// <summary>
        /// Positions a fader thumb and its highlight from the current value; before the visual tree
        /// and template parts exist it returns without clamping.
        /// </summary>
        private void HandleValueChanged(DependencyProperty value)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            if (VisualChildrenCount < 1)
            {
                return;
            }

            // Any property other than Value2Property is treated as Value1.
            var sliderIndex = value == Value2Property ? 1 : 0;

            var slideThumb = m_SliderThumb[sliderIndex];
            var thumbControl = m_ThumbControl[sliderIndex];
            var track = m_Track[sliderIndex];
            var highlightCover = m_HighlightCover[sliderIndex];

            if ((slideThumb == null) || (track == null) || (highlightCover == null))
            {
                return;
            }
            // Clamping writes back through SetValue, so a value of 30 with Maximum 20 becomes 20
            // and raises OnValueChanged again.
            if ((double)GetValue(value) > Maximum)
            {
                SetValue(value, Maximum);
            }
            if ((double)GetValue(value) < Minimum)
            {
                SetValue(value, Minimum);
            }
            var range = (double)GetValue(MaximumProperty) - (double)GetValue(MinimumProperty);
            // A range under 0.1 gives 0 to avoid dividing by a near-zero range.
            var pct = range < 0.1 ? 0.0 : ((double)GetValue(value) - (double)GetValue(MinimumProperty)) / range;

            var margins = slideThumb.Margin;
            // The thumb height is kept as an int and never decreases; the 33 fallback applies only
            // while no nonzero height has been seen.
            var tickSpacing = Math.Max((int)slideThumb.ActualHeight, _storedThumbHeight);
            _storedThumbHeight = tickSpacing;

            // in case that the rendering hasnt finished yet
            if (tickSpacing == 0)
                tickSpacing = 33;

            // The top margin runs from 0 at Maximum to the track height minus the thumb at
            // Minimum; with value 0, Maximum 20, range 80, a 233-pixel track and a 33-pixel thumb
            // it is 20 * 200 / 80 = 50.
            margins.Top = ((Maximum - (double)GetValue(value)) * (track.ActualHeight - tickSpacing)) / (range);
            margins.Bottom = tickSpacing * -1;
            slideThumb.Margin = margins;
            // Integer division of the thumb height gives 16 for 33, so the example highlight is 66
            // pixels tall.
            highlightCover.Height = margins.Top + (tickSpacing / 2);

            // Check if its set to 0db for the green line
            thumbControl.Tag = Math.Abs((double)GetValue(value) - 0.0) < 0.1 ? "lit" : null;
        }

        /// <summary>
        /// Needs m_Loaded and the borders found by HandleSizeChange; it shows VU_2 and VU_4 only
        /// for more than two channels and splits the channel count evenly between the two covers.
        /// </summary>
        private void HandleChannelCountChanged()
        {
            if (m_VUs == null || m_VUs.Length < 2 || m_VUs[0] == null || !m_Loaded)
            {
                return;
            }
            var delta = ChannelCount;
            var bays = 2;
            if (delta < 2)
            {
                bays = 1;
            }
            // Integer division: 4 channels give 2 columns per cover with width 8, 2 channels give
            // 1 column with width 16, and 1 channel uses one bay with 1 column.
            var colsPerBay = delta / bays;
            for (var i = 0; i < m_VUs.Length; i++)
            {
                if (i == 1 || i == 3)
                {
                    if (delta <= 2)
                    {
                        m_VUs[i].Visibility = Visibility.Collapsed;
                        continue;
                    }
                }
                m_VUs[i].Visibility = Visibility.Visible;
            }
            m_LeftVuCover.NumChannels = colsPerBay;
            m_RightVuCover.NumChannels = colsPerBay;

            m_LeftVuCover.VuWidth = 16 / colsPerBay;
            m_RightVuCover.VuWidth = 16 / colsPerBay;
            // A single channel disables and dims the second fader and unchecks and disables the
            // lock button.
            if (ChannelCount == 1)
            {
                FaderTrack2.IsEnabled = false;
                LockButton.IsEnabled = false;
                LockButton.IsChecked = false;
                FaderTrack2.Opacity = 0.2;
                SliderThumb2.Opacity = 0.2;
            }
            else
            {
                FaderTrack2.IsEnabled = true;
                LockButton.IsEnabled = true;
                FaderTrack2.Opacity = 1;
                SliderThumb2.Opacity = 1;
            }
        }


        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        #endregion
    }
}
