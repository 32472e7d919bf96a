// Replacement for Components.UI.Controls' text box attached properties, written from their callers.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// SelectAllTextOnFocus: a text box with it set selects all its text when it gets the
    /// keyboard focus.
    /// </summary>
    public static class TextBoxProperties
    {
        public static readonly DependencyProperty SelectAllTextOnFocusProperty = DependencyProperty.RegisterAttached(
            "SelectAllTextOnFocus", typeof(bool), typeof(TextBoxProperties), new PropertyMetadata(false, OnSelectAllTextOnFocusChanged));

        public static bool GetSelectAllTextOnFocus(TextBox textBox)
        {
            return (bool)textBox.GetValue(SelectAllTextOnFocusProperty);
        }

        public static void SetSelectAllTextOnFocus(TextBox textBox, bool value)
        {
            textBox.SetValue(SelectAllTextOnFocusProperty, value);
        }

        private static void OnSelectAllTextOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox == null)
                return;
            textBox.GotKeyboardFocus -= OnGotKeyboardFocus;
            if ((bool)e.NewValue)
                textBox.GotKeyboardFocus += OnGotKeyboardFocus;
        }

        private static void OnGotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            ((TextBox)sender).SelectAll();
        }
    }
}
