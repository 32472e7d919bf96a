/*
 * Turns joystick shortcut values from a control surface into switcher, PTZ, media shuttle and
 * virtual-zoom shortcuts, routing each move by the layer selection held here plus the ME and mode
 * selections of two companion delegates. DelegateShortcut receives every axis value and either
 * forwards it at once (PTZ, iris, DDR/BFR pan-tilt-zoom, shuttle, virtual zoom) or stores a
 * normalised deflection in joystickPosition. A background thread, paced by a 16 ms timer, reads
 * those deflections and fires per-axis delta shortcuts between begin/finish change markers for as
 * long as any axis stays off centre. The selected input, chosen by shortcut or by following the
 * preview bus, sets the input-type flags and the _newCSPrefix that the routing uses. Disposal or
 * session exit stops the timer and releases the update thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Components.UI.Shortcuts;
using Delegate = Components.UI.Shortcuts.Delegate;
using Components.UI.Config;
using Components.UI.Switcher;
using SwitcherData = Components.UI.Switcher.Switcher;
using Components.UI.PTZ.Models;
using Camera = Components.UI.PTZ.Models.Camera;
using System.Collections.Concurrent;
using System.Timers;
using Components.UI.Switcher.Interfaces;
using System.ComponentModel;
using Framework.UI;
using Components.UI.Controls;
using System.Threading.Tasks;
using Components.UI.Controls.Utilities;
using Modules2.Replay.WPF;

namespace Modules.UI
{
    /// <summary>
    /// Owns one joystick's state and routing. It shares its selection logic with a
    /// GeminiJoystickMeDelegate (which source) and a GeminiJoystickModeDelegate (which transform
    /// mode), both built in the constructor.
    /// </summary>
    public sealed class GeminiJoystickDelegate : Delegate, IDisposable
    {
        #region Data members

        public const string BaseName = "geminijoysticklayer";

        /// <summary>
        /// Only one thumb wheel is handled, so every per-joystick loop below runs once and works on
        /// joystickPosition[0].
        /// </summary>
        private const int NumJoystics = 1;
        /// <summary>
        /// Raw axis values run 0..255. Because the centre range is the single value 128, the
        /// negative half spans 128 steps and the positive half spans 127.
        /// </summary>
        private static readonly int MAX_JOYSTICK_VALUE = 255;
        private static readonly int MIDDLE_JOYSTICK_FROM = 128;
        private static readonly int MIDDLE_JOYSTICK_TO = 128;
        /// <summary>
        /// Timer period for the update thread, which gives at most about 62 delta passes per second
        /// (1000 / 16 = 62.5).
        /// </summary>
        private static readonly int MILLISECONDS_BETWEEN_UPDATES = 16;

        /// <summary>
        /// Index i here is also the column in joystickPosition and in AxisSpeeds, so the three
        /// arrays must stay the same length (14). Axes are grouped in threes by i / 3: position,
        /// rotation, crop, crop alt, then the two scale axes.
        /// </summary>
        private static readonly string[] Axis = { "position_x", "position_y", "position_z", "rotation_x", "rotation_y", "rotation_z", "crop_x", "crop_y", "crop_z", "crop_x_alt", "crop_y_alt", "crop_z_alt", "scale_x", "scale_y" };
        /// <summary>
        /// Multiplier applied to a deflection of -1..1 before it is sent as a delta; for example a
        /// deflection of 0.5 on rotation_x sends 0.5 * -6 = -3. The negative rotation speeds
        /// reverse the sign of those two axes.
        /// </summary>
        private static readonly double[] AxisSpeeds = { 6, 6, 1.2, -6, -6, 1.2, 6, 6, 1.2, 6, 6, 6, 1.2, 1.2 };

        /// <summary>
        /// Each Elapsed tick sets _ThrottleResetEvent, which releases the update thread for one
        /// pass.
        /// </summary>
        private readonly System.Timers.Timer _ThrottleTimer = new System.Timers.Timer { Interval = MILLISECONDS_BETWEEN_UPDATES };
        /// <summary>
        /// The update thread needs both events in turn: the throttle tick and then either a pending
        /// delta or shutdown.
        /// </summary>
        private readonly AutoResetEvent _ThrottleResetEvent = new AutoResetEvent(false);
        private readonly AutoResetEvent _DeltaResetEvent = new AutoResetEvent(false);
        private readonly AutoResetEvent _ShutdownEvent = new AutoResetEvent(false);

        private int _Index;
        private string _new_cs_prefix = string.Empty;
        private string _get_Selected_Input = string.Empty;
        private string _PreviewSource = string.Empty;
        private string _SelectedInput = string.Empty;

        public static readonly string SHUTTLE_PREFIX = "shuttle";
        public static readonly string MEDIA_PREFIX = "media";
        public static readonly string SHUTTLE_SUFFIX = "_shuttle";
        /// <summary>
        /// Built per instance in the constructor: "media_shuttle" for index 1 and "media" + index +
        /// "_shuttle" for any other index.
        /// </summary>
        private readonly string SHUTTLE_SHORTCUT;
        private static readonly int SHUTTLE_MULTIPLIER = 1000;
        /// <summary>
        /// Shuttle speeds are scaled to ±1000 and then rounded toward zero to a multiple of 50, so
        /// small stick movements don't produce a new shuttle event.
        /// </summary>
        private static readonly int SHUTTLE_TICK = 50;

        public static readonly string VIRTUAL_ZOOM_PREFIX = "virtual_zoom";
        public static readonly string SUFFIX_ZOOM_SHORTCUT = "_zoom_speed_value";
        private static readonly int VIRTUAL_ZOOM_MULTIPLIER = 1;
        /// <summary>
        /// Virtual-zoom values stay in -1..1 and are rounded toward zero to a step of 0.1 before
        /// sending.
        /// </summary>
        private static readonly double VIRTUAL_ZOOM_TICK = 0.1;

        public static readonly string SUFFIX_PANX_SHORTCUT = "_panx_speed_value";
        public static readonly string SUFFIX_PANY_SHORTCUT = "_pany_speed_value";

        public static readonly string IRIS_PREFIX = "iris";

        /// <summary>
        /// Returned from ExcludeFromMultiSelect, so these two options are kept out of
        /// multi-selection.
        /// </summary>
        private static readonly string[] JoystickExcludeFromMultiSelect = new [] {  VIRTUAL_ZOOM_PREFIX, SHUTTLE_PREFIX };

        private bool _Disposed;
        private GeminiJoystickMeDelegate _MeDelegate;
        /// <summary>
        /// Last virtual-zoom value sent, keyed by full shortcut name. It is concurrent because the
        /// value is written from shortcut callbacks.
        /// </summary>
        private ConcurrentDictionary<string, double> DictLastValues = new ConcurrentDictionary<string, double>();
        /// <summary>
        /// Delta shortcuts whose final name contains one of these tags get their value negated
        /// before sending.
        /// </summary>
        static readonly string[] FlippedShortcutTags = new string[] { "up_delta", "right_delta"};
        private double[][] joystickPosition;
        private Thread m_updateThread;
        /// <summary>
        /// Last shuttle speed sent, already scaled and rounded, so ProcessShuttle sends only when
        /// the speed changes.
        /// </summary>
        private double m_LastShuttleSpeedSent = 0;
        private bool m_IsExiting;
        /// <summary>
        /// Rewrites an axis name inside a delta shortcut name. Order matters: the "_alt" rows come
        /// before their plain forms, because "crop_x" would also match inside "crop_x_alt".
        /// UpdateDeltas stops after the first match, which also keeps the rotation_x/rotation_y
        /// swap from being undone by the second row.
        /// </summary>
        private static readonly string[][] ReplacementTable = new string[][] {
            new string[] { "crop_x_alt", "right" },
            new string[] { "crop_y_alt", "down" },
            new string[] { "crop_z_alt", "all" },
            new string[] { "crop_x", "left" },
            new string[] { "crop_y", "up" },
            new string[] { "crop_z", "all" },
            new string[] { "rotation_x", "rotation_y" },
            new string[] { "rotation_y", "rotation_x" },
            new string[] { "position_z", "scale" }
        };

        /// <summary>
        /// Fragments that are joined with Index or with a source prefix to form shortcut names; for
        /// example index 1 gives "geminijoystickme1_follow_preview" and
        /// "geminijoysticklayer1_select_input".
        /// </summary>
        const string _geminijoystickme = "geminijoystickme";
        const string _follow_preview = "_follow_preview";
        const string _delegate_flags = "_delegate_flags";
        const string _ptz = "ptz";
        const string _ptz_input = "ptz_input";
        const string _default_select_input = "Input1";
        const string _select_input = "_select_input";
        const string _load_compbin = "_load_compbin";
        const string _save_to_emem = "_save_to_emem";
        const string _load_from_emem = "_load_from_emem";
        const string _select_preset = "select_preset";
        const string _save_preset = "save_preset";
        /// <summary>
        /// True while the joystick follows the preview source rather than a fixed selected input.
        /// It is written by several callbacks, some of which run after Task.Delay continuations.
        /// </summary>
        public bool IsFollowPreview = false;
        /// <summary>
        /// Set when the user picks an ME option directly; HandleFollowPreview then skips restoring
        /// the saved input, and SelectedInputChanged clears the flag again.
        /// </summary>
        public bool IsManualMEDelegateSelect = false;
        /// <summary>
        /// When set, ProcessShuttleVirtualZoomShortcut does nothing. SelectedInputChanged clears it
        /// on every call and sets it only for a non-PTZ program camera while virtual zoom, but not
        /// shuttle, is selected.
        /// </summary>
        private bool _isIgnoreSelectInput = false;

        /// <summary>
        /// Maps a lower-cased column id to the shortcut prefix that DDR/BFR pan-tilt-zoom and
        /// preset shortcuts are sent to. It is filled once, for all instances, by the static
        /// constructor.
        /// </summary>
        private static Dictionary<string, string> DictColIdPerPTZIndex = new Dictionary<string, string>();
        static GeminiJoystickDelegate()
        {
            // Program columns are numbered in list order: the first becomes "ptz_input1", the
            // second "ptz_input2", and so on. BFR and DDR columns map to "ptz_" + their own id.
            // Dictionary.Add throws if two columns share an id.
            int count = 1;
            foreach (Column ptzCol in ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.Program))
            {
                DictColIdPerPTZIndex.Add(ptzCol.Id.ToLower(), $"{_ptz_input}{count++}");
            }

            foreach (Column ddrCol in ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.BFR))
            {
                DictColIdPerPTZIndex.Add(ddrCol.Id.ToLower(), $"{_ptz}_{ddrCol.Id.ToLower()}");
            }
            foreach (Column ddrCol in ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.DDR))
            {
                DictColIdPerPTZIndex.Add(ddrCol.Id.ToLower(), $"{_ptz}_{ddrCol.Id.ToLower()}");
            }
        }

        /// <summary>
        /// Triggers this joystick's follow-preview shortcut with false once the deferral runs;
        /// _MeDelegate_SelectionChanged defers it by 555 ms after a manual ME selection.
        /// </summary>
        private DeferredAction m_DeferFollowPreviewShortcut;

        #endregion Data members

        #region Public Methods

        public GeminiJoystickDelegate(int index)
            : base(BaseName + index.ToString(), BaseName + index.ToString() + "_delegate")
        {
            Index = index;
            // Index 1 gives "media_shuttle" and index 2 gives "media2_shuttle".
            SHUTTLE_SHORTCUT = MEDIA_PREFIX + ((Index == 1) ? "" : ""+Index) + SHUTTLE_SUFFIX;
            _MeDelegate = new GeminiJoystickMeDelegate(index);
            ModeDelegate = new GeminiJoystickModeDelegate(index);
            // Both selection handlers are attached before Init and InitalizeJoystickDelegate run.
            _MeDelegate.SelectionChanged += new EventHandler<DelegateSelectionChangedArgs>(_MeDelegate_SelectionChanged);
            SelectionChanged += new EventHandler<DelegateSelectionChangedArgs>(OnSelectionChanged);
            m_DeferFollowPreviewShortcut = DeferredAction.Create(() =>
            {
                Delegate.ms_shortcuts.TriggerShortcut(_geminijoystickme + Index.ToString() + _follow_preview, (object)false);
            });

            Init();
            InitalizeJoystickDelegate();
        }

        private void InitalizeJoystickDelegate()
        {
            // Every axis starts at zero, so the update thread sends nothing until a stick moves.
            joystickPosition = new double[NumJoystics][];

            for (int joystick = 0; joystick < NumJoystics; joystick++)
            {
                joystickPosition[joystick] = new double[14];
                for (int axis = 0; axis < 14; axis++)
                {
                    joystickPosition[joystick][axis] = 0;
                }
            }

            // Session exit stops the update loop through OnTCHDExit even if Dispose is never
            // called.
            SessionHandler.GetSessionHandler().SaveForExit += new EventHandler(OnTCHDExit);

            // The update thread is a background thread, so it doesn't keep the process alive. It
            // loops until m_IsExiting is set.
            m_updateThread = new Thread(UpdateDeltasThreadProc);
            m_updateThread.Name = "UI.GeminiJoystickThread";
            m_updateThread.IsBackground = true;
            m_updateThread.Start();

            Delegate.ms_shortcuts.AttachToShortcut("surface_disconnected", OnSurfaceDisconnected);

            Delegate.ms_shortcuts.AttachToShortcut(Prefix + _select_input, OnSelectInputShortcut);
            Delegate.ms_shortcuts.AttachToShortcut(_geminijoystickme + Index.ToString() + _follow_preview, OnFollowPreviewShortcutChanged);
            // Index 1 listens to the strip2 preset shortcuts and any other index to the strip4
            // ones.
            Delegate.ms_shortcuts.AttachToShortcut(Index == 1 ? "strip2_select_preset" : "strip4_select_preset", OnPTZPresetShortcutChanged);
            Delegate.ms_shortcuts.AttachToShortcut(Index == 1 ? "strip2_save_preset" : "strip4_save_preset", OnPTZPresetShortcutChanged);

            _ThrottleTimer.Elapsed += ProcessTimer;
            _ThrottleTimer.Start();

            // Reads the input saved in the session under
            // "geminijoysticklayer{Index}_select_input"; HandleFollowPreview falls back to it when
            // follow preview is turned off.
            _get_Selected_Input = SessionHandler.GetSessionHandler().GetAttribute((Prefix + _select_input));
            // Follow preview starts on; the field and the shortcut state are both set here, before
            // the state-change handler is attached.
            Delegate.ms_shortcuts.SetState(_geminijoystickme + Index.ToString() + _follow_preview, IsFollowPreview = true);
            Delegate.ms_shortcuts.AttachToStateChange(_geminijoystickme + Index.ToString() + _follow_preview, OnFollowPreviewStateChanged);

            // Only the first simulated output's model is watched, and its source B column becomes
            // _PreviewSource in IncSimInpData_SimulatedInputDataChanged.
            var firstPvwCol = SwitcherData.ListOfAllOutSimulatedInputData.FirstOrDefault();
            if (firstPvwCol != null && firstPvwCol.SwitModel != null)
            {
                firstPvwCol.SwitModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged += IncSimInpData_SimulatedInputDataChanged;
            }
        }

             

        public override bool DisableDelegateState { get { return true; } }


        #region Keyboard shortcuts

        public int Index { get { return _Index; } set { _Index = value; } }


        public string Prefix { get { return BaseName + Index.ToString(); } }

        public string JoystickShortcutSelect { get { return Prefix + "_delegate"; } }

        /// <summary>
        /// The position of each option is its bit in delegate flag masks: "dsk1" is index 4 (mask
        /// 16) and VIRTUAL_ZOOM_PREFIX is index 8 (mask 256).
        /// </summary>
        public string[] GeminiJoystickOptions { get {
                return new string[] { "a", "b", "c", "d", "dsk1", "dsk2", "dsk3", "dsk4", VIRTUAL_ZOOM_PREFIX };
            }
        }

        public string[] GeminiJoystickShortcuts
        {
            get
            {
                return new string[] { "_x", "_x_fine", "_y", "_y_fine", "_z", "_z_fine",
                    "_x_alt", "_x_alt_fine", "_y_alt", "_y_alt_fine", "_z_alt", "_z_alt_fine",
                    "_reset", "_reset_vectors" };
            }
        }


        public override string[] Options { get { return GeminiJoystickOptions; } }

        /// <summary>
        /// Prefixes each suffix with this joystick's name; for index 1, "_x_fine" becomes
        /// "geminijoysticklayer1_x_fine".
        /// </summary>
        public override string[] ClientShortcuts
        {
            get
            {
                return (from suffix in GeminiJoystickShortcuts select Prefix + suffix).ToArray();               
            }
        }

        public override string[] ExcludeFromMultiSelect
        {
            get { return JoystickExcludeFromMultiSelect; }
        }

        /// <summary>
        /// Virtual zoom is an option of this delegate, while shuttle and iris are options of
        /// ModeDelegate.
        /// </summary>
        public bool IsVirtualZoomSelected
        {
            get { return SelectedPrefixes.Contains(VIRTUAL_ZOOM_PREFIX); }
        }

        public bool IsShuttleSelected
        {
            get { return ModeDelegate.SelectedPrefixes.Contains(SHUTTLE_PREFIX); }
        }

        public bool IsIrisSelected
        {
            get { return ModeDelegate.SelectedPrefixes.Contains(IRIS_PREFIX); }
        }

        public GeminiJoystickModeDelegate ModeDelegate { get; private set; }

        public bool InPtzMode { get; private set; }
        public bool IsSelectedInputME { get; set; }
        public bool IsSelectedInputDDR { get; set; }
        public bool IsSelectedInputBFR { get; set; }
        public bool IsSelectedInputPTZ { get; set; }

        #endregion Keyboard shortcuts

        #endregion Public Methods


        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The timer and update thread are stopped here before the wait handles are released.
        /// </summary>
        void Dispose(bool disposing)
        {
            // Cleanup runs once; a finalizer call after Dispose does nothing, and a finalizer-only
            // call just marks the object disposed.
            if (!_Disposed)
            {
                if (disposing)
                {
                    // m_IsExiting is set first so that the loop in UpdateDeltasThreadProc ends
                    // after its current pass returns.
                    m_IsExiting = true;
                    SessionHandler.GetSessionHandler().SaveForExit -= OnTCHDExit;
                    _ThrottleTimer.Stop();
                    _ThrottleTimer.Elapsed -= ProcessTimer;
                    _ThrottleTimer.Dispose();
                    // Setting both events releases the update thread from either wait: the
                    // throttle wait ends, WaitAny then returns 1 for shutdown, and UpdateDeltas
                    // returns.
                    _ThrottleResetEvent.Set();
                    _ShutdownEvent.Set();
                    // Join is skipped on the update thread itself, where it would wait on its own
                    // exit.
                    if (m_updateThread != null && m_updateThread != Thread.CurrentThread)
                    {
                        m_updateThread.Join();
                    }
                    _ThrottleResetEvent.Dispose();
                    _DeltaResetEvent.Dispose();
                    _ShutdownEvent.Dispose();
                }
                _Disposed = true;
            }
        }

        ~GeminiJoystickDelegate() {
            Dispose(false);
        }
        #endregion
        
        #region Private Methods

        /// <summary>
        /// After zeroing, UpdateDeltas finds no axis off centre, so it no longer re-sets
        /// _DeltaResetEvent and the thread blocks until the next stick input.
        /// </summary>
        private void ResetVectors()
        {
            for (int i = 0; i < joystickPosition[0].Count(); i++)
            {
                joystickPosition[0][i] = 0;
            }
        }

        /// <summary>
        /// Entry point for every joystick shortcut. Fine values are rescaled and renamed first,
        /// then PTZ/iris, DDR/BFR, reset and vector-reset cases are handled and return early.
        /// Anything left is a plain axis value: shuttle gets a speed and returns, while the other
        /// modes store a deflection for the update thread.
        /// </summary>
        protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            e.Delegated = true; // all of our messages are for shortcuts that require delegation
            if (e.ShortcutName.EndsWith("_fine"))
            {
                // The "_fine" suffix is removed so that the rest of the method treats the value
                // like a coarse axis of the same name.
                e.ShortcutName = e.ShortcutName.Replace("_fine", "");
                try
                {
                    double vv = Convert.ToDouble(e.Value);
                    double scale = 10;
                    if (vv < 128)
                    {
                        e.Value = 128 - (int)((128 - vv) / scale);
                    }
                    else
                    {
                        e.Value = 128 + (int)((vv - 128) / scale);
                    }
                }
                catch
                {
                    return;
                }
                if (InPtzMode)
                {
                    // For example "geminijoysticklayer1_x_fine", already stripped to
                    // "geminijoysticklayer1_x", becomes "ptz1_x_value". It is forwarded only if
                    // some handler is registered for that name.
                    var shortcutBuilder = new StringBuilder().Append(e.ShortcutName).Replace(Prefix, _ptz + Index).Append("_value");
                    if (Shortcuts.GetShortcuts().FindShortcutHandlerPair(shortcutBuilder.ToString(), true) != null)
                    {
                        ShortcutEventArgs eC = e.Clone();
                        eC.ShortcutName = shortcutBuilder.ToString();
                        eC.Value = Convert.ToDouble(e.Value);
                        eC.CreatedByDelegate = false;
                        Delegate.ms_shortcuts.TriggerShortcut(shortcutBuilder.ToString(), eC, ShortcutProcessing.Local, true);
                    }
                    // In PTZ mode a fine value never reaches the accumulating delta path, even
                    // when no PTZ handler exists.
                    return;
                }
            }            
            else
            {
                // Iris is checked before the shuttle test below, so in PTZ mode iris forwarding
                // happens whether or not shuttle is also selected.
                if (InPtzMode && IsIrisSelected)
                {
                    if (e.ShortcutName.EndsWith("_x") || e.ShortcutName.EndsWith("_y") || e.ShortcutName.EndsWith("_z"))
                    {
                        // Appends "_alt_value" when the name contains "_alt_" and "_value"
                        // otherwise, after swapping this joystick's prefix for "ptz" + Index.
                        var shortcutBuilder = new StringBuilder().Append(e.ShortcutName).Replace(Prefix, _ptz + Index)
                            .Append(e.ShortcutName.Contains("_alt_") ? "_alt_value" : "_value");
                        if (Shortcuts.GetShortcuts().FindShortcutHandlerPair(shortcutBuilder.ToString(), true) != null)
                        {
                            ShortcutEventArgs eC = e.Clone();
                            eC.ShortcutName = shortcutBuilder.ToString();
                            eC.Value = Convert.ToDouble(e.Value);
                            eC.CreatedByDelegate = false;
                            Delegate.ms_shortcuts.TriggerShortcut(shortcutBuilder.ToString(), eC, ShortcutProcessing.Local, true);
                        }
                        return;
                    }
                }
                // In PTZ mode without shuttle, the x/y/z axes go straight to the matching PTZ
                // value shortcut, as in the iris case, and don't feed joystickPosition.
                if (InPtzMode && !IsShuttleSelected)
                {
                    if (e.ShortcutName.EndsWith("_x") || e.ShortcutName.EndsWith("_y") || e.ShortcutName.EndsWith("_z"))
                    {
                        var shortcutBuilder = new StringBuilder().Append(e.ShortcutName).Replace(Prefix, _ptz + Index)
                            .Append(e.ShortcutName.Contains("_alt_") ? "_alt_value" : "_value");
                        if (Shortcuts.GetShortcuts().FindShortcutHandlerPair(shortcutBuilder.ToString(), true) != null)
                        {
                            ShortcutEventArgs eC = e.Clone();
                            eC.ShortcutName = shortcutBuilder.ToString();
                            eC.Value = Convert.ToDouble(e.Value);
                            eC.CreatedByDelegate = false;
                            Delegate.ms_shortcuts.TriggerShortcut(shortcutBuilder.ToString(), eC, ShortcutProcessing.Local, true);
                        }
                        return;
                    }
                }
                // DDR and BFR inputs send absolute pan/tilt/zoom values to the prefix mapped in
                // DictColIdPerPTZIndex. The return below also drops the value when no prefix is
                // set or the id isn't mapped.
                if (IsSelectedInputDDR || IsSelectedInputBFR)
                {
                    if (!IsShuttleSelected)
                    {
                        if (e.ShortcutName.EndsWith("_x") || e.ShortcutName.EndsWith("_y") || e.ShortcutName.EndsWith("_z"))
                        {
                            if (!string.IsNullOrEmpty(_newCSPrefix))
                            {                                
                                string ptzId = string.Empty;
                                if (DictColIdPerPTZIndex != null &&
                                    DictColIdPerPTZIndex.Count > 0 &&
                                    DictColIdPerPTZIndex.TryGetValue(_newCSPrefix, out ptzId))
                                {
                                    // For a column whose mapped prefix is "ptz_x", the shortcut
                                    // becomes "ptz_x_set_ptz_value", and the axis letter picks the
                                    // named value: x sets "pan", y "tilt", z "zoom".
                                    var shortcutBuilder = new StringBuilder().Append(ptzId).Append($"_set_ptz_value");

                                    double encodedValue = 0;
                                    double orgValue = Convert.ToDouble(e.Value);

                                    // Raw 127 and 128 both count as centre here. 255 maps to 1
                                    // and everything else to (v - 128) / 128, so 0 gives -1 and
                                    // 192 gives 0.5.
                                    if (orgValue >= 127 && orgValue <= 128)
                                    {
                                        encodedValue = 0;
                                    }
                                    else if (orgValue == 255)
                                    {
                                        encodedValue = 1;
                                    }
                                    else
                                    {
                                        encodedValue = (orgValue - 128) / 128;
                                    }

                                    var newArg = new ShortcutEventArgs();
                                    newArg.ShortcutName = shortcutBuilder.ToString();

                                    if (e.ShortcutName.EndsWith("_x"))
                                    {                        
                                        newArg.SetValue("pan", encodedValue);
                                    }
                                    else if (e.ShortcutName.EndsWith("_y"))
                                    {
                                        newArg.SetValue("tilt", encodedValue);
                                    }
                                    else if (e.ShortcutName.EndsWith("_z"))
                                    {
                                        newArg.SetValue("zoom", encodedValue);
                                    }

                                    newArg.CreatedByDelegate = false;
                                    Delegate.ms_shortcuts.TriggerShortcut(shortcutBuilder.ToString(), newArg, ShortcutProcessing.Local, true);
                                }
                            }
                            return;
                        }
                    }
                }
                // "_reset_vectors" ends in "vectors", not "reset", so it skips this branch and is
                // handled further down.
                if (e.ShortcutName.EndsWith("reset"))
                {
                    if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
                    {
                        // Runs once per combination of selected layer, ME option and mode. Shuttle
                        // and virtual-zoom resets are therefore also triggered once per
                        // combination.
                        foreach (var pValue in SelectedOptions)
                        {
                            foreach (var mValue in _MeDelegate.SelectedOptions)
                            {
                                foreach (var modeValue in ModeDelegate.SelectedOptions)
                                {
                                    if (IsShuttleSelected)
                                    {
                                        //reset shuttle position
                                        string shuttleShortcut = "media" + (_Index > 1 ? _Index.ToString() : "") + "_scrub_to_time_from_beginning";
                                        Delegate.ms_shortcuts.TriggerShortcut(shuttleShortcut, new ShortcutEventArgs(shuttleShortcut, null), ShortcutProcessing.Local, true);
                                    }
                                    else if (IsVirtualZoomSelected)
                                    {
                                        //reset virtual zoom position
                                        Delegate.ms_shortcuts.TriggerShortcut(mValue.Prefix + "_background_tbar_pos_reset", new ShortcutEventArgs(mValue.Prefix + "_background_tbar_pos_reset", null), ShortcutProcessing.Local, true);
                                    }
                                    else
                                    {
                                        string prefix = mValue.Prefix;
                                        // handle follow preview if applicable
                                        if (prefix.Equals("follow"))
                                        {
                                            // Index 1 reads the strip2 delegate state and index 2
                                            // the strip4 one; any other Index would be outside
                                            // this two-element array. A "follow" ME option with no
                                            // followed source is skipped.
                                            string followShortcut = (new string[] { "strip2_delegate", "strip4_delegate" })[_Index - 1];
                                            string followValue = Shortcuts.GetShortcuts().GetState(followShortcut) as string;
                                            if (string.IsNullOrEmpty(followValue))
                                            {
                                                continue;
                                            }
                                            prefix = followValue;
                                        }

                                        // For example ME "main", layer "a" and mode "position"
                                        // give "main_a_position_reset".
                                        string reset_shortcut = string.Format("{0}_{1}_{2}_reset", prefix, pValue.Prefix, modeValue.Prefix);                                        
                                        var eC = e.Clone();
                                        eC.ShortcutName = reset_shortcut;
                                        eC.CreatedByDelegate = false;
                                        Delegate.ms_shortcuts.TriggerShortcut(reset_shortcut, eC, ShortcutProcessing.Local, true);

                                        // We must take special care to account for the legacy shortcut
                                        // ordering issue wherein the position "reset" action occurs after the scale "reset" action.
                                        if (reset_shortcut.EndsWith("_position_reset", StringComparison.OrdinalIgnoreCase))
                                        {
                                            // A position reset also sends the matching scale
                                            // reset, for example "main_a_position_reset" followed
                                            // by "main_a_scale_reset".
                                            string real_scale_reset_shortcut = reset_shortcut.Replace("_position_reset", "_scale_reset");

                                            var scaleEC = e.Clone();
                                            scaleEC.ShortcutName = real_scale_reset_shortcut;
                                            scaleEC.CreatedByDelegate = true;
                                            e.Delegated = true;
                                            Delegate.ms_shortcuts.TriggerShortcut(real_scale_reset_shortcut, scaleEC, ShortcutProcessing.Local, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return;
                }
            }


            if (InPtzMode && e.ShortcutName.EndsWith("_reset_vectors"))
            {
                //trickier case, full "reset" path will not match because _ptz1 does not match
                //so we hard code a specific case here where we want to "reset_vectors" while in PTZ mode
                var shortcutBuilder = new StringBuilder().Append(_ptz).Append(Index).Append("_joystick_reset_vectors");
                ShortcutEventArgs eC = e.Clone();
                eC.ShortcutName = shortcutBuilder.ToString();
                eC.CreatedByDelegate = false;
                Delegate.ms_shortcuts.TriggerShortcut(shortcutBuilder.ToString(), eC, ShortcutProcessing.Local, true);
                return;
            }
            if (e.ShortcutName.EndsWith("_reset_vectors"))
            {
                ResetVectors();               
                return;
            }

            // Only a boxed double or int is accepted here; other types (string, long, float) and
            // null are ignored. Fine values have already been turned into ints above.
            if (e.Value == null || (e.Value.GetType() != typeof(double) && e.Value.GetType() != typeof(int)))
                return;

            // The fractional part is dropped before normalising.
            int v = (int)Convert.ToDouble(e.Value);

            if (IsShuttleSelected)
            {
                // Shuttle uses only the x axis; y and z moves are ignored while it is selected.
                if (!e.ShortcutName.EndsWith("_x") && !e.ShortcutName.EndsWith("_x_fine")) return;
                double? new_value = null;

                // Maps 0..255 to -1..1 with 128 as zero: 0 gives -1, 64 gives -0.5, 192 gives 64 /
                // 127 ≈ 0.504 and 255 gives 1. Values outside 0..255 give no value and nothing is
                // sent.
                if ((v >= MIDDLE_JOYSTICK_FROM) && (v <= MIDDLE_JOYSTICK_TO))
                {
                    new_value = 0;
                }
                else if ((v >= 0) && (v < MIDDLE_JOYSTICK_FROM))
                {
                    new_value = -1.0 * (MIDDLE_JOYSTICK_FROM - (double)v) / (double)(MIDDLE_JOYSTICK_FROM);
                }
                else if ((v > MIDDLE_JOYSTICK_TO) && (v <= MAX_JOYSTICK_VALUE))
                {
                    new_value = ((double)v - MIDDLE_JOYSTICK_TO) / ((double)(MAX_JOYSTICK_VALUE - MIDDLE_JOYSTICK_TO));
                }

                if (new_value.HasValue)
                {
                    ProcessShuttle(new_value.Value);
                }
                return;
            }
            // loop through each thumb wheel
            for (int ji = 0; ji < NumJoystics; ji++)
            {
                // Holds the last Axis index matched by any selected mode, or -1 when none matched.
                int found_mode = -1;
                // Swaps the joystick prefix for each selected mode name, so that mode "position"
                // with "geminijoysticklayer1_x" gives "position_x" (Axis 0) and mode "crop" with
                // "geminijoysticklayer1_x_alt" gives "crop_x_alt" (Axis 9).
                IEnumerable<string> axises = ModeDelegate.SelectedPrefixes.Select((selectedMode) => e.ShortcutName.Replace(Prefix, selectedMode));
                for (int i = 0; i < Axis.Count(); i++)
                {
                    if (axises.Contains(Axis[i]))
                    {
                        double? new_value = null;

                        // Same 0..255 to -1..1 mapping as the shuttle case above.
                        if ((v >= MIDDLE_JOYSTICK_FROM) && (v <= MIDDLE_JOYSTICK_TO))
                        {
                            new_value = 0;
                        }
                        else if ((v >= 0) && (v < MIDDLE_JOYSTICK_FROM))
                        {
                            new_value = -1.0 * (MIDDLE_JOYSTICK_FROM - (double)v) / (double)(MIDDLE_JOYSTICK_FROM);
                        }
                        else if ((v > MIDDLE_JOYSTICK_TO) && (v <= MAX_JOYSTICK_VALUE))
                        {
                            new_value = ((double)v - MIDDLE_JOYSTICK_TO) / ((double)(MAX_JOYSTICK_VALUE - MIDDLE_JOYSTICK_TO));
                        }

                        if (new_value.HasValue)
                        {
                            // The deflection is stored rather than sent; setting _DeltaResetEvent
                            // wakes the update thread, which turns it into repeated deltas on the
                            // next throttle tick.
                            joystickPosition[ji][i] = new_value.Value;
                            _DeltaResetEvent.Set();
                        }

                        found_mode = i;
                    }                        
                }

                // Without a CS prefix, virtual zoom names come from the ME selection, and this is
                // skipped while following preview. With a prefix, the three names are built from
                // it, for example "{prefix}_panx_speed_value".
                if (string.IsNullOrEmpty(_newCSPrefix))
                {
                    if (!IsFollowPreview)
                        ProcessShuttleVirtualZoomShortcut(found_mode, ji, e, IsShuttleSelected, IsVirtualZoomSelected);
                }
                else
                {
                    ProcessShuttleVirtualZoomShortcut(found_mode, ji, e, IsShuttleSelected, IsVirtualZoomSelected,
                        _newCSPrefix + SUFFIX_PANX_SHORTCUT,
                        _newCSPrefix + SUFFIX_PANY_SHORTCUT,
                        _newCSPrefix + SUFFIX_ZOOM_SHORTCUT);
                }                
            }
        }

        /// <summary>
        /// Clears stored deflections outside the moved axis's group, then forwards the value as a
        /// shuttle speed or as absolute virtual-zoom values. The empty-string defaults select the
        /// ME-based virtual zoom names.
        /// </summary>
        private void ProcessShuttleVirtualZoomShortcut(int found_mode, int ji, ShortcutEventArgs e, bool shuttleSelected, bool virtualZoomSelected, 
            string panx = "", string pany="", string zoom = "")
        {
            if ((found_mode > -1) && !_isIgnoreSelectInput)
            {
                for (int i = 0; i < Axis.Count(); i++)
                {
                    // Only the moved axis's group of three stays live; for example found_mode 4
                    // (rotation_y) is group 1, so axes 3..5 are kept and every other axis is set
                    // to zero.
                    if ((i / 3) != (found_mode / 3))
                        joystickPosition[ji][i] = 0;
                }
                
                if (e.ShortcutName.EndsWith("_x") || e.ShortcutName.EndsWith("_y") || e.ShortcutName.EndsWith("_z"))
                {                    
                    if (e.ShortcutName.EndsWith("_x") & shuttleSelected)
                    {
                        ProcessShuttle(joystickPosition[ji][found_mode]);
                    }

                    // Virtual zoom sends the current deflection as an absolute value on every
                    // input. The update thread skips this layer, so it gets no deltas.
                    if (virtualZoomSelected)
                    {
                        if (string.IsNullOrEmpty(panx) && string.IsNullOrEmpty(pany) && string.IsNullOrEmpty(zoom))
                        {
                            StringBuilder _label = new StringBuilder(); ;
                            StringBuilder _shortcut = new StringBuilder();     

                            // This local flag hides the IsFollowPreview field inside this block;
                            // it only records whether the current ME option is "follow".
                            bool IsFollowPreview = false;
                            foreach (var pValue in _MeDelegate.SelectedOptions)
                            {
                                IsFollowPreview = pValue.Prefix.Equals("follow");

                                // handle follow preview if applicable
                                if (IsFollowPreview)
                                {
                                    // A "follow" option is replaced by the strip delegate's
                                    // current state, and the option is skipped when that state is
                                    // empty.
                                    string followShortcut = (new string[] { "strip2_delegate", "strip4_delegate" })[_Index - 1];                                    
                                    _label.Length = 0;
                                    _label.Append(Shortcuts.GetShortcuts().GetState(followShortcut) as string);
                                    if (string.IsNullOrEmpty(_label.ToString()))
                                    {
                                        continue;
                                    }
                                }

                                _shortcut.Length = 0;
                                _shortcut.Append(IsFollowPreview ? _label.ToString() : pValue.Prefix);

                                if (e.ShortcutName.EndsWith("_x"))
                                {
                                    ProcessVirtualZoom(_shortcut.ToString() + SUFFIX_PANX_SHORTCUT, joystickPosition[ji][found_mode]);
                                }
                                else if (e.ShortcutName.EndsWith("_y"))
                                {
                                    ProcessVirtualZoom(_shortcut.ToString() + SUFFIX_PANY_SHORTCUT, joystickPosition[ji][found_mode]);
                                }
                                else if (e.ShortcutName.EndsWith("_z"))
                                {
                                    ProcessVirtualZoom(_shortcut.ToString() + SUFFIX_ZOOM_SHORTCUT, joystickPosition[ji][found_mode]);
                                }
                            }
                        }
                        else 
                        {
                            if (e.ShortcutName.EndsWith("_x"))
                            {
                                ProcessVirtualZoom(panx, joystickPosition[ji][found_mode]);
                            }
                            else if (e.ShortcutName.EndsWith("_y"))
                            {
                                ProcessVirtualZoom(pany, joystickPosition[ji][found_mode]);
                            }
                            else if (e.ShortcutName.EndsWith("_z"))
                            {
                                ProcessVirtualZoom(zoom, joystickPosition[ji][found_mode]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each pass is wrapped so that an exception is logged and the loop goes on to the next
        /// pass.
        /// </summary>
        private void UpdateDeltasThreadProc()
        {
            while (!m_IsExiting)
            {
                ExceptionLogger.PerformActionAndLogExceptions(UpdateDeltas);
            }
        }

        private void UpdateDeltas()
        {
            // Waits first for the 16 ms timer tick and then for a pending delta, so deltas go out
            // at most once per tick. If WaitAny returns index 1, shutdown was signalled and the
            // pass ends.
            _ThrottleResetEvent.WaitOne();
            if (WaitHandle.WaitAny(new WaitHandle[] { _DeltaResetEvent, _ShutdownEvent }) == 1)
                return;

            // loop through each thumb wheel
            for (int ji = 0; ji < NumJoystics; ji++)
            {
                // Ensures SWITCHER_BEGIN_CHANGES is sent at most once per pass, and only when some
                // axis is off centre.
                bool hasSent = false;
                for (int ai = 0; ai < Axis.Count(); ai++)
                {
                    if (joystickPosition[ji][ai] != 0)
                    {
                        if (!hasSent)
                        {
                            Delegate.ms_shortcuts.TriggerShortcut(SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(), true);
                            // Re-arming the delta event keeps the thread sending on every tick
                            // while a stick is held off centre. Once all axes are back at zero it
                            // stays unset, and the thread sleeps until DelegateShortcut sets it
                            // again.
                            _DeltaResetEvent.Set();
                            hasSent = true;
                        }

                        double speedScaler = AxisSpeeds[ai];
                        bool followPreview = false;
                        string prefix = string.Empty;

                        foreach (string selectedLayer in SelectedPrefixes)
                        {
                            foreach (string mValue in _MeDelegate.SelectedPrefixes)
                            {

                                // The assignments inside these conditions set followPreview. A
                                // "follow" option takes its source from the strip delegate state
                                // and ends the ME loop when that state is empty; otherwise, if the
                                // ME delegate is in PTZ mode, the ME loop ends with no deltas
                                // sent.
                                if (followPreview = mValue.Equals("follow"))
                                {
                                    string followShortcut = (new string[] { "strip2_delegate", "strip4_delegate" })[_Index - 1];
                                    prefix = Shortcuts.GetShortcuts().GetState(followShortcut) as string;
                                    if (string.IsNullOrEmpty(prefix))
                                    {
                                        break;
                                    }
                                }
                                else if (followPreview = _MeDelegate.InPtzMode)
                                {
                                    break;
                                }

                                foreach (string mode in ModeDelegate.SelectedPrefixes)
                                {
                                    if ((selectedLayer != SHUTTLE_PREFIX)
                                        && (selectedLayer != VIRTUAL_ZOOM_PREFIX)
                                        )
                                    {
                                        // Main, DDR and BFR sources have no a/b/c/d layers, so
                                        // those layers are skipped for them; the dsk layers still
                                        // get deltas.
                                        if (mValue.Equals("main") || _newCSPrefix.Equals("main") ||
                                            _newCSPrefix.StartsWith("ddr") || _newCSPrefix.StartsWith("bfr"))
                                        {
                                            if (Options.Take(4).Any((layer) => selectedLayer.Equals(layer)))
                                            {
                                                // main doesn't have a/b/c/d
                                                continue;
                                            }
                                        }

                                        
                                        // Source is the followed preview prefix, else _newCSPrefix
                                        // when set, else the ME option. For example "main", "dsk1"
                                        // and "crop_x_alt" give
                                        // "main_dsk1_crop_x_alt_delta_value", which the table
                                        // below turns into "main_dsk1_right_delta_value".
                                        string axisDeltaShortcutName = string.Format("{0}_{1}_{2}_delta_value", 
                                            followPreview ? prefix : !string.IsNullOrEmpty(_newCSPrefix) ? _newCSPrefix : mValue, 
                                            selectedLayer, Axis[ai]);

                                        foreach (var v in ReplacementTable)
                                        {
                                            if (axisDeltaShortcutName.Contains(v[0]))
                                            {
                                                axisDeltaShortcutName = axisDeltaShortcutName.Replace(v[0], v[1]);
                                                break;
                                            }
                                        }

                                        var e = new ShortcutEventArgs();
                                        e.SenderName = "Surface";
                                        e.ShortcutName = axisDeltaShortcutName;
                                        e.CreatedByDelegate = false;
                                        // Delta value is deflection times axis speed; a name with
                                        // a flipped tag is negated, so
                                        // "main_dsk1_right_delta_value" with deflection 0.5 sends
                                        // -3.
                                        e.Value = joystickPosition[ji][ai] * speedScaler;

                                        foreach (var v in FlippedShortcutTags)
                                        {
                                            if (axisDeltaShortcutName.Contains(v))
                                            {
                                                e.Value = -1.0 * joystickPosition[ji][ai] * speedScaler;
                                                break;
                                            }
                                        }
                                        Delegate.ms_shortcuts.TriggerShortcut(axisDeltaShortcutName, e, true);
                                    }
                                }
                            }
                        }
                    }
                }
                // Closes the change batch opened by SWITCHER_BEGIN_CHANGES in this pass.
                if (hasSent)
                {
                    Delegate.ms_shortcuts.TriggerShortcut(SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(), true);
                }
            }
        }

        private void OnPTZPresetShortcutChanged(object sender, ShortcutEventArgs e)
        {            
            // Presets are routed only when an input prefix is set and the preset value is an int;
            // otherwise the strip shortcut is left alone.
            if (!string.IsNullOrEmpty(_newCSPrefix) && e.Value != null && e.Value is int)
            {
                // For a PTZ input, the strip prefix is swapped for the PTZ one:
                // "strip2_select_preset" becomes "ptz1_select_preset" for index 1, and strip4
                // becomes ptz2 otherwise.
                if (IsSelectedInputPTZ)
                {
                    //e.g. ptz1_select_preset
                    string newShortcutName = e.ShortcutName.ReplaceFirst(Index == 1 ? "strip2" : "strip4", 
                        Index == 1 ? "ptz1" : "ptz2");
                    ShortcutEventArgs eC = e.Clone();
                    eC.ShortcutName = newShortcutName;
                    eC.CreatedByDelegate = true;
                    e.Delegated = true; 
                    Delegate.ms_shortcuts.TriggerShortcut(newShortcutName, eC, ShortcutProcessing.Local, e.IsLogged);                    
                }
                else if (IsSelectedInputME)
                {
                    // Preset numbers are shifted up by one to form the comp bin, so preset 0 loads
                    // bin 1 through "{prefix}_load_compbin".
                    int loadBin = (int)e.Value + 1;                    
                    
                    if (e.ShortcutName.EndsWith(_select_preset))
                    {
                        Delegate.ms_shortcuts.TriggerShortcut(_newCSPrefix + _load_compbin, loadBin);
                    }
                    else if (e.ShortcutName.EndsWith(_save_preset))
                    {
                        Delegate.ms_shortcuts.TriggerShortcut(_newCSPrefix + _load_compbin, loadBin);
                    }
                }
                else if (IsSelectedInputDDR || IsSelectedInputBFR)
                {
                    string ptzIndex = string.Empty;
                    if (DictColIdPerPTZIndex.TryGetValue(_newCSPrefix, out ptzIndex))
                    {
                        // For DDR/BFR the mapped prefix replaces the strip name and the action is
                        // renamed; with mapped prefix "ptz_x", "strip2_select_preset" becomes
                        // "ptz_x_load_from_emem" and "strip2_save_preset" becomes
                        // "ptz_x_save_to_emem".
                        string newShortcutName = e.ShortcutName.ReplaceFirst(Index == 1 ? "strip2" : "strip4", ptzIndex)
                            .ReplaceFirst("_select_preset", _load_from_emem).ReplaceFirst("_save_preset", _save_to_emem);

                        ShortcutEventArgs eC = e.Clone();
                        eC.ShortcutName = newShortcutName;
                        eC.CreatedByDelegate = true;
                        e.Delegated = true;
                        Delegate.ms_shortcuts.TriggerShortcut(newShortcutName, eC, ShortcutProcessing.Local, e.IsLogged);
                    }
                }
            }
        }

        private string _newCSPrefix
        {
            get
            {
                return _new_cs_prefix;
            }
            set
            {
                _new_cs_prefix = value;
            }
        }

        /// <summary>
        /// After all switcher presets have loaded, a manual ME pick clears every input-type flag
        /// and the CS prefix, so routing falls back to the ME selection. Before that, it only
        /// re-applies an ME flag mask after 1555 ms.
        /// </summary>
        private void _MeDelegate_SelectionChanged(object sender, DelegateSelectionChangedArgs e)
        {
            if (SwitcherData.bLoadedAllSwitcherPreset)
            {
                IsManualMEDelegateSelect = true;
                
                // All five flags and the prefix are cleared together so that no PTZ, DDR or BFR
                // branch in DelegateShortcut still fires for the old input.
                InPtzMode = IsSelectedInputPTZ = IsSelectedInputME = IsSelectedInputDDR = IsSelectedInputBFR = false;
                _newCSPrefix = string.Empty;

                if (IsFollowPreview && m_DeferFollowPreviewShortcut != null)
                {
                    m_DeferFollowPreviewShortcut.Defer(TimeSpan.FromMilliseconds(555));
                }

                // An empty saved input tells later HandleFollowPreview calls to fall back to the
                // session value or "Input1".
                SaveSelectedInputForGeminiDisplay(string.Empty);
                VerifyLayerSelection();
            }
            else
            {
                // The mask is 2 to the power of the ME option count, applied 1555 ms later through
                // SetMEDelegates.
                SetMEDelegates(1555, _MeDelegate.GeminiJoystickMeOptions.Count());
            }
        }

        private void OnSelectionChanged(object sender, DelegateSelectionChangedArgs e)
        {
            VerifyLayerSelection();
        }
        
        /// <summary>
        /// When the ME source is "main" and one of the a/b/c/d layers is selected, the layer
        /// selection is switched to dsk1.
        /// </summary>
        private void VerifyLayerSelection()
        {
            int index = Options.ToList().IndexOf("dsk1");
            // "dsk1" sits at option index 4, so the mask is 2^4 = 16.
            int mask_dsk = (int)Math.Pow(2, index);
            foreach (string selectedLayer in SelectedPrefixes)
            {
                foreach (string mValue in _MeDelegate.SelectedPrefixes)
                {
                    // A "follow" ME option with no followed source, or PTZ mode on a non-follow
                    // option, ends the ME loop for this layer without changing anything.
                    if (mValue.Equals("follow"))
                    {
                        string followShortcut = (new string[] { "strip2_delegate", "strip4_delegate" })[_Index - 1];
                        string followValue = Shortcuts.GetShortcuts().GetState(followShortcut) as string;
                        if (string.IsNullOrEmpty(followValue))
                        {
                            break;
                        }
                    }
                    else if (InPtzMode)
                    {
                        break;
                    }

                    foreach (string mode in ModeDelegate.SelectedPrefixes)
                    {
                        if ((selectedLayer != SHUTTLE_PREFIX)
                            && (selectedLayer != VIRTUAL_ZOOM_PREFIX)
                            && mValue.Equals("main"))
                        {
                            if (Options.Take(4).Any((layer) => selectedLayer.Equals(layer)))
                            {
                                // Sends mask 16 to "geminijoysticklayer{Index}_delegate_flags",
                                // selecting only dsk1.
                                Delegate.ms_shortcuts.TriggerShortcut(JoystickShortcutSelect + "_flags", mask_dsk);
                            }
                        }
                    }
                }
            }
        }

        private void ProcessShuttle(double amount)
        {
            ShortcutEventArgs e = new ShortcutEventArgs();
            e.ShortcutName = SHUTTLE_SHORTCUT;
            // Example: 0.537 becomes 537, then 537 - 37 = 500. C# keeps the remainder's sign, so
            // -0.537 becomes -500, and any amount under 0.05 in size gives 0.
            double f_amount = amount * SHUTTLE_MULTIPLIER;
            f_amount -= f_amount % SHUTTLE_TICK;
            // only send an event if the double has changed
            if (f_amount != m_LastShuttleSpeedSent)
            {
                // The cached speed is updated before sending, so a repeated value is skipped even
                // if the send fails.
                e.Value = (int)Math.Round(f_amount);
                e.CreatedByDelegate = false;
                m_LastShuttleSpeedSent = f_amount;
                Delegate.ms_shortcuts.TriggerShortcut(e.ShortcutName, e, true);
            }
        }

        private void ProcessVirtualZoom(string virtualZoomShortcut, double amount)
        {
            ShortcutEventArgs e = new ShortcutEventArgs();
            e.ShortcutName = virtualZoomShortcut;
            // Rounds toward zero to a 0.1 step; for example 0.57 becomes about 0.5, with the usual
            // floating-point error.
            double f_amount = amount * VIRTUAL_ZOOM_MULTIPLIER;
            f_amount -= f_amount % VIRTUAL_ZOOM_TICK;
            double lv = 0;
            bool exists = false;
            // The first value for a shortcut is always sent; after that a value is sent only when
            // it differs from the cached one.
            exists = DictLastValues.TryGetValue(virtualZoomShortcut, out lv);
            if (((exists == true) && (f_amount != lv))
                 ||
                 (exists == false)
                )
            {
                e.Value = f_amount;
                e.CreatedByDelegate = false;
                DictLastValues.AddOrUpdate(virtualZoomShortcut, f_amount);

                Delegate.ms_shortcuts.TriggerShortcut(virtualZoomShortcut, e, true);
            }
        }

        private void ProcessTimer(object sender, ElapsedEventArgs e)
        {
            // Runs on a timer thread. It only signals; the actual sending stays on the update
            // thread.
            _ThrottleResetEvent.Set();
        }

        private void OnSurfaceDisconnected(object sender, ShortcutEventArgs e)
        {
            // Only a disconnect from one of two named surfaces zeroes the axes; any other value,
            // including a non-string, is ignored.
            if ((e.Value as string == "LC-24") || (e.Value as string == "CS-450"))
            {
                ResetVectors();
            }
        }

        private void OnTCHDExit(object sender, EventArgs args)
        {
            // The loop ends after the current pass. The timer keeps ticking, so the throttle wait
            // is released and WaitAny then sees the shutdown event.
            m_IsExiting = true;
            _ShutdownEvent.Set();
        }

        private void OnFollowPreviewShortcutChanged(object sender, ShortcutEventArgs e)
        {
            // After preset loading, each trigger toggles follow preview. Before that, the current
            // value is only re-applied.
            var newIsFollowPreview = SwitcherData.bLoadedAllSwitcherPreset ? !IsFollowPreview : IsFollowPreview;
            HandleFollowPreview(newIsFollowPreview);

            if (SwitcherData.bLoadedAllSwitcherPreset)
            {
                // The shortcut state is written 555 ms later on a thread-pool thread, after
                // HandleFollowPreview has already applied the change.
                Task.Delay(555).ContinueWith(x =>
                {
                    Delegate.ms_shortcuts.SetState(e.ShortcutName, newIsFollowPreview);
                });
            }
        }

        private void OnFollowPreviewStateChanged(object sender, FeedbackEventArgs args)
        {
            // The cast throws if the state value isn't a boxed bool.
            IsFollowPreview = (bool)args.Value;

            // only handle initial follow preview change, ignore all subsequent changes (already handled in shortcut args props)
            if (!SwitcherData.bLoadedAllSwitcherPreset)
            {
                HandleFollowPreview(IsFollowPreview);
            }

            // If preview is selected, clear out the select input for Gemini Display
            if (IsFollowPreview)
            {
                SaveSelectedInputForGeminiDisplay(string.Empty);
            }
        }

        private void HandleFollowPreview(bool isFollowPreview)
        {
            // Turning follow preview on re-targets the joystick to the last known preview source.
            // Turning it off restores the chosen or saved input, unless an ME option was just
            // picked by hand.
            IsFollowPreview = isFollowPreview;
            if (IsFollowPreview)
            {
                // set to preview source
                SelectedInputChanged(_PreviewSource, true);

                // set default mode to position, so other modes don't get triggered by mistake
                if (SwitcherData.bLoadedAllSwitcherPreset && IsShuttleSelected)
                {
                    // After 555 ms, the mode delegate is switched from shuttle to "position" by
                    // sending 2 to the power of that option's index.
                    Task.Delay(555).ContinueWith(x =>
                    {
                        int jPos = ModeDelegate.GeminiJoystickModeOptions.ToList().IndexOf("position");
                        if (jPos >= 0)
                        {
                            string modeShortcut = ModeDelegate.Prefix + _delegate_flags;
                            long f = (long)Math.Pow(2, jPos);
                            Delegate.ms_shortcuts.TriggerShortcut(modeShortcut, f);
                        }
                    });
                }
            }
            else if(!IsManualMEDelegateSelect)
            {
                // set to default State
                if (string.IsNullOrEmpty(_SelectedInput))
                {
                    // Fallback order is the input chosen this session, then the value read from
                    // the session at start-up, then "Input1".
                    _SelectedInput = string.IsNullOrEmpty(_get_Selected_Input) ? _default_select_input : _get_Selected_Input;
                }
                SelectedInputChanged(_SelectedInput, true);
                SaveSelectedInputForGeminiDisplay(_SelectedInput);
            }
        }

        private void SaveSelectedInputForGeminiDisplay(string stringy)
        {
            SessionHandler.GetSessionHandler().SetAttribute(Prefix + _select_input, stringy, false);
        }

        private void IncSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
        {
            ValueWrapper<string> valueWrapper;
            // Reacts only when the output name changed, and uses the sender's source B column as
            // the new preview source.
            if (e.DataChanged.TryGetWrappedValue(eSimInpDataChanged.OutputName, out valueWrapper))
            {
                Column column = ((SimulatedInputData)sender).SourceBColumn();
                if (column != null)
                {
                    _PreviewSource = column.Id;
                    if (IsFollowPreview)
                    {
                        SelectedInputChanged(_PreviewSource);
                    }
                }
            }
        }

        public override void HandlePreviewRowChanged(string newPreviewColumnName)
        {
           
        }

        /// <summary>
        /// Sets the input-type flags, PTZ mode and _newCSPrefix from the column's type, then
        /// re-applies an ME delegate mask after a delay. An empty name after preset loading turns
        /// follow preview back on. A null name throws at ToLower.
        /// </summary>
        void SelectedInputChanged(string newPreviewColumnName, bool FollowPreviewChanged = false)
        {
            string aString = newPreviewColumnName.ToLower();
            // Cleared on every call, so only the non-PTZ camera case below can leave virtual-zoom
            // input ignored.
            _isIgnoreSelectInput = false;
            Column _selectedColumn = ColumnList.GetColumnList().GetColumnById(aString);
            if (_selectedColumn != null)
            {
                if (_selectedColumn.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.Program)
                {
                    IsSelectedInputDDR = IsSelectedInputBFR = IsSelectedInputME = false;
                    if (_selectedColumn.SwitcherInputNumber.HasValue)
                    {
                        // The camera is looked up by the column's switcher input number; a column
                        // without one leaves PTZ mode and the prefix unchanged.
                        Camera camera = Config.Singleton.Cameras[_selectedColumn.SwitcherInputNumber.Value];
                        if (camera != null)
                        {
                            // First remove subcription if camera changes
                            DeSubscribeToNDISouceChanged(camera);

                            // Then set subscription
                            SubscribeToNDISouceChanged(camera);

                            // NDI cameras are treated like PTZ cameras, so their axes are
                            // forwarded as PTZ values in DelegateShortcut.
                            InPtzMode = IsSelectedInputPTZ = (camera.PTZ || camera.NDI);

                            // Update _newCSPrefix
                            _newCSPrefix = string.Empty;
                            if (IsSelectedInputPTZ)
                            {
                                // Calling -= before += just above keeps exactly one
                                // PropertyChanged handler on this camera however often it is
                                // selected.
                                _newCSPrefix = camera.ShortcutPrefix.TrimEnd("_");
                                if (!string.IsNullOrEmpty(_newCSPrefix))
                                {
                                    // The number n taken from the camera prefix selects bit n - 1
                                    // of "ptz{Index}_delegate_flags"; for example n = 3 sends 4.
                                    var ptzIndex = _newCSPrefix.ExtractNumbersAsInt();
                                    long f = (long)Math.Pow(2, ptzIndex - 1);
                                    string modeShortcut = $"{_ptz}{Index}{_delegate_flags}";
                                    var e = new ShortcutEventArgs();
                                    e.ShortcutName = modeShortcut;
                                    e.Value = f;
                                    Delegate.ms_shortcuts.TriggerShortcut(modeShortcut, e, false);                                    
                                }
                            }
                            else
                            {
                                if (!IsShuttleSelected && IsVirtualZoomSelected)
                                {
                                    _isIgnoreSelectInput = true;
                                }
                            }
                        }
                    }
                    // The delay is 555 ms once presets have loaded and 1555 ms before that, and
                    // the mask is 2 to the power of the ME option count.
                    SetMEDelegates(SwitcherData.bLoadedAllSwitcherPreset ? 555 : 1555, _MeDelegate.GeminiJoystickMeOptions.Count());
                }
                else if (_selectedColumn.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.ME)
                {
                    InPtzMode = IsSelectedInputPTZ = IsSelectedInputDDR = IsSelectedInputBFR = false;
                    IsSelectedInputME = true;

                    _newCSPrefix = _selectedColumn.Id.ToLower();

                    // The ME delegate index is the number from the column id minus one, so an id
                    // ending in 2 selects bit 1 (mask 2).
                    int IndexOfDelegate = _newCSPrefix.ExtractNumbersAsInt() - 1;                    

                    SetMEDelegates(1555, IndexOfDelegate);                    
                }
                else if (_selectedColumn.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.DDR)
                {
                    InPtzMode = IsSelectedInputPTZ = IsSelectedInputME = IsSelectedInputBFR = false;
                    IsSelectedInputDDR = true;

                    _newCSPrefix = _selectedColumn.Id.ToLower();
                             
                    SetMEDelegates(SwitcherData.bLoadedAllSwitcherPreset ? 555 : 1555, _MeDelegate.GeminiJoystickMeOptions.Count());
                }
                else if (_selectedColumn.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.BFR)
                {
                    InPtzMode = IsSelectedInputPTZ = IsSelectedInputME = IsSelectedInputDDR = false;
                    IsSelectedInputBFR = true;

                    _newCSPrefix = _selectedColumn.Id.ToLower();

                    SetMEDelegates(SwitcherData.bLoadedAllSwitcherPreset ? 555 : 1555, _MeDelegate.GeminiJoystickMeOptions.Count());
                }
                else
                {
                    InPtzMode = IsSelectedInputPTZ = IsSelectedInputDDR = IsSelectedInputBFR = IsSelectedInputME = false;
                    _newCSPrefix = string.Empty;
                    SetMEDelegates(SwitcherData.bLoadedAllSwitcherPreset ? 555 : 1555, _MeDelegate.GeminiJoystickMeOptions.Count());
                }
            }
            else if (string.IsNullOrEmpty(newPreviewColumnName) && SwitcherData.bLoadedAllSwitcherPreset)
            {
                // When called from HandleFollowPreview, the follow-preview trigger is delayed by
                // 555 ms; otherwise it fires at once.
                if (FollowPreviewChanged)
                {
                    Task.Delay(555).ContinueWith((x) => Delegate.ms_shortcuts.TriggerShortcut(_geminijoystickme + Index.ToString() + _follow_preview, true));
                }
                else
                {
                    Delegate.ms_shortcuts.TriggerShortcut(_geminijoystickme + Index.ToString() + _follow_preview, true);
                }
                
                SetMEDelegates(SwitcherData.bLoadedAllSwitcherPreset ? 555 : 1555, _MeDelegate.GeminiJoystickMeOptions.Count());
            }
            // Cleared on every call, so a manual ME pick only affects the next
            // HandleFollowPreview.
            IsManualMEDelegateSelect = false;
        }

        private void SetMEDelegates(int milliSeconds, int IndexOfDelegate)
        {
            long f;
            string shortcut = _MeDelegate.GetDeleFlaggedSelectShortcut();
            if (!string.IsNullOrEmpty(shortcut))
            {
                // Example: index 2 gives mask 4. The state is set after the delay on a thread-pool
                // thread, and nothing is done when the ME delegate returns no flagged-select
                // shortcut.
                f = (long)Math.Pow(2, IndexOfDelegate);                
                Task.Delay(milliSeconds).ContinueWith(x => Delegate.ms_shortcuts.SetState(shortcut, f));
            }
        }

        private void SubscribeToNDISouceChanged(Camera camera)
        {
            camera.PropertyChanged += NDISource_PropertyChanged;
        }

        private void DeSubscribeToNDISouceChanged(Camera camera)
        {
            camera.PropertyChanged -= NDISource_PropertyChanged;
        }

        private void NDISource_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the "PTZ" property matters. When it becomes true while not
            // following preview, the handler detaches and the selected input is processed again,
            // which re-attaches it.
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName.FastEquals("PTZ"))
            {
                Camera camera = (Camera)sender;
                if (camera.PTZ && !IsFollowPreview)
                {
                    // First remove subcription
                    DeSubscribeToNDISouceChanged(camera);

                    // Then re-process SelectedInput
                    SelectedInputChanged(_SelectedInput);
                }
            }
        }

        void OnSelectInputShortcut(object sender, ShortcutEventArgs e)
        {
            // The value is cast to string, so a non-string value throws; the chosen input is kept
            // for later fallbacks in HandleFollowPreview.
            _SelectedInput = (string)e.Value;
            SelectedInputChanged(_SelectedInput);

            // turn off Follow Preview
            if (SwitcherData.bLoadedAllSwitcherPreset)
            {
                // After preset loading, the follow-off and mode reset run 555 ms later on a
                // thread-pool thread, after the new input has already been applied.
                Task.Delay(555).ContinueWith(x =>
                {
                    // first reset to non-follow preview
                    Delegate.ms_shortcuts.SetState(_geminijoystickme + Index.ToString() + _follow_preview, false);

                    // then reset default mode to VIRTUAL_ZOOM_PREFIX, so other modes don't trigger unwanted actions
                    int jPos = GeminiJoystickOptions.ToList().IndexOf(VIRTUAL_ZOOM_PREFIX);
                    // VIRTUAL_ZOOM_PREFIX is option index 8, so mask 256 selects only the virtual
                    // zoom layer.
                    if (jPos >= 0)
                    {
                        // If shuttle is still selected, the mode delegate is then moved to
                        // "position" using that option's bit, as in HandleFollowPreview.
                        long f = (long)Math.Pow(2, jPos);
                        Delegate.ms_shortcuts.TriggerShortcut(Prefix + _delegate_flags, f);
                    }

                    // and lastly if shuttle is selected fallback to position mode as well
                    if (IsShuttleSelected)
                    {
                        int jPos2 = ModeDelegate.GeminiJoystickModeOptions.ToList().IndexOf("position");
                        if (jPos2 >= 0)
                        {
                            string modeShortcut = ModeDelegate.Prefix + _delegate_flags;
                            long f = (long)Math.Pow(2, jPos2);
                            Delegate.ms_shortcuts.TriggerShortcut(modeShortcut, f);
                        }
                    }
                });
            }
        }

        #endregion Private Methods
    }
}
