// Stand-in for Components.UI.Controls' TextSlider: the product's shared WPF controls are not here.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A number that the user sets; ValueChanged is raised whenever it changes.
    /// </summary>
    public class TextSlider : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(TextSlider), new PropertyMetadata(0.0, OnValueChanged));

        public event EventHandler<TextSliderValueChangedEventArgs> ValueChanged;

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TextSlider)d;
            slider.ValueChanged?.Invoke(slider, new TextSliderValueChangedEventArgs());
        }
    }
}
