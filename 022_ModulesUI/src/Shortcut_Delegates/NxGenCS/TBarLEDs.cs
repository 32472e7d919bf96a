/*
 * Computes the LED pattern for a hardware T-bar so that it shows where the switcher's UI T-bar is
 * and whether the hardware lever agrees with it. Hardware readings arrive through AnalogHasChanged
 * on a 0–100 scale. They are turned into a 0–1 FlexTBarValue in the direction chosen by
 * SetFlexTBarDirection. The UI position comes from shortcut state (GetUIActiveTBarValue) and from
 * the attached SwitcherViewModel's simulated-input events, so SwitModel and TransDelegate must be
 * assigned before UI values flow in. CalcLedHex compares both values in 1/15-wide slots, publishes
 * a pattern string in TbarLedHex and sets Solid or Blink. TBarActiveSource records who is moving
 * the bar and is set back to None by a deferred action after hardware movement or a UI release.
 */
using Components.UI;
using Components.UI.Controls.Utilities;
using Components.UI.LiveStory;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Framework.UI;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using static Components.UI.Controls.ControlsHelper;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{

    /// <summary>
    /// Holds the T-bar state for one stripe row; disposing it releases the deferred action created
    /// in the constructor.
    /// </summary>
    public class TBarLEDs : IDisposable
    {

        #region Fields
        /// <summary>
        /// Delay for the deferred reset of TBarActiveSource; ThrottleTBarActiveState passes it to
        /// TimeSpan.FromMicroseconds, so it counts microseconds.
        /// </summary>
        private const int _throttleTBarActiveStateDelayTimer = 153;
        private const int _throttleCheckFlexCSTbarOutOfSyncWithUiTbarAfterAnAutoDelayTimer = 77;
        /// <summary>
        /// Width of one LED slot: a 0–1 value divided by it and truncated gives the index into the
        /// 16-entry pattern lists, e.g. 0.5 / (1/15) = 7.5 gives slot 7.
        /// </summary>
        private readonly double one_fifteenth;
        private bool isDisposed;

        /// <summary>
        /// Connection used for outgoing requests, for finding the active switcher model and for the
        /// value names appended to the shortcut prefix.
        /// </summary>
        private IFlexCS _iflexcs;
        /// <summary>
        /// Stripe row served by this instance; it picks the getanalog argument on reset and the row
        /// index passed to GetActiveSwitcherModel.
        /// </summary>
        private readonly FlexPro.StripeRow.StripeRowType _stripeRow;
        private SwitcherViewModel _switcherViewModel;

        /// <summary>
        /// First hardware T-bar reading since construction or ResetItemsDuringConnection; while it
        /// is null CalcLedHex produces no pattern.
        /// </summary>
        private double? _initFlexTbar;

        // Deferring
        private DeferAction<object> _deferTbarState;

        /// <summary>
        /// Shortcut store that is read for the delegate name and T-bar values and used to attach
        /// the DSK take handlers.
        /// </summary>
        private Shortcuts _shortCuts;
        /// <summary>
        /// Backing field of TransDelegate; a change through the setter re-derives the delegate
        /// kind, the background kind and the UI value.
        /// </summary>
        private string _transDelegate;

        /// <summary>
        /// double.MaxValue marks the converted hardware value, the raw hardware position and the UI
        /// value as not yet known; CalcLedHex waits until the UI value leaves this sentinel.
        /// </summary>
        private double _flexTBarValue = double.MaxValue;
        private double actual_flex_tbar_pos = double.MaxValue;
        private double _uiActiveTBarValue = double.MaxValue;
        #endregion


        /// <summary>
        /// Entry point for hardware analog updates. Only the analog named tbar is handled, and a
        /// reading equal to the stored raw position is ignored, so recalculation and the deferred
        /// reset happen only on real movement. The first reading after a reset fills _initFlexTbar,
        /// which CalcLedHex needs before it produces anything.
        /// </summary>
        internal void AnalogHasChanged(object sender, EventArgs<Analog> e)
        {
            var changedAnalog = e.ItemChanged;
            if (changedAnalog is not null)
            {
                if (changedAnalog.Name != tbar) { return; }
                var returned_value = changedAnalog.GetShortCutDoubleValue();
                if (actual_flex_tbar_pos != returned_value)
                {
                    actual_flex_tbar_pos = returned_value;
                    // The first reading is recorded as StartUp; FlexTbarChanged below then sets
                    // the source to Flex because it runs with its default argument.
                    if (!_initFlexTbar.HasValue)
                    {
                        _initFlexTbar = returned_value;
                        TBarActiveSource = TbarActiveSource.StartUp;
                    }

                    Trace.WriteLineIf(NxGenCS.PrintTbarLed, actual_flex_tbar_pos, "actual_flex_tbar_pos");
                    // Converts the raw position to FlexTBarValue and redraws, then schedules the
                    // deferred action that later sets TBarActiveSource back to None.
                    FlexTbarChanged();

                    ThrottleTBarActiveState();
                }
            }
        }

        /// <summary>
        /// Returns every hardware-side value to its unknown state, so the next tbar reading is
        /// treated as the first again, and asks the device for the current analog value. The
        /// request argument depends on the stripe row: None and Top send 1, Bottom sends 0, and any
        /// other row sends only the finish step.
        /// </summary>
        public void ResetItemsDuringConnection()
        {
            _flexTBarValue = double.MaxValue;

            actual_flex_tbar_pos = double.MaxValue;
            _flexTbarZeroAt = FlexTBarState.FlexTBarZeroStartsFrom.None;
            FlexLEDState = FlexLedState.None;

            this._initFlexTbar = null;

            // Building and finishing the message under the shared lock keeps this request together
            // with respect to other code that locks ProcessOutgoingMsgs.objLock.
            lock(ProcessOutgoingMsgs.objLock)
            {
                if (_stripeRow == FlexPro.StripeRow.StripeRowType.None)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage<object>(_iflexcs, ProcessOutgoingMsgs.MsgType.getanalog, 1);
                }
                else if (_stripeRow == FlexPro.StripeRow.StripeRowType.Top)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage<object>(_iflexcs, ProcessOutgoingMsgs.MsgType.getanalog, 1);

                }
                else if (_stripeRow == FlexPro.StripeRow.StripeRowType.Bottom)
                {
                    ProcessOutgoingMsgs.BuildProcessOutgoingMessage<object>(_iflexcs, ProcessOutgoingMsgs.MsgType.getanalog, 0);
                }
                ProcessOutgoingMsgs.FinishProcessOutgoingMessage(_iflexcs);
            }

        }

        public int ID { get; private set; }

        /// <summary>
        /// Pattern used while no direction is known; it is also the initial value of
        /// TbarLedHexLastSent.
        /// </summary>
        public static readonly string ZEROHex = "0x0000";


        #region Works with LED Tbar

        /// <summary>
        /// UI T-bar position on a 0–1 scale, filled from shortcut state or from simulated-input
        /// events; it stays double.MaxValue until one of them supplies a value.
        /// </summary>
        public double UIActiveTBarValue
        {
            get { return _uiActiveTBarValue; }
            set
            {
                if (_uiActiveTBarValue != value)
                {
                    _uiActiveTBarValue = value;
                }
            }
        }

        /// <summary>
        /// Hardware position converted to 0–1 in the same sense as the UI value; FlexTbarChanged
        /// sets it, and it keeps its old value while FlexTbarZeroAt is None.
        /// </summary>
        public double FlexTBarValue
        {
            get { return _flexTBarValue; }
            set
            {
                if (_flexTBarValue != value)
                {
                    _flexTBarValue = value;
                }
            }
        }


        /// <summary>
        /// Who is currently driving the T-bar; when the slots differ, CalcLedHex keeps the LEDs
        /// solid only while this is Autoing.
        /// </summary>
        public TbarActiveSource TBarActiveSource
        {
            get { return _tbarActiveSource; }
            set
            {
                if (_tbarActiveSource != value)
                {
                    _tbarActiveSource = value;
                }
            }
        }

        /// <summary>
        /// Solid when the hardware and UI slots agree or during an auto, Blink otherwise, and None
        /// after a reset.
        /// </summary>
        public FlexLedState FlexLEDState { get; set; }


        private FlexTBarState.FlexTBarZeroStartsFrom _flexTbarZeroAt;
        /// <summary>
        /// Which end of the hardware travel counts as 0; SetFlexTBarDirection chooses it, and it is
        /// used both to convert the raw position and to pick the pattern list.
        /// </summary>
        public FlexTBarState.FlexTBarZeroStartsFrom FlexTbarZeroAt
        {
            get { return _flexTbarZeroAt; }
            set
            {
                if (_flexTbarZeroAt != value)
                {
                    _flexTbarZeroAt = value;
                }
            }

        }


        /// <summary>
        /// Derived from TransDelegate; the first background or DSK value event also promotes it
        /// from None.
        /// </summary>
        public TBarActiveDelegate TbarActiveDelegate { get; set; }

        public TBarBackground TbarBackground { get; set; }

        public static volatile bool IsBlinking = false;

        /// <summary>
        /// Cleared by CalcLedHex(double) while the hardware is the active source.
        /// </summary>
        public static bool IsSolid { get; set; } = false;

        public Dsks ActiveDsk { get; set; }

        /// <summary>
        /// Span over the current TbarLedHex string; before the first calculation the string is null
        /// and the span is empty.
        /// </summary>
        public ReadOnlySpan<char> SpanTbarLedHex => TbarLedHex.AsSpan();

        public string TbarLedHex { get; set; }

        public ReadOnlySpan<char> SpanTbarLedHexLastSent => TbarLedHexLastSent.AsSpan();

        /// <summary>
        /// Starts as ZEROHex and is emptied each time a new TbarLedHex is calculated, so it differs
        /// from the new pattern until something else assigns it.
        /// </summary>
        public string TbarLedHexLastSent { get; set; } = ZEROHex;


        /// <summary>
        /// Names compared against analog names and against the second underscore-separated part of
        /// TransDelegate.
        /// </summary>
        public static readonly string tbar = "tbar";
        public static readonly string dsk1 = "dsk1";
        public static readonly string dsk2 = "dsk2";
        public static readonly string dsk3 = "dsk3";
        public static readonly string dsk4 = "dsk4";

        /// <summary>
        /// Shortcut name of the delegate the T-bar follows, in the form prefix_name|…. The part
        /// before the first | needs an underscore, because element [1] of its split is read. A
        /// change re-derives TbarActiveDelegate: sw_background|x gives Bckg and sw_dsk2|x gives
        /// Dsk. It then sets the background kind from the pane mode, reloads the UI value and, once
        /// loading has finished, recomputes the hardware value and LEDs.
        /// </summary>
        public string TransDelegate
        {
            get { return _transDelegate; }
            set
            {
                if (_transDelegate != value)
                {
                    _transDelegate = value;
                    TbarActiveDelegate = string.IsNullOrEmpty(_transDelegate)
                    ? TBarActiveDelegate.None
                    : FastEquals(TransDelegate.Split("|")[0].Split("_")[1], "background")
                    ? TBarActiveDelegate.Bckg
                    : TransDelegate.Split("|")[0].Split("_")[1].StartsWith("dsk")
                    ? TBarActiveDelegate.Dsk
                    : TBarActiveDelegate.None;

                    // The background kind is refreshed only for the background delegate; for a DSK
                    // delegate it keeps its previous value.
                    if (SwitModel is not null)
                    {
                        if (TbarActiveDelegate == TBarActiveDelegate.Bckg)
                        {
                            if (SwitModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.TransMenu)
                            {
                                TbarBackground = TBarBackground.Trans;
                            }
                            else if (SwitModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Multiview)
                            {
                                TbarBackground = TBarBackground.Liveset;
                            }
                            else
                            {
                                TbarBackground = TBarBackground.None;
                            }
                        }
                    }


                    // Pulls the new delegate's current position from shortcut state; this path
                    // runs CheckTransDelegateValid, which may assign TransDelegate again when its
                    // prefix does not match the switcher's.
                    GetUIActiveTBarValue();

                    if (Switcher.bFinishedLoading)
                    {
                        // After loading has finished, the hardware value is recomputed without
                        // marking the hardware as source, and the source is cleared so the new
                        // delegate starts with no active driver.
                        FlexTbarChanged(false);
                        TBarActiveSource = TbarActiveSource.None;
                    }
                }
            }
        }

        /// <summary>
        /// Attaching a switcher model moves the event subscriptions and DSK take shortcuts from the
        /// previous model to the new one. The shortcut names are prefix_&lt;dsk&gt;_take for every
        /// Dsks member, including none. The new value is dereferenced unconditionally, so it is
        /// expected to be non-null.
        /// </summary>
        public SwitcherViewModel SwitModel
        {
            get
            {
                return _switcherViewModel;
            }


            set
            {
                if (_switcherViewModel == null || _switcherViewModel != value)
                {
                    // The old model is unsubscribed first, so a replaced model no longer calls
                    // into this instance.
                    if (_switcherViewModel != null)
                    {
                        _switcherViewModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged -= IncSimInpData_SimulatedInputDataChanged;
                        _switcherViewModel.TBarManuallyGrabbed -= _switcherViewModel_TBarManuallyGrabbed;
                        _switcherViewModel.SwitcherPaneConfigurationModeChanged -= SwitcherPaneConfigurationModeChanged;

                        EnumToList<Dsks>().ForEach(dsk =>
                        _shortCuts.RemoveFromShortcut(_switcherViewModel.ShortcutPrefix + "_" + dsk.ToString() + "_take", OnDskShortcutTake));
                    }

                    _switcherViewModel = value;

                    _switcherViewModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged += IncSimInpData_SimulatedInputDataChanged;
                    _switcherViewModel.TBarManuallyGrabbed += _switcherViewModel_TBarManuallyGrabbed;
                    _switcherViewModel.SwitcherPaneConfigurationModeChanged += SwitcherPaneConfigurationModeChanged;

                    EnumToList<Dsks>().ForEach(dsk =>
                    _shortCuts.AttachToShortcut(_switcherViewModel.ShortcutPrefix + "_" + dsk.ToString() + "_take", OnDskShortcutTake));

                    if (TbarActiveDelegate == TBarActiveDelegate.Bckg)
                    {
                        if (SwitModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.TransMenu)
                        {
                            TbarBackground = TBarBackground.Trans;
                        }
                        else if (SwitModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Multiview)
                        {
                            TbarBackground = TBarBackground.Liveset;
                        }
                        else
                        {
                            TbarBackground = TBarBackground.None;
                        }
                    }

                    // Reads the UI position for the current delegate under the new model's prefix.
                    GetUIActiveTBarValue();


                    // While switcher presets are still loading, this step also recomputes the
                    // direction and the hardware value and clears the source.
                    if (!Switcher.bLoadedAllSwitcherPreset)
                    {
                        GetUIActiveTBarValue();
                        SetFlexTBarDirection();
                        FlexTbarChanged(false);
                        TBarActiveSource = TbarActiveSource.None;
                    }
                }
            }
        }

        /// <summary>
        /// Patterns for zero at the top, indexed by slot 0–15; the first two entries are equal, so
        /// slots 0 and 1 show the same pattern.
        /// </summary>
        private ReadOnlySpan<string> SpanListOfTbarLedHexGoingDown => CollectionsMarshal.AsSpan(listTbarLedHexGoingDown);
        private static List<string> listTbarLedHexGoingDown = new()
        {
            "0x0001",
            "0x0001",
            "0x0003",
            "0x0007",
            "0x000f",
            "0x001f",
            "0x003f",
            "0x007f",
            "0x00ff",
            "0x01ff",
            "0x03ff",
            "0x07ff",
            "0x0fff",
            "0x1fff",
            "0x3fff",
            "0x7fff"
        };



        /// <summary>
        /// Patterns for zero at the bottom, with the same indexing and the same repeated first
        /// entry.
        /// </summary>
        private ReadOnlySpan<string> SpanListOfTbarLedHexGoingUp => CollectionsMarshal.AsSpan(listTbarLedHexGoingUp);
        private static List<string> listTbarLedHexGoingUp = new()
        {
            "0x4000",
            "0x4000",
            "0x6000",
            "0x7000",
            "0x7800",
            "0x7c00",
            "0x7e00",
            "0x7f00",
            "0x7f80",
            "0x7fc0",
            "0x7fe0",
            "0x7ff0",
            "0x7ff8",
            "0x7ffc",
            "0x7ffe",
            "0x7fff"
        };


        /// <summary>
        /// Follows pane mode changes: TransMenu maps to Trans, Multiview to Liveset and anything
        /// else to None. Unlike the setters, this runs whatever the delegate kind is.
        /// </summary>
        private void SwitcherPaneConfigurationModeChanged(object sender, EventArgs e)
        {
            if (SwitModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.TransMenu)
            {
                TbarBackground = TBarBackground.Trans;
            }
            else if (SwitModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Multiview)
            {
                TbarBackground = TBarBackground.Liveset;
            }
            else
            {
                TbarBackground = TBarBackground.None;
            }
        }


        /// <summary>
        /// Who is moving the T-bar: Flex for hardware movement, Autoing while a transition position
        /// is away from 0, UiManualGrab while the on-screen bar is held.
        /// </summary>
        public enum TbarActiveSource
        {
            None,
            StartUp,
            Autoing,
            UiManualGrab,
            Flex,
            OutOfSync
        }

        public enum FlexLedState
        {
            None,
            Solid,
            Blink
        }
        /// <summary>
        /// Which T-bar the delegate follows, derived from the second part of TransDelegate.
        /// </summary>
        public enum TBarActiveDelegate
        {
            None,
            Bckg,
            Dsk
        }

        /// <summary>
        /// Background pane kind; Trans and Liveset select different direction rules in
        /// SetFlexTBarDirection.
        /// </summary>
        public enum TBarBackground
        {
            None,
            Trans,
            Liveset
        }

        /// <summary>
        /// Member names double as the DSK segment of shortcut names.
        /// </summary>
        public enum Dsks
        {
            none,
            dsk1,
            dsk2,
            dsk3,
            dsk4,
        }




        #region tbar



        /// <summary>
        /// Converts the raw 0–100 hardware position into FlexTBarValue and redraws. The direction
        /// is re-evaluated only when the lever sits at an end, since SetFlexTBarDirection changes
        /// nothing elsewhere. Example: raw 30 gives 0.3 with zero at Top and 0.7 with zero at
        /// Bottom. Callers pass false when the UI or the timer, not the hardware, triggered the
        /// update.
        /// </summary>
        private void FlexTbarChanged(bool setTbarActiveSource = true)
        {
            if (setTbarActiveSource)
            {
                TBarActiveSource = TbarActiveSource.Flex;
            }

            if (actual_flex_tbar_pos == 0 || actual_flex_tbar_pos == 100)
            {
                SetFlexTBarDirection();
            }


            if (FlexTbarZeroAt == FlexTBarState.FlexTBarZeroStartsFrom.Top)
            {
                FlexTBarValue = this.actual_flex_tbar_pos / 100;
            }
            else if (FlexTbarZeroAt == FlexTBarState.FlexTBarZeroStartsFrom.Bottom)
            {
                FlexTBarValue = (100 - this.actual_flex_tbar_pos) / 100;
            }

            CalcLedHex();
        }


        /// <summary>
        /// Schedules the constructor's deferred action, which sets the source back to None and
        /// recomputes through FlexTbarChanged(false).
        /// </summary>
        private void ThrottleTBarActiveState()
        {
            _deferTbarState.Defer(TimeSpan.FromMicroseconds(_throttleTBarActiveStateDelayTimer));
        }

        #endregion

        #region Switchers
        /// <summary>
        /// Reacts only once the Special preset-loading flag is set. Grabbing marks the UI as the
        /// source, and releasing schedules the same deferred reset used after hardware movement.
        /// </summary>
        private void _switcherViewModel_TBarManuallyGrabbed(object sender, ManualTbarGrabbedEventArgs e)
        {
            if (Switcher.bLoadedAllSwitcherPresetSpecial)
            {
                if (e.Grab)
                {
                    TBarActiveSource = TbarActiveSource.UiManualGrab;
                }
                else
                {
                    ThrottleTBarActiveState();
                }
            }
        }

        /// <summary>
        /// Main UI-side update path. It first makes sure TransDelegate belongs to this switcher,
        /// then applies T-bar value changes for the background and for the DSK that the delegate
        /// names. Last, it checks transition positions to detect an auto starting (leaving 0) or
        /// ending (returning to 0). Only one transition branch runs per event: the background
        /// branch when the delegate is background and both positions are present, otherwise the
        /// first matching DSK.
        /// </summary>
        private void IncSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
        {
            CheckTransDelegateValid();

            Dictionary<eSimInpDataChanged, IValueWrapper> dataChanged = e.DataChanged;
            Dictionary<eSimInpDataChanged, IValueWrapper> prevData = e.PreviousData;

            if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.BKGDTbarValueSign, out ValueWrapper<string> dTBarValueSign))
            {
                if (TbarActiveDelegate == TBarActiveDelegate.None)
                {
                    TbarActiveDelegate = TBarActiveDelegate.Bckg;
                }

                // The value arrives as text whose first comma-separated part is the number, e.g.
                // "0.25,…" sets the UI value to 0.25.
                var stValue = dTBarValueSign.Value;
                if (stValue.IsNOTNullOrEmptyOrEmptySpace())
                {
                    double value = Convert.ToDouble(stValue.Split(',')[0]);

                    if (TbarActiveDelegate == TBarActiveDelegate.Bckg)
                    {
                        UIActiveTBarValue = value;

                        CalcLedHex();
                    }
                }
            }

            // Each DSK value is used only when the delegate's second segment names that DSK, e.g.
            // sw_dsk2|x accepts DSK2TbarValue and ignores the other DSKs.
            if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSK1TbarValue, out ValueWrapper<double> dTBarValue))
            {
                if (!string.IsNullOrEmpty(TransDelegate) && FastEquals(TransDelegate.Split("|")[0].Split("_")[1], dsk1))
                {
                    DskTbarValueChanged(dTBarValue);
                }
            }

            if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSK2TbarValue, out dTBarValue))
            {
                if (!string.IsNullOrEmpty(TransDelegate) && FastEquals(TransDelegate.Split("|")[0].Split("_")[1], dsk2))
                {
                    DskTbarValueChanged(dTBarValue);
                }
            }

            if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSK3TbarValue, out dTBarValue))
            {
                if (!string.IsNullOrEmpty(TransDelegate) && FastEquals(TransDelegate.Split("|")[0].Split("_")[1], dsk3))
                {
                    DskTbarValueChanged(dTBarValue);
                }
            }

            if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSK4TbarValue, out dTBarValue))
            {
                if (!string.IsNullOrEmpty(TransDelegate) && FastEquals(TransDelegate.Split("|")[0].Split("_")[1], dsk4))
                {
                    DskTbarValueChanged(dTBarValue);
                }
            }


            if (TbarActiveDelegate == TBarActiveDelegate.Bckg && dataChanged.TryGetWrappedValue(eSimInpDataChanged.BkgdTransitionPosition, out ValueWrapper<string> dPositionValue) && prevData.TryGetWrappedValue(eSimInpDataChanged.BkgdTransitionPosition, out ValueWrapper<string> dPreviousPositionValue))
            {
                // The active switcher is looked up for this stripe row, or without a row for None.
                // The first entry is used, or default when the list is empty. The auto edges are
                // evaluated only when that switcher's pane is in TransMenu.
                string currPosValue = dPositionValue.Value;
                string prevValue = dPreviousPositionValue.Value;

                (Stripe actStripe, SwitcherViewModel actSwitcherViewModel) activeSwitcherData = _stripeRow == FlexPro.StripeRow.StripeRowType.None
                    ? _iflexcs.GetActiveSwitcherModel() is var active_switcher && active_switcher.Count > 0 ? active_switcher.FirstOrDefault() : default
                    : _iflexcs.GetActiveSwitcherModel((int)_stripeRow) is var active_switcher_ && active_switcher_.Count > 0
                    ? active_switcher_.First()
                    : default(ValueTuple<Stripe, SwitcherViewModel>);

                if ((activeSwitcherData.actStripe != Stripe.None || activeSwitcherData.actSwitcherViewModel != null)
                    && activeSwitcherData.actSwitcherViewModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.TransMenu)
                {
                    // Positions may carry a comma suffix; only the part before it is parsed.
                    double currPos = Convert.ToDouble(currPosValue.Contains(",") ? currPosValue.Split(',')[0] : currPosValue);
                    double prevPos = Convert.ToDouble(prevValue.Contains(",") ? prevValue.Split(',')[0] : prevValue);

                    // Returning to 0 ends the auto and redraws. Leaving 0 marks an auto, so
                    // CalcLedHex keeps the LEDs solid while the slots differ.
                    if (currPos == 0 && prevPos != 0f)
                    {
                        TBarActiveSource = TbarActiveSource.None;
                        CalcLedHex();
                    }
                    else if(currPos != 0 && prevPos == 0)
                    {
                        TBarActiveSource = TbarActiveSource.Autoing;
                    }

                }

            }
            else if (!string.IsNullOrEmpty(TransDelegate) && FastEquals(TransDelegate.Split("|")[0].Split("_")[1], dsk1) && dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSK1TransitionPosition, out ValueWrapper<double> dTBarSpdValue) && prevData.TryGetWrappedValue(eSimInpDataChanged.DSK1TransitionPosition, out ValueWrapper<double> dTBarSpdPrvValue))
            {
                DskAuto(dTBarSpdValue, dTBarSpdPrvValue);
            }
            else if (!string.IsNullOrEmpty(TransDelegate) && FastEquals(TransDelegate.Split("|")[0].Split("_")[1], dsk2) && dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSK2TransitionPosition, out dTBarSpdValue) && prevData.TryGetWrappedValue(eSimInpDataChanged.DSK2TransitionPosition, out dTBarSpdPrvValue))
            {
                DskAuto(dTBarSpdValue, dTBarSpdPrvValue);
            }
            else if (!string.IsNullOrEmpty(TransDelegate) && FastEquals(TransDelegate.Split("|")[0].Split("_")[1], dsk3) && dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSK3TransitionPosition, out dTBarSpdValue) && prevData.TryGetWrappedValue(eSimInpDataChanged.DSK3TransitionPosition, out dTBarSpdPrvValue))
            {
                DskAuto(dTBarSpdValue, dTBarSpdPrvValue);
            }
            else if (!string.IsNullOrEmpty(TransDelegate) && FastEquals(TransDelegate.Split("|")[0].Split("_")[1], dsk4) && dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSK4TransitionPosition, out dTBarSpdValue) && prevData.TryGetWrappedValue(eSimInpDataChanged.DSK4TransitionPosition, out dTBarSpdPrvValue))
            {
                DskAuto(dTBarSpdValue, dTBarSpdPrvValue);
            }

        }


        private void OnDskShortcutTake(object sender, ShortcutEventArgs e)
        {
            var dsk = e.ShortcutName.Split('_')[1];
        }

        /// <summary>
        /// Same edge detection as the background branch, applied to DSK positions, except that the
        /// end of an auto recomputes FlexTBarValue through FlexTbarChanged(false) instead of only
        /// redrawing.
        /// </summary>
        private void DskAuto(ValueWrapper<double> dTBarSpdValue, ValueWrapper<double> dTBarSpdPrvValue)
        {
            double currPos = dTBarSpdValue.Value;
            double prevPos = dTBarSpdPrvValue.Value;

            if (currPos == 0d && prevPos != 0)
            {
                TBarActiveSource = TbarActiveSource.None;
                FlexTbarChanged(false);
            }
            else if (currPos != 0 && prevPos == 0)
            {
                TBarActiveSource = TbarActiveSource.Autoing;
            }
        }


        /// <summary>
        /// Applies a DSK T-bar value. At an end (0 or 1) the direction is re-evaluated and the
        /// hardware value recomputed first; otherwise only the LEDs are redrawn.
        /// </summary>
        private void DskTbarValueChanged(ValueWrapper<double> dTBarValue)
        {
            if (TbarActiveDelegate == TBarActiveDelegate.None)
            {
                TbarActiveDelegate = TBarActiveDelegate.Dsk;
            }

            if (dTBarValue.Value is var value && value is double val)
            {
                UIActiveTBarValue = val;

                if (this.UIActiveTBarValue == 0 || this.UIActiveTBarValue == 1)
                {
                    SetFlexTBarDirection();
                    FlexTbarChanged(false);
                }
                else
                {
                    CalcLedHex();
                }
            }

        }

        /// <summary>
        /// Reloads TransDelegate from the shortcut state prefix_delegate when it is empty or its
        /// part before the first underscore is not this switcher's prefix. The assignment goes
        /// through the setter, so the whole delegate re-evaluation runs. A stored value that is not
        /// a string leaves TransDelegate unchanged.
        /// </summary>
        private void CheckTransDelegateValid()
        {
            if (string.IsNullOrEmpty(this.TransDelegate) || _switcherViewModel is not null && _switcherViewModel.ShortcutPrefix.FastNotEquals(TransDelegate.Split("|")[0].Split("_")[0]))
            {
                StringBuilder sb = new StringBuilder(_switcherViewModel.ShortcutPrefix).Append("_delegate");
                if (_shortCuts.GetState(sb.ToString()) is string transDelegate)
                {
                    this.TransDelegate = transDelegate;
                }
            }
        }

        private TbarActiveSource _tbarActiveSource;

        #endregion Switchers 

        #endregion

        #region Constructor
        /// <summary>
        /// Creates the deferred reset action, run at Normal dispatcher priority, which clears the
        /// source and recomputes without marking the hardware as source. SwitModel and
        /// TransDelegate still have to be assigned before UI values can be read.
        /// </summary>
        public TBarLEDs(IFlexCS iflexcs, int id, FlexPro.StripeRow.StripeRowType stripeRow = FlexPro.StripeRow.StripeRowType.None)
        {
            this._iflexcs = iflexcs;
            this._stripeRow = stripeRow;
            this.ID = id;

            one_fifteenth = 1d / 15d;
            _deferTbarState = new(_ => { TBarActiveSource = TbarActiveSource.None; FlexTbarChanged(false); }, priority: DispatcherPriority.Normal, false);

            _shortCuts = Shortcuts.GetShortcuts();

        }

        #endregion

        #region Destructor
        /// <summary>
        /// Disposes the deferred action at most once; on the finalizer path disposing is false, so
        /// only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }
            if (disposing)
            {
                if (_deferTbarState is not null)
                {
                    _deferTbarState.Dispose();
                }
            }
            isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~TBarLEDs()
        {
            Dispose(false);
        }
        #endregion



        #region Private Functions
        /// <summary>
        /// Publishes the LED pattern and state once a hardware reading exists and the UI value is
        /// known. Matching slots give Solid and the shared slot's pattern. Differing slots give
        /// Blink, or Solid while Autoing, and the UI slot's pattern. The list is chosen by
        /// FlexTbarZeroAt, and the pattern stays ZEROHex while that is None. Example: FlexTBarValue
        /// 0.5 (slot 7) with UI 0.2 (slot 3) blinks with entry 3.
        /// </summary>
        private void CalcLedHex()
        {
            if (this._initFlexTbar.HasValue && this.UIActiveTBarValue != double.MaxValue)
            {
                int range_slot;
                if (this.IsFlexTBarInUiTBarInRange(out range_slot))
                {
                    if (this.FlexLEDState != FlexLedState.Solid)
                    {
                        this.FlexLEDState = FlexLedState.Solid;
                    }

                    ReadOnlySpan<char> taketbar = ZEROHex;
                    if (FlexTbarZeroAt == FlexTBarState.FlexTBarZeroStartsFrom.Top)
                    {
                        taketbar = SpanListOfTbarLedHexGoingDown[range_slot];
                    }
                    else if (FlexTbarZeroAt == FlexTBarState.FlexTBarZeroStartsFrom.Bottom)
                    {
                        taketbar = SpanListOfTbarLedHexGoingUp[range_slot];
                    }

                    // Emptying the last-sent value makes it differ from the new pattern.
                    TbarLedHexLastSent = string.Empty;
                    TbarLedHex = taketbar.ToString();

                }
                else
                {
                    if (this.TBarActiveSource == TbarActiveSource.Autoing)
                    {
                        this.FlexLEDState = FlexLedState.Solid;
                    }
                    else if (this.FlexLEDState != FlexLedState.Blink)
                    {
                        this.FlexLEDState = FlexLedState.Blink;
                    }

                    ReadOnlySpan<char> taketbar = ZEROHex;
                    if (FlexTbarZeroAt == FlexTBarState.FlexTBarZeroStartsFrom.Top)
                    {
                        taketbar = SpanListOfTbarLedHexGoingDown[range_slot];
                    }
                    else if (FlexTbarZeroAt == FlexTBarState.FlexTBarZeroStartsFrom.Bottom)
                    {
                        taketbar = SpanListOfTbarLedHexGoingUp[range_slot];
                    }

                    TbarLedHexLastSent = string.Empty;
                    TbarLedHex = taketbar.ToString();
                }
             }
        }

        /// <summary>
        /// Returns the pattern for a given 0–1 value without comparing it against the UI, e.g. 0.5
        /// gives slot 7; it also clears IsSolid while the hardware is the source.
        /// </summary>
        private ReadOnlySpan<char> CalcLedHex(double tbar_value)
        {
            int range_slot = (int)Math.Truncate(tbar_value / one_fifteenth);

            ReadOnlySpan<char> taketbar = ZEROHex;
            if (FlexTbarZeroAt == FlexTBarState.FlexTBarZeroStartsFrom.Top)
            {
                taketbar = SpanListOfTbarLedHexGoingDown[range_slot];
            }
            else if (FlexTbarZeroAt == FlexTBarState.FlexTBarZeroStartsFrom.Bottom)
            {
                taketbar = SpanListOfTbarLedHexGoingUp[range_slot];
            }

            if (this.TBarActiveSource == TbarActiveSource.Flex)
            {
                IsSolid = false;
            }

            return taketbar;
        }


        /// <summary>
        /// Decides which end of the hardware travel means 0, but only when the raw position is
        /// exactly 0 or 100; otherwise FlexTbarZeroAt is kept. For a Trans background the current
        /// end becomes 0: raw 100 gives Bottom, so (100−100)/100 = 0, and raw 0 gives Top. For
        /// Liveset or a DSK, the direction is chosen so that the hardware value equals the UI end
        /// value.
        /// </summary>
        private void SetFlexTBarDirection()
        {
            if (TbarActiveDelegate == TBarActiveDelegate.Bckg && TbarBackground == TBarBackground.Trans)
            {
                FlexTbarZeroAt = actual_flex_tbar_pos == 100 ? FlexTBarState.FlexTBarZeroStartsFrom.Bottom : actual_flex_tbar_pos == 0 ? FlexTBarState.FlexTBarZeroStartsFrom.Top : FlexTbarZeroAt;
            }
            else if (TbarBackground == TBarBackground.Liveset || TbarActiveDelegate == TBarActiveDelegate.Dsk)
            {
                // Example: raw 100 with UI 1 gives Top (100/100 = 1), and raw 100 with UI 0 gives
                // Bottom (0). When the UI value is not exactly 0 or 1, no case matches and the
                // direction stays as it was.
                FlexTbarZeroAt = actual_flex_tbar_pos == 100 && UIActiveTBarValue == 0.0
                    ? FlexTBarState.FlexTBarZeroStartsFrom.Bottom :
                    actual_flex_tbar_pos == 0 && UIActiveTBarValue == 1.0
                    ? FlexTBarState.FlexTBarZeroStartsFrom.Bottom :
                    actual_flex_tbar_pos == 100 && UIActiveTBarValue == 1.0
                    ? FlexTBarState.FlexTBarZeroStartsFrom.Top :
                    actual_flex_tbar_pos == 0 && UIActiveTBarValue == 0.0
                    ? FlexTBarState.FlexTBarZeroStartsFrom.Top :
                    FlexTbarZeroAt; //Leave is uninitialized or correct state
            }
            



        }


        /// <summary>
        /// Reads the UI T-bar position for the current delegate from shortcut state. It needs an
        /// attached switcher model and an active switcher for this stripe row, and reads only when
        /// TransDelegate starts with the model's prefix. The key is the prefix plus the value name
        /// from _iflexcs for the background or the named DSK, and the first of _background,
        /// dsk1…dsk4 found in the delegate wins. A state that is not a double leaves
        /// UIActiveTBarValue and ActiveDsk unchanged, but the LEDs are redrawn either way.
        /// </summary>
        private void GetUIActiveTBarValue()
        {

            if (_switcherViewModel is not null)
            {
                if (_iflexcs.GetActiveSwitcherModel((int)_stripeRow).Count > 0)
                {
                    // May replace TransDelegate, which re-enters this method through the setter.
                    this.CheckTransDelegateValid();

                    if (!string.IsNullOrEmpty(TransDelegate) && TransDelegate.StartsWith(_switcherViewModel.ShortcutPrefix.ToString()))
                    {
                        if (TransDelegate is { Length: > 0 })
                        {
                            double tbar_value;
                            if (TransDelegate.Contains("_background"))
                            {
                                if (_shortCuts.GetState(_switcherViewModel.ShortcutPrefix + _iflexcs.BackgroundValue) is double data)
                                {
                                    tbar_value = data;
                                    double direction = (double)_switcherViewModel.TheSwitcherPaneData.IncSimInpData.TBarDirections[_switcherViewModel.eDSK_BGKD].Value;
                                    UIActiveTBarValue = tbar_value;
                                    ActiveDsk = Dsks.none;
                                }
                            }
                            else if (TransDelegate.Contains(dsk1))
                            {
                                if (_shortCuts.GetState(_switcherViewModel.ShortcutPrefix + _iflexcs.Dsk1Value) is double data)
                                {
                                    tbar_value = data;
                                    double direction = (double)_switcherViewModel.TheSwitcherPaneData.IncSimInpData.TBarDirections[_switcherViewModel.eDSK_DSK1].Value;
                                    UIActiveTBarValue = tbar_value;
                                    ActiveDsk = Dsks.dsk1;
                                }
                            }
                            else if (TransDelegate.Contains(dsk2))
                            {
                                if (_shortCuts.GetState(_switcherViewModel.ShortcutPrefix + _iflexcs.Dsk2Value) is double data)
                                {
                                    tbar_value = data;
                                    double direction = (double)_switcherViewModel.TheSwitcherPaneData.IncSimInpData.TBarDirections[_switcherViewModel.eDSK_DSK2].Value;
                                    UIActiveTBarValue = tbar_value;
                                    ActiveDsk = Dsks.dsk2;
                                }
                            }
                            else if (TransDelegate.Contains(dsk3))
                            {
                                if (_shortCuts.GetState(_switcherViewModel.ShortcutPrefix + _iflexcs.Dsk3Value) is double data)
                                {
                                    tbar_value = data;
                                    double direction = (double)_switcherViewModel.TheSwitcherPaneData.IncSimInpData.TBarDirections[_switcherViewModel.eDSK_DSK3].Value;
                                    UIActiveTBarValue = tbar_value;
                                    ActiveDsk = Dsks.dsk3;
                                }
                            }
                            else if (TransDelegate.Contains(dsk4))
                            {
                                if (_shortCuts.GetState(_switcherViewModel.ShortcutPrefix + _iflexcs.Dsk4Value) is double data)
                                {
                                    tbar_value = data;
                                    double direction = (double)_switcherViewModel.TheSwitcherPaneData.IncSimInpData.TBarDirections[_switcherViewModel.eDSK_DSK4].Value;
                                    UIActiveTBarValue = tbar_value;
                                    ActiveDsk = Dsks.dsk4;
                                }
                            }

                            CalcLedHex();
                        }

                    }
                }
            }
        }



        /// <summary>
        /// Compares the hardware and UI values by slot. The out slot is the shared slot when they
        /// match and the UI slot otherwise. Example: hardware 0.34 gives 5.1, so slot 5, and UI
        /// 0.45 gives 6.75, so slot 6; the method returns false with slot 6.
        /// </summary>
        private bool IsFlexTBarInUiTBarInRange(out int range_slot)
        {
            double flex_tbar_area = Math.Truncate(FlexTBarValue / one_fifteenth);
            double ui_tbar_area = Math.Truncate(this.UIActiveTBarValue / one_fifteenth);
            if (flex_tbar_area == ui_tbar_area)
            {
                range_slot = (int)flex_tbar_area;
            }
            else
            {
                range_slot = (int)ui_tbar_area;
            }

            return flex_tbar_area == ui_tbar_area;
        }
        #endregion
    }

}
