/*
 * Manages capture-region presets for a desktop application picker: each preset names an
 * application executable, optional browser URL, stored window size and an ordered list of
 * rectangular regions that can be routed to numbered video inputs. All presets live in one static
 * RegionCaptureSettings object, so every instance of the view model sees and edits the same list,
 * and every edit is applied inside a ChangeBlock whose body repeats until ChangedAndSync returns
 * true. Selecting a preset goes through ChangePresetSelection, which launches or normalises the
 * matching running AppModel, switches other active presets off and triggers input-source
 * shortcuts. Editor windows and file dialogs are tracked in one static window field so only one is
 * open at a time. Presets are loaded from CapturePresets.xml on a background task at construction
 * and written back after each add, edit, remove or import, with a ".lkg" copy used as a fallback
 * when the main file fails to load.
 */
namespace Components.UI.VideoControls.AppDesktop.RegionCapture
{
    using Framework.UI.Video.RegionCapture;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using System.Xml;
    using System.Xml.Linq;
    using Microsoft.Win32;
    using Framework.UI.Video;
    using FrameWork.Debug.CLR;
    using Framework.UI;
    using Framework.UI.Commands;
    using Components.UI.Config;
    using Components.UI.Controls;
    using ComponentsShortcuts = Components.UI.Shortcuts;

    public class CaptureRegionsViewModel : System.ComponentModel.INotifyPropertyChanged
        {
        #region Fields

        /// <summary>
        /// Static and shared by every instance, so presets loaded by one view model are visible
        /// through RegionPresets on all of them; each mutation below is wrapped in Sync plus a
        /// ChangeBlock retry loop.
        /// </summary>
        private static readonly RegionCaptureSettings m_RegionCaptureSettings = new RegionCaptureSettings("AppDesktop.RegionCapture.settings");
        private bool m_AppsPresetsPresent;
        private bool m_AppIsRunning;
        private bool m_ScreenCaptureEnabled;
        private Visibility m_ScreenCaptureMenuVisibilty;
       
        /// <summary>
        /// Cached path of the presets file, empty until a read or write has succeeded; guarded by
        /// m_presetsFileLock because both load and save run on thread-pool tasks.
        /// </summary>
        private static string m_presetsFilepath = string.Empty;
        private static readonly object m_presetsFileLock = new object();
        private AppDesktopWindow m_AppDesktopWindow;
        /// <summary>
        /// The single editor window or dialog host currently open; EnsureSingleWindow closes it
        /// before another is shown, and each window's Closed handler sets it back to null.
        /// </summary>
        private static Window m_OurCurrentWindow;
        /// <summary>
        /// Executable path of the application last passed to FilterAppPresets; used as the target
        /// for a new preset and for FitAppToScreenCommand.
        /// </summary>
        private string m_AppPresetsExePath = string.Empty;

        #endregion

        /// <summary>
        /// Exposes the shared settings collection directly, so items added or removed through
        /// m_RegionCaptureSettings appear here without extra notification.
        /// </summary>
        public ObservableCollection<RegionCapturePreset> RegionPresets => m_RegionCaptureSettings.Presets;
        /// <summary>
        /// Subset of RegionPresets whose AppName matches the application last given to
        /// FilterAppPresets; rebuilt on each filter call and trimmed by RemovePreset.
        /// </summary>
        public ObservableCollection<RegionCapturePreset> AppsPresets => m_AppsPresets;
        private ObservableCollection<RegionCapturePreset> m_AppsPresets = new ObservableCollection<RegionCapturePreset>();
        public bool AppsPresetsPresent
            {
            get => m_AppsPresetsPresent;
            set
                {
                if (m_AppsPresetsPresent == value)
                    return;
                m_AppsPresetsPresent = value;
                OnPropertyChanged("AppsPresetsPresent");
                }
            }
        public bool AppIsRunning
            {
            get => m_AppIsRunning;
            set
                {
                if (m_AppIsRunning == value)
                    return;
                m_AppIsRunning = value;
                OnPropertyChanged("AppIsRunning");
                }
            }
        /// <summary>
        /// Besides raising PropertyChanged, a real change also runs ScreenCaptureUpdateAction, so
        /// the owner can react; setting the same value does neither.
        /// </summary>
        public bool ScreenCaptureEnabled
            {
            get => m_ScreenCaptureEnabled;
            set
                {
                if (m_ScreenCaptureEnabled == value)
                    return;
                m_ScreenCaptureEnabled = value;
                OnPropertyChanged("ScreenCaptureEnabled");

                ScreenCaptureUpdateAction?.Invoke();
                }
            }
        /// <summary>
        /// Plain auto-property: changes here raise no PropertyChanged notification.
        /// </summary>
        public int ScreenCaptureIndex { get; set; }
        private string m_ScreenCaptureMenuText = string.Empty;
        public string ScreenCaptureMenuText
            {
            get => m_ScreenCaptureMenuText;
            set
                {
                if (m_ScreenCaptureMenuText == value)
                    return;
                m_ScreenCaptureMenuText = value;
                OnPropertyChanged("ScreenCaptureMenuText");
                }
            }
        public Visibility ScreenCaptureMenuVisibilty
            {
            get => m_ScreenCaptureMenuVisibilty;
            set
                {
                if (m_ScreenCaptureMenuVisibilty == value)
                    return;
                m_ScreenCaptureMenuVisibilty = value;
                OnPropertyChanged("ScreenCaptureMenuVisibilty");
                }
            }
        /// <summary>
        /// Callback run after ScreenCaptureEnabled changes; may be null, in which case nothing
        /// extra happens.
        /// </summary>
        public Action ScreenCaptureUpdateAction { get; set; }

        /// <summary>
        /// Each read of these properties builds a fresh DelegateCommand around the matching private
        /// method; the parameterised ones receive the RegionCapturePreset bound in the view.
        /// </summary>
        public System.Windows.Input.ICommand NewRegionCaptureCommand => new DelegateCommand(()=> { LaunchNewRegionCaptureWindow(); });
        public System.Windows.Input.ICommand EditPresetCommand => new DelegateCommand<RegionCapturePreset>(LaunchEditRegionCaptureWindow);
        public System.Windows.Input.ICommand RemovePresetCommand => new DelegateCommand<RegionCapturePreset>((r)=> { RemovePreset(r); });
        public System.Windows.Input.ICommand PresetSelectedCommand => new DelegateCommand<RegionCapturePreset>(ChangePresetSelection);
        public System.Windows.Input.ICommand FitAppToScreenCommand => new DelegateCommand(FitPresetsAppToScreen);
        public System.Windows.Input.ICommand ImportPresetsCommand => new DelegateCommand(ImportPresets);
        public System.Windows.Input.ICommand ExportPresetsCommand => new DelegateCommand(ExportPresets);
        
        #region Initialization
        /// <summary>
        /// Loading runs on a thread-pool task through an async void method, so the constructor
        /// returns before presets are read and RegionPresets may fill in afterwards.
        /// </summary>
        public CaptureRegionsViewModel(AppDesktopWindow appDesktopWindow)
            {
            m_AppDesktopWindow = appDesktopWindow;

            DeserializeSystemPresets();
            }
        #endregion

        /// <summary>
        /// Builds the list of 1-based input numbers whose current source is a region capture, by
        /// reading session XML elements in index order.
        /// </summary>
        private List<int> CurrentRegionCaptureInputs()
            {
            var inputs = new List<int>();
            // Matches only names of the exact form produced by AssignInputs, such as "Region
            // Capture (Region 3)"; "BLACK" or any other source does not match.
            var regexFilter = new Regex("^Region Capture \\(Region \\d+\\)$");
            var _sessionHandler = SessionHandler.GetSessionHandler();

            // Scans slots 0 to 43 and stops at the first missing element, so a gap ends the scan
            // early. Example: if elements _0, _1 and _2 exist and only _1 carries "Region Capture
            // (Region 2)", the result is [2], because slot j maps to input j + 1.
            for (int j = 0; j < 44; j++)
                {
                XElement inputElement = _sessionHandler.GetXmlElement($"ExternalInputsVideo_{j}");
                if (inputElement == null)
                    {
                    break;
                    }
                if (inputElement.HasAttribute("SourceName") && regexFilter.IsMatch(inputElement.Attribute("SourceName").Value))
                    inputs.Add(j + 1);
                }
            return inputs;
            }

        /// <summary>
        /// Switches every active preset off. With checkAppState true, presets whose application
        /// model is currently live are left alone and the tracked editor window is not closed.
        /// </summary>
        public void DeactivatePresets(bool checkAppState = false)
            {
            m_RegionCaptureSettings.Sync();
            // ToList takes a snapshot because ChangePresetSelection changes IsActive, which would
            // otherwise alter the sequence being enumerated.
            foreach (var preset in m_RegionCaptureSettings.Presets.Where(x => x.IsActive).ToList())
                {
                if (checkAppState)
                    {
                    if (GetPresetsAppModel(preset)?.IsLive ?? false)
                        continue;
                    }
                // For an active preset this is the turning-off path, which clears the flag,
                // unhooks the app's running handler and blacks out auto-assigned inputs.
                ChangePresetSelection(preset);
                // Still active means ChangePresetSelection returned early, which happens when no
                // running AppModel matches the preset, so the flag is cleared here directly and
                // the inputs it used are sent to BLACK.
                if (preset.IsActive)
                    {
                    using (RootViewModel.ChangeBlock block = new RootViewModel.ChangeBlock(m_RegionCaptureSettings))
                        {
                        do
                            {
                            preset.IsActive = false;
                            }
                        while (!m_RegionCaptureSettings.ChangedAndSync(block));
                        }
                    if (preset.AutoAssign)
                        AssignInputs(preset, true);
                    }
                }
            // Called without an action, so any open editor or file-dialog host is closed and
            // nothing is re-run.
            if (!checkAppState)
                CaptureRegionsViewModel.EnsureSingleWindow();   // ensure RegionEditorWindow has given up window
            }
        /// <summary>
        /// Opens the region editor for a new preset. The app argument supplies the executable path;
        /// when it is null the path recorded by FilterAppPresets is used instead.
        /// </summary>
        public void LaunchNewRegionCaptureWindow(AppModel app = null)
            {
            // When another tracked window is open, it is closed and this call is re-queued through
            // the action, so the current pass stops and the re-run opens the editor once the slot
            // is free.
            if (!CaptureRegionsViewModel.EnsureSingleWindow(() => { LaunchNewRegionCaptureWindow(app);}))
                return; // this window is now a shell and the real window is being closed.

            var _withEditorPreset = app==null?new RegionEditorWindow(m_AppDesktopWindow, null, m_AppPresetsExePath): new RegionEditorWindow(m_AppDesktopWindow, null, app.ExePath);

            m_OurCurrentWindow = _withEditorPreset;

            // Closing the desktop window also closes the editor; the handler is removed in the
            // editor's Closed handler so the desktop window does not keep a reference to it.
            EventHandler _closerEvent = new EventHandler((s, e) =>  { _withEditorPreset.Close(); });
            m_AppDesktopWindow.Closed += _closerEvent;
            // Runs once the editor closes. Only a confirmed editor (ShowResult true) produces a
            // preset; in every case the closer hook is removed, the tracked window is cleared and
            // the editor is disposed.
            _withEditorPreset.Closed += new EventHandler((s, e) =>
                {
                    if (_withEditorPreset.ShowResult)
                        {
                        m_RegionCaptureSettings.Sync();
                        using (var _block = new RootViewModel.ChangeBlock(m_RegionCaptureSettings))
                            {
                            do
                                {
                                // Inside the retry loop each pass adds another default item, so
                                // the body is written to build the whole preset from the editor's
                                // state in one pass.
                                var _newPreset = (RegionCapturePreset) m_RegionCaptureSettings.AddDefaultItemToList("Presets");
                                _newPreset.Name = _withEditorPreset.EditorPreset.Name;
                                // Must run after Name is set, since it compares that name against
                                // all other presets and appends " 1", " 2" and so on when it is
                                // taken.
                                EnsureUniquePresetName(_newPreset);
                                _newPreset.AutoAssign = _withEditorPreset.EditorPreset.AutoAssignOnSelection;
                                _newPreset.BrowserUrl = _withEditorPreset.EditorPreset.BrowserUrl.Trim();
                                if (_withEditorPreset.EditorPreset.Application != null)
                                    {
                                    _newPreset.AppName = _withEditorPreset.EditorPreset.ApplicationName;
                                    _newPreset.ExePath = _withEditorPreset.EditorPreset.Application.ExePath;
                                    var windowCoords = _withEditorPreset.EditorPreset.Application.GetWindowCoords(0, false, true);
                                    if (windowCoords != null)
                                        {
                                        // Window coordinates are in device pixels with a dpi
                                        // percentage; dividing by dpi/100 stores a size
                                        // independent of scaling. Example: left 100, right 1300,
                                        // dpi 150 gives (1300 − 100) / 1.5 = 800 for WindowWidth.
                                        // A missing dpi counts as 100, so the scale is 1.
                                        double _scale = windowCoords.GetValueOrDefault("dpi", 100) / 100.0d;
                                        _newPreset.WindowWidth = (int)(Math.Abs(windowCoords.GetValueOrDefault("right", 0) - windowCoords.GetValueOrDefault("left", 0)) / _scale);
                                        _newPreset.WindowHeight = (int)(Math.Abs(windowCoords.GetValueOrDefault("bottom", 0) - windowCoords.GetValueOrDefault("top", 0)) / _scale);
                                        }
                                    }
                                // Regions are copied in the editor's order, which later becomes
                                // their 1-based position and the index attribute written to the
                                // XML.
                                foreach (CaptureRegion captureRegion in _withEditorPreset.EditorPreset.Regions)
                                    {
                                    var _newRegion = (Region) _newPreset.AddDefaultItemToList("Regions");
                                    _newRegion.Left = captureRegion.Left;
                                    _newRegion.Top = captureRegion.Top;
                                    _newRegion.Right = captureRegion.Right;
                                    _newRegion.Bottom = captureRegion.Bottom;
                                    _newRegion.Name = captureRegion.Name;
                                    _newRegion.AssignedInput = captureRegion.AssignedInput;
                                    _newRegion.AutoAssignable = captureRegion.AutoAssignable;
                                    }
                                }
                            while (!m_RegionCaptureSettings.ChangedAndSync(_block));
                            }
                        // Written only after a confirmed editor; a cancelled editor leaves both
                        // the settings and the file untouched.
                        SerializeSystemPresets();
                        }
                    m_AppDesktopWindow.Closed -= _closerEvent;
                    m_OurCurrentWindow = null;
                    _withEditorPreset.Dispose();
                });

            _withEditorPreset.Show();
            }
        /// <summary>
        /// Opens the editor on a copy of an existing preset and, on confirmation, writes the copy's
        /// values back into that same preset object.
        /// </summary>
        private void LaunchEditRegionCaptureWindow(RegionCapturePreset regionPreset)
            {
            // DeactivatePresets switches all active presets off, not only this one, and also
            // closes any tracked window before editing starts.
            if (regionPreset.IsActive)
                DeactivatePresets();

            // once a preset is committed:  it may NOT be edited.   
            var _presetsAppModel = GetPresetsAppModel(regionPreset);
            // Editing is refused while the running application model still holds this preset's
            // name as its launch preset, compared ordinally and case-sensitively.
            if (_presetsAppModel != null)
                {
                if (_presetsAppModel.RegionCapturePresetName?.Equals(regionPreset.Name, StringComparison.Ordinal) ?? false)
                    return;
                }
            if (!CaptureRegionsViewModel.EnsureSingleWindow(() => { LaunchEditRegionCaptureWindow(regionPreset); }))
                return; // this window is now a shell and the real window is being closed.

            // Make temp RegionPreset - if Edit '_OK' then it's imported into the Root of RegionCaptureSettings
            var _tempRegionPreset = new RegionPresetViewModel
                {
                Name = regionPreset.Name,
                AutoAssignOnSelection = regionPreset.AutoAssign,
                BrowserUrl = regionPreset.BrowserUrl,
                };
            // Regions are copied into CaptureRegion objects so that cancelling the editor leaves
            // the stored preset unchanged.
            foreach (Region region in regionPreset.Regions)
                {
                _tempRegionPreset.Regions.Add(new CaptureRegion { Name = region.Name, AutoAssignable = region.AutoAssignable, AssignedInput = region.AssignedInput, Left = region.Left, Top = region.Top, Right = region.Right, Bottom = region.Bottom });
                }
            _tempRegionPreset.Application = _presetsAppModel;

            RegionEditorWindow _withEditorPreset = new RegionEditorWindow(m_AppDesktopWindow, _tempRegionPreset, null);
            // The stored size is passed in; if the editor leaves StoredWindowWidth at zero, the
            // size is measured again from the live window when saving.
            _withEditorPreset.StoredWindowWidth = regionPreset.WindowWidth;
            _withEditorPreset.StoredWindowHeight = regionPreset.WindowHeight;

            m_OurCurrentWindow = _withEditorPreset;

            EventHandler _closerEvent = new EventHandler((s, e) => { _withEditorPreset.Close(); });
            m_AppDesktopWindow.Closed += _closerEvent;
            _withEditorPreset.Closed += new EventHandler((s, e) =>
            {
                if (_withEditorPreset.ShowResult)
                {
                    m_RegionCaptureSettings.Sync();
                    using (var _block = new RootViewModel.ChangeBlock(m_RegionCaptureSettings))
                    {
                        do
                        {
                            var _editedPreset = regionPreset;
                            _editedPreset.Name = _tempRegionPreset.Name;
                            EnsureUniquePresetName(_editedPreset);
                            _editedPreset.AutoAssign = _tempRegionPreset.AutoAssignOnSelection;
                            _editedPreset.BrowserUrl = _withEditorPreset.EditorPreset.BrowserUrl.Trim();
                            if (_withEditorPreset.EditorPreset.Application != null)
                            {
                                _editedPreset.AppName = _withEditorPreset.EditorPreset.ApplicationName;
                                _editedPreset.ExePath = _withEditorPreset.EditorPreset.Application.ExePath;
                                // A non-zero StoredWindowWidth keeps the existing WindowWidth and
                                // WindowHeight; with zero the same dpi-scaled measurement as for a
                                // new preset is taken.
                                if (_withEditorPreset.StoredWindowWidth == 0) // Use the window size as found on disk (no override from edit session)
                                {
                                    var windowCoords = _withEditorPreset.EditorPreset.Application.GetWindowCoords(0, false, true);
                                    if (windowCoords != null)
                                    {
                                        double _scale = windowCoords.GetValueOrDefault("dpi", 100) / 100.0d;
                                        _editedPreset.WindowWidth = (int)(Math.Abs(windowCoords.GetValueOrDefault("right", 0) - windowCoords.GetValueOrDefault("left", 0)) / _scale);
                                        _editedPreset.WindowHeight = (int)(Math.Abs(windowCoords.GetValueOrDefault("bottom", 0) - windowCoords.GetValueOrDefault("top", 0)) / _scale);
                                    }
                                }
                            }
                            // Regions are replaced wholesale rather than merged, so deleted or
                            // reordered regions in the editor are reflected exactly.
                            _editedPreset.Clear("Regions");
                            foreach (CaptureRegion captureRegion in _withEditorPreset.EditorPreset.Regions)
                            {
                                var _newRegion = (Region)_editedPreset.AddDefaultItemToList("Regions");
                                _newRegion.Left = captureRegion.Left;
                                _newRegion.Top = captureRegion.Top;
                                _newRegion.Right = captureRegion.Right;
                                _newRegion.Bottom = captureRegion.Bottom;
                                _newRegion.Name = captureRegion.Name;
                                _newRegion.AssignedInput = captureRegion.AssignedInput;
                                _newRegion.AutoAssignable = captureRegion.AutoAssignable;
                            }
                        }
                        while (!m_RegionCaptureSettings.ChangedAndSync(_block));
                    }
                    SerializeSystemPresets();
                }
                m_AppDesktopWindow.Closed -= _closerEvent;
                m_OurCurrentWindow = null;
                _withEditorPreset.Dispose();
            });
            _withEditorPreset.Show();
        }
        /// <summary>
        /// Deletes a preset from both the filtered and the shared list, then saves. It does nothing
        /// while the preset is active or while its running app model holds the preset's name as its
        /// launch preset.
        /// </summary>
        private void RemovePreset(RegionCapturePreset regionPreset)
            {
            if (regionPreset.IsActive)
                return;     // cannot remove one that is live.

            var _presetsAppModel = GetPresetsAppModel(regionPreset);
            if (_presetsAppModel != null)
                {
                if (_presetsAppModel.RegionCapturePresetName?.Equals(regionPreset.Name, StringComparison.Ordinal) ?? false)
                    return;
                }

            // Remove on the filtered list is harmless when the preset belongs to another
            // application, because it is simply not found there.
            m_AppsPresets.Remove(regionPreset);
            m_RegionCaptureSettings.Sync();
            using (var _block = new RootViewModel.ChangeBlock(m_RegionCaptureSettings))
                {
                do
                    {
                    // The index is looked up again on each pass of the retry loop, and a result of
                    // -1 (already gone) skips the removal.
                    int indexOf = m_RegionCaptureSettings.Presets.IndexOf(regionPreset);
                    if (indexOf >= 0)
                        {
                        m_RegionCaptureSettings.RemoveFromList(indexOf, "Presets");
                        }
                    }
                while (!m_RegionCaptureSettings.ChangedAndSync(_block));
                }
            // An open editor whose application model is the same one this preset maps to is
            // closed, so it cannot save back to the removed preset.
            if (m_OurCurrentWindow is RegionEditorWindow)
                {
                var editorWindow = m_OurCurrentWindow as RegionEditorWindow;
                if (editorWindow.EditorPreset.Application == GetPresetsAppModel(regionPreset))
                    editorWindow.Close();    // the preset window may be open on your behalf: remove it also.
                }
    
            SerializeSystemPresets();
            }
        /// <summary>
        /// A preset is remembered with an AppModel.   If the application is not currently running, a choice of preset will cause it to be launched.
        /// this event will fire when the app enters a running state.
        /// </summary>
        private void AppStartupForPreset(object sender, bool isRunning)
            {
            // Fires on the app's running-state change. Only a start is handled, and the handler
            // removes itself first so it acts once per launch started by ChangePresetSelection.
            if (!(sender is AppModel appModel))
                return;
            if (!isRunning)
                return;

            appModel.IsRunningChanged -= AppStartupForPreset;

            // An empty RegionCapturePresetName means the launch was not started for a preset, or
            // the request was withdrawn.
            if (string.IsNullOrEmpty(appModel.RegionCapturePresetName))
                return;

            RegionCapturePreset preset = null;
            using (var _block = new RootViewModel.ChangeBlock(m_RegionCaptureSettings))
                {
                do
                    {
                    // Matches on executable file name (case-insensitive suffix of the stored path)
                    // and exact preset name. SingleOrDefault throws if more than one preset
                    // matches both.
                    preset = m_RegionCaptureSettings.Presets.SingleOrDefault(x => (x.ExePath?.EndsWith(System.IO.Path.GetFileName(appModel.ExePath), StringComparison.OrdinalIgnoreCase) ?? false) && (x.Name==appModel.RegionCapturePresetName));
                    } while (!m_RegionCaptureSettings.ChangedAndSync(_block));
                }
            // On this second call the app is running, so ChangePresetSelection takes the running
            // branch and actually activates the preset.
            if (preset != null)
                {
                NetUtilities.InvokeIfNecessary(new Action(() => { ChangePresetSelection(preset); }));      // this MUST be outside the change block.  
                }
            }
        /// <summary>
        /// One-shot handler for the app stopping: it unhooks itself, marks the app model for reset
        /// and clears IsActive on every preset whose AppName equals the app's Name. Inputs are not
        /// reassigned here.
        /// </summary>
        private void RunningStateChange(object sender, bool isRunning)
            {
            if (!(sender is AppModel appModel))
                return;
            if (isRunning)
                return;

            appModel.IsRunningChanged -= RunningStateChange;

            // The app was closed. The presets need to be put back to black.
            appModel.RegionCaptureReset = true; //the preset that was set by a PresetSelection that launched it
            using (var _block = new RootViewModel.ChangeBlock(m_RegionCaptureSettings))
                {
                do
                    {
                    m_RegionCaptureSettings.Presets.Where(x => x.AppName == appModel.Name).ToList().ForEach(p => { p.IsActive = false; });
                    } while (!m_RegionCaptureSettings.ChangedAndSync(_block));
                }
            }
        /// <summary>
        /// Routes video inputs through shortcuts. Normally each auto-assignable region with an
        /// input of at least 1 is set to "Region Capture (Region n)", and any other input still
        /// showing a region capture goes to BLACK. With backToBlack, only the inputs this preset
        /// maps that currently show a region capture are set to BLACK.
        /// </summary>
        private void AssignInputs(RegionCapturePreset regionPreset, bool backToBlack = false)
            {
            int regionCount = 0;
            var assignedInputs = new List<int>();
            // Read once before any shortcut fires, so the sweep below works from the state before
            // this call.
            var currentRegionCaptureInputs = CurrentRegionCaptureInputs();
            foreach (Region region in regionPreset.Regions)
                {
                // Counts every region, including ones not auto-assignable, so n in the source name
                // is the region's 1-based position in the preset.
                regionCount++;
                if (region.AutoAssignable)
                    {
                    // Inputs below 1 mean unassigned; regions past the 50th are never routed.
                    if ((region.AssignedInput >= 1) && (regionCount <= 50))
                        {
                        // In back-to-black mode, inputs not currently showing a region capture are
                        // left alone so another source is not overwritten.
                        if (!backToBlack || currentRegionCaptureInputs.Contains(region.AssignedInput))
                            {
                            var _withShortcutEventArgs = new ComponentsShortcuts.ShortcutEventArgs();
                            _withShortcutEventArgs.ShortcutName = $"input{region.AssignedInput}_video_source";
                            // Example: a preset whose third region is auto-assignable with
                            // AssignedInput 5 sends shortcut "input5_video_source" with
                            // source_name "Region Capture (Region 3)".
                            _withShortcutEventArgs.SetValue("source_name", (backToBlack ? "BLACK" : $"Region Capture (Region {regionCount})"));
                            ComponentsShortcuts.Shortcuts.GetShortcuts().TriggerShortcut(_withShortcutEventArgs.ShortcutName, _withShortcutEventArgs, false);
                            assignedInputs.Add(region.AssignedInput);
                            }
                        }
                    }
                }
            // Example: current region-capture inputs [5, 7] and assigned [5] leave 7, which is set
            // to BLACK so stale regions from a previous preset stop showing.
            if (!backToBlack)
                {
                foreach(int inputToBlack in currentRegionCaptureInputs.Except(assignedInputs))
                    {
                    var _withShortcutEventArgs = new ComponentsShortcuts.ShortcutEventArgs();
                    _withShortcutEventArgs.ShortcutName = $"input{inputToBlack}_video_source";
                    _withShortcutEventArgs.SetValue("source_name", "BLACK");
                    ComponentsShortcuts.Shortcuts.GetShortcuts().TriggerShortcut(_withShortcutEventArgs.ShortcutName, _withShortcutEventArgs, false);
                    }
                }
            }
        /// <summary>
        /// Toggles a preset. Turning off clears it and blacks out its inputs. Turning on a preset
        /// for a stopped app launches the app and finishes later via AppStartupForPreset. Turning
        /// on for a running app deactivates the active presets, activates this one, hooks the stop
        /// handler and assigns inputs. Both paths then update the app's target window, size,
        /// browser URL, live flag and fire the change shortcut.
        /// </summary>
        private void ChangePresetSelection(RegionCapturePreset regionPreset)
            {
            AppModel appModel = GetPresetsAppModel(regionPreset);
            if (appModel == null)   // We should never get here as if the preset doesn't exist (OR if its the outter RegionCapture class instead) this won't be called.
                return;

            m_RegionCaptureSettings.Sync();

            // The current IsActive decides the direction, so calling this twice on the same preset
            // switches it on and then off again.
            if (regionPreset.IsActive)      // turning off
                {
                using (var _block = new RootViewModel.ChangeBlock(m_RegionCaptureSettings))
                    {
                    do
                        {
                        regionPreset.IsActive = false;
                        } while (!m_RegionCaptureSettings.ChangedAndSync(_block));
                    }
                appModel.IsRunningChanged -= RunningStateChange;
                appModel.RegionCaptureReset = true;
                appModel.IsLive = false;    // This will trigger backtoblack also
                if (regionPreset.AutoAssign)
                    AssignInputs(regionPreset, true);
                }
            else       // turning on
                {
                // For a stopped app only the launch is requested; the preset name is stored on the
                // model so AppStartupForPreset can find the preset when the app reports running.
                if (!appModel.IsRunning)    // it may be running - it will only have AppLaunchEnabled etc set up correctly for a brand new presets launch
                    {
                    appModel.RegionCapturePresetName = regionPreset.Name;
                    // Removing before adding keeps at most one subscription even when the preset
                    // is selected repeatedly before the app starts.
                    appModel.IsRunningChanged -= AppStartupForPreset;
                    appModel.IsRunningChanged += AppStartupForPreset;
                    appModel.AppLaunchIsEnabled = true;
                    appModel.LaunchNormalizeOrMinimize(Window.GetWindow(m_AppDesktopWindow), true);
                    return; // the app will be launched, & come back when its ready - AppStartupForPreset will be called to put this back on.
                    }
                else
                    {
                    // Clearing the name stops a pending AppStartupForPreset from later
                    // re-selecting a preset for this app.
                    appModel.RegionCapturePresetName = null;
                    appModel.AppLaunchIsEnabled = true;
                    appModel.LaunchNormalizeOrMinimize(Window.GetWindow(m_AppDesktopWindow), true);
                    }

                // Turn off the other presets for this app (only)     
                using (var _block = new RootViewModel.ChangeBlock(m_RegionCaptureSettings))
                    {
                    do
                        {
                        // Each currently active preset is cleared and, when its app model is
                        // found, that model is reset and taken off live before this preset's own
                        // state is set.
                        m_RegionCaptureSettings.Presets.Where(x => x.IsActive).ToList().ForEach(p => {
                            p.IsActive = false;
                            AppModel pAppModel = GetPresetsAppModel(p);
                            if (pAppModel!=null)
                                {
                                appModel.IsRunningChanged -= RunningStateChange;
                                pAppModel.RegionCaptureReset = true;
                                pAppModel.IsLive = false;   // This will trigger BackToBlack also

                                }
                            });
                        // Active only if the app is still running at this point; if it is not, the
                        // steps below leave inputs and handlers unchanged.
                        regionPreset.IsActive = appModel?.IsRunning ?? false;
                    } while (!m_RegionCaptureSettings.ChangedAndSync(_block));
                    }
                // The stop handler subscribed here is the one RunningStateChange removes from
                // itself when the app exits.
                if (regionPreset.IsActive)          // May not be active if the app is not running
                    {
                    appModel.IsRunningChanged += RunningStateChange;

                    if (regionPreset.AutoAssign)
                        AssignInputs(regionPreset);
                    }
                }

            // A process that cannot be found gives IntPtr.Zero.
            appModel.TargetWindow = appModel.GetRunningProcess()?.TargetWindow ?? IntPtr.Zero;  // Let the outter RegionCapture window know the latest target window
            if (regionPreset.IsActive)
                {
                // Fit windows to preset WindowStorage of size (as per the monitor they were saved on)
                appModel.RestorePresetSize(regionPreset.WindowWidth, regionPreset.WindowHeight);
                if (appModel.IsRegionBrowser && regionPreset.BrowserUrl.IsNOTNullOrEmptyOrEmptySpace())
                    RegionEditorWindow.SendRegionBrowserUrl(regionPreset.BrowserUrl);
                }
            // Set after the size and URL steps so the live flag reflects the final IsActive for
            // both the on and off paths.
            appModel.IsLive = regionPreset.IsActive;

            // Notifies shortcut listeners after every toggle, including the off path.
            ComponentsShortcuts.Shortcuts.GetShortcuts().TriggerShortcutNoLog("region_capture_preset_changed");
            }
        /// <summary>
        /// Acts on the app of the last FilterAppPresets call; does nothing when no running
        /// region-capture app matches that path.
        /// </summary>
        private void FitPresetsAppToScreen()
            {
            GetPresetsAppModel(m_AppPresetsExePath)?.PseudoMaximize(true);
            }
        /// <summary>
        /// Shows a file dialog from a hidden, borderless, topmost host window, and returns true
        /// only when the dialog reports true; a null result becomes false.
        /// </summary>
        private Boolean? ShowDialogTopMost(FileDialog fileDialog)
            {
            // The host is recorded in m_OurCurrentWindow, so EnsureSingleWindow can close it, and
            // it is cleared again once the dialog returns.
            Window _fileDialogWindow = new Window();                                // for hosting the Dialog 
            m_OurCurrentWindow = _fileDialogWindow;                                 // to ensure only one dialog   
            _fileDialogWindow.ResizeMode = ResizeMode.NoResize;
            _fileDialogWindow.WindowStyle = WindowStyle.None;
            _fileDialogWindow.Topmost = true;
            _fileDialogWindow.Visibility = Visibility.Hidden;
            _fileDialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _fileDialogWindow.Content = fileDialog;                                 // host the parent Dialog

            bool? result = false;
            // The file dialog runs from the host's Loaded event, so it is shown while the host's
            // own modal loop is running; the host is closed as soon as the dialog returns, which
            // ends ShowDialog below.
            _fileDialogWindow.Loaded += (s, e) => { result = fileDialog.ShowDialog(); _fileDialogWindow.Close(); }; // due to the Window's ownership, the Dialog still appears on top.
            _fileDialogWindow.ShowDialog();
            _fileDialogWindow.Close();
            m_OurCurrentWindow = null;
            return result.GetValueOrDefault();
            }
        /// <summary>
        /// Returns true when no tracked window is open. Otherwise it closes that window, clears the
        /// slot, passes the action to Dispatch so the caller can run again later, and returns false
        /// so the current call stops.
        /// </summary>
        public static bool EnsureSingleWindow(Action action = null)
            {
            if (m_OurCurrentWindow != null)
                {
                m_OurCurrentWindow?.Close(); // take it from here
                m_OurCurrentWindow = null;
                action?.Dispatch();
                return false;   // this window is.. just the shell
                }
            return true;    // singleton instance is alive.  Window is the real thing
            }

        /// <summary>
        /// Merges presets from a chosen XML file into the shared list. All active presets are
        /// switched off first, names that clash get numeric suffixes, and the merged list is saved
        /// only when the import reports success.
        /// </summary>
        private void ImportPresets()
            {
            if (!CaptureRegionsViewModel.EnsureSingleWindow(() => { ImportPresets();}))
                return; // this window is now a shell and the real window is being closed.

            var dlg = new OpenFileDialog()
                {
                Title = "Import Application Capture Presets",
                Filter = "Capture Presets (*.xml)|*.xml",
                };
            var initDir = SessionHandler.GetSessionHandler().GetAttribute("LastImportDir", "CapturePreset_Settings");
            if (!string.IsNullOrEmpty(initDir))
                dlg.InitialDirectory = initDir;
            if (ShowDialogTopMost(dlg) == true)
                {
                // Deactivation happens before the file is read, so imported presets never replace
                // one that is live.
                DeactivatePresets();
                if (!DeserializePresets(dlg.FileName, true))
                    NotificationSystem.Instance.AddMessage($"Error loading capture presets from file {dlg.FileName}", PriorityLevel.Error, false, false);
                else
                    SerializeSystemPresets();
                // The folder is remembered even when loading failed, so the next import starts in
                // the same place.
                string directory = System.IO.Path.GetDirectoryName(dlg.FileName);
                SessionHandler.GetSessionHandler().SetAttribute("LastImportDir", directory, "CapturePreset_Settings", true);
                }
            }   
        /// <summary>
        /// Writes every preset in the shared list, not only the filtered application's presets, to
        /// a user-chosen XML file, then remembers its folder.
        /// </summary>
        private void ExportPresets()
            {
            if (!CaptureRegionsViewModel.EnsureSingleWindow(() => { ExportPresets(); }))
                return; // this window is now a shell and the real window is being closed.

            var dlg = new SaveFileDialog()
                {
                Title = "Export Application Capture Presets",
                Filter = "Capture Presets (*.xml)|*.xml",
                DefaultExt = "xml",
                FileName = "MyCapturePresets",
                CheckPathExists = true
                };
            var initDir = SessionHandler.GetSessionHandler().GetAttribute("LastExportDir", "CapturePreset_Settings");
            if (!string.IsNullOrEmpty(initDir))
                dlg.InitialDirectory = initDir;
            
            if (ShowDialogTopMost(dlg) == true)
                {
                if (!SerializePresets(dlg.FileName))
                    NotificationSystem.Instance.AddMessage($"Error saving capture presets to file {dlg.FileName}", PriorityLevel.Error, false, false);
                string directory = System.IO.Path.GetDirectoryName(dlg.FileName);
                SessionHandler.GetSessionHandler().SetAttribute("LastExportDir", directory, "CapturePreset_Settings", true);
                }
            }

        /// <summary>
        /// Appends " 1", " 2" and so on until no other preset object has the same name. Example:
        /// with "Main" and "Main 1" already used by other presets, a new "Main" becomes "Main 2".
        /// </summary>
        private void EnsureUniquePresetName(RegionCapturePreset regionPreset)
            {
            // Editor users may not know what else is called. Detect multiples and append a trailing number.

            string testName = regionPreset.Name;
            uint uniqueNumber = 0;
            // ReferenceEquals excludes the preset itself, so an edited preset keeping its own name
            // is not renamed.
            while (m_RegionCaptureSettings.Presets.Any( x=> (x.Name == testName)&&(!object.ReferenceEquals(x,regionPreset))))
                {
                uniqueNumber++;
                testName = $"{regionPreset.Name} {uniqueNumber}";
                }
            if (testName != regionPreset.Name)
                regionPreset.Name = testName;
            }

        /// <summary>
        /// Finds the first running process model flagged as a region-capture app whose executable
        /// path ends with the preset's executable file name, compared case-insensitively; null when
        /// none matches.
        /// </summary>
        private AppModel GetPresetsAppModel(RegionCapturePreset regionPreset)
            {
            return ProcessOrchestrator.GetProcesses()
                .FirstOrDefault(kv => kv.Value.IsRegionCaptureApp && (kv.Value.ExePath?.EndsWith(System.IO.Path.GetFileName(regionPreset.ExePath),StringComparison.OrdinalIgnoreCase) ?? false)).Value;
            }
        /// <summary>
        /// Same lookup as the preset overload but from a raw executable path.
        /// </summary>
        private AppModel GetPresetsAppModel(string exePath)
            {
            return ProcessOrchestrator.GetProcesses()
                .FirstOrDefault(kv => kv.Value.IsRegionCaptureApp && (kv.Value.ExePath?.EndsWith(System.IO.Path.GetFileName(exePath),StringComparison.OrdinalIgnoreCase) ?? false)).Value;
            }
        /// <summary>
        /// Rebuilds AppsPresets for one application by matching AppName to the model's Name, and
        /// records its executable path and running state for the bound view.
        /// </summary>
        public void FilterAppPresets(AppModel appModel)
            {
            m_AppsPresets.Clear();
            m_AppsPresets.AddRange(RegionPresets.Where(x => x.AppName == appModel.Name));
            m_AppPresetsExePath = appModel.ExePath;
            AppsPresetsPresent = m_AppsPresets.Any();
            AppIsRunning = appModel.IsRunning;
            }

        /// <summary>
        /// Returns the first existing CapturePresets.xml across the configured directories in their
        /// listed order. With findWriteableLocation, a directory without the file is tried by
        /// creating an empty one, skipping paths containing the debug configuration folder. Returns
        /// an empty string when nothing is found or creatable.
        /// </summary>
        private static string FindPresetsFile(bool findWriteableLocation = false)
            {
            try // Any fail while searching the directories should not be fatal.
                {
                IEnumerable<string> directories = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.IFR_CONFIG_FILE_DIR);
                foreach (string directory in directories)
                    {
                    string presetsFilepath = System.IO.Path.Combine(directory, "CapturePresets.xml");

                    // An existing file anywhere in the list wins over creating a new one, even in
                    // an earlier directory.
                    if (System.IO.File.Exists(presetsFilepath))
                        return presetsFilepath;
                    // if we're not a developer machine, look for somewhere we can WRITE this file.  
                    if (findWriteableLocation && !presetsFilepath.Contains(@"Common\Bin\Debug\Configuration",StringComparison.OrdinalIgnoreCase))
                        {
                        try
                            {
                            // Creating and closing an empty file proves the location is writable;
                            // a failure is logged and the next directory is tried.
                            using(System.IO.File.Create(presetsFilepath)) {}
                            return presetsFilepath;
                            }
                        catch (Exception e)
                            {
                            DebugOut.FrameworkDebugOutput(e.Message, "region_capture");
                            }   
                        }
                    }
                }
            catch (Exception e) 
                {
                DebugOut.FrameworkDebugOutput(e.Message, "region_capture");
                }
            return string.Empty;
            }
        /// <summary>
        /// Saves on a thread-pool task under the file lock; async void, so callers neither wait for
        /// it nor see its failures.
        /// </summary>
        private async void SerializeSystemPresets()
            {
            await System.Threading.Tasks.Task.Run(() =>
                {
                lock (m_presetsFileLock)
                    {
                    // On the first save the path is resolved for writing and cached only if the
                    // write succeeds, so a failed first save is retried on the next call.
                    if (string.IsNullOrEmpty(m_presetsFilepath))
                        {
                        string _plausibleFilepath = FindPresetsFile(true);   // this is going to write, so look for somewhere that's accessible
                        if (!string.IsNullOrEmpty(_plausibleFilepath))
                            m_presetsFilepath = SerializePresets(_plausibleFilepath) ? _plausibleFilepath : string.Empty;
                        return;
                        }
                    SerializePresets(m_presetsFilepath);
                    }
                });
            }
        /// <summary>
        /// Builds the whole XML document in memory before touching disk. Returns false and logs on
        /// any exception.
        /// </summary>
        private bool SerializePresets(string filePath)
            {
            bool saveSucceeded = false;
            try
                {
                var doc = new XmlDocument();
                XmlElement rectangles = doc.CreateElement("CapturePresets");
                foreach (RegionCapturePreset regionPreset in RegionPresets)
                    {
                    XmlElement preset = doc.CreateElement("CapturePreset");
                    preset.SetAttribute("name", regionPreset.Name);
                    preset.SetAttribute("auto_assign", regionPreset.AutoAssign.ToString());
                    preset.SetAttribute("exe_path", regionPreset.ExePath);
                    // browser_url is written only when it holds non-blank text; the loader treats
                    // a missing attribute as empty.
                    if (regionPreset.BrowserUrl.IsNOTNullOrEmptyOrEmptySpace())
                        preset.SetAttribute("browser_url", regionPreset.BrowserUrl);
                    // Store the size as determined when the preset is run for the display device it used. (mind the Display could be changed to another when used)
                    preset.SetAttribute("window_width", regionPreset.WindowWidth.ToString());
                    preset.SetAttribute("window_height", regionPreset.WindowHeight.ToString());
                    // index starts at 1 and records each region's order, which the loader sorts
                    // by.
                    int _index = 1;
                    foreach (Region region in regionPreset.Regions)
                        {
                        XmlElement assignment = doc.CreateElement("Region");
                        assignment.SetAttribute("name", region.Name);
                        assignment.SetAttribute("auto_assignable", region.AutoAssignable.ToString());
                        assignment.SetAttribute("assigned_input", region.AssignedInput.ToString());
                        assignment.SetAttribute("left", region.Left.ToString());
                        assignment.SetAttribute("right", region.Right.ToString());
                        assignment.SetAttribute("top", region.Top.ToString());
                        assignment.SetAttribute("bottom", region.Bottom.ToString());
                        assignment.SetAttribute("index", _index.ToString());    // as there is no OrderBy for XmlNodeList we specify index of collection to keep the story.
                        _index++;
                        preset.AppendChild(assignment);
                        }
                    rectangles.AppendChild(preset);
                    }
                doc.AppendChild(rectangles);
                // The existing file is moved to ".lkg" before saving and deleted after; if the
                // save throws in between, the ".lkg" copy stays and the loader falls back to it.
                if (System.IO.File.Exists(filePath))
                    {
                    string fileNameLkg = filePath + ".lkg";
                    if (System.IO.File.Exists(fileNameLkg))
                        System.IO.File.Delete(fileNameLkg);

                    System.IO.File.Move(filePath, fileNameLkg);
                    doc.Save(filePath);
                    System.IO.File.Delete(fileNameLkg);
                    }
                else
                    doc.Save(filePath);
                saveSucceeded = true;
                }
            catch (Exception ex)
                {
                DebugOut.FrameworkDebugOutput(ex.Message, "region_capture");
                }
            return saveSucceeded;
            }
        /// <summary>
        /// Loads the presets file on a thread-pool task under the file lock, only while no path has
        /// been cached yet.
        /// </summary>
        private async void DeserializeSystemPresets()
            {
            await Task.Run(() =>
                {
                lock (m_presetsFileLock)
                    {
                    if (string.IsNullOrEmpty(m_presetsFilepath))
                        {
                        string _findFilepath = FindPresetsFile();   // this is going to READ only
                        if (!string.IsNullOrEmpty(_findFilepath))
                            {
                            // The path is cached only when loading produced at least one preset,
                            // so an empty or unreadable file leaves the cache empty.
                            m_presetsFilepath = DeserializePresets(_findFilepath) ? _findFilepath : string.Empty;
                            if (string.IsNullOrEmpty(m_presetsFilepath))                // LSKG logic
                                {
                                // Fallback to the ".lkg" copy left by an interrupted save; on
                                // success the cached path is the main file name, so the next save
                                // rewrites the main file.
                                if (System.IO.File.Exists(_findFilepath+".lkg"))
                                    m_presetsFilepath = DeserializePresets(_findFilepath + ".lkg") ? _findFilepath : string.Empty;
                                }
                            }
                        }
                    }
                }
            );
            }
        /// <summary>
        /// Reads an XML presets file into the shared settings. Without mergeImported the existing
        /// presets are cleared first. Success means the shared list holds at least one preset
        /// afterwards, so a merge into a non-empty list reports success even if nothing was
        /// imported.
        /// </summary>
        private bool DeserializePresets(string filePath, bool mergeImported = false)
            {
            bool loadSucceeded = false;
            m_RegionCaptureSettings.Sync();
            using (var _block = new RootViewModel.ChangeBlock(m_RegionCaptureSettings))
                {
                do
                    {
                    try
                        {
                        var doc = new XmlDocument();
                        doc.Load(filePath);
                        // A wrong root element returns false straight out of the retry loop,
                        // before any presets are cleared.
                        if (doc.DocumentElement.Name != "CapturePresets")
                            return false;
                        if (!mergeImported)
                            m_RegionCaptureSettings.Clear("Presets");
                        XmlNodeList presetNodes = doc.GetElementsByTagName("CapturePreset");
                        foreach (XmlNode rectNode in presetNodes)
                            {
                            // Keyed by the index attribute, so regions can be written back in
                            // their saved order whatever their order in the file.
                            Dictionary<int, CaptureRegion> regions = new Dictionary<int,CaptureRegion>();
                            foreach (XmlNode regionNode in rectNode.ChildNodes)
                                {
                                if (regionNode.Name != "Region")
                                    continue;
                                try
                                    {
                                    CaptureRegion r = new CaptureRegion();
                                    r.Name = regionNode.Attributes.GetNamedItem("name").Value;
                                    r.AutoAssignable = regionNode.Attributes.GetNamedItem("auto_assignable").Value == "True";
                                    r.AssignedInput = int.Parse(regionNode.Attributes.GetNamedItem("assigned_input").Value);
                                    r.Left = int.Parse(regionNode.Attributes.GetNamedItem("left").Value);
                                    r.Right = int.Parse(regionNode.Attributes.GetNamedItem("right").Value);
                                    r.Top = int.Parse(regionNode.Attributes.GetNamedItem("top").Value);
                                    r.Bottom = int.Parse(regionNode.Attributes.GetNamedItem("bottom").Value);
                                    // A missing attribute or a non-integer value throws, and the
                                    // catch below skips only that region.
                                    int index = int.Parse(regionNode.Attributes.GetNamedItem("index").Value);

                                    // A repeated index makes Add throw, so the later duplicate
                                    // region is skipped.
                                    regions.Add(index, r);
                                    }
                                catch
                                    {
                                    // Not a valid rectangle node, keep going and add as many valid ones as we can find.
                                    }
                                }
                            // A preset with no valid regions is not loaded at all.
                            if (regions.Any())
                                {
                                string regionRectName = rectNode.Attributes.GetNamedItem("name")?.Value ?? string.Empty;
                                bool autoAssign = (rectNode.Attributes.GetNamedItem("auto_assign")?.Value ?? string.Empty) == "True";
                                string exePath = rectNode.Attributes.GetNamedItem("exe_path")?.Value ?? string.Empty;
                                string browserUrl = rectNode.Attributes.GetNamedItem("browser_url")?.Value ?? string.Empty;
                                // Missing sizes become 0; a non-integer value throws into the
                                // outer catch, which stops reading the remaining presets in the
                                // file.
                                int windowWidth = int.Parse(rectNode.Attributes.GetNamedItem("window_width")?.Value ?? "0");
                                int windowHeight = int.Parse(rectNode.Attributes.GetNamedItem("window_height")?.Value ?? "0");

                                // Presets without a name or exe_path are skipped.
                                if (!string.IsNullOrEmpty(regionRectName) && !string.IsNullOrEmpty(exePath))
                                    {
                                    var _loadedPreset = (RegionCapturePreset)m_RegionCaptureSettings.AddDefaultItemToList("Presets");
                                    _loadedPreset.Name = regionRectName;
                                    if (mergeImported)
                                        EnsureUniquePresetName(_loadedPreset);
                                    _loadedPreset.AutoAssign = autoAssign;
                                    _loadedPreset.ExePath = exePath;
                                    _loadedPreset.BrowserUrl = browserUrl;
                                    // Example: exe_path "C:\Apps\Viewer.exe" gives AppName
                                    // "Viewer", which FilterAppPresets and RunningStateChange
                                    // compare against the app model's Name.
                                    _loadedPreset.AppName = System.IO.Path.GetFileNameWithoutExtension(exePath);
                                    _loadedPreset.WindowWidth = windowWidth;
                                    _loadedPreset.WindowHeight = windowHeight;
                                    // Regions are added in ascending index order, e.g. indices 3,
                                    // 1, 2 in the file load as 1, 2, 3.
                                    foreach (CaptureRegion region in from regKeyValue in regions.OrderBy(kv => kv.Key) select regKeyValue.Value)
                                            {
                                            var _loadedRegion = (Region)_loadedPreset.AddDefaultItemToList("Regions");
                                            _loadedRegion.Left = region.Left;
                                            _loadedRegion.Top = region.Top;
                                            _loadedRegion.Right = region.Right;
                                            _loadedRegion.Bottom = region.Bottom;
                                            _loadedRegion.Name = region.Name;
                                            _loadedRegion.AssignedInput = region.AssignedInput;
                                            _loadedRegion.AutoAssignable = region.AutoAssignable;
                                            }
                                    }
                                }
                            }

                        // Measured over the whole shared list, not just this file's presets.
                        loadSucceeded = m_RegionCaptureSettings.Presets.Any();
                        }
                    catch (Exception ex)
                        {
                        DebugOut.FrameworkDebugOutput(ex.Message, "region_capture");
                        }
                    } while (!m_RegionCaptureSettings.ChangedAndSync(_block));
                }
            return loadSucceeded;
            }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters pass their property name explicitly; CallerMemberName fills it only when a
        /// caller omits it.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
            {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

        }
    }
