using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Windows.Input;
using System.Windows;
using System.Collections;
using System.Collections.Concurrent;
using System.Windows.Controls;
using Components.UI.Controls;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Components.UI.Shortcuts;
using static Modules.UI.Shortcut_Delegates.NxGenCS.VUMeters;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using Components.UI.Switcher.Models;
using Components.UI.AudioMixer;
using Components.UI.PTZ;
using Components.UI.Switcher.Entities;
using Components.UI.PTZ.Models;
using Modules.UI.Shortcut_Delegates.NxGenCS;
using Framework.UI;
using Framework.UI.Localization;
using System.Diagnostics;
using Components.UI.Record;
using Components.UI.Record.Models;
using Modules.UI.OutputConfig;
using Components.UI.Controls.Utilities;
using ColumnType = Components.UI.Switcher.Interfaces.Constants.ColumnType;
using BtnProcess = Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS.BtnProcess;
using SurfaceModes = Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS.SurfaceModes;
using Layers = Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS.Layers;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
    /// Works on the surface through two views of one object: the base class's TheIflexCS interface
    /// and the concrete NxGenCS held in _nxGenCS. The handlers below reach NxGenCS members such as
    /// BankMode, IsShiftPressed and the joystick helpers directly.
    /// </summary>
    public class ShortcutGenerator : AbstractShortcutGenerator, IShortcutGenerator
    {
        /// <summary>
        /// Same instance as TheIflexCS, cast once in the constructor. Passing an IFlexCS that is
        /// not an NxGenCS makes that cast throw InvalidCastException before any handler is
        /// attached.
        /// </summary>
        private NxGenCS _nxGenCS;
        /// <summary>
        /// Passed to BtnColourScheme.UpdateButtonStatesFromLayer. Reset follows a rocker reset,
        /// Main follows a DSK delegate button press, and Normal follows any other joystick mode
        /// change that leaves something other than the default tuple.
        /// </summary>
        public enum LayerSelection { Normal, Main, Reset, None }
        /// <summary>
        /// SetIris passes Exposure to SetExposureOrFocus to choose which camera setting to change.
        /// </summary>
        public enum SetCamera { Focus, Exposure, None}

        /// <summary>
        /// DSK delegate flags gathered while DSK buttons in the joystick delegate row are pressed
        /// and released. Each change is passed by value to the debounced callback, which applies
        /// the set and puts this field back to None.
        /// </summary>
        private JoystickMode.JoystickRockerDelegates _incJrd = JoystickMode.JoystickRockerDelegates.None;

        /// <summary>
        /// Static, yet the constructor assigns a new object to it, so every new instance replaces
        /// the one held before.
        /// </summary>
        private static object _lockObject;
        /// <summary>
        /// Last T-bar reading passed to the T-bar handler. Starting at double.MaxValue makes the
        /// first real reading differ, so it is always forwarded. Repeated equal readings are
        /// dropped.
        /// </summary>
        private double _prvTBarValue;
        /// <summary>
        /// True after a double-punch talkback press ends with the button left blinking, and null
        /// otherwise. The next double punch reads it to decide whether talkback turns off
        /// (non-null) or on (null).
        /// </summary>
        private bool? global_is_skype_talkback;

        /// <summary>
        /// Press duration stored by the beginning call of a press on a long-press capable button.
        /// The ending call compares it with ToleranceButtonDuration and then sets it back to null.
        /// The mute, gain mute, mic config and saved non-fade transition buttons all share this one
        /// field.
        /// </summary>
        private double? _btnDuration;
        /// <summary>
        /// Keeps the long-hold layout switch from being applied more than once during one hold. It
        /// is cleared at the end of every press.
        /// </summary>
        private bool _preventMultipleCalls = false;
        /// <summary>
        /// Boundary between a short press and a long hold. It is compared with BtnPressedDuration
        /// in the same units that property reports. A stored duration below it at release runs the
        /// button's own action. A larger duration seen on a repeated beginning call switches the
        /// layout mode instead.
        /// </summary>
        public const double ToleranceButtonDuration = 333.53;
        /// <summary>
        /// Source column ids per bank, in surface button order, shared by every instance. Button k
        /// of the current bank resolves to the k-th id in its list. The indexer throws
        /// KeyNotFoundException for a bank that was never added.
        /// </summary>
        private static ConcurrentDictionary<NxGenCS.Bank, List<string>> _defaultSwitcherButtonMappings;
        
        /// <summary>
        /// Folds a quick run of DSK delegate button changes into one main-source selection. It runs
        /// on the application dispatcher.
        /// </summary>
        private Components.UI.Controls.Utilities.DebounceDispatcher debounceMainKeyersTimer = new Components.UI.Controls.Utilities.DebounceDispatcher();
        
        /// <summary>
        /// Returns a new Dictionary on each read, but the List values are the same instances held
        /// in the static table. Changing a list through this property changes the shared mapping.
        /// </summary>
        public Dictionary<NxGenCS.Bank, List<string>> SwitcherButtonMappings
        {
            get
            {
                // ToDictionary throws ArgumentNullException when SetBankToSwitcherButtonMappings
                // has not yet run and the static table is still null.
                return _defaultSwitcherButtonMappings.ToDictionary(kv =>kv.Key, kv => kv.Value);
            }
        }

        /// <summary>
        /// Hardware events can arrive as soon as the subscriptions below are made. The handlers
        /// reach TheShortcuts through TriggerShortcut paths, and it is only assigned after the last
        /// subscription.
        /// </summary>
        public ShortcutGenerator(IFlexCS nXgENcs) : base()
        {
            // The cast must succeed because most of the dispatch code uses NxGenCS-only members.
            _nxGenCS = (NxGenCS)nXgENcs;
            this.TheIflexCS = nXgENcs;
            _lockObject = new object();
            // Sentinel value so that the first T-bar reading always counts as a change.
            _prvTBarValue = double.MaxValue;
            this.TheIflexCS.SurfaceCntrlLoader.AnyAnalogHasChanged += new EventHandler<EventArgs<Analog>>(_nXgENcs_AnalogHasChanged);
            // Two handlers listen to the same button event. This one routes every button through
            // ShortcutHandler, and the next one adds Shift-specific handling.
            this.TheIflexCS.SurfaceCntrlLoader.AnyButtonPressedChanged += new EventHandler<EventArgs<ButtonCS>>(_nXgENcs_ButtonPressedChanged1);
            this.TheIflexCS.SurfaceCntrlLoader.AnyButtonPressedChanged += new EventHandler<EventArgs<ButtonCS>>(_nxGenCS_ButtonPressedChanged3);
            this.TheIflexCS.SurfaceCntrlLoader.AnyButtonPressedDurationChanged += new EventHandler<EventArgs<ButtonCS>>(_nXgENcs_ButtonPressedDurationChanged);
            this.TheIflexCS.SurfaceCntrlLoader.AnyRotaryHasChanged += new EventHandler<EventArgs<Rotary>>(_nXgENcs_RotaryHasChanged);
            // The shortcut registry used by all trigger and state reads in this class.
            this.TheShortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
        }


        /// <summary>
        /// The first call builds the static table from this instance's TheIflexCS. Later calls
        /// clear the table and refill it from the iflexcs argument, keeping only each column's Id
        /// in its original order. For example, a bank whose columns have ids IN1 and IN2 maps to
        /// the list [IN1, IN2].
        /// </summary>
        public void SetBankToSwitcherButtonMappings(IFlexCS iflexcs)
        {
            if (_defaultSwitcherButtonMappings == null)
            {
                _defaultSwitcherButtonMappings = new ConcurrentDictionary<NxGenCS.Bank, List<string>>(this.TheIflexCS.SwitcherRowMappings.SwitcherButtonMappingsPerBank
                    .ToDictionary(kv => kv.Key, kv => kv.Value.Select(col => col.Id).ToList()));
            }
            else
            {
                // Clearing first drops banks that no longer exist in the new mapping, so stale
                // banks do not remain.
                _defaultSwitcherButtonMappings.Clear();
                iflexcs.SwitcherRowMappings.SwitcherButtonMappingsPerBank.ForEach(kv =>
                {
                    _defaultSwitcherButtonMappings.AddOrUpdateList(kv.Key, kv.Value.Select(col => col.Id).ToList(), true);
                });
            }
        }

        /// <summary>
        /// Knob turns are passed on as double-valued hardware. The state UI is set up on demand by
        /// whichever kind of control changes first.
        /// </summary>
        private void _nXgENcs_RotaryHasChanged(object sender, EventArgs<Rotary> e)
        {
            if (!this.TheIflexCS.TheStateUIChanges.IsInitStateUIChanges)
            {
                this.TheIflexCS.TheStateUIChanges.InitStateUIChanges();
            }
            ShortcutHandler.HWHasChanged<double>(this.TheIflexCS, e.ItemChanged);
        }

        private void _nXgENcs_ButtonPressedDurationChanged(object sender, EventArgs<ButtonCS> e)
        {
        }

        /// <summary>
        /// General button handler. It passes the button as bool-valued hardware after making sure
        /// the state UI has been set up.
        /// </summary>
        private void _nXgENcs_ButtonPressedChanged1(object sender, EventArgs<ButtonCS> e)
        {
            if (!this.TheIflexCS.TheStateUIChanges.IsInitStateUIChanges)
            {
                this.TheIflexCS.TheStateUIChanges.InitStateUIChanges();
            }
            ShortcutHandler.HWHasChanged<bool>(this.TheIflexCS, e.ItemChanged);
        }

        /// <summary>
        /// Analog changes (joystick, T-bar and the like) are passed on as int-valued hardware,
        /// after the same lazy state UI setup.
        /// </summary>
        private void _nXgENcs_AnalogHasChanged(object sender, EventArgs<Analog> e)
        {
            if (!this.TheIflexCS.TheStateUIChanges.IsInitStateUIChanges)
            {
                this.TheIflexCS.TheStateUIChanges.InitStateUIChanges();
            }
            ShortcutHandler.HWHasChanged<int>(this.TheIflexCS, e.ItemChanged);
        }

        /// <summary>
        /// Reacts only to the control named "shift". Pressing it republishes the current joystick
        /// delegate flags. Releasing it, when follow preview is off, sends joystick delegate flags
        /// 1 and stops layer B from blinking.
        /// </summary>
        private void _nxGenCS_ButtonPressedChanged3(object sender, EventArgs<ButtonCS> e)
        {
            var btn = e.ItemChanged;
            if (btn != null 
                && ControlsHelper.FastEquals(btn.Name, "shift")
                )
            {
                if (btn.IsBtnPressed)
                {
                    SetShiftTransDelegates();
                }
                else
                {
                    if(!this.TheIflexCS.IsFollowPreview)
                        this.TheShortcuts.TriggerShortcut("joystick_delegate_flags", 1);
                    this.TheIflexCS.BtnColourScheme.LayerBShouldBlink(false);
                }
            }
        }
       
        /// <summary>
        /// Main dispatcher for one mapped control event. inc_shortcut replaces the map's shortcut
        /// name when given, and PartialShortCutProcessing uses this to send expanded names.
        /// btnProcess tells whether this is the beginning or the ending call of a press. Long-press
        /// buttons rely on getting both calls, in that order, to fill and then consume
        /// _btnDuration. Several Custom tests read shortcut_Map.shortcut rather than the chosen
        /// name, so for those entries an inc_shortcut does not change which branch runs.
        /// </summary>
        public void ShortCutProcessing<T>(IHardware<T> ihw, SurfaceConfigEntry config_Entry, shorcut_map shortcut_Map, string inc_shortcut="", BtnProcess btnProcess = BtnProcess.ProcessBeginningBtnPress) where T: struct
        {
            #region Operative != "None"
            var index = ihw.Index;
            var hwMode = ihw.HWMode;
            var surfaceMode = this.TheIflexCS.SurfaceMode;
            var stripe = this.TheIflexCS.StripeMode;
            var dskKeyDelegates = _nxGenCS.FlexCSDskKeyRowDelegates;
            
            // An empty or null override falls back to the shortcut named in the map entry.
            string shortcut = string.IsNullOrEmpty(inc_shortcut) ? shortcut_Map.shortcut : inc_shortcut;
            #region AbstractShorcutMappings.ShortcutType.Custom
            // A bank chosen temporarily through AltBankMode takes precedence over the committed
            // BankMode for every source lookup in this call. With AltBankMode at BankNone, the
            // committed bank is used.
            var defaultBank = _nxGenCS.AltBankMode== NxGenCS.Bank.BankNone? _nxGenCS.BankMode : _nxGenCS.AltBankMode;
            if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Custom)
            {
                // This test stands on its own, outside the else-if chain. After the stripe is set,
                // the chain below is still checked for the same map entry.
                if (ControlsHelper.FastEquals(shortcut_Map.shortcut, "select_mame"))
                {
                    // The beginning call selects the stripe, and the ending call runs the
                    // follow-up checks in SetStripePost.
                    SetStripe(config_Entry.InternalIndex, btnProcess);
                }
                if (ControlsHelper.FastEquals(shortcut_Map.shortcut, "select_layer"))
                {
                    // Uses the entry's index, not InternalIndex, to choose which stripe's layer
                    // mode changes.
                    _nxGenCS.SetLayerModePerStripe(config_Entry.index);
                }
                else if (ControlsHelper.FastEquals(shortcut_Map.shortcut, "select_bank"))
                {
                    // Holding Alt on a program row button jumps straight to the bank at that
                    // button's position. Alt presses from buttons in other rows do nothing.
                    if (_nxGenCS.IsAltPressed)
                    {
                        if (ControlsHelper.FastEquals(config_Entry.group_scope, "prgrow"))
                        {
                            _nxGenCS.SetBank(config_Entry.InternalIndex);
                        }
                    }
                    else
                    {
                        IEnumerable<NxGenCS.Bank> banks_list;
                        if (_nxGenCS.IsShiftPressed)
                        {
                            // Shift reverses the order of allowed banks, so the stepping below
                            // moves backward through the banks.
                            banks_list = _nxGenCS.SwitcherRowMappings.GetBanksAllowed().ToArray().Reverse();
                        }
                        else
                        {
                            banks_list = _nxGenCS.SwitcherRowMappings.GetBanksAllowed();
                        }

                        // A double punch commits the next bank with SetBank. A single press only
                        // sets AltBankMode and refreshes the LCD and stripe buttons, leaving
                        // BankMode unchanged.
                        if (shortcut_Map.double_punch)
                        {
                            // Wrap-around case. SetBank takes an index into the allowed list in
                            // its normal order, so without Shift it wraps to index 0, the first
                            // bank. With Shift it wraps to Count minus 1, the last bank. Example
                            // with allowed [A,B,C]: no Shift and BankMode C gives index 0 (A).
                            // With Shift the order is [C,B,A], so BankMode A is last and gives
                            // index 2 (C).
                            if (_nxGenCS.BankMode == banks_list.Last())
                            {
                                _nxGenCS.SetBank(_nxGenCS.IsShiftPressed ? banks_list.Count() - 1 : 0);
                            }
                            else
                            {
                                // Finds the bank that follows the current one in the order used
                                // and commits it by its index in the normal order. Example:
                                // allowed [A,B,C] with Shift gives [C,B,A], so BankMode B moves to
                                // A at index 0. If BankMode is not in the list at all, nothing is
                                // set.
                                bool foundCurrentBank = false;
                                foreach (var bank in banks_list)
                                {
                                    if (_nxGenCS.BankMode == bank)
                                    {
                                        foundCurrentBank = true;    
                                    }
                                    else if (foundCurrentBank)
                                    {
                                        _nxGenCS.SetBank(_nxGenCS.SwitcherRowMappings.GetBanksAllowed().IndexOf(bank));
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Steps from BankMode, not from AltBankMode, so the alternate bank set
                            // here is always the neighbour of the committed bank in the order
                            // used.
                            if (_nxGenCS.BankMode == banks_list.Last())
                            {
                                _nxGenCS.AltBankMode = banks_list.First();
                            }
                            else
                            {
                                bool foundCurrentBank = false;
                                foreach (var bank in banks_list)
                                {
                                    if (_nxGenCS.BankMode == bank)
                                    {
                                        foundCurrentBank = true;
                                    }
                                    else if (foundCurrentBank)
                                    {
                                        _nxGenCS.AltBankMode = bank;
                                        break;
                                    }
                                }
                            }
                            // Button labels and stripe colours change with the alternate bank, so
                            // both must be redrawn after AltBankMode changes.
                            _nxGenCS.LcdDispMan.UpdateSwitcherButtons(true);
                            _nxGenCS.BtnColourScheme.SetStripeButtonStates();
                        }
                    }
                }
                else if (ControlsHelper.FastEquals(shortcut, "joystick_delegate_flags"))
                {
                    // Only acts when a preview input is being followed or the camera selection is
                    // set to main. Otherwise joystick delegate buttons have nothing to target.
                    this._nxGenCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out var inputBtnName, out var inputColumn);
                    if (!string.IsNullOrEmpty(inputBtnName) || _nxGenCS.IsSelectCamSetToMain)
                    {
                        // Item4 of the returned tuple holds the joystick rocker delegate flags for
                        // the target. The target key is "Main" when main is selected.
                        var joyRsrJrdXModeY = _nxGenCS.TheJoystickMode.GetJoystickDelegateAndMode(
                            _nxGenCS.IsSelectCamSetToMain ? "Main" :
                            inputBtnName);
                        // The last n of the 16 buttons in this row act as DSK delegate buttons.
                        // For example, if MainNumDSKs were 4, buttons 12 to 15 would be DSK
                        // buttons and 0 to 11 would set joystick modes.
                        int buttonCount = 16;
                        int n = Versioning.MainNumDSKs;
                        // A press on the button whose index equals the count DeconstructFlagsV
                        // returns for the current delegate flags resets the rocker. It runs each
                        // shortcut generated for rocker_position_z on the target ("main" or the
                        // followed column) and then redraws the buttons in Reset state.
                        if (ControlsHelper.DeconstructFlagsV(joyRsrJrdXModeY.Item4).Count == config_Entry.InternalIndex)
                        {
                            foreach (var evArgs in _nxGenCS.TheJoyRockerShortcutGenerator.GenerateShortcut("rocker_position_z", _nxGenCS.IsSelectCamSetToMain ? "main" : inputColumn.Id, true))
                            {
                                if (evArgs is object && !string.IsNullOrEmpty(evArgs.ShortcutName))
                                {
                                    TheShortcuts.TriggerShortcut(evArgs.ShortcutName, evArgs);
                                }
                            }
                            _nxGenCS.BtnColourScheme.UpdateButtonStatesFromLayer(LayerSelection.Reset);
                        }
                        else if (Enumerable.Range(buttonCount - n, n).Contains(config_Entry.InternalIndex))
                        {
                            // innerIndex is the button's position inside the DSK range, so the
                            // first DSK button maps to Dsk1, the second to Dsk2, and so on up to
                            // Dsk4. For example, with n = 4, button 14 has innerIndex 2 and
                            // toggles Dsk3. A held button sets its flag and a released button
                            // clears it, so _incJrd follows which DSK buttons are down.
                            int innerIndex = 0;
                            ControlsHelper.ForEach(Enumerable.Range(buttonCount - n, n), buttonIndex => {
                                if(buttonIndex == config_Entry.InternalIndex)
                                {
                                    if(innerIndex == 0)
                                    {
                                        var config_BtnDSk = _nxGenCS.SurfaceCntrlLoader.GetBtnCS(config_Entry.index);
                                        if (config_BtnDSk != null && config_BtnDSk.IsBtnPressed)
                                        {
                                            _incJrd |= JoystickMode.JoystickRockerDelegates.Dsk1;
                                        }
                                        else
                                        {
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk1;
                                        }
                                    }

                                    if (innerIndex == 1)
                                    {
                                        var config_BtnDSk = _nxGenCS.SurfaceCntrlLoader.GetBtnCS(config_Entry.index);
                                        if (config_BtnDSk != null && config_BtnDSk.IsBtnPressed)
                                        {
                                            _incJrd |= JoystickMode.JoystickRockerDelegates.Dsk2;
                                        }
                                        else
                                        {
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk2;
                                        }
                                    }

                                    if (innerIndex == 2)
                                    {
                                        var config_BtnDSk = _nxGenCS.SurfaceCntrlLoader.GetBtnCS(config_Entry.index);
                                        if (config_BtnDSk != null && config_BtnDSk.IsBtnPressed)
                                        {
                                            _incJrd |= JoystickMode.JoystickRockerDelegates.Dsk3;
                                        }
                                        else
                                        {
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk3;
                                        }
                                    }

                                    if (innerIndex == 3)
                                    {
                                        var config_BtnDSk = _nxGenCS.SurfaceCntrlLoader.GetBtnCS(config_Entry.index);
                                        if (config_BtnDSk != null && config_BtnDSk.IsBtnPressed)
                                        {
                                            _incJrd |= JoystickMode.JoystickRockerDelegates.Dsk4;
                                        }
                                        else
                                        {
                                            _incJrd &= ~JoystickMode.JoystickRockerDelegates.Dsk4;
                                        }
                                    }

                                    // Background is always taken out, so a selection made from DSK
                                    // buttons never includes the background delegate.
                                    _incJrd &= ~JoystickMode.JoystickRockerDelegates.Bkgd;

                                    // Pauses an attached debugger when no DSK flag remains, for
                                    // example after the last held DSK button is released. Without
                                    // a debugger attached, this does nothing.
                                    if (_incJrd == JoystickMode.JoystickRockerDelegates.None && System.Diagnostics.Debugger.IsAttached)
                                    {
                                        System.Diagnostics.Debugger.Break();
                                    }
                                    // The callback gets the flag set as it was at this call. It
                                    // moves the surface to the main keyer stripe by running both
                                    // halves of SetStripe when it is not there already, marks main
                                    // as selected, applies the flags through SetSelectSrcMain, and
                                    // then clears _incJrd.
                                    debounceMainKeyersTimer.Debounce(
                                        777, (JoystickMode.JoystickRockerDelegates incJrd) => {
                                        if (_nxGenCS.StripeMode != Stripe.MainKeyer)
                                        {
                                            SetStripe(0, BtnProcess.ProcessBeginningBtnPress);
                                            SetStripe(0, BtnProcess.ProcessEndingBtnPress);
                                        }
                                        _nxGenCS.IsSelectCamSetToMain = true;
                                        SetSelectSrcMain(incJrd);
                                        _incJrd = JoystickMode.JoystickRockerDelegates.None;
                                    }, _incJrd, System.Windows.Threading.DispatcherPriority.Normal, Application.Current.Dispatcher);
                                }
                                innerIndex++;
                            });
                            
                            // Button colours are updated at once, without waiting for the
                            // debounced selection, using the Main layer and this button's index.
                            _nxGenCS.BtnColourScheme.UpdateButtonStatesFromLayer(LayerSelection.Main,config_Entry.InternalIndex);
                        }
                        else
                        {
                            // Any other button sets a joystick mode directly. The colours are
                            // redrawn only when the returned tuple differs from the default (None,
                            // PosScale, PosScale, None), compared with value tuple equality.
                            var incomingJrd = _nxGenCS.TheJoystickMode.SetJoystickModeDelegates(config_Entry.InternalIndex);
                            if (incomingJrd != (JoystickMode.JoystickRockerDelegates.None,
                                JoystickMode.Mode.PosScale, JoystickMode.Mode.PosScale,
                                JoystickMode.JoystickRockerDelegates.None))
                            {
                                _nxGenCS.BtnColourScheme.UpdateButtonStatesFromLayer(LayerSelection.Normal);
                            }
                        }
                    }
                }
                else if (config_Entry.group == "transdelegates")
                {
                    if (shortcut_Map.double_punch)
                    {
                        ProcessDoublePunchTransDelegates(config_Entry, shortcut);
                    }
                    else
                    {
                        if(_nxGenCS.SurfaceMode != NxGenCS.SurfaceModes.SelectCam)
                            ProcessTransDelegates(config_Entry, shortcut);
                    }
                }
                else if (ControlsHelper.FastEquals(shortcut, "dskkey_delegate_flags"))
                {
                    // Writes InternalIndex to the trace listeners, with the shortcut name as the
                    // category.
                    Trace.WriteLine(config_Entry.InternalIndex, shortcut);
                    _nxGenCS.SetDskKeyDelegate(config_Entry.InternalIndex);
                }
                else
                {
                    // Grab plus a grab_still button picks a still source. A fixed shortcut_value
                    // wins. Otherwise the button's position in the current bank's source list is
                    // used, and a position past the end of that list sends nothing.
                    if (_nxGenCS.IsGrabPressed && shortcut.Equals("grab_still"))
                    {
                        string sourceStill = string.Empty;
                        bool hasStillSource = true;
                        if (string.IsNullOrEmpty(shortcut_Map.shortcut_value))
                        {
                            if (config_Entry.InternalIndex < _defaultSwitcherButtonMappings[defaultBank].Count)
                            {
                                sourceStill = _defaultSwitcherButtonMappings[defaultBank].ElementAt(config_Entry.InternalIndex);
                            }
                            else
                            {
                                hasStillSource = false;
                            }
                        }
                        else
                        {
                            sourceStill = shortcut_Map.shortcut_value;
                        }
                        if (hasStillSource)
                        {
                            var evArgs = new ShortcutEventArgs { ShortcutName = shortcut };
                            // Maps the source id to the name the still shortcut expects. Ids
                            // starting with "V" have every "V" replaced by "me". Ids starting with
                            // "BFR" have it replaced by "framebuffer". Any other id is only
                            // lowercased. Examples: V1 becomes me1, BFR2 becomes framebuffer2, and
                            // IN3 becomes in3.
                            evArgs.SetValue("sources", sourceStill.StartsWith("V") ? sourceStill.Replace("V", "me") : sourceStill.StartsWith("BFR")? sourceStill.Replace("BFR", "framebuffer") : sourceStill.ToLower());
                            TheShortcuts.TriggerShortcut(evArgs.ShortcutName, evArgs);
                        }
                    }
                    else if (_nxGenCS.IsReplayPressed)
                    {
                        // Replay plus a source button plays the enabled replay source at the
                        // button's position. shortcut_value must be "True" or "False" for
                        // Boolean.Parse. The payload looks like name:<source>|replay:True, with
                        // |dur_factor:2 added on a double punch. Buttons past the end of the list,
                        // or an empty list, send nothing.
                        var textReplayList = _nxGenCS.GetListOfEnabledInstantReplaySources();
                        if (textReplayList.Count != 0)
                        {
                            bool double_punch = shortcut_Map.double_punch;
                            bool play_single_channel = Boolean.Parse(shortcut_Map.shortcut_value);

                            string source = string.Empty;
                            if (config_Entry.InternalIndex < textReplayList.Count)
                            {
                                source = textReplayList.ElementAt(config_Entry.InternalIndex).ToLower().RemoveWhitespaceFast();
                                var playin = "name:" + source + "|replay:" + play_single_channel.ToString() + (double_punch ? "|dur_factor:2" : string.Empty);
                                TheShortcuts.TriggerShortcut(shortcut, playin);
                            }
                        }
                    }
                    else if (ControlsHelper.FastEquals(shortcut_Map.suffix_shortcut, "_show_on_switcher"))
                    {
                        // The shortcut name is built from the current replay clip destination
                        // state. Nothing is sent unless that state is a string.
                        if (TheShortcuts.GetState("replay_clip_destination") is string instantReplayDest)
                        {
                            var evArgs = new ShortcutEventArgs { ShortcutName = instantReplayDest + "_show_on_switcher" };
                            TheShortcuts.TriggerShortcut(evArgs.ShortcutName, evArgs, false);
                        }
                    }
                    else if (_nxGenCS.IsSetPressed)
                    {
                        // Set plus a button with a numeric shortcut_value switches the media bin
                        // delegate to that set number. A non-numeric value makes Int32.Parse
                        // throw.
                        if (shortcut_Map.shortcut_value != null)
                        {
                            int setIndex = Int32.Parse(shortcut_Map.shortcut_value);
                            _nxGenCS.SetMediaBinDelegates(setIndex, false);
                        }
                    }
                    else if (config_Entry.group == "mediaplayer")
                    {
                        // Autoplay shortcuts carry the control's current value. Other media player
                        // shortcuts are sent without a value.
                        if (shortcut.Contains("autoplay"))
                        {
                            T value = ihw.GetShortCutValue();
                            TheShortcuts.TriggerShortcut(shortcut, value);
                        }
                        else
                        {
                            TheShortcuts.TriggerShortcut(shortcut);
                        }
                    }
                    else if (ControlsHelper.FastEquals(shortcut_Map.suffix_shortcut, "_ftb_auto"))
                    {
                        // Reads the state of the matching blink shortcut, found by replacing
                        // "auto" with "blink" (for example x_ftb_auto becomes x_ftb_blink). The
                        // auto shortcut fires only when that state is the boolean true. Any other
                        // state, including none, calls BlinkShift instead.
                        object value = TheShortcuts.GetState(shortcut.Replace("auto", "blink"));
                        bool blinkShift = value is bool blinking ? blinking : false;
                        if ((value is bool) && blinkShift)
                        {
                            TheShortcuts.TriggerShortcut(shortcut);
                        }
                        else
                        {
                            this._nxGenCS.BtnColourScheme.BlinkShift();
                        }
                    }
                    else if (ControlsHelper.FastEquals(shortcut_Map.shortcut, "record_toggle"))
                    {
                        // While the record state is the integer 1, the press only calls BlinkShift
                        // and returns without toggling. Otherwise the numeric shortcut_value is
                        // sent as the effect.
                        object value = TheShortcuts.GetState("record_toggle");
                        if (value is int state2)
                        {
                            if (state2 == 1)
                            {
                                this._nxGenCS.BtnColourScheme.BlinkShift();
                                return;
                            }
                        }
                        int effect = Int32.Parse(shortcut_Map.shortcut_value);
                        TheShortcuts.TriggerShortcut(shortcut, effect);
                    }
                    else if (ControlsHelper.FastEquals(shortcut_Map.shortcut, "streaming_toggle"))
                    {
                        // Same guard as recording. A streaming state of 1 calls BlinkShift and
                        // returns, and otherwise the parsed id is sent.
                        object value = TheShortcuts.GetState("streaming_toggle");
                        if (value is int state1 && state1 == 1)
                        {
                            this._nxGenCS.BtnColourScheme.BlinkShift();
                            return;
                        }
                        int id = Int32.Parse(shortcut_Map.shortcut_value);
                        TheShortcuts.TriggerShortcut(shortcut, id);
                    }
                    //if shortcut name is flex_value, then it means the T bar
                    else if (ControlsHelper.FastEquals(shortcut, "flex_value"))
                    {
                        bool IsSwitcherLoaded = Components.UI.Switcher.Switcher.bLoadedAllSwitcherPreset;
                        // The T-bar must be analog hardware, and the cast throws for anything
                        // else. Only a reading that differs from the last forwarded one reaches
                        // the asynchronous T-bar handler.
                        double flexTBarValue = ((IAnalogHardware)ihw).GetShortCutDoubleValue();
                        if (_prvTBarValue != flexTBarValue)
                        {
                            _prvTBarValue = flexTBarValue;
                            _nxGenCS.TbarHandler.ProcessFlexTbarValueAsync(flexTBarValue);
                        }
                    }
                    else if (ControlsHelper.FastEquals(shortcut, "joystick_position_x"))
                    {
                        // Joystick axes go through the joystick and rocker generator for the
                        // followed input or main.
                        TriggerJoyRockShortcut(shortcut);
                    }
                    else if (ControlsHelper.FastEquals(shortcut, "joystick_position_y"))
                    {
                        TriggerJoyRockShortcut(shortcut);
                    }
                    else if (ControlsHelper.FastEquals(shortcut, "rocker_position_z"))
                    {
                        // The rocker passes true so that its generated events are marked as coming
                        // from an external sender.
                        TriggerJoyRockShortcut(shortcut, true);
                    }
                    else if (ControlsHelper.FastEquals(shortcut_Map.suffix_shortcut, "_show_on_switcher"))
                    {                         
                        var m2meDelegate = _nxGenCS.TheDDrDelegate;
                        StringBuilder isSrcShortcutName = new StringBuilder();
                        foreach (NxGenCS.DDRDelegates e in System.Enum.GetValues(typeof(NxGenCS.DDRDelegates)))
                        {
                            if (e != 0 && (e & m2meDelegate) == e)
                            {
                                isSrcShortcutName.Append(e.ToString()).Append(shortcut_Map.suffix_shortcut);
                                TheShortcuts.TriggerShortcut(isSrcShortcutName.ToString());
                            }
                        }
                    }
                    else if (ControlsHelper.FastEquals(shortcut, "ptzs_set_auto_focus"))
                    {
                        // Auto focus toggles through SetFocus and ends processing here.
                        SetFocus();
                        return;
                    }
                    else if (ControlsHelper.FastEquals(shortcut, "ptzs_set_iris_focus"))
                    {
                        SetIris();
                        return;
                    }
                    else if (ControlsHelper.FastEquals(shortcut, "select_main"))
                    {
                        // Does nothing when main is already selected. Otherwise it moves to the
                        // main keyer stripe (both halves of SetStripe), drops input selection, and
                        // selects main with the default Dsk1 delegate.
                        if (!_nxGenCS.IsSelectCamSetToMain)
                        {
                            if (_nxGenCS.StripeMode != Stripe.MainKeyer)
                            {
                                SetStripe(0, BtnProcess.ProcessBeginningBtnPress);
                                SetStripe(0, BtnProcess.ProcessEndingBtnPress);
                            }
                            _nxGenCS.IsSelectInput = false;
                            SetSelectSrcMain();
                        }
                    }
                    else if (ControlsHelper.FastEquals(shortcut, "follow_preview"))
                    {
                        this._nxGenCS.SetFollowPreview();
                    }
                    else if (ControlsHelper.FastEquals(shortcut, "select_input"))
                    {
                        // A button index past the mapped sources of the bank in use selects
                        // nothing.
                        if (config_Entry.InternalIndex >= _defaultSwitcherButtonMappings[defaultBank].Count)
                            return;
                        // Maps the button to a source id in the bank in use and looks up its
                        // column. An id with no matching column leaves the selection unchanged. A
                        // match selects that input, turns off main selection, points the joystick
                        // and rocker at the column, and makes the select-cam button blink.
                        string inputBtnName = _defaultSwitcherButtonMappings[defaultBank].ElementAt(config_Entry.InternalIndex);
                        Column col = ColumnList.GetColumnList().GetColumnById(inputBtnName);
                        if (col is object)
                        {
                            this._nxGenCS.IsSelectInput = true;
                            _nxGenCS.IsSelectInput = true;
                            _nxGenCS.IsSelectCamSetToMain = false;
                            this._nxGenCS.SetJoyRockSource(col);

                            _nxGenCS.TheStateUIChanges.SetSelectCamBtnBlink(true);
                        }
                    }
                    else
                    /// Modify volume gain of the selected mic input channel
                    if (shortcut.EndsWith("_gain_delta_volume"))
                    {
                        // Locked knobs are ignored. The setting name is the shortcut without
                        // "_volume" (for example row_2_gain_delta_volume becomes
                        // row_2_gain_delta). The knob's name decides whether it goes to the stream
                        // or the record settings.
                        if (ihw is Rotary knob && !knob.IsLocked)
                        {
                            var evArgs = new ShortcutEventArgs();
                            evArgs.SetValue("setting", shortcut.Replace("_volume", String.Empty));
                            evArgs.SetValue("value", knob.GetShortCutValue().ToString());
                            TheShortcuts.TriggerShortcut(knob.Name.StartsWith("knob_stream") ? "stream_setting" : "record_setting", evArgs); // record_setting / stream_setting                            
                        }
                    }
                    else
                    /// Toggle agc of the selected mic input channel
                    if (shortcut.EndsWith("_gain_mute") && ihw is ButtonCS sc)
                    {
                        if (shortcut_Map.ButtonProcess == BtnProcess.ProcessBothBegEndBtnPress)
                        {
                            if (btnProcess == BtnProcess.ProcessBeginningBtnPress)
                            {
                                // On a repeated beginning call during one hold, the duration
                                // stored by the previous call is checked. Once it passes the
                                // tolerance, the layout switches, and only once. The current
                                // duration is then stored for the next check.
                                if (_btnDuration is double dbldur && dbldur > ToleranceButtonDuration && !_preventMultipleCalls)
                                {
                                    _nxGenCS.SetLayoutMode(NxGenCS.SurfaceModes.LockRadTglBtns);
                                    _preventMultipleCalls = true;
                                }
                                _btnDuration = sc.BtnPressedDuration;
                            }
                            else
                            if (btnProcess == BtnProcess.ProcessEndingBtnPress)
                            {
                                // At release, a short press runs the action and a long press
                                // resets the layout. Both fields are cleared afterwards, so the
                                // next press starts fresh.
                                if (_btnDuration is double dbldurVal)
                                {
                                    if (dbldurVal < ToleranceButtonDuration)
                                    {
                                        if (!sc.IsLocked)
                                        {
                                            var evArgs = new ShortcutEventArgs();
                                            // The setting is named by replacing "gain_mute" with
                                            // "agc", for example row_2_gain_mute becomes
                                            // row_2_agc.
                                            evArgs.SetValue("setting", shortcut.Replace("gain_mute", "agc"));
                                            // AGCFor joins the first two underscore-separated
                                            // parts with no separator, so row_2_gain_mute gives
                                            // row2. For stream buttons, "row" is then replaced,
                                            // giving stream2.
                                            var AGCFor = string.Join("", shortcut.Split('_').Take(2));
                                            bool? curVal = null;
                                            if (sc.Name.StartsWith("mute_stream"))
                                            {
                                                AGCFor = AGCFor.Replace("row", "stream");
                                                // Under the zh-CHS culture, stream rows are matched
                                                // by their localized titles instead, chosen by the
                                                // button's name.
                                                if (System.Globalization.CultureInfo.DefaultThreadCurrentCulture.Name == "zh-CHS")
                                                {
                                                    if (sc.Name == "mute_stream1")
                                                    {
                                                        AGCFor = LocalizedString.GetStringResource("stream_main");
                                                    }
                                                    else if (sc.Name == "mute_stream2")
                                                    {
                                                        AGCFor = LocalizedString.GetStringResource("stream_aux");
                                                    }
                                                }
                                                if (NxGenCS.TheTCHDLive != null && NxGenCS.TheTCHDLive.OutputConfigPanel != null && NxGenCS.TheTCHDLive.OutputConfigPanel.Rows is IEnumerable<OutputConfigRow> _rows)
                                                {
                                                    // Output config rows match when the title, with
                                                    // spaces removed, equals AGCFor, ignoring case. The
                                                    // first match supplies the current AGC value.
                                                    var rows = _rows.Where(row => String.Compare(row.RowTitle.Replace(" ", String.Empty), AGCFor, true) == 0);
                                                    if (rows.Count() != 0)
                                                    {
                                                        curVal = rows.First().AGC;
                                                    }
                                                }
                                            }
                                            else
                                            if (AbstractFlex.TheRecordConfig != null && AbstractFlex.TheRecordConfig.AllRecordRows is IEnumerable<RecordRow> _rec)
                                            {
                                                // Record rows are zero-based. The number
                                                // ExtractNumberAtEnd returns for AGCFor, minus one,
                                                // picks the row, so row2 looks up Index 1.
                                                var records = _rec.Where(rec => rec.Index == AGCFor.ExtractNumberAtEnd() - 1);
                                                if (records.Count() != 0)
                                                {
                                                    curVal = records.First().AGC;
                                                }
                                            }
                                            // Sends the opposite of the current AGC. When no row
                                            // was found, curVal stays null, !curVal is also null,
                                            // and its ToString gives an empty string instead of
                                            // True or False.
                                            evArgs.SetValue("value", (!curVal).ToString());
                                            TheShortcuts.TriggerShortcut(sc.Name.StartsWith("mute_stream") ? "stream_setting" : "record_setting", evArgs); // record_setting / stream_setting                            
                                        }
                                    }
                                    else if (_nxGenCS.SurfaceMode != NxGenCS.SurfaceModes.Default)
                                    {
                                        _nxGenCS.SetLayoutMode(NxGenCS.SurfaceModes.Default);
                                    }
                                }
                                _preventMultipleCalls = false;
                                _btnDuration = null;
                            }
                        }
                    }
                    else
                    /// Modify volume gain of the selected mic input channel
                    if (ControlsHelper.FastEquals(shortcut, "mic_volume"))
                    {
                        if (ihw is Rotary knob && !knob.IsLocked)
                        {
                            StringBuilder ex2 = new StringBuilder();
                            // Every microphone source from the mixer gets the knob's value on both
                            // its _gain_0 and _gain_1 shortcuts. Each name is the lowercased
                            // source name passed through RemoveWhitespaceFast.
                            var sources = this._nxGenCS.TheVuMeters.GetAudioMixerInputSourcesSet2(out _, VUMeters.FlexAudio.microphone);
                            foreach (var inp in sources)
                            {
                                ex2.Length = 0;
                                T value = ihw.GetShortCutValue();
                                ex2.Append(inp.ToLower().RemoveWhitespaceFast()).Append("_gain_0");
                                this.TriggerShortcut(ex2.ToString(), value);

                                ex2.Length = 0;
                                ex2.Append(inp.ToLower().RemoveWhitespaceFast()).Append("_gain_1");
                                this.TriggerShortcut(ex2.ToString(), value);
                            }
                        }
                    }
                    else if (ControlsHelper.FastEquals(shortcut, "mic_viewconfig"))
                    {
                        // Uses the same long-press pattern as the mute buttons. A short press
                        // opens the audio config of the first microphone stream found, anchored to
                        // the audio mixer tab, on the UI thread. The loop always stops after its
                        // first source, whether or not that source had a stream.
                        if (ihw is ButtonCS viewConfigBtn)
                        { 
                            if (shortcut_Map.ButtonProcess == BtnProcess.ProcessBothBegEndBtnPress)
                            {
                                if (btnProcess == BtnProcess.ProcessBeginningBtnPress)
                                {
                                    if (_btnDuration is double dbldur && dbldur > ToleranceButtonDuration && !_preventMultipleCalls)
                                    {
                                        _nxGenCS.SetLayoutMode(NxGenCS.SurfaceModes.LockRadTglBtns);
                                        _preventMultipleCalls = true;
                                    }
                                    _btnDuration = viewConfigBtn.BtnPressedDuration;
                                }
                                else
                                if (btnProcess == BtnProcess.ProcessEndingBtnPress)
                                {
                                    if (_btnDuration is double dbldurVal)
                                    {
                                        if (dbldurVal < ToleranceButtonDuration)
                                        {
                                            StringBuilder ex2 = new StringBuilder();
                                            var sources = this._nxGenCS.TheVuMeters.GetAudioMixerInputSourcesSet2(out _, VUMeters.FlexAudio.microphone);
                                            foreach (var inp in sources)
                                            {
                                                IAudioStream InputMicAudioStream = this._nxGenCS.TheVuMeters.GetAudioInputStream(inp);
                                                if (!(InputMicAudioStream is object))
                                                    break;
                                                NetUtilities.InvokeIfNecessary(() =>
                                                {
                                                    InputMicAudioStream.TriggerConfigRequest(new AudioConfigRequestEventArgs() { PlacementTarget = NxGenCS.TheTCHDLive.LowerTabsPane.AudioMixerTabControl, AudioStream = InputMicAudioStream });
                                                });
                                                break;
                                            }
                                        }
                                        else if (_nxGenCS.SurfaceMode != NxGenCS.SurfaceModes.Default)
                                        {
                                            _nxGenCS.SetLayoutMode(NxGenCS.SurfaceModes.Default);
                                        }
                                    }
                                    _preventMultipleCalls = false;
                                    _btnDuration = null;
                                }
                            }
                        }
                    }
                /// Toggle talkback state & BtnColourScheme.IsTalkBack()
                else if (ControlsHelper.FastEquals(shortcut, "talkback"))
                    {
                        // A single press makes talkback follow the button: it is on while the
                        // button is held and off when released. A double punch latches talkback
                        // with a blinking button and unlatches it on the next double punch. Every
                        // talkback-enabled input stream gets the same setting.
                        if (ihw is ButtonCS btnSoftKey)
                        {
                            bool doubleHeightPressed = shortcut_Map.double_punch;
                            foreach (InputStream input1 in _nxGenCS.TheVuMeters.GetTalkBackEnabledAudioInputStream(true))
                            {
                                if (doubleHeightPressed)
                                {
                                    // Latched state from the previous double punch: non-null means
                                    // talkback is on, so this press turns it off.
                                    if (global_is_skype_talkback is object)
                                    {
                                        btnSoftKey.ShouldBlink = false;
                                        input1.SkypeTalkback = false;
                                    }
                                    else
                                    {
                                        btnSoftKey.ShouldBlink = true;
                                        input1.SkypeTalkback = true;
                                    }
                                }
                                else
                                {
                                    btnSoftKey.ShouldBlink = false;
                                    btnSoftKey.IsToggled = btnSoftKey.IsBtnPressed;
                                    input1.SkypeTalkback = btnSoftKey.IsBtnPressed;
                                }
                            }
                            // Redraws the talkback colours while holding the outgoing message
                            // lock, so the redraw is not interleaved with message processing that
                            // uses the same lock.
                            lock (ProcessOutgoingMsgs.objLock)
                            {
                                _nxGenCS.BtnColourScheme.IsTalkBack();
                            }
                            // Only the ending call records the latch. A still-blinking button
                            // means talkback stays latched, and any other result clears the latch.
                            if (btnProcess == BtnProcess.ProcessEndingBtnPress)
                            {
                                if (btnSoftKey.ShouldBlink)
                                {
                                    global_is_skype_talkback = true;
                                }
                                else
                                {
                                    global_is_skype_talkback = null;
                                }
                            }
                        }
                    }
                    else
                        /// Toggle mute of the selected input channel
                    if (shortcut.EndsWith("_mute"))
                    {
                        // Follows the long-press pattern. A short press on an unlocked button
                        // flips the mute of the stream named by the shortcut's first underscore
                        // part, trying an input stream first and then an output stream. No
                        // matching stream sends nothing.
                        if (ihw is ButtonCS btn)
                        {
                            if (shortcut_Map.ButtonProcess == BtnProcess.ProcessBothBegEndBtnPress)
                            {
                                if (btnProcess == BtnProcess.ProcessBeginningBtnPress)
                                {
                                    if (_btnDuration is double dbldur && dbldur > ToleranceButtonDuration && !_preventMultipleCalls)
                                    {
                                        _nxGenCS.SetLayoutMode(NxGenCS.SurfaceModes.LockRadTglBtns);
                                        _preventMultipleCalls = true;
                                    }
                                    _btnDuration = btn.BtnPressedDuration;
                                }
                                else
                                if (btnProcess == BtnProcess.ProcessEndingBtnPress)
                                {
                                    if (_btnDuration is double dbldurVal)
                                    {
                                        if (dbldurVal < ToleranceButtonDuration)
                                        {
                                            if (!btn.IsLocked)
                                            {
                                                var input = this._nxGenCS.TheVuMeters.GetAudioInputStream(shortcut.Split('_').First()) as InputStream;
                                                if (input is object)
                                                {
                                                    this.TriggerShortcut(shortcut, !input.Mute);
                                                }
                                                else
                                                {
                                                    var input_cam = this._nxGenCS.TheVuMeters.GetAudioInputStream(shortcut.Split('_').First()) as OutputStream;
                                                    if (input_cam is object)
                                                    {
                                                        this.TriggerShortcut(shortcut, !input_cam.Mute);
                                                    }
                                                }
                                            }
                                        }
                                        else if (_nxGenCS.SurfaceMode != NxGenCS.SurfaceModes.Default)
                                        {
                                            _nxGenCS.SetLayoutMode(NxGenCS.SurfaceModes.Default);
                                        }
                                    }
                                    _preventMultipleCalls = false;
                                    _btnDuration = null;
                                }
                            }
                        }
                    }
                    else if (shortcut.EndsWith("_solo"))
                    {
                        // Without Shift, a press toggles solo for the stream named by the first
                        // part of the shortcut. With Shift, the current solo value is sent again
                        // unchanged, and audiomixer_solo is sent with the lowercased stream id.
                        var input = this._nxGenCS.TheVuMeters.GetAudioInputStream(shortcut.Split('_').First()) as InputStream;
                        if (input is object)
                        {
                            if (this._nxGenCS.IsShiftPressed)
                            {
                                this.TriggerShortcut(shortcut, input.Solo);
                                this.TriggerShortcut("audiomixer_solo", input.Id.ToLower());
                            }
                            else
                            {
                                this.TriggerShortcut(shortcut, !input.Solo);
                            }
                        }
                        else
                        {
                            var input_cam = this._nxGenCS.TheVuMeters.GetAudioInputStream(shortcut.Split('_').First()) as OutputStream;
                            if (input_cam is object)
                            {
                                if (this._nxGenCS.IsShiftPressed)
                                {
                                    this.TriggerShortcut(shortcut, input_cam.Solo);
                                    this.TriggerShortcut("audiomixer_solo", input_cam.Id.ToLower());
                                }
                                else
                                {
                                    this.TriggerShortcut(shortcut, !input_cam.Solo);
                                }
                            }
                        }
                    }
                    else
                    if (ControlsHelper.FastEquals(shortcut, "ptzs_save_preset"))
                    {
                        // The preset slot is the button index plus one, unless the entry is
                        // zero-based. The selected column's type picks the target. PTZ and
                        // air-panel cameras save to EMEM. CG columns save a comp bin one slot
                        // higher. HW cameras save both a preset and an EMEM entry. Any other type
                        // uses the plain shortcut. Example: button 0, not zero-based, gives slot
                        // 1, and a CG column gets 2.
                        var selectedColumn = this._nxGenCS.TheJoyRockerShortcutGenerator.SelectedColummn;
                        if (selectedColumn is object)
                        {
                            int value = config_Entry.InternalIndex + (shortcut_Map.index_zero_base ? 0 : 1);
                            if (selectedColumn.Type == ColumnType.PtzF1 || selectedColumn.Type == ColumnType.AirPanelToCam)
                            {
                                var shortcut_ = new StringBuilder().Append("ptz_").Append(selectedColumn.Id.ToLower()).Append("_save_to_emem");
                                TheShortcuts.TriggerShortcut(shortcut_.ToString(), value);
                            }
                            else if (selectedColumn.Type == ColumnType.CG)
                            {
                                var shortcut_ = new StringBuilder().Append(selectedColumn.Id.ToLower()).Append("_save_compbin");
                                TheShortcuts.TriggerShortcut(shortcut_.ToString(), value + 1);
                            }
                            else if (selectedColumn.Type == ColumnType.HW)
                            {
                                var shortcut_ = new StringBuilder().Append("ptz_").Append(selectedColumn.Id.ToLower()).Append("_save_preset");
                                TheShortcuts.TriggerShortcut(shortcut_.ToString(), value);
                                shortcut_.Length = 0;
                                shortcut_ = new StringBuilder().Append("ptz_").Append(selectedColumn.Id.ToLower()).Append("_save_to_emem");
                                TheShortcuts.TriggerShortcut(shortcut_.ToString(), value);
                            }
                            else
                            {
                                TheShortcuts.TriggerShortcut(shortcut, value);
                            }
                        }
                    }
                    else
                    if (ControlsHelper.FastEquals(shortcut, "ptzs_select_preset"))
                    {
                        // Mirrors saving. The same slot numbers load from EMEM, load a comp bin
                        // (one higher for CG), or, for HW, select the preset and load EMEM.
                        var selectedColumn = this._nxGenCS.TheJoyRockerShortcutGenerator.SelectedColummn;
                        if (selectedColumn is object)
                        {
                            int value = config_Entry.InternalIndex + (shortcut_Map.index_zero_base ? 0 : 1);
                            if (selectedColumn.Type == ColumnType.PtzF1 || selectedColumn.Type == ColumnType.AirPanelToCam)
                            {
                                var shortcut_ = new StringBuilder().Append("ptz_").Append(selectedColumn.Id.ToLower()).Append("_load_from_emem");
                                TheShortcuts.TriggerShortcut(shortcut_.ToString(), value);
                            }
                            else if (selectedColumn.Type == ColumnType.CG)
                            {
                                var shortcut_ = new StringBuilder().Append(selectedColumn.Id.ToLower()).Append("_load_compbin");
                                TheShortcuts.TriggerShortcut(shortcut_.ToString(), value + 1);
                            }
                            else if (selectedColumn.Type == ColumnType.HW)
                            {
                                var shortcut_ = new StringBuilder().Append("ptz_").Append(selectedColumn.Id.ToLower()).Append("_select_preset");
                                TheShortcuts.TriggerShortcut(shortcut_.ToString(), value);
                                shortcut_.Length = 0;
                                shortcut_ = new StringBuilder().Append("ptz_").Append(selectedColumn.Id.ToLower()).Append("_load_from_emem");
                                TheShortcuts.TriggerShortcut(shortcut_.ToString(), value);
                            }
                            else
                            {
                                TheShortcuts.TriggerShortcut(shortcut, value);
                            }
                        }
                    }
                    else
                    if (ControlsHelper.FastEquals(shortcut, "ptzs_clear_emem"))
                    {
                        // PTZ, air-panel and HW cameras clear the EMEM slot. A CG column deletes
                        // the comp bin one slot higher. Other types get the plain shortcut.
                        var selectedColumn = this._nxGenCS.TheJoyRockerShortcutGenerator.SelectedColummn;
                        if (selectedColumn is object)
                        {
                            int value = config_Entry.InternalIndex + (shortcut_Map.index_zero_base ? 0 : 1);
                            if (selectedColumn.Type == ColumnType.AirPanelToCam || selectedColumn.Type == ColumnType.PtzF1 || selectedColumn.Type == ColumnType.HW)
                            {
                                var shortcut_ = new StringBuilder().Append("ptz_").Append(selectedColumn.Id.ToLower()).Append("_clear_emem");
                                TheShortcuts.TriggerShortcut(shortcut_.ToString(), value);
                            }
                            else if (selectedColumn.Type == ColumnType.CG)
                            {
                                var shortcut_ = new StringBuilder().Append(selectedColumn.Id.ToLower()).Append("_delete_compbin");
                                TheShortcuts.TriggerShortcut(shortcut_.ToString(), value + 1);
                            }
                            else
                            {
                                TheShortcuts.TriggerShortcut(shortcut, value);
                            }
                        }
                    }
                    else
                    if (ControlsHelper.FastEquals(shortcut, "lock_radio_knob_tglbtn"))
                    {
                        // Acts only on the beginning call. It finds the rotary whose toggle button
                        // is held and takes the pressed button's position among the program row
                        // buttons (-1 if it is not one of them).
                        if (ihw is ButtonCS && shortcut_Map.ButtonProcess == BtnProcess.ProcessBothBegEndBtnPress)
                        {
                            if (btnProcess == BtnProcess.ProcessBeginningBtnPress)
                            {
                                if (ihw is ButtonCS pressedBtn)
                                {
                                    var matchingRot = _nxGenCS.SurfaceCntrlLoader.ListOfRotaries.Find(rot => rot.RotTglBtn.IsBtnPressed);
                                    if (matchingRot is object && matchingRot.RotTglBtn.IsBtnPressed)
                                    {
                                        int btnPressedIndex = _nxGenCS.SurfaceCntrlLoader.GetButtonsBy(NxGenCS.GetBy.GroupScope, "prgrow", StripeRow.StripeRowType.None).IndexOf(pressedBtn);
                                        // For rotaries 0–6 and 8–14, button i locks rotary i and
                                        // button i+1 unlocks it. Example: with rotary 3 held,
                                        // button 3 locks it and button 4 unlocks it. Locking needs
                                        // the rotary to be unlocked, and unlocking needs it to be
                                        // locked.
                                        if (matchingRot.Index >= 0 && matchingRot.Index < 7)
                                        {
                                            if (btnPressedIndex == matchingRot.Index && !matchingRot.IsLocked)
                                            {
                                                matchingRot.RotTglBtn.IsLocked = matchingRot.IsLocked = true;
                                            }
                                            else if (btnPressedIndex == matchingRot.Index + 1 && matchingRot.IsLocked)
                                            {
                                                matchingRot.RotTglBtn.IsLocked = matchingRot.IsLocked = false;
                                            }
                                        }
                                        else if (matchingRot.Index == 7)
                                        {
                                            if (btnPressedIndex == matchingRot.Index - 1 && !matchingRot.IsLocked)
                                            {
                                                matchingRot.RotTglBtn.IsLocked = matchingRot.IsLocked = true;
                                            }
                                            else if (btnPressedIndex == matchingRot.Index && matchingRot.IsLocked)
                                            {
                                                matchingRot.RotTglBtn.IsLocked = matchingRot.IsLocked = false;
                                            }
                                        }
                                        else if (matchingRot.Index >= 8 && matchingRot.Index < 15)
                                        {
                                            if (btnPressedIndex == matchingRot.Index && !matchingRot.IsLocked)
                                            {
                                                matchingRot.RotTglBtn.IsLocked = matchingRot.IsLocked = true;
                                            }
                                            else if (btnPressedIndex == matchingRot.Index + 1 && matchingRot.IsLocked)
                                            {
                                                matchingRot.RotTglBtn.IsLocked = matchingRot.IsLocked = false;
                                            }
                                        }
                                        else if (matchingRot.Index == 15)
                                        {
                                            if (btnPressedIndex == matchingRot.Index - 1 && !matchingRot.IsLocked)
                                            {
                                                matchingRot.RotTglBtn.IsLocked = matchingRot.IsLocked = true;
                                            }
                                            else if (btnPressedIndex == matchingRot.Index && matchingRot.IsLocked)
                                            {
                                                matchingRot.RotTglBtn.IsLocked = matchingRot.IsLocked = false;
                                            }
                                        }
                                        else if (btnPressedIndex == 14 && !matchingRot.IsLocked)
                                        {
                                            matchingRot.RotTglBtn.IsLocked = matchingRot.IsLocked = true;
                                        }
                                        else if (btnPressedIndex == 15 && matchingRot.IsLocked)
                                        {
                                            matchingRot.RotTglBtn.IsLocked = matchingRot.IsLocked = false;
                                        }
                                        // Lock changes are set on both the rotary and its toggle
                                        // button, and then the radio knob button colours are
                                        // redrawn.
                                        _nxGenCS.BtnColourScheme.SetRadioKnobTglBtnLocks();
                                    }
                                }
                            }
                        }
                    }
                    else
                    if (shortcut.EndsWith("_select_saved_nonfade_transition"))
                    {
                        // Holding the button switches to the Trans layout. A short press sends the
                        // shortcut with the text "true". A long press, when released, returns to
                        // Default if the layout changed.
                        if (ihw is ButtonCS btn)
                        {
                            if (shortcut_Map.ButtonProcess == BtnProcess.ProcessBothBegEndBtnPress)
                            {
                                if (btnProcess == BtnProcess.ProcessBeginningBtnPress)
                                {
                                    if (_btnDuration is double dbldur && dbldur > ToleranceButtonDuration && !_preventMultipleCalls)
                                    {
                                        _nxGenCS.SetLayoutMode(NxGenCS.SurfaceModes.Trans);
                                        _preventMultipleCalls = true;
                                    }
                                    _btnDuration = btn.BtnPressedDuration;
                                }
                                else
                                if (btnProcess == BtnProcess.ProcessEndingBtnPress)
                                {
                                    if (_btnDuration is double dbldurVal)
                                    {
                                        if (dbldurVal < ToleranceButtonDuration)
                                        {
                                            this.TriggerShortcut(shortcut, "true");
                                        }
                                        else
                                        {
                                            if (_nxGenCS.SurfaceMode != NxGenCS.SurfaceModes.Default)
                                            {
                                                _nxGenCS.SetLayoutMode(NxGenCS.SurfaceModes.Default);
                                            }
                                        }
                                    }
                                    _preventMultipleCalls = false;
                                    _btnDuration = null;
                                }
                            }
                        }
                    }
                    else
                    if (shortcut.EndsWith("_select_transition"))
                    {
                        int? value0 = null;
                        string tr0 = string.Empty;
                        // The first flag of the stripe mode names the M/E whose transition is
                        // chosen, and it is used as the shortcut prefix.
                        Stripe me = ControlsHelper.DeconstructFlagsV(_nxGenCS.StripeMode).First();
                        var switchModel = ProcessSourceChanges.SwitcherViewModelPerStripe[ControlsHelper.DeconstructFlagsV(_nxGenCS.StripeMode).First()];
                        // The first delegate found, in the order background, dsk1, dsk2, dsk3,
                        // dsk4, decides the shortcut. When no delegate is set, nothing is sent.
                        if (_nxGenCS.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.background))
                        {
                            // Compares the stripe mode for exact equality with MainKeyer, so a
                            // mode that combines several stripes takes the M/E branch below. On
                            // the main keyer, button 0 selects index −1, button 1 selects the fade
                            // (sent without a value), and button k selects index k−1.
                            if (stripe == Stripe.MainKeyer)
                            {
                                if (config_Entry.InternalIndex == 0)
                                {
                                    tr0 = me.ToString() + "_background_select_index";
                                    value0 = -1;
                                }
                                else if (config_Entry.InternalIndex == 1)
                                {
                                    tr0 = me.ToString() + "_background_select_fade";
                                }
                                else
                                {
                                    tr0 = me.ToString() + "_background_select_index";
                                    value0 = config_Entry.InternalIndex - 1;
                                }
                            }
                            else
                            {
                                // On an M/E stripe, every button sets the effect bin index, and
                                // the value works out to InternalIndex − 1 in each case: 0 gives
                                // −1, 1 gives 0, and 4 gives 3.
                                if (config_Entry.InternalIndex == 0)
                                {
                                    tr0 = me.ToString() + "_set_mix_effect_bin_index";
                                    value0 = -1;
                                }
                                else if (config_Entry.InternalIndex == 1)
                                {
                                    tr0 = me.ToString() + "_set_mix_effect_bin_index";
                                    value0 = 0;
                                }
                                else
                                {
                                    tr0 = me.ToString() + "_set_mix_effect_bin_index";
                                    value0 = config_Entry.InternalIndex - 1;
                                }
                            }                            
                        }
                        else if (_nxGenCS.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk1))
                        {
                            // DSK delegates use the same numbering as the main keyer background:
                            // index −1 for button 0, fade for button 1, and index k−1 for button
                            // k.
                            if (config_Entry.InternalIndex == 0)
                            {
                                tr0 = me.ToString() + "_dsk1_select_index";
                                value0 = -1;
                            }
                            else if (config_Entry.InternalIndex == 1)
                            {
                                tr0 = me.ToString() + "_dsk1_select_fade";
                            }
                            else
                            {
                                tr0 = me.ToString() + "_dsk1_select_index";
                                value0 = config_Entry.InternalIndex - 1;
                            }
                        }
                        else if (_nxGenCS.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk2))
                        {
                            if (config_Entry.InternalIndex == 0)
                            {
                                tr0 = me.ToString() + "_dsk2_select_index";
                                value0 = -1;
                            }
                            else if (config_Entry.InternalIndex == 1)
                            {
                                tr0 = me.ToString() + "_dsk2_select_fade";
                            }
                            else
                            {
                                tr0 = me.ToString() + "_dsk2_select_index";
                                value0 = config_Entry.InternalIndex - 1;
                            }
                        }
                        else if (_nxGenCS.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk3))
                        {
                            if (config_Entry.InternalIndex == 0)
                            {
                                tr0 = me.ToString() + "_dsk3_select_index";
                                value0 = -1;
                            }
                            else if (config_Entry.InternalIndex == 1)
                            {
                                tr0 = me.ToString() + "_dsk3_select_fade";
                            }
                            else
                            {
                                tr0 = me.ToString() + "_dsk3_select_index";
                                value0 = config_Entry.InternalIndex - 1;
                            }
                        }
                        else if (_nxGenCS.FlexCSTransitionDelegates.HasFlag(NxGenCS.TransitionDelegates.dsk4))
                        {
                            if (config_Entry.InternalIndex == 0)
                            {
                                tr0 = me.ToString() + "_dsk4_select_index";
                                value0 = -1;
                            }
                            else if (config_Entry.InternalIndex == 1)
                            {
                                tr0 = me.ToString() + "_dsk4_select_fade";
                            }
                            else
                            {
                                tr0 = me.ToString() + "_dsk4_select_index";
                                value0 = config_Entry.InternalIndex - 1;
                            }
                        }

                        if (!string.IsNullOrEmpty(tr0))
                        {
                            // Fade selections leave value0 null and are sent without a value.
                            if (value0 is int dx)
                            {
                                TheShortcuts.TriggerShortcut(tr0, dx);
                            }
                            else
                            {
                                TheShortcuts.TriggerShortcut(tr0);
                            }
                        }                        
                    }
                }
            }
            #endregion
            //# AbstractShorcutMappings.ShortcutType.Index
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Index)
            {
                {
                    // Index entries send the button position, plus one unless the entry is
                    // zero-based. Button 3 sends 4, or 3 when zero-based.
                    int value = config_Entry.InternalIndex + (shortcut_Map.index_zero_base ? 0 : 1);
                    TheShortcuts.TriggerShortcut(shortcut, value);
                }
            }
            #region AbstractShorcutMappings.ShortcutType.Int
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Int)
            {
                // With no fixed value, the control's value is turned into text and parsed as an
                // integer. A fixed shortcut_value is parsed and sent instead.
                if (string.IsNullOrEmpty(shortcut_Map.shortcut_value))
                {
                    T _value = ihw.GetShortCutValue();
                    int value = Int32.Parse(_value.ToString());
                    TheShortcuts.TriggerShortcut(shortcut, value);
                }
                else
                {
                    int effect = Int32.Parse(shortcut_Map.shortcut_value);
                    TheShortcuts.TriggerShortcut(shortcut, effect);
                }
            }
            #endregion
            #region AbstractShorcutMappings.ShortcutType.String
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.String)
            {
                // The surface menu select is sent only when the select_input state holds a
                // non-empty string.
                if (ControlsHelper.FastEquals(shortcut, "surface_menu_select_menu"))
                {
                    var data = this.TheShortcuts.GetState("select_input") as string;
                    if(data is null || string.IsNullOrEmpty(data))
                        return;
                }
                var txt = shortcut_Map.shortcut_value;
                TheShortcuts.TriggerShortcut(shortcut, txt);

            }
            #endregion
            #region AbstractShorcutMappings.ShortcutType.Mapping
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Mapping)
            {
                // Sends the source id at the button's position in the list for the bank in use.
                string source = _defaultSwitcherButtonMappings[defaultBank].ElementAt(config_Entry.InternalIndex);
                TriggerShortcut(shortcut, source);
            }
            #endregion
            //# AbstractShorcutMappings.ShortcutType.Void
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Void)
            {
                TheShortcuts.TriggerShortcut(shortcut);
            }
            #region AbstractShorcutMappings.ShortcutType.Type
            else if (shortcut_Map.GetShortcutType == AbstractShorcutMappings.ShortcutType.Type)
            {
                // Analog entries are wrapped in event args marked as coming from an external
                // sender. Joystick controls send their integer value and other analog controls
                // send their double value.
                if (ihw is IAnalogHardware HW_Analog)
                {
                    ShortcutEventArgs evArgs = new ShortcutEventArgs();
                    evArgs.ShortcutName = shortcut;
                    evArgs.SenderName = "external";

                    this._nxGenCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out var inputBtnName, out var inputColumn);
                    if (HW_Analog.Name.StartsWith("joystick"))
                    {
                        if (ControlsHelper.FastEquals(HW_Analog.Name, "joystick_top_bottom"))
                        {
                            Column col = inputColumn;
                            if (col is object && (col.Type == ColumnType.PtzF1 || col.Type == ColumnType.AirPanelToCam))
                            {
                                // Reverses the vertical joystick axis for PTZ and air-panel
                                // cameras by subtracting from 256, so 100 becomes 156 and 0
                                // becomes 256.
                                evArgs.Value = 256 - HW_Analog.GetShortCutValue();
                            }
                            else
                            {
                                evArgs.Value = HW_Analog.GetShortCutValue();
                            }
                        }
                        else
                        {
                            evArgs.Value = HW_Analog.GetShortCutValue();
                        }
                    }
                    else
                    {
                        evArgs.Value = HW_Analog.GetShortCutDoubleValue();
                    }
                    TheShortcuts.TriggerShortcut(shortcut, evArgs);
                }
                else
                {
                    if (ihw is Rotary rot)
                    {
                        // Locked knobs send nothing.
                        var result = rot.IsLocked;
                        if (result)
                        {
                            return;
                        }
                    }
                    // The focus and iris value shortcuts are sent only after SetFocus(false) or
                    // SetIris(false) reports success.
                    if(ControlsHelper.FastEquals(shortcut, "ptzs_set_focus_value"))
                    {
                        var focusSet = SetFocus(false);
                        if (!focusSet)
                            return;
                    }
                    else if (ControlsHelper.FastEquals(shortcut, "ptzs_set_iris_value"))
                    {
                        if (!SetIris(false))
                            return;
                    }
                    T value = ihw.GetShortCutValue();
                    // An input volume delta is sent only when its first underscore part names an
                    // HW column, ignoring case. For example, input3_volume_delta needs a column
                    // with id input3.
                    if (shortcut.StartsWith("input", StringComparison.OrdinalIgnoreCase) && shortcut.EndsWith("volume_delta", StringComparison.OrdinalIgnoreCase))
                    {
                        var hw_input = shortcut.Split("_").First();
                        if(hw_input is object)
                        {
                            if(!ColumnList.GetColumnList().GetColumnByType(ColumnType.HW).Any(colHW => ControlsHelper.FastEquals(colHW.Id, hw_input, true)))
                                return;
                        }
                    }
                    this.TriggerShortcut(shortcut, value);
                }
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// Sends each joystick or rocker shortcut generated for the current target. The target is
        /// "main" when main is selected, and otherwise the followed preview column. With neither,
        /// nothing is sent. Entries with no name are skipped.
        /// </summary>
        private void TriggerJoyRockShortcut(string shortcut, bool SetSenderName = false)
        {
            this._nxGenCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out _, out var inputColumn);
            if (inputColumn is object || _nxGenCS.IsSelectCamSetToMain)
            {
                foreach (var evArgs in _nxGenCS.TheJoyRockerShortcutGenerator.GenerateShortcut(shortcut, _nxGenCS.IsSelectCamSetToMain ? "main" : inputColumn.Id, false))
                {
                    
                    if (evArgs is object && !string.IsNullOrEmpty(evArgs.ShortcutName))
                    {
                        if(SetSenderName == true)
                            evArgs.SenderName = "external";
                        TheShortcuts.TriggerShortcut(evArgs.ShortcutName, evArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the camera selection to main in this order: mark main selected, stop following
        /// preview, apply the joystick delegates (Dsk1 unless given), point the joystick and rocker
        /// source at "main", and make the select-cam button blink.
        /// </summary>
        private void SetSelectSrcMain(JoystickMode.JoystickRockerDelegates jrd = JoystickMode.JoystickRockerDelegates.Dsk1)
        {
            _nxGenCS.IsSelectCamSetToMain = true;
            _nxGenCS.TheStateUIChanges.OnFollowPreviewCHanged(false);
            _nxGenCS.TheJoystickMode.SetJoystickModeDelegates(jrd, true);
            _nxGenCS.TheJoyRockerShortcutGenerator.SetSource("main", false);
            _nxGenCS.TheStateUIChanges.SetSelectCamBtnBlink(true);
        }

        /// <summary>
        /// Splits a stripe button press: the beginning call sets the stripe on NxGenCS, and the
        /// ending call runs SetStripePost.
        /// </summary>
        internal void SetStripe(int mameIndex, BtnProcess btnProcess)
        {
            if (btnProcess == BtnProcess.ProcessBeginningBtnPress)
            {
                _nxGenCS.SetStripe(mameIndex, false);
            }
            else
            {
                SetStripePost();
            }
        }

        /// <summary>
        /// Runs only when the new stripe mode has at least one M/E flag and no main keyer flag. It
        /// stops following preview and turns off main selection. When an input is still reported as
        /// followed and the first stripe has a switcher model, it points the joystick and rocker at
        /// that input's column.
        /// </summary>
        internal void SetStripePost()
        {
            bool isMainKeyer = _nxGenCS.StripeMode.HasFlag(Stripe.MainKeyer);
            bool hasAnyMEs = HasStripeAnyMEs();
            if (!isMainKeyer && hasAnyMEs)
            {
                _nxGenCS.TheStateUIChanges.OnFollowPreviewCHanged(false);
                _nxGenCS.TheStateUIChanges.TurnOffSelectSrcMain();
                _nxGenCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out var inputBtnName, out var inputColumn);
                if (!string.IsNullOrEmpty(inputBtnName)
                    && ProcessSourceChanges.SwitcherViewModelPerStripe[ControlsHelper.DeconstructFlagsV(_nxGenCS.StripeMode).First()] is object)
                {
                    _nxGenCS.TheJoystickMode.GetJoystickDelegateAndMode(inputColumn.Id);
                    _nxGenCS.TheJoyRockerShortcutGenerator.SetSource(inputColumn.Id, false);
                }
            }
        }

        /// <summary>
        /// For example, if MainKeyer's value were 8, the mask would be 7. A stripe mode of 9 would
        /// then leave 1 and return true, and a mode of 8 alone would return false.
        /// </summary>
        private bool HasStripeAnyMEs()
        {
            // the M/E stripes occupy every flag bit below the main keyer
            return ((int)_nxGenCS.StripeMode & ((int)Stripe.MainKeyer - 1)) != 0;
        }

        /// <summary>
        /// Returns false only when a followed input exists and its column is not an HW camera. For
        /// an HW camera, the target layer is "ptz_" plus the lowercased column id. With no value
        /// given, the opposite of the camera's AutoIris is used. With no followed input, the camera
        /// stays null and the layer empty, and the call still goes ahead and returns true.
        /// </summary>
        private bool SetIris(bool? value = null)
        {
            Camera camera = null;
            string layer_hw = string.Empty;
            this._nxGenCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out var inputBtnName, out var selectedSource);
            if (!string.IsNullOrEmpty(inputBtnName))
            {
                if (selectedSource is object && camera is null)
                {
                    if (selectedSource.Type == ColumnType.HW)
                    {
                        camera = AbstractStateUIChanges.GetCameraByColumn(selectedSource);
                        layer_hw = "ptz_" + selectedSource.Id.ToLower();
                        if (!value.HasValue)
                            value = !camera.AutoIris;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            SetExposureOrFocus(SetCamera.Exposure, value, camera, layer_hw);

            return true;
        }

        /// <summary>
        /// Expands one map entry into full shortcut names and runs each one through
        /// ShortCutProcessing, appending the entry's suffix to each generated prefix. On the DSK
        /// row, the Comp and Mem layouts drop the per-DSK expansion, so those entries expand only
        /// by stripe. Empty prefixes are skipped.
        /// </summary>
        public void PartialShortCutProcessing<T>(IHardware<T> ihw, SurfaceConfigEntry config_Entry, shorcut_map shortcut_Map, BtnProcess btnProcess = BtnProcess.ProcessBeginningBtnPress) where T : struct
        {
            var index = ihw.Index;
            var hwMode = ihw.HWMode;
            var surfaceMode = _nxGenCS.SurfaceMode;
            var stripe = _nxGenCS.StripeMode;
            var dskKeyDelegates = _nxGenCS.FlexCSDskKeyRowDelegates;
            var defaultBank = _nxGenCS.BankMode;

            bool ignoreDskKey = ControlsHelper.FastEquals(config_Entry.group_scope, "dskrow") && (shortcut_Map.GetLayoutMode == SurfaceModes.Comp || shortcut_Map.GetLayoutMode == SurfaceModes.Mem);
            var shortcut = new StringBuilder();
            foreach (var shortcutExtn in GenerateLoopWithYield(config_Entry, shortcut_Map, ignoreDskKey))
            {
                if (!string.IsNullOrEmpty(shortcutExtn))
                {
                    shortcut.Append(shortcutExtn).Append(shortcut_Map.suffix_shortcut);
                    ShortCutProcessing(ihw, config_Entry, shortcut_Map, shortcut.ToString(), btnProcess);
                    shortcut.Length = 0;
                }
            }
        }

        /// <summary>
        /// Lazily yields the shortcut prefixes for the surface's current state. In Set mode or for
        /// media player entries, it yields the lowercased column id of each active DDR delegate.
        /// Otherwise it yields one or more prefixes for each stripe flag that is set. Mode and
        /// flags are read when enumeration starts.
        /// </summary>
        private IEnumerable<string> GenerateLoopWithYield(SurfaceConfigEntry config_Entry, shorcut_map shortcut_Map, bool ignoreDskKey = false)
        {
            var surfaceMode = _nxGenCS.SurfaceMode;
            var stripe = _nxGenCS.StripeMode;
            var dskKeys = _nxGenCS.FlexCSDskKeyRowDelegates;
            var mediaBinDelegates = _nxGenCS.TheDDrDelegate;
            var defaultBank = _nxGenCS.BankMode;

            var shortcut = new StringBuilder();

            if (surfaceMode.HasFlag(SurfaceModes.Set) || ControlsHelper.FastEquals(config_Entry.group, "mediaplayer"))
            {
                foreach (NxGenCS.DDRDelegates ddr in Enum.GetValues(typeof(NxGenCS.DDRDelegates)))
                {
                    // Skips the zero member and keeps every delegate whose bits are all present in
                    // the active set.
                    if (ddr != 0 && (ddr & mediaBinDelegates) == ddr)
                    {
                        shortcut.Append(_nxGenCS.DDRColumnByDelegates[ddr].Id.ToLower());
                        yield return shortcut.ToString();
                        shortcut.Length = 0;
                    }
                }
            }
            else 
            {
                foreach (Stripe st in Enum.GetValues(typeof(Stripe)))
                {
                    if (st != 0 && (stripe & st) == st)
                    {
                        if (ControlsHelper.FastEquals(config_Entry.group_scope, "dskrow") && !ignoreDskKey)
                        {
                            foreach (NxGenCS.DskKeyRowDelegate delegates in Enum.GetValues(typeof(NxGenCS.DskKeyRowDelegate)))
                            {
                                // Keeps each DSK key delegate already included in dskKeys. Any
                                // member with value zero passes this test for every dskKeys. Each
                                // kept delegate yields a stripe_delegate prefix.
                                if ((delegates | dskKeys) == dskKeys)
                                {
                                    shortcut.Append(st.ToString()).Append("_").Append(delegates);
                                    yield return shortcut.ToString();
                                    shortcut.Length = 0;
                                }
                            }
                        }
                        else if (ControlsHelper.FastEquals(config_Entry.group_scope, "prgrow") && ControlsHelper.FastEquals(shortcut_Map.suffix_shortcut, "_row_named_input"))
                        {
                            string layers = string.Empty;
                            // On the program row, layers ab give the _a suffix, and layers c and
                            // cd both give _c. Any other layer mode gives an empty string, which
                            // the caller skips.
                            if (_nxGenCS.LayerModePerStripe[st] == Layers.ab)
                            {
                                layers = "_a";
                            }
                            else if (_nxGenCS.LayerModePerStripe[st] == Layers.c)
                            {
                                layers = "_c";
                            }
                            else if (_nxGenCS.LayerModePerStripe[st] == Layers.cd)
                            {
                                layers = "_c";
                            }
                            shortcut.Append(st.ToString()).Append(layers);
                            yield return string.IsNullOrEmpty(layers) ? string.Empty : shortcut.ToString();
                            shortcut.Length = 0;

                        }
                        else if (ControlsHelper.FastEquals(config_Entry.group_scope, "prvrow") && ControlsHelper.FastEquals(shortcut_Map.suffix_shortcut, "_row_named_input"))
                        {
                            string layers = string.Empty;
                            // On the preview row, layers ab give _b and cd gives _d. Layer c and
                            // any other mode give an empty string, so no preview shortcut is
                            // produced.
                            if (_nxGenCS.LayerModePerStripe[st] == Layers.ab)
                            {
                                layers = "_b";
                            }
                            else if (_nxGenCS.LayerModePerStripe[st] == Layers.cd)
                            {
                                layers = "_d";
                            }
                            shortcut.Append(st.ToString()).Append(layers);
                            yield return string.IsNullOrEmpty(layers) ? string.Empty : shortcut.ToString();
                            shortcut.Length = 0;

                        }
                        else
                        {
                            // All other entries use the bare stripe name as the prefix.
                            shortcut.Append(st.ToString());
                            yield return shortcut.ToString();
                            shortcut.Length = 0;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// A double punch on a transition delegate button fires the auto shortcut of a T-bar from
        /// the first active switcher model. Background uses T-bar 0. dsk1 uses T-bar 1, or 3 with
        /// Shift. dsk2 uses T-bar 2, or 4 with Shift. Nothing is sent when no switcher model is
        /// active.
        /// </summary>
        private void ProcessDoublePunchTransDelegates(SurfaceConfigEntry config_Entry, string shortcut)
        {
            if (_nxGenCS.GetActiveSwitcherModel().Count() != 0)
            {
                StringBuilder sd_shortcut = new StringBuilder();
                var firstSwitModel = _nxGenCS.GetActiveSwitcherModel().First();
                if (ControlsHelper.FastEquals(config_Entry.name, "background"))
                {
                    sd_shortcut.Append(firstSwitModel.Item2.TheSwitcherPaneData.OutSimInpData.ListOfTBarNames.ElementAt(0)).Append("_auto");
                }
                else if (ControlsHelper.FastEquals(config_Entry.name, "dsk1"))
                {
                    if (_nxGenCS.IsShiftPressed)
                    {
                        sd_shortcut.Append(firstSwitModel.Item2.TheSwitcherPaneData.OutSimInpData.ListOfTBarNames.ElementAt(3)).Append("_auto");
                    }
                    else
                    {
                        sd_shortcut.Append(firstSwitModel.Item2.TheSwitcherPaneData.OutSimInpData.ListOfTBarNames.ElementAt(1)).Append("_auto");
                    }
                }
                else if (ControlsHelper.FastEquals(config_Entry.name, "dsk2"))
                {
                    if (_nxGenCS.IsShiftPressed)
                    {
                        sd_shortcut.Append(firstSwitModel.Item2.TheSwitcherPaneData.OutSimInpData.ListOfTBarNames.ElementAt(4)).Append("_auto");
                    }
                    else
                    {
                        sd_shortcut.Append(firstSwitModel.Item2.TheSwitcherPaneData.OutSimInpData.ListOfTBarNames.ElementAt(2)).Append("_auto");
                    }
                }
                TheShortcuts.TriggerShortcut(sd_shortcut.ToString());
            }
        }

        /// <summary>
        /// Runs on the UI thread. A delegate changes when the pressed button names it or when its
        /// own delegate button is held, so one call can change several delegates. DSK list entry 0
        /// is the background. With more than two DSKs and Shift held, dsk1 and dsk2 use entries 3
        /// and 4 instead of 1 and 2. For example, a main model with four DSKs and Shift held sends
        /// dsk1 to entry 3.
        /// </summary>
        public override void ProcessTransDelegates(SurfaceConfigEntry config_Entry, string shortcut)
        {
            if (this.TheIflexCS.GetActiveSwitcherModel().Count() != 0)
            {
                var firstActiveSwitModel = this.TheIflexCS.GetActiveSwitcherModel(null).First();
                NetUtilities.InvokeIfNecessary(() =>
                { 
                if(ControlsHelper.FastEquals(config_Entry.name, "background") || ((NxGenCS)TheIflexCS).IsBkgdDelegatePressed)
                    {
                    firstActiveSwitModel.Item2.ProcessTransitionDelegateChange(firstActiveSwitModel.Item2.TheSwitcherPaneData.DSKs.First());
                }
                if (ControlsHelper.FastEquals(config_Entry.name, "dsk1") || ((NxGenCS)TheIflexCS).IsDsk1DelegatePressed)
                    {
                    // The number of DSKs depends on whether the model is the main switcher or an
                    // M/E.
                    var n = firstActiveSwitModel.Item2.IsMain ? Versioning.MainNumDSKs : Versioning.MENumDSKs;
                    firstActiveSwitModel.Item2.ProcessTransitionDelegateChange(firstActiveSwitModel.Item2.TheSwitcherPaneData.DSKs.ElementAt((n > 2 && this._nxGenCS.IsShiftPressed) ? 3 : 1));
                }
                if (ControlsHelper.FastEquals(config_Entry.name, "dsk2") || ((NxGenCS)TheIflexCS).IsDsk2DelegatePressed)
                    {
                    var n = firstActiveSwitModel.Item2.IsMain ? Versioning.MainNumDSKs : Versioning.MENumDSKs;
                    firstActiveSwitModel.Item2.ProcessTransitionDelegateChange(firstActiveSwitModel.Item2.TheSwitcherPaneData.DSKs.ElementAt((n > 2 && this._nxGenCS.IsShiftPressed) ? 4 : 2));
                }
                });
            }
            
        }

        /// <summary>
        /// Sends the current joystick delegate flags of the target (main or the followed input) as
        /// one integer. It does nothing when there is no target or the flags are None.
        /// </summary>
        internal void SetShiftTransDelegates()
        {
            this._nxGenCS.TheStateUIChanges.GetFollowPreviewSelectedInput(out var inputBtnName, out _);
            if (!string.IsNullOrEmpty(inputBtnName) || _nxGenCS.IsSelectCamSetToMain)
            {
                var joystickSetting = _nxGenCS.TheJoystickMode.GetJoystickDelegateAndMode(_nxGenCS.IsSelectCamSetToMain? "Main" : inputBtnName);
                if (joystickSetting.Item4 != JoystickMode.JoystickRockerDelegates.None)
                {
                    int delegateFlags = 0;
                    // Adds up the numeric values of the parts that DeconstructFlagsV returns and
                    // that are set. For example, if those parts had values 2 and 4, the sum would
                    // be 6. A sum of zero is sent as 1.
                    foreach (var item in ControlsHelper.DeconstructFlagsV(joystickSetting.Item4))
                    {
                        if(joystickSetting.Item4.HasFlag(item))
                            delegateFlags += (int)item;
                    }
                    
                    if(delegateFlags == 0)
                    {
                        TheShortcuts.TriggerShortcut("joystick_delegate_flags", 1);
                        return;
                    }
                    TheShortcuts.TriggerShortcut("joystick_delegate_flags", delegateFlags);
                }
            }
        }

        /// <summary>
        /// Reads the stored state of a shortcut by name from the shared registry.
        /// </summary>
        internal object GetStateForShortcut(string SHortCutName)
        {
            return TheShortcuts.GetState(SHortCutName);
        }
    }
}
