/*
 * Asks whether to save. Both buttons close the dialog with DialogResult true, so callers read
 * DoSave to tell saving from discarding.
 */
using System.Windows;

namespace Video_Effect_Editor
{
    public partial class SaveCheckDialog : Window
    {
        public bool DoSave;

        public SaveCheckDialog()
        {
            InitializeComponent();
        }

        private void SaveClick(object sender, RoutedEventArgs e)
        {
            DoSave = true;
            DialogResult = true;
        }

        private void NoSaveClick(object sender, RoutedEventArgs e)
        {
            DoSave = false;
            DialogResult = true;
        }
    }
}
