/*
 * Checks at startup that a graphics driver fix is recorded in the registry and that the installed
 * driver passes a version check. If not, it loops a prompt that downloads an installer to the temp
 * folder, runs it and reports the result. A continuation on the download task runs the installer
 * through the dispatcher and sets the success flag, which is read after the modal progress dialog
 * returns. The loop repeats after a cancel or a failed install.
 */
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Admin;
using FrameWork.Win32Utilities;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace PrisaDex.HlcAdmin
{
    public class IntelDriverDownloader
    {
        public const string DownloadUrl = @"http://driver-updates.example/HLCIntelDriver";
        public const string DownloadFileName = @"GraphicsDriverUpdate.exe";
        public const string UpdatesRegistryPath = @"Software\ZennoNia\InstalledUpdates\";
        public const string DriverRegistryKey = @"IntelDriverFixVersion";
        public const int DriverFixVersionRequired = 1;


        public static void OpenDownloadDialogIfNecessary()
        {
            string localInstallerPath = Path.GetTempPath() + DownloadFileName;

            // early out if the driver fix is already installed, and the driver is not too old
            if (IsDriverFixInstalled(DriverFixVersionRequired)
                & (new VideoDriverCheck(1006888, 20190516, 135900, 20170101)).CheckDrivers(false, false))
            {
                // Both checks must pass to skip the prompt; the single & evaluates both, so the
                // driver check always runs.
                return;
            }


            // Declining the OK/Cancel prompt leaves retryDownload false and ends the loop; only a
            // cancel or a failure after accepting sets it again.
            bool retryDownload;
            do
            {
                retryDownload = false;

                DialogModel result =
                    DialogModel.OpenDialog(
                        new OkCancelDialog(
                            "A critical graphics driver update is required. Click OK to download and install.",
                            "Update Driver"));

                // Set by the dispatcher callback in the continuation and read after the progress
                // dialog returns; it starts false on each pass.
                bool downloadAndInstallSuccess = false;

                if (result.DialogResult.Value)
                {
                    CancelWithProgressDialogModel cancelDialog =
                        new CancelWithProgressDialogModel("Downloading Graphics Driver", "Downloading");
                    // Each attempt gets its own token, so a cancel from an earlier pass cannot
                    // stop the next download.
                    CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();


                    using (WebClient webClient = new WebClient())
                    {
                        webClient.DownloadProgressChanged +=
                            (sender, args) =>
                            {
                                cancelDialog.PercentComplete = args.ProgressPercentage;
                            };

                        Task<bool> downloadTask =
                            DownloadDriver(cancellationTokenSource.Token, DownloadUrl, localInstallerPath, webClient);
                        // Runs on a pool thread after the download. A failed download calls Ok on
                        // the progress dialog without setting the flag. A successful one runs the
                        // installer on the UI thread, waits for it, and counts success only for
                        // exit code 0. A cancelled attempt does nothing here.
                        downloadTask.ContinueWith((t) =>
                        {
                            if (!cancellationTokenSource.IsCancellationRequested)
                            {
                                if (downloadTask.Result == false)
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        cancelDialog.Ok();
                                    });
                                    return;
                                }

                                if (!cancellationTokenSource.IsCancellationRequested)
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        Mouse.OverrideCursor = null;
                                        try
                                        {
                                            Process installProcess = Process.Start(localInstallerPath);
                                            installProcess.WaitForExit();
                                            if (downloadTask.Result == true && installProcess.ExitCode == 0)
                                            {
                                                downloadAndInstallSuccess = true;
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        cancelDialog.Ok();
                                    });
                                }
                            }
                        });
                    }

                    // The AppStarting cursor stays until a cancel, or until the installer is about
                    // to start.
                    Mouse.OverrideCursor = Cursors.AppStarting;
                    bool? cancelResult =
                        DialogModel.OpenDialog(cancelDialog).DialogResult;
                    // A false result is treated as a user cancel: cancelling the token calls
                    // WebClient.CancelAsync through the registration in DownloadDriver, and the
                    // continuation skips its work. Any other result is decided by the success
                    // flag.
                    if (cancelResult == false)
                    {
                        Mouse.OverrideCursor = null;
                        cancellationTokenSource.Cancel();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(
                                "Intel Driver installation cancelled. Please try again, or contact customer support.",
                                "Cancelled", MessageBoxButton.OK, MessageBoxImage.Warning);
                        });

                        // Retry Download
                        retryDownload = true;
                    }
                    else
                    {
                        if (!downloadAndInstallSuccess)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show(
                                    "Intel Driver installation failed. Please try again, or contact customer support.",
                                    "Failed", MessageBoxButton.OK, MessageBoxImage.Warning);
                            });

                            // Retry Download
                            retryDownload = true;
                        }
                    }
                }
            } while (retryDownload);
        }

        /// <summary>
        /// Returns true only if the file download completes; cancellation and every other exception
        /// both yield false. The token registration is removed when the await ends.
        /// </summary>
        private static async Task<bool> DownloadDriver(CancellationToken cancellationToken,
            string downloadUrl, string localInstallerPath, WebClient downloadWebClient)
        {
            try
            {
                using (cancellationToken.Register(() => downloadWebClient.CancelAsync()))
                {
                    await downloadWebClient.DownloadFileTaskAsync(new Uri(downloadUrl), localInstallerPath);
                }
            }
            catch (WebException e)
                when (e.Status == WebExceptionStatus.RequestCanceled)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing key, a missing or non-integer value, or any exception counts as 0; with a
        /// required version of 1, a stored 1 or 2 returns true and no value returns false.
        /// </summary>
        public static bool IsDriverFixInstalled(int version)
        {
            RegistryKey key = null;
            int registryVersion = 0;

            try
            {
                key = Registry.LocalMachine.OpenSubKey(UpdatesRegistryPath);
                if (key != null)
                {
                    // The default 0 is a boxed int; 'as int?' turns a non-integer value such as a
                    // string into null, so registryVersion stays 0.
                    object value = key.GetValue(DriverRegistryKey, 0) as int?;
                    if (value is int)
                    {
                        registryVersion = (int)value;
                    }
                }
            }
            catch
            {
            }

            Utilities.FrameworkDebugOutput($"Driver fix version: {registryVersion}", "DrvCheck");

            return registryVersion >= version;
        }
    }
}
