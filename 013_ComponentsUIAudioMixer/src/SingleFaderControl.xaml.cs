/*
 * A WPF fader control: a vertical volume slider in dB with one or two VU meters behind it, a clip
 * indicator, and an optional list of slave controls that mirror its VU levels. Value changes are
 * clamped, positioned on the track by moving the thumb's top margin, and reported through
 * VolumeChanged and PropertyChanged. VU levels flow from the Vu1Value/Vu2Value properties through
 * HandleVUValueChanged into UpdateVU, which drives the VUVisual cover for this control and each
 * slave. Dragging is a two-phase state machine: a left press records the slider and point, a move
 * past 3 pixels captures the mouse, and later moves shift Value by the vertical delta. OnLoaded
 * must run before any layout or VU work, because it looks up the named template parts that the
 * handlers depend on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;

using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.WindowedControls;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;


namespace Components.UI.AudioMixer
{
    /// <summary>
    /// Interaction logic for SingleFaderControl.xaml
    /// </summary>
    public partial class SingleFaderControl : UserControl, IVUControl, INotifyPropertyChanged
    {

        #region Dependency Properties

        /// <summary>
        /// Layout distinguishes only one channel from more than one; each change rebuilds the VU
        /// columns and reruns the size layout.
        /// </summary>
        public static DependencyProperty ChannelCountProperty = DependencyProperty.Register("ChannelCount", typeof(int), typeof(SingleFaderControl),
        new PropertyMetadata(2, new PropertyChangedCallback(OnChannelCountChanged)));

        [Category("ZennoNia"), Description("Does the Slider have 4 VUs?")]
        public int ChannelCount
        {
            get { return (int)GetValue(ChannelCountProperty); }
            set { SetValue(ChannelCountProperty, value); }
        }

        // Maximum

        public static DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(SingleFaderControl),
        new PropertyMetadata(20.0));

        /// <summary>
        /// Top of the fader travel, default 20. It has no change callback, so the thumb only moves
        /// to match a new Maximum on the next Value or size change.
        /// </summary>
        [Category("ZennoNia"), Description("Maximum value of slider")]
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        // Minimum

        public static DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(SingleFaderControl),
        new PropertyMetadata(-60.0));

        /// <summary>
        /// Bottom of the fader travel, default -60. Like Maximum, it takes effect on the next Value
        /// or size change.
        /// </summary>
        [Category("ZennoNia"), Description("Minimum value of slider")]
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        // Value

        public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(SingleFaderControl),
        new PropertyMetadata(0.0, new PropertyChangedCallback(OnValueChanged)));

        /// <summary>
        /// Each change clamps the value to Minimum..Maximum, moves the thumb, refreshes
        /// ValueTooltip and raises VolumeChanged.
        /// </summary>
        [Category("ZennoNia"), Description("Default value of slider")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Shows one decimal, so -12.34 becomes "-12.3"; anything at or below -59.8 is treated as
        /// silence and shown as "-∞". The format uses the current culture's decimal separator.
        /// </summary>
        public string ValueTooltip
        { get { return Value > -59.8 ? string.Format("{0:0.0}",Value) : "-∞" ; } }

        // Vu1Value

        public static DependencyProperty Vu1ValueProperty = DependencyProperty.Register("Vu1Value", typeof(double), typeof(SingleFaderControl),
        new PropertyMetadata(-60.0, new PropertyChangedCallback(OnVUValueChanged)));

        /// <summary>
        /// Level in dB for VU channel index 0. The default of -60 is at or below the -59.8 silence
        /// threshold, so the meter starts fully covered.
        /// </summary>
        [Category("ZennoNia"), Description("Vu11Value")]
        public double Vu1Value
        {
            get { return (double)GetValue(Vu1ValueProperty); }
            set { SetValue(Vu1ValueProperty, value); }
        }

        // Vu2Value

        public static DependencyProperty Vu2ValueProperty = DependencyProperty.Register("Vu2Value", typeof(double), typeof(SingleFaderControl),
        new PropertyMetadata(-60.0, new PropertyChangedCallback(OnVUValueChanged)));

        /// <summary>
        /// Level in dB for VU channel index 1; it is only visible when ChannelCount is above 1.
        /// </summary>
        [Category("ZennoNia"), Description("Vu2Value")]
        public double Vu2Value
        {
            get { return (double)GetValue(Vu2ValueProperty); }
            set { SetValue(Vu2ValueProperty, value); }
        }

        // MouseSensitivity

        public static DependencyProperty MouseSensitivityProperty = DependencyProperty.Register("MouseSensitivity", typeof(double), typeof(SingleFaderControl),
        new PropertyMetadata(1.0));

        /// <summary>
        /// Plain multiplier on the drag delta in OnMouseMove; nothing here clamps it to the range
        /// in its description.
        /// </summary>
        [Category("ZennoNia"), Description("Mouse Sensitivity between 1.0 and 10.0")]
        public double MouseSensitivity
        {
            get { return (double)GetValue(MouseSensitivityProperty); }
            set { SetValue(MouseSensitivityProperty, value); }
        }

        // IsGrayscale

        public static DependencyProperty IsGrayscaleProperty = DependencyProperty.Register("IsGrayscale", typeof(bool), typeof(SingleFaderControl),
        new PropertyMetadata(false, new PropertyChangedCallback(OnIsGrayscaleChanged)));

        /// <summary>
        /// Toggling swaps all three brushes between the normal and "Disabled" resource variants.
        /// </summary>
        [Category("ZennoNia"), Description("Should this slider display in grayscale")]
        public bool IsGrayscale
        {
            get { return (bool)GetValue(IsGrayscaleProperty); }
            set { SetValue(IsGrayscaleProperty, value); }
        }

        // IsFollow

        public static DependencyProperty IsFollowProperty = DependencyProperty.Register("IsFollow", typeof(bool), typeof(SingleFaderControl),
        new PropertyMetadata(false, new PropertyChangedCallback(OnIsFollowChanged)));

        [Category("ZennoNia"), Description("Should this show a highlight for follow")]
        public bool IsFollow
        {
            get { return (bool)GetValue(IsFollowProperty); }
            set { SetValue(IsFollowProperty, value); }
        }


        // TopBrush

        public static DependencyProperty TopBrushProperty = DependencyProperty.Register("TopBrush", typeof(Brush), typeof(SingleFaderControl),
        new PropertyMetadata(Brushes.Red));

        /// <summary>
        /// The constructor overwrites this with the "AudiomixerFaderVuTopBrush" resource, so the
        /// red default only shows in design mode. The same holds for the two brushes below.
        /// </summary>
        public Brush TopBrush
        {
            get { return (Brush)GetValue(TopBrushProperty); }
            set { SetValue(TopBrushProperty, value); }
        }


        // BottomBrush

        public static DependencyProperty BottomBrushProperty = DependencyProperty.Register("BottomBrush", typeof(Brush), typeof(SingleFaderControl),
        new PropertyMetadata(new BrushConverter().ConvertFrom("#FFFACB92") as Brush));

        public Brush BottomBrush
        {
            get { return (Brush)GetValue(BottomBrushProperty); }
            set { SetValue(BottomBrushProperty, value); }
        }


        // SliderBrush

        public static DependencyProperty SliderBrushProperty = DependencyProperty.Register("SliderBrush", typeof(Brush), typeof(SingleFaderControl),
        new PropertyMetadata(new BrushConverter().ConvertFrom("#FF101010") as Brush));

        public Brush SliderBrush
        {
            get { return (Brush)GetValue(SliderBrushProperty); }
            set { SetValue(SliderBrushProperty, value); }
        }


        /// <summary>
        /// Set by a master's AddSlave. While true, this control ignores its own Vu1Value/Vu2Value
        /// changes and is drawn only through the master's UpdateVU calls.
        /// </summary>
        public bool IsSlave
        {
            get; set;
        }

        #endregion

        /// <summary>
        /// Raised after each Value change. The sender is the control and the args carry the changed
        /// property.
        /// </summary>
        public event EventHandler<DpEventArgs> VolumeChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool UseCompressedLayout
        {
            get { return (bool)GetValue(UseCompressedLayoutProperty); }
            set { SetValue(UseCompressedLayoutProperty, value); }
        }

        public static DependencyProperty UseCompressedLayoutProperty = DependencyProperty.Register("UseCompressedLayout", typeof(bool), typeof(SingleFaderControl),
        new UIPropertyMetadata(false, new PropertyChangedCallback(OnUseCompressedLayoutChanged)));


        /// <summary>
        /// Set true by UpdateVU when a level reaches 19.8 dB, then reset to false by a 3-second
        /// timer.
        /// </summary>
        public bool IsClipped
        {
            get { return (bool)GetValue(IsClippedProperty); }
            set { SetValue(IsClippedProperty, value); }
        }

        public static DependencyProperty IsClippedProperty = DependencyProperty.Register("IsClipped", typeof(bool), typeof(SingleFaderControl),
        new UIPropertyMetadata(false));


        /// <summary>
        /// Filled by name lookup ("VU_1", "VU_2") in HandleSizeChange; index 0 and 1 match Vu1Value
        /// and Vu2Value.
        /// </summary>
        Border[] m_VUs = new Border[2];

        /// <summary>
        /// Controls whose VU meters follow this one. Entries are added only if they are not already
        /// a slave anywhere.
        /// </summary>
        List<IVUControl> m_SlaveList = new List<IVUControl>();

        /// <summary>
        /// Largest thumb ActualHeight seen so far, used instead of the live height in
        /// HandleValueChanged.
        /// </summary>
        int _storedThumbHeight = 0;

        VUVisual m_VuCover;
        DateTime m_LastUpdate;

        Thumb m_ThumbControl;
        FrameworkElement m_SliderThumb, m_Track, m_HighlightCover;

        /// <summary>
        /// Only the most recent clip timer is kept; a new clip stops the previous timer before
        /// starting a fresh one.
        /// </summary>
        DispatcherTimer m_DispatcherTimer;

        // for the mousedown & drag behaviour
        protected Point? m_mouseDownLocation;
        /// <summary>
        /// Element that received the left press; non-null from press until mouse capture is lost.
        /// StopDragging relies on it being set.
        /// </summary>
        protected FrameworkElement m_mouseDownSlider = null;

        /// <summary>
        /// Target of the double-click reset: the Value as it stands right after
        /// InitializeComponent.
        /// </summary>
        double m_DefaultValue;


        public SingleFaderControl()
        {
            InitializeComponent();

            // In the designer, no handlers, brushes or default are set up.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            LostMouseCapture += OnLostMouseCapture;
            GotMouseCapture += OnGotMouseCapture;
            IsVisibleChanged += OnIsVisibleChanged;

            // Marking the event handled suppresses any context menu on the fader.
            ContextMenuOpening += (sender, args) =>
            {
                args.Handled = true;
            };

            m_DefaultValue = this.Value;

            m_LastUpdate = DateTime.MinValue;

            // FindResource throws if a key is missing, so these resources must be reachable from
            // the control.
            TopBrush = FindResource("AudiomixerFaderVuTopBrush") as Brush;
            BottomBrush = FindResource("AudiomixerFaderVuBottomBrush") as Brush;
            SliderBrush = FindResource("AudiomixerSliderBrush") as Brush;
        }

        /// <summary>
        /// Redraws the VU cover and every slave and returns the summed change count reported by
        /// each RenderRectangle. It returns 0 until OnLoaded has run and a VuCover has been found.
        /// </summary>
        public int UpdateRender()
        {
            int changed = 0;

            if (m_VuCover == null || !m_Loaded)
            {
                return 0;
            }

            changed += this.m_VuCover.RenderRectangle();

            foreach (IVUControl ivu in this.m_SlaveList)
            {
                changed += ivu.UpdateRender();
            }

            return changed;
        }

        bool m_Loaded = false;

        /// <summary>
        /// Must run before dragging or VU updates work. It resolves the track, thumb and highlight
        /// parts by name, performs the first layout, and only then subscribes to size and
        /// visibility changes.
        /// </summary>
        public void OnLoaded(object sender, EventArgs e)
        {

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }


            m_Loaded = true;

            var contentControl = FindName("QF_Template") as ContentControl;

            m_Track = FindName("FaderTrack1") as FrameworkElement;

            m_SliderThumb = FindName("SliderThumb1") as FrameworkElement;


            m_ThumbControl = FindName("ThumbControl1") as Thumb;


            m_HighlightCover = FindName("HighlightCover1") as FrameworkElement;


            // Channel layout goes first, so that HandleSizeChange resolves the VU borders against
            // the final column setup.
            this.HandleChannelCountChanged();
            this.HandleSizeChange();

            this.SizeChanged += FaderControl_SizeChanged;
            this.IsVisibleChanged += FaderControl_IsVisibleChanged;
        }

        /// <summary>
        /// UpdateVU ignores levels while the control is hidden, so on becoming visible both current
        /// levels are pushed again.
        /// </summary>
        void FaderControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // when we show again, make sure we sync the vu values
            if (IsVisible)
            {
                this.HandleVUValueChanged(SingleFaderControl.Vu1ValueProperty);
                this.HandleVUValueChanged(SingleFaderControl.Vu2ValueProperty);
            }
        }

        /// <summary>
        /// A resize redoes the column layout and the full height-dependent layout, including thumb
        /// position and VU levels.
        /// </summary>
        void FaderControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.HandleChannelCountChanged();
            this.HandleSizeChange();
        }

        #region Event handlers

        protected static void OnUseCompressedLayoutChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        protected static void OnIsFollowChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Brushes are picked by resource key, so theme changes to those resources are reflected
        /// the next time the flag toggles.
        /// </summary>
        protected static void OnIsGrayscaleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SingleFaderControl f = o as SingleFaderControl;

            if (f == null)
            {
                return;
            }

            if (f.IsGrayscale)
            {
                f.TopBrush = f.FindResource("AudiomixerFaderVuTopBrushDisabled") as Brush;
                f.BottomBrush = f.FindResource("AudiomixerFaderVuBottomBrushDisabled") as Brush;
                f.SliderBrush = f.FindResource("AudiomixerSliderBrushDisabled") as Brush;
            }
            else
            {
                f.TopBrush = f.FindResource("AudiomixerFaderVuTopBrush") as Brush;
                f.BottomBrush = f.FindResource("AudiomixerFaderVuBottomBrush") as Brush;
                f.SliderBrush = f.FindResource("AudiomixerSliderBrush") as Brush;
            }
        }

        protected static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SingleFaderControl f = o as SingleFaderControl;

            if (f == null)
            {
                return;
            }

            // Listeners bound to ValueTooltip are notified here, because that property is computed
            // from Value and has no change event of its own.
            if (e.Property == SingleFaderControl.ValueProperty)
            {
                f.PropertyChanged?.Invoke(f, new PropertyChangedEventArgs(nameof(ValueTooltip)));
            }

            // HandleValueChanged may clamp by calling SetValue. That re-enters this callback once
            // with an in-range value, so the tooltip and VolumeChanged also fire for the clamped
            // value.
            f.HandleValueChanged(e.Property);

            if (f.VolumeChanged != null)
            {
                f.VolumeChanged(o, new DpEventArgs(e.Property));
            }
        }

        protected static void OnVUValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SingleFaderControl f = o as SingleFaderControl;

            if (f == null)
            {
                return;
            }

            // A slave's meters are driven by its master, so its own VU property changes are not
            // rendered.
            if (!f.IsSlave)
            {
                f.HandleVUValueChanged(e.Property);
            }
        }

        /// <summary>
        /// Both the column layout and the height-dependent layout depend on the channel count, so
        /// both are redone.
        /// </summary>
        protected static void OnChannelCountChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SingleFaderControl f = o as SingleFaderControl;


            if (f == null)
            {
                return;
            }

            f.HandleChannelCountChanged();
            f.HandleSizeChange();
        }

        /// <summary>
        /// Only records the pressed element and the point relative to it; the drag itself starts in
        /// OnMouseMove once movement exceeds the threshold.
        /// </summary>
        public void OnMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            if ((sender as FrameworkElement).IsEnabled)
            {
                m_mouseDownLocation = e.GetPosition(sender as FrameworkElement);

                m_mouseDownSlider = sender as FrameworkElement;
            }
        }

        // put the fader back to its default value on double click
        public void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Assigning Value runs the usual clamp, reposition and VolumeChanged path.
            Value = m_DefaultValue;
        }

        #endregion

        // Mouse capture changed.
        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            // Capture is lost both on a normal release in StopDragging and when the system takes
            // capture away. Either way the shared handler and the pressed slider are cleared,
            // which ends the drag state.
            Components.UI.Controls.MouseCaptureHandler.SetCapturedElement(null);
            m_mouseDownSlider = null;
        }

        private void OnGotMouseCapture(object sender, MouseEventArgs e)
        {
            if (m_mouseDownSlider != null)
            {
                // Records the slider in the shared MouseCaptureHandler, so OnMouseMove can tell
                // the dragging phase from the pre-drag phase.
                Components.UI.Controls.MouseCaptureHandler.SetCapturedElement(m_mouseDownSlider);
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Drags stop when the control is hidden while the handler reports this control as the
            // captured element.
            if (!this.IsVisible && Components.UI.Controls.MouseCaptureHandler.GetCapturedElement() == this)
            {
                this.StopDragging();
            }
        }

        // called at the start of the mouse drag
        private void StartDragging(Point location)
        {
            // The location is reset relative to the slider, so the first drag delta is measured
            // from where capture began.
            m_mouseDownLocation = location;

            if (m_mouseDownSlider != null)
            {
                m_mouseDownSlider.CaptureMouse();
            }
        }

        // called at the end of the mouse drag
        private void StopDragging()
        {
            // Precondition: m_mouseDownSlider is non-null. Releasing capture raises
            // LostMouseCapture, which clears the slider and the handler.
            FrameworkElement knob = m_SliderThumb;

            m_mouseDownLocation = null;

            var source = PresentationSource.FromVisual(this);
            if (source != null)
            {
                var xz = knob.PointToScreen(new Point(0d, 0d));
                xz.X += knob.ActualWidth / 2;
                xz.Y += knob.ActualHeight / 2;
            }

            m_mouseDownSlider.ReleaseMouseCapture();
        }

        #region Event handlers

        public virtual void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // The stop applies only when the handler reports this control itself as captured; the
            // event is then marked handled.
            if (Components.UI.Controls.MouseCaptureHandler.GetCapturedElement() == this)
            {
                this.StopDragging();
                e.Handled = true;
            }
        }

        public void OnMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            // Releasing the button ends the drag only if the pressed slider is the element
            // currently registered as captured.
            if (m_mouseDownSlider != null && Components.UI.Controls.MouseCaptureHandler.GetCapturedElement() == m_mouseDownSlider)
            {
                this.StopDragging();
            }
        }

        public virtual void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Pre-drag phase: nothing is captured yet, the button is still down and a press was
            // recorded.
            if (Components.UI.Controls.MouseCaptureHandler.GetCapturedElement() == null && MouseButtonState.Pressed == e.LeftButton && m_mouseDownSlider != null && m_mouseDownLocation.HasValue)
            {
                // A movement of more than 3 pixels on either axis starts a drag. For example, a
                // 2-pixel wobble keeps a double click from moving the fader, while 4 pixels starts
                // the drag.
                if (3.0 < Math.Abs(m_mouseDownLocation.Value.X - e.GetPosition(this).X) || 3.0 < Math.Abs(m_mouseDownLocation.Value.Y - e.GetPosition(this).Y))
                {
                    // Second phase below: the pressed slider is the captured element, so each move
                    // adjusts Value.
                    this.StartDragging(e.GetPosition(m_mouseDownSlider));
                }
            }
            else if (Components.UI.Controls.MouseCaptureHandler.GetCapturedElement() == m_mouseDownSlider && MouseButtonState.Pressed == e.LeftButton && m_mouseDownSlider != null && m_mouseDownLocation.HasValue)
            {
                // Either Ctrl or either Shift key gives a fine mode with one tenth of the normal
                // step.
                bool sensitive = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

                Point currentPosition = e.GetPosition(m_mouseDownSlider);

                double offset = currentPosition.Y - m_mouseDownLocation.Value.Y;
                double pc = 0.0;
                double pv = 0.0;

                // Delta as a fraction of the slider height. Example: a 200-pixel slider dragged 10
                // pixels down with sensitivity 1 gives 0.05, times the 80 dB range gives 4 dB, or
                // 0.4 dB in fine mode.
                pc = offset * MouseSensitivity / m_mouseDownSlider.ActualHeight;

                if (sensitive)
                {
                    pc /= 10.0;
                }

                pv = pc * (Maximum - Minimum);

                // Screen Y grows downward, so dragging down lowers the value; the Value callback
                // then clamps it.
                this.Value -= pv;

                var source = PresentationSource.FromVisual(this);
                // Without a presentation source the control is no longer connected to a window, so
                // the drag is ended.
                if (source == null)
                {
                    StopDragging();
                    return;
                }


                // The reference point moves to the current position, so each move applies only the
                // delta since the previous move.
                m_mouseDownLocation = e.GetPosition(sender as FrameworkElement);

            }
        }

        #endregion

        /// <summary>
        /// Returns null when the array is missing and throws for indexes other than 0 or 1. Entries
        /// are null until HandleSizeChange has found the borders.
        /// </summary>
        Border GetVuAtChannel(int channelNum)
        {
            if (m_VUs == null)
            {
                return null;
            }

            return m_VUs[channelNum];
        }

        /// <summary>
        /// Changed the view of a single Vu.
        /// This is used to control the vus, but we also need it to control the cover above the vu. 
        /// </summary>
        public void UpdateVU(int ind, double val)
        {
            // Hidden controls keep their old cover; FaderControl_IsVisibleChanged pushes the
            // current levels when the control is shown again.
            if (!this.IsVisible)
            {
                return;
            }

            Border myVu = this.GetVuAtChannel(ind);

            // A VU border with no width, either unlaid-out or in a collapsed column, is not drawn.
            if (myVu == null || myVu.ActualWidth < .1)
            {
                return;
            }

            int vu_channel = ind;

            VUVisual vu_cover = this.m_VuCover;

            if (vu_cover == null)
            {
                return;
            }

            // Silence (at or below -59.8 dB) covers the whole meter, since SetVu receives the
            // covered fraction.
            if (val <= -59.8)
            {
                vu_cover.SetVu(vu_channel, 1.0);
            }
            else
            {
                double hh = this.m_SliderThumb.ActualHeight / 2.0;
                double myval = 0.0;
                double height = 0.0;

                if (val > 25.0)
                {
                    myval = 1.0;
                    height = hh * 2;
                }
                else if (val > 20.0)
                {
                    myval = 1.0;
                    height = hh + hh * (val - 20.0) / 5.0;
                }
                else if (val > -60.0)
                {
                    // The -60..20 dB span maps linearly to 0..1. For example, -20 dB gives 40/80 =
                    // 0.5, so SetVu below receives 0.5 and half the meter is covered. Anything
                    // above 20 dB gives 1.0, and SetVu receives 0 with the meter fully uncovered.
                    myval = (val + 60.0) / (60.0 + 20.0);
                    height = hh;
                }
                else if (val > -65.0)
                {
                    myval = 0.0;
                    height = hh * (val + 65.0) / 5.0;
                }


                double runwayHeight = myVu.ActualHeight - this.m_SliderThumb.ActualHeight;
                double myheight = (1.0 - myval) * runwayHeight;
                myheight += hh * 2 - height;


                if (myheight < 0.0)
                {
                    myheight = 0.0;
                }

                if (myheight > myVu.ActualHeight)
                {
                    myheight = myVu.ActualHeight;
                }

                vu_cover.SetVu(vu_channel, 1.0 - myval);
            }

            // A level at or above 19.8 dB counts as clipping. IsClipped is set true and a new
            // 3-second timer is started, so the flag stays on until 3 seconds after the last
            // clipping level.
            if (val >= 19.8)
            {
                if (m_DispatcherTimer != null && m_DispatcherTimer.IsEnabled)
                {
                    m_DispatcherTimer.Stop();
                }

                // Background priority lets the reset tick yield to input and rendering work.
                m_DispatcherTimer = new DispatcherTimer(DispatcherPriority.Background);

                m_DispatcherTimer.Interval = TimeSpan.FromSeconds(3.0d);

                m_DispatcherTimer.Tick +=
                   (object sndr, EventArgs ee) =>
                   {
                       this.IsClipped = false;
                       DispatcherTimer timer = sndr as DispatcherTimer;
                       timer.Stop();

                   };

                m_DispatcherTimer.Start();

                this.IsClipped = true;
            }

            this.m_LastUpdate = DateTime.Now;
        }

        #region IVUControl Members

        /// <summary>
        /// Duplicates and controls already owned by another master are ignored. Once added, the
        /// slave's own VU changes are ignored and it is drawn from this control's levels.
        /// </summary>
        public void AddSlave(IVUControl slave)
        {
            if (!this.m_SlaveList.Contains(slave) && !slave.IsSlave)
            {
                this.m_SlaveList.Add(slave);
                slave.IsSlave = true;
            }
        }

        /// <summary>
        /// Slaves are released but their meters keep the last levels; RemoveSlave is the path that
        /// also clears a slave's meter.
        /// </summary>
        public void ClearSlaves()
        {
            foreach (IVUControl slave in this.m_SlaveList)
            {
                slave.IsSlave = false;
            }
            this.m_SlaveList.Clear();
        }

        /// <summary>
        /// After removal the slave renders its own VU values again. Its meter is first reset to
        /// silence so it does not show the master's last level.
        /// </summary>
        public void RemoveSlave(IVUControl slave)
        {
            if (this.m_SlaveList.Contains(slave))
            {
                this.m_SlaveList.Remove(slave);
                slave.IsSlave = false;
                slave.ClearVU();
            }
        }

        /// <summary>
        /// Only channel 0 is reset; -59.8 falls in the silence branch of UpdateVU and covers that
        /// meter fully.
        /// </summary>
        public void ClearVU()
        {
            this.UpdateVU(0, -59.8);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Resize the layout depending of the height of the control.
        /// </summary>
        private void HandleSizeChange()
        {
            // Reset first so the compressed branch below decides visibility from a known state.
            LeftFadersAndCover.Visibility = Visibility.Visible;

            // Below 150 pixels the 0 dB grid and left fader are hidden and the compact knob shown.
            // Below 92 pixels the VU row collapses too, unless the control's Name contains "Gain".
            if (this.ActualHeight < 150)
            {
                _0db_Grid.Visibility = Visibility.Hidden;

                Fader_Left.Visibility = Visibility.Hidden;

                FaderKnob.Visibility = Visibility.Visible;

                if (this.ActualHeight < 92 && !Name.Contains("Gain"))
                {
                    LeftFadersAndCover.Visibility = Visibility.Hidden;
                    VuRow.Height = new GridLength(0);
                }
                else
                {
                    LeftFadersAndCover.Visibility = Visibility.Visible;
                    VuRow.Height = new GridLength(335, GridUnitType.Star);
                }
            }
            else
            {
                VuRow.Height = new GridLength(335, GridUnitType.Star);
                _0db_Grid.Visibility = Visibility.Visible;

                Fader_Left.Visibility = Visibility.Visible;

                FaderKnob.Visibility = Visibility.Hidden;
            }

            // The VU borders and cover are looked up again on every layout pass, since template
            // parts may be recreated.
            for (int i = 0; i < m_VUs.Length; i++)
            {
                string VuName = "VU_" + (i + 1);
                m_VUs[i] = FindName(VuName) as Border;
            }

            m_VuCover = FindName("VuCover") as VUVisual;


            // After the layout change, column widths, both meter levels and the thumb position are
            // recomputed against the new sizes.
            this.HandleChannelCountChanged();
            this.HandleVUValueChanged(Vu1ValueProperty);
            this.HandleVUValueChanged(Vu2ValueProperty);
            this.HandleValueChanged(ValueProperty);
        }


        /// <summary>
        /// This handles updating the vu renderer.  It needs to know if this is channel 1 or channel 2.
        /// </summary>
        private void HandleVUValueChanged(DependencyProperty dp)
        {
            // Any property other than Vu2Value is treated as channel 0.
            int ind = 0;
            if (dp == Vu1ValueProperty)
            {
                ind = 0;
            }
            else if (dp == Vu2ValueProperty)
            {
                ind = 1;
            }

            double vol = (double)GetValue(dp);
            this.UpdateVU(ind, vol);

            // The same level goes to each slave, which is how slaves mirror this control's meters.
            foreach (IVUControl ivu in this.m_SlaveList)
            {
                ivu.UpdateVU(ind, vol);
            }
        }


        /// <summary>
        /// Handle the rendering of value changes.
        /// </summary>
        private void HandleValueChanged(DependencyProperty value)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Before the template is applied there are no children or parts to position.
            if (this.VisualChildrenCount < 1)
            {
                return;
            }

            FrameworkElement F = m_SliderThumb;
            Thumb t = m_ThumbControl;
            // A zero-height track means layout has not happened yet; the next size change calls
            // this again.
            if (F == null || m_Track == null || m_HighlightCover == null || m_Track.ActualHeight < 0.0001)
            {
                return;
            }

            // Clamping writes back through SetValue, which re-enters OnValueChanged with the
            // in-range value.
            if ((double)GetValue(value) > Maximum)
            {
                SetValue(value, Maximum);
            }

            if ((double)GetValue(value) < Minimum)
            {
                SetValue(value, Minimum);
            }

            double range = (double)GetValue(MaximumProperty) - (double)GetValue(MinimumProperty);

            double proportion = 0.0;
            if (range >= 0.1)
            {
                proportion = ((double)GetValue(value) - (double)GetValue(MinimumProperty)) / range;
            }

            // BUG WARNING:  Since the thumb gets set height but we are using ActualHeight for layout purposes ....
            //               we need to store away what the height was once it is not height = 0, otherwise it will
            //               quickly shrink in size upon subsequent method calls (re-layouts), so we store = max of ActualHeight or stored height.

            Thickness sm = F.Margin;
            var tempheight = Math.Max((int)F.ActualHeight, _storedThumbHeight);
            _storedThumbHeight = tempheight; // update to the max of previous values
            if (tempheight == 0) // for the initial case where stored height was 0, use default handle height of 33
            {
                tempheight = 33;
            }

            // The top margin scales from 0 at Maximum to track minus thumb height at Minimum.
            // Example: track 300, thumb 33 and range 80 give 267/80 pixels per dB, so 0 dB sits at
            // 20 × 3.3375 = 66.75.
            sm.Top = (Maximum - (double)GetValue(value)) * ((m_Track.ActualHeight - tempheight) / range);
            sm.Bottom = -1 * tempheight;
            F.Margin = sm;
            // The highlight cover reaches the thumb's vertical center.
            m_HighlightCover.Height = sm.Top + tempheight / 2;

            // The thumb is tagged "lit" while the value is within 0.1 dB of 0 dB, for example
            // 0.05, and untagged otherwise.
            t.Tag = Math.Abs((double)GetValue(value) - 0.0) < 0.1 ? "lit" : null;
        }


        /// <summary>
        /// Handle the rendering of channel count changes.
        /// </summary>
        private void HandleChannelCountChanged()
        {
            int cc = this.ChannelCount;
            VuCover.NumChannels = ChannelCount;
            // Integer division: 2 channels give 9 pixels per meter and 1 gives 18. A ChannelCount
            // of 0 throws DivideByZeroException here.
            VuCover.VuWidth = 18 / ChannelCount;

            // Two 9-pixel columns plus a 1-pixel gap give 19 pixels, the same total width as the
            // single 19-pixel column below. VU_1 drops its right border so the pair meets at the
            // gap.
            if (cc > 1)
            {
                VU1Column.Width = new GridLength(9);
                VU_1.BorderThickness = new Thickness(1, 1, 0, 1);

                GapColumn.Width = new GridLength(1);
                VU_2.Visibility = Visibility.Visible;
                VU2Column.Width = new GridLength(9);
            }
            else
            {
                VU1Column.Width = new GridLength(19);
                VU_1.BorderThickness = new Thickness(1);

                GapColumn.Width = new GridLength(0);
                VU_2.Visibility = Visibility.Collapsed;
                VU2Column.Width = new GridLength(0);
            }
        }

        #endregion

        /// <summary>
        /// Sets both levels to vu_db, but only when the control is grayscale, both meters show the
        /// same non-silent level, and that level differs from vu_db.
        /// </summary>
        public void SyncGrayscaleVuRender(double vu_db)
        {
            if (this.IsGrayscale &&
                (this.Vu1Value == this.Vu2Value) &&
                (this.Vu1Value != vu_db) &&
                (this.Vu1Value > -59.8))
            {
                // Each assignment goes through OnVUValueChanged, so both meters and any slaves are
                // redrawn unless this control is itself a slave.
                Vu1Value = Vu2Value = vu_db;
            }
        }
    }
}
