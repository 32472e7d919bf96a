// Stand-in for Components.UI.Controls' QuadSpinner: the product's shared WPF controls are not here.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// An X/Y pair of numbers that the user sets.
    /// </summary>
    public class QuadSpinner : Control
    {
        public static readonly DependencyProperty XValueProperty = DependencyProperty.Register(
            "XValue", typeof(double), typeof(QuadSpinner), new PropertyMetadata(0.0));

        public static readonly DependencyProperty YValueProperty = DependencyProperty.Register(
            "YValue", typeof(double), typeof(QuadSpinner), new PropertyMetadata(0.0));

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

        public double MinimumX { get; set; }

        public double MaximumX { get; set; }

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
