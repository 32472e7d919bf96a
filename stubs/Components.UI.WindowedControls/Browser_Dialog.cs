// Stand-in for Components.UI.WindowedControls' Browser_Dialog: the product's styled dialogs are not here.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// A window that shows one web page.
    /// </summary>
    public class Browser_Dialog : Window
    {
        private readonly WebBrowser m_browser = new WebBrowser();

        public Browser_Dialog()
        {
            Content = m_browser;
            Width = 1024;
            Height = 768;
        }

        public void SetBrowserSource(Uri source)
        {
            m_browser.Source = source;
        }
    }
}
