/*
 * Fans switcher transition shortcuts that arrive on one prefixed delegate out to each selected
 * transition layer, and keeps one TBarState per option to track T-bar position, flip, last sent
 * value and sync. DelegateShortcut takes each incoming shortcut under a lock shared by all
 * instances. Unless the event was created by a delegate, it wraps the handling in begin-changes
 * and finish-changes shortcuts, then rewrites the shortcut name for each selected layer and
 * triggers it again. T-bar positions are kept internally on a 0–100 scale, clamped and inverted
 * for reversed or flipped layers. They are then sent to the view model through SetTBar and echoed
 * to macros as 0–1 values. State-change handlers on the dsk, ftb and take shortcuts update
 * direction and out-of-sync flags, and SetTBarLights mirrors the flip and sync state of the first
 * selected main_ layer on the T-bar lights.
 */
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Framework.UI;

namespace Modules.UI
{
    /// <summary>
    /// One instance serves one prefix; the options array passed in fixes the order shared by
    /// m_optionList, m_TbarStates, TransitionTypes and DirectionShortcuts, so index i names the
    /// same layer in all of them.
    /// </summary>
    public sealed class TransitionDelegate : Components.UI.Shortcuts.Delegate, IDisposable
    {
        /// <summary>
        /// Set once by Dispose(bool), so a later Dispose call or the finalizer does not dispose the
        /// deferred action a second time.
        /// </summary>
        private bool _Disposed;
        /// <summary>
        /// LineupSpeedCycle appends these suffixes to a layer prefix to name the speed preset
        /// shortcut it triggers next.
        /// </summary>
        static readonly string SlowSuffix = "_slow";
        static readonly string MediumSuffix = "_medium";
        static readonly string FastSuffix = "_fast";
        /// <summary>
        /// Replaces the delegate prefix in ReverseToggleShortcut, so the reverse toggle is always
        /// sent to the background layer and not to the selected layers.
        /// </summary>
        static readonly string LayerWithReverse = "background";
        /// <summary>
        /// Internal T-bar range is 0 to 100. Values from shortcuts and macros are 0 to 1 and are
        /// scaled by TBAR_FACTOR, so 0.25 becomes 25.
        /// </summary>
        static readonly double MAX_TBAR_VALUE = 100;
        static readonly double MID_TBAR_VALUE = 50;
        static readonly double MIN_TBAR_VALUE = 0;
        /// <summary>
        /// Slack, in internal units, allowed when testing whether a layer's stored value lies
        /// inside the range the surface handle just swept.
        /// </summary>
        static readonly double SYNC_TOLERANCE = 0.1;
        /// <summary>
        /// Step sizes in internal units: fast up/down move 5, plain up/down move 1 unless the event
        /// carries its own double step.
        /// </summary>
        static readonly double LARGE_TBAR_CHANGE = 5;
        static readonly double SMALL_TBAR_CHANGE = 1;
        /// <summary>
        /// Multiplies 0–1 values into the 0–100 internal scale, and divides them back out on the
        /// way to SetTBar and the macros.
        /// </summary>
        static readonly double TBAR_FACTOR = 100;
        /// <summary>
        /// In LineupSpeed, a layer is adjusted only if its new rate lies within this distance of
        /// the leading layer's new rate.
        /// </summary>
        static readonly double SPEED_SNAP_DISTANCE = 0.066;
        /// <summary>
        /// Indexed by layer index. Only index 0 is Tbar, so IsBackground and IsZoom can be true
        /// only for the first option. Every caller of IsBackground and IsZoom must keep the index
        /// below six.
        /// </summary>
        static readonly TransitionType[] TransitionTypes = new[] {
            TransitionType.Tbar,
            TransitionType.OverlayTransition,
            TransitionType.OverlayTransition,
            TransitionType.OverlayTransition,
            TransitionType.OverlayTransition,
            TransitionType.FadeToBlack };
        ISwitcherViewModel m_SwitcherViewModel;
        private bool _isMEsOn;
        /// <summary>
        /// One state per option, created in the constructor. It holds the stored value, last value
        /// sent from the surface, flip and out-of-sync flags read by the T-bar and light methods.
        /// </summary>
        TBarState[] m_TbarStates;
        bool[] m_AutoStates;
        /// <summary>
        /// False until the first surface value arrives. That first value seeds every layer's Flip
        /// from whether the handle is past the midpoint.
        /// </summary>
        bool m_ProcessedFirstSurfaceMessage;
        /// <summary>
        /// Written by CheckFTB with the latest ftb value. It becomes double.MinValue when the
        /// feedback is neither a non-empty string nor a double.
        /// </summary>
        double m_LastFTBValue;
        /// <summary>
        /// Created in the constructor and disposed in Dispose(true); calling it sets a shortcut
        /// state to the given blink flag at normal dispatcher priority.
        /// </summary>
        private DeferAction<string, bool> _deferBlinkingFTB;
        private string m_Prefix;
        private bool _IsStripe;
        string[] m_TransitionOptions;
        public string Prefix
        {
            get
            {
                return m_Prefix;
            }
        }

        /// <summary>
        /// Option names passed to the constructor; their count sets how many TBarState entries
        /// exist and bounds every per-layer loop.
        /// </summary>
        public string[] TransitionOptions
        {
            get
            {
                return m_TransitionOptions;
            }
        }

        /// <summary>
        /// Matches the name handed to the base constructor as the delegate selection shortcut.
        /// </summary>
        public string TransitionShortcutSelect
        {
            get
            {
                return Prefix + "_delegate"; ;
            }
        }

        /// <summary>
        /// Carries the T-bar position as a double or a parsable string. DelegateShortcut treats it
        /// as absolute when there is no sender, and as a surface movement otherwise.
        /// </summary>
        public string TBarMessage
        {
            get
            {
                return Prefix + "_value";
            }
        }
        /// <summary>
        /// Sends every selected layer to the midpoint, 50, inverted for reversed layers.
        /// </summary>
        public string TBarHalfwayMessage
        {
            get
            {
                return Prefix + "_goto_halfway";
            }
        }
        /// <summary>
        /// Sends every selected layer to 0, so a layer with negative direction goes to 100.
        /// </summary>
        public string TBarTopMessage
        {
            get
            {
                return Prefix + "_goto_top";
            }
        }
        /// <summary>
        /// Moves selected layers toward 0 by 1 unless the event carries a double step. 0 is the top
        /// of the bar.
        /// </summary>
        public string TBarUpMessage
        {
            get
            {
                return Prefix + "_up";
            }
        }
        /// <summary>
        /// Moves selected layers toward 0 by 5, ignoring any value on the event.
        /// </summary>
        public string TBarUpFastMessage
        {
            get
            {
                return Prefix + "_up_fast";
            }
        }
        public string TBarDownMessage
        {
            get
            {
                return Prefix + "_down";
            }
        }
        public string TBarDownFastMessage
        {
            get
            {
                return Prefix + "_down_fast";
            }
        }
        /// <summary>
        /// Adds the background layer to the selection before forwarding an auto; the forwarded
        /// names drop the _with_background part.
        /// </summary>
        public string TBarAutoWithBackgroundMessage
        {
            get
            {
                return Prefix + "_auto_with_background";
            }
        }
        /// <summary>
        /// Forwarded with the _with_speed part kept only on background layers. Other layers get a
        /// plain auto with Value set to false.
        /// </summary>
        public string TBarAutoWithSpeedMessage
        {
            get
            {
                return Prefix + "_auto_with_speed";
            }
        }
        /// <summary>
        /// Adds the background layer to the selection, forwards a plain take to each layer and then
        /// always triggers finish-changes.
        /// </summary>
        public string TBarTakeWithBackgroundMessage
        {
            get
            {
                return Prefix + "_take_with_background";
            }
        }
        /// <summary>
        /// Its state is read as the master auto-running flag, both for the master and, with the
        /// prefix swapped, for each layer.
        /// </summary>
        public string TBarAutoMessage
        {
            get
            {
                return Prefix + "_auto";
            }
        }
        /// <summary>
        /// Not fanned out here; it goes straight to the base delegate handling.
        /// </summary>
        public string TBarPreviewAutoMessage
        {
            get
            {
                return Prefix + "_preview_auto";
            }
        }
        public string TBarTakeMessage
        {
            get
            {
                return Prefix + "_take";
            }
        }
        /// <summary>
        /// Grouped with the other auto messages, so it is forwarded per layer only when the layer's
        /// auto state matches the master's.
        /// </summary>
        public string TBarReversedAutoMessage
        {
            get
            {
                return Prefix + "_reversed_auto";
            }
        }
        /// <summary>
        /// Previous and next are sent only to the selected layers at the edge of the current effect
        /// index range, see LineupEffectSelection.
        /// </summary>
        public string SelectPreviousMessage
        {
            get
            {
                return Prefix + "_select_prev";
            }
        }
        public string SelectNextMessage
        {
            get
            {
                return Prefix + "_select_next";
            }
        }

        // Media Switcher: added for switching transitions between main and DSK, in ME rows
        public string SwitchTransitionMessage
        {
            get
            {
                return Prefix + "_switch_transition";
            }
        }

        /// <summary>
        /// Its per-layer state holds the current rate that LineupSpeed reads to line layers up.
        /// </summary>
        public string AdjustSpeedMessage
        {
            get
            {
                return Prefix + "_adjust_speed";
            }
        }

        /// <summary>
        /// Cycles all selected layers to one preset chosen from the first selected layer's speed.
        /// </summary>
        public string NextSpeedPresetMessage
        {
            get
            {
                return Prefix + "_speed_next_preset";
            }
        }

        /// <summary>
        /// Each layer's state under this name holds its current effect index, read as an int.
        /// </summary>
        public string SelectedIndexMessage
        {
            get
            {
                return Prefix + "_select_index";
            }
        }
        /// <summary>
        /// Forwarded unchanged in value to the background layer through LayerWithReverse.
        /// </summary>
        public string ReverseToggleShortcut
        {
            get
            {
                return Prefix + "_transition_toggle_reverse";
            }
        }

        /// <summary>
        /// CheckFTB records values that arrive under this name; the same name is attached for state
        /// changes in the constructor.
        /// </summary>
        public string FtbValueShortcut
        {
            get
            {
                return Prefix + "_ftb_value";
            }
        }

        /// <summary>
        /// Entry i is the direction state shortcut for layer i. Entry 0 is a fixed label. The
        /// Dsk/Ftb value handlers write 1 or -1 under these names, and GetDirection reads them
        /// back. A new array is built on every read.
        /// </summary>
        public string[] DirectionShortcuts
        {
            get
            {
                return new string[] {
                    "NONE",
                    m_Prefix + "_dsk1_direction",
                    m_Prefix + "_dsk2_direction",
                    m_Prefix + "_dsk3_direction",
                    m_Prefix + "_dsk4_direction",
                    m_Prefix + "_ftb_direction" };
            }
        }
        /// <summary>
        /// Returned as ClientShortcuts; a new array is built on every read.
        /// </summary>
        public string[] TransitionShortcuts
        {
            get
            {
                return new string[] {
                    Prefix + "_auto",
                    Prefix + "_reversed_auto",
                    Prefix + "_take",
                    Prefix + "_take_with_background",
                    Prefix + "_auto_with_background",
                    Prefix + "_auto_with_speed",

                    Prefix + "_up",
                    Prefix + "_down",
                    Prefix + "_up_fast",
                    Prefix + "_down_fast",
                    Prefix + "_goto_halfway",
                    Prefix + "_goto_top",

                    Prefix + "_value",
                    Prefix + "_toggle_reverse",
                    Prefix + "_toggle_autoreverse",

                    // For the transition effects
                    Prefix + "_select_index",
                    Prefix + "_select_next",
                    Prefix + "_select_prev",   
                    Prefix + "_select_fade",
                    Prefix + "_slow",
                    Prefix + "_medium",
                    Prefix + "_fast",
                    Prefix + "_speed",
                    Prefix + "_speed_next_preset",
                    Prefix + "_speed_increase",
                    Prefix + "_speed_decrease",
                    Prefix + "_select_saved_nonfade_transition",

                    Prefix + "_switch_transition",
                    Prefix + "_adjust_speed"};
            }
        }
        /// <summary>
        /// DelegateState drops feedback whose full name is in this list, so T-bar movement on any
        /// layer is not routed back through the base delegate.
        /// </summary>
        public string[] TbarRelatedShortcuts
        {
            get
            {
                return new string[]
                {
                    // Main
                    Prefix + "_up",
                    Prefix + "_down",
                    Prefix + "_up_fast",
                    Prefix + "_down_fast",
                    Prefix + "_value",
                    Prefix + "_goto_halfway",
                    Prefix + "_goto_top",

                    //DSK1
                    Prefix + "_dsk1_up",
                    Prefix + "_dsk1_down",
                    Prefix + "_dsk1_up_fast",
                    Prefix + "_dsk1_down_fast",
                    Prefix + "_dsk1_value",
                    Prefix + "_dsk1_goto_halfway",
                    Prefix + "_dsk1_goto_top",

                    //DSK2
                    Prefix + "_dsk2_up",
                    Prefix + "_dsk2_down",
                    Prefix + "_dsk2_up_fast",
                    Prefix + "_dsk2_down_fast",
                    Prefix + "_dsk2_value",
                    Prefix + "_dsk2_goto_halfway",
                    Prefix + "_dsk2_goto_top",

                    //DSK3
                    Prefix + "_dsk3_up",
                    Prefix + "_dsk3_down",
                    Prefix + "_dsk3_up_fast",
                    Prefix + "_dsk3_down_fast",
                    Prefix + "_dsk3_value",
                    Prefix + "_dsk3_goto_halfway",
                    Prefix + "_dsk3_goto_top",

                    //DSK4
                    Prefix + "_dsk4_up",
                    Prefix + "_dsk4_down",
                    Prefix + "_dsk4_up_fast",
                    Prefix + "_dsk4_down_fast",
                    Prefix + "_dsk4_value",
                    Prefix + "_dsk4_goto_halfway",
                    Prefix + "_dsk4_goto_top",

                    //ftb
                    Prefix + "_ftb_up",
                    Prefix + "_ftb_down",
                    Prefix + "_ftb_up_fast",
                    Prefix + "_ftb_down_fast",
                    Prefix + "_ftb_value",
                    Prefix + "_ftb_goto_halfway",
                    Prefix + "_ftb_goto_top",
                };
            }
        }

        /// <summary>
        /// Standard dispose pattern: releases the deferred action and stops the finalizer from
        /// running again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// disposing is true only when called from Dispose(); from the finalizer the deferred
        /// action object is left alone.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing && _deferBlinkingFTB != null)
                {
                    _deferBlinkingFTB.Dispose();
                }
                _Disposed = true;
            }
        }
        /// <summary>
        /// Passes false so only the disposed flag is set while finalizing.
        /// </summary>
        ~TransitionDelegate()
        {
            Dispose(false);
        }

        /// <summary>
        /// Marks a layer out of sync when the grabbed delegate names contain the second underscore
        /// segment of its option name, such as dsk2 for main_dsk2. Options without an underscore
        /// are never matched.
        /// </summary>
        void HandleTbarGrabbed(object sender, TbarGrabbedEventArgs args)
        {
            for (int i = 0; i < TransitionOptions.Count(); i++)
            {
                // Splitting main_dsk2 on '_' gives main and dsk2; only index 1 is tested, so a
                // third segment is ignored.
                string[] optionSplit = TransitionOptions[i].Split('_');
                // Contains is a substring test, so the segment matches any delegate name that
                // includes it.
                if (optionSplit.Count() > 1 && args.Delegates.Any(del => del.Contains(optionSplit[1])))
                {
                    m_TbarStates[i].OutOfSync = true;
                    SetTBarLights();
                }
            }
        }

        /// <summary>
        /// The setter moves the TbarGrabbed subscription from the old view model to the new one.
        /// The value is cast to the concrete SwitcherViewModel class to reach that event.
        /// </summary>
        public ISwitcherViewModel SwitcherViewModel
        {
            get
            {
                return m_SwitcherViewModel;
            }
            set
            {
                // Unhooks the previous model first so a replaced view model no longer drives this
                // delegate.
                if (m_SwitcherViewModel != null)
                {
                    ((Components.UI.Switcher.SwitcherViewModel)m_SwitcherViewModel).TbarGrabbed -= HandleTbarGrabbed;
                }
                m_SwitcherViewModel = value;
                ((Components.UI.Switcher.SwitcherViewModel)m_SwitcherViewModel).TbarGrabbed += HandleTbarGrabbed;
            }
        }
        /// <summary>
        /// Static, so shortcut handling is serialized across every TransitionDelegate instance and
        /// not just per prefix.
        /// </summary>
        static object m_LockObject = new object();
        /// <summary>
        /// Prefix, options and the stripe flag are stored before base.Init(), so any call Init
        /// makes to the overridden Options or ClientShortcuts already sees them. The state arrays
        /// are sized from the options afterwards.
        /// </summary>
        public TransitionDelegate(string prefix, string[] options, bool IsStripe = false)
            : base(prefix, prefix + "_delegate")
        {
            m_Prefix = prefix;
            m_TransitionOptions = options;
            _IsStripe = IsStripe;
            base.Init();

            m_TbarStates = new TBarState[TransitionOptions.Count()];
            m_AutoStates = new bool[TransitionOptions.Count()];
            for (int i = 0; i < m_TbarStates.Count(); i++)
            {
                // Removes the prefix and the joining underscores. With prefix main, option
                // main_dsk1 gives dsk1, the value the Dsk*OnTake handlers compare against. Replace
                // removes every occurrence of the prefix, not only a leading one.
                string suffix = TransitionOptions[i].Replace(m_Prefix, "").Trim('_');
                m_TbarStates[i] = new TBarState(m_Prefix, suffix, i);
            }
            // Selection changes only refresh the T-bar lights; the stored layer values are not
            // touched.
            base.SelectionChanged += HandleSelectionChanged;

            m_LastFTBValue = 0.0;

            // Attached to two names, but CheckFTB acts only when the name is the ftb value
            // shortcut.
            ms_shortcuts.AttachToStateChange(m_delegateFlaggedSelectShortcut, CheckFTB);
            ms_shortcuts.AttachToStateChange(FtbValueShortcut, CheckFTB);

            // Monitor DSK ON/OFF on Take so as to force TBAR re-elaboration.
            ms_shortcuts.AttachToStateChange(m_Prefix + "_dsk1_value", Dsk1ValueChanged);
            ms_shortcuts.AttachToStateChange(m_Prefix + "_dsk2_value", Dsk2ValueChanged);
            ms_shortcuts.AttachToStateChange(m_Prefix + "_dsk3_value", Dsk3ValueChanged);
            ms_shortcuts.AttachToStateChange(m_Prefix + "_dsk4_value", Dsk4ValueChanged);
            ms_shortcuts.AttachToStateChange(m_Prefix + "_ftb_value", FtbValueChanged);
            // Take state changes only flag the matching layer out of sync; the value hooks above
            // are what write the take and direction states.
            ms_shortcuts.AttachToStateChange(m_Prefix + "_dsk1_take", Dsk1OnTake);
            ms_shortcuts.AttachToStateChange(m_Prefix + "_dsk2_take", Dsk2OnTake);
            ms_shortcuts.AttachToStateChange(m_Prefix + "_dsk3_take", Dsk3OnTake);
            ms_shortcuts.AttachToStateChange(m_Prefix + "_dsk4_take", Dsk4OnTake);

            // Each call toggles _isMEsOn and refreshes the lights, whatever the event carries.
            ms_shortcuts.AttachToShortcut("main_mes_delegate", Main_MEs_DelegateChanged);

            // For each option, the value message is rewritten with the option name in place of
            // m_delegatePrefix, so each layer's own value feedback reaches UpdateUITbarVisuals.
            foreach (string ops in this.Options)
            {
                string shortcut = TBarMessage.ReplaceFirst(m_delegatePrefix, ops);
                ms_shortcuts.AttachToStateChange(shortcut, UpdateUITbarVisuals);
            }

            // The action is created without running and is disposed in Dispose(true).
            _deferBlinkingFTB = new DeferAction<string, bool>((shrtCut, blink) =>
            {
                ms_shortcuts.SetState(shrtCut, blink, string.Empty, true);
            }, DispatcherPriority.Normal, false);
        }

        /// <summary>
        /// The base delegate sees the transition options as its options, in the same order as
        /// m_TbarStates.
        /// </summary>
        public override string[] Options
        {
            get
            {
                return TransitionOptions;
            }
        }
        public override string[] ClientShortcuts
        {
            get
            {
                return TransitionShortcuts;
            }
        }
        /// <summary>
        /// Main router for delegated shortcuts. In stripe mode, or with null arguments, nothing is
        /// done and Delegated stays unset.
        /// </summary>
        protected sealed override void DelegateShortcut(object sender, ShortcutEventArgs e)
        {
            if (_IsStripe)
            {
                return;
            }

            if (e == null)
            {
                return;
            }

            // The SenderName contains the source of the action, like "external" for commands from the Surface
            // or "Keyboard_Repeat" for auto-repeating keyboard keys.
            string senderName = string.IsNullOrEmpty(e.SenderName) ? "" : e.SenderName;
            // Set before any early return below, so even a dropped keyboard repeat counts as
            // handled.
            e.Delegated = true;

            // Find the layer value of the main layer.
            double syncTColor = 0;
            // Takes the value of the first selected option in option order. With nothing selected,
            // syncTColor stays 0 and counts as being at an end.
            for (int i = 0; i < TransitionOptions.Count(); i++)
            {
                DelegateOption option = m_optionList[i];
                if (SelectedOptions.Contains(option))
                {
                    syncTColor = m_TbarStates[i].TbarValue;
                    break;
                }
            }

            // If a keyboard key is held down to drive the T-Bar, its auto-repeat would make the layers jump
            // once the T-Bar has reached either end.
            bool atEnd = (syncTColor == MIN_TBAR_VALUE) || (syncTColor == MAX_TBAR_VALUE);
            // Only keyboard auto-repeat without an explicit double step is protected. For example,
            // holding up at value 0 returns here before any begin-changes is sent.
            bool overkillProtect = senderName.ToLower().Equals("keyboard_repeat") &&
                ((e.Value == null) || !(e.Value is double));
            if (atEnd && overkillProtect)
            {
                return;
            }

            // Everything from begin-changes to finish-changes runs under the static lock.
            lock (m_LockObject)
            {
                // Forwarded events carry CreatedByDelegate, so nested triggers do not open a
                // second begin/finish bracket. This check pairs with the one at the end.
                if (!e.CreatedByDelegate)
                {
                    ms_shortcuts.TriggerShortcut(SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs(), ShortcutProcessing.Router, true);
                }

                // The reverse toggle is not fanned out to the selection; it goes to the background
                // layer only.
                if (e.ShortcutName == ReverseToggleShortcut)
                {
                    // Media Switcher Mod: Added to workaround problem where zoom is mirroring on mutli-layer effects after being copied from key.
                    string outShortcut = ReverseToggleShortcut.ReplaceFirst(Prefix, LayerWithReverse);
                    ms_shortcuts.TriggerShortcut(outShortcut, new ShortcutEventArgs(outShortcut, e.Value), ShortcutProcessing.Router, e.IsLogged);
                }
                else if (    e.ShortcutName == TBarAutoMessage
                          || e.ShortcutName == TBarReversedAutoMessage
                          || e.ShortcutName == TBarAutoWithBackgroundMessage
                          || e.ShortcutName == TBarAutoWithSpeedMessage)
                {
                    // The master auto state counts as running when it is true, or a string that
                    // bool.Parse reads as true. A non-empty string must be True or False in any
                    // case.
                    object state = ms_shortcuts.GetState(TBarAutoMessage);
                    bool currentAuto = ((state is bool) && ((bool)state))
                        || ((state is string) && !string.IsNullOrEmpty((string)state) && bool.Parse((string)state));
                    // Works on a copy, so adding the background or removing layers below does not
                    // change the base selection.
                    List<DelegateOption> selectedOptions = SelectedOptions.ToList();

                    // Finds the background option by a case-insensitive search for background in
                    // its prefix, and adds it only if it is not already selected.
                    if (e.ShortcutName == TBarAutoWithBackgroundMessage)
                    {
                        // Add background transition to the selection.
                        DelegateOption bgOption = m_optionList.Where(opt => opt.Prefix.ToLowerInvariant().Contains("background")).FirstOrDefault();
                        if ((bgOption != null) && !selectedOptions.Contains(bgOption))
                        {
                            selectedOptions.Add(bgOption);
                        }
                    }

                    // Runs only when the selection holds a background layer, the pane data chain
                    // is present and OutSimInpData reports its special take mode. Without the view
                    // model the selection is forwarded as is.
                    if (selectedOptions.Any(opt => opt.Prefix.Contains("background")) &&
                       (SwitcherViewModel != null) &&
                       (SwitcherViewModel.TheSwitcherPaneData != null) &&
                       (SwitcherViewModel.TheSwitcherPaneData.OutSimInpData != null) &&
                        SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.IsInRossMode)
                    {
                        // We are cutting the background in Ross Mode. We want to apply the Take to all layers as per the user's Hardware Buttons configuration.
                        SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.PrepareDelegatesInRegularModeAndRossMode(false);
                        // The delegates are prepared and the taking-off mode is set before the
                        // per-layer check, because
                        // ShouldDskInRossModeAndInTransitionWithBackgroundBeRemoved reads that
                        // state.
                        SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.SetRossModeForTakingOFF();

                        // Collects the prefixes of non-background layers that OutSimInpData says
                        // to leave out. Those layers are then removed from the copy, so they get
                        // no auto.
                        List<string> DidNotMakeTheCut = new List<string>();
                        // The background is skipped wherever it sits in the selection, including
                        // when it was appended last.
                        foreach (var delOpt in selectedOptions.Where(opt => !opt.Prefix.Contains("background"))) // Skip the background.
                        {
                            if (SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.ShouldDskInRossModeAndInTransitionWithBackgroundBeRemoved(delOpt.Prefix))
                            {
                                DidNotMakeTheCut.Add(delOpt.Prefix);
                            }
                        }

                        // Removal is by prefix. For example, with selection [main_dsk1,
                        // background] and main_dsk1 flagged, only the background is forwarded.
                        selectedOptions.RemoveAll(del => DidNotMakeTheCut.Contains(del.Prefix));
                    }

                    // After the prefix is swapped, _with_background is stripped, so
                    // main_auto_with_background becomes a plain _auto for that layer.
                    foreach (DelegateOption option in selectedOptions)
                    {
                        // Handle all the options that are relevant.
                        string outShortcut = e.ShortcutName.ReplaceFirst(Prefix, option.Prefix).Replace("_with_background", "");

                        // SpeedUp is set only for non-background layers under the with-speed
                        // message, after their name loses _with_speed.
                        bool SpeedUp = false;
                        if (e.ShortcutName == TBarAutoWithSpeedMessage)
                        {
                            // Only have a shortcut for this for the background.
                            if (!outShortcut.Contains("background"))
                            {
                                outShortcut = outShortcut.Replace("_with_speed", "");

                                // Override the speed setting and up the speed by one to get twice as fast whether normal
                                // is slow, medium or fast.
                                SpeedUp = true;
                            }
                        }
                        // Reads this layer's own auto state under its prefix and compares it with
                        // the master's. A layer whose running state differs from the master, such
                        // as idle while the master runs, is skipped.
                        string transitionRunningShortcut = TBarAutoMessage.ReplaceFirst(Prefix, option.Prefix);
                        object alsoState = ms_shortcuts.GetState(transitionRunningShortcut);
                        bool matches = ((alsoState is bool) && ((bool)alsoState))
                            || ((alsoState is string) && !string.IsNullOrEmpty((string)alsoState) && bool.Parse((string)alsoState));
                        // Forwards a clone, so the original event's name and flags stay unchanged
                        // for the code after the branch.
                        if (matches == currentAuto)
                        {
                            ShortcutEventArgs newArgs = e.Clone();
                            newArgs.ShortcutName = outShortcut;
                            newArgs.CreatedByDelegate = true;

                            // Only sped-up forwards have Value replaced with false; other forwards
                            // keep the original value.
                            if (SpeedUp)
                            {
                                // This makes the Media Switcher not do the speed decrement when it happens,
                                // so the delegation is squared up.
                                newArgs.Value = false;
                            }

                            ms_shortcuts.TriggerShortcut(outShortcut, newArgs, ShortcutProcessing.Router, e.IsLogged);
                        }
                    }
                }
                else if (e.ShortcutName.Equals(TBarPreviewAutoMessage))
                {
                    base.DelegateShortcut(sender, e);
                }
                else if (e.ShortcutName == TBarMessage)
                {
                    // A double with no sender is an absolute 0–1 position scaled to 0–100, so 0.3
                    // becomes 30. A double with a sender is passed unscaled, because
                    // ProcessSurfaceTBarValue works in 0–100 units.
                    if (e.Value?.GetType() == typeof(double))
                    {
                        // From TBar: 100 is down, 0 is up - Have to normalize and flip for T bar value 
                        if (string.IsNullOrEmpty(senderName))
                        {
                            ProcessTBarValue((double)((double)e.Value) * TBAR_FACTOR);
                        }
                        else
                        {
                            // The prepare and taking-off calls run only when the background is
                            // delegated and the special take mode is on; otherwise the value goes
                            // straight to the surface handler.
                            if ((SwitcherViewModel != null) &&
                               (SwitcherViewModel.TheSwitcherPaneData != null) &&
                               (SwitcherViewModel.TheSwitcherPaneData.OutSimInpData != null) &&
                                SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.BkgdDelegated &&
                                SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.IsInRossMode)
                            {
                                // We are applying the background transition in Ross mode, which means that if we are adding a foreground
                                // transition there is an implied take. So we need to prepare all layers as if it were a hard Take, but
                                // only where the transitions match, and also apply the user's Hardware Buttons configuration.
                                SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.PrepareDelegatesInRegularModeAndRossMode(false);
                                SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.SetRossModeForTakingOFF();
                            }

                            // Senders named external or flex, in any case, take the surface sync
                            // path. Any other sender takes the plain inverted path.
                            ProcessSurfaceTBarValue((double)e.Value, senderName.Equals("external", StringComparison.OrdinalIgnoreCase) || senderName.Equals("flex", StringComparison.OrdinalIgnoreCase));
                        }
                    }
                    else if (e.Value?.GetType() == typeof(string))
                    {
                        // The string form follows the same split, but here only external selects
                        // the surface path.
                        double value = 0;
                        // double.TryParse uses the current culture. A string that does not parse
                        // is ignored, with no T-bar change.
                        if (double.TryParse((string)e.Value, out value))
                        {
                            if (string.IsNullOrEmpty(senderName))
                            {
                                ProcessTBarValue(value * TBAR_FACTOR);
                            }
                            else
                            {
                                if ((SwitcherViewModel != null) &&
                                   (SwitcherViewModel.TheSwitcherPaneData != null) &&
                                   (SwitcherViewModel.TheSwitcherPaneData.OutSimInpData != null) &&
                                    SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.BkgdDelegated &&
                                    SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.IsInRossMode)
                                {
                                    // We are applying the background transition in Ross mode, which means that if we are adding a foreground
                                    // transition there is an implied take. So we need to prepare all layers as if it were a hard Take, but
                                    // only where the transitions match, and also apply the user's Hardware Buttons configuration.
                                    SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.PrepareDelegatesInRegularModeAndRossMode(false);
                                    SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.SetRossModeForTakingOFF();
                                }
                                ProcessSurfaceTBarValue(value, senderName.Equals("external", StringComparison.OrdinalIgnoreCase));
                            }
                        }
                    }
                }
                else if (e.ShortcutName == TBarHalfwayMessage)
                {
                    // Halfway is the same for direct and reversed layers, since 100 - 50 is 50.
                    ProcessTBarValue(MID_TBAR_VALUE);
                }
                else if (e.ShortcutName == TBarTopMessage)
                {
                    // Top is 0 for direct layers; ProcessTBarValue turns it into 100 for layers
                    // whose direction is negative.
                    ProcessTBarValue(MIN_TBAR_VALUE);
                }
                else if (e.ShortcutName == TBarUpMessage)
                {
                    // A double on the event is used as the raw step in internal units. Otherwise
                    // up moves by -1 and down by +1. The keyboard-repeat flag makes layers at
                    // either end stay put.
                    ProcessTBarChange((((e.Value != null) && (e.Value is double)) ? (double)e.Value : (-SMALL_TBAR_CHANGE)), overkillProtect);
                }
                else if (e.ShortcutName == TBarDownMessage)
                {
                    ProcessTBarChange((((e.Value != null) && (e.Value is double)) ? (double)e.Value : (SMALL_TBAR_CHANGE)), overkillProtect);
                }
                else if (e.ShortcutName == TBarUpFastMessage)
                {
                    // Fast steps ignore the event value and move by 5 in internal units.
                    ProcessTBarChange(-LARGE_TBAR_CHANGE, overkillProtect);
                }
                else if (e.ShortcutName == TBarDownFastMessage)
                {
                    ProcessTBarChange(LARGE_TBAR_CHANGE, overkillProtect);
                }
                else if ((e.ShortcutName == SelectPreviousMessage) ||
                         (e.ShortcutName == SelectNextMessage) ||
                         (e.ShortcutName == SwitchTransitionMessage))
                {
                    // Previous always goes left. Next and switch go left only when the event
                    // carries a negative int.
                    bool goLeft =(e.ShortcutName == SelectPreviousMessage) ||
                                 (e.Value is int && ((int)e.Value) < 0);

                    // LineupEffectSelection also applies when the name does not start with the
                    // delegate prefix; in that case it does nothing.
                    LineupEffectSelection(null, e, goLeft);
                }
                else if (e.ShortcutName == AdjustSpeedMessage)
                {
                    // Speed adjustments line up the selected layers on the first layer's new rate.
                    LineupSpeed(null, e);
                }
                else if (e.ShortcutName == NextSpeedPresetMessage)
                {
                    // The preset is picked once from the first selected layer and applied to all
                    // of them.
                    LineupSpeedCycle(null, e);
                }
                else if (e.ShortcutName == TBarTakeWithBackgroundMessage)
                {
                    // Add background transition to the selection.
                    List<DelegateOption> selectedOptions = SelectedOptions.ToList();
                    // Same background lookup as the auto branch, case-insensitive, and added only
                    // once.
                    DelegateOption bgOption = m_optionList.Where(opt => opt.Prefix.ToLowerInvariant().Contains("background")).FirstOrDefault();
                    if ((bgOption != null) && !selectedOptions.Contains(bgOption))
                    {
                        selectedOptions.Add(bgOption);
                    }
                    // Layers are forwarded only if the take name starts with the delegate prefix.
                    // Finish-changes below is triggered either way.
                    if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
                    {
                        foreach (DelegateOption option in selectedOptions)
                        {
                            // Handle all the options that are relevant.
                            string outShortcut = e.ShortcutName.ReplaceFirst(m_delegatePrefix, option.Prefix).Replace("_with_background", "");
                            ShortcutEventArgs newArgs = e.Clone();
                            newArgs.ShortcutName = outShortcut;
                            newArgs.CreatedByDelegate = true;
                            e.Delegated = true;
                            ms_shortcuts.TriggerShortcut(outShortcut, newArgs, ShortcutProcessing.Router, e.IsLogged);
                        }
                    }

                    // End all changes by triggering the F/B forwarding of them all.
                    ms_shortcuts.TriggerShortcut(SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(SWITCHER_FINISH_CHANGES, null), ShortcutProcessing.Router, false);
                }
                else if (e.ShortcutName == TBarTakeMessage)
                {
                    // The take is ignored when no view model is set.
                    if (SwitcherViewModel != null)
                    {
                        List<DelegateOption> selectedOptions = SelectedOptions.ToList();
                        if (selectedOptions.Any(opt => opt.Prefix.Contains("background")) &&
                           (SwitcherViewModel != null) &&
                           (SwitcherViewModel.TheSwitcherPaneData != null) &&
                           (SwitcherViewModel.TheSwitcherPaneData.OutSimInpData != null) &&
                            SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.IsInRossMode)
                        {
                            // We are taking a possible background transition in Ross Mode. We want to apply the Take to all layers as per the user's Hardware Buttons configuration.
                            SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.PrepareDelegatesInRegularModeAndRossMode(false);
                            SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.SetRossModeForTakingOFF();

                            List<string> DidNotMakeTheCut = new List<string>();
                            // The first selected option is exempt from the removal check; every
                            // later one is asked whether to leave the take.
                            foreach (var delOpt in selectedOptions.Skip(1)) // Skip the background.
                            {
                                if (SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.ShouldDskInRossModeAndInTransitionWithBackgroundBeRemoved(delOpt.Prefix))
                                {
                                    DidNotMakeTheCut.Add(delOpt.Prefix);
                                }
                            }

                            selectedOptions.RemoveAll(del => DidNotMakeTheCut.Contains(del.Prefix));
                        }

                        // Takes are forwarded under the layer prefix with the rest of the name
                        // unchanged.
                        foreach (DelegateOption option in selectedOptions)
                        {
                            // Handle all the options that are relevant.
                            string outShortcut = e.ShortcutName.ReplaceFirst(m_delegatePrefix, option.Prefix);
                            ShortcutEventArgs newArgs = e.Clone();
                            newArgs.ShortcutName = outShortcut;
                            newArgs.CreatedByDelegate = true;
                            e.Delegated = true;
                            ms_shortcuts.TriggerShortcut(outShortcut, newArgs, ShortcutProcessing.Router, e.IsLogged);
                        }
                    }
                }
                else
                {
                    // Pass it on to someone else.
                    base.DelegateShortcut(sender, e);
                }
                // Closes the bracket opened at the top for events that did not come from a
                // delegate.
                if (!e.CreatedByDelegate)
                {
                    ms_shortcuts.TriggerShortcut(SWITCHER_FINISH_CHANGES, new ShortcutEventArgs(), ShortcutProcessing.Router, true);
                }
            }
        }

        /// <summary>
        /// Applies a relative step to each selected layer. The step is signed by the layer's
        /// direction and the result is clamped to 0–100. Then one SetTBar call carries all changed
        /// layers.
        /// </summary>
        void ProcessTBarChange(double changeAmount, bool layersStopIfAtTop)
        {
            List<KeyValuePair<string, double>> selectedOptions = new List<KeyValuePair<string, double>>();
            for (int i = 0; i < TransitionOptions.Count(); i++)
            {
                // With layersStopIfAtTop, a layer already at 0 or 100 is skipped so keyboard
                // repeat cannot push it past the end.
                if (!layersStopIfAtTop || (m_TbarStates[i].TbarValue != MIN_TBAR_VALUE &&
                                           m_TbarStates[i].TbarValue != MAX_TBAR_VALUE))
                {
                    // A reversed layer with direction -1 moves the other way. For example, a step
                    // of +5 from 40 gives 35.
                    double change = changeAmount * GetDirection(i);
                    double curValue = m_TbarStates[i].TbarValue + change;
                    // Clamping keeps the sum in range. For example, 98 plus a step of 5 gives 103,
                    // which becomes 100.
                    if (curValue < MIN_TBAR_VALUE)
                    {
                        curValue = MIN_TBAR_VALUE;
                    }
                    if (curValue > MAX_TBAR_VALUE)
                    {
                        curValue = MAX_TBAR_VALUE;
                    }
                    DelegateOption option = m_optionList[i];
                    // Direction and clamping are worked out for every layer, but only selected
                    // layers are stored, marked out of sync and sent.
                    if (SelectedOptions.Contains(option))
                    {
                        m_TbarStates[i].TbarValue = curValue;
                        m_TbarStates[i].OutOfSync = true;
                        this.SetTBarLights();
                        selectedOptions.Add(new KeyValuePair<string, double>(option.Prefix, (curValue / TBAR_FACTOR)));
                        Shortcuts.GetShortcuts().SendShortcutToMacro(option.Prefix + "_value", curValue / TBAR_FACTOR);
                    }
                }
            }
            // SetTBar is skipped when no layer changed or there is no view model; the macro echo
            // has already gone out.
            if ((selectedOptions.Count() > 0) && (SwitcherViewModel != null))
            {
                SwitcherViewModel.SetTBar(selectedOptions.ToArray());
            }
        }
        /// <summary>
        /// Sets every selected layer to one absolute position. It clamps to 0–100 first and inverts
        /// the position for layers with negative direction, so 30 becomes 70.
        /// </summary>
        void ProcessTBarValue(double tbarValue)
        {
            List<KeyValuePair<string, double>> selectedOptions = new List<KeyValuePair<string, double>>();
            if (tbarValue < MIN_TBAR_VALUE)
            {
                tbarValue = MIN_TBAR_VALUE;
            }
            if (tbarValue > MAX_TBAR_VALUE)
            {
                tbarValue = MAX_TBAR_VALUE;
            }

            for (int i = 0; i < TransitionOptions.Count(); i++)
            {
                double curValue = tbarValue;
                DelegateOption option = m_optionList[i];
                // Only a negative direction inverts; a direction of 0 from an unparsable state is
                // treated as direct.
                if (GetDirection(i) < 0)
                {
                    curValue = MAX_TBAR_VALUE - curValue;
                }
                // Each stored layer is flagged out of sync, because the value did not come from
                // the physical handle.
                if (SelectedOptions.Contains(option))
                {
                    m_TbarStates[i].TbarValue = curValue;
                    m_TbarStates[i].OutOfSync = true;
                    this.SetTBarLights();
                    selectedOptions.Add(new KeyValuePair<string, double>(option.Prefix, (curValue / TBAR_FACTOR)));
                    Shortcuts.GetShortcuts().SendShortcutToMacro(option.Prefix + "_value", curValue / TBAR_FACTOR);
                }
            }
            if ((selectedOptions.Count() > 0) && (SwitcherViewModel != null))
            {
                SwitcherViewModel.SetTBar(selectedOptions.ToArray());
            }
        }

        /// <summary>
        /// Updates Flip and LastValueSent from a handle position without changing stored values or
        /// sending anything. It keeps the surface tracking current when no transition is driven.
        /// </summary>
        public void ProcessTbarChangedWithoutMe(double tbarValue, bool isFlex = false)
        {
            // A flex source reseeds the flips on every call; other sources seed them only on the
            // first call. For example, 80 flips every layer, since it is past 50.
            if ((isFlex) || (!m_ProcessedFirstSurfaceMessage))
            {
                for (int i = 0; i < TransitionOptions.Count(); i++)
                {
                    m_TbarStates[i].Flip = (tbarValue > MID_TBAR_VALUE);
                }
                this.SetTBarLights();
                m_ProcessedFirstSurfaceMessage = true;
            }

            if (tbarValue < MIN_TBAR_VALUE)
            {
                tbarValue = MIN_TBAR_VALUE;
            }
            if (tbarValue > MAX_TBAR_VALUE)
            {
                tbarValue = MAX_TBAR_VALUE;
            }

            for (int i = 0; i < TransitionOptions.Count(); i++)
            {
                double curValue = tbarValue;
                // A zoom layer is always flipped before the end-of-travel check.
                if (IsZoom(i))
                {
                    m_TbarStates[i].Flip = true;
                }
                bool flippedHere = false;
                bool wasFlipped = m_TbarStates[i].Flip;
                // A background layer whose handle reaches its far end, 100 unflipped or 0 flipped,
                // toggles Flip. Other layers never toggle here.
                if (((curValue == MAX_TBAR_VALUE) && !m_TbarStates[i].Flip) ||
                    ((curValue == MIN_TBAR_VALUE) && m_TbarStates[i].Flip))
                {
                    if(IsBackground(i))
                    {
                        m_TbarStates[i].Flip = !m_TbarStates[i].Flip;
                        flippedHere = true;
                    }
                }
                // The inversion uses the flip state from before the toggle. For example, a flipped
                // layer at 40 records 60.
                if (wasFlipped)
                {
                    curValue = MAX_TBAR_VALUE - curValue;
                }
                // A background that just flipped records 0, the start of its next travel.
                if (flippedHere)
                {
                    m_TbarStates[i].LastValueSent = 0;
                }
                else
                {
                    m_TbarStates[i].LastValueSent = curValue;
                }
            }
        }

        /// <summary>
        /// Maps a T-bar position onto the selected layers. The position is clamped to 0–100. A
        /// surface source (fromSurface) must pass through the stored layer value before it takes
        /// the layer over. Any other source sets every selected layer to the inverted value.
        /// Accepted values go to the macros and one SetTBar call.
        /// </summary>
        public void ProcessSurfaceTBarValue(double tbarValue, bool fromSurface)
        {
            // The first value seeds all flips from the handle half, and then refreshes the lights.
            if (!m_ProcessedFirstSurfaceMessage)
            {
                for (int i = 0; i < TransitionOptions.Count(); i++)
                {
                    m_TbarStates[i].Flip = (tbarValue > MID_TBAR_VALUE);
                }
                this.SetTBarLights();
                m_ProcessedFirstSurfaceMessage = true;
            }
            List<KeyValuePair<string, double>> selectedOptions = new List<KeyValuePair<string, double>>();
            if (tbarValue < MIN_TBAR_VALUE)
            {
                tbarValue = MIN_TBAR_VALUE;
            }
            if (tbarValue > MAX_TBAR_VALUE)
            {
                tbarValue = MAX_TBAR_VALUE;
            }

            // Each pass updates Flip and LastValueSent for every layer before testing selection,
            // so unselected layers keep tracking the handle.
            for (int i = 0; i < TransitionOptions.Count(); i++)
            {
                double curValue = tbarValue;
                DelegateOption option = m_optionList[i];
                if (IsZoom(i))
                {
                    m_TbarStates[i].Flip = true;
                }
                // The surface path checks whether the handle has crossed the layer's stored value
                // between the previous and the current position.
                if (fromSurface)
                {
                    bool flippedHere = false;
                    bool wasFlipped = m_TbarStates[i].Flip;
                    if (((curValue == MAX_TBAR_VALUE) && !m_TbarStates[i].Flip) ||
                        ((curValue == MIN_TBAR_VALUE) && m_TbarStates[i].Flip))
                    {
                        if (IsBackground(i))
                        {
                            m_TbarStates[i].Flip = !m_TbarStates[i].Flip;
                            flippedHere = true;
                        }
                    }
                    if (wasFlipped)
                    {
                        curValue = MAX_TBAR_VALUE - curValue;
                    }
                    // bottom and top bound the sweep from the last sent value to the current one.
                    // For example, a move from 20 to 30 gives 20 and 30.
                    double bottom = Math.Min(m_TbarStates[i].LastValueSent, curValue);
                    double top = Math.Max(m_TbarStates[i].LastValueSent, curValue);
                    // Down means toward 100, so movedDown is true when the layer value increased.
                    bool movedDown = (curValue > m_TbarStates[i].LastValueSent);
                    // True when the stored value already follows the handle, or sits at either
                    // end.
                    bool weAreAtThebottom = (m_TbarStates[i].TbarValue == m_TbarStates[i].LastValueSent) ||
                                                     (m_TbarStates[i].TbarValue == MAX_TBAR_VALUE) ||
                                                     (m_TbarStates[i].TbarValue == MIN_TBAR_VALUE);

                    // After a background flip, the start of travel is recorded as 0 and not the
                    // current position.
                    if (flippedHere)
                    {
                        m_TbarStates[i].LastValueSent = 0;
                    }
                    else
                    {
                        m_TbarStates[i].LastValueSent = curValue;
                    }

                    // Unselected layers stop here; their tracking state is updated but nothing is
                    // stored or sent.
                    if (!SelectedOptions.Contains(option))
                    {
                        continue;
                    }
                    // The handle is out of reach when the stored value lies more than 0.1 outside
                    // the sweep. For zoom, a gap over 50 also counts. For example, stored 60
                    // against a sweep of 20–30 qualifies.
                    if ((IsZoom(i) && (Math.Abs(m_TbarStates[i].TbarValue - curValue) > 50)) ||
                        (((m_TbarStates[i].TbarValue + SYNC_TOLERANCE) < bottom) ||
                         ((m_TbarStates[i].TbarValue - SYNC_TOLERANCE) > top)))
                    {
                        bool outOfSync = false;
                        if (IsBackground(i) || IsZoom(i))
                        {
                            outOfSync = true;
                        }
                        // Also tests the mirrored value, 100 minus stored. With stored 60 the
                        // mirror is 40, still outside 20–30, so the layer stays held.
                        if (((MAX_TBAR_VALUE - m_TbarStates[i].TbarValue + SYNC_TOLERANCE) < bottom) ||
                        ((MAX_TBAR_VALUE - m_TbarStates[i].TbarValue - SYNC_TOLERANCE) > top))
                        {
                            outOfSync = true;
                        }
                        // With stored 75 the mirror is 25, inside 20–30. A forward layer moving
                        // down is still held. A reversed layer goes to the else branch, flips, and
                        // picks up at 70.
                        bool forward = (GetDirection(i) > 0);
                        if (movedDown == forward)
                        {
                            outOfSync = true;
                        }
                        // A held layer sends nothing this pass. The lights blink unless the layer
                        // just flipped.
                        if (outOfSync)
                        {
                            m_TbarStates[i].OutOfSync = !flippedHere;
                            this.SetTBarLights();
                            // A held background catches up once the handle reaches its value from
                            // GetDSKTBarPositionByIndex, scaled to 0–100. At that point its stored
                            // value takes the last sent value and it is back in sync.
                            double backValue = SwitcherViewModel.TheSwitcherPaneData.OutSimInpData.GetDSKTBarPositionByIndex(i) * TBAR_FACTOR;
                            if (IsBackground(i))
                            {
                                if (curValue >= backValue)
                                {
                                    m_TbarStates[i].TbarValue = m_TbarStates[i].LastValueSent;
                                    m_TbarStates[i].OutOfSync = false;
                                }
                            }
                            continue;
                        }
                        else
                        {
                            // The handle meets the mirrored value, so the layer's orientation
                            // flips and the inverted position becomes the new baseline.
                            m_TbarStates[i].Flip = !m_TbarStates[i].Flip;
                            curValue = MAX_TBAR_VALUE - curValue;
                            m_TbarStates[i].LastValueSent = curValue;
                        }
                    }
                    else if(!IsBackground(i) && !IsZoom(i) && !weAreAtThebottom)
                    {
                        // Overlay layers that have left the handle's position follow only moves in
                        // their own direction. A move the other way is dropped.
                        bool forward = (GetDirection(i) > 0);
                        if (movedDown != forward)
                        {
                            continue;
                        }
                    }
                    // The stored value takes the tracked position, which is already inverted for
                    // flipped layers.
                    m_TbarStates[i].TbarValue = m_TbarStates[i].LastValueSent;
                    // The lights are refreshed after a flip, or when a layer that was out of sync
                    // is caught up again.
                    if (flippedHere)
                    {
                        this.SetTBarLights();
                    }
                    else if (m_TbarStates[i].OutOfSync)
                    {
                        m_TbarStates[i].OutOfSync = false;
                        this.SetTBarLights();
                    }
                }
                else
                {
                    if (!SelectedOptions.Contains(option))
                    {
                        continue;
                    }
                    // A non-surface value is always inverted: 30 becomes 70, whatever the layer's
                    // flip or direction.
                    curValue = MAX_TBAR_VALUE - curValue;
                    m_TbarStates[i].TbarValue = curValue;
                }
                // Values go out on the 0–1 scale, so 70 is sent as 0.7.
                double selected = curValue / TBAR_FACTOR;
                selectedOptions.Add(new KeyValuePair<string, double>(option.Prefix, selected));
                Shortcuts.GetShortcuts().SendShortcutToMacro(option.Prefix + "_value", selected);
            }
            if ((selectedOptions.Count() > 0) && (SwitcherViewModel != null))
            {
                // This SetTBar overload also gets the prefixes of all selected options, including
                // layers that were held and sent no value.
                SwitcherViewModel.SetTBar(SelectedOptions.Select(delSel => delSel.Prefix).ToList(), selectedOptions.ToArray());
            }
        }

        /// <summary>
        /// Drives the four T-bar light states from the first selected option whose prefix starts
        /// with main_. If none matches, the lights are left as they are.
        /// </summary>
        void SetTBarLights()
        {
            if (_IsStripe)
            {
                return;
            }

            // Switchers with a single transition row (made to look like an ME switcher) do not drive
            // the tbar lights like the ones with 2 or more MEs, so keep the lights off there.
            bool NO_MEs = MainTransitionDelegate.Instance.RotaryIndex == 1;
            // With RotaryIndex at 1 all steady and blinking lights are forced off, whatever the
            // layer states are.
            if (NO_MEs)
            {
                ms_shortcuts.SetAndSendState("tbar_light_top", false);
                ms_shortcuts.SetAndSendState("tbar_light_bottom", false);
                ms_shortcuts.SetAndSendState("blink_tbar_light_top", false);
                ms_shortcuts.SetAndSendState("blink_tbar_light_bottom", false);
                return;
            }

            for (int i = 0; i < TransitionOptions.Count(); i++)
            {
                DelegateOption option = m_optionList[i];
                if (option.Prefix.StartsWith("main_") && SelectedOptions.Contains(option))
                {
                    // An unflipped layer lights the top and a flipped one lights the bottom.
                    bool up = !m_TbarStates[i].Flip;
                    // Out of sync shows a blinking light on the matching side with both steady
                    // lights off. In sync shows the steady light with blinking cleared.
                    if (m_TbarStates[i].OutOfSync)
                    {
                        ms_shortcuts.SetAndSendState("tbar_light_top", false);
                        ms_shortcuts.SetAndSendState("tbar_light_bottom", false);
                        ms_shortcuts.SetAndSendState("blink_tbar_light_top", up);
                        ms_shortcuts.SetAndSendState("blink_tbar_light_bottom", !up);
                    }
                    else
                    {
                        ms_shortcuts.SetAndSendState("blink_tbar_light_top", false);
                        ms_shortcuts.SetAndSendState("blink_tbar_light_bottom", false);
                        ms_shortcuts.SetAndSendState("tbar_light_top", up);
                        ms_shortcuts.SetAndSendState("tbar_light_bottom", !up);
                    }
                    // Only the first matching layer sets the lights.
                    return;
                }
            }
        }

        /// <summary>
        /// Keeps the lights on the currently selected main layer.
        /// </summary>
        void HandleSelectionChanged(object sender, EventArgs e)
        {
            SetTBarLights();
        }
        /// <summary>
        /// Sends the select-previous, select-next or switch shortcut only to the selected layers at
        /// one edge of their current effect indices, so layers whose indices differ converge.
        /// </summary>
        void LineupEffectSelection(object sender, ShortcutEventArgs e, bool goLeft)
        {
            if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
            {
                // Despite the names, leftmostIndex ends as the largest index and rightmostIndex as
                // the smallest. A layer with no int state counts as -1.
                int leftmostIndex = int.MinValue;
                int rightmostIndex = int.MaxValue;
                foreach (var option in SelectedOptions)
                {
                    string indexShortcut = SelectedIndexMessage.ReplaceFirst(m_delegatePrefix, option.Prefix);

                    // The state is read again in the second loop, so the comparison uses the same
                    // index that set the bounds.
                    int index = -1;
                    object state = ms_shortcuts.GetState(indexShortcut);
                    if (state is int)
                    {
                        index = (int)state;
                    }

                    if (index < rightmostIndex)
                    {
                        rightmostIndex = index;
                    }
                    if (index > leftmostIndex)
                    {
                        leftmostIndex = index;
                    }
                }
                foreach (var option in SelectedOptions)
                {
                    string outShortcut = e.ShortcutName.ReplaceFirst(m_delegatePrefix, option.Prefix);
                    string indexShortcut = SelectedIndexMessage.ReplaceFirst(m_delegatePrefix, option.Prefix);
                    int index = -1;
                    object state = ms_shortcuts.GetState(indexShortcut);
                    if (state is int)
                    {
                        index = (int)state;
                    }
                    // With indices 3, 5 and 5, going left sends to both layers at 5, and going
                    // right sends to the layer at 3.
                    if (((goLeft) ? leftmostIndex : rightmostIndex) == index)
                    {
                        ShortcutEventArgs newArgs = e.Clone();
                        newArgs.ShortcutName = outShortcut;
                        newArgs.CreatedByDelegate = true;
                        ms_shortcuts.TriggerShortcut(outShortcut, newArgs, ShortcutProcessing.Router, true);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards a speed delta to each selected layer, with the first selected layer as leader.
        /// Later layers get a delta that puts them on the leader's new rate, as long as they are
        /// close enough to it.
        /// </summary>
        void LineupSpeed(object sender, ShortcutEventArgs e)
        {
            double leftmostSpeed = double.MinValue;
            if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
            {
                foreach (var option in SelectedOptions)
                {
                    string inShortcut = e.ShortcutName.ReplaceFirst(m_delegatePrefix, option.Prefix);
                    string adjustSpeedShortcut = AdjustSpeedMessage.ReplaceFirst(m_delegatePrefix, option.Prefix);
                    double rate = double.MinValue;
                    double newRate = double.MinValue;
                    object state = ms_shortcuts.GetState(adjustSpeedShortcut);
                    // A string value is converted once with FixedConvert and written back into the
                    // event, so later layers see a double.
                    if (e.Value is string)
                    {
                        e.Value = FixedConvert.ToDouble(e.Value);
                    }
                    if (state is double)
                    {
                        rate = (double)state;
                    }
                    if ((state is double) && (e.Value is double))
                    {
                        newRate = (double)state + (double)e.Value;
                    }

                    // While leftmostSpeed is negative, the current layer becomes the leader with
                    // newRate. A layer whose state or value is not a double gives double.MinValue,
                    // so the next layer takes over as leader.
                    if ((leftmostSpeed < 0) && (rate >= double.MinValue))
                    {
                        leftmostSpeed = newRate;
                    }
                    else if ((leftmostSpeed >= 0) && (rate >= double.MinValue))
                    {
                        // The delta brings this layer onto the leader's rate. For example, leader
                        // 1.0 plus 0.1 gives 1.1; a layer at 1.05 has newRate 1.15, within 0.066,
                        // so it gets 0.05.
                        double delta = leftmostSpeed - rate;
                        // Make sure it is close to the others.
                        if (Math.Abs(leftmostSpeed - newRate) > SPEED_SNAP_DISTANCE)
                        {
                            // A layer more than SPEED_SNAP_DISTANCE away from the leader's rate
                            // gets no forward at all.
                            continue;
                        }
                        // e.Value itself is overwritten, so the next layer's newRate is computed
                        // from this layer's delta and not from the original one.
                        e.Value = delta;
                    }

                    ShortcutEventArgs newArgs = e.Clone();
                    newArgs.ShortcutName = inShortcut;
                    newArgs.CreatedByDelegate = true;
                    ms_shortcuts.TriggerShortcut(inShortcut, newArgs, ShortcutProcessing.Router, true);
                }
            }
        }

        /// <summary>
        /// Picks the next preset from the first selected layer's speed. A speed of 2 or 20 moves to
        /// medium, 1 or 10 moves to fast, and anything else moves to slow. Each selected layer is
        /// then sent that preset.
        /// </summary>
        void LineupSpeedCycle(object sender, ShortcutEventArgs e)
        {
            bool detectedState = false;
            bool isSlow = false;
            bool isMedium = false;
            if (e.ShortcutName.StartsWithPrefix(m_delegatePrefix))
            {
                foreach (var option in SelectedOptions)
                {
                    string speedStateShortcut = option.Prefix + "_speed";
                    string slowShortcut = option.Prefix + SlowSuffix;
                    string mediumShortcut = option.Prefix + MediumSuffix;
                    string fastShortcut = option.Prefix + FastSuffix;

                    // The state is read once from the first selected layer and reused for all the
                    // others.
                    if (!detectedState)
                    {
                        detectedState = true;
                        object state = ms_shortcuts.GetState(speedStateShortcut);
                        // Matches use a 0.01 tolerance; a non-double state is neither slow nor
                        // medium, so the cycle goes to slow.
                        isSlow = ((state is double) && (Math.Abs(((double)state) - 2.0) < 0.01)) ||
                                 ((state is double) && (Math.Abs(((double)state) - 20.0) < 0.01));
                        isMedium = ((state is double) && (Math.Abs(((double)state) - 1.0) < 0.01)) ||
                                 ((state is double) && (Math.Abs(((double)state) - 10.0) < 0.01));
                    }
                    string nextSpeedShortcut = slowShortcut;
                    if (isSlow)
                    {
                        nextSpeedShortcut = mediumShortcut;
                    }
                    else if (isMedium)
                    {
                        nextSpeedShortcut = fastShortcut;
                    }
                    ShortcutEventArgs newArgs = new ShortcutEventArgs();
                    newArgs.ShortcutName = nextSpeedShortcut;
                    newArgs.CreatedByDelegate = true;
                    // UpdateUITbarVisuals ignores values from this sender name.
                    newArgs.SenderName = "Transition Delegate";
                    ms_shortcuts.TriggerShortcut(nextSpeedShortcut, newArgs, ShortcutProcessing.Router, true);
                }
            }
        }

        /// <summary>
        /// Filters feedback before the base delegate sees it. Take, value and T-bar movement
        /// feedback stop here; the rest goes to the base.
        /// </summary>
        protected sealed override void DelegateState(object sender, FeedbackEventArgs e)
        {
            // The suffix starts at the first underscore. main_take gives _take, while
            // main_dsk1_take gives _dsk1_take and does not match.
            string modeShortcut = e.ShortcutName.Substring(e.ShortcutName.IndexOf('_'));
            string takeShortcut = TBarTakeMessage.Substring(TBarTakeMessage.IndexOf('_'));
            // Take feedback is compared by suffix only, so a take from any prefix with _take right
            // after the first segment is dropped.
            if (modeShortcut.Equals(takeShortcut, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // Value suffixes are dropped for every layer, case-insensitively, whatever the prefix.
            if (modeShortcut.Equals("_value", StringComparison.OrdinalIgnoreCase) ||
                modeShortcut.Equals("_dsk1_value", StringComparison.OrdinalIgnoreCase) ||
                modeShortcut.Equals("_dsk2_value", StringComparison.OrdinalIgnoreCase) ||
                modeShortcut.Equals("_dsk3_value", StringComparison.OrdinalIgnoreCase) ||
                modeShortcut.Equals("_dsk4_value", StringComparison.OrdinalIgnoreCase) ||
                modeShortcut.Equals("_ftb_value", StringComparison.OrdinalIgnoreCase))
            { 
                return;
            }
            // This check is case-sensitive and compares full names built from this instance's
            // prefix.
            if (TbarRelatedShortcuts.Contains(e.ShortcutName))
            {
                // Not for you.
                return;
            }

            base.DelegateState(sender, e);
        }
        /// <summary>
        /// Returns the layer's direction. Layers past either table, and background or zoom layers,
        /// are always 1. Others read their direction state, which is 1 or -1 from the value
        /// handlers.
        /// </summary>
        int GetDirection(int layerIndex)
        {
            // Short-circuit order keeps IsBackground and IsZoom from indexing TransitionTypes past
            // its end.
            if (((layerIndex >= TransitionTypes.Count())) ||
                ((layerIndex >= DirectionShortcuts.Count())) ||
                (IsBackground(layerIndex))||
                (IsZoom(layerIndex)))
            {
                return 1;
            }
            // An int state is used as it is. A missing or other state leaves the default of 1.
            object state = Shortcuts.GetShortcuts().GetState(DirectionShortcuts[layerIndex]);
            int direction = 1;
            if (state is int)
            {
                direction = (int)state;
            }
            else if (state is string)
            {
                // A string that fails to parse yields 0, since int.TryParse writes 0 on failure.
                int.TryParse((string)state, out direction);
            }

            return direction;
        }
        /// <summary>
        /// True only for index 0 outside zoom mode with a view model set. The index must be within
        /// TransitionTypes.
        /// </summary>
        bool IsBackground(int layerIndex)
        {
            return SwitcherViewModel != null && (SwitcherViewModel.SwitcherPaneMode != SwitcherConfigurationMode.ZOOM) && (TransitionTypes[layerIndex] == TransitionType.Tbar);
        }

        /// <summary>
        /// True only for index 0 in zoom mode; without a view model it is always false.
        /// </summary>
        bool IsZoom(int layerIndex)
        {
            return SwitcherViewModel != null && SwitcherViewModel.SwitcherPaneMode == SwitcherConfigurationMode.ZOOM && (TransitionTypes[layerIndex] == TransitionType.Tbar);
        }
        /// <summary>
        /// Flags the layer whose suffix is dsk1 out of sync without refreshing the lights. The next
        /// light update will blink.
        /// </summary>
        void Dsk1OnTake(object sender, FeedbackEventArgs e)
        {
            for(int i=0; i < m_TbarStates.Length; i++)
            {
                if (string.Equals(m_TbarStates[i].Suffix, "dsk1", StringComparison.OrdinalIgnoreCase))
                {
                    m_TbarStates[i].OutOfSync = true;
                }
            }
        }
        void Dsk2OnTake(object sender, FeedbackEventArgs e)
        {
            for (int i = 0; i < m_TbarStates.Length; i++)
            {
                if (string.Equals(m_TbarStates[i].Suffix, "dsk2", StringComparison.OrdinalIgnoreCase))
                {
                    m_TbarStates[i].OutOfSync = true;
                }
            }
        }

        void Dsk3OnTake(object sender, FeedbackEventArgs e)
        {
            for (int i = 0; i < m_TbarStates.Length; i++)
            {
                if (string.Equals(m_TbarStates[i].Suffix, "dsk3", StringComparison.OrdinalIgnoreCase))
                {
                    m_TbarStates[i].OutOfSync = true;
                }
            }
        }

        void Dsk4OnTake(object sender, FeedbackEventArgs e)
        {
            for (int i = 0; i < m_TbarStates.Length; i++)
            {
                if (string.Equals(m_TbarStates[i].Suffix, "dsk4", StringComparison.OrdinalIgnoreCase))
                {
                    m_TbarStates[i].OutOfSync = true;
                }
            }
        }

        /// <summary>
        /// A dsk1 value below 0.0001 counts as off: direction 1, take false. Above 0.999 counts as
        /// on: direction -1, take true. Values in between change nothing, so the next travel on
        /// that layer runs back the way it came.
        /// </summary>
        void Dsk1ValueChanged(object sender, FeedbackEventArgs e)
        {
            if (e.Value is double)
            {
                if ((double)e.Value < 0.0001)
                {
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk1_direction", 1);
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk1_take", false);
                }
                else if ((double)e.Value > 0.999)
                {
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk1_direction", -1);
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk1_take", true);
                }
            }
        }

        void Dsk2ValueChanged(object sender, FeedbackEventArgs e)
        {
            if (e.Value is double)
            {
                if ((double)e.Value < 0.0001)
                {
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk2_direction", 1);
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk2_take", false);
                }
                else if ((double)e.Value > 0.999)
                {
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk2_direction", -1);
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk2_take", true);
                }
            }
        }

        void Dsk3ValueChanged(object sender, FeedbackEventArgs e)
        {
            if (e.Value is double)
            {
                if ((double)e.Value < 0.0001)
                {
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk3_direction", 1);
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk3_take", false);
                }
                else if ((double)e.Value > 0.999)
                {
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk3_direction", -1);
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk3_take", true);
                }
            }
        }

        void Dsk4ValueChanged(object sender, FeedbackEventArgs e)
        {
            if (e.Value is double)
            {
                if ((double)e.Value < 0.0001)
                {
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk4_direction", 1);
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk4_take", false);
                }
                else if ((double)e.Value > 0.999)
                {
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk4_direction", -1);
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_dsk4_take", true);
                }
            }
        }

        /// <summary>
        /// Same end detection as the dsk handlers, writing the ftb direction and take states.
        /// </summary>
        void FtbValueChanged(object sender, FeedbackEventArgs e)
        {
            if (e.Value is double)
            {
                if ((double)e.Value < 0.0001)
                {
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_ftb_direction", 1);
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_ftb_take", false);
                }
                else if ((double)e.Value > 0.999)
                {
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_ftb_direction", -1);
                    Shortcuts.GetShortcuts().SetState(m_Prefix + "_ftb_take", true);
                }
            }
        }

        /// <summary>
        /// Toggles on each trigger rather than reading a value, so it must see every change exactly
        /// once to stay in step.
        /// </summary>
        void Main_MEs_DelegateChanged(object sender, ShortcutEventArgs e)
        {
            _isMEsOn = !_isMEsOn;
            this.SetTBarLights();
        }

        /// <summary>
        /// Records the latest ftb value and ignores the flagged select shortcut it is also attached
        /// to.
        /// </summary>
        void CheckFTB(object sender, FeedbackEventArgs e)
        {
            if (e.ShortcutName == FtbValueShortcut)
            {
                double newValue = double.MinValue;
                if ((e.Value is string) && !string.IsNullOrEmpty((string)e.Value))
                {
                    newValue = FixedConvert.ToDouble(e.Value);
                }
                else if (e.Value is double)
                {
                    newValue = (double)e.Value;
                }
                m_LastFTBValue = newValue;
            }
        }

        /// <summary>
        /// Takes value feedback for each layer from the UI. It records the layer's UI value, and
        /// while the layer is out of sync it moves the stored value along. The layer is back in
        /// sync when the UI value reaches the last value sent from the surface.
        /// </summary>
        void UpdateUITbarVisuals(object sender, FeedbackEventArgs e)
        {
            bool hasPrefix = false;
            // Counts underscores in the name: main_value has one, main_dsk1_value has two.
            bool isValue = e.ShortcutName.ToCharArray().Count(ch => ch.Equals('_')) == 1;
            bool hasDsk = e.ShortcutName.ToCharArray().Count(ch => ch.Equals('_')) == 2;
            bool tbarIntValueDelegated = false;
            for (int i = 0; i < TransitionOptions.Count(); i++)
            {
                // Prefixes without an underscore match one-underscore names, and prefixes with one
                // match two-underscore names, where the name must also start with that prefix.
                hasPrefix = m_optionList[i].Prefix.Contains('_');
                isValue = e.ShortcutName.ToCharArray().Count(ch => ch.Equals('_')) == 1;
                hasDsk = e.ShortcutName.ToCharArray().Count(ch => ch.Equals('_')) == 2;
                tbarIntValueDelegated = e.ShortcutName.StartsWithPrefix(m_optionList[i].Prefix);
                if (((!hasPrefix && isValue && tbarIntValueDelegated) ||
                    (hasPrefix && hasDsk && tbarIntValueDelegated)))
                {
                    // Values this delegate sent itself, tagged Transition Delegate, are skipped so
                    // they cannot resync a layer.
                    if ((e.Value.GetType() == typeof(double)) && e.SenderName != "Transition Delegate")
                    {
                        // The UI value is scaled to 0–100, so 0.42 becomes 42.
                        m_TbarStates[i].UiValue = (double)e.Value * TBAR_FACTOR;
                        if (m_TbarStates[i].OutOfSync)
                        {
                            m_TbarStates[i].TbarValue = (double)e.Value * TBAR_FACTOR;
                            // The comparison is exact, so 42 resyncs only against a LastValueSent
                            // of exactly 42.
                            if (m_TbarStates[i].UiValue == m_TbarStates[i].LastValueSent)
                            {
                                m_TbarStates[i].OutOfSync = false;
                                this.SetTBarLights();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live array, so changes made through it change this delegate's states.
        /// </summary>
        public TBarState[] GetTBarState
        {
            get
            {
                return m_TbarStates;
            }
        }

        /// <summary>
        /// Copies value, last sent value and flip by index; OutOfSync and UiValue stay as they are.
        /// The source must have at least as many entries as this delegate. When m_TbarStates is
        /// null the lifted comparison is false and nothing is copied.
        /// </summary>
        public void SyncTbarStates(TBarState[] source)
        {
            for (int i = 0; i < m_TbarStates?.Count(); i++)
            {
                m_TbarStates[i].TbarValue = source[i].TbarValue;
                m_TbarStates[i].LastValueSent = source[i].LastValueSent;
                m_TbarStates[i].Flip = source[i].Flip;
            }
        }
    }
}
