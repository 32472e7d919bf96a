using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml.Linq;
using Modules.UI.OutputConfig;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Ext.Controls;
using Components.UI.IsoMonitors;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.UI.Video.External;
using Framework.UI.Video.Network.Output;

namespace Modules.UI
{
    /// <summary>
    /// Interaction logic for OutputConfigPanel.xaml
    /// </summary>
    public partial class OutputConfigPanel : Window, IOutputConfigPanel, System.ComponentModel.INotifyPropertyChanged
    {
        internal const String _SESSION_ = "Session";
        private const Int32 AI_XML_MESSAGE_SIZE = 158;

        #region event delegate declarations and Events

        public event EventHandler<OutputSourceChangedEventArgs> OutputSourceChanged;
        public event EventHandler<OutputSourceChangedEventArgs> ConnectorOutputSourceChanged;
        public event EventHandler<OutputVideoSourceChanged> OutputVideoSourceChanged;
        public event EventHandler<OutputAudioSourceEventArgs> OutputAudioSourceChanged;
        #endregion
        public event EventHandler RowsCreated;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #region Layout elements

        internal OutputConfigPanel TheOutputConfigPanel;
        internal Rectangle Panel_Bkg;
        internal Border Top_Header_BG;
        internal Border Bottom_Header_BG;
        internal Border TabBackground;
        internal Grid TheTabControlOuterGrid;
        internal Grid InputTabContentsGrid;
        internal Border InputTabStripeBorder;
        internal InfoWidget InputTabInfo;
        internal Grid InputTabContentGrid;
        internal Grid InputsHeaderGrid;
        internal ScrollViewer InputItemsScrollViewer;
        internal Grid OutputTabContentsGrid;
        internal Border OutputTabStripeBorder;
        internal Grid OutputContent_grid1;
        internal Grid OutputsHeaderGrid;
        internal ScrollViewer OutputItemsScrollViewer;
        internal Grid Output_Failsafe_Grid;
        internal Rectangle BG_rect_Copy1;
        internal Grid GroupBox_Header_Grid2;
        internal OnyxTabItem ConnectorsTab;
        internal Grid SDIConnectorsTabContentsGrid;
        internal Border ConnectorsTabStripeBorder;
        internal ScrollViewer ConnectorsContentScrollViewer;
        internal Grid ConnectorsTabContentGrid;
        internal Border ConnectorACardLayout;
        internal TextBlock SDIConnectorCardAConfigText;
        internal SDIConnectorUserControl ConnectorA2;
        internal SDIConnectorUserControl ConnectorA4;
        internal SDIConnectorUserControl ConnectorA6;
        internal SDIConnectorUserControl ConnectorA8;
        internal SDIConnectorUserControl ConnectorA1;
        internal SDIConnectorUserControl ConnectorA3;
        internal SDIConnectorUserControl ConnectorA5;
        internal SDIConnectorUserControl ConnectorA7;
        internal Grid CardABlackburstControlsGrid;
        internal StackPanel CardABlackburstMessageStackPanel;
        internal Grid CardAVerticalPositionSliderGrid;
        internal TextSlider CardAVerticalPositionSlider;
        internal Grid CardAHorizontalPositionSliderGrid;
        internal TextSlider CardAHorizontalPositionSlider;
        internal OnyxButton CardAPositionSlidersResetButton;
        internal Grid ConnectorBCardAndBlackburstControls;
        internal Border ConnectorBCardLayout;
        internal TextBlock SDIConnectorCardBConfigText;
        internal SDIConnectorUserControl ConnectorB2;
        internal SDIConnectorUserControl ConnectorB4;
        internal SDIConnectorUserControl ConnectorB6;
        internal SDIConnectorUserControl ConnectorB8;
        internal SDIConnectorUserControl ConnectorB1;
        internal SDIConnectorUserControl ConnectorB3;
        internal SDIConnectorUserControl ConnectorB5;
        internal SDIConnectorUserControl ConnectorB7;
        internal Grid CardBBlackburstControlsGrid;
        internal StackPanel CardBBlackburstMessageStackPanel;
        internal Grid CardBVerticalPositionSliderGrid;
        internal TextSlider CardBVerticalPositionSlider;
        internal Grid CardBHorizontalPositionSliderGrid;
        internal TextSlider CardBHorizontalPositionSlider;
        internal OnyxButton CardBPositionSlidersResetButton;
        internal Grid RecordTabContentsGrid;
        internal Border RecordTabStripeBorder;
        internal ScrollViewer RecordTabContentScrollViewer;
        internal Grid GrabTabContentsGrid;
        internal Border GrabTabStripeBorder;
        internal ScrollViewer GrabTabContentScrollViewer;
        internal Grid SyncTabContentsGrid;
        internal OnyxTabItem AITab;
        internal Grid AITabContentsGrid;
        internal InfoWidget AITabInfo;
        internal Grid AITabContentGrid;
        internal Grid Grid_05_0_100;
        internal Grid Grid_25_75;
        internal ProgressBar AIUtilizationGauge;
        internal TextBlock AIUtilizationPercentageAmount;
        internal Grid AIHeaderGrid;
        internal ScrollViewer AIItemsScrollViewer;
        internal Grid AIRow1;
        internal CheckBox AIRow1FeatureActiveCheckbox;
        internal ComboBox AIRow1TargetComboBox;
        internal ComboBox AIRow1FeatureComboBox;
        internal Grid AIRow2;
        internal CheckBox AIRow2FeatureActiveCheckbox;
        internal ComboBox AIRow2TargetComboBox;
        internal ComboBox AIRow2FeatureComboBox;
        internal Grid AIRow3;
        internal CheckBox AIRow3FeatureActiveCheckbox;
        internal ComboBox AIRow3TargetComboBox;
        internal ComboBox AIRow3FeatureComboBox;
        internal Grid AIRow4;
        internal CheckBox AIRow4FeatureActiveCheckbox;
        internal ComboBox AIRow4TargetComboBox;
        internal ComboBox AIRow4FeatureComboBox;
        internal Grid MissingLibraryWarningGrid;
        internal OnyxButton OutputConfig_Close_Button;

#if DECOMPILED_XAML_CONNECT
        // The elements that the code reads are named in outputconfigpanel.xaml, which generates
        // their fields.
        internal Grid MainGrid;
        internal TabControl TheTabControl;
        internal OnyxTabItem InputTab;
        internal ItemsControl InputsListItemsControl;
        internal OnyxTabItem OutputTab;
        internal InfoWidget OutputConfigInfo;
        internal TextBlock Audio_Textblock;
        internal CheckBox EnableFailsafe_Checkbox;
        internal OnyxTabItem RecordTab;
        internal OnyxTabItem GrabTab;
        internal OnyxTabItem GenlockSyncTabItem;
        internal SynchronizationControl TheSynchronizationControl;
#endif

        #endregion Layout elements

        #region AI Variables
        private Boolean _aiDataIsDirty;
        private IEnumerable<ConnectionFormat> _formats;
        private IEnumerable<String> _signalTypes;
        private Int32[] _followSourceIndecies;
        private DispatcherTimer _vutimer;

        public List<GalvavikAIPlugin> GalvavikAIPlugins { get; set; }
        public Boolean IsGalvavikAIEnabled { get; set; }
        public List<GalvavikAIPlugin> VizAIPlugins { get => GalvavikAIPlugins; set => GalvavikAIPlugins = value; }
        public Boolean EnableVizAI => EnableGalvavikAI;
        public Boolean AIIgnoreUIEvents { get; set; }
        public Boolean AICheckForMissingPlugins { get; set; }
        public Boolean PassedLCCVersionCheck { get; set; }

        private IsoMonitorLayout _caseDisplayIso;

        #endregion AI Variables
        private Boolean m_Loaded;
        private Boolean resettingCollidingOutputs;

        public static List<String> PhysicalInputNumbers { get; set; }

        #region Dependency Properties

        public Boolean ShowInputTab
        {
            get { return (Boolean)GetValue(ShowInputTabProperty); }
            set { SetValue(ShowInputTabProperty, value); }
        }

        public Boolean ShowInputFormatColumnDP
        {
            get { return (Boolean)GetValue(ShowInputFormatColumnDPProperty); }
            set { SetValue(ShowInputFormatColumnDPProperty, value); }
        }

        public Boolean SupportsOutputConnectorSelectionDP
        {
            get { return (Boolean)GetValue(SupportsOutputConnectorSelectionDPProperty); }
            set { SetValue(SupportsOutputConnectorSelectionDPProperty, value); }
        }

        public Boolean SupportsProgrammableInputsDP
        {
            get { return (Boolean)GetValue(SupportsProgrammableInputsDPProperty); }
            set { SetValue(SupportsProgrammableInputsDPProperty, value); }
        }

        public Boolean SDIOnlyDP
        {
            get { return (Boolean)GetValue(SDIOnlyDPProperty); }
            set { SetValue(SDIOnlyDPProperty, value); }
        }

        public Boolean SupportsRotationDP
        {
            get { return (Boolean)GetValue(SupportsRotationDPProperty); }
            set { SetValue(SupportsRotationDPProperty, value); }
        }

        /// <summary>
        /// Indicates whether or not this machine has Output hardware.
        /// True if cards are installed.
        /// False default if no Output card is installed.
        /// </summary>
        public Boolean OutputHardwareExistsDP
        {
            get { return (Boolean)GetValue(OutputHardwareExistsDPProperty); }
            set { SetValue(OutputHardwareExistsDPProperty, value); }
        }

        public Boolean SupportsFailsafeDP
        {
            get { return (Boolean)GetValue(SupportsFailsafeDPProperty); }
            set { SetValue(SupportsFailsafeDPProperty, value); }
        }

        public Boolean SupportsGenlockDP
        {
            get { return (Boolean)GetValue(SupportsGenlockDPProperty); }
            set { SetValue(SupportsGenlockDPProperty, value); }
        }

        public Boolean ShowAILibraryWarning
        {
            get { return (Boolean)GetValue(ShowAILibraryWarningProperty); }
            set { SetValue(ShowAILibraryWarningProperty, value); }
        }

        public ObservableCollection<AIData> AIDataCollection
        {
            get { return (ObservableCollection<AIData>)GetValue(AIDataCollectionProperty); }
            set { SetValue(AIDataCollectionProperty, value); }
        }

        public ObservableCollection<String> TargetInputList
        {
            get { return (ObservableCollection<String>)GetValue(TargetInputListProperty); }
            set { SetValue(TargetInputListProperty, value); }
        }

        public ObservableCollection<String> AIFeaturesList
        {
            get { return (ObservableCollection<String>)GetValue(AIFeaturesListProperty); }
            set { SetValue(AIFeaturesListProperty, value); }
        }

        /// <summary>
        /// Indicates whether or not this machine has Output hardware.
        /// True if cards are installed.
        /// </summary>
        public static Boolean OutputHardwareExists
        {
            get
            {
                var sOutputHardwareEnabled = FrameWork.Versions.CLR.Access.Setting("/output_hw/is_enabled");
                // A missing or empty setting counts as hardware present. A value that fails to
                // parse yields false, because TryParse overwrites the out value with false on
                // failure.
                if (String.IsNullOrEmpty(sOutputHardwareEnabled))
                    return true; //Default to true, not setting means older build

                var bOutputHardwareEnabled = true;
                Boolean.TryParse(sOutputHardwareEnabled, out bOutputHardwareEnabled);

                return bOutputHardwareEnabled;
            }
        }

        /// <summary>
        /// Gets the SDI connector card a out count.
        /// </summary>
        /// <value>
        /// The SDI connector card a out count.
        /// </value>
        public static int SDIConnectorCardAOutCount
        {
            get
            {
                // The count is read from settings once and then cached. Only a non-negative cached
                // value short-circuits the lookup. A setting that fails to parse leaves the cache
                // unchanged, so the lookup is tried again on the next access.
                if (m_SDIConnectorCardAOutputCount >= 0)
                    return m_SDIConnectorCardAOutputCount;

                var outputCount = -1;
                var sMatroxOutputCount = FrameWork.Versions.CLR.Access.Setting("/output_hw/no_mv_aout");
                if (int.TryParse(sMatroxOutputCount, out outputCount))
                    m_SDIConnectorCardAOutputCount = outputCount;

                return m_SDIConnectorCardAOutputCount;

            }
        }

        /// <summary>
        /// Gets the SDI connector card b out count.
        /// </summary>
        /// <value>
        /// The SDI connector card b out count.
        /// </value>
        public static int SDIConnectorCardBOutCount
        {
            get
            {
                // The caching works the same way as for card A, but reads the "no_mv_bout"
                // setting.
                if (m_SDIConnectorCardBOutputCount >= 0)
                    return m_SDIConnectorCardBOutputCount;

                int outputCount = -1;
                String sMatroxOutputCount = FrameWork.Versions.CLR.Access.Setting("/output_hw/no_mv_bout");
                if (Int32.TryParse(sMatroxOutputCount, out outputCount))
                    m_SDIConnectorCardBOutputCount = outputCount;

                return m_SDIConnectorCardBOutputCount;

            }
        }

        public static String SDIConnectorCardAIOText
        {
            get
            {
                var outputCount = SDIConnectorCardAOutCount;
                // The text is produced only when the card's output count is known (zero or more)
                // and its input count parses. For example, 4 in and 4 out gives "4 IN | 4 OUT".
                // Anything else yields an empty string, and ShowConnectorsTab treats an empty
                // string as no connectors.
                if (outputCount >= 0)
                {
                    var inputCount = -1;
                    var sInputCount = FrameWork.Versions.CLR.Access.Setting("/output_hw/no_mv_ain");
                    if (int.TryParse(sInputCount, out inputCount))
                        return string.Format("{0} IN | {1} OUT", inputCount, outputCount);
                }

                return string.Empty;
            }
        }
        public static String SDIConnectorCardBIOText
        {
            get
            {
                var outputCount = SDIConnectorCardBOutCount;
                if (outputCount >= 0)
                {
                    var inputCount = -1;
                    var sInputCount = FrameWork.Versions.CLR.Access.Setting("/output_hw/no_mv_bin");
                    if (int.TryParse(sInputCount, out inputCount))
                        return string.Format("{0} IN | {1} OUT", inputCount, outputCount);
                }

                return string.Empty;
            }
        }

        public static Boolean IsMatroxReferenceInUse
        {
            get
            {
                var sUseBlackburst = FrameWork.Versions.CLR.Access.Setting("/output_hw/mv_use_blackburst");

                // This is a case-sensitive comparison, so only the exact string "true" selects
                // blackburst. A missing (null) setting yields false.
                return String.Equals(sUseBlackburst, "true");
            }
        }
        /// <summary>
        /// Gets or sets the case display iso.
        /// </summary>
        /// <value>The case display iso.</value>
        public IsoMonitorLayout CaseDisplayIso
        {
            get
            {
                return _caseDisplayIso;
            }
            set
            {
                _caseDisplayIso = value;
                // Rows may still be null before InitRows has run. Only rows that have a case
                // display index get the new iso, and each of those rows is then re-sourced. The
                // ToArray call takes a snapshot before UpdateVideoSource runs.
                if (Rows != null)
                    foreach (var ocr in Rows.Where(x => x.CaseDisplayIndex != null).ToArray())
                    {
                        ocr.CaseDisplayIso = value;
                        UpdateVideoSource(ocr);
                    }
            }
        }

        public TeeManager TeeManager
        {
            get;
            set;
        }

        public TeeManager LCCTeeManager
        {
            get;
            set;
        }

        public Source GetOutputSource(int index)
        {
            // If no row has this output index, a null row is passed on to GetVideoSource.
            var ocr = Rows.FirstOrDefault(x => x.OutputIndex == index);
            return GetVideoSource(ocr);
        }

        public String PanelDisplayName
        {
            get { return (String)GetValue(PanelDisplayNameProperty); }
            set { SetValue(PanelDisplayNameProperty, value); }
        }

        IConfiguresAudioOutputs _audioOutputMgr;
        public IConfiguresAudioOutputs AudioOutputMgr
        {
            get
            {
                return _audioOutputMgr;
            }
            set
            {
                // A null manager is ignored and keeps the previous one. Every non-null assignment
                // rebuilds the rows through InitRows.
                if (value == null)
                    return;

                _audioOutputMgr = value;

                InitRows();
            }
        }

        public List<Framework.UI.Video.Network.Output.Output> NetoutOutputClones { get; set; }
        IList IOutputConfigPanel.NetoutOutputClones { get { return NetoutOutputClones; } }


        private static Framework.UI.Video.HardwareCodecs.Switcher.Record _switcherRecord;
        private Boolean _switcherLoaded;

        public void SetAudioInputName(int index, string newName)
        {
            // The name list is grown with default names ("Audio 1", "Audio 2", and so on) up to
            // the index, so that any index can be assigned. For example, index 2 on an empty list
            // adds "Audio 1" to "Audio 3" and then replaces the third name.
            while (m_AudioInputNames.Count <= index)
            {
                m_AudioInputNames.Add("Audio " + (m_AudioInputNames.Count + 1).ToString());
            }

            m_AudioInputNames[index] = newName;
        }

        private static Dictionary<Int32, XElement> _batchConfigOutputRows;
        private static Dictionary<Int32, XElement> _batchConfigInputRows;

        void RowChanged(object sender, OutputConfigRow.ChangeEventArgs e)
        {
            var ocr = sender as OutputConfigRow;

            // ChangeType is a flag set, so one change can trigger several updates. Video source
            // and signal type changes share the same handler. Serialize always runs afterwards,
            // even when no flag matched.
            if (((e.ChangeType & OutputConfigRow.OutputConfigChangeType.VideoSource) == OutputConfigRow.OutputConfigChangeType.VideoSource) ||
                 ((e.ChangeType & OutputConfigRow.OutputConfigChangeType.SignalType) == OutputConfigRow.OutputConfigChangeType.SignalType))
            {
                UpdateVideoSource(ocr);
            }

            if ((e.ChangeType & OutputConfigRow.OutputConfigChangeType.ConnectionType) == OutputConfigRow.OutputConfigChangeType.ConnectionType)
            {
                ConfigureHardwareOutput(ocr);
            }

            if ((e.ChangeType & OutputConfigRow.OutputConfigChangeType.AudioSource) == OutputConfigRow.OutputConfigChangeType.AudioSource)
            {
                UpdateAudioSource(ocr);
            }
            if ((e.ChangeType & OutputConfigRow.OutputConfigChangeType.Rotation) == OutputConfigRow.OutputConfigChangeType.Rotation)
            {
                UpdateRotation(ocr);
            }

            Serialize();
        }

        private void Row_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var ocr = (sender as OutputConfigRow);
            // Keyer changes are ignored until the row reports its source PV as ready, so property
            // notifications raised while a row is still being set up never reach the switcher.
            if (ocr == null || !ocr.IsSourcePVReady)
                return;

            // When the row asks for batching, the keyer change is wrapped in
            // BeginConfigBatch/EndConfigBatch. The begin and end are both guarded by the same
            // ShouldBatchKeyers check, so they are always paired.
            if (ocr.ShouldBatchKeyers)
            {
                BeginConfigBatch();
            }

            bool atLeastOneKeyerChanged = false;
            // Each line calls SetPrgSimInpKeyer only when the changed property names that keyer,
            // because && short-circuits. The |= keeps a true from any earlier line, so at most one
            // keyer is applied per notification.
            atLeastOneKeyerChanged |= (e.PropertyName.FastEquals("CheckedKeyerOne")) && (SetPrgSimInpKeyer(ocr, 0, ocr.CheckedKeyerOne));
            atLeastOneKeyerChanged |= (e.PropertyName.FastEquals("CheckedKeyerTwo")) && (SetPrgSimInpKeyer(ocr, 1, ocr.CheckedKeyerTwo));
            atLeastOneKeyerChanged |= (e.PropertyName.FastEquals("CheckedKeyerThree")) && (SetPrgSimInpKeyer(ocr, 2, ocr.CheckedKeyerThree));
            atLeastOneKeyerChanged |= (e.PropertyName.FastEquals("CheckedKeyerFour")) && (SetPrgSimInpKeyer(ocr, 3, ocr.CheckedKeyerFour));

            if (ocr.ShouldBatchKeyers)
            {
                // The pending input-row batch is emptied and dropped only when a keyer really
                // changed, and this happens before EndConfigBatch runs. If no keyer changed, the
                // batch is left as it is.
                if (atLeastOneKeyerChanged)
                {
                    _batchConfigInputRows.Clear();
                    _batchConfigInputRows = null;
                }
                EndConfigBatch();
            }
        }

        private void HandleSettingPrgmblSimInpKeyer(object sender, ShortcutEventArgs e)
        {
            // The shortcut name is split on '_' and the digits of part 0 are taken as the row and
            // the digits of part 2 as the keyer, both 1-based. For example, "mix3_sim_key2_toggle"
            // gives row 3 and keyer 2. A name with fewer than three parts throws an
            // IndexOutOfRangeException.
            int rowNum = ControlsHelper.ExtractNumbersAsInt(e.ShortcutName.Split('_')[0]);
            // The row is range-checked against Rows before indexing with rowNum - 1. Zero or a
            // value above the row count is ignored.
            if ((rowNum <= 0) || (rowNum > Rows.Count()))
                return;
            int keyerNum = ControlsHelper.ExtractNumbersAsInt(e.ShortcutName.Split('_')[2]);
            // Only keyers 1 to 4 exist, matching the CheckedKeyerOne to CheckedKeyerFour
            // properties.
            if ((keyerNum <= 0) || (keyerNum > 4))
                return;

            //Macro Triggered
            if (!(e.Value is bool))
                return;

            // Setting the row's CheckedKeyer property raises PropertyChanged, so the actual
            // switcher update happens through Row_PropertyChanged and not here.
            bool CheckedKeyer = (bool)e.Value;
            var ocr = Rows[rowNum - 1];

            if (ocr == null) return;

            if (keyerNum == 1)
            {
                ocr.CheckedKeyerOne = CheckedKeyer;
            } else
            {
                if (keyerNum == 2)
                {
                    ocr.CheckedKeyerTwo = CheckedKeyer;
                }
                else
                {
                    if (keyerNum == 3)
                    {
                        ocr.CheckedKeyerThree = CheckedKeyer;
                    }
                    else
                    {
                        if (keyerNum == 4)
                        {
                            ocr.CheckedKeyerFour = CheckedKeyer;
                        }
                    }
                }



            }
        }


        bool SetPrgSimInpKeyer(OutputConfigRow ocr, int iKeyer, bool CheckedKeyer)
        {
            bool rValue = false;

            // The keyer is set only when the source sits on a switcher bus or is an OUTPUT column.
            // Any other source leaves the keyer untouched and returns false.
            if ((ocr.VideoSource?.Bus != null) || (ocr.VideoSource?.Column?.Type == ColumnType.OUTPUT))
            {
                // The destination is "output" for the program row and "clean" for the clean row.
                // Any other bus or column falls back to the column's own switcher module id. That
                // fallback dereferences Column, so it relies on Column being present.
                string destination  = (ocr.VideoSource.Bus?.Row == Components.UI.Switcher.Rows.Prg)
                    ? "output"                // PGM Row resture standard Output setup
                    : (ocr.VideoSource.Bus?.Row == Components.UI.Switcher.Rows.Clean)
                        ? "clean"
                        : ocr.VideoSource.Column.SwitcherModuleId;     // camera columns use their own module id

                if (ocr.SetProgrammableSimInputByColSwitInpNum(destination, iKeyer, CheckedKeyer))
                {
                    // The macro echo and the output reconfigure run only after all switcher
                    // presets have loaded. Earlier changes still count as applied and return true.
                    if (Switcher.bLoadedAllSwitcherPreset)
                    {
                        // The shortcut name is 1-based for both row and keyer. For example, the
                        // third row in Rows with keyer index 1 gives "mix3_sim_key2_toggle".
                        // HandleSettingPrgmblSimInpKeyer parses names in this form.
                        var sArgs = new ShortcutEventArgs(string.Format("mix{0}_sim_key{1}_toggle", Rows.ToList().IndexOf(ocr) + 1, iKeyer + 1), CheckedKeyer);
                        Shortcuts.GetShortcuts().SendShortcutToMacro(sArgs.ShortcutName, sArgs);
                        ConfigureOutput(ocr);
                    }

                    rValue = true;
                }
            }

            // True means a keyer was actually applied. Row_PropertyChanged uses this to decide
            // whether to clear the input-row batch.
            return rValue;  // return true if we need to batch multiple requests
        }

        public Boolean ShowSyncSettings
        {
            get
            {
                var sShowGenlockSettings = FrameWork.Versions.CLR.Access.Setting("/features/show_sync_settings");

                // Unlike IsMatroxReferenceInUse, this feature flag is compared case-insensitively.
                return String.Equals(sShowGenlockSettings, "true", StringComparison.OrdinalIgnoreCase);
            }
        }

        public Boolean EnableLCCReturnOptions
        {
            get
            {
                var enableLCCReturnOptions = FrameWork.Versions.CLR.Access.Setting("/features/lcc_return_options");
                // All three conditions must hold: the feature flag, the LCC version check, and
                // desktop being enabled.
                return
                    enableLCCReturnOptions.Equals("true", StringComparison.OrdinalIgnoreCase) 
                    && PassedLCCVersionCheck
                    && EnabledAppDesktop;
            }
        }

        public Boolean ShowConnectorsTab
        {
            get
            {
                var sEnableConnectorsTab = FrameWork.Versions.CLR.Access.Setting("/features/enable_connectors_tab");

                //No connectors found
                var ConnectorIOCardAInfo = SDIConnectorCardAIOText;
                if (ConnectorIOCardAInfo == string.Empty)
                    return false;

                return (String.Equals(sEnableConnectorsTab, "true", StringComparison.OrdinalIgnoreCase));
            }
        }

        public Boolean EnableGalvavikAI
        {
            get
            {
                var sEnableGalvavikAiInput = FrameWork.Versions.CLR.Access.Setting("/features/enable_galvavik_ai_input");

                // String.Compare is case-sensitive and accepts a null setting. AI input is also
                // suppressed for HDR sessions.
                return (String.Compare(sEnableGalvavikAiInput, "true") == 0) &&
                       !InputCollectionViewModel.IsHdrSession;
            }
        }

        public Boolean Feature_HasPTZ
        {
            get
            {
                var sPTZEnabled = FrameWork.Versions.CLR.Access.Setting("/features/ptz");

                return (String.Compare(sPTZEnabled, "true") == 0);
            }
        }

        public Boolean CheckGalvavikAIPluginsWhenSetupIsOpened
        {
            get
            {
                var sValue = FrameWork.Versions.CLR.Access.Setting("/features/check_galvavik_ai_plugins_when_setup_is_opened");

                return (String.Compare(sValue, "true") == 0);
            }
        }

        public Boolean IsAIGazeCorrectionValid
        {
            get
            {
                return _isAIGazeCorrectionValid;
            }
            set
            {
                // The notification is raised only on a real change, which avoids redundant binding
                // updates.
                if (_isAIGazeCorrectionValid == value)
                    return;

                _isAIGazeCorrectionValid = value;

                NotifyPropertyChanged("IsAIGazeCorrectionValid");
            }
        }

        public Boolean IsAIGreenRoomValid
        {
            get
            {
                return _isAIGreenRoomValid;
            }
            set
            {
                // The notification is raised only on a real change, as for gaze correction.
                if (_isAIGreenRoomValid == value)
                    return;

                _isAIGreenRoomValid = value;

                NotifyPropertyChanged("IsAIGreenRoomValid");
            }
        }

        public Boolean IsGenlockFrameLocked
        {
            get { return (Boolean)GetValue(IsGenlockFrameLockedProperty); }
            set { SetValue(IsGenlockFrameLockedProperty, value); }
        }

        public Boolean ShowGenlockDesyncWarning
        {
            get { return (Boolean)GetValue(ShowGenlockDesyncWarningProperty); }
            set { SetValue(ShowGenlockDesyncWarningProperty, value); }
        }

        public Int32? ProgramOutputIndex
        {
            get { return (Int32?)GetValue(ProgramOutputIndexProperty); }
            set { SetValue(ProgramOutputIndexProperty, value); }
        }

        public Int32? PreviewOutputIndex
        {
            get { return (Int32?)GetValue(PreviewOutputIndexProperty); }
            set { SetValue(PreviewOutputIndexProperty, value); }
        }

        public OutputConfigRow[] Rows { get; private set; }

        public OutputConfigRow[] UIRows
        {
            get { return (OutputConfigRow[])GetValue(UIRowsProperty); }
            set { SetValue(UIRowsProperty, value); }
        }

        public Double VerticalPositionCardA
        {
            get { return (Double)GetValue(VerticalPositionCardAProperty); }
            set { SetValue(VerticalPositionCardAProperty, value); }
        }

        public Double HorizontalPositionCardA
        {
            get { return (Double)GetValue(HorizontalPositionCardAProperty); }
            set { SetValue(HorizontalPositionCardAProperty, value); }
        }

        public Double VerticalPositionCardB
        {
            get { return (Double)GetValue(VerticalPositionCardBProperty); }
            set { SetValue(VerticalPositionCardBProperty, value); }
        }

        public Double HorizontalPositionCardB
        {
            get { return (Double)GetValue(HorizontalPositionCardBProperty); }
            set { SetValue(HorizontalPositionCardBProperty, value); }
        }

        #endregion

        private void OnResetCardAPosition(object sender, RoutedEventArgs e)
        {
            VerticalPositionCardA = HorizontalPositionCardA = 0.0;
            // The whole genlock block is written again and again until ChangedAndSync returns
            // true. Genlock is forced on with a zero offset, and the card A delays are taken from
            // the sliders just set to 0.
            do
            {
                m_ExtOutputSettings.GenlockType.GenlockEnabled = true;
                m_ExtOutputSettings.GenlockType.GenlockOffset = 0;
                m_ExtOutputSettings.GenlockType.VerticalFrameDelay = VerticalPositionCardA;
                m_ExtOutputSettings.GenlockType.HorizontalFrameDelay = HorizontalPositionCardA;
            } while (!m_ExtOutputSettings.ChangedAndSync());
        }

        private void OnResetCardBPosition(object sender, RoutedEventArgs e)
        {
            VerticalPositionCardB = HorizontalPositionCardB = 0.0;
            // This is the same retry as for card A. Card B uses the "2" delay fields of the same
            // shared GenlockType, so resetting one card leaves the other card's delays alone.
            do
            {
                m_ExtOutputSettings.GenlockType.GenlockEnabled = true;
                m_ExtOutputSettings.GenlockType.GenlockOffset = 0;
                m_ExtOutputSettings.GenlockType.VerticalFrameDelay2 = VerticalPositionCardB;
                m_ExtOutputSettings.GenlockType.HorizontalFrameDelay2 = HorizontalPositionCardB;
            } while (!m_ExtOutputSettings.ChangedAndSync());
        }
    }
}
