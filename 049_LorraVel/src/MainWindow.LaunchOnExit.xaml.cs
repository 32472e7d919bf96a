/*
 * When a launch target is set, ExitProcess starts a foreground thread that waits 2.5 seconds and
 * then starts that program with the stored arguments. The file also declares a channel-name
 * record, two bridge key strings and a log type enum.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Components.UI.RemoteCapture;
using Framework.UI;
using Application.TORRALIX.Common;


namespace LorraVel
{
    /// <summary>
    /// Pairs one QuadlinkChannelName with a list of SDIChannelNames.
    /// </summary>
    public class card_channel_info
    {
        public string QuadlinkChannelName { get; set; }
        public List<string> SDIChannelNames { get; set; }
    }

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>


    public partial class MainWindow : RemoteCaptureWindow
    {
        enum FormatType
        {
            None,
            PAL,
            NTSC
        };


        void ExitProcess()
        {
            try
            {
                // With no target set, no thread is created, and exceptions from creating or
                // starting the thread are swallowed.
                if (m_ProcessToLaunchOnExit != null)
                {
                    Thread t = new Thread(RunProcess);
                    // A foreground thread keeps the runtime from ending the process before the
                    // delayed launch has run.
                    t.IsBackground = false;
                    t.Name = "NC1Window Exit Thread";
                    t.Start();
                }
            }
            catch { }
        }
        void RunProcess()
        {
            Thread.Sleep(2500);

            Framework.UI.NativeProcess.PROCESS_INFORMATION procInfo = new NativeProcess.PROCESS_INFORMATION();
            NativeProcess.STARTUPINFOEX startInfo = new NativeProcess.STARTUPINFOEX();

            // Tries first with creation flags 0x1000000. If that call returns false, it retries
            // once with no flags and ignores the second result.
            if (!Framework.UI.NativeProcess.CreateProcess(m_ProcessToLaunchOnExit, m_ExitProcessArgs, IntPtr.Zero, IntPtr.Zero, false, (uint)0x1000000, IntPtr.Zero, null, ref startInfo, ref procInfo))
                Framework.UI.NativeProcess.CreateProcess(m_ProcessToLaunchOnExit, m_ExitProcessArgs, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, null, ref startInfo, ref procInfo);
        }
    }
}
namespace Application.TORRALIX.Bridge.Common.Data
{
    /// <summary>
    /// String Constants
    /// </summary>
    public static class BridgeKeyConstants
    {
        public const string IS_RUNNING = "is_running";
        public const string RUNTIME_MODE = "runtime_mode";
    }
}
namespace Application.TORRALIX.Bridge.Common.Logging
{
    public enum LogType
    {
        None,
        General,
        TimeSeries
    }
}
