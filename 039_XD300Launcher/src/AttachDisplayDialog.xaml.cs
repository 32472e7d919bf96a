/*
 * A modal notice that CheckForAttachedScreen opens when there is no primary display but a case
 * display is attached; its OK handler only closes it.
 */
using Components.UI.WindowedControls;
using System.Windows;
using System.Windows.Controls;

namespace XD300_Launcher
{
    /// <summary>
    /// Interaction logic for AttachDisplayDialog.xaml
    /// </summary>
    public partial class AttachDisplayDialog : Window
    {
        public AttachDisplayDialog()
        {
            InitializeComponent();
        }

        private void OkClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
