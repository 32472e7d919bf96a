// Components.UI.Controls' QuadSpinner, the product's own control, written from its callers.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    /// <summary>
    /// An X/Y pair of numbers that the user sets by dragging the thumb (PART_Thumb) over the pad
    /// (PART_Pad): X runs from MinimumX (left) to MaximumX (right), Y from -1 (bottom) to 1 (top).
    /// StartedEditing is raised when a drag starts, ValueChanged on each move, FinishedEditing when
    /// the drag ends. A double click puts back the axes' defaults (ChangeDefault) and raises
    /// ValueChanged and FinishedEditing.
    /// </summary>
    public class QuadSpinner : Control
    {
        static QuadSpinner()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuadSpinner), new FrameworkPropertyMetadata(typeof(QuadSpinner)));
        }

        private Canvas m_Pad;
        private Thumb m_Thumb;

        public static readonly DependencyProperty XValueProperty = DependencyProperty.Register(
            "XValue", typeof(double), typeof(QuadSpinner), new PropertyMetadata(0.0, (d, e) => ((QuadSpinner)d).PlaceThumb()));

        public static readonly DependencyProperty YValueProperty = DependencyProperty.Register(
            "YValue", typeof(double), typeof(QuadSpinner), new PropertyMetadata(0.0, (d, e) => ((QuadSpinner)d).PlaceThumb()));

        public static readonly DependencyProperty ZValueProperty = DependencyProperty.Register(
            "ZValue", typeof(double), typeof(QuadSpinner), new PropertyMetadata(0.0));

        public event EventHandler<QuadChangedEventArgs> ValueChanged;

        /// <summary>
        /// Sets the value that a reset returns the given axis (XValueProperty, YValueProperty or
        /// ZValueProperty) to.
        /// </summary>
        public void ChangeDefault(double defaultValue, DependencyProperty axis)
        {
            m_defaults[axis] = defaultValue;
        }

        private readonly Dictionary<DependencyProperty, double> m_defaults = new Dictionary<DependencyProperty, double>();

        protected override void OnMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (m_defaults.Count == 0)
                return;
            foreach (KeyValuePair<DependencyProperty, double> axis in m_defaults)
                SetCurrentValue(axis.Key, axis.Value);
            ValueChanged?.Invoke(this, new QuadChangedEventArgs());
            FinishedEditing?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler FinishedEditing;

        public double XValue
        {
            get { return (double)GetValue(XValueProperty); }
            set { SetValue(XValueProperty, value); }
        }

        public double YValue
        {
            get { return (double)GetValue(YValueProperty); }
            set { SetValue(YValueProperty, value); }
        }

        /// <summary>
        /// The third axis (a zoom beside the pan and tilt, say).
        /// </summary>
        public double ZValue
        {
            get { return (double)GetValue(ZValueProperty); }
            set { SetValue(ZValueProperty, value); }
        }

        public double MinimumX { get; set; } = -1.0;

        public double MaximumX { get; set; } = 1.0;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_Pad = GetTemplateChild("PART_Pad") as Canvas;
            m_Thumb = GetTemplateChild("PART_Thumb") as Thumb;
            if (m_Pad != null)
                m_Pad.SizeChanged += (s, e) => PlaceThumb();
            if (m_Thumb != null)
            {
                m_Thumb.DragStarted += (s, e) => StartedEditing?.Invoke(this, EventArgs.Empty);
                m_Thumb.DragDelta += OnThumbDragDelta;
                m_Thumb.DragCompleted += (s, e) => FinishedEditing?.Invoke(this, EventArgs.Empty);
            }
            PlaceThumb();
        }

        /// <summary>
        /// Moves the values by the drag: the pad's free width spans MinimumX to MaximumX, its free
        /// height -1 to 1. ScaleX/ScaleY move by the same step, which IncrementX/IncrementY give.
        /// </summary>
        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            double freeWidth = m_Pad.ActualWidth - m_Thumb.ActualWidth;
            double freeHeight = m_Pad.ActualHeight - m_Thumb.ActualHeight;
            double dx = freeWidth > 0 ? e.HorizontalChange / freeWidth * (MaximumX - MinimumX) : 0.0;
            double dy = freeHeight > 0 ? -e.VerticalChange / freeHeight * 2.0 : 0.0;
            if (dx == 0.0 && dy == 0.0)
                return;

            XValue = Math.Max(Math.Min(MinimumX, MaximumX), Math.Min(Math.Max(MinimumX, MaximumX), XValue + dx));
            YValue = Math.Max(-1.0, Math.Min(1.0, YValue + dy));
            SetCurrentValue(IncrementXProperty, dx);
            SetCurrentValue(IncrementYProperty, dy);
            SetCurrentValue(ScaleXProperty, ScaleX + dx);
            SetCurrentValue(ScaleYProperty, ScaleY + dy);
            ValueChanged?.Invoke(this, new QuadChangedEventArgs());
        }

        private void PlaceThumb()
        {
            if (m_Pad == null || m_Thumb == null)
                return;
            double range = MaximumX - MinimumX;
            double x = range != 0 ? (XValue - MinimumX) / range : 0.5;
            double y = (1.0 - YValue) / 2.0;
            Canvas.SetLeft(m_Thumb, Math.Max(0, Math.Min(1, x)) * Math.Max(0, m_Pad.ActualWidth - m_Thumb.ActualWidth));
            Canvas.SetTop(m_Thumb, Math.Max(0, Math.Min(1, y)) * Math.Max(0, m_Pad.ActualHeight - m_Thumb.ActualHeight));
        }

        // The two values as 010's positioning panel binds them (ScaleX/ScaleY), the step the user
        // last moved by (IncrementX/IncrementY), whether the two move together and whether the
        // arrows are off; StartedEditing is raised when the user starts dragging.
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register(
            "ScaleX", typeof(double), typeof(QuadSpinner), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register(
            "ScaleY", typeof(double), typeof(QuadSpinner), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IncrementXProperty = DependencyProperty.Register(
            "IncrementX", typeof(double), typeof(QuadSpinner), new PropertyMetadata(0.0));

        public static readonly DependencyProperty IncrementYProperty = DependencyProperty.Register(
            "IncrementY", typeof(double), typeof(QuadSpinner), new PropertyMetadata(0.0));

        public static readonly DependencyProperty DisableButtonsProperty = DependencyProperty.Register(
            "DisableButtons", typeof(bool), typeof(QuadSpinner), new PropertyMetadata(false));

        public event EventHandler StartedEditing;

        public double ScaleX
        {
            get { return (double)GetValue(ScaleXProperty); }
            set { SetValue(ScaleXProperty, value); }
        }

        public double ScaleY
        {
            get { return (double)GetValue(ScaleYProperty); }
            set { SetValue(ScaleYProperty, value); }
        }

        public double IncrementX
        {
            get { return (double)GetValue(IncrementXProperty); }
            set { SetValue(IncrementXProperty, value); }
        }

        public double IncrementY
        {
            get { return (double)GetValue(IncrementYProperty); }
            set { SetValue(IncrementYProperty, value); }
        }

        public bool DisableButtons
        {
            get { return (bool)GetValue(DisableButtonsProperty); }
            set { SetValue(DisableButtonsProperty, value); }
        }

        public bool LinkedSize { get; set; }
    }
}
