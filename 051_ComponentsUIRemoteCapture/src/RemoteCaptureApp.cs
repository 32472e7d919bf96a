/*
 * Abstract WPF application base for a remote capture UI. It holds the input, output and channel
 * counts, controller lists, file name and folder lists, and a set of static settings objects, and
 * exposes them through read-only properties. Each feature switch property reads the product
 * settings store on every access and is true only when the stored text equals "true". Protected
 * startup helpers ensure a registry key exists, detect a second running instance through a named
 * event, and run EULA dialogs and a driver check that set a static abort flag instead of stopping.
 * Further helpers create response servers and playback controllers only when absent, and load
 * launcher-named configuration files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

using Microsoft.Win32;

using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;

using Components.UI.Ext;
using Components.UI.Config;
using Components.UI.VideoControls;

using Processing.Ndi;

using Framework.UI.Admin;
using Framework.UI.Video;
using Framework.UI.Video.AudioMixer;
using Framework.UI.Video.Switcher.DisplaySettings;
using Framework.UI.Video.Switcher.InputPriority;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// Derived classes fill the counts, lists and static settings; most properties below only
    /// return those fields, so they read null or zero until a derived class assigns them.
    /// </summary>
    public abstract class RemoteCaptureApp : Application, IExtApp
    {
        /// <summary>
        /// Command input server name passed to Launcher.ReadParameters in InitConfigFiles together
        /// with the startup parameters.
        /// </summary>
        protected string svr_name_input_command = string.Empty;

        protected int m_no_inputs;
        protected int m_no_outputs;
        /// <summary>
        /// The switcher input count starts at zero, so NumSwitcherInputs reports 0 unless a derived
        /// class sets it.
        /// </summary>
        protected int m_no_switcher_inputs = 0;

        // Channel Control
        protected int m_no_channels;

        protected int m_no_overlay_inputs;

        /// <summary>
        /// Stays 0 unless InitConfigFiles parses a non-empty NetInputOffsetStr from the launcher
        /// parameters.
        /// </summary>
        protected int m_no_NetInputOffsetIndex = 0;

        /// <summary>
        /// Stays 0 unless InitConfigFiles parses a non-empty NetInMediaOffsetStr.
        /// </summary>
        protected int m_no_NetInputMediaOffsetIndex = 0;

        /// <summary>
        /// Static, so the startup parameter text is shared by every instance; InitConfigFiles hands
        /// it to Launcher.ReadParameters.
        /// </summary>
        protected static string m_StartupParams = string.Empty;
        /// <summary>
        /// Set by HandleEULAsOnStartup even when a EULA was rejected, and returned by the
        /// ProductType property.
        /// </summary>
        protected static ProductType m_ProductType = ProductType.ProductType_Unknown;
        /// <summary>
        /// Raised by HandleEULAsOnStartup when a EULA is rejected or the driver check fails;
        /// nothing in this class clears it or acts on it.
        /// </summary>
        protected static bool ms_AbortingStartup = false;

        protected IsoProductType m_IsoProductType = IsoProductType.Unknown;

        protected RemoteCaptureWindow m_ParentWindow = null;
        protected Controllers m_Controllers = null;
        protected TimecodeController m_timecodeController = null;
        protected HardwareOutputResponseServer m_HWOutResponseServer = null;
        protected Components.UI.WebBrowser.HtmlHostResponseServer m_HtmlHostResponseServer = null;
        /// <summary>
        /// Created empty at construction, so InputPreviewWindows is never null unless a derived
        /// class replaces it.
        /// </summary>
        protected List<PreviewWindow> m_InputPreviewWindows = new List<PreviewWindow>();
        protected Window m_window = null;
        protected ExternalInputSourceController m_ExternalInputAudioTimecodeController = null;

        protected TeeConfig m_TeeConfig = null;

        /* Settings */

        protected static ProductConfig m_ProductConfig = null;
        /// <summary>
        /// The settings objects from here on are static, so all instances in the process share one
        /// copy of each.
        /// </summary>
        protected static Framework.UI.Video.Launcher.Configuration m_LauncherConfiguration = null;
        protected static DisplaySettings m_SwitcherDisplaySettings = null;
        protected static Framework.UI.Video.Network.Output.Configuration m_NetworkOutputConfiguration = null;
        protected static Framework.UI.Video.Network.Output.Record m_RecordConfiguration = null;
        protected static VuMeters m_VUMeterSettings = null;
        protected static Framework.UI.Video.AudioControl.Configuration m_AudioControlConfiguration = null;
        protected static Framework.UI.Video.CombineVideo.Configuration m_CombineVideoConfiguration = null;
        protected static Framework.UI.Video.AlphaCompose.Configuration m_AlphaComposeConfiguration = null;
        protected static Framework.UI.Video.CombInputSettings m_SwitcherInputSettings = null;
        protected static Framework.UI.Video.AutoColor.Configuration m_AutoColorSettings = null;
        protected static InputPriority m_SwitcherInputPriority = null;
        protected static Framework.UI.Video.Network.SnapshotSettings m_NetworkSnapshotSettings = null;

        protected static Framework.UI.Video.Playback.Configuration m_PlaybackSettings = null;
        /// <summary>
        /// Instance list created at construction; InitPlaybackControllers also recreates it if a
        /// derived class set it to null.
        /// </summary>
        protected List<PlaybackController> m_PlaybackControllerList = new List<PlaybackController>();

        protected static Framework.UI.Video.External.InputSettings m_ExtInputSettings = null;
        protected static Framework.UI.Video.External.OutputSettings m_ExtOutputSettings = null;

        protected static Framework.UI.Video.Network.Input.Record m_NetworkInputRecordFeedback = null;

        /// <summary>
        /// The external source controller lists have no initializer here;
        /// OnHtmlHostResponseReceived reads the video input list, so it needs to be assigned before
        /// HTML host responses arrive.
        /// </summary>
        protected List<ExternalInputSourceController> m_ExtInputVideoSourceControllerList;
        protected List<ExternalInputSourceController> m_ExtInputAudioSourceControllerList;
        protected List<ExternalOutputSourceController> m_ExtOutputVideoSourceControllerList;
        protected List<ExternalOutputSourceController> m_ExtOutputAudioSourceControllerList;

        protected List<OverlayConfigViewModel> m_OverlayConfigViewModels;

        protected List<NDIRecorder> m_NDIRecorderList;
        protected List<AlphaMatteSourceInput> m_AlphaMatteSourceInputList;

        protected const int NUM_ALPHA_SOURCES = 4;

        protected ExternalOutputPhoneController m_ExternalOutputPhoneController = null;

        /// <summary>
        /// Connection name constants for the input server; the first still holds a %s placeholder
        /// in its text.
        /// </summary>
        protected const string m_ConnectionInServer = ("UI|hd_input|%s:response");
        protected const string m_ConnectionOutSever = ("hd_input:command");

        protected LorraVelProductType m_LorraVelProductType;

        /// <summary>
        /// Virtual so derived classes can count more than the plain inputs; the base result equals
        /// NumInputs.
        /// </summary>
        public virtual int GetNumTotalIOChannels() { return NumInputs; }

        public int NumInputs { get { return m_no_inputs; } }
        public int NumOutputs { get { return m_no_outputs; } }

        public int NumSwitcherInputs { get { return m_no_switcher_inputs; } }


        public int NumOverlayInputs { get { return m_no_overlay_inputs; } }

        // Channel Control
        public int NumChannels { get { return m_no_channels; } }

        /// <summary>
        /// Index offset for network inputs, taken from the launcher parameters in InitConfigFiles;
        /// 0 when none was given.
        /// </summary>
        public int NumNetInOffsetIndex
        { get { return m_no_NetInputOffsetIndex; } }

        public int NumNetInputMediaOffsetIndex
        { get { return m_no_NetInputMediaOffsetIndex; } }


        public Window Window { get { return m_window; } }

        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE that CheckForKey opens or creates, so it must be
        /// set before that call.
        /// </summary>
        public string RegistrationKey { get; set; }

        /// <summary>
        /// Returns the static product type, so every instance reports the value from the last
        /// HandleEULAsOnStartup call.
        /// </summary>
        public FrameWork.Versions.Base.CLR.ProductType ProductType { get { return m_ProductType; } }

        public IsoProductType IsoProductType { get { return m_IsoProductType; } }

     
        public LorraVelProductType LorraVelProductType { get { return m_LorraVelProductType; } }

        public Framework.UI.Video.Launcher.Configuration LauncherConfiguration { get { return m_LauncherConfiguration; } }

        public DisplaySettings SwitcherDisplaySettings { get { return m_SwitcherDisplaySettings; } }

        public Framework.UI.Video.Network.Output.Configuration NetworkOutputConfiguration { get { return m_NetworkOutputConfiguration; } }
        public Framework.UI.Video.Network.Output.Record RecordConfiguration { get { return m_RecordConfiguration; } }

        public VuMeters VuMeterSettings { get { return m_VUMeterSettings; } }
        public Framework.UI.Video.AudioControl.Configuration AudioControlConfiguration { get { return m_AudioControlConfiguration; } }

        public Framework.UI.Video.CombineVideo.Configuration CombineVideoConfiguration { get { return m_CombineVideoConfiguration; } }

        public Framework.UI.Video.CombInputSettings SwitcherInputSettings { get { return m_SwitcherInputSettings; } }

        public Framework.UI.Video.AutoColor.Configuration AutoColorSettings { get { return m_AutoColorSettings; } }

        public InputPriority SwitcherInputPriority { get { return m_SwitcherInputPriority; } }

        public Framework.UI.Video.Network.SnapshotSettings NetworkSnapshotSettings { get { return m_NetworkSnapshotSettings; } }

        public Framework.UI.Video.Playback.Configuration PlaybackSettings { get { return m_PlaybackSettings; } }

        public Framework.UI.Video.External.InputSettings ExtInputSettings { get { return m_ExtInputSettings; } }
        public Framework.UI.Video.External.OutputSettings ExtOutputSettings { get { return m_ExtOutputSettings; } }

        public Framework.UI.Video.Network.Input.Record NetworkInputRecordFeedback { get { return m_NetworkInputRecordFeedback; } }

        public Controllers Controllers { get { return m_Controllers; } }

        public TeeConfig TeeConfig { get { return m_TeeConfig; } }

        /// <summary>
        /// Getter-only auto-property, so it can be assigned only in a constructor or initializer.
        /// </summary>
        public TeeSoundConfig TeeSoundConfig { get; }

        public List<OverlayConfigViewModel> OverlayConfigViewModels { get { return m_OverlayConfigViewModels; } }

        public List<NDIRecorder> NDIRecorderList { get { return m_NDIRecorderList; } }

        public ExternalInputSourceController ExternalInputAudioTimecodeController
        { get { return m_ExternalInputAudioTimecodeController; } }

        public List<PlaybackController> PlaybackControllerList { get { return m_PlaybackControllerList; } }

        public List<ExternalInputSourceController> ExtInputVideoSourceControllerList
        { get { return m_ExtInputVideoSourceControllerList; } }

        public List<ExternalInputSourceController> ExtInputAudioSourceControllerList
        { get { return m_ExtInputAudioSourceControllerList; } }

        public List<ExternalOutputSourceController> ExtOutputVideoSourceControllerList
        { get { return m_ExtOutputVideoSourceControllerList; } }

        public List<ExternalOutputSourceController> ExtOutputAudioSourceControllerList
        { get { return m_ExtOutputAudioSourceControllerList; } }

        public List<AlphaMatteSourceInput> AlphaMatteSourceInputList
        { get { return m_AlphaMatteSourceInputList; } }

        /// <summary>
        /// Win32 error code ERROR_ALREADY_EXISTS, which CreateEvent leaves as the last error when a
        /// named event of that name already exists.
        /// </summary>
        protected const int ERROR_ALREADY_EXISTS = 183;

        /// <summary>
        /// SetLastError lets CheckSingletonProcess read the Win32 error through
        /// Marshal.GetLastWin32Error right after the call.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        protected static extern IntPtr CreateEvent(
            IntPtr lpSecurityAttributes, bool isManualReset,
            bool initialState, string name);

        /// <summary>
        /// Grab and record folder and file name lists, exposed through the properties below; no
        /// initializer, so they are null until assigned.
        /// </summary>
        protected List<string> m_GrabPathList;
        protected List<string> m_RecordPathList;
        protected List<string> m_GrabFileNameList;
        protected List<string> m_RecordFileNameList;

        public List<string> GrabFolderList { get { return m_GrabPathList; } }
        public List<string> RecordFolderList { get { return m_RecordPathList; } }
        public List<string> GrabFileNameList { get { return m_GrabFileNameList; } }
        public List<string> RecordFileNameList { get { return m_RecordFileNameList; } }

        public List<PreviewWindow> InputPreviewWindows { get { return m_InputPreviewWindows; } }
        public TimecodeController TimecodeController { get { return m_timecodeController; } }
        public HardwareOutputResponseServer HardwareOutputResponseServer { get { return m_HWOutResponseServer; } }
        public ExternalOutputPhoneController ExternalOutputPhoneController{ get { return m_ExternalOutputPhoneController; } }

        /*
         *****************************************************************************************
         *****************************************************************************************
         ***************************** LAUNCHER PROPERTIES ***************************************
         *****************************************************************************************
         *****************************************************************************************
         */

        public string ProductName { get { return FrameWork.Versions.CLR.Access.Setting("/product/name"); } }
        /// <summary>
        /// Launcher properties read the settings store on every access, so a changed setting shows
        /// up without restarting this object.
        /// </summary>
        public string Branding { get { return FrameWork.Versions.CLR.Access.Setting("/product/brand"); } }
        public string VerboseName { get { return FrameWork.Versions.CLR.Access.Setting("/product/verbose_name"); } }
        public string NDIVersion { get { return NDIMeta.GetNDIVersion(); } }
        public string PaletteName { get { return FrameWork.Versions.CLR.Access.Setting("/user_interface/palette"); } }
        /// <summary>
        /// string.Compare here is case-sensitive and culture-aware: "true" gives 0 and the flag is
        /// true, while "True", "1" or an empty setting give a nonzero result and false. A null
        /// setting sorts before "true", so it gives false too.
        /// </summary>
        public bool SupportIsoRecording { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_iso_recording"), "true")); } }
        public bool SupportStreaming { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_streaming"), "true")); } }
        public bool SupportsMediaPlayback { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_media_playback"), "true")); } }
        public bool SupportsIsoTalkback { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_iso_talkback"), "true")); } }
        public bool SupportsShortcuts { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_shortcuts"), "true")); } }
        public bool EnableSmartDriveMonitor { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_smart_drive_monitor"), "true")); } }
        public bool EnableAllLocalNDIOutputs { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_all_local_ndi_outputs"), "true")); } }
        public bool UsingNDIRecorder { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/using_ndi_recorder"), "true")); } }
        public bool EnableIpCameraSources { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_ip_camera_sources"), "true")); } }
        public bool SupportsHWTallyOut { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_hardware_tally_out"), "true")); } }

        public bool SupportsSmpte2110 { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_smpte_2110"), "true")); } }

        public bool UsingMatroxCaptureKeyFill { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/using_matrox_capture_key_fill"), "true")); } }
        public bool HasMatroxLE4Card { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/has_matrox_le4_card"), "true")); } }
        public bool HasMatroxLE5Card { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/has_matrox_le5_card"), "true")); } }
        public bool HasDeltacastCard { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/has_deltacast_card"), "true")); } }
        /// <summary>
        /// True when any one of the three card flags reads "true"; each flag is read from settings
        /// separately.
        /// </summary>
        public bool HasDeltacastOrMatroxCard { get { return (HasDeltacastCard || HasMatroxLE4Card || HasMatroxLE5Card); } }
        public bool HasDeltacast12GCard { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/has_deltacast_12g_card"), "true")); } }
        public bool SupportsAudioRouting { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_audio_routing"), "true")); } }
        public bool SupportsFlowics { get { return 0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_flowics"), "true"); } }
        public bool SupportsFlowicsAsOverlay { get { return 0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_flowics_as_overlay"), "true"); } }
        public Framework.UI.Video.AlphaCompose.Configuration AlphaComposeConfiguration { get { return m_AlphaComposeConfiguration; } }
        public string FlowicsDefaultUrl { get { return FrameWork.Versions.CLR.Access.Setting("/features/flowics_default_url"); } }
        public bool FlowicsHasMaxResolution { get { return 0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/flowics_has_max_resolution"), "true"); } }
        /// <summary>
        /// Iterator property, so the two settings are read again on every enumeration, not when the
        /// property is fetched.
        /// </summary>
        public IEnumerable<ComboAction> SupportedComboActions
        {
            get
            {
                // Same key as SupportsMediaPlayback; when both flags are on, PLAYBACK is yielded
                // before MEDIA.
                if (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_media_playback"), "true"))
                    yield return ComboAction.PLAYBACK;

                // Same key as EnableIpCameraSources; with neither flag on the sequence is empty.
                if (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_ip_camera_sources"), "true"))
                    yield return ComboAction.MEDIA;
            }
        }

        public bool SupportsHtmlSources { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_html_sources"), "true")); } }
        public bool SupportsKeyFill { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_key_fill"), "true")); } }
        public bool SupportsGrab { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_grab"), "true")); } }
        public bool SupportsColorBalance { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_color_balance"), "true")); } }

        public bool HasPgmReturn { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/has_program_return"), "true")); } }
        /// <summary>
        /// Needs both the program return flag and more than four inputs: 5 inputs gives true,
        /// exactly 4 gives false.
        /// </summary>
        public bool HasPgmReturnAndMoreThanFourInputs { get { return HasPgmReturn && NumInputs > 4; } }
        /// <summary>
        /// Same rule with eight: 9 inputs gives true, 8 gives false.
        /// </summary>
        public bool HasPgmReturnAndMoreThanEightInputs { get { return HasPgmReturn && NumInputs > 8; } }
        public bool SupportsExternalSources { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_ext_sources"), "true")); } }
        public bool SupportSecondaryMonitor { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_secondary_monitor"), "true")); } }

        public bool SupportsFullFramePreview { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_full_frame_preview"), "true")); } }

        public bool SupportsVideoLatency { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_video_latency"), "true")); } }
        public bool SupportsAudioLatency { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supports_audio_latency"), "true")); } }
        public bool ShowVUOverlayOnly { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/show_vu_overlay_only"), "true")); } }

        public bool ShowEulaRegistration { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/show_eula_registration"), "true")); } }

        public bool IsProVersion { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/isProVersion"), "true")); } }

        public bool WantsVideoPIP { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/wantsVideoPIP"), "true")); } }

        public bool HasCheckerboardOverlay { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/has_checkerboard_overlay"), "true")); } }

        public bool EnableKvmSupport { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_kvm_support"), "true")); } }

        /// <summary>
        /// Unlike the other flags, this reads the /output_hw section;
        /// InitHardwareOutputResponseServer creates its server only when it is true.
        /// </summary>
        public bool SupportsExtGenlock { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/output_hw/genlock"), "true")); } }

        public string IntegratedBridgePreferredGpu { get { return FrameWork.Versions.CLR.Access.Setting("/features/integrated_bridge_preferred_gpu"); } }

        public bool EnableIntegratedBridgeJoin { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_integrated_bridge_join"), "true")); } }
        public bool EnableIntegratedBridgeHost { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_integrated_bridge_host"), "true")); } }
        public bool EnableIntegratedBridgeLocal { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_integrated_bridge_local"), "true")); } }
        /// <summary>
        /// True when any of the join, host or local bridge flags is set.
        /// </summary>
        public bool EnableIntegratedBridge { get { return EnableIntegratedBridgeJoin || EnableIntegratedBridgeHost || EnableIntegratedBridgeLocal; } }

        public bool EnableAppDesktop { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_app_desktop"), "true")); } }
        public bool AppDesktopUseNDITools { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/app_desktop_use_ndi_tools"), "true")); } }
        public bool EnableAppReturn { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_app_return"), "true")); } }
        public bool EnableDefaultSessionMessage { get { return (0 == string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_default_session_message"), "true")); } }

        /// <summary>
        /// Joins the version setting and the build number with a hyphen, for example "5.2" and
        /// build 1234 give "5.2-1234".
        /// </summary>
        public string VersionID { get { return (FrameWork.Versions.CLR.Access.Setting("/product/version_id") + "-" + Framework.UI.Admin.BuildNumber.GetBuildNumber()); } }

        /// <summary>
        /// Uses &gt;= 4, unlike the HasPgmReturn checks, so exactly four inputs counts.
        /// </summary>
        public bool HasFourInputs { get { return (m_no_inputs >= 4); } }

        /********************** INIT FUNCTIONS *************************/

        protected void CheckForKey()
        {
            // Every exception in this block is caught and ignored, so a failed open or create, for
            // instance from missing rights or an unset RegistrationKey, leaves no key and reports
            // nothing.
            try
            {
                // create empty key if there is none
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistrationKey))
                {
                    // Only creates the key when it does not exist yet; an existing key and its
                    // values are left unchanged.
                    if (key == null)
                    {
                        // The new key is created with read-write access on the whole subtree and
                        // the security object from ZennoNiaRegistrySecurity, then disposed at once
                        // by the empty using block; only its existence matters.
                        using (RegistryKey new_key =
                        Microsoft.Win32.Registry.LocalMachine.CreateSubKey(
                        RegistrationKey,
                        RegistryKeyPermissionCheck.ReadWriteSubTree,
                        ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity()))
                        {
                        }

                    }
                }
            }

            catch
            {

            }


        }

        /// <summary>
        /// Returns false when another process already created a named event with the same name,
        /// true otherwise.
        /// </summary>
        protected bool CheckSingletonProcess()
        {

            // The event name is the entry assembly's file name without extension, so launches of
            // the same executable name share one event, for example "Capture.exe" uses "Capture".
            string name = Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetEntryAssembly().Location);
            // The returned handle is neither stored nor closed, so the named event stays alive for
            // the lifetime of this process and later launches find it.
            CreateEvent(IntPtr.Zero, true, false, name);
            // Any other CreateEvent failure leaves a different last error, so that case falls
            // through to true.
            if (Marshal.GetLastWin32Error() == ERROR_ALREADY_EXISTS)
            {
                return false;
            }

            return true;

        }

        /// <summary>
        /// Static, so it can run before an application instance exists. It shows each needed EULA
        /// dialog and runs a driver check, and it reports failure only by setting
        /// ms_AbortingStartup.
        /// </summary>
        protected static void HandleEULAsOnStartup(FrameWork.Versions.Base.CLR.ProductCategory pCategory, FrameWork.Versions.Base.CLR.ProductType pType, bool skipGenericEULA = false)
        {
            // Product configuration is fetched only once per process; later calls keep the first
            // configuration even when pType differs.
            if (m_ProductConfig == null)
                m_ProductConfig = Framework.UI.Admin.ProductConfigRetriever.GetProductConfig(pType);

            // licenseFound is fixed to true, so the EULA block below always runs.
            bool licenseFound = true;

            if (licenseFound)
            {
                List<EulaType> eulaNeededList = new List<EulaType>();

                if (!skipGenericEULA)
                {
                    // With skipGenericEULA false, these six product types get the eTypeMatrox
                    // agreement first and all other types get eTypeGeneric.
                    if (
                        pType == FrameWork.Versions.Base.CLR.ProductType.ProductType_IsoFX ||
                        pType == FrameWork.Versions.Base.CLR.ProductType.ProductType_IsoFX4 ||
                        pType == FrameWork.Versions.Base.CLR.ProductType.ProductType_XtMulti ||
                        pType == FrameWork.Versions.Base.CLR.ProductType.ProductType_MVP_HD ||
                        pType == FrameWork.Versions.Base.CLR.ProductType.ProductType_MVP3_HD ||
                        pType == FrameWork.Versions.Base.CLR.ProductType.ProductType_LorraVel
                        )
                    {
                        eulaNeededList.Add(EulaType.eTypeMatrox);
                    }
                    else
                    {
                        eulaNeededList.Add(EulaType.eTypeGeneric);
                    }
                }

                //  Different types of eula's can be added here e.g. NDI
                if (pType == ProductType.ProductType_XtMulti)
                {
                    // XtMulti without skip gives the list [eTypeMatrox, eTypeNDIVersion4_5]; with
                    // skip it gives only [eTypeNDIVersion4_5].
                    eulaNeededList.Add(EulaType.eTypeNDIVersion4_5);
                }

                // LorraVel likewise gets eTypeMatrox followed by eTypeViz.
                if (pType == ProductType.ProductType_LorraVel)
                {
                    eulaNeededList.Add(EulaType.eTypeViz);
                }

                // Once one dialog is rejected, the later EULAs in the list are not shown at all.
                bool eulaRejected = false;

                foreach (EulaType eType in eulaNeededList)
                {

                    EULA dlg = new EULA(eType);

                    // Only EULAs not yet accepted are shown, so on later starts already accepted
                    // agreements are skipped.
                    if (!dlg.IsEULAAccepted() && !eulaRejected)
                    {
                        dlg.SetMaskEnabled(false);
                        // ShowDialog returns a nullable bool; only an explicit false counts as
                        // rejection, so a null result does not set eulaRejected.
                        if (dlg.ShowDialog() == false)
                        {
                            eulaRejected = true;
                        }
                    }
                }

                if (eulaRejected)
                {
                    // Rejection only sets the flag; execution continues, records the product type
                    // and may still run the driver check.
                    ms_AbortingStartup = true;
                }
            }

            // Recorded whether or not a EULA was rejected.
            m_ProductType = pType;

            // The Iso product type returns here and skips the video driver check.
            if (pType == ProductType.ProductType_Iso)
            {
                return;
            }

            // The four numbers are passed to VideoDriverCheck exactly as given.
            VideoDriverCheck videoCheck = new VideoDriverCheck(154835, 20171201, 145148, 20200621);

            // A failed driver check sets the abort flag as well; its two true arguments are passed
            // unchanged.
            if (!videoCheck.CheckDrivers(true, true))
            {
                ms_AbortingStartup = true;
                return;
            }
        }

        /// <summary>
        /// Shows a blocking message box on the calling thread, with the message first and the title
        /// second as MessageBox.Show expects.
        /// </summary>
        protected static void OpenMsgBox(string title, string message)
        {
            MessageBox.Show(message, title);
        }

        /// <summary>
        /// Creates the timecode controller only once; repeated calls keep the first instance.
        /// </summary>
        protected void InitTimecodeController()
        {
            if (m_timecodeController == null)
            {
                m_timecodeController = new TimecodeController(("UI|ds_input:response"));
            }
        }
        /// <summary>
        /// Creates the hardware output response server only when the genlock setting reads "true"
        /// and no server exists, so with genlock off the field stays null.
        /// </summary>
        protected void InitHardwareOutputResponseServer()
        {
            if (SupportsExtGenlock && (m_HWOutResponseServer == null))
            {
                m_HWOutResponseServer = new HardwareOutputResponseServer("UI|hw_output:response");
            }
        }

        /// <summary>
        /// Creates the HTML host response server only once and only when HTML sources are enabled;
        /// the ResponseReceived handler is attached at creation, so repeated calls do not subscribe
        /// it twice.
        /// </summary>
        protected void InitHtmlResponseServer(bool isTriggerShortcuts)
        {
            if (SupportsHtmlSources && (m_HtmlHostResponseServer == null))
            {
                m_HtmlHostResponseServer = new Components.UI.WebBrowser.HtmlHostResponseServer("UI|htmlhost:response", isTriggerShortcuts);
                m_HtmlHostResponseServer.ResponseReceived += OnHtmlHostResponseReceived;
            }
        }

        /// <summary>
        /// Runs on the server's background thread; Dispatcher.Invoke is synchronous, so that thread
        /// waits until the UI thread has applied the update.
        /// </summary>
        private void OnHtmlHostResponseReceived(object sender, Components.UI.WebBrowser.HtmlHostResponseServer.ResponseReceivedEventArgs args)
        {
            // This event is received from a background thread which updates the main UI so we need to dispatch it into the main ui thread
            Application.Current.Dispatcher?.Invoke(delegate
            {
                // Responses that arrive while the web browser is open are dropped, not queued.
                if (Components.UI.WebBrowser.Controller.IsWebBrowserOpen())
                    return;

                int hostId = args.HostId;
                // The host id is matched against each video input controller's SwitcherIn;
                // FirstOrDefault takes the first match, so with duplicate ids only the first
                // controller is updated.
                ExternalInputSourceController ctrl = m_ExtInputVideoSourceControllerList.FirstOrDefault(s => s.SwitcherIn == hostId);
                // A host id with no matching controller is ignored.
                if (ctrl == null)
                    return;

                ctrl.UpdateUrlData(args.Data);
            });
        }


        /// <summary>
        /// Builds one playback controller per input, indexed from 0; with 4 inputs it creates
        /// controllers 0 to 3, bound to Players[0] to Players[3].
        /// </summary>
        protected void InitPlaybackControllers()
        {
            if (m_PlaybackControllerList == null)
            {
                m_PlaybackControllerList = new List<PlaybackController>();
            }

            // The list is not cleared first, so each call appends m_no_inputs more controllers.
            // m_PlaybackSettings must be set and have at least m_no_inputs players, or the loop
            // throws.
            for (var i = 0; i < m_no_inputs; i++)
            {
                m_PlaybackControllerList.Add(new PlaybackController(i, m_PlaybackSettings.Players[i]));
            }
        }

        /// <summary>
        /// Loads the shortcut, extension and file-browser configuration files that the launcher
        /// names in the startup parameters, then reads the network input offsets. The shortcut bus
        /// serves the command input. Controllers must already be set.
        /// </summary>
        protected void InitConfigFiles()
        {
            // Parses the startup parameters and command name into the launcher object; every value
            // read below comes from this call.
            Controllers.Launcher.ReadParameters(m_StartupParams, svr_name_input_command);

            // Initialise Shortcuts and extensions here
            if (!string.IsNullOrEmpty(Controllers.Launcher.ShortcutFileName) &&
                !string.IsNullOrEmpty(Controllers.Launcher.ShortcutServerName))
            {
                // Shortcuts load only when both a file name and a server name were given; an empty
                // path from GetPathContaining means the file was not found and loading is skipped.
                string pathOfDir =
                    DirectoryProperties.GetPathContaining(Controllers.Launcher.ShortcutDirectoryType,
                    Controllers.Launcher.ShortcutFileName);

                if (string.IsNullOrEmpty(pathOfDir) == false)
                {
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().InitShortcuts(
                        Controllers.Launcher.ShortcutServerName,
                        Controllers.Launcher.ShortcutOutputCommand,
                        pathOfDir);
                }
            }

            // The extensions XML loads only when named in the parameters and its directory is
            // found.
            if (!string.IsNullOrEmpty(Controllers.Launcher.ExtensionsConfigFile))
            {
                string pathOfDir =
                  DirectoryProperties.GetPathContaining(Controllers.Launcher.ExtensionsConfigDirectoryType,
                  Controllers.Launcher.ExtensionsConfigFile);
                if (string.IsNullOrEmpty(pathOfDir) == false)
                {
                    ExtensionHandler.GetExtensionHandler().ParseExtensionsXML(pathOfDir);
                }
            }

            // The file-browser file is handed to a parser method named ParseExtensionsXML on the
            // file-browser handler.
            if (!string.IsNullOrEmpty(Controllers.Launcher.FileBrowserConfigFile))
            {
                string pathOfDir =
                  DirectoryProperties.GetPathContaining(Controllers.Launcher.FileBowserConfigDirectoryType,
                  Controllers.Launcher.FileBrowserConfigFile);

                if (string.IsNullOrEmpty(pathOfDir) == false)
                {
                    FileBrowserHandler.GetFileBrowserHandler().ParseExtensionsXML(pathOfDir);
                }
            }

            // Int32.Parse throws on non-numeric text; "3" sets the offset to 3, and an empty
            // string keeps the earlier value, which starts at 0.
            if (!string.IsNullOrEmpty(Controllers.Launcher.NetInputOffsetStr))
                m_no_NetInputOffsetIndex = Int32.Parse(Controllers.Launcher.NetInputOffsetStr);

            // Same parsing rule for the media offset: empty keeps the current value and
            // non-numeric text throws.
            if (!string.IsNullOrEmpty(Controllers.Launcher.NetInMediaOffsetStr))
                m_no_NetInputMediaOffsetIndex = Int32.Parse(Controllers.Launcher.NetInMediaOffsetStr);
        }

    }
}
