/*
 * Keeps the application-wide streaming state in static collections: encoder plugins, encoding
 * profiles, connection presets, and one StreamController per channel. Initialize must run first,
 * on the UI thread. It resolves the storage paths, loads the built-in and custom profiles,
 * discovers plugins, creates the channels, restores the saved configuration (falling back to a
 * backup file) and starts listening for status messages. Start and stop requests go through
 * ToggleStreaming or ToggleSingleStream, and incoming status messages update timecodes and
 * IsStreaming on the dispatcher. Save writes the full configuration, plus a session copy with
 * credentials and stream keys stripped, and publishes that copy as page data.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using FrameWork;
using FrameWork.Win32Utilities;
using FrameWork.Communication3.CLR.Experimental;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Reflection;
using System.IO;
using Components.UI.RemoteStreaming.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FrameWork.Versions.CLR;
using Framework.UI.Video;
using Framework.UI.Video.WebServer;
using FrameWork.Communication3.CLR;
using Components.UI.Config;
using Microsoft.Win32;
using FrameWork.Intel.CLR;
using Components.UI.Shortcuts;
using System.Windows.Input;
using Components.UI.RemoteStreaming.Plugins;

namespace Components.UI.RemoteStreaming
{
    public delegate void ClearStreamSelectionEvent(int index, bool recording);


    public static class StreamingConfiguration
    {
        #region static public properties

        /// <summary>
        /// Initialize overwrites this with its argument before anything reads it. It sets how many
        /// StreamController channels are created, and how many custom profile elements are mirrored
        /// into the page data.
        /// </summary>
        public static int MAX_STREAMING_CHANNELS = 4;

        /// <summary>
        /// Receives the "streaming_data" page: once at the end of Initialize and again at the end
        /// of every Save.
        /// </summary>
        public static PageDictionary PageDict = new PageDictionary();

        /// <summary>
        /// Set only in MDS mode. It is true when the registry override does not hold its disabling
        /// value and the hardware check reports gen_4_hardware; otherwise it stays false.
        /// </summary>
        public static bool UseQuickSync { get; private set; }

        /// <summary>
        /// True when the "/features/is_mds" setting equals "true", ignoring case. It chooses the
        /// storage file name and folder, which built-in plugins are loaded, whether default presets
        /// are made for every plugin, and whether channel links are recomputed.
        /// </summary>
        public static bool IsMDS { get; private set; }

        public static bool IsSubWindowOpen { get; set; }

        /// <summary>
        /// Per-switcher-input recording flags, indexed by switcher input number and grown on demand
        /// by AdjustQualityForRecordingState. They let the shared reference count change only when
        /// an input's flag actually flips.
        /// </summary>
        private static List<bool> m_StreamQualities = new List<bool>();

        /// <summary>
        /// The private setter ignores repeated values and raises ConfigInitialized only on the
        /// false-to-true transition. Subscribers therefore hear about initialization once.
        /// </summary>
        public static bool IsInitialized
        {
            get => _IsInitialized;
            private set
            {
                if (value == _IsInitialized) return;
                _IsInitialized = value;
                if (_IsInitialized)
                {
                    ConfigInitialized?.Invoke();
                }
            }
        }

        /// <summary>
        /// Gets the currently selected broadcast format for all channels
        /// </summary>
        public static BroadcastFormat BroadcastFormat { get; private set; }

        /// <summary>
        /// Reset to Guid.Empty by Initialize. ConfigureConnectionPreset sets it to the preset's
        /// identifier when that preset's plugin is an AutoconfigurePlugin.
        /// </summary>
        public static Guid EditedPresetIdentifier { get; set; }

        /// <summary>
        /// Gets all available stream encoders
        /// </summary>
        public static ObservableCollection<Plugin> PluginCollection { get; private set; }

        /// <summary>
        /// Gets all available streaming profiles
        /// </summary>
        public static ObservableCollection<StreamingProfile> StreamingProfileCollection { get; private set; }

        /// <summary>
        /// One controller per channel, with the position in the list used as the channel index.
        /// Incoming messages carry an "id" attribute that is used directly as this position.
        /// </summary>
        public static ObservableCollection<StreamController> StreamControllerCollection { get; private set; }

        /// <summary>
        /// Master list of connection presets shown to the user. Each controller also keeps its own
        /// ConnectionPresetCollection, whose entries are matched to these by Identifier when
        /// changes are applied.
        /// </summary>
        public static ObservableCollection<StreamConnectionPreset> ConnectionPresetCollection { get; private set; }

        /// <summary>
        /// Filled once in Initialize with a fixed list of frame sizes, ordered from largest to
        /// smallest.
        /// </summary>
        public static ObservableCollection<Framesize> DefaultFramesizes { get; private set; }

        #endregion static public properties

        #region static public events

        /// <summary>
        /// The event that is raised for any change made regarding all streaming channels.
        /// e.g.) start/stoping of encoding, input source changed, etc.
        /// </summary>
        public static event EventHandler StreamingStatesChanged;

        /// <summary>
        /// The event that is raised when the broadcast format changes
        /// </summary>
        public static event BroadcastFormatChangedEvent BroadcastFormatChanged;

        /// <summary>
        /// Raised on the UI thread by ConfigureConnectionPreset, after the plugin's OpenInitialize
        /// has run, with the master-list preset that needs editing.
        /// </summary>
        public static event ConnectionConfigurationEvent ConnectionRequiresConfiguration;

        /// <summary>
        /// Raised on the UI thread by ConfigureStreamingProfile, with a default-valued profile that
        /// has already been added to StreamingProfileCollection.
        /// </summary>
        public static event StreamProfileConfigurationEvent ProfileRequiresConfiguration;

        /// <summary>
        /// Raised on the UI thread when a status message carries a positive frame-rate numerator
        /// and denominator, after the channel's Timecode has been updated.
        /// </summary>
        public static event TimecodeUpdateEvent TimecodeChanged;

        public static event ConfigInitializedEvent ConfigInitialized;

        #endregion static public events

        #region static internal members

        /// <summary>
        /// Created signalled, so the first Save proceeds at once. Save waits on it so that only one
        /// save runs at a time, and signals it again on both of its exit paths.
        /// </summary>
        private static AutoResetEvent SaveEvent;

        private static bool _IsInitialized = false;

        /// <summary>
        /// Guards against a second, overlapping Initialize call. CreateConnectionPreset also
        /// ignores requests while it is true.
        /// </summary>
        private static bool IsInitializing = false;

        /// <summary>
        /// The UI dispatcher captured in Initialize. Message processing runs on pool threads and
        /// uses it to apply state changes and notifications on the UI thread.
        /// </summary>
        private static Dispatcher Dispatcher = null;

        /// <summary>
        /// Listens on "UI|streaming:response". That is the target the streaming processes report
        /// to, and also where the simulation timer sends its fake frame reports.
        /// </summary>
        private static CommunicationsServer StreamingListener = null;

        /// <summary>
        /// True only while LoadConfiguration runs, and reset in its finally block.
        /// ApplyStreamConnectionChanges checks it to avoid saving a half-loaded configuration.
        /// </summary>
        private static bool IsLoading = false;

        /// <summary>
        /// Page content built during Initialize. It holds an IsStreaming attribute, up to
        /// MAX_STREAMING_CHANNELS custom profile elements, and masked copies of the stored presets.
        /// </summary>
        private static XElement PageData { get; set; }

        /// <summary>
        /// One timer shared by all channels. Each successful simulation start stops any running
        /// timer and replaces it with a new one.
        /// </summary>
        private static DispatcherTimer m_SimulationTimer;

        /// <summary>
        /// Frame counter for the simulation. It is reset to 0 on each simulation start and
        /// incremented on every timer tick.
        /// </summary>
        private static int SimCount;

        /// <summary>
        /// Session-folder file that holds the per-session preset selection states (root element
        /// "StreamSelections").
        /// </summary>
        private static string sessionLocation;

        /// <summary>
        /// Custom encoding profiles file in the session folder. Save rewrites it, or deletes it
        /// when no custom profile remains.
        /// </summary>
        private static string profileLocation;

        /// <summary>
        /// Main configuration file (root element "StreamConfiguration") holding the full preset
        /// accounts and the channel elements.
        /// </summary>
        private static string storagexmlLocation;

        /// <summary>
        /// Copy of the main file. LoadConfiguration refreshes it after a successful load, and
        /// Initialize loads it when the main file exists but fails to load.
        /// </summary>
        private static string storagexmlBackup;

        /// <summary>
        /// Shared "Switcher.input_priority" state holding one entry per switcher input.
        /// AdjustQualityForRecordingState changes each entry's DisplayRefCount.
        /// </summary>
        private static FrameWork.Communication4.CLR.StateDataNonblocking<FrameWork.Data.Switcher.input_priority.Builder>
            m_switcher_input_qualities;

        #endregion static internal members

        #region public static methods

        /// <summary>
        /// Must run once on the UI thread before any other member is used; a second call, or a call
        /// made during initialization, returns immediately. The order of its steps matters. Paths
        /// and PageData must exist before LoadStreamingProfiles reads profileLocation. Plugins must
        /// be registered before LoadConfiguration resolves presets by plugin identifier. Channels
        /// must exist before stored channel elements are applied to them.
        /// </summary>
        public static void Initialize(int numOfChannels = 4)
        {
            if (IsInitialized || IsInitializing) return;

            IsInitializing = true;

            // Set before the channel-creation loop, and before the profile loaders that cap
            // page-data entries with this value.
            MAX_STREAMING_CHANNELS = numOfChannels;

            // If anything here throws, the error is only logged and initialization carries on.
            // Later steps use these collections, so a failure here surfaces later as a
            // null-reference exception.
            try
            {
                // get handle to this thread's dispatcher
                Dispatcher = Application.Current.Dispatcher;

                // Starts signalled; otherwise the first call to Save would block forever.
                SaveEvent = new AutoResetEvent(true);

                EditedPresetIdentifier = Guid.Empty;

                PluginCollection = new ObservableCollection<Plugin>();

                StreamingProfileCollection = new ObservableCollection<StreamingProfile>();
                ConnectionPresetCollection = new ObservableCollection<StreamConnectionPreset>();
                StreamControllerCollection = new ObservableCollection<StreamController>();

                // Framesizes are listed largest first; they are not read anywhere else in this
                // class.
                DefaultFramesizes = new ObservableCollection<Framesize>(new List<Framesize>()
                {
                    new Framesize() { FrameWidth = 1920, FrameHeight = 1080 },
                    new Framesize() { FrameWidth = 1280, FrameHeight = 720 },
                    new Framesize() { FrameWidth = 960, FrameHeight = 540 },
                    new Framesize() { FrameWidth = 854, FrameHeight = 480 },
                    new Framesize() { FrameWidth = 640, FrameHeight = 480 },
                    new Framesize() { FrameWidth = 640, FrameHeight = 360 },
                    new Framesize() { FrameWidth = 480, FrameHeight = 270 },
                    new Framesize() { FrameWidth = 426, FrameHeight = 240 }
                });
                m_switcher_input_qualities = new FrameWork.Communication4.CLR
                    .StateDataNonblocking<FrameWork.Data.Switcher.input_priority.Builder>("Switcher.input_priority",
                        FrameWork.Data.Switcher.input_priority.CreateBuilder());
            }
            catch
            {
                Utilities.FrameworkDebugOutput("Exception in streaming configuration init.", "STREAMING");
            }

            IsMDS = string.Compare(Access.Setting("/features/is_mds"), "true", true) == 0;

            // Picks the base name of the configuration files. For example, a non-MDS setup uses
            // stream.xml and stream_backup.xml, while MDS uses mds1.xml and mds1_backup.xml.
            string storageFileName = IsMDS ? "mds1" : "stream";

            string storageDir = string.Empty;
            // Uses the session handler's directory, or a relative demo session folder when that is
            // empty. "Streaming\" is then appended by plain concatenation, so the directory is
            // expected to end with a separator; for example, C:\s\ becomes C:\s\Streaming\.
            string sessionDir = SessionHandler.GetSessionHandler().GetDirectory();
            if (!string.IsNullOrEmpty(sessionDir))
                sessionDir = Path.GetFullPath(SessionHandler.GetSessionHandler().GetDirectory());
            else
                sessionDir = Path.GetFullPath(@".\sessions\DemoApp\");

            sessionDir += @"Streaming\";
            if (!Directory.Exists(sessionDir))
                Directory.CreateDirectory(sessionDir);

            // MDS keeps its configuration in the session folder and enables QuickSync by default,
            // subject to the registry override and the hardware check below.
            if (IsMDS)
            {
                storageDir = sessionDir;
                UseQuickSync = true;

                try // for QSV override case
                {
                    int value = 0;
                    // Reads the QSV value of a debugging key under HKLM. Only one specific value
                    // turns QuickSync off. A missing key or value leaves value at 0, and a
                    // non-integer value makes the cast throw, which the empty catch absorbs; both
                    // leave QuickSync enabled.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\Debugging\\", false);
                    if (key != null && key.GetValue("QSV") != null)
                    {
                        value = (int) key.GetValue("QSV");
                    }

                    UseQuickSync = (value != 0x314159) && UseQuickSync;
                }
                catch
                {
                    // Do nothing
                }

                if (UseQuickSync)
                {
                    // Keeps QuickSync only when the hardware check returns gen_4_hardware; any
                    // other generation turns it off.
                    UseQuickSync = (QSV.CheckHardwareSupport() == QSV.gen_4_hardware);
                }
            }
            else
            {
                // Non-MDS storage comes from the configured shortcut directories. With none, it
                // uses current-directory\Streaming\. Otherwise it uses the first directory that
                // already has a Streaming subfolder, or else creates one under the last directory.
                // The directories are expected to end with a separator.
                var directories =
                    DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.NDIE_MASTER);

                //No shortcuts use the current directory
                if (directories.Count() == 0)
                {
                    // Setting storageDir here also keeps the later empty-string fallback from
                    // running, since LastOrDefault on an empty list would give null.
                    storageDir = Directory.GetCurrentDirectory() + @"\Streaming\";
                    if (!Directory.Exists(storageDir))
                        Directory.CreateDirectory(storageDir);
                }

                foreach (var directory in directories)
                {
                    if (Directory.Exists(directory + @"Streaming\"))
                    {
                        storageDir = directory + @"Streaming\";
                        break;
                    }
                }

                if (string.IsNullOrEmpty(storageDir))
                {
                    // Reached only when some directories exist but none has a Streaming subfolder;
                    // the last one listed is chosen and the folder is created.
                    storageDir = directories.LastOrDefault();
                    if (!Directory.Exists(storageDir))
                        Directory.CreateDirectory(storageDir);
                    if (!Directory.Exists(storageDir + @"Streaming\"))
                        Directory.CreateDirectory(storageDir + @"Streaming\");

                    storageDir += @"Streaming\";
                }
            }

            // Path.Combine with a "./" relative part, followed by GetFullPath, normalises the
            // path. For example, C:\s\Streaming\ plus "./stream.xml" gives
            // C:\s\Streaming\stream.xml.
            sessionLocation =
                Path.GetFullPath(Path.Combine(sessionDir, string.Format(@"./{0}.xml", storageFileName)));

            profileLocation =
                Path.GetFullPath(Path.Combine(sessionDir, @"./custom_profiles.nspc"));

            storagexmlLocation =
                Path.GetFullPath(Path.Combine(storageDir, string.Format(@"./{0}.xml", storageFileName)));

            storagexmlBackup =
                Path.GetFullPath(Path.Combine(storageDir, string.Format(@"./{0}.xml", storageFileName + "_backup")));

            // Skeleton for the published page: IsStreaming false and two empty containers.
            // LoadStreamingProfiles fills "enconderProfiles" and LoadConfiguration fills
            // "streamPresets".
            PageData = new XElement("StreamingData");
            PageData.SetAttributeValue("IsStreaming", false);
            PageData.Add(new XElement("enconderProfiles"));
            PageData.Add(new XElement("streamPresets"));

            // Runs before plugins are loaded, because profiles depend only on the embedded
            // resource and profileLocation.
            LoadStreamingProfiles();

            // load all plugins that are valid
            if (IsMDS)
            {
                // A plugin whose constructor throws is simply left out; nothing is logged.
                try
                {
                    PluginCollection.Add(new BrivavanEngine());
                }
                catch
                {
                    // DoNothing
                }
            }
            else
            {
                try
                {
                    PluginCollection.Add(new SRTPlugin());
                }
                catch
                {
                    // DoNothing
                }

                try
                {
                    PluginCollection.Add(new RecordFile());
                }
                catch
                {
                    // DoNothing
                }
            }

            // CustomPlugin is offered in both modes.
            try
            {
                PluginCollection.Add(new CustomPlugin());
            }
            catch
            {
                // DoNothing
            }

            // Extra plugins come from Plugins\Streaming\Plugin.*.dll under the current directory.
            // Each file is loaded into this assembly's load context, or the default context. Every
            // exported class that has a member named IsSDKPlugin is created with its parameterless
            // constructor, and it is kept only when IsSDKPlugin is true. A failure anywhere in a
            // file skips the rest of that file.
            var privateAssemblies = Directory.GetCurrentDirectory() + @"\Plugins\Streaming\";
            if (Directory.Exists(privateAssemblies))
            {
                foreach (var plugin_path in Directory.GetFiles(privateAssemblies, @"Plugin.*.dll"))
                {
                    try
                    {
                        var assembly = Assembly.GetExecutingAssembly();

                        var current_context = System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(assembly) ??
                                              System.Runtime.Loader.AssemblyLoadContext.Default;

                        // GetFiles returns absolute paths because privateAssemblies is absolute.
                        // Path.Combine therefore yields plugin_path unchanged, whatever the
                        // assembly's own folder is.
                        var file_path = Path.Combine(Path.GetDirectoryName(assembly.Location), plugin_path);

                        var plugin_assembly = current_context.LoadFromAssemblyPath(file_path);
                        if (plugin_assembly != null)
                        {
                            var types = plugin_assembly.GetExportedTypes();
                            foreach (var type in plugin_assembly.GetExportedTypes())
                            {
                                if (type.IsClass && type.GetMember("IsSDKPlugin").Count() > 0)
                                {
                                    var instance = Activator.CreateInstance(type);
                                    if (instance != null && (instance as Plugin).IsSDKPlugin)
                                    {
                                        PluginCollection.Add(instance as Plugin);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        var message = e.Message;
                    }
                }
            }

            // init a channel for each encoding profile
            for (int index = 0; index < MAX_STREAMING_CHANNELS; ++index)
            {
                // the target channel
                try
                {
                    // The constructor receives the loop index. If a constructor throws, that
                    // channel is skipped and the later channels occupy lower positions in the
                    // collection.
                    var channel = new StreamController(index);
                    StreamControllerCollection.Add(channel);

                    // register for IsStreaming changed event
                    channel.IsStreamingStateChanged += (object sender, EventArgs args) =>
                    {
                        // invoke any other streaming channel changed events
                        StreamingStatesChanged?.Invoke(null, EventArgs.Empty);
                    };

                    // Only MDS reacts to input changes, by recomputing which channels share a
                    // source and presets (UpdateChannelLinks).
                    channel.InputSourceChanged += OnStreamingControllerVideoInputChanged;
                }
                catch
                {
                    continue;
                }
            }

            // Records whether the main file existed before loading. The backup is tried only when
            // the main file was present but could not be loaded, not on a first run.
            bool previousLoaded = File.Exists(storagexmlLocation);
            bool configLoaded = LoadConfiguration();
            if (!configLoaded && previousLoaded)
            {
                // For example, if stream.xml is corrupt, the first load returns false. If
                // stream_backup.xml then loads, the user is notified and Save rewrites the main
                // file from the restored state.
                configLoaded = LoadConfiguration(true);

                if (configLoaded)
                {
                    var message = Framework.UI.Localization.LocalizedString.GetStringResource("StreamingBackupLoaded");
                    NotificationSystem.Instance.AddMessage(message,
                        PriorityLevel.VeryHigh);

                    Save();
                }
            }

            // With no usable configuration, default presets are built. Plugins that allow
            // multi-channel selection and are MDS-only each get a ready preset and are removed
            // from PluginCollection, followed by a separator entry. Then the remaining plugins get
            // presets: in MDS for all of them, otherwise only for IsTCDefault plugins.
            if (!configLoaded)
            {
                // there are some MDS only valid on local stream, Create preset for local stream encoder.
                var CustomPlugins = PluginCollection.Where(item => item.AllowMultiChannelSelections && item.MDSOnly)
                    .ToList();
                if (CustomPlugins.Count > 0)
                {
                    foreach (var plugin in CustomPlugins)
                    {
                        try
                        {
                            var connection = StreamConnectionPreset.CreatePreset(plugin);
                            if (connection != null)
                            {
                                connection.Name = plugin.Name;
                                connection.IsConfigured = true;
                                connection.IsSelectedForMainChanged += OnConnectionPresetSelectedForMainChanged;
                                connection.IsSelectedForAuxChanged += OnConnectionPresetSelectedForAuxChanged;
                                connection.IsSelectedForAux2Changed += OnConnectionPresetSelectedForAux2Changed;
                                ConnectionPresetCollection.Add(connection);

                                // Removing the plugin from PluginCollection keeps it from getting
                                // a second preset in the loop below and from being initialised at
                                // the end. The loop iterates the CustomPlugins copy, so removing
                                // items here is allowed.
                                PluginCollection.Remove(plugin);
                            }
                        }
                        catch
                        {
                            continue;
                        }
                    }

                    if (ConnectionPresetCollection.Count > 0)
                    {
                        try
                        {
                            // The separator entry uses the fixed identifier ...0001 and is built
                            // from the first multi-channel plugin. RemoveConnection and
                            // OnConnectionPresetCollectionChanged look for it by that identifier.
                            var separator = StreamConnectionPreset.CreatePreset(CustomPlugins.ElementAt(0),
                                new Guid("00000000-0000-0000-0000-000000000001"), true);

                            ConnectionPresetCollection.Add(separator);
                        }
                        catch
                        {
                            // Do nothing
                        }
                    }
                }

                foreach (var plugin in PluginCollection)
                {
                    try
                    {
                        // A recorder plugin named "custom" (ignoring case) gets no default preset.
                        if (string.Compare(plugin.Name, @"custom", true) == 0 && plugin.IsRecorder)
                        {
                            continue;
                        }

                        // If CreatePreset returns null, setting Name throws, and the catch skips
                        // the plugin.
                        var connection = StreamConnectionPreset.CreatePreset(plugin);
                        connection.Name = plugin.Name;
                        connection.IsConfigured = true;

                        // Outside MDS, only IsTCDefault plugins get a preset here. Presets for
                        // other plugins are made later through CreateConnectionPreset.
                        if (IsMDS || plugin.IsTCDefault)
                        {
                            connection.IsSelectedForMainChanged += OnConnectionPresetSelectedForMainChanged;
                            connection.IsSelectedForAuxChanged += OnConnectionPresetSelectedForAuxChanged;
                            connection.IsSelectedForAux2Changed += OnConnectionPresetSelectedForAux2Changed;
                            ConnectionPresetCollection.Add(connection);
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }

                /// MDS ///
                if (IsMDS)
                {
                    // MDS starts with the first master preset selected on every channel that holds
                    // a copy with the same identifier. First() throws when there are no presets,
                    // and the catch then leaves everything unselected.
                    try
                    {
                        var initialSelectedItem = ConnectionPresetCollection.First();
                        foreach (var channel in StreamControllerCollection)
                        {
                            var connection =
                                channel.ConnectionPresetCollection.Where(item =>
                                        item.Identifier == initialSelectedItem.Identifier)
                                    .FirstOrDefault();
                            if (connection != null)
                                connection.IsSelected = true;
                        }
                    }
                    catch
                    {
                        // Do nothing
                    }
                }
            }

            // Publishes the page content assembled by the two loaders, or the empty skeleton when
            // nothing was loaded.
            PageDict.UpdatePage("streaming_data", PageData.ToString());

            // initialize all plugins
            foreach (var plugin in PluginCollection)
            {
                // Only plugins still in PluginCollection are initialised. The multi-channel
                // MDS-only plugins removed above are skipped.
                plugin.Initialize();
            }

            // Created after the channels exist, because the message handlers index
            // StreamControllerCollection by stream id.
            StreamingListener =
                new CommunicationsServer("UI|streaming:response");
            StreamingListener.CommunicationsReceived += OnStreamingCommunicationsReceived;

            // Subscribed only after loading and the default setup, so the presets added during
            // initialization do not trigger the deferred separator insertion.
            ConnectionPresetCollection.CollectionChanged += OnConnectionPresetCollectionChanged;

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput(@"streaming connections initilized", "STREAMING");

            // Raises ConfigInitialized through the property setter, before the re-entry guard is
            // cleared.
            IsInitialized = true;
            IsInitializing = false;
        }

        /// <summary>
        /// Starts each idle channel through the default ePipe path. Results are ORed into
        /// IsStreaming, so a failed start does not change a channel's current state. One
        /// notification is shown when no channel started; for example, every channel had no
        /// selected presets.
        /// </summary>
        public static void StartAll()
        {
            bool hasStreams = false;

            foreach (var streamController in StreamControllerCollection)
            {
                if (!streamController.IsStreaming)
                {
                    bool result = ToggleStreaming(streamController, true);
                    streamController.IsStreaming |= result;
                    hasStreams |= result;
                }
            }

            if (!hasStreams)
            {
                var message = Framework.UI.Localization.LocalizedString.GetStringResource("NothingToStreamPleaseCheckYourSelectedStreamSettings");
                NotificationSystem.Instance.AddMessage(message, PriorityLevel.VeryHigh);
            }
        }

        /// <summary>
        /// Sends a stop to every channel. On the default ePipe path, only channels whose
        /// IsStreaming is true actually send a stop message.
        /// </summary>
        public static void StopAll()
        {
            foreach (var streamController in StreamControllerCollection)
            {
                ToggleStreaming(streamController, false);
            }
        }

        /// <summary>
        /// Writes three outputs in turn. The full preset accounts and channel elements go to
        /// storagexmlLocation, the selection states go to sessionLocation, and custom profiles go
        /// to profileLocation. A credential-free copy is published as page data. Each file stage
        /// has its own try block, so a failure in one does not stop the next.
        /// </summary>
        public static void Save()
        {
            // WaitOne on an AutoResetEvent already makes it unsignalled; the explicit Reset keeps
            // it that way until one of the Set calls.
            SaveEvent.WaitOne();
            SaveEvent.Reset();

            // Informs the macro system that a save is under way.
            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( "save_stream_settings", true);

            Utilities.FrameworkDebugOutput("Saving streaming config.", "STREAMING");
            // storage collects the full preset elements for the main file, sessionSave collects
            // per-preset selection state, and sessionPageData receives the masked copies that
            // become the page.
            var storage = new XElement(@"accounts");
            var document = new XElement("StreamConfiguration", new XAttribute("ver", "1.0"));

            var sessionSave = new XElement("accounts");
            var sessionDocument = new XElement("StreamSelections", new XAttribute("ver", "1.0"));
            var sessionPageData = new XElement("StreamingData");
            
            try
            {
                // we are currently streaming
                bool streamingState = false;
                // The page reports IsStreaming true if any single channel is streaming.
                foreach (var channel in StreamControllerCollection)
                {
                    streamingState |= channel.IsStreaming;
                }
                sessionPageData.SetAttributeValue("IsStreaming", streamingState);
                sessionPageData.Add(new XElement(@"enconderProfiles"));
                sessionPageData.Add(new XElement(@"streamPresets"));
                
                // for now not allowed to delete all plugins
                if (ConnectionPresetCollection.Count > 0)
                {
                    for (int index = 0; index < ConnectionPresetCollection.Count; ++index)
                    {
                        // connection element to store in stream config.xml
                        var preset = ConnectionPresetCollection.ElementAt(index);
                        
                        // get all active server entries and store
                        var serverElement = preset.SaveState();
                        if (serverElement != null)
                        {
                            storage.Add(serverElement);

                            // The copy is masked so the page never carries secrets. The option
                            // element, the token, pin, username and password attributes, any
                            // configuration channel children, and the streamid, broadcast and
                            // alternate attributes are all removed. The unmasked original stays in
                            // storage for the main file.
                            var serverElementCopy = new XElement(serverElement);
                             
                            var optionRemove = serverElementCopy.Element("option");
                            if (optionRemove != null)
                                optionRemove.Remove();

                            var attribute = serverElementCopy.Element("credentials")
                                .Attribute("token");
                            if (attribute != null)
                                attribute.Remove();

                            attribute = serverElementCopy.Element("credentials")
                                .Attribute("pin");
                            if (attribute != null)
                                attribute.Remove();

                            attribute = serverElementCopy.Element("credentials")
                                .Attribute("username");
                            if (attribute != null)
                                attribute.Remove();

                            attribute = serverElementCopy.Element("credentials")
                                .Attribute("password");
                            if (attribute != null)
                                attribute.Remove();

                            optionRemove = serverElementCopy.Element("configuration");
                            if (optionRemove != null)
                            {
                                // Removes the channel children one at a time, re-querying after
                                // each removal so none is skipped.
                                while (optionRemove.Element("channel") != null)
                                {
                                    optionRemove.Element("channel").Remove();
                                }

                                attribute = optionRemove.Attribute("streamid");
                                if (attribute != null)
                                    attribute.Remove();

                                attribute = optionRemove.Attribute("broadcast");
                                if (attribute != null)
                                    attribute.Remove();

                                attribute = optionRemove.Attribute("alternate");
                                if (attribute != null)
                                    attribute.Remove();
                            }

                            sessionPageData.Element("streamPresets").Add(serverElementCopy);
                        }

                        // store selection state in session information
                        var selectionState = preset.SaveSelectionState();
                        // Selection state goes to the session file rather than the main file, so
                        // which presets are selected follows the session while accounts persist in
                        // storage.
                        if (selectionState != null)
                        {
                            sessionSave.Add(selectionState);
                        }
                    }
                }
                else
                {
                    // With no presets, nothing is written, not even the page. The event must be
                    // set before returning, or the next Save would wait forever.
                    SaveEvent.Set();
                    return;
                }

                // The "accounts" and session "accounts" containers are added only when they have
                // content. LoadConfiguration treats a missing accounts element as having no
                // presets.
                if (storage.HasElements)
                    document.Add(storage);
                if (sessionSave.HasElements)
                    sessionDocument.Add(sessionSave);
                
                // Channel elements follow the accounts in document order. LoadConfiguration
                // assigns them back to controllers by position.
                foreach (var channel in StreamControllerCollection)
                {
                    XElement channelElement = channel.Save();
                    if (channelElement != null)
                    {
                        document.Add(channelElement);
                    }
                }

                // Creates the folder and an empty file first when the main file is missing, so the
                // Save below writes into an existing path.
                if (!File.Exists(storagexmlLocation))
                {
                    // create our target directory
                    String newStorePath = Path.GetDirectoryName(storagexmlLocation);
                    if (!Directory.Exists(newStorePath))
                        Directory.CreateDirectory(newStorePath);

                    using (File.Create(storagexmlLocation)) { }
                }

                document.Save(storagexmlLocation);
                sessionDocument.Save(sessionLocation);
            }
            catch
            {
                Utilities.FrameworkDebugOutput("Error saving streaming config.", "STREAMING");
            }

            // Custom profiles are saved in a separate try block, so a failure writing the main or
            // session file does not lose profile changes.
            try
            {
                var profile = new XElement("StreamingProfiles", new XAttribute("ver", "1.0"));
                var customProfiles = StreamingProfileCollection.Where(item => item.IsCustom)
                    .ToList();
                if (customProfiles.Count > 0)
                {
                    int index = 0;
                    foreach (var writeProfile in customProfiles)
                    {
                        var element = writeProfile.Save();
                        profile.Add(element);
                        // Only the first MAX_STREAMING_CHANNELS custom profiles are mirrored into
                        // the page. For example, with 4 channels and 6 custom profiles, the first
                        // 4 appear in the page and all 6 go to the file. Because the element
                        // already belongs to profile, LINQ to XML adds a clone to the page instead
                        // of moving it.
                        if (index++ < MAX_STREAMING_CHANNELS)
                            sessionPageData.Element("enconderProfiles").Add(element);
                    }

                    // OpenOrCreate followed by SetLength(0) empties an existing file before
                    // writing, so shorter new content leaves no old bytes at the end.
                    using (var stream =
                        new FileStream(profileLocation, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(profile.ToString(SaveOptions.None));
                        stream.SetLength(0);
                        stream.Write(data, 0, data.Length);
                    }
                }
                else
                {
                    // When no custom profile remains, the file is deleted so LoadStreamingProfiles
                    // finds none on the next start. A failed delete is ignored.
                    if (File.Exists(profileLocation))
                    {
                        try
                        {
                            File.Delete(profileLocation);
                        }
                        catch
                        {
                            // DoNothing
                        }
                    }
                }
            }
            catch
            {
                Utilities.FrameworkDebugOutput("Error saving custom encoder presets.", "STREAMING");
            }

            // Published even when one of the file stages failed, so the page matches the in-memory
            // state.
            PageDict.UpdatePage("streaming_data", sessionPageData.ToString(SaveOptions.None));

            SaveEvent.Set();
        }

        /// <summary>
        /// Returns the controller at that position, or null when index is at or beyond the number
        /// of channels.
        /// </summary>
        public static StreamController GetControllerFromIndex(int index)
        {
            if (StreamControllerCollection.Count > index)
            {
                return StreamControllerCollection.ElementAt(index);
            }

            return null;
        }

        /// <summary>
        /// Copies the edited profile into every channel's own copy that has the same Identifier,
        /// then saves. The master StreamingProfileCollection entry is not touched here.
        /// </summary>
        public static void ApplyStreamingProfileChanges(StreamingProfile profile)
        {
            if (profile == null)
                return;

            foreach (var streamController in StreamControllerCollection)
            {
                var copy =
                    streamController.StreamingProfileCollection.Where(item => item.Identifier == profile.Identifier)
                        .FirstOrDefault();
                if (copy != null)
                {
                    copy.Clone(ref profile);
                }
            }

            Save();
        }

        /// <summary>
        /// Copies the edited preset into every channel's copy that has the same Identifier,
        /// skipping null entries. Copies that were selected are toggled after the clone. While
        /// LoadConfiguration is running the save is skipped, and any exception is only logged.
        /// </summary>
        public static void ApplyStreamConnectionChanges(StreamConnectionPreset preset)
        {
            if (preset == null)
                return;

            try
            {
                foreach (var streamController in StreamControllerCollection)
                {
                    streamController.ConnectionPresetCollection
                        .Where(connection => connection != null && connection.Identifier == preset.Identifier)
                        .ToList()
                        .ForEach(item =>
                    {
                        bool selected = item.IsSelected;
                        item.Clone(ref preset);

                        if (selected) // unselect for preset change
                        {
                            item.ToggleSelection();
                        }
                    });
                }

                if (!IsLoading)
                    Save();
            }
            catch (Exception ex)
            {
                Utilities.FrameworkDebugOutput("error in ApplyStreamConnectionChanges(): " + ex.Message, "STREAMING");
            }
        }

        /// <summary>
        /// Creates a default-valued profile and queues all collection work to the UI thread at
        /// ContextIdle through a pool task, so the caller returns before the profile is added. A
        /// separator profile with identifier ...0001 is added first when no custom profile exists
        /// yet, matching the layout LoadStreamingProfiles builds. Then the new profile is added and
        /// ProfileRequiresConfiguration is raised.
        /// </summary>
        public static void ConfigureStreamingProfile()
        {
            Dispatcher dispatcher = Application.Current.Dispatcher;

            StreamingProfile profile = new StreamingProfile();
            profile.SetToDefaults();
            Task.Run(() =>
            {
                dispatcher.BeginInvoke(new Action<StreamingProfile>((StreamingProfile profile) =>
                {
                    // HACK: This works around an issue where a keyboard's focus appears to double booked.
                    // when a user clicks a files input and clicks back again, the textbox becomes un-typeable
                    IInputElement focusedElement = Keyboard.FocusedElement;
                    if (
                        focusedElement != null
                        && Application.Current.MainWindow != null
                        && focusedElement != Application.Current.MainWindow
                    )
                    {
                        focusedElement.Focusable = false;
                        Application.Current.MainWindow?.Focus();
                        focusedElement.Focusable = true;
                    }
                    else
                    {
                        Application.Current.MainWindow?.Focus();
                    }
                    // The separator entry goes in only before the first custom profile; later
                    // calls find a custom profile and skip it. RemoveProfile removes the separator
                    // again when the last custom profile goes.
                    if (!StreamingProfileCollection.Any(item => item.IsCustom))
                    {
                        StreamingProfileCollection.Add(new StreamingProfile()
                        {
                            DisplayName = string.Empty,
                            IsCustom = false,
                            Identifier = new Guid("00000000-0000-0000-0000-000000000001")
                        });
                    }

                    StreamingProfileCollection.Add(profile);

                    ProfileRequiresConfiguration?.Invoke(profile);
                }), DispatcherPriority.ContextIdle, profile);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Ignored for a null plugin or during Initialize. The fourth CreatePreset argument is true
        /// only when no channel is streaming. Adding the preset to the master list raises
        /// CollectionChanged, which can queue a separator insertion, and the preset is then opened
        /// for configuration.
        /// </summary>
        public static void CreateConnectionPreset(Plugin plugin)
        {
            if (plugin == null || IsInitializing)
                return;
            bool streamingState = false;
            foreach (var channel in StreamControllerCollection)
            {
                streamingState |= channel.IsStreaming;
            }

            var connection = StreamConnectionPreset.CreatePreset(plugin, default(Guid), false, !streamingState);
            connection.Name = plugin.Name;

            connection.IsSelectedForMainChanged += OnConnectionPresetSelectedForMainChanged;
            connection.IsSelectedForAuxChanged += OnConnectionPresetSelectedForAuxChanged;
            connection.IsSelectedForAux2Changed += OnConnectionPresetSelectedForAux2Changed;
            ConnectionPresetCollection.Add(connection);
            ConfigureConnectionPreset(connection);
        }

        /// <summary>
        /// Looks up the master-list preset with the same Identifier on a pool thread; when none is
        /// found, nothing happens. The UI part runs at ContextIdle: the focus workaround, then the
        /// plugin's OpenInitialize on the master item, then ConnectionRequiresConfiguration with
        /// that same item.
        /// </summary>
        public static void ConfigureConnectionPreset(StreamConnectionPreset connectionPreset)
        {
            if (connectionPreset == null || connectionPreset.Plugin == null)
                return;

            Dispatcher dispatcher = Application.Current.Dispatcher;

            Task.Run(() =>
            {
                var connectionItem = ConnectionPresetCollection
                    .Where(item => item.Identifier == connectionPreset.Identifier)
                    .FirstOrDefault();
                if (connectionItem != null)
                {
                    if (connectionItem.Plugin is AutoconfigurePlugin autoconfigure)
                        EditedPresetIdentifier = connectionItem.Identifier;

                    dispatcher.BeginInvoke(new Action<StreamConnectionPreset>((StreamConnectionPreset connection) =>
                    {
                        // HACK: This works around an issue where a keyboard's focus appears to double booked.
                        // when a user clicks a files input and clicks back again, the textbox becomes un-typeable
                        IInputElement focusedElement = Keyboard.FocusedElement;
                        if (
                            focusedElement != null
                            && !Equals(focusedElement, Application.Current?.MainWindow)
                        )
                        {
                            focusedElement.Focusable = false;
                            Application.Current?.MainWindow?.Focus();
                            focusedElement.Focusable = true;
                        }
                        else
                        {
                            Application.Current?.MainWindow?.Focus();
                        }
                        // The plugin's OpenInitialize runs before the event, so the plugin has
                        // prepared the preset by the time any subscriber handles it.
                        if (connectionItem.Plugin != null)
                        {
                            connectionItem.Plugin.OpenInitialize(connectionItem);
                        }

                        ConnectionRequiresConfiguration?.Invoke(connection);
                    }), DispatcherPriority.ContextIdle, connectionItem);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the master-list preset with the same Identifier and detaches the three selection
        /// handlers. When no remaining entry is both non-separator and non-multi-channel, the
        /// separator is removed as well. Save runs even when no match was found.
        /// </summary>
        public static void RemoveConnection(StreamConnectionPreset connection)
        {
            if (connection == null)
                return;

            var copy = ConnectionPresetCollection
                .Where(item => item.Identifier == connection.Identifier)
                .FirstOrDefault();
            if (copy != null)
            {
                ConnectionPresetCollection.Remove(copy);
                copy.IsSelectedForMainChanged -= OnConnectionPresetSelectedForMainChanged;
                copy.IsSelectedForAuxChanged -= OnConnectionPresetSelectedForAuxChanged;
                copy.IsSelectedForAux2Changed -= OnConnectionPresetSelectedForAux2Changed;
                var defaultGuid = new Guid("00000000-0000-0000-0000-000000000001");
                // For example, [A multi-channel, separator, B] with B removed leaves no qualifying
                // entry, so the separator goes and [A] remains. With [A, separator, B, C],
                // removing B keeps the separator.
                if (
                    (ConnectionPresetCollection
                        .Where(item => item.Identifier != defaultGuid && item.MultiChannelEnabled == false).Count()) ==
                    0)
                {
                    var separator = ConnectionPresetCollection
                        .Where(item => item.Identifier == defaultGuid)
                        .ToList();
                    if (separator != null && separator.Count > 0)
                    {
                        separator.ForEach(item => { ConnectionPresetCollection.Remove(item); });
                    }
                }
            }

            Save();
        }

        /// <summary>
        /// Removes the profile with the same Identifier. When no custom profile is left, the
        /// separator profile (identifier ...0001) is removed too. Save runs even when no match was
        /// found.
        /// </summary>
        public static void RemoveProfile(StreamingProfile profile)
        {
            if (profile == null)
                return;

            var copy = StreamingProfileCollection
                .Where(item => item.Identifier == profile.Identifier)
                .FirstOrDefault();
            if (copy != null)
            {
                StreamingProfileCollection.Remove(copy);
                if (StreamingProfileCollection.Where(item => item.IsCustom).Count() == 0)
                {
                    var defatultGuid = new Guid("00000000-0000-0000-0000-000000000001");
                    var seperator = StreamingProfileCollection
                        .Where(item => item.Identifier == defatultGuid)
                        .FirstOrDefault();
                    if (seperator != null)
                    {
                        StreamingProfileCollection.Remove(seperator);
                    }
                }
            }

            Save();
        }

        /// <summary>
        /// Starts or stops one preset on one channel through the channel's GPUStreamer, creating
        /// the streamer on first use. Both directions run on a new background STA thread, and the
        /// method does not wait for that thread. The thread itself assigns result.
        /// </summary>
        public static bool ToggleSingleStream(StreamConnectionPreset preset, StreamController controller,
            bool startStreaming)
        {
            bool result = false;
            if (controller == null)
                return result;

            if (controller.GpuStreamer == null)
            {
                controller.GpuStreamer = new GPUStreamer();
            }

            if (controller.GpuStreamer != null)
            {
                if (startStreaming)
                {
                    Thread thread = new Thread(() =>
                    {
                        // On start, PostStartAPIExec must succeed as well. If it fails, the stream
                        // is stopped again and the channel number (Index + 1) is reported.
                        result = controller.GpuStreamer.StartSingleStream(preset, controller, false);
                        // Start the stream
                        if (result)
                        {
                            if (!(result = preset.PostStartAPIExec()))
                            {
                                controller.GpuStreamer.StopSingleStream(preset, controller, false);

                                string channel =
                                    Framework.UI.Localization.LocalizedString.GetStringResource("StreamingChannel");
                                string error = "Error starting stream. Check account.";
                                string message = $"{channel} {controller.Index + 1}: {error}";
                                NotificationSystem.Instance.AddMessage(message, PriorityLevel.VeryHigh);
                                return;
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(controller.GpuStreamer.Error))
                            {
                                string channel =
                                    Framework.UI.Localization.LocalizedString.GetStringResource("StreamingChannel");
                                string message =
                                    $"{channel} {controller.Index + 1}: {controller.GpuStreamer.Error}";
                                NotificationSystem.Instance.AddMessage(message, PriorityLevel.VeryHigh);
                            }

                            // A failed start is handled on the UI thread. If any channel still
                            // reports streams, this preset's selection for the controller's slot
                            // is cleared: index 0 is main, 1 is aux and 2 is aux2.
                            // DisableSelectionChangedEvent is set around the change.
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                            {
                                // Sums NumStreams over all channels. The selection is cleared only
                                // while at least one stream is still running.
                                int streamsWorking = 0;
                                foreach (var channel in StreamControllerCollection)
                                {
                                    streamsWorking += channel.NumStreams;
                                }

                                if (streamsWorking > 0)
                                {
                                    preset.DisableSelectionChangedEvent = true;
                                    if (controller.Index == 0)
                                        preset.IsSelectedForMain = false;
                                    if (controller.Index == 1)
                                        preset.IsSelectedForAux = false;
                                    if (controller.Index == 2)
                                        preset.IsSelectedForAux2 = false;
                                    preset.DisableSelectionChangedEvent = false;
                                }
                            }));
                        }
                    })
                    {
                        IsBackground = true,
                        Name = "StreamingConfiguration:Start stream"
                    };
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.Start();
                }
                else
                {
                    // A stop is sent only when the channel is streaming. AbortRestart is set
                    // first, on the worker thread, before StopSingleStream runs.
                    if (controller.IsStreaming && controller.GpuStreamer != null)
                    {
                        Thread thread = new Thread(() =>
                        {
                            controller.GpuStreamer.AbortRestart = true;
                            controller.GpuStreamer.StopSingleStream(preset, controller, false);
                        })
                        {
                            IsBackground = true,
                            Name = "StreamingConfiguration:Stop stream"
                        };
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.Start();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Starts or stops a whole channel by one of three paths, chosen by Encoder (ePipe by
        /// default). eSwitcher drives the GPUStreamer directly, ePipe sends XML commands to the
        /// channel's process, and eSimulation fakes frame progress with a timer. Returns whether
        /// the start or stop request succeeded.
        /// </summary>
        public static bool ToggleStreaming(StreamController controller, bool startStreaming,
            EncoderType Encoder = EncoderType.ePipe)
        {
            bool result = false;
            if (controller == null)
                return result;

            switch (Encoder)
            {
                case EncoderType.eSwitcher:
                {
                    // While the streamer is restarting, any call, start or stop, only asks the
                    // restart to abort and returns false.
                    if (controller.GpuStreamer != null && controller.GpuStreamer.InRestart)
                    {
                        // abort restart
                        controller.GpuStreamer.AbortRestart = true;
                    }
                    else
                    {
                        if (startStreaming)
                        {
                            if (controller.GpuStreamer == null)
                            {
                                controller.GpuStreamer = new GPUStreamer();
                            }

                            if (controller.GpuStreamer != null)
                            {
                                // when starting a recording from the start frame will be 0
                                controller.Timecode.FrameCount = 0;
                                // The offset is cleared too, so timecodes after a new start count
                                // from zero.
                                controller.Timecode.FrameCountOffset = 0;
                                result = controller.GpuStreamer.StartStreaming(controller);
                                // Start the stream
                                if (result)
                                {
                                    // A start counts only if PostStartAPIExec also succeeds;
                                    // otherwise the stream is stopped again and the user sees the
                                    // channel number with the account error.
                                    if (!(result = controller.PostStartAPIExec()))
                                    {
                                        controller.GpuStreamer.StopStreaming(controller);

                                        string channel =
                                            Framework.UI.Localization.LocalizedString.GetStringResource(
                                                "StreamingChannel");
                                        string error = "Error starting stream. Check account.";
                                        string message = $"{channel} {controller.Index + 1}: {error}";
                                        NotificationSystem.Instance.AddMessage(message, PriorityLevel.VeryHigh);
                                    }
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(controller.GpuStreamer.Error))
                                    {
                                        string channel =
                                            Framework.UI.Localization.LocalizedString.GetStringResource(
                                                "StreamingChannel");
                                        string message =
                                            $"{channel} {controller.Index + 1}: {controller.GpuStreamer.Error}";
                                        NotificationSystem.Instance.AddMessage(message, PriorityLevel.VeryHigh);

                                        // IsStreaming is cleared only when the streamer reported
                                        // an error text. A silent failure leaves it unchanged.
                                        controller.IsStreaming = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (controller.GpuStreamer != null)
                            {
                                // AbortRestart is set on every stop request, even when the channel
                                // is not streaming, so a pending restart does not start it again.
                                controller.GpuStreamer.AbortRestart = true;

                                if (controller.IsStreaming)
                                {
                                    controller.GpuStreamer.StopStreaming(controller);
                                }
                            }
                        }
                    }

                    break;
                }
                case EncoderType.ePipe:
                {
                    // Commands go to "streaming|{index}:command". If the channel is streaming and
                    // start is requested, nothing is sent. If it is streaming and stop is
                    // requested, a stop element is sent. If it is idle and start is requested, the
                    // channel is validated and the full start XML is sent. If it is idle and stop
                    // is requested, nothing is sent.
                    string message = string.Empty;
                    string target = $"streaming|{controller.Index}:command";

                    if (controller.IsStreaming)
                    {
                        if (startStreaming)
                        {
                            // no actions are taken, already started
                        }
                        else
                        {
                            // stop encoders
                            message = new XElement("stream", new XAttribute("start", "false")).ToString(SaveOptions.None);
                        }
                    }
                    else
                    {
                        if (startStreaming)
                        {
                            // check channel has enabled encoders

                            if (controller.GetSelectedItems(eItemType.AllItems).Count == 0)
                            {
                                // A channel with no selected items returns false without a
                                // notification. StartAll then reports that nothing could be
                                // streamed.
                                return result;
                            }

                            // Invalid broadcast URL or stream id gives a notification and false.
                            // This return also skips PostStartAPIExec.
                            if (!controller.StreamArgumentsValid())
                            {
                                string channel =
                                    Framework.UI.Localization.LocalizedString.GetStringResource("StreamingChannel");
                                string connection =
                                    Framework.UI.Localization.LocalizedString.GetStringResource(
                                        "MissingOrInvalidBroadcastURLorStreamID");
                                string errorMessage =
                                    $"{channel} {controller.Index + 1}: {connection}";
                                NotificationSystem.Instance.AddMessage(errorMessage, PriorityLevel.VeryHigh);

                                return false;
                            }

                            message = GenerateStreamXML(controller);
                        }
                    }

                    if (!string.IsNullOrEmpty(message))
                    {
                        using (Xml streamer = new Xml(message))
                        {
                            result = streamer.Send(target);
                            // Send success only means the message was delivered. IsStreaming is
                            // set later, when the process reports "start", "stopped" or "error"
                            // messages handled in ProcessCommunications.
                            if (result)
                            {
                                // when starting a recording from the start frame will be 0
                                if (startStreaming)
                                {
                                    controller.Timecode.FrameCount = 0;
                                }

                                // if stopping - don't change state, let the process set it.
                                // stopping may fail.
                            }
                        }
                    }

                    // PostStartAPIExec runs for any start request that gets here, including when
                    // the channel was already streaming and nothing was sent. PostStopAPIExec
                    // receives the send result.
                    if (startStreaming)
                        controller.PostStartAPIExec();
                    else
                        controller.PostStopAPIExec(result);

                    break;
                }
                // Simulation mode runs a SimulationStreamer plus a 33 ms timer, about 30 ticks a
                // second. Each tick posts a fake frame report to "UI|streaming:response", so
                // ProcessCommunications updates the timecode exactly as it does for a real
                // process.
                case EncoderType.eSimulation:
                {
                    // start encoders

                    if (startStreaming)
                    {
                        if (controller.SimStreamer == null)
                        {
                            controller.SimStreamer = new SimulationStreamer();
                        }

                        if (controller.SimStreamer != null)
                        {
                            // when starting a recording from the start frame will be 0
                            controller.Timecode.FrameCount = 0;
                            controller.Timecode.FrameCountOffset = 0;
                            result = controller.SimStreamer.StartStreaming(controller, false);
                            // Start the stream
                            if (result)
                            {
                                SimCount = 0;
                                if (m_SimulationTimer != null && m_SimulationTimer.IsEnabled)
                                {
                                    m_SimulationTimer.Stop();
                                }

                                // Any running timer was stopped above. The new one replaces it in
                                // the shared field, so only the most recently started simulation
                                // keeps ticking.
                                m_SimulationTimer = new DispatcherTimer(DispatcherPriority.Background);
                                m_SimulationTimer.Interval = TimeSpan.FromMilliseconds(33);
                                m_SimulationTimer.Tick += (sndr, ee) =>
                                {
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background,
                                        new Action(() =>
                                        {
                                            SimCount++;
                                            if (SimCount != 0 && controller.IsStreaming)
                                            {
                                                // The offset was zeroed at start, so frame counts
                                                // run 1, 2, 3 and so on; after 30 ticks the report
                                                // carries no_frames 30. The frame rate comes from
                                                // the channel's selected profile.
                                                controller.Timecode.FrameCount = controller.Timecode.FrameCountOffset + SimCount;
                                                // Uses the same attribute names that
                                                // ProcessCommunications parses: id, no_frames,
                                                // frame_rate_n and frame_rate_d.
                                                using (Xml streamer = new Xml(new XElement("stream",
                                                    new XAttribute("id", controller.Index),
                                                    new XAttribute("no_frames", controller.Timecode.FrameCount),
                                                    new XAttribute("frame_rate_n",
                                                        controller.SelectedProfile.Framerate.Numerator),
                                                    new XAttribute("frame_rate_d",
                                                        controller.SelectedProfile.Framerate.Denominator)).ToString()))
                                                {
                                                    streamer.Send($"UI|streaming:response");
                                                }
                                            }
                                        }));
                                };
                                m_SimulationTimer.Start();

                                // If PostStartAPIExec fails, the simulated stream and its timer
                                // are both stopped. result then becomes false and is written to
                                // IsStreaming below.
                                if (!(result = controller.PostStartAPIExec()))
                                {
                                    controller.SimStreamer.StopStreaming(controller, false);
                                    if (m_SimulationTimer != null && m_SimulationTimer.IsEnabled)
                                    {
                                        m_SimulationTimer.Stop();
                                    }

                                    string channel =
                                        Framework.UI.Localization.LocalizedString.GetStringResource("StreamingChannel");
                                    string error = "Error starting stream. Check account.";
                                    string message = $"{channel} {controller.Index + 1}: {error}";
                                    NotificationSystem.Instance.AddMessage(message, PriorityLevel.VeryHigh);
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(controller.SimStreamer.Error))
                                {
                                    string channel =
                                        Framework.UI.Localization.LocalizedString.GetStringResource("StreamingChannel");
                                    string message =
                                        $"{channel} {controller.Index + 1}: {controller.SimStreamer.Error}";
                                    NotificationSystem.Instance.AddMessage(message, PriorityLevel.VeryHigh);
                                    if (m_SimulationTimer != null && m_SimulationTimer.IsEnabled)
                                    {
                                        m_SimulationTimer.Stop();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Stopping only acts on a streaming channel. result stays false, so the
                        // assignment below clears IsStreaming.
                        if (controller.IsStreaming)
                        {
                            if (controller.SimStreamer != null)
                            {
                                controller.SimStreamer.StopStreaming(controller, false);
                            }

                            if (m_SimulationTimer != null && m_SimulationTimer.IsEnabled)
                            {
                                m_SimulationTimer.Stop();
                            }
                        }
                    }

                    // Unlike the other paths, simulation writes IsStreaming directly from the
                    // outcome.
                    controller.IsStreaming = result;

                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Flips IsSelected and saves. In MDS, channel links are recomputed at ContextIdle, after
        /// the selection change has propagated to the controllers' selected lists.
        /// </summary>
        public static void ToggleSelectionState(StreamConnectionPreset connection)
        {
            if (connection.IsSelected)
            {
                connection.IsSelected = false;
            }
            else
            {
                connection.IsSelected = true;
            }

            if (IsMDS)
            {
                Dispatcher.BeginInvoke(new Action(() => { UpdateChannelLinks(); }), DispatcherPriority.ContextIdle,
                    Array.Empty<object>());
            }

            Save();
        }

        /// <summary>
        /// BroadcastFormatChanged is raised only when the format actually differs.
        /// </summary>
        public static void SetBroadcastFormat(BroadcastFormat format)
        {
            if (BroadcastFormat != format)
            {
                BroadcastFormat = format;
                BroadcastFormatChanged?.Invoke();
            }
        }

        /// <summary>
        /// Keeps a per-input recording flag locally and changes the shared DisplayRefCount by +1 or
        /// -1 only when the flag flips. For example, input 2 going from false to true pads both
        /// lists to three entries and raises entry 2 by one. A second call with true returns early.
        /// </summary>
        public static void AdjustQualityForRecordingState(int switcher_in, bool recording)
        {
            // make sure we have the switcher input in our local array
            while (m_StreamQualities.Count <= switcher_in)
            {
                m_StreamQualities.Add(false);
            }

            // if nothing changed, don't send anything
            if (m_StreamQualities[switcher_in] == recording)
                return;
            // The local flag is updated before syncing, so a repeat call cannot apply the same
            // change twice.
            m_StreamQualities[switcher_in] = recording;

            // The whole read-modify-write is retried until ChangedAndSync returns true. Each
            // attempt re-reads the shared data and pads it before changing the count.
            do
            {
                // make sure we have the switcher input in our sync'ed data too
                while (m_switcher_input_qualities.GetData().InputsCount <= switcher_in)
                {
                    // Pads the shared input list with default entries so that
                    // GetInputs(switcher_in) is in range.
                    m_switcher_input_qualities.GetData().AddInputs(new FrameWork.Data.Switcher.input_priority.Types.input_type.Builder());
                }

                // The entry is converted to a builder, changed, and written back with SetInputs.
                var entry = m_switcher_input_qualities.GetData().GetInputs(switcher_in).ToBuilder();

                // increment or decrement record reference count
                entry.DisplayRefCount += (recording ? 1 : -1);

                m_switcher_input_qualities.GetData().SetInputs(switcher_in, entry);
            }
            while (m_switcher_input_qualities.ChangedAndSync() == false);
        }

        #endregion public static methods

        #region static private methods

        /// <summary>
        /// Loads the built-in profiles from the embedded default.nspc resource, marked non-custom,
        /// and then the version 1.0 custom profiles from profileLocation. A separator profile with
        /// identifier ...0001 goes in just before the first custom profile that loads. Any
        /// exception ends loading silently and keeps what was already added.
        /// </summary>
        private static void LoadStreamingProfiles()
        {
            Utilities.FrameworkDebugOutput(@"loading profiles.", "STRLOAD");
            // first, load default system presets
            try
            {
                // == IMPORTANT == /
                // the type HAS to match the namespace, or else this will fail
                Uri streamPresetUri = new Uri("pack://application:,,,/Components.UI.RemoteStreaming;component/default.nspc");
                // == IMPORTANT == /
                if (!streamPresetUri.IsFile)
                {
                    // A pack URI is not a file URI, so the resource branch runs. The root element
                    // must be "streamingprofiles" (ignoring case) for any profile to load.
                    var streamPresetFile = Application.GetResourceStream(streamPresetUri);
                    if (streamPresetFile != null)
                    {
                        using (StreamReader reader = new StreamReader(streamPresetFile.Stream))
                        {
                            XElement document = XElement.Parse(reader.ReadToEnd());
                            if (string.Compare(document.Name.LocalName, "streamingprofiles", true) == 0)
                            {
                                var profiles = document.Elements("profile");
                                if (profiles != null)
                                {
                                    foreach (var preset in profiles)
                                    {
                                        StreamingProfile profile = new StreamingProfile();
                                        // Entries that TryLoad rejects are skipped one by one; the
                                        // rest of the file still loads.
                                        if (profile.TryLoad(preset))
                                        {
                                            profile.IsCustom = false;
                                            StreamingProfileCollection.Add(profile);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // second, load custom overides
                if (!Directory.Exists(Path.GetDirectoryName(profileLocation)))
                {
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(profileLocation));
                    }
                    catch
                    {
                    }
                }

                // The root must be "StreamingProfiles" (ignoring case) with ver exactly "1.0"; any
                // other file is ignored.
                if (File.Exists(profileLocation))
                {
                    var customprofile = XElement.Load(profileLocation);
                    if (string.Compare(customprofile.Name.LocalName, @"StreamingProfiles", true) == 0 &&
                        customprofile.Attribute("ver") != null)
                    {
                        bool hasProfiles = false;

                        if (string.CompareOrdinal(customprofile.Attribute("ver")?.Value ?? "", "1.0") == 0)
                        {
                            var profiles = customprofile.Elements("profile");
                            if (profiles != null && profiles.Count() > 0)
                            {
                                int index = 0;
                                foreach (var profileElement in profiles)
                                {
                                    StreamingProfile profile = new StreamingProfile();
                                    // The first MAX_STREAMING_CHANNELS custom elements go into the
                                    // page whether or not TryLoad accepts them. Since each element
                                    // belongs to the loaded file, LINQ to XML adds a clone.
                                    if (index++ < MAX_STREAMING_CHANNELS)
                                        PageData.Element(@"enconderProfiles").Add(profileElement);
                                    if (profile.TryLoad(profileElement))
                                    {
                                        if (!hasProfiles)
                                        {
                                            StreamingProfileCollection.Add(
                                                new StreamingProfile()
                                                {
                                                    DisplayName = string.Empty,
                                                    IsCustom = false,
                                                    Identifier = new Guid("00000000-0000-0000-0000-000000000001")
                                                });
                                        }

                                        StreamingProfileCollection.Add(profile);

                                        hasProfiles = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Reads the main file, or the backup when try_backup is set, and rebuilds the master
        /// presets and the channel settings from it. Selection flags come from the session file.
        /// Returns false when the file is missing or any exception occurs. IsLoading is held true
        /// throughout, so changes applied during loading do not trigger saves.
        /// </summary>
        private static bool LoadConfiguration(bool try_backup = false)
        {
            bool result = true;

            IsLoading = true;

            Utilities.FrameworkDebugOutput(try_backup 
                ? "loading streaming config from backup." 
                : "loading streaming config.", "STREAMING");

            try
            {
                XElement storage = null;
                XElement document = null;

                string read_path = storagexmlLocation;

                if (try_backup)
                {
                    read_path = storagexmlBackup;
                }

                if (File.Exists(read_path))
                {
                    storage = XElement.Load(read_path);
                }
                else
                {
                    result = false;
                }

                IEnumerable<XElement> elements = null;
                // Session selections are the "connection" elements under "accounts" in a version
                // 1.0 "StreamSelections" root. An unreadable session file is ignored, and the
                // stored selection flags are then kept.
                if (File.Exists(sessionLocation))
                {
                    try
                    {
                        document = XElement.Load(sessionLocation);
                        if (document != null &&
                            string.Compare(document.Name.LocalName, @"StreamSelections", true) == 0 &&
                            document.Attribute("ver") != null)
                        {
                            if (string.CompareOrdinal(document.Attribute("ver")?.Value ?? "", "1.0") == 0)
                            {
                                XElement accounts = document.Element("accounts");
                                if (accounts != null)
                                {
                                    elements = accounts.Elements("connection");
                                }
                            }
                        }
                    }
                    catch
                    {
                        elements = null;
                    }
                }

                if (storage != null &&
                    string.Compare(storage.Name.LocalName, @"StreamConfiguration", true) == 0 &&
                    storage.Attribute("ver") != null)
                {
                    if (string.CompareOrdinal(storage.Attribute("ver")?.Value ?? "", "1.0") == 0)
                    {
                        // pull accounts for existing stuff
                        XElement accounts = storage.Element("accounts");
                        IEnumerable<XElement> channels = storage.Elements("channel");
                        List<StreamConnectionPreset> mds = new List<StreamConnectionPreset>();
                        List<StreamConnectionPreset> local = new List<StreamConnectionPreset>();
                        if (accounts != null)
                        {
                            IEnumerable<XElement> connections = accounts.Elements("connection");
                            if (connections != null && connections.Count() > 0)
                            {
                                foreach (var connection in connections)
                                {
                                    #region mask data

                                    // The same masking as in Save is applied before the copy goes
                                    // into the page data, so credentials and stream keys are kept
                                    // out of the page.
                                    XElement elementCopy = new XElement(connection);

                                    var optionRemove = elementCopy.Element("option");
                                    if (optionRemove != null)
                                        optionRemove.Remove();

                                    var attribute = elementCopy.Element("credentials")
                                        .Attribute("token");
                                    if (attribute != null)
                                        attribute.Remove();

                                    attribute = elementCopy.Element("credentials")
                                        .Attribute("pin");
                                    if (attribute != null)
                                        attribute.Remove();

                                    attribute = elementCopy.Element("credentials")
                                        .Attribute("username");
                                    if (attribute != null)
                                        attribute.Remove();

                                    attribute = elementCopy.Element("credentials")
                                        .Attribute("password");
                                    if (attribute != null)
                                        attribute.Remove();

                                    optionRemove = elementCopy.Element("configuration");
                                    if (optionRemove != null)
                                    {
                                        while (optionRemove.Element("channel") != null)
                                        {
                                            optionRemove.Element("channel").Remove();
                                        }

                                        attribute = optionRemove.Attribute("streamid");
                                        if (attribute != null)
                                            attribute.Remove();

                                        attribute = optionRemove.Attribute("broadcast");
                                        if (attribute != null)
                                            attribute.Remove();

                                        attribute = optionRemove.Attribute("alternate");
                                        if (attribute != null)
                                            attribute.Remove();
                                    }

                                    #endregion mask data

                                    PageData.Element("streamPresets").Add(elementCopy);

                                    // A connection is skipped when its plugin attribute is
                                    // missing, does not parse as a Guid, or matches no loaded
                                    // plugin.
                                    Guid pluginID = new Guid();
                                    if (connection?.Attribute("plugin") != null)
                                    {
                                        if (Guid.TryParse(connection.Attribute("plugin")?.Value, out pluginID))
                                        {
                                            if (elements != null)
                                            {
                                                // Matches the session entry by its "id" attribute.
                                                // Selection flags are copied only where both sides
                                                // have the attribute, with "false" when the session
                                                // value is missing. When a session file exists but
                                                // lacks this connection, all three flags are reset
                                                // to "false".
                                                IEnumerable<XElement> previousConfigurationElement = elements
                                                    .Where(con =>
                                                        con.Attribute("id") != null &&
                                                        con.Attribute("id")?.Value == connection.Attribute("id")?.Value)
                                                    .Select(con => con.Element("configuration"));
                                                if (previousConfigurationElement.Any())
                                                {
                                                    var configElement = previousConfigurationElement.First();
                                                    var element = connection.Element("configuration");
                                                    if (element != null)
                                                    {
                                                        if (element.Attribute("is_selected_for_main") != null &&
                                                            configElement.Attribute("is_selected_for_main") != null)
                                                            element.Attribute("is_selected_for_main")
                                                                ?.SetValue(
                                                                    configElement.Attribute("is_selected_for_main")
                                                                        ?.Value ?? "false");
                                                        if (element.Attribute("is_selected_for_aux") != null &&
                                                            configElement.Attribute("is_selected_for_aux") != null)
                                                            element.Attribute("is_selected_for_aux")
                                                                ?.SetValue(
                                                                    configElement.Attribute("is_selected_for_aux")
                                                                        ?.Value ?? "false");
                                                        if (element.Attribute("is_selected_for_aux2") != null &&
                                                            configElement.Attribute("is_selected_for_aux2") != null)
                                                            element.Attribute("is_selected_for_aux2")
                                                                ?.SetValue(
                                                                    configElement.Attribute("is_selected_for_aux2")
                                                                        ?.Value ?? "false");
                                                    }
                                                }
                                                else
                                                {
                                                    // reset v1.8 stream conigurations
                                                    var element = connection.Element("configuration");
                                                    if (element != null)
                                                    {
                                                        element.Attribute("is_selected_for_main")
                                                            ?.SetValue("false");
                                                        element.Attribute("is_selected_for_aux")
                                                            ?.SetValue("false");
                                                        element.Attribute("is_selected_for_aux2")
                                                            ?.SetValue("false");
                                                    }
                                                }
                                            }

                                            var encoder = PluginCollection.Where(item => item.Identifier == pluginID)
                                                .FirstOrDefault();
                                            if (encoder != null)
                                            {
                                                var preset = StreamConnectionPreset.CreatePreset(encoder, connection);
                                                // Multi-channel MDS-only presets are kept apart so
                                                // they can be placed ahead of the separator; all
                                                // other presets go to local.
                                                if (encoder.AllowMultiChannelSelections && encoder.MDSOnly)
                                                {
                                                    mds.Add(preset);
                                                }
                                                else
                                                {
                                                    local.Add(preset);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // As with the defaults in Initialize, the multi-channel MDS-only
                            // plugins are removed from PluginCollection once they have stored
                            // presets. The final order is the MDS presets, then the separator
                            // (only when local presets exist), then the local presets.
                            if (mds.Count > 0)
                            {
                                // for custom encoder accounts, find the corresponding plugin and hold off on creating the multichannel encoder
                                var plugins = PluginCollection
                                    .Where(item => item.AllowMultiChannelSelections && item.MDSOnly)
                                    .ToList();
                                foreach (var plugin in plugins)
                                {
                                    PluginCollection.Remove(plugin);
                                }

                                foreach (var preset in mds)
                                {
                                    preset.IsSelectedForMainChanged += OnConnectionPresetSelectedForMainChanged;
                                    preset.IsSelectedForAuxChanged += OnConnectionPresetSelectedForAuxChanged;
                                    preset.IsSelectedForAux2Changed += OnConnectionPresetSelectedForAux2Changed;
                                    ConnectionPresetCollection.Add(preset);
                                }

                                if (local.Count > 0)
                                {
                                    // plugins cannot be empty here, because the presets in mds
                                    // were created from plugins that match the same filter.
                                    var preset = StreamConnectionPreset.CreatePreset(plugins.ElementAt(0),
                                        new Guid("00000000-0000-0000-0000-000000000001"));
                                    ConnectionPresetCollection.Add(preset);
                                }
                            }

                            // create current system encoders
                            foreach (var preset in local)
                            {
                                preset.IsSelectedForMainChanged += OnConnectionPresetSelectedForMainChanged;
                                preset.IsSelectedForAuxChanged += OnConnectionPresetSelectedForAuxChanged;
                                preset.IsSelectedForAux2Changed += OnConnectionPresetSelectedForAux2Changed;
                                ConnectionPresetCollection.Add(preset);
                            }
                        }

                        if (channels != null && channels.Count() > 0)
                        {
                            // Channel elements are assigned by position, up to the smaller count.
                            // For example, three stored channels and four controllers load
                            // controllers 0 to 2 and leave controller 3 at its defaults.
                            for (int index = channels.Count(), streamChannel = 0;
                                index > 0 && streamChannel < StreamControllerCollection.Count;
                                --index, ++streamChannel)
                            {
                                StreamControllerCollection[streamChannel].TryLoad(channels.ElementAt(streamChannel));
                            }
                        }

                        // The backup is refreshed only after a successful load of the main file
                        // that produced at least one preset. A file that yields nothing therefore
                        // does not overwrite a good backup.
                        if (!try_backup && result && ConnectionPresetCollection.Count > 0)
                        {
                            try
                            {
                                File.Copy(storagexmlLocation, storagexmlBackup, true);
                            }
                            catch
                            {
                                // Do nothing
                            }
                        }
                    }
                }
            }
            catch
            {
                result = false;
                Utilities.FrameworkDebugOutput("Eror loading streaming config, creating defaults", "STREAMING");
            }
            finally
            {
                IsLoading = false;
            }

            return result;
        }

        /// <summary>
        /// Handles a change of a preset's main selection. It tells the macro system (encoder 0,
        /// with the new value). Then, if the "/features/independent_streams" setting is "true" and
        /// any channel is streaming, it starts or stops this preset on channel 0 to match
        /// IsSelectedForMain.
        /// </summary>
        private static void OnConnectionPresetSelectedForMainChanged(object sender, BoolSelectionChangedEventArgs e)
        {
            var connection = sender as StreamConnectionPreset;

            ShortcutEventArgs msg = new ShortcutEventArgs();
            msg.ShortcutName = "toggle_streaming_preset";
            msg.SetValue("name", connection.Name);
            msg.SetValue("ID", connection.Identifier.ToString());
            msg.SetValue("encoder", 0);
            msg.SetValue("selected", e.NewValue);

            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( "toggle_streaming_preset", msg);

            if (Access.Setting("/features/independent_streams").Equals("true"))
            {
                StreamController channel = null;
                if (StreamControllerCollection.Count > 0)
                {
                    channel = StreamControllerCollection[0];
                }

                if (channel != null)
                {
                    bool streaming = false;
                    foreach (var _channel in StreamControllerCollection)
                    {
                        streaming |= _channel.IsStreaming;
                    }

                    // Live changes apply only while something is streaming. When everything is
                    // idle, the selection simply takes effect on the next start.
                    if (streaming)
                    {
                        ToggleSingleStream(connection, channel, connection.IsSelectedForMain);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the main handler, for the aux selection: the message carries encoder 1, and
        /// when independent streams are on and any channel streams, the preset is toggled on
        /// channel 1 to match IsSelectedForAux.
        /// </summary>
        private static void OnConnectionPresetSelectedForAuxChanged(object sender, BoolSelectionChangedEventArgs e)
        {
            var connection = sender as StreamConnectionPreset;

            ShortcutEventArgs msg = new ShortcutEventArgs();
            msg.ShortcutName = "toggle_streaming_preset";
            msg.SetValue("name", connection.Name);
            msg.SetValue("ID", connection.Identifier.ToString());
            msg.SetValue("encoder", 1);
            msg.SetValue("selected", e.NewValue);

            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( "toggle_streaming_preset", msg);

            if (Access.Setting("/features/independent_streams").Equals("true"))
            {
                StreamController channel = null;
                if (StreamControllerCollection.Count > 1)
                {
                    channel = StreamControllerCollection[1];
                }

                if (channel != null)
                {
                    bool streaming = false;
                    foreach (var _channel in StreamControllerCollection)
                    {
                        streaming |= _channel.IsStreaming;
                    }

                    if (streaming)
                    {
                        ToggleSingleStream(connection, channel, connection.IsSelectedForAux);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the aux handler, for the aux2 selection: the preset is toggled on channel 2
        /// to match IsSelectedForAux2 when independent streams are on and any channel is streaming.
        /// </summary>
        private static void OnConnectionPresetSelectedForAux2Changed(object sender, BoolSelectionChangedEventArgs e)
        {
            var connection = sender as StreamConnectionPreset;

            ShortcutEventArgs msg = new ShortcutEventArgs();
            msg.ShortcutName = "toggle_streaming_preset";
            msg.SetValue("name", connection.Name);
            msg.SetValue("ID", connection.Identifier.ToString());
            msg.SetValue("encoder", 1);
            msg.SetValue("selected", e.NewValue);

            Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro( "toggle_streaming_preset", msg);

            if (Access.Setting("/features/independent_streams").Equals("true"))
            {
                StreamController channel = null;
                if (StreamControllerCollection.Count > 2)
                {
                    channel = StreamControllerCollection[2];
                }

                if (channel != null)
                {
                    bool streaming = false;
                    foreach (var _channel in StreamControllerCollection)
                    {
                        streaming |= _channel.IsStreaming;
                    }

                    if (streaming)
                    {
                        ToggleSingleStream(connection, channel, connection.IsSelectedForAux2);
                    }
                }
            }
        }

        /// <summary>
        /// After any add, if no separator entry (identifier ...0001) exists, one is created from
        /// the first plugin and inserted at ContextIdle. Its position is the number of
        /// multi-channel presets counted now, which places it after them. For example, [M1, M2, L1]
        /// gives index 2, so the list becomes [M1, M2, separator, L1]. The insert is deferred
        /// because an ObservableCollection cannot be changed inside its own CollectionChanged
        /// handler.
        /// </summary>
        private static void OnConnectionPresetCollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                var defaultGuid = new Guid("00000000-0000-0000-0000-000000000001");
                var separator = ConnectionPresetCollection
                    .Where(item => item.Identifier == defaultGuid)
                    .FirstOrDefault();
                if (separator == null)
                {
                    var streamAddition = ConnectionPresetCollection.Where(item =>
                        item.MultiChannelEnabled).Count();
                    separator = StreamConnectionPreset.CreatePreset(PluginCollection.ElementAt(0), defaultGuid, true);
                    Dispatcher.BeginInvoke(new Action<int>((int index) =>
                    {
                        ConnectionPresetCollection.Insert(index, separator);
                    }), DispatcherPriority.ContextIdle, streamAddition);
                }
            }
        }

        /// <summary>
        /// Parses the message on the listener's thread and hands processing to a pool task, so the
        /// listener is not held up. Messages that fail to parse are dropped silently.
        /// </summary>
        private static void OnStreamingCommunicationsReceived(object sender, CommunicationsMessageEventArgs e)
        {
            try
            {
                XElement element = XElement.Parse(e.Message);
                Task.Factory.StartNew((object message) =>
                {
                    if (message is XElement)
                    {
                        ProcessCommunications(message as XElement);
                        return;
                    }
                }, element, System.Threading.CancellationToken.None).ConfigureAwait(false);
            }
            catch
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Handles "stream" and "refresh" elements. A non-empty notification attribute shows a
        /// notification. Otherwise the "id" attribute selects the channel: "refresh" resends the
        /// channel's start XML, and "stream" updates the timecode or streaming state from its
        /// attributes, checked in order: frame info, then start, then stopped, then error. Any
        /// exception is logged.
        /// </summary>
        private static void ProcessCommunications(XElement element)
        {
            if (element != null)
            {
                try
                {
                    if (element.Name.ToString() == "stream" || element.Name.ToString() == "refresh")
                    {
                        if (element.Attribute("notification") != null)
                        {
                            if (!string.IsNullOrEmpty(element.Attribute("notification")?.Value))
                            {
                                Action<string> notify = (string message) =>
                                {
                                    TriggerNotificationSystem(message, PriorityLevel.Medium, 5.0);
                                };

                                Dispatcher.BeginInvoke(notify, DispatcherPriority.ContextIdle,
                                    element.Attribute("notification")?.Value);
                            }
                        }
                        else
                        {
                            if (element.Attribute("id") != null)
                            {
                                int streamID = (int) element.Attribute("id");
                                // The id is used as a position. An id outside the list throws
                                // before the later Count checks, and the catch logs the message.
                                var controller = StreamControllerCollection.ElementAt(streamID);
                                if (string.Compare(element.Name.LocalName, @"refresh") == 0)
                                {
                                    string target = $"streaming|{streamID}:command";
                                    // A refresh resends the same start document that
                                    // ToggleStreaming sends, rebuilt from the channel's current
                                    // settings.
                                    using (Xml streamer = new Xml(GenerateStreamXML(controller)))
                                    {
                                        streamer.Send(target);
                                    }
                                }
                                else
                                {
                                    if (string.Compare(element.Name.LocalName, @"stream") == 0)
                                    {
                                        // A frame report wins over the other attributes. Missing
                                        // or unparsable values become 0 through TryParse.
                                        if (element.Attribute("no_frames") != null ||
                                            element.Attribute("frame_rate_n") != null ||
                                            element.Attribute("frame_rate_d") != null)
                                        {
                                            // This we set as index 0 inside the bridge
                                            long.TryParse(element.Attribute("no_frames")?.Value, out long frames);

                                            int.TryParse(element.Attribute("frame_rate_n")?.Value, out int framerate_N);
                                            int.TryParse(element.Attribute("frame_rate_d")?.Value, out int framerate_D);

                                            if (StreamControllerCollection.Count > streamID)
                                            {
                                                var channel = StreamControllerCollection.ElementAt(streamID);
                                                // Runs on the UI thread and applies only when both
                                                // frame-rate parts are positive. For example,
                                                // no_frames 300, frame_rate_n 30000 and frame_rate_d
                                                // 1001 set FrameCount to 300 and raise
                                                // TimecodeChanged.
                                                Action<StreamController> updatTimecode = (StreamController item) =>
                                                {
                                                    if (framerate_D > 0 && framerate_N > 0)
                                                    {
                                                        // A frame count that differs from the current one
                                                        // while the channel is not marked streaming switches
                                                        // it to streaming, so progress from the process
                                                        // counts as a started stream. An unchanged count
                                                        // does not switch it.
                                                        if (channel.IsStreaming == false)
                                                        {
                                                            if (item.Timecode.FrameCount != frames)
                                                            {
                                                                channel.IsStreaming = true;
                                                            }
                                                        }

                                                        item.Timecode.FramerateN = framerate_N;
                                                        item.Timecode.FramerateD = framerate_D;
                                                        item.Timecode.FrameCount = frames;

                                                        TimecodeChanged?.Invoke(item.Timecode);
                                                    }
                                                };

                                                // Invoke blocks the pool task until the UI thread
                                                // has applied the update, so successive reports for
                                                // a channel are applied in arrival order.
                                                Dispatcher.Invoke(updatTimecode, DispatcherPriority.Normal, channel);
                                            }
                                        }
                                        else if (element.Attribute("start") != null)
                                        {
                                            // A "start" report marks the channel streaming only
                                            // when it is not already, which avoids a redundant
                                            // IsStreamingStateChanged.
                                            if (StreamControllerCollection.Count > streamID)
                                            {
                                                var channel = StreamControllerCollection.ElementAt(streamID);
                                                if (channel.IsStreaming == false)
                                                {
                                                    Dispatcher.Invoke(
                                                        new Action<StreamController>((StreamController item) =>
                                                            item.IsStreaming = true), DispatcherPriority.ContextIdle,
                                                        channel);
                                                }
                                            }
                                        }
                                        else if (element.Attribute("stopped") != null)
                                        {
                                            // A "stopped" report is the only place the ePipe path
                                            // clears IsStreaming after a stop command.
                                            if (StreamControllerCollection.Count > streamID)
                                            {
                                                var channel = StreamControllerCollection.ElementAt(streamID);
                                                if (channel.IsStreaming == true)
                                                {
                                                    Dispatcher.Invoke(
                                                        new Action<StreamController>((StreamController item) =>
                                                            item.IsStreaming = false), DispatcherPriority.ContextIdle,
                                                        channel);
                                                }
                                            }
                                        }
                                        else if (element?.Attribute("error") != null)
                                        {
                                            string message = element.Attribute("error")?.Value;
                                            // Maps "high" to VeryHigh and "low" to Low; anything
                                            // else, including a missing level, becomes Medium.
                                            string level = element.Attribute("level") != null
                                                ? element.Attribute("level")?.Value
                                                : "medium";
                                            // An error with empty text is ignored entirely: no
                                            // notification is shown and the streaming state is
                                            // left as is.
                                            if (!string.IsNullOrEmpty(message))
                                            {
                                                string channel = Framework.UI.Localization.LocalizedString
                                                    .GetStringResource("StreamingChannel");
                                                message = $"{channel} {streamID + 1}: {message}";
                                                TriggerNotificationSystem(message,
                                                    level == "high"
                                                        ? PriorityLevel.VeryHigh
                                                        : level == "low"
                                                            ? PriorityLevel.Low
                                                            : PriorityLevel.Medium, 5.0);

                                                // A reported error also marks the channel as no
                                                // longer streaming.
                                                if (StreamControllerCollection.Count > streamID)
                                                {
                                                    var streamController = StreamControllerCollection.ElementAt(streamID);
                                                    if (streamController.IsStreaming == true)
                                                    {
                                                        Dispatcher.Invoke(
                                                            new Action<StreamController>((StreamController item) =>
                                                                item.IsStreaming = false), DispatcherPriority.ContextIdle,
                                                            streamController);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    Utilities.FrameworkDebugOutput("Error processing streaming message.", "STREAMING");
                }
            }
        }

        /// <summary>
        /// Builds the start command: a stream element with start="true", holding a pipe format
        /// element with an empty profilepath and, when AGC is on, db_offset="agc". The channel's
        /// own encoder XML goes inside the format element.
        /// </summary>
        private static string GenerateStreamXML(StreamController channel)
        {
            var document = new XElement("stream", new XAttribute("start", "true"));
            var xml_output = new XElement("format", 
                new XAttribute("type", "pipe"), new XAttribute("profilepath", string.Empty));

            // Encoder settings for pipes
            if (channel.IsAGCEnabled)
            {
                xml_output.Add(new XAttribute("db_offset", "agc"));
            }

            XElement encoders = channel.GenerateStreamXML();
            xml_output.Add(encoders);
            document.Add(xml_output);

            return document.ToString(SaveOptions.None);
        }

        /// <summary>
        /// Forwards the message and level to the notification system, passing false for both of its
        /// extra flags.
        /// </summary>
        private static void TriggerNotificationSystem(string message, PriorityLevel level, double duration)
        {
            NotificationSystem.Instance.AddMessage(message, level, false, false);
        }

        /// <summary>
        /// Only MDS keeps channel links, so an input change matters there alone.
        /// </summary>
        private static void OnStreamingControllerVideoInputChanged(object sender, EventArgs args)
        {
            if (IsMDS)
            {
                UpdateChannelLinks();
            }
        }

        /// <summary>
        /// Clears all links, then groups channels whose input source is not "Black". Channels in a
        /// group have exactly the same InputSourceName (ordinal) and the same non-empty list of
        /// selected presets, in the same order. Each group gets IsLinked and a shared LinkID
        /// numbered from 1. Channels that are already linked are not used as starting points again.
        /// </summary>
        private static void UpdateChannelLinks()
        {
            int linkID = 1;
            string sourceName1 = string.Empty, sourceName2 = string.Empty;
            // reset all channel link groups
            List<StreamController> links = new List<StreamController>();
            foreach (StreamController streamController in StreamControllerCollection)
            {
                streamController.IsLinked = false;
            }
            // find new channel link groups
            foreach (StreamController streamController in StreamControllerCollection)
            {
                if (streamController.IsLinked == false && streamController.InputSourceName != "Black")
                {
                    links.Clear();
                    foreach (StreamController linkedController in StreamControllerCollection)
                    {
                        if (streamController != linkedController)
                        {
                            sourceName1 = linkedController.InputSourceName;
                            sourceName2 = streamController.InputSourceName;
                            if (string.Compare(sourceName1, sourceName2) == 0)
                            {
                                int linkableMain = linkedController.SelectedConnectionPresetCollection.Count;
                                if (linkableMain > 0 &&
                                    linkableMain == streamController.SelectedConnectionPresetCollection.Count)
                                {
                                    int count = 0;
                                    for (int index = 0; index < linkableMain; ++index)
                                    {
                                        count +=
                                            linkedController.SelectedConnectionPresetCollection[index].Identifier ==
                                            streamController.SelectedConnectionPresetCollection[index].Identifier
                                                ? 1
                                                : 0;
                                        // Stops at the first position whose identifiers differ, so
                                        // count then falls short of linkableMain and the pair is
                                        // not linked.
                                        if (count != index + 1)
                                            break;
                                    }

                                    if (count == linkableMain)
                                    {
                                        if (!links.Contains(streamController))
                                            links.Add(streamController);
                                        links.Add(linkedController);
                                    }
                                }
                            }
                        }
                    }

                    // For example, channels 0 and 1 on source "Cam1" with selections [A, B] form
                    // group 1. Channel 2 on "Cam2", with no partner, stays unlinked and uses up no
                    // ID.
                    if (links.Count > 0)
                    {
                        links.ForEach((item) =>
                        {
                            item.IsLinked = true;
                            item.LinkID = linkID;
                        });
                        linkID++;
                    }
                }
            }
        }

        #endregion static private methods

        #region extension methods

        /// <summary>
        /// Extension on JObject. It returns false with default(T) when the object is null, the
        /// property is missing, or the value cannot be converted to T. For example, {"a":5} gives
        /// true and 5 for "a" as int, while asking for "b" gives false and 0.
        /// </summary>
        public static bool TryGetValue<T>(this JObject sender, string propertyName, out T result)
        {
            result = default(T);
            if (sender == null)
                return false;

            JToken value = null;
            if (sender.TryGetValue(propertyName, out value))
            {
                try
                {
                    result = value.ToObject<T>();
                    return true;
                }
                catch
                {
                }
            }

            return false;
        }

        #endregion extension methods
    }
}
