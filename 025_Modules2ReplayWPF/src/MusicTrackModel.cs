using System;
using System.Xml.Linq;
using Config2 = Components.UI.Config.Config2;
using Framework.UI;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// A playlist's music bed: the music file it plays, whether it is on, its volume (dB, -60 to
    /// 20) and where in the playlist it starts (seconds). Saved with the playlist and sent with the
    /// playlist's project to the playback engine.
    /// </summary>
    public class MusicTrackModel : ObservableObject
    {
        private MusicFileModel m_FileModel;
        private bool m_IsEnabled;
        private double m_Volume;
        private double m_TimeOffset;

        /// <summary>
        /// The file played. Setting it moves the reference from the old file to the new one.
        /// </summary>
        public MusicFileModel FileModel
        {
            get { return m_FileModel; }
            set
            {
                if (ReferenceEquals(m_FileModel, value))
                    return;
                if (m_FileModel != null)
                    m_FileModel.ReferenceCount--;
                m_FileModel = value;
                if (m_FileModel != null)
                    m_FileModel.ReferenceCount++;
                OnPropertyChanged("FileModel");
            }
        }

        public bool IsEnabled
        {
            get { return m_IsEnabled; }
            set
            {
                if (m_IsEnabled == value)
                    return;
                m_IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public double Volume
        {
            get { return m_Volume; }
            set
            {
                if (m_Volume == value)
                    return;
                m_Volume = value;
                OnPropertyChanged("Volume");
            }
        }

        public double TimeOffset
        {
            get { return m_TimeOffset; }
            set
            {
                if (m_TimeOffset == value)
                    return;
                m_TimeOffset = value;
                OnPropertyChanged("TimeOffset");
            }
        }

        /// <summary>
        /// Takes the other track's file and settings (a render to file plays a copy of the playlist).
        /// </summary>
        public void Copy(MusicTrackModel other)
        {
            if (other == null)
                return;
            FileModel = other.FileModel;
            IsEnabled = other.IsEnabled;
            Volume = other.Volume;
            TimeOffset = other.TimeOffset;
        }

        /// <summary>
        /// Writes the settings and the file's path (as the session stores paths); the file itself is
        /// looked up again by the path when the playlist loads.
        /// </summary>
        public void Store(Config2.Show show, XElement xml)
        {
            xml.SetAttributeValue("enabled", m_IsEnabled);
            xml.SetAttributeValue("volume", m_Volume.ToString(FixedConvert.Cult));
            xml.SetAttributeValue("offset", m_TimeOffset.ToString(FixedConvert.Cult));
            if (m_FileModel != null && !string.IsNullOrEmpty(m_FileModel.Path))
            {
                xml.SetAttributeValue("path", show != null ? show.ToSerializePath(m_FileModel.Path) : m_FileModel.Path);
            }
        }

        /// <summary>
        /// Reads the settings; missing values give a disabled track at 0 dB from the start.
        /// </summary>
        public void Restore(Config2.Show show, XElement xml)
        {
            IsEnabled = ((bool?)xml.Attribute("enabled")).GetValueOrDefault();
            Volume = ((double?)xml.Attribute("volume")).GetValueOrDefault();
            TimeOffset = ((double?)xml.Attribute("offset")).GetValueOrDefault();
        }

        /// <summary>
        /// The music element of a playback project, or null when the track is off or has no file.
        /// </summary>
        public string ToXMLString()
        {
            if (!m_IsEnabled || m_FileModel == null || string.IsNullOrEmpty(m_FileModel.Path))
                return null;

            XElement music = new XElement("music",
                new XAttribute("path", m_FileModel.Path),
                new XAttribute("offset", m_TimeOffset.ToString(FixedConvert.Cult)),
                new XAttribute("duration", m_FileModel.Duration.ToString(FixedConvert.Cult)),
                new XAttribute("volume", m_Volume.ToString(FixedConvert.Cult)));
            return music.ToString(SaveOptions.DisableFormatting);
        }
    }
}
