/*
 * Reacts to live-set and row-input events for one switcher pane by writing transition parameters
 * and source assignments into the outgoing simulated-input data,
 * TheSwitcherPaneData.OutSimInpData. Most writers bracket their edits with
 * SwitcherOutXmlMsg.BeginChanges and FinishChanges, and many end by calling DeferSaveToPreset.
 * Live-set info and preset changes choose between a single-value T-bar path and a zoom/X/Y path,
 * picked by _isLiveSetLegacy, which LiveSet_InfoChanged sets from the config version. UpdateMode
 * derives the pane mode from the first live set and the first DSK, reconfigures the outgoing data
 * and raises mode-change events. The source A to D setters keep hidden sources C and D in line
 * with the configured maximum source count.
 */
#pragma warning disable CA1416, IDE2001, IDE1006, SA1635, CA2211, IDE0079, SA1121
using Components.UI.Controls;
using Components.UI.LiveSetControls;
using Components.UI.LiveSetControls.Entities;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Components.UI.Switcher;

#region PartialClassBodyRegion
public partial class SwitcherViewModel
{
    #region Instance Methods
    /// <summary>
    /// Applies the first live set's config to the outgoing data when the pane is in live-set mode;
    /// a null Info changes nothing. UpdateMode calls this with null sender and args, and the e ==
    /// null tests below tell that internal refresh from a real event: only a real event marks the
    /// live set as manually loaded and locks hidden sources, and only the internal call turns AUTO
    /// off.
    /// </summary>
    internal void LiveSet_InfoChanged(object sender, EventArgs e)
    {
        if (SwitcherPaneMode != SwitcherConfigurationMode.LiveSet) return;
        // Only the first entry of LiveSet is read, and First throws if the collection is empty.
        LiveSetConfig info = TheSwitcherPaneData.LiveSet.First().Info;

        if (info != null)
        {
            // The matching FinishChanges sits at the end of the non-null branch, so the bracket
            // opens and closes only when Info is present.
            SwitcherOutXmlMsg.BeginChanges();
            TheSwitcherPaneData.OutSimInpData.BCKDDefaultEffect = "zoom";

            // Changing source A and B buttons might trigger change state
            // which will set LiveSetModel Info to another file again.
            // If currSwitcherMode != SwitcherConfigurationMode.LiveSet
            // then we should set it back to avoid inconsistency
            if (SwitcherPaneMode != SwitcherConfigurationMode.LiveSet)
                SwitcherPaneMode = SwitcherConfigurationMode.LiveSet;

            // The reverse flag is cleared every time a live set is applied, whether or not the
            // file changed.
            if (TheSwitcherPaneData.OutSimInpData.BKGDTBarReverse)
                TheSwitcherPaneData.OutSimInpData.BKGDTBarReverse = false;

            // The effect path and the pages are refreshed only when the file really differs, so
            // re-raising the event for the same file neither resets smoothing nor marks a manual
            // load.
            if (!TheSwitcherPaneData.OutSimInpData.BCKDEffect.Equals(info.FilePath))
            {
                // Outgoing and incoming data get the same effect path, so both sides of the
                // transition point at the loaded live-set file.
                TheSwitcherPaneData.OutSimInpData.BCKDEffect = info.FilePath;
                TheSwitcherPaneData.IncSimInpData.BCKDEffect = info.FilePath;

                UpdateEffectBingPage();
                Switcher.UpdatePage();

                // A changed live set also resets outgoing smoothing to "0,0,0,0" when it holds any
                // other value.
                if (!TheSwitcherPaneData.OutSimInpData.BKGDTBarSmoothStr.Equals("0,0,0,0"))
                    TheSwitcherPaneData.OutSimInpData.BKGDTBarSmoothStr = "0,0,0,0";

                // A non-null e means a real change from the live-set control;
                // LivesetCntrlPresetChanged later consumes and clears _manuallyLoadedNewLiveSet.
                if (e != null)
                    _manuallyLoadedNewLiveSet = true;
            }

            if (e == null)
                SetAUTOing(false);

            // This compares against the previous ActualSourcesCount before it is overwritten
            // below, so it detects a change in source count.
            if (TheSwitcherPaneData.ActualSourcesCount != info.SourcesCount)
            {
                // When number of sources changes, a new shortcut is added/deleted
                // Gemini might have the wrong delegates sure to this feature
                // let us reset the Gemini Delegates of Ms/Me timely manner
                if (TheSwitcherPaneData.ActualSourcesCount == 4 && info.SourcesCount == 2)
                {
                    // For each of the four strips whose delegate state equals ShortcutPrefix, both
                    // row-toggle delegate flag shortcuts are triggered with 1; only a 4-to-2
                    // change reaches this loop, and other count changes do nothing here.
                    foreach (var strip in new string[] { "strip1", "strip2", "strip3", "strip4" })
                    {
                        // GetState is cast to string; a strip with no stored state yields null and
                        // is skipped by the IsNullOrEmpty test.
                        var ma_or_me = (string)shortCuts.GetState(strip + "_delegate");
                        if (!string.IsNullOrEmpty(ma_or_me)
                            && ControlsHelper.FastEquals(ShortcutPrefix, ma_or_me))
                        {
                            // User switches number of sources from 4 -> 2
                            // We will reset the Gemini Delegates to rowA_ac, rowB_bd
                            // We assume user never had a private LookAhead pre state
                            // And this is a safe approach as GP configs in Gemini
                            // are live only and users expect the server side Gemini
                            // delegation to be ok after bringing MaMe.bin
                            // to default positions (rowA_ac, rowB_bd)
                            shortCuts.TriggerShortcut(strip + "_select_rowtoggle_ac_delegate_flags", 1);
                            shortCuts.TriggerShortcut(strip + "_select_rowtoggle_bd_delegate_flags", 1);
                        }
                    }
                }
            }

            // ActualSourcesCount keeps the raw config value, while SourcesCount is clamped to
            // MinLivesetSources..MaxLivesetSources; with a maximum of 4, a config of 6 gives
            // SourcesCount 4 but ActualSourcesCount 6.
            TheSwitcherPaneData.ActualSourcesCount = info.SourcesCount;
            TheSwitcherPaneData.SourcesCount = info.SourcesCount < MinLivesetSources
                ? MinLivesetSources
                : info.SourcesCount > Components.UI.Switcher.Entities.Versioning.MaxLivesetSources
                    ? Components.UI.Switcher.Entities.Versioning.MaxLivesetSources : info.SourcesCount;

            // all other liveset sources should be black when there is only one source
            if (TheSwitcherPaneData.ActualSourcesCount == 1)
                TheSwitcherPaneData.OutSimInpData.SourceBSource = _columnList.GetColumnByName("Black").ColumnIndex.ToString();

            // Me1, Me2, Me3
            if (!TheSwitcherPaneData.IsLoadingPreset && e != null)
                LockHiddenSourceCAndOrD();

            // A missing version, or version "2" or "2.0", selects the single-value T-bar handling
            // in LivesetCntrlPresetChanged and LiveSet_TBarSpeedChanged; any other version string
            // uses the zoom/X/Y path.
            _isLiveSetLegacy = info.Version == null ? true : (info.Version.Equals("2") || info.Version.Equals("2.0"));
            SwitcherOutXmlMsg.FinishChanges();
        }
    }

    /// <summary>
    /// Turns a live-set preset change from the control into T-bar position, speed, barrier and
    /// smoothing values. The mix-effect bin index is stored before the loading checks, so it is
    /// recorded while presets are still loading; the method then returns early until loading has
    /// finished and the pane is in live-set mode.
    /// </summary>
    internal void LivesetCntrlPresetChanged(object sender, LiveSetPresetChangedEventArgs e)
    {
        // If we are transition from "Mi/Mis menu" -> "Me" state
        // we should not let later presets to override the loaded preset state in xml
        if (!Switcher.bLoadedAllSwitcherPreset)
            shortCuts.SetState(ShortcutPrefix + "_set_mix_effect_bin_index", TheSwitcherPaneData.FXMIXModel.PresetIndex);

        if (!Switcher.bFinishedLoading) return;
        if (SwitcherPaneMode != SwitcherConfigurationMode.LiveSet) return;

        SimulatedInputData OutSimInpData = null;
        SwitcherOutXmlMsg.BeginChanges();
        OutSimInpData = TheSwitcherPaneData.OutSimInpData;

        // always ensure that xml is loaded before you set position ! -> fix for IPDD-2117
        LiveSetConfig info = TheSwitcherPaneData.LiveSet.First().Info;
        // Pointing the effect at the config file before any position is written keeps the two
        // consistent, and flags a manual load so the tracking branch below uses "0,0,0,0"
        // smoothing and moves the preview.
        if (info != null && !OutSimInpData.BCKDEffect.Equals(info.FilePath))
        {
            OutSimInpData.BCKDEffect = info.FilePath;

            // MANUALLY  loaded liveset from Me preset page.
            _manuallyLoadedNewLiveSet = true;
        }

        // Me page loaded the liveset in Switcher.LoadSwitcherPreset
        // so ignore updating the liveset again and let us conclude
        // this preset change
        if (TheSwitcherPaneData.bLoadingLiveSetFromPreset
            || LoadSwitcherXmlStatus == LoadSwitcherXml.FromTabChange
            || (Switcher.bLoadedAllSwitcherPreset && IsMETabIndexChanging))
        {
            // This early exit still closes the change bracket and clears the manual-load flag, so
            // no stale flag carries into the next preset change; DeferSaveToPreset is skipped on
            // this path.
            SwitcherOutXmlMsg.FinishChanges();
            if (_manuallyLoadedNewLiveSet)
                _manuallyLoadedNewLiveSet = false;

            return;
        }

        if (_isLiveSetLegacy)
        {
            // TransitionSpeed is inverted, so 0.5 gives currentSpeed 2; a zero TransitionSpeed is
            // caught by the explicit == 0 test and an infinite result by IsDoubleInfinity in the
            // second branch.
            var currentSpeed = 1 / TheSwitcherPaneData.LiveSet.First().TransitionSpeed;
            double? speed = null;
            // While dragging or tracking, the position jumps straight to NewScale with zero speed
            // and barrier "-1"; smoothing is "2.0" in drag mode and "1.0" while only tracking.
            if (TheSwitcherPaneData.bDragModeEnabled || e.IsTracking)
            {
                OutSimInpData.BKGDTBarPositionDbl = e.NewScale;
                OutSimInpData.BKGDTBarSpeedDbl = 0.0;
                OutSimInpData.BKGDTBarBarrierStr = "-1";
                OutSimInpData.BKGDTBarSmoothStr = TheSwitcherPaneData.bDragModeEnabled ? "2.0" : "1.0";
            }
            else if (TheSwitcherPaneData.LiveSet.First().TransitionSpeed == 0 || IsDoubleInfinity(currentSpeed))
            {
                // Zero or infinite speed is a cut: the position jumps to the target and smoothing
                // is "0.0".
                OutSimInpData.BKGDTBarPositionDbl = e.NewScale;
                OutSimInpData.BKGDTBarSpeedDbl = 0.0;
                OutSimInpData.BKGDTBarBarrierStr = "-1";
                OutSimInpData.BKGDTBarSmoothStr = "0.0";
            }
            else
            {
                // Otherwise the bar animates: the target goes into the barrier string and the
                // speed into BKGDTBarSpeedDbl, while the position itself is left as it is.
                speed = currentSpeed;
                OutSimInpData.BKGDTBarSpeedDbl = speed;
                OutSimInpData.BKGDTBarBarrierStr = e.NewScale.ToString();
                OutSimInpData.BKGDTBarSmoothStr = "2.0";
            }
            // AutoDirn is set true on every single-value path, including drag and cut.
            OutSimInpData.BKGDTBarAutoDirn = true;
        }
        else
        {
            var currentZoom = 0.0;
            var currentXOffset = 0.0;
            var currentYOffset = 0.0;
            // The current zoom, X and Y come from the incoming data and are compared with the
            // requested ones to size the move.
            currentZoom = TheSwitcherPaneData.IncSimInpData.BKGD_Z_TBarPositionDbl;
            currentXOffset = TheSwitcherPaneData.IncSimInpData.BKGD_X_TBarPositionDbl;
            currentYOffset = TheSwitcherPaneData.IncSimInpData.BKGD_Y_TBarPositionDbl;

            var newZoom = e.NewScale;
            var newXOffset = e.NewOffset.X;
            var newYOffset = e.NewOffset.Y;
            var currentSpeed = TheSwitcherPaneData.LiveSet.First().TransitionSpeed;

            var zoomChange = newZoom - currentZoom;
            var xChange = newXOffset - currentXOffset;
            var yChange = newYOffset - currentYOffset;

            // The largest absolute change of the three axes scales the configured speed. With zoom
            // 1.0 to 1.5, X 0 to 0.2, Y 0 to -0.1 and TransitionSpeed 2, this gives 0.5 * 2 = 1.0,
            // and the three speed values below become 0.5, 0.2 and -0.1.
            currentSpeed = Math.Max(Math.Abs(zoomChange), Math.Max(Math.Abs(xChange), Math.Abs(yChange))) * currentSpeed;

            // When nothing changes, 0/0 is NaN and is replaced by 0.0; a nonzero change over a
            // zero speed gives infinity, which sends control to the cut branch below.
            double currentXSpeed = double.IsNaN(zoomChange / currentSpeed) ? 0.0 : zoomChange / currentSpeed;
            double currentYSpeed = double.IsNaN(xChange / currentSpeed) ? 0.0 : xChange / currentSpeed;
            double currentZSpeed = double.IsNaN(yChange / currentSpeed) ? 0.0 : yChange / currentSpeed;

            //IPDD-1823 : For drag mode, need to cut to position and disable auto in case drag action is performed abruptly.
            if (TheSwitcherPaneData.bDragModeEnabled || e.IsTracking)
            {
                // The target is written as an absolute position string with three decimals and a
                // fourth 0.000 field, so 1.5, 0.2, -0.1 becomes "1.500,0.200,-0.100,0.000".
                var positionIdealStr = string.Format("{0:0.000},{1:0.000},{2:0.000},0.000", e.NewScale, e.NewOffset.X, e.NewOffset.Y);
                OutSimInpData.BKGDTBarPositionStr = positionIdealStr;
                OutSimInpData.BKGDTBarSpeedDbl = 0.0;
                OutSimInpData.BKGDTBarBarrierStr = "-1";
                // Smoothing is "0,0,0,0" right after a manual live-set load, otherwise "2,2,2,2"
                // in drag mode and "1,1,1,1" while only tracking.
                OutSimInpData.BKGDTBarSmoothStr = (_manuallyLoadedNewLiveSet ? "0,0,0,0" : (TheSwitcherPaneData.bDragModeEnabled ? "2,2,2,2" : "1,1,1,1"));
                OutSimInpData.BKGDTBarAutoDirn = false;
                _isTrackingLiveSet = e.IsTracking;

                // After a manual load, the first live set's preview is also moved to the new scale
                // and offset.
                if (_manuallyLoadedNewLiveSet)
                    TheSwitcherPaneData.LiveSet.First().SetPreview(e.NewScale, e.NewOffset.X, e.NewOffset.Y);
            }
            else if (currentSpeed == 0 || IsDoubleInfinity(currentXSpeed) || IsDoubleInfinity(currentYSpeed) || IsDoubleInfinity(currentZSpeed))
            {
                // Zero speed, or an infinite value on any axis, becomes an immediate cut through
                // LiveSetTBarCut.
                var newZoom2 = e.NewScale;
                var newXOffset2 = e.NewOffset.X;
                var newYOffset2 = e.NewOffset.Y;
                LiveSetTBarCut(OutSimInpData, newZoom2, newXOffset2, newYOffset2);
            }
            else
            {
                // Animated move: the per-axis speeds go into the speed string and the target into
                // the barrier string, then TbarGrabbed is raised for "background".
                var xyzSpeedStr = string.Format("{0:0.000},{1:0.000},{2:0.000},0.000", currentXSpeed, currentYSpeed, currentZSpeed);
                var positionStr = string.Format("{0:0.000},{1:0.000},{2:0.000},0.000", e.NewScale, e.NewOffset.X, e.NewOffset.Y);
                OutSimInpData.BKGDTBarSpeedStr = xyzSpeedStr;
                OutSimInpData.BKGDTBarBarrierStr = positionStr;
                OutSimInpData.BKGDTBarSmoothStr = "2,2,2,2";
                OutSimInpData.BKGDTBarAutoDirn = true;
                GrabTbar(new List<string> { "background" });
            }
        }

        // The manual-load flag is cleared after the bracket closes, so it affects only the one
        // preset change that follows a load.
        SwitcherOutXmlMsg.FinishChanges();

        if (_manuallyLoadedNewLiveSet)
            _manuallyLoadedNewLiveSet = false;

        DeferSaveToPreset();
    }
    /// <summary>
    /// Forces an immediate cut to the given zoom and offsets: position set, speed 0, barrier "-1",
    /// smoothing "0,0,0,0" and AutoDirn off. Each property is written only when it differs, so
    /// repeated cuts to the same target make no redundant assignments, but the grab and the page
    /// update run on every call with a non-null sid.
    /// </summary>
    internal void LiveSetTBarCut(SimulatedInputData sid, double NewScale, double NewOffsetX, double NewOffsetY)
    {
        if (sid != null)
        {
            var positionStr = string.Format("{0:0.000},{1:0.000},{2:0.000},0.000", NewScale, NewOffsetX, NewOffsetY);
            if (sid.BKGDTBarPositionStr.NotEquals(positionStr))
                sid.BKGDTBarPositionStr = positionStr;

            if (sid.BKGDTBarSpeedDbl.Value != 0.0)
                sid.BKGDTBarSpeedDbl = 0.0;
            if (sid.BKGDTBarBarrierStr != "-1")
                sid.BKGDTBarBarrierStr = "-1";
            if (sid.BKGDTBarSmoothStr.NotEquals("0,0,0,0"))
                sid.BKGDTBarSmoothStr = "0,0,0,0";
            if (sid.BKGDTBarAutoDirn)
                sid.BKGDTBarAutoDirn = false;

            GrabTbar(new List<string> { "background" });
            Switcher.UpdatePage();
        }
    }

    /// <summary>
    /// Applies a new transition speed from the control while in live-set mode. Single-value live
    /// sets take only the zoom speed; otherwise all three speeds are written and the barrier
    /// depends on IsHoloset. AutoDirn is turned off on both paths.
    /// </summary>
    public void LiveSet_TBarSpeedChanged(object sender, TBarSpeedChangedEventArgs e)
    {
        if (TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
        {
            SwitcherOutXmlMsg.BeginChanges();

            if (_isLiveSetLegacy)
            {
                TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl = e.ZoomSpeed;
                TheSwitcherPaneData.OutSimInpData.BKGDTBarSmoothStr = "2.0";
                TheSwitcherPaneData.OutSimInpData.BKGDTBarAutoDirn = false;
            }
            else
            {
                TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedStr = string.Format("{0:0.000},{1:0.000},{2:0.000},0.000", e.ZoomSpeed, e.PanXSpeed, e.PanYSpeed);
                // Smoothing goes through SetBKGDTBarSmooth, which receives 1 / ZoomSpeed as its
                // second argument.
                TheSwitcherPaneData.OutSimInpData.SetBKGDTBarSmooth("2,2,2,2", 1 / e.ZoomSpeed);
                TheSwitcherPaneData.OutSimInpData.BKGDTBarAutoDirn = false;
                if (e.IsHoloset)
                {
                    TheSwitcherPaneData.OutSimInpData.BKGDTBarBarrierStr = "1000.0,1000.0,1000.0,1000.0";
                }
                else
                {
                    // Only the signs of the pan speeds shape the barrier: PanXSpeed 0.3 and
                    // PanYSpeed -0.2 give "1.1,1.500,-0.900,0.000", and a speed of exactly 0
                    // counts as negative.
                    TheSwitcherPaneData.OutSimInpData.BKGDTBarBarrierStr = string.Format("1.1,{0:0.000},{1:0.000},0.000", (e.PanXSpeed > 0 ? 1 : -1) * 1.5, (e.PanYSpeed > 0 ? 1 : -1) * 0.9);
                }
            }

            SwitcherOutXmlMsg.FinishChanges();

            // Here the grab is raised only when connected to the switcher view, whereas
            // LiveSetTBarCut and the preset path raise it every time they reach it.
            if (_connectedToSwitcherView)
                GrabTbar(new List<string> { "background" });

            DeferSaveToPreset();
        }
    }

    /// <summary>
    /// Raises TbarGrabbed with the given delegate names, and does nothing when there are no
    /// subscribers. A name containing an underscore first calls Switcher.DebuggerBreak, after which
    /// the event is still raised.
    /// </summary>
    public void GrabTbar(List<string> delegates)
    {
        if (delegates.Any(dsk => dsk.Contains('_'))){
            Switcher.DebuggerBreak();
        }
        if (TbarGrabbed != null)
        {
            var args = new TbarGrabbedEventArgs(delegates);
            TbarGrabbed(this, args);
        }
    }

    /// <summary>
    /// Raises TBarManuallyGrabbed only when a subscriber exists and the stored state really
    /// changes; the default false releases the grab. The stored flag is updated before the event
    /// and stays untouched when nobody subscribes.
    /// </summary>
    public void ManualGrabTbar(bool grab = false)
    {
        if (TBarManuallyGrabbed != null && TheSwitcherPaneData.TBarManuallyGrabbed != grab)
        {
            TheSwitcherPaneData.TBarManuallyGrabbed = grab;

            var args = new ManualTbarGrabbedEventArgs(grab);
            TBarManuallyGrabbed(this, args);
        }
    }

    public void OnNotifyViewToSave()
    {
        if (NotifyViewToSave != null)
            NotifyViewToSave(this, EventArgs.Empty);
    }

    /// <summary>
    /// A connected instance leaves mode handling to ModeChanged subscribers and does nothing
    /// without them; a disconnected instance recomputes its own mode through UpdateMode.
    /// </summary>
    private void OnModeChanged()
    {
        // strips & ME Model events are only raised in main switcher.
        // Controls act as if another instance is changing the mode.
        if (ModeChanged != null && ConnectedToSwitcherView)
            ModeChanged(this, EventArgs.Empty);
        else if (!ConnectedToSwitcherView)
            UpdateMode();
    }

    /// <summary>
    /// Mirrors OnModeChanged for FXMIXModel changes: only a disconnected instance recomputes its
    /// mode.
    /// </summary>
    private void FXMIXModel_ModeChanged(object sender, EventArgs e)
    {
        if (!ConnectedToSwitcherView)
            UpdateMode();
    }

    public void OnForcePresetSaveChanged()
    {
        if (ConnectedToSwitcherView && ForcePresetSaveChanged != null)
            ForcePresetSaveChanged(this, EventArgs.Empty);
    }

    internal void OnSwitcherPaneModeChanged(SimulatedInputNumChangedEventArgs e)
    {
        if (SwitcherPaneModeChanged != null)
            SwitcherPaneModeChanged(this, e);
    }

    internal void OnSwitcherPaneConfigurationModeChanged()
    {
        if (SwitcherPaneConfigurationModeChanged != null)
            SwitcherPaneConfigurationModeChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Recomputes the pane mode from the active flags and reconfigures the outgoing data to match.
    /// IsModeChanging stays true for the whole change bracket and is cleared only after
    /// FinishChanges.
    /// </summary>
    internal void UpdateMode()
    {
        SwitcherOutXmlMsg.BeginChanges();
        TheSwitcherPaneData.IsModeChanging = true;

        // The live set takes priority over the DSK, and with neither active the mode is
        // Background; an inactive live set with an active first DSK gives Dsk.
        SwitcherPaneMode = TheSwitcherPaneData.LiveSet.First().IsActive
            ? SwitcherConfigurationMode.LiveSet
            : TheSwitcherPaneData.DSKs.First().IsActive ? SwitcherConfigurationMode.Dsk : SwitcherConfigurationMode.Background;
        TheSwitcherPaneData.FXMIXModel.Mode = SwitcherPaneMode;

        SimulatedInputData sid = null;
        sid = TheSwitcherPaneData.OutSimInpData;

        if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
        {
            sid.BCKDDefaultEffect = "zoom";
            // Null arguments make LiveSet_InfoChanged treat this as an internal refresh, so it
            // applies the config and switches AUTO off without marking a manual load.
            LiveSet_InfoChanged(null, null);
            sid.BKGDTBarSwapAtEnd = false;

            if (Switcher.bFinishedLoading && !TheSwitcherPaneData.IsLoadingPreset)
                LoadRowOptPositioningPrevValues();
        }
        else
        {
            // Every non-live-set mode uses two sources.
            TheSwitcherPaneData.SourcesCount = 2;

            if (TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl != null)
            {
                // When the incoming bar sits at 1.0, program and preview are swapped, the outgoing
                // position and speed are zeroed, and a background value of 0.0 is sent to the
                // macro shortcut.
                if (TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl == 1.0)
                {
                    SwapProgPrevXML();
                    sid.BKGDTBarPositionDbl = 0.0;
                    sid.BKGDTBarSpeedDbl = 0.0;
                    // set the background ctrlval module value to zero
                    // for BLEND/Horizon, while switching from Me->Mi->Me with background fully PGM
                    // see IPDD-2374
                    shortCuts.SendShortcutToMacro(SwitcherName.ToString() + "_background_value", new ShortcutEventArgs() { ShortcutName = SwitcherName.ToString() + "_background_value", Value = 0.0 });
                }
            }

            sid.BCKDDefaultEffect = "fade";

            if (!TheSwitcherPaneData.IsLoadingPreset)
            {
                // The first DSK's transition effect is applied when it has a path; with no path
                // but a non-blank outgoing effect, the effect is cleared with empty strings.
                var dsk = TheSwitcherPaneData.DSKs.First();

                //IPDD-1315, transition effect path can be null when loading presets from older releases,  
                if (dsk.Transition.EffectPath != null)
                    UpdateBKGDEffect(dsk.Transition.EffectPath, dsk.Transition.AudioPathFwd, dsk.Transition.AudioPathRev);
                else if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(TheSwitcherPaneData.OutSimInpData.BCKDEffect))
                    UpdateBKGDEffect(string.Empty, string.Empty, string.Empty);

                if (Switcher.bLoadedAllSwitcherPreset)
                {
                    if (sid.BKGDTBarPositionDbl != 0.0)
                        sid.BKGDTBarPositionDbl = 0.0;
                }
            }

            sid.BKGDTBarSwapAtEnd = true;

            // After loading, the outgoing T-bar is reset to smoothing "0,0,0,0", fade, swap at
            // end, no auto direction and barrier "-1"; non-main instances also reload the default
            // row positioning values.
            if (Switcher.bFinishedLoading)
            {
                sid.BKGDTBarSmoothStr = "0,0,0,0";
                sid.BCKDDefaultEffect = "fade";
                sid.BKGDTBarSwapAtEnd = true;
                sid.BKGDTBarAutoDirn = false;
                sid.BKGDTBarBarrierStr = "-1";

                // For M, MD, we reset TBar Speed Settings
                if (!IsMain)
                    LoadRowOptPositioningDefaultValues();
            }
        }

        // Both run on every mode change; because IsModeChanging is still true here,
        // LockHiddenSourceCAndOrD returns without changes once loading has finished.
        LockHiddenSourceCAndOrD();
        ResetRowToggleABCD();

        SwitcherOutXmlMsg.FinishChanges();
        TheSwitcherPaneData.IsModeChanging = false;

        // With a positive VirtualInputIndex, the datalink is refreshed for every index from 0 up
        // to MaxLivesetSources - 1.
        if (VirtualInputIndex > 0)
        {
            for (var index = 0; index < Components.UI.Switcher.Entities.Versioning.MaxLivesetSources; index++)
                UpdateSwitcherDatalink(index);
        }

        // Only a disconnected instance raises SwitcherPaneModeChanged, while the
        // configuration-mode event is raised in every case.
        if (!ConnectedToSwitcherView)
            OnSwitcherPaneModeChanged(new SimulatedInputNumChangedEventArgs(TheSwitcherPaneData.iSimulatedInputNumber));
        OnSwitcherPaneConfigurationModeChanged();
    }

    /// <summary>
    /// Once all presets are loaded and the connection check passes, sets both row-toggle delegate
    /// flag states to 1 for every strip in the delegated-strip list; otherwise it does nothing.
    /// </summary>
    public void ResetRowToggleABCD()
    {
        if (Switcher.bLoadedAllSwitcherPreset && Components.UI.Switcher.Switcher.IsGeminiConnected)
        {
            // Following set operation causes gemini to turn off
            // ma_or_me_strip 4 dependencies -> redundant but it works
            MaMeGeminiDelegated.ForEach(strip =>
            {
                // Remove Look Ahead also, if any, in Mix - > Me* XML -> Mix cycle
                shortCuts.SetState(strip + "_select_rowtoggle_ac_delegate_flags", 1);
                shortCuts.SetState(strip + "_select_rowtoggle_bd_delegate_flags", 1);
            });
        }

    }

    /// <summary>
    /// Maintains the delegated-strip list from delegate feedback: a value containing ShortcutPrefix
    /// adds the strip, any other non-empty value removes it, and a null or empty value leaves the
    /// list unchanged. The strip is the part of the shortcut name before the first underscore, so
    /// "strip2_delegate" gives "strip2".
    /// </summary>
    private void OnGeminiStripDelegateStateChanged(object sender, FeedbackEventArgs e)
    {
        string stripDelegatedToSwitcher = (string)e.Value;
        // Make sure to identify the strip delegated from Ma Me to Gemini
        if (!string.IsNullOrEmpty(stripDelegatedToSwitcher))
        {
            // If the ma_or_me strip is same as shortcutprefix delegate,
            // add the strip name to list
            if (stripDelegatedToSwitcher.Contains(ShortcutPrefix))
            {
                MaMeGeminiDelegated.Add(e.ShortcutName.Split('_').FirstOrDefault());
            }
            else
            {
                MaMeGeminiDelegated.Remove(e.ShortcutName.Split('_').FirstOrDefault());
            }
        }
    }


    /// <summary>
    /// Sets Dsk mode, passes it on through OnModeChanged and schedules a preset save.
    /// </summary>
    void SelectBackgroundModeHandler(ICommandState commandState)
    {
        SwitcherPaneMode = SwitcherConfigurationMode.Dsk;
        OnModeChanged();
        DeferSaveToPreset();
    }

    /// <summary>
    /// Sets LiveSet mode, passes it on through OnModeChanged and schedules a preset save.
    /// </summary>
    void SelectEffectModeHandler(ICommandState commandState)
    {
        SwitcherPaneMode = SwitcherConfigurationMode.LiveSet;
        OnModeChanged();
        DeferSaveToPreset();
    }

    /// <summary>
    /// Compares the value with the current outgoing source A or B and refreshes the button state
    /// only on a real change. A source B change also relocks hidden sources C and D and schedules a
    /// save, while a source A change does not save here, and any other index is ignored.
    /// </summary>
    internal void CheckIfNeedToUpdateOutgoingSourceAOrSourceB(string Value, int iSourceIndex)
    {
        #region Instance Fields
        SimulatedInputData OutSimInpData;
        #endregion

        #region Instance Methods
        OutSimInpData = TheSwitcherPaneData.OutSimInpData;
        if (iSourceIndex == (int)SimulatedInputIDs.Source_A
        && !OutSimInpData.SourceASource.Equals(Value))
        {
            UpdateSwitBtnStateAndColorGrp(iSourceIndex);
        }
        else if (iSourceIndex == (int)SimulatedInputIDs.Source_B
        && !OutSimInpData.SourceBSource.Equals(Value))
        {
            UpdateSwitBtnStateAndColorGrp(iSourceIndex);

            // Update Me1, Me2, Me3 based on source A or source B change
            LockHiddenSourceCAndOrD();

            DeferSaveToPreset();
        }
        #endregion
    }
    #endregion
    #region ProcessRowInputNamedShortcutChanged()
    /// <summary>
    /// Wrapper that skips undo recording; a null column is ignored, and the save is deferred only
    /// after loading and when IgnoreSaving is false.
    /// </summary>
    private void ProcessRowInputShrCutChanged(string ShortcutName, string XASource, Column Col, bool IgnoreSaving)
    {
        if (Col != null)
        {
            ProcessRowInputShortcutChanged(ShortcutName, XASource, Col,
            false); // don't process undo-ridos

            if (!IgnoreSaving && Switcher.bFinishedLoading)
                DeferSaveToPreset();
        }
    }

    /// <summary>
    /// Same as ProcessRowInputShrCutChanged, except that undo and redo are recorded.
    /// </summary>
    private void ProcessRowInputNamedShrCutChanged(string ShortcutName, string XASource, Column Col, bool IgnoreSaving)
    {
        if (Col != null)
        {
            ProcessRowInputShortcutChanged(ShortcutName, XASource, Col,
            true); // process undo-redo

            if (!IgnoreSaving && Switcher.bFinishedLoading)
                DeferSaveToPreset();
        }
    }

    /// <summary>
    /// Routes a row-input shortcut to a source slot. Empty or whitespace names return at once;
    /// otherwise the column's SwitcherModuleId is written to the named source, button colour-group
    /// info is updated and a save is deferred. On the main instance, a source_a change outside
    /// undo, redo, preset load and import also queues an undo snapshot.
    /// </summary>
    private void ProcessRowInputShortcutChanged(string ShortcutName, string SourceName, Column Col, bool ProcessUndoRedo = true)
    {
        #region Instance Methods
        if (!ShortcutName.IsNOTNullOrEmptyOrEmptySpace() ||
            !SourceName.IsNOTNullOrEmptyOrEmptySpace())
            return;

        if (Col != null)
        {
            // This conditional check is added because VirtualInput Shortcut is coming
            // even though GP is trying to be in disabled(Active below the switcherbtn) state by clicking disabled switcher button
            if (!Components.UI.Switcher.Entities.Versioning.ReEntrancy_Enabled && !IsMain && Col.Type == ColumnType.VirtualInput)
                return;

            SwitcherOutXmlMsg.BeginChanges();
            SetSourceABCDOut(SourceName, Col.SwitcherModuleId);

            if (IsMain || ConnectedToSwitcherView || MEsHaveNotBeenExpanded())
            {
                if (MEsHaveNotBeenExpanded())
                {
                    // When Me is not opened, and a preset is loaded which contains vinputs, 
                    // keep track of sourceA and B .
                    UpdateSwitcherButtonColorGroupInfo(ShortcutName, Col.SwitcherModuleId);
                }
            }
            else
            {
                UpdateSwitcherButtonColorGroupInfo(ShortcutName, Col.SwitcherModuleId);
            }

            UpdateSwitcherButtonColorGroupInfo(ShortcutName, Col.SwitcherModuleId);

            SwitcherOutXmlMsg.FinishChanges();

            DeferSaveToPreset();

            if (Components.UI.Switcher.Entities.Versioning.SwitcherUndo && IsMain && SourceName.Equals("source_a") && ProcessUndoRedo &&
            !Undoing && !Redoing && !TheSwitcherPaneData.IsLoadingPreset && !TheSwitcherPaneData.IsImportingPreset)
            {
                // The snapshot is queued as a delegate rather than taken now; when it runs, it
                // waits synchronously for GetMaMEsCurrentPresetStateAsync, copies the result into
                // the shared urss field by field, then invokes _saveAction.
                SwitcherUndoRedoSaveMessages.Add(() =>
                {
                    var state = GetMaMEsCurrentPresetStateAsync().GetAwaiter().GetResult();
                    var saveStateA2 = new UndoRedoSaveState
                    {
                        URST = UndoRedoSaveState.UndoRedoSaveType.SaveA2,
                        SICT = SaveOriginatingFrom.MainSourceA,
                        PresetToSaveToUndoOrRedoStack = state
                    };

                    // structural copy
                    urss.URST = saveStateA2.URST;
                    urss.SICT = saveStateA2.SICT;
                    urss.PresetToSaveToUndoOrRedoStack = saveStateA2.PresetToSaveToUndoOrRedoStack;

                    _saveAction.Invoke();
                });
            }
        }
        #endregion
    }

    /// <summary>
    /// True only after loading has finished, before the ME tab has been opened for the first time,
    /// and when VirtualInputIndex is 1.
    /// </summary>
    private bool MEsHaveNotBeenExpanded() => !Switcher.bMETabOpenedFirstTime
           && Switcher.bFinishedLoading && VirtualInputIndex == 1;
    #endregion
    #region MethodYh
    public void SetSwitcherOutXmlID(string guid)
    {
        TheSwitcherPaneData.OutSimInpData.AddID(guid);
    }

    /// <summary>
    /// Writes SwitcherNum into the named outgoing slot, but only when the value differs.
    /// MaxLivesetSources makes higher slots follow lower ones: with 2, setting B also sets C and D,
    /// and C or D requests are ignored; with 3, setting C also sets D, and D requests are ignored.
    /// Changing A clears IsSwapping, and ProcessLookAheadCurrentDelegate runs on every call, even
    /// when nothing changed.
    /// </summary>
    public void SetSourceABCDOut(string XASource, string SwitcherNum)
    {
        #region Instance Fields
        SimulatedInputData OutSimInpData;
        #endregion

        #region Instance Methods
        if (!XASource.IsNOTNullOrEmptyOrEmptySpace())
        {
            Switcher.DebuggerBreak();
        }
        OutSimInpData = TheSwitcherPaneData.OutSimInpData;
        if (XASource.Equals("source_a")
        && !OutSimInpData.SourceASource.Equals(SwitcherNum))
        {
            //IPDD-1535: Self assignments are misleading during log analysis
            //this condition makes the log cleaner and are not necessary for lookAhead/Preview(as such)
            OutSimInpData.SourceASource = SwitcherNum;

            if (IsSwapping)
                IsSwapping = false;
        }
        else if (XASource.Equals("source_b")
        && !OutSimInpData.SourceBSource.Equals(SwitcherNum))
        {
            OutSimInpData.SourceBSource = SwitcherNum;
            if (Components.UI.Switcher.Entities.Versioning.MaxLivesetSources == 2)
            {
                OutSimInpData.SourceCSource = OutSimInpData.SourceBSource;
                OutSimInpData.SourceDSource = OutSimInpData.SourceBSource;
            }
        }
        else if (XASource.Equals("source_c") && Components.UI.Switcher.Entities.Versioning.MaxLivesetSources != 2 &&
            !OutSimInpData.SourceCSource.Equals(SwitcherNum))
        {
            OutSimInpData.SourceCSource = SwitcherNum;

            if (Components.UI.Switcher.Entities.Versioning.MaxLivesetSources == 3)
                OutSimInpData.SourceDSource = SwitcherNum;

        }
        else if (XASource.Equals("source_d") && Components.UI.Switcher.Entities.Versioning.MaxLivesetSources != 2 &&
            Components.UI.Switcher.Entities.Versioning.MaxLivesetSources != 3 &&
        !OutSimInpData.SourceDSource.Equals(SwitcherNum))
        {
            OutSimInpData.SourceDSource = SwitcherNum;
        }

        //fix for IPDD-1676
        ProcessLookAheadCurrentDelegate();
        #endregion
    }

    /// <summary>
    /// Copies the highest visible source into the hidden slots: with a maximum of 2, B goes into C
    /// and D; with 3, C goes into D; other maxima change nothing. After loading has finished, it
    /// returns early while a preset loads or the mode is changing, but before that it always runs.
    /// </summary>
    public void LockHiddenSourceCAndOrD()
    {
        var isInitializing = true;
        if (!Switcher.bFinishedLoading)
            isInitializing = false;

        if (isInitializing)
        {
            if (TheSwitcherPaneData.IsLoadingPreset || TheSwitcherPaneData.IsModeChanging)
                return;
        }

        var OutSimInpData = TheSwitcherPaneData.OutSimInpData;
        if (Components.UI.Switcher.Entities.Versioning.MaxLivesetSources == 2)
        {
            var SourceAsABCDOut = OutSimInpData.SourceBSource;
            OutSimInpData.SourceCSource = SourceAsABCDOut;
            OutSimInpData.SourceDSource = SourceAsABCDOut;
        }
        else if (Components.UI.Switcher.Entities.Versioning.MaxLivesetSources == 3)
        {
            var SourceAsABCDOut = OutSimInpData.SourceCSource;
            OutSimInpData.SourceDSource = SourceAsABCDOut;
        }
    }

    /// <summary>
    /// Returns the outgoing source for source_a through source_d, or an empty string for any other
    /// name.
    /// </summary>
    private object GetSourceABCDOut(string XASource)
    {
        if (!XASource.IsNOTNullOrEmptyOrEmptySpace())
        {
            Switcher.DebuggerBreak();
        }
        var OutSimInpData = TheSwitcherPaneData.OutSimInpData;
        if (XASource.Equals("source_a"))
            return OutSimInpData.SourceASource;
        else if (XASource.Equals("source_b"))
            return OutSimInpData.SourceBSource;
        else if (XASource.Equals("source_c"))
            return OutSimInpData.SourceCSource;
        else if (XASource.Equals("source_d"))
            return OutSimInpData.SourceDSource;

        return string.Empty;
    }

    /// <summary>
    /// Same lookup as GetSourceABCDOut, but it reads the incoming data, IncSimInpData.
    /// </summary>
    private object GetSourceABCDInc(string XASource)
    {
        if (!XASource.IsNOTNullOrEmptyOrEmptySpace())
        {
            Switcher.DebuggerBreak();
        }
        var OutSimInpData = TheSwitcherPaneData.IncSimInpData;
        if (XASource.Equals("source_a"))
            return OutSimInpData.SourceASource;
        else if (XASource.Equals("source_b"))
            return OutSimInpData.SourceBSource;
        else if (XASource.Equals("source_c"))
            return OutSimInpData.SourceCSource;
        else if (XASource.Equals("source_d"))
            return OutSimInpData.SourceDSource;

        return string.Empty;
    }
    #endregion
}
#endregion
#pragma warning restore CA1416, IDE2001, IDE1006, SA1635, CA2211, IDE0079, SA1121
