/*
 * Dialog code-behind that builds its XAML-defined content, then closes itself from the click
 * handler.
 */
using System.Windows;

namespace PrisaDex.NC1IPConfiguration
{
    public partial class ConfigChangeDialog
    {
        public ConfigChangeDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes no action beyond closing, so nothing is saved or returned here.
        /// </summary>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
