/*
 * Reacts to change notifications from the simulated input data objects and updates the switcher
 * pane to match. Changes on the outgoing data refresh bus button groups and the tally flags of
 * downstream keys 1 to 4. Changes on the incoming data go, in a fixed order, to source, T-bar
 * position and T-bar speed handlers. The speed handler detects when a speed moves between zero and
 * non-zero, and uses that to start, continue or complete AUTO transitions for the background and
 * each downstream key. The file also releases the deferred progress-bar updaters on disposal, and
 * sets downstream key Z-indexes inside one batched outgoing message before a composite transition.
 */
using Components.UI.Controls.Utilities;
using Components.UI.Macros;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Models;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.XPath;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls.Interfaces;
using System.Windows.Threading;
using Components.UI.Controls;


namespace Components.UI.Switcher
{
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel, IPreviewModeSupport, IShortcutProvider, ISwitcherPane, IDisposable
    {
        /// <summary>
        /// Handles a switcher swap, but reads the event only once
        /// Switcher.bLoadedAllSwitcherPresetSpecial is set; the handler changes no state.
        /// </summary>
        private void Switcher_SwitcherSwappedEvent(object sender, SwitcherSwappedArgs e)
        {
            if (Switcher.bLoadedAllSwitcherPresetSpecial)
            {
                var virtIndex = e.VirtualIndex;
                var Idx = VirtualInputIndex;
            }
        }

        private void OutSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
        {
            // The sender is used as the outgoing SimulatedInputData, and the downstream key
            // tallies below are written through its SwitModel.
            SimulatedInputData outSimData = sender as SimulatedInputData;
            var NewValues = e.DataChanged;
            var PrevValues = e.PreviousData;

            // Only the presence of a source key in the changed set matters, not its string value.
            // Sources A, B, C and D map to bus indexes 0, 1, 2 and 3. The checks are separate ifs,
            // so one event can refresh several buses.
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceASource, out ValueWrapper<string> dataSource))
            {
                int iBusIdx = 0;

                UpdateSwitBtnStateAndColorGrp(iBusIdx);
            }
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceBSource, out dataSource))
            {
                int iBusIdx = 1;

                UpdateSwitBtnStateAndColorGrp(iBusIdx);
            }
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceCSource, out dataSource))
            {
                int iBusIdx = 2;

                UpdateSwitBtnStateAndColorGrp(iBusIdx);
            }
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.SourceDSource, out dataSource))
            {
                int iBusIdx = 3;

                UpdateSwitBtnStateAndColorGrp(iBusIdx);
            }

            // These out variables are shared by the four downstream key blocks that follow and are
            // overwritten by each TryGetWrappedValue call.
            ValueWrapper<short> IntValue;
            ValueWrapper<short> PrevValue;

            // A key's tally is evaluated only when its state is present in both the new and the
            // previous dictionaries. The state codes are 0 for OFF, 1 for OUTin and -1 for ON. Any
            // other value leaves the tally as it was.
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk1UpdateWithTransition, out IntValue)
                && PrevValues.TryGetWrappedValue(eSimInpDataChanged.Dsk1UpdateWithTransition, out PrevValue))
            {
                var iOnOffState = IntValue.Value;
                var iPrevOffState = PrevValue.Value;

                if (iOnOffState == 0 /*OFF*/)
                {
                    // OFF clears the tally only when the incoming T-bar position for this key is
                    // exactly 0, so a key still partway through a transition stays lit. For
                    // example, state 0 with position 0 sets the tally to false, while state 0 with
                    // a non-zero position changes nothing.
                    if (TheSwitcherPaneData.IncSimInpData.DSK1TBarPosition == 0)
                    {
                        // ElementAt takes the key number as its position, so DSK1 is element 1.
                        // Writing DSK4's tally needs at least five entries, otherwise ElementAt
                        // throws ArgumentOutOfRangeException.
                        outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(1).IsTallyOn = false;
                    }
                }
                else if (iOnOffState == 1 /*OUTin*/)
                {
                    // OUTin and ON both switch the tally on straight away, without checking the
                    // T-bar position.
                    outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(1).IsTallyOn = true;
                }
                else if (iOnOffState == -1 /*ON*/)
                {
                    outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(1).IsTallyOn = true;
                }
            }

            // Works like the DSK1 block, but reads the DSK2 T-bar position and writes element 2.
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk2UpdateWithTransition, out IntValue)
                && PrevValues.TryGetWrappedValue(eSimInpDataChanged.Dsk2UpdateWithTransition, out PrevValue))
            {
                var iOnOffState = IntValue.Value;
                var iPrevOffState = PrevValue.Value;

                if (iOnOffState == 0 /*OFF*/)
                {
                    if (TheSwitcherPaneData.IncSimInpData.DSK2TBarPosition == 0)
                    {
                        outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(2).IsTallyOn = false;
                    }
                }
                else if (iOnOffState == 1 /*OUTin*/)
                {
                    outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(2).IsTallyOn = true;
                }
                else if (iOnOffState == -1 /*ON*/)
                {
                    outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(2).IsTallyOn = true;
                }
            }
            // Works like the DSK1 block, but reads the DSK3 T-bar position and writes element 3.
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk3UpdateWithTransition, out IntValue)
                && PrevValues.TryGetWrappedValue(eSimInpDataChanged.Dsk3UpdateWithTransition, out PrevValue))
            {
                var iOnOffState = IntValue.Value;
                var iPrevOffState = PrevValue.Value;

                if (iOnOffState == 0)
                {
                    if (TheSwitcherPaneData.IncSimInpData.DSK3TBarPosition == 0)
                    {
                        outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(3).IsTallyOn = false;
                    }
                }
                else if (iOnOffState == 1 /*OUTin*/)
                {
                    outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(3).IsTallyOn = true;
                }
                else if (iOnOffState == -1 /*ON*/)
                {
                    outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(3).IsTallyOn = true;
                }
            }
            // Works like the DSK1 block, but reads the DSK4 T-bar position and writes element 4.
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk4UpdateWithTransition, out IntValue)
                && PrevValues.TryGetWrappedValue(eSimInpDataChanged.Dsk4UpdateWithTransition, out PrevValue))
            {
                var iOnOffState = IntValue.Value;
                var iPrevOffState = PrevValue.Value;

                if (iOnOffState == 0)
                {
                    if (TheSwitcherPaneData.IncSimInpData.DSK4TBarPosition == 0)
                    {
                        outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(4).IsTallyOn = false;
                    }
                }
                else if (iOnOffState == 1 /*OUTin*/)
                {
                    outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(4).IsTallyOn = true;
                }
                else if (iOnOffState == -1 /*ON*/)
                {
                    outSimData.SwitModel.TheSwitcherPaneData.DSKs.ElementAt(4).IsTallyOn = true;
                }
            }
        }

        /// <summary>
        /// The finalizer passes false, and Dispose(bool) only releases anything when disposing is
        /// true, so a finalizer run releases nothing.
        /// </summary>
        ~SwitcherViewModel()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Once resources are released explicitly, the finalizer is suppressed so that
            // Dispose(false) does not also run later.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the list of deferred progress-bar updaters and the single updaters for
        /// background, DSK1 to DSK4 and FTB. Each field is set to null after disposal, so a second
        /// Dispose call finds nothing left and skips every block.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_listOfDeferActPgrBar != null)
                {
                    // Each element is disposed before the list is cleared and dropped, so no
                    // updater is released without being disposed.
                    foreach (var deferActPgr in _listOfDeferActPgrBar)
                    {
                        deferActPgr.Dispose();
                    }
                    _listOfDeferActPgrBar.Clear();
                    _listOfDeferActPgrBar = null;
                }

                if (_deferUpdateBKGDPrgBar != null)
                {
                    _deferUpdateBKGDPrgBar.Dispose();
                    _deferUpdateBKGDPrgBar = null;
                }
                if (_deferUpdateDSK1PrgBar != null)
                {
                    _deferUpdateDSK1PrgBar.Dispose();
                    _deferUpdateDSK1PrgBar = null;
                }
                if (_deferUpdateDSK2PrgBar != null)
                {
                    _deferUpdateDSK2PrgBar.Dispose();
                    _deferUpdateDSK2PrgBar = null;
                }
                if (_deferUpdateDSK3PrgBar != null)
                {
                    _deferUpdateDSK3PrgBar.Dispose();
                    _deferUpdateDSK3PrgBar = null;
                }
                if (_deferUpdateDSK4PrgBar != null)
                {
                    _deferUpdateDSK4PrgBar.Dispose();
                    _deferUpdateDSK4PrgBar = null;
                }
                if (_deferUpdateFTBPrgBar != null)
                {
                    _deferUpdateFTBPrgBar.Dispose();
                    _deferUpdateFTBPrgBar = null;
                }
            }
        }

        private void IncSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
        {
            var NewValues = e.DataChanged;
            var PrevValues = e.PreviousData;

            // Source changes are handled first, then T-bar positions, then T-bar speeds. The speed
            // handler can complete an AUTO transition and reset button states, so it runs after
            // the position and source state are already up to date.
            IncSourceChanges(NewValues);
            IncTBarPositionChanges(NewValues, PrevValues);
            IncTBarSpeedChanges(NewValues, PrevValues);
        }

        private void IncTBarSpeedChanges(Dictionary<eSimInpDataChanged, IValueWrapper> NewValues, Dictionary<eSimInpDataChanged, IValueWrapper> PrevValues)
        {
            // Background speed is tracked only when the key is present in both dictionaries. The
            // value arrives as a string, unlike the double values used for the downstream keys.
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> BkgdSpdValueWrapperNew)
                && PrevValues.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> BkgdSpdValueWrapperPrev))
            {
                string prevSpd = BkgdSpdValueWrapperPrev.Value;
                string CurrentSpd = BkgdSpdValueWrapperNew.Value;

                // Background AUTO tracking happens only in Dsk configuration mode. In any other
                // mode a background speed change is ignored, including the TBarSpeed notification.
                if (TheSwitcherPaneData.SwitcherPaneMode == Interfaces.Constants.SwitcherConfigurationMode.Dsk)
                {
                    var NewSpd = Convert.ToDouble(CurrentSpd.Contains(",") ? CurrentSpd.Split(',')[0] : CurrentSpd, CultureInfo.InvariantCulture);
                    var PrevSpd = Convert.ToDouble(prevSpd.Contains(",") ? prevSpd.Split(',')[0] : prevSpd, CultureInfo.InvariantCulture);

                    Trace.WriteLineIf(Switcher.bPrintAutoPlay, NewSpd, DateTime.Now.ToString("HH:mm:ss") + " ---> TBarSpeed");
                    // TBarSpeed is notified on every background speed change in Dsk mode, even
                    // when none of the branches below applies.
                    NotifyPropertyChanged("TBarSpeed");

                    // Acts on the edge between zero and non-zero speed. Non-zero to zero means the
                    // AUTO finished, zero to non-zero means it started, and non-zero to non-zero
                    // means it is still running. Zero to zero does nothing. For example, a
                    // previous speed of 25 and a new speed of 0 takes this completion branch.
                    if (NewSpd == 0 && PrevSpd != 0)
                    {
                        Trace.WriteLineIf(Switcher.bPrintAutoPlay, eSimInpDataChanged.BkgdTBarSpd.ToString(), DateTime.Now.ToString("HH:mm:ss") + " ---> AUTO-COMPLETE");
                        // The order is: clear the background AUTO flag, run completion, tell the
                        // outgoing data that the upstream change came from a completed AUTO, then
                        // clear the background AUTO state.
                        SetBKGDAUTOState(false);
                        BKGDAUTOComplete();
                        TheSwitcherPaneData.OutSimInpData.ConfigureUpdateWithTransition(eUpstreamModeOriginatingFrom.AutoCompleted);
                        SetAUTOState(string.Empty, eTransitionTypes.Background, false);

                        //#7719: Reset button states on last autochange
                        int iBusIdx = 0;
                        // Refreshes bus indexes 0 and 1, which the outgoing handler maps to
                        // sources A and B, so their buttons show the result of the finished
                        // transition.
                        UpdateSwitBtnStateAndColorGrp(iBusIdx);
                        iBusIdx = 1;
                        UpdateSwitBtnStateAndColorGrp(iBusIdx);

                        //#11022: Improvement of processing autotransition/ Race-Condition
                        Task.Delay(155).ContinueWith(_ =>
                        {
                            if (!TheSwitcherPaneData.OutSimInpData.IsBKGDAUTOing)
                            {
                                // The chained assignment sets both the outgoing and the incoming
                                // WasBKGDAUTOing flags to false in one statement.
                                TheSwitcherPaneData.
                                OutSimInpData.WasBKGDAUTOing = TheSwitcherPaneData.
                                IncSimInpData.WasBKGDAUTOing = false;
                            }
                        });
                    }
                    else if (NewSpd != 0 && PrevSpd == 0)
                    {
                        // The first observed AUTO start also marks the switcher as completely
                        // loaded, if it was not already.
                        if (!Switcher.CompletelyLoaded)
                            Switcher.CompletelyLoaded = true;

                        // Starting an AUTO resets ShouldBeAutoing to its default value and traces
                        // the reset only when a value was actually set.
                        if (ShouldBeAutoing != default)
                        {
                            ShouldBeAutoing = default;
                            Trace.WriteLineIf(Switcher.bPrintAutoPlay, ShouldBeAutoing, DateTime.Now.ToString("HH:mm:ss") + " ---> ShouldBeAutoing1 NULL");
                        }

                        Trace.WriteLineIf(Switcher.bPrintAutoPlay, eSimInpDataChanged.BkgdTBarSpd.ToString(), DateTime.Now.ToString("HH:mm:ss") + " ---> AUTO-STARTED");
                        SetBKGDAUTOState(true);
                        // Both the outgoing and the incoming data are marked as having a
                        // background AUTO running, which the delayed check in the completion
                        // branch reads later.
                        TheSwitcherPaneData.
                        OutSimInpData.WasBKGDAUTOing = TheSwitcherPaneData.
                        IncSimInpData.WasBKGDAUTOing = true;
                        SetAUTOState(string.Empty, eTransitionTypes.Background, true);

                    }
                    else if (NewSpd != 0 && PrevSpd != 0)
                    {
                        // A continuing AUTO resets ShouldBeAutoing the same way as a start does.
                        if (ShouldBeAutoing != default)
                        {
                            ShouldBeAutoing = default;
                            Trace.WriteLineIf(Switcher.bPrintAutoPlay, ShouldBeAutoing, DateTime.Now.ToString("HH:mm:ss") + " ---> ShouldBeAutoing2 NULL");
                        }

                        Trace.WriteLineIf(Switcher.bPrintAutoPlay, eSimInpDataChanged.BkgdTBarSpd.ToString(), DateTime.Now.ToString("HH:mm:ss") + " ---> AUTO-ing");
                        // A running AUTO keeps the background flags set but does not call
                        // SetAUTOState again; that is done only on the start edge.
                        SetBKGDAUTOState(true);
                        TheSwitcherPaneData.
                        OutSimInpData.WasBKGDAUTOing = TheSwitcherPaneData.
                        IncSimInpData.WasBKGDAUTOing = true;
                    }
                }
            }

            // Downstream key speeds arrive as doubles and need no parsing. Unlike the background
            // speed, they are handled in every configuration mode.
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarSpd, out ValueWrapper<double> DSKSpdValueWrapperNew)
                && PrevValues.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarSpd, out ValueWrapper<double> DSKSpdValueWrapperPrev))
            {
                var NewSpd = DSKSpdValueWrapperNew.Value;
                var PrevSpd = DSKSpdValueWrapperPrev.Value;

                if (NewSpd == 0 && PrevSpd != 0)
                {
                    // The Count check guards ElementAt for the key number. For example, with three
                    // entries (positions 0 to 2), speed changes for DSK3 and DSK4 are ignored. The
                    // key's LayerPrefix text tells SetAUTOState which key the KeyAndFill
                    // transition belongs to.
                    if (TheSwitcherPaneData.DSKs.Count > 1)
                    {
                        SetAUTOState(TheSwitcherPaneData.DSKs.ElementAt(1).LayerPrefix.ToString(), eTransitionTypes.KeyAndFill, false);
                    }
                }
                else if (NewSpd != 0 && PrevSpd == 0)
                {
                    if (TheSwitcherPaneData.DSKs.Count > 1)
                    {
                        SetAUTOState(TheSwitcherPaneData.DSKs.ElementAt(1).LayerPrefix.ToString(), eTransitionTypes.KeyAndFill, true);
                    }

                }
                else if (NewSpd != 0) { }
            }

            // Same edge rule as DSK1, using element 2 and requiring more than two entries.
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarSpd, out DSKSpdValueWrapperNew)
                && PrevValues.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarSpd, out DSKSpdValueWrapperPrev))
            {
                var NewSpd = DSKSpdValueWrapperNew.Value;
                var PrevSpd = DSKSpdValueWrapperPrev.Value;

                if (NewSpd == 0 && PrevSpd != 0)
                {
                    if (TheSwitcherPaneData.DSKs.Count > 2)
                    {
                        SetAUTOState(TheSwitcherPaneData.DSKs.ElementAt(2).LayerPrefix.ToString(), eTransitionTypes.KeyAndFill, false);
                    }
                }
                else if (NewSpd != 0 && PrevSpd == 0)
                {
                    if (TheSwitcherPaneData.DSKs.Count > 2)
                    {
                        SetAUTOState(TheSwitcherPaneData.DSKs.ElementAt(2).LayerPrefix.ToString(), eTransitionTypes.KeyAndFill, true);
                    }

                }
                else if (NewSpd != 0) { }
            }

            // Same edge rule as DSK1, using element 3 and requiring more than three entries.
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarSpd, out DSKSpdValueWrapperNew)
                && PrevValues.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarSpd, out DSKSpdValueWrapperPrev))
            {
                var NewSpd = DSKSpdValueWrapperNew.Value;
                var PrevSpd = DSKSpdValueWrapperPrev.Value;

                if (NewSpd == 0 && PrevSpd != 0)
                {
                    if (TheSwitcherPaneData.DSKs.Count > 3)
                    {
                        SetAUTOState(TheSwitcherPaneData.DSKs.ElementAt(3).LayerPrefix.ToString(), eTransitionTypes.KeyAndFill, false);
                    }
                }
                else if (NewSpd != 0 && PrevSpd == 0)
                {
                    if (TheSwitcherPaneData.DSKs.Count > 3)
                    {
                        SetAUTOState(TheSwitcherPaneData.DSKs.ElementAt(3).LayerPrefix.ToString(), eTransitionTypes.KeyAndFill, true);
                    }

                }
                else if (NewSpd != 0) { }
            }

            // Same edge rule as DSK1, using element 4 and requiring more than four entries.
            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarSpd, out DSKSpdValueWrapperNew)
                && PrevValues.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarSpd, out DSKSpdValueWrapperPrev))
            {
                var NewSpd = DSKSpdValueWrapperNew.Value;
                var PrevSpd = DSKSpdValueWrapperPrev.Value;

                if (NewSpd == 0 && PrevSpd != 0)
                {
                    if (TheSwitcherPaneData.DSKs.Count > 4)
                    {
                        SetAUTOState(TheSwitcherPaneData.DSKs.ElementAt(4).LayerPrefix.ToString(), eTransitionTypes.KeyAndFill, false);
                    }
                }
                else if (NewSpd != 0 && PrevSpd == 0)
                {
                    if (TheSwitcherPaneData.DSKs.Count > 4)
                    {
                        SetAUTOState(TheSwitcherPaneData.DSKs.ElementAt(4).LayerPrefix.ToString(), eTransitionTypes.KeyAndFill, true);
                    }

                }
                else if (NewSpd != 0) { }
            }

            if (NewValues.TryGetWrappedValue(eSimInpDataChanged.FtbTBarSpd, out DSKSpdValueWrapperNew)
                && PrevValues.TryGetWrappedValue(eSimInpDataChanged.FtbTBarSpd, out DSKSpdValueWrapperPrev))
            {
                var NewSpd = DSKSpdValueWrapperNew.Value;
                var PrevSpd = DSKSpdValueWrapperPrev.Value;

                if (NewSpd == 0 && PrevSpd != 0)
                {
                }
                else if (NewSpd != 0 && PrevSpd == 0)
                {

                }
                else if (NewSpd != 0) { }
            }
        }

        //#9661: awaiting incoming tally with delay in composite transition
        public void PrepareDSKsKEYs4CompositeTransition(int ZIndex = -1)
        {
            var outSimData = TheSwitcherPaneData.OutSimInpData;

            // The selected delegates come back as a single pipe-separated string. A key n receives
            // the Z-index when any delegate name ends with the digit n. For example, "X1|Y3"
            // updates DSKs[1] and DSKs[3]. A name ending in "11" also counts as a match for key 1.
            string[] tblSelDels = GetPipedSelectedDelegates().Split('|');

            // The Z-index assignments are made between BeginChanges and FinishChanges on
            // SwitcherOutXmlMsg, so FinishChanges must come after all of them.
            SwitcherOutXmlMsg.BeginChanges();

            if (tblSelDels.Any(del => del.EndsWith("1")))
            {
                // With the default argument, the Z-index written is -1. These lines use the DSKs
                // indexer, so key n is at index n, the same mapping as the ElementAt calls above.
                TheSwitcherPaneData.DSKs[1].Positioning.ZIndex = ZIndex;//#10057  bypass current delay of ndi tally to avoid problem with gap before switcher has total positioning calculated
            }

            if (tblSelDels.Any(del => del.EndsWith("2")))
            {
                TheSwitcherPaneData.DSKs[2].Positioning.ZIndex = ZIndex;
            }

            if (tblSelDels.Any(del => del.EndsWith("3")))
            {
                TheSwitcherPaneData.DSKs[3].Positioning.ZIndex = ZIndex;
            }

            if (tblSelDels.Any(del => del.EndsWith("4")))
            {
                TheSwitcherPaneData.DSKs[4].Positioning.ZIndex = ZIndex;
            }
            SwitcherOutXmlMsg.FinishChanges();
        }

    }
}
