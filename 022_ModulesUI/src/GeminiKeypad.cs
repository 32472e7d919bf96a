/*
 * Turns Gemini keypad digit shortcuts into actions, depending on a num lock flag. With num lock
 * on, digits build a three-digit code that fires a surface macro; with it off, digits 1 to 4
 * trigger replay recording, 8 grabs a still and 9 starts or stops recording. A WinForms timer
 * clears a partial code two seconds after the last unfinished entry, and changes to other modifier
 * keys also clear it. Num lock, key lock and record state are mirrored back as registry states,
 * including a combined bit value on the keypad's own digit state, and Dispose releases the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Shortcuts;
using Components.UI.Services;
using Components.UI.Services.Interfaces;
using Components.UI.Services.Services;

using System.Windows.Forms;
using System.Xml.Linq;

namespace Modules.UI
{
    /// <summary>
    /// A GeminiKeypad reads Gemini keypad shortcuts and triggers
    /// macro, replay, grab and record shortcuts accordingly.
    /// </summary>
    public class GeminiKeypad : IDisposable
    {
        #region Constants

        /// <summary>
        /// Digits in this range act as replay keys when num lock is off; digit n selects output n.
        /// </summary>
        protected const int ReplayRangeMinimum = 1;
        protected const int ReplayRangeMaximum = 4;
        /// <summary>
        /// Digit indices double as bit positions in the keypad's digit state: lock 7 is 2^7 = 128
        /// and record 9 is 2^9 = 512.
        /// </summary>
        protected const int LockIndex = 7;
        protected const int GrabIndex = 8;
        protected const int RecordIndex = 9;
        /// <summary>
        /// A partial code is discarded by the timer once this interval passes.
        /// </summary>
        protected const int KeypadTimeoutMilliseconds = 2000;

        #endregion




        #region Private Members

        private bool _IsKeyLockOn;
        private bool _Disposed;

        #endregion

        #region Protected Members

        protected string _Name;
        protected string _DisplayName;
        protected bool _IsNumLockAlwaysOn;
        protected bool _IsNumLockOn;
        /// <summary>
        /// Holds at most three digits of the code being typed.
        /// </summary>
        protected Queue<int> _DigitsPressed = new Queue<int>();
        /// <summary>
        /// System.Windows.Forms.Timer raises Tick on the UI thread, and its Tick handler calls
        /// ResetDigits.
        /// </summary>
        protected Timer _KeypadTimeoutTimer;

        // altered for new UI framework update
        protected Components.UI.Services.Services.ControlSurface _CS;

        #endregion

        #region Properties

        public bool IsKeyLockOn
        {
            get { return _IsKeyLockOn; }
            set
            {
                // Setting the same value again does nothing, so no states or surface command are
                // sent.
                if (_IsKeyLockOn != value)
                {
                    _IsKeyLockOn = value;
                    SetKeyStates();

                    // Sends a disabled_keys_trigger element whose enable attribute carries the new
                    // key lock value.
                    Shortcuts.GetShortcuts().SendSurfaceCommand(
                        new XElement("disabled_keys_trigger",
                            new XAttribute("enable", _IsKeyLockOn)), false);
                }
            }
        }

        #endregion

        #region Constructor

        public GeminiKeypad(string name, string displayName, bool isNumLockAlwaysOn)
        {
            // altered for new UI framework update
            _CS = Components.UI.Controls.Utilities.LazySingleton<Components.UI.Services.Services.ControlSurface>.Instance;

            // The timer is created but not started; EnqueueDigit starts it after each digit that
            // does not complete a code.
            _KeypadTimeoutTimer = new Timer { Interval = KeypadTimeoutMilliseconds };
            _KeypadTimeoutTimer.Tick += (sender, args) => ResetDigits();

            _Name = name;
            _DisplayName = displayName;
            _IsNumLockAlwaysOn = isNumLockAlwaysOn;
            _IsKeyLockOn = false;
            // Num lock starts on, and that state is published before any handler is attached.
            _IsNumLockOn = true;

            // initialise and attach to relevant states and shortcuts
            Shortcuts.GetShortcuts().SetState("gemini_numlock", _IsNumLockOn);

            // With num lock always on, the num lock shortcut is never attached, so _IsNumLockOn
            // stays true and IsNumLockOn reads true regardless.
            if (!_IsNumLockAlwaysOn)
            {
                Shortcuts.GetShortcuts().AttachToShortcut("gemini_numlock", (sender, e) =>
                {
                    // Each press flips num lock and drops any partial code.
                    _IsNumLockOn = !_IsNumLockOn;

                    ResetDigits();
                    SetKeyStates();
                });
            }

            Shortcuts.GetShortcuts().AttachToShortcut(_Name + "_digit", (sender, e) =>
            {
                // The payload may be an int or a numeric string; any other type leaves -1, and a
                // failed parse leaves 0.
                int eValue = -1;
                if (e.Value is int)
                {
                    eValue = (int)e.Value;
                }
                else if(e.Value is string)
                {
                    int.TryParse(e.Value as string, out eValue);
                }
                // The payload is a single-bit value, and its base-2 log truncated to int gives the
                // key: 8 gives digit 3, 512 gives 9, and a non-power such as 12 truncates to 3.
                int digit = (int)Math.Log(eValue, 2);
                // Only results from 0 to 9 are acted on.
                if (digit >= 0 && digit <= 9)
                {
                    // nums
                    if (_IsNumLockOn)
                    {
                        // With num lock on, every digit from 0 to 9 goes into the code, so the
                        // replay, grab and record keys act only with it off.
                        EnqueueDigit(digit);
                    }
                    // replay key ops, shift = double duration, ctrl = no replay
                    else if (digit >= ReplayRangeMinimum && digit <= ReplayRangeMaximum)
                    {
                        // altered for new UI framework update
                        if (ControlSurface.IsCtrl && ControlSurface.IsShift)
                        {
                            // Ctrl with shift is checked first because both flags are then set; it
                            // combines no replay with the doubled duration.
                            Shortcuts.GetShortcuts().TriggerShortcut("record_replay_cs", "name:output" + digit + "|replay:false|dur_factor:2");
                        }
                        else if (ControlSurface.IsShift)
                        {
                            // The value lists name, replay and duration factor separated by "|";
                            // e.g. digit 2 with shift alone sends
                            // "name:output2|replay:true|dur_factor:2".
                            Shortcuts.GetShortcuts().TriggerShortcut("record_replay_cs", "name:output" + digit + "|replay:true|dur_factor:2");
                        }
                        else if (ControlSurface.IsCtrl)
                        {
                            Shortcuts.GetShortcuts().TriggerShortcut("record_replay_cs", "name:output" + digit + "|replay:false");
                        }
                        else
                        {
                            Shortcuts.GetShortcuts().TriggerShortcut("record_replay_cs", "name:output" + digit + "|replay:true");
                        }
                    }
                    // grab
                    else if (digit == GrabIndex)
                    {
                        Shortcuts.GetShortcuts().TriggerShortcut("grab_still");
                    }
                    // record
                    else if (digit == RecordIndex)
                    {
                        // altered for new UI framework update
                        if (ControlSurface.IsShift)
                        {
                            Shortcuts.GetShortcuts().TriggerShortcut("record_stop");
                        }
                        else
                        {
                            // record_toggle is read as a nullable int; a non-int state gives null
                            // and counts as not recording.
                            var stateObject = Shortcuts.GetShortcuts().GetState("record_toggle") as System.Nullable<int>;

                            if (stateObject != null && stateObject != null && stateObject.Value > 0)
                            {
                                // While recording, an unshifted record key does not stop the
                                // recording; it runs a periodic task that sets gemini_shift_blink
                                // true and then false at the timeout interval.
                                Components.UI.Controls.Utilities.PeriodicTask.RunSuccessive(
                                    TimeSpan.FromMilliseconds(KeypadTimeoutMilliseconds),
                                    new System.Threading.CancellationToken(),
                                    () => { Shortcuts.GetShortcuts().SetState("gemini_shift_blink", true); },
                                    () => { Shortcuts.GetShortcuts().SetState("gemini_shift_blink", false); });
                            }
                            else
                            {
                                Shortcuts.GetShortcuts().TriggerShortcut("record_start");
                            }
                        }
                    }
                }
            });

            // An external reset shortcut clears the partial code.
            Shortcuts.GetShortcuts().AttachToShortcut(_Name + "_reset", (sender, e) =>
            {
                ResetDigits();
            });

            _CS.ModifierKeyChanged += (o, e) =>
            {
                // alt gets used as modifier for camera keypad changes
                if (e.ModifierKey == _Name + "_lock")
                {
                    // as with num lock, only flip the values if alt is not on
                    if (!_CS.Alt)
                    {
                        // With alt up and num lock on, the lock key never enables key lock;
                        // latching it on adds digit 7 to the code instead.
                        if (IsNumLockOn)
                        {
                            IsKeyLockOn = false;

                            // if lock has been latched on, enqueue a lock digit
                            if (e.NewValue == true)
                            {
                                EnqueueDigit(LockIndex);
                            }
                        }
                        // num lock off. activate the key lock
                        else
                        {
                            // With num lock off, key lock follows the surface's lock flag.
                            IsKeyLockOn = _CS.Lock;
                        }


                    }
                }
                else if (e.ModifierKey != "alt" || !_CS.Alt)
                {
                    ResetDigits();
                }
            };

            // setup callback for record toggle state change
            if (!isNumLockAlwaysOn)
            {
                // Record state is mirrored into the digit state only for keypads whose num lock
                // can be turned off.
                Shortcuts.GetShortcuts().AttachToStateChange("record_toggle", OnRecordStateChanged);
            }
        }

        /// <summary>
        /// Handler for record toggle state change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRecordStateChanged(object sender, FeedbackEventArgs e)
        {
            // Acts only with num lock off: recording on sets the digit state to 512 (2^9) and off
            // sets 0, and unlike SetKeyStates this value leaves out the key lock bit.
            if (!IsNumLockOn)
            {
                object value = e.Value;
                if (value is int)
                {
                    int stateInt = 0;

                    // set record toggle
                    if ((int)value > 0)
                        stateInt += (int)Math.Pow(2, RecordIndex);

                    Shortcuts.GetShortcuts().SetState(_Name + "_digit", stateInt);
                }
            }
        }
        #endregion

        #region Public Methods

        public bool IsNumLockOn
        {
            // Always-on keypads report num lock on, since _IsNumLockOn is only toggled by the
            // shortcut.
            get { return _IsNumLockAlwaysOn || _IsNumLockOn; }
        }

        public void EnqueueDigit(int digit)
        {
            // A full queue is cleared before the new digit is added; a third digit normally clears
            // it at once below.
            if (_DigitsPressed.Count >= 3)
            {
                ResetDigits();
            }

            _DigitsPressed.Enqueue(digit);
            if (_DigitsPressed.Count == 3)
            {
                // Digits are joined in press order, e.g. 4, 0 and 7 give "407", which is sent with
                // the display name as "<display> 407".
                var dialString = _DigitsPressed.Select(d => d.ToString()).Aggregate((current, next) => current + next);
                // Without a display name, the completed code is dropped.
                if (!String.IsNullOrEmpty(_DisplayName))
                {
                    Shortcuts.GetShortcuts().TriggerShortcut("surface_macro", "{0} {1}".FormatWith(_DisplayName, dialString));
                }
                ResetDigits();
            }
            else
            {
                // Starts the timeout after a digit that leaves the code unfinished.
                _KeypadTimeoutTimer.Start();
            }
        }

        public void ResetDigits()
        {
            // Stops the timeout so it does not fire again until the next digit starts it.
            _KeypadTimeoutTimer.Stop();
            _DigitsPressed.Clear();
        }

        #endregion

        #region Destructor

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The guard makes repeated Dispose calls do nothing.
            if (!_Disposed)
            {
                if (_KeypadTimeoutTimer != null)
                    _KeypadTimeoutTimer.Dispose();

                _Disposed = true;
            }
        }

        ~GeminiKeypad()
        {
            Dispose(false);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Set tristate logic for gemini_numlock and gemini_keylock
        /// </summary>
        protected void SetKeyStates()
        {
            // Publishes both lock flags, then recomputes the keypad's combined digit state.
            Shortcuts.GetShortcuts().SetState("gemini_numlock", _IsNumLockOn);
            Shortcuts.GetShortcuts().SetState("gemini_keylock", _IsKeyLockOn);

            // combined state for records shortcuts
            int stateInt = 0;
            // With num lock effectively on the combined value is 0; otherwise key lock adds 128
            // and active recording adds 512, so both together give 640.
            if (!IsNumLockOn)
            {
                var recordState = Shortcuts.GetShortcuts().GetState("record_toggle");
                // tristate keylock 2^7
                if (_IsKeyLockOn)
                    stateInt += (int)Math.Pow(2, LockIndex);

                // record toggle
                if (recordState is int && (int)recordState > 0)
                    stateInt += (int)Math.Pow(2, RecordIndex);
            }           

            Shortcuts.GetShortcuts().SetState(_Name + "_digit", stateInt);
        }

        #endregion
    }
}
