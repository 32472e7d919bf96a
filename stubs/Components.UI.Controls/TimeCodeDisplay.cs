// Components.UI.Controls' TimeCodeDisplay, the product's own control, written from its callers.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.UI.Controls
{
    /// <summary>
    /// A time code field: PART_Text shows OutputString (or the override text for the time, or the
    /// speed text set last). Dragging the mouse up or down over it moves the time a frame per pixel,
    /// within Minimum and Maximum, while the display holds the mouse capture; TimeChanged is raised
    /// whenever the time changes.
    /// </summary>
    public class TimeCodeDisplay : Control
    {
        static TimeCodeDisplay()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeCodeDisplay), new FrameworkPropertyMetadata(typeof(TimeCodeDisplay)));
        }

        private TextBlock m_Text;
        private string m_SpeedText;
        private Point? m_DragFrom;

        public static readonly DependencyProperty SecondsProperty = DependencyProperty.Register(
            "Seconds", typeof(double), typeof(TimeCodeDisplay), new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSecondsChanged));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(TimeCodeDisplay), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(TimeCodeDisplay), new PropertyMetadata(double.MaxValue));

        public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register(
            "FrameRate", typeof(double), typeof(TimeCodeDisplay), new PropertyMetadata(30.0));

        public static readonly DependencyProperty DisplayMultiplierProperty = DependencyProperty.Register(
            "DisplayMultiplier", typeof(double), typeof(TimeCodeDisplay), new PropertyMetadata(1.0));

        /// <summary>
        /// Raised when the shown time changes.
        /// </summary>
        public event EventHandler<TimeDisplayChangedEventArgs> TimeChanged;

        public double Seconds
        {
            get { return (double)GetValue(SecondsProperty); }
            set { SetValue(SecondsProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double FrameRate
        {
            get { return (double)GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
        }

        public double DisplayMultiplier
        {
            get { return (double)GetValue(DisplayMultiplierProperty); }
            set { SetValue(DisplayMultiplierProperty, value); }
        }

        /// <summary>
        /// The time shown: Seconds times DisplayMultiplier.
        /// </summary>
        public double DisplaySeconds
        {
            get { return Seconds * DisplayMultiplier; }
        }

        /// <summary>
        /// Texts shown in place of the time for given values of Seconds.
        /// </summary>
        public Dictionary<double, string> TimeCodeOverrides { get; set; } = new Dictionary<double, string>();

        /// <summary>
        /// Shows the given text in place of the time until the time changes.
        /// </summary>
        public void SetSpeed(string speed)
        {
            m_SpeedText = speed;
            ShowTime();
        }

        private static void OnSecondsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var display = (TimeCodeDisplay)d;
            display.m_SpeedText = null;
            display.TimeChanged?.Invoke(display, new TimeDisplayChangedEventArgs());
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_Text = GetTemplateChild("PART_Text") as TextBlock;
            ShowTime();
        }

        private void ShowTime()
        {
            if (m_Text == null)
                return;
            if (!string.IsNullOrEmpty(m_SpeedText))
                m_Text.Text = m_SpeedText;
            else if (TimeCodeOverrides != null && TimeCodeOverrides.TryGetValue(Seconds, out string text))
                m_Text.Text = text;
            else
                m_Text.Text = OutputString;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (CaptureMouse())
            {
                m_DragFrom = e.GetPosition(this);
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_DragFrom == null || !IsMouseCaptured)
                return;
            Point at = e.GetPosition(this);
            int frames = (int)Math.Round(m_DragFrom.Value.Y - at.Y);
            if (frames == 0)
                return;
            m_DragFrom = at;
            double seconds = Seconds + frames / Math.Max(1.0, FrameRate);
            SetCurrentValue(SecondsProperty, Math.Max(Minimum, Math.Min(Maximum, seconds)));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            m_DragFrom = null;
            if (IsMouseCaptured)
                ReleaseMouseCapture();
        }

        public static readonly DependencyProperty TimecodeProperty =
            DependencyProperty.Register(nameof(Timecode), typeof(double), typeof(TimeCodeDisplay), new PropertyMetadata(0.0));

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register(nameof(Duration), typeof(double), typeof(TimeCodeDisplay), new PropertyMetadata(0.0));

        /// <summary>
        /// The time shown, in seconds.
        /// </summary>
        public double Timecode
        {
            get { return (double)GetValue(TimecodeProperty); }
            set { SetValue(TimecodeProperty, value); }
        }

        public double Duration
        {
            get { return (double)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        /// <summary>
        /// Whether the time is shown counting down (the user's choice, which the owner keeps; the
        /// display shows the time it is given either way).
        /// </summary>
        public bool IsCountdown { get; set; } = true;

        /// <summary>
        /// The shown time as text, "HH:MM:SS:FF" at the frame rate.
        /// </summary>
        public string OutputString
        {
            get
            {
                int rate = Math.Max(1, (int)Math.Round(FrameRate));
                long totalFrames = (long)Math.Floor(Math.Max(0, DisplaySeconds) * rate + 1e-6);
                long totalSeconds = totalFrames / rate;
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}:{3:00}",
                    totalSeconds / 3600, (totalSeconds / 60) % 60, totalSeconds % 60, totalFrames % rate);
            }
        }

        private readonly List<TimeCodeDisplay> _slaves = new List<TimeCodeDisplay>();

        /// <summary>A display that shows this one's time too (010's monitor tiles follow a DDR's display).</summary>
        public void AddSlave(TimeCodeDisplay slave)
        {
            if (slave == null || slave == this || _slaves.Contains(slave))
                return;
            _slaves.Add(slave);
            CopyTo(slave);
        }

        public void RemoveSlave(TimeCodeDisplay slave)
        {
            _slaves.Remove(slave);
        }

        /// <summary>Lets go of every display that followed this one.</summary>
        public void Cleanup()
        {
            _slaves.Clear();
        }

        /// <summary>The range the time runs over: Minimum and Maximum.</summary>
        public double CalculatedMinimum => Minimum;

        public double CalculatedMaximum => Maximum;

        /// <summary>The warning colour of the time left: ten and five seconds before the end.</summary>
        public TimecodeBrush TimecodeBrush
        {
            get
            {
                double left = Maximum - Seconds;
                if (Maximum <= 0 || left > 10.0)
                    return TimecodeBrush.Normal;
                return left > 5.0 ? TimecodeBrush.TenSeconds : TimecodeBrush.FiveSeconds;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SecondsProperty || e.Property == FrameRateProperty || e.Property == DisplayMultiplierProperty)
                ShowTime();
            if (e.Property == SecondsProperty || e.Property == MinimumProperty || e.Property == MaximumProperty || e.Property == FrameRateProperty)
            {
                foreach (TimeCodeDisplay slave in _slaves.ToArray())
                    CopyTo(slave);
            }
        }

        private void CopyTo(TimeCodeDisplay slave)
        {
            slave.FrameRate = FrameRate;
            slave.Minimum = Minimum;
            slave.Maximum = Maximum;
            slave.Seconds = Seconds;
        }
    }

    /// <summary>The time display's warning colours.</summary>
    public enum TimecodeBrush
    {
        Normal,
        TenSeconds,
        FiveSeconds,
    }
}
