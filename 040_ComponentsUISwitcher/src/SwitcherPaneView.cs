/*
 * Connects a switcher pane's view to its view model and to the shortcut system, and sets up the
 * pane's controls. The Initialized handler runs once and wires the bank toggles (main pane only),
 * the SendToPreviz/GetFromPreviz buttons, the T-bar input handlers, and the Auto, Take and FTB
 * actions, which read modifier keys and fire named shortcuts through m_ShortCuts.
 * ConnectViewToViewModel stores m_ViewModel, hooks preset dock and composition events, links the
 * look-ahead previews and maps the row controls. It then runs the source, BKGD, DSK and row option
 * setup in a fixed order. The Loaded handler runs SwitcherPaneViewSetup and may load the session
 * only once m_ViewModel is set, and it looks up the crosspoint pane that the bank toggles update.
 */
using CSCOntrol = Components.UI.Controls;
using Dbg = FrameWork.Debug;
using SimInp = Components.UI.Switcher.SimulatedInputData;
using WindowShortcuts = Components.UI.Shortcuts;

using FrameWork.Versions.CLR;

// System namespaces
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Linq;

// Mpc files
using Components.UI.Switcher.Models;
using Components.UI.Controls;
using Components.UI.Switcher;
using Components.UI.VideoControls.PresetDock;
using Framework.UI;
using Framework.UI.Localization;
using Modules2.Replay.WPF;

namespace Components.UI.Switcher
{
    public sealed partial class SwitcherPaneView : BaseSwitcherPaneView, Interfaces.Views.ISwitcherView, Interfaces.Views.ISwitcherPaneShortCuts, Interfaces.Views.IVirtualInput, Interfaces.Views.ISwticherViewPane
    {
        private void TheSwitcherPane_Initialized(object sender, EventArgs e)
        {
            // Returning in design mode keeps the designer from reading product settings and
            // attaching runtime handlers.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            // Every subscription below is added with +=, so a second Initialized would double them
            // and each click would fire its shortcut twice; the flag keeps this body to one run.
            if (m_Initialized) return;
            m_Initialized = true;

            Bank1 = bank1;
            Bank2 = bank2;
            Bank3 = bank3;

            // Only the main pane shows and wires the bank toggles; other panes keep the banks
            // visibility from markup, which the page count layout at the end of this method
            // checks.
            if (IsMain)
            {
                banks.Visibility = Visibility.Visible;
                // Each toggle maps to a zero based bank: bank1 is 0, bank2 is 1, bank3 is 2. The
                // switcher is told unless IgnoreBanks is set. CpPane is mirrored whenever it
                // exists, and it is only found in the Loaded handler.
                bank1.Checked += (s, ee) =>
                {
                    if (!Switcher.IgnoreBanks)
                    {
                        Switcher.TriggerSwitcherBank(0);
                    }
                    if (CpPane != null)
                    {
                        CpPane.CpCurrentBank = 0;
                    }
                };
                bank2.Checked += (s, ee) =>
                {
                    if (!Switcher.IgnoreBanks)
                    {
                        Switcher.TriggerSwitcherBank(1);
                    }
                    if (CpPane != null)
                    {
                        CpPane.CpCurrentBank = 1;
                    }
                };
                bank3.Checked += (s, ee) =>
                {
                    if (!Switcher.IgnoreBanks)
                    {
                        Switcher.TriggerSwitcherBank(2);
                    }
                    if (CpPane != null)
                    {
                        CpPane.CpCurrentBank = 2;
                    }
                }; 
                //Do not allow the toggle to goto the unchecked state
                bank1.PreviewMouseLeftButtonDown += (s, ee) =>
                {
                    // Marking the press handled on a toggle that is already checked stops it from
                    // unchecking, so the three toggles act like radio buttons: clicking the active
                    // bank does nothing. IsChecked.Value assumes the toggle is never in the null
                    // (indeterminate) state.
                    if (bank1.IsChecked.Value)
                    {
                        ee.Handled = true;
                    }
                };
                bank2.PreviewMouseLeftButtonDown += (s, ee) =>
                {
                    if (bank2.IsChecked.Value)
                    {
                        ee.Handled = true;
                    }
                };
                bank3.PreviewMouseLeftButtonDown += (s, ee) =>
                {
                    if (bank3.IsChecked.Value)
                    {
                        ee.Handled = true;
                    }
                };
            }
            // Any non-blank value of the setting, even "0", sets HasCrosspoints, which later
            // raises ButtonRowHeight to 36.
            numCrosspointOutsStr = Access.Setting("/product/num_crosspoint_outputs");
            if (CSCOntrol.ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(numCrosspointOutsStr))
            {
                HasCrosspoints = true; 
            }

            SendToPreviz.Click += (s, ee) =>
            {
                // Both the view model and the shortcut object must exist. The view model supplies
                // the shortcut name, and after triggering, SetState turns that shortcut's state
                // on, which GetFromPreviz does not do.
                if (m_ViewModel != null && m_ShortCuts != null)
                {
                    string shortCutValue = m_ViewModel.CopyToPreViz;
                    m_ShortCuts.TriggerShortcut(shortCutValue, (new WindowShortcuts.ShortcutEventArgs(shortCutValue, null)), true);
                    m_ShortCuts.SetState(shortCutValue, true);
                }
            };

            GetFromPreviz.PreviewMouseLeftButtonDown += (s, ee) =>
            {
            };
            GetFromPreviz.Click += (s, ee) =>
            {
                if (m_ViewModel != null && m_ShortCuts != null)
                {
                    string shortCutValue = m_ViewModel.LoadFromPreViz;
                    m_ShortCuts.TriggerShortcut(shortCutValue, (new WindowShortcuts.ShortcutEventArgs(shortCutValue, null)), true);
                }
            };

            // The shortcut is chosen from the key state when the action runs: with either Shift
            // key held it fires FTBAutoReverse, otherwise FTBAuto.
            FTBAction = () =>
            {
                if (m_ViewModel != null && m_ShortCuts != null)
                {
                    bool shiftKeyDrivenFTBAutoReverse = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                    m_ShortCuts.TriggerShortcut(shiftKeyDrivenFTBAutoReverse ? m_ViewModel.TheSwitcherPaneData.FTBAutoReverse : m_ViewModel.TheSwitcherPaneData.FTBAuto);
                }
            };

            // Preview (tunneling) events reach these handlers before the T-bar control's own
            // bubbling handlers process the input.
            Main_TBar.PreviewMouseUp += Tbar_MouseUp;
            Main_TBar.PreviewMouseDown += Tbar_MouseDown;
            Main_TBar.GotMouseCapture += Tbar_GotMouseCapture;
            Main_TBar.PreviewMouseLeftButtonDown += Main_TBar_MouseLeftButtonDown;
            Main_TBar.PreviewMouseLeftButtonUp += Main_TBar_MouseLeftButtonUp;
            Main_TBar.PreviewMouseRightButtonUp += Main_TBar_MouseRightButtonUp;
            Zoom_Grid.MouseRightButtonDown += Zoom_Grid_MouseRightButtonDown; ;
            Zoom_Grid.MouseDown += Zoom_Grid_MouseDown;
            Main_TBar.LostMouseCapture += Tbar_LostMouseCapture;
            Main_TBar.PreviewKeyDown += Tbar_PreviewKeyDown;
            Main_TBar.PreviewKeyUp += Tbar_PreviewKeyUp;
            Main_TBar.PreviewMouseDoubleClick += Tbar_PreviewMouseDoubleClick;
            Main_TBar.PreviewMouseMove += Tbar_PreviewMouseMove;

            // The delegate lighting subscription is made only if the shortcut object already
            // exists at initialization; AttachToStates makes the same subscription.
            if(m_ShortCuts != null)
            {
                m_ShortCuts.AttachToStateChange("virtualinputs_delegate", HandleLightingForDelegateChanged);
            }

            // Ctrl diverts Auto to fade to black. Otherwise the shortcut name is the prefix plus
            // "_reversed_auto" when Shift is held, or "_auto" when it is not; for a prefix "pgm"
            // with Shift that is "pgm_reversed_auto". The Alt state travels as the event Value for
            // quick release. Unlike FTBAction, m_ShortCuts is not null checked here.
            _autoAction = () =>

                {
                    bool shiftKeyDrivenReverseAuto = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
                    bool altKeyDrivenAutoQuickRelease = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        FTBAction();
                    }
                    else
                    {
                        m_ShortCuts.TriggerShortcut(shiftKeyDrivenReverseAuto ? ShortcutPrefix + "_reversed_auto" : ShortcutPrefix + "_auto",
                        new WindowShortcuts.ShortcutEventArgs { SenderName = "ui.switcher", Value = altKeyDrivenAutoQuickRelease });
                    }
                };

            // Handling the preview press runs Auto at once on mouse down and keeps the button from
            // handling that press itself; the Click handler covers activation that does not come
            // through this mouse path.
            Transition.PreviewMouseLeftButtonDown += (o, ee) =>
            {
                _autoAction();
                ee.Handled = true;
            };

            Transition.Click += (o, ee) =>
            {
                _autoAction();
            };

            // Ctrl diverts Take to fade to black; otherwise the prefix plus "_take" shortcut is
            // processed immediately, and BkgdHasTaken runs after it is triggered.
            _takeAction = () =>
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    FTBAction();
                }
                else
                {
                    m_ShortCuts.TriggerShortcut(ShortcutPrefix + "_take",
                    new WindowShortcuts.ShortcutEventArgs { SenderName = "ui.switcher" },
                        WindowShortcuts.ShortcutProcessing.Immediate, true);
                    BkgdHasTaken();
                }
            };


            Take.PreviewMouseLeftButtonDown += (o, ee) =>
            {
                _takeAction();
                ee.Handled = true;
            };

            // Setting Handled on Click stops the routed Click from bubbling to parent elements.
            Take.Click += (o, ee) =>
            {
                _takeAction();
                ee.Handled = true;
            };

            if (HasCrosspoints)
            {
                ButtonRowHeight = 36;
            }
            // The layout follows the page count. With 1 page the whole banks strip is hidden and
            // TopSpacer gets zero height. With 2 pages two toggles show. With 3 or 4 pages all
            // three toggles show. Any other count leaves the markup layout unchanged.
            if (banks.Visibility == Visibility.Visible)
            {
                if(Switcher.NumberOfPages == 1)
                {
                    banks.Visibility = Visibility.Hidden;
                    TopSpacer.Height = new GridLength(0);

                }
                else if(Switcher.NumberOfPages == 2)
                {
                    BanksRow.Height = new GridLength(BankRowHeight);
                    bank1.Visibility = Visibility.Visible;
                    bank2.Visibility = Visibility.Visible;
                    bank3.Visibility = Visibility.Collapsed;
                }
                else if(Switcher.NumberOfPages == 3)
                {
                    BanksRow.Height = new GridLength(BankRowHeight);
                    bank1.Visibility = Visibility.Visible;
                    bank2.Visibility = Visibility.Visible;
                    bank3.Visibility = Visibility.Visible;
                }
                else if(Switcher.NumberOfPages == 4)
                {
                    BanksRow.Height = new GridLength(BankRowHeight);
                    bank1.Visibility = Visibility.Visible;
                    bank2.Visibility = Visibility.Visible;
                    bank3.Visibility = Visibility.Visible;
                }
                
            }
        }

        // ReSharper disable once UnusedMember.Local
        private void RowOptionBindings()
        {
            // Assumes m_RowControls holds at least m_NumRows entries; each row gets the shared
            // button row height and is placed in grid column 1.
            for (int rowIndex = 0; rowIndex < m_NumRows; ++rowIndex)
            {
                m_RowControls[rowIndex].Height = ButtonRowHeight;
                Grid.SetColumn(m_RowControls[rowIndex], 1);
            }
            // Hardcoding the min width of the rows' column to match the rows
            if (m_RowControls.Count > 0)
            {
                // Binding the column's max and min width to the first row keeps the rows column
                // tracking that row's width limits as they change.
                var maxWidthParams = new Binding("MaxWidth") { Source = m_RowControls[0] };
                RowsColumn.SetBinding(ColumnDefinition.MaxWidthProperty, maxWidthParams);

                var minWidthParams = new Binding("MinWidth") { Source = m_RowControls[0] };
                RowsColumn.SetBinding(ColumnDefinition.MinWidthProperty, minWidthParams);
            }
            for (int i = 0; i < AllRowOptions.Count(); ++i)
            {
                // The main pane labels row 0 with the localized program caption and every other
                // row with the preview caption. Other panes use letters from 'A' + i, so i = 0
                // gives "A" and i = 3 gives "D".
                AllRowOptions[i].RowLabel = IsMain ? (i == 0 ? LocalizedString.GetStringResource("PgmAllCaps") : LocalizedString.GetStringResource("PrevAllCaps")) :
                    new string((char)('A' + i), 1);
            }
        }

        private void AttachToShortcuts()
        {
            m_ShortCuts.AttachToShortcut("cs_shift_changed", OnShortcutCSSHIFTChanged);
            m_ShortCuts.AttachToShortcut("cs_ctrl_changed", OnShortcutCSCTRLChanged);
            // Main and other panes listen to different shortcut names for the copy to and from
            // PreViz commands but route them to the same handlers; only non-main panes track
            // me_preview_index.
            if (IsMain)
            {
                m_ShortCuts.AttachToShortcut("copy_main_to_previz", OnCopyMAME2PreViz);
                m_ShortCuts.AttachToShortcut("copy_previz_to_main", OnCopyPreViz2MAME);
            }
            else
            {
                m_ShortCuts.AttachToShortcut("copy_me_to_previz", OnCopyMAME2PreViz);
                m_ShortCuts.AttachToShortcut("copy_previz_to_me", OnCopyPreViz2MAME);
                m_ShortCuts.AttachToShortcut("me_preview_index", OnMEIndexChanged);
            }
        }

        private void AttachToStates()
        {
            m_ShortCuts.AttachToStateChange("virtualinputs_delegate", HandleLightingForDelegateChanged);
        }

        private void TheSwitcherPane_Loaded(object sender, RoutedEventArgs e)
        {
            // Same design mode and once-only guards as initialization. m_Loaded is set before the
            // view model check, so a pane first loaded without a view model also skips this setup
            // on later Loaded events.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            if (m_Loaded) return;
            m_Loaded = true;
            if (m_ViewModel == null)
                return;
            bool skipLoad = false;

            // A non-main pane still runs its setup but skips loading the session until the
            // switcher reports the ME tab has been opened the first time.
            if (!IsMain && !Switcher.bMETabOpenedFirstTime)
            {
                skipLoad = true;
            }

            SwitcherPaneViewSetup();

            if (!skipLoad)
            {
                LoadSession(SwitcherViewModel.LoadSwitcherXml.FromTCStart);
            }

            Preset_Dock.DockOpenChanged += Preset_Dock_DockOpening;
            // CpPane is looked up by the logical name "CpPane1" under the parent window. It stays
            // null when no such node exists, a case the bank handlers check. The cast throws if a
            // node by that name is not a CrosspointPane.
            theRoot = Controls.ControlsHelper.GetParentWindow(this);
            CpPane = (CrosspointPane)LogicalTreeHelper.FindLogicalNode(theRoot, "CpPane1");
        }

        private void SwitcherPaneViewSetup()
        {
            // This subscription is added on every call, so the Loaded guard is what keeps it to a
            // single handler.
            Switcher.SwitcherEffectLoadedEvent += Switcher_SwitcherEffectLoadedEvent;

            // One brush per row A to D. The loop runs up to the smaller of the brush count and the
            // row count, so a pane with two rows uses only the first two brushes.
            Brush[] paneBackgroundBrushes = new Brush[]
            {
                GetRowAForeground(this),
                GetRowBForeground(this),
                GetRowCForeground(this),
                GetRowDForeground(this),
            };
            // link the foreground colors
            for (var i = 0; i < Math.Min(paneBackgroundBrushes.Count(), m_RowControls.Count()); i++)
            {
                ((UserControl)m_RowControls[i]).Foreground = paneBackgroundBrushes[i];
            }

            // Wraps a session save as an existing preset (not a new one), with sources saved under
            // their input names, for use as a deferred action.
            m_DeferSaveToPresetAction = DeferredAction.Create(() => { m_ViewModel.SaveSession(SwitcherViewModel.IsNewPreset.No, Components.UI.Switcher.SimulatedInputData.SaveSourceAsInputName.Yes); });

            Preset_Dock.Visibility = Visibility.Visible;

            Tab_Background_new.Visibility = Visibility.Visible;


            // The main grid right-click handler is attached for every product type except
            // BRIDGE_ENGINE.
            if (Access.ProductType() != FrameWork.Versions.Base.CLR.ProductType.BRIDGE_ENGINE)
            {
                MainGrid.MouseRightButtonDown += OnMainGridMouseRightButtonDown;
            }

            
        }

        private void FinishedProcessingIncXml(object sender, FinishedProcessingMsgsEventArgs e)
        {
            // The block runs only on incoming messages while the outgoing data's PreLoad flag is
            // set. Clearing the flag means later incoming batches skip it until PreLoad is set
            // again, and the clear is bracketed by BeginChanges and FinishChangesSilently on the
            // outgoing message.
            if (DesignerProperties.GetIsInDesignMode(this)) return;

            //update the program and preview outputs only once after preset is loaded or when a router input changes
            if (e.Direction == ProcessSourceChanges.xml_direction.Incoming &&
                m_ViewModel != null && m_ViewModel.TheSwitcherPaneData.OutSimInpData.PreLoad)
            {
                SwitcherOutXmlMsg.BeginChanges();
                m_ViewModel.TheSwitcherPaneData.OutSimInpData.PreLoad = false;
                SwitcherOutXmlMsg.FinishChangesSilently();
            }

        }



        /// <summary>
        /// Assumes m_ShortCuts is already set, because it is used without a check. It also needs at
        /// least two row controls and view model rows on the main pane and four on other panes. The
        /// setup calls at the end run only after the rows are mapped.
        /// </summary>
        private void ConnectViewToViewModel(SwitcherViewModel svm)
        {
            m_ViewModel = svm;
            Preset_Dock.Model = m_ViewModel.MemPresetDockModel;
            // Each preset's thumbnail is refreshed when the dock is bound to the model.
            m_ViewModel.MemPresetDockModel.MemPresets.ForEach(memPreset => { memPreset.RefreshThumbnail(); });
            m_ViewModel.MemPresetDockModel.MemPresetLoadRequest += OnMemPresetLoad;
            m_ViewModel.MemPresetDockModel.MemPresetRequestDefault += OnMemPresetDefault;
            m_ViewModel.MemPresetDockModel.MemPresetImportFinished += MemPresetDockModel_MemPresetImportFinished;

            // Setup the look ahead preview 
            if (IsMain)
            {
                // On the main pane each look-ahead preview keeps its own object and is pointed
                // back at its parent sim data.
                m_ViewModel.TheSwitcherPaneData.OutSimInpData.LookAheadPreview.LookAheadMAMEPreviewParent = m_ViewModel.TheSwitcherPaneData.OutSimInpData;
                m_ViewModel.TheSwitcherPaneData.IncSimInpData.LookAheadPreview.LookAheadMAMEPreviewParent = m_ViewModel.TheSwitcherPaneData.IncSimInpData;
            }
            else
            {
                // Other panes replace their look-ahead previews with the shared ME_PREVIEW entry
                // (outgoing) and its Twin (incoming) and then repoint those shared objects'
                // parents to this pane, so the pane connected last owns them.
                m_ViewModel.TheSwitcherPaneData.OutSimInpData.LookAheadPreview = Switcher.AllSimulatedInputData[eSimInpDataType.ME_PREVIEW];
                m_ViewModel.TheSwitcherPaneData.IncSimInpData.LookAheadPreview = Switcher.AllSimulatedInputData[eSimInpDataType.ME_PREVIEW].Twin;
                m_ViewModel.TheSwitcherPaneData.OutSimInpData.LookAheadPreview.LookAheadMAMEPreviewParent = m_ViewModel.TheSwitcherPaneData.OutSimInpData;
                m_ViewModel.TheSwitcherPaneData.IncSimInpData.LookAheadPreview.LookAheadMAMEPreviewParent = m_ViewModel.TheSwitcherPaneData.IncSimInpData;
            }
            // Only the outgoing sim data runs SetupLookAheadPreview here.
            m_ViewModel.TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview(false);

            m_ViewModel.TheSwitcherPaneData.Composition = m_ViewModel.Composition;
            m_ViewModel.TheSwitcherPaneData.Composition.CompBinItemUpdateRequestChanged += CompBinItemUpdateRequestChanged;
            m_ViewModel.TheSwitcherPaneData.Composition.OpenCompBinChanged += OpenCompBin;
            m_ViewModel.TheSwitcherPaneData.Composition.CloseCompBinChanged += CloseCompBin;
            // Composition preset shortcut names are the switcher name plus a fixed suffix, so a
            // switcher named "me1" listens for "me1_comp_preset_select".
            m_ShortCuts.AttachToShortcut(m_ViewModel.TheSwitcherPaneData.SwitcherName + "_comp_preset_focus_select", this.OnShortCutCompPresetFocusSelect);
            m_ShortCuts.AttachToShortcut(m_ViewModel.TheSwitcherPaneData.SwitcherName + "_comp_preset_select", this.OnShortCutCompPresetSelect);

            // Setup the TBar position bindings between selected-input/next-row and tbar
            //                                                DANGER
            //                - DO NOT TOUCH THE FOLLOWING CALLS, 
            //                  ANY CHANGE WILL BREAK THE TBAR-TO-PRGBAR.
            //                  SIGNALLING SETUP IN SIMINPDATA
            //                                                DANGER
            #region DO NOT TOUCH THE FOLLOWING CALLS AT ALL! (constructor of simulated input data impose an association between (key, value) pairs of tbar, source)
            m_ViewModel.ConnectedToSwitcherView = true;
            m_ViewModel.ForcePresetSaveChanged += ViewModelForcePresetSaveChanged;
            m_ViewModel.NotifyViewToSave += ViewModelNotifyToSave;
            m_ViewModel.UnLoadPreset += ViewModelUnLoadPreset;
            m_ViewModel.BkgdHasTakenChanged += BkgdHasTakenChanged;
            MapSwitcherRow((IViewSwitcherRow)m_RowControls[0], m_ViewModel.ListOfSwitcherRows[0]);
            MapSwitcherRow((IViewSwitcherRow)m_RowControls[1], m_ViewModel.ListOfSwitcherRows[1]);
            if (!IsMain)
            {
                MapSwitcherRow((IViewSwitcherRow)m_RowControls[2], m_ViewModel.ListOfSwitcherRows[2]);
                MapSwitcherRow((IViewSwitcherRow)m_RowControls[3], m_ViewModel.ListOfSwitcherRows[3]);
            }
            #endregion
            // These steps run after the rows are mapped to their view model rows.
            SourcesChangesSetup();
            BKGDSetup();
            DSKsSetup();
            RowOptionsSetup();
            TransitionDelegateMEChangedSetup();
            FXViewClearShortCutsMacroLogging();
            FXViewPrepareShortCutsMacroLogging();
        }

        private void MapSwitcherRow(IViewSwitcherRow TargetSwitcherRow, SwitcherRow SourceSwitcherRow)
        {
            TargetSwitcherRow.ViewModelSwitcherRow = SourceSwitcherRow;
        }

        private void RowOptionsSetup()
        {
            // With no row models nothing is bound. Otherwise the code assumes two models on the
            // main pane and four elsewhere, and it reads them by index.
            var rowOptionsList = m_ViewModel.TheSwitcherPaneData.RowModels;
            if (rowOptionsList.Count() == 0) return;

            var rowOptions = AllRowOptions.ElementAt(0);
            var model = rowOptionsList[0];
            rowOptions.Model = model;
            // The row's group color follows the model one way; the view never writes the color
            // back.
            m_RowControls[0].SetBinding(SwitcherButtonRow.GroupColorProperty, new System.Windows.Data.Binding("GroupColor") { Source = model, Mode = BindingMode.OneWay });

            rowOptions = AllRowOptions.ElementAt(1);
            model = rowOptionsList[1];
            rowOptions.Model = model;
            m_RowControls[1].SetBinding(SwitcherButtonRow.GroupColorProperty, new System.Windows.Data.Binding("GroupColor") { Source = model, Mode = BindingMode.OneWay });

            if (!IsMain)
            {
                rowOptions = AllRowOptions.ElementAt(2);
                model = rowOptionsList[2];
                rowOptions.Model = model;
                // On a PreViz pane the third and fourth rows receive their options model but no
                // group color binding.
                if (m_ViewModel.SwitcherPaneType != eSwitcherPaneType.PreViz)
                    m_RowControls[2].SetBinding(SwitcherButtonRow.GroupColorProperty, new System.Windows.Data.Binding("GroupColor") { Source = model, Mode = BindingMode.OneWay });

                rowOptions = AllRowOptions.ElementAt(3);
                model = rowOptionsList[3];
                rowOptions.Model = model;
                if (m_ViewModel.SwitcherPaneType != eSwitcherPaneType.PreViz)
                    m_RowControls[3].SetBinding(SwitcherButtonRow.GroupColorProperty, new System.Windows.Data.Binding("GroupColor") { Source = model, Mode = BindingMode.OneWay });
            }
        }

        internal void ResetColorGroupsToDefaults()
        {
            m_ViewModel.ResetColorGroupsToDefaults();
        }

        private void BKGDSetup()
        {
            // The simple layout creates its RockerDsk only if gridgrid has none yet and inserts it
            // at child index 2. The model is reassigned to the first DSK on every call.
            if (IsSimple)
            {
                if (gridgrid.Children.OfType<RockerDsk>().Count() == 0)
                {
                    RockerDsk = new RockerDsk();
                    BKGDControlSetup();
                    UpdateMode();
                    gridgrid.Children.Insert(2, RockerDsk);
                }
                RockerDsk.Model = m_ViewModel.TheSwitcherPaneData.DSKs.First();
                SubscribeToBKGDEvents();

            }
            else
            {
                // The toggle control is built only once; a later call skips construction and only
                // rebinds the models below.
                if (gridgrid.Children.OfType<LiveSet_DSK_Toggle_Control>().Count() == 0)
                {
                    LiveSet_BKGD_Toggle_Control = new LiveSet_DSK_Toggle_Control();

                    if (IsMain)
                    {
                        // The main pane hands its DSK source combobox to the first view model's
                        // first DSK. Other panes hand it to every view model after the first, so
                        // the main pane is expected to be first in the list.
                        Switcher.ListOfTheSwitcherViewModels.Take(1).ForEach((SwitcherViewModel SwitViewModel) =>
                        {
                            SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(0).DSKSourceCombobox =
                                 LiveSet_BKGD_Toggle_Control.Dsk.DSK_Source_Combobox;
                        });

                    }
                    else
                    {
                        Switcher.ListOfTheSwitcherViewModels.Skip(1).ForEach((SwitcherViewModel SwitViewModel) =>
                        {
                            SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(0).DSKSourceCombobox =
                                 LiveSet_BKGD_Toggle_Control.Dsk.DSK_Source_Combobox;
                        });
                    }
                    BKGDControlSetup();
                    UpdateMode();

                    // Inserting at index 2 puts the control at the same child position the
                    // RockerDsk uses in the simple layout.
                    gridgrid.Children.Insert(2, LiveSet_BKGD_Toggle_Control);

                    LiveSet_BKGD_Toggle_Control.FTBPressed += (s, e) =>
                    {
                        FTBAction();
                    };
                }
                // Removing the handler before adding it leaves exactly one ModeChanged
                // subscription when this setup runs again for the same model.
                if (m_ViewModel.TheSwitcherPaneData.FXMIXModel != null)
                {
                    LiveSet_BKGD_Toggle_Control.Model = m_ViewModel.TheSwitcherPaneData.FXMIXModel;
                    LiveSet_BKGD_Toggle_Control.Model.ModeChanged -= ModeChanged;
                    LiveSet_BKGD_Toggle_Control.Model.ModeChanged += ModeChanged;
                }
                LiveSet_BKGD_Toggle_Control.Dsk.Model = m_ViewModel.TheSwitcherPaneData.DSKs.First();
                SubscribeToBKGDEvents();
                // Only non-main panes bind a LiveSet model, and they use the same remove-then-add
                // pattern to avoid duplicate InfoChanged handlers.
                if (!IsMain)
                {
                    LiveSet_BKGD_Toggle_Control.LiveSet.Model = m_ViewModel.TheSwitcherPaneData.LiveSet.First();
                    LiveSet_BKGD_Toggle_Control.LiveSet.Model.InfoChanged -= LiveSet_InfoChanged;
                    LiveSet_BKGD_Toggle_Control.LiveSet.Model.InfoChanged += LiveSet_InfoChanged;
                }
                //after the bkgd knob is setup, update the bkgd knob level
                if(Switcher.bFinishedLoading)
                {
                    // Once the switcher has finished loading, the current background T-bar
                    // position is pushed into DSK progress bar 0 so the knob matches it.
                    m_ViewModel.UpdateDSKsPrgBar(0, m_ViewModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.Value);
                }

            }
        }

 
    }
}
