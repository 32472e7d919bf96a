/*
 * Sets up the main window's startup state from the model, session and user attributes and XAML
 * elements: the tag grid rows, the version log line, the timecode input configs, the headphone
 * volume and source, the clip and playlist grids, the dashboard button, the workspace lists and
 * menus, and the playlist transition presets. InitSpreadsheets must run before
 * InitSpreadsheetColumns, because the second reads the grid arrays the first fills. InitWorkspaces
 * must run before InitWorkspacesMenu, which builds menu items from those lists and selects saved
 * layouts by list position. m_recorded_inputs_count picks between the 1_4, 1_6 and 1_8 layout
 * families and sizes the timecode inputs. Session attributes written by the headphone handler are
 * read back at the next setup.
 */
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.UI.Localization;
using Framework.UI.Video;
using FrameWork.Win32Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using static Components.UI.Controls.ControlsHelper;

namespace Modules2.Replay.WPF;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window, INotifyPropertyChanged, IHasSwitcherHwnd, IMacroVarsDatalink, IDisposable
{
    /// <summary>
    /// Occurs when the AddTagRow Add Row button is executed.
    /// </summary>
    /// <param name="sender">Object that produced the event.</param>
    /// <param name="e">Arguments for the event.</param>
    private void AddTagRowButton_Click(object sender, RoutedEventArgs e)
    {
        // IndexOf returns -1 when the current tag is not in the collection, and the guard below
        // then skips the whole add.
        int currentTagIndex = m_main_model.TagsCollection.IndexOf(m_current_tag);
        // A row is added only when the grid exists, the tag was found, and a data table is
        // registered under that tag's index.
        if (TagsDataGrid != null && currentTagIndex >= 0 && TagsDataTables.ContainsKey(currentTagIndex))
        {
            // One new row is Tags.NO_TAGS_COL empty items. The running Count is passed with each
            // item, so the values are consecutive: with 6 items and 3 columns the new items get 6,
            // 7 and 8.
            for (int i = 0; i < Tags.NO_TAGS_COL; i++)
                CurrentTag.Add(new TagItem("", CurrentTag.Count));
            // Raises the collection-updated notification once, after the whole row is in place.
            CurrentTag.TriggerTagsCollectionUpdated(); // no easy way to put this in to the TagItem_ViewModel setter, so call it manually
            // Caps the deletion count at the row count minus Tags.NO_TAGS_ROW. With 10 items,
            // NO_TAGS_ROW of 2 and 9 selected, the value becomes 8.
            TagsRowsSelectedForDeletion = Math.Min(TagsDataGrid.Items.Count - Tags.NO_TAGS_ROW, TagsDataGrid.SelectedItems.Count);
        }
    }
    private void LogVersion()
    {
        string productName = FrameWork.Versions.CLR.Access.Setting("/product/verbose_name");
        string version_id = FrameWork.Versions.CLR.Access.Setting("/product/version_id");
        string sessionName = Components.UI.Config.SessionHandler.GetSessionHandler().GetSessionTag();
        // Writes one space-separated line of product name, build number and session tag under the
        // "VERS" category.
        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(productName + " " + Framework.UI.Admin.BuildNumber.GetBuildNumber() + " " + sessionName, "VERS");
    }

    // Setup the configs that allow the data values looping timecode to be displayed in PTZ controller
    //
    private void SetupTimecodeInputConfigs()
    {
        // With no timecode configuration, both the padding below and the config list are skipped,
        // and m_TimecodeInputConfigList keeps its current value.
        if (m_main_model.TimecodeConfiguration != null)
        {
            // Ensure that the timecode configs match the number of PTZ destinations
            // 
            using (RootViewModel.ChangeBlock change = new(m_main_model.TimecodeConfiguration))
            {
                // Repeats the padding until ChangedAndSync accepts the change block. Each pass
                // re-checks the count, so a pass that finds enough inputs adds nothing.
                do
                {
                    // This loop only grows the list and never trims it. With 2 inputs and 4
                    // recorded inputs, two default items are added.
                    while (m_main_model.TimecodeConfiguration.Inputs.Count < m_recorded_inputs_count)
                    {
                        m_main_model.TimecodeConfiguration.AddDefaultItemToList("Inputs");
                    }
                } while (!m_main_model.TimecodeConfiguration.Owner.ChangedAndSync(change));
            }
        }

        // This loop adds nothing when TimecodeConfiguration is null.
        for (int i = 0; m_main_model.TimecodeConfiguration != null && i < m_main_model.TimecodeConfiguration.Inputs.Count; i++)
        {
            // The list is created on the first input, so it stays null when there are no inputs at
            // all.
            if (m_TimecodeInputConfigList == null)
            {
                m_TimecodeInputConfigList = new List<TimecodeInputConfig>();
            }
            // Each config gets its position, the matching input model and the shared production
            // clock model. Entries are appended to any list already present.
            m_TimecodeInputConfigList.Add(new TimecodeInputConfig(i, m_main_model.TimecodeConfiguration.Inputs[i], m_ProductionClockModel));
        }
    }
    //----------------------------------------------------------------------------
    //--Function:	MessageBox()
    //--Purpose:	Display a message box to the user.		
    //----------------------------------------------------------------------------
    private void MessageBox(String key)
    {
        // The key is looked up in the window resources. A missing key or a non-string value leaves
        // message null.
        string message = Resources[key] as string;
        // The product name is the dialog's title argument and the resource text is its body.
        MessageDialogModel openDialog = new(FrameWork.Versions.CLR.Access.ProductName(),
             message);


        // The dialog is parented to the application's main window rather than to this instance.
        Framework.UI.DialogModel.OpenDialog(
            openDialog, Application.Current.MainWindow,
            Framework.UI.ClickAwayMode.Oblivious);

    }
    private void SetupHeadPhonesVolume()
    {
        // The volume is stored as a session attribute string in dB.
        String headPhonesVolumeDb = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("HeadPhonesVolumedB");
        if (!string.IsNullOrEmpty(headPhonesVolumeDb))
        {
            // A value that does not parse is ignored, and HeadPhoneVolume keeps whatever it held
            // before.
            try
            {
                HeadPhoneVolume = Double.Parse(headPhonesVolumeDb);
            }
            catch
            {
            }
        }

        // External output levels are set only when the volume is exactly zero, whether that came
        // from a saved "0" or from no usable saved value.
        if (0 == HeadPhoneVolume)
        {
            // Set the external audio outputs here if required.
            SetExtOutAudioLevels();
        }
    }
    private void SetupHeadPhonesSource()
    {
        // Defaults to the first destination's value. PhonesDestList must therefore hold at least
        // one entry before this runs.
        theModel.HeadPhoneSource = PhonesDestList[0].Value;

        // The saved source is applied only when the setting is exactly the lowercase string
        // "true".
        if (FrameWork.Versions.CLR.Access.Setting("/features/audiomixer_routing").Equals("true"))
        {
            String audioSrc = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("HeadPhonesSource");
            if (!string.IsNullOrEmpty(audioSrc))
            {
                try
                {
                    // The stored string is the combo index written by OnHeadPhonesSourceChanged,
                    // so it sets PhonesDestIdx and not the source value itself. A failed parse
                    // leaves the default from above.
                    PhonesDestIdx = int.Parse(audioSrc);
                }
                catch
                {
                }
            }
        }
    }
    private void OnHeadPhonesSourceChanged(object sender, SelectionChangedEventArgs e)
    {
        ComboBox combo = sender as ComboBox;
        // Senders that are not combo boxes, or that have no name, are ignored.
        if (null == combo || string.IsNullOrEmpty(combo.Name))
        {
            return;
        }
        // Convert boxed nullable to Nullable type
        int? val = combo.SelectedValue as int?;
        // A null selection, or a value that is not an int, is recorded as -1.
        theModel.HeadPhoneSource = !val.HasValue ? -1 : val.Value;
        // The new source goes to macros only when SetState reports success for "headphone_source".
        if (Shortcuts.GetShortcuts().SetState("headphone_source", theModel.HeadPhoneSource))
        {
            Shortcuts.GetShortcuts().SendShortcutToMacro("headphone_source", theModel.HeadPhoneSource);
        }
        if (FrameWork.Versions.CLR.Access.Setting("/features/audiomixer_routing").Equals("true"))
        {
            // Persists the selected index, not the value, which matches how SetupHeadPhonesSource
            // reads it back.
            Components.UI.Config.SessionHandler.GetSessionHandler().SetAttribute("HeadPhonesSource", combo.SelectedIndex.ToString(), true);
        }
    }

    private void InitSpreadsheets()
    {
        // The three arrays are sized by NumOutputs, but exactly two grids are wired in below.
        // NumOutputs must therefore be at least 2.
        m_clip_spreadsheets = new ReplayDataGrid[m_main_model.NumOutputs];
        m_clip_spreadsheets[0] = SS_Clips_0;
        m_clip_spreadsheets[1] = SS_Clips_1;

        m_playlist_spreadsheets = new ReplayDataGrid[m_main_model.NumOutputs];
        m_playlist_spreadsheets[0] = SS_Playlist_0;
        m_playlist_spreadsheets[1] = SS_Playlist_1;

        m_clip_grid_selections = new ClipGridSelection[m_main_model.NumOutputs];
        m_playlist_grid_selections = new PlaylistGridSelection[m_main_model.NumOutputs];

        for (int i = 0; i < m_main_model.NumOutputs; i++)
        {
            // The elements are written in place without construction, so each selection starts
            // from its default state and is flagged empty.
            m_clip_grid_selections[i].m_empty = true;
            m_playlist_grid_selections[i].m_empty = true;
            m_clip_spreadsheets[i].NumCameraColumns = m_num_camera_columns;
            // Each output's clip grid and playlist grid are bound to that output's own Clips and
            // Playlist collections.
            m_clip_spreadsheets[i].ItemsSource = m_main_model.Output(i).Clips;
            m_playlist_spreadsheets[i].NumCameraColumns = m_num_camera_columns;
            m_playlist_spreadsheets[i].ItemsSource = m_main_model.Output(i).Playlist;

            // hide the clips and playlist tabs of the non-primary VGA output
            m_clip_spreadsheets[i].Visibility = (i == m_main_model.ActiveOutput) ? Visibility.Visible : Visibility.Hidden;
            // Hidden, unlike Collapsed, keeps the layout space of the inactive output's grids.
            m_playlist_spreadsheets[i].Visibility = (i == m_main_model.ActiveOutput) ? Visibility.Visible : Visibility.Hidden;
        }

        // Subscribes the layout-updated handler once per call of this method.
        LayoutUpdated += MainWindow_LayoutUpdated;

        // Refreshes the bank page states for the active output's current mode.
        UpdateBankPageStates(GetCurrentOutputActiveMode());
    }

    //----------------------------------------------------------------------------
    //--Function:	GetCameraAnglesToggleButtons()
    //--Purpose:	Set up the toggle buttons of the recorded camera angles.
    //--Returns:	The togglebuttons used to toggle visibility of each camera angles
    //----------------------------------------------------------------------------
    private List<ToggleButton> GetCameraAnglesToggleButtons()
    {
        // Holds one flag per camera column, telling whether that column's input is recorded.
        bool[] IsRecorded = new bool[m_num_camera_columns];

        int i = 0;
        // Walks the column index i against m_recorded_inputs, which must be ascending and below
        // m_num_camera_columns. i advances on each pass, and j only on a match. For recorded {0,
        // 2, 3}, columns 0, 2 and 3 are marked true, 1 is false, and the loop exits with i at 4.
        for (int j = 0; j < m_recorded_inputs_count; ++i)
        {
            if (i == m_recorded_inputs[j])
            {
                IsRecorded[i] = true;
                ++j;
            }
            else
            {
                IsRecorded[i] = false;
            }
        }

        // Clears the columns after the last recorded input, continuing from where the walk
        // stopped.
        for (; i < m_num_camera_columns; i++)
        {
            IsRecorded[i] = false;
        }

        List<ToggleButton> camera_toggle_buttons = new();
        for (i = 0; i < m_num_camera_columns; i++)
        {
            // The button names are 1-based, so column 0 looks up "CamVisibility1".
            String visibility_attrib = "CamVisibility" + (i + 1).ToString();
            // FindName returns null when the window has no element with that name.
            ToggleButton toggleButton_cam = FindName(visibility_attrib) as ToggleButton;
            if (toggleButton_cam != null)
            {
                if (IsRecorded[i])
                {
                    toggleButton_cam.IsEnabled = true;

                    // check to see if visibility attribute is set to false and EnableCameraColumnVisibility is set
                    if (true == EnableCameraColumnVisibility && "false" == Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute(visibility_attrib).ToLower())
                    {
                        toggleButton_cam.IsChecked = false;
                    }
                    else
                    {
                        toggleButton_cam.IsChecked = true;
                    }
                }
                else
                {
                    // Columns whose input is not recorded get a button that is unchecked, disabled
                    // and collapsed.
                    toggleButton_cam.IsChecked = toggleButton_cam.IsEnabled = false;
                    toggleButton_cam.Visibility = Visibility.Collapsed;
                }
            }
            // Null entries are kept as well, so the list index always equals the column index.
            // Callers must check each entry for null.
            camera_toggle_buttons.Add(toggleButton_cam);
            // Stores the recorded flag, not the button's checked state.
            m_CamVisibility[i] = IsRecorded[i];
        }
        return camera_toggle_buttons;
    }

    //----------------------------------------------------------------------------
    //--Function:	InitSpreadsheetColumns()
    //--Purpose:	Initialize the spreadsheet columns.		
    //--Note:		Call this after InitSpreadsheets()
    //----------------------------------------------------------------------------
    private void InitSpreadsheetColumns()
    {
        // The toggle buttons are built once and reused on later calls.
        if (m_camera_angle_toggle_buttons == null)
        {
            m_camera_angle_toggle_buttons = GetCameraAnglesToggleButtons();

        }
        // bind the clip datagrid camera columns visibility and header
        for (int row = 0; row < m_clip_spreadsheets.Length; row++)
        {
            DataGrid clips_dg = m_clip_spreadsheets[row];
            // Columns before m_clip_column_offset_media are not camera columns and get no
            // bindings.
            for (int i = m_clip_column_offset_media; i < clips_dg.Columns.Count; i++)
            {
                DataGridColumn col = clips_dg.Columns[i];
                // The index comes from DisplayIndex, not from collection order. With an offset of
                // 3, a column displayed at 5 maps to toggle 2, which is CamVisibility3, and to
                // InputPreviewModels[2].
                int anglesTogIndex = (col.DisplayIndex - m_clip_column_offset_media);
                if (m_camera_angle_toggle_buttons[anglesTogIndex] != null)
                {
                    // A DataGridColumn is not in the visual tree, so its bindings need an explicit
                    // Source.
                    Binding visibility_binding = new("IsChecked");
                    visibility_binding.Source = m_camera_angle_toggle_buttons[anglesTogIndex];
                    visibility_binding.Mode = BindingMode.OneWay;
                    visibility_binding.Converter = Resources["BoolToVisibilityConverter"] as IValueConverter;
                    // The column is shown or hidden as its toggle button is checked or unchecked,
                    // through the resource converter.
                    BindingOperations.SetBinding(col, DataGridColumn.VisibilityProperty, visibility_binding);

                    // bind header text
                    Binding header_binding = new("InputPreviewModels[" + anglesTogIndex.ToString() + "].Name");
                    header_binding.Source = this;
                    header_binding.Mode = BindingMode.OneWay;
                    header_binding.Converter = null;
                    BindingOperations.SetBinding(col, DataGridColumn.HeaderProperty, header_binding);
                }
            }
        }



        // hide/show playlist columns
        for (int row = 0; row < m_playlist_spreadsheets.Length; row++)
        {
            DataGrid pl_dg = m_playlist_spreadsheets[row];
            for (int i = 0; i < pl_dg.Columns.Count; i++)
            {
                DataGridColumn col = pl_dg.Columns[i];

                // Columns are matched by their literal header text. Columns with any other header
                // keep their visibility.
                if (col.Header.Equals("Transition") || col.Header.Equals("Transition Rate"))
                {
                    // The transition columns and the crossfade column are mutually exclusive, and
                    // Support_PLTransition chooses which set is shown.
                    col.Visibility = Support_PLTransition ? Visibility.Visible : Visibility.Collapsed;
                }
                else if (col.Header.Equals("Crossfade"))
                {
                    col.Visibility = Support_PLTransition ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }
    }

    /// <summary>
    /// Function: InitDashboard
    /// Purpose:  Initializes the Dashboard XamlPanel.
    ///			  Sets the state of the dashboard button
    /// </summary>
    private void InitDashboard()
    {
        // Returns at once while a hidden-dashboard trigger is cached, so a pending state is not
        // overwritten.
        if (m_cached_trigger_hide_dashboard != null) return; // return if dashbaord is already cached ( during a pending layout change etc )

        // Set button on/off
        bool onOff = Dashboard_Button.IsChecked.Value;

        // Set dashboard on/off. This value will override the button states
        String bLocked = Components.UI.Config.UserHandler.GetUserHandler().GetAttribute("Dashboard_Locked");
        // A non-empty user attribute overrides the button's current state.
        if (bLocked != null && 0 < bLocked.Length)
        {
            // Every value except the exact string "false" turns the dashboard on. "False"
            // therefore turns it on.
            onOff = ("false" != bLocked);
        }

        Dashboard_Button.IsChecked = onOff;

    }

    private void InitWorkspaces()
    {
        // TryFindResource returns null when the resource is absent, and the input workspaces then
        // get a null preview menu.
        ContextMenu clip_context_menu = TryFindResource("OverlayMenu") as ContextMenu;

        if (m_InputWorkspaces != null)
        {
            // More than 6 recorded inputs selects the 1_8 layouts, 5 or 6 selects 1_6, and up to 4
            // selects 1_4. For example, 5 inputs gives the 1_6 pair.
            if (m_recorded_inputs_count > 6)
            {
                m_InputWorkspaces.Add(new Workspaces.InputWorkspace_1_8(this, Resources["txt_InputCamerasOnlyWorkspace"] as String));
                m_InputWorkspaces.Add(new Workspaces.InputWorkspace_1_8_All(this, Resources["txt_InputWorkspaceAll"] as String));

                m_TallInputWorkspaces.Add(new Workspaces.InputWorkspace_1_8_Tall(this, Resources["txt_InputCamerasOnlyWorkspace"] as String));
                m_TallInputWorkspaces.Add(new Workspaces.InputWorkspace_1_8_All_Tall(this, Resources["txt_InputWorkspaceAll"] as String));
            }
            else if (m_recorded_inputs_count > 4)
            {
                m_InputWorkspaces.Add(new Workspaces.InputWorkspace_1_6(this, Resources["txt_InputCamerasOnlyWorkspace"] as String));
                m_InputWorkspaces.Add(new Workspaces.InputWorkspace_1_6_All(this, Resources["txt_InputWorkspaceAll"] as String));

                m_TallInputWorkspaces.Add(new Workspaces.InputWorkspace_1_6_Tall(this, Resources["txt_InputCamerasOnlyWorkspace"] as String));
                m_TallInputWorkspaces.Add(new Workspaces.InputWorkspace_1_6_All_Tall(this, Resources["txt_InputWorkspaceAll"] as String));
            }
            else
            {
                m_InputWorkspaces.Add(new Workspaces.InputWorkspace_1_4(this, Resources["txt_InputCamerasOnlyWorkspace"] as String));
                m_InputWorkspaces.Add(new Workspaces.InputWorkspace_1_4_All(this, Resources["txt_InputWorkspaceAll"] as String));

                // In the 1_4 case only the all-inputs tall layout is added, so the tall list has
                // one entry instead of two.
                m_TallInputWorkspaces.Add(new Workspaces.InputWorkspace_1_4_All_Tall(this, Resources["txt_InputWorkspaceAll"] as String));
            }

            // create the preview context menus for the input workspaces
            foreach (Workspaces.WorkspaceBase ws in m_InputWorkspaces)

            {
                ws.PreviewContextMenu = clip_context_menu;
            }
        }

        // Each multiview index gets its own list of new workspace instances. The same layout
        // family is chosen by input count for every index.
        for (int i = 0; i < m_maxNumMultiviews; i++)
        {
            List<Workspaces.WorkspaceBase> vgaWorkspaces = new ();

            if (m_recorded_inputs_count > 6)
            {
                vgaWorkspaces.Add(new Workspaces.VgaWorkspace_1_8(this, Resources["txt_VgaInputsWorkspace"] as String));
                vgaWorkspaces.Add(new Workspaces.VgaWorkspace_1_8_DSKs(this, Resources["txt_VgaInputsWorkspaceWithDSKs"] as String));
            }
            else if (m_recorded_inputs_count > 4)
            {
                vgaWorkspaces.Add(new Workspaces.VgaWorkspace_1_6(this, Resources["txt_VgaInputsWorkspace"] as String));
                vgaWorkspaces.Add(new Workspaces.VgaWorkspace_1_6_DSKs(this, Resources["txt_VgaInputsWorkspaceWithDSKs"] as String));
            }
            else
            {
                vgaWorkspaces.Add(new Workspaces.VgaWorkspace_1_4(this, Resources["txt_VgaInputsWorkspace"] as String));
                vgaWorkspaces.Add(new Workspaces.VgaWorkSpace_1_4_DSKs(this, Resources["txt_VgaInputsWorkspaceWithDSKs"] as String));
            }
            vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Clocks(this, Resources["txt_VgaClocksOnlyWorkspace"] as String));

            // The angle workspaces below are added only when the switcher config enables the
            // thumbnail preview feature.
            var switcherConfig = m_controller_main.GetSwitcherConfig();
            bool showThumbsPreviewMonitor = switcherConfig.ThumbsPreviewFeature;
            if (showThumbsPreviewMonitor)
            {
                if (m_recorded_inputs_count > 6)
                {
                    vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Angles_1_8(this, Resources["txt_VgaAnglesWorkspace"] as String));
                    vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Angles_1_8_DSKs(this, Resources["txt_VgaInputsWorkspaceAnglesWithDSKs"] as String));
                    vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Preview_Angles_Max_1_8(this, Resources["txt_VgaPreviewAnglesWorkspace"] as String));
                }
                else if (m_recorded_inputs_count > 4)
                {
                    vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Angles_1_6_DSKs(this, Resources["txt_VgaInputsWorkspaceAnglesWithDSKs"] as String));
                    vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Preview_Angles_1_6(this, Resources["txt_VgaPreviewAnglesWorkspace"] as String));
                    vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Angles_1_6(this, Resources["txt_VgaAnglesWorkspace"] as String));

                }
                else
                {
                    vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Angles_1_4_DSKs(this, Resources["txt_VgaInputsWorkspaceAnglesWithDSKs"] as String));
                    vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Preview_Angles_1_4(this, Resources["txt_VgaPreviewAnglesWorkspace"] as String));
                    vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Angles_1_4(this, Resources["txt_VgaAnglesWorkspace"] as String));
                }
            }

            // List order matters, because saved layout selections are positions in these lists.
            vgaWorkspaces.Add(new Workspaces.VgaWorkspace_1_A(this, Resources["txt_VgaOutputAWorkspace"] as String));
            vgaWorkspaces.Add(new Workspaces.VgaWorkspace_1_B(this, Resources["txt_VgaOutputBWorkspace"] as String));
            if (m_EnableClipsAndPlaylistWorkspace)
            {
                vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Clips_Playlist(this, Resources["txt_VgaClipsPlaylistWorkspace"] as String));
            }

            if (m_EnableTagsWorkspace)
            {
                vgaWorkspaces.Add(new Workspaces.VgaWorkspace_Tags(this, Resources["txt_VgaWorkspaceTagsWorkspace"] as String));
            }

            // Dictionary.Add throws on a key that already exists, so this loop can fill the
            // dictionary only once.
            m_VgaWorkspacesDictionary.Add(i, vgaWorkspaces);
        }

        if (m_CaseDisplayWorkspaces != null)
        {
            // it is better to have the case display workspaces builds seperatly from the other workspace builds and enables them as the occur
            //
            if (NumberofCaseDisplays > 0)
            {
                // Both case display workspaces are added whenever at least one case display
                // exists, and only if the list was created.
                m_CaseDisplayWorkspaces.Add(new Workspaces.CaseDisplayWorkspace_A(this, Resources["txt_VgaOutputAWorkspace"] as String));
                m_CaseDisplayWorkspaces.Add(new Workspaces.CaseDisplayWorkspace_B(this, Resources["txt_VgaOutputBWorkspace"] as String));
            }
        }
    }


    private void InitWorkspacesMenu()
    {
        m_VgaResolutionCombo = Multiview_layout_combo1;


        // Inputs workpaces
        m_InputWorkspacesMenu = new MenuItem();
        MenuItem Inputs_MenuBase = m_InputWorkspacesMenu;



        // The input workspace menu is labelled as multiview space "1". The multiview menus below
        // continue the numbering from 2.
        Inputs_MenuBase.Header = LocalizedString.GetStringResource("MultiviewSpace") + "1";
        WorkspacesMenu.Items.Add(Inputs_MenuBase);

        // Each menu item stores its workspace in Tag, and m_InputWorkspacesMenus keeps the same
        // order as m_InputWorkspaces.
        foreach (Workspaces.WorkspaceBase ws in m_InputWorkspaces)
        {
            MenuItem menu = new MenuItem();
            menu.Header = ws.Header;
            menu.IsCheckable = true;
            menu.Tag = ws;

            menu.Click += new RoutedEventHandler(OnSelectWorkspace);
            m_InputWorkspacesMenus.Add(menu);
            m_InputWorkspacesMenu.Items.Add(menu);
        }

        if (m_EnableClipsAndPlaylistWorkspace)
        {
            m_InputWorkspacesMenu.Items.Add(new Separator());
            // The pane toggle starts checked, stores the grid it controls in Tag, and uses one
            // handler for both checking and unchecking.
            MenuItem ClipPlaylistMenu = new MenuItem();
            ClipPlaylistMenu.Header = LocalizedString.GetStringResource("ClipPlaylistPane");
            ClipPlaylistMenu.IsCheckable = true;
            ClipPlaylistMenu.IsChecked = true;
            ClipPlaylistMenu.Tag = ClipList_Wrapper_Grid;
            ClipPlaylistMenu.Checked += OnSelectClipPlaylistToggle;
            ClipPlaylistMenu.Unchecked += OnSelectClipPlaylistToggle;

            m_inputClipPlaylistMenu = ClipPlaylistMenu;
            m_InputWorkspacesMenu.Items.Add(ClipPlaylistMenu);
        }
        if (m_EnableTagsWorkspace)
        {
            m_InputWorkspacesMenu.Items.Add(new Separator());
            // Built like the clip and playlist toggle, but its Tag is the tags wrapper.
            MenuItem TagsMenu = new MenuItem();
            TagsMenu.Header = LocalizedString.GetStringResource("TagsPane");
            TagsMenu.IsCheckable = true;
            TagsMenu.IsChecked = true;
            TagsMenu.Tag = TagsWrapper;
            TagsMenu.Checked += OnSelectTagsPanelToggle;
            TagsMenu.Unchecked += OnSelectTagsPanelToggle;

            m_inputTagsMenu = TagsMenu;
            m_InputWorkspacesMenu.Items.Add(TagsMenu);
        }

        // Links each grid and splitter to the grid or wrapper it works on, through Tag.
        ClipList_Transport_Grid.Tag = ClipList_Wrapper_Grid;
        Playlist.Tag = Playlist_Wrapper;
        ClipsList_GridSplitter.Tag = ReplayMainGrid;
        PlayList_GridSplitter.Tag = ReplayMainGrid;



        // Multiview workpaces
        foreach (int k in m_VgaWorkspacesDictionary.Keys)
        {
            List<MenuItem> vgaWorkspacesMenus = new ();
            MenuItem VGA_MenuBase = new MenuItem();
            m_VgaWorkspacesMenuList.Add(VGA_MenuBase);

            // Index 0 is labelled "Multiview 2", following the input menu's "1".
            VGA_MenuBase.Header = LocalizedString.GetStringResource("Multiview") + " " + (k + 2).ToString();
            WorkspacesMenu.Items.Add(VGA_MenuBase);

            foreach (Workspaces.WorkspaceBase ws in m_VgaWorkspacesDictionary[k])
            {
                MenuItem menu = new MenuItem();
                menu.Header = ws.Header;
                menu.IsCheckable = true;
                menu.Tag = ws;

                menu.Click += new RoutedEventHandler(OnSelectWorkspace);
                // The clips-playlist and tags workspace items also get pane toggle handlers. They
                // are recorded per multiview, and Add throws if k repeats.
                if (ws is Workspaces.VgaWorkspace_Clips_Playlist)
                {
                    menu.Checked += OnSelectClipPlaylistToggle;
                    menu.Unchecked += OnSelectClipPlaylistToggle;
                    m_vgaClipPlaylistMenus.Add(k, menu);
                }
                else if (ws is Workspaces.VgaWorkspace_Tags)
                {
                    menu.Checked += OnSelectTagsPanelToggle;
                    menu.Unchecked += OnSelectTagsPanelToggle;
                    m_vgaTagsMenus.Add(k, menu);
                }

                vgaWorkspacesMenus.Add(menu);
                // Indexing by k finds the item just added only if the list was empty before this
                // loop and the keys come in turn as 0, 1, 2.
                m_VgaWorkspacesMenuList[k].Items.Add(menu);
            }

            m_VgaWorkspacesMenuDictionary.Add(k, vgaWorkspacesMenus);
        }

        WorkspacesMenu.Items.Add(new Separator());
        MenuItem DisplayColorMenu = new MenuItem();
        m_DisplayColorSettingMenu = DisplayColorMenu;

        DisplayColorMenu.Header = LocalizedString.GetStringResource("DisplayColorSettingsEllipsis");
        DisplayColorMenu.Click += OnClickProcampMonitorsMenuItem;
        WorkspacesMenu.Items.Add(DisplayColorMenu);


        // set the menu states
        if (m_InputWorkspacesMenus.Count > 0)
        {
            // A saved index outside the menu range falls back to 0. A saved 5 with two menus
            // selects the first. The handler is called with null event arguments.
            int workspaceIdx = Cereal.Input_WS_SelectedLayout;
            int newWorkspaceIdx = ((workspaceIdx >= 0) && (workspaceIdx < m_InputWorkspacesMenus.Count)) ? workspaceIdx : 0;
            OnSelectWorkspace(m_InputWorkspacesMenus[newWorkspaceIdx], null);
        }

        // Saved layouts beyond the number of multiviews are ignored.
        for (int i = 0; i < Cereal.MultiViewSelectedLayouts.Count; ++i)
        {
            if (i < m_VgaWorkspacesDictionary.Count)
            {
                int workspaceIdx = Cereal.MultiViewSelectedLayouts[i];
                int newWorkspaceIdx = ((workspaceIdx >= 0) && (workspaceIdx < m_VgaWorkspacesMenuDictionary[i].Count)) ? workspaceIdx : 0;
                OnSelectWorkspace(m_VgaWorkspacesMenuDictionary[i][newWorkspaceIdx], null);
            }
        }

        // Previous layouts are only recorded, not selected. m_PreviousSelectedVgaWorkspaces must
        // have room for each multiview index.
        for (int i = 0; i < Cereal.PreviousMultiViewSelectedLayouts.Count; ++i)
        {
            if (i < m_VgaWorkspacesDictionary.Count)
            {
                int workspaceIdx = Cereal.PreviousMultiViewSelectedLayouts[i];
                m_PreviousSelectedVgaWorkspaces[i] = ((workspaceIdx >= 0) && (workspaceIdx < m_VgaWorkspacesMenuDictionary[i].Count)) ? workspaceIdx : 0;
            }
        }
    }

    private void InitTransitionPerPlayListItem()
    {
        // Every transition preset inside the popup is collected and given its set, clear and
        // select handlers, even when no playlist transition exists.
        ControlsHelper.FindAllCntrlsOfTypeTAndDoAction<Onyx_TransitionPreset>(Transition_popup, _preset =>
        {
            m_PresetList.Add(_preset);
            _preset.Set += Preset_Set;
            _preset.Clear += Preset_Clear;
            _preset.MouseLeftButtonDown += Preset_Select;

        });

        if (m_PlaylistTransition == null)
            return;

        // Assign TransitionPresets of Popup to list.
        m_PlaylistTransition.SendPresetLists(PresetList);
        // Uses the duration transition type before any saved presets are applied.
        m_PlaylistTransition.TransitionType = Components.UI.VideoControls.Interfaces.eTransitionTypes.DUR;

        var count = 0;
        int index = 0;
        // int.TryParse leaves 0 on failure, so a missing or malformed count loads no presets.
        string attributeStr = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Count", "TransOut");
        if (!string.IsNullOrEmpty(attributeStr))
            int.TryParse(attributeStr, out count);

        if (count > 0)
        {
            string[] presets = new string[count];
            for (int i = 0; i < count; i++)
            {
                // Reads one path per preset from elements named TransOutPath0, TransOutPath1 and
                // so on, up to count minus one.
                presets[i] = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("Path", $"TransOutPath{i}");
            }
            m_PlaylistTransition.Presets = presets;

            // The saved selection is read only when presets were loaded. Otherwise, or when
            // parsing fails, index 0 is selected.
            attributeStr = Components.UI.Config.SessionHandler.GetSessionHandler().GetAttribute("SelectedIndex", "TransOut");
            if (!string.IsNullOrEmpty(attributeStr))
                int.TryParse(attributeStr, out index);
        }
        m_PlaylistTransition.SelectedIndex = index;
    }
}
