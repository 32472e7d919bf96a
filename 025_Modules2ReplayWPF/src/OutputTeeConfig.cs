/*
 * Keeps a model of a splitter's video and audio inputs and outputs, read once from XML, and sends
 * it routing messages that pair output list indices with input list indices. Each output is routed
 * by its own channel or, when that channel is negative, by the shared active output channel. The
 * input chosen is the first one with that channel and the same clocking flag, or failing that the
 * last one with that channel. Refresh sends the full table in a "tee" message when a "refresh"
 * request arrives. SetRenderPlaylist, SetPhonesOutput and SetActiveOutput act only when their
 * stored value changes, and each sends a "tee_update" naming just the outputs it touches. Every
 * message goes through SendXml to the name read from the configuration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

using FrameWork.Communication3.CLR;
using Framework.UI;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Derives from CommunicationsServerInterface so that the Server built in CreateXmlReceiver,
    /// which is handed this object, can deliver incoming messages to ProcessXml.
    /// </summary>
    public class OutputTeeConfig : CommunicationsServerInterface
    {
        /// <summary>
        /// Adds clocking and enabled flags, read from the same element the base type is built from;
        /// neither attribute is required.
        /// </summary>
        public class Endpoint : TeeEndpoint
        {
            public bool Clocking { get; private set; }
            public bool Enabled { get; private set; }

            public Endpoint(XElement xml) : base(xml)
            {
                // Casting a missing attribute to bool? gives null, so each flag falls back instead
                // of failing; a present attribute whose text is not a valid boolean makes the cast
                // throw a FormatException.
                bool? clockVal = (bool?)xml.Attribute("clocked");
                bool? clockVal2 = (bool?)xml.Attribute("clock");
                // When both attributes are present, "clocked" wins; with neither, Clocking keeps
                // its default of false. SetPhonesOutput rebuilds an endpoint with a "clock"
                // attribute, which is picked up here through the fallback branch.
                if (clockVal.HasValue)
                {
                    Clocking = clockVal.Value;
                }
                else if (clockVal2.HasValue)
                {
                    Clocking = clockVal2.Value;
                }
                // Endpoints count as enabled unless the element sets enabled to false. Disabled
                // outputs are skipped by every assign pass, but SetRenderPlaylist still emits
                // remove elements for them.
                bool? enabledVal = (bool?)xml.Attribute("enabled");
                if (enabledVal.HasValue)
                {
                    Enabled = enabledVal.Value;
                }
                else
                {
                    Enabled = true;
                }
            }
        }

        /// <summary>
        /// A null element leaves all four lists empty, m_TeeName null and no receiver created.
        /// Otherwise the element needs "inputs" and "outputs" children, each with "video" and
        /// "audio" children, or a chained Element call yields null and the loop throws.
        /// </summary>
        public OutputTeeConfig(XElement xml)
        {
            if (xml == null) return;
            m_TeeName = (string)xml.Attribute("name");
            XElement inputsEl = xml.Element("inputs");
            // A list position is the number written into the "in" and "out" attributes of every
            // message, so the document order of these elements fixes how the splitter's inputs and
            // outputs are addressed.
            foreach (XElement el in inputsEl.Element("video").Elements("input"))
            {
                m_VideoIns.Add(new Endpoint(el));
            }
            foreach (XElement el in inputsEl.Element("audio").Elements("input"))
            {
                m_AudioIns.Add(new Endpoint(el));
            }
            XElement outputsEl = xml.Element("outputs");
            foreach (XElement el in outputsEl.Element("video").Elements("output"))
            {
                m_VideoOuts.Add(new Endpoint(el));
            }
            foreach (XElement el in outputsEl.Element("audio").Elements("output"))
            {
                m_AudioOuts.Add(new Endpoint(el));
            }
            // The "response" attribute names the endpoint this object listens on for requests such
            // as "refresh"; it is separate from the "name" attribute used as the send target.
            string responder = (string)xml.Attribute("response");
            CreateXmlReceiver(responder);
        }

        /// <summary>
        /// Rebuilds the whole routing table rather than a delta. It covers every enabled output
        /// whatever its category or the playlist flag, and sends no remove elements.
        /// </summary>
        private void Refresh()
        {
            XElement xml = new XElement("tee");
            XElement vidEl = new XElement("video");
            XElement audEl = new XElement("audio");
            // Do default assignments
            for (int i = 0; i < m_VideoOuts.Count; i++)
            {
                if (m_VideoOuts[i].Enabled == true)
                {
                    int outChan = m_VideoOuts[i].Channel;
                    // A negative channel means the output follows the active output.
                    // ActiveOutputChannel starts at 0, so until SetActiveOutput is called, such
                    // outputs follow channel 0.
                    if (outChan < 0)
                    {
                        outChan = ActiveOutputChannel;
                    }
                    if (outChan > -1)
                    {
                        XElement pairEl = new XElement("assign");
                        pairEl.Add(new XAttribute("out", i));
                        // Example: inputs [ch1 clocked, ch1 unclocked, ch1 clocked] and an
                        // unclocked output on ch1. At j=0 matchIn becomes 0 with no break, and at
                        // j=1 it becomes 1 and breaks, giving 1. If the ch1 inputs at 0 and 1 are
                        // both unclocked and the output is clocked, no break happens and the last
                        // match, 1, is used.
                        int matchIn = -1;
                        for (int j = 0; j < m_VideoIns.Count; j++)
                        {
                            if (m_VideoIns[j].Channel == outChan)
                            {
                                matchIn = j;
                                // If there is a clocked match, we want that more
                                if (m_VideoIns[j].Clocking == m_VideoOuts[i].Clocking)
                                {
                                    break;
                                }
                            }
                        }
                        // An output with no input on its channel gets no assign element, so the
                        // message says nothing about it.
                        if (matchIn > -1)
                        {
                            pairEl.Add(new XAttribute("in", matchIn));
                            vidEl.Add(pairEl);
                        }
                    }
                }
            }
            // Audio follows the same rules against the audio lists; video and audio indices are
            // counted separately.
            for (int i = 0; i < m_AudioOuts.Count; i++)
            {
                if (m_AudioOuts[i].Enabled == true)
                {
                    int outChan = m_AudioOuts[i].Channel;
                    if (outChan < 0)
                    {
                        outChan = ActiveOutputChannel;
                    }
                    if (outChan > -1)
                    {
                        XElement pairEl = new XElement("assign");
                        pairEl.Add(new XAttribute("out", i));
                        int matchIn = -1;
                        for (int j = 0; j < m_AudioIns.Count; j++)
                        {
                            if (m_AudioIns[j].Channel == outChan)
                            {
                                matchIn = j;
                                // If there is a clocked match, we want that more
                                if (m_AudioIns[j].Clocking == m_AudioOuts[i].Clocking)
                                {
                                    break;
                                }
                            }
                        }
                        if (matchIn > -1)
                        {
                            pairEl.Add(new XAttribute("in", matchIn));
                            audEl.Add(pairEl);
                        }
                    }
                }
            }

            xml.Add(vidEl);
            xml.Add(audEl);
            // The root here is "tee", whereas the public setters send a "tee_update" root.
            SendXml(xml.ToString());
        }

        /// <summary>
        /// Does nothing when flag equals the stored value. The stored value starts false, so a
        /// first call with false sends nothing.
        /// </summary>
        public void SetRenderPlaylist(bool flag)
        {
            if (RenderPlaylistToggle != flag)
            {
                RenderPlaylistToggle = flag;
                XElement xml = new XElement("tee_update");
                XElement vidEl = new XElement("video");
                XElement audEl = new XElement("audio");
                // Turning the playlist on sends remove elements for video outputs in the sdi and
                // ndi categories, and for audio outputs in those and analog, whether or not they
                // are enabled. Outputs in other categories keep their routes.
                if (flag)
                {
                    for (int i = 0; i < m_VideoOuts.Count; i++)
                    {
                        string category = m_VideoOuts[i].Category;
                        if (category == "sdi" || category == "ndi")
                        {
                            vidEl.Add(new XElement("remove", new XAttribute("out", i)));
                        }
                    }
                    for (int i = 0; i < m_AudioOuts.Count; i++)
                    {
                        string category = m_AudioOuts[i].Category;
                        if (category == "sdi" || category == "ndi" || category == "analog")
                        {
                            audEl.Add(new XElement("remove", new XAttribute("out", i)));
                        }
                    }
                }
                else
                {
                    // Do Default video assignments before we overwrite with any playlist
                    for (int i = 0; i < m_VideoOuts.Count; i++)
                    {
                        if (m_VideoOuts[i].Enabled == true)
                        {
                            int outChan = m_VideoOuts[i].Channel;
                            if (outChan < 0)
                            {
                                outChan = ActiveOutputChannel;
                            }
                            string category = m_VideoOuts[i].Category;
                            // Only the categories cleared when the flag was set are reassigned
                            // here, using the same channel and clocking match as Refresh. Assign
                            // elements are sent without a preceding remove.
                            if (category == "sdi" || category == "ndi")
                            {
                                if (outChan > -1)
                                {
                                    XElement pairEl = new XElement("assign");
                                    pairEl.Add(new XAttribute("out", i));
                                    int matchIn = -1;
                                    for (int j = 0; j < m_VideoIns.Count; j++)
                                    {
                                        if (m_VideoIns[j].Channel == outChan)
                                        {
                                            matchIn = j;
                                            // If there is a clocked match, we want that more
                                            if (m_VideoIns[j].Clocking == m_VideoOuts[i].Clocking)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    if (matchIn > -1)
                                    {
                                        pairEl.Add(new XAttribute("in", matchIn));
                                        vidEl.Add(pairEl);
                                    }
                                }
                            }
                        }
                    }
                    for (int i = 0; i < m_AudioOuts.Count; i++)
                    {
                        if (m_AudioOuts[i].Enabled == true)
                        {
                            int outChan = m_AudioOuts[i].Channel;
                            if (outChan < 0)
                            {
                                outChan = ActiveOutputChannel;
                            }
                            string category = m_AudioOuts[i].Category;
                            // The audio set of categories includes analog, matching the categories
                            // removed when the flag was turned on.
                            if (category == "sdi" || category == "ndi" || category == "analog")
                            {
                                if (outChan > -1)
                                {
                                    XElement pairEl = new XElement("assign");
                                    pairEl.Add(new XAttribute("out", i));
                                    int matchIn = -1;
                                    for (int j = 0; j < m_AudioIns.Count; j++)
                                    {
                                        if (m_AudioIns[j].Channel == outChan)
                                        {
                                            matchIn = j;
                                            // If there is a clocked match, we want that more
                                            if (m_AudioIns[j].Clocking == m_AudioOuts[i].Clocking)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    if (matchIn > -1)
                                    {
                                        pairEl.Add(new XAttribute("in", matchIn));
                                        audEl.Add(pairEl);
                                    }
                                }
                            }
                        }
                    }
                }
                xml.Add(vidEl);
                xml.Add(audEl);
                SendXml(xml.ToString());
            }
        }

        /// <summary>
        /// Acts only on the first enabled audio output whose name contains "extout|default", giving
        /// it the new channel. ActivePhonesChannel is stored before the search, and it starts at 0.
        /// If no such output exists, the value still changes but nothing is sent.
        /// </summary>
        public void SetPhonesOutput(int phonesChannel)
        {
            if (ActivePhonesChannel != phonesChannel)
            {
                XElement xml = new XElement("tee_update");
                XElement audEl = new XElement("audio");
                ActivePhonesChannel = phonesChannel;
                XElement found = null;
                int foundN = -1;
                for (int i = 0; i < m_AudioOuts.Count; i++)
                {
                    if (m_AudioOuts[i].Enabled == true && m_AudioOuts[i].Name.Contains("extout|default"))
                    {
                        // The replacement endpoint is built from a new element carrying name,
                        // category, clock and enabled, with the phones channel in its channel
                        // attribute. No other attribute of the original element is carried over.
                        found = new XElement("output",
                                new XAttribute("name", m_AudioOuts[i].Name),
                                new XAttribute("category", m_AudioOuts[i].Category),
                                new XAttribute("channel", ActivePhonesChannel),
                                new XAttribute("clock", m_AudioOuts[i].Clocking),
                                new XAttribute("enabled", m_AudioOuts[i].Enabled));
                        foundN = i;
                        break;
                    }
                }
                if (foundN >= 0)
                {
                    // The rebuilt endpoint replaces the old one at the same index, so the list
                    // order still agrees with how the splitter numbers outputs.
                    m_AudioOuts[foundN] = new Endpoint(found);
                    // The loop stops at the first matching name, which is the output that was
                    // just rewritten.
                    for (int i = 0; i < m_AudioOuts.Count; i++)
                    {
                        int outChan = m_AudioOuts[i].Channel;
                        if (m_AudioOuts[i].Enabled == true && m_AudioOuts[i].Name.Contains("extout|default"))
                        {
                            // Only exactly -1 maps to the active output channel here; the other
                            // methods map any negative channel.
                            if (outChan == -1)
                            {
                                outChan = ActiveOutputChannel;
                            }
                            XElement pairEl = new XElement("assign");
                            pairEl.Add(new XAttribute("out", i));
                            int matchIn = -1;
                            for (int j = 0; j < m_AudioIns.Count; j++)
                            {
                                if (m_AudioIns[j].Channel == outChan)
                                {
                                    matchIn = j;
                                    // If there is a clocked match, we want that more
                                    if (m_AudioIns[j].Clocking == m_AudioOuts[i].Clocking)
                                    {
                                        break;
                                    }
                                }
                            }
                            // The remove comes before the assign so the old route is dropped
                            // before the new one is added. If no input carries the channel,
                            // neither element is added, but a tee_update with an empty audio
                            // element is still sent.
                            if (matchIn > -1)
                            {
                                pairEl.Add(new XAttribute("in", matchIn));
                                XElement removeEl = new XElement("remove");
                                removeEl.Add(new XAttribute("out", i));
                                audEl.Add(removeEl);
                                audEl.Add(pairEl);
                            }
                            break;
                        }
                    }
                    xml.Add(audEl);
                    SendXml(xml.ToString());
                }
            }
        }

        /// <summary>
        /// Re-routes only enabled outputs whose own channel is negative, sending a remove then an
        /// assign for each; fixed-channel outputs are left alone. Category and the playlist flag
        /// are not consulted.
        /// </summary>
        public void SetActiveOutput(int activeChannel)
        {
            if (ActiveOutputChannel != activeChannel)
            {
                XElement xml = new XElement("tee_update");
                XElement vidEl = new XElement("video");
                XElement audEl = new XElement("audio");
                ActiveOutputChannel = activeChannel;
                // Do default video assignments
                for (int i = 0; i < m_VideoOuts.Count; i++)
                {
                    int outChan = m_VideoOuts[i].Channel;
                    if (outChan < 0 && m_VideoOuts[i].Enabled == true)
                    {
                        outChan = activeChannel;
                        XElement pairEl = new XElement("assign");
                        pairEl.Add(new XAttribute("out", i));
                        int matchIn = -1;
                        for (int j = 0; j < m_VideoIns.Count; j++)
                        {
                            if (m_VideoIns[j].Channel == outChan)
                            {
                                matchIn = j;
                                // If there is a clocked match, we want that more
                                if (m_VideoIns[j].Clocking == m_VideoOuts[i].Clocking)
                                {
                                    break;
                                }
                            }
                        }
                        // When no input carries the new channel, no remove is sent either, so the
                        // splitter is told nothing new about that output.
                        if (matchIn > -1)
                        {
                            pairEl.Add(new XAttribute("in", matchIn));
                            XElement removeEl = new XElement("remove");
                            removeEl.Add(new XAttribute("out", i));
                            vidEl.Add(removeEl);
                            vidEl.Add(pairEl);
                        }
                    }
                }
                //do default Audio assignments
                for (int i = 0; i < m_AudioOuts.Count; i++)
                {
                    int outChan = m_AudioOuts[i].Channel;
                    if (outChan < 0 && m_AudioOuts[i].Enabled == true)
                    {
                        outChan = activeChannel;
                        XElement pairEl = new XElement("assign");
                        pairEl.Add(new XAttribute("out", i));
                        int matchIn = -1;
                        for (int j = 0; j < m_AudioIns.Count; j++)
                        {
                            if (m_AudioIns[j].Channel == outChan)
                            {
                                matchIn = j;
                                // If there is a clocked match, we want that more
                                if (m_AudioIns[j].Clocking == m_AudioOuts[i].Clocking)
                                {
                                    break;
                                }
                            }
                        }
                        if (matchIn > -1)
                        {
                            pairEl.Add(new XAttribute("in", matchIn));
                            XElement removeEl = new XElement("remove");
                            removeEl.Add(new XAttribute("out", i));
                            audEl.Add(removeEl);
                            audEl.Add(pairEl);
                        }
                    }
                }
                xml.Add(vidEl);
                xml.Add(audEl);
                SendXml(xml.ToString());
            }
        }

        /// <summary>
        /// Read by every routing pass as the channel for outputs whose own channel is negative;
        /// defaults to 0.
        /// </summary>
        private int ActiveOutputChannel { get; set; }
        private bool RenderPlaylistToggle { get; set; }
        /// <summary>
        /// Starts at 0, so a first SetPhonesOutput(0) call does nothing.
        /// </summary>
        private int ActivePhonesChannel { get; set; }

        // XML communication utilities
        private void SendXml(string msg)
        {
            // Tries up to 10 times, sleeping 100 ms after each failed send. A receiver that never
            // accepts therefore blocks the caller for about a second; when called from Refresh,
            // that caller is the dispatcher thread. After the tenth failure the message is dropped
            // with no report.
            FrameWork.Communication3.CLR.Xml xml = new FrameWork.Communication3.CLR.Xml(msg);
            int retry = 0;
            bool send_ok = true;
            do
            {
                send_ok = xml.Send(m_TeeName);
                if (!send_ok)
                {
                    retry++;
                    Thread.Sleep(100);
                }
            } while (!send_ok && retry < 10);
        }

        /// <summary>
        /// Builds the server only once; later calls return early.
        /// </summary>
        private void CreateXmlReceiver(string name)
        {
            if (m_FC3Server != null)
            {
                return;
            }
            m_FC3Server = new Server(name, this);
        }

        public override void ProcessXml(FrameWork.Communication3.CLR.Xml p_msg)
        {
            // XElement.Parse throws on malformed text. Any root element other than "refresh" is
            // ignored.
            XElement el = XElement.Parse(p_msg.GetDataString());
            if (el.Name == "refresh")
            {
                // BeginInvoke queues Refresh on the application dispatcher and returns at once.
                // The lists are then read on the dispatcher thread, and the thread that delivered
                // the message does not wait out SendXml's retries.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new System.Action(() => { Refresh(); }));
            }
        }

        // XML communication members
        private string m_TeeName;
        private Server m_FC3Server;

        // Logic members
        private List<Endpoint> m_VideoIns = new List<Endpoint>();
        private List<Endpoint> m_AudioIns = new List<Endpoint>();
        private List<Endpoint> m_VideoOuts = new List<Endpoint>();
        private List<Endpoint> m_AudioOuts = new List<Endpoint>();
    }
}
