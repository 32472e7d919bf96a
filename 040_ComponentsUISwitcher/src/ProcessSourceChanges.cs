/*
 * Tracks which switcher columns are on program and on preview, with one object per xml_direction,
 * and reports changes in batches. Instance(dir) creates and initializes each object; the first to
 * initialize fills static maps, shared by both, from source values to per-ME slots, ME input
 * numbers and stripes. Change events from simulated input data objects and their Twins, network
 * output tallies and the source service all lead to ProcessSourceChange, which walks virtual-input
 * children and rebuilds per-source and per-column state into a snapshot.
 * FinishedProcessingSourceChanges later turns that snapshot into on/off deltas and raises
 * InputChanged. Defining TRACE keeps the Trace.WriteLine calls compiled in.
 */
#define TRACE

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Shortcuts;
using Components.UI.Services.Interfaces.Services;

using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;

using Framework.UI;
using Framework.UI.Video.Network;
using Framework.UI.Video.Network.Output;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Modules2.Replay.WPF;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Each object keeps its own per-batch tables, baselines and last snapshot, while the source
    /// maps and stripe tables are static and shared by the Incoming and Outgoing objects. Disposal
    /// releases only the reader-writer lock.
    /// </summary>
    public class ProcessSourceChanges : IDisposable
    {
        #region Singleton
        /// <summary>
        /// Maps each xml_direction to its one object. It is created with room for two entries, one
        /// per direction, and this class never removes an entry.
        /// </summary>
        static volatile Hashtable instances = null;

        /// <summary>
        /// Private, so objects come only from Instance, which also runs Initialize on them.
        /// </summary>
        private ProcessSourceChanges() { }

        /// <summary>
        /// Runs before the type is first used, so the shared per-stripe tables exist before any
        /// Initialize adds stripes, layer lists or view models to them.
        /// </summary>
        static ProcessSourceChanges()
        {
            instances = new Hashtable(2);

            if (ColumnPerStripe == null)
            {
                ColumnPerStripe = new Dictionary<Stripe, Column>();
            }

            if (LayerAndKeySourcesPerMEs == null)
            {
                LayerAndKeySourcesPerMEs = new Dictionary<Stripe, List<(eAllSwitcherSources, eSwitcherSources)>>();
            }

            if (SwitcherViewModelPerStripe == null)
            {
                SwitcherViewModelPerStripe = new Dictionary<Stripe, SwitcherViewModel>();
            }
        }

        /// <summary>
        /// Returns the object for one direction and creates it on the first request. The new object
        /// is stored before Initialize runs, so a call to Instance with the same direction made
        /// during that initialization gets the same, partly initialized, object rather than a
        /// second one.
        /// </summary>
        public static ProcessSourceChanges Instance(xml_direction dir)
        {
            if (instances.Count == 0 || !instances.Contains(dir))

            {
                ProcessSourceChanges psc = new();
                instances.Add(dir, psc);
                // Initialize may fill the shared static maps. Whichever direction is requested
                // first does that work, and the other direction reuses the result.
                psc.Initialize(dir);
            }

            return instances[dir] as ProcessSourceChanges;
        }
        #endregion Singleton
        /// <summary>
        /// Runs only when Dispose was not called. It passes false, so the lock, a managed object,
        /// is not touched from the finalizer.
        /// </summary>
        ~ProcessSourceChanges()
        {
            Dispose(disposing: false);
        }
        public void Dispose()
        {
            Dispose(disposing: true);
            // After an explicit Dispose the finalizer has nothing left to do, so the runtime is
            // told to skip it.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the explicit path, with disposing true, releases the lock. A derived class
        /// overriding this gets the same flag to tell the two paths apart.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (rwl != null) { rwl.Dispose(); }
            }
        }

        /// <summary>
        /// The aliases share the numeric values of Incoming and Outgoing. Comparisons such as
        /// XML_DIRECTION == xml_direction.Incoming therefore hold for either spelling, and ToXML
        /// finds the same instance-table entry as Outgoing.
        /// </summary>
        public enum xml_direction
        {
            Incoming,
            Outgoing,
            // The names 022's main window and auto-play use.
            INCOMING = Incoming,
            OUTGOING = Outgoing,
            FromXML = Incoming,
            ToXML = Outgoing,
        };
        /// <summary>
        /// Set once by Initialize. In most methods that pick a data object, Outgoing reads the
        /// SimulatedInputData object itself and Incoming reads its Twin.
        /// </summary>
        private xml_direction XML_DIRECTION;

        /// <summary>
        /// Maps each available eDSK value to the index of the column named by the first two
        /// characters of its name. It is filled only in the Incoming branch of the shared-map pass
        /// in Initialize.
        /// </summary>
        internal static Dictionary<eDSK, int> dict_eDSK_Mapped2_VIIndex = new Dictionary<eDSK, int>();
        /// <summary>
        /// Stripe to column, filled from the columns named v1 to v8 and previz. Initialize matches
        /// each ME column against it to find the stripe a source value belongs to.
        /// </summary>
        public static Dictionary<Stripe, Column> ColumnPerStripe = null;
        public static Dictionary<Stripe, SwitcherViewModel> SwitcherViewModelPerStripe = null;
        /// <summary>
        /// For each stripe, the list of (source value, per-ME slot) pairs that belong to it. The
        /// main stripe holds Main, Preview and the configured main DSKs.
        /// </summary>
        public static Dictionary<Stripe, List<(eAllSwitcherSources,eSwitcherSources)>> LayerAndKeySourcesPerMEs = null;
        /// <summary>
        /// Source value to the switcher input number of the ME column that owns it. ProcessTheData
        /// and ProcessSourceChange look up that ME column by this number to read its DSK T-bars.
        /// </summary>
        public static Dictionary<eAllSwitcherSources, int> dict_eSourceButtonRows_Mapped2_VIIndex = new Dictionary<eAllSwitcherSources, int>();
        /// <summary>
        /// Source value to its slot within an ME, 0 to 7 cast to eSwitcherSources, plus Main,
        /// Preview and Dsk1 to Dsk4. Only sources present here get an entry in
        /// AllTypeSourcesActiveState.
        /// </summary>
        public static Dictionary<eAllSwitcherSources, eSwitcherSources> eAllSwitcherSrcsMapped2eSwitcherSrcs = new Dictionary<eAllSwitcherSources, eSwitcherSources>();
        /// <summary>
        /// eDSK to T-bar type. The offset added to Dsk1Bkgd restarts at zero at each value whose
        /// name ends in Bkgd.
        /// </summary>
        public static Dictionary<eDSK, eTBarType> dictEDSK2ETBARTYPE = new Dictionary<eDSK, eTBarType>();

        /// <summary>
        /// Raised at most once per flush, carrying the snapshot built by the last
        /// ProcessSourceChange that completed its main path.
        /// </summary>
        public event EventHandler<InputChangedArgs> InputChanged;

        /// <summary>
        /// Number of leading eAllSwitcherSources values skipped when the per-ME map is built.
        /// Initialize sets it to VI_SOURCES_CONST - 1, which is 7.
        /// </summary>
        private int iSkipToVirtualInputs = -1;
        /// <summary>
        /// Source slots per ME. After the skip, every 8 consecutive source values form one ME's
        /// group, numbered 0 to 7.
        /// </summary>
        private const int VI_SOURCES_CONST = 8;
        /// <summary>
        /// Set at the end of each ProcessSourceChange that does not return early, and cleared by
        /// the flush. Being volatile, a write on one thread is seen by a read on another.
        /// </summary>
        private volatile bool bSourceChanged = false;
        /// <summary>
        /// Last snapshot built. The flush does not reset it, so a later flush with the flag set but
        /// no new snapshot sends this one again with freshly computed on/off deltas.
        /// </summary>
        private InputChangedArgs SourceChangedArguments = null;
        private Shortcuts.Shortcuts shortcut = Shortcuts.Shortcuts.GetShortcuts();
        /// <summary>
        /// Captured once when the object is built, so a later replacement of Switcher.TheColumnList
        /// is not seen through this field.
        /// </summary>
        private ColumnList m_ColumnList = Switcher.TheColumnList;
        /// <summary>
        /// Baseline per-column state for ProcessSourceOnOutputChanges. It is seeded as NotActive
        /// for every column except RawDdr and Count, and it is replaced only when a flush finds no
        /// difference from it.
        /// </summary>
        private Dictionary<int, SourceActive> dictPrevActiveColumnSources = null;
        /// <summary>
        /// Last on-program flag reported for each column. Each flush compares against it, so only
        /// flips are sent.
        /// </summary>
        private Dictionary<int, bool> dictSourcesCameONoOFF = null;
        private Dictionary<int, bool> SourcesOnOutputChanges = null;
        private Dictionary<eAllSwitcherSources, SourceActive> AllSourcesState = new Dictionary<eAllSwitcherSources, SourceActive>();

        private readonly ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();

        /// <summary>
        /// Indexed by the position of a network output in the list given to SetupHWOutputs: the
        /// output at index i reports under entry i. Outputs past the twelfth get no source and are
        /// ignored.
        /// </summary>
        private List<eAllSwitcherSources> NetInpOutOnProgram = new List<eAllSwitcherSources>() {
            eAllSwitcherSources.NetInpOutOnPrg1,eAllSwitcherSources.NetInpOutOnPrg2,eAllSwitcherSources.NetInpOutOnPrg3,eAllSwitcherSources.NetInpOutOnPrg4,
            eAllSwitcherSources.NetInpOutOnPrg5,eAllSwitcherSources.NetInpOutOnPrg6,eAllSwitcherSources.NetInpOutOnPrg7,eAllSwitcherSources.NetInpOutOnPrg8,
            eAllSwitcherSources.NetInpOutOnPrg9,eAllSwitcherSources.NetInpOutOnPrg10,eAllSwitcherSources.NetInpOutOnPrg11,eAllSwitcherSources.NetInpOutOnPrg12};

        /// <summary>
        /// Delegate names and the source each affects. ProcessDelegateChange4Dsks also uses a
        /// name's position among the keys as the DSK index, so with these entries main_background
        /// is 0 and main_dsk3 is 3.
        /// </summary>
        private Dictionary<string, eAllSwitcherSources> dumb = new Dictionary<string, eAllSwitcherSources>() {
            { "main_background" , eAllSwitcherSources.Preview },
            { "main_dsk1", eAllSwitcherSources.Dsk1 },
            { "main_dsk2", eAllSwitcherSources.Dsk2 },
            { "main_dsk3", eAllSwitcherSources.Dsk3 },
            { "main_dsk4", eAllSwitcherSources.Dsk4 }
        };


        /// <summary>
        /// For each source, a pair of column index and state. InitAllTypeSourcesActiveState fills
        /// it for every mapped source, and other methods read it through the indexer, which expects
        /// the key to exist. Pairs are changed in place rather than replaced.
        /// </summary>
        private ConcurrentDictionary<eAllSwitcherSources, Pair<int, SourceActive>> AllTypeSourcesActiveState = new ConcurrentDictionary<eAllSwitcherSources, Pair<int, SourceActive>>();
        /// <summary>
        /// Per batch: the sources that changed, plus the children found under them, each with its
        /// column index. ClearOutData empties it.
        /// </summary>
        private ConcurrentDictionary<eAllSwitcherSources, int> InputsChanged = new ConcurrentDictionary<eAllSwitcherSources, int>();
        /// <summary>
        /// Per batch: the sources found on program, from the walk under Main and from network
        /// outputs whose tally is on program.
        /// </summary>
        private ConcurrentDictionary<eAllSwitcherSources, int> InputsOnOutput = new ConcurrentDictionary<eAllSwitcherSources, int>();
        /// <summary>
        /// Per batch: the sources on preview, from a delegated background or from delegated DSKs
        /// whose key is off.
        /// </summary>
        private ConcurrentDictionary<eAllSwitcherSources, int> InputsOnPreview = new ConcurrentDictionary<eAllSwitcherSources, int>();
        /// <summary>
        /// Per column index: the combined state. It is reset to NotActive for every column before
        /// each rebuild, and a copy of it goes into the snapshot.
        /// </summary>
        private ConcurrentDictionary<int, SourceActive> allInputsActiveState = new ConcurrentDictionary<int, SourceActive>();

        // Properties
        public ISourceNotifier IpNotifier
        {
            // Resolves the notifier on every read and re-attaches the handler, removing it first
            // so that repeated reads leave one subscription on the same notifier. Outgoing objects
            // always get null.
            get
            {
                ISourceNotifier sourceNotifier = null;

                if (XML_DIRECTION == xml_direction.Incoming)
                {
                    var sourceService = ServiceResolver.ResolveService<ISourceService>();

                    // Asks for the notifier of the "Video" external input view model. When no
                    // service is registered, the result is null.
                    sourceNotifier = sourceService?.GetNotifierForExternalInputViewModel("Video");

                    if (sourceNotifier != null)
                    {
                        sourceNotifier.SourceChanged -= IpsourceService_SourceChanged;
                        sourceNotifier.SourceChanged += IpsourceService_SourceChanged;
                    }
                }

                return sourceNotifier;
            }
        }

        /// <summary>
        /// Runs once per object, from Instance. It records the direction, seeds the per-column
        /// tables, fills the shared maps if no object has done so yet, and builds the starting
        /// per-source state from the default sources. Only after that does it subscribe to data
        /// change events, so those handlers find the state table filled.
        /// </summary>
        private void Initialize(xml_direction XML_DIR)
        {
            XML_DIRECTION = XML_DIR;
            // Flushes each batch when the switcher signals that it has finished processing
            // messages. It is harmless to subscribe this early, since the flush does nothing while
            // bSourceChanged is false.
            Switcher.FinishedProcessingMsgs += FinishedProcessingSourceChanges;
            iSkipToVirtualInputs = VI_SOURCES_CONST - 1;
            int iVirtualInputCounter = 0, iVISourceCounter = 0, iCounter = 0;

            dictSourcesCameONoOFF = new Dictionary<int, bool>();
            SourcesOnOutputChanges = new Dictionary<int, bool>();
            dictPrevActiveColumnSources = new Dictionary<int, SourceActive>();
            // Every column except RawDdr and Count starts as off program and NotActive.
            // ProcessSourceOnOutputChanges later indexes dictSourcesCameONoOFF by this same set of
            // columns.
            m_ColumnList.Where(col => col.Type != ColumnType.RawDdr && col.Type != ColumnType.Count).ForEach(ddr => { dictSourcesCameONoOFF.Add(ddr.ColumnIndex, false); dictPrevActiveColumnSources.Add(ddr.ColumnIndex, SourceActive.NotActive); });

            if (XML_DIRECTION == xml_direction.Incoming)
            {
                int iBackGroundCounter = 0;
                // Walks eDSK values in declaration order. The offset resets at each Bkgd value, so
                // a Bkgd value maps to Dsk1Bkgd and each value after it maps to Dsk1Bkgd plus its
                // distance from that Bkgd value.
                ControlsHelper.EnumToList<eDSK>().ForEach(eDsk =>
                {
                    if (eDsk != eDSK.None)
                    {
                        if (eDsk.ToString().EndsWith("Bkgd")) { iBackGroundCounter = 0; }

                        dictEDSK2ETBARTYPE.Add(eDsk, eTBarType.Dsk1Bkgd + iBackGroundCounter);
                        iBackGroundCounter++;
                    }
                });
            }

            // Each stripe is mapped once, by column name. The second object to initialize finds
            // the keys already present and skips the lookups, and a missing column leaves its
            // stripe unmapped.
            if (!ColumnPerStripe.ContainsKey(Stripe.v1))
            {
                var v1dsk = m_ColumnList.GetColumnByName("v1");
                if (v1dsk != null) { ColumnPerStripe.Add(Stripe.v1, v1dsk); }
            }
            if (!ColumnPerStripe.ContainsKey(Stripe.v2))
            {
                var v2dsk = m_ColumnList.GetColumnByName("v2");
                if (v2dsk != null) { ColumnPerStripe.Add(Stripe.v2, v2dsk); }
            }
            if (!ColumnPerStripe.ContainsKey(Stripe.v3))
            {
                var v3dsk = m_ColumnList.GetColumnByName("v3");
                if (v3dsk != null) { ColumnPerStripe.Add(Stripe.v3, v3dsk); }
            }
            if (!ColumnPerStripe.ContainsKey(Stripe.v4))
            {
                var v4dsk = m_ColumnList.GetColumnByName("v4");
                if (v4dsk != null) { ColumnPerStripe.Add(Stripe.v4, v4dsk); }
            }
            if (!ColumnPerStripe.ContainsKey(Stripe.v5))
            {
                var v5dsk = m_ColumnList.GetColumnByName("v5");
                if (v5dsk != null) { ColumnPerStripe.Add(Stripe.v5, v5dsk); }
            }
            if (!ColumnPerStripe.ContainsKey(Stripe.v6))
            {
                var v6dsk = m_ColumnList.GetColumnByName("v6");
                if (v6dsk != null) { ColumnPerStripe.Add(Stripe.v6, v6dsk); }
            }
            if (!ColumnPerStripe.ContainsKey(Stripe.v7))
            {
                var v7dsk = m_ColumnList.GetColumnByName("v7");
                if (v7dsk != null) { ColumnPerStripe.Add(Stripe.v7, v7dsk); }
            }

            if (!ColumnPerStripe.ContainsKey(Stripe.v8))
            {
                var v8dsk = m_ColumnList.GetColumnByName("v8");
                if (v8dsk != null) { ColumnPerStripe.Add(Stripe.v8, v8dsk); }
            }

            if (!ColumnPerStripe.ContainsKey(Stripe.previz))
            {
                var previzdsk = m_ColumnList.GetColumnByName("previz");
                if (previzdsk != null) { ColumnPerStripe.Add(Stripe.previz, previzdsk); }
            }

            var listOfMEs = new List<int>();
            // Switcher input numbers of all virtual-input columns plus the PREVIZ column, in
            // column-list order. The n-th entry owns the n-th group of 8 source values.
            listOfMEs.AddRange(m_ColumnList.Where(col => col.Type == ColumnType.VirtualInput || col.Id.Equals("PREVIZ")).Select(s => s.SwitcherInputNumber.Value));

            // Only the first object to initialize, of either direction, finds both maps empty and
            // builds them. The other object reuses them.
            if (dict_eSourceButtonRows_Mapped2_VIIndex.Count() == 0 && eAllSwitcherSrcsMapped2eSwitcherSrcs.Count() == 0)
            {
                // Source values after the first 7, minus None, are walked in declaration order.
                // Each gets its ME's input number and its slot within the ME and, when its stripe
                // matches, a place in that stripe's list.
                ControlsHelper.EnumToList<eAllSwitcherSources>().Skip(iSkipToVirtualInputs).Where(enSBR => enSBR != eAllSwitcherSources.None).ForEach(eSBR =>
                {
                    // With no ME columns, no ME number is recorded, and the stripe below falls
                    // back to default(Stripe).
                    if (listOfMEs.Count != 0) { dict_eSourceButtonRows_Mapped2_VIIndex.Add(eSBR, listOfMEs.ElementAt(iVirtualInputCounter)); }
                    eAllSwitcherSrcsMapped2eSwitcherSrcs.Add(eSBR, (eSwitcherSources)iVISourceCounter++);


                    // Finds the stripe whose column is this ME's column. When nothing matches,
                    // FirstOrDefault yields a default pair, so the key is default(Stripe).
                    var layout = (listOfMEs.Count != 0) ? ColumnPerStripe.FirstOrDefault(x => x.Value == m_ColumnList.GetColumnBySwitcherInputNumber(listOfMEs.ElementAt(iVirtualInputCounter), SwitcherType.Simulated)).Key : default(Stripe);

                    // The previz stripe takes only the PREVIZ_ input and DSK values. Any other
                    // stripe takes the values whose name starts with the stripe's name, compared
                    // without regard to case.
                    if (layout == Stripe.previz)
                    {
                        if (eSBR == eAllSwitcherSources.PREVIZ_Dsk1 ||
                        eSBR == eAllSwitcherSources.PREVIZ_Dsk2 ||
                        eSBR == eAllSwitcherSources.PREVIZ_Dsk3 ||
                        eSBR == eAllSwitcherSources.PREVIZ_Dsk4 ||
                        eSBR == eAllSwitcherSources.PREVIZ_InputA ||
                        eSBR == eAllSwitcherSources.PREVIZ_InputB ||
                        eSBR == eAllSwitcherSources.PREVIZ_InputC ||
                        eSBR == eAllSwitcherSources.PREVIZ_InputD)
                        {
                            LayerAndKeySourcesPerMEs.AddOrUpdateList(layout, new List<(eAllSwitcherSources, eSwitcherSources)> { (eSBR, eAllSwitcherSrcsMapped2eSwitcherSrcs[eSBR]) });
                        }
                    }
                    else if (eSBR.ToString().StartsWith(layout.ToString(), StringComparison.OrdinalIgnoreCase))
                    {
                        LayerAndKeySourcesPerMEs.AddOrUpdateList(layout, new List<(eAllSwitcherSources, eSwitcherSources)> { (eSBR, eAllSwitcherSrcsMapped2eSwitcherSrcs[eSBR]) });
                    }

                    // Trace: iCounter reaches 8 after the 8th value, so the ME index moves from 0
                    // to 1 and the slot resets to 0, which puts the 9th value in slot 0 of the
                    // second ME. Once the last ME is reached the index stops, so any further
                    // groups stay on that ME.
                    if (++iCounter % VI_SOURCES_CONST == 0)
                    {
                        if (iVirtualInputCounter + 1 < listOfMEs.Count) { iVirtualInputCounter++; }
                        iVISourceCounter = 0;
                    }
                });
                // Main and Preview are added after the loop, so they map to themselves and are
                // listed under the main stripe whatever the number of MEs.
                eAllSwitcherSrcsMapped2eSwitcherSrcs.Add(eAllSwitcherSources.Main, eSwitcherSources.Main);
                eAllSwitcherSrcsMapped2eSwitcherSrcs.Add(eAllSwitcherSources.Preview, eSwitcherSources.Preview);
                LayerAndKeySourcesPerMEs.AddOrUpdateList(Stripe.main, new List<(eAllSwitcherSources, eSwitcherSources)> { (eAllSwitcherSources.Main, eSwitcherSources.Main) });
                LayerAndKeySourcesPerMEs.AddOrUpdateList(Stripe.main, new List<(eAllSwitcherSources, eSwitcherSources)> { (eAllSwitcherSources.Preview, eSwitcherSources.Preview) });

                // One DSK per configured main key. With iMain_num_dsks at 2, Dsk1 and Dsk2 are
                // mapped, while Dsk3 and Dsk4 get no entry and so get no state in
                // AllTypeSourcesActiveState either.
                if (Switcher.iMain_num_dsks > 0) { eAllSwitcherSrcsMapped2eSwitcherSrcs.Add(eAllSwitcherSources.Dsk1, eSwitcherSources.DSK1); LayerAndKeySourcesPerMEs.AddOrUpdateList(Stripe.main, new List<(eAllSwitcherSources, eSwitcherSources)> { (eAllSwitcherSources.Dsk1, eSwitcherSources.DSK1) }); }
                if (Switcher.iMain_num_dsks > 1) { eAllSwitcherSrcsMapped2eSwitcherSrcs.Add(eAllSwitcherSources.Dsk2, eSwitcherSources.DSK2); LayerAndKeySourcesPerMEs.AddOrUpdateList(Stripe.main, new List<(eAllSwitcherSources, eSwitcherSources)> { (eAllSwitcherSources.Dsk2, eSwitcherSources.DSK2) }); }
                if (Switcher.iMain_num_dsks > 2) { eAllSwitcherSrcsMapped2eSwitcherSrcs.Add(eAllSwitcherSources.Dsk3, eSwitcherSources.DSK3); LayerAndKeySourcesPerMEs.AddOrUpdateList(Stripe.main, new List<(eAllSwitcherSources, eSwitcherSources)> { (eAllSwitcherSources.Dsk3, eSwitcherSources.DSK3) }); }
                if (Switcher.iMain_num_dsks > 3) { eAllSwitcherSrcsMapped2eSwitcherSrcs.Add(eAllSwitcherSources.Dsk4, eSwitcherSources.DSK4); LayerAndKeySourcesPerMEs.AddOrUpdateList(Stripe.main, new List<(eAllSwitcherSources, eSwitcherSources)> { (eAllSwitcherSources.Dsk4, eSwitcherSources.DSK4) }); }

                iVirtualInputCounter = 0;
                iCounter = 1;
                // Incoming only, and only in the pass that builds the shared maps. eDSK values
                // after the first 7, except None and the V1 to V8 Bkgd values, are mapped to a
                // column index when Switcher.ListOfAvaileDSKs lists them and a column carries the
                // first two characters of their name.
                if (XML_DIRECTION == xml_direction.Incoming)
                {
                    ControlsHelper.EnumToList<eDSK>()
                        .Skip(VI_SOURCES_CONST - 1)
                        .ForEach(eDsk =>
                        {
                            switch (eDsk)
                            {
                                case eDSK.None:
                                case eDSK.V1_Bkgd:
                                case eDSK.V2_Bkgd:
                                case eDSK.V3_Bkgd:
                                case eDSK.V4_Bkgd:
                                case eDSK.V5_Bkgd:
                                case eDSK.V6_Bkgd:
                                case eDSK.V7_Bkgd:
                                case eDSK.V8_Bkgd:
                                    break;
                                default:
                                    if (Switcher.ListOfAvaileDSKs.Contains(eDsk) &&
                                        m_ColumnList.GetColumnByName(eDsk.ToString().Substring(0, 2)) != null)
                                    {
                                        var iVIIndex = m_ColumnList.GetColumnByName(eDsk.ToString().Substring(0, 2)).ColumnIndex;
                                        dict_eDSK_Mapped2_VIIndex.Add(eDsk, iVIIndex);
                                    }
                                    break;
                            }
                        });
                }
            }

            // Runs after the maps are built, so every mapped source gets its starting column and
            // state.
            InitAllTypeSourcesActiveState();

            if (XML_DIRECTION == xml_direction.Incoming)
            {
                // The main_delegate shortcut is attached to OnShortcutStateChanged, which takes no
                // action.
                Shortcuts.Shortcuts.GetShortcuts().AttachToStateChange("main_delegate", OnShortcutStateChanged);
                // Reading the property is what subscribes this object to the notifier's
                // SourceChanged.
                _ = IpNotifier;

                // Incoming objects listen to the Twin of each simulated input, skipping DDR1 to
                // DDR4 and ME_FOLLOW. The ?. skips the loop when the list is null.
                Switcher.ListOfAllOutSimulatedInputData?.ForEach(simInpData =>
                {
                    if (simInpData.SimInpDataType != eSimInpDataType.DDR1 &&
                        simInpData.SimInpDataType != eSimInpDataType.DDR2 &&
                        simInpData.SimInpDataType != eSimInpDataType.DDR3 &&
                        simInpData.SimInpDataType != eSimInpDataType.DDR4 &&
                        simInpData.SimInpDataType != eSimInpDataType.ME_FOLLOW)
                    {
                        simInpData.Twin.SimulatedInputDataChanged += SimulatedInputIncomingDataChangedI;
                    }
                });
            }
            else
            {
                // Outgoing objects listen to both objects of each pair. Their own changes go to
                // the full handler, and Twin changes go to the handler that reacts to speeds
                // returning to zero.
                Switcher.ListOfAllOutSimulatedInputData?.ForEach(simInpData =>
                {
                    if (simInpData.SimInpDataType != eSimInpDataType.DDR1 &&
                        simInpData.SimInpDataType != eSimInpDataType.DDR2 &&
                        simInpData.SimInpDataType != eSimInpDataType.DDR3 &&
                        simInpData.SimInpDataType != eSimInpDataType.DDR4 &&
                        simInpData.SimInpDataType != eSimInpDataType.ME_FOLLOW)
                    {
                        simInpData.SimulatedInputDataChanged += SimulatedInputOutgoingDataChanged;
                        simInpData.Twin.SimulatedInputDataChanged += SimulatedInputIncomingDataChangedII;
                    }
                });
            }
        }

        #region Default Sources and other general utilities
        /// <summary>
        /// Returns strSrc unchanged unless SaveAsInputName is No. With No, the name is resolved to
        /// a column's module id, else to a physical input's index as text (names compared without
        /// case), else to an empty string. For example, No with a column named DDR2 returns that
        /// column's SwitcherModuleId.
        /// </summary>
        public static string SetSource(SimulatedInputData.SaveSourceAsInputName SaveAsInputName, string strSrc)
        {
            string source = SaveAsInputName == SimulatedInputData.SaveSourceAsInputName.No ? string.Empty : strSrc;
            if (source.Equals(string.Empty))
            {
                // Column names are checked before physical input names, so a column wins when both
                // carry the name.
                if (Switcher.TheColumnList.GetColumnByName(strSrc) != null)
                {
                    source = Switcher.TheColumnList.GetColumnByName(strSrc).SwitcherModuleId;
                }
                else if (SwitcherInputs.GetPhysicalInputs().Any(pis => pis.InternalName.ToLower().FastEquals(strSrc.ToLower())))
                {
                    source = SwitcherInputs.GetPhysicalInputIndexByName(strSrc).ToString();
                }
            }
            return source;
        }
        /// <summary>
        /// Returns a copy, so callers can keep or change it without touching the live table. An
        /// empty or missing table gives a new empty dictionary.
        /// </summary>
        public Dictionary<int, SourceActive> GetAllSourcesCurrentState()
        {
            if (allInputsActiveState != null && allInputsActiveState.Count != 0)
            {
                return allInputsActiveState.ToDictionary(kv => kv.Key, kv => kv.Value);
            }
            else
            {
                return new Dictionary<int, SourceActive>();
            }
        }
        /// <summary>
        /// Each slot falls back to an earlier one when unset. Example: with nothing configured, a
        /// product other than Event2E, a DDR2 column and no GFX2 column, A and B are empty, and C
        /// and D both become DDR2's module id.
        /// </summary>
        public static void GetDefaultSources(SimulatedInputData.SaveSourceAsInputName SaveAsInputName, out string DefSourceASource,
                                                                        out string DefSourceBSource,
                                                                        out string DefSourceCSource,
                                                                        out string DefSourceDSource,
                                                                        out string DefOvr1Source,
                                                                        out string DefOvr2Source,
                                                                        out string DefOvr3Source,
                                                                        out string DefOvr4Source)
        {
            // Read once. The product type decides only the DDR3 and DDR4 fallbacks for B and D.
            ProductType type = Access.ProductType();

            //Source A
            string tmpDefSourceASource = Switcher.DefSourceASource;
            DefSourceASource = SetSource(SaveAsInputName, tmpDefSourceASource);

            //Source B
            tmpDefSourceASource = Switcher.DefSourceBSource;
            DefSourceBSource = SetSource(SaveAsInputName, tmpDefSourceASource);

            // On Event2E products an empty B takes the DDR3 column's module id. Otherwise B copies
            // A, which may itself be empty.
            if (DefSourceBSource.Equals(string.Empty) && type == ProductType.Event2E && Switcher.TheColumnList.GetColumnByName("DDR3") != null) { DefSourceBSource = Switcher.TheColumnList.GetColumnByName("DDR3").SwitcherModuleId; }
            if (DefSourceBSource.Equals(string.Empty)) { DefSourceBSource = DefSourceASource; }

            //Source C
            tmpDefSourceASource = Switcher.DefSourceCSource;
            DefSourceCSource = SetSource(SaveAsInputName, tmpDefSourceASource);

            // C takes the DDR2 column on any product, and then falls back to B.
            if (DefSourceCSource.Equals(string.Empty) && Switcher.TheColumnList.GetColumnByName("DDR2") != null) { DefSourceCSource = Switcher.TheColumnList.GetColumnByName("DDR2").SwitcherModuleId; }
            if (DefSourceCSource.Equals(string.Empty)) { DefSourceCSource = DefSourceBSource; }

            //Source D
            tmpDefSourceASource = Switcher.DefSourceDSource;
            DefSourceDSource = SetSource(SaveAsInputName, tmpDefSourceASource);

            // D takes DDR4 on Event2E when that column exists, otherwise GFX2 when that column
            // exists, and then falls back to C.
            if (DefSourceDSource.Equals(string.Empty) && type == ProductType.Event2E && Switcher.TheColumnList.GetColumnByName("DDR4") != null) { DefSourceDSource = Switcher.TheColumnList.GetColumnByName("DDR4").SwitcherModuleId; }
            else if (DefSourceDSource.Equals(string.Empty) && Switcher.TheColumnList.GetColumnByName("GFX2") != null) { DefSourceDSource = Switcher.TheColumnList.GetColumnByName("GFX2").SwitcherModuleId; }
            if (DefSourceDSource.Equals(string.Empty)) { DefSourceDSource = DefSourceCSource; }

            //Source/Ovr1
            tmpDefSourceASource = Switcher.DefOvr1Source;
            DefOvr1Source = SetSource(SaveAsInputName, tmpDefSourceASource);

            // With nothing configured, the overlay defaults are the fixed module ids "0" and "1",
            // which InitAllTypeSourcesActiveState resolves like any other id.
            if (string.IsNullOrEmpty(DefOvr1Source)) { DefOvr1Source = "0"; }

            //Source/Ovr2
            tmpDefSourceASource = Switcher.DefOvr2Source;
            DefOvr2Source = SetSource(SaveAsInputName, tmpDefSourceASource);

            if (DefOvr2Source.Equals(string.Empty)) { DefOvr2Source = "1"; }

            //Source/Ovr3
            tmpDefSourceASource = Switcher.DefOvr3Source;
            DefOvr3Source = SetSource(SaveAsInputName, tmpDefSourceASource);

            // Ovr3 and Ovr4 copy the overlay before them, so with nothing configured Ovr2, Ovr3
            // and Ovr4 all end up as "1".
            if (DefOvr3Source.Equals(string.Empty)) { DefOvr3Source = DefOvr2Source; }

            //Source/Ovr4
            tmpDefSourceASource = Switcher.DefOvr4Source;
            DefOvr4Source = SetSource(SaveAsInputName, tmpDefSourceASource);

            if (DefOvr4Source.Equals(string.Empty)) { DefOvr4Source = DefOvr3Source; }
        }
        #endregion

        /// <summary>
        /// Outgoing object, for changes to a Twin. It acts only when a T-bar speed goes from
        /// non-zero to zero. The background speed, in Dsk mode, re-applies Main and Preview and
        /// processes Main's source A, while DSK and FTB speeds reprocess the column recorded for
        /// Main. Each path flushes at once rather than waiting for the batch event.
        /// </summary>
        private void SimulatedInputIncomingDataChangedII(object sender, SimulatedInputDataChangedEventArgs e)
        {
            var SimulatedInputSource = sender as SimulatedInputData;
            var NewData = e.DataChanged;
            var OldData = e.PreviousData;

            // Both the new and the previous value must be present; a change that carries only one
            // of them is ignored.
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> newTransSpeed) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> oldTransSpeed))
            {
                var New = newTransSpeed.Value;
                var Old = oldTransSpeed.Value;

                // The pane mode comes from the first switcher view model, not from the sender's
                // own model.
                if (Switcher.ListOfTheSwitcherViewModels.First().SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                {
                    // The speed arrives as text and may hold several comma-separated values. Only
                    // the first is used. For example, "0,25" gives 0. The text is parsed with the
                    // invariant culture.
                    var _New = Convert.ToDouble(New.Contains(",") ? New.Split(',')[0] : New, CultureInfo.InvariantCulture);
                    var _Old = Convert.ToDouble(Old.Contains(",") ? Old.Split(',')[0] : Old, CultureInfo.InvariantCulture);
                    // Example: "0.5" becoming "0" passes, while "0" becoming "0.5" does not.
                    if (_New == 0 && _Old != 0)
                    {
                        // Only for the main data object are the Main and Preview pairs reset to
                        // its A and B columns before the reprocess.
                        if (SimulatedInputSource.bIsMain)
                        {
                            AllTypeSourcesActiveState[eAllSwitcherSources.Main].Update(SimulatedInputSource.SourceAColumn().ColumnIndex, SourceActive.ActiveOnMain);
                            AllTypeSourcesActiveState[eAllSwitcherSources.Preview].Update(SimulatedInputSource.SourceBColumn().ColumnIndex, SourceActive.ActiveOnPreview);
                        }
                        // The source text is the sender's, which is a Twin here, and
                        // ProcessSourceChange resolves it by internal module id.
                        ProcessSourceChange(SimulatedInputSource.SourceASource, eAllSwitcherSources.Main);
                        // Flushes at once, so this change is reported without waiting for the
                        // switcher's batch event.
                        FinishedProcessingSourceChanges(null, EventArgs.Empty);
                    }
                }
            }


            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarSpd, out ValueWrapper<double> newTBarSpeedDsk1) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk1))
            {
                var New = newTBarSpeedDsk1.Value;
                var Old = oldTBarSpeedDsk1.Value;

                if (New == 0 && Old != 0)
                {
                    // TriggerSourceChange reprocesses whatever column Main holds and then flushes;
                    // the DSK and FTB blocks below do the same.
                    TriggerSourceChange(eAllSwitcherSources.Main);
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarSpd, out ValueWrapper<double> newTBarSpeedDsk2) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk2))
            {
                var New = newTBarSpeedDsk2.Value;
                var Old = oldTBarSpeedDsk2.Value;

                if (New == 0 && Old != 0)
                {
                    TriggerSourceChange(eAllSwitcherSources.Main);
                }
            }


            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarSpd, out ValueWrapper<double> newTBarSpeedDsk3) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk3))
            {
                var New = newTBarSpeedDsk3.Value;
                var Old = oldTBarSpeedDsk3.Value;

                if (New == 0 && Old != 0)
                {
                    TriggerSourceChange(eAllSwitcherSources.Main);
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarSpd, out ValueWrapper<double> newTBarSpeedDsk4) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk4))
            {
                var New = newTBarSpeedDsk4.Value;
                var Old = oldTBarSpeedDsk4.Value;

                if (New == 0 && Old != 0)
                {
                    TriggerSourceChange(eAllSwitcherSources.Main);
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.FtbTBarSpd, out ValueWrapper<double> newTBarSpeed) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.FtbTBarSpd, out ValueWrapper<double> oldTBarSpeed))
            {
                var New = newTBarSpeed.Value;
                var Old = oldTBarSpeed.Value;

                if (New == 0 && Old != 0)
                {
                    TriggerSourceChange(eAllSwitcherSources.Main);
                }
            }
        }

        /// <summary>
        /// Incoming object, for changes to a Twin. Each source field present in the change is
        /// processed under the sender's own source type, and T-bar moves that leave zero or reach
        /// zero reprocess the affected source. Nothing is flushed here; the batch is flushed by the
        /// switcher's finished-processing event.
        /// </summary>
        private void SimulatedInputIncomingDataChangedI(object sender, SimulatedInputDataChangedEventArgs e)
        {
            var SimulatedInputSource = sender as SimulatedInputData;
            var NewData = e.DataChanged;
            var OldData = e.PreviousData;
            var SourceType = eAllSwitcherSources.None;

            // Several fields in one change are all processed, in the order A to D and then DSK1 to
            // DSK4, before any flush.
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.SourceASource, out ValueWrapper<string> sourceA))
            {
                SourceType = SimulatedInputSource.eSourceA;
                ProcessSourceChange(sourceA.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.SourceBSource, out ValueWrapper<string> sourceB))
            {
                SourceType = SimulatedInputSource.eSourceB;
                ProcessSourceChange(sourceB.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.SourceCSource, out ValueWrapper<string> sourceC))
            {
                SourceType = SimulatedInputSource.eSourceC;
                ProcessSourceChange(sourceC.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.SourceDSource, out ValueWrapper<string> sourceD))
            {
                SourceType = SimulatedInputSource.eSourceD;
                ProcessSourceChange(sourceD.Value, SourceType);
            };

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk1Source, out ValueWrapper<string> DSK1Source))
            {
                SourceType = SimulatedInputSource.eDSK1Source;
                ProcessSourceChange(DSK1Source.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk2Source, out ValueWrapper<string> DSK2Source))
            {
                SourceType = SimulatedInputSource.eDSK2Source;
                ProcessSourceChange(DSK2Source.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk3Source, out ValueWrapper<string> DSK3Source))
            {
                SourceType = SimulatedInputSource.eDSK3Source;
                ProcessSourceChange(DSK3Source.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk4Source, out ValueWrapper<string> DSK4Source))
            {
                SourceType = SimulatedInputSource.eDSK4Source;
                ProcessSourceChange(DSK4Source.Value, SourceType);
            };

            // Background position as text, using its first comma-separated value under the
            // invariant culture. With a view model present and the pane in Dsk mode, source B is
            // reprocessed when the position leaves 0 or returns to 0; moves between two non-zero
            // values are ignored.
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarPos, out ValueWrapper<string> newTransPosition) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarPos, out ValueWrapper<string> oldTransPosition))
            {
                var New = newTransPosition.Value;
                var Old = oldTransPosition.Value;
                if (SimulatedInputSource.SwitModel != null)
                {
                    var _New = New.Contains(',') ? Convert.ToDouble(New.Split(',')[0], CultureInfo.InvariantCulture) : Convert.ToDouble(New, CultureInfo.InvariantCulture);

                    var _Old = Old.Contains(',') ? Convert.ToDouble(Old.Split(',')[0], CultureInfo.InvariantCulture) : Convert.ToDouble(Old, CultureInfo.InvariantCulture);

                    if (SimulatedInputSource.SwitModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                    {
                        var cond = (_Old == 0 && _New != 0);
                        var cond2 = (_Old != 0 && _New == 0);
                        if (cond || cond2)
                        {
                            SourceType = SimulatedInputSource.eSourceB;
                            ProcessSourceChange(SimulatedInputSource.SourceBSource, SourceType);
                        }
                    }
                }
            }

            // Both branches reprocess DSK1, so any move across zero counts. Example: 0 to 0.3 and
            // 0.3 to 0 both count, while 0.3 to 0.6 does not.
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarPos, out ValueWrapper<double> newTBarPositionDsk1) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarPos, out ValueWrapper<double> oldTBarPositionDsk1))
            {
                var New = newTBarPositionDsk1.Value;
                var Old = oldTBarPositionDsk1.Value;

                if (Old == 0 && New != 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK1Source, SimulatedInputSource.eDSK1Source);
                }
                else if (Old != 0 && New == 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK1Source, SimulatedInputSource.eDSK1Source);
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarPos, out ValueWrapper<double> newTBarPositionDsk2) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarPos, out ValueWrapper<double> oldTBarPositionDsk2))
            {
                var New = newTBarPositionDsk2.Value;
                var Old = oldTBarPositionDsk2.Value;

                if (Old == 0 && New != 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK2Source, SimulatedInputSource.eDSK2Source);
                }
                else if (Old != 0 && New == 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK2Source, SimulatedInputSource.eDSK2Source);
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarPos, out ValueWrapper<double> newTBarPositionDsk3) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarPos, out ValueWrapper<double> oldTBarPositionDsk3))
            {
                var New = newTBarPositionDsk3.Value;
                var Old = oldTBarPositionDsk3.Value;

                if (Old == 0 && New != 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK3Source, SimulatedInputSource.eDSK3Source);
                }
                else if (Old != 0 && New == 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK3Source, SimulatedInputSource.eDSK3Source);
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarPos, out ValueWrapper<double> newTBarPositionDsk4) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarPos, out ValueWrapper<double> oldTBarPositionDsk4))
            {
                var New = newTBarPositionDsk4.Value;
                var Old = oldTBarPositionDsk4.Value;

                if (Old == 0 && New != 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK4Source, SimulatedInputSource.eDSK4Source);
                }
                else if (Old != 0 && New == 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK4Source, SimulatedInputSource.eDSK4Source);
                }
            }

            // The FTB position is acted on only when it lands exactly on 1, and source A is then
            // reprocessed; the previous value plays no part.
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.FtbTBarPos, out ValueWrapper<double> newTBarPosition) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.FtbTBarPos, out ValueWrapper<double> oldTBarPosition))
            {
                var New = newTBarPosition.Value;
                var Old = oldTBarPosition.Value;

                if (New == 1)
                {
                    ProcessSourceChange(SimulatedInputSource.SourceASource, SimulatedInputSource.eSourceA);
                }
            }

            // The background speed text follows the same zero-crossing rule as the position above.
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> newTransSpeed) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> oldTransSpeed))
            {
                var New = newTransSpeed.Value;
                var Old = oldTransSpeed.Value;

                if (SimulatedInputSource.SwitModel != null)
                {
                    if (SimulatedInputSource.SwitModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                    {
                        var _New = Convert.ToDouble(New.Contains(",") ? New.Split(',')[0] : New, CultureInfo.InvariantCulture);
                        var _Old = Convert.ToDouble(Old.Contains(",") ? Old.Split(',')[0] : Old, CultureInfo.InvariantCulture);
                        if (_New == 0 && _Old != 0)
                        {
                            SourceType = SimulatedInputSource.eSourceB;
                            ProcessSourceChange(SimulatedInputSource.SourceBSource, SourceType);
                        }
                        else if (_New != 0 && _Old == 0)
                        {
                            SourceType = SimulatedInputSource.eSourceB;
                            ProcessSourceChange(SimulatedInputSource.SourceBSource, SourceType);
                        }
                    }
                }
            }

            // DSK and FTB speeds that cross zero reprocess Main's source A through
            // CallProcessSrcChanges, which reads the Twin for this object.
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarSpd, out ValueWrapper<double> newTBarSpeedDsk1) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk1))
            {
                var New = newTBarSpeedDsk1.Value;
                var Old = oldTBarSpeedDsk1.Value;

                if (New == 0 && Old != 0)
                {
                    CallProcessSrcChanges();
                }
                else if (New != 0 && Old == 0)
                {
                    CallProcessSrcChanges();
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarSpd, out ValueWrapper<double> newTBarSpeedDsk2) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk2))
            {
                var New = newTBarSpeedDsk2.Value;
                var Old = oldTBarSpeedDsk2.Value;

                if (New == 0 && Old != 0)
                {
                    CallProcessSrcChanges();
                }
                else if (New != 0 && Old == 0)
                {
                    CallProcessSrcChanges();
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarSpd, out ValueWrapper<double> newTBarSpeedDsk3) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk3))
            {
                var New = newTBarSpeedDsk3.Value;
                var Old = oldTBarSpeedDsk3.Value;

                if (New == 0 && Old != 0)
                {
                    CallProcessSrcChanges();
                }
                else if (New != 0 && Old == 0)
                {
                    CallProcessSrcChanges();
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarSpd, out ValueWrapper<double> newTBarSpeedDsk4) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk4))
            {
                var New = newTBarSpeedDsk4.Value;
                var Old = oldTBarSpeedDsk4.Value;

                if (New == 0 && Old != 0)
                {
                    CallProcessSrcChanges();
                }
                else if (New != 0 && Old == 0)
                {
                    CallProcessSrcChanges();
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.FtbTBarSpd, out ValueWrapper<double> newTBarSpeed) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.FtbTBarSpd, out ValueWrapper<double> oldTBarSpeed))
            {
                var New = newTBarSpeed.Value;
                var Old = oldTBarSpeed.Value;

                if (New == 0 && Old != 0)
                {
                    CallProcessSrcChanges();
                }
                else if (New != 0 && Old == 0)
                {
                    CallProcessSrcChanges();
                }
            }
        }

        /// <summary>
        /// Outgoing object, for changes to its own data objects. It applies the same rules, field
        /// for field, as SimulatedInputIncomingDataChangedI. Here ProcessSourceChange and the walks
        /// read the objects themselves rather than their Twins.
        /// </summary>
        private void SimulatedInputOutgoingDataChanged(object sender, SimulatedInputDataChangedEventArgs e)
        {
            {
            var SimulatedInputSource = sender as SimulatedInputData;
            var NewData = e.DataChanged;
            var OldData = e.PreviousData;
            var SourceType = eAllSwitcherSources.None;

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.SourceASource, out ValueWrapper<string> sourceA))
            {
                SourceType = SimulatedInputSource.eSourceA;
                ProcessSourceChange(sourceA.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.SourceBSource, out ValueWrapper<string> sourceB))
            {
                SourceType = SimulatedInputSource.eSourceB;
                ProcessSourceChange(sourceB.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.SourceCSource, out ValueWrapper<string> sourceC))
            {
                SourceType = SimulatedInputSource.eSourceC;
                ProcessSourceChange(sourceC.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.SourceDSource, out ValueWrapper<string> sourceD))
            {
                SourceType = SimulatedInputSource.eSourceD;
                ProcessSourceChange(sourceD.Value, SourceType);
            };

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk1Source, out ValueWrapper<string> DSK1Source))
            {
                SourceType = SimulatedInputSource.eDSK1Source;
                ProcessSourceChange(DSK1Source.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk2Source, out ValueWrapper<string> DSK2Source))
            {
                SourceType = SimulatedInputSource.eDSK2Source;
                ProcessSourceChange(DSK2Source.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk3Source, out ValueWrapper<string> DSK3Source))
            {
                SourceType = SimulatedInputSource.eDSK3Source;
                ProcessSourceChange(DSK3Source.Value, SourceType);
            };
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk4Source, out ValueWrapper<string> DSK4Source))
            {
                SourceType = SimulatedInputSource.eDSK4Source;
                ProcessSourceChange(DSK4Source.Value, SourceType);
            };

            // Background position is compared only across zero, as in the Incoming handler.
            if (NewData.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarPos, out ValueWrapper<string> newTransPosition) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarPos, out ValueWrapper<string> oldTransPosition))
            {
                var New = newTransPosition.Value;
                var Old = oldTransPosition.Value;

                if (SimulatedInputSource.SwitModel != null)
                {
                    var _New = New.Contains(',') ? Convert.ToDouble(New.Split(',')[0], CultureInfo.InvariantCulture) : Convert.ToDouble(New, CultureInfo.InvariantCulture);

                        var _Old = Old.Contains(',') ? Convert.ToDouble(Old.Split(',')[0], CultureInfo.InvariantCulture) : Convert.ToDouble(Old, CultureInfo.InvariantCulture);

                    if (SimulatedInputSource.SwitModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                    {
                            var cond = (_Old == 0 && _New != 0);
                            var cond2 = (_Old != 0 && _New == 0);
                            if (cond || cond2)
                        {
                            SourceType = SimulatedInputSource.eSourceB;
                            ProcessSourceChange(SimulatedInputSource.SourceBSource, SourceType);
                        }
                    }
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarPos, out ValueWrapper<double> newTBarPositionDsk1) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarPos, out ValueWrapper<double> oldTBarPositionDsk1))
            {
                var New = newTBarPositionDsk1.Value;
                var Old = oldTBarPositionDsk1.Value;

                if (Old == 0 && New != 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK1Source, SimulatedInputSource.eDSK1Source);
                }
                else if (Old != 0 && New == 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK1Source, SimulatedInputSource.eDSK1Source);
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarPos, out ValueWrapper<double> newTBarPositionDsk2) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarPos, out ValueWrapper<double> oldTBarPositionDsk2))
            {
                var New = newTBarPositionDsk2.Value;
                var Old = oldTBarPositionDsk2.Value;

                if (Old == 0 && New != 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK2Source, SimulatedInputSource.eDSK2Source);
                }
                else if (Old != 0 && New == 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK2Source, SimulatedInputSource.eDSK2Source);
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarPos, out ValueWrapper<double> newTBarPositionDsk3) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarPos, out ValueWrapper<double> oldTBarPositionDsk3))
            {
                var New = newTBarPositionDsk3.Value;
                var Old = oldTBarPositionDsk3.Value;

                if (Old == 0 && New != 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK3Source, SimulatedInputSource.eDSK3Source);
                }
                else if (Old != 0 && New == 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK3Source, SimulatedInputSource.eDSK3Source);
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarPos, out ValueWrapper<double> newTBarPositionDsk4) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarPos, out ValueWrapper<double> oldTBarPositionDsk4))
            {
                var New = newTBarPositionDsk4.Value;
                var Old = oldTBarPositionDsk4.Value;

                if (Old == 0 && New != 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK4Source, SimulatedInputSource.eDSK4Source);
                }
                else if (Old != 0 && New == 0)
                {
                    ProcessSourceChange(SimulatedInputSource.DSK4Source, SimulatedInputSource.eDSK4Source);
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.FtbTBarPos, out ValueWrapper<double> newTBarPosition) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.FtbTBarPos, out ValueWrapper<double> oldTBarPosition))
            {
                var New = newTBarPosition.Value;
                var Old = oldTBarPosition.Value;

                // The FTB position must land exactly on 1, as in the Incoming handler.
                if (New == 1)
                {
                    ProcessSourceChange(SimulatedInputSource.SourceASource, SimulatedInputSource.eSourceA);
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> newTransSpeed) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.BkgdTBarSpd, out ValueWrapper<string> oldTransSpeed))
            {
                var New = newTransSpeed.Value;
                var Old = oldTransSpeed.Value;

                if (SimulatedInputSource.SwitModel != null)
                {
                    if (SimulatedInputSource.SwitModel.TheSwitcherPaneData.SwitcherPaneMode == SwitcherConfigurationMode.Dsk)
                    {
                            var _New = Convert.ToDouble(New.Contains(",") ? New.Split(',')[0] : New, CultureInfo.InvariantCulture);
                        var _Old = Convert.ToDouble(Old.Contains(",") ? Old.Split(',')[0] : Old, CultureInfo.InvariantCulture);
                        if (_New == 0 && _Old != 0)
                        {
                            SourceType = SimulatedInputSource.eSourceB;
                            ProcessSourceChange(SimulatedInputSource.SourceBSource, SourceType);
                        }
                        else if (_New != 0 && _Old == 0)
                        {
                            SourceType = SimulatedInputSource.eSourceB;
                            ProcessSourceChange(SimulatedInputSource.SourceBSource, SourceType);
                        }
                    }
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarSpd, out ValueWrapper<double> newTBarSpeedDsk1) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk1TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk1))
            {
                var New = newTBarSpeedDsk1.Value;
                var Old = oldTBarSpeedDsk1.Value;

                if (New == 0 && Old != 0)
                {
                    CallProcessSrcChanges();
                }
                else if (New != 0 && Old == 0)
                {
                    CallProcessSrcChanges();
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarSpd, out ValueWrapper<double> newTBarSpeedDsk2) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk2TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk2))
            {
                var New = newTBarSpeedDsk2.Value;
                var Old = oldTBarSpeedDsk2.Value;

                if (New == 0 && Old != 0)
                {
                    CallProcessSrcChanges();
                }
                else if (New != 0 && Old == 0)
                {
                    CallProcessSrcChanges();
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarSpd, out ValueWrapper<double> newTBarSpeedDsk3) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk3TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk3))
            {
                var New = newTBarSpeedDsk3.Value;
                var Old = oldTBarSpeedDsk3.Value;

                if (New == 0 && Old != 0)
                {
                    CallProcessSrcChanges();
                }
                else if (New != 0 && Old == 0)
                {
                    CallProcessSrcChanges();
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarSpd, out ValueWrapper<double> newTBarSpeedDsk4) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.Dsk4TBarSpd, out ValueWrapper<double> oldTBarSpeedDsk4))
            {
                var New = newTBarSpeedDsk4.Value;
                var Old = oldTBarSpeedDsk4.Value;

                if (New == 0 && Old != 0)
                {
                    CallProcessSrcChanges();
                }
                else if (New != 0 && Old == 0)
                {
                    CallProcessSrcChanges();
                }
            }

            if (NewData.TryGetWrappedValue(eSimInpDataChanged.FtbTBarSpd, out ValueWrapper<double> newTBarSpeed) &&
                OldData.TryGetWrappedValue(eSimInpDataChanged.FtbTBarSpd, out ValueWrapper<double> oldTBarSpeed))
            {
                var New = newTBarSpeed.Value;
                var Old = oldTBarSpeed.Value;

                if (New == 0 && Old != 0)
                {
                    CallProcessSrcChanges();
                }
                else if (New != 0 && Old == 0)
                {
                    CallProcessSrcChanges();
                }
            }
            }
        }

        /// <summary>
        /// Reprocesses Main from its source A, taken from the main object itself for Outgoing or
        /// from its Twin for Incoming. It records the change but does not flush.
        /// </summary>
        public void CallProcessSrcChanges()
        {
            var strDef = string.Empty;
            if (XML_DIRECTION == xml_direction.Outgoing)
            { strDef = Switcher.AllSimulatedInputData[eSimInpDataType.Main].SourceASource; }
            else
            { strDef = Switcher.AllSimulatedInputData[eSimInpDataType.Main].Twin.SourceASource; }
            ProcessSourceChange(strDef, eAllSwitcherSources.Main);
        }

        /// <summary>
        /// A column's input configuration was asked for from outside the switcher panes (022's
        /// crosspoint tabs): the switcher raises its request for the column, and the window
        /// opens its configuration panel. The place, bus, title, page and sound lock go with the
        /// engine's request form; the panel takes them from the column itself.
        /// </summary>
        public void RequestInputConfig(int columnIndex, string commandName, System.Windows.Rect target, System.Windows.FrameworkElement control, int busIndex, string title, int page, bool soundsLocked)
        {
            // When there is no column list, the column passed on is null.
            Switcher.RequestInputConfig(Switcher.TheColumnList?.GetColumn(columnIndex), control);
        }

        #region TALLYS

        public void SetNetworkOutputConfig(Configuration outputConfig)
        {
            _outputConfig = outputConfig;
        }
        /// <summary>
        /// Network outputs in hardware-input order: an output's index is both its hardware input
        /// number and its slot in NetInpOutOnProgram. It is null until SetupHWOutputs runs, and
        /// ProcessSourceChange skips the tally scan while it is null.
        /// </summary>
        private List<Framework.UI.Video.Network.Output.Output> _myNetOutHwInputs = null;
        private Configuration _outputConfig;
        /// <summary>
        /// Deferred flush, created by SetupHWOutputs and used after each tally-driven change.
        /// </summary>
        private DeferredAction _fishedProcessing;
        /// <summary>
        /// Must run before any tally can report, because the tally path flushes through
        /// _fishedProcessing, which this method creates.
        /// </summary>
        public void SetupHWOutputs(List<Framework.UI.Video.Network.Output.Output> MyNetOutHwInputs)
        {
            _myNetOutHwInputs = MyNetOutHwInputs;

            _fishedProcessing = DeferredAction.Create(() => FinishedProcessingSourceChanges(null, EventArgs.Empty));

            // Subscribes to every output's tally; the handler finds the output again by comparing
            // tallies.
            Enumerable.Range(0, MyNetOutHwInputs.Count)
                .ForEach(i => MyNetOutHwInputs[i].Tally.IsOnProgramChanged += Tally_IsOnProgramChanged);
        }
        /// <summary>
        /// Finds each output whose tally fired and processes it by recording the change and
        /// deferring the flush.
        /// </summary>
        private void Tally_IsOnProgramChanged(object sender, EventArgs e)
        {
            var tally = (Tally)sender;
            foreach (var MyNetOutInp in _myNetOutHwInputs)
            {
                if (MyNetOutInp.Tally == tally) { ProcessNetOutput(MyNetOutInp, ProcessSourceChanges4NetOutInp); }
            }
        }
        /// <summary>
        /// Resolves an output to its hardware input column and passes either that column's module
        /// id or the black column's module id to the action. Black stands for "not on program". The
        /// work runs on the UI thread when needed, because it reads the tally and the column list.
        /// </summary>
        private void ProcessNetOutput(Framework.UI.Video.Network.Output.Output network, Action<string, eAllSwitcherSources> action)
        {
            if (network != null && action != null)
            {
                if (_myNetOutHwInputs.Contains(network))
                {
                    // Example: the third output has index 2, so its column is the one with
                    // internal module id "2", which must be a hardware input device, and it
                    // reports under NetInpOutOnPrg3.
                    var HWInputNum = _myNetOutHwInputs.IndexOf(network);
                    var colHW = m_ColumnList.GetColumnByInternalSwitcherModuleId(HWInputNum.ToString());

                    if (colHW != null && colHW.Type == ColumnType.HardwareInputDevice &&
                        HWInputNum < NetInpOutOnProgram.Count)
                    {
                        NetUtilities.InvokeIfNecessary(() =>
                        {
                            bool IsSourceOnProgram = network.Tally.IsOnProgram;
                            string sourceIndex = colHW.SwitcherModuleId;
                            var eSource = NetInpOutOnProgram[HWInputNum];

                            // When off program, the value sent is the black column's module id,
                            // which ProcessSourceChange resolves to the black column.
                            var strValue = IsSourceOnProgram ? sourceIndex : m_ColumnList.GetColumnByName("black").SwitcherModuleId;
                            action.Invoke(strValue, eSource);
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Records the output's column, or black, under its NetInpOutOnPrg source, then schedules
        /// the flush 100 ms later rather than flushing at once.
        /// </summary>
        private void ProcessSourceChanges4NetOutInp(string strValue, eAllSwitcherSources NetInpOutOnPrg)
        {
            ProcessSourceChange(strValue, NetInpOutOnPrg);
            _fishedProcessing.Defer(TimeSpan.FromMilliseconds(100));
        }
        /// <summary>
        /// Called while a change is processed, for other outputs that are on program. It adds their
        /// hardware column to InputsOnOutput, skipping black and non-hardware columns, without
        /// touching per-source state.
        /// </summary>
        private void Add2InputOnOutput4NetOutInp(string strValue, eAllSwitcherSources NetInpOutOnPrg)
        {
            var column = m_ColumnList.GetColumnByInternalSwitcherModuleId(strValue);
            if (column != null && column.Type == ColumnType.HardwareInputDevice)
            {
                if (strValue.NotEquals(m_ColumnList.GetColumnByName("black").SwitcherModuleId))
                {
                    InputsOnOutput.AddOrUpdate(NetInpOutOnPrg, column.ColumnIndex);
                }
            }
        }
        #endregion

        /// <summary>
        /// Acts only after all switcher presets have loaded, and only for local sources whose
        /// switcher index names a known column. Main is then reprocessed from the column it already
        /// holds, and the batch is flushed.
        /// </summary>
        private void IpsourceService_SourceChanged(object sender, SourceChangedEventArgs e)
        {
            if (Switcher.bLoadedAllSwitcherPreset)
            {
                if (e.Source != null && !(e.Source is Components.UI.Services.Interfaces.Entities.IRemoteSource))
                {
                    if (m_ColumnList.GetColumnByColumnIndex(e.SwitcherIndex) != null)
                    {
                        // The column reprocessed is Main's recorded one; the event's own source
                        // and index only decide whether anything happens.
                        var firstCol = m_ColumnList.GetColumnByColumnIndex(AllTypeSourcesActiveState[eAllSwitcherSources.Main].First);

                        if (firstCol != null)
                        {
                            ProcessSourceChange(firstCol.SwitcherModuleId, eAllSwitcherSources.Main);
                        }
                        // The flush runs even when Main's column cannot be found, which sends any
                        // change still pending.
                        FinishedProcessingSourceChanges(null, EventArgs.Empty);
                    }
                }
            }
        }

        #region Interface Public Methods
        /// <summary>
        /// Re-runs a source type against the column it already holds, as handler II does when a
        /// speed returns to zero. It flushes even when no column matches, which sends any pending
        /// change.
        /// </summary>
        public void TriggerSourceChange(eAllSwitcherSources eASS = eAllSwitcherSources.Main)
        {
            var column = m_ColumnList.GetColumnByColumnIndex(AllTypeSourcesActiveState[eASS].First);
            if (column != null)
            {
                ProcessSourceChange(column.SwitcherModuleId, eASS);
            }
            FinishedProcessingSourceChanges(null, EventArgs.Empty);
        }
        #endregion
        /// <summary>
        /// Flushes one batch. It adds the on-air deltas to the pending snapshot, raises
        /// InputChanged, and clears the per-batch sets. It does nothing when no change was recorded
        /// since the last flush, so repeated calls are harmless. Before the first snapshot is
        /// built there is nothing to send, so only the sets are cleared.
        /// </summary>
        private void FinishedProcessingSourceChanges(object sender, EventArgs e)
        {
            // Without a recorded change the flush returns at once and leaves
            // SourceChangedArguments for the next one.
            if (bSourceChanged)
            {
                if (SourceChangedArguments != null)
                {
                    // The on/off deltas are worked out at flush time from the snapshot's
                    // per-column states, not when the snapshot is built.
                    SourceChangedArguments.SourcesOnOutputChanged = ProcessSourceOnOutputChanges(SourceChangedArguments.ActiveColumnSources);
                    OnInputChanged(SourceChangedArguments);
                }
                // Clears the per-batch sets and resets per-column states. The snapshot holds
                // copies, so it is not affected.
                ClearOutData();
                bSourceChanged = false;
            }
        }
        /// <summary>
        /// Records that source eSBR now shows the column whose internal module id is strValue, then
        /// rebuilds program and preview state and stores a snapshot for the next flush. Returns
        /// when a virtual-input walk or the preview walk fails leave bSourceChanged as it was.
        /// </summary>
        private void ProcessSourceChange(string strValue, eAllSwitcherSources eSBR)
        {
            // None has no state entry, so it is ignored and no flush is requested.
            if (eSBR == eAllSwitcherSources.None) { return; }
            var column = m_ColumnList.GetColumnByInternalSwitcherModuleId(strValue);
            // A module id with no matching column leaves the state tables untouched.
            // bSourceChanged is still set at the end, so the next flush re-sends the last
            // snapshot, if one was built.
            var iSource = (column != null) ? (int?)column.ColumnIndex : null;

            if (iSource.HasValue)
            {
                // Provisional state: only Main and Preview get a live flag here, since
                // ProcessTheData below resets and recomputes every state.
                AllTypeSourcesActiveState[eSBR].Update(iSource.Value, (eSBR == eAllSwitcherSources.Main) ? SourceActive.ActiveOnMain :
                                                                       (eSBR == eAllSwitcherSources.Preview) ? SourceActive.ActiveOnPreview : SourceActive.NotActive);
                InputsChanged.AddOrUpdate(eSBR, iSource.Value);

                if (AllTypeSourcesActiveState.TryGetValue(eSBR, out Pair<int, SourceActive> pair))
                {
                    // First walk: if the new column is a virtual input, its own sources, and
                    // theirs in turn, are added to InputsChanged. A column that is not a virtual
                    // input passes straight through.
                    if (TraverseVirtualInputChildren2(InputsChanged, eSBR, column, null))
                    {
                        // For a network output source, the black column means the output is off
                        // program, so its entry is dropped; any other column is recorded as on
                        // program.
                        if (NetInpOutOnProgram.Any(netInpOutOnPrg => netInpOutOnPrg == eSBR))
                        {
                            if (iSource.Value != m_ColumnList.GetColumnByName("black").ColumnIndex)
                            {
                                InputsOnOutput.AddOrUpdate(eSBR, iSource.Value);
                            }
                            else
                            {
                                InputsOnOutput.TryRemove(eSBR, out _);
                            }
                        }

                        // Every other output whose tally is on program is added as well, so
                        // InputsOnOutput holds all outputs on program and not only the one that
                        // changed. Outputs past the twelfth have no source and are skipped.
                        if (_myNetOutHwInputs != null)
                        {
                            _myNetOutHwInputs.Select((x, i) => new { Value = x, Index = i })
                            .ForEach(MyNetOutInp =>
                            {
                                if (MyNetOutInp.Value.Tally.IsOnProgram)
                                {
                                    //Look for SDI or NDI inputs on Main that are available on the outputs
                                    if (MyNetOutInp.Index >= 0 && MyNetOutInp.Index < NetInpOutOnProgram.Count &&
                                        NetInpOutOnProgram[MyNetOutInp.Index] != eSBR)
                                    {
                                        ProcessNetOutput(MyNetOutInp.Value, Add2InputOnOutput4NetOutInp);
                                    }
                                }
                            });
                        };

                        //The Virtual Inputs related to outputs have been processed
                        if (TraverseVirtualInputChildren2(InputsOnOutput, eAllSwitcherSources.Main, null, null))
                        {
                            {
                                //Remove all the Sources on Preview
                                InputsOnPreview.Clear();
                                // Old preview flags are cleared before the preview set is rebuilt.
                                // A pure preview becomes NotActive, and any other state that
                                // includes ActiveOnPreview becomes ActiveOnMain.
                                AllTypeSourcesActiveState.Values.ForEach(pair =>
                                {
                                    if (pair.Second == SourceActive.ActiveOnPreview)
                                    {
                                        pair.Update(pair.First, SourceActive.NotActive);
                                    }
                                    else if ((pair.Second & SourceActive.ActiveOnPreview) == SourceActive.ActiveOnPreview)
                                    {
                                        pair.Update(pair.First, SourceActive.ActiveOnMain);
                                    }
                                });
                            }

                            var DelegateDSKs = string.Empty;
                            // Delegation is read from the main data object itself, in both
                            // directions.
                            bool bIncomingBKGDDelegTrue = Switcher.AllSimulatedInputData[eSimInpDataType.Main].IsBkgdDelegated();
                            bool bIncomingDSKSDelegTrue = Switcher.AllSimulatedInputData[eSimInpDataType.Main].IsAnyDskKeyDelegated(out DelegateDSKs);

                            // With the background delegated, Preview's column goes into
                            // InputsOnPreview, along with its children when it is a virtual input.
                            // A failed walk ends the change here.
                            if (bIncomingBKGDDelegTrue)
                            {
                                InputsOnPreview.AddOrUpdate(eAllSwitcherSources.Preview, AllTypeSourcesActiveState[eAllSwitcherSources.Preview].First);
                                var columnPreview = m_ColumnList.GetColumnByColumnIndex(AllTypeSourcesActiveState[eAllSwitcherSources.Preview].First);
                                if (IsIndexVirtualInput(columnPreview) &&
                                    !TraverseVirtualInputChildren2(InputsOnPreview, eAllSwitcherSources.Preview, columnPreview, null))
                                {
                                    return;
                                }
                            }

                            if (bIncomingDSKSDelegTrue)
                            {
                                // DelegateDSKs is a '|'-separated list of delegate names such as
                                // main_dsk1. ProcessDelegateChange4Dsks ignores names it does not
                                // know.
                                foreach (var DelegateDSK in DelegateDSKs.Split('|'))
                                {
                                    ProcessDelegateChange4Dsks(DelegateDSK);
                                }
                            }

                            //ProcessTheData will mostly process the ON and OFF KEYS
                            ProcessTheData();

                            //Process the DSKs and it keys
                            if (dict_eSourceButtonRows_Mapped2_VIIndex.TryGetValue(eSBR, out int MEIndexComboBox))
                            {
                                // After ProcessTheData, an ME's DSK slot that is still in a
                                // not-active state has its key flag derived again from that ME's
                                // DSK T-bar: KeyON when the position or speed is non-zero,
                                // otherwise KeyOFF.
                                if (AllTypeSourcesActiveState[eSBR].Second == SourceActive.NotActive ||
                                    AllTypeSourcesActiveState[eSBR].Second == SourceActive.NotActiveKeyOFF ||
                                    AllTypeSourcesActiveState[eSBR].Second == SourceActive.NotActiveKeyON)
                                {
                                    if (eAllSwitcherSrcsMapped2eSwitcherSrcs[eSBR] == eSwitcherSources.DSK1 ||
                                        eAllSwitcherSrcsMapped2eSwitcherSrcs[eSBR] == eSwitcherSources.DSK2 ||
                                        eAllSwitcherSrcsMapped2eSwitcherSrcs[eSBR] == eSwitcherSources.DSK3 ||
                                        eAllSwitcherSrcsMapped2eSwitcherSrcs[eSBR] == eSwitcherSources.DSK4)
                                    {
                                        var MEColumn = m_ColumnList.GetColumnBySwitcherInputNumber(MEIndexComboBox, SwitcherType.Simulated);
                                        AllTypeSourcesActiveState[eSBR].Second = IsDskKeyON(MEColumn, eSBR) ? SourceActive.NotActiveKeyON : SourceActive.NotActiveKeyOFF;
                                    }
                                }
                            }

                            try
                            {
                                // Copies of the live concurrent tables, with new Pair objects, so
                                // the snapshot stays as it is when the tables are later cleared or
                                // updated.
                                var tmpInputs = InputsChanged.ToDictionary(kv => kv.Key, kv => kv.Value);
                                var tmpState = allInputsActiveState.ToDictionary(kv => kv.Key, kv => kv.Value);

                                var tmpTypeState = AllTypeSourcesActiveState.ToDictionary(kv => kv.Key,
                                    kv => new Pair<int, SourceActive>(kv.Value.First, kv.Value.Second));
                                // Passes an empty on/off map, which the flush fills. IpNotifier is
                                // read again here, which re-attaches the handler for Incoming and
                                // gives null for Outgoing.
                                SourceChangedArguments = new InputChangedArgs(tmpInputs,
                                                                              tmpState,
                                                                              tmpTypeState,
                                                                              new Dictionary<int, bool>(),
                                                                              IpNotifier);
                            }
                            catch (Exception ex)
                            {
                                // A failure is logged with the direction and swallowed.
                                // SourceChangedArguments keeps the previous snapshot, and the flag
                                // below is still set.
                                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(ex.ToString(), XML_DIRECTION.ToString() + "|ProcessSourceChanges");
                            }

                        }
                        else { return; }
                    }
                    else { return; }
                }
            }

            // Debug dump of the change, the batch's changed inputs and every source not NotActive,
            // written only when the switcher's print flag is on.
            if (Switcher.bPringProcessSrcChanges)
            {
                System.Diagnostics.Trace.WriteLine("%%%%%%%%%%" + XML_DIRECTION.ToString() + "%%%%%%%%%%");
                System.Diagnostics.Trace.WriteLine("--------Changed--------");
                System.Diagnostics.Trace.WriteLine(strValue, eSBR.ToString());
                System.Diagnostics.Trace.WriteLine("--------InputsChanged--------");
                InputsChanged.ToDictionary(kv => kv.Key, kv => kv.Value).ForEach(kk => { System.Diagnostics.Trace.WriteLine(kk.Value, kk.Key.ToString()); });
                System.Diagnostics.Trace.WriteLine("--------AllTypeSourcesActiveState--------");
                AllTypeSourcesActiveState.Where(KK => KK.Value.Second != SourceActive.NotActive).ForEach(kk => { System.Diagnostics.Trace.WriteLine(kk.Value.First.ToString() + "|" + kk.Value.Second.ToString(), kk.Key.ToString()); });
                System.Diagnostics.Trace.WriteLine("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");
            }
            // Reached when the column could not be resolved or the main path finished; the next
            // flush acts on it.
            bSourceChanged = true;
        }

        /// <summary>
        /// Reads the ME's own data for Outgoing or its Twin for Incoming, and checks the DSK slot
        /// that eass maps to; the slot counts only if the ME has that many DSKs. The key is on when
        /// the position or speed is non-zero. Example: DSK3 with MENumDSKs at 2 leaves both values
        /// null and returns false.
        /// </summary>
        private bool IsDskKeyON(Column MEColumn, eAllSwitcherSources eass)
        {
            var SimInpOutData = (XML_DIRECTION == xml_direction.Outgoing) ? MEColumn.SimInpData : MEColumn.SimInpData.Twin;
            if (SimInpOutData != null)
            {
                double? iPos = null, iSpd = null;
                    if (eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.DSK1 && Entities.Versioning.MENumDSKs > 0)
                    { iPos = SimInpOutData.DSK1TBarPosition; iSpd = SimInpOutData.DSK1TBarSpeed; }
                    else if (eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.DSK2 && Entities.Versioning.MENumDSKs > 1)
                    { iPos = SimInpOutData.DSK2TBarPosition; iSpd = SimInpOutData.DSK2TBarSpeed; }
                    else if (eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.DSK3 && Entities.Versioning.MENumDSKs > 2)
                    { iPos = SimInpOutData.DSK3TBarPosition; iSpd = SimInpOutData.DSK3TBarSpeed; }
                    else if (eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.DSK4 && Entities.Versioning.MENumDSKs > 3)
                    { iPos = SimInpOutData.DSK4TBarPosition; iSpd = SimInpOutData.DSK4TBarSpeed; }

                // Example: position 0 with speed 0.5 returns true.
                return (iPos.HasValue && iPos.Value != 0) || (iSpd.HasValue && iSpd.Value != 0);
                }
            return false;
        }
        /// <summary>
        /// True unless FTB is fully on, which needs a speed that is not negative and a position of
        /// exactly 1. Example: position 1 with speed -1 still counts as not fully on.
        /// </summary>
        private bool FTBNotFoolyON(SimulatedInputData SimInpOutData)
        {
            return ((SimInpOutData.FTBTBarSpeed < 0) || (SimInpOutData.FTBTBarPosition != 1d));
        }
        /// <summary>
        /// Attached for main_delegate in Initialize; it takes no action.
        /// </summary>
        private void OnShortcutStateChanged(object sender, FeedbackEventArgs e)
        {
        }
        /// <summary>
        /// Marks one delegated DSK, given by delegate name, as on preview while its key is off. Its
        /// source column, or -1 when the module id matches no column, goes into InputsOnPreview,
        /// followed by a walk of its children when it is a virtual input. An empty DSK source does
        /// nothing.
        /// </summary>
        private void ProcessDelegateChange4Dsks(string del)
        {
            var SimulatedInputSource = XML_DIRECTION == xml_direction.Outgoing ? Switcher.AllSimulatedInputData[eSimInpDataType.Main] :
                                                                                 Switcher.AllSimulatedInputData[eSimInpDataType.Main].Twin;

            // IndexOf gives -1 for a name not in dumb, and nothing happens then.
            var iDskIndex = dumb.Keys.ToList().IndexOf(del);
            if (iDskIndex != -1)
            {
                var DskPosition = SimulatedInputSource.GetDSKTBarPositionByIndex(iDskIndex);
                var DskSpeed = SimulatedInputSource.GetDSKSpeedByIndex(iDskIndex);

                // Only a key that is fully off, with both position and speed at zero, is shown on
                // preview.
                if (DskPosition == 0 && DskSpeed == 0)
                {
                    var DskSource = SimulatedInputSource.GetDSKSourceByIndex(iDskIndex);
                    if (string.IsNullOrEmpty(DskSource))
                    {
                        return;
                    }
                    var DskColumn = m_ColumnList.GetColumnByInternalSwitcherModuleId(DskSource);
                    var DskIndex = (DskColumn != null) ? DskColumn.ColumnIndex : -1;
                    var typee = dumb[del];
                    // The flag set directly on the pair is temporary: ProcessTheData, which runs
                    // afterwards, resets it and applies InputsOnPreview.
                    AllTypeSourcesActiveState[typee].Second = SourceActive.ActiveOnPreview;
                    InputsOnPreview.AddOrUpdate(typee, DskIndex);
                    if (IsIndexVirtualInput(DskColumn))
                        {
                        TraverseVirtualInputChildren2(InputsOnPreview, typee, DskColumn, null);
                    }
                }
            }
        }

        /// <summary>
        /// Gives every mapped source its starting column and state, taken from the default sources
        /// resolved to module ids. Main and InputA take A, Preview and InputB take B, InputC and
        /// InputD take C and D, and DSK1 to DSK4 take the overlays and start as NotActiveKeyOFF.
        /// Every other source gets column -2 and NotActive, and TryAdd keeps any existing entry.
        /// </summary>
        private void InitAllTypeSourcesActiveState()
        {
            GetDefaultSources(SimulatedInputData.SaveSourceAsInputName.No, out string DefSourceASource,
                                                                                                      out string DefSourceBSource,
                                                                                                      out string DefSourceCSource,
                                                                                                      out string DefSourceDSource,
                                                                                                      out string DefOvr1Source,
                                                                                                      out string DefOvr2Source,
                                                                                                      out string DefOvr3Source,
                                                                                                      out string DefOvr4Source);

            // Empty defaults stay null and do not match their slots below.
            int? iDefSourceASource = !string.IsNullOrEmpty(DefSourceASource) ? m_ColumnList.GetColumnByInternalSwitcherModuleId(DefSourceASource).ColumnIndex : null;
            int? iDefSourceBSource = !string.IsNullOrEmpty(DefSourceBSource) ? m_ColumnList.GetColumnByInternalSwitcherModuleId(DefSourceBSource).ColumnIndex : null;
            int? iDefSourceCSource = !string.IsNullOrEmpty(DefSourceCSource) ? m_ColumnList.GetColumnByInternalSwitcherModuleId(DefSourceCSource).ColumnIndex : null;
            int? iDefSourceDSource = !string.IsNullOrEmpty(DefSourceDSource) ? m_ColumnList.GetColumnByInternalSwitcherModuleId(DefSourceDSource).ColumnIndex : null;
            int? iDefOvr1Source = !string.IsNullOrEmpty(DefOvr1Source) ? m_ColumnList.GetColumnByInternalSwitcherModuleId(DefOvr1Source).ColumnIndex : null;
            int? iDefOvr2Source = !string.IsNullOrEmpty(DefOvr2Source) ? m_ColumnList.GetColumnByInternalSwitcherModuleId(DefOvr2Source).ColumnIndex : null;
            int? iDefOvr3Source = !string.IsNullOrEmpty(DefOvr3Source) ? m_ColumnList.GetColumnByInternalSwitcherModuleId(DefOvr3Source).ColumnIndex : null;
            int? iDefOvr4Source = !string.IsNullOrEmpty(DefOvr4Source) ? m_ColumnList.GetColumnByInternalSwitcherModuleId(DefOvr4Source).ColumnIndex : null;
            // Fallback column value for any source not matched by the slots below.
            int iDefFtbSource = -2;
            int sb = iDefFtbSource;

            var IsDskKey = false;
            ControlsHelper.EnumToList<eAllSwitcherSources>().ForEach(eass =>
            {
                if (eass != eAllSwitcherSources.None && eAllSwitcherSrcsMapped2eSwitcherSrcs.ContainsKey(eass))
                {
                    IsDskKey = false;
                    if ((iDefSourceASource.HasValue && eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.Main) || eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.InputA)
                    { sb = iDefSourceASource.Value; }
                    else if ((iDefSourceBSource.HasValue && eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.Preview) || eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.InputB) { sb = iDefSourceBSource.Value; }
                    else if (iDefSourceCSource.HasValue && eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.InputC) { sb = iDefSourceCSource.Value; }
                    else if (iDefSourceDSource.HasValue && eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.InputD) { sb = iDefSourceDSource.Value; }
                    else if (iDefOvr1Source.HasValue && eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.DSK1) { sb = iDefOvr1Source.Value; IsDskKey = true; }
                    else if (iDefOvr2Source.HasValue && eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.DSK2) { sb = iDefOvr2Source.Value; IsDskKey = true; }
                    else if (iDefOvr3Source.HasValue && eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.DSK3) { sb = iDefOvr3Source.Value; IsDskKey = true; }
                    else if (iDefOvr4Source.HasValue && eAllSwitcherSrcsMapped2eSwitcherSrcs[eass] == eSwitcherSources.DSK4) { sb = iDefOvr4Source.Value; IsDskKey = true; }
                    else { sb = iDefFtbSource; }

                    AllTypeSourcesActiveState.TryAdd(eass, new Pair<int, SourceActive>(sb.ToString().ToInteger(), IsDskKey ? SourceActive.NotActiveKeyOFF : SourceActive.NotActive));
                }
            });
        }
        /// <summary>
        /// Rebuilds states in a fixed order. Each source is reset (an ME's DSK slots to KeyON or
        /// KeyOFF from its T-bar, all others to NotActive, column kept), every column is reset to
        /// NotActive, the program set is applied, and the preview set is ORed on top. Preview comes
        /// last, so a column on both ends as ActiveOnMain | ActiveOnPreview.
        /// </summary>
        private void ProcessTheData()
        {
            int iVI;
            var IsVI = false;
            AllTypeSourcesActiveState.ForEach(kv =>
            {
                IsVI = dict_eSourceButtonRows_Mapped2_VIIndex.TryGetValue(kv.Key, out iVI);
                if (IsVI && (eAllSwitcherSrcsMapped2eSwitcherSrcs[kv.Key] == eSwitcherSources.DSK1 ||
                    eAllSwitcherSrcsMapped2eSwitcherSrcs[kv.Key] == eSwitcherSources.DSK2 ||
                    eAllSwitcherSrcsMapped2eSwitcherSrcs[kv.Key] == eSwitcherSources.DSK3 ||
                    eAllSwitcherSrcsMapped2eSwitcherSrcs[kv.Key] == eSwitcherSources.DSK4))
                {
                    var MEColumn = m_ColumnList.GetColumnBySwitcherInputNumber(iVI, SwitcherType.Simulated);
                    AllTypeSourcesActiveState[kv.Key].Second = IsDskKeyON(MEColumn, kv.Key) ? SourceActive.NotActiveKeyON : SourceActive.NotActiveKeyOFF;
                }
                else { kv.Value.Second = SourceActive.NotActive; }
            });

            // Per-column states are reset after the per-source reset and before program and
            // preview are applied.
            ClearAndFillAllInputsActiveState();

            InputsOnOutput.ForEach(kv =>
            {
                if (kv.Key != eAllSwitcherSources.None)
                {
                    // Program overrides the reset: the source takes the program column and
                    // ActiveOnMain, and so does the column.
                    AllTypeSourcesActiveState[kv.Key].Update(kv.Value, SourceActive.ActiveOnMain);
                    allInputsActiveState.AddOrUpdate(kv.Value, SourceActive.ActiveOnMain);
                }
            });

            InputsOnPreview.ForEach(kv =>
            {
                if (kv.Key != eAllSwitcherSources.None)
                {
                    // A source that already has a flag, such as ActiveOnMain or a key state, keeps
                    // it and gains ActiveOnPreview.
                    if (AllTypeSourcesActiveState[kv.Key].Second == SourceActive.NotActive) { AllTypeSourcesActiveState[kv.Key].Update(kv.Value, SourceActive.ActiveOnPreview); }
                    else { AllTypeSourcesActiveState[kv.Key].Update(kv.Value, AllTypeSourcesActiveState[kv.Key].Second | SourceActive.ActiveOnPreview); }

                    // This return ends only the current lambda call, skipping a column index that
                    // the table does not hold.
                    if (!allInputsActiveState.ContainsKey(kv.Value)) { return; }
                    // NotActive becomes ActiveOnPreview, ActiveOnMain becomes both, and any other
                    // state stays as it is.
                    if (allInputsActiveState[kv.Value] == SourceActive.NotActive) { allInputsActiveState[kv.Value] = SourceActive.ActiveOnPreview; }
                    else
                    {
                        if (allInputsActiveState[kv.Value] == SourceActive.ActiveOnMain) { allInputsActiveState[kv.Value] = SourceActive.ActiveOnMain | SourceActive.ActiveOnPreview; }
                    }
                }
            });
        }

        /// <summary>
        /// Turns per-column states into on-program flips since the last report. Columns whose state
        /// differs from the baseline count as on when ActiveOnMain is set, alone or with
        /// ActiveOnPreview, and all other columns count as off. Example: column 5 goes to
        /// ActiveOnMain after being reported off, giving {5: true}; when it returns to NotActive it
        /// matches the NotActive baseline, giving {5: false}.
        /// </summary>
        private Dictionary<int, bool> ProcessSourceOnOutputChanges(Dictionary<int, SourceActive> ActiveColumnSources)
        {
            if (ActiveColumnSources != null && ActiveColumnSources.Count != 0)
            {
                if (dictPrevActiveColumnSources != null && dictPrevActiveColumnSources.Count != 0)
                {
                    var Changed = new Dictionary<int, SourceActive>(ActiveColumnSources);
                    // The baseline is replaced only on a call with no difference from it, so while
                    // columns stay changed they are all compared with the same older baseline.
                    var diffPrev = dictPrevActiveColumnSources;
                    /*The diff of the current items (in Changed set) minus the items in the diffPrev*/
                    var blaa = Changed.Except(diffPrev).ToDictionary(kv => kv.Key, kv => kv.Value);
                    // Except compares key and state together, so blaa holds the columns that are
                    // new or whose state differs from the baseline.
                    if (blaa.Count() != 0)
                    {
                        var SourcesChanged = new Dictionary<int, bool>();
                        // Every column except RawDdr and Count gets a flag, matching the set
                        // seeded in Initialize. A column not in the difference is off, and one in
                        // the difference with a key-only state gets no flag and cannot flip.
                        m_ColumnList.Where(col => col.Type != ColumnType.RawDdr && col.Type != ColumnType.Count).ForEach(ddr =>
                        {
                            if (blaa.TryGetValue(ddr.ColumnIndex, out SourceActive value))
                            {
                                if (value == SourceActive.ActiveOnMain)
                                {
                                    SourcesChanged[ddr.ColumnIndex] = true;
                                }
                                else if (value == SourceActive.NotActive || value == SourceActive.ActiveOnPreview)
                                {
                                    SourcesChanged[ddr.ColumnIndex] = false;
                                }
                                else if (value == (SourceActive.ActiveOnMain | SourceActive.ActiveOnPreview))
                                {
                                    SourcesChanged[ddr.ColumnIndex] = true;
                                }
                            }
                            else
                            {
                                SourcesChanged[ddr.ColumnIndex] = false;
                            }
                        });
                        var changedSourcesDict = new Dictionary<int, bool>();
                        SourcesChanged.ForEach(ddr =>
                        {
                            // Indexes by each filtered column, relying on the same set of columns
                            // that Initialize seeded.
                            if (dictSourcesCameONoOFF[ddr.Key] != ddr.Value)
                            {
                                changedSourcesDict.Add(ddr.Key, ddr.Value);
                            }
                        });
                        // The full new flag set becomes the reference for the next flush.
                        dictSourcesCameONoOFF = new Dictionary<int, bool>(SourcesChanged);
                        return changedSourcesDict;
                    }
                }
                // Reached when the baseline was empty or nothing differed. The current states
                // become the new baseline, and no flips are reported.
                dictPrevActiveColumnSources = new Dictionary<int, SourceActive>(ActiveColumnSources);
            }
            return new Dictionary<int, bool>();
        }

        /// <summary>
        /// Ends a batch: clears the per-batch source sets and resets every column to NotActive. The
        /// per-source pairs in AllTypeSourcesActiveState are kept for the next batch.
        /// </summary>
        private void ClearOutData()
        {
            InputsChanged.Clear();
            InputsOnOutput.Clear();
            InputsOnPreview.Clear();
            SourcesOnOutputChanges.Clear();
            ClearAndFillAllInputsActiveState();
        }
        /// <summary>
        /// Covers every column in the list, including RawDdr and Count, unlike the on/off tables.
        /// </summary>
        private void ClearAndFillAllInputsActiveState()
        {
            m_ColumnList.ForEach(Col => { allInputsActiveState[Col.ColumnIndex] = SourceActive.NotActive; });
        }

        /*Main algorithm for traversal*/
        public bool TraverseVirtualInputChildren2(ConcurrentDictionary<eAllSwitcherSources, int> ListOfInputs,
                                                  eAllSwitcherSources eASS,
                                                  Column columnIndex,
                                                  List<int> PreviousProcessedVIs,
                                                  bool IsFXViewAUTOing = false)
        {
            // Depth-first walk. For a virtual-input column, or for Main when columnIndex is null,
            // it adds the A to D and DSK sources to ListOfInputs, keyed by that column's own
            // source types, and recurses into any that are virtual inputs. PreviousProcessedVIs
            // carries visited columns through the recursion, so a loop of virtual inputs ends;
            // Main is recorded as 0. A column that is not a virtual input returns true.
            if (PreviousProcessedVIs == null) { PreviousProcessedVIs = new List<int>(); }
            if ((columnIndex == null) || IsIndexVirtualInput(columnIndex, IsFXViewAUTOing))
            {
                PreviousProcessedVIs.Add(columnIndex == null ? 0 : columnIndex.ColumnIndex);

                var SimInpDataSource = default(SimulatedInputData);

                if (columnIndex != null)
                {
                    // Outgoing reads the column's own data, and Incoming reads its Twin.
                    SimInpDataSource = (XML_DIRECTION == xml_direction.Outgoing) ? columnIndex.SimInpData :
                                                                                   columnIndex.SimInpData.Twin;
                }
                else /*Main Columns2*/
                {
                    SimInpDataSource = (XML_DIRECTION == xml_direction.Outgoing) ? Switcher.AllSimulatedInputData[eSimInpDataType.Main] :
                                                                                   Switcher.AllSimulatedInputData[eSimInpDataType.Main].Twin;
                }

                // A missing data object or view model fails the walk, and the callers in
                // ProcessSourceChange then return early.
                if (SimInpDataSource != null && SimInpDataSource.SwitModel != null)
                {
                    var bIsDsk = SimInpDataSource.SwitcherPaneMode == SwitcherConfigurationMode.Dsk;
                    // A background transition is under way when the background T-bar position or
                    // speed is non-zero; in Dsk mode source B counts only then.
                    var IS_BKGG_TRANS = (SimInpDataSource.BKGDTBarPositionDbl.HasValue && SimInpDataSource.BKGDTBarPositionDbl.Value != 0) ||
                                                (SimInpDataSource.BKGDTBarSpeedDbl.HasValue && SimInpDataSource.BKGDTBarSpeedDbl.Value != 0);
                    // Sources shown by the pane: C needs at least 3 and D more than 3, so a count
                    // of 3 adds C but not D. When FTB is fully on for Main or for this column,
                    // nothing is added but the walk still returns true.
                    var SimSourcesCount = SimInpDataSource.SwitModel.TheSwitcherPaneData.SourcesCount;

                    /*Continue only while FTB is not fully on*/
                    if (FTBNotFoolyON(Switcher.AllSimulatedInputData[eSimInpDataType.Main]) && FTBNotFoolyON(SimInpDataSource))
                    {
                        /*Ignore MainSource A for BIG when Main Source A is equal to PreviewSource*/
                        /*MSA = Main source A; PSA = Preview source A;*/
                        /*MSA == PSA - Apparently switcher does that when you choose to swap the QUAD E2E to Main and at the same time
                         * Source on Main is set to the same as PreviewSource
                         * That is why need to ignore signal cand which comes from Incoming BIG
                         * Swap -> assign new prog to spare dsk -> make changes to spare dsk -> swap PVW and PGM -> SPARE NEW DSK is on Main
                         */
                        if (XML_DIRECTION == xml_direction.Outgoing && SimInpDataSource.SwitModel.IsSwapping &&
                            eASS == eAllSwitcherSources.Main && (AllTypeSourcesActiveState[eAllSwitcherSources.Main].First == AllTypeSourcesActiveState[eAllSwitcherSources.Preview].First))
                        {
                            return false;
                        }


                        /*Source A*/
                        {
                            string strData = string.Empty;
                            Column sourceAcolumn = null;

                            strData = SimInpDataSource.SourceASource;
                            if ((sourceAcolumn = m_ColumnList.GetColumnByInternalSwitcherModuleId(strData)) != null)
                            {
                                ListOfInputs.AddOrUpdate(SimInpDataSource.eSourceA, sourceAcolumn.ColumnIndex);
                                // Source A is always added when it resolves. While IsFXViewAUTOing
                                // is set, any unvisited column is followed, not only virtual
                                // inputs.
                                if ((sourceAcolumn.Type == ColumnType.VirtualInput || IsFXViewAUTOing) && !PreviousProcessedVIs.Contains(sourceAcolumn.ColumnIndex))
                                {
                                    TraverseVirtualInputChildren2(ListOfInputs, SimInpDataSource.eSourceA, sourceAcolumn, PreviousProcessedVIs, IsFXViewAUTOing);
                                }
                            }
                        }
                        /*Source B*/
                        {
                            string strData = string.Empty;
                            Column sourceBcolumn = null;

                            strData = SimInpDataSource.SourceBSource;
                            if ((sourceBcolumn = m_ColumnList.GetColumnByInternalSwitcherModuleId(strData)) != null)
                            {
                                // In Dsk mode source B counts only during a background transition.
                                if (!bIsDsk || (bIsDsk && IS_BKGG_TRANS))
                                {
                                    ListOfInputs.AddOrUpdate(SimInpDataSource.eSourceB, sourceBcolumn.ColumnIndex);

                                    // During an FX view AUTO a PREVIEW or ME_PREVIEW column is
                                    // followed too, and the flag passed down lets
                                    // IsIndexVirtualInput accept a Previews column.
                                    bool CondHandleVIAUTO = IsFXViewAUTOing && (sourceBcolumn.Id.FastEquals("PREVIEW") || sourceBcolumn.Id.FastEquals("ME_PREVIEW"));
                                    if ((sourceBcolumn.Type == ColumnType.VirtualInput || CondHandleVIAUTO) &&
                                        !PreviousProcessedVIs.Contains(sourceBcolumn.ColumnIndex))
                                    {
                                        TraverseVirtualInputChildren2(ListOfInputs, SimInpDataSource.eSourceB, sourceBcolumn, PreviousProcessedVIs, CondHandleVIAUTO);
                                    }
                                }
                            }
                        }
                        /*Source C*/
                        {
                            string strData = string.Empty;
                            Column sourceCcolumn = null;

                            strData = SimInpDataSource.SourceCSource;
                            // C and D are never read in Dsk mode.
                            if ((!bIsDsk) && (SimSourcesCount >= 3))
                            {
                                if ((sourceCcolumn = m_ColumnList.GetColumnByInternalSwitcherModuleId(strData)) != null)
                                {
                                    ListOfInputs.AddOrUpdate(SimInpDataSource.eSourceC, sourceCcolumn.ColumnIndex);
                                    // Unlike A and B, sources C and D and the keys are followed
                                    // only for true virtual inputs, and the AUTO flag is not
                                    // passed down.
                                    if ((sourceCcolumn.Type == ColumnType.VirtualInput) && !PreviousProcessedVIs.Contains(sourceCcolumn.ColumnIndex))
                                    {
                                        TraverseVirtualInputChildren2(ListOfInputs, SimInpDataSource.eSourceC, sourceCcolumn, PreviousProcessedVIs);
                                    }
                                }
                            }
                        }
                        /*Source D*/
                        {
                            string strData = string.Empty;
                            Column sourceDcolumn = null;

                            strData = SimInpDataSource.SourceDSource;
                            if ((!bIsDsk) && (SimSourcesCount > 3))
                            {
                                if ((sourceDcolumn = m_ColumnList.GetColumnByInternalSwitcherModuleId(strData)) != null)
                                {
                                    ListOfInputs.AddOrUpdate(SimInpDataSource.eSourceD, sourceDcolumn.ColumnIndex);
                                    if ((sourceDcolumn.Type == ColumnType.VirtualInput) && !PreviousProcessedVIs.Contains(sourceDcolumn.ColumnIndex))
                                    {
                                        TraverseVirtualInputChildren2(ListOfInputs, SimInpDataSource.eSourceD, sourceDcolumn, PreviousProcessedVIs);
                                    }
                                }
                            }
                        }
                        /*Dsk1*/
                        {
                            string strData = string.Empty;
                            Column sourceDsk1column = null;

                            strData = SimInpDataSource.DSK1Source;
                            // A key counts when its T-bar position or speed is non-zero, or when
                            // it is set to update with the transition.
                            bool bKeyON = SimInpDataSource.DSK1TBarPosition != 0 || SimInpDataSource.DSK1TBarSpeed != 0;
                            var bKeyON_WHILE_TRANS = SimInpDataSource.DSK1TBarUpdateWithTransition != 0;

                            // A key that is off is removed from ListOfInputs unless its column
                            // resolves and it is set to update with the transition. A key that is
                            // on but has an unresolved column is left as it was.
                            if ((sourceDsk1column = m_ColumnList.GetColumnByInternalSwitcherModuleId(strData)) != null &&
                                (bKeyON || bKeyON_WHILE_TRANS))
                            {
                                ListOfInputs.AddOrUpdate(SimInpDataSource.eDSK1Source, sourceDsk1column.ColumnIndex);
                                if ((sourceDsk1column.Type == ColumnType.VirtualInput) && !PreviousProcessedVIs.Contains(sourceDsk1column.ColumnIndex))
                                {
                                    TraverseVirtualInputChildren2(ListOfInputs, SimInpDataSource.eDSK1Source, sourceDsk1column, PreviousProcessedVIs);
                                }
                            }
                            else if (!bKeyON) { ListOfInputs.Remove(SimInpDataSource.eDSK1Source); }
                        }
                        /*Dsk2*/
                        {
                            string strData = string.Empty;
                            Column sourceDsk2column = null;

                            strData = SimInpDataSource.DSK2Source;
                            bool bKeyON = SimInpDataSource.DSK2TBarPosition != 0 || SimInpDataSource.DSK2TBarSpeed != 0;
                            var bKeyON_WHILE_TRANS = SimInpDataSource.DSK2TBarUpdateWithTransition != 0;

                            if ((sourceDsk2column = m_ColumnList.GetColumnByInternalSwitcherModuleId(strData)) != null &&
                                (bKeyON || bKeyON_WHILE_TRANS))
                            {
                                ListOfInputs.AddOrUpdate(SimInpDataSource.eDSK2Source, sourceDsk2column.ColumnIndex);
                                if ((sourceDsk2column.Type == ColumnType.VirtualInput) && !PreviousProcessedVIs.Contains(sourceDsk2column.ColumnIndex))
                                {
                                    TraverseVirtualInputChildren2(ListOfInputs, SimInpDataSource.eDSK2Source, sourceDsk2column, PreviousProcessedVIs);
                                }
                            }
                            else if (!bKeyON) { ListOfInputs.Remove(SimInpDataSource.eDSK2Source); }
                        }
                        // DSK3 is read only when the ME has at least 3 keys, and DSK4 only when it
                        // has more than 3.
                        if (Entities.Versioning.MENumDSKs >= 3)
                        {
                            /*Dsk3*/
                            {
                                string strData = string.Empty;
                                Column sourceDsk3column = null;

                                strData = SimInpDataSource.DSK3Source;
                                bool bKeyON = SimInpDataSource.DSK3TBarPosition != 0 || SimInpDataSource.DSK3TBarSpeed != 0;
                                var bKeyON_WHILE_TRANS = SimInpDataSource.DSK3TBarUpdateWithTransition != 0;

                                if ((sourceDsk3column = m_ColumnList.GetColumnByInternalSwitcherModuleId(strData)) != null &&
                                    (bKeyON || bKeyON_WHILE_TRANS))
                                {
                                    ListOfInputs.AddOrUpdate(SimInpDataSource.eDSK3Source, sourceDsk3column.ColumnIndex);
                                    if ((sourceDsk3column.Type == ColumnType.VirtualInput) && !PreviousProcessedVIs.Contains(sourceDsk3column.ColumnIndex))
                                    {
                                        TraverseVirtualInputChildren2(ListOfInputs, SimInpDataSource.eDSK3Source, sourceDsk3column, PreviousProcessedVIs);
                                    }
                                }
                                else if (!bKeyON) { ListOfInputs.Remove(SimInpDataSource.eDSK3Source); }
                            }
                        }
                        if (Entities.Versioning.MENumDSKs > 3)
                        {
                            /*Dsk4*/
                            {
                                string strData = string.Empty;
                                Column sourceDsk4column = null;

                                strData = SimInpDataSource.DSK4Source;
                                bool bKeyON = SimInpDataSource.DSK4TBarPosition != 0 || SimInpDataSource.DSK4TBarSpeed != 0;
                                var bKeyON_WHILE_TRANS = SimInpDataSource.DSK4TBarUpdateWithTransition != 0;

                                if ((sourceDsk4column = m_ColumnList.GetColumnByInternalSwitcherModuleId(strData)) != null &&
                                    (bKeyON || bKeyON_WHILE_TRANS))
                                {
                                    ListOfInputs.AddOrUpdate(SimInpDataSource.eDSK4Source, sourceDsk4column.ColumnIndex);
                                    if ((sourceDsk4column.Type == ColumnType.VirtualInput) && !PreviousProcessedVIs.Contains(sourceDsk4column.ColumnIndex))
                                    {
                                        TraverseVirtualInputChildren2(ListOfInputs, SimInpDataSource.eDSK4Source, sourceDsk4column, PreviousProcessedVIs);
                                    }
                                }
                                else if (!bKeyON) { ListOfInputs.Remove(SimInpDataSource.eDSK4Source); }
                            }
                        }
                    }
                }
                else { return false; }
            }
            // Reached for columns that are not virtual inputs and for completed walks, including
            // those that added nothing because FTB is fully on.
            return true;
        }

        /// <summary>
        /// Previews columns count only when IncludePreview is set, which the AUTO case of the walk
        /// uses.
        /// </summary>
        private bool IsIndexVirtualInput(Column columnIndex, bool IncludePreview = false)
        {
            return ((columnIndex != null) && (columnIndex.Type == ColumnType.VirtualInput ||
                                              (IncludePreview && columnIndex.Type == ColumnType.Previews)));
        }
        /// <summary>
        /// Handlers run synchronously on the thread running the flush and receive the stored
        /// snapshot object.
        /// </summary>
        protected virtual void OnInputChanged(InputChangedArgs e)
        {
            InputChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Writes only when the condition is true.
        /// </summary>
        private static void FDebugIf(bool condition, string message, string category = "WPF_IF")
        {
            if (condition)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(message, category);
            }
        }

        /// <summary>
        /// A null value is written as the text null.
        /// </summary>
        private static void FDebugIf(bool condition, object value, string category = "WPF_IF")
        {
            if (condition)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput((value == null ? "null" : value.ToString()), category);
            }
        }
    }
}
