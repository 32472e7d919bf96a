/*
 * Code-behind for a license failure window whose three buttons report distinct dialog results:
 * Retry gives null, Okay gives true and Exit gives false. This lets the caller tell the three
 * choices apart.
 */
namespace Framework.UI.Admin
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LicenseFailureDialog.xaml
    /// </summary>
    public partial class LicenseFailureDialog : Window
    {
        public LicenseFailureDialog()
        {
            this.InitializeComponent();
        }

        private void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = null;
        }

        private void OkayButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
