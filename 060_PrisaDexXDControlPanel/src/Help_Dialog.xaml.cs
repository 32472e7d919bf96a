using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Forms = System.Windows.Forms;

namespace PrisaDex.XDControlPanel
{
    public partial class Help_Dialog : Window
    {
        //This 'dialog' allows you to open a URL in the XD Control Panel directly without needing MIDAS
        public Help_Dialog()
        {
            InitializeComponent();
            Window_Label.Text = Framework.UI.Admin.ProductConfigRetriever.ProductName + " Help";
            // The WebBrowser is disposed as the window closes so that its native browser control
            // is released with the window.
            Closing += OnClosingHandler;
        }
        private void QuitButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// The page loads asynchronously, and a null source leaves the browser blank.
        /// </summary>
        public void SetBrowserSource(Uri source)
        {
            TheWebBrowser.Source = source;
        }
        private void OnClosingHandler(object sender, CancelEventArgs e)
        {
            TheWebBrowser.Dispose();
        }
    }
}
