/*
 * Reads a tee's video and audio inputs and outputs from XML, works out which audio output carries
 * timecode ("ltc") and which flagged input feeds it, and sends routing messages to the tee by
 * name. The constructor fills four endpoint lists, sets LTCOutputIndex and LTCInputIndex, and then
 * creates a Server under the response name. ProcessXml queues Refresh, which resends every
 * assignment. ChangeLTCSource swaps only the timecode input. Both send through SendXml, which
 * retries failed sends; both timecode indexes stay -1 when there is no timecode route.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows;
using FrameWork.Communication3.CLR;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// One tee input or output built from its name, category and channel attributes; a missing
    /// attribute leaves Name or Category null and Channel at 0.
    /// </summary>
    public class TeeEndpoint
    {
        public string Name { get; protected set; }
        public string Category { get; protected set; }
        public int Channel { get; protected set; }

        public TeeEndpoint(XElement xml)
        {
            Name = (string)xml.Attribute("name");
            Category = (string)xml.Attribute("category");
            int? c = (int?)xml.Attribute("channel");
            if (c.HasValue)
                Channel = c.Value;
        }
    }

    public class InputTeeConfig : CommunicationsServerInterface
    {
        /// <summary>
        /// Only inputs with ltc_source set can become the timecode input; a missing attribute means
        /// false.
        /// </summary>
        public class AudioInput : TeeEndpoint
        {
            public bool IsLTCSource { get; private set; }
            public AudioInput(XElement xml)
                : base(xml)
            {
                bool? b = (bool?)xml.Attribute("ltc_source");
                if (b.HasValue)
                    IsLTCSource = b.Value;
            }
        }

        private string m_TeeName;
        private Server m_FC3Server;
        private List<TeeEndpoint> m_VideoIns = new List<TeeEndpoint>();
        private List<AudioInput> m_AudioIns = new List<AudioInput>();
        private List<TeeEndpoint> m_VideoOuts = new List<TeeEndpoint>();
        private List<TeeEndpoint> m_AudioOuts = new List<TeeEndpoint>();

        /// <summary>
        /// A null element leaves the lists empty, both timecode indexes at -1 and no Server
        /// created. Otherwise the inputs and outputs elements, and their video and audio children,
        /// must be present, because each is dereferenced directly.
        /// </summary>
        public InputTeeConfig(XElement xml)
        {
            LTCInputIndex = LTCOutputIndex = -1;

            if (xml == null)
                return;

            m_TeeName = (string)xml.Attribute("name");

            XElement inputs = xml.Element("inputs");
            var in_vids = inputs.Element("video").Elements("input");
            foreach (XElement in_vid in in_vids)
            {
                m_VideoIns.Add(new TeeEndpoint(in_vid));
            }
            var in_auds = inputs.Element("audio").Elements("input");
            foreach (XElement in_aud in in_auds)
            {
                m_AudioIns.Add(new AudioInput(in_aud));
            }

            XElement outputs = xml.Element("outputs");
            var out_vids = outputs.Element("video").Elements("output");
            foreach (XElement out_vid in out_vids)
            {
                m_VideoOuts.Add(new TeeEndpoint(out_vid));
            }
            var out_auds = outputs.Element("audio").Elements("output");
            foreach (XElement out_aud in out_auds)
            {
                TeeEndpoint out_info = new TeeEndpoint(out_aud);
                m_AudioOuts.Add(out_info);
                // When several audio outputs have category "ltc", the last one wins, since each
                // match overwrites the index.
                if (out_info.Category == "ltc")
                    LTCOutputIndex = m_AudioOuts.Count - 1;
            }

            if (LTCOutputIndex > -1)
            {
                int channel = m_AudioOuts[LTCOutputIndex].Channel;
                // Takes the first flagged input on the timecode output's channel. For example,
                // output channel 4 with flagged inputs at indexes 1 (channel 2) and 3 (channel 4)
                // gives LTCInputIndex 3; with no match it stays -1 and Refresh routes by the
                // output's own channel.
                for (int i = 0; i < m_AudioIns.Count; ++i)
                {
                    if (m_AudioIns[i].IsLTCSource && m_AudioIns[i].Channel == channel)
                    {
                        LTCInputIndex = i;
                        break;
                    }
                }

            }

            string fc3name = (string)xml.Attribute("response");
            CreateXmlReceiver(fc3name);
        }

        /// <summary>
        /// Rebuilds the whole routing as one message: each output is paired with the first input on
        /// the same channel. For example, video outputs on channels [2, -1] and inputs on [1, 2]
        /// give a single assign with out 0 and in 1; the second output is skipped, and an output
        /// whose channel matches no input gets no assign.
        /// </summary>
        private void Refresh()
        {
            XElement tee = new XElement("tee");

            XElement vid = new XElement("video");
            XElement aud = new XElement("audio");

            for (int i = 0; i < m_VideoOuts.Count; ++i)
            {
                int channel = m_VideoOuts[i].Channel;
                if (channel > -1)
                {
                    XElement assign = new XElement("assign");
                    assign.Add(new XAttribute("out", i));
                    for (int j = 0; j < m_VideoIns.Count; ++j)
                    {
                        if (m_VideoIns[j].Channel == channel)
                        {
                            assign.Add(new XAttribute("in", j));
                            vid.Add(assign);
                            break;
                        }
                    }
                }
            }

            for (int i = 0; i < m_AudioOuts.Count; ++i)
            {
                int channel = m_AudioOuts[i].Channel;
                // For the timecode output, the chosen input's channel is used as the channel to
                // match.
                if (i == LTCOutputIndex && LTCInputIndex > -1)
                    channel = m_AudioIns[LTCInputIndex].Channel;
                // A negative channel leaves the output unassigned; channel 0, the default for a
                // missing attribute, is still matched.
                if (channel > -1)
                {
                    XElement assign = new XElement("assign");
                    assign.Add(new XAttribute("out", i));
                    for (int j = 0; j < m_AudioIns.Count; ++j)
                    {
                        var input = m_AudioIns[j];
                        if (input.Channel == channel)
                        {
                            assign.Add(new XAttribute("in", j));
                            aud.Add(assign);
                            break;
                        }
                    }
                }
            }

            tee.Add(vid);
            tee.Add(aud);

            SendXml(tee.ToString());
        }

        /// <summary>
        /// Points the timecode output at the first flagged input of the given category and reports
        /// whether one was found. With no timecode output or no match, nothing is sent and
        /// LTCInputIndex keeps its old value, which Refresh then keeps using.
        /// </summary>
        public bool ChangeLTCSource(string category)
        {
            // A Tee doesn't get config indexes, so we have to respecify all the assignments
            // to make anything change.  Don't just send an <assign> message.

            bool found = false;
            if (LTCOutputIndex > -1)
            {
                for (int i = 0; i < m_AudioIns.Count; ++i)
                {
                    var input = m_AudioIns[i];
                    if (input.IsLTCSource && input.Category == category)
                    {
                        LTCInputIndex = i;
                        found = true;
                        break;
                    }
                }
            }

            if (found)
            {
                XElement tee = new XElement("tee_update");
                XElement rev_aud = new XElement("audio");
                tee.Add(rev_aud);

                XElement remove = new XElement("remove");
                remove.Add(new XAttribute("out", LTCOutputIndex));
                rev_aud.Add(remove);

                XElement assign = new XElement("assign");
                assign.Add(new XAttribute("in", LTCInputIndex),
                    new XAttribute("out", LTCOutputIndex));

                rev_aud.Add(assign);

                SendXml(tee.ToString());
            }

            return found;
        }

        private int LTCInputIndex { get; set; }
        private int LTCOutputIndex { get; set; }

        /// <summary>
        /// Makes at most 10 attempts, sleeping 100 ms after each failure, so a tee that never
        /// accepts blocks the calling thread for about one second before the message is dropped
        /// without any report.
        /// </summary>
        private void SendXml(string msg)
        {
            Xml fc3msg = new Xml(msg);

            int count = 0;
            bool sent = true;

            do
            {
                sent = fc3msg.Send(m_TeeName);
                if (!sent)
                {
                    ++count;
                    System.Threading.Thread.Sleep(100);
                }
            }
            while (!sent && count < 10);
        }

        private void CreateXmlReceiver(string name)
        {
            if (m_FC3Server == null)
            {
                m_FC3Server = new Server(name, this);
            }
        }

        /// <summary>
        /// Every root name other than refresh is ignored. Refresh is queued with BeginInvoke, so it
        /// runs later on the UI thread and the caller does not wait for it.
        /// </summary>
        public override void ProcessXml(Xml p_msg)
        {
            var xml = System.Xml.Linq.XElement.Parse(p_msg.GetDataString());
            if (xml.Name == "refresh")
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { Refresh(); }));
            }
        }
    }
}
