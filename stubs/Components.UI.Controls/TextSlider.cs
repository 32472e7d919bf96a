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
        /// <summary>The value that the slider treats as its default (its reset value).</summary>
        public double DefVal { get; set; }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(TextSlider), new PropertyMetadata(0.0, OnValueChanged));

        public event EventHandler<TextSliderValueChangedEventArgs> ValueChanged;

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(TextSlider), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(TextSlider), new PropertyMetadata(1.0));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(TextSlider), new PropertyMetadata(null));

        public static readonly DependencyProperty TextOnlyProperty = DependencyProperty.Register(
            "TextOnly", typeof(bool), typeof(TextSlider), new PropertyMetadata(false));

        public static readonly DependencyProperty InputControlProperty = DependencyProperty.Register(
            "InputControl", typeof(object), typeof(TextSlider), new PropertyMetadata(null));

        /// <summary>
        /// Raised while the value is dragged or typed.
        /// </summary>
        public event EventHandler DeltaChanged;

        /// <summary>
        /// Raised when the user lets go of the value.
        /// </summary>
        public event EventHandler<TextSliderFinishedEditingEventArgs> FinishedEditing;

        /// <summary>
        /// The step of one arrow key or wheel notch.
        /// </summary>
        public double Increment { get; set; } = 1.0;

        /// <summary>
        /// The decimals the value is shown with.
        /// </summary>
        public int DecimalPlaces { get; set; }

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

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool TextOnly
        {
            get { return (bool)GetValue(TextOnlyProperty); }
            set { SetValue(TextOnlyProperty, value); }
        }

        /// <summary>
        /// The object whose value the slider edits.
        /// </summary>
        public object InputControl
        {
            get { return GetValue(InputControlProperty); }
            set { SetValue(InputControlProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The value that a reset of the slider returns to.
        /// </summary>
        public double DefaultValue { get; private set; }

        public void ChangeDefault(double defaultValue)
        {
            DefaultValue = defaultValue;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TextSlider)d;
            slider.ValueChanged?.Invoke(slider, new TextSliderValueChangedEventArgs());
        }

        // As 010's positioning panel binds it: the value (ChangedValue), the step the user last
        // moved by (IncrementValue), the rule that corrects a typed value (Validation) and whether
        // focusing selects the text.
        public static readonly DependencyProperty ChangedValueProperty = DependencyProperty.Register(
            "ChangedValue", typeof(double), typeof(TextSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IncrementValueProperty = DependencyProperty.Register(
            "IncrementValue", typeof(double), typeof(TextSlider), new PropertyMetadata(0.0));

        public double ChangedValue
        {
            get { return (double)GetValue(ChangedValueProperty); }
            set { SetValue(ChangedValueProperty, Validation != null ? Validation(value) : value); }
        }

        public double IncrementValue
        {
            get { return (double)GetValue(IncrementValueProperty); }
            set { SetValue(IncrementValueProperty, value); }
        }

        public Func<double, double> Validation { get; set; }

        public bool SelectOnFocus { get; set; }
    }
}
