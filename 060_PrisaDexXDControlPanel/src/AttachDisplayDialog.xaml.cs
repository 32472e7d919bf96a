/*
 * Code-behind for a WPF window whose only logic is building its XAML-defined content and closing
 * itself when the OK handler runs; it passes no result or state back to the caller.
 */
using System.Windows;
using System.Windows.Controls;

using Components.UI.Config;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.FileBrowsers;
using Framework.UI.Localization;
using Ionic.Zip;
using System.Media;
using System.ComponentModel.Design;
using System.Management;

namespace PrisaDex.XDControlPanel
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

        private void OkClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
