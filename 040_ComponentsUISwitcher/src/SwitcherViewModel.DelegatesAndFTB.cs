/*
 * Manages which of a switcher's key layers are "delegated", meaning selected to take part in
 * transitions. It also handles fade-to-black shortcut events, builds the effects XML page shared
 * by all switchers, and saves and loads composition memory presets.
 * ProcessTransitionDelegateChange toggles the delegation flags on the DskModel entries and
 * publishes them as a pipe-separated string through the "<SwitcherName>_delegate" shortcut state.
 * The getters read that state back and cache it in TheSwitcherPaneData.SelectedDelegates; every
 * access to that cache is guarded by the SelDelObj lock. Fade-to-black events are dispatched by
 * shortcut name to DSK_Auto or DSK_Take, with an optional direction looked up in DskDirectional.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls.Interfaces;
using Components.UI.VideoControls.PresetDock;
using Framework.UI;
using FrameWork.Versions.CLR;
using static Components.UI.Switcher.Entities.Versioning;

namespace Components.UI.Switcher
{
    /// <summary>
    /// View model exposing view state data and methods to manipulate Switcher view and ties switcher view state to switcher Control Surface
    /// </summary>
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel
    {
        #region Delegates
        /// <summary>
        /// Toggles delegation for the clicked layer. DSK entry 0 is the default or background layer
        /// and entries 1 to 4 are keyers. Entries 1 and 2 are always read, so DSKs must hold at
        /// least three items. Entries 3 and 4 are read only when the configured count reaches 3 or
        /// 4; otherwise they are null and count as not delegated.
        /// </summary>
        public void ProcessTransitionDelegateChange(object sender)
        {
            // The keyer count depends on whether this is the main switcher or an ME switcher.
            var desiredNumDSKs = (IsMain) ? MainNumDSKs : MENumDSKs;

            var DefaultDelegate = TheSwitcherPaneData.DSKs.ElementAt(0);
            var FirstDelegate = TheSwitcherPaneData.DSKs.ElementAt(1);
            var SecondDelegate = TheSwitcherPaneData.DSKs.ElementAt(2);
            var ThirdDelegate = desiredNumDSKs >= 3 ? TheSwitcherPaneData.DSKs.ElementAt(3) : null;
            var FourthDelegate = desiredNumDSKs >= 4 ? TheSwitcherPaneData.DSKs.ElementAt(4) : null;


            var Prog1IsDelegated = DefaultDelegate.IsDelegated;
            var Preview1IsDelegated = FirstDelegate.IsDelegated;
            var Preview2IsDelegated = SecondDelegate.IsDelegated;
            var Preview3IsDelegated = ThirdDelegate != null && ThirdDelegate.IsDelegated;
            var Preview4IsDelegated = FourthDelegate != null && FourthDelegate.IsDelegated;

            var DelegatedMeDSK = (DskModel)sender;
            // Reference equality tells whether the sender is the default layer itself.
            var IsDelegatingDefaultKey = DefaultDelegate == DelegatedMeDSK;

            var PreviewIsDelegated = Preview1IsDelegated || Preview2IsDelegated || Preview3IsDelegated || Preview4IsDelegated;

            // For the default layer: it toggles only when some keyer is also delegated, and a
            // half-delegated default is promoted to full. A fully delegated default with no keyers
            // stays as it is, so the selection can never become empty from this branch.
            if (IsDelegatingDefaultKey)
            {
                if (PreviewIsDelegated)
                {
                    // Because the sender is the default layer, this inverts its own flag. For
                    // example, default and dsk1 both delegated leaves only dsk1 delegated.
                    DefaultDelegate.IsDelegated = !DelegatedMeDSK.IsDelegated;
                }
                else if (DefaultDelegate.IsHalfDelegated) // from half to full
                {
                    DefaultDelegate.IsHalfDelegated = false;
                    DefaultDelegate.IsDelegated = true;
                }
            }
            else
            {
                // A keyer is toggled, then the keyer flags are re-read because one of them has
                // just changed.
                DelegatedMeDSK.IsDelegated = !DelegatedMeDSK.IsDelegated;
                Preview1IsDelegated = FirstDelegate.IsDelegated;
                Preview2IsDelegated = SecondDelegate.IsDelegated;
                Preview3IsDelegated = ThirdDelegate != null && ThirdDelegate.IsDelegated;
                Preview4IsDelegated = FourthDelegate != null && FourthDelegate.IsDelegated;

                // Any keyer toggle drops a half-delegated default before the emptiness check
                // below.
                if (DefaultDelegate.IsHalfDelegated)
                {
                    DefaultDelegate.IsHalfDelegated = false;
                    DefaultDelegate.IsDelegated = false;
                }
                PreviewIsDelegated = Preview1IsDelegated || Preview2IsDelegated || Preview3IsDelegated || Preview4IsDelegated;
                // Falls back to a half-delegated default when nothing remains. For example, with
                // only dsk2 delegated, toggling dsk2 off leaves no keyer delegated, so the default
                // becomes half-delegated and delegated.
                if (!PreviewIsDelegated && !DefaultDelegate.IsDelegated)
                {
                    DefaultDelegate.IsHalfDelegated = true;
                    DefaultDelegate.IsDelegated = true;
                }
            }

            // Builds the pipe string in DSK order. A layer whose LayerPrefix equals the switcher
            // name is written as LayerPrefix_ShortcutPrefix; any other layer is written as its
            // LayerPrefix alone. For example, with switcher name "S", a delegated default with
            // prefixes "S" and "p" plus a keyer with prefix "k1" yields "S_p|k1" once the trailing
            // pipe is trimmed.
            var sbTemp = new StringBuilder();
            TheSwitcherPaneData.DSKs.Where(@delegate => @delegate.IsDelegated).ForEach(Delegate => sbTemp.Append((Delegate.LayerPrefix == SwitcherName.ToString() ? Delegate.LayerPrefix + "_" + Delegate.ShortcutPrefix : Delegate.LayerPrefix.ToString())).Append('|'));

            // Publishing through the shortcut state is what GetSelectedDelegates and
            // GetPipedSelectedDelegates read back later.
            shortCuts.TriggerShortcut(SwitcherName + "_delegate", sbTemp.ToString().Trim('|'));
        }

        /// <summary>
        /// Returns the selected delegates as a | separated string
        /// </summary>
        /// <returns></returns>
        internal string GetSelectedDelegates()
        {
            // Returns whatever value the shortcut currently holds, cast to string, without
            // touching the cached list.
            return (string)shortCuts.GetState(SwitcherName + "_delegate");
        }

        /// <summary>
        /// Replaces the cached selection with the entries of a pipe-separated string. A null or
        /// empty input becomes the background shortcut name, so the list is never left empty. The
        /// C# lock is re-entrant, which allows GetPipedSelectedDelegates to call this while it
        /// already holds SelDelObj.
        /// </summary>
        internal void SetIndexedSelectedDelegates(string Delegates)
        {
            lock (SelDelObj)
            {
                if (String.IsNullOrEmpty(Delegates))
                    Delegates = TheSwitcherPaneData.BKGD_DSK_ShortCutName;

                if (TheSwitcherPaneData.SelectedDelegates == null || TheSwitcherPaneData.SelectedDelegates.Count == 0)
                {
                    // A fresh list is created only when none exists or it is empty. Otherwise the
                    // existing list is cleared and refilled in place, so holders of that list see
                    // the new entries.
                    TheSwitcherPaneData.SelectedDelegates = new List<string>(Delegates.Split('|'));
                return;
            }
            TheSwitcherPaneData.SelectedDelegates.Clear();
            TheSwitcherPaneData.SelectedDelegates.AddRange(Delegates.Split('|'));
            }
        }

        /// <summary>
        /// Returns the selected delegates as a | separated string
        /// </summary>
        /// <returns></returns>
        internal string GetPipedSelectedDelegates()
        {

            // The lock covers both the lazy fill and the join, so the joined string matches one
            // consistent list.
            lock (SelDelObj)
            {
                // On first use, or when the list is empty, the cache is filled from the published
                // shortcut state.
                if (TheSwitcherPaneData.SelectedDelegates == null || TheSwitcherPaneData.SelectedDelegates.Count == 0)
                {
                    var newDelString = (string)shortCuts.GetState(SwitcherName + "_delegate");
                    SetIndexedSelectedDelegates(newDelString);
                }

                var retval = string.Empty;

                // If joining throws, the list is rebuilt from the shortcut state. If that state is
                // also empty, the method returns an empty string.
                try
                {
                    retval = string.Join("|", TheSwitcherPaneData.SelectedDelegates);
                }
                catch
                {
                    var newDelString = (string)shortCuts.GetState(SwitcherName + "_delegate");
                    if (!string.IsNullOrEmpty(newDelString))
                    {
                        TheSwitcherPaneData.SelectedDelegates.Clear();
                        TheSwitcherPaneData.SelectedDelegates.AddRange(newDelString.Split('|'));
                        retval = newDelString;
                    }
                }

                return retval;
            }
        }

        internal string GetFirstSelectedTransDelegate()
        {

            // Returns the earliest entry, which follows DSK order from the published string, or ""
            // when nothing is cached.
            lock (SelDelObj)
            {
                if (TheSwitcherPaneData.SelectedDelegates == null || TheSwitcherPaneData.SelectedDelegates.Count == 0)
                {
                    return "";
                }
                return TheSwitcherPaneData.SelectedDelegates.First();
            }
        }

        internal string GetLastSelectedTransDelegate()
        {

            // Same as the previous method, but returns the last entry.
            lock (SelDelObj)
            {
                if (TheSwitcherPaneData.SelectedDelegates == null || TheSwitcherPaneData.SelectedDelegates.Count == 0)
                {
                    return "";
                }
                return TheSwitcherPaneData.SelectedDelegates.Last();
            }
        }

        /// <summary>
        /// Returns true iff only BKGD Delegate is selected
        /// </summary>
        /// <returns></returns>
        internal bool IsBKGDDelOnly()
        {
            // Exact equality, so this is true only when the background name is the sole entry.
            var val = GetPipedSelectedDelegates();
            return val is string @string && @string.Equals(TheSwitcherPaneData.BKGD_DSK_ShortCutName);
        }

        /// <summary>
        /// Returns true if BKGD Delegate is one of the selected one
        /// </summary>
        /// <returns></returns>
        internal bool IsBKGDDelSelected()
        {
            var val = GetPipedSelectedDelegates();
            // This is a substring test on the joined string, so it also matches when the
            // background name appears inside a longer entry.
            return val is string @string && @string.Contains(TheSwitcherPaneData.BKGD_DSK_ShortCutName);
        }

        /// <summary>
        /// Returns true iff the DSK Delegates are at Zero (or else, false if one of the Delegate T-Bar > 0)
        /// Returns null iff the current Delegate is BKGD
        /// </summary>
        internal bool? CheckIfActiveDSKDelegateTBarsAllAtZero()
        {
            // if any Delegate is BKGD -> return null

            bool? retval = null;

            // Any selection that includes the background layer yields null instead of a T-bar
            // verdict.
            var val = GetPipedSelectedDelegates();
            if (val is string str && str.Contains(TheSwitcherPaneData.BKGD_DSK_ShortCutName)) return retval;

            // Each entry is matched by the substrings "dsk1" to "dsk4", tested in that order. The
            // keyer's T-bar is read only when CheckAllTBarValues passes for iBkgdIndex plus the
            // keyer number; otherwise the value stays 0 and the entry counts as at zero. For
            // example, entries for dsk1 at 0 and dsk3 at 0.4 give false.
            retval = ((val as string)!.Split('|').ToList().TrueForAll
            (dsk =>
                {
                    double value = 0;
                    if (dsk.Contains("dsk1") && CheckAllTBarValues(TheSwitcherPaneData.iBkgdIndex + 1))
                        value = TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(1);
                    else if (dsk.Contains("dsk2") && CheckAllTBarValues(TheSwitcherPaneData.iBkgdIndex + 2))
                        value = TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(2);
                    else if (dsk.Contains("dsk3") && CheckAllTBarValues(TheSwitcherPaneData.iBkgdIndex + 3))
                        value = TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(3);
                    else if (dsk.Contains("dsk4") && CheckAllTBarValues(TheSwitcherPaneData.iBkgdIndex + 4))
                        value = TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(4);

                    // Exact comparison with zero, so any small positive position counts as moved.
                    return value == 0;
                }
            ));

            return retval;
        }

        #endregion Delegates

        #region LookAheadPreview
        public void ProcessLookAheadCurrentDelegate()
        {
        }
        #endregion LookAheadPreview

        #region Event Handling

        /// <summary>
        /// Ignores events with a blank name, then dispatches by comparing the name against the FTB
        /// shortcut names configured on the pane data.
        /// </summary>
        private void OnShortcutFTBChanged(object sender, ShortcutEventArgs e)
        {
            if (!e.ShortcutName.IsNOTNullOrEmptyOrEmptySpace())
                return;

            if (e.ShortcutName.Equals(TheSwitcherPaneData.FTBTakeDirectional))
            {
                // The event value must be a boxed bool here; the "ftb" target is combined with the
                // Take or Auto directional type.
                var directional = (bool)e.Value;
                DoDirectionalAsync(directional, "ftb", SwitcherPaneData.Directionaltype.Take);
            }
            else if (e.ShortcutName.Equals(TheSwitcherPaneData.FTBAutoDirectional))
            {
                var directional = (bool)e.Value;
                DoDirectionalAsync(directional, "ftb", SwitcherPaneData.Directionaltype.Auto);
            }
            else if (e.ShortcutName.Equals(TheSwitcherPaneData.FTBAuto))
            {
                // Chooses the modifier. The ftb_without_modifiers setting forces it on; otherwise
                // alt_modifier_only uses Alt in place of Shift; otherwise Shift is used.
                var shift = _cS.Shift;
                if (string.Equals(Access.Setting(@"/surface/ftb_without_modifiers"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    shift = true;
                }
                else if (string.Equals(Access.Setting(@"/surface/alt_modifier_only"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    shift = _cS.Alt;
                }
                // Together with the next line this reduces to shift or a non-zero FTB T-bar. Only
                // an unshifted press with the T-bar at 0 leaves tbar false.
                var shiftWithoutTBar = (shift && (TheSwitcherPaneData.IncSimInpData.FTBTBarPosition == 0)) ||
                    (!shift && (TheSwitcherPaneData.IncSimInpData.FTBTBarPosition != 0));
                var tbar = shiftWithoutTBar || (shift && (TheSwitcherPaneData.IncSimInpData.FTBTBarPosition != 0));

                Action action = () =>
                {
                    // The duration comes from the first DSK transition in Dsk mode, otherwise from
                    // the first LiveSet entry, so the relevant collection must be non-empty.
                    var dur = SwitcherPaneMode == SwitcherConfigurationMode.Dsk ?
                        this.TheSwitcherPaneData.DSKs.First().Transition.Speed :
                        this.TheSwitcherPaneData.LiveSet.First().TransitionSpeed;

                    var key = $"{TheSwitcherPaneData.SwitcherName}_ftb";
                    // The direction applies only when the "<SwitcherName>_ftb" entry exists and
                    // its type is not None; otherwise null is passed.
                    var ftbDir = (TheSwitcherPaneData.DskDirectional.ContainsKey(key) && TheSwitcherPaneData.DskDirectional[key].Item1 != SwitcherPaneData.Directionaltype.None) 
                        ? TheSwitcherPaneData.DskDirectional[key].Item2 : null as bool?;
                    // Fades to the column named "Black" at the FTB layer index.
                    DSK_Auto(eTransitionTypes.FadeToBlack, TheSwitcherPaneData.FTB_DSK_ShortCutName, this._columnList.GetColumnByName("Black").ColumnIndex, IsReverse: false, dur, TheSwitcherPaneData.iFTBIndex, ftbDir);
                };

                // Only events from the sender "external" are gated by the modifier and T-bar
                // check; all other senders run the fade at once.
                if (!string.IsNullOrEmpty(e.SenderName) && e.SenderName.Equals("external"))
                {
                    if (tbar)
                    {
                        action();
                    }
                    else
                    {
                        // Without the modifier, the shift indicators blink instead. After 3
                        // seconds the FTB blink is re-checked against the T-bar and the shift
                        // blink is turned off.
                        BlinkFTBShift(true);
                        Task.Delay(3000).ContinueWith(t => { BlinkFTBCheck(); BlinkFTBShift(false); });
                    }
                }
                else
                {
                    action();
                }
            }
            else if (e.ShortcutName.Equals(TheSwitcherPaneData.FTBTake))
            {
                // Cut to black: the direction is looked up in the same way as for Auto, and no
                // duration is needed.
                var key = $"{TheSwitcherPaneData.SwitcherName}_ftb";
                var ftbDir = (TheSwitcherPaneData.DskDirectional.ContainsKey(key) && TheSwitcherPaneData.DskDirectional[key].Item1 != SwitcherPaneData.Directionaltype.None)
                        ? TheSwitcherPaneData.DskDirectional[key].Item2 : null as bool?;
                DSK_Take(eTransitionTypes.FadeToBlack, TheSwitcherPaneData.FTB_DSK_ShortCutName, this._columnList.GetColumnByName("Black").ColumnIndex, TheSwitcherPaneData.iFTBIndex, ftbDir);
            }
            else if (e.ShortcutName.Equals(TheSwitcherPaneData.FTBAutoReverse))
            {
                // Reverse auto uses the same duration and direction rules as the forward fade,
                // with IsReverse set.
                var dur = SwitcherPaneMode == SwitcherConfigurationMode.Dsk ?
                    this.TheSwitcherPaneData.DSKs.First().Transition.Speed :
                    this.TheSwitcherPaneData.LiveSet.First().TransitionSpeed;
                var key = $"{TheSwitcherPaneData.SwitcherName}_ftb";
                var ftbDir = (TheSwitcherPaneData.DskDirectional.ContainsKey(key) && TheSwitcherPaneData.DskDirectional[key].Item1 != SwitcherPaneData.Directionaltype.None)
                        ? TheSwitcherPaneData.DskDirectional[key].Item2 : null as bool?;
                DSK_Auto(eTransitionTypes.FadeToBlack, TheSwitcherPaneData.FTB_DSK_ShortCutName, this._columnList.GetColumnByName("Black").ColumnIndex, IsReverse: true, dur, TheSwitcherPaneData.iFTBIndex, ftbDir);
            }
            else if (e.ShortcutName.Equals(TheSwitcherPaneData.LIVESET_ZOOM_DURATION))
            {
                // The duration must arrive as a boxed double, and it changes a running fade only
                // in LiveSet mode.
                if (e.Value != null)
                {
                    if (e.Value is double duration)
                    {
                        if (SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
                            ChangeFTBSpeedWhileAUTOing(duration);
                    }
                }
            }
        }

        /// <summary>
        /// Sets this switcher's FTB blink state after a 333 ms delay, on a continuation that is not
        /// awaited.
        /// </summary>
        private void BlinkFTB(bool Pulse)
        {
            Task.Delay(333).ContinueWith
                (x =>
                {
                    var pulse = Pulse;
                    shortCuts.SetState($"{ShortcutPrefix}_ftb_blink", pulse);
                }
                );
        }

        private void BlinkFTBCheck()
        {
            // Turns the FTB blink on only while the FTB T-bar is off zero; this method never turns
            // it off.
            if (TheSwitcherPaneData.IncSimInpData.FTBTBarPosition != 0)
            {
                BlinkFTB(true); //flash back on
            }
        }
        /// <summary>
        /// After 333 ms, sets one pulse value on a fixed set of shift and FTB blink states across
        /// several surfaces, plus this switcher's own states.
        /// </summary>
        private void BlinkFTBShift(bool Pulse)
        {
            Task.Delay(333).ContinueWith
                (x =>
                {
                    var pulse = Pulse;
                    shortCuts.SetState($"gemini_shift_blink", pulse);
                    shortCuts.SetState($"{ShortcutPrefix}_shift_blink", pulse);

                    shortCuts.SetState($"main_shift_blink", pulse);
                    shortCuts.SetState($"swit45_ftb_blink", pulse);
                    shortCuts.SetState($"minics_ftb_blink", pulse);
                    shortCuts.SetState($"{ShortcutPrefix}_ftb_blink", pulse);
                    shortCuts.SetState($"swit45_shift_blink", pulse);
                    shortCuts.SetState($"minics_shift_blink", pulse);
                }
                );
        }
        private void OnFrmBfrChanged(FrmBfrChangedEventArgs e)
        {
            // Raises the event with a null sender.
            FrmBfrChanged?.Invoke(null, e);
        }
        #endregion Event Handling

        #region Preset Load / Save utility methods

        /// <summary>
        /// Rebuilds the "switcher_ui_effects" page from every switcher model plus the PreViz model,
        /// but only after all switcher presets have loaded. In each model's saved DSK state,
        /// element 0 describes the background bin and each later element describes a dsk or key
        /// bin.
        /// </summary>
        internal void UpdateEffectBingPage()
        {
            if (!Switcher.bLoadedAllSwitcherPreset) return;
            var swichers = new XElement("switcher_ui_effects");
            var switcherList = new List<SwitcherViewModel>();
            // A new list is used, so adding the PreViz model does not change the shared switcher
            // list.
            switcherList.AddRange(Switcher.ListOfTheSwitcherViewModels);
            switcherList.Add(Switcher.PREVIZSwitcherVIewModel);
            foreach (var switModel in switcherList)
            {
                // A missing model, such as an absent PreViz model, is skipped.
                if (switModel == null) continue;

                var bins = switModel.GetDSKsSavedState(GetDSKStateFrom.UpateWebPage);
                var swit = new XElement("switcher", new XAttribute("name", switModel.SwitcherName));
                bins.Elements().Select((x, i) => new { x, i }).ForEach(bin =>
                {
                    if (bin.i == 0)
                    {
                        var xeBinParent = new XElement("effect_bin");
                        swit.Add(xeBinParent);
                        // The main switcher's background bin always lists cut and fade as effect1
                        // and effect2, then its presets from effect3 onward. For example, two
                        // presets become effect3 and effect4, and a preset whose path ends in
                        // "\Transitions\" is shown as Fade.
                        if (switModel.IsMain)
                        {
                            var effect = "cut";
                            xeBinParent.Add(new XElement("effect1", new XAttribute("effect", effect)));
                            effect = "fade";
                            xeBinParent.Add(new XElement("effect2", new XAttribute("effect", effect)));

                            if (bin.x.Element("presets") != null && bin.x.Element("presets").Elements("preset").Count() > 0)
                            {
                                bin.x.Element("presets").Elements("preset").Select((x, i) => new { preset = x, i }).ForEach(Bin =>
                                xeBinParent.Add(new XElement("effect" + (Bin.i + 3), new XAttribute("effect", Bin.preset.Attribute("path").Value.EndsWith(@"\Transitions\") ? $"Fade" : Bin.preset.Attribute("path").Value)))
                                );
                            }
                        }
                        else // keyer
                        {
                            // Keyer background bins name each effect by the preset's own Index,
                            // and a missing filename is written as an empty string.
                            foreach (var preset in switModel.TheSwitcherPaneData.FXMIXModel.CompPresets)
                            {
                                var effect = preset.Filename ?? string.Empty;
                                xeBinParent.Add(new XElement("effect" + (preset.Index).ToString(), new XAttribute("effect", effect)));
                            }
                        }

                        var dataItems = switModel.TheSwitcherPaneData.CompDataItems;
                        if (dataItems != null && dataItems.Count > 0)
                        {
                            var xeCompBinParent = new XElement("comp_bins");
                            swit.Add(xeCompBinParent);
                            // Each comp bin reports its pending status as new, updated or deleted,
                            // then is reset to Nada, so each change is published only once.
                            switModel.TheSwitcherPaneData.CompDataItems.ForEach(compbin =>
                            {
                                xeCompBinParent.Add(new XElement("compbin",
                                              new XAttribute("name", compbin.Alias),
                                              new XAttribute("thumbnail", compbin.ThumbnailFile),
                                              new XAttribute("action", compbin.Status == CompDataItem.CompItemStatus.New ? "new" :
                                              compbin.Status == CompDataItem.CompItemStatus.Updated ? "updated" : compbin.Status == CompDataItem.CompItemStatus.Deleted ? "deleted" : string.Empty)));
                                compbin.Status = CompDataItem.CompItemStatus.Nada;
                            });
                        }
                    }
                    else
                    {
                        var xeBinParent = new XElement("effect_bin");
                        // Later bins are wrapped in "dsk" on the main switcher and "key"
                        // elsewhere.
                        swit.Add(new XElement(switModel.IsMain ? "dsk" : "key", xeBinParent));
                        // Cut and fade are added only when the bin has presets, so an empty bin
                        // yields an empty effect_bin.
                        if (bin.x.Element("presets") != null && bin.x.Element("presets").Elements("preset").Count() > 0)
                        {
                            string effect = "cut";
                            xeBinParent.Add(new XElement("effect1", new XAttribute("effect", effect)));
                            effect = "fade";
                            xeBinParent.Add(new XElement("effect2", new XAttribute("effect", effect)));
                            bin.x.Element("presets").Elements("preset").Select((x, i) => new { preset = x, i }).ForEach(Bin =>
                            {
                                // A preset path ending in "\Overlays\" is shown as Fade; any other
                                // path is shown as written.
                                xeBinParent.Add(new XElement("effect" + (Bin.i + 3), new XAttribute("effect", Bin.preset.Attribute("path").Value.EndsWith(@"\Overlays\") ? $"Fade" : Bin.preset.Attribute("path").Value)));
                            });
                        }
                    }
                });
                swichers.Add(swit);
            }

            Switcher.pgDic.UpdatePage("switcher_ui_effects", swichers.ToString());
        }

        public void CreatePresetFileAndSerialize(IsNewPreset newPreset, SimulatedInputData.SaveSourceAsInputName SaveAsInputName = SimulatedInputData.SaveSourceAsInputName.No)
        {
            // Directory.Exists is false for an ordinary file path, so an existing file is
            // recreated, and File.Create truncates it before SaveSession writes the session.
            if (TheSwitcherPaneData.PresetFileName.IsNOTNullOrEmptyOrEmptySpace() && !Directory.Exists(TheSwitcherPaneData.PresetFileName))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(TheSwitcherPaneData.PresetFileName));
                using (File.Create(TheSwitcherPaneData.PresetFileName)) { }
            }
            SaveSession(IsNewPreset.Yes, SaveAsInputName, null);
        }

        private void SetPresetFileName(int iPreset, string Name)
        {
            // Builds the path as session directory, then presets, the name, and Preset plus the
            // number. For example, 3 and "main" give presets\main\Preset3.preset.
            var filePath = SessionHandler.GetSessionHandler().GetDirectory() + "presets\\" + Name + "\\Preset" + iPreset + ".preset";
            // The stored name is assigned only when the path actually differs.
            if (!TheSwitcherPaneData.PresetFileName.Equals(filePath))
            {
                TheSwitcherPaneData.PresetFileName = filePath;
            }
        }
        #endregion Preset Load / Save utility methods

        #region Deferment Save To Preset
        internal void DeferSaveToPreset()
        {
            // The save is skipped until all presets have loaded and while a PreViz transfer is
            // being prepared, sent or taken, so those steps do not write presets.
            if (Switcher.bLoadedAllSwitcherPreset && !(IsPreparingToSendPreViz || IsSendingToPreViz || IsTakingFromPreViz))
                DeferSaveToPresetAction(100);
        }
        private void DeferSaveToPresetAction(double time)
        {
            // Schedules the shared deferred save action after the given number of milliseconds.
            _deferSaveToPresetAction.Defer(TimeSpan.FromMilliseconds(time));
        }
        #endregion Deferment Save To Preset

        #region CompMemPreset

        /// <summary>
        /// Saves the composition state, then updates the matching comp bin item only when the
        /// preset index falls within CompDataItems.
        /// </summary>
        private void OnCompMemPresetSave(object sender, MemPresetEventArgs e)
        {
            var comp = e.MemPreset;

            SaveToCompMemPreset(comp);

            if (comp.Index < TheSwitcherPaneData.CompDataItems.Count)
            {
                var compbin = TheSwitcherPaneData.CompDataItems[comp.Index];
                if (compbin != null)
                    SaveToCompBinItem(compbin);
            }
        }


        private void SaveToCompMemPreset(MemPreset memPreset)
        {
            // Writes a snapshot of the current state to the preset's XML file, deleting any old
            // file first or creating its directory.
            var xmlFilename = memPreset.SavedXmlFilename;
            var compIndex = memPreset.Index.ToString();
            var bufferMain = SaveCurrentStateToPreset(SimulatedInputData.SaveSourceAsInputName.No, false, true);

            try
            {
                if (Directory.Exists(Path.GetDirectoryName(xmlFilename)))
                {
                    File.Delete(xmlFilename);
                }
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(xmlFilename));
                }
                var xdoc = new XDocument(bufferMain); xdoc.Save(xmlFilename);
            }
            catch (Exception)
            {
                // A failed write is reported as a notification. The thumbnail and the save_comp
                // listeners below still run.
                NotificationSystem.Instance.AddMessage($@"MemPreset failed to save to: {xmlFilename}", false, false);
            }
            CreateMemPresetThumbnail(memPreset);
            // Listeners receive the switcher prefix and the slot index.
            shortCuts.ReferCommandToStateListeners("save_comp", new Dictionary<string, string> { { "switcher", ShortcutPrefix }, { "index", compIndex } });
        }

        /// <summary>
        /// Loads the composition when its file exists and is non-empty; otherwise the current state
        /// is saved into that slot instead.
        /// </summary>
        private void OnCompMemPresetLoad(object sender, MemPresetEventArgs e)
        {
            var comp = e.MemPreset;
            var xmlFilename = comp.SavedXmlFilename;
            var compIndex = comp.Index.ToString();
            if (comp != null && File.Exists(xmlFilename) && new FileInfo(xmlFilename).Length != 0)
            {
                Composition.LetTheGamesBegin(xmlFilename);
                shortCuts.ReferCommandToStateListeners("load_comp", new Dictionary<string, string> { { "switcher", ShortcutPrefix }, { "index", compIndex } });
            }
            else
            {
                OnCompMemPresetSave(null, e);
            }
        }
        private void OnCompMemPresetDefault(object sender, MemPresetEventArgs e){}
        #endregion CompMemPreset
    }
}
