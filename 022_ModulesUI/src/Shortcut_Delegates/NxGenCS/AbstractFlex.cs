using Components.UI.Controls;
using Components.UI.Switcher.Entities;
using Components.UI.Record;
using Components.UI.Record.Models;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using FrameWork.Win32Utilities;
using Modules.UI;
using Modules.UI.Shortcut_Delegates.NxGenCS;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using static Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;

// ReSharper disable once CheckNamespace
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
    /// Subclasses provide the button names, the config file name, the bank mode and the surface
    /// setup hooks. The instance state below tracks one surface's connection, while the static
    /// members are shared by all surfaces in the process.
    /// </summary>
    public abstract class AbstractFlex : IFlexCS, IProcessMessages, IShortCutProcessing
    {
        #region logging helpers/vars
        /// <summary>
        /// Lock used only while DDRColumnByDelegates fills its dictionary.
        /// </summary>
        private object objDdr = new object();
        /// <summary>
        /// Per-instance lock that serializes SetupConfig calls on this object.
        /// </summary>
        private object lockme = new object();
        #endregion

        #region member vars
        #region IFlexCS
        #region const names
        public abstract string Ddr1BtnName { get; }
        public abstract string Ddr2BtnName { get; }
        public abstract string Ddr3BtnName { get; }
        public abstract string Ddr4BtnName { get; }
        public abstract string SoundBtnName { get; }
        /// <summary>
        /// Serves both as the key into FlexCSesConfigPath and as the file name that Config joins to
        /// the directory stored under that key.
        /// </summary>
        public abstract string FlexConfigFileName { get; set; }
        #endregion
        #region events
        /// <summary>
        /// These events are raised by the On* methods below with a null sender and EventArgs.Empty,
        /// so handlers cannot tell which surface raised them.
        /// </summary>
        public event EventHandler StripeModeChanged;
        public event EventHandler SurfaceModeChanged;
        public event EventHandler DDrModeChanged;
        public event EventHandler ShuttleChanged;
        #endregion
        #region vars for IFlexCS
        /// <summary>
        /// Backing field for SurfaceManuallyDisconnected, whose setter reacts only to actual
        /// changes.
        /// </summary>
        private bool _surfaceManuallyDisconnected;
        #endregion
        #region abstract methods for IFlexCS
        /// <summary>
        /// Concrete surfaces supply these hooks. InitSurface and PostInitConfig are called back to
        /// back by both SetupConfig and ConfirmConfigIndexes.
        /// </summary>
        public abstract List<(Stripe stripe, SwitcherViewModel switcherModel)> GetActiveSwitcherModel(int? striperow = null);
        public abstract bool? SetBank(int iBank, int? striperow = null);
        public abstract void PostInitConfig(string config);

        public abstract void InitSurface();

        public abstract void SetLayerModePerStripe(int index, int? stripeRow = null);

        public abstract void Exiting();

        public abstract void SetLayoutModeIfModifierPressed(ButtonCS btn);

        public abstract void ResetItemsDuringConnection();

        public abstract Bank BankMode { get; set; }
        #endregion

        public int MECount { get; set; }


        public bool HasPerformedSetupConfig { get; set; }

        public bool HasReceivedSurfaceConfig { get; set; }

        public bool HasReceivedSurfaceMapping { get; set; }

        public bool IsInLockBtnMode { get; set; }

        public bool IsInLockAllMode { get; set; }

        public bool IsExiting { get; set; }

        /// <summary>
        /// Set back to false whenever SurfaceManuallyDisconnected changes to false.
        /// </summary>
        public bool IsReadyToSendFullVUAndTBarLEDResponses { get; set; }

        /// <summary>
        /// Logs and resets state only when the value really changes, so repeated assignments of the
        /// same value are silent.
        /// </summary>
        public bool SurfaceManuallyDisconnected
        {
            get => _surfaceManuallyDisconnected;
            set
            {
                if (_surfaceManuallyDisconnected != value)
                {
                    _surfaceManuallyDisconnected = value;
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{SurfaceID}:{nameof(SurfaceManuallyDisconnected)}",
                        "FlexCS");

                    // Writes only when PrintHeartTick is true, under the "FlexDual" category,
                    // whichever subclass this is.
                    Trace.WriteLineIf(PrintHeartTick, $"{SurfaceID}:{nameof(SurfaceManuallyDisconnected)}",
                        "FlexDual");

                    // Moving back to "not manually disconnected" clears
                    // IsReadyToSendFullVUAndTBarLEDResponses, so full VU and T-bar LED responses
                    // stay off until something sets that flag again.
                    if (!_surfaceManuallyDisconnected)
                    {
                        IsReadyToSendFullVUAndTBarLEDResponses = false;
                    }
                }
            }
        }

        public string[] RGBState { get; set; }

        public int NumOfTimesConnected { get; set; }

        public XElement SurfaceMappingOnHold { get; set; }

        /// <summary>
        /// Static, so one saved surface config is shared by every instance. SetupConfig verifies
        /// against it when the surface has already sent its config.
        /// </summary>
        private static XElement _xeSavedFlexSurfaceConfig;
        private ISurfaceControlsLoader _surfaceCntrlLoader;

        public string SurfaceID { get; set; }

        public string SurfaceName { get; set; }

        public string SurfaceType { get; set; }

        public string SurfaceIp { get; set; }

        public string SurfaceVersion { get; set; }

        public DateTime InitConnectionTime { get; set; }

        public DateTime IncHeartTickTime { get; set; }

        public DateTime OutHeartTickTime { get; set; }

        public bool IsComatose { get; set; }
        public bool IsComatoseNotified { get; set; }
        public bool HasFlexCSSentSurfaceConfig { get; set; }
        public bool HasTCFlexSetConfigPath { get; set; }

        public bool IsConnected { get; set; }

        public bool IsMappingSet { get; set; }
        public string FlexCSConnectedTo { get; set; }
        public bool SendProductToFlex { get; set; }
        /// <summary>
        /// Fixed suffix strings, returned the same way by every instance.
        /// </summary>
        public string BackgroundValue => "_background_value";
        public string Dsk1Value => "_dsk1_value";
        public string Dsk2Value => "_dsk2_value";
        public string Dsk3Value => "_dsk3_value";
        public string Dsk4Value => "_dsk4_value";

        public bool InitedSurface { get; set; }
        public bool PostInitedSurface { get; set; }
        /// <summary>
        /// EthSurface is the base XML. ClearExpandingEtherSurfaceXML resets ExpandingEthSurfaceXML
        /// to a fresh copy of it.
        /// </summary>
        public XElement EthSurface
        {
            get => _xeEthSurface;
            set => _xeEthSurface = value;
        }

        public XElement ExpandingEthSurfaceXML
        {
            get => _xeExpEthSurface;
            set => _xeExpEthSurface = value;
        }

        /// <summary>
        /// Maps each modifier to the index the surface controls loader uses in GetModifier. The
        /// Is*Pressed properties read through this map.
        /// </summary>
        private Dictionary<Modifiers, int> _modifierMappings;
        public Dictionary<Modifiers, int> ModifierMappings
        {
            get => _modifierMappings;
            set => _modifierMappings = value;
        }

        /// <summary>
        /// Static per-bank name lists that all surface instances share.
        /// </summary>
        public static Dictionary<Bank, List<string>> OutListOfNamesPerBanks { get; set; }
        public static Dictionary<Bank, List<string>> MixListOfNamesPerBanks { get; set; }

        public static Dictionary<Bank, List<string>> OutAllListOfNamesPerBanks { get; set; }
        public static Dictionary<Bank, List<string>> MixAllListOfNamesPerBanks { get; set; }

        // All (Mixes, Stills & Audio) readable names for WRITE
        public static Dictionary<Bank, List<string>> AllMixesAndInputsListOfRecordables { get; set; }
        public static Dictionary<Bank, List<Components.UI.AudioMixer.IAudioStream>> ListOfAudio { get; set; }

        /// <summary>
        /// Maps a config file name to its directory, with case-insensitive keys, so "A.xml" and
        /// "a.xml" find the same entry. It is concurrent because it is shared across all instances.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _flexCSesConfigPath =
            new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public static ConcurrentDictionary<string, string> FlexCSesConfigPath => _flexCSesConfigPath;

        private XElement _xeEthSurface;
        private XElement _xeExpEthSurface;
        public ISurfaceControlsLoader SurfaceCntrlLoader
        {
            get => _surfaceCntrlLoader;
            set => _surfaceCntrlLoader = value;
        }

        public static XElement FlexSurfaceConfig
        {
            get => _xeSavedFlexSurfaceConfig;
            set => _xeSavedFlexSurfaceConfig = value;
        }
        /// <summary>
        /// Both properties run a new query against the macro input handler each time they are read,
        /// so each read returns a freshly built list.
        /// </summary>
        public List<string> GetSurfaceMacroNames => Components.UI.Macros.Macros.InputHandler.GetSurfaceButtonNamesCollectionForSurfaceButton(true);
        public List<string> GetSurfaceMacroAliases => Components.UI.Macros.Macros.InputHandler.GetSurfaceButtonAliasesCollectionForSurfaceButton(true);

        private IStateUIChanges _stateUIChanges;

        public IStateUIChanges TheStateUIChanges
        {
            get => _stateUIChanges;
            set => _stateUIChanges = value;
        }

        private IButtonMappings _switcherRowMappings;

        public IButtonMappings SwitcherRowMappings
        {
            get => _switcherRowMappings;
            set => _switcherRowMappings = value;
        }

        private IDisplayManager _lcdDisplayManager;
        public IDisplayManager LcdDispMan
        {
            get => _lcdDisplayManager;
            set => _lcdDisplayManager = value;
        }

        private VUMeters _vuMeters;
        public VUMeters TheVuMeters
        {
            get => _vuMeters;
            set => _vuMeters = value;
        }
        public bool HasPreviz => Versioning.ShowPrevizTab;

        /// <summary>
        /// If True SurfaceConfig Method is already executing in a thread context.
        /// This is needed to cater for N number of emissions while still executing Methods 
        /// 
        /// </summary>
        public bool InsideSurfaceConfigMethod { get; set; }

        /// <summary>
        /// Joins the registered directory and FlexConfigFileName. For example, directory "cfg" with
        /// file "a.xml" gives "cfg\a.xml". A missing key or an empty directory yields an empty
        /// string, which SetupConfig treats as having nothing to load.
        /// </summary>
        public string Config
        {
            get
            {
                if (FlexCSesConfigPath.TryGetValue(FlexConfigFileName, out string configDir) &&
                   !string.IsNullOrEmpty(configDir))

                    return Path.Combine(configDir, FlexConfigFileName);

                return string.Empty;
            }
        }

        private ButtonHandler _buttonHandler;
        public ButtonHandler TheButtonHandler
        {
            get => _buttonHandler;
            set => _buttonHandler = value;
        }

        /// <summary>
        /// Falls back to an empty list when the loader has no button list, so callers can enumerate
        /// the result without a null check.
        /// </summary>
        public List<ButtonCS> GetButtonList => SurfaceCntrlLoader.ListOfButtons ?? new List<ButtonCS>();

        private TBarLEDs _tbarLeds;
        public TBarLEDs TbarLeds
        {
            get => _tbarLeds;
            set => _tbarLeds = value;
        }

        private SurfaceModes _surfaceMode;
        public SurfaceModes SurfaceMode
        {
            get => _surfaceMode;
            set => _surfaceMode = value;
        }

        private IShorcutMappings _shorcutMappings;
        public IShorcutMappings ShrtcutMappings
        {
            get => _shorcutMappings;
            set => _shorcutMappings = value;
        }

        private IShortcutGenerator _shortcutGenerator;
        public IShortcutGenerator ShrtCutGenerator
        {
            get => _shortcutGenerator;
            set => _shortcutGenerator = value;
        }

        private JoystickMode _joystickMode;
        public JoystickMode TheJoystickMode
        {
            get => _joystickMode;
            set => _joystickMode = value;
        }

        private IButtonsColorScheme _buttonsColorScheme;

        public IButtonsColorScheme BtnColourScheme
        {
            get => _buttonsColorScheme;
            set => _buttonsColorScheme = value;
        }

        /// <summary>
        /// Starts as none. The setter raises DDrModeChanged only when the value changes to
        /// something other than none, so clearing the delegate back to none raises no event.
        /// </summary>
        private DDRDelegates _ddrDelegate = DDRDelegates.none;
        public DDRDelegates TheDDrDelegate
        {
            get => _ddrDelegate;
            set
            {
                if (_ddrDelegate != value)
                {
                    _ddrDelegate = value;
                    if (_ddrDelegate != DDRDelegates.none)
                    {
                        OnDDrModeChanged();
                    }
                }
            }
        }

        private bool _isShuttle;
        /// <summary>
        /// Unlike TheDDrDelegate, ShuttleChanged fires on every change in either direction.
        /// </summary>
        public bool IsShuttle
        {
            get => _isShuttle;
            set
            {
                if (_isShuttle != value)
                {
                    _isShuttle = value;
                    OnShuttleChanged();
                }
            }
        }

        private JoyRockerShortcutGenerator _joyRockerShortcutGenerator;
        public JoyRockerShortcutGenerator TheJoyRockerShortcutGenerator
        {
            get => _joyRockerShortcutGenerator;
            set => _joyRockerShortcutGenerator = value;
        }

        /// <summary>
        /// Static record configuration shared by all surfaces. The record source methods at the end
        /// read it, and they return empty results or zero while it is null.
        /// </summary>
        private static RecordConfiguration _recordConfig = null;
        public static RecordConfiguration TheRecordConfig
        {
            get => _recordConfig;
            set => _recordConfig = value;
        }

        public virtual bool IsSelectInput { get; set; }
        public bool IsSelectCamSetToMain { get; set; }
        public string IsMediaCut { get; set; }
        /// <summary>
        /// Looks up the loader index mapped to Alt and reads that button's pressed state. It
        /// returns false when there is no mapping table, no Alt entry, or the loader returns no
        /// button.
        /// </summary>
        public bool IsAltPressed
        {
            get
            {
                if (this._modifierMappings !=null && this._modifierMappings.TryGetValue(Modifiers.Alt, out int index))
                {
                    var btn = this.SurfaceCntrlLoader.GetModifier(index);
                    if (btn != null)
                        return btn.IsBtnPressed;
                }
                return false;
            }
        }
        public bool IsShiftPressed
        {
            get
            {
                if (this._modifierMappings != null && this._modifierMappings.TryGetValue(Modifiers.Shift, out int index))
                {
                    var btn = this.SurfaceCntrlLoader.GetModifier(index);
                    if (btn != null)
                        return btn.IsBtnPressed;
                }
                return false;
            }
        }

        private Stripe _stripeMode;
        /// <summary>
        /// On a real change, first sends the new value as text to the "flexone_set_stripe_delegate"
        /// macro shortcut, then raises StripeModeChanged.
        /// </summary>
        public Stripe StripeMode
        {
            get => _stripeMode;
            set
            {
                if (_stripeMode != value)
                {
                    _stripeMode = value;
                    Shortcuts.GetShortcuts().SendShortcutToMacro("flexone_set_stripe_delegate", $"{value}");
                    OnStripeModeChanged();
                }
            }
        }

        public bool IsGrabPressed
        {
            get
            {
                if (this._modifierMappings != null && this._modifierMappings.TryGetValue(Modifiers.Grab, out int index))
                {
                    var btn = this.SurfaceCntrlLoader.GetModifier(index);
                    if (btn != null)
                        return btn.IsBtnPressed;
                }
                return false;
            }
        }

        public bool IsReplayPressed
        {
            get
            {
                if (this._modifierMappings != null && this._modifierMappings.TryGetValue(Modifiers.Replay, out int index))
                {
                    var btn = this.SurfaceCntrlLoader.GetModifier(index);
                    if (btn != null)
                        return btn.IsBtnPressed;
                }
                return false;
            }
        }
        /// <summary>
        /// Reads the "follow_preview" button, which has no stripe row. The getter treats a missing
        /// button as false. The setter does nothing when the button is missing, and otherwise
        /// refreshes the follow-preview colours after changing the toggle.
        /// </summary>
        public virtual bool IsFollowPreview
        {
            get
            {
                ButtonCS btn = SurfaceCntrlLoader.GetBtnCS("follow_preview", StripeRowType.None);
                return btn is { IsToggled: true };
            }
            set
            {
                ButtonCS btn = SurfaceCntrlLoader.GetBtnCS("follow_preview", StripeRowType.None);
                if (btn != null)
                {
                    btn.IsToggled = value;
                    BtnColourScheme.UpdateFollowPreview();
                }
            }
        }

        /// <summary>
        /// True when the first toggle button whose name matches Ddr1BtnName is held down and Shift
        /// is not held. DDR2 uses the same rule.
        /// </summary>
        public bool IsDDR1dDelegatePressed
        {
            get
            {
                ButtonCS btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.HWMode == HWType.ToggleButton && ControlsHelper.FastEquals(btn2find.Name, this.Ddr1BtnName));
                return btn != null && btn is { IsBtnPressed: true } && !IsShiftPressed;
            }
        }

        public bool IsDDR2dDelegatePressed
        {
            get
            {
                ButtonCS btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.HWMode == HWType.ToggleButton && ControlsHelper.FastEquals(btn2find.Name, this.Ddr2BtnName));
                return btn != null && btn is { IsBtnPressed: true } && !IsShiftPressed;

            }
        }

        /// <summary>
        /// On an NxGenCS instance this delegate also needs Shift held, which is the reverse of DDR1
        /// and DDR2. On other subclasses, Shift is ignored. DDR4 follows the same rule.
        /// </summary>
        public bool IsDDR3dDelegatePressed
        {
            get
            {
                ButtonCS btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.HWMode == HWType.ToggleButton && ControlsHelper.FastEquals(btn2find.Name, this.Ddr3BtnName));
                return btn != null && btn is { IsBtnPressed: true } && (this is not NxGenCS || IsShiftPressed); // This is to make whole FlexOne work

            }
        }

        public bool IsDDR4dDelegatePressed
        {
            get
            {
                ButtonCS btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.HWMode == HWType.ToggleButton && ControlsHelper.FastEquals(btn2find.Name, this.Ddr4BtnName));
                return btn != null && btn is { IsBtnPressed: true } && (this is not NxGenCS || IsShiftPressed); // This is to make whole FlexOne work
            }
        }

        /// <summary>
        /// The sound delegate ignores Shift entirely.
        /// </summary>
        public bool IsSounddDelegatePressed
        {
            get
            {
                ButtonCS btn = SurfaceCntrlLoader.ListOfButtons?.Find(btn2find => btn2find.HWMode == HWType.ToggleButton && ControlsHelper.FastEquals(btn2find.Name, this.SoundBtnName));
                return btn != null && btn is { IsBtnPressed: true };
            }
        }

        /// <summary>
        /// Created empty on first read and filled only once PreviewOutput columns exist. ddr1 to
        /// ddr4 map to the first four PreviewOutput columns in their returned order, and sound maps
        /// to the column whose id is "Sound". Each key is added only once, so later reads keep the
        /// first mapping. This needs at least four PreviewOutput columns, because ElementAt throws
        /// when an index is out of range.
        /// </summary>
        private Dictionary<DDRDelegates, Column> _ddrColumnByDelegates = null;
        public Dictionary<DDRDelegates, Column> DDRColumnByDelegates
        {
            get
            {
                if (_ddrColumnByDelegates == null)
                {
                    _ddrColumnByDelegates = new Dictionary<DDRDelegates, Column>();
                }

                if (ColumnList.GetColumnList().GetColumnByType(ColumnType.PreviewOutput) != null)
                {
                    lock (objDdr)
                    {
                        if (!_ddrColumnByDelegates.ContainsKey(DDRDelegates.ddr1))
                        {
                            _ddrColumnByDelegates.Add(DDRDelegates.ddr1, ColumnList.GetColumnList().GetColumnByType(ColumnType.PreviewOutput).ElementAt(0));
                        }

                        if (!_ddrColumnByDelegates.ContainsKey(DDRDelegates.ddr2))
                        {
                            _ddrColumnByDelegates.Add(DDRDelegates.ddr2, ColumnList.GetColumnList().GetColumnByType(ColumnType.PreviewOutput).ElementAt(1));
                        }

                        if (!_ddrColumnByDelegates.ContainsKey(DDRDelegates.ddr3))
                        {
                            _ddrColumnByDelegates.Add(DDRDelegates.ddr3, ColumnList.GetColumnList().GetColumnByType(ColumnType.PreviewOutput).ElementAt(2));
                        }

                        if (!_ddrColumnByDelegates.ContainsKey(DDRDelegates.ddr4))
                        {
                            _ddrColumnByDelegates.Add(DDRDelegates.ddr4, ColumnList.GetColumnList().GetColumnByType(ColumnType.PreviewOutput).ElementAt(3));
                        }

                        if (!_ddrColumnByDelegates.ContainsKey(DDRDelegates.sound))
                        {
                            _ddrColumnByDelegates.Add(DDRDelegates.sound, ColumnList.GetColumnList().GetColumnById("Sound"));
                        }
                    }
                }
                
                return _ddrColumnByDelegates;
            }
        }
        #endregion

        #region Handle Methods

        #region Handling Connection/Disconnection
        /// <summary>
        /// Builds the connection notice. Without a SurfaceName, it uses SurfaceID with "flexcs-"
        /// removed. The firmware text keeps only the first two dash-separated parts, so "4-2-7-x"
        /// shows as "4-2". The link built from SurfaceIp is passed twice, at MODULE priority.
        /// </summary>
        public void ShowFlexSurfaceConnected()
        {
            string sSurfaceName = string.IsNullOrEmpty(this.SurfaceName) ? this.SurfaceID.Replace(@"flexcs-", string.Empty) : this.SurfaceName;
            string sMessage = string.Format("Flex Control Panel {0} Connected. ", sSurfaceName);
            if (!string.IsNullOrEmpty(this.SurfaceVersion))
            {
                string[] asVerInfo = this.SurfaceVersion.Split('-');
                sMessage += $" Firmware Version: {string.Join('-', asVerInfo.Take(2))}";
            }
            var ipUrl = $" http://{this.SurfaceIp}";
            Components.UI.Config.NotificationSystem.Instance.AddMessage(sMessage, Components.UI.Config.PriorityLevel.MODULE, ipUrl, ipUrl);
            
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{SurfaceID}:Connection Established", 
                "FlexCS");
        }

        /// <summary>
        /// Show pop up notification on disconnection
        /// </summary>
        public void ShowFlexSurfaceDisConnected()
        {
            // The disconnect notice is suppressed when the disconnect was manual, and is otherwise
            // posted at HIGH priority.
            if (!SurfaceManuallyDisconnected)
            {
                string sSurfaceName = string.IsNullOrEmpty(this.SurfaceName) ? this.SurfaceID.Replace(@"flexcs-", string.Empty) : this.SurfaceName;
                string sMessage = string.Format("Flex Control Panel {0} Disconnected.", sSurfaceName);
                Components.UI.Config.NotificationSystem.Instance.AddMessage(sMessage, Components.UI.Config.PriorityLevel.HIGH);

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{SurfaceID}:Disconnected", 
                    "FlexCS");
            }
        }
        #endregion


        /// <summary>
        /// Handles the surface's own config arriving. It runs InitSurface and PostInitConfig with
        /// the given surface's Config path, marks that surface as having sent its config, and only
        /// then verifies the indexes. SetupConfig checks this flag to decide whether it must run
        /// the same init itself.
        /// </summary>
        public void ConfirmConfigIndexes(IFlexCS iflexcs, XElement xeSurfaceConfig)
        {
            InitSurface();
            PostInitConfig(iflexcs.Config);
            iflexcs.HasFlexCSSentSurfaceConfig = true;
            VerifyConfigIndexesAndTypes(xeSurfaceConfig);
        }
        internal abstract void VerifyConfigIndexesAndTypes(XElement xeSurfaceConfig);
        /// <summary>
        /// Runs under lockme and acts only when the given surface has a non-empty Config path that
        /// points to an existing file. It loads the file into the controls loader and records that
        /// the path was set. If the surface config already arrived, it verifies the saved static
        /// config and then runs InitSurface and PostInitConfig, so setup completes whichever half
        /// arrives last.
        /// </summary>
        public void SetupConfig(IFlexCS iflexcs)
        {
            lock (lockme)
            {
                if (!string.IsNullOrEmpty(iflexcs.Config))
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                        $"{SurfaceID}:{nameof(iflexcs.Config)} path not empty:{iflexcs.Config}", "FlexCS");

                    if (File.Exists(iflexcs.Config)) // Does file exist
                    {
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(
                            $"{SurfaceID}:{nameof(iflexcs.Config)} path exists", "FlexCS");

                        SurfaceCntrlLoader.InitConfig(iflexcs);

                        iflexcs.HasTCFlexSetConfigPath = true;
                        if (iflexcs.HasFlexCSSentSurfaceConfig)
                        {
                            if (FlexSurfaceConfig == null)
                            {
                                // DebuggerBreak has an empty body, so when no saved config exists
                                // this call does nothing, verification is skipped and init still
                                // runs.
                                DebuggerBreak();
                            }
                            else
                            {
                                VerifyConfigIndexesAndTypes(FlexSurfaceConfig);
                            }
                            InitSurface();
                            PostInitConfig(iflexcs.Config);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the expanding XML with a deep copy of EthSurface, so later edits to the
        /// expanding copy leave EthSurface unchanged. The XElement copy constructor throws if
        /// EthSurface is null.
        /// </summary>
        public void ClearExpandingEtherSurfaceXML()
        {
            _xeExpEthSurface = new XElement(_xeEthSurface);
        }
        #endregion


        /// <summary>
        /// Resolves the macro name for a surface button through the shared macro input handler.
        /// </summary>
        internal string GetMacroName(string surfaceMacroName)
        {
            return Components.UI.Macros.Macros.InputHandler.GetMacroNameForSurfaceButton(surfaceMacroName, false);
        }
        /// <summary>
        /// Leaves select-input, select-camera and shuttle modes. Setting IsShuttle raises
        /// ShuttleChanged only if shuttle was on. It then updates the UI state and points the
        /// joystick/rocker at the source B column of the first switcher view model. First() throws
        /// if there are no switcher view models.
        /// </summary>
        public virtual void SetFollowPreview()
        {
            this.IsSelectInput = false;
            this.IsSelectCamSetToMain = false;
            this.IsShuttle = false;

            _stateUIChanges.TurnOffSelectSrcMain();
            _stateUIChanges.OnFollowPreviewCHanged(true);

            _stateUIChanges.SetSelectCamBtnBlink(false);

            Column col = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.SourceBColumn();
            if (col != null)
            {
                SetJoyRockSource(col);
            }

        }
        /// <summary>
        /// For a MiniPreviewOutput column, First() requires a switcher view model whose incoming
        /// column is this exact column, and shuttle is turned off before the source is set. Any
        /// other column sets the joystick/rocker source directly.
        /// </summary>
        public void SetJoyRockSource(Column col)
        {
            if (col != null && col.Type == ColumnType.MiniPreviewOutput)
            {
                var tempMySwitcherViewModel = Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.First(model => col == model.TheSwitcherPaneData.IncSimInpData.TheeColumn);
                if (tempMySwitcherViewModel != null)
                {
                    IsShuttle = false;
                    this.TheJoyRockerShortcutGenerator.SetSource(col.Id);
                }
            }
            else
            {
                this.TheJoyRockerShortcutGenerator.SetSource(col.Id);
            }

        }

        /// <summary>
        /// Routes a raw button event according to the current lock mode. In normal mode every event
        /// goes straight to the button handler together with this surface.
        /// </summary>
        public void ButtonCSChanged(int index, bool pressed, double duration)
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{SurfaceID}:{index}:{pressed}:{duration}", "FlexCS");
            if (IsInLockBtnMode)
            {
                // In lock-buttons mode, buttons in the returned list cannot be locked. Only the
                // button that leaves this mode is forwarded, and the others just blink.
                ButtonCS btn = this.SurfaceCntrlLoader.GetBtnCS(index);

                if (SurfaceCntrlLoader.GetLOCKableButtons
                    (ISurfaceControlsLoader.LockSurface.LockBtns, out List<ButtonCS> btnLockMblList) != default)
                {
                    if (btnLockMblList.Any(nonLockbtn => nonLockbtn.Index == index))
                    {
                        if (btn.IsGetOutOfLockBtnModeBtn)
                        {
                            _buttonHandler.ButtonCSChanged(this, index, pressed, duration);
                            return;
                        }

                        btn.ShouldBlink = true;
                        // Clears the blink about 3.3 seconds later in a continuation. The task is
                        // discarded, so nothing waits for it.
                        _ = Task.Delay(3333).ContinueWith(_ => btn.ShouldBlink = false);
                    }
                    else
                    {
                        // A listed-out button flips its own lock state on press only. Releases are
                        // ignored, and the event is never forwarded.
                        if (pressed)
                        {
                            if (btn.IsLocked)
                                btn.IsLocked = false;
                            else
                                btn.IsLocked = true;
                        }
                    }
                }
            }
            else if (IsInLockAllMode)
            {
                // In lock-all mode, only the listed button that leaves the mode is forwarded.
                // Every other event, whether listed or not, is dropped.
                ButtonCS btn = this.SurfaceCntrlLoader.GetBtnCS(index);

                if (SurfaceCntrlLoader.GetLOCKableButtons
                    (ISurfaceControlsLoader.LockSurface.LockAll, out List<ButtonCS> btnLockMblList) != default)
                {
                    if (btnLockMblList.Any(nonLockbtn => nonLockbtn.Index == index))
                    {
                        if (btn.IsGetOutOfLockAllModeBtn)
                        {
                            _buttonHandler.ButtonCSChanged(this, index, pressed, duration);
                            return;
                        }
                    }
                    else
                        return;
                }
            }
            else
            {
                _buttonHandler.ButtonCSChanged(this, index, pressed, duration);
            }
        }
        /// <summary>
        /// Finds the first analog with this index. An unknown index, or a missing analog list, is
        /// ignored. The loader event is raised with the analog itself as the sender.
        /// </summary>
        public void AnalogChanged(int index, double value)
        {
            Analog analog = SurfaceCntrlLoader.ListOfAnalogs?.Find(Ana => Ana.Index == index);
            if (analog != null)
            {
                analog.UpdateAnalog(value);
                SurfaceCntrlLoader.OnAnyAnalogChanged(analog, new EventArgs<Analog>(analog)); // Handles LCD brightness
            }
        }
        /// <summary>
        /// Compares dir with the rotary's own left and right direction values. A value equal to
        /// neither maps to NA and is still passed on through UpdateRotary and the loader event,
        /// which is raised with a null sender.
        /// </summary>
        public void RotaryChanged(int index, int dir)
        {
            Trace.WriteLine(dir, index.ToString());
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"Rotary Index {index} Value {dir}", "FlexCS");
            Rotary rot = SurfaceCntrlLoader.ListOfRotaries.Find(Rot => Rot.Index == index);
            if (rot != null)
            {
                Rotary.Direction direction = dir == rot.LeftDirection ? Rotary.Direction.LEFT : dir == rot.RightDirection ? Rotary.Direction.RIGHT : Rotary.Direction.NA;
                rot.UpdateRotary(direction);
                SurfaceCntrlLoader.OnAnyRotaryChanged(null, new EventArgs<Rotary>(rot));
            }
        }

        public ButtonCS GetBtnCS(int index)
        {
            return SurfaceCntrlLoader.GetBtnCS(index);
        }
        /// <summary>
        /// Without a stripe row, uses this surface's StripeMode. With a row, only FlexDual is
        /// handled: row 1 reads the bottom stripe row and any other number reads the top one, while
        /// other subclasses return an empty string. Stripe10 is tested first, then Stripe1 to
        /// Stripe9. StripeN.HasFlag(mode) is true when every bit of mode is also in StripeN, so a
        /// mode with no bits set matches Stripe10 at once. When no test matches, Stripe10 is
        /// returned as well.
        /// </summary>
        public string GetSingleSelectedStripe(int? stripeRow = null)
        {
            if (stripeRow != null)
            {
                switch (this)
                {
                    case FlexDual df:
                        {
                            if (stripeRow == 1)
                            {
                                if (Stripe.Stripe10.HasFlag(df.StripeRowBot.StripeMode) == true) return Stripe.Stripe10.ToString();
                                else if (Stripe.Stripe1.HasFlag(df.StripeRowBot.StripeMode) == true) return Stripe.Stripe1.ToString();
                                else if (Stripe.Stripe2.HasFlag(df.StripeRowBot.StripeMode) == true) return Stripe.Stripe2.ToString();
                                else if (Stripe.Stripe3.HasFlag(df.StripeRowBot.StripeMode) == true) return Stripe.Stripe3.ToString();
                                else if (Stripe.Stripe4.HasFlag(df.StripeRowBot.StripeMode) == true) return Stripe.Stripe4.ToString();
                                else if (Stripe.Stripe5.HasFlag(df.StripeRowBot.StripeMode) == true) return Stripe.Stripe5.ToString();
                                else if (Stripe.Stripe6.HasFlag(df.StripeRowBot.StripeMode) == true) return Stripe.Stripe6.ToString();
                                else if (Stripe.Stripe7.HasFlag(df.StripeRowBot.StripeMode) == true) return Stripe.Stripe7.ToString();
                                else if (Stripe.Stripe8.HasFlag(df.StripeRowBot.StripeMode) == true) return Stripe.Stripe8.ToString();
                                else if (Stripe.Stripe9.HasFlag(df.StripeRowBot.StripeMode) == true) return Stripe.Stripe9.ToString();
                                return Stripe.Stripe10.ToString();
                            }
                            else
                            {
                                if (Stripe.Stripe10.HasFlag(df.StripeRowTop.StripeMode) == true) return Stripe.Stripe10.ToString();
                                else if (Stripe.Stripe1.HasFlag(df.StripeRowTop.StripeMode) == true) return Stripe.Stripe1.ToString();
                                else if (Stripe.Stripe2.HasFlag(df.StripeRowTop.StripeMode) == true) return Stripe.Stripe2.ToString();
                                else if (Stripe.Stripe3.HasFlag(df.StripeRowTop.StripeMode) == true) return Stripe.Stripe3.ToString();
                                else if (Stripe.Stripe4.HasFlag(df.StripeRowTop.StripeMode) == true) return Stripe.Stripe4.ToString();
                                else if (Stripe.Stripe5.HasFlag(df.StripeRowTop.StripeMode) == true) return Stripe.Stripe5.ToString();
                                else if (Stripe.Stripe6.HasFlag(df.StripeRowTop.StripeMode) == true) return Stripe.Stripe6.ToString();
                                else if (Stripe.Stripe7.HasFlag(df.StripeRowTop.StripeMode) == true) return Stripe.Stripe7.ToString();
                                else if (Stripe.Stripe8.HasFlag(df.StripeRowTop.StripeMode) == true) return Stripe.Stripe8.ToString();
                                else if (Stripe.Stripe9.HasFlag(df.StripeRowTop.StripeMode) == true) return Stripe.Stripe9.ToString();
                                return Stripe.Stripe10.ToString();
                            }
                        }
                }
                return string.Empty;
            }
            if (Stripe.Stripe10.HasFlag(StripeMode) == true) return Stripe.Stripe10.ToString();
            else if (Stripe.Stripe1.HasFlag(StripeMode) == true) return Stripe.Stripe1.ToString();
            else if (Stripe.Stripe2.HasFlag(StripeMode) == true) return Stripe.Stripe2.ToString();
            else if (Stripe.Stripe3.HasFlag(StripeMode) == true) return Stripe.Stripe3.ToString();
            else if (Stripe.Stripe4.HasFlag(StripeMode) == true) return Stripe.Stripe4.ToString();
            else if (Stripe.Stripe5.HasFlag(StripeMode) == true) return Stripe.Stripe5.ToString();
            else if (Stripe.Stripe6.HasFlag(StripeMode) == true) return Stripe.Stripe6.ToString();
            else if (Stripe.Stripe7.HasFlag(StripeMode) == true) return Stripe.Stripe7.ToString();
            else if (Stripe.Stripe8.HasFlag(StripeMode) == true) return Stripe.Stripe8.ToString();
            else if (Stripe.Stripe9.HasFlag(StripeMode) == true) return Stripe.Stripe9.ToString();
            return Stripe.Stripe10.ToString();
        }

        /// <summary>
        /// These raisers call the handlers with a null sender. OnLayoutModeChangedChanged raises
        /// SurfaceModeChanged.
        /// </summary>
        public void OnStripeModeChanged()
        {
            if (StripeModeChanged != null) StripeModeChanged(null, EventArgs.Empty);
        }
        public void OnLayoutModeChangedChanged()
        {
            if (SurfaceModeChanged != null) SurfaceModeChanged(null, EventArgs.Empty);
        }
        public void OnDDrModeChanged()
        {
            if (DDrModeChanged != null) DDrModeChanged(null, EventArgs.Empty);
        }
        public void OnShuttleChanged()
        {
            if (ShuttleChanged != null) ShuttleChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Acts only when every listed button is a toggle button with a group scope. The group is
        /// taken from the first button, optionally limited to a stripe row. Members in the list are
        /// toggled on and all others are toggled off. It returns true if at least one listed button
        /// was found in that group. An empty list passes TrueForAll and then makes First() throw.
        /// </summary>
        public bool SelectAndDeSelectSwitcherButtons(List<ButtonCS> btnsToToggleOn, StripeRowType stripeRowType = StripeRowType.None)
        {
            bool hasHandled = false;

            if (btnsToToggleOn.TrueForAll(btn =>
                btn.HWMode == HWType.ToggleButton && !string.IsNullOrEmpty(btn.GroupScope)))
            {
                var btnsToToggleOff = stripeRowType == StripeRowType.None ? SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, btnsToToggleOn.First().GroupScope) : SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, btnsToToggleOn.First().GroupScope, stripeRowType);
                if (btnsToToggleOff != null && btnsToToggleOff.Count != 0)
                {
                    foreach (var thisBtn in btnsToToggleOff)
                    {
                        if (btnsToToggleOn.Any(btn => btn == thisBtn))
                        {
                            thisBtn.IsToggled = true;
                            hasHandled = true;
                        }
                        else
                        {
                            thisBtn.IsToggled = false;
                        }
                    }
                }
            }
            return hasHandled;
        }

        /// <summary>
        /// Clears the toggle on every button that shares this button's group scope, optionally
        /// within one stripe row. It does nothing for a null button or a non-toggle button.
        /// </summary>
        public bool DeSelectAllSwitcherButtonsInRow(ButtonCS btn, StripeRowType stripeRowType = StripeRowType.None)
        {
            bool hasHandled = false;
            if (btn != null && btn.HWMode == HWType.ToggleButton && !string.IsNullOrEmpty(btn.GroupScope))
            {
                var btnsToToggleOff = stripeRowType == StripeRowType.None ? SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, btn.GroupScope) : SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, btn.GroupScope, stripeRowType);
                if (btnsToToggleOff != null && btnsToToggleOff.Count != 0)
                {
                    foreach (var thisBtn in btnsToToggleOff)
                    {
                        thisBtn.IsToggled = false;
                    }
                }
            }
            return hasHandled;
        }
        /// <summary>
        /// Clears the toggle on every button the row mappings return for this row type and stripe
        /// row.
        /// </summary>
        public bool DeSelectAllSwitcherButtonsInRow(IButtonMappings.FlexCSRowType rowtype, StripeRowType stripeRowType = StripeRowType.None)
        {
            bool hasHandled = false;
            var lstBtnData = this.SwitcherRowMappings.GetButtonCSbyRowType(rowtype, stripeRowType);
            if (lstBtnData != null && lstBtnData.Count != 0)
            {
                foreach (var btnData in lstBtnData)
                {
                    btnData.btn.IsToggled = false;
                }
            }
            return hasHandled;
        }
        /// <summary>
        /// Follows the same pattern as SelectAndDeSelectSwitcherButtons, but sets ShouldPulse
        /// instead of IsToggled. Other group members are cleared only when their ShouldPulse is
        /// currently set, and true is returned when a listed button is found in the group.
        /// </summary>
        public bool PulseSelectedAndDeSelectRest(List<ButtonCS> btnsToPulse, StripeRowType stripeRowType = StripeRowType.None)
        {
            bool hasHandled = false;
            if (btnsToPulse.TrueForAll(btn =>
                btn.HWMode == HWType.ToggleButton && !string.IsNullOrEmpty(btn.GroupScope)))
            {
                var btnsToPulseOffs = stripeRowType == StripeRowType.None ? SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, btnsToPulse.First().GroupScope) : SurfaceCntrlLoader.GetButtonsBy(GetBy.GroupScope, btnsToPulse.First().GroupScope, stripeRowType);
                if (btnsToPulseOffs != null && btnsToPulseOffs.Count != 0)
                {
                    foreach (var thisBtn in btnsToPulseOffs)
                    {
                        if (btnsToPulse.Any(btn => btn == thisBtn))
                        {
                            thisBtn.ShouldPulse = true;
                            hasHandled = true;
                        }
                        else
                        {
                            if (thisBtn.ShouldPulse)
                                thisBtn.ShouldPulse = false;
                        }
                    }
                }
            }
            return hasHandled;
        }
        /// <summary>
        /// Stops pulsing for the buttons in this row type, deciding from IsPulsing rather than
        /// ShouldPulse.
        /// </summary>
        public bool UnPulseAllBtnsInRowType(IButtonMappings.FlexCSRowType rowtype, StripeRowType stripeRowType = StripeRowType.None)
        {
            bool hasHandled = false;
            var lstBtnData = this.SwitcherRowMappings.GetButtonCSbyRowType(rowtype, stripeRowType);
            if (lstBtnData != null && lstBtnData.Count != 0)
            {
                foreach (var btnData in lstBtnData)
                {
                    if (btnData.btn.IsPulsing)
                    {
                        btnData.btn.ShouldPulse = false;
                    }
                }
            }
            return hasHandled;
        }
        #endregion

        /// <summary>
        /// Turns the index into a single enum value through 2 to the power of the index, parsed as
        /// a numeric string, so index 0 gives "1" and index 3 gives "8". Each delegate is included
        /// when its button is held, or when force is set and it is the selected one.
        /// </summary>
        public virtual void SetMediaBinDelegates(int iMediaBinDelegate, bool force = false)
        {
            double ddrDelegateSelection = Math.Pow(2, iMediaBinDelegate);
            DDRDelegates curDelSelected = (DDRDelegates)Enum.Parse(typeof(DDRDelegates), ddrDelegateSelection.ToString());
            DDRDelegates temp_ddrDelegate = DDRDelegates.none;
            if (IsDDR1dDelegatePressed || (force && curDelSelected == DDRDelegates.ddr1)) temp_ddrDelegate |= DDRDelegates.ddr1; else temp_ddrDelegate &= ~DDRDelegates.ddr1;
            if (IsDDR2dDelegatePressed || (force && curDelSelected == DDRDelegates.ddr2)) temp_ddrDelegate |= DDRDelegates.ddr2; else temp_ddrDelegate &= ~DDRDelegates.ddr2;
            if (IsDDR3dDelegatePressed || (force && curDelSelected == DDRDelegates.ddr3)) temp_ddrDelegate |= DDRDelegates.ddr3; else temp_ddrDelegate &= ~DDRDelegates.ddr3;
            if (IsDDR4dDelegatePressed || (force && curDelSelected == DDRDelegates.ddr4)) temp_ddrDelegate |= DDRDelegates.ddr4; else temp_ddrDelegate &= ~DDRDelegates.ddr4;
            if (IsSounddDelegatePressed || (force && curDelSelected == DDRDelegates.sound)) temp_ddrDelegate |= DDRDelegates.sound; else temp_ddrDelegate &= ~DDRDelegates.sound;

            // FlexDual keeps every selected delegate, then publishes only the first one in the
            // order ddr1, ddr2, ddr3, ddr4, sound, because of the break. Other subclasses keep
            // just the first flag returned by DeconstructFlags.
            if (this is FlexDual)
            {
                TheDDrDelegate = temp_ddrDelegate;

                List<DDRDelegates> flagVals = ControlsHelper.DeconstructFlagsV(TheDDrDelegate);
                List<DDRDelegates> orderVals = new List<DDRDelegates>() { DDRDelegates.ddr1, DDRDelegates.ddr2, DDRDelegates.ddr3, DDRDelegates.ddr4, DDRDelegates.sound };

                foreach (var item in ControlsHelper.OrderByUsingIndexOf(flagVals, orderVals))
                {
                    string ddrState = item.ToString();
                    // When no column has the delegate's name as its id, it tries "GFX" plus the
                    // number taken from that name minus 2. If that number is 3 the lookup is
                    // "GFX1", and the GFX column's id is used only if that column exists.
                    if (ColumnList.GetColumnList().GetColumnById(ddrState) == null)
                    {
                        Column tempGfxCol = ColumnList.GetColumnList().GetColumnById("GFX" + (ControlsHelper.ExtractNumbersAsInt(ddrState) - 2));
                        if (tempGfxCol != null)
                            ddrState = tempGfxCol.Id;
                    }
                    Shortcuts.GetShortcuts().SetState("flexdual_media_delegate", $"{ddrState}");
                    break;
                }
            }
            else
            {
                TheDDrDelegate = ControlsHelper.DeconstructFlags(temp_ddrDelegate).First();
            }

        }

        /// <summary>
        /// Counts the output record rows in the static record config, or returns 0 while there is
        /// none.
        /// </summary>
        public int GetMixesCount()
        {
            if (_recordConfig != null)
            {
                return _recordConfig.NDIOutputRecordRows.Count();
            }
            return 0;
        }

        /// <summary>
        /// Lists input sources whose recorder exists, is checked and has instant replay on,
        /// followed by output rows whose own flags are both on. When ReplaceOutputString is true,
        /// every "Output" in a name becomes "Mix ", so "Output2" becomes "Mix 2". It returns an
        /// empty list when there is no config or no input rows.
        /// </summary>
        public List<string> GetListOfEnabledInstantReplaySources(bool ReplaceOutputString = true)
        {
            List<string> lstOfEnabledReplaySource = new List<string>();

            if (TheRecordConfig != null && TheRecordConfig.NDIInputRecordRows != null)
            {
                IRecordService recordService = ServiceResolver.ResolveService<IRecordService>();
                if (recordService != null)
                {
                    foreach (RecordRow recordRow in TheRecordConfig.NDIInputRecordRows)
                    {
                        var tempReco= recordService.GetRecorderByColumnId(recordRow.Source.Name, GetRecorderTypeEnum.Both);
                        if (tempReco != null && tempReco.IsChecked && tempReco.InstantReplay)
                        {
                            lstOfEnabledReplaySource.Add(recordRow.Source.Name);
                        }
                    }
                }

                //output list
                foreach (RecordRow recordRow in TheRecordConfig.NDIOutputRecordRows)
                {
                    if (recordRow.IsChecked && recordRow.InstantReplay)
                    {
                        lstOfEnabledReplaySource.Add(ReplaceOutputString ? recordRow.Source.Name.Replace("Output", "Mix ") : recordRow.Source.Name);
                    }
                }
            }
            return lstOfEnabledReplaySource;
        }
        /// <summary>
        /// Lists input sources whose recorder exists and is checked, followed by checked output
        /// rows. Here "Output" is replaced only when the name starts with it, so "Output1" becomes
        /// "Mix 1" and other names are kept as they are.
        /// </summary>
        public List<string> GetListOfEnabledRecordSources()
        {
            List<string> lstOfEnabledRecordSource = new List<string>();

            if (TheRecordConfig != null && TheRecordConfig.NDIInputRecordRows != null)
            {
                IRecordService recordService = ServiceResolver.ResolveService<IRecordService>();
                if (recordService != null)
                {
                    foreach (RecordRow recordRow in TheRecordConfig.NDIInputRecordRows)
                    {
                        var tempReco = recordService.GetRecorderByColumnId(recordRow.Source.Name, GetRecorderTypeEnum.Both);
                        if (tempReco != null && tempReco.IsChecked)
                        {
                            lstOfEnabledRecordSource.Add(recordRow.Source.Name);
                        }
                    }
                }

                //output list
                foreach (RecordRow recordRow in TheRecordConfig.NDIOutputRecordRows)
                {
                    if (recordRow.IsChecked && recordRow.IsChecked)
                    {
                        lstOfEnabledRecordSource.Add((recordRow.Source.Name.StartsWith("Output") ? recordRow.Source.Name.Replace("Output", "Mix ") : recordRow.Source.Name));
                    }
                }
            }
            return lstOfEnabledRecordSource;
        }

        /// <summary>
        /// Returns every output row first, followed by each input row that has a recorder, whether
        /// or not the row is checked or replay-enabled. Input rows are skipped when the record
        /// service cannot be resolved.
        /// </summary>
        public List<RecordRow> GetListOfRecordableSources()
        {
            List<RecordRow> lstOfRecordSourceRows = new List<RecordRow>();

            if (TheRecordConfig != null && TheRecordConfig.NDIInputRecordRows != null)
            {

                foreach (RecordRow recordRow in TheRecordConfig.NDIOutputRecordRows)
                {
                    lstOfRecordSourceRows.Add(recordRow);
                }

                IRecordService recordService = ServiceResolver.ResolveService<IRecordService>();
                if (recordService != null)
                {
                    foreach (RecordRow recordRow in TheRecordConfig.NDIInputRecordRows)
                    {
                        var tempReco = recordService.GetRecorderByColumnId(recordRow.Source.Name, GetRecorderTypeEnum.Both);
                        if (tempReco != null)
                        {
                            lstOfRecordSourceRows.Add(recordRow);
                        }
                    }
                }
            }
            return lstOfRecordSourceRows;
        }
        /// <summary>
        /// Has an empty body. SetupConfig calls it when the saved surface config is missing, and
        /// the call has no effect.
        /// </summary>
        static public void DebuggerBreak()
        {
        }
    }
}
