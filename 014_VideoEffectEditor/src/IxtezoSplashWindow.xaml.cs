/*
 * Shows a borderless splash window that covers a screen and that clicks do not activate. The
 * constructors choose the backdrop image and which overlay elements are visible.
 * EnableSplashScreen then sizes the window to a screen, shows it and brings it forward. Once the
 * window is loaded, a window procedure hook answers mouse activation with no-activate, and the key
 * and mouse handlers swallow clicks, F10 and Alt+F4. PushToBottom and PushToTop change only the
 * window's Z order, without moving, resizing or activating it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Forms;

namespace Video_Effect_Editor
{
    /// <summary>
    /// Interaction logic for ASC_SplashWindow.xaml
    /// </summary>
    public partial class IxtezoSplashWindow : Window
    {

        public const int WS_EX_NOACTIVATE = 0x08000000;  
        public const int GWL_EXSTYLE = (-20);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// WM_MOUSEACTIVATE is sent when the user clicks an inactive window; answering
        /// MA_NOACTIVATE keeps the window inactive without discarding the click.
        /// </summary>
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int MA_NOACTIVATE = 3;

        // constants for Z order reordering
        public const int HWND_TOP = 0;
        public const int HWND_BOTTOM = 1;
        public const int HWND_TOPMOST = -1;
        public const int HWND_NOTOPMOST = -2;

        [DllImport("user32")]
        private static extern int SetWindowPos(
              IntPtr hWnd,                // window handle  
              int hwndInsertAfter,        // placement-order handle  
              int x,                      // horizontal position  
              int y,                      // vertical position  
              int cx,                     // width  
              int cy,                     // height  
              uint wFlags);               // window positioning flags 
        /// <summary>
        /// SetWindowPos flags that keep the current size, keep the current position and leave
        /// activation unchanged.
        /// </summary>
        private const UInt32 SWP_NOSIZE = 0x0001;
        private const UInt32 SWP_NOMOVE = 0x0002;
        private const UInt32 SWP_NOACTIVATE = 0x0010;
        public IxtezoSplashWindow()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// When showIcon is true, the large backdrop is used and the logo is shown; otherwise the
        /// small backdrop is used and the logo keeps its XAML visibility.
        /// </summary>
        public IxtezoSplashWindow(bool showIcon)
        {
            this.InitializeComponent();
            BitmapImage bip = null;
            if (showIcon) // AnimationStroreCreator Version
            {
                this.LogoAlpha.Visibility = Visibility.Visible;
                // Create source.
                bip = new BitmapImage(
                   new Uri(
                       "pack://application:,,,/Application.Animation Store Creator;component/Images/LaunchExternal_Desktop.bmp"
                       ));
            }
            else // T-Editor version
            {
                bip = new BitmapImage(
                    new Uri(
                        "pack://application:,,,/Application.Animation Store Creator;component/Images/LaunchExternal_Desktop_Tiny.bmp"
                        ));
            }
            if (bip == null)
                return;
            // Freeze() method is used to make the image unmodifiable 
            // which will increase the performance.
            bip.Freeze();
            this.Backdrop.Source = bip;
            this.Backdrop.Source.Freeze();
        }
        /// <summary>
        /// Always uses the small backdrop; each flag only makes its element visible, and false
        /// leaves that element at its XAML visibility.
        /// </summary>
        public IxtezoSplashWindow(bool showIcon, bool showSplash)
        {
            this.InitializeComponent();
            BitmapImage bip = null;
            // Create source.
            bip = new BitmapImage(
                new Uri(
                    "pack://application:,,,/Application.Animation Store Creator;component/Images/LaunchExternal_Desktop_Tiny.bmp"
                    ));
                
            // Freeze() method is used to make the image unmodifiable 
            // which will increase the performance.
            bip.Freeze();
            this.Backdrop.Source = bip;
            this.Backdrop.Source.Freeze();
            if (showIcon)
            {
                this.LogoAlpha.Visibility = Visibility.Visible;
            }
            if (showSplash)
            {
                this.Splash_Screen.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The hook needs the window's HWND, which exists once the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(new HwndSourceHook(WndProc));
            this.WindowState = WindowState.Normal;
        }
        /// <summary>
        /// Key.System marks keys pressed with Alt, and F10 on its own; handling them blocks F10
        /// menu activation and Alt+F4, which would otherwise close the window.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.System && e.SystemKey == Key.F10)
            {
                e.Handled = true;
            }
            if (e.Key == Key.System && e.SystemKey == Key.F4 &&
                System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Alt)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Sizes the splash to the whole screen's bounds in device pixels once it is shown, and
        /// removes the border and resizing before showing it.
        /// </summary>
        public static void EnableSplashScreen(IxtezoSplashWindow splash, System.Windows.Forms.Screen screen)
        {
            splash.Width = screen.Bounds.Width;
            splash.Height =screen.Bounds.Height;
            splash.Left = screen.Bounds.Left;
            splash.Top = screen.Bounds.Top;
            // WPF sizes are in device-independent units, so on a display scaled above 100% these
            // values come out larger than the screen; SetWindowPos below reapplies the bounds in
            // device pixels.
            splash.WindowState = WindowState.Normal;
            splash.WindowStyle = WindowStyle.None;
            splash.ResizeMode = ResizeMode.NoResize;

            // Show comes first because WindowInteropHelper returns a zero handle until the
            // window's HWND has been created.
            splash.Show();
            // HWND_TOP places the window above other non-topmost windows, and SWP_NOACTIVATE
            // leaves activation to SetForegroundWindow.
            SetWindowPos(new WindowInteropHelper(splash).Handle, HWND_TOP, screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height, SWP_NOACTIVATE);

            SetForegroundWindow(new WindowInteropHelper(splash).Handle);
        }


        /// <summary>
        /// Handling both the preview and the bubbling mouse events keeps clicks from reaching any
        /// element inside the window.
        /// </summary>
        private void Window_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        private void Window_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        private void Window_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        public void PushToBottom()
        {
            var hWnd = new WindowInteropHelper(this).Handle;

            // SWP_NOMOVE is set, so x and y of 0 are ignored and only the Z order changes.
            SetWindowPos(hWnd, HWND_BOTTOM, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
        }

        public void PushToTop()
        {
            var hWnd = new WindowInteropHelper(this).Handle;

            // HWND_TOPMOST gives the window the topmost style, unlike HWND_TOP, so it stays above
            // ordinary windows; PushToBottom's HWND_BOTTOM removes that style again.
            SetWindowPos(hWnd, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
        }
        /// <summary>
        /// Only WM_MOUSEACTIVATE is answered here; every other message leaves handled false and
        /// returns zero, so WPF processes it as usual.
        /// </summary>
        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            switch (msg)
            {
                case WM_MOUSEACTIVATE:
                    handled = true;
                    return new IntPtr(MA_NOACTIVATE);
            }
            return IntPtr.Zero;
        }
    }
}
