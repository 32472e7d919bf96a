using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.VideoControls;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.External;
using FrameWork.Versions.CLR;

namespace Components.UI.Ext
{
    /// <summary>
    /// The source router of one switcher (video) or mixer (audio) input. It offers None, the local
    /// hardware inputs, the NDI sources on the network, media files, web pages and, for audio, the
    /// input's video source (follow); it applies the chosen one to the engine, keeps it in the
    /// session and restores it on the next start.
    /// </summary>
    public class ExternalInputSourceController : IExternalInputSourceController, IDisposable
    {
        public enum ExtInModelType
        {
            Video,
            Audio,
            // 013's name for the mixer's (audio) input controllers.
            Input = Audio,
            // The names the replay (025) gives the same two kinds.
            ModelVideoInput = Video,
            ModelAudioInput = Audio,
            // The names the talk show (011) gives them: a switcher input and a VU-metered audio input.
            ExtInModelType_Switcher = Video,
            ExtInModelType_AudioVuMeters = Audio,
            // The names TeldeFen (043) and ZalroZa (058) give them.
            e_Video = Video,
            e_Audio = Audio,
            eVideo = Video,
            eAudio = Audio
        }

        /// <summary>
        /// Model types with a role of their own: the inputs whose NDI sources take part in input
        /// redundancy are the switcher (video) inputs.
        /// </summary>
        public static class ModelTypes
        {
            public const ExtInModelType IP_SOURCE = ExtInModelType.Video;
        }

        private const string NoneName = "None";

        private static Framework.UI.Video.Launcher.DefinedConstant s_Constants;

        /// <summary>The launcher configuration's defined constants (such as "#EXT_AUD_OUT_MIX_1"), read when first asked.</summary>
        public static Framework.UI.Video.Launcher.DefinedConstant Constants => s_Constants ??= new Framework.UI.Video.Launcher.DefinedConstant();

        private static DependencyProperty s_CurrentExternalSourceProperty;

        private readonly IExtApp m_App;
        private readonly int m_SwitcherIn;
        private readonly string m_SaveName;
        private readonly ExtInModelType m_ModelType;
        private readonly ExternalInputViewModel m_ExtInputVM;
        private readonly NetworkInputControl m_NetworkInputControl;
        private readonly IPSourceNotifier m_IPSourceNotifier;
        private ListCollectionView m_IPSourceView;
        private object m_CurrentExternalSource;
        private string m_SelectedSourceDisplayName = "Unknown";
        private string m_SelectedSourceFormatDesc = string.Empty;
        private NDISourceModel m_CapabilitiesSource;
        private bool m_Disposed;

        /// <summary>
        /// input_no is the zero based switcher (video) or mixer (audio) input; save_name names the
        /// input's session section ("ExternalInputs" + save_name + "_" + input_no). Audio inputs
        /// offer to follow the video source when enableFollowSrc is set. inputId is the input's
        /// name on the network ("Video In n" / "Audio In n" when empty).
        /// </summary>
        public ExternalInputSourceController(IExtApp app, int input_no, string save_name, ExtInModelType type,
            bool enableFollowSrc = true, bool includeDefaultAudioDevice = true, bool isReturnFeed = false,
            string inputId = null, bool isLocal = false, bool supportsHtmlSources = false)
        {
            m_App = app;
            m_SwitcherIn = input_no;
            m_SaveName = save_name ?? string.Empty;
            m_ModelType = type;

            m_ExtInputVM = new ExternalInputViewModel(app);
            var none = new NoneSourceModel(NoneName)
            {
                Type = TypeEnum.Internal,
                DisplayCategory = LocalizedString.GetStringResource(NoneName),
                DisplayItemLabel = LocalizedString.GetStringResource(NoneName)
            };
            m_ExtInputVM.ExtInSourceList.Add(none);
            if (enableFollowSrc && type == ExtInModelType.Audio)
            {
                var follow = new FollowInputModel(LocalizedString.GetStringResource("FollowVideoSource"), input_no, InputSourceType.None);
                follow.DisplayCategory = LocalizedString.GetStringResource("Local");
                follow.DisplayItemLabel = follow.Name;
                m_ExtInputVM.ExtInSourceList.Add(follow);
            }
            m_ExtInputVM.InitExtInputSources();
            m_ExtInputVM.InitRemoteIdentifySources();
            AddSerializedMediaSources();
            RefreshSourceList();

            m_NetworkInputControl = new NetworkInputControl(inputId);
            m_IPSourceNotifier = IPSourceService.Singleton.GetNotifierForExternalInputViewModel(m_SaveName) as IPSourceNotifier;
            FollowedSourceSelections.CollectionChanged += OnFollowedSourceSelectionsChanged;

            // The delay that the hosts keep in the session on exit, per input.
            double delay;
            if (double.TryParse(SessionHandler.GetSessionHandler().GetAttribute("Delay", (type == ExtInModelType.Video ? "VideoLatencySetting_" : "AudioLatencySetting_") + input_no), out delay))
            {
                if (type == ExtInModelType.Video)
                    m_VideoDelay = delay;
                else
                    m_AudioDelay = delay;
            }

            RestoreSelectedSource();
        }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised after a new source is applied; the sender is this controller.
        /// </summary>
        public event EventHandler<DependencyPropertyChangedEventArgs> SelectedSourceChanged;

        /// <summary>
        /// Raised when the video source that this (audio) input follows changes.
        /// </summary>
        public event EventHandler FollowedSourceChanged;

        #endregion

        #region Properties

        public ExternalInputViewModel ExtInputVM => m_ExtInputVM;

        public int SwitcherIn => m_SwitcherIn;

        public int SwitcherIndex => m_SwitcherIn;

        public ExtInModelType ModelType => m_ModelType;

        /// <summary>The NDI monitor mode of this switcher input (010's input configuration window).</summary>
        public FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_mode CurrentNdiMonitorMode
        {
            get { return m_NetworkInputControl.GetNdiMonitorMode(m_SwitcherIn); }
            set { m_NetworkInputControl.SetNdiMonitorMode(m_SwitcherIn, value); }
        }

        /// <summary>The NDI monitor (control) of this switcher input is on (010's input configuration window).</summary>
        public bool NdiMonitorEnabled
        {
            get { return m_NetworkInputControl.GetNdiMonitorEnabled(m_SwitcherIn); }
            set { m_NetworkInputControl.SetNdiMonitorEnabled(m_SwitcherIn, value); }
        }

        /// <summary>This input's entry of the engine's combined-video configuration, or null.</summary>
        public Framework.UI.Video.CombineVideo.Input CombineVideoInput
        {
            get
            {
                var inputs = m_App?.CombineVideoConfiguration?.Inputs;
                return inputs != null && m_SwitcherIn >= 0 && m_SwitcherIn < inputs.Count ? inputs[m_SwitcherIn] : null;
            }
        }

        private bool? m_HasActAsAlpha;

        /// <summary>This input can act as another's alpha: the combined-video configuration lists it, unless the host turns it off (022, on products without alpha inputs).</summary>
        public bool HasActAsAlpha
        {
            get => m_HasActAsAlpha ?? CombineVideoInput != null;
            set => m_HasActAsAlpha = value;
        }

        /// <summary>The host offers this input's act-as-alpha choice (022's switcher window).</summary>
        public bool ActAsAlphaBool { get; set; }

        /// <summary>The source that was selected before the current one (022 compares the two on a change).</summary>
        public object LastSelectedSource { get; set; }

        /// <summary>
        /// This input carries the alpha of the input before it (an odd input keys its even
        /// neighbour), or no longer does: the combined-video configuration is told.
        /// </summary>
        public void SetActAsAlpha(bool actAsAlpha)
        {
            var input = CombineVideoInput;
            if (input == null || !HasActAsAlpha)
                return;

            using (var changeblock = new RootViewModel.ChangeBlock(m_App.CombineVideoConfiguration))
            {
                do
                {
                    input.ActAsAlphaFor = actAsAlpha ? m_SwitcherIn - 1 : -1;
                } while (!m_App.CombineVideoConfiguration.Owner.ChangedAndSync(changeblock));
            }
        }

        public string SaveName => m_SaveName;

        private double m_VideoDelay;
        private double m_AudioDelay;

        /// <summary>
        /// The latency that the input's video is held back by (the input configuration sets it; the
        /// host keeps it in the session).
        /// </summary>
        public double VideoDelay
        {
            get => m_VideoDelay;
            set
            {
                if (m_VideoDelay == value)
                    return;
                m_VideoDelay = value;
                NotifyPropertyChanged(nameof(VideoDelay));
            }
        }

        /// <summary>
        /// The latency that the input's audio is held back by.
        /// </summary>
        public double AudioDelay
        {
            get => m_AudioDelay;
            set
            {
                if (m_AudioDelay == value)
                    return;
                m_AudioDelay = value;
                NotifyPropertyChanged(nameof(AudioDelay));
            }
        }

        /// <summary>
        /// Sets the connection of a hardware input's audio ("Line") on the engine's HD inputs.
        /// </summary>
        public void ForceSetHardwareInputToLine(int input, string connectionType)
        {
            using (var msg = new FrameWork.Communication3.CLR.Xml(new XElement("input",
                new XAttribute("index", input),
                new XAttribute("audio_connection", connectionType ?? string.Empty)).ToString()))
            {
                msg.Send("hd_input:command");
            }
        }

        private string FullSaveName => string.Format("ExternalInputs{0}_{1}", m_SaveName, m_SwitcherIn);

        /// <summary>
        /// The sources of this input grouped by category, as the source menus show them.
        /// </summary>
        public ListCollectionView IPSourceView
        {
            get
            {
                if (m_IPSourceView == null)
                {
                    m_IPSourceView = new ListCollectionView(m_ExtInputVM.ExtInSourceList);
                    m_IPSourceView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ExternalSourceModel.DisplayCategory)));
                    m_IPSourceView.CustomSort = new ExternalSourcesSorter();
                }
                return m_IPSourceView;
            }
        }

        /// <summary>
        /// The selected source model; setting another one applies it to the engine and saves it.
        /// </summary>
        public object CurrentExternalSource
        {
            get => m_CurrentExternalSource;
            set
            {
                if (ReferenceEquals(m_CurrentExternalSource, value))
                    return;
                object oldValue = m_CurrentExternalSource;
                LastSelectedSource = oldValue;
                m_CurrentExternalSource = value;
                NotifyPropertyChanged(nameof(CurrentExternalSource));
                OnCurrentExternalSourceChanged(oldValue, value);
            }
        }

        public string SelectedSourceDisplayName
        {
            get => m_SelectedSourceDisplayName;
            set
            {
                if (m_SelectedSourceDisplayName == value)
                    return;
                m_SelectedSourceDisplayName = value;
                NotifyPropertyChanged(nameof(SelectedSourceDisplayName));
            }
        }

        /// <summary>
        /// The video format text of the selected source, which ExternalInputFormatController sets.
        /// </summary>
        public string SelectedSourceFormatDesc
        {
            get => m_SelectedSourceFormatDesc;
            set
            {
                if (m_SelectedSourceFormatDesc == value)
                    return;
                m_SelectedSourceFormatDesc = value;
                NotifyPropertyChanged(nameof(SelectedSourceFormatDesc));
            }
        }

        /// <summary>
        /// The video sources (first entry) that this audio input follows.
        /// </summary>
        public ObservableCollection<object> FollowedSourceSelections { get; } = new ObservableCollection<object>();

        public bool UseHighQuality { get; set; }

        /// <summary>
        /// When set, removing a media or web source from the menu takes it from every input that
        /// uses it.
        /// </summary>
        public bool SupportsInvalidatingSharingSources { get; set; }

        #endregion

        #region Source list

        public void RefreshSourceList(RefreshReqComingFrom rqfFrom = RefreshReqComingFrom.NotImportant)
        {
            if (m_ModelType == ExtInModelType.Audio)
                rqfFrom = RefreshReqComingFrom.AudioMixer;
            m_ExtInputVM.PopulateExtInputSourcesIfNecessary();
            m_ExtInputVM.RefreshSourceList(rqfFrom);
        }

        public void RefreshVideoSourceList()
        {
            RefreshSourceList();
        }

        /// <summary>
        /// The web page shown on this input: its option and the size it is shown at (width, height,
        /// portrait); all zero when the input shows no web page.
        /// </summary>
        public void GetHtmlProperties(out int htmlOption, out int width, out int height, out bool isPortrait)
        {
            HtmlSourceModel page = CurrentExternalSource as HtmlSourceModel;
            htmlOption = page?.HtmlOption ?? 0;
            width = page?.Width ?? 0;
            height = page?.Height ?? 0;
            isPortrait = page?.IsPortrait ?? false;
        }

        /// <summary>
        /// Shows the web page on this input: the page of this input's list with that address, a new
        /// page added to the list, or (without select) the page the input already shows, moved to
        /// the address. The option and size (width, height, portrait) are kept with the page when
        /// given.
        /// </summary>
        public void AddOrUpdateHtmlSource(string url, bool select = true, int htmlOption = 0, Tuple<int, int, bool> size = null)
        {
            if (string.IsNullOrEmpty(url))
                return;

            HtmlSourceModel page = select
                ? m_ExtInputVM.ExtInSourceList.OfType<HtmlSourceModel>().FirstOrDefault(p => p.URL == url)
                : CurrentExternalSource as HtmlSourceModel;
            if (page == null)
            {
                page = new HtmlSourceModel(url);
                m_ExtInputVM.ExtInSourceList.Add(page);
            }
            else
            {
                page.UpdateUrl(url);
            }

            page.HtmlOption = htmlOption;
            if (size != null)
            {
                page.Width = size.Item1;
                page.Height = size.Item2;
                page.IsPortrait = size.Item3;
            }

            if (select || CurrentExternalSource == page)
            {
                CurrentExternalSource = page;
            }
        }

        /// <summary>
        /// The address the web-page host reports for this input's page (after the page moved on).
        /// </summary>
        public void UpdateUrlData(string url)
        {
            HtmlSourceModel page = CurrentExternalSource as HtmlSourceModel;
            if (page != null && !string.IsNullOrEmpty(url))
            {
                page.UpdateUrl(url);
            }
        }

        /// <summary>
        /// A new source takes the input's kept delay: its latency on the switcher (VideoDelay) or
        /// the mixer (AudioDelay).
        /// </summary>
        public void ProcessLatencyChanges(bool isVideo)
        {
            if (isVideo)
                m_NetworkInputControl.SetSwitcherInputLatency(m_SwitcherIn, (float)VideoDelay);
            else
                m_NetworkInputControl.SetMixerInputLatency(m_SwitcherIn, (float)AudioDelay);
        }

        /// <summary>
        /// Takes a source (an overlay's web page) out of this input's list; the input showing it
        /// goes to None.
        /// </summary>
        public void RemoveSource(ExternalSourceModel source)
        {
            bool current = CurrentExternalSource == source;
            m_ExtInputVM.ExtInSourceList.Remove(source);
            if (current)
                ForceSetToBlack();
        }

        /// <summary>
        /// The sources of that kind in this input's list, less those of the excluded type (the
        /// local inputs' NDI sources without the audio-only ones, in input order).
        /// </summary>
        public System.Collections.Generic.IEnumerable<ExternalSourceModel> GetHWSourceList(InputSourceType sourceType, TypeEnum excludedType)
        {
            return m_ExtInputVM.ExtInSourceList.Where(s => s != null && s.InputSourceType == sourceType && s.Type != excludedType).ToList();
        }

        public InputSourceType GetSelectedSourceType()
        {
            switch (CurrentExternalSource)
            {
                case ExternalInputModel ext when ext.IsTeleconferencingApp: return InputSourceType.VoIPapp;
                case ExternalInputModel _: return InputSourceType.ExtSource;
                case NDISourceModel _: return InputSourceType.NDISource;
                case MediaFileModel _: return InputSourceType.MediaSource;
                case HtmlSourceModel _: return InputSourceType.HtmlSource;
                case FollowInputModel _: return InputSourceType.FollowSource;
                default: return InputSourceType.None;
            }
        }

        /// <summary>
        /// Saves this input's media files and web pages in the session, so they are offered again
        /// on the next start.
        /// </summary>
        public void SerializeMediaSources()
        {
            var sources = new XElement(FullSaveName + "_Sources");
            foreach (var source in m_ExtInputVM.ExtInSourceList.ToList())
            {
                if (source is MediaFileModel media && !string.IsNullOrEmpty(media.Path))
                    sources.Add(new XElement("media", new XAttribute("path", media.Path)));
                else if (source is HtmlSourceModel html && !string.IsNullOrEmpty(html.URL))
                    sources.Add(new XElement("html", new XAttribute("url", html.URL), new XAttribute("overlay", html.IsFlowicsOverlayForInd)));
            }
            SessionHandler.GetSessionHandler().SetXmlElement(sources, true);
        }

        /// <summary>
        /// The web pages are saved with the media files (the hosts call both on exit).
        /// </summary>
        public void SerializeHtmlSources()
        {
            SerializeMediaSources();
        }

        private void AddSerializedMediaSources()
        {
            XElement sources = SessionHandler.GetSessionHandler().GetXmlElement(FullSaveName + "_Sources");
            if (sources == null)
                return;
            foreach (XElement media in sources.Elements("media"))
                m_ExtInputVM.ExtInSourceList.Add(new MediaFileModel((string)media.Attribute("path")));
            foreach (XElement html in sources.Elements("html"))
                m_ExtInputVM.ExtInSourceList.Add(new HtmlSourceModel((string)html.Attribute("url")) { IsFlowicsOverlayForInd = (int?)html.Attribute("overlay") ?? -1 });
        }

        /// <summary>
        /// Selects None, which takes the input off its source.
        /// </summary>
        public void ForceSetToBlack()
        {
            var none = m_ExtInputVM.ExtInSourceList.OfType<NoneSourceModel>().FirstOrDefault();
            if (none != null)
                CurrentExternalSource = none;
        }

        /// <summary>
        /// Reads again whether this input's local source is available (058 after an output's
        /// format changes) and answers it; a source that is no local input answers false. With
        /// notify set, listeners of the source are told of the state.
        /// </summary>
        public bool UpdateExtInputConnectedState(bool notify)
        {
            if (CurrentExternalSource is not ExternalInputModel model || model.ExtInput == null)
                return false;
            if (notify)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentExternalSource)));
            return model.ExtInput.Available;
        }

        /// <summary>
        /// The audio form (049 silences the audio inputs on a 12G connector's other links): with
        /// silence set, selects None.
        /// </summary>
        public void ForceSetToSilence(bool silence)
        {
            if (silence)
                ForceSetToBlack();
        }

        /// <summary>
        /// Takes a removed media file (by name) or web page (by address) from every video input:
        /// those that show it go to None.
        /// </summary>
        public void ResetAllInputsUsingRemovedSource(string sourceName)
        {
            var controllers = m_App?.ExtInputVideoSourceControllerList;
            if (controllers == null || string.IsNullOrEmpty(sourceName))
                return;
            foreach (var controller in controllers.Where(x => x != null))
            {
                bool uses(object x) => (x is MediaFileModel media && media.Name == sourceName) || (x is HtmlSourceModel html && html.URL == sourceName);
                if (uses(controller.CurrentExternalSource))
                    controller.ForceSetToBlack();
                foreach (var source in controller.ExtInputVM.ExtInSourceList.Where(uses).ToList())
                    controller.ExtInputVM.ExtInSourceList.Remove(source);
            }
        }

        #endregion

        #region Applying a source

        private static DependencyProperty CurrentExternalSourceProperty
        {
            get
            {
                if (s_CurrentExternalSourceProperty == null)
                    s_CurrentExternalSourceProperty = DependencyProperty.Register(nameof(CurrentExternalSource), typeof(object), typeof(ExternalInputSourceController));
                return s_CurrentExternalSourceProperty;
            }
        }

        private void OnCurrentExternalSourceChanged(object oldValue, object newValue)
        {
            var source = newValue as ExternalSourceModel;
            if (source == null)
                return;

            m_IPSourceNotifier?.SourceIsChanging(this);
            ApplySource(source);
            SelectedSourceDisplayName = source.Name;
            SaveSelectedSource(source);
            m_IPSourceNotifier?.SetSource(this, source is NoneSourceModel ? null : source);

            SelectedSourceChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(CurrentExternalSourceProperty, oldValue, newValue));
        }

        private void ApplySource(ExternalSourceModel source)
        {
            WatchCapabilities(source as NDISourceModel);
            switch (source)
            {
                case NDISourceModel ndi:
                    RouteExternalInput(null);
                    RouteNdiSource(ndi);
                    break;
                case ExternalInputModel ext:
                    RouteExternalInput(m_ModelType == ExtInModelType.Video ? ext.CurrentVideoInput : ext.CurrentAudioInput);
                    break;
                case MediaFileModel media:
                    RouteExternalInput(null);
                    if (media.LocalHardwareInNumber > 0)
                    {
                        if (m_ModelType == ExtInModelType.Video)
                            m_NetworkInputControl.SetSwitcherInputSource(m_SwitcherIn, media.LocalHardwareInNumber - 1);
                        else
                            m_NetworkInputControl.SetMixerInputSource(m_SwitcherIn, media.LocalHardwareInNumber - 1);
                    }
                    break;
                case FollowInputModel follow:
                    ApplyFollowedSource(follow);
                    break;
                default:
                    RouteExternalInput(null);
                    break;
            }
        }

        private void RouteNdiSource(NDISourceModel ndi)
        {
            if (m_ModelType == ExtInModelType.Video)
                m_NetworkInputControl.SetSwitcherInputSource(m_SwitcherIn, ndi);
            else
                m_NetworkInputControl.SetMixerInputSource(m_SwitcherIn, ndi);
        }

        /// <summary>
        /// Feeds this input from one local hardware input (none when selected is null): that
        /// input gets the switcher's (or mixer's) destination for this input number and every other
        /// one loses it.
        /// </summary>
        private void RouteExternalInput(object selected)
        {
            InputSettings settings = m_ExtInputVM.ExtInputSettings;
            if (settings == null || m_SwitcherIn < 0)
                return;

            using (var block = new RootViewModel.ChangeBlock(settings))
            {
                do
                {
                    if (m_ModelType == ExtInModelType.Video)
                    {
                        string destination = string.Format("switcher|input|{0}:frame", m_SwitcherIn);
                        foreach (VideoInput input in settings.VideoInputs)
                        {
                            int index = input.Fc3DestinationList.IndexOf(destination);
                            if (input == selected)
                            {
                                if (index < 0)
                                {
                                    input.Fc3DestinationList.Add(destination);
                                    input.SwitcherRowsList.Add(m_SwitcherIn);
                                }
                            }
                            else if (index >= 0)
                            {
                                input.Fc3DestinationList.RemoveAt(index);
                                if (index < input.SwitcherRowsList.Count)
                                    input.SwitcherRowsList.RemoveAt(index);
                            }
                        }
                    }
                    else
                    {
                        string destination = string.Format("mixer|input|{0}:frame", m_SwitcherIn);
                        foreach (AudioInput input in settings.AudioInputs)
                        {
                            bool routed = input.Fc3DestinationList.Contains(destination);
                            if (input == selected && !routed)
                                input.Fc3DestinationList.Add(destination);
                            else if (input != selected && routed)
                                input.Fc3DestinationList.Remove(destination);
                        }
                    }
                } while (!settings.Owner.ChangedAndSync(block));
            }
        }

        /// <summary>
        /// An audio input that follows video takes the audio of the followed source: the NDI
        /// source itself, or the local audio input of the same name as the followed video input.
        /// </summary>
        private void ApplyFollowedSource(FollowInputModel follow)
        {
            object followed = FollowedSourceSelections.Count > 0 ? FollowedSourceSelections[0] : null;
            switch (followed)
            {
                case NDISourceModel ndi:
                    follow.CurrentAudioInput = null;
                    RouteExternalInput(null);
                    RouteNdiSource(ndi);
                    break;
                case ExternalInputModel video:
                    var audio = m_ExtInputVM.ExtInSourceList.OfType<ExternalInputModel>()
                        .FirstOrDefault(x => x.CurrentAudioInput != null && x.Name == video.Name);
                    follow.CurrentAudioInput = audio?.CurrentAudioInput;
                    RouteExternalInput(audio?.CurrentAudioInput);
                    break;
                default:
                    follow.CurrentAudioInput = null;
                    RouteExternalInput(null);
                    break;
            }
        }

        private void OnFollowedSourceSelectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (CurrentExternalSource is FollowInputModel follow)
                ApplyFollowedSource(follow);
            FollowedSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        private void WatchCapabilities(NDISourceModel ndi)
        {
            if (m_CapabilitiesSource != null)
                m_CapabilitiesSource.NdiCapabilitiesChanged -= OnNdiCapabilitiesChanged;
            m_CapabilitiesSource = ndi;
            if (m_CapabilitiesSource != null)
                m_CapabilitiesSource.NdiCapabilitiesChanged += OnNdiCapabilitiesChanged;
        }

        private void OnNdiCapabilitiesChanged(object sender, EventArgs e)
        {
            m_IPSourceNotifier?.OnNdiCapabilitiesChanged(this, m_CapabilitiesSource);
        }

        /// <summary>
        /// The main tee's source for this input's video, or NULL while it shows nothing.
        /// </summary>
        public TeeInID_Video GetTeeInIDForVideo()
        {
            if (m_ModelType != ExtInModelType.Video || m_SwitcherIn < 0 ||
                CurrentExternalSource == null || CurrentExternalSource is NoneSourceModel)
                return TeeInID_Video.NULL;
            return (TeeInID_Video)((int)TeeInID_Video.INPUT_1 + m_SwitcherIn);
        }

        #endregion

        #region Session

        private void SaveSelectedSource(ExternalSourceModel source)
        {
            var serObject = new SerializedObject
            {
                Name = source.Name,
                SrcType = GetSelectedSourceType(),
                ModelType = m_ModelType,
                MappingIndex = m_SwitcherIn,
                FilePath = (source as MediaFileModel)?.Path,
                Url = source is MediaFileModel ? null : source.URL,
                IsFlowicsOverlayForInd = (source as HtmlSourceModel)?.IsFlowicsOverlayForInd ?? -1
            };
            WriteSerializedObject(FullSaveName, serObject);
        }

        /// <summary>
        /// Selects the source saved for this input; an NDI source not on the network yet, or a
        /// media file or web page no longer in the list, is added back. With nothing saved, audio
        /// follows video (when offered) and video shows None.
        /// </summary>
        private void RestoreSelectedSource()
        {
            SerializedObject saved = ReadSerializedObject(FullSaveName);
            var list = m_ExtInputVM.ExtInSourceList;
            ExternalSourceModel source = null;
            switch (saved.Name == null ? InputSourceType.None : saved.SrcType)
            {
                case InputSourceType.ExtSource:
                    source = list.OfType<ExternalInputModel>().FirstOrDefault(x => x.Name == saved.Name &&
                        (m_ModelType == ExtInModelType.Video ? x.CurrentVideoInput != null : x.CurrentAudioInput != null));
                    break;
                case InputSourceType.NDISource:
                    source = list.OfType<NDISourceModel>().FirstOrDefault(x => x.Name == saved.Name && x.URL == saved.Url);
                    if (source == null && !string.IsNullOrEmpty(saved.Url))
                        list.Add(source = new NDISourceModel(saved.Name, saved.Url));
                    break;
                case InputSourceType.MediaSource:
                    source = list.OfType<MediaFileModel>().FirstOrDefault(x => x.Path == saved.FilePath);
                    if (source == null && !string.IsNullOrEmpty(saved.FilePath))
                        list.Add(source = new MediaFileModel(saved.FilePath));
                    break;
                case InputSourceType.HtmlSource:
                    source = list.OfType<HtmlSourceModel>().FirstOrDefault(x => x.URL == saved.Url);
                    if (source == null && !string.IsNullOrEmpty(saved.Url))
                        list.Add(source = new HtmlSourceModel(saved.Url) { IsFlowicsOverlayForInd = saved.IsFlowicsOverlayForInd });
                    break;
                case InputSourceType.FollowSource:
                    source = list.OfType<FollowInputModel>().FirstOrDefault();
                    break;
            }
            if (source == null && saved.Name == null)
                source = list.OfType<FollowInputModel>().FirstOrDefault();
            if (source == null)
                source = list.OfType<NoneSourceModel>().FirstOrDefault();
            CurrentExternalSource = source;
        }

        /// <summary>
        /// Writes an input's selected source into its session section.
        /// </summary>
        private static void WriteSerializedObject(string section, SerializedObject source)
        {
            SessionHandler session = SessionHandler.GetSessionHandler();
            session.SetAttribute("SourceName", source.Name ?? string.Empty, section);
            session.SetAttribute("SourceType", source.SrcType.ToString(), section);
            session.SetAttribute("ModelType", source.ModelType.ToString(), section);
            session.SetAttribute("MappingIn", source.MappingIndex.ToString(), section);
            session.SetAttribute("FilePath", source.FilePath ?? string.Empty, section);
            session.SetAttribute("Url", source.Url ?? string.Empty, section);
            session.SetAttribute("FlowicsOverlayFor", source.IsFlowicsOverlayForInd.ToString(), section, true);
        }

        /// <summary>
        /// Reads an input's selected source from its session section; Name stays null when none
        /// (or an unreadable one) was saved.
        /// </summary>
        private static SerializedObject ReadSerializedObject(string section)
        {
            SessionHandler session = SessionHandler.GetSessionHandler();
            var source = new SerializedObject();
            string name = session.GetAttribute("SourceName", section);
            if (string.IsNullOrEmpty(name) ||
                !Enum.TryParse(session.GetAttribute("SourceType", section), out InputSourceType srcType) ||
                !Enum.TryParse(session.GetAttribute("ModelType", section), out ExtInModelType modelType) ||
                !int.TryParse(session.GetAttribute("MappingIn", section), out int mappingIn))
                return source;

            source.Name = name;
            source.SrcType = srcType;
            source.ModelType = modelType;
            source.MappingIndex = mappingIn;
            string filePath = session.GetAttribute("FilePath", section);
            string url = session.GetAttribute("Url", section);
            source.FilePath = string.IsNullOrEmpty(filePath) ? null : filePath;
            source.Url = string.IsNullOrEmpty(url) ? null : url;
            if (int.TryParse(session.GetAttribute("FlowicsOverlayFor", section), out int overlayFor))
                source.IsFlowicsOverlayForInd = overlayFor;
            return source;
        }

        #endregion

        #region Source managers

        /// <summary>
        /// Opens the remote connection manager that ships beside the application.
        /// </summary>
        public static void OpenRemoteConnectionManager()
        {
            StartTool("Application.RemoteConnectionManager.exe", string.Empty);
        }

        /// <summary>
        /// Opens the IP source manager (047) for this product, over the window of the clicked item.
        /// </summary>
        public static void OpenIpSourceManager(object sender, RoutedEventArgs e)
        {
            Window owner = sender is DependencyObject element ? Window.GetWindow(element) : null;
            IntPtr hwnd = owner != null ? new WindowInteropHelper(owner).Handle : IntPtr.Zero;
            StartTool("PrisaDex.NdiSourceManager.exe", string.Format("-product \"{0}\" -hwnd {1}", Access.ProductName(), hwnd));
        }

        private static void StartTool(string fileName, string arguments)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            if (!File.Exists(path))
            {
                NotificationSystem.Instance.AddMessage(fileName + " not found", PriorityLevel.Default);
                return;
            }
            Process.Start(new ProcessStartInfo(path, arguments) { UseShellExecute = false });
        }

        #endregion

        private void NotifyPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public void Dispose()
        {
            if (m_Disposed)
                return;
            m_Disposed = true;
            FollowedSourceSelections.CollectionChanged -= OnFollowedSourceSelectionsChanged;
            WatchCapabilities(null);
            m_ExtInputVM.Dispose();
        }
    }
}
