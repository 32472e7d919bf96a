/*
 * Keeps the replay UI's model of an audio mixer and sends it to a mixer server as XML. Routing is
 * a flat list of per-channel input-to-output mappings. Their Active flags change when outputs go
 * live, go back to playback, or are swapped. Per-row volumes and enable flags scale each mapping
 * when the list is serialized. Nearly every state change ends in SyncXml, which rebuilds and sends
 * the whole list unless sending is suspended or a duplicate-on-all snapshot is in force. Incoming
 * server messages either ask for a resend or carry VU levels, which are passed to the UI
 * dispatcher for meter updates and throttled redraws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Components.UI.Config;
using System.Collections.Concurrent;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using Components.UI.VideoControls;

using Bool32 = System.Int32;
using ReplayServer = FrameWork.Communication3.CLR.Server;
using ByteBuffer = System.Collections.Generic.List<byte>;
using Base = FrameWork.Communication3.CLR;
using I64 = System.Int64;
using String_t = System.String;
using Components.UI.Macros;
using Components.UI.Ext;

using ULong_t = System.UInt64;
using UInt32_t = System.UInt32;

namespace Modules2.Replay.WPF
{
    #region Audio Mixer

    /// <summary>
    /// Links UI state to the mixer server. As a communications interface it receives server
    /// responses through the ProcessXml override. It sends commands through the main controller's
    /// SendXmlString to the mixer and audio-effects command servers.
    /// </summary>
    public class AudioMixer : Base.CommunicationsServerInterface
    {        
        /// <summary>
        /// Describes one routing from a single input channel to a single output channel. Mappings
        /// that pass through GetMappingVolume are sent with zero volume unless Active is set.
        /// </summary>
        private class AudioMapping
        {
            public int      InputNum; // 0 -> num inputs - 1
            public int      InputChannel; // 0 -> num channels (current aud-lock setting) - 1
            public int      OutputNum; // 0 -> num outputs - 1
            public int      OutputChannel; // 0 -> num channels (current aud-lock setting) - 1
            public double   Volume; // in dB (negative)
            /// <summary>
            /// Sent unchanged as the speed attribute. It holds DEFAULT_SPEED unless a timed auto
            /// swap has set it to the reciprocal of the transition duration.
            /// </summary>
            public double   Speed;
            public bool     Active;

            public AudioMapping(int inputNum, int inputChannel, int outputNum, int outputChannel, double volume, double speed)
            {
                InputNum      = inputNum;
                InputChannel  = inputChannel;
                OutputNum     = outputNum;
                OutputChannel = outputChannel;
                Volume        = volume;
                Speed         = speed;
                Active        = false;
            }
        }

        public enum MixerVuType
        {
            InputVu,
            OutputVu,
            UnknownVuType
        }

        /// <summary>
        /// Converts an amplitude ratio to dB with 20·log10. A ratio of zero, whose log would be
        /// negative infinity, is pinned to -60 so silent VU channels read as the meter floor.
        /// Example: 0.5 gives about -6.02 and 1 gives 0.
        /// </summary>
        public static double ToDecibels(double ratio)
        {
            if(ratio == 0)
                return -60;

            return 20 * Math.Log10(ratio);
        }

        /// <summary>
        /// Inverse of ToDecibels: 10^(dB/20), written as dB*0.05. Example: -6 dB gives about 0.501,
        /// 0 dB gives 1, and -60 dB gives 0.001.
        /// </summary>
        public static double ToRatio(double dB)
        {
            return Math.Pow(10, dB * 0.05);
        }

        /// <summary>
        /// These values are read once from the model constants in the constructor. MAX_CHANNELS
        /// sizes each mapping group and VU array. NUM_MIXER_INPUTS is the input count minus one, so
        /// per-input arrays hold NUM_MIXER_INPUTS + 1 entries while m_Mappings covers inputs 0 to
        /// NUM_MIXER_INPUTS - 1.
        /// </summary>
        private readonly int MAX_CHANNELS;
        private readonly int NUM_MIXER_INPUTS;
        private readonly int FX_INPUT_NUM;
        private readonly int PLAYBACK_MIXER_IN_OFFSET; // each playa has 4 input channels
        /// <summary>
        /// This is the output row whose mappings from FX_INPUT_NUM are created active. SwapOutputs
        /// also starts or stops the audio effect when this row is the swap target.
        /// </summary>
        private const    int FX_MAIN_OUTPUT_NUM = 1; // hardwired LIVE output

        private const double DEFAULT_SPEED = 100; // dB/s per second

        private const string MIXER_SERVER_NAME = "mixer:command";
        private const string FX_SERVER_NAME    = "audioeffects:command";

        private int m_NumInputs = 0;
        private int m_NumOutputs = 0;

        private MainController m_MainController = null;

        /// <summary>
        /// Each row's volume is held twice: in dB for the UI and persistence, and as a linear ratio
        /// (_ro) for multiplication in GetMappingVolume. SetInputVolume and SetOutputVolume keep
        /// the two in step.
        /// </summary>
        private ObservableCollection<double> m_OutputVolume_dB;
        private ObservableCollection<double> m_OutputVolume_ro;
        private ObservableCollection<bool>   m_IsOutputEnabled;

        private ObservableCollection<double> m_InputVolume_dB;
        private ObservableCollection<double> m_InputVolume_ro;
        private ObservableCollection<bool>   m_IsInputEnabled;

        /// <summary>
        /// Holds one 64-bit mask per input, read as an 8×8 matrix in which bit (outputChannel × 8 +
        /// inputChannel) routes that input channel to that output channel. DefaultRoutingMatrix
        /// sets bits 0, 9, 18 and so on up to 63, which is the diagonal, so channel n feeds channel
        /// n.
        /// </summary>
        private ObservableCollection<ULong_t> m_routingMasks;
        public static ULong_t DefaultRoutingMatrix = 0x8040201008040201;
        private ULong_t m_routingMaskCopy;

        // for vu display
        List<VolumeControl> m_VuControls = new List<VolumeControl>();

        // Mixer on/off state and overrides
        List<AudioMapping> m_Mappings   = new List<AudioMapping>();
        /// <summary>
        /// Mappings from the effects input to the live output. They are created active and
        /// serialized with m_Mappings, but swaps and live switching only walk m_Mappings.
        /// </summary>
        List<AudioMapping> m_fxMappings = new List<AudioMapping>();

        /// <summary>
        /// Mappings to the recorder outputs, numbered after the program outputs: input i goes to
        /// output i + m_NumOutputs. They are filled only when the routing feature setting is on,
        /// and are always sent at unity volume.
        /// </summary>
        List<AudioMapping> m_InputRecordMappings = new List<AudioMapping>(); 

        /// <summary>
        /// Gate for SyncXml. It is false during construction and while Load applies saved values,
        /// so the many setter calls send nothing until one final full sync.
        /// </summary>
        bool m_TransmitXml = false;

        /// <summary>
        /// Once DuplicateOutputOnAll sets this, SyncXml sends this fixed snapshot instead of the
        /// live mapping list. A negative output number clears it.
        /// </summary>
        XElement m_TempMappings = null;

        /// <summary>
        /// Holds the latest VU snapshot. ProcessXml writes it, and UpdateVUs takes and clears it
        /// through Interlocked.Exchange. Each snapshot is therefore shown at most once, and a newer
        /// snapshot replaces an unread older one.
        /// </summary>
        double[,] m_InputVuLevels  = null;
        double[,] m_OutputVuLevels = null;

        /// <summary>
        /// Handles to the last queued dispatcher work. A new update is queued only when the
        /// previous one is no longer pending, so a burst of VU messages collapses into one UI
        /// update.
        /// </summary>
        DispatcherOperation m_DispatchedValueUpdate  = null;
        DispatcherOperation m_DispatchedRenderUpdate = null;
        DateTime            m_LastRenderUpdateTime   = DateTime.MinValue;
        const int           MIN_RENDER_PERIOD        = 60; // 60 ms = 16fps
        /// <summary>
        /// Current minimum gap between redraws. UpdateRender adapts it to twice the time the last
        /// redraw took, never below MIN_RENDER_PERIOD.
        /// </summary>
        int                 m_RenderTimePeriod       = MIN_RENDER_PERIOD;

        /// <summary>
        /// m_AudioEffectLoaded gates PlayAudioEffect. m_PlayingEffect gates StopAudioEffect, so
        /// stop commands are sent only after a play.
        /// </summary>
        bool m_AudioEffectLoaded = false;
        bool m_PlayingEffect = false;

        /// <summary>
        /// The order of steps matters. Constants are read before CreateAllMappings sizes the
        /// mapping lists. Row lists are filled before any setter can index them. Each output's
        /// playback inputs are made active while m_TransmitXml is still false, so no partial lists
        /// are sent. Only after the server link exists does one SyncXml send the complete state.
        /// </summary>
        public AudioMixer(MainController parent)
        {
            m_MainController = parent;

            m_NumInputs  = m_MainController.Model.NumInputs;
            m_NumOutputs = m_MainController.Model.NumOutputs;

            MAX_CHANNELS              = parent.Model.Constants.GetConstantIntValue("#NUM_AUDIO_CHANNELS");
            NUM_MIXER_INPUTS          = parent.Model.Constants.GetConstantIntValue("#AUD_IN_COUNT") - 1;
            FX_INPUT_NUM              = parent.Model.Constants.GetConstantIntValue("#AUD_FX_MAIN_OUTPUT");
            PLAYBACK_MIXER_IN_OFFSET  = parent.Model.Constants.GetConstantIntValue("#AUD_IN_XDDR_1A");
            // _NumChannels is static, so the static NumChannels properties report the value set by
            // the most recently constructed mixer.
            _NumChannels = MAX_CHANNELS;

            CreateAllMappings();

            m_routingMasks           = new ObservableCollection<ULong_t>();
            m_InputVolume_dB         = new ObservableCollection<double>();
            m_InputVolume_ro         = new ObservableCollection<double>();
            m_IsInputEnabled         = new ObservableCollection<bool>();
            // There are NUM_MIXER_INPUTS + 1 input rows, one more than the inputs covered by
            // m_Mappings. All start at 0 dB (ratio 1) and enabled.
            for (var i = 0; i < NUM_MIXER_INPUTS + 1; i++)
            {
                m_InputVolume_dB.Add(0);
                m_InputVolume_ro.Add(ToRatio(0));
                m_IsInputEnabled.Add(true);
            }
            var shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            // Routing masks and their shortcuts are sized by m_NumInputs rather than
            // NUM_MIXER_INPUTS.
            for (var i = 0; i < m_NumInputs; i++)
            {
                m_routingMasks.Add(DefaultRoutingMatrix);
                // Shortcut names are one-based, so index 0 uses input1_routing_mask_0.
                // OnRoutingMaskShortcut parses the number back and subtracts one.
                var shortcutName = "input" + (i + 1) + "_routing_mask_0";
                shortcuts.SetState(shortcutName, RoutingMasks[i]); // init shortcut value to match actual values
                shortcuts.AttachToShortcut(shortcutName, OnRoutingMaskShortcut);
            }
            m_OutputVolume_dB        = new ObservableCollection<double>();
            m_OutputVolume_ro        = new ObservableCollection<double>();
            m_IsOutputEnabled        = new ObservableCollection<bool>();
            for (var i = 0; i < m_NumOutputs; i++)
            {
                m_MainController.Model.Output(i).PropertyChanged += OnOutputModelPropertyChanged;

                m_OutputVolume_dB.Add(0);
                m_OutputVolume_ro.Add(ToRatio(0));
                m_IsOutputEnabled.Add(true);

                var mixerInputs = new List<int>();
                // Output i is fed by the playa at the same index, and that playa's mixer inputs
                // become the active mappings for the output row.
                GetMixerInputsForPlaya(m_MainController.Playa(i).ID, mixerInputs);

                RestoreMappings(i, mixerInputs);
            }

            m_TransmitXml = true;

            // Opens the server that receives mixer responses. ProcessXml ignores messages until
            // this has run.
            Initialize("UI|mixer:response");

            SyncXml();
        }

        /// <summary>
        /// Writes each input and output row as session attributes named InputVolume{i} or
        /// OutputVolume{i}, with value (dB) and enabled. Routing masks are written as decimal
        /// strings only when the routing feature setting reads true. Load reads the same names
        /// back.
        /// </summary>
        public void Save()
        {
            for (var i = 0; i < m_InputVolume_dB.Count; i++)
            {
                var attrValue = Framework.UI.FixedConvert.ToString(m_InputVolume_dB[i]);
                var attrWill  = m_IsInputEnabled[i];

                var attrName  = "InputVolume" + i;

                SessionHandler.GetSessionHandler().SetAttribute("value", attrValue, attrName);
                SessionHandler.GetSessionHandler().SetAttribute("enabled", attrWill ? "true" : "false", attrName);
            }

            for (var i = 0; i < m_OutputVolume_dB.Count; i++)
            {
                var attrValue = Framework.UI.FixedConvert.ToString(m_OutputVolume_dB[i]);
                var attrWill  = m_IsOutputEnabled[i];

                var attrName  = "OutputVolume" + i;

                SessionHandler.GetSessionHandler().SetAttribute("value", attrValue, attrName);
                SessionHandler.GetSessionHandler().SetAttribute("enabled", attrWill ? "true" : "false", attrName);
            }

            if (FrameWork.Versions.CLR.Access.Setting("/features/audiomixer_routing").Equals("true"))
            {
                for (var i = 0; i < m_routingMasks.Count; i++)
                {
                    var attrName  = "RoutingMask" + i;
                    string attrValue = m_routingMasks[i].ToString();

                    SessionHandler.GetSessionHandler().SetAttribute("value", attrValue, attrName);
                }
            }
        }

        /// <summary>
        /// Suspends sending while it replays saved values through the public setters, so their
        /// change checks and recorder messages still run. It then restores the previous transmit
        /// flag and sends once. Missing or empty attributes leave a row unchanged.
        /// </summary>
        public void Load()
        {
            bool sendXml = m_TransmitXml;
            m_TransmitXml = false;

            for (var i = 0; i < m_InputVolume_dB.Count; i++)
            {
                var attrName  = "InputVolume" + i;

                string attrValue = SessionHandler.GetSessionHandler().GetAttribute("value", attrName);
                if (!string.IsNullOrEmpty(attrValue))
                {
                    SetInputVolume(i, Framework.UI.FixedConvert.ToDouble(attrValue));
                }

                string enabled = SessionHandler.GetSessionHandler().GetAttribute("enabled", attrName);
                if (!string.IsNullOrEmpty(enabled))
                {
                    SetInputEnabled(i, enabled == "true");
                }
            }

            for (var i = 0; i < m_OutputVolume_dB.Count; i++)
            {
                var attrName  = "OutputVolume" + i;

                string attrValue = SessionHandler.GetSessionHandler().GetAttribute("value", attrName);
                if (!string.IsNullOrEmpty(attrValue))
                {
                    SetOutputVolume(i, Framework.UI.FixedConvert.ToDouble(attrValue));
                }

                string enabled = SessionHandler.GetSessionHandler().GetAttribute("enabled", attrName);
                if (!string.IsNullOrEmpty(enabled))
                {
                    SetOutputEnabled(i, enabled == "true");
                }
            }

            if (FrameWork.Versions.CLR.Access.Setting("/features/audiomixer_routing").Equals("true")) { 
                for (var i = 0; i < m_routingMasks.Count; i++)
                {
                    var attrName = "RoutingMask" + i;

                    string attrValue = SessionHandler.GetSessionHandler().GetAttribute("value", attrName);
                    if (!string.IsNullOrEmpty(attrValue))
                    {
                        ULong_t tmp;
                        // TryParse leaves tmp at 0 when the stored text is not a valid unsigned
                        // number, so such a value sets that input's routing mask to 0.
                        ulong.TryParse(attrValue, out tmp);
                        SetRoutingMask(i, tmp);
                    }
                }
            }

            m_TransmitXml = sendXml;

            SyncXml();
        }

        // Internal mixer has the same indicies as the visible one.
        public int GetMixerInputNum(int hwInputNum)
        {
            return hwInputNum;
        }

        public int GetMixerOutputNum(int outputNum)
        {
            return outputNum;
        }

        /// <summary>
        /// Mixer input number of the effects return, taken from the #AUD_FX_MAIN_OUTPUT constant.
        /// </summary>
        public int GetMixerFxNum()
        {
            return FX_INPUT_NUM;
        }

        /// <summary>
        /// Exposes the live collection, so bound views see changes made through SetRoutingMask.
        /// </summary>
        public ObservableCollection<ULong_t> RoutingMasks
        {
            get
            {
                return m_routingMasks;
            }
        }

        private static int _NumChannels= 16;
        public static int NumChannels
        {
            get { return _NumChannels; }
        }


        /// <summary>
        /// Capped at 8 because a routing mask holds only an 8×8 channel matrix. For example, 16
        /// channels gives 8 and 2 channels gives 2.
        /// </summary>
        public static int NumChannelsForRoutingPane
        {
            get
            {
                return _NumChannels <= 8 ? _NumChannels : 8;
            }
        }
        
        public ULong_t RoutingMaskCopy
        {
            get
            {
                return m_routingMaskCopy;
            }
            set
            {
                m_routingMaskCopy = value;
            }
        }

        /// <summary>
        /// Indexes the collection directly, so an index outside the list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ULong_t GetRoutingMask(int inputNum)
        {
            return m_routingMasks[inputNum];
        }

        /// <summary>
        /// Ignores out-of-range indexes and unchanged values. It only stores the mask, and
        /// replacing an ObservableCollection item raises a change notification.
        /// ApplyRoutingToMapping and ApplyInputRoutingToMapping turn a mask into mappings.
        /// </summary>
        public void SetRoutingMask(int inputNum, ULong_t mask)
        {
            if (inputNum < 0 || inputNum >= m_routingMasks.Count)
                return;

            if (m_routingMasks[inputNum] == mask)
            {
                return;
            }

            m_routingMasks[inputNum] = mask;
        }

        // Retrieve the volume for a given mapping taking into account the current enabled states and
        // volumes of the inputs and output rows.
        private double GetMappingVolume(AudioMapping mapping)
        {
            // An inactive mapping, a disabled input row or a disabled output row each send zero
            // volume.
            if (!mapping.Active || !m_IsInputEnabled[mapping.InputNum] || !m_IsOutputEnabled[mapping.OutputNum])
                return 0;
            // The volume is the product of the two row ratios. For example, input -6 dB (0.501)
            // and output -6 dB (0.501) give about 0.251, i.e. -12 dB. Input -30 dB and output -30
            // dB give 0.001, which falls under the cutoff.
            var volume = m_InputVolume_ro[mapping.InputNum] * m_OutputVolume_ro[mapping.OutputNum];
            if (!(volume > 0.001023))
                return 0; // turn off anything at or below about -60 dB
            return volume;
        }

        /// <summary>
        /// Pads the VU meter input settings with default items until there is one per mixer input.
        /// Existing items are kept.
        /// </summary>
        public void CreateSettings()
        {
            while(m_MainController.Model.VuMeterSettings.Input.Count < NUM_MIXER_INPUTS)
                m_MainController.Model.VuMeterSettings.AddDefaultItemToList("Input", null);
        }

        /// <summary>
        /// Registers a meter for VU and redraw updates. A meter already registered is not added
        /// twice, and the call returns false.
        /// </summary>
        public bool AddVU(VolumeControl vu)
        {
            if (m_VuControls.Contains(vu))
                return false;

            m_VuControls.Add(vu);

            return true;
        }

        /// <summary>
        /// Copies one row of levels into the meter. It skips when the snapshot is null (already
        /// taken or never received), when the meter has no mixer row, or when the row is outside
        /// the array. Channels stop at whichever of the meter and the array is narrower.
        /// </summary>
        private void UpdateVU(double[,] levels, VolumeControl vu)
        {
            if (levels == null || vu.MixerVuNum < 0 || levels.GetLength(0) <= vu.MixerVuNum)
                return;

            for (var channelKey = 0; channelKey < vu.NumChannels && channelKey < levels.GetLength(1); channelKey++)
                vu.UpdateVU(channelKey, levels[vu.MixerVuNum, channelKey]);
        }

        // run in UI thread context
        private void UpdateVUs()
        {
            // Exchange takes the snapshot and leaves null, so a pass with no new message since the
            // last one sends nothing to the meters.
            var input = Interlocked.Exchange(ref m_InputVuLevels, null);
            var output = Interlocked.Exchange(ref m_OutputVuLevels, null);
            foreach (var vu in m_VuControls)
            {
                // Meters of UnknownVuType are skipped.
                switch (vu.MixerVuType)
                {
                    case MixerVuType.InputVu:
                        UpdateVU(input, vu);
                        break;
                    case MixerVuType.OutputVu:
                        UpdateVU(output, vu);
                        break;
                }
            }
        }

        // run in lower frequency UI thread context
        private void UpdateRender()
        {
            // Redraws are throttled: if less than m_RenderTimePeriod has passed since the last
            // one, this call does nothing.
            var lastUpdate = DateTime.Now;
            if (lastUpdate - m_LastRenderUpdateTime < TimeSpan.FromMilliseconds(m_RenderTimePeriod))
                return;

            var totalTimeSpentInRender = 0;
            foreach (var vu in m_VuControls)
            {
                totalTimeSpentInRender += vu.UpdateRender();
            }

            // The summed render times are treated as milliseconds. Example: meters taking 45 ms in
            // total set the next gap to 90 ms, while 20 ms would give 40, raised to the 60 ms
            // floor.
            m_RenderTimePeriod = totalTimeSpentInRender *2;
            if (m_RenderTimePeriod < MIN_RENDER_PERIOD)
                m_RenderTimePeriod = MIN_RENDER_PERIOD;

            m_LastRenderUpdateTime = lastUpdate;
        }

        public ObservableCollection<double> InputVolumes
        {
            get
            {
                return m_InputVolume_dB;
            }
        }

        public double GetInputVolume(int inputNum) 
        {
            return m_InputVolume_dB[inputNum];
        }

        // Value is desired srcgain
        public void SetInputVolume(int inputNum, double dB)
        {
            // Unchanged values return early, so nothing is sent. Otherwise the dB and ratio lists
            // are updated together, the NDI recorder gets the new gain, and the mixer gets a full
            // resync.
            if (m_InputVolume_dB[inputNum] == dB)
                return;

            m_InputVolume_dB[inputNum] = dB;
            m_InputVolume_ro[inputNum] = ToRatio(dB);

            SetInputRecordLevel(inputNum, dB);

            SyncXml();
        }

        private void SetInputRecordLevel(int inputNum, double dB)
        {
            // The XML is built only when the controller uses the NDI recorder. The gain is
            // formatted with the invariant culture, so the decimal separator stays a dot whatever
            // the UI locale.
            if (!m_MainController.UsingNdiRecorder)
                return;

            String xml = String.Format(System.Globalization.CultureInfo.InvariantCulture, "<record_level input_no=\"{0}\" input_gain=\"{1}\" />", inputNum, dB);

            m_MainController.SendXmlString(m_MainController.ProxyServerName, xml);
        }

        public ObservableCollection<bool> IsInputEnabledStates
        {
            get
            {
                return m_IsInputEnabled;
            }
        }

        public bool IsInputEnabled(int inputNum)
        {
            return m_IsInputEnabled[inputNum];
        }

        public void SetInputEnabled(int inputNum, bool enabled)
        {
            if (m_IsInputEnabled[inputNum] == enabled)
                return;

            m_IsInputEnabled[inputNum] = enabled;

            // Disabling sends -60 dB to the recorder, and re-enabling restores the row's stored dB
            // value.
            SetInputRecordLevel(inputNum, enabled ? m_InputVolume_dB[inputNum] : -60);

            SyncXml();
        }

        public ObservableCollection<double> OutputVolumes
        {
            get
            {
                return m_OutputVolume_dB;
            }
        }

        public double GetOutputVolume(int outputNum)
        {
            return m_OutputVolume_dB[outputNum];
        }

        public void SetOutputVolume(int outputNum, double dB)
        {
            // Same early return and paired dB and ratio update as SetInputVolume, without any
            // recorder message.
            if (m_OutputVolume_dB[outputNum] == dB)
                return;

            m_OutputVolume_dB[outputNum] = dB;
            m_OutputVolume_ro[outputNum] = ToRatio(dB);
            
            SyncXml();
        }

        public ObservableCollection<bool> IsOutputEnabledStates
        {
            get
            {
                return m_IsOutputEnabled;
            }
        }

        public bool IsOutputEnabled(int outputNum)
        {
            return m_IsOutputEnabled[outputNum];
        }

        public void SetOutputEnabled(int outputNum, bool enabled)
        {
            if (m_IsOutputEnabled[outputNum] == enabled)
                return;

            m_IsOutputEnabled[outputNum] = enabled;

            SyncXml();
        }

        /// <summary>
        /// Exchanges the active inputs of two output rows by flipping Active on the matching
        /// mappings, channel by channel. Rows that are negative, out of range or identical do
        /// nothing. An input active on both rows ends inactive on both, because the deactivate test
        /// comes first.
        /// </summary>
        public void SwapOutputs(int rowTo, int rowFrom, bool bAuto)
        {
            if (rowTo < 0 || rowFrom < 0 || rowTo >= m_NumOutputs || rowFrom >= m_NumOutputs || rowTo == rowFrom)
                return;

            // handle effect starting/stopping
            if (rowTo == FX_MAIN_OUTPUT_NUM)
            {
                // Moving onto the live row starts the effect on an auto transition and stops it on
                // a cut.
                if(bAuto)
                    PlayAudioEffect();
                else
                    StopAudioEffect();
            }

            // get mapped inputs for each row
            var inputNumsTo = new List<int>();
            var inputNumsFrom = new List<int>();
            // Both lists are built before any flag changes, so the swap reads the original state
            // of both rows. An input appears once per active channel.
            foreach(var mapping in m_Mappings)
            {
                if (!mapping.Active)
                    continue;
                if (mapping.OutputNum == rowFrom)
                    inputNumsFrom.Add(mapping.InputNum);
                else if (mapping.OutputNum == rowTo)
                    inputNumsTo.Add(mapping.InputNum);
            }

            // speed calc
            var speed = DEFAULT_SPEED;
            // Timed auto transitions fade at 1/Duration, so a Duration of 2 gives 0.5. Cuts and
            // zero-length transitions use DEFAULT_SPEED.
            if (bAuto && m_MainController.Model.AutoTransParams.Duration > 0)
                speed = 1.0 / m_MainController.Model.AutoTransParams.Duration;

            // apply mapping swap
            for (var i = 0; i < m_Mappings.Count; i++)
            {
                if (m_Mappings[i].OutputNum == rowTo) // From this one to "rowFrom"
                {
                    if (inputNumsTo.Contains(m_Mappings[i].InputNum))
                    {
                        m_Mappings[i].Speed = speed;
                        m_Mappings[i].Active = false;
                    }
                    else if (inputNumsFrom.Contains(m_Mappings[i].InputNum))
                    {
                        m_Mappings[i].Speed = speed;
                        m_Mappings[i].Active = true;
                    }
                }
                else if (m_Mappings[i].OutputNum == rowFrom) // From this one to "rowTo"
                {
                    if (inputNumsFrom.Contains(m_Mappings[i].InputNum))
                    {
                        m_Mappings[i].Speed = speed;
                        m_Mappings[i].Active = false;
                    }
                    else if (inputNumsTo.Contains(m_Mappings[i].InputNum))
                    {
                        m_Mappings[i].Speed = speed;
                        m_Mappings[i].Active = true;
                    }
                }
            }

            SyncXml();
        }

        /// <summary>
        /// Reacts to an output's mode or live-camera change by re-deriving that output's active
        /// mappings. The output's index is found by reference comparison against the model, and
        /// unknown senders are ignored.
        /// </summary>
        void OnOutputModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var model = sender as OutputModel;
            if(model == null || e == null)
                return;

            var outputNum = -1;
            for(var i = 0; i < m_MainController.Model.NumOutputs; i++)
            {
                if (model == m_MainController.Model.Output(i))
                {
                    outputNum = i;
                    break;
                }
            }

            if (outputNum < 0)
                return;

            if (e.PropertyName == "ActiveMode")
            {
                if (m_MainController.DoingOutputSwap)
                    return; // will be handled in SwapOutputs

                // Leaving live mode returns the output to its playa's playback inputs. Entering
                // live mode activates only the live camera's input.
                if (model.ActiveMode != OutputModel.Mode.eLive)
                {
                    var mixerInputs = new List<int>();
                    GetMixerInputsForPlaya(m_MainController.Playa(outputNum).ID, mixerInputs);
                    RestoreMappings(outputNum, mixerInputs);
                }
                else
                {
                    SetToLive(outputNum, model.LiveCamera);
                }
            }
            else if (e.PropertyName == "LiveCamera")
            {
                if (m_MainController.DoingOutputSwap)
                    return; // will be handled in SwapOutputs
                if (model.ActiveMode != OutputModel.Mode.eLive)
                    return; // don't need to handle it here
                SetToLive(outputNum, model.LiveCamera);
            }
        }

        /// <summary>
        /// Appends the four mixer inputs of playa 0 or playa 1, offset from
        /// PLAYBACK_MIXER_IN_OFFSET. With an offset of 10, playa 0 gets 10, 11, 14, 16 and playa 1
        /// gets 12, 13, 15, 17. Any other ID adds nothing, so RestoreMappings would then deactivate
        /// every input on that output. The list is not cleared first.
        /// </summary>
        private void GetMixerInputsForPlaya(int playaIdx, List<int> mixerInputs)
        {
            if (playaIdx == 0)
            {
                mixerInputs.Add(PLAYBACK_MIXER_IN_OFFSET); 
                mixerInputs.Add(PLAYBACK_MIXER_IN_OFFSET + 1); 
                mixerInputs.Add(PLAYBACK_MIXER_IN_OFFSET + 4); 
                mixerInputs.Add(PLAYBACK_MIXER_IN_OFFSET + 6); 
            }

            if (playaIdx == 1)
            {
                mixerInputs.Add(PLAYBACK_MIXER_IN_OFFSET + 2); 
                mixerInputs.Add(PLAYBACK_MIXER_IN_OFFSET + 3); 
                mixerInputs.Add(PLAYBACK_MIXER_IN_OFFSET + 5); 
                mixerInputs.Add(PLAYBACK_MIXER_IN_OFFSET + 7); 
            }
        }

        /// <summary>
        /// When the routing feature is on, rewrites this input's mappings on every output from its
        /// routing mask. Only the first 8 channels, further limited by _NumChannels, are examined,
        /// so mappings on higher channels stay as they are. A set bit adds a missing mapping,
        /// active only if that output is live on this input. A clear bit removes an existing
        /// mapping, including the same-channel ones made at construction.
        /// </summary>
        public void ApplyRoutingToMapping(int inputNum)
        {
            if (!FrameWork.Versions.CLR.Access.Setting("/features/audiomixer_routing").Equals("true"))
                return;

            var mask = GetRoutingMask(inputNum);

            for (var output = 0; output < m_NumOutputs; output++)
            {
                for (var outputChannel = 0; outputChannel < 8; outputChannel++)
                {
                    for (var inputChannel = 0; inputChannel < 8; inputChannel++)
                    {
                        if (outputChannel >= _NumChannels || inputChannel >= _NumChannels)
                            continue;

                        // The bit index is outputChannel × 8 + inputChannel, so input channel 0 to
                        // output channel 1 is bit 8.
                        var rki = (outputChannel << 3) + inputChannel;
                        if (((mask >> rki) & 0x01) == 1)
                        {
                            // Add mapping if not already exists
                            var updateIdx = m_Mappings.FindIndex(m => (m.InputNum == inputNum) && (m.InputChannel == inputChannel) &&
                                (m.OutputNum == output) && (m.OutputChannel == outputChannel));
                            if (updateIdx == -1)
                            {
                                m_Mappings.Add(
                                    new AudioMapping(inputNum, inputChannel, output, outputChannel, 0, DEFAULT_SPEED));
                                // if we belong to output that is active, then set ourselves active as well
                                m_Mappings.Last().Active = m_MainController.Model.Output(output).ActiveMode == OutputModel.Mode.eLive &&
                                             inputNum == m_MainController.Model.Output(output).LiveCamera;
                            }
                        }
                        else
                        {
                             // Remove mapping if already exists
                            var removeIdx = m_Mappings.FindIndex(m => (m.InputNum == inputNum) && (m.InputChannel == inputChannel) &&
                               (m.OutputNum == output) && (m.OutputChannel == outputChannel));
                            if (removeIdx != -1)
                                m_Mappings.RemoveAt(removeIdx);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes the mask the same way as ApplyRoutingToMapping, but applies it to this input's
        /// recorder mappings, whose output is inputNum + m_NumOutputs. With 4 program outputs,
        /// input 2 records on output 6. This method ends with a full resync.
        /// </summary>
        public void ApplyInputRoutingToMapping(int inputNum)
        {
            if (!FrameWork.Versions.CLR.Access.Setting("/features/audiomixer_routing").Equals("true"))
                return;

            var mask = GetRoutingMask(inputNum);
            var output = inputNum + m_NumOutputs;

            for (var outputChannel = 0; outputChannel < 8; outputChannel++)
            {
                for (var inputChannel = 0; inputChannel < 8; inputChannel++)
                {
                    if (outputChannel >= _NumChannels || inputChannel >= _NumChannels)
                        continue;

                    var rki = (outputChannel << 3) + inputChannel;
                    if (((mask >> rki) & 0x01) == 1)
                    {
                        // Add mapping if not already exists
                        var updateIdx = m_InputRecordMappings.FindIndex(m => (m.InputNum == inputNum) && (m.InputChannel == inputChannel) &&
                            (m.OutputNum == output) && (m.OutputChannel == outputChannel));
                        if (updateIdx == -1)
                        {
                            m_InputRecordMappings.Add(new AudioMapping(inputNum, inputChannel, output, outputChannel, 0, DEFAULT_SPEED));
                        }
                    }
                    else
                    {
                        // Remove mapping if already exists
                        var removeIdx = m_InputRecordMappings.FindIndex(m => (m.InputNum == inputNum) && (m.InputChannel == inputChannel) &&
                           (m.OutputNum == output) && (m.OutputChannel == outputChannel));
                        if (removeIdx != -1)
                        {
                            m_InputRecordMappings.RemoveAt(removeIdx);
                        }
                    }
                }
            }
            SyncXml();
        }

        /// <summary>
        /// Builds one mapping per channel, channel n to channel n, all inactive. For example, 16
        /// channels gives 16 mappings.
        /// </summary>
        private List<AudioMapping> CreateMapping(int inputNum, int outputNum, int numChannels, double volume)
        {
            var mapping = new List<AudioMapping>();
            for (var channelKey = 0; channelKey < numChannels; channelKey++)
            {
                mapping.Add(new AudioMapping(inputNum, channelKey, outputNum, channelKey, volume, DEFAULT_SPEED));
            }
            return mapping;
        }

        /// <summary>
        /// Creates the complete mapping list once: every output × every mixer input × MAX_CHANNELS,
        /// all inactive. For example, 2 outputs, 10 inputs and 16 channels give 320 mappings.
        /// Effects mappings to the live output are created active, and recorder mappings exist only
        /// when the routing feature is on.
        /// </summary>
        private void CreateAllMappings()
        {
            for (var output = 0; output < m_NumOutputs; output++)
            {
                for (var inputNum = 0; inputNum < NUM_MIXER_INPUTS; inputNum++)
                {
                    m_Mappings.AddRange(CreateMapping(inputNum, output, MAX_CHANNELS, 0));
                }
            }

            m_fxMappings.AddRange(CreateMapping(FX_INPUT_NUM, FX_MAIN_OUTPUT_NUM, MAX_CHANNELS, 0));
            foreach (var mapping in m_fxMappings)
            {
                mapping.Active = true;
            }

            if (FrameWork.Versions.CLR.Access.Setting("/features/audiomixer_routing").Equals("true"))
            {
                for (var inputNum = 0; inputNum < m_NumInputs; inputNum++)
                {
                    m_InputRecordMappings.AddRange(CreateMapping(inputNum, inputNum + m_NumOutputs, MAX_CHANNELS, 0));
                }
            }

            // activate/deactive appropriate mappings
            // done after creation of each output so will do nothing here
        }

        /// <summary>
        /// Activates exactly the listed inputs on one output, deactivates the rest and resets their
        /// fade speed. Other outputs are untouched.
        /// </summary>
        private void RestoreMappings(int outputNum, List<int> inputNums)
        {
            foreach(var mapping in m_Mappings)
            {
                if(mapping.OutputNum == outputNum)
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

        private void OnRoutingMaskShortcut(object sender, Components.UI.Shortcuts.ShortcutEventArgs args)
        {
            // 'args.ShortcutName' is "input#_routing_mask_0"
            // extract input # from string
            var parts = args.ShortcutName.Split('_')[0].Replace("input", "");
            // Example: input3_routing_mask_0 splits to input3, leaves 3, and becomes index 2. A
            // name whose number does not parse is ignored.
            int inputNum = -1;
            if (!int.TryParse(parts, out inputNum))
                return;
            --inputNum; // index values start from 0, input numbers start from 1

            if (inputNum < 0 || inputNum >= RoutingMasks.Count)
                return;

            // Only values already typed as ULong_t are accepted. Other types are ignored rather
            // than converted.
            if (!(args.Value is ULong_t))
                return;

            SetRoutingMask(inputNum, (ULong_t)args.Value);
        }

        /// <summary>
        /// Makes inputNum the only active input on the output. The routing mask then adds or
        /// removes channel mappings for that input before the state is sent.
        /// </summary>
        private void SetToLive(int outputNum, int inputNum)
        {
            foreach (var mapping in m_Mappings)
            {
                if (mapping.OutputNum == outputNum)
                {
                    if (mapping.InputNum == inputNum)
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

            ApplyRoutingToMapping(inputNum);

            SyncXml();
        }

        /// <summary>
        /// A negative outputNum ends duplication and resends the normal list. Otherwise the
        /// mappings of outputNum are copied to every output, with the volumes and speeds they have
        /// now, into a snapshot that SyncXml sends from then on. Later volume or routing changes do
        /// not reach the server until the snapshot is cleared.
        /// </summary>
        public void DuplicateOutputOnAll(int outputNum)
        {
            if(outputNum < 0)
            {
                m_TempMappings = null;
                SyncXml();
                return;
            }

            var xml = new XElement("audiomixer_mappings");
            var origMap = m_Mappings.Where(m => m.OutputNum == outputNum);

            for (var outputNumber = 0; outputNumber < m_NumOutputs; outputNumber++)
                foreach (var mapping in origMap)
                {
                    var volume = GetMappingVolume(mapping);
                    var mappingXml = new XElement("mapping",
                        new XAttribute("inputno",    mapping.InputNum),
                        new XAttribute("inputchan",  mapping.InputChannel),
                        new XAttribute("outputno",   outputNumber),
                        new XAttribute("outputchan", mapping.OutputChannel),
                        new XAttribute("vol",        volume),
                        new XAttribute("speed",      mapping.Speed));
                    xml.Add(mappingXml);
                }

            m_TempMappings = xml;

            SyncXml();
        }

        public void LoadAudioEffect(string path, string pathReverse)
        {
            // Null paths count as empty. Slot 0 gets the forward file and slot 1 the reverse file,
            // and the effect counts as loaded if either path is non-empty. Both slot updates are
            // always sent, even with empty filenames.
            if(path == null)
                path = String.Empty;

            if(pathReverse == null)
                pathReverse = String.Empty;

            if (String.IsNullOrEmpty(path) && String.IsNullOrEmpty(pathReverse))
                m_AudioEffectLoaded = false;
            else
                m_AudioEffectLoaded = true;

            XElement xml = new XElement("audio_effects_update", new XElement("slot", new XAttribute("no", 0), new XAttribute("filename", path)));

            m_MainController.SendXmlString(FX_SERVER_NAME, xml.ToString());

            xml = new XElement("audio_effects_update", new XElement("slot", new XAttribute("no", 1), new XAttribute("filename", pathReverse)));

            m_MainController.SendXmlString(FX_SERVER_NAME, xml.ToString());
        }

        public void PlayAudioEffect()
        {
            // Plays slot 1 when the auto transition is set to reverse, otherwise slot 0, at normal
            // rate. Nothing is sent when no effect file is loaded.
            if (!m_AudioEffectLoaded)
                return;

            m_PlayingEffect = true;

            bool reverse = false;
            if(m_MainController !=null && m_MainController.Model != null && m_MainController.Model.AutoTransParams != null)
                reverse = m_MainController.Model.AutoTransParams.Reverse;

            XElement xml = new XElement("audio_effects_play", new XAttribute("no", reverse ? 1 : 0), new XAttribute("play_rate", "1.0"));

            m_MainController.SendXmlString(FX_SERVER_NAME, xml.ToString());
        }

        public void StopAudioEffect()
        {
            if (!m_PlayingEffect)
                return;

            m_PlayingEffect = false;

            // Both slots are stopped, because only a single playing flag is kept and not which
            // slot was played.
            XElement xml = new XElement("audio_effects_stop", new XAttribute("no", 0));

            m_MainController.SendXmlString(FX_SERVER_NAME, xml.ToString());

            xml = new XElement("audio_effects_stop", new XAttribute("no", 1));

            m_MainController.SendXmlString(FX_SERVER_NAME, xml.ToString());
        }

        private void SyncXml()
        {
            // Rebuilds the whole mapping list and sends it in one message, so the server always
            // gets complete state rather than changes. Program and effects mappings carry the
            // effective volume from GetMappingVolume. Recorder mappings always carry ratio 1 (0
            // dB), whatever the row volumes or Active flags.
            if (!m_TransmitXml)
                return;

            if(m_TempMappings != null)
            {
                m_MainController.SendXmlString(MIXER_SERVER_NAME, m_TempMappings.ToString());
                return;
            }

            var xml = new XElement("audiomixer_mappings");
            foreach (var mapping in m_Mappings)
            {
                var volume = GetMappingVolume(mapping);
                var mappingXml = new XElement("mapping",
                    new XAttribute("inputno",      mapping.InputNum),
                    new XAttribute("inputchan",    mapping.InputChannel),
                    new XAttribute("outputno",     mapping.OutputNum),
                    new XAttribute("outputchan",   mapping.OutputChannel),
                    new XAttribute("vol",          volume),
                    new XAttribute("speed",        mapping.Speed));
                xml.Add(mappingXml);
            }
            foreach (var mapping in m_fxMappings)
            {
                var volume = GetMappingVolume(mapping);
                var mappingXml = new XElement("mapping",
                    new XAttribute("inputno",      mapping.InputNum),
                    new XAttribute("inputchan",    mapping.InputChannel),
                    new XAttribute("outputno",     mapping.OutputNum),
                    new XAttribute("outputchan",   mapping.OutputChannel),
                    new XAttribute("vol",          volume),
                    new XAttribute("speed",        mapping.Speed));
                xml.Add(mappingXml);
            }
            foreach (var mapping in m_InputRecordMappings)
            {
                var volume = ToRatio(0);
                var mappingXml = new XElement("mapping",
                    new XAttribute("inputno", mapping.InputNum),
                    new XAttribute("inputchan", mapping.InputChannel),
                    new XAttribute("outputno", mapping.OutputNum),
                    new XAttribute("outputchan", mapping.OutputChannel),
                    new XAttribute("vol", volume),
                    new XAttribute("speed", mapping.Speed));
                xml.Add(mappingXml);
            }

            m_MainController.SendXmlString(MIXER_SERVER_NAME, xml.ToString());
        }

        private void ProcessXml(XElement xml)
        {
            // Handles messages from the mixer server: refresh queues a full resend on the UI
            // dispatcher, and vu_levels updates meters. Other element names are ignored.
            if (xml.Name == "refresh")
            {
                m_MainController.TheApp.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => SyncXml()));
            }
            else if (xml.Name == "vu_levels")
            {
                // Fresh arrays are made per message, so rows or channels missing from it read as
                // 0, which ToDecibels turns into -60 dB.
                var inputs = new double[NUM_MIXER_INPUTS+1, MAX_CHANNELS];
                var outputs = new double[m_NumOutputs, MAX_CHANNELS];
                foreach (var changed in xml.Elements())
                {
                    double[,] levels = null;
                    if (changed.Name == "input")
                        levels = inputs;
                    else if (changed.Name == "output")
                        levels = outputs;

                    if (levels != null)
                    {
                        // Elements with a missing or out-of-range num are skipped, as are child
                        // elements other than input and output.
                        var num  = ((int?)changed.Attribute("num")).GetValueOrDefault(-1);
                        if (0 <= num && num < levels.GetLength(0))
                        {
                            for (var channelKey = 0; channelKey < levels.GetLength(1); channelKey++)
                                levels[num, channelKey] = ToDecibels(((double?)changed.Attribute("ch" + channelKey)).GetValueOrDefault());
                        }
                    }
                }
                // Publishing replaces any unread snapshot, and UpdateVUs picks up whichever is
                // newest.
                Interlocked.Exchange(ref m_InputVuLevels, inputs);
                Interlocked.Exchange(ref m_OutputVuLevels, outputs);

                // Value updates run at Normal priority. Redraws run at Render priority with their
                // own throttle in UpdateRender.
                if (m_DispatchedValueUpdate == null || m_DispatchedValueUpdate.Status != DispatcherOperationStatus.Pending)
                    m_DispatchedValueUpdate = m_MainController.TheApp.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(UpdateVUs));

                if (m_DispatchedRenderUpdate == null || m_DispatchedRenderUpdate.Status != DispatcherOperationStatus.Pending)
                    m_DispatchedRenderUpdate = m_MainController.TheApp.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(UpdateRender));
            }
        }

        #region ServerInterface

        private bool m_Initialized = false;
        private Base.Server m_XmlServer = null;

        private void Initialize(string xmlServerName)
        {
            // The server is created only once, with this object as its message handler. A later
            // call keeps the existing server.
            if (m_XmlServer == null)
            {
                m_XmlServer = new Base.Server(xmlServerName, this);
            }
            m_Initialized = true;
        }

        public override void ProcessXml(Base.Xml msg)
        {
            // Drops anything received before Initialize, then parses the payload as XML and passes
            // it to the private overload.
            if (!m_Initialized) return;
            XElement xml = XElement.Parse(msg.GetDataString());
            ProcessXml(xml);
        }

        #endregion Server Interface

    }
    #endregion Audio Mixer
}
