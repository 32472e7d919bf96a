/*
 * Shows a borderless splash window sized to cover one display, with a backdrop image and,
 * depending on the constructor and the product config, a branding logo and an app splash image. A
 * caller builds it, then places and shows it through EnableSplashScreen or ShowSplashScreen. It
 * can then reposition it with MoveSplashScreen or change its Z-order with PushToTop and
 * PushToBottom. The m_ScreenTarget field, set only by EnableSplashScreen, decides whether
 * ShowSplashScreen uses the secondary display. Once loaded, the window refuses activation by mouse
 * through a message hook, swallows mouse buttons and blocks F10 and Alt+F4, so the user can't
 * interact with or close it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using System.Threading;
using System.IO;

namespace PrisaDex.XDControlPanel
{
    public partial class IxtezoSplashWindow : Window
    {
        /// <summary>
        /// Win32 window-long accessors; used with GWL_EXSTYLE they read and write extended style
        /// bits such as WS_EX_NOACTIVATE.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public const int WS_EX_NOACTIVATE = 0x08000000;
        public const int GWL_EXSTYLE = -20;
        /// <summary>
        /// WndProc uses this pair to answer a click on the inactive window with a refusal to
        /// activate.
        /// </summary>
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int MA_NOACTIVATE = 3;

        [DllImport("user32", CharSet = CharSet.Auto)]
        static extern int SetWindowPos(
        IntPtr hWnd,      //Window handle
        int hwndInsertAfter,  //Placement-order handle
        int x,      //Horizontal position
        int y,      //Vertical position
        int cx,     //Width
        int cy,     //Height
        uint wFlags);     //Window positioning flags 

        /// <summary>
        /// Special hwndInsertAfter values for SetWindowPos: -1 keeps the window above all
        /// non-topmost windows, and 1 sends it below all others.
        /// </summary>
        public const int HWND_TOP = 0;
        public const int HWND_BOTTOM = 1;
        public const int HWND_TOPMOST = -1;
        public const int HWND_NOTOPMOST = -2;

        //Window positional flags
        private const uint SWP_NOSIZE     = 0x0001;
        private const uint SWP_NOMOVE     = 0x0002;
        private const uint SWP_NOACTIVATE = 0x0010;

        /// <summary>
        /// Chooses the display that ShowSplashScreen covers; only EnableSplashScreen assigns it,
        /// and only to Secondary.
        /// </summary>
        private ScreenTarget m_ScreenTarget;
        public ScreenTarget ScreenTarget { get { return m_ScreenTarget; } }

        public IxtezoSplashWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The backdrop is always loaded, but the branding logo only when showIcon is set and a
        /// config is found; otherwise the logo keeps whatever visibility the XAML gives it.
        /// </summary>
        public IxtezoSplashWindow(bool showIcon)
        {
            InitializeComponent();

            ProductConfig config = ProductConfigRetriever.GetProductConfig();

            // Set the backdrop and logo for the splash screen
            BitmapImage loadingScreen = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel;component/Images/LaunchExternal_Desktop_Tiny.bmp"));
            // Freezing makes the bitmap read-only, so WPF can skip change tracking and share it
            // across threads.
            loadingScreen.Freeze();
            Backdrop.Source = loadingScreen;
            Backdrop.Source.Freeze();

            if (showIcon && config != null)
            {
                // Path.Combine joins the pack base with the configured path; if BrandingPath were
                // rooted, Path.Combine would return it alone and drop the base.
                BitmapImage icon = new BitmapImage(new Uri(System.IO.Path.Combine("pack://application:,,,/Application.XDControlPanel;component/", config.BrandingPath)));
                icon.Freeze();
                LogoAlpha.Source = icon;
                LogoAlpha.Source.Freeze();
                LogoAlpha.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Unlike the one-flag constructor, this one loads both images whenever a config exists,
        /// and the flags set only visibility, independent of whether a config supplied the images.
        /// </summary>
        public IxtezoSplashWindow(bool showIcon, bool showSplash)
        {
            InitializeComponent();
           
            ProductConfig config = ProductConfigRetriever.GetProductConfig();

            // Set the backdrop and logo for the splash screen
            BitmapImage loadingScreen = new BitmapImage(new Uri("pack://application:,,,/Application.XDControlPanel;component/Images/LaunchExternal_Desktop_Tiny.bmp"));
            loadingScreen.Freeze();
            Backdrop.Source = loadingScreen;
            Backdrop.Source.Freeze();

            if (config != null)
            {
                BitmapImage icon = new BitmapImage(new Uri(System.IO.Path.Combine("pack://application:,,,/Application.XDControlPanel;component/", config.BrandingPath)));
                icon.Freeze();
                LogoAlpha.Source = icon;
                LogoAlpha.Source.Freeze();

                BitmapImage splashScreen = new BitmapImage(new Uri(System.IO.Path.Combine("pack://application:,,,/Application.XDControlPanel;component/", config.AppSplashPath)));            
                splashScreen.Freeze();
                Splash_Screen.Source = splashScreen;
                Splash_Screen.Source.Freeze();
            }

            if (showIcon)
            {
                LogoAlpha.Visibility = Visibility.Visible;
            }
            if (showSplash)
            {
                Splash_Screen.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Blocks the calling thread, polling every 150 ms, until the primary display reports
        /// attached; if it never attaches, this call never returns.
        /// </summary>
        public void ShowSplashScreen()
        {
            while (!DisplayManager.PrimaryDisplay.IsAttached)
                Thread.Sleep(150);

            var screen = DisplayManager.PrimaryDisplay.CurrentDisplayMode;

            // Falls back to the primary display when Secondary is targeted but no secondary
            // display exists.
            if (m_ScreenTarget == ScreenTarget.Secondary && DisplayManager.SecondaryDisplay != null)
                screen = DisplayManager.SecondaryDisplay.CurrentDisplayMode;

            if (Left != screen.Left || Top != screen.Top || Width != screen.Width || Height != screen.Height)
            {
                // Normal state comes first because Left, Top, Width and Height apply to the
                // non-maximized bounds.
                WindowState = WindowState.Normal;

                Left = screen.Left;
                Top = screen.Top;
                // A dimension that already matches is set 0.01 larger so the assigned value still
                // differs from the current one. For example, Width 1920 on a 1920-wide screen
                // whose Left differs becomes 1920.01, while a mismatched Height is set straight to
                // the screen height.
                var width = Width == screen.Width ? screen.Width + .01 : screen.Width;
                var height = Height == screen.Height ? screen.Height + .01 : screen.Height;
                Width = width;
                Height = height;
            }
            Show();
        }

        /// <summary>
        /// The hook is added on Loaded because the native handle from WindowInteropHelper is zero
        /// until the window has been shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Add a message handler to this window.
            HwndSource source = HwndSource.FromHwnd((new WindowInteropHelper(this)).Handle);

            if (source != null)
                source.AddHook(WndProc);

            //Sets window state to normal so that it doesn't mess with the size of the splash screen
            this.WindowState = WindowState.Normal;

            // Added to try to solve issue with splash screen disappearing. This seems to work to verify the screen has moved and that 
            // splash screen is still visible
            LocationChanged += OnLocationChanged;
        }

        /// <summary>
        /// Each move starts a new 500 ms background-priority timer whose only action is to stop
        /// itself on its first tick.
        /// </summary>
        private void OnLocationChanged(object sender, EventArgs e)
        {
            // Runs a timer to let the window update to new location
            var splashTimer = new DispatcherTimer(DispatcherPriority.Background)
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            splashTimer.Tick += (captureTimerSender, args) =>
            {
                splashTimer.Stop();
            };
            splashTimer.Start();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Blocks F10 and Alt-F4 so Control Panel can't be exited at the splash screen
            if (e.Key == Key.System && e.SystemKey == Key.F10)
                e.Handled = true;

            // Modifiers must equal Alt exactly, so F4 with Alt plus another modifier such as Shift
            // is not blocked here.
            if (e.Key == Key.System && e.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
                e.Handled = true;
        }

        /// <summary>
        /// Sizes and places the window over the given display mode, makes it borderless and
        /// non-resizable, shows it and brings it to the foreground. A display whose name matches
        /// the secondary's sets the target to Secondary; any other display leaves the target
        /// unchanged.
        /// </summary>
        public static void EnableSplashScreen(IxtezoSplashWindow splash, DisplayMode screenModeInfo)
        {
            // If the screenModeInfo is the secondary, set it as the target
            if (DisplayManager.SecondaryDisplay != null && screenModeInfo.DisplayName.Equals(DisplayManager.SecondaryDisplay.DisplayName))
                splash.m_ScreenTarget = ScreenTarget.Secondary;

            splash.Width = screenModeInfo.Width;
            splash.Height = screenModeInfo.Height;
            splash.Left = screenModeInfo.Left;
            splash.Top = screenModeInfo.Top;
            splash.WindowState = WindowState.Normal;
            splash.WindowStyle = WindowStyle.None;
            splash.ResizeMode = ResizeMode.NoResize;
            splash.Show();
            SetForegroundWindow(new WindowInteropHelper(splash).Handle);
        }

        /// <summary>
        /// Only moves and resizes the window; it changes neither m_ScreenTarget, window state nor
        /// visibility, so a later ShowSplashScreen can move it back to its target display.
        /// </summary>
        public static void MoveSplashScreen(IxtezoSplashWindow splash, DisplayMode screenModeInfo)
        {
            splash.Width = screenModeInfo.Width;
            splash.Height = screenModeInfo.Height;
            splash.Left = screenModeInfo.Left;
            splash.Top = screenModeInfo.Top;
        }

        /// <summary>
        /// Preview and bubbling mouse button events are all marked handled so no element in the
        /// window reacts to clicks.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// SWP_NOMOVE and SWP_NOSIZE are given, so only the Z-order changes and the window stays on its screen.
        /// </summary>
        public void PushToBottom()
        {
            SetWindowPos(new WindowInteropHelper(this).Handle,  //Window handle
                HWND_BOTTOM,    //Placed at the bottom
                0, 0, 0, 0,     //Ignored
                SWP_NOSIZE |    //Retains current size
                SWP_NOMOVE |    //Retains current position
                SWP_NOACTIVATE);//Doesn't activate window
        }

        /// <summary>
        /// HWND_TOPMOST makes the window topmost, keeping it above non-topmost windows even after
        /// they are activated, until another SetWindowPos call changes that.
        /// </summary>
        public void PushToTop()
        {
            SetWindowPos(new WindowInteropHelper(this).Handle,  //Window handle
                HWND_TOPMOST,    //Placed on top
                0, 0, 0, 0,     //Ignored
                SWP_NOSIZE |    //Retains current size
                SWP_NOMOVE |    //Retains current position
                SWP_NOACTIVATE);//Doesn't activate window
        }

        /// <summary>
        /// Only WM_MOUSEACTIVATE is handled, returning MA_NOACTIVATE so clicking the splash doesn't
        /// activate it or take focus; any other message is left unhandled and its return value is
        /// ignored.
        /// </summary>
        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEACTIVATE)
            {
                handled = true;
                return (IntPtr)MA_NOACTIVATE;
            }
            return IntPtr.Zero;
        }
    }
}
