/*
 * Manages one external output slot, either video or audio. It lists the devices that slot can
 * feed, remembers the chosen one across sessions, and routes the slot's frame destination to that
 * device. The constructor builds the selectable list from the shared OutputSettings: a None entry,
 * an optional follow entry and the available devices. It then restores a saved selection, or
 * creates a default one, in a record list shared by every controller, and selects the matching
 * list entry. Setting CurrentExternalSource runs the property-changed callback. That callback
 * writes session attributes, raises or lowers switcher quality, and updates each device's
 * Fc3Destination and Clocked flags together with tee routing or audio-control XML. Shortcut
 * handlers and settings DataChanged notifications feed into the same selection path.
 */
using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using FrameWork.Communication3.CLR;
using FrameWork.Versions;
using FrameWork.Versions.CLR;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.External;
using Framework.UI.Video.Network.Output;
using Framework.UI.Video.Switcher;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ProductType = FrameWork.Versions.Base.CLR.ProductType;
using ExternalOutput = Framework.UI.Video.External;
using System.Xml.Linq;




namespace Components.UI.Ext
{
    /// <summary>
    /// A DependencyObject, so its four registered properties can be bound by WPF views. Every
    /// instance shares the static m_ExtOutputSettings and m_ActiveOutputSources. A controller is
    /// identified by its model type plus m_input_num, and SaveName keeps its session keys apart.
    /// </summary>
    public class ExternalOutputSourceController : DependencyObject, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Runs once before any instance exists. It creates the shared settings object and
        /// registers the dependency properties. Only CurrentExternalSource gets a change callback.
        /// SelectedSourceDisplayName reads "Unknown" until a record is restored or defaulted.
        /// </summary>
        static ExternalOutputSourceController()
        {
            if (m_ExtOutputSettings == null)
            {
                // One OutputSettings under the "ext.output" key serves all controllers, so every
                // controller sees the same device objects and Fc3Destination values.
                m_ExtOutputSettings = new OutputSettings("ext.output");
            }

            CurrentExternalSourceProperty = DependencyProperty.Register("CurrentExternalSource", typeof(Object), typeof(ExternalOutputSourceController),
                new UIPropertyMetadata(null, new PropertyChangedCallback(OnCurrentExternalSourcePropertyChanged)));

            IsExtOutVideoSourceAvailableProperty = DependencyProperty.Register("IsExtOutVideoSourceAvailable", typeof(Boolean), typeof(ExternalOutputSourceController),
                new UIPropertyMetadata(false));

            IsExtOutAudioSourceAvailableProperty = DependencyProperty.Register("IsExtOutAudioSourceAvailable", typeof(Boolean), typeof(ExternalOutputSourceController),
                new UIPropertyMetadata(false));

            SelectedSourceDisplayNameProperty = DependencyProperty.Register("SelectedSourceDisplayName", typeof(String), typeof(ExternalOutputSourceController),
                new UIPropertyMetadata("Unknown"));
        }
        /// <summary>
        /// Constructor. input_no is a zero based number for the input number.
        /// </summary>
        public ExternalOutputSourceController(IExtApp extApp, int input_no, string save_name, ExtOutModelType type, bool enableFollowSrc = true, bool includeDefaultAudioDevice = true, bool includeZennoNiaSources = true, string prefix = "")
        {
            m_App = extApp;
            m_input_num = input_no;
            m_SaveName = save_name;
            m_ModelType = type;
            m_EnableFollowSrc = enableFollowSrc;
            // The comparison is ordinal and case-sensitive, so only a save name of exactly "sound"
            // makes IsSound true. IsSound decides whether tee sound messages are sent when the
            // selection changes.
            IsSound = m_SaveName.Equals(m_Sound);
            m_includeDefaultAudioDevice = includeDefaultAudioDevice;
            m_includeZennoNiaSources = includeZennoNiaSources;
            m_shortcutPrefix = prefix;

            // The None entry is added before anything else, so it is always the first item in the
            // list.
            PopulateNoneSources();

            if (enableFollowSrc)
            {
                // PopulateFollowSources only adds an entry for audio models, so for video this
                // call leaves the list unchanged.
                PopulateFollowSources();
            }

            if (m_ExtOutputSettings != null)
            {
                // Subscribing before the first population lets later changes to the shared
                // settings add newly available devices to this list.
                m_ExtOutputSettings.DataChanged += m_ExtOutputSettings_DataChanged;
                PopulateExtOutputSourcesIfNecessary();
            }

            // A switcher priority input is taken only for video controllers whose index lies
            // inside the Inputs list. Otherwise it stays null, and SetInputQuality then returns
            // without touching display reference counts.
            if (m_ModelType == ExtOutModelType.Video &&
                m_App.SwitcherInputPriority != null &&
                m_input_num >= 0 && m_input_num < m_App.SwitcherInputPriority.Inputs.Count)
            {
                m_switcherInputPriority = m_App.SwitcherInputPriority.Inputs[m_input_num];
            }

            // The two calls must run in this order. The first places a saved or default record in
            // the shared list, and the second looks that record up and selects the matching entry
            // in ExternalOutSources.
            AddOutputSerializedSources();
            // Selecting the restored entry runs OnCurrentExternalSourcePropertyChanged. That
            // writes the session attributes back and routes the device during construction, before
            // any UI handler can attach to SelectedSourceChanged.
            PopulateInitialOfflineOutputSources();

            // Attached after the initial selection. Only audio controllers whose current source is
            // the follow entry react to it.
            FollowOutSourceSelections.CollectionChanged += OnFollowOutSourceSelectionsCollectionChanged;
            // The shortcut names are built from m_input_num and m_shortcutPrefix, so both must be
            // set before this call.
            AttachToShortcuts();
        }

        /// <summary>
        /// Event raised when the selected source changes. The sender of the event is an instance of ExternalOutputSourceController.
        /// By handling this event you can look at the selected source by looking at the controller (sender arg).
        /// Inside the handler you can look at the CurrentExternalSource, for example to see if its a FollowInputModel or not
        /// and you can check the SelectedSourceDisplayName for the name of the selected source.
        /// </summary>
        public event EventHandler<DependencyPropertyChangedEventArgs> SelectedSourceChanged;
        #endregion

        #region Properties

        public static readonly DependencyProperty CurrentExternalSourceProperty;
        public static readonly DependencyProperty IsExtOutVideoSourceAvailableProperty;
        public static readonly DependencyProperty IsExtOutAudioSourceAvailableProperty;
        public static readonly DependencyProperty SelectedSourceDisplayNameProperty;
        /// <summary>
        /// Static and created by the static constructor. Each instance adds its own DataChanged
        /// handler and must remove it in Dispose.
        /// </summary>
        private static OutputSettings m_ExtOutputSettings = null;
        /// <summary>
        /// Selection records shared by all controllers, video and audio alike. A record is looked
        /// up only by ModelType and MappingIndex. The list is created lazily on first use in
        /// AddOutputSerializedSources.
        /// </summary>
        private static List<SerializedObject> m_ActiveOutputSources;
        /// <summary>
        /// The bindable selection list. It holds the None entry first, an optional follow entry,
        /// then devices. Dispose sets it to null.
        /// </summary>
        public ThreadSafeObservableCollection<ExternalSourceModel> ExternalOutSources { get; set; } = new ThreadSafeObservableCollection<ExternalSourceModel>();
        /// <summary>
        /// Filled from outside with the video-side selection an audio follow entry should mirror.
        /// Only the first item is ever read.
        /// </summary>
        private ObservableCollection<Object> m_FollowOutSourceSelections = new ObservableCollection<Object>();
        private string m_SaveName = "";
        private IExtApp m_App;
        private bool m_EnableFollowSrc;
        private Framework.UI.Video.Switcher.InputPriority.Input m_switcherInputPriority = null;
        private bool m_includeDefaultAudioDevice;
        private bool m_includeZennoNiaSources;
        /// <summary>
        /// Read once per instance from the version settings. It decides whether audio destination
        /// changes are sent as audio_control XML commands.
        /// </summary>
        private bool _using_audio_ctrl_module = FrameWork.Versions.CLR.Access.Setting("/features/using_audio_control_module").Equals("true");

        // Environment setting that controls whether ZennoNia sources appear in the external output source lists
        public static bool EnableZennoNiaSourcesOut = FrameWork.Versions.CLR.Access.Setting("/features/enable_zennonia_sources_out").Equals("true", StringComparison.OrdinalIgnoreCase);

        // Disable IP video output by default
        public static bool EnableSmpte2110SourcesOut = FrameWork.Versions.CLR.Access.Setting("/features/supports_smpte_2110").Equals("true", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Video outputs numbered below this constant get no IP output by default. Above it, the IP
        /// channel is derived by subtracting it from the output index.
        /// </summary>
        private const int NUM_SMPTE_OUT_SOURCES = 4;

        /// <summary>
        /// Filled with the one-based output number, so output 0 looks for the name ending in 1.
        /// </summary>
        private static readonly string HardwareInputFormatStr = "ZennoNia {0}";
        private int m_input_num;

        /// <summary>
        /// The first placeholder takes the IP channel and the second takes the SFP letter A or B,
        /// as chosen in SetDefaultMatroxOutputVideoSource.
        /// </summary>
        private static readonly string MatroxOutputNameFormatStr = "IP Out ch {0} on SFP {1}";

        /// <summary>
        /// Every alias shares the numeric value of Video or Audio. Comparisons against
        /// ExtOutModelType.Video or ExtOutModelType.Audio therefore cover all the aliases.
        /// </summary>
        public enum ExtOutModelType
        {
            Video,
            Audio,
            // The names the replay (025) gives the same two kinds.
            ModelVideoOut = Video,
            ModelAudioOut = Audio,
            // 022's name for Audio.
            audio = Audio,
            // The names the talk show (011) gives them: an NDI output and the program audio.
            ExtOutModelType_NDIOut = Video,
            ExtOutModelType_AudioProgram = Audio,
            // The names TeldeFen (043) and ZalroZa (058) give them.
            e_Video = Video,
            e_Audio = Audio,
            eVideo = Video,
            eAudio = Audio
        }

        private ExtOutModelType m_ModelType;
        private string m_shortcutPrefix;
        /// <summary>
        /// Compared with the save name in the constructor to set IsSound.
        /// </summary>
        private const string m_Sound = "sound";

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns if the combo box controller model type is Video.
        /// </summary>
        public ExtOutModelType ModelType
        {
            // The type is fixed at construction. Every routing and serialization branch checks it.
            get { return m_ModelType; }
        }

        /// <summary>
        /// Returns the follow source observable collection.
        /// </summary>
        public ObservableCollection<Object> FollowOutSourceSelections
        {
            get { return m_FollowOutSourceSelections; }
            set
            {
                // Returning early on the same instance keeps the handler from being attached a
                // second time.
                if (value == m_FollowOutSourceSelections)
                {
                    return;
                }

                // The CollectionChanged subscription moves to the new collection.
                if (m_FollowOutSourceSelections != null)
                    m_FollowOutSourceSelections.CollectionChanged -= OnFollowOutSourceSelectionsCollectionChanged;
                // Replacing the collection does not re-run the follow logic. Only later changes
                // inside the new collection reach the handler.
                m_FollowOutSourceSelections = value;
                if (m_FollowOutSourceSelections != null)
                    m_FollowOutSourceSelections.CollectionChanged += OnFollowOutSourceSelectionsCollectionChanged;
            }
        }

        /// <summary>
        /// Zero-based. It also serves as the MappingIndex of records and as the index into the
        /// app's input controller lists.
        /// </summary>
        public int InputNum
        {
            get { return m_input_num; }
        }

        /// <summary>
        /// Null for audio controllers or when the index was outside the switcher's inputs when the
        /// controller was built.
        /// </summary>
        public Framework.UI.Video.Switcher.InputPriority.Input SwitcherInputPriority
        {
            get { return m_switcherInputPriority; }
        }

        /// <summary>
        /// Records the last value passed to SetInputQuality, which sets it on the UI thread.
        /// </summary>
        public bool UseHighQuality
        {
            get;
            set;
        }

        public String SaveName
        {
            get { return m_SaveName; }
        }

        private String FullSaveName
        {
            // The session key prefix. For example, save name "master" gives
            // "ExternalOutputsmaster", and output 1 then stores under "ExternalOutputsmaster_1".
            get { return "ExternalOutputs" + m_SaveName; }
        }

        /// <summary>
        /// Stored as a dependency property value. Assigning a different non-null object runs
        /// OnCurrentExternalSourcePropertyChanged.
        /// </summary>
        public Object CurrentExternalSource
        {
            get { return GetValue(CurrentExternalSourceProperty); }
            set { SetValue(CurrentExternalSourceProperty, value); }
        }

        public bool IsExtOutVideoSourceAvailable
        {
            get { return (bool)GetValue(IsExtOutVideoSourceAvailableProperty); }
            set { SetValue(IsExtOutVideoSourceAvailableProperty, value); }
        }

        public bool IsExtOutAudioSourceAvailable
        {
            get { return (bool)GetValue(IsExtOutAudioSourceAvailableProperty); }
            set { SetValue(IsExtOutAudioSourceAvailableProperty, value); }
        }

        public string SelectedSourceDisplayName
        {
            get { return (String)GetValue(SelectedSourceDisplayNameProperty); }
            set { SetValue(SelectedSourceDisplayNameProperty, value); }
        }

        // This is used for sound tee when using routable routers
        public int TeeIndex { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Handles the FollowOutSourceSelections items being modified.
        /// </summary>
        private void OnFollowOutSourceSelectionsCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only audio controllers follow the video selection, and only once some source is
            // selected.
            if (CurrentExternalSource == null || m_ModelType == ExtOutModelType.Video)
            {
                return;
            }

            // The exact type check means only the follow entry reacts. Removals have a null
            // NewItems and are ignored.
            if (e.NewItems != null && CurrentExternalSource.GetType() == typeof(FollowInputModel))
            {
                FollowInputModel followInput = CurrentExternalSource as FollowInputModel;
                // Only the first new item is used. Replacing index 0 of the collection therefore
                // hands over the new video selection.
                Object followModel = e.NewItems[0];
                SetFollowVideoSource(followModel, followInput);
            }
        }

        /// <summary>
        /// Called when the CurrentExternalSource property is changed.
        /// </summary>
        private static void OnCurrentExternalSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new value is ignored. Clearing the selection neither serializes anything nor
            // raises SelectedSourceChanged.
            ExternalOutputSourceController controller = d as ExternalOutputSourceController;
            if (controller != null && controller.CurrentExternalSource != null)
            {
                // Both branches update SelectedSourceDisplayName through
                // HandleSelectedSourceChanged before the event below is raised.
                if (controller.ModelType == ExtOutModelType.Video)
                {
                    controller.ProcessVideoSourceOutputSelectionChanges();
                }
                else if (controller.ModelType == ExtOutModelType.Audio)
                {
                    controller.ProcessAudioSourceOutputSelectionChanges();
                }
                // Raised after processing, so handlers read the already updated display name and
                // routing state.
                if (controller.SelectedSourceChanged != null)
                {
                    // Forward event to UI handler
                    controller.SelectedSourceChanged(controller, e);
                }
            }
        }

        /// <summary>
        /// Called when the format number is changed by an action in the quick menus.
        /// </summary>
        private void OnExtOutputFormatNoChanged(object sender, EventArgs e)
        {
            // The sender is the device input whose FormatNo changed. Any other sender is ignored.
            ExternalOutput.Input extOutput = sender as ExternalOutput.Input;
            if (extOutput == null)
            {
                return;
            }

            // Writes the new format name to the session, so it can be applied again on the next
            // launch.
            SetFormatNameSettings(extOutput);
        }

        /// <summary>
        /// Shortcut to set the audio output format
        /// </summary>
        private void HandleAudioFormatShortcut(object sender, ShortcutEventArgs e)
        {
            // A named "format_name" value takes precedence. Otherwise the shortcut's plain value
            // is used as text.
            if (e == null)
                return;

            string name = String.Empty;

            if (e.HasValue("format_name"))
                name = (string)e.GetValue("format_name");
            else
                name = e.Value.ToString();

            // Empty names are dropped, so an empty shortcut value never changes the format.
            if (String.IsNullOrEmpty(name))
                return;

            // Video and audio format shortcuts resolve the same way. The device comes from the
            // current selection, not from the shortcut.
            SetFormatByName(name);
        }

        private void HandleAudioDestShortcut(object sender, ShortcutEventArgs e)
        {
            // Unlike the format handlers, this one also stops after Dispose, because SetDestByName
            // reads ExternalOutSources and Dispose sets it to null.
            if (e == null || _Disposed)
                return;

            string name = String.Empty;

            if (e.HasValue("destination_name"))
                name = (string)e.GetValue("destination_name");
            else
                name = e.Value.ToString();

            if (String.IsNullOrEmpty(name))
                return;

            // Selecting by name reuses the normal selection path: serialization, routing and the
            // SelectedSourceChanged event.
            SetDestByName(name);
        }

        private void HandleVideoFormatShortcut(object sender, ShortcutEventArgs e)
        {
            if (e == null)
                return;

            string name = String.Empty;

            if (e.HasValue("format_name"))
                name = (string)e.GetValue("format_name");
            else
                name = e.Value.ToString();

            if (String.IsNullOrEmpty(name))
                return;

            SetFormatByName(name);
        }

        private void HandleVideoDestShortcut(object sender, ShortcutEventArgs e)
        {
            // Returns after Dispose, since ExternalOutSources is then null.
            if (e == null || _Disposed)
                return;

            string name = String.Empty;

            if (e.HasValue("destination_name"))
                name = (string)e.GetValue("destination_name");
            else
                name = e.Value.ToString();

            if (String.IsNullOrEmpty(name))
                return;

            // A name that matches no entry leaves the current selection as it is.
            SetDestByName(name);
        }

        private void m_ExtOutputSettings_DataChanged(object sender, EventArgs e)
        {
            // The action is queued on the WPF dispatcher, because ExternalOutSources is bound and
            // CurrentExternalSource belongs to the dispatcher thread. Nothing is queued once the
            // dispatcher has begun shutting down.
            if (Application.Current != null &&
                Application.Current.Dispatcher != null &&
                !Application.Current.Dispatcher.HasShutdownStarted)
            {
                {
                    try
                    {
                        Application.Current.Dispatcher.BeginInvoke(
                            new Action(() =>
                            {
                                // The controller may be disposed between queueing and running. At
                                // that point ExternalOutSources is null.
                                if (_Disposed)
                                    return;
                                // Adds only devices not yet wrapped in the list. Devices are never
                                // removed here.
                                PopulateExtOutputSourcesIfNecessary();
                                // Selects the saved record again in case its device has only just
                                // appeared in the list.
                                PopulateInitialOfflineOutputSources();
                            }));
                    }
                    catch (TaskCanceledException)
                    {
                    }
                }
            }
        }

        #endregion

        #region External Commands
        private void AttachToShortcuts()
        {
            string shortName = string.Empty;
            // Without a prefix the one-based output number is used. Input 0 gives "output1", so
            // video attaches "output1_video_destination" and "output1_video_format". A prefix
            // "aux2" gives "aux2_audio_destination" and "aux2_audio_format".
            if (String.IsNullOrEmpty(m_shortcutPrefix))
                shortName = string.Format("output{0}", m_input_num + 1);
            else
                shortName = m_shortcutPrefix;
                
            var shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            // A controller attaches only the pair for its own model type.
            if (ModelType == ExtOutModelType.Video)
            {
                shortcuts.AttachToShortcut(shortName + "_video_destination", this.HandleVideoDestShortcut);
                shortcuts.AttachToShortcut(shortName + "_video_format", this.HandleVideoFormatShortcut);
            }
            else
            {
                shortcuts.AttachToShortcut(shortName + "_audio_destination", this.HandleAudioDestShortcut);
                shortcuts.AttachToShortcut(shortName + "_audio_format", this.HandleAudioFormatShortcut);
            }
        }

        /// <summary>
        /// Set the destination based on the destination name (destName)
        /// </summary>
        /// <param name="destName"></param>
        public void SetDestByName(string destName)
        {
            // The first case-insensitive name match wins, and this includes the None and follow
            // entries. For example, "none" selects the None entry.
            for (int i = 0; i < ExternalOutSources.Count; i++)
            {
                if( string.Equals(destName, ExternalOutSources[i].Name,StringComparison.OrdinalIgnoreCase))
                {
                    CurrentExternalSource = ExternalOutSources[i];
                    return;
                }
            }   
        }

        /// <summary>
        /// Sets the output format based on the format name passed
        /// </summary>
        /// <param name="formatName"></param>
        public void SetFormatByName(string formatName)
        {
            // Without a selection there is no device to change.
            if (CurrentExternalSource == null)
            {
                return;
            }

            ExternalOutput.Input extOutput = null;

            // An exact type check. A directly selected device exposes its own input.
            if (CurrentExternalSource.GetType() == typeof(ExternalInputModel))
            {
                extOutput = (CurrentExternalSource as ExternalInputModel).ExtInput;
            }
            else if (CurrentExternalSource.GetType() == typeof(FollowInputModel))
            {
                FollowInputModel followInput = CurrentExternalSource as FollowInputModel;
                // A follow entry counts only after SetFollowVideoSource has set its audio input
                // and switched its type to ExtSource, and only when it follows this output index.
                if (followInput != null && followInput.CurrentAudioInput != null &&
                    followInput.InputSourceType == InputSourceType.ExtSource &&
                    followInput.FollowingIndex == m_input_num)
                {
                    extOutput = followInput.CurrentAudioInput as ExternalOutput.Input;
                }
            }

            if (extOutput != null)
            {
                // FormatNo becomes the index of the first case-insensitive match. If this
                // controller has subscribed to FormatNoChanged, the change is then persisted. An
                // unknown name leaves the format as it was.
                for (int i = 0; i < extOutput.FormatNamesList.Count; i++)
                {
                    if (string.Equals(formatName, extOutput.FormatNamesList[i], StringComparison.OrdinalIgnoreCase))
                    {
                        extOutput.FormatNo = i;
                        break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Alert the user if the source they selected is already being used by another external audio output
        /// </summary>
        private void ProcessAudioSourceOutputSelectionChanges()
        {
            // The record is written first, so this controller's SelectedSourceDisplayName already
            // holds the new name when the other controllers are searched.
            if (CurrentExternalSource.GetType() == typeof(ExternalInputModel))
            {
                HandleSelectedSourceChanged(InputSourceType.ExtSource);

                ExternalInputModel extInput = CurrentExternalSource as ExternalInputModel;
                // The warning is checked only for named devices and when the app exposes a list of
                // audio output controllers.
                if (extInput != null && !String.IsNullOrEmpty(extInput.Name)
                    && m_App != null && m_App.ExtOutputAudioSourceControllerList != null
                    && m_App.ExtOutputAudioSourceControllerList.Count > 0)
                {
                    // Find the latest ext output controller with the same selected display name that isn't this one
                    ExternalOutputSourceController extOutController = m_App.ExtOutputAudioSourceControllerList.FindLast(
                        (ExternalOutputSourceController x) =>
                        {
                            return (x.InputNum != InputNum && x.SelectedSourceDisplayName == extInput.Name);
                        });

                    if (extOutController != null)
                    {
                        // Falls back to the session key prefixes when the mixer offers no better
                        // names.
                        string otherMasterName = extOutController?.FullSaveName;
                        string thisMasterName = FullSaveName;

                        PropertyInfo inputNamesProperty = null;
                        List<string> inputNames = null;
                        PropertyInfo supplemental = null;
                        int spcInputs = 0;

                        // Looked up by reflection on the app's runtime type. If the type has no
                        // AudioMixer or InputNames property, inputNames stays null.
                        inputNamesProperty = m_App.GetType().GetProperty("AudioMixer");
                        if (inputNamesProperty != null)
                        {
                            object audioMixer = inputNamesProperty.GetValue(m_App, null);
                            if (audioMixer != null)
                            {
                                inputNamesProperty = audioMixer.GetType().GetProperty("InputNames");
                                if (inputNamesProperty != null)
                                {
                                    inputNames = inputNamesProperty.GetValue(audioMixer, null) as List<string>;
                                }
                            }
                        }

                        // spcInputs shifts both indexes into the name list when supplemental
                        // outputs are enabled.
                        spcInputs = 0;
                        if (inputNames == null)     //for 4ch IPDirect, mixer has no input names
                        {
                            if (string.Compare(Access.Setting("/features/supplemental_outputs"), "true") == 0)
                            {
                                PropertyInfo spcOutputs = null;

                                spcOutputs = m_App.GetType().GetProperty("NumInputs");
                                if (spcOutputs != null)
                                {
                                    // A missing or non-int value gives 0, so no shift is applied.
                                    spcInputs = spcOutputs.GetValue(m_App, null) as int? ?? default(int);
                                }
                            }

                            // Without mixer names, the ids of the configured network outputs are
                            // used. The null-conditional chain leaves the list null if any part is
                            // missing.
                            inputNames = m_App.NetworkOutputConfiguration?.Outputs?.Select(x => x.Id)?.ToList();
                        }

                        // Both shifted indexes must fall inside the list and name non-empty
                        // entries. For example, other InputNum 2, this InputNum 0 and spcInputs 4
                        // need more than 6 names, and use the names at 6 and 4.
                        if (inputNames != null && inputNames.Count > Math.Max(extOutController.InputNum + spcInputs, InputNum + spcInputs) &&
                            !string.IsNullOrEmpty(inputNames[extOutController.InputNum + spcInputs]) &&
                            !string.IsNullOrEmpty(inputNames[InputNum + spcInputs]))
                        {
                            otherMasterName = inputNames[extOutController.InputNum + spcInputs];
                            thisMasterName = inputNames[InputNum + spcInputs];
                        }

                        // The three placeholders of the localized text are replaced with the
                        // quoted other name, this name and the device name. The message is posted,
                        // and the selection itself is kept.
                        NotificationSystem.Instance.AddMessage(((string)LocalizedString.GetStringResource("SupplementalAudioDeviceNotification"))
                                .Replace("|||-1|||", "\"" + otherMasterName + "\"").Replace("|||-2|||", "\"" + thisMasterName + "\"").Replace("|||-3|||", "\"" + extInput.Name + "\""), PriorityLevel.Default);
                    }
                }
            }
            else if(CurrentExternalSource.GetType() == typeof(NoneSourceModel))
            {
                // The None and follow entries are serialized without any duplicate check.
                HandleSelectedSourceChanged(InputSourceType.None);
            }
            else if (CurrentExternalSource.GetType() == typeof(FollowInputModel))
            {
                HandleSelectedSourceChanged(InputSourceType.FollowSource);
            }
        }

        private void ProcessVideoSourceOutputSelectionChanges()
        {
            // Video lists get no follow entry from PopulateFollowSources, so only the device and
            // None types are handled here.
            if (CurrentExternalSource.GetType() == typeof(ExternalInputModel))
            {
                HandleSelectedSourceChanged(InputSourceType.ExtSource);
            }
            else if (CurrentExternalSource.GetType() == typeof(NoneSourceModel))
            {
                HandleSelectedSourceChanged(InputSourceType.None);
            }
        }

        private void HandleSelectedSourceChanged(InputSourceType srcType)
        {
            // Finds the latest record for this model type and input, or a new empty one when none
            // exists.
            SerializedObject objectToSerialize = GetSerializedObject();
            // IndexOf compares with the list's elements, so a freshly created object gives -1
            // unless SerializedObject defines its own equality.
            int indxOfObjectToSerialize = m_ActiveOutputSources.IndexOf(objectToSerialize);
            // A negative input number skips everything, including the display name and routing.
            if (m_input_num >= 0 && CurrentExternalSource != null)
            {
                // Pads the shared list so the index can be written below. IndexOf returns -1 when
                // no entry matches, and then the new object is appended and its index used.
                if (indxOfObjectToSerialize < 0)
                {
                    // Appending a fresh record for a first selection keeps the index valid for the
                    // assignment below.
                    m_ActiveOutputSources.Add(objectToSerialize);
                    indxOfObjectToSerialize = m_ActiveOutputSources.Count - 1;
                }
                while (m_ActiveOutputSources.Count <= indxOfObjectToSerialize)
                {
                    m_ActiveOutputSources.Add(new SerializedObject());
                }

                // A new record replaces the old one. Its FormatName is not copied over; the format
                // lives on separately as the FormatName session attribute.
                SerializedObject newActiveOutputSource = new SerializedObject();
                if (srcType == InputSourceType.ExtSource)
                {
                    // The cast matches srcType, which the callers derive from the exact runtime
                    // type of the selection.
                    newActiveOutputSource.Name = (CurrentExternalSource as ExternalInputModel).Name;
                }
                else if (srcType == InputSourceType.None)
                {
                    newActiveOutputSource.Name = (CurrentExternalSource as NoneSourceModel).Name;
                }
                else if (srcType == InputSourceType.FollowSource)
                {
                    newActiveOutputSource.Name = (CurrentExternalSource as FollowInputModel).Name;
                }
                newActiveOutputSource.SrcType = srcType;
                // Every video alias maps to the input-side Video value, and every other value maps
                // to Audio.
                newActiveOutputSource.ModelType = m_ModelType == ExtOutModelType.Video
                    ? ExternalInputSourceController.ExtInModelType.Video
                    : ExternalInputSourceController.ExtInModelType.Audio;
                newActiveOutputSource.MappingIndex = m_input_num;
                // Update the item state
                m_ActiveOutputSources[indxOfObjectToSerialize] = newActiveOutputSource;

                //serialize changes
                SessionHandler appSessionHandler = SessionHandler.GetSessionHandler();
                // The same key format is read by AddOutputSerializedSources. For example,
                // FullSaveName "ExternalOutputsaux1" with input 3 gives "ExternalOutputsaux1_3".
                string outputType = String.Format("{0}_{1}", FullSaveName, m_input_num);
                // The four attributes written here are exactly those AddOutputSerializedSources
                // requires before it trusts a saved record.
                appSessionHandler.SetAttribute("SourceName", m_ActiveOutputSources[indxOfObjectToSerialize].Name, outputType, true);
                appSessionHandler.SetAttribute("SourceType", srcType.ToString(), outputType, true);
                appSessionHandler.SetAttribute("ModelType", m_ModelType.ToString(), outputType, true);
                appSessionHandler.SetAttribute("MappingIn", m_input_num.ToString(), outputType, true);

                // Setting the name here lets the audio duplicate check in
                // ProcessAudioSourceOutputSelectionChanges compare display names.
                SelectedSourceDisplayName = newActiveOutputSource.Name;

                if (srcType == InputSourceType.None)
                {
                    // None lowers switcher quality. The quality change only acts for video
                    // controllers that have a priority input.
                    SetInputQuality(false);
                    List<ExternalSourceModel> extNoneSource = ExternalOutSources.Where(
                            (ExternalSourceModel x) =>
                            {
                                return (x != null && x.InputSourceType == InputSourceType.None && !x.IsFollow);
                            }).ToList();
                    for (int i = 0; i < extNoneSource.Count; i++)
                    {
                        // Reference equality finds the selected None entry among the filtered
                        // ones.
                        if (CurrentExternalSource == extNoneSource[i])
                        {
                            // select type
                            if (m_ActiveOutputSources[indxOfObjectToSerialize].Name == (extNoneSource[i] as NoneSourceModel).Name)
                            {
                                // Clears Clocked and the destination on every device feeding this
                                // output, then removes the route.
                                SetExtSourcesToBlack();
                            }
                        }
                    }

                    // For the sound controller, the tee sound assignment is removed when nothing
                    // is selected.
                    if (IsSound && m_App != null)
                    {
                        TeeSoundConfig tsconfig = m_App.TeeSoundConfig;
                        if (tsconfig != null)
                        {
                            tsconfig.SendTeeExtSoundREM();
                        }
                    }
                }
                else if (srcType == InputSourceType.ExtSource)
                {
                    // A real device raises switcher quality for video before routing.
                    SetInputQuality(true);
                    List<ExternalSourceModel> extSources = ExternalOutSources.Where(
                            (ExternalSourceModel x) =>
                            {
                                return (x != null && x.InputSourceType == InputSourceType.ExtSource && !x.IsFollow);
                            }).ToList();
                    for (int i = 0; i < extSources.Count; i++)
                    {
                        ExternalInputModel extSource = extSources[i] as ExternalInputModel;
                        if (CurrentExternalSource == extSource)
                        {
                            // select type
                            if (m_ActiveOutputSources[indxOfObjectToSerialize].Name == extSource.Name)
                            {
                                // Subscribing means later format changes on the device are saved
                                // for this output.
                                extSource.ExtInput.FormatNoChanged += OnExtOutputFormatNoChanged;
                                // Points the chosen device at this output's destination and clears
                                // any other device holding it.
                                UpdateExtOutputFC3(extSource);
                            }
                        }
                    }

                    if (IsSound && m_App != null)
                    {
                        TeeSoundConfig tsconfig = m_App.TeeSoundConfig;
                        if (tsconfig != null)
                        {
                            tsconfig.SendTeeExtSoundREM();
                            // The old tee sound assignment is removed before the new one is sent.
                            tsconfig.SendTeeExtSoundASG();
                        }
                    }
                }
                else if (srcType == InputSourceType.FollowSource)
                {
                    // The first video-side selection, or null. SetFollowVideoSource does nothing
                    // with null, so a follow choice then changes no routing.
                    object selectedOutVideo = m_FollowOutSourceSelections.Count > 0 ? m_FollowOutSourceSelections[0] : null;
                    List<ExternalSourceModel> extSources = ExternalOutSources.Where(
                            (ExternalSourceModel x) =>
                            {
                                // Only follow entries are considered here, the opposite of the
                                // filters in the other two branches.
                                return (x != null && x.GetType() == typeof(FollowInputModel) && x.IsFollow);
                            }).ToList();
                    for (int i = 0; i < extSources.Count; i++)
                    {
                        FollowInputModel extSource = extSources[i] as FollowInputModel;
                        if (CurrentExternalSource == extSource)
                        {
                            // select type
                            if (m_ActiveOutputSources[indxOfObjectToSerialize].Name == extSource.Name)
                            {
                                // Makes the follow entry track the audio device named like the
                                // current video selection.
                                SetFollowVideoSource(selectedOutVideo, extSource);
                            }
                        }
                    }
                }
            }
        }

        private void PopulateExtOutputSourcesIfNecessary()
        {
            // Video and audio use separate device lists from the shared settings, and only the
            // list matching this controller is read.
            if (m_ModelType == ExtOutModelType.Video)
            {
                for (int i = 0; i < m_ExtOutputSettings.VideoOutputs.Count; i++)
                {
                    // A device is added only when no non-follow device entry already wraps that
                    // same object. This lets repeated calls after DataChanged avoid duplicates.
                    if (ExternalOutSources.Where(
                            (ExternalSourceModel x) =>
                           {
                               return (x != null && x.InputSourceType == InputSourceType.ExtSource && !x.IsFollow
                                && (x as ExternalInputModel).ExtInput == m_ExtOutputSettings.VideoOutputs[i]);
                           }).ToList().Count == 0)
                    {
                        // Devices must be marked available. When m_includeZennoNiaSources is
                        // false, devices whose Manufacturer equals the excluded value are skipped.
                        if (m_ExtOutputSettings.VideoOutputs[i].Available && //check to see if the external output has been disabled from the menu OutputProperties.xaml
                            (m_includeZennoNiaSources || m_ExtOutputSettings.VideoOutputs[i].Manufacturer != "ZennoNia"))
                        {
                            ExternalOutSources.Add(new ExternalInputModel(m_input_num, m_ExtOutputSettings.VideoOutputs[i].Name, true, m_ExtOutputSettings.VideoOutputs[i]));
                            // The flag is only ever set to true here. A later loss of devices does
                            // not reset it.
                            IsExtOutVideoSourceAvailable = true;
                        }
                    }
                }
            }
            else
            {
                // Read once per call and passed to IsPhoneControllerOutput for every device.
                string phonesDevice = Access.Setting("/audio/phones_device");
                // Only the exact text "true" enables this option; the comparison is
                // case-sensitive.
                bool defaultDevicesAsPhones = string.Compare(Access.Setting("/audio/use_default_device_as_phones"), "true") == 0;

                //HD-2683: to hide phone source in the user settings, need:
                //a. to be in Audio Output section of user settings
                //b. set phones_device to true, set phones_device value or use_default_device_as_phones to true
                bool removePhoneSourceFromOutputSourceList = string.Compare(Access.Setting("/audio/remove_phone_source_from_output_source_list"), "true") == 0;

                // Each audio device must pass every filter below before an entry is created for
                // it.
                for (int i = 0; i < m_ExtOutputSettings.AudioOutputs.Count; i++)
                {
                    if (ExternalOutSources.Where(
                            (ExternalSourceModel x) =>
                            {
                                return (x != null && x.InputSourceType == InputSourceType.ExtSource && !x.IsFollow
                                 && (x as ExternalInputModel).ExtInput == m_ExtOutputSettings.AudioOutputs[i]);
                            }).ToList().Count == 0)
                    {
                        // A null device name skips the device, so the Contains and StartsWith
                        // calls below never see null.
                        if (m_ExtOutputSettings.AudioOutputs[i].Available && 
                            m_ExtOutputSettings.AudioOutputs[i].Name != null) //check null value so that original behavior holds
                        {
                            //"Windows DirectSound" doesn't have "(Default)" in the name but still a default device
                            if (m_includeDefaultAudioDevice || !m_ExtOutputSettings.AudioOutputs[i].Name.Contains("(Default)"))
                            {
                                if (m_includeZennoNiaSources || m_ExtOutputSettings.AudioOutputs[i].Manufacturer != "ZennoNia")
                                {
                                    // Names starting with "_FIXED", or containing either
                                    // caller-feed marker, never appear as selectable outputs.
                                    if (!m_ExtOutputSettings.AudioOutputs[i].Name.StartsWith("_FIXED") &&
                                        !m_ExtOutputSettings.AudioOutputs[i].Name.Contains("Skype TX Caller") &&
                                        !m_ExtOutputSettings.AudioOutputs[i].Name.Contains("Skype TX (Caller"))
                                    {
                                        // Phone devices are filtered only when the remove setting
                                        // is "true". Otherwise IsPhoneControllerOutput is not
                                        // called.
                                        if (!removePhoneSourceFromOutputSourceList ||
                                            !IsPhoneControllerOutput(m_ExtOutputSettings.AudioOutputs[i], phonesDevice, defaultDevicesAsPhones))
                                        {
                                            ExternalOutSources.Add(new ExternalInputModel(m_input_num, m_ExtOutputSettings.AudioOutputs[i].Name, false,
                                                                                         m_ExtOutputSettings.AudioOutputs[i]));
                                            // The audio availability flag is only ever raised,
                                            // never cleared.
                                            IsExtOutAudioSourceAvailable = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void PopulateFollowSources()
        {
            if (m_ModelType == ExtOutModelType.Audio)
            {
                // The entry's name comes from the localized resource.
                // PopulateInitialOfflineOutputSources restores it only when a saved name equals
                // this text.
                ExternalOutSources.Add(new FollowInputModel(LocalizedString.GetStringResource("FollowVideoDestination"), m_input_num, InputSourceType.FollowSource));
            }
        }

        /// <summary>
        /// Adds the "None" entry. Its literal name is what PopulateInitialOfflineOutputSources,
        /// SetExtSourceToNone and the default setters compare against.
        /// </summary>
        private void PopulateNoneSources()
        {
            //For a 4 input system, allow the user to set the mapped external output source to none
            ExternalOutSources.Add(new NoneSourceModel("None"));
        }

        // Puts the ZennoNia 1-16 devices in the video output device source list
        private void SetNTKDefaultOutputVideoSource()
        {
            // The record starts with no name. It falls back to None when no hardware name matches.
            SerializedObject serObject = new SerializedObject();
            // Keeps only video devices whose Manufacturer equals the value used in
            // HardwareInputFormatStr.
            var extZennoNia = (m_ExtOutputSettings.VideoOutputs.Where(
             (Framework.UI.Video.External.VideoOutput x) =>
             {
                 return (x != null && x.Manufacturer == "ZennoNia");
             })).ToList();
            // Only outputs whose number is below the count of ZennoNia devices can get a default
            // device. Output 0 looks for the name "ZennoNia 1".
            if (extZennoNia.Count > 0 && m_input_num < extZennoNia.Count)
            {
                // For output 2 the formatted name ends in 3. It is compared case-insensitively
                // with each filtered device's full name.
                String ordinalString = String.Format(HardwareInputFormatStr, m_input_num + 1);
                for (int i = 0; i < extZennoNia.Count; i++)
                {
                    // Select the ordinal match based on the name ending in a number
                    if (String.Equals(ordinalString, extZennoNia[i].Name, StringComparison.OrdinalIgnoreCase))
                    {
                        serObject.Name = extZennoNia[i].Name;
                        serObject.SrcType = InputSourceType.ExtSource;
                        break;
                    }
                }
            }

            // No matching device gives a None record, so a video output never defaults to an
            // unrelated device.
            if (String.IsNullOrEmpty(serObject.Name))
            {
                serObject.Name = "None";
                serObject.SrcType = InputSourceType.None;
            }
            serObject.ModelType = ExternalInputSourceController.ExtInModelType.Video;
            serObject.MappingIndex = m_input_num;

            SelectedSourceDisplayName = serObject.Name;
            // The default record is appended to the shared list without saving it to the session;
            // it is saved later when the selection is processed.
            m_ActiveOutputSources.Add(serObject);
        }

        private void SetDefaultMatroxOutputVideoSource()
        {
            SessionHandler appSessionHandler = SessionHandler.GetSessionHandler();
            string outputType = String.Format("{0}_{1}", FullSaveName, m_input_num);
            // A saved format is reused even when no saved source record was restored.
            string format = appSessionHandler.GetAttribute("FormatName", outputType);

            // Only video devices from the IP output manufacturer are candidates.
            var extOutputs = (m_ExtOutputSettings.VideoOutputs.Where((VideoOutput x) =>
            {
                return (x != null && x.Manufacturer == "Matrox");
            })).ToList();

            // MAM-7520
            int ipVideoOutIndex = m_input_num >= NUM_SMPTE_OUT_SOURCES ? m_input_num - NUM_SMPTE_OUT_SOURCES + 1 : 0;
            // For output 4 the index is 1, giving "IP Out ch 1 on SFP A". For output 6 it is 3,
            // giving SFP B. Outputs below 4 get index 0, but their record is forced to None below.
            string ordinalString = String.Format(MatroxOutputNameFormatStr, ipVideoOutIndex, ipVideoOutIndex <= 2 ? "A" : "B");

            SerializedObject serObject = new SerializedObject();

            // The generated name is kept when no device matches, so the record can name a device
            // that is not in the list.
            serObject.Name = ordinalString;
            serObject.SrcType = InputSourceType.ExtSource;

            for (int i = 0; i < extOutputs.Count; i++)
            {
                // Matches by channel number only, through IsIPNameMatch. A device named "IP Out 2
                // ch 1 on SFP B" therefore still matches channel 1.
                if (IsIPNameMatch(ordinalString, extOutputs[i].Name) && m_input_num >= NUM_SMPTE_OUT_SOURCES)
                {
                    serObject.Name = extOutputs[i].Name;
                    serObject.SrcType = InputSourceType.ExtSource;
                    break;
                }
            }

            // Low output numbers always default to None, overriding any match.
            if (m_input_num < NUM_SMPTE_OUT_SOURCES)
            {
                serObject.Name = "None";
                serObject.SrcType = InputSourceType.None;
            }

            serObject.ModelType = ExternalInputSourceController.ExtInModelType.Video;
            serObject.MappingIndex = m_input_num;
            // Carries the saved format into the record, so PopulateInitialOfflineOutputSources can
            // apply it after selecting the device.
            serObject.FormatName = format;

            SelectedSourceDisplayName = serObject.Name;
            m_ActiveOutputSources.Add(serObject);
        }

        private void SetDefaultOutputAudioSource()
        {
            // The hardware lookup mirrors the video default. Output n looks for the audio device
            // whose name is HardwareInputFormatStr filled with n + 1.
            SerializedObject serObject = new SerializedObject();
            var extZennoNia = (m_ExtOutputSettings.AudioOutputs.Where(
             (Framework.UI.Video.External.AudioOutput x) =>
             {
                 return (x != null && x.Manufacturer == "ZennoNia");
             })).ToList();
            if (extZennoNia.Count > 0 && m_input_num < extZennoNia.Count)
            {
                String ordinalString = String.Format(HardwareInputFormatStr, m_input_num + 1);
                for (int i = 0; i < extZennoNia.Count; i++)
                {
                    // Select the ordinal match based on the name ending in a number
                    if (String.Equals(ordinalString, extZennoNia[i].Name, StringComparison.OrdinalIgnoreCase))
                    {
                        serObject.Name = extZennoNia[i].Name;
                        serObject.SrcType = InputSourceType.ExtSource;
                        break;
                    }
                }
            }

            //MAM-613: bind audio output(s) for aux output(s)
            //MAM-1465: fix mic output when setting up audio_vericual_input_match_on_OS in config.juice
            //(1) http://en.wikipedia.org/wiki/DirectSound v.s.
            //(2) http://en.wikipedia.org/wiki/List_of_speaker_manufacturers v.s.
            //(3) hardware device listed in User Settings window
            string audioOutput = Access.Setting("/external_inputs/default_audio_source");
            List<string> toBeBoundNames = new List<string>();
            if (!string.IsNullOrEmpty(audioOutput))
            {
                // The setting is lowercased and split on '|'. Each alternative is tried in order,
                // and the first one that matches any device name wins.
                audioOutput = audioOutput.ToLower();
                string[] strlist = audioOutput.Split('|');
                foreach (string val in strlist)
                {
                    // Collects every device name containing the alternative, not just the first.
                    // The aux index below picks from this list.
                    toBeBoundNames = m_ExtOutputSettings.AudioOutputs.Where(c => c.Name.ToLower().Contains(val)).Select(c => c.Name).ToList();
                    if (toBeBoundNames.Count > 0) break;  //take first match
                }
            }

            if (toBeBoundNames.Count > 0)
            {
                // Only "aux…" and "master" save names use the configured default source.
                if (SaveName.ToLower().StartsWith("aux") ||
                    SaveName.ToLower().Equals("master", StringComparison.OrdinalIgnoreCase))
                {
                    int idx = 0;

                    //1. for regular aux(0~10) outputs, (user can always change in User Settings window?)
                    //2. do the same to master
                    if (toBeBoundNames.Count > 1)
                    {
                        // For example, save name "aux2" with three matching names binds the name
                        // at index 2. A bare "aux" fails TryParse and binds nothing.
                        if (SaveName.ToLower().StartsWith("aux") && int.TryParse(SaveName.Substring(3), out idx) && toBeBoundNames.Count > idx)
                        {
                            serObject.Name = toBeBoundNames[idx];
                            serObject.SrcType = InputSourceType.ExtSource;
                        }
                        else if (SaveName.ToLower().Equals("master", StringComparison.OrdinalIgnoreCase))
                        {
                            // Master takes the first matching name.
                            serObject.Name = toBeBoundNames[0];
                            serObject.SrcType = InputSourceType.ExtSource;
                        }
                    }
                }
            }
            else if (string.Equals(SaveName, "master", StringComparison.OrdinalIgnoreCase) &&
                Access.ProductType() != ProductType.IO3TR && Access.ProductType() != ProductType.IO3TRRevB)
            {
                // Every '|' part must appear in the lowercased device name. For example,
                // "usb|line" matches "Line Out (USB Audio)" and not "Speakers (USB Audio)".
                string lineOutDevice = Access.Setting("/audio/line_out_device").ToLower();
                if (!string.IsNullOrEmpty(lineOutDevice))
                {
                    var deviceNames = lineOutDevice.ToLower().Split('|');
                    if (deviceNames.Length > 0)
                    {
                        for (int i = 0; i < m_ExtOutputSettings.AudioOutputs.Count; i++)
                        {
                            if (deviceNames.All(m_ExtOutputSettings.AudioOutputs[i].Name.ToLower().Contains))
                            {
                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("Using {0} as line_out_device: {1}", m_ExtOutputSettings.AudioOutputs[i].Name, lineOutDevice), "CUIEXT");
                                serObject.Name = m_ExtOutputSettings.AudioOutputs[i].Name;
                                serObject.SrcType = InputSourceType.ExtSource;
                                break;
                            }
                        }
                    }
                }
            }

            if (String.IsNullOrEmpty(serObject.Name))
            {
                // Without a match the output follows video when follow is enabled, otherwise it is
                // None.
                serObject.Name = m_EnableFollowSrc ? LocalizedString.GetStringResource("FollowVideoSource") : "None";
                serObject.SrcType = m_EnableFollowSrc ? InputSourceType.FollowSource : InputSourceType.None;
            }
            serObject.ModelType = ExternalInputSourceController.ExtInModelType.Audio;
            serObject.MappingIndex = m_input_num;

            SelectedSourceDisplayName = serObject.Name;
            m_ActiveOutputSources.Add(serObject);
        }

        //call by shortcuts
        private void SetOutputFormatName(string formatName)
        {
            // Used while restoring and while following. It resolves the device exactly as
            // SetFormatByName does.
            if (CurrentExternalSource == null)
            {
                return;
            }

            ExternalOutput.Input extOutput = null;

            if (CurrentExternalSource.GetType() == typeof(ExternalInputModel))
            {
                extOutput = (CurrentExternalSource as ExternalInputModel).ExtInput;
            }
            else if (CurrentExternalSource.GetType() == typeof(FollowInputModel))
            {
                FollowInputModel followInput = CurrentExternalSource as FollowInputModel;
                if (followInput != null && followInput.CurrentAudioInput != null &&
                    followInput.InputSourceType == InputSourceType.ExtSource &&
                    followInput.FollowingIndex == m_input_num)
                {
                    extOutput = followInput.CurrentAudioInput as ExternalOutput.Input;
                }
            }

            if (extOutput != null)
            {
                // An unmatched name leaves FormatNo unchanged.
                for (int i = 0; i < extOutput.FormatNamesList.Count; i++)
                {
                    if (string.Equals(formatName, extOutput.FormatNamesList[i], StringComparison.OrdinalIgnoreCase))
                    {
                        extOutput.FormatNo = i;
                        break;
                    }
                }
            }
        }

        private void SetFormatNameSettings(ExternalOutput.Input extOutput)
        {
            //serialize changes
            string formatName = string.Empty;
            // An out-of-range FormatNo, such as -1, stores an empty format name.
            if (extOutput.FormatNo >= 0 &&
                extOutput.FormatNo < extOutput.FormatNamesList.Count())
            {
                formatName = extOutput.FormatNamesList[extOutput.FormatNo];
            }

            SessionHandler appSessionHandler = SessionHandler.GetSessionHandler();
            string outputType = String.Format("{0}_{1}", FullSaveName, m_input_num);
            // Saved under the same per-output key as the source attributes.
            appSessionHandler.SetAttribute("FormatName", formatName, outputType, true);
        }

        /// <summary>
        /// Returns the type of the selected source.
        /// </summary>
        public InputSourceType GetSelectedSourceType()
        {
            // Maps the selection's exact runtime type. Subclasses and any other type report None.
            if (CurrentExternalSource == null)
            {
                return InputSourceType.None;
            }
            if (CurrentExternalSource.GetType() == typeof(NoneSourceModel))
            {
                return InputSourceType.None;
            }
            else if (CurrentExternalSource.GetType() == typeof(ExternalInputModel))
            {
                return InputSourceType.ExtSource;
            }
            else if (CurrentExternalSource.GetType() == typeof(FollowInputModel))
            {
                return InputSourceType.FollowSource;
            }
            return InputSourceType.None;
        }

        private void AddOutputSerializedSources()
        {
            try
            {
                // The first controller to run creates the shared list. Later controllers append to
                // it.
                if (m_ActiveOutputSources == null)
                {
                    m_ActiveOutputSources = new List<SerializedObject>();
                }

                SessionHandler appSessionHandler = SessionHandler.GetSessionHandler();
                string outputType = String.Format("{0}_{1}", FullSaveName, m_input_num);
                string name = appSessionHandler.GetAttribute("SourceName", outputType);
                string stype = appSessionHandler.GetAttribute("SourceType", outputType);
                string type = appSessionHandler.GetAttribute("ModelType", outputType);
                string input = appSessionHandler.GetAttribute("MappingIn", outputType);
                string format = appSessionHandler.GetAttribute("FormatName", outputType);

                SerializedObject serObject = new SerializedObject();
                // When SMPTE output is enabled, outputs at or above NUM_SMPTE_OUT_SOURCES ignore
                // any saved record and are always recalculated from the device list.
                bool isIPSDIOut = EnableSmpte2110SourcesOut && m_input_num >= NUM_SMPTE_OUT_SOURCES;
                // All four source attributes must be present. FormatName is optional and may be
                // empty.
                if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(stype) && !String.IsNullOrEmpty(type) && !String.IsNullOrEmpty(input) && !isIPSDIOut)
                {
                    serObject.Name = name;
                    // Enum.Parse throws on text that is not an enum name, and int.Parse throws on
                    // non-numeric text. Either lands in the catch below.
                    serObject.SrcType = ((InputSourceType)Enum.Parse(typeof(InputSourceType), stype));
                    serObject.ModelType = ((ExternalInputSourceController.ExtInModelType)Enum.Parse(typeof(ExternalInputSourceController.ExtInModelType), type));
                    serObject.MappingIndex = int.Parse(input);
                    serObject.FormatName = format;
                    SelectedSourceDisplayName = serObject.Name;
                    m_ActiveOutputSources.Add(serObject);
                }
                else
                {
                    // Without a usable saved record, the default setter for this model type adds
                    // one.
                    if (m_ModelType == ExtOutModelType.Video)
                    {
                        if (!EnableSmpte2110SourcesOut)
                        {
                            SetNTKDefaultOutputVideoSource();
                        }
                        else
                        {
                            SetDefaultMatroxOutputVideoSource();
                        }
                    }
                    else
                    {
                        SetDefaultOutputAudioSource();
                    }
                }
            }
            catch
            {
                return;
            }

            // This sets the default operating master line output level if one is set in /audio/line_out_device and /audio/line_out_device_level
            if (string.Equals(SaveName, "master", StringComparison.OrdinalIgnoreCase) &&
                Access.ProductType() != ProductType.IO3TR && Access.ProductType() != ProductType.IO3TRRevB)
            {
                // Only master on the products not excluded applies a level. The device is chosen
                // by the same all-parts match used for the default line-out.
                string lineOutDevice = Access.Setting("/audio/line_out_device").ToLower();
                if (!string.IsNullOrEmpty(lineOutDevice))
                {
                    string lineOutDeviceLevel = Access.Setting("/audio/line_out_device_level").ToLower();
                    // Starts at 100. When a level string is present but not a number, TryParse
                    // sets the level to 0.
                    int level = 100;
                    if (!string.IsNullOrEmpty(lineOutDeviceLevel))
                    {
                        int.TryParse(lineOutDeviceLevel, out level);
                    }
                    // Every '|' part must occur in the lowercased device name, and the first
                    // device that matches all parts gets the level.
                    var deviceNames = lineOutDevice.ToLower().Split('|');
                    for (var i = 0; i < m_ExtOutputSettings.AudioOutputs.Count; i++)
                    {
                        bool allMatch = true;
                        foreach (string deviceName in deviceNames)
                        {
                            if (!m_ExtOutputSettings.AudioOutputs[i].Name.ToLower().Contains(deviceName))
                            {
                                allMatch = false;
                                break;
                            }
                        }
                        if (allMatch)
                        {
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("Using {0} as line_out_device: {1} Level: {2}", 
                                m_ExtOutputSettings.AudioOutputs[i].Name, lineOutDevice, level), "CUIEXT");
                            // The level is written straight onto the shared device object, outside
                            // any ChangeBlock.
                            m_ExtOutputSettings.AudioOutputs[i].WindowsDeviceLevel = level;
                            break;
                        }
                    }
                }
            }
        }

        private void SetFollowVideoSource(object selectedVideoSource, FollowInputModel followInput)
        {
            // Acts only on follow entries with IsFollow set and on a non-null video selection.
            if (selectedVideoSource != null && followInput != null && followInput.IsFollow)
            {
                if (selectedVideoSource.GetType() == typeof(ExternalInputModel))
                {
                    ExternalInputModel selectedInputSource = selectedVideoSource as ExternalInputModel;
                    if (selectedInputSource != null)
                    {
                        // Switching the type to ExtSource is what lets SetFormatByName and
                        // SetOutputFormatName act on a follow entry.
                        followInput.InputSourceType = InputSourceType.ExtSource;
                        // Refreshes the device list first, so a device that has just appeared can
                        // be matched.
                        PopulateExtOutputSourcesIfNecessary();
                        // Clears this output's destination on every device before the matching
                        // device is routed.
                        SetExtSourcesToBlack();
                        List<ExternalSourceModel> extSources = ExternalOutSources.Where(
                            (ExternalSourceModel x) =>
                            {
                                return (x != null && x.InputSourceType == InputSourceType.ExtSource && !x.IsFollow);
                            }).ToList();
                        for (int i = 0; i < extSources.Count; i++)
                        {
                            if (extSources[i].GetType() == typeof(ExternalInputModel))
                            {
                                ExternalInputModel extSource = extSources[i] as ExternalInputModel;
                                if(extSource != null)
                                {
                                    // Matches the audio device whose name equals the selected
                                    // video source's name. Without such a device, routing stays
                                    // cleared.
                                    if (extSource.Name == selectedInputSource.Name)
                                    {
                                        // The follow entry now exposes that device's audio input,
                                        // which UpdateExtOutputFC3 and the format setters read.
                                        followInput.CurrentAudioInput = extSource.CurrentAudioInput;
                                        extSource.ExtInput.FormatNoChanged += OnExtOutputFormatNoChanged;

                                        SessionHandler appSessionHandler = SessionHandler.GetSessionHandler();
                                        string outputType = String.Format("{0}_{1}", FullSaveName, m_input_num);
                                        string format = appSessionHandler.GetAttribute("FormatName", outputType);
                                        // A saved format is applied again only when the device
                                        // offers it. Otherwise the device's current format is
                                        // saved instead.
                                        if (!String.IsNullOrEmpty(format) && extSource.ExtInput.FormatNamesList.Contains(format))
                                        {
                                            SetOutputFormatName(format);
                                        }
                                        else
                                        {
                                            //serialize changes
                                            SetFormatNameSettings(extSource.ExtInput);
                                        }

                                        // Routes the matched device to this output's destination.
                                        UpdateExtOutputFC3(extSource);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (selectedVideoSource.GetType() == typeof(NoneSourceModel))
                {
                    // A None video selection blanks this audio output as well.
                    followInput.InputSourceType = InputSourceType.None;
                    SetExtSourcesToBlack();
                }
            }
        }

        private SerializedObject GetSerializedObject()
        {
            // Records are matched only by model type and input index. Two audio controllers with
            // different save names but the same input share and overwrite each other's records.
            var extOutputSource = m_ActiveOutputSources.Where(
            (SerializedObject src) =>
            {
                return (pred(src));
            }).ToList();

            if (extOutputSource.Count == 0)
            {
                // The empty object has a null Name. PopulateInitialOfflineOutputSources stops on
                // that.
                return new SerializedObject();
            }

            // The last match wins, so the most recently appended or replaced record is used.
            return extOutputSource.Last();

            bool pred(SerializedObject src)
            {
                return m_ModelType == ExtOutModelType.Video ?
                                    (src.ModelType == ExternalInputSourceController.ExtInModelType.Video && src.MappingIndex == m_input_num) :
                                        (src.ModelType == ExternalInputSourceController.ExtInModelType.Audio && src.MappingIndex == m_input_num);
            }
        }

        //set initial output source based on user configuration when UI is launched
        private void PopulateInitialOfflineOutputSources()
        {
            SerializedObject newActiveOutputSource = GetSerializedObject();
            // With no record, the current selection is kept.
            if (newActiveOutputSource.Name == null)
            {
                return;
            }

            string sourceName = newActiveOutputSource.Name;
            InputSourceType sourceType = newActiveOutputSource.SrcType;
            String srcFormatName = newActiveOutputSource.FormatName;

            // The "None" name is checked before the type, so a None record is selected whatever
            // its SrcType says.
            if (sourceName == "None")
            {
                List<ExternalSourceModel> extNoneSource = ExternalOutSources.Where(
                    (ExternalSourceModel x) =>
                   {
                       return (x != null && x.InputSourceType == InputSourceType.None && !x.IsFollow);
                   }).ToList();
                for (int i = 0; i < extNoneSource.Count; i++)
                {
                    if ((extNoneSource[i] as NoneSourceModel).Name == sourceName)
                    {
                        // If this differs from the current value, the callback serializes and
                        // routes.
                        CurrentExternalSource = extNoneSource[i];
                        break;
                    }
                }
            }
            else if (sourceType == InputSourceType.ExtSource)
            {
                List<ExternalSourceModel> extSources = ExternalOutSources.Where(
                    (ExternalSourceModel x) =>
                    {
                        return (x != null && x.InputSourceType == InputSourceType.ExtSource && !x.IsFollow);
                    }).ToList();
                for (int i = 0; i < extSources.Count; i++)
                {
                    ExternalInputModel currentSource = extSources[i] as ExternalInputModel;
                    // Matched by exact, case-sensitive name. A saved device that is absent from
                    // the list leaves the selection unchanged.
                    if (currentSource.Name == sourceName)
                    {
                        CurrentExternalSource = currentSource;

                        if (String.IsNullOrEmpty(srcFormatName))
                        {
                            break;
                        }
                        // The format is applied after selection, because the setter resolves the
                        // device from CurrentExternalSource.
                        SetOutputFormatName(srcFormatName);

                        break;
                    }
                }
            }
            else if (sourceType == InputSourceType.FollowSource)
            {
                for (int i = 0; i < ExternalOutSources.Count; i++)
                {
                    if (ExternalOutSources[i].GetType() != typeof(FollowInputModel))
                    {
                        continue;
                    }
                    // Selects only a follow entry whose name equals the saved name exactly.
                    if (sourceName == (ExternalOutSources[i] as FollowInputModel).Name && (ExternalOutSources[i] as FollowInputModel).IsFollow)
                    {
                        CurrentExternalSource = ExternalOutSources[i];

                        if (String.IsNullOrEmpty(srcFormatName))
                        {
                            break;
                        }
                        SetOutputFormatName(srcFormatName);

                        break;
                    }
                }
            }
        }

        private void SetExtSourcesToBlack()
        {
            // For video output 1 the name is "extout|video|1:frame". The ":frame" suffix keeps
            // output 1 from matching "extout|video|11:frame".
            string destName = m_ModelType == ExtOutModelType.Video ?
                string.Format("extout|video|{0}:frame", m_input_num) : string.Format("extout|audio|{0}:frame", m_input_num);
            // The block is repeated until ChangedAndSync reports that the edits were committed, so
            // the loop body must be able to run again.
            using (var block = new OutputSettings.ChangeBlock(m_ExtOutputSettings))
            {
                do
                {
                    if (m_ModelType == ExtOutModelType.Video)
                    {
                        foreach (VideoOutput extOutput in m_ExtOutputSettings.VideoOutputs)
                        {
                            if (extOutput.Fc3Destination.Contains(destName))
                            {
                                // Devices that no longer feed this output stop being clocked.
                                extOutput.Clocked = false;
                                extOutput.Fc3Destination = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        foreach (AudioOutput extOutput in m_ExtOutputSettings.AudioOutputs)
                        {
                            if (extOutput.Fc3Destination.Contains(destName))
                            {
                                extOutput.Clocked = false;
                                extOutput.Fc3Destination = string.Empty;
                            }
                        }
                    }
                }
                while (!m_ExtOutputSettings.Owner.ChangedAndSync(block));
            }
            // Runs after the block, so the route is removed after the devices have let go of the
            // destination.
            RemoveFC3Destination(destName);
        }

        /// <summary>
        /// Set the SelectedSource to "None" if the user selects "None" from the User Settings dropdown
        /// </summary>
        public void SetExtSourceToNone()
        {
            // Matches on the literal name "None". If None is already selected, assigning the same
            // object raises no change callback.
            List<ExternalSourceModel> extNoneSource = ExternalOutSources.Where(
                (ExternalSourceModel x) =>
                {
                    return (x != null && x.InputSourceType == InputSourceType.None && !x.IsFollow);
                }).ToList();

            for (int i = 0; i < extNoneSource.Count; i++)
            {
                if (extNoneSource[i].Name == "None")
                {
                    // select "None"
                    CurrentExternalSource = extNoneSource[i];
                }
            }
        }

        private void UpdateExtOutputFC3(ExternalInputModel model)
        {
            var destName = m_ModelType == ExtOutModelType.Video ?
                string.Format("extout|video|{0}:frame", m_input_num) : string.Format("extout|audio|{0}:frame", m_input_num);

            // Video uses the model's video input and audio its audio input. Devices are then
            // compared with it by reference.
            object sourceInput = m_ModelType == ExtOutModelType.Video ? model.CurrentVideoInput : model.CurrentAudioInput;
            // The old route is dropped before the device flags are rewritten, so the route is only
            // added back if some device holds the destination afterwards.
            RemoveFC3Destination(destName);
            using (var block = new OutputSettings.ChangeBlock(m_ExtOutputSettings))
            {
                do
                {
                    // Don't clock read out anything until its feeding somewhere at least once
                    if (m_ModelType == ExtOutModelType.Video)
                    {
                        foreach (VideoOutput extOutput in m_ExtOutputSettings.VideoOutputs)
                        {
                            if (extOutput == sourceInput)
                            {
                                // When using this configuration still don't clock if the output will
                                // not be used by anything, i.e. a Matrox output that is not used if
                                // you are running an IO 4K+ with a breakaway box
                                if (!extOutput.Fc3Destination.Contains(destName) || !extOutput.Clocked)
                                {
                                    // Clocks only ZennoNia devices, and only when ZennoNia output is
                                    // enabled. Every other device gets the destination but stays
                                    // unclocked.
                                    extOutput.Clocked = EnableZennoNiaSourcesOut && extOutput.Manufacturer == "ZennoNia";
                                    // The destination is replaced, not appended, so a device feeds
                                    // at most one output.
                                    extOutput.Fc3Destination = destName;
                                }
                            }
                            else if (extOutput.Fc3Destination.Contains(destName))
                            {
                                extOutput.Clocked = false;
                                extOutput.Fc3Destination = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        foreach (AudioOutput extOutput in m_ExtOutputSettings.AudioOutputs)
                        {
                            if (extOutput == sourceInput)
                            {
                                if (!extOutput.Fc3Destination.Contains(destName) || !extOutput.Clocked)
                                {
                                    // The audio branch uses the same clocking rule as video:
                                    // clocked only for the enabled hardware manufacturer.
                                    extOutput.Clocked = EnableZennoNiaSourcesOut && extOutput.Manufacturer == "ZennoNia";
                                    extOutput.Fc3Destination = destName;
                                }
                            }
                            else if (extOutput.Fc3Destination.Contains(destName))
                            {
                                extOutput.Clocked = false;
                                extOutput.Fc3Destination = string.Empty;
                            }
                        }
                    }

                    // The route is added only while some device still holds the destination. This
                    // runs inside the retry loop, so it repeats whenever the block is repeated.
                    if (m_ModelType == ExtOutModelType.Video ?
                        m_ExtOutputSettings.VideoOutputs.Any(x => x.Fc3Destination.Contains(destName)) :
                        m_ExtOutputSettings.AudioOutputs.Any(x => x.Fc3Destination.Contains(destName)))
                    {
                        AddFC3Destination(destName);
                    }
                }
                while (!m_ExtOutputSettings.Owner.ChangedAndSync(block));
            }
        }

        /// <summary>
        /// Set the input quality for External "Video" Output if needed
        /// </summary>
        /// <param name="useHighQuality">true if quality is high</param>
        private void SetInputQuality(bool useHighQuality)
        {
            // Quality is tracked only for video controllers.
            if (m_App == null || m_ModelType != ExtOutModelType.Video)
                return;

            if (m_switcherInputPriority == null)
                return;

            // Runs on the UI thread when needed, since the switcher input and this controller's
            // property are touched.
            NetUtilities.InvokeIfNecessary(new Action(() =>
            {
                // The input controller at the same index, if any, shares the switcher input's
                // display reference.
                ExternalInputSourceController extInController = m_App.ExtInputVideoSourceControllerList.Count > m_input_num ?
                m_App.ExtInputVideoSourceControllerList[m_input_num] : null;

                UseHighQuality = useHighQuality;
                
                int displayRefCount = 0;

                // The count is raised only from 0, and only when the new quality is high, so one
                // controller adds at most 1.
                if (UseHighQuality && m_switcherInputPriority.DisplayRefCount == 0)
                {
                    displayRefCount = 1;
                }
                else if (!UseHighQuality && m_switcherInputPriority.DisplayRefCount > 0)
                {
                    // For example, with the count at 1, a low request while the input controller
                    // still wants high quality leaves the count at 1.
                    if (!(extInController !=null && extInController.UseHighQuality))
                    {
                        displayRefCount = -1;
                    }
                }
                if (displayRefCount != 0)
                {
                    // The increment is repeated until the change block commits.
                    using (var block = new RootViewModel.ChangeBlock(m_App.SwitcherInputPriority))
                    {
                        do
                        {
                            m_switcherInputPriority.DisplayRefCount += displayRefCount;
                        }
                        while (!m_App.SwitcherInputPriority.Owner.ChangedAndSync(block));
                    }
                }
            }));
        }

        /// <summary>
        /// Returns true if the output is a phone controller output
        /// </summary>
        /// <param name="audioOutput"></param>
        /// <returns></returns>
        private bool IsPhoneControllerOutput(AudioOutput audioOutput, string specifiedPhonesDevice = null, bool setDefaultdeviceAsPhones = false)
        {
            //"Speakers (Realtek High Definition Audio)" and "Realtek High Definition Audio(SST)" are both phone controller device but the second one does not have "Speakers" in name
            if (!String.IsNullOrEmpty(specifiedPhonesDevice))
            {
                // When a phones device is configured, only its '|' parts decide. The
                // default-device and speaker rules below are skipped.
                var deviceNames = specifiedPhonesDevice.ToLower().Split('|');
                if (deviceNames.Length > 0 && deviceNames.All(audioOutput.Name.ToLower().Contains))
                {
                    return true;
                }
                return false;
            }

            // The default-device rule excludes names containing "asio".
            if (setDefaultdeviceAsPhones && audioOutput.Name.Contains("(Default)") && !audioOutput.Name.ToLower().Contains("asio"))
            {
                return true;
            }
            else if (audioOutput.Name.Contains("Realtek High Definition Audio") && audioOutput.Name.Contains("Speakers"))
            {
                return true;
            }

            //A2v4: default device in User Settings
            if (audioOutput.Name.Contains("(Default)"))
            {
                // Any name containing "(Default)" returns true even when setDefaultdeviceAsPhones
                // is false.
                return true;
            }

            return false;
        }

        // This is used for Matroxes
        private bool IsIPNameMatch(string srcName, string dstName)
        {
            // An optional number may sit between "IP Out" and "ch". Only the channel group is
            // compared.
            Regex match = new Regex(@"IP Out\s+(\d+\s+)?ch (?<channel>\d+) on SFP.*");
            Match srcMatch = match.Match(srcName);
            if (!srcMatch.Success)
                return false;
            Match dstMatch = match.Match(dstName);
            if (!dstMatch.Success)
                return false;
            // For example, "IP Out ch 2 on SFP A" and "IP Out 3 ch 2 on SFP B" both give channel 2
            // and therefore match.
            int srcChannel = Int32.Parse(srcMatch.Groups["channel"].Value);
            int dstChannel = Int32.Parse(dstMatch.Groups["channel"].Value);
            return srcChannel == dstChannel;
        }
        #region Output FC3 configuration

        private void AddFC3Destination(string fc3name)
        {
            // Map source
            if (m_ModelType == ExtOutModelType.Video)
            {
                // The video route's source comes from the input controller at this output's index.
                // NULL means there is nothing to route.
                TeeInID_Video srcID = m_App.ExtInputVideoSourceControllerList[m_input_num].GetTeeInIDForVideo();
                if (srcID == TeeInID_Video.NULL)
                    return;

                // Map destinations
                TeeConfig tconfig = m_App.TeeConfig;
                if (tconfig != null)
                {
                    // The tee output is cleared first, so it has a single source after Route.
                    TeeOutID_Video outputDest = tconfig.IndexToVidOutID_ExtOut(m_input_num);
                    tconfig.Clear(outputDest);
                    tconfig.Route(srcID, outputDest);
                }
            }
            else  //audio
            {
                if (_using_audio_ctrl_module)
                {
                    // Produces <audio_update><audio><add_destination name="…"
                    // in="n"/></audio></audio_update>, using the destination name and this
                    // output's index.
                    XElement rootElement = new XElement("audio_update");
                    rootElement.Add(new XElement("audio",
                        new XElement("add_destination",
                            new XAttribute("name", fc3name),
                            new XAttribute("in", m_input_num))));

                    SendXml(rootElement.ToString(), "audio_control:command");
                }
                // Without the audio control module, audio destinations need no explicit command.
                return;
            }
        }

        /// <summary>
        /// Configure the external output TEE based on the source signal the ext output is fed
        /// from. This may be used directionally from a preset recall.
        /// </summary>
        /// <param name="index"></param>
        public void SetExternalOutputFC3OnInputSourceChange(int index)
        {
            // The name uses the index parameter, while AddFC3Destination routes video by
            // m_input_num.
            var destName = m_ModelType == ExtOutModelType.Video ?
               string.Format("extout|video|{0}:frame", index) : string.Format("extout|audio|{0}:frame", index);
            // Routing is rebuilt only when a video device already holds the destination.
            if (m_ExtOutputSettings.VideoOutputs.Any(x => x.Fc3Destination.Contains(destName)))
            {
                AddFC3Destination(destName);
            }
        }

        private void RemoveFC3Destination(string fc3name)
        {
            // For video the tee output is cleared, and the fc3name argument is not used.
            if (m_ModelType == ExtOutModelType.Video)
            {
                TeeConfig tconfig = m_App.TeeConfig;
                if (tconfig != null)
                {
                    TeeOutID_Video outputDest = tconfig.IndexToVidOutID_ExtOut(m_input_num);
                    tconfig.Clear(outputDest);
                }
            }
            else  // audio
            {
                if (_using_audio_ctrl_module)
                {
                    // The counterpart of the add message: it only names the destination to remove.
                    XElement rootElement = new XElement("audio_update");
                    rootElement.Add(new XElement("audio",
                        new XElement("remove_destination",
                            new XAttribute("name", fc3name))));

                    SendXml(rootElement.ToString(), "audio_control:command");
                }
            }
        }

        private void SendXml(string msg, string dest)
        {
            var xmlMsg = new Xml(msg);
            // Sends at most 10 times, sleeping 100 ms after each failure. Ten failures block the
            // calling thread for about one second, and the final failure is not reported.
            int triesCount = 0;
            bool sendSuccess = true;
            do
            {
                sendSuccess = xmlMsg.Send(dest);
                if (!sendSuccess)
                {
                    triesCount++;
                    Thread.Sleep(100);
                }
            } while (!sendSuccess && triesCount < 10);
        }
        #endregion Output FC3 configuration

        /// <summary>
        /// Set once in the constructor from the save name.
        /// </summary>
        private bool IsSound { get; set; }

        #region IDisposable Members

        private Boolean _Disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// A second call does nothing. The flag also stops dispatcher work and destination
        /// shortcuts that arrive afterwards.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    if (m_ExtOutputSettings != null)
                    {
                        // The settings object is static, so without this the event would keep the
                        // controller reachable and refreshing.
                        m_ExtOutputSettings.DataChanged -= m_ExtOutputSettings_DataChanged;
                    }
                    // Detaches from whichever collection FollowOutSourceSelections currently
                    // holds.
                    FollowOutSourceSelections.CollectionChanged -= OnFollowOutSourceSelectionsCollectionChanged;
                    if (ExternalOutSources != null)
                    {
                        // After this ExternalOutSources is null. Pending dispatcher actions and
                        // destination shortcuts check _Disposed before touching it.
                        ExternalOutSources.Dispose();
                        ExternalOutSources = null;
                    }
                }
                _Disposed = true;
            }
        }
        #endregion
    }
}
