/*
 * Event handlers of the main window that keep the tag property panel, the clip and playlist grids,
 * the players and the input and output layouts in step with the models and with user actions.
 * UpdataEditTagsPanelState fills the panel from a snapshot of SelectedTagData. While it writes, it
 * detaches the panel's own TextChanged and Unchecked handlers so its writes are not handled as
 * user edits. Output and main-model property changes are routed by property name to rendering,
 * tally, bank-page and T-bar updates for the output that raised them, and are skipped while an
 * output swap is in progress. Source and format choices are not applied here; they become named
 * shortcuts such as input1_video_source that are sent to macros. Size handlers swap regular and
 * tall input workspaces, and switch the two output monitors between stacked and side-by-side, when
 * an aspect ratio crosses a threshold.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Navigation;
using System.Collections.Immutable;
using System.Timers;
using System.Collections.Concurrent;

using FrameWork;
using Framework.Versions;
using Framework.UI.Localization;
using FrameWork.Display.CLR;

using Components.UI.Controls;
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.Macros;
using Components.UI.VideoControls;
using Components.UI.FileBrowsers;
using Components.UI.Shortcuts;

using Modules2.Replay.WPF.Controls;
using Modules2.Replay.WPF.ViewModels;
using Modules2.Replay.WPF.Workspaces;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink, IDisposable
    {
        #region Delegates and Events

        /// <summary>
        /// Fills the tag property panel from the current tag selection. No selection clears every
        /// field. One selection copies that tag's values. Several selections copy a value only
        /// where all the tags agree and clear that field otherwise. It is called from
        /// TagsDataGridSelectedCellsChangedHandler in edit mode and from SetTagEditMode when
        /// EnableTagging2023 is set.
        /// </summary>
        public void UpdataEditTagsPanelState()
        {
            // Detaching the panel's TextChanged handler stops the name written below from being
            // handled as a user edit. It is re-attached as the last step, and the method has no
            // early return, so every path reaches that step.
            TheTaggingButtonPropertyPanel.ButtonNameTextBox.TextChanged -= TheTaggingButtonPropertyPanel.ButtonNameTextBox_TextChanged;
            var newSelectedTagData = new List<TagData>(SelectedTagData); // the SelectedTagData maybe changed during the double iteration, so here need a snapshot to iterate its entries.
            if (newSelectedTagData.Count == 0)// show (empty) selection
            {
                TheTaggingButtonPropertyPanel.ButtonNameTextBox.Clear();
                // Focus moves to the name box in the empty and single-selection cases but not in
                // the multi-selection case.
                TheTaggingButtonPropertyPanel.ButtonNameTextBox.Focus();
                TheTaggingButtonPropertyPanel.ClearHorizontalTextAlignmentSelection();
                TheTaggingButtonPropertyPanel.ClearVerticalTextAlignmentSelection();
                TheTaggingButtonPropertyPanel.ClearSizeSelection();
                TheTaggingButtonPropertyPanel.TextColorPicker.ClearSelection();
                TheTaggingButtonPropertyPanel.ButtonColorPicker.ClearSelection();
                // IsChecked is set here while the toggles' Unchecked handlers are still attached;
                // only the multi-selection branch detaches them.
                TheTaggingButtonPropertyPanel.TextBoldToggleButton.IsChecked = false;
                TheTaggingButtonPropertyPanel.TextItalicToggleButton.IsChecked = false;
                TheTaggingButtonPropertyPanel.TextUnderlineToggleButton.IsChecked = false;
            }
            else if (newSelectedTagData.Count == 1)
            {   // perfectly normal selection of one item.
                // update UI to match selected item
                if (String.IsNullOrEmpty(newSelectedTagData[0].TagItemFromCollection.Name))
                {
                    // A null name and an empty name both clear the box, so Text is never assigned
                    // null.
                    TheTaggingButtonPropertyPanel.ButtonNameTextBox.Clear();
                }
                else
                {
                    TheTaggingButtonPropertyPanel.ButtonNameTextBox.Text = newSelectedTagData[0].TagItemFromCollection.Name;
                }
                TheTaggingButtonPropertyPanel.ButtonNameTextBox.Focus();
                // Selecting all text after focusing means the user's first keystroke replaces the
                // whole current name.
                TheTaggingButtonPropertyPanel.ButtonNameTextBox.SelectAll();
                TheTaggingButtonPropertyPanel.ForceHorizontalAlignmentSelection(newSelectedTagData[0].HorizontalTextAlignment);
                TheTaggingButtonPropertyPanel.ForceVerticalAlignmentSelection(newSelectedTagData[0].VerticalTextAlignment);
                TheTaggingButtonPropertyPanel.ForceSizeSelection(newSelectedTagData[0].FontSize);
                TheTaggingButtonPropertyPanel.TextColorPicker.ForceSelection(newSelectedTagData[0].TextColor);
                TheTaggingButtonPropertyPanel.ButtonColorPicker.ForceSelection(newSelectedTagData[0].BgColor);
                // FontWeight compares by numeric weight, and Bold is 700, so any heavier weight
                // such as Black also checks the bold toggle.
                TheTaggingButtonPropertyPanel.TextBoldToggleButton.IsChecked = (newSelectedTagData[0].FontWeight >= FontWeights.Bold);
                TheTaggingButtonPropertyPanel.TextItalicToggleButton.IsChecked = newSelectedTagData[0].FontStyle == FontStyles.Italic;
                TheTaggingButtonPropertyPanel.TextUnderlineToggleButton.IsChecked = newSelectedTagData[0].TextDecoration == TextDecorations.Underline;
            }
            else
            {
                // when more than one item is selected, check to see if they are all the same
                bool is_name_mixed = false, is_align_h_mixed = false, is_align_v_mixed = false, is_font_size_mixed = false,
                    is_text_color_mixed = false, is_button_color_mixed = false, is_font_weight_mixed = false, is_font_style_mixed = false,
                    is_text_decoration_mixed = false;
                // Each tag is compared only with its neighbour, which is enough: if any value
                // differs, some adjacent pair differs. For names A, A, B the pair at i = 2 sets
                // is_name_mixed.
                for (int i = 1; i < newSelectedTagData.Count; ++i)
                {
                    if (newSelectedTagData[i - 1].TagItemFromCollection.Name != newSelectedTagData[i].TagItemFromCollection.Name)
                        is_name_mixed = true;
                    if (newSelectedTagData[i - 1].HorizontalTextAlignment != newSelectedTagData[i].HorizontalTextAlignment)
                        is_align_h_mixed = true;
                    if (newSelectedTagData[i - 1].VerticalTextAlignment != newSelectedTagData[i].VerticalTextAlignment)
                        is_align_v_mixed = true;
                    if (newSelectedTagData[i - 1].FontSize != newSelectedTagData[i].FontSize)
                        is_font_size_mixed = true;
                    // Brushes are compared by their Color values, not as objects, so two separate
                    // brushes of the same colour count as equal.
                    if (newSelectedTagData[i - 1].TextColor.Color != newSelectedTagData[i].TextColor.Color)
                        is_text_color_mixed = true;
                    if (newSelectedTagData[i - 1].BgColor.Color != newSelectedTagData[i].BgColor.Color)
                        is_button_color_mixed = true;
                    if (newSelectedTagData[i - 1].FontWeight != newSelectedTagData[i].FontWeight)
                        is_font_weight_mixed = true;
                    if (newSelectedTagData[i - 1].FontStyle != newSelectedTagData[i].FontStyle)
                        is_font_style_mixed = true;
                    if (!newSelectedTagData[i - 1].TextDecoration.Equals(newSelectedTagData[i].TextDecoration))
                        is_text_decoration_mixed = true;
                    // The loop stops early once all eight style flags in this test are set;
                    // is_name_mixed is not part of the test.
                    if (is_align_h_mixed && is_align_v_mixed && is_font_size_mixed
                        && is_text_color_mixed && is_button_color_mixed && is_font_weight_mixed
                        && is_font_style_mixed && is_text_decoration_mixed)
                    {
                        break;
                    }
                }
                // Each field below follows one rule: if it is mixed, the field is cleared (or the
                // toggle unchecked); otherwise the first tag's value stands for the group.
                if (is_name_mixed)
                {
                    TheTaggingButtonPropertyPanel.ButtonNameTextBox.Clear();
                }
                else
                {
                    TheTaggingButtonPropertyPanel.ButtonNameTextBox.Text = newSelectedTagData[0].TagItemFromCollection.Name;
                }

                if (is_align_h_mixed)
                    TheTaggingButtonPropertyPanel.ClearHorizontalTextAlignmentSelection();
                else
                    TheTaggingButtonPropertyPanel.ForceHorizontalAlignmentSelection(newSelectedTagData[0].HorizontalTextAlignment);
                if (is_align_v_mixed)
                    TheTaggingButtonPropertyPanel.ClearVerticalTextAlignmentSelection();
                else
                    TheTaggingButtonPropertyPanel.ForceVerticalAlignmentSelection(newSelectedTagData[0].VerticalTextAlignment);
                if (is_font_size_mixed)
                    TheTaggingButtonPropertyPanel.ClearSizeSelection();
                else
                    TheTaggingButtonPropertyPanel.ForceSizeSelection(newSelectedTagData[0].FontSize);
                if (is_text_color_mixed)
                    TheTaggingButtonPropertyPanel.TextColorPicker.ClearSelection();
                else
                    TheTaggingButtonPropertyPanel.TextColorPicker.ForceSelection(newSelectedTagData[0].TextColor);
                if (is_button_color_mixed)
                    TheTaggingButtonPropertyPanel.ButtonColorPicker.ClearSelection();
                else
                    TheTaggingButtonPropertyPanel.ButtonColorPicker.ForceSelection(newSelectedTagData[0].BgColor);

                // Unchecked handlers are detached so that setting IsChecked to false to show a
                // mixed or uniform "off" state is not handled as the user turning the style off.
                this.TheTaggingButtonPropertyPanel.TextBoldToggleButton.Unchecked -=
                    this.TheTaggingButtonPropertyPanel.TextBoldToggleButton_Unchecked;
                this.TheTaggingButtonPropertyPanel.TextItalicToggleButton.Unchecked -=
                    this.TheTaggingButtonPropertyPanel.TextItalicToggleButton_Unchecked;
                this.TheTaggingButtonPropertyPanel.TextUnderlineToggleButton.Unchecked -=
                    this.TheTaggingButtonPropertyPanel.TextUnderlineToggleButton_Unchecked;
                // A mixed weight, style or decoration shows the toggle unchecked, which looks the
                // same as every selected tag having that style off.
                if (is_font_weight_mixed)
                    TheTaggingButtonPropertyPanel.TextBoldToggleButton.IsChecked = false;
                else
                    TheTaggingButtonPropertyPanel.TextBoldToggleButton.IsChecked = (newSelectedTagData[0].FontWeight >= FontWeights.Bold);

                if (is_font_style_mixed)
                    TheTaggingButtonPropertyPanel.TextItalicToggleButton.IsChecked = false;
                else
                    TheTaggingButtonPropertyPanel.TextItalicToggleButton.IsChecked = newSelectedTagData[0].FontStyle == FontStyles.Italic;

                if (is_text_decoration_mixed)
                    TheTaggingButtonPropertyPanel.TextUnderlineToggleButton.IsChecked = false;
                else
                    TheTaggingButtonPropertyPanel.TextUnderlineToggleButton.IsChecked = newSelectedTagData[0].TextDecoration == TextDecorations.Underline;

                // The handlers are re-attached in the same order they were removed; this branch
                // has no returns, so they are always restored.
                this.TheTaggingButtonPropertyPanel.TextBoldToggleButton.Unchecked +=
                    this.TheTaggingButtonPropertyPanel.TextBoldToggleButton_Unchecked;
                this.TheTaggingButtonPropertyPanel.TextItalicToggleButton.Unchecked +=
                    this.TheTaggingButtonPropertyPanel.TextItalicToggleButton_Unchecked;
                this.TheTaggingButtonPropertyPanel.TextUnderlineToggleButton.Unchecked +=
                    this.TheTaggingButtonPropertyPanel.TextUnderlineToggleButton_Unchecked;
            }
            // Turning IsUndoEnabled off and back on empties the text box's undo stack, so undo
            // cannot bring back the previous tag's name or text written by this method.
            this.TheTaggingButtonPropertyPanel.ButtonNameTextBox.IsUndoEnabled = false;
            this.TheTaggingButtonPropertyPanel.ButtonNameTextBox.IsUndoEnabled = true;
            // This re-attachment matches the detach at the top of the method; leaving it out would
            // stop the panel from reacting to the user typing a name.
            this.TheTaggingButtonPropertyPanel.ButtonNameTextBox.TextChanged +=
                this.TheTaggingButtonPropertyPanel.ButtonNameTextBox_TextChanged;
        }

        /// <summary>
        /// Stores how many selected rows can be deleted, capped at the item count minus
        /// Tags.NO_TAGS_ROW. For example, if that difference is 4 and 6 rows are selected, 4 is
        /// stored. Senders that are not a DataGrid are ignored.
        /// </summary>
        public void TagsDataGridSelectionChanangedHandler(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is DataGrid dataGrid))
            { return; }
            this.TagsRowsSelectedForDeletion = Math.Min(dataGrid.Items.Count - Tags.NO_TAGS_ROW, dataGrid.SelectedItems.Count);
        }

        /// <summary>
        /// Outside tag editing, picking a single cell turns tagging on and activates that tag. In
        /// edit mode, the change is recorded as LastSelectedIndex and then pushed into the property
        /// panel.
        /// </summary>
        public void TagsDataGridSelectedCellsChangedHandler(object sender, SelectedCellsChangedEventArgs e)
        {
            if (!this.IsEditingTags)
            {
                if (e.AddedCells.Count == 1)
                {       // only when count == 1 because if it's larger than 1 selected item then an m_value_changed event will fire and trigger the case above
                    // Tagging is switched on before the tag is activated, and only if it is not on
                    // already.
                    if (!m_controller_main.ControlSurface.IsTagging)
                        m_controller_main.ControlSurface.IsTagging = true;                     // turn on tagging button

                    var newSelectedTagData = new List<TagData>(SelectedTagData); //SelectedTagData is bound to the datagrid, so do not iterate bound varialbe, get a snapshot to iterate instead
                    // A tag is activated only when the snapshot holds exactly one tag; any other
                    // count activates nothing.
                    if (newSelectedTagData.Count == 1)
                    {
                        ActivateTag(newSelectedTagData[0].TagItemFromCollection.ID);            // activate tag
                    }
                }
                // Clearing the cell selection leaves no highlighted cell outside edit mode. Any
                // SelectedCellsChanged this raises has no added cells, so it activates nothing.
                if (sender is DataGrid dataGrid)
                    dataGrid.UnselectAllCells();
                return;
            }

            // when e.AddedCells.Count == 1 the datagrid's SelectedCells changed event is executing.
            // when e.AddedCells.Count > 1, the datagrid value changed event is executing

            if (this.TheTaggingButtonPropertyPanel.UpdateLastSelectedIndex)
            {
                // lastSelectedIndex order is: tag#0 name ,tag #0 font size, tag #0 weight, tag #0 symbol align, tag#0 text colour, tag#0 cell color.
                //                            tag #1 name, tag #1...
                if ( e.AddedCells.Count > 0 )
                {
                    DataGridCellInfo last_added_cell_info = e.AddedCells[e.AddedCells.Count - 1];
                    // The index counts cells row by row: row 2 with column display index 3 gives 2
                    // * Tags.NO_TAGS_COL + 3. The last added cell wins when several are added.
                    this.TheTaggingButtonPropertyPanel.LastSelectedIndex = this.TagsDataGrid.Items.IndexOf(last_added_cell_info.Item) * Tags.NO_TAGS_COL + last_added_cell_info.Column.DisplayIndex;
                }      
                else if (e.RemovedCells.Count > 0)
                {
                    // When cells were only removed, the last removed cell sets the index instead.
                    DataGridCellInfo removed_last_cell_info = e.RemovedCells[e.RemovedCells.Count - 1];
                    this.TheTaggingButtonPropertyPanel.LastSelectedIndex = this.TagsDataGrid.Items.IndexOf(removed_last_cell_info.Item) * Tags.NO_TAGS_COL + removed_last_cell_info.Column.DisplayIndex;
                }
            }

            // The panel is refreshed for every change in edit mode, including pure removals and
            // when UpdateLastSelectedIndex is false.
            UpdataEditTagsPanelState();
        }

        /// <summary>
        /// Writes ColourPicked from the text colour picker to every selected tag; with nothing
        /// selected, it does nothing.
        /// </summary>
        private void TagsCellTextColorSelectedHandler(object sender, EventArgs e)
        {
            // The list copy is shallow: its TagData objects are the same ones SelectedTagData
            // holds, so these assignments still change the real tags; only the iteration is
            // protected.
            var newSelectedTagData = new List<TagData>(SelectedTagData); //must operate on a clone of the current data, as changing the actual data will trigger this very function.
            for (int i = 0; i < newSelectedTagData.Count; ++i)
            {
                newSelectedTagData[i].TextColor = this.TheTaggingButtonPropertyPanel.TextColorPicker.ColourPicked;
            }
        }

        /// <summary>
        /// Same as TagsCellTextColorSelectedHandler, but writes the button colour picker's
        /// ColourPicked to each selected tag's BgColor.
        /// </summary>
        private void TagsCellButtonColorSelectedHandler(object sender, EventArgs e)
        {
            var newSelectedTagData = new List<TagData>(SelectedTagData);//must operate on a clone of the current data, as changing the actual data will trigger this very function.
            for (int i = 0; i < newSelectedTagData.Count; ++i)
            {
                newSelectedTagData[i].BgColor = TheTaggingButtonPropertyPanel.ButtonColorPicker.ColourPicked;
            }
        }

        // tag file edit methods

        public void SetTagEditMode(bool editMode)
        {
            // Entering edit mode saves IsTagging and switches it off; leaving restores the saved
            // value. Entering twice without leaving saves false the second time, so the later exit
            // restores false.
            if (editMode)
            {   
                m_TaggingBeforeEditingTags = m_controller_main.ControlSurface.IsTagging;               // remember tagging mode
                m_controller_main.ControlSurface.IsTagging = false;                                     // temporarily turn tagging off
                // EnableTagging2023 chooses how the edit panel is prepared: the property panel
                // refresh above, or SetEntryForTags.
                if (EnableTagging2023)
                    this.UpdataEditTagsPanelState();
                else
                    this.SetEntryForTags();
            }
            else
            {
                m_controller_main.ControlSurface.IsTagging = m_TaggingBeforeEditingTags;              // restore tagging mode when exit edit mode
            }
        }


        #endregion Delegates and Events



        #region Methods

        private void OnSourcesDropDownOpened(object sender, EventArgs e)
        {
            // Each time the drop-down opens, it refreshes the source list of the
            // ExternalInputSourceController bound as the menu's DataContext; other senders or
            // contexts are ignored.
            Components.UI.Ext.Controls.ExtSourcesMenu source_menu = sender as Components.UI.Ext.Controls.ExtSourcesMenu;
            if (source_menu == null)
            {
                return;
            }

            Components.UI.Ext.ExternalInputSourceController source = source_menu.DataContext as Components.UI.Ext.ExternalInputSourceController;
            if (source == null)
            {
                return;
            }

            source?.RefreshSourceList();
        }

        protected void ShowWebTools(object sender, EventArgs e)
        {
            // Open the default web browser
            ProcessStartInfo p_info = new ProcessStartInfo(m_MachineUrl);
            // With UseShellExecute set, the operating system opens m_MachineUrl with its default
            // handler instead of trying to run it as an executable.
            p_info.UseShellExecute = true;
            Process.Start(p_info);
        }

        //handle navigate to the link
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking the event handled stops WPF from also processing the navigation itself after
            // the external browser is launched.
            e.Handled = true;
        }

        private void OnVideoSourceChangedByUser(object sender, EventArgs e)
        {
            // Handles a user's video source choice. Empty selections, a missing controller and a
            // selected item that is not an ExternalSourceModel each return without sending
            // anything.
            Components.UI.Ext.Controls.ExtSourcesMenu source_menu = sender as Components.UI.Ext.Controls.ExtSourcesMenu;
            if (source_menu == null || source_menu.SelectedItem == null)
            {
                return;
            }

            Components.UI.Ext.ExternalInputSourceController source = source_menu.DataContext as Components.UI.Ext.ExternalInputSourceController;
            if (source == null)
            {
                return;
            }

            // Send shortcut, which will be intercepted by operations
            string shortcut_name = string.Format("input{0}{1}", source.SwitcherIn + 1, "_video_source");
            Components.UI.Ext.ExternalSourceModel chosen_source = source_menu.SelectedItem as Components.UI.Ext.ExternalSourceModel;
            if (chosen_source == null)
            {
                return;
            }

            // The choice is sent to macros instead of being applied here. For example, SwitcherIn
            // 0 with a chosen source named Cam sends "input1_video_source" with source_name set to
            // Cam.
            ShortcutEventArgs e_args = new ShortcutEventArgs();
            e_args.SetValue("source_name", chosen_source.Name);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut_name, e_args);
        }

        private void OnAudioSourceChangedByUser(object sender, EventArgs e)
        {
            // Mirrors OnVideoSourceChangedByUser; the only difference is the "_audio_source"
            // suffix in the shortcut name.
            Components.UI.Ext.Controls.ExtSourcesMenu source_menu = sender as Components.UI.Ext.Controls.ExtSourcesMenu;
            if (source_menu == null || source_menu.SelectedItem == null)
            {
                return;
            }

            Components.UI.Ext.ExternalInputSourceController source = source_menu.DataContext as Components.UI.Ext.ExternalInputSourceController;
            if (source == null)
            {
                return;
            }

            // Send shortcut, which will be intercepted by operations
            string shortcut_name = string.Format("input{0}{1}", source.SwitcherIn + 1, "_audio_source");
            Components.UI.Ext.ExternalSourceModel chosen_source = source_menu.SelectedItem as Components.UI.Ext.ExternalSourceModel;
            if (chosen_source == null)
            {
                return;
            }

            ShortcutEventArgs e_args = new ShortcutEventArgs();
            e_args.SetValue("source_name", chosen_source.Name);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut_name, e_args);
        }

        // IP Config widget methods

        private void OnComboBoxDropDownOpened(object sender, EventArgs e)
        {
            // The selection when the list opens is remembered, so OnComboBoxDropDownClosed can
            // tell whether the user actually picked something different.
            ComboBox cb = sender as ComboBox;
            if (cb == null || cb.SelectedItem == null)
            {
                return;
            }

            m_lastComboSelection = cb.SelectedItem;
        }

        private void OnComboBoxDropDownClosed(object sender, EventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            // On these early returns m_lastComboSelection is left as it was; it is cleared only at
            // the end of the method.
            if (cb == null || cb.SelectedItem == null || m_InputConfigPopup == null)
            {
                return;
            }

            // A Tag text of "video" selects the video format shortcut; any other Tag text is
            // treated as audio.
            bool is_video = cb.Tag.ToString() == "video" ? true : false;
            InputConfigViewModel view_model = m_InputConfigPopup.DataContext as InputConfigViewModel;
            if (view_model == null)
            {
                return;
            }

            // Items are compared by reference, so reselecting the same item sends nothing. For
            // example, InputNum 1 with a changed video format sends "input2_video_format". The
            // format is passed as a string, so a non-string item gives a null format_name.
            if (m_lastComboSelection != cb.SelectedItem && cb.SelectedItem != null)
            {
                string shortcut_name = string.Format("input{0}{1}", view_model.InputNum + 1, is_video ? "_video_format" : "_audio_format");
                ShortcutEventArgs e_args = new ShortcutEventArgs();
                e_args.SetValue("format_name", cb.SelectedItem as string);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut_name, e_args);
            }

            // Clearing the stored selection keeps an old value from being compared the next time
            // the list closes.
            m_lastComboSelection = null;
        }

        private void OnAppOptionsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the TallyOutputs option affects this window; other option changes are ignored.
            if (e.PropertyName == "TallyOutputs")
            {
                UpdateTallyStates();
            }
        }

        private void PropertyChanged_MainModel(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
                return;

            if (e.PropertyName == "ActiveOutput")
            {
                // The active output's UI is refreshed when the model's TabsFollowOutput is on.
                // When Feature_TabsFollowOutput is off, it is refreshed whatever the model says.
                if (m_main_model.TabsFollowOutput || !this.Feature_TabsFollowOutput)
                {
                    RefreshActiveOutputUI();
                }
            }
        }

        private void PropertyChanged_Output(object sender, PropertyChangedEventArgs e)
        {
            if (e == null)
                return;

            // Changes raised during an output swap are ignored entirely, so no rendering or tally
            // update runs partway through the swap.
            if (m_controller_main.DoingOutputSwap)
                return;

            int output_index = -1;
            OutputModel model = sender as OutputModel;
            PlaybackController playa = null;

            // A sender that is not an OutputModel is taken as the main model, so the change is
            // applied to the active output.
            if (model == null)
            {   // sender is MainModel
                output_index = m_main_model.ActiveOutput;
                model = m_main_model.Output(output_index);
                playa = m_controller_main.Playa(output_index);
            }
            // sender is OutputModel
            else
            {
                // The output's index is found by searching the outputs for the same object; that
                // index selects its player, grid and stored selection.
                for (int i = 0; i < m_main_model.NumOutputs; i++)
                {
                    if (m_main_model.Output(i) == model)
                    {
                        output_index = i;
                        playa = m_controller_main.Playa(output_index);
                        break;
                    }
                }
            }

           

            // A mode change re-renders the output for its new mode, stops its player, and
            // refreshes tallies, bank pages and T-bar lighting.
            if (e.PropertyName == "ActiveMode")
            {
                UpdateUI_ActiveMode();
                if (model.ActiveMode == OutputModel.Mode.ePlaylist)
                {
                    playa.RenderPlaylist(model.Playlist);
                    if (output_index == m_main_model.ActiveOutput)
                    {
                        SetDatagridZIndex(true);
                    }
                }
                else if (model.ActiveMode == OutputModel.Mode.eClips)
                {
                    // Clips mode re-renders the clip and column last stored for this output by
                    // OnSelectedCellsChanged_Clips.
                    RenderGridClip(playa, m_clip_grid_selections[output_index].m_clip, m_clip_spreadsheets[output_index],
                        m_clip_grid_selections[output_index].m_col, true, true);
                    if (output_index == m_main_model.ActiveOutput)
                    {
                        SetDatagridZIndex(false);
                    }
                }
                else if (model.ActiveMode == OutputModel.Mode.eDelayed)
                {
                    // double.MaxValue in m_DelayedClipSeekTime means no seek time is set, so the
                    // live clip is rendered instead of a clip at a given time.
                    if (m_DelayedClipSeekTime == double.MaxValue)
                    {
                        RenderLiveClip(playa, model.LiveCamera, double.MaxValue);
                    }
                    else
                    {
                        RenderClipAtTime(playa, model.LiveCamera, m_DelayedClipSeekTime);
                    }
                }
                // The player is stopped after rendering in every mode, so a mode change never
                // leaves playback running.
                playa.Stop();
                // Leaving delayed mode drops the delayed clip and resets the seek time, so the
                // next entry into delayed mode starts from the live clip.
                if (model.ActiveMode != OutputModel.Mode.eDelayed)
                {
                    model.DelayedModeClip = null;
                    m_DelayedClipSeekTime = double.MaxValue;
                }
                this.UpdateTallyStates();
                this.UpdateBankPageStates(GetCurrentOutputActiveMode());
                this.m_controller_main.ControlSurface.SetTbarLighting();
            }
            else if (e.PropertyName == CLIPS_SHARE_NAME)
            {   // IEnumerable<Clip>
                // I clear the cell edit BEFORE we update ItemsSource accross the spreadsheets
                //   During changing spreadsheet binding, one of the spreadsheets may have cell in edit mode, this cell is being refreshed and exception throws.
                System.Array.ForEach(m_clip_spreadsheets, (p) => { p.CancelEdit(); });
                // Only this output's grid gets the new clips, and its stored selection is marked
                // empty because the old clip may not be in the new list.
                m_clip_spreadsheets[output_index].ItemsSource = model.Clips;
                m_clip_grid_selections[output_index].m_empty = true;
                this.UpdateBankPageStates(OutputModel.Mode.eClips);
            }
            else if (e.PropertyName == "Playlist")
            {   // IEnumerable<PlayListItem>
                // I clear the cell edit BEFORE we update ItemsSource accross the spreadsheets
                //   During changing spreadsheet binding, one of the spreadsheets may have cell in edit mode, this cell is being refreshed and exception throws.
                System.Array.ForEach(m_playlist_spreadsheets, (p) => { p.CancelEdit(); });
                m_playlist_spreadsheets[output_index].ItemsSource = model.Playlist;
                m_playlist_grid_selections[output_index].m_empty = true;
                // The new playlist is rendered only when GetCurrentOutputActiveMode reports
                // playlist mode; otherwise it is only bound to the grid.
                if (this.GetCurrentOutputActiveMode() == OutputModel.Mode.ePlaylist)
                {
                    playa.RenderPlaylist(model.Playlist);
                }
                UpdatePlaylistNameDataBinding();
                this.UpdateBankPageStates(OutputModel.Mode.ePlaylist);

                // notify panel for current playback model update
                if (output_index == m_main_model.ActiveOutput)
                    NotifyPropertyChanged("CurrentPlaylistModel");
                // Playlist Media View Model not notified because it subscribes to the changes of its current PlaylistModel.
            }
            else if (e.PropertyName == "LiveCamera")
            {
                // In delayed mode with no seek time set, a camera change renders the live clip at
                // the HUD's current item timecode, unlike the mode-change branch, which passes
                // double.MaxValue.
                if (model.ActiveMode == OutputModel.Mode.eDelayed)
                {
                    if (m_DelayedClipSeekTime == double.MaxValue)
                    {
                        RenderLiveClip(playa, model.LiveCamera, model.HUD.CurrentItemTimecode);
                    }
                    else
                    {
                        RenderClipAtTime(playa, model.LiveCamera, m_DelayedClipSeekTime);
                    }
                }
                // Tallies and bank pages are updated after any camera change, whatever the mode.
                this.UpdateTallyStates();
                this.UpdateBankPageStates(GetCurrentOutputActiveMode());
            }
            else if (e.PropertyName == "TallyFlags")
            {
                // Tally flag changes are applied only when the TallyOutputs option is on.
                if (m_Cereal.TallyOutputs)
                {
                    this.UpdateTallyStates();
                }
            }

        }

        // DSK details
        private void PropertyChanged_DSKFader(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to State affect the DSK tallies; other properties are ignored.
            if (e.PropertyName == "State")
            {
                UpdateDSKTallyStates();
            }
        }

        /// <summary>
        /// Handles a cell selection in a clip grid. It stores the clip and column for the active
        /// output and then, if allowed, either switches the output to clips mode or renders the
        /// clip directly.
        /// </summary>
        private void OnSelectedCellsChanged_Clips(object sender, SelectedCellsChangedEventArgs e)
        {
            if ((e == null) || (e.AddedCells.Count < 1)) { return; }
            ReplayDataGrid grid = sender as ReplayDataGrid;
            DataGridCellInfo cell_info;
            if (grid != null)   // the IsEnabled property is set to non editable, so any SelectedCellsChanged triggered from mouse click && key press down/left events are redundant;
                                // here I want to preserve the SelectedCellsChanged event when tagging when the e.AddedCells.Count > 1, so I block the cell selection by onClicking, onArrowDownLeft, and unblock the cell selection on value changed.
                                // I put the cell selection logic with respect to the order I open the audio angle/video angle back
                cell_info = grid.CurrentCell;
            else
                cell_info = e.AddedCells[0];

            // Selected items that are not a Clip are ignored, and the stored selection is left
            // unchanged.
            Clip current_clip = cell_info.Item as Clip;
            if (current_clip == null) { return; }

            // Update the selected clip for the output.
            m_clip_grid_selections[m_main_model.ActiveOutput].m_clip = current_clip;
            // The selection is stored before the IgnoreSelectionChanges check, so it is kept even
            // when rendering is held back and can be rendered later.
            m_clip_grid_selections[m_main_model.ActiveOutput].m_col = cell_info.Column.DisplayIndex;
            if (grid.IgnoreSelectionChanges)
            {       // ignore; MediaPreviewVM will tell us to render again when playback ends
                return;
            }

            // A clip counts as recording on this output when the output is in clips mode, the clip
            // has no file path yet, and the clip is on the active output.
            bool is_recording_on_output = OutputModel.Mode.eClips == GetCurrentOutputActiveMode()
                && string.IsNullOrEmpty(current_clip.FilePath)
                && current_clip.IsOnOutput(m_main_model.ActiveOutput);

            // Selection acts only when the active player is stopped, or when the clip is recording
            // on this output. For example, a playing player with a clip that has a file path
            // returns here with only the selection stored.
            if (!m_controller_main.GetActivePlaya().IsStopped()
                && !is_recording_on_output) { return; }
            // if user selects a clip when the mode is playlist (and the playback is stopped), assume that they wanted to switch the mode to activeclip mode
            if (OutputModel.Mode.eClips != GetCurrentOutputActiveMode())
            {
                // No render is done here. When PropertyChanged_Output receives this mode change,
                // its clips branch renders the m_clip and m_col stored above.
                m_main_model.Output(m_main_model.ActiveOutput).ActiveMode = OutputModel.Mode.eClips;
            }
            else
            {
                // Already in clips mode, the clip is rendered straight away, re-cued if
                // m_recue_on_selected_angle_change is set.
                this.RenderGridClip(m_controller_main.GetActivePlaya(), current_clip, grid, cell_info.Column.DisplayIndex, m_recue_on_selected_angle_change);
            }
            // The re-cue request is consumed after either path; the early returns above leave it
            // set for a later selection.
            m_recue_on_selected_angle_change = false;
        }

        /// <summary>
        /// Handles a cell selection in a playlist grid. It stores the item and column for the
        /// active output and, when the player is stopped, switches to playlist mode and seeks to
        /// that item.
        /// </summary>
        private void OnSelectedCellsChanged_Playlist(object sender, SelectedCellsChangedEventArgs e)
        {
            if ((e == null) || (e.AddedCells.Count < 1)) { return; }
            ReplayDataGrid grid = sender as ReplayDataGrid;
            DataGridCellInfo cell_info;
            if (grid != null)   // the IsEnabled property is set to non editable, so any SelectedCellsChanged triggered from mouse click && key press down/left events are redundant;
                                // here I want to preserve the SelectedCellsChanged event when tagging when the e.AddedCells.Count > 1, so I block the cell selection by onClicking, onArrowDownLeft, and unblock the cell selection on value changed.
                                // I put the cell selection logic with respect to the order I open the audio angle/video angle back
                cell_info = grid.CurrentCell;
            else
                cell_info = e.AddedCells[0];

            PlayListItem current_item = cell_info.Item as PlayListItem;
            if (current_item == null) { return; }

            // Update the selected playlist item for the output.
            int current_index = -1;
            // Without a playlist model, the index stays -1 and the seek below is skipped. With a
            // model, an item not found in it stops the handler before anything is stored.
            PlaylistModel model = GetCurrentPlaylistModel();
            // claim that there's no selection for an empty playlist
            if (model != null)
            {
                current_index = model.IndexOf(current_item);
                if (current_index < 0) { return; }
            }
            // As with clips, the selection is stored before the IgnoreSelectionChanges check, so
            // it survives a suppressed render.
            m_playlist_grid_selections[m_main_model.ActiveOutput].m_item = current_item;
            m_playlist_grid_selections[m_main_model.ActiveOutput].m_col = cell_info.Column.DisplayIndex;
            if (grid.IgnoreSelectionChanges)
            {       // ignore; MediaPreviewVM will tell us to render again when playback ends
                return;
            }
            // While the player is running, a selection is only remembered; nothing is switched or
            // seeked.
            if (!m_controller_main.GetActivePlaya().IsStopped())
            {  return; }

            if (OutputModel.Mode.ePlaylist != GetCurrentOutputActiveMode())
            {
                // Switching to playlist mode runs before the seek below, so the seek acts on the
                // playlist that the mode change renders.
                m_main_model.Output(m_main_model.ActiveOutput).ActiveMode = OutputModel.Mode.ePlaylist;
            }

            //Set the Playlist item selection indicator to the new Index
            var playa = m_controller_main.GetActivePlaya();
            if (playa != null && model != null)
            {
                // The seek uses the item's index in the current playlist model, for example 2 for
                // the third item.
                playa.SeekToPlaylistItem(current_index);
            }
        }

        /// <summary>
        /// Swaps the inputs container between a regular workspace and the tall workspace whose type
        /// name adds "_Tall", when the height-to-width ratio crosses the shown workspace's
        /// TallWorkspaceSwitchRatio.
        /// </summary>
        private void OnInputsContainerSizeChanged(object sender, EventArgs e)
        {
            ContentControl content_control = sender as ContentControl;
            if (content_control == null)
            {
                return;
            }

            double height = content_control.ActualHeight;
            double width = content_control.ActualWidth;
            WorkspaceBase new_workspace = content_control.Content as WorkspaceBase;
            if (new_workspace == null)
            {
                return;
            }

            string tall_postfix = "_Tall";
            string cur_workspace_name = string.Empty;
            // For example, at 400 wide and 600 high the ratio is 1.5. If TallWorkspaceSwitchRatio
            // is 1.2, regular workspace X is replaced by the tall workspace X_Tall. With zero
            // width and zero height the ratio is NaN, both tests fail, and nothing changes.
            if (m_InputWorkspaces.Contains(new_workspace) && height / width >= new_workspace.TallWorkspaceSwitchRatio)
            {
                // at the moment the number of regular workspace and tall workspaces are the same. Buf for future expansion I wanted to add string post fix to do a compare.
                foreach (var workspace in m_InputWorkspaces)
                {
                    if (workspace == new_workspace)
                    {
                        cur_workspace_name = workspace.GetType().Name + tall_postfix;
                        break;
                    }
                }
                if (string.IsNullOrEmpty(cur_workspace_name))
                    return;

                // If no tall workspace has the matching name, the current workspace stays in
                // place.
                foreach (var tall_workspace in m_TallInputWorkspaces)
                {
                    if (tall_workspace.GetType().Name == cur_workspace_name)
                    {
                        InputsContainer.Content = tall_workspace;
                        return;
                    }
                }
            }
            else if (m_TallInputWorkspaces.Contains(new_workspace) && height / width < new_workspace.TallWorkspaceSwitchRatio)
            {
                // Each test uses the shown workspace's own ratio. A tall workspace with a lower
                // ratio than its regular one therefore leaves a band of sizes where neither swap
                // happens.
                foreach (var workspace in m_TallInputWorkspaces)
                {
                    if (workspace == new_workspace)
                    {
                        // The "_Tall" suffix is stripped to find the regular workspace's type
                        // name, for example X_Tall back to X.
                        cur_workspace_name = ControlsHelper.RemoveStrFromEnd(workspace.GetType().Name, tall_postfix);
                        break;
                    }
                }
                if (string.IsNullOrEmpty(cur_workspace_name))
                    return;

                foreach (var m_workspace in m_InputWorkspaces)
                {
                    if (m_workspace.GetType().Name == cur_workspace_name)
                    {
                        InputsContainer.Content = m_workspace;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Switches the two output monitors between stacked and side-by-side. The row span of
        /// Output_A serves as the current layout: more than 1 means side by side, and 1 means
        /// stacked.
        /// </summary>
        private void OnOutputMointorsSizeChanged(object sender, EventArgs e)
        {
            Grid output_monitor = sender as Grid;
            if (output_monitor is null)
            {
                return;
            }

            double height = output_monitor.ActualHeight;
            double width = output_monitor.ActualWidth;
            // height / 2 / width is the ratio each monitor would get if stacked. At 800 by 700 it
            // is 350 / 800 = 0.4375, which is at least RatioSwitch, so the monitors stack. At 800
            // by 500 it is 0.3125, so they go side by side.
            double RatioSwitch = 0.375;

            // up down
            if (Grid.GetRowSpan(Output_A) > 1 && height / 2 / width >= RatioSwitch)
            {
                // Stacked layout: both monitors span both columns, Output_A in row 0 and Output_B
                // in row 1.
                Grid.SetColumn(Output_A, 0);
                Grid.SetColumn(Output_B, 0);
                Grid.SetRow(Output_A, 0);    // I was doing:  output_a_container.SetValue(Grid.RowProperty, 1);, but this will cause problem for those controls that are $ative ElementNames 
                Grid.SetRow(Output_B, 1);
                Grid.SetColumnSpan(Output_A, 2);
                Grid.SetColumnSpan(Output_B, 2);
                Grid.SetRowSpan(Output_A, 1);
                Grid.SetRowSpan(Output_B, 1);
            }
            else if (Grid.GetRowSpan(Output_A) == 1 && height / 2 / width < RatioSwitch)   //left right
            {
                // Side-by-side layout: Output_A in column 0 and Output_B in column 1, each
                // spanning both rows. The row span of 2 is what the next call tests to detect this
                // layout.
                Grid.SetColumn(Output_A, 0);
                Grid.SetColumn(Output_B, 1);
                Grid.SetRow(Output_A, 0);
                Grid.SetRow(Output_B, 0);
                Grid.SetColumnSpan(Output_A, 1);
                Grid.SetColumnSpan(Output_B, 1);
                Grid.SetRowSpan(Output_A, 2);
                Grid.SetRowSpan(Output_B, 2);
            }
        }

        #endregion Methods
    }
}
