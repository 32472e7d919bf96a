/*
 * Extends TextBox with a bindable string HintText dependency property that defaults to the empty
 * string; the class adds no other behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrisaDex.XDControlPanel.CustomControls {
    public class HintTextBox : TextBox {
        public static readonly DependencyProperty HintTextProperty =
            DependencyProperty.Register("HintText", typeof(string), typeof(HintTextBox), new PropertyMetadata(string.Empty));

        public string HintText {
            get { return (string)GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }
    }
}
