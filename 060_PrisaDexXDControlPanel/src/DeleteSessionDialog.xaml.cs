/*
 * Modal confirmation window for deleting sessions. Callers fill the list through
 * AddInternalContentString, set the message through SetDialogText, then call OpenAsDialog, which
 * blocks until one of the buttons or the window frame closes the window.
 */
using System.Windows;
using Components.UI.Styles;
using System.Windows.Controls;

namespace PrisaDex.XDControlPanel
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
        };

        public UserSelectionState UserSelection { get; set; }

        public DeleteSessionDialog()
        {
            InitializeComponent();

            // Starting at Cancel means closing the window any other way than the Delete button
            // still reports Cancel.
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

        /// <summary>
        /// ShowDialog blocks until Close runs, so the value returned is whatever the last button
        /// handler stored.
        /// </summary>
        public UserSelectionState OpenAsDialog()
        {
            ShowDialog();
            return UserSelection;
        }

        /// <summary>
        /// Each string is wrapped in its own ListBoxItem and appended after the existing entries.
        /// </summary>
        public void AddInternalContentString(string s)
        {
            ListBoxItem ListItem = new ListBoxItem();
            ListItem.Content = s;
            File_List.Items.Add(ListItem);
        }
        public void SetDialogText(string newText)
        {
            DialogText.Text = newText;
        }
    }
}
