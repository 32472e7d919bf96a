/*
 * Keeps one shared help window through the static _instance: ShowHelpWindow creates and shows it,
 * optionally owned by the given window, or brings the existing one to the front. The Closed
 * handler clears _instance so that a later call builds a new window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UnifiedDisplayManager = Framework.UI.UnifiedDisplayManager.DisplayManager;

namespace Components.UI.VideoControls.AppDesktop
{
    public partial class AppDesktopHelpWindow : Window
    {
        private static AppDesktopHelpWindow _instance;

        public AppDesktopHelpWindow()
        {
            InitializeComponent();

            // Without this reset, ShowHelpWindow would keep calling Activate on a window that has
            // already been closed.
            this.Closed += (s, e) =>
            {
                _instance = null;
            };
        }

        public static void ShowHelpWindow(Window owner = null)
        {
            if (_instance == null)
            {
                _instance = new AppDesktopHelpWindow();

                if (owner != null)
                    _instance.Owner = owner;

                _instance.Show();
            }
            else
            {
                _instance.Activate();
            }
        }

        private void RootGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging anywhere on the root grid moves the whole window.
            this.DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
