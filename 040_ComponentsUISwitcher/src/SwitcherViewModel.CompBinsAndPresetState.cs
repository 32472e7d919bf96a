/*
 * Restores and saves switcher preset state. Comp-bin thumbnail and XML files are copied from a
 * Preset<n> subfolder beside each bin's saved files, their thumbnails are refreshed, and a
 * Guid-keyed load entry is queued for the output XML. With a cancellation token,
 * ImportCompBinItems runs these steps in a fixed order and checks the token between them; without
 * one it copies the files synchronously. ImportCompBinsAsync fills _compBinCounter, which
 * UpdateCompBinsDumbnailsAsync reads by Index, so the first must run before the second. The preset
 * XML is built from the DSK state, the FX mix model and an extra_data element, and comp speed and
 * reset-to-default travel through named shortcuts.
 */
using Components.UI.Shortcuts;
using Components.UI.VideoControls.PresetDock;
using FrameWork.Data.CLR;
using FrameWork.Win32Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Components.UI.Switcher
{
    using Components.UI.Config;
    using Framework.UI;
    using Components.UI.Macros;
    using Components.UI.Services.Interfaces.Entities;
    using Components.UI.VideoControls.Interfaces;
    using Framework.UI.Video;
    using System.Windows;
    using System.Windows.Threading;
    using P = Properties;

    public sealed partial class SwitcherViewModel : ViewModelBase, ISwitcherViewModel, IPreviewModeSupport, IShortcutProvider, ISwitcherPane
    {
        /// <summary>
        /// Entry point for loading a memory preset's comp bins. Because the method is async void,
        /// callers cannot await it or observe its exceptions. On the cancellable path every
        /// exception is caught inside, so it ends quietly.
        /// </summary>
        internal async void ImportCompBinItems(int MemPresetIndex, XElement Session = null, CancellationToken? ct = null, bool includeOutXml = false)
        {
            if (ct != null)
            {
                // With a token, the whole sequence runs only when the thumbnail counter reports
                // zero. Otherwise the call returns at once: nothing is cleared or imported, and
                // the output XML is not started.
                if (CompBinDumbnailCounter.IsCounterAtZERO)
                {
                    try
                    {
                        if (ct.Value.IsCancellationRequested)
                        {
                            return;
                        }

                        // The steps run strictly one after another. The bins are cleared before
                        // files are copied over them, and each copy finishes before its thumbnails
                        // are refreshed from the copied files. The token is checked again before
                        // every step, so a cancelled import stops at the next step boundary.
                        var clearCompBinsTask = ClearTheCompBinsAsync(ct.Value);
                        await clearCompBinsTask.ConfigureAwait(continueOnCapturedContext: false);

                        if (clearCompBinsTask.IsCompleted)
                        {
                            if (ct.Value.IsCancellationRequested)
                            {
                                return;
                            }

                            var clearEMEMBinTask = ClearEMEMBinsAsync(ct.Value);
                            await clearEMEMBinTask.ConfigureAwait(continueOnCapturedContext: false);

                            if (clearEMEMBinTask.IsCompleted)
                            {
                                if (ct.Value.IsCancellationRequested)
                                {
                                    return;
                                }

                                // Rebuilds _compBinCounter with one counter per bin.
                                // UpdateCompBinsDumbnailsAsync, the next step, reads that list.
                                var importCompBinsTask = ImportCompBinsAsync(MemPresetIndex, ct.Value);
                                await importCompBinsTask.ConfigureAwait(continueOnCapturedContext: false);

                                if (importCompBinsTask.IsCompleted)
                                {
                                    if (ct.Value.IsCancellationRequested)
                                    {
                                        return;
                                    }

                                    var updateBinsThumbnailsTask = UpdateCompBinsDumbnailsAsync(ct.Value);
                                    await updateBinsThumbnailsTask.ConfigureAwait(continueOnCapturedContext: false);

                                    if (updateBinsThumbnailsTask.IsCompleted)
                                    {
                                        if (ct.Value.IsCancellationRequested)
                                        {
                                            return;
                                        }

                                        // Copies the same Preset<n> source files a second time,
                                        // now to the paths of the matching MemPresets entries.
                                        var importIsoBinsTask = ImportIsoCompBinsAsync(MemPresetIndex, ct.Value);
                                        await importIsoBinsTask.ConfigureAwait(continueOnCapturedContext: false);

                                        if (importIsoBinsTask.IsCompleted)
                                        {
                                            if (ct.Value.IsCancellationRequested)
                                            {
                                                return;
                                            }

                                            var updateIsoBinsThumbnailsTask = UpdateIsoCompBinsDumbnailsAsync(ct.Value);
                                            await updateIsoBinsThumbnailsTask.ConfigureAwait(continueOnCapturedContext: false);

                                            if (updateIsoBinsThumbnailsTask.IsCompleted)
                                            {
                                                if (ct.Value.IsCancellationRequested)
                                                {
                                                    return;
                                                }

                                                // Reached only when every earlier step finished
                                                // without cancellation. Session aliases are applied
                                                // first, then a load entry is queued with the
                                                // default suffix.
                                                LoadExtraData4CompBinAliases(Session);
                                                ActivateLoadEmemForMaMeTimeStamp(MemPresetIndex, "_load_from_emem");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (OperationCanceledException ex) when (ex.CancellationToken == ct.Value)
                    {
                        // A cancellation raised for this token ends the import. Any other
                        // exception also just returns, so nothing leaves the async void method.
                        return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    finally
                    {
                        // The finally block runs on every exit from the try, including the
                        // cancellation returns. So the output XML is started whenever
                        // includeOutXml is set and the counter was at zero. The call goes through
                        // NetUtilities.InvokeIfNecessary because, after ConfigureAwait(false),
                        // this code may be on another thread; the synchronous branch below calls
                        // StartMinXml directly.
                        if (includeOutXml)
                        {
                            NetUtilities.InvokeIfNecessary(() =>
                            {
                                SwitcherOutXmlMsg.StartMinXml();
                            });
                        }
                    }

                }
            }
            else
            {
                // Without a token the import runs synchronously on the caller's thread. These
                // three builders are reused for every bin and reset to zero length at the start of
                // each iteration.
                StringBuilder TheCompBinJPGThumbnail = new StringBuilder();
                StringBuilder TheCompBinXml = new StringBuilder();
                StringBuilder TheCompBinFilepath = new StringBuilder();

                foreach (CompDataItem item in TheSwitcherPaneData.CompDataItems)
                {
                    item.Clear();
                    TheCompBinJPGThumbnail.Length = TheCompBinXml.Length = TheCompBinFilepath.Length = 0;
                    // The source folder is the bin's saved folder plus Preset<index>. For example,
                    // with SavedThumbFilename bins\comp1.png and index 3, the source thumbnail is
                    // bins\Preset3\comp1.png and the source XML sits in the same folder.
                    TheCompBinFilepath.Append(Path.Combine(Path.GetDirectoryName (item.SavedThumbFilename), "Preset" + MemPresetIndex.ToString()));
                    TheCompBinJPGThumbnail.Append(Path.Combine(TheCompBinFilepath.ToString(), Path.GetFileName(item.SavedThumbFilename)));
                    // If only a .jpg with the same base name exists, it is renamed to the expected
                    // thumbnail path, so the existence check below can find it.
                    TheCompBinsConvertJPG2PNG(TheCompBinJPGThumbnail.ToString());
                    
                    TheCompBinXml.Append(Path.Combine(TheCompBinFilepath.ToString(), Path.GetFileName(item.SavedXmlFilename)));
                    // A bin is restored only when its thumbnail and its XML both exist and are
                    // non-empty. Otherwise the bin stays cleared, because item.Clear() already ran
                    // above.
                    if (File.Exists(TheCompBinJPGThumbnail.ToString()) 
                        && new FileInfo(TheCompBinJPGThumbnail.ToString()).Length != 0 
                        && File.Exists(TheCompBinXml.ToString()) 
                        && new FileInfo(TheCompBinXml.ToString()).Length != 0
                        )
                    {
                        // Status is set before the copies. If File.Copy throws, the item is
                        // cleared again and the error is traced.
                        try
                        {
                            item.Status = CompDataItem.CompItemStatus.New;
                            // Overwrite is on, so existing saved files are replaced. ThumbnailFile
                            // and Filename are each set only after their own copy has succeeded.
                            File.Copy(TheCompBinJPGThumbnail.ToString(), item.SavedThumbFilename, true);
                            item.ThumbnailFile = item.SavedThumbFilename;
                            File.Copy(TheCompBinXml.ToString(), item.SavedXmlFilename, true);
                            item.Filename = item.SavedXmlFilename;
                        }
                        catch (Exception exc)
                        {
                            item.Clear();
                            Trace.WriteLine(exc.Message, "ImportCompBinItems");
                        }
                    }
                }

                // Queued in every case, even when some or all bins were left empty.
                ActivateLoadEmemForMaMeTimeStamp(MemPresetIndex, "_load_from_emem");
                if (includeOutXml)
                {
                    SwitcherOutXmlMsg.StartMinXml();
                }
            }
        }

        /// <summary>
        /// Records the input number, preset index and shortcut suffix of a load under a new Guid
        /// key, so the entry cannot collide with an earlier one. The output XML ID is set only when
        /// the add succeeds. _lockMe3 keeps the add and SetSwitcherOutXmlID together when another
        /// caller does the same.
        /// </summary>
        internal void ActivateLoadEmemForMaMeTimeStamp(int memPresetIndex, string shortcut_suffix = "_load_from_emem")
        {
            lock (_lockMe3)
            {
                Guid id = Guid.NewGuid();
                if (Switcher.ActiveLoadEmemForMaMeTimeStamp.TryAdd(id.ToString(),
                    (TheSwitcherPaneData.iSimulatedInputNumber, memPresetIndex, shortcut_suffix)))
                {
                    SetSwitcherOutXmlID(id.ToString());
                }
            }
        }

        /// <summary>
        /// Copies each bin's thumbnail and XML from Preset&lt;MemPresetIndex&gt; to the bin's saved
        /// paths, with one parallel task per bin. A missing source file leaves its destination
        /// untouched. Errors are traced per file, so a failed thumbnail copy does not prevent the
        /// XML copy.
        /// </summary>
        internal async Task ImportCompBinsAsync(int MemPresetIndex, CancellationToken ct)
        {
            try
            {
                List<Task> tasks = new List<Task>();
                string sourceRootDirectory = string.Empty;
                string sourceEMEMDirectory = string.Empty;
                // Cleared and refilled in CompDataItems order, so position i - 1 belongs to the
                // bin with Index i as long as the indices run from 1 in list order.
                _compBinCounter.Clear();

                foreach (var cdi in TheSwitcherPaneData.CompDataItems)
                {
                    // Every bin is marked New before its copy starts, whether or not source files
                    // exist for it.
                    cdi.Status = CompDataItem.CompItemStatus.New;
                    var cbdc = new CompBinDumbnailCounter(cdi.Index);
                    _compBinCounter.Add(cbdc);
                    // If the token is cancelled, this bin's counter is flagged IsUnRegistered, and
                    // UpdateCompBinsDumbnailsAsync then skips the bin.
                    ct.Register(() =>
                    {
                        cbdc.IsUnRegistered = true;
                        cbdc = null;
                        return;
                    });
                    string SourceSavedThumbFilename = string.Empty;
                    string SourceSavedXmlFilename = string.Empty;
                    // Both folders are taken from the first bin only, so all bins are expected to
                    // share one saved folder.
                    if (string.IsNullOrEmpty(sourceEMEMDirectory))
                    {
                        sourceEMEMDirectory = Path.GetDirectoryName(cdi.SavedThumbFilename);
                    }
                    if (string.IsNullOrEmpty(sourceRootDirectory))
                    {
                        sourceRootDirectory = Path.Combine(sourceEMEMDirectory, "Preset" + MemPresetIndex.ToString());
                    }
                    SourceSavedThumbFilename = Path.Combine(sourceRootDirectory, Path.GetFileName(cdi.SavedThumbFilename));
                    SourceSavedXmlFilename = Path.Combine(sourceRootDirectory, Path.GetFileName(cdi.SavedXmlFilename));

                    // The task is started with the token. If the token is already cancelled the
                    // task never runs, and Task.WhenAll then throws; the outer catch traces that.
                    tasks.Add(Task.Run(async () =>
                    {
                        try 
                        {
                            if (File.Exists(SourceSavedThumbFilename))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(cdi.SavedThumbFilename));
                                // FileMode.Create creates the destination or truncates an existing
                                // one. FileShare.None keeps other openers out while the copy runs.
                                using (var sourceThumbnailStream = new FileStream(SourceSavedThumbFilename, FileMode.Open, FileAccess.Read, FileShare.Read, 8192, useAsync: true))
                                using (var destinationThumnailStream = new FileStream(cdi.SavedThumbFilename, FileMode.Create, FileAccess.Write, FileShare.None, 8192, useAsync: true))
                                {
                                    try
                                    {
                                        await sourceThumbnailStream.CopyToAsync(destinationThumnailStream, ct).ConfigureAwait(continueOnCapturedContext: false);
                                    }
                                    catch (Exception exc)
                                    {
                                        Trace.WriteLine(exc.Message, "ImportCompBinsAsync:0");
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Trace.WriteLine(exc.Message, "ImportCompBinsAsync:1");
                        }

                        try 
                        {
                            if (File.Exists(SourceSavedXmlFilename))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(cdi.SavedXmlFilename));
                                using (var sourceXmlStream = new FileStream(SourceSavedXmlFilename, FileMode.Open, FileAccess.Read, FileShare.Read, 8192, useAsync: true))
                                using (var destinationXmlStream = new FileStream(cdi.SavedXmlFilename, FileMode.Create, FileAccess.Write, FileShare.None, 8192, useAsync: true))
                                {
                                    try
                                    {
                                        await sourceXmlStream.CopyToAsync(destinationXmlStream, ct).ConfigureAwait(continueOnCapturedContext: false);
                                    }
                                    catch (Exception exc)
                                    {
                                        Trace.WriteLine(exc.Message, "ImportCompBinsAsync:2");
                                    }
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Trace.WriteLine(exc.Message, "ImportCompBinsAsync:3");
                        }
                    }, ct));
                }


                // Returns only after every bin's task has ended, whether it succeeded, failed or
                // was cancelled.
                await Task.WhenAll(tasks).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.Message, "ImportCompBinsAsync:5");
            }
        }

        /// <summary>
        /// Refreshes each bin's thumbnail from its saved file, in parallel. The counter lookup
        /// requires ImportCompBinsAsync to have run first for the same bins. If the list is shorter
        /// than an Index, ElementAt throws and the catch below traces it.
        /// </summary>
        internal async Task UpdateCompBinsDumbnailsAsync(CancellationToken ct)
        {
            try
            {
                List<Task> tasks = new List<Task>();

                foreach (var cdi in TheSwitcherPaneData.CompDataItems)
                {
                    // Need this check for clean registration
                    if (!_compBinCounter.ElementAt(cdi.Index - 1).IsUnRegistered)
                    {
                        cdi.Status = CompDataItem.CompItemStatus.New;

                        tasks.Add(Task.Run(async () =>
                        {
                            // The completion callback does nothing; completion is observed by
                            // awaiting the returned task.
                            await cdi.SetDirectThumbnailFileAsync(cdi.SavedThumbFilename, ct, () =>
                            {
                                return;
                            }).ConfigureAwait(continueOnCapturedContext: false);
                        }, ct));
                    }
                }

                await Task.WhenAll(tasks).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.Message, "UpdateCompBinsDumbnailsAsync");
            }
        }

        /// <summary>
        /// Works like ImportCompBinsAsync, but the target is the MemPresets entry at Index - 1,
        /// which receives the same source files. The thumbnail and the XML are copied by separate
        /// tasks, and no cancellation counters are created here.
        /// </summary>
        internal async Task ImportIsoCompBinsAsync(int MemPresetIndex, CancellationToken ct)
        {
            try
            {
                List<Task> tasks = new List<Task>();
                string sourceRootDirectory = string.Empty;
                string sourceEMEMDirectory = string.Empty;

                foreach (var cdi in TheSwitcherPaneData.CompDataItems)
                {
                    // Marks the bin New even though this method writes only to the MemPresets
                    // entries.
                    cdi.Status = CompDataItem.CompItemStatus.New;

                    string SourceSavedThumbFilename = string.Empty;
                    string SourceSavedXmlFilename = string.Empty;
                    if (string.IsNullOrEmpty(sourceEMEMDirectory))
                    {
                        sourceEMEMDirectory = Path.GetDirectoryName(cdi.SavedThumbFilename);
                    }
                    if (string.IsNullOrEmpty(sourceRootDirectory))
                    {
                        sourceRootDirectory = Path.Combine(sourceEMEMDirectory, "Preset" + MemPresetIndex.ToString());
                    }
                    SourceSavedThumbFilename = Path.Combine(sourceRootDirectory, Path.GetFileName(cdi.SavedThumbFilename));
                    SourceSavedXmlFilename = Path.Combine(sourceRootDirectory, Path.GetFileName(cdi.SavedXmlFilename));

                    // ElementAt requires MemPresets to have at least Index entries; the null check
                    // only covers an entry that is itself null.
                    var cdiIso = this.CompMemPresetModel.MemPresets.ElementAt((int)cdi.Index - 1);
                    if (cdiIso != null)
                    {
                        tasks.Add(Task.Run(async () =>
                        {
                            // Here the existence check, folder creation and stream opening are not
                            // inside a try. An error in them faults this task and reaches the
                            // outer catch through Task.WhenAll.
                            if (File.Exists(SourceSavedThumbFilename))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(cdiIso.SavedThumbFilename));
                                using (var sourceThumbnailStream = new FileStream(SourceSavedThumbFilename, FileMode.Open, FileAccess.Read, FileShare.Read, 8192, useAsync: true))
                                using (var destinationThumnailStream = new FileStream(cdiIso.SavedThumbFilename, FileMode.Create, FileAccess.Write, FileShare.None, 8192, useAsync: true))
                                {
                                    try
                                    {
                                        await sourceThumbnailStream.CopyToAsync(destinationThumnailStream, ct).ConfigureAwait(continueOnCapturedContext: false);
                                    }
                                    catch (Exception exc)
                                    {
                                        Trace.WriteLine(exc.Message, "ImportIsoCompBinsAsync:1");
                                    }
                                }
                            }
                        }, ct));
                        tasks.Add(Task.Run(async () =>
                        {
                            if (File.Exists(SourceSavedXmlFilename))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(cdiIso.SavedXmlFilename));
                                using (var sourceXmlStream = new FileStream(SourceSavedXmlFilename, FileMode.Open, FileAccess.Read, FileShare.Read, 8192, useAsync: true))
                                using (var destinationXmlStream = new FileStream(cdiIso.SavedXmlFilename, FileMode.Create, FileAccess.Write, FileShare.None, 8192, useAsync: true))
                                {
                                    try
                                    {
                                        await sourceXmlStream.CopyToAsync(destinationXmlStream, ct).ConfigureAwait(continueOnCapturedContext: false);
                                    }
                                    catch (Exception exc)
                                    {
                                        Trace.WriteLine(exc.Message, "ImportIsoCompBinsAsync:3");
                                    }
                                }
                            }
                        }, ct));
                    }
                }

                // Task.WhenAll waits for every task before rethrowing, so a single traced message
                // stands for any failed copies.
                await Task.WhenAll(tasks).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.Message, "ImportIsoCompBinsAsync:5");
            }
        }

        /// <summary>
        /// Refreshes the thumbnail of every MemPresets entry in parallel. A failure for one entry
        /// is traced inside its own task, so the other entries are not affected.
        /// </summary>
        internal async Task UpdateIsoCompBinsDumbnailsAsync(CancellationToken ct)
        {
            try
            {
                List<Task> tasks = new List<Task>();
                foreach (var cdiIso in this.CompMemPresetModel.MemPresets)
                {
                    tasks.Add(Task.Run(async () =>
                    {
                        try
                        {

                            await cdiIso.RefreshThumbnail(false, ct, () =>
                            {
                                return;
                            }).ConfigureAwait(continueOnCapturedContext: false);
                        }
                        catch (Exception exc)
                        {
                            Trace.WriteLine(exc.Message, "UpdateCompBinsDumbnailsAsync");
                        }
                    }, ct));
                }

                await Task.WhenAll(tasks).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception exc)
            {
                Trace.WriteLine(exc.Message, "UpdateCompBinsDumbnailsAsync");
            }
        }

        /// <summary>
        /// Acts only when filepath is missing and a .jpg with the same base name exists. For
        /// example, if comp1.png is missing and comp1.jpg is present, comp1.jpg is moved to
        /// comp1.png. If filepath already ends in .jpg, both paths are equal and nothing happens.
        /// Errors from the move are ignored.
        /// </summary>
        internal void TheCompBinsConvertJPG2PNG(string filepath)
        {
            var jpgFilepath = Path.ChangeExtension(filepath, "jpg");
            if (!File.Exists(filepath) && File.Exists(jpgFilepath))
            {
                try
                {
                    File.Move(jpgFilepath, filepath);
                    File.Delete(jpgFilepath);
                }
                catch { }
            }
        }

        /// <summary>
        /// Reinitialises the comp data items through InitCompDataItems.
        /// </summary>
        internal void LoadCompDataItems(List<string> ListOfCompDataItemThmbnls, List<string> ListOfCompDataItemNames)
        {
            InitCompDataItems();
        }

        /// <summary>
        /// The speed is not stored here. It is sent as the SwitcherName_comp_speed shortcut, and
        /// only when it differs from the current value, so any handler registered for that shortcut
        /// applies it.
        /// </summary>
        public void SetCompSpeed(double speed)
        {
            if (TheSwitcherPaneData.CompSpeed.Value != speed)
                shortCuts.TriggerShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_comp_speed", speed);
        }

        /// <summary>
        /// Ignores values that are not boxed doubles; for example, a boxed int fails the type test.
        /// The speed is written, and OnCompSpeedChanged raised, only when the value actually
        /// changes, so repeated shortcuts with the same value cause no notification.
        /// </summary>
        private void OnShortcutCompSpeed(object sender, ShortcutEventArgs e)
        {
            if (e.Value is double)
            {
                var value = (double)e.Value;
                if (TheSwitcherPaneData.CompSpeed.Value != value)
                {
                    TheSwitcherPaneData.CompSpeed.Value = value;
                    OnCompSpeedChanged();
                }
            }
        }

        /// <summary>
        /// Serializes a new preset file, passing the caller's save-as-input-name choice through
        /// unchanged.
        /// </summary>
        internal void CreateNewPreset(SimulatedInputData.SaveSourceAsInputName SaveAsInputName = SimulatedInputData.SaveSourceAsInputName.No)
        {
            CreatePresetFileAndSerialize(IsNewPreset.Yes, SaveAsInputName);
        }

        /// <summary>
        /// Does nothing while an undo, a redo or an undo/redo save-all is running. _isPresetChanged
        /// is true only for the duration of the checks, so any BuildAndGetCurrentPresetState call
        /// made on this path leaves out the TransDelegates and comp-bin attributes. A RedoLimit
        /// notification is raised when positioning data changed, live-set tracking is on, or the
        /// switcher state differs.
        /// </summary>
        public void OnPresetChanged()
        {
            if (!Undoing && !Redoing && !IsUndoRedoSavingAll)
            {
                _isPresetChanged = true;
                if (_positioningDataChanged
                    || _isTrackingLiveSet || IsCurrentSwitcherStateChanged())
                {
                    OnUndoRedoChanged(new UndoRedoChangedEventArgs(UndoRedoChangedEventArgs.UndoRedoAction.RedoLimit));
                }
                _isPresetChanged = false;
            }
        }

        /// <summary>
        /// Resets the data-changed state, then builds the preset XML. Any exception is logged, and
        /// null is returned in place of a preset.
        /// </summary>
        internal XElement SaveCurrentStateToPreset (SimulatedInputData.SaveSourceAsInputName SaveAsInputName = SimulatedInputData.SaveSourceAsInputName.No
            , bool UpdateCompDataItemsInfo = true, bool IgnoreBorder4Dsks = false)
        {

            var PresetXml = default(XElement);
            try
            {

                ResetDataChanged();
                PresetXml = BuildAndGetCurrentPresetState (SaveAsInputName, UpdateCompDataItemsInfo, IgnoreBorder4Dsks);
            }
            catch (Exception ex)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput (ex.ToString (), "SwitcherPaneViewModel.SavePreset");
            }
            return PresetXml;
            
        }

        /// <summary>
        /// Saves the session with input names only when a virtual-index save has been started, that
        /// is, when StartedSaveOnVirtualIndex is not -1.
        /// </summary>
        internal void ExitingSoSaveCurrentState()
        {
            if (TheSwitcherPaneData.StartedSaveOnVirtualIndex != -1)
            {
                SaveSession(IsNewPreset.No, SimulatedInputData.SaveSourceAsInputName.Yes);
            }
        }

        /// <summary>
        /// Reads the FX mix model under the same lock the setter uses, so a reader never overlaps a
        /// write.
        /// </summary>
        public System.Xml.Linq.XElement GetFxMixModel ()
        {
            lock (lockXeFXMixModel)
            {
                return xeFXMixModel;
            }
        }

        /// <summary>
        /// The getter is private and takes no lock; outside readers go through GetFxMixModel.
        /// </summary>
        public System.Xml.Linq.XElement xeFXMixModel
        {
            private get { return _xeFXMixModel; }
            set
            {
                lock (lockXeFXMixModel)
                {
                    _xeFXMixModel = value;
                }
            }
        }

        /// <summary>
        /// Builds the preset element from the switcher's DSK state. It returns null when that state
        /// has no child elements.
        /// </summary>
        internal XElement BuildAndGetCurrentPresetState(SimulatedInputData.SaveSourceAsInputName SaveAsInputName = SimulatedInputData.SaveSourceAsInputName.No
            , bool UpateCompDataItemsInfo = true, bool IgnoreBorderForDsks = false)
        {
            XElement xePreset = null;
            // Child 0 holds the background and child 1 holds DSK1, so a non-empty state must have
            // at least two children or ElementAt throws. Children 2 to 4, when present, become
            // dsk2 to dsk4.
            var xeDSKs = GetDSKsSavedState(GetDSKStateFrom.Switcher);
            if (xeDSKs.HasElements)
            {
                // The same XAttribute object is added to several elements. LINQ to XML copies an
                // attribute that already has a parent, so each dsk element gets its own
                // preset_index="1".
                var xaPresetIndex = new XAttribute("preset_index", 1);
                xeFXMixModel = null;
                // The shared field is cleared first, then set again from the FX mix model's saved
                // state through NetUtilities.InvokeIfNecessary.
                NetUtilities.InvokeIfNecessary(() => xeFXMixModel = new XElement(this.TheSwitcherPaneData.FXMIXModel.SaveState()));
                XElement xeBkgd = xeDSKs.Elements().ElementAt(0);
                XElement xeDSK1 = xeDSKs.Elements().ElementAt(1);
                XElement xeDSK2 = xeDSKs.Elements().Count() > 2 ? new XElement("dsk2", xaPresetIndex, xeDSKs.Elements().ElementAt(2)) : null;
                XElement xeDSK3 = xeDSKs.Elements().Count() > 3 ? new XElement("dsk3", xaPresetIndex, xeDSKs.Elements().ElementAt(3)) : null;
                XElement xeDSK4 = xeDSKs.Elements().Count() > 4 ? new XElement("dsk4", xaPresetIndex, xeDSKs.Elements().ElementAt(4)) : null;
                if (TheSwitcherPaneData == null) return xePreset;
                // While a composition is starting and both stored states exist, the stored preset
                // is reused instead of being rebuilt: the WithNames variant when SaveAsInputName
                // is Yes, the plain one otherwise.
                if (TheSwitcherPaneData.CompActStatus == CompositionEventArgs.CompositionAction.Start
                    && TheSwitcherPaneData.SaveCurrentPresetStateWithNames != null
                    && TheSwitcherPaneData.SaveCurrentPresetState != null)
                {
                    xePreset = SaveAsInputName == SimulatedInputData.SaveSourceAsInputName.Yes
                        ? TheSwitcherPaneData.SaveCurrentPresetStateWithNames
                        : TheSwitcherPaneData.SaveCurrentPresetState;
                }
                else
                {
                    // Null content, such as a missing dsk2 to dsk4 or a null FX mix model, is
                    // skipped by the XElement constructor, so those elements are simply absent.
                    xePreset = new XElement("preset",
                        new XAttribute("Name", TheSwitcherPaneData.PresetNametag ?? string.Empty),
                        new XElement("configmode", SwitcherPaneMode),
                        xeFXMixModel,
                        new XElement("bkgd", xeBkgd),
                        new XElement("dsk1", xaPresetIndex, xeDSK1),
                        xeDSK2, xeDSK3, xeDSK4,
                        SerializeRowOptions(),
                        new XElement("siminp", GetSimInpXML2Serialize(SaveAsInputName, IgnoreBorderForDsks))
                    );
                }

                XElement extra_data = null;

                // Without a SaveUIExtraInfo delegate, a default extra_data is built, with preset
                // names "1|2|3|4|5" when none are set. CreateXECompDataItems returns null, and
                // adding null adds nothing.
                if (TheSwitcherPaneData.SaveUIExtraInfo == null)
                {
                    extra_data = new XElement("extra_data");
                    extra_data.Add(new XElement("presetdock_preset_names", new XAttribute("preset_names", (TheSwitcherPaneData.PresetDockPresetNames ?? "1|2|3|4|5"))));
                    if (UpateCompDataItemsInfo)
                    {
                        XElement compdock = CreateXECompDataItems();
                        extra_data.Add(compdock);
                    }
                }
                else
                {
                    extra_data = this.TheSwitcherPaneData.SaveUIExtraInfo(UpateCompDataItemsInfo);
                }

                // Replacing any existing extra_data keeps exactly one such element, which matters
                // when a stored preset was reused above.
                if (xePreset.Element("extra_data") != null)
                {
                    xePreset.Element("extra_data").ReplaceWith(extra_data);
                }
                else 
                xePreset.Add(extra_data);

                // Added after extra_data is placed in the preset. extra_data must not already have
                // any of the attribute names added from here on, because LINQ to XML throws on a
                // duplicate attribute.
                extra_data.Add(new XAttribute("SourcesCount", this.TheSwitcherPaneData.SourcesCount));

                // These attributes are written only during ordinary saves, not during undo/redo,
                // shortcut saving or the OnPresetChanged check.
                if (!Undoing && !Redoing && !IsUndoRedoSavingAll
                    && !IsPreparing4UndoRedoSave && !_isShortCutSaving && !_isPresetChanged)
                {
                    extra_data.Add(
                        new XAttribute("TransDelegates", GetPipedSelectedDelegates())
                        );

                    // Aliases are joined in bin order; for example, aliases "A", "" and "C" give
                    // "A||C", so position still identifies the bin.
                    extra_data.Add(
                           new XAttribute("CompBinAliases", string.Join(
                                "|", TheSwitcherPaneData.CompDataItems.Select(compbin => compbin.Alias)))
                           , new XAttribute("CompBinSpeed", TheSwitcherPaneData.CompSpeed.Value)
                           , new XAttribute("CompSpeedApplyToDSKs", TheSwitcherPaneData.CompSpeedApplyToDSKs)
                           );
                }
            }

            return xePreset;
        }

        /// <summary>
        /// Same layout as BuildAndGetCurrentPresetState, with three differences. The DSK state is
        /// awaited. The FX mix model goes into a local instead of the shared field.
        /// GetSimInpXML2Serialize is called with its default border option.
        /// </summary>
        internal async Task<XElement> BuildAndGetCurrentPresetStateAsync(SimulatedInputData.SaveSourceAsInputName SaveAsInputName = SimulatedInputData.SaveSourceAsInputName.No
            ,bool UpateCompDataItemsInfo = true)
        {
            XElement xePreset = null;
            // ConfigureAwait(false) lets the rest of the method, including the reads of
            // TheSwitcherPaneData, continue on a thread-pool thread.
            var xeDSKs = await GetDSKsSavedStateAsync(GetDSKStateFrom.Switcher).ConfigureAwait(continueOnCapturedContext: false);
            if (xeDSKs.HasElements)
            {
                var xaPresetIndex = new XAttribute("preset_index", 1);
                XElement xeFXMixModel = null;
                // The FX mix model's state is read on the application dispatcher and stored only
                // in this local, which shadows the xeFXMixModel property.
                await Application.Current.Dispatcher.InvokeAsync(() => xeFXMixModel = new XElement(TheSwitcherPaneData.FXMIXModel.SaveState()));
                XElement xeBkgd = xeDSKs.Elements().ElementAt(0);
                XElement xeDSK1 = xeDSKs.Elements().ElementAt(1);
                XElement xeDSK2 = xeDSKs.Elements().Count() > 2 ? new XElement("dsk2", xaPresetIndex, xeDSKs.Elements().ElementAt(2)) : null;
                XElement xeDSK3 = xeDSKs.Elements().Count() > 3 ? new XElement("dsk3", xaPresetIndex, xeDSKs.Elements().ElementAt(3)) : null;
                XElement xeDSK4 = xeDSKs.Elements().Count() > 4 ? new XElement("dsk4", xaPresetIndex, xeDSKs.Elements().ElementAt(4)) : null;
                if (TheSwitcherPaneData == null) return xePreset; 
                if (TheSwitcherPaneData.CompActStatus == CompositionEventArgs.CompositionAction.Start
                    && TheSwitcherPaneData.SaveCurrentPresetStateWithNames != null
                    && TheSwitcherPaneData.SaveCurrentPresetState != null)
                {
                    xePreset = SaveAsInputName == SimulatedInputData.SaveSourceAsInputName.Yes
                        ? TheSwitcherPaneData.SaveCurrentPresetStateWithNames
                        : TheSwitcherPaneData.SaveCurrentPresetState;
                }
                else
                {
                    xePreset = new XElement("preset",
                        new XAttribute("Name", TheSwitcherPaneData.PresetNametag ?? string.Empty),
                        new XElement("configmode", SwitcherPaneMode),
                        xeFXMixModel,
                        new XElement("bkgd", xeBkgd),
                        new XElement("dsk1", xaPresetIndex, xeDSK1),
                        xeDSK2, xeDSK3, xeDSK4,
                        SerializeRowOptions(),
                        new XElement("siminp", GetSimInpXML2Serialize(SaveAsInputName))
                    );
                }

                XElement extra_data = null;

                if (TheSwitcherPaneData.SaveUIExtraInfo == null)
                {
                    extra_data = new XElement("extra_data");
                    extra_data.Add(new XElement("presetdock_preset_names", new XAttribute("preset_names", (TheSwitcherPaneData.PresetDockPresetNames ?? "1|2|3|4|5"))));
                    if (UpateCompDataItemsInfo)
                    {
                        XElement compdock = CreateXECompDataItems();
                        extra_data.Add(compdock);
                    } 
                }
                else
                {
                    extra_data = this.TheSwitcherPaneData.SaveUIExtraInfo(UpateCompDataItemsInfo);
                }

                if (xePreset.Element("extra_data") != null)
                {
                    xePreset.Element("extra_data").ReplaceWith(extra_data);
                }
                else
                    xePreset.Add(extra_data);

                extra_data.Add(new XAttribute("SourcesCount", this.TheSwitcherPaneData.SourcesCount));

                // The same guards as the synchronous builder decide whether the TransDelegates,
                // alias and speed attributes are written.
                if (!Undoing && !Redoing && !IsUndoRedoSavingAll && !IsPreparing4UndoRedoSave
                    && !_isShortCutSaving && !_isPresetChanged)
                {
                    extra_data.Add(
                        new XAttribute("TransDelegates", GetPipedSelectedDelegates()),
                        new XAttribute("CompBinAliases", string.Join(
                                "|", TheSwitcherPaneData.CompDataItems.Select(compbin => compbin.Alias))),
                        new XAttribute("CompBinSpeed", TheSwitcherPaneData.CompSpeed.Value)
                        , new XAttribute("CompSpeedApplyToDSKs", TheSwitcherPaneData.CompSpeedApplyToDSKs)
                           );
                }
            }

            return xePreset;
        }

        /// <summary>
        /// Returns null. Both builders add the result to extra_data, where null is ignored, so no
        /// comp dock element is written.
        /// </summary>
        internal XElement CreateXECompDataItems()
        {
            return null;
        }

        /// <summary>
        /// Uses the session handler's element for this switcher when it has children. Otherwise it
        /// wraps a freshly saved session, treated as a new preset with input names. The new element
        /// is returned but not stored here.
        /// </summary>
        internal XElement RetrieveSessionXml()
        {
            var xeSessionState = SessionHandler.GetSessionHandler().GetXmlElement(this.SwitcherName.ToString());
            if (xeSessionState == null || !xeSessionState.HasElements)
            {
                xeSessionState = new XElement(this.SwitcherName.ToString(), SaveSession(IsNewPreset.Yes, SimulatedInputData.SaveSourceAsInputName.Yes));
            }
            return xeSessionState;
        }

        /// <summary>
        /// Reset is routed through the SwitcherName_reset_to_defaults shortcut rather than done
        /// directly.
        /// </summary>
        internal void OnResetToDefault(object sender)
        {
            shortCuts.TriggerShortcut(TheSwitcherPaneData.SwitcherName.ToString() + "_reset_to_defaults");
        }

        private void OnResetToDefaultChanged(object sender, ShortcutEventArgs e)
        {

            string TheSwitcherSessionName = this.SwitcherName.ToString();
            // Stores an element for this switcher whose only content is empty text, so it has no
            // child elements. When GetXmlElement returns that element, RetrieveSessionXml builds a
            // new session below.
            SessionHandler.GetSessionHandler().SetXmlElement(new XElement(TheSwitcherSessionName, string.Empty), false);
            var xeSessionState = RetrieveSessionXml();
            // The first child is loaded only when it is named "preset"; any other first child
            // leaves the switcher unchanged.
            if (xeSessionState.HasElements && xeSessionState.Elements().FirstOrDefault().Name.LocalName.Equals("preset"))
            {
                var xeDefaultPreset = xeSessionState.Elements().FirstOrDefault();
                LoadSession(xeDefaultPreset, false);
            }
        }

    }

}
