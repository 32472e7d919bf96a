/*
 * Keeps the replay application's working state: per-output models, clip, playlist, tag and music
 * collections, the recorded-track timeline, and a set of static settings objects shared by every
 * instance. After construction, Restore either builds default collections or loads them from a
 * show's saved state, and Store writes them back. Restore and LoadBucket must run before the
 * per-collection loads, because InitializeCollections is what creates the collections those loads
 * fill. While recording, the Recording setter opens a new track number and RecordingUpdate is fed
 * timecodes that grow the track list and the running totals. Changes are raised through
 * PropertyChanged for binding, and the disk monitor can force recording off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Modules2.ListMedia;
using System.IO;
using System.Xml.Linq;
using System.Windows;
using System.ComponentModel;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using Framework.UI;
using Framework.UI.Localization;
using Components.UI.Config;
using Components.UI.DDR;
using Components.UI.Shortcuts;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DataGridLength = System.Windows.Controls.DataGridLength;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Implements INotifyPropertyChanged so WPF bindings refresh. Most setters raise
    /// PropertyChanged only when the value really changes, but the playlist layout setters raise it
    /// on every assignment.
    /// </summary>
    public class MainModel : INotifyPropertyChanged
    {
        public static readonly double RecordedAudioLevelOffset = 20.0;
        public static readonly String DefaultClipslistTabNameFormat = "CLIPS";
        public static readonly String DefaultPlaylistTabNameFormat = "PLAYLIST";
        public static readonly int DEFAULT_NUM_TAG_TABS = 3;
        /// <summary>
        /// Format for a playlist's saved-state ID: index 2 gives "Playlist2". AddNewPlaylist and
        /// Restore must use the same format, or a saved playlist will not be found again.
        /// </summary>
        public static readonly String PlaylistIDFormat = "Playlist{0}";
        public static readonly string TaglistIDFormat = "TagsList{0}";

        /// <summary>
        /// These settings objects are static, so every MainModel instance shares them. The ones
        /// that start as null are created once by CreateSettings, and their getters return null
        /// until it has run.
        /// </summary>
        private static Framework.UI.Video.CombInputSettings m_SwitcherInputSettings = null;
        private static Framework.UI.Video.Timecode.Configuration m_TimecodeConfiguration = null;
        private static Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings m_SwitcherDisplaySettings = null;
        private static Framework.UI.Video.Switcher.PlaybackSettings.PlaybackSettings m_SwitcherPlaybackSettings = null;
        private static Framework.UI.Video.AutoColor.Configuration m_AutoColorSettings = null;
        private static Framework.UI.Video.AudioMixer.VuMeters m_VUMeterSettings = null;
        private static Framework.UI.Video.WebServer.TimeCodeConfiguration m_TimeCodeSettings = null;

        /// <summary>
        /// Created eagerly with the same name CreateSettings would use, so the null check there
        /// normally finds it already set and only attaches the change handler.
        /// </summary>
        private static Framework.UI.Video.External.OutputSettings m_ExternalOutputDevices = new Framework.UI.Video.External.OutputSettings("ext.output");//as data exchange with FC3.
        private static Framework.UI.Video.Network.Output.Configuration m_NetworkOutputConfiguration = new Framework.UI.Video.Network.Output.Configuration("Network.Output.configuration");
        private static Framework.UI.Video.Switcher.InputPriority.InputPriority m_SwitcherInputPriority = null;
        private static FrameWork.Communication4.CLR.StateData<FrameWork.Data.Launcher.configuration.Builder> m_LauncherFc4 = new FrameWork.Communication4.CLR.StateData<FrameWork.Data.Launcher.configuration.Builder>("Launcher.configuration", FrameWork.Data.Launcher.configuration.CreateBuilder());

        private static SharedPlaylistFinderReceiver sharedPlaylistReceiver = new SharedPlaylistFinderReceiver();

        private bool m_CanExit;
        /// <summary>
        /// Why a recording was started. It is stored by Record, passed to the started-record
        /// callback when the first timecode of a track arrives, and reset to eUndefined when
        /// recording stops.
        /// </summary>
        public enum RecordReasonEnum { eUndefined, eMarkIn, eMarkOut };
        private DiskSpaceMonitor m_disk_mon;

        /// <summary>
        /// The running total of seconds across all recorded tracks, including the one in progress.
        /// RestoreRecordingState rebuilds it and RecordingUpdate recomputes it on each timecode.
        /// </summary>
        private double m_total_seconds_recorded;
        public double m_current_track_duration;
        /// <summary>
        /// The summed duration of finished tracks only, without the current one, so RecordingUpdate
        /// can add the live part of the current track to get the total.
        /// </summary>
        private double m_track_duration_sum;
        private bool m_b_recording;
        /// <summary>
        /// The 1-based number of the latest track. The Recording setter increments it when a
        /// recording starts, and it is persisted as next_track_no.
        /// </summary>
        private int m_track_no;
        private RecordReasonEnum m_record_reason;
        public delegate void StartedRecordCallback(int track_no, double timecode, RecordReasonEnum reason);
        /// <summary>
        /// Called from RecordingUpdate with the track number, the start timecode and the reason
        /// when the first timecode of a new track arrives.
        /// </summary>
        public StartedRecordCallback m_started_record_cb;

        /// <summary>
        /// Indexed by track number minus one. Adding tracks and reading start and end are done
        /// under lock on this list.
        /// </summary>
        private List<RecordedTrack> m_tracks = new List<RecordedTrack>();
        private ObservableCollection<ClipsModel> m_clips_collection = new ObservableCollection<ClipsModel>();
        private ObservableCollection<PlaylistModel> m_playlist_collection = new ObservableCollection<PlaylistModel>();
        private ObservableCollection<MusicFileModel> m_music_collection = new ObservableCollection<MusicFileModel>();
        private ObservableCollection<Tags> m_tags_collection = new ObservableCollection<Tags>();
        private Dictionary<string, PreviewWindowModel> m_PreviewWindowModels = new Dictionary<string, PreviewWindowModel>();
        private List<List<string>> m_RecordPaths = new List<List<string>>();

        private CaptureStillModel m_CaptureStillModel = new CaptureStillModel();
        private bool m_out_point_padding_enabled = true;
        private double m_out_point_padding = 5.0;

        private int m_active_output;
        private bool m_b_synchronized_outputs;
        private OutputModel.ConnectionType m_aux_analog_connection;
        private bool m_HWOut_FailsafeEnabled;
        private int m_NumInputs;
        private int m_TimeCodeInputNum;
        private OutputModel[] m_outputs;
        private Overlays m_overlays;
        private FrameBuffers m_frameBuffers;
        private UNCPlaylistServer m_UNCPlaylistserver;
        private int m_def_no_clip_collections;
        private int m_def_no_playlist_collections;
        private int m_def_no_taglist_collections;
        private List<Framework.UI.Video.Network.Output.Output> m_NetoutHwInputs = new List<Framework.UI.Video.Network.Output.Output>();
        private List<Framework.UI.Video.Network.Output.Output> m_NetoutDirtyOutputs = new List<Framework.UI.Video.Network.Output.Output>();
        private List<Framework.UI.Video.Network.Output.Output> m_NetoutCleanOutputs = new List<Framework.UI.Video.Network.Output.Output>();

        public List<List<MainWindow.TagData>> TagStyles { get; set; } = new List<List<MainWindow.TagData>>();

        private AutoTransitionParams m_auto_transition_params = new AutoTransitionParams();
        private FaderData m_faderToBlack = new FaderData();
        private int _HeadPhoneSource;
        private int m_PlaylistUI_GridHeight;
        private int m_PlaylistUI_TabHeight;
        private VerticalAlignment m_PlaylistUI_TabVertAlignment;
        private bool m_tabs_follow_output = true;
        private Components.UI.Config.Config2.Show m_the_show;
        /// <summary>
        /// Cached track_list XML. StoreRecordingState(false) writes this cached copy instead of
        /// rebuilding it, so a partial save keeps the last full track list.
        /// </summary>
        private XElement m_serialize_track_list_xml;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is read twice, so a subscriber removed between the test and the call can
        /// lead to a null call. Callers pass the exact property name string that bindings use.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public MainController Controller { get; set; }

        public bool CanExit
        {
            get { return m_CanExit; }
            set { m_CanExit = value; }
        }

        public DiskSpaceMonitor DiskMon
        {
            get { return m_disk_mon; }
        }

        /// <summary>
        /// Only sets up counts, outputs and monitors. Collections stay empty until Restore or
        /// LoadBucket calls InitializeCollections.
        /// </summary>
        public MainModel(int no_inputs, int no_outputs, int no_clip_collections, int no_playlist_collections)
        {
            m_NumInputs = no_inputs;
            // For example, 10 inputs give a timecode input number of 8.
            m_TimeCodeInputNum = no_inputs - 2;     // timecode input is last two inputs
            // Raises the playlist count to at least the output count, for example 4 outputs and 2
            // playlists become 4 playlists, so each output can get its own default playlist in
            // InitializeCollections.
            if (no_outputs > no_playlist_collections)        // insure one playlist collection per output
                no_playlist_collections = no_outputs;
            m_def_no_clip_collections = no_clip_collections;
            m_def_no_playlist_collections = no_playlist_collections;
            m_def_no_taglist_collections = DEFAULT_NUM_TAG_TABS;

            // Subscribed so that removing a clip list or playlist deletes its files. Tag
            // collection changes arrive at the same handler but cause no disk action.
            m_clips_collection.CollectionChanged += OnCollectionChanged;
            m_playlist_collection.CollectionChanged += OnCollectionChanged;
            m_tags_collection.CollectionChanged += OnCollectionChanged;
            // The shared-playlist server is created only when this feature setting reads exactly
            // "true"; otherwise the field stays null.
            if (FrameWork.Versions.CLR.Access.Setting(@"/features/enable_shared_playlists_to_tc")
                 .Equals("true"))
                m_UNCPlaylistserver = new UNCPlaylistServer("UI|3pl_server:response", this);

            m_outputs = new OutputModel[no_outputs];
            for (int i = 0; i < m_outputs.Length; i++)
                m_outputs[i] = new OutputModel();
            m_overlays = new Overlays(no_outputs);
            // A fixed pool of 8 frame buffers, independent of the input and output counts.
            m_frameBuffers = new FrameBuffers(8);

            m_disk_mon = new DiskSpaceMonitor();
            m_disk_mon.PropertyChanged += this.DiskMonitor_PropertyChanged;

            m_CaptureStillModel.MainModel = this;
            Constants = new Framework.UI.Video.Launcher.DefinedConstant();
        }

        /// <summary>
        /// Forces recording off when the monitor reports a full disk or turns time estimation off.
        /// The Recording setter ignores a false that matches the current state, so a repeated
        /// notification does nothing.
        /// </summary>
        void DiskMonitor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFull")
            {
                if (m_disk_mon.IsFull)
                {
                    Recording = false;
                }
            }
            else if (e.PropertyName == "EstimateTimeRemaining")
            {
                if (m_disk_mon.EstimateTimeRemaining == false)
                {
                    Recording = false;
                }
            }
        }

        /// <summary>
        /// Runs the destination reassignment on the UI thread, because DataChanged may be raised
        /// from elsewhere.
        /// </summary>
        private void OnExternalOutputDevicesFC4Changed(object sender, EventArgs e)
        {
            NetUtilities.BeginInvokeIfNecessary(() =>
            {
                this.SetExtOutputListenbackFC3Destination();
            });
        }

        /// <summary>
        /// Appends new collections; it does not clear existing ones, so it is meant to run once per
        /// loaded state. Every output starts on clip collection 0, and output i starts on playlist
        /// i, or on playlist 0 when there are fewer playlists.
        /// </summary>
        private void InitializeCollections(int numClipCollections, int numPlaylistCollections, int numTaglistCollections)
        {
            for (int i = 0; i < numClipCollections; i++)
            {
                m_clips_collection.Add(new ClipsModel(DefaultClipslistTabNameFormat, i));
            }
            for (int i = 0; i < numPlaylistCollections; i++)
            {
                m_playlist_collection.Add(new PlaylistModel(DefaultPlaylistTabNameFormat, i));
            }
			// assign initial clip collections to outputs
			for (int i = 0; i < m_outputs.Length; i++)
            {
                int index = 0;
                if (index < m_clips_collection.Count)
                    m_outputs[i].Clips = m_clips_collection[index];
                // For example, with 3 outputs and 2 playlists, outputs 0, 1 and 2 get playlists 0,
                // 1 and 0.
                int index2 = i < m_playlist_collection.Count ? i : 0;
                if (index2 < m_playlist_collection.Count)
                    m_outputs[i].Playlist = m_playlist_collection[index2];
            }

            // The three localized tab names are used only when exactly three tag lists are wanted.
            // Any other count falls back to formatting the numbered template with each index.
            List<string> displayTags = new List<string>();
            string tagsTemplate = System.Windows.Application.Current.Resources["txt_DefaultTagsTabNameFormat"] as string;
            string tagsName1 = System.Windows.Application.Current.Resources["txt_DefaultTagsTabName1"] as string;
            string tagsName2 = System.Windows.Application.Current.Resources["txt_DefaultTagsTabName2"] as string;
            string tagsName3 = System.Windows.Application.Current.Resources["txt_DefaultTagsTabName3"] as string;
            displayTags.Add(tagsName1);
            displayTags.Add(tagsName2);
            displayTags.Add(tagsName3);

            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            if (displayTags.Count == numTaglistCollections)
            {
                // Tag-change notifications to the main window are wired only when
                // EnableTagging2023 is on; otherwise the local reference is cleared so no handler
                // is attached.
                if (!mainWindow.EnableTagging2023)
                    mainWindow = null;

                for (int i = 0; i < numTaglistCollections; i++)
                {
                    Tags t = new Tags(displayTags[i], i, -1);
                    if(mainWindow != null)
                        t.TagsCollectionUpdated += mainWindow.OnTagsChanged;
                    m_tags_collection.Add(t);
                }
            }
            else
            {
                if (!mainWindow.EnableTagging2023)
                    mainWindow = null;
                for (int i = 0; i < numTaglistCollections; i++)
                {
                    Tags t = new Tags(String.Format(tagsTemplate, i), i, -1);
                    if (mainWindow != null)
                        t.TagsCollectionUpdated += mainWindow.OnTagsChanged;
                    m_tags_collection.Add(t);
                }
            }
        }

        /// <summary>
        /// Removing clip lists or playlists from their collections also deletes them from disk, so
        /// a Remove cannot be undone by re-adding the same object without saving it again.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (sender == m_clips_collection)
                {
                    foreach (ClipsModel cm in e.OldItems.Cast<ClipsModel>())
                        cm.RemoveFromDisk();
                }
                else if (sender == m_playlist_collection)
                {
                    foreach (PlaylistModel pm in e.OldItems.Cast<PlaylistModel>())
                        pm.RemoveFromDisk();
                }
            }
        }

        /// <summary>
        /// The new list takes the next index, for example the 4th list gets index 3. With a loaded
        /// show it is bound to the show under the cliplist ID, and Modified makes the next save
        /// write it.
        /// </summary>
        public void AddNewClipsList()
        {
            int index = m_clips_collection.Count;
            ClipsModel cm = null;
            if (m_the_show != null)
            {
                cm = new ClipsModel(DefaultClipslistTabNameFormat, index, m_the_show, String.Format(Session.CliplistIDFormat, index));
            }
            else
            {
                cm = new ClipsModel(DefaultClipslistTabNameFormat, index);
            }
            cm.Modified = true;
            m_clips_collection.Add(cm);
        }

        /// <summary>
        /// Works like AddNewClipsList for playlists. The ID built from PlaylistIDFormat matches the
        /// one Restore uses to load playlists by index.
        /// </summary>
        public void AddNewPlaylist()
        {
            int index = m_playlist_collection.Count;
            PlaylistModel pm = null;
            if (m_the_show != null)
            {
                pm = new PlaylistModel(DefaultPlaylistTabNameFormat, index, m_the_show, String.Format(PlaylistIDFormat, index));
            }
            else
            {
                pm = new PlaylistModel(DefaultPlaylistTabNameFormat, index);
            }
            pm.Modified = true;
            m_playlist_collection.Add(pm);
        }
        /// <summary>
        /// With EnableTagging2023 on, it picks a new unique tab name from the localized default
        /// name and an optional tag count. Otherwise it numbers the tab from the ID of an earlier
        /// tag list.
        /// </summary>
        public void AddNewTagsList(int countTagsInList = -1)
        {
            int index = TagsCollection.Count;
            MainWindow main = System.Windows.Application.Current.MainWindow as MainWindow;
            if(main.EnableTagging2023)
            {
                string name = System.Windows.Application.Current.Resources["txt_DefaultTagsTabName"] as string;
                // The first tag list always gets the plain default name and is bound to the show
                // even when m_the_show is null.
                if(TagsCollection.Count == 0)
                {
                    Tags tags2023 = new Tags(name, index, m_the_show, String.Format(TaglistIDFormat, index), countTagsInList);
                    tags2023.Modified = true;
                    if (main != null)
                        tags2023.TagsCollectionUpdated += main.OnTagsChanged;
                    m_tags_collection.Add(tags2023);
                    return;
                }
                // Scans from the newest tab backwards, so numbering continues from the most recent
                // default-named tab rather than from the highest number.
                for (int i = TagsCollection.Count - 1; i >= 0; i--)
                {
                    Tags tags_i = TagsCollection[i];
                    if (tags_i == null)
                        continue;
                    // Bug 13326: we do not know what are the names of them are in other languages, so here we can not only look for the tags names end with tagsTemplate
                    if (tags_i.Name.StartsWith(name))
                    {
                        // Bug 13230: do not find the greatest index, but the last index should be increment by 1
                        Match m = System.Text.RegularExpressions.Regex.Match(tags_i.Name, "(?!" + name + "\\()\\d+(?=\\)$)");
                        // The pattern matches the digits inside a trailing "(n)". For example, a
                        // last tab ending in "(3)" yields 3, so the new name is formatted with 4.
                        if (m.Success)
                        {
                            name = string.Format(System.Windows.Application.Current.Resources["txt_DefaultTagsTabNameFormat"] as string, int.Parse(m.Value) + 1);
                            break;
                        }
                        else if(tags_i.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                        {
                            // A tab named exactly the default name, with no number, makes the new
                            // tab number 1. If no tab starts with the default name, the plain
                            // default name is kept.
                            name = string.Format(System.Windows.Application.Current.Resources["txt_DefaultTagsTabNameFormat"] as string, 1);
                            break;
                        }
                    }
                }
                
                Tags t = null;
                if (m_the_show != null)
                {
                    t = new Tags(name, index, m_the_show, String.Format(TaglistIDFormat, index), countTagsInList);
                }
                else
                {
                    // now use this way
                    t = new Tags(name, index, null, null, countTagsInList);
                }
                t.Modified = true;
                if (main != null)
                    t.TagsCollectionUpdated += main.OnTagsChanged;
                m_tags_collection.Add(t);
            }
            else
            {
                // Takes the ID of the second-to-last tag list. A negative ID stops without adding
                // anything, and the number used in the name is the smaller of that ID and the new
                // index.
                int lastIndex = TagsCollection[index - 2].ID;
                if (lastIndex < 0)
                    return;
                var tagsID = Math.Min(lastIndex, index);
                Tags t = null;
                string tagsTemplate = System.Windows.Application.Current.Resources["txt_DefaultTagsTabNameFormat"] as string;
                if (m_the_show != null)
                {
                    t = new Tags(String.Format(tagsTemplate, tagsID), index, m_the_show, String.Format(TaglistIDFormat, index), -1);
                }
                else
                {
                    // now use this way
                    t = new Tags(String.Format(tagsTemplate, tagsID), index, -1);
                }
                t.Modified = true;
                m_tags_collection.Add(t);
            }
        }

        public bool RedundantRecording
        {
            // True when exactly twice as many inputs exist as are recorded, for example 8 inputs
            // with 4 recorded.
            get { return NumInputs == NumRecordedInputs * 2; }
        }

        public int NumRecordedInputs
        {
            get;
            private set;
        }

        /// <summary>
        /// A null show builds the default collections and leaves m_the_show null, so later saves do
        /// nothing and new lists are created without a show binding.
        /// </summary>
        public void Restore(Components.UI.Config.Config2.Show show, int numRecordedInputs)
        {
            NumRecordedInputs = numRecordedInputs;

            if (show == null)
            {
                InitializeCollections(m_def_no_clip_collections, m_def_no_playlist_collections, m_def_no_taglist_collections);
                return;
            }

            // The show must be stored before the recording state and bucket are restored, because
            // those and later saves go through m_the_show.
            m_the_show = show;
            m_disk_mon.Start(show);
            RestoreRecordingState(show);

            // LoadBucket creates the clip, playlist and tag collections, so it must come before
            // these index-based loads, which fill them from IDs built with the same formats used
            // at save time.
            LoadBucket(show);
            for (int i = 0; i < m_clips_collection.Count; i++)
                m_clips_collection[i].LoadFromDisk(show, String.Format(Session.CliplistIDFormat, i));
            for (int i = 0; i < m_playlist_collection.Count; i++)
                m_playlist_collection[i].LoadFromDisk(show, String.Format(PlaylistIDFormat, i), this);
            for (int i = 0; i < m_outputs.Length; i++)
                m_outputs[i].LoadFromDisk(show, String.Format("Output{0}", i), this);

            LoadTagsInfo(show);
        }

        //save all information to disk
        public void Store(Components.UI.Config.Config2.Show show)
        {
            // Only the null check uses the show parameter. Every save below writes through
            // m_the_show, so nothing is written for a model restored with a null show.
            if (show == null)
                return;
            StoreRecordingState(true);

            SaveBucket();
            for (int i = 0; i < m_clips_collection.Count; i++)
                m_clips_collection[i].SaveToDisk(null);
            for (int i = 0; i < m_playlist_collection.Count; i++)
                m_playlist_collection[i].SaveToDisk(true);
            for (int i = 0; i < m_outputs.Length; i++)
                m_outputs[i].SaveToDisk();

            SaveTagsInfo();
        }

        /// <summary>
        /// Gives the output-device audio destination to one chosen audio output and removes it from
        /// every other output that holds it.
        /// </summary>
        private void SetExtOutputListenbackFC3Destination()
        {
            string fc3Destination = @"extout|default|audio:frame";
            using (Framework.UI.Video.RootViewModel.ChangeBlock changeBlock = new Framework.UI.Video.RootViewModel.ChangeBlock(m_ExternalOutputDevices))
            {
                // The whole pick-and-assign pass repeats until ChangedAndSync accepts the change
                // block, so each retry works on the device list as it is at that moment.
                do
                {
                    // A name containing "(Default)" wins at once. Otherwise the first name
                    // containing both hardware name fragments is kept as a fallback, and -1 means
                    // no output gets the destination.
                    int defaultAudioOuputIdx = -1;
                    for (int i = 0; i < m_ExternalOutputDevices.AudioOutputs.Count; i++)
                    {
                        var localAudioOutput = m_ExternalOutputDevices.AudioOutputs[i];
                        if (localAudioOutput.Name.Contains(@"(Default)"))
                        {
                            defaultAudioOuputIdx = i;
                            break;
                        }
                        else
                        {
                            if ((defaultAudioOuputIdx < 0) &&
                                localAudioOutput.Name.Contains(@"Realtek High Definition Audio") &&
                                localAudioOutput.Name.Contains(@"Speakers"))
                            {
                                defaultAudioOuputIdx = i;
                            }
                        }
                    }

                    for (int i = 0; i < m_ExternalOutputDevices.AudioOutputs.Count; i++)
                    {
                        var localAudioOutput = m_ExternalOutputDevices.AudioOutputs[i];
                        if (defaultAudioOuputIdx == i)
                        {
                            localAudioOutput.Fc3Destination = fc3Destination;
                        }
                        else
                        {
                            // Only outputs holding exactly this destination are cleared, so other
                            // destinations set on them stay as they are.
                            if (localAudioOutput.Fc3Destination.Equals(fc3Destination))
                            {
                                localAudioOutput.Fc3Destination = string.Empty;
                            }
                        }
                    }
                } while (!m_ExternalOutputDevices.Owner.ChangedAndSync(changeBlock));
            }
        }

        public bool TabsFollowOutput
        {
            get { return m_tabs_follow_output; }
            set { m_tabs_follow_output = value; }
        }

        public Components.UI.Config.Config2.Show theShow
        {
            get
            {
                return m_the_show;
            }
        }


        /// <summary>
        /// Angle is 0-based and drive inputs are 1-based, so angle 0 is looked up as input 1. With
        /// a show, the result is the session folder of the first drive recording that input and
        /// isFullPath is false.
        /// </summary>
        public string GetRecordPath(int angle, out bool isFullPath)
        {
            isFullPath = false;
            // angle is 0 based, convert to head of recorded inputs 1 based
            if (m_the_show != null)
            {
                for (int drive_no = 0; drive_no < m_the_show.DriveCount; drive_no++)
                {
                    string path = m_the_show.GetSessionPathOnDrive(drive_no);
                    if (!string.IsNullOrEmpty(path))
                    {
                        if (m_the_show.IsDriveRecordingInputNo(drive_no, angle + 1))
                        {
                            return path;
                        }
                    }
                }
            }
            else
            {
                // Without a show, the first configured path for that angle is returned as a full
                // path. An angle outside RecordPaths, or no matching drive, returns null.
                isFullPath = true;
                if ((0 <= angle) && (angle < RecordPaths.Count))
                {
                    return RecordPaths[angle].First();
                }
            }

            return null;
        }

        // store recorded track information
        public void StoreRecordingState(bool b_update_tracks)
        {
            // Nothing is saved before a show is loaded.
            if (m_the_show == null)
                return;
            XElement xml = new XElement("recording_state");

            xml.SetAttributeValue("next_track_no", m_track_no);
            // With false, only next_track_no changes and the cached track list is written again,
            // which keeps starting a recording cheap. A null cache is ignored by XElement.Add.
            if (b_update_tracks)
            {
                m_serialize_track_list_xml = new XElement("track_list");
                lock (m_tracks)
                {
                    for (int i = 0; i < m_tracks.Count; i++)
                    {
                        XElement xml_track = new XElement("track");
                        xml_track.SetAttributeValue("start_timecode", m_tracks[i].TimecodeStart);
                        xml_track.SetAttributeValue("end_timecode", m_tracks[i].TimecodeEnd);
                        m_serialize_track_list_xml.Add(xml_track);
                    }
                }
            }
            xml.Add(m_serialize_track_list_xml);
            m_the_show.SaveState("RecordingState", xml);
        }

        // restore recorded track information
        public void RestoreRecordingState(Components.UI.Config.Config2.Show show)
        {
            // Appends to m_tracks and adds to the totals, so it assumes an empty track list and
            // zero totals.
            if (show == null)
                return;
            XElement xml = show.LoadState("RecordingState");
            if (xml == null)
                return;

            // A missing next_track_no attribute counts as 0.
            m_track_no = (int?)xml.Attribute("next_track_no") ?? 0;

            int loaded_track_count = 0;
            double track_duration = 0;
            m_serialize_track_list_xml = xml.Element("track_list") ?? new XElement("track_list");
            // A state with no track_list element is read as an empty track list.
            foreach (XElement xml_track in m_serialize_track_list_xml.Elements("track"))
            {
                double start_timecode = (double?)xml_track.Attribute("start_timecode") ?? 0;
                double end_timecode = (double?)xml_track.Attribute("end_timecode") ?? 0;
                // A wrap past midnight is detected by the end being before the start. For example,
                // start 86000 and end 400 become end 86800, a duration of 800 seconds.
                if (end_timecode < start_timecode)         // track straddles midnight
                    end_timecode += 86400.0;      // add no. of seconds in 24 hours

                m_tracks.Add(new RecordedTrack(start_timecode, end_timecode));
                loaded_track_count++;
                track_duration = end_timecode - start_timecode;
                m_total_seconds_recorded += track_duration;
            }
            // The last track is treated as the current one. For example, durations 100 and 200
            // give a total of 300 and a finished-track sum of 100.
            m_track_duration_sum = m_total_seconds_recorded - track_duration;// track_no is current one, don't include in duration sum yet

            // if track_no is less than loaded track count, that is wrong
            if (loaded_track_count > m_track_no)
                m_track_no = loaded_track_count;
        }

        /// <summary>
        /// Track numbers are 1-based. An unknown number returns false with start 0 and end
        /// double.MaxValue, which callers get as an open-ended range.
        /// </summary>
        public bool GetTrackInfo(int track_no, out double start_timecode, out double end_timecode)
        {
            start_timecode = 0;
            end_timecode = double.MaxValue;

            if ((track_no > 0) && (track_no <= m_tracks.Count))
            {
                lock (m_tracks)
                {
                    start_timecode = m_tracks[track_no - 1].TimecodeStart;
                    end_timecode = m_tracks[track_no - 1].TimecodeEnd;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turning recording on is refused with a critical notice when the disk is full. A
        /// successful start blocks exit, moves to a new track number and saves it. Stopping clears
        /// the reason and ends time estimation.
        /// </summary>
        public bool Recording
        {
            get { return m_b_recording; }
            set
            {
                if (value != m_b_recording)
                {
                    if (value)
                    {
                        if (m_disk_mon.IsFull)
                        {
                            NotificationSystem.Instance.AddMessage(Strings.DiskSpaceRecordingErrorMessage, PriorityLevel.Critical, false, false);
                            return;
                        }
                    }
                    m_b_recording = value;
                    if (value)
                    {
                        CanExit = false;
                        // at the start of every recording, go to next track
                        m_track_no++;
                        lock (m_tracks)
                        {
                            // Keeps the new number past every known track. For example, with 3
                            // tracks and m_track_no at 2, the increment gives 3, which is then
                            // moved to 4.
                            if (m_tracks.Count >= m_track_no)
                                m_track_no = m_tracks.Count + 1;        // trouble! (this shouldn't happen)
                        }
                        StoreRecordingState(false);
                        m_disk_mon.EstimateTimeRemaining = true;
                    }
                    else
                    {
                        m_record_reason = RecordReasonEnum.eUndefined;
                        m_disk_mon.EstimateTimeRemaining = false;
                    }
                    NotifyPropertyChanged("Recording");
                }
            }
        }

        /// <summary>
        /// Does nothing while already recording, so the reason from the first start is kept for the
        /// whole recording.
        /// </summary>
        public void Record(RecordReasonEnum reason)
        {
            if (!Recording)
            {
                m_record_reason = reason;
                Recording = true;
            }
        }

        public int TrackNo
        {
            get { return m_track_no; }
        }

        public double TotalSecondsRecorded
        {
            get { return m_total_seconds_recorded; }
        }

        /// <summary>
        /// Whole seconds for display, so the UI is notified only when the floored value changes,
        /// not on every fractional update.
        /// </summary>
        public Int64 TotalTimeRecorded_UI
        {
            get { return (Int64)Math.Floor(m_total_seconds_recorded); }
        }

        public double CurrentTrackDuration
        {
            get { return m_current_track_duration; }
        }

        /// <summary>
        /// The first timecode of a track whose index lies past the list closes the previous track
        /// into the finished sum, adds the new track and fires the started callback. Later
        /// timecodes only move the current track's end.
        /// </summary>
        public void RecordingUpdate(int track_no, double timecode)
        {
            int index = track_no - 1;
            // For example, with 2 tracks, track_no 3 gives index 2, so a new track starts;
            // track_no 2 gives index 1 and extends the last track.
            if (index >= m_tracks.Count)
            {
                if (0 < m_tracks.Count)
                {
                    // record previous duration
                    m_track_duration_sum += m_tracks[m_tracks.Count - 1].TimecodeEnd - m_tracks[m_tracks.Count - 1].TimecodeStart;
                }
                lock (m_tracks)
                {
                    // Fills gaps with empty tracks so the new track lands at index track_no minus
                    // one.
                    while (index > m_tracks.Count)      // pad with empty tracks if necessary (this shouldn't happen)
                        m_tracks.Add(new RecordedTrack());
                    m_tracks.Add(new RecordedTrack(timecode, timecode));
                }
                if (m_started_record_cb != null)      // notify replay subscribers
                    m_started_record_cb(track_no, timecode, m_record_reason);
            }
            else    // continue to update VOD for current track
                m_tracks[m_tracks.Count - 1].UpdateEnd(timecode);   // no lock decessary, only writer and reader

            // calculate total duration for recorded tracks
            double total_seconds_recorded = m_track_duration_sum + (timecode - m_tracks[index].TimecodeStart);
            // Total equals the finished sum plus the live length of this track. For example, a sum
            // of 300 and a track started at 1000 with timecode 1010 gives 310. The duration
            // notifications are raised only when the total changes.
            if (total_seconds_recorded != m_total_seconds_recorded)
            {
                Int64 old_total_time_recorded = TotalTimeRecorded_UI;
                m_total_seconds_recorded = total_seconds_recorded;
                NotifyPropertyChanged("TotalSecondsRecorded");
                if (old_total_time_recorded != TotalTimeRecorded_UI)
                    NotifyPropertyChanged("TotalTimeRecorded_UI");

                // calculate current track duration for recorded tracks
                double current_track_duration = (timecode - m_tracks[index].TimecodeStart);
                if (CurrentTrackDuration != current_track_duration)
                {
                    m_current_track_duration = current_track_duration;
                    NotifyPropertyChanged("CurrentTrackDuration");
                }
            }
        }

        // get last track recording status, used to restart a recording, and for replay
        public void GetRecordingStatus(out int track_no, out double start_timecode, out double current_timecode)
        {
            // With no tracks it reports track 0 and zero timecodes. Otherwise it reports the last
            // track, whose number equals the track count.
            track_no = 0;
            current_timecode = start_timecode = 0;
            if (0 < m_tracks.Count)
            {
                lock (m_tracks)
                {
                    track_no = m_tracks.Count;
                    start_timecode = m_tracks[track_no - 1].TimecodeStart;
                    m_tracks[track_no - 1].GetCurrentTime(out current_timecode);
                }
            }
        }

        public int ActiveOutput
        {
            get { return m_active_output; }
            set
            {
                // Raises ActiveOutputChanged, then sends the new index as the current_program
                // shortcut state before notifying bindings.
                if (value != m_active_output)
                {
                    m_active_output = value;
            if (ActiveOutputChanged != null)
                ActiveOutputChanged(this, m_active_output);

                    // currently there is only one program output
                    Shortcuts.GetShortcuts().SetAndSendState("current_program", m_active_output);

                    NotifyPropertyChanged("ActiveOutput");
                }
            }
        }

        public AutoTransitionParams AutoTransParams
        {
            get { return m_auto_transition_params; }
        }

        public FaderData FaderToBlack
        {
            get { return m_faderToBlack; }
        }

        /// <summary>
        /// Only stores and notifies; this class does not act on the value.
        /// </summary>
        public bool SynchronizedOutputs
        {
            get { return m_b_synchronized_outputs; }
            set
            {
                if (value != m_b_synchronized_outputs)
                {
                    m_b_synchronized_outputs = value;
                    NotifyPropertyChanged("SynchronizedOutputs");
                }
            }
        }

        /// <summary>
        /// Returns null for an out-of-range index instead of throwing, so callers must check the
        /// result.
        /// </summary>
        public OutputModel Output(int idx)
        {
            if ((idx < 0) || (idx >= m_outputs.Length))
            {
                return null;
            }

            return m_outputs[idx];
        }

        public OutputModel[] OutputModels
        {
            get { return m_outputs; }
        }

        public Overlays GetOverlays()
        {
            return m_overlays;
        }
        public FrameBuffers GetFrameBuffers()
        {
            return m_frameBuffers;
        }

        public OutputModel.ConnectionType AuxAnalogConnection
        {
            get { return m_aux_analog_connection; }
            set
            {
                if (value != m_aux_analog_connection)
                {
                    m_aux_analog_connection = value;
                    NotifyPropertyChanged("AuxAnalogConnection");
                }
            }
        }

        public bool HWOut_FailsafeEnabled
        {
            get { return m_HWOut_FailsafeEnabled; }
            set
            {
                if (value != m_HWOut_FailsafeEnabled)
                {
                    m_HWOut_FailsafeEnabled = value;
                    NotifyPropertyChanged("HWOut_FailsafeEnabled");
                }
            }
        }

        public ObservableCollection<ClipsModel> Clips
        {
            get { return m_clips_collection; }
        }
        public ObservableCollection<PlaylistModel> Playlists
        {
            get { return m_playlist_collection; }
        }
        public ObservableCollection<MusicFileModel> MusicFiles
        {
            get { return m_music_collection; }
        }
        public ObservableCollection<Tags> TagsCollection
        {
            get { return m_tags_collection; }
        }

        public Dictionary<string, PreviewWindowModel> PreviewWindowModels
        {
            get { return m_PreviewWindowModels; }
        }

        public List<List<string>> RecordPaths
        {
            get { return m_RecordPaths; }
        }

        public CaptureStillModel CaptureStill
        {
            get { return m_CaptureStillModel; }
        }

        public Framework.UI.Video.CombInputSettings SwitcherInputSettings
        {
            get { return m_SwitcherInputSettings; }
        }

        public Framework.UI.Video.Timecode.Configuration TimecodeConfiguration
        {
            get { return m_TimecodeConfiguration; }
        }

        public Framework.UI.Video.Switcher.InputPriority.InputPriority SwitcherInputPriority
        {
            get { return m_SwitcherInputPriority; }
        }

        public Framework.UI.Video.Network.Output.Configuration NetworkOutputConfiguration
        {
            get { return m_NetworkOutputConfiguration; }
        }

        public Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings SwitcherDisplaySettings
        {
            get { return m_SwitcherDisplaySettings; }
        }

        public Framework.UI.Video.Switcher.PlaybackSettings.PlaybackSettings SwitcherPlaybackSettings
        {
            get { return m_SwitcherPlaybackSettings; }
        }

        public Framework.UI.Video.AutoColor.Configuration AutoColorSettings
        {
            get { return m_AutoColorSettings; }
        }

        public Framework.UI.Video.AudioMixer.VuMeters VuMeterSettings
        {
            get { return m_VUMeterSettings; }
        }

        public Framework.UI.Video.WebServer.TimeCodeConfiguration TimeCodeSettings
        {
            get { return m_TimeCodeSettings; }
        }

        public FrameWork.Communication4.CLR.StateData<FrameWork.Data.Launcher.configuration.Builder> LauncherFc4
        {
            get { return m_LauncherFc4; }
        }

        public Framework.UI.Video.External.OutputSettings ExternalOutputDevices
        {
            get { return m_ExternalOutputDevices; }
        }

        public Framework.UI.Video.Launcher.DefinedConstant Constants { get; private set; }

        public List<Framework.UI.Video.Network.Output.Output> NetoutCleanOutputs
        {
            get { return m_NetoutCleanOutputs; }
        }

        public List<Framework.UI.Video.Network.Output.Output> NetoutDirtyOutputs
        {
            get { return m_NetoutDirtyOutputs; }
        }
        public List<Framework.UI.Video.Network.Output.Output> NetoutHwInputs
        {
            get { return m_NetoutHwInputs; }
        }

        /// <summary>
        /// Always stores the new value, but bindings are told only when the audiomixer routing
        /// feature setting reads "true".
        /// </summary>
        public int HeadPhoneSource
        {
            get
            {
                return _HeadPhoneSource;
            }
            set
            {
                if (_HeadPhoneSource == value)
                    return;
                _HeadPhoneSource = value;
                if (FrameWork.Versions.CLR.Access.Setting(@"/features/audiomixer_routing")
                 .Equals("true"))
                    NotifyPropertyChanged("HeadPhoneSource");
            }
        }

        /// <summary>
        /// Creates each shared settings object only if it is still null, so repeated calls or
        /// several instances reuse the first ones.
        /// </summary>
        public void CreateSettings()
        {
            if (m_SwitcherInputSettings == null)
            {
                m_SwitcherInputSettings = new Framework.UI.Video.CombInputSettings("Switcher.input_settings", "Switcher.input_settings.UI");
            }
            if (m_SwitcherDisplaySettings == null)
            {
                m_SwitcherDisplaySettings = new Framework.UI.Video.Switcher.DisplaySettings.DisplaySettings("Switcher.display_settings", "Switcher.display_settings.UI");
            }
            if (m_SwitcherPlaybackSettings == null)
            {
                m_SwitcherPlaybackSettings = new Framework.UI.Video.Switcher.PlaybackSettings.PlaybackSettings("Switcher.playback_settings", "Switcher.playback_settings.UI");
            }
            if (m_AutoColorSettings == null)
            {
                m_AutoColorSettings = new Framework.UI.Video.AutoColor.Configuration("AutoColor.configuration");
            }
            if (m_VUMeterSettings == null)
            {
                m_VUMeterSettings = new Framework.UI.Video.AudioMixer.VuMeters("AudioMixer.vu_meters_raw");
            }
            if (m_TimecodeConfiguration == null)
            {
                m_TimecodeConfiguration = new Framework.UI.Video.Timecode.Configuration("Timecode.input_configuration");
            }
            if (m_TimeCodeSettings == null)
            {
                m_TimeCodeSettings = new Framework.UI.Video.WebServer.TimeCodeConfiguration("TimeCode.configuration");
            }
            if (m_SwitcherInputPriority == null)
            {
                m_SwitcherInputPriority = new Framework.UI.Video.Switcher.InputPriority.InputPriority("Switcher.input_priority");
            }
            if (m_ExternalOutputDevices == null)
            {
                m_ExternalOutputDevices = new Framework.UI.Video.External.OutputSettings("ext.output");//as data exchange with FC3.
            }

            // Attaches the change handler and runs it once at once, so the default audio
            // destination is applied without waiting for the first data change. Each call attaches
            // the handler again.
            if (m_ExternalOutputDevices != null)
            {
                m_ExternalOutputDevices.DataChanged += this.OnExternalOutputDevicesFC4Changed;
                this.OnExternalOutputDevicesFC4Changed(m_ExternalOutputDevices, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each music file writes into its own music_file element, and LoadMusicTrack reads them
        /// back in the same order.
        /// </summary>
        void SaveMusicTrack(Components.UI.Config.Config2.Show show, XElement parent)
        {
            XElement music_list_xml = new XElement("music_collection");
            foreach (var musicfile_model in m_music_collection)
            {
                var track_xml = new XElement("music_file");
                musicfile_model.Store(show, track_xml);
                music_list_xml.Add(track_xml);
            }
            parent.Add(music_list_xml);
        }

        void SaveCaptureStill(Components.UI.Config.Config2.Show show, XElement parent)
        {
            XElement capturestill_list_xml = new XElement("capture_still");
            CaptureStill.Store(show, capturestill_list_xml);
            parent.Add(capturestill_list_xml);
        }

        /// <summary>
        /// Writes one element per output that has a DSK. LoadDskInfo matches elements to outputs by
        /// position.
        /// </summary>
        void SaveDskInfo(XElement parent)
        {
            var dskInfo_xml_list = new XElement("dsk_collection");
            var overlays = GetOverlays();
            for (int i = 0; i < this.NumOutputs; ++i)
            {
                var dsk_model = overlays.GetDSKOnOutput(i);
                if (dsk_model != null)
                {
                    dsk_model.Store(dskInfo_xml_list);
                }
            }

            parent.Add(dskInfo_xml_list);
        }
        /// <summary>
        /// Math.Min(0, Count) is 0 here, so the first tag list saves the whole collection. Tag
        /// styles are included only when EnableTagging2023 is on.
        /// </summary>
        void SaveTagsInfo()
        {
            if (m_tags_collection.Count == 0)
                return;
            var tagsID = Math.Min(0, TagsCollection.Count);
            MainWindow main = System.Windows.Application.Current.MainWindow as MainWindow;
            if (tagsID >= 0)
            {
                // Bug 13204: support multipley suite of tags, then save the style to the json
                m_tags_collection[tagsID].SaveToDisk(TagsCollection, (main != null && main.EnableTagging2023) ? TagStyles : null);
            }
        }

        /// <summary>
        /// Writes the main bucket: connection type as 1 for eYC and 0 otherwise, failsafe flag,
        /// collection counts, auto-transition parameters, music files, still capture and DSK state.
        /// LoadBucket reads the same attribute names.
        /// </summary>
        public void SaveBucket()
        {
            if (m_the_show == null)
                return;
            XElement xml = new XElement("main");
            xml.SetAttributeValue("aux_analog_connection", AuxAnalogConnection == OutputModel.ConnectionType.eYC ? 1 : 0);
            xml.SetAttributeValue("failsafe_enabled", HWOut_FailsafeEnabled);
            // The counts let LoadBucket recreate the same number of collections before each is
            // loaded by index.
            xml.SetAttributeValue("num_clip_collections", m_clips_collection.Count);
            xml.SetAttributeValue("num_playlist_collections", m_playlist_collection.Count);
            xml.SetAttributeValue("num_taglist_collections", m_tags_collection.Count);
            m_auto_transition_params.Serialize(xml);
            this.SaveMusicTrack(m_the_show, xml);
            this.SaveCaptureStill(m_the_show, xml);
            this.SaveDskInfo(xml);
            m_the_show.SaveState("Bucket", xml);
        }

        /// <summary>
        /// Runs before a new file is inserted and removes the oldest unreferenced files only when
        /// there are at least 5. For example, 7 unreferenced files lose their 5 oldest and keep 2.
        /// </summary>
        private void TrimMusicFiles()
        {
            var noReference = this.MusicFiles.Where(musicFile => musicFile.ReferenceCount == 0).OrderBy(musicFile => musicFile.TimeStamp).ToArray();
            if (noReference.Length < 5)
            {
                return;
            }
            for (int i = 0, j = Math.Min(5, noReference.Length); i < j; i++)
            {
                this.MusicFiles.Remove(noReference[i]);
            }
        }

        /// <summary>
        /// Finds a file by path, ignoring case, or creates one. While serializing, new files are
        /// appended in load order with no trimming; otherwise old unused files are trimmed and the
        /// new one goes to the front.
        /// </summary>
        public MusicFileModel GetMusicFileModel(String filePath,bool serializing)
        {
            MusicFileModel toLoad = null;
            foreach (var music in MusicFiles)
            {
                if (music.Path.Equals(filePath, StringComparison.OrdinalIgnoreCase))
                {
                    toLoad = music;
                    break;
                }
            }
            if (toLoad == null)
            {
                toLoad = new MusicFileModel(filePath);
                if (serializing)
                {
                    MusicFiles.Add(toLoad);
                }
                else
                {
                    TrimMusicFiles();
                    MusicFiles.Insert(0, toLoad);
                }
            }
            return toLoad;
        }

        /// <summary>
        /// Adds to the existing collection without clearing it, so it relies on being called once
        /// per load.
        /// </summary>
        void LoadMusicTrack(Components.UI.Config.Config2.Show show, XElement parent)
        {
            XElement music_list_xml = parent.Element("music_collection");
            if (music_list_xml == null)
                return;
            foreach (var track_xml in music_list_xml.Elements())
            {
                MusicFileModel musicfile_model = new MusicFileModel();
                musicfile_model.Restore(show, track_xml);
                m_music_collection.Add(musicfile_model);
            }
        }

        void LoadCaptureStill(Components.UI.Config.Config2.Show show, XElement parent)
        {
            XElement capturestill_xml = parent.Element("capture_still");
            if (capturestill_xml == null)
                return;
            m_CaptureStillModel.Restore(show, capturestill_xml);
        }

        /// <summary>
        /// The i-th dsk element restores the DSK of output i. Reading stops when the elements run
        /// out, and outputs without a DSK skip their element.
        /// </summary>
        void LoadDskInfo(XElement parent)
        {
            XElement dsk_info_list_xml = parent.Element("dsk_collection");
            if (dsk_info_list_xml == null)
                return;
            var dsk_infos = dsk_info_list_xml.Elements("dsk").ToArray();
            if (dsk_infos == null)
                return;
            for (int i = 0; i < this.NumOutputs; ++i)
            {
                if (dsk_infos.Length <= i)
                    return;
                var dsk_model = this.GetOverlays().GetDSKOnOutput(i);
                if (dsk_model != null)
                {
                    dsk_model.Restore(dsk_infos[i]);
                }
            }
        }
        /// <summary>
        /// Looks for TagsStyles.json in the session folder of each drive and uses the first one
        /// found. The styles are applied on the UI thread because they change grid columns and
        /// brushes.
        /// </summary>
        void LoadTagStyles(Components.UI.Config.Config2.Show show)
        {
            List<List<MainWindow.TagData>> tagStyles;
            

            MainWindow mw = System.Windows.Application.Current.MainWindow as MainWindow;
            if (mw == null)
                return;
            string path = string.Empty;
            bool isFindTagsStyleFileInDefaultDrive = false;
            for (int i = 0; i < show.DriveCount; ++i)
            {
                string sessionPath = show.GetSessionPathOnDrive(i);
                if (string.IsNullOrEmpty(sessionPath) == false)
                {
                    isFindTagsStyleFileInDefaultDrive = File.Exists(Path.Combine(sessionPath, @"TagsStyles.json"));
                    if (isFindTagsStyleFileInDefaultDrive == true)
                    {
                        path = Path.Combine(sessionPath, @"TagsStyles.json");
                        break;
                    }
                }
            }

            if (isFindTagsStyleFileInDefaultDrive == true && string.IsNullOrEmpty(path) == false)
            {
                // The empty catch covers opening, parsing and queuing the update, so a missing or
                // bad file leaves the styles unchanged. The queued action runs later, outside this
                // try.
                try
                {
                    using (Stream fileAccessor = File.OpenRead(path))
                    {
                        tagStyles = null;
                        using (StreamReader reader = new StreamReader(fileAccessor))
                        using (var jsonReader = new JsonTextReader(reader))
                        {
                            var serializer = new JsonSerializer();
                            tagStyles = serializer
                                .Deserialize<List<List<MainWindow.TagData>>>(jsonReader);
                        }
                        if (tagStyles != null && tagStyles.Count > 0)
                        {
                            mw .Dispatcher.BeginInvoke(new Action(() => {
                                for (int suiteID = 0; suiteID < tagStyles.Count && suiteID < mw.TagsDataTables.Count; ++suiteID)
                                {
                                    // Each style suite maps onto a table of 10 tags per row. The
                                    // tag limit is the row count times 10, and extra saved tags
                                    // are ignored.
                                    for(int tagID = 0; tagID < tagStyles[suiteID].Count && tagID < (mw.TagsDataTables[suiteID].Rows.Count * 10); ++tagID)
                                    {
                                        MainWindow.TagData td = tagStyles[suiteID][tagID];
                                        // For example, tag 23 is row 2, column 3. Only cells
                                        // already holding a TagData are restyled.
                                        MainWindow.TagData tagDatae = mw.TagsDataTables[suiteID].Rows[tagID / 10].ItemArray[tagID % 10] as MainWindow.TagData;
                                        if(tagDatae != null)
                                        {
                                            // Only the first NO_TAGS_COL tags carry column widths,
                                            // stored as star widths per suite.
                                            if (tagID < Tags.NO_TAGS_COL)
                                                MainWindow.TagsDataGridColumnWidthInfo[suiteID][tagID] = new DataGridLength(td.ColumnWidthForCerial, DataGridLengthUnitType.Star);
                                            tagDatae.TextColor = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(td.TextColorStr)));
                                            tagDatae.BgColor = new SolidColorBrush((Color)(ColorConverter.ConvertFromString(td.BgColorStr)));
                                            tagDatae.TextDecoration = td.Underline ? System.Windows.TextDecorations.Underline : new System.Windows.TextDecorationCollection ();
                                            tagDatae.FontSize = td.FontSize;
                                            tagDatae.FontStyle = td.FontStyle;
                                            tagDatae.FontWeight = td.FontWeight;
                                            tagDatae.Height = td.Height;
                                            tagDatae.HorizontalTextAlignment = td.HorizontalTextAlignment;
                                            tagDatae.VerticalTextAlignment = td.VerticalTextAlignment;
                                        }
                                    }
                                }
                                // Applies the widths of the currently shown tag list's suite to
                                // the live grid, limited by the stored widths and the grid's
                                // columns.
                                var index = this.TagsCollection.IndexOf(mw.CurrentTag);
                                if(index >= 0 && index < MainWindow.TagsDataGridColumnWidthInfo.Count)
                                {
                                    for (int i = 0; i < Tags.NO_TAGS_COL && i < MainWindow.TagsDataGridColumnWidthInfo[index].Length && i < mw.TagsDataGrid.Columns.Count; ++i)
                                    {
                                        mw.TagsDataGrid.Columns[i].Width = MainWindow.TagsDataGridColumnWidthInfo[index][i];
                                    }
                                }
                            }));
                        }
                    }
                }
                catch
                {

                }
            }
        }
        /// <summary>
        /// First asks the first tag list to load the whole collection. If that reports nothing
        /// loaded, each list loads itself by its own ID. Styles load only when EnableTagging2023 is
        /// on.
        /// </summary>
        void LoadTagsInfo(Components.UI.Config.Config2.Show show)
        {
            if (m_tags_collection.Count == 0)
                return;
            bool hasLoadInformationFromDB = false; ;
            var tagsID = Math.Min(0, TagsCollection.Count);
            if(tagsID >= 0)
                hasLoadInformationFromDB = m_tags_collection[tagsID].LoadFromDisk(show, TagsCollection);
            if(hasLoadInformationFromDB == false)
            {
                for (int i = 0; i < m_tags_collection.Count; i++)
                    m_tags_collection[i].LoadFromDisk(show, String.Format(TaglistIDFormat, i));
            }

            MainWindow mw = System.Windows.Application.Current.MainWindow as MainWindow;
            if(mw != null && mw.EnableTagging2023)
            {
                this.LoadTagStyles(show);
            }
        }

        /// <summary>
        /// Must run before the per-collection loads in Restore, since it creates the collections. A
        /// missing bucket falls back to the constructor defaults.
        /// </summary>
        public void LoadBucket(Components.UI.Config.Config2.Show show)
        {
            if (show == null)
                return;
            XElement xml = show.LoadState("Bucket");
            if (xml == null)
            {
                InitializeCollections(m_def_no_clip_collections, m_def_no_playlist_collections, m_def_no_taglist_collections);
                return;
            }

            // Saved 1 means eYC; any other value, or a missing attribute, means eComponent.
            AuxAnalogConnection = 1 == ((int?)xml.Attribute("aux_analog_connection") ?? 0) ? OutputModel.ConnectionType.eYC : OutputModel.ConnectionType.eComponent;
            HWOut_FailsafeEnabled = (bool?)xml.Attribute("failsafe_enabled") ?? false;
            // States saved without counts use the application's old default collection count.
            int num_clip_collections = (int?)xml.Attribute("num_clip_collections") ?? Modules2.Replay.WPF.App.OldDefaultNumCollections;
            int num_playlist_collections = (int?)xml.Attribute("num_playlist_collections") ?? Modules2.Replay.WPF.App.OldDefaultNumCollections;
            int numTagsCollections = m_def_no_taglist_collections;

            // A saved tag count is raised to at least 1 with EnableTagging2023 on, and to at least
            // the default of 3 otherwise. For example, a saved 2 stays 2 in the first case and
            // becomes 3 in the second.
            if ((xml.Attribute("num_taglist_collections") != null))
            {
                MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                if(mainWindow != null && mainWindow.EnableTagging2023)
                {
                    numTagsCollections = Math.Max((int)xml.Attribute("num_taglist_collections"), 1);
                }
                else
                {
                    numTagsCollections = Math.Max((int)xml.Attribute("num_taglist_collections"), m_def_no_taglist_collections);
                }

            }           

            InitializeCollections(num_clip_collections,
                num_playlist_collections,
                numTagsCollections);

            // These follow InitializeCollections but read from the same bucket element that
            // SaveBucket wrote.
            m_auto_transition_params.Deserialize(xml);
            this.LoadMusicTrack(show, xml);
            this.LoadCaptureStill(show, xml);
            this.LoadDskInfo(xml);
        }

        public int NumInputs
        {
            get { return m_NumInputs; }
        }
        /// <summary>
        /// Derived from the output array, so it always matches the outputs created in the
        /// constructor.
        /// </summary>
        public int NumOutputs
        {
            get { return m_outputs.Length; }
        }
        public int TimeCodeInputNum
        {
            get { return m_TimeCodeInputNum; }
        }

        public event EventHandler<int> ActiveOutputChanged;

        public int PlaylistUI_GridHeight
        {
            get { return m_PlaylistUI_GridHeight; }
            set
            {
                m_PlaylistUI_GridHeight = value;
                NotifyPropertyChanged("PlaylistUI_GridHeight");
            }
        }

        public int PlaylistUI_TabHeight
        {
            get { return m_PlaylistUI_TabHeight; }
            set
            {
                m_PlaylistUI_TabHeight = value;
                NotifyPropertyChanged("PlaylistUI_TabHeight");
            }
        }

        public VerticalAlignment PlaylistUI_TabVertAlignment
        {
            get { return m_PlaylistUI_TabVertAlignment; }
            set
            {
                m_PlaylistUI_TabVertAlignment = value;
                NotifyPropertyChanged("PlaylistUI_TabVertAlignment");
            }
        }

        public bool OutPointPaddingEnabled
        {
            get
            {
                return this.m_out_point_padding_enabled;
            }
            set
            {
                if (this.m_out_point_padding_enabled == value)
                {
                    return;
                }
                this.m_out_point_padding_enabled = value;
                NotifyPropertyChanged("OutPointPaddingEnabled");
            }
        }

        /// <summary>
        /// Setting the padding also sets the enabled flag from it: 0 or a negative value disables
        /// padding and any positive value enables it.
        /// </summary>
        public double OutPointPadding
        {
            get
            {
                return this.m_out_point_padding;
            }
            set
            {
                if (this.m_out_point_padding == value)
                {
                    return;
                }
                this.m_out_point_padding = value;
                this.OutPointPaddingEnabled = this.m_out_point_padding > 0;
                NotifyPropertyChanged("OutPointPadding");
            }
        }

        /// <summary>
        /// Handles a nested menu: the clicked item's Tag holds a machine name and a playlist name
        /// separated by a space, and the grandparent item's Tag holds the target index as an int.
        /// Any missing level stops quietly.
        /// </summary>
        public void SharedPlaylistLoadRequest(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem mi_child = (sender as System.Windows.Controls.MenuItem);
            if (mi_child == null || mi_child.Tag == null)
                return;
            string path = mi_child.Tag as string;
            if (path == null)
                return;

            System.Windows.Controls.MenuItem miMachine = mi_child.Parent as System.Windows.Controls.MenuItem;
            if (miMachine == null)
                return;

            System.Windows.Controls.MenuItem miIndex = miMachine.Parent as System.Windows.Controls.MenuItem;
            if (miIndex == null)
                return;

            int index;
            Object tag = miIndex.Tag;

            if (tag is Int32)
                index = (Int32)tag;
            else
                return;           

            // Splits at the first space, so only the machine name must be free of spaces. For
            // example, "AB list 1" gives machine "AB" and playlist "list 1".
            int nameEndIndex = path.IndexOf(" ");

            // The space must be past index 1, so a machine name of at least two characters is
            // required before the import shortcut fires.
            if (nameEndIndex > 1)
            {
                var args = new ShortcutEventArgs();
                args.ShortcutName = string.Format("import_shared_playlist");
                args.SetValue("index", index.ToString());
                args.SetValue("machine", path.Substring(0, nameEndIndex));
                args.SetValue("playlist", path.Substring(nameEndIndex + 1));
                Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
            }

        }

        /// <summary>
        /// Clips without a path are skipped. Each clip's keyframes are copied into new objects tied
        /// to the new playlist item.
        /// </summary>
        public void AddSharedPlaylist(PlaylistModel playlist, System.Collections.Generic.List<SharedPlaylistClip> shared_list)
        {
            foreach (SharedPlaylistClip clip in shared_list)
            {
                if (clip.Path != null)
                {
                    PlayListItem pli = new PlayListItem(clip.Path, clip.FrameRate, clip.Id, clip.Name, clip.StartTime, clip.EndTime, clip.InTime, clip.OutTime);

                    if (clip.Keyframes != null)
                    {
                        foreach (Components.UI.DDR.PtzValue kfr in clip.Keyframes)
                        {
                            pli.AddKeyframe(new PtzKeyframe(new PtzValue(kfr.Pan, kfr.Tilt, kfr.Zoom, kfr.RealTimecode, kfr.Timecode), kfr.Timecode, pli));
                        }
                    }

                    // Invoke blocks until the UI thread has added the item, so items arrive in the
                    // shared list's order even when called from a background thread.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                    {
                        playlist.Add(pli);
                    }));
                }
            }
        }
    }
}
