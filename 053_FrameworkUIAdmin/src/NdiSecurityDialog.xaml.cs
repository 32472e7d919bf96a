/*
 * Code-behind for a dialog that exposes a Group string as a dependency property, empty by default,
 * for binding from its markup. OK closes it with a true result.
 */
using System.Windows;
using System.Windows.Input;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Interaction logic for NdiSecurityDialog.xaml
    /// </summary>
    public partial class NdiSecurityDialog : Window
    {
        public static readonly DependencyProperty GroupProperty =
            DependencyProperty.Register("Group", typeof(string), typeof(NdiSecurityDialog),
                new PropertyMetadata(string.Empty));

        public string Group
        {
            get { return (string)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        public NdiSecurityDialog()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Escape closes the dialog without setting DialogResult, so the caller does not see it as
        /// confirmed.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

    }
}
