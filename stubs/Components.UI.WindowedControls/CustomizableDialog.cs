// Stand-in for Components.UI.WindowedControls' CustomizableDialog: the product's styled dialogs are not here.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A question window whose parts the caller fills: a title, a message, two alert lines (shown
    /// when <see cref="Alert_Stack"/> is) and two buttons, which close the window with false and
    /// true unless the caller handles them.
    /// </summary>
    public class CustomizableDialog : Window
    {
        public readonly Label Dialog_Title = new Label();
        public readonly TextBlock Dialog_Message = new TextBlock { TextWrapping = TextWrapping.Wrap };
        public readonly StackPanel Alert_Stack = new StackPanel { Visibility = Visibility.Collapsed };
        public readonly TextBlock Dialog_Alert1 = new TextBlock { TextWrapping = TextWrapping.Wrap };
        public readonly TextBlock Dialog_Alert2 = new TextBlock { TextWrapping = TextWrapping.Wrap };
        public readonly Button Button_1 = new Button { MinWidth = 80, Margin = new Thickness(4) };
        public readonly Button Button_2 = new Button { MinWidth = 80, Margin = new Thickness(4) };

        public CustomizableDialog()
        {
            Button_1.Click += (sender, e) => Close(false);
            Button_2.Click += (sender, e) => Close(true);
            Alert_Stack.Children.Add(Dialog_Alert1);
            Alert_Stack.Children.Add(Dialog_Alert2);
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(Button_1);
            buttons.Children.Add(Button_2);
            var layout = new StackPanel { Margin = new Thickness(10) };
            layout.Children.Add(Dialog_Title);
            layout.Children.Add(Dialog_Message);
            layout.Children.Add(Alert_Stack);
            layout.Children.Add(buttons);
            m_border.Child = layout;
            Content = m_border;
        }

        private readonly Border m_border = new Border { BorderBrush = System.Windows.Media.Brushes.Gray, BorderThickness = new Thickness(0) };

        /// <summary>
        /// Whether the dialog shows an outline around its parts (none while Collapsed or Hidden).
        /// </summary>
        public Visibility BorderVisibility
        {
            get { return m_border.BorderThickness.Left > 0 ? Visibility.Visible : Visibility.Collapsed; }
            set { m_border.BorderThickness = new Thickness(value == Visibility.Visible ? 1 : 0); }
        }

        /// <summary>
        /// How the title, the message and the alert lines lie across the dialog.
        /// </summary>
        public HorizontalAlignment DialogAlignment
        {
            get { return Dialog_Message.HorizontalAlignment; }
            set
            {
                Dialog_Title.HorizontalAlignment = value;
                Dialog_Message.HorizontalAlignment = value;
                Alert_Stack.HorizontalAlignment = value;
            }
        }

        private void Close(bool result)
        {
            if (IsVisible && DialogResult == null)
            {
                DialogResult = result;
            }
        }
    }
}
