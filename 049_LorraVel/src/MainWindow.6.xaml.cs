using System;
using System.Collections.Generic;
using System.Threading;
using Components.UI.RemoteCapture;
using Framework.UI;
using Application.TORRALIX.Common;


namespace LorraVel
{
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
                // Nothing is launched when no exit program is configured; any failure to start the
                // thread is swallowed so exit continues.
                if (m_ProcessToLaunchOnExit != null)
                {
                    Thread t = new Thread(RunProcess);
                    // A foreground thread keeps the runtime from ending until RunProcess returns,
                    // so the delayed launch is not cut short by the application exiting.
                    t.IsBackground = false;
                    t.Name = "NC1Window Exit Thread";
                    t.Start();
                }
            }
            catch { }
        }
        void RunProcess()
        {
            // Waits 2.5 seconds before launching; this thread is foreground, so the process stays
            // alive for the wait and the launch even after the window has closed.
            Thread.Sleep(2500);

            Framework.UI.NativeProcess.PROCESS_INFORMATION procInfo = new NativeProcess.PROCESS_INFORMATION();
            NativeProcess.STARTUPINFOEX startInfo = new NativeProcess.STARTUPINFOEX();

            // The first attempt passes a creation flag; if it fails, the launch is retried once
            // with no creation flags.
            if (!Framework.UI.NativeProcess.CreateProcess(m_ProcessToLaunchOnExit, m_ExitProcessArgs, IntPtr.Zero, IntPtr.Zero, false, (uint)0x1000000, IntPtr.Zero, null, ref startInfo, ref procInfo))
                Framework.UI.NativeProcess.CreateProcess(m_ProcessToLaunchOnExit, m_ExitProcessArgs, IntPtr.Zero, IntPtr.Zero, false, 0, IntPtr.Zero, null, ref startInfo, ref procInfo);
        }
    }
}
namespace Application.TORRALIX.Bridge.Common.Data
{
    public enum NDIOutputType
    {
        /// <summary>
        /// NDI | HX
        /// </summary>
        [Application.TORRALIX.Common.Attributes.DisplayName("NDI | HX")]
        NDI_HX = 0,

        /// <summary>
        /// NDI High Bandwidth
        /// </summary>
        [Application.TORRALIX.Common.Attributes.DisplayName("NDI High Bandwidth")]
        NDI_HIGH_BANDWIDTH = 1,

        /// <summary>
        /// Do Not Transcode
        /// </summary>
        [Application.TORRALIX.Common.Attributes.DisplayName("Do Not Transcode")]
        NONE = 2
    }
    public enum EncoderType
    {
        /// <summary>
        /// H.264
        /// </summary>
        [Application.TORRALIX.Common.Attributes.DisplayName("H.264")]
        H264 = 0,

        /// <summary>
        /// HEVC
        /// </summary>
        [Application.TORRALIX.Common.Attributes.DisplayName("HEVC")]
        HEVC = 1,

        /// <summary>
        /// HEVC (10-bit)
        /// </summary>
        [Application.TORRALIX.Common.Attributes.DisplayName("HEVC (10-bit)")]
        HEVC10 = 2,
    }
    [Flags]
    enum ProxyHXError
    {
        /// <summary>
        /// Each value is a single bit (1 through 512), so several errors can be combined into one
        /// value.
        /// </summary>
        INIT = 1 << 0,
        WINDOWS_10_REQUIRED = 1 << 1,
        NO_GPU = 1 << 2,
        NO_HEVC_ENC = 1 << 3,
        NO_H264_ENC = 1 << 4,
        NO_HEVC_DEC = 1 << 5,
        NO_H264_DEC = 1 << 6,
        INVALID_PARAM = 1 << 7,
        NO_HEVC10_ENC = 1 << 8,
        NO_HEVC10_DEC = 1 << 9,
        /// <summary>
        /// Int32.MaxValue (0x7FFFFFFF) sets every bit below 31, so it overlaps all other flags:
        /// UNKNOWN_ERROR.HasFlag(NO_GPU) is true.
        /// </summary>
        UNKNOWN_ERROR = Int32.MaxValue
    };

    public enum RuntimeMode
    {
        None,

        Host,

        Join,

        Local
    }
    /// <summary>
    /// String Constants
    /// </summary>
    public static class BridgeKeyConstants
    {
        /// <summary>
        /// Const strings are copied into each referencing assembly at compile time, so changing a
        /// value needs those assemblies rebuilt.
        /// </summary>
        public const string IS_RUNNING = "is_running";
        public const string RUNTIME_MODE = "runtime_mode";
    }

    public interface IBridgeData : IDataDefinition
    {
        public string BridgeName { get; set; }

        public string GroupNames { get; set; }

        public string SendGroupNames { get; set; }

        public bool UseAccessManagerGroups { get; set; }
    }

    public interface IConnectionData : IDataDefinition, IBridgeData
    {
        public ushort Port { get; set; }

        public uint BufferLength { get; set; }

        /// <summary>
        /// String representation of ip address [XXX.XXX.XXX.XXX]
        /// </summary>
        public string IPAddressString { get; set; }

        /// <summary>
        /// A class implementing both this and IHostData gets one EncryptionKey serving both
        /// interfaces unless one is implemented explicitly.
        /// </summary>
        public string EncryptionKey { get; set; }
    }

    public interface IHXEncoderSettingsData : IDataDefinition
    {
        public uint Quality { get; set; }

        public string SelectedGPU { get; set; }

        public NDIOutputType Output { get; set; }

        public EncoderType Encoder { get; set; }

        public bool NDI4CompatibilityMode { get; set; }
    }

    public interface IHostData : IDataDefinition
    {
        public string EncryptionKey { get; set; }

        public bool VerifyIPSettings { get; set; }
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
namespace Application.TORRALIX.Common
{
    public interface IAutoInitSingletonService : ISingletonService
    {
        public void Init();
    }

    public interface ICompositDisposable : IDisposable
    {
        public System.Reactive.Disposables.CompositeDisposable Disposables { get; }
    }

    public interface IValueExtractor
    {
        public Func<string, string> ExtractionFunction(string key);
    }

    public enum ProcessState
    {
        /// <summary>
        /// Process has not yet been started
        /// </summary>
        Ready,

        /// <summary>
        /// Process is currently running/or up and functioning as designed
        /// </summary>
        Running,

        /// <summary>
        /// Process has been explicitly shutdown, or encountered an exceptional error
        /// outside the domain of a <see cref="Faulted"/> state
        /// </summary>
        Exited,

        /// <summary>
        /// Runs when an unexpected fault is thrown while the process is running
        /// </summary>
        Faulted,

        /// <summary>
        /// Terminating the process
        /// </summary>
        Terminating
    }

    /// <summary>
    /// Values are explicit and not contiguous (1, 9 and 10 are unused), so each identifier keeps
    /// its number regardless of declaration order.
    /// </summary>
    public enum OpenTelemetryAppOid : uint
    {
        Launcher = 0,
        BridgeDesktop = 2,
        BridgeService = 3,
        Router = 4,
        AccessManager = 5,
        DiscoveryServer = 6,
        TestPatterns = 7,
        Remote = 8,
        VirtualInput = 11
    }

    public enum OpenTelemetryEvent
    {
        /// <summary>
        /// Only DataOptIn and DataOptOut carry BypassDataCollectionCheck.
        /// </summary>
        [Application.TORRALIX.Common.Attributes.DisplayName("startup")]
        Startup,
        [Application.TORRALIX.Common.Attributes.BypassDataCollectionCheck]
        [Application.TORRALIX.Common.Attributes.DisplayName("data_opt_in")]
        DataOptIn,
        [Application.TORRALIX.Common.Attributes.BypassDataCollectionCheck]
        [Application.TORRALIX.Common.Attributes.DisplayName("data_opt_out")]
        DataOptOut
    }
}
namespace Application.TORRALIX.Common.ValueConverters
{
    public interface IValueConverter
    {
        public object Convert(object value);
    }
}
