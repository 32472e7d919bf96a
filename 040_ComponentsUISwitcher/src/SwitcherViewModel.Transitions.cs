// SwitcherViewModel's AUTO states, t-bar lighting and directions, and the ISwitcherPane contract, which its other pieces and its hosts call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls.Interfaces;
using FrameWork.Versions.Base.CLR;
using Components.UI.Switcher.Models;

namespace Components.UI.Switcher
{
    public sealed partial class SwitcherViewModel
    {
        /// <summary>What made the keyers follow (or stop following) the background transition.</summary>
        public enum eUpstreamModeOriginatingFrom
        {
            Take_Start,
            AutoCompleted,
            BGKDSnappedBackToTop,
        }

        /// <summary>The switcher rows by position.</summary>
        public enum Row
        {
            A,
            B,
            C,
            D,
        }

        /// <summary>The sources of a simulated input by position.</summary>
        public enum SimulatedInputIDs
        {
            Source_A,
            Source_B,
            Source_C,
            Source_D,
        }

        /// <summary>Set once per take while the keyers are prepared for a Ross-mode take.</summary>
        private bool m_RossModeAlreadyStarted;

        private readonly Dictionary<string, bool> _autoStates = new Dictionary<string, bool>();

        private static Color _tbarColorMax = Color.FromRgb(0, 90, 0);
        private static Color _tbarColorMin = Color.FromRgb(0, 6, 0);

        #region AUTO states

        private static string AutoStateKey(string layer, eTransitionTypes type)
        {
            // Background transitions have one state per pane, whatever layer name is given.
            return type == eTransitionTypes.BKGD ? "BKGD" : type + "|" + layer;
        }

        /// <summary>Whether the AUTO of a keyer (or the background) is running, as last set.</summary>
        internal bool GetAUTOState(string layer, eTransitionTypes type)
        {
            return _autoStates.TryGetValue(AutoStateKey(layer, type), out bool running) && running;
        }

        /// <summary>Records the AUTO state and shows it on the surfaces through the "_auto" shortcut state.</summary>
        internal void SetAUTOState(string layer, eTransitionTypes type, bool running)
        {
            _autoStates[AutoStateKey(layer, type)] = running;
            string name = type == eTransitionTypes.BKGD ? TheSwitcherPaneData.BKGD_DSK_ShortCutName : $"{SwitcherName}_{layer}";
            if (!string.IsNullOrEmpty(name))
                shortCuts.SetState(name + "_auto", running);
        }

        internal void SetBKGDAUTOState(bool running)
        {
            SetAUTOState(string.Empty, eTransitionTypes.BKGD, running);
            TheSwitcherPaneData.OutSimInpData.WasBKGDAUTOing = running;
        }

        /// <summary>
        /// Called by a view after the background auto has ended (its speed fell to 0) and the
        /// view has redrawn its buttons: an AUTO still marked as running while the engine no
        /// longer runs one is cleared, and the rows' button states and colour groups are
        /// refreshed. While the engine still reports an auto, nothing changes.
        /// </summary>
        internal void VerifyAutoCompletion()
        {
            SimulatedInputData inc = TheSwitcherPaneData?.IncSimInpData;
            if (inc == null || inc.IsBKGDAUTOing)
                return;
            if (GetAUTOState(string.Empty, eTransitionTypes.BKGD) || GetAUTOState(string.Empty, eTransitionTypes.Background))
            {
                SetBKGDAUTOState(false);
                SetAUTOState(string.Empty, eTransitionTypes.Background, false);
            }
            UpdateSwitBtnStateAndColorGrp(0);
            UpdateSwitBtnStateAndColorGrp(1);
        }

        #endregion

        #region T-bar helpers

        /// <summary>The t-bar colours of the product: the colour at the end of the travel and at the start.</summary>
        private static void SetupTBarColours(ProductType productType)
        {
            _tbarColorMax = Color.FromRgb(0, 90, 0);
            _tbarColorMin = Color.FromRgb(0, 6, 0);
        }

        /// <summary>
        /// Lights a surface t-bar (tbar1, tbar2 or a strip) by the position of the bar it drives:
        /// the colour goes from the start colour to the end colour, on a perceptual curve, and is
        /// published as "0xRRGGBB" in the "&lt;tbar&gt;-colors" state.
        /// </summary>
        public static void SetTbarLighting(string tbarName, string delegates, double position, int meIndex)
        {
            if (string.IsNullOrEmpty(tbarName))
                return;
            double clamped = Math.Max(0.0, Math.Min(1.0, Math.Abs(position)));
            float scale = (float)Math.Pow(clamped, 2.35);
            Color color = (_tbarColorMax - _tbarColorMin) * scale + _tbarColorMin;
            string data = string.Format("0x{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(tbarName + "-colors", data);
        }

        /// <summary>
        /// Which way a keyer's bar runs: forward from the start, backward from the end, and, from
        /// the middle, forward on a take and stopped (null) otherwise. A reversed bar (its
        /// "_direction" state is 1) runs the other way.
        /// </summary>
        private bool? FigureOutDirectionForDSK(TBarDirection direction, string shortcutName, bool isTake)
        {
            bool? forward;
            switch (direction)
            {
                case TBarDirection.AT_TOP:
                case TBarDirection.GOING_UP:
                    forward = false;
                    break;
                case TBarDirection.HELD_IN_MIDDLE:
                    forward = isTake ? true : (bool?)null;
                    break;
                default:
                    forward = true;
                    break;
            }
            return IsReversedBar(shortcutName) && forward.HasValue ? !forward : forward;
        }

        private bool? FigureOutDirectionForDSK(double position, string shortcutName, bool isTake)
        {
            TBarDirection direction = position <= 0.0 ? TBarDirection.AT_BOTTOM : position >= 1.0 ? TBarDirection.AT_TOP : TBarDirection.HELD_IN_MIDDLE;
            return FigureOutDirectionForDSK(direction, shortcutName, isTake);
        }

        private bool IsReversedBar(string shortcutName)
        {
            object state = shortCuts.GetState(shortcutName + "_direction");
            return state is int reversed && reversed == 1;
        }

        private static bool IsDoubleInfinity(double value) => double.IsInfinity(value);

        /// <summary>The background bar has reached the end of its travel.</summary>
        private bool CheckIfBKGDTBarAtBottom(double tbarPosition)
        {
            return tbarPosition >= 1.0;
        }

        /// <summary>A cut taken with the background bar off zero: the bar goes back to zero in the same batch.</summary>
        private void PerformTBarAtZeroAndBKGDTake()
        {
            SwitcherOutXmlMsg.BeginChanges();
            TheSwitcherPaneData.OutSimInpData.BKGDTBarPositionDbl = 0.0;
            BKGD_Take(eTransitionTypes.BKGD, TheSwitcherPaneData.BKGD_DSK_ShortCutName, null);
            SwitcherOutXmlMsg.FinishChanges();
        }

        #endregion

        #region Rows

        private bool VerifyListOfSwitcherRows(int index)
        {
            return ListOfSwitcherRows != null && index >= 0 && index < ListOfSwitcherRows.Count && ListOfSwitcherRows[index] != null;
        }

        /// <summary>Puts a column on the preview (B) row; unless only the background is meant, the look-ahead preview follows.</summary>
        internal void TriggerSwitcherButton(Column column, bool IsBackgroundOnly = false)
        {
            if (column == null)
                return;
            SwitcherOutXmlMsg.BeginChanges();
            TheSwitcherPaneData.OutSimInpData.SourceBSource = column.SwitcherModuleId;
            if (!IsBackgroundOnly)
                TheSwitcherPaneData.OutSimInpData.SetupLookAheadPreview();
            SwitcherOutXmlMsg.FinishChanges();
            UpdateSwitBtnStateAndColorGrp((int)Row.B);
        }

        /// <summary>The compact row: the named input is cut straight to program.</summary>
        private void OnShortcutCompactRow(object sender, ShortcutEventArgs e)
        {
            if (!(e?.Value is string name) || string.IsNullOrEmpty(name))
                return;
            Column column = _columnList.GetColumnByName(name) ?? _columnList.GetColumnById(name);
            if (column == null)
                return;
            TriggerSwitcherButton(column, true);
            BKGD_Take(eTransitionTypes.BKGD, TheSwitcherPaneData.BKGD_DSK_ShortCutName, null);
        }

        #endregion

        /// <summary>Loads this pane's preset saved in the session (see SaveSession), marked as coming from the given place.</summary>
        internal void LoadSession(LoadSwitcherXml from)
        {
            LoadSwitcherXml previous = LoadSwitcherXmlStatus;
            LoadSwitcherXmlStatus = from;
            try
            {
                XElement saved = RetrieveSessionXml();
                if (saved != null && saved.HasElements && saved.Elements().First().Name.LocalName.Equals("preset"))
                    LoadSession(saved.Elements().First());
            }
            finally
            {
                LoadSwitcherXmlStatus = previous;
            }
        }

        private void OnTCHDExit(object sender, EventArgs e)
        {
            ExitingSoSaveCurrentState();
        }

        private static void LetTheWorldKnowMyProblems(string message, string source, PriorityLevel priority)
        {
            NotificationSystem.Instance.AddMessage($"{source}: {message}", priority);
        }

        #region ISwitcherPane

        private DskModel BackgroundDskModel => TheSwitcherPaneData.DSKs?.FirstOrDefault();

        /// <summary>The pane mixes its background (it is not showing a live set).</summary>
        public bool MixMode => SwitcherPaneMode != SwitcherConfigurationMode.LiveSet;

        public string[] TransitionPresets => BackgroundDskModel?.CompPresets?.Select(preset => preset.Alias).ToArray() ?? new string[0];

        public int SelectedTransitionIndex => BackgroundDskModel?.PresetIndex ?? -1;

        public void SetAutoPlayTransition(int transitionIndex)
        {
            DskModel background = BackgroundDskModel;
            if (background != null && transitionIndex >= 0)
                background.PresetIndex = transitionIndex;
        }

        public void SetRowA(string sourceForPreview)
        {
            Column column = _columnList.GetColumnById(sourceForPreview) ?? _columnList.GetColumnByName(sourceForPreview);
            if (column == null)
                return;
            SwitcherOutXmlMsg.BeginChanges();
            TheSwitcherPaneData.OutSimInpData.SourceASource = column.SwitcherModuleId;
            SwitcherOutXmlMsg.FinishChanges();
            UpdateSwitBtnStateAndColorGrp((int)Row.A);
        }

        public void SetRowB(string sourceForPreview)
        {
            TriggerSwitcherButtonBRow(sourceForPreview);
        }

        /// <summary>Puts the source on preview (when given) and takes it: a cut, or an AUTO at the background's speed.</summary>
        public void DoAutoPlay(string sourceForPreview = "", bool cut = false, Action done = null)
        {
            if (!string.IsNullOrEmpty(sourceForPreview))
                SetRowB(sourceForPreview);
            DskModel background = BackgroundDskModel;
            if (cut || background == null)
            {
                BKGD_Take(eTransitionTypes.BKGD, TheSwitcherPaneData.BKGD_DSK_ShortCutName, null);
            }
            else
            {
                double speed = background.Transition.Speed;
                BKGD_Auto(eTransitionTypes.BKGD, TheSwitcherPaneData.SwitcherName.ToString(), background.TBar.IsReverse, background.Transition.Reverse,
                          speed == 0 ? double.PositiveInfinity : 1.0 / speed, null, speed);
            }
            done?.Invoke();
        }

        public double TBarPosition { get; set; }

        public double TBarSpeed => TheSwitcherPaneData.IncSimInpData?.BKGDTBarSpeedDbl ?? 0.0;

        public bool BackgroundTransitionIsTaking => TheSwitcherPaneData.IncSimInpData?.IsBKGDAUTOing == true;

        public double BackgroundTransitionSpeed => BackgroundDskModel?.Transition.Speed ?? 0.0;

        public int ColumnIndexOnProgramRow => ColumnIndexOfModule(TheSwitcherPaneData.IncSimInpData?.SourceASource);

        public int ColumnIndexOnPreviewRow => ColumnIndexOfModule(TheSwitcherPaneData.IncSimInpData?.SourceBSource);

        private int ColumnIndexOfModule(string moduleId)
        {
            if (string.IsNullOrEmpty(moduleId))
                return -1;
            return _columnList.GetColumnByInternalSwitcherModuleId(moduleId)?.ColumnIndex ?? -1;
        }

        /// <summary>The column of this pane's simulated input; -1 for the main pane.</summary>
        public int SwitcherPaneColumnIndex => TheSwitcherPaneData.OutSimInpData?.TheeColumn?.ColumnIndex ?? -1;

        public bool IsMainTBarMoving => TheSwitcherPaneData.IncSimInpData != null
                                        && (TheSwitcherPaneData.IncSimInpData.IsBKGDAUTOing || TheSwitcherPaneData.IncSimInpData.IsBKGDTBARing);

        public bool IsMainTBarAtTop => TBarPosition == 0.0;

        /// <summary>Watchers hear the pane's property changes, among them TBarPosition and TBarSpeed.</summary>
        public void AddMainTBarStatusWatcher(PropertyChangedEventHandler watcher)
        {
            PropertyChanged += watcher;
        }

        public void RemoveMainTBarStatusWatcher(PropertyChangedEventHandler watcher)
        {
            PropertyChanged -= watcher;
        }

        #endregion
    }
}
