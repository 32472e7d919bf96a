/*
 * Keeps, for one numbered external output bus of either video or audio, the list of sources a user
 * can pick, and turns each pick into hardware routing. The list starts with a None entry. Audio
 * buses then get a follow entry when following is enabled, and the list ends with wrappers for
 * qualifying outputs from one settings object shared by every instance, which is refreshed on the
 * UI dispatcher after that object reports a change. Setting CurrentExternalSource runs a property
 * callback that saves the choice to the session and updates the display name. It then clears or
 * claims a destination string on the outputs inside a retried change block, before rewiring the
 * shared tee configuration. Formats and destinations can also be chosen by name through the
 * shortcut handlers, and Dispose detaches the instance from the shared settings.
 */
using Framework.UI.Video;
using Framework.UI.Video.External;
using External = Framework.UI.Video.External;
using Framework.UI.Video.Switcher.InputPriority;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows;
using System.Linq;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using Framework.UI.Localization;
using FrameWork.Win32Utilities;
using Components.UI.Config;

namespace Components.UI.Ext
{
    /// <summary>
    /// Derives from DependencyObject so the selection, the availability flags and the display name
    /// can be bound, and so a change to CurrentExternalSource can drive routing through a property
    /// callback. Like any DependencyObject, it belongs to the thread that created it.
    /// </summary>
    public class ExternalOutputTeeController : DependencyObject, IDisposable
    {
        #region Design

        #region Usings

        #endregion Usings

        #region Dependency Properties definition

        /// <summary>
        /// Shared by every instance and created once by the static constructor. Every instance
        /// subscribes to its DataChanged event and scans the same VideoOutputs and AudioOutputs
        /// objects, so the Fc3Destination and Clocked values one controller writes are the values
        /// the others test.
        /// </summary>
        private static External.OutputSettings m_ExtOutputSettings = null;

        /// <summary>
        /// Holds the selected list entry: a NoneSourceModel, FollowInputModel or ExternalInputModel
        /// taken from ExternalOutSources. Its callback starts all routing work. WPF only calls it
        /// when the value actually changes, so assigning the entry that is already selected does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty CurrentExternalSourceProperty =
                                DependencyProperty.Register("CurrentExternalSource",
                                typeof(object),
                                typeof(ExternalOutputTeeController),
                                new UIPropertyMetadata(null, OnCurrentExternalSourcePropertyChanged));

        /// <summary>
        /// Starts false and is set to true by PopulateExtOutputSourcesIfNecessary when a video
        /// output entry is added; nothing in this class sets it back to false.
        /// </summary>
        public static readonly DependencyProperty IsExtOutVideoSourceAvailableProperty =
                                DependencyProperty.Register("IsExtOutVideoSourceAvailable",
                                typeof(bool),
                                typeof(ExternalOutputTeeController),
                                new UIPropertyMetadata(false));

        /// <summary>
        /// Audio counterpart of the flag above, set to true when the first audio output entry is
        /// added.
        /// </summary>
        public static readonly DependencyProperty IsExtOutAudioSourceAvailableProperty =
                                DependencyProperty.Register("IsExtOutAudioSourceAvailable",
                                typeof(bool),
                                typeof(ExternalOutputTeeController),
                                new UIPropertyMetadata(false));

        /// <summary>
        /// Starts as the literal "Unknown" until HandleSelectedSourceChanged or one of the
        /// default-source methods writes an entry name into it.
        /// </summary>
        public static readonly DependencyProperty SelectedSourceDisplayNameProperty =
                                DependencyProperty.Register("SelectedSourceDisplayName",
                                typeof(string),
                                typeof(ExternalOutputTeeController),
                                new UIPropertyMetadata("Unknown"));

        /// <summary>
        /// The entries offered to the user, in the order built by the constructor: the None entry,
        /// the follow entry on audio buses, then one ExternalInputModel per qualifying output.
        /// UpdateBiDirectionalSources moves entries between this list and
        /// m_FilteredExternalOutSources, and Dispose sets it to null.
        /// </summary>
        public ThreadSafeObservableCollection<ExternalSourceModel> ExternalOutSources { get; set; } = new ThreadSafeObservableCollection<ExternalSourceModel>();
        /// <summary>
        /// Holds the video selection that an audio follow entry tracks; only its first item is ever
        /// read, both when follow is selected and when new items arrive.
        /// </summary>
        ObservableCollection<object> m_FollowOutSourceSelections = new ObservableCollection<object>();
        /// <summary>
        /// Entries withheld from the visible list because their paired input is in use.
        /// PopulateExtOutputSourcesIfNecessary skips any output whose Name is here, so a refresh
        /// from the settings does not bring them back.
        /// </summary>
        ThreadSafeObservableCollection<ExternalSourceModel> m_FilteredExternalOutSources = new ThreadSafeObservableCollection<ExternalSourceModel>();


        /// <summary>
        /// Read once per process; when true, ZennoNia outputs are set to Clocked as they are routed
        /// in UpdateExtOutputFC3.
        /// </summary>
        public static bool EnableZennoNiaSourcesOut = Access.Setting("/features/enable_zennonia_sources_out").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Read once when the type is initialized. Only a case-insensitive "true" turns it on.
        /// </summary>
        public static bool EnableSmpte2110SourcesOut = Access.Setting("/features/supports_smpte_2110").Equals("true", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Offset used by SetDefaultMatroxOutputVideoSource: bus 4 maps to channel 1 and bus 5 to
        /// channel 2, while buses 0 to 3 all give channel 0.
        /// </summary>
        private const int NUM_SMPTE_OUT_SOURCES = 4;
        #endregion Dependency Properties definition

        #region Member Variables
        /// <summary>
        /// Suffix of the session section name; the default audio logic also tests it for an "aux"
        /// prefix or the name "master".
        /// </summary>
        string m_SaveName = "";
        /// <summary>
        /// Zero-based bus index. It selects the tee input and output and the session section, and,
        /// together with m_offset_num, the destination string.
        /// </summary>
        int m_input_num = 0;
        /// <summary>
        /// Added to m_input_num only when the destination string is built. For example, bus 2 with
        /// offset 8 writes "extout|audio|10:frame", while the tee routing and the session section
        /// still use 2.
        /// </summary>
        int m_offset_num = 0;
        ExtOutModelType m_ModelType;
        bool m_EnableFollowSrc;                     // Enable This source to param and/or following input


        /// <summary>
        /// One tee configuration shared by every instance; each bus clears and routes only the tee
        /// output that its own m_input_num maps to.
        /// </summary>
        static TeeConfig m_TeeConfig = new TeeConfig();
        /// <summary>
        /// Composite format filled with a one-based bus number, used to find a hardware output by
        /// its name.
        /// </summary>
        private static readonly string HardwareInputFormatStr = "ZennoNia {0}";
        /// <summary>
        /// Composite format filled with a channel number and a letter: A for channels up to 2 and B
        /// for channels above 2.
        /// </summary>
        private static readonly string MatroxOutputNameFormatStr = "IP Out ch {0} on SFP {1}";
        #endregion Member Variables

        #region Constructors

        /// <summary>
        /// Runs once before the type is first used, so the shared settings object is created only
        /// once per application domain.
        /// </summary>
        static ExternalOutputTeeController()
        {
            if (m_ExtOutputSettings == null)
            {
                m_ExtOutputSettings = new External.OutputSettings("ext.output");
            }
        }

        /// <summary>
        /// input_no is the bus index, offset shifts only the destination number, save_name becomes
        /// part of the session section, and includeZennoNiaSources decides whether outputs of the
        /// flagged manufacturer are listed.
        /// </summary>
        public ExternalOutputTeeController(int input_no, int offset,
                                            string save_name, ExtOutModelType type,
                                            bool enableFollowSrc = true,
                                            bool includeDefaultAudioDevice = true,
                                            bool includeZennoNiaSources = true,
                                            string prefix = "")
        {
            m_input_num = input_no;
            m_offset_num = offset;
            m_SaveName = save_name;
            m_ModelType = type;
            m_EnableFollowSrc = enableFollowSrc;
            m_includeZennoNiaSources = includeZennoNiaSources;


            // The None entry is added first, so when the list is first built it comes before the
            // follow entry and the hardware outputs.
            PopulateNoneSources();
            if (enableFollowSrc)
            {
                PopulateFollowSources();
            }

            // The handler is subscribed before the list is filled, so a settings change raised
            // while or right after the list is built still schedules a refresh.
            if (m_ExtOutputSettings != null)
            {
                m_ExtOutputSettings.DataChanged += m_ExtOutputSettings_DataChanged;
                PopulateExtOutputSourcesIfNecessary();
            }

            // Hooked after the list is built, so the handler only sees later changes to the follow
            // selections.
            m_FollowOutSourceSelections.CollectionChanged += OnFollowOutSourceSelectionsCollectionChanged;
        }

        #endregion Constructors

        #region Properties

        public ExtOutModelType ModelType { get { return m_ModelType; } }
        public object LastSelectedSource { get; set; }
        public ObservableCollection<object> FollowOutSourceSelections
        {
            get
            {
                return m_FollowOutSourceSelections;
            }
            set
            {
                // Replacing the collection moves the CollectionChanged subscription to the new
                // collection, so OnFollowOutSourceSelectionsCollectionChanged keeps seeing changes.
                if (value == m_FollowOutSourceSelections)
                    return;

                if (m_FollowOutSourceSelections != null)
                    m_FollowOutSourceSelections.CollectionChanged -= OnFollowOutSourceSelectionsCollectionChanged;
                m_FollowOutSourceSelections = value;
                if (m_FollowOutSourceSelections != null)
                    m_FollowOutSourceSelections.CollectionChanged += OnFollowOutSourceSelectionsCollectionChanged;
            }
        }

        public int InputNum { get { return m_input_num; } }
        /// <summary>
        /// Created with two null arguments by its field initializer and only handed out here.
        /// </summary>
        public Framework.UI.Video.Switcher.InputPriority.Input SwitcherInputPriority { get { return m_switcherInputPriority; } }
        public bool UseHighQuality { get; set; }

        public event EventHandler<DependencyPropertyChangedEventArgs> SelectedSourceChanged;

        #endregion Properties

        #region Accessors

        public string SaveName
        {
            get
            {
                return m_SaveName;
            }
        }

        /// <summary>
        /// Session section prefix. The routing and format methods append "_" and the bus index, so
        /// SaveName "Aux1" on bus 3 gives the section "ExternalOutputsAux1_3".
        /// </summary>
        string FullSaveName
        {
            get
            {
                return "ExternalOutputs" + m_SaveName;
            }
        }

        public object CurrentExternalSource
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
            get { return (string)GetValue(SelectedSourceDisplayNameProperty); }
            set { SetValue(SelectedSourceDisplayNameProperty, value); }
        }

        public int TeeIndex { get; set; }

        #endregion Accessors

        #region Callbacks

        /// <summary>
        /// Only audio buses whose current entry is exactly a FollowInputModel react. Removals,
        /// resets (which carry no NewItems) and video buses are ignored.
        /// </summary>
        void OnFollowOutSourceSelectionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(CurrentExternalSource != null)
            {
                if (m_ModelType != ExtOutModelType.Audio)
                    return;

                if (e.NewItems != null && CurrentExternalSource.GetType() == typeof(FollowInputModel))
                {
                    var selfFollowInput = CurrentExternalSource as FollowInputModel;
                    // Only the first new item is used, so an Add of several items at once follows
                    // just the first of them.
                    var obj_new = e.NewItems[0];
                    SetFollowVideoSource(obj_new, selfFollowInput);
                }
            }
        }

        /// <summary>
        /// Routing runs before SelectedSourceChanged is raised, and LastSelectedSource is updated
        /// only afterwards. Subscribers therefore see the new CurrentExternalSource but still the
        /// previous LastSelectedSource. A change to null skips all three steps, so neither the
        /// event nor LastSelectedSource changes.
        /// </summary>
        private static void OnCurrentExternalSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ExternalOutputTeeController extOutCtrl = d as ExternalOutputTeeController;
            if (extOutCtrl != null)
            {
                if (extOutCtrl.CurrentExternalSource != null)
                {
                    //Process model type specific value change
                    if (extOutCtrl.ModelType == ExtOutModelType.Video)
                        extOutCtrl.ProcessVideoSourceOutputSelectionChanges();
                    else if (extOutCtrl.ModelType == ExtOutModelType.Audio)
                        extOutCtrl.ProcessAudioSourceOutputSelectionChanges();

                    //Invoke higher layers
                    extOutCtrl.SelectedSourceChanged?.Invoke(extOutCtrl, e);

                    //Update last state
                    extOutCtrl.LastSelectedSource = extOutCtrl.CurrentExternalSource;
                }
            }
        }


        /// <summary>
        /// Raised when a routed output's format number changes. It saves the new format name under
        /// this bus's session section and ignores senders that are not External.Input.
        /// </summary>
        private void OnExtOutputFormatNoChanged(object sender, EventArgs e)
        {
            var extOutput = sender as External.Input;
            if (extOutput == null)
                return;

            SetFormatNameSettings(extOutput);
        }

        #region Shortcut Handling

        /// <summary>
        /// A shortcut carries the format either under the "format_name" key or as its plain value.
        /// An empty result is ignored, and otherwise the name goes to SetFormatByName, which
        /// matches it without regard to case.
        /// </summary>
        private void HandleAudioFormatShortcut(object sender, ShortcutEventArgs e)
        {
            if (e == null)
                return;

            string formatName = string.Empty;
            if (e.HasValue("format_name"))
                formatName = (string)e.GetValue("format_name");
            else
                formatName = e.Value.ToString();

            if (string.IsNullOrEmpty(formatName))
                return;

            this.SetFormatByName(formatName);
        }

        /// <summary>
        /// Resolves the destination name the same way the format handlers resolve theirs, then
        /// selects the first list entry whose Name matches it, ignoring case.
        /// </summary>
        private void HandleAudioDestShortcut(object sender, ShortcutEventArgs e)
        {
            if (e == null)
                return;

            string destName = string.Empty;
            if (e.HasValue("destination_name"))
                destName = (string)e.GetValue("destination_name");
            else
                destName = e.Value.ToString();

            if (string.IsNullOrEmpty(destName))
                return;

            this.SetDestByName(destName);
        }

        /// <summary>
        /// Same steps as the audio format handler; both model types apply the format through
        /// SetFormatByName.
        /// </summary>
        private void HandleVideoFormatShortcut(object sender, ShortcutEventArgs e)
        {
            if (e == null)
                return;

            string formatName = string.Empty;
            if (e.HasValue("format_name"))
                formatName = (string)e.GetValue("format_name");
            else
                formatName = e.Value.ToString();

            if (string.IsNullOrEmpty(formatName))
                return;

            this.SetFormatByName(formatName);
        }

        /// <summary>
        /// Same resolution as the audio destination handler; the model type makes no difference
        /// here.
        /// </summary>
        private void HandleVideoDestShortcut(object sender, ShortcutEventArgs e)
        {
            if (e == null)
                return;

            string destName = string.Empty;
            if (e.HasValue("destination_name"))
                destName = (string)e.GetValue("destination_name");
            else
                destName = e.Value.ToString();

            if (string.IsNullOrEmpty(destName))
                return;

            this.SetDestByName(destName);
        }

        #endregion Shortcut Handling

        /// <summary>
        /// The refresh is queued to the application dispatcher with BeginInvoke instead of running
        /// inline, so the list is changed on the UI thread. Nothing is queued once the dispatcher
        /// has begun shutting down, and a cancelled task is swallowed.
        /// </summary>
        private void m_ExtOutputSettings_DataChanged(object sender, EventArgs e)
        {
            if (Application.Current != null && Application.Current.Dispatcher != null && !Application.Current.Dispatcher.HasShutdownStarted)
            {
                try
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The queued call can run after Dispose has set ExternalOutSources to
                        // null, so it checks the flag before touching the list.
                        if (_Disposed)
                            return;
                        PopulateExtOutputSourcesIfNecessary();
                    }));
                }
                catch (TaskCanceledException) { }
            }
        }

        #endregion Callbacks

        #region Public Methods
        /// <summary>
        /// Searches the list in order, and the first case-insensitive Name match wins. An unknown
        /// name leaves the selection as it was, and picking the entry that is already current
        /// raises no callback, so no routing is redone.
        /// </summary>
        public void SetDestByName(string destName)
        {
            for (int i = 0; i < ExternalOutSources.Count; ++i)
            {
                if (string.Equals(destName, ExternalOutSources[i].Name, StringComparison.OrdinalIgnoreCase))
                {
                    CurrentExternalSource = ExternalOutSources[i];
                    break;
                }
            }
        }

        /// <summary>
        /// Returns false when an output to update was found but its format list lacks the name. It
        /// returns true when nothing is selected, when the entry type is not handled, or when a
        /// follow entry has no output to update. Only a direct external entry is re-routed or
        /// cleared afterwards; a follow entry just gets its FormatNo changed.
        /// </summary>
        public bool SetFormatByName(string formatName)
        {
            if (CurrentExternalSource == null)
                return true;

            External.Input outputToUpdate = null;
            ExternalInputModel extInModel = null;

            if (CurrentExternalSource.GetType() == typeof(ExternalInputModel))
            {
                extInModel = CurrentExternalSource as ExternalInputModel;
                outputToUpdate = extInModel.ExtInput;
            }
            else if (CurrentExternalSource.GetType() == typeof(FollowInputModel))
            {
                FollowInputModel followInput = CurrentExternalSource as FollowInputModel;
                // A follow entry is updated only when it currently tracks an external source,
                // follows this same bus and already holds the audio input it took from that
                // source.
                if (followInput != null &&
                    followInput.CurrentAudioInput != null &&
                    followInput.InputSourceType == InputSourceType.ExtSource &&
                    followInput.FollowingIndex == m_input_num)
                {
                    outputToUpdate = followInput.CurrentAudioInput as External.Input;
                }
            }

            if (outputToUpdate != null)
            {
                bool found = false;
                // FormatNo is a position in FormatNamesList, so matching the third name sets
                // FormatNo to 2.
                for (int i = 0; i < outputToUpdate.FormatNamesList.Count; i++)
                {
                    if (string.Equals(formatName, outputToUpdate.FormatNamesList[i], StringComparison.OrdinalIgnoreCase))
                    {
                        outputToUpdate.FormatNo = i;
                        found = true;
                        break;
                    }
                }

                // On a match the bus is routed again to the output; on a miss this bus is cleared
                // from that output.
                if (extInModel != null)
                {
                    if (found)
                    {
                        UpdateExtOutputFC3(extInModel);
                    }
                    else
                    {
                        SetExtSourceToBlack(extInModel);
                    }
                }

                return found;
            }

            return true;
        }

        /// <summary>
        /// Audio buses handle all three entry kinds; an entry of any other exact type is ignored.
        /// </summary>
        void ProcessAudioSourceOutputSelectionChanges()
        {
            // Set up the output assumes this is called after the update of the CurrentExternalSource
            if (CurrentExternalSource.GetType() == typeof(ExternalInputModel))
                HandleSelectedSourceChanged(InputSourceType.ExtSource);
            else if (CurrentExternalSource.GetType() == typeof(NoneSourceModel))
                HandleSelectedSourceChanged(InputSourceType.None);
            else if(CurrentExternalSource.GetType() == typeof(FollowInputModel))
                HandleSelectedSourceChanged(InputSourceType.FollowSource);
        }

        /// <summary>
        /// Video buses only act on external and None entries. A FollowInputModel, which is only
        /// added on audio buses, would pass through without routing.
        /// </summary>
        void ProcessVideoSourceOutputSelectionChanges()
        {
            // Set up the output assume this is called after the update of the CurrentExternalSource
            if (CurrentExternalSource.GetType() == typeof(ExternalInputModel))
                HandleSelectedSourceChanged(InputSourceType.ExtSource);
            else if (CurrentExternalSource.GetType() == typeof(NoneSourceModel))
                HandleSelectedSourceChanged(InputSourceType.None);
        }

        /// <summary>
        /// Does nothing for a negative bus number. Otherwise it saves the source type, model type
        /// and bus index to the session and shows the entry name. It then acts on the entry only if
        /// the entry is still current and is found in the list under the same name: None clears
        /// this bus from every output, an external entry is routed, and a follow entry is pointed
        /// at the first followed video selection.
        /// </summary>
        private void HandleSelectedSourceChanged(InputSourceType srcType)
        {
            if (m_input_num >= 0)
            {
                if (CurrentExternalSource != null)
                {
                    SerializedObject state = new SerializedObject();
                    if (srcType == InputSourceType.ExtSource)
                        state.Name = ((ExternalInputModel)CurrentExternalSource).Name;
                    else if (srcType == InputSourceType.None)
                        state.Name = ((NoneSourceModel)CurrentExternalSource).Name;
                    else if (srcType == InputSourceType.FollowSource)
                        state.Name = ((FollowInputModel)CurrentExternalSource).Name;

                    state.SrcType = srcType;
                    // Video buses record the video input model type; every other bus records the
                    // audio one.
                    state.ModelType = (ModelType == ExtOutModelType.Video) ? ExternalInputSourceController.ExtInModelType.Video : ExternalInputSourceController.ExtInModelType.Audio;
                    state.MappingIndex = m_input_num;

                    SessionHandler sessionHandler = SessionHandler.GetSessionHandler();
                    string section = $"{FullSaveName}_{m_input_num}";
                    // Three attributes are written to the bus's section; the entry name itself is
                    // not among them.
                    sessionHandler.SetAttribute("SourceType", srcType.ToString(), section, true);
                    sessionHandler.SetAttribute("ModelType", ModelType.ToString(), section, true);
                    sessionHandler.SetAttribute("MappingIn", m_input_num.ToString(), section, true);

                    // The display name changes even if the entry is not found in the list below.
                    SelectedSourceDisplayName = state.Name;

                    if (srcType == InputSourceType.None)
                    {
                        // The loop only acts when the current entry is one of these non-follow
                        // None entries. With the single None entry the constructor adds, the
                        // blackout runs once.
                        var noneOutSources = ExternalOutSources.Where(x => x != null && x.InputSourceType == InputSourceType.None && !x.IsFollow).ToList();
                        for (int i = 0; i < noneOutSources.Count; i++)
                        {
                            if (CurrentExternalSource == noneOutSources[i] && state.Name == (noneOutSources[i] as NoneSourceModel).Name)
                            {
                                SetExtSourcesToBlack();
                            }
                        }
                    }
                    else if (srcType == InputSourceType.ExtSource)
                    {
                        // The !IsFollow filter matters because a follow entry can carry
                        // InputSourceType.ExtSource after SetFollowVideoSource, even though it is
                        // not an ExternalInputModel.
                        var extOutSources = ExternalOutSources.Where(x => x != null && x.InputSourceType == InputSourceType.ExtSource && !x.IsFollow).ToList();
                        for (int i = 0; i < extOutSources.Count; i++)
                        {
                            ExternalInputModel ext_input = extOutSources[i] as ExternalInputModel;
                            if (CurrentExternalSource == ext_input && state.Name == ext_input.Name)
                            {
                                // Subscribing here means later format changes on this output are
                                // saved to the session.
                                ext_input.ExtInput.FormatNoChanged += OnExtOutputFormatNoChanged;
                                UpdateExtOutputFC3(ext_input);

                            }
                        }
                    }
                    else if (srcType == InputSourceType.FollowSource)
                    {
                        // With no followed selection extOutSel is null, and SetFollowVideoSource
                        // then does nothing, so the current routing stays as it was.
                        object extOutSel = m_FollowOutSourceSelections.Count > 0 ? m_FollowOutSourceSelections[0] : null;

                        // Follow entries are matched by exact type plus IsFollow rather than by
                        // InputSourceType, because SetFollowVideoSource rewrites that type to
                        // ExtSource or None.
                        var followOutSources = ExternalOutSources.Where(x => x != null && x.GetType() == typeof(FollowInputModel) && x.IsFollow).ToList();
                        for (int i = 0; i < followOutSources.Count; i++)
                        {
                            var followInput = followOutSources[i] as FollowInputModel;
                            if (CurrentExternalSource == followInput && state.Name == followInput.Name)
                            {
                                SetFollowVideoSource(extOutSel, followInput);
                            }
                        }
                    }
                }
            }
        }
        #endregion Public Methods

        #region Member Functions

        /// <summary>
        /// Adds a wrapper for each output that is available, not yet wrapped (compared by
        /// reference) and not withheld in m_FilteredExternalOutSources. Outputs of the flagged
        /// manufacturer are left out when m_includeZennoNiaSources is false. This method never
        /// removes entries, so repeated refreshes only add outputs that are new.
        /// </summary>
        void PopulateExtOutputSourcesIfNecessary()
        {
            if (ModelType == ExtOutModelType.Video)
            {
                for (int ios = 0; ios < m_ExtOutputSettings.VideoOutputs.Count; ++ios)
                {
                    // The cast inside the filter relies on every non-follow ExtSource entry being
                    // an ExternalInputModel, which is the only kind of entry this method adds.
                    if (ExternalOutSources.Where(x => x != null && x.InputSourceType == InputSourceType.ExtSource && !x.IsFollow && ((ExternalInputModel)x).ExtInput == m_ExtOutputSettings.VideoOutputs[ios]).ToList().Count == 0 && m_ExtOutputSettings.VideoOutputs[ios].Available)
                    {
                        if (m_includeZennoNiaSources || m_ExtOutputSettings.VideoOutputs[ios].Manufacturer != "ZennoNia")
                        {
                            // Video outputs are further limited to four manufacturer strings; an
                            // output from any other manufacturer is skipped even when it is
                            // available.
                            if (m_ExtOutputSettings.VideoOutputs[ios].Manufacturer != "ZennoNia" &&
                               m_ExtOutputSettings.VideoOutputs[ios].Manufacturer != "Matrox" &&
                               m_ExtOutputSettings.VideoOutputs[ios].Manufacturer != "AJA" &&
                               m_ExtOutputSettings.VideoOutputs[ios].Manufacturer != "Blackmagic Design")
                            {
                                continue;
                            }

                            if (m_FilteredExternalOutSources.Any(f => f.Name == m_ExtOutputSettings.VideoOutputs[ios].Name))
                            {
                                continue;
                            }
                            // Video wrappers pass true here and audio wrappers pass false, and the
                            // output's own Name becomes the entry name.
                            ExternalOutSources.Add(new ExternalInputModel(m_input_num, m_ExtOutputSettings.VideoOutputs[ios].Name, true, m_ExtOutputSettings.VideoOutputs[ios]));
                            IsExtOutVideoSourceAvailable = true;
                        }
                    }
                }
            }
            else
            {
                for (int ios = 0; ios < m_ExtOutputSettings.AudioOutputs.Count; ++ios)
                {
                    // Audio outputs need a non-null name, and names containing "(Default)" are
                    // left out.
                    if (ExternalOutSources.Where(x => x != null && x.InputSourceType == InputSourceType.ExtSource && !x.IsFollow && ((ExternalInputModel)x).ExtInput == m_ExtOutputSettings.AudioOutputs[ios]).ToList().Count == 0 && m_ExtOutputSettings.AudioOutputs[ios].Available && m_ExtOutputSettings.AudioOutputs[ios].Name != null
                       && !m_ExtOutputSettings.AudioOutputs[ios].Name.Contains("(Default)"))
                    {
                        if (m_includeZennoNiaSources || m_ExtOutputSettings.AudioOutputs[ios].Manufacturer != "ZennoNia")
                        {
                            if (m_FilteredExternalOutSources.Any(f => f.Name == m_ExtOutputSettings.AudioOutputs[ios].Name))
                            {
                                continue;
                            }
                            // Names starting with "_FIXED", two caller name patterns and any
                            // output IsPhoneControllerOutput accepts are also withheld.
                            // IsPhoneControllerOutput is called with its defaults here, so only
                            // its name checks apply.
                            if (!m_ExtOutputSettings.AudioOutputs[ios].Name.StartsWith("_FIXED") && !m_ExtOutputSettings.AudioOutputs[ios].Name.Contains("Skype TX Caller") && !m_ExtOutputSettings.AudioOutputs[ios].Name.Contains("Skype TX (Caller") && !IsPhoneControllerOutput(m_ExtOutputSettings.AudioOutputs[ios]))
                            {
                                ExternalOutSources.Add(new ExternalInputModel(m_input_num, m_ExtOutputSettings.AudioOutputs[ios].Name, false, m_ExtOutputSettings.AudioOutputs[ios]));
                                IsExtOutAudioSourceAvailable = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only audio buses get a follow entry. Its label comes from the localized resource, and it
        /// is created with this bus index.
        /// </summary>
        void PopulateFollowSources()
        {
            if (m_ModelType == ExtOutModelType.Audio)
            {
                ExternalOutSources.Add(new FollowInputModel(LocalizedString.GetStringResource("FollowVideoDestination"), m_input_num, InputSourceType.FollowSource));
            }
        }

        /// <summary>
        /// SetExtSourceToNone looks for the name "None", so the two names must stay equal.
        /// </summary>
        void PopulateNoneSources()
        {
            ExternalOutSources.Add(new NoneSourceModel("None"));
        }

        /// <summary>
        /// Picks "ZennoNia N" for bus N-1 when at least that many ZennoNia outputs exist; the result
        /// is only displayed, never applied.
        /// </summary>
        void SetNTKDefaultOutputVideoSource()
        {
            SerializedObject state = new SerializedObject();
            var ntkSources = m_ExtOutputSettings.VideoOutputs.Where(x => (x != null) && x.Manufacturer == "ZennoNia").ToList();
            // The count check keeps high bus numbers on None. With four such outputs, bus 3 looks
            // for the name numbered 4, while bus 4 goes straight to None.
            if (ntkSources.Count > 0 && m_input_num < ntkSources.Count)
            {
                string ntksrcname = string.Format(HardwareInputFormatStr, m_input_num + 1);
                for (int ios = 0; ios < ntkSources.Count; ++ios)
                {
                    if (String.Equals(ntksrcname, ntkSources[ios].Name, StringComparison.OrdinalIgnoreCase))
                    {
                        state.Name = ntkSources[ios].Name;
                        state.SrcType = InputSourceType.ExtSource;
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(state.Name))
            {
                state.Name = "None";
                state.SrcType = InputSourceType.None;
            }
            state.ModelType = ExternalInputSourceController.ExtInModelType.Video;
            state.MappingIndex = m_input_num;
            SelectedSourceDisplayName = state.Name;
        }

        /// <summary>
        /// Reads the saved format name and derives the expected output name from the bus index. Bus
        /// 5 gives channel 2 on SFP A, bus 7 gives channel 4 on SFP B, and buses 0 to 3 give
        /// channel 0.
        /// </summary>
        void SetDefaultMatroxOutputVideoSource()
        {
            SessionHandler sessionHandler = SessionHandler.GetSessionHandler();
            string section = $"{FullSaveName}_{m_input_num}";
            string formatName = sessionHandler.GetAttribute("FormatName", section);
            var matroxSources = m_ExtOutputSettings.VideoOutputs.Where(x => (x != null) && x.Manufacturer == "Matrox").ToList();

            // Determine Expected sources
            int offset = (m_input_num >= NUM_SMPTE_OUT_SOURCES) ? (m_input_num - NUM_SMPTE_OUT_SOURCES + 1) : 0;
            string sourceName = string.Format(MatroxOutputNameFormatStr, offset, (offset <= 2) ? "A" : "B");

            SerializedObject state = new SerializedObject();
            state.Name = sourceName;
            state.SrcType = InputSourceType.ExtSource;

            state.Name = "None";
            state.SrcType = InputSourceType.None;
            state.ModelType = ExternalInputSourceController.ExtInModelType.Video;
            state.MappingIndex = m_input_num;
            state.FormatName = formatName;
            SelectedSourceDisplayName = state.Name;
        }

        /// <summary>
        /// Chooses a default audio output name in up to three steps: a hardware output named for
        /// the bus, then configured default devices for master and aux buses, and, only when no
        /// configured default device matched, the configured line-out device for master on all but
        /// two ProductType values. A later step overwrites an earlier match. With no match at all,
        /// the follow label or None is shown.
        /// </summary>
        void SetDefaultOutputAudioSource()
        {
            SerializedObject state = new SerializedObject();
            var ntkSources = m_ExtOutputSettings.AudioOutputs.Where(x => (x != null) && x.Manufacturer == "ZennoNia").ToList();
            if (ntkSources.Count > 0 && m_input_num < ntkSources.Count)
            {
                string ntksrcname = string.Format(HardwareInputFormatStr, m_input_num + 1);
                for (int ios = 0; ios < ntkSources.Count; ++ios)
                {
                    if (String.Equals(ntksrcname, ntkSources[ios].Name, StringComparison.OrdinalIgnoreCase))
                    {
                        state.Name = ntkSources[ios].Name;
                        state.SrcType = InputSourceType.ExtSource;
                        break;
                    }
                }
            }


            // The setting is a "|"-separated list of name fragments, compared in lowercase and
            // tried in order. The first fragment that matches any output name fixes the candidate
            // list: "usb|line" uses every output containing "usb" if there is one, and only
            // otherwise tries "line".
            string default_audio_device = Access.Setting("/external_inputs/default_audio_source");
            var default_audio_devices = new List<string>();
            if (!string.IsNullOrEmpty(default_audio_device))
            {
                default_audio_device = default_audio_device.ToLower();
                string[] default_devices = default_audio_device.Split('|');
                for (int ids = 0; ids < default_devices.Length; ++ids)
                {
                    default_audio_devices = m_ExtOutputSettings.AudioOutputs
                        .Where(c => c.Name.ToLower().Contains(default_devices[ids]))
                        .Select(c => c.Name)
                        .ToList();
                    if (default_audio_devices.Count > 0)
                        break;
                }
            }
            if (default_audio_devices.Count > 0)
            {
                // Candidates are applied only when there are at least two. An aux bus takes the
                // candidate at the number after "aux", so "Aux2" takes index 2 if three or more
                // exist, and master takes index 0; a single candidate is never applied.
                if (SaveName.ToLower().StartsWith("aux") || SaveName.ToLower().Equals("master", StringComparison.OrdinalIgnoreCase))
                {
                    int ia = 0;
                    if (default_audio_devices.Count > 1)
                    {
                        if (SaveName.ToLower().StartsWith("aux") && Int32.TryParse(SaveName.Substring(3), out ia) && default_audio_devices.Count > ia)
                        {
                            state.Name = default_audio_devices[ia];
                            state.SrcType = InputSourceType.ExtSource;
                        }
                        else if (SaveName.ToLower().Equals("master", StringComparison.OrdinalIgnoreCase))
                        {
                            state.Name = default_audio_devices[0];
                            state.SrcType = InputSourceType.ExtSource;
                        }
                    }
                }
            }
            else if (string.Equals(SaveName, "master", StringComparison.OrdinalIgnoreCase) && Access.ProductType() != ProductType.OXP && Access.ProductType() != ProductType.OXPA)
            {
                // Every "|" fragment must appear in the output name, so "speakers|usb" only
                // matches an output whose name contains both; the first such output wins.
                string line_out_device = Access.Setting("/audio/line_out_device").ToLower();
                if (!string.IsNullOrEmpty(line_out_device))
                {
                    var device_names = line_out_device.ToLower().Split('|');
                    if (device_names.Length > 0)
                    {
                        for (int idev = 0; idev < m_ExtOutputSettings.AudioOutputs.Count; ++idev)
                        {
                            if (device_names.All(m_ExtOutputSettings.AudioOutputs[idev].Name.ToLower().Contains))
                            {
                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("Using {0} as line_out_device: {1}", m_ExtOutputSettings.AudioOutputs[idev].Name, line_out_device), "CUIEXT");
                                state.Name = m_ExtOutputSettings.AudioOutputs[idev].Name;
                                state.SrcType = InputSourceType.ExtSource;
                                break;
                            }
                        }
                    }
                }
            }

            // With no match, the bus shows the localized follow label when following is enabled,
            // and None otherwise.
            if (string.IsNullOrEmpty(state.Name))
            {
                state.Name = m_EnableFollowSrc ? LocalizedString.GetStringResource("FollowVideoSource") : "None";
                state.SrcType = m_EnableFollowSrc ? InputSourceType.FollowSource : InputSourceType.None;
            }
            state.ModelType = ExternalInputSourceController.ExtInModelType.Audio;
            state.MappingIndex = m_input_num;
            SelectedSourceDisplayName = state.Name;
        }

        /// <summary>
        /// Sets FormatNo on the output behind the current entry to the first case-insensitive
        /// match. Unlike SetFormatByName, it does not report a miss and does not route again.
        /// </summary>
        void SetOutputFormatName(string formatName)
        {
            if (CurrentExternalSource == null)
                return;

            External.Input outputToUpdate = null;

            if (CurrentExternalSource.GetType() == typeof(ExternalInputModel))
            {
                outputToUpdate = (CurrentExternalSource as ExternalInputModel)?.ExtInput;
            }
            else if (CurrentExternalSource.GetType() == typeof(FollowInputModel))
            {
                FollowInputModel followInput = CurrentExternalSource as FollowInputModel;

                if (followInput != null &&
                    followInput.CurrentAudioInput != null &&
                    followInput.InputSourceType == InputSourceType.ExtSource &&
                    followInput.FollowingIndex == m_input_num)
                {
                    outputToUpdate = followInput.CurrentAudioInput as External.Input;
                }
            }

            if (outputToUpdate != null)
            {
                for (int i = 0; i < outputToUpdate.FormatNamesList.Count; i++)
                {
                    if (string.Equals(formatName, outputToUpdate.FormatNamesList[i], StringComparison.OrdinalIgnoreCase))
                    {
                        outputToUpdate.FormatNo = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A FormatNo outside the list, whether negative or too large, saves an empty format name
        /// instead of failing.
        /// </summary>
        void SetFormatNameSettings(External.Input extOutput)
        {
            string formatName = string.Empty;
            if (extOutput.FormatNo >= 0 && extOutput.FormatNo < extOutput.FormatNamesList.Count())
                formatName = extOutput.FormatNamesList[extOutput.FormatNo];

            SessionHandler sessionHandler = SessionHandler.GetSessionHandler();
            string section = $"{FullSaveName}_{m_input_num}";
            sessionHandler.SetAttribute("FormatName", formatName, section, true);
        }

        /// <summary>
        /// Maps the current entry by exact type; null and any unrecognised type both report None.
        /// </summary>
        public InputSourceType GetSelectedSourceType()
        {
            if (CurrentExternalSource == null)
                return InputSourceType.None;
            else if (CurrentExternalSource.GetType() == typeof(NoneSourceModel))
                return InputSourceType.None;
            else if (CurrentExternalSource.GetType() == typeof(ExternalInputModel))
                return InputSourceType.ExtSource;
            else if (CurrentExternalSource.GetType() == typeof(FollowInputModel))
                return InputSourceType.FollowSource;

            return InputSourceType.None;
        }

        /// <summary>
        /// Links an audio follow entry to a video selection by name: the audio entry whose Name
        /// equals the selected video entry's Name lends its audio input. Earlier routing of this
        /// bus is cleared first. The format saved for this bus is then restored if the output still
        /// offers it, otherwise the output's current format is saved, and the output is routed.
        /// Choosing None only clears the bus; any other selection type, or a non-follow entry,
        /// changes nothing.
        /// </summary>
        private void SetFollowVideoSource(object selectedVideoSource, FollowInputModel followInput)
        {
            if (selectedVideoSource != null && followInput != null && followInput.IsFollow)
            {
                if (selectedVideoSource.GetType() == typeof(ExternalInputModel))
                {
                    var extInModel = selectedVideoSource as ExternalInputModel;
                    if (extInModel != null)
                    {
                        followInput.InputSourceType = InputSourceType.ExtSource;
                        // Refreshing first lets an output that appeared since the last settings
                        // change be matched.
                        PopulateExtOutputSourcesIfNecessary();
                        SetExtSourcesToBlack();
                        var extOutSources = ExternalOutSources.Where(x => x != null &&
                                                                          x.InputSourceType == InputSourceType.ExtSource &&
                                                                          !x.IsFollow).ToList();
                        for (int i = 0; i < extOutSources.Count; i++)
                        {
                            if (extOutSources[i].GetType() == typeof(ExternalInputModel))
                            {
                                var ext_input = extOutSources[i] as ExternalInputModel;
                                if (ext_input != null && ext_input.Name == extInModel.Name)
                                {
                                    // The follow entry takes over the matching entry's audio
                                    // input, which SetFormatByName and SetOutputFormatName later
                                    // reach through the follow entry.
                                    followInput.CurrentAudioInput = ext_input.CurrentAudioInput;
                                    ext_input.ExtInput.FormatNoChanged += OnExtOutputFormatNoChanged;

                                    string currentSection = $"{FullSaveName}_{m_input_num}";
                                    string lastFormatName = SessionHandler.GetSessionHandler().GetAttribute("FormatName",
                                                                                                            currentSection);

                                    // If last formatName, exists, set it
                                    if (!string.IsNullOrEmpty(lastFormatName) &&
                                        ext_input.ExtInput.FormatNamesList.Contains(lastFormatName))
                                    {
                                        // Restoring the saved name keeps this bus's chosen format
                                        // when it follows an output that still offers that format.
                                        SetOutputFormatName(lastFormatName);
                                    }
                                    else
                                    {
                                        SetFormatNameSettings(ext_input.ExtInput);
                                    }

                                    UpdateExtOutputFC3(ext_input);
                                }
                            }
                        }
                    }
                }
                else if (selectedVideoSource.GetType() == typeof(NoneSourceModel))
                {
                    followInput.InputSourceType = InputSourceType.None;
                    SetExtSourcesToBlack();
                }
            }
        }

        /// <summary>
        /// Clears this bus from every output of its model type whose destination contains the bus
        /// string, then removes the tee route. The edits run in a change block that repeats until
        /// ChangedAndSync on the settings owner returns true, so the loop body must stay correct
        /// when it runs more than once.
        /// </summary>
        private void SetExtSourcesToBlack()
        {
            string destName = (ModelType == ExtOutModelType.Video) ?
                    $"extout|video|{m_input_num + m_offset_num}:frame" :
                    $"extout|audio|{m_input_num + m_offset_num}:frame";

            using (var change = new RootViewModel.ChangeBlock(m_ExtOutputSettings))
            {
                do
                {
                    if (ModelType == ExtOutModelType.Video)
                    {
                        foreach (var output in m_ExtOutputSettings.VideoOutputs)
                        {
                            // Contains is used rather than equality, so an output whose
                            // destination holds this bus string among other text is also matched,
                            // and its whole destination is emptied.
                            if (output.Fc3Destination.Contains(destName))
                            {
                                output.Clocked = false;
                                output.Fc3Destination = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        foreach (var output in m_ExtOutputSettings.AudioOutputs)
                        {
                            if (output.Fc3Destination.Contains(destName))
                            {
                                output.Clocked = false;
                                output.Fc3Destination = string.Empty;
                            }
                        }
                    }
                }
                while (!m_ExtOutputSettings.Owner.ChangedAndSync(change));
            }
            // The tee route is removed after the settings change, whether or not any output
            // carried the string.
            RemoveFC3Destination(destName);
        }

        /// <summary>
        /// Selects the last non-follow None entry named "None"; if there is none, the selection is
        /// left as it was. The assignment goes through the property callback, which clears the bus.
        /// </summary>
        public void SetExtSourceToNone()
        {
            var noneOutSources = ExternalOutSources.Where(x => x != null &&
                                                               x.InputSourceType == InputSourceType.None &&
                                                               !x.IsFollow).ToList();
            for (int i = 0; i < noneOutSources.Count; i++)
            {
                if (noneOutSources[i].Name == "None")
                {
                    CurrentExternalSource = noneOutSources[i];
                }
            }
        }
        /// <summary>
        /// Clears the bus only from the output the given entry currently uses, whereas
        /// SetExtSourcesToBlack clears every matching output; the tee route is removed in both
        /// cases.
        /// </summary>
        public void SetExtSourceToBlack(ExternalInputModel extSource)
        {
            object current;
            string type;

            if (ModelType == ExtOutModelType.Video)
            {
                current = extSource.CurrentVideoInput;
                type = "video";
            }
            else
            {
                current = extSource.CurrentAudioInput;
                type = "audio";
            }

            string destName = $"extout|{type}|{(m_input_num + m_offset_num)}:frame";

            using (var change = new RootViewModel.ChangeBlock(m_ExtOutputSettings))
            {
                do
                {
                    if (ModelType == ExtOutModelType.Video)
                    {
                        foreach (var output in m_ExtOutputSettings.VideoOutputs)
                        {
                            // Compared by reference, so only the output object the entry currently
                            // points at qualifies.
                            if (output == current &&
                                output.Fc3Destination.Contains(destName))
                            {
                                output.Clocked = false;
                                output.Fc3Destination = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        foreach (var output in m_ExtOutputSettings.AudioOutputs)
                        {
                            if (output == current &&
                                output.Fc3Destination.Contains(destName))
                            {
                                output.Clocked = false;
                                output.Fc3Destination = string.Empty;
                            }
                        }
                    }
                }
                while (!m_ExtOutputSettings.Owner.ChangedAndSync(change));
            }
            RemoveFC3Destination(destName);
        }

        /// <summary>
        /// Routes the entry's current output to this bus. The tee route is dropped, the chosen
        /// output gets the destination string, any other output holding it loses it, and the route
        /// is added back only if some output now carries the string. Clocked is true only when
        /// EnableZennoNiaSourcesOut is set and the output's Manufacturer matches. With the flag
        /// off, Clocked stays false, so the chosen output is rewritten on every call.
        /// </summary>
        void UpdateExtOutputFC3(ExternalInputModel model)
        {
            // find any current outputs and clear them
            var destName = ((ModelType == ExtOutModelType.Video) ?
                    $"extout|video|{m_input_num + m_offset_num}:frame" :
                    $"extout|audio|{m_input_num + m_offset_num}:frame");

            // Only the input of this controller's model type is compared; the other input is
            // ignored.
            var current = (ModelType == ExtOutModelType.Video) ? model.CurrentVideoInput : model.CurrentAudioInput;

            // Dropping the tee route first means that when no output ends up carrying the string,
            // the bus is left unrouted instead of pointing at the previous output.
            RemoveFC3Destination(destName);

            using (var change = new RootViewModel.ChangeBlock(m_ExtOutputSettings))
            {
                do
                {
                    if (ModelType == ExtOutModelType.Video)
                    {
                        foreach (var output in m_ExtOutputSettings.VideoOutputs)
                        {
                            if (output == current)
                            {
                                if (!output.Fc3Destination.Contains(destName) || !output.Clocked)
                                {
                                    output.Clocked = EnableZennoNiaSourcesOut && output.Manufacturer == "ZennoNia";
                                    output.Fc3Destination = destName;
                                }
                            }
                            else if (output.Fc3Destination.Contains(destName))
                            {
                                output.Clocked = false;
                                output.Fc3Destination = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        foreach (var output in m_ExtOutputSettings.AudioOutputs)
                        {
                            if (output == current)
                            {
                                if (!output.Fc3Destination.Contains(destName) || !output.Clocked)
                                {
                                    output.Clocked = EnableZennoNiaSourcesOut && output.Manufacturer == "ZennoNia";
                                    output.Fc3Destination = destName;
                                }
                            }
                            else if (output.Fc3Destination.Contains(destName))
                            {
                                output.Clocked = false;
                                output.Fc3Destination = string.Empty;
                            }
                        }
                    }

                    // setup the 3rd party controls for the new source
                    if (ModelType == ExtOutModelType.Video ?
                            m_ExtOutputSettings.VideoOutputs.Any<External.VideoOutput>(x => x.Fc3Destination.Contains(destName)) :
                            m_ExtOutputSettings.AudioOutputs.Any<External.AudioOutput>(x => x.Fc3Destination.Contains(destName))
                        )
                    {
                        // Called inside the retried loop, so a repeat clears and routes the same
                        // tee output again.
                        AddFC3Destination(destName);
                    }
                }
                while (!m_ExtOutputSettings.Owner.ChangedAndSync(change));
            }
        }

        /// <summary>
        /// When only the output is passed, as the populate method does, only the name checks at the
        /// end apply. With a phones string, every "|" fragment must appear in the name, and that
        /// answer is final. With setDefaultdeviceAsPhones, a "(Default)" name without the lowercase
        /// "asio" fragment returns true early. Otherwise a hard-coded speaker device name or any
        /// "(Default)" name counts.
        /// </summary>
        private bool IsPhoneControllerOutput(External.AudioOutput audioOutput, string specifiedPhonesDevice = null, bool setDefaultdeviceAsPhones = false)
        {
            // Setup the PhoneController's cues output, based on provided phones device string 
            if (!string.IsNullOrEmpty(specifiedPhonesDevice))
            {
                var phone_device_names = specifiedPhonesDevice.ToLower().Split('|');
                if (phone_device_names.Length > 0)
                {
                    if (phone_device_names.All(audioOutput.Name.ToLower().Contains))
                    {
                        return true;
                    }
                }
                return false;
            }
            else if (setDefaultdeviceAsPhones)
            {
                if (audioOutput.Name.Contains("(Default)") && !audioOutput.Name.ToLower().Contains("asio"))
                {
                    return true;
                }
            }


            // Audio devices that can be default
            if (audioOutput.Name.Contains("Realtek High Definition Audio") && (audioOutput.Name.Contains("Speakers")))
            {
                return true;
            }
            else if (audioOutput.Name.Contains("(Default)"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps the output list in step with inputs that are in use. The output whose name is the
        /// previous input's name with "In" turned into "Out" is moved back from the filtered list,
        /// and the output paired with the current input is moved into it. Replace changes every
        /// occurrence, so "Line In 1" pairs with "Line Out 1".
        /// </summary>
        public void UpdateBiDirectionalSources(External.Input prevExtInput, External.Input currExtInput)
        {
            if (ExternalOutSources == null)
                return;

            if (prevExtInput != null)
            {
                var prevName = prevExtInput.Name?.Replace("In", "Out");
                var index = m_FilteredExternalOutSources.FirstOrDefault(e => e.Name == prevName);

                if (index != null)
                {
                    m_FilteredExternalOutSources.Remove(index);

                    // destIndex counts every entry the walk passes. Inside the run of entries with
                    // the same manufacturer, the walk stops at the first name greater than
                    // prevName (ignoring case), and it also stops on leaving that run. The
                    // returned entry therefore lands in name order within its manufacturer group,
                    // or at the end of the list.
                    int destIndex = 0;

                    bool notMissed = false;
                    foreach (var itm in ExternalOutSources)
                    {
                        // Entries whose video input is not an External.Input are counted but never
                        // stop the walk.
                        if (itm.CurrentVideoInput is External.Input item && item != null)
                        {
                            if (prevExtInput.Manufacturer == item.Manufacturer)
                            {
                                notMissed = true;
                                if (String.Compare(prevName, itm.Name, true) < 0)
                                {
                                    break;
                                }
                            }
                            else if (notMissed)
                            {
                                break;
                            }
                        }
                        destIndex++;
                    }

                    // Reaching Count means no stopping point was found, so the entry is appended.
                    if (destIndex == ExternalOutSources.Count)
                    {
                        ExternalOutSources.Add(index);
                    }
                    else
                    {
                        ExternalOutSources.Insert(destIndex, index);
                    }
                }
            }

            if (currExtInput != null)
            {
                var currName = currExtInput.Name?.Replace("In", "Out");
                // Looked up by name in the visible list; if it is not there, for example because
                // it is already filtered, nothing moves.
                var index = ExternalOutSources.FirstOrDefault(e => e.Name == currName);

                if (index != null)
                {
                    ExternalOutSources.Remove(index);
                    m_FilteredExternalOutSources.Add(index);
                }
            }
        }

        /// <summary>
        /// Routes this bus's tee input to the tee output that the shared configuration maps this
        /// bus index to.
        /// </summary>
        private void AddFC3Destination(string fc3name)
        {
            if (m_ModelType == ExtOutModelType.Video)
            {
                // Tee input ids run consecutively from EXTERNAL_0, so bus 2 uses EXTERNAL_0 plus
                // 2.
                TeeInID_Video teeInpId = (TeeInID_Video)((int)TeeInID_Video.EXTERNAL_0 + m_input_num);
                TeeConfig teeConfig = m_TeeConfig;

                if (null != teeConfig)
                {
                    // The output is cleared before routing, so its previous input is dropped
                    // first.
                    TeeOutID_Video teeOutId = teeConfig.IndexToVidOutID_Swit(m_input_num);
                    teeConfig.Clear(teeOutId);
                    teeConfig.Route(teeInpId, teeOutId);
                }
            }
            else if (m_ModelType == ExtOutModelType.Audio)
            {
                TeeInID_Audio teeInpId = (TeeInID_Audio)((int)TeeInID_Video.EXTERNAL_0 + m_input_num);
                TeeConfig teeConfig = m_TeeConfig;

                if (null != teeConfig)
                {
                    TeeOutID_Audio teeOutId = teeConfig.IndexToAudOutID_Swit(m_input_num);
                    teeConfig.Clear(teeOutId);
                    teeConfig.Route(teeInpId, teeOutId);
                }
            }
        }

        /// <summary>
        /// Clears only the tee output this bus index maps to for its model type.
        /// </summary>
        private void RemoveFC3Destination(string fc3name)
        {
            if (m_ModelType == ExtOutModelType.Video)
            {
                if (null != m_TeeConfig)
                {
                    m_TeeConfig.Clear(m_TeeConfig.IndexToVidOutID_Swit(m_input_num));
                }
            }
            else if (m_ModelType == ExtOutModelType.Audio)
            {
                if (null != m_TeeConfig)
                {
                    m_TeeConfig.Clear(m_TeeConfig.IndexToAudOutID_Swit(m_input_num));
                }
            }
        }


        /// <summary>
        /// Sends the message to dest and retries on failure, sleeping 100 ms after each failed
        /// attempt. That allows at most 10 sends, so a destination that never accepts blocks the
        /// calling thread for about a second.
        /// </summary>
        private void SendXml(string msg, string dest)
        {
            using (FrameWork.Communication3.CLR.Xml message = new FrameWork.Communication3.CLR.Xml(msg))
            {
                int retryCount = 0;
                bool success = true;

                do
                {
                    success = message.Send(dest);
                    if (!success)
                    {
                        ++retryCount;
                        System.Threading.Thread.Sleep(100);
                    }
                } while (!success && retryCount < 10);
            }
        }
        #endregion Member Functions

        #region Underlying Member Variables

        /// <summary>
        /// Decides which output list, destination string, tee ids and default-source logic a
        /// controller uses.
        /// </summary>
        public enum ExtOutModelType { Video, Audio };
        /// <summary>
        /// Set by the constructor and read by PopulateExtOutputSourcesIfNecessary to decide whether
        /// outputs of the flagged manufacturer are listed.
        /// </summary>
        bool m_includeZennoNiaSources;
        Framework.UI.Video.Switcher.InputPriority.Input m_switcherInputPriority = new Framework.UI.Video.Switcher.InputPriority.Input(null, null);
        /// <summary>
        ///  Determines whether the object has been disposed
        /// </summary>
        private bool _Disposed;

        #endregion Underlying Member Variables

        #region IDisposable Interface Overrides

        /// <summary>
        /// Dispose(true) does the work; SuppressFinalize only matters if a derived class adds a
        /// finalizer.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The collections are disposed and the settings DataChanged subscription is removed; the
        /// tee routes stay in place.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated calls harmless and lets a queued settings refresh see that
            // the lists are gone.
            if (!this._Disposed)
            {
                // Free managed resources
                if (disposing)
                {
                    // Unsubscribing is needed because the settings object is static: without it,
                    // that object would keep this instance reachable and keep calling its handler.
                    if (m_ExtOutputSettings != null)
                        m_ExtOutputSettings.DataChanged -= m_ExtOutputSettings_DataChanged;

                    if (this.ExternalOutSources != null)
                    {
                        this.ExternalOutSources.Dispose();
                        // After this, ExternalOutSources is null, so later callers must check for
                        // null, as UpdateBiDirectionalSources does.
                        this.ExternalOutSources = null;
                    }

                    if (this.m_FilteredExternalOutSources != null)
                    {
                        this.m_FilteredExternalOutSources.Dispose();
                        this.m_FilteredExternalOutSources = null;
                    }
                }

                _Disposed = true;
            }
        }

        #endregion IDisposable Interface Overrides
    }

    #endregion Design
}
