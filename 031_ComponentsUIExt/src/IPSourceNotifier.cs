/*
 * Tracks which source each switcher input index carries and raises events as sources change. When
 * the input_redundancy setting is on, it also links physical inputs that carry the same source and
 * LUT, so the duplicates point at the lowest such index through VideoFromSource, and it clears
 * that link for black sources. Recalculation is triggered by SetSource, SourceIsChanging, LUT
 * changes observed from the LUT service and identify-source data changes. Every edit to
 * InputSettings, except the one in SourceIsChanging, sits inside a ChangeBlock and is repeated
 * until ChangedAndSync succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Services.InputService;
using Components.UI.Switcher;
using Framework.UI.Video;
using Framework.UI.Video.RemoteSource;

namespace Components.UI.Ext
{
    public sealed class IPSourceNotifier : INotifyPropertyChanged, ISourceNotifier, IObserver<ILutSource>
    {
        /// <summary>
        /// Read once when the type is initialized; when false, every redundancy step returns early,
        /// while SetSource still records sources and the events are still raised.
        /// </summary>
        private static readonly bool InputRedundancy = FrameWork.Versions.CLR.Access.Setting("/features/input_redundancy") == "true";

        private IPSourceService _service;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<SourceChangedEventArgs> NdiCapabilitiesChanged;
        public event EventHandler<SourceChangedEventArgs> BeforeSourceChanging;
        public event EventHandler<SourceChangedEventArgs> SourceChanged;

        /// <summary>
        /// Set only when redundancy is enabled, so it stays null otherwise.
        /// </summary>
        public IdentifySources IdentifySources { get; private set; }

        private static object lock_object;
        /// <summary>
        /// Runs once before the type is first used and sets every physical input's VideoFromSource
        /// to -1, leaving their LUTs as they are; the pass repeats until ChangedAndSync accepts the
        /// change block.
        /// </summary>
        static IPSourceNotifier()
        {
            lock_object = new object();
            lock (lock_object)
            {
                using (var cb = new RootViewModel.ChangeBlock(ColumnList.InputSettings))
                {
                    do
                    {
                        foreach (var pInput in ColumnList.InputSettings.PhysicalInputs)
                        {
                            // be aware to "not" clear user defined luts, as they may exist and wanted
                            pInput.VideoFromSource = -1;
                        }
                    } while (!ColumnList.InputSettings.ChangedAndSync(cb));
                }
            }
        }
        // Allow bypass by index, use cautious way
        private readonly SortedDictionary<int, ISourceBase> _ipsources = new();

        /// <summary>
        /// Without redundancy only the service is kept; with it, the notifier observes LUT changes
        /// and identify-source data changes so links can be recomputed.
        /// </summary>
        internal IPSourceNotifier(IPSourceService service, IdentifySources identify_sources)
        {
            _service = service;

            if (!InputRedundancy)
            {
                return;
            }

            IdentifySources = identify_sources;
            var lutSvc = ServiceResolver.ResolveService<ILutSourceService>();
            lutSvc?.AnyLutChanged.Subscribe(this); /* Needed for IPSourceX (continue used for relation mapping, by re-mapping again) */
            identify_sources.DataChanged += identify_sources_DataChanged;
        }

        // NOTE: It happens before we had set any data in RemoteSource (introducing a single redundancy identification is enough, which will be in InputSource event)
        private void identify_sources_DataChanged(object sender, EventArgs e)
        {
            if (!InputRedundancy)
            {
                return;
            }

            if (IdentifySources == null || IdentifySources.Sources == null || ColumnList.InputSettings == null || ColumnList.InputSettings.PhysicalInputs == null)
            {
                return; // fatal error
            }

            // Entries categorized as BlackVideo; every mapped input whose source URL equals one of
            // their URLs loses its VideoFromSource link.
            var blacks = IdentifySources.Sources
                .Where(x => x != null && x.SourceType == FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Types.source_category.BlackVideo)
                .ToArray();

            if (blacks == null)
            {
                return;
            }

            using (var cb = new RootViewModel.ChangeBlock(ColumnList.InputSettings))
            {
                do
                {
                    // Works on an array snapshot of the map, taken again on each retry of the
                    // change block.
                    var orig = _ipsources.ToArray();
                    for (int i = 0; i < orig.Length; ++i)
                    {
                        var ipsource = orig[i];

                        // Check what we have added as source is correct
                        var idx = ipsource.Key;

                        var src = ipsource.Value;

                        // dont allow out-of-bounds indexes
                        if (src == null || idx < 0 || idx >= ColumnList.InputSettings.PhysicalInputs.Count)
                        {
                            continue;
                        }

                        if (blacks.Any(x => x.URL == src.URL))
                        {
                            // Reset possible relation for black sources
                            ColumnList.InputSettings.PhysicalInputs[idx].VideoFromSource = -1;
                        }
                    }
                } while (!ColumnList.InputSettings.ChangedAndSync(cb));
            }
        }

        // Allow bypass by index, use cautious way
        public ISourceBase GetSourceOnSwitcher(int inputIndex)
        {
            // Returns null both for an index with no entry and for an index whose recorded source
            // is null.
            if (!_ipsources.ContainsKey(inputIndex))
            {
                return null;
            }
            return _ipsources[inputIndex];
        }

        /// <summary>
        /// Drops indexes outside 0..count-1, then groups the rest by the Id of their physical
        /// input's LUT; in each group the first index (mother) gets -1 and the others point at it.
        /// Example: list [2, 5, 7], inputs 2 and 7 sharing LUT Id A and 5 having B, gives 2 → -1, 7
        /// → 2, 5 → -1.
        /// </summary>
        private void UpdateVideoFromSource(List<int> list, int count)
        {
            /*  continuing on OnPhysicalInputLutChanged event for
                related IPSourceX lut change, fixed big delay time */
            var group_duplicate_lut = from index in list
                                      where index >= 0 && index < count
                                      group index by ColumnList.InputSettings.PhysicalInputs[index].Lut.Id into g
                                      select g;

            foreach (var g in group_duplicate_lut)
            {
                var mother = g.First();
                ColumnList.InputSettings.PhysicalInputs[mother].VideoFromSource = -1;
                if (g.Count() >= 2)
                {   // Duplication was found (at least to sources are same)
                    foreach (var gg in g.Skip(1))
                    {
                        ColumnList.InputSettings.PhysicalInputs[gg].VideoFromSource = mother;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on NDI and external-input models. A black source, by identify-source category
        /// or by the name black or silence in any case, just clears this input's link when the
        /// index is below count. Any other source collects every mapped index with the same
        /// URL:Name pair and regroups them by LUT.
        /// </summary>
        private void Deduplicate(ISourceBase src, int count, int inputIndex)
        {
            if (src == null || (src is not NDISourceModel && src is not ExternalInputModel))
            {
                return;
            }

            var urlAddr = IdentifySources.Sources
                .FirstOrDefault(x => x.URL == src.URL);

            if ((urlAddr != null &&
                    urlAddr.SourceType == FrameWork.Data.RemoteSource.identify_sources.Types.source_type.Types.source_category.BlackVideo) ||
                (string.Compare(src.Name, "black", ignoreCase: true) == 0 ||
                    string.Compare(src.Name, "silence", ignoreCase: true) == 0)) // legacy support
            {   // Black sources are virtual in nSwitch, dont expand sources

                // Callers have already rejected negative indexes, so only the upper bound is
                // checked here.
                if (inputIndex < count)
                {
                    ColumnList.InputSettings.PhysicalInputs[inputIndex].VideoFromSource = -1;
                }

                return;
            }

            // Mapping by address
            var sourceAddress = string.Format("{0}:{1}", src.URL, src.Name);
            // Example: inputs 1 and 4 both mapped to a source with URL u and Name n give
            // sourceAddress "u:n" and indexes [1, 4], so 1 → -1 and 4 → 1 when their LUT Ids
            // match.
            var indexes = _ipsources
                    .ToList()
                    .Where(x => x.Value != null && string.Format("{0}:{1}", x.Value.URL, x.Value.Name) == sourceAddress)
                    ?.Select(x => x.Key)?.ToList();

            // With no matching index every link stays as it was.
            if (indexes == null || indexes.Count()<1)
            {
                return;
            }

            UpdateVideoFromSource(indexes, count);
        }

        protected void OnPropertyChanged(string prop)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        internal void SourceIsChanging(ExternalInputSourceController input)
        {
            // Raised in every case, with a null source, before any redundancy check.
            BeforeSourceChanging?.Invoke(this, new SourceChangedEventArgs(input.SwitcherIn, null));

            if (!InputRedundancy || !_service.LoadCompleted || input.SwitcherIn < 0)
            {
                return;
            }

            // Inputs currently linked to the input about to change are regrouped among themselves
            // by LUT. Example: inputs 3 and 6 linked to 1 with the same LUT become 3 → -1 and 6 →
            // 3.
            var indexes = (from x in ColumnList.InputSettings.PhysicalInputs.Select((x, i) => new { Index = i, Value = x })
                           where x.Value.VideoFromSource == input.SwitcherIn
                           select x.Index).ToList();

            UpdateVideoFromSource(indexes, ColumnList.InputSettings.PhysicalInputs.Count);
        }

        internal void SetSource(ExternalInputSourceController input, ISourceBase source)
        {
            // Captured before the overwrite because the old source is deduplicated below.
            ISourceBase oldSource = _ipsources.ContainsKey(input.SwitcherIn) ? _ipsources[input.SwitcherIn] : null;
            _ipsources[input.SwitcherIn] = source;
            // Raised before the redundancy checks, so listeners see every change, including
            // negative indexes and non-IP inputs.
            SourceChanged?.Invoke(this, new SourceChangedEventArgs(input.SwitcherIn, source));

            if (!InputRedundancy)
            {
                return;
            }

            if (input.ModelType != ExternalInputSourceController.ModelTypes.IP_SOURCE)
            {
                return; // Only continue with tracking for IPSourceX Ndi sources
            }

            if (input.SwitcherIn < 0)
            {
                return; // No switcher input
            }

            var count = ColumnList.InputSettings.PhysicalInputs.Count;

            using (var cb = new RootViewModel.ChangeBlock(ColumnList.InputSettings))
            {
                do
                {
                    // First try to search new source address from old source, that input and old source may be faked, if new input is configuring, actually
                    if (oldSource != null)
                    {
                        // The map already holds the new source at this index, so the inputs that
                        // shared the old source are regrouped without this one.
                        Deduplicate(oldSource, count, input.SwitcherIn);
                    }

                    // The new source matches this index itself, so it joins any inputs already
                    // carrying the same URL:Name, or gets its link cleared when it is alone.
                    Deduplicate(source, count, input.SwitcherIn);

                } while (!ColumnList.InputSettings.ChangedAndSync(cb));
            }
        }

        internal void OnNdiCapabilitiesChanged(ExternalInputSourceController input, ISourceBase source)
        {
            // Forwards the capability change without touching the map or any links.
            NdiCapabilitiesChanged?.Invoke(this, new SourceChangedEventArgs(input.SwitcherIn, source));
        }

        /// <summary>
        /// Grouping is by LUT Id, so a LUT change can split or join groups; the input is found by
        /// reference and its mapped source is deduplicated again.
        /// </summary>
        private void OnPhysicalInputLutChanged(PhysicalInput physicalInput)
        {
            if (!InputRedundancy)
            {
                return;
            }
            // Get inputIndex based on changed "physicalInput"
            var inputIndex = ColumnList.InputSettings.PhysicalInputs
                .FindIndex(p => p == physicalInput);

            if (inputIndex < 0)
            {
                return;
            }

            // Get sourceBase based on physicalInputs matched index
            var sourceBase = _ipsources.ContainsKey(inputIndex) ? _ipsources[inputIndex] : null;
            if (sourceBase == null)
            {
                return;
            }

            var count = ColumnList.InputSettings.PhysicalInputs.Count;

            using (var cb = new RootViewModel.ChangeBlock(ColumnList.InputSettings))
            {
                do
                {
                    // recall each time, as a new match may be made
                    Deduplicate(sourceBase, count, inputIndex);

                } while (!ColumnList.InputSettings.ChangedAndSync(cb));
            }
        }

        /// <summary>
        /// Completion and errors from the LUT stream need no action; only OnNext drives
        /// recalculation.
        /// </summary>
        void IObserver<ILutSource>.OnCompleted() {/* Nothing */}
        void IObserver<ILutSource>.OnError(Exception error) { }
        void IObserver<ILutSource>.OnNext(ILutSource source)
        {
            if (source is not PhysicalInput input)
            {
                return; // We only support IPSourceX Input, as Luts now map vice versa
            }

            OnPhysicalInputLutChanged(input);
        }
    }
}
