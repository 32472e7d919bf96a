/*
 * Window hosting a WPF WebBrowser that navigates to a given address, copies each loaded page's
 * title into the window title and forwards the load to subscribers. At runtime, initialization
 * first stops WinINet from persisting cookies for the process, then waits for the window's Loaded
 * event before listening for document loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using FrameWork.Win32Utilities;

namespace Components.UI.RemoteStreaming.Controls
{
    /// <summary>
    /// Interaction logic for WebBrowserWindow.xaml
    /// </summary>
    public partial class WebBrowserWindow : Window
    {
        [DllImport("urlmon.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int URLDownloadToFile
            ([MarshalAs(UnmanagedType.IUnknown)] object callerPointer,
             [MarshalAs(UnmanagedType.LPWStr)] string url,
             [MarshalAs(UnmanagedType.LPWStr)] string filePathWithName,
             int reserved,
             IntPtr callBack);

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption,
        IntPtr lpBuffer, int dwBufferLength);

        public event System.Windows.Navigation.NavigatedEventHandler NavigationEvent
        {
            add
            {
            }
            remove
            {
            }
        }
        public event System.Windows.Navigation.LoadCompletedEventHandler LoadCompletedEvent;

        public WebBrowserWindow()
        {
            InitializeComponent();
        }

	protected override void OnInitialized(EventArgs e)
        {
            // In the designer, both the native WinINet call and the handler hookup are skipped.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
            	ClearCookies();
                // LoadCompleted is hooked only once the window has loaded, so pages that finish
                // earlier neither set the title nor raise LoadCompletedEvent.
                this.Loaded += OnLoaded;	
            }
            
            base.OnInitialized(e);
        }

        public void NavigateToUri(string uri)
        {
            Browser.Navigate(uri);
        }

        /// <summary>
        /// A zero internet handle applies the option to the whole process. The option value is a
        /// 4-byte int passed by address, which is why the method is unsafe. Returns WinINet's
        /// success flag.
        /// </summary>
        public static unsafe bool ClearCookies()
        {
            const int INTERNET_SUPPRESS_COOKIE_PERSIST = 3;
            const int INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81;
            int opt = INTERNET_SUPPRESS_COOKIE_PERSIST;
            return InternetSetOption(IntPtr.Zero, INTERNET_OPTION_SUPPRESS_BEHAVIOR, new IntPtr(&opt), 4);
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Browser.LoadCompleted += OnBrowserDocLoaded;
        }

        /// <summary>
        /// Clears the title first, so a page whose title can't be read doesn't keep the previous
        /// page's title, then tries script and reflection in turn.
        /// </summary>
        private void OnBrowserDocLoaded(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            //Set Title of the window to that of the page
            this.Title = string.Empty;

            if (this.Browser != null && this.Browser.Document != null)
            {
                try
                {
                    // A script error or a non-string result throws here and is only logged,
                    // leaving the title empty for the fallback below.
                    this.Title = (string)this.Browser.InvokeScript("eval", "document.title.toString()");
                }
                catch (Exception ex)
                {
                    Utilities.FrameworkDebugOutput("BroswerWindow - excption: " + ex.Message, "youtube");
                }
                
                try
                {
                    // Fallback when the script gave nothing: reads a public "title" property from
                    // the document object by reflection, if its runtime type has one.
                    if (string.IsNullOrEmpty(this.Title))
                    {
                        var type = this.Browser.Document.GetType();
                        var props = type.GetProperties();
                        var prop = type.GetProperty("title");
                        if (prop != null)
                        {
                            this.Title = (string)prop.GetValue(this.Browser.Document);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utilities.FrameworkDebugOutput("BroswerWindow - excption: " + ex.Message, "youtube");
                }
            }
            // Raised for every load this handler sees, with the browser's own sender and
            // arguments, even when no document or title was obtained.
            if (LoadCompletedEvent != null)
            {
                LoadCompletedEvent(sender, e);
            }
        }
    }
}
