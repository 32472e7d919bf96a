/*
 * Holds the state of one replay output for WPF binding: active mode, live camera, clips and
 * playlist backing models, tally flags, matte and analog connection type, raising PropertyChanged
 * on each effective change. Mode and camera changes are also pushed into the shortcut state, so
 * "current_camera" carries the live camera while in live mode and -1 otherwise. LoadFromDisk must
 * succeed in recording a show before SaveToDisk can write anything. It restores saved attributes
 * and parks the saved mode in a separate field, which only ApplyLoadedMode makes active. Music
 * track data from the same XML is applied to the playlist at this output's index in the main
 * model.
 */
using Components.UI.Config;
using Components.UI.Shortcuts;
using Framework.UI.Video;
using System;
using System.ComponentModel;
using System.Xml.Linq;
using static Components.UI.Shortcuts.Shortcuts;
using Config2 = Components.UI.Config.Config2;

namespace Modules2.Replay.WPF
{
    public class OutputModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Declaration order matters: ApplyLoadedMode treats every value after eUndefined as a real
        /// mode.
        /// </summary>
        public enum Mode
        {
            eUndefined, eClips, ePlaylist, eLive, eDelayed
        };

        public OutputVideoPreview CurrentOutput { get; set; }

        private Mode m_active_mode;
        private int m_live_camera = 0;
        /// <summary>
        /// Stays eUndefined, the enum default, until LoadFromDisk parses a saved mode.
        /// </summary>
        private Mode m_loaded_mode;

        private ClipsModel m_clips;
        private PlaylistModel m_playlist;

        private HeadsUpDisplayModel m_hud;
        private Matte m_live_matte = null;
        private ConnectionType m_analog_type = ConnectionType.eComponent;
        private int m_tally_flags = 0;

        private Config2.Show m_show = null;
        private string m_serialize_id = null;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        public event EventHandler<Object> BackingModelChanged;

        public ClipsModel Clips
        {
            get { return m_clips; }

            set
            {
                if (m_clips != value)
                {
                    // Raised before the field is replaced, so handlers receive the new model while
                    // Clips still returns the old one.
                    BackingModelChanged?.Invoke(this, value);
                    m_clips = value;
                    NotifyPropertyChanged("Clips");
                }
            }
        }

        public PlaylistModel Playlist
        {
            get { return m_playlist; }

            set
            {
                if (m_playlist != value)
                {
                    // Same ordering as Clips: handlers see the incoming playlist before the
                    // property switches to it.
                    BackingModelChanged?.Invoke(this, value);
                    m_playlist = value;
                    NotifyPropertyChanged("Playlist");
                }
            }
        }

        public Clip DelayedModeClip { get; set; } = null;

        public Mode ActiveMode
        {
            set
            {
                // Reassigning the current mode returns here, so no shortcut state is resent and no
                // notification fires.
                if (value == m_active_mode) return;
                else m_active_mode = value;

                // Ensure alignment between mode and camera:
                if (m_active_mode == Mode.eLive)
                {
                    GetShortcuts().SetAndSendState("current_camera", m_live_camera);
                    GetShortcuts().SetAndSendState("prev_input_live_sel_num", m_live_camera);
                }
                else
                {
                    // The live camera number stays in m_live_camera, so switching back to live
                    // mode resends it.
                    GetShortcuts().SetAndSendState("current_camera", -1);
                }

                NotifyPropertyChanged("ActiveMode");
            }

            get { return m_active_mode; }
        }

        public void ApplyLoadedMode()
        {
            // A load without a parsable active_mode leaves eUndefined here, so the current mode is
            // kept.
            if (m_loaded_mode > Mode.eUndefined)
            {
                ActiveMode = m_loaded_mode;
            }
        }

        public bool LoopPlayback { get; set; } = false;
        
        public int LiveCamera
        {
            set
            {
                // Negative values are ignored silently; otherwise the camera is sent to the
                // shortcut state whatever the active mode is.
                if (m_live_camera == value) return;
                else if (value < 0) return;

                m_live_camera = value;

                GetShortcuts().SetAndSendState("current_camera", m_live_camera);
                GetShortcuts().SetAndSendState("prev_input_live_sel_num", m_live_camera);

                NotifyPropertyChanged("LiveCamera");
            }

            get { return m_live_camera; }
        }

        public HeadsUpDisplayModel HUD
        {
            get { return m_hud; }
        }

        public ConnectionType AnalogType
        {
            get { return m_analog_type; }

            set
            {
                if (m_analog_type == value) return;

                m_analog_type = value;
                NotifyPropertyChanged("AnalogType");
            }
        }

        public int TallyFlags
        {
            set 
            {
                if (value != m_tally_flags) 
                {                    
                    m_tally_flags = value;
                    NotifyPropertyChanged("TallyFlags");
                }
            }
            get { return m_tally_flags; }
        }

        public bool OnProgram
        {
            // Bit 0 means program and bit 1 means preview; flags 3 make both OnProgram and
            // OnPreview true.
            get { return 0 != (TallyFlags & 1); }
        }

        public bool OnPreview
        {
            get { return 0 != (TallyFlags & 2); }
        }

        public Matte LiveMatte
        {
            get { return m_live_matte; }

            set
            {
                if (value != m_live_matte)
                {
                    m_live_matte = value;
                    NotifyPropertyChanged("LiveMatte");
                }
            }
        }

        public OutputModel()
        {
            // Starts in clips mode with fresh default models; m_loaded_mode is left undefined.
            m_active_mode = Mode.eClips;
            m_clips = new ClipsModel("Default Clips");
            m_playlist = new PlaylistModel("Default Playlist");
            m_live_camera = 0;
            m_analog_type = ConnectionType.eComponent;
            m_hud = new HeadsUpDisplayModel();
        }

        /// <summary>
        /// Every file in the saved file list is looked up in the main model, and its duration is
        /// filled in only the first time it is imported. Only the file at the "selection" position
        /// is attached to this output's playlist music track.
        /// </summary>
        private void LoadMusicTrack(Config2.Show show, XElement rootXml, MainModel mainModel)
        {
            XElement musicElement = rootXml.Element("music");

            if (musicElement == null) 
                return;

            // Missing attributes fall back to false and 0.0.
            bool isEnabled = ((bool?)musicElement.Attribute("enabled")).GetValueOrDefault();
            double volume = ((double?)musicElement.Attribute("volume")).GetValueOrDefault();
            double offset = ((double?)musicElement.Attribute("offset")).GetValueOrDefault();

            XElement fileListElement = musicElement.Element("file_list");

            if (fileListElement == null) 
                return;

            int index = -1; // NB: keep this in sync with Config2.Show!
            // Finds this output's position by scanning Output(n) until it returns null; if this
            // output is absent, index stays -1, files are still registered, but no track is
            // assigned.
            for (int n = 0; mainModel.Output(n) != null; ++n)
            {
                if (mainModel.Output(n) == this) { index = n; break;  }
            }

            int counter = 0;
            int selection = ((int?)fileListElement.Attribute("selection")).GetValueOrDefault();

            foreach (XElement fileElement in fileListElement.Elements("file")) 
            {
                string absolutePath = show.ToNativePath((string)fileElement.Attribute("path"));
                double duration = ((double?)fileElement.Attribute("duration")).GetValueOrDefault();

                MusicFileModel musicFileModel = mainModel.GetMusicFileModel(absolutePath, true);

                if (!musicFileModel.Imported)
                {
                    musicFileModel.Duration = duration;
                    musicFileModel.Imported = true;
                }

                // Post-increment compares before counting, so selection 2 picks the third file,
                // and a missing selection picks the first.
                if ((counter++) == selection && index >= 0)
                {
                    MusicTrackModel musicTrackModel = mainModel.Playlists[index].MusicTrack;

                    musicTrackModel.FileModel = musicFileModel; 
                    musicTrackModel.IsEnabled = isEnabled;
                    musicTrackModel.Volume = volume;
                    musicTrackModel.TimeOffset = offset;
                }
            }
        }

        public bool LoadFromDisk(Config2.Show show, string serialize_id, MainModel mainModel)
        {
            // Only the first call loads; later calls return false without touching state.
            if (m_show != null) return false;

            // The show is recorded before the state is read, so SaveToDisk can still write even
            // when no saved state exists.
            m_show = show;
            m_serialize_id = serialize_id;

            XElement rootXml = show.LoadState(serialize_id);
            
            if (rootXml == null) return false;

            LoopPlayback = ((bool?)rootXml.Attribute("loop")).GetValueOrDefault();
        
            int aux_conx = ((int?)rootXml.Attribute("aux_analog_connection")).GetValueOrDefault();
            // Only 1 maps to YC; any other value, including a missing attribute, gives component,
            // matching the 1/0 that SaveToDisk writes.
            AnalogType = 1 == aux_conx ? ConnectionType.eYC : ConnectionType.eComponent;

            if (Enum.TryParse(rootXml.Attribute("active_mode")?.Value, out Mode mode))
            {
                // A saved delayed mode comes back as live, because SaveToDisk writes whatever mode
                // is active.
                m_loaded_mode = mode == Mode.eDelayed ? Mode.eLive : mode; // Always restore to Live mode, if delayed.
            }

            int input_sel = ((int?)rootXml.Attribute("current_camera")).GetValueOrDefault();
            // Zero or a missing attribute keeps the current camera.
            if (input_sel > 0) LiveCamera = input_sel;

            LoadMusicTrack(show, rootXml, mainModel);

            return true;
        }

        public bool SaveToDisk()
        {
            if (m_show == null) return false;
            
            XElement rootXml = new XElement("output");

            rootXml.SetAttributeValue("loop", LoopPlayback);
            rootXml.SetAttributeValue("aux_analog_connection", ConnectionType.eYC == AnalogType ? 1 : 0);
            // Written as the enum name, which LoadFromDisk parses back with Enum.TryParse.
            rootXml.SetAttributeValue("active_mode", ActiveMode.ToString());
            rootXml.SetAttributeValue("current_camera", LiveCamera);

            return m_show.SaveState(m_serialize_id, rootXml);
        }


        public enum ConnectionType { eComponent = 0, eYC = 1 };


        public event PropertyChangedEventHandler PropertyChanged;

    }
}
