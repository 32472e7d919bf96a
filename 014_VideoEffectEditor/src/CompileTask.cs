/*
 * Runs the external effect compiler as a child process for one project and exposes its state to
 * WPF bindings through dependency properties. CompileEffect picks the compiler build that matches
 * the process bitness and starts it on a background thread. Percentage lines from the compiler's
 * standard output become OnCompileProgress calls. When the process exits, the Exited handler moves
 * to the dispatcher thread, sets Status to Complete, Error or back to Waiting after a cancel, and
 * raises OnCompileComplete. CancelConversion sets IsCanceling before killing the process, so the
 * Exited handler reports a cancel rather than an error.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using Utilities.VideoEffect.Compiler.CLR;
using Components.UI.Config;

namespace Video_Effect_Editor
{
    class CompileTask : DependencyObject
    {
        /// <summary>
        /// Various Attached Properties
        /// </summary>
        public static readonly DependencyProperty DestinationProperty =
            DependencyProperty.RegisterAttached("Destination", typeof(string),
                typeof(CompileTask), new UIPropertyMetadata(""));
        public string Destination
        {
            get { return (string)GetValue(DestinationProperty); }
            set { SetValue(DestinationProperty, value); }
        }

        /// <summary>
        /// Waiting until CompileEffect starts, Compiling while the child runs, then Complete or
        /// Error; a cancel puts it back to Waiting.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.RegisterAttached("Status", typeof(CompileStatus),
                typeof(CompileTask), new UIPropertyMetadata(CompileStatus.Waiting));
        public CompileStatus Status
        {
            get { return (CompileStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.RegisterAttached("Progress", typeof(double),
            typeof(CompileTask), new UIPropertyMetadata((double)0));
        public double Progress
        {
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        [System.Runtime.InteropServices.DllImportAttribute("kernel32.dll", SetLastError=true)]
        static extern int SetErrorMode(int wMode);

        /// <summary>
        /// Constructor, create a new compile task
        /// </summary>
        public CompileTask()
        {
            // The value 3 combines SEM_FAILCRITICALERRORS and SEM_NOGPFAULTERRORBOX, so Windows
            // does not show its critical-error or fault dialog boxes for this process.
            SetErrorMode(3);
            Status = CompileStatus.Waiting;
        }

        public PreviewDevice.LoadSequenceProgressEventHandler OnCompileProgress;
        public EventHandler OnCompileComplete;
        
        /// <summary>
        /// Runs on the thread that reads the redirected output, not on the dispatcher thread, so
        /// OnCompileProgress handlers must marshal any UI work themselves.
        /// </summary>
        void STDOutReceived(string outputData)
        {
            if (outputData != null)
            {
                //"[██████████████  37%]"
                string data = outputData;
                if (data != string.Empty && data.StartsWith("[") &&
                    data.Contains("%]"))
                {
                    Regex rRegex = new Regex(@"(\d+)(%)");
                    Match rMatch = rRegex.Match(data);
                    if (rMatch.Success)
                    {
                        long lResult = -1;
                        // Groups[0] is the whole match, "37%" for the sample line; replacing %
                        // with a space gives "37 ", which Int64.TryParse accepts because trailing
                        // white space is allowed, giving 37.
                        if (Int64.TryParse(rMatch.Groups[0].Value.Replace('%', ' '), out lResult) == true)
                        {
                            ProgressArgs pArgs = new ProgressArgs("Loading magical and revolutionary stuff ...", (int)(lResult));
                            OnCompileProgress(this, pArgs);
                        }
                    }
                }
            }
        }

        void STDErrReceived(string errorData)
        {
            if (errorData != null)
            {
            }
        }

        /// <summary>
        /// Written by the compile thread and read by CancelConversion on the caller's thread; it
        /// stays null until that thread creates the process.
        /// </summary>
        Process CompilerProcess = null;
        /// <summary>
        /// Set by CancelConversion and read by CompilerProcess_Exited, which reports a cancel
        /// instead of checking the exit code.
        /// </summary>
        public bool IsCanceling = false;
        /// <summary>
        /// Starts the external effect compiler on a background thread and forwards its
        /// progress output. Completion is reported through OnCompileComplete.
        /// </summary>
        /// <param name="xmlfile"></param>
        /// <param name="filename"></param>
        public void CompileEffect(string xmlfile, string filename)
        {
            IsCanceling = false;
            CompilerProcess = null;
            if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(xmlfile))
            {
                Status = CompileStatus.Error;
                return;
            }
            CompilerProcess = null;
            string executable = "Application.AnimationStore.Compiler.x86.exe";
            if (IntPtr.Size == 8)
            {
                executable = "Application.AnimationStore.Compiler.x64.exe";
            }
           
                // The output folder is created if missing; if that fails, the method returns
                // before any thread starts, so Status is unchanged and OnCompileComplete is not
                // raised.
                if (!Directory.Exists(Path.GetDirectoryName(filename)))
                {
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(filename));
                    }
                    catch
                    {
                        return;
                    }
                }
            Thread ts = new Thread(new ThreadStart(delegate
            {
                try
                {
                    CompilerProcess = new Process();
                    CompilerProcess.StartInfo.ArgumentList.Add(xmlfile);
                    CompilerProcess.StartInfo.ArgumentList.Add(filename);
                    CompilerProcess.StartInfo.FileName = executable;
                    CompilerProcess.StartInfo.UseShellExecute = false;
                    // Both streams are redirected and then read asynchronously by
                    // BeginOutputReadLine and BeginErrorReadLine, so each line reaches the
                    // handlers below.
                    CompilerProcess.StartInfo.RedirectStandardOutput = true;
                    CompilerProcess.StartInfo.RedirectStandardError = true;
                    CompilerProcess.StartInfo.CreateNoWindow = true;
                    CompilerProcess.Exited += new EventHandler(CompilerProcess_Exited);

                    CompilerProcess.ErrorDataReceived += new DataReceivedEventHandler(delegate(object sender, DataReceivedEventArgs dataArgs)
                    {
                        ExceptionLogger.PerformActionAndLogExceptions(new Action<string>(STDErrReceived), dataArgs.Data);
                    });

                    CompilerProcess.OutputDataReceived += new DataReceivedEventHandler(delegate(object sender, DataReceivedEventArgs dataArgs)
                    {
                        ExceptionLogger.PerformActionAndLogExceptions(new Action<string>(STDOutReceived), dataArgs.Data);
                    });

                    // Without this flag Process does not raise Exited, and completion would never
                    // be reported.
                    CompilerProcess.EnableRaisingEvents = true;

                    CompilerProcess.Start();
                    CompilerProcess.BeginOutputReadLine();
                    CompilerProcess.BeginErrorReadLine();
                    // WaitForExit keeps this thread alive until the compiler ends, and Close then
                    // releases the process resources.
                    CompilerProcess.WaitForExit();
                    CompilerProcess.Close();
                }
                catch(Exception ex)
                {
                    // A failure to start, such as a missing compiler executable, is logged and
                    // reported as Error on the dispatcher thread, because Status is a dependency
                    // property that belongs to that thread.
                    ExceptionLogger.LogException(ex);
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                    {
                        Status = CompileStatus.Error;
                        if (OnCompileComplete != null)
                        {
                            OnCompileComplete(this, EventArgs.Empty);
                        }
                    }));
                }
            }));
            ts.IsBackground = true;
            ts.Start();
            // Status can only be set on the thread that owns this object, and the Exited and error
            // updates are queued to that same thread, so they run after this line sets Compiling.
            Status = CompileStatus.Compiling;
        }

        void CompilerProcess_Exited(object sender, EventArgs e)
        {
            bool error = false;
            Process p = sender as Process;
            if (p != null && !IsCanceling)
            {
                // Reading ExitCode throws once the Process object is no longer tied to a process;
                // the exception is swallowed and error stays false, so the task is then reported
                // as Complete.
                try
                {
                    error = (p.ExitCode != 0);
                }
                catch
                {
                }
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                // A cancel always ends in Waiting with Progress 0; otherwise a nonzero exit code
                // gives Error, and any other case gives Complete unless Status was already Error.
                if (error)
                {
                    Status = CompileStatus.Error;
                }
                if (IsCanceling)
                {
                    Status = CompileStatus.Waiting;
                    Progress = 0;
                }
                else if (Status != CompileStatus.Error)
                    Status = CompileStatus.Complete;
                if (OnCompileComplete != null)
                {
                    OnCompileComplete(this, EventArgs.Empty);
                }
            }));
        }

        /// <summary>
        /// This function cancels an active conversion process. It also terminates any
        /// outcalls to the child process and cleans up as best as possible.
        /// </summary>
        public void CancelConversion()
        {
            if (Status == CompileStatus.Compiling && CompilerProcess !=null)
            {
                IsCanceling = true;
                // Kill ends the compiler, and Exited then reports the cancel; the compile thread
                // frees the process handle once the process has exited.
                CompilerProcess.Kill();
            }
            else if (Status == CompileStatus.Compiling)
            {
                // The compile thread has not created the process yet, so only the flag is set and
                // nothing is killed.
                IsCanceling = true;
            }
        }
    }
}
