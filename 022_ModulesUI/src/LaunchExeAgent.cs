/*
 * Registers three shortcut handlers at construction. One starts an executable through the shell
 * and returns at once. Another runs an executable hidden, waits for it, and appends its combined
 * output and outcome to a per-executable log file. The third deletes a temp subfolder. Both
 * launchers expand environment variables in the file path and in the optional command line, and do
 * nothing when the file does not exist.
 */
using System;
using System.Diagnostics;
using System.IO;
using Components.UI.Config;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    /// <summary>
    /// <para>Launch EXE allows user to run an arbitrary external executable, e.g. a packaged script. Applies keyword substitution to command line argument.</para>
    /// <para>Launch and Log EXE additionally pipes all output of the executable through the Logfile.</para>
    /// </summary>
    internal class LaunchExeAgent
    {
        public LaunchExeAgent()
        {
            Shortcuts.GetShortcuts().AttachToShortcut("launch_exe", HandleLaunchExe);
            Shortcuts.GetShortcuts().AttachToShortcut("launch_and_log_exe", HandleLaunchAndLogExe);
            Shortcuts.GetShortcuts().AttachToShortcut("clear_zennonia_temp_files", ClearTempFiles);
        }

        /// <summary>
        /// Writer for the launch in progress. Each HandleLaunchAndLogExe call reassigns it, and the
        /// output callbacks write to it.
        /// </summary>
        private StreamWriter logWriter;
        /// <summary>
        /// Serializes writes from the stdout and stderr callbacks, which can run on different
        /// threads.
        /// </summary>
        private object lockObject = new object();

        private void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            ExceptionLogger.PerformActionAndLogExceptions<string>(
                outputData =>
                {
                    lock (lockObject)
                    {
                        // A null line marks the end of a redirected stream and is not written.
                        if (outputData != null)
                        {
                            logWriter.WriteLine(outputData);
                        }
                    }
                },
                e.Data);
        }

        private void ClearTempFiles(object shortcut_sender, ShortcutEventArgs args)
        {
            // Expands %temp% to the current user's temp path; the folder under it is deleted with
            // all its contents.
            var tempFolder = Environment.ExpandEnvironmentVariables("%temp%\\ZennoNia\\");

            try
            {
                if (Directory.Exists(tempFolder))
                {
                    Directory.Delete(tempFolder, true);
                }
            }
            catch
            {
                // Any failure, such as a file in use, only produces a debug message; the shortcut
                // reports nothing.
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("ClearTempFiles Failed");
            }
        }

        private void HandleLaunchAndLogExe(object shortcut_sender, ShortcutEventArgs args)
        {
            // Log files go to a Logs folder under the application base directory; File.AppendText
            // below needs that folder to exist.
            var logFolder = Path.Combine(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).ToString(), "Logs");
            string fullpath = args.GetValue("file_path") as string;
            fullpath = string.IsNullOrEmpty(fullpath) ? "" : Environment.ExpandEnvironmentVariables(fullpath);

            if (!string.IsNullOrEmpty(fullpath) && File.Exists(fullpath))
            {
                string fullCommandLine = "";
                if (args.HasValue("command_line"))
                {
                    fullCommandLine = args.GetValue("command_line") as string;
                }

                // One log per executable name, appended across runs: tool.exe logs to
                // Logs\tool.log, with each run starting with a timestamp line.
                var logfilePath = Path.Combine(logFolder, Path.GetFileNameWithoutExtension(fullpath) + ".log");
                logWriter = File.AppendText(logfilePath);
                logWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH':'mm':'ss"));

                Process process = new Process();

                process.StartInfo.WorkingDirectory = Path.GetDirectoryName(fullpath);
                process.StartInfo.FileName = fullpath;
                process.StartInfo.Arguments = Environment.ExpandEnvironmentVariables(fullCommandLine);
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.ErrorDialog = false;
                // Redirecting output requires UseShellExecute to be false, which is why FileName
                // holds the full path here.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.ErrorDataReceived += OnDataReceived;
                process.OutputDataReceived += OnDataReceived;
                process.EnableRaisingEvents = true;

                process.Start();
                // Async reads can only begin after Start. The parameterless WaitForExit also waits
                // for these reads to finish, so all output lines come before the result line.
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();
                // Blocks the shortcut handler until the process exits.
                process.WaitForExit();

                // Publishes the exit code as the shortcut's state.
                Shortcuts.GetShortcuts().SetState("launch_and_log_exe", process.ExitCode);

                // A non-zero exit gives a normal-priority notice pointing at the log, and zero
                // gives a low-priority one. Either message is also written to the log.
                if (process.ExitCode != 0)
                {
                    string logBody = Path.GetFileName(fullpath) + " returned error code " + process.ExitCode.ToString() + ", see Logs\\" + 
                        Path.GetFileName(logfilePath);
                    
                    NotificationSystem.Instance.AddMessage(logBody, PriorityLevel.NORMAL_PRIORITY_LEVEL, false, false);
                    logWriter.WriteLine(logBody);
                }
                else
                {
                    string logBody = Path.GetFileName(fullpath) + " returned with no errors.";
                    NotificationSystem.Instance.AddMessage(logBody, PriorityLevel.LOW_PRIORITY_LEVEL, false, false);
                    logWriter.WriteLine(logBody);
                }
                logWriter.WriteLine();
                logWriter.Close();
            }
        }

        private void HandleLaunchExe(object shortcut_sender, ShortcutEventArgs args)
        {
            string fullpath = args.GetValue("file_path") as string;
            fullpath = string.IsNullOrEmpty(fullpath) ? "" : Environment.ExpandEnvironmentVariables(fullpath);

            if (!string.IsNullOrEmpty(fullpath) && File.Exists(fullpath))
            {
                string fullCommandLine = "";
                if (args.HasValue("command_line"))
                {
                    fullCommandLine = args.GetValue("command_line") as string;
                }
                Process process = new Process();
                // With shell execute on, WorkingDirectory is where the file is looked up, so
                // FileName is just the name. Nothing waits for the process or captures its output.
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.WorkingDirectory = Path.GetDirectoryName(fullpath);
                process.StartInfo.FileName = Path.GetFileName(fullpath);
                process.StartInfo.Arguments = Environment.ExpandEnvironmentVariables(fullCommandLine);
                process.Start();
            }
        }
    }

}
