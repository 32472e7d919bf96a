/*
 * Handles the main replay window's UI events. Video preview controls are bound to per-output and
 * per-key models as grid cells load them. Keys, clicks and slider moves on the clip and playlist
 * spreadsheets are routed to the item models and the shortcut system. A committed cell value is
 * copied to every other selected row. Grid cells raise Loaded again as they scroll back into view,
 * so the preview handlers use the control's Tag and existing models to bind each one only once.
 * After a push to program, the playlist grids of both outputs are rebound to their current models
 * and their selection records are exchanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Linq;

using Framework.UI.Localization;

using Framework.UI;
using Framework.UI.Admin;
using Framework.Versions;

using Components.UI;
using Components.UI.Shortcuts;
using Components.UI.Ext;
using Components.UI.DDR;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.FileBrowsers;
using Components.UI.Services;
using Components.UI.WindowedControls;
using Components.UI.Styles;
using Components.UI.Config;
using Components.UI.Publishing;
using Framework.Publishing;

using Modules2.ListMedia;

using Drawing = System.Drawing;
using Forms = System.Windows.Forms;




namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged, ControlsHelper.IHasSwitcherHwnd, IMacroVarsDatalink, IDisposable
    {
        #region UI_EVENTS

        /// <summary>
        /// Binds a DSK input preview to the preview model whose index is parsed from its Tag, then
        /// registers it with the preview handler and applies its preview and procamp settings. The
        /// mainPreview flag is passed straight to AddPreview. If the sender is not a
        /// DSKInputVideoPreview, the Tag is empty, or the control already has a Model, nothing is
        /// bound.
        /// </summary>
        public void DskInputPreviewLoaded(object sender, RoutedEventArgs e, bool mainPreview)
        {
            DSKInputVideoPreview videoPreview = sender as DSKInputVideoPreview;

            if (videoPreview == null)
                return;

            // This runs before the Tag and Model checks, so it is called on every Loaded event,
            // including repeats for controls that are already bound.
            LoadDSKsPreviewData();
            // items will get loaded multiple times thru this loaded handler because grid cells are instantiated as cell content is scrolled into view
            // Models will be null if not loaded, but up from 1st time so add guard against reloading thru here.
            string dskVideoPreviewModelKey = videoPreview.Tag as string;
            if (string.IsNullOrEmpty(dskVideoPreviewModelKey))
                return;

            // Convert.ToInt32 throws on a non-numeric Tag; a Tag of "2", for example, selects
            // m_DSKPreviewModels[2].
            int dskIndex = Convert.ToInt32(dskVideoPreviewModelKey);
            // A non-null Model means an earlier Loaded event already bound this control, and
            // returning here keeps it from being registered with the preview handler a second
            // time.
            if (null != videoPreview.Model)
                return;

            videoPreview.Model = m_DSKPreviewModels[dskIndex];
            // The Contains check keeps m_DSKPreviewWindows free of duplicate entries.
            if (!m_DSKPreviewWindows.Contains(videoPreview))
                m_DSKPreviewWindows.Add(videoPreview);

            // Registration comes before UpdateDSKPreviews and SetPreviewWindowProcamp, so the
            // control is already in the preview handler when its data and procamp are applied.
            m_PreviewHandler.AddPreview(videoPreview, mainPreview);
            UpdateDSKPreviews(dskIndex);
            SetPreviewWindowProcamp(videoPreview);
        }

        /// <summary>
        /// Binds an output preview to a PreviewWindowModel keyed by the control's Tag. The model is
        /// created and stored on the first load of that key, and looked up again on later loads.
        /// Unlike the DSK handler, there is no early return for an already-bound control, so every
        /// load reassigns the models and calls AddPreview again. New models are stored both by key
        /// in m_main_model.PreviewWindowModels and by output number in m_OutputPreviewModels.
        /// </summary>
        public void OutputPreviewLoaded(object sender, RoutedEventArgs e, bool mainPreview)
        {
            OutputVideoPreview videoPreview = sender as OutputVideoPreview;

            if (videoPreview == null)
                return; // data will load multiple times, for example whenever grid cells are instantiated as cell content is scrolled into view

            // Tag contains button name which forces 1 time instantiation
            // as well as access to the data models responsible for composition & playout for this view (window)
            string previewModelKey = videoPreview.Tag as string;
            if (string.IsNullOrEmpty(previewModelKey))
                return;

            // The output number is taken from the control itself rather than from the Tag, and it
            // indexes the Cereal lists, m_OutputPreviewModels and m_main_model.Output below.
            int outputNum = OutputIndexFromPreviewWindow(videoPreview);
            PreviewWindowModel previewWindowModel = null;
            //if it is an items source refresh the model might already exist.
            //if the model is not there for this button name create a new one.
            if (!m_main_model.PreviewWindowModels.ContainsKey(previewModelKey))
            {
                m_main_model.PreviewWindowModels[previewModelKey] = previewWindowModel = new PreviewWindowModel(previewModelKey);
                // Persisted per-output display settings are copied only when outputNum is within
                // Cereal.OutPreviewName; otherwise the new model keeps its own defaults. The other
                // Cereal lists are read at the same index.
                if (outputNum < Cereal.OutPreviewName.Count)
                {
                    // An empty stored name is replaced by the Tag key, so the key becomes the
                    // persisted name for that output.
                    if (string.IsNullOrEmpty(Cereal.OutPreviewName[outputNum]))
                        Cereal.OutPreviewName[outputNum] = previewModelKey;
                    previewWindowModel.Name = Cereal.OutPreviewName[outputNum];
                    // The threshold sits just below 16/9: a 16:9 ratio of about 1.7778 sets Is169,
                    // while 4:3 (about 1.3333) does not.
                    previewWindowModel.Is169 = SwitcherProperties.AspectRatioDouble > 1.7766666666666666;
                    previewWindowModel.Is43SafeAreaVisible = Cereal.OutPreview43SafeAreaVisible[outputNum];
                    previewWindowModel.IsCenterCrossVisible = Cereal.OutPreviewCenterCrossVisible[outputNum];
                    previewWindowModel.AreVuMetersVisible = Cereal.OutPreviewVuMetersVisible[outputNum];
                    previewWindowModel.IsTitleSafeAreaVisible = Cereal.OutPreviewTitleSafeVisible[outputNum];
                    previewWindowModel.IsCheckerBoardVisible = Cereal.OutPreviewCheckerBoardVisible[outputNum];
                }
                // m_OutputPreviewModels is written only when the model is first created; reloads
                // reuse the same model object through PreviewWindowModels.
                m_OutputPreviewModels[outputNum] = previewWindowModel;
            }
            else
                previewWindowModel = m_main_model.PreviewWindowModels[previewModelKey];

            // These assignments run on every load. Hud is read from Models.Output, so Output must
            // be set before it.
            videoPreview.OutputNumber = outputNum;
            videoPreview.Model = previewWindowModel; // display parameter model
            videoPreview.Models.Main = m_main_model; // for access to switcher product brand
            videoPreview.Models.Output = m_main_model.Output(outputNum); // given instantiated grid cell, set models per window (output number) for references to composition & playout data
            videoPreview.Models.Hud = videoPreview.Models.Output.HUD;
            // Called after all models are in place, so the case display view sees the current
            // Main, Output and Hud models.
            videoPreview.UpdateCaseDisplayView();
            m_PreviewHandler.AddPreview(videoPreview, mainPreview);

            SetPreviewWindowProcamp(videoPreview);
        }

        /// <summary>
        /// The XAML-wired overload treats every output preview as the main preview.
        /// </summary>
        private void OutputPreviewLoaded(object sender, RoutedEventArgs e)
        {
            OutputPreviewLoaded(sender, e, true);
        }

        /// <summary>
        /// A click on an output preview selects that output by triggering the "output" shortcut
        /// with the preview's output index.
        /// </summary>
        private void OnMainOutputPreviewClick(object sender, RoutedEventArgs e)
        {
            OutputVideoPreview videoPreview = sender as OutputVideoPreview;

            if (videoPreview == null)
                return;

            Shortcuts.GetShortcuts().TriggerShortcut("output", OutputIndexFromPreviewWindow(videoPreview));
        }

        /// <summary>
        /// A double click opens the preview's configuration popup at the mouse position.
        /// </summary>
        private void OnMainOutputPreviewDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OutputVideoPreview videoPreview = sender as OutputVideoPreview;

            if (videoPreview == null)
                return;

            videoPreview.OpenConfigurationPopup(true, videoPreview, PlacementMode.Mouse);
        }

        /// <summary>
        /// On each layout pass, checks the active output's current spreadsheet (clips or playlist).
        /// If it was empty on the previous pass and now has rows with nothing selected, the first
        /// row is selected. m_empty is refreshed after the check, so this fires only on an
        /// empty-to-filled change. For example, one pass sees 0 items and sets m_empty true; a
        /// later pass sees 3 items and no selection, selects row one and sets m_empty false. If the
        /// user later clears the selection while rows remain, the row is not reselected.
        /// </summary>
        private void MainWindow_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated can fire before the window has finished loading, when the per-output
            // grids may not be ready.
            if (false == IsLoaded)
                return;
            int outputIndex = m_main_model.ActiveOutput;
            // The clips grid forces selection at the first media column
            // (m_clip_column_offset_media), and the playlist grid at column 0. Other modes do
            // nothing here.
            if (OutputModel.Mode.eClips == GetCurrentOutputActiveMode())
            {
                DataGrid clipsInUse = m_clip_spreadsheets[outputIndex];
                if (m_clip_grid_selections[outputIndex].m_empty && clipsInUse.Items.Count > 0 &&
                    clipsInUse.SelectedCells.Count == 0 && clipsInUse.SelectedItems.Count == 0)
                    ForceSelectFirstRow(clipsInUse, m_clip_column_offset_media);

                m_clip_grid_selections[outputIndex].m_empty = (clipsInUse.Items.Count == 0);
            }
            else
            {
                OutputModel.Mode om = GetCurrentOutputActiveMode();
                if (om == OutputModel.Mode.ePlaylist)
                {
                    DataGrid playlistInUse = m_playlist_spreadsheets[outputIndex];
                    if (m_playlist_grid_selections[outputIndex].m_empty && playlistInUse.Items.Count > 0 &&
                    playlistInUse.SelectedCells.Count == 0 && playlistInUse.SelectedItems.Count == 0)
                        ForceSelectFirstRow(playlistInUse, 0);

                    m_playlist_grid_selections[outputIndex].m_empty = (playlistInUse.Items.Count == 0);
                }
            }
        }

        /// <summary>
        /// Alt+Up and Alt+Down move the selected clips one row up (-1) or down (+1) in the current
        /// clips model. While Alt is held, WPF reports Key.System and puts the real key in
        /// SystemKey. Marking the event handled keeps later handlers from also acting on the key.
        /// </summary>
        private void SS_Clips_KeyDown(object sender, KeyEventArgs e)
        {
            ReplayDataGrid currentGrid = sender as ReplayDataGrid;
            if (currentGrid == null)
                return;

            if (e.Key == Key.System && e.SystemKey == Key.Up)
            {
                MoveSelectedClips<ClipsModel, Clip>(currentGrid, GetCurrentClipsModel(), -1);
                e.Handled = true;
            }
            else if (e.Key == Key.System && e.SystemKey == Key.Down)
            {
                MoveSelectedClips<ClipsModel, Clip>(currentGrid, GetCurrentClipsModel(), 1);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The same Alt+Up and Alt+Down row move as the clips grid, applied to the current playlist
        /// model and its PlayListItem rows.
        /// </summary>
        private void SS_Playlist_KeyDown(object sender, KeyEventArgs e)
        {
            ReplayDataGrid currentGrid = sender as ReplayDataGrid;
            if (currentGrid == null)
                return;

            if (e.Key == Key.System && e.SystemKey == Key.Up)
            {
                MoveSelectedClips<PlaylistModel, PlayListItem>(currentGrid, GetCurrentPlaylistModel(), -1);
                e.Handled = true;
            }
            else if (e.Key == Key.System && e.SystemKey == Key.Down)
            {
                MoveSelectedClips<PlaylistModel, PlayListItem>(currentGrid, GetCurrentPlaylistModel(), 1);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles a committed time edit on a clip row: it signals paramName on the clip and, when
        /// propertyName is given, mirrors that property through SpoofDataGridItemShortcut with
        /// index -1. Returns early when the sender is not a FrameworkElement or has no Clip
        /// DataContext.
        /// </summary>
        private void OnTimeSetByUser_Clips(object sender, string paramName, string propertyName)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;
            Clip clip = element.DataContext as Clip;
            //if this event fires before the datacontext of the item is set return.
            if (clip == null)
                return;
            clip.SignalParamSetEvent(paramName);

            if (String.IsNullOrEmpty(propertyName))
                return;
            SpoofDataGridItemShortcut(clip, -1, propertyName, false);
        }

        /// <summary>
        /// The In, Out and Duration wrappers pair the parameter names "In", "Out" and "Duration"
        /// with the clip properties "InTC", "OutTC" and "Duration".
        /// </summary>
        private void OnTimeSetByUser_Clips_In(object sender, EventArgs e)
        {
            OnTimeSetByUser_Clips(sender, "In", "InTC");
        }

        private void OnTimeSetByUser_Clips_Out(object sender, EventArgs e)
        {
            OnTimeSetByUser_Clips(sender, "Out", "OutTC");
        }

        private void OnTimeSetByUser_Clips_Dur(object sender, EventArgs e)
        {
            OnTimeSetByUser_Clips(sender, "Duration", "Duration");
        }

        /// <summary>
        /// Signals a scrub on the clip while a time value is being dragged. A TimeCodeSlider sender
        /// passes only while IsDragging is true. Any other sender skips that check and goes
        /// straight to the DataContext lookup.
        /// </summary>
        private void OnTimeChangedByUser_Clips(object sender, string param_name)
        {
            TimeCodeSlider currentSlider = sender as TimeCodeSlider;
            if (currentSlider != null && currentSlider.IsDragging == false)
                return;

            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;
            Clip clip = element.DataContext as Clip;
            //if this event fires before the datacontext of the item is set return.
            if (clip == null)
                return;
            clip.SignalScrubEvent(param_name);
        }

        private void OnTimeChangedByUser_Clips_In(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnTimeChangedByUser_Clips(sender, "In");
        }

        private void OnTimeChangedByUser_Clips_Out(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnTimeChangedByUser_Clips(sender, "Out");
        }

        private void OnTimeChangedByUser_Clips_Dur(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnTimeChangedByUser_Clips(sender, "Duration");
        }

        /// <summary>
        /// Commits a playlist speed change. The sender may be a FrameworkElement whose DataContext
        /// is the item, or the PlayListItem itself. The edit-ending handler passes the editing
        /// element. It returns when neither form yields a PlayListItem.
        /// </summary>
        private void OnSpeedSetByUser_Playlist(object sender, EventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            PlayListItem playlistItem = null;
            if (element == null)
            {
                playlistItem = sender as PlayListItem;
            }
            if (playlistItem == null)
            {
                if (element == null)
                    return;
                playlistItem = element.DataContext as PlayListItem;
                if (playlistItem == null)
                    return;
            }
            // UpdateEndsAt(0) runs before the Speed signal and the mirror shortcut, so both follow
            // the model's update.
            GetCurrentPlaylistModel().UpdateEndsAt(0);
            playlistItem.SignalParamSetEvent("Speed");
            SpoofDataGridItemShortcut(playlistItem, -1, "Speed", false);
        }

        /// <summary>
        /// Commits a time edit on a playlist row: it calls UpdateEndsAt(0), signals paramName, then
        /// mirrors the enabled property followed by the value property, each only when its name is
        /// non-empty. A TransitionDuration edit on any transition other than "CUT" also makes that
        /// item's transition settings the defaults.
        /// </summary>
        private void OnTimeSetByUser_Playlist(object sender, string paramName, string valuePropertyName, string enabledPropertyName)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element == null)
                return;
            PlayListItem playlistItem = element.DataContext as PlayListItem;
            if (playlistItem == null)
                return;

            //////transition path caching is a hack but this was a high-priority customer request.
            if ("TransitionDuration" == paramName && playlistItem.TransitionName != "CUT")
            {
                // These PlayListItem fields are static, so the values are shared by every
                // PlayListItem rather than held per playlist. Excluding "CUT" keeps a cut from
                // becoming the default transition.
                m_controller_main.TheApp.Settings.DefaultLengthTransitions = playlistItem.TransitionDefaultLength;
                PlayListItem.ms_default_transition_path = playlistItem.TransitionEffectPath;
                PlayListItem.ms_default_EffectAudioFilePath = playlistItem.EffectAudioFilePath;
                PlayListItem.ms_transition_name = playlistItem.TransitionName;
                PlayListItem.ms_default_transition_multiplier = playlistItem.TransitionMultiplier;
            }
            GetCurrentPlaylistModel().UpdateEndsAt(0);
            playlistItem.SignalParamSetEvent(paramName);

            //these hooks are here to account for cell values that don't need to be synchronized between outputs.
            if (!String.IsNullOrEmpty(enabledPropertyName))
                SpoofDataGridItemShortcut(playlistItem, -1, enabledPropertyName, false);

            //these hooks are here to account for cell values that don't need to be synchronized between outputs.
            if (!String.IsNullOrEmpty(valuePropertyName))
                SpoofDataGridItemShortcut(playlistItem, -1, valuePropertyName, false);
        }

        /// <summary>
        /// Overloads for EventArgs and RoutedPropertyChangedEventArgs&lt;double&gt; let one logical
        /// handler be wired to both kinds of event. In and Duration pass no enabled property, so
        /// only the value property is mirrored.
        /// </summary>
        private void OnTimeSetByUser_Playlist_In(object sender, EventArgs e)
        {
            OnTimeSetByUser_Playlist(sender, "In", "InTimecode", String.Empty);
        }

        private void OnTimeSetByUser_Playlist_In(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnTimeSetByUser_Playlist(sender, "In", "InTimecode", String.Empty);
        }

        private void OnTimeSetByUser_Playlist_Dur(object sender, EventArgs e)
        {
            OnTimeSetByUser_Playlist(sender, "Duration", "Duration", String.Empty);
        }

        private void OnTimeSetByUser_Playlist_Dur(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnTimeSetByUser_Playlist(sender, "Duration", "Duration", String.Empty);
        }

        /// <summary>
        /// The transition duration wrapper also mirrors "UseTransition", so the enabled state
        /// travels with the duration.
        /// </summary>
        private void OnTimeSetByUser_Playlist_TransDur(object sender, EventArgs e)
        {
            OnTimeSetByUser_Playlist(sender, "TransitionDuration", "TransitionDuration", "UseTransition");
        }

        /// <summary>
        /// Commits an audio volume or enable change on a playlist row. When the sender is the
        /// AudioEnabled checkbox, the owning grid's edit-ended handler also runs with empty
        /// deltaText. That copies the enable flag and volume from the current cell's item to the
        /// other selected rows. Slider senders skip that propagation.
        /// </summary>
        private void OnAudioVolumeSetByUser_Playlist(object sender, EventArgs e)
        {
            OnVolumeSetByUser_Playlist(sender, e, "AudioVolume", "AudioVolume", "AudioEnabled");

            // end user is interacting with AudioEnabled checkbox.
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                ReplayDataGrid parent = UiUtils.GetVisualParent<ReplayDataGrid>(checkBox);
                if (null != parent)
                    OnPlaylistDataGridCellEditEnded(parent, string.Empty);
            }
        }

        /// <summary>
        /// Routes the slider's value-changed event into the EventArgs overload.
        /// </summary>
        private void OnAudioVolumeSetByUser_Playlist(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnAudioVolumeSetByUser_Playlist(sender, (EventArgs)e);
        }

        /// <summary>
        /// Same flow as the audio volume handler, but for transition audio. The signalled parameter
        /// "TransitionAudio" differs from the mirrored value property "TransitionAudioLevel".
        /// </summary>
        private void OnTransitionAudioLevelSetByUser_Playlist(object sender, EventArgs e)
        {
            OnVolumeSetByUser_Playlist(sender, e, "TransitionAudio", "TransitionAudioLevel", "TransitionAudioEnabled");

            // end user is interacting with TransitionAudioEnabled checkbox.
            CheckBox checkBox = sender as CheckBox;
            if (checkBox != null)
            {
                ReplayDataGrid parent = UiUtils.GetVisualParent<ReplayDataGrid>(checkBox);
                if (null != parent)
                    OnPlaylistDataGridCellEditEnded(parent, string.Empty);
            }
        }

        private void OnTransitionAudioLevelSetByUser_Playlist(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnTransitionAudioLevelSetByUser_Playlist(sender, (EventArgs)e);
        }

        /// <summary>
        /// Shared by both volume handlers. It resolves the PlayListItem the same way as the speed
        /// handler: either from the element's DataContext or from the sender itself. Unlike the
        /// speed and time setters it does not call UpdateEndsAt. The enabled property is mirrored
        /// before the value property.
        /// </summary>
        private void OnVolumeSetByUser_Playlist(object sender, EventArgs e, string paramName, string valuePropertyName, string enabledPropertyName)
        {
            FrameworkElement element = sender as FrameworkElement;
            PlayListItem playlistItem = null;
            if (element == null)
            {
                playlistItem = sender as PlayListItem;
            }
            if (playlistItem == null)
            {
                if (element == null)
                    return;
                playlistItem = element.DataContext as PlayListItem;
                if (playlistItem == null)
                    return;
            }
            playlistItem.SignalParamSetEvent(paramName);

            //these hooks are here to account for cell values that don't need to be synchronized between outputs.
            if (!String.IsNullOrEmpty(enabledPropertyName))
                SpoofDataGridItemShortcut(playlistItem, -1, enabledPropertyName, false);

            //these hooks are here to account for cell values that don't need to be synchronized between outputs.
            if (!String.IsNullOrEmpty(valuePropertyName))
                SpoofDataGridItemShortcut(playlistItem, -1, valuePropertyName, false);
        }

        private void OnMusicTrackChanging(object sender, EventArgs e)
        {
            // This flag stays set until OnMusicTrackChanged handles the change.
            CurrentPlaylistModel.IsMusicTrackChanging = true;
        }

        /// <summary>
        /// Clears the IsMusicTrackChanging flag set by OnMusicTrackChanging. The active player's
        /// project is refreshed only when the active output is in playlist mode. While
        /// m_IgnoreMusicTrackChanges is set the method returns first, so the flag stays set.
        /// </summary>
        private void OnMusicTrackChanged(object sender, EventArgs e)
        {
            if(m_IgnoreMusicTrackChanges)
                return;

            CurrentPlaylistModel.IsMusicTrackChanging = false;
            if (GetCurrentOutputActiveMode() != OutputModel.Mode.ePlaylist)
            {
                return;
            }
            m_controller_main.GetActivePlaya().RefreshProject();
        }

        /// <summary>
        /// Routes the selection-changed event of the music track selector into the EventArgs
        /// overload.
        /// </summary>
        private void OnMusicTrackChanged(object sender, SelectionChangedEventArgs e)
        {
            OnMusicTrackChanged(sender, (EventArgs)e);
        }

        /// <summary>
        /// Signals a scrub on a playlist item only while a TimeCodeSlider is being dragged. Unlike
        /// the clip version, a sender that is not a TimeCodeSlider is ignored.
        /// </summary>
        private void OnTimeChangedByUser_Playlist(object sender, string param_name)
        {
            TimeCodeSlider currentSlider = sender as TimeCodeSlider;
            if (currentSlider == null || currentSlider.IsDragging == false)
                return;

            PlayListItem playlistItem = ((FrameworkElement)sender).DataContext as PlayListItem;
            if (playlistItem == null)
                return;
            playlistItem.SignalScrubEvent(param_name);
        }

        private void OnTimeChangedByUser_Playlist_In(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnTimeChangedByUser_Playlist(sender, "In");
        }

        /// <summary>
        /// The Out wrapper takes plain EventArgs, so it can be wired to events other than a double
        /// value change.
        /// </summary>
        private void OnTimeChangedByUser_Playlist_Out(object sender, EventArgs e)
        {
            OnTimeChangedByUser_Playlist(sender, "Out");
        }

        private void OnTimeChangedByUser_Playlist_Dur(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnTimeChangedByUser_Playlist(sender, "Duration");
        }

        /// <summary>
        /// Runs after a clip spreadsheet edit. Column 0 without an audio change relocates the
        /// edited clip, and any multi-selection, into the clips model given by its ParentID. In
        /// search mode the change is only pushed to history. Otherwise the changed clip's audio,
        /// time or alias value is copied to every selected clip. The current cell's item is the
        /// source of the value.
        /// </summary>
        private void OnCliplistDataGridCellEditEnded(ReplayDataGrid dg, bool audioLevelChanged, bool isShiftPressed, string deltaText)
        {
            if (null == dg || false == dg.CurrentCell.IsValid)
                return;

            Clip changedClip = dg.CurrentCell.Item as Clip;
            int colEditIndex = dg.CurrentCell.Column.DisplayIndex;
            // Each entry from GetSelectedClips pairs a Clip with the Angles selected on its row;
            // the alias branch uses the Angles.
            var selectedClips = DataGridUtils.GetSelectedClips(dg, m_clip_column_offset_media);

            //update colname/id column - which ends up reverse-looking-up the history
            if (0 == colEditIndex && false == audioLevelChanged)
            {
                // Char.GetNumericValue returns the digit value of the first character of the first
                // text entry, or -1 for a non-digit. For example, '3' gives 3 and 'A' gives -1.
                int oldParentIndex = (int)(Char.GetNumericValue(UniversalTextEntries.First(), 0));
                // Exits only when the entry did not start with a digit (value -1) and the clip's
                // ParentID is not -1.
                if (oldParentIndex < 0 && changedClip.ParentID != oldParentIndex)
                    return;

                var currentClipsModel = GetCurrentClipsModel();
                // The destination clips model is indexed by the edited clip's ParentID as it
                // stands after the edit.
                var destinationClipsModel = m_main_model.Clips[changedClip.ParentID];

                #region SEARCH PUSH MEDIA HISTORY ! SEARCH PUSH MEDIA HISTORY ! SEARCH PUSH MEDIA HISTORY ! SEARCH PUSH MEDIA HISTORY !
                // if search tab was checked when the last rename happened it just adds the changedClip or changedClips to the history, not the clip pool
                if (IsSearchTabChecked[m_main_model.ActiveOutput])
                {
                    ////////////////////////////////////////////////////////////////////////////////////
                    /// insert changedclip into first position (no matter what)
                    if (0 == selectedClips.Count)
                    {
                        // This runs only when no clips are selected, so the filtered list is empty
                        // and changedClip ends up as the only cell selected.
                        var dragged = new List<Clip>(selectedClips.Where(item => item.Clip != changedClip).Select(item => item.Clip));
                        dragged.Insert(0, changedClip);
                        dg.SelectAndFocusCells(dragged, true, 0);
                    }

                    // add to history
                    OnSearchClipEventIDChanged(destinationClipsModel, changedClip, dg, colEditIndex);
                    // In search mode the edit goes only to history through
                    // OnSearchClipEventIDChanged, and the clip pools are left untouched.
                    return;
                }
                #endregion SEARCH PUSH MEDIA HISTORY ! SEARCH PUSH MEDIA HISTORY ! SEARCH PUSH MEDIA HISTORY ! SEARCH PUSH MEDIA HISTORY !

                //add new name to the clip pool & reallocate selection in case of multi-selection
                destinationClipsModel.Add(changedClip);
                // changedClip has already been added to the destination, so the other selected
                // clips are appended after it in selection order. Every selected clip, changedClip
                // included, is removed from the current model.
                foreach (var selectedClip in selectedClips)
                {
                    var clip = selectedClip.Clip;
                    currentClipsModel.Remove(clip); // peel cloned clip out of holder
                    if (clip != changedClip)
                        destinationClipsModel.Add(clip); // add others to the model
                }
                // The selection list puts changedClip first, followed by the other moved clips in
                // the same order they were appended.
                var clips = new List<Clip>(selectedClips.Where(item => item.Clip != changedClip).Select(item => item.Clip));
                clips.Insert(0, changedClip); ////*** changed clips essentially get appended to the end of clipmodel, imbue forced selection and retain selected row and column

                // Switching the tab to the destination's index before selecting means the
                // selection lands in the grid that now holds the clips.
                ClipsTab.SelectedIndex = changedClip.ParentID;
                dg.SelectAndFocusCells(clips, true, 0);

                // we've changed the name location, not clip location
                //not a multiselect or copy operation but a relocation
                if (changedClip.ID < 0)
                {
                    // A negative ID marks a clip without a valid ID. ReSyncID starts at the clip's
                    // index in the destination and covers as many positions as there were selected
                    // clips, so each moved clip receives an ID.
                    int selectedIndex = destinationClipsModel.IndexOf(changedClip);
                    destinationClipsModel.ReSyncID(selectedIndex, selectedClips.Count); //important - remote-switching parameter assignments need a valid ID
                }
                else
                {
                    //clip already existed and may have some history aliasing in it
                    RearrangeClipItems(GetCurrentClipsModel(), dg);
                    // UpdateLayout realizes the rearranged rows before GetCell looks up the edited
                    // cell.
                    dg.UpdateLayout();
                }
                // The located cell is kept in m_BoundDataGridCell and focused when found; a null
                // result, such as a row not realized, just skips focusing.
                m_BoundDataGridCell = DataGridUtils.GetCell(dg, changedClip, colEditIndex, true);

                if (m_BoundDataGridCell != null)
                    m_BoundDataGridCell.Focus();
                
                // The move is recorded for undo before returning, and the value-copy loop below is
                // skipped.
                AddToUndoList_EventID(dg, true);
                return; // do not need to update any other clips with this name
            }

            // Copies the edit to each selected clip. The changed clip itself is skipped only for
            // time columns (index below the media offset). In media columns it is processed too,
            // so its own other selected angles take the new alias.
            foreach (var selectedClip in selectedClips)
            {
                var clipToBeUpdated = selectedClip.Clip;
                double changedFrameRate = clipToBeUpdated.FrameRate;
                if (changedClip == clipToBeUpdated && colEditIndex < m_clip_column_offset_media)
                    continue;

                //if the audio was changed we are updating the value to all selected clips.
                if (audioLevelChanged)
                {
                    // An audio change copies both the enable flag and the level to every selected
                    // clip, whatever column is current, and bypasses the column switch.
                    clipToBeUpdated.AudioEnabled = changedClip.AudioEnabled;
                    clipToBeUpdated.AudioLevel = changedClip.AudioLevel;
                    //ignore case 0
                    continue;
                }

                switch (colEditIndex)
                {
                    // With deltaText, each target's new value comes from ConvertStringToSeconds
                    // using that clip's own frame rate and its current InTC as the third argument,
                    // so results can differ per clip. Without deltaText, the changed clip's InTC
                    // is copied as is. Out and Duration follow the same rule.
                    case 1: //In Time
                        if (!string.IsNullOrEmpty(deltaText))
                            clipToBeUpdated.InTC = TimeCodeUtilities.ConvertStringToSeconds(deltaText, changedFrameRate, clipToBeUpdated.InTC);
                        else
                            clipToBeUpdated.InTC = changedClip.InTC;

                        string inTCResult = clipToBeUpdated["InTC"];  ////blur forces a re-evaluation of the binding so the updated value is reflected in the spreadsheet
                        break;
                    case 2: //Out Time
                        if (!string.IsNullOrEmpty(deltaText))
                            clipToBeUpdated.OutTC = TimeCodeUtilities.ConvertStringToSeconds(deltaText, changedFrameRate, clipToBeUpdated.OutTC);
                        else
                            clipToBeUpdated.OutTC = changedClip.OutTC;

                        string outTCResult = clipToBeUpdated["OutTC"];  ////blur forces a re-evaluation of the binding so the updated value is reflected in the spreadsheet
                        break;
                    case 3://Duration
                        if (!string.IsNullOrEmpty(deltaText))
                            clipToBeUpdated.Duration = TimeCodeUtilities.ConvertStringToSeconds(deltaText, changedFrameRate, clipToBeUpdated.Duration);
                        else
                            clipToBeUpdated.Duration = changedClip.Duration;

                        string durProperty = clipToBeUpdated["Duration"];  ////blur forces a re-evaluation of the binding so the updated value is reflected in the spreadsheet
                        break;
                    default:
                        // Media columns map to alias indices by subtracting the media offset. With
                        // an offset of 4, for example, column 6 reads changedClip.Aliases[2]. With
                        // Shift held every alias of the target gets that value; otherwise only the
                        // angles selected on its row do.
                        int aliasParam = colEditIndex - m_clip_column_offset_media;
                        if (isShiftPressed)
                        {
                            for (int i = 0; i < clipToBeUpdated.Aliases.Count; ++i)
                            {
                                if (clipToBeUpdated.Aliases[i] != changedClip.Aliases[aliasParam])
                                {
                                    clipToBeUpdated.Aliases[i] = changedClip.Aliases[aliasParam];
                                }
                            }
                        }
                        else
                        {
                            foreach (int angle in selectedClip.Angles)
                            {
                                if (clipToBeUpdated.Aliases[angle] != changedClip.Aliases[aliasParam])
                                {
                                    clipToBeUpdated.Aliases[angle] = changedClip.Aliases[aliasParam];
                                }
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The XAML-wired form: no audio change, no Shift, and no delta text, so absolute values
        /// are copied.
        /// </summary>
        private void OnCliplistDataGridCellEditEnded(object sender, EventArgs e)
        {
            OnCliplistDataGridCellEditEnded(sender as ReplayDataGrid, false, false, String.Empty);
        }

        /// <summary>
        /// Cancelled edits, a missing column, or a sender that is not a ReplayDataGrid are ignored.
        /// Only display indices 2 and 5 are acted on here; other columns wait for the edit-ended
        /// handler.
        /// </summary>
        private void OnPlaylistDataGridCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            //defensive code made to account for ReplayDataGrid null reference exceptions
            if (!(sender is ReplayDataGrid) ||
                e == null || e.EditAction == DataGridEditAction.Cancel || e.Column == null)
            {
                return;
            }

            // In this handler, display index 5 goes to the speed handler and 2 goes to the audio
            // handler. The editing element is passed as the sender so its DataContext gives the
            // item.
            switch (e.Column.DisplayIndex)
            {
                case 2:
                    OnAudioVolumeSetByUser_Playlist(e.EditingElement, e);
                    break;
                case 5:
                    OnSpeedSetByUser_Playlist(e.EditingElement, e);
                    break;
            }
        }

        /// <summary>
        /// Runs after a playlist spreadsheet edit and copies the current cell item's value for the
        /// edited column to every other selected row. If more than one row is selected, it also
        /// recomputes end times when a time column changed. In that case it refreshes the player of
        /// every output that is in playlist mode and shares the active playlist model.
        /// </summary>
        private void OnPlaylistDataGridCellEditEnded(ReplayDataGrid dg, string deltaText)
        {
            if (null == dg || false == dg.CurrentCell.IsValid)
                return;

            PlayListItem changedItem = dg.CurrentCell.Item as PlayListItem;
            // A HashSet collapses several selected cells on the same row into one item, so each
            // row is updated once and the multi-row test counts rows, not cells.
            HashSet<PlayListItem> selectedItems = new HashSet<PlayListItem>();
            foreach (DataGridCellInfo cellInfo in dg.SelectedCells)
                selectedItems.Add(cellInfo.Item as PlayListItem);
            bool enableMulticell = selectedItems.Count > 1;

            PlaylistModel activePlaylistModel = m_main_model.Output(m_main_model.ActiveOutput).Playlist;
            List<PlaybackController> relevantPlaybackControllers = new List<PlaybackController>();
            // Players are gathered only for a multi-row edit, so a single-row edit never refreshes
            // any project here.
            if (enableMulticell)
            {
                for (int i = 0; i < m_main_model.NumOutputs; ++i)
                {
                    OutputModel outputModel = m_main_model.Output(i);
                    if ((OutputModel.Mode.ePlaylist == outputModel.ActiveMode) &&
                        (m_main_model.Output(i).Playlist == activePlaylistModel))
                        relevantPlaybackControllers.Add(m_controller_main.Playa(i));
                }
            }

            bool timeChanged = false;
            // The changed item already holds the new value and is the source, so it is skipped.
            foreach (PlayListItem item in selectedItems)
            {
                if (changedItem == item)
                    continue;

                double changedFrameRate = item.FrameRate;

                switch (dg.CurrentCell.Column.DisplayIndex)
                {
                    case 0:
                        break;

                    case 1: //name update
                        item.Name = changedItem.Name;
                        string result = item["Name"];  //blur forces a re-evaluation of the binding so the updated value is reflected in the spreadsheet
                        break;

                    case 2: //audio update
                        item.AudioEnabled = changedItem.AudioEnabled;
                        item.AudioVolume = changedItem.AudioVolume;
                        string vol = item["AudioVolume"];  //blur forces a re-evaluation of the binding so the updated value is reflected in the spreadsheet
                        break;

                    // In, Duration and Speed set timeChanged, which is what triggers the end-time
                    // recomputation below.
                    case 3: //In Time

                        // As in the clip grid, deltaText is converted per item with that item's
                        // frame rate and current InTimecode. An empty deltaText copies the changed
                        // item's value instead.
                        if (!string.IsNullOrEmpty(deltaText))
                            item.InTimecode = TimeCodeUtilities.ConvertStringToSeconds(deltaText, changedFrameRate, item.InTimecode);
                        else
                            item.InTimecode = changedItem.InTimecode;

                        string inTCResult = item["InTimecode"];  ////blur forces a re-evaluation of the binding so the updated value is reflected in the spreadsheet
                        timeChanged = true;
                        break;
                    case 4: //Duration

                        if (!string.IsNullOrEmpty(deltaText))
                            item.Duration = TimeCodeUtilities.ConvertStringToSeconds(deltaText, changedFrameRate, item.Duration);
                        else
                            item.Duration = changedItem.Duration;

                        string res = item["Duration"];  ////blur forces a re-evaluation of the binding so the updated value is reflected in the spreadsheet
                        timeChanged = true;
                        break;

                    case 5: //Speed
                        item.Speed = changedItem.Speed;
                        string speedResult = item["Speed"];  ////blur forces a re-evaluation of the binding so the updated value is reflected in the spreadsheet
                        timeChanged = true;
                        break;

                    // Each transition column also copies TransitionDuration alongside its own
                    // fields, so the duration stays consistent with the copied transition
                    // settings.
                    case 6: //Transition Time
                        item.UseTransition = changedItem.UseTransition;
                        item.TransitionDuration = changedItem.TransitionDuration;
                        break;
                    case 7: //Transition Type
                        item.TransitionEffectPath = changedItem.TransitionEffectPath;
                        item.TransitionDuration = changedItem.TransitionDuration;
                        item.EffectAudioFilePath = changedItem.EffectAudioFilePath;
                        item.TransitionName = changedItem.TransitionName;
                        item.UseTransition = changedItem.UseTransition;
                        break;
                    case 8: //Transition Reverse
                        item.TransitionReverse = changedItem.TransitionReverse;
                        item.TransitionDuration = changedItem.TransitionDuration;
                        break;
                    case 9: //Transition Audio & Volume
                        item.TransitionAudioEnabled = changedItem.TransitionAudioEnabled;
                        item.TransitionAudioLevel = changedItem.TransitionAudioLevel;
                        break;
                }
            }

            // Editing the transition type or reverse column makes the changed item's transition
            // the static default, even for a single-row edit and even for "CUT".
            if (dg.CurrentCell.Column.DisplayIndex == 7 || dg.CurrentCell.Column.DisplayIndex == 8)
            {
                //update the default transition path.
                PlayListItem.ms_default_transition_path = changedItem.TransitionEffectPath;
                PlayListItem.ms_transition_name = changedItem.TransitionName;
                PlayListItem.ms_default_transition_multiplier = changedItem.TransitionMultiplier;
                PlayListItem.ms_default_EffectAudioFilePath = changedItem.EffectAudioFilePath;
                m_controller_main.TheApp.Settings.DefaultLengthTransitions = changedItem.TransitionDefaultLength;
            }

            // End times are recomputed once for the whole playlist, starting at index 0, rather
            // than once per item.
            if (enableMulticell && timeChanged)
            {
                activePlaylistModel.UpdateEndsAt(0);
            }
            // The list is empty unless the edit spanned several rows, so this loop refreshes
            // nothing for single-row edits.
            for (int i = 0; i < relevantPlaybackControllers.Count; ++i)
            {
                relevantPlaybackControllers[i].RefreshProject();
            }
        }

        private void OnPlaylistDataGridCellEditEnded(object sender, EventArgs e)
        {
            OnPlaylistDataGridCellEditEnded(sender as ReplayDataGrid, String.Empty);
        }

        /// <summary>
        /// Does nothing unless PopupHelper reports an open popup; otherwise it closes the popup
        /// that contains the sender.
        /// </summary>
        private void OnClosePopupClicked(object sender, RoutedEventArgs e)
        {
            if (!PopupHelper.IsPopupOpened)
                return;

            UiUtils.CloseParentPopup(sender as DependencyObject);
        }

        /// <summary>
        /// The last active clips tab is brought back before marking. Holding either Alt key selects
        /// the "mark-in-update" shortcut instead of "mark-in".
        /// </summary>
        private void OnMarkInClicked(object sender, RoutedEventArgs e)
        {
            GotoLastActiveClipsTab();
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                Shortcuts.GetShortcuts().TriggerShortcut("mark-in-update");
            else
                Shortcuts.GetShortcuts().TriggerShortcut("mark-in");
        }

        /// <summary>
        /// Same as mark-in: the clips tab is restored first, and Alt picks "mark-out-update" over
        /// "mark-out".
        /// </summary>
        private void OnMarkOutClicked(object sender, RoutedEventArgs e)
        {
            GotoLastActiveClipsTab();
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                Shortcuts.GetShortcuts().TriggerShortcut("mark-out-update");
            else
                Shortcuts.GetShortcuts().TriggerShortcut("mark-out");
        }

        /// <summary>
        /// Either Alt key turns the play button into the "alt-play" shortcut.
        /// </summary>
        private void OnPlayClicked(object sender, RoutedEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                Shortcuts.GetShortcuts().TriggerShortcut("alt-play");
            else
                Shortcuts.GetShortcuts().TriggerShortcut("play");
        }

        private void OnStopClicked(object sender, RoutedEventArgs e)
        {
            Shortcuts.GetShortcuts().TriggerShortcut("stop");
        }

        /// <summary>
        /// Sends the camera column toggle to the macro system rather than triggering it. The
        /// shortcut name ends with the button's Tag, and the value is the checked state as text.
        /// For example, a checked button with Tag 2 sends "toggle_cam_column_2" with "True".
        /// </summary>
        private void OnCameraColumnToggleClick(object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            if (null != button)
            {
                bool isChecked = button.IsChecked.GetValueOrDefault();
                ShortcutEventArgs args = new ShortcutEventArgs();
                string angleIndex = button.Tag.ToString();
                args.ShortcutName = "toggle_cam_column_" + angleIndex;
                args.SetValue(isChecked.ToString());
                Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
            }
        }

        #endregion UI_EVENTS

        #region OTHER_EVENTS
        
        /// <summary>
        /// Reload the playlist spreadsheets of the sending and receiving outputs when their playlist models changed.
        /// </summary>
        /// <param name="sender">Event trigger</param>
        /// <param name="e">Event parameters</param>
        private void PushToProgramComplete(object sender, PushToProgramDoneEventArgs e)
        {
            // A missing event argument means there are no output indices to work with.
            if(e == null) { return; }
            int fromOutputIndex = e.FromOutputIndex;
            int toOutputIndex = e.ToOutputIndex;

            // The destination's selection record is captured before it is overwritten, so the
            // source grid can take it afterwards. In effect the two records are exchanged.
            PlaylistGridSelection toOutS = m_playlist_grid_selections[toOutputIndex]; //source object selection (sending playlist)

            // playlist desination reset
            if (m_playlist_spreadsheets[toOutputIndex].ItemsSource != m_main_model.Output(toOutputIndex).Playlist)
            {

                // Each grid is rebound only when its ItemsSource no longer matches its output's
                // playlist model. CancelEdit ends any pending cell edit against the old collection
                // before the swap. UpdateLayout then regenerates the rows.
                m_playlist_spreadsheets[toOutputIndex].CancelEdit();
                m_playlist_spreadsheets[toOutputIndex].ItemsSource = m_main_model.Output(toOutputIndex).Playlist;
                m_playlist_spreadsheets[toOutputIndex].UpdateLayout();
                m_playlist_grid_selections[toOutputIndex] = m_playlist_grid_selections[fromOutputIndex]; // sync cell highlight from source
            }

            // playlist source reset
            if (m_playlist_spreadsheets[fromOutputIndex].ItemsSource != m_main_model.Output(fromOutputIndex).Playlist)
            {
                m_playlist_spreadsheets[fromOutputIndex].CancelEdit();
                m_playlist_spreadsheets[fromOutputIndex].ItemsSource = m_main_model.Output(fromOutputIndex).Playlist;
                m_playlist_spreadsheets[fromOutputIndex].UpdateLayout();
                m_playlist_grid_selections[fromOutputIndex] = toOutS; // sync cell highlight from sent playlist selection captured earlier

            }

            // The active output's UI is refreshed after both grids are rebound. Thumbnail previews
            // are updated only when the switcher config exists and enables ThumbsPreviewFeature.
            RefreshActiveOutputUI();

            SwitcherConfig swConfig = m_controller_main.GetSwitcherConfig();
            if(swConfig != null && swConfig.ThumbsPreviewFeature)
                m_PreviewHandler.UpdatePreviews(true, true);
        }

        #endregion OTHER_EVENTS
    }
}
