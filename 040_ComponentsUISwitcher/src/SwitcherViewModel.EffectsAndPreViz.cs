/*
 * Handles the effect, positioning, reset, PreViz and effect-audio work of the switcher view model.
 * Transition_Changed and Positioning_Changed write the changes into the pane's SimulatedInputData
 * inside a SwitcherOutXmlMsg BeginChanges/Finish batch. Effect audio goes through a static
 * slot-to-filename cache: LoadEffectAudio fills it, ShouldUpdateTransitionEffectAudio compares
 * against it, and RefreshEffectAudio replays it. A forward audio slot is a layer's index minus
 * VirtualInputIndex, and its reverse slot adds iTotalNumberOfDSKs. PreViz copy and take hand
 * queued actions to PrepareForPreViz, then load the session on the UI dispatcher once the returned
 * task finishes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Macros;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls.Interfaces;
using Components.UI.VideoControls.Models;
using Framework.UI;
using Framework.UI.Localization;
using WindowsInput;
using WindowsInput.Native;
using App = System.Windows.Application;


namespace Components.UI.Switcher
{
    public
    sealed
    partial
    class SwitcherViewModel : ViewModelBase,
                              ISwitcherViewModel
    {
        /// <summary>
        ///     Called when the SwitcherPane's transition state has changed.  The transition state can change when making
        ///     selections
        ///     using the TransitionControl or from advanced shortcut messages that modify the state (i.e. a shortcut to select
        ///     BKGD,
        ///     DSK1, EFFECT, and MIX.)  This function copies the data to the SwitcherOutDataXmlMessage for
        ///     transmission over the serial communication cable or TPC/IP.
        /// </summary>
        /// <param name="eTT">eTransitionTypes indication the EffectType</param>
        /// <param name="strDSKPrefix">The prefix of the DSKs DisplayTitle, i.e. DSK 1, DSK 2, DSK 3, and DSK 4</param>
        /// <param name="EffectPath">Full sized path to the effect folder.</param>
        /// <param name="Reverse">True when the S-Curve should run in reverse.</param>
        /// <param name="Speed">The speed of the S-Curve found in the Effect's PRL file.</param>
        /// <param name="SourceIndex">The index of the source by row number. i.e. 1, 2, 3, 4.</param>
        /// <param name="LayerIndex">FTB = 0, DSK1=1, DSK2=2, DSK3=3, DSK4=4</param>
        /// <param name="AudioPathFwd">The full path of an audio effect for when the T-Bar travels upward.</param>
        /// <param name="AudioPathRev">The full path of an audio effect for when the T-Bar travels downward.</param>
        /// <param name="UpstreamEnabled">True if the DSK uses the Composite Transition E-Mix option.</param>
        private void Transition_Changed(eTransitionTypes eTT,
                                        string strDSKPrefix, string EffectPath, bool Reverse, double Speed,
                                        int SourceIndex, int LayerIndex, string AudioPathFwd, string AudioPathRev, bool UpstreamEnabled)
        {
            // Opens a batch of outgoing changes; the method has no early return, so the
            // FinishChanges at the end always closes it.
            SwitcherOutXmlMsg.BeginChanges();

            if (eTT == eTransitionTypes.BKGD)
            {
                #region BKGD

                // While a full switcher preset is loading, the shortcut state is not touched.
                // Otherwise a main pane records the first DSK's preset index and an ME pane
                // records its mix-effect preset index.
                if (!Switcher.bLoadedAllSwitcherPreset)
                {
                    if (IsMain)
                        shortCuts.SetState("main_background_select_index",
                            TheSwitcherPaneData.DSKs.First().PresetIndex);
                    else
                        shortCuts.SetState(ShortcutPrefix + "_set_mix_effect_bin_index",
                            TheSwitcherPaneData.FXMIXModel.PresetIndex);
                }

                // A null EffectPath skips the effect and audio reload, but the reverse flag and
                // speed below are still processed.
                if (EffectPath != null)
                {
                    //check if effect is different then what we want, or if the file is different
                    if (!TheSwitcherPaneData.OutSimInpData.BCKDEffect.Equals(EffectPath) ||
                        ShouldUpdateTransitionEffectAudio(AudioPathFwd, (TheSwitcherPaneData.iBkgdIndex - VirtualInputIndex)) ||
                        ShouldUpdateTransitionEffectAudio(AudioPathRev,
                            (TheSwitcherPaneData.iBkgdIndex - VirtualInputIndex) + Switcher.iTotalNumberOfDSKs) ||
                        ((!Switcher.bFinishedLoading || TheSwitcherPaneData.IsLoadingPreset) && TheSwitcherPaneData.OutSimInpData.BCKDEffect.Equals(EffectPath)))
                    {
                        UpdateBKGDEffect(EffectPath, AudioPathFwd, AudioPathRev);

                        // Any BKGD effect reload puts the pane into Dsk configuration mode.
                        if (SwitcherPaneMode != SwitcherConfigurationMode.Dsk)
                            SwitcherPaneMode = SwitcherConfigurationMode.Dsk;
                    }
                }

                // The direction is read from the incoming data before any speed change, so it
                // reflects the T-Bar as it is moving now.
                var BKGD_Current_Direction = TheSwitcherPaneData.IncSimInpData.TBarDirections[eDSK_BGKD].Value;


                // On SwitcherVI panes in LiveSet mode the BKGD T-Bar is never reversed. Elsewhere
                // Reverse is copied only when it differs, so an unchanged value is not rewritten.
                if (SwitcherPaneType == eSwitcherPaneType.SwitcherVI)
                {
                    if(SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
                        TheSwitcherPaneData.OutSimInpData.BKGDTBarReverse = false;
                    else
                        if (TheSwitcherPaneData.OutSimInpData.BKGDTBarReverse != Reverse)
                            TheSwitcherPaneData.OutSimInpData.BKGDTBarReverse = Reverse;
                }
                else
                    if (TheSwitcherPaneData.OutSimInpData.BKGDTBarReverse != Reverse)
                    TheSwitcherPaneData.OutSimInpData.BKGDTBarReverse = Reverse;

                // Runs when no speed is stored yet or the stored value is not equal to Speed.
                if (TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl == null || TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl != Speed)
                {
                    // If a BKGD AUTO is active and the T-Bar is moving, the running rate is
                    // changed in place. Otherwise the change is passed to
                    // ChangeFTBSpeedWhileAUTOing.
                    if (GetAUTOState("0", eTransitionTypes.BKGD) && TheSwitcherPaneData.IncSimInpData.IsBKGDAUTOing &&
                        (BKGD_Current_Direction == TBarDirection.GOING_DOWN || BKGD_Current_Direction == TBarDirection.GOING_UP))
                    {
                        // A zero or infinite Speed stops the T-Bar by zeroing both position and
                        // speed, so 1/Speed is never taken for these values.
                        if (Double.IsInfinity(Speed) || Speed == 0)
                        {
                            TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl = 0;
                            TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl = 0;
                        }
                        else if (TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl != 0)
                            TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl = (1 / Speed);
                    }
                    else
                        ChangeFTBSpeedWhileAUTOing(Speed);
                }

                #endregion
            }
            else if (eTT == eTransitionTypes.DSK)
            {
                #region DSK

                // Example: iBkgdIndex 5 and LayerIndex 2 give 7, so with VirtualInputIndex 5 and 4
                // DSKs the forward slot is 2 and the reverse slot is 6.
                var iCompositeByLayerIndex = TheSwitcherPaneData.iBkgdIndex + LayerIndex; // combine the virtual bkgd with the dsk layer index

                // Uses the same reload rule as BKGD, applied to this layer's effect and its two
                // audio slots.
                if (!TheSwitcherPaneData.OutSimInpData.GetDSKEffectByIndex(LayerIndex).Equals(EffectPath) ||
                    ShouldUpdateTransitionEffectAudio(AudioPathFwd, iCompositeByLayerIndex - VirtualInputIndex) ||
                    ShouldUpdateTransitionEffectAudio(AudioPathRev, (iCompositeByLayerIndex + Switcher.iTotalNumberOfDSKs) - VirtualInputIndex) ||
                    ((!Switcher.bFinishedLoading || TheSwitcherPaneData.IsLoadingPreset) && TheSwitcherPaneData.OutSimInpData.GetDSKEffectByIndex(LayerIndex).Equals(EffectPath)))
                {
                    UpdateDSKEffect(LayerIndex, EffectPath, AudioPathFwd, AudioPathRev);
                    UpdateEffectBingPage();
                }

                Dictionary<eDSK, Position_Value<TBarDirection>> list = TheSwitcherPaneData.IncSimInpData.TBarDirections;
                eDSK iDSKIndex;
                // Layers 1 to 4 map to their DSK keys; any other value, 0 included, maps to the
                // FTB key.
                switch (LayerIndex)
                {
                    case 4: iDSKIndex = eDSK_DSK4; break;
                    case 3: iDSKIndex = eDSK_DSK3; break;
                    case 2: iDSKIndex = eDSK_DSK2; break;
                    case 1: iDSKIndex = eDSK_DSK1; break;
                    default: iDSKIndex = eDSK_FTB; break;
                }
                // The Dictionary indexer throws KeyNotFoundException if the chosen key is absent
                // from TBarDirections.
                TBarDirection DSK_Current_Direction = list[iDSKIndex].Value;

                Column dskColumn = TheSwitcherPaneData.OutSimInpData.GetDskColumnByIndex(LayerIndex);
                // The DSK source is written only when the layer has a column and that column
                // differs from SourceIndex.
                if (dskColumn != null && dskColumn.ColumnIndex != SourceIndex)
                {
                    Column columnSource = _columnList.GetColumn(SourceIndex);
                    string m_SourceIndex = string.Empty;
                    // Virtual-input and DDR columns are identified by their SwitcherModuleId; any
                    // other source is sent as its row number as text, e.g. 3 becomes "3". Before
                    // loading finishes, the value is written even if it is unchanged.
                    if (columnSource != null && (columnSource.Type == ColumnType.VirtualInput || columnSource.Type == ColumnType.DDR))
                    {
                        if (!Switcher.bFinishedLoading ||
                            !TheSwitcherPaneData.OutSimInpData.GetDSKSourceByIndex(LayerIndex).Equals(columnSource.SwitcherModuleId))
                        {
                            m_SourceIndex = columnSource.SwitcherModuleId;
                            TheSwitcherPaneData.OutSimInpData.SetDSKSourceByIndex(LayerIndex, m_SourceIndex);
                        }
                    }
                    else
                    {
                        if (!Switcher.bFinishedLoading ||
                            !TheSwitcherPaneData.OutSimInpData.GetDSKSourceByIndex(LayerIndex).Equals(SourceIndex.ToString()))
                        {
                            m_SourceIndex = SourceIndex.ToString();
                            TheSwitcherPaneData.OutSimInpData.SetDSKSourceByIndex(LayerIndex, m_SourceIndex);
                        }
                    }
                }

                // DSK speed changes are applied only after loading has finished, and only while
                // that DSK's T-Bar is moving.
                if (Switcher.bFinishedLoading && !TheSwitcherPaneData.OutSimInpData.GetDSKSpeedByIndex(LayerIndex).Equals(Speed))
                {
                    if (DSK_Current_Direction == TBarDirection.GOING_DOWN || DSK_Current_Direction == TBarDirection.GOING_UP)
                    {
                        // The rate's sign follows the direction: Speed 4 gives 0.25 going down and
                        // -0.25 going up.
                        var m_Speed = (1 / Speed);
                        TheSwitcherPaneData.OutSimInpData.SetDSKTBarSpeedByIndex(LayerIndex,
                            DSK_Current_Direction == TBarDirection.GOING_DOWN ? m_Speed : -m_Speed, false);
                    }
                }

                // The composite-transition flag is written on every DSK call, whether or not
                // anything else changed.
                TheSwitcherPaneData.OutSimInpData.SetIsDskKeyCompositeTransitionEnabled(LayerIndex, UpstreamEnabled);


                #endregion
            }

            // Closes the batch opened at the start of the method.
            SwitcherOutXmlMsg.FinishChanges();
        }

        /// <summary>
        /// Returns true only when the cache is non-empty, holds an entry for the slot, and that
        /// entry differs case-insensitively from the given path. A slot that was never loaded
        /// therefore never forces a reload.
        /// </summary>
        internal bool ShouldUpdateTransitionEffectAudio(string AudioPathFwd, int slot)
        {
            bool result = false;
            string audiofile;

            if (_cachedAudioEffectLoadCommands != null && _cachedAudioEffectLoadCommands.Count != 0)
            {
                if (_cachedAudioEffectLoadCommands.TryGetValue(slot, out audiofile))
                {
                    result = ControlsHelper.FastNotEquals(AudioPathFwd, audiofile, ignoreCase: true);
                }
            }

            return result;
        }


        /// <summary>
        /// Writes the resolved effect path into both the outgoing and incoming data; an unresolved
        /// path is stored as an empty string. Both audio slots are always reloaded, using the slot
        /// layout described in Transition_Changed.
        /// </summary>
        internal void UpdateDSKEffect(int LayerIndex, string EffectPath, string AudioPathFwd, string AudioPathRev)
        {
            var iCompositeByLayerIndex = TheSwitcherPaneData.iBkgdIndex + LayerIndex; // combine the virtual bkgd with the dsk layer index

            TheSwitcherPaneData.OutSimInpData.SetDSKEffectByIndex(LayerIndex, IoPathUtilities.FindFilePathAmongDrives(EffectPath) ?? string.Empty);
            TheSwitcherPaneData.IncSimInpData.SetDSKEffectByIndex(LayerIndex, IoPathUtilities.FindFilePathAmongDrives(EffectPath) ?? string.Empty);

            Switcher.UpdatePage();

            LoadEffectAudio(AudioPathFwd, iCompositeByLayerIndex - VirtualInputIndex);
            LoadEffectAudio(AudioPathRev, (iCompositeByLayerIndex + Switcher.iTotalNumberOfDSKs) - VirtualInputIndex);
        }

        /// <summary>
        /// An existing file is stored only if it differs case-insensitively from the current
        /// effect. The incoming copy goes through BCKDEffectSilent. A missing file clears both
        /// copies. The two audio slots are reloaded in every case.
        /// </summary>
        internal void UpdateBKGDEffect(String EffectPath, string AudioPathFwd, string AudioPathRev)
        {
            SimulatedInputData simInp = null;

            simInp = TheSwitcherPaneData.OutSimInpData;

            if (File.Exists(EffectPath))
            {
                if (!simInp.BCKDEffect.ToLower().Equals(EffectPath.ToLower()))
                {
                    simInp.BCKDEffect = EffectPath;
                    TheSwitcherPaneData.IncSimInpData.BCKDEffectSilent = EffectPath;
                    UpdateEffectBingPage();
                    Switcher.UpdatePage();
                }
            }
            else
            {
                simInp.BCKDEffect = string.Empty;
                TheSwitcherPaneData.IncSimInpData.BCKDEffectSilent = string.Empty;
                UpdateEffectBingPage();
                Switcher.UpdatePage();
            }

            LoadEffectAudio(AudioPathFwd, (TheSwitcherPaneData.iBkgdIndex - VirtualInputIndex));
            LoadEffectAudio(AudioPathRev, (TheSwitcherPaneData.iBkgdIndex - VirtualInputIndex) + Switcher.iTotalNumberOfDSKs);

        }


        /// <summary>
        /// Clears the positioning-changed and live-set tracking flags.
        /// </summary>
        internal void ResetDataChanged()
        {
            if (_positioningDataChanged)
            {
                _positioningDataChanged = false;
            }

            if (_isTrackingLiveSet)
            {
                _isTrackingLiveSet = false;
            }
        }

        /// <summary>
        ///     Called when the SwitcherPane position state has changed. Copies the changed positioning data of a DSK or a
        ///     source row into the outgoing SimulatedInputData.
        /// </summary>
        /// <param name="iDSKIndex"></param>
        /// <param name="iRowIndex"></param>
        /// <param name="ChangeType"></param>
        /// <param name="positioning"></param>
        private void Positioning_Changed(int iDSKIndex, int iRowIndex, PositioningChangeType ChangeType,
                                         IPositioning positioning)
        {
            // On SwitcherVI panes in Dsk mode, source-row positioning (any row index other than
            // -1) is dropped before anything is batched.
            if (SwitcherPaneType == eSwitcherPaneType.SwitcherVI) // qt-3892
            {
                if (iRowIndex != -1 && TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                    return; // ignore positioning if editing a source DSK (edit live instead)
            }

            // Captured once for the whole call. While an AUTO is running, every category is
            // skipped except ZIndex and, because && binds tighter than ||, IsTrackingEnabled.
            var isAutoing = TheSwitcherPaneData.CompActStatus == CompositionEventArgs.CompositionAction.AutoStarted; // qt-3514

            // With neither a DSK nor a row there is nothing to update. The method returns before
            // BeginChanges, so no batch is left open.
            if (iDSKIndex == -1 && iRowIndex == -1)
            {
                Switcher.DebuggerBreak();
                return;
            }

            // Outgoing data is always updated. A DSK change is also mirrored into PREVIEW (main)
            // or ME_PREVIEW data, except in LiveSet mode with IsBKGDDelSelected true and a DSK
            // other than ForcedDSKIndex.
            var modelsToUpdateAndTransmit = new List<SimulatedInputData> { TheSwitcherPaneData.OutSimInpData };

            if (iDSKIndex != -1)
            {
                if (TheSwitcherPaneData.SwitcherPaneMode != SwitcherConfigurationMode.LiveSet ||
                    !IsBKGDDelSelected() ||
                    iDSKIndex == ForcedDSKIndex)
                {
                    modelsToUpdateAndTransmit.Add(IsMain ? Switcher.AllSimulatedInputData[eSimInpDataType.PREVIEW] :
                        Switcher.AllSimulatedInputData[eSimInpDataType.ME_PREVIEW]);
                }
            }

            SwitcherOutXmlMsg.BeginChanges();

            foreach (var simInpData in modelsToUpdateAndTransmit)
            {
                // True only for a pure DSK change. When both indexes are set, the change is
                // applied to the source row.
                var anyOverlayChanged = iDSKIndex != -1 && iRowIndex == -1;

                int rowIndex = -1;

                // Reset for each model so that only this model's setter results feed the
                // FinishChanges decision.
                _positioningDataChanged = false;

                //qt-3514
                if (!isAutoing && (ChangeType & PositioningChangeType.Position) == PositioningChangeType.Position)
                {
                    Func<int, double, double, bool> action;
                    if (anyOverlayChanged)
                    {
                        rowIndex = iDSKIndex;
                        action = simInpData.SetDskPositionByIndex; // this function demands a row index, but is only called when iRowIndex == -1.  We must submit the value for iDSKIndex as the row index.
                    }
                    else
                    {
                        rowIndex = iRowIndex;
                        action = simInpData.SetSourceABCDPositionByIndex;
                    }
                    // Each setter reports whether it changed anything. Position assigns the flag,
                    // and each later category ORs its result in.
                    _positioningDataChanged = action(rowIndex, positioning.Position.X, positioning.Position.Y);
                }

                //qt-3514 and qt-3526
                if (!isAutoing && (ChangeType & PositioningChangeType.Scale) == PositioningChangeType.Scale)
                {
                    Func<int, double, double, bool> action;
                    if (anyOverlayChanged)
                    {
                        rowIndex = iDSKIndex;
                        action = simInpData.SetDskScaleByIndex;
                    }
                    else
                    {
                        rowIndex = iRowIndex;
                        action = simInpData.SetSourceABCDScaleByIndex;
                    }
                    _positioningDataChanged |= action(rowIndex, positioning.Scale.Horizontoal, positioning.Scale.Vertical);
                }

                //qt-3514
                if (!isAutoing && (ChangeType & PositioningChangeType.Rotation) == PositioningChangeType.Rotation)
                {
                    Func<int, double, double, double, bool> action;
                    if (anyOverlayChanged)
                    {
                        rowIndex = iDSKIndex;
                        action = simInpData.SetDskRotationByIndex;
                    }
                    else
                    {
                        rowIndex = iRowIndex;
                        action = simInpData.SetSourceABCDRotationByIndex;
                    }
                    _positioningDataChanged |= action(rowIndex, positioning.Rotation.X, positioning.Rotation.Y, positioning.Rotation.Z);
                }

                //qt-3514 and qt-3526
                if (!isAutoing && (ChangeType & PositioningChangeType.Crop) == PositioningChangeType.Crop)
                {
                    if (anyOverlayChanged)
                    {
                        rowIndex = iDSKIndex;
                        _positioningDataChanged |= simInpData.SetDskCropXYZByIndex(rowIndex,
                                                                                   positioning.Crop.Top, positioning.Crop.Left,
                                                                                   positioning.Crop.Bottom,
                                                                                   positioning.Crop.Right, positioning.Crop.Feather);
                    }
                    else
                    {
                        rowIndex = iRowIndex;
                        _positioningDataChanged |= simInpData.SetSourceABCDCropByIndex(rowIndex, positioning.Crop.Top,
                                                                                       positioning.Crop.Left,
                                                                                       positioning.Crop.Bottom,
                                                                                       positioning.Crop.Right, positioning.Crop.Feather);
                    }
                }


                //qt-3514 and qt-3526
                if (!isAutoing && (ChangeType & PositioningChangeType.Border) == PositioningChangeType.Border)
                {
                    if (anyOverlayChanged)
                    {
                        rowIndex = iDSKIndex;
                        _positioningDataChanged |= simInpData.SetDskBorderByIndex(rowIndex, positioning.BorderPath);
                    }
                    else
                    {
                        rowIndex = iRowIndex;
                        _positioningDataChanged |= simInpData.SetSourceABCDBorderByIndex(rowIndex, positioning.BorderPath);
                    }
                }

                if ((ChangeType & PositioningChangeType.ZIndex) == PositioningChangeType.ZIndex)
                {
                    if (anyOverlayChanged)
                    {
                        rowIndex = iDSKIndex;
                        _positioningDataChanged |= simInpData.SetDskLayerPriorityByIndex(rowIndex, positioning.ZIndex, true);
                    }
                    else
                    {
                        rowIndex = iRowIndex;
                        _positioningDataChanged |= simInpData.SetSourceABCDLayerPriorityByIndex(rowIndex, positioning.ZIndex);
                    }
                }

                //qt-3514
                if (!isAutoing && (ChangeType & PositioningChangeType.LockedToVirtualSet) == PositioningChangeType.LockedToVirtualSet)
                {
                    if (anyOverlayChanged)
                    {
                        rowIndex = iDSKIndex;
                        _positioningDataChanged |= simInpData.SetDskTrackMEPosEnableByIndex(rowIndex, positioning.IsLockedToVirtualSet);
                    }
                }

                //qt-3514
                if (!isAutoing && (ChangeType & PositioningChangeType.Parallex) == PositioningChangeType.Parallex)
                {
                    if (anyOverlayChanged)
                    {
                        rowIndex = iDSKIndex;
                        // Parallax arrives as a percentage and is stored as a fraction: 50 becomes
                        // 0.5.
                        _positioningDataChanged |= simInpData.SetDskTrackMEPosParallaxByIndex(rowIndex, positioning.Parallex == 0 ? 0 : (positioning.Parallex / 100));
                    }
                }

                //qt-3514
                if (!isAutoing && (ChangeType & PositioningChangeType.TrackingSource) == PositioningChangeType.TrackingSource ||
                    (ChangeType & PositioningChangeType.IsTrackingEnabled) == PositioningChangeType.IsTrackingEnabled)
                {
                    Func<int, bool, int, bool> action;
                    if (anyOverlayChanged)
                    {
                        rowIndex = iDSKIndex;
                        action = simInpData.SetDskTrackingSourceByIndex;
                    }
                    else
                    {
                        rowIndex = iRowIndex;
                        action = simInpData.SetTrackingSourceForSourceABCDByIndex;
                    }
                    // A disabled tracker is sent with source -1, whatever TrackingSource holds.
                    _positioningDataChanged |= action(rowIndex, positioning.IsTrackingEnabled, positioning.IsTrackingEnabled ? positioning.TrackingSource : -1);
                }

                // must exist on its own because it doesn't manifest on positioning data
                if (!isAutoing && rowIndex != -1) // qt-3514
                {
                    // rowIndex is still -1 unless some category above matched, so the automation
                    // smoothness and speed reset only follows an actual change request.
                    if (anyOverlayChanged)
                    {
                        simInpData.ResetDskAutomationSmoothnessAndSpeedByIndex(rowIndex);
                    }
                    else
                    {
                        simInpData.ResetSourceABCDAutomationSmoothnessAndSpeedByIndex(rowIndex);
                    }
                }

                //qt-3514
                if (!isAutoing && (ChangeType & PositioningChangeType.ApplyToComps) == PositioningChangeType.ApplyToComps)
                {
                    // Goes to the composition store rather than the SimulatedInputData and does
                    // not affect the changed flag. It runs once for each model in the list.
                    var isChecked = positioning.IsApplyToCompsEnabled;
                    if (anyOverlayChanged)
                    {
                        _compositions.SetDskApplyToComp(iDSKIndex, isChecked);
                    }
                    else
                    {
                        _compositions.SetRowApplyToComp(iRowIndex, isChecked);
                    }
                }
            }

            // Sends the batch when any setter reported a change; otherwise the batch is closed
            // silently.
            if (_positioningDataChanged)
            {
                SwitcherOutXmlMsg.FinishChanges();
            }
            else
            {
                SwitcherOutXmlMsg.FinishChangesSilently();
            }

            // Positioning edits made while a preset is loading are not saved back into that
            // preset.
            if (!TheSwitcherPaneData.IsLoadingPreset)
            {
                DeferSaveToPreset();
            }
        }

        /// <summary>
        ///     Called from PreVIZ pane when a user selects SourceA, SourceB, SourceC, and or SourceD RESET buttons on the UI
        /// </summary>
        internal void ResetSourceABCDPositioningData(SimulatedInputData sid)
        {
            // Sources 1 and 2 are always reset; sources 3 and 4 only on non-main (ME) panes.
            SwitcherOutXmlMsg.BeginChanges();

            sid.ResetSourcePosData2Defaults(1);
            sid.ResetSourcePosData2Defaults(2);
            if (!IsMain)
            {
                sid.ResetSourcePosData2Defaults(3);
                sid.ResetSourcePosData2Defaults(4);
            }

            SwitcherOutXmlMsg.FinishChanges();
        }


        /// <summary>
        ///     Resets the positioning data of the four DSK overlays to their defaults.
        /// </summary>
        internal void ResetSourceDSKsPositioningData(SimulatedInputData sid)
        {
            // All four overlays are reset inside one batch, so a single outgoing message carries
            // them.
            SwitcherOutXmlMsg.BeginChanges();
            sid.ResetOverlayPosData2Defaults(1);
            sid.ResetOverlayPosData2Defaults(2);
            sid.ResetOverlayPosData2Defaults(3);
            sid.ResetOverlayPosData2Defaults(4);
            SwitcherOutXmlMsg.FinishChanges();
        }

        /// <summary>
        ///     Resets the T-Bar positions of the four DSKs to zero.
        /// </summary>
        internal void ResetDSKsTBarPosition(SimulatedInputData sid)
        {
            // Each DSK T-Bar is set to 0 inside one batch; the false argument is passed through
            // unchanged to SetDSKTBarPositionByIndex.
            SwitcherOutXmlMsg.BeginChanges();
            sid.SetDSKTBarPositionByIndex(1, 0, false);
            sid.SetDSKTBarPositionByIndex(2, 0, false);
            sid.SetDSKTBarPositionByIndex(3, 0, false);
            sid.SetDSKTBarPositionByIndex(4, 0, false);

            SwitcherOutXmlMsg.FinishChanges();
        }


        #region Shortcuts

        private void OnShortCutCopyToPreViz(object sender, ShortcutEventArgs e)
        {
            // The copy-to-PreViz shortcut runs the same path as SendToPreViz.
            SendToPreViz();
        }

        private void OnShortCutLoadFromPreViz(object sender, ShortcutEventArgs e)
        {
            // The load-from-PreViz shortcut performs a PreViz take.
            PreVizTAKE();
        }

        #endregion

        #region PreViz

        /// <summary>
        ///     Prepares the PreVIZ Take or Copy operation to execute. This action preserves the PreVIZ group member setting and
        ///     state.
        /// </summary>
        private bool PrepareForPreViz(SwitcherViewModel ModelTarget, SwitcherViewModel ModelSource, out Task TaskToDoAfter, bool SendToPreviz = true)
        {
            // Returns false, with TaskToDoAfter null and no flags set, if either model is null.
            TaskToDoAfter = null;

            bool didPreVizCopy = false;
            if (ModelTarget == null || ModelSource == null)
                return didPreVizCopy;

            // Both models are marked as preparing. Only the last queued action clears the flag.
            IsPreparingToSendPreViz = ModelTarget.IsPreparingToSendPreViz = true;

            try
            {
                Action[] tasks =
                {
                    () =>
                    {
                        // Forces the source to save its preset, then saves the first child element
                        // of its session XML into the target. First() throws if the session has no
                        // child elements.
                        ModelSource.OnForcePresetSaveChanged();
                        XElement xeCurrentPrevizSession = ModelSource.RetrieveSessionXml();
                        ModelTarget.SaveSession(
                                                IsNewPreset.No,
                                                SimulatedInputData.SaveSourceAsInputName.Yes,
                                                xeCurrentPrevizSession.Elements().First());
                    },
                    SendToPreviz ? new Action(() =>
                    {
                        // Shows the ME pane and, if the PreViz model is not attached to a view,
                        // triggers the PreViz tab. When SendToPreviz is false this slot holds null
                        // instead of an action.
                        shortCuts.TriggerShortcut("me_pane_show", true);
                        if (!Switcher.PREVIZSwitcherVIewModel.ConnectedToSwitcherView)
                        {
                            string shortcutName = "show_previz_tab";
                            shortCuts.TriggerShortcut(shortcutName, new ShortcutEventArgs(shortcutName, null));
                        }
                    }) : null,
                    new Action( ()=>{
                        // Rebuilds the target's composition bins from the source, copies them into
                        // composition memory presets, and reinitialises the composition data
                        // items.
                        ModelTarget.ClearTheCompBins();

                        ExportCompBinItems(ModelTarget, ModelSource, -1);
                        CopyCompBinItemsToCompMemPresets(ModelTarget);

                        ModelTarget.InitCompDataItems();

                         IsPreparingToSendPreViz = ModelTarget.IsPreparingToSendPreViz = false;
                    })
                };

                // The actions are handed to PeriodicTask.RunSuccessive with _PreVizTime
                // milliseconds as the interval and no cancellation, and the resulting task goes
                // back to the caller.
                TaskToDoAfter = PeriodicTask.RunSuccessive(TimeSpan.FromMilliseconds(_PreVizTime), default(CancellationToken), tasks);
                didPreVizCopy = true;
            }
            catch (Exception ex)
            {
                // A failure while scheduling is reported and the method returns false.
                LetTheWorldKnowMyProblems(ex.Message, "WFP", PriorityLevel.Error);
            }

            return didPreVizCopy;
        }

        /// <summary>
        ///     Copies the main switcher's data to the PreViz switcher.
        /// </summary>
        internal void SendToPreViz()
        {
            // Stays true until the continuation below resets it.
            IsSendingToPreViz = true;

            var modelTarget = Switcher.PREVIZSwitcherVIewModel;
            var modelSource = this;

            // Records which pane sent the data to PreViz.
            TheSwitcherPaneData.PrevizSentFrom = VirtualInputIndex;

            Task taskToDoAfter = null;
            if (PrepareForPreViz(modelTarget, modelSource, out taskToDoAfter) && taskToDoAfter != null)
            {
                // Runs after every queued action has completed.
                taskToDoAfter.ContinueWith(ant =>
                {
                    // A completed task makes Wait return true without waiting; the timeout only
                    // matters if the continuation starts before completion.
                    if (ant.Wait((int)_PreVizTime))
                    {
                        if (Switcher.PREVIZSwitcherVIewModel.ConnectedToSwitcherView)
                        {
                            // The continuation may run off the UI thread, so the view is loaded
                            // through the application dispatcher. The last pane in
                            // ListOfISwitcherViewPane is the one that receives the PreViz session.
                            App.Current.Dispatcher.Invoke(() =>
                            {
                                // load session rest of the objects for the preview.
                                var preViz = Switcher.ListOfISwitcherViewPane.Last();
                                preViz.LoadSession(LoadSwitcherXml.FromPreViz);
                            });
                        }

                        IsSendingToPreViz = false;

                    }//if (ant.Wait((int)_PreVizTime)
                });//taskToDoAfter.ContinueWith(it =>
            }//did it
        }

        /// <summary>
        /// Sends data from the preViz to the Switcher Pane that this command is attached to.
        /// (PreViz Take button..)
        /// </summary>
        internal void PreVizTAKE()
        {
            // A main pane cannot take from PreViz while PreViz is in LiveSet mode.
            if (IsMain && Switcher.PREVIZSwitcherVIewModel.SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
                return;

            // Stays true until the continuation below resets it.
            IsTakingFromPreViz = true;

            SwitcherViewModel modelTarget = this;
            var modelSource = Switcher.PREVIZSwitcherVIewModel;

            Task taskToDoAfter = null;
            // false skips showing the PreViz tab during a take.
            if (PrepareForPreViz(modelTarget, modelSource, out taskToDoAfter, false) && taskToDoAfter != null)
            {
                taskToDoAfter.ContinueWith(ant =>
                {
                    if (ant.Wait((int)_PreVizTime))
                    {
                        if (ConnectedToSwitcherView)
                        {
                            // load data into this connected SwitcherPane.
                            App.Current.Dispatcher.Invoke(() =>
                            {
                                // A main model loads into the first pane in
                                // ListOfISwitcherViewPane, and an ME model into the last.
                                if (IsMain)
                                {
                                    var switcherMain = Switcher.ListOfISwitcherViewPane.First();
                                    switcherMain.LoadSession(LoadSwitcherXml.FromPreViz);
                                }
                                else
                                {
                                    var switcherMe = Switcher.ListOfISwitcherViewPane.Last();
                                    switcherMe.LoadSession(LoadSwitcherXml.FromPreViz);
                                }
                            });
                        }//(ConnectedToSwitcherView)
                        else
                        {
                            // Without a view, the PreViz session's first child element is read
                            // directly. The source count is loaded first, then deserialization and
                            // composition-bin alias data run on the UI thread.
                            XElement xePreVizSession = modelSource.RetrieveSessionXml();
                            xePreVizSession = xePreVizSession.Elements().FirstOrDefault();
                            LoadSourceCount(xePreVizSession);
                            App.Current.Dispatcher.Invoke(() =>
                            {
                                DeSerialization(xePreVizSession, true, false);
                                LoadExtraData4CompBinAliases(xePreVizSession);
                            });
                        }
                        IsTakingFromPreViz = false;

                    }//if (ant.Wait((int)_PreVizTime)

                });//taskToDoAfter.ContinueWith(it =>
            }//did it
        }
        #endregion

        #region Sound Effects

        /// <summary>
        ///     Resends the cached effect audio load commands to the play engine.
        /// </summary>
        public static void RefreshEffectAudio()
        {
            // Replays every cached slot that has a filename; slots cached with an empty name are
            // not resent.
            foreach (var key in _cachedAudioEffectLoadCommands.Keys)
            {
                var fileName = _cachedAudioEffectLoadCommands[key];
                if (!string.IsNullOrEmpty(fileName))
                {
                    XElement xe = new XElement("audio_effects_update", new XElement("slot", new XAttribute("no", key), new XAttribute("filename", fileName)));
                    Switcher.SendFrmWrkCom3("audioeffects|1:command", xe.ToString());
                }
            }
        }

        /// <summary>
        ///     Loads any effect audio into the play engine.
        /// </summary>
        public static void LoadEffectAudio(string audiofile, int slot)
        {
            // Null is turned into an empty string, so the message and the cache never hold null.
            if (audiofile == null)
                audiofile = string.Empty;

            // Produces an audio_effects_update element containing one slot element, with the slot
            // number in "no" and the file path in "filename".
            XElement xe = new XElement("audio_effects_update", new XElement("slot", new XAttribute("no", slot), new XAttribute("filename", audiofile)));
            Switcher.SendFrmWrkCom3("audioeffects|1:command", xe.ToString());

            // record the last one sent so it can be re-loaded if an effect is changed, or if the cached commands are replayed back to the play engine.
            _cachedAudioEffectLoadCommands[slot] = audiofile;

        }

        /// <summary>
        ///     Plays any effect audio loaded into the play engine.
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="reverse"></param>
        public void PlayEffectAudio(int slot, bool reverse)
        {
            // PreViz panes never play effect audio.
            if (SwitcherPaneType == eSwitcherPaneType.PreViz)
                return;

            // A reverse play uses the paired reverse slot: slot 2 with 4 DSKs becomes 6.
            if (reverse)
                slot = slot + Switcher.iTotalNumberOfDSKs;

            // Play rate is always sent as 1.0.
            XElement xe = new XElement("audio_effects_play", new XAttribute("no", slot), new XAttribute("play_rate", "1.0"));
            Switcher.SendFrmWrkCom3("audioeffects|1:command", xe.ToString());
        }

        /// <summary>
        ///     Stops any effect audio loaded into the play engine.
        /// </summary>
        /// <param name="slot"></param>
        public void StopEffectAudio(int slot)
        {
            // PreViz panes never stop effect audio either; the stop message targets only the slot
            // given.
            if (SwitcherPaneType == eSwitcherPaneType.PreViz)
                return;

            XElement xe = new XElement("audio_effects_stop", new XAttribute("no", slot));
            Switcher.SendFrmWrkCom3("audioeffects|1:command", xe.ToString());
        }

        #endregion


    }
}
