using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls;

using Framework.UI;
using Framework.UI.Commands;
using Framework.UI.Video;
using Framework.UI.Video.AudioMixer;
using Framework.UI.Video.External;
using AudioInput = Framework.UI.Video.External.AudioInput;

using Microsoft.Win32;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;

using static FrameWork.Data.AudioMixer.ui_configuration.Types;

namespace Components.UI.AudioMixer
{
    using Shortcuts = global::Components.UI.Shortcuts.Shortcuts;

    /// <summary>
    /// Model for a source.
    /// </summary>
    public class InputStream : ViewModel, IAudioStream
    {
        /// <summary>
        /// Keep track of the view models
        /// </summary>
        private static ConcurrentBag<InputStream> _streamViewModels = new ConcurrentBag<InputStream>();
        /// <summary>
        /// Ids whose audio fade shortcut has been seen.
        /// </summary>
        private static HashSet<string> _noRepeats = new HashSet<string>();
        /// <summary>
        /// Request that all other sources remove their solo flags.
        /// </summary>
        public EventHandler<ClearSoloEventArgs> ClearAllSolosButThis;

        /// <summary>
        /// Request that the stream get a config
        /// </summary>
        public EventHandler<AudioConfigRequestEventArgs> RequestAudioConfig;

        /// <summary>
        /// Request that the stream toggle to a config
        /// </summary>
        public EventHandler<AudioConfigRequestEventArgs> RequestToggleAudioConfig;

        /// <summary>
        /// Triggered when one of the input fields changes the configuration
        /// </summary>
        public EventHandler<AudioConfigChangedEventArgs> InputChanged;

        public EventHandler DisplayNameChanged;

        public EventHandler DisplayNameGreyedChanged;

        public const int DoublePrecision = 3;

        public const double CancellationTokenTimerFactor = 13.5;

        /// <summary>
        /// Backing for FollowSources.
        /// </summary>
        [VmBinding("FollowSourcesList")]
        public ThreadSafeObservableCollection<int> FollowSources { get; set; } = new ThreadSafeObservableCollection<int>();
        /// <summary>
        /// Backing for Gain.
        /// </summary>
        [VmBinding("GainList")]
        public ThreadSafeObservableCollection<double> Gain { get; set; } = new ThreadSafeObservableCollection<double>();
        /// <summary>
        /// Backing for Pan.
        /// </summary>
        [VmBinding("PanList")]
        public ThreadSafeObservableCollection<float> Pan { get; set; } = new ThreadSafeObservableCollection<float>();
        /// <summary>
        /// Backing store for RoutingMasks.
        /// </summary>
        [VmBinding("RoutingMasksList")]
        public ThreadSafeObservableCollection<ulong> RoutingMasks { get; set; } = new ThreadSafeObservableCollection<ulong>();

        [VmBinding("IsNeuralVoiceIsolationEnabledChannelList")]
        public ThreadSafeObservableCollection<bool> IsNeuralVoiceIsolationEnabledChannel { get; set; } = new ThreadSafeObservableCollection<bool>();
        /// <summary>
        /// Backing for SlaveIndecies. Is a collection of unknown length
        /// </summary>
        [VmBinding("SlaveIndiciesList")]
        public ThreadSafeObservableCollection<int> SlaveIndicies { get; set; } = new ThreadSafeObservableCollection<int>();


        /// <summary>
        /// Super ugly local backing store.
        /// </summary>
        private double _Vu1Level = -60;
        /// <summary>
        /// Super ugly local backing store.
        /// </summary>
        private double _Vu2Level = -60;

        /// <summary>
        /// If false, changes to the FollowSources list will not trigger changes to the follow status.
        /// </summary>
        private bool _SendFollowChanges = true;
        /// <summary>
        /// Should this source map back to the talkshow direct event?
        /// If -1, the source is not part of the talkshow direct event.
        /// </summary>
        private int _TalkShowDirectSource = -1;
        /// <summary>
        /// Super ugly local backing store.
        /// </summary>
        private Dictionary<int, SourceFollowInfo> _FollowInfo = new Dictionary<int, SourceFollowInfo>();

        /// <summary>
        /// Whether the noise gate feature is enabled by default.
        /// </summary>
        private bool m_noiseGateEnabled;

        /// <summary>
        /// Cancels running audio fades.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// Constructor for InputStream.
        /// </summary>
        public InputStream(RootViewModel owner, ViewModel parent) : base(owner, parent)
        {
            // Track the view models
            _streamViewModels.Add(this);

            // Starts with 16 per-channel VU readings, each just above the -60 floor.
            GainVus = new ThreadSafeObservableCollection<double>() { -59.8, -59.8, -59.8, -59.8, -59.8, -59.8, -59.8, -59.8, -59.8, -59.8, -59.8, -59.8, -59.8, -59.8, -59.8, -59.8 };

        }

        /// <summary>
        /// Perform initialization.
        /// </summary>
        public override void Init()
        {
            // The flag is read once here. RestoreNoiseGateDefaults uses it as the default enable
            // state.
            m_noiseGateEnabled = FrameWork.Versions.CLR.Access.Setting("/features/enable_noise_gate").Equals("true");

            base.Init();

            // Now we have to dynamically expand the collections to their full lengths so the user can edit them.
            // Solve a bug where channels can be deleted...
            while (Gain.Count < AudioMixer4.NumChannels)
            {
                AddDefaultItemToList("Gain");
                // Added gain entries start at 0.0.
                Gain[Gain.Count - 1] = 0.0;
            }

            // We also need to fill 6.1ish configs with a bunch of redundant masks in order to support this no mapping at all functionality 
            while (RoutingMasks.Count < 4)
            {
                AddDefaultItemToList("RoutingMasks");
                RoutingMasks[RoutingMasks.Count - 1] = AudioMixer4.DefaultRoutingMatrix;
            }

            // The EQ is padded to 7 bands, each starting at 1.0. Eq must already be set by this
            // point, or this line throws.
            while (Eq.Bands.Count < 7)
            {
                Eq.AddDefaultItemToList("Bands");
                Eq.Bands[Eq.Bands.Count - 1] = 1.0f;
            }

            // The list always reaches 8 entries, because NeuralVoiceIsolationEnabledChannelAsMask
            // writes indexes 0..7. Only the first two channels start enabled.
            while (IsNeuralVoiceIsolationEnabledChannel.Count < 8)
            {
                AddDefaultItemToList("IsNeuralVoiceIsolationEnabledChannel");
                IsNeuralVoiceIsolationEnabledChannel[IsNeuralVoiceIsolationEnabledChannel.Count - 1] = IsNeuralVoiceIsolationEnabledChannel.Count <= 2;
            }
        }


        /// <summary>
        /// Called when the ShortcutsPrefix property has changed.
        /// </summary>
        protected override void ProcessShortcutsPrefixChanged(string newValue, string oldValue)
        {
            base.ProcessShortcutsPrefixChanged(newValue, oldValue);

            Shortcuts s = Shortcuts.GetShortcuts();

            // Handlers are detached from the old prefix first, so a prefix change never leaves
            // double handlers on the shortcuts.
            if (oldValue != null)
            {
                s.RemoveFromShortcut(oldValue + "_name", OnNameShortcut);
                s.RemoveFromShortcut(oldValue + "_follow_sources", OnChangeFollowSources);
                s.RemoveFromShortcut(oldValue + "_follow_toggle", OnFollowToggle);
                s.RemoveFromShortcut(oldValue + "_adjust_volume", OnAdjustVolume);
                s.RemoveFromShortcut(oldValue + "_use_video_name", OnUseVideoName);
                s.RemoveFromShortcut(oldValue + "_voiceisolation_channel", OnNeuralVoiceIsolationChannelShortcut);
                // The detach loops use the current list lengths. They must match the lengths used
                // when the handlers were attached under the old prefix.
                for (int i = 0; i < Gain.Count; i++)
                {
                    string label = oldValue + "_gain_" + i;
                    s.RemoveFromShortcut(label, OnGainShortcut);

                    label = oldValue + "_accumulate_gain_" + i;
                    s.RemoveFromShortcut(label, OnAccumulateGainShortcut);
                }
                for (int i = 0; i < RoutingMasks.Count; i++)
                {
                    string label = oldValue + "_routing_mask_" + i;
                    s.RemoveFromShortcut(label, OnRoutingMaskShortcut);
                }
            }

            if (ShortcutsPrefix != null)
            {
                s.AttachToShortcut(ShortcutsPrefix + "_name", OnNameShortcut);
                s.AttachToShortcut(ShortcutsPrefix + "_follow_sources", OnChangeFollowSources);
                s.AttachToShortcut(ShortcutsPrefix + "_follow_toggle", OnFollowToggle);
                s.AttachToShortcut(ShortcutsPrefix + "_adjust_volume", OnAdjustVolume);
                s.AttachToShortcut(ShortcutsPrefix + "_use_video_name", OnUseVideoName);
                s.AttachToShortcut(ShortcutsPrefix + "_voiceisolation_channel", OnNeuralVoiceIsolationChannelShortcut);
                for (int i = 0; i < Gain.Count; i++)
                {
                    string label = ShortcutsPrefix + "_gain_" + i;
                    // Pushes the current values to the shortcut states so control surfaces show
                    // them as soon as the prefix is bound.
                    s.SetState(label, Gain[i]);
                    s.AttachToShortcut(label, OnGainShortcut);

                    label = ShortcutsPrefix + "_accumulate_gain_" + i;
                    s.AttachToShortcut(label, OnAccumulateGainShortcut);
                }
                for (int i = 0; i < RoutingMasks.Count; i++)
                {
                    string label = ShortcutsPrefix + "_routing_mask_" + i;
                    s.SetState(label, RoutingMasks[i]);
                    s.AttachToShortcut(label, OnRoutingMaskShortcut);
                }

                s.SetState(ShortcutsPrefix + "_volume", FaderLevelDb);
                s.SetState(ShortcutsPrefix + "_mute", Mute);
                s.SetState(ShortcutsPrefix + "_solo", Solo);
                s.SetState(ShortcutsPrefix + "_skype_talkback", SkypeTalkback);
                s.SetState(ShortcutsPrefix + "_talk", Talk);
                s.SetState(ShortcutsPrefix + "_follow", Follow);
                s.SetState(ShortcutsPrefix + "_audio_latency", AudioDelay);
                s.SetState(ShortcutsPrefix + "_noisegate_level", NoiseGateThreshold);
                s.SetState(ShortcutsPrefix + "_enable_noisegate", IsNoiseGateEnabled);
                s.SetState(ShortcutsPrefix + "_enable_voiceisolation", IsNeuralVoiceIsolationEnabled);

                // Each time a new prefix is set, a fresh source is created, and one more shutdown
                // handler is added.
                _cts = new CancellationTokenSource();
                Application.Current.Dispatcher.ShutdownFinished += (c, e) =>
                {
                    _cts?.Cancel();
                    _cts?.Dispose();
                };


                // HashSet.Add returns false only when the lowercased Id was already present. The
                // fade shortcut is therefore attached only from the second time an Id is seen
                // onward.
                if (!_noRepeats.Add(Id.ToLower()))
                {
                    Shortcuts.GetShortcuts().AttachToShortcut(Id.ToLower() + "_audiofade", OnSetAudioFadeByFramesOrTime);
                }
            }

        }

        /// <summary>
        /// Id of the UiAudioStream item.
        /// </summary>
        [VmBinding]
        public string Id
        {
            get { return _Id; }
            set
            {
                // Id also drives IsAudioBin, so a change raises notifications for both properties.
                if (value == _Id)
                {
                    return;
                }

                _Id = value;
                NotifyPropertyChanged("Id");
                NotifyPropertyChanged("IsAudioBin");
            }
        }
        /// <summary>
        /// Backing field for Id.
        /// </summary>
        private string _Id;

        /// <summary>
        /// UiAudioStreamIndex of the UiAudioStream item.
        /// </summary>
        [VmBinding]
        public int Index
        {
            get { return _Index; }
            set
            {
                if (value == _Index)
                {
                    return;
                }

                _Index = value;
                NotifyPropertyChanged("Index");
            }
        }
        /// <summary>
        /// Backing field for Index.
        /// </summary>
        private int _Index;

        /// <summary>
        /// Input Source Type
        /// </summary>
        [VmBinding]
        public input_type InputType
        {
            get { return _InputType; }
            set
            {
                // InputType drives IsInternalOnly, so that property is notified as well.
                if (value == _InputType)
                {
                    return;
                }

                _InputType = value;
                NotifyPropertyChanged("InputType");
                NotifyPropertyChanged("IsInternalOnly");
            }
        }

        /// <summary>
        /// Backing field for InputType.
        /// </summary>
        private input_type _InputType;

        /// <summary>
        /// The post process AudioStreamFaderLevelDb command of the UiAudioStream item.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_volume")]
        public float FaderLevelDb
        {
            get { return _FaderLevelDb; }
            set
            {
                float oldValue = _FaderLevelDb;
                if (value == _FaderLevelDb)
                {
                    return;
                }
                // Positive values are capped at +20 dB and negative values are floored at -60 dB,
                // so the fader stays within -60..20.
                if (Math.Sign(value) == 1)
                {
                    _FaderLevelDb = Math.Min(value, 20);
                }
                else if (Math.Sign(value) == -1)
                {
                    _FaderLevelDb = Math.Max(value, -60);
                }
                else
                {
                    _FaderLevelDb = value;
                }
                NotifyPropertyChanged("FaderLevelDb");
                // Ensure silence status updates.
                if (oldValue <= -59.8 || _FaderLevelDb <= -59.8)
                {
                    NotifyPropertyChanged("IsSilent");
                }

                ProcessInputChanged();

                // The shortcut state receives the requested value, not the clamped one. For
                // example, setting 30 stores 20 in the fader but sends 30 to the shortcut.
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_volume", value);
            }
        }
        /// <summary>
        /// Backing field for FaderLevelDb.
        /// </summary>
        private float _FaderLevelDb;

        /// <summary>
        /// The AudioStreamMute command of the UiAudioStream item.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_mute")]
        public bool Mute
        {
            get { return _Mute; }
            set
            {
                if (value == _Mute)
                {
                    return;
                }

                _Mute = value;
                ProcessInputChanged();
                NotifyPropertyChanged("Mute");
                NotifyPropertyChanged("IsSilent");

                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_mute", value);
            }
        }
        /// <summary>
        /// Backing field for Mute.
        /// </summary>
        private bool _Mute;

        /// <summary>
        /// The AudioStreamSolo command of the UiAudioStream item.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_solo")]
        public bool Solo
        {
            get
            {
                return _Solo;
            }
            set
            {
                if (value == _Solo)
                {
                    return;
                }
                _Solo = value;
                NotifyPropertyChanged("Solo");
                ProcessInputChanged();
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_solo", value);

                // Asks the other sources to clear their solo, so only one solo stays on at a time.
                // The exception is during a multiselect, and that multiselect flag is used up by
                // this one change.
                if (_Solo && !MultiselectActive && ClearAllSolosButThis != null)
                {
                    ClearAllSolosButThis(this, new ClearSoloEventArgs());
                }
                if (MultiselectActive)
                {
                    MultiselectActive = false;
                }
            }
        }
        /// <summary>
        /// Backing field for Solo.
        /// </summary>
        private bool _Solo;

        /// <summary>
        /// Indicates whether the source should present its audio in skype talkback listen for skype control
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_skype_talkback")]
        public bool SkypeTalkback
        {
            get { return _SkypeTalkback; }
            set
            {
                if (value == _SkypeTalkback)
                {
                    return;
                }
                _SkypeTalkback = value;
                NotifyPropertyChanged("SkypeTalkback");
                ProcessInputChanged();
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_skype_talkback", value);
            }
        }
        /// <summary>
        /// Backing field for SkypeTalkback.
        /// </summary>
        private bool _SkypeTalkback;


        /// <summary>
        /// Indicates whether the source should present its audio in talkover for control room feed
        /// This is done automatically in the control room feed based off of foldback order 
        /// and which inputs are listed there but will soon be a UI only source 
        /// like skype so we will need a specific talkover reference.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_talk")]
        public bool Talk
        {
            get { return _Talk; }
            set
            {
                if (value == _Talk)
                {
                    return;
                }

                // Talk can only be turned on for a mic. Turning it off is always allowed.
                if (value && IsMic == false)
                {
                    return;
                }

                _Talk = value;
                NotifyPropertyChanged("Talk");
                ProcessTalkUpdate = true;
                ProcessInputChanged();
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_talk", value);
            }
        }
        /// <summary>
        /// Backing field for Talk.
        /// </summary>
        private bool _Talk;

        public bool ProcessTalkUpdate { get; set; } = false;

        /// <summary>
        /// The AudioStreamActive command of the UiAudioStream item.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_follow")]
        public bool Follow
        {
            get { return _Follow; }
            set
            {
                if (value == _Follow)
                {
                    return;
                }
                _Follow = value;
                // When follow is turned on with nothing to follow, the source follows its own
                // column. _SendFollowChanges is off during the Add so the collection change does
                // not run UpdateMuteForFollow before the end of this setter.
                if (_Follow && FollowSources.Count == 0)
                {
                    // Once a follow source is explicitly added once the follow source
                    // state is checked, the source will no longer auto-populate when
                    // the follow is turned on, even if the sources are later cleared.
                    _SendFollowChanges = false;
                    // Add the source with the same column index as its own source index
                    if (!string.IsNullOrEmpty(ShortcutsPrefix))
                    {
                        Column sourceCol = ColumnList.GetColumnList().GetColumnByName(ShortcutsPrefix);
                        if (sourceCol != null)
                        {
                            FollowSources.Add(sourceCol.ColumnIndex);
                        }
                    }
                    _SendFollowChanges = true;
                }
                // The mute state is recomputed on every follow change. When follow is off, it
                // always clears MuteForFollow.
                UpdateMuteForFollow();
                NotifyPropertyChanged("Follow");
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_follow", value);
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_follow_toggle", value);
            }
        }
        /// <summary>
        /// Backing field for follow.
        /// </summary>
        private bool _Follow;


        /// <summary>
        /// The amount of latency between this source and the output.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_audio_latency")]
        public float AudioDelay
        {
            get { return _AudioDelay; }
            set
            {
                if (value == _AudioDelay)
                {
                    return;
                }

                _AudioDelay = value;
                NotifyPropertyChanged("AudioDelay");

                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_audio_latency", value);
                InputChanged?.Invoke(this, new AudioConfigChangedEventArgs { Type = AudioConfigChangedEventArgs.ChangedType.Delay });

            }
        }
        /// <summary>
        /// Backing field for AudioDelay.
        /// </summary>
        private float _AudioDelay;

        /// <summary>
        /// Only used internally: The types of audio inputs this stream supports.
        /// </summary>
        [VmBinding("SupportedTypesList")]
        public ThreadSafeList<input_type> SupportedTypes
        {
            get { return _SupportedTypes; }
            set
            {
                if (value == _SupportedTypes)
                {
                    return;
                }

                _SupportedTypes = value;
                NotifyPropertyChanged("SupportedTypes");
            }
        }
        /// <summary>
        /// Backing field for SupportedTypes.
        /// </summary>
        private ThreadSafeList<input_type> _SupportedTypes;

        /// <summary>
        /// The backing fields for Pan0.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -100f)]
        [ShortcutsSuffix("_pan_0")]
        public float Pan0
        {
            get { return _Pan0; }
            set
            {
                if (value == _Pan0)
                {
                    return;
                }
                _Pan0 = value;
                NotifyPropertyChanged("Pan0");
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_pan_0", value);
                ProcessInputChanged();
            }
        }
        /// <summary>
        /// Backing field for Pan0.
        /// </summary>
        private float _Pan0;

        /// <summary>
        /// The backing fields for Pan1.
        /// </summary>
        [VmBinding]
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 100f)]
        [ShortcutsSuffix("_pan_1")]
        public float Pan1
        {
            get { return _Pan1; }
            set
            {
                if (value == _Pan1)
                {
                    return;
                }
                _Pan1 = value;
                NotifyPropertyChanged("Pan1");
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_pan_1", value);
                ProcessInputChanged();
            }
        }
        /// <summary>
        /// Backing field for Pan1.
        /// </summary>
        private float _Pan1;

        [VmBinding]
        public AudioMacroData MacroData
        {
            get { return _MacroData; }
            set
            {
                if (value == _MacroData)
                {
                    return;
                }

                _MacroData = value;
                NotifyPropertyChanged("MacroData");
            }
        }
        private AudioMacroData _MacroData;

        /// <summary>
        /// The backing fields for NoiseGateThreshold.
        /// </summary>
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -50f)]
        [VmBinding]
        [ShortcutsSuffix("_noisegate_level")]
        public float NoiseGateThreshold
        {
            get { return _NoiseGateThreshold; }
            set
            {
                if (value == _NoiseGateThreshold)
                {
                    return;
                }
                _NoiseGateThreshold = value;
                NotifyPropertyChanged("NoiseGateThreshold");
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_noisegate_level", value);
                InputChanged?.Invoke(this, new AudioConfigChangedEventArgs { Type = AudioConfigChangedEventArgs.ChangedType.AdvancedAudio });
            }
        }
        /// <summary>
        /// Backing field for NoiseGateThreshold.
        /// </summary>
        private float _NoiseGateThreshold;

        /// <summary>
        /// The backing fields for IsNoiseGateEnabled.
        /// </summary>
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
        [VmBinding]
        [ShortcutsSuffix("_enable_noisegate")]
        public bool IsNoiseGateEnabled
        {
            get { return _IsNoiseGateEnabled; }
            set
            {
                if (value == _IsNoiseGateEnabled)
                {
                    return;
                }
                _IsNoiseGateEnabled = value;
                NotifyPropertyChanged("IsNoiseGateEnabled");
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_enable_noisegate", value);
                InputChanged?.Invoke(this, new AudioConfigChangedEventArgs { Type = AudioConfigChangedEventArgs.ChangedType.AdvancedAudio });
            }
        }
        /// <summary>
        /// Backing field for IsNoiseGateEnabled.
        /// </summary>
        private bool _IsNoiseGateEnabled;

        /// <summary>
        /// Per channel enable of Neural Voice Isolation
        /// </summary>
        [Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
        [VmBinding]
        [ShortcutsSuffix("_enable_voiceisolation")]
        public bool IsNeuralVoiceIsolationEnabled
        {
            get { return _IsNeuralVoiceIsolationEnabled; }
            set
            {
                if (value == _IsNeuralVoiceIsolationEnabled)
                {
                    return;
                }
                _IsNeuralVoiceIsolationEnabled = value;
                NotifyPropertyChanged("IsNeuralVoiceIsolationEnabled");
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_enable_voiceisolation", value);
                InputChanged?.Invoke(this, new AudioConfigChangedEventArgs { Type = AudioConfigChangedEventArgs.ChangedType.AdvancedAudio });
            }
        }
        /// <summary>
        /// Backing field for IsNeuralVoiceIsolationEnabled.
        /// </summary>
        private bool _IsNeuralVoiceIsolationEnabled;

        /// <summary>
        /// Per channel enable of Neural Voice Isolation 
        /// sent via elements list.
        /// </summary>
        [ShortcutsSuffix("_voiceisolation_channel")]
        public int NeuralVoiceIsolationEnabledChannelAsMask
        {
            get
            {
                int bitchannels = 0;
                for (int i = 0; i < IsNeuralVoiceIsolationEnabledChannel.Count; i++)
                {
                    // Channel i goes into bit i. For example, with channels 0 and 1 enabled the
                    // mask is 0b11 = 3.
                    bitchannels |= (IsNeuralVoiceIsolationEnabledChannel[i] == true ? 1 : 0) << i;
                }
                return bitchannels;
            }
            set
            {
                // The setter writes exactly 8 channels from the low 8 bits, so the list must
                // already hold at least 8 entries. Init guarantees this.
                uint workingValue = (uint)value;
                for (int i = 0; i < 8; i++)
                {
                    IsNeuralVoiceIsolationEnabledChannel[i] = ((workingValue & 1) == 1);
                    workingValue >>= 1;
                }
            }
        }


        /// <summary>
        /// Indicates whether this source is an IP source.
        /// </summary>
        [VmBinding]
        public bool IsIpSource
        {
            get { return _IsIpSource; }
            set
            {
                if (value == _IsIpSource)
                {
                    return;
                }

                _IsIpSource = value;
                NotifyPropertyChanged("IsIpSource");
            }
        }
        /// <summary>
        /// Backing field for IsIpSource.
        /// </summary>
        private bool _IsIpSource;

        /// <summary>
        /// Used to correlate inputsource with other sources (e.g. routing inputs)
        /// </summary>
        [VmBinding]
        public int SourceIndex
        {
            get { return _SourceIndex; }
            set
            {
                if (value == _SourceIndex)
                {
                    return;
                }

                _SourceIndex = value;
                NotifyPropertyChanged("SourceIndex");
            }
        }
        /// <summary>
        /// Backing field for SourceIndex.
        /// </summary>
        private int _SourceIndex;

        /// <summary>
        /// Display name of the voume control of the UiAudioStream item.
        /// </summary>
        [VmBinding]
        [ShortcutsSuffix("_name")]
        public string DisplayName
        {
            get { return _DisplayName; }
            set
            {
                if (value == _DisplayName)
                {
                    return;
                }

                _DisplayName = value;
                NotifyPropertyChanged("DisplayName");
                DisplayNameChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Backing field for DisplayName.
        /// </summary>
        private string _DisplayName;


        public bool MultiselectActive { get; set; } = false;

        public bool DisplayNameGreyed
        {
            get { return _DisplayNameGreyed; }
            set
            {
                if (_DisplayNameGreyed == value)
                {
                    return;
                }

                _DisplayNameGreyed = value;
                NotifyPropertyChanged(nameof(DisplayNameGreyed));
                DisplayNameGreyedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        private bool _DisplayNameGreyed;

        public bool UseVideoName
        {
            get { return _UseVideoName; }
            set
            {
                // Turning the video name off also disables the option that enables it.
                _UseVideoName = value;

                NotifyPropertyChanged(nameof(UseVideoName));

                if (!_UseVideoName)
                {
                    EnableUseVideoName = false;
                }
            }
        }
        private bool _UseVideoName;

        public bool EnableUseVideoName
        {
            get { return _EnableUseVideoName; }
            set
            {
                _EnableUseVideoName = value;
                NotifyPropertyChanged(nameof(EnableUseVideoName));
            }
        }
        private bool _EnableUseVideoName;

        public bool ShowUseVideoName
        {
            get { return _ShowVideoName; }
            set
            {
                _ShowVideoName = value;
                NotifyPropertyChanged(nameof(ShowUseVideoName));
                if (!_ShowVideoName)
                {
                    EnableUseVideoName = false;
                }
            }
        }
        private bool _ShowVideoName = false;

        public double DdrAudioDelay
        {
            get { return _ddrAudioDelay; }
            set
            {
                if (_ddrAudioDelay != value)
                {
                    _ddrAudioDelay = value;
                    NotifyPropertyChanged(nameof(DdrAudioDelay));
                    // The delay is forwarded through the lowercased-Id shortcut each time it
                    // changes.
                    Shortcuts.GetShortcuts().TriggerShortcut(Id.ToLower() + "_audio_delay", _ddrAudioDelay);
                }
            }
        }
        private double _ddrAudioDelay = 0;

        [VmBinding]
        public Eq Eq
        {
            get
            {
                return _Eq;
            }
            set
            {
                if (value == _Eq)
                {
                    return;
                }
                // The handler moves from the old Eq to the new one, so replaced objects no longer
                // raise change events.
                if (_Eq != null)
                {
                    _Eq.EqChanged -= OnEqOrCompChanged;
                }
                if (value != null)
                {
                    value.EqChanged += OnEqOrCompChanged;
                }
                _Eq = value;
                NotifyPropertyChanged("Eq");
            }
        }
        private Eq _Eq;

        [VmBinding]
        public Compressor Compressor
        {
            get
            {
                return _Compressor;
            }
            set
            {
                if (value == _Compressor)
                {
                    return;
                }
                if (_Compressor != null)
                {
                    _Compressor.CompressorChanged -= OnEqOrCompChanged;
                }
                if (value != null)
                {
                    value.CompressorChanged += OnEqOrCompChanged;
                }
                _Compressor = value;
                NotifyPropertyChanged("Compressor");
            }
        }
        private Compressor _Compressor;

        public ExternalInputSourceController ConfigExternalInputSourceController
        {
            get
            {
                return _ConfigExternalInputSourceController;
            }
            set
            {
                if (value == _ConfigExternalInputSourceController)
                {
                    return;
                }
                _ConfigExternalInputSourceController = value;
                NotifyPropertyChanged("ConfigExternalInputSourceController");
            }
        }
        private ExternalInputSourceController _ConfigExternalInputSourceController;

        public bool IsInternalOnly
        {
            get
            {
                return InputType == input_type.input_type_internal_only_unspecified;
            }
        }

        public bool IsTalkbackSource
        {
            get
            {
                return InputType == input_type.input_type_talkback;
            }
        }

        public bool HideUi
        {
            get
            {
                return InputType == input_type.input_type_talkback && FrameWork.Versions.CLR.Access.Setting("/features/enable_mext_skype_sources").Equals("true") == false;
            }
        }

        public ThreadSafeObservableCollection<double> GainVus { get; set; }
        /// <summary>
        /// Vu value for channel 1.
        /// </summary>
        public double Vu1Level
        {
            get { return _Vu1Level; }
            set
            {
                if (value == _Vu1Level)
                {
                    return;
                }
                _Vu1Level = value;
                // Any reading above the clipping level shows the warning. The timer in
                // ShowClippingWarning hides it again.
                if (_Vu1Level > ClippingLevel)
                {
                    ShowClippingWarning = true;
                }

                NotifyPropertyChanged("Vu1Level");
            }
        }

        /// <summary>
        /// Vu value for channel 2.
        /// </summary>
        public double Vu2Level
        {
            get { return _Vu2Level; }
            set
            {
                if (value == _Vu2Level)
                {
                    return;
                }

                _Vu2Level = value;

                if (_Vu2Level > ClippingLevel)
                {
                    ShowClippingWarning = true;
                }
                NotifyPropertyChanged("Vu2Level");
            }
        }
        protected double ClippingLevel
        {
            get
            {

                // A clipping-level override on the current external audio input takes priority.
                // Otherwise the level is 19.8.
                if (ConfigExternalInputSourceController?.CurrentExternalSource is ExternalInputModel source && source.CurrentAudioInput is AudioInput input)
                {
                    return input.ClippingLevelOverride ?? 19.8;
                }
                return 19.8;
            }
        }

        /// <summary>
        /// Whether or not to show a Clipping warning (red text saying CLIPPING)
        /// </summary>
        public bool ShowClippingWarning
        {
            get { return _ShowClippingWarning; }
            set
            {
                if (value == _ShowClippingWarning)
                {
                    return;
                }

                _ShowClippingWarning = value;

                NotifyPropertyChanged("ShowClippingWarning");

                if (_ShowClippingWarning)
                {
                    // The warning timer repeats. Each new clip restarts the 3 s countdown, and
                    // setting the warning to false stops it. The Elapsed handler runs on a
                    // thread-pool thread.
                    if (_ClippingTimer == null)
                    {
                        _ClippingTimer = new System.Timers.Timer();
                        _ClippingTimer.Interval = 3000;
                        _ClippingTimer.Elapsed += (s, args) =>
                        {
                            ShowClippingWarning = false;
                        };

                        _ClippingTimer.Start();
                    }
                    else
                    {
                        _ClippingTimer.Stop(); // reset the timer
                        _ClippingTimer.Start();
                    }
                }
                else
                {
                    if (_ClippingTimer != null)
                    {
                        _ClippingTimer.Stop();
                    }
                }
            }
        }
        private bool _ShowClippingWarning;

        /// <summary>
        /// Timer that hides the clipping warning.
        /// </summary>
        private System.Timers.Timer _ClippingTimer;

        public bool SendFollowChanges
        {
            get { return _SendFollowChanges; }
            set { _SendFollowChanges = value; }
        }

        public void TriggerConfigRequest(AudioConfigRequestEventArgs args)
        {
            RequestAudioConfig?.Invoke(null, args);
        }

        public void TriggerToggleConfigRequest(AudioConfigRequestEventArgs args)
        {
            RequestToggleAudioConfig?.Invoke(null, args);
        }

        /// <summary>
        /// Indicates whether this source will mute for phone feeds.
        /// </summary>
        public bool GetIsSilent(bool forPhones, bool applyMute = true)
        {
            // A source is silent when it is muted (if applyMute is set), when the fader is below
            // -59.8, or when it is muted because of follow. For the phone feed, solo or Skype
            // talkback override silence.
            bool result = ((Mute & applyMute) | (FaderLevelDb < -59.8) | MuteForFollow);

            if (forPhones)
            {
                return result & (!Solo) && (!SkypeTalkback);
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Indicates whether this source will mute for phone feeds.
        /// </summary>
        public bool IsSilent
        {
            get { return GetIsSilent(false); }
        }

        /// <summary>
        /// Whether this source is muted due to follow.
        /// </summary>
        public bool MuteForFollow
        {
            get { return _MuteForFollow; }
            set
            {
                if (value == _MuteForFollow)
                {
                    return;
                }

                _MuteForFollow = value;
                NotifyPropertyChanged("MuteForFollow");
                NotifyPropertyChanged("IsSilent");

                InputChanged?.Invoke(this, new AudioConfigChangedEventArgs { Type = AudioConfigChangedEventArgs.ChangedType.Levels, Stream = AudioConfigChangedEventArgs.StreamType.Input, Index = Index });
            }
        }
        private bool _MuteForFollow;


        private bool _IsMic;
        /// <summary>
        /// Indicates whether this source is a mic.
        /// </summary>
        public bool IsMic
        {
            get { return _IsMic; }
            set
            {
                if (value == _IsMic)
                {
                    return;
                }

                _IsMic = value;
                NotifyPropertyChanged("IsMic");

                // This is a radical option to get talk to turn off when this button
                // is a not a mic.

                if (_IsMic == false)
                {
                    Talk = false;
                    ShowTalkover = false;
                }
                ProcessInputChanged();
            }
        }

        /// <summary>
        /// Should this source map back to the talkshow direct event?
        /// If -1, the source is not part of the talkshow direct event.
        /// </summary>
        public int TalkShowDirectSource
        {
            get { return _TalkShowDirectSource; }
            set
            {
                if (value == _TalkShowDirectSource)
                {
                    return;
                }

                _TalkShowDirectSource = value;

                NotifyPropertyChanged("TalkShowDirectSource");
                if (_TalkShowDirectSource < 0)
                {
                    SkypeTalkback = false;
                }

                ProcessInputChanged();

                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format(DisplayName + " talkshow index: {0}", value), "STX");
            }
        }



        private bool _isSystemAudio = false;
        /// <summary>
        /// Indicates whether this source is the designated system audio source.
        /// </summary>
        public bool IsSystemAudio
        {
            get { return _isSystemAudio; }
            set
            {
                if (value == _isSystemAudio)
                {
                    return;
                }

                _isSystemAudio = value;

                if (_isSystemAudio)
                {
                    ShowTalkover = false;
                }
                NotifyPropertyChanged("IsSystemAudio");
                ProcessInputChanged();
            }
        }

        private bool _showTalkover = false;
        /// <summary>
        /// Indicates whether the talkover control is shown for this source.
        /// </summary>
        public bool ShowTalkover
        {
            get { return _showTalkover; }
            set
            {
                if (value == _showTalkover)
                {
                    return;
                }

                _showTalkover = value;

                NotifyPropertyChanged("ShowTalkover");
            }
        }

        private bool _UnmutingForFollow = false;
        public bool UnmutingForFollow
        {
            get { return _UnmutingForFollow; }
            set
            {
                _UnmutingForFollow = value;
            }
        }

        public Dictionary<int, SourceFollowInfo> FollowInfo
        {
            get { return _FollowInfo; }
            set
            {
                _FollowInfo = value;
                UpdateMuteForFollow();
            }
        }

        public void UpdateMuteForFollow()
        {
            if (Follow == false)
            {
                MuteForFollow = false;
                return;
            }

            // The source is unmuted as soon as any source it follows is unmuted. With no matching
            // entry, including an empty FollowInfo, it stays muted.
            foreach (KeyValuePair<int, SourceFollowInfo> kvp in FollowInfo)
            {
                if (kvp.Value.IsMuted == false && FollowSources.Contains(kvp.Key))
                {
                    // Records that an auto-pressed source caused the unmute. This flag is never
                    // cleared here.
                    if (kvp.Value.AutoPressed == true)
                    {
                        UnmutingForFollow = true;
                    }

                    MuteForFollow = false;

                    return;
                }
            }

            MuteForFollow = true;
        }

        public bool IsAudioBin => Id.StartsWith("Sound", StringComparison.OrdinalIgnoreCase);

        public System.Windows.Input.ICommand RestoreGainDefaultsCommand
        {
            get
            {
                return new DelegateCommand(RestoreGainDefaults);
            }
        }


        public System.Windows.Input.ICommand RestoreNoiseGateDefaultsCommand
        {
            get
            {
                return new DelegateCommand(RestoreNoiseGateDefaults);
            }
        }

        public System.Windows.Input.ICommand RestoreNeuralVoiceIsolationDefaultsCommand
        {
            get
            {
                return new DelegateCommand(RestoreNeuralVoiceIsolationDefaults);
            }
        }

        public void RestoreGainDefaults()
        {
            for (int i = 0; i < AudioMixer4.NumChannels; i++)
            {
                // Pads the list up to the channel count, so a reset also restores any missing
                // channels.
                while (Gain.Count < i + 1)
                    AddDefaultItemToList("Gain");
                Gain[i] = 0.0;
            }
            // The pans go back to their attribute defaults, -100 and 100.
            RestoreDefault("Pan0", false);
            RestoreDefault("Pan1", false);
        }

        protected void RestoreNoiseGateDefaults()
        {
            NoiseGateThreshold = -50;
            IsNoiseGateEnabled = m_noiseGateEnabled;
        }
        protected void RestoreNeuralVoiceIsolationDefaults()
        {
            IsNeuralVoiceIsolationEnabled = false;
            for (int i = 0; i < IsNeuralVoiceIsolationEnabledChannel.Count; i++)
            {
                // After a reset only the first two channels are enabled, the same as the defaults
                // set in Init.
                IsNeuralVoiceIsolationEnabledChannel[i] = i < 2;
            }
        }

        protected override void ProcessCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.ProcessCollectionChanged(sender, e);
            if (sender == FollowSources)
            {
                // If calculating value and setting public property from manually
                // set from the backing store due to changes in the follow sources
                // such changes meed to be prevented from triggering a send of the
                // follow changes since the data for follow was never manipulates
                // because it's calculated while the follow source action was executed
                if (_SendFollowChanges)
                {
                    UpdateMuteForFollow();
                }
                return;
            }
            if (sender == Gain)
            {
                // Every index is pushed on any change to the collection, because a single event
                // does not say which entries changed. Each one also goes to the macro recorder.
                for (int i = 0; i < Gain.Count; i++)
                    SetStateAndSpoof(ShortcutsPrefix + "_gain_" + i, Gain[i]);

                ProcessInputChanged();
            }
            else if(sender == RoutingMasks)
            {
                for (int i = 0; i < RoutingMasks.Count; i++)
                    SetStateAndSpoof(ShortcutsPrefix + "_routing_mask_" + i, RoutingMasks[i]);
                ProcessInputChanged();
            }
            else if(sender == IsNeuralVoiceIsolationEnabledChannel)
            {
                InputChanged?.Invoke(this, new AudioConfigChangedEventArgs { Type = AudioConfigChangedEventArgs.ChangedType.AdvancedAudio });
            }
        }

        protected void OnEqOrCompChanged(object sender, EventArgs args)
        {
            InputChanged?.Invoke(this, new AudioConfigChangedEventArgs { Type = AudioConfigChangedEventArgs.ChangedType.AdvancedAudio });
        }

        protected void ProcessInputChanged()
        {
            InputChanged?.Invoke(this, new AudioConfigChangedEventArgs { Type = AudioConfigChangedEventArgs.ChangedType.Levels, Stream = AudioConfigChangedEventArgs.StreamType.Input, Index = Index });
        }

        private void OnAdjustVolume(object sender, ShortcutEventArgs e)
        {
            if (e.Value is double || e.Value is float)
            {
                float vvalue;
                if(e.Value is double)
                {
                    double dvalue = (double)e.Value;
                    vvalue = (float)dvalue;
                }
                else
                {
                    vvalue = (float)e.Value;
                }
                // Ensure silence status updates.
                float oldValue = _FaderLevelDb;
                // A relative rocker step can leave the -60..20 dB range, so it is clamped here.
                _FaderLevelDb += vvalue;
                
                // This is a volume adjustment from a rocker, clip it at 20 db, and turn mixer red.
                // This should not clip the value given from a button push that goes to handler above. That will
                // sometimes be greater than 20 db.
                if (_FaderLevelDb > 20)
                    _FaderLevelDb = 20;
                else if (_FaderLevelDb < -60)
                    _FaderLevelDb = -60;

                // A step that ends at the same level, such as pushing up while already at 20, is
                // ignored.
                if (_FaderLevelDb == oldValue)
                {
                    return;
                }
                NotifyPropertyChanged("FaderLevelDb");
                if (oldValue <= -59.8 || _FaderLevelDb <= -59.8)
                {
                    NotifyPropertyChanged("IsSilent");
                }
                ProcessInputChanged();
                Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_volume", _FaderLevelDb);

            }

        }

        private void OnChangeFollowSources(object sender, ShortcutEventArgs e)
        {
            if(!(e.Value is string))
            {
                return;
            }
            // The value is a |-separated list of column names. Unknown names are dropped, and if
            // none resolve, the current follow list is left as it is.
            List<Column> sources = (from sourceStr in (e.Value as string).Split('|')
                                    select ColumnList.GetColumnList().GetColumnByName(sourceStr)).ToList();
            sources.RemoveAll((c) => c == null);
            if (sources.Count > 0)
            {
                // The list is rebuilt with change handling off, then UpdateMuteForFollow runs once
                // at the end.
                _SendFollowChanges = false;
                FollowSources.Clear();

                foreach (Column source in sources)
                {
                    FollowSources.Add(source.ColumnIndex);
                }
                _SendFollowChanges = true;

                UpdateMuteForFollow();
            }
        }

        private void OnFollowToggle(object sender, ShortcutEventArgs e)
        {
            // Changes made through a shortcut are applied with _sendDpChangesToData off, and it is
            // restored afterwards.
            _sendDpChangesToData = false;
            Follow = !Follow;
            _sendDpChangesToData = true;
        }

        private void OnMuteToggle(object sender, ShortcutEventArgs e)
        {
            _sendDpChangesToData = false;
            Mute = !Mute;
            _sendDpChangesToData = true;
        }

        private void OnSoloToggle(object sender, ShortcutEventArgs e)
        {
            _sendDpChangesToData = false;
            Solo = !Solo;
            _sendDpChangesToData = true;
        }

        private void OnSkypeTalkbackToggle(object sender, ShortcutEventArgs e)
        {
            _sendDpChangesToData = false;
            SkypeTalkback = !SkypeTalkback;
            _sendDpChangesToData = true;
        }

        private void OnTalkToggle(object sender, ShortcutEventArgs e)
        {
            _sendDpChangesToData = false;
            Talk = !Talk;
            _sendDpChangesToData = true;
        }

        private void OnNameShortcut(object sender, ShortcutEventArgs e)
        {
            string value = e.Value as string;

            // An empty or null name is ignored, so a shortcut cannot clear the label.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            _sendDpChangesToData = false;
            DisplayName = value;
            _sendDpChangesToData = true;
        }

        public void OnActiveInputsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (MacroData.IsEnabled)
            {
                // The macro's on and off events fire when this source's Index is added to or
                // removed from the active inputs.
                if (e.NewItems != null && e.NewItems.Contains(this.Index))
                {
                    NetUtilities.BeginInvokeIfNecessary(() => { MacroData.TriggerOnEvent(); });
                }
                else if (e.OldItems != null && e.OldItems.Contains(this.Index))
                {
                    NetUtilities.BeginInvokeIfNecessary(() => { MacroData.TriggerOffEvent(); });
                }
            }
        }

        private void OnGainShortcut(object sender, ShortcutEventArgs args)
        {
            // The channel index is the number after the last underscore in the shortcut name, for
            // example "_gain_3" gives 3. Names whose index is not a number or is out of range are
            // ignored.
            string[] split = args.ShortcutName.Split('_');
            string indexStr = split.Last();
            int index = -1;
            if (int.TryParse(indexStr, out index))
            {
                if (index >= 0 && index < Gain.Count)
                {
                    // Note -- this is here for interface consistency with the way v9 uses the states. 
                    // This should go away and just the Double version added when we move to Int5400 and double values
                    // in state data.
                    if (args.Value is float)
                        Gain[index] = (float)args.Value;
                    if (args.Value is double)
                        Gain[index] = (float)((double)args.Value);
                }
            }
        }

        private void OnAccumulateGainShortcut(object sender, ShortcutEventArgs args)
        {
            string[] split = args.ShortcutName.Split('_');
            string indexStr = split.Last();
            int index = -1;
            if (int.TryParse(indexStr, out index))
            {
                if (index >= 0 && index < Gain.Count)
                {
                    // Note -- this is here for interface consistency with the way v9 uses the states. 
                    // This should go away and just the Double version added when we move to Int5400 and double values
                    // in state data.
                    if (args.Value is float)
                    {
                        float value = (float)args.Value;

                        // We don't say range error here, because this is currently coming from the audio mixer
                        // This is a volume adjustment from a rocker, clip it at 20 db, and turn mixer red.
                        // This should not clip the value given from a button push that goes to handler above. That will
                        // sometimes be greater than 20 db.
                        float clippedNow = (float)Math.Min(Gain[index], 20);
                        clippedNow = (float)Math.Max(clippedNow, -60);
                        Gain[index] = clippedNow + value;

                    }
                    if (args.Value is double)
                    {
                        double value = (double)args.Value;

                        // We don't say range error here, because this is currently coming from the audio mixer
                        // This is a volume adjustment from a rocker, clip it at 20 db, and turn mixer red.
                        // This should not clip the value given from a button push that goes to handler above. That will
                        // sometimes be greater than 20 db.
                        float clippedNow = (float)Math.Min(Gain[index], 20);
                        clippedNow = (float)Math.Max(clippedNow, -60);
                        Gain[index] = clippedNow + (float)value;
                    }
                }
            }
        }

        private void OnRoutingMaskShortcut(object sender, ShortcutEventArgs args)
        {
            string[] split = args.ShortcutName.Split('_');
            string indexStr = split.Last();
            int index = -1;
            if (int.TryParse(indexStr, out index))
            {
                if (index >= 0 && index < RoutingMasks.Count)
                {
                    // Note -- this is here for interface consistency with the way v9 uses the states. 
                    // This should go away and just the Double version added when we move to Int5400 and double values
                    // in state data.
                    if (args.Value is ulong)
                        RoutingMasks[index] = (ulong)args.Value;
                }
            }
        }

        private void OnNeuralVoiceIsolationChannelShortcut(object sender, ShortcutEventArgs args)
        {
            // The value is cast directly, so a shortcut value that is not an int throws here.
            NeuralVoiceIsolationEnabledChannelAsMask = (int)args.Value;
        }

        protected bool SetStateAndSpoof(string shortcut, object state_value)
        {
            bool retVal = Shortcuts.GetShortcuts().SetState(shortcut, state_value);
            // The macro only receives the value when the shortcut state accepted it.
            if (retVal) Shortcuts.GetShortcuts().SendShortcutToMacro(shortcut, state_value);
            return retVal;
        }

        private void OnUseVideoName(object sender, ShortcutEventArgs e)
        {
            if (e.Value is bool)
            {
                bool value = (bool)e.Value;
                if (UseVideoName != value)
                {
                    UseVideoName = value;
                }
            }
        }

        void OnSetAudioFadeByFramesOrTime(object sender, ShortcutEventArgs e)
        {
            if (e == null)
                return;

            int intervals = 0;
            List<double> value_list = new List<double>();
            double actual_value = 0;
            double abs_diff = 0;
            bool? goingUp = null;
            bool targetFound = false;
            if (e.HasValue("range"))
            {
                var db_rangeValue = e.GetValue("range");
                if (db_rangeValue is double)
                {
                    double desired_db = (double)db_rangeValue;
                    Calc_Range(ref actual_value, ref abs_diff, ref goingUp, desired_db);
                    targetFound = true;
                }
            }
            if (!targetFound && e.HasValue("dbfs"))
            {
                var db_dbfsValue = e.GetValue("dbfs");
                if (db_dbfsValue is double)
                {
                    double desired_db = (double)db_dbfsValue;
                    Calc_db(ref actual_value, ref abs_diff, ref goingUp, desired_db, VuScaleType.dbfs);
                    targetFound = true;
                }
            }

            if (!targetFound && e.HasValue("dbu"))
            {
                var db_dbuValue = e.GetValue("dbu");
                if (db_dbuValue is double)
                {
                    double desired_db = (double)db_dbuValue;
                    Calc_db(ref actual_value, ref abs_diff, ref goingUp, desired_db, VuScaleType.dbu);
                    targetFound = true;
                }
            }

            if (!targetFound && e.HasValue("dbvu"))
            {
                var db_dbvuValue = e.GetValue("dbvu");
                if (db_dbvuValue is double)
                {
                    double desired_db = (double)db_dbvuValue;
                    Calc_db(ref actual_value, ref abs_diff, ref goingUp, desired_db, VuScaleType.dbvu);
                    targetFound = true;
                }
            }

            if (!targetFound && e.HasValue("delta"))
            {
                var db_deltaValue = e.GetValue("delta");
                if(db_deltaValue is double)
                {
                    double db_delta = (double)db_deltaValue;
                    object scale = Components.UI.Shortcuts.Shortcuts.GetShortcuts().GetState("audio_mixer_select_vu_label");
                    VuScaleType mode;
                    // The delta is applied only when the VU label state parses as a VuScaleType.
                    // Otherwise goingUp stays null and the method returns at the empty-list check.
                    if (scale != null && scale is not null && Enum.TryParse(scale.ToString(), out mode))
                    {
                        // This is fun math magic that basically normalizes the relative units and general scale
                        double initial_db = ((FaderLevelDb <= _vuScaleTypeToUnity[VuScaleType.dbvu].Item1) && (FaderLevelDb >= _vuScaleTypeToUnity[VuScaleType.dbvu].Item2) ? ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item1, _vuScaleTypeToUnity[VuScaleType.dbvu].Item2, _vuScaleTypeToUnity[mode].Item1, _vuScaleTypeToUnity[mode].Item2, FaderLevelDb) : ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item3, _vuScaleTypeToUnity[VuScaleType.dbvu].Item4, _vuScaleTypeToUnity[mode].Item3, _vuScaleTypeToUnity[mode].Item4, FaderLevelDb)) + db_delta;
                        Calc_db(ref actual_value, ref abs_diff, ref goingUp, initial_db, mode);
                    }
                }
                
            }


            if (goingUp != null)
            {
                // Bands are picked by the distance between the current and target positions on the
                // 0..1.2 fader scale. Only an exact 1.2, meaning a full-scale move, gets 53 steps.
                // Any distance between 1.2 and exactly 1.2, or below 0.005, falls through to the
                // return below, so no fade runs.
                if (abs_diff == 1.2)
                {
                    value_list = CalcFaderValueList(actual_value, abs_diff, out intervals, goingUp.Value, faderRange: 1.2);
                }
                else if (abs_diff < 1.2 && abs_diff >= 0.6)
                {
                    value_list = CalcFaderValueList(actual_value, abs_diff, out intervals, goingUp.Value, faderRange: 0.6);
                }
                else if (abs_diff < 0.6 && abs_diff >= 0.3)
                {
                    value_list = CalcFaderValueList(actual_value, abs_diff, out intervals, goingUp.Value, faderRange: 0.3);
                }
                else if (abs_diff < 0.3 && abs_diff >= 0.1)
                {
                    value_list = CalcFaderValueList(actual_value, abs_diff, out intervals, goingUp.Value, faderRange: 0.1);
                }
                else if (abs_diff < 0.1 && abs_diff >= 0.05)
                {
                    value_list = CalcFaderValueList(actual_value, abs_diff, out intervals, goingUp.Value, faderRange: 0.05);
                }
                else if (abs_diff < 0.05 && abs_diff >= 0.025)
                {
                    value_list = CalcFaderValueList(actual_value, abs_diff, out intervals, goingUp.Value, faderRange: 0.025);
                }
                else if (abs_diff < 0.025 && abs_diff >= 0.005)
                {
                    value_list = CalcFaderValueList(actual_value, abs_diff, out intervals, goingUp.Value, faderRange: 0.01);
                }
                else
                {
                    return;
                }
                
            }
            
            // This also catches a call where no target was found, because value_list stays empty
            // and intervals stays 0.
            if (value_list.Count == 0 || intervals == 0)
                return;

            // The step queue is shared with the periodic task, and each tick removes one value
            // from it.
            Queue<double> q = new Queue<double>(value_list);

            if (e.HasValue("time_ms"))
            {
                var timeVal = e.GetValue("time_ms");
                if (timeVal is int time_ms)
                {
                    // Ensure any existing cancellation source is cancelled
                    _cts.Cancel();


                    // TryReset fails once the source has been cancelled, which the Cancel above
                    // always does. In practice the else branch replaces _cts.
                    if (_cts.TryReset())
                    {
                        // Reset succeeded, so now set the cancellation to time milliseconds from now.
                        _cts.CancelAfter(TimeSpan.FromMilliseconds(time_ms*CancellationTokenTimerFactor)); // this value will just keep getting overwritten
                    }
                    else
                    {
                        // Reset failed. (timeout would do this) We need to dispose and create a new CTS
                        _cts.Dispose();
                        _cts = new CancellationTokenSource(TimeSpan.FromMilliseconds(time_ms * CancellationTokenTimerFactor));
                    }

                    // not yet cancelled due to CancellationTokenSource's constructor, so start the task and take it over.                    
                    // Use our newly minted cts to cancel everything.
                    Components.UI.Controls.Utilities.PeriodicTaskFactory.PeriodicAsync(async () => { await UpateFader(q, _cts); }, TimeSpan.FromMilliseconds(time_ms / intervals), _cts.Token, true);
                    return;
                }
            }
            if (e.HasValue("time_frames"))
            {
                string db_time = e.GetValue("time_frames") as string;
                if( db_time is not null )
                {
                    // The shorthand letters s, m and f are replaced by fixed timecode strings
                    // before conversion.
                    if (db_time.ToLower() == "s")
                        db_time = "2.00";
                    else if (db_time.ToLower() == "m")
                        db_time = "1.00";
                    else if (db_time.ToLower() == "f")
                        db_time = "0.15";
                    else if (double.TryParse(db_time, out double db_timeValue))
                    {
                        // A zero time jumps straight to the last step in the queue.
                        if (db_timeValue == 0)
                        {
                            // No time to fade. Set the value then abort.
                            _cts.Cancel();
                            double lastValue = q.Last();
                            if (lastValue <= 1.2 && lastValue > 1)
                            {
                                FaderLevelDb = (float)(ConvertRange(1.2, 1, 20, 0, lastValue));

                            }
                            else if (lastValue <= 1 && lastValue >= 0)
                            {
                                FaderLevelDb = (float)(ConvertRange(1, 0, 0, -60, lastValue));
                            }

                            return;
                        }
                    }
                    // The string is turned into seconds at the switcher frame rate.
                    double time_seconds = Framework.UI.TimeCodeUtilities.ConvertStringToSeconds(db_time, SwitcherProperties.Framerate, 0);

                    _cts.Cancel();
                    
                    if (_cts.TryReset())
                    {
                        // Reset succeeded, so now set the cancellation to time milliseconds from now.
                        _cts.CancelAfter(TimeSpan.FromSeconds(time_seconds * CancellationTokenTimerFactor)); // this value will just keep getting overwritten
                    }
                    else
                    {
                        // Reset failed. (timeout would do this) We need to dispose and create a new CTS
                        _cts.Dispose();
                        _cts = new CancellationTokenSource(TimeSpan.FromSeconds(time_seconds * CancellationTokenTimerFactor));
                    }

                    // not yet cancelled due to CancellationTokenSource's constructor, so start the task and take it over.                    
                    // Use our newly minted cts to cancel everything.
                    Components.UI.Controls.Utilities.PeriodicTaskFactory.PeriodicAsync(async () => { await UpateFader(q, _cts); }, TimeSpan.FromSeconds(time_seconds/intervals), _cts.Token, true);
                    return;
                }
            }

            // No time defined.

            _cts.Cancel();
            double finalValue = q.Last();
            // Positions above 1 map onto 0..20 dB, and positions from 0 to 1 map onto -60..0 dB.
            // For example, 1.1 becomes 10 dB and 0.5 becomes -30 dB.
            if (finalValue <= 1.2 && finalValue > 1)
            {
                FaderLevelDb = (float)(ConvertRange(1.2, 1, 20, 0, finalValue));

            }
            else if (finalValue <= 1 && finalValue >= 0)
            {
                FaderLevelDb = (float)(ConvertRange(1, 0, 0, -60, finalValue));
            }
        }



        void Calc_db(ref double current_db_actual_value, ref double abs_diff, ref bool? isGoingUp, double desired_db, VuScaleType vuscale)
        {
            // The target is clamped to the scale's top and bottom. This means the range check that
            // follows always passes.
            if (desired_db > _vuScaleTypeToUnity[vuscale].Item1)
            {
                desired_db = _vuScaleTypeToUnity[vuscale].Item1;
            }
            else if (desired_db < _vuScaleTypeToUnity[vuscale].Item4)
            {
                desired_db = _vuScaleTypeToUnity[vuscale].Item4;
            }
            if ((desired_db <= _vuScaleTypeToUnity[vuscale].Item1) && (desired_db >= _vuScaleTypeToUnity[vuscale].Item4))
            {
                // Switches the displayed VU label to the scale the target was given in. The
                // "delta" path reads this label back.
                Shortcuts.GetShortcuts().TriggerShortcut("audio_mixer_select_vu_label", vuscale.ToString());
                // Maps the target dB onto the 0..1.2 fader scale. A value strictly above unity
                // uses the upper span, and anything else uses the lower span. For example, dbfs
                // -10 gives ConvertRange(0, -20, 1.2, 1, -10) = 1.1.
                double desired_mapped_value = (desired_db <= _vuScaleTypeToUnity[vuscale].Item1 && desired_db > _vuScaleTypeToUnity[vuscale].Item2 ? ConvertRange(_vuScaleTypeToUnity[vuscale].Item1, _vuScaleTypeToUnity[vuscale].Item2, 1.2, 1, desired_db) : ConvertRange(_vuScaleTypeToUnity[vuscale].Item3, _vuScaleTypeToUnity[vuscale].Item4, 1, 0, desired_db));
                // This is fun math magic that basically normalizes the relative units and general scale
                current_db_actual_value = ((FaderLevelDb <= _vuScaleTypeToUnity[VuScaleType.dbvu].Item1) && (FaderLevelDb >= _vuScaleTypeToUnity[VuScaleType.dbvu].Item2) ? ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item1, _vuScaleTypeToUnity[VuScaleType.dbvu].Item2, 1.2, 1, FaderLevelDb) : ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item3, _vuScaleTypeToUnity[VuScaleType.dbvu].Item4, 1, 0, FaderLevelDb));
                double diff = current_db_actual_value - desired_mapped_value;
                abs_diff = Math.Abs(diff);
                isGoingUp = desired_mapped_value > current_db_actual_value;
            }
        }

        void Calc_Range(ref double actual_value, ref double abs_diff, ref bool? isGoingUp, double desired_value)
        {
            // The target is a raw fader position on the 0..1.2 scale, where 1 is unity (0 dB) and
            // 1.2 is +20 dB. Values outside that range are clamped.
            if (desired_value > 1.2)
            {
                desired_value = 1.2;
            }
            else if (desired_value < 0)
            {
                desired_value = 0;
            }
            if (desired_value >= 0 && desired_value <= 1.2)
            {
                // This is fun math magic that basically normalizes the relative units and general scale
                actual_value = ((FaderLevelDb <= _vuScaleTypeToUnity[VuScaleType.dbvu].Item1) && (FaderLevelDb >= _vuScaleTypeToUnity[VuScaleType.dbvu].Item2) ? ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item1, _vuScaleTypeToUnity[VuScaleType.dbvu].Item2, 1.2, 1, FaderLevelDb) : ConvertRange(_vuScaleTypeToUnity[VuScaleType.dbvu].Item3, _vuScaleTypeToUnity[VuScaleType.dbvu].Item4, 1, 0, FaderLevelDb));


                double diff = actual_value - desired_value;
                abs_diff = Math.Abs(diff);
                isGoingUp = desired_value > actual_value;
            }
        }

        
        
        Task UpateFader(Queue<double> queue, CancellationTokenSource cts)
        {
            // An empty queue means the fade has finished. Cancelling here stops the periodic task.
            if (queue.Count == 0)
            {
                cts.Cancel();

                return Task.CompletedTask;
            }

            // Runs on the periodic task's thread, so the FaderLevelDb setter and its notifications
            // fire from there.
            double v = queue.Dequeue();
            if (v <= 1.2 && v > 1)
            {
                FaderLevelDb = (float)(ConvertRange(1.2, 1, 20, 0, v));

            }
            else if (v <= 1 && v >= 0)
            {
                FaderLevelDb = (float)(ConvertRange(1, 0, 0, -60, v));
            }
            else
            {
                // Only a position outside 0..1.2 reaches this branch. CalcFaderValueList clamps
                // its output, so normally no value gets here.
                System.Diagnostics.Debugger.Break();
            }
            return Task.CompletedTask;
        }

        List<double> CalcFaderValueList(double actual_value, double abs_diff, out int intervals, bool isGoingUp, double faderRange)
        {
            double denominator = 0, sum = actual_value;
            intervals = _range_intervals[faderRange];
            denominator = abs_diff / intervals;
            // Produces one position per interval, each a fixed step from the last and rounded to 3
            // places, then clamped to 0..1.2. For example, going up from 0.5 by 0.3 in 25
            // intervals gives steps of 0.012, so the list runs 0.512, 0.524, up to 0.8.
            return Enumerable.Range(1, _range_intervals[faderRange]).Select(x =>
             {
                 double value = sum + (isGoingUp ? denominator : -1 * denominator);
                 sum += (isGoingUp ? denominator : -1 * denominator);
                 double newValue = Math.Round(value, 3);
                 if (newValue > 1.2)
                 {
                     newValue = 1.2;
                 }
                 else if (newValue < 0)
                 {
                     newValue = 0;
                 }
                 return newValue;
             }).ToList();
        }

        public static double ConvertRange(
        double originalRangeStart, double originalRangeEnd, double newDesiredStart, double newDesiredEnd, double valueToConvert)
        {
            // This is a linear remap from one range onto another, and the two ranges may run in
            // either direction. For example, ConvertRange(1, 0, 0, -60, 0.5) gives scale -60 / -1
            // = 60, so the result is 0 + (0.5 - 1) * 60 = -30. If originalRangeStart equals
            // originalRangeEnd, the division is by zero.
            double scale = (newDesiredEnd - newDesiredStart) / (originalRangeEnd - originalRangeStart); // get the ratio of the two ranges of the value
            // The result is rounded to DoublePrecision-sized precision (3 places), which matches
            // the rounding in CalcFaderValueList.
            return Math.Round(newDesiredStart + ((valueToConvert - originalRangeStart) * scale), 3);
        }

        public bool IsOutput
        {
            get { return false; }
        }

        public enum VuScaleType
        {
            dbvu,
            dbfs,
            dbu,
        }
        /// <summary>
        /// Maps each fade step size chosen in OnSetAudioFadeByFramesOrTime to its number of steps.
        /// The keys must match the faderRange literals exactly, because they are looked up as
        /// double keys.
        /// </summary>
        private static readonly Dictionary<double, int> _range_intervals = new Dictionary<double, int>() { { 1.2, 53 }, { 0.6, 33 }, { 0.3, 25 }, { 0.1, 21 }, { 0.05, 19 }, { 0.025, 15 }, { 0.01, 9 }, { 0.0, 0 } };
        /// <summary>
        /// Each entry is (top, unity, unity, bottom) for its scale, in dB. The span from top to
        /// unity maps onto fader positions 1.2..1, and the span from unity to bottom maps onto
        /// 1..0. For dbvu this is 20..0 dB and 0..-60 dB, which are the limits FaderLevelDb uses.
        /// </summary>
        private static readonly Dictionary<VuScaleType, (int, int, int, int)> _vuScaleTypeToUnity = new Dictionary<VuScaleType, (int, int, int, int)>()
        {
            { VuScaleType.dbfs, (0, -20, -20, -80)},
            { VuScaleType.dbu, (24, 4, 4, -56 )},
            { VuScaleType.dbvu, (20, 0, 0, -60) },
        };
    }


    
}
