/*
 * Shows a borderless, non-interactive window that covers one screen with a backdrop image and,
 * optionally, a logo and splash layer. The constructors pick the image and which overlays are
 * visible. EnableSplashScreen sizes, shows and raises the window through Win32. Window_Loaded
 * hooks the message loop so mouse clicks never activate the window, and the key and mouse handlers
 * swallow input. The window handle exists only once the window has been shown or loaded, so
 * EnableSplashScreen, PushToTop and PushToBottom need that to have happened first.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using WinForms = System.Windows.Forms;

namespace VSE
{
    /// <summary>
    /// Interaction logic for LiveSetArtisan_SplashWindow.xaml
    /// </summary>
    public partial class IxtezoSplashWindow : Window
    {
        public const int WS_EX_NOACTIVATE = 0x08000000;
        public const int GWL_EXSTYLE = (-20);
        /// <summary>
        /// Sent when a click lands on an inactive window; WndProc answers it with MA_NOACTIVATE.
        /// </summary>
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int MA_NOACTIVATE = 3;

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public IxtezoSplashWindow()
        {
            InitializeComponent();
        }
        public IxtezoSplashWindow(bool showIcon)
        {
            InitializeComponent();
            BitmapImage img = null;
            if (showIcon)
            {
                LogoAlpha.Visibility = Visibility.Visible;
                img = new BitmapImage(new Uri("pack://application:,,,/Virtual Set Editor;component/Images/LaunchExternal_Desktop.bmp"));
            }
            else
            {
                img = new BitmapImage(new Uri("pack://application:,,,/Virtual Set Editor;component/Images/LaunchExternal_Desktop_Tiny.bmp"));
            }
            if (img == null)
            {
                return;
            }
            // A frozen bitmap is immutable, can be shared across threads and needs no change
            // tracking.
            img.Freeze();
            Backdrop.Source = img;
            Backdrop.Source.Freeze();
        }
        /// <summary>
        /// Always uses the small backdrop; the flags only make the logo and splash overlays
        /// visible.
        /// </summary>
        public IxtezoSplashWindow(bool showIcon, bool showSplash)
        {
            InitializeComponent();
            BitmapImage img = new BitmapImage(new Uri("pack://application:,,,/Virtual Set Editor;component/Images/LaunchExternal_Desktop_Tiny.bmp"));
            img.Freeze();
            Backdrop.Source = img;
            Backdrop.Source.Freeze();
            if (showIcon)
            {
                LogoAlpha.Visibility = Visibility.Visible;
            }
            if (showSplash)
            {
                Splash_Screen.Visibility = Visibility.Visible;
            }
        }

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Loaded runs after the native window exists, so the handle is valid and the hook can
			// be attached.
			HwndSource hs = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
			hs.AddHook(WndProc);
            WindowState = WindowState.Normal;
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// capture any of these alt-key things
			if (e.Key == Key.System && e.SystemKey == Key.F10)
			{
				e.Handled = true;
			}
			// Alt+F4 arrives as Key.System with SystemKey F4; marking it handled keeps the key
			// press from closing the window.
			if (e.Key == Key.System && e.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
			{
				e.Handled = true;
			}
		}

        /// <summary>
        /// Sizes the window to the screen's bounds in device pixels once it is shown, so it covers
        /// that screen at any display scaling.
        /// </summary>
        public static void EnableSplashScreen(IxtezoSplashWindow splash, WinForms.Screen screen)
        {
            splash.Width = screen.Bounds.Width;
            splash.Height = screen.Bounds.Height;
            splash.Left = screen.Bounds.Left;
            splash.Top = screen.Bounds.Top;
            splash.WindowState = WindowState.Normal;
            splash.WindowStyle = WindowStyle.None;
            splash.ResizeMode = ResizeMode.NoResize;
            splash.Show();
            // The native handle exists only after Show, so this call must come after it; it
            // re-applies the screen bounds in device pixels without activating the window.
            SetWindowPos(new WindowInteropHelper(splash).Handle, HWND_TOP, screen.Bounds.Left, screen.Bounds.Top, screen.Bounds.Width, screen.Bounds.Height, SWP_NOACTIVATE);
            SetForegroundWindow(new WindowInteropHelper(splash).Handle);
        }

		/*
		 * The next methods make sure this control is not interactive.
		 */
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

		// Window main procedure
		public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// Only WM_MOUSEACTIVATE is answered. Every other message returns zero with handled
			// left false, so WPF processes it normally.
			switch (msg)
			{
				case WM_MOUSEACTIVATE:
					handled = true;
					return (IntPtr)MA_NOACTIVATE;
			}

			return IntPtr.Zero;
		}

		#region Win32 declarations

		[DllImport("user32")]
		private static extern int SetWindowPos(
			IntPtr hWnd,
			int hwndInsertAfter,
			int x,
			int y,
			int cx,
			int cy,
			uint wFlags
			);

		/// <summary>
		/// The standard Win32 insert-after values, passed as int to match the SetWindowPos
		/// declaration.
		/// </summary>
		public const int HWND_TOP = 0;
		public const int HWND_BOTTOM = 1;
		public const int HWND_TOPMOST = -1;
		public const int HWND_NOTOPMOST = -2;


		private const uint SWP_NOSIZE = 0x0001;
		private const uint SWP_NOMOVE = 0x0002;
		private const uint SWP_NOACTIVATE = 0x0010;

		#endregion

		public void PushToBottom()
		{
			// SWP_NOSIZE and SWP_NOMOVE make the zero coordinates ignored, so only the z-order
			// changes.
			SetWindowPos(new WindowInteropHelper(this).Handle, HWND_BOTTOM, 0, 0, 0, 0, SWP_NOACTIVATE | SWP_NOSIZE | SWP_NOMOVE);
		}

		public void PushToTop()
		{
			// HWND_TOPMOST, unlike the HWND_TOP used in EnableSplashScreen, keeps the window above
			// every non-topmost window until it is pushed down again.
			SetWindowPos(new WindowInteropHelper(this).Handle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOACTIVATE | SWP_NOSIZE | SWP_NOMOVE);
		}

    }
}
