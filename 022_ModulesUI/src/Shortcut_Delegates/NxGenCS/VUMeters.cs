using System;
using Modules.UI;
using System.Linq;
using Modules.UI.OutputConfig;
using System.Windows.Threading;
using System.Collections.Generic;
using Components.UI.Ext;
using System.Collections.Concurrent;
using Components.UI.AudioMixer;
using Components.UI.Controls;
using static Components.UI.Controls.ControlsHelper;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Controls.Utilities;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public class VUMeters
    {
        #region class_variables
        bool _timerAlreadyStarted = false;
        const int DoublePrecision = 5;
        DispatcherTimer _vutimer;

        public enum FlexAudio
        {
            none,
            microphone,
            talkback,
            lineout1,
            lineout2
        }

        private ConcurrentDictionary<string, List<(int, double?)>> AudioVUNameMapping;
        private ConcurrentDictionary<string, List<(int, double?)>> PreviousAudioVUNameMapping;
        private Dictionary<FlexAudio, string> _flexAudioMapping;
        public IAudioMixer AudioMixer => NxGenCS.AudioMixer;
        readonly double VU_METER_TIMER = 155.5;
        NDItoSurfaceConnection _ndiSurCon = LazySingleton<NDItoSurfaceConnection>.Instance;
        #endregion

        #region constructor
        public VUMeters()
        {
            _flexAudioMapping = new Dictionary<FlexAudio, string>();
            _flexAudioMapping.Add(FlexAudio.lineout1, "(Flex In 1)");
            _flexAudioMapping.Add(FlexAudio.lineout2, "(Flex In 2)");
            _flexAudioMapping.Add(FlexAudio.microphone, "(Flex Microphone)");
            _flexAudioMapping.Add(FlexAudio.talkback, "(Flex Talkback)");
            // The DispatcherTimer runs ticks on the dispatcher of TheTCHDLive at background
            // priority. Setting IsEnabled starts it straight away.
            _vutimer = new DispatcherTimer(TimeSpan.FromMilliseconds(VU_METER_TIMER), DispatcherPriority.Background, Vutimer_Tick, NxGenCS.TheTCHDLive.Dispatcher);
            _vutimer.IsEnabled = true;
        }
        #endregion

        #region public and internal methods
        /// <summary>
        /// This method will set the value index pairs in Flex.cs
        /// Note that ports are indexed from 0, but when you send
        /// them up to Flex, they are indexed from 1
        /// </summary>
        public void SetAudioIndexes(IFlexCS iflexCS)
        {
            ResetFlexAudioVUNameMappings();
        }

        /// <summary>
        /// Reset mappings for flex audio port number to input to output VU using the AVS
        /// </summary>
        internal void ResetFlexAudioVUNameMappings()
        {
            if (AudioVUNameMapping == null)
            {
                AudioVUNameMapping = new ConcurrentDictionary<string, List<(int, double?)>>();

                // The first number in each tuple is the port sent to the surface. Keys are matched
                // against mixer VU names after their whitespace is removed.
                AudioVUNameMapping.TryAdd("input 1", new List<(int, double?)> { (0, null) });       //order matters, it must corellate with a Flex Index which determines the order ports to are set
                AudioVUNameMapping.TryAdd("input 2", new List<(int, double?)> { (1, null) });       //Port ##
                AudioVUNameMapping.TryAdd("input 3", new List<(int, double?)> { (2, null) });
                AudioVUNameMapping.TryAdd("input 4", new List<(int, double?)> { (3, null) });
                AudioVUNameMapping.TryAdd("input 5", new List<(int, double?)> { (4, null) });
                AudioVUNameMapping.TryAdd("input 6", new List<(int, double?)> { (5, null) });
                AudioVUNameMapping.TryAdd("input 7", new List<(int, double?)> { (6, null) });
                AudioVUNameMapping.TryAdd("input 8", new List<(int, double?)> { (7, null) });
                AudioVUNameMapping.TryAdd("talkback", new List<(int, double?)> {
                    (8, null),                                      //Flex 7 has 9 instances of the Microphone Talkback
                    (2, null)});                                    //Flex Dual has only 1 Instance of the Microphone Talkback

                AudioVUNameMapping.TryAdd("ddr 1", new List<(int, double?)> { (9, null) });
                AudioVUNameMapping.TryAdd("ddr 2", new List<(int, double?)> { (10, null) });
                AudioVUNameMapping.TryAdd("sound", new List<(int, double?)> { (11, null) });
                AudioVUNameMapping.TryAdd("rec1", new List<(int, double?)> { (12, null) });
                AudioVUNameMapping.TryAdd("rec2", new List<(int, double?)> { (13, null) });
                AudioVUNameMapping.TryAdd("rec3", new List<(int, double?)> { (14, null) });
                AudioVUNameMapping.TryAdd("rec4", new List<(int, double?)> { (15, null) });
                AudioVUNameMapping.TryAdd("stream1", new List<(int, double?)> { (16, null) });
                AudioVUNameMapping.TryAdd("stream2", new List<(int, double?)> { (17, null) });
                AudioVUNameMapping.TryAdd("aux1", new List<(int, double?)> {
                    (18, null),                                     //Flex 7 has 19 instances of the AUX Send to mix with the output
                    (1, null)});                                    //Flex Dual has only 1 Instance of the AUX Send  to mix with the output
                AudioVUNameMapping.TryAdd("master", new List<(int, double?)> {
                    (19, null),                                     //Flex 7 has 20 instances of the Master to mix with the output
                    (0, null)});                                    //Flex Dual has only 1 Instance of the Master to mix with the output
                AudioVUNameMapping.TryAdd("phones", new List<(int, double?)> {
                    (20, null),                                     //Flex 7 has 21 instances of the Microphone Talkback
                    (3, null)});                                    //Flex Dual has only 1 Instance of the Phones to Mix with the output port

                // The previous map must hold the same keys and the same list shapes as the current
                // map. The send step indexes it by key and by slot position without checking.
                PreviousAudioVUNameMapping = new ConcurrentDictionary<string, List<(int, double?)>>();
                PreviousAudioVUNameMapping.TryAdd("input 1", new List<(int, double?)> { (0, null) });       //order matters, it must corellate with a Flex Index which determines the order ports to are set
                PreviousAudioVUNameMapping.TryAdd("input 2", new List<(int, double?)> { (1, null) });       //Port ##
                PreviousAudioVUNameMapping.TryAdd("input 3", new List<(int, double?)> { (2, null) });
                PreviousAudioVUNameMapping.TryAdd("input 4", new List<(int, double?)> { (3, null) });
                PreviousAudioVUNameMapping.TryAdd("input 5", new List<(int, double?)> { (4, null) });
                PreviousAudioVUNameMapping.TryAdd("input 6", new List<(int, double?)> { (5, null) });
                PreviousAudioVUNameMapping.TryAdd("input 7", new List<(int, double?)> { (6, null) });
                PreviousAudioVUNameMapping.TryAdd("input 8", new List<(int, double?)> { (7, null) });
                PreviousAudioVUNameMapping.TryAdd("talkback", new List<(int, double?)> {
                    (8, null),                                      //Flex 7 has 9 instances of the Microphone Talkback
                    (2, null)});                                    //Flex Dual has only 1 Instance of the Microphone Talkback

                PreviousAudioVUNameMapping.TryAdd("ddr 1", new List<(int, double?)> { (9, null) });
                PreviousAudioVUNameMapping.TryAdd("ddr 2", new List<(int, double?)> { (10, null) });
                PreviousAudioVUNameMapping.TryAdd("sound", new List<(int, double?)> { (11, null) });
                PreviousAudioVUNameMapping.TryAdd("rec1", new List<(int, double?)> { (12, null) });
                PreviousAudioVUNameMapping.TryAdd("rec2", new List<(int, double?)> { (13, null) });
                PreviousAudioVUNameMapping.TryAdd("rec3", new List<(int, double?)> { (14, null) });
                PreviousAudioVUNameMapping.TryAdd("rec4", new List<(int, double?)> { (15, null) });
                PreviousAudioVUNameMapping.TryAdd("stream1", new List<(int, double?)> { (16, null) });
                PreviousAudioVUNameMapping.TryAdd("stream2", new List<(int, double?)> { (17, null) });
                PreviousAudioVUNameMapping.TryAdd("aux1", new List<(int, double?)> {
                    (18, null),                                      //Flex 7 has 19 instances of the AUX Send to mix with the output
                    (1, null)});                                     //Flex Dual has only 1 Instance of the AUX Send  to mix with the output
                PreviousAudioVUNameMapping.TryAdd("master", new List<(int, double?)> {
                    (19, null),                                      //Flex 7 has 20 instances of the Master to mix with the output
                    (0, null)});                                     //Flex Dual has only 1 Instance of the Master to mix with the output
                PreviousAudioVUNameMapping.TryAdd("phones", new List<(int, double?)> {
                    (20, null),                                      //Flex 7 has 21 instances of the Microphone Talkback
                    (3, null)});                                     //Flex Dual has only 1 Instance of the Phones to Mix with the output port

            }
            else
            {
                // Each entry is replaced with fresh lists whose values are null. Because both the
                // current and previous maps are reset, the next send treats every slot as changed
                // and resends it.
                AudioVUNameMapping["input 1"] = new List<(int, double?)> { (0, null) };    //order matters, it must corellate with a Flex Index which determines the order ports to are set
                AudioVUNameMapping["input 2"] = new List<(int, double?)> { (1, null) };    //Port ##
                AudioVUNameMapping["input 3"] = new List<(int, double?)> { (2, null) };
                AudioVUNameMapping["input 4"] = new List<(int, double?)> { (3, null) };
                AudioVUNameMapping["input 5"] = new List<(int, double?)> { (4, null) };
                AudioVUNameMapping["input 6"] = new List<(int, double?)> { (5, null) };
                AudioVUNameMapping["input 7"] = new List<(int, double?)> { (6, null) };
                AudioVUNameMapping["input 8"] = new List<(int, double?)> { (7, null) };
                AudioVUNameMapping["talkback"] = new List<(int, double?)> {
                                                (8, null),      //Flex 7 has 9 instances of the Microphone Talkback
                                                (2, null)};     //Flex Dual has only 1 Instance of the Microphone Talkback

                AudioVUNameMapping["ddr 1"] = new List<(int, double?)> { (9, null) };
                AudioVUNameMapping["ddr 2"] = new List<(int, double?)> { (10, null) };
                AudioVUNameMapping["sound"] = new List<(int, double?)> { (11, null) };
                AudioVUNameMapping["rec1"] = new List<(int, double?)> { (12, null) };
                AudioVUNameMapping["rec2"] = new List<(int, double?)> { (13, null) };
                AudioVUNameMapping["rec3"] = new List<(int, double?)> { (14, null) };
                AudioVUNameMapping["rec4"] = new List<(int, double?)> { (15, null) };
                AudioVUNameMapping["stream1"] = new List<(int, double?)> { (16, null) };
                AudioVUNameMapping["stream2"] = new List<(int, double?)> { (17, null) };
                AudioVUNameMapping["aux1"] = new List<(int, double?)> {
                                                (18, null),     //Flex 7 has 19 instances of the AUX Send to mix with the output
                                                (1, null)};     //Flex Dual has only 1 Instance of the AUX Send  to mix with the output
                AudioVUNameMapping["master"] = new List<(int, double?)> {
                                                (19, null),     //Flex 7 has 20 instances of the Master to mix with the output
                                                (0, null)};     //Flex Dual has only 1 Instance of the Master to mix with the output
                AudioVUNameMapping["phones"] = new List<(int, double?)> {
                                                (20, null),     //Flex 7 has 21 instances of the Microphone Talkback
                                                (3, null)};     //Flex Dual has only 1 Instance of the Phones to Mix with the output port

                PreviousAudioVUNameMapping["input 1"] = new List<(int, double?)> { (0, null) };    //order matters, it must corellate with a Flex Index which determines the order ports to are set
                PreviousAudioVUNameMapping["input 2"] = new List<(int, double?)> { (1, null) };    //Port ##
                PreviousAudioVUNameMapping["input 3"] = new List<(int, double?)> { (2, null) };
                PreviousAudioVUNameMapping["input 4"] = new List<(int, double?)> { (3, null) };
                PreviousAudioVUNameMapping["input 5"] = new List<(int, double?)> { (4, null) };
                PreviousAudioVUNameMapping["input 6"] = new List<(int, double?)> { (5, null) };
                PreviousAudioVUNameMapping["input 7"] = new List<(int, double?)> { (6, null) };
                PreviousAudioVUNameMapping["input 8"] = new List<(int, double?)> { (7, null) };
                PreviousAudioVUNameMapping["talkback"] = new List<(int, double?)> {
                (8, null),      //Flex 7 has 9 instances of the Microphone Talkback
                (2, null)};     //Flex Dual has only 1 Instance of the Microphone Talkback

                PreviousAudioVUNameMapping["ddr 1"] = new List<(int, double?)> { (9, null) };
                PreviousAudioVUNameMapping["ddr 2"] = new List<(int, double?)> { (10, null) };
                PreviousAudioVUNameMapping["sound"] = new List<(int, double?)> { (11, null) };
                PreviousAudioVUNameMapping["rec1"] = new List<(int, double?)> { (12, null) };
                PreviousAudioVUNameMapping["rec2"] = new List<(int, double?)> { (13, null) };
                PreviousAudioVUNameMapping["rec3"] = new List<(int, double?)> { (14, null) };
                PreviousAudioVUNameMapping["rec4"] = new List<(int, double?)> { (15, null) };
                PreviousAudioVUNameMapping["stream1"] = new List<(int, double?)> { (16, null) };
                PreviousAudioVUNameMapping["stream2"] = new List<(int, double?)> { (17, null) };
                PreviousAudioVUNameMapping["aux1"] = new List<(int, double?)> {
                (18, null),      //Flex 7 has 19 instances of the AUX Send to mix with the output
                (1, null)};      //Flex Dual has only 1 Instance of the AUX Send  to mix with the output
                PreviousAudioVUNameMapping["master"] = new List<(int, double?)> {
                (19, null),      //Flex 7 has 20 instances of the Master to mix with the output
                (0, null)};      //Flex Dual has only 1 Instance of the Master to mix with the output
                PreviousAudioVUNameMapping["phones"] = new List<(int, double?)> {
                (20, null),      //Flex 7 has 21 instances of the Microphone Talkback
                (3, null)};      //Flex Dual has only 1 Instance of the Phones to Mix with the output port
            }
        }

        /// <summary>
        /// The method is called when the VU timer ticks. It refreshes the VU levels
        /// of all mapped audio sources and sends them to the surfaces.
        /// </summary>
        private void Vutimer_Tick(object sender, EventArgs e)
        {
            // The flag is set on the first tick. After that, StartVUTicking does nothing.
            if (!_timerAlreadyStarted)
            {
                _timerAlreadyStarted = true;
            }
            if (AudioMixer != null)
            {
                if (AudioVUNameMapping != null)
                {
                    // All updates and sends for every surface happen under the shared
                    // outgoing-message lock. This keeps the mapping values and the message
                    // building consistent with each other.
                    lock (ProcessOutgoingMsgs.objLock) //lock this thread down for all flex instances
                    {
                        foreach (var audio_input_src in AudioVUNameMapping)
                        {
                            if (audio_input_src.Key.FastEquals( "stream1") || audio_input_src.Key.FastEquals("stream2"))
                            {
                                if( NxGenCS.TheTCHDLive != null 
                                    && NxGenCS.TheTCHDLive.OutputConfigPanel != null 
                                    && NxGenCS.TheTCHDLive.OutputConfigPanel.Rows != null)
                                {
                                    // Output rows are matched by their title with whitespace
                                    // removed, compared case-insensitively with the key. For
                                    // example, a row titled "Stream 1" matches "stream1". When no
                                    // row matches, the meter is not updated.
                                    var streamEnum =NxGenCS.TheTCHDLive.OutputConfigPanel.Rows
                                        .Where(row => string.Compare(row.RowTitle.RemoveWhitespaceFast(), audio_input_src.Key, ignoreCase: true) == 0);
                                    
                                    //check to see if it found the stream
                                    if ( streamEnum.Count() != 0)
                                    {
                                        var firstStream = streamEnum.First();
                                        // Gain in 0..10 becomes a multiplier in 0..15. For
                                        // example, a gain of 5 gives 7.5 and a gain of 0 gives 0.
                                        // The scaled level then goes through dB and is clamped to
                                        // -60..20 before it becomes a 0..1 meter value.
                                        double scalingGainFactor = ConvertRange(0.0, 10.0, 0.0, 15.0, firstStream.Gain);
                                        double scalingGainByVal = firstStream.VULevel * scalingGainFactor;

                                        double clamped = Clamp(AudioUtilities.RatioToDB(scalingGainByVal), -60, 20);
                                        double streamOutputLevel = FlexDBtoRatio(clamped);
                                        // A disabled stream shows 0 whatever its measured level
                                        // is.
                                        UpdateVUData(audio_input_src, firstStream.IsDisabled ? 0 : streamOutputLevel);
                                    }
                                }
                            }
                            else if( audio_input_src.Key.FastEquals( "rec1") 
                                || audio_input_src.Key.FastEquals("rec2")
                                || audio_input_src.Key.FastEquals("rec3")
                                || audio_input_src.Key.FastEquals("rec4"))
                            {
                                // Record rows are matched by a zero-based Index, so the trailing
                                // number of the key is reduced by one. For example, "rec3" looks
                                // for Index 2. If there is no record config or no matching row,
                                // the entry keeps its previous value for this tick.
                                var targetname = AbstractFlex.TheRecordConfig?.AllRecordRows?.Where(rec => rec.Index == audio_input_src.Key.ExtractNumberAtEnd() - 1);
                                
                                if( targetname != null && targetname.Count() != 0)
                                {
                                    var record = targetname.First();
                                    double scalingGainFactor = ConvertRange(0.0, 10.0, 0.0, 15.0, record.Gain);
                                    double scalingGainByVal = record.VULevel * scalingGainFactor;

                                    //convert from ratio to dB            adjust  to writable levels
                                    double clamped = Clamp(AudioUtilities.RatioToDB(scalingGainByVal), -60, 20);
                                    double streamOutputLevel = FlexDBtoRatio(clamped);
                                    // An unchecked record row shows 0.
                                    UpdateVUData(audio_input_src, record.IsChecked ? streamOutputLevel : 0);
                                }
                            }
                            else
                            {
                                // Mixer VU values are already in dB, so they are clamped and
                                // converted directly, with no gain scaling. A name that is missing
                                // from VuLookup leaves the meter unchanged.
                                if (AudioMixer.VuLookup.TryGetValue(audio_input_src.Key.RemoveWhitespaceFast(), out (double Left, double Right) vuValues))
                                {
                                    //convert from dB                       adjust to writable ratio
                                    double leftVU = FlexDBtoRatio(Clamp(vuValues.Left, -60, 20));
                                    double rightVU = FlexDBtoRatio(Clamp(vuValues.Right, -60, 20));
                                    // The louder of the two channels drives the single meter. For
                                    // example, left 0.6 and right 0.75 shows 0.75.
                                    double avg = Math.Max(leftVU, rightVU); // use the maximmum of both levels at any point in time
                                    var stream = GetAudioInputStream(audio_input_src.Key.RemoveWhitespaceFast());
                                    if (stream != null)
                                    {
                                        // No update is made when no preset input or output matches
                                        // the name. A silent stream shows 0.
                                        UpdateVUData(audio_input_src, stream.IsSilent ? 0 : avg);
                                    }
                                }
                            }
                        }

                        if (NxGenCS.SendVUMessages)
                        {
                            SendVUData();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a level clamped to -60..20 dB onto the surface range 0..1, rounded to two places.
        /// For example, -60 gives 0, 20 gives 1, 0 dB gives 60 / 80 = 0.75, and -12 dB gives 0.6. A
        /// value outside -60..20 would give a ratio outside 0..1, so callers clamp first.
        /// </summary>
        private static double FlexDBtoRatio(double ClampedAudioLevel)
        { 
            return Math.Round((ClampedAudioLevel - (-60)) / (80), 2, MidpointRounding.AwayFromZero);
        }

        internal IAudioStream GetAudioInputStream(string AudioName)
        {
            var _audioMixer4 = (AudioMixer4)AudioMixer;
            // The name is first matched exactly, ignoring case. If that fails, it is matched with
            // whitespace removed on both sides. Only after both fail are the preset outputs
            // searched.
            var withPrsnt = _audioMixer4.AudioMixerConfig.ActivePreset.Inputs.Where(inputStream => string.Compare(inputStream.Id, AudioName, ignoreCase: true) == 0);
            if (withPrsnt.Count() == 0)
            {
                withPrsnt = _audioMixer4.AudioMixerConfig.ActivePreset.Inputs.Where(inputStream => string.Compare(inputStream.Id.RemoveWhitespaceFast(), AudioName.RemoveWhitespaceFast(), ignoreCase: true) == 0);
            }
            if (withPrsnt.Count() == 0)
            {
                //Check for prsnts for local playback
                return _audioMixer4.AudioMixerConfig.ActivePreset.Outputs.Where(outputStream => string.Compare(outputStream.Id, AudioName, ignoreCase: true) == 0).FirstOrDefault();
            }

            return withPrsnt.FirstOrDefault();
        }

        internal List<InputStream> GetTalkBackEnabledAudioInputStream(bool returnAPPStoo = true)
        {
            var talkBackInputSources = new List<InputStream>();
            foreach (var is1 in (AudioMixer as AudioMixer4).AudioMixerConfig.ActivePreset.Inputs)
            {
                // An input counts as a talkback source when it has a direct source set. When
                // returnAPPStoo is true, an input named "APPS" also counts.
                if (is1.TalkShowDirectSource != -1 || (returnAPPStoo && is1.DisplayName.FastEquals("APPS")))
                {
                    talkBackInputSources.Add(is1);
                }
            }
            if (talkBackInputSources.Count == 0)
            {
                return new List<InputStream>();
            }
            return talkBackInputSources;
        }
        /// <summary>
        /// Lock and update
        /// </summary>
        /// <param name="iflexCS"></param>
        internal void SendVUDefaults(IFlexCS iflexCS)
        {
            lock (ProcessOutgoingMsgs.objLock)
            {
                SetAudioIndexes(iflexCS);
                // After the reset every value is null, so this writes 0 into every slot. The send
                // that follows then pushes zeros to all ports, because the previous values are
                // also null.
                AudioVUNameMapping.ForEach(audio_src => UpdateVUData(audio_src, 0)); //zeroing out next send

                if (NxGenCS.SendVUMessages)
                {
                    SendVUData();
                }
            }
        }
        #endregion
        
        #region private methods
        /// <summary>
        /// Only call with a lock statement for ProcessOutgoingMsgs.objLock
        /// </summary>
        /// <param name="audio_input_src"></param>
        /// <param name="avgNewValue"></param>
        private void UpdateVUData(KeyValuePair<string, List<(int, double?)>> audio_input_src, double avgNewValue)
        {
            (int, double?) first = audio_input_src.Value.First();
            // A null level means the slot has not been filled since the last reset, so it is
            // written unconditionally. Otherwise it is written only when the new value differs
            // from the current one.
            if (first.Item2 is double)
            {
                first = audio_input_src.Value.First();
                if (first.Item2.Value != avgNewValue)
                {
                    // Both slots always receive the same level. Each slot keeps its own port
                    // number, which comes from the first and last list items.
                    AudioVUNameMapping[audio_input_src.Key][0] = (audio_input_src.Value.First().Item1, avgNewValue);
                    if (AudioVUNameMapping[audio_input_src.Key].Count > 1) //only update if its a new value
                    {
                        AudioVUNameMapping[audio_input_src.Key][1] = (audio_input_src.Value.Last().Item1, avgNewValue);
                    }
                }
            }
            else
            {
                AudioVUNameMapping[audio_input_src.Key][0] = (audio_input_src.Value.First().Item1, avgNewValue);
                if (AudioVUNameMapping[audio_input_src.Key].Count > 1) //only update if its a new value
                {
                    AudioVUNameMapping[audio_input_src.Key][1] = (audio_input_src.Value.Last().Item1, avgNewValue);
                }
            }
        }

        /// <summary>
        /// Only call with a lock statement for ProcessOutgoingMsgs.objLock
        /// </summary>
        private void SendVUData()
        {
            // Nothing is sent until at least one surface model reports that it is ready for full
            // responses. Mapping values are still updated in the meantime.
            if (NxGenCS.IsReadyToSendFullResponses || FlexPro.FlexDual.IsReadyToSendFullResponses)
            {
                if (NxGenCS.SendVUMessages)
                {
                    // Callers already hold this lock. Monitor locks are re-entrant for the same
                    // thread, so taking it again here does not block.
                    lock (ProcessOutgoingMsgs.objLock)
                    {
                        foreach (var kv in AudioVUNameMapping)
                        {
                            // The position within each mapping list selects the surface model.
                            // Slot 0 carries the port for NxGenCS and slot 1 carries the port for
                            // FlexPro.FlexDual. Entries with a single slot therefore only ever
                            // reach NxGenCS surfaces. Only talkback, aux1, master and phones reach
                            // FlexDual surfaces.
                            foreach (var item in kv.Value.Select((x, i) => new { VUData = x, FlexTypeIndex = i }))
                            {
                                if (item.VUData.Item2 is double)
                                {
                                    _ndiSurCon.FlexCSList.Keys.ForEach(iflexcs =>
                                    {
                                        if (iflexcs is NxGenCS && item.FlexTypeIndex == 0)                                   //Flex7s talkback has its own VU meter reading
                                        {
                                            // The value is skipped when it equals what was last
                                            // recorded as sent for this slot. A null previous
                                            // value, as left by a reset, always lets the value
                                            // through.
                                            if (PreviousAudioVUNameMapping[kv.Key][item.FlexTypeIndex].Item2 is double prevVUData //if value has changed
                                            && PreviousAudioVUNameMapping[kv.Key][item.FlexTypeIndex].Item2 == item.VUData.Item2)
                                            {
                                                return;
                                            }
                                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(iflexcs,
                                                        ProcessOutgoingMsgs.MsgType.vu,
                                                        item.VUData.Item1,                             //port  7       - Flex is indexed starting at 0
                                                        item.VUData.Item2);                            //data  7
                                            return;
                                        }

                                        if (iflexcs is FlexPro.FlexDual && item.FlexTypeIndex == 1)                          //Flex Duals   Talkback is only configured as an Output port at VU meter reading 1
                                        {
                                            if (PreviousAudioVUNameMapping[kv.Key][item.FlexTypeIndex].Item2 is double prevVUData //if value has changed
                                                && PreviousAudioVUNameMapping[kv.Key][item.FlexTypeIndex].Item2 == item.VUData.Item2)
                                            {
                                                return;
                                            }
                                            ProcessOutgoingMsgs.BuildProcessOutgoingMessage(iflexcs,
                                                        ProcessOutgoingMsgs.MsgType.vu,
                                                        item.VUData.Item1,                             //port  2       - Flex is indexed starting at 0
                                                        item.VUData.Item2);                            //data  0.88
                                        }
                                    }
                                    );
                                    // The value is recorded as sent once per slot after all
                                    // surfaces have been visited. It is recorded even when a slot
                                    // had no matching surface, so the next tick compares against
                                    // this value.
                                    PreviousAudioVUNameMapping[kv.Key][item.FlexTypeIndex] = (item.VUData.Item1, item.VUData.Item2.Value); //saving value sent
                                }
                            }
                        }
                    }
                    // Every connected surface is finished, including surfaces that had no changed
                    // values on this pass.
                    _ndiSurCon.FlexCSList.Keys.ForEach(iflexcs => ProcessOutgoingMsgs.FinishProcessOutgoingMessage(iflexcs, false));
                }
            }
        }

        public void StartVUTicking()
        {
            if (!_timerAlreadyStarted)
            {
                _vutimer.Start();
            }
        }

        internal List<string> GetAudioMixerInputSourcesSet2(out ExternalInputSourceController extInpAudioSrc, FlexAudio flexAudio)
        {
            extInpAudioSrc = null;
            var inputSources = new List<string>();
            // A FlexAudio value with no mapping, such as none, returns an empty list with a null
            // controller.
            if (_flexAudioMapping.TryGetValue(flexAudio, out string nameSubStr))
            {
                if (AudioMixer is AudioMixer4 audioMixer4)
                {
                    foreach (string amInptName in audioMixer4.InputNames)
                    {
                        // IndexOf returns the first occurrence, so duplicate input names all use
                        // the controller of the first one.
                        int indexE = audioMixer4.InputNames.IndexOf(amInptName);
                        if (indexE >= 0 && indexE < audioMixer4.ExtInputAudioSourceControllerList.Count)
                        {
                            ExternalInputSourceController extExtCont = audioMixer4.ExtInputAudioSourceControllerList[indexE];
                            if (extExtCont != null)
                            {
                                // The out parameter ends up holding the last controller whose
                                // source name matched, or null when none matched.
                                if (extExtCont.SelectedSourceDisplayName.Contains(nameSubStr))
                                {
                                    extInpAudioSrc = extExtCont;
                                    inputSources.Add(amInptName);
                                }
                            }
                        }
                    }
                }
            }
            return inputSources;
        }

        /// <summary>
        /// Converts value in one range to another
        /// </summary>
        /// <remarks>
        /// Stackoverflow: https://stackoverflow.com/questions/3451553/value-remapping/3451624#3451624
        /// With a known range [old_min, old_max] you can scale the value x in the range 0 to 1 using the idiom:
        /// scale = (x - old_min) / (old_max - old_min)
        /// Now just multiply this scaling factor by the size of the new range and add back to the begining of the new range:
        /// new start + (x - original min ) * scale factor
        /// </remarks>
        /// <returns></returns>
        public static double ConvertRange(
            double originalRangeStart, double originalRangeEnd,
            double newDesiredStart, double newDesiredEnd,
            double valueToConvert)
        {
            // The input value is placed on the new range linearly and rounded to DoublePrecision
            // places. For example, mapping 0..10 onto 0..15 turns 4 into 6.
            var scaleFactor = (newDesiredEnd - newDesiredStart) / (originalRangeEnd - originalRangeStart);
            return Math.Round(newDesiredStart + ((valueToConvert - originalRangeStart) * scaleFactor), DoublePrecision);
        }

        /// <summary>
        /// Clamps a value between an upper and lower bound.
        /// </summary>
        /// <typeparam name="T">Type of value</typeparam>
        /// <param name="value">Value to be clamped</param>
        /// <param name="min">Minimum Bound</param>
        /// <param name="max">Maximum Bound</param>
        /// <returns></returns>
        public static T Clamp<T>(T value, T min, T max) where T : IComparable<T>
        {
            // If the value is smaller than our minimum boud
            if (value.CompareTo(min) < 0)
            {
                // A value equal to a bound is returned unchanged. Only values strictly outside the
                // bounds are replaced.
                return min;
            }

            // If the value is larger than our maximum bound
            if (value.CompareTo(max) > 0)
            {
                return max;
            }
            return value;
        }

        #endregion
    }
}
