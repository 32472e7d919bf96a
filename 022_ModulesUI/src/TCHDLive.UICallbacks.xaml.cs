/*
 * Handles the main switcher window's UI events. It shows and hides panes and saves their
 * visibility in the session, and it opens configuration popups placed within a display's working
 * area. It routes output-source changes to iso monitors, OpenGL previews and the output
 * configuration. It also restarts the macros process whenever it exits and builds the arguments
 * for the grab-still shortcut. Each popup is measured, given an absolute placement rectangle,
 * opened, and has FocusIxteZoWindowOnPopupClose re-attached to its Closed event. Iso monitor load
 * handlers share one lazily created context menu, and every opener points the single
 * InputConfigPanel at a column before showing it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xaml;
using Components.UI.CG;
using Components.UI.Config;
using static Components.UI.Controls.ControlsHelper;
using Components.UI.Ext;
using Components.UI.IsoMonitors;
using Components.UI.Macros;
using Components.UI.Publishing;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Framework.UI.Video;
using FrameWork.Versions.CLR;
using System.Timers;
using Components.UI.AudioMixer;
using Framework.UI;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Switcher.Interfaces;
using FrameWork.Data.CLR;
using Framework.UI.Graphics;
using System.Net.Http;
using Components.UI.LiveStory;
using Components.UI.PTZ;

namespace Modules.UI
{
    public partial class TCHDLive : Window, I_PreviewHandler, ITitleEditOwner, IMacroVarsDatalink, IShortcutProvider, ITCHDLiveService, IExtApp
    {
        #region UI CALLBACKS

        /// <summary>
        /// Picks the tab from the simple tabs control's selection. Index 0 gives the standard tab
        /// and index 1 the simple tab. Any other index, including -1 for no selection, falls back
        /// to the saved "simple_tab_index" session attribute. When nothing was selected, the chosen
        /// tab is also marked selected and passed to SimpleTabHandler; otherwise only the selector
        /// click handler runs.
        /// </summary>
        private void ToggleSwitcherVisibility(object sender, RoutedEventArgs e)
        {
            TabItem tcdefaultTab = null;
            int activeTabIndex = ParentTabControl_SimpleTabs.SelectedIndex;
            if (activeTabIndex == 0)
            {
                tcdefaultTab = Standard_Tab;
            }
            else if (activeTabIndex == 1)
            {
                tcdefaultTab = Simple_Tab;
            }
            else
            {
                string value = SessionHandler.GetSessionHandler().GetAttribute("simple_tab_index");
                int tabIndex = 0;
                if (!string.IsNullOrEmpty(value))
                {
                    // If the value does not parse, TryParse leaves tabIndex at 0, so the check
                    // below computes -1 and the standard tab is used.
                    int.TryParse(value, out tabIndex);
                }
                // Only a stored value of 2 selects the simple tab: "2" gives 1, which is the
                // simple tab, while "1" gives 0, which is the standard tab.
                tcdefaultTab = (tabIndex - 1) == 1 ? Simple_Tab : Standard_Tab;
            }

            // A SelectedIndex of -1 means no tab is selected, so the chosen tab must be selected
            // and handled explicitly, not just clicked.
            if (ParentTabControl_SimpleTabs.SelectedIndex == -1)
            {
                this.OnSelectorClickedII(tcdefaultTab, null);
                tcdefaultTab.IsSelected = true;
                this.SimpleTabHandler(tcdefaultTab);
                return;
            }

            this.OnSelectorClickedII(tcdefaultTab, null);
        }

        private void ToggleMEsVisibility(object sender, RoutedEventArgs e)
        {
            // One handler serves both the Checked and Unchecked events of the menu item.
            // Visibility comes from comparing the routed event name with CheckedEvent, so any
            // other event hides the pane. OnInterfaceApplicationDesktopSelected relies on this
            // when it passes synthetic RoutedEventArgs.
            bool show = e.RoutedEvent.Name.Equals(MenuItem.CheckedEvent.Name);
            MEPane_Tabs_grid.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            // The state is saved only when _serializeOnExit is set. While the workspace's
            // app-desktop menu item is checked, changes are not saved, so the stored value keeps
            // the state from outside desktop mode. Without a workspace or menu item, it is always
            // saved.
            if (_serializeOnExit)
            {
                if (interfaceWorkspace != null && interfaceWorkspace.AppDesktopMenuItem != null)
                {
                    if (!interfaceWorkspace.AppDesktopMenuItem.IsChecked)
                    {
                        SessionHandler.GetSessionHandler().SetAttribute("show_mes", show.ToString(), true);
                    }
                }
                else
                {
                    SessionHandler.GetSessionHandler().SetAttribute("show_mes", show.ToString(), true);
                }
            }
        }

        private void ToggleMediaTabsVisibility(object sender, RoutedEventArgs e)
        {
            bool show = e.RoutedEvent.Name.Equals(MenuItem.CheckedEvent.Name);
            Media_grid.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            // The media grid and the simple-borders grid both follow this one menu state.
            SimpleBorders_grid.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (_serializeOnExit)
            {
                if (interfaceWorkspace != null && interfaceWorkspace.AppDesktopMenuItem != null)
                {
                    if (!interfaceWorkspace.AppDesktopMenuItem.IsChecked)
                    {
                        SessionHandler.GetSessionHandler().SetAttribute("show_media_tabs", show.ToString(), true);
                    }
                }
                else
                {
                    SessionHandler.GetSessionHandler().SetAttribute("show_media_tabs", show.ToString(), true);
                }
            }
        }

        private void RequestDisplaySettingsDialog(object sender, RoutedEventArgs e)
        {
            // Measuring with infinite space fills DesiredSize with the panel's natural size before
            // the panel is shown; the centering below depends on that size.
            TheWorkspacesProcampPanel.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            var display = DisplayManager.PrimaryDisplay.WorkingArea;
            var mainScreenLeft = display.Left;
            var mainScreenTop = display.Top;
            var mainScreenWidth = display.Width;
            var mainScreenHeight = display.Height;

            // Centers the panel on the primary working area. For example, with Left 0, Width 1920
            // and a 600-wide panel, the left edge is 0 + 960 - 300 = 660.
            var popupLeft = mainScreenLeft + (mainScreenWidth / 2) - (TheWorkspacesProcampPanel.DesiredSize.Width / 2);
            var popupTop = mainScreenTop + (mainScreenHeight / 2) - (TheWorkspacesProcampPanel.DesiredSize.Height / 2);

            TheWorkspacesProcampPopup.Placement = PlacementMode.Absolute;
            TheWorkspacesProcampPopup.PlacementRectangle = new Rect(popupLeft, popupTop, 0, 0);
            TheWorkspacesProcampPopup.IsOpen = true;
            // Removing the handler before adding it keeps a single subscription, however often the
            // popup is opened.
            TheWorkspacesProcampPopup.Closed -= FocusIxteZoWindowOnPopupClose;
            TheWorkspacesProcampPopup.Closed += FocusIxteZoWindowOnPopupClose;
        }

        /// <summary>
        /// Reacts to a WorkspaceManager's app-desktop menu item. When the item is checked, the
        /// whole dock panel is set to Hidden, which keeps its layout space. When it is unchecked,
        /// the panel is restored and the saved "show_mes" and "show_media_tabs" values are
        /// reapplied through the toggle handlers using synthetic Checked or Unchecked events.
        /// </summary>
        private void OnInterfaceApplicationDesktopSelected(object sender, EventArgs e)
        {
            WorkspaceManager menuSelectInterface = sender as WorkspaceManager;
            if (menuSelectInterface != null && menuSelectInterface.AppDesktopMenuItem != null)
            {
                if (menuSelectInterface.AppDesktopMenuItem.IsChecked)
                {
                    UI_Dockpanel.Visibility = Visibility.Hidden;
                }
                else
                {
                    UI_Dockpanel.Visibility = Visibility.Visible;
                    // update mes
                    ToggleMEsVisibility(null, new RoutedEventArgs(SessionHandler.GetSessionHandler().GetAttribute("show_mes").ToLower().Equals("true") ? MenuItem.CheckedEvent : MenuItem.UncheckedEvent));
                    // The stored values come from bool.ToString(), which gives "True" or "False",
                    // so they are lowercased before being compared with "true".
                    ToggleMediaTabsVisibility(null, new RoutedEventArgs(SessionHandler.GetSessionHandler().GetAttribute("show_media_tabs").ToLower().Equals("true") ? MenuItem.CheckedEvent : MenuItem.UncheckedEvent));
                }
            }
        }

        /// <summary>
        /// Recomputes monitor sizes once the window has loaded. If any inputs are marked visible on
        /// the output or preview, it pushes both lists to every iso monitor of the sending
        /// workspace. This happens inside a change block on the display settings.
        /// </summary>
        private void OnAllIsosLoaded(object sender, EventArgs e)
        {
            if (m_Loaded)
            {
                ProcessMonitorsSizeChange();
            }

            WorkspaceManager ws = sender as WorkspaceManager;
            if (ws != null && m_inputsOnOutput.Count + m_inputsOnPreview.Count > 0)
            {
                using (RootViewModel.ChangeBlock block = new RootViewModel.ChangeBlock(_TcModel.DisplaySettings))
                {
                    // The whole pass over the monitors is repeated until ChangedAndSync accepts
                    // the block, so each retry reapplies the same two lists.
                    do
                    {
                        foreach (IsoMonitorLayout child in ws.IsoMonitors)
                        {
                            child.SetInputsVisibleOnOutput(m_inputsOnOutput);
                            child.SetInputsVisibleOnPreview(m_inputsOnPreview);
                        }
                    } while (!_TcModel.DisplaySettings.Owner.ChangedAndSync(block));
                }
            }
        }

        /// <summary>
        /// The windowed flag is set at once on the raising thread, while the dimension check is
        /// queued on the window's dispatcher, so it runs later on the UI thread with the new flag.
        /// </summary>
        protected void OnModuleDeveloperModeChanged(object sender, Framework.UI.Video.Switcher.DisplaySettings.DevModeEventArgs args)
        {
            m_WindowedMode = args.IsInDevMode;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                new Action(() =>
                {
                    ValidateUiDimensions(m_WindowedMode);
                }));

        }

        /// <summary>
        /// Acts only for rows that have an output index accepted by IsOutputIndependent. It filters
        /// bi-directional sources first, then updates each iso monitor in every workspace, each
        /// OpenGL preview rectangle, and finally m_TeeConfig, all with the row's video source.
        /// </summary>
        protected void OnOutputSourceChanged(object sender, OutputSourceChangedEventArgs e)
        {
            if (e.Row == null || e.Row.OutputIndex == null || !Components.UI.VideoControls.Interfaces.Constants.IsOutputIndependent(e.Row.OutputIndex.Value))
            {
                return;
            }

            FilterBiDirectionalSources(null, e.Row);

            foreach (var wsm in Workspaces)
            {
                foreach (IsoMonitorLayout child in wsm.IsoMonitors)
                {
                    // The guard at the top already returned for a null row or output index, so
                    // these checks pass here.
                    if (e.Row != null)
                    {
                        if (e.Row.OutputIndex != null)
                        {
                            child.ProcessOutputChanged(e.Row.OutputIndex.Value, OutputConfigPanel.GetVideoSource(e.Row));
                        }
                    }
                }
            }

            foreach (var oglp in m_PreviewRECTS)
            {
                ProcessOutputsForOpenGlPreview(e.Row, oglp);
            }

            if (e.Row != null)
            {
                if (e.Row.OutputIndex != null)
                {
                    m_TeeConfig.SetOutputSource(e.Row.OutputIndex.Value, OutputConfigPanel.GetVideoSource(e.Row));
                }
            }
        }

        /// <summary>
        /// Connector outputs skip the independence check; only bi-directional filtering runs for
        /// them.
        /// </summary>
        protected void OnConnectorOutputSourceChanged(object sender, OutputSourceChangedEventArgs e)
        {
            if (e.Row == null || e.Row.OutputIndex == null)
            {
                return;
            }

            FilterBiDirectionalSources(null, e.Row);
        }

        /// <summary>
        /// Maps the row's video source to an OpenGL preview source type and input number by its
        /// lowercased internal name. Names starting with "output" map to hardware outputs, and
        /// "program" or "program_clean" map to program output. "preview", "me_preview" and
        /// "me_program" map to simulated sources from a named column, and any other name is looked
        /// up as a column id. Nothing is sent without a row, an output index or a source.
        /// </summary>
        private void ProcessOutputsForOpenGlPreview(Modules.UI.OutputConfig.OutputConfigRow row, OpenGLPreview oglp)
        {
            if (row != null)
            {
                if (row.OutputIndex != null)
                {
                    Source outputConfigVideoSource = this.OutputConfigPanel.GetVideoSource(row);
                    if (outputConfigVideoSource == null)
                    {
                        return;
                    }

                    // switch the output video source
                    if (outputConfigVideoSource.InternalName.ToLower().StartsWith("output"))

                    {
                        // Joins the digits of the name, parses them and makes the result
                        // zero-based. For example, "Output3" gives 3 and then 2, and "output12"
                        // gives 11. With no digits, TryParse leaves 0 and the decrement gives -1.
                        int outputIndex = -1;
                        int.TryParse(new string(outputConfigVideoSource.InternalName
                            .ToCharArray() 
                            .Where(c => Char.IsDigit(c))
                            .ToArray()), out outputIndex);
                        outputIndex--;
                        oglp.ProcessOutputChanged(row.OutputIndex.Value, OpenGLPreview.VideoSourceHwOutput, outputIndex);
                    }
                    else if (outputConfigVideoSource.InternalName.ToLower().Equals("program") || outputConfigVideoSource.InternalName.ToLower().Equals("program_clean"))
                    {
                        // Both program names choose between clean and normal program output from
                        // the source's Clean flag, not from the name, and use input number 0.
                        var videoSource = outputConfigVideoSource.Clean ? OpenGLPreview.VideoSourceClean : OpenGLPreview.VideoSourceOutput;
                        var inputNumber = 0;
                        oglp.ProcessOutputChanged(row.OutputIndex.Value, videoSource, inputNumber);
                    }
                    else if (outputConfigVideoSource.InternalName.ToLower().Equals("preview"))
                    {
                        var vs = OpenGLPreview.VideoSourceSimulated;
                        // In the designer the input number is 0; otherwise it is read from the
                        // "PREVIEW" column, whose SwitcherInputNumber must have a value.
                        var inputNumber = DesignerProperties.GetIsInDesignMode(this) ? 0 : m_ColumnList.GetColumnByName("PREVIEW").SwitcherInputNumber.Value;
                        oglp.ProcessOutputChanged(row.OutputIndex.Value, vs, inputNumber);
                    }
                    else if (outputConfigVideoSource.InternalName.ToLower().Equals("me_preview"))
                    {
                        var vs = OpenGLPreview.VideoSourceSimulated;
                        var inputNumber = DesignerProperties.GetIsInDesignMode(this) ? 0 : m_ColumnList.GetColumnByName("ME_PREVIEW").SwitcherInputNumber.Value;
                        oglp.ProcessOutputChanged(row.OutputIndex.Value, vs, inputNumber);
                    }
                    else if (outputConfigVideoSource.InternalName.ToLower().Equals("me_program"))
                    {
                        var vs = OpenGLPreview.VideoSourceSimulated;
                        // "me_program" reads the column named "ME_FOLLOW", not a column named
                        // after the source.
                        var inputNumber = DesignerProperties.GetIsInDesignMode(this) ? 0 : m_ColumnList.GetColumnByName("ME_FOLLOW").SwitcherInputNumber.Value;
                        oglp.ProcessOutputChanged(row.OutputIndex.Value, vs, inputNumber);
                    }
                    else
                    {
                        // simulated source
                        var column = m_ColumnList.GetColumnById(outputConfigVideoSource.InternalName);
                        // An id that matches no column sends nothing to the preview.
                        if (column != null)
                        {
                            var vs = 0;
                            // The source type passed to the preview depends only on whether the
                            // column's switcher type is TalliedProTarga.
                            if (column.SwitcherType == Components.UI.Switcher.Interfaces.Constants.SwitcherType.TalliedProTarga)
                                vs = 6;
                            else
                                vs = 5;
                            var inputNumber = column.SwitcherInputNumber.Value;
                            oglp.ProcessOutputChanged(row.OutputIndex.Value, vs, inputNumber);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the macros helper running. When the process exits, this handler is detached from
        /// it and a new "Application.Macros.exe" is started from the current directory with the
        /// same handler attached. Each later exit therefore starts another instance.
        /// </summary>
        private void OnMacroApplicationExited(object sender, EventArgs e)
        {
            if (sender is Process)
            {
                (sender as Process).Exited -= new EventHandler(OnMacroApplicationExited);

                // Starting the process on a background thread keeps Process.Start off the thread
                // that raised Exited, and the thread does not keep the application alive.
                Thread t = new Thread(new ThreadStart(() =>
                {
                    ProcessStartInfo pi = new ProcessStartInfo();
                    pi.CreateNoWindow = true;
                    pi.ErrorDialog = false;
                    pi.FileName = "Application.Macros.exe";
                    pi.RedirectStandardError = true;
                    // UseShellExecute must be false for RedirectStandardError to be allowed.
                    pi.UseShellExecute = false;
                    pi.WorkingDirectory = Environment.CurrentDirectory;

                    Process p = new Process();
                    // Without EnableRaisingEvents, Exited never fires and the restart chain would
                    // stop after this instance.
                    p.EnableRaisingEvents = true;
                    p.Exited += new EventHandler(OnMacroApplicationExited);
                    p.StartInfo = pi;
                    p.Start();
                }));

                t.Name = "UI.OnMacroApplicationExited";
                t.IsBackground = true;
                t.Start();
            }
        }

        private void OnRequestOutputConfig(object sender, EventArgs e)
        {
            this.OutputConfigPanel.OpenCenteredOnPrimaryDisplay();
        }

        /// <summary>
        /// Places the live panel popup beside the sender on the sender's monitor and syncs the
        /// editor's preset from iso monitor senders. The fit checks below use the measured
        /// DesiredSize of OutputConfigPanel.
        /// </summary>
        private void OnRequestLivePanelConfig(object sender, EventArgs e)
        {
            this.OutputConfigPanel.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            FrameworkElement target = sender as FrameworkElement;
            if (target == null)
                return;

            Point trasnformedMonitorCoordinates;

            // For a window sender, the anchor is the window's top-right corner. For any other
            // element, it is the element's top-left in main-window coordinates, which this
            // window's Left and Top offset below.
            if (target is Window)
            {
                var window = target as Window;
                if (window == null)
                    return;

                trasnformedMonitorCoordinates = new Point(window.Left + window.Width, window.Top);
            }
            else
            {
                if (Application.Current == null)
                    return;

                var mainWindow = Application.Current.MainWindow;
                if (mainWindow == null)
                    return;

                // TransformToAncestor requires the target to be inside the main window's visual
                // tree; otherwise WPF throws.
                trasnformedMonitorCoordinates = target.TransformToAncestor(mainWindow).Transform(new Point(0, 0));
            }

            // compute popup top-left so it fits on the user's monitor
            var display = DisplayManager.GetDisplayFromPoint(target.PointToScreen(new Point(0, 0)));
            // The working area is taken from the display under the sender's screen position, so
            // the popup fits the monitor the sender is on.
            var mainScreenLeft = display.WorkingArea.Left;
            var mainScreenTop = display.WorkingArea.Top;
            var mainScreenWidth = display.WorkingArea.Width;
            var mainScreenHeight = display.WorkingArea.Height;

            var desiredPopupLeft = trasnformedMonitorCoordinates.X + this.Left;
            // Non-window anchors place the popup just below the element by adding its
            // ActualHeight; window anchors align with the top.
            var desiredPopupTop = trasnformedMonitorCoordinates.Y + this.Top + (target is Window ? 0 : target.ActualHeight);

            // If the popup would run past the bottom, it moves beside the anchor and aligns with
            // the anchor's top. It goes to the left when its full width still fits there, and
            // otherwise to the right of the target. For example, with an anchor X of 500, a
            // 600-wide panel and a screen left of 0, 500 - 600 is below 0, so the left edge
            // becomes 500 plus the target's ActualWidth.
            if (desiredPopupTop + this.OutputConfigPanel.DesiredSize.Height > mainScreenTop + mainScreenHeight)
            {
                if (trasnformedMonitorCoordinates.X + this.Left - this.OutputConfigPanel.DesiredSize.Width >= mainScreenLeft)
                {
                    desiredPopupLeft = trasnformedMonitorCoordinates.X + this.Left - this.OutputConfigPanel.DesiredSize.Width;
                }
                else
                {
                    desiredPopupLeft = trasnformedMonitorCoordinates.X + this.Left + target.ActualWidth;
                }

                desiredPopupTop = trasnformedMonitorCoordinates.Y + this.Top;
            }

            // Clamps to the right and bottom edges first, then to the left and top. If the panel
            // is larger than the working area, the top-left edge wins. For example, with width
            // 1920, a panel of 800 and a desired left of 1500, the left edge becomes Min(1120,
            // 1500) = 1120.
            var popupLeft = Math.Min((mainScreenLeft + mainScreenWidth) - this.OutputConfigPanel.DesiredSize.Width, desiredPopupLeft);
            var popupTop = Math.Min((mainScreenTop + mainScreenHeight) - this.OutputConfigPanel.DesiredSize.Height, desiredPopupTop);
            popupLeft = Math.Max(mainScreenLeft, popupLeft);
            popupTop = Math.Max(mainScreenTop, popupTop);

            TheLivePanelPopup.Placement = PlacementMode.Absolute;
            TheLivePanelPopup.PlacementRectangle = new Rect(popupLeft, popupTop, 0, 0);

            // Only iso monitor senders sync the editor's preset selection; other senders only open
            // the popup.
            var iso = sender as IsoMonitorLayout;

            if (iso != null && iso.IsoMonitorData != null)
            {
                Trace.WriteLine(iso.IsoMonitorData.LivePanelPresetSelection, "PRESET SELECTION");
                var changed = (TheLivePanelEditor.CurrentPresetSelectionIndex != iso.IsoMonitorData.LivePanelPresetSelection);

                if (changed)
                    TheLivePanelEditor.CurrentPresetSelectionIndex = iso.IsoMonitorData.LivePanelPresetSelection;

                // The active preset is set from the editor's index every time, whether or not it
                // changed.
                IsoMonitorData.TheLivePanelData.SetActivePreset(TheLivePanelEditor.CurrentPresetSelectionIndex);

                // The shared live panel data is handed to the editor only the first time or after
                // a preset change. IgnoreUpdating is raised for the assignment and lowered
                // afterward.
                if (TheLivePanelEditor.TheLivePanelData == null || changed)
                {
                    IsoMonitorData.TheLivePanelData.IgnoreUpdating = true;
                    TheLivePanelEditor.TheLivePanelData = IsoMonitorData.TheLivePanelData;
                    IsoMonitorData.TheLivePanelData.IgnoreUpdating = false;
                }
            }

            TheLivePanelPopup.IsOpen = true;
            TheLivePanelPopup.Closed -= FocusIxteZoWindowOnPopupClose;
            TheLivePanelPopup.Closed += FocusIxteZoWindowOnPopupClose;
        }

        /// <summary>
        /// Opens the selector bar popup on the display containing point (300, 300), resting on the
        /// bottom edge of that working area.
        /// </summary>
        private void SetupSelectorBar()
        {
            TheSelectorBarPopup.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));

            var display = DisplayManager.GetDisplayFromPoint(new System.Drawing.Point(300, 300));
            var mainScreenLeft = display.WorkingArea.Left;
            var mainScreenTop = display.WorkingArea.Top;
            var mainScreenWidth = display.WorkingArea.Width;
            var mainScreenHeight = display.WorkingArea.Height;

            var popupWidth = TheSelectorBarPopup.ActualWidth / 2;
            var popupHeight = TheSelectorBarPopup.ActualHeight;

            // Computes the left edge from half the working area's right edge minus half the
            // popup's ActualWidth. For example, with Left 0, Width 1920 and ActualWidth 400, the
            // left edge is 960 - 200 = 760. The top edge is the bottom of the working area minus
            // the popup's height.
            var popupLeft = (mainScreenLeft + mainScreenWidth) / 2d - popupWidth;
            var popupTop = mainScreenTop + mainScreenHeight - popupHeight;

            TheSelectorBarPopup.Placement = PlacementMode.Absolute;
            TheSelectorBarPopup.PlacementRectangle = new Rect(popupLeft, popupTop, 0, 0);
            TheSelectorBarPopup.IsOpen = true;
            TheSelectorBarPopup.Closed -= FocusIxteZoWindowOnPopupClose;
            TheSelectorBarPopup.Closed += FocusIxteZoWindowOnPopupClose;
        }

        private void OnRequestBufferConfig(object sender, RequestConfigArgs e)
        {
            // Only frame-buffer columns open the input configuration; any other request is
            // ignored.
            if (e.Column == null || e.Column.Type != Components.UI.Switcher.Interfaces.Constants.ColumnType.FrameBuffer)
                return;

            OpenInputConfig(e.Column, sender as FrameworkElement);
        }

        /// <summary>
        /// Fires the "grab_still" shortcut with a "sources" value naming what the monitor shows.
        /// Following the program or preview bus takes precedence, then the iso types DDR/store,
        /// frame buffer and multi-effect, then an output source, and finally an input. All numbers
        /// in the names are 1-based.
        /// </summary>
        private void OnRequestGrab(object sender, GrabArgs e)
        {
            IsoMonitorLayout iso = sender as IsoMonitorLayout;
            if (iso == null)
                return;

            ShortcutEventArgs sargs = new ShortcutEventArgs() { ShortcutName = "grab_still" };

            if (iso.IsoMonitorData.BusFollowing == IsoBus.Program)
            {
                sargs.SetValue("sources", "program");
            }
            else if (iso.IsoMonitorData.BusFollowing == IsoBus.Preview)
            {
                sargs.SetValue("sources", "preview");
            }
            else if (iso.IsoMonitorData.IsoType == IsoType.Ddr || iso.IsoMonitorData.IsoType == IsoType.Store)
            {
                Column ddrColumn = ColumnList.GetColumnList().GetColumn(iso.SwitcherIoIndex);
                if (ddrColumn != null)
                {
                    // A DDR or store column is numbered by its position among columns of its type
                    // ordered by ColumnIndex, so the second such column gives "ddr2". If it is not
                    // found, no "sources" value is set, but the shortcut still fires.
                    var ddrColumns = ColumnList.GetColumnList(ddrColumn.Type).OrderBy(x => x.ColumnIndex).ToList();
                    if (ddrColumns.Contains(ddrColumn))
                    {
                        sargs.SetValue("sources", "ddr" + (ddrColumns.IndexOf(ddrColumn) + 1));
                    }
                }
            }
            else if (iso.IsoMonitorData.IsoType == IsoType.FrameBuffer)
            {
                var fbColumns = ColumnList.GetColumnList().GetColumnByType(Components.UI.Switcher.Interfaces.Constants.ColumnType.FrameBuffer).OrderBy(x => x.ColumnIndex).ToList();
                Column fbColumn = ColumnList.GetColumnList().GetColumn(iso.SwitcherIoIndex);
                if (fbColumn != null && fbColumns.Contains(fbColumn))
                {
                    sargs.SetValue("sources", "framebuffer" + (fbColumns.IndexOf(fbColumn) + 1));
                }
            }
            else if (iso.IsoMonitorData.IsoType == IsoType.MultiEffect)
            {
                Column meColumn = ColumnList.GetColumnList().GetColumn(iso.SwitcherIoIndex);
                int meNum;
                // The number comes from the column Id after its first character is dropped, so Id
                // "M2" gives "me2". If the rest does not parse, no "sources" value is set.
                if (meColumn != null && int.TryParse(meColumn.Id.Remove(0, 1), out meNum))
                {
                    sargs.SetValue("sources", "me" + meNum);
                }
            }
            else if (iso.IsoMonitorData.IsoSource == IsoSource.Output)
            {
                // IsoSourceIndex 0 gives "output1" and SwitcherIoIndex 0 gives "input1".
                sargs.SetValue("sources", "output" + (iso.IsoSourceIndex + 1));
            }
            else
            {
                sargs.SetValue("sources", "input" + (iso.SwitcherIoIndex + 1));
            }

            // "addto" is set to false only when asked; otherwise the key is left unset.
            if (e.IsDontAddToRequested)
            {
                sargs.SetValue("addto", false);
            }

            Shortcuts.GetShortcuts().TriggerShortcut(sargs.ShortcutName, sargs);
        }

        /// <summary>
        /// Binds the monitor's tracking and hotspot adjustment flags two-way to the input panel's
        /// tracker and hotspot controls, then opens the panel. SetBinding replaces any earlier
        /// binding on those properties, so repeated opens do not stack bindings.
        /// </summary>
        private void OnRequestConfig(object sender, RequestIsoConfigArgs e)
        {
            IsoMonitorLayout isoMonitor = sender as IsoMonitorLayout;

            if (isoMonitor == null)
                return;

            Column column = Components.UI.Switcher.Switcher.TheColumnList.GetColumn(isoMonitor.SwitcherIoIndex);

            BindingOperations.SetBinding(isoMonitor, IsoMonitorLayout.IsAdjustingTrackingProperty, new Binding() { Source = this.InputConfigPanel.TrackerControl, Path = new PropertyPath("IsAdjustingTracking"), Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(isoMonitor, IsoMonitorLayout.IsAdjustingHotspotsProperty, new Binding() { Source = this.InputConfigPanel.HotSpotsControl, Path = new PropertyPath("IsAdjustingHotspots"), Mode = BindingMode.TwoWay });

            // If the column lookup returned null, OpenConfigPanel returns at once, but the
            // bindings above are already in place.
            OpenConfigPanel(sender as FrameworkElement, column, e.EatFirstMouseUp, null);
        }

        /// <summary>
        /// Opens the input configuration panel on a column: the panel takes the column and its
        /// external source controller, restores the column's monitor mode, lets the mouse-up of
        /// the opening click pass when asked to, and shows itself over the switcher window.
        /// </summary>
        private void OpenConfigPanel(FrameworkElement target, Column column, bool eatFirstMouseUp = false, object data = null)
        {
            if (column == null)
                return;

            InputConfigPanel.Column = column;
            // The controller is replaced only when the input number indexes the controller list.
            // Otherwise the panel keeps the previous column's controller. A null input number
            // makes both comparisons false.
            if (column.SwitcherInputNumber >= 0 && column.SwitcherInputNumber < m_ExtInputVideoSourceControllerList.Count)
            {
                InputConfigPanel.ExternalInputSourceController = m_ExtInputVideoSourceControllerList[column.SwitcherInputNumber.Value];
            }
            // Runs after both Column and the controller are set, because the mode state is loaded
            // for that pair.
            InputConfigPanel.LoadInputMonitorModeState();

            if (eatFirstMouseUp)
                InputConfigPanel.EatAMouseUp();

            InputConfigPanel.OpenCenteredOnPrimaryDisplay();
            InputConfigPanel.Activate();
            // Raised after Activate, so handlers see the panel already open.
            OnConfigPopupOpened(InputConfigPanel, EventArgs.Empty);
        }

        /// <summary>
        /// Binds an iso monitor's program state (its name, "INPROGRAM") to the output rows' key
        /// ("iso0_prgfollow"). No output row or monitor carries that state, so there is nothing to
        /// bind.
        /// </summary>
        private void SetBindings(string stateName, Modules.UI.OutputConfig.OutputConfigRow[] rows, string key)
        {
        }

        private void OpenInputConfig(Column col, FrameworkElement target)
        {
            this.OpenConfigPanel(target, col, false, null);
        }

        void ITCHDLiveService.ShowConfigPanel(FrameworkElement target, object data, object column)
        {
            // Arguments that are not a Column are ignored.
            if (column is Column)
            {
                OpenConfigPanel(target, column as Column, false, data);
            }
        }

        private void InputConfigPanel_KeyboardPressed(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Key presses in the panel are forwarded to the window's preview key handler, so the
            // window's key handling runs for them too.
            OnPreviewKeyDown(this, e);
        }

        void ITCHDLiveService.ShowPTZPresets(object column, bool auto_close)
        {
            NetUtilities.InvokeIfNecessary(new Action(() =>
            {
                OpenConfigPanel(null, column as Column, false, null);

                InputConfigPanel.ShowPTZPresets();

                if (auto_close)
                {
                    // Each call resets the timestamp, and the timer is created once with a 200 ms
                    // tick. The panel hides at the first tick more than 3000 ms after the last
                    // call. For example, calls at 0 s and 2.5 s hide it shortly after 5.5 s.
                    _auto_close_last_update = DateTime.Now;
                    if (_auto_close_timer == null)
                    {
                        _auto_close_timer = new DispatcherTimer();
                        _auto_close_timer.Interval = TimeSpan.FromMilliseconds(200);
                        _auto_close_timer.Tick += (a, b) =>
                        {
                            if ((DateTime.Now - _auto_close_last_update).TotalMilliseconds > 3000)
                            {
                                _auto_close_timer.Stop();
                                InputConfigPanel.Hide();
                            }
                        };
                    }
                    _auto_close_timer.Start();
                }
            }));
        }

        protected void UpdateConfigPanelAutocolor(object sender, EventArgs e)
        {
            // Reloads the autocolor values from the panel's own config; nothing happens when there
            // is no config.
            if (this.InputConfigPanel.InputAutoColorConfig != null)
            {
                this.InputConfigPanel.LoadAutocolorValues(
                    this.InputConfigPanel.InputAutoColorConfig.IsEnabled,
                    this.InputConfigPanel.InputAutoColorConfig.Multicam,
                    this.InputConfigPanel.InputAutoColorConfig.IsListenOnly);
            }
        }

        /// <summary>
        /// Sets up a main iso monitor once it loads. It attaches the shared context menu and the
        /// output-row bindings, registers the monitor with the interface workspace, and refreshes
        /// the iso monitors. It then points the input panel at this monitor's column, so the last
        /// monitor loaded with a valid input number becomes the panel's column.
        /// </summary>
        private void OnMainIsoMonitorLoaded(object sender, EventArgs e)
        {
            IsoMonitorLayout instance = sender as IsoMonitorLayout;

            if (instance == null)
                return;

            // Only the exact string "false" disables the menu; any other value, including "False",
            // keeps it.
            if (!Access.Setting("/features/has_iso_context_menu").Equals("false"))
            {
                if (m_IsoContextMenu == null)
                {
                    // FindResource throws if the key is missing. The cast gives null for a
                    // resource of another type, in which case the next loaded monitor tries again.
                    m_IsoContextMenu = instance.FindResource("MonitorContextMenu") as IsoContextMenu;
                    if (m_IsoContextMenu != null)
                    {
                        m_IsoContextMenu.Crosspoints = this._CrosspointModel;
                    }
                }
                instance.IdleContextMenu = m_IsoContextMenu;

            }

            if (this.OutputConfigPanel != null)
            {
                // Without rows yet, the binding waits for RowsCreated; each load that finds Rows
                // null adds one more handler.
                if (this.OutputConfigPanel.Rows == null)
                {
                    this.OutputConfigPanel.RowsCreated += (a, b) =>
                    {
                        this.SetBindings("INPROGRAM", this.OutputConfigPanel.Rows, "iso0_prgfollow");
                    };
                }
                else
                {
                    this.SetBindings("INPROGRAM", this.OutputConfigPanel.Rows, "iso0_prgfollow");
                }
            }

            interfaceWorkspace.OnIsoMonitorInitialized(sender, e);

            UpdateIsoMonitors(new SimulatedInputNumChangedEventArgs(0));

            Column column = Switcher.TheColumnList.GetColumn(instance.SwitcherIoIndex);
            // The column must exist, because its SwitcherInputNumber is read without a null check.
            if (column.SwitcherInputNumber >= 0 && column.SwitcherInputNumber < m_ExtInputVideoSourceControllerList.Count)
            {
                InputConfigPanel.ExternalInputSourceController = m_ExtInputVideoSourceControllerList[column.SwitcherInputNumber.Value];
                InputConfigPanel.Column = column;
                InputConfigPanel.LoadInputMonitorModeState();
            }
        }

        /// <summary>
        /// Sets up a multiview iso monitor the same way, then finds its owning workspace. It walks
        /// up the visual tree to an ItemsControl that is some multiview workspace's Container and
        /// registers the monitor there.
        /// </summary>
        private void OnMultiviewIsoMonitorLoaded(object sender, EventArgs e)
        {
            IsoMonitorLayout instance = sender as IsoMonitorLayout;
            if (instance == null)
                return;

            if (!Access.Setting("/features/has_iso_context_menu").Equals("false"))
            {
                if (m_IsoContextMenu == null)
                {
                    m_IsoContextMenu = instance.FindResource("MonitorContextMenu") as IsoContextMenu;
                    if (m_IsoContextMenu != null)
                    {
                        m_IsoContextMenu.Crosspoints = this._CrosspointModel;
                    }
                }
                instance.IdleContextMenu = m_IsoContextMenu;
            }

            if (this.OutputConfigPanel != null)
            {
                if (this.OutputConfigPanel.Rows == null)
                {
                    this.OutputConfigPanel.RowsCreated += (a, b) =>
                    {
                        this.SetBindings("INPROGRAM", this.OutputConfigPanel.Rows, "iso0_prgfollow");
                    };
                }
                else
                {
                    this.SetBindings("INPROGRAM", this.OutputConfigPanel.Rows, "iso0_prgfollow");
                }
            }

            DependencyObject parent = sender as DependencyObject;
            WorkspaceManager container = null;
            while (parent != null)
            {
                // The exact-type check matches only a plain ItemsControl, not derived controls
                // such as ListBox.
                if (parent.GetType() == typeof(ItemsControl))
                {
                    // FirstOrDefault runs the query immediately, so the lambda uses the current
                    // value of parent before it moves up.
                    container = multiviewWorkspaces.Where(ws => ws.Container == (parent as ItemsControl)).FirstOrDefault();
                    if (container != null)
                    {
                        break;
                    }
                }
                parent = VisualTreeHelper.GetParent(parent);
            }

            // If no matching container is found, the monitor is not registered with any multiview
            // workspace.
            if (container != null)
            {
                container.OnIsoMonitorInitialized(sender, e);
            }

        }

        #endregion
    }
}
