// Stand-in for Components.UI.WindowedControls' DriveSpeedTestDialog: the product's styled dialogs are not here.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    /// <summary>The buttons of a dialog panel: Submit starts, Exit stops, Close hides.</summary>
    public enum DialogActionType
    {
        Submit,
        Exit,
        Close
    }

    public delegate void DialogActionEventHandler(object sender, DialogActionType response);

    /// <summary>
    /// The drive speed test panel: its Test, Stop and Close buttons raise DialogActionEvent.
    /// </summary>
    public class DriveSpeedTestDialog : UserControl
    {
        public event DialogActionEventHandler DialogActionEvent;

        public DriveSpeedTestDialog()
        {
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(10) };
            buttons.Children.Add(Button("Test", DialogActionType.Submit));
            buttons.Children.Add(Button("Stop", DialogActionType.Exit));
            buttons.Children.Add(Button("Close", DialogActionType.Close));
            Content = buttons;
        }

        private Button Button(string caption, DialogActionType action)
        {
            var button = new Button { Content = caption, MinWidth = 80, Margin = new Thickness(4, 0, 0, 0) };
            button.Click += (sender, e) => DialogActionEvent?.Invoke(this, action);
            return button;
        }
    }
}
