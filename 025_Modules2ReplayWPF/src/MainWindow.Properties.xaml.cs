/*
 * Exposes the main window's bindable state and reacts to changes in the tag and publishing
 * collections. Setters skip equal values and raise PropertyChanged by name. Most feature flags are
 * read from the configuration store each time they are read. Tag tabs are mirrored into one
 * DataTable and one array of column widths per tab, keyed by the tab's index in the model's
 * TagsCollection; OnTagsCollectionChanged and OnTagsChanged keep those dictionaries in step. When
 * a publishing queue item is added or removed, clip titles are updated to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.ComponentModel;
using System.Xml.Linq;
using System.Data;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Windows.Shell;
using System.Collections.Specialized;
using System.Reflection.PortableExecutable;

using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;


using SW = System.Windows;
using Window = System.Windows.Window;
using Shortcuts = Components.UI.Shortcuts.Shortcuts;
using TextBox = System.Windows.Controls.TextBox;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using WpfKeyboard = System.Windows.Input.Keyboard;

using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.Macros;
using Components.UI.Controls;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Components.UI.FileBrowsers;
using Components.UI.Styles;
using Components.UI.DDR;
using Components.UI.Services;
using Components.UI.Publishing;
using Components.UI.Ext;

using FrameWork.Data;
using FrameWork.Display;

using FrameWork.Versions;


using Modules2.Replay.WPF.Utilities;
using Modules2.Replay.WPF.UndoRedo;

using Framework.Publishing;
using Framework.Publishing.Descriptors;
using Components.UI.Config.Config2;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : 
        Window, INotifyPropertyChanged, 
        Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd, 
        IMacroVarsDatalink, IDisposable
    {
        /// <summary>
        /// Raised through NotifyPropertyChanged with the property name as a plain string, so
        /// renaming a property means changing that string too or bindings stop updating.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        public string ProductName
        {
            get
            {
                return m_ProductName;
            }
            // An equal value returns early, so bindings only get PropertyChanged on a real change;
            // the other notifying setters below follow the same pattern.
            set
            {
                if (m_ProductName == value)
                {
                    return;
                }
                m_ProductName = value;
                NotifyPropertyChanged("ProductName");
            }
        }
        public Show theShow
        {
            get
            {
                return m_the_show;
            }
        }
        public MainModel theModel
        {
            get
            {
                return m_main_model;
            }
        }
        public MainController theController
        {
            get
            {
                return m_controller_main;
            }
        }
        /// <summary>
        /// Not cached: the mixer is fetched from the main controller on every read, so it reflects
        /// whatever the controller holds at that moment.
        /// </summary>
        public AudioMixer theMixer
        {
            get
            {
                return m_controller_main.GetAudioMixer();
            }
        }
        /// <summary>
        /// Requires m_no_inputs to be exactly 6; a count such as 7 makes both this and
        /// HasEightInputs false.
        /// </summary>
        public bool HasSixInputs
        {
            get
            {
                return m_no_inputs == 6;
            }
        }
        public bool HasEightInputs
        {
            get
            {
                return m_no_inputs == 8;
            }
        }
        /// <summary>
        /// Re-read from configuration on every access. string.Compare is case-sensitive, so only
        /// the exact text "true" enables it; "True" or a missing setting gives false. The flags
        /// below that compare against "true" behave the same way.
        /// </summary>
        public bool Version_LTCoverDS
        {
            get
            {
                return ((string.Compare(
                    FrameWork.Versions.CLR.Access.Setting("/timecode_sources/use_direct_sound"), "true") == 0));
            }
        }
        /// <summary>
        /// Unlike most flags here, this one is on by default: an empty or missing setting gives
        /// true, and only the exact text "false" turns it off.
        /// </summary>
        public bool Feature_HasAuxOut
        {
            get
            {
                string val = FrameWork.Versions.CLR.Access.Setting("/features3P/has_aux_output");
                if (string.IsNullOrEmpty(val))
                {
                    return true;
                }
                return (string.Compare(val, "false") != 0);
            }
        }
        /// <summary>
        /// Opt-out like Feature_HasAuxOut: empty means true, and only an exact "false" disables it.
        /// IsTabsFollowOutputChecked depends on it.
        /// </summary>
        public bool Feature_TabsFollowOutput
        {
            get
            {
                string val = FrameWork.Versions.CLR.Access.Setting("/features3P/tabs_follow_output");
                if (string.IsNullOrEmpty(val))
                {
                    return true;
                }
                return (string.Compare(val, "false") != 0);
            }
        }
        public bool SubtractTwelveHoursFromTimecode
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/subtract_twelve_hours_from_timecode"), "true") == 0);
            }
        }
        public bool Support_PLTransition
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/support_playlist_transition"), "true") == 0);
            }
        }
        /// <summary>
        /// A fixed value, not read from configuration.
        /// </summary>
        public bool SupportShareSocialMedia
        {
            get
            {
                return true;
            }
        }
        public bool EnablePanAndScan
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_pan_and_scan"), "true") == 0);
            }
        }
        public bool Feature_Has2ndVGAOut
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/support_additional_vga_out"), "true") == 0);
            }
        }
        public bool HasHdmiOnly
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/hardware/hdmi_only"), "true") == 0);
            }
        }
        public bool UsingMatroxSDICard
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/using_matrox_sdi_card"), "true") == 0);
            }
        }
        public bool UsingEmbeddedTimecode
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/using_embedded_timecode"), "true") == 0);
            }
        }
        public bool SupportReverseKey
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_reverse_keying"), "true") == 0);
            }
        }
        public bool EnableCameraColumnVisibility
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/enable_camera_column_visibility"), "true") == 0);
            }
        }
        public bool HaveAudioMixerRouting
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/audiomixer_routing"), "true") == 0);
            }
        }
        public bool HaveAudioMixerOutputRouting
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/audiomixer_output_routing"), "true") == 0);
            }
        }
        public bool HaveSupplementalOutputs
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/supplemental_outputs"), "true") == 0);
            }
        }
        public bool HaveHeadphoneOutputSelection
        {
            get
            {
                return (string.Compare(FrameWork.Versions.CLR.Access.Setting("/features/headphone_output_selection"), "true") == 0);
            }
        }
        /// <summary>
        /// The routing tab is shown if either output routing or headphone selection is enabled. For
        /// example, routing off with headphone selection on shows the tab, named by RoutingTabName.
        /// </summary>
        public bool RoutingTabVisible
        {
            get
            {
                return (HaveAudioMixerOutputRouting || HaveHeadphoneOutputSelection);
            }
        }
        /// <summary>
        /// Output routing takes precedence for the title; the Headphone resource is used only when
        /// output routing is off.
        /// </summary>
        public string RoutingTabName
        {
            get
            {
                return HaveAudioMixerOutputRouting ?
                LocalizedString.GetStringResource("AudioRouting") : LocalizedString.GetStringResource("Headphone");
            }
        }
        /// <summary>
        /// A constant false, independent of configuration.
        /// </summary>
        public bool EnableSharedPlaylist
        {
            get
            {
                return false;
            }
        }
        public int NumberofCaseDisplays
        {
            get
            {
                //Read in the num case displays setting
                string num_seet_setting =
                    FrameWork.Versions.CLR.Access.Setting("/output_panel/connections/num_case_displays");

                // An empty or missing setting yields 0. Any other text goes through int.Parse, so
                // it must be a valid integer.
                if (!string.IsNullOrEmpty(num_seet_setting))
                {
                    return int.Parse(num_seet_setting);
                }
                return 0;
            }
        }
        /// <summary>
        /// When there is no model yet, or the feature is disabled, this reads as true and writes
        /// are ignored, so the checkbox cannot turn following off in that state.
        /// </summary>
        public bool IsTabsFollowOutputChecked
        {
            get
            {
                if (m_main_model == null || !Feature_TabsFollowOutput)
                {
                    return true;
                }
                return m_main_model.TabsFollowOutput;
            }
            set
            {
                if (m_main_model == null || !Feature_TabsFollowOutput)
                {
                    return;
                }
                m_main_model.TabsFollowOutput = value;
            }
        }
        public string SessionTag
        {
            get
            {
                return m_SessionTag;
            }
            set
            {
                if (m_SessionTag == value)
                {
                    return;
                }
                m_SessionTag = value;
                NotifyPropertyChanged("SessionTag");
            }
        }
        public string SessionName
        {
            get
            {
                return m_SessionName;
            }
            set
            {
                if (m_SessionName == value)
                {
                    return;
                }
                m_SessionName = value;
                NotifyPropertyChanged("SessionName");
            }
        }
        public bool IsFiltering
        {
            get { return m_IsFiltering; }
            set
            {
                if (m_IsFiltering == value)
                {
                    return;
                }
                m_IsFiltering = value;
                NotifyPropertyChanged("IsFiltering");
                // Turning filtering off also clears FilterText. That setter sets IsFiltering back
                // to false, which returns early because the value is unchanged, so the two setters
                // do not loop.
                if (!m_IsFiltering)
                {
                    FilterText = string.Empty;
                }
            }
        }
        public string FilterText
        {
            get { return m_FilterText; }
            set
            {
                if (m_FilterText == value)
                {
                    return;
                }
                m_FilterText = value;
                // The lowercased text and its word list are cached here so matching does not redo
                // them per item. For example, "Goal Replay" is stored lowercased and split by
                // GetSearchWords, and IsFiltering becomes true; setting "" makes IsFiltering
                // false.
                m_FilterTextLower = m_FilterText.ToLowerInvariant();
                m_FilterTextWords = GetSearchWords(m_FilterTextLower);
                NotifyPropertyChanged("FilterText");
                IsFiltering = !(string.IsNullOrEmpty(m_FilterText));
            }
        }
        public ObservableCollection<bool> IsSearchTabChecked
        {
            get { return m_IsSearchTabChecked; }
        }

        public int LastActiveClipsTab
        {
            get { return m_LastActiveClipsTab; }
        }
        /// <summary>
        /// Gives every cell in a resized tag row the row's new height. This keeps the TagData
        /// heights in step with a row the user has resized.
        /// </summary>
        private void RowSizeChangedEventHandler(object senderArg, SizeChangedEventArgs eventArg)
        {
            DataGridRow row = senderArg as DataGridRow;

            // A previous height of 0 marks the first layout pass, and width-only changes leave
            // HeightChanged false; both are ignored so only real height resizes are applied.
            if (TagsDataGrid == null ||
                row == null || eventArg.PreviousSize.Height == 0 || !eventArg.HeightChanged)
            {
                return; // early fail, we only do action on resizes
            }

            // when we resize a row MANUALLY we should change all heights on a row
            // maybe there's a better way to listen to row resizing event, but I don't see one at the moment

            DataRowView rowView = row.DataContext as DataRowView;

            if (rowView == null)
            {
                return;
            }

            for (int index = 0; index < rowView.Row.ItemArray.Length; index++)
            {
                TagData data = rowView.Row.ItemArray[index] as TagData;
                if (data != null)
                {
                    // The padding is subtracted so the cell content fits inside the row: a row
                    // grown to 40 gives each TagData a height of 40 minus m_TagsCellPadding.
                    data.Height = eventArg.NewSize.Height - m_TagsCellPadding; // in case we need a margin for boarders, or something
                }
            }
        }
        /// <summary>
        /// Numbers each tag row in its header with its index, and attaches the resize handler. It
        /// does nothing unless EnableTagging2023 is on.
        /// </summary>
        private void DataGridLoadingRowEventHandler(object sender, DataGridRowEventArgs e)
        {
            //Set the row number for tags
            if (!EnableTagging2023)
            {
                return;
            }

            DataGridRow row = e.Row;
            row.Header = row.GetIndex();

            // Removing before adding keeps exactly one subscription when LoadingRow fires again
            // for a reused row container.
            row.SizeChanged -= RowSizeChangedEventHandler;
            row.SizeChanged += RowSizeChangedEventHandler;
        }
        public Tags CurrentTag
        {
            get
            {
                return m_current_tag;
            }
            // With the newer tagging enabled, switching tabs saves the outgoing tab's column
            // widths, binds the grid to the incoming tab's table, and restores that tab's saved
            // widths once layout has run. RefreshActiveTagsUI runs at the end, even when the value
            // is unchanged.
            set
            {
                if (m_current_tag != value)
                {
                    if (!EnableTagging2023)
                    {
                        m_current_tag = value;
                        NotifyPropertyChanged("CurrentTag");
                    }
                    else
                    {
                        // When the outgoing tag is null or not in the collection this is -1. No
                        // width entry exists for -1, so nothing is saved.
                        int currentTagIndex = m_main_model.TagsCollection.IndexOf(m_current_tag);

                        //Save current column width, to be retrieved once tab is selected again
                        if (TagsDataGridColumnWidthInfo.ContainsKey(currentTagIndex) &&
                            TagsDataGridColumnWidthInfo[currentTagIndex] != null)
                        {
                            // The saved array is updated in place, and only up to the shorter of
                            // Tags.NO_TAGS_COL and the array length.
                            var curr_col_width = TagsDataGridColumnWidthInfo[currentTagIndex];

                            for (int index = 0; index < Tags.NO_TAGS_COL && index < curr_col_width.Length; index++)
                            {
                                curr_col_width[index] = TagsDataGrid.Columns[index].Width;
                            }
                        }

                        m_current_tag = value;
                        NotifyPropertyChanged("CurrentTag");

                        // tags are always stored in collection (1 tags per outpur/tab)
                        int newTagIndex = m_main_model.TagsCollection.IndexOf(m_current_tag);

                        // update the tags view to active tags
                        // tags are always stored in collection (1 tags per outpur/tab)
                        if (TagsDataGrid != null && newTagIndex >= 0 && TagsDataTables.ContainsKey(newTagIndex))
                        {
                            // The grid binds to the table's DefaultView, so the tables kept in
                            // TagsDataTables are the data the grid edits.
                            TagsDataGrid.ItemsSource = TagsDataTables[newTagIndex].DefaultView;

                            // With no saved widths, or an empty width array, there is nothing to
                            // restore, so the UI is refreshed and the setter returns without
                            // hooking layout.
                            if (!TagsDataGridColumnWidthInfo.ContainsKey(newTagIndex))
                            {
                                RefreshActiveTagsUI();
                                return;
                            }

                            //Get saved column widths
                            var col_width = TagsDataGridColumnWidthInfo[newTagIndex];
                            if (col_width == null || col_width.Length == 0)
                            {
                                RefreshActiveTagsUI();
                                return;
                            }

                            // Widths are applied after the grid has laid out the new source, which
                            // is why this runs from LayoutUpdated and not right after ItemsSource
                            // is set.
                            void TagsDataGridLoadedSizeUpdate(object sender, EventArgs e)
                            {
                                //After tags have been redrawn, update column width to previous known state!
                                TagsDataGrid.LayoutUpdated -= TagsDataGridLoadedSizeUpdate;
                                // The handler unsubscribes itself first, so it runs once. The tag
                                // index is looked up again because the current tag may have
                                // changed again before layout happened.
                                int tagIndex = m_main_model.TagsCollection.IndexOf(m_current_tag);

                                if (tagIndex < 0 || !TagsDataGridColumnWidthInfo.ContainsKey(tagIndex))
                                {
                                    return;
                                }

                                for (int col_index = 0; 
                                     col_index < Tags.NO_TAGS_COL && 
                                     col_index < TagsDataGridColumnWidthInfo[tagIndex].Length && 
                                     col_index < TagsDataGrid.Columns.Count; col_index++)
                                {
                                    TagsDataGrid.Columns[col_index].Width =
                                        TagsDataGridColumnWidthInfo[tagIndex][col_index];
                                }

                                // only the first cell of the tags opened should be selected
                                if (IsEditingTags && TagsDataGrid.Columns.Count > 0)
                                {
                                    // When editing, this selects only the first cell of the newly
                                    // shown tab, using the first item and first column.
                                    TagsDataGrid.SelectedCells.Add(new DataGridCellInfo(TagsDataGrid.Items[0], TagsDataGrid.Columns[0]));
                                }
                            }

                            TagsDataGrid.LayoutUpdated += TagsDataGridLoadedSizeUpdate;
                        }
                    }
                }
                // Also reached when the value is unchanged or tagging is the older kind, so the
                // tags UI is refreshed on every assignment.
                RefreshActiveTagsUI();
            }
        }
        public bool AutoAdvanceTags
        {
            get
            {
                return m_AutoAdvanceTags;
            }
            set
            {
                if (m_AutoAdvanceTags == value)
                {
                    return;
                }
                m_AutoAdvanceTags = value;
                // The new state is pushed to the shortcut system under "auto-advance-tagging"
                // before notifying bindings, so shortcut state and UI agree.
                Shortcuts.GetShortcuts().SetState("auto-advance-tagging", m_AutoAdvanceTags);

                NotifyPropertyChanged("AutoAdvanceTags");
            }
        }
        public bool IsEditingTags
        {
            get
            {
                return m_IsEditingTags;
            }
            set
            {
                if (m_IsEditingTags == value)
                {
                    return;
                }
                m_IsEditingTags = value;
                // The editing state is mirrored into the shortcut system under "edit_tags", like
                // AutoAdvanceTags.
                Shortcuts.GetShortcuts().SetState("edit_tags", m_IsEditingTags);

                NotifyPropertyChanged("IsEditingTags");
            }
        }
        public int TagsRowsSelectedForDeletion
        {
            get
            {
                return m_TagsRowsSelectedForDeletion;
            }
            set
            {
                if (m_TagsRowsSelectedForDeletion == value)
                {
                    return;
                }

                m_TagsRowsSelectedForDeletion = value;
                NotifyPropertyChanged("TagsRowsSelectedForDeletion");
            }
        }

        /// <summary>
        /// The number of digits a tag can be up to.
        /// </summary>
        public int NumDigitsToActivateTag
        {
            get
            {
                // Reads CurrentTag directly, so a current tag must be set. More than ten tags
                // needs two typed digits, otherwise one.
                if (CurrentTag.HasMoreThan10Tags)
                {
                    return 2;
                }

                return 1;
            }
        }
        public ObservableCollection<int> RecordedInputs
        {
            get
            {
                return m_recorded_inputs;
            }
        }
        public int NumRecordedInputs
        {
            get
            {
                return m_recorded_inputs_count;
            }
        }
        /// <summary>
        /// A constant of 4, not read from configuration.
        /// </summary>
        public int MaxPagesPerBank
        {
            get
            {
                return 4;
            }
        }
        public Popup InputConfigPopup
        {
            get
            {
                return m_InputConfigPopup;
            }
        }
        public InputConfigViewModel InputConfigViewModel
        {
            get { return m_InputConfigViewModel; }
        }
        public Popup NetInputConfigPopup
        {
            get
            {
                return m_NetInputConfigPopup;
            }
        }
        public ObservableCollection<PreviewWindowModel> InputPreviewModels
        {
            get
            {
                return m_InputPreviewModels;
            }
        }
        public ObservableCollection<bool> CamVisibility
        {
            get { return m_CamVisibility; }
        }
        public List<ToggleButton> CameraAngleToggleButtons
        {
            get { return m_camera_angle_toggle_buttons; }
        }
        public AudioMixerVolumeController[] OutputVolumeControllers
        {
            get
            {
                return m_controller_main.OutputVolumeControllers;
            }
        }
        public List<Onyx_TransitionPreset> PresetList
        {
            get
            {
                return m_PresetList;
            }
        }
        public int TagsSelectedIndex
        {
            get; set;
        }
        public PlaylistModel CurrentPlaylistModel
        {
            get
            {
                return m_main_model.Output(m_main_model.ActiveOutput).Playlist;
            }
            // Reads and writes the playlist of whichever output is active at the time of the call;
            // the equality check skips a redundant assignment.
            set
            {
                if (m_main_model.Output(m_main_model.ActiveOutput).Playlist == value)
                {
                    return;
                }  // shortest of circuits...
                m_main_model.Output(m_main_model.ActiveOutput).Playlist = value;
            }
        }
        public ObservableCollectionEx<string> UniversalTextEntries { get { return m_UniversalTextEntries; } }

        public bool IsDualModeOn
        {
            get { return m_IsDualModeOn; }
            set
            {
                if (m_IsDualModeOn == value)
                {
                    return;
                }
                m_IsDualModeOn = value;
                NotifyPropertyChanged("IsDualModeOn");
            }
        }

        public bool IsTagsExpanded
        {
            get
            {
                return m_IsTagsExpanded;
            }
            set
            {
                if (value == m_IsTagsExpanded)
                {
                    return;
                }

                m_IsTagsExpanded = value;
                NotifyPropertyChanged("IsTagsExpanded");
            }
        }
        public UndoRedoModelBase UndoRedo
        {
            get
            {
                return m_UndoRedo;
            }
        }
        public List<ClipSelectionInfo> SelectionInfoList
        {
            get
            {
                return _selectionInfoList;
            }
            // This setter and MachineUrl's do not raise PropertyChanged, so bound views are not
            // told when they change.
            set
            {
                if (_selectionInfoList == value)
                {
                    return;
                }
                _selectionInfoList = value;
            }
        }
        public DisplayHelper DisplayHelper
        {
            get { return m_DisplayHelper; }
        }
        public string MachineUrl
        {
            get
            {
                return m_MachineUrl;
            }
            set
            {
                if (m_MachineUrl == value)
                {
                    return;
                }
                m_MachineUrl = value;
            }
        }
        public Popup PublishPopup
        {
            get
            {
                return Publish_Popup;
            }
        }
        public double HeadPhoneVolume
        {
            // A change is notified, then sent to the macro system only when SetState for
            // "headphone_gain" returns true. The external output levels are re-applied on every
            // actual change.
            set
            {
                if (_HeadPhoneVolume == value)
                {
                    return;
                }
                _HeadPhoneVolume = value;
                NotifyPropertyChanged("HeadPhoneVolume");
                if (Shortcuts.GetShortcuts().SetState("headphone_gain", _HeadPhoneVolume))
                {
                    Shortcuts.GetShortcuts().SendShortcutToMacro("headphone_gain", _HeadPhoneVolume);
                }
                // set the ext out audio levels
                SetExtOutAudioLevels();
            }
            get { return _HeadPhoneVolume; }
        }
        public ProductionClockModel ProductionClockModel
        {
            get
            {
                return m_ProductionClockModel;
            }
            set
            {
                if (m_ProductionClockModel == value)
                {
                    return;
                }
                m_ProductionClockModel = value;
                NotifyPropertyChanged("ProductionClockModel");
            }
        }
        /// <summary>
        /// Keeps TagsDataTables and TagsDataGridColumnWidthInfo keyed in step with positions in the
        /// tags collection. Only Add, Replace and Remove are handled.
        /// </summary>
        private void OnTagsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<Tags> tagsCollection = sender as ObservableCollection<Tags>;
            if (tagsCollection == null)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // A new tab gets the change handler and a freshly built table at the same index,
                // and the tab count binding is refreshed.
                tagsCollection[e.NewStartingIndex].TagsCollectionUpdated += OnTagsChanged;
                EditTagsDataTables(e.NewStartingIndex, null, tagsCollection[e.NewStartingIndex]);
                NotifyPropertyChanged("TagsTabItemsCount");
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // EditTagsDataTables then rebuilds the replaced tab's table and resets its widths
                // to equal star sizes.
                if (TagsDataGridColumnWidthInfo.ContainsKey(e.NewStartingIndex))
                {
                    TagsDataGridColumnWidthInfo[e.NewStartingIndex] = new DataGridLength[Tags.NO_TAGS_COL];
                }
                EditTagsDataTables(e.NewStartingIndex, null, tagsCollection[e.NewStartingIndex]);
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // The removed index's entries are dropped before later entries are moved down to
                // keep keys matching collection positions.
                TagsDataTables.Remove(e.OldStartingIndex);
                TagsDataGridColumnWidthInfo.Remove(e.OldStartingIndex);

                // shift the following tables down by one
                int offset = 1;
                // The shift runs until the first missing key. For example, removing index 1 from
                // tables at 0 to 3 copies 2 into 1 and 3 into 2.
                for (; TagsDataTables.ContainsKey(e.OldStartingIndex + offset); offset++)
                {
                    TagsDataTables[e.OldStartingIndex + offset - 1] = TagsDataTables[e.OldStartingIndex + offset];
                }

                offset = 1;
                for (; TagsDataGridColumnWidthInfo.ContainsKey(e.OldStartingIndex + offset); offset++)
                {
                    TagsDataGridColumnWidthInfo[e.OldStartingIndex + offset - 1] = TagsDataGridColumnWidthInfo[e.OldStartingIndex + offset];
                }

                NotifyPropertyChanged("TagsTabItemsCount");
            }
        }
        /// <summary>
        /// Brings a tab's DataTable row count in line with its Tags after their contents change.
        /// Existing cells are not rewritten; only rows are trimmed or appended.
        /// </summary>
        public void OnTagsChanged(object sender, EventArgs e)
        {
            Tags changedTags = sender as Tags;
            if (changedTags == null)
            {
                return;
            }

            int tagIndex = m_main_model.TagsCollection.IndexOf(changedTags);
            if (tagIndex < 0 || !TagsDataTables.ContainsKey(tagIndex))
            {
                return;
            }

            DataTable table = TagsDataTables[tagIndex];
            // Integer division drops a partial row: a table of 8 rows for tags needing 6 full rows
            // gives rowDelta 2, and a negative value means rows must be added.
            int rowDelta = table.Rows.Count - changedTags.Count / Tags.NO_TAGS_COL;

            // Trimming always removes from the end and never goes below Tags.NO_TAGS_ROW rows, so
            // the minimum row count stays even when fewer tags exist.
            if (rowDelta > 0)
            {
                if (changedTags == m_current_tag)
                {
                    // When the grid is not created yet, rows are trimmed on the table alone and
                    // the grid-based path below is skipped.
                    if (TagsDataGrid == null)
                    {
                        // With no grid to keep in sync, the table is trimmed directly.
                        for (int index = 0; index < rowDelta && table.Rows.Count > Tags.NO_TAGS_ROW; index++)
                        {
                            table.Rows.RemoveAt(table.Rows.Count - 1);
                        }
                        return;
                    }

                    // keep the column widths while the rows are removed
                    if (TagsDataGridColumnWidthInfo.ContainsKey(tagIndex))
                    {
                        // The live column widths are captured first because rebinding the grid
                        // regenerates its columns and would lose them.
                        DataGridLength[] saved_widths = TagsDataGridColumnWidthInfo[tagIndex];
                        if (saved_widths != null)
                        {
                            for (int col_index = 0; col_index < Tags.NO_TAGS_COL && col_index < saved_widths.Length; col_index++)
                            {
                                saved_widths[col_index] = TagsDataGrid.Columns[col_index].Width;
                            }
                        }
                    }

                    // The grid is pointed at a copy while rows are removed, so it is not bound to
                    // the table being trimmed, then it is rebound to the trimmed table.
                    DataTable tableCopy = table.Copy();
                    TagsDataGrid.ItemsSource = tableCopy.DefaultView;

                    for (int index = 0; index < rowDelta && table.Rows.Count > Tags.NO_TAGS_ROW; index++)
                    {
                        table.Rows.RemoveAt(table.Rows.Count - 1);
                    }

                    TagsDataGrid.ItemsSource = table.DefaultView;

                    if (TagsDataGridColumnWidthInfo.ContainsKey(tagIndex))
                    {
                        DataGridLength[] restored_widths = TagsDataGridColumnWidthInfo[tagIndex];
                        if (restored_widths != null)
                        {
                            for (int col_index = 0; col_index < Tags.NO_TAGS_COL && col_index < restored_widths.Length; col_index++)
                            {
                                TagsDataGrid.Columns[col_index].Width = restored_widths[col_index];
                            }
                        }
                    }
                }
                else
                {
                    for (int index = 0; index < rowDelta && table.Rows.Count > Tags.NO_TAGS_ROW; index++)
                    {
                        table.Rows.RemoveAt(table.Rows.Count - 1);
                    }
                }
            }
            else if (rowDelta < 0)
            {
                // Each pass appends one row. Its cells come from tags starting at the current row
                // count times Tags.NO_TAGS_COL; the count rises after every Add, so the next row
                // reads the next block. For example, with 2 rows and rowDelta -2, the new rows
                // read blocks 2 and 3.
                for (int index = rowDelta; index < 0; index++)
                {
                    DataRow row = table.NewRow();

                    for (int colIndex = 0; colIndex < Tags.NO_TAGS_COL; colIndex++)
                    {
                        // Indexes past the end of the tags leave the cell empty, which covers a
                        // final partial row.
                        int realIndex = table.Rows.Count * Tags.NO_TAGS_COL + colIndex;
                        if (realIndex >= 0 && realIndex < changedTags.Count)
                        {
                            TagItem tag = changedTags[realIndex];
                            row[colIndex.ToString()] = new TagData(tag);
                        }
                    }

                    table.Rows.Add(row);
                }
            }
        }
        /// <summary>
        /// Updates clip titles when a publishing queue item is added or removed. Only the first
        /// changed item is looked at, and every clips model is scanned.
        /// </summary>
        private void OnPublishingQueueCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<QueueItem> queue = sender as ObservableCollection<QueueItem>;
            if (queue == null)
            {
                return;
            }

            foreach (ClipsModel clipsModel in m_main_model.Clips)
            {
                if (clipsModel == null)
                {
                    continue;
                }

                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    // The queue passed in already lacks the removed item, so the checks below see
                    // only the entries still queued.
                    QueueItem removedItem = e.OldItems[0] as QueueItem;
                    if (removedItem != null)
                    {
                        Components.UI.Config.ExtensionHandler.GetExtensionHandler();

                        foreach (Clip clip in clipsModel)
                        {
                            bool titlesChanged = false;

                            // Non-native clips match on file path, ignoring case. Native clips
                            // match when a title's text appears inside the removed item's
                            // OriginalTitle.
                            if (!clip.IsNative)
                            {
                                if (string.Equals(clip.FilePath, removedItem.MediaInfo.SourceLocation, StringComparison.OrdinalIgnoreCase))
                                {
                                    // A completed item blanks every title but keeps its keys.
                                    // Iterating a ToDictionary copy lets the titles be changed
                                    // inside the loop without breaking enumeration.
                                    if (removedItem.IsComplete)
                                    {
                                        foreach (KeyValuePair<int, string> title in clip.Titles.ToDictionary(entry => entry.Key, entry => entry.Value))
                                        {
                                            clip.Titles[title.Key] = "";
                                        }
                                    }
                                    else
                                    {
                                        // still queued under another entry, leave the titles alone
                                        foreach (QueueItem queuedItem in queue)
                                        {
                                            // This return leaves the whole handler, not just this
                                            // clip, so the remaining clips and models are not
                                            // processed once another queued entry with the same
                                            // path is found. Here paths are compared
                                            // case-sensitively.
                                            if (string.Equals(queuedItem.MediaInfo.SourceLocation, removedItem.MediaInfo.SourceLocation))
                                            {
                                                return;
                                            }
                                        }
                                        // No other queue entry shares the path, so the unfinished
                                        // item's titles are removed entirely and not just blanked.
                                        clip.Titles.Clear();
                                    }
                                    titlesChanged = true;
                                }
                            }
                            else
                            {
                                foreach (KeyValuePair<int, string> title in clip.Titles.ToDictionary(entry => entry.Key, entry => entry.Value))
                                {
                                    // Empty titles never match. A matching title is blanked if the
                                    // item completed; otherwise it is deleted, unless another
                                    // queued item has the same OriginalTitle, which returns from
                                    // the handler.
                                    if (!string.IsNullOrEmpty(title.Value) && removedItem.OriginalTitle.Contains(title.Value))
                                    {
                                        if (removedItem.IsComplete)
                                        {
                                            clip.Titles[title.Key] = "";
                                        }
                                        else
                                        {
                                            foreach (QueueItem queuedItem in queue)
                                            {
                                                if (queuedItem.OriginalTitle == removedItem.OriginalTitle)
                                                {
                                                    return;
                                                }
                                            }
                                            clip.Titles.Remove(title.Key);
                                        }
                                        titlesChanged = true;
                                    }
                                }
                            }

                            if (titlesChanged)
                            {
                                clip.TriggerTitlesUpdate();
                            }
                        }

                        // This runs once per clips model, but the Contains check means the path is
                        // removed from the export list only once.
                        if (removedItem.MediaInfo.IsClip && removedItem.MediaInfo.ClipAsStill &&
                            theController.GetCaptureStillController().StillsMarkedForExport.Contains(removedItem.MediaInfo.SourceLocation))
                        {
                            theController.GetCaptureStillController().StillsMarkedForExport.Remove(removedItem.MediaInfo.SourceLocation);
                        }
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    // An added item gives each matching non-native clip its file path as a title,
                    // so the clip shows it while queued.
                    QueueItem addedItem = e.NewItems[0] as QueueItem;
                    if (addedItem != null)
                    {
                        foreach (Clip clip in clipsModel)
                        {
                            if (!clip.IsNative && string.Equals(clip.FilePath, addedItem.MediaInfo.SourceLocation, StringComparison.OrdinalIgnoreCase))
                            {
                                // With fewer titles than camera columns, columns 0 to
                                // m_num_camera_columns minus 1 are all set. For example, 1 title
                                // and 3 columns gives keys 0, 1 and 2. Otherwise only the existing
                                // keys are overwritten.
                                if (clip.Titles.Count < m_num_camera_columns)
                                {
                                    for (int column = 0; column < m_num_camera_columns; column++)
                                    {
                                        clip.Titles[column] = clip.FilePath;
                                    }
                                }
                                else
                                {
                                    foreach (KeyValuePair<int, string> title in clip.Titles.ToDictionary(entry => entry.Key, entry => entry.Value))
                                    {
                                        clip.Titles[title.Key] = clip.FilePath;
                                    }
                                }
                                clip.TriggerTitlesUpdate();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The row count is Tags count divided by Tags.NO_TAGS_COL when tags are given, else the
        /// number of entries in data, else Tags.NO_TAGS_ROW. Each cell takes a data entry at its
        /// flat index first, then the tag at that index, then an empty TagItem carrying that index.
        /// </summary>
        void PopulateTags(System.Data.DataTable tableArg = null, Tags tags = null, Dictionary<int, TagData> data = null)
        {
            // if data != null, use that to populate the table only (used for undo/redo and updates from syncing)
            // if tags != null do the same thing, use that for the table
            // otherwise use empty tags & everything to populate the current table 
            //         (used on deletion of tag & reset of tag table, 
            //          & after user interaction for saving new tag information in the right place)

            int rows = tags != null ? tags.Count / Tags.NO_TAGS_COL : (data != null ? data.Count : Tags.NO_TAGS_ROW);

            DataTable currentTable = tableArg;

            if (currentTable == null)
            {
                // With no table given, the current tag's table is used; if the current tag is not
                // in the collection, nothing is changed.
                int index = m_main_model.TagsCollection.IndexOf(m_current_tag);
                if (index < 0 || TagsDataTables.Count <= index)
                {
                    return;
                }
                currentTable = TagsDataTables[index];
            }

            // All existing rows are removed first, so the table ends up holding only what is
            // filled here. The columns are kept.
            currentTable.Clear();

            for (int index = 0; index < rows; ++index)
            {
                DataRow row = currentTable.NewRow();

                for (int colIndex = 0; colIndex < Tags.NO_TAGS_COL; ++colIndex)
                {
                    int realIndex = index * Tags.NO_TAGS_COL + colIndex;

                    TagData tagData;
                    // The flat index is row times Tags.NO_TAGS_COL plus column, so with 4 columns
                    // the cell at row 2, column 1 is index 9.
                    if (data != null && data.TryGetValue(realIndex, out tagData))
                    {
                        row[colIndex.ToString()] = tagData;
                        continue;
                    }

                    TagItem tag = null;
                    if (tags != null && tags.Count > realIndex)
                    {
                        tag = tags[realIndex];
                    }
                    else
                    {
                        // An empty TagItem still gets its flat index, so blank cells keep their
                        // position.
                        tag = new TagItem("", realIndex);
                    }

                    row[colIndex.ToString()] = new TagData(tag);
                }

                currentTable.Rows.Add(row);
            }
        }
        // instantiate data table for the given tab
        public void EditTagsDataTables(int keyToEdit, Dictionary<int, TagData> data = null, Tags tags = null)
        {
            // Builds a new table with Tags.NO_TAGS_COL read-only columns named "0", "1" and so on.
            // It replaces any table and saved widths at that key, then fills the table through
            // PopulateTags.
            System.Data.DataTable table = new DataTable("ParentTable");

            {
                DataColumn dataColumnArg;
                for (int index = 0; index < Tags.NO_TAGS_COL; index++)
                {
                    dataColumnArg = new DataColumn();
                    dataColumnArg.DataType = System.Type.GetType("System.String");
                    dataColumnArg.ColumnName = index.ToString();
                    dataColumnArg.AutoIncrement = false;
                    dataColumnArg.ReadOnly = true;
                    dataColumnArg.Unique = false;
                    // The column type ends up as TagData, overriding the string type set above, so
                    // each cell holds a TagData object.
                    dataColumnArg.DataType = (new TagData()).GetType();
                    table.Columns.Add(dataColumnArg);
                }
            }

            // Assigning by key both creates a new tab's entry and replaces an existing one, which
            // is why Add and Replace can both call this.
            TagsDataTables[keyToEdit] = table;
            TagsDataGridColumnWidthInfo[keyToEdit] = new DataGridLength[Tags.NO_TAGS_COL];
            for (int index = 0; index < TagsDataGridColumnWidthInfo[keyToEdit].Length; ++index)
            {
                // Each column starts at one star, so all columns share the grid width equally
                // until the user resizes them.
                TagsDataGridColumnWidthInfo[keyToEdit][index] = new DataGridLength(1, DataGridLengthUnitType.Star);
            }

            // PopulateTags takes tags before data, the reverse of this method's own parameter
            // order.
            PopulateTags(table, tags, data);
        }
        /// <summary>
        /// Sets each of these shortcut states to its starting value (-1, -1.0 or 0) and sends it,
        /// so the receiving side starts from known values before any clip, camera or event is
        /// chosen.
        /// </summary>
        void PopulateDefaultShortcutStates()
        {
            // Populate the default shortcut states so they get
            // sent to Replay.
            Shortcuts.GetShortcuts().SetAndSendState("current_clip", -1);
            Shortcuts.GetShortcuts().SetAndSendState("current_camera", -1);
            Shortcuts.GetShortcuts().SetAndSendState("current_clip_in", -1.0);
            Shortcuts.GetShortcuts().SetAndSendState("current_clip_out", -1.0);
            Shortcuts.GetShortcuts().SetAndSendState("current_clip_angle", -1);
            Shortcuts.GetShortcuts().SetAndSendState("current_program", 0);
            Shortcuts.GetShortcuts().SetAndSendState("minutes_remaining", -1);
            Shortcuts.GetShortcuts().SetAndSendState("play-clip-with-id", -1);
            Shortcuts.GetShortcuts().SetAndSendState("new_event_id", -1);
            Shortcuts.GetShortcuts().SetAndSendState("new_event_in", -1.0);
            Shortcuts.GetShortcuts().SetAndSendState("new_event_out", -1.0);
            Shortcuts.GetShortcuts().SetAndSendState("record_chop_warning", 0);
        }
        public KeyValuePair<string, int>[] PhonesDestList
        {
            get
            {
                return phonesDestList;
            }
        }
        public int PhonesDestIdx
        {
            get
            {
                return _phonesDestIdx;
            }
            set
            {
                if (_phonesDestIdx == value)
                {
                    return;
                }
                _phonesDestIdx = value;
                NotifyPropertyChanged("PhonesDestIdx");
            }
        }

        /// <summary>
        /// Looks up the active output at call time, so the result changes when the active output
        /// changes.
        /// </summary>
        public ClipsModel GetCurrentClipsModel()
        {
            return m_main_model.Output(m_main_model.ActiveOutput).Clips;
        }
        /// <summary>
        /// Any display settings change re-runs the window's size adjustment.
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            AdjustDisplaySizes();
        }
    }
}
