/*
 * A borderless splash window that fills a given screen with a backdrop image and, depending on the
 * constructor, a branding logo and a splash image taken from the product config. It swallows mouse
 * clicks and the Alt+F4 and F10 keys, and once loaded it hooks its window procedure so that
 * clicking it never activates it. The static helpers size the window to a Forms screen and show
 * it, while PushToBottom and PushToTop change its z-order without activating it. The hook is only
 * installed by Window_Loaded, so the no-activate behaviour starts only after the window has
 * loaded.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Framework.UI.Admin;
using Keyboard = System.Windows.Input.Keyboard;

namespace XD300_Launcher
{
    /// <summary>
    /// Interaction logic for IxtezoSplashWindow.xaml
    /// </summary>
    public partial class IxtezoSplashWindow
    {
        /// <summary>
        /// Sets no images from code, so the window shows only what its XAML declares.
        /// </summary>
        public IxtezoSplashWindow()
        {
            InitializeComponent();
        }

        public IxtezoSplashWindow(Boolean showIcon)
        {
            InitializeComponent();

            // The config may be null, and then only the backdrop is set.
            ProductConfig pc = ProductConfigRetriever.GetProductConfig();

            BitmapImage bitmap = new BitmapImage(new System.Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/LaunchExternal_Desktop_Tiny.bmp"));
            // A frozen bitmap becomes read-only and can be shared across threads; the source is
            // frozen again after it is assigned to the image.
            bitmap.Freeze();
            Backdrop.Source = bitmap;
            Backdrop.Source.Freeze();

            // The logo is loaded and shown only when the caller asks for it and a config exists.
            if (showIcon && pc != null)
            {
                // BrandingPath is appended to the pack URI base, so it must be a path relative to
                // that assembly's component root.
                bitmap = new BitmapImage(new System.Uri(Path.Combine(@"pack://application:,,,/Application.XDControlPanel.Replay;component/", pc.BrandingPath)));
                bitmap.Freeze();
                LogoAlpha.Source = bitmap;
                LogoAlpha.Source.Freeze();
                LogoAlpha.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Unlike the two-argument overload, both images are loaded whenever a config exists, and
        /// visibility depends only on the flags. With a null config, showSplash still makes
        /// Splash_Screen visible, with whatever source the XAML gives it.
        /// </summary>
        public IxtezoSplashWindow(Boolean showIcon, Boolean showSplash)
        {
            InitializeComponent();

            ProductConfig pc = ProductConfigRetriever.GetProductConfig();

            BitmapImage bitmap = new BitmapImage(new System.Uri("pack://application:,,,/Application.XDControlPanel.Replay;component/Images/LaunchExternal_Desktop_Tiny.bmp"));
            bitmap.Freeze();
            Backdrop.Source = bitmap;
            Backdrop.Source.Freeze();


            if (pc != null)
            {
                bitmap = new BitmapImage(new System.Uri(Path.Combine(@"pack://application:,,,/Application.XDControlPanel.Replay;component/", pc.BrandingPath)));
                bitmap.Freeze();
                LogoAlpha.Source = bitmap;
                LogoAlpha.Source.Freeze();

                bitmap = new BitmapImage(new System.Uri(Path.Combine(@"pack://application:,,,/Application.XDControlPanel.Replay;component/",pc.AppSplashPath)));
                bitmap.Freeze();
                Splash_Screen.Source = bitmap;
                Splash_Screen.Source.Freeze();
            }

            if (showIcon)
                LogoAlpha.Visibility = Visibility.Visible;

            if (showSplash)
                Splash_Screen.Visibility = Visibility.Visible;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The window handle exists only once the window has been shown, so the hook is added
            // here and not in a constructor.
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);

            if (source != null)
            {
                source.AddHook(WndProc);
            }

            WindowState = WindowState.Normal;

        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F10 on its own arrives as Key.System; handling it keeps it from activating the
            // window's system menu.
            if (e.Key == Key.System && e.SystemKey == Key.F10)
            {
                e.Handled = true;
            }
            // Blocking Alt+F4 keeps the user from closing the splash from the keyboard.
            if (e.Key == Key.System && e.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                e.Handled = true;
            }
        }

        public const Int32 WS_EX_NOACTIVATE = 0x08000000;
        public const Int32 GWL_EXSTYLE = (-20);

        // Window message constant
        private const Int32 WM_MOUSEACTIVATE = 0x0021;
        // Constants returned from WM_MOUSEACTIVATE
        private const Int32 MA_NOACTIVATE = 3;

        public const Int32 HWND_TOP = 0; // Z-Order: Place the window at the top of the Z Order.
        public const Int32 HWND_BOTTOM = 1; // Z-Order: Place the window at the bottom of the Z Order.
        public const Int32 HWND_TOPMOST = -1; // Z-Order: Place the window above all non-topmost windows.
        public const Int32 HWND_NOTOPMOST = -2; // Z-Order: Place the window above all non-topmost windows (that is, behind all topmost windows).

        private const UInt32 SWP_NOSIZE = 0x1;   // Retains the current size (ignores the cx and cy parameters).
        private const UInt32 SWP_NOMOVE = 0x2;   // Retains the current position (ignores X and Y parameters).
        private const UInt32 SWP_NOACTIVATE = 0x0010; // Do not activate the window

        /// <summary>
        /// Copies the screen bounds into the WPF size and position, strips the chrome, and then
        /// shows the window. Show must come before SetWindowPos, because the interop handle is only
        /// valid after the window has been shown. SetWindowPos then places the window at the top of
        /// the z-order with the same bounds, without activating it, and SetForegroundWindow brings
        /// it forward afterwards.
        /// </summary>
        public static void EnableSplashScreen(IxtezoSplashWindow splash, System.Windows.Forms.Screen screen)
        {
            splash.Width = screen.Bounds.Width;
            splash.Height = screen.Bounds.Height;
            splash.Left = screen.Bounds.Left;
            splash.Top = screen.Bounds.Top;
            splash.WindowState = WindowState.Normal;
            splash.WindowStyle = WindowStyle.None;
            splash.ResizeMode = ResizeMode.NoResize;

            splash.Show();
            NativeMethods.SetWindowPos(new WindowInteropHelper(splash).Handle, HWND_TOP, screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height, SWP_NOACTIVATE);

            NativeMethods.SetForegroundWindow(new WindowInteropHelper(splash).Handle);
        }

        /// <summary>
        /// Only updates the bounds; it does not show, restack or activate the window.
        /// </summary>
        public static void MoveSplashScreen(IxtezoSplashWindow splash, System.Windows.Forms.Screen screen)
        {
            splash.Width = screen.Bounds.Width;
            splash.Height = screen.Bounds.Height;
            splash.Left = screen.Bounds.Left;
            splash.Top = screen.Bounds.Top;
        }

        /// <summary>
        /// This handler and the three below mark every mouse button event as handled, so clicks
        /// never reach the window's content.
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

        public void PushToBottom()
        {
            // Moves the window to the bottom of the z-order and keeps its size, position and
            // activation state.
            NativeMethods.SetWindowPos(new WindowInteropHelper(this).Handle, HWND_BOTTOM, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
        }

        public void PushToTop()
        {
            // Uses HWND_TOPMOST, so the window stays above every non-topmost window until it is
            // restacked.
            NativeMethods.SetWindowPos(new WindowInteropHelper(this).Handle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
        }


        /// <summary>
        /// Answers WM_MOUSEACTIVATE with MA_NOACTIVATE so a click does not activate the window.
        /// Every other message is left unhandled and its zero return value is ignored.
        /// </summary>
        public IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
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
