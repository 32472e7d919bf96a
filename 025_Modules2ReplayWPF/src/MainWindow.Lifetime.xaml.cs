/*
 * Handles the main window's lifetime. On load it restores saved selections and splitters, hooks
 * the window procedure, signals a named system event and starts a ten-second timer that writes
 * modified clips and playlists, recording state and the bucket to disk. It also starts background
 * shortcut work, and it attaches each preview control to a shared model and to the preview handler
 * as that control loads. On closing it asks for confirmation and refuses while recording. If the
 * model cannot exit yet, it waits for recordings to rebuild, then stops the timer, removes the
 * hook and persists layouts, preview flags, latencies and bookmarks through Cereal and the session
 * handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Linq;
using System.Collections.Generic;
using Ext = Components.UI.Ext;
using System.Threading.Tasks;
using System.ComponentModel;
using Components.UI.Ext;
using System;
using System.Xml.Linq;
using Components.UI.VideoControls;
using Components.UI.Controls;
using Components.UI.Config;
using Processing.Ndi;
using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.WebServer;
using Components.UI.WindowedControls;
using System.Windows.Threading;
using FrameWork.Versions.CLR;
using Modules2.Replay.WPF.Workspaces;
using Components.UI.Macros;
namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink, IDisposable
    {
        /// <summary>
        /// Runs once the window is loaded and its native handle exists. It pushes saved state into
        /// the controls, starts the periodic save timer, the shortcut thread and the background
        /// output setup, and computes the top-left-most screen offset for the media browser.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            // Taken before anything else so that the boot timer gets the moment this handler
            // began.
            DateTime start = DateTime.Now;

            // In the designer nothing below runs, so no hooks, timers, threads or native events
            // are created there.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // The external audio timecode controller is optional; its source list is refreshed
            // only when one exists.
            if (m_controller_main.ExternalAudioTimeCodeController != null)
                m_controller_main.ExternalAudioTimeCodeController.RefreshSourceList(RefreshReqComingFrom.Unspecified);

            string productName = Access.Setting("/product/verbose_name");
            string productVersion = Access.Setting("/product/version_id");
                         // The build number is appended with a dash, so a version setting of 5.1
                         // and build 42 give "5.1-42".
                         productVersion = productVersion + "-" + Framework.UI.Admin.BuildNumber.GetBuildNumber();
            InitSpreadsheetColumns();

            NotificationSystem.Instance.StartBootTimer(start, productName, productVersion, NDIMeta.GetNDIVersion(), Access.Setting("/product/brand"));

            AttachToShortcuts();

            // The hook needs the native window handle, which exists by the time Loaded fires. The
            // delegate is kept in m_hwndSourceHook so that OnClosing can remove the same instance.
            HwndSource hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            m_hwndSourceHook = new HwndSourceHook(WndProc);
            hwndSource.AddHook(m_hwndSourceHook);

            InputsContainer.SizeChanged += OnInputsContainerSizeChanged;
            Output_Monitors.SizeChanged += OnOutputMointorsSizeChanged;

            m_PreviewHandler.WpfWindow = this;

            // The null check keeps a repeated Loaded from creating a second timer and a second
            // subscription.
            if (m_SerializingTimer == null)
            {
                m_SerializingTimer = new DispatcherTimer();
                m_SerializingTimer.Tick += new EventHandler(OnSerializeTick);
                m_SerializingTimer.Interval = new System.TimeSpan(0, 0, 10);
                m_SerializingTimer.Start();
                // The direct call runs a first save pass at once instead of ten seconds later, and
                // it subscribes the clip-list handlers.
                OnSerializeTick(this, null);
            }

            // The selected index is the enum value cast to int, so the combo items must stay in
            // the same order as the enum members.
            Connection_Type_ComboBox_A.SelectedIndex = (int)m_main_model.Output(0).AnalogType;
            Connection_Type_ComboBox_B.SelectedIndex = (int)m_main_model.Output(1).AnalogType;
            Aux_Connection_Type_ComboBox.SelectedIndex = (int)m_main_model.AuxAnalogConnection;

            if (Case_Display_Combo.Items.Count > 0)
            {
                int savedActiveLayout = Cereal.Case_Display_SelectedLayout;
                // A saved index outside the item range falls back to the first layout. With 3
                // items, a saved 5 or -1 becomes 0, while 2 stays 2.
                int validatedLayout = (savedActiveLayout >= 0 && savedActiveLayout < Case_Display_Combo.Items.Count) ? savedActiveLayout : 0;
                Case_Display_Combo.SelectedIndex = validatedLayout;
			}

			if (SwitcherProperties.YRes > 576)
            {
                Connection_Type_ComboBox_A.IsEnabled = true;
                Connection_Type_ComboBox_B.IsEnabled = true;
                Aux_Connection_Type_ComboBox.IsEnabled = true;
            }
            else
            {
                Connection_Type_ComboBox_A.IsEnabled = true;
                Connection_Type_ComboBox_B.IsEnabled = true;
                Aux_Connection_Type_ComboBox.IsEnabled = true;
            }

			// Called directly with a null sender once the controls are set up, so the named event
			// is signalled here.
			OnUiDisplayed(null, EventArgs.Empty);

            // The native call, Focus and Activate together bring the window to the front and give
            // it keyboard focus after load.
            NativeMethods.SetForegroundWindow(new WindowInteropHelper(this).Handle);

            Focus();
            Activate();

            if (!m_Cereal.AnglePreviewVisible)
            {
                ShowAnglePreview.IsChecked = false;
            }
            else
            {
                ShowAnglePreview.IsChecked = true;
            }

            IsDualModeOn = m_Cereal.DualModeOn ? true : false;

            RestoreSplitterPositions();

            // Macro support is created on every load, but its owner handle is set only when the
            // switcher windows exist.
            m_MacrosSupport = new MacrosSupport();

            if (m_main_model?.SwitcherDisplaySettings?.SwitcherWindows != null)
            {
                m_MacrosSupport.SetOwnerHandle(m_main_model.SwitcherDisplaySettings.SwitcherWindows.HwndPreviews);
            }

            // Background thread, so it does not keep the process alive after the window closes; it
            // runs ShortcutStatesProcessor for the life of the process.
            new System.Threading.Thread(new System.Threading.ThreadStart(ShortcutStatesProcessor))
            {
                Name = "Modules.UI.ShortcutStatesProcessor",
                Priority = System.Threading.ThreadPriority.Normal,
                IsBackground = true
            }.Start();


            // The file-list shortcut attachment and the SDI output setup run on a thread-pool
            // thread, concurrently with the rest of this handler and off the UI thread.
            Task.Run(() =>
            {
                FileList.AttachToShortcut();
                if (m_controller_main != null)
                {
                    m_controller_main.ConfigureMatroxSDIOutputs();
                }
            });

            // The deferred action is created once. Each load hands it a four-second delay, so
            // ShowWebCSAlert is postponed rather than run during load.
            if (m_WaitForLoadedDeferredAction == null)
            {
                m_WaitForLoadedDeferredAction = DeferredAction.Create(() =>
                {
                    ShowWebCSAlert();
                });
            }

            m_WaitForLoadedDeferredAction.Defer(TimeSpan.FromSeconds(4));

            // Clips and playlists are collections of collections; every inner item has its
            // keyframe icon state invalidated.
            GetMainModel.Clips.ForEach(x => { x.ForEach(y => { y.InvalidateKfIconState(); }); });
            GetMainModel.Playlists.ForEach(x => { x.ForEach(y => { y.InvalidateKfIconState(); }); });

            // Each offset only ever decreases: it becomes the minimum of its current value and
            // every active display's left or top edge. With displays at Left 0 and Left -1920 and
            // an offset of 0, the left offset ends at -1920.
            foreach (System.Drawing.Rectangle rect in (from display in Framework.UI.UnifiedDisplayManager.DisplayManager.GetActiveDisplays
                                                       select display.ScreenRect).ToList<System.Drawing.Rectangle>())
            {
                if (rect.Left < m_MediaBrowserScreenOffsetLeft)
                {
                    m_MediaBrowserScreenOffsetLeft = rect.Left;
                }
                if (rect.Top < m_MediaBrowserScreenOffsetTop)
                {
                    m_MediaBrowserScreenOffsetTop = rect.Top;
                }
            }
        }

        /// <summary>
        /// Creates a named Win32 event with manual reset and an initial unsignalled state, then
        /// signals it. Because it is manual-reset, it stays signalled for anything that opens the
        /// same name and waits on it. The SetEvent result is only written to the debug output.
        /// </summary>
        private void OnUiDisplayed(object sender, EventArgs e)
        {
            m_ConfiguredEvent = NativeMethods.CreateEvent(IntPtr.Zero, true, false, "NTK_UI_CONFIGURED");
            bool ok = NativeMethods.SetEvent(m_ConfiguredEvent);
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("NTK_UI_CONFIGURED SetEvent returned " + ok);
        }

        /// <summary>
        /// Timer tick for the periodic save. Besides the clip pass, it saves only playlists flagged
        /// Modified, and it stores the recording state and the bucket on every tick.
        /// </summary>
        private void OnSerializeTick(object sender, EventArgs e)
        {
            // Each tick removes and then adds the handler on every clips model, so a model that
            // stays in the list keeps a single subscription.
            foreach (ClipsModel clips in m_main_model.Clips)
            {
                clips.ClipslistUpdated -= OnSerializeClipsTick;
                clips.ClipslistUpdated += OnSerializeClipsTick;
            }

            // Clips are written on every tick too, not only when a ClipslistUpdated event fires.
            OnSerializeClipsTick(sender, e);

            foreach (PlaylistModel playlist in m_main_model.Playlists.Where(playlist => playlist.Modified))
                playlist.SaveToDisk(false);

            m_main_model.StoreRecordingState(true);
            m_main_model.SaveBucket();
        }

        /// <summary>
        /// Shared by the timer and by each clips model's ClipslistUpdated event. It saves every
        /// modified clips model and rebuilds one metadata element from every model's WebpageXML,
        /// including unmodified ones. The page is pushed only when something was saved or the
        /// dictionary was just created. With two models of which one is modified, both fragments go
        /// into the page. With none modified and an existing dictionary, the element is built and
        /// then discarded.
        /// </summary>
        private void OnSerializeClipsTick(object sender, EventArgs e)
        {
            bool bDirty = false;

            if (m_webpage_dictionary == null)
            {
                m_webpage_dictionary = new PageDictionary();
                bDirty = true;
            }

            XElement metadata = new XElement("metadata");
            foreach (ClipsModel clips in m_main_model.Clips)
            {
                if (clips.Modified)
                {
                    clips.SaveToDiskAndWebpage();
                    bDirty = true;
                }

                metadata.Add(clips.WebpageXML);
            }

            if (bDirty)
            {
                m_webpage_dictionary.UpdatePage("metadata", metadata.ToString());
            }
        }
		/// <summary>
		/// Any window size change refreshes the preview monitors with true; the clip-list grid path
		/// below passes false.
		/// </summary>
		private void OnSizeChanged(object sender, EventArgs e)
        {
                UpdatePreviewMonitors(true);
        }

		/// <summary>
		/// In window mode the main grid follows the window size minus fixed border constants, so a
		/// 1600-wide window gives a grid of 1600 minus DEVMODE_WINDOWBORDER_WIDTH.
		/// </summary>
		private void OnWindowModeSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsInWindowMode())
            {
                ReplayMainGrid.Width = e.NewSize.Width - DEVMODE_WINDOWBORDER_WIDTH;
                ReplayMainGrid.Height = e.NewSize.Height - DEVMOVE_WINDOWBORDER_HEIGHT;
            }
        }

        private void OnClipListGridSizeChanged(object sender, EventArgs e)
        {
            // The threshold comes from a window resource and falls back to 0 when the resource is
            // missing or not a double. ActualHeight is never below 0, so with the fallback the
            // angle previews always stay visible.
            double defaultCollapsePosition = (this.Resources["double_DefaultCollapsePositionForAnglePreviews"] as double?) ?? 0.0;

            // The grid measured is the one held in the transport grid's Tag, not the sender.
            if ((ClipList_Transport_Grid.Tag as Grid).ActualHeight < defaultCollapsePosition)
            {
                AnglePreviews_UniformGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                AnglePreviews_UniformGrid.Visibility = Visibility.Visible;
            }

            // IsVisible is also false when an ancestor is hidden. Only when the previews are
            // actually shown are all playback previews marked for update and refreshed.
            if (AnglePreviews_UniformGrid.IsVisible)
            {
                foreach (var previewWindow in m_PlaybackPreviewWindows)
                {
                    previewWindow.NeedsUpdate = true;
                }
                UpdatePreviewMonitors(false);
            }
        }

        /// <summary>
        /// Hides the macro configuration UI in every case. While recording, it shows the
        /// stop-recording message owned by the application's main window and returns false;
        /// otherwise it returns true.
        /// </summary>
        public bool RequestExit()
        {
            if (Framework.UI.Graphics.DisplayManager.PrimaryDisplay != null)
            {
                var current = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode;
            }

            Components.UI.Macros.ConfigurationManager.SetVisibility(Visibility.Collapsed);



            if (m_main_model.Recording)
            {
                string prompt = this.Resources["txt_StopRecordingPrompt"] as string;

                DialogModel.OpenDialog(new MessageDialogModel(Access.ProductName(), prompt), System.Windows.Application.Current.MainWindow);
                return false;
            }
            return true;
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ClosePopups();
            // The exit confirmation is shown only when RequestExit allows it. While recording,
            // RequestExit shows the stop-recording message and returns false, and the close is
            // cancelled here.
            if (RequestExit())
            {
                var exitResult = DialogModel.OpenDialog(new OkCancelDialog(this.Resources["txt_ExitPrompt"] as string, "Warning", "Exit", null), this).DialogResult;

                // GetValueOrDefault treats a dialog closed without an answer (null) as false, so
                // only an explicit OK lets the close go on.
                e.Cancel = !exitResult.GetValueOrDefault();

                if (e.Cancel)
                {
                    return;
                }
            }
            else
            {
                e.Cancel = true;
                return;
            }

            // When the model cannot exit yet, a one-second timer polls CanExit and closes the wait
            // dialog once it turns true. The timer is started before RebuildRecordings and before
            // the dialog opens, so it is already running while the dialog is shown.
            if (!m_main_model.CanExit && m_controller_main != null)
            {
                var dialog = new WaitDialogModel(Access.ProductName(), this.Resources["txt_ExitPrompt"] as string);

                DispatcherTimer exitingTimer = new DispatcherTimer();
                exitingTimer.Interval = new TimeSpan(0, 0, 1);
                exitingTimer.Tick += (s2, e2) =>
                {
                    if (m_main_model.CanExit)
                    {
                        exitingTimer.Stop();
                        dialog.Close();
                    }
                };
                exitingTimer.Start();
                m_controller_main.RebuildRecordings();
                DialogModel.OpenDialog(dialog, null);
            }

            // With pan and scan enabled, the active keyframe collection gets its cached keyframes
            // restored before the show is stored.
            if (EnablePanAndScan)
            {
                IKeyframeCollection ikc = GetActiveCollection();
                if (ikc != null)
                    KeyframeCollection.RetoreCache(ikc);
            }

            // Removes the same hook delegate that OnLoaded added; if no hook was added, nothing is
            // removed.
            HwndSource hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (m_hwndSourceHook != null) hwndSource.RemoveHook(m_hwndSourceHook);

            if (m_SerializingTimer != null)
            {
                m_SerializingTimer.Stop();
            }

            // Disposed here so that no deferred playback refresh fires during shutdown.
            if (m_DeferredPlaybackRefresh != null)
            {
                m_DeferredPlaybackRefresh.Dispose();
            }

            // The current tag's visible column widths are copied into its stored width array,
            // bounded by the grid's column count, the array length and NO_TAGS_COL. With 3 grid
            // columns, a stored array of 5 and NO_TAGS_COL of at least 3, only indices 0 to 2 are
            // copied.
            if (EnableTagging2023)
            {
                for (int tagsColumnStartIndex = 0; tagsColumnStartIndex < Tags.NO_TAGS_COL; tagsColumnStartIndex++)
                {
                    if (tagsColumnStartIndex < TagsDataGrid.Columns.Count && TagsDataGridColumnWidthInfo.ContainsKey(CurrentTag.ID))
                    {
                        if (tagsColumnStartIndex < TagsDataGridColumnWidthInfo[CurrentTag.ID].Length)
                        {
                            TagsDataGridColumnWidthInfo[CurrentTag.ID][tagsColumnStartIndex] = (DataGridLength)(TagsDataGrid.Columns[tagsColumnStartIndex].Width).Value;
                        }
                    }
                }

                // For each tag table, the cells are flattened row by row into one TagData list, so
                // Cast requires every cell to hold a TagData. The first NO_TAGS_COL entries of
                // that flat list get the widths stored under the table's key. The result is one
                // list per table, assigned to TagStyles.
                var TagStyles =
                    TagsDataTables
                    .Select(pair => {
                       System.Data.DataTable dt = pair.Value;
                       var tl = new List<TagData>();
                       for (var i = 0; i < dt.Rows.Count; i++)
                           tl.AddRange(dt.Rows[i].ItemArray.Cast<TagData>().ToList());
                        int tagsColumnStartIndex = 0;
                        int tagsColumnStopIndex = Tags.NO_TAGS_COL;
                        for (int i=tagsColumnStartIndex; i< tagsColumnStopIndex; i++)
                        {
                            
                            tl[i].ColumnWidthForCerial = TagsDataGridColumnWidthInfo[pair.Key][i].Value; //this updates columnwidth for cereal in tagdata
                        }
                        return tl;
                    }).ToList();
                
                m_main_model.TagStyles = TagStyles;
            }

            // The show is stored before the controller's Closing call and before the exit saves
            // below. The dashboard lock is written as the strings "true" or "false".
            m_main_model.Store(m_the_show);
			bool dashboardLocked = Dashboard_Button.IsChecked.Value;
			Components.UI.Config.UserHandler.GetUserHandler().SetAttribute("Dashboard_Locked", dashboardLocked ? "true" : "false");

			if (m_controller_main != null)
            {
                m_controller_main.Closing();
            }

            UiUtils.ClipToPrimary(false);

            // Called directly with the session handler as sender so that Cereal and the session
            // attributes are filled in before the session handler's own save-for-exit runs.
            OnSaveForExit(SessionHandler.GetSessionHandler(), EventArgs.Empty);

            SessionHandler.GetSessionHandler().TriggerSaveForExit();

            // Unsubscribes the timecode handler so the closed window no longer receives master
            // timecode changes.
            if (MasterTimecode.CurrentMasterTimecode != null)
            {
                MasterTimecode.CurrentMasterTimecode.TimecodeChanged -= OnCurrentMasterTimecodeChanged;
            }
        }

        /// <summary>
        /// Writes window and preview state into Cereal and session attributes, and saves Cereal
        /// last. Preview models with numeric keys are input previews stored by that number. Any
        /// other key is mapped to an output index through OutputIndexFromPreviewWindowModel and
        /// stored in the output lists.
        /// </summary>
        private void OnSaveForExit(object sender, EventArgs e)
        {
            AudioMixer mixer = m_controller_main.GetAudioMixer();

            if (mixer != null)
            {
                mixer.Save();
            }

            foreach (var workspaceModel in m_main_model.PreviewWindowModels)
            {
                int outputNo;
                if (int.TryParse(workspaceModel.Key, out outputNo))
                {
                    // Only the count of InPreviewName is checked before all six input lists are
                    // written at that index.
                    if (outputNo < Cereal.InPreviewName.Count)
                    {
                        Cereal.InPreviewName[outputNo] = workspaceModel.Value.Name;
                        Cereal.InPreview43SafeAreaVisible[outputNo] = workspaceModel.Value.Is43SafeAreaVisible;
                        Cereal.InPreviewCenterCrossVisible[outputNo] = workspaceModel.Value.IsCenterCrossVisible;
                        Cereal.InPreviewVuMetersVisible[outputNo] = workspaceModel.Value.AreVuMetersVisible;
                        Cereal.InPreviewTitleSafeVisible[outputNo] = workspaceModel.Value.IsTitleSafeAreaVisible;
                        Cereal.InPreviewCheckerBoardVisible[outputNo] = workspaceModel.Value.IsCheckerBoardVisible;
                    }
                }
                else
                {
                    outputNo = OutputIndexFromPreviewWindowModel(workspaceModel.Value);

                    if (outputNo < Cereal.OutPreviewName.Count)
                    {
                        Cereal.OutPreviewName[outputNo] = workspaceModel.Value.Name;
                        Cereal.OutPreview43SafeAreaVisible[outputNo] = workspaceModel.Value.Is43SafeAreaVisible;
                        Cereal.OutPreviewCenterCrossVisible[outputNo] = workspaceModel.Value.IsCenterCrossVisible;
                        Cereal.OutPreviewVuMetersVisible[outputNo] = workspaceModel.Value.AreVuMetersVisible;
                        Cereal.OutPreviewTitleSafeVisible[outputNo] = workspaceModel.Value.IsTitleSafeAreaVisible;
                        Cereal.OutPreviewCheckerBoardVisible[outputNo] = workspaceModel.Value.IsCheckerBoardVisible;
                    }
                }

            }
            Cereal.AutoAdvanceTags = AutoAdvanceTags;

            // FindIndex gives -1 when the shown content is not one of the input workspaces, and -1
            // is what gets stored.
            if (InputsContainer != null && InputsContainer.Content != null)
            {
                Cereal.Input_WS_SelectedLayout = m_InputWorkspaces.FindIndex(v => v == InputsContainer.Content);
            }

            // For each VGA screen, stores the position of its current workspace within that
            // screen's workspace list. Only as many entries are written as
            // MultiViewSelectedLayouts holds.
            for (int i = 0; i < m_VgaScreenList.Count; ++i)
            {
                if (i < Cereal.MultiViewSelectedLayouts.Count)
                {
                    Cereal.MultiViewSelectedLayouts[i] = m_VgaWorkspacesDictionary[i].FindIndex(w => w == m_VgaScreenList[i].Workspace);
                }
            }



            // Earlier selections are copied as they are, bounded by the destination count.
            for (int i = 0; i < m_PreviousSelectedVgaWorkspaces.Count; ++i)
            {
                if (i < Cereal.PreviousMultiViewSelectedLayouts.Count)
                {
                    Cereal.PreviousMultiViewSelectedLayouts[i] = m_PreviousSelectedVgaWorkspaces[i];
                }
            }

            if (m_CaseScreen != null && m_CaseScreen.Workspace != null)
            {
                // A workspace missing from the list stores -1. OnLoaded turns any out-of-range
                // saved index into 0 on the next start.
                Cereal.Case_Display_SelectedLayout = m_CaseDisplayWorkspaces.FindIndex(display => display == m_CaseScreen.Workspace);
            }

            m_Cereal.AnglePreviewVisible = ShowAnglePreview.IsChecked;

            m_Cereal.DualModeOn = IsDualModeOn;
            m_Cereal.IsTagsExpanded = m_IsTagsExpanded;

            // Bookmarks are written only when the queue is not empty: first the count, then each
            // time under its own category. Two bookmarks give BookMarkCount "2" plus
            // BookMarkIndex0 and BookMarkIndex1.
            if (m_controller_main.ControlSurface != null && m_controller_main.ControlSurface.m_BookMarkQueue.Count > 0)
            {
                var bookmarks = m_controller_main.ControlSurface.m_BookMarkQueue;
                SessionHandler.GetSessionHandler().SetAttribute("BookMarkCount", bookmarks.Count.ToString(), "BookMark");

                for (int i = 0; i < bookmarks.Count; i++)
                {
                    SessionHandler.GetSessionHandler().SetAttribute("BookMarkTime", bookmarks[i].ToString(), String.Format("BookMarkIndex{0}", i));
                }
            }

            // Starts at row 1, so the height of row 0 is never saved. Height.Value keeps only the
            // number, not whether the row is star- or pixel-sized.
            for (int i = 1; i < ReplayMainGrid.RowDefinitions.Count; i++)
            {
                SessionHandler.GetSessionHandler().SetAttribute("GridSplitterPos" + i.ToString(), ReplayMainGrid.RowDefinitions[i].Height.Value.ToString());
            }

            for (int i = 0; i < Monitoring.ColumnDefinitions.Count; i++)
            {
                SessionHandler.GetSessionHandler().SetAttribute("MonitorSplitterPos" + i.ToString(), Monitoring.ColumnDefinitions[i].Width.Value.ToString());
            }

            // Toggle names are 1-based, so camera column 0 is CamVisibility1. A null IsChecked is
            // written as an empty string.
            if (EnableCameraColumnVisibility)
            {
                for (int i = 0; i < m_num_camera_columns; i++)
                {
                    string elementName = "CamVisibility" + (i + 1).ToString();
                    ToggleButton button = FindName(elementName) as ToggleButton;

                    SessionHandler.GetSessionHandler().SetAttribute(elementName, button.IsChecked.ToString());
                }
            }

            // Each device's delay is saved under its own indexed category, so the Nth video
            // source's delay goes under VideoLatencySetting_N; audio delays follow the same
            // pattern.
            for (int i = 0; i < m_controller_main.ExtInputVideoSourceControllerList.Count; i++)
            {
                string deviceCategory = "VideoLatencySetting_" + i.ToString();
                SessionHandler.GetSessionHandler().SetAttribute("Delay", m_controller_main.ExtInputVideoSourceControllerList[i].VideoDelay.ToString(), deviceCategory, true);
            }

            for (int i = 0; i < m_controller_main.ExtInputAudioSourceControllerList.Count; i++)
            {
                string deviceCategory = "AudioLatencySetting_" + i.ToString();
                SessionHandler.GetSessionHandler().SetAttribute("Delay", m_controller_main.ExtInputAudioSourceControllerList[i].AudioDelay.ToString(), deviceCategory, true);
            }

            // Written as eight digits, year then month then day.
            SessionHandler.GetSessionHandler().SetAttribute("session_write_date", System.DateTime.Now.ToString("yyyyMMdd"));

            // Saved last so that every Cereal field set above is included.
            Cereal.Save();
        }

        /// <summary>
        /// Routes keys in priority order. Because &amp;&amp; binds tighter than ||, F10 is
        /// swallowed with any modifiers, while Space is swallowed only with Alt alone. Next, macro
        /// key combos take the key when they report a match. Keys typed into text fields and Ctrl
        /// or Alt combinations pass through untouched. Any other key is sent to the bound data grid
        /// cell, or to the universal text box.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System && (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space || e.SystemKey == Key.F10))
            {
                e.Handled = true;
            }
            else if (Macros.InputHandler.ProcessKeyCombo(e) > 0)
            {
                e.Handled = true;
            }
            else if (Keyboard.FocusedElement is TextBox || Keyboard.FocusedElement is TextBlock || Keyboard.FocusedElement is PasswordBox)
            {
                // User's looking at a text entry field. Ignore this event
                return;
            }
            else if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) > 0)
            {
                return;
            }
            else
            {

                DataGridCell cell = m_BoundDataGridCell;

                // With no cached cell, the cell is looked up again from the bound grid, object and
                // column index.
                if (cell == null && m_BoundDataGrid != null && m_BoundObject != null)
                {
                    cell = DataGridUtils.GetCell(m_BoundDataGrid, m_BoundObject, m_BoundColumnIndex);
                }
                else if (cell == null && m_BoundDataGrid == null && m_BoundObject == null && m_BoundColumnIndex < 0)
                {
                    if (IsKeyPressValid(e)) UniversalTextBox.Focus();
                }

                if (cell != null && !cell.Column.IsReadOnly)
                {
                    cell.Focus();
                }
                else if (cell != null && cell.Column.IsReadOnly && IsKeyPressValid(e))
                {
                    UniversalTextBox.IsReadOnly = false;
                    UniversalTextBox.Focus();
                }
            }
        }

        private void OnCloseClicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Routes a normal playback preview through the shared loader as non-VGA, which also binds
        /// its visibility.
        /// </summary>
        private void OnPlaybackPreviewLoaded(object sender, RoutedEventArgs e)
        {
            PlaybackPreviewLoaded(sender, e, false);
        }

        /// <summary>
        /// Attaches a VGA angle preview to its model when it loads. The numeric Tag is the slot.
        /// The list is padded with nulls up to that slot, so a Tag of "3" with one entry adds three
        /// nulls and reaches a count of 4. A preview at a slot of NumInputs or higher gets a null
        /// model, so the initialized check lets it run through again on a later load.
        /// </summary>
        public void VgaPlaybackPreviewLoaded(object sender, RoutedEventArgs e)
        {
            List<InputVideoPreview> playbackPreviewWindows = m_VgaPlaybackPreviewAngleWindows;

            LoadVgaPlaybackPreviewData();

            InputVideoPreview preview = sender as InputVideoPreview;

            if (preview == null)
            {
                return;
            }

            if (preview.Model != null)
            {
                // Already initialized
                return;
            }

            string tagString = preview.Tag as string;
            if (string.IsNullOrEmpty(tagString))
            {
                return;
            }

            int previewNum = Convert.ToInt32(tagString);

            while (playbackPreviewWindows.Count <= previewNum)
            {
                playbackPreviewWindows.Add(null);
            }

            PreviewWindowModel model = null;

            if (previewNum < m_main_model.NumInputs)
                model = m_VgaPlaybackPreviewModels[m_main_model.ActiveOutput, previewNum];

            playbackPreviewWindows[previewNum] = preview;
            playbackPreviewWindows[previewNum].PlaybackPreviewNum = m_main_model.ActiveOutput;
            playbackPreviewWindows[previewNum].Model = model;

            m_PreviewHandler.AddPreview(playbackPreviewWindows[previewNum], false);

            SetPreviewWindowProcamp(playbackPreviewWindows[previewNum]);
        }

        /// <summary>
        /// Same slot logic for playback previews, with the list chosen by isVgaPreview. The first
        /// time a preview loads, its Visibility is bound one-way to the IsChecked of the camera
        /// angle toggle with the same index, through BoolToVisibilityConverter. Non-VGA previews
        /// are registered with true and VGA previews with false.
        /// </summary>
        public void PlaybackPreviewLoaded(object sender, RoutedEventArgs e, bool isVgaPreview, bool bindVisibility = true)
        {
            List<PlaybackVideoPreview> playbackPreviewWindows = isVgaPreview ? m_VgaPlaybackPreviewWindows : m_PlaybackPreviewWindows;

            LoadPlaybackPreviewData();

            PlaybackVideoPreview preview = sender as PlaybackVideoPreview;

            if (preview == null)
            {
                return;
            }

            if (preview.Model != null)
            {
                // Already initialized
                return;
            }

            string tagString = preview.Tag as string;

            if (string.IsNullOrEmpty(tagString))
            {
                return;
            }

            int previewNum = Convert.ToInt32(tagString);

            while (playbackPreviewWindows.Count <= previewNum)
            {
                playbackPreviewWindows.Add(null);
            }

            // The toggle buttons are collected lazily and cached for every later preview load.
            if (m_camera_angle_toggle_buttons == null)
            {
                m_camera_angle_toggle_buttons = GetCameraAnglesToggleButtons();
            }

            if (bindVisibility && preview.GetBindingExpression(UIElement.VisibilityProperty) == null)
            {
                var bindingVisibility = new Binding("IsChecked")
                {
                    Source = m_camera_angle_toggle_buttons[previewNum],
                    Mode = BindingMode.OneWay,
                    Converter = Resources["BoolToVisibilityConverter"] as IValueConverter
                };
                BindingOperations.SetBinding(preview, VisibilityProperty, bindingVisibility);
            }


            PreviewWindowModel model = null;

            if (previewNum < m_main_model.NumInputs)
                model = m_PlaybackPreviewModels[m_main_model.ActiveOutput, previewNum];

            playbackPreviewWindows[previewNum] = preview;
            playbackPreviewWindows[previewNum].PlaybackNum = m_main_model.ActiveOutput;
            playbackPreviewWindows[previewNum].Model = model;

            m_PreviewHandler.AddPreview(playbackPreviewWindows[previewNum], !isVgaPreview);

            SetPreviewWindowProcamp(playbackPreviewWindows[previewNum]);
        }

        /// <summary>
        /// Gives an input preview a model shared through PreviewWindowModels under its Tag string.
        /// The first load of a Tag creates the model and fills it from Cereal; later loads reuse
        /// it. A Tag of "0" with an empty saved name gets the default format applied to 1.
        /// </summary>
        public void InputPreviewLoaded(object sender, RoutedEventArgs e, bool mainPreview)
        {
            InputVideoPreview preview = sender as InputVideoPreview;

            if (preview == null)
            {
                return;
            }

            string tagString = preview.Tag as string;

            if (string.IsNullOrEmpty(tagString))
            {
                return;
            }

            PreviewWindowModel model = null;

            if (!m_main_model.PreviewWindowModels.ContainsKey(tagString))
            {
                int previewNum = Convert.ToInt32(tagString);
                // A model is created and registered even when the number is outside the Cereal
                // lists; it then keeps its default values.
                m_main_model.PreviewWindowModels[tagString] = model = new PreviewWindowModel(tagString);

                if (previewNum < Cereal.InPreviewName.Count)
                {
                    if (string.IsNullOrEmpty(Cereal.InPreviewName[previewNum]))
                    {
                        string defaultInputNameFormat = this.Resources["txt_DefaultInputPreviewName"] as string;
                        Cereal.InPreviewName[previewNum] = string.Format(defaultInputNameFormat, previewNum + 1);
                    }

                    model.Name = Cereal.InPreviewName[previewNum];

                    // 16:9 (about 1.7778) passes this threshold, while 4:3 (about 1.3333) does
                    // not.
                    model.Is169 = SwitcherProperties.AspectRatioDouble > 1.7766666666666666;
                    model.Is43SafeAreaVisible = Cereal.InPreview43SafeAreaVisible[previewNum];
                    model.IsCenterCrossVisible = Cereal.InPreviewCenterCrossVisible[previewNum];
                    model.AreVuMetersVisible = Cereal.InPreviewVuMetersVisible[previewNum];
                    model.IsTitleSafeAreaVisible = Cereal.InPreviewTitleSafeVisible[previewNum];
                    model.IsCheckerBoardVisible = Cereal.InPreviewCheckerBoardVisible[previewNum];
                    m_InputPreviewModels[previewNum] = model;

                }
            }
            else
            {
                model = m_main_model.PreviewWindowModels[tagString];
            }

            preview.Model = model;

            if (m_camera_angle_toggle_buttons == null)
            {
                m_camera_angle_toggle_buttons = GetCameraAnglesToggleButtons();
            }

            // The preview's IsEnabled follows the IsEnabled of the camera angle toggle at the
            // Tag's index, one-way.
            if (preview.GetBindingExpression(UIElement.VisibilityProperty) == null)
            {
                var bindingVisibility = new Binding("IsEnabled")
                {
                    Source = m_camera_angle_toggle_buttons[Convert.ToInt32(tagString)],
                    Mode = BindingMode.OneWay,
                };
                BindingOperations.SetBinding(preview, IsEnabledProperty, bindingVisibility);
            }

            m_PreviewHandler.AddPreview(preview, mainPreview);

            SetPreviewWindowProcamp(preview);
        }
    }
}
