/*
 * Drives a window that sets up the switcher's outputs as rows: one per network output, one per
 * streaming output, one per case display, and an optional app-return row. The constructor wires
 * keyboard shortcut handlers, reads genlock positions from the session and subscribes to switcher
 * module events. Each module event re-runs ConfigureOutput for every row that has an output index,
 * inside a BeginConfigBatch/EndConfigBatch pair. InitRows builds the rows, calls Deserialize and
 * publishes each row's SaveState XML to the paging dictionary. A 50 ms timer feeds VU levels from
 * AudioMixer to the streaming and return rows. AI plugin checks run on a background task and in
 * message callbacks under one lock, and hand their results to UI properties through the
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext;
using Components.UI.Services.Helpers;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Interfaces;
using Framework.UI.Localization;
using Framework.UI.UnifiedDisplayManager;
using Framework.UI.Video.External;
using FrameWork.Versions.CLR;
using Modules.UI.Common;
using Modules.UI.OutputConfig;
using Modules.UI.ViewModels;

namespace Modules.UI
{
    /// <summary>
    /// Interaction logic for OutputConfigPanel.xaml
    /// </summary>
    public partial class OutputConfigPanel : Window, IOutputConfigPanel, INotifyPropertyChanged
    {
        public InputCollectionViewModel InputCollectionViewModel { get; init; } = new InputCollectionViewModel();



        #region Private fields

        /// <summary>
        /// Starts at construction time, so the first plugin check cannot run until one full
        /// _tsCheckPlugins interval has passed. For example, a window built at 10:00:00 first
        /// checks on an activation after 10:01:00.
        /// </summary>
        DateTime _lastDateTimePluginsWereChecked = DateTime.Now;
        /// <summary>
        /// One minute is the minimum gap between plugin checks in OutputConfigPanel_Activated.
        /// </summary>
        TimeSpan _tsCheckPlugins = new TimeSpan(0, 1, 0);

        /// <summary>
        /// Every row constructor receives this same collection, so all rows share one source list.
        /// </summary>
        readonly ObservableCollection<Source> m_sourceList = new ObservableCollection<Source>();

        readonly List<ExternalOutputTeeController> m_ExtOutputVideoTeeControllerList = new List<ExternalOutputTeeController>();
        readonly List<ExternalOutputTeeController> m_ExtOutputAudioTeeControllerList = new List<ExternalOutputTeeController>();

        /// <summary>
        /// This single instance is handed to the streaming rows and the return row, so a change to
        /// it is seen by all of them.
        /// </summary>
        ObservableCollection<string> m_AudioInputNames = new ObservableCollection<string>();

        private bool _isAIGazeCorrectionValid = true;
        private bool _isAIGreenRoomValid = true;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="OutputConfigPanel"/> class.
        /// </summary>
        public OutputConfigPanel()
        {
            InitializeComponent();
            // In the designer the method stops after InitializeComponent, so no shortcuts, session
            // XML, services or timers are touched.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            Shortcuts shortcuts = Shortcuts.GetShortcuts();
            shortcuts.AttachToShortcut("set_output_config_video_source", SetVideoSourceShortcutHandler);
            shortcuts.AttachToShortcut("set_output_config_audio_source", SetAudioSourceShortcutHandler);
            shortcuts.AttachToShortcut("set_output_config_signal_type", SetSignalTypeShortcutHandler);
            shortcuts.AttachToShortcut("set_output_config_sdi_connection", SetSdiConnectionShortcutHandler);
            shortcuts.AttachToShortcut("set_output_config_analog_connection", SetAnalogConnectionShortcutHandler);
            shortcuts.AttachToShortcut("set_output_config_rotation", SetRotationHandler);
            shortcuts.AttachToShortcut("main_output2_select_named_input", Output2Handler);
            shortcuts.AttachToShortcut("set_output_config_settings", OutputSettingsHandler);
            shortcuts.AttachToShortcut("stream_setting", HandleStreamSettings);

            string numberOfOutputs = Access.Setting("/product/num_standard_outputs");
            if (numberOfOutputs != null && int.TryParse(numberOfOutputs, out int numOutputs) && numOutputs > 0)
            {
                // For each standard output, all four sim-key toggles go to one handler. For
                // example, 2 outputs attach mix1_sim_key1 through mix1_sim_key4 and mix2_sim_key1
                // through mix2_sim_key4, which is 8 shortcuts. A missing, unparsable or
                // non-positive setting attaches none.
                foreach (int inpkerIndex in Enumerable.Range(1, numOutputs))
                {
                    for (int keyIndex = 1; keyIndex <= 4; keyIndex++)
                    {
                        shortcuts.AttachToShortcut($"mix{inpkerIndex}_sim_key{keyIndex}_toggle", HandleSettingPrgmblSimInpKeyer);
                    }
                }
            }

            // Shortcut names are 1-based while i is 0-based, so 3 network outputs attach
            // mix1_output_source through mix3_output_source.
            for (int i = 0; i < NumberOfNetworkOutputs; i++)
            {
                shortcuts.AttachToShortcut($"mix{i + 1}_output_source", SetMixerVideoSourceShortcutHandler);
            }

            shortcuts.AttachToShortcut("region_capture_preset_changed", UpdateRegionCaptureExtSourceMenus);

            this.Loaded += OutputConfigPanel_Loaded;

            XElement cardA = SessionHandler.GetSessionHandler().GetXmlElement("card_a_genlock");
            // Only values that parse as doubles are assigned; a missing element or attribute
            // leaves the current genlock position in place. Card B below follows the same rule.
            if (double.TryParse(ControlsHelper.GetAttributeValue(cardA, "vert_pos"), out double verticalPosCardA))
            {
                VerticalPositionCardA = verticalPosCardA;

            }
            if (double.TryParse(ControlsHelper.GetAttributeValue(cardA, "horz_pos"), out double horizontalPosCardA))
            {
                HorizontalPositionCardA = horizontalPosCardA;
            }

            XElement cardB = SessionHandler.GetSessionHandler().GetXmlElement("card_b_genlock");
            if (double.TryParse(ControlsHelper.GetAttributeValue(cardB, "vert_pos"), out double verticalPosCardB))
            {
                VerticalPositionCardB = verticalPosCardB;
            }
            if (double.TryParse(ControlsHelper.GetAttributeValue(cardB, "horz_pos"), out double horizontalPosCardB))
            {
                HorizontalPositionCardB = horizontalPosCardB;
            }

            if (IsTC410Plus)
            {
                OutputConfigInfo.Text = LocalizedString.GetStringResource("InfoMsg29");
            }

            if (!Components.UI.VideoControls.Interfaces.Constants.SupportsAudio)
            {
                Audio_Textblock.Visibility = Visibility.Collapsed;
                // If SDIOnly is false, the width set further down replaces this one, so the final
                // width is 717 whether or not audio is supported.
                MainGrid.Width = 496;
            }

            // Detect when a color source is changed in the UI
            foreach (ColorInputSource cis in ColorGroupInputs.Instance.ColorSources)
            {
                cis.SourceChanged += colorSource_SourceChanged;
            }

            // The timer exists only when there are streaming rows or a return row, because
            // Vutimer_Tick updates only those rows. Its 50 ms interval gives 20 updates per
            // second.
            if (NumberOfStreamings > 0 || EnableLCCReturnOptions)
            {
                _vutimer = new DispatcherTimer();
                _vutimer.Interval = TimeSpan.FromMilliseconds(50);
                _vutimer.Tick += Vutimer_Tick;
                _vutimer.Start();
            }

            // The record service is handed this panel whenever ServiceResolver reports it through
            // the notifier.
            System.Action<IRecordService> act = new System.Action<IRecordService>((IRecordService service) =>
            {
                service.OutputConfigPanel = this;
            });

            ServiceResolver.AddServiceNotifier(act);

            // Setting OutputXelement to null before ConfigureOutput makes each row be configured
            // again. The batch calls bracket the whole loop, and a null Rows (before InitRows)
            // leaves the batch empty.
            EventHandler refreshOutputs = (a, b) =>
            {
                BeginConfigBatch();
                if (this.Rows != null)
                {
                    foreach (OutputConfigRow row in this.Rows.Where(x => x.OutputIndex.HasValue))
                    {
                        row.OutputXelement = null;
                        ConfigureOutput(row);
                    }
                }

                EndConfigBatch();
            };

            Switcher.SwitcherModuleReady += (s, args) =>
            {
                // The flag is set before the refresh, so code called from ConfigureOutput already
                // sees the switcher as loaded.
                _switcherLoaded = true;
                refreshOutputs(s, args);
            };

            Switcher.ModuleRefresh += refreshOutputs;

            if (!SDIOnly)
            {
                MainGrid.Width = 717;
            }

            if (EnableGalvavikAI)
            {
                // The two lists run in parallel: index 0 pairs None with an empty number, and
                // index k pairs "Input k" with the number k-1. For example, "Input 3" at index 3
                // pairs with "2", giving 45 entries from the 44 inputs.
                TargetInputList = new ObservableCollection<string>();
                PhysicalInputNumbers = new List<string>();
                TargetInputList.Add(Strings.None);
                PhysicalInputNumbers.Add("");
                for (int i = 1; i <= 44; i++)
                {
                    TargetInputList.Add(string.Format("Input {0}", i));
                    PhysicalInputNumbers.Add((i - 1).ToString());
                }
                AIIgnoreUIEvents = true;
                AIIgnoreUIEvents = false;
            }

            if (AIDataCollection == null)
            {
                // Four AIData rows numbered 1 to 4 are created only when none were set before.
                AIDataCollection = new ObservableCollection<AIData>()
                {
                    new AIData() { RowNumber = 1 },
                    new AIData() { RowNumber = 2 },
                    new AIData() { RowNumber = 3 },
                    new AIData() { RowNumber = 4 }
                };
            }

            Activated += OutputConfigPanel_Activated;
            SessionHandler.GetSessionHandler().SaveForExit += OnTCHDExit;
        }


        public Components.UI.Services.Interfaces.Entities.IConfiguresAudioOutputs AudioMixer { get; set; }

        /// <summary>
        /// The output windows that are interlocked with the case display's monitor (022's case
        /// display gives each its main row).
        /// </summary>
        public List<OutputWindowInterlock> Interlocks { get; } = new List<OutputWindowInterlock>();

        /// <summary>
        /// The crosspoint outputs' set-up was asked for (the M/E pane's crosspoint tabs): the
        /// outputs are set up in this window, so it opens.
        /// </summary>
        public void RequestCrosspointOutputConfig()
        {
            OpenCenteredOnPrimaryDisplay();
        }

        /// <summary>
        /// Shows the window attached to the main switcher window and centered on the primary display.
        /// </summary>
        public void OpenCenteredOnPrimaryDisplay()
        {
            // Passed to SetWindowLongPtr, this index sets the window's native owner.
            const int GWLP_HWNDPARENT = -8;

            // The window is shown first so that WindowInteropHelper can return a real handle for
            // the native owner call.
            Show();
            IntPtr handle = new WindowInteropHelper(this).Handle;

            if (Application.Current.MainWindow is ControlsHelper.IHasSwitcherHwnd switcherWindow)
            {
                // When the main window exposes a switcher handle, that handle becomes the native
                // owner. Otherwise the WPF Owner property is used.
                NativeMethods.SetWindowLongPtr64(handle, GWLP_HWNDPARENT, switcherWindow.GetSwitcherHandle());
            }
            else
            {
                Owner = Application.Current.MainWindow;
            }

            DisplayManager.GetPrimaryDisplay.CenterWindowOnDisplay(this);
        }

        #region Methods

        // Gets a list of inputs
        void InitRows()
        {
            CreateSourcesList();

            string sampleratep = _SESSION_;
            string sampleratei = _SESSION_;
            double framerate = Math.Ceiling(SwitcherProperties.Framerate);

            sampleratep = framerate.ToString();
            sampleratei = !SwitcherProperties.Interlaced ? (Math.Ceiling(SwitcherProperties.Framerate / 2)).ToString() : sampleratep;

            // Composite ("CV") connections are dropped. The grouping then keeps the first format
            // for each combination of signal type, sample rate and connection, and _signalTypes is
            // the distinct signal types of that set.
            _formats = SourceHelper.GetConnectionAllFormats(SwitcherProperties.PAL).Where(f => f.m_connection_type != "CV");
            var result = _formats.GroupBy(x => string.Format("{0}{1}:{2}", x.m_signal_type, x.m_sample_rate, x.m_connection_type)).Select(x => x.First());

            _signalTypes = result.GroupBy(x => x.m_signal_type).Select(x => x.Key).ToArray();
            bool replacedSignalsTypes = false;

            int audioIndexOffset = ExternalInputSourceController.Constants.GetConstantIntValue("#EXT_AUD_OUT_MIX_1");

            IEnumerable<int> enumOutputs = Enumerable.Range(0, NumberOfNetworkOutputs);
            int rowIndex = 0;
            int sessionHeight = 0;

            // In portrait aspect ratios (below 1.0) the horizontal resolution is treated as the
            // height. For example, 1080x1920 gives 1080, and 3840x2160 gives 2160.
            sessionHeight = SwitcherProperties.AspectRatioDouble < 1.0d ? SwitcherProperties.XRes : SwitcherProperties.YRes;

            // rowIndex is advanced inside Select, and ToList runs it in order, so network rows get
            // indices 0 to N-1. Each row takes the clone at its own position, or null when
            // NetoutOutputClones is shorter or null.
            List<OutputConfigRow> lstConfigRows = enumOutputs.Select(i => new OutputConfigRow(rowIndex++, m_sourceList, _followSourceIndecies, _formats, _signalTypes, AudioOutputMgr, NetoutOutputClones?.ElementAtOrDefault(i), false, null, i, i, null)).ToList();
            OutputConfigRow row;

            for (int i = 0; i < NumberOfStreamings; i++)
            {
                // Each streaming row is preceded by an Empty separator. Separators do not consume
                // a rowIndex, so 2 network outputs and 1 streaming output give rows 0, 1, a
                // separator, then 2.
                lstConfigRows.Add(OutputConfigRow.Empty);

                row = new OutputConfigRow(rowIndex++, m_sourceList, _followSourceIndecies, _formats, _signalTypes, AudioOutputMgr, null, false, null, null, null, null)
                {
                    HasVideo = true,
                    HasAudio = true,
                    StreamingIndex = i,
                    IsFollower = true,
                    RowTitle = LocalizedString.GetStringResource(StreamingAudioNames[i]),
                    AudioInputNames = m_AudioInputNames
                };

                // When a streaming row's State changes, the page is rebuilt from the streaming
                // rows alone, not from every row as in the full publish below.
                row.PropertyChanged += (a, b) =>
                {
                    // Update the paging dictionary with the new state.
                    if (b.PropertyName == "State")
                    {
                        // Each streaming row saves with its own StreamingIndex (SaveState).
                        XElement xml = new XElement("output_config", new XElement("rows",
                                                        from x in Rows where x.StreamingIndex != null
                                                        select x.SaveState()));

                        PageDict.UpdatePage("output_config", xml.ToString());

                    }
                };

                lstConfigRows.Add(row);
            }

            if (NumberOfCaseDisplays > 0)
            {
                // A single separator comes before all of the case display rows. Their titles are
                // 1-based while CaseDisplayIndex is 0-based.
                lstConfigRows.Add(OutputConfigRow.Empty);
                lstConfigRows.AddRange(Enumerable.Range(0, NumberOfCaseDisplays).Select(i => new OutputConfigRow(rowIndex++, m_sourceList, _followSourceIndecies, _formats, _signalTypes, AudioOutputMgr, null, false, null, null, null, null) { CaseDisplayIndex = i, RowTitle = LocalizedString.GetStringResource("CASEMON") + " " + (i + 1) }));
            }

            if (EnableLCCReturnOptions)
            {
                lstConfigRows.Add(OutputConfigRow.Empty);

                row = new OutputConfigRow(rowIndex++, m_sourceList, _followSourceIndecies, _formats, _signalTypes, AudioOutputMgr, null, false, null, null, null, null, true, true)
                {
                    HasVideo = true,
                    HasAudio = true,
                    RowTitle = "APP RETURN",
                    AudioInputNames = m_AudioInputNames
                };

                row.PropertyChanged += Row_PropertyChanged;

                lstConfigRows.Add(row);
            }

            // Rows holds only real rows for processing, while UIRows keeps the separators for
            // display.
            Rows = lstConfigRows.Where(x => x != null && x != OutputConfigRow.Empty).ToArray();
            UIRows = lstConfigRows.ToArray();

            Deserialize();

            // The page is published after Deserialize, so it carries the restored state of every
            // row.
            XElement xml_rows = new XElement("output_config", new XElement("rows", Rows.Select(x => x.SaveState())));

            PageDict.UpdatePage("output_config", xml_rows.ToString());

            if (NumberOfStreamings > 0 || EnableLCCReturnOptions)
            {
                Task.Run(() =>
                {
                    // The initial VU levels are packed and published on a thread-pool thread.
                    PageDict.UpdatePage("vu_levels", PackVuDictionary(AudioMixer.VuLookup));
                });
            }

            BeginConfigBatch();
            HashSet<string> externalSources = new HashSet<string>();

            foreach (OutputConfigRow row1 in Rows)
            {
                row1.UpdateVideoSource(m_sourceList);
                UpdateVideoSource(row1);
                UpdateAudioSource(row1);
                UpdateRotation(row1);

                if(row1.HasSdiConnections)
                {
                    if (row1.ExtOutVideoTeeController != null && row1.ExtOutVideoTeeController.CurrentExternalSource == null)
                    {
                        // For the session signal type above 1080 lines, only even-numbered
                        // physical outputs are accepted. For example, at 2160 lines "Output 1" is
                        // passed over and "Output 2" is taken.
                        bool skipFirstBank = row1.SignalType.Equals(_SESSION_) && sessionHeight > 1080;

                        // Get Local Outputs
                        IEnumerable<ExternalSourceModel> localOutputs = row1.ExtOutVideoTeeController.ExternalOutSources.Where(x => {
                            return x.Name.StartsWith("Output ") && x.CurrentVideoInput is VideoOutput videoOut && videoOut.Manufacturer == "Matrox";
                        });

                        bool assigned = false;

                        // If we do not have enough external sources linked to physical outputs yet, we keep trying to create a unique mapping.
                        if (externalSources.Count() < localOutputs.Count())
                        {
                            foreach(ExternalSourceModel ext in localOutputs)
                            {
                                // Determine whether the device physical output is already assigned somewhere.
                                if (!externalSources.Contains(ext.Name))
                                {
                                    int physicalOutputNum = 0;

                                    // We asked for the ext source mapped to Output X, physical output X
                                    if (int.TryParse(ext.Name.Last().ToString(), out physicalOutputNum))
                                    {
                                        if (!skipFirstBank || (physicalOutputNum % 2) == 0)
                                        {
                                            externalSources.Add(ext.Name);
                                            row1.ExtOutVideoTeeController.CurrentExternalSource = ext;
                                            assigned = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // If we do not have enough local outputs for mappings for remote sources, we need to assign it a none source.
                        if (!assigned)
                        {
                            ExternalSourceModel noSource = row1.ExtOutVideoTeeController.ExternalOutSources.Where(x => x.GetType() == typeof(NoneSourceModel)).FirstOrDefault();

                            if (noSource != null)
                            {
                                row1.ExtOutVideoTeeController.CurrentExternalSource = noSource;
                            }

                        }
                    }
                }

                // Handlers are attached only after the initial source updates, so those updates do
                // not reach RowChanged or Row_PropertyChanged through these subscriptions.
                row1.Changed += RowChanged;
                row1.PropertyChanged += Row_PropertyChanged;
                row1.IsLoading = false;
            }
            EndConfigBatch();

            // Handle event
            RowsCreated?.Invoke(this, new EventArgs());
        }
        #endregion

        private void OutputConfigPanel_Activated(object sender, EventArgs e)
        {
            // A check needs all three flags and an elapsed interval. The timestamp is renewed even
            // when no plugin was ever installed, so the interval restarts either way.
            if (AICheckForMissingPlugins && EnableGalvavikAI && CheckGalvavikAIPluginsWhenSetupIsOpened && ((_lastDateTimePluginsWereChecked + _tsCheckPlugins) < DateTime.Now))
            {
                if (GalvavikAIPluginChecker.WasGalvavikAIPluginEverInstalled())
                {
                    Task.Run(() =>
                    {
                        // The lock is shared with SwitcherAIMessageReceived, so a full check and
                        // an incoming message never update the checker at the same time.
                        lock (_lockGalvavikAIPlugins)
                        {
                            RunStatusCheckOnGalvavikAIPlugins();
                        }
                    });
                }
                _lastDateTimePluginsWereChecked = DateTime.Now;
            }
            // Set on every activation, so a later activation can check once the interval has
            // passed.
            AICheckForMissingPlugins = true;
            return;
        }

        object _lockGalvavikAIPlugins = new object();
        public void SwitcherAIMessageReceived(GalvavikAIPlugin plugin, bool errorDetected)
        {
            lock (_lockGalvavikAIPlugins)
            {
                GalvavikAIPluginChecker.ProcessSwitcherAIMessage(plugin, errorDetected);
                // Invoke runs synchronously on the UI thread while the lock is still held. The
                // warning shows when the core plugin is invalid, or when both gaze and green room
                // are invalid. For example, a valid core with only gaze invalid shows no warning.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    IsAIGazeCorrectionValid = GalvavikAIPluginChecker.IsGazePluginValid;
                    IsAIGreenRoomValid = GalvavikAIPluginChecker.IsGreenRoomPluginValid;
                    ShowAILibraryWarning = !GalvavikAIPluginChecker.IsCorePluginValid || (!GalvavikAIPluginChecker.IsGazePluginValid && !GalvavikAIPluginChecker.IsGreenRoomPluginValid);
                    return;
                }));
            }
        }

        private void RunStatusCheckOnGalvavikAIPlugins()
        {
            (Dictionary<GalvavikAIPluginName, string> results, bool changed) = GalvavikAIPluginChecker.ValidateAllPlugins();
            // Each returned message is posted as a transient high-priority notification, marks its
            // plugin as notified, and forces the saved states to be written below.
            foreach (KeyValuePair<GalvavikAIPluginName, string> pluginMsg in results)
            {
                NotificationSystem.Instance.AddMessage(pluginMsg.Value, PriorityLevel.High, false, transient: true);
                GalvavikAIPlugin plugin = GalvavikAIPluginChecker.GetPluginByName(pluginMsg.Key);
                plugin.IsNotificationPosted = true;
                plugin.IsShowingNotification = true;
                changed = true;
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                IsAIGazeCorrectionValid = GalvavikAIPluginChecker.IsGazePluginValid;
                IsAIGreenRoomValid = GalvavikAIPluginChecker.IsGreenRoomPluginValid;
                ShowAILibraryWarning = !GalvavikAIPluginChecker.IsCorePluginValid || (!GalvavikAIPluginChecker.IsGazePluginValid && !GalvavikAIPluginChecker.IsGreenRoomPluginValid);
                return;
            }));

            if (changed)
            {
                GalvavikAIPluginChecker.SaveAIPluginsCurrentStates();
                foreach (GalvavikAIPlugin plugin in GalvavikAIPlugins)
                {
                    // After a save, each plugin's current missing state becomes its previous one
                    // for the next comparison.
                    plugin.IsPluginPreviousStateMissing = plugin.IsPluginMissing;
                }
            }
        }

        /// <summary>
        /// The levels by id for the "vu_levels" page: one "level" element per entry with its peak
        /// and rms in dB; an empty page when there are none.
        /// </summary>
        private static string PackVuDictionary(Dictionary<string, (double Peak, double Rms)> levels)
        {
            // A null dictionary produces an empty vu_levels element. ToArray copies the entries
            // before the XML is built. An entry master with peak -6 and rms -12 becomes a level
            // element with id="master", peak="-6" and rms="-12".
            return new XElement("vu_levels", (levels ?? new Dictionary<string, (double Peak, double Rms)>()).ToArray().Select(x =>
                new XElement("level", new XAttribute("id", x.Key), new XAttribute("peak", x.Value.Peak), new XAttribute("rms", x.Value.Rms)))).ToString();
        }

        #region Event Handlers

        void Vutimer_Tick(object sender, EventArgs e)
        {
            if (AudioMixer != null && Rows != null)
            {
                foreach (OutputConfigRow row in Rows.Where(x => x.StreamingIndex != null || x.IsReturnOptions))
                {
                    string audioIn = row.AudioSource;

                    if (string.IsNullOrEmpty(audioIn))
                    {
                        // Rows without an audio source show the master level.
                        audioIn = "master";
                    }

                    if (AudioMixer.VuLookup.ContainsKey(audioIn))
                    {
                        // The larger of the two levels is converted from dB to a ratio. For
                        // example, -6 and -12 give DBToRatio(-6). A key missing from VuLookup
                        // leaves VULevel at its last value.
                        row.VULevel = AudioUtilities.DBToRatio(Math.Max(AudioMixer.VuLookup[audioIn].Item1, AudioMixer.VuLookup[audioIn].Item2));
                    }
                }
            }
        }
        #endregion

        internal void UpdatePhysicalOutputs()
        {
            if (Rows == null)
            {
                return;
            }

            BeginConfigBatch();

            // ToArray fixes the set of rows before the updates run, and the batch groups all of
            // the updates into one.
            foreach (OutputConfigRow row in Rows.Where(x => x.PhysicalOutputIndex != null).ToArray())
            {
                this.UpdateVideoSource(row);
            }

            EndConfigBatch();

        }

        public static string GetSourceName(Source source)
        {
            // Null gives an empty string. With a bus, the result is "clean" when Clean is set,
            // else the bus internal name; without a bus, it is the column id, else empty. The
            // result is lower-cased, so a bus named PGM gives "pgm".
            return
                source == null
                ? String.Empty
                : (source.Bus != null
                    ? source.Clean ?
                      "clean"
                      : source.Bus.InternalName
                    : (source.Column != null
                        ? source.Column.Id
                        : String.Empty)
                ).ToLower();
        }
    }
}
