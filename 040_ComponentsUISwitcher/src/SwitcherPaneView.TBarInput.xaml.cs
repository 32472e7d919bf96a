/*
 * Turns mouse drags on the switcher pane's transition bar into new positions for the background
 * bar and up to four DSK bars, and sends each new value out through named shortcuts. Capturing the
 * mouse loads each overlay's direction and calls PrepareTBar, which records for each bar whether
 * it is delegated, whether it leads the group (first delegate) or closes it (last delegate), and
 * its starting position. Each mouse move turns vertical travel into a delta that SetTBarValue
 * applies to every delegated bar, starting with the background bar. Followers read the leader's
 * position, direction and limit flag from the shared TBarInfo state, so the leader has to be
 * updated before them. Losing capture resets the per-bar state and defers a preset save, and the
 * file also lays out the PreViz menu and comp button and forwards two copy shortcuts to the view
 * model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;

using Microsoft.Win32;

using Components.UI.Switcher.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Models;
using Components.UI.Controls;
using Components.UI.Config;
using Framework.UI.Localization;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Styles;
using System.Windows.Documents;
using System.Windows.Threading;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Interaction logic for SwitcherPaneView.xaml
    /// </summary>
    public sealed partial class SwitcherPaneView : BaseSwitcherPaneView, ISwitcherView
    {

        /// <summary>
        /// Starts a manual drag. It puts the pane data into drag mode and registers Main_TBar as
        /// the captured element so PreviewMouseMove sees a drag in progress. It then loads the
        /// current directions and takes a snapshot of the bar state with PrepareTBar. Nothing
        /// happens when no view model is attached.
        /// </summary>
        private void Tbar_GotMouseCapture(object sender, MouseEventArgs e)
        {
            // Leaves the capture event unhandled so it keeps routing to other listeners.
            e.Handled = false;

            if (m_ViewModel != null)
            {
                m_ViewModel.TheSwitcherPaneData.bDragModeEnabled = true;
                m_ViewModel.ManualGrabTbar(true);
                MouseCaptureHandler.SetCapturedElement(Main_TBar);

                // DskIndex follows the enumeration: with N overlays, slots 0 to N-1 hold their
                // directions and the appended null entry reads the ftb_direction state into slot
                // N. PrepareTBarForDskKey reads slot i-1 for DSK bar i.
                int DskIndex = -1;
                foreach (var item in OverlayDsks.Concat(new IDsk[] { null }))
                {
                    DskIndex++;
                    // The state key is the switcher name, an underscore, then the overlay's
                    // ShortcutPrefix (or "ftb") followed by "_direction".
                    string strGetState = this.m_ViewModel.SwitcherName.ToString() + "_" + (item == null ? "ftb_direction" : item.ShortcutPrefix + "_direction");

                    object state = this.m_ShortCuts.GetState(strGetState);
                    // A missing or non-int state leaves the direction already stored in that slot
                    // unchanged.
                    if (state is int)
                        _overlayDirections[DskIndex] = (int)state;


                }

                // This must run after the directions are loaded, because PrepareTBarForDskKey
                // copies them into each bar.
                PrepareTBar();
            }
        }


        /// <summary>
        /// Ends a drag. It leaves drag mode, releases capture, clears the mouse-down point and
        /// resets the per-bar state that PrepareTBar gathered.
        /// </summary>
        private void Tbar_LostMouseCapture(object sender, MouseEventArgs e)
        {

            e.Handled = true;
            if (m_ViewModel != null)
            {
               
                m_ViewModel.TheSwitcherPaneData.bDragModeEnabled = false;
                m_ViewModel.ManualGrabTbar(false);

                Main_TBar.Cursor = Cursors.SizeNS;
                MouseCaptureHandler.SetCapturedElement(null);
                // Without a mouse-down point, neither the drag-start test nor the in-drag branch
                // in PreviewMouseMove can fire until a new press sets one.
                m_mouseDownLocation = null;

                // This runs only when the first DSK entry is delegated. In Dsk mode, with the
                // background bar left at exactly 1, a manual TBar action runs and the full value 1
                // goes out through the background shortcut; during the drag SetTBarForBCKD sends
                // 0.999 instead. CheckTBarsDirection then runs.
                if (m_ViewModel.TheSwitcherPaneData.DSKs.First().IsDelegated)
                {
                  
                    if (SwitcherPaneMode == SwitcherConfigurationMode.Dsk
                     && _tBarsPosition.Count > 0
                     && _tBarsPosition[0].TBarPosition == 1)
                    {
                        m_ViewModel.OnManualTBar();
                        this.m_ShortCuts.TriggerShortcut(m_ViewModel.TheSwitcherPaneData.SwitcherName.ToString() + "_background_value", _tBarsPosition[0].TBarPosition);
                    }

                    SimulatedInputData.CheckTBarsDirection();
                }

                // Each bar is reset with Defaults so the next capture's PrepareTBar starts again
                // from default state.
                if (_tBarsPosition != null && _tBarsPosition.Count > 0)
                    _tBarsPosition.ForEach(tbarsPos => { tbarsPos.Defaults(); });
                this.DeferSaveToPreset();
                // Right-button dragging is switched off again; PreviewMouseMove counts a held
                // right button only while this flag is set.
                _convinceRightHandThatItsTheLeftHand = false;
            }
        }


        /// <summary>
        /// Marks PageUp, PageDown, Up and Down as handled so they never reach the bar's own key
        /// handling. These keys pass through only while exactly Control or exactly Shift is held,
        /// and presses of the Shift or Ctrl keys themselves are never eaten.
        /// </summary>
        private void Tbar_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyboardDevice.Modifiers != ModifierKeys.Control) &&
                (e.KeyboardDevice.Modifiers != ModifierKeys.Shift) &&
               (e.Key != Key.LeftShift) && (e.Key != Key.RightShift) &&
                (e.Key != Key.LeftCtrl) && (e.Key != Key.RightCtrl))
            {
                if (e.Key == Key.PageUp || e.Key == Key.PageDown)
                {
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Down || e.Key == Key.Up)
                {
                    e.Handled = true; // eat the tbar keydown events
                    return;
                }
            }
        }

        private void Tbar_PreviewKeyUp(object sender, KeyEventArgs e)
        {
        }

        private void Tbar_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Drives the drag. While nothing is captured, a left press becomes a drag only after the
        /// pointer moves more than 3 units from the mouse-down point on either axis. Once Main_TBar
        /// holds capture, or the right button is pressed with the right-button flag set, each move
        /// turns vertical travel into a bar delta.
        /// </summary>
        private void Tbar_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Marking every move as handled stops it from routing further.
            e.Handled = true;

            bool LeftMouseBtnDown = e.LeftButton == MouseButtonState.Pressed;
            bool RightMouseBtnDown = _convinceRightHandThatItsTheLeftHand && e.RightButton == MouseButtonState.Pressed;

            bool IsStartOpDrag = MouseCaptureHandler.GetCapturedElement() == null && LeftMouseBtnDown && Main_TBar != null;
            // Example: with the mouse-down point at (10, 50) and the pointer at (12, 54), the Y
            // gap of 4 exceeds 3 and the drag starts; at (12, 52) it would not.
            bool DragStarted = m_mouseDownLocation.HasValue && (3 < Math.Abs(m_mouseDownLocation.Value.X - e.GetPosition(Main_TBar).X) || 3 < Math.Abs(m_mouseDownLocation.Value.Y - e.GetPosition(Main_TBar).Y));
            bool IsInOpDrag = MouseCaptureHandler.GetCapturedElement() == Main_TBar && LeftMouseBtnDown && Main_TBar != null;

            if (IsStartOpDrag && DragStarted)
            {
                StartDragging(e.GetPosition(Main_TBar));
            }
            else if ((IsInOpDrag || RightMouseBtnDown) && m_mouseDownLocation.HasValue)
            {
                Point newPoint = e.GetPosition(Main_TBar);
                double MovefromPt = 0;

                // Only vertical travel counts, and moving down gives a positive delta because Y
                // grows downward.
                MovefromPt = newPoint.Y - m_mouseDownLocation.Value.Y;
                if (MovefromPt == 0) { return; }
                double movement = 0;

                // Covering the full bar range takes two bar heights of travel, or three when the
                // media pane is visible. Example: with ActualHeight 200, factor 2 and a range of 0
                // to 1, moving 40 units down gives 40 / 400 × 1 = 0.1.
                int factor = Switcher.MediaPane == Visibility.Visible ? 3 : 2;
                movement = ((MovefromPt / (Main_TBar.ActualHeight * factor)) * (Main_TBar.Maximum - Main_TBar.Minimum));
               
                // The updates to all delegated bars are placed between the begin-changes and
                // finish-changes shortcuts.
                m_ShortCuts.TriggerShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_BEGIN_CHANGES, new ShortcutEventArgs());
                SetTBarValue(movement);
                m_ShortCuts.TriggerShortcut(Components.UI.Shortcuts.Delegate.SWITCHER_FINISH_CHANGES, new ShortcutEventArgs());


                // On the normal path the mouse-down point moves to the current position, so the
                // next event measures only its own step and not the total since the press.
                if (PresentationSource.FromVisual(this) == null)
                {
                    // if the control is removed while it has the mouse captured we
                    // must release the mouse capture
                    StopDragging();
                }
                else m_mouseDownLocation = e.GetPosition((FrameworkElement)sender);
            }
            else if (Main_TBar.Cursor != Cursors.SizeNS)
            {
                // When no drag applies, the cursor goes back to the vertical resize shape.
                Main_TBar.Cursor = Cursors.SizeNS;
            }
        }

        /// <summary>
        /// Get the IsDelegated state, movement value and direction of each TBar before the drag operation started.
        /// </summary>
        private void PrepareTBar()
        {
            // Defaults all TBar positions
            _tBarsPosition.ForEach(tbarsPos => { tbarsPos.Defaults(); });

            //Get the Transitions that are selected on the DSK Keys (delegates)
            string SelectedDelegates = m_ViewModel.GetPipedSelectedDelegates();
            // Both strings come from the view model. The selected list is pipe-separated and is
            // later tested with Contains, so each bar is matched by a substring of its TBarName.
            string SelectedLastDelegates = m_ViewModel.GetLastSelectedTransDelegate();
            // When background is among the delegates and the outgoing data is in IsInRossMode, the
            // delegates are prepared again and any DSK for which
            // ShouldDskInRossModeAndInTransitionWithBackgroundBeRemoved returns true is dropped
            // from the list.
            if ((SelectedDelegates.Contains("background")) && m_ViewModel != null && m_ViewModel.TheSwitcherPaneData != null && m_ViewModel.TheSwitcherPaneData.OutSimInpData != null && m_ViewModel.TheSwitcherPaneData.OutSimInpData.IsInRossMode)
            {
                m_ViewModel.TheSwitcherPaneData.OutSimInpData.PrepareDelegatesInRegularModeAndRossMode(false);
                m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetRossModeForTakingOFF();
                //again prepare delegates to filter away dsks with mask off
                string CopyOfDelegates = SelectedDelegates;
                List<string> OpDelegates_To_Remove = new List<string>();

                // Skip(1) leaves the first piece of the list alone, so the leading entry is never
                // removed here.
                foreach (string del in CopyOfDelegates.Split('|', StringSplitOptions.None).Skip(1))
                {
                    if (m_ViewModel.TheSwitcherPaneData.OutSimInpData.ShouldDskInRossModeAndInTransitionWithBackgroundBeRemoved(del))
                    {
                        OpDelegates_To_Remove.Add(del);
                    }
                }
                // Removal uses string Replace, after which doubled separators are merged and the
                // last delegate is taken again from the result. Example: removing B from "A|B|C"
                // gives "A||C", merging gives "A|C", and the last delegate becomes "C".
                OpDelegates_To_Remove.ForEach(sad => CopyOfDelegates = CopyOfDelegates.Replace(sad, string.Empty));
                SelectedDelegates = ControlsHelper.TrimEnd(CopyOfDelegates.Replace("||", "|"), "|");
                SelectedLastDelegates = SelectedDelegates.Split('|', StringSplitOptions.None).ToList().Last();
            }

            // Slot 0 is the background bar. When it is selected it always acts as the first
            // delegate with direction 1, and it publishes its starting position to TBarInfo for
            // the DSK bars to compare against.
            if (SelectedDelegates.Contains(_tBarsPosition[0].TBarName))
            {
                _tBarsPosition[0].Is1stDelegated = true;
                _tBarsPosition[0].IsDelegated = true;
                _tBarsPosition[0].Direction = 1;
                TBarInfo.Get1stDelegatedDirection = 1;
                _tBarsPosition[0].IsTBarPositionEqualTo1stDelegated = null;
                _tBarsPosition[0].IsLastDelegate = SelectedLastDelegates.Contains(_tBarsPosition[0].TBarName);
                _tBarsPosition[0].TBarPosition = m_ViewModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.Value;
                TBarInfo.TBarPositionFor1stDelegate = _tBarsPosition[0].TBarPosition;
            }
            // The first delegate DSK is prepared ahead of the others so followers compare against its position.
            string SelectedFSTDelegate = m_ViewModel.GetFirstSelectedTransDelegate();
            // The leader is prepared twice, once in this loop and again in the checks below.
            for (int i = 1; i <= 4; i++)
            {
                if (SelectedDelegates.Contains(_tBarsPosition[i].TBarName) && SelectedFSTDelegate.Contains(_tBarsPosition[i].TBarName))
                    PrepareTBarForDskKey(i);
            }
            // Each selected DSK bar is prepared in slot order 1 to 4; unselected bars keep the
            // defaults set at the top.
            if (SelectedDelegates.Contains(_tBarsPosition[1].TBarName))
            {
                PrepareTBarForDskKey(1);
            }
            if (SelectedDelegates.Contains(_tBarsPosition[2].TBarName))
            {
                PrepareTBarForDskKey(2);
            }
            if (SelectedDelegates.Contains(_tBarsPosition[3].TBarName))
            {
                PrepareTBarForDskKey(3);
            }
            if (SelectedDelegates.Contains(_tBarsPosition[4].TBarName))
            {
                PrepareTBarForDskKey(4);
            }
        }

        /// <summary>
        /// Fills slot DskKeyIndex (1 to 4) for a delegated DSK. It sets the leader and
        /// last-delegate flags by substring match, the direction from
        /// _overlayDirections[DskKeyIndex - 1], and the current position from the incoming data.
        /// </summary>
        private void PrepareTBarForDskKey(int DskKeyIndex)
        {
            //Get the Transitions that are selected on the DSK Keys (delegates)
            string SelectedFSTDelegate = m_ViewModel.GetFirstSelectedTransDelegate();
            string SelectedLastDelegates = m_ViewModel.GetLastSelectedTransDelegate();

            _tBarsPosition[DskKeyIndex].Is1stDelegated = SelectedFSTDelegate.Contains(_tBarsPosition[DskKeyIndex].TBarName);
            _tBarsPosition[DskKeyIndex].IsDelegated = true;
            _tBarsPosition[DskKeyIndex].IsLastDelegate = SelectedLastDelegates.Contains(_tBarsPosition[DskKeyIndex].TBarName);
            _tBarsPosition[DskKeyIndex].Direction = _overlayDirections[DskKeyIndex - 1];
            _tBarsPosition[DskKeyIndex].TBarPosition = m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(DskKeyIndex);

            // A leader publishes its position and direction to TBarInfo. A follower instead
            // records whether it starts exactly level with the leader, which later makes
            // SetTBarForDskKey lock it to the leader. That follower read uses
            // TBarPositionFor1stDelegate.Value, so a leader position must already be stored.
            if (_tBarsPosition[DskKeyIndex].Is1stDelegated)
            {
                TBarInfo.TBarPositionFor1stDelegate = _tBarsPosition[DskKeyIndex].TBarPosition;
                TBarInfo.Get1stDelegatedDirection = _tBarsPosition[DskKeyIndex].Direction;
            }
            else
            {
                _tBarsPosition[DskKeyIndex].IsTBarPositionEqualTo1stDelegated = _tBarsPosition[DskKeyIndex].TBarPosition == TBarInfo.TBarPositionFor1stDelegate.Value;
            }
        }


        /// <summary>
        /// Calculates and sets the value to Background tBar and other overlay Tbars.
        /// </summary>
        /// <param name="movement">delta value to be added the current tbar value</param>
        private void SetTBarValue(double movement)
        {
            // Nothing moves until PrepareTBar has stored a leader position. Bars update in a fixed
            // order, background first and then DSK 1 to 4, so a leader in a lower slot updates
            // TBarInfo before its followers read it during the same move.
            if (_tBarsPosition == null || _tBarsPosition.Count == 0 || !TBarInfo.TBarPositionFor1stDelegate.HasValue) { return; }
            if (_tBarsPosition[0].IsDelegated)
            {
                SetTBarForBCKD(movement);
            }
            if (_tBarsPosition[1].IsDelegated)
            {
                SetTBarForDskKey(1, movement);
            }
            if (_tBarsPosition[2].IsDelegated)
            {
                SetTBarForDskKey(2, movement);
            }
            if (_tBarsPosition[3].IsDelegated)
            {
                SetTBarForDskKey(3, movement);
            }
            if (_tBarsPosition[4].IsDelegated)
            {
                SetTBarForDskKey(4, movement);
            }
        }

        /// <summary>
        /// Applies the delta to the background bar and clamps it to 0..1. The shared
        /// Has1stDelegateReachedLimit flag has three states: null while the leader is inside the
        /// range, false when it has just been clamped, and true once the last delegate has handled
        /// that clamp. From then on, further pushes past an end return early and send nothing.
        /// </summary>
        private void SetTBarForBCKD(double movement)
        {
            // Anything above 0.999 snaps to 1. Example: position 0.95 plus movement 0.1 gives
            // 1.05, so the bar becomes 1 and both flags become false.
            if (_tBarsPosition[0].TBarPosition + movement > 0.999)
            {
                _tBarsPosition[0].TBarPosition = 1;
                if (TBarInfo.Has1stDelegateReachedLimit.HasValue && TBarInfo.Has1stDelegateReachedLimit.Value) { return; }
                TBarInfo.Has1stDelegateReachedLimit = false;
                _tBarsPosition[0].HasReachedLimit = false;
            }
            else if (_tBarsPosition[0].TBarPosition + movement < 0)
            {
                _tBarsPosition[0].TBarPosition = 0;
                if (TBarInfo.Has1stDelegateReachedLimit.HasValue && TBarInfo.Has1stDelegateReachedLimit.Value) { return; }
                TBarInfo.Has1stDelegateReachedLimit = false;
                _tBarsPosition[0].HasReachedLimit = false;
            }
            else
            {
                // Inside the range the delta is added and both limit flags return to null, which
                // allows movement again at either end.
                _tBarsPosition[0].TBarPosition = _tBarsPosition[0].TBarPosition + movement;
                TBarInfo.Has1stDelegateReachedLimit = null;
                _tBarsPosition[0].HasReachedLimit = null;
            }

            TBarInfo.TBarPositionFor1stDelegate = _tBarsPosition[0].TBarPosition;

            // The bar's own flag moves from false (just clamped) to true; null stays null.
            if (_tBarsPosition[0].HasReachedLimit == false)
                _tBarsPosition[0].HasReachedLimit = true;


            // GrabTbar receives a one-item list naming only this bar.
            _grabTBarList.Clear();
            _grabTBarList.Add(_tBarsPosition[0].TBarName);
            m_ViewModel.GrabTbar(_grabTBarList);
            // LiveSet mode writes the position to the first LiveSet entry instead of sending a
            // shortcut. Otherwise a position of 1 goes out as 0.999 through the background value
            // shortcut, and Tbar_LostMouseCapture can send the full 1 on release.
            if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
            {
                m_ViewModel.TheSwitcherPaneData.LiveSet.First().TransitionPosition = _tBarsPosition[0].TBarPosition;
            }
            else if (_tBarsPosition[0].TBarPosition == 1)
            {
                this.m_ShortCuts.TriggerShortcut(m_ViewModel.TheSwitcherPaneData.SwitcherName.ToString() + "_background_value", 0.999);
            }
            else if (_tBarsPosition[0].TBarPosition != 1)
            {
                this.m_ShortCuts.TriggerShortcut(m_ViewModel.TheSwitcherPaneData.SwitcherName.ToString() + "_background_value", _tBarsPosition[0].TBarPosition);
            }
            // When this bar closes the delegate group, a clamp still marked false is raised to
            // true, which blocks followers and further pushes on later moves.
            if (_tBarsPosition[0].IsLastDelegate && TBarInfo.Has1stDelegateReachedLimit == false)
            {
                TBarInfo.Has1stDelegateReachedLimit = true;
            }
        }

        /// <summary>
        /// Applies the delta to DSK bar DskKeyIndex. Followers stop once TBarInfo reports the
        /// leader as pinned and handled. The delta is flipped for a bar whose direction differs
        /// from the leader's, and forced toward 0 for a DSK listed as InRossMode_IsNormalTakingOff.
        /// </summary>
        private void SetTBarForDskKey(int DskKeyIndex, double movement)
        {
            if (!_tBarsPosition[DskKeyIndex].Is1stDelegated && TBarInfo.Has1stDelegateReachedLimit.GetValueOrDefault())
            {
                return;
            }

            // Example: a delta of 0.1 becomes -0.1 when this bar's direction differs from
            // TBarInfo.Get1stDelegatedDirection. Direction.Value requires a direction set by
            // PrepareTBarForDskKey.
            int currentDskDirection = _tBarsPosition[DskKeyIndex].Direction.Value;
            if (currentDskDirection != TBarInfo.Get1stDelegatedDirection)
                movement = -movement;

            // The index is checked against the list's length first. The taking-off state uses the
            // negative magnitude whatever sign the direction check left.
            if (m_ViewModel.TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode != null && DskKeyIndex < m_ViewModel.TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.Count && m_ViewModel.TheSwitcherPaneData.OutSimInpData.ListOfDsksInRossMode.ElementAt(DskKeyIndex) == RossMode.InRossMode_IsNormalTakingOff)
            {
                movement = -Math.Abs(movement);
            }

            // A follower that started level with the leader copies the leader's current position
            // and ignores the delta, so the two move together.
            if (!_tBarsPosition[DskKeyIndex].Is1stDelegated && _tBarsPosition[DskKeyIndex].IsTBarPositionEqualTo1stDelegated.GetValueOrDefault())
            {
                _tBarsPosition[DskKeyIndex].TBarPosition = TBarInfo.TBarPositionFor1stDelegate.Value;
            }
            else if (_tBarsPosition[DskKeyIndex].TBarPosition + movement > 0.999)
            {
                // The clamp branches mirror SetTBarForBCKD, but they also return when this bar's
                // own flag is already true. A bar pinned at an end therefore sends no further
                // values until a move brings it back inside the range.
                if (_tBarsPosition[DskKeyIndex].Is1stDelegated && TBarInfo.Has1stDelegateReachedLimit.GetValueOrDefault())
                {
                    return;
                }

                if (_tBarsPosition[DskKeyIndex].HasReachedLimit.GetValueOrDefault())
                    return;

                _tBarsPosition[DskKeyIndex].TBarPosition = 1;
                _tBarsPosition[DskKeyIndex].HasReachedLimit = false;
            }
            else if (_tBarsPosition[DskKeyIndex].TBarPosition + movement < 0)
            {
                if (_tBarsPosition[DskKeyIndex].Is1stDelegated && TBarInfo.Has1stDelegateReachedLimit.GetValueOrDefault())
                {
                    return;
                }

                if (_tBarsPosition[DskKeyIndex].HasReachedLimit.GetValueOrDefault())
                    return;

                _tBarsPosition[DskKeyIndex].TBarPosition = 0;
                _tBarsPosition[DskKeyIndex].HasReachedLimit = false;
            }
            else
            {
                // A move inside the range clears this bar's flag and, for a leader, the shared
                // flag too.
                _tBarsPosition[DskKeyIndex].TBarPosition = _tBarsPosition[DskKeyIndex].TBarPosition + movement;
                if (_tBarsPosition[DskKeyIndex].Is1stDelegated)
                    TBarInfo.Has1stDelegateReachedLimit = null;
                _tBarsPosition[DskKeyIndex].HasReachedLimit = null;
            }

            // A leader publishes its new position and passes a fresh clamp (false) on to the
            // shared flag, so followers and the last delegate can see it.
            if (_tBarsPosition[DskKeyIndex].Is1stDelegated)
            {
                TBarInfo.TBarPositionFor1stDelegate = _tBarsPosition[DskKeyIndex].TBarPosition;
                if (_tBarsPosition[DskKeyIndex].HasReachedLimit == false)
                    TBarInfo.Has1stDelegateReachedLimit = false;
            }

            if (_tBarsPosition[DskKeyIndex].HasReachedLimit == false)
                _tBarsPosition[DskKeyIndex].HasReachedLimit = true;

            _grabTBarList.Clear();
            _grabTBarList.Add(_tBarsPosition[DskKeyIndex].TBarName);
            m_ViewModel.GrabTbar(_grabTBarList);
            // The value goes to the DSK at the same index in TheSwitcherPaneData.DSKs, under its
            // LayerPrefix plus "_value". When DSKs has no element at that index nothing is sent,
            // though the bar position is still stored.
            var OpDsk = m_ViewModel.TheSwitcherPaneData.DSKs.Count() > DskKeyIndex ? m_ViewModel.TheSwitcherPaneData.DSKs.ElementAt(DskKeyIndex) : null;
            if (OpDsk != null)
            {
                this.m_ShortCuts.TriggerShortcut(OpDsk.LayerPrefix.ToString() + "_value", _tBarsPosition[DskKeyIndex].TBarPosition);
            }

            // This is the same last-delegate promotion as in SetTBarForBCKD.
            if (_tBarsPosition[DskKeyIndex].IsLastDelegate && TBarInfo.Has1stDelegateReachedLimit == false)
            {
                TBarInfo.Has1stDelegateReachedLimit = true;
            }
        }


        /// <summary>
        /// Places the PreViz menu and the comp toggle button in grid columns 0 to 2. The button
        /// either fills all three columns or sits in column 2 beside the menu, depending on
        /// CompWithKeys, the pane type, the Dsk configuration mode and Versioning.ShowPrevizTab.
        /// </summary>
        private void CompPreVizAction()
        {
            /* MENU */
            if (this.m_ViewModel.TheSwitcherPaneData.CompWithKeys)
            {
                // With CompWithKeys the button's content is left as it is; only the branches
                // further down set it to the localized PresetAllCaps text.
                if (this.m_ViewModel.SwitcherPaneType == eSwitcherPaneType.PreViz)
                {
                    PrevizMenu.Visibility = Visibility.Collapsed;
                    CompTglBtn.Visibility = Visibility.Visible;

                    CompTglBtn.SetValue(Grid.ColumnProperty, 0);
                    CompTglBtn.SetValue(Grid.ColumnSpanProperty, 3);
                }
                else if (Versioning.ShowPrevizTab)
                {
                    // Here the button keeps its current visibility, and only its column changes.
                    PrevizMenu.Visibility = Visibility.Visible;

                    CompTglBtn.SetValue(Grid.ColumnProperty, 2);
                    CompTglBtn.SetValue(Grid.ColumnSpanProperty, 1);
                }
                else
                {
                    PrevizMenu.Visibility = Visibility.Collapsed;
                    CompTglBtn.Visibility = Visibility.Visible;

                    CompTglBtn.SetValue(Grid.ColumnProperty, 0);
                    CompTglBtn.SetValue(Grid.ColumnSpanProperty, 3);
                }
            }
            else
            {

                /* COMP BUTTON */
                if (this.m_ViewModel.SwitcherPaneType == eSwitcherPaneType.PreViz)
                {

                    PrevizMenu.Visibility = Visibility.Collapsed;

                    CompTglBtn.Content = LocalizedString.GetStringResource("PresetAllCaps");
                    CompTglBtn.Visibility = Visibility.Visible;

                    CompTglBtn.SetValue(Grid.ColumnProperty, 0);
                    CompTglBtn.SetValue(Grid.ColumnSpanProperty, 3);

                    // A PreViz pane in Dsk mode hides the button after setting it up, which leaves
                    // neither control visible.
                    if (this.m_ViewModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                        CompTglBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (this.m_ViewModel.TheSwitcherPaneData.SwitcherPaneMode != SwitcherConfigurationMode.Dsk)
                    {

                        if (Versioning.ShowPrevizTab)
                        {
                            PrevizMenu.Visibility = Visibility.Visible;
                            PrevizMenu.SetValue(Grid.ColumnSpanProperty, 1);

                            CompTglBtn.Content = LocalizedString.GetStringResource("PresetAllCaps");
                            CompTglBtn.Visibility = Visibility.Visible;

                            CompTglBtn.SetValue(Grid.ColumnProperty, 2);
                            CompTglBtn.SetValue(Grid.ColumnSpanProperty, 1);
                        }
                        else
                        {
                            PrevizMenu.Visibility = Visibility.Collapsed;
                            CompTglBtn.Content = LocalizedString.GetStringResource("PresetAllCaps");
                            CompTglBtn.Visibility = Visibility.Visible;

                            CompTglBtn.SetValue(Grid.ColumnProperty, 0);
                            CompTglBtn.SetValue(Grid.ColumnSpanProperty, 3);
                        }
                    }
                    else
                    {
                        // In Dsk mode with the PreViz tab shown, the menu spans all three columns
                        // and the button is hidden.
                        if (Versioning.ShowPrevizTab)
                        {
                            PrevizMenu.Visibility = Visibility.Visible;
                            PrevizMenu.SetValue(Grid.ColumnSpanProperty, 3);
                            CompTglBtn.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            PrevizMenu.Visibility = Visibility.Collapsed;
                            CompTglBtn.Content = LocalizedString.GetStringResource("PresetAllCaps");
                            CompTglBtn.Visibility = Visibility.Visible;

                            CompTglBtn.SetValue(Grid.ColumnProperty, 0);
                            CompTglBtn.SetValue(Grid.ColumnSpanProperty, 3);
                        }
                    }
                }
            }
        }

        #region SHORTCUT EVENTS
        /// <summary>
        /// Shortcut handler that hands off to the view model's SendToPreViz.
        /// </summary>
        public void OnCopyMAME2PreViz(object sender, ShortcutEventArgs e)
        {
            this.m_ViewModel.SendToPreViz();
        }

        /// <summary>
        /// Shortcut handler that runs the view model's PreVizTAKE.
        /// </summary>
        public void OnCopyPreViz2MAME(object sender, ShortcutEventArgs e)
        {
            this.m_ViewModel.PreVizTAKE();
        }

        private void OnShortcutCSSHIFTChanged(object sender, ShortcutEventArgs e)
        {

        }

        private void OnShortcutCSCTRLChanged(object sender, ShortcutEventArgs e)
        {

        }



        #endregion

    }
}
