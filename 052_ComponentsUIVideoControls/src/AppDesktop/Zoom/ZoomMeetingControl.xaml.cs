/*
 * Hosts the Zoom sign-in and meeting window: an embedded WebView2 page handles sign-in, the
 * buttons call ZoomMeetingControlViewModel, and the window watches the view model's ControlState.
 * Control runs one way: button clicks call view model methods, the view model drives the shared
 * ZoomApplication, and ControlState changes come back through PropertyChanged to
 * OnControlStateChanged. When the meeting reports ACTIVE, the window asks the view model to move
 * it to the display this window was on, then closes, which disposes the view model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Components.UI.VideoControls.AppDesktop.Zoom;
using Components.UI.Config;
using Framework.UI.UnifiedDisplayManager;
using Microsoft.Web.WebView2.Core;
using System.IO;

namespace Components.UI.VideoControls.AppDesktop.Zoom
{
    public partial class ZoomMeetingControl : Window
    {
        private Display m_target;
        private const string BASE_URL = "https://api.cloud.example/zoom/token";
        private readonly ZoomMeetingControlViewModel m_viewModel = new ZoomMeetingControlViewModel();

        public ZoomMeetingControl()
        {
            InitializeComponent();
            DataContext = m_viewModel;

            InitializeWebView();

            Loaded += ZoomMeetingControl_Loaded;
            Closing += ZoomMeetingControl_Closing;
            
            m_viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Runs fire-and-forget from the constructor. The browser environment uses the session's
        /// edge folder, or WebView2's default location when GetUserDataFolder returns null. The
        /// settings are applied only after EnsureCoreWebView2Async completes, because CoreWebView2
        /// is not available before that.
        /// </summary>
        private async void InitializeWebView()
        {
            var userDataFolder = GetUserDataFolder();

            var env = await CoreWebView2Environment.CreateAsync(null, userDataFolder, new CoreWebView2EnvironmentOptions() { EnableTrackingPrevention = false });
                

            await webView.EnsureCoreWebView2Async(env);
            webView.CoreWebView2.Settings.AreDevToolsEnabled = false;
            webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;

            // Passes CALLBACK_PORT as the port query value, the same port the view model's
            // HttpListener waits on for the sign-in result.
            webView.Source = new Uri($"{BASE_URL}?port={ZoomMeetingControlViewModel.CALLBACK_PORT}");
        }

        /// <summary>
        /// Creates the folder as a side effect, and logout relies on it to find the folder to
        /// delete. Any failure, such as a missing session directory, yields null.
        /// </summary>
        private static string GetUserDataFolder()
        {
            try
            {
                var sessionDir = SessionHandler.GetSessionHandler().GetDirectory();
                var userDataFolder = Path.Combine(sessionDir, "edge");
                Directory.CreateDirectory(userDataFolder);
                return userDataFolder;
            }
            catch (Exception) { } // Use default in case of errors
            return null;
        }

        private void ZoomMeetingControl_Loaded(object sender, RoutedEventArgs e)
        {
            // m_target stays null until the window has loaded, and OnControlStateChanged then
            // closes without moving the meeting window.
            m_target = DisplayManager.GetDisplayFromWindow(this);
        }

        private void ZoomMeetingControl_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_viewModel.Dispose();
            m_viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Only ACTIVE does anything. InvokeAsync waits to run the move and close until the current
        /// PropertyChanged notification has returned. The move must be requested before Close,
        /// because closing disposes the view model.
        /// </summary>
        private void OnControlStateChanged(FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.state_enum controlState)
        {
            if (controlState == FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types.state_enum.ACTIVE)
            {
                Dispatcher.InvokeAsync(() =>
                {
                    if (m_target != null)
                    {
                        m_viewModel.MoveToAppDesktop(m_target.ScreenRect.Top, m_target.ScreenRect.Left);
                    }
                    Close();
                }, System.Windows.Threading.DispatcherPriority.Input);
            }
        }
        
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(m_viewModel.ControlState))
            {
                OnControlStateChanged(m_viewModel.ControlState);
            }
        }

        private void MainBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void StartMeetingButton_Click(object sender, RoutedEventArgs e)
        {
            m_viewModel.StartMeeting();
        }

        private void JoinMeetingButton_Click(object sender, RoutedEventArgs e)
        {
            m_viewModel.JoinMeeting();
        }

        private void PasteButton_Click(object sender, RoutedEventArgs e)
        {
            var clipboard = Clipboard.GetText();
            
            m_viewModel.JoinMeetingId = clipboard;
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            if (m_viewModel.SelectedMeeting == null)
            {
                return;
            }

            Clipboard.SetText(m_viewModel.SelectedMeeting.MeetingUrl);
        }

        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ZoomTokenStore.Logout();
                // Removes both the stored refresh code and the WebView2 profile folder, so the
                // next window starts signed out. Failures are ignored and the window still closes.
                Directory.Delete(GetUserDataFolder(), true);
            }
            catch { }
            
            Close();
        }
    }
}
