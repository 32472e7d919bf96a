using FrameWork.Communication3.CLR.Experimental;
using FrameWork.Versions.CLR;
using FrameWork.Win32Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

using Components.UI.Config;
using Components.UI.Macros.Input;
using Components.UI.Shortcuts;

using Framework.UI.Localization;

namespace Components.UI.Macros
{
    public sealed partial class ConfigurationManager
    {
        // Removing Feature for Version 7.1 (additional QC required)
        private const bool EnableOSCFolders = false;
        // Removing Feature for Version 7.1 (additional QC required)
        private const bool EnableSessionFolders = false;
        private const int MAX_COLUMNS = 19;

        #region Private Properties

        private static List<IMacroManagerComponent> ManagerComponents;
        private static List<IMacroWebInterface> WebInterfaceComponents;
        private static object UpdateSync;
        private static object SyncObject;

        private static bool isLoading;
        private static bool IsUpdating;
        private static bool AreCliboardItemsFromCut;
        private static bool AreSessionFoldersEnabled;
        private static bool AreKeyframesEnabled;
        private static bool _SendNotificationSystem;
        private static long _IsPlayingCount;
        private static int _IsRecordingCount;
        private static int _SurfacePlayCount;

        private static bool IgnoreNameChanges;
        private static bool IgnoreLoopChanges;
        private static bool IgnoreFavoriteChanges;
        private static bool IgnorePlayspeedChanges;
        internal static bool IgnoreIsDisabledChanges;

        private static MacroController RecordingItem;
        private static MacroController SessionFolder;
        private static MacroController LastSelectedItem;
        internal static List<Gesture> Gestures;
        private static List<MacroExplorerController> Editors;
        private static List<MacroController> ClipboardItems;
        private static List<Gesture> NonbindableGestures;

        private static CommunicationsServer OSCListener;
        private static CommunicationsServer InputListener;
        private static CommunicationsServer SurfaceListener;
        private static object SyncPendingListeners;
        private static List<string> PendingListeners;

        private static KeyboardConfiguration KeyboardConfiguration;
        private static ObservableCollection<MacroController> HiddenControllers;
        private static MacroController InteruptMacro;
        private static readonly bool _supportsExcel;
        private static readonly bool _supportsMacroVars;
        private static SemaphoreSlim MessageProcessingSemaphore = new SemaphoreSlim(1);

        #endregion
        #region Public Properties

        public static event EventHandler IsPlayingChanged;
        public static event EventHandler IsRecordingChanged;

        internal static event EventHandler SelectedFolderChanged;
        internal static event EventHandler ControllersPlayingChanged;
        // Input from PanZoomImage exAnimationEditor
        internal static event EventHandler ScrollRequest;

        public static string SessionName { get; private set; }
        public static bool IsMixedDrag { get { return IsMacroDrag && IsFolderDrag; } }
        public static bool IsMacroDrag { get; private set; }
        public static bool IsFolderDrag { get; private set; }
        public static bool CanPaste { get; private set; }
        public static bool IsLoaded { get; private set; }

        public static IMacroVarsDatalink DatalinkHandler { get; set; } = null;

        public static bool IsPlaying
        {
            // Thread safe.
            get { return Interlocked.Read(ref _IsPlayingCount) > 0; }
            internal set
            {
                // A value of true adds one to the play count and false takes one away, so each
                // start must be paired with exactly one stop.
                int Increment = -1;

                // Thread safe.
                long startingCount = Interlocked.Read(ref _IsPlayingCount);
                bool status = IsPlaying;
                long newCount = 0;

                if (value)
                    Increment = 1;

                // Thread safe.
                startingCount = Interlocked.Read(ref _IsPlayingCount);

                Interlocked.Add(ref _IsPlayingCount, Increment);

                // Thread safe.
                newCount = Interlocked.Read(ref _IsPlayingCount);

                // Recheck for potential synchronization issues in multi-threaded
                // scenario and correct in a thread safe manner.
                while (newCount < 0)
                {
                    Interlocked.Increment(ref _IsPlayingCount);

                    // Thread safe.
                    newCount = Interlocked.Read(ref _IsPlayingCount);
                }

                // IsPlayingChanged is raised only when the overall playing state flips, for
                // example when the count goes from 0 to 1 or from 1 to 0, not on every change of
                // the count.
                if (IsPlayingChanged != null)
                {
                    if (IsPlaying != status)
                        IsPlayingChanged(null, EventArgs.Empty);
                }

                if (ControllersPlayingChanged != null)
                {
                    // ControllersPlayingChanged is raised whenever the count moved, so listeners
                    // hear about every controller that starts or stops.
                    if (newCount != startingCount)
                        ControllersPlayingChanged(null, EventArgs.Empty);
                }
            }
        }

        public static bool IsRecording
        {
            get
            {
                bool status = false;
                lock (SyncObject)
                {
                    status = _IsRecordingCount > 0;
                }

                return status;
            }
            internal set
            {
                int increment = -1;
                bool updatedStatus = false;
                // The status is read before the count changes so that IsRecordingChanged fires
                // only when recording as a whole turns on or off.
                bool status = IsRecording;

                if (value)
                    increment = 1;

                // Thread safe.
                lock (SyncObject)
                {
                    // Like IsPlaying, this is a count; an extra false is clamped at zero rather
                    // than letting the count go negative.
                    _IsRecordingCount += increment;
                    if (_IsRecordingCount < 0)
                        _IsRecordingCount = 0;

                }

                // Thread safe.
                lock (UpdateSync)
                {
                    updatedStatus = IsRecording;
                    if (updatedStatus != status && IsRecordingChanged != null)
                    {
                        IsRecordingChanged(null, EventArgs.Empty);
                    }
                }
            }
        }

        public static bool IsMacroWithSurfacePlaying
        {
            get
            {
                return SurfacePlayCount > 0;
            }
            set
            {
                // Each true adds one and each false takes one away; the count never drops below
                // zero, so an extra stop has no effect.
                int count = SurfacePlayCount;

                if (value)
                    SurfacePlayCount = SurfacePlayCount + 1;
                else
                    SurfacePlayCount = SurfacePlayCount - 1;

                if (SurfacePlayCount <= 0)
                    SurfacePlayCount = 0;
            }
        }

        public static int SurfacePlayCount
        {
            get
            {
                int playCount = 0;
                lock (SyncObject)
                {
                    playCount = _SurfacePlayCount;
                }

                return playCount;
            }
            // Thread safe.
            private set
            {
                int playCount = SurfacePlayCount;

                lock (SyncObject)
                {
                    _SurfacePlayCount = value;
                }
            }
        }

        public static bool IgnoreSaveRequests { get; set; }

        public static TransportController TransportController { get; private set; }

        public static MacroController SelectedFolder { get; private set; }

        public static ObservableCollection<MacroController> Favorites { get; private set; }

        public static ObservableCollection<MacroController> Controllers { get; private set; }

        public static ObservableCollection<MacroController> SelectedItems { get; private set; }

        public static bool IsParentedMacroDrag { get; private set; }

        public static bool AttemptedDrag { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the static state once. The feature flags are read first because the session
        /// variable setup further down depends on them.
        /// </summary>
        static ConfigurationManager()
        {
            #region Private Members

            ManagerComponents = new List<IMacroManagerComponent>();
            WebInterfaceComponents = new List<IMacroWebInterface>();
            UpdateSync = new object();
            SyncObject = new object();

            isLoading = false;
            IsUpdating = false;
            AreCliboardItemsFromCut = false;
            AreSessionFoldersEnabled = false;
            AreKeyframesEnabled = false;
            _SendNotificationSystem = true;

            IgnoreNameChanges = false;
            IgnoreLoopChanges = false;
            IgnoreFavoriteChanges = false;
            IgnorePlayspeedChanges = false;
            IgnoreIsDisabledChanges = false;

            SyncPendingListeners = new object();
            PendingListeners = new List<string>();

            _supportsExcel = Access.Setting("/features/macro_excel").Equals("true", StringComparison.OrdinalIgnoreCase);
            _supportsMacroVars = Access.Setting("/features/macro_variables").Equals("true", StringComparison.OrdinalIgnoreCase);
            // In the designer, construction stops here, so none of the collections, listeners or
            // shortcut hooks below are created.
            if (Application.Current != null && Application.Current.Dispatcher.CheckAccess())
            {
                if (Application.Current.MainWindow != null
                    && DesignerProperties.GetIsInDesignMode(Application.Current.MainWindow))
                    return;
            }

            if (Application.Current?.MainWindow is IMacroVarsDatalink)
                DatalinkHandler = Application.Current.MainWindow as IMacroVarsDatalink;

            #endregion

            IsLoaded = false;
            // These setters adjust counters that start at zero; a false here decrements and is
            // then clamped back to zero.
            IsPlaying = false;
            IsRecording = false;
            TransportController = new TransportController();

            Gestures = new List<Gesture>();
            Editors = new List<MacroExplorerController>();
            ClipboardItems = new List<MacroController>();
            NonbindableGestures = new List<Gesture>();

            Favorites = new ObservableCollection<MacroController>();
            Controllers = new ObservableCollection<MacroController>();
            SelectedItems = new ObservableCollection<MacroController>();
            HiddenControllers = new ObservableCollection<MacroController>();

            OSCListener = new CommunicationsServer("Macros|osc:listener");
            OSCListener.CommunicationsReceived += OnOSCCommunicationsReceived;

            InputListener = new CommunicationsServer("Macros|input:listener");
            InputListener.CommunicationsReceived += OnCommunicationsRecieved;

            SurfaceListener = new CommunicationsServer("Macro|surface:manager");
            SurfaceListener.CommunicationsReceived += OnCommunicationsRecieved;

            Components.UI.Shortcuts.Shortcuts Shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            Shortcuts.AttachToShortcut("play_macro_byname", OnMacroPlayShortcutTriggered);
            Shortcuts.AttachToShortcut("play_macro_byid", OnMacroPlayShortcutTriggered);
            Shortcuts.AttachToShortcut("play_normalized_macro", OnMacroPlayShortcutTriggered);
            Shortcuts.AttachToShortcut("continue_pausedmacro", OnContinuePausedMacro);
            Shortcuts.AttachToShortcut("stop_all_macros", OnStopAllMacrosShortcutTriggered);
            Shortcuts.AttachToShortcut("stop_macro_byname", OnStopMacroByNameShortcutTriggered);
            Shortcuts.AttachToShortcut("stop_macro_byid", OnStopMacroByIDShortcutTriggered);
            Shortcuts.AttachToShortcut("record_macro_byname", OnRecordMacroByNameShortcutTriggered);
            Shortcuts.AttachToShortcut("stop_record_macro", OnStopRecordMacroShortcutTriggered);
            Shortcuts.AttachToShortcut("macro_is_enabled_byname", OnMacroIsEnabledByNameTriggered);
            Shortcuts.AttachToShortcut("macro_is_enabled_byid", OnMacroIsEnabledByIdTriggered);
            Shortcuts.AttachToShortcut("get_macroid_byname", OnFindMacroIDByNameTriggered);

            if (_supportsMacroVars)
            {
                Shortcuts.AttachToShortcut("set_global_var", OnSetVariableShortcutTriggered);
                Shortcuts.AttachToShortcut("set_local_var", OnSetVariableShortcutTriggered);
                Shortcuts.AttachToShortcut("delete_global_var", OnDeleteGlobalVarShortcutTriggered);

                // Global macro variables come from the session; a name that fails validation is
                // reported and skipped, and a variable without a value attribute gets an empty
                // string.
                var xe = SessionHandler.GetSessionHandler().GetXmlElement("macro_global_vars");
                if (xe != null)
                {
                    MacroVariables.GlobalVars = new Dictionary<string, string>();
                    foreach (var xVar in xe.Elements("variable"))
                    {
                        if (xVar.HasAttribute("name"))
                        {
                            var macroVarName = xVar.Attribute("name").Value;
                            var macroVarValue = string.Empty;
                            if (xVar.HasAttribute("value"))
                                macroVarValue = xVar.Attribute("value").Value;

                            if (MacroVariables.IsVariableNameValid(macroVarName))
                                MacroVariables.GlobalVars[macroVarName] = (macroVarValue == null ? string.Empty : macroVarValue);
                            else
                                NotificationSystem.Instance.AddMessage($"Invalid macro variable name in session data: {macroVarName}", PriorityLevel.ERROR);
                        }
                    }
                    // Called only once every stored variable has been read, and only when the
                    // session holds the element.
                    MacroVariables.LoadingDone();
                }
            }

            SessionHandler.GetSessionHandler().SaveForExit += OnSaveForExit;
        }

        internal static void AddEditor(MacroExplorerController editor)
        {
            if (!Editors.Contains(editor))
                Editors.Add(editor);
        }

        #endregion

        #region Load

        /// <summary>
        /// Attempts to load the configuration data if not already loaded.  This can be called as many
        /// times as necessary, and is thread safe.
        /// </summary>
        public static void Load()
        {
            // Load can be called repeatedly; once loaded, or while a load is in progress, later
            // calls return at once.
            if (IsLoaded || isLoading)
                return;

            // These comparisons are case sensitive, unlike the constructor's checks, so only
            // exactly "true" turns the feature on.
            AreSessionFoldersEnabled = Access.Setting("/features/macro_sessions").Equals("true");
            AreKeyframesEnabled = Access.Setting("/features/enable_pan_and_scan").Equals("true");

            isLoading = true;
            KeyboardConfiguration = null;

            // Attempt to load the KeyboardConfiguration, which references a file containing
            // the available macros for our use.
            if (KeyboardConfiguration.TryLoad(out KeyboardConfiguration))
            {
                // KeyboardConfiguration object is successfully created

                KeyboardConfiguration.Sort();
                SessionName = SessionHandler.GetSessionHandler().GetSessionName();

                // An empty path means no saved macro file; the system folder is then built from
                // the keyboard mappings.
                string MacroFilePath = DirectoryProperties.GetPathContaining(DirectoryProperties.ShortcutType.CONFIG, "Macros\\system_macros.xdm");
                string macroSessionFile = Path.GetFullPath(Path.Combine(
                    SessionHandler.GetSessionHandler().GetDirectory(), "./session.xdm"));

                // If MacroFilePath is empty, then we don't have a saved macro, and for a system that has no current supported macros,
                // this is normal, so we don't warn or error.  Just a debug message.
                if (string.IsNullOrEmpty(MacroFilePath) || !File.Exists(MacroFilePath))
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Macros/system_macros.xdm config file was not found. Not an error.", "MACROS");

                    // The file did not exist, so we need to create one on-the-fly.
                    MacroController DefaultSystemCommands = new MacroController(MacroController.SystemCommandIdentifier, false);

                    // Setup the folder to hold all of the default macro shortcuts.
                    DefaultSystemCommands.Name = "System Commands";
                    DefaultSystemCommands.Type = ElementType.SystemFolder;
                    DefaultSystemCommands.IsReadOnly = true;

                    // Iterate through all of the found mappings and store them in the macro folder
                    // for display for the user.
                    foreach (KeyMapping Item in KeyboardConfiguration)
                    {
                        // Create a new controller for the mapping, and add it to the system controller.
                        MacroController Child = CreateItemFromMapping(Item);
                        // A hidden mapping with no alias is kept out of the visible folder and its
                        // default gesture is treated as not bindable.
                        if (string.IsNullOrEmpty(Item.Alias) && Item.IsHidden)
                        {
                            HiddenControllers.Add(Child);
                            NonbindableGestures.Add(Child.DefaultGesture);
                        }
                        else
                            DefaultSystemCommands.Children.Add(Child);

                        // Store the array of gestures in the controller.
                        Gestures.Add(Child.PrimaryGesture);
                        // All four gesture slots are added, including empty ones, so conflict
                        // checking sees every binding slot.
                        Gestures.Add(Child.SecondaryGesture);
                        Gestures.Add(Child.AlternateGesture);
                        Gestures.Add(Child.SecondAlternateGesture);
                    }

                    // Remove the keyframe entries if keyframes are not supported.
                    if (!AreKeyframesEnabled)
                        RemoveKeyframesFromController(DefaultSystemCommands);

                    // setting this now saves the upgraded file.
                    Controllers.Add(DefaultSystemCommands);

                    // Attempt to load the session, if enabled.
                    if (AreSessionFoldersEnabled)
                        LoadSessionConfiguration(macroSessionFile);

                    // With a freshly built set, the first folder, normally the system folder,
                    // starts selected.
                    MacroController FirstController = Controllers.FirstOrDefault();
                    if (FirstController != null)
                        SelectFolder(FirstController, true);
                }
                else
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("Loading existing MacroFile from {0}", MacroFilePath), "MACROS");

                    // The file did exist, and we need to load the data from the disk.  This will reference what the designed
                    // folders look like currently.
                    LoadConfiguration(MacroFilePath);
                }

                // This is used to add all the reserved keys to the list of proposed conflicting gestures.
                foreach (KeyMapping Mapping in KeyboardConfiguration.ReservedKeys)
                    AddToNonbindable(Mapping);

                // Sort all the nonbindables.
                NonbindableGestures.Sort(delegate (Gesture Left, Gesture Right)
                {
                    // Nonbindable gestures are sorted by value without regard to case; ties stay
                    // equal.
                    int Result = string.Compare(Left.Value, Right.Value, true);
                    if (Result == 0)
                        return 0;

                    return (Result > 0 ? 1 : -1);
                });

                // Check if add-on macros are configured and load them.
                LoadAddOnMacros();

                // Re-sort all the controllers.
                SortControllersByName();

                // Gestures are sorted before conflicts are updated, because conflict detection
                // runs on the sorted list.
                SortGestures();
                UpdateConflicts();

                #region Notification System

                // Mark the controller is loaded before notifying, because we need to allow
                // any registered notifications to be enabled.
                IsLoaded = true;

                // Update the web interface.
                UpdateWebInterfaces();

                // Send any pending initialization messages (if the responder is remote, it will then
                // request the macro settings again since we are now valid.)
                lock (SyncPendingListeners)
                {
                    // Listeners that asked before loading finished are told now; the list is
                    // cleared under the same lock so no one is told twice.
                    XElement InitializationChange = new XElement("macros_initialized");
                    foreach (string Responder in PendingListeners)
                        SendMessage(InitializationChange, Responder);

                    PendingListeners.Clear();
                }

                #endregion
            }
            else
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("ConfigurationManager.Load() KeyboardConfiguration.TryLoad Failied.", "MACROS");
                // A failed keyboard configuration leaves the manager unloaded, so a later Load
                // call tries again.
                IsLoaded = false;
            }

            // Cleared on both paths so a failed load does not block later attempts.
            isLoading = false;
        }
        #endregion
        #region Save

        /// <summary>
        /// Attempts to save the configuration data to the disk.  This method is thread safe, and provides
        /// the ability to set a forced save (which will always save the current configuration even if
        /// saving is currently disabled).
        /// </summary>
        /// <param name="Force">true to force a save to the disk; false to only save if saves are not disabled.</param>
        public static void Save(bool Force = false)
        {
            // Make sure saving is enabled (or if we're forcing a save).
            if (IgnoreSaveRequests || !IsLoaded)
            {
                // A forced save goes ahead even while saves are suppressed or before loading is
                // done.
                if (!Force)
                    return;
            }

            // Set for the length of the save so that change handlers fired during it do not start
            // nested saves.
            IgnoreSaveRequests = true;
            // getting this again again could be a problem
            AreKeyframesEnabled = Access.Setting("/features/enable_pan_and_scan").Equals("true");

            try
            {
                string sessionDirectory = SessionHandler.GetSessionHandler().GetDirectory();
                string targetMacroFilePath = DirectoryProperties.GetPathContaining(
                    DirectoryProperties.ShortcutType.CONFIG, "Macros\\system_macros.xdm");
                // When no existing file is found, the file is written to the Macros folder under
                // the first configuration directory.
                string writeMacroFilePath = Path.GetFullPath(Path.Combine(
                    string.IsNullOrEmpty(targetMacroFilePath) ?
                        Path.Combine(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.CONFIG), "Macros") :
                        Path.GetDirectoryName(targetMacroFilePath),
                    "./system_macros.xdm"));
                string macroSessionFile = Path.GetFullPath(Path.Combine(
                    sessionDirectory, "./session.xdm"));

                // Each file is written to a ".temp" file beside the target first, then copied over
                // the target.
                string macroFileTemp = writeMacroFilePath + ".temp";
                string sessionFileTemp = macroSessionFile + ".temp";

                XElement systemDoc = new XElement("Header", new XAttribute("type", "text"), new XAttribute("ver", "1.1"));
                XElement sessionDoc = new XElement("Header", new XAttribute("type", "text"), new XAttribute("ver", "1.1"));

                // Iterate through all the managed controllers and store them into the arrays
                // so we can then save it to disk.
                foreach (var Controller in Controllers)
                {
                    // Children of the session folder go to the session file; every other top level
                    // controller goes to the system file.
                    if (Controller.Identifier == MacroController.SessionFolderIdentifier)
                    {
                        if (Controller.Children.Count > 0)
                        {
                            // Add all the child objects into our session file container
                            foreach (var child in Controller.Children)
                            {
                                var childElement = child.GetObjectData();
                                if (childElement != null)
                                    sessionDoc.Add(childElement);
                            }
                        }
                    }
                    else
                    {
                        var childElement = Controller.GetObjectData();
                        if (childElement != null)
                            systemDoc.Add(childElement);
                    }
                }

                // get the directory from the file.
                string saveFolder = Path.GetDirectoryName(macroFileTemp);
                string saveFolder2 = Path.GetDirectoryName(sessionFileTemp);
                // Only the system file's folder is created here; the session folder is created
                // only when session folders are enabled.
                if (!Directory.Exists(saveFolder))
                    Directory.CreateDirectory(saveFolder);

                // delete the temp file and rewrite it with our current data.  Its just less
                // hassle than doing differential analysis and updates, for the number of
                // changes we are talking about.
                if (File.Exists(macroFileTemp))
                    File.Delete(macroFileTemp);

                // write the files to a temporary location so we never have a corrupt file on
                // disk, even if write fails for some reason.
                File.WriteAllText(macroFileTemp, systemDoc.ToString(), Encoding.UTF8);

                // ONLY save the session if it is enabled!
                if (AreSessionFoldersEnabled)
                {
                    if (!Directory.Exists(saveFolder2))
                        Directory.CreateDirectory(saveFolder2);

                    if (File.Exists(sessionFileTemp))
                        File.Delete(sessionFileTemp);

                    File.WriteAllText(sessionFileTemp, sessionDoc.ToString(), Encoding.UTF8);
                }

                // use the copy function to save them to the disk.  This takes the extra write out
                // of the picture and allows us to prevent errors.
                File.Copy(macroFileTemp, writeMacroFilePath, true);

                // ONLY save the session if it is enabled!
                if (AreSessionFoldersEnabled)
                {
                    File.Copy(sessionFileTemp, macroSessionFile, true);
                }
            }
            catch (Exception er)
            {
                NotificationSystem.Instance.AddMessage("Exception Logged while saving macros.", PriorityLevel.WARNING);
                Utilities.FrameworkDebugOutput(er.ToString(), "WPF");
            }

            UpdateWebInterfaces();
            // Turned off again only after the save, so a save requested while saving was
            // suppressed is dropped, not queued.
            IgnoreSaveRequests = false;
        }

        /// <summary>
        /// Loads the data stored to display on the page, which specifically is all the information stored
        /// in Controllers collection and the Favorites collection.
        /// </summary>
        /// <returns>XElement that holds all the configuration information to save all the data.</returns>
        private static XElement GetPageUpdates()
        {
            // Create an element that will hold all the needed data.
            XElement Result = new XElement("macros");
            foreach (MacroController Controller in Controllers)
            {
                ElementType Type = Controller.Type;
                string Name = Controller.Name;
                Guid Identifier = Controller.Identifier;
                bool IsReadOnly = Controller.IsReadOnly;

                // The element name is the lowercase element type, so a folder and a macro produce
                // different tag names.
                XElement Current = new XElement(Type.ToString().ToLower());
                Current.Add(new XAttribute("name", Name));
                Current.Add(new XAttribute("identifier", Identifier));
                if (Controller.IsReadOnly) Current.Add(new XAttribute("isreadonly", Controller.IsReadOnly));

                // Store the default gesture.
                if (Type.ToString().ToLower() == "macro")
                {
                    XElement Gestures = new XElement("gestures");
                    XElement Default = new XElement("default");
                    Default.Add(new XAttribute("type", Controller.DefaultGesture.Type));
                    Default.Add(new XAttribute("value", Controller.DefaultGesture.Value));
                    Gestures.Add(Default);

                    foreach (Gesture Binding in Controller.Gestures)
                    {
                        // IndexOf gives the first matching gesture, so two equal gestures in one
                        // macro share the same index.
                        int Index = Controller.Gestures.IndexOf(Binding);

                        XElement PrimaryGestures = new XElement("gesture");
                        PrimaryGestures.Add(new XAttribute("type", Binding.Type));
                        PrimaryGestures.Add(new XAttribute("value", Binding.Value));
                        PrimaryGestures.Add(new XAttribute("index", Index));
                        // Gestures with an empty value are left out, so a gap in the indices marks
                        // an unbound slot.
                        if (!string.IsNullOrEmpty(Binding.Value)) Gestures.Add(PrimaryGestures);
                    }
                }

                // If the controller has children, store them too.
                if (Controller.Children.Count > 0)
                {
                    foreach (MacroController Child in Controller.Children)
                    {
                        XElement Macro = new XElement("macro");
                        XElement Gestures = new XElement("gestures");
                        XElement Default = new XElement("default");

                        Macro.Add(new XAttribute("name", Child.Name));
                        Macro.Add(new XAttribute("identifier", Child.Identifier.ToString()));
                        if (Child.IsReadOnly) Macro.Add(new XAttribute("isreadonly", Child.IsReadOnly));

                        Default.Add(new XAttribute("type", Child.DefaultGesture.Type));
                        Default.Add(new XAttribute("value", Child.DefaultGesture.Value));
                        Gestures.Add(Default);

                        foreach (Gesture Binding in Child.Gestures)
                        {
                            int Index = Child.Gestures.IndexOf(Binding);

                            XElement PrimaryGestures = new XElement("gesture");
                            PrimaryGestures.Add(new XAttribute("type", Binding.Type));
                            PrimaryGestures.Add(new XAttribute("value", Binding.Value));
                            PrimaryGestures.Add(new XAttribute("index", Index));
                            if (!string.IsNullOrEmpty(Binding.Value)) Gestures.Add(PrimaryGestures);
                        }

                        Macro.Add(Gestures);
                        Current.Add(Macro);
                    }
                }

                Result.Add(Current);
            }

            // Return the data for Page Save.
            return Result;
        }
        #endregion
        #region Play

        /// <summary>
        /// Plays each selected macro through the shortcut system after disabling its own caller
        /// entry, so that the call coming back plays normally instead of calling itself again.
        /// </summary>
        public static void Play()
        {
            foreach (MacroController Controller in SelectedItems)
            {
                // Indicate that once the caller shortcut re-sends, it should play as normal.
                // WARNING: This is dependent on the macros_datamodel having shift key gesture identifier named
                //          caller, and the first entry is the caller.
                foreach (ShortcutEntry Entry in Controller.Commands)
                {
                    if (Entry.Value == Controller.Name)
                        Entry.IsEnabled = false;
                }

                // Instead of playing the MacroController directly, we send it through the global shortcut System.
                Controller.Play("macros", true);
            }

            UpdateTransportControls();
        }

        #endregion
        #region Stop

        public static void Stop()
        {
            foreach (MacroController Controller in SelectedItems)
                Controller.Stop();

            UpdateTransportControls();
        }

        /// <summary>
        /// Stops every top level controller and its direct children; deeper levels are not visited
        /// here.
        /// </summary>
        public static void StopAll()
        {
            foreach (MacroController Controller in Controllers)
            {
                Controller.Stop();
                foreach (MacroController Child in Controller.Children)
                    Child.Stop();
            }
        }
        #endregion

        #region Copy/Paste

        /// <summary>
        /// Removes editable selected macros from the selected folder into the clipboard. Read-only
        /// items and folders are unselected but stay where they are.
        /// </summary>
        public static void Cut()
        {
            // Clear all the clipboard items.
            // If cutting from previous copy/paste, remove notification handlers first.
            if (AreCliboardItemsFromCut)
            {
                // Items from an earlier cut still hold notification handlers, which are removed
                // before the clipboard is cleared.
                foreach (MacroController Item in ClipboardItems)
                    Item.RemoveNotificationHandler();
            }

            ClipboardItems.Clear();

            // Determine if any of the selected items are read-only (if so, skip to process next).
            foreach (MacroController Item in SelectedItems)
            {
                Item.Unselect();

                Item.IsEditing = false;

                if (!Item.IsReadOnly && Item.Type == ElementType.Macro)
                {
                    // Ensure this item is stopped.
                    Item.Stop();

                    // Suspend remove handlers.
                    Item.IgnoreRemoveHandlers = false;

                    // Remove the controller from its current folder.
                    SelectedFolder.Children.Remove(Item);

                    // Store the item in the clipboard.
                    ClipboardItems.Add(Item);

                    // Remove the gestures.
                    Gestures.Remove(Item.PrimaryGesture);
                    Gestures.Remove(Item.SecondaryGesture);
                    Gestures.Remove(Item.SecondAlternateGesture);
                    Gestures.Remove(Item.AlternateGesture);

                    // A cut macro can no longer be the interrupt macro, so that reference is
                    // cleared.
                    if (InteruptMacro == Item)
                        InteruptMacro = null;

                    // Find and remove the controller from the Favorites.
                    if (Item.IsFavorite)
                        Favorites.Remove(Item);
                }
            }

            SelectedItems.Clear();

            // Mark the items as having been cut, so the other controllers do not receive notifications.
            AreCliboardItemsFromCut = true;
            // Pasting is allowed only when at least one item was actually cut.
            CanPaste = (ClipboardItems.Count > 0);

            // Update the transport controls.
            UpdateTransportControls();

            // Request a save.
            Save();
        }

        /// <summary>
        /// Stores editable, unparented copies of the selection; the originals stay in place and
        /// keep their gestures.
        /// </summary>
        public static void Copy()
        {
            // If cutting from previous copy/paste, remove notification handlers first.
            if (AreCliboardItemsFromCut)
            {
                foreach (MacroController Item in ClipboardItems)
                    Item.RemoveNotificationHandler();
            }

            // Clear all the clipboard items.
            ClipboardItems.Clear();

            // Store a copy of each selected item in the clipboard.
            foreach (MacroController Item in SelectedItems)
            {
                MacroController Clone = Item.Copy();
                Clone.IsReadOnly = false;
                Clone.IsParented = false;
                Clone.IsParentDisabled = false;
                ClipboardItems.Add(Clone);
            }

            AreCliboardItemsFromCut = false;
            CanPaste = (ClipboardItems.Count > 0);
        }

        public static void SetInteruptMacro(MacroController controller)
        {
            // Setting the same controller again returns early so its interrupt state is not reset.
            if (InteruptMacro == controller)
                return;

            // Only one interrupt macro exists at a time; the previous one is reset before the new
            // one replaces it.
            if (InteruptMacro != null)
                InteruptMacro.ResetInterupt();

            InteruptMacro = controller;
        }

        /// <summary>
        /// Pastes fresh clones of the clipboard into the selected folder. Nothing happens with an
        /// empty clipboard, no folder, or a read-only folder.
        /// </summary>
        public static void Paste()
        {
            // Do not allow paste of an empty clipboard.
            if (ClipboardItems.Count <= 0 || SelectedFolder == null || SelectedFolder.IsReadOnly)
                return;

            // Clear all the currently selected items
            ClearSelections();

            // The clipboard is walked in reverse on a separate list, so clearing the clipboard
            // later does not disturb the loop, and reversedList.First() is the last item copied.
            var reversedList = new List<MacroController>(ClipboardItems);
            reversedList.Reverse();

            // Loop through the clipboard items and store them with the new identifiers into the currently
            // selected folder.
            foreach (MacroController Item in reversedList)
            {
                // Each paste makes a new clone, so a copied clipboard can be pasted many times,
                // each time as new macros.
                MacroController Clone = Item.Clone(false);
                Clone.IsReadOnly = false;
                // A pasted macro takes the disabled state of the folder it lands in.
                Clone.IsParentDisabled = SelectedFolder.IsDisabled;

                // Re-add the gestures.
                foreach (Gesture Instance in Clone.Gestures)
                {
                    Gestures.Add(Instance);
                    Instance.IsEnabled = true;
                }

                // If this item was a favorite, add it to the favorites collection.
                if (Clone.IsFavorite)
                    AddToFavorites(Clone);

                // Select the new item.
                ForceSelect(Clone, false);
                LastSelectedItem = Clone;

                // Add the macro to the collection.
                SelectedFolder.Children.Add(Clone);
            }

            // Clear the clipboard if it was cut, so you cannot paste again.
            if (AreCliboardItemsFromCut)
                ClipboardItems.Clear();

            // Sort the children.
            SelectedFolder.SortChildren();

            CanPaste = (ClipboardItems.Count > 0);

            // Update conflicts.
            SortGestures();
            UpdateConflicts();

            // Update the transport controls.
            UpdateTransportControls();

            // Save the data.
            Save();

            // Mark the cut as handled.
            AreCliboardItemsFromCut = false;

            // Force the folder tab to scroll to the selected indices.
            ScrollRequest?.Invoke((double)SelectedFolder.Children.IndexOf(reversedList.First()), EventArgs.Empty);
        }

        public static void CloneSelections()
        {
            // If cutting from previous copy/paste, remove notification handlers first.
            if (AreCliboardItemsFromCut)
            {
                foreach (MacroController Item in ClipboardItems)
                    Item.RemoveNotificationHandler();
            }

            // Reset the clipboard.
            ClipboardItems.Clear();
            CanPaste = false;

            // Assumes a folder is selected; only children marked selected are cloned, with their
            // default keyboard gesture cleared so the clones do not bind to the same default key.
            for (int i = 0; i < SelectedFolder.Children.Count; i++)
            {
                MacroController Item = SelectedFolder.Children[i];
                if (Item.IsSelected)
                {
                    MacroController Clone = Item.Clone(false);
                    Clone.IgnoreFavoriteChange = true;
                    Clone.IsReadOnly = false;
                    Clone.IsParented = false;
                    Clone.IsParentDisabled = false;
                    Clone.DefaultGesture.SetGesture(GestureType.Keyboard, string.Empty);
                    ClipboardItems.Add(Clone);
                }
            }

            AreCliboardItemsFromCut = false;
            // Paste does the real work; the clipboard is then emptied so a clone cannot be pasted
            // a second time.
            Paste();

            // Clear the clipboard so you cannot paste again.
            ClipboardItems.Clear();
            CanPaste = false;
        }

        public static void CloneFolder()
        {
            // If cutting from previous copy/paste, remove notification handlers first.
            if (AreCliboardItemsFromCut)
            {
                foreach (MacroController Item in ClipboardItems)
                    Item.RemoveNotificationHandler();
            }

            // Clear all the clipboard items.
            ClipboardItems.Clear();
            CanPaste = false;

            if (SelectedFolder != null)
            {
                MacroController Clone = SelectedFolder.Clone(false);
                // The clone is always a plain folder, even when the source was a system or session
                // folder, so it can be edited.
                Clone.Type = ElementType.Folder;
                Clone.IsReadOnly = false;
                Clone.IsParented = false;

                foreach (MacroController Item in Clone.Children)
                {
                    Item.IgnoreFavoriteChange = true;
                    // Cloned macros are never favorites and lose their default keyboard gesture,
                    // so they do not show up twice in Favorites or clash with the source's default
                    // keys.
                    Item.IsFavorite = false;
                    Item.IsReadOnly = false;
                    Item.IsParented = false;
                    Item.IsParentDisabled = Clone.IsDisabled;
                    Item.DefaultGesture.SetGesture(GestureType.Keyboard, string.Empty);
                    foreach (Gesture Binding in Item.Gestures)
                        Gestures.Add(Binding);
                }

                // Add the controller and scroll to its selected macro.
                Controllers.Add(Clone);
                SelectFolder(Clone, true);
                // Conflicts are reset, then gestures sorted, then conflicts recomputed, because
                // the clone's gestures were just added.
                ResetConflicts();
                SortGestures();
                UpdateConflicts();
                UpdateTransportControls();
                Save();
            }

            AreCliboardItemsFromCut = false;
        }
        #endregion
    }
}
