/*
 * Window for connection configuration that hides itself on Escape instead of closing. The
 * constructor hooks the thread-wide InputManager pre-processing event and OnClosed unhooks it, so
 * key filtering stops once the window is closed. The dialog button clears
 * StreamingConfiguration.EditedPresetIdentifier before closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Framework.UI;
using Framework.UI.Commands;
using System.Windows.Media.Animation;
using System.ComponentModel.Composition;
using FrameWork.Versions.Base.CLR;


namespace Components.UI.RemoteStreaming.Controls
{
    public partial class ConnectionConfigurationWindow : Window
    {
        public ConnectionConfigurationWindow()
        {
            // InputManager.Current outlives this window, and the removal in OnClosed is what
            // releases the window from it.
            InputManager.Current.PreProcessInput += OnPreprocessInput;
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            InputManager.Current.PreProcessInput -= OnPreprocessInput;

            base.OnClosed(e);
        }

        private void ConnectionConfigurationDialogButtonClicked(object sender, RoutedEventArgs e)
        {
            StreamingConfiguration.EditedPresetIdentifier = Guid.Empty;
            this.Close();
        }

        /// <summary>
        /// Reacts only to an unhandled Escape key while the window is visible and no sub-window is
        /// open. It then collapses the window and cancels the input so no other element processes
        /// that key press. Any exception is swallowed.
        /// </summary>
        private void OnPreprocessInput(object sender, PreProcessInputEventArgs args)
        {
            try
            {
                if (args != null && args.StagingItem != null && args.StagingItem.Input != null && args.StagingItem.Input is KeyEventArgs)
                {
                    KeyEventArgs keyArgs = args.StagingItem.Input as KeyEventArgs;

                    if (keyArgs != null && keyArgs.Key == Key.Escape && !keyArgs.Handled)
                    {
                        if (!this.IsVisible)
                        {
                            return;
                        }
                        if (StreamingConfiguration.IsSubWindowOpen)
                        {
                            // this filter role is used to fixing escape key conflict between windows, that may cause current window closing failed
                            return;
                        }

                        this.Visibility = Visibility.Collapsed;
                        args.Cancel();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
