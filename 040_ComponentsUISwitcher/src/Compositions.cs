// A pane's compositions (comp bins): which rows and keyers take part, and the running composition.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Components.UI.Switcher
{
    /// <summary>
    /// A composition is a saved pane state that is applied as a move: the sources and keyers
    /// that take part go to their saved positioning at the pane's comp speed. The state runs
    /// Start (the comp bin is being edited), AutoStarted (a composition is being applied),
    /// AutoComplete and back to None; Abort cancels an edit.
    /// </summary>
    public class Compositions
    {
        private readonly SwitcherViewModel _switcherViewModel;
        private readonly Dictionary<int, bool> _rowApplyToComp = new Dictionary<int, bool>();
        private readonly Dictionary<int, bool> _dskApplyToComp = new Dictionary<int, bool>();
        private int _applyCount;

        public Compositions(SwitcherViewModel switcherViewModel)
        {
            _switcherViewModel = switcherViewModel;
        }

        public event EventHandler OpenCompBinChanged;

        public event EventHandler CloseCompBinChanged;

        public event EventHandler<CompBinItemUpdateRequestEventArgs> CompBinItemUpdateRequestChanged;

        public CompositionEventArgs.CompositionAction CompositionActinStatus { get; set; }

        public bool IsCompositionActive => CompositionActinStatus == CompositionEventArgs.CompositionAction.Start
                                        || CompositionActinStatus == CompositionEventArgs.CompositionAction.AutoStarted;

        /// <summary>The pane state when the edit began, with column ids and with module ids.</summary>
        public XElement SaveCurrentPresetState { get; set; }

        public XElement SaveCurrentPresetStateWithNames { get; set; }

        public void OnOpenCompBinChanged() => OpenCompBinChanged?.Invoke(this, EventArgs.Empty);

        public void OnCloseCompBinChanged() => CloseCompBinChanged?.Invoke(this, EventArgs.Empty);

        public void OnCompBinItemUpdateRequestChanged(CompBinItemUpdateRequestEventArgs e) => CompBinItemUpdateRequestChanged?.Invoke(this, e);

        public void CompStart() => CompositionActinStatus = CompositionEventArgs.CompositionAction.Start;

        public void CompAbort() => CompositionActinStatus = CompositionEventArgs.CompositionAction.Abort;

        public void ResetStatus() => CompositionActinStatus = CompositionEventArgs.CompositionAction.None;

        /// <summary>Rows (1-based) and keyers take part in compositions unless they were taken out.</summary>
        public bool GetRowApplyToComp(int rowIndex) => !_rowApplyToComp.TryGetValue(rowIndex, out bool apply) || apply;

        public void SetRowApplyToComp(int rowIndex, bool apply) => _rowApplyToComp[rowIndex] = apply;

        public bool GetDskApplyToComp(int dskIndex) => !_dskApplyToComp.TryGetValue(dskIndex, out bool apply) || apply;

        public void SetDskApplyToComp(int dskIndex, bool apply) => _dskApplyToComp[dskIndex] = apply;

        /// <summary>Applies the composition saved in a preset file.</summary>
        public void LetTheGamesBegin(string xmlFilename)
        {
            if (string.IsNullOrEmpty(xmlFilename) || !File.Exists(xmlFilename))
                return;
            Apply(XElement.Load(xmlFilename), false);
        }

        /// <summary>Applies a comp bin; with doCut it is applied at once.</summary>
        public void LetTheGamesBegin(CompDataItem compDataItem, bool doCut)
        {
            XElement preset = compDataItem?.LoadXmlFromPreset();
            if (preset != null)
                Apply(preset, doCut);
        }

        private void Apply(XElement preset, bool doCut)
        {
            CompositionActinStatus = doCut ? CompositionEventArgs.CompositionAction.None : CompositionEventArgs.CompositionAction.AutoStarted;
            int applyNumber = ++_applyCount;
            SwitcherOutXmlMsg.BeginChanges();
            try
            {
                _switcherViewModel.DeSerialization(preset, true);
            }
            finally
            {
                SwitcherOutXmlMsg.FinishChanges();
            }
            if (doCut)
            {
                CompositionActinStatus = CompositionEventArgs.CompositionAction.Finished;
                return;
            }
            // The move runs in the engine for the comp speed; the composition is complete then,
            // unless a later one has started.
            double seconds = Math.Max(0.0, _switcherViewModel.TheSwitcherPaneData.CompSpeed?.Value ?? 0.0);
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ =>
            {
                if (applyNumber == _applyCount && CompositionActinStatus == CompositionEventArgs.CompositionAction.AutoStarted)
                    CompositionActinStatus = CompositionEventArgs.CompositionAction.AutoComplete;
            });
        }

        /// <summary>A keyer's bar reached an end while a composition was applied: the composition has finished.</summary>
        public void TBarChanged(eDSK dsk, double position)
        {
            if ((CompositionActinStatus == CompositionEventArgs.CompositionAction.AutoStarted || CompositionActinStatus == CompositionEventArgs.CompositionAction.AutoComplete)
                && (position <= 0.0 || position >= 1.0))
                CompositionActinStatus = CompositionEventArgs.CompositionAction.Finished;
        }
    }
}
