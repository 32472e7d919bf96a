/*
 * Modal confirmation window that shows a message and a list of strings, then reports whether the
 * user chose Delete or Cancel. Callers fill it with SetDialogText and AddInternalContentString
 * before calling OpenAsDialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace XD300_Launcher
{
    /// <summary>
    /// Interaction logic for DeleteSessionDialog.xaml
    /// </summary>
    public partial class DeleteSessionDialog : Window
    {
        public enum UserSelectionState
        {
            Delete,
            Cancel
        }

        public UserSelectionState UserSelection { get; set; }

        public DeleteSessionDialog()
        {
            InitializeComponent();
            // Cancel is the default, so closing the window any way other than the Delete button
            // reports Cancel.
            UserSelection = UserSelectionState.Cancel;
        }

        private void Button_Delete_Click(object sender, RoutedEventArgs e)
        {
            UserSelection = UserSelectionState.Delete;
            Close();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            UserSelection = UserSelectionState.Cancel;
            Close();
        }

        public UserSelectionState OpenAsDialog()
        {
            // ShowDialog blocks until a button handler or the window itself closes it, so the
            // value returned is the last one set.
            this.ShowDialog();
            return UserSelection;
        }


        public void AddInternalContentString(string s)
        {
            ListBoxItem item = new ListBoxItem();
            item.Content = s;
            File_List.Items.Add(item);
        }

        public void SetDialogText(string newText)
        {
            DialogText.Text = newText;
        }
    }
}
