/*
 * Represents one clip as an ItemPlayer. Duration and in point are read straight from the wrapped
 * ClipModel, and ToXMLString turns the clip into a single self-closing segment element.
 */
using Components.UI.Config;
using System;
using System.Linq;
using Framework.UI;

namespace Components.UI.Ext
{
    public class ClipPlayer : ItemPlayer
    {
        private ClipModel m_clip;
        private int m_input_no = -1;

        public ClipPlayer(ClipModel aClip)
        {
            m_clip = aClip;
        }
        public ClipPlayer(ClipModel aClip, int input_no)
        {
            m_clip = aClip;
            m_input_no = input_no;
        }

        public ClipModel TheClip
        {
            get
            {
                return m_clip;
            }
        }

        public override double GetDuration()
        {
            return m_clip.Duration;
        }
        public override double GetInPoint()
        {
            return m_clip.InTC;
        }
        public override string ToXMLString()
        {
            if (m_clip == null)
            {
                return "";
            }
            // Without audio, the fixed value -1000 replaces the clip's level, and it is written to
            // both volume attributes.
            double audio_level = m_clip.HasAudio == true ? m_clip.AudioLevel : -1000; 
            double out_padding = 0.0;
            double OutTC = m_clip.OutTC;
            // When OutTC is Double.MaxValue, out_padding stays 0.
            if (OutTC != System.Double.MaxValue)
            {
                // The padding extends up to 5.0 past OutTC but never beyond EndTC. For example,
                // OutTC 10 and EndTC 12 give Min(15, 12) - 10 = 2.
                out_padding = Math.Min(OutTC + 5.0, m_clip.EndTC) - OutTC;
            }
            // FixedConvert.Cult fixes how the doubles are formatted.
            return string.Format(FixedConvert.Cult, "<segment id=\"{0}\" path=\"{1}\" in=\"{2}\" out=\"{3}\" out_padding=\"{4}\" front_volume=\"{5}\" rear_volume=\"{5}\" preview_thumbs=\"{6}\" output_thumb=\"{7}\" preroll_ok=\"1\"/>",
                    this.ID, XMLValidator.EncodeXML(m_clip.FilePath), m_clip.InTC, OutTC, out_padding, audio_level,"false",-1);
        }
    }
}
