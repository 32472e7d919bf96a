/*
 * Holds an ordered list of playlist items and keeps each item's EndTime as a running total of
 * durations, so the last item's EndTime is the playlist length. Every insert, move, remove or
 * replace goes through the overridden collection hooks, which recompute end times from the first
 * affected index and then raise PlaylistUpdated. The list, its name and its music track are stored
 * as XML state in a Show under a serialize id. LoadFromDisk records that show and id, and later
 * SaveToDisk and RemoveFromDisk calls use them. Clip imports are handed to an ImportController
 * created on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;

using Components.UI.Config;
using Components.UI.Config.Config2;
using Components.UI.FileBrowsers;
using Components.UI.Ext;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Binary serialization keeps the name, id and music track fields. The import controller, show,
    /// serialize id and both event handler fields are marked NonSerialized and are null after
    /// deserialization.
    /// </summary>
    [Serializable]
    public class PlaylistModel
        :
        PlayableCollection<PlayListItem>,
        INotifyPropertyChanged
    {
        /// <summary>
        /// An empty propertyName, the default, conventionally tells WPF bindings that all
        /// properties changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #region DataMembers

        private String       m_name;
        private Int32        m_id;
        /// <summary>
        /// Any property change on this track marks the playlist Modified; every constructor
        /// subscribes that handler.
        /// </summary>
        private MusicTrackModel m_music_track;
        bool                    m_is_music_track_changing;

        #endregion

        [NonSerialized()]
        private ImportController m_controller;

        [NonSerialized()]
        private EventHandler m_playlistEvent;

        [NonSerialized()]
        private Show m_show;

        /// <summary>
        /// Key passed to the Show's LoadState, SaveState and RemoveState calls, and also used as
        /// the EDL file name.
        /// </summary>
        [NonSerialized()]
        private String m_serialize_id;

        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

        #region Construction

        /// <summary>
        /// Every constructor creates its own MusicTrackModel, hooks its changes and seeds the play
        /// state indicators. Only the four-argument form sets the show, and a show already set
        /// makes a later LoadFromDisk return false.
        /// </summary>
        public PlaylistModel()
        {
            m_name = "Untitled";
            m_music_track = new MusicTrackModel();
            m_music_track.PropertyChanged += OnMusicTrackPropertyChanged;
            InitPlayStateIndicators();
        }

        public PlaylistModel(String name)
        {
            m_name = name;
            m_music_track = new MusicTrackModel();
            m_music_track.PropertyChanged += OnMusicTrackPropertyChanged;
            InitPlayStateIndicators();
        }

        public PlaylistModel(
            String     name,
            Int32      id)
        {
            m_name    = name;
            m_id      = id;
            m_music_track = new MusicTrackModel();
            m_music_track.PropertyChanged += OnMusicTrackPropertyChanged;
            InitPlayStateIndicators();
        }

        public PlaylistModel(
            String     name,
            Int32      id,
            Show  show,
            String     serialize_id)
        {
            m_name          = name;
            m_id            = id;
            m_show          = show;
            m_serialize_id  = serialize_id;
            m_music_track = new MusicTrackModel();
            m_music_track.PropertyChanged += OnMusicTrackPropertyChanged;
            InitPlayStateIndicators();
        }

        ~PlaylistModel()
        {
            m_controller = null;
        }
        #endregion

        #region Events

        /// <summary>
        /// Handlers are called with null EventArgs after each insert, move, remove or replace, once
        /// end times have been recomputed.
        /// </summary>
        public event EventHandler PlaylistUpdated
        {
            add    { m_playlistEvent += value; }
            remove { m_playlistEvent -= value; }
        }

        #endregion

        #region Overrides from PlayableCollection

        /// <summary>
        /// Parent is set before insertion, then end times are recomputed from the new position,
        /// since every later item moves back by the new item's duration.
        /// </summary>
        protected override void InsertItem(int index, PlayListItem item)
        {
            item.Parent = this;
            base.InsertItem(index, item);

            UpdateEndsAt(index);
            if (m_playlistEvent != null)
                m_playlistEvent(this, null);
        }

        /// <summary>
        /// Every item between the old and new positions changes place, so end times are recomputed
        /// from the lower index; a move from 4 to 1 recomputes from 1.
        /// </summary>
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);

            int start_idx = Math.Min(oldIndex, newIndex);
            UpdateEndsAt(start_idx);
            if (m_playlistEvent != null)
                m_playlistEvent(this, null);
        }

        /// <summary>
        /// After removal, index points at the item that followed the removed one. Removing the last
        /// item makes index equal Count, and UpdateEndsAt then does nothing.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);

            UpdateEndsAt(index);
            if (m_playlistEvent != null)
                m_playlistEvent(this, null);
        }


        /// <summary>
        /// The replacement may have a different duration, so end times from index onward are
        /// recomputed.
        /// </summary>
        protected override void SetItem(int index, PlayListItem item)
        {
            base.SetItem(index, item);

            UpdateEndsAt(index);
            if (m_playlistEvent != null)
                m_playlistEvent(this, null);
        }

        #endregion

        #region Properties

        /// <summary>
        /// This setter and the ID setter raise PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public String Name
        {
            set
            {
                if (m_name != value)
                {
                    m_name = value;
                    OnPropertyChanged("Name");
                }

            }
            get
            {
                return m_name;
            }
        }

        public Int32 ID
        {
            set
            {
                if (m_id != value)
                {
                    m_id = value;
                    OnPropertyChanged("ID");
                }
            }
            get
            {
                return m_id;
            }
        }

        public MusicTrackModel MusicTrack
        {
            get => m_music_track;
        }

        public bool IsMusicTrackChanging
        {
            get => m_is_music_track_changing;
            set => m_is_music_track_changing = value;
        }

        #endregion

        /// <summary>
        /// Calculates the sum of all the item durations.
        /// </summary>
        public Double GetDuration()
        {
            if (0 >= this.Count)
                return 0.0;

            // Because EndTime is cumulative, the last item's EndTime equals the total; an empty
            // list gives 0.0.
            return this.Items[this.Count - 1].EndTime;
        }

        /// <summary>
        /// Updates the end time for all items from idx and beyond.
        /// </summary>
        public void UpdateEndsAt(int start_idx)
        {
            if (start_idx >= this.Count)
                return;

            // Starts from the preceding item's EndTime, or 0.0 at the head, so items before
            // start_idx must already be correct.
            double previous = 0.0;
            if (start_idx > 0)
                previous = this.Items[start_idx - 1].EndTime;

            for(int i = start_idx; i < this.Count; i++)
            {
                var item    = this.Items[i];
                // Example: durations 2, 3 and 5 give end times 2, 5 and 10. A call with start_idx
                // 1 starts from 2 and rewrites only the 5 and the 10.
                item.EndTime = previous + item.GetDuration();
                previous     = item.EndTime;
            }
        }


        /// <summary>
        /// Updates the in time of the numbered item, if it exists.
        /// </summary>
        public void UpdateIn(int idx, Double in_timecode, bool b_signal_param_set)
        {
            // Only indexes at or past Count are ignored. The item's new in point may change its
            // duration, so end times from idx onward are recomputed.
            if(idx >= this.Count)
                return;
            
            this.Items[idx].UpdateIn(in_timecode, b_signal_param_set);
            UpdateEndsAt(idx);
        }

        /// <summary>
        /// Updates the out time of the numbered item, if it exists.
        /// </summary>
        public void UpdateOut(int idx, Double out_timecode, bool b_signal_param_set)
        {
            // Same guard and recomputation as UpdateIn, applied to the item's out point.
            if(idx >= this.Count)
                return;

            this.Items[idx].UpdateOut(out_timecode, b_signal_param_set );
            UpdateEndsAt(idx);
        }

        public void import_clips( System.Collections.ArrayList paths, bool boostAudioLevel)
        {
            // The controller is created on the first import and reused by all three overloads.
            if(m_controller is null)
                m_controller = new ImportController(this);

            m_controller.import_clips(paths, boostAudioLevel);
        }

        public void import_clips(List<FileBrowserHelper.Asset> assets, bool boostAudioLevel)
        {
            if (m_controller is null)
                m_controller = new ImportController(this);

            m_controller.import_clips(assets, boostAudioLevel);
        }

        public void import_clips( System.Collections.ArrayList paths, Double in_timecode, bool boostAudioLevel)
        {
            if(m_controller is null)
                m_controller = new ImportController(this); 

            m_controller.import_clips( paths, in_timecode, boostAudioLevel);
        }

        /// <summary>
        /// Every constructor calls this, so IsOnOutput starts with two false entries.
        /// </summary>
        private void InitPlayStateIndicators()
        {
            for (int i = 0; i < 2; i++)
                IsOnOutput.Add(false);
        }
        #region Save & Restore

        public bool LoadFromDisk(Show show, String serialize_id, MainModel mainModel)
        {
            // A playlist already bound to a show, by an earlier load or by the four-argument
            // constructor, is not reloaded.
            if(m_show is not null)
                return false;

            // First load the camera state image masks from file.
            uint camstate_mask = (uint)PlayListItem.GetCameraStateMask(0, show);

            // The show and serialize id are stored before the state is read, so SaveToDisk and
            // RemoveFromDisk use them even when this load returns false.
            m_show          = show;
            m_serialize_id  = serialize_id;

            XElement state  = show.LoadState(serialize_id);
            if(null == state)
                return false;

            string strName = (string)state.Attribute("name");
            // The default name is not copied, so a stored "Untitled" keeps the name given at
            // construction.
            if(strName != "Untitled")
                m_name = strName;

            this.Clear();

            // A missing boost_audio_level attribute counts as true. Because SaveToDisk always
            // writes false, the recorded-audio offset is added to native items only for state that
            // lacks the attribute or has it set to true.
            bool boostAudioLevel = (bool?)state.Attribute("boost_audio_level") ?? true;

            var musicElement = state.Element("music_track");
            if (null != musicElement)
            {
                MusicTrack.Restore(show, musicElement);

                var path = (string)musicElement.Attribute("path");
                if (!string.IsNullOrEmpty(path))
                {
                    // The stored path is converted with ToNativePath before the main model
                    // resolves it to a music file model.
                    MusicTrack.FileModel = mainModel.GetMusicFileModel(show.ToNativePath(path), true);
                }
            }

            foreach (XElement itemElement in state.Elements("playlist_item"))
            {
                PlayListItem item = PlayListItem.Load(show, itemElement);

                if (boostAudioLevel &&
                    item.IsNative)
                {
                    item.AudioVolume += MainModel.RecordedAudioLevelOffset;
                }

                // Add goes through InsertItem, so each loaded item gets its Parent and its
                // EndTime, and raises PlaylistUpdated.
                Add(item);
            }

            return true;
        }

        public bool SaveToDisk(bool saveEdl)
        {
            // Modified is cleared first, even when no show is bound and the method returns false.
            Modified = false;

            if(m_show == null)
                return false;

            XElement state = new XElement("playlist");
            state.SetAttributeValue("name", m_name);
            // Written as false so that LoadFromDisk does not add the recorded-audio offset again
            // when this state is read back.
            state.SetAttributeValue("boost_audio_level", false);

            var musicElement = new XElement("music_track");
            MusicTrack.Store(m_show, musicElement);
            state.Add(musicElement);

            for(int i = 0; i < this.Count; i++)
            {
                XElement itemElement = new XElement("playlist_item");
                this[i].Save(m_show, itemElement);
                state.Add(itemElement);
            }

            if (saveEdl)
            {
                // The EDL file is named after the serialize id inside EdlWriter.EdlDirectory, and
                // it is written before the XML state is saved.
                string filePath = Path.Combine(EdlWriter.EdlDirectory, m_serialize_id + ".edl");
                EdlWriter.Write(m_show, filePath, this);
            }

            // The result reports only whether the show saved the XML state.
            return m_show.SaveState(m_serialize_id, state);
        }

        public void RemoveFromDisk()
        {
            if(m_show == null)
                return;

            m_show.RemoveState(m_serialize_id);
        }

        private void OnMusicTrackPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            Modified = true;
        }
        #endregion

    } // End of class PlaylistModel
} // End of namespace Modules2.Replay.WPF
