/*
 * Launches another program after the window exits and declares the two card-A position properties.
 * ExitAndLaunchExternalProgram starts a worker thread only when a launch target is set. That
 * thread waits, then starts the target with the stored arguments through a native CreateProcess
 * call. If the first call fails, it tries once more with different creation flags.
 */
namespace ZalroZa
{
    using Components.UI.Config;
    using Components.UI.Ext;
    using Framework.UI.Video;
    using Framework.UI.Video.External;
    using Application.ZalroZa.Properties;
    using ReactiveUI;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class MainWindow : Components.UI.RemoteCapture.RemoteCaptureWindow
    {
        /// <summary>
        /// Both card-A coordinates default to 0.0 and share the UpdateCardAPosition callback, so a
        /// change to either one runs it.
        /// </summary>
        public static readonly DependencyProperty VerticalPositionCardAProperty = DependencyProperty.Register(nameof(VerticalPositionCardA), typeof(double), typeof(MainWindow), new PropertyMetadata(0.0, UpdateCardAPosition));

        public static readonly DependencyProperty HorizontalPositionCardAProperty = DependencyProperty.Register(nameof(HorizontalPositionCardA), typeof(double), typeof(MainWindow), new PropertyMetadata(0.0, UpdateCardAPosition));

        /// <summary>
        /// Because this field is static, every MainWindow instance shares this one settings object.
        /// </summary>
        private static OutputSettings m_ExtOutputSettings = new OutputSettings("ext.output");

        /// <summary>
        /// Does nothing when m_ProcessToLaunchOnExit is null. Any exception from creating or
        /// starting the thread is discarded, so the caller never sees it.
        /// </summary>
        private void ExitAndLaunchExternalProgram()  
        {
            try
            {
                if (m_ProcessToLaunchOnExit != null)
                {

                    // IsBackground is false, so the runtime keeps the process alive until this
                    // thread has finished launching, even after the main thread ends.
                    System.Threading.Thread workerThread = new System.Threading.Thread(TerminateAndRelaunchProcess)
                    {
                        IsBackground = false,
                        Name = "NC1Window Exit Thread"
                    };
                    workerThread.Start();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Runs on the worker thread. It waits 2500 ms, then passes fresh zeroed startup and
        /// process-information structs by reference to CreateProcess.
        /// </summary>
        private void TerminateAndRelaunchProcess()
        {

            System.Threading.Thread.Sleep(2500);
            Framework.UI.NativeProcess.PROCESS_INFORMATION procInfo = new Framework.UI.NativeProcess.PROCESS_INFORMATION();
            Framework.UI.NativeProcess.STARTUPINFOEX original_startup_info = new Framework.UI.NativeProcess.STARTUPINFOEX();

            // The first attempt uses creation flags 0x01000000. The second call, with flags 0,
            // runs only if this one returns false.
            if (!Framework.UI.NativeProcess.CreateProcess(m_ProcessToLaunchOnExit, m_ExitProcessArgs,
                IntPtr.Zero, IntPtr.Zero, false, 0x01000000, IntPtr.Zero, null, ref original_startup_info, ref procInfo))
            {
                Framework.UI.NativeProcess.CreateProcess(m_ProcessToLaunchOnExit, m_ExitProcessArgs,
                IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, null, ref original_startup_info, ref procInfo);
            }
        }

        private enum FormatType
        {
            None,
            PAL,
            NTSC
        }
    }
}
