/*
 * A toggle button opens a popup listing the messages held by the shared
 * NotificationSystem.Instance, and context-menu handlers clear, hide or forward single messages by
 * locating them in its MessageQueue. When the popup closes, every message is marked read and the
 * toggle is reset, so each opening starts from a known state. Checking the performance toggle
 * plays the "ShowPerformance" storyboard and unchecking it plays "HidePerformance". Other actions
 * go to outside collaborators: the web button raises RequestWebTools, and the other handlers reach
 * the registry, the updater dialog, shortcuts or the shell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.StreamUpdate;
using FrameWork.Versions;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Video.Switcher.DisplaySettings;
using Microsoft.Win32;

namespace Components.UI.VideoControls
{
    public partial class NotificationButtonControl : UserControl
    {
        /// <summary>
        /// Both properties default to true, so XAML bindings see true until a host sets them.
        /// </summary>
        public static readonly DependencyProperty AreWebToolsEnabledProperty =
                      DependencyProperty.Register("AreWebToolsEnabled", typeof(bool), typeof(NotificationButtonControl), new PropertyMetadata(true));

        public static readonly DependencyProperty CanShowGpuGaugeProperty =
                      DependencyProperty.Register("CanShowGpuGauge", typeof(bool), typeof(NotificationButtonControl), new PropertyMetadata(true));

        public NotificationButtonControl()
        {
            InitializeComponent();
            // Only the exact, case-sensitive string "true" hides the web browser button; any other
            // setting value leaves it visible.
            if(FrameWork.Versions.CLR.Access.Setting("/features/hide_web_browser_button_in_notification_popup").Equals("true"))
            {
                WebBrowser_onyxButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        public bool AreWebToolsEnabled
        {
            get { return (bool)GetValue(AreWebToolsEnabledProperty); }
            set { SetValue(AreWebToolsEnabledProperty, value); }
        }
        public bool CanShowGpuGauge
        {
            get { return (bool)GetValue(CanShowGpuGaugeProperty); }
            set { SetValue(CanShowGpuGaugeProperty, value); }
        }
        public string MachineUrl
        {
            get
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                    return "http://" + (NetUtilities.GetLocalIPAddressString() ?? Framework.UI.NetworkUtilities.GetComputerName());
                return "No Network Connection";
            }
        }
        private void ClearAllButtonClicked(object sender, RoutedEventArgs e)
        {
            NotificationSystem.Instance.ClearMessageQueue();
        }

        private void CloseButtonClicked(object sender, RoutedEventArgs e)
        {
            NotificationPopup.IsOpen = false;
        }

        public event EventHandler RequestWebTools;

        private void OnWebBrowserButtonClick(object sender, RoutedEventArgs e)
        {
            // The event is raised with a null sender, so handlers must not rely on sender to find
            // this control.
            RequestWebTools?.Invoke(null, EventArgs.Empty);
        }

        private void OnPerformanceChecked(object sender, RoutedEventArgs e)
        {
            // FindResource throws when the key is absent, so the null check only covers a resource
            // that exists but is not a Storyboard.
            Storyboard x = FindResource("ShowPerformance") as Storyboard;

            if (x != null)
                x.Begin();
        }

        private void OnPerformanceUnchecked(object sender, RoutedEventArgs e)
        {
            Storyboard x = FindResource("HidePerformance") as Storyboard;

            if (x != null)
                x.Begin();
        }
        private void NotificationPopupClosed(object sender, EventArgs e)
        {
            // Closing the popup by any means marks every message read, and unchecking the toggle
            // keeps its state matched to the now-closed popup.
            NotificationSystem.Instance.MarkAllRead();
            NotificationButton.IsChecked = false;
        }

        private void ClearMenuItemClicked(object sender, EventArgs e)
        {
            // Each context menu item's DataContext is the NotificationMessage of the row it was
            // opened on; any other sender or context is ignored.
            var menu = sender as MenuItem;
            if (menu == null)
                return;

            var message = menu.DataContext as NotificationMessage;
            if (message == null)
                return;

            var notificationSystem = NotificationSystem.Instance;
            if (notificationSystem == null)
                return;

            // RemoveMessage works by index, so the Contains check keeps IndexOf from giving -1; if
            // the same message appears twice, only the first one is removed.
            if (notificationSystem.MessageQueue.Contains(message))
            {
                int index = notificationSystem.MessageQueue.IndexOf(message);
                notificationSystem.RemoveMessage(index);
            }
        }

        private void ResetUnapprovedListChecked(object sender, EventArgs e)
        {
            // Opens a fixed subkey under HKEY_LOCAL_MACHINE for writing; if it is missing, it is
            // created with an Everyone full-control rule that is inherited by subkeys, then
            // reopened.
            var key = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\Version", true);
            if (key == null)
            {
                key = Registry.LocalMachine;
                var sec = new RegistrySecurity();
                var rule = new RegistryAccessRule("Everyone", RegistryRights.FullControl, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow);
                sec.AddAccessRule(rule);
                key.CreateSubKey("Software\\ZennoNia\\Version", RegistryKeyPermissionCheck.ReadWriteSubTree, sec);
                key = key.OpenSubKey("Software\\ZennoNia\\Version", true);
            }
            var temp = DateTime.Now;
            // Stores the current local time as the 64-bit DateTime.ToBinary value under
            // "hide_whitelist"; nothing is written if the key could still not be opened.
            key?.SetValue("hide_whitelist", temp.ToBinary(), RegistryValueKind.QWord);
        }

        private void RequestDownloadChecked(object sender, EventArgs e)
        {
            // Get the overall display settings
            DisplaySettings displaySettings = new DisplaySettings("Switcher.display_settings", "Switcher.display_settings.UI");
            // The handle of the switcher previews window, read from the display settings loaded
            // under these two names, becomes the window the update dialog is shown over.
            IntPtr? switcherPreviewsHandle = (IntPtr)displaySettings.SwitcherWindows.HwndPreviews;

            // Show the update dialog over the previews window
            // If no window was grabbed, pass 0 to show over everything (this should not happen)
            IntPtr? hwnd = switcherPreviewsHandle;
            Updater.Instance.ShowExitAndInstallDialog(hwnd.HasValue ? hwnd.GetValueOrDefault() : 0);
        }

        private void MediaMenuItemClicked(object sender, EventArgs e)
        {
            var menu = sender as MenuItem;
            if (menu == null)
                return;

            var message = menu.DataContext as NotificationMessage;
            if (message == null)
                return;

            // The shortcut name is built from the lowercased menu header, so a header "Media"
            // triggers "media_add_to_playlist" with the message's FilePath as "filename".
            string name = menu.Header.ToString()!.ToLower();
            var shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            var args = new ShortcutEventArgs();
            args.ShortcutName = name + "_add_to_playlist";
            args.SetValue("filename", message.FilePath);

            if (shortcuts != null)
            {
                shortcuts.TriggerShortcut(args.ShortcutName, args, false);
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute hands the URI to the shell, which opens it with whatever handler is
            // registered for its scheme.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = e.Uri.ToString(), UseShellExecute = true });
        }

        private void DontShowThisAdMenuItemClicked(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuItem;
            if (menu == null)
                return;

            var message = menu.DataContext as NotificationMessage;
            if (message == null)
                return;

            // The message is flagged to stay hidden before it is taken out of the queue, using the
            // same index-based removal as the clear menu item.
            NotificationSystem.SetShouldHideFlag(message);

            var notificationSystem = NotificationSystem.Instance;
            if (notificationSystem.MessageQueue.Contains(message))
            {
                int index = notificationSystem.MessageQueue.IndexOf(message);
                notificationSystem.RemoveMessage(index);
            }
        }
    }
}
