/*
 * Code-behind for a window that displays a bindable WaitingMessage, which defaults to "Please
 * Wait...". SurfaceConnection shows one with its own message while firmware is being written, and
 * closes it through the dispatcher afterwards.
 */
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.SurfaceCommManager
{
    /// <summary>
    /// Interaction logic for WaitingPanel.xaml
    /// </summary>
    public partial class WaitingPanel : Window
    {
        public static readonly DependencyProperty WaitingMessageProperty =
    DependencyProperty.Register("WaitingMessage", typeof(string), typeof(WaitingPanel), new PropertyMetadata("Please Wait..."));

        public string WaitingMessage
        {
            get { return (string)GetValue(WaitingMessageProperty); }
            set { SetValue(WaitingMessageProperty, value); }
        }


        public WaitingPanel()
        {
            InitializeComponent();
        }
    }
}
