/*
 * A base WPF window for a multi-input capture console. It turns the application's parallel
 * per-input lists into one ExtInputConfigViewModel per input, builds layout workspaces and swaps
 * them into the primary container or the secondary screen, and binds each preview control to its
 * input's configuration as the control loads. The input number is the shared key: view models,
 * network outputs, combine inputs, source controllers, recorders and full-screen workspace tags
 * are all looked up by the same index, so those lists must stay in step. Edits to shared
 * configuration objects run in a ChangeBlock whose do/while repeats until Owner.ChangedAndSync
 * reports success. Preview settings go to and come back from the session handler under keys built
 * from the parent workspace, and a 30-second timer checks the drives of active recordings.
 */
namespace Components.UI.RemoteCapture {
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using Components.UI.Config;
    using Components.UI.Controls;
    using Components.UI.Ext;
    using Components.UI.Record;
    using Components.UI.Record.Drives;
    using Components.UI.RemoteCapture.Workspaces;
    using Components.UI.Services.Interfaces.Entities;
    using Components.UI.WindowedControls;
    using FrameWork.Communication3.CLR;
    using Framework.UI;
    using Framework.UI.Video.External;
    using Framework.UI.Video.Network.Output;

    /// <summary>
    /// The window's state lives in protected fields that derived windows fill in. m_App,
    /// m_SerializedSettings, m_PrimaryInputContainer, m_VgaScreen and m_SwitcherDisplaySettings are
    /// read here but never assigned in this class. Most methods dereference m_App directly, so it
    /// must be set before any of them runs. The IContainer and IHasSwitcherHwnd interfaces let
    /// workspaces and controls reach this window and the switcher's native handles.
    /// </summary>
    public class TeldeFenWindow : Window, Components.UI.RemoteCapture.Workspaces.IContainer, INotifyPropertyChanged, Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd {
        protected RemoteCaptureApp m_App;
        /// <summary>
        /// Window handle that DeferRefresh invalidates and repaints. It keeps IntPtr.Zero until
        /// something assigns it, because nothing in this class sets it.
        /// </summary>
        protected nint m_WpfWindowHwnd = IntPtr.Zero;
        protected System.Windows.Interop.HwndSourceHook m_hwndSourceHook;
        protected Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings m_SwitcherDisplaySettings;
        /// <summary>
        /// Created on the first DeferRefresh call and reused afterwards, so every refresh request
        /// goes through this single DeferredAction instance.
        /// </summary>
        protected Modules2.Replay.WPF.DeferredAction m_DeferredRefresh;
        protected MachineInfo m_MachineInfo;
        protected HeadPhoneVolumeController m_HeadPhoneVolumeController;
        protected AudioController m_AudioController;
        protected VGAScreen m_VgaScreen;
        protected System.Windows.Controls.ContentControl m_PrimaryInputContainer;
        protected ProcessTally m_ProcessTally;
        protected SerializedSettings m_SerializedSettings;
        protected bool m_ShowFullFramePreview;
        protected OverlayConfigPanel m_OverlayConfigPanel;

        /// <summary>
        /// Workspaces for the secondary (VGA) monitor. SavePreviewWindowSetting and
        /// RestorePreviewWindowSettings test membership in this list, or in m_InputWorkspaces, to
        /// choose the "Secondary" or "Primary" key prefix.
        /// </summary>
        protected List<WorkspaceBase> m_VgaWorkspaces = new List<WorkspaceBase>();
        protected List<WorkspaceBase> m_InputWorkspaces = new List<WorkspaceBase>();
        protected List<WorkspaceBase> m_FullFrameWorkspaces = new List<WorkspaceBase>();

        /// <summary>
        /// Layout selector buttons for each monitor. SetDisplayWorkspace matches each checked
        /// button's Tag text against a workspace's Tag text to pick the layout shown.
        /// </summary>
        protected List<RadioButton> m_PrimaryMonitorButtons = new List<RadioButton>();
        protected List<RadioButton> m_SecondaryMonitorButtons = new List<RadioButton>();

        protected Popup m_SetupConfigPopup;
        protected MediaBrowser m_MediaBrowser;
        /// <summary>
        /// Message destination used by SendSwitcherVuXMLCommand for the per-input VU level XML.
        /// </summary>
        protected const String SWITCHER_VU_DEST_NAME = "switcher|vu:command";

        /// <summary>
        /// Lock object for m_grabIncrement, so concurrent FindNextFilename calls cannot pick the
        /// same capture number.
        /// </summary>
        protected object m_SyncObject = new object();
        /// <summary>
        /// Shared suffix counter for grab file names. It starts at 1 and only ever grows; nothing
        /// in this class resets it. Numbering therefore carries on across folders and base names
        /// for the life of the window.
        /// </summary>
        protected int m_grabIncrement = 1;

        /// <summary>
        /// One view model per input, in input order, so position i holds InputNum i. Many methods
        /// index this collection directly with an input number.
        /// </summary>
        protected ObservableCollection<ExtInputConfigViewModel> m_ExternalInputViewModels = new ObservableCollection<ExtInputConfigViewModel>();

        /// <summary>
        /// Popups that are currently open. The open and close callbacks registered in
        /// HandlePopupActions keep this list up to date, and CloseAllOpenedPopups reads it.
        /// </summary>
        protected List<Popup> m_OpenedPopups = new List<Popup>();

        protected String m_RecordFolder = String.Empty;
        protected String m_GrabFolder = String.Empty;
        protected DispatcherTimer m_MouseTimer;
        protected DispatcherTimer m_OverlayResDebouceTimer;
        /// <summary>
        /// Created on the first UpdateDrivesTimer(true) call. It ticks every 30 seconds at
        /// Background priority on this window's dispatcher and runs UpdateDrivesHandler.
        /// </summary>
        protected DispatcherTimer m_updateDrivesTimer;
        protected DateTime m_LastWin32MouseDown = DateTime.MinValue;
        protected ConcurrentDictionary<Int32, ResolutionDebounceInfo> m_OverlayDebounceDict = new ConcurrentDictionary<Int32, ResolutionDebounceInfo>();
        /// <summary>
        /// Tracks, per lower-case drive name such as "d:", whether the free-space warning has
        /// already been posted. UpdateDrivesTimer clears it once no recorder is recording, so the
        /// next session warns again.
        /// </summary>
        Dictionary<String, Boolean> m_recordingDrivesWarningSent = new Dictionary<String, Boolean>();
        /// <summary>
        /// Lets only one NDI recorder scan in UpdateDrivesHandler run at a time.
        /// </summary>
        private object _RecordConfigLock = new object();

        /// <summary>
        /// Scope previews register here the first time they load. Saving settings, applying scope
        /// colours and following the scope selection all walk this list.
        /// </summary>
        protected List<PreviewWindow> m_ScopesPreviewWindows = new List<PreviewWindow>();
        protected List<PreviewWindow> m_NetInputPreviewWindows = new List<PreviewWindow>();

        protected const Int32 DEVMODE_WIDTH = 1600;
        protected const Int32 DEVMODE_HEIGHT = 1050;
        protected static readonly Int32 DEVMODE_WINDOWBORDER_WIDTH = System.Windows.Forms.SystemInformation.Border3DSize.Width * 8;
        protected static readonly Int32 DEVMOVE_WINDOWBORDER_HEIGHT = System.Windows.Forms.SystemInformation.Border3DSize.Height * 8 + System.Windows.Forms.SystemInformation.CaptionHeight;

        /// <summary>
        /// The count that SetupExtConfigViewModels pads every input's VU Level list up to.
        /// </summary>
        protected const Int32 MAX_AUDIO_VU_CHANNELS = 16;
        public RemoteCaptureApp theApp { get { return m_App; } }

        public MachineInfo MachineInfo { get { return m_MachineInfo; } }

        public HeadPhoneVolumeController HeadPhoneVolumeController { get { return m_HeadPhoneVolumeController; } }

        public AudioController AudioController { get { return m_AudioController; } }

        public String RecordFolder { get { return m_RecordFolder; } }

        public String GrabFolder { get { return m_GrabFolder; } }

        public ObservableCollection<Components.UI.Ext.ExtInputConfigViewModel> ExternalInputViewModels { get { return m_ExternalInputViewModels; } }

        /// <summary>
        /// Value type pairing a time with an X/Y resolution. It is the element type of
        /// m_OverlayDebounceDict, which is keyed by an Int32.
        /// </summary>
        public struct ResolutionDebounceInfo {
            public long Time {
                get; set;
            }

            public Int32 Xres {
                get; set;
            }

            public Int32 Yres {
                get; set;
            }
        }

        public SerializedSettings SerializedSettings { get { return m_SerializedSettings; } }

        public Popup SetupConfigPopup { get { return m_SetupConfigPopup; } }

        public bool m_CursorHidden {
            get; set;
        }

        public ContentControl PrimaryInputContainer {
            get { return m_PrimaryInputContainer; }
        }

        public VGAScreen SecondaryInputContainer {
            get { return m_VgaScreen; }
        }

        public List<WorkspaceBase> FullFrameWorkspaces {
            get { return m_FullFrameWorkspaces; }
        }

        public List<WorkspaceBase> InputWorkspaces {
            get { return m_InputWorkspaces; }
        }

        /// <summary>
        /// The setter raises PropertyChanged only when the value actually changes, so bindings are
        /// not told about same-value writes.
        /// </summary>
        public bool ShowFullFramePreview {
            get {
                return m_ShowFullFramePreview;
            }
            set {
                if (m_ShowFullFramePreview != value) {
                    m_ShowFullFramePreview = value;
                    NotifyPropertyChanged("ShowFullFramePreview");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given property name for data bindings; with no
        /// subscribers it does nothing.
        /// </summary>
        protected void NotifyPropertyChanged(String info) {
            if (this.PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Lazy creation: a second call keeps the first controller rather than replacing it.
        /// </summary>
        protected void InitPhoneVolumeController() {
            if (m_HeadPhoneVolumeController == null) {
                m_HeadPhoneVolumeController = new HeadPhoneVolumeController();
            }
        }

        /// <summary>
        /// Created once from m_App, so m_App must already be set. Later calls keep the existing
        /// instance, which the preview-load and click handlers use to refresh tally states.
        /// </summary>
        protected void InitTallyStates() {
            if (m_ProcessTally == null) {
                m_ProcessTally = new ProcessTally(m_App);
            }
        }

        /// <summary>
        /// Does nothing when the combo or the launcher configuration is missing.
        /// </summary>
        protected void SetUpVideoFormatCombo(ComboBox combo) {
            if ((combo == null) || m_App.LauncherConfiguration == null) {
                return;
            }

            FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding color_coding = m_App.LauncherConfiguration.VideoSettings.ColorCoding;
            // Maps the colour coding onto a two-entry combo. The enum's default value selects
            // index 0 and any other value selects 1, so the combo needs at least two items.
            combo.SelectedIndex = (color_coding == default(FrameWork.Data.Launcher.configuration.Types.video_settings_type.Types.e_color_coding)) ? 0 : 1;
        }

        /// <summary>
        /// Returns false when the element is not a TextBox or when its text equals any network
        /// output Id ignoring case; otherwise returns true. For example, "cam1" is rejected if an
        /// output is already named "CAM1". Every output is checked, including one whose Id already
        /// equals the text.
        /// </summary>
        protected bool ValidateInputPreviewNames(FrameworkElement srcElement) {
            TextBox textBox = srcElement as TextBox;
            if (textBox == null) {
                return false;
            }

            foreach (Framework.UI.Video.Network.Output.Output output in theApp.NetworkOutputConfiguration.Outputs) {
                if (String.Equals(textBox.Text, output.Id, StringComparison.OrdinalIgnoreCase)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies both folders from SerializedSettings, which therefore must be set before this
        /// runs.
        /// </summary>
        protected void SetUpRecordFolders() {
            m_RecordFolder = this.SerializedSettings.RecordFolder;
            m_GrabFolder = this.SerializedSettings.GrabFolder;
        }

        /// <summary>
        /// Factory hook for SetupExtConfigViewModels. The base ignores index and returns a plain
        /// view model; an override can return a subclass built for that input.
        /// </summary>
        protected virtual ExtInputConfigViewModel CreateExtConfigViewModel(int index) {
            return new ExtInputConfigViewModel();
        }

        /// <summary>
        /// Builds and appends one view model per input, from 0 to NumInputs − 1. It does not clear
        /// the collection first, so a second call appends a second set. Optional lists (grab and
        /// record folders, file names, NDI recorders, recorders, alpha mattes) are range-checked
        /// and fall back to an empty string or null. The other per-input lists are indexed directly
        /// and must hold at least NumInputs entries.
        /// </summary>
        protected virtual void SetupExtConfigViewModels() {
            Int32 numInputs = m_App.NumInputs;

            for (Int32 i = 0; i < numInputs; i += 1) {
                ExtInputConfigViewModel extInputConfigVM = CreateExtConfigViewModel(i);

                // Titles are 1-based for display: input 0 gets the title "1".
                extInputConfigVM.Title = (i + 1).ToString();
                extInputConfigVM.InputNum = i;
                extInputConfigVM.GrabFolder = (m_App.GrabFolderList != null && i < m_App.GrabFolderList.Count) ? m_App.GrabFolderList[i] : String.Empty;
                extInputConfigVM.RecordFolder = (m_App.RecordFolderList != null && i < m_App.RecordFolderList.Count) ? m_App.RecordFolderList[i] : String.Empty;
                extInputConfigVM.GrabFileName = (m_App.GrabFileNameList != null && i < m_App.GrabFileNameList.Count) ? m_App.GrabFileNameList[i] : String.Empty;
                extInputConfigVM.RecordFileName = (m_App.RecordFileNameList != null && i < m_App.RecordFileNameList.Count) ? m_App.RecordFileNameList[i] : String.Empty;
                extInputConfigVM.NDIRecorder = (m_App.NDIRecorderList != null && i < m_App.NDIRecorderList.Count) ? m_App.NDIRecorderList[i] : null;
                extInputConfigVM.Recorder = (m_App.RecordConfiguration != null && i < m_App.RecordConfiguration.Recorders.Count) ? m_App.RecordConfiguration.Recorders[i] : null;
                // The source-controller, audio, VU, network-output, procamp and auto-colour lists
                // are indexed without range checks; a list shorter than NumInputs throws here.
                extInputConfigVM.ExtInputVideoSourceController = m_App.ExtInputVideoSourceControllerList[i];
                extInputConfigVM.ExtInputAudioSourceController = m_App.ExtInputAudioSourceControllerList[i];
                extInputConfigVM.ExtOutputVideoSourceController = m_App.ExtOutputVideoSourceControllerList[i];
                extInputConfigVM.ExtOutputAudioSourceController = m_App.ExtOutputAudioSourceControllerList[i];
                extInputConfigVM.AudioStream = m_App.AudioControlConfiguration.Input[i];
                extInputConfigVM.AlphaMatteSourceInput = (m_App.AlphaMatteSourceInputList != null && i < m_App.AlphaMatteSourceInputList.Count) ? m_App.AlphaMatteSourceInputList[i] : null;
                // VULevel is the object from VuMeterSettings, and the padding below appends to its
                // Level list. For example, an input reporting 8 levels gets 8 more entries of the
                // minimum value so that 16 channels exist. GetVULevelsforInputs relies on this
                // when it reads up to NumChannels levels.
                extInputConfigVM.VULevel = m_App.VuMeterSettings.Input[i];

                // Pad the Vu meters up to the maximum channel count with the minimum value
                while (extInputConfigVM.VULevel.Level.Count < MAX_AUDIO_VU_CHANNELS) {
                    extInputConfigVM.VULevel.Level.Add(-59.8f);
                }

                extInputConfigVM.NetworkOutput = m_App.NetworkOutputConfiguration.Outputs[i];
                extInputConfigVM.Procamp = m_App.SwitcherInputSettings.PhysicalInputs[i].Procamp;
                extInputConfigVM.AutoColor = m_App.AutoColorSettings.InputConfigs[i];

                // One clipping flag per audio channel, all starting false; the length follows
                // NumChannels, not the padded VU count.
                extInputConfigVM.ShowClippingWarning = new ObservableCollection<Boolean>();
                for (Int32 c = 0; c < m_App.NumChannels; c++) {
                    extInputConfigVM.ShowClippingWarning.Add(false);

                }
                // Entries are appended in input order, which keeps the collection's positions
                // equal to InputNum.
                if (m_ExternalInputViewModels != null) {
                    m_ExternalInputViewModels.Add(extInputConfigVM);
                }
            }
        }

        /// <summary>
        /// Schedules a repaint of m_WpfWindowHwnd: InvalidateRect with the erase flag, then
        /// UpdateWindow to paint at once. The action is built once, and every later call only calls
        /// Defer with the new delay in milliseconds.
        /// </summary>
        public void DeferRefresh(int delay = 100) {
            if (m_DeferredRefresh == null) {
                m_DeferredRefresh = Modules2.Replay.WPF.DeferredAction.Create(() => {
                    NativeMethods.InvalidateRect(m_WpfWindowHwnd, IntPtr.Zero, true);
                    NativeMethods.UpdateWindow(m_WpfWindowHwnd);
                });
            }
            m_DeferredRefresh.Defer(TimeSpan.FromMilliseconds(delay));
        }

        /// <summary>
        /// Walks all input preview windows, skipping null and hidden ones. Only currentPreview gets
        /// true; every other visible preview gets false. Passing null therefore turns the
        /// mouse-over storyboards off on all of them.
        /// </summary>
        protected virtual void TogglePreviewWindowStoryboards(PreviewWindow currentPreview) {
            foreach (PreviewWindow preview in m_App.InputPreviewWindows) {
                // Only toggle the mouse over storyboards of visible previews
                if (null != preview && preview.IsVisible) {
                    preview.ToggleMouseStoryboards(preview == currentPreview);
                }
            }
        }

        /// <summary>
        /// Brings focus to this window. The main window is forced to the foreground when evilly is
        /// true, or when the active window is neither the main window nor this window's top-level
        /// ancestor. Activate and Focus then run in every case.
        /// </summary>
        public void SetFocusOnConnectWindow(bool evilly = false) {
            IntPtr hwnd = NativeMethods.GetActiveWindow();

            try {
                StringBuilder text = new StringBuilder(NativeMethods.GetWindowTextLength(hwnd) + 1);
                NativeMethods.GetWindowText(hwnd, text, text.Capacity);
            } catch {
            }

            // WindowInteropHelper.Handle is IntPtr.Zero until the main window's native window has
            // been created.
            IntPtr nameWindowHwnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;

            // GetParentHwnd returns the topmost ancestor, so a focused owner of this window also
            // counts as already active.
            if (evilly || (hwnd != nameWindowHwnd && hwnd != GetParentHwnd())) {
                try {
                    FrameWork.Display.CLR.Utilities.SetForegroundWindowEvil(nameWindowHwnd);
                }
                catch (FileNotFoundException) {
                    //if framework.display doesn't exist, do nothing
                }
            }

            Activate();
            Focus();
        }

        /// <summary>
        /// With no activePopup every tracked popup closes; otherwise every popup except activePopup
        /// closes. The loop runs over a copy of the list because closing a popup can run the close
        /// callback from HandlePopupActions, which removes it from m_OpenedPopups.
        /// </summary>
        public void CloseAllOpenedPopups(Popup activePopup = null) {
            foreach (Popup popup in new List<Popup>(m_OpenedPopups)) {
                if (activePopup != null) {
                    if (activePopup != popup) {
                        popup.IsOpen = false;
                    }
                }
                else {
                    popup.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Starts from this window's own handle and climbs parent handles until none is left. It
        /// returns the topmost ancestor, or the window's own handle when it has no parent.
        /// </summary>
        protected IntPtr GetParentHwnd() {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            IntPtr parent = IntPtr.Zero;

            while ((parent = Framework.UI.WpfUtilities.GetParent(hwnd)) != IntPtr.Zero) {
                hwnd = parent;
            }

            return hwnd;
        }

        /// <summary>
        /// Empties the switcher display's window list in one change block; it does nothing while
        /// m_SwitcherDisplaySettings is null.
        /// </summary>
        protected void ClearWindows() {
            if (m_SwitcherDisplaySettings == null) {
                return;
            }

            // ChangeBlock pattern used throughout this class: make the edits inside the do body,
            // then call Owner.ChangedAndSync(cb). While that returns false, the body runs again,
            // so the body must be safe to repeat.
            using (Framework.UI.Video.RootViewModel.ChangeBlock cb = new Framework.UI.Video.RootViewModel.ChangeBlock(m_SwitcherDisplaySettings)) {
                do {
                    // Removes from the end so that earlier indices never shift during removal.
                    while (m_SwitcherDisplaySettings.Windows.Count > 0) {
                        m_SwitcherDisplaySettings.RemoveFromList(m_SwitcherDisplaySettings.Windows.Count - 1, "Windows");
                    }
                }
                while (!m_SwitcherDisplaySettings.Owner.ChangedAndSync(cb));
            }
        }

        /// <summary>
        /// Opens the restart warning over m_App.Window and returns the dialog's DialogResult as it
        /// stands when OpenDialog returns.
        /// </summary>
        protected bool? ShowRebootWarningDialog() {
            WarningDialogModel WarningDialog = WarningDialogModel.OpenDialog(new WarningDialogModel("Warning", "System needs to be restarted for the new machine name to be in effect", "OK", Visibility.Visible) as Framework.UI.DialogModel, m_App.Window, Framework.UI.ClickAwayMode.Default, null, false, IntPtr.Zero, true, false, false) as WarningDialogModel;
            return WarningDialog.DialogResult;
        }

        /// <summary>
        /// The tab named in the message depends on the product type; an unlisted product type
        /// leaves the name empty. outputIndex must be a valid index into the network outputs.
        /// </summary>
        public bool? ShowRecordPathNotSetWarningDialog(int outputIndex) {
            String name = String.Empty;

            if (m_App.IsoProductType == IsoProductType.VMC1IN || m_App.IsoProductType == IsoProductType.Unknown) {
                name = Framework.UI.Localization.LocalizedString.GetStringResource("Output_Tab");
            }
            else if (m_App.IsoProductType == IsoProductType.IsoCorder) {
                name = Framework.UI.Localization.LocalizedString.GetStringResource("Source_Tab");
            }
            else if (m_App.IsoProductType == IsoProductType.VMC1OUT) {
                name = Framework.UI.Localization.LocalizedString.GetStringResource("Setup_Tab");
            }
            else if (m_App.IsoProductType == IsoProductType.VS4000) {
                name = Framework.UI.Localization.LocalizedString.GetStringResource("Record_Tab");
            }
            // The localized message takes two placeholders: {0} is the output's Id and {1} is the
            // tab name picked above.
            string message = string.Format(Framework.UI.Localization.LocalizedString.GetStringResource("RecordWarningMessageTxt"),
                 m_App.NetworkOutputConfiguration.Outputs[outputIndex].Id, name);
            WarningDialogModel warningDialog = WarningDialogModel.OpenDialog(new WarningDialogModel("Warning", message, "OK", Visibility.Visible) as Framework.UI.DialogModel, m_App.Window, Framework.UI.ClickAwayMode.Default, null, false, IntPtr.Zero, true, false, false) as WarningDialogModel;
            return warningDialog.DialogResult;
        }

        /// <summary>
        /// The window's warning texts go in its own resources, where the warnings read them; the
        /// derived windows' XAML adds its resources beside them.
        /// </summary>
        public TeldeFenWindow() {
            Resources["txt_AeroWarningMessage"] = "Desktop composition (Aero) is off, so the video previews may not show. Turn it on in the Windows display settings.";
            // {0} is replaced with the source name in ShowGrabPathNotSetWarningDialog.
            Resources["txt_GrabWarningMessage"] = "No grab folder is set for {0}.";
        }

        /// <summary>
        /// Reads the message text from this window's Resources under the key set in the
        /// constructor.
        /// </summary>
        protected void ShowAeroWarningDialog() {
            String text = this.Resources["txt_AeroWarningMessage"] as String;
            WarningDialogModel warningDialog = WarningDialogModel.OpenDialog(new WarningDialogModel("Warning", text, "OK", Visibility.Visible) as Framework.UI.DialogModel, m_App.Window, Framework.UI.ClickAwayMode.Default, null, false, IntPtr.Zero, true, false, false) as WarningDialogModel;
        }

        /// <summary>
        /// Formats the grab warning with name, for example "No grab folder is set for Cam1.", and
        /// shows it over m_App.Window.
        /// </summary>
        public void ShowGrabPathNotSetWarningDialog(String name) {
            String message = String.Format(this.Resources["txt_GrabWarningMessage"] as String, name);
            WarningDialogModel warningDialog = WarningDialogModel.OpenDialog(new WarningDialogModel("Warning", message, "OK", Visibility.Visible) as Framework.UI.DialogModel, m_App.Window, Framework.UI.ClickAwayMode.Default, null, false, IntPtr.Zero, true, false, false) as WarningDialogModel;
        }

        /// <summary>
        /// Builds the full-frame workspaces for the primary monitor, then a second set flagged
        /// non-primary when a secondary monitor is supported. For example, with 4 inputs, a Pgm
        /// return and a secondary monitor the list holds 2 × (4 + 1) = 10 workspaces, the first
        /// five primary.
        /// </summary>
        protected void InitFullFrameWorkspaces() {
            if (m_FullFrameWorkspaces == null) {
                return;
            }

            // One full set of full frame workspaces per monitor
            PopulateFullFrameWorkSpaces(m_FullFrameWorkspaces, true);
            if (m_App.SupportSecondaryMonitor) {
                PopulateFullFrameWorkSpaces(m_FullFrameWorkspaces, false);
            }
        }

        /// <summary>
        /// Appends one FullFrameWorkspace per input, tagged "0" to "N-1", and a "Net" workspace
        /// only when HasPgmReturn is set. All start unselected. Tag and preview tag are the same
        /// string, so workspaces and previews can be matched by text.
        /// </summary>
        protected void PopulateFullFrameWorkSpaces(List<WorkspaceBase> workspaces, bool isPrimary) {
            if (workspaces == null) {
                return;
            }
            for (int i = 0; i < m_App.NumInputs; i++) {
                FullFrameWorkspace fullFrame = new FullFrameWorkspace(this);
                fullFrame.Tag = i.ToString();
                fullFrame.IsPrimaryWorkspace = isPrimary;
                fullFrame.IsSelected = false;
                fullFrame.SetPreviewTag(i.ToString());
                workspaces.Add(fullFrame);
            }

            // We conditionally add the Pgm return window.
            if (m_App.HasPgmReturn) {
                FullFrameWorkspace net = new FullFrameWorkspace(this);
                net.Tag = "Net";
                net.IsPrimaryWorkspace = isPrimary;
                net.IsSelected = false;
                net.SetPreviewTag("Net");
                workspaces.Add(net);
            }
        }

        /// <summary>
        /// Selects the workspace list and button list for the chosen monitor. For each checked
        /// button, the first workspace whose Tag text matches becomes the content of that monitor.
        /// A button with IsChecked null counts as checked, and if several buttons are checked the
        /// last match wins. Any change is followed by a deferred repaint after 100 ms.
        /// </summary>
        public void SetDisplayWorkspace(Boolean primary) {
            var workspaces = primary ? m_InputWorkspaces : m_VgaWorkspaces;

            if (workspaces == null) {
                return;
            }

            foreach (var button in (primary ? m_PrimaryMonitorButtons : m_SecondaryMonitorButtons)) {
                // sanity
                if (button == null) {
                    continue;
                }

                if (button.IsChecked.GetValueOrDefault(true)) {
                    foreach (WorkspaceBase workspace in workspaces) {
                        if (button.Tag.ToString() != workspace.Tag.ToString()) {
                            continue;
                        }

                        if (primary) {
                            this.m_PrimaryInputContainer.Content = workspace;
                        }
                        else {
                            this.m_VgaScreen.Workspace = workspace;
                        }

                        break;
                    }
                }
            }

            DeferRefresh(100);
        }

        /// <summary>
        /// Fills the layout list for one monitor. With four inputs, the primary gets "Quad" and
        /// "NetInputs", the secondary gets "NetInputs" and "PgmOut", and both then get full-screen
        /// "0" to "N-1" and "Scopes". For example, 4 inputs on the primary give Quad, NetInputs, 0,
        /// 1, 2, 3, Scopes: 7 workspaces. Otherwise only the primary gets "Dual", "Landscape" and
        /// the full-screen set; the secondary list stays empty.
        /// </summary>
        protected void PopulateWorkSpaces(List<WorkspaceBase> workspaces, bool isPrimary) {
            if (workspaces == null) {
                return;
            }

            if (m_App.HasFourInputs) {
                // Primary input has separate input grids
                if (isPrimary) {
                    // Tags must match the Tag values of the monitor buttons for
                    // SetDisplayWorkspace to find these layouts.
                    WorkspaceBase quadView = new InputWorkspace_1_4(this);
                    quadView.Tag = "Quad";
                    workspaces.Add(quadView);

                    WorkspaceBase netQuadView = new NetProgramInputWorkspace_1_4(this);
                    netQuadView.Tag = "NetInputs";
                    workspaces.Add(netQuadView);
                }
                else {
                    WorkspaceBase netQuadView = new NetProgramInputWorkspace_1_4(this);
                    netQuadView.Tag = "NetInputs";
                    workspaces.Add(netQuadView);

                    // Secondary input has the "Net" tag that mirrors the Pgm console if we have it.
                    WorkspaceBase netVideoView = new VgaWorkspace_Net(this);
                    netVideoView.Tag = "PgmOut";
                    workspaces.Add(netVideoView);
                }

                // Full screen workspace for each input
                for (var i = 0; i < m_App.NumInputs; i++) {
                    // SetInputPreviewTag ties the full-screen workspace's preview to input i, the
                    // same number used as its Tag.
                    InputWorkspace_FullScreen inputWorkSpaceFullScreen = new InputWorkspace_FullScreen(this);
                    inputWorkSpaceFullScreen.Tag = i.ToString();
                    inputWorkSpaceFullScreen.SetInputPreviewTag(i);
                    workspaces.Add(inputWorkSpaceFullScreen);
                }

                WorkspaceBase scopesView = new VectorscopeWorkspace(this);
                scopesView.Tag = "Scopes";
                workspaces.Add(scopesView);
            }
            else if (isPrimary) {
                WorkspaceBase dualView = new InputWorkSpace_1_2(this);
                dualView.Tag = "Dual";
                workspaces.Add(dualView);

                WorkspaceBase dualView2 = new InputWorkspace_1_2_LandScape(this);
                dualView2.Tag = "Landscape";
                workspaces.Add(dualView2);


                // Full screen workspace for each input
                for (var i = 0; i < m_App.NumInputs; i++) {
                    InputWorkspace_FullScreen inputWorkSpaceFullScreen = new InputWorkspace_FullScreen(this);
                    inputWorkSpaceFullScreen.Tag = i.ToString();

                    inputWorkSpaceFullScreen.SetInputPreviewTag(i);

                    workspaces.Add(inputWorkSpaceFullScreen);
                }
            }
        }

        /// <summary>
        /// Saves every tracked preview. Input and net-input previews are stored with isScopes false
        /// and scope previews with true, matching how each kind is restored when it loads.
        /// </summary>
        protected void SerializePreviewWindowSettings() {
            foreach (PreviewWindow preview in m_App.InputPreviewWindows) {
                SavePreviewWindowSetting(preview, false);
            }

            foreach (PreviewWindow preview in m_NetInputPreviewWindows) {
                SavePreviewWindowSetting(preview, false);
            }

            foreach (PreviewWindow preview in m_ScopesPreviewWindows) {
                SavePreviewWindowSetting(preview, true);
            }
        }

        /// <summary>
        /// Writes one preview's state to the session handler. The key is built from the parent
        /// workspace list and the preview's Name, for example "PrimaryPreview1_Settings". A preview
        /// outside any workspace, or in a workspace from neither list, is not saved. A null
        /// isScopes is treated as a scope preview.
        /// </summary>
        protected void SavePreviewWindowSetting(PreviewWindow preview, bool? isScopes) {
            SessionHandler inst = SessionHandler.GetSessionHandler();
            String xmlName = String.Empty;

            // Make this key based off whether its Primary or VGA. Or set it off to the Input number.
            WorkspaceBase parentWorkspace = UiUtils.GetVisualParent<WorkspaceBase>(preview);
            if (parentWorkspace == null) {
                return;
            }

            if (m_InputWorkspaces.Contains(parentWorkspace)) {
                xmlName = "Primary" + preview.Name + "_Settings";
            }
            else if (m_VgaWorkspaces.Contains(parentWorkspace)) {
                xmlName = "Secondary" + preview.Name + "_Settings";
            }

            if (String.IsNullOrEmpty(xmlName)) {
                return;
            }

            // Scope previews store only the selected scope input; the colour tag is stored only
            // for the "waveform" and "vectorscope" previews.
            if (isScopes.GetValueOrDefault(true)) {
                inst.SetAttribute("ScopeInputNumber", preview.PreviousScopeInput.ToString(), xmlName); // Input numbers should be the same

                if (preview.Tag.ToString() == "waveform" || preview.Tag.ToString() == "vectorscope") {
                    VectorscopeWorkspace vectorscopeWorkspace = parentWorkspace as VectorscopeWorkspace;

                    // First needs at least one checked button in the colour panel, so this assumes
                    // the workspace always has a colour selected.
                    if (vectorscopeWorkspace != null) {
                        // Find the selected Radio Button
                        RadioButton checkedButton = vectorscopeWorkspace.ScopesColorPanel.Children.Cast<RadioButton>().First(x => x != null && x.IsChecked.GetValueOrDefault());

                        if (checkedButton != null) {
                            inst.SetAttribute("ScopeColorTag", checkedButton.Tag.ToString(), xmlName);
                        }
                    }
                }
            }
            else {
                // Input Preview Items for Preview windows
                inst.SetAttribute("IsCheckerboardVisible", preview.VideoSource.WindowSettings.Checkerboard.ToString(), xmlName);
                // Booleans are stored as their ToString text ("True"/"False"), which Boolean.Parse
                // reads back in RestorePreviewWindowSettings.
                inst.SetAttribute("IsCenterCrossVisible", preview.VideoSource.WindowSettings.CentreCross.ToString(), xmlName);
                inst.SetAttribute("Is43SafeArea", preview.VideoSource.WindowSettings.SafeArea43.ToString(), xmlName);
                inst.SetAttribute("IsSquareSafeArea", preview.VideoSource.WindowSettings.SafeAreaSquare.ToString(), xmlName);
                inst.SetAttribute("IsTitleSafeAreaVisible", preview.VideoSource.WindowSettings.TitleSafe.ToString(), xmlName);

                inst.SetAttribute("Has4ChannelsVuMeters", preview.Has4ChannelsVuMeters.ToString(), xmlName);
                inst.SetAttribute("Has8ChannelsVuMeters", preview.Has8ChannelsVuMeters.ToString(), xmlName);
                inst.SetAttribute("Has16ChannelsVuMeters", preview.Has16ChannelsVuMeters.ToString(), xmlName);

                // ShowPIP is stored as false when the preview has no PIP source.
                inst.SetAttribute("ShowPIP", (preview.PIPVideoSource != null) ? preview.PIPVideoSource.Enabled.ToString() : false.ToString(), xmlName);
            }
        }

        /// <summary>
        /// Mirror of SavePreviewWindowSetting, using the same key rule, so a preview must sit in
        /// the same workspace list it was saved from. A missing attribute falls back to a fixed
        /// default: the scope input falls back to 0, the colour to "Blue", overlay and VU flags to
        /// false except Has4ChannelsVuMeters, which falls back to true.
        /// </summary>
        protected void RestorePreviewWindowSettings(PreviewWindow preview, bool? isScopes) {
            SessionHandler inst = SessionHandler.GetSessionHandler();
            String xmlName = String.Empty;

            // Make this key based off whether its Primary or VGA. Or set it off to the Input number.
            WorkspaceBase parentWorkspace = UiUtils.GetVisualParent<WorkspaceBase>(preview);
            if (parentWorkspace == null) {
                return;
            }

            if (m_InputWorkspaces.Contains(parentWorkspace)) {
                xmlName = "Primary" + preview.Name + "_Settings";
            }
            else if (m_VgaWorkspaces.Contains(parentWorkspace)) {
                xmlName = "Secondary" + preview.Name + "_Settings";
            }

            if (String.IsNullOrEmpty(xmlName)) {
                return;
            }

            // Holder for string values we'll be parsing from the XML
            String attributeValueString = String.Empty;

            // A null isScopes takes the scope branch, as in SavePreviewWindowSetting.
            if (isScopes.GetValueOrDefault(true)) {
                attributeValueString = inst.GetAttribute("ScopeInputNumber", xmlName); // Input numbers should be the same
                // An absent or empty value selects input 0.
                preview.PreviousScopeInput = !String.IsNullOrEmpty(attributeValueString) ? Int32.Parse(attributeValueString) : 0;

                Int32 previewTagNum = 0;

                // Only previews with a numeric tag are re-selected. For example, tag "2" with a
                // stored scope input of 2 becomes selected, and any other stored value deselects
                // it.
                if (Int32.TryParse(preview.Tag.ToString(), out previewTagNum)) {
                    preview.IsSelected = (preview.PreviousScopeInput == previewTagNum);
                }

                // Restore the color preference
                if (preview.Tag.ToString() == "waveform" || preview.Tag.ToString() == "vectorscope") {
                    attributeValueString = inst.GetAttribute("ScopeColorTag", xmlName);
                    // When no colour was saved, "Blue" is used, which UpdateScopeColor maps to
                    // DeepSkyBlue.
                    String checkedTag = String.IsNullOrEmpty(attributeValueString) ? "Blue" : attributeValueString;

                    // Checking the radio button with the saved tag restores the visible selection
                    // in this workspace's colour panel.
                    VectorscopeWorkspace vectorscopeWorkspace = parentWorkspace as VectorscopeWorkspace;
                    if (vectorscopeWorkspace != null) {
                        // Find any radio button whose Tag == checkedTag and check it
                        foreach (RadioButton btn in vectorscopeWorkspace.ScopesColorPanel.Children.Cast<RadioButton>()) {
                            if (btn != null && btn.Tag.ToString() == checkedTag) {
                                btn.IsChecked = true;
                            }
                        }
                    }

                    // Applies the colour to every registered scope window, not just this one.
                    UpdateScopeColor(checkedTag);
                }
            }
            else {
                // Input Preview Items for Preview windows
                attributeValueString = inst.GetAttribute("IsCheckerboardVisible", xmlName);
                // Each overlay flag is read back separately; an absent value turns that overlay
                // off.
                preview.VideoSource.WindowSettings.Checkerboard = (!String.IsNullOrEmpty(attributeValueString)) ? Boolean.Parse(attributeValueString) : false;

                attributeValueString = inst.GetAttribute("IsCenterCrossVisible", xmlName);
                preview.VideoSource.WindowSettings.CentreCross = (!String.IsNullOrEmpty(attributeValueString)) ? Boolean.Parse(attributeValueString) : false;

                attributeValueString = inst.GetAttribute("Is43SafeArea", xmlName);
                preview.VideoSource.WindowSettings.SafeArea43 = (!String.IsNullOrEmpty(attributeValueString)) ? Boolean.Parse(attributeValueString) : false;

                attributeValueString = inst.GetAttribute("IsSquareSafeArea", xmlName);
                preview.VideoSource.WindowSettings.SafeAreaSquare = (!String.IsNullOrEmpty(attributeValueString)) ? Boolean.Parse(attributeValueString) : false;

                attributeValueString = inst.GetAttribute("IsTitleSafeAreaVisible", xmlName);
                preview.VideoSource.WindowSettings.TitleSafe = (!String.IsNullOrEmpty(attributeValueString)) ? Boolean.Parse(attributeValueString) : false;

                attributeValueString = inst.GetAttribute("Has4ChannelsVuMeters", xmlName);
                // Unlike the other flags, the 4-channel VU meter defaults to on when nothing was
                // saved.
                preview.Has4ChannelsVuMeters = (!String.IsNullOrEmpty(attributeValueString)) ? Boolean.Parse(attributeValueString) : true;

                attributeValueString = inst.GetAttribute("Has8ChannelsVuMeters", xmlName);
                preview.Has8ChannelsVuMeters = (!String.IsNullOrEmpty(attributeValueString)) ? Boolean.Parse(attributeValueString) : false;

                attributeValueString = inst.GetAttribute("Has16ChannelsVuMeters", xmlName);
                preview.Has16ChannelsVuMeters = (!String.IsNullOrEmpty(attributeValueString)) ? Boolean.Parse(attributeValueString) : false;

                attributeValueString = inst.GetAttribute("ShowPIP", xmlName);
                // The PIP state is left untouched when nothing was saved or the preview has no PIP
                // source.
                if (!String.IsNullOrEmpty(attributeValueString) && preview.PIPVideoSource != null) {
                    preview.PIPVideoSource.Enabled = Boolean.Parse(attributeValueString);
                }
            }
        }

        /// <summary>
        /// Sets the data context only when the popup has none, so an existing context is never
        /// replaced. inputIndex must be a valid view model index.
        /// </summary>
        protected virtual void SetupConfigPopupDataContext(Popup popup, int inputIndex) {
            // Both checks are needed: the first skips a popup already bound to this input's view
            // model, and the second leaves a popup bound to another context unchanged.
            if (popup.DataContext != m_ExternalInputViewModels[inputIndex] && popup.DataContext == null) {
                popup.DataContext = this.m_ExternalInputViewModels[inputIndex];
            }
        }

        /// <summary>
        /// Set the configuration popup for input previews and scopes.
        /// </summary>
        /// <param name="preview"></param>
        protected void SetConfigurationPopup(PreviewWindow preview) {
            if (preview == null) {
                return;
            }

            // Input previews and scopes use the m_SetupConfigPopup member
            Popup popup = null;

            // Any other preview type gets null, which clears a popup set earlier.
            if (preview is InputVideoPreview || preview is WaveformVectorscopeControl) {
                popup = this.SetupConfigPopup;
            }

            preview.ConfigurationPopup = popup;
        }

        /// <summary>
        /// Builds a wildcard path for the next grab of an input. It uses the input's grab folder,
        /// optionally a "Capture" subfolder, and a numbered base name. For example, folder
        /// "D:\Grabs", name "Cam1", subfolder on and a counter of 1 with no files yet give
        /// "D:\Grabs\Capture\Cam1 (1) .*". It returns an empty string when the folder or name is
        /// empty, when the folder is not a directory, or when any step throws (an out-of-range
        /// previewNum or a missing folder).
        /// </summary>
        public String GetGrabPath(Int32 previewNum, String name, bool doCaptureSubDir) {
            try {
                String src = this.ExternalInputViewModels[previewNum].GrabFolder;

                // File.GetAttributes throws for a path that does not exist, which the catch turns
                // into an empty result.
                if (!String.IsNullOrEmpty(src) && !String.IsNullOrEmpty(name) && (File.GetAttributes(src) & FileAttributes.Directory) == FileAttributes.Directory) {
                    String destPath = src;
                    if (doCaptureSubDir) {
                        destPath = Path.Combine(src, "Capture");
                    }
                    // Creates the target folder, including the "Capture" subfolder, before
                    // FindNextFilename lists its files.
                    if (!Directory.Exists(destPath)) {
                        Directory.CreateDirectory(destPath);
                    }

                    String actualFilename = name;

                    // Use the next free name, with any extension
                    src = FindNextFilename(destPath, actualFilename) + ".*";
                    // The ".*" ending leaves the extension open; the caller hands this path on as
                    // the snapshot filename.
                    return src;
                }
            }
            catch {
                return String.Empty;
            }

            return String.Empty;
        }

        private String FindNextFilename(String rootpath) {
            String filename;

            lock (m_SyncObject) {
                do {
                    filename = String.Format("Capture {0:00000} ", m_grabIncrement++);
                }
                while (Directory.GetFiles(rootpath, filename + "*.*").Length >= 1);

                filename = Path.Combine(rootpath, filename);
            }

            return filename;
        }

        /// <summary>
        /// Tries "name (n) " with the shared counter until no file in rootpath starts with that
        /// prefix, then returns rootpath combined with it, trailing space included. The counter is
        /// not advanced on success, so calls repeat the same number until a file with that prefix
        /// exists. A zero counter gives "name " with no suffix.
        /// </summary>
        private String FindNextFilename(String rootpath, String filename) {
            lock (m_SyncObject) {
                do {
                    String fname = String.Format("{0}{1} ", filename, m_grabIncrement == 0 ? String.Empty : String.Format(" ({0})", m_grabIncrement));
                    // The "*.*" pattern makes any existing file with this prefix, whatever its
                    // extension, count as taken.
                    if (Directory.GetFiles(rootpath, fname + "*.*").Length < 1) {
                        filename = Path.Combine(rootpath, fname);
                        break;
                    }

                    m_grabIncrement++;
                }
                while (true);
            }

            return filename;
        }

        /// <summary>
        /// Adds one snapshot request to the network snapshot settings. Nothing happens unless ip,
        /// name and path are all non-empty. The request records the file path, the network address,
        /// the source name, defielding and −1 resolutions.
        /// </summary>
        public void SetNetworkSnapShotFC4Settings(String ip, String name, String path) {
            if (String.IsNullOrEmpty(ip) || String.IsNullOrEmpty(name) || String.IsNullOrEmpty(path)) {
                // Without the NDI source address snapshots won't work
                return;
            }
            // The snapshot item is added inside the ChangeBlock retry loop described in
            // ClearWindows.
            using (Framework.UI.Video.RootViewModel.ChangeBlock cb = new Framework.UI.Video.RootViewModel.ChangeBlock(m_App.NetworkSnapshotSettings)) {
                do {
                    if (!String.IsNullOrEmpty(ip)) {
                        Framework.UI.Video.Network.Snapshot ss = m_App.NetworkSnapshotSettings.AddDefaultItemToList("Snapshots") as Framework.UI.Video.Network.Snapshot;
                        if (ss != null) {
                            // Make sure the base directory exists! Do NOT append the filename here!
                            String base_directory = Path.GetDirectoryName(path);
                            // Path.GetDirectoryName strips the last segment:
                            // "D:\Grabs\Capture\Cam1 (1) .*" gives "D:\Grabs\Capture", which is
                            // created if it does not exist.
                            if (!Directory.Exists(base_directory)) {
                                Directory.CreateDirectory(base_directory);
                            }

                            ss.Filename = path;
                            ss.XRes = -1;   // makes new file
                            ss.YRes = -1;
                            ss.Defield = true;
                            ss.IPAddress = ip;
                            ss.NDIName = name;
                        }
                    }
                }
                while (!m_App.NetworkSnapshotSettings.Owner.ChangedAndSync(cb));
            }
        }

        /// <summary>
        /// Sends the VU setup only when at least one input produced an element.
        /// </summary>
        protected void SetupSwitcherVuXML() {
            // Setup the vu commands for the input sources
            String vuXML = GetVULevelsforInputs();
            if (!String.IsNullOrEmpty(vuXML)) {
                SendSwitcherVuXMLCommand(vuXML);
            }
        }

        /// <summary>
        /// Builds one XML document listing every input's channel levels and mute states, shaped
        /// like &lt;levels&gt;&lt;input num="0" ch0="…" ch0_mute="…" …/&gt;&lt;/levels&gt;. Each
        /// stored level is converted from dB to a ratio before it is written. Level and Mute must
        /// hold at least NumChannels entries per input. With no view models the result is an empty
        /// string.
        /// </summary>
        protected String GetVULevelsforInputs() {
            XElement levels = new XElement("levels");

            foreach (ExtInputConfigViewModel extInputConfigVM in ExternalInputViewModels) {
                XElement input = new XElement("input",
                    new XAttribute("num", extInputConfigVM.InputNum));

                for (Int32 channel = 0; channel < m_App.NumChannels; channel++) {
                    // Stored VU levels are decibel values; AudioUtilities.DBToRatio converts each
                    // one to a ratio before it goes into the attribute.
                    input.Add(new XAttribute(String.Format("ch{0}", channel.ToString()), AudioUtilities.DBToRatio(extInputConfigVM.VULevel.Level[channel]))); // Convert them to ratios
                    input.Add(new XAttribute(String.Format("ch{0}_mute", channel.ToString()), extInputConfigVM.AudioStream.Mute[channel]));
                }

                levels.Add(input);
            }

            // No levels added - return an empty string
            if (!levels.HasElements) {
                // An empty string here tells SetupSwitcherVuXML to send nothing.
                return String.Empty;
            }

            return levels.ToString();
        }

        /// <summary>
        /// The message is created from the XML text, sent to the switcher VU destination and
        /// disposed by the using block.
        /// </summary>
        protected void SendSwitcherVuXMLCommand(String vuXML) {
            using (FrameWork.Communication3.CLR.Xml xmlMessage = new FrameWork.Communication3.CLR.Xml(vuXML)) {
                xmlMessage.Send(SWITCHER_VU_DEST_NAME);
            }
        }
        /// <summary>
        /// Subscribes only when a media controller exists; the handler is attached again on every
        /// call.
        /// </summary>
        protected void SetMediaControllerMediaAddedEvents() {
            if (m_App.Controllers.MediaController != null) {
                m_App.Controllers.MediaController.MediaAddedEvent += OnMediaControllerMediaAddedEvent;
            }
        }

        /// <summary>
        /// Applies each input video controller's current selection once, then listens for later
        /// changes.
        /// </summary>
        protected void HandleExtInputVideoSourceChanges() {
            for (int i = 0; i < m_App.ExtInputVideoSourceControllerList.Count; i++) {
                Components.UI.Ext.ExternalInputSourceController source = m_App.ExtInputVideoSourceControllerList[i];
                ProcessVideoSourceChanged(source);

                // Removing before adding keeps exactly one subscription per controller when this
                // method runs more than once. The three methods below follow the same pattern.
                source.SelectedSourceChanged -= OnVideoSourceChanged;
                source.SelectedSourceChanged += OnVideoSourceChanged;
            }
        }

        /// <summary>
        /// Same as HandleExtInputVideoSourceChanges, for the input audio controllers.
        /// </summary>
        protected void HandleExtInputAudioSourceChanges() {
            for (int i = 0; i < m_App.ExtInputAudioSourceControllerList.Count; i++) {
                Components.UI.Ext.ExternalInputSourceController source = m_App.ExtInputAudioSourceControllerList[i];
                ProcessAudioSourceChanged(source);

                source.SelectedSourceChanged -= OnAudioSourceChanged;
                source.SelectedSourceChanged += OnAudioSourceChanged;
            }
        }

        /// <summary>
        /// Same pattern, for the output video controllers.
        /// </summary>
        protected void HandleExtOutputVideoSourceChanges() {
            for (int i = 0; i < m_App.ExtOutputVideoSourceControllerList.Count; i++) {
                Components.UI.Ext.ExternalOutputSourceController source = m_App.ExtOutputVideoSourceControllerList[i];
                ProcessOutputVideoSourceChanged(source);

                source.SelectedSourceChanged -= OnOutputVideoSourceChanged;
                source.SelectedSourceChanged += OnOutputVideoSourceChanged;
            }
        }

        /// <summary>
        /// Same pattern, for the output audio controllers.
        /// </summary>
        protected void HandleExtOutputAudioSourceChanges() {
            for (int i = 0; i < m_App.ExtOutputAudioSourceControllerList.Count; i++) {
                Components.UI.Ext.ExternalOutputSourceController source = m_App.ExtOutputAudioSourceControllerList[i];
                ProcessOutputAudioSourceChanged(source);

                source.SelectedSourceChanged -= OnOutputAudioSourceChanged;
                source.SelectedSourceChanged += OnOutputAudioSourceChanged;
            }
        }

        /// <summary>
        /// Registers open and close callbacks with PopupHelper, keyed by this window's hash code,
        /// so that m_OpenedPopups follows the popups' state. An open popup is appended each time it
        /// opens; on close, every copy of it is removed.
        /// </summary>
        protected void HandlePopupActions() {
            // Track the popups as they open and close
            PopupHelper.ListOfActions2PerformWhenIsOpened.Add(this.GetHashCode(),
                (Popup popup) => {
                    m_OpenedPopups.Add(popup);
                });

            PopupHelper.ListOfActions2PerformWhenIsClosed.Add(this.GetHashCode(),
                (Popup popup, bool mouse) => {
                    // Remove it from our list
                    if (m_OpenedPopups.Contains(popup)) {
                        // RemoveAll also clears duplicates left by repeated open callbacks.
                        m_OpenedPopups.RemoveAll(p => p == popup);
                    }
                });
        }

        /// <summary>
        /// Keeps at most four non-follow media file sources. While more than four exist, it looks
        /// for the MediaFileModel entry named like the first media source. That entry is removed
        /// only if no input video controller's current source has that name. At most one entry goes
        /// per call: with five sources and an unused first one, one removal leaves four. If that
        /// source is in use, nothing is removed.
        /// </summary>
        public void RemoveMediaFileIfNecessary(Framework.UI.Video.ThreadSafeObservableCollection<ExternalSourceModel> extSources) {
            // Follow entries are excluded, so only directly selected media files count toward the
            // limit of four.
            List<ExternalSourceModel> mediaSources = extSources.Where(x => x != null && x.InputSourceType == InputSourceType.MediaFile && !x.IsFollow).ToList();

            // Only keep 4 media sources at a time
            for (int i = 0; i < extSources.Count && mediaSources.Count > 4; i++) {
                // If the extSources are pointing at MediaFileModels
                if (extSources[i].GetType() == typeof(MediaFileModel)) {
                    // And not used by the input video controllers
                    bool mediaIsUsed = m_App.ExtInputVideoSourceControllerList.Any(x => x != null && x.CurrentExternalSource != null && (x.CurrentExternalSource as ExternalSourceModel).Name == mediaSources[0].Name);

                    // Matching is by Name, so any MediaFileModel with the same name as the first
                    // media source is the one removed.
                    if (mediaSources[0].Name == (extSources[i] as MediaFileModel).Name && mediaIsUsed == false) {
                        extSources.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the combo format only when the current source is an ExternalSourceModel. The
        /// three wrappers below do the same for the other controllers.
        /// </summary>
        private void ConfigureInputVideoConnectionType(ExternalInputSourceController videoCtrl) {
            if (!(videoCtrl.CurrentExternalSource is ExternalSourceModel)) {
                return;
            }

            SetInputSourceComboFormatType(videoCtrl);
        }

        private void ConfigureExtOutputVideoConnectionType(ExternalOutputSourceController videoCtrl) {
            if (!(videoCtrl.CurrentExternalSource is ExternalSourceModel)) {
                return;
            }

            SetOutputSourceComboFormatType(videoCtrl);
        }

        private void ConfigureInputAudioConnectionType(ExternalInputSourceController audioCtrl) {
            if (!(audioCtrl.CurrentExternalSource is ExternalSourceModel)) {
                return;
            }

            SetInputSourceComboFormatType(audioCtrl);
        }

        private void ConfigureExtOutputAudioConnectionType(ExternalOutputSourceController audioCtrl) {
            if (!(audioCtrl.CurrentExternalSource is ExternalSourceModel)) {
                return;
            }

            SetOutputSourceComboFormatType(audioCtrl);
        }

        /// <summary>
        /// Sets the combo format shown for an input's current source from its selected source type.
        /// An NDI source becomes Audio or Video according to its entity type. A follow source
        /// copies the followed source's kind, and a followed type other than test pattern, media or
        /// NDI leaves its format unchanged. Unlisted types become None, and a None selection
        /// returns without any change.
        /// </summary>
        private void SetInputSourceComboFormatType(ExternalInputSourceController extInputSrcController) {
            ExternalSourceModel externalSourceModel = extInputSrcController.CurrentExternalSource as ExternalSourceModel;
            Components.UI.Ext.InputSourceType srcType = extInputSrcController.GetSelectedSourceType();

            if (externalSourceModel == null || srcType == InputSourceType.None) {
                return;
            }

            switch (srcType) {
                case InputSourceType.TestPattern:
                    externalSourceModel.ComboFormatType = ComboFormatType.TestPattern;
                    break;
                case InputSourceType.NDI:
                    NDISourceModel ndiSourceModel = extInputSrcController.CurrentExternalSource as NDISourceModel;
                    ndiSourceModel.ComboFormatType = (ndiSourceModel.Type == Components.UI.Services.Interfaces.Entities.TypeEnum.Audio) ? ComboFormatType.Audio : ComboFormatType.Video;
                    break;
                case InputSourceType.MediaFile:
                    externalSourceModel.ComboFormatType = ComboFormatType.MediaFile;
                    break;
                case InputSourceType.Follow:
                    FollowInputModel followInputModel = externalSourceModel as FollowInputModel;
                    if (followInputModel.InputSourceType == InputSourceType.TestPattern) {
                        followInputModel.ComboFormatType = ComboFormatType.TestPattern;
                    }
                    else if (followInputModel.InputSourceType == InputSourceType.MediaFile) {
                        followInputModel.ComboFormatType = ComboFormatType.MediaFile;
                    }
                    else if (followInputModel.InputSourceType == InputSourceType.NDI) {
                        followInputModel.ComboFormatType = (followInputModel.Type == Components.UI.Services.Interfaces.Entities.TypeEnum.Audio) ? ComboFormatType.Audio : ComboFormatType.Video;
                    }
                    break;
                default:
                    externalSourceModel.ComboFormatType = ComboFormatType.None;
                    break;
            }
        }

        /// <summary>
        /// Output counterpart with fewer cases: test pattern, follow (test pattern or None) and
        /// everything else set to None. A follow source of any other kind keeps its format. Unlike
        /// the input version, a None selection reaches the default branch and is set to None.
        /// </summary>
        private void SetOutputSourceComboFormatType(ExternalOutputSourceController extOutputSrcController) {
            ExternalSourceModel externalSourceModel = extOutputSrcController.CurrentExternalSource as ExternalSourceModel;
            Components.UI.Ext.InputSourceType srcType = extOutputSrcController.GetSelectedSourceType();

            if (externalSourceModel == null) {
                return;
            }

            switch (srcType) {
                case InputSourceType.TestPattern:
                    externalSourceModel.ComboFormatType = ComboFormatType.TestPattern;
                    break;
                case InputSourceType.Follow:
                    FollowInputModel followInputModel = externalSourceModel as FollowInputModel;
                    if (followInputModel.InputSourceType == InputSourceType.TestPattern) {
                        followInputModel.ComboFormatType = ComboFormatType.TestPattern;
                    }
                    else if (followInputModel.InputSourceType == InputSourceType.None) {
                        followInputModel.ComboFormatType = ComboFormatType.None;
                    }
                    break;
                default:
                    externalSourceModel.ComboFormatType = ComboFormatType.None;
                    break;
            }
        }

        /// <summary>
        /// Handles a new video source on one input, found through the controller's SwitcherIn. It
        /// first makes the input's audio side follow the new video: the matching follow entry takes
        /// the new source type and the audio controller's first followed selection becomes the
        /// video source. Then, for an index with an output controller, it updates the output follow
        /// formats, alpha, latency, combo formats and whether the local network output is enabled.
        /// It returns early when the audio controller is missing, there is no source, or the type
        /// is None.
        /// </summary>
        protected virtual void ProcessVideoSourceChanged(Components.UI.Ext.ExternalInputSourceController video_ctrl) {
            int inputIndex = video_ctrl.SwitcherIn;
            Components.UI.Ext.ExternalInputSourceController audio_ctrl = m_App.ExtInputAudioSourceControllerList[inputIndex];
            if (audio_ctrl == null) {
                return;
            }

            Object extSrc = video_ctrl.CurrentExternalSource;
            Components.UI.Ext.InputSourceType enumType = video_ctrl.GetSelectedSourceType();

            if (extSrc == null || enumType == InputSourceType.None) {
                return;
            }

            if (audio_ctrl.ExtInputVM.ExtInSourceList.Count > 0) {
                // Only follow entries in the audio controller's list are considered; the first one
                // following this input is updated, and the loop then stops.
                List<ExternalSourceModel> followsToUpdate = audio_ctrl.ExtInputVM.ExtInSourceList.Where(x => x != null && x.GetType() == typeof(FollowInputModel) && x.IsFollow).ToList();
                for (Int32 extInputIndex = 0; extInputIndex < followsToUpdate.Count; extInputIndex++) {
                    FollowInputModel followInput = followsToUpdate[extInputIndex] as FollowInputModel;

                    if (followInput == null || followInput.FollowingIndex == inputIndex) {
                        followInput.InputSourceType = enumType;
                        break;
                    }
                }
            }

            // The audio controller keeps the followed video source in slot 0; it is replaced only
            // when the reference differs and added when the list is empty.
            if (audio_ctrl.FollowedSourceSelections.Count > 0) {
                if (audio_ctrl.FollowedSourceSelections[0] != extSrc) {
                    audio_ctrl.FollowedSourceSelections[0] = extSrc;
                }
            }
            else {
                audio_ctrl.FollowedSourceSelections.Add(extSrc);
            }

            // The range check covers the output controller list only; the network output list is
            // range-checked again below.
            if (inputIndex >= 0 && inputIndex < m_App.ExtOutputVideoSourceControllerList.Count) {
                // Set follow formats based on input source type from connection combos
                m_App.ExtOutputVideoSourceControllerList[inputIndex].SetExternalOutputFC3OnInputSourceChange(inputIndex);

                // Alpha matte use is switched on only for a local hardware source (exactly
                // ExternalInputModel) and off for every other source type.
                SetActAsAlphaFor(inputIndex, extSrc.GetType() == typeof(ExternalInputModel));

                if (m_App.SupportsVideoLatency) {
                    video_ctrl.ProcessLatencyChanges(true);
                }

                ConfigureInputVideoConnectionType(video_ctrl);
                ConfigureInputAudioConnectionType(audio_ctrl);

                // The local output is enabled for local sources, or always when EnableAllLocalNDIOutputs is set
                if (inputIndex >= 0 && inputIndex < m_App.NetworkOutputConfiguration.Outputs.Count) {
                    // For example, a source whose DisplayCategory is anything other than "Local"
                    // disables this input's network output, unless EnableAllLocalNDIOutputs forces
                    // it on.
                    m_App.NetworkOutputConfiguration.Outputs[inputIndex].IsEnabled = m_App.EnableAllLocalNDIOutputs || ((extSrc as ExternalSourceModel).DisplayCategory == "Local");
                }
            }
        }

        /// <summary>
        /// Refreshes latency, when supported, and the combo format for an input's audio source. A
        /// null controller, a non-ExternalSourceModel source or a None selection changes nothing.
        /// </summary>
        protected virtual void ProcessAudioSourceChanged(Components.UI.Ext.ExternalInputSourceController audio_ctrl) {
            if (audio_ctrl == null) {
                return;
            }

            ExternalSourceModel currSource = audio_ctrl.CurrentExternalSource as ExternalSourceModel;
            Components.UI.Ext.InputSourceType enumType = audio_ctrl.GetSelectedSourceType();

            if (currSource == null || enumType == InputSourceType.None) {
                return;
            }

            if (m_App.SupportsAudioLatency) {
                audio_ctrl.ProcessLatencyChanges(false);
            }

            ConfigureInputAudioConnectionType(audio_ctrl);
        }

        /// <summary>
        /// Output counterpart of ProcessVideoSourceChanged. It indexes the output audio controllers
        /// by the video controller's InputNum, mirrors the video source into the audio controller's
        /// first follow slot, then refreshes both combo formats.
        /// </summary>
        protected virtual void ProcessOutputVideoSourceChanged(Components.UI.Ext.ExternalOutputSourceController video_ctrl) {
            int outputIndex = video_ctrl.InputNum;
            Components.UI.Ext.ExternalOutputSourceController audio_ctrl = m_App.ExtOutputAudioSourceControllerList[outputIndex];
            if (audio_ctrl == null) {
                return;
            }
            Object extSrc = video_ctrl.CurrentExternalSource;
            if (extSrc == null) {
                return;
            }

            if (audio_ctrl.FollowOutSourceSelections.Count > 0) {
                if (audio_ctrl.FollowOutSourceSelections[0] != extSrc) {
                    audio_ctrl.FollowOutSourceSelections[0] = extSrc;
                }
            }
            else {
                audio_ctrl.FollowOutSourceSelections.Add(extSrc);
            }

            ConfigureExtOutputVideoConnectionType(video_ctrl);
            ConfigureExtOutputAudioConnectionType(audio_ctrl);
        }

        /// <summary>
        /// Refreshes the combo format of an output audio source whose current source is an
        /// ExternalSourceModel.
        /// </summary>
        protected virtual void ProcessOutputAudioSourceChanged(Components.UI.Ext.ExternalOutputSourceController audio_ctrl) {
            if (audio_ctrl == null) {
                return;
            }

            ExternalSourceModel currSource = audio_ctrl.CurrentExternalSource as ExternalSourceModel;
            Components.UI.Ext.InputSourceType enumType = audio_ctrl.GetSelectedSourceType();

            if (currSource == null) {
                return;
            }

            ConfigureExtOutputAudioConnectionType(audio_ctrl);
        }

        /// <summary>
        /// Switches alpha-matte use for one input. It does nothing when the matte list is missing,
        /// the index is out of range, the entry is null, or alpha is not enabled on that matte.
        /// </summary>
        protected void SetActAsAlphaFor(int idNum, bool enable) {
            if (m_App.AlphaMatteSourceInputList == null || !(0 <= idNum && idNum < m_App.AlphaMatteSourceInputList.Count)) {
                return;
            }

            Components.UI.Ext.AlphaMatteSourceInput matte = m_App.AlphaMatteSourceInputList[idNum];
            if (matte == null || !matte.HasAlphaEnabled) {
                return;
            }

            matte.ActAsAlpha(enable);
        }

        /// <summary>
        /// Maps a colour tag to the trace colour of every registered waveform and vectorscope. Tags
        /// "Orange", "Blue" (DeepSkyBlue), "Green" and "White" set a fixed colour. "FullColor"
        /// shows the source video's colours and keeps white as the trace colour, and an unknown tag
        /// gives white without full colour.
        /// </summary>
        protected void UpdateScopeColor(String color_tag) {
            Color colorValue = Color.FromRgb(255, 255, 255);
            bool fullColor = false;

            if (color_tag == "Orange") {
                colorValue = Brushes.Orange.Color;
            }
            else if (color_tag == "Blue") {
                colorValue = Brushes.DeepSkyBlue.Color;
            }
            else if (color_tag == "Green") {
                colorValue = Brushes.Green.Color;
            }
            else if (color_tag == "White") {
                colorValue = Brushes.White.Color;
            }
            else if (color_tag == "FullColor") {
                fullColor = true;
            }

            // Only WaveformVectorscopeControl windows are updated, and only those tagged
            // "vectorscope" or "waveform".
            foreach (PreviewWindow w in m_ScopesPreviewWindows) {
                if (w == null || !(w is WaveformVectorscopeControl)) {
                    continue;
                }

                WaveformVectorscopeControl scopes = w as WaveformVectorscopeControl;

                if (scopes.Tag.ToString() == "vectorscope") {
                    scopes.Scopes.Vectorscope.ShowSourceVideoColors = fullColor;
                    scopes.Scopes.Vectorscope.Color.NetColor = colorValue;
                }
                else if (scopes.Tag.ToString() == "waveform") {
                    scopes.Scopes.Waveform.ShowSourceVideoColors = fullColor;
                    scopes.Scopes.Waveform.Color.NetColor = colorValue;
                }
            }
        }

        /// <summary>
        /// Substring match on process names: "Cap" would match a process named "Capture". It
        /// returns true on the first match.
        /// </summary>
        protected bool IsProcessOpen(String name) {
            foreach (Process clsProcess in Process.GetProcesses()) {
                if (clsProcess.ProcessName.Contains(name)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reloads per-input state from the session's "input_config/rows" element. Rows are matched
        /// to view models by position, and any extra rows or view models are left alone: with 4
        /// view models and 3 rows, only the first three are loaded. A missing element or rows node
        /// leaves everything unchanged.
        /// </summary>
        protected void DeserializeInputNameChanges() {
            XElement inputConfigElement = SessionHandler.GetSessionHandler().GetXmlElement("input_config");
            if (inputConfigElement == null) {
                return;
            }

            XElement rowsElement = inputConfigElement.Element("rows");
            if (rowsElement == null) {
                return;
            }

            XElement[] rows = rowsElement.Elements("input_config_row").ToArray();
            for (int i = 0; i < Math.Min(m_ExternalInputViewModels.Count, rows.Length); i++) {
                m_ExternalInputViewModels[i].LoadState(rows[i]);
            }
        }

        /// <summary>
        /// Writes one input_config_row per view model, in collection order, so that
        /// DeserializeInputNameChanges can pair them again by position.
        /// </summary>
        protected void SerializeInputNameChanges() {
            XElement inputConfigElement = new XElement("input_config", new XElement("rows", m_ExternalInputViewModels.Select(x => x.SaveState())));
            SessionHandler.GetSessionHandler().SetXmlElement(inputConfigElement);
        }

        /// <summary>
        /// Posts a high-priority notice when the input's record path contains the system drive's
        /// root. The path comes from the NDI recorder model or the standard recorder, according to
        /// which recorder type is in use. For example, a system directory under "C:\" and a record
        /// path "C:\Rec\a.mov" trigger the notice. A missing recorder or model returns quietly, and
        /// any exception is swallowed.
        /// </summary>
        protected void ShowRecordWarningOnRootDrive(int inputIndex) {
            String recordPath = String.Empty;

            if (m_App.UsingNDIRecorder) {
                NDIRecorder ndiRecorder = m_ExternalInputViewModels[inputIndex].NDIRecorder;
                if (ndiRecorder == null) {
                    return;
                }
                NDIRecorderModel ndiRecordModel = ndiRecorder.NDIRecordModel;
                if (ndiRecordModel == null) {
                    return;
                }
                recordPath = ndiRecordModel.RecordPath;
            }
            else {
                Recorder recorder = m_ExternalInputViewModels[inputIndex].Recorder;
                if (recorder == null) {
                    return;
                }
                recordPath = recorder.Path;
            }

            try {
                // GetPathRoot of the system directory yields the root of the Windows drive, such
                // as "C:\".
                string path = System.IO.Path.GetPathRoot(System.Environment.SystemDirectory);

                if (!String.IsNullOrEmpty(recordPath) && (recordPath.Contains(path))) {
                    String message = "Please note: the system drive can be used for brief tests, but is not suitable\r\nfor normal capture purposes. Please select an external storage volume.";
                    NotificationSystem.Instance.AddMessage(message, PriorityLevel.High, false, false);
                }
            }
            catch { }
        }

        /// <summary>
        /// Starts the 30-second drive check when a recording starts. When one stops, the timer
        /// keeps running while any recorder of the active type is still recording. Once none is,
        /// the timer stops and the per-drive warning flags are cleared, so the next recording
        /// session can warn again.
        /// </summary>
        public void UpdateDrivesTimer(bool recording) {
            // A recorder counts as active only with a non-null path, CanRecord and IsRecording all
            // true; the same test is used in UpdateDrivesHandler.
            bool anyRecording = m_App.UsingNDIRecorder
                    ? m_App.NDIRecorderList.Where(r => r.NDIRecordModel != null && r.NDIRecordModel.RecordPath != null && r.NDIRecordModel.CanRecord && r.NDIRecordModel.IsRecording).Any()
                    : m_App.RecordConfiguration.Recorders.Where(r => r.Path != null && r.CanRecord && r.IsRecording).Any();

            if (recording) {
                if (m_updateDrivesTimer == null) {
                    m_updateDrivesTimer = new DispatcherTimer(TimeSpan.FromSeconds(30), DispatcherPriority.Background, UpdateDrivesHandler, this.Dispatcher);
                }

                lock (m_updateDrivesTimer) {
                    m_updateDrivesTimer.Start();
                }
            }
            else {
                // Another recorder is still active, so the timer and warning flags are left as
                // they are.
                if (anyRecording) return;

                if (m_updateDrivesTimer != null) {
                    lock (m_updateDrivesTimer) {
                        m_updateDrivesTimer.Stop();
                    }
                }
                lock (m_recordingDrivesWarningSent) {
                    m_recordingDrivesWarningSent.Clear();
                }
            }
        }

        /// <summary>
        /// Posts Message with errLvl to the notification system only when bNotificationSystem is
        /// true.
        /// </summary>
        protected void ShowWarning(Boolean bShowRecConfigWarning, String Message, Boolean bNotificationSystem, PriorityLevel errLvl) {
            if (bNotificationSystem) {
                NotificationSystem.Instance.AddMessage(Message, errLvl, false, false);
            }
        }

        /// <summary>
        /// Sets an input's recorder path from its record folder and file name, adding ".mov" when
        /// the name has no extension. For example, "D:\Rec" and "cam1" give "D:\Rec\cam1.mov",
        /// while "cam1.mxf" is kept. Invalid or null parts post a notice and leave the recorder
        /// unchanged.
        /// </summary>
        protected void SetNetworkOutputRecordPath(ExtInputConfigViewModel extInputconfigVM) {
            if (extInputconfigVM == null) {
                return;
            }

            Int32 inputIndex = extInputconfigVM.InputNum;
            String recPath = extInputconfigVM.RecordFolder;
            String recName = extInputconfigVM.RecordFileName;
            String fooPath = String.Empty;

            try {
                // Filenames without an extension get the .mov extension
                fooPath = Path.Combine(recPath, recName);
                // Path.GetExtension returns an empty string when the name has no extension, which
                // is the only case that gets ".mov".
                if (String.IsNullOrEmpty(Path.GetExtension(fooPath))) {
                    fooPath += ".mov";
                }
            }
            catch {
                // If the recPath or recName is invalid, send a message to the notification system
                String message = String.Format("Could not create file {0} for recording {1}", fooPath, inputIndex + 1);
                // fooPath is still empty here when Path.Combine itself threw.
                NotificationSystem.Instance.AddMessage(message, false, false);
                return;
            }

            // NDI recorders take the path through SetRecordPath; standard recorders are updated
            // inside a ChangeBlock on RecordConfiguration.
            if (m_App.UsingNDIRecorder) {
                if (extInputconfigVM.NDIRecorder != null) {
                    extInputconfigVM.NDIRecorder.SetRecordPath(fooPath);
                }
            }
            else {
                using (Framework.UI.Video.RootViewModel.ChangeBlock cb = new Framework.UI.Video.RootViewModel.ChangeBlock(m_App.RecordConfiguration)) {
                    do {
                        // Recorders is indexed by InputNum without a range check, so it must hold
                        // an entry for every input.
                        m_App.RecordConfiguration.Recorders[inputIndex].Path = fooPath;
                    }
                    while (!m_App.RecordConfiguration.Owner.ChangedAndSync(cb));
                }
            }
        }

        #region Event Handlers
        /// <summary>
        /// Source-change handlers: each casts the sender to its controller type and forwards it to
        /// the matching Process method.
        /// </summary>
        private void OnVideoSourceChanged(object sender, DependencyPropertyChangedEventArgs e) {
            ProcessVideoSourceChanged(sender as Components.UI.Ext.ExternalInputSourceController);
        }

        protected void OnAudioSourceChanged(object sender, DependencyPropertyChangedEventArgs e) {
            ProcessAudioSourceChanged(sender as Components.UI.Ext.ExternalInputSourceController);
        }

        private void OnOutputVideoSourceChanged(object sender, DependencyPropertyChangedEventArgs e) {
            ProcessOutputVideoSourceChanged(sender as Components.UI.Ext.ExternalOutputSourceController);

            // For this product type only, a new output source that is local hardware driving a
            // VideoOutput labelled with "sdi" (any case) takes the format named by the launcher's
            // session tag. If that name is not in the output's list, FormatNo is left unchanged.
            if (m_App.LorraVelProductType == LorraVelProductType.Tetra) {
                Components.UI.Ext.ExternalInputModel extInputModel = e.NewValue as Components.UI.Ext.ExternalInputModel;
                if (extInputModel != null && extInputModel.CurrentVideoInput != null) {
                    VideoOutput videoOutput = extInputModel.CurrentVideoInput as VideoOutput;
                    if (videoOutput != null && extInputModel.DisplayItemLabel.Contains("sdi", StringComparison.OrdinalIgnoreCase)) {
                        // Get the format name as per the current Launcher setting
                        Int32 selFormatNo = GetFormatNamesListIndex(videoOutput);
                        if (selFormatNo >= 0) {
                            videoOutput.FormatNo = selFormatNo;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the first format name that equals the launcher session tag ignoring
        /// case, or −1. For example, the list ["1080i50", "720p50"] with tag "720P50" gives 1.
        /// </summary>
        private Int32 GetFormatNamesListIndex(VideoOutput videoOutput) {
            String currFormatName = m_App.LauncherConfiguration.SessionTag;
            var formatList = videoOutput.FormatNamesList;
            for (Int32 i = 0; i < formatList.Count; i++) {
                if (videoOutput.FormatNamesList[i].Equals(currFormatName, StringComparison.OrdinalIgnoreCase)) {
                    return i;
                }
            }
            return -1;
        }

        private void OnOutputAudioSourceChanged(object sender, DependencyPropertyChangedEventArgs e) {
            ProcessOutputAudioSourceChanged(sender as Components.UI.Ext.ExternalOutputSourceController);
        }

        private void OnMediaControllerMediaAddedEvent(object sender, MediaAddedEventArgs e) {
        }

        /// <summary>
        /// When the setup popup opens, every other tracked popup is closed.
        /// </summary>
        private void OnNASSetupConfigPopupOpened(object sender, EventArgs e) {
            Popup setupConfigPopup = sender as Popup;
            if (setupConfigPopup == null) {
                return;
            }

            // Close all other opened popups
            this.CloseAllOpenedPopups(setupConfigPopup);

            // evilly is true here, so the main window is forced to the foreground even when it is
            // already active.
            this.SetFocusOnConnectWindow(true);
        }

        /// <summary>
        /// Reacts only to changes of an output's Id. On the UI thread, through InvokeIfNecessary,
        /// every view model bound to that same output object takes the new Id as its hardware
        /// display name. An empty Id changes nothing, and exceptions are swallowed.
        /// </summary>
        protected void OnNetworkOutputPropertyChanged(object sender, PropertyChangedEventArgs e) {
            Framework.UI.Video.Network.Output.Output networkOutput = null;
            try {
                networkOutput = sender as Framework.UI.Video.Network.Output.Output;
                if (networkOutput == null) {
                    return;
                }

                // Only the Id updates the input's display name
                if (e.PropertyName != "Id")
                    return;

                Framework.UI.NetUtilities.InvokeIfNecessary(new Action(() => {
                    for (Int32 i = 0; i < m_ExternalInputViewModels.Count; i++) {
                        // Matching is by object reference, so only view models holding this exact
                        // Output instance are renamed.
                        if (!String.IsNullOrEmpty(networkOutput.Id) && (networkOutput == m_ExternalInputViewModels[i].NetworkOutput)) {
                            m_ExternalInputViewModels[i].HWInputDisplayName = networkOutput.Id;
                        }
                    }
                }));
            }
            catch {
            }
        }

        /// <summary>
        /// A connection format change renames the video sources, an audio type change renames the
        /// audio sources, and a display name change renames both.
        /// </summary>
        protected void OnHWInputNameChangedEvent(object sender, Components.UI.Ext.NameChangeEventArgs e) {
            ExtInputConfigViewModel extInputConfigVM = sender as ExtInputConfigViewModel;
            if (extInputConfigVM == null) {
                return;
            }

            if (e.Property == "ConnectionFormatName" || e.Property == "HWInputDisplayName") {
                ProcessHardwareInputNameChange(true, extInputConfigVM);
            }

            if (e.Property == "InputAudioTypeName" || e.Property == "HWInputDisplayName") {
                ProcessHardwareInputNameChange(false, extInputConfigVM);
            }
        }

        /// <summary>
        /// video null is treated as video. inputIndex indexes the hardware source list of every input's
        /// controller, so each input's entry for this source is renamed; a missing controller ends
        /// the whole loop early.
        /// </summary>
        protected void ProcessHardwareInputNameChange(bool? video, ExtInputConfigViewModel extInputConfigVM) {
            // Update the hardware source names on each input's video/audio controller
            int inputIndex = extInputConfigVM.InputNum;
            String sourceName = extInputConfigVM.HWInputDisplayName;
            // The label suffix comes from the connection format for video and from the audio type
            // name for audio.
            String connectionTypeName = (video.GetValueOrDefault(true)) ? extInputConfigVM.ConnectionFormatName : extInputConfigVM.InputAudioTypeName;
            for (int i = 0; i < m_ExternalInputViewModels.Count; i++) {
                Components.UI.Ext.ExternalInputSourceController extInputSrcCtrl = (video.GetValueOrDefault(true)) ? m_ExternalInputViewModels[i].ExtInputVideoSourceController : m_ExternalInputViewModels[i].ExtInputAudioSourceController;
                if (extInputSrcCtrl == null) {
                    return;
                }

                // Each input's controller supplies its own hardware source list; the entry at this
                // view model's InputNum is the one renamed.
                ExternalSourceModel[] hwSrcList = extInputSrcCtrl.GetHWSourceList(Components.UI.Ext.InputSourceType.NDI, Components.UI.Services.Interfaces.Entities.TypeEnum.Audio).ToArray();

                // A list too short to hold inputIndex is skipped for that input, and the loop
                // continues with the next controller.
                if (hwSrcList != null && hwSrcList.Length > inputIndex) {
                    // Both parts must be non-empty. For example, "Camera A" with "SDI" yields the
                    // label "Camera A - SDI", and the thumbnail name becomes "<computer name>
                    // (Camera A)".
                    if (!String.IsNullOrEmpty(sourceName) && !String.IsNullOrEmpty(connectionTypeName)) {
                        // Save the name of the source being changed, otherwise it resets as connection/input names change
                        hwSrcList[inputIndex].Name = hwSrcList[inputIndex].DisplayItemLabel = String.Format("{0} - {1}", sourceName, connectionTypeName);
                        hwSrcList[inputIndex].ThumbnailFilename = String.Format("{0} ({1})", Framework.UI.NetworkUtilities.GetComputerName(), sourceName);
                    }
                }
            }
        }

        /// <summary>
        /// Timer tick for recording drives. It collects the drive letters of the active recorders'
        /// paths and stops the timer when nothing is recording. It then asks DriveManager for a
        /// single restriction and drive name and acts on the result: a critical notice, stopping
        /// the recorders on a failed drive, or a one-time free-space warning.
        /// </summary>
        protected void UpdateDrivesHandler(object sender, EventArgs e) {
            Int32 recordingCount = -1;
            String[] recordPaths = null;

            if (!m_App.UsingNDIRecorder) {
                using (Framework.UI.Video.RootViewModel.ChangeBlock cb = new Framework.UI.Video.RootViewModel.ChangeBlock(m_App.RecordConfiguration)) {
                    do {
                        // The recorder scan runs inside the ChangeBlock retry loop, so its counts
                        // come from the pass that synced.
                        var paths = m_App.RecordConfiguration.Recorders.Where(r => r.Path != null && r.CanRecord && r.IsRecording).ToList();
                        recordingCount = paths.Count;
                        // Only local paths with a drive letter count: "D:\Rec\a.mov" gives "D:",
                        // while UNC paths and paths without ':' at index 1 are dropped. Two
                        // recorders on D: give ["D:", "D:"].
                        recordPaths = paths.
                            Where(x => !String.IsNullOrEmpty(x.Path) && !Framework.UI.IoPathUtilities.PathIsUNC(x.Path) && x.Path.Length > 1 && x.Path[1] == ':').
                            Select(x => x.Path.Substring(0, 2)).ToArray();
                    }
                    while (!m_App.RecordConfiguration.Owner.ChangedAndSync(cb));

                }
            }
            else { // NDI
                // The NDI scan applies the same filters under _RecordConfigLock.
                lock (_RecordConfigLock) {
                    var paths = m_App.NDIRecorderList.Where(r => r.NDIRecordModel != null && r.NDIRecordModel.RecordPath != null && r.NDIRecordModel.CanRecord && r.NDIRecordModel.IsRecording).ToList();
                    recordingCount = paths.Count;
                    recordPaths = paths.
                        Where(x => x.NDIRecordModel != null && !String.IsNullOrEmpty(x.NDIRecordModel.RecordPath) && !Framework.UI.IoPathUtilities.PathIsUNC(x.NDIRecordModel.RecordPath) && x.NDIRecordModel.RecordPath.Length > 1 && x.NDIRecordModel.RecordPath[1] == ':').
                        Select(x => x.NDIRecordModel.RecordPath.Substring(0, 2)).ToArray();
                }
            }

            // With no active recorder, the timer stops itself; UpdateDrivesTimer(true) restarts
            // it.
            if (recordingCount < 1 && m_updateDrivesTimer != null) {
                lock (m_updateDrivesTimer) {
                    m_updateDrivesTimer.Stop();
                }

                return;
            }

            // Every active path is a network path or lacks a drive letter, so there is nothing to
            // check this tick and the timer keeps running.
            if (recordPaths == null || recordPaths.Length == 0) return;

            String driveName = null;
            // One call covers all the paths and returns a single restriction together with the
            // drive it concerns.
            var error = DriveManager.Singleton.GetDrviesRestriction(recordPaths, out driveName);
            if (driveName != null) {
                driveName = driveName.ToLower(); // GetDrviesRestriction returns upper-case, but the record paths are compared in lower-case
            }

            switch (error) {
                case DriveRestriction.Unknown:
                    break;

                // NA posts a critical notice naming the drive and leaves recordings running.
                case DriveRestriction.NA:
                    ShowWarning(true, String.Format(Framework.UI.Localization.Strings.DrivePreFatalMessage, driveName), true, PriorityLevel.Critical);
                    break;
                // Disconnected and Disabled both stop every recorder whose lower-cased path starts
                // with the drive name. For example, "d:" matches "D:\Rec\a.mov". Recorders on
                // other drives keep running.
                case DriveRestriction.Disconnected:
                case DriveRestriction.Disabled:
                    var indexes = new List<int>();
                    if (!m_App.UsingNDIRecorder) {
                        for (var i = 0; i < m_App.RecordConfiguration.Recorders.Count; i++) {
                            if (!string.IsNullOrEmpty(m_App.RecordConfiguration.Recorders[i].Path) && m_App.RecordConfiguration.Recorders[i].Path.ToLower().StartsWith(driveName)) {
                                indexes.Add(i);
                                m_App.RecordConfiguration.Recorders[i].IsRecording = false;
                            }
                        }
                    }
                    else { // NDI
                        for (var i = 0; i < m_App.NDIRecorderList.Count; i++) {
                            NDIRecorderModel model = m_App.NDIRecorderList[i].NDIRecordModel;
                            if (model == null || string.IsNullOrEmpty(model.RecordPath))
                                continue;
                            if (model.RecordPath.ToLower().StartsWith(driveName)) {
                                indexes.Add(i);
                                m_App.NDIRecorderList[i].StopRecording();
                            }
                        }
                    }
                    // The notice lists the stopped recorders as 1-based numbers joined by commas:
                    // indexes 0 and 2 give "1,3". The drive name is shown in upper case. Disabled
                    // selects the "not ready" text and Disconnected the fatal-error text.
                    if (indexes.Count > 0) {
                        ShowWarning(true,
                            String.Format(error == DriveRestriction.Disabled ? Framework.UI.Localization.Strings.DriveNotReadyMessage : Framework.UI.Localization.Strings.DriveFatalErrorMessage,
                                          driveName.ToUpper(),
                                          indexes.Aggregate("", (r, v) => (r + ((r.Length > 0) ? "," : "")) + (v + 1).ToString())),
                                   true, PriorityLevel.Critical);
                    }
                    break;
                // Available means the drive can still record; the space warning is posted once per
                // drive until the flags are cleared by UpdateDrivesTimer(false).
                case DriveRestriction.Available: {
                        lock (m_recordingDrivesWarningSent) {
                            if (!m_recordingDrivesWarningSent.ContainsKey(driveName) || !m_recordingDrivesWarningSent[driveName]) {
                                ShowWarning(true, String.Format(Framework.UI.Localization.Strings.DriveSpaceWarning, driveName), true, PriorityLevel.High);
                                m_recordingDrivesWarningSent[driveName] = true;
                            }
                        }
                    }
                    break;
            }
        }
        #endregion

        #region - EventHandlers
        /// <summary>
        /// Binds a loaded input preview to its input. The tag is mapped to a switcher index, the
        /// network output and combine-input lists are grown to cover it, and the preview is
        /// registered with its settings restored on first load. The preview then gets that index's
        /// output, combine input, recorders, playback, source controllers, procamp and auto colour,
        /// refreshes its source and updates tallies.
        /// </summary>
        public virtual void OnInputPreviewLoaded(object sender, RoutedEventArgs e) {
            InputVideoPreview preview = sender as InputVideoPreview;
            if (null == preview) {
                return;
            }

            // Set up popups that need accessing
            this.SetConfigurationPopup(sender as PreviewWindow);

            // The preview's tag gives the switcher output it is tied to
            String tag = preview.Tag as String;
            if (String.IsNullOrEmpty(tag)) {
                return;
            }

            // GetSwitcherPreviewNum turns the tag into the index used for every per-input list
            // below.
            int val = preview.GetSwitcherPreviewNum(tag);

            // The outputs and combine inputs may not be synchronized yet, so make sure there is one for this preview
            if (val >= m_App.NetworkOutputConfiguration.Outputs.Count) {
                // Adds default outputs until index val exists. For example, val 5 with 4 outputs
                // adds two, leaving 6. The combine inputs below are grown the same way.
                using (Framework.UI.Video.RootViewModel.ChangeBlock cb = new Framework.UI.Video.RootViewModel.ChangeBlock(m_App.NetworkOutputConfiguration)) {
                    do {
                        while (val >= m_App.NetworkOutputConfiguration.Outputs.Count) {
                            m_App.NetworkOutputConfiguration.AddDefaultItemToList("Outputs");
                        }
                    }
                    while (!m_App.NetworkOutputConfiguration.Owner.ChangedAndSync(cb));
                }
            }
            if (val >= m_App.CombineVideoConfiguration.Inputs.Count) {
                using (Framework.UI.Video.RootViewModel.ChangeBlock cb = new Framework.UI.Video.RootViewModel.ChangeBlock(m_App.CombineVideoConfiguration)) {
                    do {
                        while (val >= m_App.CombineVideoConfiguration.Inputs.Count) {
                            m_App.CombineVideoConfiguration.AddDefaultItemToList("Inputs");
                        }
                    }
                    while (!m_App.CombineVideoConfiguration.Owner.ChangedAndSync(cb));
                }
            }

            // Track every preview window so we can switch back and forth between Multi/Full-Screen view
            if (!m_App.InputPreviewWindows.Contains(preview)) {
                // Settings are restored only the first time a preview registers, so reloading a
                // preview keeps its current overlays.
                m_App.InputPreviewWindows.Add(preview);

                // Restore any settings we've serialized
                RestorePreviewWindowSettings(preview, false);
            }

            // Only the output and combine lists were grown above. The controller, procamp and
            // auto-colour lists are indexed directly and must already cover val, and the playback
            // list must as well when media playback is supported.
            preview.CombineVideoInput = m_App.CombineVideoConfiguration.Inputs[val];
            preview.NetworkOutputConfig = m_App.NetworkOutputConfiguration.Outputs[val];

            if (m_App.RecordConfiguration != null && val < m_App.RecordConfiguration.Recorders.Count) {
                preview.RecorderConfig = m_App.RecordConfiguration.Recorders[val];
            }
            if (m_App.NDIRecorderList != null && val < m_App.NDIRecorderList.Count) {
                preview.NDIRecorderConfig = m_App.NDIRecorderList[val];
            }
            // Without media playback support the preview gets no playback controller.
            preview.PlaybackController = theApp.SupportsMediaPlayback ? (theApp.PlaybackControllerList[val]) : null;

            preview.ExtInputVideoSourceController = m_App.ExtInputVideoSourceControllerList[val];
            preview.ExtInputAudioSourceController = m_App.ExtInputAudioSourceControllerList[val];

            preview.Procamp = m_App.SwitcherInputSettings.PhysicalInputs[val].Procamp;
            preview.AutoColor = m_App.AutoColorSettings.InputConfigs[val];
            preview.UpdatePreviewSource();


            // Update our process tally instance
            if (m_ProcessTally != null) {
                // The tally refresh runs only when InitTallyStates has created the tally.
                m_ProcessTally.UpdateTallyStates();
            }
        }

        /// <summary>
        /// Makes the clicked preview the only selected scope input, then retargets the scope
        /// windows that follow the selection and refreshes tallies.
        /// </summary>
        public virtual void OnScopesInputPreviewClick(object sender, RoutedEventArgs e) {
            InputVideoPreview preview = sender as InputVideoPreview;
            if (null == preview) {
                return;
            }

            // The preview's tag gives the switcher output it is tied to
            int selection = preview.GetSwitcherPreviewNum(preview.Tag.ToString());

            // Handle the IsSelected property which controls the style we're setting for it
            foreach (PreviewWindow w in m_ScopesPreviewWindows) {
                // Each registered scope window is selected only if it is the clicked preview,
                // which drives its selected style.
                w.IsSelected = (preview == w);
            }

            // Update the scopes at a given index so switching workspaces keeps the right selection
            this.UpdateScopesPreviewsOnSelection(selection);

            // Update our process tally instance
            if (m_ProcessTally != null) {
                m_ProcessTally.UpdateTallyStates();
            }
        }

        /// <summary>
        /// Records selection as PreviousScopeInput on every scope window, which is what
        /// SavePreviewWindowSetting persists. Only windows whose tag is not a number are rebound.
        /// An input preview gets that input's output, controllers, procamp, auto colour and
        /// recorders; a waveform or vectorscope is retitled with the output's Id. Numeric-tagged
        /// previews keep their own input and do not refresh here.
        /// </summary>
        protected void UpdateScopesPreviewsOnSelection(int selection) {
            foreach (PreviewWindow w in m_ScopesPreviewWindows) {
                int scopesTagNum = -1;

                w.PreviousScopeInput = selection;

                // Only the scope windows without a numeric tag follow the selection
                if (!Int32.TryParse(w.Tag.ToString(), out scopesTagNum)) {
                    if (w is InputVideoPreview) {
                        InputVideoPreview scopesPreview = w as InputVideoPreview;
                        scopesPreview.NetworkOutputConfig = m_App.NetworkOutputConfiguration.Outputs[selection];

                        // Update the External Input Controllers on the scope previews
                        scopesPreview.ExtInputVideoSourceController = m_App.ExtInputVideoSourceControllerList[selection];
                        scopesPreview.ExtInputAudioSourceController = m_App.ExtInputAudioSourceControllerList[selection];

                        scopesPreview.Procamp = m_App.SwitcherInputSettings.PhysicalInputs[selection].Procamp;
                        scopesPreview.AutoColor = m_App.AutoColorSettings.InputConfigs[selection];

                        if (m_App.RecordConfiguration != null && selection < m_App.RecordConfiguration.Recorders.Count) {
                            scopesPreview.RecorderConfig = m_App.RecordConfiguration.Recorders[selection];
                        }
                        if (m_App.NDIRecorderList != null && selection < m_App.NDIRecorderList.Count) {
                            scopesPreview.NDIRecorderConfig = m_App.NDIRecorderList[selection];
                        }
                    }
                    else if (w is WaveformVectorscopeControl) {
                        (w as WaveformVectorscopeControl).Title = m_App.NetworkOutputConfiguration.Outputs[selection].Id;
                    }

                    // Only the rebound, non-numeric windows refresh their source here.
                    w.UpdatePreviewSource();
                }
            }
        }

        /// <summary>
        /// Toggles whether the clicked preview's combine input acts as the alpha for the input
        /// before it. For example, tag "3" with no alpha set becomes alpha for input 2 and shows a
        /// checkerboard. Clicking again resets it to −1 and hides the checkerboard. Tag "0", or a
        /// non-numeric tag, cannot become an alpha.
        /// </summary>
        public void OnShowAsAlphaClicked(object sender, EventArgs e) {
            InputVideoPreview preview = sender as InputVideoPreview;
            if (null == preview) {
                return;
            }

            if (null == preview.CombineVideoInput) {
                return;
            }

            using (Framework.UI.Video.RootViewModel.ChangeBlock cb = new Framework.UI.Video.RootViewModel.ChangeBlock(m_App.CombineVideoConfiguration)) {
                do {
                    // A negative ActAsAlphaFor means the input is not acting as anyone's alpha.
                    if (preview.CombineVideoInput.ActAsAlphaFor < 0) {
                        Int32 val;
                        if (Int32.TryParse(preview.Tag as String, out val)) {
                            // Index 0 has no previous input, and the upper bound keeps the number
                            // within the combine inputs.
                            if (val > 0 && val < m_App.CombineVideoConfiguration.Inputs.Count) {
                                // Act as alpha for the previous input
                                preview.CombineVideoInput.ActAsAlphaFor = (val - 1);

                                preview.VideoSource.WindowSettings.Checkerboard = true;
                            }
                        }
                    }
                    else // otherwise set it to -1
                    {
                        preview.CombineVideoInput.ActAsAlphaFor = -1;

                        preview.VideoSource.WindowSettings.Checkerboard = false;
                    }
                }
                while (!m_App.CombineVideoConfiguration.Owner.ChangedAndSync(cb));
            }
        }

        /// <summary>
        /// Binds a visible scope preview: it gets its configuration popup, is registered once with
        /// scope settings restored, and is then bound to the input named by its tag. An input
        /// preview gets the full per-input binding, while a waveform or vectorscope only takes the
        /// output's Id as its title. Hidden previews and empty tags are skipped.
        /// </summary>
        public virtual void OnScopesPreviewLoaded(object sender, RoutedEventArgs e) {
            // Only the visible scope previews are set up
            PreviewWindow scopesPreview = sender as PreviewWindow;
            if (null == scopesPreview || !scopesPreview.IsVisible) {
                return;
            }

            this.SetConfigurationPopup(sender as PreviewWindow);

            // Get our tag and verify that it returns something - otherwise the scopesPreview isn't set up correctly
            String scopesTag = scopesPreview.Tag as String;
            if (String.IsNullOrEmpty(scopesTag)) {
                return;
            }

            // Track every scopes preview window
            if (!m_ScopesPreviewWindows.Contains(scopesPreview)) {
                // Registration is what puts the window under UpdateScopeColor and
                // UpdateScopesPreviewsOnSelection.
                m_ScopesPreviewWindows.Add(scopesPreview);

                RestorePreviewWindowSettings(scopesPreview, true);
            }

            int scopesTagNum = scopesPreview.GetSwitcherPreviewNum(scopesTag);

            if (scopesPreview is InputVideoPreview) {
                // Manually update the ExtInputSourceController as well as the NetworkOutput
                InputVideoPreview scopesInputVideoPreview = scopesPreview as InputVideoPreview;
                // scopesTagNum indexes the output, controller, procamp and auto-colour lists
                // directly, so it must be a valid input index.
                scopesInputVideoPreview.NetworkOutputConfig = m_App.NetworkOutputConfiguration.Outputs[scopesTagNum];

                scopesInputVideoPreview.ExtInputVideoSourceController = m_App.ExtInputVideoSourceControllerList[scopesTagNum];
                scopesInputVideoPreview.ExtInputAudioSourceController = m_App.ExtInputAudioSourceControllerList[scopesTagNum];

                scopesInputVideoPreview.Procamp = m_App.SwitcherInputSettings.PhysicalInputs[scopesTagNum].Procamp;
                scopesInputVideoPreview.AutoColor = m_App.AutoColorSettings.InputConfigs[scopesTagNum];


                if (m_App.RecordConfiguration != null && scopesTagNum < m_App.RecordConfiguration.Recorders.Count) {
                    scopesInputVideoPreview.RecorderConfig = m_App.RecordConfiguration.Recorders[scopesTagNum];
                }
                if (m_App.NDIRecorderList != null && scopesTagNum < m_App.NDIRecorderList.Count) {
                    scopesInputVideoPreview.NDIRecorderConfig = m_App.NDIRecorderList[scopesTagNum];
                }
            }
            else if (scopesPreview is WaveformVectorscopeControl) {
                (scopesPreview as WaveformVectorscopeControl).Title = m_App.NetworkOutputConfiguration.Outputs[scopesTagNum].Id;
            }

            // Both branches end with a source refresh and a tally update.
            scopesPreview.UpdatePreviewSource();

            // Update our process tally instance
            if (m_ProcessTally != null) {
                m_ProcessTally.UpdateTallyStates();
            }
        }

        /// <summary>
        /// Applies the clicked colour tag to all scopes, then checks the button with the same tag
        /// in every VectorscopeWorkspace of both monitors. The chosen colour therefore stays
        /// selected whichever layout is shown next. WPF radio grouping within a panel clears the
        /// button that was checked before.
        /// </summary>
        public void OnScopesColorClicked(object sender, RoutedEventArgs e) {
            RadioButton button = sender as RadioButton;
            if (button == null) {
                return;
            }

            // Get the tag of the button
            String colorTag = button.Tag.ToString();

            // Forward this call off to update the ScopeColor
            UpdateScopeColor(colorTag);

            // Update the color on the other workspaces
            foreach (WorkspaceBase workspace in m_InputWorkspaces.Concat(m_VgaWorkspaces)) {
                // Only VectorscopeWorkspace instances have a colour panel to keep in step.
                if (workspace == null || !(workspace is VectorscopeWorkspace)) {
                    continue;
                }

                VectorscopeWorkspace vectorscopeWorkspace = workspace as VectorscopeWorkspace;

                if (vectorscopeWorkspace != null) {
                    // Find any radio button whose Tag == colorTag and check it
                    foreach (RadioButton btn in vectorscopeWorkspace.ScopesColorPanel.Children.Cast<RadioButton>()) {
                        if (btn != null && btn.Tag.ToString() == colorTag) {
                            btn.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers a net program preview once and restores its non-scope settings, then refreshes
        /// its source. Previews without a tag are ignored.
        /// </summary>
        public virtual void OnNetProgramInputLoaded(object sender, RoutedEventArgs e) {
            NetInputVideoPreview preview = sender as NetInputVideoPreview;
            if (preview == null) {
                return;
            }

            String tag = preview.Tag as String;
            if (String.IsNullOrEmpty(tag)) {
                return;
            }

            if (!m_NetInputPreviewWindows.Contains(preview)) {
                m_NetInputPreviewWindows.Add(preview);

                RestorePreviewWindowSettings(preview, false);
            }

            preview.UpdatePreviewSource();
        }

        public virtual void OnOtherPreviewLoaded(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Binds the opening procamp popup to the first selected scope input preview that has a
        /// numeric tag and a procamp. If there is none, the popup's DataContext is left unchanged.
        /// </summary>
        public void OnProcampPopupOpened(object sender, EventArgs e) {
            Popup popup = sender as Popup;
            if (popup == null) {
                return;
            }

            int index = -1;
            foreach (PreviewWindow preview in m_ScopesPreviewWindows.Where(preview => { 
                                                                                            return preview != null && preview is InputVideoPreview; 
                                                                            }).ToList())
            {
                // The numeric-tag check limits this to per-input previews; the parsed index is not
                // used further.
                if (preview.IsSelected && Int32.TryParse(preview.Tag.ToString(), out index) && preview.Procamp != null) {
                    popup.DataContext = preview;
                    break;
                }
            }
        }

        /// <summary>
        /// Opens the preview's configuration popup at the mouse position, then forces focus back to
        /// the main window so the popup can take input.
        /// </summary>
        public void OnInputPreviewDoubleClick(object sender, MouseButtonEventArgs e) {
            PreviewWindow preview = sender as PreviewWindow;
            if (preview != null) {
                preview.OpenConfigurationPopup(true, preview, PlacementMode.Mouse);
                SetFocusOnConnectWindow(true);
            }
        }

        /// <summary>
        /// Same as OnInputPreviewDoubleClick, for scope previews.
        /// </summary>
        public void OnScopesPreviewDoubleClick(object sender, MouseButtonEventArgs e) {
            PreviewWindow preview = sender as PreviewWindow;
            if (null != preview) {
                preview.OpenConfigurationPopup(true, preview, PlacementMode.Mouse);
                SetFocusOnConnectWindow(true);
            }
        }

        /// <summary>
        /// Requests a network snapshot of the clicked preview's input. It builds the next grab path
        /// and warns instead when no grab folder is usable. It then picks the network address and
        /// name to capture from, and hands them to SetNetworkSnapShotFC4Settings.
        /// </summary>
        public virtual void OnNetworkSnapShotClicked(object sender, EventArgs e) {
            InputVideoPreview inputVideoPreview = sender as InputVideoPreview;
            if (null == inputVideoPreview) {
                return;
            }

            String tag = inputVideoPreview.Tag as String;
            if (String.IsNullOrEmpty(tag)) {
                return;
            }

            int val = inputVideoPreview.GetSwitcherPreviewNum(tag);
            Framework.UI.Video.Network.Output.Output networkOutputConfiguration = inputVideoPreview.NetworkOutputConfig;

            // The output's Id is the base file name, and the "Capture" subfolder is used.
            string grabPath = GetGrabPath(val, networkOutputConfiguration.Id, true);
            if (String.IsNullOrEmpty(grabPath)) {
                ShowGrabPathNotSetWarningDialog(networkOutputConfiguration.Id);
                return;
            }

            String networkSource = String.Empty;
            String networkSourceName = String.Empty;

            // The source currently selected on this input's video controller decides where the
            // snapshot is taken from.
            object networkSrc = m_App.ExtInputVideoSourceControllerList[val].CurrentExternalSource;

            // setup for NDI inputs
            if (networkSrc != null) {
                if (networkSrc.GetType() == typeof(NDISourceModel)) {
                    NDISourceModel ndiCurrSource = networkSrc as NDISourceModel;
                    networkSource = ndiCurrSource.Type == Components.UI.Services.Interfaces.Entities.TypeEnum.BlueFin ? ndiCurrSource.URL : "127.0.0.1:" + networkOutputConfiguration.PortNum;
                    networkSourceName = ndiCurrSource.Type == Components.UI.Services.Interfaces.Entities.TypeEnum.BlueFin ? ndiCurrSource.Name : networkOutputConfiguration.Name;
                }
                else if (networkSrc.GetType() == typeof(ExternalInputModel) || networkSrc.GetType() == typeof(MediaFileModel)) {
                    // Local hardware and media files are taken from the local NDI output
                    networkSource = "127.0.0.1:" + networkOutputConfiguration.PortNum;
                    // Source types not handled above leave both strings empty, so
                    // SetNetworkSnapShotFC4Settings returns without adding a snapshot.
                    networkSourceName = networkOutputConfiguration.Name;
                }

                SetNetworkSnapShotFC4Settings(networkSource, networkSourceName, grabPath);
            }
        }

        /// <summary>
        /// Refreshes a loaded full-frame preview's source; previews without a tag are ignored.
        /// </summary>
        public void OnFullFramePreviewLoaded(object sender, RoutedEventArgs e) {
            FullFrameVideoPreview preview = sender as FullFrameVideoPreview;
            if (null == preview)
            {
                return;
            }

            // Get our tag and verify that it returns something - otherwise the preview isn't set up correctly
            String tag = preview.Tag as String;
            if (String.IsNullOrEmpty(tag)) {
                return;
            }

            int scopesTagNum = preview.GetSwitcherPreviewNum(tag);


            preview.UpdatePreviewSource();
        }

        public virtual void OnSkypeTXExternalLoaded(object sender, RoutedEventArgs e) {
        }

        #endregion
        #region IHasSwitcherHwnd
        /// <summary>
        /// Returns the switcher's preview window handle, or IntPtr.Zero when there is no app or no
        /// switcher windows object. m_App.SwitcherDisplaySettings itself must be non-null.
        /// </summary>
        public IntPtr GetSwitcherHandle() {
            if (m_App == null || m_App.SwitcherDisplaySettings.SwitcherWindows == null) {
                return System.IntPtr.Zero;
            }

            return (IntPtr)m_App.SwitcherDisplaySettings.SwitcherWindows.HwndPreviews;
        }

        /// <summary>
        /// Same checks as GetSwitcherHandle, returning the switcher's container window handle.
        /// </summary>
        public IntPtr GetContainerHandle() {
            if (m_App == null || m_App.SwitcherDisplaySettings.SwitcherWindows == null) {
                return System.IntPtr.Zero;
            }

            return (IntPtr)m_App.SwitcherDisplaySettings.SwitcherWindows.HwndContainer;
        }
        #endregion
    }
}
