using System.Windows;

namespace PrisaDex.AdministratorMode
{
    /// <summary>
    /// Lists the programs that are not on the whitelist; Restore closes it with true (AdminWindow
    /// then offers the system restore), Cancel with false.
    /// </summary>
    public partial class WhitelistDialog : Window
    {
        public WhitelistDialog()
        {
            InitializeComponent();
        }

        private void OnRestoreClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
