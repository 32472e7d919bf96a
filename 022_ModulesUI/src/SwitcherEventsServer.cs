/*
 * Turns switcher source-state changes into input tally macro on/off triggers, and turns switcher
 * XML input events into hot-spot triggers. The constructor registers with a communications Server
 * and subscribes to the switcher's InputChanged event. Each event's state maps are diffed against
 * the previous event's maps. Every changed source then runs through ProcessSrcChange, which picks
 * the trigger types that apply and fires them through TriggerTheEvent. A per-event dedupe table
 * stops a column from firing the same trigger type twice in one event. ProcessXml handles hot-spot
 * messages, filters them by the active column sources saved from the latest change event, and runs
 * the trigger on the parent's Dispatcher.
 */
using Components.UI.Controls;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using static Framework.UI.Video.InputTallyMacros;
using FrameWork.Communication3.CLR;
using FrameWork.Versions.CLR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Modules.UI
{
    public class SwitcherEventsServer : CommunicationsServerInterface
    {
        Server m_server;
        TCHDLive m_parent;
        /// <summary>
        /// Latest non-empty column-to-state map from InputChanged. ProcessXml uses it to drop
        /// hot-spot events for columns that are not active, or that are not on Output when
        /// OutputOnly is set. It stays null until the first event that carries column sources.
        /// </summary>
        private Dictionary<int, SourceActive> m_dictActiveSources;
        private ColumnList m_columnList = Switcher.TheColumnList;

        /// <summary>
        /// State maps from the previous event. Each new event is diffed against them, so the first
        /// event only sets the baseline and fires nothing.
        /// </summary>
        private Dictionary<eAllSwitcherSources, Pair<int, SourceActive>> PreviousAllStates = new Dictionary<eAllSwitcherSources, Pair<int, SourceActive>>();
        private Dictionary<int, SourceActive> PreviousActiveColumnSources = new Dictionary<int, SourceActive>();
        /// <summary>
        /// Column indexes that have already fired each trigger type during the current event; it is
        /// cleared at the start of every batch. It is indexed directly, so it must hold a key for
        /// every trigger type passed to TriggerTheEvent.
        /// </summary>
        private Dictionary<InputTallyMacrosTriggers, List<int>> PreventDupONTriggers;

        /// <summary>
        /// Changes to these sources are skipped entirely by ProcessIncomingSourceChanges.
        /// </summary>
        private List<eAllSwitcherSources> IgnPrevChanges;
        /// <summary>
        /// Dsks feeds the DskOnPrev rule and Keys the KeyOnPrev rule in ProcessSrcChange.
        /// </summary>
        private List<eAllSwitcherSources> Dsks;
        private List<eAllSwitcherSources> Keys;

        internal static bool DebugInputTally = false;
        internal static bool _debugStateChangeAutomation;

        public SwitcherEventsServer(TCHDLive par, string myCommPoint)
        {
            // Incoming messages for this comm point arrive through ProcessXml.
            m_server = new Server(myCommPoint, this);
            m_parent = par;

            // One empty list for each trigger type. These eight keys cover every trigger type that
            // ProcessSrcChange passes to TriggerTheEvent.
            PreventDupONTriggers = new Dictionary<InputTallyMacrosTriggers, List<int>> { { InputTallyMacrosTriggers.InputTallyMvOnOff, new List<int>() }, { InputTallyMacrosTriggers.InputInPreMv, new List<int>() }, { InputTallyMacrosTriggers.InputTallyMv2OnOff, new List<int>() }, { InputTallyMacrosTriggers.InputTallyPvw, new List<int>() }, { InputTallyMacrosTriggers.InputTallyPstOnOff, new List<int>() }, { InputTallyMacrosTriggers.InputTallyKeyOnOff, new List<int>() }, { InputTallyMacrosTriggers.InputTallyDskOnPrev, new List<int>() }, { InputTallyMacrosTriggers.InputTallyKeyOnPrev, new List<int>() } };

            IgnPrevChanges = new List<eAllSwitcherSources> { eAllSwitcherSources.kfp1psA, eAllSwitcherSources.kfp2psA, eAllSwitcherSources.kfp3psA, eAllSwitcherSources.kfp4psA, eAllSwitcherSources.kfp1psB, eAllSwitcherSources.kfp2psB, eAllSwitcherSources.kfp3psB, eAllSwitcherSources.kfp4psB, eAllSwitcherSources.key1Cut, eAllSwitcherSources.key2Cut, eAllSwitcherSources.key3Cut, eAllSwitcherSources.key4Cut, eAllSwitcherSources.key1DDR, eAllSwitcherSources.key2DDR, eAllSwitcherSources.key3DDR, eAllSwitcherSources.key4DDR };
            Dsks = new List<eAllSwitcherSources> { eAllSwitcherSources.dsk1, eAllSwitcherSources.dsk2, eAllSwitcherSources.dsk3, eAllSwitcherSources.dsk4 };
            Keys = new List<eAllSwitcherSources> { eAllSwitcherSources.me1Key1Prev, eAllSwitcherSources.me1Key2Prev, eAllSwitcherSources.me1Key3Prev, eAllSwitcherSources.me1Key4Prev, eAllSwitcherSources.me2Key1Prev, eAllSwitcherSources.me2Key2Prev, eAllSwitcherSources.me2Key3Prev, eAllSwitcherSources.me2Key4Prev, eAllSwitcherSources.me3Key1Prev, eAllSwitcherSources.me3Key2Prev, eAllSwitcherSources.me3Key3Prev, eAllSwitcherSources.me3Key4Prev, eAllSwitcherSources.me4Key1Prev, eAllSwitcherSources.me4Key2Prev, eAllSwitcherSources.me4Key3Prev, eAllSwitcherSources.me4Key4Prev, eAllSwitcherSources.me5Key1Prev, eAllSwitcherSources.me5Key2Prev, eAllSwitcherSources.me5Key3Prev, eAllSwitcherSources.me5Key4Prev, eAllSwitcherSources.me6Key1Prev, eAllSwitcherSources.me6Key2Prev, eAllSwitcherSources.me6Key3Prev, eAllSwitcherSources.me6Key4Prev, eAllSwitcherSources.me7Key1Prev, eAllSwitcherSources.me7Key2Prev, eAllSwitcherSources.me7Key3Prev, eAllSwitcherSources.me7Key4Prev, eAllSwitcherSources.me8Key1Prev, eAllSwitcherSources.me8Key2Prev, eAllSwitcherSources.me8Key3Prev, eAllSwitcherSources.me8Key4Prev };

            // If the change source is absent, m_dictActiveSources is never set, so ProcessXml also
            // drops every hot-spot message.
            if (Switcher.process_Incoming_Source_Changes != null)
            {
                Switcher.process_Incoming_Source_Changes.InputChanged += (processSourceChanges_InputChanged);
            }
        }


        private void processSourceChanges_InputChanged(object sender, InputChangedArgs e)
        {
            // A null event is ignored. The column map is kept only when it is non-empty, so
            // hot-spot filtering keeps the last known active set across events that have no column
            // sources.
            if (e == null) return;

            ///Here we need to call the code to check and fire the On Air tallies for the sources that are changed.

            if (e.ActiveColumnSources.Count > 0) m_dictActiveSources = e.ActiveColumnSources;

            ProcessIncomingSourceChanges(e);

        }


        private void ProcessIncomingSourceChanges(InputChangedArgs e)
        {
            // Dedupe is per event: a column fires each trigger type at most once per batch. ON
            // changes are processed before OFF ones, so an ON fire blocks an OFF fire of the same
            // type for that column.
            PreventDupONTriggers.Values.ForEach(list => list.Clear());

            var AllStates = e.AllStates;
            var ColumnSources = e.ActiveColumnSources;

            // An empty previous map means there is no baseline yet. Copying the current map makes
            // both diffs empty, so nothing fires; this also happens after an event whose map was
            // empty.
            if (PreviousAllStates.Count == 0) PreviousAllStates = AllStates;
            if (PreviousActiveColumnSources.Count == 0) PreviousActiveColumnSources = ColumnSources;

            // Except keeps the pairs of one map that are not found in the other. A column whose
            // state differs between events therefore appears in both diffs: its new state under ON
            // and its old state under OFF.
            var diffONColSrcs = ColumnSources.Except(PreviousActiveColumnSources).ToDictionary(KV => KV.Key, KV => KV.Value);
            var diffOFFColSrcs = PreviousActiveColumnSources.Except(ColumnSources).ToDictionary(KV => KV.Key, KV => KV.Value);


            // Same diff for source states. A source whose pair changed lands in both dictionaries,
            // with the new pair in ON and the old pair in OFF.
            var diffONAllStates = AllStates.Except(PreviousAllStates).ToDictionary(KV => KV.Key, KV => KV.Value);
            var diffOFFAllStates = PreviousAllStates.Except(AllStates).ToDictionary(KV => KV.Key, KV => KV.Value);


            // ON changes are checked against the OFF diff, which holds each changed source's
            // previous pair, so ProcessSrcChange can compare the old and new positions of the same
            // source.
            diffONAllStates.ForEach(kv =>
            {
                if (!IgnPrevChanges.Any(ign => ign.Equals(kv.Key)))
                {
                    ProcessSrcChange(kv, InputTallyMacrosTrigger.InputTallyOn, PreventDupONTriggers, diffOFFAllStates, diffONColSrcs, diffOFFColSrcs);
                }
            });

            // For OFF changes the roles swap: currState is the old pair and OnOrOff holds the new
            // one. The column diffs are passed in the same order for both calls.
            diffOFFAllStates.ForEach(kv =>
            {
                if (!IgnPrevChanges.Any(ign => ign.Equals(kv.Key)))
                {
                    ProcessSrcChange(kv, InputTallyMacrosTrigger.InputTallyOff, PreventDupONTriggers, diffONAllStates, diffONColSrcs, diffOFFColSrcs);
                }
            });

            // The new maps become the baseline for the next event.
            PreviousAllStates = AllStates;
            PreviousActiveColumnSources = ColumnSources;
        }

        /// <summary>
        /// Decides which trigger types one changed source fires. currState is the pair being
        /// processed (column index, state flags). OnOrOff holds the same source's pair from the
        /// opposite diff, if it changed. TallyOnChd and TallyOffChd hold the new and old states of
        /// columns whose state changed. Each rule block below runs independently, so one change can
        /// fire several trigger types.
        /// </summary>
        private void ProcessSrcChange(KeyValuePair<eAllSwitcherSources, Pair<int, SourceActive>> currState, InputTallyMacrosTrigger trgType, Dictionary<InputTallyMacrosTriggers, List<int>> preventDupTriggers, Dictionary<eAllSwitcherSources, Pair<int, SourceActive>> OnOrOff, Dictionary<int, SourceActive> TallyOnChd, Dictionary<int, SourceActive> TallyOffChd)
        {

            if (currState.IsKeyValuePairNotDefault())
            {

                // Value.First is the source's column index. Columns without an Input are skipped
                // because every trigger goes through the input's macros.
                Column colActive = ColumnList.GetColumnList().GetColumnByColumnIndex(currState.Value.First);

                if (colActive.Input == null)
                {
                    return;
                }


                eAllSwitcherSources eASS = currState.Key;
                // onVal and offVal are the column's new and old states when that column's state
                // changed. pOn_Off is the same source's counterpart pair.
                var tallyOnCHOK = TallyOnChd.TryGetValue(currState.Value.First, out SourceActive onVal);
                var tallyOffCHOK = TallyOffChd.TryGetValue(currState.Value.First, out SourceActive offVal);
                var trgOnOffOK = OnOrOff.TryGetValue(currState.Key, out Pair<int, SourceActive> pOn_Off);

                if (eASS == eAllSwitcherSources.none) return;



                bool tallyOn_Tally = trgType == InputTallyMacrosTrigger.InputTallyOn;
                bool tallyOff_Tally = trgType == InputTallyMacrosTrigger.InputTallyOff;


                // MV on fires in two cases. The first is inputMV1 moving to a different column
                // while inputMV2 either did not change or has a counterpart on that same column as
                // exactly Preview. The second is inputMV2 reaching Output|Preview on a column
                // whose old state was exactly Preview. MV off fires only when inputMV1 moves
                // columns.
                if (eASS == eAllSwitcherSources.inputMV1 || eASS == eAllSwitcherSources.inputMV2)
                {

                    var inPRstState2 = OnOrOff.TryGetValue(eAllSwitcherSources.inputMV2, out Pair<int, SourceActive> pIn2);

                    bool fire_MV_On = tallyOn_Tally && ((eASS == eAllSwitcherSources.inputMV1 && trgOnOffOK && currState.Value.First != pOn_Off.First) && !inPRstState2 || (eASS == eAllSwitcherSources.inputMV1 && trgOnOffOK && currState.Value.First != pOn_Off.First) && inPRstState2 && pIn2.First == currState.Value.First && pIn2.Second == SourceActive.Preview || eASS == eAllSwitcherSources.inputMV2 && currState.Value.Second == (SourceActive.Output | SourceActive.Preview) && tallyOffCHOK && offVal == SourceActive.Preview);

                    bool fire_MV_Off = tallyOff_Tally && (eASS == eAllSwitcherSources.inputMV1 && trgOnOffOK && !(currState.Value.First == pOn_Off.First));

                    if (fire_MV_On || fire_MV_Off)
                    {

                        TriggerTheEvent(trgType, colActive, InputTallyMacrosTriggers.InputTallyMvOnOff, preventDupTriggers);

                    }

                }


                //inputMV1 and inputMV2 end 



                // checks input in Output (onair) changes 

                if ((currState.Value.Second).HasFlag(SourceActive.Output) || (eASS == eAllSwitcherSources.inputMV2 && tallyOnCHOK && onVal.HasFlag(SourceActive.Output)) && tallyOffCHOK && offVal == SourceActive.Preview)
                {

                    // The guard above passes when the source has the Output flag, or for inputMV2
                    // when its column gained Output and was previously exactly Preview. The
                    // trigger then fires only when the column's Output flag actually flipped:
                    // gained for ON, lost for OFF.
                    if ((tallyOn_Tally && tallyOnCHOK && onVal.HasFlag(SourceActive.Output) && tallyOffCHOK && !offVal.HasFlag(SourceActive.Output)) || (tallyOff_Tally && tallyOffCHOK != false && (offVal).HasFlag(SourceActive.Output) && tallyOnCHOK && !onVal.HasFlag(SourceActive.Output)))
                    {

                        TriggerTheEvent(eASS, trgType, colActive, InputTallyMacrosTriggers.InputInPreMv, preventDupTriggers);

                    }

                }



                // offspeed up, down, or replay
                if (eASS == eAllSwitcherSources.inputMV2)
                {
                    // Set when inputMV2 stays on the same column but that column toggled between
                    // Preview and None. ON needs a new Preview with an old None; OFF needs the
                    // reverse.
                    bool offSpeedOnOffAir = false;

                    if (trgOnOffOK && currState.Value.First == pOn_Off.First && tallyOnCHOK && tallyOffCHOK)
                    {
                        if (tallyOn_Tally) offSpeedOnOffAir = onVal.HasFlag(SourceActive.Preview) && offVal == SourceActive.None;
                        else if (tallyOff_Tally) offSpeedOnOffAir = onVal == SourceActive.None && offVal.HasFlag(SourceActive.Preview);
                    }

                    // Either a column move or that toggle fires the MV2 trigger, in the direction
                    // of trgType.
                    var fire_OffSpdOn = tallyOn_Tally && ((trgOnOffOK && !(currState.Value.First == pOn_Off.First)) || offSpeedOnOffAir);

                    var fire_OffSpdOff = tallyOff_Tally && ((trgOnOffOK && !(currState.Value.First == pOn_Off.First)) || offSpeedOnOffAir);

                    if (fire_OffSpdOn || fire_OffSpdOff)
                    {

                        TriggerTheEvent(eASS, trgType, colActive, InputTallyMacrosTriggers.InputTallyMv2OnOff, preventDupTriggers);

                    }
                }



                // For any source except inputMV1 whose state has Preview, fire when the column's
                // changed state (new for ON, old for OFF) also carries Preview.
                if (eASS != eAllSwitcherSources.inputMV1 && (currState.Value.Second).HasFlag(SourceActive.Preview))
                {

                    SourceActive prvVal;

                    bool firePreview = tallyOn_Tally && TallyOnChd.TryGetValue(currState.Value.First, out prvVal) && prvVal.HasFlag(SourceActive.Preview) ||
                        tallyOff_Tally && TallyOffChd.TryGetValue(currState.Value.First, out prvVal) && prvVal.HasFlag(SourceActive.Preview);

                    if (firePreview)
                    {
                        TriggerTheEvent(eASS, trgType, colActive, InputTallyMacrosTriggers.InputTallyPvw, preventDupTriggers);
                    }

                }

                if (eASS == eAllSwitcherSources.me1Key1 || eASS == eAllSwitcherSources.me2Key1 || eASS == eAllSwitcherSources.me3Key1 || eASS == eAllSwitcherSources.me4Key1 || eASS == eAllSwitcherSources.me5Key1 || eASS == eAllSwitcherSources.me6Key1 || eASS == eAllSwitcherSources.me7Key1 || eASS == eAllSwitcherSources.me8Key1)
                {
                    // OnOrOff is keyed by source, so this asks whether the counterpart pair sits
                    // on the same column. The preset trigger fires only when the key 1 source is
                    // new or has moved, not when only its flags changed.
                    if (!OnOrOff.Any(kv => kv.Key == eASS && kv.Value.First == currState.Value.First))
                    {
                        TriggerTheEvent(eASS, trgType, colActive, InputTallyMacrosTriggers.InputTallyPstOnOff, preventDupTriggers);
                    }

                }

                // Every key 1 to 4 source of ME 1 to 8 fires the key trigger on any change, in
                // both directions.
                if (eASS == eAllSwitcherSources.me1Key1 || eASS == eAllSwitcherSources.me2Key1 || eASS == eAllSwitcherSources.me3Key1 || eASS == eAllSwitcherSources.me4Key1 || eASS == eAllSwitcherSources.me5Key1 || eASS == eAllSwitcherSources.me6Key1 || eASS == eAllSwitcherSources.me7Key1 || eASS == eAllSwitcherSources.me8Key1
                   || eASS == eAllSwitcherSources.me1Key2 || eASS == eAllSwitcherSources.me2Key2 || eASS == eAllSwitcherSources.me3Key2 || eASS == eAllSwitcherSources.me4Key2 || eASS == eAllSwitcherSources.me5Key2 || eASS == eAllSwitcherSources.me6Key2 || eASS == eAllSwitcherSources.me7Key2 || eASS == eAllSwitcherSources.me8Key2
                   || eASS == eAllSwitcherSources.me1Key3 || eASS == eAllSwitcherSources.me2Key3 || eASS == eAllSwitcherSources.me3Key3 || eASS == eAllSwitcherSources.me4Key3 || eASS == eAllSwitcherSources.me5Key3 || eASS == eAllSwitcherSources.me6Key3 || eASS == eAllSwitcherSources.me7Key3 || eASS == eAllSwitcherSources.me8Key3
                   || eASS == eAllSwitcherSources.me1Key4 || eASS == eAllSwitcherSources.me2Key4 || eASS == eAllSwitcherSources.me3Key4 || eASS == eAllSwitcherSources.me4Key4 || eASS == eAllSwitcherSources.me5Key4 || eASS == eAllSwitcherSources.me6Key4 || eASS == eAllSwitcherSources.me7Key4 || eASS == eAllSwitcherSources.me8Key4)
                {
                    TriggerTheEvent(eASS, trgType, colActive, InputTallyMacrosTriggers.InputTallyKeyOnOff, preventDupTriggers);
                }

                //dsk preset
                if (Dsks.Any(eass => eass.Equals(eASS)))
                {
                    // An ON change fires whenever the DSK's new state is exactly Output.
                    if (tallyOn_Tally)
                    {
                        if (currState.Value.Second == SourceActive.Output)
                        {
                            TriggerTheEvent(eASS, trgType, colActive, InputTallyMacrosTriggers.InputTallyDskOnPrev, preventDupTriggers);

                        }

                    }
                    else
                    if (OnOrOff.TryGetValue(currState.Key, out Pair<int, SourceActive> pair))
                    {

                        // For OFF, currState is the old pair and pair is the new one. Fire when an
                        // Output DSK moved to another column, or stayed on its column but dropped
                        // to None or Preview. Without a counterpart pair nothing fires.
                        if (((currState.Value.First != pair.First && currState.Value.Second == SourceActive.Output) || (currState.Value.First == pair.First && currState.Value.Second == SourceActive.Output && (pair.Second == SourceActive.None || pair.Second == SourceActive.Preview))))
                        {

                            TriggerTheEvent(eASS, trgType, colActive, InputTallyMacrosTriggers.InputTallyDskOnPrev, preventDupTriggers);
                        }
                    }
                }
                //key preset




                if (Keys.Any(eass => eass.Equals(eASS)))
                {
                    if (tallyOn_Tally)
                    {

                        // ON fires for a key preview source with Output or ClipAKey when it moved
                        // columns or its old state was exactly ClipBKey or None. A source with no
                        // old pair never fires here.
                        if ((currState.Value.Second.HasFlag(SourceActive.Output) || (currState.Value.Second.HasFlag(SourceActive.ClipAKey))) && trgOnOffOK && (currState.Value.First != pOn_Off.First || pOn_Off.Second == SourceActive.ClipBKey || pOn_Off.Second == SourceActive.None))
                        {
                            TriggerTheEvent(eASS, trgType, colActive, InputTallyMacrosTriggers.InputTallyKeyOnPrev, preventDupTriggers);

                        }

                    }
                    else
                        if ((currState.Value.Second.HasFlag(SourceActive.ClipAKey) || currState.Value.Second.HasFlag(SourceActive.Output)) && trgOnOffOK && (currState.Value.First != pOn_Off.First || pOn_Off.Second == SourceActive.ClipBKey))
                    {


                        // OFF checks the old pair's flags and fires when the source moved or its
                        // new state is exactly ClipBKey.
                        TriggerTheEvent(eASS, trgType, colActive, InputTallyMacrosTriggers.InputTallyKeyOnPrev, preventDupTriggers);

                    }

                }

            }
        }


        /// <summary>
        /// Overload used by the source rules. eASS is not used, and the call is forwarded
        /// unchanged.
        /// </summary>
        private static void TriggerTheEvent(eAllSwitcherSources eASS, InputTallyMacrosTrigger trgType, Column colActive, InputTallyMacrosTriggers eITMT, Dictionary<InputTallyMacrosTriggers, List<int>> preventDupTriggers)
        {
            TriggerTheEvent(trgType, colActive, eITMT, preventDupTriggers);
        }


        /// <summary>
        /// Fires the On or Off event of the input's macro for trigger type eITMT. It does nothing
        /// if the column has no switcher input number or has already fired this type in the current
        /// batch. The column is recorded only when the macro reports a fire, so a later rule in the
        /// same batch can retry after a false result. Returns that result.
        /// </summary>
        private static bool TriggerTheEvent(InputTallyMacrosTrigger trgType, Column colActive, InputTallyMacrosTriggers eITMT, Dictionary<InputTallyMacrosTriggers, List<int>> preventDupTriggers)
        {
            bool fireEvent = false;

            if (colActive.SwitcherInputNumber != null && !preventDupTriggers[eITMT].Contains(colActive.ColumnIndex))
            {
                if (trgType == InputTallyMacrosTrigger.InputTallyOn)
                {
                    fireEvent = colActive.Input.InputTallyMacrosS[eITMT].TriggerOnEvent();
                }
                else
                {
                    fireEvent = colActive.Input.InputTallyMacrosS[eITMT].TriggerOffEvent();
                }

                if (fireEvent && !preventDupTriggers[eITMT].Contains(colActive.ColumnIndex))
                {
                    preventDupTriggers[eITMT].Add(colActive.ColumnIndex);
                }

            }
            return fireEvent;
        }





        /// <summary>
        /// Static switches shared by all instances. Disable makes ProcessXml ignore every message,
        /// and OutputOnly limits hot spots to columns that currently have the Output flag.
        /// </summary>
        public static bool Disable { get; set; }
        public static bool OutputOnly { get; set; }

        public override void ProcessXml(Xml p_msg)
        {

            if (m_parent == null)
            {
                return;
            }

            if (Disable)
            {
                return;
            }

            // The message body is parsed as XML. Only an input_event root with both from and type
            // attributes is processed.
            XDocument docSwitcherEvent = XDocument.Parse(p_msg.GetDataString());

            if (docSwitcherEvent?.Root?.Name?.LocalName == "input_event")
            {
                XAttribute fromSrc = docSwitcherEvent.Element("input_event")?.Attribute("from");
                XAttribute typeEvent = docSwitcherEvent.Element("input_event")?.Attribute("type");

                if ((fromSrc != null) && (typeEvent != null))
                {
                    string sSource = fromSrc.Value;
                    string Type = typeEvent.Value;

                    // A hot-spot message carries the input number as the first run of digits in
                    // from and the spot number as the first run of digits in type. For example,
                    // digits 4 in from and 2 in type give input 4, spot 2.
                    if (Type.Contains("hot_spot"))
                    {
                        int input_num = -1;
                        int spot_num = -1;

                        var regex = new Regex(@"\d+");

                        var match = regex.Match(sSource);
                        if (match.Success)
                        {
                            input_num = Int32.Parse(match.Value);
                        }

                        // With no digits in from, input_num stays -1, and the check before
                        // dispatch skips the message.
                        Column col = ColumnList.GetColumnList().GetColumnByPhysicalIndex(input_num);

                        // A PST column is replaced by the first DdrColor column whose A or B
                        // source is this input, so the hot spot is credited to that column.
                        if (col != null && col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.PST)
                        {
                            //Find ddr colors that match
                            foreach (Column c in ColumnList.GetColumnList().Where(c => c.Type == (Components.UI.Switcher.Interfaces.Constants.ColumnType.DdrColor)))
                            {
                                if (c.DdrSourceA == input_num || c.DdrSourceB == input_num)
                                {
                                    //ddr back source matches so use this column index
                                    col = c;
                                    break;
                                }
                            }
                        }



                        // Drop the event when no column is found, no active-source map has arrived
                        // yet, the column is not in that map, or OutputOnly is set and the column
                        // lacks the Output flag.
                        if ((col == null) || m_dictActiveSources == null || !m_dictActiveSources.ContainsKey(col.ColumnIndex) || (OutputOnly && (m_dictActiveSources[col.ColumnIndex] & SourceActive.Output) != SourceActive.Output))
                        {
                            return;
                        }

                        match = regex.Match(Type);
                        if (match.Success)
                        {
                            spot_num = Int32.Parse(match.Value);
                        }

                        if ((input_num != -1) && (spot_num != -1))
                        {
                            // Column and hot-spot work is queued onto the parent's Dispatcher. The
                            // captured col, numbers and Type are read there, after this method has
                            // returned.
                            m_parent.Dispatcher.BeginInvoke(new Action<TCHDLive>((Owner) =>
                            {



                                // For a DdrColor column, a graphic coming from the DDR source that
                                // is not currently active is ignored.
                                if (col.Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.DdrColor && ((col.DdrSourceA != null && col.DdrSourceA == input_num && col.DdrActiveSource != Column.ActiveSource.A) || (col.DdrSourceB != null && col.DdrSourceB == input_num && col.DdrActiveSource != Column.ActiveSource.B)))
                                {
                                    //Ignore the graphic change since the active ddr source does not match the graphic that has just fired
                                    return;
                                }


                                if (col.Input != null && col.Input.HotSpots != null)
                                {
                                    // A type containing _visible triggers the hot spot on, and
                                    // anything else triggers it off. spot_num is a zero-based
                                    // index checked against the list size; an out-of-range index
                                    // fires nothing but is still reported to the scheduler.
                                    bool fTic = Type.Contains("_visible");

                                    if (fTic)
                                    {
                                        if (spot_num < col.Input.HotSpots.Count)
                                        {
                                            col.Input.HotSpots[spot_num].TriggerOnEvent();
                                        }
                                    }
                                    else
                                    {
                                        if (spot_num < col.Input.HotSpots.Count)
                                        {
                                            col.Input.HotSpots[spot_num].TriggerOffEvent();
                                        }
                                    }

                                    // The scheduler receives the spot number one-based: spot_num 0
                                    // on a visible event gives col.Id followed by |hotspot1|on.
                                    string hotspotDesc = col.Id + "|hotspot" + (spot_num + 1) + "|" + (fTic ? "on" : "off");
                                    XElement xnHSFocus = new XElement("scheduler_trigger", new XAttribute("name", "hotspot_focus"), new XAttribute("value", hotspotDesc));

                                    // The scheduler message is sent only when the
                                    // macros_automation feature setting equals "true". The Xml
                                    // wrapper is disposed after sending.
                                    if ("true".Equals(FrameWork.Versions.CLR.Access.Setting("/features/macros_automation")))
                                    {
                                        using (Xml xmlHSFocus = new Xml(xnHSFocus.ToString()))
                                        {
                                            xmlHSFocus.Send("UI|Scheduler:server");
                                        }
                                    }

                                }
                            }), m_parent);


                        }
                    }

                }


            }



        }
    }
}
