/*
 * Turns a flex control panel's physical T-bar reading into per-delegate switcher T-bar fractions,
 * and tracks whether each delegate's on-screen T-bar still matches the lever. Each stripe is
 * paired with its switcher view model and one FlexTBarState per TransitionDelegates value. Init
 * builds these pairs once the switcher's stripe models exist, and StripeModeChanged moves event
 * subscriptions to the active models of this handler's stripe row. A "tbar" analog change reaches
 * ProcessFlexTbarValueAsync, which stores the raw value, derives 0..1 façade values, inverts them
 * for negative-direction delegates, and queues changed values in a static list shared by every
 * instance before sending them. UI-side events (simulated input data, T-bar grabs, delegate
 * shortcut changes) update UiValue and OutOfSync through PerformChecks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Media.Converters;
using FrameWork.Win32Utilities;
using Constants = Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher;
using Components.UI.Config;
using Components.UI.VideoControls.Interfaces;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;

using Controls = Components.UI.Controls;
using Shortcuts = Components.UI.Shortcuts;
using Components.UI.Switcher.Interfaces.Models;

using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    //Used for Flex Panels        
    public class TBarHandler : IDisposable
    {
        /// <summary>
        /// Top of the raw flex T-bar scale: the code treats ActualFlexTBar as lying between
        /// MIN_TBAR_VALUE and this value, and divides by it to get a 0..1 fraction.
        /// </summary>
        private static readonly double MAX_TBAR_VALUE = 100;
        private static readonly double MIN_TBAR_VALUE = 0.0;
        private static readonly double SYNC_TOLERANCE = 0.015;
        /// <summary>
        /// Scales a 0..1 façade fraction up to the raw range when it is inverted for a negative
        /// direction, then back down again; for example, façade 0.3 gives 100 - 30 = 70, and then
        /// 0.7.
        /// </summary>
        public static readonly double TBAR_FACTOR = 100;

        /// <summary>
        /// Held only while GetTBarInfoList hands out the shared list reference; additions and
        /// clears of the list are ordered by the two semaphores below.
        /// </summary>
        private static object lock_util = new object();

        /// <summary>
        /// Built once by Init and reused by Switcher_FinishedProcessingMsgs. It fills the stripe
        /// dictionary when empty, replays any stored analog value, then rebinds subscriptions
        /// through StripeModeChanged.
        /// </summary>
        private Action actionInit;
        /// <summary>
        /// Raw T-bar value that arrived while the stripe dictionary was empty and presets were not
        /// yet loaded; Switcher_FinishedProcessingMsgs replays it.
        /// </summary>
        private double? _savedInitTBar = null;

        /// <summary>
        /// Orders appends to the shared updateList across all instances. It is separate from
        /// tbarListGate because AddTBarInfoToList is awaited while tbarListGate is held, and a
        /// SemaphoreSlim of count one is not reentrant, so reusing that gate would block.
        /// </summary>
        private static SemaphoreSlim throttler = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Held across the clear, fill and send sequence for one active model, so that two handlers
        /// cannot clear or refill the shared updateList in the middle of each other's pass.
        /// </summary>
        private static SemaphoreSlim tbarListGate = new SemaphoreSlim(1, 1);

        private bool isDisposed = false;
        /// <summary>
        /// Set only by an Init call that finds the stripe models present and the dictionary already
        /// filled; the delayed Init from FirstTasksFinishedEvent checks it.
        /// </summary>
        private bool _inited = false;
        /// <summary>
        /// CheckOutOfSync writes OutOfSync only while this is false.
        /// </summary>
        private bool _isFlexTBarPulling = false;
        /// <summary>
        /// Raw value of the first "tbar" analog change. While it holds a value, AnalogHasChanged
        /// ignores further changes, until ResetIInitFlexTbarValue clears it.
        /// </summary>
        private double? _initFlexTbar;
        /// <summary>
        /// Runs three steps in a fixed order. First the zero side is decided from the endpoints,
        /// because SetFaçadeFlexTBar reads FlexTbarZeroAt. Then the façade values are recomputed,
        /// and only then are they compared with UiValue. In any other order CheckOutOfSync would
        /// compare a stale façade value.
        /// </summary>
        private readonly Action<(ISwitcherViewModel switModel, List<FlexTBarState> xtripes)> PerformChecks;
        private readonly Shortcuts.Shortcuts _shortCuts;
        readonly IFlexCS _iflexcs;
        /// <summary>
        /// Selects which row GetActiveSwitcherModel reports active models for; it is also stamped
        /// into every FlexTBarState this handler creates.
        /// </summary>
        readonly FlexPro.StripeRow.StripeRowType _stripeRow;

        /// <summary>
        /// Per stripe: the view model and one FlexTBarState per TransitionDelegates member, added
        /// in enumeration order. Other methods index the list by ElementAt((int)delegate) and by
        /// the literal positions 0 to 4, so list position must equal the enum's integer value.
        /// </summary>
        Dictionary<Stripe, (ISwitcherViewModel switModel, List<FlexTBarState> xtripes)> _dictSwitModelANDTbarState;
        /// <summary>
        /// Shared by all handlers. Each entry holds the shortcut name
        /// "&lt;prefix&gt;_&lt;delegate&gt;_value", the delegate selector name
        /// "&lt;prefix&gt;_&lt;delegate&gt;" and the 0..1 value to send.
        /// </summary>
        static List<(string scktName, string delSelName, double tbarValue)> updateList = new List<(string, string, double)>();

        /// <summary>
        /// Models subscribed by the last StripeModeChanged, kept so their handlers can be detached
        /// before new ones are attached.
        /// </summary>
        List<(Stripe stripe, SwitcherViewModel switModel)> _previousActiveSwitModels;

        /// <summary>
        /// Reused name builders; ProcessFlexTbarValueAsync empties both after each delegate because
        /// Append accumulates.
        /// </summary>
        private StringBuilder _sbTransDelName = new StringBuilder();
        private StringBuilder _sbShortcutName = new StringBuilder();

        /// <summary>
        /// Last whole-percent value queued per "&lt;prefix&gt;_&lt;delegate&gt;" key. It lets a
        /// mid-travel value be resent only when its truncated percent changes.
        /// </summary>
        Dictionary<string, double> _previousTbarMacroValues;

        /// <summary>
        /// Set to true when the session handler raises SaveForExit.
        /// </summary>
        private static bool m_IsExiting = false;

        /// <summary>
        /// Runs once for the type, so OnTCHDExit is attached a single time however many handlers
        /// are created.
        /// </summary>
        static TBarHandler()
        {
            SessionHandler sh = SessionHandler.GetSessionHandler();
            sh.SaveForExit += OnTCHDExit;
        }

        /// <summary>
        /// Returns the shared static list itself, so callers add to and clear the same instance
        /// every handler uses.
        /// </summary>
        public static List<(string scktName, string delSelName, double tbarValue)> GetTBarInfoList
        {
            get
            {
                lock (lock_util)
                    return updateList;
            }
        }

        /// <summary>
        /// Stores the surface and row, then defers dictionary building to Init because the stripe
        /// models may not exist yet.
        /// </summary>
        public TBarHandler(IFlexCS iflexcs, FlexPro.StripeRow.StripeRowType stripeRow = FlexPro.StripeRow.StripeRowType.None)
        {
            _iflexcs = iflexcs;
            _stripeRow = stripeRow;

            _previousActiveSwitModels = new List<(Stripe, SwitcherViewModel)>();
            _shortCuts = Shortcuts.Shortcuts.GetShortcuts();

            PerformChecks = (_switModelInfo) =>
            {
                //1 if needed UI TBar needs to be expanded to Background
                CheckSetTbarZeroState(_switModelInfo);
                SetFaçadeFlexTBarForAll(_switModelInfo);
                CheckOutOfSync(_switModelInfo);
            };

            // The dictionary is always null at this point in the constructor, so this subscription
            // is always made. The handler then calls Init only while _inited is false.
            if (_dictSwitModelANDTbarState == null || _dictSwitModelANDTbarState.Count == 0)
            {
                Switcher.FirstTasksFinishedEvent += (s, e) =>
                {
                    if (!_inited)
                    {
                        // Init runs on a thread-pool continuation about 99 ms after the event;
                        // Init's own checks decide whether any work is needed.
                        Task.Delay(99).ContinueWith((_) =>
                        {
                            Init();
                        });
                    }
                };
            }
            _previousTbarMacroValues = new Dictionary<string, double>();
        }

        /// <summary>
        /// Has three outcomes. If the stripe models exist and the dictionary is filled, it only
        /// marks the handler initialised. If the models exist but the dictionary is empty, it runs
        /// actionInit without setting _inited, so a later call sets it. If no models exist yet, it
        /// waits for FinishedProcessingMsgs3.
        /// </summary>
        internal void Init()
        {
            if (_inited == true) return;
            if (actionInit == null)
            {
                actionInit = new Action(() =>
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{_iflexcs.SurfaceID}:{"TbarHandler-Init"}", "FlexCS");
                    if (_dictSwitModelANDTbarState == null || _dictSwitModelANDTbarState.Count == 0)
                    {
                        _dictSwitModelANDTbarState = new Dictionary<Stripe, (ISwitcherViewModel, List<FlexTBarState>)>();
                        foreach (var kvp in ProcessSourceChanges.SwitcherViewModelPerStripe)
                        {
                            var stripe = kvp.Key;
                            var switModel = kvp.Value;
                            _dictSwitModelANDTbarState.AddOrUpdate(stripe, (switModel, new()));
                            //2 Fill in the switcher TransitionDelegates
                            Controls.ControlsHelper.EnumToList<TransitionDelegates>().ForEach(tranDel => _dictSwitModelANDTbarState.Last().Value.xtripes.Add(new FlexTBarState(tranDel) { Xtripe = stripe, StripeRow = _stripeRow }));
                        }
                    }
                    // Replays a value AnalogHasChanged stored before the dictionary existed; the
                    // returned task is not awaited.
                    if (_initFlexTbar.HasValue)
                    {
                        ProcessFlexTbarValueAsync(_initFlexTbar.Value);
                    }

                    // Attaches handlers to the models that are active now, since nothing was
                    // attached before the dictionary existed.
                    StripeModeChanged(null, EventArgs.Empty);
                });
            }
            if (ProcessSourceChanges.SwitcherViewModelPerStripe.Count != 0)
            {
                if (_dictSwitModelANDTbarState != null && _dictSwitModelANDTbarState.Count != 0)
                {
                    _inited = true;

                    return;
                }
                else
                {
                    actionInit.Invoke();
                    return;
                }
            }
            // Reached only while SwitcherViewModelPerStripe is empty; the handler detaches itself
            // after one run.
            Switcher.FinishedProcessingMsgs3 += Switcher_FinishedProcessingMsgs;
        }

        /// <summary>
        /// Builds the states, then re-applies the parked raw value. ProcessFlexTbarValueAsync also
        /// calls InitTbarStates, so the states get that value twice, with the same result.
        /// </summary>
        private void Switcher_FinishedProcessingMsgs(object sender, FinishedProcessingMsgsEventArgs e)
        {
            actionInit.Invoke();
            if (_savedInitTBar.HasValue)
            {
                InitTbarStates(_savedInitTBar.Value);
                ProcessFlexTbarValueAsync(_savedInitTBar.Value);
            }
            Switcher.FinishedProcessingMsgs3 -= Switcher_FinishedProcessingMsgs;
        }

        /// <summary>
        /// The two tests in the condition are equivalent, so only the first "tbar" change after
        /// construction or after ResetIInitFlexTbarValue is processed. Analogs with other names are
        /// ignored.
        /// </summary>
        internal void AnalogHasChanged(object sender, EventArgs<Analog> e)
        {
            if (!_initFlexTbar.HasValue || _initFlexTbar == null)//Nullable == null
            {
                Analog analog = e.ItemChanged;

                if (analog != null && analog.Name == "tbar")
                {
                    double flexTbarValue = analog.GetShortCutDoubleValue();
                    Trace.WriteLine($"Index:{analog.Index} Value:{flexTbarValue} FlexType:{_iflexcs.SurfaceType} FlexId:{_iflexcs.SurfaceID}", "Flex Tbar");

                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"Name:{analog.Name} Index:{analog.Index} Value:{flexTbarValue} FlexType:{_iflexcs.SurfaceType} FlexId:{_iflexcs.SurfaceID}", $"FlexCS:{_iflexcs.SurfaceID}");

                    _initFlexTbar = flexTbarValue;
                    ProcessFlexTbarValueAsync(_initFlexTbar.Value);
                }
            }
        }

        /// <summary>
        /// Requires the dictionary to exist, as Init's action guarantees before calling it.
        /// Handlers of the previous models are removed first, so a model stays subscribed to these
        /// events only while it is active in this row. Stripes missing from the dictionary get no
        /// handlers.
        /// </summary>
        internal void StripeModeChanged(object sender, EventArgs e)
        {
            if (_previousActiveSwitModels.Count > 0)
            {
                foreach (var sw in _previousActiveSwitModels)
                {
                    sw.switModel.TbarGrabbed -= HandleTbarGrabbed;
                    sw.switModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged -= IncSimInpData_SimulatedInputDataChanged;
                    _shortCuts.RemoveFromStateChange(sw.switModel.ShortcutPrefix + "_delegate", OnMaMesDelegateCHanged);
                }
            }

            // A null result is treated as empty and still replaces _previousActiveSwitModels
            // below, so the next call detaches nothing extra.
            var activeSwitModels = _iflexcs.GetActiveSwitcherModel(((int)_stripeRow)) ?? new List<(Stripe, SwitcherViewModel)>();
            foreach (var (stripe, switModel) in activeSwitModels)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"TbarHandler:StripeModeChanged:{stripe}", $"FlexCS:{_iflexcs.SurfaceID}");

                if (_dictSwitModelANDTbarState.TryGetValue(stripe, out var switModelInfo))//Top seems to be null
                {

                    switModel.TbarGrabbed += HandleTbarGrabbed;
                    switModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged += IncSimInpData_SimulatedInputDataChanged;
                    _shortCuts.AttachToStateChange(switModel.ShortcutPrefix + "_delegate", OnMaMesDelegateCHanged);
                    // Same "<prefix>_delegate" key as the subscription above. UI values are
                    // refreshed only when the shortcut already holds a string state.
                    StringBuilder sb = new StringBuilder(switModel.ShortcutPrefix).Append("_delegate");
                    var value = _shortCuts.GetState(sb.ToString());
                    if (value is string)
                    {
                        SetUITBarValueFromSwitModel(switModelInfo);
                        CheckAfterAutoComplete(switModelInfo);
                    }
                }
            }
            _previousActiveSwitModels = activeSwitModels;
        }

        /// <summary>
        /// Takes the text before the first '|' and then before the first '_' as a stripe name;
        /// values that do not parse, or stripes without an entry, are ignored. Only the zero side
        /// is re-decided here. SetUITBarValueFromSwitModel itself runs the full checks for each
        /// selected delegate it updates.
        /// </summary>
        private void OnMaMesDelegateCHanged(object o, Shortcuts.FeedbackEventArgs fea)
        {
            var strVal = fea.Value as string;
            if (strVal != null)
            {
                var strArr = strVal.Split("|");
                if (Enum.TryParse<Stripe>(strArr[0].Split("_")[0], out Stripe stripe))
                {
                    if (_dictSwitModelANDTbarState.TryGetValue(stripe, out var switModelInfo))
                    {
                        SetUITBarValueFromSwitModel(switModelInfo);
                        CheckSetTbarZeroState(switModelInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the row's active stripes to their dictionary entries, in the order the surface
        /// reports them, skipping stripes that have no entry.
        /// </summary>
        List<(ISwitcherViewModel switModel, List<FlexTBarState> xtripes)> GetActiveList(int? stripeRow = null)
        {
            List<(ISwitcherViewModel switModel, List<FlexTBarState> xtripes)> list = new();
            var sourceList = _iflexcs.GetActiveSwitcherModel(stripeRow) ?? new List<(Stripe, SwitcherViewModel)>();
            foreach (var (stripe, _) in sourceList)
            {
                if (_dictSwitModelANDTbarState.TryGetValue(stripe, out var switModelInfo))
                {
                    list.Add(switModelInfo);
                }
            }
            return list;
        }

        /// <summary>
        /// Before presets are loaded an empty dictionary means the value is parked and nothing is
        /// sent. Otherwise every stripe's states get the raw value, and for each active model of
        /// this row the changed per-delegate values are queued, written to the model with SetTBar
        /// and sent to macros. Sending happens only when bLoadedAllSwitcherPreset is true.
        /// </summary>
        internal async Task ProcessFlexTbarValueAsync(double flexTbarValue)
        {
            if (_dictSwitModelANDTbarState == null || _dictSwitModelANDTbarState.Count == 0)
            {
                if (Switcher.bLoadedAllSwitcherPreset == true)
                {
                    Init();
                }
                else
                {
                    // Kept for Switcher_FinishedProcessingMsgs to replay.
                    _savedInitTBar = flexTbarValue;
                    return;
                }
            }

            // In this branch the pulling flag always ends false, and the checks run for the first
            // active stripe of this row; they are skipped if that row has no active switcher model.
            if (Switcher.bLoadedAllSwitcherPresetSpecial == true)
            {
                //1 Pulling state should be set when macro is manually called
                if (_isFlexTBarPulling == false)
                {
                    _isFlexTBarPulling = true;
                }
                _isFlexTBarPulling = false;

                var activeSwitModels = _iflexcs.GetActiveSwitcherModel(((int)_stripeRow));
                if (activeSwitModels != null && activeSwitModels.Any() && _dictSwitModelANDTbarState.TryGetValue(activeSwitModels.First().Item1, out var switModelInfo))
                {
                    PerformChecks(switModelInfo);
                }
            }

            // Raw value and façade go to every stripe, not only active ones, so a stripe that
            // becomes active later already holds the lever position.
            InitTbarStates(flexTbarValue);
            foreach (var activeSwitModelInfo in GetActiveList((int)_stripeRow))//<= Processing Background TBar will then cause a expanded TBar to Background
            {//1.1 Set FaçadeFlexTBar To For All Active
                if (Switcher.bLoadedAllSwitcherPreset == true)
                {
                    await tbarListGate.WaitAsync();
                    try
                    {
                    // Cleared for each model, so the list passed to SetTBar below holds only this
                    // model's delegates.
                    GetTBarInfoList.Clear(); //<= Need to clear each time we update UI
                    // Each selected delegate string is split at '_' and its second part is parsed,
                    // ignoring case, as a TransitionDelegates member; Enum.Parse throws for a part
                    // that is not a member. The projection is lazy and runs during the loop below.
                    IEnumerable<TransitionDelegates> activeDels = activeSwitModelInfo.switModel.TheSwitcherPaneData.SelectedDelegates.Select(selDel =>
                    {
                        var simpleDelName = selDel.Split('_')[1];
                        return (TransitionDelegates)Enum.Parse(typeof(TransitionDelegates), simpleDelName, true);
                    });

                    foreach (var activeTransDel in activeDels) //<= Send TBAR value to A or B if AUTO is selected
                    {
                        // Find returns null when there is no state for the delegate; that delegate
                        // is then skipped.
                        var tbarState = activeSwitModelInfo.xtripes.Find(tbarState => tbarState.TransDelegateID == activeTransDel);
                        if (tbarState != null)
                        {
                            double macroTBarValue = tbarState.FaçadeFlexTBar;
                            // Background gets null, and null < 0 is false, so background is never
                            // inverted. Other delegates follow their direction shortcut state.
                            var direction = GetDirection(tbarState.TransDelegateID, activeSwitModelInfo);

                            if (direction < 0)
                            {
                                // For a negative direction the fraction is mirrored: façade 0.25
                                // becomes 100 - 25 = 75, and then 0.75.
                                macroTBarValue = MAX_TBAR_VALUE - tbarState.FaçadeFlexTBar * TBAR_FACTOR;
                                macroTBarValue /= TBAR_FACTOR;
                            }
                            _sbTransDelName.Append(activeSwitModelInfo.switModel.ShortcutPrefix).Append("_").Append(activeTransDel.ToString());
                            _sbShortcutName.Append(_sbTransDelName).Append("_value");

                            //Only Output if there is a change
                            if (macroTBarValue == 0 || macroTBarValue == 1)
                            {
                                // Endpoint values 0 and 1 are queued on every call and do not
                                // touch the stored percent.
                                await AddTBarInfoToList((_sbShortcutName.ToString(), _sbTransDelName.ToString(), macroTBarValue));
                            }
                            else
                            {
                                // Mid-travel values are compared by whole percent: 0.4275 gives
                                // 42.75, which truncates to 42, so a move to 0.4291 queues
                                // nothing.
                                double trunc = Math.Truncate(macroTBarValue * 100);
                                if (_previousTbarMacroValues.TryGetValue(_sbTransDelName.ToString(), out double value))
                                {
                                    if (value != trunc)
                                    {
                                        await AddTBarInfoToList((_sbShortcutName.ToString(), _sbTransDelName.ToString(), macroTBarValue));
                                        _previousTbarMacroValues[_sbTransDelName.ToString()] = trunc;
                                    }
                                }
                                else
                                {
                                    // First value for this key: it is queued only when AddOrUpdate
                                    // returns true.
                                    if (_previousTbarMacroValues.AddOrUpdate(_sbTransDelName.ToString(), trunc))
                                    {
                                        await AddTBarInfoToList((_sbShortcutName.ToString(), _sbTransDelName.ToString(), macroTBarValue));
                                        _previousTbarMacroValues[_sbTransDelName.ToString()] = trunc;
                                    }

                                }
                            }
                            // Both builders must be emptied before the next delegate, or names
                            // would concatenate.
                            _sbTransDelName.Length = _sbShortcutName.Length = 0;
                        }
                    }

                    var tbarShortCutValList = GetTBarInfoList;
                    if (tbarShortCutValList.Count > 0)
                    {
                        // Pairs are keyed by the delegate selector name "<prefix>_<delegate>",
                        // which is also the list passed as selected delegates.
                        var dictTBarScktVals = tbarShortCutValList.Select(k => new KeyValuePair<string, double>(k.delSelName, k.tbarValue)).ToArray();
                        var selDels = tbarShortCutValList.Select(delSel => delSel.delSelName).ToList();

                        activeSwitModelInfo.switModel.SetTBar(selDels, dictTBarScktVals);//This will send each delegate tbar value to shortcut variable

                        // Re-runs the zero-side, façade and sync checks after the model has
                        // received the new values.
                        CheckAfterAutoComplete((activeSwitModelInfo.switModel, activeSwitModelInfo.xtripes));//Fixed Bkgrd when cut was called from another source

                        //This is the macro call that is tripping macros for each TBar
                        //Causes other UI interaction while Macro TBar when sent to shortcut individually
                        tbarShortCutValList.ForEach(kvy => Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(kvy.scktName, kvy.tbarValue));
                    }
                    }
                    finally
                    {
                        // Released in finally, so a throw while parsing delegates cannot leave the
                        // gate held for other handlers.
                        tbarListGate.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same empty-dictionary handling as ProcessFlexTbarValueAsync. Each state whose
        /// delegate is an enum member, which is every state Init creates, gets the raw value, and
        /// then the façade values for that stripe are recomputed.
        /// </summary>
        private void InitTbarStates(double flexTbarValue)
        {
            if (_dictSwitModelANDTbarState == null || _dictSwitModelANDTbarState.Count == 0)
            {
                if (Switcher.bLoadedAllSwitcherPreset == true)
                {
                    Init();
                }
                else
                {
                    _savedInitTBar = flexTbarValue;
                    return;
                }
            }

            foreach (var kvp in _dictSwitModelANDTbarState)
            {
                foreach (var tranDel in Controls.ControlsHelper.EnumToList<TransitionDelegates>())
                {
                    foreach (var x in kvp.Value.xtripes)
                    {
                        if (x.TransDelegateID == tranDel)
                            x.ActualFlexTBar = flexTbarValue;
                    }
                }
                SetFaçadeFlexTBarForAll(kvp.Value);
            }
        }

        /// <summary>
        /// Recomputes the façade value of every delegate of one stripe from its current raw value
        /// and zero side.
        /// </summary>
        private void SetFaçadeFlexTBarForAll((ISwitcherViewModel switModel, List<FlexTBarState> xtripes) activeSwitModelInfo)
        {
            foreach (var tbarState in activeSwitModelInfo.xtripes)
            {
                SetFaçadeFlexTBar(tbarState);
            }
        }

        /// <summary>
        /// The zero side is re-decided only when the raw value sits exactly at 0 or at 100.
        /// </summary>
        private void CheckSetTbarZeroState((ISwitcherViewModel switModel, List<FlexTBarState> xtripes) activeSwitModelInfo)
        {
            foreach (var tbarState in activeSwitModelInfo.xtripes)
            {
                if (tbarState.ActualFlexTBar == MIN_TBAR_VALUE || tbarState.ActualFlexTBar == MAX_TBAR_VALUE)
                {
                    SetTbarZeroState(activeSwitModelInfo.switModel, tbarState);
                }
            }
        }

        /// <summary>
        /// Compares values rounded to two decimals: façade 0.304 and UI 0.30 both round to 0.30 and
        /// are in sync, while 0.306 rounds to 0.31 and is out of sync. Nothing is written while the
        /// pulling flag is set.
        /// </summary>
        private void CheckOutOfSync((ISwitcherViewModel switModel, List<FlexTBarState> xtripes) activeSwitModelInfo)
        {
            foreach (var tbarState in activeSwitModelInfo.xtripes)
            {
                bool outOfSync = Math.Round(tbarState.FaçadeFlexTBar, 2) != Math.Round(tbarState.UiValue, 2);

                if (_isFlexTBarPulling == false)
                {
                    tbarState.OutOfSync = outOfSync;
                }
            }
        }

        /// <summary>
        /// With Bottom, raw 30 gives façade 0.7; with Top or None it gives 0.3. Any other zero side
        /// leaves the façade value as it was.
        /// </summary>
        private void SetFaçadeFlexTBar(FlexTBarState tbarState)
        {
            if (tbarState.FlexTbarZeroAt == FlexTBarState.FlexTBarZeroStartsFrom.Bottom)
            {//X500 Case Specific values are same just opposite
                tbarState.FaçadeFlexTBar = ((MAX_TBAR_VALUE - tbarState.ActualFlexTBar) / MAX_TBAR_VALUE);
            }
            else if (tbarState.FlexTbarZeroAt == FlexTBarState.FlexTBarZeroStartsFrom.Top)
            {//DSK values should theoritically be the same as Bkground
                tbarState.FaçadeFlexTBar = (tbarState.ActualFlexTBar / MAX_TBAR_VALUE);
            }
            else if (tbarState.FlexTbarZeroAt == FlexTBarState.FlexTBarZeroStartsFrom.None)
            {
                tbarState.FaçadeFlexTBar = (tbarState.ActualFlexTBar / MAX_TBAR_VALUE);
            }
        }

        /// <summary>
        /// Background in X mode follows the lever alone: raw 100 gives Bottom and raw 0 gives Top.
        /// In ME2 mode, and for every other delegate, the UI value decides too. Lever and UI at
        /// opposite ends (100 with 0, or 0 with 1) give Bottom; at matching ends (100 with 1, 0
        /// with 0) give Top. Other combinations, and background in other modes, keep the current
        /// side.
        /// </summary>
        private void SetTbarZeroState(ISwitcherViewModel switModel, FlexTBarState tbarState)
        {
            if (tbarState.TransDelegateID == TransitionDelegates.background)
            {
                if (switModel.SwitcherPaneMode == Components.UI.Switcher.Interfaces.Constants.SwitcherConfigurationMode.X)
                {
                    var temp = tbarState.ActualFlexTBar == MAX_TBAR_VALUE ? FlexTBarState.FlexTBarZeroStartsFrom.Bottom :
                               tbarState.ActualFlexTBar == MIN_TBAR_VALUE ? FlexTBarState.FlexTBarZeroStartsFrom.Top : tbarState.FlexTbarZeroAt;
                    if (tbarState.FlexTbarZeroAt != temp)
                    {
                        tbarState.FlexTbarZeroAt = temp;
                    }
                }
                else if (switModel.SwitcherPaneMode == Components.UI.Switcher.Interfaces.Constants.SwitcherConfigurationMode.ME2)
                {
                    var temp = ((tbarState.ActualFlexTBar == MAX_TBAR_VALUE && tbarState.UiValue == MIN_TBAR_VALUE) ||
                                (tbarState.ActualFlexTBar == MIN_TBAR_VALUE && tbarState.UiValue == 1)) ? FlexTBarState.FlexTBarZeroStartsFrom.Bottom :
                               ((tbarState.ActualFlexTBar == MAX_TBAR_VALUE && tbarState.UiValue == 1) ||
                                (tbarState.ActualFlexTBar == MIN_TBAR_VALUE && tbarState.UiValue == 0)) ? FlexTBarState.FlexTBarZeroStartsFrom.Top :
                                tbarState.FlexTbarZeroAt;
                    if (tbarState.FlexTbarZeroAt != temp)
                    {
                        tbarState.FlexTbarZeroAt = temp;
                    }
                }
            }
            else
            {
                var temp = ((tbarState.ActualFlexTBar == MAX_TBAR_VALUE && tbarState.UiValue == MIN_TBAR_VALUE) ||
                            (tbarState.ActualFlexTBar == MIN_TBAR_VALUE && tbarState.UiValue == 1)) ? FlexTBarState.FlexTBarZeroStartsFrom.Bottom :
                           ((tbarState.ActualFlexTBar == MAX_TBAR_VALUE && tbarState.UiValue == 1) ||
                            (tbarState.ActualFlexTBar == MIN_TBAR_VALUE && tbarState.UiValue == 0)) ? FlexTBarState.FlexTBarZeroStartsFrom.Top :
                            tbarState.FlexTbarZeroAt;
                if (tbarState.FlexTbarZeroAt != temp)
                {
                    tbarState.FlexTbarZeroAt = temp;
                }
            }
        }

        /// <summary>
        /// The sender's ShortcutPrefix must parse as a stripe that has an entry. A new background
        /// selection, or a new DSK T-bar position, sets that delegate's UiValue and runs the
        /// checks. A manual keyboard value returning to 0 runs the checks, while one leaving 0
        /// marks the delegate out of sync.
        /// </summary>
        private void IncSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
        {
            var simulatedInputData = sender as SimulatedInputData;
            if (simulatedInputData is not null)
            {
                if (Enum.TryParse<Stripe>(simulatedInputData.SwitModel.ShortcutPrefix, out Stripe stripe))
                {
                    if (_dictSwitModelANDTbarState.TryGetValue(stripe, out var switModelInfo))
                    {
                        var dataChanged = e.DataChanged;
                        var previousData = e.PreviousData;
                        //TBarHandler when Simulate Data event affected FT

                        //Flex Defined state of SELECTED Delegate caused this handler to process TBarHandler
                        if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.BKGDMix_Selected, out ValueWrapper<string> bkgdMixSelCntr))
                        {
                            string bkgdMixSelState = bkgdMixSelCntr.Value;

                            if (Controls.ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(bkgdMixSelState))
                            {
                                var mix1Dor2Sel = Convert.ToDouble(bkgdMixSelState.Split(',')[0]);
                                switModelInfo.xtripes.ElementAt(((int)TransitionDelegates.background)).UiValue = mix1Dor2Sel;
                                CheckAfterAutoComplete(switModelInfo);
                            }
                        }

                        if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSKTBarPos_1, out ValueWrapper<double> dskTbarPos1Ctnr))
                        {
                            double? dskTbarPos1 = dskTbarPos1Ctnr.Value;
                            switModelInfo.xtripes.ElementAt(((int)TransitionDelegates.dsk1)).UiValue = dskTbarPos1.Value;
                            CheckAfterAutoComplete(switModelInfo);
                        }
                        if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSKTBarPos_2, out ValueWrapper<double> dskTbarPos2Ctnr))
                        {
                            double? dskTbarPos2 = dskTbarPos2Ctnr.Value;
                            switModelInfo.xtripes.ElementAt(((int)TransitionDelegates.dsk2)).UiValue = dskTbarPos2.Value;
                            CheckAfterAutoComplete(switModelInfo);
                        }
                        if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSKTBarPos_3, out ValueWrapper<double> dskTbarPos3Ctnr))
                        {
                            double? dskTbarPos3 = dskTbarPos3Ctnr.Value;
                            switModelInfo.xtripes.ElementAt(((int)TransitionDelegates.dsk3)).UiValue = dskTbarPos3.Value;
                            CheckAfterAutoComplete(switModelInfo);
                        }
                        if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.DSKTBarPos_4, out ValueWrapper<double> dskTbarPos4Ctnr))
                        {
                            double? dskTbarPos4 = dskTbarPos4Ctnr.Value;
                            switModelInfo.xtripes.ElementAt(((int)TransitionDelegates.dsk4)).UiValue = dskTbarPos4.Value;
                            CheckAfterAutoComplete(switModelInfo);
                        }


                        // Both the new and the previous data must contain the key, since the check
                        // looks for a change to or from 0.
                        if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.KYBD_AToBManualMix_Value, out ValueWrapper<string> aBMixerValueCntr) &&
                            previousData.TryGetWrappedValue(eSimInpDataChanged.KYBD_AToBManualMix_Value, out ValueWrapper<string> prevABMixerValueCntr))
                        {
                            string ABMixerValueCtnr = aBMixerValueCntr.Value;
                            string prevABMixerValueCtrn = prevABMixerValueCntr.Value;

                            // A value such as "0.5,x" uses only "0.5"; a value without a comma is
                            // parsed whole.
                            var ABMixerValue = Convert.ToDouble(ABMixerValueCtnr.Contains(",") ? ABMixerValueCtnr.Split(',')[0] : ABMixerValueCtnr);
                            var prevABMixerValue = Convert.ToDouble(prevABMixerValueCtrn.Contains(",") ? prevABMixerValueCtrn.Split(',')[0] : prevABMixerValueCtrn);
                            if (ABMixerValue == 0 && prevABMixerValue != 0)
                            {
                                CheckAfterAutoComplete(switModelInfo);
                            }
                            else if (ABMixerValue != 0 && prevABMixerValue == 0)
                            {
                                switModelInfo.xtripes.ElementAt(((int)TransitionDelegates.background)).OutOfSync = true;
                            }
                        }

                        if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.KYBD_DSKMan1Pos_Value, out ValueWrapper<double> dskMan1PosValueCtnr) &&
                            previousData.TryGetWrappedValue(eSimInpDataChanged.KYBD_DSKMan1Pos_Value, out ValueWrapper<double> prevDSKMan1PosValueCntr))
                        {
                            double DSKMan1PosValue = dskMan1PosValueCtnr.Value;
                            double prevDSKMan1PosValue = prevDSKMan1PosValueCntr.Value;

                            if (DSKMan1PosValue == 0 && prevDSKMan1PosValue != 0)
                            {
                                CheckAfterAutoComplete(switModelInfo);
                            }
                            else if (DSKMan1PosValue != 0 && prevDSKMan1PosValue == 0)
                            {
                                switModelInfo.xtripes.ElementAt(((int)TransitionDelegates.dsk1)).OutOfSync = true;
                            }
                        }
                        // Reuses the DSK1 out variables for DSK2 to DSK4; each block writes to its
                        // own delegate position.
                        if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.KYBD_DSKMan2Pos_Value, out dskMan1PosValueCtnr) &&
                            previousData.TryGetWrappedValue(eSimInpDataChanged.KYBD_DSKMan2Pos_Value, out prevDSKMan1PosValueCntr))
                        {
                            double DSKMan1PosValue = dskMan1PosValueCtnr.Value;
                            double prevDSKMan1PosValue = prevDSKMan1PosValueCntr.Value;

                            if (DSKMan1PosValue == 0 && prevDSKMan1PosValue != 0)
                            {
                                CheckAfterAutoComplete(switModelInfo);
                            }
                            else if (DSKMan1PosValue != 0 && prevDSKMan1PosValue == 0)
                            {
                                switModelInfo.xtripes.ElementAt(((int)TransitionDelegates.dsk2)).OutOfSync = true;
                            }
                        }
                        if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.KYBD_DSKMan3Pos_Value, out dskMan1PosValueCtnr) &&
                            previousData.TryGetWrappedValue(eSimInpDataChanged.KYBD_DSKMan3Pos_Value, out prevDSKMan1PosValueCntr))
                        {
                            double DSKMan1PosValue = dskMan1PosValueCtnr.Value;
                            double prevDSKMan1PosValue = prevDSKMan1PosValueCntr.Value;

                            if (DSKMan1PosValue == 0 && prevDSKMan1PosValue != 0)
                            {
                                CheckAfterAutoComplete(switModelInfo);
                            }
                            else if (DSKMan1PosValue != 0 && prevDSKMan1PosValue == 0)
                            {
                                switModelInfo.xtripes.ElementAt(((int)TransitionDelegates.dsk3)).OutOfSync = true;
                            }
                        }
                        if (dataChanged.TryGetWrappedValue(eSimInpDataChanged.KYBD_DSKMan4Pos_Value, out dskMan1PosValueCtnr) &&
                            previousData.TryGetWrappedValue(eSimInpDataChanged.KYBD_DSKMan4Pos_Value, out prevDSKMan1PosValueCntr))
                        {
                            double DSKMan1PosValue = dskMan1PosValueCtnr.Value;
                            double prevDSKMan1PosValue = prevDSKMan1PosValueCntr.Value;

                            if (DSKMan1PosValue == 0 && prevDSKMan1PosValue != 0)
                            {
                                CheckAfterAutoComplete(switModelInfo);
                            }
                            else if (DSKMan1PosValue != 0 && prevDSKMan1PosValue == 0)
                            {
                                switModelInfo.xtripes.ElementAt(((int)TransitionDelegates.dsk4)).OutOfSync = true;
                            }
                        }

                        //One only Needs to check Manual TBar Values Since Simulation TBar Values are always Auto Positions (Would Always Be 100 % so Doesn't Require Checking)
                    }
                }
            }
        }

        /// <summary>
        /// Runs the full PerformChecks sequence for one stripe after a UI-side change.
        /// </summary>
        void CheckAfterAutoComplete((ISwitcherViewModel switModel, List<FlexTBarState> xtripes) switModelInfo)
        {
            PerformChecks(switModelInfo);
        }

        /// <summary>
        /// Copies the model's current T-bar positions into UiValue for each selected delegate,
        /// using the fixed positions 0 (background) to 4 (dsk4). The checks run after each
        /// assignment, so with several delegates selected they run several times.
        /// </summary>
        private void SetUITBarValueFromSwitModel((ISwitcherViewModel switModel, List<FlexTBarState> xtripes) switModelInfo)
        {
            if (switModelInfo.xtripes.Count > 0)
            {
                List<TransitionDelegates> selTransDels = Controls.ControlsHelper.ConvertToEnumList<TransitionDelegates>(switModelInfo.switModel.TheSwitcherPaneData.SelectedDelegates.Select(selDel => selDel.Split('_')[1]).ToList());
                if (selTransDels.Any(selTransDel => selTransDel.HasFlag(TransitionDelegates.background)))
                {
                    if (switModelInfo.switModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.HasValue)
                    {
                        switModelInfo.xtripes[0].UiValue = switModelInfo.switModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.Value;
                        CheckAfterAutoComplete(switModelInfo);
                    }//sometimes BKGDMIX is NULL because of Stop Macro
                    else
                    {
                        // Without a background position, the background UiValue keeps its previous
                        // value.
                        AbstractFlex.DebuggerBreak();
                    }

                }
                if (selTransDels.Any(selTransDel => selTransDel.HasFlag(TransitionDelegates.dsk1)))
                {
                    switModelInfo.xtripes[1].UiValue = switModelInfo.switModel.TheSwitcherPaneData.IncSimInpData.DSK1TBarPosition;
                    CheckAfterAutoComplete(switModelInfo);
                }
                if (selTransDels.Any(selTransDel => selTransDel.HasFlag(TransitionDelegates.dsk2)))
                {
                    switModelInfo.xtripes[2].UiValue = switModelInfo.switModel.TheSwitcherPaneData.IncSimInpData.DSK2TBarPosition;
                    CheckAfterAutoComplete(switModelInfo);
                }
                if (selTransDels.Any(selTransDel => selTransDel.HasFlag(TransitionDelegates.dsk3)))
                {
                    switModelInfo.xtripes[3].UiValue = switModelInfo.switModel.TheSwitcherPaneData.IncSimInpData.DSK3TBarPosition;
                    CheckAfterAutoComplete(switModelInfo);
                }
                if (selTransDels.Any(selTransDel => selTransDel.HasFlag(TransitionDelegates.dsk4)))
                {
                    switModelInfo.xtripes[4].UiValue = switModelInfo.switModel.TheSwitcherPaneData.IncSimInpData.DSK4TBarPosition;
                    CheckAfterAutoComplete(switModelInfo);
                }
            }
        }

        /// <summary>
        /// Marks out of sync every delegate whose enum name appears as a substring of any grabbed
        /// delegate string, for the stripe named by the sender's ShortcutPrefix.
        /// </summary>
        private void HandleTbarGrabbed(object sender, TbarGrabbedEventArgs args)
        {
            var switModel = sender as SwitcherViewModel;
            if (switModel is not null)
            {
                if (Enum.TryParse<Stripe>(switModel.ShortcutPrefix, out Stripe stripe))
                {
                    if (_dictSwitModelANDTbarState.TryGetValue(stripe, out var switModelInfo))
                    {
                        foreach (var transDel in Controls.ControlsHelper.EnumToList<TransitionDelegates>())
                        {
                            if (args.Delegates.Any(del => del.Contains(transDel.ToString())))
                            {
                                switModelInfo.xtripes.Find(tbarState => tbarState.TransDelegateID == transDel).OutOfSync = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Background returns null. Other delegates read the state
        /// "&lt;prefix&gt;_&lt;delegate&gt;": an int is used as is, a string is parsed, and any
        /// other value gives 1. An unparsable string leaves 0 from int.TryParse, which is not
        /// negative, so no inversion follows.
        /// </summary>
        private int? GetDirection(TransitionDelegates tranDel, (ISwitcherViewModel switModel, List<FlexTBarState> xtripes) switModelInfo)
        {
            if (tranDel != TransitionDelegates.background)
            {
                var dir = Shortcuts.Shortcuts.GetShortcuts().GetState(switModelInfo.switModel.ShortcutPrefix + "_" + tranDel.ToString());

                int ret = 1;
                if (dir is int)
                    ret = (int)dir;
                else if (dir is string)
                    int.TryParse((string)dir, out ret);
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Lets AnalogHasChanged process the next "tbar" change.
        /// </summary>
        internal void ResetIInitFlexTbarValue()
        {
            _initFlexTbar = null;
        }

        /// <summary>
        /// Static, so values from every handler land in the same list. ProcessFlexTbarValueAsync
        /// awaits it while holding tbarListGate.
        /// </summary>
        public static async Task AddTBarInfoToList((string scktName, string delSelName, double tbarValue) tbarInfo)
        {
            await throttler.WaitAsync();
            try
            {
                GetTBarInfoList.Add(tbarInfo);
            }
            finally
            {
                throttler.Release();
            }
        }

        private static void OnTCHDExit(object sender, EventArgs args)
        {
            m_IsExiting = true;
        }

        /// <summary>
        /// Only sets isDisposed; later calls return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
                return;

            isDisposed = true;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false; Dispose() suppresses it after running.
        /// </summary>
        ~TBarHandler()
        {
            Dispose(false);
        }

        #endregion
    }

}
