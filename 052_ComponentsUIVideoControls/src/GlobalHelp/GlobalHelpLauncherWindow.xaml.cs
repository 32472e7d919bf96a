/*
 * Code-behind for the help launcher window. On load it sizes itself to half the primary display's
 * width and 40 percent of its height, then centers itself there. It can be dragged by a rectangle.
 * Escape or the close button hides the window instead of closing it and switches global help off
 * through the shared model.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;

namespace Components.UI.VideoControls.GlobalHelp;

/// <summary>GlobalHelpLauncherWindow.xaml</summary>
public partial class GlobalHelpLauncherWindow : Window, IComponentConnector {
  public GlobalHelpLauncherWindow() {
    InitializeComponent();
    KeyUp += GlobalHelpLauncherWindow_KeyUp;
  }

  private void GlobalHelpLauncherWindow_KeyUp(object sender, KeyEventArgs e) {
    // When the help player has just set _Closing while handling its own Escape, this key-up does
    // not hide the launcher. The flag is then cleared so that a later Escape does hide it.
    if (!HelpPlayerWindow._Closing && e.Key == Key.Escape) {
      Hide();
      GlobalHelpModel.Instance.IsHelpEnabled = false;
    }

    if (HelpPlayerWindow._Closing) HelpPlayerWindow._Closing = false;
  }

  private void CloseWindowButton_Click(object sender, RoutedEventArgs e) {
    Hide();
    GlobalHelpModel.Instance.IsHelpEnabled = false;
  }

  private void TheGlobalHelpLauncherWindow_Loaded(object sender, RoutedEventArgs e) {
    SizeToScreenPercentage();
  }

  private void DragRectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
    DragMove();
  }

  private void SizeToScreenPercentage() {
    // Example: a 1920×1080 primary display gives a 960×432 window.
    var helpWindowDisplayBounds = DisplayManager.GetPrimaryDisplay.GetCurrentBounds;
    double screenWidth = helpWindowDisplayBounds.Width;
    double screenHeight = helpWindowDisplayBounds.Height;
    TheGlobalHelpLauncherWindow.Width = screenWidth * 0.5;
    TheGlobalHelpLauncherWindow.Height = screenHeight * 0.4;
    DisplayManager.CenterWindowOnPrimaryDisplay(this);
  }
}
