/*
 * Downloads the product's updater installer to the temp folder, shows its progress, and launches
 * it when the download completes. The constructor chooses the download address from the product
 * type and starts the download. WebClient events then drive UpdateProgress and RunUpdater, and
 * both the Cancel button and RunUpdater finish in CleanUp. The calling window is disabled while
 * the download runs and is re-enabled in CleanUp. A message hook swallows system move commands, so
 * the window cannot be dragged.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Interop;
using Framework.UI;
using Components.UI.WindowedControls;
using Framework.UI.Localization;
using System.Runtime.InteropServices;
using Framework.UI.Admin;
using FrameWork.Versions.Base.CLR;

namespace PrisaDex.Updater
{
    public partial class UpdaterProgressWindow : Window
    {
        /// <summary>
        /// Owner of the warning dialogs; it is disabled for the download and re-enabled by CleanUp.
        /// </summary>
        Window oldwindow;
        string url;
        WebClient wc;
        /// <summary>
        /// Set by the Cancel button so that the completion event raised by CancelAsync is ignored.
        /// </summary>
        bool cancelled;
        bool aborted;

        #region Drag Blocking
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_MOVE = 0xF010;
        #endregion

        #region dll imports
        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion

        /// <summary>
        /// Registered on this type with a default of 0.0; UpdateProgress writes download
        /// percentages 0–100 into it.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.RegisterAttached("Progress",
                typeof(double), typeof(UpdaterProgressWindow),
                new UIPropertyMetadata(0.0));

        /// <summary>
        /// When the product has no download address, the constructor returns before building the UI
        /// or starting any download.
        /// </summary>
        public UpdaterProgressWindow(string product, Window o)
        {
            oldwindow = o;
            url = GetUpgradeURL(ProductIDManager.GetProductType());

            if (url == null)
                return;

            InitializeComponent();
            
            this.SourceInitialized += new EventHandler(MainWindow_SourceInitialized);

            TitleBarText.Text = product;

            // The displayed name is the last part of the address with %20 turned into spaces, with
            // ".exe" added.
            DownloadNameTextBlock.Text = @"Downloading " + url.Replace("%20", " ").GetFileNameWithoutExtension() + ".exe";

            DownloadProductUpdater();
        }

        private void MainWindow_SourceInitialized(object sender, EventArgs e)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);

            HwndSource source = HwndSource.FromHwnd(helper.Handle);
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Installed when the window handle exists (SourceInitialized), which is why it is not
        /// added in the constructor.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_SYSCOMMAND:
                    // Win32 uses the low four bits of the system command internally, so they are
                    // masked off before comparing with SC_MOVE.
                    int command = wParam.ToInt32() & 0xfff0;
                    if (command == SC_MOVE)
                    {
                        // Marking the move command handled stops the system from starting a drag
                        // of the window.
                        handled = true;
                    }
                    break;
                default:
                    break;
            }
            return IntPtr.Zero;
        }

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        /// <summary>
        /// A fixed file name, so each download overwrites the previous one, and the file is deleted
        /// before every new download.
        /// </summary>
        static string LocalPath => Path.Combine(Path.GetTempPath(), "zennonia_updater_download.exe");

        private void DisplayWarningDialog(string message)
        {
            var dialog = (WarningDialogModel)DialogModel.OpenDialog(new WarningDialogModel("Warning", message, "OK", Visibility.Visible), oldwindow, ClickAwayMode.NoEffect);
        }

        /// <summary>
        /// Completion handler for the download. It returns early on cancellation, reports errors,
        /// and otherwise starts the downloaded file as a separate process.
        /// </summary>
        void RunUpdater(object sender, AsyncCompletedEventArgs e)
        {
            if (cancelled || e.Cancelled)
            {
                return;
            }

            if (e.Error != null || aborted)
            {
                DisplayWarningDialog(e.Error.Message);
                CleanUp();
                return;
            }

            try
            {
                WindowsLock.StartBreakawayProcess($"{LocalPath}", null);
                // Every DialogResult assignment here assumes the window was opened with
                // ShowDialog.
                this.DialogResult = true;

                aborted = false;
            }
            catch (Win32Exception ee)
            {
                DisplayWarningDialog(ee.Message);
                this.DialogResult = false;
            }
            CleanUp();
        }

        void UpdateProgress(object sender, DownloadProgressChangedEventArgs dpce)
        {
            this.Progress = dpce.ProgressPercentage;
        }
        /// <summary>
        /// Cancels and disposes the client, then nulls it so a second call skips both. It then
        /// closes this window and re-enables the calling window.
        /// </summary>
        void CleanUp()
        {
            wc?.CancelAsync();
            wc?.Dispose();
            wc = null;

            Close();

            oldwindow.IsEnabled = true;
        }

        bool DownloadProductUpdater()
        {
            try
            {
                // An old file is removed first so that a stale installer is never launched.
                if (File.Exists(LocalPath)) File.Delete(LocalPath);
            }
            catch (IOException ex)
            {
                // Called from the constructor, before the window is shown: it closes with false
                // as soon as it is.
                Loaded += (s, e) => this.DialogResult = false;
                DisplayWarningDialog(ex.Message);
                return false;
            }

            oldwindow.IsEnabled = false;

            // Cancelling sets the flag before CleanUp, because CleanUp's CancelAsync raises the
            // completion event that RunUpdater must ignore.
            this.CancelButton.Click += (sender, e2) =>
            {
                cancelled = true;
                this.DialogResult = true;
                CleanUp();
                e2.Handled = true;
            };

            this.CancelButton.FocusElement();
            
            wc = new WebClient();
            wc.Headers.Add("User-Agent: Other");
            wc.DownloadFileCompleted += RunUpdater;
            wc.DownloadProgressChanged += UpdateProgress;

            try
            {
                // This changes the protocol setting for every WebClient request in the process,
                // not just this download.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11;

                // Not awaited, so the catch below only sees errors raised while the request
                // starts. Failures during the transfer arrive in RunUpdater through
                // DownloadFileCompleted as e.Error.
                wc.DownloadFileTaskAsync(new Uri(url), LocalPath);
            }
            catch (WebException e)
            {
                this.DialogResult = false;
                DisplayWarningDialog(e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Several product types share one address. Types not listed, including REPLAY_3P2_SW and
        /// UNKNOWN, return null, and the constructor then stops early.
        /// </summary>
        string GetUpgradeURL(ProductType product)
        {
            switch (product)
            {
                case ProductType.TC1:
                    return "https://downloads.vendor.example/LiveProductionSystems/TC1/Download%20TC1.exe";
                case ProductType.TC1PRO:
                    return "https://downloads.vendor.example/LiveProductionSystems/TC1Pro/Download%20IxteZo%201%20Pro.exe";
                case ProductType.TC2ELITE:
                    return "https://downloads.vendor.example/LiveProductionSystems/TC2Elite/Download%20IxteZo%202%20Elite.exe";
                case ProductType.TC_VIZION:
                    return "https://downloads.vendor.example/LiveProductionSystems/TCVizion/Download%20IxteZo%20Vizion.exe";
                case ProductType.TC_MINIX:
                    return "https://downloads.vendor.example/LiveProductionSystems/TCMiniX/Download%20IxteZo%20Mini%20X.exe";
                case ProductType.TC_MINIGO:
                    return "https://downloads.vendor.example/LiveProductionSystems/TCMiniGo/Download%20IxteZo%20Mini%20Go.exe";
                case ProductType.TC_PLUS_SERIES:
                    return "https://downloads.vendor.example/LiveProductionSystems/TC410Plus/Download%20TC410%20Plus.exe";
                case ProductType.TCFLEX:
                    return "https://downloads.vendor.example/LiveProductionSystems/TCX/Download%20TCFlex.exe";
                case ProductType.TC_MINI_4K:
                    return "https://downloads.vendor.example/LiveProductionSystems/TCMini4K/Download%20IxteZo%20Mini.exe";
                case ProductType.TC_MINI_S:
                case ProductType.TC_MINI_S_OS:
                    return "https://downloads.vendor.example/LiveProductionSystems/TCMiniS/Download%20IxteZo%20Mini%20S.exe";
                case ProductType.VMC1:
                case ProductType.VMC1_EDITION_A:
                case ProductType.VMC1_EDITION_B:
                case ProductType.VMC1_EDITION_C:
                    return "https://downloads.vendor.example/LiveProductionSystems/VMC1/Download%20VMC1.exe";
                case ProductType.REPLAY_3P1:
                    return "https://downloads.vendor.example/Replay/3P1/Download%203P1.exe";
                case ProductType.REPLAY_3P2:
                case ProductType.REPLAY_3P2_OS:
                    return "https://downloads.vendor.example/Replay/3P2/Download%203P2.exe";
                case ProductType.REPLAY_3P2_PRO:
                    return "https://downloads.vendor.example/Replay/3P2/Download%203P2Pro.exe";

            }
            return null;
        }
    }
}
