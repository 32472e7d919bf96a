using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Framework.UI.Localization;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// The note that an app hosted in a web view cannot start because the WebView2 runtime is not
    /// installed: the message, a link to the runtime's download page and a button that closes the
    /// popup that shows it.
    /// </summary>
    public class WebviewPopupUserControl : UserControl
    {
        private const string DownloadPage = "https://developer.microsoft.com/en-us/microsoft-edge/webview2/#download-section";

        public WebviewPopupUserControl(Popup popup)
        {
            var link = new Hyperlink(new Run(DownloadPage)) { NavigateUri = new Uri(DownloadPage) };
            link.RequestNavigate += (sender, e) =>
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                e.Handled = true;
            };

            var close = new Button { Content = "X", HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 0, 0, 4) };
            close.Click += (sender, e) => popup.IsOpen = false;

            var panel = new StackPanel { Margin = new Thickness(8), MaxWidth = 360 };
            panel.Children.Add(close);
            panel.Children.Add(new TextBlock { Text = string.Format(LocalizedString.GetStringResource("WebView2Runtime"), string.Empty), TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new TextBlock(link) { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });

            Content = new Border
            {
                Background = SystemColors.ControlBrush,
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Child = panel
            };
        }
    }
}
