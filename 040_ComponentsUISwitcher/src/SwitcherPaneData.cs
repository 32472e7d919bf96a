// The state of one switcher pane (its layer, simulated inputs, keyers, rows and presets).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using Components.UI.Controls;
using Components.UI.LiveSetControls;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls.Interfaces;
using Framework.UI;
using NeoSmart.AsyncLock;
using AsyncAutoResetEvent = Nito.AsyncEx.AsyncAutoResetEvent;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Everything a SwitcherViewModel and its views share about one pane. The view model fills it
    /// when it is built (layer names, keyers, simulated inputs, shortcut names) and the views read
    /// and set the working flags while presets load, save and switch.
    /// </summary>
    public class SwitcherPaneData
    {
        /// <summary>How a directional (one-way) keyer change is carried out.</summary>
        public enum Directionaltype
        {
            None,
            Take,
            Auto,
        }

        // The layer this pane drives.
        public eLayerPrefix SwitcherName { get; set; }
        public eSwitcherPaneType SwitcherPaneType { get; set; }
        public Stripe TheStripe { get; set; }
        public bool IsHCL100 { get; set; }
        public bool IsNX1440 { get; set; }
        public bool IsExpressMode { get; set; }
        public int iSimulatedInputNumber { get; set; }

        /// <summary>The layout the host shows this pane in (022 sets it through SetSwitcherView).</summary>
        public SwitcherViewType DaSwitcherViewType { get; set; }
        public SwitcherViewType TcsActivatedSwitcherViewType { get; set; }

        public void SetSwitcherView(SwitcherViewType switcherViewType)
        {
            DaSwitcherViewType = switcherViewType;
        }

        // The simulated input sent to the engine, its incoming twin and the follow inputs.
        public SimulatedInputData OutSimInpData { get; set; }
        public SimulatedInputData IncSimInpData { get; set; }
        public SimulatedInputData MEFollow { get; set; }

        // Rows, sources and keyers.
        public eAllSwitcherSources eSourceA { get; set; }
        public eAllSwitcherSources eSourceB { get; set; }
        public eAllSwitcherSources eSourceC { get; set; }
        public eAllSwitcherSources eSourceD { get; set; }
        public eAllSwitcherSources eDSK1Source { get; set; }
        public eAllSwitcherSources eDSK2Source { get; set; }
        public eAllSwitcherSources eDSK3Source { get; set; }
        public eAllSwitcherSources eDSK4Source { get; set; }
        public eDSK eDSK_BGKD { get; set; }
        public eDSK eDSK_DSK1 { get; set; }
        public eDSK eDSK_DSK2 { get; set; }
        public eDSK eDSK_DSK3 { get; set; }
        public eDSK eDSK_DSK4 { get; set; }
        public eDSK eDSK_FTB { get; set; }
        public int iBkgdIndex { get; set; }
        public int iFTBIndex { get; set; }
        public Pair<Column, Column> SourceASourceB { get; set; }
        public SwitcherRow SwitcherRowA { get; set; }
        public SwitcherRow SwitcherRowB { get; set; }
        public SwitcherRow SwitcherRowC { get; set; }
        public SwitcherRow SwitcherRowD { get; set; }
        public int MaxNumRows { get; set; }
        public int SourcesCount { get; set; }
        public int ActualSourcesCount { get; set; }
        public Dictionary<int, List<Switcher.SwitBtnPage>> SwitBtnRowsActivePage { get; set; }
        public List<DskModel> DSKs { get; set; }
        public List<LiveSetModel> LiveSet { get; set; }
        public List<RowOptionsModel> RowModels { get; set; }
        public EffectMixTogglerModel FXMIXModel { get; set; }
        public SwitcherConfigurationMode SwitcherPaneMode { get; set; }

        /// <summary>
        /// True while a preset is being pasted into the pane: its composition items then change
        /// as a whole and are not each saved back to their preset slot.
        /// </summary>
        public bool IsPresetPasting { get; set; }

        /// <summary>
        /// Whether the latest engine update moved the background T-bar (null until one is known);
        /// an auto that has started redraws the progress bars only when it did.
        /// </summary>
        public bool? bBKGDTBarPosChanged { get; set; }
        public List<string> SelectedDelegates { get; set; }
        public ConcurrentDictionary<string, (Directionaltype, bool, AsyncLock, AsyncAutoResetEvent)> DskDirectional { get; set; }
        public bool TBarManuallyGrabbed { get; set; }

        // Shortcut names of the keyers and the fade to black.
        public string BKGD_DSK_ShortCutName { get; set; }
        public string DSK1_DSK_ShortCutName { get; set; }
        public string DSK2_DSK_ShortCutName { get; set; }
        public string DSK3_DSK_ShortCutName { get; set; }
        public string DSK4_DSK_ShortCutName { get; set; }
        public string FTB_DSK_ShortCutName { get; set; }
        public string FTBShortcut { get; set; }
        public string FTBAuto { get; set; }
        public string FTBAutoReverse { get; set; }
        public string FTBAutoDirectional { get; set; }
        public string FTBTake { get; set; }
        public string FTBTakeDirectional { get; set; }
        public string LIVESET_ZOOM_DURATION { get; set; }

        // Presets, compositions and the working flags around them.
        public string SessionPath { get; set; }
        public string PresetFileName { get; set; }
        public string PresetNametag { get; set; }
        public string PresetDockPresetNames { get; set; }
        public Compositions Composition { get; set; }
        public ObservableCollection<CompDataItem> CompDataItems { get; set; }
        public Position_Value<double> CompSpeed { get; set; } = new Position_Value<double>(1.0);
        public bool CompSpeedApplyToDSKs { get; set; }
        public bool CompWithKeys { get; set; }
        /// <summary>The state of the pane's composition (kept by the Compositions object, when the pane has one).</summary>
        public CompositionEventArgs.CompositionAction CompActStatus
        {
            get { return Composition?.CompositionActinStatus ?? CompositionEventArgs.CompositionAction.None; }
            set
            {
                if (Composition != null)
                    Composition.CompositionActinStatus = value;
            }
        }
        public XElement SaveCurrentPresetState { get; set; }
        public XElement SaveCurrentPresetStateWithNames { get; set; }
        public Func<bool, XElement> SaveUIExtraInfo { get; set; }
        public Action<object> ResetToDefault { get; set; }
        public bool IsLoadingPreset { get; set; }
        public bool IsImportingPreset { get; set; }
        public bool IsExportingPreset { get; set; }
        public bool IsUndoPreset { get; set; }
        public bool IsModeChanging { get; set; }
        public bool IsPreVizPasting { get; set; }
        public bool bDragModeEnabled { get; set; }
        public bool bLoadingLiveSetFromPreset { get; set; }
        public bool ConnectedToSwitcherView { get; set; }
        public int PrevizSentFrom { get; set; } = -1;
        public int StartedSaveOnVirtualIndex { get; set; } = -1;
    }
}
