// The core piece of SimulatedInputData (fields, construction, the accessors of the simulated-input XML model, loading and the Ross-mode keyer state).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Timers;
using System.Xml.Linq;
using Components.UI.Controls.Utilities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.SimulatedInputNS;

namespace Components.UI.Switcher
{
    /// <summary>
    /// One simulated input of the engine (main, an M/E, a preview, a DDR) as the switcher UI sees
    /// it. The outgoing object holds what the UI sends; its Twin holds what the engine reports.
    /// DynSimInp is the XML model (SimulatedInputMain, SimulatedInputME or SimulatedInputDDR); its
    /// attribute changes are recorded in DataChanged and in the change XML sent to the switcher.
    /// </summary>
    public partial class SimulatedInputData
    {
        private readonly XElement _defXml = new XElement("simulated_input");

        internal static Timer TBarChangingTimer;

        private XElement _simInpChangedXml;
        private XElement _simInpFullXml;
        private readonly StringBuilder xmlChged = new StringBuilder();
        private SimulatedInputData _lookAheadPreview;
        private RossMode _dsk1_InRossMode;
        private RossMode _dsk2_InRossMode;
        private RossMode _dsk3_InRossMode;
        private RossMode _dsk4_InRossMode;

        /// <summary>Maps an attribute path of the XML model onto the change key it reports.</summary>
        private readonly Dictionary<string, eSimInpDataChanged> DataChangeToESIDC = new Dictionary<string, eSimInpDataChanged>();

        /// <summary>The values changed in the current batch, and the values they replaced.</summary>
        internal readonly Dictionary<eSimInpDataChanged, IValueWrapper> DataChanged = new Dictionary<eSimInpDataChanged, IValueWrapper>();
        internal readonly Dictionary<eSimInpDataChanged, IValueWrapper> PreviousData = new Dictionary<eSimInpDataChanged, IValueWrapper>();

        public event EventHandler<SimulatedInputDataChangedEventArgs> SimulatedInputDataChanged;

        public SimulatedInputData(Column col, ProcessSourceChanges.xml_direction direction)
        {
            TheeColumn = col;
            XMLDirection = direction;
            bIsMain = col == null;
            bIsDDR = col != null && col.Type == ColumnType.DDR;
            iDSKCount = bIsMain ? Switcher.iMain_num_dsks : Switcher.iME_num_dsks;
            SelectedDelegates = new List<string>();
            TBarDirections = Enum.GetValues(typeof(eDSK)).Cast<eDSK>().ToDictionary(dsk => dsk, dsk => new Position_Value<TBarDirection>(TBarDirection.NOT_SET));
            ListOfDsksInRossMode = new List<RossMode> { RossMode.NotInRossMode, RossMode.NotInRossMode, RossMode.NotInRossMode, RossMode.NotInRossMode, RossMode.NotInRossMode };
            ListOfDelegates = new List<bool> { false, false, false, false, false };

            if (bIsMain)
            {
                SimInpDataType = eSimInpDataType.Main;
                SimInpType = SimulatedInputType.Main;
            }
            else
            {
                SwitcherInputNumber = col.SwitcherInputNumber;
                if (col.Type == ColumnType.VirtualInput || col.Type == ColumnType.ProgrammableVirtualInput)
                {
                    VirtualIndex = Switcher.TheColumnList.Where(c => c.Type == ColumnType.VirtualInput || c.Type == ColumnType.ProgrammableVirtualInput).ToList().IndexOf(col) + 1;
                }
                if (Enum.TryParse(col.Id.ToUpper(CultureInfo.InvariantCulture), out eSimInpDataType dataType))
                {
                    SimInpDataType = dataType;
                }
                else if (bIsDDR)
                {
                    SimInpDataType = eSimInpDataType.DDR1 + Switcher.TheColumnList.Where(c => c.Type == ColumnType.DDR).ToList().IndexOf(col);
                }
                SimInpType = bIsDDR ? SimulatedInputType.DDR
                           : SimInpDataType == eSimInpDataType.PREVIZ ? SimulatedInputType.Previz
                           : SimInpDataType == eSimInpDataType.WEB_FOLLOW ? SimulatedInputType.WebFollow
                           : col.Type == ColumnType.Previews ? SimulatedInputType.Preview
                           : SimulatedInputType.ME;
            }

            BuildDataChangeMap();

            if (bIsMain)
                SetupMainSimInp();
            else if (col.Type == ColumnType.VirtualInput || col.Type == ColumnType.ProgrammableVirtualInput)
                SetupMESimInp(col);
            else
                SetupOtherSimInps(col);
        }

        #region Identity

        public Column TheeColumn { get; private set; }

        public ProcessSourceChanges.xml_direction XMLDirection { get; private set; }

        public bool bIsDDR { get; private set; }

        public int? SwitcherInputNumber { get; private set; }

        /// <summary>The simulated input number this object addresses (the column's switcher input).</summary>
        public int? SimulatedInputColumnIndex => SwitcherInputNumber;

        /// <summary>1-based position among the virtual input columns; null for other inputs.</summary>
        public int? VirtualIndex { get; private set; }

        public eSimInpDataType SimInpDataType { get; private set; }

        public SimulatedInputType SimInpType { get; private set; }

        /// <summary>The other direction of the same simulated input.</summary>
        public SimulatedInputData Twin { get; set; }

        /// <summary>The XML model of the simulated input.</summary>
        public dynamic DynSimInp { get; private set; }

        public int iDSKCount { get; private set; }

        public int iBkgdIndex { get; private set; }

        public int iFtbIndex { get; private set; }

        public SwitcherConfigurationMode SwitcherPaneMode { get; set; }

        private SwitcherViewModel _switModel;

        /// <summary>
        /// The view model whose pane uses this input: the one that set itself here, else the one
        /// found among the panes.
        /// </summary>
        public SwitcherViewModel SwitModel
        {
            set { _switModel = value; }
            get
            {
                if (_switModel != null)
                    return _switModel;
                IEnumerable<SwitcherViewModel> models = Switcher.ListOfTheSwitcherViewModels ?? new List<SwitcherViewModel>();
                if (Switcher.PREVIZSwitcherVIewModel != null)
                    models = models.Concat(new[] { Switcher.PREVIZSwitcherVIewModel });
                return models.FirstOrDefault(svm => svm?.TheSwitcherPaneData != null &&
                                                    (svm.TheSwitcherPaneData.OutSimInpData == this || svm.TheSwitcherPaneData.IncSimInpData == this));
            }
        }

        /// <summary>The shortcut prefix of this input's layer: "main", or the layer's lower-case name.</summary>
        public string PrefixName
        {
            get
            {
                if (bIsMain)
                    return "main";
                SwitcherViewModel model = SwitModel;
                return model != null ? model.TheSwitcherPaneData.SwitcherName.ToString().ToLower() : TheeColumn.Id.ToLower();
            }
        }

        /// <summary>The shortcut names of the layer's t-bars: background, the keyers, fade to black.</summary>
        public List<string> ListOfTBarNames
        {
            get
            {
                SwitcherPaneData data = SwitModel?.TheSwitcherPaneData;
                if (data == null)
                    return new List<string>();
                return new List<string> { data.BKGD_DSK_ShortCutName, data.DSK1_DSK_ShortCutName, data.DSK2_DSK_ShortCutName, data.DSK3_DSK_ShortCutName, data.DSK4_DSK_ShortCutName }
                    .Take(1 + iDSKCount).Concat(new[] { data.FTB_DSK_ShortCutName }).ToList();
            }
        }

        /// <summary>The off-screen preview input that shows what the next take gives.</summary>
        public SimulatedInputData LookAheadPreview
        {
            get { return _lookAheadPreview; }
            set { _lookAheadPreview = value; }
        }

        public Dictionary<eDSK, Position_Value<TBarDirection>> TBarDirections { get; private set; }

        #endregion

        #region Changes

        /// <summary>
        /// Attribute paths of the model (see the builders in SimulatedInputNS) that the panes and
        /// the tally follow. The fade-to-black overlay comes after the keyers.
        /// </summary>
        private void BuildDataChangeMap()
        {
            if (bIsMain)
            {
                DataChangeToESIDC["simulated_input.main_source"] = eSimInpDataChanged.SourceASource;
                DataChangeToESIDC["simulated_input.preview_source"] = eSimInpDataChanged.SourceBSource;
            }
            else
            {
                DataChangeToESIDC["simulated_input.source_a.source"] = eSimInpDataChanged.SourceASource;
                DataChangeToESIDC["simulated_input.source_b.source"] = eSimInpDataChanged.SourceBSource;
                DataChangeToESIDC["simulated_input.source_c.source"] = eSimInpDataChanged.SourceCSource;
                DataChangeToESIDC["simulated_input.source_d.source"] = eSimInpDataChanged.SourceDSource;
            }
            DataChangeToESIDC["simulated_input.tbar.position"] = eSimInpDataChanged.BkgdTBarPos;
            DataChangeToESIDC["simulated_input.tbar.speed"] = eSimInpDataChanged.BkgdTBarSpd;

            var sources = new[] { eSimInpDataChanged.Dsk1Source, eSimInpDataChanged.Dsk2Source, eSimInpDataChanged.Dsk3Source, eSimInpDataChanged.Dsk4Source };
            var positions = new[] { eSimInpDataChanged.Dsk1TBarPos, eSimInpDataChanged.Dsk2TBarPos, eSimInpDataChanged.Dsk3TBarPos, eSimInpDataChanged.Dsk4TBarPos };
            var speeds = new[] { eSimInpDataChanged.Dsk1TBarSpd, eSimInpDataChanged.Dsk2TBarSpd, eSimInpDataChanged.Dsk3TBarSpd, eSimInpDataChanged.Dsk4TBarSpd };
            var withTransition = new[] { eSimInpDataChanged.Dsk1UpdateWithTransition, eSimInpDataChanged.Dsk2UpdateWithTransition, eSimInpDataChanged.Dsk3UpdateWithTransition, eSimInpDataChanged.Dsk4UpdateWithTransition };
            for (int i = 0; i < iDSKCount && i < 4; i++)
            {
                string overlay = $"simulated_input.overlay#{i}";
                DataChangeToESIDC[overlay + ".source"] = sources[i];
                DataChangeToESIDC[overlay + ".tbar.position"] = positions[i];
                DataChangeToESIDC[overlay + ".tbar.speed"] = speeds[i];
                DataChangeToESIDC[overlay + ".tbar.update_with_transition"] = withTransition[i];
            }
            string ftb = $"simulated_input.overlay#{iDSKCount}";
            DataChangeToESIDC[ftb + ".tbar.position"] = eSimInpDataChanged.FtbTBarPos;
            DataChangeToESIDC[ftb + ".tbar.speed"] = eSimInpDataChanged.FtbTBarSpd;
        }

        /// <summary>Opens a batch: the switcher message is held until the matching FinishChanges.</summary>
        public void BeginChanges()
        {
            SwitcherOutXmlMsg.BeginChanges();
        }

        public void FinishChanges()
        {
            SwitcherOutXmlMsg.FinishChanges();
        }

        /// <summary>Opens a batch as BeginChanges(); the flag is FinishChanges' (whether the batch ends silently).</summary>
        public void BeginChanges(bool silently)
        {
            SwitcherOutXmlMsg.BeginChanges();
        }

        /// <summary>Closes a batch: silently ends it without sending what it held (FinishChangesSilently), else sends it.</summary>
        public void FinishChanges(bool silently)
        {
            if (silently)
                SwitcherOutXmlMsg.FinishChangesSilently();
            else
                SwitcherOutXmlMsg.FinishChanges();
        }

        protected virtual void OnSimulatedInputDataChanged(SimulatedInputDataChangedEventArgs e)
        {
            SimulatedInputDataChanged?.Invoke(this, e);
        }

        /// <summary>Records the value a key had before the first change of the batch.</summary>
        private void RecordPreviousValue(eSimInpDataChanged key, object oldValue)
        {
            if (PreviousData.ContainsKey(key) || oldValue == null)
                return;
            switch (oldValue)
            {
                case string s: PreviousData.AddOrUpdate(key, s); break;
                case double d: PreviousData.AddOrUpdate(key, d); break;
                case int i: PreviousData.AddOrUpdate(key, i); break;
                case short sh: PreviousData.AddOrUpdate(key, sh); break;
                default: PreviousData.AddOrUpdate(key, oldValue); break;
            }
        }

        /// <summary>The whole simulated input as XML; with SaveSourceAsInputName.Yes the sources carry column ids.</summary>
        public XElement GetSimulatedInput(SaveSourceAsInputName saveSourceAsInputName)
        {
            if (DynSimInp == null)
                return null;
            XElement xml = XmlSerializerCache.Serialize<ISimulatedInput>(DynSimInp, DynSimInp.GetType(), null);
            if (saveSourceAsInputName == SaveSourceAsInputName.Yes)
            {
                foreach (XAttribute attribute in xml.DescendantsAndSelf().Attributes().Where(a => a.Name.LocalName == "source" || a.Name.LocalName.EndsWith("_source")).ToList())
                {
                    Column column = Switcher.TheColumnList.GetColumnByInternalSwitcherModuleId(attribute.Value);
                    if (column != null)
                        attribute.Value = column.Id;
                }
            }
            return xml;
        }

        /// <summary>
        /// Restarts the timer after which t-bars that stopped between the ends count as held in
        /// the middle (see PostIncSetup).
        /// </summary>
        public static void CheckTBarsDirection()
        {
            if (TBarChangingTimer == null)
                return;
            TBarChangingTimer.Stop();
            TBarChangingTimer.Start();
        }

        #endregion

        #region Loading

        /// <summary>
        /// Loads a whole simulated input element (from a preset, the engine or another input).
        /// With IgnoreCertainData the sources and effects stay as they are.
        /// </summary>
        public void LoadSimulatedInput(XElement siminpXml, bool IgnoreCertainData, bool IsPreVizPasting)
        {
            if (siminpXml == null)
                return;
            BeginChanges();
            try
            {
                CopySimulatedInputData(siminpXml, IgnoreCertainData);
                if (siminpXml.Element("tbar") != null && siminpXml.Element("source_a") == null)
                {
                    XElement tbar = siminpXml.Element("tbar");
                    if (tbar.Attribute("barrier") != null) BKGDTBarBarrierStr = (string)tbar.Attribute("barrier");
                    if (tbar.Attribute("smooth") != null) BKGDTBarSmoothStr = (string)tbar.Attribute("smooth");
                    if (tbar.Attribute("swap_at_end") != null) BKGDTBarSwapAtEnd = (bool)tbar.Attribute("swap_at_end");
                    if (tbar.Attribute("auto_dirn") != null) BKGDTBarAutoDirn = (bool)tbar.Attribute("auto_dirn");
                }
                LoadSourcesAndOverlays(siminpXml, IgnoreCertainData, positionsOnly: false);
            }
            finally
            {
                FinishChanges();
            }
        }

        /// <summary>Loads only the positioning of the sources and keyers of a simulated input element.</summary>
        public void LoadPositioningDataOnly(XElement siminpXml)
        {
            if (siminpXml == null)
                return;
            BeginChanges();
            try
            {
                LoadSourcesAndOverlays(siminpXml, true, positionsOnly: true);
            }
            finally
            {
                FinishChanges();
            }
        }

        private void LoadSourcesAndOverlays(XElement siminpXml, bool IgnoreCertainData, bool positionsOnly)
        {
            string[] sources = { "source_a", "source_b", "source_c", "source_d" };
            for (int i = 0; i < sources.Length; i++)
            {
                XElement source = siminpXml.Element(sources[i]);
                if (source == null)
                    continue;
                if (!positionsOnly && !IgnoreCertainData && i > 1 && source.Attribute("source") != null)
                    SetSourceForABCD(eElements.source_c + (i - 2), (string)source.Attribute("source"));
                CopySourceABCDPositionData(source.Element("position"), i + 1);
            }

            foreach (XElement overlay in siminpXml.Elements("overlay"))
            {
                int zOrder = overlay.Attribute("z_order_position") != null ? (int)overlay.Attribute("z_order_position") : -1;
                if (zOrder < 0)
                    continue;
                if (zOrder < iDSKCount)
                {
                    int dskIndex = zOrder + 1;
                    if (!positionsOnly)
                    {
                        if (!IgnoreCertainData && overlay.Attribute("source") != null)
                            SetDSKSourceByIndex(dskIndex, (string)overlay.Attribute("source"));
                        if (!IgnoreCertainData && overlay.Attribute("effect") != null)
                            SetDSKEffectByIndex(dskIndex, (string)overlay.Attribute("effect"));
                        if (overlay.Element("tbar") != null)
                            CopyDskTBarData(dskIndex, overlay.Element("tbar"));
                    }
                    if (overlay.Element("position") != null)
                        CopyDskPositionData(overlay.Element("position"), dskIndex);
                }
                else if (!positionsOnly && zOrder == iDSKCount && overlay.Element("tbar") != null)
                {
                    XElement tbar = overlay.Element("tbar");
                    if (tbar.Attribute("position") != null)
                        FTBTBarPosition = (double)tbar.Attribute("position");
                    FTBTBarSpeed = tbar.Attribute("speed") != null ? (double)tbar.Attribute("speed") : 0.0;
                }
            }
        }

        #endregion

        #region Background and keyer attributes

        private dynamic OverlayOf(eElements element)
        {
            if (DynSimInp == null)
                return null;
            int index;
            switch (element)
            {
                case eElements.dsk1: index = 0; break;
                case eElements.dsk2: index = 1; break;
                case eElements.dsk3: index = 2; break;
                case eElements.dsk4: index = 3; break;
                case eElements.ftb: index = iDSKCount; break;
                default: return null;
            }
            return index < DynSimInp.overlay.Count ? DynSimInp.overlay[index] : null;
        }

        /// <summary>The overlay of a 1-based keyer number.</summary>
        private dynamic OverlayOf(int dskIndex)
        {
            if (DynSimInp == null || dskIndex < 1 || dskIndex > iDSKCount || dskIndex > DynSimInp.overlay.Count)
                return null;
            return DynSimInp.overlay[dskIndex - 1];
        }

        private static double ToDouble(string text)
        {
            if (string.IsNullOrEmpty(text))
                return 0.0;
            string first = text.Contains(',') ? text.Split(',')[0] : text;
            return double.TryParse(first, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0.0;
        }

        private static string ToText(double value) => value.ToString("0.000000", CultureInfo.InvariantCulture);

        private double GetTBarPosition(eElements TBarName, out string TBarValue)
        {
            TBarValue = string.Empty;
            if (TBarName == eElements.bkgd)
            {
                TBarValue = DynSimInp.tbar.position;
                return ToDouble(TBarValue);
            }
            dynamic overlay = OverlayOf(TBarName);
            if (overlay == null)
                return 0.0;
            double position = overlay.tbar.position;
            TBarValue = position.ToString(CultureInfo.InvariantCulture);
            return position;
        }

        /// <summary>Sets a t-bar position from the number or, when it is null, from the text; sendToLiveSet writes it silently.</summary>
        private void SetTBarPosition(eElements TBarName, double? tbarposition, string tbarPositionText, bool sendToLiveSet)
        {
            if (TBarName == eElements.bkgd)
            {
                string text = tbarposition.HasValue ? ToText(tbarposition.Value) : tbarPositionText;
                if (text == null)
                    return;
                if (sendToLiveSet)
                    DynSimInp.tbar.positionSilent = text;
                else
                    DynSimInp.tbar.position = text;
                return;
            }
            dynamic overlay = OverlayOf(TBarName);
            if (overlay == null)
                return;
            double value = tbarposition ?? ToDouble(tbarPositionText);
            if (sendToLiveSet)
                overlay.tbar.positionSilent = value;
            else
                overlay.tbar.position = value;
        }

        private double GetTBarSpeed(eElements TBarName, out string TBarValue)
        {
            TBarValue = string.Empty;
            if (DynSimInp == null)
                return 0.0;
            if (TBarName == eElements.bkgd)
            {
                TBarValue = DynSimInp.tbar.speed;
                return ToDouble(TBarValue);
            }
            dynamic overlay = OverlayOf(TBarName);
            if (overlay == null)
                return 0.0;
            double speed = overlay.tbar.speed;
            TBarValue = speed.ToString(CultureInfo.InvariantCulture);
            return speed;
        }

        private void SetTBarSpeed(eElements TBarName, double? speed, string speedText, bool sendToLiveSet)
        {
            if (TBarName == eElements.bkgd)
            {
                string text = speed.HasValue ? ToText(speed.Value) : speedText;
                if (text == null)
                    return;
                if (sendToLiveSet)
                    DynSimInp.tbar.speedSilent = text;
                else
                    DynSimInp.tbar.speed = text;
                return;
            }
            dynamic overlay = OverlayOf(TBarName);
            if (overlay == null)
                return;
            double value = speed ?? ToDouble(speedText);
            if (sendToLiveSet)
                overlay.tbar.speedSilent = value;
            else
                overlay.tbar.speed = value;
        }

        private bool GetTBarReverse(eElements TBarName)
        {
            return TBarName == eElements.bkgd && DynSimInp != null && (bool)DynSimInp.tbar.reverse;
        }

        private void SetTBarReverse(eElements TBarName, bool value)
        {
            if (TBarName == eElements.bkgd)
                DynSimInp.tbar.reverse = value;
        }

        private void SetTBarBarrier(eElements TBarName, string value)
        {
            if (TBarName == eElements.bkgd && value != null)
                DynSimInp.tbar.barrier = value;
        }

        private void SetTBarSmooth(eElements TBarName, string value)
        {
            if (TBarName == eElements.bkgd && value != null)
                DynSimInp.tbar.smooth = value;
        }

        /// <summary>Sets the background smoothing and its speed (live-set zooms).</summary>
        public void SetBKGDTBarSmooth(string smooth, double speed)
        {
            BeginChanges();
            DynSimInp.tbar.smooth = smooth;
            DynSimInp.tbar.speed = ToText(speed);
            FinishChanges();
        }

        internal void SetDskTBarBarrier(int dskIndex, double value)
        {
            dynamic overlay = OverlayOf(dskIndex);
            if (overlay != null)
                overlay.tbar.barrier = value;
        }

        internal void SetDskTBarUpdateWithTransition(int dskIndex, short value)
        {
            dynamic overlay = OverlayOf(dskIndex);
            if (overlay != null)
                overlay.tbar.update_with_transition = value;
        }

        public bool BKGDTBarSwapAtEnd
        {
            get { return DynSimInp != null && (bool)DynSimInp.tbar.swap_at_end; }
            internal set { DynSimInp.tbar.swap_at_end = value; }
        }

        public bool BKGDTBarAutoDirn
        {
            get { return DynSimInp != null && (bool)DynSimInp.tbar.auto_dirn; }
            internal set { DynSimInp.tbar.auto_dirn = value; }
        }

        private bool GetPreLoad() => DynSimInp != null && (bool)DynSimInp.preload;

        private void SetPreLoad(bool value) => DynSimInp.preload = value;

        private string GetBCKDEffect() => DynSimInp?.effect;

        private void SetBCKDEffect(string value, bool silent = false)
        {
            if (value == null)
                return;
            if (silent && bIsMain)
                DynSimInp.effect_Silent = value;
            else
                DynSimInp.effect = value;
        }

        private string GetBCKDDefaultEffect() => DynSimInp?.default_effect;

        private void SetBCKDDefaultEffect(string value)
        {
            if (value != null)
                DynSimInp.default_effect = value;
        }

        private string GetEffectForDSK(eElements element)
        {
            dynamic overlay = OverlayOf(element);
            return overlay == null ? string.Empty : (string)overlay.effect;
        }

        private void SetEffectForDSK(eElements element, string value)
        {
            dynamic overlay = OverlayOf(element);
            if (overlay != null && value != null)
                overlay.effect = value;
        }

        private string GetSourceForDSK(eElements element)
        {
            dynamic overlay = OverlayOf(element);
            return overlay == null ? string.Empty : (string)overlay.source;
        }

        private void SetSourceForDSK(eElements element, string value)
        {
            dynamic overlay = OverlayOf(element);
            if (overlay != null && value != null)
                overlay.source = value;
        }

        /// <summary>Main has a main and a preview source (A and B); the other inputs have source_a..d.</summary>
        private string GetSourceForABCD(eElements element)
        {
            if (DynSimInp == null)
                return string.Empty;
            if (bIsMain)
            {
                if (element == eElements.source_a) return DynSimInp.main_source;
                if (element == eElements.source_b) return DynSimInp.preview_source;
                return string.Empty;
            }
            dynamic source = SourceOf(element);
            return source == null ? string.Empty : (string)source.source;
        }

        private void SetSourceForABCD(eElements element, string value, bool Silent = false)
        {
            if (DynSimInp == null)
                return;
            if (bIsMain)
            {
                if (element == eElements.source_a)
                {
                    if (Silent) DynSimInp.main_source_Silent = value; else DynSimInp.main_source = value;
                }
                else if (element == eElements.source_b)
                {
                    if (Silent) DynSimInp.preview_source_Silent = value; else DynSimInp.preview_source = value;
                }
                return;
            }
            dynamic source = SourceOf(element);
            if (source == null)
                return;
            if (Silent)
                source.sourceSilent = value;
            else
                source.source = value;
        }

        private dynamic SourceOf(eElements element)
        {
            if (DynSimInp == null || bIsMain)
                return null;
            switch (element)
            {
                case eElements.source_a: return DynSimInp.source_a;
                case eElements.source_b: return DynSimInp.source_b;
                case eElements.source_c: return DynSimInp.source_c;
                case eElements.source_d: return DynSimInp.source_d;
            }
            return null;
        }

        /// <summary>The position element of a 1-based source number (1 = A ... 4 = D); null on main.</summary>
        private dynamic SourcePosition(int sourceIndex)
        {
            if (sourceIndex < 1 || sourceIndex > 4)
                return null;
            return SourceOf(eElements.source_a + (sourceIndex - 1))?.position;
        }

        private dynamic DskPosition(int dskIndex) => OverlayOf(dskIndex)?.position;

        #endregion

        #region Positioning

        /// <summary>Sets one attribute of a position element; true when the value changed.</summary>
        private static bool SetPositionValue<T>(dynamic position, string name, T value)
        {
            if (position == null)
                return false;
            T current = (T)GetPositionValue(position, name);
            if (EqualityComparer<T>.Default.Equals(current, value))
                return false;
            switch (name)
            {
                case "scale_x": position.scale_x = value; break;
                case "scale_y": position.scale_y = value; break;
                case "offset_x": position.offset_x = value; break;
                case "offset_y": position.offset_y = value; break;
                case "crop_top": position.crop_top = value; break;
                case "crop_left": position.crop_left = value; break;
                case "crop_bottom": position.crop_bottom = value; break;
                case "crop_right": position.crop_right = value; break;
                case "crop_smooth_horizontal": position.crop_smooth_horizontal = value; break;
                case "rotation_x": position.rotation_x = value; break;
                case "rotation_y": position.rotation_y = value; break;
                case "rotation_z": position.rotation_z = value; break;
                case "border_name": position.border_name = value; break;
                case "smooth": position.smooth = value; break;
                case "speed": position.speed = value; break;
                case "track_from": position.track_from = value; break;
                case "track_me_position_enabled": position.track_me_position_enabled = value; break;
                case "track_me_position_parallax": position.track_me_position_parallax = value; break;
                case "layer_priority": position.layer_priority = value; break;
            }
            return true;
        }

        private static object GetPositionValue(dynamic position, string name)
        {
            switch (name)
            {
                case "scale_x": return position.scale_x;
                case "scale_y": return position.scale_y;
                case "offset_x": return position.offset_x;
                case "offset_y": return position.offset_y;
                case "crop_top": return position.crop_top;
                case "crop_left": return position.crop_left;
                case "crop_bottom": return position.crop_bottom;
                case "crop_right": return position.crop_right;
                case "crop_smooth_horizontal": return position.crop_smooth_horizontal;
                case "rotation_x": return position.rotation_x;
                case "rotation_y": return position.rotation_y;
                case "rotation_z": return position.rotation_z;
                case "border_name": return position.border_name;
                case "smooth": return position.smooth;
                case "speed": return position.speed;
                case "track_from": return position.track_from;
                case "track_me_position_enabled": return position.track_me_position_enabled;
                case "track_me_position_parallax": return position.track_me_position_parallax;
                case "layer_priority": return position.layer_priority;
            }
            return null;
        }

        private static bool SetScale(dynamic position, double x, double y) => SetPositionValue(position, "scale_x", x) | SetPositionValue(position, "scale_y", y);

        private static bool SetOffset(dynamic position, double x, double y) => SetPositionValue(position, "offset_x", x) | SetPositionValue(position, "offset_y", y);

        /// <summary>The crop arrives in percent and is kept as a fraction (25 gives 0.25).</summary>
        private static bool SetCrop(dynamic position, double top, double left, double bottom, double right, double smoothHorizontal)
            => SetPositionValue(position, "crop_top", top / 100.0) | SetPositionValue(position, "crop_left", left / 100.0)
             | SetPositionValue(position, "crop_bottom", bottom / 100.0) | SetPositionValue(position, "crop_right", right / 100.0)
             | SetPositionValue(position, "crop_smooth_horizontal", smoothHorizontal / 100.0);

        private static bool SetRotation(dynamic position, double x, double y, double z)
            => SetPositionValue(position, "rotation_x", x) | SetPositionValue(position, "rotation_y", y) | SetPositionValue(position, "rotation_z", z);

        private static bool SetTracking(dynamic position, bool enabled, int source) => SetPositionValue(position, "track_from", enabled ? source : -1);

        public bool SetSourceABCDScaleByIndex(int sourceIndex, double scale_x, double scale_y) => SetScale(SourcePosition(sourceIndex), scale_x, scale_y);

        public bool SetSourceABCDPositionByIndex(int sourceIndex, double offset_x, double offset_y) => SetOffset(SourcePosition(sourceIndex), offset_x, offset_y);

        public bool SetSourceABCDCropByIndex(int sourceIndex, double crop_top, double crop_left, double crop_bottom, double crop_right, double crop_smooth_horizontal)
            => SetCrop(SourcePosition(sourceIndex), crop_top, crop_left, crop_bottom, crop_right, crop_smooth_horizontal);

        public bool SetSourceABCDRotationByIndex(int sourceIndex, double rotation_x, double rotation_y, double rotation_z) => SetRotation(SourcePosition(sourceIndex), rotation_x, rotation_y, rotation_z);

        public bool SetSourceABCDBorderByIndex(int sourceIndex, string border_name) => SetPositionValue(SourcePosition(sourceIndex), "border_name", border_name ?? string.Empty);

        public bool SetSourceABCDAnimPosSmoothnessByIndex(int sourceIndex, double smooth) => SetPositionValue(SourcePosition(sourceIndex), "smooth", smooth);

        public bool SetSourceABCDAnimPosSpeedByIndex(int sourceIndex, double speed) => SetPositionValue(SourcePosition(sourceIndex), "speed", speed);

        public bool SetSourceABCDLayerPriorityByIndex(int sourceIndex, int layerPriority) => SetPositionValue(SourcePosition(sourceIndex), "layer_priority", layerPriority);

        public bool SetTrackingSourceForSourceABCDByIndex(int sourceIndex, bool enabled, int trackFrom) => SetTracking(SourcePosition(sourceIndex), enabled, trackFrom);

        public bool SetDskScaleByIndex(int dskIndex, double scale_x, double scale_y) => SetScale(DskPosition(dskIndex), scale_x, scale_y);

        public bool SetDskPositionByIndex(int dskIndex, double offset_x, double offset_y) => SetOffset(DskPosition(dskIndex), offset_x, offset_y);

        public bool SetDskCropXYZByIndex(int dskIndex, double crop_top, double crop_left, double crop_bottom, double crop_right, double crop_smooth_horizontal)
            => SetCrop(DskPosition(dskIndex), crop_top, crop_left, crop_bottom, crop_right, crop_smooth_horizontal);

        public bool SetDskRotationByIndex(int dskIndex, double rotation_x, double rotation_y, double rotation_z) => SetRotation(DskPosition(dskIndex), rotation_x, rotation_y, rotation_z);

        public bool SetDskBorderByIndex(int dskIndex, string border_name) => SetPositionValue(DskPosition(dskIndex), "border_name", border_name ?? string.Empty);

        public bool SetDSKAnimPosSmoothnessByIndex(int dskIndex, double smooth) => SetPositionValue(DskPosition(dskIndex), "smooth", smooth);

        public bool SetDSKAnimPosSpeedByIndex(int dskIndex, double speed) => SetPositionValue(DskPosition(dskIndex), "speed", speed);

        /// <summary>Layer priority of a keyer; with offsetForLayer the value is moved past the layer's own range (±100).</summary>
        public bool SetDskLayerPriorityByIndex(int dskIndex, int layerPriority, bool offsetForLayer = false)
        {
            if (offsetForLayer && layerPriority != 0)
                layerPriority += layerPriority > 0 ? 100 : -100;
            return SetPositionValue(DskPosition(dskIndex), "layer_priority", layerPriority);
        }

        public bool SetDskTrackMEPosEnableByIndex(int dskIndex, bool enabled) => SetPositionValue(DskPosition(dskIndex), "track_me_position_enabled", enabled);

        public bool SetDskTrackMEPosParallaxByIndex(int dskIndex, double parallax) => SetPositionValue(DskPosition(dskIndex), "track_me_position_parallax", parallax);

        public bool SetDskTrackingSourceByIndex(int dskIndex, bool enabled, int trackFrom) => SetTracking(DskPosition(dskIndex), enabled, trackFrom);

        public Position GetDSKsPositioningDataByIndex(int dskIndex) => (Position)DskPosition(dskIndex);

        public void GetDskScaleByIndex(int dskIndex, out double scale_x, out double scale_y)
        {
            dynamic position = DskPosition(dskIndex);
            scale_x = position != null ? (double)position.scale_x : 1.0;
            scale_y = position != null ? (double)position.scale_y : 1.0;
        }

        public void GetDskPositionByIndex(int dskIndex, out double offset_x, out double offset_y)
        {
            dynamic position = DskPosition(dskIndex);
            offset_x = position != null ? (double)position.offset_x : 0.0;
            offset_y = position != null ? (double)position.offset_y : 0.0;
        }

        /// <summary>The crop as kept, in fractions.</summary>
        public void GetCropXYZForDSKsByIndex(int dskIndex, out double crop_top, out double crop_left, out double crop_bottom, out double crop_right, out double crop_smooth_horizontal)
        {
            dynamic position = DskPosition(dskIndex);
            crop_top = position != null ? (double)position.crop_top : 0.0;
            crop_left = position != null ? (double)position.crop_left : 0.0;
            crop_bottom = position != null ? (double)position.crop_bottom : 0.0;
            crop_right = position != null ? (double)position.crop_right : 0.0;
            crop_smooth_horizontal = position != null ? (double)position.crop_smooth_horizontal : 0.0;
        }

        public void GetDskRotationByIndex(int dskIndex, out double rotation_x, out double rotation_y, out double rotation_z)
        {
            dynamic position = DskPosition(dskIndex);
            rotation_x = position != null ? (double)position.rotation_x : 0.0;
            rotation_y = position != null ? (double)position.rotation_y : 0.0;
            rotation_z = position != null ? (double)position.rotation_z : 0.0;
        }

        public void GetDskBorderByIndex(int dskIndex, out string border_name)
        {
            dynamic position = DskPosition(dskIndex);
            border_name = position != null ? (string)position.border_name : string.Empty;
        }

        public void GetDSKAnimPosSmoothnessByIndex(int dskIndex, out double smooth) => smooth = GetAnimPosSmoothnessForDSKsByIndex(dskIndex) ?? -1;

        public void GetDSKAnimPosSpeedByIndex(int dskIndex, out double speed) => speed = GetAnimPosSpeedForDSKsByIndex(dskIndex) ?? 1000.0;

        public double? GetAnimPosSmoothnessForDSKsByIndex(int dskIndex)
        {
            dynamic position = DskPosition(dskIndex);
            return position != null ? (double)position.smooth : (double?)null;
        }

        public double? GetAnimPosSpeedForDSKsByIndex(int dskIndex)
        {
            dynamic position = DskPosition(dskIndex);
            return position != null ? (double)position.speed : (double?)null;
        }

        public void GetTrackingSourceForDSKsByIndex(int dskIndex, out int track_from)
        {
            dynamic position = DskPosition(dskIndex);
            track_from = position != null ? (int)position.track_from : -1;
        }

        public void GetDskTrackMEPosEnableByIndex(int dskIndex, out bool enabled)
        {
            dynamic position = DskPosition(dskIndex);
            enabled = position != null && (bool)position.track_me_position_enabled;
        }

        public void GetDskTrackMEPosParallaxByIndex(int dskIndex, out double parallax)
        {
            dynamic position = DskPosition(dskIndex);
            parallax = position != null ? (double)position.track_me_position_parallax : 0.0;
        }

        public void GetDskLayerPriorityByIndex(int dskIndex, out int layerPriority)
        {
            dynamic position = DskPosition(dskIndex);
            layerPriority = position != null ? (int)position.layer_priority : 0;
        }

        /// <summary>Puts a source's (1-based) positioning back to full frame.</summary>
        public void ResetSourcePosData2Defaults(int sourceIndex)
        {
            dynamic position = SourcePosition(sourceIndex);
            SetScale(position, 1.0, 1.0);
            SetOffset(position, 0.0, 0.0);
            SetCrop(position, 0, 0, 0, 0, 0);
            SetRotation(position, 0, 0, 0);
            SetPositionValue(position, "border_name", string.Empty);
            SetTracking(position, false, -1);
        }

        /// <summary>Puts a keyer's (1-based) positioning back to full frame.</summary>
        public void ResetOverlayPosData2Defaults(int dskIndex)
        {
            dynamic position = DskPosition(dskIndex);
            SetScale(position, 1.0, 1.0);
            SetOffset(position, 0.0, 0.0);
            SetCrop(position, 0, 0, 0, 0, 0);
            SetRotation(position, 0, 0, 0);
            SetPositionValue(position, "border_name", string.Empty);
            SetTracking(position, false, -1);
            SetPositionValue(position, "track_me_position_enabled", false);
        }

        #endregion

        #region Delegates and Ross mode

        public bool IsDsk1CompositeTransitionEnabled { get; set; }
        public bool IsDsk2CompositeTransitionEnabled { get; set; }
        public bool IsDsk3CompositeTransitionEnabled { get; set; }
        public bool IsDsk4CompositeTransitionEnabled { get; set; }

        /// <summary>Whether the keyers are delegated to the next take: index 0 is the background, 1..4 the keyers.</summary>
        public List<bool> ListOfDelegates { get; private set; }

        public bool BkgdDelegated => IsDelegatedInPane(0);

        /// <summary>
        /// Whether the background is in gardadex mode (022's virtual input delegate takes it out
        /// of it before a T-bar move); nothing puts it there.
        /// </summary>
        public bool IsInGardadexMode { get; private set; }

        /// <summary>Puts the delegates in gardadex mode (true) or in regular mode (false).</summary>
        public void PrepareDelegatesInRegularModeAndGardadexMode(bool gardadexMode)
        {
            IsInGardadexMode = gardadexMode;
        }

        /// <summary>Leaves gardadex mode for the take off.</summary>
        public void SetGardadexModeForTakingOFF()
        {
            IsInGardadexMode = false;
        }
        public bool Dsk1Delegated => IsDelegatedInPane(1);
        public bool Dsk2Delegated => IsDelegatedInPane(2);
        public bool Dsk3Delegated => IsDelegatedInPane(3);
        public bool Dsk4Delegated => IsDelegatedInPane(4);

        private bool IsDelegatedInPane(int keyIndex)
        {
            SwitcherPaneData data = SwitModel?.TheSwitcherPaneData;
            SelectedDelegates = data?.SelectedDelegates ?? new List<string>();
            if (data == null)
                return false;
            string name = keyIndex == 0 ? data.BKGD_DSK_ShortCutName
                        : keyIndex == 1 ? data.DSK1_DSK_ShortCutName
                        : keyIndex == 2 ? data.DSK2_DSK_ShortCutName
                        : keyIndex == 3 ? data.DSK3_DSK_ShortCutName
                        : data.DSK4_DSK_ShortCutName;
            return name != null && SelectedDelegates.Any(del => del.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The pane's delegates changed (del is their piped list, as the pane's SelectedDelegates
        /// now holds them): the delegate flags are read again and, for an outgoing input with a
        /// look-ahead preview, the preview is set up to show what the next take brings.
        /// </summary>
        public void ProcessDelegateSelection(string del)
        {
            SelectedDelegates = string.IsNullOrEmpty(del) ? new List<string>() : del.Split('|').Where(s => s.Length > 0).ToList();
            PrepareDelegatesInRegularModeAndRossMode(false);
            if (IsProcessing4LookAheadPreviewOK())
                SetupLookAheadPreview();
        }

        /// <summary>
        /// For the look-ahead preview of a main or M/E pane: the simulated input whose next take it
        /// shows (null while no pane uses it).
        /// </summary>
        public SimulatedInputData LookAheadMAMEPreviewParent { get; set; }

        /// <summary>True while a take also takes keyers off (the "Ross" take mode).</summary>
        public bool IsInRossMode { get; set; }

        public bool WasInRossMode { get; set; }

        /// <summary>The Ross state of each keyer: index 0 is the background, 1..4 the keyers.</summary>
        public List<RossMode> ListOfDsksInRossMode { get; private set; }

        /// <summary>Reads the delegates of the pane into ListOfDelegates and, in Ross mode, marks each keyer by whether it is on air.</summary>
        public void PrepareDelegatesInRegularModeAndRossMode(bool fromOverlaySelection)
        {
            ListOfDelegates = new List<bool> { BkgdDelegated, Dsk1Delegated, Dsk2Delegated, Dsk3Delegated, Dsk4Delegated };
            if (!IsInRossMode)
                return;
            for (int i = 1; i <= 4; i++)
            {
                bool onAir = i <= iDSKCount && GetDSKTBarPositionByIndex(i) != 0.0;
                SetRossMode(i, onAir ? RossMode.InRossMode_NormalOnOutput : RossMode.InRossMode);
            }
        }

        /// <summary>
        /// For the coming take: a delegated keyer on air will be taken off, one on air and not
        /// delegated stays on output and one off air and not delegated is left alone.
        /// </summary>
        public void SetRossModeForTakingOFF()
        {
            for (int i = 1; i <= 4; i++)
            {
                RossMode current = ListOfDsksInRossMode[i];
                bool delegated = ListOfDelegates.ElementAtOrDefault(i);
                if (current == RossMode.InRossMode_NormalOnOutput)
                    SetRossMode(i, delegated ? RossMode.InRossMode_WillBeTakenOff : RossMode.InRossMode_NormalOnOutput);
                else if (current == RossMode.InRossMode)
                    SetRossMode(i, delegated ? RossMode.InRossMode : RossMode.InRossMode_WillBeIgnored);
            }
        }

        /// <summary>Leaves Ross mode; with keepDelegates the delegate flags stay as they are.</summary>
        public void ResetRossMode(bool keepDelegates)
        {
            WasInRossMode = IsInRossMode;
            IsInRossMode = false;
            for (int i = 1; i <= 4; i++)
                SetRossMode(i, RossMode.NotInRossMode);
            if (!keepDelegates)
                ListOfDelegates = new List<bool> { false, false, false, false, false };
        }

        private void SetRossMode(int dskIndex, RossMode mode)
        {
            ListOfDsksInRossMode[dskIndex] = mode;
            switch (dskIndex)
            {
                case 1: _dsk1_InRossMode = mode; break;
                case 2: _dsk2_InRossMode = mode; break;
                case 3: _dsk3_InRossMode = mode; break;
                case 4: _dsk4_InRossMode = mode; break;
            }
        }

        private static int DskIndexOfDelegate(string delegateName)
        {
            if (string.IsNullOrEmpty(delegateName))
                return -1;
            for (int i = 1; i <= 4; i++)
                if (delegateName.EndsWith("dsk" + i, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        /// <summary>A keyer that moves with the background and is not taken off by this take leaves the take's list.</summary>
        public bool ShouldDskInRossModeAndInTransitionWithBackgroundBeRemoved(string delegateName)
        {
            int dskIndex = DskIndexOfDelegate(delegateName);
            if (!IsInRossMode || dskIndex < 0)
                return false;
            RossMode mode = ListOfDsksInRossMode[dskIndex];
            return IsDskTransitionWithBackgroundEnabled(dskIndex) && (mode == RossMode.InRossMode_WillBeIgnored || mode == RossMode.InRossMode_NormalOnOutput);
        }

        /// <summary>A keyer taken off by the take without moving with the background runs its t-bar backwards.</summary>
        public bool ShouldDskInRossModeAndNOTInTransitionWithBackgroundTBarValuesBeReversed(string delegateName)
        {
            int dskIndex = DskIndexOfDelegate(delegateName);
            if (!IsInRossMode || dskIndex < 0)
                return false;
            return ListOfDsksInRossMode[dskIndex] == RossMode.InRossMode_WillBeTakenOff && !IsDskTransitionWithBackgroundActive(dskIndex, true);
        }

        /// <summary>
        /// Marks which keyers follow the background transition (update_with_transition 1). When
        /// the background has finished or snapped back, every keyer is released.
        /// </summary>
        public void ConfigureUpdateWithTransition(SwitcherViewModel.eUpstreamModeOriginatingFrom originatingFrom)
        {
            bool release = originatingFrom == SwitcherViewModel.eUpstreamModeOriginatingFrom.AutoCompleted
                        || originatingFrom == SwitcherViewModel.eUpstreamModeOriginatingFrom.BGKDSnappedBackToTop;
            BeginChanges();
            for (int i = 1; i <= iDSKCount && i <= 4; i++)
                SetDskTBarUpdateWithTransition(i, (short)(!release && IsDskTransitionWithBackgroundActive(i) ? 1 : 0));
            FinishChanges();
        }

        #endregion

        #region Look-ahead preview

        /// <summary>Builds the look-ahead preview of the next take: the background and, with keyers, each keyer.</summary>
        public void SetupLookAheadPreview(bool withKeyers = true)
        {
            if (!IsProcessing4LookAheadPreviewOK())
                return;
            BeginChanges();
            SetupLookAheadPreview4BKGD();
            SwitcherPaneData data = SwitModel?.TheSwitcherPaneData;
            if (withKeyers && data != null)
            {
                string[] names = { data.DSK1_DSK_ShortCutName, data.DSK2_DSK_ShortCutName, data.DSK3_DSK_ShortCutName, data.DSK4_DSK_ShortCutName };
                for (int i = 1; i <= iDSKCount && i <= 4; i++)
                    SetupLookAheadPreview4DskKey(names[i - 1], i);
            }
            FinishChanges();
        }

        #endregion
    }
}
