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

        public event EventHandler StartedEditing;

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
    }
}
