/*
 * Code-behind for a getting-started window that shows one of two alert panels and closes itself
 * after ten seconds. When display settings change, it comes to the front centred on the primary
 * display. It also stores a don't-show-again flag in the machine registry. The constructor sets up
 * the panel choice, the timer and the display event, while the OK button and the checkbox handler
 * run on user action.
 */
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using Framework.UI.Graphics;
using System.Windows.Threading;
using System;
using Framework.UI.UnifiedDisplayManager;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Interaction logic for GettingStartedDialog.xaml
    /// </summary>
    public partial class GettingStartedDialog : Window
    {
        public GettingStartedDialog(bool isProductZennoNia = true)
        {
            this.InitializeComponent();

            // Exactly one panel is visible: the default true shows the first, and false shows the
            // second.
            if (isProductZennoNia)
            {
                Alert_Stack_ZennoNia.Visibility = Visibility.Visible;
                Alert_Stack_Selroto.Visibility = Visibility.Collapsed;
            }
            else
            {
                Alert_Stack_ZennoNia.Visibility = Visibility.Collapsed;
                Alert_Stack_Selroto.Visibility = Visibility.Visible;
            }

            DispatcherTimer closeTimer = new DispatcherTimer();
            closeTimer.Interval = TimeSpan.FromSeconds(10);
            // The timer is stopped first so the tick runs only once.
            closeTimer.Tick += (s, e) =>
            {
                closeTimer.Stop();
                // Setting DialogResult throws when the window was not opened with ShowDialog, so
                // each step has its own catch and Close still runs if the first step fails.
                try
                {
                    DialogResult = false;
                }
                catch { };
                try
                {
                    Close();
                }
                catch { }
            };
            closeTimer.Start();
            // Graphics.DisplayManager and UnifiedDisplayManager.DisplayManager share a class name,
            // so both are written fully qualified.
            Framework.UI.Graphics.DisplayManager.DisplaySettingChanged += DisplayManager_DisplaySettingChanged;

        }

        private void DisplayManager_DisplaySettingChanged(object sender, EventArgs e)
        {
            // Topmost keeps the window above others after a display change, and the window is then
            // recentred on the primary display.
            Topmost = true;
            Activate();
            Framework.UI.UnifiedDisplayManager.DisplayManager.CenterWindowOnPrimaryDisplay(this);
        }

        

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Stores 0 under show_gettingstarted when the box is checked and 1 when it is not, in the
        /// version subkey under HKLM Software.
        /// </summary>
        private void Do_Not_Show_Checked(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            if (checkbox == null)
                return;

            RegistryKey key = Registry.LocalMachine;
            key = key.OpenSubKey("Software\\ZennoNia\\Version", true);
            // If the subkey is missing, it is created with the product's registry security and
            // then reopened for writing, since the key returned by CreateSubKey is not kept.
            if (key == null)
            {
                key = Registry.LocalMachine;
                key.CreateSubKey("Software\\ZennoNia\\Version", RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity());
                key = key.OpenSubKey("Software\\ZennoNia\\Version", true);
            }
            // key is null only if the reopen also failed, and then nothing is written.
            key?.SetValue("show_gettingstarted", checkbox.IsChecked.Value ? 0 : 1);
        }
    }
}
