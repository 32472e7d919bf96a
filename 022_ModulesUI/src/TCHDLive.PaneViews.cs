/*
 * Switches the window's main switcher area between several switcher views and keeps the tab state,
 * view-model flags, iso monitors and data-link keys in step with it. SimpleTabHandler works out
 * which tab was chosen and calls SetupMainSwitcherPaneView, SetupSimpleSwitcherPaneView or
 * SetupShowView on the main window. Each setup method finds its view in the shared
 * Switcher.ListOfISwitcherViewPane, or builds and registers it there, then removes the competing
 * views from Main_Switcher_Area and adds its own. In the Tcs product, the session attribute
 * "tcs_tab_selection" records the chosen tab: SimpleTabHandler reads and writes it, and
 * MePaneTabSelectionChanged clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Components.UI.IsoMonitors;
using Components.UI.Services.Views;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.VideoControls.Interfaces;

namespace Modules.UI
{
    public partial class TCHDLive : Window, Components.UI.VideoControls.I_PreviewHandler, Components.UI.CG.ITitleEditOwner, Components.UI.Macros.IMacroVarsDatalink, Components.UI.Services.Interfaces.Entities.IShortcutProvider, Components.UI.Services.Interfaces.Services.ITCHDLiveService, Components.UI.Ext.IExtApp, Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd, System.IDisposable
    {
        /// <summary>
        /// Has two stages. The first runs only in the Tcs product and may replace Standard_Tab with
        /// Simple_Tab, so the index stage later works on Simple_Tab. It then restores the stored
        /// tab selection from the session. The second stage maps the tab to a pane number and sets
        /// up that pane.
        /// </summary>
        void SimpleTabHandler(object sender)
        {
            if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Tcs)
            {
                if (sender == Standard_Tab)
                {
                    sender = Simple_Tab;
                   
                    // A null attribute and an empty one are handled differently. Null selects
                    // Simple_Tab outright. Empty selects it only when "me_tab_index" is also
                    // empty. Empty is what MePaneTabSelectionChanged writes.
                    string SimpleTabSelection = Components.UI.Config.SessionHandler.m_SessionHandlerSingleton.GetAttribute("tcs_tab_selection");

                    if (SimpleTabSelection != null)
                    {
                        if (!string.IsNullOrEmpty(SimpleTabSelection))
                        {
                            string IndexOfTabToSelect = SimpleTabSelection;

                            // Matches the stored name against the Name of each mega tab and stops
                            // at the first match. If no name matches, nothing is selected here.
                            foreach (OnyxLowerTabItem TabKey in megaTabTabs.Keys)
                            {
                                if (Components.UI.Controls.ControlsHelper.FastEquals(TabKey.Name, IndexOfTabToSelect))
                                {
                                    ParentTabControl_SimpleTabs.SelectedItem = TabKey;
                                    TabKey.IsSelected = true;

                                    // SetCurrentTab is queued at Input priority rather than called
                                    // directly, so it runs after the current selection change has
                                    // been processed.
                                    base.Dispatcher.BeginInvoke(new System.Action(() => SetCurrentTab(TabKey)), System.Windows.Threading.DispatcherPriority.Input, new object[0]);

                                    break;
                                }

                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(Components.UI.Config.SessionHandler.m_SessionHandlerSingleton.GetAttribute("me_tab_index")))
                            {
                                ParentTabControl_SimpleTabs.SelectedItem = Simple_Tab;
                                Simple_Tab.IsSelected = true;
                            }
                        }
                    }
                    else
                    {
                        ParentTabControl_SimpleTabs.SelectedItem = Simple_Tab;
                        Simple_Tab.IsSelected = true;
                    }
                }
                else if (sender == Simple_Tab)
                {
                    // The stored selection is moved to Simple_Tab only when one is already
                    // recorded, and the other mega tabs are then deselected. An empty value,
                    // written by MePaneTabSelectionChanged, is left as it is.
                    if (!string.IsNullOrEmpty(Components.UI.Config.SessionHandler.m_SessionHandlerSingleton.GetAttribute("tcs_tab_selection")))
                    {
                        Components.UI.Config.SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", Simple_Tab.Name, true);

                        Components.UI.Controls.ControlsHelper.ForEach(megaTabTabs.Keys, (tab) =>
                        {
                            if(tab != Simple_Tab)
                            { tab.IsSelected = false; }
                        });
                    }
                }                 
            }

            
            if (Components.UI.Switcher.Entities.Versioning.SimpleUI && sender is TabItem)
            {
                // The pane number is the tab's position among the visible TabItems plus an offset:
                // 1 normally, 2 in Tcs. For example, the first visible tab gives 0+1=1 (main
                // switcher) normally, or 0+2=2 (simple switcher) in Tcs. A tab that isn't found
                // gives IndexOf -1, so 0 normally (no pane) or 1 in Tcs (main switcher).
                int indexOffSet = 1;

                if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Tcs)
                {
                    indexOffSet = 2;
                }

                // work out which tab is selected and process a size changed event on load
                int tabPane = ParentTabControl_SimpleTabs.Items
                    .OfType<TabItem>()
                    .Where(ti => ti.Visibility == Visibility.Visible)
                    .ToList()
                    .IndexOf((TabItem)sender) + indexOffSet;

                // The work is done on the application's main window when it is a TCHDLive, not
                // necessarily on this instance.
                if (Application.Current.MainWindow is TCHDLive MainWindow)
                {
                    // set the size of the monitors the moment that the panel opens to load the graph with the correct size
                    MainWindow.ProcessMonitorsSizeChange();

                    // need to explicitly show main switcher since it gets reset everytime we switch between tabs
                    if (tabPane == 1)   // main switcher
                    {
                        MainWindow.SetupMainSwitcherPaneView();
                    }
                    else if (tabPane == 2)  // simple switcher
                    {
                        MainWindow.SetupSimpleSwitcherPaneView();
                    }
                    else if (tabPane == 3) // Show View
                    {
                        MainWindow.SetupShowView();
                    }
                      
                }
            }
        }

        // Workaround to disable simple tab header if a mega tab header was clicked
        protected void MePaneTabSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Runs only in Tcs, when something was actually added to the selection and mega tabs
            // exist. It clears the stored selection to an empty string so SimpleTabHandler takes
            // its empty-value branch next time, and it deselects every mega tab.
            if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Tcs && e.AddedItems.Count > 0 && megaTabTabs.Count > 0)
            {
                Components.UI.Config.SessionHandler.m_SessionHandlerSingleton.SetAttribute("tcs_tab_selection", string.Empty, true);

                Components.UI.Controls.ControlsHelper.ForEach(megaTabTabs.Keys, (tab) =>
                {
                    tab.IsSelected = false;
                });
                
            }
        }

        // Show Tab will only be created once then reuse the same instance throughout
        private void SetupShowView()
        {
            // Only the first SimpleSwitcherPaneView and the first SwitcherPaneView are removed, so
            // each is expected to appear in the area at most once.
            IEnumerable<SimpleSwitcherPaneView> mainSwitcherSimpleSwitcherPaneCollection = Main_Switcher_Area.Children.OfType<SimpleSwitcherPaneView>();
            if (mainSwitcherSimpleSwitcherPaneCollection.FirstOrDefault() != null)
            {
                Main_Switcher_Area.Children.Remove(mainSwitcherSimpleSwitcherPaneCollection.FirstOrDefault());
            }

            IEnumerable<SwitcherPaneView> mainSwitcherPaneCollection = Main_Switcher_Area.Children.OfType<SwitcherPaneView>();
            if (mainSwitcherPaneCollection.FirstOrDefault() != null)
            {
                Main_Switcher_Area.Children.Remove(mainSwitcherPaneCollection.FirstOrDefault());
            }

            // The show tab is built lazily and kept in _showTab, so later calls re-add the same
            // instance instead of creating a new one.
            if (_showTab == null)
            {
                _showTab = new Components.UI.Switcher.ShowTab();
            }

            if (Main_Switcher_Area.Children.Count == 0)
            {
                Main_Switcher_Area.Children.Add(_showTab);
            }
            else
            {
                // Insert at index 1 needs at least one remaining child, and this branch guarantees
                // that. If exactly one child remains, the show tab goes after it.
                if (!Main_Switcher_Area.Children.Contains(_showTab))
                {
                    Main_Switcher_Area.Children.Insert(1,_showTab);

                }
            }
        }

        /// <summary>
        /// Reuses the registered Main pane if one exists. Otherwise it creates one, inserts it at
        /// the head of the shared pane list and configures it once. The configuration block is
        /// skipped for a reused pane.
        /// </summary>
        internal void SetupMainSwitcherPaneView()
        {
            if (Main_Switcher_Area is null)
                return;

            ISwticherViewPane switcherPane = null;

            // Short-circuit order matters: when the list is empty the lookup is skipped and
            // switcherPane stays null, so a new pane is built either way.
            if (Switcher.ListOfISwitcherViewPane.Count == 0 || (switcherPane = Switcher.ListOfISwitcherViewPane.FirstOrDefault(ISVP => ISVP.TheSwitcherViewType == SwitcherViewType.Main)) == null)
            {
                Brush r1 = (Brush)new BrushConverter()?.ConvertFrom("#FF960000");
                Brush r2 = (Brush)new BrushConverter()?.ConvertFrom("#FF178B00");
                Brush r3 = (Brush)new BrushConverter()?.ConvertFrom("#FF455B00");

                // The brushes are frozen before they are handed to the pane, which makes them
                // read-only and lets them be shared without change tracking.
                r1?.Freeze();
                r2?.Freeze();
                r3?.Freeze();

                // Unlike the simple and HLC100 setups, this pane goes only into
                // ListOfISwitcherViewPane, and at index 0 rather than at the end.
                switcherPane = new SwitcherPaneView(true);
                Switcher.ListOfISwitcherViewPane.Insert(0, (SwitcherPaneView)switcherPane);

                ((SwitcherPaneView)switcherPane).Name = "TheSwitcherPane";
                SwitcherPaneView.SetSwitcherName((SwitcherPaneView)switcherPane, eLayerPrefix.A);
                SwitcherPaneView.SetSwitcherPaneType((SwitcherPaneView)switcherPane, eSwitcherPaneType.Main);
                ((SwitcherPaneView)switcherPane).AllowedConfigurationModes = SwitcherConfigurationMode.PerInput;

                ShortcutsManager.SetPrefix((SwitcherPaneView)switcherPane, "main");
                ViewStateManager.SetName((SwitcherPaneView)switcherPane, "main_switcher");

                ((SwitcherPaneView)switcherPane).VirtualInputIndex = 0;
                ((SwitcherPaneView)switcherPane).Foreground = (SolidColorBrush)FindResource("UIForegroundTextHIBrush");

                SwitcherPaneView.SetRowAForeground((SwitcherPaneView)switcherPane, r1);
                SwitcherPaneView.SetRowBForeground((SwitcherPaneView)switcherPane, r2);
                SwitcherPaneView.SetRowCForeground((SwitcherPaneView)switcherPane, r3);

                ((SwitcherPaneView)switcherPane).Margin = new Thickness(0, 0, 0, 0);
                ((SwitcherPaneView)switcherPane).HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            // With no view models, the method returns before touching the area. A pane created
            // above stays registered in the list but is not shown.
            if (Switcher.ListOfTheSwitcherViewModels is null || Switcher.ListOfTheSwitcherViewModels.Count == 0)
                return;

            SwitcherViewModel theFirstSVM = Switcher.ListOfTheSwitcherViewModels.First();
            // Only the first view model is switched to the Main view.
            theFirstSVM?.TheSwitcherPaneData.SetSwitcherView(SwitcherViewType.Main);
            
            IEnumerable<SimpleSwitcherPaneView> mainSwitcherSimpleSwitcherPaneCollection = Main_Switcher_Area.Children.OfType<SimpleSwitcherPaneView>();
            if (mainSwitcherSimpleSwitcherPaneCollection.FirstOrDefault() != null)
            {
                Main_Switcher_Area.Children.Remove(mainSwitcherSimpleSwitcherPaneCollection.FirstOrDefault());
            }

            IEnumerable<Components.UI.Switcher.ShowTab> mainSwitcherShowCollection = Main_Switcher_Area.Children.OfType<Components.UI.Switcher.ShowTab>();
            if (mainSwitcherShowCollection.FirstOrDefault() != null)
            {
                Main_Switcher_Area.Children.Remove(mainSwitcherShowCollection.FirstOrDefault());
            }

            // The pane is added only if no SwitcherPaneView is already in the area, so repeated
            // calls never stack duplicates.
            if (Main_Switcher_Area.Children.OfType<SwitcherPaneView>().Count() == 0)
            {
                Main_Switcher_Area.Children.Add((SwitcherPaneView)switcherPane);
            }
        }

        /// <summary>
        /// Follows the same find-or-create pattern as the main setup, but for the Simple view type.
        /// The new pane is appended to both ListOfISwitcherViewPane and ListOfISwitcherView, and
        /// only row A gets a brush.
        /// </summary>
        internal void SetupSimpleSwitcherPaneView()
        {
            if (Main_Switcher_Area is null)
                return;

            ISwticherViewPane switcherPane = null;

            if (Switcher.ListOfISwitcherViewPane.Count == 0 || (switcherPane = Switcher.ListOfISwitcherViewPane.FirstOrDefault(ISVP => ISVP.TheSwitcherViewType == SwitcherViewType.Simple)) == null)
            {
                Brush r1 = (Brush)new BrushConverter().ConvertFrom("#FF960000");
                r1?.Freeze();

                switcherPane = new SimpleSwitcherPaneView();
                Switcher.ListOfISwitcherViewPane.Add(switcherPane);
                Switcher.ListOfISwitcherView.Add((ISwitcherView)switcherPane);

                ((SimpleSwitcherPaneView)switcherPane).Name = "TheSwitcherPane";
                SimpleSwitcherPaneView.SetSwitcherName((SimpleSwitcherPaneView)switcherPane, eLayerPrefix.A);
                SimpleSwitcherPaneView.SetSwitcherPaneType((SimpleSwitcherPaneView)switcherPane, eSwitcherPaneType.Main);
                ((SimpleSwitcherPaneView)switcherPane).AllowedConfigurationModes = SwitcherConfigurationMode.PerInput;

                ShortcutsManager.SetPrefix((SimpleSwitcherPaneView)switcherPane, "main");
                ViewStateManager.SetName((SimpleSwitcherPaneView)switcherPane, "main_switcher");

                ((SimpleSwitcherPaneView)switcherPane).VirtualInputIndex = 0;

                SimpleSwitcherPaneView.SetRowAForeground((SimpleSwitcherPaneView)switcherPane, r1);

                ((SimpleSwitcherPaneView)switcherPane).Margin = new Thickness(0,0,0,0);
                ((SimpleSwitcherPaneView)switcherPane).HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            if (Switcher.ListOfTheSwitcherViewModels is null || Switcher.ListOfTheSwitcherViewModels.Count == 0)
                return;

            SwitcherViewModel theFirstSVM = Switcher.ListOfTheSwitcherViewModels.First();
            theFirstSVM?.TheSwitcherPaneData.SetSwitcherView(SwitcherViewType.Simple);

            // In Tcs, the view model at VirtualInputIndex 0 is marked as activated in the Simple
            // view and every other one as Main. For example, indices 0, 1 and 2 become Simple,
            // Main and Main.
            if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Tcs)
            {
                foreach (SwitcherViewModel SVM in Switcher.ListOfTheSwitcherViewModels)
                {
                    if (SVM.VirtualInputIndex == 0)
                    {
                        SVM.TheSwitcherPaneData.TcsActivatedSwitcherViewType = SwitcherViewType.Simple;
                    }
                    else
                    {
                        SVM.TheSwitcherPaneData.TcsActivatedSwitcherViewType = SwitcherViewType.Main;
                    }
                }
            }

            theFirstSVM?.SetEXPRESSDelegate("");

            // The simple view replaces the main pane and the show tab. The final check keeps a
            // second SimpleSwitcherPaneView from being added.
            IEnumerable<SwitcherPaneView> mainSwitcherPaneCollection = Main_Switcher_Area.Children.OfType<SwitcherPaneView>();
            if (mainSwitcherPaneCollection.FirstOrDefault() != null)
            {
                Main_Switcher_Area.Children.Remove(mainSwitcherPaneCollection.FirstOrDefault());
            }

            IEnumerable<Components.UI.Switcher.ShowTab > mainSwitcherShowCollection = Main_Switcher_Area.Children.OfType<Components.UI.Switcher.ShowTab>();
            if (mainSwitcherShowCollection.FirstOrDefault() != null)
            {
                Main_Switcher_Area.Children.Remove(mainSwitcherShowCollection.FirstOrDefault());
            }

            if (Main_Switcher_Area.Children.OfType<SimpleSwitcherPaneView>().Count() == 0)
            {
                Main_Switcher_Area.Children.Add((SimpleSwitcherPaneView)switcherPane);
            }
        }


        /// <summary>
        /// Follows the same find-or-create pattern for the HLC100 view type. This window is set as
        /// the pane's TitleEditOwner when it is created. Only SwitcherPaneView and ShowTab are
        /// removed from the area, so a SimpleSwitcherPaneView already there stays next to it.
        /// </summary>
        internal void SetupHLC100PaneView()
        {
            if (Main_Switcher_Area is null)
                return;

            ISwticherViewPane switcherPane = null;

            if (Switcher.ListOfISwitcherViewPane.Count == 0 || (switcherPane = Switcher.ListOfISwitcherViewPane.FirstOrDefault(ISVP => ISVP.TheSwitcherViewType == SwitcherViewType.HLC100)) == null)
            {
                Brush r1 = (Brush)new BrushConverter().ConvertFrom("#FF960000");
                r1?.Freeze();

                switcherPane = new Components.UI.Switcher.HLC100();
                ((Components.UI.Switcher.HLC100)switcherPane).TitleEditOwner = this;
                Switcher.ListOfISwitcherViewPane.Add(switcherPane);
                Switcher.ListOfISwitcherView.Add((ISwitcherView)switcherPane);

                ((Components.UI.Switcher.HLC100)switcherPane).Name = "TheSwitcherPane";
                Components.UI.Switcher.HLC100.SetSwitcherName((Components.UI.Switcher.HLC100)switcherPane, eLayerPrefix.A);
                Components.UI.Switcher.HLC100.SetSwitcherPaneType((Components.UI.Switcher.HLC100)switcherPane, eSwitcherPaneType.Main);
                ((Components.UI.Switcher.HLC100)switcherPane).AllowedConfigurationModes = SwitcherConfigurationMode.PerInput;

                ShortcutsManager.SetPrefix((Components.UI.Switcher.HLC100)switcherPane, "main");
                ViewStateManager.SetName((Components.UI.Switcher.HLC100)switcherPane, "main_switcher");

                ((Components.UI.Switcher.HLC100)switcherPane).VirtualInputIndex = 0;

                Components.UI.Switcher.HLC100.SetRowAForeground((Components.UI.Switcher.HLC100)switcherPane, r1);

                ((Components.UI.Switcher.HLC100)switcherPane).Margin = new Thickness(0, 0, 0, 0);
                ((Components.UI.Switcher.HLC100)switcherPane).HorizontalAlignment = HorizontalAlignment.Stretch;
            }

            if (Switcher.ListOfTheSwitcherViewModels is null || Switcher.ListOfTheSwitcherViewModels.Count == 0)
                return;

            SwitcherViewModel theFirstSVM = Switcher.ListOfTheSwitcherViewModels.First();
            theFirstSVM?.TheSwitcherPaneData.SetSwitcherView(SwitcherViewType.HLC100);

            IEnumerable<SwitcherPaneView> mainSwitcherPaneCollection = Main_Switcher_Area.Children.OfType<SwitcherPaneView>();
            if (mainSwitcherPaneCollection.FirstOrDefault() != null)
            {
                Main_Switcher_Area.Children.Remove(mainSwitcherPaneCollection.FirstOrDefault());
            }

            IEnumerable<Components.UI.Switcher.ShowTab> mainSwitcherShowCollection = Main_Switcher_Area.Children.OfType<Components.UI.Switcher.ShowTab>();
            if (mainSwitcherShowCollection.FirstOrDefault() != null)
            {
                Main_Switcher_Area.Children.Remove(mainSwitcherShowCollection.FirstOrDefault());
            }

            if (Main_Switcher_Area.Children.OfType<Components.UI.Switcher.HLC100>().Count() == 0)
            {
                Main_Switcher_Area.Children.Add((Components.UI.Switcher.HLC100)switcherPane);
            }
        }

        /// <summary>
        /// In Tcs, once all switcher presets are loaded, marks the view model whose
        /// VirtualInputIndex equals the shortcut value plus one as MixEffect and all others as
        /// None. For example, a value of 0 marks the view model at index 1. A value that isn't an
        /// Int32 sets every view model to None.
        /// </summary>
        public void OnMEIndexChanged(object sender, ShortcutEventArgs e)
        {
            if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Tcs && Switcher.bLoadedAllSwitcherPreset)
            {
                foreach (SwitcherViewModel SVM in Switcher.ListOfTheSwitcherViewModels)
                {
                    if (e.Value is Int32 theMEIndex && SVM.VirtualInputIndex == theMEIndex + 1)
                    {
                        SVM.TheSwitcherPaneData.TcsActivatedSwitcherViewType = SwitcherViewType.MixEffect;
                    }
                    else
                    {
                        SVM.TheSwitcherPaneData.TcsActivatedSwitcherViewType = SwitcherViewType.None;
                    }
                }
            }

            // The iso monitor refresh is queued on the dispatcher in every product, not only in
            // Tcs, and runs after this handler returns.
            Dispatcher.BeginInvoke(new Action(() => { UpdateIsoMonitors(e); }));

        }

        /// <summary>
        /// The event arguments are not used. Every iso monitor in every workspace is told to
        /// reprocess its rehearsal state.
        /// </summary>
        private void UpdateIsoMonitors(EventArgs e)
        {

            foreach (WorkspaceManager wsm in Workspaces)
            {
                foreach (IsoMonitorLayout monitor in wsm.IsoMonitors)
                {
                    monitor.ProcessRehearsalChanged();

                }
            }
        }
        /// <summary>
        /// Publishes session details to the command's data-link state. The four session keys are
        /// overwritten on every call.
        /// </summary>
        private void SetDataLinkFields()
        {
            m_TCHDCommand.DataLinkState.SetKey("Session Name", Components.UI.Config.SessionHandler.GetSessionHandler().GetSessionName());
            m_TCHDCommand.DataLinkState.SetKey("Session Type", Components.UI.Config.SessionHandler.GetSessionHandler().GetSessionTag());
            m_TCHDCommand.DataLinkState.SetKey("Session Encoding", Components.UI.Config.SwitcherProperties.PAL ? "PAL" : "NTSC");
            // The aspect ratio is written as X and Y joined by a colon. For example, 16 and 9 give
            // "16:9".
            m_TCHDCommand.DataLinkState.SetKey("Session Aspect Ratio", Components.UI.Config.SwitcherProperties.AspectRatioX.ToString() + ":" + Components.UI.Config.SwitcherProperties.AspectRatioY.ToString());

            // The score, clock and team-name keys are seeded only when they are absent, so values
            // already set are kept across calls.
            if (!m_TCHDCommand.DataLinkState.GetCurrentKeys().Contains("WelledexHomeScore"))
                m_TCHDCommand.DataLinkState.SetKey("WelledexHomeScore", "0");


            if (!m_TCHDCommand.DataLinkState.GetCurrentKeys().Contains("WelledexClock"))
                m_TCHDCommand.DataLinkState.SetKey("WelledexClock", "00:00");

            if (!m_TCHDCommand.DataLinkState.GetCurrentKeys().Contains("WelledexHomeTeamName"))
                m_TCHDCommand.DataLinkState.SetKey("WelledexHomeTeamName", "Home");

            if (!m_TCHDCommand.DataLinkState.GetCurrentKeys().Contains("WelledexGuestScore"))
                m_TCHDCommand.DataLinkState.SetKey("WelledexGuestScore", "0");

            if (!m_TCHDCommand.DataLinkState.GetCurrentKeys().Contains("WelledexGuestTeamName"))
                m_TCHDCommand.DataLinkState.SetKey("WelledexGuestTeamName", "Guest");
        }
    }
}
