/*
 * Keeps the routing and level state of a mixer with 9 inputs of 8 channels and 15 outputs, and
 * pushes all of it as XML to the "mixer:command" server. Every pairing of an input channel with an
 * output channel exists up front as an AudioMapping; the public setters only switch mappings on or
 * off or change levels, then call SyncXml. SyncXml gets each mapping's volume from
 * GetMappingVolume, which applies talkback, mutes, output enables and a floor, and then sends
 * per-input levels to the switcher VU meters. m_TransmitXml lets StartChanges/FinishChanges and
 * Load batch many edits into one send.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using FrameWork.Communication3.CLR;
using Components.UI.Controls;
using System.Collections.ObjectModel;

using System.Linq;
using Components.UI.Config;
using Framework.UI;


namespace TalkShow2
{
    public class AudioMixer : CommunicationsServerInterface
    {
        /// <summary>
        /// Set by Initialize; ProcessXml drops incoming messages until it is true.
        /// </summary>
        private bool m_Initialized;
        private Server m_XmlServer;
        private System.Windows.Application m_App;

        private int m_NumCallers;
        /// <summary>
        /// Sizes the input volume and mute tables and the inputs per output in
        /// CreatePrimaryMappings; index 8 is the talkback input that GetMappingVolume checks for.
        /// </summary>
        private int m_NumMixerInputs;


        // output channel will be deduced by the output's position in the list
        // input channel will be deduced by the input's position in the list

        private List<AudioMapping> m_Mappings = new List<AudioMapping>();

        // channels are 0-based
        private const int MAX_CHANNELS = 8;

        // SPEED - passed with volume in /atoms/sc/audiomixer, used to adjust ramp -
        // 100 - instant flip
        // 1 - minimum active value
        private const double DEFAULT_SPEED = 100;

        // output volumes
        private ObservableCollection<double> m_OutputVolume_dB;
        /// <summary>
        /// Linear-ratio twin of m_OutputVolume_dB; both setters write the pair together, and
        /// GetMappingVolume reads only this one.
        /// </summary>
        private ObservableCollection<double> m_OutputVolume_ro;
        private ObservableCollection<bool> m_IsOutputEnabled;

        // input volumes
        private List<ObservableCollection<double>> m_InputChannelVolumes;
        private List<ObservableCollection<bool>> m_InputChannelMutes;

        // note that the talkback feed will sit on input 8

        private ObservableCollection<bool> m_TalkbackToCaller;

        /// <summary>
        /// False until the end of the constructor, so SyncXml calls made while the tables are still
        /// being built return early; StartChanges and Load also clear it to batch edits.
        /// </summary>
        private bool m_TransmitXml;

        private XElement m_TempMappings;

        private const string MIXER_SERVER_NAME = "mixer:command";

        /// <summary>
        /// Read once in the constructor; when false, output 8 follows the callers' talkback flags
        /// in GetMappingVolume.
        /// </summary>
        public bool SendToMotherboardPhones { get; private set; }


        /// <summary>
        /// A ratio of 0 gives -60 instead of negative infinity; otherwise this is 20·log10, so 0.5
        /// gives about -6.02 and 1 gives 0.
        /// </summary>
        public static double ToDecibels(double ratio)
        {
            if (ratio == 0)
            {
                return -60;
            }

            return 20 * Math.Log10(ratio);
        }

        /// <summary>
        /// -6 dB gives about 0.501, 0 dB gives 1, and -60 dB gives 0.001, not the 0 that ToDecibels
        /// maps to -60.
        /// </summary>
        public static double ToRatio(double dB)
        {
            return Math.Pow(10, dB * 0.05);
        }

        public AudioMixer(int numCallers)
        {
            m_App = System.Windows.Application.Current;

            m_NumCallers = numCallers;

            // eight inputs plus one for the talkback input
            m_NumMixerInputs = 9;

            // callers all start off not receiving talkback
            m_TalkbackToCaller = new ObservableCollection<bool>();
            for (int i = 0; i < numCallers; i++)
            {
                m_TalkbackToCaller.Add(false);
            }

            // create the primary mappings a1 to a15
            CreatePrimaryMappings();

            // set up input volumes
            m_InputChannelVolumes = new List<ObservableCollection<double>>();
            m_InputChannelMutes = new List<ObservableCollection<bool>>();
            for (int i = 0; i < m_NumMixerInputs; i++)
            {
                m_InputChannelVolumes.Add(new ObservableCollection<double>());
                m_InputChannelMutes.Add(new ObservableCollection<bool>());
                for (int ch = 0; ch < MAX_CHANNELS; ch++)
                {
                    // ToRatio(0) is 1, so every input channel starts at unity gain and unmuted.
                    m_InputChannelVolumes[i].Add(ToRatio(0));
                    m_InputChannelMutes[i].Add(false);
                }
            }

            // set up output volumes
            m_OutputVolume_dB = new ObservableCollection<double>();
            m_OutputVolume_ro = new ObservableCollection<double>();
            m_IsOutputEnabled = new ObservableCollection<bool>();

            // we now take all 15 outputs
            for (int i = 0; i < 15; i++)
            {
                m_OutputVolume_dB.Add(0);
                m_OutputVolume_ro.Add(ToRatio(0));

                // for now, all outputs are enabled
                m_IsOutputEnabled.Add(true);

                // With N callers, output c takes input c, output N+c takes input N+c and output
                // 11+c takes input c; for N=3 that routes inputs 0–2 to outputs 0–2 and 11–13, and
                // inputs 3–5 to outputs 3–5. Each call also turns off every other input on that
                // output.
                for (int c = 0; c < m_NumCallers; c++)
                {
                    var inputNumCallers = new List<int> { c };
                    RestoreMappings(c, inputNumCallers);

                    // caller
                    // only one caller per output now
                    var inputNumOutputs = new List<int> { m_NumCallers + c };
                    RestoreMappings(m_NumCallers + c, inputNumOutputs);

                    // talkback
                    RestoreMappings(8 + 3 + c, inputNumCallers);
                }
            }

            // Only from here can SyncXml send. Every RestoreMappings call above hit its early
            // return, and sending earlier would have evaluated outputs whose volume entries had
            // not yet been added.
            m_TransmitXml = true;

            // the motherboard prefers output on 2,3
            SendToMotherboardPhones = FrameWork.Versions.CLR.Access.Setting("/features/send_preview_caller_to_motherboard_phones").Equals("true");

            // Registers with the messaging server under this name; ProcessXml ignores messages
            // until this has run.
            Initialize("UI|mixer:response");

            SyncXml();
        }

        /// <summary>
        /// Saves each input channel's ratio and mute, and each output's dB level and enable flag,
        /// as attributes on session elements. Names join the indices with no separator (input 1
        /// channel 0 gives InputVolume10), so they stay unique only while both indices are single
        /// digits.
        /// </summary>
        public void Save()
        {
            // input states

            for(int i = 0; i < m_InputChannelVolumes.Count; i++)
            {
                for(int ch = 0; ch < m_InputChannelVolumes[i].Count; ch++)
                {
                    var elName = "InputVolume" + i.ToString() + ch.ToString();
                    var value = m_InputChannelVolumes[i][ch];
                    var muted = m_InputChannelMutes[i][ch];

                    SessionHandler.GetSessionHandler().SetAttribute("value", Framework.UI.FixedConvert.ToString(value), elName, false);
                    SessionHandler.GetSessionHandler().SetAttribute("muted", muted ? "true" : "false", elName, false);

                }
            }

            // output states

            for(int i = 0; i < m_OutputVolume_dB.Count; i++)
            {
                var elName = "OutputVolume" + i.ToString();
                var value = m_OutputVolume_dB[i];
                var enabled = m_IsOutputEnabled[i];

                SessionHandler.GetSessionHandler().SetAttribute("value", Framework.UI.FixedConvert.ToString(value), elName, false);
                SessionHandler.GetSessionHandler().SetAttribute("enabled", enabled ? "true" : "false", elName, false);
            }


        }

        public void Load()
        {
            // Sending is held off so each restored value does not trigger its own send. The
            // earlier flag is put back afterwards, so inside StartChanges the final SyncXml also
            // stays silent until FinishChanges.
            var prevTransmit = m_TransmitXml;
            m_TransmitXml = false;
            // input states

            for(int i = 0; i < m_InputChannelVolumes.Count; i++)
            {
                for(int ch = 0; ch < m_InputChannelVolumes[i].Count; ch++)
                {
                    var elName = "InputVolume" + i.ToString() + ch.ToString();

                    var valueString = SessionHandler.GetSessionHandler().GetAttribute("value",elName);

                    // A missing or empty attribute leaves the current value in place.
                    if(!string.IsNullOrEmpty(valueString))
                    {
                        // value is ratio
                        SetInputVolumeRatio(i, ch, Framework.UI.FixedConvert.ToDouble(valueString));
                    }

                    var mutedString = SessionHandler.GetSessionHandler().GetAttribute("muted",elName);

                    if(!string.IsNullOrEmpty(mutedString))
                    {
                        SetInputChannelMuted(i, ch, mutedString == "true");
                    }
                }
            }

            // output states

            for(int i = 0; i < m_OutputVolume_dB.Count; i++)
            {
                var elName = "OutputVolume" + i.ToString();
                var valueString = SessionHandler.GetSessionHandler().GetAttribute("value", elName);

                // Outputs were saved in dB, so this goes through SetOutputVolume, which also
                // rebuilds the ratio.
                if(!string.IsNullOrEmpty(valueString))
                {
                    // value is dB
                    SetOutputVolume(i, Framework.UI.FixedConvert.ToDouble(valueString));
                }

                var enabledString = SessionHandler.GetSessionHandler().GetAttribute("enabled", elName);

                if(!string.IsNullOrEmpty(enabledString))
                {
                    SetOutputEnabled(i, enabledString == "true");
                }
            }

            m_TransmitXml = prevTransmit;
            SyncXml();
        }


        public int GetMixerInputNum(int hwInputNum)
        {
            return hwInputNum;
        }

        public int GetMixerOutputNum(int outputNum)
        {
            return outputNum;
        }


        // determines what the true volume of a mapping should be when calculating the sync xml
        private double GetMappingVolume(AudioMapping mapping)
        {
            // Starts from the mapping's own Active flag, which the talkback rules below may
            // override either way.
            var isMappingActive = mapping.Active;

            // these outputs are talkback feeds to callers
            if (mapping.OutputNum >= m_NumCallers && mapping.OutputNum < m_NumCallers * 2)
            {
                // For caller output N+k with caller k's talkback on, only input 8 is heard,
                // whatever the mapping flags say; with 3 callers and talkback to caller 1, output
                // 4 carries input 8 and drops input 4.
                if (m_TalkbackToCaller[mapping.OutputNum - m_NumCallers])
                {
                    isMappingActive = mapping.InputNum == 8;
                }
            }
            else if (mapping.OutputNum == 8 && !SendToMotherboardPhones)
            {
                // While any caller gets talkback, output 8 carries only those caller inputs whose
                // own talkback flag is set. Inputs at or above the caller count keep their Active
                // flag, and with no talkback at all nothing is overridden.
                if (m_TalkbackToCaller.Any(x => x) && mapping.InputNum < m_TalkbackToCaller.Count)
                {
                    // on out output 8, don't stop this ch from mapping if talkbackToCaller says so!
                    isMappingActive = m_TalkbackToCaller[mapping.InputNum];
                }
            }

            // A muted input channel or a disabled output forces 0 regardless of routing.
            if (!isMappingActive || m_InputChannelMutes[mapping.InputNum][mapping.InputChannel]
                || !m_IsOutputEnabled[mapping.OutputNum])
            {
                return 0;
            }

            // Levels multiply as ratios: input 1.0 at output ToRatio(-6) gives about 0.501.
            var volumeCalc = m_InputChannelVolumes[mapping.InputNum][mapping.InputChannel] * m_OutputVolume_ro[mapping.OutputNum];

            // Products at or below this floor go out as 0, e.g. 0.5 × 0.001 = 0.0005.
            if (volumeCalc > 0.001023)
            {
                return volumeCalc;
            }

            return 0;
        }


        /// <summary>
        /// Returns the live collection; edits made through it skip SyncXml and go out only with the
        /// next sync.
        /// </summary>
        public ObservableCollection<double> GetInputChannelVolumes(int forInput)
        {
            return m_InputChannelVolumes[forInput];
        }

        // echo back the read
        public double GetInputVolumeRatio(int inputNum, int channelNum)
        {
            return m_InputChannelVolumes[inputNum][channelNum];

        }

        // do not convert this .. just set it! (dB to ratio conversion will not
        // be symmetrical because of negative values)
        public void SetInputVolumeRatio(int inputNum, double ratio)
        {
            // Every channel of the input gets the same ratio, and one send follows only if at
            // least one channel differed.
            bool changed = false;

            for (int i = 0; i < m_InputChannelVolumes[inputNum].Count; i++)
            {
                changed |= m_InputChannelVolumes[inputNum][i] != ratio;
                m_InputChannelVolumes[inputNum][i] = ratio;
            }

            if (changed)
            {
                SyncXml();
            }
        }

        public void SetInputVolumeRatio(int inputNum, int channelNum, double ratio)
        {
            // An equal value returns without a send; the single-item setters below follow the same
            // pattern.
            if (m_InputChannelVolumes[inputNum][channelNum] == ratio)
            {
                return;
            }

            m_InputChannelVolumes[inputNum][channelNum] = ratio;

            SyncXml();
        }

        // returns an observablecollection type, but for muting only
        public ObservableCollection<bool> GetInputChannelMutes(int forInput)
        {
            return m_InputChannelMutes[forInput];
        }


        public bool IsInputChannelMuted(int inputNum, int channelNum)
        {
            return m_InputChannelMutes[inputNum][channelNum];
        }

        // mutes all channels at once
        public void SetInputMuted(int inputNum, bool muted)
        {
            // Sends once after the loop, and only if at least one channel's state differed.
            bool changed = false;

            for (int i = 0; i < m_InputChannelMutes[inputNum].Count; i++)
            {
                changed |= m_InputChannelMutes[inputNum][i] != muted;
                m_InputChannelMutes[inputNum][i] = muted;
            }

            if (changed)
            {
                SyncXml();
            }
        }

        public void SetInputChannelMuted(int inputNum, int channelNum, bool muted)
        {
            if (m_InputChannelMutes[inputNum][channelNum] == muted)
            {
                return;
            }

            m_InputChannelMutes[inputNum][channelNum] = muted;

            SyncXml();
        }

        /// <summary>
        /// Exposes the dB list; editing it directly neither updates the ratio list nor sends.
        /// </summary>
        public ObservableCollection<double> OutputVolumes => m_OutputVolume_dB;

        public double GetOutputVolume(int outputNum)
        {
            return m_OutputVolume_dB[outputNum];
        }

        public double GetOutputVolumeRatio(int outputNum)
        {
            return m_OutputVolume_ro[outputNum];
        }

        public void SetOutputVolume(int outputNum, double dB)
        {
            if (m_OutputVolume_dB[outputNum] == dB)
            {
                return;
            }

            // Both lists are written together so GetMappingVolume, which reads the ratio, sees the
            // new level.
            m_OutputVolume_dB[outputNum] = dB;
            m_OutputVolume_ro[outputNum] = ToRatio(dB);

            SyncXml();
        }

        public void SetOutputVolumeRatio(int outputNum, double ratio)
        {
            if (m_OutputVolume_ro[outputNum] == ratio)
            {
                return;
            }

            // The guard compares ratios here, and a ratio of 0 records -60 dB.
            m_OutputVolume_dB[outputNum] = ToDecibels(ratio);
            m_OutputVolume_ro[outputNum] = ratio;

            SyncXml();
        }


        public ObservableCollection<bool> IsOutputEnabledStates => m_IsOutputEnabled;

        public bool IsOutputEnabled(int outputNum)
        {
            return m_IsOutputEnabled[outputNum];
        }

        public void SetOutputEnabled(int outputNum, bool enabled)
        {
            if (m_IsOutputEnabled[outputNum] == enabled)
            {
                return;
            }

            m_IsOutputEnabled[outputNum] = enabled;

            SyncXml();
        }



        /// <summary>
        /// Indexed by caller. GetMappingVolume reads these flags on every sync, but changing them
        /// does not send anything itself, so a sync has to follow.
        /// </summary>
        public ObservableCollection<bool> TalkbackToCaller => m_TalkbackToCaller;


        #region Mappings

        // given input, given output, given # of channels, [default volume]
        private List<AudioMapping> CreateMapping(int inputNum, int outputNum, int numChannels, double volume)
        {
            // Outputs N to 2N-1 carry callers: there every input channel lands on output channel
            // 0, and elsewhere channel i goes to channel i.
            var callersOut = (outputNum >= m_NumCallers && outputNum < m_NumCallers * 2);

            var mappings = new List<AudioMapping>();

            // set up input x to the given number of channels of AudioMapping
            for (int i = 0; i < numChannels; i++)
            {
                // only first channel of each output for callers
                mappings.Add(new AudioMapping(inputNum, i, outputNum, callersOut ? 0 : i, volume, DEFAULT_SPEED));
            }

            return mappings;
        }

        private void CreatePrimaryMappings()
        {
            // Builds all 15 × 9 × 8 = 1080 mappings, each inactive at volume 0, so later routing
            // only toggles existing entries and never adds any.
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < m_NumMixerInputs; j++)
                {
                    m_Mappings.AddRange(CreateMapping(j, i, MAX_CHANNELS, 0));
                }
            }
        }

        /// <summary>
        /// Turns on every mapping of this output whose input is in the list and turns the rest on
        /// that output off, setting speed back to the default.
        /// </summary>
        private void RestoreMappings(int outputNum, List<int> inputNums)
        {
            foreach (var mapping in m_Mappings)
            {
                if (mapping.OutputNum == outputNum)
                {
                    if (inputNums.Contains(mapping.InputNum))
                    {
                        mapping.Active = true;
                        mapping.Speed = DEFAULT_SPEED;
                    }
                    else
                    {
                        mapping.Active = false;
                        mapping.Speed = DEFAULT_SPEED;
                    }
                }
            }

            SyncXml();
        }

        // the dictionary passed to this function specifies which input channels should be mapped to which output channels
        // int keys are output channels, int values are input channels (output = key, input = value)
        public void SetOutputToInput(int outputNum, int inputNum, Dictionary<int, int> setChannelsMap = null, int[] excludeInputs = null)
        {
            // A mapping on this output turns on when it comes from inputNum and, if a channel map
            // is given, its output channel maps to its input channel. Other inputs turn off unless
            // they are in excludeInputs, which keeps their state. The map {0:1, 1:0} swaps
            // channels: output channel 0 takes input channel 1, output channel 1 takes channel 0,
            // and inputNum's other pairs go off.
            foreach (var mapping in m_Mappings)
            {
                if (mapping.OutputNum == outputNum)
                {
                    if (mapping.InputNum == inputNum && (setChannelsMap == null || (setChannelsMap.ContainsKey(mapping.OutputChannel) &&
                        setChannelsMap[mapping.OutputChannel] == mapping.InputChannel)))
                    {
                        mapping.Active = true;
                        mapping.Speed = DEFAULT_SPEED;
                    }
                    else if (excludeInputs == null || !excludeInputs.Contains(mapping.InputNum))
                    {
                        mapping.Active = false;
                        mapping.Speed = DEFAULT_SPEED;
                    }
                }
            }

            SyncXml();

        }

        public void DeactivateOutput(int outputNum)
        {
            // Turns every mapping of the output off but leaves Speed untouched, unlike the other
            // routing methods.
            foreach (var mapping in m_Mappings)
            {
                if (mapping.OutputNum == outputNum)
                {
                    mapping.Active = false;
                }
            }

            SyncXml();

        }

        // maps each input in the list to the channel matching its position in the list
        public void SetOutputToInputs(int outputNum, List<int> inputNums)
        {
            // Returns without changes unless ControlsHelper.NotNullAndEmpty accepts the list.
            if (!ControlsHelper.NotNullAndEmpty(inputNums))
            {
                return;
            }

            // A single input takes all its channels through SetOutputToInput instead of the
            // position rule below.
            if (inputNums.Count == 1)
            {
                SetOutputToInput(outputNum, inputNums[0]);
                return;
            }

            foreach (var mapping in m_Mappings)
            {
                if (mapping.OutputNum == outputNum)
                {
                    // IndexOf gives -1 for inputs not in the list, which matches no channel, so
                    // those go off; with [3, 5], input 3 channel 0 and input 5 channel 1 stay on.
                    // A repeated input counts only at its first position.
                    if (mapping.InputChannel == inputNums.IndexOf(mapping.InputNum))
                    {
                        mapping.Active = true;
                        mapping.Speed = DEFAULT_SPEED;
                    }
                    else
                    {
                        mapping.Active = false;
                        mapping.Speed = DEFAULT_SPEED;
                    }
                }
            }

            SyncXml();

        }
        #endregion

        #region XML

        public void SendXmlString(string fcDestination, string xmlMessage)
        {
            // Wraps the text in the messaging library's Xml type and sends it to the named
            // destination.
            var xml = new Xml(xmlMessage);
            xml.Send(fcDestination);
        }

        /// <summary>
        /// Calls are not counted: one FinishChanges undoes any number of StartChanges calls.
        /// </summary>
        public void StartChanges()
        {
            // block xml sends
            m_TransmitXml = false;
        }

        public bool IsChanging => !m_TransmitXml;

        public void FinishChanges()
        {
            // send the xml
            m_TransmitXml = true;

            SyncXml();
        }

        public void SyncXml()
        {
            if (!m_TransmitXml)
            {
                return;
            }

            // When this is set, the prebuilt element is sent as it is, and the mapping and VU
            // sends are skipped.
            if (m_TempMappings != null)
            {
                SendXmlString(MIXER_SERVER_NAME, m_TempMappings.ToString());
                return;
            }

            XElement mappingsXml = new XElement("audiomixer_mappings");

            // One element per mapping, inactive ones included with vol 0, so each send describes
            // the whole routing.
            foreach (var mapping in m_Mappings)
            {
                double mapVolume = GetMappingVolume(mapping);

                XElement mapXml = new XElement("mapping",
                    new XAttribute("inputno", mapping.InputNum),
                    new XAttribute("inputchan", mapping.InputChannel),
                    new XAttribute("outputno", mapping.OutputNum),
                    new XAttribute("outputchan", mapping.OutputChannel),
                    new XAttribute("vol", mapVolume),
                    new XAttribute("speed", mapping.Speed));

                mappingsXml.Add(mapXml);
            }

            SendXmlString(MIXER_SERVER_NAME, mappingsXml.ToString());
            SyncSwitcherVUXml();
        }

        private void SyncSwitcherVUXml()
        {
            // Sends each input's channel ratios and mutes as attributes ch0, ch0_mute, ch1 and so
            // on, on one element per input, unaffected by routing or output levels.
            XElement nodes = new XElement("levels");

            for (int i = 0; i < m_InputChannelVolumes.Count; i++)
            {
                XElement node = new XElement("input", new XAttribute("num", i));

                for (int o = 0; o < m_InputChannelVolumes[i].Count; o++)
                {
                    node.Add(new XAttribute("ch" + o, m_InputChannelVolumes[i][o]));
                    node.Add(new XAttribute("ch" + o + "_mute", m_InputChannelMutes[i][o]));
                }

                nodes.Add(node);
            }

            SendXmlString("switcher|vu:command", nodes.ToString());
        }

        private void ProcessXml(XElement xml)
        {
            if (xml.Name == "refresh")
            {
                // The resend is queued on the dispatcher of the application captured in the
                // constructor rather than run in the caller's context; other root names are
                // ignored.
                m_App.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        SyncXml();
                    }));
                return;
            }


        }

        private void Initialize(string xmlServerName)
        {
            // Creates the server only once; a repeat call just marks the mixer initialized again.
            if (m_XmlServer == null)
            {
                m_XmlServer = new Server(xmlServerName, this);
            }

            m_Initialized = true;
        }

        public override void ProcessXml(Xml msg)
        {
            if (!m_Initialized)
            {
                return;
            }

            // process the mapping request
            var xml = XElement.Parse(msg.GetDataString());

            // The message text was parsed with XElement.Parse, which throws on malformed XML.
            ProcessXml(xml);
        }
        #endregion


        // to make mapping a bit easier
        private class AudioMapping
        {
            public int InputNum;
            public int InputChannel;
            public int OutputNum;
            public int OutputChannel;

            public double Volume;
            public double Speed;

            public bool Active;

            public AudioMapping(int inputNum, int inputChannel, int outputNum, int outputChannel, double volume, double speed)
            {
                InputNum = inputNum;
                InputChannel = inputChannel;
                OutputNum = outputNum;
                OutputChannel = outputChannel;
                Volume = volume;
                Speed = speed;
                // New mappings start inactive, so nothing is routed until a routing method turns
                // them on.
                Active = false;
            }
        }
    }
}
