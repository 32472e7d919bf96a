/*
 * Code-behind for the panel that edits one connection preset held in DataContext. OnInitialized
 * picks a fallback recording folder, and the record-directory box falls back to a folder when it
 * is left holding one that does not exist. The SRT address and port boxes push their values into
 * the preset's SRTPlugin to refresh its preview, and three commands open YouTube and Google policy
 * pages in the default browser.
 */
using Components.UI.RemoteStreaming.Plugins;
using Components.UI.RemoteStreaming.ViewModels;
using Framework.UI;
using Framework.UI.Commands;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace Components.UI.RemoteStreaming.Controls
{
    public partial class ConnectionPresetConfigurationPanel : UserControl
    {
        /// <summary>
        /// Fallback recording folder, set once in OnInitialized; used when the box is left empty or
        /// no preset is bound.
        /// </summary>
        string _default_path;

        public ConnectionPresetConfigurationPanel()
        {
            InitializeComponent();
        }


        #region Initialization
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Studio_Monitor products use a fixed subfolder of the user's Videos folder; every
            // other product uses the configured saved-streams directory.
            if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Studio_Monitor)
            {
                _default_path = Path.GetFullPath(Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos), "ZennoNia"));
            }
            else
            {
                _default_path = Components.UI.Config.DirectoryProperties.GetSavedStreamsDirectory();
            }
        }
        #endregion


        #region Preset Property
        /// <summary>
        /// A path that exists is pushed to the bound source here; otherwise the text is reset and a
        /// message box is shown over the main window. Example: with a preset whose RecordPath is a
        /// valid folder, typing a missing folder restores RecordPath, while clearing the box
        /// restores _default_path.
        /// </summary>
        private void OnRecordDirectoryLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                TextBox tbx = sender as TextBox;
                var preset = DataContext as StreamConnectionPreset;
                string defaultPath = preset == null ? _default_path : preset.RecordPath;

                if (!System.IO.Directory.Exists(tbx.Text))
                {
                    tbx.Text = !string.IsNullOrEmpty(tbx.Text) ? defaultPath : _default_path;

                    MessageBox mb = new MessageBox{ Message = "The selected file path is invalid; the default path has been restored." };
                    DialogModel.OpenDialog(mb, Application.Current.MainWindow);
                }
                else
                {
                    try
                    {
                        // A missing binding is skipped, and any exception from the update is
                        // swallowed.
                        var binding = BindingOperations.GetBindingExpression(tbx, TextBox.TextProperty);
                        if (binding != null)
                            binding.UpdateSource();
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion


        #region Preset Property Events
        /// <summary>
        /// Copies the preset's Description (the SRT address) into the plugin's CurrentUrl and
        /// rebuilds its preview; expects DataContext to be a preset whose Plugin is an SRTPlugin.
        /// </summary>
        private void OnSRTAddressKeyUp(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                var preset = DataContext as StreamConnectionPreset;
                var plugin = preset.Plugin as SRTPlugin;
                plugin.CurrentUrl = preset.Description;
                plugin.UserMessage = plugin.UpdateUserString();
            }
        }

        /// <summary>
        /// Same as the address handler, but for the port, which the preset keeps in Title.
        /// </summary>
        private void OnSRTPortKeyUp(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
                var preset = DataContext as StreamConnectionPreset;
                var plugin = preset.Plugin as SRTPlugin;
                plugin.CurrentPort = preset.Title;
                plugin.UserMessage = plugin.UpdateUserString();
            }
        }
        #endregion


        #region Text Body Events
        /// <summary>
        /// Each read returns a new command; running it opens the page through the shell, which
        /// passes the address to the default browser.
        /// </summary>
        public ICommand YouTubeTOSCommand
        {
            get
            {
                return new DelegateCommandWithParameter(OnYouTubeTOSClick);
            }
        }

        void OnYouTubeTOSClick(object sender)
        {
            ProcessStartInfo start = new ProcessStartInfo { FileName = @"https://www.youtube.com/t/terms", UseShellExecute = true };
            Process.Start(start);
        }


        public ICommand GooglePrivacyCommand
        {
            get
            {
                return new DelegateCommandWithParameter(OnGooglePrivacyClick);
            }
        }

        void OnGooglePrivacyClick(object sender)
        {
            ProcessStartInfo start = new ProcessStartInfo { FileName = @"https://policies.google.com/privacy", UseShellExecute = true };
            Process.Start(start);
        }


        public ICommand YouTubeRevokePermissionCommand
        {
            get
            {
                return new DelegateCommandWithParameter(OnYouTubeRevokePermission);
            }
        }

        void OnYouTubeRevokePermission(object sender)
        {
            ProcessStartInfo start = new ProcessStartInfo { FileName = @"https://security.google.com/settings/security/permissions", UseShellExecute = true };
            Process.Start(start);
        }
        #endregion
    }
}
