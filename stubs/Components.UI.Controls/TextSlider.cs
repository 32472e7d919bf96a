// Components.UI.Controls' TextSlider, the product's own control, written from its callers.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Components.UI.Controls
{
    /// <summary>
    /// A number that the user sets by its slider (PART_Slider) or by typing it (PART_TextBox, taken
    /// on Enter or when the box loses the focus; Escape puts the shown value back). ValueChanged is
    /// raised whenever the value changes, DeltaChanged whenever the user moves it, and
    /// FinishedEditing when the user lets go of the slider or enters a text. Minimum and Maximum
    /// default to the whole range of double, so a value is kept within a range only when its caller
    /// sets one; without one the slider bar is hidden and the number is typed. A double click puts
    /// the default back (ChangeDefault, DefVal) as an edit of the user's.
    /// </summary>
    public class TextSlider : Control
    {
        static TextSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextSlider), new FrameworkPropertyMetadata(typeof(TextSlider)));
        }

        private Slider m_Slider;
        private TextBox m_TextBox;
        private bool m_Showing;
        private string m_ShownText;
        private bool m_Dragging;
        private double m_EditStartValue;

        /// <summary>The value that the slider treats as its default (its reset value).</summary>
        public double DefVal
        {
            get { return DefaultValue; }
            set { DefaultValue = value; }
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(TextSlider), new PropertyMetadata(0.0, OnValueChanged));

        public event EventHandler<TextSliderValueChangedEventArgs> ValueChanged;

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(TextSlider), new PropertyMetadata(double.MinValue));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(TextSlider), new PropertyMetadata(double.MaxValue));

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
        /// The value that a reset of the slider returns to; NaN (no reset) until one is set.
        /// </summary>
        public double DefaultValue { get; private set; } = double.NaN;

        public void ChangeDefault(double defaultValue)
        {
            DefaultValue = defaultValue;
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (double.IsNaN(DefaultValue))
                return;
            m_EditStartValue = Value;
            SetByUser(DefaultValue);
            ShowValue();
            FinishEdit();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TextSlider)d;
            slider.ShowValue();
            slider.SetCurrentValue(ChangedValueProperty, slider.Value);
            slider.ValueChanged?.Invoke(slider, new TextSliderValueChangedEventArgs());
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_Slider = GetTemplateChild("PART_Slider") as Slider;
            m_TextBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (m_Slider != null)
            {
                m_Slider.ValueChanged += OnSliderValueChanged;
                m_Slider.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(OnSliderDragStarted), true);
                m_Slider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnSliderDragCompleted), true);
            }
            if (m_TextBox != null)
            {
                m_TextBox.PreviewKeyDown += OnTextBoxKeyDown;
                m_TextBox.LostKeyboardFocus += (s, e) => TakeText();
                m_TextBox.GotKeyboardFocus += (s, e) =>
                {
                    if (SelectOnFocus)
                        m_TextBox.SelectAll();
                };
            }
            ShowValue();
        }

        /// <summary>
        /// Puts the value into the slider and the text box without taking it as the user's edit.
        /// </summary>
        private void ShowValue()
        {
            m_Showing = true;
            if (m_Slider != null)
            {
                m_Slider.SmallChange = Increment;
                m_Slider.Value = Value;
            }
            m_ShownText = Value.ToString("F" + Math.Max(0, DecimalPlaces), CultureInfo.CurrentCulture);
            if (m_TextBox != null)
                m_TextBox.Text = m_ShownText;
            m_Showing = false;
        }

        private void OnSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (m_Showing)
                return;
            // A drag is one edit from its start to its end; a click on the track or a key is an
            // edit of its own.
            if (!m_Dragging)
                m_EditStartValue = Value;
            SetByUser(e.NewValue);
            if (!m_Dragging)
                FinishEdit();
        }

        private void OnSliderDragStarted(object sender, DragStartedEventArgs e)
        {
            m_Dragging = true;
            m_EditStartValue = Value;
        }

        private void OnSliderDragCompleted(object sender, DragCompletedEventArgs e)
        {
            m_Dragging = false;
            FinishEdit();
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                TakeText();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                ShowValue();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Takes the typed number, kept within Minimum and Maximum; text that is no number puts the
        /// shown value back, and the shown text as it was is no edit.
        /// </summary>
        private void TakeText()
        {
            if (m_TextBox == null || m_Showing || m_TextBox.Text == m_ShownText)
                return;
            if (!double.TryParse(m_TextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double typed)
                && !double.TryParse(m_TextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out typed))
            {
                ShowValue();
                return;
            }
            if (Maximum >= Minimum)
                typed = Math.Max(Minimum, Math.Min(Maximum, typed));
            m_EditStartValue = Value;
            SetByUser(typed);
            ShowValue();
            FinishEdit();
        }

        private void SetByUser(double value)
        {
            double old = Value;
            SetCurrentValue(ValueProperty, value);
            if (Value != old)
            {
                SetCurrentValue(IncrementValueProperty, Value - old);
                DeltaChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void FinishEdit()
        {
            FinishedEditing?.Invoke(this, new TextSliderFinishedEditingEventArgs { ValueChanged = Value != m_EditStartValue });
        }

        // As 010's positioning panel binds it: the value (ChangedValue), the step the user last
        // moved by (IncrementValue), the rule that corrects a typed value (Validation) and whether
        // focusing selects the text. ChangedValue follows Value both ways; Validation corrects
        // what is set on it.
        public static readonly DependencyProperty ChangedValueProperty = DependencyProperty.Register(
            "ChangedValue", typeof(double), typeof(TextSlider), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => d.SetCurrentValue(ValueProperty, e.NewValue),
                (d, value) => ((TextSlider)d).Validation != null ? ((TextSlider)d).Validation((double)value) : value));

        public static readonly DependencyProperty IncrementValueProperty = DependencyProperty.Register(
            "IncrementValue", typeof(double), typeof(TextSlider), new PropertyMetadata(0.0));

        public double ChangedValue
        {
            get { return (double)GetValue(ChangedValueProperty); }
            set { SetValue(ChangedValueProperty, value); }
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
