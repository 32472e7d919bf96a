/*
 * Models an audio mixer: the constructor builds inputs, logical outputs and physical outputs from
 * a configuration element into an AudioMixerConfiguration, and the state of its active preset is
 * turned into XML commands sent to named command servers. Change events from inputs and outputs
 * meet in OnInputOrOutputChanged, which clears cached gains and resends whatever the change
 * affects. A background thread converts raw VU meters to dB and sends them to registered clients
 * through the nested AudioMixer4Server. Memory presets store hex-encoded preset buffers plus
 * external source selections, and a load merges them under m_RadioSilence so nothing is sent
 * midway.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using FrameWork.Communication3.CLR;
using FrameWork.Communication4.CLR;
using FrameWork.Data.AudioMixer;
using Components.UI.Controls;
using Components.UI.Config;
using Components.UI.Ext;
using Components.UI.Macros;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Entities;
using Framework.UI.Video;
using System.ComponentModel;
using System.Windows;
using Framework.UI;
using Framework.UI.Video.External;
using AudioInput = Framework.UI.Video.External.AudioInput;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Threading;
using Components.UI.VideoControls.PresetDock;
using System.IO;
using System.Drawing;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using Framework.UI.Localization;
using Framework.UI.Video.WebServer;
using input_type = FrameWork.Data.AudioMixer.ui_configuration.Types.input_type;
using vu_level = FrameWork.Data.AudioMixer.vu_meters.Types.vu_level;


namespace Components.UI.AudioMixer
{
    public class AudioMixer4 : IAudioMixer, IConfiguresAudioOutputs, INotifyPropertyChanged
    {
        /// <summary>
        /// Logical output ids whose list position selects a routing mask. GetAllMappingsXML uses
        /// IndexOf(sOut.Id) as the index into input.RoutingMasks, so "master" reads mask 0 and
        /// "aux3" reads mask 3. Any other id falls back to DefaultRoutingMatrix. The constructor
        /// also uses this list to decide which outputs label AuxLabels.
        /// </summary>
        public static List<string> RoutingMatrixLogicalOutputs = new List<string>() { "master", "aux1", "aux2", "aux3" };
        /// <summary>
        /// Default 64-bit routing bitmap. GetAllMappingsXML reads bit gainIdx as input channel
        /// gainIdx % 8 to output channel gainIdx / 8. The set bits 0, 9, 18 and so on up to 63 are
        /// the eight positions where both numbers are equal: channel 0 goes to 0, channel 1 to 1,
        /// and so on, with no cross routing.
        /// </summary>
        public static UInt64 DefaultRoutingMatrix = (((UInt64)1) << 0) | (((UInt64)1) << 9) | (((UInt64)1) << 18) | (((UInt64)1) << 27) | (((UInt64)1) << 36) | (((UInt64)1) << 45) | (((UInt64)1) << 54) | (((UInt64)1) << 63);

        /// <summary>
        /// Speeds are inverse durations. ConvertSpeedToSeconds returns 1 / speed, so 1000
        /// corresponds to 0.001 s and 2.0 to 0.5 s.
        /// </summary>
        public const double AudioCutSpeed = 1000.0;
        public const double AutoFadeOnSpeed = 2.0;
        public const double ClippingWarningTimerSeconds = 3.0;
        public const double TrimUnity = 50.0;
        public const int NumDanteInputs = 8;
        public const int ChannelsPerDanteIn = 2;
        /// <summary>
        /// Number of memory preset slots. The constructor grows the configuration's Presets list to
        /// at least this many, and the MemPresetDockModel is sized with it.
        /// </summary>
        public const int NumPresets = 9;

        /// <summary>
        /// Holds a pending update request as two sets of input and output indices plus an
        /// update-everything flag. Because they are sets, duplicate indices collapse.
        /// </summary>
        private class UpdateInfo
        {
            private HashSet<int> _InputsToUpdate = new HashSet<int>();
            private HashSet<int> _OutputsToUpdate = new HashSet<int>();

            private bool _UpdateAll;
            public HashSet<int> InputsToUpdate { get { return _InputsToUpdate; } }
            public HashSet<int> OutputsToUpdate { get { return _OutputsToUpdate; } }
            public bool UpdateAll { get { return _UpdateAll; } set { _UpdateAll = value; } }
            /// <summary>
            /// True when the all flag is set or either index set has entries. ClearAll resets all
            /// three, so this reads false again afterwards.
            /// </summary>
            public bool RequriesUpdate
            {
                get
                {
                    return UpdateAll || _InputsToUpdate.Count > 0 || _OutputsToUpdate.Count > 0;
                }
            }
            public void ClearAll()
            {
                InputsToUpdate.Clear();
                OutputsToUpdate.Clear();
                _UpdateAll = false;
            }
        }

        /// <summary>
        /// Maps the id of each physical_inputs entry to its audiomixer_vu_index in the raw VU data.
        /// ProcessMessage reads the level at that index and stores it in VuLookup under the same
        /// id.
        /// </summary>
        private Dictionary<string, int> _PhysicalInputVuIndices = new Dictionary<string, int>();
        private double _TransitionSeconds = 1.0;
        private bool _IsOutput1AudioConfigured = true;
        private bool _IsOutput2AudioConfigured = true;
        /// <summary>
        /// Latest left and right dB values per id, written by the VU thread in ProcessMessage.
        /// Input ids, logical output ids, physical output ids and physical input ids all share this
        /// one case-insensitive key space, so when two of them collide the later write in a pass
        /// wins.
        /// </summary>
        private Dictionary<string, (double, double)> _VuLookup = new Dictionary<string, (double, double)>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Output settings store that is observed only when the fixed_ndi_audio_out feature setting
        /// is "true". Its DataChanged handler reapplies the fixed destinations.
        /// </summary>
        private readonly OutputSettings m_extOutputSettings = new OutputSettings("ext.output");

        private FocusServer m_FocusServer = new FocusServer();
        private UpdateInfo m_UpdateInfo = new UpdateInfo();
        private Components.UI.Shortcuts.Shortcuts m_Shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
        private List<bool> m_VideoInputIsOnProgramArray = new List<bool>();
        private List<bool> m_AudioInputIsMutedForFollow = new List<bool>();
        private bool m_CurrentlyRecording;
        /// <summary>
        /// Bound targets of the input and output configuration popups. OnRequestAudioConfig sets
        /// them, and their setters raise PropertyChanged only on an actual change.
        /// </summary>
        private InputStream _ConfigDataContext;
        private ExternalInputSourceController _ConfigExternalInputSourceController;
        private ExternalOutputSourceController _ConfigExternalOutputSourceController;
        private OutputStream _OutputConfigDataContext;

        /// <summary>
        /// Auto-reset event that gates each pass of the VU thread. ProcessMessage blocks on
        /// WaitOne, and a Set releases one wait. Several Set calls made while a pass is still
        /// running therefore merge into a single following pass.
        /// </summary>
        public AutoResetEvent _VuResetEvent = new AutoResetEvent(false);
        private Framework.UI.Video.SettingsUI m_SettingsUi = new Framework.UI.Video.SettingsUI("Switcher.settings_ui");
        private DateTime m_LastVuUpdate = DateTime.MinValue;
        private DateTime m_LastVuFc3Update = DateTime.MinValue;
        private DateTime m_LastVuFc4Update = DateTime.MinValue;
        private System.Windows.FrameworkElement _ConfigPlacementTarget;
        private bool _IsConfigOpen = false;
        private bool _IsOutputConfigOpen = false;
        /// <summary>
        /// XML VU messages built by ProcessMessage and sent from the same thread, one per pass.
        /// Enqueue and dequeue are guarded by m_VuMessagesLockObject.
        /// </summary>
        private Queue<string> vuMessages = new Queue<string>();
        private object m_PresetLockObject = new object();
        private object m_VuMessagesLockObject = new object();
        
        /// <summary>
        /// External input source controllers. Some code treats list position as the mixer input
        /// index: saved audio_source indices and StartWatchingInputChanges lookups. Preset inputs,
        /// by contrast, are bound to the controller whose SwitcherIn equals their index.
        /// </summary>
        private List<ExternalInputSourceController> m_ExtInputAudioSourceControllerList;
        private List<ExternalOutputSourceController> m_ExtOutputAudioSourceControllerList;

        private ColumnListSource _ColumnListSource;
        /// <summary>
        /// Tee manager used for per-input audio latency. Setting it resends every positive input
        /// delay.
        /// </summary>
        private TeeManager _TeeManager;
        /// <summary>
        /// Command destinations by name, taken from the command_servers element; a later entry with
        /// the same name replaces an earlier one. The send helpers look up "audiomixer", "hardware"
        /// and "switcher_vu", and send nothing when the name is absent.
        /// </summary>
        private Dictionary<string, string> _CommandServers = new Dictionary<string, string>();

        /// <summary>
        /// Persistent store holding the default, active and stored presets. The constructor
        /// configures its default and active presets from the XML.
        /// </summary>
        private AudioMixerConfiguration _AudioMixerConfiguration = new AudioMixerConfiguration("Components.UI.Audiomixer4");
        /// <summary>
        /// Backing field of NeedsTsdMixMinus. It is true when any active input has a talk show
        /// source index of zero or more, or is system audio.
        /// </summary>
        private bool _NeedsTsdMixMinus;
        /// <summary>
        /// Physical outputs in config order. List position is what SetAudioOutput(int) and
        /// GetLogicalOutput take. Each PhysicalOutput.Index from the config is instead the outputno
        /// in mapping lines and the slot in the raw VU output list. LogicalSource names either a
        /// logical output id or an input id.
        /// </summary>
        private List<PhysicalOutput> _PhysicalOutputs = new List<PhysicalOutput>();

        /// <summary>
        /// Shared aux display names: slot n holds the label of output "aux" n+1. The collection is
        /// static, so every instance writes into the same one.
        /// </summary>
        static ObservableCollection<string> _AuxLabels = new ObservableCollection<string>();
        /// <summary>
        /// Feature switches read once per process. Any value other than exactly "false", including
        /// an empty one, leaves the feature enabled.
        /// </summary>
        private static bool _IsRoutingEnabled = !Access.Setting("/features/audiomixer_routing").Equals("false");
        private static bool _AreMemPresetsEnabled = !Access.Setting("/features/audiomixer_mem_presets").Equals("false");
        /// <summary>
        /// Channel count per input and output, static and shared by every instance. The constructor
        /// overwrites it when num_channels parses, and the cache and silence arrays are sized from
        /// it at construction.
        /// </summary>
        private static int _NumChannels = 16;

        /// <summary>
        /// Server answering refresh and VU client messages; it is created in the constructor with
        /// input_response_server.
        /// </summary>
        AudioMixer4Server m_AudioMixer4Server;
        List<OutputAudioConfig> outputAudioConfigs;
        /// <summary>
        /// False until the constructor finishes and again during LoadFromXml. While it is false,
        /// ProcessMessage skips VU processing and the preset loaders return early.
        /// </summary>
        bool m_Loaded;
        /// <summary>
        /// Set by the exit handler to end the send thread's loop after its current pass.
        /// </summary>
        bool m_Exiting;
        /// <summary>
        /// Set while LoadFromXml merges preset buffers into the active preset. While it is true,
        /// OnInputOrOutputChanged sends no commands and SetStateAndSpoof forwards nothing to
        /// macros.
        /// </summary>
        bool m_RadioSilence;
        DateTime _LastFollowChange = DateTime.MinValue;
        /// <summary>
        /// Per-channel flags meaning a floor level has already been sent. They start false, so the
        /// first XML VU pass reports every channel. A flag becomes true after a level at or below
        /// -59.8 is sent, and false again when the level rises, so repeated floor values are not
        /// resent.
        /// </summary>
        bool[,] m_inpVuArraySilenceUpdates;
        bool[,] m_outVuArraySilenceUpdates;
        bool[] m_masterSilenceUpdates;
        /// <summary>
        /// Meter selection combo handed in by the view through SetMeterCombo.
        /// </summary>
        ComboBox m_MeterSelectionCombo;
        /// <summary>
        /// Accumulated follow info keyed by source. SetVisibleSources merges changes into it and
        /// hands this same dictionary instance to every active input.
        /// </summary>
        Dictionary<int, SourceFollowInfo> _FollowInfo = new Dictionary<int, SourceFollowInfo>();
        /// <summary>
        /// Latest main_ftb_value, between 0 and 1. Mapping levels are multiplied by 1 - m_FtbValue
        /// unless a solo mode is active, so 0.25 leaves 75 percent of the gain.
        /// </summary>
        double m_FtbValue = 0.0;
        /// <summary>
        /// Raw VU state data, with a VuCallback built around this mixer. ProcessMessage syncs it,
        /// and m_VuMetersProcessed carries the gain-adjusted copy.
        /// </summary>
        VmStateData<vu_meters.Builder> m_VuMeters;
        StateData<vu_meters.Builder> m_VuMetersProcessed;
        /// <summary>
        /// Lets exactly one empty "vus" message through after a non-empty one, so clients see the
        /// change to no updates. Further empty messages are then suppressed.
        /// </summary>
        bool m_LastVuMessageWasEmpty = false;

        /// <summary>
        /// Communication point name, from input_response_server, on which AudioMixer4Server
        /// listens.
        /// </summary>
        private string _InputResponseServer;
        /// <summary>
        /// Root mixer configuration element. GetAudioList copies its last attribute into every
        /// audio list it builds.
        /// </summary>
        XElement _AudioMixerXml;

        /// <summary>
        /// Cached linear gain per input and channel; null means not yet computed.
        /// GetInputChannelLevel fills entries on demand, level changes clear one input's row, and
        /// talk updates clear everything. The second matrix holds the same value computed without
        /// the mute button.
        /// </summary>
        private double?[,] _CachedInputChannelLevels;
        private double?[,] _CachedInputChannelLevelsIgnoreMute;

        /// <summary>
        /// Product type, read once. Only the LSF4 value enables the master LED flag output in
        /// ProcessMessage.
        /// </summary>
        private static readonly ProductType producttype = Access.ProductType();

        /// <summary>
        /// Published pages keyed by path, updated through UpdatePage with XML strings such as the
        /// audiomixer list and the audio_bins listing.
        /// </summary>
        PageDictionary _PageDictionary = new PageDictionary();

        /// <summary>
        /// Wakes the VU thread for one more pass by signalling _VuResetEvent.
        /// </summary>
        internal void NotifyVuThreadOfChange()
        {
            _VuResetEvent.Set();
        }

        /// <summary>
        /// Memory preset dock with NumPresets slots. Its save, load, default, import and change
        /// events go to the OnMemPreset handlers wired near the end of the constructor.
        /// </summary>
        private MemPresetDockModel _MemPresetDockModel = new MemPresetDockModel("audiomixer4", "", NumPresets, null, "audiomixer");

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public event System.EventHandler DisplayNamesChanged;
        public event System.EventHandler RequestHardwareConfigPopup;
        public event EventHandler<AudioConfigChangedEventArgs> AudioConfigChanged;
        public event EventHandler<SDIAudioEventArgs> AudioGroupingChanged;
        public event EventHandler<Tuple<int, bool>> EnableLtcRequest;
        /// <summary>
        /// Forwards AGC setting changes from each logical output configured with supports_agc. It
        /// is a plain delegate field, not an event.
        /// </summary>
        public EventHandler<EventArgs> AgcSettingChanged;


        /// <summary>
        /// Builds the mixer in a fixed order. First come physical outputs, physical input VU
        /// indices and command servers. Then inputs and logical outputs are applied to both the
        /// default and active presets, followed by the stored preset shift and cache allocation.
        /// Last come the VU thread and state data, change handlers, the initial command push and
        /// the preset dock. The controller lists must not be null, because inputs are matched
        /// against them while being configured.
        /// </summary>
        public AudioMixer4(XElement audioMixerConfig, List<ExternalInputSourceController> extInputAudioSourceControllerList, List<ExternalOutputSourceController> extOutputAudioSourceControllerList)
        {
            _AudioMixerXml = audioMixerConfig;
            // Ensures there is a stored preset for every memory slot before any slot is read or
            // written.
            _AudioMixerConfiguration.GrowToAtLeast(nameof(_AudioMixerConfiguration.Presets), NumPresets);

            // The configuration is applied the same way to the default and active presets, so both
            // agree on ids, indices, input types and handlers. Stored memory presets are adjusted
            // only through UpdatePreset further down.
            var BothPresets = new List<Preset> { _AudioMixerConfiguration.DefaultPreset, _AudioMixerConfiguration.ActivePreset };
            
            m_ExtInputAudioSourceControllerList = extInputAudioSourceControllerList;
            m_ExtOutputAudioSourceControllerList = extOutputAudioSourceControllerList;

            
            _InputResponseServer = (string)audioMixerConfig.Attribute("input_response_server");
            XElement command_servers = audioMixerConfig.Element("command_servers");
            XElement input_config = audioMixerConfig.Element("input_config");
            XElement logical_output_config = audioMixerConfig.Element("logical_output_config");

            XElement physical_inputs = audioMixerConfig.Element("physical_inputs");
            XElement physical_output_config = audioMixerConfig.Element("physical_output_config");
            // When num_channels is missing or not numeric, the static channel count is left as it
            // is (16 by default).
            int numChannels;
            if (Int32.TryParse((string)audioMixerConfig.Attribute("num_channels"), out numChannels))
            {
                _NumChannels = numChannels;
            }

            if (physical_output_config != null)
            {
                // Each physical output needs a numeric index attribute. Int32.Parse throws when it
                // is missing or not a number, which ends construction.
                foreach (XElement config_item in physical_output_config.Elements("physical_audio_output"))
                {
                    // Index of the talk show source this output subtracts, or -1 when the
                    // attribute is missing or not numeric. GetAllMappingsXML applies the talkover
                    // override only when it is zero or more.
                    string minusDirectInputIndex = (string)config_item.Attribute("minus_talkshow_direct");
                    int minusDirectInput = -1;
                    if (!Int32.TryParse(minusDirectInputIndex, out minusDirectInput))
                    {
                        minusDirectInput = -1;
                    }

                    // Whether this output subtracts the desktop app source. Anything that does not
                    // parse as a boolean counts as false.
                    string minusDeskApp = (string)config_item.Attribute("minus_desktop_app_direct");
                    bool minusDeskAppV = false;
                    if (!Boolean.TryParse(minusDeskApp, out minusDeskAppV))
                    {
                        minusDeskAppV = false;
                    }

                    // String flags are true only for a case-insensitive "true". UsesSolo makes
                    // this output follow solo selections when mappings are built.
                    _PhysicalOutputs.Add(new PhysicalOutput
                    {
                        Id = (string)config_item.Attribute("id"),
                        Index = Int32.Parse((string)config_item.Attribute("index")),
                        LogicalSource = (string)config_item.Attribute("logical_source"),
                        SecondaryOutputSlider = (string)config_item.Attribute("secondary_output_slider"),
                        IsConfigurable = "true".Equals((string)config_item.Attribute("is_configurable"), StringComparison.OrdinalIgnoreCase),
                        UsesSolo = (config_item.Attribute("uses_solo") != null && string.Equals((string)config_item.Attribute("uses_solo"), "true", StringComparison.OrdinalIgnoreCase)),
                        MinusTalkShowDirect = minusDirectInput,
                        IsMinusDesktopAppDirect = minusDeskAppV,
                    });
                }
            }

            // Generate a dictionary linking the Ids encoded in the Config.xml with the audiomixer_vu_index
            if (physical_inputs != null)
            {
                // Each input with a non-empty id and a non-negative audiomixer_vu_index is
                // recorded. A missing or non-numeric index makes TryParse write 0, so such an
                // entry is stored with VU index 0 rather than skipped.
                foreach (XElement xelinput in physical_inputs.Elements("input"))
                {
                    int vuIndex = -1;
                    Int32.TryParse((string)xelinput.Attribute("audiomixer_vu_index"), out vuIndex);

                    string id = (string)xelinput.Attribute("id");

                    if (!string.IsNullOrEmpty(id) && vuIndex >= 0)
                    {
                        PhysicalInputVuIndices[id] = vuIndex;
                    }
                }
            }

            if (command_servers != null)
            {
                foreach (XElement xel in command_servers.Elements("command_server"))
                {
                    _CommandServers[(string)xel.Attribute("name")] = (string)xel.Attribute("destination");
                }
            }
            // Store this for retrieving column names for reset
            _ColumnListSource = new ColumnListSource();
            // Every column reports long-name changes to this mixer, so inputs that use the video
            // name can follow renames. The preview event records the old name before the change
            // event arrives.
            foreach (Column col in ColumnList.GetColumnList())
            {
                col.PreviewLongNameChanged += Col_PreviewLongNameChanged;
                col.LongNameChanged += OnColumnNameChanged;
                col.UseExternalNameForLongNameChanged += Col_UseExternalNameForLongNameChanged;
            }

            // numInputsFromDefault is the active preset's input count as restored from storage,
            // read before the XML resizes it. numInputsFromPreset is the number of configured
            // audio_input elements that have an index. The two are compared after inputs and
            // outputs load.
            int numInputsFromPreset = 0;
            int numInputsFromDefault = _AudioMixerConfiguration.ActivePreset.Inputs.Count();

            if (input_config != null)
            {
                // When the enable_noise_gate feature is "true", newly created input slots start
                // with the noise gate on and the fader at -60 dB.
                bool enableNoiseGate = Access.Setting("/features/enable_noise_gate").Equals("true");
                int index = 0;

                // The is_not_first_launch session attribute is written on the first run, so the
                // "input" channel muting below happens only while that attribute is absent.
                string is_not_first_launch_attrib = SessionHandler.GetSessionHandler().GetAttribute("is_not_first_launch");
                bool isNotFirstLaunch = !string.IsNullOrEmpty(is_not_first_launch_attrib) && is_not_first_launch_attrib.Equals("true", StringComparison.OrdinalIgnoreCase);
                if (!isNotFirstLaunch)
                {
                    SessionHandler.GetSessionHandler().SetAttribute("is_not_first_launch", true.ToString());
                }

                numInputsFromPreset = input_config.Elements("audio_input").Where(item => item.HasAttribute("index")).Count();

                foreach (XElement xelinput in input_config.Elements("audio_input"))
                {
                    // Elements without a numeric index are skipped. index keeps the value from the
                    // last parse attempt, and the trim after the loop uses it as the last valid
                    // slot, so for configs with ascending indices the lists end at the highest
                    // one.
                    if (xelinput.HasAttribute("index") && Int32.TryParse((string)xelinput.Attribute("index"), out index))
                    {
                        foreach (Preset pres in BothPresets)
                        {
                            // GrowToAtLeast adds slots up to index + 1 and reports whether it
                            // added any. grew limits the noise gate defaults below to slots that
                            // did not exist before.
                            bool grew = pres.GrowToAtLeast(nameof(pres.Inputs), index + 1);
                            // Captured for the display-name lambdas below, so each handler refers
                            // to this preset's slot.
                            InputStream inputToInit = pres.Inputs[index];
                            pres.Inputs[index].Id = (string)xelinput.Attribute("id");
                            pres.Inputs[index].ShortcutsPrefix = ((string)xelinput.Attribute("id")).ToLower();
                            pres.Inputs[index].Index = index;
                            // Handlers are attached to the inputs of both presets, so a config
                            // request or a solo clear from either preset reaches this mixer.
                            pres.Inputs[index].RequestAudioConfig += new EventHandler<AudioConfigRequestEventArgs>(OnRequestAudioConfig);
                            pres.Inputs[index].RequestToggleAudioConfig += new EventHandler<AudioConfigRequestEventArgs>(OnRequestToggleAudioConfig);
                            pres.Inputs[index].ClearAllSolosButThis += new EventHandler<ClearSoloEventArgs>(OnClearAllSolosButThis);
                            pres.Inputs[index].MacroData.ThresholdChanged += new EventHandler(OnMacroThresholdChanged);
                            pres.Inputs[index].MacroData.IsEnabledGlobally = true;
                            // Every input of both presets listens to the focus server's active
                            // inputs collection.
                            m_FocusServer.ActiveInputs.CollectionChanged += pres.Inputs[index].OnActiveInputsChanged;
                            pres.Inputs[index].IsIpSource = "true".Equals((string)xelinput.Attribute("ip_source"), StringComparison.OrdinalIgnoreCase);
                            // Pan defaults of -100 and 100 keep each channel fully on its own
                            // side. GetAllMappingsXML adds cross-feed only when Pan0 is above -100
                            // or Pan1 is below 100.
                            pres.Inputs[index].SetDefault("Pan0", -100);
                            pres.Inputs[index].SetDefault("Pan1", 100);

                            // On the first launch, inputs whose id starts with "input" start
                            // muted.
                            if (!isNotFirstLaunch && pres.Inputs[index].Id.StartsWith("input", StringComparison.OrdinalIgnoreCase))
                            {
                                pres.Inputs[index].Mute = true;
                            }

                            // update the source controller must be set before update the display name
                            pres.Inputs[index].ConfigExternalInputSourceController = m_ExtInputAudioSourceControllerList
                                .Where(controller => controller.SwitcherIn == index)
                                .FirstOrDefault();

                            // internal_only inputs become Statics and talkback inputs become
                            // Talkback; both go into StaticInputs. Everything else is a scrollable
                            // Inputs type, the only type counted when presets are validated on
                            // load.
                            string internal_only = (string)xelinput.Attribute("internal_only");
                            if (!String.IsNullOrEmpty(internal_only) && string.Equals(internal_only, "true", StringComparison.OrdinalIgnoreCase))
                            {
                                pres.Inputs[index].InputType = input_type.Statics;
                                pres.StaticInputs.Add(pres.Inputs[index]);
                            }
                            else
                            {
                                string is_talkback = (string)xelinput.Attribute("is_talkback");
                                if (!String.IsNullOrEmpty(is_talkback) && string.Equals(is_talkback, "true", StringComparison.OrdinalIgnoreCase))
                                {
                                    pres.Inputs[index].InputType = input_type.Talkback;
                                    pres.StaticInputs.Add(pres.Inputs[index]);
                                }
                                else
                                {
                                    pres.Inputs[index].InputType = input_type.Inputs;
                                    pres.ScrollableInputs.Add(pres.Inputs[index]);
                                }
                            }
                            // A display name change is reported through DisplayNamesChanged and
                            // republishes the audiomixer page, so page readers see the new name.
                            pres.Inputs[index].DisplayNameChanged += (sender, args) =>
                            {
                                this.DisplayNamesChanged?.Invoke(sender, args);
                                UpdatePage("audiomixer", GetAudioList().ToString());
                            };

                            // Only slots created in this run that are not talkback get the noise
                            // gate defaults, so saved settings on existing slots are kept.
                            if (grew && enableNoiseGate && pres.Inputs[index].InputType != input_type.Talkback)
                            {
                                pres.Inputs[index].IsNoiseGateEnabled = true;
                                pres.Inputs[index].FaderLevelDb = -60;
                            }

                            // Initial Load of Display Name
                            string disp_name = (string)xelinput.Attribute("display_name") ?? "";
                            if (string.IsNullOrEmpty(pres.Inputs[index].DisplayName))
                            {
                                // Add only if String is not overwritten already
                                pres.Inputs[index].DisplayName = LocalizedString.GetStringResourceIfInsideCurlies(disp_name);
                            }

                            // For audio bin inputs, the input's display name is the authority and
                            // is copied into the column's custom long name on every change. For
                            // other non-IP inputs the direction is reversed: the column's name is
                            // copied into the input.
                            if (pres.Inputs[index].IsAudioBin)
                            {
                                var col = ColumnList.GetColumnList().GetColumnByName(pres.Inputs[index].Id);
                                if (col != null)
                                {
                                    col.CustomLongName = inputToInit.DisplayName;
                                    inputToInit.PropertyChanged += (s, args) =>
                                    {
                                        if (args.PropertyName == "DisplayName") { col.CustomLongName = inputToInit.DisplayName; }
                                    };
                                }
                                
                            }
                            // Hook up Column (for Ip Sources, the column is the authority) so that column changes propogate to display name.
                            else if (!pres.Inputs[index].IsIpSource)
                            {
                                var col = ColumnList.GetColumnList().GetColumnByName(pres.Inputs[index].Id);
                                if (col != null)
                                {
                                    inputToInit.DisplayName = col.CustomLongName;
                                    col.PropertyChanged += (s, args) =>
                                    {
                                        if(args.PropertyName == "CustomLongName") { inputToInit.DisplayName = col.CustomLongName; }
                                    };
                                }
                            }

                            // follows_video sets SourceIndex; a non-numeric value leaves it
                            // unchanged.
                            if (xelinput.HasAttribute("follows_video"))
                            {
                                int outInt = 0;

                                if (Int32.TryParse((string)xelinput.Attribute("follows_video"), out outInt))
                                {
                                    pres.Inputs[index].SourceIndex = outInt;
                                }
                            }
                            // Nested audio_input elements list slave inputs by index, each added
                            // once. Slaves receive the same mapping lines as their master in
                            // GetAllMappingsXML and are grouped with it in the VU merge message.
                            foreach (XElement xelslave in xelinput.Elements("audio_input"))
                            {
                                int slave_index = 0;
                                if (Int32.TryParse((string)xelslave.Attribute("index"), out slave_index) && !pres.Inputs[index].SlaveIndicies.Contains(slave_index))
                                {
                                    pres.Inputs[index].SlaveIndicies.Add(slave_index);
                                }
                            }
                            // When the config lists no slaves, stored slaves are dropped, except
                            // on a Statics input, which keeps its stored slaves.
                            if (xelinput.Elements("audio_input").Count() == 0 && pres.Inputs[index].SlaveIndicies.Count() > 0 && pres.Inputs[index].InputType != input_type.Statics)
                            {
                                pres.Inputs[index].SlaveIndicies.Clear();
                            }
                        }
                    }
                }
                // Trims slots beyond the last configured index from both presets, so a config with
                // fewer inputs than storage shrinks them. For example, a last index of 11 leaves
                // 12 inputs.
                foreach (Preset pres in BothPresets)
                {
                    while (pres.Inputs.Count > index + 1)
                    {
                        pres.RemoveFromList(pres.Inputs.Count - 1, "Inputs");
                    }
                }
            }

            if (logical_output_config != null)
            {
                int index = 0;
                // Logical outputs are configured the same way as inputs, in both presets.
                foreach (XElement xeloutput in logical_output_config.Elements("audio_output"))
                {
                    if (xeloutput.HasAttribute("index") && Int32.TryParse((string)xeloutput.Attribute("index"), out index))
                    {
                        foreach (Preset pres in BothPresets)
                        {
                            pres.GrowToAtLeast(nameof(pres.Outputs), index + 1);

                            // When a stored slot already carries a different id, its settings
                            // belong to another output, so they are reset before the new id is
                            // written.
                            if (!string.IsNullOrWhiteSpace(pres.Outputs[index].Id)
                                && !string.Equals(pres.Outputs[index].Id, (string)xeloutput.Attribute("id"), StringComparison.OrdinalIgnoreCase))
                            {
                                pres.Outputs[index].RestoreDefaults(false);
                            }

                            pres.Outputs[index].ShortcutsPrefix = ((string)xeloutput.Attribute("id")).ToLower();
                            pres.Outputs[index].Id = (string)xeloutput.Attribute("id");
                            if (string.Equals((string)xeloutput.Attribute("hide_ui"), "true", StringComparison.OrdinalIgnoreCase))
                            {
                                pres.Outputs[index].HideUi = true;
                            }
                            // Only outputs marked supports_agc forward AGC changes;
                            // IsStreamAgcEnabled reads the first such output.
                            if (string.Equals((string)xeloutput.Attribute("supports_agc"), "true", StringComparison.OrdinalIgnoreCase))
                            {
                                pres.Outputs[index].SupportsAgc = true;
                                pres.Outputs[index].AgcSettingChanged += (s, e) => { if (AgcSettingChanged != null) AgcSettingChanged(s, e); };
                            }
                            pres.Outputs[index].Index = index;
                            pres.Outputs[index].RequestAudioConfig += new EventHandler<AudioConfigRequestEventArgs>(OnRequestAudioConfig);
                            pres.Outputs[index].ClearAllSolosButThis += new EventHandler<ClearSoloEventArgs>(OnClearAllSolosButThis);
                            // Advanced configuration stays available unless the attribute is
                            // exactly "false", compared without case.
                            if (string.Equals((string)xeloutput.Attribute("has_adv_config"), "false", StringComparison.OrdinalIgnoreCase))
                            {
                                pres.Outputs[index].HasAdvConfig = false;
                            }
                            string disp_name = (string)xeloutput.Attribute("display_name");
                            pres.Outputs[index].DisplayName = LocalizedString.GetStringResourceIfInsideCurlies(disp_name);

                            // Aux outputs listed in RoutingMatrixLogicalOutputs label AuxLabels by
                            // their digits. For example, "aux2" yields 2 and is stored at slot 1,
                            // with empty strings padding any earlier slots.
                            if (RoutingMatrixLogicalOutputs.Contains(pres.Outputs[index].Id) && pres.Outputs[index].Id.StartsWith("aux"))
                            {
                                string digits = new string(pres.Outputs[index].Id.Where(char.IsDigit).ToArray());
                                int parsedOut = -1;
                                if (Int32.TryParse(digits, out parsedOut))
                                {
                                    parsedOut -= 1;
                                    while (AuxLabels.Count <= parsedOut)
                                    {
                                        AuxLabels.Add("");
                                    }
                                    AuxLabels[parsedOut] = pres.Outputs[index].DisplayName;
                                }
                            }
                        }
                    }
                }
                // Same trim as for inputs, using the last parsed output index.
                foreach (Preset pres in BothPresets)
                {
                    while (pres.Outputs.Count > index + 1)
                    {
                        pres.RemoveFromList(pres.Outputs.Count - 1, "Outputs");
                    }
                }
            }

            // It's very important that this runs after the inputs and outputs are loaded.
            if (numInputsFromDefault > 0 && numInputsFromPreset > numInputsFromDefault)
            {
                // When the config defines more inputs than were stored, stored settings are
                // shifted toward the end of each preset by the difference; for example, 10 stored
                // and 12 configured gives a difference of 2. The active and default presets are
                // shifted first, then each other stored preset once.
                int countDifference = numInputsFromPreset - numInputsFromDefault;    
                UpdatePreset(_AudioMixerConfiguration.ActivePreset, countDifference);
                UpdatePreset(_AudioMixerConfiguration.DefaultPreset, countDifference);
                foreach (var preset in _AudioMixerConfiguration.Presets)
                {
                    if (preset != _AudioMixerConfiguration.DefaultPreset && preset != _AudioMixerConfiguration.ActivePreset)
                    {
                        UpdatePreset(preset, countDifference);
                    }
                }
            }

            // The cache is sized by the default preset's input count and the current channel
            // count. GetInputChannelLevel returns 0.0 for positions outside it.
            _CachedInputChannelLevels = new double?[_AudioMixerConfiguration.DefaultPreset.Inputs.Count, _NumChannels];
            _CachedInputChannelLevelsIgnoreMute = new double?[_AudioMixerConfiguration.DefaultPreset.Inputs.Count, _NumChannels];

            for (int dci = 0; dci < _AudioMixerConfiguration.DefaultPreset.Inputs.Count; dci++)
            {
                for (int dcc = 0; dcc < _NumChannels; dcc++)
                {
                    _CachedInputChannelLevels[dci, dcc] = null;
                    _CachedInputChannelLevelsIgnoreMute[dci, dcc] = null;
                }
            }

            int numIpInputs = _AudioMixerConfiguration.ActivePreset.Inputs.Where(inp => inp.IsIpSource).Count();
            // Starts the server that handles refresh and VU client registration messages on the
            // input_response_server point.
            m_AudioMixer4Server = new AudioMixer4Server(this, _InputResponseServer);
            if (outputAudioConfigs == null)
            {
                outputAudioConfigs = new List<OutputAudioConfig>();
            }

            // Background thread running SendMessagesProc, so it does not keep the process alive.
            // It loops until the exit handler sets m_Exiting.
            var sendThread = new System.Threading.Thread(new ThreadStart(this.SendMessagesProc));
            sendThread.Name = "UI.SendMessagesProc";
            sendThread.Priority = System.Threading.ThreadPriority.Normal;
            sendThread.IsBackground = true;
            sendThread.Start();
            // The raw and processed VU state data are created after the thread starts.
            // ProcessMessage does no VU work until m_Loaded is set just below.
            m_VuMeters = new VmStateData<vu_meters.Builder>("AudioMixer.vu_meters_raw", new VuCallback(this));
            m_VuMetersProcessed = new StateData<vu_meters.Builder>("AudioMixer.vu_meters", vu_meters.CreateBuilder());
            m_Loaded = true;

            AttachHandlersToShortcuts();   // Attach various callbacks to Shortcuts
            SendVuMergeXml();

            // On application exit, per-input session settings are saved and the VU thread is told
            // to stop.
            SessionHandler.GetSessionHandler().SaveForExit += new EventHandler(OnTCHDExit);
            // Only the active preset's inputs and outputs report changes to
            // OnInputOrOutputChanged; edits to the default preset send nothing.
            foreach (InputStream input in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                input.InputChanged += new EventHandler<AudioConfigChangedEventArgs>(OnInputOrOutputChanged);
            }
            foreach (OutputStream output in _AudioMixerConfiguration.ActivePreset.Outputs)
            {
                output.OutputChanged += new EventHandler<AudioConfigChangedEventArgs>(OnInputOrOutputChanged);
            }
            // Pushes mappings, VU levels, thresholds, filter settings and latencies once, so the
            // mixer matches the loaded state.
            SendAllLevels();
            UpdatePage("audiomixer", GetAudioList().ToString());
            _MemPresetDockModel.MemPresetSaveRequest += OnMemPresetSave;
            _MemPresetDockModel.MemPresetLoadRequest += OnMemPresetLoad;
            _MemPresetDockModel.MemPresetRequestDefault += OnMemPresetDefault;
            _MemPresetDockModel.MemPresetImportFinished += OnMemPresetImportFinished;
            _MemPresetDockModel.MemPresetChanged += OnMemPresetChanged;

            // Called with null arguments so the audio_bins page is published with a blank action
            // for every slot.
            OnMemPresetChanged(null, null);

            // Silence flags are sized from the input count and channel count at this point. All
            // start false, so the first XML VU pass reports every channel.
            m_inpVuArraySilenceUpdates = new bool[NumInputs, _NumChannels];
            m_outVuArraySilenceUpdates = new bool[NumInputs, _NumChannels];
            m_masterSilenceUpdates = new bool[_NumChannels];

            // For AUX OUT stuff.
            if (Access.Setting("/features/fixed_ndi_audio_out").Equals("true"))
            {
                // Reapplies the fixed destinations whenever the settings change, and once now.
                m_extOutputSettings.DataChanged += ExtOutputSettings_DataChanged;

                SetExtOutputFixedNdiFC3Destination();
            }
        }

        /// <summary>
        /// Routes the settings change through NetUtilities.InvokeIfNecessary before rewriting the
        /// destinations.
        /// </summary>
        private void ExtOutputSettings_DataChanged(object sender, EventArgs e)
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                SetExtOutputFixedNdiFC3Destination();
            });
        }

        /// <summary>
        /// Sets Fc3Destination on the _FIXED_AUX, _FIXED_PHONES and _FIXED_MASTER audio outputs
        /// inside a change block, repeating the whole block while ChangedAndSync returns false.
        /// Absent entries are skipped, and SingleOrDefault throws if a name appears more than once.
        /// </summary>
        private void SetExtOutputFixedNdiFC3Destination()
        {
            using (var scope = new OutputSettings.ChangeBlock(m_extOutputSettings))
            {
                do
                {
                    var audioOutputAux = m_extOutputSettings.AudioOutputs?.SingleOrDefault(x => x.Name.Equals("_FIXED_AUX"));
                    if (null != audioOutputAux)
                    {
                        audioOutputAux.Fc3Destination = "extout|audio|ndi_aux_out:frame";
                    }

                    var audioOutputPhones = m_extOutputSettings.AudioOutputs?.SingleOrDefault(x => x.Name.Equals("_FIXED_PHONES"));
                    if (null != audioOutputPhones)
                    {
                        audioOutputPhones.Fc3Destination = "extout|audio|ndi_phones_out:frame";
                    }

                    var audioOutputMaster = m_extOutputSettings.AudioOutputs?.SingleOrDefault(x => x.Name.Equals("_FIXED_MASTER"));
                    if (null != audioOutputMaster)
                    {
                        audioOutputMaster.Fc3Destination = "extout|audio|ndi_master_out:frame";
                    }
                } while (!m_extOutputSettings.Owner.ChangedAndSync(scope));
            }
        }

        /// <summary>
        /// Shifts the settings of the last stored inputs toward the end of the list when the config
        /// has added inputs. For each step i, slot Count-1-i receives the settings of slot
        /// Count-1-difference-i, which is then reset with a numbered display name. Nothing happens
        /// for an empty preset, a difference below 1, or a difference larger than the input count.
        /// </summary>
        private void UpdatePreset(Preset preset, int inputCountDifference)
        {
            if (preset.Inputs.Count() < 1)
            {
                return;
            }

            if (inputCountDifference < 1)
            {
                return;
            }

            if (inputCountDifference > preset.Inputs.Count())
            {
                return;
            }

            // Example with 10 inputs and a difference of 2: step 0 copies slot 7 into slot 9, and
            // step 1 copies slot 6 into slot 8, leaving slots 6 and 7 reset.
            for (int i = 0; i < inputCountDifference; i++)
            {
                InputStream destInputAtEnd = preset.Inputs[preset.Inputs.Count() - 1 - i];
                int sourceIdx = preset.Inputs.Count() - 1 - inputCountDifference - i;
                InputStream sourceInputForCopy = preset.Inputs[sourceIdx];

                // Move the settings to the end and reset the source, whose Display Name is position related
                destInputAtEnd.DisplayName = sourceInputForCopy.DisplayName;
                // The name is a localized resource key built from the input's one-based number, so
                // an input whose Index is 6 becomes {Input7} before lookup.
                string formatString = $"{{Input{sourceInputForCopy.Index + 1}}}";
                sourceInputForCopy.DisplayName = LocalizedString.GetStringResourceIfInsideCurlies(formatString);
                destInputAtEnd.Mute = sourceInputForCopy.Mute;
                destInputAtEnd.FaderLevelDb = sourceInputForCopy.FaderLevelDb;
                sourceInputForCopy.FaderLevelDb = 0;
                destInputAtEnd.Solo = sourceInputForCopy.Solo;
                sourceInputForCopy.Solo = false;
                destInputAtEnd.Talk = sourceInputForCopy.Talk;
                sourceInputForCopy.Talk = false;
                destInputAtEnd.Follow = sourceInputForCopy.Follow;
                sourceInputForCopy.Follow = true;
                destInputAtEnd.AudioDelay = sourceInputForCopy.AudioDelay;
                sourceInputForCopy.AudioDelay = 0;
                destInputAtEnd.Pan = sourceInputForCopy.Pan;
                destInputAtEnd.Pan0 = sourceInputForCopy.Pan0;
                sourceInputForCopy.Pan0 = -100;
                destInputAtEnd.Pan1 = sourceInputForCopy.Pan1;
                sourceInputForCopy.Pan1 = 100;
                destInputAtEnd.NoiseGateThreshold = sourceInputForCopy.NoiseGateThreshold;
                sourceInputForCopy.NoiseGateThreshold = 0;
                destInputAtEnd.IsNoiseGateEnabled = sourceInputForCopy.IsNoiseGateEnabled;
                sourceInputForCopy.IsNoiseGateEnabled = false;
                destInputAtEnd.IsNeuralVoiceIsolationEnabled = sourceInputForCopy.IsNeuralVoiceIsolationEnabled;
                sourceInputForCopy.IsNeuralVoiceIsolationEnabled = false;
                destInputAtEnd.IsNeuralVoiceIsolationEnabledChannel = sourceInputForCopy.IsNeuralVoiceIsolationEnabledChannel;
                destInputAtEnd.DdrAudioDelay = sourceInputForCopy.DdrAudioDelay;
                sourceInputForCopy.DdrAudioDelay = 0;

                // If a moved input is a talkback source, the difference-many slots starting at the
                // source slot are muted and the shift stops there, leaving any remaining steps
                // undone.
                if (destInputAtEnd.IsTalkbackSource == true)
                {
                    // We want the mute button on;
                    for (int muteIdx = sourceIdx; muteIdx < sourceIdx + inputCountDifference; muteIdx++)
                    {
                        preset.Inputs[muteIdx].Mute = true;
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Stores the page text under its path in the page dictionary.
        /// </summary>
        public void UpdatePage(string pageDictionaryPath, string newPage)
        {
            _PageDictionary.UpdatePage(pageDictionaryPath, newPage);
        }

        /// <summary>
        /// Publishes an audio_bins page with one audio_bin element per memory preset slot. Only the
        /// slot named in the event gets its friendly change type as the action. Every other slot
        /// gets an empty action, as does every slot when e is null.
        /// </summary>
        private void OnMemPresetChanged(object sender, MemPresetChangedEventArgs e)
        {
            XElement content = new XElement("audio_bins");
            foreach (MemPreset preset in _MemPresetDockModel.MemPresets)
            {
                //Build web content for each audio bin
                XElement item = new XElement("audio_bin");
                // The thumbnail attribute is empty for a slot with no saved file.
                item.SetAttributeValue("thumbnail", preset.HasFile ? preset.SavedThumbFilename : "");
                item.SetAttributeValue("name", preset.DisplayName);

                // write the change messages, or just a blank for everything else
                string mostRecentAction = "";
                if (e != null && e.MemPresetIndex >= 0 && e.MemPresetIndex == _MemPresetDockModel.MemPresets.IndexOf(preset))
                {
                    mostRecentAction = e.MemPresetChangeType.ToFriendlyString();
                }
                item.SetAttributeValue("action", mostRecentAction);
                content.Add(item);
            }
            UpdatePage("audio_bins", content.ToString());
        }


        /// <summary>
        /// Saves the active preset and the external source selections into the slot. A numbered
        /// placeholder thumbnail is drawn only when the slot has no thumbnail file yet, so an
        /// existing thumbnail is kept.
        /// </summary>
        private void OnMemPresetSave(object sender, MemPresetEventArgs e)
        {
            MemPreset preset = e.MemPreset;
            AudioMixer4 mixer = this;
            if (mixer == null)
            {
                return;
            }

            preset.SaveXmlToPreset(mixer.GetSaveXml());

            if (!File.Exists(preset.SavedThumbFilename))
            {
                WriteThumbnail(preset.Index + 1, preset.SavedThumbFilename);
                preset.RefreshThumbnail();
            }
        }

        /// <summary>
        /// Same as a save, but stores the default preset's buffers without source or output
        /// selections.
        /// </summary>
        private void OnMemPresetDefault(object sender, MemPresetEventArgs e)
        {
            MemPreset preset = e.MemPreset;
            AudioMixer4 mixer = this;
            if (mixer == null)
            {
                return;
            }

            preset.SaveXmlToPreset(mixer.GetDefaultXml());

            if (!File.Exists(preset.SavedThumbFilename))
            {
                WriteThumbnail(preset.Index + 1, preset.SavedThumbFilename);
                preset.RefreshThumbnail();
            }
        }

        /// <summary>
        /// After an import, a placeholder thumbnail is drawn first. The imported XML is then merged
        /// into the stored preset at this slot and renumbered against the current input set before
        /// being saved back. A slot whose XML cannot be read stops after the thumbnail.
        /// </summary>
        private void OnMemPresetImportFinished(object sender, MemPresetEventArgs e)
        {
            MemPreset preset = e.MemPreset;
            AudioMixer4 mixer = this;
            WriteThumbnail(preset.Index + 1, preset.SavedThumbFilename);
            preset.RefreshThumbnail();

            XElement xelement = e.MemPreset.LoadXmlFromPreset();
            if (xelement == null)
            {
                return;
            }

            // Returns the Inputs-type count found in the imported data, or 0 if loading failed or
            // was refused.
            int originalInputCount = mixer.LoadFromPresetXml(e.MemPreset.Index, xelement);

            // A zero count ends the import with an exception before anything is saved back.
            if (originalInputCount == 0)
            {
                throw new Exception();
            }

            preset.SaveXmlToPreset(mixer.GetPresetSaveXml(e.MemPreset.Index, xelement, originalInputCount));

            if (!File.Exists(preset.SavedThumbFilename))
            {
                WriteThumbnail(preset.Index + 1, preset.SavedThumbFilename);
                preset.RefreshThumbnail();
            }
        }

        /// <summary>
        /// Builds the XML stored for an imported preset: the slot's buffers hex-encoded, then the
        /// imported audio_source and audio_output entries renumbered to line up with the current
        /// inputs. originalInputCount is the Inputs-type count in the imported data.
        /// validInputNumbering is the count after LoadFromPresetXml reconciled it with the default
        /// preset.
        /// </summary>
        private XElement GetPresetSaveXml(int index, XElement presetXelement, int originalInputCount)
        {
            var retVal = new XElement("audiomixer4");
            foreach (var buffer in _AudioMixerConfiguration.Presets[index].GetData())
            {
                string hexS = ByteArrayToString(buffer.WeakBuild().ToByteString().ToByteArray());
                retVal.Add(new XElement("buffer", hexS));
            }

            int validInputNumbering = _AudioMixerConfiguration.Presets[index].Inputs.Where(inp => inp.InputType == input_type.Inputs).ToList().Count();

            List<XElement> audioSources = presetXelement.Elements("audio_source").ToList();
            int incrementAmount = 0;
            int incrementStartIdx = -1;
            // Walks the sources by position. Positions below the smaller count, or at or above the
            // larger one, are copied. When the import has more inputs, positions in between are
            // dropped and later entries are renumbered down from the first dropped position. When
            // it has fewer, the gap is filled from the current external controllers before the
            // entry is written at the shifted position.
            foreach (XElement audioSource in audioSources)
            {
                string name = (string)audioSource.Attribute("name");
                string indexS = (string)audioSource.Attribute("index");
                string format_indexS = (string)audioSource.Attribute("format_index");
                int parsedIndex = -1;

                if (Int32.TryParse(indexS, out parsedIndex))
                {
                    // Example with 8 imported and 6 current inputs and sources 0 to 9: positions 0
                    // to 5 are kept, positions 6 and 7 are dropped with incrementStartIdx set to
                    // 6, and sources 8 and 9 are written with indices 6 and 7.
                    if (incrementAmount < Math.Min(originalInputCount, validInputNumbering) || incrementAmount >= Math.Max(validInputNumbering, originalInputCount))
                    {
                        // Once positions have been dropped, every following entry takes the next
                        // compacted index instead of its own.
                        if (incrementStartIdx >= 0)
                        {
                            var generated = new XElement("audio_source",
                                                         new XAttribute("name", name),
                                                         new XAttribute("index", incrementStartIdx));
                            if (!string.IsNullOrEmpty(format_indexS))
                            {
                                generated.SetAttributeValue("format_index", format_indexS);
                            }

                            retVal.Add(generated);

                            incrementStartIdx++;
                        }
                        else if (parsedIndex == incrementAmount)
                        {
                            // An entry already at its position is copied as it is, keeping any
                            // extra attributes.
                            retVal.Add(audioSource);
                        }
                        else
                        {
                            var generated = new XElement("audio_source",
                                                         new XAttribute("name", name),
                                                         new XAttribute("index", incrementAmount));
                            if (!string.IsNullOrEmpty(format_indexS))
                            {
                                generated.SetAttributeValue("format_index", format_indexS);
                            }

                            retVal.Add(generated);
                        }
                    }
                    else
                    {
                        // More imported than current inputs: this position is dropped, and the
                        // first dropped position becomes the start of the compacted numbering.
                        if (validInputNumbering < originalInputCount)
                        {
                            if (incrementStartIdx < 0)
                            {
                                incrementStartIdx = incrementAmount;
                            }

                            incrementAmount++;
                            continue;
                        }

                        // Add Ext Inputs
                        for (int i = incrementAmount; i < Math.Min(validInputNumbering, m_ExtInputAudioSourceControllerList.Count()); i++)
                        {
                            int inputFormatIdx = -1;

                            if (m_ExtInputAudioSourceControllerList[i].CurrentExternalSource is ExternalInputModel)
                            {
                                var input = ((m_ExtInputAudioSourceControllerList[i].CurrentExternalSource as ExternalInputModel).CurrentAudioInput as Input);
                                if(input != null)
                                {
                                    inputFormatIdx = input.FormatNo;
                                }
                            }
                            else if (m_ExtInputAudioSourceControllerList[i].CurrentExternalSource is FollowInputModel)
                            {
                                var input = ((m_ExtInputAudioSourceControllerList[i].CurrentExternalSource as FollowInputModel).CurrentAudioInput as Input);
                                if (input != null)
                                {
                                    inputFormatIdx = input.FormatNo;
                                }
                            }

                            var generated = new XElement("audio_source",
                                                         new XAttribute("name", m_ExtInputAudioSourceControllerList[i].SelectedSourceDisplayName),
                                                         new XAttribute("index", incrementAmount));
                            if (inputFormatIdx >= 0)
                            {
                                generated.SetAttributeValue("format_index", inputFormatIdx);
                            }

                            retVal.Add(generated);
                            incrementAmount++;
                        }

                        // After filling, the source itself is written at the position the counter
                        // has reached.
                        if (parsedIndex == incrementAmount)
                        {
                            retVal.Add(audioSource);
                        }
                        else
                        {
                            var generated = new XElement("audio_source",
                                                         new XAttribute("name", name),
                                                         new XAttribute("index", incrementAmount));
                            if (!string.IsNullOrEmpty(format_indexS))
                            {
                                generated.SetAttributeValue("format_index", format_indexS);
                            }

                            retVal.Add(generated);
                        }

                    }
                }
                incrementAmount++;
            }

            // An import without sources gets one "Follow Video Source" entry per external input
            // controller, numbered from 0.
            if (audioSources.Count() == 0)
            {
                // We need to modify the save XML to add the inputs from the config files.
                incrementAmount = 0;

                foreach (var e in m_ExtInputAudioSourceControllerList)
                {
                    var generated = new XElement("audio_source",
                                                 new XAttribute("name", "Follow Video Source"),
                                                 new XAttribute("index", incrementAmount));
                    retVal.Add(generated);

                    incrementAmount++;
                }
            }

            // Outputs are renumbered the same way as sources, compared against the same input
            // counts, with fill entries taken only from controllers whose external output source
            // is available.
            List<XElement> audioOutputs = presetXelement.Elements("audio_output").ToList();
            incrementAmount = 0;
            incrementStartIdx = -1;
            foreach (XElement audioOutput in audioOutputs)
            {
                string device = (string)audioOutput.Attribute("device");
                string indexS = (string)audioOutput.Attribute("index");
                int parsedIndex = -1;

                if (Int32.TryParse(indexS, out parsedIndex))
                {
                    if (incrementAmount < Math.Min(originalInputCount, validInputNumbering) || incrementAmount >= Math.Max(validInputNumbering, originalInputCount))
                    {
                        if (incrementStartIdx >= 0)
                        {
                            var generated = new XElement("audio_output",
                                                         new XAttribute("device", device),
                                                         new XAttribute("index", incrementStartIdx));
                            retVal.Add(generated);

                            incrementStartIdx++;
                        }
                        else if (parsedIndex == incrementAmount)
                        {
                            retVal.Add(audioOutput);
                        }
                        else
                        {
                            var generated = new XElement("audio_output",
                                                         new XAttribute("device", device),
                                                         new XAttribute("index", incrementAmount));
                            retVal.Add(generated);
                        }
                    }
                    else
                    {
                        if (validInputNumbering < originalInputCount)
                        {
                            if (incrementStartIdx < 0)
                            {
                                incrementStartIdx = incrementAmount;
                            }

                            incrementAmount++;
                            continue;
                        }

                        // Populate with available ones
                        for (int i = incrementAmount; i < Math.Min(validInputNumbering, m_ExtOutputAudioSourceControllerList.Count()); i++)
                        {
                            if (m_ExtOutputAudioSourceControllerList[i].IsExtOutAudioSourceAvailable)
                            {
                                var generated = new XElement("audio_output",
                                                             new XAttribute("device", m_ExtOutputAudioSourceControllerList[i].SelectedSourceDisplayName),
                                                             new XAttribute("index", incrementAmount));
                                retVal.Add(generated);
                                incrementAmount++;
                            }
                        }

                        if (parsedIndex == incrementAmount)
                        {
                            retVal.Add(audioOutput);
                        }
                        else
                        {
                            var generated = new XElement("audio_output",
                                                         new XAttribute("device", device),
                                                         new XAttribute("index", incrementAmount));
                            retVal.Add(generated);
                        }
                    }
                }
                incrementAmount++;
            }

            // An import without outputs gets a "None" device entry for each available output
            // controller, numbered consecutively.
            if (audioOutputs.Count() == 0)
            {
                // We need to modify the save XML to add the outputs from the config files.
                incrementAmount = 0;

                foreach (var e in m_ExtOutputAudioSourceControllerList)
                {
                    if (e.IsExtOutAudioSourceAvailable)
                    {
                        var generated = new XElement("audio_output",
                                                     new XAttribute("device", "None"),
                                                     new XAttribute("index", incrementAmount));
                        retVal.Add(generated);

                        incrementAmount++;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Applies a slot's stored XML to the active preset through LoadFromXml; a slot with no XML
        /// is ignored.
        /// </summary>
        private void OnMemPresetLoad(object sender, MemPresetEventArgs e)
        {
            MemPreset mempreset = e.MemPreset;
            AudioMixer4 mixer = this;
            if (mixer == null)
            {
                return;
            }

            XElement xelement = e.MemPreset.LoadXmlFromPreset();
            if (xelement != null)
            {
                mixer.LoadFromXml(e.MemPreset.Index, xelement);
            }
        }
        /// <summary>
        /// Clears solo on every other input and output, depending on the clear type:
        /// ClearOutputOnly leaves inputs alone and ClearInputOnly leaves outputs alone. The sender
        /// keeps its own solo.
        /// </summary>
        private void OnClearAllSolosButThis(object sender, ClearSoloEventArgs e)
        {
            if (e.ClearType != ClearSoloEventArgs.ClearSoloType.ClearOutputOnly)
            {
                foreach (InputStream input in _AudioMixerConfiguration.ActivePreset.Inputs)
                {
                    if (input != sender)
                    {
                        input.Solo = false;
                    }
                }
            }
            if (e.ClearType != ClearSoloEventArgs.ClearSoloType.ClearInputOnly)
            {
                foreach (OutputStream output in _AudioMixerConfiguration.ActivePreset.Outputs)
                {
                    if (output != sender)
                    {
                        output.Solo = false;
                    }
                }
            }
        }
        /// <summary>
        /// Keeps the meter selection combo box handed in by the view.
        /// </summary>
        public void SetMeterCombo(ComboBox combo)
        {
            m_MeterSelectionCombo = combo;
        }

        /// <summary>
        /// Serializes the active preset as one hex buffer element per data block. Then it adds one
        /// audio_source per external input controller, in list order, with its selected name and
        /// the format number of its current audio input when known. Last comes one audio_output per
        /// available output controller.
        /// </summary>
        public XElement GetSaveXml()
        {
            XElement all = new XElement("audiomixer4");

            foreach (var buffer in _AudioMixerConfiguration.ActivePreset.GetData())
            {
                string hexS = ByteArrayToString(buffer.WeakBuild().ToByteString().ToByteArray());
                all.Add(new XElement("buffer", hexS));
            }

            int index = 0;

            foreach (var extInputController in m_ExtInputAudioSourceControllerList)
            {
                int inputFormatIdx = -1;

                // Format numbers come from the current audio input of an external input model or a
                // follow input model. -1 means none and omits the attribute.
                if (extInputController.CurrentExternalSource is ExternalInputModel)
                {
                    var input = ((extInputController.CurrentExternalSource as ExternalInputModel).CurrentAudioInput as Input);
                    if (input != null)
                    {
                        inputFormatIdx = input.FormatNo;
                    }
                }
                else if (extInputController.CurrentExternalSource is FollowInputModel)
                {
                    var input = ((extInputController.CurrentExternalSource as FollowInputModel).CurrentAudioInput as Input);
                    if (input != null)
                    {
                        inputFormatIdx = input.FormatNo;
                    }
                }

                var inputXel = new XElement("audio_source", new XAttribute("name", extInputController.SelectedSourceDisplayName), new XAttribute("index", index));
                if (inputFormatIdx >= 0)
                {
                    inputXel.SetAttributeValue("format_index", inputFormatIdx);
                }
                all.Add(inputXel);
                index++;
            }

            index = 0;
            // Unavailable output controllers are skipped without using up an index, so
            // audio_output indices are consecutive over the available ones.
            foreach (var outputController in m_ExtOutputAudioSourceControllerList)
            {
                if (outputController.IsExtOutAudioSourceAvailable)
                {
                    var outputXel = new XElement("audio_output", new XAttribute("device", outputController.SelectedSourceDisplayName), new XAttribute("index", index));
                    all.Add(outputXel);
                    index++;
                }

            }

            return all;
        }

        /// <summary>
        /// Serializes only the default preset's buffers, without external source or output
        /// selections.
        /// </summary>
        public XElement GetDefaultXml()
        {
            XElement all = new XElement("audiomixer4");

            foreach (var buffer in _AudioMixerConfiguration.DefaultPreset.GetData())
            {
                string hexS = ByteArrayToString(buffer.WeakBuild().ToByteString().ToByteArray());
                all.Add(new XElement("buffer", hexS));
            }

            return all;
        }

        /// <summary>
        /// Loads a saved mixer XML into the active preset. It refuses elements not named
        /// audiomixer4, calls made before construction finishes, and presets whose Inputs-type
        /// count differs from the default preset's; that last case posts a warning. Otherwise,
        /// shortcut spoofing is turned off and the buffers are merged under m_RadioSilence. Slaves
        /// and controllers are then reconciled, levels resent and external selections applied,
        /// before spoofing and m_Loaded are restored.
        /// </summary>
        public void LoadFromXml(int presetIdx, XElement xelement)
        {
            if (xelement == null || xelement.Name != "audiomixer4")
            {
                return;
            }

            if (!m_Loaded)
            {
                return;
            }

            // GetPresetInputCount merges the buffers into the stored preset at presetIdx to count
            // them, so that slot is updated even when the count check fails.
            int numPresets = GetPresetInputCount(presetIdx, xelement);
            int defaultPreset = _AudioMixerConfiguration.DefaultPreset.Inputs.Where(inp => inp.InputType == input_type.Inputs).ToList().Count();


            if (numPresets != defaultPreset)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Bad preset. num inputs: " + numPresets + " num default: " + defaultPreset, "mixer");

                NotificationSystem.Instance.AddMessage("The audio mixer preset has the wrong number of inputs. Please export the preset, then re-import.", PriorityLevel.Warning, false, false);

                return;
            }

            // Stops inputs and outputs from reporting the coming changes as shortcuts; spoofing is
            // turned back on at the end of the method.
            foreach (var input in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                input.SpoofChangesAsShortcuts = false;
            }
            foreach (var output in _AudioMixerConfiguration.ActivePreset.Outputs)
            {
                output.SpoofChangesAsShortcuts = false;
            }

            // Cleared for the load, so the VU thread skips its processing and nested loads return
            // early.
            m_Loaded = false;
            for (int i = 0; i < _AudioMixerConfiguration.ActivePreset.GetData().Count; i++)
            {
                var buffers = xelement.Elements("buffer").ToList();
                if (buffers.Count > i)
                {
                    // Replaces data block i of the active preset with the decoded buffer and marks
                    // it for sync, repeating while ChangedAndSync returns false.
                    do
                    {
                        var gottenData = _AudioMixerConfiguration.ActivePreset.GetData();
                        var bStr = Google.ProtocolBuffers.ByteString.CopyFrom(StringToByteArray(buffers[i].Value));
                        gottenData[i].WeakClear();
                        gottenData[i].WeakMergeFrom(bStr);
                        m_RadioSilence = true;
                        _AudioMixerConfiguration.ActivePreset.SetNewData(null, gottenData[i]);
                        _AudioMixerConfiguration.ActivePreset.RequiresSync = true;
                    } while(!_AudioMixerConfiguration.ChangedAndSync());

                    // Slaves follow the config rather than the preset. For each slot whose id
                    // matches the default preset, a Statics input regains any slaves the default
                    // lists, and slaves the default does not list are removed. Each slot is then
                    // rebound to the controller whose SwitcherIn equals its position.
                    do
                    {
                        for (int j = 0; j < _AudioMixerConfiguration.DefaultPreset.Inputs.Count(); j++)
                        {
                            var input = _AudioMixerConfiguration.DefaultPreset.Inputs[j];
                            if (input.SlaveIndicies.Count > 0 && _AudioMixerConfiguration.ActivePreset.Inputs.Count > j && _AudioMixerConfiguration.ActivePreset.Inputs[j].Id == input.Id)
                            {
                                foreach (int slave_index in input.SlaveIndicies)
                                {
                                    if (!_AudioMixerConfiguration.ActivePreset.Inputs[j].SlaveIndicies.Contains(slave_index) && _AudioMixerConfiguration.ActivePreset.Inputs[j].InputType == input_type.Statics)
                                    {
                                        _AudioMixerConfiguration.ActivePreset.Inputs[j].SlaveIndicies.Add(slave_index);
                                    }
                                }
                                foreach (int slave_index in _AudioMixerConfiguration.ActivePreset.Inputs[j].SlaveIndicies)
                                {
                                    if (!input.SlaveIndicies.Contains(slave_index))
                                    {
                                        _AudioMixerConfiguration.ActivePreset.Inputs[j].SlaveIndicies.Remove(slave_index);
                                    }
                                }
                            }
                            // Sync the current source controller after the preset has been loaded

                            if (j < _AudioMixerConfiguration.ActivePreset.Inputs.Count())
                            {
                                _AudioMixerConfiguration.ActivePreset.Inputs[j].ConfigExternalInputSourceController = m_ExtInputAudioSourceControllerList
                                    .Where(controller => controller.SwitcherIn == j)
                                    .FirstOrDefault();
                            }
                        }
                    } while (!_AudioMixerConfiguration.ChangedAndSync());
                    // Commands resume, and everything stored is resent.
                    m_RadioSilence = false;
                    SendAllLevels();
                }
                
                // Each saved source name is applied to the controller at the saved index. An
                // external input model without a current audio input is passed over. Each other
                // match becomes the current source in turn, with its format number restored when
                // one was saved. A follow input model whose FollowingIndex equals the slot ends
                // the search.
                List<XElement> audioSources = xelement.Elements("audio_source").ToList();
                foreach (var element in audioSources)
                {
                    if (element.HasAttribute("name") && element.HasAttribute("index"))
                    {
                        string name = (string)element.Attribute("name");
                        string index = (string)element.Attribute("index");
                        string formatIdx = (string)element.Attribute("format_index");
                        int parsedIdx = -1;
                        int convertedFormatIdx = -1;
                        if (Int32.TryParse(index, out parsedIdx) && parsedIdx >= 0 && parsedIdx < m_ExtInputAudioSourceControllerList.Count)
                        {
                            foreach (ExternalSourceModel src in m_ExtInputAudioSourceControllerList[parsedIdx].ExtInputVM.ExtInSourceList.Where(src => src.Name == name))
                            {
                                if (src is ExternalInputModel && ((src as ExternalInputModel).CurrentAudioInput == null))
                                {
                                    continue;
                                }
                                if (src != null)
                                {
                                    m_ExtInputAudioSourceControllerList[parsedIdx].CurrentExternalSource = src;
                                    if (src is ExternalInputModel && Int32.TryParse(formatIdx, out convertedFormatIdx))
                                    {
                                        var input = ((src as ExternalInputModel).CurrentAudioInput as Input);
                                        if (input != null)
                                        {
                                            input.FormatNo = convertedFormatIdx;
                                        }
                                    }
                                    else if (src is FollowInputModel && parsedIdx == (src as FollowInputModel).FollowingIndex)
                                    {
                                        if (Int32.TryParse(formatIdx, out convertedFormatIdx))
                                        {
                                            var input = ((src as FollowInputModel).CurrentAudioInput as Input);
                                            if (input != null)
                                            {
                                                input.FormatNo = convertedFormatIdx;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                // Output devices are matched by name within the controller at the saved index;
                // unknown names leave the controller unchanged.
                List<XElement> audioOutputs = xelement.Elements("audio_output").ToList();
                foreach (var element in audioOutputs)
                {
                    if (element.HasAttribute("device") && element.HasAttribute("index"))
                    {
                        string device = (string)element.Attribute("device");
                        string index = (string)element.Attribute("index");
                        int parsedIdx = -1;
                        if (Int32.TryParse(index, out parsedIdx) && parsedIdx >= 0 && parsedIdx < m_ExtOutputAudioSourceControllerList.Count)
                        {
                            var src = m_ExtOutputAudioSourceControllerList[parsedIdx].ExternalOutSources.FirstOrDefault(src => src.Name == device);
                            if (src != null)
                            {
                                m_ExtOutputAudioSourceControllerList[parsedIdx].CurrentExternalSource = src;
                            }
                        }
                    }
                }

            }

            m_Loaded = true;
            foreach (var input in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                input.SpoofChangesAsShortcuts = true;
            }
            foreach (var output in _AudioMixerConfiguration.ActivePreset.Outputs)
            {
                output.SpoofChangesAsShortcuts = true;
            }
        }

        /// <summary>
        /// Counts the Inputs-type inputs in a saved XML by merging each of its buffers into the
        /// stored preset at index and counting after each merge, so the result reflects the last
        /// buffer merged. With no buffers it returns 0. The stored preset keeps the merged data.
        /// </summary>
        public int GetPresetInputCount(int index, XElement xelement)
        {
            int count = 0;
            for (int i = 0; i < _AudioMixerConfiguration.Presets[index].GetData().Count; i++)
            {
                var buffers = xelement.Elements("buffer").ToList();
                if (buffers.Count > i)
                {
                    do
                    {
                        var gottenData = _AudioMixerConfiguration.Presets[index].GetData();
                        var bStr = Google.ProtocolBuffers.ByteString.CopyFrom(StringToByteArray(buffers[i].Value));
                        gottenData[i].WeakClear();
                        gottenData[i].WeakMergeFrom(bStr);
                        _AudioMixerConfiguration.Presets[index].SetNewData(null, gottenData[i]);
                        _AudioMixerConfiguration.Presets[index].RequiresSync = true;
                    } while (!_AudioMixerConfiguration.ChangedAndSync());

                    count = _AudioMixerConfiguration.Presets[index].Inputs.Where(inp => inp.InputType == input_type.Inputs).ToList().Count();
                }
            }
            return count;
        }

        /// <summary>
        /// Loads from the Preset xml and resizes the current UI Config based on the number of inputs in the xml.
        /// Returns the number of Inputs detected in the preset XML.
        /// </summary>
        public int LoadFromPresetXml(int index, XElement xelement)
        {
            if (xelement == null || xelement.Name != "audiomixer4")
            {
                return 0;
            }

            // Out-of-range indices, elements with another name, and calls made before construction
            // completes all return 0, which the import handler treats as failure.
            if (index > _AudioMixerConfiguration.Presets.Count())
            {
                return 0;
            }

            if (!m_Loaded)
            {
                return 0;
            }

            int count = 0;

            try
            {
                // Any exception in the merge or the reconciliation is caught and reported as 0.
                for (int presetDataGotIdx = 0; presetDataGotIdx < _AudioMixerConfiguration.Presets[index].GetData().Count; presetDataGotIdx++)
                {
                    var buffers = xelement.Elements("buffer").ToList();
                    if (buffers.Count > presetDataGotIdx)
                    {
                        do
                        {
                            var gottenData = _AudioMixerConfiguration.Presets[index].GetData();
                            var bStr = Google.ProtocolBuffers.ByteString.CopyFrom(StringToByteArray(buffers[presetDataGotIdx].Value));
                            gottenData[presetDataGotIdx].WeakClear();
                            gottenData[presetDataGotIdx].WeakMergeFrom(bStr);
                            _AudioMixerConfiguration.Presets[index].SetNewData(null, gottenData[presetDataGotIdx]);
                            _AudioMixerConfiguration.Presets[index].RequiresSync = true;
                        } while (!_AudioMixerConfiguration.ChangedAndSync());

                        // The count is taken right after merging, before the reconciliation below
                        // changes the input list, so it is the imported count.
                        count = _AudioMixerConfiguration.Presets[index].Inputs.Where(inp => inp.InputType == input_type.Inputs).ToList().Count();

                        // Make the following changes:
                        // Modify the CurrentActivePreset to "match" the saved one's input count for scrollable inputs:
                        // Remove any higher index's in CurrentActivePreset
                        // Add any higher index's from Default Input
                        // Rebuild the Scrollable Inputs and Static IDs (in case we need to pick up anything new in Default preset)
                        do
                        {
                            // The scrollable and static lists are rebuilt from scratch as each
                            // slot is checked against the default preset.
                            _AudioMixerConfiguration.Presets[index].ScrollableInputs.Clear();
                            _AudioMixerConfiguration.Presets[index].StaticInputs.Clear();

                            for (int inputIndex = 0; inputIndex < _AudioMixerConfiguration.DefaultPreset.Inputs.Count(); inputIndex++)
                            {
                                var defaultInput = _AudioMixerConfiguration.DefaultPreset.Inputs[inputIndex];

                                // Slot ids are compared with the default preset at the same
                                // position. A differing id on a default "input" slot means the
                                // stored list lacks that input: a default item is inserted when
                                // the stored list is shorter, and the slot then takes every
                                // setting from the default input and is hooked up as new.
                                if (inputIndex < _AudioMixerConfiguration.Presets[index].Inputs.Count() && _AudioMixerConfiguration.Presets[index].Inputs[inputIndex].Id != defaultInput.Id)
                                {
                                    // this condition is only met if the Input ID doesn't match from where we're loading presets. Usually this
                                    // will mean the Preset xml has more inputs than the active preset.
                                    if (defaultInput.Id.StartsWith("input", StringComparison.OrdinalIgnoreCase))
                                    {
                                        if (_AudioMixerConfiguration.Presets[index].Inputs.Count() < _AudioMixerConfiguration.DefaultPreset.Inputs.Count())
                                        {
                                            _AudioMixerConfiguration.Presets[index].InsertDefaultItemToList(inputIndex, "inputs");
                                        }


                                        // Copies the default input's state and configuration into
                                        // the stored slot, including routing masks, source index
                                        // and the video-name flags.
                                        var activeInput = _AudioMixerConfiguration.Presets[index].Inputs[inputIndex];
                                        var editingInput = _AudioMixerConfiguration.DefaultPreset.Inputs[inputIndex];
                                        activeInput.DisplayName = editingInput.DisplayName;
                                        activeInput.DisplayNameGreyed = editingInput.DisplayNameGreyed;
                                        activeInput.Id = editingInput.Id;
                                        activeInput.Mute = editingInput.Mute;
                                        activeInput.FaderLevelDb = editingInput.FaderLevelDb;

                                        activeInput.Solo = editingInput.Solo;
                                        activeInput.Talk = editingInput.Talk;
                                        activeInput.Follow = editingInput.Follow;
                                        activeInput.FollowSources = editingInput.FollowSources;

                                        activeInput.AudioDelay = editingInput.AudioDelay;
                                        activeInput.Pan = editingInput.Pan;
                                        activeInput.Pan0 = editingInput.Pan0;
                                        activeInput.Pan1 = editingInput.Pan1;
                                        activeInput.NoiseGateThreshold = editingInput.NoiseGateThreshold;
                                        activeInput.IsNoiseGateEnabled = editingInput.IsNoiseGateEnabled;
                                        activeInput.IsNeuralVoiceIsolationEnabled = editingInput.IsNeuralVoiceIsolationEnabled;
                                        activeInput.IsNeuralVoiceIsolationEnabledChannel = editingInput.IsNeuralVoiceIsolationEnabledChannel;
                                        activeInput.DdrAudioDelay = editingInput.DdrAudioDelay;
                                        activeInput.InputType = editingInput.InputType;
                                        activeInput.IsIpSource = editingInput.IsIpSource;
                                        activeInput.SkypeTalkback = editingInput.SkypeTalkback;
                                        activeInput.Gain = editingInput.Gain;

                                        activeInput.Index = inputIndex;
                                        activeInput.ShortcutsPrefix = editingInput.ShortcutsPrefix;
                                        activeInput.SupportedTypes = editingInput.SupportedTypes;
                                        activeInput.RoutingMasks = editingInput.RoutingMasks;
                                        activeInput.SourceIndex = editingInput.SourceIndex;
                                        activeInput.UseVideoName = editingInput.UseVideoName;
                                        activeInput.EnableUseVideoName = editingInput.EnableUseVideoName;
                                        activeInput.ShowUseVideoName = editingInput.ShowUseVideoName;
                                        activeInput.DdrAudioDelay = editingInput.DdrAudioDelay;

                                        // Re-Attach event handlers.
                                        activeInput.RequestAudioConfig += new EventHandler<AudioConfigRequestEventArgs>(OnRequestAudioConfig);
                                        activeInput.ClearAllSolosButThis += new EventHandler<ClearSoloEventArgs>(OnClearAllSolosButThis);
                                        activeInput.MacroData.ThresholdChanged += new EventHandler(OnMacroThresholdChanged);
                                        activeInput.InputChanged += new EventHandler<AudioConfigChangedEventArgs>(OnInputOrOutputChanged);
                                        activeInput.DisplayNameChanged += (sender, args) =>
                                        {
                                            this.DisplayNamesChanged?.Invoke(sender, args);
                                            UpdatePage("audiomixer", GetAudioList().ToString());
                                        };

                                        // Same display-name ownership as in the constructor: audio
                                        // bins drive their column, and other non-IP inputs follow
                                        // theirs.
                                        if (activeInput.IsAudioBin)
                                        {
                                            var col = ColumnList.GetColumnList().GetColumnByName(activeInput.Id);
                                            if (col != null)
                                            {
                                                col.CustomLongName = activeInput.DisplayName;
                                                activeInput.PropertyChanged += (s, args) =>
                                                {
                                                    if (args.PropertyName == "DisplayName") { col.CustomLongName = activeInput.DisplayName; }
                                                };
                                            }
                                        }
                                        // Hook up Column (for Ip Sources, the column is the authority) so that column changes propogate to display name.
                                        else if (!activeInput.IsIpSource)
                                        {
                                            var col = ColumnList.GetColumnList().GetColumnByName(activeInput.Id);
                                            if (col != null)
                                            {
                                                activeInput.DisplayName = col.CustomLongName;
                                                col.PropertyChanged += (s, args) =>
                                                {
                                                    if (args.PropertyName == "CustomLongName") { activeInput.DisplayName = col.CustomLongName; }
                                                };
                                            }
                                        }
                                    }
                                    else if (_AudioMixerConfiguration.Presets[index].Inputs.Count() > _AudioMixerConfiguration.DefaultPreset.Inputs.Count())
                                    {
                                        while (_AudioMixerConfiguration.Presets[index].Inputs.Count() > _AudioMixerConfiguration.DefaultPreset.Inputs.Count())
                                        {
                                            if (_AudioMixerConfiguration.Presets[index].Inputs[inputIndex].Id == _AudioMixerConfiguration.DefaultPreset.Inputs[inputIndex].Id)
                                            {
                                                break;
                                            }

                                            _AudioMixerConfiguration.Presets[index].RemoveFromList(inputIndex, "inputs");
                                        }

                                        // If the ids still differ, only the slot's index is
                                        // corrected, and the slot is left out of the rebuilt
                                        // lists.
                                        if (_AudioMixerConfiguration.Presets[index].Inputs[inputIndex].Id != _AudioMixerConfiguration.DefaultPreset.Inputs[inputIndex].Id)
                                        {
                                            _AudioMixerConfiguration.Presets[index].Inputs[inputIndex].Index = inputIndex;
                                            continue;
                                        }
                                    }
                                }

                                // Matching slots have their slaves reconciled against the default,
                                // their index corrected, their type list rebuilt, and their
                                // controller rebound by SwitcherIn.
                                if (inputIndex < _AudioMixerConfiguration.Presets[index].Inputs.Count())
                                {
                                    if (defaultInput.SlaveIndicies.Count > 0 && _AudioMixerConfiguration.Presets[index].Inputs.Count > inputIndex && _AudioMixerConfiguration.Presets[index].Inputs[inputIndex].Id == defaultInput.Id)
                                    {
                                        foreach (int slave_index in defaultInput.SlaveIndicies)
                                        {
                                            if (!_AudioMixerConfiguration.Presets[index].Inputs[inputIndex].SlaveIndicies.Contains(slave_index) && _AudioMixerConfiguration.Presets[index].Inputs[inputIndex].InputType == input_type.Statics)
                                            {
                                                _AudioMixerConfiguration.Presets[index].Inputs[inputIndex].SlaveIndicies.Add(slave_index);
                                            }
                                        }
                                        foreach (int slave_index in _AudioMixerConfiguration.Presets[index].Inputs[inputIndex].SlaveIndicies)
                                        {
                                            if (!defaultInput.SlaveIndicies.Contains(slave_index))
                                            {
                                                _AudioMixerConfiguration.Presets[index].Inputs[inputIndex].SlaveIndicies.Remove(slave_index);
                                            }
                                        }
                                    }

                                    if (_AudioMixerConfiguration.Presets[index].Inputs[inputIndex].Index != defaultInput.Index)
                                    {
                                        _AudioMixerConfiguration.Presets[index].Inputs[inputIndex].Index = inputIndex;
                                    }

                                    // Statics and Talkback inputs both go into StaticInputs;
                                    // anything else goes into ScrollableInputs.
                                    if (_AudioMixerConfiguration.Presets[index].Inputs[inputIndex].InputType == input_type.Statics)
                                    {
                                        _AudioMixerConfiguration.Presets[index].StaticInputs.Add(_AudioMixerConfiguration.Presets[index].Inputs[inputIndex]);
                                    }
                                    else if (_AudioMixerConfiguration.Presets[index].Inputs[inputIndex].InputType == input_type.Talkback)
                                    {
                                        _AudioMixerConfiguration.Presets[index].StaticInputs.Add(_AudioMixerConfiguration.Presets[index].Inputs[inputIndex]);
                                    }
                                    else
                                    {
                                        _AudioMixerConfiguration.Presets[index].ScrollableInputs.Add(_AudioMixerConfiguration.Presets[index].Inputs[inputIndex]);
                                    }

                                    // Sync the current source controller after the preset has been loaded
                                    _AudioMixerConfiguration.Presets[index].Inputs[inputIndex].ConfigExternalInputSourceController = m_ExtInputAudioSourceControllerList
                                        .Where(controller => controller.SwitcherIn == inputIndex)
                                        .FirstOrDefault();
                                }
                            }
                        } while (!_AudioMixerConfiguration.ChangedAndSync());
                    }
                }
            }
            catch
            {
                return 0;
            }


            return count;
        }

        /// <summary>
        /// Restores per-input session settings and starts listening to source controllers. IP
        /// inputs read ShowTalkover and UseVideoName under the AudioSetting_ key for their Index.
        /// They take their talk show source, system audio and mic flags from the controller at that
        /// same position in the list, and subscribe to its followed-source and selected-source
        /// changes. Inputs whose id starts with "ddr" restore DdrAudioDelay.
        /// </summary>
        public void StartWatchingInputChanges()
        {
            if (_AudioMixerConfiguration != null)
            {
                foreach (InputStream input in _AudioMixerConfiguration.ActivePreset.Inputs)
                {
                    if (input.IsIpSource)
                    {
                        String key = "AudioSetting_" + input.Index;
                        // ShowTalkover becomes false only for a stored "false"; any other
                        // non-empty value turns it on, and an empty value leaves it as it is.
                        String val = SessionHandler.GetSessionHandler().GetAttribute("ShowTalkover", key).ToLower();
                        if (!string.IsNullOrEmpty(val))
                        {
                            input.ShowTalkover = !("false" == val);
                        }


                        val = SessionHandler.GetSessionHandler().GetAttribute("UseVideoName", key).ToLower();
                        Boolean valueAttrib;
                        if (Boolean.TryParse(val, out valueAttrib) && input.UseVideoName != valueAttrib)
                        {
                            input.UseVideoName = valueAttrib;
                        }

                        int talkShowDirectSource = GetSkypeIndex(m_ExtInputAudioSourceControllerList[input.Index]);
                        input.TalkShowDirectSource = talkShowDirectSource;
                        input.IsSystemAudio = IsSystemAudio(m_ExtInputAudioSourceControllerList[input.Index]);
                        // An input counts as a mic only when it has no talk show source index and
                        // its controller selects a VoIP app source, directly or through a follow
                        // model.
                        input.IsMic = (talkShowDirectSource < 0 && VoiceOverCheck(m_ExtInputAudioSourceControllerList[input.Index]));

                        input.ShowUseVideoName = input.IsIpSource;

                        m_ExtInputAudioSourceControllerList[input.Index].FollowedSourceChanged += OnFollowedSourceChanged;
                        m_ExtInputAudioSourceControllerList[input.Index].SelectedSourceChanged += OnSelectedSourceChanged;
                    }
                    else if (input.Id.ToLower().StartsWith("ddr"))
                    {
                        String key = "AudioSetting_" + input.Index;

                        double latency;
                        if (Double.TryParse(SessionHandler.GetSessionHandler().GetAttribute("DdrAudioDelay", key).ToLower(), out latency) && input.DdrAudioDelay != latency)
                        {
                            input.DdrAudioDelay = latency;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the talk show index, system audio flag and mic flag for the input whose
        /// controller raised the event, then recomputes NeedsTsdMixMinus over all active inputs.
        /// </summary>
        private void OnFollowedSourceChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < _AudioMixerConfiguration.ActivePreset.Inputs.Count && i < m_ExtInputAudioSourceControllerList.Count; i++)
            {
                if (sender == m_ExtInputAudioSourceControllerList[i])
                {
                    int index = GetSkypeIndex(m_ExtInputAudioSourceControllerList[i]);
                    _AudioMixerConfiguration.ActivePreset.Inputs[i].TalkShowDirectSource = index;
                    _AudioMixerConfiguration.ActivePreset.Inputs[i].IsSystemAudio = IsSystemAudio(m_ExtInputAudioSourceControllerList[i]);
                    _AudioMixerConfiguration.ActivePreset.Inputs[i].IsMic = (index < 0 && VoiceOverCheck(sender));
                }
            }

            // Mix-minus is needed when any active input has a talk show source index of 0 or more,
            // or is system audio.
            NeedsTsdMixMinus = _AudioMixerConfiguration.ActivePreset.Inputs.Any(inp => inp.TalkShowDirectSource >= 0 || inp.IsSystemAudio);
        }

        /// <summary>
        /// Same work as the followed-source handler, plus a refresh of the input's display name for
        /// the new selection.
        /// </summary>
        private void OnSelectedSourceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            for (int i = 0; i < _AudioMixerConfiguration.ActivePreset.Inputs.Count && i < m_ExtInputAudioSourceControllerList.Count; i++)
            {
                if (sender == m_ExtInputAudioSourceControllerList[i])
                {
                    var currentInput = _AudioMixerConfiguration.ActivePreset.Inputs[i];
                    int index = GetSkypeIndex(m_ExtInputAudioSourceControllerList[i]);
                    currentInput.TalkShowDirectSource = index;
                    _AudioMixerConfiguration.ActivePreset.Inputs[i].IsSystemAudio = IsSystemAudio(m_ExtInputAudioSourceControllerList[i]);
                    var senderController = sender as ExternalInputSourceController;

                    currentInput.IsMic = (index < 0 && VoiceOverCheck(sender));

                    // Update Display Name
                    UpdateDisplayName(currentInput, senderController);
                }
            }

            NeedsTsdMixMinus = _AudioMixerConfiguration.ActivePreset.Inputs.Any(inp => inp.TalkShowDirectSource >= 0 || inp.IsSystemAudio);
        }

        /// <summary>
        /// Keeps an input's display name in step with its controller. EnableUseVideoName tracks
        /// whether the controller's selection is "Follow Video Source". With UseVideoName on, a
        /// following input shows the column's custom long name, greyed. Any other selection shows
        /// the column's default long name, ungreyed, or the desktop audio label for INPUT16 when
        /// window capture is enabled. With UseVideoName off, the name is left alone and only
        /// ungreyed.
        /// </summary>
        public void UpdateDisplayName(InputStream inputStream, ExternalInputSourceController senderController = null)
        {
            if (inputStream != null)
            {
                if (senderController == null) { senderController = inputStream.ConfigExternalInputSourceController; }

                // Set EnableUseVideoName when external source has changed.
                if (senderController != null && inputStream.EnableUseVideoName != ControlsHelper.FastEquals(senderController.SelectedSourceDisplayName, "Follow Video Source"))
                {
                    inputStream.EnableUseVideoName = ControlsHelper.FastEquals(senderController.SelectedSourceDisplayName, "Follow Video Source");
                }

                if (inputStream.UseVideoName && senderController != null)
                {
                    if (ControlsHelper.FastEquals(senderController.SelectedSourceDisplayName, "Follow Video Source") && inputStream.UseVideoName)
                    {
                        var col = ColumnList.GetColumnList().GetColumnById(inputStream.Id);
                        if (col != null)
                        {
                            inputStream.DisplayName = col.CustomLongName;
                            inputStream.DisplayNameGreyed = true;
                        }
                    }
                    else
                    {
                        var col = ColumnList.GetColumnList().GetColumnById(inputStream.Id);
                        if (col != null)
                        {
                            bool winCapIfAvailable = Access.Setting("/features/enable_window_capture").Equals("true");
                            inputStream.DisplayName = col.Id.Equals("INPUT16") && winCapIfAvailable ? Strings.AppDesktopAudioAllCaps :  col.DefLongName;
                            inputStream.DisplayNameGreyed = false;
                        }
                    }
                }
                else
                {
                    inputStream.DisplayNameGreyed = false;
                }
            }
        }

        /// <summary>
        /// True only for an Input-type controller whose selected source, or whose followed source,
        /// is a VoIP app.
        /// </summary>
        private bool VoiceOverCheck(object sender)
        {
            ExternalInputSourceController extSourceController = sender as ExternalInputSourceController;
            return extSourceController != null && extSourceController.ModelType == ExternalInputSourceController.ExtInModelType.Input
                && (extSourceController.GetSelectedSourceType() == InputSourceType.VoIPapp || (extSourceController.CurrentExternalSource is FollowInputModel
                && (extSourceController.CurrentExternalSource as FollowInputModel).InputSourceType == InputSourceType.VoIPapp));
        }

        (string, bool) _PreviousColLongName;
        /// <summary>
        /// The _PreviousColLongName tuple holds the old long name and whether the new one is
        /// non-empty, so OnColumnNameChanged can recognise an input still showing the old name.
        /// This handler records it and then runs the rename handler.
        /// </summary>
        private void Col_UseExternalNameForLongNameChanged(object sender, StringChangedEventArgs e)
        {
            if (sender is Column)
            {
                _PreviousColLongName = (e.OldString, !string.IsNullOrEmpty(e.NewString));
                OnColumnNameChanged(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Records the outgoing long name for audio columns only, ahead of the change notification.
        /// </summary>
        private void Col_PreviewLongNameChanged(object sender, StringChangedEventArgs e)
        {
            var col = sender as Column;
            if (col != null && col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.Audio)
            {
                _PreviousColLongName = (e.OldString, !string.IsNullOrEmpty(e.NewString));
            }
        }

        /// <summary>
        /// Updates the IP input with the column's id when that input uses the video name and
        /// follows video. It does so only if the input's current name equals the column's default
        /// name, its custom name, or the just-replaced name, so any other name is kept. The
        /// remembered old name is cleared afterwards.
        /// </summary>
        private void OnColumnNameChanged(object sender, EventArgs e)
        {
            var col = sender as Column;
            if (col != null
                && _AudioMixerConfiguration != null
                && _AudioMixerConfiguration.ActivePreset != null
                && _AudioMixerConfiguration.ActivePreset.Inputs != null &&
                    _AudioMixerConfiguration.ActivePreset.Inputs.Count != 0)
            {
                InputStream mInput = _AudioMixerConfiguration.ActivePreset.Inputs.FirstOrDefault(inp => inp.IsIpSource && col.Id.Equals(inp.Id, StringComparison.OrdinalIgnoreCase));
                if (mInput != null && mInput.ConfigExternalInputSourceController != null && mInput.UseVideoName && ControlsHelper.FastEquals(mInput.ConfigExternalInputSourceController.SelectedSourceDisplayName, "Follow Video Source"))
                {
                    if (mInput.DisplayName.Equals(col.DefLongName, StringComparison.OrdinalIgnoreCase)
                        || mInput.DisplayName.Equals(col.CustomLongName, StringComparison.OrdinalIgnoreCase)
                        || (_PreviousColLongName.Item2 && mInput.DisplayName.Equals(_PreviousColLongName.Item1, StringComparison.OrdinalIgnoreCase))
                    )
                    {
                        mInput.DisplayName = col.CustomLongName;
                        mInput.DisplayNameGreyed = true;
                    }
                }
            }
            _PreviousColLongName = default;
        }


        /// <summary>
        /// Derives a zero-based caller index when the selected source name, or a followed VoIP
        /// app's audio input name, contains one of the two caller markers. The first digit run in
        /// that name is parsed and reduced by one. With no marker the result is -1. A marker name
        /// with no digits makes the failed parse leave index at 0.
        /// </summary>
        private int GetSkypeIndex(ExternalInputSourceController extSourceController)
        {
            string skype = null;
            if (extSourceController.SelectedSourceDisplayName.Contains("Skype TX Caller") || extSourceController.SelectedSourceDisplayName.Contains("Skype TX (Caller"))
            {
                skype = extSourceController.SelectedSourceDisplayName;
            }

            if (extSourceController.CurrentExternalSource is FollowInputModel)
            {
                FollowInputModel currentFollowedSource = (FollowInputModel)extSourceController.CurrentExternalSource;
                if (currentFollowedSource.InputSourceType == InputSourceType.VoIPapp)
                {
                    var input = (currentFollowedSource.CurrentAudioInput as AudioInput);
                    if (skype == null && input != null)
                    {
                        if (input.Name.Contains("Skype TX Caller") || input.Name.Contains("Skype TX (Caller"))
                        {
                            skype = input.Name;
                        }
                    }
                }
            }

            int index = -1;
            // Example: a name whose first digit run is 3 gives index 2.
            if (!String.IsNullOrEmpty(skype) && Int32.TryParse(Regex.Match(skype, @"\d+").Value, out index))
            {
                index--;
            }

            return index;
        }

        /// <summary>
        /// True when the selected name contains "System Audio", or when a followed VoIP app
        /// source's audio input name does; false for a null controller.
        /// </summary>
        private bool IsSystemAudio(ExternalInputSourceController extSourceController)
        {
            if (extSourceController == null)
            {
                return false;
            }

            if (!String.IsNullOrEmpty(extSourceController.SelectedSourceDisplayName) && extSourceController.SelectedSourceDisplayName.Contains("System Audio"))
            {
                return true;
            }

            if (extSourceController.CurrentExternalSource is FollowInputModel)
            {
                FollowInputModel currentFollowedSource = (FollowInputModel)extSourceController.CurrentExternalSource;
                if (currentFollowedSource != null && currentFollowedSource.InputSourceType == InputSourceType.VoIPapp)
                {
                    var input = (currentFollowedSource.CurrentAudioInput as AudioInput);
                    if (input != null && !string.IsNullOrEmpty(input.Name) && input.Name.Contains("System Audio"))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Points the physical output at list position outputIndex to a logical source. Master maps
        /// to "master", Aux to "aux" plus the index (Index 2 gives "aux2"), and Input to the active
        /// input's id when in range; other types leave it unchanged. Out-of-range positions return
        /// without sending anything.
        /// </summary>
        public void SetAudioOutput(int outputIndex, OutputAudioConfig config, bool sendLevels = true)
        {
            if (outputIndex >= _PhysicalOutputs.Count)
            {
                return;
            }

            PhysicalOutput output = _PhysicalOutputs[outputIndex];
            if (output != null)
            {
                if (config.AudioType == Services.Interfaces.Constants.OutputAudioType.Master)
                {
                    output.LogicalSource = "master";
                }
                else if (config.AudioType == Services.Interfaces.Constants.OutputAudioType.Aux)
                {
                    output.LogicalSource = "aux" + config.Index.ToString();
                }
                else if (config.AudioType == Services.Interfaces.Constants.OutputAudioType.Input && config.Index < _AudioMixerConfiguration.ActivePreset.Inputs.Count)
                {
                    output.LogicalSource = _AudioMixerConfiguration.ActivePreset.Inputs[config.Index].Id;
                }
            }

            if (sendLevels == true)
            {
                SendAllLevels(false);
            }
        }

        /// <summary>
        /// Applies the configs by position, config i to physical output i, and sends levels once at
        /// the end instead of once per output.
        /// </summary>
        public void SetAudioOutputList(List<OutputAudioConfig> configs)
        {
            for (int i = 0; i < configs.Count; i++)
            {
                OutputAudioConfig config = configs[i];
                SetAudioOutput(i, config, false);
            }

            SendAllLevels(false);
        }

        /// <summary>
        /// Looks the physical output up by case-insensitive id; an unknown id does nothing.
        /// </summary>
        public void SetAudioOutput(string outputString, OutputAudioConfig config, bool sendLevels = true)
        {
            PhysicalOutput output = _PhysicalOutputs.FirstOrDefault(pOutput => pOutput.Id.Equals(outputString, StringComparison.OrdinalIgnoreCase));
            if (output != null)
            {
                SetAudioOutput(_PhysicalOutputs.IndexOf(output), config, sendLevels);
            }
        }

        /// <summary>
        /// An unknown physical output reports mix-minus as enabled.
        /// </summary>
        public bool IsMixMinusEnabled(string physicalOutput)
        {
            bool retVal = true;
            PhysicalOutput output = _PhysicalOutputs.FirstOrDefault(phyOut => phyOut.Id == physicalOutput);
            if (output != null)
            {
                retVal = output.MixMinusEnabled;
            }

            return retVal;
        }

        /// <summary>
        /// Applies each routing only when both the physical output and a logical output or input
        /// with that id exist. It resends levels and the audiomixer page only when something
        /// actually changed.
        /// </summary>
        public void SetAudioOutputs(params OutputAudioConfig2[] configs)
        {
            bool changed = false;
            foreach (OutputAudioConfig2 cfg in configs)
            {
                PhysicalOutput output = _PhysicalOutputs.FirstOrDefault(phyOut => phyOut.Id == cfg.PhysicalOutput);
                OutputStream logOut = _AudioMixerConfiguration.ActivePreset.Outputs.FirstOrDefault(logOut => logOut.Id.Equals(cfg.LogicalOutput, StringComparison.OrdinalIgnoreCase));
                InputStream logOutput = _AudioMixerConfiguration.ActivePreset.Inputs.FirstOrDefault(logOut => logOut.Id.Equals(cfg.LogicalOutput, StringComparison.OrdinalIgnoreCase));

                if (output != null && (logOut != null || logOutput != null))
                {
                    if (output.LogicalSource != cfg.LogicalOutput)
                    {
                        output.LogicalSource = cfg.LogicalOutput;
                        changed = true;
                    }

                    if (output.MixMinusEnabled != cfg.MixMinusEnabled)
                    {
                        output.MixMinusEnabled = cfg.MixMinusEnabled;
                        changed = true;
                    }
                }
            }

            if (changed)
            {
                SendAllLevels(false);
                UpdatePage("audiomixer", GetAudioList().ToString());
            }
        }

        /// <summary>
        /// Builds the audiomixer listing of inputs, logical outputs and physical output routes
        /// inside NetUtilities.InvokeIfNecessary. has_pan is written as false for every output.
        /// </summary>
        public XElement GetAudioList()
        {
            var inputList = new XElement("inputs");
            var outputList = new XElement("outputs");
            var physical_outputList = new XElement("physical_outputs");

            NetUtilities.InvokeIfNecessary(() =>
            {
                for(int i = 0; i < NumInputs; i++)
                {
                    var input = _AudioMixerConfiguration.ActivePreset.Inputs[i];
                    inputList.Add(new XElement("input", new XAttribute("index", i.ToString()), new XAttribute("name", input.Id), new XAttribute("display_name", input.DisplayName)));
                }

                for(int j = 0; j < NumOutputs; j++)
                {
                    var output = _AudioMixerConfiguration.ActivePreset.Outputs[j];
                    outputList.Add(new XElement("output", new XAttribute("index", j.ToString()),
                                                          new XAttribute("name", output.Id),
                                                          new XAttribute("has_pan", false),
                                                          new XAttribute("display_name", output.DisplayName)));
                }

                for (int k = 0; k < _PhysicalOutputs.Count; k++)
                {
                    var output = _PhysicalOutputs[k];
                    var xelement = new XElement("physical_output", new XAttribute("id", output.Id.ToString()),
                                                                   new XAttribute("logical_source", output.LogicalSource));
                    if (output.SecondaryOutputSlider != null)
                    {
                        xelement.Add(new XAttribute("secondary_logical_source", output.SecondaryOutputSlider));
                    }

                    physical_outputList.Add(xelement);
                }
            });

            // The root config's last attribute is copied onto the result.
            return new XElement("audiomixer", inputList, outputList, physical_outputList, _AudioMixerXml.LastAttribute);
        }

        /// <summary>
        /// First physical output, in list order, routed to the logical id, compared without case;
        /// null if none.
        /// </summary>
        public PhysicalOutput GetFirstAssignedToLogicalOutput(string logicalOutputId)
        {
            return _PhysicalOutputs.Where(phyOut => phyOut.LogicalSource.Equals(logicalOutputId, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        public string GetLogicalOutput(int physicalOutputIdx)
        {
            string retVal = null;
            if (physicalOutputIdx >= 0 && physicalOutputIdx < _PhysicalOutputs.Count())
            {
                retVal = _PhysicalOutputs[physicalOutputIdx].LogicalSource;
            }

            return retVal;
        }

        /// <summary>
        /// Position of the physical output with that id, compared without case, or -1 when none
        /// matches.
        /// </summary>
        public int GetPhysicalOutputIndex(string physicalInputId)
        {
            return _PhysicalOutputs.FindIndex(phy => string.Equals(phy.Id, physicalInputId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Logical output feeding a physical output; null when the output is routed to an input or
        /// to nothing.
        /// </summary>
        private OutputStream GetOutputSource(PhysicalOutput physicalOutput)
        {
            return _AudioMixerConfiguration.ActivePreset.Outputs.FirstOrDefault(outp => string.Equals(physicalOutput.LogicalSource, outp.Id, StringComparison.OrdinalIgnoreCase));
        }

        public INotifyPropertyChanged GetOutputSource(string audioName)
        {
            return _AudioMixerConfiguration.ActivePreset.Outputs.FirstOrDefault(outp => string.Equals(audioName, outp.Id, StringComparison.OrdinalIgnoreCase));
        }

        private InputStream GetInputSource(PhysicalOutput physicalOutput)
        {
            return _AudioMixerConfiguration.ActivePreset.Inputs.FirstOrDefault(inp => string.Equals(physicalOutput.LogicalSource, inp.Id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Logical output used as the secondary slider of a physical output, whose fader
        /// GetAllMappingsXML applies on top of the main one.
        /// </summary>
        private OutputStream GetSecondaryOutputSlider(PhysicalOutput physicalOutput)
        {
            // Work around in case we have not initalised our outputs yet.
            if (_AudioMixerConfiguration.ActivePreset.Outputs.Count < 1)
            {
                return null;
            }

            return _AudioMixerConfiguration.ActivePreset.Outputs.FirstOrDefault(outp => string.Equals(physicalOutput.SecondaryOutputSlider, outp.Id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Sends four XML commands built from every active input: filtering, compressor, noise
        /// gate, and neural voice isolation with a channel mask. Output filter and compressor
        /// entries are numbered by physical output index and added only for physical outputs fed by
        /// a logical output, so a logical output routed to two physical outputs appears twice.
        /// </summary>
        protected void SendAdvAudioSettings()
        {
            XElement newe = new XElement("audiomixer_filtering");
            XElement newe2 = new XElement("audiomixer_compressor");
            XElement newe3 = new XElement("audiomixer_noise_gate");
            XElement newe4 = new XElement("ai_noise_reduction");

            foreach (InputStream input in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                var newa = new XElement("input", new XAttribute("no", input.Index), new XAttribute("enabled", input.Eq.IsEnabled));
                newa.Add(input.Eq.GetXmlElements());
                newe.Add(newa);

                var newb = new XElement("input", new XAttribute("no", input.Index), new XAttribute("enabled", input.Compressor.IsEnabled));
                newb.Add(input.Compressor.GetXmlAttributes());
                newe2.Add(newb);

                var newc = new XElement("input", new XAttribute("no", input.Index), new XAttribute("enabled", input.IsNoiseGateEnabled), new XAttribute("threshold", input.NoiseGateThreshold));
                newe3.Add(newc);

                int channelMask = input.NeuralVoiceIsolationEnabledChannelAsMask;
                var newd = new XElement("input", new XAttribute("no", input.Index), new XAttribute("enabled", input.IsNeuralVoiceIsolationEnabled), new XAttribute("channel_mask", channelMask));
                newe4.Add(newd);
            }

            foreach (var physicalOutput in _PhysicalOutputs)
            {
                var output = GetOutputSource(physicalOutput);
                if (output != null)
                {
                    var newf = new XElement("output", new XAttribute("no", physicalOutput.Index), new XAttribute("enabled", output.Eq.IsEnabled));
                    newf.Add(output.Eq.GetXmlElements());
                    newe.Add(newf);

                    var newg = new XElement("output", new XAttribute("no", physicalOutput.Index), new XAttribute("enabled", output.Compressor.IsEnabled));
                    newg.Add(output.Compressor.GetXmlAttributes());
                    newe2.Add(newg);
                }
            }

            SendXMLCommand(newe.ToString());
            SendXMLCommand(newe2.ToString());
            SendXMLCommand(newe3.ToString());
            SendXMLCommand(newe4.ToString());
        }

        /// <summary>
        /// Merges the changes into the shared follow map, replacing existing keys, and gives every
        /// active input that same dictionary.
        /// </summary>
        public void SetVisibleSources(Dictionary<int, SourceFollowInfo> followInfoChanges)
        {
            foreach (var kvp in followInfoChanges)
            {
                _FollowInfo[kvp.Key] = kvp.Value;
            }

            foreach (InputStream inp in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                inp.FollowInfo = _FollowInfo;
            }
        }

        /// <summary>
        /// Reads AGC from the first output that supports it; false when none does.
        /// </summary>
        public bool IsStreamAgcEnabled()
        {
            var streamOut = _AudioMixerConfiguration.ActivePreset.Outputs.Where(outp => outp.SupportsAgc).FirstOrDefault();
            return streamOut != null ? streamOut.IsAgcEnabled : false;
        }

        public bool IsAnySoloChecked()
        {
            return _AudioMixerConfiguration.ActivePreset.Inputs.Any(inp => inp.Solo) || _AudioMixerConfiguration.ActivePreset.Outputs.Any(oup => oup.Solo);
        }

        /// <summary>
        /// Sets every output whose id contains "master", in any case, to the given dB level.
        /// </summary>
        public void SetMasterVolume(double v)
        {
            foreach (var op in _AudioMixerConfiguration.ActivePreset.Outputs.Where(oup => oup.Id.ToLower().Contains("master")))
            {
                op.FaderLevelDb = (float)v;
            }
        }

        /// <summary>
        /// Restores defaults on every active input and output.
        /// </summary>
        public void SetToDefaults(bool firstLaunch)
        {
            foreach (var input in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                input.RestoreDefaults(false);
            }
            foreach (var output in _AudioMixerConfiguration.ActivePreset.Outputs)
            {
                output.RestoreDefaults(false);
            }
        }

        public void OnAllowSDIEmbeddedChanged(object sender, SDIAudioEventArgs e)
        {
            AudioGroupingChanged?.Invoke(this, e);
        }

        public bool CurrentlyRecording
        {
            get { return m_CurrentlyRecording; }
            set { m_CurrentlyRecording = value; }
        }


        public double TransitionSeconds
        {
            get { return _TransitionSeconds; }
            set
            {
                _TransitionSeconds = value;
            }
        }
        public bool IsOutput1AudioConfigured { get { return _IsOutput1AudioConfigured; } set { _IsOutput1AudioConfigured = value; } }
        public bool IsOutput2AudioConfigured { get { return _IsOutput2AudioConfigured; } set { _IsOutput2AudioConfigured = value; } }

        /// <summary>
        /// These counts come from the active preset, so they change when a load resizes its lists.
        /// </summary>
        public int NumInputs
        {
            get
            {
                return _AudioMixerConfiguration.ActivePreset.Inputs.Count();
            }
        }
        public int NumIpInputs
        {
            get
            {
                return _AudioMixerConfiguration.ActivePreset.Inputs.Where(inp => inp.IsIpSource).Count();
            }
        }
        public int NumOutputs
        {
            get
            {
                return _AudioMixerConfiguration.ActivePreset.Outputs.Count();
            }
        }
        public List<string> InputNames
        {
            get
            {
                return _AudioMixerConfiguration.ActivePreset.Inputs.Select(inp => inp.DisplayName).ToList<string>();
            }
        }
        public AudioMixerConfiguration AudioMixerConfig
        {
            get
            {
                return _AudioMixerConfiguration;
            }
        }

        public static ObservableCollection<string> AuxLabels
        {
            get
            {
                return _AuxLabels;
            }
            set
            {
                _AuxLabels = value;
            }
        }
        public static bool IsRoutingEnabled
        {
            get
            {
                return _IsRoutingEnabled;
            }
        }


        public static bool AreMemPresetsEnabled
        {
            get
            {
                return _AreMemPresetsEnabled;
            }
        }

        public Dictionary<string, int> PhysicalInputVuIndices
        {
            get
            {
                return _PhysicalInputVuIndices;
            }
            set
            {
                _PhysicalInputVuIndices = value;
            }
        }
        public Dictionary<string, (double, double)> VuLookup
        {
            get
            {
                return _VuLookup;
            }
            protected set
            {
                _VuLookup = value;
            }
        }

        public InputStream ConfigDataContext
        {
            get { return _ConfigDataContext; }
            set
            {
                if (value == _ConfigDataContext) { return; }
                _ConfigDataContext = value;
                NotifyPropertyChanged("ConfigDataContext");
            }
        }

        public ExternalInputSourceController ConfigExternalInputSourceController
        {
            get { return _ConfigExternalInputSourceController; }
            set
            {
                if (value == _ConfigExternalInputSourceController) { return; }
                _ConfigExternalInputSourceController = value;
                NotifyPropertyChanged("ConfigExternalInputSourceController");
            }
        }

        public ExternalOutputSourceController ConfigExternalOutputSourceController
        {
            get { return _ConfigExternalOutputSourceController; }
            set
            {
                if (value == _ConfigExternalOutputSourceController) { return; }
                _ConfigExternalOutputSourceController = value;
                NotifyPropertyChanged("ConfigExternalOutputSourceController");
            }
        }

        public OutputStream OutputConfigDataContext
        {
            get { return _OutputConfigDataContext; }
            set
            {
                if (value == _OutputConfigDataContext) { return; }
                _OutputConfigDataContext = value;
                NotifyPropertyChanged("OutputConfigDataContext");
            }
        }

        public FrameworkElement ConfigPlacementTarget
        {
            get { return _ConfigPlacementTarget; }
            set
            {
                if (value == _ConfigPlacementTarget) { return; }
                _ConfigPlacementTarget = value;
                NotifyPropertyChanged("ConfigPlacementTarget");
            }
        }

        public bool IsConfigOpen
        {
            get { return _IsConfigOpen; }
            set
            {
                if (value == _IsConfigOpen)
                {
                    return;
                }

                _IsConfigOpen = value;
                NotifyPropertyChanged("IsConfigOpen");
            }
        }

        public bool IsOutputConfigOpen
        {
            get { return _IsOutputConfigOpen; }
            set
            {
                if (value == _IsOutputConfigOpen)
                {
                    return;
                }

                _IsOutputConfigOpen = value;
                NotifyPropertyChanged("IsOutputConfigOpen");
            }
        }

        public List<ExternalInputSourceController> ExtInputAudioSourceControllerList
        {
            get
            {
                return this.m_ExtInputAudioSourceControllerList;
            }
            set
            {
                m_ExtInputAudioSourceControllerList = value;
            }

        }

        public List<ExternalOutputSourceController> ExtOutputAudioSourceControllerList
        {
            get
            {
                return this.m_ExtOutputAudioSourceControllerList;
            }
            set
            {
                m_ExtOutputAudioSourceControllerList = value;
            }

        }

        public ColumnListSource ColumnListSource
        {
            get { return _ColumnListSource; }
            set { _ColumnListSource = value; }
        }

        public static int NumChannels
        {
            get
            {
                return _NumChannels;
            }
            set
            {
                _NumChannels = value;
            }
        }


        /// <summary>
        /// The routing pane covers at most 8 channels, matching the 8 by 8 bitmap.
        /// GetAllMappingsXML maps channels from this count up to NumChannels straight through.
        /// </summary>
        public static int NumChannelsForRoutingPane 
        { 
            get
            {
                if (_NumChannels <= 8)
                {
                    return _NumChannels;
                }
                else
                {
                    return 8;
                }
            }
        }
        /// <summary>
        /// Setting a different manager resends the latency of every input with a positive delay.
        /// </summary>
        public TeeManager TeeManager
        {
            get
            {
                return _TeeManager;
            }
            set
            {
                if (_TeeManager != value)
                {
                    _TeeManager = value;
                    SendAudioLatencyForAll();
                }
            }
        }

        /// <summary>
        /// A change notifies listeners and is logged; setting the same value does nothing.
        /// </summary>
        public bool NeedsTsdMixMinus
        {
            get
            {
                return _NeedsTsdMixMinus;
            }
            set
            {
                if(value == _NeedsTsdMixMinus)
                {
                    return;
                }

                _NeedsTsdMixMinus = value;
                this.NotifyPropertyChanged(nameof(NeedsTsdMixMinus));
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(FormattableString.Invariant($"Audiomixer Needs TSD Mix Minus: {value.ToString()}"), "STX");
            }
        }

        public MemPresetDockModel MemPresetDockModel
        {
            get
            {
                return _MemPresetDockModel;
            }
        }

        public void EnableLtc(int inputNumber)
        {
            EnableLtcRequest?.Invoke(this, Tuple.Create(inputNumber, true));
        }

        /// <summary>
        /// Draws a 320 by 180 placeholder filled with one colour, with the slot number centred in
        /// 96-point Verdana. It creates the target directory if needed and saves the image to the
        /// path.
        /// </summary>
        private void WriteThumbnail(int index, string thumbPath)
        {
            int defaultWidth = 320;
            int defaultHeight = 180;
            int size = 96;
            using (var bm = new Bitmap(defaultWidth, defaultHeight))
            using (Graphics graphics = Graphics.FromImage(bm))
            using (SolidBrush brush = new SolidBrush(System.Drawing.Color.FromArgb(56, 92, 127)))
            {
                graphics.FillRectangle(brush, 0, 0, defaultWidth, defaultHeight);
                var centerFormat = new StringFormat();
                centerFormat.LineAlignment = StringAlignment.Center;
                centerFormat.Alignment = StringAlignment.Center;
                graphics.DrawString($"{index}", new System.Drawing.Font(new System.Drawing.FontFamily("Verdana"), size), new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(29,31,31)), new RectangleF(0, 0, defaultWidth, defaultHeight), centerFormat);

                string directoryPath = Path.GetDirectoryName(thumbPath);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                bm.Save(thumbPath);
            }
        }

        /// <summary>
        /// Sets the input's audio latency on the tee manager and sends its XML; nothing happens
        /// without a manager.
        /// </summary>
        private void SendAudioLatency(int input, double latencyMillisecs)
        {
            if (TeeManager != null)
            {
                TeeManager.SetAudioFormat(new TeeSource(TeeSourceType.Input, input), latencyMillisecs);
                TeeManager.SendXml();
            }
        }

        /// <summary>
        /// Inputs with zero or negative delay are skipped, so their latency is not sent here.
        /// </summary>
        private void SendAudioLatencyForAll()
        {
            foreach (var inp in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                if (inp.AudioDelay > 0)
                {
                    SendAudioLatency(inp.Index, inp.AudioDelay);
                }
            }
        }
        /// <summary>
        /// Saves ShowTalkover and UseVideoName for every active input, plus DdrAudioDelay for
        /// inputs whose id starts with "ddr". The keys use AudioSetting_ plus the list position,
        /// and StartWatchingInputChanges reads them back by input Index. Then it ends the VU thread
        /// loop.
        /// </summary>
        private void OnTCHDExit(object sender, EventArgs e)
        {
            for (int i = 0; i < _AudioMixerConfiguration.ActivePreset.Inputs.Count; i++)
            {
                String key = "AudioSetting_" + i;
                SessionHandler.GetSessionHandler().SetAttribute("ShowTalkover", _AudioMixerConfiguration.ActivePreset.Inputs[i].ShowTalkover.ToString(), key, true);
                SessionHandler.GetSessionHandler().SetAttribute("UseVideoName", _AudioMixerConfiguration.ActivePreset.Inputs[i].UseVideoName.ToString(), key, true);

                if (_AudioMixerConfiguration.ActivePreset.Inputs[i].Id.ToLower().StartsWith("ddr"))
                {
                    SessionHandler.GetSessionHandler().SetAttribute("DdrAudioDelay", _AudioMixerConfiguration.ActivePreset.Inputs[i].DdrAudioDelay.ToString(), key, true);
                }
            }

            m_Exiting = true;
        }

        /// <summary>
        /// Clears one input's cached gains in both matrices, so the next GetInputChannelLevel
        /// recomputes them.
        /// </summary>
        private void InvalidateCacheForInput(int input)
        {
            for (int channel = 0; channel < _NumChannels; channel++)
            {
                _CachedInputChannelLevels[input, channel] = null;
                _CachedInputChannelLevelsIgnoreMute[input, channel] = null;
            }
        }

        /// <summary>
        /// Clears every cached gain; the rows follow the default preset's input count.
        /// </summary>
        private void InvalidateCache()
        {
            for (int inputIdx = 0; inputIdx < _AudioMixerConfiguration.DefaultPreset.Inputs.Count; inputIdx++)
            {
                for (int channel = 0; channel < _NumChannels; channel++)
                {
                    _CachedInputChannelLevels[inputIdx, channel] = null;
                    _CachedInputChannelLevelsIgnoreMute[inputIdx, channel] = null;
                }
            }
        }

        /// <summary>
        /// When any input flags a talk change, the whole cache is cleared, because one mic's Talk
        /// state changes the talk reduction of every other input. The flags are then reset, so this
        /// happens once per change.
        /// </summary>
        private void ProcessTalkUpdate()
        {
            if (_AudioMixerConfiguration.ActivePreset.Inputs.Any(inp => inp.ProcessTalkUpdate))
            {
                InvalidateCache();
                foreach (InputStream input in _AudioMixerConfiguration.ActivePreset.Inputs.Where(inp => inp.ProcessTalkUpdate))
                {
                    input.ProcessTalkUpdate = false;
                }
            }
        }

        /// <summary>
        /// Communication endpoint for this mixer. It answers refresh requests, tracks VU client
        /// names, and sends VU XML to those clients, dropping a client after two failed sends in a
        /// row.
        /// </summary>
        public class AudioMixer4Server : FrameWork.Communication3.CLR.CommunicationsServerInterface
        {
            /// <summary>
            /// A registered VU client and its count of consecutive failed sends.
            /// </summary>
            class VuClient
            {
                public string Name { get; set; }
                public int NumFailures { get; set; }
                public VuClient(string name)
                {
                    this.Name = name;
                    this.NumFailures = 0;
                }
            }

            private FrameWork.Communication3.CLR.Server m_server = null;
            private Components.UI.AudioMixer.AudioMixer4 m_AudioMixer4;
            private List<VuClient> m_VuClients = new List<VuClient>();
            private object m_VuClientsLockObject = new object();
            public AudioMixer4Server(AudioMixer4 par, string frameCommPoint)
            {
                m_AudioMixer4 = par;
                m_server = new FrameWork.Communication3.CLR.Server(frameCommPoint, this, true);

            }

            public bool HasVuClients
            {
                get { return m_VuClients.Count() > 0; }
            }

            /// <summary>
            /// Handles three messages. refresh resends levels and the VU merge groups.
            /// remove_vu_client drops every client with the given name. new_vu_client registers a
            /// name once and replies with the current audio list. The refresh name is compared
            /// without case; the other two exactly.
            /// </summary>
            public override void ProcessXml(FrameWork.Communication3.CLR.Xml p_msg)
            {
                XElement xml = XElement.Parse(p_msg.GetDataString());
                if (string.Equals(xml.Name.LocalName, "refresh", StringComparison.OrdinalIgnoreCase))
                {
                    m_AudioMixer4.SendAllLevels();
                    m_AudioMixer4.SendVuMergeXml();
                }
                else if (xml.Name == "remove_vu_client")
                {
                    lock (m_VuClientsLockObject)
                    {
                        // Matches are queued and removed after the loop, because the list cannot
                        // change while it is being enumerated.
                        Queue<VuClient> removeQueue = new Queue<VuClient>();
                        foreach (VuClient cl in m_VuClients)
                        {
                            var val = xml.Attribute("name");
                            if (val != null && cl.Name.Equals(val.Value))
                            {
                                removeQueue.Enqueue(cl);
                            }
                        }

                        while (removeQueue.Count > 0)
                        {
                            m_VuClients.Remove(removeQueue.Dequeue());
                        }
                    }
                }
                else if (xml.Name == "new_vu_client")
                {
                    lock (m_VuClientsLockObject)
                    {
                        bool found = false;
                        var val = xml.Attribute("name");
                        if (val != null)
                        {
                            foreach (VuClient cl in m_VuClients)
                            {
                                if (cl.Name == val.Value)
                                {
                                    found = true;
                                    break;
                                }
                            }

                            if (!found)
                            {
                                m_VuClients.Add(new VuClient(val.Value));
                            }

                            // The reply goes to the named client even when it was already
                            // registered.
                            FrameWork.Communication3.CLR.Xml msg = new FrameWork.Communication3.CLR.Xml(m_AudioMixer4.GetAudioList().ToString());
                            using (msg)
                            {
                                msg.Send(val.Value);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Sends one VU message to every registered client under the client lock. A successful
            /// send resets a client's failure count, and a client reaching two consecutive failures
            /// is removed.
            /// </summary>
            public void SendVusToClients(string cmd)
            {
                FrameWork.Communication3.CLR.Xml xml = new FrameWork.Communication3.CLR.Xml(cmd);
                using (xml)
                {
                    string data = xml.GetDataString();
                    List<VuClient> removeList = new List<VuClient>();
                    lock (m_VuClientsLockObject)
                    {
                        foreach (VuClient cl in m_VuClients)
                        {
                            if (!xml.Send(cl.Name))
                            {
                                cl.NumFailures++;
                            }
                            else
                            {
                                cl.NumFailures = 0;
                            }

                            if (cl.NumFailures > 1)
                            {
                                removeList.Add(cl);
                            }
                        }

                        foreach (VuClient rem in removeList)
                        {
                            m_VuClients.Remove(rem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One pass of the VU thread. It sleeps 20 ms and waits for the reset event. When loaded
        /// and the raw meters need a sync, it converts every input and output channel to dB and
        /// updates the streams and VuLookup. It publishes processed meters at most every 83 ms and
        /// queues XML VU messages at most every 166 ms; both go out sooner when an output drops to
        /// the floor. Each pass then sends at most one queued message.
        /// </summary>
        void ProcessMessage()
        {
            System.Threading.Thread.Sleep(20);
            _VuResetEvent.WaitOne();
            if(m_Loaded && m_VuMeters.SyncNeeded())
            {
                m_VuMeters.Sync();
                ProcessTalkUpdate();
                // Input levels are raw meter ratios multiplied by the cached gain that ignores
                // mute, then converted to dB. Channels missing from the raw data read -59.8.
                double[,] audioMixerCurrentVuLevel = new double[NumInputs, NumChannels];
                for (int inpIdx = 0; inpIdx < NumInputs; inpIdx++)
                {
                    for (int j = 0; j < NumChannels; j++)
                    {
                        if (m_VuMeters.GetData().InputCount > inpIdx && m_VuMeters.GetData().InputList[inpIdx].LevelCount > j)
                        {
                            audioMixerCurrentVuLevel[inpIdx, j] = AudioUtilities.RatioToDB(m_VuMeters.GetData().InputList[inpIdx].GetLevel(j) * GetInputChannelLevel(inpIdx, j, false));
                        }
                        else if (inpIdx < audioMixerCurrentVuLevel.GetLength(0) && j < audioMixerCurrentVuLevel.GetLength(1))
                        {
                            audioMixerCurrentVuLevel[inpIdx, j] = -59.8;
                        }
                    }
                    // The first two channels drive the input's two meters and its VuLookup entry,
                    // and physical outputs routed straight to this input get the same pair.
                    _AudioMixerConfiguration.ActivePreset.Inputs[inpIdx].Vu1Level = audioMixerCurrentVuLevel[inpIdx, 0];
                    _AudioMixerConfiguration.ActivePreset.Inputs[inpIdx].Vu2Level = audioMixerCurrentVuLevel[inpIdx, 1];

                    VuLookup[_AudioMixerConfiguration.ActivePreset.Inputs[inpIdx].Id] = (audioMixerCurrentVuLevel[inpIdx, 0], audioMixerCurrentVuLevel[inpIdx, 1]);
                    foreach (var physicalOutput in _PhysicalOutputs.Where(phyOut => phyOut.LogicalSource.Equals(_AudioMixerConfiguration.ActivePreset.Inputs[inpIdx].Id, StringComparison.OrdinalIgnoreCase)))
                    {
                        VuLookup[physicalOutput.Id] = (audioMixerCurrentVuLevel[inpIdx, 0], audioMixerCurrentVuLevel[inpIdx, 1]);
                    }

                    for (int j = 0; j < NumChannels; j++)
                    {
                        _AudioMixerConfiguration.ActivePreset.Inputs[inpIdx].GainVus[j] = audioMixerCurrentVuLevel[inpIdx, j];
                    }
                }
                

                bool mustForceVuUpdate = false;
                // Each logical output reads its levels from the first physical output it feeds or,
                // failing that, one where it is the secondary slider. Without either, every
                // channel reads -59.8.
                double[,] audioMixerOutputCurrentVuLevel = new double[NumOutputs, NumChannels];
                for (int outIdx = 0; outIdx < NumOutputs; outIdx++)
                {
                    OutputStream output = _AudioMixerConfiguration.ActivePreset.Outputs[outIdx];
                    var physicalOutputTest = _PhysicalOutputs.Where(phyOut => (GetOutputSource(phyOut) == output));
                    var modPhysicalOutput = _PhysicalOutputs.Where(phyOut => (GetSecondaryOutputSlider(phyOut) == output));

                    var physicalOutput = physicalOutputTest.FirstOrDefault();
                    if (physicalOutput == null)
                    {
                        physicalOutput = modPhysicalOutput.FirstOrDefault();
                    }

                    for (int j = 0; j < NumChannels; j++)
                    {
                        if (physicalOutput != null && m_VuMeters.GetData().OutputCount > physicalOutput.Index && m_VuMeters.GetData().OutputList[physicalOutput.Index].LevelCount > j)
                        {
                            audioMixerOutputCurrentVuLevel[outIdx, j] = AudioUtilities.RatioToDB(m_VuMeters.GetData().OutputList[physicalOutput.Index].GetLevel(j));
                        }
                        else
                        {
                            audioMixerOutputCurrentVuLevel[outIdx, j] = -59.8;
                        }
                    }

                    // A change to a level at or below -59.8 on either of the first two channels
                    // forces the throttled updates below to go out in this pass, so meters are not
                    // left showing the last level above the floor.
                    if ((_AudioMixerConfiguration.ActivePreset.Outputs[outIdx].Vu1Level != audioMixerOutputCurrentVuLevel[outIdx, 0] && -59.8 >= audioMixerOutputCurrentVuLevel[outIdx, 0])
                        || (_AudioMixerConfiguration.ActivePreset.Outputs[outIdx].Vu2Level != audioMixerOutputCurrentVuLevel[outIdx, 1] && -59.8 >= audioMixerOutputCurrentVuLevel[outIdx, 1]))
                    {
                        mustForceVuUpdate = true;
                    }

                    _AudioMixerConfiguration.ActivePreset.Outputs[outIdx].Vu1Level = audioMixerOutputCurrentVuLevel[outIdx, 0];
                    _AudioMixerConfiguration.ActivePreset.Outputs[outIdx].Vu2Level = audioMixerOutputCurrentVuLevel[outIdx, 1];

                    // For this product, the master level sets LED flags. ledCount scales the
                    // louder channel from -60 dB over an 80 dB span to 0..6 steps, clamped at 0,
                    // and the flags are bits 0 through ledCount. Example: -20 dB gives floor(40 /
                    // 80 * 6) = 3, so the flags are 1 + 2 + 4 + 8 = 15. A zero count is written at
                    // once; other counts only when the last XML VU update is over 100 ms old.
                    if (producttype == ProductType.LSF4 && string.Equals(_AudioMixerConfiguration.ActivePreset.Outputs[outIdx].Id, "master", StringComparison.OrdinalIgnoreCase))
                    {
                        int ledCount = Math.Max((int)Math.Floor((Math.Max(audioMixerOutputCurrentVuLevel[outIdx, 0], audioMixerOutputCurrentVuLevel[outIdx, 1]) - -60) / 80 * 6), 0);
                        if(ledCount == 0 || m_LastVuFc3Update.AddMilliseconds(100) < DateTime.Now)
                        {
                            int totalLedValue = 0;
                            for (int ledIter = ledCount; ledIter >= 0; ledIter--)
                            {
                                totalLedValue += (int)Math.Pow(2, ledIter);
                            }

                            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("hlc_vu_light_flags", totalLedValue);
                        }
                    }

                    // Physical outputs fed by this output that have no secondary slider are keyed
                    // in VuLookup under their own id.
                    foreach (PhysicalOutput phyConfig in physicalOutputTest)
                    {
                        if (GetSecondaryOutputSlider(phyConfig) == null)
                        {
                            VuLookup[phyConfig.Id] = (audioMixerOutputCurrentVuLevel[outIdx, 0], audioMixerOutputCurrentVuLevel[outIdx, 1]);
                        }
                    }

                    VuLookup[output.Id] = (audioMixerOutputCurrentVuLevel[outIdx, 0], audioMixerOutputCurrentVuLevel[outIdx, 1]);
                }

                // Iterate over our dictionary... note that the set of "physical" inputs as of 12/2019 are tied to the master output vu meter, not the input vu meter.. i.e. they the the utility overlay vu meter.
                foreach (var key in PhysicalInputVuIndices.Keys)
                {
                    var currentIndice = PhysicalInputVuIndices[key];
                    // Physical input meters read raw levels without any gain applied; a
                    // single-channel entry uses the left level for both sides.
                    if (currentIndice >= 0 && m_VuMeters.GetData().InputCount > currentIndice && m_VuMeters.GetData().InputList[currentIndice].LevelCount >= 1)
                    {
                        var left = AudioUtilities.RatioToDB(m_VuMeters.GetData().InputList[currentIndice].GetLevel(0));
                        double right = left;

                        if(m_VuMeters.GetData().InputList[currentIndice].LevelCount >= 2)
                        {
                            right = AudioUtilities.RatioToDB(m_VuMeters.GetData().InputList[currentIndice].GetLevel(1));
                        }

                        VuLookup[key] = (left, right);
                    }
                }

                // Processed meters are rebuilt at most every 83 ms unless forced. The lists grow
                // on first use, and entries are replaced afterwards. Levels are converted back to
                // ratios, and each input carries its IsSilent state.
                if (m_LastVuFc4Update.AddMilliseconds(83) < DateTime.Now || mustForceVuUpdate)
                {
                    do
                    {
                        vu_meters.Builder vu = m_VuMetersProcessed.GetData();
                        for (int inp = 0; inp < audioMixerCurrentVuLevel.GetLength(0); inp++)
                        {
                            vu_level.Builder newVu = new vu_level.Builder();
                            newVu.IsMuted = _AudioMixerConfiguration.ActivePreset.Inputs[inp].IsSilent;
                            for (int chan = 0; chan < NumChannels; chan++)
                            {
                                newVu.AddLevel((float)AudioUtilities.DBToRatio(audioMixerCurrentVuLevel[inp, chan]));
                            }
                            if (vu.InputCount <= inp)
                            {
                                vu.AddInput(newVu);
                            }
                            else
                            {
                                vu.SetInput(inp, newVu);
                            }
                        }
                        for (int inp = 0; inp < audioMixerOutputCurrentVuLevel.GetLength(0); inp++)
                        {
                            vu_level.Builder newVu = new vu_level.Builder();
                            for (int chan = 0; chan < NumChannels; chan++)
                            {
                                newVu.AddLevel((float)AudioUtilities.DBToRatio(audioMixerOutputCurrentVuLevel[inp, chan]));
                            }
                            if (vu.OutputCount <= inp)
                            {
                                vu.AddOutput(newVu);
                            }
                            else
                            {
                                vu.SetOutput(inp, newVu);
                            }
                        }
                    } while (!m_VuMetersProcessed.ChangedAndSync());
                    m_LastVuFc4Update = DateTime.Now;
                }

                // XML VU messages are built at most every 166 ms unless forced. A channel is
                // reported when it is above -59.8 or when its silence flag is still false, so one
                // floor value is sent after a drop and later ones are suppressed.
                if (m_LastVuFc3Update.AddMilliseconds(166) < DateTime.Now || mustForceVuUpdate)
                {

                    XElement new_xml = new XElement("vus");

                    for (int inp = 0; inp < audioMixerCurrentVuLevel.GetLength(0); inp++)
                    {
                        for (int ch = 0; ch < audioMixerCurrentVuLevel.GetLength(1); ch++)
                        {
                            if (audioMixerCurrentVuLevel[inp, ch] > -59.8 || !m_inpVuArraySilenceUpdates[inp, ch])
                            {
                                bool isMuted = this._AudioMixerConfiguration.ActivePreset.Inputs[inp].IsSilent;

                                new_xml.Add(new XElement("input_vu", new XAttribute("input", inp), new XAttribute("name", _AudioMixerConfiguration.ActivePreset.Inputs[inp].Id), new XAttribute("display_name", _AudioMixerConfiguration.ActivePreset.Inputs[inp].DisplayName), new XAttribute("channel", ch), new XAttribute("is_muted", isMuted), new XAttribute("level", audioMixerCurrentVuLevel[inp, ch])));

                                // Once the level goes above -59.8 (i.e. will be displayed as something other than -inf) we "high water mark" any subsequent updates to the list of Xml messages
                                // we send...
                                if (audioMixerCurrentVuLevel[inp, ch] > -59.8 && m_inpVuArraySilenceUpdates[inp, ch])
                                {
                                    m_inpVuArraySilenceUpdates[inp, ch] = false;
                                }
                                // Conversely, once we drop below -59.8 in whatever channel, we "low water mark" it - this is important, because it guarantees our last update
                                // actually gets to -inf.
                                else if (audioMixerCurrentVuLevel[inp, ch] <= -59.8 && !m_inpVuArraySilenceUpdates[inp, ch])
                                {
                                    m_inpVuArraySilenceUpdates[inp, ch] = true;
                                }
                            }

                        }
                    }

                    for (int op = 0; op < audioMixerOutputCurrentVuLevel.GetLength(0); op++)
                    {
                        for (int ch = 0; ch < audioMixerOutputCurrentVuLevel.GetLength(1); ch++)
                        {
                            if (audioMixerOutputCurrentVuLevel[op, ch] > -59.8 || !m_outVuArraySilenceUpdates[op, ch])
                            {
                                bool mute = this._AudioMixerConfiguration.ActivePreset.Outputs[op].IsSilent;
                                
                                new_xml.Add(new XElement("output_vu", new XAttribute("output", op), new XAttribute("name", _AudioMixerConfiguration.ActivePreset.Outputs[op].Id), new XAttribute("display_name", _AudioMixerConfiguration.ActivePreset.Outputs[op].DisplayName), new XAttribute("channel", ch), new XAttribute("is_muted", mute), new XAttribute("level", audioMixerOutputCurrentVuLevel[op, ch])));
                            }

                            // Once the level goes above -59.8 (i.e. will be displayed as something other than -inf) we "high water mark" any subsequent updates to the list of Xml messages
                            // we send...
                            if (audioMixerOutputCurrentVuLevel[op, ch] > -59.8 && m_outVuArraySilenceUpdates[op, ch])
                            {
                                m_outVuArraySilenceUpdates[op, ch] = false;
                            }
                            // Conversely, once we drop below -59.8 in whatever channel, we "low water mark" it - this is important, because it guarantees our last update
                            // actually gets to -inf.
                            else if (audioMixerOutputCurrentVuLevel[op, ch] <= -59.8 && !m_outVuArraySilenceUpdates[op, ch])
                            {
                                m_outVuArraySilenceUpdates[op, ch] = true;
                            }
                        }
                    }

                    // The master output is also reported as master_vu, with its own silence flag
                    // per channel.
                    for (int op = 0; op < audioMixerOutputCurrentVuLevel.GetLength(0); op++)
                    {
                        if (_AudioMixerConfiguration.ActivePreset.Outputs[op].Id == "master")
                        {
                            for (int ch = 0; ch < audioMixerOutputCurrentVuLevel.GetLength(1); ch++)
                            {
                                if (audioMixerOutputCurrentVuLevel[op, ch] > -59.8 || !m_masterSilenceUpdates[ch])
                                {
                                    bool mute = this._AudioMixerConfiguration.ActivePreset.Outputs[op].IsSilent;
                                    new_xml.Add(new XElement("master_vu", new XAttribute("output", op), new XAttribute("display_name", "Master"), new XAttribute("channel", ch), new XAttribute("is_muted", mute), new XAttribute("level", audioMixerOutputCurrentVuLevel[op, ch])));
                                }

                                if (audioMixerOutputCurrentVuLevel[op, ch] > -59.8 && m_masterSilenceUpdates[ch])
                                {
                                    m_masterSilenceUpdates[ch] = false;
                                }
                                else if (audioMixerOutputCurrentVuLevel[op, ch] <= -59.8 && !m_masterSilenceUpdates[ch])
                                {
                                    m_masterSilenceUpdates[ch] = true;
                                }
                            }

                        }
                    }

                    // An empty message is queued only when the previous queued message was not
                    // empty.
                    if (new_xml.Elements().Count() > 0 || !m_LastVuMessageWasEmpty)
                    {
                        lock (m_VuMessagesLockObject)
                        {
                            vuMessages.Enqueue(new_xml.ToString());
                        }
                        m_LastVuMessageWasEmpty = new_xml.Elements().Count() == 0;
                    }
                    m_LastVuFc3Update = DateTime.Now;

                }
            }
            // One queued message is sent per pass, so a backlog drains one message per wake-up.
            if (vuMessages.Count > 0)
            {
                string message = null;
                lock (m_VuMessagesLockObject)
                {
                    message = vuMessages.Dequeue();
                }

                if(!string.IsNullOrEmpty(message))
                {
                    m_AudioMixer4Server.SendVusToClients(message);
                }
            }

        }

        /// <summary>
        /// Runs ProcessMessage repeatedly until m_Exiting is set. Each pass's exceptions are
        /// logged, so one failed pass does not end the thread.
        /// </summary>
        private void SendMessagesProc()
        {
            while (!m_Exiting)
            {
                ExceptionLogger.PerformActionAndLogExceptions(() =>
                {
                    ProcessMessage();
                   
                });
            }
        }

        /// <summary>
        /// For inputs, a toggle request closes an open input config popup and otherwise opens it
        /// like a normal request. Output streams are ignored.
        /// </summary>
        private void OnRequestToggleAudioConfig(object sender, AudioConfigRequestEventArgs args)
        {
            if (args.AudioStream is InputStream)
            {
                if(IsConfigOpen)
                {
                    IsConfigOpen = false;
                    return;
                }

                OnRequestAudioConfig(null, args);
            }
        }

        /// <summary>
        /// Closes both popups, then opens the one for the stream's kind. An input gets the
        /// controllers matched by SwitcherIn and InputNum. An output gets the last output
        /// controller whose SaveName equals the lowercased output id, or none.
        /// </summary>
        private void OnRequestAudioConfig(object sender, AudioConfigRequestEventArgs args)
        {
            IsConfigOpen = false;
            IsOutputConfigOpen = false;
            if (args.AudioStream is InputStream)
            {
                ConfigDataContext = args.AudioStream as InputStream;
                int idx = (args.AudioStream as InputStream).Index;

                ConfigExternalInputSourceController = m_ExtInputAudioSourceControllerList
                    .Where(controller => controller.SwitcherIn == idx)
                    .FirstOrDefault();

                ConfigExternalOutputSourceController = m_ExtOutputAudioSourceControllerList
                    .Where(outputController => outputController.InputNum == idx)
                    .FirstOrDefault();

                ConfigPlacementTarget = args.PlacementTarget;
                IsConfigOpen = true;
            }
            if (args.AudioStream is OutputStream)
            {
                ConfigExternalOutputSourceController = null;
                OutputConfigDataContext = args.AudioStream as OutputStream;
                if (OutputConfigDataContext != null)
                {
                    for (int i = m_ExtOutputAudioSourceControllerList.Count - 1; i >= 0; i--)
                    {
                        if (m_ExtOutputAudioSourceControllerList[i].SaveName == OutputConfigDataContext.Id.ToLower())
                        {
                            ConfigExternalOutputSourceController = m_ExtOutputAudioSourceControllerList[i];
                            break;
                        }
                    }
                }

                ConfigPlacementTarget = args.PlacementTarget;
                IsOutputConfigOpen = true;
            }
        }

        /// <summary>
        /// Closes both popups before asking the view to show the hardware configuration.
        /// </summary>
        public void OpenHardwareConfig()
        {
            IsConfigOpen = false;
            IsOutputConfigOpen = false;
            if (RequestHardwareConfigPopup != null)
            {
                RequestHardwareConfigPopup.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resends every input's automation threshold when a macro threshold changes.
        /// </summary>
        private void OnMacroThresholdChanged(object sender, EventArgs args)
        {
            SendXMLCommand(GetAllThresholds());
        }

        /// <summary>
        /// Central change handler. A level change on an input first clears that input's cached
        /// gains, and every change is forwarded to AudioConfigChanged. Unless a preset load is
        /// running, level changes send mappings immediately and the rest runs on a task. Level
        /// changes also resend merge groups, VU levels and thresholds; advanced changes resend
        /// filter settings; delay changes resend that input's latency; anything else resends all
        /// levels.
        /// </summary>
        private void OnInputOrOutputChanged(object sender, AudioConfigChangedEventArgs args)
        {
            if (args.Type == AudioConfigChangedEventArgs.ChangedType.Levels && args.Stream == AudioConfigChangedEventArgs.StreamType.Input)
            {
                InvalidateCacheForInput(args.Index);
            }

            AudioConfigChanged?.Invoke(sender, args);

            if (!m_RadioSilence)
            {
                if (args.Type == AudioConfigChangedEventArgs.ChangedType.Levels)
                {
                    SendXMLCommand(GetAllMappingsXML().ToString());
                }

                System.Threading.Tasks.Task.Run(() =>
                {
                    if (args.Type == AudioConfigChangedEventArgs.ChangedType.Levels)
                    {
                        SendVuMergeXml();
                        SendXMLSwitcherVuCommand(GetAllVuLevelsXML());
                        SendXMLCommand(GetAllThresholds());
                    }
                    else if (args.Type == AudioConfigChangedEventArgs.ChangedType.AdvancedAudio)
                    {
                        SendAdvAudioSettings();
                    }
                    else if (args.Type == AudioConfigChangedEventArgs.ChangedType.Delay)
                    {
                        InputStream input = sender as InputStream;
                        if (input != null)
                        {
                            SendAudioLatency(input.Index, input.AudioDelay);
                        }
                    }
                    else
                    {
                        SendAllLevels();
                    }
                });
            }
        }

        /// <summary> Converts the specified byte array to a hexadecimal string. </summary>
        /// <param name="ba"> The byte array to convert. </param>
        /// <returns> A hexadecimal string that represents the specified byte array. </returns>
        public static string ByteArrayToString(byte[] ba)
        {
            // Writes two lowercase hex digits per byte, so {0x0A, 0xFF} becomes "0aff"; an empty
            // array gives an empty string.
            var hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }


        // Converts a hexadecimal string to a byte array
        private static byte[] StringToByteArray(string hex)
        {
            // Reads two hex digits per byte, so "0aff" becomes {0x0A, 0xFF}. An odd length makes
            // the last pair run past the end of the string and throw.
            int NumberChars = hex.Length;
            byte[] bytes = new byte[NumberChars / 2];
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }

        /// <summary>
        /// Raises PropertyChanged with the given name when anyone is subscribed.
        /// </summary>
        protected void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Returns the linear gain for one input channel, from the cache when present. The gain is
        /// the fader ratio times the channel gain ratio, times a -20 dB talk reduction when this
        /// input is not talking but some mic input is. A muted input, or a fader below -59.8 dB,
        /// gives 0 unless the input is soloed. checkMuteButton chooses whether the mute button
        /// counts and which cache is used.
        /// </summary>
        private double GetInputChannelLevel(int inputIndex, int channel, bool checkMuteButton = true)
        {
            double?[,] targetMatrix = checkMuteButton ? _CachedInputChannelLevels: _CachedInputChannelLevelsIgnoreMute;

            // Positions outside the cache give 0.0 and are not cached.
            if (inputIndex < 0 || inputIndex >= targetMatrix.GetLength(0) || channel < 0 || channel >= targetMatrix.GetLength(1))
            {
                return 0.0;
            }

            var cachedValue = targetMatrix[inputIndex, channel];

            if (cachedValue == null)
            {
                // Preset switch - make the safe assumption that one of our input sources has changed.
                if(this._AudioMixerConfiguration.ActivePreset.Inputs.Count() <= inputIndex)
                {
                    // When the active preset has fewer inputs than the cache, -59.8 is returned
                    // without caching.
                    return -59.8;
                }

                var input = this._AudioMixerConfiguration.ActivePreset.Inputs[inputIndex];
                
                double fader = input.FaderLevelDb;
                double ret = 0.0;
                bool solo = input.Solo;
                // Without the mute check, only a fader below -59.8 dB mutes; with it, the mute
                // button also counts.
                bool mute = fader < -59.8;

                if(checkMuteButton)
                {
                    mute = input.Mute || fader < -59.8;
                }


                if (!mute || solo)
                {
                    // A channel with no gain entry returns 1.0 and is not cached.
                    if (channel >= input.Gain.Count)
                    {
                        return 1.0;
                    }

                    double faderVolume = AudioUtilities.DBToRatio(fader);
                    double gainVolume = AudioUtilities.DBToRatio(input.Gain[channel]);
                    double talkReduction = 1.0;
                    // Example: if another input is a mic with Talk on, a non-talking input with a
                    // 0 dB fader and 0 dB gain gets the -20 dB ratio as its result.
                    if (!input.Talk)
                    {
                        // Check ALL inputs for talk enablement.
                        for (int idx = 0; idx < this.NumInputs; idx++)
                        {
                            InputStream in2 = this._AudioMixerConfiguration.ActivePreset.Inputs[idx];
                            if (in2.IsMic && in2.Talk)
                            {
                                talkReduction = AudioUtilities.DBToRatio(-20);
                                break;
                            }
                        }
                    }
                    ret = (faderVolume * gainVolume * talkReduction);

                }

                // Muted results are cached too, as 0.0, until a level change or a talk update
                // clears them.
                targetMatrix[inputIndex, channel] = ret;
                return ret;
            }
            else
            {
                return (double)cachedValue;
            }
        }

        /// <summary>
        /// Converts a speed to a duration as 1 / speed; a speed of 0 gives infinity.
        /// </summary>
        double ConvertSpeedToSeconds(double speed)
        {
            return 1.0 / speed;
        }

        /// <summary>
        /// Sends one group per active input that has slaves, listing the master index first and
        /// then each slave. Nothing is sent when no input has slaves.
        /// </summary>
        void SendVuMergeXml()
        {
            var mergeInputs = this._AudioMixerConfiguration.ActivePreset.Inputs.Where(inp => inp.SlaveIndicies.Count() > 0);
            if (mergeInputs.Count() > 0)
            {
                var xelement = new XElement("vu_meter_merge");
                foreach (var inp in mergeInputs)
                {
                    var xg = new XElement("group", new XElement("input", new XAttribute("no", inp.Index)),
                                                   inp.SlaveIndicies.Select(slaveIndex => new XElement("input", new XAttribute("no", slaveIndex))));
                    xelement.Add(xg);
                }

                SendXMLCommand(xelement.ToString());
            }
        }

        /// <summary>
        /// Sends mappings and VU levels. With advanced settings it also sends thresholds, filter
        /// settings and latencies; callers that only changed routing or fade pass false.
        /// </summary>
        void SendAllLevels(bool sendAdvancedSettings = true)
        {
            SendXMLCommand(GetAllMappingsXML().ToString());
            SendXMLSwitcherVuCommand(GetAllVuLevelsXML());
            if (sendAdvancedSettings)
            {
                SendXMLCommand(GetAllThresholds());
                SendAdvAudioSettings();
                SendAudioLatencyForAll();
            }
        }

        /// <summary>
        /// Builds one automation entry per input, with the threshold expressed relative to the
        /// fader: the ratio of threshold minus fader in dB. A muted fader, or one below -59.8,
        /// counts as -59.8. Example: a -30 dB threshold with a -10 dB fader sends the ratio of -20
        /// dB.
        /// </summary>
        string GetAllThresholds()
        {
            XElement ele = new XElement("audiomixer_automation");
            foreach (InputStream inp in this._AudioMixerConfiguration.ActivePreset.Inputs)
            {
                double thresh = inp.MacroData.MacroThreshold;
                int delay = inp.MacroData.DelayMs;
                double fader = inp.FaderLevelDb;
                if (inp.Mute || fader < -59.8)
                {
                    fader = -59.8;
                }

                ele.Add(new XElement("automation", new XAttribute("no", inp.Index),
                                                   new XAttribute("threshold", AudioUtilities.DBToRatio(thresh - fader)),
                                                   new XAttribute("delay_ms", delay)));
            }

            return ele.ToString();

        }

        string GetAllVuLevelsXML()
        {
            // This is used by the Audio Mixer page, and should not worry about the mute button or faders.
            ProcessTalkUpdate();
            // Each input gets chN gain and chN_mute attributes for every channel, with the gains
            // taken from the cache that ignores mute.
            var levelsElement = new XElement("levels");
            foreach (InputStream input in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                var inputElement = new XElement("input", new XAttribute("num", input.Index));
                for (int c = 0; c < NumChannels; c++)
                {
                    inputElement.Add(new XAttribute(FormattableString.Invariant($"ch{c.ToString()}"), GetInputChannelLevel(input.Index, c, false)));
                    inputElement.Add(new XAttribute(FormattableString.Invariant($"ch{c.ToString()}_mute"), input.GetIsSilent(false, true)));
                }

                levelsElement.Add(inputElement);
            }

            return levelsElement.ToString();
        }

        /// <summary>
        /// Builds the audiomixer_mappings XML: one mapping line per input channel, physical output
        /// and output channel with a positive linear level. Outputs fed by an input pass that input
        /// through channel for channel. Outputs fed by a logical output apply solo, talkback and
        /// mix-minus rules, the routing bitmap, pans, faders and fade to black. Slaves repeat their
        /// master's lines. UnmutingForFollow is cleared on every input at the end, so its faster
        /// speed applies to one build only.
        /// </summary>
        private StringBuilder GetAllMappingsXML()
        {
            List<int> talkbackInputs = new List<int>();
            bool appDesktopFound = false;
            // Collects the talk show source indices of inputs flagged for talkback, and whether
            // any talkback input is system audio. These drive the mix-minus overrides below.
            foreach (var input in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                if (input.SkypeTalkback)
                {
                    if (input.TalkShowDirectSource >= 0)
                    {
                        talkbackInputs.Add(input.TalkShowDirectSource);
                    }
                    else if (input.IsSystemAudio)
                    {
                        appDesktopFound = true;
                    }
                }
            }
            ProcessTalkUpdate();
            var str = new StringBuilder("<audiomixer_mappings>");
            // Each line names the input number and channel, the output number and channel, a
            // linear volume and a speed.
            string mapping = "\n  <mapping inputno=\"{0}\" inputchan=\"{1}\" outputno=\"{2}\" outputchan=\"{3}\" vol=\"{4}\" speed=\"{5}\" />";
            foreach (var input in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                foreach (var physicalOutput in _PhysicalOutputs)
                {
                    InputStream routing = GetInputSource(physicalOutput);
                    OutputStream output = GetOutputSource(physicalOutput);
                    OutputStream masterOrAux = GetSecondaryOutputSlider(physicalOutput);

                    if (routing != null)
                    {
                        // if this physical output is set up to receive this input channel, set that one up
                        if (input == routing)
                        {
                            for (int c = 0; c < NumChannels; c++)
                            {
                                double currentFinalChannelCoordinate = GetInputChannelLevel(input.Index, c, false);

                                if (currentFinalChannelCoordinate > 0.0)
                                {
                                    var gainCo = Framework.UI.FixedConvert.ToString(currentFinalChannelCoordinate);
                                    // The speed is twice the level when the input is unmuting for
                                    // follow, and 1000 otherwise.
                                    var upCo = Framework.UI.FixedConvert.ToString(routing.UnmutingForFollow ? currentFinalChannelCoordinate * 2.0 : 1000);


                                    str.AppendFormat(mapping, input.Index, c, physicalOutput.Index, c, gainCo, upCo);
                                    foreach (int slave_index in input.SlaveIndicies)
                                    {
                                        str.AppendFormat(mapping, slave_index, c, physicalOutput.Index, c, gainCo, upCo);

                                    }
                                }
                            }
                        }
                    }
                    // if this physical output is set up to only receive a total output channel, set for all inputs
                    else if (output != null)
                    {
                        // sOut is the output whose fader applies; a soloed output can replace it
                        // below.
                        OutputStream sOut = output;
                        bool soloOverride = physicalOutput.UsesSolo;
                        bool soloMode = false;
                        bool soloModeAllowsTalk = false;
                        // On solo-following outputs, precedence runs in order. Talkback inputs
                        // with a talk show source or system audio come first, and when any exist
                        // only they pass. Otherwise a soloed output replaces sOut. Otherwise only
                        // soloed inputs pass.
                        if (soloOverride)
                        {

                            var talkbacks = _AudioMixerConfiguration.ActivePreset.Inputs.Where(inp => (inp.SkypeTalkback && inp.IsSystemAudio) || (inp.SkypeTalkback && inp.TalkShowDirectSource >= 0));
                            var outputSolos = _AudioMixerConfiguration.ActivePreset.Outputs.Where(outp => outp.Solo);
                            var inputSolos = _AudioMixerConfiguration.ActivePreset.Inputs.Where(inp => inp.Solo);
                            if (talkbacks.Count() > 0)
                            {
                                if (!talkbacks.Contains(input))
                                {
                                    continue;
                                }
                                soloMode = true;
                            }
                            else if (outputSolos.Count() > 0)
                            {
                                sOut = outputSolos.First();
                                soloModeAllowsTalk = true;
                            }
                            else if (inputSolos.Count() > 0)
                            {
                                if (!inputSolos.Contains(input))
                                {
                                    continue;
                                }
                                soloMode = true;
                            }
                        }

                        // appDesktopSolo marks either solo mode; it skips the fade to black and
                        // changes the silence checks below.
                        bool appDesktopSolo = soloMode || soloModeAllowsTalk;
                        bool overrideWithTalkover = false;
                        // Talkover override for outputs that subtract a talk show source. When
                        // that source is among the active talkback sources, every non-talkback
                        // input is overridden; otherwise the input with that source and
                        // talkback-source inputs are. On outputs without one, talkback-source
                        // inputs are overridden outside solo mode.
                        if (physicalOutput.MinusTalkShowDirect >= 0)
                        {
                            // If any of the talkover sources is the one to be ducked on this output, let every non-talkback input through.
                            if (talkbackInputs.Exists(p => p == physicalOutput.MinusTalkShowDirect))
                            {
                                overrideWithTalkover = !input.IsTalkbackSource;
                            }
                            else
                            {
                                overrideWithTalkover = (physicalOutput.MinusTalkShowDirect == input.TalkShowDirectSource) || input.IsTalkbackSource;
                            }
                        }
                        else
                        {
                            overrideWithTalkover = input.IsTalkbackSource && !soloMode;
                        }

                        // The desktop app override has the same shape. With a system audio
                        // talkback present, every non-talkback input is overridden. Otherwise
                        // system audio inputs, talkback-source inputs and inputs following a
                        // teleconferencing app are. On other outputs, talkback-source inputs are
                        // overridden outside solo mode.
                        bool overrideWithAppDesktop = false;
                        if (physicalOutput.IsMinusDesktopAppDirect)
                        {
                            if (appDesktopFound)
                            {
                                overrideWithAppDesktop = !input.IsTalkbackSource;
                            }
                            else
                            {
                                overrideWithAppDesktop = ((physicalOutput.IsMinusDesktopAppDirect && input.IsSystemAudio) || input.IsTalkbackSource) || input.ConfigExternalInputSourceController?.FollowedSourceSelections?.Where(x => x is ExternalInputModel).Cast<ExternalInputModel>().Any(x => x.IsTeleconferencingApp) == true;
                            }
                        }
                        else
                        {
                            overrideWithAppDesktop = input.IsTalkbackSource && !soloMode;
                        }

                        // An input is skipped on this output when the talkover override applies to
                        // a talkover-subtracting output, when the desktop override applies to a
                        // mix-minus desktop output, or when both overrides apply.
                        if (!(physicalOutput.MinusTalkShowDirect >= 0 && overrideWithTalkover))
                        {
                            if (!(physicalOutput.IsMinusDesktopAppDirect && overrideWithAppDesktop && physicalOutput.MixMinusEnabled))
                            {

                                if (!(overrideWithTalkover && overrideWithAppDesktop))
                                {
                                    // The output, the input and any secondary slider must all be
                                    // audible under the current solo and mute rules.
                                    if (!sOut.GetIsSilent(soloOverride, !appDesktopSolo && (!input.IsTalkbackSource || talkbackInputs.Count <= 0)) && !input.GetIsSilent(soloOverride, applyMute: true))
                                    {
                                        if (masterOrAux == null || !masterOrAux.GetIsSilent(soloOverride, !appDesktopSolo))
                                        {
                                            // Take a look at the gain routing matrix
                                            int outputIndex = RoutingMatrixLogicalOutputs.IndexOf(sOut.Id);
                                            // The output's position in RoutingMatrixLogicalOutputs
                                            // picks the input's routing mask. Unknown outputs,
                                            // missing masks and solo mode use the default
                                            // one-to-one bitmap.
                                            UInt64 outMask = DefaultRoutingMatrix;

                                            if ((outputIndex >= 0) && (outputIndex < input.RoutingMasks.Count) && !soloMode)
                                            {
                                                outMask = input.RoutingMasks[outputIndex];
                                            }

                                            // Bit gainIdx routes input channel gainIdx % 8 to
                                            // output channel gainIdx / 8, so bit 8 routes channel
                                            // 0 to channel 1.
                                            for (int gainIdx = 0; gainIdx < 64; gainIdx++)
                                            {
                                                bool useAsPan0 = false;
                                                bool useAsPan1 = false;
                                                int gainCoord_x = gainIdx / 8;
                                                int gainCoord_y = gainIdx % 8;
                                                // Pan0 above -100 adds channel 0 to output channel 1
                                                // when channel 0 to 0 is routed (bit gainIdx - 8).
                                                // Pan1 below 100 adds channel 1 to output channel 0
                                                // when channel 1 to 1 is routed (bit gainIdx + 8).
                                                if (input.Pan0 > -100 && gainCoord_y == 0 && gainCoord_x == 1 && ((outMask >> (gainIdx - 8)) & (UInt64)1) == (UInt64)1)
                                                {
                                                    useAsPan0 = true;
                                                }
                                                if (input.Pan1 < 100 && gainCoord_y == 1 && gainCoord_x == 0 && ((outMask >> (gainIdx + 8)) & (UInt64)1) == (UInt64)1)
                                                {
                                                    useAsPan1 = true;
                                                }

                                                // Main condition for whether to send matrix coordinate - checks if the Gain Matrix Bitfield is 1, if the special Pan 0, Pan 1, or Mono (Source 0 [Left] Only, to Dest 0 [Left] Only) override applies,
                                                // and also checks against a hardcoded "non negotiable channel match" bound, which ensures we don't send values for "ghost" channels (channels that the audiomixer literally doesn't manage, and which will
                                                // rely on the defaults).
                                                if ((((outMask >> gainIdx) & (UInt64)1) == (UInt64)1 || useAsPan0 || useAsPan1) && gainCoord_x < NumChannels && gainCoord_y < NumChannels && gainCoord_x <= 8 && gainCoord_y <= 8)
                                                {
                                                    // In solo mode we don't want output stream settings taking effect on other outputs
                                                    var level1 = GetInputChannelLevel(input.Index, gainCoord_y) * AudioUtilities.DBToRatio(sOut 
                                                        == null || (soloMode && sOut.Id != "phones") ? 0 : sOut.FaderLevelDb) * AudioUtilities.DBToRatio(masterOrAux == null ||
                                                        (soloMode && masterOrAux.Id != "phones") ? 0 : masterOrAux.FaderLevelDb);
                                                    // Pans scale both the straight paths and the
                                                    // cross-feed. Example: Pan0 at -100 keeps channel 0
                                                    // on output 0 only. Pan0 at 0 sends it to both
                                                    // outputs at full level. Pan0 at 100 moves it to
                                                    // output 1 only.
                                                    if (useAsPan0)
                                                    {
                                                        level1 *= GetBalanceLevelModFromSliderValue(input.Pan0, false);

                                                    }
                                                    else if (useAsPan1)
                                                    {
                                                        level1 *= GetBalanceLevelModFromSliderValue(input.Pan1, true);
                                                    }
                                                    else if (gainCoord_y == 0 && gainCoord_x == 0)
                                                    {
                                                        level1 *= GetBalanceLevelModFromSliderValue(input.Pan0, true);

                                                    }
                                                    else if (gainCoord_y == 1 && gainCoord_x == 1)
                                                    {
                                                        level1 *= GetBalanceLevelModFromSliderValue(input.Pan1, false);
                                                    }

                                                    // Apply the fade to black value unless a solo is active.
                                                    if (!appDesktopSolo)
                                                    {
                                                        // Example: a fade to black value of 0.4 leaves 60
                                                        // percent of the level.
                                                        level1 *= (1.0 - m_FtbValue);
                                                    }

                                                    if (level1 > 0.0)
                                                    {
                                                        var gc1 = Framework.UI.FixedConvert.ToString(level1);
                                                        var up1 = Framework.UI.FixedConvert.ToString(input.UnmutingForFollow ? level1 * 2.0 : 1000);

                                                        str.AppendFormat(mapping, input.Index, gainCoord_y, physicalOutput.Index, gainCoord_x, gc1, up1);
                                                        foreach (int slave_index in input.SlaveIndicies)
                                                        {
                                                            str.AppendFormat(mapping, slave_index, gainCoord_y, physicalOutput.Index, gainCoord_x, gc1, up1);
                                                        }
                                                    }

                                                }
                                            } // Each coordinate in the Gain-to-Output bitmap

                                            // Generate updates for channels not involved in the routing matrix disambigation
                                            if (NumChannels > NumChannelsForRoutingPane)
                                            {
                                                // Channels above the routing pane's eight go
                                                // straight from input channel i to output channel i,
                                                // with faders and fade applied but no mask or pan.
                                                for (int i = NumChannelsForRoutingPane; i < NumChannels; i++)
                                                {
                                                    var level1 = GetInputChannelLevel(input.Index, i) * AudioUtilities.DBToRatio(sOut == null || (soloMode && sOut.Id != "phones") ? 0 : sOut.FaderLevelDb) * AudioUtilities.DBToRatio(masterOrAux == null || (soloMode && masterOrAux.Id != "phones") ? 0 : masterOrAux.FaderLevelDb);
                                                    if (!appDesktopSolo)
                                                    {
                                                        level1 *= (1.0 - m_FtbValue);
                                                    }

                                                    if (level1 > 0.0)
                                                    {
                                                        var gc1 = Framework.UI.FixedConvert.ToString(level1);
                                                        var up1 = Framework.UI.FixedConvert.ToString(input.UnmutingForFollow ? level1 * 2.0 : 1000);

                                                        str.AppendFormat(mapping, input.Index, i, physicalOutput.Index, i, gc1, up1);
                                                        foreach (int slave_index in input.SlaveIndicies)
                                                        {
                                                            str.AppendFormat(mapping, slave_index, i, physicalOutput.Index, i, gc1, up1);
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            foreach (var input in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                input.UnmutingForFollow = false;
            }
            str.Append("\n</audiomixer_mappings>");
            return str;
        }

        /// <summary>
        /// Balance multiplier for one side of a pan slider running from -100 to 100. Movement
        /// toward this side returns 1.0, and more than 99.9 away returns 0. Otherwise this side is
        /// cut by (1 - cos(val / 100 * pi / 2)) * 80 dB. Example: 50 for the left side gives cos(pi
        /// / 4), about 0.707, a cut of about 23.4 dB; at 0 the cut is 0 dB.
        /// </summary>
        double GetBalanceLevelModFromSliderValue(double val, bool left)
        {
            double calcRatio = Math.Cos((val / 100.0) * (Math.PI / 2));

            if((val > 0) && !left || (val < 0) & left)
            {
                return 1.0; 
            }

            if(Math.Abs(val) > 99.9)
            {
                return 0.0;
            }
            else
            {
                return AudioUtilities.DBToRatio(Math.Abs(1.0 - calcRatio) * -80);
            }
        }

        /// <summary>
        /// Reads a double or int shortcut value, otherwise 0.0; a null value or null args also post
        /// a notification.
        /// </summary>
        double GetDoubleFromArgs(ShortcutEventArgs e)
        {
            double pan0 = 0.0;
            if (e != null && e.Value != null)
            {
                // Double is all I'd expect, but might as well handle ints.
                if (e.Value.GetType() == typeof(double))
                {
                    pan0 = (double)e.Value;
                }

                if (e.Value.GetType() == typeof(int))
                {
                    pan0 = (int)e.Value;
                }
            }
            else
            {
                NotificationSystem.Instance?.AddMessage(e?.ShortcutName + " parameter is wrong type.", false, false);
            }

            return pan0;
        }
        /// <summary>
        /// Reads a bool or a parseable string; an unparsable string gives false and a null value
        /// gives null.
        /// </summary>
        private bool? GetBoolFromArgs(ShortcutEventArgs e)
        {
            bool solo = false;
            if (e != null && e.Value != null)
            {
                if (e.Value is bool)
                {
                    solo = (bool)e.Value;
                }
                if (e.Value is string)
                {
                    bool.TryParse(e.Value as string, out solo);
                }

                return solo;
            }
            return null;
        }
        /// <summary>
        /// Applies a pipe-separated list of ids as solos. If any output id is in the list, only
        /// those outputs are soloed. Otherwise matching inputs are soloed, their solo shortcut
        /// state is spoofed, and the combined solo state is published. Levels are resent if
        /// anything matched. Existing solos are not cleared here.
        /// </summary>
        private void OnAudiomixerSoloFlags(object sender, ShortcutEventArgs e)
        {
            string s = (string)e.Value;
            var newSelection = s.Split('|');
            bool foundInput = false, foundOutput = false;

            foreach (var inp in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                if (newSelection.Contains(inp.Id))
                {
                    foundInput = true;
                }
            }
            foreach (var outp in _AudioMixerConfiguration.ActivePreset.Outputs)
            {
                if (newSelection.Contains(outp.Id))
                {
                    foundOutput = true;
                }
            }

            if (foundOutput)
            {
                foreach (var output in _AudioMixerConfiguration.ActivePreset.Outputs.Where(source => newSelection.Contains(source.Id)))
                {
                    output.MultiselectActive = true;
                    output.Solo = true;
                }
            }
            else if (foundInput)
            {
                foreach (var output in _AudioMixerConfiguration.ActivePreset.Outputs.Where(source => newSelection.Contains(source.Id)))
                {
                    output.MultiselectActive = true;
                    output.Solo = true;
                    SetStateAndSpoof(output.Id.ToLower() + "_solo", (object)output.Solo);
                }


                for (int i = 0; i < _AudioMixerConfiguration.ActivePreset.Inputs.Count(); i++)
                {
                    InputStream input = _AudioMixerConfiguration.ActivePreset.Inputs[i];
                    if (newSelection.Contains(input.Id))
                    {
                        input.MultiselectActive = true;
                        input.Solo = true;
                        SetStateAndSpoof(input.Id.ToLower() + "_solo", (object)input.Solo);
                    }
                }
                SendSoloFlaggedState();
            }

            if (foundInput | foundOutput)
            {
                SendAllLevels(false);
            }
        }

        /// <summary>
        /// Publishes the audiomixer_solo state as soloed input ids then output ids joined by |, for
        /// example "input1|master"; it is empty when nothing is soloed.
        /// </summary>
        void SendSoloFlaggedState()
        {
            StringBuilder state = new StringBuilder();
            foreach (InputStream input in _AudioMixerConfiguration.ActivePreset.Inputs)
            {
                if (input.Solo)
                {
                    state.Append(state.Length == 0 ? input.Id : "|" + input.Id);
                }
            }
            foreach (OutputStream output in _AudioMixerConfiguration.ActivePreset.Outputs)
            {
                if (output.Solo)
                {
                    state.Append(state.Length == 0 ? output.Id : "|" + output.Id);
                }
            }
            m_Shortcuts.SetState("audiomixer_solo", (object)state.ToString());
        }

        /// <summary>
        /// Subscribes to the audiomixer_solo shortcut and to changes of main_ftb_value.
        /// </summary>
        public void AttachHandlersToShortcuts()
        {
            Components.UI.Shortcuts.Shortcuts m_Shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            m_Shortcuts.AttachToShortcut("audiomixer_solo", new EventHandler<ShortcutEventArgs>(OnAudiomixerSoloFlags));
            m_Shortcuts.AttachToStateChange("main_ftb_value", new EventHandler<FeedbackEventArgs>(OnFtbValueChanged));
        }

        /// <summary>
        /// Sets a shortcut state and, when SetState returns true and no preset load is running,
        /// forwards it to macros. Returns whether it forwarded.
        /// </summary>
        public bool SetStateAndSpoof(string shortcut, object state_value)
        {
            if (m_Shortcuts.SetState(shortcut, state_value) && !m_RadioSilence)
            {
                m_Shortcuts.SendShortcutToMacro(shortcut, state_value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends to the "audiomixer" destination; returns false when none is configured or the send
        /// fails.
        /// </summary>
        bool SendXMLCommand(string cmd)
        {
            Xml xml = new Xml(cmd);
            bool result = false;
            using (xml)
            {
                if (_CommandServers.ContainsKey("audiomixer"))
                {
                    result = xml.Send(_CommandServers["audiomixer"]);
                }
            }
            return result;
        }

        /// <summary>
        /// Sends to the "hardware" destination when one is configured.
        /// </summary>
        void SendXMLHardwareCommand(string cmd)
        {
            Xml xml = new Xml(cmd);
            using (xml)
            {
                if (_CommandServers.ContainsKey("hardware"))
                {
                    xml.Send(_CommandServers["hardware"]);
                }
            }
        }

        /// <summary>
        /// Sends to the "switcher_vu" destination; returns false when none is configured.
        /// </summary>
        bool SendXMLSwitcherVuCommand(string cmd)
        {
            Xml xml = new Xml(cmd);
            bool result = false;
            using (xml)
            {
                string xmlString = xml.GetDataString();
                if (_CommandServers.ContainsKey("switcher_vu"))
                {
                    result = xml.Send(_CommandServers["switcher_vu"]);
                }
            }
            return result;
        }

        /// <summary>
        /// Ignores non-double values. The endpoints 0 and 1 are always applied; other values only
        /// when they differ by 0.05 or more from the last applied one. Example: from 0.30, 0.33 is
        /// ignored and 0.36 is applied.
        /// </summary>
        private void OnFtbValueChanged(object sender, FeedbackEventArgs e)
        {
            if (!(e.Value is double))
            {
                return;
            }
            if ((((double)e.Value == 0.0) || ((double)e.Value == 1.0)) || (Math.Abs(m_FtbValue - (double)e.Value) >= .05))
            {
                m_FtbValue = (double)e.Value;
                SendAllLevels(false);
            }
        }
        #region MemPreset

        /// <summary>
        /// Gets the Acceptable plugin tag names.
        /// </summary>
        /// <value>
        /// The Acceptable plugin tag names.
        /// </value>
        public string[] AcceptableTags
        {
            // Only the audiomixer tag is accepted.
            get
            {
                return new[] { "audiomixer" };
            }
        }



        /// <summary>
        /// Gets a value indicating whether this instance is preset().
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is preset(); otherwise, <c>false</c>.
        /// </value>
        public bool IsPresetXml
        {
            // Reports false in every case.
            get
            {
                return false;
            }
        }
        #endregion

    }
}
