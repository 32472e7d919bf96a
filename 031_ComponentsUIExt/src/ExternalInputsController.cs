/*
 * Holds the data types for external inputs and two controllers: one edits shared input routing
 * state and one manages a headphone output. NetworkInputControl edits a shared "Network.inputs_ui"
 * record that maps switcher and mixer input slots to hardware inputs or URL sources, along with
 * per-slot delay and NDI monitor settings. Each of its writes repeats until ChangedAndSync reports
 * success. ExternalOutputPhoneController chooses an audio output to act as headphones, points it
 * at a fixed frame destination and sets its gain from a dB volume. When the audio control module
 * setting is "true", it also sends XML commands that route the selected switcher input there.
 * Headphone selection and volume are stored in session attributes and recalled when the controller
 * is built, and settings-change work is queued on the WPF dispatcher and dropped after disposal.
 */
using Components.UI.Services;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.VideoControls;
using FrameWork.Communication3.CLR;
using Framework.UI.Video;
using Framework.UI.Video.External;
using FrameWork.Versions.CLR;
using FrameWork.Versions.Base.CLR;
using System;
using System.ComponentModel;
using System.Windows;
using FrameWork.Communication4.CLR;
using FrameWork.Data.Network;
using FrameWork.Data.RemoteSource;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.Config;
using FrameWork.Win32Utilities;

using Modules2.Replay.WPF;
namespace Components.UI.Ext
{
    /// <summary>
    /// Value type holding the saved settings of one external input; the comments on fileValue and
    /// urlValue say which fields each kind of source uses.
    /// </summary>
    public struct SerializedObject
    {
        private string idValue;
        private string fileValue; // for movies and matte files
        private int flowicsOverlayForIndValue;
        private string urlValue; // For HTML and camera ip address
        private int htmlScaleValue;
        private int htmlWidthValue;
        private int htmlHeightValue;
        private bool htmlIsPortraitValue;
        private InputSourceType sourceTypeValue;
        private ExternalInputSourceController.ExtInModelType modelTypeValue;
        private int mappingIndexValue;
        private string extInFormatNameValue;
        private string alphaValue;

        public SerializedObject()
        {
            idValue = null;
            fileValue = null;
            urlValue = null;
            htmlScaleValue = 0;
            htmlWidthValue = 0;
            htmlHeightValue = 0;
            htmlIsPortraitValue = false;
            sourceTypeValue = InputSourceType.None;
            modelTypeValue = ExternalInputSourceController.ExtInModelType.Video;
            mappingIndexValue = 0;
            extInFormatNameValue = null;
            alphaValue = null;
            // Only this field starts at a non-zero value; default(SerializedObject) and array
            // elements skip this constructor, so there it reads 0 rather than -1.
            flowicsOverlayForIndValue = -1;
        }
        public string Name { readonly get => idValue; set => idValue = value; }
        public string FilePath { readonly get => fileValue; set => fileValue = value; }
        public int IsFlowicsOverlayForInd { readonly get => flowicsOverlayForIndValue; set => flowicsOverlayForIndValue = value; }
        public string Url { readonly get => urlValue; set => urlValue = value; }
        public int HtmlScale { readonly get => htmlScaleValue; set => htmlScaleValue = value; }
        public int HtmlWidth { readonly get => htmlWidthValue; set => htmlWidthValue = value; }
        public int HtmlHeight { readonly get => htmlHeightValue; set => htmlHeightValue = value; }
        public bool HtmlIsPortrait { readonly get => htmlIsPortraitValue; set => htmlIsPortraitValue = value; }
        public InputSourceType SrcType { readonly get => sourceTypeValue; set => sourceTypeValue = value; }
        public ExternalInputSourceController.ExtInModelType ModelType { readonly get => modelTypeValue; set => modelTypeValue = value; }
        public int MappingIndex { readonly get => mappingIndexValue; set => mappingIndexValue = value; }
        public string FormatName { readonly get => extInFormatNameValue; set => extInFormatNameValue = value; }
        public string AlphaInputName { readonly get => alphaValue; set => alphaValue = value; }
    }
    /// <summary>
    /// Event data for a newly seen NDI source; both values are set once, through the constructor.
    /// </summary>
    public class NDISourceAppearedArgs : EventArgs
    {
        public NDISourceAppearedArgs(string name, NDISourceModel source)
        {
            Name = name;
            Source = source;
        }
        public string Name { get; private set; }
        public NDISourceModel Source { get; private set; }
    }
    /// <summary>
    /// Event data whose source record the raiser sets after construction.
    /// </summary>
    public class NDISourceOfflineArgs : EventArgs
    {
        public identify_sources.Types.source_type Source { get; set; }
    }
    public class ExternalInputSourceControllerArgs : EventArgs
    {
        public ExternalInputSourceController ExternalInputSourceController { get; set; }
    }
    /// <summary>
    /// Typed access to the non-blocking "Network.inputs_ui" state; every setter writes into
    /// GetData() and commits through ChangedAndSync.
    /// </summary>
    public class NetworkInputControl : StateDataNonblocking<inputs_ui.Builder>
    {
        /// <summary>
        /// When set, replaces the generated "Video In N" or "Audio In N" InputId of every mapping
        /// this instance writes.
        /// </summary>
        private readonly string m_inputID;

        public NetworkInputControl(string inputID = null) : base("Network.inputs_ui", inputs_ui.CreateBuilder())
        {
            m_inputID = inputID;
        }

        /// <summary>
        /// Negative inputs are ignored; for input 3 with one destination present, the loop adds
        /// three default entries so index 3 exists, and then the delay is set at that index.
        /// </summary>
        public void SetSwitcherInputLatency(int input, float delay)
        {
            if (input < 0)
                return;
            inputs_ui.Types.destination_type.Builder builder = inputs_ui.Types.destination_type.CreateBuilder();
            builder.Delay = delay;
            while (input >= GetData().SwitcherDestinationsCount)
                GetData().AddSwitcherDestinations(inputs_ui.Types.destination_type.DefaultInstance);
            // Padding happens once, but the set is repeated until ChangedAndSync reports the
            // change went through.
            do
                GetData().SetSwitcherDestinations(input, builder);
            while (!ChangedAndSync());
        }

        /// <summary>
        /// Same as SetSwitcherInputLatency, but for the mixer destination list.
        /// </summary>
        public void SetMixerInputLatency(int input, float delay)
        {
            if (input < 0)
                return;
            inputs_ui.Types.destination_type.Builder builder = inputs_ui.Types.destination_type.CreateBuilder();
            builder.Delay = delay;
            while (input >= GetData().MixerDestinationsCount)
                GetData().AddMixerDestinations(inputs_ui.Types.destination_type.DefaultInstance);
            do
                GetData().SetMixerDestinations(input, builder);
            while (!ChangedAndSync());
        }

        /// <summary>
        /// Syncs first so the read sees the latest shared state; the value is read with no retry.
        /// </summary>
        private T SyncBlock<T>(Func<T> action)
        {
            Sync();
            return action.Invoke();
        }

        /// <summary>
        /// A null action does nothing; otherwise the action is re-run until ChangedAndSync
        /// succeeds, so it must read GetData() afresh on each pass rather than keep values from an
        /// earlier pass.
        /// </summary>
        private void SyncWriteBlock(Action action)
        {
            if (action == null) return;

            do
            {
                action.Invoke();
            }
            while (!ChangedAndSync());
        }

        /// <summary>
        /// Copies the existing mapping to a builder and changes only the mode, so type, address and
        /// InputId stay as they were; this does not add entries for a slot that does not exist yet.
        /// </summary>
        public void SetNdiMonitorMode(int switcher_input, inputs_ui.Types.source_type.Types.e_mode mode)
        {
            SyncWriteBlock(() =>
            {
                inputs_ui.Types.source_type.Builder builder = GetData().GetSwitcherMapping(switcher_input).ToBuilder();
                builder.NdiMonitorMode = mode;
                GetData().SetSwitcherMapping(switcher_input, builder);
            });
        }
    
        public void SetNdiMonitorEnabled(int switcher_input, bool enabled)
        {
            SyncWriteBlock(() =>
            {
                inputs_ui.Types.source_type.Builder builder = GetData().GetSwitcherMapping(switcher_input).ToBuilder();
                builder.NdiMonitorEnabled = enabled;
                GetData().SetSwitcherMapping(switcher_input, builder);
            });
        }

        /// <summary>
        /// A slot beyond the mapping list reads as enabled; with two mappings, input 5 returns
        /// true.
        /// </summary>
        public bool GetNdiMonitorEnabled(int switcher_input)
        {
            return SyncBlock(() => { 
                return switcher_input >= GetData().SwitcherMappingCount 
                    || GetData().GetSwitcherMapping(switcher_input).NdiMonitorEnabled; });
        }

        /// <summary>
        /// A slot beyond the mapping list reads as green, which is also the mode a newly created
        /// mapping takes from SetSwitcherInputSource.
        /// </summary>
        public inputs_ui.Types.source_type.Types.e_mode GetNdiMonitorMode(int switcher_input)
        {
            return SyncBlock(() => {
                return switcher_input >= GetData().SwitcherMappingCount
                    ? inputs_ui.Types.source_type.Types.e_mode.green
                    : GetData().GetSwitcherMapping(switcher_input).NdiMonitorMode;
            });
        }

        /// <summary>
        /// LocalHardwareInNumber is 1-based, and 0 or less means a network source; the mapping is
        /// rebuilt from scratch, keeping only the monitor settings.
        /// </summary>
        public void SetSwitcherInputSource(int switcher_input, NDISourceModel source)
        {
            if (switcher_input < 0)
                return;
            inputs_ui.Types.source_type.Builder builder = inputs_ui.Types.source_type.CreateBuilder();
            builder.Online = true;
            // Reads the current monitor settings before the slot is replaced, so choosing a new
            // source does not reset them.
            builder.NdiMonitorEnabled = GetNdiMonitorEnabled(switcher_input);
            builder.NdiMonitorMode = GetNdiMonitorMode(switcher_input);
            if (source.LocalHardwareInNumber > 0)
            {
                builder.Type = inputs_ui.Types.source_type.Types.e_type.HW;
                // Converts to the 0-based hardware index: hardware input number 2 becomes HwIndex
                // 1.
                builder.HwIndex = source.LocalHardwareInNumber - 1;
            }
            else
            {
                builder.Type = inputs_ui.Types.source_type.Types.e_type.URL;
                builder.IpAddress = source.URL;
                // MachineName is filled only for SERVER sources; every other type gets an empty
                // string.
                builder.MachineName = source.Type == TypeEnum.SERVER ? source.Name : string.Empty;
                // Labels are 1-based, so switcher input 0 becomes "Video In 1"; in this overload
                // only URL mappings get an InputId.
                builder.InputId = !string.IsNullOrEmpty(m_inputID) ? m_inputID : "Video In " + (switcher_input + 1);
            }

            // Pads with default mappings up to the target index before the retried set, in the
            // same way as the latency setters.
            while (switcher_input >= GetData().SwitcherMappingCount)
                GetData().AddSwitcherMapping(inputs_ui.Types.source_type.DefaultInstance);
            do
                GetData().SetSwitcherMapping(switcher_input, builder);
            while (!ChangedAndSync());
        }

        /// <summary>
        /// Unlike the model overload, inIndex is used as an already 0-based hardware index, and
        /// InputId is set for hardware too.
        /// </summary>
        public void SetSwitcherInputSource(int switcher_input, int inIndex)
        {
            if (switcher_input < 0)
                return;
            inputs_ui.Types.source_type.Builder builder = inputs_ui.Types.source_type.CreateBuilder();
            builder.Type = inputs_ui.Types.source_type.Types.e_type.HW;
            builder.HwIndex = inIndex;
            builder.Online = true;
            builder.InputId = !string.IsNullOrEmpty(m_inputID) ? m_inputID : "Video In " + (switcher_input + 1);
            builder.NdiMonitorEnabled = GetNdiMonitorEnabled(switcher_input);
            builder.NdiMonitorMode = GetNdiMonitorMode(switcher_input);

            while (switcher_input >= GetData().SwitcherMappingCount)
                GetData().AddSwitcherMapping(inputs_ui.Types.source_type.DefaultInstance);
            do
                GetData().SetSwitcherMapping(switcher_input, builder);
            while (!ChangedAndSync());
        }

        /// <summary>
        /// Mixer counterpart of SetSwitcherInputSource; both monitor getters read the switcher
        /// mapping list, so the values come from the switcher slot with the same index.
        /// </summary>
        public void SetMixerInputSource(int input, NDISourceModel source)
        {
            if (input < 0)
                return;
            inputs_ui.Types.source_type.Builder builder = inputs_ui.Types.source_type.CreateBuilder();
            builder.Online = true;
            builder.NdiMonitorEnabled = GetNdiMonitorEnabled(input);
            builder.NdiMonitorMode = GetNdiMonitorMode(input);

            if (source.LocalHardwareInNumber > 0)
            {
                builder.Type = inputs_ui.Types.source_type.Types.e_type.HW;
                builder.HwIndex = source.LocalHardwareInNumber - 1;
            }
            else
            {
                builder.Type = inputs_ui.Types.source_type.Types.e_type.URL;
                builder.IpAddress = source.URL;
                builder.MachineName = source.Type == TypeEnum.PLATFORM ? source.Name : string.Empty;
                builder.MachineName = source.Type == TypeEnum.SERVER && !source.IsFollow ? source.Name : string.Empty;
                // Mixer labels use "Audio In" with the same 1-based numbering, so input 0 becomes
                // "Audio In 1".
                builder.InputId = !string.IsNullOrEmpty(m_inputID) ? m_inputID : "Audio In " + (input + 1);
            }

            while (input >= GetData().MixerMappingCount)
                GetData().AddMixerMapping(inputs_ui.Types.source_type.DefaultInstance);
            do
                GetData().SetMixerMapping(input, builder);
            while (!ChangedAndSync());
        }

        /// <summary>
        /// Mixer hardware overload: InIndex goes straight into HwIndex with no shift.
        /// </summary>
        public void SetMixerInputSource(int input, int InIndex)
        {
            if (input < 0)
                return;
            inputs_ui.Types.source_type.Builder builder = inputs_ui.Types.source_type.CreateBuilder();
            builder.Type = inputs_ui.Types.source_type.Types.e_type.HW;
            builder.HwIndex = InIndex;
            builder.Online = true;
            builder.InputId = !string.IsNullOrEmpty(m_inputID) ? m_inputID : "Audio In " + (input + 1);
            builder.NdiMonitorEnabled = GetNdiMonitorEnabled(input);
            builder.NdiMonitorMode = GetNdiMonitorMode(input);

            while (input >= GetData().MixerMappingCount)
                GetData().AddMixerMapping(inputs_ui.Types.source_type.DefaultInstance);
            do
                GetData().SetMixerMapping(input, builder);
            while (!ChangedAndSync());
        }
    }

    /// <summary>
    /// Chooses one audio output as the headphones, routes the fixed destination to it, and keeps
    /// its gain and the routed switcher input in step with two bindable properties.
    /// </summary>
    public class ExternalOutputPhoneController : IXmlMessageReceiver, INotifyPropertyChanged, IDisposable
    {
        private AudioOutput m_phonesOutput;
        /// <summary>
        /// Written to the Fc3Destination of the chosen output and used as the name attribute in the
        /// XML add and remove commands.
        /// </summary>
        private static readonly string _ExtOutAudioDestStr = "extout|default|audio:frame";
        private static readonly string _XmlCmdSvrName = "audio_control:command";

        private static float _DefaultOutputGaindB = 0.0f;
        /// <summary>
        /// Created once by the static constructor and shared by every instance; each instance
        /// subscribes to its DataChanged and edits its outputs.
        /// </summary>
        private static OutputSettings _ExtOutputSettings = null;

        private string _FC3DestName = string.Empty;
        private string _XmlServerName = string.Empty;

        private IExtApp _App = null;
        /// <summary>
        /// Read once per instance; only the exact string "true" turns on XML routing.
        /// </summary>
        private bool _using_audio_ctrl_module = FrameWork.Versions.CLR.Access.Setting("/features/using_audio_control_module").Equals("true");
        private int _HeadPhoneAudioSelection = 0;
        public const double DB_DEFAULT = 0.0;
        private double _HeadPhoneVolume = 0.0;
        private bool _HeadPhoneNotificationSent = false;
        private XmlCommunicationServer _XmlServer;
        private bool _Disposed;

        static ExternalOutputPhoneController()
        {
            if (_ExtOutputSettings == null)
                _ExtOutputSettings = new OutputSettings("ext.output");
        }

        /// <summary>
        /// Class for desinging outputs for use with headphone and/or video converter audio selecting.
        /// </summary>
        /// <param name="extAap">Pass Ext app or set to null to be determined automatically from current application</param>
        public ExternalOutputPhoneController(IExtApp extAap = null)
        {
            // A null argument falls back to the running application, cast to IExtApp.
            if (extAap == null)
            {
                _App = Application.Current as IExtApp;
            }
            else
            {
                _App = extAap;
            }

            _FC3DestName = _ExtOutAudioDestStr;
            _XmlServerName = _using_audio_ctrl_module ? _XmlCmdSvrName : string.Empty;

            if (_ExtOutputSettings != null)
            {
                // Subscribes first, then runs the handler once so the destination and routing are
                // queued at startup as well as on later changes.
                _ExtOutputSettings.DataChanged += OnExtOutputSettingsDataChanged;
                OnExtOutputSettingsDataChanged(_ExtOutputSettings, EventArgs.Empty);
            }

            if (!string.IsNullOrEmpty(_XmlServerName) && _using_audio_ctrl_module)
            {
                // The XML server exists only when the module is in use, and SendAudioRouting uses
                // it only under the same flag.
                _XmlServer = new XmlCommunicationServer(this, "UI|audio_control:response", false);
            }

            // Recall session settings for headphones
            string hsel = SessionHandler.GetSessionHandler().GetAttribute("HeadPhonesSelection");
            if (!string.IsNullOrEmpty(hsel))
            {
                // Goes through the property, so a stored value other than 0 also sends routing;
                // int.Parse throws on a stored value that is not a whole number.
                HeadPhoneAudioSelection = int.Parse(hsel);
            }
            string hdb = SessionHandler.GetSessionHandler().GetAttribute("HeadPhonesVolumedB");
            if (!string.IsNullOrEmpty(hdb))
            {
                HeadPhoneVolume = double.Parse(hdb);
            }
            // The volume setter acts only on a change from 0.0, so with no stored value or a
            // stored "0" the gain is applied here; a stored "-6" has already been applied through
            // the setter.
            if (HeadPhoneVolume == 0.0)
            {
                SetExtOutAudioLevels();
            }
        }

        /// <summary>
        /// Runs on whatever thread raises DataChanged, so the work is queued on the UI dispatcher
        /// and skipped when there is no application or the dispatcher is shutting down.
        /// </summary>
        private void OnExtOutputSettingsDataChanged(object sender, EventArgs e)
        {
            if (Application.Current != null && Application.Current.Dispatcher != null && !Application.Current.Dispatcher.HasShutdownStarted)
            {
                try
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The queued action can run after Dispose, so it checks the flag itself.
                        if (_Disposed)
                            return;
                        SetExtOutputFC3Destination();
                        SendAudioRouting();
                    }));
                }
                catch (TaskCanceledException)
                {
                }
            }
        }

        #region Interface
        /// <summary>
        /// Changing the value notifies bindings, then sends routing, which also saves the value to
        /// the session; setting the same value does nothing.
        /// </summary>
        public int HeadPhoneAudioSelection
        {
            get { return _HeadPhoneAudioSelection;  }
            set
            {
                if (value != _HeadPhoneAudioSelection)
                {
                    _HeadPhoneAudioSelection = value;
                    NotifyPropertyChanged("HeadPhoneAudioSelection");
                    SendAudioRouting();
                }
            }
        }

        /// <summary>
        /// Changing the value notifies bindings and reapplies the gain, which also saves the value
        /// to the session.
        /// </summary>
        public double HeadPhoneVolume
        {
            get { return _HeadPhoneVolume; }
            set
            {
                if (value != _HeadPhoneVolume)
                {
                    _HeadPhoneVolume = value;
                    NotifyPropertyChanged("HeadPhoneVolume");
                    SetExtOutAudioLevels();
                }
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Finds the headphone output on first use and caches it; the order is the configured
        /// device, then the default device if the setting allows it, then onboard Realtek speakers,
        /// then any "(Default)" output.
        /// </summary>
        private AudioOutput MoboPhonesOutput
        {
            get
            {
                if (m_phonesOutput == null)
                {
                    string phonesDevice = FrameWork.Versions.CLR.Access.Setting("/audio/phones_device");
                    string phonesDeviceLevel = FrameWork.Versions.CLR.Access.Setting("/audio/phones_device_level");
                    string useDefaultPhones = FrameWork.Versions.CLR.Access.Setting("/audio/use_default_device_as_phones");
                    // Level falls back to 10 when the setting is empty; a value that is not a
                    // number leaves 0, because TryParse writes 0 when it fails.
                    int phonesDeviceLevelInt = 10;
                    if (!string.IsNullOrEmpty(phonesDeviceLevel))
                        int.TryParse(phonesDeviceLevel, out phonesDeviceLevelInt);
                    if (!string.IsNullOrEmpty(phonesDevice))
                    {
                        // The setting is split on '|' into lowercase parts, and an output matches
                        // when its lowercase name contains all of them; "usb|headset" matches
                        // "Speakers (USB Headset)".
                        string[] parsedPhonesDevice = phonesDevice.ToLower().Split('|');
                        if (parsedPhonesDevice.Length > 0)
                        {
                            //find all matching devices with strings in parsed phones devicename

                            foreach (AudioOutput item in _ExtOutputSettings.AudioOutputs)
                            {
                                if (parsedPhonesDevice.All(item.Name.ToLower().Contains))
                                {
                                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("Using {0} as phones_device: {1} Level: {2}", item.Name, phonesDevice, phonesDeviceLevelInt), "CUIEXT");
                                    item.WindowsDeviceLevel = phonesDeviceLevelInt;
                                    m_phonesOutput = item;
                                    return item;
                                }
                            }

                        }

                        // Warns once per instance, and not at all for the two excluded product
                        // types.
                        if (FrameWork.Versions.CLR.Access.ProductType() != ProductType.KALYPSO &&
                            FrameWork.Versions.CLR.Access.ProductType() != ProductType.HERMES &&
                            !_HeadPhoneNotificationSent)
                        {
                            NotificationSystem.Instance.AddMessage("Headphones device " + phonesDevice + " not found", false, false);
                            _HeadPhoneNotificationSent = true;
                        }
                        // A configured device that is not found does not fall back to the other
                        // searches, and since nothing is cached the search runs again on the next
                        // access.
                        return null;
                    }
                    else if (!string.IsNullOrEmpty(useDefaultPhones) && bool.Parse(useDefaultPhones))
                    {
                        foreach (AudioOutput item in _ExtOutputSettings.AudioOutputs)
                        {
                            // Takes the first default output whose name does not contain "asio";
                            // bool.Parse throws if the setting is not "true" or "false".
                            if (item.Name.Contains("(Default)") && !item.Name.ToLower().Contains("asio"))
                            {
                                m_phonesOutput = item;
                                return item;
                            }
                        }
                    }

                    // If we don't have a specific phone output defined, or it is not found, try and find a onboard one.
                    foreach (AudioOutput item in _ExtOutputSettings.AudioOutputs)
                    {
                        if (item.Name.Contains("Realtek High Definition Audio") && item.Name.Contains("Speakers"))
                        {
                            m_phonesOutput = item;
                            return item;
                        }
                    }

                    // Use default otherwise
                    foreach (AudioOutput item in _ExtOutputSettings.AudioOutputs)
                    {
                        if (item.Name.Contains("(Default)"))
                        {
                            m_phonesOutput = item;
                            return item;
                        }
                    }

                    // Caching null means the next access searches again, so an output that appears
                    // later can still be found.
                    m_phonesOutput = null;
                }

                return m_phonesOutput;
            }
        }

        /// <summary>
        /// Gain is the volume plus a 0 dB offset, so -6.0 gives -6f; the write repeats inside the
        /// change block until the owner syncs, and the volume is saved even when no output is
        /// found.
        /// </summary>
        private void SetExtOutAudioLevels()
        {
            using(var lockContext = new RootViewModel.ChangeBlock(_ExtOutputSettings))
                do
                {
                    if (MoboPhonesOutput != null)
                        MoboPhonesOutput.AudioGainDb = (float)HeadPhoneVolume + _DefaultOutputGaindB;
                } while (!_ExtOutputSettings.Owner.ChangedAndSync(lockContext));

            SessionHandler.GetSessionHandler().SetAttribute("HeadPhonesVolumedB", HeadPhoneVolume.ToString(), true);
        }

        /// <summary>
        /// Sends the routing and saves the selection; an index outside 0 to NumSwitcherInputs - 1
        /// returns early and is not saved.
        /// </summary>
        private void SendAudioRouting()
        {
            int index = HeadPhoneAudioSelection;
            if (index < 0 || index >= _App.NumSwitcherInputs)
                return;

           // Removes the destination and then adds it again with in and out both set to the
           // selection, so selection 2 sends in="2" out="2"; without the module only the session
           // value changes.
           if (_using_audio_ctrl_module)
           {
               //Get rid of existing scale audio commands
               XElement xmlMessage = new XElement("audio_update");
               xmlMessage.Add(new XElement("audio", new XElement("remove_destination", new XAttribute("name", _FC3DestName))));
               _XmlServer.Send(_XmlServerName, false, xmlMessage.ToString());

               //Add new scale audio commands
               xmlMessage = new XElement("audio_update");
               xmlMessage.Add(new XElement("audio", new XElement("add_destination", new XAttribute("name", _FC3DestName), new XAttribute("in", index), new XAttribute("out", index))));
               _XmlServer.Send(_XmlServerName, false, xmlMessage.ToString());
           }

            SessionHandler.GetSessionHandler().SetAttribute("HeadPhonesSelection", index.ToString(), true);
        }

        /// <summary>
        /// Leaves the destination on the headphone output alone and clears it from every other
        /// output; if no headphone output is found, it is cleared from all of them.
        /// </summary>
        private void SetExtOutputFC3Destination()
        {
            using(var ctx = new RootViewModel.ChangeBlock(_ExtOutputSettings))
                do
                {
                    foreach (AudioOutput item in _ExtOutputSettings.AudioOutputs)
                    {
                        if (item == MoboPhonesOutput)
                        {
                            // Uses Contains, so a value that already includes the name is kept as
                            // it is.
                            if (!item.Fc3Destination.Contains(_FC3DestName))
                                item.Fc3Destination = _FC3DestName;
                        }
                        else
                        {
                            if (item.Fc3Destination.Contains(_FC3DestName))
                                item.Fc3Destination = string.Empty;
                        }
                    }
                } while (!_ExtOutputSettings.Owner.ChangedAndSync(ctx));
        }
        #endregion

        /// <summary>
        /// This class doesn't require XML now but the interface class requires a receiver
        /// </summary>
        /// <param name="xml"></param>
        public void ReceiveXml(XElement xml)
        {
        }

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unsubscribing matters because the shared static settings would otherwise keep this
        /// instance alive and keep queuing work for it; the flag also stops actions that are
        /// already queued.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    if (_ExtOutputSettings != null)
                        _ExtOutputSettings.DataChanged -= OnExtOutputSettingsDataChanged;
                    if (_XmlServer != null)
                    {
                        _XmlServer.Dispose();
                        _XmlServer = null;
                    }
                }
                _Disposed = true;
            }
        }

        #endregion
    }
}
