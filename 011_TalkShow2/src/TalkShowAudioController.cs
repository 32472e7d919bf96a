/*
 * Holds per-caller audio processing settings (equalizer, compressors, noise gates, gains, return
 * AGC) and the talkback and monitor routing in view models, and pushes them to an audio mixer
 * through AudioMixer calls or XML command messages. The constructor builds one view model of each
 * kind per input, plus the talkback, preview-caller and XLR output models. Load must then run
 * once: it pushes state into the mixer, restores values from session attributes, sends every
 * processing block, and attaches the change handlers only at its end. After that, each handler
 * either rebuilds and sends one whole block for all inputs, or wraps mixer writes in
 * StartChanges/FinishChanges, often followed by SyncXml. Save writes the same values back under
 * the same attribute keys, and ReceiveXml turns hardware tally messages into talkback flags on the
 * UI dispatcher.
 */
using Calls.Video.Standard;
using Calls.Video.Standard.Audio;
using Components.UI.VideoControls;
using Modules2.Replay.WPF;
using Components.UI.Controls;
using Components.UI.WindowedControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using Components.UI.RemoteCapture;

using FrameWork.Communication3.CLR;
using FrameWork.Communication4.CLR;
using FrameWork.Win32Utilities;
using Components.UI.Config;
using Framework.UI.Video;
using Components.UI.Ext;
using System.Globalization;

namespace TalkShow2
{
    using Utilities = FrameWork.Win32Utilities.Utilities;

    /// <summary>
    /// Return channels use mixer input numbers numInputs to 2*numInputs-1, after the caller inputs
    /// 0 to numInputs-1. This holds for the gain bindings and for the "no" attribute in the return
    /// compressor and return noise-gate messages. For example, with 4 inputs, return 0 is mixer
    /// input 4.
    /// </summary>
    public class TalkShowAudioController : DependencyObject, IXmlMessageReceiver, IDisposable
    {
        /// <summary>
        /// Captured in the constructor from Application.Current; TalkShowApp casts it, and
        /// ReceiveXml uses its Dispatcher to move tally updates onto the UI thread.
        /// </summary>
        private Application m_App;

        /// <summary>
        /// Each list below gets exactly numInputs entries in the constructor and is never resized,
        /// so Load and Save can use one index i across all of them.
        /// </summary>
        public List<AudioEQViewModel> InputEQs { get; private set; }
        public List<AudioCompressorLimiterViewModel> InputCompressors { get; private set; }
        public List<AudioCompressorLimiterViewModel> ReturnCompressors { get; private set; }
        /// <summary>
        /// Each entry's ReturnLevel and ReturnMute are the mixer's own collections for the matching
        /// return channel, so edits to them reach the mixer through OnAudioGainsCollectionChanged.
        /// </summary>
        public List<AudioGainViewModel> AudioGains { get; private set; } 
        public List<AudioNoiseGateViewModel> InputNoiseGates { get; private set; }
        public List<AudioNoiseGateViewModel> ReturnNoiseGates { get; private set; }
        /// <summary>
        /// One flag per input, starting true; ReturnAGCCollectionChanged copies the flags into the
        /// return settings data, and Load falls back to true when no saved value parses.
        /// </summary>
        public ObservableCollection<bool> ReturnAGCEnabledList { get; private set; }
        public AudioTalkbackViewModel TalkbackVM { get; private set; }
        public AudioPreviewCallerViewModel PreviewCallerVM { get; private set; }
        public XLRAudioOutViewModel XLRAudioOutVM { get; private set; }
        /// <summary>
        /// Uses an "as" cast, so this is null when the running Application is not an App;
        /// InitAudioTalkbackViewModel dereferences it without a check.
        /// </summary>
        public App TalkShowApp
        {
            get
            {
                return m_App as App;
            }
        }

        /// <summary>
        /// Seven centre frequencies, matched by position to the entries of an EQ's Bands collection
        /// in OnInputEQChanged, so an EQ with more than seven bands would index past the end.
        /// </summary>
        public static readonly IList<int> EqFrequencies = new List<int> { 60, 150, 400, 1000, 2400, 6000, 12000 }.AsReadOnly();

        //------------------------------------------

        public TalkShowAudioController(int numInputs) 
        {
            // Set before anything else because InitAudioTalkbackViewModel reads TalkShowApp, which
            // depends on this field.
            m_App = Application.Current;
            InputEQs = new List<AudioEQViewModel>();
            InputCompressors = new List<AudioCompressorLimiterViewModel>();
            ReturnCompressors = new List<AudioCompressorLimiterViewModel>();
            AudioGains = new List<AudioGainViewModel>();
            InputNoiseGates = new List<AudioNoiseGateViewModel>();
            ReturnNoiseGates = new List<AudioNoiseGateViewModel>();
            ReturnAGCEnabledList = new ObservableCollection<bool>();


            // NumCallers equals numInputs, which is why the handler-attaching loop in Load and the
            // shift in ReceiveXml can use it in place of the list counts.
            NumCallers = numInputs;

            // The mixer is created before the per-input loop and before
            // InitAudioTalkbackViewModel, because both read collections from it.
            Mixer = new AudioMixer(numInputs);

            for (var i = 0; i < numInputs; ++i)
            {
                var viewModel = new AudioEQViewModel();
                InputEQs.Add(viewModel);

                var inputCompressorViewModel = new AudioCompressorLimiterViewModel();
                InputCompressors.Add(inputCompressorViewModel);

                var returnCompressorViewModel = new AudioCompressorLimiterViewModel();
                ReturnCompressors.Add(returnCompressorViewModel);

                var gainVM = new AudioGainViewModel();
                // Index i + numInputs selects the return channel that pairs with caller i; the
                // view model holds the mixer's collections, not copies of their values.
                gainVM.ReturnLevel = Mixer.GetInputChannelVolumes(i + numInputs);
                gainVM.ReturnMute = Mixer.GetInputChannelMutes(i + numInputs);
                AudioGains.Add(gainVM);

                var inputNoiseGateVM = new AudioNoiseGateViewModel();
                InputNoiseGates.Add(inputNoiseGateVM);

                var returnNoiseGateVM = new AudioNoiseGateViewModel();
                ReturnNoiseGates.Add(returnNoiseGateVM);

                //---------- return agc ----------
                ReturnAGCEnabledList.Add(true);
            }
            // This needs Mixer to exist, because the talkback view model takes
            // Mixer.TalkbackToCaller as its own collection.
            InitAudioTalkbackViewModel();

            PreviewCallerVM = new AudioPreviewCallerViewModel(this.NumCallers);

            XLRAudioOutVM = new XLRAudioOutViewModel();

            // Registers this object as the receiver for the named channel; ReceiveXml handles what
            // arrives, and Dispose releases the server.
            m_xmlCommsReceiver = new XmlCommunicationServer(this, "UI|hw_tally:response", false);
        }

        /// <summary>
        /// Builds the talkback view model, shares the mixer's per-caller talkback flags with it,
        /// and fills the selectable talkback channel numbers.
        /// </summary>
        private void InitAudioTalkbackViewModel() 
        {
            TalkbackVM = new AudioTalkbackViewModel();

            TalkbackVM.TalkbackToCaller = this.Mixer.TalkbackToCaller;

            // These null checks keep any controller or collection the view model creates on its
            // own; otherwise the shared ones are assigned.
            if (TalkbackVM.TalkbackAudioSourceController == null)
            {
                TalkbackVM.TalkbackAudioSourceController = TalkShowApp.TalkbackAudioSourceController;
            }
            if (TalkbackVM.TalkbackChannels == null)
            {
                TalkbackVM.TalkbackChannels = new System.Collections.ObjectModel.ObservableCollection<int>();
            }
            // Channel numbers are 1-based and capped at four: with NumChannels 6 the list is 1, 2,
            // 3, 4, and with NumChannels 2 it is 1, 2.
            for (int i = 0, max = Math.Min(TalkShowApp.NumChannels, 4); i < max;  ++i)
            {
                TalkbackVM.TalkbackChannels.Add(i + 1);
            }
        }

        /// <summary>
        /// Any band edit on any input resends the whole filtering message for every input, since
        /// OnInputEQChanged always builds the complete set.
        /// </summary>
        private void OnEQBandsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnInputEQChanged(InputEQs, EventArgs.Empty);
        }

        /// <summary>
        /// Builds one "audiomixer_filtering" message with an "input" element per EQ, each holding
        /// one butterworth_eq per band, and sends it to the mixer. With no EQs it sends nothing.
        /// </summary>
        public void OnInputEQChanged(object sender, EventArgs e)
        {
            if (InputEQs.Count < 1)
                return;

            var root = new System.Xml.Linq.XElement("audiomixer_filtering");

            for (int inputK = 0; inputK < InputEQs.Count(); ++inputK)
            {
                var eqK = InputEQs[inputK];

                // Booleans passed to XAttribute are written in XML form as "true" or "false";
                // channel_mask -1 and index 0 are the same for every input.
                var inputElem = new XElement("input",
                    new XAttribute("no", inputK),
                    new XAttribute("enabled", eqK.IsEnabled),
                    new XAttribute("channel_mask", -1),
                    new XAttribute("index", 0)
                );

                //this foreach combined with .Select() will pair up the gain with
                //its assoicated frequency. An anoymous object with properties.
                //Freq, Value (gain)
                foreach (var bandGainFrequency in eqK.Bands
                                                    .Select((band, bandInd) => 
                                                        new { Freq = EqFrequencies[bandInd], 
                                                              Value = band }))
                {
                    // Width is half the frequency in integer division: 60 gives 30, 1000 gives
                    // 500, 2400 gives 1200.
                    var eqXml = new XElement("butterworth_eq", 
                                             new XAttribute("freq", bandGainFrequency.Freq), 
                                             new XAttribute("order", 3), 
                                             new XAttribute("width", bandGainFrequency.Freq/2), 
                                             // doubles are formatted with the invariant culture
                                             // so they keep a decimal point
                                             new XAttribute("gain", string.Format(CultureInfo.InvariantCulture, "{0:F3}", bandGainFrequency.Value))); 

                    inputElem.Add(eqXml);
                }

                root.Add(inputElem);
            }

            SendXmlMsg(root.ToString());
        }

        /// <summary>
        /// Sends every input compressor in one "audiomixer_compressor" message, numbered 0 up to
        /// the input count minus one. With no compressors it sends nothing.
        /// </summary>
        public void OnInputCompressorChanged(object sender, EventArgs e)
        {
            if (InputCompressors.Count < 1)
                return;

            var root = new System.Xml.Linq.XElement("audiomixer_compressor");

            for (int inputK = 0; inputK < InputCompressors.Count(); ++inputK)
            {
                var comK = InputCompressors[inputK];
                // Release is multiplied by 1000 before sending, so a view-model value of 0.25 goes
                // out as 250; the other values are sent as stored.
                var inputElem = new XElement("input",
                    new XAttribute("no", inputK),
                    new XAttribute("enabled", comK.IsEnabled),
                    new XAttribute("multichannel", "false"),
                    new XAttribute("channel_mask", -1),
                    new XAttribute("index", 0),
                    new XAttribute("threshold", comK.Threshold),
                    new XAttribute("attack", comK.Attack),
                    new XAttribute("release", (comK.Release * 1000.0)),
                    new XAttribute("compression_ratio", comK.Ratio),
                    new XAttribute("makeup_gain", comK.Level)
                );

                root.Add(inputElem);
            }

            SendXmlMsg(root.ToString());
        }

        /// <summary>
        /// Uses the same message shape as OnInputCompressorChanged, but numbers each return after
        /// all the inputs, so the mixer tells returns apart only by their number.
        /// </summary>
        public void OnReturnCompressorChanged(object sender, EventArgs e)
        {
            if (ReturnCompressors.Count < 1)
                return;
            // The offset comes from the input compressor count, which matches numInputs because
            // both lists are filled in the same constructor loop.
            int inputCount = this.InputCompressors.Count;

            var root = new System.Xml.Linq.XElement("audiomixer_compressor");

            for (int returnK = 0; returnK < ReturnCompressors.Count(); ++returnK)
            {
                var comK = ReturnCompressors[returnK];
                var inputElem = new XElement("input",
                    new XAttribute("no", returnK + inputCount),
                    new XAttribute("enabled", comK.IsEnabled),
                    new XAttribute("multichannel", "false"),
                    new XAttribute("channel_mask", -1),
                    new XAttribute("index", 0),
                    new XAttribute("threshold", comK.Threshold),
                    new XAttribute("attack", comK.Attack),
                    new XAttribute("release", (comK.Release * 1000.0)),
                    new XAttribute("compression_ratio", comK.Ratio),
                    new XAttribute("makeup_gain", comK.Level)
                );

                root.Add(inputElem);
            }

            SendXmlMsg(root.ToString());
        }

        /// <summary>
        /// Called when a return level or mute collection shared with the mixer changes. While a
        /// StartChanges/FinishChanges batch is open, syncing is skipped and left to the code that
        /// opened the batch.
        /// </summary>
        private void OnAudioGainsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Mixer.IsChanging)
            {
                return;
            }

            Mixer.SyncXml();
        }

        /// <summary>
        /// Copies every caller level into the mixer inside one change batch, whichever gain view
        /// model raised the event.
        /// </summary>
        public void OnAudioGainsChanged(object sender, EventArgs e)
        {
            this.Mixer.StartChanges();

            for (int i = 0; i < this.AudioGains.Count; ++i)
            {
                Mixer.SetInputVolumeRatio(i, AudioGains[i].CallerLevel);
            }

            this.Mixer.FinishChanges();
        }

        /// <summary>
        /// Sends the gate flag and threshold for every input in one "audiomixer_noise_gate"
        /// message. With no gates it sends nothing.
        /// </summary>
        public void OnInputNoiseGateChanged(object sender, EventArgs e)
        {
            if (InputNoiseGates.Count < 1)
                return;

            var root = new System.Xml.Linq.XElement("audiomixer_noise_gate");

            for (int inputK = 0; inputK < InputNoiseGates.Count; ++inputK)
            {
                var eqK = InputNoiseGates[inputK];
                var inputElem = new XElement("input",
                    new XAttribute("no", inputK),
                    new XAttribute("enabled", eqK.IsNoiseGateEnabled),
                    new XAttribute("threshold", eqK.NoiseGateThreshold)
                );

                root.Add(inputElem);
            }

            SendXmlMsg(root.ToString());
        }

        public void OnReturnNoiseGateChanged(object sender, EventArgs e)
        {
            if (ReturnNoiseGates.Count < 1)
                return;
            // Return gates are numbered after the input gates: with 3 inputs, return gate 0 is
            // sent as no="3".
            int nInputs = InputNoiseGates.Count;

            var root = new System.Xml.Linq.XElement("audiomixer_noise_gate");

            for (int returnK = 0; returnK < ReturnNoiseGates.Count; ++returnK)
            {
                var eqK = ReturnNoiseGates[returnK];
                var inputElem = new XElement("input",
                    new XAttribute("no", returnK + nInputs),
                    new XAttribute("enabled", eqK.IsNoiseGateEnabled),
                    new XAttribute("threshold", eqK.NoiseGateThreshold)
                );

                root.Add(inputElem);
            }

            SendXmlMsg(root.ToString());
        }

        /// <summary>
        /// Writes every AGC flag into the return settings data and repeats until ChangedAndSync
        /// returns true. The while loop first adds default agc entries until the stored list is at
        /// least as long as ReturnAGCEnabledList, so the indexed reads below stay in range. Load
        /// calls this with null event args.
        /// </summary>
        public void ReturnAGCCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            do
            {
                while (_AudioReturnSettings.GetData().AudioGainControlCount < this.ReturnAGCEnabledList.Count)
                {
                    _AudioReturnSettings.GetData().AddAudioGainControl(FrameWork.Data.TalkShow.Audio.Return.settings.Types.agc_type.DefaultInstance);
                }

                for (int i = 0; i < this.ReturnAGCEnabledList.Count; ++i)
                {
                    // Each entry is converted to a builder, changed, and stored back by index;
                    // only the enabled flag changes, and the entry's other fields are carried
                    // through.
                    var agcTypeBuilder = _AudioReturnSettings.GetData().AudioGainControlList[i].ToBuilder();
                    agcTypeBuilder.SetEnabled(this.ReturnAGCEnabledList[i]);
                    _AudioReturnSettings.GetData().SetAudioGainControl(i, agcTypeBuilder);
                }

            } while (!_AudioReturnSettings.ChangedAndSync());
        }
        /// <summary>
        /// Reacts to a change in any caller's talkback flag, including the updates ReceiveXml makes
        /// from tally messages.
        /// </summary>
        public void TalkbackToCallerCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // SetTalkbackToAllCallers writes these flags inside its own batch, so this early
            // return stops each of those writes from syncing and recounting on its own.
            if (Mixer.IsChanging)
            {
                return;
            }

            Mixer.SyncXml();

            // allTrue stays true only when every flag is set, and is also true for an empty
            // collection; callerInput gathers the set indices, e.g. "0 2 " when callers 0 and 2
            // are on.
            bool allTrue = true;
            string callerInput = "";
            for (int i = 0; i < this.TalkbackVM.TalkbackToCaller.Count; ++i)
            {
                if (this.TalkbackVM.TalkbackToCaller[i])
                {
                    callerInput += i.ToString() + " ";
                }
                else
                {
                    allTrue = false;
                }
            }

            Mixer.StartChanges();

            // The flag is written inside the StartChanges/FinishChanges bracket;
            // OnTalkbackVMChanged reacts to this property only when Mixer.IsChanging is false.
            this.TalkbackVM.TalkbackAllCallers = allTrue;

            if (Mixer != null && Mixer.SendToMotherboardPhones)
            {
                UpdateMotherboardPhonesOutput();
            }

            Mixer.FinishChanges();

            Utilities.FrameworkDebugOutput(
                String.Format("Talkback is on for callers : {0}", callerInput), 
                "TSUI");
        }

        /// <summary>
        /// A change to TalkbackAllCallers sets every caller's talkback flag; a change to any other
        /// property reapplies the headset output gain and the per-channel talkback gains.
        /// </summary>
        public void OnTalkbackVMChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == AudioTalkbackViewModel.TalkbackAllCallersProperty)
            {
                if (!Mixer.IsChanging)
                {
                    SetTalkbackToAllCallers(this.TalkbackVM.TalkbackAllCallers);
                }
            }
            else
            {
                this.Mixer.StartChanges();

                Utilities.FrameworkDebugOutput(
                    String.Format("Headset gain {0} ratio",
                                  this.TalkbackVM.HeadsetGain),
                    "TSUI");

                
                this.Mixer.SetOutputVolumeRatio(AudioOutputType.Headset, this.TalkbackVM.HeadsetGain);

                this.SetTalkbackGainForChannel(this.TalkbackVM.TalkbackChannel);

                this.Mixer.FinishChanges();
            }
        }

        /// <summary>
        /// Sets each caller's talkback flag in one batch, updates motherboard phones routing if
        /// that output is in use, then closes the batch and syncs.
        /// </summary>
        public void SetTalkbackToAllCallers(bool talkbackOn)
        {
            Mixer.StartChanges();

            for (int i = 0; i < this.Mixer.TalkbackToCaller.Count; ++i)
            {
                this.Mixer.TalkbackToCaller[i] = talkbackOn;
            }

            if (Mixer != null && Mixer.SendToMotherboardPhones)
            {
                UpdateMotherboardPhonesOutput();
            }

            Mixer.FinishChanges();
            // SyncXml comes after FinishChanges here; the collection handler skipped its own
            // syncing during the batch, so this single call covers all the flag writes.
            Mixer.SyncXml();

            Utilities.FrameworkDebugOutput(
                String.Format("Talkback to All Callers is {0}", talkbackOn),
                "TSUI");
        }

        /// <summary>
        /// Gives the chosen channel the talkback return gain and sets every other channel to 0.0 on
        /// the headset. channel is compared with the zero-based position in TalkbackChannels, not
        /// with the 1-based numbers stored there.
        /// </summary>
        public void SetTalkbackGainForChannel(int channel)
        {
            for (int i = 0; i < this.TalkbackVM.TalkbackChannels.Count; ++i)
            {
                if (i == channel)
                {
                    this.Mixer.SetInputVolumeRatio((int)AudioOutputType.Headset, i, this.TalkbackVM.TalkbackReturnGain);
                }
                else
                {
                    this.Mixer.SetInputVolumeRatio((int)AudioOutputType.Headset, i, 0.0);
                }
            }
        }

        /// <summary>
        /// Routes motherboard phones to the preview caller's source only when no caller has
        /// talkback; when talkback to all callers is on, or any single caller has it, the output is
        /// deactivated.
        /// </summary>
        private void UpdateMotherboardPhonesOutput()
        {
            if (!TalkbackVM.TalkbackAllCallers)
            {
                if (!TalkbackVM.TalkbackToCaller.Any(x => x == true))
                {
                    //set motherboard phones to use preview caller phones input
                    switch (PreviewCallerVM.PhonesSource)
                    {
                        // The first call takes index 0 with a one-entry map and no extra array;
                        // the second takes index 1 with its map and an array holding index 0. The
                        // MotherboardPhones2 case repeats this pattern with indices 2 and 3.
                        case (int)AudioOutputType.MotherboardPhones:
                            {
                                Mixer.SetOutputToInput(AudioOutputType.MotherboardPhones, 0, 
                                    new Dictionary<int, int> { { 0, 0 } }, null);

                                Mixer.SetOutputToInput(AudioOutputType.MotherboardPhones, 1,
                                    new Dictionary<int, int> { { 1, 1 } }, new[] { 0 });

                            }
                            break;

                        case (int)AudioOutputType.MotherboardPhones2:
                            {
                                Mixer.SetOutputToInput(AudioOutputType.MotherboardPhones, 2,
                                    new Dictionary<int, int> { { 0, 0 } }, null);

                                Mixer.SetOutputToInput(AudioOutputType.MotherboardPhones, 3,
                                    new Dictionary<int, int> { { 1, 1 } }, new[] { 2 });
                            }
                            break;

                        default:
                            {
                                // Any other source value is routed as one mixer input, taken from
                                // the preview caller view model.
                                this.Mixer.SetOutputToInput(AudioOutputType.MotherboardPhones, PreviewCallerVM.GetMixerInputForPhonesSource());
                            }
                            break;
                        
                    }
                    // Returning here skips the DeactivateOutput call below, which runs only when a
                    // talkback flag is active.
                    return;
                }
            }

            // should only get here if either TalkbackAllCallers is true or 
            // any callers are true
            Mixer.DeactivateOutput(AudioOutputType.MotherboardPhones);
        }

        /// <summary>
        /// Routes the Phones output from the preview caller's phones source; when the XLR source is
        /// 0, AnalogAudioOut gets the same routing. Motherboard phones are then updated if they are
        /// in use.
        /// </summary>
        private void SetPreviewCallerPhonesSource()
        {
            switch (PreviewCallerVM.PhonesSource)
            {
                case (int)AudioOutputType.MotherboardPhones:
                    {
                        // The two motherboard sources map to input pairs 0 and 1 or 2 and 3; these
                        // pairs match the ones used in UpdateMotherboardPhonesOutput and
                        // SetAudioOutAnalogXLRSource.
                        Mixer.SetOutputToInputs(AudioOutputType.Phones, new List<int> { 0, 1 });
                        if (XLRAudioOutVM.Source == 0)
                        {
                            Mixer.SetOutputToInputs(AudioOutputType.AnalogAudioOut, new List<int> { 0, 1 });
                        }
                    }
                    break;

                case (int)AudioOutputType.MotherboardPhones2:
                    {
                        Mixer.SetOutputToInputs(AudioOutputType.Phones, new List<int> { 2, 3 });
                        if (XLRAudioOutVM.Source == 0)
                        {
                            Mixer.SetOutputToInputs(AudioOutputType.AnalogAudioOut, new List<int>{ 2, 3 });
                        }
                    }
                    break;

                default:
                    {
                        Mixer.SetOutputToInput(AudioOutputType.Phones, PreviewCallerVM.GetMixerInputForPhonesSource());
                        if (XLRAudioOutVM.Source == 0)
                        {
                            Mixer.SetOutputToInput(AudioOutputType.AnalogAudioOut, PreviewCallerVM.GetMixerInputForPhonesSource());
                        }
                    }
                    break;
            }

            if (Mixer != null && Mixer.SendToMotherboardPhones)
            {
                UpdateMotherboardPhonesOutput();
            }

        }

        /// <summary>
        /// Source 0 makes the XLR output follow the preview caller phones, 1 sends inputs 0 and 1,
        /// and 2 sends inputs 2 and 3. Any other value leaves the existing routing unchanged.
        /// </summary>
        private void SetAudioOutAnalogXLRSource()
        {
            switch (XLRAudioOutVM.Source)
            {
                case 0:
                    {
                        SetPreviewCallerPhonesSource();
                    }
                    break;

                case 1:
                    {
                        Mixer.SetOutputToInputs(AudioOutputType.AnalogAudioOut, new List<int> { 0, 1 });
                    }
                    break;

                case 2:
                    {
                        Mixer.SetOutputToInputs(AudioOutputType.AnalogAudioOut, new List<int> { 2, 3 });
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the phones gain and routing in one batch, then syncs. Load also calls this so
        /// that restored values reach the mixer.
        /// </summary>
        public void OnPreviewCallerVMChanged(object sender, EventArgs e)
        {
            Mixer.StartChanges();

            // Phones use SetOutputVolume, while the headset and the analog output use
            // SetOutputVolumeRatio. Load reads phones back with the matching GetOutputVolume.
            Mixer.SetOutputVolume(AudioOutputType.Phones, this.PreviewCallerVM.PhonesGain);

            this.SetPreviewCallerPhonesSource();

            Mixer.FinishChanges();
            Mixer.SyncXml();
        }


        /// <summary>
        /// Applies the XLR gain and source in one batch, then syncs; source 0 also re-applies the
        /// preview caller phones routing.
        /// </summary>
        public void OnAudioOutAnalogXLRVMChanged(object sender, EventArgs e)
        {
            Mixer.StartChanges();

            Mixer.SetOutputVolumeRatio(AudioOutputType.AnalogAudioOut, this.XLRAudioOutVM.Gain);

            SetAudioOutAnalogXLRSource();

            Mixer.FinishChanges();
            Mixer.SyncXml();
        }

        public AudioMixer Mixer { get; private set; }

        /// <summary>
        /// Return settings data stored under the given key; ReturnAGCCollectionChanged edits its
        /// AGC list, and Dispose releases it.
        /// </summary>
        private VmStateData<FrameWork.Data.TalkShow.Audio.Return.settings.Builder> _AudioReturnSettings = new VmStateData<FrameWork.Data.TalkShow.Audio.Return.settings.Builder>("Talkshow.audio_return_settings");
        /// <summary>
        /// Wraps the text in an Xml object, sends it on "mixer:command", and disposes the object
        /// afterwards.
        /// </summary>
        protected void SendXmlMsg(string msg)
        {
            using (var xmlObj = new Xml(msg))
            {
                xmlObj.Send("mixer:command");
            }
        }
        /// <summary>
        /// Set once in the constructor to the input count.
        /// </summary>
        private int NumCallers { get; set; }
        /// <summary>
        /// Must run once after construction and before any user edits. It pushes the current
        /// view-model values into the mixer, lets Mixer.Load restore its own state, reads levels
        /// back into the view models, restores per-input settings from session attributes, sends
        /// every processing block and syncs the AGC flags, and finally attaches the change
        /// handlers.
        /// </summary>
        public void Load()
        {
            this.Mixer.StartChanges();

            // The three-argument overload with 0 is the form read back after Mixer.Load, so the
            // values pushed here are replaced by whatever the mixer loads.
            for (int i = 0; i < this.AudioGains.Count; ++i)
            {
                Mixer.SetInputVolumeRatio(i, 0, AudioGains[i].CallerLevel);
            }

            this.SetTalkbackGainForChannel(this.TalkbackVM.TalkbackChannel);

            Mixer.SetOutputVolumeRatio(AudioOutputType.Headset, this.TalkbackVM.HeadsetGain);
            

            Mixer.SetOutputVolume(AudioOutputType.Phones, this.PreviewCallerVM.PhonesGain);
            
            this.SetPreviewCallerPhonesSource();

            this.Mixer.SetOutputVolumeRatio(AudioOutputType.AnalogAudioOut, this.XLRAudioOutVM.Gain);
            
            this.SetAudioOutAnalogXLRSource();

            this.Mixer.FinishChanges();

            // Runs after the batch closes, so mixer levels read in the next lines reflect the
            // loaded state, not the defaults pushed above.
            this.Mixer.Load();

            for (int i = 0; i < this.AudioGains.Count; ++i)
            {
                this.AudioGains[i].CallerLevel = this.Mixer.GetInputVolumeRatio(i, 0);
            }

            int tempInt;
            // A missing or non-numeric attribute fails TryParse and keeps the current value; the
            // same holds for every TryParse below, except where an else branch sets a default.
            if (int.TryParse(SessionHandler.GetSessionHandler().GetAttribute("TSTalkbalkChannel"), out tempInt))
            {
                this.TalkbackVM.TalkbackChannel = tempInt;
            }

            // Read after TalkbackChannel has been restored, so the gain comes from the saved
            // channel rather than the default one.
            this.TalkbackVM.TalkbackReturnGain = this.Mixer.GetInputVolumeRatio((int)AudioOutputType.Headset, this.TalkbackVM.TalkbackChannel);

            this.TalkbackVM.HeadsetGain = this.Mixer.GetOutputVolumeRatio(AudioOutputType.Headset);

            this.PreviewCallerVM.PhonesGain = this.Mixer.GetOutputVolume(AudioOutputType.Phones);

            if (int.TryParse(SessionHandler.GetSessionHandler().GetAttribute("TSPreviewCallerPhonesSource"), out tempInt))
            {
                this.PreviewCallerVM.PhonesSource = tempInt;
            }

            this.XLRAudioOutVM.Gain = this.Mixer.GetOutputVolumeRatio(AudioOutputType.AnalogAudioOut);
            if (int.TryParse(SessionHandler.GetSessionHandler().GetAttribute("TSAudioOutXLRSource"), out tempInt))
            {
                this.XLRAudioOutVM.Source = tempInt;
            }

            bool tempBool;
            float tempFloat;

            // The loop index covers every per-input list, which is valid only because all of them
            // have the same length.
            for (int i = 0; i < InputEQs.Count; ++i)
            {
                if (bool.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}EQEnabled", i)), out tempBool))
                {
                    InputEQs[i].IsEnabled = tempBool;
                }

                // Band values are parsed with the current culture, the same culture Save uses when
                // it writes them with ToString.
                for (int j = 0; j < InputEQs[i].Bands.Count; ++j)
                {
                    if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}EQBand{1}", i, j)), out tempFloat))
                    {
                        InputEQs[i].Bands[j] = tempFloat;
                    }
                }

                if (bool.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}CompressorEnabled", i)), out tempBool))
                {
                    InputCompressors[i].IsEnabled = tempBool;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}CompressorAttack", i)), out tempFloat))
                {
                    InputCompressors[i].Attack = tempFloat;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}CompressorThreshold", i)), out tempFloat))
                {
                    InputCompressors[i].Threshold = tempFloat;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}CompressorRatio", i)), out tempFloat))
                {
                    InputCompressors[i].Ratio = tempFloat;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}CompressorRelease", i)), out tempFloat))
                {
                    InputCompressors[i].Release = tempFloat;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}CompressorLevel", i)), out tempFloat))
                {
                    InputCompressors[i].Level = tempFloat;
                }


                if (bool.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSReturn{0}CompressorEnabled", i)), out tempBool))
                {
                    ReturnCompressors[i].IsEnabled = tempBool;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSReturn{0}CompressorAttack", i)), out tempFloat))
                {
                    ReturnCompressors[i].Attack = tempFloat;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSReturn{0}CompressorThreshold", i)), out tempFloat))
                {
                    ReturnCompressors[i].Threshold = tempFloat;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSReturn{0}CompressorRatio", i)), out tempFloat))
                {
                    ReturnCompressors[i].Ratio = tempFloat;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSReturn{0}CompressorRelease", i)), out tempFloat))
                {
                    ReturnCompressors[i].Release = tempFloat;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSReturn{0}CompressorLevel", i)), out tempFloat))
                {
                    ReturnCompressors[i].Level = tempFloat;
                }


                if (bool.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}NoiseGateEnabled", i)), out tempBool))
                {
                    InputNoiseGates[i].IsNoiseGateEnabled = tempBool;
                }
                else
                {
                    // Unlike the EQ and compressor values, a gate with no saved flag is switched
                    // on rather than left unchanged; the return gates and the AGC flags below
                    // follow the same rule.
                    InputNoiseGates[i].IsNoiseGateEnabled = true;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}NoiseGateThreshold", i)), out tempFloat))
                {
                    InputNoiseGates[i].NoiseGateThreshold = tempFloat;
                }

                if (bool.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}ReturnNoiseGateEnabled", i)), out tempBool))
                {
                    ReturnNoiseGates[i].IsNoiseGateEnabled = tempBool;
                }
                else
                {
                    ReturnNoiseGates[i].IsNoiseGateEnabled = true;
                }
                if (float.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}ReturnNoiseGateThreshold", i)), out tempFloat))
                {
                    ReturnNoiseGates[i].NoiseGateThreshold = tempFloat;
                }

                if (bool.TryParse(SessionHandler.GetSessionHandler().GetAttribute(string.Format("TSInput{0}ADCEnabled", i)), out tempBool))
                {
                    // This indexed write raises ReturnAGCEnabledList's CollectionChanged, but the
                    // handler is attached only at the end of Load; the explicit
                    // ReturnAGCCollectionChanged call below applies all the flags once.
                    ReturnAGCEnabledList[i] = tempBool;
                }
                else
                {
                    ReturnAGCEnabledList[i] = true;
                }
            }
            // Each block is sent explicitly here because none of the handlers were attached while
            // the values above were being assigned.
            OnInputEQChanged(InputEQs, EventArgs.Empty);

            OnInputCompressorChanged(InputCompressors, EventArgs.Empty);

            OnReturnCompressorChanged(ReturnCompressors, EventArgs.Empty);

            OnInputNoiseGateChanged(InputNoiseGates, EventArgs.Empty);

            OnReturnNoiseGateChanged(ReturnNoiseGates, EventArgs.Empty);

            ReturnAGCCollectionChanged(ReturnAGCEnabledList, null);

            OnPreviewCallerVMChanged(PreviewCallerVM, EventArgs.Empty);

            OnAudioOutAnalogXLRVMChanged(XLRAudioOutVM, EventArgs.Empty);

            // Handlers are attached last, so restoring values never triggers them one property at
            // a time; calling Load a second time would attach each handler again.
            for (int i = 0; i < this.NumCallers; ++i)
            {
                this.InputEQs[i].DataChanged += OnInputEQChanged;
                this.InputEQs[i].Bands.CollectionChanged += OnEQBandsCollectionChanged;

                this.InputCompressors[i].DataChanged += OnInputCompressorChanged;

                this.ReturnCompressors[i].DataChanged += OnReturnCompressorChanged;

                this.AudioGains[i].DataChanged += OnAudioGainsChanged;
                this.AudioGains[i].ReturnLevel.CollectionChanged += OnAudioGainsCollectionChanged;
                this.AudioGains[i].ReturnMute.CollectionChanged += OnAudioGainsCollectionChanged;
                
                this.InputNoiseGates[i].DataChanged += OnInputNoiseGateChanged;

                this.ReturnNoiseGates[i].DataChanged += OnReturnNoiseGateChanged;
            }

            this.ReturnAGCEnabledList.CollectionChanged += ReturnAGCCollectionChanged;

            this.TalkbackVM.TalkbackToCaller.CollectionChanged += TalkbackToCallerCollectionChanged;
            this.TalkbackVM.DataChanged += OnTalkbackVMChanged;

            this.PreviewCallerVM.DataChanged += OnPreviewCallerVMChanged;

            this.XLRAudioOutVM.DataChanged += OnAudioOutAnalogXLRVMChanged;
        }

        /// <summary>
        /// Saves mixer state first, then writes each per-input value and the three routing choices
        /// under the same keys Load reads, including the spelling "TSTalkbalkChannel"; renaming a
        /// key in only one place would drop that setting on the next load.
        /// </summary>
        public void Save()
        {
            this.Mixer.Save();

            for (int i = 0; i < InputEQs.Count; ++i)
            {
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}EQEnabled", i), this.InputEQs[i].IsEnabled.ToString());
                for (int j = 0; j < InputEQs[i].Bands.Count; ++j)
                {
                    SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}EQBand{1}", i, j), this.InputEQs[i].Bands[j].ToString());
                }

                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}CompressorEnabled", i), this.InputCompressors[i].IsEnabled.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}CompressorAttack", i), this.InputCompressors[i].Attack.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}CompressorThreshold", i), this.InputCompressors[i].Threshold.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}CompressorRatio", i), this.InputCompressors[i].Ratio.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}CompressorRelease", i), this.InputCompressors[i].Release.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}CompressorLevel", i), this.InputCompressors[i].Level.ToString());

                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSReturn{0}CompressorEnabled", i), this.ReturnCompressors[i].IsEnabled.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSReturn{0}CompressorAttack", i), this.ReturnCompressors[i].Attack.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSReturn{0}CompressorThreshold", i), this.ReturnCompressors[i].Threshold.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSReturn{0}CompressorRatio", i), this.ReturnCompressors[i].Ratio.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSReturn{0}CompressorRelease", i), this.ReturnCompressors[i].Release.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSReturn{0}CompressorLevel", i), this.ReturnCompressors[i].Level.ToString());


                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}NoiseGateEnabled", i), this.InputNoiseGates[i].IsNoiseGateEnabled.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}NoiseGateThreshold", i), this.InputNoiseGates[i].NoiseGateThreshold.ToString());

                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}ReturnNoiseGateEnabled", i), this.ReturnNoiseGates[i].IsNoiseGateEnabled.ToString());
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}ReturnNoiseGateThreshold", i), this.ReturnNoiseGates[i].NoiseGateThreshold.ToString());

                // The AGC flag is stored under the "ADCEnabled" key, and Load reads the same key
                // back into ReturnAGCEnabledList.
                SessionHandler.GetSessionHandler().SetAttribute(string.Format("TSInput{0}ADCEnabled", i), this.ReturnAGCEnabledList[i].ToString());
            }


            SessionHandler.GetSessionHandler().SetAttribute("TSTalkbalkChannel", this.TalkbackVM.TalkbackChannel.ToString());

            SessionHandler.GetSessionHandler().SetAttribute("TSPreviewCallerPhonesSource", this.PreviewCallerVM.PhonesSource.ToString());

            SessionHandler.GetSessionHandler().SetAttribute("TSAudioOutXLRSource", this.XLRAudioOutVM.Source.ToString());
        }

        //---

        public void ReceiveXml(XElement xml)
        {
            // Only hw_tally messages are handled; any other element is ignored.
            if (xml.Name == "hw_tally")
            {
                // The explicit int? conversion gives null when the value attribute is missing; a
                // value that is present but not an integer throws.
                int? hw_tally_value = (int?)xml.Attribute("value");
                if (hw_tally_value != null)
                {

                    // The flag updates run through the dispatcher because TalkbackToCaller is a
                    // collection the UI observes; the tally value is captured in the closure.
                    m_App.Dispatcher.BeginInvoke(
                        System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(() =>
                        {

                            if (this.TalkbackVM != null)
                            {
                                int val = hw_tally_value.Value;
                                // The low NumCallers bits are shifted off, and then a clear bit i
                                // means caller i has talkback. For example, with NumCallers 2 and
                                // value 4 (binary 100), the shift leaves 1: caller 0 gets false
                                // and caller 1 gets true.
                                val = val >> this.NumCallers;
                                for (int i = 0; i < this.TalkbackVM.TalkbackToCaller.Count; ++i)
                                {
                                    this.TalkbackVM.TalkbackToCaller[i] = ((val & (1 << i)) == 0);
                                }
                            }
                        }));
                }
            }
        }

        private XmlCommunicationServer m_xmlCommsReceiver;

        #region IDisposable Members

        public void Dispose()
        {
            // Releases the return settings data and the XML server; after the first call, later
            // calls find _Disposed set and release nothing.
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue 
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this._Disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    if (_AudioReturnSettings != null)
                    {
                        // Each field is nulled after disposal, so a later read of it sees null
                        // rather than a disposed object.
                        _AudioReturnSettings.Dispose();
                        _AudioReturnSettings = null;
                    }
                    if (this.m_xmlCommsReceiver != null)
                    {
                        this.m_xmlCommsReceiver.Dispose();
                        this.m_xmlCommsReceiver = null;
                    }
                }
            }
            // Set outside the !_Disposed check, so it is also set when disposing is false and
            // nothing was released.
            _Disposed = true;
        }
        /// <summary>
        /// Set by Dispose(bool) and checked there to decide whether resources still need releasing.
        /// </summary>
        private bool _Disposed;
        #endregion
    }
}
