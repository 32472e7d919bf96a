#region Using Directives
using System.Windows;
using System.Windows.Controls;

#endregion

namespace XD300_Launcher
{
    /// Creation Date: 11/11/2009
    public partial class Backup_Dialog : Window
    {
        public UserSelectionState UserSelection { get; set; }

        /// <summary>
        /// Result of the import prompt; Cancel means the caller should abort the backup.
        /// </summary>
        public enum UserSelectionState
        {
            DoNotImport = 0,
            Import,
            Cancel
        }

        /// Creation Date: 11/11/2009
        public Backup_Dialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the Click event of the Button_1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        /// Creation Date: 11/11/2009
        private void Button_1_Click(object sender, RoutedEventArgs e)
        {
            UserSelection = UserSelectionState.DoNotImport;
            Close();
        }

        /// <summary>
        /// Handles the Click event of the Button_2 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        /// Creation Date: 11/11/2009
        private void Button_2_Click(object sender, RoutedEventArgs e)
        {
            UserSelection = UserSelectionState.Import;
            Close();
        }

        /// <summary>
        /// Handles the Click event of the Button_3 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        /// Creation Date: 11/11/2009
        private void Button_3_Click(object sender, RoutedEventArgs e)
        {
            UserSelection = UserSelectionState.Cancel;
            Close();
        }

        /// <summary>
        /// Blocks until a button closes the window. Closing any other way leaves the default
        /// DoNotImport in place.
        /// </summary>
        public UserSelectionState OpenAsDialog()
        {
            ShowDialog();
            
            return UserSelection;
        }

        /// <summary>
        /// Adds one path per call to the list of external files shown to the user.
        /// </summary>
        public void AddExternalContentString(string s )
        {
            ListBoxItem newItem = new ListBoxItem();
            newItem.Content = s;
            File_List.Items.Add(newItem);
        }
    }
}
