using System.Windows;
using System.Windows.Controls;

namespace Application.TORRALIX.Bridge.UI.Views;

/// <summary>
/// Shown by the hosted apps' Bridge button when the bridge services cannot run
/// (<see cref="Application.TORRALIX.Common.NDIApplication.CanRunExternalBridgeServices"/>): it asks
/// for the NDI Tools to be installed; OK closes it.
/// </summary>
public sealed class InstallNDIToolsDialog : Window
{
    public InstallNDIToolsDialog()
    {
        Title = "NDI Tools required";
        SizeToContent = SizeToContent.WidthAndHeight;
        ResizeMode = ResizeMode.NoResize;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;

        var ok = new Button { Content = "OK", IsDefault = true, IsCancel = true, MinWidth = 80, HorizontalAlignment = HorizontalAlignment.Right };
        ok.Click += (_, _) => Close();
        var panel = new StackPanel { Margin = new Thickness(12), MaxWidth = 360 };
        panel.Children.Add(new TextBlock
        {
            Text = "The Bridge runs with the NDI Tools. Install the NDI Tools on this machine, then open the Bridge again.",
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 0, 0, 12)
        });
        panel.Children.Add(ok);
        Content = panel;
    }
}
