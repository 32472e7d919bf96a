// Stand-in for Components.UI.WindowedControls' TextEntryDialog: the product's styled dialogs are not here.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A window that asks for one line of text: OK gives DialogResult true, Cancel false.
    /// </summary>
    public class TextEntryDialog : Window
    {
        public readonly Label Dialog_Title = new Label();
        public readonly Label TextBoxLabel = new Label();
        public readonly Button OKButton = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 0, 8, 0) };
        public readonly Button CancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80 };
        private readonly TextBox m_entry = new TextBox { MinWidth = 240 };

        public TextEntryDialog()
        {
            OKButton.Click += (sender, e) => DialogResult = true;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(OKButton);
            buttons.Children.Add(CancelButton);
            var layout = new StackPanel { Margin = new Thickness(10) };
            layout.Children.Add(Dialog_Title);
            layout.Children.Add(TextBoxLabel);
            layout.Children.Add(m_entry);
            layout.Children.Add(buttons);
            Content = layout;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// The text in the entry field.
        /// </summary>
        public string TextEntryField
        {
            get { return m_entry.Text; }
            set { m_entry.Text = value; }
        }
    }
}
