/*
 * Holds one recorded clip's identity, source and timecode range, which Load reads from an XML
 * "clip" element. Times are seconds stored as doubles, and Duration and MaxDuration are derived
 * from the in/out and start/end pairs. A clip with no file path counts as native, and Load reads a
 * path only when the element has no track attribute. Aliases always starts with one empty slot per
 * input, and Load overwrites those slots in document order from "setting" children.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using Config2 = Components.UI.Config.Config2;

namespace XD300_Launcher
{
    public class Clip
    {
        #region Constants

        /// <summary>
        /// Sets the length of Aliases, and the export grid also takes it as the number of camera
        /// input columns.
        /// </summary>
        public static readonly int NUM_MAX_INPUTS = 8;

        #endregion

        #region Public Properties
        /// <summary>
        /// ClipsModel sets this to its own id whenever the clip is inserted into it or replaces an
        /// item in it.
        /// </summary>
        public int ParentId
        {
            get { return this.m_ParentId; }
            set { this.m_ParentId = value; }
        }

        /// <summary>
        /// Gets or sets the clip ID
        /// </summary>
        public int Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public bool IsNative
        {
            // A clip loaded with a track attribute never has its path read, so it stays native.
            get { return String.IsNullOrEmpty(m_FilePath); }
        }

        public string FilePath
        {
            get { return m_FilePath; }
            set { m_FilePath = value; }
        }

        public int TrackNum
        {
            get { return m_TrackNum; }
            set { m_TrackNum = value; }
        }

        public double FrameRate
        {
            get { return m_FrameRate; }
            set { m_FrameRate = value; }
        }

        public double StartTC
        {
            get { return m_StartTC; }
            set { m_StartTC = value; }
        }

        public double InTC
        {
            get { return m_InTC; }
            set { m_InTC = value; }
        }

        public double OutTC
        {
            get { return m_OutTC; }
            set { m_OutTC = value; }
        }

        public double EndTC
        {
            get { return m_EndTC; }
            set { m_EndTC = value; }
        }

        public double Duration
        {
            // For example, In 10.0 and Out 12.5 give 2.5 seconds; nothing keeps Out above In, so
            // the result can be negative.
            get { return OutTC - InTC; }
        }

        public double MaxDuration
        {
            get { return EndTC - StartTC; }
        }

        public ObservableCollection<string> Aliases
        {
            get { return m_Aliases; }
        }

        #endregion

        #region Constructor

        public Clip()
        {
            // Filling every slot up front lets Load assign aliases by index without growing the
            // list.
            m_Aliases = new ObservableCollection<string>();
            for (int i = 0; i < NUM_MAX_INPUTS; ++i)
            {
                m_Aliases.Add(String.Empty);
            }
        }

        #endregion

        #region Public Methods

        public static Clip Load(Config2.Show show, XElement clipXml)
        {
            Clip clip = new Clip();
            // Missing attributes fall back to defaults; a missing frame_rate gives 1.0 rather than
            // 0, which keeps the export grid's 2.0 / FrameRate check finite.
            clip.m_Id = ((int?)clipXml.Attribute("id")) ?? 0;
            clip.m_FrameRate = ((double?)clipXml.Attribute("frame_rate")) ?? 1.0;
            clip.m_StartTC = ((double?)clipXml.Attribute("start")) ?? 0.0;
            clip.m_InTC = ((double?)clipXml.Attribute("in")) ?? 0.0;
            clip.m_OutTC = ((double?)clipXml.Attribute("out")) ?? 0.0;
            clip.m_EndTC = ((double?)clipXml.Attribute("end")) ?? 0.0;

            // -1 stands for an absent track attribute and selects the file-path branch below.
            clip.m_TrackNum = ((int?)clipXml.Attribute("track")) ?? -1;

            if (clip.m_TrackNum == -1)
            {
                clip.m_FilePath = show.ToNativePath((string)clipXml.Attribute("path"));
            }

            int index = 0;
            // A setting without an alias attribute stores null, and the break after the last slot
            // stops an out-of-range index when there are more settings than inputs.
            foreach (XElement e in clipXml.Elements("setting"))
            {
                clip.m_Aliases[index++] = (string)e.Attribute("alias");
                if (index == clip.m_Aliases.Count)
                    break;
            }

            return clip;
        }

        #endregion

        #region Private Fields
        private int m_ParentId;
        private int m_Id;
        private string m_FilePath;
        private int m_TrackNum;

        private double m_FrameRate;
        private double m_StartTC;
        private double m_InTC;
        private double m_OutTC;
        private double m_EndTC;

        private ObservableCollection<string> m_Aliases;

        #endregion
    }
}
