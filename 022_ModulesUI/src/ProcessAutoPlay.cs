/*
 * Keeps the audio mixer's follow state and DDR playback in step with which switcher columns go on
 * or off output, and chains automatic transitions when a DDR nears the end of its playlist.
 * Outgoing and incoming source-change events feed ProcessSourceChanges, which marks each column in
 * m_FollowDict as muted or unmuted and pushes a copy to the mixer. The outgoing handler also saves
 * the column and switcher states that DDRNearEndOfPlaylist later reads. A near-ending DDR either
 * fires AttempAUTO at once or, while a pane is already auto-ing or taking, is queued and replayed
 * after the auto-complete or take-complete event plus a short delay.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Xml.Linq;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video.Network.Input;
using Framework.UI.Video.Network.Output;
using Output = Framework.UI.Video.Network.Output.Output;

using Components.UI.AudioMixer;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.DDR;
using Components.UI.DDR.Interfaces;
using Components.UI.DDR.Models;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;

#endregion Using directives

namespace Modules.UI
{
    public class ProcessAutoPlay
    {
        #region Public Properties

        /// <summary>
        /// When false, a non-main Mix pane showing the DDR gets its own auto in
        /// DDRNearEndOfPlaylist; when true, such a pane sends the auto to the first switcher view
        /// model instead.
        /// </summary>
        public bool IsOptionEnableAutoplayOutOnMEsDisabled { get; set; }

        #region DDR Near End Frame
        /// <summary>
        /// Static, so shared by every instance: counts AutoFinished subscriptions made through
        /// SubscribeToAutoComplete, and ClearOutAutoTakeQueue uses it as the number of unsubscribes
        /// to run. It counts calls, not distinct handlers, since resubscribing the same twin still
        /// increments it.
        /// </summary>
        private static int _AutoCompleteCount = 0;
        /// <summary>
        /// Same role as _AutoCompleteCount, for the take-complete handler.
        /// </summary>
        private static int _TakeCompleteCount = 0;
        private bool _ExtendPlay = false;
        /// <summary>
        /// Passed unchanged to DDRSwitchedOnMain and DDRSwitchedOffMain when a DDR column goes on
        /// or off output.
        /// </summary>
        public bool ExtendPlay
        {
            get { return _ExtendPlay; }
            set { _ExtendPlay = value; }
        }

        #endregion
        #endregion Public Properties


        #region Private Variables
        internal IAudioMixer m_AudioMixer;


        /// <summary>
        /// DDR controls keyed by switcher column index, built in the constructor.
        /// </summary>
        internal Dictionary<int, IDDRSwitchedOnOffMain> m_DDRList;
        /// <summary>
        /// Per-column mute and auto state, sent as a copy to the audio mixer through
        /// SetVisibleSources. Entries are added or overwritten here, never removed.
        /// </summary>
        private  readonly Dictionary<int, SourceFollowInfo> m_FollowDict = new Dictionary<int, SourceFollowInfo>();
        /// <summary>
        /// Static and reassigned by every constructor call from Switcher.TheColumnList; every
        /// lookup from column index to Column goes through it.
        /// </summary>
        private static ColumnList m_ColumnList;

        /// <summary>
        /// Snapshots from the latest outgoing event. allStates is what DDRNearEndOfPlaylist scans,
        /// so it stays null until the first outgoing change arrives.
        /// </summary>
        private Dictionary<int, SourceActive> dictDDRSources;
        private Dictionary<eAllSwitcherSources, Pair<int, SourceActive>> allStates;

        private readonly LowerTabPane m_LowerTabPane;
        private readonly List<ISwitcherViewModel> m_SwitcherViewModels;

        Shortcuts m_ShortCuts;

        /// <summary>
        /// One child element per followable column, named by the column Id and carrying
        /// column_index and audio_index. ProcessSourceChanges and ProcessHwdNDITally match event
        /// keys against column_index to decide which non-DDR columns enter m_FollowDict.
        /// </summary>
        private XElement xeFollowForNonDDRs;
        /// <summary>
        /// Network outputs indexed by column index; ProcessHwdNDITally reads each one's tally.
        /// </summary>
        private List<Output> _myNetOutHwInputs;
        #endregion Private Variables

        /// <summary>
        /// Pending near-end requests waiting for an auto or a take to finish. Each completion event
        /// dequeues one item in FIFO order, so enqueues and completions must stay matched or
        /// Dequeue throws on an empty queue.
        /// </summary>
        private readonly Queue<DDRDeferredDuration> _deferAuto = new Queue<DDRDeferredDuration>();
        private readonly Queue<DDRDeferredDuration> _deferTake = new Queue<DDRDeferredDuration>();
        /// <summary>
        /// Serializes AttempAUTO, which can run from the near-end event and from delayed
        /// continuations on other threads.
        /// </summary>
        private object objLock = new object();

        #region Constructor
        /// <summary>
        /// Wires the helper to the shared column list and shortcuts, then subscribes to the
        /// switcher's source-change events when they exist. If an event object is null, that
        /// direction is never processed.
        /// </summary>
        public ProcessAutoPlay(IEnumerable<AutoPlayAction> _actions, IAudioMixer _AudioMixer, IEnumerable<IDDRSwitchedOnOffMain> _DDRList,
            List<ISwitcherViewModel> MEPanes, LowerTabPane lowerTabPane, List<Output> MyNetOutHwInputs)
        {
            m_ColumnList = Switcher.TheColumnList;

            m_ShortCuts = Shortcuts.GetShortcuts();

            m_AudioMixer = _AudioMixer;

            // Each DDR's key is the index of the column matching its name or, failing that, of the
            // column whose internal module id equals its Tag. Two DDRs resolving to the same index
            // make ToDictionary throw, and a DDR matching neither lookup throws on ColumnIndex.
            m_DDRList = _DDRList.ToDictionary(ddr => m_ColumnList.GetColumnByName(ddr.Name) != null ? m_ColumnList.GetColumnByName(ddr.Name).ColumnIndex : m_ColumnList.GetColumnByInternalSwitcherModuleId(ddr.Tag as string).ColumnIndex, ddr => ddr);

            m_LowerTabPane = lowerTabPane;

            _myNetOutHwInputs = MyNetOutHwInputs;
            m_SwitcherViewModels = MEPanes;
            xeFollowForNonDDRs = new XElement("follow");

            // Only source, DDR, ME clean and audio channel columns, plus the PGM column whose Id
            // is Black, are followable. Col.Id becomes an element name, so it must be a valid XML
            // name or the XElement constructor throws.
            m_ColumnList.Where(col => col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.Source || col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.DDR || col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.MEClean || col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.AudioChannel || (col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.PGM && col.Id.Equals("Black"))).ForEach(
                Col => { xeFollowForNonDDRs.Add(new XElement(Col.Id, new XAttribute("column_index", Col.ColumnIndex), new XAttribute("audio_index", Col.AudioNum))); });

            if (Switcher.process_Outgoing_Source_Changes != null)
            {
                Switcher.process_Outgoing_Source_Changes.InputChanged += ProcessOutgoingSourceChanges;
            }

            if (Switcher.process_Incoming_Source_Changes != null)
            {
                Switcher.process_Incoming_Source_Changes.InputChanged += ProcessIncomingSourceChanges;
            }

        }
        #endregion Constructor

        #region EventHandlers

        /// <summary>
        /// Incoming changes are only used for columns that went off output. With CameON false and
        /// the ToXML direction, DDRs are not switched, and no ACTIVE check runs because
        /// ActiveColumnSources is null; the touched columns are just marked muted.
        /// </summary>
        private void ProcessIncomingSourceChanges(object sender, InputChangedArgs e)
        {
            if (e == null || e.ActiveColumnSources == null || e.SourcesOnOutputChanged == null)
            {
                return;
            }
            // Copied so the loops below do not enumerate the event's own dictionary.
            var sourceChanged = new Dictionary<int, bool>(e.SourcesOnOutputChanged);

            #region Tracer
            if (Switcher.CompletelyLoaded)
            {
                sourceChanged.ForEach(kv =>
                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, kv.Value ? "ON OUTPUT" : "OFF OUTPUT", DateTime.Now.ToString("HH:mm:ss") + " <=== INCOMING " + kv.Key)
                    );
            }
            #endregion Tracer
            if (sourceChanged.Count != 0)
            {
                bool MuteON = true;
                bool CameON = false;
                ProcessSourceChanges(sourceChanged, MuteON, CameON, null, Components.UI.Switcher.ProcessSourceChanges.xml_direction.ToXML);
            }
        }

        /// <summary>
        /// Outgoing changes run in three steps. Columns that came on output are unmuted and their
        /// DDRs started; hardware tally can then mute sources still on program; columns that went
        /// off are muted and their DDRs stopped. Only the first pass gets ActiveColumnSources, so
        /// only it can mute stale unmuted columns.
        /// </summary>
        private void ProcessOutgoingSourceChanges(object sender, InputChangedArgs e)
        {
            if (e == null || e.ActiveColumnSources == null || e.SourcesOnOutputChanged == null)
            {
                return;
            }

            // Kept in fields because allStates is read later by DDRNearEndOfPlaylist.
            dictDDRSources = new Dictionary<int, SourceActive>(e.ActiveColumnSources);
            allStates = new Dictionary<eAllSwitcherSources, Pair<int, SourceActive>>(e.AllStates);

            var sourceChanged = new Dictionary<int, bool>(e.SourcesOnOutputChanged);
            #region Tracer
            if (Switcher.CompletelyLoaded)
            {
                sourceChanged.ForEach(kv =>
                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, kv.Value ? "ON OUTPUT" : "OFF OUTPUT", DateTime.Now.ToString("HH:mm:ss") + " ===> OUTGOING " + kv.Key)
                    );
            }
            #endregion Tracer
            if (sourceChanged.Count != 0)
            {
                bool MuteON = false;
                bool CameON = true;
                // Example: with changes {3: true, 5: false}, this pass handles only column 3 and
                // the pass after tally handles only column 5, because each pass filters on Value
                // == CameON.
                ProcessSourceChanges(sourceChanged, MuteON, CameON, dictDDRSources);

                //Process TALLY for HardWare inputs
                ProcessHwdNDITally(sourceChanged, CameON);

                MuteON = true;
                CameON = false;
                ProcessSourceChanges(sourceChanged, MuteON, CameON);
            }
        }

        /// <summary>
        /// Handles only the entries whose value equals CameON and writes MuteON into m_FollowDict
        /// for each handled DDR column and each followable non-DDR column, stamped with whether the
        /// main pane is auto-ing. DDRs are started or stopped only for FromXML, after loading and
        /// outside the black state. The mixer is updated only when at least one entry was written
        /// in the loop.
        /// </summary>
        private void ProcessSourceChanges(Dictionary<int, bool> SourcesOnOutputChanged, bool MuteON, bool CameON, Dictionary<int, SourceActive> ActiveColumnSources = null,
                                          Components.UI.Switcher.ProcessSourceChanges.xml_direction direction = Components.UI.Switcher.ProcessSourceChanges.xml_direction.FromXML)
        {
            bool Changed = false;
            bool bNonDDRsAssumingFull = false;
            // Read once so every entry written in this call gets the same auto flag.
            bool IsAUTOing = IsMainAUTOing();
            const string Arrows = " ===> ";
            foreach (var colindex in SourcesOnOutputChanged)
            {
                if (colindex.Value == CameON)
                {
                    // A key with no known column, such as -1, is handled as a non-DDR here.
                    if (m_ColumnList.GetColumnByColumnIndex(colindex.Key)?.IsUserDdr == true)
                    {
                        #region DDRs Switch ON/OFF and Fill m_FollowDict as well
                        // FirstOrDefault on a dictionary returns a default KeyValuePair when
                        // nothing matches, with a null Value. The Value check that follows is
                        // what guards against that.
                        KeyValuePair<int, IDDRSwitchedOnOffMain> ddr = m_DDRList.FirstOrDefault(x => x.Key == colindex.Key);

                        // FromXML is the default, so the outgoing passes drive DDR playback while
                        // the incoming handler, which passes ToXML, only updates follow state.
                        if (ddr.Value != null && Switcher.CompletelyLoaded && !Switcher.IsBlackState && direction == Components.UI.Switcher.ProcessSourceChanges.xml_direction.FromXML)
                        {
                            if (CameON)
                            {
                                // The DDR call is marshalled with InvokeIfNecessary, like the
                                // mixer update at the end.
                                NetUtilities.InvokeIfNecessary(()=> ddr.Value.DDRSwitchedOnMain(ExtendPlay));
                                System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, "DDRSwitchedOnMain", DateTime.Now.ToString("HH:mm:ss") + Arrows + ddr.Key);
                            }
                            else
                            {
                                NetUtilities.InvokeIfNecessary(() => ddr.Value.DDRSwitchedOffMain(ExtendPlay));
                                System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, "DDRSwitchedOffMain", DateTime.Now.ToString("HH:mm:ss") + Arrows + ddr.Key);
                            }
                        }

                        m_FollowDict[colindex.Key] = new SourceFollowInfo(MuteON, IsAUTOing);
                        Changed = true;
                        #endregion
                    }
                    else
                    {
                        // A non-DDR column that comes on output while already unmuted in
                        // m_FollowDict arms the cleanup after the loop. This can only happen on
                        // the outgoing pass that carries ActiveColumnSources.
                        if (Switcher.CompletelyLoaded && !Switcher.IsBlackState && ActiveColumnSources != null)
                        {
                            if (m_FollowDict.ContainsKey(colindex.Key))
                            {
                                bNonDDRsAssumingFull |= !m_FollowDict[colindex.Key].IsMuted;
                            }
                        }
                        // A column absent from xeFollowForNonDDRs is ignored and never enters
                        // m_FollowDict.
                        foreach (XElement xe in xeFollowForNonDDRs.Elements())
                        {
                            if ((int)xe.Attribute("column_index") == colindex.Key)
                            {
                                m_FollowDict[colindex.Key] = new SourceFollowInfo(MuteON, IsAUTOing);
                                Changed = true;
                            }
                        }
                    }
                }
            }

            #region !m_ShortCuts.IsAnyPendingTransition()
            if (Switcher.CompletelyLoaded && !Switcher.IsBlackState)
            {
                // Mutes every unmuted column that appears in ActiveColumnSources without the
                // ACTIVE flag. Example: if column 4 is unmuted and ActiveColumnSources[4] lacks
                // ACTIVE, it becomes muted; a column missing from ActiveColumnSources is left
                // alone.
                if (bNonDDRsAssumingFull && ActiveColumnSources != null)
                {
                    bool muteON = true;
                    // The loop walks a copy so it can write m_FollowDict without changing the
                    // collection it enumerates.
                    var dicts = new Dictionary<int, SourceFollowInfo>(m_FollowDict);
                    foreach (var kv in dicts)
                    {
                        if (!kv.Value.IsMuted && ActiveColumnSources.ContainsKey(kv.Key))
                        {
                            if (!ActiveColumnSources[kv.Key].HasFlag(SourceActive.ACTIVE))
                            {
                                m_FollowDict[kv.Key] = new SourceFollowInfo(muteON, IsAUTOing);
                            }
                        }
                    }
                }
            }
            #endregion


            // The mixer receives a fresh dictionary copy rather than m_FollowDict itself. Changed
            // is set only in the loop above, so the cleanup reaches the mixer only together with a
            // loop write.
            if (m_AudioMixer != null && m_FollowDict.Count() != 0 && Changed)
            {
                NetUtilities.InvokeIfNecessary(() => m_AudioMixer.SetVisibleSources(m_FollowDict.ToDictionary(kv => kv.Key, kv => kv.Value)));
            }
        }

        /// <summary>
        /// PROCESSES HARDWARE/NDI TALLY
        /// </summary>
        /// <param name="SourcesOnOutputChanged"></param>
        /// <param name="bCameON"></param>
        private void ProcessHwdNDITally(Dictionary<int, bool> SourcesOnOutputChanged, bool bCameON)
        {
            // Collects source columns that just went off output but whose network output still
            // reports being on program, then marks each matching followable column muted in
            // m_FollowDict. Key -1 and columns of other types are skipped.
            const int ZERO = 0;
            Dictionary<int, bool> filteredHubInputIndex2SetHubTallyON = new Dictionary<int, bool>();

            foreach (var outputPair in SourcesOnOutputChanged)
            {
                if (outputPair.Key != -1) //POSSIBLE SOURCE IS NONE-OUTPUT or an FTB
                {
                    Column col = m_ColumnList.GetColumnByColumnIndex(outputPair.Key);
                    if (col != null)
                    {
                        if (col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.Source) //HW/NDIHUB ASSUMED
                        {
                            if (!outputPair.Value) //OFF CHANGED TO
                            {
                                if (Switcher.process_Outgoing_Source_Changes != null && _myNetOutHwInputs != null && _myNetOutHwInputs.Count != ZERO)
                                {
                                    // The output list is indexed by the column's own index, so a
                                    // column index at or beyond the list length is skipped.
                                    if (col.ColumnIndex < _myNetOutHwInputs.Count)
                                    {
                                        Output TrSx = _myNetOutHwInputs.ElementAt(col.ColumnIndex);
                                        if (TrSx != null)
                                        {
                                            Framework.UI.Video.Network.Tally MyTally = TrSx.Tally;
                                            if (MyTally != null)
                                            {
                                                if (MyTally.IsOnProgram)
                                                {
                                                    // Example: column 2 went off and
                                                    // _myNetOutHwInputs[2].Tally.IsOnProgram is true, so
                                                    // key 2 is collected and muted below.
                                                    filteredHubInputIndex2SetHubTallyON.Add(outputPair.Key, outputPair.Value);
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
            bool IsAUTOing = IsMainAUTOing();
            bool MuteON = true;
            bool bChanged = false;
            filteredHubInputIndex2SetHubTallyON.ForEach(KV =>
            {
                foreach (XElement xe in xeFollowForNonDDRs.Elements())
                {
                    // Nothing is written while m_FollowDict is still empty, so tally alone never
                    // creates the first entry.
                    if (m_FollowDict.Count() != 0 && (int)xe.Attribute("column_index") == KV.Key)
                    {
                        m_FollowDict[KV.Key] = new SourceFollowInfo(MuteON, IsAUTOing);
                        bChanged = true;
                    }
                }
            }
            );

            if (m_AudioMixer != null && m_FollowDict.Count() != 0 && bChanged)
            {
                // As in ProcessSourceChanges, m_AudioMixer is null-checked here.
                NetUtilities.InvokeIfNecessary(() => m_AudioMixer.SetVisibleSources(m_FollowDict.ToDictionary(kv => kv.Key, kv => kv.Value)));
            }
        }

        /// <summary>
        /// Auto state of the first switcher view model's outgoing data; First throws if the list is
        /// empty.
        /// </summary>
        private bool IsMainAUTOing()
        {
            return Switcher.ListOfTheSwitcherViewModels.First().TheSwitcherPaneData.OutSimInpData.IsBKGDAUTOing;
        }

        #region DDR Near End  
        /// <summary>
        /// Finds which switcher column the near-ending DDR feeds and picks every pane whose sources
        /// show that column while it is ACTIVE. For each pane it either queues the request behind a
        /// running auto or take, or starts an auto right away. HLC builds resolve the column from
        /// the DDR's Tag, other builds from the lower tab pane's DDR list.
        /// </summary>
        internal void DDRNearEndOfPlaylist(object sender, DDR.NearEndPlaylistEventArgs e)
        {
            if (sender != null)
            { 
            DDRModel Model = null;
            Int32 iSwitcherDDRIndex = -1;
            if (Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.HLC)
            {
                var ddr = (DDR_HLC)sender;
                Model = ddr.Model;

                if (ddr !=null && m_ColumnList.GetColumnByInternalSwitcherModuleId(ddr.Tag as string) != null)
                        iSwitcherDDRIndex = m_ColumnList.GetColumnByInternalSwitcherModuleId(ddr.Tag as string).ColumnIndex;
            }
            else
            {
                // Matches the sender by reference equality against each entry's Ddr. An unknown
                // sender leaves the index at -1, so nothing further happens.
                var def = m_LowerTabPane.DdrList.FirstOrDefault(Ddr => Ddr.Ddr == (DDR)sender);

                if (def != null)
                {
                    Model = def.Ddr.Model;
                    iSwitcherDDRIndex = def.SwitIndex;
                    System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, "*******NEAR-END*******", DateTime.Now.ToString("HH:mm:ss") + " ---> " + def.Ddr.Tag?.ToString());
                }
            }
            if (iSwitcherDDRIndex != -1)
            {
                if (m_SwitcherViewModels.Count() != 0)
                {
                    // A HashSet, so several matches routed to the same pane trigger it once.
                    var switModels = new HashSet<SwitcherViewModel>();
                    // allStates comes from the last outgoing event, so the match uses the states
                    // as of that change.
                    foreach (var KV in allStates)
                    {
                        if (m_ColumnList.GetColumn(KV.Value.First).IsUserDdr)
                        {
                            if (KV.Value.First == iSwitcherDDRIndex)
                            {
                                if (KV.Value.Second.HasFlag(SourceActive.ACTIVE))
                                {
                                    foreach (SwitcherViewModel switcherModel in Switcher.ListOfTheSwitcherViewModels)
                                    {
                                        // Main panes, and non-main Mix panes unless the option is
                                        // set, act on themselves. MultiView panes with the DDR on
                                        // any of four sources, and non-main Mix panes when the
                                        // option is set, route the auto to the first view model.
                                        bool lostPGM = !switcherModel.IsMain && switcherModel.SwitcherPaneMode == SwitcherConfigurationMode.Mix && !IsOptionEnableAutoplayOutOnMEsDisabled;
                                        bool MultiView = !switcherModel.IsMain && switcherModel.SwitcherPaneMode == SwitcherConfigurationMode.MV;
                                        // PinP_Wipe is only reached when lostPGM is false, that
                                        // is, when IsOptionEnableAutoplayOutOnMEsDisabled is true.
                                        bool PinP_Wipe = !switcherModel.IsMain && switcherModel.SwitcherPaneMode == SwitcherConfigurationMode.Mix;
                                        if (switcherModel.IsMain || lostPGM)
                                        {
                                            if (switcherModel.eSourceA == KV.Key || switcherModel.eSourceB == KV.Key)
                                            {
                                                switModels.Add(switcherModel);
                                            }
                                        }
                                        else if (MultiView)
                                        {
                                            if (switcherModel.eSourceA == KV.Key || switcherModel.eSourceB == KV.Key || switcherModel.eSourceC == KV.Key || switcherModel.eSourceD == KV.Key)
                                            {
                                                switModels.Add(Switcher.ListOfTheSwitcherViewModels.FirstOrDefault());
                                            }
                                        }
                                        else if (PinP_Wipe)
                                        {
                                            if (switcherModel.eSourceA == KV.Key || switcherModel.eSourceB == KV.Key)
                                            {
                                                switModels.Add(Switcher.ListOfTheSwitcherViewModels.FirstOrDefault());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // No pane matched, so the PROGRAM and PREVIEW states are traced
                    // unconditionally. Indexing allStates throws if either key is missing.
                    if (switModels.Count == 0)
                    {
                        System.Diagnostics.Trace.WriteLine(allStates[eAllSwitcherSources.PROGRAM], "switModels.Count ZERO PROGRAM");
                        System.Diagnostics.Trace.WriteLine(allStates[eAllSwitcherSources.PREVIEW], "switModels.Count ZERO PREVIEW");
                    }
                    System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, switModels.Count, DateTime.Now.ToString("HH:mm:ss") + " ---> switModels Found");
                    foreach (SwitcherViewModel switModel in switModels)
                    {
                        bool IsAUTOing = switModel.TheSwitcherPaneData.IncSimInpData.IsBKGDAUTOing || switModel.TheSwitcherPaneData.OutSimInpData.IsBKGDAUTOing;

                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, switModel.TheSwitcherPaneData.OutSimInpData.BKGDTBarSpeedDbl, DateTime.Now.ToString("HH:mm:ss") + " ---> XXX OUT BKGDTBarSpeedDbl");
                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, switModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarSpeedDbl, DateTime.Now.ToString("HH:mm:ss") + " ---> XXX INC BKGDTBarSpeedDbl");
                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, IsAUTOing, DateTime.Now.ToString("HH:mm:ss") + " ---> IsAUTOing");
                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, switModel.ShouldBeAutoing, DateTime.Now.ToString("HH:mm:ss") + " ---> Is ShouldBeAutoing");
                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, switModel.ShouldBeTaking, DateTime.Now.ToString("HH:mm:ss") + " ---> Is ShouldBeTaking");
                        // A pane already auto-ing, or flagged to auto, gets the request queued and
                        // replayed by AutoFinished. A pane flagged to take gets it replayed by the
                        // take-complete handler. Only an idle pane clears the queues and autos at
                        // once.
                        if (IsAUTOing || switModel.ShouldBeAutoing != null)
                        {
                            DDRDeferredDuration autoPL = new DDRDeferredDuration(DDRDeferredDuration.QueueType.Auto, Model, Model.TransitionSpeed);
                            _deferAuto.Enqueue(autoPL);
                            System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, _deferAuto.Count, DateTime.Now.ToString("HH:mm:ss") + " ---> _deferAuto.Enqueue()");
                            SubscribeToAutoComplete(switModel);
                        }
                        else if (switModel.ShouldBeTaking != null)
                        {
                            DDRDeferredDuration takePL = new DDRDeferredDuration(DDRDeferredDuration.QueueType.Take, Model, Model.TransitionSpeed);
                            _deferTake.Enqueue(takePL);
                            System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, _deferTake.Count, DateTime.Now.ToString("HH:mm:ss") + " ---> _deferTake.Enqueue()");
                            SubscribeToTakeComplete(switModel);
                        }
                        else
                        {
                            // Clearing first drops any requests still waiting, so the new auto is
                            // not followed by stale replays.
                            ClearOutAutoTakeQueue(switModel);
                            AttempAUTO(Model, Model.TransitionSpeed, switModel);
                        }
                    }
                }
            }
            }
        }

        /// <summary>
        /// Uses the shorter of the DDR's computed transition duration and the requested speed. A
        /// duration of zero or under FastAuto becomes a take, sent as speed 0 with ShouldBeTaking
        /// set; longer ones set ShouldBeAutoing and keep their value. Both go out through the
        /// pane's auto_with_speed shortcut.
        /// </summary>
        private void AttempAUTO(DDRModel ddrModel, double TransitionSpeed, SwitcherViewModel switModel)
        {
            lock (objLock)
            {
                double AUTODuration = DDR.CalcTransitionDuration(ddrModel);
                // Example: computed 1.0 and speed 0.05 give 0.05, which is below FastAuto, so a
                // take at 0 is sent; computed 1.0 and speed 0.5 give 0.5, sent as an auto.
                double SetInDuration = Math.Min(AUTODuration, TransitionSpeed);
                #region Tracer
                System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, SetInDuration, DateTime.Now.ToString("HH:mm:ss") + " ---> " + ddrModel.Name + " AttempAUTO");
                #endregion Tracer

                // When both sources on the outgoing data point to the same column, nothing is
                // flagged or triggered.
                if (switModel.TheSwitcherPaneData.OutSimInpData.SourceAColumn() !=switModel.TheSwitcherPaneData.OutSimInpData.SourceBColumn())
                {
                    if ((SetInDuration == 0.0) || (SetInDuration < FastAuto))
                    {
                        switModel.ShouldBeTaking = true;
                        if (SetInDuration != 0.0)
                        {
                            SetInDuration = 0.0;
                                                       #region Tracer
                            System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, SetInDuration, DateTime.Now.ToString("HH:mm:ss") + " ---> " + ddrModel.Name + " AttempAUTO NEW SPEED");
                            #endregion Tracer
                        }
                        #region Tracer
                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, switModel.ShouldBeTaking, DateTime.Now.ToString("HH:mm:ss") + " ---> ShouldBeTaking");
                        #endregion Tracer


                    }
                    else
                    {
                        switModel.ShouldBeAutoing = true;
                        #region Tracer
                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, switModel.ShouldBeAutoing, DateTime.Now.ToString("HH:mm:ss") + " ---> ShouldBeAutoing");
                        #endregion Tracer
                    }
                    // The shortcut name is the pane's SwitcherName followed by _auto_with_speed,
                    // and Value carries the duration.
                    m_ShortCuts.TriggerShortcut(switModel.SwitcherName.ToString() + "_auto_with_speed", new ShortcutEventArgs { SenderName = "ui.switcher", IsLogged = false, Value = SetInDuration });
                }
            }
        }
        /// <summary>
        /// Removing before adding keeps a single AutoFinished handler on the twin however often
        /// this runs, while the counter still rises by one per call.
        /// </summary>
        private void SubscribeToAutoComplete(SwitcherViewModel switModel)
        {
            switModel.TheSwitcherPaneData.OutSimInpData.Twin.SimulatedInputDataChanged -= AutoFinished;
            switModel.TheSwitcherPaneData.OutSimInpData.Twin.SimulatedInputDataChanged += AutoFinished;
            System.Threading.Interlocked.Increment(ref _AutoCompleteCount);
            System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, _AutoCompleteCount, DateTime.Now.ToString("HH:mm:ss") + " ---> SubscribeToAutoComplete");

        }
        private void DeSubscribeToAutoComplete(SwitcherViewModel switModel)
        {
            switModel.TheSwitcherPaneData.OutSimInpData.Twin.SimulatedInputDataChanged -= AutoFinished;
            System.Threading.Interlocked.Decrement(ref _AutoCompleteCount);
            System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, _AutoCompleteCount, DateTime.Now.ToString("HH:mm:ss") + " ---> DeSubscribeToAutoComplete");
        }
        /// <summary>
        /// Grabbing the T-bar by hand clears a pending ShouldBeAutoing, so the near-end logic no
        /// longer treats the pane as flagged to auto.
        /// </summary>
        private void SwitModel_TBarManuallyGrabbed(object sender, ManualTbarGrabbedEventArgs e)
        {
            if (e.Grab)
            {
                if (sender is SwitcherViewModel switModel)
                {
                    System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, "TbarGrabbed", DateTime.Now.ToString("HH:mm:ss"));
                    if (switModel.ShouldBeAutoing != null)
                    {
                        switModel.ShouldBeAutoing = null;
                        #region Tracer
                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, switModel.ShouldBeAutoing, DateTime.Now.ToString("HH:mm:ss") + " ---> Grabbed ShouldBeAutoing NULL");
                        #endregion Tracer
                    }
                }
            }
        }
        /// <summary>
        /// Range reads the counter once, so it unsubscribes that many times, and each call
        /// decrements, leaving the counter at zero when nothing else changes it. Handlers are
        /// detached from this pane only, and both queues are then emptied.
        /// </summary>
        private void ClearOutAutoTakeQueue(SwitcherViewModel switModel)
        {
            Enumerable.Range(0, _AutoCompleteCount).ForEach(justdo => { DeSubscribeToAutoComplete(switModel); });
            Enumerable.Range(0, _TakeCompleteCount).ForEach(justdo => { DeSubscribeToTakeComplete(switModel); });
            _deferAuto.Clear();
            _deferTake.Clear();
        }

        /// <summary>
        /// Treats a T-bar speed on the twin falling from non-zero to zero as the end of an auto,
        /// but only while the first pane is in Mix mode. It then unsubscribes, takes the oldest
        /// queued request and, after DelayedAuto milliseconds, replays it through AttempAUTO.
        /// </summary>
        private void AutoFinished(object sender, SimulatedInputDataChangedEventArgs e)
        {
            SimulatedInputData SimInpIncData = sender as SimulatedInputData;
            if (e.DataChanged.TryGetWrappedValue(eSimInpDataChanged.TBarSpeedDbl, out ValueWrapper<string> BKGDTBarSpeedDbl) &&
                e.PreviousData.TryGetWrappedValue(eSimInpDataChanged.TBarSpeedDbl, out ValueWrapper<string> prevBKGDTBarSpeedDbl))
            {
                string currValue = BKGDTBarSpeedDbl.Value;
                string prevvalue = prevBKGDTBarSpeedDbl.Value;
                if (Switcher.ListOfTheSwitcherViewModels.First().SwitcherPaneMode == SwitcherConfigurationMode.Mix)
                {
                    double currValueDbl = Convert.ToDouble(currValue.Contains(",") ? currValue.Split(',')[0] : currValue);
                    double prevValueDbl = Convert.ToDouble(prevvalue.Contains(",") ? prevvalue.Split(',')[0] : prevvalue);
                    if (currValueDbl == 0.0 && prevValueDbl != 0.0)
                    {
                        {
                            #region Tracer
                            System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, "AutoCompleted", DateTime.Now.ToString("HH:mm:ss") + " ---> ");
                            #endregion Tracer

                            DeSubscribeToAutoComplete(SimInpIncData.SwitModel);
                            // Dequeue throws if no request is waiting, so this relies on a
                            // matching Enqueue in DDRNearEndOfPlaylist.
                            DDRDeferredDuration deferAutoPlay = _deferAuto.Dequeue();
                            #region Tracer
                            System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, _deferAuto.Count, DateTime.Now.ToString("HH:mm:ss") + " ---> _deferAuto.Dequeue().AUTO");
                            #endregion Tracer

                            switch (deferAutoPlay.QUEType)
                            {
                                case DDRDeferredDuration.QueueType.Auto:
                                    // Only traces; the replay below runs whether or not the pane
                                    // is still auto-ing.
                                    if (SimInpIncData.IsBKGDAUTOing || SimInpIncData.Twin.IsBKGDAUTOing || SimInpIncData.SwitModel.ShouldBeAutoing != null)
                                    {
                                        #region Tracer
                                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, SimInpIncData.IsBKGDAUTOing, DateTime.Now.ToString("HH:mm:ss") + " ---> XXXXX BKGDTBarSpeedDbl");
                                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, SimInpIncData.Twin.IsBKGDAUTOing, DateTime.Now.ToString("HH:mm:ss") + " ---> XXXXX BKGDTBarSpeedDbl");
                                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, SimInpIncData.SwitModel.ShouldBeAutoing != null ? true : false, DateTime.Now.ToString("HH:mm:ss") + " ---> XXXXX ShouldBeAutoing");
                                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, SimInpIncData.BKGDTBarSpeedDbl, DateTime.Now.ToString("HH:mm:ss") + " ---> XXXXX BKGDTBarSpeedDbl");
                                        System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, SimInpIncData.BKGDTBarPositionDbl, DateTime.Now.ToString("HH:mm:ss") + " ---> XXXXX BKGDTBarPositionDbl");
                                        #endregion Tracer
                                    }

                                    // The replay runs as a continuation after the delay, not
                                    // within the event call itself. An item whose Clear was
                                    // called, with no model or speed, is skipped.
                                    Task.Delay(DelayedAuto).ContinueWith(_ =>
                                    {
                                        if (deferAutoPlay.DDRModel != null)
                                        {
                                            if (deferAutoPlay.HasValue())
                                            {
                                                AttempAUTO(deferAutoPlay.DDRModel, deferAutoPlay.TransitionSpeed.Value, SimInpIncData.SwitModel);
                                            }
                                        }
                                        else
                                        {
                                            System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, "DDrDeferredDuration.DDRModel is NULL1", DateTime.Now.ToString("HH:mm:ss") + " ---> ");
                                        }
                                    });
                                    break;
                                default:
                                    System.Diagnostics.Debugger.Break();
                                    break;
                            }
                        }
                    }
                }
            }
        }

        private void SubscribeToTakeComplete(SwitcherViewModel switModel)
        {
            switModel.IsTakeComplete.TakeCompleteChanged -= IsTakeComplete_TakeCompleteChanged;
            switModel.IsTakeComplete.TakeCompleteChanged += IsTakeComplete_TakeCompleteChanged;            
            System.Threading.Interlocked.Increment(ref _TakeCompleteCount);
            System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, _TakeCompleteCount, DateTime.Now.ToString("HH:mm:ss") + " ---> SubscribeToTakeComplete");

        }
        private void DeSubscribeToTakeComplete(SwitcherViewModel switModel)
        {
            switModel.IsTakeComplete.TakeCompleteChanged -= IsTakeComplete_TakeCompleteChanged;
            System.Threading.Interlocked.Decrement(ref _TakeCompleteCount);
            System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, _TakeCompleteCount, DateTime.Now.ToString("HH:mm:ss") + " ---> DeSubscribeToTakeComplete");
        }
        /// <summary>
        /// Works like AutoFinished for takes: unsubscribe, dequeue the oldest take request, and
        /// replay it after DelayedAuto milliseconds. Senders that are not a SwitcherViewModel are
        /// ignored.
        /// </summary>
        private void IsTakeComplete_TakeCompleteChanged(object sender, EventArgs e)
        {
            SwitcherViewModel SwitModel = sender as SwitcherViewModel;
            if (SwitModel != null)
            {
                #region Tracer
                System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, "TakeCompleted", DateTime.Now.ToString("HH:mm:ss") + " ---> ");
                #endregion Tracer

                DeSubscribeToTakeComplete(SwitModel);
                DDRDeferredDuration deferAutoPlay = _deferTake.Dequeue();
                #region Tracer
                System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, _deferTake.Count, DateTime.Now.ToString("HH:mm:ss") + " ---> _deferTake.Dequeue()");
                #endregion Tracer

                if (deferAutoPlay.QUEType == DDRDeferredDuration.QueueType.Take)
                {
                    Task.Delay(DelayedAuto).ContinueWith(_ =>
                    {
                        if (deferAutoPlay.DDRModel != null)
                        {
                            if (deferAutoPlay.HasValue())
                            {
                                AttempAUTO(deferAutoPlay.DDRModel, deferAutoPlay.TransitionSpeed.Value, SwitModel);
                            }
                        }
                        else
                        {
                            System.Diagnostics.Trace.WriteLineIf(Switcher.bPrintAutoPlay, "DDrDeferredDuration.DDRModel is NULL2", DateTime.Now.ToString("HH:mm:ss") + " ---> ");

                        }
                    });

                }
                else
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
        }
        #endregion DDR Near End


        #endregion EventHandlers
        private const double TBarWellWithinAuto = 0.93;
        private const double TBarAtZERO = 0.0;
        /// <summary>
        /// Durations below this go out as a take at speed 0 in AttempAUTO.
        /// </summary>
        private const double FastAuto = 0.08333;
        /// <summary>
        /// Milliseconds Task.Delay waits before a queued request is replayed.
        /// </summary>
        private const int DelayedAuto = 155;
        /// <summary>
        /// One deferred near-end request: whether it waits for an auto or a take, the DDR model,
        /// and the speed to replay with.
        /// </summary>
        public class DDRDeferredDuration
        {
            public enum QueueType
            {
                Auto,
                Take
            }
            public QueueType QUEType;
            public DDRModel DDRModel;
            public double? TransitionSpeed;
            public DDRDeferredDuration(DDRDeferredDuration.QueueType que, DDRModel ddrModel, double transitionSpeed)
            {
                QUEType = que;
                DDRModel = ddrModel;
                TransitionSpeed = transitionSpeed;
            }
            /// <summary>
            /// Nulls the model and the speed; the replay continuations check both and skip such an
            /// item.
            /// </summary>
            public void Clear()
            {
                DDRModel = null;
                TransitionSpeed = null;
            }
            public bool HasValue()
            {
                return TransitionSpeed != null;
            }
        }
    }
}
