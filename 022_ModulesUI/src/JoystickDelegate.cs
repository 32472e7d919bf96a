/*
 * Turns raw joystick axis shortcuts from a control surface into incremental transform shortcuts
 * for whichever switcher targets are delegated. Depending on the selected input, it also routes
 * the same axes to PTZ cameras, buffer or memory sources, the media shuttle or virtual zoom.
 * DelegateShortcut scales each 0–255 reading to −1..1, stores it in joystickPosition and wakes a
 * background thread. That thread, paced by a 16 ms timer, re-sends every off-centre axis as a
 * scaled "_delta_value" shortcut until the stick returns to centre. Follow-preview, select-input
 * and delegate-flag handlers keep a set of flags that decide which route a reading takes. Delegate
 * masks use bit i for JoystickOptions[i], so the option order fixes every flag value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Shortcuts;
using FrameWork;
using FrameWork.Versions.CLR;
using Framework.UI;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.PTZ.Models;
using Components.UI.Services.Services;
using Components.UI.Config;
using Framework.UI.Video;
using Modules2.Replay.WPF;

namespace Modules.UI
{
    public class JoystickDelegate : Components.UI.Shortcuts.Delegate, IDisposable
    {
        /// <summary>
        /// Sizes each row of joystickPosition; loops index Axis, AxisSpeeds, JoystickShortcuts and
        /// joystickPosition with the same i, so this must match the 20 axis entries in each of
        /// them.
        /// </summary>
        protected static int AxisCount = 20;
        /// <summary>
        /// Axes come in groups of three (x, y, z), so i / 3 picks the transform group and i % 3
        /// picks the direction; the last two entries form a seventh group with only x and y.
        /// </summary>
        protected static readonly string[] Axis =
        {
				"position_x", "position_y", "position_z",
				"rotation_x", "rotation_y", "rotation_z",
				"crop_x", "crop_y", "crop_z",
				"position_x_alt", "position_y_alt", "position_z_alt",
				"rotation_x_alt", "rotation_y_alt", "rotation_z_alt",
				"crop_x_alt", "crop_y_alt", "crop_z_alt",
				"scale_x", "scale_y"
		};

		/// <summary>
		/// Each speed multiplies the normalised −1..1 deflection of the same axis once per update
		/// tick. For example, a stick fully left on rotation_x (−1 × −6) sends 6, and crop_x at 0.5
		/// sends 3.
		/// </summary>
		protected static readonly double[] AxisSpeeds =
		{
				6, 6, 1.2,      // Position: left, up, in
				-6, -6, 1.2,    // Rotation: left, up, CCW
				6, 6, 1.2,      // Crop: left, up, in
				6, 6, 1.2,      // Alt Position: left, up, in
				-6, -6, 1.2,    // Alt Rotation: left, up, CCW
				6, 6, 6,        // Alt Crop: left, up, in
				1.2, 1.2		// Scale: x, y
		};

		/// <summary>
		/// Number of rows allocated in joystickPosition; every loop runs to GetNoJoysticks(), so an
		/// override of that method must not report more joysticks than rows exist here.
		/// </summary>
		protected const int _NumJoystics = 1;

        /// <summary>
        /// Raw axis readings run from 0 to 255; readings outside that range are not stored.
        /// </summary>
        private static readonly int MAX_JOYSTICK_VALUE = 255;

		/// <summary>
		/// Both middle bounds are 128, so the centre band is the single reading 128; 127 already
		/// counts as slightly negative.
		/// </summary>
		private static readonly int MIDDLE_JOYSTICK_FROM = 128;
		
		private static readonly int MIDDLE_JOYSTICK_TO = 128;

        /// <summary>
        /// Interval of _ThrottleTimer; UpdateDeltas sends at most one batch per tick, which is
        /// about 60 batches a second.
        /// </summary>
        protected static readonly int MILLISECONDS_BETWEEN_UPDATES = 16;

		/// <summary>
		/// Used both as the default delegate prefix and as the text swapped for a target prefix
		/// when names are built, e.g. "joystick_position_x" becomes "main_dsk1_position_x".
		/// </summary>
		protected static readonly string Prefix = "joystick";
		private static readonly string JoystickShortcutSelect = "joystick_delegate";
		public static readonly string SHUTTLE_PREFIX = "shuttle";
		public static readonly string PTZ_PREFIX = "ptzs";
		private static readonly string SHUTTLE_SHORTCUT = "media_shuttle";
		public static readonly string MAIN_DSK1_PREFIX = "main_dsk1";
		public static readonly string MAIN_DSK2_PREFIX = "main_dsk2";
		public static readonly string MAIN_DSK3_PREFIX = "main_dsk3";
		public static readonly string MAIN_DSK4_PREFIX = "main_dsk4";
		public static readonly string VI_DSK1_PREFIX = "virtualinputs_dsk1";
		public static readonly string VI_DSK2_PREFIX = "virtualinputs_dsk2";
		public static readonly string VI_DSK3_PREFIX = "virtualinputs_dsk3";
		public static readonly string VI_DSK4_PREFIX = "virtualinputs_dsk4";
		public static readonly string VI_ROW_A_PREFIX = "virtualinputs_a";
		public static readonly string VI_ROW_B_PREFIX = "virtualinputs_b";
		public static readonly string VI_ROW_C_PREFIX = "virtualinputs_c";
		public static readonly string VI_ROW_D_PREFIX = "virtualinputs_d";
		/// <summary>
		/// A normalised shuttle deflection is multiplied by this and cut to a multiple of
		/// SHUTTLE_TICK, so full deflection gives 1000.
		/// </summary>
		private static readonly int SHUTTLE_MULTIPLIER = 1000;
		private static readonly int SHUTTLE_TICK = 50;
		public static readonly string VIRTUAL_ZOOM_PREFIX = "virtual_zoom";
		public const string VIRTUAL_ZOOM_SHORTCUT = "virtualinputs_zoom_speed_value";
		/// <summary>
		/// Virtual zoom speeds keep the normalised value and are cut to a multiple of
		/// VIRTUAL_ZOOM_TICK.
		/// </summary>
		private static readonly int VIRTUAL_ZOOM_MULTIPLIER = 1;
		private static readonly double VIRTUAL_ZOOM_TICK = 0.1;

		public const string PANX_SHORTCUT = "virtualinputs_panx_speed_value";
		public const string PANY_SHORTCUT = "virtualinputs_pany_speed_value";

		/// <summary>
		/// The joystick options that are available to have a player delegated to. The order of these is important and shouldn't be changed.
		/// </summary>
		public static readonly string[] JoystickOptions = new string[] {
				VIRTUAL_ZOOM_PREFIX,
				VI_ROW_A_PREFIX,
				VI_ROW_B_PREFIX,
				MAIN_DSK1_PREFIX, MAIN_DSK2_PREFIX, SHUTTLE_PREFIX, VI_ROW_C_PREFIX, VI_ROW_D_PREFIX, VI_DSK1_PREFIX, VI_DSK2_PREFIX,
				MAIN_DSK3_PREFIX, MAIN_DSK4_PREFIX, VI_DSK3_PREFIX, VI_DSK4_PREFIX,
				"virtualinputs_mode_a_c", "virtualinputs_mode_b_d",
				PTZ_PREFIX};

		/// <summary>
		/// Joystick options to exclude from being multi-selected
		/// </summary>
		private static readonly string[] JoystickExcludeFromMultiSelect = new string[] { VIRTUAL_ZOOM_PREFIX, SHUTTLE_PREFIX };

		/// <summary>
		/// Joystick shortcut names. 
		/// These are added onto the front of the player shortcuts for the appropriate player.
		/// </summary>
		private static readonly string[] JoystickShortcuts = new string[] {"joystick_position_x", "joystick_position_y", "joystick_position_z",
				"joystick_rotation_x", "joystick_rotation_y", "joystick_rotation_z",
				"joystick_crop_x", "joystick_crop_y", "joystick_crop_z",
				"joystick_position_x_alt", "joystick_position_y_alt", "joystick_position_z_alt",
				"joystick_rotation_x_alt", "joystick_rotation_y_alt", "joystick_rotation_z_alt",
				"joystick_crop_x_alt", "joystick_crop_y_alt", "joystick_crop_z_alt",
				"joystick_scale_x", "joystick_scale_y",
				"joystick_rotation_reset","joystick_position_reset", "joystick_scale_reset", "joystick_crop_reset",
                "joystick_reset_vectors"};

        /// <summary>
        /// Filled on the first read of DisabledOptions and never refreshed, so later changes to the
        /// setting are not seen.
        /// </summary>
        protected string[] _DisabledOptions;
		public override bool DisableDelegateState
		{
			// This is only safe for the Joystick, because no Shortcut Application deselects options
			get
			{
				return true;
			}
		}
        public override string[] DisabledOptions
        {
            get
            {
                if (_DisabledOptions != null)
                {
                    return _DisabledOptions;
                }
                // Stays empty when the setting is absent or empty, so in that case no option is
                // disabled.
                List<string> disabledOptions = new List<string>();
                string joystickDelegateOptions = Access.Setting("/joystick/joystick_delegate_options");
                // if the setting exists then we extract only the options that are set
                if (!string.IsNullOrEmpty(joystickDelegateOptions))
                {
                    // The setting lists enabled option prefixes separated by '|'. Each
                    // JoystickOptions entry not listed is disabled; for example, "ptzs|shuttle"
                    // disables the other 15 of the 17 options.
                    string[] joystickOptionsFlags = joystickDelegateOptions.Split('|');
                    foreach (string option in JoystickOptions)
                    {
                        // Contains here matches whole array elements, so a partial prefix in the
                        // setting does not enable an option.
                        if (!joystickOptionsFlags.Contains(option))
                        {
                            disabledOptions.Add(option);
                        }
                    }
                }

                _DisabledOptions = disabledOptions.ToArray();
                return _DisabledOptions;
            }
        }

        /// <summary>
        /// Hook for the number of joysticks read in every per-joystick loop; the default is
        /// _NumJoystics.
        /// </summary>
        protected virtual int GetNoJoysticks()
        {
            return _NumJoystics;
        }

        /// <summary>
        /// UpdateDeltas replaces only the first key found in a built name. The "_alt" keys come
        /// first because "crop_x" is contained in "crop_x_alt": "main_dsk1_crop_x_alt_delta_value"
        /// becomes "main_dsk1_right_delta_value". Stopping after one match keeps the
        /// rotation_x/rotation_y swap from being undone. "position_z_alt" also contains
        /// "position_z" and becomes "scale_alt".
        /// </summary>
        protected static readonly string[][] ReplacementTable = new string[][] {new string[] {"crop_x_alt", "right"}, new string[] {"crop_y_alt", "down"}, new string[] {"crop_z_alt", "all"},
                                                      new string[] {"crop_x", "left"}, new string[] {"crop_y", "up"}, new string[] {"crop_z", "all"},
                                                      new string[] {"rotation_x", "rotation_y"}, new string[] {"rotation_y", "rotation_x"},
                                                      new string[] {"position_z", "scale"} };

		/// <summary>
		/// A built name containing one of these tags has its delta negated. For example, crop_y
		/// becomes "..._up_delta_value", so 0.5 deflection × 6 sends −3.
		/// </summary>
		protected static readonly string[] FlippedShortcutTags = new string[] { "up_delta", "right_delta" };

		private bool _Disposed = false;

        /// <summary>
        /// Latest normalised deflection per joystick and axis. Shortcut handlers write it and the
        /// update thread reads it; any non-zero entry keeps deltas flowing.
        /// </summary>
        protected double[][] joystickPosition;
		protected Thread m_updateThread;
        /// <summary>
        /// Each elapsed tick sets _ThrottleResetEvent; UpdateDeltas waits for one tick before every
        /// batch.
        /// </summary>
        private System.Timers.Timer _ThrottleTimer = new System.Timers.Timer() { Interval = MILLISECONDS_BETWEEN_UPDATES };
        private AutoResetEvent _ThrottleResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set when a new deflection is stored and re-set by UpdateDeltas while an axis stays off
        /// centre; both events auto-reset, so each wait consumes one signal.
        /// </summary>
        private AutoResetEvent _DeltaResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Last quantised shuttle speed sent; ProcessShuttle sends only when the new speed differs
        /// from it.
        /// </summary>
        private double m_LastShuttleSpeedSent = 0;
		/// <summary>
		/// Last quantised virtual pan x, pan y and zoom speeds; ProcessVirtualZoom updates these
		/// through its ref parameter to suppress repeats.
		/// </summary>
		protected double m_LastVirtualSpeedSentX = 0;
		protected double m_LastVirtualSpeedSentY = 0;
		protected double m_LastVirtualSpeedSentZ = 0;
        /// <summary>
        /// Checked by the update thread between UpdateDeltas calls; set by Dispose and by the
        /// session exit event.
        /// </summary>
        protected bool m_IsExiting = false;
		/// <summary>
		/// Renames position axis suffixes to PTZ value suffixes when a position shortcut is sent to
		/// "ptzs".
		/// </summary>
		private Dictionary<string, string> _ptz_suffix_mappings;
		private const string _virtualinputs_mode_a_c = "virtualinputs_mode_a_c";
		private const string _virtualinputs_mode_b_d = "virtualinputs_mode_b_d";
		private const string _virtualinputs_select_rowtoggle_acbd_delegate_flags = "virtualinputs_select_rowtoggle_acbd_delegate_flags";
		private const string _virtualinputs_a = "virtualinputs_a";
		private const string _virtualinputs_c = "virtualinputs_c";
		private const string _virtualinputs_b = "virtualinputs_b";
		private const string _virtualinputs_d = "virtualinputs_d";
		/// <summary>
		/// Keys are the row-toggle option prefixes as they appear in a renamed reset shortcut.
		/// Values give the text to replace and its replacements for row-toggle state 1 (First) or 2
		/// (Second).
		/// </summary>
		private Dictionary<string, KeyValuePair<string, Components.UI.Controls.Pair<string, string>>> _mapping_AC_BD;
		private const string _ptzs_delegate_flags = "ptzs_delegate_flags";
		private const string _panx_speed_value = "_panx_speed_value";
		private const string _pany_speed_value = "_pany_speed_value";
		private const string _zoom_speed_value = "_zoom_speed_value";
		private const string _joystick_delegate_flags = "joystick_delegate_flags";
		private const string _default_ptz_source_input = "Input1";
		private const string _ptz_input = "ptz_input";
		/// <summary>
		/// Reused for each built name; only the update thread touches it.
		/// </summary>
		private StringBuilder _sbPrefix = new StringBuilder();
		/// <summary>
		/// True while joystick routing follows the preview source; the constructor turns it on.
		/// </summary>
		public bool IsFollowPreview = false;

		/// <summary>
		/// Derived from the selected column: the camera shortcut prefix without trailing '_' for
		/// PTZ or NDI cameras, or the lowercased column id for ME, frame buffer and memory columns.
		/// It is empty otherwise. DDR/BFR routing and the speed shortcut names use it.
		/// </summary>
		string _new_cs_prefix = string.Empty;
		/// <summary>
		/// Id of the preview (B) source column from simulated input data; applied when follow
		/// preview is on.
		/// </summary>
		string _PreviewSource = string.Empty;
		/// <summary>
		/// Last value received on "select_input", reused when follow preview turns off.
		/// </summary>
		string _SelectedInput = string.Empty;
		public bool IsManualMEDelegateSelect = false;
		private const int _num_of_me_delegates = 4;
		private DeferredAction m_DeferSetFollowPreviewFalseShortcut;
		/// <summary>
		/// Maps lowercased column ids to the PTZ shortcut stem used when a buffer or memory input
		/// is selected.
		/// </summary>
		private static Dictionary<string, string> DictColIdPerPTZIndex = new Dictionary<string, string>();
		ControlSurface _cS = Components.UI.Controls.Utilities.LazySingleton<ControlSurface>.Instance;
		private bool _isTCS;

		/// <summary>
		/// Live-mix columns get "ptz_input1", "ptz_input2" and so on in list order, while memory
		/// and frame-buffer columns get "ptz_" plus their lowercased id. Dictionary.Add throws on a
		/// repeated id, which would fail type initialisation.
		/// </summary>
		static JoystickDelegate()
		{
			int ptzIndex = 1;
			foreach (Column column in ColumnList.GetColumnList().GetColumnByType(ColumnType.fullChainedLiveMix))
			{
				DictColIdPerPTZIndex.Add(column.Id.ToLower(), _ptz_input + ptzIndex++);
			}
			foreach (Column column in ColumnList.GetColumnList().GetColumnByType(ColumnType.memory))
			{
				DictColIdPerPTZIndex.Add(column.Id.ToLower(), "ptz_" + column.Id.ToLower());
			}
			foreach (Column column in ColumnList.GetColumnList().GetColumnByType(ColumnType.frameBuffer))
			{
				DictColIdPerPTZIndex.Add(column.Id.ToLower(), "ptz_" + column.Id.ToLower());
			}
		}

		public JoystickDelegate(string delegatePrefix, string delegateShortcut) : base(delegatePrefix, delegateShortcut)
		{
			// Init runs before InitalizeJoystickDelegate in both constructors.
			Init();

			InitalizeJoystickDelegate();
		}

		public JoystickDelegate() : base(Prefix, JoystickShortcutSelect)
		{
			Init();
			InitalizeJoystickDelegate();
		}

		private void InitalizeJoystickDelegate()
		{
            // Selects the product-specific branches in SelectDelegateFlags,
            // OnVirtualDelegateFlagsShortcutChanged and SelectedInputChanged.
            _isTCS = Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.IxteZo2;
			joystickPosition = new double[_NumJoystics][];

			SimulatedInputData SimInputData;

			// Allocates one zeroed row of AxisCount entries per joystick.
			for (int i = 0; i < _NumJoystics; i++)
			{
				joystickPosition[i] = new double[AxisCount];

				for (int j = 0; j < AxisCount; j++)
				{
					joystickPosition[i][j] = 0;
				}
			}

			_ptz_suffix_mappings = new Dictionary<string, string>()
			{
				{"_position_x", "_x_value"},
				{"_position_y", "_y_value"},
				{"_position_z", "_z_value"},
				{"_position_z_alt", "_z_alt_value"},
			};

			// On session exit the update thread loop is told to stop.
			SessionHandler.GetSessionHandler().SaveForExit += new EventHandler(OnTCHDExit);
			// Started as a background thread, so it does not keep the process alive; it blocks
			// inside UpdateDeltas until both events are signalled.
			m_updateThread = new Thread(UpdateDeltasThreadProc);
			m_updateThread.Name = "UI.JoystickThread";
			m_updateThread.IsBackground = true;
			m_updateThread.Start();

			// A disconnect of certain surfaces zeroes all axes (see OnSurfaceDisconnected).
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("surface_disconnected", OnSurfaceDisconnected);

			_mapping_AC_BD = new Dictionary<string, KeyValuePair<string, Components.UI.Controls.Pair<string, string>>>()
			{
				{"virtualinputs_mode_a_c_", new KeyValuePair<string, Components.UI.Controls.Pair<string, string>>("mode_a_c_", new Components.UI.Controls.Pair<string, string>("a_", "c_"))},
				{"virtualinputs_mode_b_d_", new KeyValuePair<string, Components.UI.Controls.Pair<string, string>>("mode_b_d_", new Components.UI.Controls.Pair<string, string>("b_", "d_"))}
			};

			// Starting the timer begins the 16 ms pacing of the update thread.
			_ThrottleTimer.Elapsed += new System.Timers.ElapsedEventHandler(ProcessTimer);
			_ThrottleTimer.Start();

			// Every one of these modifier, selection and reset-vector shortcuts zeroes the axes,
			// so a held deflection does not carry over to a new target.
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_macro_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_shift_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_ctrl_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_alt_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_ptz_sel_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_ptz_str_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_ptz_cal_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_ptz_auto_focus_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_ptz_auto_iris_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_mem_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_comp_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_frmbfr_sel_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_frmbfr_sel_anim_prst_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("cs_frmbfr_sel_data_prst_changed", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("joystick_reset_vectors", OnCsModifierShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("select_input", OnSelectInputShortcut);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("follow_preview", OnFollowPreviewShortcutChanged);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut("virtualinputs_delegate_flags", OnVirtualDelegateFlagsShortcutChanged);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToShortcut(_joystick_delegate_flags, OnJoystickDelegateShortcutChanged);
			// State changes of the joystick flags go to a separate handler from triggered changes;
			// before presets load that handler drives the shuttle flag.
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToStateChange(_joystick_delegate_flags, OnJoystickDelegateStateChanged);
			Components.UI.Shortcuts.Delegate.ms_shortcuts.AttachToStateChange("follow_preview", OnFollowPreviewStateChanged);
			// The assignment inside the call sets IsFollowPreview to true and publishes the same
			// value as the state, so the joystick starts in follow-preview mode.
			Components.UI.Shortcuts.Delegate.ms_shortcuts.SetState("follow_preview", IsFollowPreview = true);
			// Run through SetFollowPreviewToFalse after a delay; it turns follow preview off if it
			// is still on and clears the selected-input states.
			m_DeferSetFollowPreviewFalseShortcut = DeferredAction.Create(() =>
			{
				if (IsFollowPreview)
				{
					Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut("follow_preview", false);
				}
				ClearSelectedInput();
			});
			// Only the first simulated input data is hooked, and its outgoing and incoming change
			// events share one handler.
			SimInputData = Switcher.ListOfAllOutSimulatedInputData.FirstOrDefault();
			if (SimInputData != null && SimInputData.SwitModel != null)
			{
				SimInputData.SwitModel.TheSwitcherPaneData.OutSimInpData.SimulatedInputDataChanged += new System.EventHandler<SimulatedInputDataChangedEventArgs>(IncSimInpData_SimulatedInputDataChanged);
				SimInputData.SwitModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged += new System.EventHandler<SimulatedInputDataChangedEventArgs>(IncSimInpData_SimulatedInputDataChanged);
			}
			// With the setting "false", every option becomes single-select.
			if (Access.Setting("/joystick/joystick_delegate_multiselect").Equals("false"))
			{
				// If multi select option is set to false, deletagion cannot be beyond one option.
				foreach (Components.UI.Shortcuts.DelegateOption delegateOption in m_optionList)
				{
					delegateOption.CanBeMultiSelected = false;
				}
			}
        }

        public override string[] Options
		{
			get { return JoystickOptions; }
		}

		public override string[] ExcludeFromMultiSelect
		{
			get { return JoystickExcludeFromMultiSelect; }
		}

		public override string[] ClientShortcuts
		{
			get { return JoystickShortcuts; }
		}

		public void Dispose()
		{
			// Managed cleanup runs only here; the finalizer skips it.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!_Disposed)
			{
                if (disposing)
                {
                    // Set before the events are released, so the thread loop sees it as soon as
                    // UpdateDeltas returns.
                    m_IsExiting = true;
                    SessionHandler.GetSessionHandler().SaveForExit -= OnTCHDExit;
                    _ThrottleTimer.Stop();
                    _ThrottleTimer.Elapsed -= ProcessTimer;
                    _ThrottleTimer.Dispose();
                    // Signalling both events releases a thread blocked in UpdateDeltas so it can
                    // reach the m_IsExiting check.
                    _ThrottleResetEvent.Set();
                    _DeltaResetEvent.Set();
                    _ThrottleResetEvent.Dispose();
                    _DeltaResetEvent.Dispose();
                }

				_Disposed = true;
			}
		}

		/// <summary>
		/// Only marks the object disposed; timer, events and subscriptions are released only
		/// through Dispose().
		/// </summary>
		~JoystickDelegate()
		{
			Dispose(false);
		}

        public override void SelectDelegateFlags(long flags)
        {
            // Bit i of flags stands for m_optionList[i]; a mask of 0 is dropped.
            if (flags == 0)
            {
                // Should never mean nothing is selected, so ignore this change
                return;
            }

            if (Disabled)
            {
                // To be safe, we will avoid potentially enabling the control surface control while Disabled
                return;
            }
			// On the TCS product, tcs_delegate decides how a few single-bit masks are redirected
			// before the general selection below.
			if (_isTCS)
			{
				var tcs_delegate = ms_shortcuts.GetState("tcs_delegate") as string;
				if (tcs_delegate != null)
				{
					if (tcs_delegate.FastEquals("main"))
					{
						// IsMainDelegated is set once, to true here or false in the other branch,
						// and is not reset afterwards.
						if (IsMainDelegated == null)
							IsMainDelegated = true;
						// With tcs_delegate "main", a mask of only the virtual zoom bit (index 0,
						// value 1) turns follow preview on. This happens only when both the state
						// and the field show it off.
						if (flags == (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(VIRTUAL_ZOOM_PREFIX)))
						{
							if (IsMainDelegated != null)
							{
								if ((bool)IsMainDelegated)
								{
									var pvd = Components.UI.Shortcuts.Delegate.ms_shortcuts.GetState("follow_preview");
									if (pvd is bool)
									{
										var t = (bool)pvd;
										if (!t && !IsFollowPreview)
										{
											Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut("follow_preview", true);
										}
									}
								}
							}
						}
						else if (flags == (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(VI_DSK1_PREFIX)))
						{
							var flag = (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(MAIN_DSK1_PREFIX));
							Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut(_joystick_delegate_flags, flag);
							return;
						}
						else if (flags == (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(VI_DSK2_PREFIX)))
						{
							var flag = (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(MAIN_DSK2_PREFIX));
							Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut(_joystick_delegate_flags, flag);
							return;
						}
					}
					else
					{
						if (IsMainDelegated == null)
							IsMainDelegated = false;
						// Outside "main", a virtual zoom mask forwards the bit index of
						// tcs_delegate_flags, e.g. 4 gives 2, and then continues with the normal
						// selection.
						if (flags == (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(VIRTUAL_ZOOM_PREFIX)))
						{
							var delegate_flags = Components.UI.Shortcuts.Delegate.ms_shortcuts.GetState("tcs_delegate_flags");
							if (delegate_flags is long)
							{
								var dflags = (long)delegate_flags;
								TcsMAMEBarViewModel.SetVirtualInputsDelFlag((int)Math.Log(dflags, 2));
							}
						}
					}
				}
			}

			// Snapshot of the current selection, passed to OnSelectionChanged with the new one.
			var oldSelection = SelectedOptions.ToList();

			bool pressedOnProhibitedOption = false;
			// The selection changes only if some available option has its bit set and a prefix
			// without "empty"; otherwise the whole mask is ignored.
			for (int i = 0; i < m_optionList.Count; i++)
			{
				if (AvailableOptions.Contains(m_optionList[i]))
				{
					long option = (long)Math.Pow(2, i);
					if ((flags & option) == option &&
							!m_optionList[i].Prefix.Contains("empty"))
					{
						pressedOnProhibitedOption = true;
						break;
					}
				}
			}

			if (pressedOnProhibitedOption)
			{
				for (int i = 0; i < m_optionList.Count; i++)
				{
					if (AvailableOptions.Contains(m_optionList[i]))
					{
						long option = (long)Math.Pow(2, i);
						// Each available option becomes selected exactly when its bit is set and
						// its prefix lacks "empty"; unavailable options keep their state.
						m_optionList[i].IsSelected = ((flags & option) == option && !m_optionList[i].Prefix.Contains("empty"));

						// If a Option is not multi-selected, select only it
						if (m_optionList[i].IsSelected && !m_optionList[i].CanBeMultiSelected)
						{
							SelectOptionSolo(m_optionList[i]);
							break;
						}
					}
				}

				var selection = SelectedOptions;
				// States are sent before listeners hear of the change.
				SendStates();
				OnSelectionChanged(oldSelection, selection);
			}

		}

		/// <summary>
		/// Hook that gives the incoming shortcut name for an axis index; DelegateShortcut matches
		/// e.ShortcutName against it. The base ignores the joystick index and both flags.
		/// </summary>
		protected virtual string GetShortCutName(int index, int JoystickIndex, bool shuttleSelected, bool virtualZoomSelected)
		{
			return JoystickShortcuts[index];
		}



		/// <summary>
		/// Only ever sets the flags to true, so callers must start them at false; the base ignores
		/// e, which ResetVectors passes as null.
		/// </summary>
		protected virtual void Get_Shuttle_VirtualZoom_state(ref bool shuttleSelected, ref bool virtualZoomSelected, ShortcutEventArgs e)
		{
			foreach (Components.UI.Shortcuts.DelegateOption delegateOption in SelectedOptions)
			{
				if (delegateOption.Prefix == SHUTTLE_PREFIX)
				{
					shuttleSelected = true;
				}
				if (delegateOption.Prefix == VIRTUAL_ZOOM_PREFIX)
				{
					virtualZoomSelected = true;
				}
			}
		}

		protected virtual void Process_Shuttle_VirtualZoom_Shortcut(int found_mode, int ji, ShortcutEventArgs e, bool shuttleSelected, bool virtualZoomSelected,
			string panx="", string pany="", string zoom="")
		{
			#region Axis Delegation
			// found_mode is -1 when the shortcut matched no axis, and nothing happens then.
			if (found_mode > -1)
			{
				// clear all other axis for that player
				for (int i = 0; i < Axis.Count(); i++)
				{
					// Zeroes every axis outside the matched group, e.g. found_mode 4 (rotation_y)
					// keeps 3–5, so only one transform group keeps moving.
					if (i / 3 != found_mode / 3)
					{
						joystickPosition[ji][i] = 0;
					}
				}

				// The shuttle follows only the x axis. "_alt" names end with "_alt", so they drive
				// neither the shuttle nor virtual zoom.
				if (shuttleSelected && e.ShortcutName.EndsWith("_x"))
				{
					ProcessShuttle(joystickPosition[ji][found_mode]);
				}
				else if (virtualZoomSelected)
				{
					// The fixed virtual input shortcuts are used only when all three names are
					// empty; otherwise the caller's names are used.
					if (string.IsNullOrEmpty(panx) && string.IsNullOrEmpty(pany) && string.IsNullOrEmpty(zoom))
					{
						if (e.ShortcutName.EndsWith("_x"))
						{
							ProcessVirtualZoom(PANX_SHORTCUT, joystickPosition[ji][found_mode], ref m_LastVirtualSpeedSentX);
						}
						if (e.ShortcutName.EndsWith("_y"))
						{
							ProcessVirtualZoom(PANY_SHORTCUT, joystickPosition[ji][found_mode], ref m_LastVirtualSpeedSentY);
						}
						if (e.ShortcutName.EndsWith("_z"))
						{
							ProcessVirtualZoom(VIRTUAL_ZOOM_SHORTCUT, joystickPosition[ji][found_mode], ref m_LastVirtualSpeedSentZ);
						}
					}
					else
					{
						if (e.ShortcutName.EndsWith("_x"))
						{
							ProcessVirtualZoom(panx, joystickPosition[ji][found_mode], ref m_LastVirtualSpeedSentX);
						}
						if (e.ShortcutName.EndsWith("_y"))
						{
							ProcessVirtualZoom(pany, joystickPosition[ji][found_mode], ref m_LastVirtualSpeedSentY);
						}
						if (e.ShortcutName.EndsWith("_z"))
						{
							ProcessVirtualZoom(zoom, joystickPosition[ji][found_mode], ref m_LastVirtualSpeedSentZ);
						}
					}
				}
			}
			#endregion Axis Transform
		}

		/// <summary>
		/// Zeroes joystick 0 only; the base does not use ShortcutName. ProcessShuttle and
		/// ProcessVirtualZoom send 0 only when the last speed sent was not already 0.
		/// </summary>
		protected virtual void ResetVectors(string ShortcutName)
		{
			// Reset the joystick positions
			for (int i = 0; i < joystickPosition[0].Count(); i++)
			{
				joystickPosition[0][i] = 0;
			}

			bool shuttleSelected = false;
			bool virtualZoomSelected = false;
			Get_Shuttle_VirtualZoom_state(ref shuttleSelected, ref virtualZoomSelected, null);

			if (shuttleSelected)
			{
				ProcessShuttle(0);
			}

			if (virtualZoomSelected)
			{
				ProcessVirtualZoom(PANX_SHORTCUT, 0, ref m_LastVirtualSpeedSentX);
				ProcessVirtualZoom(PANY_SHORTCUT, 0, ref m_LastVirtualSpeedSentY);
				ProcessVirtualZoom(VIRTUAL_ZOOM_SHORTCUT, 0, ref m_LastVirtualSpeedSentZ);
			}
		}

		protected void OnCsModifierShortcut(object sender, ShortcutEventArgs e)
		{
			if (e.ShortcutName.Equals("cs_ptz_auto_focus_changed"))
			{
				string temp = e.Value as string;
				bool auto_focus;
				if (temp != null && bool.TryParse(temp, out auto_focus) && auto_focus)
				{
					// do nothing
				}
			}
			// Every shortcut attached to this handler zeroes the axes.
			ResetVectors(e.ShortcutName);
		}
		protected void OnSelectInputShortcut(object sender, ShortcutEventArgs e)
		{
			// The value must be a string for this cast to succeed.
			_SelectedInput = (string)e.Value;
			// A manual input selection drops main DSK delegation before the input is applied.
			IsMainDskDelegated = false;
			SelectedInputChanged(_SelectedInput);
			// The state echo is scheduled only after all switcher presets have loaded.
			if (Switcher.bLoadedAllSwitcherPreset)
			{
				// HACK: Ideally, the SelectedInputChanged code shouldn't actually go into effect until 555ms from now, but that is how long the fps takes to transition smoothly.
				// If the FPS gets lowered, this should be lowered, because this is actually intentionally being held up until after the fps change in order to avoid a transition that has this based input.
				System.Threading.Tasks.Task.Delay(555).ContinueWith(x =>
				{
					Components.UI.Shortcuts.Delegate.ms_shortcuts.SetState(e.ShortcutName, e.Value);
					if (IsFollowPreview)
						Components.UI.Shortcuts.Delegate.ms_shortcuts.SetState("follow_preview", false);
				});

			}
		}
		protected void OnVirtualDelegateFlagsShortcutChanged(object sender, ShortcutEventArgs e)
		{
			if (Switcher.bLoadedAllSwitcherPreset)
			{
				// Changes sent by SetMEDelegates carry this sender name and are skipped, so an
				// automatic ME selection is not taken as a manual one.
				if (!e.SenderName.FastEquals("follow_preview_sent"))
				{
					IsManualMEDelegateSelect = true;
					IsMainDskDelegated = DisableJoystickDelegate = false;
					// On TCS, follow preview is only turned off when tcs_delegate is not "main";
					// other products always turn it off and then fall back to the virtual zoom
					// delegate.
					if (_isTCS)
					{
						var tcs_delegate = ms_shortcuts.GetState("tcs_delegate") as string;
						if (tcs_delegate != null && !tcs_delegate.FastEquals("main"))
						{
							SendDisableFollowPreview();
						}
					}
					else
					{
						SendDisableFollowPreview();
					}
					if (!_isTCS)
						SetDefaultJoystickDelegate();
				}
			}
		}

		/// <summary>
		/// Does nothing unless follow preview is on. It clears the input-type flags and the column
		/// prefix, tells virtual inputs to stop following, and schedules the deferred switch-off in
		/// 555 ms.
		/// </summary>
		private void SendDisableFollowPreview()
		{
			if (IsFollowPreview)
			{
				IsSelectedInputME = IsSelectedInputPTZ = IsSelectedInputDDR = IsSelectedInputBFR = false;
				SetFollowPreviewToFalse(555);
				_new_cs_prefix = string.Empty;
				Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut("virtualinputs_follow_preview", false);
			}
		}

		/// <summary>
		/// Schedules the deferred follow-preview switch-off after the given number of milliseconds;
		/// before the action exists it does nothing.
		/// </summary>
		private void SetFollowPreviewToFalse(double time)
		{
			if (m_DeferSetFollowPreviewFalseShortcut != null)
			{
				m_DeferSetFollowPreviewFalseShortcut.Defer(TimeSpan.FromMilliseconds(time));
			}
		}
        protected void OnJoystickDelegateShortcutChanged(object sender, ShortcutEventArgs e)
        {
            // Ignored until presets load; an int or long mask updates the shuttle flag, and other
            // value types are dropped.
            if (Switcher.bLoadedAllSwitcherPreset)
            {
                if (e.Value is int)
                {
                    HandleShuttleSelect((int)e.Value);
                }
                else
                if (e.Value is long)
                {
                    long flag = (long)e.Value;
                    HandleShuttleSelect(Convert.ToInt32(flag));
                }
            }
        }

        protected void OnJoystickDelegateStateChanged(object sender, FeedbackEventArgs args)
        {
			// After presets load, the state tracks main DSK delegation; before that it only
			// updates the shuttle flag.
			if (Switcher.bLoadedAllSwitcherPreset)
			{
				long flag = 0;
					if ((args.Value.GetType() == typeof(int) || args.Value.GetType() == typeof(int)))
						flag = Convert.ToInt64(args.Value);
					else if (args.Value.GetType() == typeof(long))
						flag = (long)args.Value;
					else if (args.Value is string)
						flag = Convert.ToInt64((string)args.Value);
					// With the current option order these bits are me1 8, me2 16, me3 1024 and me4
					// 2048, and vi1 256, vi2 512, vi3 4096 and vi4 8192.
					long me1 = (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(MAIN_DSK1_PREFIX));
					long me2 = (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(MAIN_DSK2_PREFIX));
					long me3 = (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(MAIN_DSK3_PREFIX));
					long me4 = (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(MAIN_DSK4_PREFIX));
					long vi1 = (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(VI_DSK1_PREFIX));
					long vi2 = (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(VI_DSK2_PREFIX));
					long vi3 = (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(VI_DSK3_PREFIX));
					long vi4 = (long)Math.Pow(2, JoystickOptions.ToList().IndexOf(VI_DSK4_PREFIX));

					// Any main DSK bit sets IsMainDskDelegated and turns follow preview off. If no
					// VI DSK bit is set it is cleared. A VI DSK bit without a main DSK bit leaves
					// it unchanged.
					if ((flag & me1) == me1 || (flag & me2) == me2 || (flag & me3) == me3 || (flag & me4) == me4)
					{
						IsMainDskDelegated = true;
						SendDisableFollowPreview();
					}
					else if ((flag & vi1) != vi1 && (flag & vi2) != vi2 && (flag & vi3) != vi3 && (flag & vi4) != vi4)
					{
						IsMainDskDelegated = false;
					}
            }
            else
            {
                if (args.Value is int)
                {
                    HandleShuttleSelect((int)args.Value);
                }
                else if (args.Value is long)
                {
                    long flag = (long)args.Value;
                    HandleShuttleSelect(Convert.ToInt32(flag));
                }
            }
        }

        private void HandleShuttleSelect(int Value)
        {
            // The integer part of log2 picks the highest set bit: 32 gives 5 (shuttle), and 33
            // gives 5.04, also 5.
            int flag = (int)Math.Log(Value, 2);

            // Selecting the shuttle also schedules follow preview off after 333 ms; any other
            // highest bit turns the shuttle flag off.
            if (flag >= 0 && flag < JoystickOptions.Count() && JoystickOptions.ElementAt(flag) == SHUTTLE_PREFIX)
            {
                IsShuttleOn = true;
				SetFollowPreviewToFalse(333);
            }
            else
            {
                IsShuttleOn = false;
            }
        }
		protected void OnFollowPreviewShortcutChanged(object sender, ShortcutEventArgs e)
		{
			object Value;
			// Only bool values are handled; turning follow preview on first clears the
			// selected-input states.
			if ((Value = e.Value) is bool)
			{
				var v = (bool)Value;
				if (v)
				{
					ClearSelectedInput();
				}
				HandleFollowPreview(Value);
				// HACK: Ideally, the SelectedInputChanged code shouldn't actually go into effect until 555ms from now, but that is how long the fps takes to transition smoothly.
	
				if (Switcher.bLoadedAllSwitcherPreset)
				{
					// If a Default was selected, be sure it remains when selection process is done
					System.Threading.Tasks.Task.Delay(555).ContinueWith(x =>
					{
						Components.UI.Shortcuts.Delegate.ms_shortcuts.SetState(e.ShortcutName, Value);
					});
				}
			}
		}

		/// <summary>
		/// Always mirrors the state into IsFollowPreview. Before presets load it also applies the
		/// change, which the shortcut handler does afterwards.
		/// </summary>
		void OnFollowPreviewStateChanged(object sender, FeedbackEventArgs args)
		{
			object Value;
			if ((Value = args.Value) is bool)
			{
				var v = (bool)Value;
				if (v)
				{
					ClearSelectedInput();
				}
				IsFollowPreview = v;

				if (!Switcher.bLoadedAllSwitcherPreset)
				{
					HandleFollowPreview(Value);
				}
			}
		}
		void HandleFollowPreview(object Value)
		{
			if (Value is bool)
			{
				IsFollowPreview = (bool)Value;
				// Turning on selects the preview source, falls back to the virtual zoom delegate
				// and forces "main_mes_delegate" to "main". It also clears manual ME and main DSK
				// delegation.
				if (IsFollowPreview)
				{
					SelectedInputChanged(_PreviewSource);
					SetDefaultJoystickDelegate();
					var state = ms_shortcuts.GetState("main_mes_delegate") as string;
					if (state!=null && state.NotEquals("main"))
					{
						Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut("main_mes_delegate","main");
					}
					IsManualMEDelegateSelect = false;
					IsMainDskDelegated = false;
				}
				else
				{
					// Turning off keeps a manual ME choice on the default delegate; otherwise it
					// re-applies the last selected input unless a main DSK is delegated.
					if (IsManualMEDelegateSelect)
					{
						SetDefaultJoystickDelegate();
					}
					else
					{
						if (!IsMainDskDelegated)
						{
							// Before presets load, an empty selection falls back to "Input1".
							if (!Switcher.bLoadedAllSwitcherPreset && string.IsNullOrEmpty(_SelectedInput))
							{
								_SelectedInput = _default_ptz_source_input;
							}
							SelectedInputChanged(_SelectedInput);
						}
					}
				}
			}
		}

		private void ClearSelectedInput()
		{
			// Only after presets load: select_input becomes empty and each per-surface
			// select_input state is set to 255.
			if (Switcher.bLoadedAllSwitcherPreset)
			{
				Components.UI.Shortcuts.Delegate.ms_shortcuts.SetState("select_input", string.Empty);
				Components.UI.Shortcuts.Delegate.ms_shortcuts.SetState("tc1l_select_input", 255);
				Components.UI.Shortcuts.Delegate.ms_shortcuts.SetState("cs8000_select_input", 255);
				Components.UI.Shortcuts.Delegate.ms_shortcuts.SetState("cs850_select_input", 255);
				Components.UI.Shortcuts.Delegate.ms_shortcuts.SetState("cs450_select_input", 255);
				Components.UI.Shortcuts.Delegate.ms_shortcuts.SetState("tcs_a_select_input", 255);
				Components.UI.Shortcuts.Delegate.ms_shortcuts.SetState("tcs_b_select_input", 255);
			}
		}

		protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
			// Every shortcut routed here is marked delegated before any branch runs.
			e.Delegated = true;

			#region Reset Axis
			// "joystick_reset_vectors" ends in "vectors", not "reset", so it skips this branch and
			// takes the next one.
			if (e.ShortcutName.EndsWith("reset"))
			{
				if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
				{
					// First determine what player it is for
					foreach (DelegateOption delegateOption in SelectedOptions)
					{
						string Prefix = delegateOption.Prefix;
						// A copy of the reset is sent for each selected option, with the delegate
						// prefix swapped for the option prefix, e.g. "joystick_position_reset" for
						// option "virtualinputs_mode_a_c" becomes
						// "virtualinputs_mode_a_c_position_reset".
						string shortcutName = e.ShortcutName.ReplaceFirst(m_delegatePrefix, Prefix);
						KeyValuePair<string, Components.UI.Controls.Pair<string, string>> mapping;
						if ((shortcutName.Contains(_mapping_AC_BD.First().Key) && _mapping_AC_BD.TryGetValue(_mapping_AC_BD.First().Key, out mapping))
							|| (shortcutName.Contains(_mapping_AC_BD.Last().Key) && _mapping_AC_BD.TryGetValue(_mapping_AC_BD.Last().Key, out mapping)))
						{
							var v = ms_shortcuts.GetState(_virtualinputs_select_rowtoggle_acbd_delegate_flags);
							if (v is int)
							{
								var strShortcut = shortcutName;
								var matchedString = mapping.Key;
								string newString;
								// Row-toggle state 1 gives the First row and 2 the Second, e.g.
								// "mode_a_c_" becomes "a_", giving
								// "virtualinputs_a_position_reset". Any other int removes the mode
								// text, and a non-int state leaves the name unchanged.
								switch ((int)v)
								{
									case 1:
										newString = mapping.Value.First;
										break;
									case 2:
										newString = mapping.Value.Second;
										break;
									default:
										newString = string.Empty;
										break;
								}
								shortcutName = strShortcut.Replace(matchedString, newString);
							}
						}

						ShortcutEventArgs outArgs = e.Clone();
						outArgs.ShortcutName = shortcutName;
						outArgs.CreatedByDelegate = false; // Some external code may still need to modify these, so keep them settable...
						// Virtual zoom and shuttle resets are replaced by fixed shortcuts, which
						// reset the background T-bar position or scrub media to the beginning.
						if (shortcutName.StartsWithPrefix(VIRTUAL_ZOOM_PREFIX))
						{
							ms_shortcuts.TriggerShortcut("virtualinputs_background_tbar_pos_reset", new ShortcutEventArgs("virtualinputs_background_tbar_pos_reset", null), ShortcutProcessing.ProcessOriginal, true);
						}
						else if (shortcutName.StartsWithPrefix(SHUTTLE_PREFIX))
						{
							ms_shortcuts.TriggerShortcut("media_scrub_to_time_from_beginning", new ShortcutEventArgs("media_scrub_to_time_from_beginning", null), ShortcutProcessing.ProcessOriginal, true);
						}
						else
						{
							ms_shortcuts.TriggerShortcut(shortcutName, outArgs, ShortcutProcessing.ProcessOriginal, true);
						}
					}
				}
			}
			else if (e.ShortcutName.EndsWith("_reset_vectors"))
			{
				ResetVectors(e.ShortcutName);

				
				// Flips the raw button state: false or missing becomes true, and true becomes
				// false.
				bool? buttonIsMappedToJoystick = ms_shortcuts.GetState("joystickraw_button") as bool?;
				bool setState = (buttonIsMappedToJoystick == false || buttonIsMappedToJoystick == null);
				ms_shortcuts.SetState("joystickraw_button", setState);
			}
			#endregion Reset Axis
			else
			{
				#region PTZ Delegation
				// issue 29321 - there is a piece of code on the switcher PTZ that moves the control surface
				// delegation to the PTZ, that's very confusing. This command is disabling that behavior
				// It relies on a module configuration setting that lets the PTZ be controlled regardless of Macro Delegation
				string config = Access.Setting("/joystick/controls_ptz_when_undelegated");
				// The setting counts as on when it is empty, absent or exactly "true".
				bool acceptMixedDelegations = string.IsNullOrEmpty(config) || string.Equals("true", config);
				{
					if (!IsMainDskDelegated)
					{
						// Routing goes to PTZ unless a main DSK is delegated. Either a PTZ input
						// is selected with the setting on, no shuttle and no manual ME selection,
						// or a position axis arrives while "ptzs" is the only selected prefix.
						if ((acceptMixedDelegations && IsSelectedInputPTZ && !IsShuttleOn && !IsManualMEDelegateSelect)
							|| (_ptz_suffix_mappings.Any(kv => e.ShortcutName.EndsWith(kv.Key)) && SelectedPrefixes.Count() == 1 && SelectedPrefixes.FirstOrDefault().Equals(PTZ_PREFIX)))
						{
							ShortcutEventArgs args = new ShortcutEventArgs();

							// "joystick" becomes "ptzs" and a position suffix becomes a value
							// suffix, e.g. "joystick_position_x" becomes "ptzs_x_value". Other
							// axes keep their names, such as "ptzs_rotation_x", and the raw 0–255
							// value is sent unscaled.
							args.ShortcutName = e.ShortcutName.Replace(Prefix, PTZ_PREFIX);
							foreach (KeyValuePair<string, string> kv in _ptz_suffix_mappings)
							{
								if (args.ShortcutName.EndsWith(kv.Key))
								{
									args.ShortcutName = args.ShortcutName.Replace(kv.Key, kv.Value);
									break;
								}
							}
							args.Value = Convert.ToDouble(e.Value);
							Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut(args.ShortcutName, args, ShortcutProcessing.ProcessOriginal, true); // do not set state
							return;
						}
					}
				}
				#endregion PTZ Delegation

				#region DDR/BFR Delegation
				// With a frame buffer or memory input selected, every x, y or z axis is consumed
				// here even if the prefix is empty or the lookup fails; "_alt" names fall through.
				if ((IsSelectedInputDDR || IsSelectedInputBFR) && (!IsShuttleOn && !IsManualMEDelegateSelect))
				{
					if (e.ShortcutName.EndsWith("_x") || e.ShortcutName.EndsWith("_y") || e.ShortcutName.EndsWith("_z"))
					{
						if (!string.IsNullOrEmpty(_new_cs_prefix))
						{
							string sendOutShortCutCmd = string.Empty;
							// The column's PTZ stem gets "_set_ptz_value" appended, and one of
							// pan, tilt or zoom carries the scaled value.
							if (DictColIdPerPTZIndex != null && DictColIdPerPTZIndex.Count > 0 && DictColIdPerPTZIndex.TryGetValue(_new_cs_prefix, out sendOutShortCutCmd))
							{
								StringBuilder sb = new StringBuilder();
								sb.Append(sendOutShortCutCmd).Append("_set_ptz_value");
								double valtoSend = 0;
								double axisValue = System.Convert.ToDouble(e.Value);

								// In this path 127 and 128 both count as centre, and 255 sends 1;
								// other values scale as (v - 128) / 128, so 0 gives
								// -1 and 200 gives 0.5625.
								if (axisValue >= 127 && axisValue <= 128)
									valtoSend = 0;
								else if (axisValue == 255)
									valtoSend = 1;
								else
									valtoSend = (axisValue - 128) / 128;
								ShortcutEventArgs args = new ShortcutEventArgs();
								args.ShortcutName = sb.ToString();
								if (e.ShortcutName.EndsWith("_x"))
								{
									args.SetValue("pan", valtoSend);
								}
								else if (e.ShortcutName.EndsWith("_y"))
								{
									args.SetValue("tilt", valtoSend);
								}
								else if (e.ShortcutName.EndsWith("_z"))
								{
									args.SetValue("zoom", valtoSend);
								}
								args.CreatedByDelegate = false;
								Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut(sb.ToString(), args, ShortcutProcessing.ProcessOriginal, true);
							}
						}
						return;
					}
				}
				#endregion
				// extract value depending on what's the shortcut value type
				if (e.Value.GetType() != typeof(double) && e.Value.GetType() != typeof(int))
				{
					return;
				}

				int amount = (int)Convert.ToDouble(e.Value);

				bool shuttleSelected = false;
				bool virtualZoomSelected = false;
				Get_Shuttle_VirtualZoom_state(ref  shuttleSelected, ref  virtualZoomSelected, e);

                for (int ji = 0; ji < GetNoJoysticks(); ji++)
                {
                    int found_mode = -1;

					// A shortcut may match an axis name for each joystick, and found_mode keeps
					// the last match.
					for (int i = 0; i < Axis.Count(); i++)
					{
						if (GetShortCutName(i, ji, shuttleSelected, virtualZoomSelected) == e.ShortcutName)
						{
							double? dVal = null;
							// 128 maps to 0, 64 to −0.5 and 0 to −1 (divided by 128), while 200
							// maps to 72 / 127 ≈ 0.567 and 255 to 1 (divided by 127).
							if (amount >= MIDDLE_JOYSTICK_FROM && amount <= MIDDLE_JOYSTICK_TO)
							{
								dVal = 0;
							}
							else if (amount >= 0 && amount < MIDDLE_JOYSTICK_FROM)
							{
								dVal = -1 * (MIDDLE_JOYSTICK_FROM - (double)amount) / (double)MIDDLE_JOYSTICK_FROM;
							}
							else if (amount > MIDDLE_JOYSTICK_TO && amount <= MAX_JOYSTICK_VALUE)
							{
								dVal = ((double)amount - MIDDLE_JOYSTICK_TO) / (MAX_JOYSTICK_VALUE - MIDDLE_JOYSTICK_TO);
							}
							// Readings outside 0–255 leave the stored position unchanged, but
							// found_mode is still set below.
							if (dVal != null)
							{
								joystickPosition[ji][i] = (double)dVal;
								// Wakes the update thread so the new deflection is sent on the
								// next tick.
								_DeltaResetEvent.Set();
								if (ji == 0)
								{
									// i % 3 picks the raw state name, e.g. i = 4 (rotation_y) sets
									// "joystickraw_y" and scale_x (18) sets "joystickraw_x"; only
									// joystick 0 publishes these.
									char dirChar = (char)('x' + (i % 3));
									ms_shortcuts.SetState("joystickraw_" + dirChar, (double)dVal);
								}
							}
							found_mode = i;
						}
					}

					#region Shuttle Commands
					// Shuttle and virtual zoom speeds are skipped while a main DSK is delegated.
					if (!IsMainDskDelegated)
					{
						var pvd = (string)ms_shortcuts.GetState("select_input");
						if (IsShuttleOn)
						{
							Process_Shuttle_VirtualZoom_Shortcut(found_mode, ji, e, shuttleSelected, virtualZoomSelected);
						}
						else if (string.IsNullOrEmpty(_new_cs_prefix) || IsManualMEDelegateSelect)
						{
							if (!IsFollowPreview)
							{
								Process_Shuttle_VirtualZoom_Shortcut(found_mode, ji, e, shuttleSelected, virtualZoomSelected);
							}
						}
						else if (!string.IsNullOrEmpty(pvd))
						{
							if (!IsFollowPreview)
							{
								Process_Shuttle_VirtualZoom_Shortcut(found_mode, ji, e, shuttleSelected, virtualZoomSelected);
							}
						}
						else
						{
							// Otherwise the speed shortcut names come from the column prefix, e.g.
							// prefix + "_panx_speed_value".
							Process_Shuttle_VirtualZoom_Shortcut(found_mode, ji, e, shuttleSelected, virtualZoomSelected, _new_cs_prefix + _panx_speed_value, _new_cs_prefix + _pany_speed_value, _new_cs_prefix + _zoom_speed_value);
						}
					}
					#endregion Shuttle Commands
				}
			}
		}

		/// <summary>
		/// Hook giving the target prefixes for one joystick; the base returns every selected
		/// prefix.
		/// </summary>
		protected virtual IEnumerable<string> GetPrefixList(int JoystickIndex)
		{
            return SelectedPrefixes;
		}

		protected override void SelectDefaultOption()
		{
            // A setting naming an existing option prefix selects that option; otherwise the base
            // default applies.
            string defaultOptionStr = Access.Setting("/joystick/joystick_delegate_default");
			if (!string.IsNullOrEmpty(defaultOptionStr))
			{
				var defaultOption = m_optionList.FirstOrDefault(opt => string.Equals(defaultOptionStr, opt.Prefix));
				if (defaultOption != null)
				{
					SelectDelegate(defaultOption.Prefix);
					return;
				}
			}
			base.SelectDefaultOption();
		}

		/// <summary>
		/// Check to see if any axis has been changed. If so, then send new delta values out and then pause for 16ms (so 60 fps is the max at which these will get sent out)
		/// </summary>
		private void UpdateDeltasThreadProc()
		{
			// Exceptions from one pass are logged and the loop goes on; the exit flag is only seen
			// after UpdateDeltas returns from both waits.
			while (!m_IsExiting)
			{
				ExceptionLogger.PerformActionAndLogExceptions(UpdateDeltas);
			}
		}

		private void UpdateDeltas()
		{
			// A timer tick alone does nothing while all axes are centred, because the second wait
			// blocks until a deflection arrives.
			_ThrottleResetEvent.WaitOne();
			_DeltaResetEvent.WaitOne();

            for (int ji = 0; ji < GetNoJoysticks(); ji++)
            {
                bool joysticksChanged = false;

                for (int i = 0; i < Axis.Count(); i++)
                {
                    if (joystickPosition[ji][i] != 0)
                    {
                        // The first off-centre axis opens a switcher change batch and re-arms
                        // _DeltaResetEvent, so the next tick runs again. Once every axis is zero
                        // nothing re-arms it and the thread sleeps.
                        if (joysticksChanged == false)
                        {
                            ms_shortcuts.TriggerShortcut(SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(), true);
                            _DeltaResetEvent.Set();
                            joysticksChanged = true;
                        }

                        // The first 20 entries of JoystickShortcuts must line up with Axis and
                        // AxisSpeeds by index.
                        string memAxis = JoystickShortcuts[i];
                        double speed = AxisSpeeds[i];

                        foreach (string sSelectedPrefix in GetPrefixList(ji))
                        {
                            // The shuttle and virtual zoom targets are driven directly from
                            // DelegateShortcut, not by deltas.
                            if (sSelectedPrefix == SHUTTLE_PREFIX)
                                continue;

							if (sSelectedPrefix == VIRTUAL_ZOOM_PREFIX)
								continue;

							_sbPrefix.Clear();
							// Row-toggle mode prefixes resolve to a concrete row before the name
							// is built.
							_sbPrefix.Append(ProcessVIModeACorBD(sSelectedPrefix));

							// For example, axis 0 with prefix "main_dsk1" gives
							// "main_dsk1_position_x_delta_value".
							string shortCut = memAxis.ReplaceFirst(Prefix, _sbPrefix.ToString()) + "_delta_value";

							foreach (var tab in ReplacementTable)
                                if (shortCut.Contains(tab[0]))
                                {
                                    shortCut = shortCut.Replace(tab[0], tab[1]);
                                    break;
                                }


								ShortcutEventArgs args = new ShortcutEventArgs();
								args.SenderName = "Surface";
								args.ShortcutName = shortCut;
								args.CreatedByDelegate = false;
								// The delta is deflection times speed, e.g. 0.567 on position_x
								// sends about 3.4.
								args.Value = joystickPosition[ji][i] * speed;

								foreach (string flippedTag in FlippedShortcutTags)
								{
									if (shortCut.Contains(flippedTag))
									{
										args.Value = -1 * joystickPosition[ji][i] * speed;
										break;
									}
								}
								
								// Names with no registered handler are dropped instead of
								// triggered.
								if (ms_shortcuts.FindShortcutHandlerPair(shortCut, true) != null)
	                                ms_shortcuts.TriggerShortcut(shortCut, args, true); // do not set state
					    }
                    }
				}

                // Closes the batch opened for this joystick.
                if (joysticksChanged == true)
                    ms_shortcuts.TriggerShortcut(SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(), true);
            }
        }

		private string ProcessVIModeACorBD(string _Prefix)
		{
			// "virtualinputs_mode_a_c" becomes row a for toggle state 1 and row c for 2, and b_d
			// works the same with b and d. A missing state, other values and other prefixes pass
			// through unchanged.
			if (_Prefix.Equals(_virtualinputs_mode_a_c))
			{
				var flag = (int?)ms_shortcuts.GetState(_virtualinputs_select_rowtoggle_acbd_delegate_flags);
				if (flag != null)
				{
					if (flag.Value == 1)
					{
						_Prefix = _virtualinputs_a;
					}
					else if (flag.Value == 2)
					{
						_Prefix = _virtualinputs_c;
					}
				}
			}
			else if (_Prefix.Equals(_virtualinputs_mode_b_d))
			{
				var flag = (int?)ms_shortcuts.GetState(_virtualinputs_select_rowtoggle_acbd_delegate_flags);
				if (flag != null)
				{
					if (flag.Value == 1)
					{
						_Prefix = _virtualinputs_b;
					}
					else if (flag.Value == 2)
					{
						_Prefix = _virtualinputs_d;
					}
				}
			}
			return _Prefix;
		}

		#region Shuttle Command

		private void ProcessShuttle(double amount)
		{
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = SHUTTLE_SHORTCUT;

			// 0.567 gives 567, minus 17, so 550. −0.567 gives −567, whose remainder is −17 because
			// the sign follows the dividend, so −550; speeds are cut toward zero.
			double dblSpeed = amount * SHUTTLE_MULTIPLIER;
			dblSpeed -= dblSpeed % SHUTTLE_TICK;
			// A speed is sent only when it differs from the last one sent, so small stick jitter
			// inside one 50 step sends nothing.
			if (dblSpeed != m_LastShuttleSpeedSent)
			{
				args.Value = (int)Math.Round(dblSpeed);
				args.CreatedByDelegate = false;
				m_LastShuttleSpeedSent = dblSpeed;
				Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut(SHUTTLE_SHORTCUT, args, true); // do not set state
			}
		}

		#endregion Shuttle Command

		#region Virtual Zoom Command

		protected void ProcessVirtualZoom(string virtualZoomShortcut, double amount, ref double lastSpeedSent)
		{
			ShortcutEventArgs args = new ShortcutEventArgs();
			args.ShortcutName = virtualZoomShortcut;

			// Removing the remainder of 0.1 cuts toward zero to about one decimal, e.g. 0.567
			// gives about 0.5. The double remainder makes the result only approximate.
			double dblSpeed = amount * VIRTUAL_ZOOM_MULTIPLIER;
			dblSpeed -= dblSpeed % VIRTUAL_ZOOM_TICK;
			// Repeats are suppressed per target through the ref field passed by the caller.
			if (dblSpeed != lastSpeedSent)
			{
				args.Value = dblSpeed;
				args.CreatedByDelegate = false;
				lastSpeedSent = dblSpeed;
				Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut(virtualZoomShortcut, args, true); // do not set state
			}
		}
		#endregion Virtual Zoom Command


		private void ProcessTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Releases one wait of the update thread per tick; extra ticks do not stack.
            _ThrottleResetEvent.Set();
        }

		private void OnSurfaceDisconnected(object sender, ShortcutEventArgs e)
		{
			if (e.Value as string == "LC-24" || e.Value as string == "CS-450")
			{
				ResetVectors(null); // NOTE: null indicates for Shuttle to stop the playback, as external control has changed
				ms_shortcuts.SetState("joystickraw_button", false);
			}
		}

		private void OnTCHDExit(object sender, EventArgs args)
		{
			// The update loop stops at its next check, after the current UpdateDeltas call
			// returns.
			m_IsExiting = true;
		}

		void IncSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
		{
			Components.UI.Controls.Utilities.ValueWrapper<string> strInpSrcChanged;
			// Only changes that include the input source are handled; the B column becomes the
			// preview source and is applied while following preview.
			if (e.DataChanged.TryGetWrappedValue(eSimInpDataChanged.SIM_STR_INPUTSOURCE, out strInpSrcChanged))
			{
				var col = ((SimulatedInputData)sender).SourceBColumn();
				if (col != null)
				{
					_PreviewSource = col.Id;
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

		void SelectedInputChanged(string newPreviewColumnName)
		{
			// Column ids are matched lowercased.
			string id = newPreviewColumnName.ToLower();
			var column = ColumnList.GetColumnList().GetColumnById(id);

			if (column != null)
			{
				if (column.Type == ColumnType.fullChainedLiveMix)
				{
					IsSelectedInputDDR = IsSelectedInputBFR = IsSelectedInputME = false;

					if (column.SwitcherInputNumber != null)
					{
						Config tos = Config.Singleton;

						if (tos != null)
						{
							// The camera is looked up by the column's switcher input number.
							Camera camera = tos.Cameras[(int)column.SwitcherInputNumber];

							if (camera != null)
							{
								DeSubscribeToNDISouceChanged(camera); // Avoid to subscribe twice!
								SubscribeToNDISouceChanged(camera);
								IsSelectedInputPTZ = camera.PTZ || camera.NDI; //PTZ/NDI sources no MultiView
								_new_cs_prefix = string.Empty;
								// A PTZ or NDI camera parks joystick delegation on an unused bit
								// unless a main DSK is delegated, then selects the matching PTZ.
								if (IsSelectedInputPTZ)
								{
									if (!IsMainDskDelegated)
									{
										DisableJoyStickDelegates();
									}
									_new_cs_prefix = ControlsHelper.TrimEnd(camera.ShortcutPrefix, "_");
									if (!string.IsNullOrEmpty(_new_cs_prefix))
									{
										// If the number taken from the prefix is n, the PTZ flag
										// is 2^(n-1), e.g. n = 3 gives 4.
										int ptz_number = _new_cs_prefix.ExtractNumbersAsInt();
										long flag = (long)Math.Pow(2, ptz_number - 1);
										var shortcutName = _ptzs_delegate_flags;
										ms_shortcuts.TriggerShortcut(shortcutName, new ShortcutEventArgs(shortcutName, flag), false);
									}
								}
							}
						}
					}
				}
				else if (column.Type == ColumnType.component)
				{

					// An ME column clears the disabled and main DSK flags, marks the input as ME
					// and, except on TCS, falls back to the virtual zoom delegate.
					DisableJoystickDelegate = IsMainDskDelegated = false;
					IsSelectedInputDDR = IsSelectedInputBFR = IsSelectedInputPTZ = false;
					IsSelectedInputME = true;
					if(!_isTCS)
						SetDefaultJoystickDelegate();

					_new_cs_prefix = column.Id.ToLower();
					// The column's number minus one picks the virtual inputs delegate bit, e.g.
					// number 2 gives index 1.
					int colMatch = _new_cs_prefix.ExtractNumbersAsInt() - 1;
					SetMEDelegates(1555, colMatch);
				}
				else if (column.Type == ColumnType.frameBuffer)
				{
					// A frame-buffer column sets IsSelectedInputDDR and parks joystick delegation.
					IsSelectedInputBFR = IsSelectedInputPTZ = IsSelectedInputME = false;
					DisableJoystickDelegate = IsSelectedInputDDR = true;
					DisableJoyStickDelegates();
					_new_cs_prefix = column.Id.ToLower();
				}
				else if (column.Type == ColumnType.memory)
				{
					// A memory column sets IsSelectedInputBFR and parks joystick delegation.
					IsSelectedInputDDR = IsSelectedInputPTZ = IsSelectedInputME = false;
					DisableJoystickDelegate = IsSelectedInputBFR = true;
					DisableJoyStickDelegates();
					_new_cs_prefix = column.Id.ToLower();
				}
				else
				{
					IsSelectedInputPTZ = IsSelectedInputDDR = IsSelectedInputBFR = IsSelectedInputME = DisableJoystickDelegate = IsMainDskDelegated = false;
					_new_cs_prefix = string.Empty;
				}
			}
			else if (Switcher.bLoadedAllSwitcherPreset)
			{
				System.Threading.Tasks.Task.Delay(555).ContinueWith(x =>
				{
					return ms_shortcuts.TriggerShortcut("follow_preview", true);
				});
			}
			// When the control surface reports SelectInput, manual ME and main DSK delegation are
			// cleared.
			if (_cS.SelectInput)
			{
				IsManualMEDelegateSelect = false;
				IsMainDskDelegated = false;
			}
		}

		public bool PTZDelegated
		{
			get
			{
				// True when a selected option has the "ptzs" prefix.
				return SelectedOptions.Any(x => x.Prefix == PTZ_PREFIX && x.IsSelected);
			}
		}
		private void DisableJoyStickDelegates()
		{
			// 2^17 = 131072 is one bit above the last option (index 16), so the mask selects none
			// of the listed options.
			ms_shortcuts.SetState(_joystick_delegate_flags, (long)Math.Pow(2, JoystickOptions.Count()));
		}

		private void SetDefaultJoystickDelegate()
		{
			// Virtual zoom is at index 0, so its flag is 1. The flags are triggered only when the
			// current state is a long with another value; any other state type leaves things
			// unchanged.
			int virtual_zoom_index = JoystickOptions.ToList().IndexOf(VIRTUAL_ZOOM_PREFIX);
			if (virtual_zoom_index != -1)
			{
				long virtual_zoom_flag = (long)Math.Pow(2, virtual_zoom_index);
				object state = ms_shortcuts.GetState(_joystick_delegate_flags);
				if (state is long)
				{
					var flag = (long)state;
					if (flag != virtual_zoom_flag)
					{
						Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut(_joystick_delegate_flags, virtual_zoom_flag);
					}
				}
			}
		}
		public bool IsSelectedInputME { get; private set; }
		public bool IsSelectedInputDDR { get; set; }
		public bool IsSelectedInputBFR { get; set; }
		public bool IsSelectedInputPTZ { get; private set; }
		public bool IsMainDskDelegated { get; set; }
		public bool? IsMainDelegated { get; set; }
		public bool IsShuttleOn { get; private set; }

		private void SetMEDelegates(int milliSeconds, int IndexOfDelegate)
		{
			var delKey = "virtualinputs_delegate_flags";
			// The bit for the given index, e.g. index 1 gives 2. The trigger is skipped when the
			// state already holds it. The sender name makes OnVirtualDelegateFlagsShortcutChanged
			// skip the change.
			var delValue = (long)Math.Pow(2, IndexOfDelegate);
			var state = ms_shortcuts.GetState("virtualinputs_delegate_flags") as long?;
			if (state != null && delValue == state.Value)
				return;
			Components.UI.Shortcuts.Delegate.ms_shortcuts.TriggerShortcut(delKey, new ShortcutEventArgs(delKey, delValue) { SenderName = "follow_preview_sent" }, false);
		}
		void SubscribeToNDISouceChanged(Camera camera)
		{
			camera.PropertyChanged += NDISource_PropertyChanged;
		}

		private void DeSubscribeToNDISouceChanged(Camera camera)
		{
			camera.PropertyChanged -= NDISource_PropertyChanged;
		}

		private void NDISource_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// When a camera's PTZ property turns on while follow preview is off, the handler is
			// removed and the last selected input is re-applied. The re-applied input subscribes
			// again if it is still a live-mix camera.
			if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName.FastEquals("PTZ"))
			{
				var camera = (Camera)sender;
				if (camera.PTZ && !IsFollowPreview)
				{
					DeSubscribeToNDISouceChanged(camera);
					SelectedInputChanged(_SelectedInput);
				}
			}
		}

	}
}
