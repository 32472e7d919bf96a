// Stand-in for Components.UI.WindowedControls' CancelDialog: the product's styled dialogs are not here.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A question window with a title, a text, OK and Cancel: OK gives DialogResult true, Cancel
    /// false.
    /// </summary>
    public class CancelDialog : Window
    {
        public readonly Label Dialog_Title = new Label();
        public readonly TextBlock Dialog_Message = new TextBlock { TextWrapping = TextWrapping.Wrap };
        public readonly Button OKButton = new Button { Content = "OK", IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 0, 8, 0) };
        public readonly Button CancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80 };

        public CancelDialog()
        {
            OKButton.Click += (sender, e) => DialogResult = true;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(OKButton);
            buttons.Children.Add(CancelButton);
            var layout = new StackPanel { Margin = new Thickness(10) };
            layout.Children.Add(Dialog_Title);
            layout.Children.Add(Dialog_Message);
            layout.Children.Add(buttons);
            Content = layout;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
