/*
 * Turns joystick axis shortcuts from a control surface into per-target delta-value shortcuts, and
 * into shuttle and virtual-zoom speed shortcuts. DelegateShortcut normalises raw 0 to 255 axis
 * readings to -1..1, stores them in joystickPosition and signals _DeltaResetEvent. A background
 * thread is paced by a 16 ms timer through _ThrottleResetEvent and reads that shared array. While
 * any axis is deflected, it sends a begin-changes shortcut, one scaled delta shortcut per axis and
 * selected target, then a finish-changes shortcut. Reset, reset-vector, single-PTZ and
 * surface-disconnect shortcuts act directly without the thread. Exit or Dispose sets
 * _ShutdownEvent to end the thread, and Dispose also stops the timer, joins the thread and then
 * releases the wait handles.
 */
namespace Modules.UI
{
    using Components.UI.Config;
    using Components.UI.Controls;
    using Components.UI.Shortcuts;
    using FrameWork.Versions.CLR;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Timers;
    using Delegate = Components.UI.Shortcuts.Delegate;

    /// <summary>
    /// Each instance owns a timer, a background thread and three AutoResetEvents, and starts them
    /// when constructed; Dispose is what stops the timer and joins the thread.
    /// </summary>
    public class JoystickDelegateII : Delegate, IDisposable
    {
        #region Fields

        /// <summary>
        /// Number of axes stored per joystick; it matches the 20 entries of Axis and AxisSpeeds and
        /// the first 20 entries of JoystickShortcuts, which are all indexed by the same axis
        /// number.
        /// </summary>
        protected static int AxisCount = 20;
        /// <summary>
        /// Axis names in index order, in groups of three (x, y, z). The group number i / 3 lets
        /// Process_Shuttle_VirtualZoom_Shortcut keep one group and zero the rest, and i % 3 gives
        /// the letter used for the joystickraw_ state. The last group holds only scale_x and
        /// scale_y.
        /// </summary>
        protected static readonly string[] Axis =
        {
            "position_x",
            "position_y",
            "position_z",
            "rotation_x",
            "rotation_y",
            "rotation_z",
            "crop_x",
            "crop_y",
            "crop_z",
            "position_x_alt",
            "position_y_alt",
            "position_z_alt",
            "rotation_x_alt",
            "rotation_y_alt",
            "rotation_z_alt",
            "crop_x_alt",
            "crop_y_alt",
            "crop_z_alt",
            "scale_x",
            "scale_y"
            
        };

        /// <summary>
        /// Per-axis multiplier applied each throttle tick to the normalised deflection, so a full
        /// deflection of 1.0 sends 6.0 on position_x and 1.2 on position_z; the negative entries
        /// invert rotation_x and rotation_y and their _alt forms.
        /// </summary>
        protected static readonly double[] AxisSpeeds =
        {
            6.0,
            6.0,
            1.2,
            -6.0,
            -6.0,
            1.2,
            6.0,
            6.0,
            1.2,
            6.0,
            6.0,
            1.2,
            -6.0,
            -6.0,
            1.2,
            6.0,
            6.0,
            6.0,
            1.2,
            1.2,
            
        };
        /// <summary>
        /// Raw axis readings run from 0 to MAX_JOYSTICK_VALUE, and readings from
        /// MIDDLE_JOYSTICK_FROM to MIDDLE_JOYSTICK_TO inclusive count as centred; both bounds are
        /// 128, so only the reading 128 gives a zero delta.
        /// </summary>
        private const int MAX_JOYSTICK_VALUE = 255;
        private const int MIDDLE_JOYSTICK_FROM = 128;
        private const int MIDDLE_JOYSTICK_TO = 128;
        /// <summary>
        /// Interval of the throttle timer: the update thread sends at most one batch of deltas per
        /// 16 ms tick, about 62 per second.
        /// </summary>
        protected static readonly int MILLISECONDS_BETWEEN_UPDATES = 16;
        /// <summary>
        /// Shortcut prefix of this delegate and the text replaced by a target prefix when
        /// forwarding, as joystick_position_x becomes main_dsk1_position_x_delta_value.
        /// </summary>
        protected static readonly string Prefix = "joystick";
        private static readonly string JoystickShortcutSelect = "joystick_delegate";
        public static readonly string SHUTTLE_PREFIX = "shuttle";
        public static readonly string PTZ_PREFIX = "ptzs";
        private static readonly string SHUTTLE_SHORTCUT = "media_shuttle";
        /// <summary>
        /// Shuttle speed is deflection times 1000, cut down to a multiple of 50, so the shuttle
        /// shortcut receives whole numbers from -1000 to 1000.
        /// </summary>
        private static readonly int SHUTTLE_MULTIPLIER = 1000;
        private static readonly int SHUTTLE_TICK = 50;
        public static readonly string VIRTUAL_ZOOM_PREFIX = "virtual_zoom";
        public static readonly string VIRTUAL_ZOOM_SHORTCUT = "virtualinputs_zoom_speed_value";
        /// <summary>
        /// Virtual zoom and pan speeds are the deflection itself, cut down to a 0.1 step.
        /// </summary>
        private static readonly int VIRTUAL_ZOOM_MULTIPLIER = 1;
        private static readonly double VIRTUAL_ZOOM_TICK = 0.1;
        public static readonly string PANX_SHORTCUT = "virtualinputs_panx_speed_value";
        public static readonly string PANY_SHORTCUT = "virtualinputs_pany_speed_value";
        /// <summary>
        /// Cache filled on the first read of DisabledOptions and not refreshed afterwards.
        /// </summary>
        protected string[] _DisabledOptions;
        /// <summary>
        /// Joystick count used to size joystickPosition; GetNoJoysticks returns it by default and
        /// drives the loops that read the array.
        /// </summary>
        protected const int _NumJoystics = 1;

        /// <summary>
        /// Targets offered by this delegate, each a prefix that replaces joystick in forwarded
        /// names. The two virtualinputs_mode entries are resolved at send time to a concrete row
        /// (a/c or b/d) from a row toggle state.
        /// </summary>
        private static readonly string[] JoystickOptions =
        {
            VIRTUAL_ZOOM_PREFIX,
            "virtualinputs_a",
            "virtualinputs_b",
            "main_dsk1",
            "main_dsk2",
            PTZ_PREFIX,
            SHUTTLE_PREFIX,
            "virtualinputs_c",
            "virtualinputs_d",
            "virtualinputs_dsk1",
            "virtualinputs_dsk2",
            "main_dsk3",
            "main_dsk4",
            "virtualinputs_dsk3",
            "virtualinputs_dsk4",
            "virtualinputs_mode_a_c",
            "virtualinputs_mode_b_d"
            
        };
        /// <summary>
        /// Virtual zoom, shuttle and PTZ targets can't be part of a multiple selection.
        /// </summary>
        private static readonly string[] JoystickExcludeFromMultiSelect =
        {
            VIRTUAL_ZOOM_PREFIX,
            SHUTTLE_PREFIX,
            PTZ_PREFIX
        };

        /// <summary>
        /// The first 20 names match Axis index for index and are the source names rewritten for
        /// each target. The last five are reset shortcuts that DelegateShortcut handles by name
        /// suffix, not by index.
        /// </summary>
        private static readonly string[] JoystickShortcuts =
        {
            "joystick_position_x",
            "joystick_position_y",
            "joystick_position_z",
            "joystick_rotation_x",
            "joystick_rotation_y",
            "joystick_rotation_z",
            "joystick_crop_x",
            "joystick_crop_y",
            "joystick_crop_z",
            "joystick_position_x_alt",
            "joystick_position_y_alt",
            "joystick_position_z_alt",
            "joystick_rotation_x_alt",
            "joystick_rotation_y_alt",
            "joystick_rotation_z_alt",
            "joystick_crop_x_alt",
            "joystick_crop_y_alt",
            "joystick_crop_z_alt",
            "joystick_scale_x",
            "joystick_scale_y",
            "joystick_rotation_reset",
            "joystick_position_reset",
            "joystick_scale_reset",
            "joystick_crop_reset",
            "joystick_reset_vectors"
        };

        /// <summary>
        /// Name substitutions applied after the prefix swap; only the first matching row is used.
        /// The _alt crop rows come before the plain ones because crop_x is a substring of
        /// crop_x_alt. Applying a single row also keeps the rotation swap from being undone:
        /// main_dsk1_rotation_x_delta_value becomes main_dsk1_rotation_y_delta_value and stops
        /// there.
        /// </summary>
        protected static readonly string[][] ReplacementTable =
        {
            new string[] {"crop_x_alt", "right"},
            new string[] {"crop_y_alt", "down"},
            new string[] {"crop_z_alt", "all"},
            new string[] {"crop_x", "left"},
            new string[] {"crop_y", "up"},
            new string[] {"crop_z", "all"},
            new string[] {"rotation_x", "rotation_y"},
            new string[] {"rotation_y", "rotation_x"},
            new string[] {"position_z", "scale"}
        };

        /// <summary>
        /// Target names containing these tags get their value negated; after substitution crop_y is
        /// named up and crop_x_alt is named right, so those two axes are the inverted ones.
        /// </summary>
        protected static readonly string[] FlippedShortcutTags =
        {
            "up_delta",
            "right_delta"
        };


        /// <summary>
        /// Fires every 16 ms on a timer thread and only sets _ThrottleResetEvent, pacing the update
        /// thread.
        /// </summary>
        private System.Timers.Timer _ThrottleTimer = new System.Timers.Timer()
        {
            Interval = MILLISECONDS_BETWEEN_UPDATES
        };

        /// <summary>
        /// Set by the timer and waited on first by the update thread; being auto-reset, several
        /// ticks while the thread is busy collapse into one.
        /// </summary>
        private AutoResetEvent _ThrottleResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set when a delta is stored, and set again by the update thread while any axis stays
        /// deflected; when every axis is centred nothing sets it, and the thread blocks until the
        /// next joystick input.
        /// </summary>
        private AutoResetEvent _DeltaResetEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set on exit or Dispose so the update thread's WaitAny returns without sending anything.
        /// </summary>
        private AutoResetEvent _ShutdownEvent = new AutoResetEvent(false);
        /// <summary>
        /// Scratch buffer reused for each target prefix; only the update thread touches it.
        /// </summary>
        private StringBuilder _sbPrefix = new StringBuilder();
        public override bool DisableDelegateState=>true;
        /// <summary>
        /// Reads a pipe-separated list of allowed options from settings and disables every option
        /// the list doesn't name. For example, a setting of ptzs|shuttle disables the other 15
        /// options, while an empty or missing setting disables none. The result is cached, so later
        /// setting changes aren't seen.
        /// </summary>
        public override string[] DisabledOptions
        {
            get
            {
                if(_DisabledOptions != null)
                {
                    return _DisabledOptions;
                }

                List<string> disabledOptions = new List<string>();

                String excludeTags = Access.Setting("/joystick/joystick_delegate_options");
                if(!string.IsNullOrEmpty(excludeTags))
                {
                    foreach(var option in JoystickOptions)
                    {
                        if(!excludeTags.Split('|').Contains(option))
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
        /// Hook for derived classes: the number of joysticks that the input and update loops
        /// iterate over.
        /// </summary>
        protected virtual int GetNoJoysticks() { return _NumJoystics; }

        /// <summary>
        /// Normalised deflection in -1..1, indexed [joystick][axis]; written by DelegateShortcut
        /// and the reset paths, and read by the update thread on every pass.
        /// </summary>
        protected double[][] joystickPosition;
        protected Thread m_updateThread;
        /// <summary>
        /// Last shuttle speed sent, so ProcessShuttle triggers only when the speed changes.
        /// </summary>
        private double m_LastShuttleSpeedSent = 0.0;
        /// <summary>
        /// Last pan X, pan Y and zoom speeds sent, passed by ref to ProcessVirtualZoom for the same
        /// change check.
        /// </summary>
        protected double m_LastVirtualSpeedSentX = 0.0;
        protected double m_LastVirtualSpeedSentY = 0.0;
        protected double m_LastVirtualSpeedSentZ = 0.0;
        /// <summary>
        /// Ends the update thread's loop; set by OnTCHDExit and Dispose.
        /// </summary>
        protected bool m_IsExiting;
        /// <summary>
        /// Maps joystick axis suffixes to the PTZ value suffixes used when PTZ is the only selected
        /// target.
        /// </summary>
        private Dictionary<string, string> _ptz_suffix_mappings;


        /// <summary>
        /// Builds the shared state, then starts the update thread and timer and attaches the
        /// surface and modifier handlers. The position array exists before the thread starts
        /// because UpdateDeltas reads it on every pass.
        /// </summary>
        private void InitalizeJoystickDelegate()
        {
            joystickPosition = new double[_NumJoystics][];
            for(int jindex = 0; jindex < _NumJoystics; jindex++)
            {
                joystickPosition[jindex] = new double[AxisCount];
                for(int aindex = 0; aindex < AxisCount; aindex++)
                {
                    joystickPosition[jindex][aindex] = 0.0;
                }
            }

            _ptz_suffix_mappings = new Dictionary<string, string>{
                {"_position_x", "_x_value"},
                {"_position_y", "_y_value"},
                {"_position_z", "_z_value"},
                {"_position_z_alt", "_z_alt_value"}
            };

            // On save-for-exit, OnTCHDExit tells the update thread to stop.
            SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;

            // A background thread, so it won't keep the process alive; it loops over UpdateDeltas
            // until m_IsExiting is set.
            m_updateThread = new Thread(UpdateDeltasThreadProc);
            m_updateThread.Name = "UI.JoystickThread";
            m_updateThread.IsBackground = true;
            m_updateThread.Start();

            Shortcuts.GetShortcuts().AttachToShortcut("surface_disconnected", OnSurfaceDisconnected);

            // Maps each mode prefix plus underscore to the mode text to replace and its two row
            // alternatives; DelegateShortcut uses it to rewrite reset shortcuts for the row chosen
            // by the toggle state.
            _mapping_AC_BD = new Dictionary<string, KeyValuePair<string, Pair<string, string>>>
            {
                {
                    "virtualinputs_mode_a_c_", new KeyValuePair<string, Pair<string, string>>("mode_a_c_",new Pair<string, string>("a_","c_"))
                },
                {
                    "virtualinputs_mode_b_d_", new KeyValuePair<string, Pair<string, string>>("mode_b_d_",new Pair<string, string>("b_","d_"))
                }
            };

            // The timer starts after the thread, which first blocks on _ThrottleResetEvent until
            // the first tick.
            _ThrottleTimer.Elapsed += ProcessTimer;
            _ThrottleTimer.Start();

            // Any control-surface modifier change, and the joystick reset-vectors shortcut,
            // centres every axis through ResetVectors; after that no delta is sent until new
            // joystick input arrives.
            Shortcuts.GetShortcuts().AttachToShortcut("cs_macro_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_shift_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_ctrl_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_alt_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_ptz_sel_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_ptz_str_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_ptz_cal_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_ptz_auto_focus_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_ptz_auto_iris_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_mem_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_comp_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_frmbfr_sel_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_frmbfr_sel_anim_prst_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("cs_frmbfr_sel_data_prst_changed", OnCsModifierShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut("joystick_reset_vectors", OnCsModifierShortcut);

        }
        #endregion
        #region Constructors

        /// <summary>
        /// Lets a derived delegate use its own prefix and select shortcut; as in the default
        /// constructor, Init runs before the thread and timer are started.
        /// </summary>
        public JoystickDelegateII(string delegatePrefix, string delegateShortcut) : base(delegatePrefix, delegateShortcut)
        {
            Init();
            InitalizeJoystickDelegate();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="JoystickDelegateII" /> class.
        /// </summary>
        public JoystickDelegateII() : base(Prefix, JoystickShortcutSelect)
        {
            Init();
            InitalizeJoystickDelegate();
        }
        #endregion

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>The options.</value>
        public override string[] Options
        {
            get
            {
                return JoystickOptions;
            }
        }

        public override string[] ExcludeFromMultiSelect
        {
            get
            {
                return JoystickExcludeFromMultiSelect;
            }
        }

        /// <summary>
        /// Returns all 25 names, the 20 axis shortcuts and the five reset shortcuts.
        /// </summary>
        public override string[] ClientShortcuts
        {
            get
            {
                return JoystickShortcuts;
            }
        }

        #region IDisposable Members

        /**
         * Implement IDisposable.
         * Do not make this method virtual.
         * A derived class should not be able to override this method.
         */
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region Protected Methods.

        /**
         * Dispose(bool disposing) executes in two distinct scenarios.
         * If disposing equals true, the method has been called directly
         * or indirectly by a user's code. Managed and unmanaged resources
         * can be disposed.
         * If disposing equals false, the method has been called by the
         * runtime from inside the finalizer and you should not reference
         * other objects. Only unmanaged resources can be disposed.
         */

        /// <summary>
        /// Dispose (bool disposing).
        /// </summary>
        /// <param name="disposing">
        /// If disposing equals <b>true</b>, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed. If disposing equals <b>false</b>, the method has
        /// been called by the runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if(!this._Disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if(disposing)
                {
                    // Stop the timer and the update thread before releasing the handles they wait on.
                    SessionHandler.GetSessionHandler().SaveForExit -= OnTCHDExit;
                    // The timer is unhooked and stopped first, so no further ticks are handled
                    // once shutdown begins.
                    _ThrottleTimer.Elapsed -= ProcessTimer;
                    _ThrottleTimer.Stop();
                    _ThrottleTimer.Dispose();
                    m_IsExiting = true;
                    // Both events are set: _ShutdownEvent releases the WaitAny, and
                    // _ThrottleResetEvent releases the first wait, which the stopped timer will no
                    // longer set.
                    _ShutdownEvent.Set();
                    _ThrottleResetEvent.Set();
                    // Joining from the update thread itself would never return, so the join is
                    // skipped there; otherwise the handles below are disposed only after the
                    // thread has stopped waiting on them.
                    if(m_updateThread != null && m_updateThread != Thread.CurrentThread)
                    {
                        m_updateThread.Join();
                    }

                    // Dispose managed resources.
                    _ThrottleResetEvent.Dispose();
                    _DeltaResetEvent.Dispose();
                    _ShutdownEvent.Dispose();
                }
                // Note disposing has been done.
                _Disposed = true;
            }
        }

        /// <summary>
        /// Releases nothing, since Dispose(false) only sets _Disposed.
        /// </summary>
        ~JoystickDelegateII()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }


        #endregion
        // Methods

        /// <summary>
        /// Gets the shortCutname
        /// </summary>
        /// <param name="index">The index</param>
        /// <param name="JoystickIndex">The JoystickIndex</param>
        /// <param name="shuttleSelected">The shuttleSelected</param>
        /// <param name="virtualZoomSelected">The virtualZoomSelected</param>
        /// <returns>The <see cref="string" /></returns>
        protected virtual string GetShortCutName(int index, int JoystickIndex, bool shuttleSelected, bool virtualZoomSelected)
        {
            // The base mapping ignores the joystick index and both flags; DelegateShortcut
            // compares this result with the incoming name to find the axis index.
            return JoystickShortcuts[index];
        }

        /// <summary>
        /// Gets the Shuttle VirtualZoom state
        /// </summary>
        /// <param name="shuttleSelected">The shuttleSelected</param>
        /// <param name="virtualZoomSelected">The virtualZoomSelected</param>
        /// <param name="e">The e</param>
        protected virtual void Get_Shuttle_VirtualZoom_state(ref bool shuttleSelected, ref bool virtualZoomSelected, ShortcutEventArgs e)
        {
            // Sets a flag to true when the matching prefix is among the selected options and never
            // clears it, so callers start both at false; the event argument isn't used here, which
            // is why ResetVectors can pass null.
            foreach(DelegateOption option in base.SelectedOptions)
            {
                if(option.Prefix == SHUTTLE_PREFIX)
                {
                    shuttleSelected = true;
                }

                if(option.Prefix == VIRTUAL_ZOOM_PREFIX)
                {
                    virtualZoomSelected = true;
                }
            }
        }

        /// <summary>
        /// Processes Shuttle VirtualZoom shortcuts
        /// </summary>
        /// <param name="found_mode">The found_mode</param>
        /// <param name="ji">The ji</param>
        /// <param name="e">The e</param>
        /// <param name="shuttleSelected">The shuttleSelected</param>
        /// <param name="virtualZoomSelected">The virtualZoomSelected</param>
        protected virtual void Process_Shuttle_VirtualZoom_Shortcut(int found_mode, int ji, ShortcutEventArgs e, bool shuttleSelected, bool virtualZoomSelected)
        {
            // found_mode is the axis index matched in DelegateShortcut, or -1 when the shortcut
            // named no axis.
            if(found_mode > -1)
            {
                // Zeros every axis outside found_mode's group of three, whether or not shuttle or
                // zoom is selected. For found_mode 4 (rotation_y), indices 3 to 5 keep their
                // values and the other 17 become 0, so the update thread stops sending them.
                for(int i = 0; i < Axis.Count(); i++)
                {
                    if(i / 3 != found_mode / 3)
                    {
                        joystickPosition[ji][i] = 0.0;
                    }
                }

                // The name suffix picks the speed shortcut: _x drives shuttle and pan X, _y drives
                // pan Y and _z drives zoom. _alt axes end in _alt and match none of these, while
                // scale_x and scale_y end in _x and _y and do match.
                if(e.ShortcutName.EndsWith("_x"))
                {
                    if(shuttleSelected)
                    {
                        ProcessShuttle(joystickPosition[ji][found_mode]);
                    }

                    if(virtualZoomSelected)
                    {
                        ProcessVirtualZoom(PANX_SHORTCUT, joystickPosition[ji][found_mode], ref m_LastVirtualSpeedSentX);
                    }
                }

                if(e.ShortcutName.EndsWith("_y"))
                {
                    if(virtualZoomSelected)
                    {
                        ProcessVirtualZoom(PANY_SHORTCUT, joystickPosition[ji][found_mode], ref m_LastVirtualSpeedSentY);
                    }
                }

                if(e.ShortcutName.EndsWith("_z"))
                {
                    if(virtualZoomSelected)
                    {
                        ProcessVirtualZoom(VIRTUAL_ZOOM_SHORTCUT, joystickPosition[ji][found_mode], ref m_LastVirtualSpeedSentZ);
                    }
                }
            }
        }


        /// <summary>
        /// Resets joystick vectors
        /// </summary>
        /// <param name="ShortcutName"></param>
        protected virtual void ResetVectors(string ShortcutName)
        {
            // Centres only joystick 0's axes, and the name argument isn't used. _DeltaResetEvent
            // isn't set here: a thread already waiting for it sends nothing more, and a thread
            // whose event was already set finds all zeros and sends nothing.
            for(int i = 0; i < joystickPosition[0].Count(); i++)
            {
                joystickPosition[0][i] = 0.0;
            }

            bool shuttleSelected = false;
            bool virtualZoomSelected = false;
            // Zero speed then goes to the shuttle and to pan and zoom when those targets are
            // selected; each send is dropped when zero was already the last value sent.
            Get_Shuttle_VirtualZoom_state(ref shuttleSelected, ref virtualZoomSelected, null);

            if(shuttleSelected)
            {
                ProcessShuttle(0.0);
            }

            if(virtualZoomSelected)
            {
                ProcessVirtualZoom(PANX_SHORTCUT, 0.0, ref m_LastVirtualSpeedSentX);
                ProcessVirtualZoom(PANY_SHORTCUT, 0.0, ref m_LastVirtualSpeedSentY);
                ProcessVirtualZoom(VIRTUAL_ZOOM_SHORTCUT, 0.0, ref m_LastVirtualSpeedSentZ);
            }
        }

        /// <summary>
        /// Handler for the modifier shortcuts attached at start-up; every one of them centres all
        /// axes.
        /// </summary>
        protected void OnCsModifierShortcut(object sender, ShortcutEventArgs e)
        {
            ResetVectors(e.ShortcutName);
        }

        /// <summary>
        /// Delegates the shortcut
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        protected override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            // Marks the shortcut as handled by this delegate before any branch returns.
            e.Delegated = true;

            #region Reset
            // Names ending in reset (position, rotation, scale and crop) are re-sent once per
            // selected target; joystick_reset_vectors ends in vectors and goes to the next branch.
            // This branch returns even when the delegate prefix doesn't match.
            if(e.ShortcutName.EndsWith("reset"))
            {
                if(e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
                {
                    KeyValuePair<string, Pair<string, string>> ac_bd_mapping = default(KeyValuePair<string, Pair<string, string>>);
                    foreach(DelegateOption delOpt in base.SelectedOptions)
                    {
                        string _prefix = delOpt.Prefix;
                        // Swaps the delegate prefix for the target's, so joystick_position_reset
                        // becomes virtualinputs_mode_a_c_position_reset for the a/c mode target.
                        string shortcut = e.ShortcutName.ReplaceFirst(m_delegatePrefix, _prefix);

                        // && binds before ||, so each pair is tested as a unit. TryGetValue on a
                        // key taken from the dictionary itself always succeeds; its job is to load
                        // ac_bd_mapping for whichever mode matched.
                        if(shortcut.Contains(_mapping_AC_BD.First().Key) &&
                            _mapping_AC_BD.TryGetValue(_mapping_AC_BD.First().Key, out ac_bd_mapping)
                            ||
                            shortcut.Contains(_mapping_AC_BD.Last().Key) &&
                            _mapping_AC_BD.TryGetValue(_mapping_AC_BD.Last().Key, out ac_bd_mapping))
                        {
                            // With toggle state 1 the mode part becomes the first row, and with 2
                            // the second, so virtualinputs_mode_a_c_position_reset becomes
                            // virtualinputs_a_position_reset or virtualinputs_c_position_reset.
                            // Any other int removes the mode part, and a non-int state leaves the
                            // name unchanged.
                            if(Delegate.ms_shortcuts.GetState(_virtualinputs_select_rowtoggle_acbd_delegate_flags) is int value)
                            {
                                shortcut = shortcut.Replace(ac_bd_mapping.Key, value switch
                                {
                                    0x01 => ac_bd_mapping.Value.First,
                                    0x02 => ac_bd_mapping.Value.Second,
                                    _ => string.Empty,
                                });
                            }
                        }

                        // The clone keeps the original value under the rewritten name.
                        var args = e.Clone();
                        args.ShortcutName = shortcut;
                        args.CreatedByDelegate = false;

                        // Virtual zoom has no reset; a shuttle reset scrubs media back to the
                        // beginning instead of forwarding the rewritten name.
                        if(!shortcut.StartsWithPrefix(VIRTUAL_ZOOM_PREFIX))
                        {
                            if(shortcut.StartsWithPrefix(SHUTTLE_PREFIX))
                            {
                                ms_shortcuts.TriggerShortcut("media_scrub_to_time_from_beginning", new ShortcutEventArgs("media_scrub_to_time_from_beginning", null));
                            }
                            else
                            {
                                ms_shortcuts.TriggerShortcut(shortcut, args);
                            }
                        }
                    }
                }
                return;
            }
            #endregion

            #region reset_vectors
            // Centres every axis and flips the joystickraw_button state; a missing state counts as
            // false, so the first press sets it to true.
            if(e.ShortcutName.EndsWith("_reset_vectors"))
            {
                ResetVectors(e.ShortcutName);

                bool? joystickraw = Delegate.ms_shortcuts.GetState("joystickraw_button") as bool?;
                bool new_joystickraw = !joystickraw.HasValue || !joystickraw.Value; //toggle bool
                Delegate.ms_shortcuts.SetState("joystickraw_button", new_joystickraw);

                return;
            }
            #endregion

            #region PTZ Single Camera
            // When PTZ is the only selected target, position axes go straight to the PTZ value
            // shortcuts without throttling. For example, joystick_position_z_alt becomes
            // ptzs_position_z_alt and then ptzs_z_alt_value. _position_z can't match that name
            // because it ends in _alt, so exactly one suffix is swapped.
            if(_ptz_suffix_mappings.Any(kv => e.ShortcutName.EndsWith(kv.Key)) &&
                SelectedPrefixes.Count() == 1 && SelectedPrefixes.First().Equals(PTZ_PREFIX))
            {
                ShortcutEventArgs ptz_args = new ShortcutEventArgs();
                ptz_args.ShortcutName = e.ShortcutName.Replace(Prefix, PTZ_PREFIX);
                foreach(var ptz in _ptz_suffix_mappings)
                {
                    if(ptz_args.ShortcutName.EndsWith(ptz.Key))
                    {
                        ptz_args.ShortcutName = ptz_args.ShortcutName.Replace(ptz.Key, ptz.Value);
                        break;
                    }
                }
                // The incoming value is forwarded as a double, without the -1..1 normalisation
                // used on the axis path below.
                ptz_args.Value = Convert.ToDouble(e.Value);
                ms_shortcuts.TriggerShortcut(ptz_args.ShortcutName, ptz_args);
                return;
            }
            #endregion

            // Only int or double values go on to the axis path; anything else stops here.
            var value_type = e.Value.GetType();
            if(value_type != typeof(double) && value_type != typeof(int))
            {
                return;
            }

            // A double is rounded to the nearest int here, so 127.6 counts as 128, the centre.
            int mask_value = Convert.ToInt32(e.Value);

            bool shuttleSelected = false;
            bool virtualZoomSelected = false;
            // Both flags start false because Get_Shuttle_VirtualZoom_state only ever sets them.
            Get_Shuttle_VirtualZoom_state(ref shuttleSelected, ref virtualZoomSelected, e);
            for(int ji = 0; ji < GetNoJoysticks(); ji++)
            {
                int found_mode = -1;
                // The axis index is found by comparing each expected shortcut name with the
                // incoming one; only the 20 axis names can match, so reset names never enter the
                // body.
                for(int i = 0; i < Axis.Count(); i++)
                {
                    if(GetShortCutName(i, ji, shuttleSelected, virtualZoomSelected) == e.ShortcutName)
                    {
                        double? delta = null;

                        // Maps the reading to -1..1: 0 gives -1.0, 64 gives -0.5, 128 gives 0 and
                        // 255 gives (255 - 128) / 127 = 1.0. Readings below 0 or above 255 leave
                        // delta null, so the stored position is kept, but found_mode is still set.
                        if(mask_value >= MIDDLE_JOYSTICK_FROM && mask_value <= MIDDLE_JOYSTICK_TO)
                            delta = 0;
                        else if(mask_value >= 0 && mask_value < MIDDLE_JOYSTICK_FROM)
                            delta = -(MIDDLE_JOYSTICK_FROM - mask_value) / (double)MIDDLE_JOYSTICK_FROM;
                        else if(mask_value > MIDDLE_JOYSTICK_TO && mask_value <= MAX_JOYSTICK_VALUE)
                            delta = (mask_value - MIDDLE_JOYSTICK_TO) / (double)(MAX_JOYSTICK_VALUE - MIDDLE_JOYSTICK_TO);

                        if(delta.HasValue)
                        {
                            joystickPosition[ji][i] = delta.Value;
                            // Wakes the update thread so it sends on its next throttle tick.
                            _DeltaResetEvent.Set();

                            if(ji == 0)
                            {
                                // i % 3 picks x, y or z: axis 4 (rotation_y) writes joystickraw_y
                                // and axis 18 (scale_x) writes joystickraw_x.
                                var axis = (char)('x' + (i % 3));
                                ms_shortcuts.SetState($"joystickraw_{axis}", delta.Value);
                            }
                        }
                        found_mode = i;
                    }
                }
                // Runs for every joystick even when no axis matched; the callee does nothing for
                // -1.
                Process_Shuttle_VirtualZoom_Shortcut(found_mode, ji, e, shuttleSelected, virtualZoomSelected);
            }
        }

        /// <summary>
        /// Hook giving the targets of one joystick; the base returns the current selection for
        /// every joystick.
        /// </summary>
        protected virtual IEnumerable<string> GetPrefixList(int JoystickIndex) { return SelectedPrefixes; }

        protected override void SelectDefaultOption()
        {
            // The setting must equal an option prefix exactly, such as shuttle or ptzs, for that
            // option to be selected.
            var defaultOptionStr = Access.Setting("/joystick/joystick_delegate_default");
            if(!string.IsNullOrEmpty(defaultOptionStr))
            {
                var defaultOption = m_optionList.FirstOrDefault(opt => string.Equals(defaultOptionStr, opt.Prefix));
                if(defaultOption != null)
                {
                    SelectDelegate(defaultOption.Prefix);
                    return;
                }
            }

            // default to the base if no delegate default is found or the setting is invalid
            base.SelectDefaultOption();
        }

        /// <summary>
        /// Update deltas thread thread proc
        /// </summary>
        private void UpdateDeltasThreadProc()
        {
            // Each pass runs one UpdateDeltas through ExceptionLogger, and m_IsExiting is checked
            // between passes.
            while(!m_IsExiting)
            {
                ExceptionLogger.PerformActionAndLogExceptions(UpdateDeltas);                    
            }
        }
        #region Throttle
        /// <summary>
        /// Sends the current joystick deltas to the selected prefixes
        /// </summary>
        private void UpdateDeltas()
        {
            // The first wait paces sending to the timer and the second waits for new input or
            // shutdown, so at most one batch goes out per tick and none while every axis is
            // centred.
            _ThrottleResetEvent.WaitOne();

            WaitHandle[] handleSet = new WaitHandle[]{
                _DeltaResetEvent,
                    _ShutdownEvent
            };


            var waitIndex = WaitHandle.WaitAny(handleSet);

            // Index 1 is _ShutdownEvent; returning here means nothing is sent during exit.
            if(waitIndex == 1)
            {
                return;
            }
            for(int ji = 0; ji < GetNoJoysticks(); ji++)
            {
                // Begin and finish changes bracket each joystick's batch and are sent only when
                // some axis is deflected.
                bool shouldEndChange = false;
                for(int i = 0; i < Axis.Count(); i++)
                {
                    if(joystickPosition[ji][i] != 0)
                    {
                        if(!shouldEndChange)
                        {
                            ms_shortcuts.TriggerShortcut(SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(), true);
                            // Re-arming the delta event keeps the thread sending on each tick
                            // while the stick is held; once every axis reads 0 nothing re-arms it
                            // and the thread sleeps.
                            _DeltaResetEvent.Set();
                            shouldEndChange = true;
                        }

                        string shortCut = JoystickShortcuts[i];
                        var axisSpeed = AxisSpeeds[i];

                        // Shuttle and virtual zoom are driven from DelegateShortcut, not from
                        // here, so they are skipped.
                        foreach(var _Prefix in GetPrefixList(ji))
                        {
                            if(_Prefix != SHUTTLE_PREFIX && _Prefix != VIRTUAL_ZOOM_PREFIX)
                            {
                                _sbPrefix.Clear();
                                _sbPrefix.Append(ProcessVIModeACorBD(_Prefix));
                                // For example, prefix main_dsk1 and axis 6 give
                                // main_dsk1_crop_x_delta_value, which the table then turns into
                                // main_dsk1_left_delta_value.
                                var shortCutName = shortCut.ReplaceFirst(Prefix, _sbPrefix.ToString()) + "_delta_value";

                                foreach(string[] replace in ReplacementTable)
                                {
                                    if(shortCutName.Contains(replace[0]))
                                    {
                                        shortCutName = shortCutName.Replace(replace[0], replace[1]);
                                        break;
                                    }
                                }

                                // The value is deflection times axis speed, so 0.5 on position_x
                                // sends 3.0.
                                var shortcutArgs = new ShortcutEventArgs()
                                {
                                    SenderName = "Surface",
                                    ShortcutName = shortCutName,
                                    CreatedByDelegate = false,
                                    Value = joystickPosition[ji][i] * axisSpeed
                                };

                                // For crop_y, now named up, a deflection of 0.5 at speed 6.0 sends
                                // -3.0 instead of 3.0.
                                foreach(var flippedShortcutTag in FlippedShortcutTags)
                                {
                                    if(shortCutName.Contains(flippedShortcutTag))
                                    {
                                        shortcutArgs.Value = -1 * joystickPosition[ji][i] * axisSpeed;
                                        break;
                                    }
                                }

                                // Targets with no handler for the built name are skipped, so axes
                                // a target doesn't support are ignored.
                                if(ms_shortcuts.FindShortcutHandlerPair(shortCutName, true) != null)
                                {
                                    ms_shortcuts.TriggerShortcut(shortCutName, shortcutArgs, true);
                                }
                            }
                        }
                    }
                }
                if(shouldEndChange)
                {
                    ms_shortcuts.TriggerShortcut(SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(), true);
                }
            }
        }

        /// <summary>
        /// Resolves a row-mode target to a concrete one from the shared toggle state: 1 gives the a
        /// or b row and 2 gives the c or d row. Any other value, a null state or a non-mode prefix
        /// returns the prefix unchanged.
        /// </summary>
        private string ProcessVIModeACorBD(string _Prefix)
        {
            if(_Prefix.Equals(_virtualinputs_mode_a_c))
            {
                int? value = (int?)Delegate.ms_shortcuts.GetState(_virtualinputs_select_rowtoggle_acbd_delegate_flags);
                if(value.HasValue)
                {
                    if(value == 0x01)
                    {
                        _Prefix = _virtualinputs_a;
                    }
                    else if(value == 0x02)
                    {
                        _Prefix = _virtualinputs_c;
                    }
                }
            }
            else
                if(_Prefix.Equals(_virtualinputs_mode_b_d))
            {
                int? value = (int?)Delegate.ms_shortcuts.GetState(_virtualinputs_select_rowtoggle_acbd_delegate_flags);
                if(value.HasValue)
                {
                    if(value == 0x01)
                    {
                        _Prefix = _virtualinputs_b;
                    }
                    else if(value == 0x02)
                    {
                        _Prefix = _virtualinputs_d;
                    }
                }
            }
            return _Prefix;
        }

        /// <summary>
        /// Process Shuttle
        /// </summary>
        /// <param name="amount">The amount</param>
        private void ProcessShuttle(double amount)
        {
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.ShortcutName = SHUTTLE_SHORTCUT;

            // For example, 0.437 gives 437, and because C# % keeps the sign of the dividend, 437 %
            // 50 = 37 leaves 400 while -437 leaves -400; both are cut toward zero.
            var new_speed = amount * SHUTTLE_MULTIPLIER;

            new_speed -= (new_speed % SHUTTLE_TICK);

            // Only changes are sent, so a steady stick doesn't repeat the same speed; the value
            // compared and stored is the double before its conversion to int.
            if(new_speed != m_LastShuttleSpeedSent)
            {
                args.Value = (int)Math.Round(new_speed);
                args.CreatedByDelegate = false;
                m_LastShuttleSpeedSent = new_speed;

                ms_shortcuts.TriggerShortcut(SHUTTLE_SHORTCUT, args, true);
            }
        }

        protected void ProcessVirtualZoom(string virtualZoomShortcut, double amount, ref double lastSpeedSent)
        {
            ShortcutEventArgs args = new ShortcutEventArgs();
            args.ShortcutName = virtualZoomShortcut;

            var new_speed = amount * VIRTUAL_ZOOM_MULTIPLIER;

            // The same cut toward zero with a 0.1 step in doubles, so 0.35 gives about 0.3. The
            // exact != check then suppresses repeats, and lastSpeedSent is passed by ref so pan X,
            // pan Y and zoom each keep their own last value.
            new_speed -= (new_speed % VIRTUAL_ZOOM_TICK);

            if(new_speed != lastSpeedSent)
            {
                args.Value = new_speed;
                args.CreatedByDelegate = false;
                lastSpeedSent = new_speed;

                ms_shortcuts.TriggerShortcut(virtualZoomShortcut, args, true);
            }
        }

        /// <summary>
        /// The process timer
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        private void ProcessTimer(object sender, ElapsedEventArgs e)
        {
            // Only signals; the sending happens on the update thread.
            _ThrottleResetEvent.Set();
        }
        #endregion Throttle

        private void OnSurfaceDisconnected(object sender, ShortcutEventArgs e)
        {
            // Only a disconnect reported with one of these two surface names centres the axes and
            // clears the raw button state.
            if(e.Value as string == "LC-24" || e.Value as string == "CS-450")
            {
                ResetVectors(null);
                Delegate.ms_shortcuts.SetState("joystickraw_button", false);
            }
        }

        private void OnTCHDExit(object sender, EventArgs args)
        {
            // Ends the loop: the thread returns at once from WaitAny if waiting there, or after
            // the next timer tick if waiting on _ThrottleResetEvent, since the timer keeps
            // running.
            m_IsExiting = true;
            _ShutdownEvent.Set();
        }

        #region fields

        private bool _Disposed = false;
        /// <summary>
        /// Key is a mode prefix with a trailing underscore; the value is the mode text to replace,
        /// paired with its replacements for toggle states 1 and 2.
        /// </summary>
        private Dictionary<string, KeyValuePair<string, Pair<string, string>>> _mapping_AC_BD;
        private const string _virtualinputs_mode_a_c = "virtualinputs_mode_a_c";
        private const string _virtualinputs_mode_b_d = "virtualinputs_mode_b_d";
        /// <summary>
        /// Name of the shared state holding the row toggle, where 1 selects the a or b row and 2
        /// the c or d row.
        /// </summary>
        private const string _virtualinputs_select_rowtoggle_acbd_delegate_flags = "virtualinputs_select_rowtoggle_acbd_delegate_flags";
        private const string _virtualinputs_a = "virtualinputs_a";
        private const string _virtualinputs_c = "virtualinputs_c";
        private const string _virtualinputs_b = "virtualinputs_b";
        private const string _virtualinputs_d = "virtualinputs_d";
        #endregion
    }
}
