// Stand-in for Components.UI.Controls' in-place text entry (TextBoxPopup): the product's styled controls are not here.
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.UI.Controls
{
    /// <summary>
    /// A text box that a popup shows over an item to rename it; the box refuses the characters of
    /// <see cref="FilteredTextBox.InvalidChars"/>.
    /// </summary>
    public class TextBoxPopup : UserControl
    {
        public class FilteredTextBox : TextBox
        {
            public string InvalidChars { get; set; } = string.Empty;

            protected override void OnPreviewTextInput(TextCompositionEventArgs e)
            {
                e.Handled = e.Text.IndexOfAny(InvalidChars.ToCharArray()) >= 0;
                base.OnPreviewTextInput(e);
            }
        }

        public FilteredTextBox txtbx { get; } = new FilteredTextBox { MinWidth = 120 };

        public TextBoxPopup()
        {
            Content = txtbx;
        }
    }
}
