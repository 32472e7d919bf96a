// Stand-in for Components.UI.Controls' ScrubBar: the product's shared WPF controls are not here.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A media scrub bar: a plain slider that also keeps an in and an out point. Every change of its
    /// value is reported as ValueChangedByUser; its callers ignore the changes they make themselves.
    /// </summary>
    public class ScrubBar : Slider
    {
        public static readonly DependencyProperty InPointProperty =
            DependencyProperty.Register(nameof(InPoint), typeof(double), typeof(ScrubBar), new PropertyMetadata(0.0));

        public static readonly DependencyProperty OutPointProperty =
            DependencyProperty.Register(nameof(OutPoint), typeof(double), typeof(ScrubBar), new PropertyMetadata(0.0));

        public event RoutedPropertyChangedEventHandler<double> ValueChangedByUser;

        public double InPoint
        {
            get { return (double)GetValue(InPointProperty); }
            set { SetValue(InPointProperty, value); }
        }

        public double OutPoint
        {
            get { return (double)GetValue(OutPointProperty); }
            set { SetValue(OutPointProperty, value); }
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            ValueChangedByUser?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
        }
    }
}
