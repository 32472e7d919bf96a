/*
 * Fills an About window from strings held in the application's Properties dictionary, and lets the
 * user close it or copy the name and version text to the clipboard; nothing here stores those
 * strings, so code that opens the dialog must have set "about01", "about02" and "product_name"
 * beforehand.
 */
using System.Text;
using System.Windows;
using Components.UI.Styles;


namespace PrisaDex.HlcAdmin
{
    /// <summary>
    /// Interaction logic for About_Dialog.xaml
    /// </summary>
    public partial class About_Dialog : Window
    {
        /////////////////////////////////////////////////////////////////////////////////////////////
        public About_Dialog()
        {
            InitializeComponent();
        }


        /////////////////////////////////////////////////////////////////////////////////////////////
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // A missing key reads as null and leaves the text block empty; only a non-string value
            // would make the cast throw.
            ProductNameText.Text = (string)Application.Current.Properties["about01"];
            VersionText.Text = (string)Application.Current.Properties["about02"];
            Window_Label.Text = "About " + (string)Application.Current.Properties["product_name"];
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        void QuitButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        private void ClipboardButtonClick(object sender, RoutedEventArgs e)
        {
            // Copies the two lines the dialog shows, each ending in '\n', plus one blank line, so
            // "A" and "B" become "A\nB\n\n"; the window label is not copied.
            StringBuilder buildB = new StringBuilder();

            buildB.Append((string)Application.Current.Properties["about01"]);
            buildB.Append('\n');

            buildB.Append((string)Application.Current.Properties["about02"]);
            buildB.Append('\n');

            buildB.Append('\n');

            Clipboard.SetText(buildB.ToString());
        }
    }
}
