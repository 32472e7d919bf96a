/*
 * Keeps a switcher pane's source buttons and transition bars (T-bars) in step with simulated input
 * data and with the user's mouse. Two change handlers drop events from a SimulatedInputData of
 * another virtual index and then route each changed key. Source keys refresh a button row through
 * UpdateSwitcherButton, and position keys go to the per-layer T-bar handlers. Those handlers queue
 * work onto the UI thread, where DSK_TBar_Changed moves the layer progress bar and the main T-bar.
 * The mouse handlers share m_mouseDownLocation and a right-button flag to track capture of
 * Main_TBar.
 */
#region .NET Namespaces

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

#region Component Namespaces by FullName

using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Switcher.Models;

using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Switcher.Interfaces;
using Components.UI.VideoControls.Interfaces;
using Point = System.Windows.Point;


#endregion



namespace Components.UI.Switcher
{
    public sealed partial class SwitcherPaneView : BaseSwitcherPaneView
    {

        #region Traditional OnSwitcherSourcesChanged methods and filters
       

        /// <summary>
        /// Each key is tested on its own rather than in an else-if chain, so one event can refresh
        /// several button rows and T-bars at once.
        /// </summary>
        private void IncSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
        {
          
          SimulatedInputData theSender = sender as SimulatedInputData;
          // When the sender is not a SimulatedInputData, theSender is null and the index filter is
          // skipped, so the event is processed.
          if (theSender != null && theSender.VirtualIndex != this.VirtualInputIndex)
            return;


          Dictionary<eSimInpDataChanged, IValueWrapper> Current = e.DataChanged;
          // Previous is read only for the background speed check near the end, which needs both
          // the old and the new value.
          Dictionary<eSimInpDataChanged, IValueWrapper> Previous = e.PreviousData;


          #region Middle Row V+A Source Buttons
          ValueWrapper<string> aSource;
          if (Current.TryGetWrappedValue(eSimInpDataChanged.SourceASource, out aSource))
          {
            string selection = aSource.Value;

            const int iRow = (int)SwticherModuleIdRow.A;

            // With IP sources the module id is resolved to a column by UpdateSwitcherButton;
            // otherwise the raw selection is handed to UpdateSwitcherButtonUIByIndex.
            if (Switcher.IPSourcesExist)
              UpdateSwitcherButton(selection, iRow);
            else
              UpdateSwitcherButtonUIByIndex(selection, iRow);

            // In simple mode the background toggle control is not touched. Otherwise the row
            // selection is written to its model on the UI thread, and skipped if the control or
            // its model is null.
            if (!IsSimple)
            {
              Framework.UI.NetUtilities.InvokeIfNecessary(() =>
              {
                if (null != LiveSet_BKGD_Toggle_Control && null != LiveSet_BKGD_Toggle_Control.Model)
                {
                  LiveSet_BKGD_Toggle_Control.Model.RowASelection = selection;
                }
              });
            }
          }

          if (Current.TryGetWrappedValue(eSimInpDataChanged.SourceBSource, out aSource))
          {
            string selection = aSource.Value;

            const int iRow = (int)SwticherModuleIdRow.B;
            if (Switcher.IPSourcesExist)
              UpdateSwitcherButton(selection, iRow);
            else
              UpdateSwitcherButtonUIByIndex(selection, iRow);

            if (!IsSimple)
            {
              Framework.UI.NetUtilities.InvokeIfNecessary(() =>
              {
                if (null != LiveSet_BKGD_Toggle_Control && null != LiveSet_BKGD_Toggle_Control.Model)
                {
                  LiveSet_BKGD_Toggle_Control.Model.RowBSelection = selection;
                }
              });
            }
          }
          #endregion



          #region Bottom Row DSK Source Buttons (IPs)
          // Rows C and D always go through UpdateSwitcherButton whatever IPSourcesExist says, and
          // their active indicator is cleared afterwards.
          if (Current.TryGetWrappedValue(eSimInpDataChanged.SourceCSource, out aSource))
          {
            string selection = aSource.Value;

            const int iRow = (int)SwticherModuleIdRow.C;

            UpdateSwitcherButton(selection, iRow);
            ClearActiveIndicatiorSwitcherBtn(iRow);
          }

          if (Current.TryGetWrappedValue(eSimInpDataChanged.SourceDSource, out aSource))
          {
            string selection = aSource.Value;

            const int iRow = (int)SwticherModuleIdRow.D;

            UpdateSwitcherButton(selection, iRow);
            ClearActiveIndicatiorSwitcherBtn(iRow);
          }
          #endregion

          #region TransitionBar runtime Code.

          ValueWrapper<string> PositionStr;
          if (Current.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarPos, out PositionStr))
          {
            string theNewPosition = PositionStr.Value;
            if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(theNewPosition))
            {
              // Note: Comma separated pair for TBar Positions
              double theNewValue = Convert.ToDouble(theNewPosition.Split(',')[0], CultureInfo.InvariantCulture);
              BKGDTBarChanged(theNewValue);
              DeferSaveToPreset();
            }
          }

          ValueWrapper<double> doublePosition;
          if (Current.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarPos, out doublePosition))
          {
            // DSK and FTB positions arrive as doubles rather than strings. A preset save is
            // requested here and again inside the UI-thread handler that the value is passed to.
            double? theNewValue = doublePosition.Value;
            DSK1TBarChanged(theNewValue.Value);
            DeferSaveToPreset();
          }
          if (Current.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarPos, out doublePosition))
          {
            double? theNewValue = doublePosition.Value;
            DSK2TBarChanged(theNewValue.Value);
            DeferSaveToPreset();
          }
          if (Current.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarPos, out doublePosition))
          {
            double? theNewValue = doublePosition.Value;
            DSK3TBarChanged(theNewValue.Value);
            DeferSaveToPreset();
          }
          if (Current.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarPos, out doublePosition))
          {
            double? theNewValue = doublePosition.Value;
            DSK4TBarChanged(theNewValue.Value);
            DeferSaveToPreset();
          }

          if (Current.TryGetWrappedValue(eSimInpDataChanged.FtbTBarPos, out doublePosition))
          {
            double? theNewValue = doublePosition.Value;
            FTBTBarChanged(theNewValue.Value);
            DeferSaveToPreset();
          }
          #endregion

          #region MiddleColumnButtons
          ValueWrapper<string> aValFromCurrent;
          ValueWrapper<string> aValFromPrevious;

          #region BackGround Layer
          // Runs only when the background speed key is in both the current and the previous data,
          // and only in Dsk mode.
          if ((Current.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out aValFromCurrent)) &&
            (Previous.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out aValFromPrevious)))
          {
            string cval = aValFromCurrent.Value;
            string pval = aValFromPrevious.Value;

            if (m_ViewModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
            {
              // Either value may be a comma pair or a single number, and only the first part
              // counts. For example, previous "0.4,0.4" and current "0" give 0.4 and 0.0, which
              // re-shows the current button page.
              double doublecurr = Convert.ToDouble((cval.Contains(",")) ? cval.Split(',')[0] : cval, CultureInfo.InvariantCulture);
              double double_prev = Convert.ToDouble((pval.Contains(",")) ? pval.Split(',')[0] : pval, CultureInfo.InvariantCulture);

              // An exact compare with 0.0, so only a change from a non-zero value to exactly zero
              // triggers the page refresh.
              if (doublecurr == 0.0 && double_prev != 0.0)
              {
                // Back into the middle area
                ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage, true);
              }
            }
          }
          #endregion
          #endregion         
          

        }

        /// <summary>
        /// Unlike the first handler, the keys are tested in an else-if chain, so at most one row
        /// (A, B, C, then D, in that order) is refreshed per event. It has no T-bar or toggle
        /// handling, and rows A and B always resolve through UpdateSwitcherButton.
        /// </summary>
        private void OutSimInpData_SimulatedInputDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
        {

          SimulatedInputData theSender = sender as SimulatedInputData;
          if (theSender != null && theSender.VirtualIndex != this.VirtualInputIndex)
            return;
        
          Dictionary<eSimInpDataChanged, IValueWrapper> Current = e.DataChanged;
          

       
         
          #region Middle Row V+A Source Buttons
          ValueWrapper<string> aSource;
          if (Current.TryGetWrappedValue(eSimInpDataChanged.SourceASource, out aSource))
          {
            string SwitcherModuleId = aSource.Value;
            const int SwitcherBtnRowIndex = (int)SwticherModuleIdRow.A;
              UpdateSwitcherButton(SwitcherModuleId, SwitcherBtnRowIndex);
          }

          else if (Current.TryGetWrappedValue(eSimInpDataChanged.SourceBSource, out aSource))
          {
            string SwitcherModuleId = aSource.Value;
            const int SwitcherBtnRowIndex = (int)SwticherModuleIdRow.B;
              UpdateSwitcherButton(SwitcherModuleId, SwitcherBtnRowIndex);
          }
          #endregion



          #region Bottom Row DSK Source Buttons (IPs)
          else if (Current.TryGetWrappedValue(eSimInpDataChanged.SourceCSource, out aSource))
          {
            string SwitcherModuleId = aSource.Value;
            const int SwitcherBtnRowIndex = (int)SwticherModuleIdRow.C;
            UpdateSwitcherButton(SwitcherModuleId, SwitcherBtnRowIndex);
          }

          else if (Current.TryGetWrappedValue(eSimInpDataChanged.SourceDSource, out aSource))
          {
            string SwitcherModuleId = aSource.Value;
            const int SwitcherBtnRowIndex = (int)SwticherModuleIdRow.D;
            UpdateSwitcherButton(SwitcherModuleId, SwitcherBtnRowIndex);
          }
          #endregion
      
        }
        #endregion






        /// <summary>
        /// Looks up the column for the module id and falls back to the column named "black" when
        /// none matches. It then redraws that row on the current button page. If "black" is also
        /// missing, a null column is passed on.
        /// </summary>
        private void UpdateSwitcherButton(string SwitcherModuleId, int SwitcherBtnRowIndex)
        {
          Column theDesiredColumn = m_ColumnList.GetColumnByInternalSwitcherModuleId(SwitcherModuleId);
          if (null == theDesiredColumn)
          {
            // Black is the default.
            theDesiredColumn = m_ColumnList.GetColumnByName("black");
          }

          // Update the menu;
          ShowSwitcherBtnPageII(Switcher.SwitcherBtnCurrentPage, SwitcherBtnRowIndex, theDesiredColumn);

        }

        /// <summary>
        /// These public event handlers unwrap the new position and forward it to the private double
        /// overload of the same name.
        /// </summary>
        public void BKGD_TBar_Changed( object sender, PositionValueEventArgs e)
        {
          BKGDTBarChanged(e.dNewValue);
        }

        public void DSK1TBarChanged(object sender, PositionValueEventArgs e)
        {
          DSK1TBarChanged(e.dNewValue);
        }

        public void DSK2TBarChanged(object sender, PositionValueEventArgs e)
        {
          DSK2TBarChanged(e.dNewValue);
        }

        public void DSK3TBarChanged(object sender, PositionValueEventArgs e)
        {
          DSK3TBarChanged(e.dNewValue);
        }

        public void DSK4TBarChanged(object sender, PositionValueEventArgs e)
        {
          DSK4TBarChanged(e.dNewValue);
        }

        public void FTBTBarChanged(object sender, PositionValueEventArgs e)
        {
          FTBTBarChanged(e.dNewValue);
        }

        /// <summary>
        /// Each key is compared with the pane's shortcut names in a fixed order and only the first
        /// match is applied; keys matching none are ignored. For example, a pair of the DSK2
        /// shortcut name and 0.3 calls DSK2TBarChanged(0.3).
        /// </summary>
        public void SetTBarVisuals(params KeyValuePair<string,double>[] plist)
        {
          
          foreach (var kv in plist)
          {
            string key = kv.Key;
            double val = kv.Value;

            if (m_ViewModel.TheSwitcherPaneData.BKGD_DSK_ShortCutName.Equals(key))
              BKGDTBarChanged(val);
            else if (m_ViewModel.TheSwitcherPaneData.DSK1_DSK_ShortCutName.Equals(key))
              DSK1TBarChanged(val);
            else if (m_ViewModel.TheSwitcherPaneData.DSK2_DSK_ShortCutName.Equals(key))
              DSK2TBarChanged(val);
            else if (m_ViewModel.TheSwitcherPaneData.DSK3_DSK_ShortCutName.Equals(key))
              DSK3TBarChanged(val);
            else if (m_ViewModel.TheSwitcherPaneData.DSK4_DSK_ShortCutName.Equals(key))
              DSK4TBarChanged(val);
            else if (m_ViewModel.TheSwitcherPaneData.FTB_DSK_ShortCutName.Equals(key))
              FTBTBarChanged(val);
          }
        }

        /// <summary>
        /// Queued through BeginInvokeIfNecessary, so the update may run after this method returns.
        /// The main T-bar follows only when the first selected transition equals the background
        /// shortcut name exactly, unlike the Contains test used for DSK layers.
        /// </summary>
        private void BKGDTBarChanged(double dNewValue)
        {

          Framework.UI.NetUtilities.BeginInvokeIfNecessary<double>((TBarValue) =>
          {

            // BeginChanges and FinishChangesSilently bracket the update as one batch and must stay
            // paired, or the message is left open.
            SwitcherOutXmlMsg.BeginChanges();

            if (GetFirstSelectedTransDelegate().Equals(m_ViewModel.TheSwitcherPaneData.BKGD_DSK_ShortCutName))
            {
              UpdateUIMainTBar(TBarValue);
            }

            SwitcherOutXmlMsg.FinishChangesSilently();
            DeferSaveToPreset();

          }, dNewValue);            
        }




        /// <summary>
        /// Each DSK handler takes the layer index and prefix from its own control's model. If the
        /// control or its model is null, the value is dropped.
        /// </summary>
        private void DSK1TBarChanged(double dNewValue)
        {
          Framework.UI.NetUtilities.BeginInvokeIfNecessary<double>((NewValue) =>
          {
            if (null != _dSK1_Control && null != _dSK1_Control.Model)
            {
              DSK_TBar_Changed(NewValue, _dSK1_Control.Model.LayerIndex, _dSK1_Control.Model.LayerPrefix.ToString());
            }
          }, dNewValue);
        }

        private void DSK2TBarChanged(double dNewValue)
        {
          Framework.UI.NetUtilities.BeginInvokeIfNecessary<double>((NewValue) =>
          {
            if (null != _dSK2_Control && null != _dSK2_Control.Model)
            {
              DSK_TBar_Changed(NewValue, _dSK2_Control.Model.LayerIndex, _dSK2_Control.Model.LayerPrefix.ToString());
            }
          }, dNewValue);
        }

        private void DSK3TBarChanged(double dNewValue)
        {
          Framework.UI.NetUtilities.BeginInvokeIfNecessary<double>((NewValue) =>
          {
            if (null != _dSK3_Control && null != _dSK3_Control.Model)
            {
              DSK_TBar_Changed(NewValue, _dSK3_Control.Model.LayerIndex, _dSK3_Control.Model.LayerPrefix.ToString());
            }
          }, dNewValue);
        }

        private void DSK4TBarChanged(double dNewValue)
        {
          Framework.UI.NetUtilities.BeginInvokeIfNecessary<double>((NewValue) =>
          {
            if (null != _dSK4_Control && null != _dSK4_Control.Model)
            {
              DSK_TBar_Changed(NewValue, _dSK4_Control.Model.LayerIndex, _dSK4_Control.Model.LayerPrefix.ToString());
            }
          }, dNewValue);
        }

        private void FTBTBarChanged(double dNewValue)
        {
          Framework.UI.NetUtilities.BeginInvokeIfNecessary<double>((NewValue) =>
          {
            // FTB uses the pane's stored FTB index and shortcut name, not a control model, so it
            // runs even when no DSK control exists.
            DSK_TBar_Changed(NewValue, 
              m_ViewModel.TheSwitcherPaneData.iFTBIndex, 
              m_ViewModel.TheSwitcherPaneData.FTB_DSK_ShortCutName);
            
            // Any value above 0.0001 counts as in motion, so 0.00005 still counts as at rest. The
            // toggle's FTB flag is written only when it differs from the current state.
            bool bIsInMotion = NewValue > 0.0001;
            if (!IsSimple && null != LiveSet_BKGD_Toggle_Control && LiveSet_BKGD_Toggle_Control.FTB != bIsInMotion)
            {
              LiveSet_BKGD_Toggle_Control.FTB = bIsInMotion;
            }

          }, dNewValue);
        }




        #region FTB Btn Preview Mouse Left Button Down

        private void FTB_Btn_Click(object sender, RoutedEventArgs e)
        {
          FTBBtnAction(sender, e);
        }

        private void FTB_Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          FTBBtnAction(sender, e);
        }

        /// <summary>
        /// Both the Click and the PreviewMouseLeftButtonDown handlers route here. With CompWithKeys
        /// set, the action needs either Ctrl key held and FTBpulseBtn is not updated. Otherwise the
        /// sender is stored as FTBpulseBtn (null if it is not a PulseButton) before FTBAction runs.
        /// </summary>
        private void FTBBtnAction(object sender, RoutedEventArgs e)
        {
          if (true == m_ViewModel.TheSwitcherPaneData.CompWithKeys)
          {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
              FTBAction();
              e.Handled = true;
            }
          }
          else
          {
            FTBpulseBtn = sender as PulseButton;
            FTBAction();
            e.Handled = true;
          }
        }

        #endregion

        #region method DSK_TBarChanged

        /// <summary>
        /// For FTB, dsk stays null, so the progress bar is not updated. For DSK layers, iIndex is
        /// 1-based into OverlayDsks. For example, index 2 with three overlays reads OverlayDsks[1],
        /// while 0 or an index past the count is skipped.
        /// </summary>
        private void DSK_TBar_Changed(double dTBarValue, int iIndex, string ShortcutName)
        {
          bool bIsFTB = ShortcutName.Equals(m_ViewModel.TheSwitcherPaneData.FTB_DSK_ShortCutName);
          string FirstTrans = GetFirstSelectedTransDelegate();

          if (bIsFTB || (iIndex > 0 && iIndex <= OverlayDsks.Count() && OverlayDsks[iIndex - 1] != null))
          {
            DskModel dsk = (bIsFTB) ? null : (DskModel)OverlayDsks[(iIndex - 1)];
            if (null != dsk)
            {
              // The progress bar is left alone while an Auto-type layer is running an auto
              // transition that has already started.
              if (!((dsk.TransitionType == eTransitionTypes.Auto) && (m_ViewModel.FxViewAction == FXViewEventArgs.FXViewAction.AutoStarted)))
              {
                m_ViewModel.UpdateDSKsPrgBar(iIndex, dTBarValue);
              }
            }
          }


          // Contains is used because the first selected transition string can name more than one
          // layer; the main T-bar follows whenever this shortcut name appears in it.
          if (
              (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(FirstTrans)) &&
              FirstTrans.Contains(ShortcutName)
              )
          {
            UpdateUIMainTBar(dTBarValue);
          }
          // An empty or blank first transition leaves the main T-bar untouched and calls
          // Switcher.DebuggerBreak. A preset save is still requested.
          if (!ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(FirstTrans))
          {
            Switcher.DebuggerBreak();
          }

          DeferSaveToPreset();
        }


        #endregion

        private void Tbar_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        private void Tbar_MouseDown(object sender, MouseButtonEventArgs e)
        {
          if (null == m_ViewModel)
            return;
        }


        /// <summary>
        /// A right press on the grid is treated like a left drag of the main T-bar. The flag lets
        /// the right-button-up handler end the drag, and the down position is recorded relative to
        /// Main_TBar before capture.
        /// </summary>
        private void Zoom_Grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
          bool iscorrectElement = sender is Grid;
          bool isRightBtnDown = e.RightButton == MouseButtonState.Pressed;

          if (iscorrectElement && isRightBtnDown)
          {
            _convinceRightHandThatItsTheLeftHand = true;

            Tbar_MouseDown(null, e);
            Main_TBar.Focus();

            m_mouseDownLocation = e.GetPosition(Main_TBar);

            Main_TBar.CaptureMouse();
          }
        }

        private void Zoom_Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
          if( null == m_ViewModel )
          {
            return;
          }
          // The test is on either Shift key. A Shift + left double-click calls LiveSetTBarCut on
          // the output data with three zero arguments.
          bool isCTRLKeyDown = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
          bool isLeftButtonDown = e.LeftButton == MouseButtonState.Pressed;
          bool isDoubleClick = e.ClickCount == 2;

          if (isCTRLKeyDown && isLeftButtonDown && isDoubleClick)
          {
            m_ViewModel.LiveSetTBarCut(m_ViewModel.TheSwitcherPaneData.OutSimInpData, 0, 0, 0);
          }
        }

        #region ZoomBar Mouse Left Button operations

        private void Main_TBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          // Stores the press position relative to the element that raised the event.
          m_mouseDownLocation = e.GetPosition((FrameworkElement)sender);
        }

        private void Main_TBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
          // The drag ends only when Main_TBar is the element currently holding capture, as
          // reported by MouseCaptureHandler.
          if (null != Main_TBar && null != MouseCaptureHandler.GetCapturedElement() && MouseCaptureHandler.GetCapturedElement().Equals(Main_TBar))
            StopDragging();
        }
        #endregion

        #region ZoomBar Mouse Right Button operations

        private void Main_TBar_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
          // The flag is set by Zoom_Grid_MouseRightButtonDown; without it, a right release does
          // not end the drag.
          if (_convinceRightHandThatItsTheLeftHand)
            StopDragging();
        }
        #endregion


        /// <summary>
        /// Sets the drag origin and captures the mouse on Main_TBar; StopDragging undoes both.
        /// </summary>
        private void StartDragging(Point location)
        {
          m_mouseDownLocation = location;
          Main_TBar.CaptureMouse();
        }

        private void StopDragging()
        {
          // A null location means no drag is in progress.
          m_mouseDownLocation = null;
          Main_TBar.ReleaseMouseCapture();
        }

    }
}
