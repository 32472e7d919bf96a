/*
 * Base window for the remote capture application. It shares and unshares local recorder folders on
 * the network, and keeps per-switcher-input quality reference counts in a synchronised switcher
 * state object. It reads and writes the KVM mode and group in the registry, and manages one audio
 * routing bit mask per input: masks are loaded from and saved to session attributes and sent as
 * XML. It also detects a running NDI bridge instance through a named mutex and registers for
 * licensing once the window has loaded. ConfigureAudioRouting must run before any routing mask
 * property or command is used, because the per-input mask list is only created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.Json;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using FrameWork.Data;
using FrameWork.Display.CLR;
using FrameWork.Communication3.CLR;
using FrameWork.Communication4.CLR;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Commands;
using Framework.UI.Localization;
using Framework.UI.Video;
using Components.UI.Ext;
using Components.UI.Services;
using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.VideoControls; 
using Components.UI.FileBrowsers;
using FrameWork.Data.Switcher;
using FrameWork.Win32Utilities;
using Framework.Licensing;
using Framework.Licensing.Data;
using Framework.Licensing.TELDEVEL;
using Components.UI.WindowedControls;
using Google.ProtocolBuffers;
using System.IO.Pipes;
using Components.UI.Record;
using Microsoft.Win32;
using VizLicCntlr = Framework.UI.Admin.GalvavikLicCntlr;
  
namespace Components.UI.RemoteCapture
{
    public class RemoteCaptureWindow : 
        TeldeFenWindow, 
        IDisposable
    {
        #region Fields and Properties
      
        /// <summary>
        /// Returns the same list instance held in m_RecordPaths, so callers that change it change
        /// the window's own list.
        /// </summary>
        public List<string> RecordPath
        {
            get
            {
                return m_RecordPaths;
            }
        }
         
        /// <summary>
        /// True whenever the counter is non-zero, so a negative count also reads as recording.
        /// </summary>
        public bool IsAnySourceRecording
        {
            get { return m_num_sources_recording != 0; }
        }
         
        private bool _hasNdiToolsInstalled;
        
        /// <summary>
        /// Count of sources recording; IsAnySourceRecording reads it.
        /// </summary>
        protected int m_num_sources_recording = 0;
        public string SessionTag
        { get; set; }

        public string SessionName
        { get; set; }

        /// <summary>
        /// The mask currently being edited; the RoutingMask setter also stores it into
        /// _routingMasks at ChannelNum.
        /// </summary>
        protected System.Collections.BitArray _routingMask;

        public ShortcutManager ShortcutManager
        {
            get { return m_shortcutManager; }
        }
         
      
        protected ShortcutManager m_shortcutManager;
         
        private bool _isBridgeRunningAggregate;
        private bool _isBridgeInstanceAlreadyRunning;
        
        protected System.Windows.Forms.Screen _primaryMonitor;
        protected System.Windows.Forms.Screen _secondMonitor;
         
        protected int AppReturnChannel { get; set; }

        /// <summary>
        /// OnWindowInitializedEvent is raised only when the value actually changes, so setting true
        /// twice notifies once.
        /// </summary>
        public bool IsWindowInitialized
        {
            get
            {
                return m_IsWindowInitialized;
            }
            set
            {
                if (m_IsWindowInitialized != value)
                {
                    m_IsWindowInitialized = value;
                    if (OnWindowInitializedEvent != null)
                        OnWindowInitializedEvent.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Set to true if it's currently configured to
        /// share and false if not.
        /// </summary>
        public bool ShareLocalRecorderFolders
        {
            get => m_ShareLocalRecorderFolders;

            // The change notification goes out before the folders are shared or unshared, and
            // repeated sets of the same value do neither.
            set
            {
                if (m_ShareLocalRecorderFolders != value)
                {
                    m_ShareLocalRecorderFolders = value;
                    NotifyPropertyChanged("ShareLocalRecorderFolders");
                    SetNetShareOnLocalRecordFolders(value);
                }
            }
        }
        #endregion
         
        protected bool m_IsWindowInitialized;
        protected List<string> m_RecordPaths = new List<string>();
        protected bool m_ShareLocalRecorderFolders = false;
        /// <summary>
        /// Local directories this window has shared or found already shared; it lets a later share
        /// skip a directory that is already in the list.
        /// </summary>
        private List<string> m_NetworkSharePaths = new List<string>();
        /// <summary>
        /// One mask per input, each NumChannels squared bits long; created by ConfigureAudioRouting
        /// and indexed by input number.
        /// </summary>
        protected List<BitArray> _routingMasks;
      
        /// <summary>
        /// Holds the mask captured by CopyMask; the RoutingMaskCopy setter raises the CanPaste
        /// notification.
        /// </summary>
        public BitArray _routingMaskCopy;
          
        protected bool _isRoutingEnabled;
        
        /// <summary>
        /// Mask lengths for 8 channels (8 x 8 = 64 bits) and 16 channels (16 x 16 = 256 bits); a
        /// 64-bit mask fits in one ulong block, a 256-bit mask needs four.
        /// </summary>
        private const int ALL_64_BITS = 64;
        private const int ALL_256_BITS = 256;
         
        /// <summary>
        /// Initial StringBuilder capacities for the routing XML, picked by GetXmlMessageBufferSize
        /// from the display and channel counts.
        /// </summary>
        protected const int BUFFER_SIZE_4_DISPLAYS_8_CHANNELS = 15408;
        protected const int BUFFER_SIZE_4_DISPLAYS_16_CHANNELS = 62256;
        protected const int BUFFER_SIZE_8_DISPLAYS_8_CHANNELS = 30768;
        protected const int BUFFER_SIZE_8_DISPLAYS_16_CHANNELS = 124464;

        /// <summary>
        /// Shared switcher input priority state; both AdjustQuality methods edit its per-input
        /// DisplayRefCount, so recording and hardware-input holds add up on the same counter.
        /// </summary>
        private StateDataNonblocking<input_priority.Builder> m_switcher_input_qualities;

        private string _bridgeButtonText = string.Empty;

        #region Network share Local Recorder folders
        /// <summary>
        /// Modifies the network shared properties for all known local recorder folders.
        /// </summary>
        /// <param name="share">If true share the local recorder folders and save the enabled
        /// state.  If false disable all folders and save the disabled state.</param>
        protected void SetNetShareOnLocalRecordFolders(bool share)
        {
            // Any exception ends the whole loop silently, so folders after a failing one keep
            // their old share state.
            try
            {
                // Walks one recorder per external input view model; the index is used directly
                // into the recorder configuration or the NDI recorder list, depending on which
                // recorder type is active.
                for (int instanceNumber = 0; instanceNumber < m_ExternalInputViewModels.Count; ++instanceNumber)
                {
                    string path = string.Empty;
                    if (!m_App.UsingNDIRecorder)
                        path = m_App.RecordConfiguration != null ? m_App.RecordConfiguration.Recorders[instanceNumber].Path : "";
                    else
                        path = m_App.NDIRecorderList != null ? m_App.NDIRecorderList[instanceNumber].NDIRecordModel.RecordPath : "";
                    // UNC paths already point at a network location, so they are never shared or
                    // unshared here.
                    if (!string.IsNullOrEmpty(path) && !WNetConnectionMethods.IsUNCPath(path))
                    {
                        // The parent directory of the record path is what gets shared, and its
                        // last segment is the share name; for example "D:\Captures\Input1" shares
                        // "D:\Captures" as "Captures".
                        string basePath = Path.GetDirectoryName(path);
                        if (!string.IsNullOrEmpty(basePath))
                        {
                            string shareName = Path.GetFileName(basePath);
                            if (!string.IsNullOrEmpty(shareName))
                            {
                                // Sharing is skipped for a directory already in the list, so two
                                // recorders under one parent create one share.
                                if (share)
                                {
                                    if (!m_NetworkSharePaths.Contains(basePath))
                                    {
                                        UiUtils.SharePath(basePath + @"\", shareName);
                                        m_NetworkSharePaths.Add(basePath);
                                    }
                                }
                                else
                                {

                                    // Unsharing is done by share name whether or not the directory
                                    // was in the list, and the list entry is then dropped if
                                    // present.
                                    UiUtils.UnshareSharePath(shareName);
                                    if (m_NetworkSharePaths.Contains(basePath))
                                    {
                                        m_NetworkSharePaths.Remove(basePath);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Given a record path, unshare its parent folder unless another configured recorder
        /// still records into the same folder.
        /// </summary>
        protected void UnShareRecordFolder(string recordPath)
        {
            try
            {
                if (WNetConnectionMethods.IsUNCPath(recordPath)) // Don't share any network mounted folders
                    return;
                // The share is kept if any configured recorder still records into the same parent
                // directory, including a recorder that still holds this very path.
                bool unshareSharePath = true;
                // Compares only parent directories, the same level SetNetShareOnLocalRecordFolders
                // shares at.
                if (m_App.UsingNDIRecorder)
                {
                    for (int index = 0; index < m_App.NDIRecorderList.Count; index++)
                    {
                        NDIRecorderModel recorder = m_App.NDIRecorderList[index].NDIRecordModel;
                        if (recorder != null)
                        {
                            if (Path.GetDirectoryName(recordPath) == Path.GetDirectoryName(recorder.RecordPath))
                            {
                                unshareSharePath = false; //share path already shared don't unshare
                                break;
                            }
                        }
                    }
                }
                else
                {
                    for (int index = 0; index < m_App.RecordConfiguration.Recorders.Count; index++)
                    {
                        if (Path.GetDirectoryName(recordPath) == Path.GetDirectoryName(m_App.RecordConfiguration.Recorders[index].Path))
                        {
                            unshareSharePath = false; //share path already shared don't unshare
                            break;
                        }
                    }
                }
                // When no recorder uses the folder, the parent directory's last segment is used as
                // the share name, matching how it was shared.
                if (unshareSharePath)
                {
                    string directory = Path.GetDirectoryName(recordPath);
                    if (string.IsNullOrEmpty(directory))
                        return;
                    string shareName = Path.GetFileName(directory);
                    if (!string.IsNullOrEmpty(shareName))
                    {
                        UiUtils.UnshareSharePath(shareName);
                        if (m_NetworkSharePaths.Contains(directory))
                            m_NetworkSharePaths.Remove(directory);
                    }
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Given a record path, share that folder under its own name unless it is already shared.
        /// </summary>
        protected void ShareRecordFolder(string recordPath)
        {
            // Unlike SetNetShareOnLocalRecordFolders, this shares the record path itself rather
            // than its parent.
            try
            {
                if (WNetConnectionMethods.IsUNCPath(recordPath)) // Don't share any network mounted folders
                    return;
                bool shareSharePath = true;
                // Every existing share on this computer is read; entries whose name contains
                // "ERROR" are ignored and the rest are added to the list until a match is found.
                WNetConnectionMethods.SHARE_INFO_2[] shareInfos = WNetConnectionMethods.EnumerateNetworkShares(Framework.UI.NetworkUtilities.GetComputerName());
                foreach (WNetConnectionMethods.SHARE_INFO_2 shareInfo in shareInfos)
                {

                    if (!shareInfo.shi2_netname.Contains("ERROR"))
                    {
                        if (!m_NetworkSharePaths.Contains(shareInfo.shi2_path))
                            m_NetworkSharePaths.Add(shareInfo.shi2_path);
                        // A case-insensitive exact match with an existing share path stops the
                        // scan, so shares listed after the match are not added to the list.
                        if (string.Compare(shareInfo.shi2_path, recordPath, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            shareSharePath = false;
                            break;
                        }
                    }
                }
                if (shareSharePath)
                {
                    DirectoryInfo info = new DirectoryInfo(recordPath);
                    // The folder's own name becomes the share name; the Parent check means a drive
                    // root such as "D:\" is never shared.
                    string shareName = new DirectoryInfo(recordPath).Name;
                    if (!string.IsNullOrEmpty(shareName) && info.Parent != null)
                    {
                        UiUtils.SharePath(recordPath + @"\", shareName);  //last part of share path
                        if (!m_NetworkSharePaths.Contains(recordPath))
                            m_NetworkSharePaths.Add(recordPath);
                    }
                }
            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Initialize the list of paths we've shared already. We need to maintain a list of all
        /// network paths we've shared because we don't want to unshare user configured paths
        /// when we exit the app.
        /// </summary>
        /// <remarks>
        /// WNetConnectionMethods.EnumerateNetworkShares is called as seldom as possible, so as many
        /// operations as possible are done with the result of this one call.
        /// </remarks>
        protected void PopulateNetworkSharePaths()
        {
            // The share enumeration runs on a thread pool task that is not awaited, so the method
            // returns before the list is filled.
            Task task = Task.Run(() =>
            {
                WNetConnectionMethods.SHARE_INFO_2[] shareInfos = WNetConnectionMethods.EnumerateNetworkShares(Framework.UI.NetworkUtilities.GetComputerName());
                foreach (WNetConnectionMethods.SHARE_INFO_2 shareInfo in shareInfos)
                {
                    if (!shareInfo.shi2_netname.Contains("ERROR"))
                    {
                        m_NetworkSharePaths.Add(shareInfo.shi2_path);
                    }
                }
                // Setting the property from the task applies the saved share setting, which calls
                // SetNetShareOnLocalRecordFolders and raises its notification on the worker
                // thread.
                ShareLocalRecorderFolders = this.m_SerializedSettings.CanShareRecFolders;
            });
        }
        #endregion

        #region RemoteCaptureWindow
         

        /// <summary>
        /// Creates the switcher priority state with an empty builder and defers licensing
        /// registration until the window has loaded.
        /// </summary>
        public RemoteCaptureWindow()
        {
            m_switcher_input_qualities = new StateDataNonblocking<input_priority.Builder>("Switcher.input_priority", input_priority.CreateBuilder());

            Loaded += RemoteCaptureWindow_Loaded;
        }

        private void RemoteCaptureWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //
            // do this here as opposed to app derived class constructor
            // to insure application thread is running
            //
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(RegisterForLicensing), DispatcherPriority.Input);
        }

         
        /// <summary>
        /// Adjusts switcher quality for recording. The first time we record an instance, we adjust to highest quality. 
        /// When the last recording of an instance is stopped we return to intended (lowest) quality.
        /// </summary>
        /// <param name="switcher_in">Switcher input to adjust</param>
        /// <param name="recording">true to start, false to end</param>
        private List<bool> m_RecordQualities = new List<bool>(); 
        /// <summary>
        /// Only transitions change the reference count: with an empty list, a call for input 3 with
        /// true grows the list to four entries, flips entry 3 and adds one; a second true call
        /// returns early, and a later false call subtracts one. With the NDI recorder nothing is
        /// tracked.
        /// </summary>
        public void AdjustQualityForRecordingState(int switcher_in, bool recording)
        {
            if (!m_App.UsingNDIRecorder)
            {
                while (m_RecordQualities.Count <= switcher_in)
                {
                    m_RecordQualities.Add(false);
                }
            }
            else
            {
                return;
            }

            // Skipping repeated states keeps each input's contribution to DisplayRefCount at zero
            // or one.
            if (m_RecordQualities[switcher_in] == recording)
            {
                return;
            }

            m_RecordQualities[switcher_in] = recording;
            // The edit is repeated until ChangedAndSync reports success; each pass rereads
            // GetData, pads the input list with empty entries up to the index, and applies the
            // increment afresh.
            do
            {
                while (m_switcher_input_qualities.GetData().InputsCount <= switcher_in)
                {
                    m_switcher_input_qualities.GetData().AddInputs(new input_priority.Types.input_type.Builder());
                }

                input_priority.Types.input_type.Builder iQ = m_switcher_input_qualities.GetData().GetInputs(switcher_in).ToBuilder();
                // Adds one when the state turns on and subtracts one when it turns off.
                iQ.DisplayRefCount += (recording ? 1 : -1);
                m_switcher_input_qualities.GetData().SetInputs(switcher_in, iQ);

            } while (!m_switcher_input_qualities.ChangedAndSync());
        }
        /// <summary>
        /// Adjusts switcher quality for hardware inputs. We adjust to highest quality when an input becomes a HW input.
        /// When it is no longer a HW input we return to intended (lowest) quality.
        /// </summary>
        /// <param name="switcher_in">Switcher input to adjust</param>
        /// <param name="isHWInput">true if the input is a hardware input</param>
        private List<bool> m_HWInputQualities = new List<bool>();
        /// <summary>
        /// Works like AdjustQualityForRecordingState but with its own state list and no NDI
        /// recorder exemption; an input that is both recording and a hardware input contributes two
        /// to the same count.
        /// </summary>
        public void AdjustQualityForHardwareInputs(int switcher_in, bool isHWInput)
        {
            while (m_HWInputQualities.Count <= switcher_in)
            {
                m_HWInputQualities.Add(false);
            }

            // Only a change of hardware-input state alters the count.
            if (m_HWInputQualities[switcher_in] == isHWInput)
            {
                return;
            }

            m_HWInputQualities[switcher_in] = isHWInput;
            // Same retry loop as the recording case, ending when ChangedAndSync reports success.
            do
            {
                while (m_switcher_input_qualities.GetData().InputsCount <= switcher_in)
                {
                    m_switcher_input_qualities.GetData().AddInputs(new input_priority.Types.input_type.Builder());
                }

                input_priority.Types.input_type.Builder iQ = m_switcher_input_qualities.GetData().GetInputs(switcher_in).ToBuilder();
                iQ.DisplayRefCount += (isHWInput ? 1 : -1);
                m_switcher_input_qualities.GetData().SetInputs(switcher_in, iQ);

            } while (!m_switcher_input_qualities.ChangedAndSync());
        }

        #region KVM
        /// <summary>
        /// Values read from and written to the KVM registry key; a stored DWORD is cast straight to
        /// this type, so it may hold a value that is not one of these members.
        /// </summary>
        protected enum KvmMode : uint
        {
            Off = 541281737,
            MonitorOnly = 658844857,
            FullControl = 2706408686,
        }

        protected const string VIDEO_MODE_REGISTRY_PATH = @"Software\ZennoNia\Version";
        protected const string KVM_REGISTRY_PATH = @"SOFTWARE\ZennoNia\KVM";
        /// <summary>
        /// Mirrors the application's EnableKvmSupport setting; SyncKvmMode uses it to pick which
        /// value to write.
        /// </summary>
        protected bool _kvmReg;
        protected KvmMode _kvmMode = KvmMode.Off;

        /// <summary>
        /// Call before SyncKvmMode so the mode written back is the one found in the registry.
        /// </summary>
        protected void InitKvm()
        {
            // Cached first, outside the try, so it is set even when the registry read fails.
            _kvmReg = m_App.EnableKvmSupport ? true : false;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(KVM_REGISTRY_PATH);
                if (key != null)
                {
                    // Only a DWORD value is accepted; a missing key, a value of another type or
                    // any exception leaves or puts the mode at Off.
                    if (key.GetValue("Enable") is int a)
                    {
                        _kvmMode = (KvmMode)a;
                    }
                }
            }
            catch
            {
                _kvmMode = KvmMode.Off;
            }
        }

        /// <summary>
        /// Writes the current mode to the "Enable" value under HKLM.
        /// </summary>
        protected void SyncKvmMode()
        {
            RegistryKey key = null;
            try
            {
                // The key is created with the product's registry security; if that fails, the
                // existing key is opened instead, and if both fail nothing is written.
                key = Registry.LocalMachine.CreateSubKey(KVM_REGISTRY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity());
            }
            catch
            {
                try
                {
                    key = Registry.LocalMachine.OpenSubKey(KVM_REGISTRY_PATH);
                }
                catch
                {
                    key = null;
                }
            }
            if (key != null)
            {
                // With KVM support enabled the mode is written as is; otherwise the mode value
                // shifted right by three bits is written.
                key.SetValue("Enable", _kvmReg ? (int)_kvmMode : (int)_kvmMode >> 3, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Lets the user edit the KVM "Group" value: the current value pre-fills the dialog, and it
        /// is written back only when the dialog returns true.
        /// </summary>
        protected void SetKvmRegistrySecurity()
        {
            string grp = string.Empty;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(KVM_REGISTRY_PATH);
                if (key != null)
                {
                    grp = key.GetValue("Group") as string;
                }
            }
            catch
            {
            }
            // The dialog is modal and owned by this window, so the code below runs only after it
            // closes.
            var dlg = new NdiSecurityDialog();
            dlg.Owner = this;
            dlg.Group = grp;
            dlg.ShowDialog();

            // A null group from the dialog is stored as an empty string.
            if (dlg.DialogResult == true)
            {
                grp = dlg.Group ?? string.Empty;

                RegistryKey key = null;
                try
                {
                    // Same create-then-open fallback as SyncKvmMode.
                    key = Registry.LocalMachine.CreateSubKey(KVM_REGISTRY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity());
                }
                catch
                {
                    try
                    {
                        key = Registry.LocalMachine.OpenSubKey(KVM_REGISTRY_PATH);
                    }
                    catch
                    {
                        key = null;
                    }
                }
                if (key != null)
                {
                    key.SetValue("Group", grp, RegistryValueKind.String);
                }
            }
        }
        #endregion KVM
        #endregion

        /// <summary>
        /// Raises a change notification only when the text actually differs; HasNdiToolsInstalled
        /// and the two bridge flags below follow the same pattern.
        /// </summary>
        public string BridgeButtonText
        {
            get => _bridgeButtonText;
            set
            {
                if (_bridgeButtonText == value)
                {
                    return;
                }
                _bridgeButtonText = value;
                NotifyPropertyChanged("BridgeButtonText");
            }
        }

        public bool HasNdiToolsInstalled
        {
            get => _hasNdiToolsInstalled;
            set
            {  
                if (_hasNdiToolsInstalled == value)
                {
                    return; 
                }
                _hasNdiToolsInstalled = value; 
                NotifyPropertyChanged("HasNdiToolsInstalled"); 
            } 
        }

        public int NumChannels {get; set;}
        public int NumDisplays {get; set;}
        public int ChannelNum { get; set; }
        public RoutingPane2 AudioRoutingPane{get; set;}

        /// <summary>
        /// The setter also replaces the entry at ChannelNum in _routingMasks, so ChannelNum must be
        /// a valid input index and ConfigureAudioRouting must already have run.
        /// </summary>
        public BitArray RoutingMask 
        {
            get
            {
                return _routingMask;
            }

            set
            {
                _routingMask = value;
                _routingMasks[ChannelNum] = value;
                NotifyPropertyChanged("RoutingMask");
            }
        }

        /// <summary>
        /// Sets up routing: each input gets a mask of NumChannels squared bits, the masks are
        /// loaded from the session or set to defaults, and all of them are sent at once.
        /// </summary>
        protected void ConfigureAudioRouting(RoutingPane2 routingPane2 )
        {
            _isRoutingEnabled = true;
            NumDisplays = m_App.NumInputs;
            AudioRoutingPane = routingPane2;
            NumChannels = routingPane2.NumChannels;
           
             // NumDisplays comes from the application's input count, so the list has one mask per
             // input.
             _routingMasks = new List<BitArray>(NumDisplays);
            int totalNumBits = NumChannels * NumChannels;
            for(int ii = 0; ii < NumDisplays; ii++)
            {
                _routingMasks.Add(new BitArray(totalNumBits)); 
            }

            // Loading happens before the pane's event is hooked, and the initial send is started
            // explicitly.
            LoadRoutingMasks(totalNumBits);
            SendAllRoutingMasks();

            // Hooked last; from here on any mask change in the pane resends every mask.
            AudioRoutingPane.MaskHaveChanged += RoutingPaneMaskHaveChanged;
        }

        /// <summary>
        /// The channel count is part of the name, so 8-channel and 16-channel masks are stored
        /// under separate keys.
        /// </summary>
        private string GetXmlSerializeName()
        {
            StringBuilder sb = new StringBuilder(32); // A name like: <ProductName>_RoutingMasks_8ch
            sb.Append(m_App.ProductName);
            sb.Append("_RoutingMasks_");
            sb.Append(NumChannels.ToString());
            sb.Append("ch");
            return sb.ToString();
        }
         
        /// <summary>
        /// Session format: masks for successive inputs separated by '#', each mask made of decimal
        /// ulong blocks separated by '|'. Block tt fills bits tt*64 to tt*64+63, most significant
        /// bit first.
        /// </summary>
        protected void LoadRoutingMasks(int numBits)
        {
            ulong bitBlock;
            bool foundMask = false;

            string xmlTag = GetXmlSerializeName();
            // Empty entries are dropped, so stray separators do not shift the input index.
            string[] masksArray = SessionHandler.GetSessionHandler().GetAttribute("value", xmlTag).Split(new char[] { '#' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                // Mask ii goes into the list at index ii; an exception while filling, such as more
                // stored masks than inputs, falls back to the default mask.
                for (int ii = 0; ii < masksArray.Length; ii++)
                {
                    string[] segments = masksArray[ii].Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                    for (int tt = 0; tt < segments.Length; tt++)
                    {
                        // A block that does not parse as ulong is skipped, and its bits stay as
                        // they were.
                        if (ulong.TryParse(segments[tt], out bitBlock))
                        {
                            foundMask = true;
                            // The top bit maps to the first bit of the block; for example the
                            // block 9241386435364257792 (2^63 + 2^54) sets bits 0 and 9.
                            ulong mask = 0x8000000000000000;
                            int startIndex = tt * ALL_64_BITS;                           
                            int endIndex = startIndex + ALL_64_BITS;
                            for (int jj = startIndex; jj < endIndex; ++jj)
                            {
                                if ((bitBlock & mask) != 0)
                                {
                                    _routingMasks[ii][jj] = true;                                   
                                }                              
                                mask >>= 1;
                            }
                        }
                    }
                }
                // Defaults are used only when no block at all parsed, so one good block is enough
                // to keep what was loaded.
                if (!foundMask)
                {
                    LoadDefaultMask(numBits);
                }
            }
            catch
            {
                LoadDefaultMask(numBits);
            }
        }

        /// <summary>
        /// Sets the diagonal in every input's mask: with 8 channels the step is 9, setting bits 0,
        /// 9, 18 ... 63, which maps input channel k to output channel k.
        /// </summary>
        private void LoadDefaultMask(int numBits)
        {
            int numChannels = NumChannels + 1;
            for (int jj = 0; jj < numBits; )
            {
                for (int ii = 0; ii < NumDisplays; ii++)
                {
                    _routingMasks[ii][jj] = true;
                }

                // Stepping by NumChannels + 1 moves one row and one column at once in the
                // channel-by-channel grid.
                jj += numChannels;
            }
        }

        /// <summary>
        /// The reverse of LoadRoutingMasks: each mask is packed most significant bit first into
        /// 64-bit blocks, written as decimals joined by '|', and the masks are joined by '#'.
        /// </summary>
        protected void SaveRoutingMasks()
        {
            int channels = NumChannels;

            ulong bitBlock;
            BitArray bits;
            int inputs = m_App.NumInputs;
            // Capacity hint: a ulong has at most 20 decimal digits plus one separator, giving 21
            // per input for one block and 84 for four.
            StringBuilder sb = new StringBuilder(channels == 8 ? 21 * inputs: 84 * inputs);  
             
            // Iterates over every stored mask, not over the input count used for the capacity.
            for (int ii = 0; ii < _routingMasks.Count; ii++)
            {
                bits = _routingMasks[ii];
                
                ulong mask = 0x8000000000000000;
                bitBlock = 0;
                for (int jj = 0; jj < bits.Count; jj++)
                {
                    // A full block is written before the next bit is read, so with 256 bits blocks
                    // are emitted at bits 64, 128 and 192, and the last block after the loop.
                    if (mask == 0)
                    {
                        sb.Append(bitBlock);
                        if (jj + 1 < bits.Count)
                        {
                            sb.Append('|');
                        }
                        mask = 0x8000000000000000;
                        bitBlock = 0;
                    }

                    if (bits[jj])
                    {
                        bitBlock |= mask;
                    }
                    mask >>= 1;
                }

                // The last block of each mask is written here, followed by '#' unless it is the
                // last mask.
                sb.Append(bitBlock);
                if (ii + 1 < _routingMasks.Count)
                {
                    sb.Append('#');
                }
            }

            string xmlTag = GetXmlSerializeName();
            string attribute = sb.ToString();
            // The packed string is stored under the channel-specific session key that
            // LoadRoutingMasks reads.
            SessionHandler.GetSessionHandler().SetAttribute("value", attribute, xmlTag, false);
        }

      

        /// <summary>
        /// Builds and sends the routing XML on a thread pool task, so the call returns before the
        /// message is sent.
        /// </summary>
        protected void SendAllRoutingMasks()
        {
            // The channel count is read here, on the calling thread; the mask list itself is read
            // later by the task.
            int numChannels = NumChannels; 
            Task.Run(() =>
            {
                StringBuilder sbXml = new StringBuilder(GetXmlMessageBufferSize(numChannels));
                GenerateAllRoutingMessages(sbXml, false);
                SendRoutingXmlMessage(sbXml.ToString());
            });
        }

        /// <summary>
        /// Returns only a capacity hint: each known display and channel combination has its own
        /// size, and any other combination gets the largest one.
        /// </summary>
        private int GetXmlMessageBufferSize(int numChannels)
        {
            if (NumDisplays == 4 && numChannels == 8)
                return BUFFER_SIZE_4_DISPLAYS_8_CHANNELS;
            else if (NumDisplays == 4 && numChannels == 16)
                return BUFFER_SIZE_4_DISPLAYS_16_CHANNELS;
            else if (NumDisplays == 8 && numChannels == 8)
                return BUFFER_SIZE_8_DISPLAYS_8_CHANNELS;
            else if (NumDisplays == 8)
                return BUFFER_SIZE_8_DISPLAYS_16_CHANNELS;
            else 
                return BUFFER_SIZE_8_DISPLAYS_16_CHANNELS;
        }
        /// <summary>
        /// Emits one mapping per bit for every input; with ignoreUnsetBits false unset bits are
        /// included with vol 0, so the receiver gets the full grid.
        /// </summary>
        private void GenerateAllRoutingMessages(StringBuilder sbXml, bool ignoreUnsetBits)
        {
            int maskBitsLength = _routingMasks[0].Length;
            // Bit index = outputchan * divider + inputchan; with 8 channels, bit 10 becomes
            // inputchan 2 and outputchan 1.
            int divider = maskBitsLength == ALL_64_BITS ? 8 : 16;
            
            sbXml.Append("<audiorouting_mappings>");

            for (int inputNum = 0; inputNum < m_App.NumInputs; ++inputNum)
            {
                for (int ii = 0; ii < maskBitsLength; ++ii)
                {
                    // The mask length is taken from the first mask, so every mask is assumed to
                    // have the same length.
                    if (_routingMasks[inputNum][ii] || !ignoreUnsetBits)
                        sbXml.Append(String.Format("<mapping inputno=\"{0}\" inputchan=\"{1}\" outputchan=\"{2}\" vol=\"{3}\" />", inputNum, ii % divider, ii / divider, _routingMasks[inputNum][ii] ? 1 : 0));
                }
            }
            sbXml.Append("</audiorouting_mappings>");
        }

        protected void SendRoutingXmlMessage(String xmlMessage)
        { 
            // The XML string is wrapped and sent on the audio control command channel.
            Xml msg = new Xml(xmlMessage); 
            String command = "audio_control:command";
            msg.Send(command);
        }

        /// <summary>
        /// Any mask change from the pane resends all masks, not just the changed one.
        /// </summary>
        protected void RoutingPaneMaskHaveChanged(object sender, MaskChangedEventArgs e)
        {
            SendAllRoutingMasks();
        }

        /// <summary>
        /// Same diagonal as LoadDefaultMask but applied to one mask; any length other than 64 is
        /// treated as the 16-channel step of 17.
        /// </summary>
        private void SetRoutingDefaultMask(BitArray bitMask)
        {
            if (bitMask == null)
                return;

            int increment = bitMask.Length == ALL_64_BITS ? 9 : 17;
            // route each input channel to the output channel of the same number
            for (int ii = 0; ii < bitMask.Length; ii += increment)
            {
                bitMask[ii] = true;
            }
        }
        #region Clear/Reset/Copy/Paste Properties && Commands && methods

        /// <summary>
        /// Return true if the copied mask has any bit set
        /// </summary>
        public bool CanPaste
        {
            get { return HasAnyBitSet(RoutingMaskCopy); }
        }
        
        /// <summary>
        /// Gets the Clear command
        /// </summary>
        public ICommand ClearMaskCommand
        {
            // Each read of a command property returns a new DelegateCommand.
            get { return new DelegateCommand(ClearMask); }
        }

        /// <summary>
        /// Clear the current routing mask.
        /// </summary>
        public void ClearMask()
        {
            // The mask is changed in place, so the entry in _routingMasks at ChannelNum, which is
            // the same object, changes too.
            RoutingMask.SetAll(false);
            // The pane's AllowMasksChangedEvent flag is off while its collection is refreshed, and
            // the resend is then triggered by one explicit call; ResetMask and PasteMask follow
            // the same order.
            AudioRoutingPane.AllowMasksChangedEvent = false;
            AudioRoutingPane.UpdateCollection(RoutingMask);
            AudioRoutingPane.AllowMasksChangedEvent = true;
            RoutingPaneMaskHaveChanged(AudioRoutingPane, new MaskChangedEventArgs());
        }
        
        /// <summary>
        /// Gets the RESET command
        /// </summary>
        public ICommand ResetMaskCommand
        {
            get { return new DelegateCommand(ResetMask); }
        }

        /// <summary>
        /// Reset to default mask.
        /// </summary>
        public void ResetMask()
        {
            RoutingMask.SetAll(false);          
            SetRoutingDefaultMask(RoutingMask);
            AudioRoutingPane.AllowMasksChangedEvent = false;
            AudioRoutingPane.UpdateCollection(RoutingMask);
            AudioRoutingPane.AllowMasksChangedEvent = true;
            RoutingPaneMaskHaveChanged(AudioRoutingPane, new MaskChangedEventArgs());
        }

        /// <summary>
        /// Gets the COPY command
        /// </summary>
        public ICommand CopyMaskCommand
        {
            get { return new DelegateCommand(CopyMask); }
        }

        /// <summary>
        /// Copy the current mask to the copy mask
        /// </summary>
        public void CopyMask()
        {
            // Takes a separate copy of the bits, so later edits to the current mask do not alter
            // what will be pasted.
            RoutingMaskCopy = new BitArray(RoutingMask);
        }

        /// <summary>
        /// Gets the PASTE command
        /// </summary>
        public ICommand PasteMaskCommand
        {
            get { return new DelegateCommand(PasteMask); }
        }

        /// <summary>
        /// Paste (copy) the copy mask to the current mask
        /// </summary>
        public void PasteMask()
        {
            // Copies bit by bit into the existing mask instead of replacing it, so the list entry
            // and the pane keep the same object.
            BitArrayCopy(RoutingMaskCopy, RoutingMask);
            AudioRoutingPane.AllowMasksChangedEvent = false;
            AudioRoutingPane.UpdateCollection(RoutingMask);
            AudioRoutingPane.AllowMasksChangedEvent = true;
            NotifyPropertyChanged("CanPaste");
            RoutingPaneMaskHaveChanged(AudioRoutingPane, new MaskChangedEventArgs());
        }

        // Helper function to copy a BitArray to a BitArray
        private void BitArrayCopy(BitArray src, BitArray dst)
        {
            if (src == null || dst == null)
                return;
            // Copies src.Length bits, so it relies on both masks having the same length.
            for (int ii = 0; ii < src.Length; ++ii)
                dst[ii] = src[ii];
        }

        /// <summary>
        /// Property to hold a copy of the routing mask that is copied. Used by the Paste and CanPaste methods.
        /// </summary>
        public BitArray RoutingMaskCopy { get { return _routingMaskCopy; } set { _routingMaskCopy = value; NotifyPropertyChanged("CanPaste"); } }

        /// <summary>
        /// Return true if any bit is set in the collection
        /// </summary>
        /// <param name="bitArray"></param>
        /// <returns></returns>
        private bool HasAnyBitSet(BitArray bitArray)
        {
            if (bitArray == null)
                return false;
            for (int ii = 0; ii < bitArray.Length; ++ii)
            {
                if (bitArray[ii])
                    return true;
            }
            return false;
        }
  

        #endregion      

        public bool IsBridgeRunningAggregate
        {
            get => _isBridgeRunningAggregate;

            set
            {
                if (value == _isBridgeRunningAggregate)
                    return;
                _isBridgeRunningAggregate = value;
                this.NotifyPropertyChanged(nameof(IsBridgeRunningAggregate));
            }
        }

        public bool IsBridgeInstanceAlreadyRunning
        {
            get => _isBridgeInstanceAlreadyRunning;

            set
            {
                if (value == _isBridgeInstanceAlreadyRunning)
                    return;
                _isBridgeInstanceAlreadyRunning = value;
                this.NotifyPropertyChanged(nameof(IsBridgeInstanceAlreadyRunning));
            }
        }

        /// <summary>
        /// Check if there is a NDI Tools Bridge notification present in NotificationSystem
        /// </summary>
        /// <returns>true/false is notification already present</returns>
        protected bool IsBridgeNotificationAlreadyCreated()
        {
            // Iterates over a snapshot of the queue; the text matches the message
            // CreateBridgeNotification adds, so together they avoid duplicate notifications.
            foreach (var msg in NotificationSystem.Instance.MessageQueue.ToList())
            {
                if (msg.Message == Strings.NDIToolsBridgeIsAlreadyRunningMsg)
                {
                    return true;
                }
            }

            return false;
        }

        #region IDisposable Support
        private bool _Disposed;

        /// <summary>
        /// Determines if the BridgeUI is running by verifying if mutex is present in another instance of the BridgeUI
        /// </summary>
        /// <param name="noFocus">canceling other isntance focus, should be set to true when we check the IsRunning property through Aggregate instance</param>
        /// <returns>true/false is another instance running</returns>
        protected bool IsNDIToolBridgeRunning(bool noFocus = false)
        {
            // Requests ownership of a machine-wide named mutex; when the mutex already exists,
            // this process does not own it and must wait for it.
            using (Mutex mutex = new Mutex(true, "Global\\NDIBridge"))
            {
                try
                {
                    // If another holder keeps the mutex for 50 ms, the bridge counts as running.
                    if (!mutex.WaitOne(50))
                    {
                        var eventName = "ApplicationNDIBridgeUI";
                        EventWaitHandle eventWith = new EventWaitHandle(false, EventResetMode.AutoReset, eventName);

                        // Signals the named auto-reset event of the other instance unless noFocus
                        // is set.
                        if(!noFocus)
                            eventWith.Set(); //set a focus on another BridgeUI instance

                        return true; //mutex not relesed another bridge UI is runing
                    }

                    // The mutex was obtained, so it is released and the method reports that no
                    // other instance runs; an abandoned mutex also leads to false.
                    mutex.ReleaseMutex();
                }
                catch (AbandonedMutexException)
                {
                }
            }


            return false; //another app instance isn't running
        }

        protected void CreateBridgeNotification(PriorityLevel priorityLevel)
        {
            NotificationSystem.Instance.AddMessage(Strings.NDIToolsBridgeIsAlreadyRunningMsg, priorityLevel, false, false);
        }

        /// <summary>
        /// OnWindowInitializedEvent to let VarService know when window is fully initialized
        /// </summary>
        public event EventHandler OnWindowInitializedEvent;
       
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: managed resources are freed only when disposing is true, and a
        /// second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this._Disposed)
            {
                if (disposing)
                {
                    if (m_switcher_input_qualities != null)
                    {
                        m_switcher_input_qualities.Dispose();
                        // The field is cleared after disposal, so the AdjustQuality methods must
                        // not be called afterwards.
                        m_switcher_input_qualities = null;
                    }        
                }

                this._Disposed = true;
            }
        }
        
        #endregion

        #region Licensing
        protected Framework.Licensing.LicenseMonitor m_licenseMonitor;
      
        /// <summary>
        /// Runs from the dispatcher after Loaded; by then the window has a native handle, which
        /// WindowInteropHelper needs for the licensing Init call.
        /// </summary>
        private void RegisterForLicensing()
        {
            var dict = Framework.UI.Admin.ProductConfigRetriever.ReadXml();

            // Application.Current is cast to RemoteCaptureApp to read the product type.
            var prodConfig = Framework.UI.Admin.ProductConfigRetriever.GetProductConfig(((Components.UI.RemoteCapture.RemoteCaptureApp)(System.Windows.Application.Current)).ProductType);

            // Without a product configuration the window closes and no licensing subscription is
            // made.
            if (prodConfig == null)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Failed to find the product config. Forcing live exit.", 
                    "VIZ_LIC");
                Close();
                return;
            }

            // Licence objects are logged for debugging in every case, even when the checks below
            // return early.
            LicensingCommunicationServer.Subscribe<LicenseObject>((obj) =>
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(obj.ToString(), "VIZ_LIC");
            });

            // disable licensing if it's desired in the manifest
            if (!prodConfig.SelrotoLicensing)
            {
                return;
            }

            // disable runtime checks for Dashboard (and others) 
            if (prodConfig.SelrotoLicensingNoRuntimeChecks)
            {
                return;
            }

            // When the watermark event is present, the monitor is not created and the remaining
            // subscriptions are skipped.
            if (prodConfig.ShowWatermarkWhenUnregistered && LicensingCommunicationServer.CheckWatermarkEvent())
            {
                return;
            }

            // init licensing API, should always be done from App Main window?
            LicensingCommunicationServer.Init(new WindowInteropHelper(this).Handle);

            // Created only after Init, and before the LicenseMessage handler below, which writes
            // to it.
            m_licenseMonitor = new Framework.Licensing.LicenseMonitor(Assembly.GetExecutingAssembly().FullName,
                prodConfig.CoreProductCodes, prodConfig.AdditionalProductCodes,
                prodConfig.SelrotoLicensingLocalOnly, prodConfig.UseSelrotoTestEnvironment);
            
            m_licenseMonitor.VizLicCntlrForLegacy = new VizLicCntlr(prodConfig.ProductType, true);
            // A failed validation closes this window.
            LicensingCommunicationServer.Subscribe<LicenseValidationCheckResult>((lobj) =>
            {
                if (!lobj.IsValid)
                    Close();
            });

            // Expiry warnings go to the notification system at HIGH priority.
            LicensingCommunicationServer.Subscribe<LicenseExpiringWarning>((lobj) =>
            {
                Components.UI.Config.NotificationSystem.Instance.AddMessage(lobj.ToString(), PriorityLevel.HIGH, false, true);
            });
            // The subscription variable must exist before the handler is created, because the
            // handler disposes it.
            ISubscription licenseTypeSub = null;
            // Declared first so the handler can dispose its own subscription; the first legacy or
            // TELDEVEL message sets the check mode and ends the subscription.
            licenseTypeSub = LicensingCommunicationServer.Subscribe<LicenseMessage>((message) =>
            {
                if (message != null && !string.IsNullOrEmpty(message.Message))
                {                   
                    if (message.Message.Equals("Use legacy license validation", StringComparison.OrdinalIgnoreCase))
                    {
                        m_licenseMonitor.CheckOnlyLegacyLicense = true;
                        licenseTypeSub.Dispose();
                    }
                    else if (message.Message.Equals("Use TELDEVEL license validation", StringComparison.OrdinalIgnoreCase))
                    {
                        m_licenseMonitor.CheckOnlyLegacyLicense = false;
                        licenseTypeSub.Dispose();
                    }
                }              
            });

            // This event is received from the licensing process in this case
            LicensingCommunicationServer.Subscribe<LeaseObject>((lobj) =>
            {
                // Leases from the licensing process are imported into the TELDEVEL container.
                Framework.Licensing.TELDEVEL.Container.ImportActiveLease(lobj.Data, lobj.ContainerSerial, lobj.ProductCode);
            });

            // init and enable licensing API listeners, should always be done from App Main window? Indicates that this window object is now up and running.
            // must do after ProductConfig is retrieved from registry
            LicensingCommunicationServer.SetReadyEvent();

            // force validation if no controller process can be found
            if (!LicensingCommunicationServer.CheckControllerEvent())
            {
                // Validation is forced only when no controller process is detected.
                if (m_licenseMonitor != null)
                {
                    m_licenseMonitor.ForceLicenseValidation();
                }
            }
        }

        #endregion
    }
}
