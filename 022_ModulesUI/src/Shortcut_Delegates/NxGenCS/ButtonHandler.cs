/*
 * Turns raw button changes reported by a control surface into button state and events, and gives
 * each button its on and off colours. ButtonHandler.ButtonCSChanged handles one change at a time
 * under a shared lock. It drops overlong presses and most presses on locked buttons, and works out
 * whether a press is a double punch. It then either runs the button's action at once or passes it
 * to the button's press or release debouncer. That action is built once per button; it runs
 * ButterChanged, which combines ValidateButtonPress with ButtonCS.UpdateButtonPress, and then
 * tells the surface's loader that a button was pressed. ButtonCS holds the state these steps
 * share: pressed and toggled flags, the last press time, the surface mode snapshot, IgnorePress
 * and a per-button lock object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using static Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.StripeRow;
using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
using Modules.UI.Shortcut_Delegates.NxGenCS;
using FrameWork.Win32Utilities;
using System.Windows;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
    /// Static lookup of button colours, keyed by a button name, group or group scope string.
    /// </summary>
    internal static class ButtonColourMappings
    {
        /// <summary>
        /// Each value holds the kind of key the entry may be matched as, then the on colour and the
        /// off colour as hex text. The dictionary uses the default comparer, so keys are case
        /// sensitive.
        /// </summary>
        private static Dictionary<string, (GetBy getBy, string ColorOn, string ColorOff)> _buttonzMappings;
        public static Dictionary<string, (GetBy getBy, string ColorOn, string ColorOff)> BtnzMappings {
            get {
                return _buttonzMappings;
            }
        }

        static ButtonColourMappings()
        {

            // Filled once by the static constructor and never changed here. An entry can combine
            // flags, as "multipad" does with Group | GroupScope, so it matches a button whose
            // Group or whose GroupScope is "multipad".
            _buttonzMappings = new Dictionary<string, (GetBy getBy, string ColorOn, string ColorOff)> {
                                                                                                         {
                                                                                                             "take", (GetBy.Name, "0x0017AA", "0x001533")
                                                                                                         }, {
                                                                                                             "auto", (GetBy.Name, "0x0017AA", "0x001533")
                                                                                                         }, {
                                                                                                             "fade", (GetBy.Name, "0x0017AA", "0x001533")
                                                                                                         }, {
                                                                                                             "ftb", (GetBy.Name, "0x0017AA", "0x001533")
                                                                                                         },
                                                                                                         {
                                                                                                             "trans", (GetBy.Name, "0x0017AA", "0x001533")
                                                                                                         },
                                                                                                         {
                                                                                                             "utirow", (GetBy.GroupScope, "0xA80000", "0x0B0000")
                                                                                                         },                                                                         {
                                                                                                             "prgrow", (GetBy.GroupScope, "0x0000A8", "0x00000B")                                                                        },                                                                         {
                                                                                                             "prvrow", (GetBy.GroupScope, "0x00A800", "0x000B00")                                                                         },                                           {
                                                                                                             "utility_delegates", (GetBy.GroupScope, "0x7F4A00", "0x101007")                                           },                                           {
                                                                                                             "mappable_utility_delegates", (GetBy.GroupScope, "0x7F4A00", "0x101007")                                          },                                           {
                                                                                                             "multipad", (GetBy.Group | GetBy.GroupScope, "0x0017AA", "0x001533")                                          },                                           {
                                                                                                             "mame_joystick_delegates", (GetBy.GroupScope, "0x0017AA", "0x001533")                                          },                                           {
                                                                                                             "joystick_mode", (GetBy.GroupScope, "0x00A800", "0x000B00")                                          },                                           {
                                                                                                             "bank_delegates", (GetBy.GroupScope, "0xcccc33", "0x1b1204")                                           },                                           {
                                                                                                             "joystick_layer_delegates", (GetBy.GroupScope, "0xcccc33", "0x1b1204")                                          },                                           {
                                                                                                             "numpad", (GetBy.Group, "0xcccc33", "0x1b1204")},
                                                                                                         {
                                                                                                             "transdelegates", (GetBy.Group, "0x0017AA", "0x001533")                                          },                                           {
                                                                                                             "dskkey_take_delegates", (GetBy.Group, "0x0017AA", "0x001533")                                          },                                           {
                                                                                                             "dskkey_auto_delegates", (GetBy.Group, "0x0017AA", "0x001533")                                          },                                           {
                                                                                                             "ddr_delegate", (GetBy.GroupScope, "0x150335", "0x050003")                                          },                                           {
                                                                                                             "mediaplayer", (GetBy.Group, "0x150335", "0x050003")                                          },                                           {
                                                                                                             "stream", (GetBy.Name, "0xA80000", "0x0B0000")                                          },                                           {
                                                                                                             "follow_preview", (GetBy.Name, "0x0017AA", "0x001533")                                          },                                           {
                                                                                                             "select_cam", (GetBy.Name, "0xcccc33", "0x1b1204")                                          },                                           {
                                                                                                             "ddr_follow_preview", (GetBy.Name, "0x150335", "0x050003")                                          },                                           {
                                                                                                             "focus", (GetBy.Name, "0x00A800", "0x000B00")                                          },       
                                                                                                         {
                                                                                                             "reset", (GetBy.Name, "0x00A800", "0x000B00")                                          },       
                                                                                                         {
                                                                                                             "shift", (GetBy.Name, "0xcccc33", "0x1b1204")                                          },                                           {
                                                                                                             "alt", (GetBy.Name, "0xcccc33", "0x1b1204")                                          },                                           {
                                                                                                             "replay", (GetBy.Name, "0x00A800", "0x000B00")                                          },                                           {
                                                                                                             "grab", (GetBy.Name, "0x00A800", "0x000B00")                                          },                                           {
                                                                                                             "rec", (GetBy.Name, "0x0000A8", "0x00000B")                                          },                                           {
                                                                                                             "talk_back", (GetBy.Name, "0x00A800", "0x000B00")                                          },
                                                                                                     };
        }

        /// <summary>
        /// Tries the button's Name, then its Group, then its GroupScope, and applies the first
        /// entry whose flags allow that kind of match. It returns false and leaves the colours
        /// unchanged when nothing matches.
        /// </summary>
        internal static bool SetBtnColours(ButtonCS btn)
        {
            if(_buttonzMappings.TryGetValue(btn.Name, out var tplColours)) {

				// A name match needs the flags to be exactly GetBy.Name. A button named "numpad"
				// therefore gets no colours from the name step, because that entry is GetBy.Group,
				// and is only coloured if its Group or GroupScope matches.
				if (tplColours.getBy == GetBy.Name) {
					btn.ColourOn = tplColours.ColorOn;
					btn.ColourOff = tplColours.ColorOff;
					return true;
				}
			}

			// Empty or null groups are skipped before the lookup. The flag test uses a bit mask,
			// so combined entries such as "multipad" still match here.
			if(!string.IsNullOrEmpty(btn.Group) && _buttonzMappings.TryGetValue(btn.Group, out tplColours)) {

                if ((tplColours.getBy & GetBy.Group) == GetBy.Group) {
                    btn.ColourOn = tplColours.ColorOn;
                    btn.ColourOff = tplColours.ColorOff;
                    return true;
                }
            }

            // Reached only when neither the name step nor the group step applied colours. For
            // example, a button with GroupScope "prgrow" and no matching name or group gets the
            // "prgrow" colours.
            if(!string.IsNullOrEmpty(btn.GroupScope) && _buttonzMappings.TryGetValue(btn.GroupScope, out tplColours)) {

                if ((tplColours.getBy & GetBy.GroupScope) == GetBy.GroupScope) {
                    btn.ColourOn = tplColours.ColorOn;
                    btn.ColourOff = tplColours.ColorOff;
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Gives access to ButtonHandler through the LazySingleton&lt;T&gt; base and adds no members of
    /// its own.
    /// </summary>
    public class LazyButtonHandler : LazySingleton<ButtonHandler>
    {
    }

	/// <summary>
	/// Receives button changes from any surface and sends each one through double punch detection,
	/// debouncing and the button's action.
	/// </summary>
	public class ButtonHandler
	{
		/// <summary>
		/// A single lock held by every ButtonCSChanged call on this handler instance, so changes
		/// from all surfaces are handled one after another.
		/// </summary>
		private object _objLock;

		public ButtonHandler()
		{
			_objLock = new object();
		}

		/// <summary>
		/// Responds to a button state change.
		/// </summary>
		/// <param name="iflexCS">Surface with the button in question.</param>
		/// <param name="index">Index of the button that has been pressed.</param>
		/// <param name="duration">Button press duration.</param>
		public void ButtonCSChanged(IFlexCS iflexCS, int index, bool pressed, double duration)
		{			
			// Logs every change before any filtering, including changes that are later dropped.
			FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{index}:{pressed}:{duration}","FlexCSBtns");

			lock(_objLock) {

                // Keeps the reported state, because the double punch check below compares it with
                // the button's stored IsBtnPressed before the action changes that flag.
                bool currentPressedState = pressed;

                // Changes whose duration is above ButtonCS.TolerateButtonDuration are dropped
                // before the button is looked up.
                if (duration > ButtonCS.TolerateButtonDuration) {
                    return;
                }

				// An index with no button gives null, and the change is then ignored.
				ButtonCS btn = iflexCS.GetBtnCS(index);

                if (btn != null)
                {
                    if (btn.IsLocked)
                    {
                        // A locked button is blocked only on surfaces that are not NxGenCS and not
                        // in LockBtns mode. In those two cases the press falls through and is
                        // processed as usual.
                        if (!(iflexCS is NxGenCS) && iflexCS.SurfaceMode != SurfaceModes.LockBtns)
                        {
                            if (!btn.IgnBtnColour)
                            {
                                btn.ShouldBlink = true;
                                // Sets the blink flag for 3555 ms and clears it later from a task
                                // continuation. The call returns at once and does not wait for the
                                // delay.
                                Task.Delay(3555).ContinueWith(_ => btn.ShouldBlink = false);
                            }

                            return;
                        }
                    }

                    #region Assign Action to Button
                    // The action is created only on the first change for this button and reused
                    // after that. Its parameters are the surface, the pressed state, the double
                    // punch flag, the duration and the button.
                    if (btn.BtnPressedAction == null)
                     {
                            btn.BtnPressedAction = (IFlexCS c, bool r, bool doublePunched, double s, ButtonCS v) =>
                            {
                                // Locks the button's own LockObj, so a debounced run and a direct
                                // run for the same button do not overlap.
                                lock(v.LockObj) {
                                    if (r)
                                    {
                                        // Double punch flags are set only on a press, so
                                        // ButterChanged and the event handlers can read them
                                        // during this press.
                                        v.IsDoublePunched = v.IsBypassDoublePunchedEnabled = doublePunched;
                                    }


                                    // Raises the loader's OnAnyButtonPressed only when validation
                                    // or the state update asked for it.
                                    if (ButterChanged(c, r, s, v))
                                    {
                                        c.SurfaceCntrlLoader.OnAnyButtonPressed(v, new EventArgs<ButtonCS>(v));
                                    }
                                    // On release the double punch flags are cleared after the
                                    // events, so handlers of the release still see the flags that
                                    // the press set.
                                    if (!r)
                                    {
                                        v.IsDoublePunched = v.IsBypassDoublePunchedEnabled = false;
                                    }

                                    // UpdateButtonPress usually sets IsBtnPressed already; this
                                    // covers its early returns, so the flag always ends equal to
                                    // the reported state.
                                    if (r != v.IsBtnPressed)
                                    {
                                        v.IsBtnPressed = r;

                                    }
                                }
                            };
                        }
                        #endregion

                    // Process button press or de press.

                        bool bDoublePunchSupported = true;

                        // Modifier buttons skip the mapping check, so they keep
                        // bDoublePunchSupported as true.
                        if (btn.IsDoublePunchEnabled && btn.HWMode != HWType.Modifier)
                        {
                            NxGenCS nxgenCS = iflexCS as NxGenCS;

                            if (nxgenCS != null) {

                                // Only an NxGenCS surface has this lookup. It uses the current
                                // surface mode, the hardware type and the index, and when no
                                // double punch mapping exists the press is handled as not
                                // supported.
                                var shrtpad = nxgenCS.ShrtcutMappings.ShortcutMappings.GetDblPunchedShortCutMapsByModeTypeIndex(nxgenCS.SurfaceMode.ToString(), btn.HWMode.ToString(), btn.Index);
                                if(shrtpad != null) {
                                    bDoublePunchSupported = shrtpad.double_punch;
                                } else {
                                    bDoublePunchSupported = false;
                                }

                                // Records the mode at the time of the press when double punch does
                                // not apply, even though the press then goes straight to the
                                // action.
                                if (!bDoublePunchSupported) {
                                    btn.SurfaceModeSnapshot = iflexCS.SurfaceMode;
                                }
                            }

                        }

                        // A double punch check runs when the button itself supports it, or when a
                        // plain, non-modifier button is pressed while a double punch enabled
                        // modifier is held down.
                        if ((btn.IsDoublePunchEnabled && bDoublePunchSupported) || (!btn.IsDoublePunchEnabled && btn.HWMode != HWType.Modifier && GetDoublePunchedEnabledModifierBtn(iflexCS))) {

                            bool blnDoublePunched = false;

                            // Only a fresh press counts: a repeated pressed report while
                            // IsBtnPressed is already true leaves TimerStarted alone.
                            if (currentPressedState && !btn.IsBtnPressed) {

                                DateTime dtTemp = DateTime.UtcNow;
                                // The same 257 ms as DoublePunchInterval. For example, a press at
                                // 0 ms and a second fresh press at 200 ms is a double punch; a
                                // second press at 300 ms is not. TimerStarted starts one year
                                // back, so the first press never counts.
                                if (dtTemp.Subtract(btn.TimerStarted).TotalMilliseconds < 257d) {
                                    blnDoublePunched = true;
                                } else {
                                    blnDoublePunched = false;
                                }
                                // Every fresh press restarts the window, so a third press 200 ms
                                // after the second also counts as a double punch.
                                btn.TimerStarted = dtTemp;
                            }

                            if (pressed)
                            {
                                // Buttons with long press or double punch enabled never run their
                                // action here. It is passed to the press debouncer with
                                // DoublePunchInterval as the delay, so a quick second press can
                                // arrive first.
                                if(btn.IsLongPressEnabled || btn.IsDoublePunchEnabled) {
                                    if(btn.HWMode != HWType.Modifier) {
                                        btn.SurfaceModeSnapshot = iflexCS.SurfaceMode;
                                    }
                                    // DelayButtonPressed always returns true, so the return here
                                    // is always taken.
                                    if(btn.DelayButtonPressed((iflexCS, pressed, blnDoublePunched, duration, btn))) {
                                        return;
                                    }
                                    System.Diagnostics.Debugger.Break();
                                    return;
                                }
                                btn.BtnPressedAction(iflexCS, pressed, blnDoublePunched, duration, btn);
                            }
                            else
                            {
                                // Releases use their own debouncer, separate from the press one,
                                // and always pass false as the double punch flag.
                                if(btn.IsLongPressEnabled || btn.IsDoublePunchEnabled) {

                                    if(btn.HWMode != HWType.Modifier) {
                                        btn.SurfaceModeSnapshot = iflexCS.SurfaceMode;
                                    }
                                    if(btn.DelayButtonDePressed((iflexCS, pressed, false, duration, btn))) {
                                        return;
                                    }
                                    System.Diagnostics.Debugger.Break();
                                    return;
                                }
                                // A button with neither feature, reached only because a double
                                // punch enabled modifier is held, runs straight away with no
                                // release delay.
                                btn.BtnPressedAction(iflexCS, pressed, false, duration, btn);
                            }
                        }
                        else
                        {
                            // Buttons with no double punch handling run their action directly with
                            // the double punch flag set to false.
                            btn.BtnPressedAction(iflexCS, pressed, false, duration, btn);
                        }
                }

			}
		}

        /// <summary>
        /// Returns true when either validation or the state update asks for the press event. The
        /// modifier layout call runs after the state update whatever the result.
        /// </summary>
        private bool ButterChanged(IFlexCS iflexCS, bool pressed, double duration, ButtonCS btn)
        {			
            // Validation runs first, and its result is passed into UpdateButtonPress as
            // triggerEvent, which decides whether a toggle button flips.
            bool shouldTriggerButtonPressedEvent = ValidateButtonPress(iflexCS, btn, pressed);

			// store button pressed duration
            shouldTriggerButtonPressedEvent |= btn.UpdateButtonPress(pressed, duration, shouldTriggerButtonPressedEvent);
            // Runs for every change on any button. The surface uses the updated button state.
            iflexCS.SetLayoutModeIfModifierPressed(btn);
            return shouldTriggerButtonPressedEvent;
        }
		
		
        /// <summary>
        /// Works out from the hardware type whether a change should raise the press event. Plain
        /// buttons and modifiers always do; types other than Button, ToggleButton and Modifier
        /// never do.
        /// </summary>
        internal bool ValidateButtonPress(IFlexCS iflexCS, ButtonCS btn, bool pressed)
        {
            bool shouldTriggerButtonPressedEvent = false;

            if (btn.HWMode == HWType.Button)
            {
                shouldTriggerButtonPressedEvent = true;

            }
            else if (btn.HWMode == HWType.ToggleButton)
            {

                // Outside Default mode, a toggle button on a surface that processes shortcuts has
                // no effect unless a Bank1 key entry exists for its index, mode and type.
                if (iflexCS.SurfaceMode != SurfaceModes.Default)
                {                    
                    if(iflexCS is IShortCutProcessing processor) {
                        if(processor.ShrtcutMappings.ShortcutMappings.GetKeyData(btn.Index, iflexCS.SurfaceMode, btn.HWMode, Bank.Bank1, false) == null) {
                            return false;
                        }
                    }
                    
                }

                // Buttons that share a group scope act like radio buttons, and this applies to
                // presses and releases alike.
                if (!string.IsNullOrEmpty(btn.GroupScope))
                {
                    List<ButtonCS> listGroup = new List<ButtonCS>();

                    if (btn.StripeRow != StripeRowType.None) {
                        // The scope lookup is limited to the button's stripe row when it has one,
                        // so rows with the same scope do not affect each other.
                        listGroup.AddRange(iflexCS.SurfaceCntrlLoader.
                                                           GetButtonsBy(GetBy.GroupScope, btn.GroupScope,
                                                                        btn.StripeRow));
                    } else {
                        listGroup.AddRange(iflexCS.SurfaceCntrlLoader.
                                           GetButtonsBy(GetBy.GroupScope, btn.GroupScope,
                                                        StripeRowType.None));
                    }

                    // When the lookup finds nothing, the result stays false.
                    if (listGroup != null && listGroup.Count > 0) {

                        foreach (ButtonCS btnTemp in listGroup) {

                            // In Default mode, every other button in the scope is untoggled. The
                            // event fires only when this button was not already toggled, so
                            // pressing an active button again raises no event.
                            if (iflexCS.SurfaceMode == SurfaceModes.Default) {

                                // Checks reference equality. If the lookup does not return this
                                // same instance, the event is not raised in Default mode.
                                if (btn == btnTemp) {
                                    if (btnTemp.IsToggled) {
                                        shouldTriggerButtonPressedEvent = false;
                                    } else {
                                        shouldTriggerButtonPressedEvent = true;
                                    }
                                } else {
                                    btnTemp.IsToggled = false;
                                }
                            } else {
                                // In any other mode, each button in the scope gives true and no
                                // toggled state is changed.
                                shouldTriggerButtonPressedEvent = true;
                            }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(btn.Group))
                {
                    // With only a Group set, the event fires when the group lookup finds at least
                    // one button. Toggled states of other members are not changed here.
                    List<ButtonCS> listGroup = iflexCS.SurfaceCntrlLoader.
                                                       GetButtonsBy(GetBy.Group, btn.Group,
														 				StripeRowType.None);

                    if (listGroup != null && listGroup.Count > 0)
                    {
                        shouldTriggerButtonPressedEvent = true;
                    }
                }
                else
                {
                    // A toggle button with no group or scope always raises the event.
                    shouldTriggerButtonPressedEvent = true;
                }
            }
            else if(btn.HWMode == HWType.Modifier) {
                shouldTriggerButtonPressedEvent = true;
            }
            return shouldTriggerButtonPressedEvent;
        }

        /// <summary>
        /// Returns true as soon as any modifier button is both pressed and double punch enabled.
        /// This lets a plain button pick up double punch detection while such a modifier is held.
        /// </summary>
        internal bool GetDoublePunchedEnabledModifierBtn(IFlexCS iflexCS)
        {
            IEnumerable<ButtonCS> list = iflexCS.SurfaceCntrlLoader.GetButtonsBy(GetBy.Type, HWType.Modifier.ToString(),
                                                     StripeRowType.None);

            foreach (ButtonCS btn in list) {
                if(btn.IsBtnPressed && btn.IsDoublePunchEnabled) {
                    return true;
                }
            }
            return false;

        }
    }

    /// <summary>
    /// One physical button: its layout data from the constructor, its live press and toggle state,
    /// its colours, and the two debouncers that hold back presses and releases.
    /// </summary>
    public class ButtonCS : IBtnHardware, IHardware<bool>, IDisposable
    {
        /// <summary>
        /// Delay in milliseconds used by both debouncers. ButtonHandler compares press times
        /// against the same value, written there as 257d.
        /// </summary>
        public const int DoublePunchInterval = 257;
        /// <summary>
        /// Largest press duration that ButtonHandler.ButtonCSChanged accepts.
        /// </summary>
        public const double TolerateButtonDuration= 53333.5;

		private bool _TreatAsButton;
		private bool _TreatAsToggleButton;

        public event EventHandler<EventArgs<ButtonCS>> ButtonPressedChanged;

		public event EventHandler<EventArgs<ButtonCS>> ButtonPressedDurationChanged;

        public event EventHandler<EventArgs<ButtonCS>> ButtonLockedChanged;

        private bool isDisposed;
        /// <summary>
        /// Text flag from the layout data; IsDoublePunchEnabled reads it.
        /// </summary>
        private string _doublePunchEnabled = null;
        private bool _isBtnPressed;
        private bool _isToggled;
        private bool _shouldBlink;
        private bool _shouldBlinkUsingBtnColours = false;
        private bool _isDoublePunched;
        private bool _isLocked;
        private bool _shouldPulse;
        private bool _isBlank;

        #region Properties

        /// <summary>
        /// Surface set from the constructor's Owner item. ShouldPulse and UpdateButtonPress use it.
        /// </summary>
        public IFlexCS IFlexCs { get; private set; }

        public StripeRowType StripeRow { get; set; }

        public int Index { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Settable owner that IsLocked uses. The constructor does not assign it; only IFlexCs is
        /// set there.
        /// </summary>
        public IFlexCS Owner { get; set; }

        public HWType HWMode { get; set; }

        public bool IsLocked
        {
            get
            {
                return _isLocked;
            }
            set
            {
                // The rest runs only on a real change, so setting the same value twice raises no
                // event.
                if (_isLocked != value)
                {
                    _isLocked = value;
                    // On a FlexDual owner, a button that serves as a rotary's toggle button passes
                    // its lock state to that rotary.
                    if(Owner is FlexDual) {
                        Rotary rotary = Owner.SurfaceCntrlLoader.ListOfRotaries.Find(rot=> rot.RotTglBtn == this);
                        if(rotary != null) {
                            rotary.IsLocked = value;
                        }
                    }
                    // Raised with Owner as the sender, after any linked rotary has been updated.
                    OnButtonLockedChanged(Owner, new EventArgs<ButtonCS>(this));
                }
            }
        }

        public bool IsGetOutOfLockBtnModeBtn { get; set; }

        public bool IsGetOutOfLockAllModeBtn { get; set; }

        public string DoublePunchEnabled { 
            get {
                return _doublePunchEnabled;
            }
            set {
                _doublePunchEnabled = value;
            }
        }

        public bool IsDoublePunchEnabled
        {
            get
            { 
                // True only when the DoublePunchEnabled text matches "enabled" under FastEquals.
                return _doublePunchEnabled.FastEquals("enabled");
            }
        }

        public bool IsLongPressEnabled
        {
            get;
            set;
        }

        public bool? PreviousPressed { get; set; }

        public Action<IFlexCS, bool, bool, double, ButtonCS> BtnPressedAction { get; set; }

        /// <summary>
        /// Starts one year in the past, so the first press is always outside the double punch
        /// window.
        /// </summary>
        public DateTime TimerStarted { get; set; } = DateTime.UtcNow.AddYears(-1);

        /// <summary>
        /// True if you want to ignore press and main state is Press
        /// False if you want to ignore press and main state is UnPress
        /// </summary>
        public (bool IgnPress, bool IgnoredPressed) IgnorePress { get; set; }

        /// <summary>
        /// One dispatcher for presses and one for releases, so a release does not go through the
        /// same debouncer as a press.
        /// </summary>
        private DebounceDispatcher debounceBtnPressedTimer = new DebounceDispatcher();
        private DebounceDispatcher debounceBtnDePressedTimer = new DebounceDispatcher();
        
        public bool ShouldBlink
        {
            get
            {
                return _shouldBlink;
            }
            set
            {
                _shouldBlink = value;
            }
        }

        public bool ShouldBlinkUsingBtnColours
        {
            get
            {
                return _shouldBlinkUsingBtnColours;
            }
            set
            {
                _shouldBlinkUsingBtnColours = value;
            }
        }

        public bool SlowBlink { get; set; }

        public static bool? SlowBlinking { get; set; }

        public bool IsBlinking { get; set; }

		public bool ShouldPulse {
            get {
                return _shouldPulse;
            }
			set {
				// The stored value changes when it differs from the new one, or while the surface
				// is inside its config method, so setup can apply the value again. IsPulsing
				// always follows the stored value.
				if(_shouldPulse != value || IFlexCs.InsideSurfaceConfigMethod) {
					IsPulsing = _shouldPulse = value;
				}

				// Sends a message on every set, even when the value did not change. A pulsing
				// button sends a pulse message with ColourOn.
				if(IsPulsing) {
                    ProcessOutgoingMsgs.ProcessOutgoingMessage(IFlexCs, ProcessOutgoingMsgs.MsgType.pulse, Index, ColourOn);
                    return;
                } else if(Components.UI.Switcher.Switcher.bLoadedAllSwitcherPresetSpecial && IFlexCs.BtnColourScheme.IsSetupDefaultColours) {

                    // A button that is not pulsing gets its colour sent again only after the
                    // switcher presets are loaded and the default colour scheme is set up.
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage(IFlexCs, ProcessOutgoingMsgs.MsgType.rgb, (IHardware<bool>)this, true);

				}
			}
		}

		public bool IsPulsing { get; set; }

        public string ColourOn { get; set; }

        public string ColourOff { get; set; }

        public static bool Blink { get; set; }

        public string Group { get; set; }

        public string GroupScope { get; set; }

        public bool IgnBtnColour { get; set; }

        public Components.UI.Switcher.Column AttachedColumn { get; set; }

        public bool PreventManualTogglingOff
        {
            get;
            set;
        }

        public bool PreventManualTogglingOffButContinue { get; set; }

        /// <summary>
        /// When true, whether IsToggled or not, any press is treated as a button push
        /// </summary>
        public bool TreatAsButton
        {
            get
            {
                return _TreatAsButton;
            }

            set
            {
                if (_TreatAsButton != value)
                {
                    _TreatAsButton = value;
                }
            }
        }

        /// <summary>
        /// When true, whether IsToggled or not, any press is treated as a toggle button
        /// </summary>
        public bool TreatAsToggleButton
        {
            get { return _TreatAsToggleButton; }

            set
            {
                if (_TreatAsToggleButton != value)
                {
                    _TreatAsToggleButton = value;
                }
            }
        }

        public bool IsDoublePunched
        {
            get
            {
                // Returns false whenever double punch is disabled, whatever value was stored last.
                if(!IsDoublePunchEnabled)
                {
                    return false;
                }
                return _isDoublePunched;
            }
            set
            {
                if (_isDoublePunched != value)
                {
                    _isDoublePunched = value;
                }
            }
        }

        public bool IsBypassDoublePunchedEnabled { get; set; }

        public bool IsBtnPressed
        {
            get
            {
                return _isBtnPressed;
            }
            set
            {               
                _isBtnPressed = value;
            }
        } 

        public bool IsToggled
        {
            get
            {
                return _isToggled;
            }
            set
            {
                if (_isToggled != value)
                {
                    _isToggled = value;
                }
                // Any set of IsToggled, even to the same value, ends an ignore state in which both
                // IgnorePress flags are true. UpdateButtonPress drops presses until that happens.
                if (IgnorePress.IgnPress && IgnorePress.IgnoredPressed) {
                    IgnorePress = (false, false);
                }
            }
        }

        public bool IsBlank
        {
            get
            {
                return _isBlank;
            }
            set
            {
                if (_isBlank != value)
                {
                    _isBlank = value;
                }
            }
        }

        public double BtnPressedDuration { get; set; }

        private SurfaceModes _btnSurfModeWhilePressed = SurfaceModes.None;

        /// <summary>
        /// The surface mode recorded at the time of a press or release, for use once debounced
        /// actions run. It starts as None.
        /// </summary>
        public SurfaceModes SurfaceModeSnapshot
        {
            get
            {
                return _btnSurfModeWhilePressed;
            }
            set
            {
                if (value != _btnSurfModeWhilePressed)
                {
                    _btnSurfModeWhilePressed = value;
                }
            }
        }

        /// <summary>
        /// Locked by the button's action, so actions on this button run one at a time, whether they
        /// come from the handler or from a debouncer.
        /// </summary>
        public object LockObj { get; set; } = new object();

        #endregion


        /// <summary>
        /// Takes the layout data as one tuple, and the JSON item holds the optional feature flags.
        /// </summary>
        public ButtonCS((IFlexCS Owner, int? StripeRow, int Index, string Name, string Group, string GroupScope, HWType HWMode, (string DoublePunchEnabled, bool IgnBtnColour, bool IsLongPressEnabled, bool ShouldPulse) JSON) btnInfo)
        {
            // Assigned first, because the ShouldPulse setter at the end reads IFlexCs and Index.
            IFlexCs = btnInfo.Owner;
            // The row number is cast straight to the enum, and a null row becomes None.
            StripeRow = StripeRow = btnInfo.StripeRow.HasValue ? (StripeRowType)Enum.ToObject(typeof(StripeRowType), btnInfo.StripeRow.Value) : StripeRowType.None;
            Index = btnInfo.Index;
            Name = btnInfo.Name;
            Group = btnInfo.Group;
            GroupScope = btnInfo.GroupScope;
            IgnBtnColour = btnInfo.JSON.IgnBtnColour;
            IsLongPressEnabled = btnInfo.JSON.IsLongPressEnabled;
            HWMode = btnInfo.HWMode;
            DoublePunchEnabled = btnInfo.JSON.DoublePunchEnabled;
            // Setting this here already sends a pulse or colour message through the setter.
            ShouldPulse = btnInfo.JSON.ShouldPulse;

        }
        /// <summary>
        /// Clears only the hardware type and duration. With HWType.None, ValidateButtonPress
        /// returns false for this button.
        /// </summary>
        public void Reset()
        {
            HWMode = HWType.None;
            BtnPressedDuration = 0;
        }

        /// <summary>
        /// Stores the new pressed state and the new toggle state, and returns true when the change
        /// should count as a press. triggerEvent is the result of ValidateButtonPress.
        /// </summary>
        internal bool UpdateButtonPress(bool pressed, double duration, bool triggerEvent = true)
        {
            // Presses are dropped while both IgnorePress flags are set; only a set of IsToggled
            // clears them.
            if(IgnorePress.IgnPress && IgnorePress.IgnoredPressed) {
                return false;
            }

			// Repeats the key check from ValidateButtonPress for toggle buttons without a group
			// scope, so a toggle with no mapped key in the current mode changes no state.
			if(HWMode == HWType.ToggleButton &&			   
			   string.IsNullOrEmpty(GroupScope) &&
			   IFlexCs.SurfaceMode != SurfaceModes.Default) {

				if(IFlexCs is IShortCutProcessing processor) {
					if(processor.ShrtcutMappings.ShortcutMappings.GetKeyData(Index, IFlexCs.SurfaceMode, HWMode, Bank.Bank1, false) == null) {
						return false;
					}
				}
			}
			// Past the checks, any ignore state is cleared before the new state is stored.
			IgnorePress = (false, false);
            IsBtnPressed = pressed;
            bool triggered = false;

            if ( !PreventManualTogglingOffButContinue ) {
                // With PreventManualTogglingOff, a toggled button cannot be turned off by a press,
                // and false is returned after IsBtnPressed has been updated.
                if(PreventManualTogglingOff && IsToggled) {
                    return false;
                }

                // Toggle buttons flip on a triggered press and keep their state on release. For
                // example, off, then press, gives on; release keeps it on; the next press turns it
                // off. Other hardware types are always left untoggled.
                if(!TreatAsToggleButton && !TreatAsButton)
					IsToggled = HWMode == HWType.ToggleButton ? triggerEvent && IsBtnPressed ? !_isToggled : _isToggled : false;
            }

            // Every path that reaches this point returns true, whatever ValidateButtonPress
            // returned.
            triggered = true;

            BtnPressedDuration = duration;

            return triggered;
        }

        /// <summary>
        /// Stores the duration without touching the pressed or toggled state.
        /// </summary>
        internal void UpdateButtonDuration(double duration)
        {
            BtnPressedDuration = duration;
        }

        /// <summary>
        /// The value that shortcuts read: the toggled state for toggle buttons, and the live
        /// pressed state for every other type.
        /// </summary>
        public bool GetShortCutValue()
        {
            if(HWMode != HWType.ToggleButton) {
                return IsBtnPressed;
            } else {
                return IsToggled;
            }
        }

        #region Button Press or Depress Delay
        /// <summary>
        /// Passes the press action to the press debouncer with DoublePunchInterval as the delay,
        /// and unpacks the tuple into the action's five arguments.
        /// </summary>
        internal bool DelayButtonPressed((IFlexCS, bool, bool, double, ButtonCS) BtnInfo)
        {
            debounceBtnPressedTimer.Debounce(DoublePunchInterval, (i, b1, b2, d, btn) => {
                BtnPressedAction(i, b1, b2, d, btn);
            }, BtnInfo.Item1, BtnInfo.Item2, BtnInfo.Item3, BtnInfo.Item4, BtnInfo.Item5);
            // Always true; ButtonHandler returns as soon as it sees this.
            return true;
        }

        /// <summary>
        /// Same as DelayButtonPressed, but for releases through the release debouncer.
        /// </summary>
        internal bool DelayButtonDePressed((IFlexCS, bool, bool, double, ButtonCS) BtnInfo)
        {


            debounceBtnDePressedTimer.Debounce(DoublePunchInterval, (i, b1, b2, d, btn) => {
                BtnPressedAction(i, b1, b2, d, btn);
            }, BtnInfo.Item1, BtnInfo.Item2, BtnInfo.Item3, BtnInfo.Item4, BtnInfo.Item5);
            return true;
        }

        #endregion

        /// <summary>
        /// These raisers do nothing when there are no subscribers.
        /// </summary>
        internal void OnButtonPressed(IFlexCS iflex, EventArgs<ButtonCS> bpea)
        {
            ButtonPressedChanged?.Invoke(iflex, bpea);
        }

        internal void OnButtonPressedDurationChanged(IFlexCS iflex, EventArgs<ButtonCS> bpea)
        {
            ButtonPressedDurationChanged?.Invoke(iflex, bpea);
        }

        internal void OnButtonLockedChanged(IFlexCS iflex, EventArgs<ButtonCS> bpea)
        {
            ButtonLockedChanged?.Invoke(iflex, bpea);
        }

        #region IDisposable

        /// <summary>
        /// Only marks the object as disposed; later calls return early.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
        }


        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Stops the finalizer from running after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
        #endregion

        //Run when the garbage collector cleans this up
        ~ButtonCS()
        {
            // The finalizer passes false, so it goes through the same single-run path as Dispose.
            Dispose(false);
        }
    }
}
