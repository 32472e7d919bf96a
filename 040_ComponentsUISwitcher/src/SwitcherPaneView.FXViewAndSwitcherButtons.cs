/*
 * Handles two jobs for a switcher pane: switching it into and out of FX view mode, and building
 * the rows of switcher buttons. For FX view, FXViewPrepareShortCutsMacroLogging fills
 * ListOfShrtCuts4MacroLogging with shortcut names. FXViewDisableMacroLogging then turns logging
 * off for those shortcuts, drops any it cannot handle, and puts the view models into preview mode;
 * FXViewEnableMacroLogging undoes this for whatever remains in the list. SwitcherButtonSetup fills
 * the RowPageButtons cache and creates one button, flag, record indicator and optional replay tag
 * per column in each row. It records each row in m_RowControls, which GetRowIndexBySwitBtn later
 * searches to map a button back to its row. BkgdHasTaken and the shortcut handlers use delayed or
 * queued dispatcher calls so that UI state changes happen on the UI thread.
 */
using Components.UI.Controls;
using Components.UI.FileBrowsers;
using Components.UI.LiveSetControls;
using Components.UI.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls.Interfaces;
using Framework.UI.Localization;
using Processing.Text;
using FrameWork.Data.CLR;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Color = System.Windows.Media.Color;
using Colors = System.Windows.Media.Colors;
using Cursors = System.Windows.Input.Cursors;
using Components.UI.VideoControls;
using WPF = System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Interaction logic for SwitcherPaneView.xaml
    /// </summary>
    public sealed partial class SwitcherPaneView : BaseSwitcherPaneView,
        ISwitcherView, ISwitcherPaneShortCuts, IVirtualInput, ISwticherViewPane
    {
        #region FXView related code

        /// <summary>
        /// Builds the shortcut names by appending suffixes to SwitcherName; for example, a
        /// SwitcherName of "X" gives "X_a_select_color_group". Entries are appended with no
        /// duplicate check, so calling this twice without FXViewClearShortCutsMacroLogging lists
        /// each name twice.
        /// </summary>
        private void FXViewPrepareShortCutsMacroLogging()
        {
            // Color group selectors are registered only for the rows the pane has: a main pane
            // takes "_a" and "_b", any other pane takes all four. The named-input and row entries
            // below are added for all four rows whatever IsMain is.
            Components.UI.Controls.ControlsHelper.ForEach(new List<string>() { "_a", "_b", "_c", "_d" }.Take(IsMain ? 2 : 4), (row) =>
            {
                ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + row + "_select_color_group");
            });

            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_a_row_named_input");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_a_row");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_b_row_named_input");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_b_row");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_c_row_named_input");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_c_row");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_d_row_named_input");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_d_row");

            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_delegate");

            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_background_value");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk1_value");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk2_value");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk3_value");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk4_value");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_ftb_value");

            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_goto_top");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk1_goto_top");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk2_goto_top");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk3_goto_top");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk4_goto_top");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_ftb_goto_top");

            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk1_goto_bottom");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk2_goto_bottom");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk3_goto_bottom");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_dsk4_goto_bottom");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_ftb_goto_bottom");

            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_background_take");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_background_auto");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_background_reversed_auto");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_ftb_auto");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_ftb_take");
            ListOfShrtCuts4MacroLogging.Add(this.SwitcherName + "_ftb_reversed_auto");
        }

        /// <summary>
        /// Empties the shared list, so a later FXViewEnableMacroLogging call re-enables nothing
        /// until the list is prepared again.
        /// </summary>
        private void FXViewClearShortCutsMacroLogging()
        {
            ListOfShrtCuts4MacroLogging.Clear();
        }

        /// <summary>
        /// Marks the current rows as being in FX view mode. A main pane touches rows 0 and 1 and
        /// any other pane touches rows 0 to 3, so ListOfSwitcherRows must hold at least that many
        /// entries or the indexer throws.
        /// </summary>
        private void FXViewDisableColorGroupsForCurrent()
        {
            m_ViewModel.ListOfSwitcherRows[0].IsInFXViewMode = true;
            m_ViewModel.ListOfSwitcherRows[1].IsInFXViewMode = true;
            if (!IsMain)
            {
                m_ViewModel.ListOfSwitcherRows[2].IsInFXViewMode = true;
                m_ViewModel.ListOfSwitcherRows[3].IsInFXViewMode = true;
            }
        }

        /// <summary>
        /// Mirror of FXViewDisableColorGroupsForCurrent that clears the flag on the same rows, with
        /// the same row count requirement.
        /// </summary>
        private void FXViewEnableColorGroupsForCurrent()
        {
            m_ViewModel.ListOfSwitcherRows[0].IsInFXViewMode = false;
            m_ViewModel.ListOfSwitcherRows[1].IsInFXViewMode = false;
            if (!IsMain)
            {
                m_ViewModel.ListOfSwitcherRows[2].IsInFXViewMode = false;
                m_ViewModel.ListOfSwitcherRows[3].IsInFXViewMode = false;
            }
        }

        private void FXViewDisableMacroLogging()
        {
            List<string> shortCutListCopy = new List<string>(ListOfShrtCuts4MacroLogging);//Make a copy as Shortcutproperties.UpdateShortcutPropertieLogging might go and delete from the list
            // Each name is looked up in the global shortcut registry. A name that is not found, or
            // whose shortcut does not support logging, is removed from the live list, so
            // afterwards the list holds only shortcuts whose logging was turned off here.
            shortCutListCopy.ForEach((shortcut) =>
            {
                ShortcutHandlerPair shortcutChanged = Components.UI.Shortcuts.Shortcuts.GetShortcuts().FindShortcutHandlerPair(shortcut, true);
                if (shortcutChanged != null && shortcutChanged.Properties.SupportsLogging)
                {
                    shortcutChanged.UpdateShortcutPropertieLogging(false);
                }
                else
                {
                    ListOfShrtCuts4MacroLogging.Remove(shortcut);
                }
            });

            // Puts every model this pane drives into preview mode: the view model, the background
            // DSK, the FX mix model, every row model and every DSK. The background live set model
            // is included only when the pane is not simple.
            m_ViewModel.PreviewMode = true;
            if (!IsSimple)
            {
                BackgroundLiveSet.Model.PreviewMode = true;
            }
            BackgroundDsk.PreviewMode = true;
            m_ViewModel.TheSwitcherPaneData.FXMIXModel.PreviewMode = true;
            m_ViewModel.TheSwitcherPaneData.RowModels.ForEach(rowOpt => rowOpt.PreviewMode = true);
            m_ViewModel.TheSwitcherPaneData.DSKs.ForEach(dsk => dsk.PreviewMode = true);
        }

        /// <summary>
        /// Turns logging back on for the names left in the list and clears preview mode on the same
        /// models that FXViewDisableMacroLogging set. Because the disable step removed unsupported
        /// or missing shortcuts, calling them in order leaves only the shortcuts that were switched
        /// off to be switched back on.
        /// </summary>
        private void FXViewEnableMacroLogging()
        {
            ListOfShrtCuts4MacroLogging.ForEach((shortcut) =>
            {
                ShortcutHandlerPair shortcutChanged = Components.UI.Shortcuts.Shortcuts.GetShortcuts().FindShortcutHandlerPair(shortcut, true);
                if (shortcutChanged != null)
                {
                    shortcutChanged.UpdateShortcutPropertieLogging(true);
                }
            });

            m_ViewModel.PreviewMode = false;
            if (!IsSimple)
            {
                BackgroundLiveSet.Model.PreviewMode = false;
            }
            BackgroundDsk.PreviewMode = false;
            m_ViewModel.TheSwitcherPaneData.FXMIXModel.PreviewMode = false;
            m_ViewModel.TheSwitcherPaneData.RowModels.ForEach(rowOpt => rowOpt.PreviewMode = false);
            m_ViewModel.TheSwitcherPaneData.DSKs.ForEach(dsk => dsk.PreviewMode = false);
        }

        #endregion


        private void RowOptions_DSK_PositioningOpened(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The block runs only when TBarSpeed is not 0 and Value is exactly "0.000000". A null
        /// TBarSpeed also passes, because a lifted comparison of null with 0 is true. Strings such
        /// as "0" or "0.0" do not match, and a null Value throws on the Equals call.
        /// </summary>
        private void ResetTBarSpeedForIncLookAheadPreview(double? TBarSpeed, string Value)
        {
            if (TBarSpeed != 0 && Value.Equals("0.000000"))
            {
                // The change is bracketed by BeginChanges and FinishChangesSilently on the
                // outgoing message.
                SwitcherOutXmlMsg.BeginChanges();
                TBarSpeed = 0;
                SwitcherOutXmlMsg.FinishChangesSilently();
            }
        }

        /// <summary>
        /// Takes the new source value for one look-ahead slot from the event. The cast requires
        /// e.value to be a string or null; any other type throws.
        /// </summary>
        private void UpdateIncomingLookAheadPreviewSources(SimInpDataChangedEventArgs e, int Index)
        {
            String Value = (String)e.value;

            // Only slots 0 and 1 can trigger an outgoing source update. It happens only when some
            // column that is neither Audio nor Count has a SwitcherInputNumber whose text equals
            // Value; for example, Value "5" matches a column with input number 5. The button UI
            // for the slot is updated in every case.
            if (0 == Index || 1 == Index)
            {
                //check if expecting the external source selected will be included in the switcher configuration
                if (m_ColumnList.Any(col => col.Type != ColumnType.Audio && col.Type != ColumnType.Count && col.SwitcherInputNumber.ToString().Equals(Value)))
                {
                    m_ViewModel.CheckIfNeedToUpdateOutgoingSourceAOrSourceB(Value, Index);
                }

            }

            UpdateSwitcherButtonUIByIndex(Value, Index);

        }

        /// <summary>
        /// Any delegate feedback change only refreshes the T-bar lighting and does not read the
        /// event data.
        /// </summary>
        private void HandleLightingForDelegateChanged(object sender, FeedbackEventArgs e)
        {
            SetTbarLighting();
        }

        /// <summary>
        /// The event's View must be a DskModel or the cast throws. A background take is signalled
        /// only for a Show transition while the pane is in Dsk configuration mode.
        /// </summary>
        private void DSK_TakePushed(object sender, TBarEventArgs e)
        {
            // We don't need to process the Event When the Tab is changing in FXView
            if (SwitcherViewModel.IsMETabIndexChanging.Equals(true))
            {
                return;
            }
            var dsk = (DskModel)e.View;
            if (dsk.TransitionType == eTransitionTypes.Show && SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
            {
                BkgdHasTaken();
            }
        }

        /// <summary>
        /// Event Handler passed down from BaseSwitcherPaneView to being handeled here
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BkgdHasTakenChanged(object sender, EventArgs e)
        {
            BkgdHasTaken();
        }

        /// <summary>
        /// Pulses the background T-bar's HasTaken flag: it is set true now and reset to false about
        /// 100 ms later. Because the Task.Delay continuation runs off the UI thread, the reset goes
        /// through Dispatcher.Invoke.
        /// </summary>
        public void BkgdHasTaken()
        {
            // We don't need to process the Event When the Tab is changing in FXView
            if (SwitcherViewModel.IsMETabIndexChanging.Equals(true))
            {
                return;
            }
            if (BackgroundDsk.TBar.HasTaken == false)
                BackgroundDsk.TBar.HasTaken = true;

            Task.Delay(100).ContinueWith(_ => Dispatcher.Invoke(new Action(() =>
            {
                if (BackgroundDsk.TBar.HasTaken == true)
                    BackgroundDsk.TBar.HasTaken = false;
            })));

            //assemble background
            if (m_ViewModel.TheSwitcherPaneData.DSKs.First().IsDelegated)
            {
                // The borders are looked up in the take button's template on first use and cached
                // in fields. If either is missing from the template nothing is flashed, and the
                // lookup is tried again on the next call because the field is still null.
                if (_borderON == null)
                {
                    _borderON = _take.Template.FindName("On", _take) as Border;
                }
                if (_borderOFF == null)
                {
                    _borderOFF = _take.Template.FindName("Off", _take) as Border;
                }
                if (_borderON != null && _borderOFF != null)
                {
                    if (_borderON.Visibility != Visibility.Visible)
                    {
                        _borderON.Visibility = Visibility.Visible;
                    }
                    if (_borderOFF.Visibility != Visibility.Collapsed)
                    {
                        _borderOFF.Visibility = Visibility.Collapsed;
                    }

                    Task.Delay(155).ContinueWith(_ => Dispatcher.Invoke(new Action(() =>
                    {
                        if (_borderON.Visibility != Visibility.Collapsed)
                        {
                            _borderON.Visibility = Visibility.Collapsed;
                        }
                        if (_borderOFF.Visibility != Visibility.Visible)
                        {
                            _borderOFF.Visibility = Visibility.Visible;
                        }
                    })));
                }
            }
        }

        /// <summary>
        /// Subscribes OnShortcutStateChanged to the delegate, auto and reversed-auto shortcuts
        /// under this pane's ShortcutPrefix, so their state changes reach the transition and
        /// delegate UI.
        /// </summary>
        private void TransitionDelegateMEChangedSetup()
        {
            m_ShortCuts.AttachToStateChange(ShortcutPrefix + "_delegate", OnShortcutStateChanged);
            m_ShortCuts.AttachToStateChange(ShortcutPrefix + "_auto", OnShortcutStateChanged);
            m_ShortCuts.AttachToStateChange(ShortcutPrefix + "_reversed_auto", OnShortcutStateChanged);
        }


        /// <summary>
        /// Reacts only for Main and ME view types. The shortcut name and value are passed as
        /// arguments to an asynchronous BeginInvoke, so the work runs later on the application's UI
        /// dispatcher using the values captured at the time of the event.
        /// </summary>
        private void OnShortcutStateChanged(object sender, FeedbackEventArgs e)
        {
            if (m_ViewModel.TheSwitcherPaneData.DaSwitcherViewType == SwitcherViewType.Main || m_ViewModel.TheSwitcherPaneData.DaSwitcherViewType == SwitcherViewType.ME)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action<string, object>((ShortcutName, Value) =>
                {
                    // An empty or whitespace name, or a null value, is ignored.
                    if (!ShortcutName.IsNOTNullOrEmptyOrEmptySpace() || Value == null)
                    {
                        return;
                    }

                    // Both auto shortcuts set the same transition toggle, and only when the value
                    // is a bool. A non-bool value skips these branches and falls through to the
                    // delegate check.
                    if (ShortcutName.Equals(ShortcutPrefix + "_auto") && Value is bool)
                    {
                        //set our auto button's state based on the incoming value 
                        _transition.IsChecked = (bool)Value;
                        return;
                    }
                    else if (ShortcutName.Equals(ShortcutPrefix + "_reversed_auto") && Value is bool)
                    {
                        //set our auto button's state based on the incoming value 
                        _transition.IsChecked = (bool)Value;
                        return;
                    }
                    // Matched against the view model's SwitcherName, not ShortcutPrefix. The value
                    // is taken from the outer e.Value and cast to string, which throws if it holds
                    // another type.
                    if (ShortcutName.Equals(m_ViewModel.SwitcherName.ToString() + "_delegate"))
                    {
                        ProcessDelegateSelection((string)e.Value);
                    }
                }), e.ShortcutName, e.Value);
            }
        }

        /// <summary>
        /// Generate buttons for the switcher row and setup their bindings and controls.
        /// according to the model            
        /// </summary>
        private void SwitcherButtonSetup()
        {
            // Building always starts on page 1. Only the columns cached under key 0 are turned
            // into buttons below.
            Switcher.SwitcherBtnCurrentPage = Switcher.SwitBtnPage.Page1;
            // get rows and buttons
            var rows = new SwitcherButtonRow[] { this._uniRowA, this._uniRowB, this._uniRowC, this._uniRowD };
            var grids = new Grid[] { this._uniRowAsub, this._uniRowBsub, this._uniRowCsub, this._uniRowDsub };

            // Caches the button column list for each page enum value. Pages already cached are
            // kept as they are, and pages whose list is null are not added.
            foreach (Switcher.SwitBtnPage SBP in Enum.GetValues(typeof(Switcher.SwitBtnPage)))
            {
                if (!this.RowPageButtons.ContainsKey((int)SBP))
                {
                    List<Column> _RowColumnBtn = m_ColumnList.GetSwitcherBtnColumnListForPage(SBP, false);
                    if (_RowColumnBtn != null)
                    {
                        this.RowPageButtons.Add((int)SBP, _RowColumnBtn);
                    }
                }
            }

            // Key 0 must be present in the cache, which requires the page-0 lookup to have
            // returned a list; otherwise the indexer throws.
            var columns = this.RowPageButtons[0];

            bool firstButtonInRow = false;

            // With fewer than 24 columns, the side margins are capped at 159 and 180.
            if (columns.Count < 24)
            {
                LeftMargin.MaxWidth = 159;
                RightMargin.MaxWidth = 180;
            }

            // generate each row, and each button
            for (var r = 0; r < this.m_NumRows; ++r)
            {
                var row = rows[r];
                var gridrow = grids[r];

                // Card B91645_Frw - Adding next Id to each switcher Button
                // Sets Switcher Button GUI tags for Models Obsolence
                foreach (var column in columns.Select((x, ii) => new { Value = x, Index = ii }))
                {
                    SwitcherButton btn = new SwitcherButton
                    {
                        Name = column.Value.Id,
                        InternalName = column.Value.Id,
                        DefaultLongName = column.Value.CustomLongName,
                        DefaultShortName = column.Value.CustomShortName,
                        Type = column.Value.Type,
                        SwitcherNum = column.Value.ColumnIndex
                    };

                    // Both the edge mode call and the column definitions go to the row's
                    // SwitcherBtnGrid. The lookup is repeated for every button.
                    var grid = (Grid)LogicalTreeHelper.FindLogicalNode(row, "SwitcherBtnGrid");

                    RenderOptions.SetEdgeMode(grid, EdgeMode.Aliased);

                    // The template is applied at once so that its "Ro" border can be found and
                    // dimmed before the button joins the visual tree.
                    btn.SetResourceReference(Control.TemplateProperty, "Onyx_SwitcherButton");
                    btn.ApplyTemplate();

                    Border RoDark = (Border)btn.Template.FindName("Ro", btn);

                    if (ControlsHelper.NotNullAndEmpty(RoDark))
                    {
                        RoDark.Opacity = .65;
                    }

                    btn.Foreground = new BrushConverter().ConvertFrom("#FFB4B4B4") as System.Windows.Media.Brush;

                    btn.Tag = column.Value;
                    btn.Type = column.Value.Type;
                    RenderOptions.SetEdgeMode(grid, EdgeMode.Aliased);

                    //bind the on color for the switcher button to the row color
                    Binding b1 = new Binding("Foreground") { Source = row };
                    btn.SetBinding(OnyxToggleButton.OnColorProperty, b1);

                    // The off color follows the row's GroupColor one way, so the row can recolor
                    // all of its buttons without the buttons writing back.
                    btn.SetBinding(OnyxToggleButton.OffColorProperty, new Binding("GroupColor") { Source = row, Mode = BindingMode.OneWay });

                    btn.MouseEnter += switcherBtn_MouseEnter;
                    btn.MouseLeave += switcherBtn_MouseLeave;

                    // One column definition is added per button and each button takes its position
                    // in the list as its column, so button i sits in column i.
                    ColumnDefinition def = new ColumnDefinition();
                    row.SwitcherBtnGrid.ColumnDefinitions.Add(def);
                    btn.SetValue(Grid.ColumnProperty, column.Index);

                    // On Onyx3 products the page display is refreshed once for every button
                    // created.
                    ProductType Pid = Access.ProductType();
                    if (ProductType.Onyx3 == Pid)
                    {
                        ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage, true);

                    }

                    row.SwitcherBtnGrid.Children.Add(btn);

                    // On products other than Onyx3 with re-entrancy disabled, non-main panes hide
                    // VirtualInput buttons. Hidden keeps the button's space, so the columns stay
                    // aligned with the other rows.
                    if (!(ProductType.Onyx3 == Pid)
                        && !Components.UI.Switcher.Entities.Versioning.ReEntrancy_Enabled)
                    {
                        if (!IsMain)
                        {
                            if (ColumnType.VirtualInput == column.Value.Type)
                            {
                                btn.Visibility = Visibility.Hidden;
                            }
                        }
                    }

                    btn.UpdateLayout();

                    //Added to show Flag on switcher image
                    var flagBtn = new OnyxButton();
                    flagBtn.Visibility = Visibility.Hidden;
                    // The flag button's Tag holds the row index r rather than a column.
                    flagBtn.Tag = r;
                    flagBtn.SetResourceReference(FrameworkElement.StyleProperty, "Onyx_SwitcherFlag");

                    Border RoDarkFlag = (Border)flagBtn.Template.FindName("Ro", flagBtn);

                    if (ControlsHelper.NotNullAndEmpty(RoDarkFlag))
                    {
                        RoDarkFlag.Opacity = .4;
                    }

                    flagBtn.Click += OnyxButtonLabelClickHandle;

                    TextBlock label = new TextBlock();
                    flagBtn.Content = label;
                    flagBtn.Margin = new Thickness(1, 0, 0, 0);
                    label.Text = string.Empty;
                    label.Foreground = new BrushConverter().ConvertFrom("#FFB4B4B4") as System.Windows.Media.Brush;
                    label.HorizontalAlignment = HorizontalAlignment.Center;
                    label.VerticalAlignment = VerticalAlignment.Center;

                    // Card B91645_Frw - Added to align text to the center of the switcher button
                    label.TextAlignment = TextAlignment.Center;
                    label.Padding = new Thickness(0, 0, 0, 0);

                    // The flag label's width tracks the switcher button's actual width, so the
                    // centered text spans the button above it.
                    b1 = new Binding("ActualWidth") { Source = btn, };
                    label.SetBinding(FrameworkElement.WidthProperty, b1);

                    label.Margin = new Thickness(0, 0, 0, 0);

                    RenderOptions.SetEdgeMode(label, EdgeMode.Aliased);

                    // Each column gets a record indicator in the row's sub grid, placed in the
                    // same column index as the button.
                    var recordControl = new RecordIndicatorControl
                    {
                        Template = TryFindResource("RecordIndicatorTemplate") as ControlTemplate
                    };

                    recordControl.SetValue(Grid.ColumnProperty, column.Index);
                    gridrow.Children.Add(recordControl);

                    gridrow.SetValue(Grid.ColumnProperty, column.Index);
                    gridrow.Children.Add(flagBtn);

                    // The sub grid gains one column definition per button, which keeps its columns
                    // matched to SwitcherBtnGrid.
                    ColumnDefinition ColGrid = new ColumnDefinition();
                    gridrow.ColumnDefinitions.Add(ColGrid);
                    flagBtn.SetValue(Grid.ColumnProperty, column.Index);

                    // Replay tags are created only when the view model exists and its
                    // VirtualInputIndex is 0. Each tag knows its row and is linked to the record
                    // indicator in the same cell.
                    if (null != m_ViewModel && m_ViewModel.VirtualInputIndex == 0)
                    {
                        //add replay tag to flag button
                        var replayButton = new ReplayTagButton
                        {
                            Template = TryFindResource("ReplayTagTemplate") as ControlTemplate
                        };

                        replayButton.SwitcherRowIndex = r;

                        replayButton.SetValue(Grid.ColumnProperty, column.Index);
                        gridrow.Children.Add(replayButton);

                        recordControl.ReplayButton = replayButton;
                    }

                    // firstButtonInRow is declared outside the row loop, so only the first button
                    // of the first row binds the widths of the three bank buttons.
                    if (!firstButtonInRow)
                    {

                        b1 = new Binding("ActualWidth") { Source = btn, };
                        bank1.SetBinding(Button.WidthProperty, b1);

                        b1 = new Binding("ActualWidth") { Source = btn, };
                        bank2.SetBinding(Button.WidthProperty, b1);

                        b1 = new Binding("ActualWidth") { Source = btn, };
                        bank3.SetBinding(Button.WidthProperty, b1);
                        firstButtonInRow = true;
                    }
                }

                row.HorizontalAlignment = HorizontalAlignment.Stretch;

                // Rows are added in loop order, so an index into m_RowControls matches r.
                // GetRowIndexBySwitBtn relies on this.
                this.m_RowControls.Add(row);

                //now that the row is populated, hook up the click events for the buttons
                ControlsHelper.ForEach(((Grid)row.SwitcherBtnGrid).Children.OfType<SwitcherButton>(), sb =>
                {
                    // The context menu comes from the button's template, so it is searched for
                    // when the button loads. The first menu item whose header string equals
                    // Strings.Configure_Ell gets the rename handler, with the button stored in its
                    // Tag for MenuItemRenamePress.
                    sb.Loaded += (s, ee) =>
                    {
                        SwitcherButton btn = s as SwitcherButton;
                        ContextMenu menu = btn.Template.FindName("SwitcherContextMenu", btn) as ContextMenu;
                        if (menu != null)
                        {
                            foreach (MenuItem item in menu.Items.OfType<MenuItem>())
                            {
                                if (((HeaderedItemsControl)item).Header is string && ((string)((HeaderedItemsControl)item).Header).Equals(Strings.Configure_Ell))
                                {
                                    item.Click += MenuItemRenamePress;
                                    item.Tag = sb;
                                    break;
                                }
                            }
                        }

                    };

                    SwitcherButtonBindingSetup(sb);
                });
            }

            // Row option bindings are set up once, after every row has been built.
            RowOptionBindings();

        }

        /// <summary>
        /// The cursor override is changed only when the view's cursor is not the wait cursor.
        /// Leaving a button clears the override and entering one sets the blue arrow.
        /// </summary>
        private void switcherBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Cursor != Cursors.Wait)
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void switcherBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Cursor != Cursors.Wait)
            {
                Mouse.OverrideCursor = _blueArrowCursor;
            }
        }


        /// <summary>
        /// Only buttons whose InternalName resolves to a column get click, context menu and
        /// mouse-down handlers. An unresolved button keeps the Tag set during creation and gets no
        /// handlers.
        /// </summary>
        private void SwitcherButtonBindingSetup(SwitcherButton sb)
        {
            Column col;
            if ((col = m_ColumnList.GetColumnByName(sb.InternalName)) != null)
            {
                sb.Click += SwitcherButtonClick;
                sb.Focusable = false;
                sb.ContextMenuOpening += SwitcherButtonContextMenuOpening;
                sb.PreviewMouseLeftButtonDown += SwitcherButtn_PreviewMouseLeftBtnDown;

                // The Tag is replaced with the column found by name, which MenuItemRenamePress and
                // SwitcherButtonContextMenuOpening read back.
                sb.Tag = col; // deprecate switcher button binding implementation

                Binding binding = GetColumnShortNameBindingForSwitcherButton(sb.Tag as Column);
                sb.SetBinding(ContentControl.ContentProperty, binding);

                // The external-black state is bound two ways with PropertyChanged updates, so a
                // toggle on the button writes straight into the column and a change to the column
                // shows on the button.
                Binding b = new Binding("IsExternalSourceBlack");
                b.Source = col;
                b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                b.Mode = BindingMode.TwoWay;
                sb.SetBinding(OnyxToggleButton.IsExtSrcBlackProperty, b);
            }
        }

        /// <summary>
        /// Follows the chain menu item Tag to button, then button Tag to column, and requests input
        /// configuration only when both links are present.
        /// </summary>
        private void MenuItemRenamePress(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item != null && item.Tag != null && item.Tag is SwitcherButton)
            {
                SwitcherButton btn = item.Tag as SwitcherButton;
                Column outputColumn = btn.Tag as Column;
                if (outputColumn != null)
                {
                    Switcher.RequestInputConfig(outputColumn, btn);
                }
            }
        }

        private void SwitcherButtonContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            SwitcherButton SB = sender as SwitcherButton;

            if (SB == null)
                return;

            int Row_Index = this.GetRowIndexBySwitBtn(SB);
            Column Btn_Column = SB.Tag as Column;

            bool supportsFrameBuffers = Access.Setting("/features/supports_framebuffers").Equals("true", StringComparison.OrdinalIgnoreCase);
            // The router entries are filled in only when the button's template has a
            // SwitcherContextMenu and routers are allowed.
            var menu = SB.Template.FindName("SwitcherContextMenu", SB) as ContextMenu;
            if ((null != menu) && _routersAllowed)
            {
                SetupRouter(Btn_Column, menu);
            }


        }

        /// <summary>
        /// Scans rows in order, up to both m_NumRows and the row view model count, and returns the
        /// first row whose buttons contain this exact instance. For example, a button in the third
        /// row returns 2; a null or unmatched button returns -1.
        /// </summary>
        private int GetRowIndexBySwitBtn(SwitcherButton SB)
        {
            int _RowIndex = -1;
            if (SB != null)
            {
                for (int i = 0; i < this.m_NumRows; i++)
                {
                    if (i < this.m_ViewModel.ListOfSwitcherRows.Count())
                    {
                        if (((IViewSwitcherRow)this.m_RowControls[i]).GetSwitcherButtons().Exists(sb => sb == SB))
                        {
                            _RowIndex = i;
                            break;
                        }
                    }
                }
            }

            return _RowIndex;
        }


    }


}
