/*
 * Digit-only text box whose value is clamped to MinimumValue..MaximumValue (0 and int.MaxValue by
 * default). Keys are filtered before input and the range is enforced after each change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace Components.UI.RemoteStreaming.Controls
{
    public partial class RangedIntegerTextInputControl : UserControl
    {
        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register("MinimumValue", typeof(int), typeof(RangedIntegerTextInputControl), new PropertyMetadata(0));
        public int MinimumValue
        {
            get { return (int)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }


        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue", typeof(int), typeof(RangedIntegerTextInputControl), new PropertyMetadata(int.MaxValue));
        public int MaximumValue
        {
            get { return (int)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }


        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RangedIntegerTextInputControl), new PropertyMetadata(string.Empty));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }


        public RangedIntegerTextInputControl()
        {
            InitializeComponent();
        }


        #region Textboxs
        /// <summary>
        /// Rejects any composition whose first character is not a digit, so a minus sign or a
        /// letter never reaches the box.
        /// </summary>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !char.IsDigit(e.Text[0]);
        }

        /// <summary>
        /// An empty box or a value below the minimum becomes MinimumValue, a value above the
        /// maximum becomes MaximumValue, and the caret moves to the end. Example: with range
        /// 1..100, typing "1000" gives "100", and deleting everything gives "1". Text that
        /// int.TryParse rejects, such as a digit run too long for an int, is left as it is. Writing
        /// the text raises this handler again, and that second pass finds the value in range.
        /// </summary>
        private void OnNumericalInputTextChanged(object sender, TextChangedEventArgs e)
        {
            int value = 0;
            bool empty = string.IsNullOrEmpty(NumericalInput_tb.Text);

            if (empty || (int.TryParse(NumericalInput_tb.Text, out value) && value < MinimumValue))
            {
                NumericalInput_tb.Text = MinimumValue.ToString();
                NumericalInput_tb.CaretIndex = NumericalInput_tb.Text.Length;
                e.Handled = true;
            }
            else if ((!empty && int.TryParse(NumericalInput_tb.Text, out value)) && value > MaximumValue)
            {
                NumericalInput_tb.Text = MaximumValue.ToString();
                NumericalInput_tb.CaretIndex = NumericalInput_tb.Text.Length;
                e.Handled = true;
            }
        }
        #endregion
    }
}
