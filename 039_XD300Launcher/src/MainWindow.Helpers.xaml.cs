using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Components.UI.Config;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;

namespace XD300_Launcher
{
    public partial class MainWindow
    {
        /// <summary>
        /// Set while the drive management's demo mode starts the replay program again itself, so
        /// the clean-up after a launch leaves that program alone. Nothing in this launcher starts
        /// demo mode, so it stays false.
        /// </summary>
        private bool m_IsDemoMode;

        /// <summary>
        /// Takes the configuration of the product that the start registered (the one
        /// ProductConfigRetriever looked up last) and the new session's video format, in which
        /// every format is offered (the product configuration names none to leave out), and reads
        /// the media extensions file; false, and the window is not built, when there is no
        /// configuration.
        /// </summary>
        private bool ConfigureAdminScreen()
        {
            m_ProductConfig = ProductConfigRetriever.GetProductConfig();
            if (m_ProductConfig == null)
            {
                return false;
            }
            // The kinds of media files that the media import asks for (ExtensionHandler), from the
            // extensions file in the Configuration folder beside the launcher (%AppDir%Configuration\).
            string extensions = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration", "media_extensions.xml");
            if (File.Exists(extensions))
                ExtensionHandler.GetExtensionHandler().ParseExtensionsXML(extensions);
            VideoFormat = new NewSessionVideoFormat(FormatFlags.None);
            return true;
        }

        /// <summary>
        /// Asks whether to go on although some drives that the session spans are not there; true
        /// when the user agrees.
        /// </summary>
        private bool Prompt_MissingDrives()
        {
            return DialogModel.OpenDialog(new OkCancelDialog("Some drives of this session are missing.\n\nContinue without them?",
                LocalizedString.GetStringResource("MissingDrives"), LocalizedString.GetStringResource("Continue"),
                LocalizedString.GetStringResource("Cancel")), this).DialogResult == true;
        }

        /// <summary>
        /// Runs about ten seconds after a program was started: the launch is over, so the panel
        /// takes input again and another program may be started.
        /// </summary>
        private void CleanupAfterEXEClose()
        {
            m_LaunchingApplication = false;
            IsHitTestVisible = true;
        }

        /// <summary>
        /// Asks the running replay program to close, waits up to WAIT_FOR_LIVE_EXIT_TIMEOUT for
        /// it and stops it if it is still there, then ends the launcher.
        /// </summary>
        private void QuitWith3Play()
        {
            foreach (Process process in Process.GetProcessesByName(AppProcessInfo.ZennoNia3Play))
            {
                using (process)
                {
                    process.CloseMainWindow();
                    if (!process.WaitForExit(WAIT_FOR_LIVE_EXIT_TIMEOUT))
                    {
                        process.Kill();
                    }
                }
            }
            m_IsExiting = true;
            Application.Current.Shutdown();
        }
    }
}
