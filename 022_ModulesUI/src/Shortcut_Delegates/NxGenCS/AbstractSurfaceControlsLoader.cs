/*
 * Builds a surface's control model from an XML config file and relays control changes to
 * listeners. InitConfig deserializes the config and turns its switch entries into button, rotary
 * and analog objects owned by the IFlexCS surface. It then sizes the surface's RGBState array and
 * raises SurfControlsLoaded, with a lock keeping concurrent calls to one build. Lookup methods
 * then search those lists by name, index, group, group scope, type or stripe row, returning null
 * or an empty list when nothing matches. The On... relays mostly call the control's own handler
 * before raising the matching Any... event, and subclasses decide which buttons a surface lock
 * covers.
 */
using Components.UI.Controls;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using FrameWork.Win32Utilities;

using static Modules.UI.Shortcut_Delegates.NxGenCS.NxGenCS;
namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public abstract class AbstractSurfaceControlsLoader : ISurfaceControlsLoader
    {
        /// <summary>
        /// Holds the last deserialized config; InitConfig assigns it before building the lists, so
        /// it can be set even when a later step of that load throws.
        /// </summary>
        private surface_config _surfaceConfig;
        private List<Rotary> _listOfRotaries;
        private List<ButtonCS> _listOfButtons;
        private List<Analog> _listOfAnalogs;
        /// <summary>
        /// Set true only at the end of a complete InitConfig build, just before SurfControlsLoaded
        /// is raised; while false, every InitConfig call rebuilds all lists.
        /// </summary>
        private bool _areControlsLoaded;
        /// <summary>
        /// Serializes InitConfig so two threads cannot build the lists at once; the lookup methods
        /// read the lists without taking it.
        /// </summary>
        private object ObjListCreastionLOCK = new object();

        /// <summary>
        /// Implementations return the buttons a lock of the given kind covers and put the buttons
        /// left active in NonLOCKableBtns.
        /// </summary>
        public abstract List<ButtonCS> GetLOCKableButtons(ISurfaceControlsLoader.LockSurface lockSrf,
                            out List<ButtonCS> NonLOCKableBtns);

        #region Events

        /// <summary>
        /// Raised by InitConfig after all lists are built and AreControlsLoaded is already true.
        /// </summary>
        public event EventHandler? SurfControlsLoaded;
        public event EventHandler<EventArgs<ButtonCS>>? AnyButtonPressedChanged;
        public event EventHandler<EventArgs<ButtonCS>>? AnyButtonPressedDurationChanged;
        public event EventHandler<EventArgs<Rotary>>? AnyRotaryHasChanged;
        public event EventHandler<EventArgs<Analog>>? AnyAnalogHasChanged;

        #endregion Events

        #region SurfaceConfig

        public surface_config SurfaceConfig
        {
            get { return _surfaceConfig; }
        }

        #endregion SurfaceConfig

        #region ListOfRotaries

        /// <summary>
        /// Settable so subclasses can start with empty lists; InitConfig replaces the list object
        /// on each build, so a reference held from before a reload no longer tracks this loader.
        /// </summary>
        public List<Rotary> ListOfRotaries
        {
            get { return _listOfRotaries; }
            set { _listOfRotaries = value; }
        }
        #endregion ListOfRotaries

        #region ListOfButtons

        public List<ButtonCS> ListOfButtons
        {
            get { return _listOfButtons; }
            set { _listOfButtons = value; }
        }

        #endregion ListOfButtons

        #region ListOfAnalogs

        public List<Analog> ListOfAnalogs
        {
            get { return _listOfAnalogs; }
            set { _listOfAnalogs = value; }
        }

        #endregion ListOfAnalogs

        public bool AreControlsLoaded
        {
            get { return _areControlsLoaded; }
        }

        /// <summary>
        /// Builds a serializer for T and reads the whole file; the using block closes the reader
        /// even when Deserialize throws, and any IO or XML error propagates to InitConfig's catch.
        /// </summary>
        private T DeserializeToObject<T>(string filepath) where T : class

        {
            XmlSerializer ser = XmlSerializer.FromTypes(new Type[] { typeof(T) })[0];

            using (StreamReader sr = new StreamReader(filepath))

            {
                return (T)ser.Deserialize(sr);
            }
        }

        /// <summary>
        /// Loads while the button list is null or empty, or no load has finished. A later call
        /// after a good load does nothing, and a failed load can be retried.
        /// </summary>
        public void InitConfig(IFlexCS iflexcs)
        {
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:SurfaceControlsLoader InitConfig", "FlexCS");

            lock (ObjListCreastionLOCK)
            {
                // Even with AreControlsLoaded true, an empty button list forces a rebuild, so a
                // config with no buttons, toggles or modifiers reloads the file on every call.
                if (_listOfButtons == null || _listOfButtons.Count() == 0 || !_areControlsLoaded)
                {
                    try
                    {
                        // An exception here or in any step below jumps to the catch at the end,
                        // leaving AreControlsLoaded unchanged and raising no event.
                        _surfaceConfig = DeserializeToObject<surface_config>(iflexcs.Config);

                        // If Deserialize yields null, nothing is built and no event fires.
                        if (_surfaceConfig != null)
                        {
                            _surfaceConfig.Init();

                            // Buttons are added in config order per kind: plain buttons first,
                            // then toggles, with modifiers appended after the analogs, so
                            // positions in this list follow that grouping.
                            _listOfButtons = new List<ButtonCS>();

                            // Buttons/Toggles

                            foreach (var configEntry in _surfaceConfig.@switch
                                .Where(configEntry => configEntry.GetHWType == HWType.Button))
                            {
                                // Plain buttons get an empty group scope; only toggles carry the
                                // config's group_scope.
                                _listOfButtons.Add(new ButtonCS((iflexcs, configEntry.striperow, configEntry.index, configEntry.name,
                                                                configEntry.group, string.Empty, HWType.Button,
                                                                (configEntry.double_punch, configEntry.ignore_btn_colour, configEntry.long_press_enabled, configEntry.pulse)))
                                { Owner = iflexcs });
                            }

                            foreach (var configEntry in _surfaceConfig.@switch
                                .Where(configEntry => configEntry.GetHWType == HWType.ToggleButton))
                            {
                                _listOfButtons.Add(new ButtonCS((iflexcs, configEntry.striperow, configEntry.index, configEntry.name,
                                                                configEntry.group, configEntry.group_scope, HWType.ToggleButton,
                                                                (configEntry.double_punch, configEntry.ignore_btn_colour, configEntry.long_press_enabled, configEntry.pulse)))
                                { Owner = iflexcs });
                            }

                            _listOfRotaries = new List<Rotary>();

                            // Collected once, in config order, before any rotary is created; these
                            // are the mute toggles handed out in turn to volume rotaries.
                            var vtgbtns = _listOfButtons.Where(tglbtn => tglbtn.HWMode == HWType.ToggleButton &&
                                                                        tglbtn.Group.FastEquals("volumemute")).ToList();

                            // Rotaries

                            int volIndex = 0;
                            foreach (var x in _surfaceConfig.@switch.Where(configEntry => configEntry.GetHWType == HWType.Rotary)
                            .Select((x, i) => new { Rot = x, Index = i }))
                            {
                                // The pairing index counts volume rotaries only, so each volume
                                // knob pairs with the mute toggle at the same position. ElementAt
                                // throws and the load fails when volume knobs outnumber toggles.
                                _listOfRotaries.Add(new Rotary((x.Rot.striperow, x.Rot.index, x.Rot.name, x.Rot.group, x.Rot.delta,
                                                                (double)x.Rot.min, (double)x.Rot.max))
                                { Owner = iflexcs });

                                // The rotary's group must be "volume", while its paired toggles
                                // come from the "volumemute" group.
                                if (_listOfRotaries.Last().Group.FastEquals("volume"))
                                {
                                    _listOfRotaries.Last().RotTglBtn = vtgbtns.ElementAt(volIndex++);
                                }
                            }

                            // Analogs

                            _listOfAnalogs = new List<Analog>();

                            foreach (var configEntry in _surfaceConfig.@switch
                                .Where(configEntry => configEntry.GetHWType == HWType.Analog))
                            {
                                // A deadzone missing from the config becomes 0.
                                _listOfAnalogs.Add(new Analog((configEntry.striperow, configEntry.index, configEntry.name,
                                                                configEntry.group, configEntry.min,
                                                                configEntry.max, configEntry.deadzoneSpecified ? configEntry.deadzone : 0))
                                { Owner = iflexcs });
                            }

                            // Modifiers are stored as ButtonCS entries, so they are counted in
                            // RGBState and found by the button lookups as well as by GetModifier.
                            foreach (var configEntry in _surfaceConfig.@switch
                               .Where(configEntry => configEntry.GetHWType == HWType.Modifier))
                            {
                                _listOfButtons.Add(new ButtonCS((iflexcs, configEntry.striperow, configEntry.index, configEntry.name,
                                                                configEntry.group, string.Empty, HWType.Modifier,
                                                                (configEntry.double_punch, configEntry.ignore_btn_colour, configEntry.long_press_enabled, configEntry.pulse)))
                                { Owner = iflexcs });
                            }

                            // Sized after modifiers are added, so every entry of the final button
                            // list is counted; e.g. 20 buttons in all give 33 slots. ResetRGBState
                            // fills the same span.
                            iflexcs.RGBState = new string[_listOfButtons.Count + 13];
                            // Set before the event is raised so handlers already see the loaded
                            // state.
                            _areControlsLoaded = true;

                            OnSurfControlsLoaded();
                        }
                    }
                    catch (Exception exc)
                    {
                        // Errors are only logged; the caller gets no exception and has to check
                        // AreControlsLoaded to learn whether the load worked.
                        Trace.WriteLine(exc.Message);
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{exc.Message}", "FlexCS");
                    }
                }
            }
        }

        /// <summary>
        /// Blanks the first button-count-plus-13 entries, matching the size InitConfig gave the
        /// array; Array.Fill throws if that span is longer than RGBState, so the button list must
        /// not have grown since the load.
        /// </summary>
        public void ResetRGBState(IFlexCS iflexcs)
        {
            Array.Fill(iflexcs.RGBState, "", 0, _listOfButtons.Count + 13);
        }

        #region Raise Events

        /// <summary>
        /// Invokes subscribers synchronously with this loader as sender.
        /// </summary>
        public void OnSurfControlsLoaded()
        {
            if (SurfControlsLoaded != null)
            {
                SurfControlsLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Without AnyButtonPressedChanged subscribers nothing runs, including the button's own
        /// handler and the PreviousPressed update. Long-press buttons forward every call; others
        /// forward only when IsBtnPressed differs from the last recorded state, or when
        /// PreviousPressed is still null on the first call, so a repeated state report is dropped.
        /// </summary>
        public void OnAnyButtonPressed(ButtonCS btn, EventArgs<ButtonCS> bpea)
        {
            if (AnyButtonPressedChanged != null)
            {
                if (btn.IsLongPressEnabled)
                {
                    btn.OnButtonPressed(btn.Owner, new EventArgs<ButtonCS>(btn));
                    // The sender is the button itself, whereas the other Any... events pass null.
                    AnyButtonPressedChanged(btn, bpea);
                }
                else
                {
                    if (btn.PreviousPressed == null || btn.PreviousPressed != btn.IsBtnPressed)
                    {
                        bpea.ItemChanged.OnButtonPressed(btn.Owner, new EventArgs<ButtonCS>(btn));
                        AnyButtonPressedChanged(btn, bpea);
                    }
                    // Recorded after the check, so e.g. reports true, true, false forward the
                    // first and third only.
                    btn.PreviousPressed = btn.IsBtnPressed;
                }
            }
        }

        /// <summary>
        /// Forwards every report with no change filtering, first to the button in bpea, then to
        /// subscribers with a null sender.
        /// </summary>
        public void OnAnyButtonPressedDurationChanged(ButtonCS btn, EventArgs<ButtonCS> bpea)
        {
            if (AnyButtonPressedDurationChanged != null)
            {
                bpea.ItemChanged.OnButtonPressedDurationChanged(btn.Owner, new EventArgs<ButtonCS>(btn));
                AnyButtonPressedDurationChanged(null, bpea);
            }
        }

        public void OnAnyAnalogChanged(Analog ana, EventArgs<Analog> acea)
        {
            if (AnyAnalogHasChanged != null)
            {
                acea.ItemChanged.OnAnalogChanged(ana.Owner, new EventArgs<Analog>(ana));
                AnyAnalogHasChanged(null, acea);
            }
        }

        public void OnAnyRotaryChanged(Rotary rot, EventArgs<Rotary> rcea)
        {
            if (AnyRotaryHasChanged != null)
            {
                // rot changed is responsibility of caller, due to cw ccw has diff events.
                AnyRotaryHasChanged(null, rcea);
            }
        }

        #endregion Raise Events

        /// <summary>
        /// With a stripe row given, only a button whose name matches and whose row equals it is
        /// returned; with None, the first name match in list order wins regardless of row. Returns
        /// null when nothing matches or the list is null or empty.
        /// </summary>
        public ButtonCS GetBtnCS(string name, StripeRow.StripeRowType striperow = StripeRow.StripeRowType.None)
        {
            ButtonCS? ButtonItem = null;
            if (_listOfButtons == null || _listOfButtons.Count == 0)
            {
                AbstractFlex.DebuggerBreak();
            }
            else
            {
                if (striperow != StripeRow.StripeRowType.None)
                {
                    ButtonItem = _listOfButtons.Find(btncs => btncs.Name.FastEquals(name, true) &&
                                                            btncs.StripeRow != StripeRow.StripeRowType.None &&
                                                            striperow == btncs.StripeRow);
                }
                else
                {
                    ButtonItem = _listOfButtons.Find(btncs => btncs.Name.FastEquals(name, true));
                }
            }

            return ButtonItem;
        }

        public Analog GetAnalog(int index)
        {
            // Returns the first analog with that index in config order, or null.
            return _listOfAnalogs.Find(btncs => btncs.Index == index);
        }

        /// <summary>
        /// Same matching rules as the name overload of GetBtnCS, except that FastEquals is called
        /// without its second argument.
        /// </summary>
        public Analog GetAnalog(string name, StripeRow.StripeRowType striperow = StripeRow.StripeRowType.None)
        {
            Analog AnalogItem = null;
            if (_listOfAnalogs == null || _listOfAnalogs.Count == 0)
            {
                AbstractFlex.DebuggerBreak();
            }
            else
            {
                if (striperow != StripeRow.StripeRowType.None)
                {
                    AnalogItem = _listOfAnalogs.Find(btncs => btncs.Name.FastEquals(name) &&
                                                                                        btncs.StripeRow != StripeRow.StripeRowType.None &&
                                                                                        striperow == btncs.StripeRow);
                }
                else
                {
                    AnalogItem = _listOfAnalogs.Find(btncs => btncs.Name.FastEquals(name));
                }
            }

            return AnalogItem;
        }

        public ButtonCS GetModifier(int index)
        {
            // The type filter keeps a plain button or toggle with the same index from being
            // returned.
            return ListOfButtons.Find(btncs => btncs.Index == index && btncs.HWMode == HWType.Modifier);
        }

        /// <summary>
        /// Unlike the name overload, an empty list just yields null; with duplicate indexes the
        /// first in list order wins, so buttons and toggles come before modifiers.
        /// </summary>
        public ButtonCS GetBtnCS(int index)
        {
            ButtonCS? ButtonItem = null;
            if (ListOfButtons != null && ListOfButtons.Count != 0)
            {
                ButtonItem = ListOfButtons.Find(btncs => btncs.Index == index);
            }

            return ButtonItem;
        }

        /// <summary>
        /// Returns the first rotary whose name matches, or null when the list is null or has no
        /// match.
        /// </summary>
        public Rotary GetRotaryByName(string rotenName)
        {
            if (ListOfRotaries != null && ListOfRotaries.Any(rot => rot.Name.FastEquals(rotenName)))
            {
                return ListOfRotaries.Find(rot => rot.Name.FastEquals(rotenName));
            }

            return null;
        }

        /// <summary>
        /// Returns an empty list for a null or empty button list, an empty or null by, or a GetBy
        /// value not handled below. Index and Name give a one-element list that holds null when no
        /// button matches; Group, GroupScope and Type give every match. Name, Group and GroupScope
        /// compare with ==, not FastEquals as GetBtnCS does.
        /// </summary>
        public List<ButtonCS> GetButtonsBy(GetBy getBy, string by, StripeRow.StripeRowType striperow = StripeRow.StripeRowType.None)
        {
            try
            {
                if (ListOfButtons != null && ListOfButtons.Count != 0 && !string.IsNullOrEmpty(by))
                {
                    if (getBy == GetBy.Index)
                    {
                        // by must be an integer string here; int.Parse runs inside the predicate,
                        // and a FormatException is not caught below.
                        return new List<ButtonCS>() { ListOfButtons.Find(findName => findName.Index == int.Parse(by)) };
                    }
                    else if (getBy == GetBy.Name)
                    {
                        if (striperow != StripeRow.StripeRowType.None)
                        {
                            return new List<ButtonCS>() { ListOfButtons.Find(findName => findName.Name == by &&
                                                                                                            findName.StripeRow == striperow) };
                        }
                        else
                        {
                            return new List<ButtonCS>() { ListOfButtons.Find(findName => findName.Name == by) };
                        }
                    }
                    else if (getBy == GetBy.Group)
                    {
                        if (striperow != StripeRow.StripeRowType.None)
                        {
                            return ListOfButtons.Where(findgroups => findgroups.Group == by &&
                                                                                    findgroups.StripeRow == striperow).ToList();
                        }
                        else
                        {
                            return ListOfButtons.Where(findgroups => findgroups.Group == by).ToList();
                        }
                    }
                    else if (getBy == GetBy.GroupScope)
                    {
                        if (striperow != StripeRow.StripeRowType.None)
                        {
                            return ListOfButtons.Where(findgroups => findgroups.GroupScope == by &&
                                                                                    findgroups.StripeRow == striperow).ToList();
                        }
                        else
                        {
                            return ListOfButtons.Where(findgroups => findgroups.GroupScope == by).ToList();
                        }
                    }
                    else if (getBy == GetBy.Type)
                    {
                        // by must name an HWType member, e.g. "Modifier"; Enum.Parse otherwise
                        // throws ArgumentException, which the catch below does not handle.
                        return ListOfButtons.Where(findgroups => findgroups.HWMode == (HWType)Enum.Parse(typeof(HWType), by)).ToList();
                    }
                }
            }
            catch (InvalidOperationException invalidOperationException)
            {
                Trace.WriteLine(invalidOperationException.Message);
            }

            return new List<ButtonCS>();
        }

        /// <summary>
        /// Returns the button at position index among the matches in list order; e.g. index 2 picks
        /// the third button with that group scope. index must be below the match count, or
        /// ElementAt throws.
        /// </summary>
        public ButtonCS GetButtonByGroupScopeByIndex(string groupScope, int index,
                            StripeRow.StripeRowType striperow = StripeRow.StripeRowType.None)
        {
            ButtonCS? ButtonItem = null;
            if (striperow != StripeRow.StripeRowType.None)
            {
                ButtonItem = ListOfButtons.Where(findgroups => findgroups.GroupScope == groupScope &&
                                                                                    findgroups.StripeRow != StripeRow.StripeRowType.None &&
                                                                                    findgroups.StripeRow == striperow).ToList().ElementAt(index);
            }
            else
            {
                ButtonItem = ListOfButtons.Where(findgroups => findgroups.GroupScope == groupScope).ToList().ElementAt(index);
            }

            return ButtonItem;
        }

        /// <summary>
        /// Buttons are searched before analogs, so a button wins when both share an index; None is
        /// returned when neither matches.
        /// </summary>
        public StripeRow.StripeRowType GetStripeRowByIndex(int index)
        {
            var btn = ListOfButtons.Find(btn => btn.Index == index);
            if (btn != null)
            {
                return btn.StripeRow;
            }

            var ana = ListOfAnalogs.Find(ana => ana.Index == index);
            if (ana != null)
            {
                return ana.StripeRow;
            }

            return StripeRow.StripeRowType.None;
        }
    }
}
