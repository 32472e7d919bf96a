/*
 * Manages a switcher pane's composition bins and the memory presets that mirror them, where each
 * bin or preset is a thumbnail PNG plus an XML state file on disk. InitCompDataItems builds the
 * bin collection and hooks each bin's property changes to preset mirroring, shortcut state, macro
 * notification and deferred saves. Shortcut handlers turn one-based bin numbers into zero-based
 * indexes and route to SelectCompBinItem, SaveToCompBinItem, SaveToCompMemPreset or Clear. Saving
 * a memory preset writes session XML under m_PresetLock and exports the bin files into a
 * per-preset subfolder, while bins lock their own LockMe. The load, save, delete and rename paths
 * do nothing until Switcher.bLoadedAllSwitcherPreset is set, and the shortcut versions also need
 * CompBinDumbnailCounter.IsCounterAtZERO.
 */
using System;
using Components.UI.Controls;
using Components.UI.Services.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Shortcuts;
using System.Linq;
using Components.UI.VideoControls;
using Components.UI.VideoControls.PresetDock;
using static Components.UI.Controls.ControlsHelper;
using static Framework.UI.NetUtilities;
using Framework.UI.Video.Switcher.Thumbnail;
using Thumbnail = Framework.UI.Video.Switcher.Thumbnail.Thumbnail;
using Components.UI.VideoControls.Interfaces;
using System.IO;
using System.Xml.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Text;
using FrameWork.Win32Utilities;
using System.Xml;
using System.Collections.Generic;
using Framework.UI;


namespace Components.UI.Switcher
{
    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel
    {

        #region Private & Internal

        #region Methods



        #region Comp-Pane-Specific

        #region Comp-Bins

        /// <summary>
        /// Handles change events raised by a composition memory preset. A Delete removes the
        /// preset's files and clears the bin at the same position, and a ChangedDisplayName copies
        /// the preset's name into that bin's Alias. The preset's Index is used directly as the
        /// collection position, and an Index past the end of CompDataItems is ignored. Any other
        /// change type does nothing.
        /// </summary>
        private void MemCompPresetChanged(object sender, MemPresetChangedEventArgs e)
        {
            if (e.MemPresetChangeType == MemPresetChangeType.Delete)
            {
                // The sender is cast with as, so an event from anything other than a MemPreset
                // gives null and is skipped.
                MemPreset memPreset = sender as MemPreset;
                if (memPreset != null)
                {
                    // The files are deleted before the range check, so they go even when no bin
                    // sits at that position.
                    DeleteCompMemPreset(memPreset);
                    if (memPreset.Index < TheSwitcherPaneData.CompDataItems.Count)
                    {
                        CompDataItem compDataItem = TheSwitcherPaneData.CompDataItems[memPreset.Index];
                        if (compDataItem != null)
                            compDataItem.Clear();
                    }
                }
            }
            else if (e.MemPresetChangeType == MemPresetChangeType.ChangedDisplayName)
            {
                MemPreset memPreset = sender as MemPreset;
                if (memPreset != null)
                    if (memPreset.Index < TheSwitcherPaneData.CompDataItems.Count)
                    {
                        CompDataItem compDataItem = TheSwitcherPaneData.CompDataItems[memPreset.Index];
                        if (compDataItem != null)
                            compDataItem.Alias = memPreset.DisplayName;
                    }
            }
        }

        /// <summary>
        /// Builds the path without extension from the session directory, "presets\\", the switcher
        /// name plus "_compisotab", and "Preset" plus the Index; for Index 3 it ends in
        /// ...\presets\&lt;name&gt;_compisotab\Preset3, and then Preset3.xml and Preset3.png are
        /// removed. The session directory string is joined by plain concatenation, so it must end
        /// with a separator for the folder to be found. If the folder does not exist nothing is
        /// deleted and no thumbnails are refreshed.
        /// </summary>
        void DeleteCompMemPreset(MemPreset MemoryPreset)
        {
            String FileNameWOExt = Path.Combine(Components.UI.Config.SessionHandler.GetSessionHandler().GetDirectory() + "presets\\" + this.SwitcherName.ToString()+"_compisotab", "Preset" + MemoryPreset.Index.ToString());
            if (!String.IsNullOrEmpty(FileNameWOExt) && Directory.Exists(Path.GetDirectoryName(FileNameWOExt)))
            {
                var xmlFilename = FileNameWOExt + ".xml";
                var pngFilename = FileNameWOExt + ".png";
                if (File.Exists(xmlFilename))
                    File.Delete(xmlFilename);
                if (File.Exists(pngFilename))
                    File.Delete(pngFilename);
                // After a deletion every preset in the model refreshes its thumbnail, not only the
                // one that was deleted.
                _CompMemPresetModel.MemPresets.ForEach(memPreset =>
                {
                    memPreset.RefreshThumbnail(false);
                });
            }
        }

        /// <summary>
        /// Takes a video snapshot into the preset's thumbnail file, replacing any existing file.
        /// The main pane snapshots Program with input -1, and other panes snapshot EMEM at the
        /// pane's simulated input number. The thumbnail is refreshed only when the completion
        /// callback runs, marshalled through InvokeIfNecessary in case it arrives on another
        /// thread.
        /// </summary>
        internal void CreateMemPresetThumbnail(MemPreset memPreset)
        {
            TeeManager.SingletonInstance.TakeSnapshot(IsMain ? Thumbnail.VideoSourceType.Program : Thumbnail.VideoSourceType.EMEM,
                IsMain ? -1 : (int)TheSwitcherPaneData.iSimulatedInputNumber, memPreset.SavedThumbFilename,
                 size: null, compressionLvL: 90, forceImageSource: true, deleteExistingFile: true, completion: (thumb, d, e, f) =>
                 {
                     InvokeIfNecessary(() =>
                     {
                         memPreset.RefreshThumbnail(false);
                     });
                 });
        }

        /// <summary>
        /// Writes the state XML first and then starts the thumbnail snapshot, which finishes
        /// asynchronously after this handler returns.
        /// </summary>
        internal void OnMemPresetSave(object sender, MemPresetEventArgs e)
        {
            MemPreset memPreset = e.MemPreset;
            SaveToSessionAndMaybeToMemPreset(memPreset, SwitcherViewModel.IsNewPreset.No);
            CreateMemPresetThumbnail(memPreset);
        }

        /// <summary>
        /// Serializes the current session and stores it in the given preset. Nothing is written
        /// while _ignoreSaveToPreset is set or while a preset load or a mode change is in progress,
        /// so state in the middle of those operations is not saved. m_PresetLock serializes
        /// concurrent saves. Exceptions are swallowed and logged, and in that case
        /// StartedSaveOnVirtualIndex keeps its old value because the reset sits inside the try.
        /// </summary>
        internal void SaveToSessionAndMaybeToMemPreset(MemPreset memPreset, IsNewPreset inp = IsNewPreset.No)
        {
            if (_ignoreSaveToPreset || TheSwitcherPaneData.IsLoadingPreset || TheSwitcherPaneData.IsModeChanging)
                return;

            lock (m_PresetLock)
            {

                try
                {

                    // The session is saved even when memPreset is null; only the preset-specific
                    // steps below depend on it.
                    var xePreset = SaveSession(inp, SimulatedInputData.SaveSourceAsInputName.Yes, null);
                    if (memPreset != null)
                    {

                        memPreset.SaveXmlToPreset(xePreset);
                        //set comp bins too
                        if (inp == IsNewPreset.No)
                            SaveCompBinItemsForMemPreset(memPreset.Index);
                        // OnPresetChanged is raised only once the switcher has finished loading,
                        // outside an ME tab index change, and when the undo/redo flag is not set.
                        if (Switcher.bFinishedLoading && !SwitcherViewModel.IsMETabIndexChanging && !SwitcherViewModel.UndoRedoIgnoreIncDefSave)
                            OnPresetChanged();
                    }
                    // The undo/redo flag is one-shot: any save that gets this far clears it,
                    // whether or not a preset was passed.
                    if (SwitcherViewModel.UndoRedoIgnoreIncDefSave)
                        SwitcherViewModel.UndoRedoIgnoreIncDefSave = false;

                    TheSwitcherPaneData.StartedSaveOnVirtualIndex = -1;
                }
                catch
                {
                    Utilities.FrameworkDebugOutput("Could not save Switcher Preset", "UI");
                }
            }
        }

        /// <summary>
        /// Mirrors every bin of svmTarget into svmTarget's own composition memory presets; the
        /// current instance is not read. Bins are numbered from 1 and presets from 0, so bin Index
        /// 1 goes to MemPresets[0]. A missing or empty source file causes the matching preset file
        /// to be deleted, so the preset ends up as empty as the bin. Errors are logged per bin and
        /// the loop continues with the next one.
        /// </summary>
        internal void CopyCompBinItemsToCompMemPresets(SwitcherViewModel svmTarget)
        {
            foreach (CompDataItem compBin in svmTarget.TheSwitcherPaneData.CompDataItems)
            {
                if (compBin != null)
                {
                    int iMemPresetIndex = compBin.Index - 1;
                    if (svmTarget.CompMemPresetModel != null && iMemPresetIndex < svmTarget.CompMemPresetModel.MemPresets.Count)
                    {
                        MemPreset ppTarget = svmTarget.CompMemPresetModel.MemPresets[iMemPresetIndex];
                        if (ppTarget != null)
                        {
                            try
                            {
                                // The thumbnail and the XML are handled independently, so a bin
                                // with only one of the two files produces a preset with only that
                                // file.
                                if (!String.IsNullOrEmpty(compBin.SavedThumbFilename) && File.Exists(compBin.SavedThumbFilename))
                                {
                                    if (!Directory.Exists(Path.GetDirectoryName(ppTarget.SavedThumbFilename)))
                                        Directory.CreateDirectory(Path.GetDirectoryName(ppTarget.SavedThumbFilename));
                                    File.Copy(compBin.SavedThumbFilename, ppTarget.SavedThumbFilename, true);
                                }
                                else
                                {
                                    if (File.Exists(ppTarget.SavedThumbFilename))
                                        File.Delete(ppTarget.SavedThumbFilename);
                                }

                                if (!String.IsNullOrEmpty(compBin.SavedXmlFilename) && File.Exists(compBin.SavedXmlFilename))
                                {
                                    if (!Directory.Exists(Path.GetDirectoryName(ppTarget.SavedXmlFilename)))
                                        Directory.CreateDirectory(Path.GetDirectoryName(ppTarget.SavedXmlFilename));
                                    File.Copy(compBin.SavedXmlFilename, ppTarget.SavedXmlFilename, true);
                                }
                                else
                                {
                                    if (File.Exists(ppTarget.SavedXmlFilename))
                                        File.Delete(ppTarget.SavedXmlFilename);
                                }
                                // The thumbnail is refreshed only after both files have been
                                // copied or deleted.
                                ppTarget.RefreshThumbnail(false);
                            }
                            catch (Exception x)
                            {
                                Utilities.FrameworkDebugOutput(x.Message, "Copy.Comps.Error");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On the first call it creates the bins; on later calls it resynchronizes the existing
        /// bins with the files on disk. CompSpeed is created only if it is null, starting at 1 for
        /// a Dsk pane and 10.0 otherwise. The bin count is iCompBinNumColumns times
        /// iCompBinNumRows, with Index running from 1; for example 4 columns by 2 rows gives 8 bins
        /// with Index 1 to 8.
        /// </summary>
        internal void InitCompDataItems()
        {
            if (TheSwitcherPaneData.CompDataItems == null)
            {
                if (TheSwitcherPaneData.CompSpeed == null)
                    this.TheSwitcherPaneData.CompSpeed = new Position_Value<double>(SwitcherPaneMode == SwitcherConfigurationMode.Dsk ? 1 : 10.0);
                string Name = SwitcherName.ToString();

                TheSwitcherPaneData.CompDataItems = new System.Collections.ObjectModel.ObservableCollection<CompDataItem>();
                // Each new bin is created with clear, configure and selection animation turned
                // off, and then has its files checked and its change handler attached.
                Enumerable.Range(1, iCompBinNumColumns * iCompBinNumRows).ForEach(compDataItemIndex =>
                {
                    TheSwitcherPaneData.CompDataItems.Add(new CompDataItem(Name)
                    {
                        Index = compDataItemIndex,
                        HasClear = false,
                        HasConfigure = false,
                        AnimateSelection = false
                    });

                    // This runs before the file checks below, which read the same
                    // SavedThumbFilename.
                    TheCompBinsConvertJPG2PNG(TheSwitcherPaneData.CompDataItems.Last().SavedThumbFilename);

                    // A bin counts as filled only if both its thumbnail and its XML exist and are
                    // longer than zero bytes; a zero-length file is treated as missing.
                    if (File.Exists(TheSwitcherPaneData.CompDataItems.Last().SavedThumbFilename) && new FileInfo(TheSwitcherPaneData.CompDataItems.Last().SavedThumbFilename)?.Length > 0 &&
                        File.Exists(TheSwitcherPaneData.CompDataItems.Last().SavedXmlFilename) && new FileInfo(TheSwitcherPaneData.CompDataItems.Last().SavedXmlFilename)?.Length > 0)
                    {
                        TheSwitcherPaneData.CompDataItems.Last().Status = CompDataItem.CompItemStatus.New;
                        TheSwitcherPaneData.CompDataItems.Last().ThumbnailFile = TheSwitcherPaneData.CompDataItems.Last().SavedThumbFilename;
                        TheSwitcherPaneData.CompDataItems.Last().Filename = TheSwitcherPaneData.CompDataItems.Last().SavedXmlFilename;
                    }


                    // The handler ignores all changes until every switcher preset has loaded and
                    // while a preset paste is in progress. It reacts only to the property names
                    // "Update", "Alias" and "Clear".
                    TheSwitcherPaneData.CompDataItems.Last().PropertyChanged += (s, e) =>
                    {
                        if (Switcher.bLoadedAllSwitcherPreset && !TheSwitcherPaneData.IsPresetPasting)
                        {

                            var cdi = (CompDataItem)s;
                            // An "Update" is forwarded to the composition as an update request
                            // when a composition exists, and nothing else is done.
                            if (e.PropertyName.Equals("Update"))
                            {
                                if (TheSwitcherPaneData.Composition != null)
                                    TheSwitcherPaneData.Composition.OnCompBinItemUpdateRequestChanged(new CompBinItemUpdateRequestEventArgs(cdi));

                                return;
                            }
                            // An "Alias" change is copied to the memory preset at Index - 1 and
                            // then triggers a deferred preset save and a deferred page update 250
                            // ms later.
                            if (e.PropertyName.Equals("Alias"))
                            {
                                if (Switcher.bLoadedAllSwitcherPreset && _CompMemPresetModel != null && cdi.Index - 1 < _CompMemPresetModel.MemPresets.Count)
                                {
                                    MemPreset mp = _CompMemPresetModel.MemPresets[cdi.Index - 1];
                                    if (mp != null)
                                        mp.DisplayName = cdi.Alias;
                                }
                                DeferSaveToPreset();
                                _deferUpdatingFXBingPage.Defer(TimeSpan.FromMilliseconds(250));
                                return;
                            }
                            // A "Clear" outside a preset load or PreViz transfer notifies the
                            // macro with the one-based bin number, notifies state listeners with
                            // the zero-based index, and deletes the matching preset's files. For
                            // bin 3, listeners get index "2" and the state value ends in
                            // "|Preset3". UpdateEffectBingPage runs in every case.
                            if (e.PropertyName.Equals("Clear"))
                            {
                                if (!TheSwitcherPaneData.IsLoadingPreset && !IsSendingToPreViz && !IsTakingFromPreViz && !IsPreparingToSendPreViz)
                                {
                                    ShortcutEventArgs seadc = new ShortcutEventArgs() { ShortcutName = this.ShortcutPrefix + "_delete_compbin", Value = cdi.Index };
                                    shortCuts.SendShortcutToMacro(this.ShortcutPrefix + "_delete_compbin", seadc);
                                    int iClearIndex = (cdi.Index - 1);
                                    shortCuts.ReferCommandToStateListeners("clear_comp", new Dictionary<string, string>() { { "switcher", this.ShortcutPrefix }, { "index", iClearIndex.ToString() } });
                                    if (_CompMemPresetModel != null && iClearIndex < _CompMemPresetModel.MemPresets.Count)
                                    {
                                        MemPreset mp = _CompMemPresetModel.MemPresets[iClearIndex];
                                        if (mp != null)
                                        {
                                            DeleteCompMemPreset(mp);
                                            // The millisecond timestamp prefix makes each state
                                            // value distinct, even when the same bin is cleared
                                            // twice.
                                            string propertyValue = $"{System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff")}|Preset{iClearIndex + 1}";
                                            shortCuts.SetState(this.ShortcutPrefix + "_delete_compbin", propertyValue);
                                        }
                                    }
                                }
                                if (!TheSwitcherPaneData.IsLoadingPreset && !IsSendingToPreViz && !IsTakingFromPreViz && !IsPreparingToSendPreViz)
                                    DeferSaveToPreset();
                                UpdateEffectBingPage();
                            }
                        }
                    };
                });
            }
            else
            {
                // For existing bins, each one is pointed back at its saved files if both are
                // non-empty, and is cleared otherwise.
                TheSwitcherPaneData.CompDataItems.ForEach(cdi =>
                {
                    if (File.Exists(cdi.SavedThumbFilename) && new FileInfo(cdi.SavedThumbFilename)?.Length > 0 &&
                        File.Exists(cdi.SavedXmlFilename) && new FileInfo(cdi.SavedXmlFilename)?.Length > 0)
                    {
                        cdi.ThumbnailFile = cdi.SavedThumbFilename;
                        cdi.Filename = cdi.SavedXmlFilename;
                    }
                    else
                        cdi.Clear();

                });
            }
        }

        /// <summary>
        /// Clears every bin and every composition memory preset synchronously, one after the other.
        /// </summary>
        internal void ClearTheCompBins()
        {
            this.TheSwitcherPaneData.CompDataItems.ForEach(cdi => cdi.QuickClear());
            this.CompMemPresetModel.MemPresets.ForEach(mp => mp.QuickClear());
        }

        /// <summary>
        /// Clears only the bins, running up to ProcessorCount clears at a time, and the operation
        /// can be cancelled through ct.
        /// </summary>
        internal async Task ClearTheCompBinsAsync(CancellationToken ct)
        {
            await this.TheSwitcherPaneData.CompDataItems.ForEachAsync(Environment.ProcessorCount, async cdi => await cdi.QuickClearAsync(), ct);
        }

        /// <summary>
        /// Clears only the composition memory presets, with the same degree of parallelism and the
        /// same cancellation as the bin version.
        /// </summary>
        internal async Task ClearEMEMBinsAsync(CancellationToken ct)
        {
            await this.CompMemPresetModel.MemPresets.ForEachAsync(Environment.ProcessorCount, async mp => await mp.QuickClearAsync(), ct);
        }

        /// <summary>
        /// Applies the bin aliases, the composition speed, the apply-to-DSK flag and the transition
        /// delegates from the "extra_data" element. Each attribute is optional, and a missing
        /// element or attribute leaves the matching setting unchanged.
        /// </summary>
        internal void LoadExtraData4CompBinAliases(System.Xml.Linq.XElement xeDeserialize)
        {
            if (xeDeserialize != null && xeDeserialize.Element("extra_data") != null)
            {
                if (xeDeserialize.Element("extra_data").Attribute("CompBinAliases") != null)
                {
                    var aliases = xeDeserialize.Element("extra_data").Attribute("CompBinAliases").Value;
                    // Aliases are split on '|' and matched to bins by position from 0. For example
                    // "A|B|" gives bin 0 "A", bin 1 "B" and bin 2 an empty alias. A value without
                    // any '|' is ignored as a whole, and parts beyond the bin count are dropped.
                    if (aliases.Contains('|'))
                        aliases.Split('|').Select((x, i) => new { Index = i, Value = x }).ForEach((compBinName) =>
                        {
                            if (TheSwitcherPaneData.CompDataItems != null)
                                if (compBinName.Index < TheSwitcherPaneData.CompDataItems.Count)
                                {
                                    // Only aliases that differ are assigned, and memory preset
                                    // names are mirrored only after all switcher presets have
                                    // loaded.
                                    if (TheSwitcherPaneData.CompDataItems[compBinName.Index].Alias != compBinName.Value)
                                    {
                                        TheSwitcherPaneData.CompDataItems[compBinName.Index].Alias = compBinName.Value;

                                        if (Switcher.bLoadedAllSwitcherPreset)
                                        {
                                            if (_CompMemPresetModel != null && compBinName.Index < _CompMemPresetModel.MemPresets.Count)
                                            {
                                                MemPreset mp = _CompMemPresetModel.MemPresets[compBinName.Index];
                                                if (mp != null)
                                                    mp.DisplayName = compBinName.Value;
                                            }
                                        }
                                    }
                                }
                        });
                }

                if (xeDeserialize.Element("extra_data").Attribute("CompBinSpeed") != null)
                {
                    double dCompBinSpeed = 0;
                    // The speed is parsed with the current culture. An unparsable value falls back
                    // to 1.0 for a Dsk pane and 5.0 otherwise, and CompSpeed must already exist.
                    if (Double.TryParse(xeDeserialize.Element("extra_data").Attribute("CompBinSpeed").Value, out dCompBinSpeed))
                        this.TheSwitcherPaneData.CompSpeed.Value = dCompBinSpeed;
                    else
                        this.TheSwitcherPaneData.CompSpeed.Value = SwitcherPaneMode == SwitcherConfigurationMode.Dsk ? 1.0 : 5.0;
                }

                if (xeDeserialize.Element("extra_data").Attribute("CompSpeedApplyToDSKs") != null)
                {
                    bool bCompSpeedApplyToDSKs = false;
                    // Both branches assign the parsed variable, and a failed parse leaves it
                    // false.
                    if (Boolean.TryParse(xeDeserialize.Element("extra_data").Attribute("CompSpeedApplyToDSKs").Value, out bCompSpeedApplyToDSKs))
                        this.TheSwitcherPaneData.CompSpeedApplyToDSKs = bCompSpeedApplyToDSKs;
                    else
                        this.TheSwitcherPaneData.CompSpeedApplyToDSKs = bCompSpeedApplyToDSKs;
                }

                // Rewrites the delegate list so its prefix becomes this switcher's name, then
                // fires it as the "<SwitcherName>_delegate" shortcut.
                if (xeDeserialize.Element("extra_data").Attribute("TransDelegates") != null)
                {
                    var TransDelegates = String.Empty;
                    TransDelegates = xeDeserialize.Element("extra_data").Attribute("TransDelegates").Value;
                    // With both '|' and '_', the text before the first '_' is treated as the old
                    // name and every occurrence of it is replaced, so "ME1_a|ME1_b" becomes
                    // "ME2_a|ME2_b" on switcher ME2. With only '_', just the leading prefix is
                    // swapped, and a value without '_' is passed on unchanged.
                    if (TransDelegates.Contains('|') && TransDelegates.Contains('_'))
                    {
                        var strOld = TransDelegates.Substring(0, TransDelegates.IndexOf('_'));
                        TransDelegates = TransDelegates.Replace(strOld, this.SwitcherName.ToString());

                    }
                    else if (TransDelegates.Contains('_'))
                    {
                        TransDelegates = this.SwitcherName.ToString() + TransDelegates.Substring(TransDelegates.IndexOf('_'));
                    }
                    String Name = this.SwitcherName.ToString() + "_delegate";
                    shortCuts.TriggerShortcut(Name, new ShortcutEventArgs(Name, TransDelegates), false);
                }
            }
        }

        /// <summary>
        /// The shortcut value is a boxed one-based bin number, so value 1 selects bin 0. A shortcut
        /// name ending in "_cut_compbin" loads the bin and cuts it.
        /// </summary>
        void OnShortCutLoadCompBin(object sender, ShortcutEventArgs e)
        {
            if (e.Value != null && CompBinDumbnailCounter.IsCounterAtZERO)
            {
                int CompBinIndex = (int)e.Value - 1;
                bool cutAfter = e.ShortcutName.EndsWith("_cut_compbin");
                SelectCompBinItem(CompBinIndex, cutAfter);
            }
        }

        /// <summary>
        /// Saves the bin and the memory preset at the same zero-based index after a 333 ms delay,
        /// running on the application dispatcher. Both bounds are checked again inside the callback
        /// before either item is used.
        /// </summary>
        void OnShortCutSaveToCompBin(object sender, ShortcutEventArgs e)
        {
            if (e.Value != null && CompBinDumbnailCounter.IsCounterAtZERO)
            {
                int CompBinIndex = (int)e.Value - 1;
                if (Switcher.bLoadedAllSwitcherPreset && CompBinIndex >= 0 && CompBinIndex < this.TheSwitcherPaneData.CompDataItems.Count)
                {
                    Task.Delay(333).ContinueWith(_ => System.Windows.Application.Current.Dispatcher.Invoke(new Action<int>(compBinIndex =>
                    {
                        if (compBinIndex < this.TheSwitcherPaneData.CompDataItems.Count)
                        {
                            CompDataItem cdi = this.TheSwitcherPaneData.CompDataItems[compBinIndex];
                            if (cdi != null)
                                this.SaveToCompBinItem(cdi);
                        }
                        if (_CompMemPresetModel != null && compBinIndex < _CompMemPresetModel.MemPresets.Count)
                        {
                            MemPreset mp = _CompMemPresetModel.MemPresets[compBinIndex];
                            if (mp != null)
                                SaveToCompMemPreset(mp);
                        }
                    }), CompBinIndex));
                }
            }
        }

        /// <summary>
        /// Clears the bin at the one-based number in the value and records a timestamped state such
        /// as "...|Preset2" for value 2.
        /// </summary>
        void OnShortCutDeleteCompBin(object sender, ShortcutEventArgs e)
        {
            if (e.Value != null && CompBinDumbnailCounter.IsCounterAtZERO)
            {
                int index = (int)e.Value - 1;
                if (Switcher.bLoadedAllSwitcherPreset && index >= 0 && index < this.TheSwitcherPaneData.CompDataItems.Count)
                {
                    CompDataItem cdi = this.TheSwitcherPaneData.CompDataItems[index];
                    if (cdi != null)
                    {
                        cdi.Clear();
                        string propertyValue = $"{System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff")}|Preset{index + 1}";
                        shortCuts.SetState(this.ShortcutPrefix + "_delete_compbin", propertyValue);
                    }
                }
            }
        }

        /// <summary>
        /// Needs both an "index" value (a boxed one-based int) and an "alias" value; if either is
        /// missing the method returns straight away, whatever the counter state.
        /// </summary>
        void OnShortCutRenameCompBin(object sender, ShortcutEventArgs e)
        {
            if (e.GetValue("index") == null || e.GetValue("alias") == null)
                return;

            if (CompBinDumbnailCounter.IsCounterAtZERO)
            {
                int index = (int)e.GetValue("index") - 1;
                string alias = (string)e.GetValue("alias");
                if (Switcher.bLoadedAllSwitcherPreset && index >= 0 && index < this.TheSwitcherPaneData.CompDataItems.Count && index < this.TheSwitcherPaneData.CompDataItems.Count)
                {
                    CompDataItem cdi = this.TheSwitcherPaneData.CompDataItems[index];
                    if (cdi != null)
                        cdi.Alias = alias;
                }

            }
        }

        /// <summary>
        /// Open and close are passed straight to the composition, with no loading or counter
        /// checks.
        /// </summary>
        void OnShortCutOpenCompBin(object sender, ShortcutEventArgs e)
        {
            this.Composition.OnOpenCompBinChanged();
        }

        void OnShortCutCloseCompBin(object sender, ShortcutEventArgs e)
        {
            this.Composition.OnCloseCompBinChanged();
        }

        /// <summary>
        /// Loads a filled bin into the composition, with a cut when doCut is set, and notifies
        /// listeners with the zero-based index. If the bin has no saved XML, selecting it saves the
        /// current state into the bin and into the memory preset at the same index instead. Load
        /// exceptions are only traced. saveCompBinAction calls SaveToCompBinItem, which takes the
        /// same LockMe again; Monitor locks are reentrant on one thread, so this does not block.
        /// </summary>
        internal void SelectCompBinItem(int CompBinIndex, bool doCut = false)
        {
            if (Switcher.bLoadedAllSwitcherPreset && CompBinIndex >= 0 && CompBinIndex < this.TheSwitcherPaneData.CompDataItems.Count)
            {
                CompDataItem cdi = this.TheSwitcherPaneData.CompDataItems[CompBinIndex];
                if (cdi != null)
                {
                    Action<CompDataItem, int> saveCompBinAction = (CDI, INDEX) =>
                    {
                        this.SaveToCompBinItem(CDI);
                        if (_CompMemPresetModel != null && INDEX < _CompMemPresetModel.MemPresets.Count)
                        {
                            MemPreset mp = _CompMemPresetModel.MemPresets[INDEX];
                            if (mp != null)
                                SaveToCompMemPreset(mp);
                        }
                    };

                    lock (cdi.LockMe)
                    {
                        if (File.Exists(cdi.SavedXmlFilename) && new FileInfo(cdi.SavedXmlFilename)?.Length > 0)
                        {
                            try
                            {
                                // The load timestamp is recorded with the one-based bin number
                                // before the composition starts loading.
                                ActivateLoadEmemForMaMeTimeStamp(CompBinIndex + 1, "_load_compbin");
                                this.Composition.LetTheGamesBegin(cdi, doCut);
                                shortCuts.ReferCommandToStateListeners("load_comp", new Dictionary<string, string>() { { "switcher", this.ShortcutPrefix }, { "index", CompBinIndex.ToString() } });
                            }
                            catch (Exception e)
                            {
                                Trace.WriteLine(e.Message);
                            }
                        }
                        else
                            saveCompBinAction(cdi, CompBinIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the current state into a bin. IsSaving is set here and cleared only in the
        /// snapshot completion, so a second save before the snapshot finishes returns without doing
        /// anything. The main pane snapshots Program; other panes snapshot EMEM, or Program when
        /// CompWithKeys is true. The XML is written right away without waiting for the snapshot.
        /// </summary>
        internal void SaveToCompBinItem(CompDataItem cdi)
        {
            lock (cdi.LockMe)
            {
                if (cdi == null || cdi.IsSaving)
                    return;
                cdi.IsSaving = true;

                if (IsMain)
                    TeeManager.SingletonInstance.TakeSnapshot(Thumbnail.VideoSourceType.Program, -1, cdi.SavedThumbFilename, size: null, compressionLvL: 480, forceImageSource: true, deleteExistingFile: true, completion: (thumb, d, e, f) =>
                    {
                        cdi.IsSaving = false;
                    });
                else
                    TeeManager.SingletonInstance.TakeSnapshot(TheSwitcherPaneData.CompWithKeys == false ? Thumbnail.VideoSourceType.EMEM : Thumbnail.VideoSourceType.Program, (int)TheSwitcherPaneData.iSimulatedInputNumber, cdi.SavedThumbFilename, size: null, compressionLvL: 480, forceImageSource: true, deleteExistingFile: true, completion: (thumb, d, e, f) =>
                    {
                        cdi.IsSaving = false;
                    });

                // After the XML is stored, the bin is animated, a preset save is forced,
                // composition status is reset, and listeners and state are notified. For Index 5,
                // listeners get "4" and the state ends in "|Preset5".
                var xeSaveToPreset = SaveCurrentStateToPreset(SimulatedInputData.SaveSourceAsInputName.No, false);
                cdi.SaveXmlToPreset(xeSaveToPreset);
                cdi.AnimateSelection = true;
                this.OnForcePresetSaveChanged();

                _compositions.ResetStatus();
                shortCuts.ReferCommandToStateListeners("save_comp", new Dictionary<string, string>() { { "switcher", this.ShortcutPrefix }, { "index", (cdi.Index - 1).ToString() } });
                var sandyPropertyValue = $"{System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff")}|Preset{cdi.Index}";
                shortCuts.SetState(this.ShortcutPrefix + "_save_compbin", sandyPropertyValue);
                Trace.WriteLine(sandyPropertyValue, this.ShortcutPrefix + "_save_compbin");
            }
        }

        /// <summary>
        /// Exports the pane's own bins into the subfolder of the given memory preset.
        /// </summary>
        internal void SaveCompBinItemsForMemPreset(int MemPresetIndex)
        {
            ExportCompBinItems(this, this, MemPresetIndex);
        }

        /// <summary>
        /// Copies each source bin's loaded files onto the target bin at Index - 1. With
        /// MemPresetIndex -1 the target's own saved paths are used; with 0 to 8 the files go to a
        /// "Preset&lt;n&gt;" folder beside the target thumbnail, so 2 gives &lt;thumb
        /// dir&gt;\Preset2\&lt;thumb name&gt;. Any other index breaks out at the first bin, so
        /// nothing is exported.
        /// </summary>
        internal void ExportCompBinItems(SwitcherViewModel svmTarget, SwitcherViewModel svmSource, int MemPresetIndex = -1)
        {
            if (svmTarget == null)
                return;

            StringBuilder strbExportSourceFilename = new StringBuilder();
            StringBuilder strbSaveThumbFilename = new StringBuilder();
            StringBuilder strbSaveXmlFilename = new StringBuilder();
            StringBuilder strbFilenamePath = new StringBuilder();

            foreach (CompDataItem compBin in svmSource.TheSwitcherPaneData.CompDataItems)
            {
                // The builders are reused across bins and must be reset on each pass, or paths
                // from earlier bins would be prepended.
                strbExportSourceFilename.Length = 0;
                strbSaveThumbFilename.Length = 0;
                strbSaveXmlFilename.Length = 0;
                CompDataItem targetCompBin = svmTarget.TheSwitcherPaneData.CompDataItems[compBin.Index - 1];
                if (targetCompBin != null)
                {
                    if (MemPresetIndex == -1)
                    {
                        strbSaveThumbFilename.Append(targetCompBin.SavedThumbFilename);
                        strbSaveXmlFilename.Append(targetCompBin.SavedXmlFilename);
                    }
                    else
                    {
                        if (MemPresetIndex >= 0 && MemPresetIndex < 9)
                        {
                            //Folder First
                            try
                            {
                                strbFilenamePath.Length = 0;
                                strbFilenamePath.Append(Path.Combine(Path.GetDirectoryName(targetCompBin.SavedThumbFilename), "Preset" + MemPresetIndex.ToString()));
                                if (!Directory.Exists(strbFilenamePath.ToString()))
                                    Directory.CreateDirectory(strbFilenamePath.ToString());
                                strbSaveThumbFilename.Append(Path.Combine(strbFilenamePath.ToString(), Path.GetFileName(targetCompBin.SavedThumbFilename)));
                                strbSaveXmlFilename.Append(Path.Combine(strbFilenamePath.ToString(), Path.GetFileName(targetCompBin.SavedXmlFilename)));
                            }
                            catch (Exception e)
                            {
                                Utilities.FrameworkDebugOutput(e.ToString(), "SwitcherPaneViewModel.ExportCompBinItems1");
                            }
                        }
                        else
                            break;
                    }
                    try
                    {
                        // The PNG next to the source XML is the thumbnail source; if it is
                        // missing, neither file is copied and nothing is deleted. A source bin
                        // with no loaded file makes any existing target files be deleted.
                        if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(compBin.Filename) && File.Exists(compBin.Filename))
                        {
                            strbExportSourceFilename.Append(Path.ChangeExtension(compBin.Filename, ".png"));
                            if (targetCompBin != null && File.Exists(strbExportSourceFilename.ToString()))
                            {
                                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(targetCompBin.SavedThumbFilename))
                                    File.Copy(strbExportSourceFilename.ToString(), strbSaveThumbFilename.ToString(), true);
                                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(targetCompBin.SavedXmlFilename))
                                    File.Copy(compBin.Filename, strbSaveXmlFilename.ToString(), true);
                                // The exporting flag is set on this instance's pane data, not on
                                // svmTarget's.
                                TheSwitcherPaneData.IsExportingPreset = true;
                            }
                        }
                        else
                        {
                            if (File.Exists(strbSaveThumbFilename.ToString()))
                                File.Delete(strbSaveThumbFilename.ToString());
                            if (File.Exists(strbSaveXmlFilename.ToString()))
                                File.Delete(strbSaveXmlFilename.ToString());
                        }
                    }
                    catch (Exception e)
                    {
                        Utilities.FrameworkDebugOutput(e.ToString(), "SwitcherPaneViewModel.ExportCompBinItems2");
                    }
                }
            }
        }
        #endregion // Comp-Bins


        #endregion // Comp-Pane-Specific


        #endregion // Methods


        #endregion // Private & Internal
    }
}
