/*
 * Applies switcher state changes that arrive as dictionaries keyed by eSimInpDataChanged to the
 * pane's view model. For each T-bar (background, DSK1 to DSK4 and fade-to-black), the new position
 * is compared with the previous one to pick a direction. The direction is written to both the
 * incoming and outgoing data, published as a shortcut state, and can trigger page refreshes, tally
 * resets and a deferred preset save. Source changes for rows A to D refresh each row's active
 * button pages, and for A and B they also update the take-complete tracker and raise the matching
 * source event. Setup picks the pane mode and builds the FTB shortcut names from the switcher
 * name.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.FileBrowsers;
using Components.UI.LiveSetControls;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using Framework.UI;

using WindowsInput.Native;

#endregion

namespace Components.UI.Switcher
{
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel
    {
        /// <summary>
        /// Each T-bar block runs only when its key is present in both DataChanged and PreviousData,
        /// so a key missing from either dictionary is ignored entirely. Blocks are independent, and
        /// several can run in one call.
        /// </summary>
        private void IncTBarPositionChanges(Dictionary<eSimInpDataChanged, IValueWrapper> DataChanged, Dictionary<eSimInpDataChanged, IValueWrapper> PreviousData)
        {
            if (DictionaryExtensions.TryGetWrappedValue(DataChanged, eSimInpDataChanged.BkgdTBarPos, out ValueWrapper<string> TBarPositionChangedNew) &&
                DictionaryExtensions.TryGetWrappedValue(PreviousData, eSimInpDataChanged.BkgdTBarPos, out ValueWrapper<string> TBarPositionChangedOld))
            {

                var tbar_new_position=Convert.ToDouble(TBarPositionChangedNew.Value.Split(',')[0], CultureInfo.InvariantCulture);
                // A null, empty or whitespace previous value counts as position 0.0, so the first
                // update after start is treated as leaving the top.
                var tbar_old_position = ControlsHelper.IsNullEmptyEmptySpace(TBarPositionChangedOld.Value) ? 0.0 : Convert.ToDouble(TBarPositionChangedOld.Value.Split(',')[0], CultureInfo.InvariantCulture);

                shortCuts.SetState($"{TheSwitcherPaneData.SwitcherName}_background_value", tbar_new_position);

                // The direction is computed once and written to both the incoming and outgoing
                // data, so both sides report the same state for the background slot.
                var tbar_direction = ConvertTBarDirection(tbar_new_position, tbar_old_position);

                TheSwitcherPaneData.IncSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_BGKD].Value = tbar_direction;

                TheSwitcherPaneData.OutSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_BGKD].Value = tbar_direction;

                BKGDTBarChanged(tbar_new_position);

                // The else-if chain means the manual-grab and loaded checks run only outside
                // LiveSet mode.
                if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
                {
                    // The optional second and third fields default to 0.0 when absent or blank.
                    // For example, "0.4,0.2" gives position 0.4, preview 0.2 and fill level 0.0,
                    // while "0.4" gives 0.0 for both.
                    var preview_level = TBarPositionChangedNew.Value.Contains(',') &&
                                        TBarPositionChangedNew.Value.Split(',').Count() > 1 &&
                                        ControlsHelper.NotNullEmptyWhiteSpace(TBarPositionChangedNew.Value.Split(',')[1])
                        ? Convert.ToDouble(TBarPositionChangedNew.Value.Split(',')[1], CultureInfo.InvariantCulture)
                        : 0.0;
                    var fill_source_level = TBarPositionChangedNew.Value.Contains(',') &&
                                            TBarPositionChangedNew.Value.Split(',').Count() > 2 &&
                                            ControlsHelper.NotNullEmptyWhiteSpace(TBarPositionChangedNew.Value.Split(',')[2])
                        ? Convert.ToDouble(TBarPositionChangedNew.Value.Split(',')[2], CultureInfo.InvariantCulture)
                        : 0.0;
                    // Only the first LiveSet entry receives the preview update.
                    TheSwitcherPaneData.LiveSet.First().SetPreview(tbar_new_position, preview_level, fill_source_level);
                }

                else if (tbar_new_position == 0.0 && tbar_old_position != 0.0)
                {
                    // Fires only on the step that lands exactly on 0.0 from a nonzero position.
                    // Repeated 0.0 updates do not call it again.
                    ManualGrabTbar();
                }
                else if (tbar_new_position != 0.0 && tbar_old_position == 0.0)
                {
                    // The first move away from 0.0 marks the switcher as completely loaded. Later
                    // moves leave the flag as it is.
                    if (Switcher.CompletelyLoaded == false)
                         Switcher.CompletelyLoaded = true;
                }

                // Runs after all state for this T-bar is updated, so the saved preset reflects the
                // new position.
                DeferSaveToPreset();
            }

            // DSK T-bar values arrive as doubles, not strings, so no parsing or defaulting is
            // needed here.
            if (DictionaryExtensions.TryGetWrappedValue(DataChanged, eSimInpDataChanged.Dsk1TBarPos, out ValueWrapper<double> TBarValuechangedNew) &&
                DictionaryExtensions.TryGetWrappedValue(PreviousData, eSimInpDataChanged.Dsk1TBarPos, out ValueWrapper<double> TBarPositionChangedOld2))
            {
                var tbar_new_position = TBarValuechangedNew.Value;
                var tbar_old_position = TBarPositionChangedOld2.Value;
                DSKTBarChanged(eDSK_DSK1, tbar_new_position);
                shortCuts.SetState($"{TheSwitcherPaneData.SwitcherName}_dsk1_value", tbar_new_position);

                var tbar_direction = ConvertTBarDirection(tbar_new_position, tbar_old_position);

                TheSwitcherPaneData.IncSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_DSK1].Value = tbar_direction;

                TheSwitcherPaneData.OutSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_DSK1].Value = tbar_direction;

                // The page is refreshed only at the exact endpoints 0.0 and 1.0, not on every
                // intermediate step, and only when pgDic exists.
                if (Switcher.pgDic != null)
                {
                    if (tbar_new_position == 0.0 || tbar_new_position == 1.0)
                    {
                        Switcher.UpdatePage();
                    }
                }

                // When the key returns to the top, the DSK at index 1 has its upstream activation
                // and tally cleared. Each DSK block uses the index equal to its DSK number.
                if (tbar_new_position == 0.0 && tbar_old_position != 0.0)
                {
                    ManualGrabTbar();
                    TheSwitcherPaneData.DSKs.ElementAt(1).UpstreamActivated = DskModel.UpstreamActivation.None;
                    TheSwitcherPaneData.DSKs.ElementAt(1).IsTallyOn = false;
                }

                DeferSaveToPreset();
            }

            // Same handling as DSK1, applied to the DSK2 slot, shortcut name and DSK entry at
            // index 2.
            if (DictionaryExtensions.TryGetWrappedValue(DataChanged, eSimInpDataChanged.Dsk2TBarPos, out ValueWrapper<double> TBarValuechangedNew3) &&
                DictionaryExtensions.TryGetWrappedValue(PreviousData, eSimInpDataChanged.Dsk2TBarPos, out ValueWrapper<double> TBarPositionChangedOld3))
            {
                var tbar_new_position = TBarValuechangedNew3.Value;
                var tbar_old_position = TBarPositionChangedOld3.Value;
                DSKTBarChanged(eDSK_DSK2, tbar_new_position);
                shortCuts.SetState($"{TheSwitcherPaneData.SwitcherName}_dsk2_value", tbar_new_position);


                var tbar_direction = ConvertTBarDirection(tbar_new_position, tbar_old_position);

                TheSwitcherPaneData.IncSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_DSK2].Value = tbar_direction;
                TheSwitcherPaneData.OutSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_DSK2].Value = tbar_direction;

                if (Switcher.pgDic != null)
                {
                    if (tbar_new_position == 0.0 || tbar_new_position == 1.0)
                    {
                        Switcher.UpdatePage();
                    }
                }

                // Returning from a nonzero position to exactly 0.0 resets DSK2's upstream
                // activation and tally.
                if (tbar_new_position == 0.0 && tbar_old_position != 0.0)
                {
                    ManualGrabTbar();
                    TheSwitcherPaneData.DSKs.ElementAt(2).UpstreamActivated = DskModel.UpstreamActivation.None;
                    TheSwitcherPaneData.DSKs.ElementAt(2).IsTallyOn = false;
                }

                DeferSaveToPreset();
            }

            // Same handling as DSK1, applied to the DSK3 slot, shortcut name and DSK entry at
            // index 3.
            if (DictionaryExtensions.TryGetWrappedValue(DataChanged, eSimInpDataChanged.Dsk3TBarPos, out ValueWrapper<double> TBarValuechangedNew4) &&
                DictionaryExtensions.TryGetWrappedValue(PreviousData, eSimInpDataChanged.Dsk3TBarPos, out ValueWrapper<double> TBarPositionChangedOld4))
            {
                var tbar_new_position = TBarValuechangedNew4.Value;
                var tbar_old_position = TBarPositionChangedOld4.Value;
                DSKTBarChanged(eDSK_DSK3, tbar_new_position);
                shortCuts.SetState($"{TheSwitcherPaneData.SwitcherName}_dsk3_value", tbar_new_position);

                var tbar_direction = ConvertTBarDirection(tbar_new_position, tbar_old_position);

                TheSwitcherPaneData.IncSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_DSK3].Value = tbar_direction;
                TheSwitcherPaneData.OutSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_DSK3].Value = tbar_direction;

                if (Switcher.pgDic != null)
                {
                    if (tbar_new_position == 0.0 || tbar_new_position == 1.0)
                    {
                        Switcher.UpdatePage();
                    }
                }

                if (tbar_new_position == 0.0 && tbar_old_position != 0.0)
                {
                    ManualGrabTbar();
                    TheSwitcherPaneData.DSKs.ElementAt(3).UpstreamActivated = DskModel.UpstreamActivation.None;
                    TheSwitcherPaneData.DSKs.ElementAt(3).IsTallyOn = false;
                }

                DeferSaveToPreset();
            }

            // Same handling as DSK1, applied to the DSK4 slot, shortcut name and DSK entry at
            // index 4.
            if (DictionaryExtensions.TryGetWrappedValue(DataChanged, eSimInpDataChanged.Dsk4TBarPos, out ValueWrapper<double> TBarValuechangedNew5) &&
                DictionaryExtensions.TryGetWrappedValue(PreviousData, eSimInpDataChanged.Dsk4TBarPos, out ValueWrapper<double> TBarPositionChangedOld5))
            {
                var tbar_new_position = TBarValuechangedNew5.Value;
                var tbar_old_position = TBarPositionChangedOld5.Value;
                DSKTBarChanged(eDSK_DSK4, tbar_new_position);
                shortCuts.SetState($"{TheSwitcherPaneData.SwitcherName}_dsk4_value", tbar_new_position);

                var tbar_direction = ConvertTBarDirection(tbar_new_position, tbar_old_position);

                TheSwitcherPaneData.IncSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_DSK4].Value = tbar_direction;
                TheSwitcherPaneData.OutSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_DSK4].Value = tbar_direction;

                if (Switcher.pgDic != null)
                {
                    if (tbar_new_position == 0.0 || tbar_new_position == 1.0)
                    {
                        Switcher.UpdatePage();
                    }
                }

                if (tbar_new_position == 0.0 && tbar_old_position != 0.0)
                {
                    ManualGrabTbar();
                    TheSwitcherPaneData.DSKs.ElementAt(4).UpstreamActivated = DskModel.UpstreamActivation.None;
                    TheSwitcherPaneData.DSKs.ElementAt(4).IsTallyOn = false;
                }

                DeferSaveToPreset();
            }

            // The fade-to-black block has no manual-grab or tally reset. Instead it drives the FTB
            // blink state.
            if (DictionaryExtensions.TryGetWrappedValue(DataChanged, eSimInpDataChanged.FtbTBarPos, out ValueWrapper<double> TBarValuechangedNew6) &&
                DictionaryExtensions.TryGetWrappedValue(PreviousData, eSimInpDataChanged.FtbTBarPos, out ValueWrapper<double> TBarPositionChangedOld6))
            {
                var tbar_new_position = TBarValuechangedNew6.Value;
                var tbar_old_position = TBarPositionChangedOld6.Value;
                DSKTBarChanged(eDSK_FTB, tbar_new_position);
                shortCuts.SetState($"{TheSwitcherPaneData.SwitcherName}_ftb_value", tbar_new_position);

                var tbar_direction = ConvertTBarDirection(tbar_new_position, tbar_old_position);

                TheSwitcherPaneData.IncSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_FTB].Value = tbar_direction;
                TheSwitcherPaneData.OutSimInpData.TBarDirections[TheSwitcherPaneData.eDSK_FTB].Value = tbar_direction;

                // Anything above 0.0001 counts as in transition, so tiny residual values near zero
                // do not start blinking.
                var in_transition = tbar_new_position > 0.0001;
                BlinkFTB(in_transition);
                if (in_transition == true)
                {
                    // The check runs 3000 ms later without blocking this handler. Every
                    // in-transition update schedules its own check, so a drag with many steps
                    // queues many delayed checks.
                    Task.Delay(3000).ContinueWith(t => BlinkFTBCheck());
                }

                // Here the endpoint test wraps the pgDic check, but the result matches the DSK
                // blocks: the page is refreshed at 0.0 or 1.0 when pgDic exists.
                if (tbar_new_position == 0.0 || tbar_new_position == 1.0)
                {
                    if (Switcher.pgDic != null)
                    {
                        Switcher.UpdatePage();
                    }
                }

                DeferSaveToPreset();
            }
        }

        /// <summary>
        /// The endpoints are tested before the comparison, so reaching an end wins over movement.
        /// For example, old 0.3 and new 1.0 give AT_BOTTOM rather than GOING_DOWN. Old 0.6 and new
        /// 0.4 give GOING_UP. Equal positions away from the ends, such as 0.5 and 0.5, give
        /// NOT_SET. All comparisons use exact double equality.
        /// </summary>
        private static TBarDirection ConvertTBarDirection(double tbar_new_position, double tbar_old_position)
        {
            if (tbar_new_position == 0.0)
                return TBarDirection.AT_TOP;
            if (tbar_new_position == 1.0)
                return TBarDirection.AT_BOTTOM;
            if (tbar_new_position > tbar_old_position)
                return TBarDirection.GOING_DOWN;
            if (tbar_new_position < tbar_old_position)
                return TBarDirection.GOING_UP;

            return TBarDirection.NOT_SET;
        }

        /// <summary>
        /// The event is raised only when it has subscribers, which avoids invoking a null delegate.
        /// Handlers receive the module id wrapped in SourceChangeArgs.
        /// </summary>
        public void OnSourceAChanged(string source_changed)
        {
            if (SourceAChanged != null)
            {
                SourceChangeArgs sourceChangeEventArgs = new SourceChangeArgs(source_changed);
                SourceAChanged(this, sourceChangeEventArgs);
            }
        }

        /// <summary>
        /// Mirrors OnSourceAChanged for the B source.
        /// </summary>
        public void OnSourceBChanged(string source_changed)
        {
            if (SourceBChanged != null)
            {
                SourceChangeArgs sourceChangeEventArgs = new SourceChangeArgs(source_changed);
                SourceBChanged(this, sourceChangeEventArgs);
            }
        }

        /// <summary>
        /// Sources A to D map to button rows 0 to 3. Each row's active pages are refreshed before
        /// any event is raised, so handlers see the updated pages.
        /// </summary>
        private void IncSourceChanges(Dictionary<eSimInpDataChanged, IValueWrapper> NewValues)
        {
            if (DictionaryExtensions.TryGetWrappedValue(NewValues, eSimInpDataChanged.SourceASource, out ValueWrapper<string> sourceAChanged))
            {
                var sourceASenderId = sourceAChanged.Value;
                var switchBtnRowIndex = 0;
                UpdateActiveSwitcherBtnPagesForRow(sourceASenderId, switchBtnRowIndex);

                // The column lookup uses the internal switcher module id carried in the change
                // value.
                var column = _columnList.GetColumnByInternalSwitcherModuleId(sourceASenderId);

                if (column != null)
                {
                    // Records the column index of the A source in the take-complete tracker.
                    IsTakeComplete.SetAIn(column.ColumnIndex);
                }
                else
                {
                    // A source that matches no column clears the whole tracker, not just the A
                    // side.
                    IsTakeComplete.Clear();
                }

                // Raised whether or not a column was found, so subscribers also hear about
                // unmapped sources.
                OnSourceAChanged(sourceASenderId);
            }
            if (DictionaryExtensions.TryGetWrappedValue(NewValues, eSimInpDataChanged.SourceBSource, out ValueWrapper<string> sourceBChanged))
            {
                var sourceBSenderId = sourceBChanged.Value;
                var switchBtnRowIndex = 1;
                UpdateActiveSwitcherBtnPagesForRow(sourceBSenderId, switchBtnRowIndex);

                var column = _columnList.GetColumnByInternalSwitcherModuleId(sourceBSenderId);
                // Same rule as row A: a known column sets the B side, and an unknown one clears
                // everything.
                if (column != null)
                {
                    IsTakeComplete.SetBIn(column.ColumnIndex);
                }
                else
                {
                    IsTakeComplete.Clear();
                }

                OnSourceBChanged(sourceBSenderId);
            }
            // Rows C and D only refresh their active pages. They do not touch the take-complete
            // tracker or raise an event.
            if (DictionaryExtensions.TryGetWrappedValue(NewValues, eSimInpDataChanged.SourceCSource, out ValueWrapper<string> sourceCChanged))
            {
                var SourceCSenderId = sourceCChanged.Value;
                var switchBtnRowIndex = 2;
                UpdateActiveSwitcherBtnPagesForRow(SourceCSenderId, switchBtnRowIndex);
            }
            if (DictionaryExtensions.TryGetWrappedValue(NewValues, eSimInpDataChanged.SourceDSource, out ValueWrapper<string> sourceDChanged))
            {
                var SourceDSenderId = sourceDChanged.Value;
                var switchBtnRowIndex = 3;
                UpdateActiveSwitcherBtnPagesForRow(SourceDSenderId, switchBtnRowIndex);
            }
        }

        /// <summary>
        /// The dictionary is created lazily on first use. An existing row's list is cleared and
        /// refilled in place, so anything already holding that list sees the new pages. A new row
        /// stores the list from GetActivePages directly.
        /// </summary>
        internal void UpdateActiveSwitcherBtnPagesForRow(string SwitcherModuleId, int SwitcherBtnRowIndex)
        {
            var activePagesForCurrentSource = GetActivePages(SwitcherModuleId);
            if (TheSwitcherPaneData.SwitBtnRowsActivePage == null)
            {
                // Creating the dictionary and adding the first row together, then returning,
                // avoids a second ContainsKey lookup on an empty map.
                TheSwitcherPaneData.SwitBtnRowsActivePage = new Dictionary<int, List<Switcher.SwitBtnPage>>();
                TheSwitcherPaneData.SwitBtnRowsActivePage.Add(SwitcherBtnRowIndex, activePagesForCurrentSource);
                return;
            }
            if (TheSwitcherPaneData.SwitBtnRowsActivePage.ContainsKey(SwitcherBtnRowIndex))
            {
                TheSwitcherPaneData.SwitBtnRowsActivePage[SwitcherBtnRowIndex].Clear();
                TheSwitcherPaneData.SwitBtnRowsActivePage[SwitcherBtnRowIndex].AddRange(activePagesForCurrentSource);
                return;
            }

            TheSwitcherPaneData.SwitBtnRowsActivePage.Add(SwitcherBtnRowIndex, activePagesForCurrentSource);
        }

        /// <summary>
        /// An unknown module id yields an empty list, which leaves that row with no active pages
        /// after an update.
        /// </summary>
        private List<Switcher.SwitBtnPage> GetActivePages(string SwitcherModuleId)
        {
            var column = _columnList.GetColumnByInternalSwitcherModuleId(SwitcherModuleId);
            if (column == null)
            {
                return new List<Switcher.SwitBtnPage>();
            }
            return _columnList.GetSwitBtnPagesWhereColumnExist(column);
        }

        /// <summary>
        /// Each chained assignment copies the same DSK source value into both the outgoing and
        /// incoming data, keeping the two sides aligned.
        /// </summary>
        public void SetupDSKEnums()
        {
            TheSwitcherPaneData.OutSimInpData.eDSK1Source = TheSwitcherPaneData.IncSimInpData.eDSK1Source = eDSK1Source;
            TheSwitcherPaneData.OutSimInpData.eDSK2Source = TheSwitcherPaneData.IncSimInpData.eDSK2Source = eDSK2Source;
            TheSwitcherPaneData.OutSimInpData.eDSK3Source = TheSwitcherPaneData.IncSimInpData.eDSK3Source = eDSK3Source;
            TheSwitcherPaneData.OutSimInpData.eDSK4Source = TheSwitcherPaneData.IncSimInpData.eDSK4Source = eDSK4Source;
        }

        /// <summary>
        /// The pane uses LiveSet mode only when it is not the main switcher and the pane data marks
        /// it as NX1440. Every other case uses Dsk mode.
        /// </summary>
        private void Setup()
        {
            if (IsMain || !TheSwitcherPaneData.IsNX1440)
            {
                SwitcherPaneMode = SwitcherConfigurationMode.Dsk;
            }

            else
            {
                SwitcherPaneMode = SwitcherConfigurationMode.LiveSet;
            }

            TheSwitcherPaneData.FTB_DSK_ShortCutName = TheSwitcherPaneData.SwitcherName + "_" + "ftb";
            // Shortcut names are the switcher name, an underscore and a fixed suffix. For example,
            // a switcher named "sw1" gets "sw1_ftb" and "sw1_ftb_auto".
            TheSwitcherPaneData.FTBShortcut = SwitcherName + "_" + "ftb";
            TheSwitcherPaneData.FTBAuto = SwitcherName + "_" + "ftb_auto";
            TheSwitcherPaneData.FTBAutoDirectional = SwitcherName + "_" + "ftb_auto_directional";
            TheSwitcherPaneData.FTBTake = SwitcherName + "_" + "ftb_take";
            TheSwitcherPaneData.FTBTakeDirectional = SwitcherName + "_" + "ftb_take_directional";
            TheSwitcherPaneData.FTBAutoReverse = SwitcherName + "_" + "ftb_reversed_auto";
            // Only non-main switchers get a LiveSet zoom duration shortcut name.
            if (!IsMain) TheSwitcherPaneData.LIVESET_ZOOM_DURATION = SwitcherName + "_" + "set_zoom_duration";
            if (!IsMain)
            {
                // For a non-main switcher, the background T-bar is set to swap at the end only in
                // Dsk mode. This depends on SwitcherPaneMode having been set at the top of Setup.
                TheSwitcherPaneData.OutSimInpData.BKGDTBarSwapAtEnd = this.SwitcherPaneMode == SwitcherConfigurationMode.Dsk;
            }
            // Any detach-all change in the colour groups schedules a deferred preset save. The
            // handler is anonymous, so it cannot be removed later with -=.
            RowOptionsModel.ColorGroupDetachAllChanged +=delegate { DeferSaveToPreset(); };
        }
    }
}
