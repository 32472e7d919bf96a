// Stand-in for Components.UI.WindowedControls' SaveCheckDialog: the product's styled dialogs are not here.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// Asks whether to save the changes: Save and Don't Save close it as accepted (DoSave tells
    /// which), Cancel and any other close as not.
    /// </summary>
    public class SaveCheckDialog : Window
    {
        public SaveCheckDialog()
        {
            var save = new Button { Content = "Save", IsDefault = true, MinWidth = 80, Margin = new Thickness(4) };
            var dontSave = new Button { Content = "Don't Save", MinWidth = 80, Margin = new Thickness(4) };
            var cancel = new Button { Content = "Cancel", IsCancel = true, MinWidth = 80, Margin = new Thickness(4) };
            save.Click += (sender, e) => { DoSave = true; DialogResult = true; };
            dontSave.Click += (sender, e) => { DoSave = false; DialogResult = true; };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(save);
            buttons.Children.Add(dontSave);
            buttons.Children.Add(cancel);
            var layout = new StackPanel { Margin = new Thickness(10) };
            layout.Children.Add(new TextBlock { Text = "Save changes?" });
            layout.Children.Add(buttons);
            Content = layout;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        public bool DoSave { get; private set; }
    }
}
