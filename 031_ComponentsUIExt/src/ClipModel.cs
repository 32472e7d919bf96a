/*
 * Holds one clip's file, timing and audio details as a bindable object, numbering each instance
 * from a shared counter. Most setters raise PropertyChanged only on a real change; InTC and OutTC
 * change silently, and StartTC and EndTC are fixed at construction.
 */
using System;
using System.ComponentModel;

using Components.UI.Config;
using ShortcutType = Components.UI.Config.DirectoryProperties.ShortcutType;

namespace Components.UI.Ext
{
    public class ClipModel : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
        /// <summary>
        /// Shared by all instances; the first clip gets Id 1 and each construction takes the next
        /// number.
        /// </summary>
        private static int m_globalIndex = 1;

        /// <summary>
        /// Private setter, so the Id given at construction never changes afterwards.
        /// </summary>
        public int Id { get; private set; }

        double m_duration;
        /// <summary>
        /// Can also be set directly, independent of InTC and OutTC.
        /// </summary>
        public double Duration
        {
            get { return m_duration; }
            set
            {
                // Exact double comparison, so any tiny difference counts as a change.
                if (m_duration == value) { return; }
                m_duration = value;
                NotifyPropertyChanged("Duration");
            }
        }

        string m_file_path;
        bool m_has_audio;
        double m_frame_rate;
        string m_comment;
        double m_audio_level;
        double m_start_tc;
        double m_end_tc;
        double m_in_tc;
        double m_out_tc;
        bool m_has_thumbnail;
        ShortcutType m_type;

        public double AudioLevel
        {
            get { return m_audio_level; }
            set
            {
                if (m_audio_level == value) { return; }
                m_audio_level = value;
                NotifyPropertyChanged("AudioLevel");
            }
        }


        public double FrameRate
        {
            get { return m_frame_rate; }
            set
            {
                if (m_frame_rate == value) { return; }
                m_frame_rate = value;
                NotifyPropertyChanged("FrameRate");
            }
        }
        public double StartTC
        {
            get { return m_start_tc; }
        }

        public double EndTC
        {
            get { return m_end_tc; }
        }

        /// <summary>
        /// Unlike most setters this raises no notification, and Duration is not recomputed when the
        /// in or out point moves.
        /// </summary>
        public double InTC
        {
            get { return m_in_tc; }
            set
            {
                if (m_in_tc != value)
                {
                    m_in_tc = value;
                }
            }
        }

        public double OutTC
        {
            get { return m_out_tc; }
            set
            {
                if (m_out_tc != value)
                {
                    m_out_tc = value;
                }
            }
        }
        public bool HasAudio
        {
            get { return m_has_audio; }
            set
            {
                if (m_has_audio == value) { return; }
                m_has_audio = value;
                NotifyPropertyChanged("HasAudio");
            }
        }
        public string FilePath
        {
            get { return m_file_path; }
            set
            {
                if (m_file_path == value) { return; }
                m_file_path = value;
                NotifyPropertyChanged("FilePath");
            }
        }

        public string Comment
        {
            get { return m_comment; }
            set
            {
                if (m_comment == value) { return; }
                m_comment = value;
                NotifyPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Holds the shortcut category passed to the constructor as cat.
        /// </summary>
        public ShortcutType Type
        {
            get { return m_type; }
            set
            {
                if (m_type == value) { return; }
                m_type = value;
                NotifyPropertyChanged("Type");
            }
        }

        public bool HasThumbnail
        {
            get { return m_has_thumbnail; }
            set
            {
                if (m_has_thumbnail == value) { return; }
                m_has_thumbnail = value;
                NotifyPropertyChanged("HasThumbnail");
            }
        }

        /// <summary>
        /// Fields are set directly, so no change notifications fire during construction; the audio
        /// level starts at 0 and no thumbnail is assumed.
        /// </summary>
        public ClipModel(string file_path, double frame_rate,
            bool has_audio, ShortcutType cat, double start_timecode,
            double end_timecode, double in_timecode, double out_timecode, string alias)
        {
            Id = m_globalIndex++;
            m_file_path = file_path;
            m_frame_rate = frame_rate;
            m_audio_level = 0.0;
            m_has_audio = has_audio;
            m_type = cat;
            m_start_tc = start_timecode;
            m_end_tc = end_timecode;
            m_in_tc = in_timecode;
            m_out_tc = out_timecode;
            // Taken once from the in and out points: in 10.0 and out 25.0 give 15.0; the start and
            // end timecodes play no part.
            m_duration = m_out_tc - m_in_tc;
            // The alias is kept as the clip's Comment.
            m_comment = alias;
            m_has_thumbnail = false;
        }
    }
}
