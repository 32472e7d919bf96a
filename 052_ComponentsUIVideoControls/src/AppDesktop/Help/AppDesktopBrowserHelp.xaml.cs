/*
 * Help panel for the web browser topic; its button opens an extension store page in the default
 * browser and then tells subscribers that the plugin link was clicked.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.VideoControls.AppDesktop.Help;

[HelpTarget("web_browser")]
public partial class AppDesktopBrowserHelp : HelpControl
{
    public event EventHandler PluginClickedEvent;

    public AppDesktopBrowserHelp() => InitializeComponent();
    
    private void GotoChromeStore_Button_Click(object sender, RoutedEventArgs e)
    {
        // Shell execution lets the system's default handler open the address.
        ProcessStartInfo sInfo = new()
        {
            FileName = "https://chrome.google.com/webstore/detail/datalink-for-ixtezo/mjpehbafabejicbgnchgmhnleppcbgfi",
            UseShellExecute = true
        };

        Process.Start(sInfo);
        e.Handled = true;
        // Because Process.Start comes first, an exception there means subscribers are never
        // notified.
        PluginClickedEvent?.Invoke(sender, e);
    }
}
