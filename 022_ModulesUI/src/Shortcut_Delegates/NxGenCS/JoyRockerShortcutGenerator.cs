/*
 * Turns joystick X/Y and rocker Z analog readings into shortcut events, using the joystick data
 * selected for the current source column or, in shuttle mode, for the active DDR delegate.
 * SetSource, SetSourceForReals and DDRDelegateChanged fill _list_of_selectedList and push per-axis
 * output limits into the analogs. GenerateShortcut then reads that list: plain events go back to
 * the caller, while delta-type events are parked in a static concurrent queue. One static
 * background thread waits on an AutoResetEvent and re-triggers every queued nonzero delta about
 * every 25 ms. The queue, event and thread are shared by all instances, and handlers hooked in the
 * constructor redo the selection when mode, shuttle or DDR state changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using static Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro.FlexDictionaryExtension;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public class JoyRockerShortcutGenerator
    {
        /// <summary>
        /// Pause after each pass of the delta thread, so a held delta is resent at most about 40
        /// times a second (1000 / 25).
        /// </summary>
        protected static readonly int MILLISECONDS_BETWEEN_UPDATES = 25;
        /// <summary>
        /// These strings are keys for GetAnalog, and GenerateShortcut also parses them
        /// case-insensitively into XYZRetAxis, so they have to match that enum's member names.
        /// </summary>
        public const string joystick_position_x = "joystick_position_x";
        public const string joystick_position_y = "joystick_position_y";
        public const string rocker_position_z = "rocker_position_z";
        /// <summary>
        /// Shortcut names ending in these suffixes are queued for repeated sending by the delta
        /// thread instead of being returned once; in Crap mode only _delta_value is checked.
        /// </summary>
        public const string _delta_value = "_delta_value";
        public const string _value_delta = "_value_delta";
        /// <summary>
        /// Shuttle speed step: speeds are cut toward zero to a multiple of 50, so 137 becomes 100
        /// and -137 becomes -100.
        /// </summary>
        static readonly int SHUTTLE_TICK = 50;

        IFlexCS _iflexcs;
        ColumnList _columnList;
        private Column _selectedColummn;

        public Column SelectedColummn
        {
            get
            {
                return _selectedColummn;
            }
        }
        /// <summary>
        /// Holds one entry per joystick data set of the selected source. Each entry maps a mode to
        /// per-axis tuples of sender name, shortcut name formats and optional limits, and the code
        /// reads the mode only from the first key.
        /// </summary>
        private List<NestedDictionary<JoystickMode.Mode, NestedDictionary<JoystickMode.XYZRetAxis, (string SenderName, List<string> lstShortcutNames, double? UpperLimit, double? LowerLimit)>>> _list_of_selectedList;
        /// <summary>
        /// Wakes the delta thread; it is set whenever the queue changes and is set again by the
        /// thread itself while any queued value is nonzero.
        /// </summary>
        static AutoResetEvent _DeltaResetEvent = new AutoResetEvent(false);
        static Thread? m_updateThread = null;
        static bool m_IsExiting = false;
        /// <summary>
        /// Keyed by the formatted shortcut name, so a newer reading for a shortcut replaces the
        /// older one rather than queuing behind it.
        /// </summary>
        static System.Collections.Concurrent.ConcurrentDictionary<string, Components.UI.Shortcuts.ShortcutEventArgs> _shortcutEventArgsDeltaQueue = new();
        /// <summary>
        /// Last quantized shuttle speed sent; an unchanged speed produces no event.
        /// </summary>
        private double m_LastShuttleSpeedSent;

        public Analog JoystickX { get; set; }
        public Analog JoystickY { get; set; }
        public Analog RockerZ { get; set; }

        public string SelectedSource { get; set; }

        /// <summary>
        /// Runs once per process on first use of the type, so only one delta thread exists; it is a
        /// background thread, and the exit handler ends its loop.
        /// </summary>
        static JoyRockerShortcutGenerator()
        {
            m_updateThread = new Thread(UpdateDeltasThreadProc)
            {
                Name = "UI.FlexCS.JoyRockThread",
                IsBackground = true,
            };
            m_updateThread.Start();
            SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
        }

        /// <summary>
        /// Crap-mode events sent while the joystick button is held, keyed by shortcut name, so they
        /// can be zeroed when the button is released.
        /// </summary>
        Dictionary<string, ShortcutEventArgs> _listOfJoyStickModShortcutNames = new Dictionary<string, ShortcutEventArgs>();
        public JoyRockerShortcutGenerator(IFlexCS iflexCS)
        {
            this._iflexcs = iflexCS;
            _iflexcs.TheJoystickMode.JoystickDelegateOrModeChanged += JoystickDelegateOrModeChanged;
            _iflexcs.SurfaceCntrlLoader.SurfControlsLoaded += SurfaceCntrlLoader_SurfControlsLoaded;
            _iflexcs.ShuttleChanged += IflexCS_ShuttleChanged;
            _iflexcs.DDrModeChanged += TheFlex_DDrModeChanged;
            _columnList = Switcher.TheColumnList;
        }


        /// <summary>
        /// Hacky code that grabs the Shuttle/Joystick modifier button and adds the a button pressed event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SurfaceCntrlLoader_SurfControlsLoaded(object? sender, EventArgs e)
        {
            var btnCs = _iflexcs.SurfaceCntrlLoader.GetBtnCS("joystick_modifier", StripeRow.StripeRowType.None);

            if (btnCs != null)
            {
                btnCs.ButtonPressedChanged += JoyStickModifier_ButtonPressedChanged;
            }
        }

        /// <summary>
        /// In Crap mode, a release zeroes every remembered modifier shortcut still in the delta
        /// queue. The thread triggers only nonzero values, so this stops their repetition, and the
        /// event wakes it to see the change. In Focus mode, a press requests focus.
        /// </summary>
        private void JoyStickModifier_ButtonPressedChanged(object? sender, EventArgs<ButtonCS> e)
        {
            if (_list_of_selectedList != null && _list_of_selectedList.Count > 0
                && _list_of_selectedList.First().Keys.First() == JoystickMode.Mode.Crap)
            {
                if (e.ItemChanged.IsBtnPressed == false)
                {
                    bool anyReset = false;
                    foreach (var eventArgsToReset in _listOfJoyStickModShortcutNames)
                    {
                        if (_shortcutEventArgsDeltaQueue.ContainsKey(eventArgsToReset.Key))
                        {
                            eventArgsToReset.Value.SetValue(0d);
                            _shortcutEventArgsDeltaQueue.AddOrUpdate(eventArgsToReset.Key, eventArgsToReset.Value);
                            anyReset = true;
                        }
                    }
                    if (anyReset)
                    {
                        _DeltaResetEvent.Set();
                    }
                    // Cleared on every release so the next press starts with a fresh set.
                    _listOfJoyStickModShortcutNames.Clear();
                }
            }
            else if (_list_of_selectedList != null && _list_of_selectedList.Count > 0
                      && _list_of_selectedList.First().Keys.First() == JoystickMode.Mode.Focus)
            {
                if (e.ItemChanged.IsBtnPressed)
                {
                    _iflexcs.ShrtCutGenerator.SetFocus();
                }
            }
        }


        /// <summary>
        /// Proceeds when no column is selected (also true after Main, which stores null), when the
        /// id differs, or when forced. Black and Blank keep the current selection, and a source
        /// that fails to load falls back to Main.
        /// </summary>
        internal void SetSource(string source, bool forceUpdate = false)
        {
            if (_selectedColummn == null || (_selectedColummn.Id.FastNotEquals(source) || forceUpdate))
            {
                if (source.FastEquals("Black") || source.FastEquals("Blank"))
                    return;

                if (!SetSourceForReals(source))
                {
                    SetSourceForReals("Main");
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from the data sets returned for the source. Returns false at the first
        /// null set, possibly after adding earlier sets, and returns true with an empty list when
        /// there are no sets.
        /// </summary>
        private bool SetSourceForReals(string source)
        {
            _list_of_selectedList?.Clear();
            foreach (var lstJoystickData in _iflexcs.TheJoystickMode.GetJoystickDataForId(source))
            {
                if (lstJoystickData != null)
                {
                    var list = lstJoystickData;
                    if (list != null)
                    {

                        // Main selects no column and is stored in SelectedSource as "Main"; any
                        // other source is looked up in the column list.
                        _selectedColummn = source.FastEquals("main", true) ? null : _columnList.GetColumnById(source);
                        SelectedSource = source.FastEquals("main", true) ? "Main" : source;
                        if (_list_of_selectedList == null)
                        {
                            _list_of_selectedList = new List<NestedDictionary<JoystickMode.Mode, NestedDictionary<JoystickMode.XYZRetAxis, (string SenderName, List<string> lstShortcutNames, double? UpperLimit, double? LowerLimit)>>>();
                        }
                        _list_of_selectedList.Add(list);

                        SetUpperLowerLimits();

                        // Instances that are not FlexDual skip the button and stripe updates but
                        // still gather the remaining data sets.
                        if (_iflexcs is not FlexDual flex)
                            continue;
                        flex.UpdateJoystickDelMode();
                        if (SelectedColummn != null)//camera or main
                        {
                            flex.StripeRowBot.TheStateUIChanges.SetCameraFocusAndIris(SelectedColummn);
                        }
                        flex.BtnColourScheme.UpdateJoystickMode();
                        flex.BtnColourScheme.UpdateButtonStatesFromLayer(ShortcutGenerator.LayerSelection.None, -1);
                        continue;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calls SetSourceForReals directly, so the selection is rebuilt even when the source is
        /// unchanged; it uses Main when select-cam is set to Main or no column is selected.
        /// </summary>
        void JoystickDelegateOrModeChanged(object sender, EventArgs e)
        {
                SetSourceForReals(_iflexcs.IsSelectCamSetToMain ? "Main" : _selectedColummn?.Id ?? "Main");
        }

        /// <summary>
        /// Only the first data set and its first mode set the limits, and every axis entry there
        /// needs both limits, because .Value on a null double? throws.
        /// </summary>
        private void SetUpperLowerLimits()
        {
            if (_list_of_selectedList != null && _list_of_selectedList.Count > 0 && _list_of_selectedList.First().Values.Count > 0)
            {
                foreach (var key in _list_of_selectedList.First().Values.First())
                {
                    if (key.Key == JoystickMode.XYZRetAxis.joystick_position_x)
                    {
                        GetAnalog(joystick_position_x).OutputUpperLimit = key.Value.UpperLimit!.Value;
                        GetAnalog(joystick_position_x).OutputLowerLimit = key.Value.LowerLimit!.Value;
                    }
                    else if (key.Key == JoystickMode.XYZRetAxis.joystick_position_y)
                    {
                        GetAnalog(joystick_position_y).OutputUpperLimit = key.Value.UpperLimit!.Value;
                        GetAnalog(joystick_position_y).OutputLowerLimit = key.Value.LowerLimit!.Value;
                    }
                    else if (key.Key == JoystickMode.XYZRetAxis.rocker_position_z)
                    {
                        GetAnalog(rocker_position_z).OutputUpperLimit = key.Value.UpperLimit!.Value;
                        GetAnalog(rocker_position_z).OutputLowerLimit = key.Value.LowerLimit!.Value;
                    }
                }
            }
        }
        /// <summary>
        /// Lazy iterator: nothing runs until enumerated. It yields null for each queued delta and
        /// always ends with an empty ShortcutEventArgs, so callers have to skip both. With IsReset
        /// the axis looked up is "reset", but the hardware still comes from analogName, so
        /// analogName must still be one of the three axes.
        /// </summary>
        internal IEnumerable<ShortcutEventArgs> GenerateShortcut(string analogName, string prefix, bool IsReset = false)
        {
            if (_list_of_selectedList != null && _list_of_selectedList.Count > 0)
            {
                if (Enum.TryParse(IsReset ? "reset" : analogName, true, out JoystickMode.XYZRetAxis analog))
                {
                    foreach (var list in _list_of_selectedList)
                    {
                        if (list.Values.First().TryGetValue(analog, out var lstKeyValue))
                        {
                            var analogHwr = GetAnalog(analogName);

                            if (analogHwr != null)
                            {
                                if (IsReset)
                                {
                                    foreach(var reset in lstKeyValue.lstShortcutNames)
                                    {
                                        ShortcutEventArgs eventArgs = new ShortcutEventArgs();
                                        // Shortcut names are format strings taking the lowercased
                                        // prefix, e.g. "{0}_pan" with prefix "CAM1" gives
                                        // "cam1_pan".
                                        eventArgs.ShortcutName = string.Format(reset, prefix.ToLower());
                                        yield return eventArgs;
                                    }
                     
                                }
                                else if (_iflexcs.IsShuttle)
                                {
                                    ShortcutEventArgs eventArgs = new ShortcutEventArgs();
                                    eventArgs.ShortcutName = string.Format(lstKeyValue.lstShortcutNames.First(), prefix.ToLower());

                                    double shortCutDoubleValue = analogHwr.GetShortCutDoubleValue();
                                    // The remainder keeps the sign of the value, so the cut always
                                    // goes toward zero: 187 % 50 = 37, and 187 - 37 = 150.
                                    shortCutDoubleValue = shortCutDoubleValue - (shortCutDoubleValue % SHUTTLE_TICK);
                                    // m_LastShuttleSpeedSent belongs to the instance, so each data
                                    // set in the list is compared against the same last speed.
                                    if (shortCutDoubleValue != m_LastShuttleSpeedSent)
                                    {
                                        eventArgs.Value = Convert.ToInt32(Math.Round(shortCutDoubleValue));
                                        eventArgs.CreatedByDelegate = false;
                                        m_LastShuttleSpeedSent = shortCutDoubleValue;
                                        yield return eventArgs;
                                    }
                                }
                                else if (list.Keys.First() != JoystickMode.Mode.Crap)
                                {
                                    ShortcutEventArgs eventArgs = new ShortcutEventArgs();
                                    eventArgs.ShortcutName = string.Format(lstKeyValue.lstShortcutNames.First(), prefix.ToLower());
                                    var value = analogHwr.GetShortCutDoubleValue();
                                    // One name sends the raw value; two names pass the second name
                                    // along with the value. Any other count leaves the value
                                    // unset.
                                    if (lstKeyValue.lstShortcutNames.Count() == 1)
                                    {
                                        eventArgs.SetValue(value);
                                    }
                                    else if (lstKeyValue.lstShortcutNames.Count() == 2)
                                    {
                                        eventArgs.SetValue(lstKeyValue.lstShortcutNames.Last(), value);
                                    }
                                    if (!string.IsNullOrEmpty(lstKeyValue.SenderName))
                                    {
                                        eventArgs.SenderName = lstKeyValue.SenderName;
                                    }
                                    // Delta events replace any earlier queue entry under the same
                                    // name, and the thread is woken. The caller gets a null
                                    // placeholder here instead of the event.
                                    if (eventArgs.ShortcutName.EndsWith(_delta_value) || eventArgs.ShortcutName.EndsWith(_value_delta))
                                    {
                                        _shortcutEventArgsDeltaQueue.AddOrUpdate(eventArgs.ShortcutName, eventArgs);
                                        _DeltaResetEvent.Set();
                                        yield return null;
                                    }
                                    else
                                    {
                                        yield return eventArgs;
                                    }
                                }
                                else if (list.Keys.First() == JoystickMode.Mode.Crap)
                                {
                                    ShortcutEventArgs eventArgs = new ShortcutEventArgs();
                                    var value = analogHwr.GetShortCutDoubleValue();
                                    // While a FlexDual joystick button is held, the last name is
                                    // used with the value negated (0.4 becomes -0.4) and is
                                    // remembered for zeroing on release. With a single name, Last
                                    // is the same as First.
                                    if (_iflexcs is FlexDual flex && flex.IsJoyStickBtnPressed && !string.IsNullOrEmpty(lstKeyValue.lstShortcutNames.Last()))
                                    {
                                        eventArgs.ShortcutName = string.Format(lstKeyValue.lstShortcutNames.Last(), prefix.ToLower());
                                        _listOfJoyStickModShortcutNames.AddOrUpdate(eventArgs.ShortcutName, eventArgs);
                                        eventArgs.SetValue(value * -1);
                                    }
                                    else
                                    {
                                        eventArgs.ShortcutName = string.Format(lstKeyValue.lstShortcutNames.First(), prefix.ToLower());
                                        eventArgs.SetValue(value);
                                    }
                                    if (!string.IsNullOrEmpty(lstKeyValue.SenderName))
                                    {
                                        eventArgs.SenderName = lstKeyValue.SenderName;
                                    }
                                    if (eventArgs.ShortcutName.EndsWith(_delta_value))
                                    {
                                        _shortcutEventArgsDeltaQueue.AddOrUpdate(eventArgs.ShortcutName, eventArgs);
                                        _DeltaResetEvent.Set();
                                        yield return null;
                                    }
                                    else
                                    {
                                        yield return eventArgs;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Yielded at the end of every enumeration, even when no data is selected or the axis
            // name does not parse.
            yield return new ShortcutEventArgs();

        }

        /// <summary>
        /// Any other name returns null, and GenerateShortcut then emits nothing for that data set.
        /// </summary>
        private IAnalogHardware GetAnalog(string analogName)
        {
            if (analogName.FastEquals(joystick_position_x))
            {
                return JoystickX;
            }
            else if (analogName.FastEquals(joystick_position_y))
            {
                return JoystickY;
            }
            else if (analogName.FastEquals(rocker_position_z))
            {
                return RockerZ;
            }
            return null;
        }

        /// <summary>
        /// Turning the shuttle on selects joystick data from the DDR delegate. Turning it off
        /// restores the source from the first switcher view model's SourceBColumn, going through
        /// SetSource's unchanged-source check.
        /// </summary>
        private void IflexCS_ShuttleChanged(object? sender, EventArgs e)
        {
            if (_iflexcs.IsShuttle)
            {
                DDRDelegateChanged();
            }
            else
            {
                if (Switcher.ListOfTheSwitcherViewModels.Count > 0)
                {
                    var item = Switcher.ListOfTheSwitcherViewModels.FirstOrDefault();
                    var vmColumn = item!.TheSwitcherPaneData.OutSimInpData.SourceBColumn();
                    SetSource(vmColumn.Id, false);
                }
            }
        }
        /// <summary>
        /// Tries the delegate flags in order, upper-cased, and keeps only the first one that has
        /// joystick data, so the list ends up holding at most one set. If none has data, the list
        /// is left cleared and the selected column is unchanged.
        /// </summary>
        private void DDRDelegateChanged()
        {
            if (_iflexcs.IsShuttle)
            {
                _list_of_selectedList?.Clear();
                foreach (var ddrDelegate in _iflexcs.TheDDrDelegate.DeconstructFlagsV())
                {
                    var ddrDelegateValue = ddrDelegate.ToString().ToUpper();
                    // A delegate with no joystick data yields null and is skipped.
                    var list = _iflexcs.TheJoystickMode.GetJoystickDataForId(ddrDelegateValue).FirstOrDefault();
                    if (list != null && list != null)
                    {
                        _selectedColummn = _columnList.GetColumnById(ddrDelegateValue);
                        SelectedSource = ddrDelegateValue;
                        if (_list_of_selectedList == null)
                        {
                            _list_of_selectedList = new List<NestedDictionary<JoystickMode.Mode, NestedDictionary<JoystickMode.XYZRetAxis, (string SenderName, List<string> lstShortcutNames, double? UpperLimit, double? LowerLimit)>>>();
                        }
                        _list_of_selectedList.Add(list);

                        SetUpperLowerLimits();

                        if (_iflexcs is not FlexDual flex)
                            break;
                        flex.UpdateJoystickDelMode();
                        if (SelectedColummn != null)//camera or main
                        {
                            flex.StripeRowBot.TheStateUIChanges.SetCameraFocusAndIris(SelectedColummn);
                        }
                        flex.BtnColourScheme.UpdateJoystickMode();
                        break;
                    }
                }
            }
        }

        private void TheFlex_DDrModeChanged(object sender, EventArgs e)
        {
            DDRDelegateChanged();
        }

        /// <summary>
        /// Loops until the exit flag is seen; each pass runs one UpdateDeltas call through
        /// ExceptionLogger.
        /// </summary>
        private static void UpdateDeltasThreadProc()
        {
            while (m_IsExiting == false)
            {
                ExceptionLogger.PerformActionAndLogExceptions(UpdateDeltas);
            }
        }

        /// <summary>
        /// Blocks until signalled, then triggers every queued entry whose value is nonzero. If any
        /// were sent it re-arms the event, so the next pass runs right after the sleep, and a held
        /// delta repeats about every 25 ms until a zero replaces it. Entries are never removed, and
        /// zero ones simply go unsent.
        /// </summary>
        private static void UpdateDeltas()
        {
            _DeltaResetEvent.WaitOne();
            bool SetSet = false;
            _shortcutEventArgsDeltaQueue.ForEach(kv =>
            {
                if (((double)kv.Value.Value) != 0.0)
                {
                    SetSet = true;
                    Shortcuts.GetShortcuts().TriggerShortcut(kv.Key, kv.Value);
                }
            });

            if (SetSet)
            {
                _DeltaResetEvent.Set();
            }
            Thread.Sleep(MILLISECONDS_BETWEEN_UPDATES);
        }

        /// <summary>
        /// Raised by the session handler's SaveForExit; setting the flag makes the thread loop end
        /// after its current pass.
        /// </summary>
        private static void OnTCHDExit(object? sender, EventArgs args)
        {
            _DeltaResetEvent.Dispose();
            m_IsExiting = true;
        }
    }
}
