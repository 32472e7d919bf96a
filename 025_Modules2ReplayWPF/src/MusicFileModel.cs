using System;
using System.IO;
using System.Xml.Linq;
using Config2 = Components.UI.Config.Config2;
using Framework.UI;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// A music file of the session's music list (MainModel.MusicFiles). Playlists use it as their
    /// music bed through MusicTrackModel, which counts the references; the list keeps unused files
    /// until they are trimmed, oldest first.
    /// </summary>
    public class MusicFileModel : ObservableObject
    {
        private string m_Path = string.Empty;
        private double m_Duration;
        private bool m_Imported;
        private int m_ReferenceCount;

        public MusicFileModel()
        {
            TimeStamp = DateTime.Now;
        }

        public MusicFileModel(string path) : this()
        {
            m_Path = path ?? string.Empty;
        }

        public string Path
        {
            get { return m_Path; }
            set
            {
                if (m_Path == value)
                    return;
                m_Path = value ?? string.Empty;
                OnPropertyChanged("Path");
            }
        }

        /// <summary>
        /// Length in seconds.
        /// </summary>
        public double Duration
        {
            get { return m_Duration; }
            set
            {
                if (m_Duration == value)
                    return;
                m_Duration = value;
                OnPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// True once the file was read (MusicController.Import) or its duration taken from a saved
        /// session.
        /// </summary>
        public bool Imported
        {
            get { return m_Imported; }
            set
            {
                if (m_Imported == value)
                    return;
                m_Imported = value;
                OnPropertyChanged("Imported");
            }
        }

        /// <summary>
        /// How many music tracks use the file. A file with none can be trimmed from the list.
        /// </summary>
        public int ReferenceCount
        {
            get { return m_ReferenceCount; }
            internal set
            {
                m_ReferenceCount = Math.Max(0, value);
                // Each change of use makes the file recent again.
                TimeStamp = DateTime.Now;
                OnPropertyChanged("ReferenceCount");
            }
        }

        /// <summary>
        /// When the file was added or last taken into or out of use.
        /// </summary>
        public DateTime TimeStamp { get; private set; }

        public void Store(Config2.Show show, XElement xml)
        {
            xml.SetAttributeValue("path", show != null ? show.ToSerializePath(m_Path) : m_Path);
            xml.SetAttributeValue("duration", m_Duration.ToString(FixedConvert.Cult));
        }

        public void Restore(Config2.Show show, XElement xml)
        {
            string path = (string)xml.Attribute("path") ?? string.Empty;
            Path = show != null ? show.ToNativePath(path) : path;
            Duration = ((double?)xml.Attribute("duration")).GetValueOrDefault();
        }
    }
}
