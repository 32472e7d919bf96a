// Stand-in for Components.UI.WindowedControls' ExitDialog: the product's styled dialogs are not here.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A window with a title, a text and two buttons whose captions and actions the caller sets.
    /// </summary>
    public class ExitDialog : Window
    {
        public readonly Label Dialog_Title = new Label();
        public readonly TextBlock Dialog_Message = new TextBlock { TextWrapping = TextWrapping.Wrap };
        public readonly Button Button_1 = new Button { MinWidth = 80, Margin = new Thickness(4) };
        public readonly Button Button_2 = new Button { MinWidth = 80, Margin = new Thickness(4) };

        public ExitDialog()
        {
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(Button_1);
            buttons.Children.Add(Button_2);
            var layout = new StackPanel { Margin = new Thickness(10) };
            layout.Children.Add(Dialog_Title);
            layout.Children.Add(Dialog_Message);
            layout.Children.Add(buttons);
            Content = layout;
        }
    }
}
