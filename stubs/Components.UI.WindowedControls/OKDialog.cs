// Stand-in for Components.UI.WindowedControls' OKDialog: the product's styled dialogs are not here.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A message window with a title, a text and an OK button.
    /// </summary>
    public class OKDialog : Window
    {
        public readonly Label Dialog_Title = new Label();
        public readonly TextBlock Dialog_Message = new TextBlock { TextWrapping = TextWrapping.Wrap };
        public readonly Button Button_1 = new Button { Content = "OK", IsDefault = true, MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right };

        public OKDialog()
        {
            Button_1.Click += (sender, e) => DialogResult = true;
            var layout = new StackPanel { Margin = new Thickness(10) };
            layout.Children.Add(Dialog_Title);
            layout.Children.Add(Dialog_Message);
            layout.Children.Add(Button_1);
            Content = layout;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
