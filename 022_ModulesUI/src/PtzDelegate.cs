/*
 * Maps joystick and modifier-key shortcuts onto per-camera PTZ shortcuts for the selected options,
 * and drives focus by small repeated steps. DelegateShortcut is the entry point. It diverts the z
 * axis into a shared focus delta when focus or joystick-button mode applies, and tracks shift,
 * ctrl and joystick-button state. It toggles auto focus or iris for inputs named by a bit mask,
 * and otherwise turns x, y and z values into pan, tilt, zoom, focus or iris shortcuts for each
 * selected option. A timer sets an event every 150 ms, and a background thread, running until the
 * session exit event, sends the current focus delta once per tick. Selection changes on the mode
 * delegate set FocusMode and IrisMode and schedule delayed iris-blink state updates.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Components.UI.Shortcuts;
using Components.UI.Services.Services;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Config;
using FrameWork.Versions.CLR;
using Delegate = Components.UI.Shortcuts.Delegate;

namespace Modules.UI
{
    public sealed class PtzDelegate : Delegate, IDisposable
    {
        /// <summary>
        /// Appended after prefix and index to form the second base-constructor name, e.g. "ptz1"
        /// gives "ptz1_delegate"; a null index concatenates as empty, so "ptzs" gives
        /// "ptzs_delegate".
        /// </summary>
        private const string PTZsShortcutSelect = "_delegate";

        /// <summary>
        /// Leading part of every per-camera shortcut name this instance builds; combined with
        /// _pTzIndex as Prefix + index, so "ptz" and 2 give "ptz2_x_value".
        /// </summary>
        private readonly string Prefix;
        /// <summary>
        /// Period of the throttle timer, so focus steps go out at most about 6.7 times per second.
        /// </summary>
        private const int MillisecondsBetweenUpdates = 150;
        /// <summary>
        /// Scales the focus delta (range -1..1) into the value sent per tick; a full deflection of
        /// 1 sends 0.03 per step.
        /// </summary>
        private const double DeltaFactor = 0.03;

        private bool _Disposed = false;

        /// <summary>
        /// Written by the shortcut handler and read by the background thread, so every access goes
        /// through Interlocked; zero means no focus motion is pending.
        /// </summary>
        private double _focusDelta = 0D;
        private System.Timers.Timer _ThrottleTimer;
        /// <summary>
        /// Set by the timer on each tick and consumed by UpdateDeltas, which pairs each tick with
        /// at most one focus step.
        /// </summary>
        private AutoResetEvent _ThrottleResetEvent;

        /// <summary>
        /// Null for the shared "ptzs" instance; several handlers (shift, ctrl, the unindexed
        /// joystick reset) act only when it is null.
        /// </summary>
        private int? _pTzIndex = null;
        /// <summary>
        /// Last axis value sent per shortcut name, so repeated identical joystick readings are not
        /// forwarded again.
        /// </summary>
        private Dictionary<string, double> _CachedPtzAxisValues = null;

        private bool IsExiting { get; set; }
        private bool Shift { get; set; }
        private bool Ctrl { get; set; }
        private bool Joystickbutton { get; set; }
        private bool FocusMode { get; set; }
        private bool IrisMode { get; set; }

        private ControlSurface _cS = new ControlSurface();

        /// <summary>
        /// Calls ProcessIrisModeChange with forced set, which rewrites the iris-blink state even
        /// when it already matches; it acts only for the "shift" key while _cS.Shift is false.
        /// </summary>
        private void _cS_ModifierKeyChanged(Object sender, ModifierKeyChangedEventArgs e)
        {
            if (e.ModifierKey.Equals("shift") && !_cS.Shift)
            {
                ProcessIrisModeChange(_gjmd, true);
            }
        }
        private GeminiJoystickModeDelegate _gjmd;

        /// <summary>
        /// The PTZ delegate "ptzs" (no index, no mode delegate) or "ptz1"/"ptz2", tied to the mode
        /// delegate of the Gemini joystick of the same number. Focus steps are sent from a
        /// background thread every MillisecondsBetweenUpdates until the module exits.
        /// </summary>
        public PtzDelegate(string prefix, int? index, GeminiJoystickModeDelegate modeDelegate)
            : base(prefix + index, prefix + index + PTZsShortcutSelect)
        {
            // With no mode delegate (the "ptzs" case) neither the selection handler nor the
            // modifier handler is attached, so FocusMode and IrisMode stay false unless set
            // elsewhere.
            Prefix = prefix;
            _pTzIndex = index;
            _gjmd = modeDelegate;
            _CachedPtzAxisValues = new Dictionary<string, double>();
            if (_gjmd != null)
            {
                _gjmd.SelectionChanged += gjmd_SelectionChanged;
                _cS.ModifierKeyChanged += _cS_ModifierKeyChanged;
            }
            // OnTCHDExit sets IsExiting, which is the only exit condition of the background
            // focus-step loop.
            SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;

            // The event starts unsignalled, so the first focus step waits for the first timer
            // tick.
            _ThrottleResetEvent = new AutoResetEvent(false);
            _ThrottleTimer = new System.Timers.Timer(MillisecondsBetweenUpdates);
            _ThrottleTimer.Elapsed += ProcessTimer;
            _ThrottleTimer.Start();
            // The thread is a background thread, so it does not keep the process alive; it blocks
            // on the reset event between ticks.
            new Thread(UpdateDeltasThreadProc) { Name = "UI.PtzDelegateThread", IsBackground = true }.Start();

            Init();
        }
        private void gjmd_SelectionChanged(object sender, DelegateSelectionChangedArgs e)
        {
            var deleg = sender as Delegate;
            // The match is case-insensitive; if the sender is not a Delegate both modes become
            // false.
            FocusMode = sender is Delegate && deleg.SelectedOptions.Any(x => String.Compare(x.Prefix, "focus", true) == 0);
            var deleg1 = sender as Delegate;
            IrisMode = sender is Delegate && deleg1.SelectedOptions.Any(x => String.Compare(x.Prefix, GeminiJoystickDelegate.IRIS_PREFIX, true) == 0);
            // Runs after both flags are updated, because ProcessIrisModeChange branches on
            // IrisMode.
            ProcessIrisModeChange(sender);
        }

        /// <summary>
        /// Only for instance 1 or 2 and only while GeminiConnected: bitVal is 2 raised to the
        /// position of the iris prefix in the sender's Options, so position 3 gives 8. The mode
        /// flags state equal to bitVal means exactly that option is selected. Entering iris mode
        /// with that match schedules the blink state true; leaving, or a mismatch, schedules it
        /// false. Each write is skipped when the state already has the target value, unless forced.
        /// </summary>
        private void ProcessIrisModeChange(Object sender, Boolean forced = false)
        {
            if (ProductSurfaceDelegate.GeminiConnected)
            {
                double bitExponent = 2;
                int bitVal = (int)Math.Pow(bitExponent,
                    ((sender as Delegate)?.Options.ToList().IndexOf(GeminiJoystickDelegate.IRIS_PREFIX)).Value);
                if (bitVal != -1)
                {
                    // The blink state is written 1555 ms later on a task continuation, not on the
                    // calling thread.
                    int durationMs = 1555;
                    long currentVal;
                    // Instance 1 drives "strip1_iris_blink" and instance 2 drives
                    // "strip3_iris_blink"; a null state counts as needing an update in both
                    // directions.
                    if (IrisMode)
                    {
                        // set the auto-Iris LED blink if $"strip{_pTzIndex}_iris_blink" is false AND the currently selected strip is the one
                        // that gets set to active when GJB IRIS is pressed.
                        if
                        (
                            _pTzIndex==1 && Shortcuts.GetShortcuts().GetState("geminijoystickmode1_delegate_flags") is long gjm1 && gjm1==bitVal
                            && (Shortcuts.GetShortcuts().GetState("strip1_iris_blink") == null || forced 
                            || Shortcuts.GetShortcuts().GetState("strip1_iris_blink") is false)
                        )
                        {
                            Task.Delay(durationMs).ContinueWith( _ => Shortcuts.GetShortcuts().SetState($"strip1_iris_blink", true));
                        }
                        else if
                        (
                            _pTzIndex==2 && Shortcuts.GetShortcuts().GetState("geminijoystickmode2_delegate_flags") is long gjm2 && gjm2==bitVal
                            && (Shortcuts.GetShortcuts().GetState("strip3_iris_blink")==null 
                            || forced || Shortcuts.GetShortcuts().GetState($"strip3_iris_blink") is false)
                        )
                        {
                            Task.Delay(durationMs).ContinueWith( _ => Shortcuts.GetShortcuts().SetState($"strip3_iris_blink", true));
                        }
                    }
                    // clear the auto-Iris LED blink if $"strip{_pTzIndex}_iris_blink" is true AND the currently selected strip is the one
                    // that gets cleared when GJB IRIS is released.
                    else
                    {
                        if
                        (
                            _pTzIndex==1
                            && Shortcuts.GetShortcuts().GetState("geminijoystickmode1_delegate_flags") is long gjm1
                            && gjm1!=bitVal && (Shortcuts.GetShortcuts().GetState("strip1_iris_blink") == null 
                            || forced || Shortcuts.GetShortcuts().GetState($"strip1_iris_blink") is true)
                        )
                        {
                            Task.Delay(durationMs).ContinueWith( _ => Shortcuts.GetShortcuts().SetState($"strip1_iris_blink", false));
                        }
                        else if
                        (
                            _pTzIndex==2 && Shortcuts.GetShortcuts().GetState("geminijoystickmode2_delegate_flags") is long gjm2 && gjm2!=bitVal
                            && (Shortcuts.GetShortcuts().GetState("strip3_iris_blink")==null || forced
                            || Shortcuts.GetShortcuts().GetState($"strip3_iris_blink") is true)
                        )
                        {
                            Task.Delay(durationMs).ContinueWith( _ => Shortcuts.GetShortcuts().SetState("strip3_iris_blink", false));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting false also clears JoystickButtonIsDown, which publishes the button state and
        /// reruns ModifierKeysChanged; setting the same value does nothing.
        /// </summary>
        private bool ShiftIsDown
        {
            get
            {
                return Shift;
            }
            set
            {
                if (Shift == value) return;

                Shift = value;

                if (value == false)
                {
                    JoystickButtonIsDown = false;
                }
            }
        }

        /// <summary>
        /// Same rule as ShiftIsDown: releasing ctrl also releases the tracked joystick button.
        /// </summary>
        private bool CtrlIsDown
        {
            get
            {
                return Ctrl;
            }
            set
            {
                if (Ctrl == value) return;

                Ctrl = value;

                if (value == false)
                {
                    JoystickButtonIsDown = false;
                }
            }
        }

        /// <summary>
        /// Each real change is published to "hlc_joystick_button_down" and then rechecked by
        /// ModifierKeysChanged, which may send an auto focus or auto iris shortcut.
        /// </summary>
        private bool JoystickButtonIsDown
        {
            get
            {
                return Joystickbutton;
            }
            set
            {
                if (Joystickbutton == value) return;

                Joystickbutton = value;

                Shortcuts.GetShortcuts().SetState("hlc_joystick_button_down", value);

                ModifierKeysChanged();
            }
        }

        #region Overridden Properties

        #region Shortcuts Provided by this Delegate

        /// <summary>
        /// Sixty-six input options plus buffer, ddr and gfx entries; a new array is built on every
        /// read.
        /// </summary>
        public override string[] Options
        {
            get
            {
                return new string[]
                {
                    "ptz_input1",
                    "ptz_input2",
                    "ptz_input3",
                    "ptz_input4",
                    "ptz_input5",
                    "ptz_input6",
                    "ptz_input7",
                    "ptz_input8",
                    "ptz_input9",
                    "ptz_input10",
                    "ptz_input11",
                    "ptz_input12",
                    "ptz_input13",
                    "ptz_input14",
                    "ptz_input15",
                    "ptz_input16",
                    "ptz_input17",
                    "ptz_input18",
                    "ptz_input19",
                    "ptz_input20",
                    "ptz_input21",
                    "ptz_input22",
                    "ptz_input23",
                    "ptz_input24",
                    "ptz_input25",
                    "ptz_input26",
                    "ptz_input27",
                    "ptz_input28",
                    "ptz_input29",
                    "ptz_input30",
                    "ptz_input31",
                    "ptz_input32",
                    "ptz_input33",
                    "ptz_input34",
                    "ptz_input35",
                    "ptz_input36",
                    "ptz_input37",
                    "ptz_input38",
                    "ptz_input39",
                    "ptz_input40",
                    "ptz_input41",
                    "ptz_input42",
                    "ptz_input43",
                    "ptz_input44",
                    "ptz_input45",
                    "ptz_input46",
                    "ptz_input47",
                    "ptz_input48",
                    "ptz_input49",
                    "ptz_input50",
                    "ptz_input51",
                    "ptz_input52",
                    "ptz_input53",
                    "ptz_input54",
                    "ptz_input55",
                    "ptz_input56",
                    "ptz_input57",
                    "ptz_input58",
                    "ptz_input59",
                    "ptz_input60",
                    "ptz_input61",
                    "ptz_input62",
                    "ptz_input63",
                    "ptz_input64",
                    "ptz_input65",
                    "ptz_input66",
                    "ptz_bfr1",
                    "ptz_bfr2",
                    "ptz_bfr3",
                    "ptz_bfr4",
                    "ptz_bfr5",
                    "ptz_bfr6",
                    "ptz_bfr7",
                    "ptz_bfr8",
                    "ptz_bfr9",
                    "ptz_bfr10",
                    "ptz_bfr11",
                    "ptz_bfr12",
                    "ptz_bfr13",
                    "ptz_bfr14",
                    "ptz_bfr15",
                    "ptz_ddr1",
                    "ptz_ddr2",
                    "ptz_ddr3",
                    "ptz_ddr4",
                    "ptz_gfx1",
                    "ptz_gfx2"
                };
            }
        }

        /// <summary>
        /// A null index disappears from the names, so the "ptzs" instance listens to "ptzs_x_value"
        /// and similar. The two "_flags_set_" entries are real names only for the "ptzs" prefix and
        /// empty strings otherwise.
        /// </summary>
        public override string[] ClientShortcuts
        {
            get
            {
                return new string[]
                {
                    Prefix + this._pTzIndex + "_select_preset",
                    Prefix + this._pTzIndex + "_set_speed_delta_value",
                    Prefix + this._pTzIndex + "_save_preset",
                    "joystick_reset_vectors",
                    Prefix + this._pTzIndex + "_x_value",
                    Prefix + this._pTzIndex + "_y_value",
                    Prefix + this._pTzIndex + "_z_value",
                    Prefix + this._pTzIndex + "_z_alt_value",
                    Prefix + this._pTzIndex + "_save_to_emem",
                    Prefix + this._pTzIndex + "_load_from_emem",
                    Prefix + this._pTzIndex + "_restore_default_emem",
                    Prefix + this._pTzIndex + "_clear_emem",
                    Prefix + this._pTzIndex + "_rename_emem",
                    Prefix + this._pTzIndex + "_preset_focus_select",
                    Prefix + this._pTzIndex + "_preset_select",
                    "cs_shift_changed",
                    "cs_ctrl_changed",
                    Prefix + this._pTzIndex + "_joystick_reset_vectors",
                    Prefix.Equals("ptzs") ? Prefix + "_flags_set_auto_focus" : string.Empty,
                    Prefix.Equals("ptzs") ? Prefix + "_flags_set_auto_iris" : string.Empty,
                    "_preset_focus_select",
                    "_preset_select",
                    Prefix + this._pTzIndex + "_set_auto_focus",
                    Prefix + this._pTzIndex + "_set_auto_iris",
                    Prefix + this._pTzIndex + "_set_focus_value_delta",
                    Prefix + this._pTzIndex + "_set_iris_value_delta",
                    Prefix + this._pTzIndex + "_set_zoom_speed",
                    Prefix + this._pTzIndex + "_set_auto_focus_empty",
                    Prefix + this._pTzIndex + "_set_focus_value",
                    Prefix + this._pTzIndex + "_set_iris_value",
                };
            }
        }

        #region Shortcuts to be ignored during 'Select', multiSelect=true
        /// <summary>
        /// Only the first eight inputs are listed here.
        /// </summary>
        public override string[] ExcludeFromMultiSelect
        {
            get
            {
                return new string[]
                {
                    "ptz_input1",
                    "ptz_input2",
                    "ptz_input3",
                    "ptz_input4",
                    "ptz_input5",
                    "ptz_input6",
                    "ptz_input7",
                    "ptz_input8",
                };
            }
        }
        #endregion
        #endregion
        #endregion

        #region Overridden Methods

        /// <summary>
        /// On ProductType_Gemini, reset-speeds is sent for the first selected option before the
        /// base applies the new flags. With nothing selected, only the base call runs.
        /// </summary>
        public override void SelectDelegateFlags(long flags)
        {
            if (SelectedOptions.Count() > 0 && Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.ProductType_Gemini)
            {
                Shortcuts.GetShortcuts().TriggerShortcut(SelectedOptions.First().Prefix + "_reset_speeds");
            }

            base.SelectDelegateFlags(flags);
        }

        /// <summary>
        /// Checks run in a fixed order and most branches return, so a shortcut name reaches the
        /// pan, tilt and zoom mapping and the base handler only if no earlier branch claimed it.
        /// </summary>
        protected sealed override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            #region Process PTZ shortcuts that are only provided to RGB cameras

            #region Handle Z Shortcut
            // z_alt_value always sets the focus delta. z_value does so only in focus mode when
            // GeminiConnected, or with the joystick button held when not connected. Otherwise z
            // falls through to zoom. Example: value 192 gives (192 - 128) / 128 = 0.5, and value 0
            // gives -1.
            if (e.ShortcutName == Prefix + this._pTzIndex + "_z_alt_value" ||
                ((ProductSurfaceDelegate.GeminiConnected && FocusMode) || (!ProductSurfaceDelegate.GeminiConnected && JoystickButtonIsDown)) && e.ShortcutName == Prefix + this._pTzIndex + "_z_value")
            {
                Interlocked.Exchange(ref _focusDelta, (Convert.ToDouble(e.Value) - 128) / 128D);
                // Returning here keeps the z value from also driving zoom in
                // DelegatePanTiltZoomEvents.
                return;
            }

            #endregion

            #region Process ShiftSpeedChanged
            // A value that cannot be converted leaves the previous shift state, but the focus
            // delta is still zeroed. Releasing shift resets speeds on all selected options.
            if (e.ShortcutName == "cs_shift_changed" && !_pTzIndex.HasValue)
            {
                try
                {
                    ShiftIsDown = Convert.ToBoolean(e.Value);
                }
                catch
                {
                }
                Interlocked.Exchange(ref _focusDelta, 0);
                if (!ShiftIsDown)
                {
                    DelegateResetSpeeds(e);
                }

                return;
            }
            #endregion

            #region Process CtrlSpeedChanged
            // Clears pending focus motion before updating ctrl; a failed conversion leaves ctrl
            // unchanged.
            if (e.ShortcutName == "cs_ctrl_changed" && !_pTzIndex.HasValue)
            {
                Interlocked.Exchange(ref _focusDelta, 0);
                try
                {
                    CtrlIsDown = Convert.ToBoolean(e.Value);
                }
                catch
                {
                }
                return;
            }
            #endregion

            #region Process Joystick Button Changed
            // When not GeminiConnected and the button is down, any reset event releases it
            // regardless of its value. In all other cases the value sets it. Zoom speed and focus
            // delta are zeroed first either way.
            if (e.ShortcutName == Prefix + this._pTzIndex + "_joystick_reset_vectors")
            {
                // have a centered joystick always set the speed to 0, so that
                // elliminating all other long running interaction with the
                // joystick will allow the camera to stop zooming, in the case
                // of a broken connection to the VideoHub/TCHD
                Shortcuts.GetShortcuts().TriggerShortcut(Prefix + this._pTzIndex + "_set_zoom_speed", 0D);

                Interlocked.Exchange(ref _focusDelta, 0);
                try
                {
                    if (!ProductSurfaceDelegate.GeminiConnected && JoystickButtonIsDown)
                    {
                        JoystickButtonIsDown = false;
                    }
                    else
                    {
                        JoystickButtonIsDown = Convert.ToBoolean(e.Value);
                    }
                }
                catch
                {
                }
                return;
            }
            else if (e.ShortcutName == "joystick_reset_vectors" && !_pTzIndex.HasValue)
            {
                // have a centered joystick always set the speed to 0, so that
                // elliminating all other long running interaction with the
                // joystick will allow the camera to stop zooming, in the case
                // of a broken connection to the VideoHub/TCHD
                Shortcuts.GetShortcuts().TriggerShortcut(Prefix + this._pTzIndex + "_set_zoom_speed", 0D);

                Interlocked.Exchange(ref _focusDelta, 0);
                try
                {
                    if (!ProductSurfaceDelegate.GeminiConnected && JoystickButtonIsDown)
                    {
                        JoystickButtonIsDown = false;
                    }
                    else
                    {
                        JoystickButtonIsDown = Convert.ToBoolean(e.Value);
                    }
                }
                catch
                {
                }
                return;
            }

            #endregion

            #region process flags_set_auto_focus

            // Each set bit names an input. Example: value 5 has bits 0 and 2 set, giving inputs 1
            // and 3. "ptzs_flags_set_auto_focus" then becomes "ptz_input1_set_auto_focus" and
            // "ptz_input3_set_auto_focus". Each is triggered with the inverse of its current bool
            // state; inputs whose state is not a bool are skipped.
            if (e.ShortcutName.EndsWith("_flags_set_auto_focus"))
            {
                // our value will be a bit array
                if (e.Value is int bitArrayNum)
                {
                    // A BitArray built from one int has 32 bits, so at most inputs 1 to 32 can be
                    // addressed this way.
                    var bitArray = new BitArray(new [] {bitArrayNum});

                    // get a list of the indexes set to 1, one based
                    List<int> boolsOn = GetListOfIndexesForBitsSetTrue(bitArray, false);

                    // get a list of the ptz_input shortcut names constructed from the above indexes
                    var shortcuts = RepeatStringWithListOfIndexesAppended("ptz_input", boolsOn);

                    foreach (string ShortcutName in shortcuts)
                    {
                        ShortcutEventArgs args = new ShortcutEventArgs();
                        args.ShortcutName = e.ShortcutName.Replace("ptzs_flags", ShortcutName);

                        if (Shortcuts.GetShortcuts().GetState(args.ShortcutName) is bool autoFocusOn)
                        {
                            args.Value = !autoFocusOn;
                            Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                        }
                    }
                }

                return;
            }

            #endregion

            #region process ptzs_set_auto_focus_empty

            // Runs only when the flags state is an int. It toggles "_set_auto_focus" for each
            // selected prefix whose current state is a bool. There is no return after it, so the
            // same event continues to the later checks and can reach the base handler.
            if (e.ShortcutName.EndsWith("_set_auto_focus_empty"))
            {
                // toggle all the ptzX_set_auto_focus based on the flags of ptzs_set_auto_focus
                if (Shortcuts.GetShortcuts().GetState(Prefix + "_flags_set_auto_focus") is int autoFocusFlags)
                {
                    foreach (string ptzPrefix in SelectedPrefixes)
                    {
                        // get current state of '_set_auto_focus' to determine the new state
                        ShortcutEventArgs toggleShortcutArgs = new ShortcutEventArgs();
                        toggleShortcutArgs.ShortcutName = ptzPrefix + "_set_auto_focus";
                        if (Shortcuts.GetShortcuts().GetState(toggleShortcutArgs.ShortcutName) is bool autoFocusOn)
                        {
                            toggleShortcutArgs.Value = !autoFocusOn;
                            Shortcuts.GetShortcuts().TriggerShortcut(toggleShortcutArgs.ShortcutName, toggleShortcutArgs);
                        }
                    }
                }
            }
            #endregion

            #region process flags_set_auto_iris

            // Same bit-mask expansion as the auto focus flags, producing names such as
            // "ptz_input3_set_auto_iris", each toggled from its current bool state.
            if (e.ShortcutName.EndsWith("_flags_set_auto_iris"))
            {
                // our value will be a bit array
                if (e.Value is int bitArrayNum)
                {
                    var bitArray = new BitArray(new [] {bitArrayNum});

                    // get a list of the indexes set to 1, one based
                    List<int> boolsOn = GetListOfIndexesForBitsSetTrue(bitArray, false);

                    // get a list of the ptz_input shortcut names constructed from the above indexes
                    var shortcuts = RepeatStringWithListOfIndexesAppended("ptz_input", boolsOn);

                    foreach (string ShortcutName in shortcuts)
                    {
                        ShortcutEventArgs args = new ShortcutEventArgs();
                        args.ShortcutName = e.ShortcutName.Replace("ptzs_flags", ShortcutName);

                        if (Shortcuts.GetShortcuts().GetState(args.ShortcutName) is bool autoFocusOn)
                        {
                            args.Value = !autoFocusOn;
                            Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                        }
                    }
                }

                return;
            }
            #endregion

            #region Process Pan, Tilt, and Zoom Shortcuts

            // Returns true only when an axis value was forwarded to the selected options;
            // unchanged values and focus-mode x or y fall through to the base handler.
            if (DelegatePanTiltZoomEvents(e))
            {
                return;
            }

            #endregion

            #endregion

            base.DelegateShortcut(sender, e);
        }

        /// <summary>
        /// Scans every bit and records the positions that are set, shifted by one when ZeroBased is
        /// false. Example: bits 0 and 2 set give [0, 2] or, one-based, [1, 3]. An all-clear array
        /// gives an empty list.
        /// </summary>
        public List<int> GetListOfIndexesForBitsSetTrue(BitArray theBitArray, bool ZeroBased = true)
        {
            List<int> ListOfIndexesForBitsSetTrue = new List<int>();

            for (int i = 0; i < theBitArray.Length; i++)
            {
                if (theBitArray[i])
                {
                    ListOfIndexesForBitsSetTrue.Add(i + (ZeroBased ? 0 : 1));
                }
            }

            return ListOfIndexesForBitsSetTrue;
        }

        /// <summary>
        /// Appends each index to the same prefix, e.g. "ptz_input" with [1, 3] gives "ptz_input1"
        /// and "ptz_input3"; an empty list gives an empty result.
        /// </summary>
        public static List<string> RepeatStringWithListOfIndexesAppended(string RepeatedString, List<int> ListOfIndexes)
        {
            return ListOfIndexes.Select(i => RepeatedString + i).ToList();
        }

        /// <summary>
        /// Sends "&lt;prefix&gt;_reset_speeds" asynchronously for each selected option, each with
        /// its own clone of the incoming args; the result is always true.
        /// </summary>
        private bool DelegateResetSpeeds(ShortcutEventArgs e)
        {
            foreach (var option in SelectedOptions)
            {
                var newEventArgs = e.Clone();
                newEventArgs.ShortcutName = option.Prefix + "_reset_speeds";

                ms_shortcuts.TriggerShortcut(newEventArgs.ShortcutName, newEventArgs, ShortcutProcessing.Asynchronous, true);
            }

            return true;
        }

        /// <summary>
        /// Null args or a null value are ignored. With shift held, speeds are reset first. The base
        /// selection runs only when "select_input" is null or empty, or _cS.SelectInput is set.
        /// </summary>
        protected sealed override void HandleSelectDelegateFlags(object sender, ShortcutEventArgs e)
        {
            //Handle Event
            if (e == null || e.Value == null)
            {
                return;
            }

            if (ShiftIsDown)
            {
                DelegateResetSpeeds(e);
            }

            if (string.IsNullOrEmpty((string)ms_shortcuts.GetState("select_input")) || _cS.SelectInput)
            {
                base.HandleSelectDelegateFlags(sender, e);
            }
        }
        /// <summary>
        /// Only one axis name can match the incoming shortcut. Raw values 127 and 128 map to 0, 255
        /// maps to exactly 1, and others map to (value - 128) / 128. So 64 gives -0.5, and y
        /// inverts it, making tilt speed 0.5. Any exception while handling an axis is swallowed and
        /// the next axis is tried.
        /// </summary>
        private bool DelegatePanTiltZoomEvents(ShortcutEventArgs e)
        {
            foreach (string axis in new string[] { "x", "y", "z" })
            {
                try
                {
                    string shortcutTemplate = Prefix + this._pTzIndex + "_{0}_value";
                    string shortcut = String.Format(shortcutTemplate, axis);
                    if (e.ShortcutName == shortcut)
                    {
                        double axisValue = 0;
                        double value = Convert.ToDouble(e.Value);
                        if ((value >= 127 && value <= 128))
                        {
                            axisValue = 0;
                        }
                        else if (value == 255) // use 255 instead of Joystick.Maximum to make this product independent
                        {
                            axisValue = 1;
                        }
                        else
                        {
                            axisValue = ((value - 128) / 128);
                        }

                        // An unchanged value skips to the next axis, so the method then returns
                        // false and the event goes on to the base handler.
                        if (_CachedPtzAxisValues.ContainsKey(e.ShortcutName) && axisValue == _CachedPtzAxisValues[e.ShortcutName])
                        {
                            continue;
                        }

                        _CachedPtzAxisValues[e.ShortcutName] = axisValue;

                        foreach (Components.UI.Shortcuts.DelegateOption option in this.SelectedOptions)
                        {
                            Components.UI.Shortcuts.ShortcutEventArgs newEventArgs = e.Clone();
                            double optionValue = axisValue;

                            switch (axis)
                            {
                                case "x":
                                    {
                                        if (FocusMode)
                                        {
                                            // In focus mode, x and y are not forwarded; returning
                                            // false on the first option hands the event to the
                                            // base handler.
                                            return false;
                                        }
                                        else
                                        {
                                            newEventArgs.ShortcutName = option.Prefix + "_set_pan_speed";
                                        }
                                    }
                                    break;

                                case "y":
                                    {
                                        if (FocusMode)
                                        {
                                            return false;
                                        }

                                        optionValue = -axisValue;
                                        newEventArgs.ShortcutName = option.Prefix + "_set_tilt_speed";
                                    }
                                    break;

                                default:
                                    {
                                        // Without GeminiConnected, holding shift suppresses z for
                                        // every option, but the method still returns true below.
                                        if (!ProductSurfaceDelegate.GeminiConnected && ShiftIsDown)
                                        {
                                            continue;
                                        }

                                        // Focus mode takes priority over iris mode; with neither
                                        // set, z drives zoom speed.
                                        newEventArgs.ShortcutName = option.Prefix + (FocusMode ? "_set_focus_delta" : IrisMode ? "_set_iris_value_delta" : "_set_zoom_speed");
                                    }
                                    break;
                            }

                            newEventArgs.Value = optionValue;
                            newEventArgs.CreatedByDelegate = true;
                            // Marks the incoming event as handled once at least one option has
                            // been forwarded.
                            e.Delegated = true;

                            ms_shortcuts.TriggerShortcut(newEventArgs.ShortcutName, newEventArgs, ShortcutProcessing.Asynchronous, true);
                        }

                        return true;
                    }
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Repeats until the session exit event sets IsExiting; each pass blocks until the next
        /// timer tick, and exceptions are logged without ending the loop.
        /// </summary>
        private void UpdateDeltasThreadProc()
        {
            while (IsExiting == false)
            {
                ExceptionLogger.PerformActionAndLogExceptions(UpdateDeltas);
            }
        }

        private void UpdateDeltas()
        {
            _ThrottleResetEvent.WaitOne();

            // Reads the delta without clearing it, so the same step repeats on every tick until a
            // shift, ctrl or reset event zeroes it. Example: delta 0.5 sends 0.015 per tick, about
            // 0.1 per second.
            double newDelta = Interlocked.Exchange(ref _focusDelta, _focusDelta);

            if (newDelta != 0)
            {
                // Goes through DelegateShortcut like any other event, so the step reaches the base
                // handler under the "_set_focus_value_delta" name.
                DelegateShortcut(this, new ShortcutEventArgs(Prefix + this._pTzIndex + "_set_focus_value_delta", newDelta * DeltaFactor));
            }
        }

        #endregion

        #region Event Handlers
        private void ProcessTimer(object sender, ElapsedEventArgs e)
        {
            _ThrottleResetEvent.Set();
        }

        private void OnTCHDExit(object sender, EventArgs args)
        {
            IsExiting = true;
        }

        /// <summary>
        /// Acts only while the joystick button is down. Auto focus is set when shift is held
        /// without GeminiConnected, or in focus mode with it. Otherwise auto iris is set in iris
        /// mode. Either value is true unless ctrl is held, and these events are not logged.
        /// </summary>
        private void ModifierKeysChanged()
        {
            if (JoystickButtonIsDown)
            {
                if ((!ProductSurfaceDelegate.GeminiConnected && ShiftIsDown) || (ProductSurfaceDelegate.GeminiConnected && FocusMode))
                {
                    DelegateShortcut(this, new ShortcutEventArgs(Prefix + this._pTzIndex + "_set_auto_focus", !CtrlIsDown)
                    { IsLogged = false });
                }
                else if (IrisMode)
                {
                    DelegateShortcut(this, new ShortcutEventArgs(Prefix + this._pTzIndex + "_set_auto_iris", !CtrlIsDown)
                    { IsLogged = false });
                }
            }
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _Disposed flag makes repeated calls harmless; both the explicit path and the
        /// finalizer release the timer and the reset event.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_Disposed == false)
            {
                this._ThrottleTimer.Dispose();
                this._ThrottleResetEvent.Dispose();

                _Disposed = true;
            }
        }

        ~PtzDelegate()
        {
            Dispose(false);
        }

        #endregion

    }
}
